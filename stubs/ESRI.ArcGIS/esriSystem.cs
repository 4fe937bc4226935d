// Stand-in for the host GIS's esriSystem library: only the types and members that this
// project calls. Not the host's code.
using System.Collections.Generic;

namespace ESRI.ArcGIS.esriSystem
{
    public enum esriProductCode { esriProductCodeBasic }

    public interface ITrackCancel { }

    public interface IClone
    {
        IClone Clone();
    }

    public interface IName
    {
        object Open();
    }

    public interface IUID
    {
        object Value { get; set; }
    }

    public interface UID : IUID { }

    public class UIDClass : UID
    {
        public object Value { get; set; }
    }

    public interface IArray
    {
        int Count { get; }
        void Add(object unk);
        object get_Element(int index);
    }

    public class ArrayClass : IArray
    {
        protected readonly List<object> items = new List<object>();

        public int Count { get { return items.Count; } }

        public void Add(object unk) { items.Add(unk); }

        public object get_Element(int index) { return items[index]; }
    }
}
