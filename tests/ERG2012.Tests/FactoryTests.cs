/*
 * Enumerates the tools of EmergencyManagementGPFactory and checks that each can be reached in
 * three ways: by name, by its name object and by opening FullName. Each must agree on its name and
 * display name, and its metadata file must sit beside the test assembly. An unknown name or a null
 * name gives null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geoprocessing;
using Xunit;

namespace ERG2012.Tests
{
    public class FactoryTests
    {
        [Fact]
        public void ListsBothToolsAndGivesEachByNameAndByItsNameObject()
        {
            IGPFunctionFactory factory = new EmergencyManagementGPFactory();
            var listed = new List<string>();
            IEnumGPName names = factory.GetFunctionNames();
            // Next returns null after the last name, which ends the loop.
            for (IGPName name = names.Next(); name != null; name = names.Next())
            {
                listed.Add(name.Name);
                IGPFunction function = factory.GetFunction(name.Name);
                Assert.Equal(name.Name, function.Name);
                Assert.Equal(function.DisplayName, name.DisplayName);
                Assert.Equal(name.Name, factory.GetFunctionName(name.Name).Name);
                // FullName.Open goes through the name object back to the factory's GetFunction.
                Assert.Equal(name.Name, ((IGPFunction)function.FullName.Open()).Name);
                Assert.True(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, function.MetadataFile)));
            }
            Assert.Equal(new[] { "ERGByChemicalFunction", "ERGByPlacardFunction" }, listed.OrderBy(n => n));
            // A prefix of a tool name is not enough to find a tool; only the exact name is
            // accepted.
            Assert.Null(factory.GetFunction("ERGByChemical"));
            Assert.Null(factory.GetFunctionName(null));
        }
    }
}
