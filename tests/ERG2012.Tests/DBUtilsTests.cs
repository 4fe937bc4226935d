/*
 * Tests of the DBUtils helpers, run against a shapefile workspace in a new temporary folder and
 * against a fake workspace. They cover unique naming of feature classes and files, the creation of
 * a feature class and the adding of a field, angle conversion both ways, and cloning.
 */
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
            // The folder is empty, so this gives the first numbered name, zones001.shp.
            string name = DBUtils.GetUniqueFeatureClassName(workspace, "zones");
            IFeatureClass zones = DBUtils.CreateFeatureClassWS(workspace, name, esriGeometryType.esriGeometryPolygon, false, false, null);

            Assert.True(DBUtils.AddField(zones, "Material", true, esriFieldType.esriFieldTypeString, 80, 0, 0));
            // The lookup uses upper case and still finds the field; an index above 1 places it
            // after the class's first two fields.
            Assert.True(workspace.OpenFeatureClass(name).Fields.FindField("MATERIAL") > 1);
            // zones001.shp now exists, so the next free number is 002.
            Assert.Equal("zones002.shp", DBUtils.GetUniqueFeatureClassName(workspace, "zones"));
            // Creating a class whose name already exists returns null rather than throwing.
            Assert.Null(DBUtils.CreateFeatureClassWS(workspace, name, esriGeometryType.esriGeometryPolygon, false, false, null));
        }

        [Theory]
        [InlineData("SHAPEFILE", "zones001.shp")]
        [InlineData("Text File Workspace", "zones001")]
        public void OnlyAShapefileWorkspaceGivesNamesTheShpSuffix(string category, string expected)
        {
            // Only the workspace category decides the .shp suffix; the numbering is the same for
            // both categories.
            Assert.Equal(expected, DBUtils.GetUniqueFeatureClassName(new EmptyWorkspace { Category = category }, "zones"));
        }

        /// <summary>A workspace of the given category that holds no feature class.</summary>
        private class EmptyWorkspace : IFeatureWorkspace, IDataset
        {
            public string Category { get; set; }
            public ITable OpenTable(string name) { throw new NotSupportedException(); }
            /// <summary>
            /// Every OpenFeatureClass call throws, so every name counts as free and the first
            /// candidate, 001, is returned.
            /// </summary>
            public IFeatureClass OpenFeatureClass(string name) { throw new FileNotFoundException(name); }
            public IFeatureClass CreateFeatureClass(string name, IFields fields, ESRI.ArcGIS.esriSystem.UID clsid, ESRI.ArcGIS.esriSystem.UID extclsid,
                esriFeatureType featureType, string shapeFieldName, string configKeyword) { throw new NotSupportedException(); }
        }

        [Fact]
        public void GetUniqueFileNameSkipsAFileThatExists()
        {
            // A file with number 001 exists, so the search moves on to 002.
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
            // Changing the original after cloning must leave the clone's X at 1.
            point.X = 5;
            Assert.Equal(1, clone.X);
        }
    }
}
