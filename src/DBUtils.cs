using System;
using System.IO;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geometry;

namespace ERG2012
{
    public class DBUtils
    {
        public DBUtils()
        {
        }
        public static IClone CreateClone(IClone pInClone)
        {
            return pInClone.Clone();
        }
        public static double DegreesToRadians(double dDegrees)
        {
            // Multiplies by pi/180; 180 degrees gives pi, about 3.14159.
            return ((dDegrees * 0.017453292519943295));
        }
        public static double RadiansToDegrees(double dRadians)
        {
            // Multiplies by 180/pi; 1 radian gives about 57.2958 degrees.
            return ((dRadians * 57.29577951308232));
        }
        /// <returns>      
        /// File name without path string.
        /// </returns>
        /// <summary>
        /// Sample use:
        /// sName = GetUniqueFileName(folderName.FullName, "Results_", filesExt);
        /// </summary>
        /// <param name="sDir"></param>
        /// <param name="sPrefix"></param>
        /// <param name="sSuffix"></param>
        public static string GetUniqueFileName(string sDir, string sPrefix, string sSuffix)
        {
            char[] trimCh;
            string sTemp;
            int iTest;
            string sFileName;
            string sName;

            // Only a trailing directory separator is trimmed; Path.Combine adds one back, so
            // "C:\data\" and "C:\data" probe the same files.
            trimCh = System.IO.Path.DirectorySeparatorChar.ToString().ToCharArray();
            sTemp = sDir.TrimEnd(trimCh);
            // A suffix without a leading dot gets one, so "txt" and ".txt" both give e.g.
            // Results_001.txt.
            if (!sSuffix.StartsWith(".")) sSuffix = sSuffix.Insert(0, ".");
            iTest = 0;
            do
            {
                iTest++;
                // The "000" format pads to at least three digits; past 999 the names simply grow,
                // e.g. Results_1000.txt.
                sFileName = sPrefix + iTest.ToString("000") + sSuffix;
                sName = System.IO.Path.Combine(sTemp, sFileName);
            }
            while (System.IO.File.Exists(sName));
            // Only the file name is returned, never the combined path; the loop does not end until
            // a name with no existing file is found.
            return sFileName;
        }
        //These are the basic fields used to create new feature classes.
        public static IFields CreateBasicFields(esriGeometryType shapeType, bool hasM, bool hasZ,
            ISpatialReference pSpaRef)
        {
            try
            {
                IFieldsEdit pFs;
                IFieldEdit pF;
                IGeometryDefEdit pGeomDef;

                pFs = new FieldsClass();
                pGeomDef = new GeometryDefClass();

                pGeomDef.GeometryType_2 = shapeType;
                pGeomDef.HasM_2 = hasM;
                pGeomDef.HasZ_2 = hasZ;
                pGeomDef.SpatialReference_2 = pSpaRef;

                //Create Object ID-field.
                pF = new FieldClass();
                // The OID field is added before the geometry field, so the returned set always
                // holds exactly these two fields in this order.
                pF.Name_2 = "OID";
                pF.Type_2 = esriFieldType.esriFieldTypeOID;
                pFs.AddField(pF);

                //Create Geometry-field.
                pF = new FieldClass();
                pF.Name_2 = "Shape";
                // The geometry field accepts null shapes.
                pF.IsNullable_2 = true;
                pF.Type_2 = esriFieldType.esriFieldTypeGeometry;
                pF.GeometryDef_2 = pGeomDef;
                pFs.AddField(pF);

                return pFs;
            }
            catch (Exception e)
            {
                // Any failure while building fields yields null instead of a partial field set.
                return null;
            }
        }

        public static bool AddField(IFeatureClass pFeatureCls, string sFieldName, bool isN, esriFieldType fieldType, int fieldLength, int fieldPrecision, int fieldScale)
        {
            // A null class returns false before any field is built; failures inside AddField also
            // return false.
            if (pFeatureCls == null) return false;
            try
            {
                IFieldEdit pFEdit = new FieldClass() as IFieldEdit;
                pFEdit.Name_2 = sFieldName;
                pFEdit.IsNullable_2 = isN;
                pFEdit.Type_2 = fieldType;
                pFEdit.Length_2 = fieldLength;
                // Precision and scale are set only when positive; zero or negative leaves the
                // field defaults.
                if (fieldPrecision > 0) pFEdit.Precision_2 = fieldPrecision;
                if (fieldScale > 0) pFEdit.Scale_2 = fieldScale;

                pFeatureCls.AddField(pFEdit);

                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public static string GetUniqueFeatureClassName(IFeatureWorkspace pFWS, string sPrefix)
        {
            string sSuffix;

            // Shapefile workspaces, whose Category begins with "Shapefile" in any case, get the suffix.
            if ((pFWS as IDataset).Category.StartsWith("SHAPEFILE", StringComparison.OrdinalIgnoreCase))
                sSuffix = ".shp";
            else
                sSuffix = string.Empty;

            int iTest = 0;
            string sFCName;
            bool canOpen;

            // Any exception from OpenFeatureClass counts as "name free", so the first numbered
            // name that fails to open is returned, starting at prefix001.
            do
            {
                iTest++;
                sFCName = sPrefix + iTest.ToString("000") + sSuffix;

                // Reset on every pass so a name that opens keeps the loop going.
                canOpen = true;
                try
                {
                    pFWS.OpenFeatureClass(sFCName);
                }
                catch (Exception e)
                {
                    canOpen = false;
                }
            }
            while (canOpen);

            return sFCName;
        }

        /// <summary>
        /// Creates a new feature class.
        /// </summary>
        /// <param name="pFWS">The Feature Workspace in which the class will be created.</param>
        /// <param name="sFCName">The Name of the Feature Class to be created.</param>
        /// <param name="shapeType">the shape type of Feature Class to be created</param>
        /// <param name="bHasM">Measure</param>
        /// <param name="bHasZ">Height</param>
        /// <param name="pSR">The Spatial Reference (including extent) for the new feature class.</param>
        /// <returns></returns>
        public static IFeatureClass CreateFeatureClassWS(IFeatureWorkspace pFWS, string sFCName, esriGeometryType shapeType, bool bHasM, bool bHasZ, ISpatialReference pSR)
        {
            try
            {
                //Create a set of default fields.
                IFields pFs = CreateBasicFields(shapeType, bHasM, bHasZ, pSR);
                // A null field set from CreateBasicFields ends creation with null.
                if (pFs != null)
                {
                    //Use Feature Class Interfaces
                    IUID clasID = new UIDClass();
                    clasID.Value = "esriGeoDatabase.Feature";

                    //Create Output Feature class.
                    IFeatureClass pFeatureCls = pFWS.CreateFeatureClass(sFCName, pFs, clasID as UID, null, esriFeatureType.esriFTSimple, "Shape", "");
                    return pFeatureCls;
                }
                else
                    return null;
            }
            catch (Exception e)
            {
                // Any creation error, including an existing name, returns null.
                return null;
            }
        }
    }
}
