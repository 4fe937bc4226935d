// Stand-in for the host GIS's component category registration: only the members that this
// project calls. Not the host's code; the category is kept in the registry under the class key.
using Microsoft.Win32;

namespace ESRI.ArcGIS.ADF.CATIDs
{
    /// <summary>The host's category of geoprocessing function factories.</summary>
    public static class GPFunctionFactories
    {
        /// <summary>The category's own key, under a class's "Implemented Categories".</summary>
        public const string CATID = "{320E3187-F539-4460-B3F8-7C3D4DAA328D}";

        private const string Root = "HKEY_CLASSES_ROOT\\";

        /// <summary>Records the class key given, "HKEY_CLASSES_ROOT\CLSID\{...}", as a member.</summary>
        public static void Register(string regKey)
        {
            Registry.ClassesRoot.CreateSubKey(regKey.Substring(Root.Length) + "\\Implemented Categories\\" + CATID).Close();
        }

        public static void Unregister(string regKey)
        {
            Registry.ClassesRoot.DeleteSubKeyTree(regKey.Substring(Root.Length) + "\\Implemented Categories\\" + CATID, false);
        }
    }
}
