// Stand-in for the host GIS's shapefile data source: a folder of .shp, .shx, .dbf and .prj files,
// read and written with NetTopologySuite.IO.Esri.Shapefile. Not the host's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using AttributesTable = NetTopologySuite.Features.AttributesTable;
using Feature = NetTopologySuite.Features.Feature;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Dbf;
using NetTopologySuite.IO.Esri.Dbf.Fields;
using NetTopologySuite.IO.Esri.Shapefiles.Writers;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.DataSourcesFile
{
    public class ShapefileWorkspaceFactoryClass : IWorkspaceFactory
    {
        /// <summary>The workspace on a folder; a relative or empty path is taken from the current directory.</summary>
        public IWorkspace OpenFromFile(string fileName, int hWnd)
        {
            return new ShapefileWorkspace(Path.GetFullPath(string.IsNullOrEmpty(fileName) ? "." : fileName));
        }
    }

    internal class ShapefileWorkspace : IWorkspace, IFeatureWorkspace, IDataset
    {
        private readonly string folder;

        internal ShapefileWorkspace(string folder) { this.folder = folder; }

        public string Category { get { return "Shapefile Folder"; } }

        private string PathOf(string name, string extension)
        {
            if (name.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
                name = name.Substring(0, name.Length - extension.Length);
            return Path.Combine(folder, name);
        }

        public ITable OpenTable(string name)
        {
            return ShapefileTable.Open(PathOf(name, ".dbf"), false);
        }

        public IFeatureClass OpenFeatureClass(string name)
        {
            return ShapefileTable.Open(PathOf(name, ".shp"), true);
        }

        public IFeatureClass CreateFeatureClass(string name, IFields fields, UID clsid, UID extclsid,
            esriFeatureType featureType, string shapeFieldName, string configKeyword)
        {
            string path = PathOf(name, ".shp");
            if (File.Exists(path + ".shp")) throw new IOException(name + ".shp already exists");
            var table = new ShapefileTable(path, ((FieldsClass)fields).List.Select(f => f.Copy()));
            table.Save();
            return table;
        }
    }

    /// <summary>A .dbf table, or a shapefile with its OID and geometry fields in front.</summary>
    internal class ShapefileTable : ITable, IFeatureClass
    {
        private readonly string path;
        private readonly FieldsClass fields = new FieldsClass();
        private readonly List<ShapefileRow> rows = new List<ShapefileRow>();

        internal ShapefileTable(string path, IEnumerable<FieldClass> fieldList)
        {
            this.path = path;
            fields.List.AddRange(fieldList);
        }

        internal int ShapeIndex { get { return fields.List.FindIndex(f => f.Type == esriFieldType.esriFieldTypeGeometry); } }

        private GeometryDefClass GeometryDef { get { return fields.List[ShapeIndex].GeometryDef; } }

        internal ISpatialReference SpatialReference { get { return GeometryDef.SpatialReference; } }

        public IFields Fields { get { return fields; } }

        internal static ShapefileTable Open(string path, bool isShapefile)
        {
            string file = path + (isShapefile ? ".shp" : ".dbf");
            if (!File.Exists(file)) throw new FileNotFoundException("No such table or feature class", file);
            if (!isShapefile)
            {
                using (var reader = new DbfReader(file))
                {
                    var table = new ShapefileTable(path, reader.Fields.Select(FieldOf));
                    foreach (var attributes in reader) table.Add(attributes.GetValues());
                    return table;
                }
            }
            using (var reader = Shapefile.OpenRead(file))
            {
                var reference = ProjNetReference.FromWkt(reader.Projection);
                var geometryDef = new GeometryDefClass
                {
                    GeometryType = reader.ShapeType.IsPoint() ? esriGeometryType.esriGeometryPoint : esriGeometryType.esriGeometryPolygon,
                    SpatialReference = reference
                };
                var front = new[]
                {
                    new FieldClass { Name = "FID", Type = esriFieldType.esriFieldTypeOID },
                    new FieldClass { Name = "Shape", Type = esriFieldType.esriFieldTypeGeometry, GeometryDef = geometryDef }
                };
                var table = new ShapefileTable(path, front.Concat(reader.Fields.Select(FieldOf)));
                foreach (var feature in reader)
                {
                    var values = new List<object> { table.rows.Count, Shapes.Wrap(feature.Geometry, reference) };
                    values.AddRange(feature.Attributes.GetValues());
                    table.Add(values);
                }
                return table;
            }
        }

        /// <summary>Character gives a string field, numeric without decimals an integer, with decimals a double.</summary>
        private static FieldClass FieldOf(DbfField field)
        {
            var type = field.FieldType == DbfType.Character ? esriFieldType.esriFieldTypeString
                : field.NumericScale == 0 ? esriFieldType.esriFieldTypeInteger : esriFieldType.esriFieldTypeDouble;
            return new FieldClass { Name = field.Name, Type = type, Length = field.Length };
        }

        private void Add(IEnumerable<object> values)
        {
            rows.Add(new ShapefileRow(this, values));
        }

        public void AddField(IField field)
        {
            fields.AddField(((FieldClass)field).Copy());
            foreach (var row in rows) row.Values.Add(null);
            Save();
        }

        public IFeature CreateFeature()
        {
            var values = new List<object>(new object[fields.List.Count]);
            return new ShapefileRow(this, values);
        }

        internal void Store(ShapefileRow row)
        {
            if (!rows.Contains(row))
            {
                row.Values[fields.List.FindIndex(f => f.Type == esriFieldType.esriFieldTypeOID)] = rows.Count;
                rows.Add(row);
            }
            // The host persists just the stored row, but each Store here rewrites the whole
            // shapefile from the rows held in memory, as AddField also does.
            Save();
        }

        /// <summary>Writes every stored feature to the .shp, .shx and .dbf, and the .prj when the reference is known.</summary>
        internal void Save()
        {
            var written = fields.List.Select((f, i) => new { Field = f, Index = i })
                .Where(f => f.Field.Type != esriFieldType.esriFieldTypeOID && f.Field.Type != esriFieldType.esriFieldTypeGeometry)
                .ToList();
            var system = ProjNetReference.Of(SpatialReference);
            var options = new ShapefileWriterOptions(
                GeometryDef.GeometryType == esriGeometryType.esriGeometryPoint ? ShapeType.Point : ShapeType.Polygon,
                written.Select(f => DbfFieldOf(f.Field)).ToArray());
            options.Projection = system == null ? null : system.WKT;
            using (var writer = Shapefile.OpenWrite(path + ".shp", options))
            {
                foreach (var row in rows)
                {
                    var attributes = new AttributesTable();
                    foreach (var f in written) attributes.Add(f.Field.Name, DbfValueOf(f.Field, row.Values[f.Index]));
                    writer.Write(new Feature(((IShape)row.Shape).Shape, attributes));
                }
            }
        }

        private static DbfField DbfFieldOf(FieldClass field)
        {
            switch (field.Type)
            {
                case esriFieldType.esriFieldTypeInteger: return new DbfNumericInt32Field(field.Name);
                case esriFieldType.esriFieldTypeDouble: return new DbfNumericDoubleField(field.Name);
                // Any type other than integer or double is written as a character field, 254 wide
                // when no length is set. Length, precision and scale are not carried for numeric
                // fields.
                default: return new DbfCharacterField(field.Name, field.Length > 0 ? field.Length : 254);
            }
        }

        private static object DbfValueOf(FieldClass field, object value)
        {
            if (value == null) return null;
            switch (field.Type)
            {
                case esriFieldType.esriFieldTypeInteger: return Convert.ToInt32(value);
                case esriFieldType.esriFieldTypeDouble: return Convert.ToDouble(value);
                default: return Convert.ToString(value);
            }
        }

        public ICursor Search(IQueryFilter queryFilter, bool recycling)
        {
            // The recycling flag is ignored here. The cursor hands out the stored row objects
            // themselves, not one reused row, and takes its list of matching rows when Search is
            // called.
            return new ShapefileCursor(rows.Where(Matcher(queryFilter)).ToList());
        }

        IFeatureCursor IFeatureClass.Search(IQueryFilter filter, bool recycling)
        {
            return (IFeatureCursor)Search(filter, recycling);
        }

        private static readonly Regex Clause = new Regex(@"^\s*(\w+)\s*=\s*(?:'((?:[^']|'')*)'|([-+]?\d+(?:\.\d+)?))\s*$");

        /// <summary>No filter or an empty clause takes every row; else `FIELD = literal`, as text or as a number.</summary>
        private Func<ShapefileRow, bool> Matcher(IQueryFilter queryFilter)
        {
            if (queryFilter == null || string.IsNullOrEmpty(queryFilter.WhereClause)) return row => true;
            // Only a single FIELD = literal clause is understood here, where the host accepts full
            // SQL where clauses; anything else throws ArgumentException. For example, NAME =
            // 'It''s' matches the text It's, and POP = 10 matches a stored 10.0.
            var match = Clause.Match(queryFilter.WhereClause);
            int index = match.Success ? fields.FindField(match.Groups[1].Value) : -1;
            if (index < 0) throw new ArgumentException("Unsupported where clause: " + queryFilter.WhereClause);
            if (match.Groups[2].Success)
            {
                string text = match.Groups[2].Value.Replace("''", "'");
                return row => row.Values[index] != null && Convert.ToString(row.Values[index]) == text;
            }
            double number = double.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture);
            return row => row.Values[index] != null && Convert.ToDouble(row.Values[index]) == number;
        }
    }

    internal class ShapefileRow : IFeature
    {
        private readonly ShapefileTable table;
        internal readonly List<object> Values;

        internal ShapefileRow(ShapefileTable table, IEnumerable<object> values)
        {
            this.table = table;
            Values = values.ToList();
        }

        public IFields Fields { get { return table.Fields; } }

        public object get_Value(int index) { return Values[index]; }

        public void set_Value(int index, object value) { Values[index] = value; }

        public void Store() { table.Store(this); }

        public IGeometry Shape
        {
            get { return (IGeometry)Values[table.ShapeIndex]; }
            set { Values[table.ShapeIndex] = value; }
        }

        public IGeometry ShapeCopy { get { return (IGeometry)((IClone)Shape).Clone(); } }
    }

    internal class ShapefileCursor : ICursor, IFeatureCursor
    {
        private readonly Queue<ShapefileRow> rows;

        internal ShapefileCursor(IEnumerable<ShapefileRow> rows) { this.rows = new Queue<ShapefileRow>(rows); }

        public IRow NextRow() { return rows.Count == 0 ? null : rows.Dequeue(); }

        public IFeature NextFeature() { return (IFeature)NextRow(); }
    }

    /// <summary>The name of a shapefile: its file name with the extension, and its folder.</summary>
    internal class FeatureClassName : IName, IDatasetName, IFeatureClassName
    {
        private readonly string folder;

        internal FeatureClassName(string path)
        {
            folder = Path.GetDirectoryName(Path.GetFullPath(path));
            Name = Path.GetFileName(path);
        }

        public string Name { get; private set; }

        public IWorkspaceName WorkspaceName { get { return new WorkspaceName(folder); } }

        public IDatasetName FeatureDatasetName { get { return null; } }

        public object Open() { return ((IFeatureWorkspace)((IName)WorkspaceName).Open()).OpenFeatureClass(Name); }
    }

    internal class WorkspaceName : IName, IWorkspaceName
    {
        private readonly string folder;

        internal WorkspaceName(string folder) { this.folder = folder; }

        public object Open() { return new ShapefileWorkspaceFactoryClass().OpenFromFile(folder, 0); }
    }
}
