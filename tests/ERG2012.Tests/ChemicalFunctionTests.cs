/*
 * Tests of the ERGByChemicalFunction tool, each run through Host on a new one-point incident
 * shapefile and then checked by reading the output shapefile back from disk. xUnit makes a new
 * instance for each test, so each test has its own temporary folder and its own zones.shp. The
 * tests check the three written zones and their attributes, the scaling of table distances into US
 * feet, and that this scaling does not stay with a reused tool. They also check the reprojection
 * of geographic input to UTM, and the errors for an unsupported unit, a missing .prj and a bad
 * material.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.Geoprocessing;
using NetTopologySuite.Features;
using Xunit;

namespace ERG2012.Tests
{
    public class ChemicalFunctionTests
    {
        /// <summary>
        /// Runs once for each test instance, so tests never share an output file.
        /// </summary>
        private readonly string folder = Host.NewFolder();

        private string Output { get { return Path.Combine(folder, "zones.shp"); } }

        /// <summary>
        /// Replaces only the final linear unit; the Degree unit inside GEOGCS has other text, so it
        /// stays. The factor is metres per US survey foot, and its inverse, about 3.2808333, is the
        /// scale checked in the feet tests.
        /// </summary>
        private static readonly string UsFeet = Host.Utm18Meters.Replace("UNIT[\"Meter\",1.0]]", "UNIT[\"Foot_US\",0.3048006096012192]]");

        private IGPMessages Run(double x, double y, string prj, string material, string dayNight, string size)
        {
            // Makes a new factory and tool for each call; the overload below takes an existing
            // tool so that a test can run one tool object twice.
            return Run(new EmergencyManagementGPFactory().GetFunction("ERGByChemicalFunction"), x, y, prj, material, dayNight, size);
        }

        private IGPMessages Run(IGPFunction tool, double x, double y, string prj, string material, string dayNight, string size)
        {
            // Host.Incident gives each new incident shapefile a unique name, so repeated runs in
            // one folder do not collide; the wind direction is fixed at 90 for every chemical
            // test.
            return Host.Run(tool, new Dictionary<string, string>
            {
                { "input_featureclass", Host.Incident(folder, x, y, prj) }, { "material_type", material },
                { "wind_direction", "90" }, { "day_night", dayNight }, { "large_small", size }, { "out_featureclass", Output }
            });
        }

        [Fact]
        public void WritesTheUnionTheRectangleAndTheCircleAroundAPointInMeters()
        {
            IGPMessages messages = Run(325000, 4300000, Host.Utm18Meters, "Chlorine", "Day", "Large");

            Assert.False(((IGPMessage)messages).IsError(), Host.Text(messages));
            Feature[] zones = Host.Zones(Output);
            // The zones come back in the order 3, 2, 1, so zones[0] is the union, zones[1] the
            // downwind rectangle and zones[2] the isolation circle.
            Assert.Equal(new[] { 3, 2, 1 }, zones.Select(z => Convert.ToInt32(z.Attributes["ERGZone"])));
            // Zone 1: the large-spill isolation circle, 600 m around the point.
            var circle = zones[2].Geometry.EnvelopeInternal;
            // Radius 600: 325000 ± 600 gives 324400..325600, and 4300000 ± 600 gives
            // 4299400..4300600.
            Assert.Equal(new[] { 324400.0, 325600.0, 4299400.0, 4300600.0 }, new[] { circle.MinX, circle.MaxX, circle.MinY, circle.MaxY });
            // Zone 2: bearing 90 blows east, so the day downwind 3500 m runs east, 3500 m wide.
            var rectangle = zones[1].Geometry.EnvelopeInternal;
            // The rectangle starts at the point and runs 3500 downwind: 325000..328500. It is 3500
            // wide across the wind and centred on the point: 4300000 ± 1750 gives
            // 4298250..4301750. Rounding to 6 places absorbs floating noise from the rotation.
            Assert.Equal(new[] { 325000.0, 328500.0, 4298250.0, 4301750.0 },
                new[] { rectangle.MinX, rectangle.MaxX, rectangle.MinY, rectangle.MaxY }.Select(v => Math.Round(v, 6)));
            // An area of exactly 3500 × 3500 shows that the downwind shape is a square.
            Assert.Equal(3500.0 * 3500.0, zones[1].Geometry.Area, 3);
            // Zone 3 equals the geometric union of zones 2 and 1, not the sum of their areas,
            // because the circle overlaps the rectangle.
            Assert.Equal(zones[1].Geometry.Union(zones[2].Geometry).Area, zones[0].Geometry.Area, 3);
            foreach (Feature zone in zones)
            {
                Assert.Equal("Chlorine", zone.Attributes["Material"]);
                Assert.Equal("Day", zone.Attributes["SpillTime"]);
                Assert.Equal("Large", zone.Attributes["SpillSize"]);
                Assert.Equal(124, Convert.ToInt32(zone.Attributes["GuideNum"]));
                // XOrigin and YOrigin hold the incident coordinates in the input's own units.
                Assert.Equal(325000.0, Convert.ToDouble(zone.Attributes["XOrigin"]));
                Assert.Equal(4300000.0, Convert.ToDouble(zone.Attributes["YOrigin"]));
            }
        }

        [Fact]
        public void ScalesTheTableMetersIntoUsFeet()
        {
            // The coordinates are in US feet, so table metres are multiplied by about 3.2808333.
            // The Small Night circle has a radius of 60 m, so its width is 120 m, about 393.7 ft;
            // the rectangle runs 1600 m east, about 5249.3 ft.
            Assert.False(((IGPMessage)Run(1066000, 14107000, UsFeet, "Chlorine", "Night", "Small")).IsError());
            Feature[] zones = Host.Zones(Output);
            Assert.Equal(2 * 60 * 3.2808333, zones[2].Geometry.EnvelopeInternal.Width, 6);
            Assert.Equal(1600 * 3.2808333, zones[1].Geometry.EnvelopeInternal.Width, 6);
        }

        [Fact]
        public void TheSameToolRunOnFeetThenOnMetersLeavesTheMetersUnscaled()
        {
            // One tool object is run twice, to show that the feet scale from the first run does
            // not carry over into the second run's state.
            IGPFunction tool = new EmergencyManagementGPFactory().GetFunction("ERGByChemicalFunction");
            Assert.False(((IGPMessage)Run(tool, 1066000, 14107000, UsFeet, "Chlorine", "Night", "Small")).IsError());
            // Removes the first run's shapefile so that the shapefile read back is the second
            // run's.
            File.Delete(Output);

            Assert.False(((IGPMessage)Run(tool, 325000, 4300000, Host.Utm18Meters, "Chlorine", "Night", "Small")).IsError());
            // A width of 120 = 2 × 60 m, with no feet factor applied.
            Assert.Equal(2 * 60, Host.Zones(Output)[2].Geometry.EnvelopeInternal.Width, 6);
        }

        [Fact]
        public void ReprojectsGeographicInputToItsUtmZone()
        {
            // Here x is longitude and y is latitude. The UTM zone is floor((-77 + 180) / 6) + 1 =
            // 17 + 1 = 18, and the origins are the point's UTM coordinates in that zone.
            IGPMessages messages = Run(-77, 38.9, Host.Wgs84, "Hydrogen sulfide", "Day", "Small");

            Assert.False(((IGPMessage)messages).IsError(), Host.Text(messages));
            Assert.Contains("UTM ZONE: 18", Host.Text(messages));
            Feature zone = Host.Zones(Output)[2];
            Assert.Equal(326565, Convert.ToDouble(zone.Attributes["XOrigin"]), 0);
            Assert.Equal(4307581, Convert.ToDouble(zone.Attributes["YOrigin"]), 0);
            // A width of 60 means a 30 m radius for this small day spill, so the distances stay in
            // metres after reprojection.
            Assert.Equal(60, zone.Geometry.EnvelopeInternal.Width, 6);
            Assert.Contains("UTM zone 18N", File.ReadAllText(Path.ChangeExtension(Output, ".prj")));
        }

        [Fact]
        public void StopsWithAnErrorOnAnotherUnit()
        {
            // A Link is 0.201168 m, which is neither feet nor metres, so the tool must refuse it.
            string links = Host.Utm18Meters.Replace("UNIT[\"Meter\",1.0]]", "UNIT[\"Link\",0.201168]]");

            IGPMessages messages = Run(1066000, 14107000, links, "Chlorine", "Night", "Small");

            Assert.True(((IGPMessage)messages).IsError());
            Assert.Contains("Units of input data must be in Feet or Meters", Host.Text(messages));
            // The tool stops before writing, so no output file exists.
            Assert.Empty(Host.Zones(Output));
        }

        [Fact]
        public void StopsWithAnErrorOnAnUnknownSpatialReference()
        {
            // A null text makes Host.Incident write no .prj, which leaves the input without a
            // spatial reference.
            IGPMessages messages = Run(100, 100, null, "Chlorine", "Night", "Small");

            Assert.True(((IGPMessage)messages).IsError());
            Assert.Contains("Input is an unknown Coordinate system", Host.Text(messages));
            Assert.Empty(Host.Zones(Output));
        }

        [Fact]
        public void ValidateRefusesAnEmptyOrUnlistedMaterial()
        {
            // An empty value fails as a required parameter, and Water fails as an unlisted coded
            // value.
            foreach (string material in new[] { "", "Water" })
            {
                IGPMessages messages = Run(325000, 4300000, Host.Utm18Meters, material, "Day", "Large");

                Assert.True(((IGPMessage)messages).IsError());
                // The material gives the only message, so no other parameter fails; failed
                // validation stops the run before Execute, so no file is written.
                Assert.Equal(1, messages.Count);
                Assert.StartsWith("Material Type", messages.GetMessage(0).Description);
                Assert.False(File.Exists(Output));
            }
        }
    }
}
