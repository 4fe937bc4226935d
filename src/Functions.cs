using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;

namespace ERG2012
{
    /// <summary>
    /// Helpers the tools and the factory share: parameter values by name, the input features, and
    /// the name objects that describe a tool to the host.
    /// </summary>
    public static class Functions
    {
        /// <summary>The Value of the parameter of that Name; null when no parameter has it.</summary>
        public static IGPValue GetParameterValueByName(IArray values, string name)
        {
            for (int i = 0; i < values.Count; i++)
            {
                IGPParameter parameter = (IGPParameter)values.get_Element(i);
                if (parameter.Name == name)
                {
                    return parameter.Value;
                }
            }
            return null;
        }

        /// <summary>Opens the feature class that the value names, and a cursor over all its features.</summary>
        public static void GetFeaturesForInput(IGPValue input, out IFeatureClass featureClass, out IFeatureCursor featureCursor)
        {
            IName featureClassName = new GPUtilitiesClass().CreateFeatureClassName(input.GetAsText());
            featureClass = (IFeatureClass)featureClassName.Open();
            featureCursor = featureClass.Search(null, false);
        }

        public static IGPFunctionName CreateFunctionName(IGPFunction function, string category, string description,
            esriProductCode minimumProduct, IGPFunctionFactory factory)
        {
            IGPFunctionName functionName = new GPFunctionNameClass();
            functionName.Name = function.Name;
            functionName.DisplayName = function.DisplayName;
            functionName.Category = category;
            functionName.Description = description;
            functionName.MinimumProduct = minimumProduct;
            functionName.Factory = factory;
            return functionName;
        }

        /// <summary>The function's FullName, as the name object the host lists.</summary>
        public static IGPName GetFunctionName(IGPFunction function)
        {
            return (IGPName)function.FullName;
        }
    }
}
