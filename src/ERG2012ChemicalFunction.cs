/*
 * Builds an ArcGIS geoprocessing tool, exposed through COM, that turns one incident point and a
 * chosen material into three polygon features describing ERG zones. ParameterInfo builds the six
 * parameters once and, while doing so, opens the lookup table in the folder found through the
 * registry and fills the material list from it. Execute relies on both that cached parameter array
 * and that table, so ParameterInfo must have been read before Execute runs. Execute validates the
 * values and puts the first input point into a feet or meter projection, reprojecting geographic
 * input into a computed UTM zone. It then creates the output feature class, reads the radius and
 * downwind distance for the chosen spill size and time of day, and writes a circle, a downwind
 * rectangle and their union. Failures inside Execute are reported through the message object
 * instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.esriSystem;
using Microsoft.Win32;

namespace ERG2012
{
    /// <summary>
    /// Geoprocessing function that builds ERG isolation and protection zones for a chosen material.
    /// </summary>
    [Guid("B65CD295-7977-4D97-9D66-830FED922482")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    [ProgId("ERG2012.ERG2012ChemicalFunction")]
    public class ERG2012ChemicalFunction : IGPFunction
    {
        // Class Constructor
        public ERG2012ChemicalFunction()
        {
            // Category, description and minimum product code are only read by FullName, which
            // hands them to Functions.CreateFunctionName together with the factory.
            m_category = "Public Safety Modeling";
            m_description = "Uses the Emergency Resource Guide to calculate isolation and protection zones";
            m_minESRIProductCode = ESRI.ArcGIS.esriSystem.esriProductCode.esriProductCodeBasic;

            m_GPUtilities = new GPUtilitiesClass();
            // The install folder is resolved once, at construction, and every later file access
            // (metadata file, lookup table) is built on it; an empty result makes those paths
            // relative.
            m_installPath = GetPathToFiles();
        }

        #region "Private Members"

        private string m_category = "";
        private string m_description = "";
        /// <summary>
        /// Joined to m_installPath in MetadataFile, so it must stay a bare file name.
        /// </summary>
        private string m_metadatafile = "ERGModel.xml";
        private ESRI.ArcGIS.esriSystem.esriProductCode m_minESRIProductCode;
        private IGPFunctionFactory m_gpFunctionFactory = null;
        private IGPUtilities m_GPUtilities;
        /// <summary>
        /// Null until ParameterInfo is first read; after that the same array is reused by Validate
        /// and Execute as the parameter definitions for InternalValidate.
        /// </summary>
        private IArray m_Parameters;
        /// <summary>
        /// Assigned only inside ParameterInfo; Execute queries it for the chosen material, so it is
        /// null if ParameterInfo has not run on this instance.
        /// </summary>
        private ITable m_sourceTable;
        /// <summary>
        /// The two flags record which feet unit the input projection uses; they are set during unit
        /// detection in Execute and applied later to the distances read from the table.
        /// </summary>
        private bool m_booPrjFeet = false;
        private bool m_booPrjIntFeet = false;
        private string m_installPath; 

        /// <summary>
        /// Reads the COM registration of this class to find the folder that holds the DLL, the
        /// metadata XML and the lookup table.
        /// </summary>
        private string GetPathToFiles()
        {
            // Get the install path of the class from the registry
            string regPath = @"CLSID\{B65CD295-7977-4D97-9D66-830FED922482}\InprocServer32";
            // The key path is built from the same Guid as the class attribute, so the two must be
            // changed together.
            RegistryKey gpFunctionExtensionRegKey = Registry.ClassesRoot.OpenSubKey(regPath);
            if (gpFunctionExtensionRegKey == null)
            {
                // Falls back to the registry view used for 32-bit registrations when the key is
                // not found in the normal view.
                gpFunctionExtensionRegKey = Registry.ClassesRoot.OpenSubKey(@"Wow6432Node\" + regPath);
            }

            string codeBase = "";
            if (gpFunctionExtensionRegKey != null)
            {
                codeBase = gpFunctionExtensionRegKey.GetValue("CodeBase", "").ToString().Replace("file:///", "");
                int index = codeBase.LastIndexOf("ERG2012.dll");
                // LastIndexOf returns -1 when the DLL name is absent, and then the full CodeBase
                // string is kept; a match at position 0 is also left uncut.
                if (index > 0)
                {
                    codeBase = codeBase.Substring(0, index);
                }
            } // if !null
            // Returns an empty string when neither registry key exists.
            return codeBase;
        } // string GetPathToFiles()
    

        #endregion

        #region Finalize
        ~ERG2012ChemicalFunction()
        {
            m_gpFunctionFactory = null;
        }
        #endregion

        #region "IGPFunction Implementations"
        public ESRI.ArcGIS.esriSystem.UID DialogCLSID
        {
            get
            {
                return null;
            }
        } // DialogCLSID

        public string DisplayName
        {
            get
            {
                return "ERG 2012 By Chemical Name";
            }
        } // DisplayName

        public void Execute(IArray paramvalues, ITrackCancel trackcancel, IGPEnvironmentManager envMgr, IGPMessages message)
        {
            try
            {
                // Validation runs again with the cached definitions, without updating values, so
                // Execute does not trust whatever the dialog last checked.
                IGPMessages myMessages = m_GPUtilities.InternalValidate(m_Parameters,paramvalues,false,false,envMgr);

                IGPMessage myMessage = (IGPMessage)myMessages;

                // Only when validation reports no error is any output produced; otherwise the
                // validation messages are passed on at the else branch.
                if (!myMessage.IsError())
                {
                    message.AddMessage("   Get input source points");
                    // Parameter names used by Execute must match the Name values set in
                    // ParameterInfo, or the lookup fails.
                    IGPValue inputFClass = Functions.GetParameterValueByName(paramvalues, "input_featureclass");
                    IFeatureCursor ipInFeatureCursor;
                    IFeatureClass inFClass;

                    Functions.GetFeaturesForInput(inputFClass, out inFClass, out ipInFeatureCursor);
                    // Only the first feature from the cursor is used and the rest are ignored; an
                    // empty input gives null, which makes both attempts below throw and ends in
                    // the unknown coordinate system error.
                    IFeature ipInSourceFeature = ipInFeatureCursor.NextFeature();


                    message.AddMessage("   Create output featureclass");
                    IGPValue outputFClass = Functions.GetParameterValueByName(paramvalues, "out_featureclass");
                    // The output name is built from the text of the output parameter; the class
                    // itself is created only once the target spatial reference is known.
                    IName outFeatureClassName = m_GPUtilities.CreateFeatureClassName(outputFClass.GetAsText());
 
                    IFeatureClass ipOutFeatureClass = null;
                    ISpatialReference pOutSpatialReference = null;
 #region "Projecting Input Features"
                    // These start at zero and receive their real values from the lookup table
                    // later in Execute.
                    double modIsolationRadius = 0;
                    double modDownwindDistance = 0;
                    IPoint projPoint;

                    IProjectedCoordinateSystem inSR = null;

                    ISpatialReferenceFactory SpatialRefFact;
                    int UTMNum;
                    IPoint inPoint;
                    string UTMString;
                    IProjectedCoordinateSystem UTMprj;
                    ISpatialReference UTMSpatialRef;
                    IPoint updPoint;
                    // The flags are fields and persist between runs, so they are cleared here;
                    // otherwise a previous feet run would scale distances for a later meter run.
                    m_booPrjFeet = false;
                    m_booPrjIntFeet = false;

                    try
                    {
                        // The cast throws for a geographic (non-projected) reference, which sends
                        // control to the catch block that tries a UTM reprojection.
                        inSR = (IProjectedCoordinateSystem)ipInSourceFeature.Shape.SpatialReference;
                        pOutSpatialReference = ipInSourceFeature.Shape.SpatialReference;
                        // With projected input the output class shares the input's spatial
                        // reference.
                        ipOutFeatureClass = CreateOutputFeatureClass((IDatasetName)outFeatureClassName, ipInSourceFeature.Shape.SpatialReference, ref message);
                        // ShapeCopy gives a separate geometry, so assigning a spatial reference
                        // here leaves the input feature untouched.
                        projPoint = (IPoint)ipInSourceFeature.ShapeCopy ;
                        projPoint.SpatialReference = pOutSpatialReference;                         
                        // Unit names are matched exactly; US survey feet, international feet and
                        // meters are the three accepted cases and any other linear unit stops the
                        // tool.
                        if (inSR.CoordinateUnit.Name == "Foot_US")
                        {
                            modIsolationRadius = modIsolationRadius * 3.2808333;
                            modDownwindDistance = modDownwindDistance * 3.2808333;
                            m_booPrjFeet = true;
                            message.AddMessage("   Units of measure are in US feet, converting to meters");
                        }
                        else if (inSR.CoordinateUnit.Name == "Foot")
                        {
                            modIsolationRadius = modIsolationRadius * 3.2808399;
                            modDownwindDistance = modDownwindDistance * 3.2808399;
                            m_booPrjIntFeet = true;
                            message.AddMessage("   Units of measure are in International feet, converting to meters");
                        }
                        else if (inSR.CoordinateUnit.Name != "Meter")
                        {
                            // Returning here stores no features.
                            message.AddError(1, "Units of input data must be in Feet or Meters.  This tool will not work with your units");
                            return;
                        }
                        else
                        {
                            message.AddMessage("   Units of measure are in meters- no need to convert");
                        }

                    }
                    catch
                    {
                        // Not a Projected Coodinate System, try Geographic
                        // Since we are dealing with smaller distances, see if we can just project into 
                        // a UTM system

                        try 
                        {
                            message.AddMessage("    Input is in Decimal Degrees.  Trying to intersect with UTM zone and reproject.");
                            // Any exception from the projected attempt lands here, so this path
                            // also runs for failures that are not caused by a geographic
                            // reference.
                            SpatialRefFact = new SpatialReferenceEnvironmentClass();
                            inPoint = (IPoint)ipInSourceFeature.ShapeCopy;

                            // Zone from longitude: for X = -77, (-80)/6 + 0.5 = -12.83, floor -13,
                            // plus 31 gives 18; for X = 1 the result is 31.
                            UTMNum = (int)System.Math.Floor((inPoint.X - 3) / 6 + 0.5) + 31;
                            // Only the upper bound is clamped; X near 180 would otherwise yield
                            // 61.
                            if (UTMNum > 60)
                            {
                                UTMNum = 60;
                            }
                            message.AddMessage("   UTM ZONE: " + UTMNum);

                            // Y above zero picks the 326 prefix; the equator (Y = 0) and the
                            // southern hemisphere pick 327.
                            if (inPoint.Y > 0)
                            {
                                if (UTMNum < 10)
                                {
                                    // Single-digit zones are padded so the code keeps five digits:
                                    // zone 5 north gives 32605, zone 18 north gives 32618.
                                    UTMString = "3260" + UTMNum;
                                }
                                else
                                {
                                    UTMString = "326" + UTMNum;
                                }
                            }
                            else
                            {
                                if (UTMNum < 10)
                                {
                                    UTMString = "3270" + UTMNum;
                                }
                                else
                                {
                                    UTMString = "327" + UTMNum;
                                }
                            }

                            // The text code is converted to Int16 and used as the factory code of
                            // a projected coordinate system; a conversion or factory failure falls
                            // to the inner catch.
                            UTMprj = SpatialRefFact.CreateProjectedCoordinateSystem(System.Convert.ToInt16(UTMString));

                            // Sets the XY false origin to 0,0 and 1000 units per coordinate unit
                            // on the new system before points are projected into it.
                            UTMprj.SetFalseOriginAndUnits(0, 0, 1000);
                            UTMSpatialRef = UTMprj;
                            updPoint = (IPoint)ipInSourceFeature.ShapeCopy;
                            updPoint.SpatialReference = ipInSourceFeature.Shape.SpatialReference;
                            // Project works in place, so updPoint now holds UTM coordinates in
                            // meters, and projPoint then refers to the same object.
                            updPoint.Project(UTMSpatialRef);

                            projPoint = updPoint;

                            pOutSpatialReference = updPoint.SpatialReference;
                            // In this path the output class uses the UTM reference, not the
                            // input's geographic one, and the feet flags stay false so table
                            // distances are used unchanged.
                            ipOutFeatureClass = CreateOutputFeatureClass((IDatasetName)outFeatureClassName, updPoint.SpatialReference, ref message);

                        }
                                  
                        catch
                        {
                            // Geographic, but still not with-in UTM zones.  Bow out.
                            message.AddError(1, "    Input is an unknown Coordinate system");
                            return;
                        }
                    }
    #endregion
                    message.AddMessage("   Add fields to store output values");
                    
                    // Fields are added to the already created class; each name here must match the
                    // FindField lookups used when features are filled in, where a missing name
                    // yields -1.
                    IFieldEdit ipNewFieldEdit = new FieldClass();
                    ipNewFieldEdit.Name = "ERGZone";
                    ipNewFieldEdit.Type_2 = esriFieldType.esriFieldTypeInteger;
                    ipOutFeatureClass.AddField(ipNewFieldEdit);

                    IFieldEdit ipNewFieldEdit2 = new FieldClass();
                    ipNewFieldEdit2.Name = "XOrigin";
                    ipNewFieldEdit2.Type_2 = esriFieldType.esriFieldTypeDouble;
                    ipOutFeatureClass.AddField(ipNewFieldEdit2);

                    IFieldEdit ipNewFieldEdit3 = new FieldClass();
                    ipNewFieldEdit3.Name = "YOrigin";
                    ipNewFieldEdit3.Type_2 = esriFieldType.esriFieldTypeDouble;
                    ipOutFeatureClass.AddField(ipNewFieldEdit3);

                    IFieldEdit ipNewFieldEdit4 = new FieldClass();
                    ipNewFieldEdit4.Name = "Material";
                    ipNewFieldEdit4.Type_2 = esriFieldType.esriFieldTypeString;
                    ipOutFeatureClass.AddField(ipNewFieldEdit4);

                    IFieldEdit ipNewFieldEdit5 = new FieldClass();
                    ipNewFieldEdit5.Name = "SpillTime";
                    ipNewFieldEdit5.Type_2 = esriFieldType.esriFieldTypeString;
                    ipOutFeatureClass.AddField(ipNewFieldEdit5);

                    IFieldEdit ipNewFieldEdit6 = new FieldClass();
                    ipNewFieldEdit6.Name = "SpillSize";
                    ipNewFieldEdit6.Type_2 = esriFieldType.esriFieldTypeString;
                    ipOutFeatureClass.AddField(ipNewFieldEdit6);

                    IFieldEdit ipNewFieldEdit7 = new FieldClass();
                    ipNewFieldEdit7.Name = "Date";
                    ipNewFieldEdit7.Type_2 = esriFieldType.esriFieldTypeString;
                    ipOutFeatureClass.AddField(ipNewFieldEdit7);

                    // The last field is built through IField and then edited through IFieldEdit on
                    // the same object; the result is the same as for the others.
                    IField ipField = new FieldClass();
                    IFieldEdit ipNewFieldEdit8 = (IFieldEdit)ipField;
                    ipNewFieldEdit8.Name = "GuideNum";
                    ipNewFieldEdit8.Type_2 = esriFieldType.esriFieldTypeInteger;
                    ipOutFeatureClass.AddField(ipField);

 
                      

                    IGPValue material_type = Functions.GetParameterValueByName(paramvalues, "material_type");
                    // The material text comes from a coded value domain filled from the same
                    // table, so in normal use it matches a MATERIAL value exactly.
                    string strMaterialType = material_type.GetAsText();

                    IGPValue wind_direction = Functions.GetParameterValueByName(paramvalues, "wind_direction");
                    // The bearing is parsed from the parameter's text; the range domain keeps it
                    // between 0 and 360.
                    double dWindDirection = System.Convert.ToDouble(wind_direction.GetAsText());

                    IGPValue day_night = Functions.GetParameterValueByName(paramvalues, "day_night");
                    string strDayNight = day_night.GetAsText();

                    IGPValue large_small = Functions.GetParameterValueByName(paramvalues, "large_small");
                    string strLargeSmall = large_small.GetAsText();

                    
                    // look up the selected material in the source table

                    IQueryFilter ipQueryFilter;
                    ipQueryFilter = new QueryFilterClass();
                    // Single quotes are doubled so a name such as O'Neil becomes MATERIAL =
                    // 'O''Neil'; a null material becomes an empty literal.
                    ipQueryFilter.WhereClause = "MATERIAL = '" + (strMaterialType ?? "").Replace("'", "''") + "'";
                    ICursor ipCursor = m_sourceTable.Search(ipQueryFilter, true);
                    // Only the first matching row is read; with no match NextRow returns null, and
                    // the field reads below throw into the outer catch.
                    IRow ipRow = ipCursor.NextRow();
                    // The casts unbox directly, so GuideNum must be stored as a 32-bit integer and
                    // the distance columns as doubles, or an InvalidCastException reaches the
                    // outer catch.
                    int iGuideNum = (int)ipRow.get_Value(ipRow.Fields.FindField("GuideNum"));

                    // Only the exact text Small selects the SM columns; any other value, Large
                    // included, uses the LG columns, and in the same way anything but Day selects
                    // the night column.
                    if (strLargeSmall == "Small")
                    {
                        // Both distances are read in meters.
                        modIsolationRadius = (double)ipRow.get_Value(ipRow.Fields.FindField("SM_RAD"));
                        if (strDayNight == "Day")
                        {
                            modDownwindDistance = (double)ipRow.get_Value(ipRow.Fields.FindField("SMDWD_DAY"));
                        }
                        else
                        {
                            modDownwindDistance = (double)ipRow.get_Value(ipRow.Fields.FindField("SMDWD_NITE"));
                        }

                    }
                    else
                    {
                        modIsolationRadius = (double)ipRow.get_Value(ipRow.Fields.FindField("LG_RAD"));
                        if (strDayNight == "Day")
                        {
                            modDownwindDistance = (double)ipRow.get_Value(ipRow.Fields.FindField("LGDWD_DAY"));
                        }
                        else
                        {
                            modDownwindDistance = (double)ipRow.get_Value(ipRow.Fields.FindField("LGDWD_NITE"));
                        }                        
                    
                    }

                    // The table distances are scaled into the units of a feet projection: 800
                    // becomes 2624.67 at 3.2808333 per unit and 2624.67 (2624.672) at 3.2808399;
                    // at most one flag is set because they come from exclusive branches.
                    if (m_booPrjFeet)
                    {
                        modDownwindDistance = modDownwindDistance * 3.2808333;
                        modIsolationRadius = modIsolationRadius * 3.2808333;
                    }
                    if (m_booPrjIntFeet)
                    {
                        modDownwindDistance = modDownwindDistance * 3.2808399;
                        modIsolationRadius = modIsolationRadius * 3.2808399;
                    } 


                    ITopologicalOperator ipInsideIsolationTopo = (ITopologicalOperator)projPoint;
                    // Buffer uses the point's projection units, which is why the scaling above has
                    // to happen before this call; the result is the circular zone around the
                    // incident.
                    IPolygon ipInsideIsolationPoly = (IPolygon)ipInsideIsolationTopo.Buffer(modIsolationRadius);


                    // Turns a compass bearing (clockwise from north) into a math angle
                    // (counter-clockwise from east): bearing 0 gives 90, bearing 90 gives 0,
                    // bearing 180 gives -90.
                    dWindDirection = (dWindDirection - 90) * -1;
                    IPoint ipTargetPoint = ConstructAngleDistance(projPoint, dWindDirection, modDownwindDistance);

                    // Adding 90 and 270 gives the left and right sides of the wind line; results
                    // may stay negative (bearing 180 gives 0 and 180, but bearing 270 gives 270
                    // and 90), which the trig in ConstructAngleDistance accepts.
                    double dbPerpAngle = dWindDirection + 90;
                    if (dbPerpAngle > 360)
                    {
                        dbPerpAngle = dbPerpAngle - 360;
                    }
                    double dbPerpAngle2 = dWindDirection + 270;
                    if (dbPerpAngle2 > 360)
                    {
                        dbPerpAngle2 = dbPerpAngle2 - 360;
                    }

                    // The downwind area is a rectangle, modDownwindDistance long along the wind and
                    // modDownwindDistance wide, with half of the width on each side of the wind line.
                    IPoint ipPerpPoint1 = ConstructAngleDistance(projPoint, dbPerpAngle, modDownwindDistance / 2);
                    // Point1 is on the left of the wind line at the source and Point2 on the
                    // right, each half the downwind distance away.
                    IPoint ipPerpPoint2 = ConstructAngleDistance(projPoint, dbPerpAngle2, modDownwindDistance / 2);

                    // Point3 and Point4 repeat that offset at the far end, so the source and
                    // target points sit at the middles of the two short sides.
                    IPoint ipPerpPoint3 = ConstructAngleDistance(ipTargetPoint, dbPerpAngle, modDownwindDistance / 2);
                    IPoint ipPerpPoint4 = ConstructAngleDistance(ipTargetPoint, dbPerpAngle2, modDownwindDistance / 2);

                    // A new PolygonClass is filled through IPointCollection; passing Type.Missing
                    // for the before and after arguments appends each vertex at the end.
                    IPointCollection ipTargetPointCollection = new PolygonClass();


                    object obj = Type.Missing;
                    ipTargetPointCollection.AddPoint(projPoint, ref obj, ref obj);
                    ipTargetPointCollection.AddPoint(ipPerpPoint1, ref obj, ref obj);
                    ipTargetPointCollection.AddPoint(ipPerpPoint3, ref obj, ref obj);
                    ipTargetPointCollection.AddPoint(ipTargetPoint, ref obj, ref obj);
                    ipTargetPointCollection.AddPoint(ipPerpPoint4, ref obj, ref obj);
                    ipTargetPointCollection.AddPoint(ipPerpPoint2, ref obj, ref obj);
                    // Vertex order is source, left near, left far, target, right far, right near
                    // and back to source, closing the ring on the starting point.
                    ipTargetPointCollection.AddPoint(projPoint, ref obj, ref obj);

                    IPolygon ipTargetIsolationPoly = (IPolygon)ipTargetPointCollection;
                    ITopologicalOperator ipTargetIsolationSimplePoly = (ITopologicalOperator)ipTargetIsolationPoly;
                    // Simplify normalises the hand-built ring into a topologically correct polygon
                    // before it is used in Union and stored.
                    ipTargetIsolationSimplePoly.Simplify();


                    // Union returns a new polygon combining the rectangle and the circle; neither
                    // input geometry is changed.
                    IPolygon ipDownWindIsolationPoly = (IPolygon)ipTargetIsolationSimplePoly.Union(ipInsideIsolationPoly);
                    

                    // Three features are written: ERGZone 3 is the union, 2 the downwind rectangle
                    // and 1 the circle, all carrying the same attribute values.
                    IFeature ipDownWindIsoFeatureBuffer = ipOutFeatureClass.CreateFeature();
                    ipDownWindIsoFeatureBuffer.Shape = ipDownWindIsolationPoly;
                    ipDownWindIsoFeatureBuffer.set_Value(ipDownWindIsoFeatureBuffer.Fields.FindField("ERGZone"), 3);
                    // XOrigin and YOrigin hold the incident point in the output projection, which
                    // is UTM when the input was geographic.
                    ipDownWindIsoFeatureBuffer.set_Value(ipDownWindIsoFeatureBuffer.Fields.FindField("XOrigin"), projPoint.X);
                    ipDownWindIsoFeatureBuffer.set_Value(ipDownWindIsoFeatureBuffer.Fields.FindField("YOrigin"), projPoint.Y);
                    ipDownWindIsoFeatureBuffer.set_Value(ipDownWindIsoFeatureBuffer.Fields.FindField("Material"), strMaterialType);

                    ipDownWindIsoFeatureBuffer.set_Value(ipDownWindIsoFeatureBuffer.Fields.FindField("SpillTime"), strDayNight);
                    ipDownWindIsoFeatureBuffer.set_Value(ipDownWindIsoFeatureBuffer.Fields.FindField("SpillSize"), strLargeSmall);
                    // DateTime.Now is read separately for each feature, so the three values can
                    // differ slightly.
                    ipDownWindIsoFeatureBuffer.set_Value(ipDownWindIsoFeatureBuffer.Fields.FindField("Date"), System.DateTime.Now);
                    ipDownWindIsoFeatureBuffer.set_Value(ipDownWindIsoFeatureBuffer.Fields.FindField("GuideNum"), iGuideNum);
                    // Store writes the feature; until then the shape and attributes exist only on
                    // the new feature object.
                    ipDownWindIsoFeatureBuffer.Store();


                    message.AddMessage("   Created Feature that represents union of Initial buffer and isolation distance");

                    IFeature ipSimpleIsoFeature = ipOutFeatureClass.CreateFeature();
                    // ipTargetIsolationPoly is the same object that was simplified at the Simplify
                    // call, since both variables come from one cast.
                    ipSimpleIsoFeature.Shape = ipTargetIsolationPoly;
                    ipSimpleIsoFeature.set_Value(ipSimpleIsoFeature.Fields.FindField("ERGZone"), 2);
                    ipSimpleIsoFeature.set_Value(ipSimpleIsoFeature.Fields.FindField("XOrigin"), projPoint.X);
                    ipSimpleIsoFeature.set_Value(ipSimpleIsoFeature.Fields.FindField("YOrigin"), projPoint.Y);
                    ipSimpleIsoFeature.set_Value(ipSimpleIsoFeature.Fields.FindField("Material"), strMaterialType);

                    ipSimpleIsoFeature.set_Value(ipSimpleIsoFeature.Fields.FindField("SpillTime"), strDayNight);
                    ipSimpleIsoFeature.set_Value(ipSimpleIsoFeature.Fields.FindField("SpillSize"), strLargeSmall);
                    ipSimpleIsoFeature.set_Value(ipSimpleIsoFeature.Fields.FindField("Date"), System.DateTime.Now);
                    ipSimpleIsoFeature.set_Value(ipSimpleIsoFeature.Fields.FindField("GuideNum"), iGuideNum);
                    ipSimpleIsoFeature.Store();


                    message.AddMessage("   Created Isolation Polygon");

                    IFeature ipInitialFeatureBuffer = ipOutFeatureClass.CreateFeature();
                    // The innermost zone reuses the buffer that also went into the union.
                    ipInitialFeatureBuffer.Shape = ipInsideIsolationPoly;
                    ipInitialFeatureBuffer.set_Value(ipInitialFeatureBuffer.Fields.FindField("ERGZone"), 1);
                    ipInitialFeatureBuffer.set_Value(ipInitialFeatureBuffer.Fields.FindField("XOrigin"), projPoint.X);
                    ipInitialFeatureBuffer.set_Value(ipInitialFeatureBuffer.Fields.FindField("YOrigin"), projPoint.Y);
                    ipInitialFeatureBuffer.set_Value(ipInitialFeatureBuffer.Fields.FindField("Material"), strMaterialType);

                    ipInitialFeatureBuffer.set_Value(ipInitialFeatureBuffer.Fields.FindField("SpillTime"), strDayNight);
                    ipInitialFeatureBuffer.set_Value(ipInitialFeatureBuffer.Fields.FindField("SpillSize"), strLargeSmall);
                    ipInitialFeatureBuffer.set_Value(ipInitialFeatureBuffer.Fields.FindField("Date"), System.DateTime.Now);
                    ipInitialFeatureBuffer.set_Value(ipInitialFeatureBuffer.Fields.FindField("GuideNum"), iGuideNum);
                    ipInitialFeatureBuffer.Store();


                    message.AddMessage("   Created Initial Buffer");
                }
                else
                {
                    // On a validation error the validation messages are copied to the caller and
                    // nothing is created.
                    message.Add(myMessage);
                }
               
            } 
            catch(Exception e)
            {
                // Any exception from the steps above, including a missing material row or a null
                // output class, is turned into an error message here.
                message.AddError(8565957, e.Message);
            }
            
        } // Execute

        public IName FullName
        {
            get
            {
                // A new factory is created and kept in the field every time FullName is read.
                m_gpFunctionFactory = (IGPFunctionFactory)new EmergencyManagementGPFactory();
                return (IName)Functions.CreateFunctionName(this, m_category, m_description, m_minESRIProductCode, m_gpFunctionFactory);
            }
        } // FullName

        public object GetRenderer(IGPParameter pParam)
        {
            return null;
        } // GetRenderer

        public int HelpContext
        {
            get
            {
                return 0;
            }
        } // HelpContext

        public string HelpFile
        {
            get
            {
                return "";
            }
        } // HelpFile

        /// <summary>
        /// No license check is made; the tool reports itself licensed in every case.
        /// </summary>
        public bool IsLicensed()
        {
            return true;
        }

        public string MetadataFile
        {
            get
            {
                // Depends on m_installPath ending with a separator, which GetPathToFiles keeps
                // when it cuts off the DLL name.
                return m_installPath + m_metadatafile;
            }
        }

        public string Name
        {
            get
            {
                return "ERGByChemicalFunction";
            }
        } // Name
        
   
        
        public IArray ParameterInfo
        {
            get
            {
                //
                // define the parameters
                //
                if (m_Parameters == null)
                {
                    // The whole parameter list, including the table read, is built only on the
                    // first read; later reads return the cached array.
                    m_Parameters = new ESRI.ArcGIS.esriSystem.ArrayClass();
                    IGPParameterEdit pengpParameterEdit;

                    // Parameter 0 - incident location input
                    pengpParameterEdit = new GPParameterClass();
                    pengpParameterEdit.DataType = new DEFeatureClassTypeClass();
                    pengpParameterEdit.Value = new DEFeatureClassClass();
                    pengpParameterEdit.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
                    pengpParameterEdit.DisplayName = "Incident Location";
                    pengpParameterEdit.Enabled = true;
                    pengpParameterEdit.Name = "input_featureclass";
                    pengpParameterEdit.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;                   


                    m_Parameters.Add(pengpParameterEdit);

                    // List of chemicals to model
                    pengpParameterEdit = new GPParameterClass();
                    pengpParameterEdit.DataType = new GPStringTypeClass();

                    IGPString pengpString = new GPStringClass();

                    IGPCodedValueDomain pengpDomain = new GPCodedValueDomainClass();

                    // The install folder is opened as a shapefile workspace so the lookup .dbf can
                    // be read as a table.
                    IWorkspaceFactory ipWorkspaceFact = new ESRI.ArcGIS.DataSourcesFile.ShapefileWorkspaceFactoryClass();

                    IFeatureWorkspace ipFeatWS = (IFeatureWorkspace)ipWorkspaceFact.OpenFromFile(m_installPath, 0);
                    // Side effect Execute depends on: the opened table is kept in m_sourceTable
                    // for the material query.
                    m_sourceTable = ipFeatWS.OpenTable("ERG2012LookupTable.dbf");

                    IQueryFilter ipQueryFilter;
                    ipQueryFilter = new QueryFilterClass();
                    // An empty filter returns every row, so each MATERIAL value becomes a choice;
                    // the recycling cursor is fine because values are copied to strings at once.
                    ICursor ipCursor = m_sourceTable.Search(ipQueryFilter, true);
                    IRow ipRow = ipCursor.NextRow();

                    while (ipRow!=null)
                    {
                        // Code and display name are both the MATERIAL text, which is the same text
                        // Execute later puts into its where clause.
                        pengpDomain.AddStringCode(ipRow.get_Value(ipRow.Fields.FindField("MATERIAL")).ToString(),ipRow.get_Value(ipRow.Fields.FindField("MATERIAL")).ToString());
                        ipRow = ipCursor.NextRow();
                    }

                    pengpParameterEdit.Domain = (IGPDomain)pengpDomain;
                    // The material parameter starts with an empty string value.
                    pengpParameterEdit.Value = (IGPValue)pengpString;
                    pengpParameterEdit.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;

                    pengpParameterEdit.DisplayName = "Material Type";
                    pengpParameterEdit.Enabled = true;
                    pengpParameterEdit.Name = "material_type";
                    pengpParameterEdit.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;

                    

                    m_Parameters.Add(pengpParameterEdit);

                    pengpParameterEdit = new GPParameterClass();
                    pengpParameterEdit.DataType = new GPDoubleTypeClass();

                    IGPDouble pengpDouble = new GPDoubleClass();

                    // Bounds are 0 and 360 so the bearing covers one full turn.
                    IRangeDomain pengpDomain2 = new GPRangeDomainClass();
                    pengpDomain2.MinValue = 0;
                    pengpDomain2.MaxValue = 360;
                    pengpParameterEdit.Domain = (IGPDomain)pengpDomain2;
                    pengpParameterEdit.Value = (IGPValue)pengpDouble;
                    pengpParameterEdit.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;

                    // The label says the bearing is where the wind blows to; Execute places the
                    // downwind rectangle along exactly that bearing.
                    pengpParameterEdit.DisplayName = "Wind Bearing (direction blowing to, 0 - 360)";
                    pengpParameterEdit.Enabled = true;
                    pengpParameterEdit.Name = "wind_direction";
                    pengpParameterEdit.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;                    

                    m_Parameters.Add(pengpParameterEdit);


                    pengpParameterEdit = new GPParameterClass();
                    pengpParameterEdit.DataType = new GPStringTypeClass();
                    IGPString pengpString2 = new GPStringClass();

                    IGPCodedValueDomain pengpDomain3 = new GPCodedValueDomainClass();
                    // These codes are compared as exact strings in Execute, so changing them here
                    // needs the same change there.
                    pengpDomain3.AddStringCode("Day", "Day");
                    pengpDomain3.AddStringCode("Night", "Night");
                    pengpParameterEdit.Domain = (IGPDomain)pengpDomain3;
                    pengpParameterEdit.Value = (IGPValue)pengpString2;
                    pengpParameterEdit.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
                    pengpParameterEdit.DisplayName = "Day or Night incident";
                    pengpParameterEdit.Enabled = true;
                    pengpParameterEdit.Name = "day_night";
                    pengpParameterEdit.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;                    

                    m_Parameters.Add(pengpParameterEdit);


                    pengpParameterEdit = new GPParameterClass();
                    pengpParameterEdit.DataType = new GPStringTypeClass();
                    IGPString pengpString3 = new GPStringClass();

                    IGPCodedValueDomain pengpDomain4 = new GPCodedValueDomainClass();
                    // Only Small is tested in Execute; any other code falls into the large spill
                    // columns.
                    pengpDomain4.AddStringCode("Large", "Large");
                    pengpDomain4.AddStringCode("Small", "Small");
                    pengpParameterEdit.Domain = (IGPDomain)pengpDomain4;
                    pengpParameterEdit.Value = (IGPValue)pengpString3;
                    pengpParameterEdit.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;

                    pengpParameterEdit.DisplayName = "Large or Small spill";

                    pengpParameterEdit.Enabled = true;
                    pengpParameterEdit.Name = "large_small";
                    pengpParameterEdit.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;            
 

                    m_Parameters.Add(pengpParameterEdit);

                    // output featureclass
                    pengpParameterEdit = new GPParameterClass();
                    pengpParameterEdit.DataType = new DEFeatureClassTypeClass();
                    pengpParameterEdit.Value = new DEFeatureClassClass();
                    pengpParameterEdit.Direction = esriGPParameterDirection.esriGPParameterDirectionOutput;

                    pengpParameterEdit.DisplayName = "Output featureclass";

                    pengpParameterEdit.Enabled = true;
                    pengpParameterEdit.Name = "out_featureclass";
                    pengpParameterEdit.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
                    // Ties the output parameter to the input feature class parameter, so the
                    // framework takes the input into account when validating the output.
                    pengpParameterEdit.AddDependency("input_featureclass");

                    m_Parameters.Add(pengpParameterEdit);

                }
                return m_Parameters;
            }
        } // ParameterInfo

        public IGPMessages Validate(IArray paramvalues, bool updateValues, IGPEnvironmentManager envMgr)
        {
            // Unlike Execute, this call passes updateValues through and its last flag is true.
            IGPMessages myMessages = m_GPUtilities.InternalValidate(m_Parameters, paramvalues, updateValues, true, envMgr);

            return myMessages;

        }
        #endregion

        /// <summary>
        /// Creates an empty polygon feature class in the given spatial reference, either inside a
        /// feature dataset or directly in a workspace, and reports failures as messages.
        /// </summary>
        public IFeatureClass CreateOutputFeatureClass(IDatasetName outputDatasetName, ISpatialReference outputSpatRef, ref IGPMessages message)
        {

            IFields pFields = DBUtils.CreateBasicFields(esriGeometryType.esriGeometryPolygon, false, false, outputSpatRef);

            IFeatureClassName pOutFeatureClassName = (IFeatureClassName)outputDatasetName;
            string feaName = outputDatasetName.Name;
            // Any extension is removed from the name: zones.shp becomes zones, a name with no dot
            // is unchanged, and only the part after the last dot is dropped.
            int pos = feaName.LastIndexOf(".");
            if (pos != -1)
            {
                feaName = feaName.Substring(0, pos);
            }

            IFeatureClass pOutFeatureClass = null;

            // When the output name points into a feature dataset, the class is created there;
            // otherwise it is created at the workspace level.
            if (pOutFeatureClassName.FeatureDatasetName != null)
            {
                IName pFDName = (IName)pOutFeatureClassName.FeatureDatasetName;
                IFeatureDataset pFeatureDataset = (IFeatureDataset)pFDName.Open();
                try
                {
                    // SHAPE is passed as the name of the geometry field, and the field set comes
                    // from DBUtils built for polygons in the given spatial reference.
                    pOutFeatureClass = pFeatureDataset.CreateFeatureClass(feaName, pFields, null, null, esriFeatureType.esriFTSimple, "SHAPE", "");
                }
                catch (Exception ex)
                {
                    // On failure an error message is added and null is returned instead of
                    // rethrowing.
                    message.AddError(8565957, "Unable to create output FeatureClass: \n" + ex.Message);
                    return null;
                }
            }
            else
            {
                IWorkspaceName pOutWorkspaceName = (IWorkspaceName)outputDatasetName.WorkspaceName;
                IName pOutName = (IName)pOutWorkspaceName;
                IFeatureWorkspace pOutFeatureWorkspace = (IFeatureWorkspace)pOutName.Open();
                try
                {
                    pOutFeatureClass = pOutFeatureWorkspace.CreateFeatureClass(feaName, pFields, null, null, esriFeatureType.esriFTSimple, "SHAPE", "");
                }
                catch (Exception ex)
                {
                    message.AddError(8565957, "Unable to create output FeatureClass: \n" + ex.Message);
                    return null;
                }

            }

            return pOutFeatureClass;
        }

        #region Methods

        // Constructs a new point from a nother given a direction (in angle) and distance.
        // The calculated point from this function is on the same plane as the original point.
        private IPoint ConstructAngleDistance(IPoint point, double angle, double distance)
        {
            // Degrees to radians: 90 becomes pi/2, and negative angles convert the same way.
            double dAngle = angle * 2 * System.Math.PI / 360;

            IConstructPoint cPoint = new PointClass();
            // The angle is counter-clockwise from the positive X axis and the distance is in the
            // units of the given point's coordinate system.
            cPoint.ConstructAngleDistance(point, dAngle, distance);

            // A new point is returned each time; the input point is not modified.
            return cPoint as IPoint;
        }

        #endregion


    }
}
