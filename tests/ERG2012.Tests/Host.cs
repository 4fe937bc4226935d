using System;
using System.Collections.Generic;
using System.IO;
using ERG2012;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;

namespace ERG2012.Tests
{
    /// <summary>Runs the tools as the example host does, on incident points made in a new folder.</summary>
    internal static class Host
    {
        internal const string Utm18Meters = "PROJCS[\"WGS_1984_UTM_Zone_18N\",GEOGCS[\"GCS_WGS_1984\",DATUM[\"D_WGS_1984\",SPHEROID[\"WGS_1984\",6378137.0,298.257223563]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]],PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"False_Easting\",500000.0],PARAMETER[\"False_Northing\",0.0],PARAMETER[\"Central_Meridian\",-75.0],PARAMETER[\"Scale_Factor\",0.9996],PARAMETER[\"Latitude_Of_Origin\",0.0],UNIT[\"Meter\",1.0]]";
        internal const string Wgs84 = "GEOGCS[\"GCS_WGS_1984\",DATUM[\"D_WGS_1984\",SPHEROID[\"WGS_1984\",6378137.0,298.257223563]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]]";

        static Host()
        {
            // Without COM registration the tools find their lookup table in the current directory.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
        }

        internal static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "erg2012-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>A new one-point shapefile in the folder, with a .prj of that text unless it is null.</summary>
        internal static string Incident(string folder, double x, double y, string prj)
        {
            var workspace = (IFeatureWorkspace)new ShapefileWorkspaceFactoryClass().OpenFromFile(folder, 0);
            string name = DBUtils.GetUniqueFeatureClassName(workspace, "incident");
            IFeatureClass incidents = DBUtils.CreateFeatureClassWS(workspace, name, esriGeometryType.esriGeometryPoint, false, false, null);
            IFeature feature = incidents.CreateFeature();
            feature.Shape = new PointClass { X = x, Y = y };
            feature.Store();
            string shp = Path.Combine(folder, name);
            if (prj != null) File.WriteAllText(Path.ChangeExtension(shp, ".prj"), prj);
            return shp;
        }

        /// <summary>Sets the values, validates and, when that passes, executes; gives the messages.</summary>
        internal static IGPMessages Run(string tool, IDictionary<string, string> values)
        {
            return Run(new EmergencyManagementGPFactory().GetFunction(tool), values);
        }

        /// <summary>Runs a tool object the host already holds, as when it runs the same tool again.</summary>
        internal static IGPMessages Run(IGPFunction function, IDictionary<string, string> values)
        {
            IArray parameters = function.ParameterInfo;
            foreach (var value in values)
                Functions.GetParameterValueByName(parameters, value.Key).SetAsText(value.Value);
            IGPMessages messages = function.Validate(parameters, true, null);
            if (((IGPMessage)messages).IsError()) return messages;
            messages = new GPMessagesClass();
            function.Execute(parameters, null, null, messages);
            return messages;
        }

        /// <summary>The features written to the shapefile, read back from disk; none when there is no file.</summary>
        internal static NetTopologySuite.Features.Feature[] Zones(string shp)
        {
            return File.Exists(shp) ? NetTopologySuite.IO.Esri.Shapefile.ReadAllFeatures(shp) : new NetTopologySuite.Features.Feature[0];
        }

        internal static string Text(IGPMessages messages)
        {
            return ((IGPMessage)messages).Description;
        }
    }
}
