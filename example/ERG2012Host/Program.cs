// The example host: it does the host GIS's part for the plug-in, and no more. It creates the
// function factory, lists its tools, sets a tool's parameters from the command line, validates,
// executes and prints the messages.
using System;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geoprocessing;
using ERG2012;

namespace ERG2012Host
{
    /// <summary>
    /// The exit code is 0 when the tools are only listed or when execution reports no error, and 1
    /// for an unknown tool name, a bad argument, an unlicensed tool or any error message.
    /// </summary>
    internal static class Program
    {
        private const string Usage = "usage: ERG2012Host.exe [tool name [parameter=value ...]]";

        private static int Main(string[] args)
        {
            IGPFunctionFactory factory = new EmergencyManagementGPFactory();
            Console.WriteLine(factory.Name);
            IEnumGPName names = factory.GetFunctionNames();
            // The enumerator signals its end with null, so the loop reads names until Next gives
            // null.
            for (IGPName name = names.Next(); name != null; name = names.Next())
            {
                Console.WriteLine("  " + name.Name + ": " + name.DisplayName);
            }
            // With no arguments the host only lists the tools and stops.
            if (args.Length == 0)
            {
                return 0;
            }

            IGPFunction tool = factory.GetFunction(args[0]);
            if (tool == null)
            {
                Console.WriteLine(Usage);
                return 1;
            }
            if (!tool.IsLicensed())
            {
                Console.WriteLine(tool.Name + " is not licensed");
                return 1;
            }
            IArray parameters = tool.ParameterInfo;
            // A tool name alone prints the parameter list. The loop below then has nothing to
            // read, so the tool still goes on to validation and execution with its parameters as
            // they stand.
            if (args.Length == 1)
            {
                Console.WriteLine(tool.DisplayName + " parameters:");
                for (int i = 0; i < parameters.Count; i++)
                {
                    IGPParameter parameter = (IGPParameter)parameters.get_Element(i);
                    Console.WriteLine("  " + parameter.Name + ": " + parameter.DisplayName);
                }
            }
            for (int i = 1; i < args.Length; i++)
            {
                // Each argument is split at its first '=', so "name=a=b" sets the parameter name
                // to "a=b". An argument without '=', or one that names no parameter, ends the run
                // with the usage line.
                int equals = args[i].IndexOf('=');
                IGPValue value = equals < 0 ? null : Functions.GetParameterValueByName(parameters, args[i].Substring(0, equals));
                if (value == null)
                {
                    Console.WriteLine(Usage);
                    return 1;
                }
                value.SetAsText(args[i].Substring(equals + 1));
            }

            // The message set is read through its IGPMessage side to test it for any error. On
            // error only the validation messages are printed, and Execute is not called.
            IGPMessages validation = tool.Validate(parameters, true, null);
            if (((IGPMessage)validation).IsError())
            {
                Print(validation);
                return 1;
            }
            IGPMessages messages = new GPMessagesClass();
            tool.Execute(parameters, null, null, messages);
            Print(messages);
            return ((IGPMessage)messages).IsError() ? 1 : 0;
        }

        private static void Print(IGPMessages messages)
        {
            for (int i = 0; i < messages.Count; i++)
            {
                IGPMessage message = messages.GetMessage(i);
                Console.WriteLine((message.IsError() ? "ERROR: " : "") + message.Description);
            }
        }
    }
}
