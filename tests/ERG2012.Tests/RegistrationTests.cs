/*
 * Calls the factory's COM register and unregister methods through reflection, as RegisterAssembly
 * would, and checks in the registry that the factory's key under the GP function factories
 * category appears and then disappears. The test writes to and reads from HKEY_CLASSES_ROOT.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.ADF.CATIDs;
using Microsoft.Win32;
using Xunit;

namespace ERG2012.Tests
{
    public class RegistrationTests
    {
        /// <summary>Runs the type's methods that carry the attribute, as RegisterAssembly runs them.</summary>
        private static void Invoke(Type type, Type attribute)
        {
            // Searches both public and non-public static methods, so a private register function
            // is still found.
            foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // Each marked method gets the Type as its single argument.
                if (method.IsDefined(attribute, false)) method.Invoke(null, new object[] { type });
            }
        }

        [Fact]
        public void TheRegisterFunctionAddsTheFactoryToTheCategoryAndTheUnregisterFunctionRemovesIt()
        {
            Type factory = typeof(EmergencyManagementGPFactory);
            // Builds the path CLSID\{guid}\Implemented Categories\ with the category id appended
            // as GPFunctionFactories.CATID gives it.
            string key = "CLSID\\{" + factory.GUID + "}\\Implemented Categories\\" + GPFunctionFactories.CATID;

            Invoke(factory, typeof(ComRegisterFunctionAttribute));
            Assert.NotNull(Registry.ClassesRoot.OpenSubKey(key));

            Invoke(factory, typeof(ComUnregisterFunctionAttribute));
            Assert.Null(Registry.ClassesRoot.OpenSubKey(key));
        }
    }
}
