using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

#nullable disable
/// <summary>
/// Converts GeoJSON shapes into coordinate rings and KML documents.
/// </summary>
internal static class GeoJsonShapeParser
{
    /// <summary>
    /// Parses a GeoJSON string into a list of strings, where each string is a ring of space-separated coordinates.
    /// </summary>
    /// <param name="rawCoordinates"></param>
    /// <returns></returns>
    public static List<string> ParseGroupNames(string rawCoordinates)
    {
        List<string> groups = new List<string>();

        // Null, empty or whitespace-only input returns an empty list, never null.
        if (string.IsNullOrWhiteSpace(rawCoordinates))
        {
            return groups;
        }

        JObject root;
        try
        {
            // Malformed JSON yields an empty list rather than an exception, so callers can treat
            // bad and empty input alike.
            root = JObject.Parse(rawCoordinates);
        }
        catch
        {
            return groups;
        }

        // Get features array
        if (!(root["features"] is JArray features) || features.Count == 0)
        {
            return groups;
        }

        // Features that are not JSON objects are skipped silently, as are features without a
        // geometry or coordinates.
        foreach (JObject feature in features.OfType<JObject>())
        {
            if (!(feature["geometry"] is JObject geometry))
            {
                continue;
            }

            // A missing "type" becomes an empty string, which matches neither branch below, so the
            // feature is ignored.
            string geomType = (string)geometry["type"] ?? string.Empty;
            var coords = geometry["coordinates"];
            if (coords == null)
            {
                continue;
            }

            // Only the outer ring of each polygon is kept; inner rings (holes) are dropped, so a
            // shape with a hole is exported as filled.
            if (string.Equals(geomType, "Polygon", StringComparison.OrdinalIgnoreCase))
            {
                // coordinates: [ [ [lon,lat], ... ], [ ...inner ringi... ] ]
                string ring = FormatRing(coords[0] as JArray);
                if (!string.IsNullOrWhiteSpace(ring))
                {
                    groups.Add(ring);
                }
            }
            else if (string.Equals(geomType, "MultiPolygon", StringComparison.OrdinalIgnoreCase))
            {
                JArray multi = coords as JArray;
                if (multi != null)
                {
                    // Each polygon of a MultiPolygon becomes its own ring in the result, so one
                    // feature can add several entries.
                    foreach (JArray polyCoords in multi.OfType<JArray>())
                    {
                        // polygon: [ [ [lon,lat], ... ], [ ...inner ringi... ] ]
                        JArray outer = polyCoords.Count > 0 ? polyCoords[0] as JArray : null;
                        string ring = FormatRing(outer);
                        if (!string.IsNullOrWhiteSpace(ring))
                        {
                            groups.Add(ring);
                        }
                    }
                }
            }
        }

        return groups;
    }

    /// <summary>
    /// Reads the coordinate rings from a GeoJSON string.
    /// </summary>
    /// <param name="rawCoordinates"></param>
    /// <returns></returns>
    public static List<string> ReadGroupNames(string rawCoordinates)
    {
        // Same result as ParseGroupNames; both names return rings of coordinates.
        return ParseGroupNames(rawCoordinates);
    }

    // GeoJSON ring: [[lon, lat], [lon, lat], ...] -> "lon,lat lon,lat lon,lat"
    private static string FormatRing(JArray ring)
    {
        if (ring == null || ring.Count == 0)
        {
            return string.Empty;
        }

        // Points keep GeoJSON order (longitude first), which is also the order KML expects.
        var points = new List<(double lon, double lat)>();
        foreach (JArray coord in ring.OfType<JArray>())
        {
            // Positions with fewer than two numbers are skipped; a third value such as altitude is
            // dropped.
            if (coord.Count >= 2)
            {
                double lon = coord[0].Value<double>();
                double lat = coord[1].Value<double>();
                points.Add((lon, lat));
            }
        }

        // Not a valid polygon (need at least 3 points)
        if (points.Count < 3)
        {
            // A ring with fewer than three usable points cannot enclose an area, so it is
            // discarded as empty.
            return string.Empty;
        }

        // Ensure the ring is closed (first point == last point)
        if (points[0].lon != points[points.Count - 1].lon || points[0].lat != points[points.Count - 1].lat)
        {
            // The first point is appended when the ring is open. For example, points A B C become
            // "A B C A", so the last point repeats the first.
            points.Add(points[0]);
        }

        var sb = new StringBuilder();
        for (int i = 0; i < points.Count; i++)
        {
            if (i > 0)
            {
                sb.Append(' ');
            }
            // Invariant culture keeps the decimal point a '.'; a culture using ',' as decimal
            // separator would clash with the ',' between longitude and latitude.
            sb.AppendFormat(CultureInfo.InvariantCulture, "{0},{1}", points[i].lon, points[i].lat);
        }

        return sb.ToString();
    }

    /// <summary>
    /// Formats the coordinates and name into a KML-compatible string.
    /// </summary>
    /// <param name="coordinates"></param>
    /// <param name="name"></param>
    /// <param name="overlappingAdjustments"></param>
    /// <returns></returns>
    // Convenience wrapper for a single group
    public static string BuildXmlDocument(string coordinates, string name, List<string> overlappingAdjustments)
    {
        List<XmlEntry> groups = new List<XmlEntry>();
        // The list, list and allGroups all refer to the same one-element list.
        List<XmlEntry> list = groups;
        var group = new XmlEntry { Name = name };
        // A null ring list becomes empty, which makes the document builder skip this group
        // entirely.
        group.SetItems(overlappingAdjustments ?? new List<string>());
        list.Add(group);

        List<XmlEntry> allGroups = groups;
        // The cast selects the IEnumerable overload rather than calling this method again.
        return BuildXmlDocument(coordinates, (IEnumerable<XmlEntry>)allGroups);
    }

    /// <summary>
    /// Formats the groups into a string (in the .kml file format) that Google Maps can interpret.
    /// </summary>
    /// <param name="coordinates"></param>
    /// <param name="groups"></param>
    /// <returns></returns>
    public static string BuildXmlDocument(string coordinates, IEnumerable<XmlEntry> groups)
    {
        // Writing to a StringBuilder makes the XML declaration report UTF-16 whatever Encoding
        // says, since the output is a .NET string.
        var sb = new StringBuilder();
        XmlWriterSettings settings = new XmlWriterSettings
        {
            OmitXmlDeclaration = false,
            Indent = true,
            Encoding = new UTF8Encoding(false)
        };

        using (XmlWriter writer = XmlWriter.Create(sb, settings))
        {
            writer.WriteStartDocument();
            writer.WriteStartElement("kml", "http://www.opengis.net/kml/2.2");

            // <Document>
            writer.WriteStartElement("Document");
            // The first argument is used as the document name, not as coordinates.
            writer.WriteElementString("name", coordinates ?? "KML Export");

            if (groups != null)
            {
                foreach (XmlEntry group in groups)
                {
                    // Groups that are null or have no rings produce no Placemark at all.
                    if (group == null || group.GetItems() == null || group.GetItems().Count == 0)
                    {
                        continue;
                    }

                    // <Placemark>
                    writer.WriteStartElement("Placemark");
                    writer.WriteElementString("name", group.Name ?? "KML Group");

                    // One ring is written as a bare Polygon; several are wrapped in MultiGeometry
                    // so they share one Placemark and name.
                    if (group.GetItems().Count == 1)
                    {
                        // <Polygon>
                        WritePolygon(writer, group.GetItems()[0]);
                    }
                    else
                    {
                        // <MultiGeometry>
                        writer.WriteStartElement("MultiGeometry");
                        foreach (string ring in group.GetItems())
                        {
                            WritePolygon(writer, ring);
                        }
                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement(); // </Placemark>
                }
            }

            writer.WriteEndElement(); // </Document>
            writer.WriteEndElement(); // </kml>

            writer.WriteEndDocument();
        }

        return sb.ToString();
    }

    /// <summary>
    /// Writes a polygon to the KML file.
    /// </summary>
    /// <param name="writer"></param>
    /// <param name="ring"></param>
    private static void WritePolygon(XmlWriter writer, string ring)
    {
        // <Polygon>
        writer.WriteStartElement("Polygon");
        // Every ring is written as an outer boundary, matching the parser, which keeps only outer
        // rings.
        writer.WriteStartElement("outerBoundaryIs");
        writer.WriteStartElement("LinearRing");
        writer.WriteElementString("coordinates", ring);
        writer.WriteEndElement(); // </LinearRing>
        writer.WriteEndElement(); // </outerBoundaryIs>
        writer.WriteEndElement(); // </Polygon>
    }
}

/// <summary>
/// Represents a group in the KML file, where each group can have multiple coordinate rings (e.g. for a MultiGeometry).
/// </summary>
internal sealed class XmlEntry
{
    /// <summary>
    /// The name of the group (e.g. for labeling in Google Maps).
    /// </summary>
    public string Name 
    { 
        get; 
        set; 
    }

    /// <summary>
    /// Each element in coordinates is a ring
    /// </summary>
    private List<string> coordinates;

    /// <summary>
    /// Returns the list of coordinate strings for this group (each string is a ring).
    /// </summary>
    /// <returns></returns>
    public List<string> GetItems()
    {
        return coordinates;
    }

    /// <summary>
    /// Sets the list of coordinate strings for this group (each string is a ring).
    /// </summary>
    /// <param name="value"></param>
    public void SetItems(List<string> value)
    {
        coordinates = value;
    }
}
