using System;
using System.IO;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Xunit;

namespace ERG2012.Tests
{
    public class DBUtilsTests
    {
        private readonly string folder = Host.NewFolder();

        [Fact]
        public void MakesAFeatureClassAddsAFieldAndNamesTheNextOneUniquely()
        {
            var workspace = (IFeatureWorkspace)new ShapefileWorkspaceFactoryClass().OpenFromFile(folder, 0);
            string name = DBUtils.GetUniqueFeatureClassName(workspace, "zones");
            IFeatureClass zones = DBUtils.CreateFeatureClassWS(workspace, name, esriGeometryType.esriGeometryPolygon, false, false, null);

            Assert.True(DBUtils.AddField(zones, "Material", true, esriFieldType.esriFieldTypeString, 80, 0, 0));
            Assert.True(workspace.OpenFeatureClass(name).Fields.FindField("MATERIAL") > 1);
            Assert.Equal("zones002.shp", DBUtils.GetUniqueFeatureClassName(workspace, "zones"));
            Assert.Null(DBUtils.CreateFeatureClassWS(workspace, name, esriGeometryType.esriGeometryPolygon, false, false, null));
        }

        [Fact]
        public void GetUniqueFileNameSkipsAFileThatExists()
        {
            File.WriteAllText(Path.Combine(folder, "Results_001.txt"), "");

            Assert.Equal("Results_002.txt", DBUtils.GetUniqueFileName(folder, "Results_", "txt"));
        }

        [Fact]
        public void AnglesConvertBothWaysAndACloneIsIndependent()
        {
            Assert.Equal(Math.PI, DBUtils.DegreesToRadians(180), 12);
            Assert.Equal(180, DBUtils.RadiansToDegrees(Math.PI), 12);
            var point = new PointClass { X = 1, Y = 2 };
            var clone = (IPoint)DBUtils.CreateClone(point);
            point.X = 5;
            Assert.Equal(1, clone.X);
        }
    }
}
