// Stand-in for the host GIS's Geometry library: only the types and members that this project
// calls. Not the host's code; geometry is handed to NetTopologySuite and coordinate systems to
// ProjNet.
using System;
using NetTopologySuite.Geometries;
using NetTopologySuite.Geometries.Utilities;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;
using ProjNet.IO.CoordinateSystems;
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.Geometry
{
    public enum esriGeometryType { esriGeometryPoint, esriGeometryPolygon }

    public interface ISpatialReference { }

    public interface ILinearUnit
    {
        string Name { get; }
    }

    public interface IProjectedCoordinateSystem : ISpatialReference
    {
        ILinearUnit CoordinateUnit { get; }
        void SetFalseOriginAndUnits(double falseX, double falseY, double xyUnits);
    }

    public interface ISpatialReferenceFactory
    {
        IProjectedCoordinateSystem CreateProjectedCoordinateSystem(int pcsType);
    }

    public class SpatialReferenceEnvironmentClass : ISpatialReferenceFactory
    {
        /// <summary>32601-32660 and 32701-32760: the WGS 84 UTM zones, north and south.</summary>
        public IProjectedCoordinateSystem CreateProjectedCoordinateSystem(int pcsType)
        {
            // Only WGS 84 UTM codes are accepted here, and every other code throws
            // ArgumentException, while the host's factory knows many more systems. For example,
            // 32633 gives zone 33 north and 32733 gives zone 33 south.
            int zone = pcsType % 100;
            if (zone < 1 || zone > 60 || (pcsType / 100 != 326 && pcsType / 100 != 327))
                throw new ArgumentException("No projected coordinate system for code " + pcsType);
            return new ProjectedSpatialReference(ProjectedCoordinateSystem.WGS84_UTM(zone, pcsType / 100 == 326));
        }
    }

    /// <summary>A spatial reference over a ProjNet coordinate system; null is the unknown one.</summary>
    internal class ProjNetReference : ISpatialReference
    {
        internal readonly CoordinateSystem System;

        internal ProjNetReference(CoordinateSystem system) { System = system; }

        /// <summary>From a .prj's text: PROJCS, GEOGCS, or unknown when there is none.</summary>
        internal static ISpatialReference FromWkt(string wkt)
        {
            if (string.IsNullOrWhiteSpace(wkt)) return new ProjNetReference(null);
            var system = (CoordinateSystem)CoordinateSystemWktReader.Parse(wkt);
            var projected = system as ProjectedCoordinateSystem;
            return projected != null ? new ProjectedSpatialReference(projected) : new ProjNetReference(system);
        }

        internal static CoordinateSystem Of(ISpatialReference reference)
        {
            var known = reference as ProjNetReference;
            return known == null ? null : known.System;
        }
    }

    internal class ProjectedSpatialReference : ProjNetReference, IProjectedCoordinateSystem, ILinearUnit
    {
        internal ProjectedSpatialReference(ProjectedCoordinateSystem system) : base(system) { }

        public ILinearUnit CoordinateUnit { get { return this; } }

        public string Name { get { return ((ProjectedCoordinateSystem)System).LinearUnit.Name; } }

        /// <summary>Kept for its callers; coordinates are held as doubles, so nothing moves.</summary>
        public void SetFalseOriginAndUnits(double falseX, double falseY, double xyUnits) { }
    }

    public interface IGeometry
    {
        ISpatialReference SpatialReference { get; set; }
    }

    public interface IPoint : IGeometry
    {
        double X { get; set; }
        double Y { get; set; }
        void Project(ISpatialReference newReferenceSystem);
    }

    public interface IPolygon : IGeometry { }

    public interface IPointCollection
    {
        void AddPoint(IPoint inPoint, ref object before, ref object after);
    }

    public interface ITopologicalOperator
    {
        IGeometry Buffer(double distance);
        void Simplify();
        IGeometry Union(IGeometry other);
    }

    public interface IConstructPoint
    {
        void ConstructAngleDistance(IPoint p, double angle, double distance);
    }

    /// <summary>What the stand-in's geometries share: their NetTopologySuite shape.</summary>
    internal interface IShape
    {
        NetTopologySuite.Geometries.Geometry Shape { get; }
    }

    internal static class Shapes
    {
        internal static readonly GeometryFactory Factory = new GeometryFactory();

        internal static IGeometry Wrap(NetTopologySuite.Geometries.Geometry shape, ISpatialReference reference)
        {
            var point = shape as NetTopologySuite.Geometries.Point;
            if (point != null) return new PointClass { X = point.X, Y = point.Y, SpatialReference = reference };
            return new PolygonClass(shape, reference);
        }

        internal static IGeometry Union(IShape shape, IGeometry other, ISpatialReference reference)
        {
            return Wrap(shape.Shape.Union(((IShape)other).Shape), reference);
        }
    }

    public class PointClass : IPoint, IConstructPoint, ITopologicalOperator, IClone, IShape
    {
        public double X { get; set; }
        public double Y { get; set; }
        public ISpatialReference SpatialReference { get; set; }

        NetTopologySuite.Geometries.Geometry IShape.Shape { get { return Shapes.Factory.CreatePoint(new Coordinate(X, Y)); } }

        public void Project(ISpatialReference newReferenceSystem)
        {
            CoordinateSystem from = ProjNetReference.Of(SpatialReference), to = ProjNetReference.Of(newReferenceSystem);
            if (from == null || to == null)
                throw new InvalidOperationException("Cannot project from or to an unknown spatial reference");
            var xy = new CoordinateTransformationFactory().CreateFromCoordinateSystems(from, to).MathTransform.Transform(X, Y);
            X = xy.Item1;
            Y = xy.Item2;
            SpatialReference = newReferenceSystem;
        }

        public void ConstructAngleDistance(IPoint p, double angle, double distance)
        {
            X = p.X + distance * Math.Cos(angle);
            Y = p.Y + distance * Math.Sin(angle);
            SpatialReference = p.SpatialReference;
        }

        public IGeometry Buffer(double distance)
        {
            return new PolygonClass(((IShape)this).Shape.Buffer(distance), SpatialReference);
        }

        public void Simplify() { }

        public IGeometry Union(IGeometry other) { return Shapes.Union(this, other, SpatialReference); }

        public IClone Clone() { return new PointClass { X = X, Y = Y, SpatialReference = SpatialReference }; }
    }

    public class PolygonClass : IPolygon, IPointCollection, ITopologicalOperator, IClone, IShape
    {
        private readonly CoordinateList ring = new CoordinateList();
        private NetTopologySuite.Geometries.Geometry shape;

        public PolygonClass() { }

        internal PolygonClass(NetTopologySuite.Geometries.Geometry shape, ISpatialReference reference)
        {
            this.shape = shape;
            SpatialReference = reference;
        }

        public ISpatialReference SpatialReference { get; set; }

        /// <summary>The shape made by Buffer, Union or Simplify, else the ring of added points.</summary>
        NetTopologySuite.Geometries.Geometry IShape.Shape { get { return Shape; } }

        private NetTopologySuite.Geometries.Geometry Shape
        {
            get
            {
                if (shape != null) return shape;
                if (ring.Count < 3) return Shapes.Factory.CreatePolygon();
                var closed = new CoordinateList(ring.ToCoordinateArray());
                closed.CloseRing();
                return Shapes.Factory.CreatePolygon(closed.ToCoordinateArray());
            }
        }

        public void AddPoint(IPoint inPoint, ref object before, ref object after)
        {
            // The before and after arguments are ignored and the point is always appended, where
            // the host would insert it at the given position. A repeated point is kept.
            ring.Add(new Coordinate(inPoint.X, inPoint.Y), true);
            shape = null;
        }

        public IGeometry Buffer(double distance) { return new PolygonClass(Shape.Buffer(distance), SpatialReference); }

        public void Simplify() { shape = GeometryFixer.Fix(Shape); }

        public IGeometry Union(IGeometry other) { return Shapes.Union(this, other, SpatialReference); }

        public IClone Clone() { return new PolygonClass(Shape.Copy(), SpatialReference); }
    }
}
