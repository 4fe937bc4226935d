using System;
using ESRI.ArcGIS;
using System.Collections.Generic;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geoprocessing;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using System.Collections;

namespace ERG2012
{
  /// <summary>
  /// Registration and unregistration both build their registry key from this GUID, so it must stay
  /// the same between install and uninstall.
  /// </summary>
  [Guid("65D3FF43-4EF9-40E2-943A-7B81EC6A3CB1")]
  [ClassInterface(ClassInterfaceType.AutoDispatch)]
  [ProgId("ERG2012.EmergencyManagementGPFactory")]
  public class EmergencyManagementGPFactory : IGPFunctionFactory
  {
    #region COM Registration Function(s)
    [ComRegisterFunction()]
    [ComVisible(false)]
    static void RegisterFunction(Type registerType)
    {
      //Required for ArcGIS Component Category Registrar support
      ArcGISCategoryRegistration(registerType);
    }

    [ComVisible(false)]
    [ComUnregisterFunction()]
    static void UnregisterFunction(Type registerType)
    {
      //Required for ArcGIS Component Category Registrar support
      ArcGISCategoryUnregistration(registerType);
    }

    #region ArcGIS Component Category Registrar generated code
    /// <summary>
    /// Required method for ArcGIS Component Category registration -
    /// Do not modify the contents of this method with the code editor.
    /// </summary>
    static private void ArcGISCategoryRegistration(Type registerType)
    {
      // Doubled braces emit literal braces, giving
      // HKEY_CLASSES_ROOT\CLSID\{65D3FF43-4EF9-40E2-943A-7B81EC6A3CB1}; unregistration must build
      // the identical string.
      string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
      GPFunctionFactories.Register(regKey);
    }

    /// <summary>
    /// Required method for ArcGIS Component Category unregistration -
    /// Do not modify the contents of this method with the code editor.
    /// </summary>
    static private void ArcGISCategoryUnregistration(Type registerType)
    {
      string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
      GPFunctionFactories.Unregister(regKey);
    }
    #endregion
    #endregion
    public EmergencyManagementGPFactory()
    {
      // Each tool object is a key and its tool name the value; lookups scan the values, so names
      // must stay unique and match the literals used in GetFunction, GetFunctionName and
      // GetFunctionNames.
      m_gpFunctionCollection = new Hashtable();

      //Load up the Collection of tools and their index mapping
      m_gpFunctionCollection.Add(new ERG2012ChemicalFunction(), "ERGByChemicalFunction");
      m_gpFunctionCollection.Add(new ERG2012PlacardFunction(), "ERGByPlacardFunction");     
    }
    ~EmergencyManagementGPFactory()
    {
      //Unload all the resources
      m_gpFunctionCollection = null;
    }

    //***************Member Variables*****************************************
    private Hashtable m_gpFunctionCollection;
    //**************************************************************************
    #region IGPFunctionFactory Members
    /// <summary>
    /// An alias is the substitute name given to the function. This name can appear in diagnostic messages or as a command line argument in Model Builder.
    /// </summary>
    public string Alias
    {
      get { return "EmergencyManagementGPFactory"; }
    }

    /// <summary>
    /// An identifier of the Emergency Managment Factory 
    /// </summary>
    public UID CLSID
    {
      get
      {
          IUID uid = new UIDClass();
          // This string matches the ProgId attribute on the class; keep the two in step.
          uid.Value = "ERG2012.EmergencyManagementGPFactory";
          return (UID)uid;
      }
    }

    /// <summary>
    /// This method is required to return a IGPFunction whose name matches the string name defined in the parameter.
    /// </summary>
    /// <param name="Name"></param>
    /// <returns></returns>
    public IGPFunction GetFunction(string Name)
    {
      // The match is exact and case-sensitive; any other name, including null, falls through to
      // the final return of null.
      if (Name == "ERGByChemicalFunction")
      {
          IDictionaryEnumerator functionEnum = m_gpFunctionCollection.GetEnumerator();
          while (functionEnum.MoveNext())
          {
              // Values are the name strings added in the constructor, so ToString returns them
              // unchanged.
              if (functionEnum.Value.ToString() == "ERGByChemicalFunction")
              {
              // The same instance is handed out on every call, since the tools are created once
              // per factory.
              return (IGPFunction)functionEnum.Key;
              }
          }
      }
      if (Name == "ERGByPlacardFunction")
      {
          IDictionaryEnumerator functionEnum = m_gpFunctionCollection.GetEnumerator();
          while (functionEnum.MoveNext())
          {
              if (functionEnum.Value.ToString() == "ERGByPlacardFunction")
              {
                  return (IGPFunction)functionEnum.Key;
              }
          }
      }


      return null;
    }

    /// <summary>
    /// The factory supplies no function environments.
    /// </summary>
    /// <returns></returns>
    public IEnumGPEnvironment GetFunctionEnvironments()
    {
      return null;
    }

    /// <summary>
    /// This method returns the specified Geoprocessing function name 
    /// </summary>
    /// <param name="Name">Name(String)-[in] String defining the name of the IGPFunctionName to return</param>
    /// <returns></returns>
    public IGPName GetFunctionName(string Name)
    {
      if (Name == "ERGByChemicalFunction")
      {
          IDictionaryEnumerator functionEnum = m_gpFunctionCollection.GetEnumerator();
          while (functionEnum.MoveNext())
          {
              if (functionEnum.Value.ToString() == "ERGByChemicalFunction")
              {
                  return Functions.GetFunctionName((IGPFunction)functionEnum.Key);
              }
          }
      }

      if (Name == "ERGByPlacardFunction")
      {
          IDictionaryEnumerator functionEnum = m_gpFunctionCollection.GetEnumerator();
          while (functionEnum.MoveNext())
          {
              if (functionEnum.Value.ToString() == "ERGByPlacardFunction")
              {
                  return Functions.GetFunctionName((IGPFunction)functionEnum.Key);
              }
          }
      }
      return null;
    }

    /// <summary>
    /// The Name of the Factory
    /// </summary>
    public string Name
    {
      get { return "Emergency Management Function Factory"; }
    }

    /// <summary>
    /// Returns an IEnumerator of GeoprocessingNames of all the functions contained within this Function Factory
    /// </summary>
    /// <returns></returns>
    public IEnumGPName GetFunctionNames()
    {

      // One object serves as IArray while adding and as IEnumGPName on return.
      IArray toolsFactoryNameArray = new EnumGPNameClass();

      IDictionaryEnumerator functionEnum = m_gpFunctionCollection.GetEnumerator();
      while (functionEnum.MoveNext())
      {
          // Names come out in Hashtable enumeration order, which need not match the order they
          // were added; entries with any other name are skipped.
          if (functionEnum.Value.ToString() == "ERGByChemicalFunction")
          {
              object toolFactoryName = Functions.GetFunctionName((IGPFunction)functionEnum.Key);
              //append them all together
              toolsFactoryNameArray.Add(toolFactoryName);
          }
          if (functionEnum.Value.ToString() == "ERGByPlacardFunction")
          {
              object toolFactoryName2 = Functions.GetFunctionName((IGPFunction)functionEnum.Key);
              //append them all together
              toolsFactoryNameArray.Add(toolFactoryName2);
          }
      }


      return (IEnumGPName)toolsFactoryNameArray;
    }
    #endregion
  }
}
