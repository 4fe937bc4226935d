/*
 * Tests of the ERGByPlacardFunction tool, run through Host on a point at 325000, 4300000 with the
 * wind at 0, at night, for a large spill. They check the zones written for placard 1955, the error
 * on input without a spatial reference, and the refusal of an empty or unknown placard.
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
    public class PlacardFunctionTests
    {
        private readonly string folder = Host.NewFolder();

        private string Output { get { return Path.Combine(folder, "zones.shp"); } }

        /// <summary>
        /// The default is UTM 18N in metres; passing null leaves the incident with no .prj.
        /// </summary>
        private IGPMessages Run(string placard, string prj = Host.Utm18Meters)
        {
            return Host.Run("ERGByPlacardFunction", new Dictionary<string, string>
            {
                { "input_featureclass", Host.Incident(folder, 325000, 4300000, prj) }, { "placard_id", placard },
                { "wind_direction", "0" }, { "day_night", "Night" }, { "large_small", "Large" }, { "out_featureclass", Output }
            });
        }

        [Fact]
        public void WritesTheZonesOfThePlacardsMaterialWithTheLargestNightDownwindDistance()
        {
            IGPMessages messages = Run("1955");

            Assert.False(((IGPMessage)messages).IsError(), Host.Text(messages));
            Feature[] zones = Host.Zones(Output);
            Assert.Equal(new[] { 3, 2, 1 }, zones.Select(z => Convert.ToInt32(z.Attributes["ERGZone"])));
            Assert.All(zones, z => Assert.Equal("Compressed gas, poisonous, n.o.s. (Inhalation Hazard Zone A)", z.Attributes["Material"]));
            Assert.All(zones, z => Assert.Equal(123, Convert.ToInt32(z.Attributes["GuideNum"])));
            // Zone A, large spill at night: 1000 m around the point, 11000 m downwind to the north.
            Assert.Equal(2000, zones[2].Geometry.EnvelopeInternal.Width, 6);
            // A bearing of 0 runs north: 4300000 + 11000 = 4311000.
            Assert.Equal(4311000, zones[1].Geometry.EnvelopeInternal.MaxY, 6);
            // The downwind square is 11000 across the wind as well, so its east-west width is also
            // 11000.
            Assert.Equal(11000, zones[1].Geometry.EnvelopeInternal.Width, 6);
        }

        [Fact]
        public void StopsWithAnErrorOnAnUnknownSpatialReference()
        {
            IGPMessages messages = Run("1955", null);

            Assert.True(((IGPMessage)messages).IsError());
            Assert.Contains("Input is an unknown Coordinate system", Host.Text(messages));
            Assert.Empty(Host.Zones(Output));
        }

        [Fact]
        public void AnEmptyOrUnknownPlacardIsRefused()
        {
            foreach (string placard in new[] { "", "9999" })
            {
                IGPMessages messages = Run(placard);

                Assert.True(((IGPMessage)messages).IsError());
                // An empty placard fails as required and 9999 fails as unlisted; both messages
                // name the Placard ID parameter first.
                Assert.StartsWith("Placard ID", Host.Text(messages));
                Assert.Empty(Host.Zones(Output));
            }
        }
    }
}
