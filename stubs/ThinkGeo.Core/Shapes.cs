// Stand-in for ThinkGeo.Core (not the vendor's library): the shapes the program builds and measures.
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace ThinkGeo.Core
{
    public enum WellKnownType
    {
        Point,
        Polygon,
        Multipolygon
    }

    public enum GeographyUnit
    {
        Meter
    }

    public enum DistanceUnit
    {
        Meter
    }

    public enum ShapeValidationMode
    {
        Simple
    }

    public class ShapeValidationResult
    {
        public ShapeValidationResult(bool isValid, string validationErrors)
        {
            IsValid = isValid;
            ValidationErrors = validationErrors;
        }

        public bool IsValid { get; }

        public string ValidationErrors { get; }
    }

    public struct Vertex
    {
        public Vertex(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }
    }

    public abstract class BaseShape
    {
        public abstract WellKnownType GetWellKnownType();

        public string GetWellKnownText() => WellKnownText.Write(this);

        internal static BaseShape CreateShapeFromWellKnownData(string wellKnownText) => WellKnownText.Read(wellKnownText);

        public RectangleShape GetBoundingBox()
        {
            var points = GetAllVertices().ToList();
            if (points.Count == 0)
                throw new InvalidOperationException("The shape has no vertices.");
            return new RectangleShape(points.Min(p => p.X), points.Max(p => p.Y), points.Max(p => p.X), points.Min(p => p.Y));
        }

        public abstract PointShape GetCenterPoint();

        public ShapeValidationResult Validate(ShapeValidationMode validationMode)
        {
            string errors = string.Join(Environment.NewLine, GetValidationErrors());
            return new ShapeValidationResult(errors.Length == 0, errors);
        }

        internal abstract System.Collections.Generic.IEnumerable<Vertex> GetAllVertices();

        internal virtual System.Collections.Generic.IEnumerable<string> GetValidationErrors()
        {
            if (GetAllVertices().Any(v => double.IsNaN(v.X) || double.IsNaN(v.Y) || double.IsInfinity(v.X) || double.IsInfinity(v.Y)))
                yield return "The shape has a vertex that is not a finite number.";
        }

        internal BaseShape CloneDeep() => CreateShapeFromWellKnownData(GetWellKnownText());
    }

    public class PointShape : BaseShape
    {
        public PointShape(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }

        public override WellKnownType GetWellKnownType() => WellKnownType.Point;

        public override PointShape GetCenterPoint() => new PointShape(X, Y);

        /// <summary>True when the point lies inside the feature's area (outside its holes).</summary>
        public bool IsWithin(Feature targetFeature)
        {
            return targetFeature.GetShape() is AreaBaseShape area && area.ContainsPoint(X, Y);
        }

        internal override System.Collections.Generic.IEnumerable<Vertex> GetAllVertices()
        {
            yield return new Vertex(X, Y);
        }
    }

    public abstract class AreaBaseShape : BaseShape
    {
        internal abstract bool ContainsPoint(double x, double y);

        /// <summary>Distance from a point to the area: 0 inside, else to the nearest edge.</summary>
        internal abstract double DistanceTo(double x, double y);

        internal static double DistanceToRing(Collection<Vertex> vertices, double x, double y)
        {
            double best = double.MaxValue;
            for (int i = 0; i < vertices.Count; i++)
            {
                Vertex a = vertices[i];
                Vertex b = vertices[(i + 1) % vertices.Count];
                double dx = b.X - a.X, dy = b.Y - a.Y;
                double lengthSquared = dx * dx + dy * dy;
                double t = lengthSquared == 0 ? 0 : Math.Max(0, Math.Min(1, ((x - a.X) * dx + (y - a.Y) * dy) / lengthSquared));
                double px = a.X + t * dx - x, py = a.Y + t * dy - y;
                best = Math.Min(best, Math.Sqrt(px * px + py * py));
            }
            return best;
        }
    }

    public class RingShape : AreaBaseShape
    {
        public Collection<Vertex> Vertices { get; } = new Collection<Vertex>();

        public override WellKnownType GetWellKnownType() => WellKnownType.Polygon;

        /// <summary>Signed shoelace area (positive for counter-clockwise rings).</summary>
        internal double SignedArea()
        {
            double sum = 0;
            for (int i = 0; i < Vertices.Count; i++)
            {
                Vertex a = Vertices[i];
                Vertex b = Vertices[(i + 1) % Vertices.Count];
                sum += a.X * b.Y - b.X * a.Y;
            }
            return sum / 2;
        }

        /// <summary>Centroid moments (area, x*area, y*area) of the ring, signed.</summary>
        internal (double area, double mx, double my) Moments()
        {
            double area = 0, mx = 0, my = 0;
            for (int i = 0; i < Vertices.Count; i++)
            {
                Vertex a = Vertices[i];
                Vertex b = Vertices[(i + 1) % Vertices.Count];
                double cross = a.X * b.Y - b.X * a.Y;
                area += cross / 2;
                mx += (a.X + b.X) * cross / 6;
                my += (a.Y + b.Y) * cross / 6;
            }
            return (area, mx, my);
        }

        public override PointShape GetCenterPoint()
        {
            var (area, mx, my) = Moments();
            if (area == 0)
                return new PointShape(Vertices.Average(v => v.X), Vertices.Average(v => v.Y));
            return new PointShape(mx / area, my / area);
        }

        internal override bool ContainsPoint(double x, double y)
        {
            bool inside = false;
            for (int i = 0, j = Vertices.Count - 1; i < Vertices.Count; j = i++)
            {
                Vertex a = Vertices[i], b = Vertices[j];
                if ((a.Y > y) != (b.Y > y) && x < (b.X - a.X) * (y - a.Y) / (b.Y - a.Y) + a.X)
                    inside = !inside;
            }
            return inside;
        }

        internal override double DistanceTo(double x, double y) => ContainsPoint(x, y) ? 0 : DistanceToRing(Vertices, x, y);

        internal override System.Collections.Generic.IEnumerable<Vertex> GetAllVertices() => Vertices;

        internal override System.Collections.Generic.IEnumerable<string> GetValidationErrors()
        {
            foreach (string error in base.GetValidationErrors())
                yield return error;
            if (Vertices.Count < 4)
                yield return "A ring needs at least four vertices.";
            else if (Vertices[0].X != Vertices[Vertices.Count - 1].X || Vertices[0].Y != Vertices[Vertices.Count - 1].Y)
                yield return "A ring must end on its first vertex.";
        }
    }

    public class PolygonShape : AreaBaseShape
    {
        public RingShape OuterRing { get; internal set; } = new RingShape();

        public Collection<RingShape> InnerRings { get; } = new Collection<RingShape>();

        public override WellKnownType GetWellKnownType() => WellKnownType.Polygon;

        internal (double area, double mx, double my) Moments()
        {
            var outer = OuterRing.Moments();
            double sign = Math.Sign(outer.area);
            double area = Math.Abs(outer.area), mx = outer.mx * sign, my = outer.my * sign;
            foreach (RingShape inner in InnerRings)
            {
                var m = inner.Moments();
                double s = Math.Sign(m.area);
                area -= Math.Abs(m.area);
                mx -= m.mx * s;
                my -= m.my * s;
            }
            return (area, mx, my);
        }

        public override PointShape GetCenterPoint()
        {
            var (area, mx, my) = Moments();
            return area == 0 ? OuterRing.GetCenterPoint() : new PointShape(mx / area, my / area);
        }

        internal override bool ContainsPoint(double x, double y) => OuterRing.ContainsPoint(x, y) && !InnerRings.Any(r => r.ContainsPoint(x, y));

        internal override double DistanceTo(double x, double y)
        {
            if (ContainsPoint(x, y))
                return 0;
            return InnerRings.Select(r => DistanceToRing(r.Vertices, x, y)).Append(DistanceToRing(OuterRing.Vertices, x, y)).Min();
        }

        internal override System.Collections.Generic.IEnumerable<Vertex> GetAllVertices() => OuterRing.Vertices.Concat(InnerRings.SelectMany(r => r.Vertices));

        internal override System.Collections.Generic.IEnumerable<string> GetValidationErrors() => OuterRing.GetValidationErrors().Concat(InnerRings.SelectMany(r => r.GetValidationErrors()));
    }

    public class MultipolygonShape : AreaBaseShape
    {
        internal Collection<PolygonShape> Polygons { get; } = new Collection<PolygonShape>();

        public override WellKnownType GetWellKnownType() => WellKnownType.Multipolygon;

        public override PointShape GetCenterPoint()
        {
            double area = 0, mx = 0, my = 0;
            foreach (PolygonShape polygon in Polygons)
            {
                var m = polygon.Moments();
                area += m.area;
                mx += m.mx;
                my += m.my;
            }
            return area == 0 ? Polygons[0].GetCenterPoint() : new PointShape(mx / area, my / area);
        }

        internal override bool ContainsPoint(double x, double y) => Polygons.Any(p => p.ContainsPoint(x, y));

        internal override double DistanceTo(double x, double y) => Polygons.Min(p => p.DistanceTo(x, y));

        internal override System.Collections.Generic.IEnumerable<Vertex> GetAllVertices() => Polygons.SelectMany(p => p.GetAllVertices());

        internal override System.Collections.Generic.IEnumerable<string> GetValidationErrors()
        {
            if (Polygons.Count == 0)
                yield return "A multipolygon needs at least one polygon.";
            foreach (string error in Polygons.SelectMany(p => p.GetValidationErrors()))
                yield return error;
        }
    }

    public class RectangleShape : AreaBaseShape
    {
        /// <summary>Upper-left corner (minX, maxY), then lower-right corner (maxX, minY).</summary>
        public RectangleShape(double minX, double maxY, double maxX, double minY)
        {
            MinX = Math.Min(minX, maxX);
            MaxX = Math.Max(minX, maxX);
            MinY = Math.Min(minY, maxY);
            MaxY = Math.Max(minY, maxY);
        }

        public double MinX { get; }

        public double MaxX { get; }

        public double MinY { get; }

        public double MaxY { get; }

        public override WellKnownType GetWellKnownType() => WellKnownType.Polygon;

        public override PointShape GetCenterPoint() => new PointShape((MinX + MaxX) / 2, (MinY + MaxY) / 2);

        internal PolygonShape ToPolygon()
        {
            var polygon = new PolygonShape();
            foreach (Vertex v in GetAllVertices())
                polygon.OuterRing.Vertices.Add(v);
            return polygon;
        }

        internal override bool ContainsPoint(double x, double y) => x >= MinX && x <= MaxX && y >= MinY && y <= MaxY;

        internal override double DistanceTo(double x, double y)
        {
            double dx = Math.Max(0, Math.Max(MinX - x, x - MaxX));
            double dy = Math.Max(0, Math.Max(MinY - y, y - MaxY));
            return Math.Sqrt(dx * dx + dy * dy);
        }

        internal override System.Collections.Generic.IEnumerable<Vertex> GetAllVertices()
        {
            yield return new Vertex(MinX, MaxY);
            yield return new Vertex(MaxX, MaxY);
            yield return new Vertex(MaxX, MinY);
            yield return new Vertex(MinX, MinY);
            yield return new Vertex(MinX, MaxY);
        }
    }
}
