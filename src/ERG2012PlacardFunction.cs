using System;
using System.Runtime.InteropServices;
using System.Reflection;

using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.Geometry;



namespace ERG2012
{
	/// <summary>
	/// Geoprocessing function that builds ERG isolation and protection zones for a placard ID.
	/// </summary>
	[Guid("44FEDEB0-1904-4DD7-989A-FB2FE02C9B78")]
	[ClassInterface(ClassInterfaceType.AutoDispatch)]
	[ProgId("ERG2012.ERG2012PlacardFunction")]

	public class ERG2012PlacardFunction : IGPFunction
		{

		//Local data Members
		private string m_category = "";
		private string m_description = "";
		private esriProductCode m_minESRIProductCode;
		private IGPFunctionFactory m_gpFunctionFactory = null;

		private string m_metadatafile = "ERGModel.xml";
		private IGPUtilities m_GPUtilities;
		private IArray m_Parameters;
		private ITable m_sourceTable;
		private string m_strmaterialType; 

		private bool m_booPrjFeet;
		private bool m_booPrjIntFeet;

		private string m_installPath;

		public ERG2012PlacardFunction()
		{
			//Put any initialization here.
			// populate the category and description data members
			m_category = "Public Safety Modeling";
			m_description = "Uses the Emergency Resource Guide to calculate isolation and protection zones";
			m_minESRIProductCode = esriProductCode.esriProductCodeBasic;

			m_GPUtilities = new GPUtilitiesClass();
			m_installPath = GetPathToFiles();

		}
			#region GetPathToFiles
			private string GetPathToFiles()
		{
			// The CLSID matches the class Guid attribute, so the path is found only after the
			// assembly has been COM-registered.
			string keyName = @"CLSID\{44FEDEB0-1904-4DD7-989A-FB2FE02C9B78}\InprocServer32";
			Microsoft.Win32.RegistryKey ergKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(keyName);

			if (ergKey == null)
			{
				// 32 bit ArcMap
				ergKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(@"Wow6432Node\" + keyName);
			}

			string installPath = "";
			if (ergKey != null)
			{
				// CodeBase is a file URI. Stripping the scheme and the DLL name leaves the install
				// folder with its trailing slash. If the DLL name is not found, the value is
				// returned as it stands.
				installPath  = ergKey.GetValue("CodeBase", "").ToString().Replace("file:///","");
				int pos = installPath.LastIndexOf("ERG2012.dll");
				if (0 < pos)
					installPath = installPath.Substring(0,pos);
			}

			return installPath;
		}
	#endregion


		//destructor
		~ERG2012PlacardFunction()
		{
			//cleanup
			m_gpFunctionFactory = null;
		}

		#region IGPFunction Implementations

		public UID DialogCLSID
		{
			// We don't have a tool dialog
			get { return null; }
		}

		public string DisplayName
		{
			get { return "ERG 2012 By Placard"; }
		}


		// The main entry point
		public void Execute(IArray paramvalues , ITrackCancel trackcancel,
			IGPEnvironmentManager envMgr, IGPMessages message)
		{
			try
			{
				// Validate the input, update the output schema
				IGPMessages validateMsgs = m_GPUtilities.InternalValidate(m_Parameters,paramvalues,false,false,envMgr);
				IGPMessage validateMsg = (IGPMessage)validateMsgs;
				if (!validateMsg.IsError())
				{
					message.AddMessage("   Get input source points");
					IGPValue inputValue = Functions.GetParameterValueByName(paramvalues,"input_featureclass");
					IFeatureCursor sourceCursor = null;
					IFeatureClass sourceFeatClass =null;
					Functions.GetFeaturesForInput(inputValue,out sourceFeatClass, out sourceCursor);
					IFeature currentFeature= sourceCursor.NextFeature();

					// Create the output featureclass

					// Create the output model feature class- this is a group of related features
					// stored in the same featureclass.
					message.AddMessage("   Create output featureclass");

					// Get output dataset name
					IGPValue outputDatasetName = Functions.GetParameterValueByName(paramvalues,
						"out_featureclass");
					IName outputName = m_GPUtilities.CreateFeatureClassName(
						outputDatasetName.GetAsText());

					IFeatureClass outFeatureClass = null;
					// Get the spatial reference of the input features
					ISpatialReference inputSpatRef = null;
					double iso = 0;
					double evac = 0;
					IPoint prjPoint;
					m_booPrjFeet = false;
					m_booPrjIntFeet = false;
					
		
					try
					{
						// Only the first input feature is used. This cast throws when the input is
						// geographic, which sends control to the UTM fallback in the catch block
						// below.
						IProjectedCoordinateSystem projectedCoordinateSystem = (IProjectedCoordinateSystem)currentFeature.Shape.SpatialReference;  
						inputSpatRef=currentFeature.Shape.SpatialReference;

						// Create the output model feature class- this is a group of related features
						// stored in the same featureclass.
						outFeatureClass = CreateOutputFeatureClass(outputName as IDatasetName,
							currentFeature.Shape.SpatialReference ,ref message);

						prjPoint = (IPoint)currentFeature.ShapeCopy;
						prjPoint.SpatialReference = inputSpatRef;
						// Lookup distances are multiplied by the map-unit factor later, once
						// m_booPrjFeet or m_booPrjIntFeet is set here. 3.2808333 is US survey feet
						// per meter and 3.2808399 is international feet per meter.
						if (projectedCoordinateSystem.CoordinateUnit.Name=="Foot_US")
						{
							evac = evac * 3.2808333;
							iso = iso * 3.2808333;
							m_booPrjFeet = true;
							message.AddMessage("   Units of measure are in feet, converting to meters");
						}
						else if (projectedCoordinateSystem.CoordinateUnit.Name=="Foot")
						{
							evac = evac * 3.2808399;
							iso = iso * 3.2808399;
							m_booPrjIntFeet = true;
							message.AddMessage("   Units of measure are in International feet, converting to meters");
						}
						else if (projectedCoordinateSystem.CoordinateUnit.Name=="Meter")
						{
							message.AddMessage("   Units of measure are in meters- no need to convert");
						}
						else
						{
							// Any linear unit other than these three stops the tool before
							// any zone is written to the output.
							message.AddError(1,"Units of input data must be in Feet or Meters.  This tool will not work with your units");
							return;
						}

			
					
					}
					catch
					{
						// input is non-projected  

						try
						{
							message.AddMessage("    Input is in Decimal Degrees.  Trying to intersect with UTM zone and reproject.");
							ISpatialReferenceFactory spatRefFact = new SpatialReferenceEnvironmentClass();

							IPoint latLongPoint  = (IPoint)currentFeature.ShapeCopy;
							// Picks the 6-degree UTM zone from longitude. For example, X = -117
							// gives floor(-120/6 + 0.5) + 31 = floor(-19.5) + 31 = 11. Longitude
							// 180 would give 61, so the zone is clamped to 60.
							int UTMZone = Convert.ToInt32(Math.Floor((latLongPoint.X - 3) / 6.0 + 0.5) + 31);
							if (UTMZone > 60)
								UTMZone = 60;
							message.AddMessage("   UTM ZONE: " + UTMZone.ToString());

							//Create the UTM coordinate system based on the point.
							//The WKID is 326 followed by the two digit zone number in the Northern hemisphere
							//and 327 followed by the two digit zone number in the Southern hemisphere.
							int wKID;
							// Points exactly on the equator (Y = 0) fall into the southern WKID
							// series.
							if (latLongPoint.Y > 0)
							{
								// Single-digit zones are padded so the WKID always has five
								// digits, such as 32605. Every result from 32601 to 32760 fits in
								// Int16.
								if (UTMZone < 10)
									wKID = Convert.ToInt16("3260" + UTMZone.ToString());
								else
									wKID = Convert.ToInt16("326" + UTMZone.ToString());

							}
								
							else
							{
								if (UTMZone < 10)
									wKID = Convert.ToInt16("3270" + UTMZone.ToString());
								else
									wKID = Convert.ToInt16("327" + UTMZone.ToString());
							}
                        
							IProjectedCoordinateSystem utmCoordSys = spatRefFact.CreateProjectedCoordinateSystem(wKID);
							// A false origin of 0,0 with 1000 units per map unit gives a
							// coordinate resolution of a thousandth of a meter.
							utmCoordSys.SetFalseOriginAndUnits(0,0,1000);  
							//Cast 'back up' to a spatial reference
							ISpatialReference utmSpatRef = (ISpatialReference)utmCoordSys;

							prjPoint = (IPoint)currentFeature.ShapeCopy;
						
							prjPoint.SpatialReference = currentFeature.Shape.SpatialReference;
							// The point is tagged with its geographic reference before projecting.
							// Project needs a known source reference to transform into UTM meters.
							prjPoint.Project(utmSpatRef);

							// From here on, the output class and all buffering use the UTM
							// reference, so iso and evac stay in meters without conversion.
							inputSpatRef = prjPoint.SpatialReference ;

							// Create the output model feature class- this is a group of related features
							// stored in the same featureclass.
							outFeatureClass = CreateOutputFeatureClass(outputName as IDatasetName,
								prjPoint.SpatialReference ,ref message);
						}
						catch
						{
							//input is unknown coordinate system
							message.AddError(1, "    Input is an unknown Coordinate system");
						// Any failure while building or projecting to UTM ends the run here,
						// before any fields are added.
						return;
						}
					}

					message.AddMessage("   Add fields to store output values");
					// Specify the ERGZONE, ERG GUIDE PAGE NUMBER AND MATERIAL
					// Create new fields to store the ZONE (so we know which one was part of the SAZ)
					IField outputField = new FieldClass();
					IFieldEdit2 outputFieldEdit = (IFieldEdit2)outputField ;
					outputFieldEdit.Name = "ERGZone";
					outputFieldEdit.Type = esriFieldType.esriFieldTypeInteger;
					outFeatureClass.AddField(outputField);
					IField XField = new FieldClass();
					IFieldEdit2 XFieldEdit = (IFieldEdit2)XField;
					XFieldEdit.Name = "XOrigin";
					XFieldEdit.Type = esriFieldType.esriFieldTypeDouble;
					outFeatureClass.AddField(XField);
					IField YField = new FieldClass();
					IFieldEdit2 YFieldEdit = (IFieldEdit2)YField;
					YFieldEdit.Name = "YOrigin";
					YFieldEdit.Type = esriFieldType.esriFieldTypeDouble;
					outFeatureClass.AddField(YField);
					IField materialField = new FieldClass();
					IFieldEdit2 materialFieldEdit = (IFieldEdit2)materialField;
					materialFieldEdit.Name = "Material";
					materialFieldEdit.Type = esriFieldType.esriFieldTypeString;
					outFeatureClass.AddField(materialField);
					IField spillField = new FieldClass();
					IFieldEdit2 spillFieldEdit = (IFieldEdit2)spillField;
					spillFieldEdit.Name = "SpillTime";
					spillFieldEdit.Type = esriFieldType.esriFieldTypeString;
					outFeatureClass.AddField(spillField);
					IField spillSizeField = new FieldClass();
					IFieldEdit2 spillSizeFieldEdit = (IFieldEdit2)spillSizeField;
					spillSizeFieldEdit.Name = "SpillSize";
					spillSizeFieldEdit.Type = esriFieldType.esriFieldTypeString;
					outFeatureClass.AddField(spillSizeField);
					IField dateField = new FieldClass();
					IFieldEdit2 dateFieldEdit = (IFieldEdit2)dateField;
					dateFieldEdit.Name = "Date";
					dateFieldEdit.Type = esriFieldType.esriFieldTypeString;
					outFeatureClass.AddField(dateField);
					IField guideNumField = new FieldClass();
					IFieldEdit2 guideNumFieldEdit = (IFieldEdit2)guideNumField;
					guideNumFieldEdit.Name = "GuideNum";
					guideNumFieldEdit.Type = esriFieldType.esriFieldTypeInteger;
					outFeatureClass.AddField(guideNumField);
					

					//Get the placard ID
					IGPValue placardID = Functions.GetParameterValueByName(paramvalues,
						"placard_id");
					// Define a query filter
					IQueryFilter qf = new QueryFilter();
					// The placard value goes into the clause unquoted, so the Placard column is
					// compared as a number.
					qf.WhereClause = "Placard = " + placardID.GetAsText();

					// Get the rows for the placard from the source table, using the filter
					ICursor crs = m_sourceTable.Search(qf, true);
					// If no row matches the placard, row is null and the next line throws. The
					// outer catch reports that as error 8565957.
					IRow row = crs.NextRow();

					// We need to find the highest value among all the possible material/ERG guide page combinations.
					double wpwd = Convert.ToDouble(row.get_Value(row.Fields.FindField("LGDWD_NITE")));
					// The strict comparison below keeps the first material among ties. If every
					// LGDWD_NITE value is 0, the first row's material is kept.
					double wpwdMax = 0;

					// Get the material name associated with the worst case WPWD value
					string strmaterialName = row.get_Value(row.Fields.FindField("Material")).ToString();

					// Add a message listing the potential materials
					message.AddMessage("    Listing potential materials if multiple placard listings exist:");

					// Selection always uses the large-spill night downwind distance, whatever
					// spill size or time was chosen. The chosen options only apply in the second
					// lookup below.
					do 
					{
						message.AddMessage( "        Potential Material = " + row.get_Value(row.Fields.FindField("Material")).ToString());
						wpwd = Convert.ToDouble(row.get_Value(row.Fields.FindField("LGDWD_NITE")));
						if (wpwd > wpwdMax)
						{
							wpwdMax = wpwd;
							strmaterialName = row.get_Value(row.Fields.FindField("Material")).ToString();
						}
						row = crs.NextRow();
					
					} while (row != null);

					message.AddMessage( "    Material that matches placard with highest isolation distance = " + 
						strmaterialName);

					IGPValue windDirection = Functions.GetParameterValueByName(paramvalues,
						"wind_direction");
					double angle = Convert.ToDouble(windDirection.GetAsText());
					IGPValue dayNight = Functions.GetParameterValueByName(paramvalues,
						"day_night");
					string dnSpill = dayNight.GetAsText();
					IGPValue sm = Functions.GetParameterValueByName(paramvalues,
						"large_small");
					string smSpill = sm.GetAsText();
				
					
					// Define a query filter
					IQueryFilter qfNew = new QueryFilter();
					// Apostrophes are doubled so material names that contain quotes still form a
					// valid SQL string literal.
					qfNew.WhereClause = "MATERIAL = '" + strmaterialName.Replace("'", "''") + "'";

					// Get the rows for the material from the source table, using the filter
					ICursor crsNew = m_sourceTable.Search(qfNew, true);
					IRow rowNew = crsNew.NextRow();

					// Only the first row for the material is read. Any later rows with the same
					// name are ignored.
					int guideNum = (int)rowNew.get_Value(rowNew.Fields.FindField("GuideNum"));
					
					// Any value other than "Small" is treated as a large spill, and any value
					// other than "Day" as night.
					if (smSpill == "Small")
					{
						iso = (double)rowNew.get_Value(rowNew.Fields.FindField("SM_RAD"));
						if (dnSpill == "Day")
							evac = (double)rowNew.get_Value(rowNew.Fields.FindField("SMDWD_DAY"));
						else
							evac = (double)rowNew.get_Value(rowNew.Fields.FindField("SMDWD_NITE"));
					}
					else
					{
						iso = (double)rowNew.get_Value(rowNew.Fields.FindField("LG_RAD"));
						if (dnSpill == "Day")
							evac = (double)rowNew.get_Value(rowNew.Fields.FindField("LGDWD_DAY"));
						else
							evac = (double)rowNew.get_Value(rowNew.Fields.FindField("LGDWD_NITE"));
					}

					// Table distances are treated as meters and scaled into the feature-unit map
					// units picked earlier. For example, 800 m becomes about 2624.7 US feet.
					if (m_booPrjFeet)
					{
						evac = evac * 3.2808333;
						iso = iso * 3.2808333;
					}
					if (m_booPrjIntFeet)
					{
						evac = evac * 3.2808399;
						iso = iso * 3.2808399;
					}

					

					// Create the initial isolation buffer
					ITopologicalOperator buffInitial = (ITopologicalOperator)prjPoint;
					// The isolation zone is a circle of radius iso around the incident point, in
					// map units.
					IPolygon polyInit= buffInitial.Buffer(iso)as IPolygon;
					
					// Converts a compass bearing (clockwise from north) into a math angle
					// (counterclockwise from east). Bearing 0 gives 90, and bearing 90 gives 0.
					// Bearings above 90 give negative angles, which trigonometry still handles.
					angle =  (angle - 90) * -1;
					IPoint targetPoint = ConstructAngleDistance(prjPoint, angle, evac); 
					// angle2 and angleB are the directions perpendicular to the wind, to the left
					// and right. Wrapping above 360 only normalizes them; the direction is the
					// same either way.
					double angle2 = angle + 90;
					if (angle2 > 360)
						angle2 = angle2 - 360;

					double angleB = angle + 270;
					if(angleB > 360)
						angleB = angleB - 360;

					// The protective zone is a rectangle evac long downwind and evac wide,
					// centered on the wind line. For example, evac = 1000 puts each side corner
					// 500 from the line.
					IPoint p1 = ConstructAngleDistance(prjPoint, angle2, (evac/2));
					IPoint p2 = ConstructAngleDistance(prjPoint, angleB, (evac/2));
					IPoint p3 = ConstructAngleDistance(targetPoint, angle2, (evac/2));
					IPoint p4 = ConstructAngleDistance(targetPoint, angleB, (evac/2)); 

					IPointCollection pointCollection = new PolygonClass();
					object missing = Type.Missing;

					// The vertex order walks the rectangle's outline without crossing itself:
					// origin, left, far-left, downwind, far-right, right, then back to the origin
					// to close the ring. Reordering these points would produce a bow-tie polygon.
					pointCollection.AddPoint(prjPoint,ref missing,ref missing);
					pointCollection.AddPoint(p1,ref missing,ref missing);
					pointCollection.AddPoint(p3,ref missing,ref missing);
					pointCollection.AddPoint(targetPoint,ref missing,ref missing);
					pointCollection.AddPoint(p4,ref missing,ref missing);
					pointCollection.AddPoint(p2,ref missing,ref missing);
					pointCollection.AddPoint(prjPoint,ref missing,ref missing);
					IPolygon prjPoly = (IPolygon) pointCollection;


					ITopologicalOperator topOp = (ITopologicalOperator) prjPoly;
					// Simplify makes the ring topologically correct and fixes its orientation.
					// Union and Store need a simple polygon.
					topOp.Simplify();

					// The union merges the circle with the rectangle. Where they overlap near the
					// origin, only one outline remains.
					IPolygon polyUnion= topOp.Union(polyInit)as IPolygon;

				

					// Write union of initial buffer and protective zone
					IFeature outFeature1 = outFeatureClass.CreateFeature();
					outFeature1.Shape = polyUnion;
					// ERGZone codes: 3 is the union, 2 is the protective rectangle, and 1 is the
					// isolation circle. The three features are written in that order.
					outFeature1.set_Value(outFeature1.Fields.FindField("ERGZone"), 3); 
					outFeature1.set_Value(outFeature1.Fields.FindField("XOrigin"), prjPoint.X); 
					outFeature1.set_Value(outFeature1.Fields.FindField("YOrigin"), prjPoint.Y); 
					outFeature1.set_Value(outFeature1.Fields.FindField("Material"), strmaterialName); 
					outFeature1.set_Value(outFeature1.Fields.FindField("SpillTime"), dnSpill); 
					outFeature1.set_Value(outFeature1.Fields.FindField("SpillSize"), smSpill); 
					// The Date field is a string, so the current time is stored as text.
					outFeature1.set_Value(outFeature1.Fields.FindField("Date"), System.DateTime.Now); 
					outFeature1.set_Value(outFeature1.Fields.FindField("GuideNum"), guideNum); 
				
					outFeature1.Store();

					message.AddMessage("   Created Feature that represents union of Initial buffer and isolation distance");

					// Write protective zone
					IFeature outFeature2 = outFeatureClass.CreateFeature();
					outFeature2.Shape = prjPoly;
					outFeature2.set_Value(outFeature2.Fields.FindField("ERGZone"), 2); 
					outFeature2.set_Value(outFeature2.Fields.FindField("XOrigin"), prjPoint.X); 
					outFeature2.set_Value(outFeature2.Fields.FindField("YOrigin"), prjPoint.Y); 
					outFeature2.set_Value(outFeature2.Fields.FindField("Material"), strmaterialName); 
					outFeature2.set_Value(outFeature2.Fields.FindField("SpillTime"), dnSpill); 
					outFeature2.set_Value(outFeature2.Fields.FindField("SpillSize"), smSpill); 
					outFeature2.set_Value(outFeature2.Fields.FindField("Date"), System.DateTime.Now); 
					outFeature2.set_Value(outFeature2.Fields.FindField("GuideNum"), guideNum); 
				
					outFeature2.Store();

					message.AddMessage("   Created Isolation Polygon");

					// Write initial buffer
					IFeature outFeature3 = outFeatureClass.CreateFeature();
					outFeature3.Shape = polyInit;

					outFeature3.set_Value(outFeature3.Fields.FindField("ERGZone"), 1);  
					outFeature3.set_Value(outFeature3.Fields.FindField("XOrigin"), prjPoint.X); 
					outFeature3.set_Value(outFeature3.Fields.FindField("YOrigin"), prjPoint.Y); 
					outFeature3.set_Value(outFeature3.Fields.FindField("Material"), strmaterialName); 
					outFeature3.set_Value(outFeature3.Fields.FindField("SpillTime"), dnSpill); 
					outFeature3.set_Value(outFeature3.Fields.FindField("SpillSize"), smSpill); 
					outFeature3.set_Value(outFeature3.Fields.FindField("Date"), System.DateTime.Now); 
					outFeature3.set_Value(outFeature3.Fields.FindField("GuideNum"), guideNum); 
				
					outFeature3.Store();

					message.AddMessage("   Created Initial Buffer");



				}
				else
				{
					// Add validation messages to the returned validate messages
					message.Add(validateMsg);
				}

			}
			catch(Exception e)
			{
				// Any unhandled failure in the run, including missing lookup rows or a null output
				// class, surfaces as this single error code.
				message.AddError(8565957, e.Message);
			}
		}

		

		public IName FullName
		{
			get 
			{ 
				// A new factory is created on every read, and the field keeps only the latest one.
				m_gpFunctionFactory = new EmergencyManagementGPFactory();
				return (IName)Functions.CreateFunctionName(this, m_category, m_description, m_minESRIProductCode, m_gpFunctionFactory);
			}
		}


		public object GetRenderer(IGPParameter pParam)
		{
			// We don't have a output specific renderer
			return null;
		}

		public int HelpContext
		{
			get { return 0; }
		}

		public string HelpFile
		{
			get { return ""; }
		}

		public bool IsLicensed()
		{
			return true;
		}

		public string MetadataFile
		{
			// m_installPath ends in the folder separator when found. If the registry lookup
			// failed, it is empty and the metadata path becomes relative.
			get { return m_installPath + m_metadatafile; }
		}

		public string Name
		{
			get {return "ERGByPlacardFunction"; }
		}

		public IArray ParameterInfo
		{
			
			get
			{
				// Execute and Validate both use m_Parameters and m_sourceTable. They depend on
				// this getter having run first in the session.
				m_Parameters = new ArrayClass();
				IGPParameterEdit param;
		

				// Input #1 : Source point to use in Placard model
				param = new GPParameterClass();
				param.DataType = new DEFeatureClassTypeClass();  
				param.Value = new DEFeatureClassClass();  
				param.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
				param.DisplayName = "Incident Location";
				param.Enabled = true;
				param.Name = "input_featureclass";
				param.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
				m_Parameters.Add(param);

				// Placard ID- specifies the placard ID to use as a query into the lookup table
				param = new GPParameterClass();
				param.DataType = new GPStringTypeClass();
				IGPString placardValue = new GPStringClass();
				IGPCodedValueDomain domainPlacard_ID = new GPCodedValueDomainClass();


				// Open the table to populate the placard values
				IWorkspaceFactory lookupWorkspaceFact;
				IWorkspace lookupWorkspace;
				IFeatureWorkspace lookupFeatureWorkspace;


				// Open the lookup table in the install folder
				lookupWorkspaceFact = new ShapefileWorkspaceFactoryClass();
				// The lookup DBF is opened from the folder where the DLL is registered. If the
				// path is empty, this opens a relative location.
				lookupWorkspace = lookupWorkspaceFact.OpenFromFile(m_installPath, 0);
				lookupFeatureWorkspace = (IFeatureWorkspace)lookupWorkspace;


				m_sourceTable = lookupFeatureWorkspace.OpenTable("ERG2012LookupTable.dbf");

				IQueryFilter qfMaterial = new QueryFilter();
				ICursor crsMaterial = m_sourceTable.Search(qfMaterial, true);

				IRow rowMaterial = crsMaterial.NextRow();
				// Each row adds its placard as a coded value, so placards that appear on several
				// rows are added once per row. m_strmaterialType ends up holding the last row's
				// material.
				while (rowMaterial != null )
				{
					//Add each placard as a coded value of the GPDomain object
					domainPlacard_ID.AddStringCode(rowMaterial.get_Value(rowMaterial.Fields.FindField("Placard")).ToString(), 
						rowMaterial.get_Value(rowMaterial.Fields.FindField("Placard")).ToString());

					m_strmaterialType = rowMaterial.get_Value(rowMaterial.Fields.FindField("MATERIAL")).ToString();
				
					rowMaterial = crsMaterial.NextRow();
				}

			  
				param.Domain = domainPlacard_ID as IGPDomain;
				param.Value = placardValue as IGPValue;

				param.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
				param.DisplayName = "Placard ID";
				param.Enabled = true;
				param.Name = "placard_id";
				param.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
				m_Parameters.Add(param);

				// Wind Bearing
				param = new GPParameterClass();
				param.DataType = new GPDoubleTypeClass();
				IGPDouble windValue = new GPDoubleClass();
				IRangeDomain domain = new GPRangeDomainClass();
				// Bearings are limited to 0 through 360 degrees. Both 0 and 360 mean the wind is
				// blowing toward north.
				domain.MinValue = 0;
				domain.MaxValue = 360;
				param.Domain = domain as IGPDomain;
				param.Value = windValue as IGPValue;

				param.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
				param.DisplayName = "Wind Bearing (direction blowing to, 0 - 360)";
				param.Enabled = true;
				param.Name = "wind_direction";
				param.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
				m_Parameters.Add(param);

				// Day/night
				param = new GPParameterClass();
				param.DataType = new GPStringTypeClass();
				IGPString dayNightValue = new GPStringClass();
				IGPCodedValueDomain domain1 = new GPCodedValueDomainClass();
				domain1.AddStringCode("Day","Day");
				domain1.AddStringCode("Night","Night");
				param.Domain = domain1 as IGPDomain;
				param.Value = dayNightValue as IGPValue;

				param.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
				param.DisplayName = "Day or Night incident";
				param.Enabled = true;
				param.Name = "day_night";
				param.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
				m_Parameters.Add(param);

				// Large or small
				param = new GPParameterClass();
				param.DataType = new GPStringTypeClass();
				IGPString spillSizeValue = new GPStringClass();
				IGPCodedValueDomain domain2 = new GPCodedValueDomainClass();
				domain2.AddStringCode("Large","Large");
				domain2.AddStringCode("Small","Small");
				param.Domain = domain2 as IGPDomain;
				param.Value = spillSizeValue as IGPValue;

				param.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
				param.DisplayName = "Large or Small spill";
				param.Enabled = true;
				param.Name = "large_small";
				param.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
				m_Parameters.Add(param);

				// Model Output
				param = new GPParameterClass();
				param.DataType = new DEFeatureClassTypeClass();  
				param.Value = new DEFeatureClassClass();  
				param.Direction = esriGPParameterDirection.esriGPParameterDirectionOutput;
				param.DisplayName = "Output featureclass";
				param.Enabled = true;
				param.Name = "out_featureclass";
				param.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
				// The dependency on the input lets the framework derive the output's defaults from
				// the incident feature class.
				param.AddDependency("input_featureclass");
				m_Parameters.Add(param);

				return m_Parameters;

			}
		}

		public IGPMessages Validate(IArray paramvalues , 
			bool updateValues,IGPEnvironmentManager envMgr)
		{
				
				IGPMessages validateMsgs = m_GPUtilities.InternalValidate(
					m_Parameters ,paramvalues , updateValues, true,envMgr);
			
				return validateMsgs;

		}

		#endregion

		/// <summary>
		/// Create the basic output fields
		/// </summary>
		/// <param name="outputDatasetName"></param>
		/// <param name="outputSpatRef"></param>
		/// <param name="message"></param>
		/// <returns></returns>
		public IFeatureClass CreateOutputFeatureClass(IDatasetName outputDatasetName,
			ISpatialReference outputSpatRef,ref IGPMessages message)
		{
			// Define basic fields needed for validation and inclusion in the output feature class
			IFields outputFields = DBUtils.CreateBasicFields(esriGeometryType.esriGeometryPolygon,  false, false, outputSpatRef);


			// Get the fully qualified dataset name
			IFeatureClassName featClName= (IFeatureClassName)outputDatasetName;
			// Any extension such as ".shp" is dropped, because CreateFeatureClass takes a bare
			// name.
			string fcName = outputDatasetName.Name;
			int dotPos = fcName.LastIndexOf(".");
			if(dotPos != -1)
				fcName = fcName.Substring(0,dotPos);

			
			// Check to see if the output featureclass is being created in a featuredataset
			IFeatureClass outFC  = null;
			// A feature dataset imposes its own spatial reference, so outputSpatRef must match it
			// or creation fails.
			if (featClName.FeatureDatasetName != null)
			{

				IName fdName = (IName)featClName.FeatureDatasetName;
				IFeatureDataset featDS = (IFeatureDataset)fdName.Open();
				try 
				{  
					// Create the featureclass
					
					outFC = featDS.CreateFeatureClass(fcName,outputFields, null,null,
						esriFeatureType.esriFTSimple,"SHAPE","");


				}
				catch (Exception e)
				{
					message.AddError(8565957,"Unable to create output FeatureClass: \n" + e.Message);
					// A null return is not checked by callers. AddField then throws, and Execute
					// reports that through its outer catch.
					return null;
				}
			}
			else
			{
				// Get the output workspace
				IFeatureWorkspace outFWS =(IFeatureWorkspace) ((IName)outputDatasetName.WorkspaceName).Open();
				try 
				{  
					outFC = outFWS.CreateFeatureClass(fcName,outputFields, null,null,
						esriFeatureType.esriFTSimple,"SHAPE","");
				}
				catch (Exception e)
				{
					message.AddError(8565957,"Unable to create output FeatureClass: \n" + e.Message);
					return null;
				}
			}


			return outFC;
		}

		

        /// <summary>
        /// Returns a point that is offset from an input point by a given angle (in degrees) and distance (in map units)
        /// </summary>
        /// <param name="point">Initial point</param>
        /// <param name="angle">Angle to measure distance, in degrees</param>
        /// <param name="distance">Distance in map units to offset the point</param>
        /// <returns>New point</returns>
        private IPoint ConstructAngleDistance(IPoint point, double angle, double distance)
        {
			// ArcObjects expects radians. For example, 45 degrees becomes about 0.785 radians.
			double workingAngle = angle * 2 * Math.PI / 360;
			IConstructPoint constructPoint = new PointClass();
			constructPoint.ConstructAngleDistance(point, workingAngle, distance);
			return constructPoint as IPoint;
        }
	}

	}
