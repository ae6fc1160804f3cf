// Stand-in for the host's geometry library (ESRI.ArcGIS.Geometry): points, polylines, polygons,
// envelopes and an unknown coordinate system, with the proximity queries that the parts make,
// and a reader for WKT text, the form in which the geodatabase stand-in stores shapes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

namespace ESRI.ArcGIS.Geometry
{
    public enum esriGeometryType
    {
        esriGeometryNull = 0, esriGeometryPoint = 1, esriGeometryMultipoint = 2, esriGeometryPolyline = 3,
        esriGeometryPolygon = 4, esriGeometryEnvelope = 5, esriGeometryPath = 6, esriGeometryAny = 7,
        esriGeometryBag = 17, esriGeometryRing = 11
    }

    public enum esriSegmentExtension { esriNoExtension = 0, esriExtendTangentAtFrom = 1, esriExtendTangentAtTo = 4, esriExtendTangents = 5 }

    public interface ISpatialReference { string Name { get; } }
    public interface IUnknownCoordinateSystem : ISpatialReference { }

    [ComImport, Guid("A6B8F2A1-3C1D-4E59-8C77-2B5F0E1A9D02"), CoClass(typeof(UnknownCoordinateSystemClass))]
    public interface UnknownCoordinateSystem : IUnknownCoordinateSystem { }

    public class UnknownCoordinateSystemClass : UnknownCoordinateSystem
    {
        string m_name = "Unknown";
        public string Name { get { return m_name; } set { m_name = value; } }
    }

    public interface IGeometry
    {
        esriGeometryType GeometryType { get; }
        ISpatialReference SpatialReference { get; set; }
        bool IsEmpty { get; }
        IEnvelope Envelope { get; }
    }

    public interface IZAware { bool ZAware { get; set; } }

    public interface IPoint : IGeometry
    {
        double X { get; set; }
        double Y { get; set; }
        double Z { get; set; }
        void PutCoords(double X, double Y);
    }

    public interface IProximityOperator
    {
        double ReturnDistance(IGeometry other);
    }

    public interface IEnvelope : IGeometry
    {
        double XMin { get; set; }
        double YMin { get; set; }
        double XMax { get; set; }
        double YMax { get; set; }
        double Width { get; }
        double Height { get; }
        void PutCoords(double XMin, double YMin, double XMax, double YMax);
        void Expand(double dx, double dy, bool asRatio);
        void Union(IEnvelope other);
    }

    public interface IPointCollection
    {
        int PointCount { get; }
        IPoint get_Point(int i);
        void AddPoint(IPoint inPoint, object before = null, object after = null);
    }

    public interface IGeometryCollection
    {
        int GeometryCount { get; }
        IGeometry get_Geometry(int Index);
        void AddGeometry(IGeometry inGeometry, object before = null, object after = null);
    }

    public interface ICurve : IGeometry
    {
        double Length { get; }
        IPoint FromPoint { get; }
        IPoint ToPoint { get; }
        void QueryPointAndDistance(esriSegmentExtension extension, IPoint inPoint, bool asRatio, IPoint outPoint,
            ref double distanceAlongCurve, ref double distanceFromCurve, ref bool bRightSide);
    }

    public interface IPath : ICurve, IPointCollection { }
    public interface IRing : IPath { }
    public interface IPolycurve : ICurve { }
    public interface IPolyline : IPolycurve { }
    public interface IPolygon : IPolycurve { }

    public abstract class GeometryBase : IGeometry, IZAware
    {
        public abstract esriGeometryType GeometryType { get; }
        public ISpatialReference SpatialReference { get; set; }
        public bool ZAware { get; set; }
        public abstract IEnumerable<PointClass> AllPoints { get; }
        public virtual bool IsEmpty { get { return !AllPoints.Any(); } }
        public IEnvelope Envelope
        {
            get
            {
                var env = new EnvelopeClass { SpatialReference = SpatialReference };
                if (IsEmpty) return env;
                var pts = AllPoints.ToList();
                env.PutCoords(pts.Min(p => p.X), pts.Min(p => p.Y), pts.Max(p => p.X), pts.Max(p => p.Y));
                return env;
            }
        }
    }

    public class PointClass : GeometryBase, IPoint, IProximityOperator
    {
        bool m_empty = true;
        double m_x, m_y;
        public double X { get { return m_x; } set { m_x = value; m_empty = false; } }
        public double Y { get { return m_y; } set { m_y = value; m_empty = false; } }
        public double Z { get; set; }
        public void PutCoords(double X, double Y) { this.X = X; this.Y = Y; }
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryPoint; } }
        public override IEnumerable<PointClass> AllPoints { get { if (!m_empty) yield return this; } }
        public double ReturnDistance(IGeometry other) { return Proximity.distance(this, other); }
    }

    /// <summary>A run of points: a path of a polyline or a ring of a polygon.</summary>
    public class PathClass : GeometryBase, IRing, IProximityOperator
    {
        internal readonly List<PointClass> m_points = new List<PointClass>();
        readonly esriGeometryType m_type;
        public PathClass() : this(esriGeometryType.esriGeometryPath) { }
        internal PathClass(esriGeometryType type) { m_type = type; }
        public override esriGeometryType GeometryType { get { return m_type; } }
        public override IEnumerable<PointClass> AllPoints { get { return m_points; } }
        public int PointCount { get { return m_points.Count; } }
        public IPoint get_Point(int i) { return m_points[i]; }
        /// <summary>
        /// The before and after arguments are ignored in this stub, so every point is appended at
        /// the end of the path. ArcObjects uses them to insert the point at the given position.
        /// </summary>
        public void AddPoint(IPoint inPoint, object before = null, object after = null)
        {
            m_points.Add(new PointClass { X = inPoint.X, Y = inPoint.Y, Z = inPoint.Z, SpatialReference = inPoint.SpatialReference });
        }
        public double Length { get { return Proximity.length(m_points); } }
        public IPoint FromPoint { get { return m_points.FirstOrDefault(); } }
        public IPoint ToPoint { get { return m_points.LastOrDefault(); } }
        /// <summary>
        /// The extension argument is ignored in this stub, so the nearest point is always clamped
        /// to the ends of the path. ArcObjects instead extends the end segments along their
        /// tangents when an extension is requested.
        /// </summary>
        public void QueryPointAndDistance(esriSegmentExtension extension, IPoint inPoint, bool asRatio, IPoint outPoint,
            ref double distanceAlongCurve, ref double distanceFromCurve, ref bool bRightSide)
        {
            Proximity.query(new[] { m_points }, inPoint, asRatio, outPoint, ref distanceAlongCurve, ref distanceFromCurve, ref bRightSide);
        }
        public double ReturnDistance(IGeometry other) { return Proximity.distance(this, other); }
    }

    /// <summary>Polylines and polygons: parts (paths or rings) of points.</summary>
    public abstract class MultipartBase : GeometryBase, IPointCollection, IGeometryCollection, IProximityOperator
    {
        internal readonly List<PathClass> m_parts = new List<PathClass>();
        protected abstract esriGeometryType PartType { get; }
        public override IEnumerable<PointClass> AllPoints { get { return m_parts.SelectMany(p => p.m_points); } }
        public int PointCount { get { return m_parts.Sum(p => p.PointCount); } }
        public IPoint get_Point(int i) { return AllPoints.ElementAt(i); }
        /// <summary>
        /// The before and after arguments are ignored here, so the point always goes to the end of
        /// the last part. A new part is started only when there are no parts yet. ArcObjects uses
        /// before and after to choose the insert position.
        /// </summary>
        public void AddPoint(IPoint inPoint, object before = null, object after = null)
        {
            if (m_parts.Count == 0) m_parts.Add(new PathClass(PartType));
            m_parts[m_parts.Count - 1].AddPoint(inPoint);
        }
        public int GeometryCount { get { return m_parts.Count; } }
        public IGeometry get_Geometry(int Index) { return m_parts[Index]; }
        /// <summary>
        /// The before and after arguments are ignored in this stub, so each part is appended after
        /// the existing ones. ArcObjects inserts the part at the position they name.
        /// </summary>
        public void AddGeometry(IGeometry inGeometry, object before = null, object after = null)
        {
            var part = new PathClass(PartType) { SpatialReference = SpatialReference };
            var pc = inGeometry as IPointCollection;
            for (int i = 0; i < pc.PointCount; i++) part.AddPoint(pc.get_Point(i));
            m_parts.Add(part);
        }
        public double Length { get { return m_parts.Sum(p => p.Length); } }
        public IPoint FromPoint { get { return m_parts.Count > 0 ? m_parts[0].FromPoint : null; } }
        public IPoint ToPoint { get { return m_parts.Count > 0 ? m_parts[m_parts.Count - 1].ToPoint : null; } }
        public void QueryPointAndDistance(esriSegmentExtension extension, IPoint inPoint, bool asRatio, IPoint outPoint,
            ref double distanceAlongCurve, ref double distanceFromCurve, ref bool bRightSide)
        {
            Proximity.query(m_parts.Select(p => p.m_points), inPoint, asRatio, outPoint, ref distanceAlongCurve, ref distanceFromCurve, ref bRightSide);
        }
        public double ReturnDistance(IGeometry other) { return Proximity.distance(this, other); }
    }

    public class PolylineClass : MultipartBase, IPolyline
    {
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryPolyline; } }
        protected override esriGeometryType PartType { get { return esriGeometryType.esriGeometryPath; } }
    }

    public class PolygonClass : MultipartBase, IPolygon
    {
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryPolygon; } }
        protected override esriGeometryType PartType { get { return esriGeometryType.esriGeometryRing; } }
    }

    public class EnvelopeClass : GeometryBase, IEnvelope
    {
        bool m_empty = true;
        double m_xmin, m_ymin, m_xmax, m_ymax;
        public double XMin { get { return m_xmin; } set { m_xmin = value; m_empty = false; } }
        public double YMin { get { return m_ymin; } set { m_ymin = value; m_empty = false; } }
        public double XMax { get { return m_xmax; } set { m_xmax = value; m_empty = false; } }
        public double YMax { get { return m_ymax; } set { m_ymax = value; m_empty = false; } }
        public double Width { get { return XMax - XMin; } }
        public double Height { get { return YMax - YMin; } }
        public override esriGeometryType GeometryType { get { return esriGeometryType.esriGeometryEnvelope; } }
        public override bool IsEmpty { get { return m_empty; } }
        public override IEnumerable<PointClass> AllPoints
        {
            get
            {
                if (m_empty) yield break;
                yield return new PointClass { X = XMin, Y = YMin };
                yield return new PointClass { X = XMax, Y = YMax };
            }
        }
        public void PutCoords(double XMin, double YMin, double XMax, double YMax)
        {
            this.XMin = XMin; this.YMin = YMin; this.XMax = XMax; this.YMax = YMax;
        }
        /// <summary>As a ratio, scales width and height about the centre; else grows each side by dx, dy.</summary>
        public void Expand(double dx, double dy, bool asRatio)
        {
            if (asRatio)
            {
                double cx = (XMin + XMax) / 2, cy = (YMin + YMax) / 2, hw = Width * dx / 2, hh = Height * dy / 2;
                PutCoords(cx - hw, cy - hh, cx + hw, cy + hh);
            }
            else
                PutCoords(XMin - dx, YMin - dy, XMax + dx, YMax + dy);
        }
        public void Union(IEnvelope other)
        {
            if (other == null || other.IsEmpty) return;
            if (IsEmpty) { PutCoords(other.XMin, other.YMin, other.XMax, other.YMax); return; }
            PutCoords(Math.Min(XMin, other.XMin), Math.Min(YMin, other.YMin), Math.Max(XMax, other.XMax), Math.Max(YMax, other.YMax));
        }
    }

    static class Proximity
    {
        internal static double length(List<PointClass> pts)
        {
            double s = 0;
            for (int i = 1; i < pts.Count; i++) s += Math.Sqrt(sq(pts[i].X - pts[i - 1].X) + sq(pts[i].Y - pts[i - 1].Y));
            return s;
        }

        static double sq(double v) { return v * v; }

        /// <summary>The nearest point on the runs of points, its distance along them, and its distance from them.</summary>
        internal static void query(IEnumerable<List<PointClass>> runs, IPoint p, bool asRatio, IPoint outPoint,
            ref double along, ref double from, ref bool right)
        {
            double best = double.MaxValue, total = 0, bestAlong = 0;
            foreach (var pts in runs)
            {
                if (pts.Count == 1)
                {
                    double d0 = Math.Sqrt(sq(p.X - pts[0].X) + sq(p.Y - pts[0].Y));
                    if (d0 < best) { best = d0; bestAlong = total; outPoint?.PutCoords(pts[0].X, pts[0].Y); }
                }
                for (int i = 1; i < pts.Count; i++)
                {
                    double ax = pts[i - 1].X, ay = pts[i - 1].Y, dx = pts[i].X - ax, dy = pts[i].Y - ay;
                    double len2 = dx * dx + dy * dy, seg = Math.Sqrt(len2);
                    double t = len2 == 0 ? 0 : Math.Max(0, Math.Min(1, ((p.X - ax) * dx + (p.Y - ay) * dy) / len2));
                    double nx = ax + t * dx, ny = ay + t * dy, d = Math.Sqrt(sq(p.X - nx) + sq(p.Y - ny));
                    if (d < best)
                    {
                        best = d; bestAlong = total + t * seg;
                        right = dx * (p.Y - ay) - dy * (p.X - ax) < 0;
                        outPoint?.PutCoords(nx, ny);
                    }
                    total += seg;
                }
            }
            from = best;
            along = asRatio && total > 0 ? bestAlong / total : bestAlong;
        }

        internal static double distance(IGeometry g, IGeometry other)
        {
            var p = other as IPoint;
            // Only a point is accepted as the other geometry in this stub; any other type throws
            // NotSupportedException. ArcObjects measures distances between all of the common
            // geometry types.
            if (p == null) throw new NotSupportedException("Distance to a " + other.GeometryType);
            var pt = g as PointClass;
            if (pt != null) return Math.Sqrt(sq(p.X - pt.X) + sq(p.Y - pt.Y));
            // A polygon is measured to its rings here, so a point inside a polygon gets a positive
            // distance. ArcObjects gives zero for a point that lies within a polygon.
            var runs = g is MultipartBase ? ((MultipartBase)g).m_parts.Select(x => x.m_points) : new[] { ((PathClass)g).m_points };
            double along = 0, from = 0; bool right = false;
            query(runs, p, false, null, ref along, ref from, ref right);
            return from;
        }
    }

    /// <summary>Reads shapes from WKT: POINT, LINESTRING, MULTILINESTRING, POLYGON and MULTIPOLYGON.</summary>
    public static class Wkt
    {
        public static IGeometry parse(string wkt, ISpatialReference sr)
        {
            if (string.IsNullOrWhiteSpace(wkt)) return null;
            wkt = wkt.Trim();
            int open = wkt.IndexOf('(');
            string kind = (open < 0 ? wkt : wkt.Substring(0, open)).Trim().ToUpperInvariant();
            string body = open < 0 ? "" : wkt.Substring(open);
            switch (kind)
            {
                case "POINT":
                    var c = coords(body.Trim('(', ')', ' '))[0];
                    return new PointClass { X = c[0], Y = c[1], SpatialReference = sr };
                case "LINESTRING":
                case "MULTILINESTRING":
                    return multipart(new PolylineClass { SpatialReference = sr }, body);
                case "POLYGON":
                case "MULTIPOLYGON":
                    return multipart(new PolygonClass { SpatialReference = sr }, body);
                default:
                    throw new FormatException("Unsupported WKT: " + kind);
            }
        }

        static IGeometry multipart(MultipartBase g, string body)
        {
            // every innermost parenthesised list of coordinates is one part
            int i = 0;
            while ((i = body.IndexOf('(', i)) >= 0)
            {
                int close = body.IndexOf(')', i);
                string inner = body.Substring(i + 1, close - i - 1);
                if (inner.Contains("(")) { i++; continue; }
                var path = new PathClass();
                foreach (var c in coords(inner)) path.AddPoint(new PointClass { X = c[0], Y = c[1] });
                g.AddGeometry(path);
                i = close + 1;
            }
            return g;
        }

        static List<double[]> coords(string list)
        {
            return list.Split(',').Select(pair => pair.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray()).ToList();
        }
    }
}
