// Stand-in for the host GIS's Geodatabase library: only the types and members that this project
// calls. Not the host's code; the shapefile workspace that implements them is in DataSourcesFile.cs.
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    public enum esriFieldType
    {
        esriFieldTypeInteger, esriFieldTypeDouble, esriFieldTypeString, esriFieldTypeOID, esriFieldTypeGeometry
    }

    public enum esriFeatureType { esriFTSimple }

    public interface IGeometryDef { }

    public interface IGeometryDefEdit : IGeometryDef
    {
        esriGeometryType GeometryType_2 { set; }
        bool HasM_2 { set; }
        bool HasZ_2 { set; }
        ISpatialReference SpatialReference_2 { set; }
    }

    public class GeometryDefClass : IGeometryDefEdit
    {
        internal esriGeometryType GeometryType;
        internal ISpatialReference SpatialReference;

        public esriGeometryType GeometryType_2 { set { GeometryType = value; } }
        /// <summary>
        /// The M and Z flags are dropped because geometries here hold only X and Y, while the host
        /// keeps M and Z values when they are enabled.
        /// </summary>
        public bool HasM_2 { set { } }
        public bool HasZ_2 { set { } }
        public ISpatialReference SpatialReference_2 { set { SpatialReference = value; } }
    }

    public interface IField
    {
        string Name { get; }
        esriFieldType Type { get; }
    }

    public interface IFieldEdit : IField
    {
        new string Name { get; set; }
        string Name_2 { set; }
        esriFieldType Type_2 { set; }
        bool IsNullable_2 { set; }
        int Length_2 { set; }
        int Precision_2 { set; }
        int Scale_2 { set; }
        IGeometryDef GeometryDef_2 { set; }
    }

    public interface IFieldEdit2 : IFieldEdit
    {
        new esriFieldType Type { get; set; }
    }

    public class FieldClass : IFieldEdit2
    {
        internal int Length;
        internal GeometryDefClass GeometryDef;

        public string Name { get; set; }
        public esriFieldType Type { get; set; }
        public string Name_2 { set { Name = value; } }
        public esriFieldType Type_2 { set { Type = value; } }
        /// <summary>
        /// Nullability, precision and scale are ignored here. Of the sizing properties only Length
        /// is kept, and it reaches the file only for character fields.
        /// </summary>
        public bool IsNullable_2 { set { } }
        public int Length_2 { set { Length = value; } }
        public int Precision_2 { set { } }
        public int Scale_2 { set { } }
        public IGeometryDef GeometryDef_2 { set { GeometryDef = (GeometryDefClass)value; } }

        /// <summary>A copy of the definition, so later edits of this object leave a class alone.</summary>
        internal FieldClass Copy() { return (FieldClass)MemberwiseClone(); }
    }

    public interface IFields
    {
        /// <summary>The index of the named field, case-insensitive; -1 for none.</summary>
        int FindField(string name);
    }

    public interface IFieldsEdit : IFields
    {
        void AddField(IField field);
    }

    public class FieldsClass : IFieldsEdit
    {
        internal readonly List<FieldClass> List = new List<FieldClass>();

        public void AddField(IField field) { List.Add((FieldClass)field); }

        public int FindField(string name)
        {
            return List.FindIndex(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }

    public interface IQueryFilter
    {
        string WhereClause { get; set; }
    }

    public class QueryFilterClass : IQueryFilter
    {
        public string WhereClause { get; set; }
    }

    public class QueryFilter : QueryFilterClass { }

    public interface IRow
    {
        IFields Fields { get; }
        object get_Value(int index);
        void set_Value(int index, object value);
        void Store();
    }

    public interface IFeature : IRow
    {
        IGeometry Shape { get; set; }
        IGeometry ShapeCopy { get; }
    }

    public interface ICursor
    {
        IRow NextRow();
    }

    public interface IFeatureCursor
    {
        IFeature NextFeature();
    }

    public interface ITable
    {
        ICursor Search(IQueryFilter queryFilter, bool recycling);
    }

    public interface IFeatureClass
    {
        IFields Fields { get; }
        void AddField(IField field);
        IFeature CreateFeature();
        IFeatureCursor Search(IQueryFilter filter, bool recycling);
    }

    public interface IWorkspace { }

    public interface IWorkspaceFactory
    {
        IWorkspace OpenFromFile(string fileName, int hWnd);
    }

    public interface IFeatureWorkspace
    {
        ITable OpenTable(string name);
        IFeatureClass OpenFeatureClass(string name);
        IFeatureClass CreateFeatureClass(string name, IFields fields, UID clsid, UID extclsid,
            esriFeatureType featureType, string shapeFieldName, string configKeyword);
    }

    public interface IFeatureDataset
    {
        IFeatureClass CreateFeatureClass(string name, IFields fields, UID clsid, UID extclsid,
            esriFeatureType featureType, string shapeFieldName, string configKeyword);
    }

    public interface IDataset
    {
        string Category { get; }
    }

    public interface IWorkspaceName { }

    public interface IDatasetName
    {
        string Name { get; }
        IWorkspaceName WorkspaceName { get; }
    }

    public interface IFeatureClassName
    {
        IDatasetName FeatureDatasetName { get; }
    }

    public interface IRangeDomain
    {
        object MinValue { get; set; }
        object MaxValue { get; set; }
    }
}
