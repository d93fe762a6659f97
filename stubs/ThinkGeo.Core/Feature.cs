// Stand-in for ThinkGeo.Core (not the vendor's library): a shape with an id and column values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace ThinkGeo.Core
{
    public class Feature
    {
        private readonly BaseShape shape;

        public Feature(BaseShape baseShape)
        {
            shape = baseShape.CloneDeep();
            Id = Guid.NewGuid().ToString();
        }

        public Feature(string wellKnownText, string id)
        {
            shape = BaseShape.CreateShapeFromWellKnownData(wellKnownText);
            Id = id;
        }

        public Feature(double x, double y)
            : this(new PointShape(x, y))
        {
        }

        public Feature(double x, double y, string id)
            : this(new PointShape(x, y))
        {
            Id = id;
        }

        public string Id { get; set; }

        public Dictionary<string, string> ColumnValues { get; } = new Dictionary<string, string>();

        /// <summary>A copy of the feature's shape: changing it leaves the feature as it was.</summary>
        public BaseShape GetShape() => shape.CloneDeep();

        public RectangleShape GetBoundingBox() => shape.GetBoundingBox();

        public string GetWellKnownText() => shape.GetWellKnownText();

        public WellKnownType GetWellKnownType() => shape.GetWellKnownType();

        public string GetGeoJson()
        {
            var properties = new JsonObject();
            foreach (var pair in ColumnValues)
                properties[pair.Key] = pair.Value;
            var root = new JsonObject
            {
                ["type"] = "Feature",
                ["id"] = Id,
                ["geometry"] = GeoJsonGeometry(shape),
                ["properties"] = properties
            };
            return root.ToJsonString();
        }

        /// <summary>Reads a Feature, the first feature of a FeatureCollection, or a bare geometry.</summary>
        public static Feature CreateFeatureFromGeoJson(string geoJson)
        {
            JsonObject root = JsonNode.Parse(geoJson) as JsonObject ?? throw new FormatException("The GeoJSON is not an object.");
            string type = (string)root["type"];
            if (type == "FeatureCollection")
            {
                root = (root["features"] as JsonArray)?.FirstOrDefault() as JsonObject ?? throw new FormatException("The GeoJSON feature collection is empty.");
                type = (string)root["type"];
            }

            JsonObject geometry = type == "Feature" ? root["geometry"] as JsonObject : root;
            var feature = new Feature(ReadGeometry(geometry ?? throw new FormatException("The GeoJSON feature has no geometry.")));
            if (type == "Feature")
            {
                if (root["id"] != null)
                    feature.Id = root["id"].ToString();
                if (root["properties"] is JsonObject properties)
                {
                    foreach (var pair in properties)
                        feature.ColumnValues[pair.Key] = pair.Value?.ToString();
                }
            }
            return feature;
        }

        private static JsonObject GeoJsonGeometry(BaseShape baseShape)
        {
            switch (baseShape)
            {
                case PointShape point:
                    return new JsonObject { ["type"] = "Point", ["coordinates"] = Position(new Vertex(point.X, point.Y)) };
                case PolygonShape polygon:
                    return new JsonObject { ["type"] = "Polygon", ["coordinates"] = Rings(polygon) };
                case MultipolygonShape multipolygon:
                    return new JsonObject { ["type"] = "MultiPolygon", ["coordinates"] = new JsonArray(multipolygon.Polygons.Select(p => (JsonNode)Rings(p)).ToArray()) };
                default:
                    throw new NotSupportedException("This shape has no GeoJSON form.");
            }
        }

        private static JsonArray Position(Vertex v) => new JsonArray(v.X, v.Y);

        private static JsonArray Ring(RingShape ring) => new JsonArray(ring.Vertices.Select(v => (JsonNode)Position(v)).ToArray());

        private static JsonArray Rings(PolygonShape polygon) => new JsonArray(new[] { polygon.OuterRing }.Concat(polygon.InnerRings).Select(r => (JsonNode)Ring(r)).ToArray());

        private static BaseShape ReadGeometry(JsonObject geometry)
        {
            string type = (string)geometry["type"];
            JsonArray coordinates = geometry["coordinates"] as JsonArray ?? throw new FormatException("The GeoJSON geometry has no coordinates.");
            switch (type)
            {
                case "Point":
                    Vertex v = ReadPosition(coordinates);
                    return new PointShape(v.X, v.Y);
                case "Polygon":
                    return ReadPolygon(coordinates);
                case "MultiPolygon":
                    var multipolygon = new MultipolygonShape();
                    foreach (JsonNode polygon in coordinates)
                        multipolygon.Polygons.Add(ReadPolygon((JsonArray)polygon));
                    return multipolygon;
                default:
                    throw new NotSupportedException("Unsupported GeoJSON geometry type: " + type);
            }
        }

        private static Vertex ReadPosition(JsonArray position)
        {
            if (position.Count < 2)
                throw new FormatException("A GeoJSON position needs two numbers.");
            return new Vertex(position[0].GetValue<double>(), position[1].GetValue<double>());
        }

        private static PolygonShape ReadPolygon(JsonArray rings)
        {
            if (rings.Count == 0)
                throw new FormatException("A GeoJSON polygon has no rings.");
            var polygon = new PolygonShape();
            for (int i = 0; i < rings.Count; i++)
            {
                var ring = new RingShape();
                foreach (JsonNode position in (JsonArray)rings[i])
                    ring.Vertices.Add(ReadPosition((JsonArray)position));
                if (i == 0)
                    polygon.OuterRing = ring;
                else
                    polygon.InnerRings.Add(ring);
            }
            return polygon;
        }
    }
}
