// Stand-in for ThinkGeo.Core (not the vendor's library): converts between EPSG:4326 and EPSG:3857.
using System;

namespace ThinkGeo.Core
{
    public class ProjectionConverter
    {
        private const double EarthRadius = 6378137.0;
        private const double MaxLatitude = 85.05112877980659;
        private readonly int internalSrid;
        private readonly int externalSrid;

        public ProjectionConverter(int internalProjectionSrid, int externalProjectionSrid)
        {
            if (!IsSupported(internalProjectionSrid) || !IsSupported(externalProjectionSrid))
                throw new NotSupportedException("Only EPSG:4326 and EPSG:3857 are supported.");
            internalSrid = internalProjectionSrid;
            externalSrid = externalProjectionSrid;
        }

        private bool IsOpen { get; set; }

        public void Open() => IsOpen = true;

        public void Close() => IsOpen = false;

        public Feature ConvertToExternalProjection(Feature feature)
        {
            var converted = new Feature(ConvertToExternalProjection(feature.GetShape())) { Id = feature.Id };
            foreach (var pair in feature.ColumnValues)
                converted.ColumnValues[pair.Key] = pair.Value;
            return converted;
        }

        public BaseShape ConvertToExternalProjection(BaseShape baseShape)
        {
            if (!IsOpen)
                throw new InvalidOperationException("The projection converter is not open.");
            switch (baseShape)
            {
                case PointShape point:
                    Vertex v = Convert(new Vertex(point.X, point.Y));
                    return new PointShape(v.X, v.Y);
                case PolygonShape polygon:
                    return ConvertPolygon(polygon);
                case MultipolygonShape multipolygon:
                    var result = new MultipolygonShape();
                    foreach (PolygonShape polygon in multipolygon.Polygons)
                        result.Polygons.Add(ConvertPolygon(polygon));
                    return result;
                default:
                    throw new NotSupportedException("This shape cannot be projected.");
            }
        }

        private static bool IsSupported(int srid) => srid == 4326 || srid == 3857;

        private RingShape ConvertRing(RingShape ring)
        {
            var result = new RingShape();
            foreach (Vertex v in ring.Vertices)
                result.Vertices.Add(Convert(v));
            return result;
        }

        private PolygonShape ConvertPolygon(PolygonShape polygon)
        {
            var result = new PolygonShape { OuterRing = ConvertRing(polygon.OuterRing) };
            foreach (RingShape inner in polygon.InnerRings)
                result.InnerRings.Add(ConvertRing(inner));
            return result;
        }

        private Vertex Convert(Vertex v)
        {
            if (internalSrid == externalSrid)
                return v;
            if (internalSrid == 4326)
            {
                double latitude = Math.Max(-MaxLatitude, Math.Min(MaxLatitude, v.Y));
                return new Vertex(EarthRadius * v.X * Math.PI / 180, EarthRadius * Math.Log(Math.Tan(Math.PI / 4 + latitude * Math.PI / 360)));
            }
            return new Vertex(v.X / EarthRadius * 180 / Math.PI, (2 * Math.Atan(Math.Exp(v.Y / EarthRadius)) - Math.PI / 2) * 180 / Math.PI);
        }
    }
}
