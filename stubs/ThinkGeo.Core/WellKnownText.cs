// Stand-in for ThinkGeo.Core (not the vendor's library): reads and writes well-known text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ThinkGeo.Core
{
    internal static class WellKnownText
    {
        internal static string Write(BaseShape shape)
        {
            switch (shape)
            {
                case PointShape point:
                    return "POINT (" + Coordinate(point.X, point.Y) + ")";
                case RectangleShape rectangle:
                    return Write(rectangle.ToPolygon());
                case PolygonShape polygon:
                    return "POLYGON " + Polygon(polygon);
                case MultipolygonShape multipolygon:
                    return "MULTIPOLYGON (" + string.Join(", ", multipolygon.Polygons.Select(Polygon)) + ")";
                default:
                    throw new NotSupportedException("This shape has no well-known text form.");
            }
        }

        private static string Coordinate(double x, double y) => x.ToString("R", CultureInfo.InvariantCulture) + " " + y.ToString("R", CultureInfo.InvariantCulture);

        private static string Ring(RingShape ring) => "(" + string.Join(", ", ring.Vertices.Select(v => Coordinate(v.X, v.Y))) + ")";

        private static string Polygon(PolygonShape polygon) => "(" + string.Join(", ", new[] { polygon.OuterRing }.Concat(polygon.InnerRings).Select(Ring)) + ")";

        internal static BaseShape Read(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                throw new ArgumentException("The well-known text is empty.", nameof(text));

            var reader = new Reader(text);
            string type = reader.Word().ToUpperInvariant();
            BaseShape shape;
            switch (type)
            {
                case "POINT":
                    var coordinates = reader.CoordinateList();
                    if (coordinates.Count != 1)
                        throw new FormatException("A point needs exactly one coordinate.");
                    shape = new PointShape(coordinates[0].X, coordinates[0].Y);
                    break;
                case "POLYGON":
                    shape = ReadPolygon(reader);
                    break;
                case "MULTIPOLYGON":
                    var multipolygon = new MultipolygonShape();
                    reader.Expect('(');
                    do
                    {
                        multipolygon.Polygons.Add(ReadPolygon(reader));
                    }
                    while (reader.TryTake(','));
                    reader.Expect(')');
                    shape = multipolygon;
                    break;
                default:
                    throw new FormatException("Unsupported well-known text type: " + type);
            }
            reader.End();
            return shape;
        }

        private static PolygonShape ReadPolygon(Reader reader)
        {
            var polygon = new PolygonShape();
            reader.Expect('(');
            bool first = true;
            do
            {
                var ring = new RingShape();
                foreach (Vertex v in reader.CoordinateList())
                    ring.Vertices.Add(v);
                if (ring.Vertices.Count == 0)
                    throw new FormatException("A polygon ring has no coordinates.");
                if (first)
                    polygon.OuterRing = ring;
                else
                    polygon.InnerRings.Add(ring);
                first = false;
            }
            while (reader.TryTake(','));
            reader.Expect(')');
            return polygon;
        }

        private sealed class Reader
        {
            private readonly string text;
            private int position;

            internal Reader(string text)
            {
                this.text = text;
            }

            private void SkipSpace()
            {
                while (position < text.Length && char.IsWhiteSpace(text[position]))
                    position++;
            }

            internal string Word()
            {
                SkipSpace();
                int start = position;
                while (position < text.Length && char.IsLetter(text[position]))
                    position++;
                return text.Substring(start, position - start);
            }

            internal void Expect(char c)
            {
                if (!TryTake(c))
                    throw new FormatException($"Expected '{c}' at position {position} of the well-known text.");
            }

            internal bool TryTake(char c)
            {
                SkipSpace();
                if (position < text.Length && text[position] == c)
                {
                    position++;
                    return true;
                }
                return false;
            }

            internal void End()
            {
                SkipSpace();
                if (position != text.Length)
                    throw new FormatException($"Unexpected text at position {position} of the well-known text.");
            }

            private double Number()
            {
                SkipSpace();
                int start = position;
                while (position < text.Length && (char.IsDigit(text[position]) || "+-.eE".IndexOf(text[position]) >= 0))
                    position++;
                return double.Parse(text.Substring(start, position - start), NumberStyles.Float, CultureInfo.InvariantCulture);
            }

            /// <summary>"(x y, x y ...)"; a third or fourth value (z, m) is read past.</summary>
            internal List<Vertex> CoordinateList()
            {
                var list = new List<Vertex>();
                Expect('(');
                do
                {
                    double x = Number();
                    double y = Number();
                    SkipSpace();
                    while (position < text.Length && text[position] != ',' && text[position] != ')')
                        Number();
                    list.Add(new Vertex(x, y));
                }
                while (TryTake(','));
                Expect(')');
                return list;
            }
        }
    }
}
