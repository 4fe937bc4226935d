// Stand-in for the host GIS's Geoprocessing library: only the types and members that this
// project calls. Not the host's code.
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.Geoprocessing
{
    public enum esriGPParameterDirection { esriGPParameterDirectionInput, esriGPParameterDirectionOutput }

    public enum esriGPParameterType { esriGPParameterTypeRequired, esriGPParameterTypeOptional }

    public interface IGPEnvironmentManager { }

    public interface IEnumGPEnvironment { }

    public interface IGPFunction
    {
        string Name { get; }
        string DisplayName { get; }
        IName FullName { get; }
        UID DialogCLSID { get; }
        int HelpContext { get; }
        string HelpFile { get; }
        string MetadataFile { get; }
        IArray ParameterInfo { get; }
        bool IsLicensed();
        object GetRenderer(IGPParameter pParam);
        IGPMessages Validate(IArray paramvalues, bool updateValues, IGPEnvironmentManager envMgr);
        void Execute(IArray paramvalues, ITrackCancel trackcancel, IGPEnvironmentManager envMgr, IGPMessages message);
    }

    public interface IGPFunctionFactory
    {
        string Name { get; }
        string Alias { get; }
        UID CLSID { get; }
        IGPFunction GetFunction(string Name);
        IGPName GetFunctionName(string Name);
        IEnumGPName GetFunctionNames();
        IEnumGPEnvironment GetFunctionEnvironments();
    }

    public interface IGPName
    {
        string Name { get; set; }
        string DisplayName { get; set; }
        string Category { get; set; }
        string Description { get; set; }
        IGPFunctionFactory Factory { get; set; }
    }

    public interface IGPFunctionName : IGPName
    {
        esriProductCode MinimumProduct { get; set; }
    }

    public class GPFunctionNameClass : IGPFunctionName, IName
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Category { get; set; }
        public string Description { get; set; }
        public IGPFunctionFactory Factory { get; set; }
        public esriProductCode MinimumProduct { get; set; }

        public object Open() { return Factory.GetFunction(Name); }
    }

    public interface IEnumGPName
    {
        IGPName Next();
        void Reset();
    }

    public class EnumGPNameClass : ArrayClass, IEnumGPName
    {
        private int next;

        public IGPName Next() { return next < Count ? (IGPName)get_Element(next++) : null; }

        public void Reset() { next = 0; }
    }

    public interface IGPMessage
    {
        string Description { get; }
        bool IsError();
    }

    public interface IGPMessages
    {
        int Count { get; }
        IGPMessage GetMessage(int index);
        void AddMessage(string message);
        void AddError(int errorCode, string message);
        void Add(IGPMessage message);
    }

    internal class GPMessage : IGPMessage
    {
        private readonly bool error;

        internal GPMessage(bool error, string description)
        {
            this.error = error;
            Description = description;
        }

        public string Description { get; private set; }

        public bool IsError() { return error; }
    }

    /// <summary>A list of messages; as one message it is an error when any of them is.</summary>
    public class GPMessagesClass : IGPMessages, IGPMessage
    {
        private readonly List<IGPMessage> messages = new List<IGPMessage>();

        public int Count { get { return messages.Count; } }

        public IGPMessage GetMessage(int index) { return messages[index]; }

        public void AddMessage(string message) { messages.Add(new GPMessage(false, message)); }

        /// <summary>
        /// The error code is dropped here, so a message keeps only its text and an error flag; the
        /// library's messages also carry the code.
        /// </summary>
        public void AddError(int errorCode, string message) { messages.Add(new GPMessage(true, message)); }

        /// <summary>Takes in every message of a message list, or the one message given.</summary>
        public void Add(IGPMessage message)
        {
            var list = message as GPMessagesClass;
            if (list != null) messages.AddRange(list.messages);
            else messages.Add(message);
        }

        public string Description { get { return string.Join("\n", messages.Select(m => m.Description)); } }

        public bool IsError() { return messages.Any(m => m.IsError()); }
    }

    public interface IGPValue
    {
        string GetAsText();
        void SetAsText(string text);
        bool IsEmpty();
    }

    public interface IGPString : IGPValue { }

    public interface IGPDouble : IGPValue { }

    public class GPStringClass : IGPString
    {
        private string text = "";

        public string GetAsText() { return text; }
        public void SetAsText(string text) { this.text = text ?? ""; }
        public bool IsEmpty() { return text.Length == 0; }
    }

    /// <summary>Holds its text as given; validation tells whether it is a number.</summary>
    public class GPDoubleClass : IGPDouble
    {
        private string text = "";

        public string GetAsText() { return text; }
        public void SetAsText(string text) { this.text = text ?? ""; }
        public bool IsEmpty() { return text.Length == 0; }
    }

    /// <summary>A feature class named by its path.</summary>
    public class DEFeatureClassClass : IGPValue
    {
        private string path = "";

        public string GetAsText() { return path; }
        public void SetAsText(string text) { path = text ?? ""; }
        public bool IsEmpty() { return path.Length == 0; }
    }

    public interface IGPDataType { }

    public class GPStringTypeClass : IGPDataType { }

    public class GPDoubleTypeClass : IGPDataType { }

    public class DEFeatureClassTypeClass : IGPDataType { }

    public interface IGPDomain { }

    public interface IGPCodedValueDomain
    {
        void AddStringCode(string Value, string Name);
    }

    public class GPCodedValueDomainClass : IGPCodedValueDomain, IGPDomain
    {
        internal readonly List<string> Codes = new List<string>();

        /// <summary>
        /// Only the value is kept and the name is ignored, unlike the library's coded value domain,
        /// which stores a name for each code; validation here checks only whether a value's text is
        /// in the list.
        /// </summary>
        public void AddStringCode(string Value, string Name) { Codes.Add(Value); }
    }

    public class GPRangeDomainClass : IRangeDomain, IGPDomain
    {
        public object MinValue { get; set; }
        public object MaxValue { get; set; }
    }

    public interface IGPParameter
    {
        string Name { get; }
        string DisplayName { get; }
        IGPValue Value { get; }
    }

    public interface IGPParameterEdit : IGPParameter
    {
        new string Name { get; set; }
        new string DisplayName { get; set; }
        new IGPValue Value { get; set; }
        IGPDataType DataType { get; set; }
        IGPDomain Domain { get; set; }
        esriGPParameterDirection Direction { get; set; }
        esriGPParameterType ParameterType { get; set; }
        bool Enabled { get; set; }
        void AddDependency(string dependency);
    }

    public class GPParameterClass : IGPParameterEdit
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public IGPValue Value { get; set; }
        public IGPDataType DataType { get; set; }
        public IGPDomain Domain { get; set; }
        public esriGPParameterDirection Direction { get; set; }
        public esriGPParameterType ParameterType { get; set; }
        public bool Enabled { get; set; }

        /// <summary>The stand-in derives nothing from a dependency.</summary>
        public void AddDependency(string dependency) { }
    }

    public interface IGPUtilities
    {
        IGPMessages InternalValidate(IArray paramInfo, IArray paramvalues, bool updateValues, bool fromValidate, IGPEnvironmentManager envMgr);
        IName CreateFeatureClassName(string catalogPath);
    }

    public class GPUtilitiesClass : IGPUtilities
    {
        /// <summary>
        /// One error per wrong value: a required value empty, a value not among its coded values, a
        /// double that does not parse or lies outside its range.
        /// </summary>
        public IGPMessages InternalValidate(IArray paramInfo, IArray paramvalues, bool updateValues, bool fromValidate, IGPEnvironmentManager envMgr)
        {
            var messages = new GPMessagesClass();
            for (int i = 0; i < paramInfo.Count; i++)
            {
                var parameter = (IGPParameterEdit)paramInfo.get_Element(i);
                IGPValue value = ((IGPParameter)paramvalues.get_Element(i)).Value;
                string text = value.GetAsText();
                var codes = parameter.Domain as GPCodedValueDomainClass;
                var range = parameter.Domain as GPRangeDomainClass;
                double number = 0;
                if (value.IsEmpty())
                {
                    if (parameter.ParameterType == esriGPParameterType.esriGPParameterTypeRequired)
                        messages.AddError(1, parameter.DisplayName + ": a value is required");
                }
                else if (codes != null && !codes.Codes.Contains(text))
                    messages.AddError(1, parameter.DisplayName + ": " + text + " is not a listed value");
                else if (value is IGPDouble && !double.TryParse(text, out number))
                    messages.AddError(1, parameter.DisplayName + ": " + text + " is not a number");
                else if (range != null
                    && (number < System.Convert.ToDouble(range.MinValue) || number > System.Convert.ToDouble(range.MaxValue)))
                    messages.AddError(1, parameter.DisplayName + ": " + text + " is outside its range");
            }
            return messages;
        }

        public IName CreateFeatureClassName(string catalogPath) { return new FeatureClassName(catalogPath); }
    }
}
