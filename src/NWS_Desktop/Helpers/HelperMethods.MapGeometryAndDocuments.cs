/*
 * Static helpers that move territory polygons between GeoJSON, well-known text and the two map
 * projections (EPSG:4326 geographic and EPSG:3857 Web Mercator), check polygon rings and test
 * whether a point lies in a ring. ImportTerritoryFromGeoJson wraps a bare coordinate array into
 * GeoJSON and fills a Territory's GeoJson, MapPolygon and centre fields. ValidateTerritoryBoundary
 * later reads that MapPolygon back and checks it. GetGeoJsonSingleRingCoordinates and
 * GeoJsonCoordinatesContainCoordinate work as a pair: the first turns stored GeoJSON into
 * (latitude, longitude) tuples and the second runs a point-in-polygon test on them. The remaining
 * helpers cover file extensions, emphasis markup, error dialogs and Spire.Doc template text
 * replacement, line breaks and leftover placeholder cleanup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Dynamic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.IO;
using System.Diagnostics;
using Newtonsoft.Json;
using Spire.Doc;
using Spire.Doc.Documents;
using Newtonsoft.Json.Linq;
using Spire.Doc.Fields;
using ThinkGeo.Core;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;

namespace NWS_Desktop.Helpers
{
    public static partial class HelperMethods
    {
        #region GeoJson Functions

        /// <summary>
        /// Keeps only the geometry of the parsed GeoJSON and wraps it as the single feature of a
        /// root object. The result has the form {"features":[{"properties":{},"geometry":...}]}, so
        /// any id, properties or type members of the input are dropped.
        /// </summary>
        internal static string ReserializeJson(string geoJson)
        {
            dynamic obj = JsonConvert.DeserializeObject<dynamic>(geoJson);

            dynamic feature = new ExpandoObject();

            feature.properties = new ExpandoObject();
            feature.geometry = obj.geometry;

            List<object> features = new List<object>();
            features.Add(feature);

            dynamic root = new ExpandoObject();

            root.features = features.ToArray();

            return JsonConvert.SerializeObject(root);
        }

        /// <summary>
        /// Reprojects a feature from Web Mercator (3857) to geographic (4326) coordinates. Any
        /// exception from the converter is swallowed and null is returned, so callers must
        /// null-check the result.
        /// </summary>
        internal static Feature ConvertFeatureToGeographic(Feature mapPolygonWebMercatorProjection)
        {
            ProjectionConverter projectionConverter = new(3857, 4326);

            try
            {
                projectionConverter.Open();
                Feature feature = projectionConverter.ConvertToExternalProjection(mapPolygonWebMercatorProjection);
                projectionConverter.Close();

                return feature;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reverse of ConvertFeatureToGeographic: 4326 to 3857. It also returns null on any
        /// conversion exception.
        /// </summary>
        internal static Feature ConvertFeatureToWebMercator(Feature mapPolygonEpsg4326Projection)
        {
            ProjectionConverter projectionConverter = new(4326, 3857);

            try
            {
                projectionConverter.Open();
                Feature feature = projectionConverter.ConvertToExternalProjection(mapPolygonEpsg4326Projection);
                projectionConverter.Close();

                return feature;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Projects a geographic point to Web Mercator. The converter returns a BaseShape, so the
        /// point is recovered as that shape's centre. The method returns null if conversion throws.
        /// </summary>
        internal static PointShape ConvertPointToWebMercator(PointShape pointShape)
        {
            ProjectionConverter projectionConverter = new(4326, 3857);

            try
            {
                projectionConverter.Open();
                BaseShape baseShape = projectionConverter.ConvertToExternalProjection(pointShape);
                projectionConverter.Close();

                return baseShape.GetCenterPoint();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Projects a Web Mercator point back to geographic coordinates. It takes the point from
        /// the converted shape's centre and returns null on failure.
        /// </summary>
        internal static PointShape ConvertPointToGeographic(PointShape pointShape)
        {
            ProjectionConverter projectionConverter = new(3857, 4326);

            try
            {
                projectionConverter.Open();
                BaseShape baseShape = projectionConverter.ConvertToExternalProjection(pointShape);
                projectionConverter.Close();

                return baseShape.GetCenterPoint();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Checks that territory.MapPolygon is well-known text for a single polygon whose outer and
        /// inner rings are all closed, and that it survives reprojection. A null territory or blank
        /// polygon counts as valid, because there is nothing to check. Every failure, including any
        /// thrown exception, comes back as (false, message) rather than propagating.
        /// </summary>
        internal static (bool valid, string message) ValidateTerritoryBoundary(Territory territory)
        {
            if (territory == null || string.IsNullOrWhiteSpace(territory.MapPolygon))
            {
                return (true, string.Empty);
            }

            try
            {
                // The feature id is the territory ID, so a malformed WKT string throws here and
                // the catch reports its message.
                Feature territoryFeature = new(territory.MapPolygon, territory.ID.ToString());

                if (territoryFeature.GetWellKnownType() != WellKnownType.Polygon)
                {
                    return (false, "The territory map polygon must be a polygon.");
                }

                PolygonShape polygonShape = territoryFeature.GetShape() as PolygonShape;

                if (polygonShape == null)
                {
                    return (false, "The territory map polygon must be a projected polygon.");
                }

                if (IsRingClosed(polygonShape.OuterRing) == false)
                {
                    return (false, "The territory map polygon outline must be a closed polygon.");
                }

                foreach (RingShape innerRing in polygonShape.InnerRings)
                {
                    if (IsRingClosed(innerRing) == false)
                    {
                        return (false, "The territory map polygon sub-polygons must be closed polygons.");
                    }
                }

                string territoryMapPolygonEpsg3857 = territoryFeature.GetWellKnownText();
                Feature territoryMapPolygonGeographic = ConvertFeatureToGeographic(territoryFeature);

                if (territoryMapPolygonGeographic == null)
                {
                    return (false, "The territory map polygon could not be projected to Web Mercator.");
                }

                // The GeoJSON and centre-point results are discarded; these calls only exercise
                // the reprojected shape, so any exception they raise lands in the catch and marks
                // the boundary invalid.
                territoryMapPolygonGeographic.GetGeoJson();
                territoryMapPolygonGeographic.GetShape().GetCenterPoint();

                return (true, string.Empty);
            }
            catch (Exception ex)
            {
                return (false, ex.Message);
            }
        }

        /// <summary>
        /// A closed ring needs at least four vertices (three corners plus a repeat of the first).
        /// Its first and last vertices must match within 1e-7 on both axes. A null ring is never
        /// closed.
        /// </summary>
        private static bool IsRingClosed(RingShape ringShape)
        {
            if (ringShape == null || ringShape.Vertices.Count < 4)
            {
                return false;
            }

            Vertex firstVertex = ringShape.Vertices.First();
            Vertex lastVertex = ringShape.Vertices.Last();

            return Math.Abs(firstVertex.X - lastVertex.X) <= 0.0000001
                && Math.Abs(firstVertex.Y - lastVertex.Y) <= 0.0000001;
        }

        /// <summary>
        /// Wraps a bare GeoJSON Polygon coordinates array (for example [[[lon,lat],...]]) into a
        /// one-feature FeatureCollection and parses it. On success it sets the territory's GeoJson
        /// (geographic), MapPolygon (Web Mercator WKT) and centre, which is taken from the
        /// geographic shape so Y is latitude and X is longitude. It returns a status line, or an
        /// empty string when the input is blank.
        /// </summary>
        internal static string ImportTerritoryFromGeoJson(Territory territory, string jsonCoordinatesString)
        {
            string result = string.Empty;

            if (string.IsNullOrWhiteSpace(jsonCoordinatesString) == false)
            {
                string geoJsonOuterStart = "{\"type\":\"FeatureCollection\",\"features\": [{ \"type\":\"Feature\",\"geometry\":{\"type\": \"Polygon\",\"coordinates\":";
                string geoJsonInnerEnd = "}}]}";

                try
                {
                    string geoJson = geoJsonOuterStart + jsonCoordinatesString + geoJsonInnerEnd;

                    Feature feature = Feature.CreateFeatureFromGeoJson(geoJson);

                    if (feature != null)
                    {
                        // GeoJson is assigned before reprojection. If ConvertFeatureToWebMercator
                        // then returns null, the next dereference throws and the catch reports
                        // failure, but GeoJson keeps its new value.
                        territory.GeoJson = ReserializeJson(feature.GetGeoJson());
                        feature.Id = territory.ID.ToString();
                        Feature webMercatorFeature = ConvertFeatureToWebMercator(feature);
                        territory.MapPolygon = webMercatorFeature.GetWellKnownText();
                        territory.CenterLatitude = feature.GetShape().GetCenterPoint().Y;
                        territory.CenterLongitude = feature.GetShape().GetCenterPoint().X;

                        result = "Hand drawn map polygon map properties from GeoJson Succeeded." + Environment.NewLine;
                    }
                    else
                    {
                        result = "Hand drawn map polygon map properties from GeoJson Failed." + Environment.NewLine + jsonCoordinatesString + Environment.NewLine + Environment.NewLine;
                    }
                }
                catch (Exception)
                {
                    result = "Hand drawn map polygon map properties from GeoJson Failed." + Environment.NewLine + jsonCoordinatesString + Environment.NewLine + Environment.NewLine;
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the first ring of the first polygon from a FeatureCollection, a single Feature or
        /// a bare geometry object. It returns (latitude, longitude) tuples, swapping GeoJSON's
        /// [longitude, latitude] order. Consecutive duplicate vertices and the closing vertex are
        /// dropped. For example, [[1,2],[3,4],[3,4],[1,2]] yields (2,1),(4,3). Blank input, a
        /// missing ring or any parse error gives an empty list.
        /// </summary>
        public static List<Tuple<double, double>> GetGeoJsonSingleRingCoordinates(string geoJson)
        {
            List<Tuple<double, double>> coordinates = new();

            if (string.IsNullOrWhiteSpace(geoJson))
            {
                return coordinates;
            }

            try
            {
                JObject geoJsonObject = JObject.Parse(geoJson);
                JArray features = geoJsonObject["features"] as JArray;
                // If there is a non-empty features array, the first feature's geometry is used.
                // Otherwise the root is treated as a Feature, and when it has no geometry either,
                // the root's own coordinates are tried.
                JToken geometry = features != null && features.Count > 0 ? features[0]["geometry"] : geoJsonObject["geometry"];
                JArray geometryCoordinates = geometry != null ? geometry["coordinates"] as JArray : geoJsonObject["coordinates"] as JArray;
                JArray outerRing = geometryCoordinates != null && geometryCoordinates.Count > 0 ? geometryCoordinates[0] as JArray : null;

                if (outerRing == null)
                {
                    return coordinates;
                }

                foreach (JToken outerRingCoordinatesItem in outerRing)
                {
                    JArray vertexCoordinates = outerRingCoordinatesItem as JArray;

                    // Positions with fewer than two numbers are skipped rather than failing the
                    // whole ring.
                    if (vertexCoordinates == null || vertexCoordinates.Count < 2)
                    {
                        continue;
                    }

                    double longitude = vertexCoordinates[0].Value<double>();
                    double latitude = vertexCoordinates[1].Value<double>();

                    if (coordinates.Count == 0 || AreCoordinatesEqual(coordinates[coordinates.Count - 1], latitude, longitude) == false)
                    {
                        coordinates.Add(Tuple.Create(latitude, longitude));
                    }
                }

                // The closing vertex repeats the first, and the containment test already wraps
                // from the last vertex to the first, so the repeat is removed.
                if (coordinates.Count > 1
                    && AreCoordinatesEqual(coordinates[0], coordinates[coordinates.Count - 1].Item1, coordinates[coordinates.Count - 1].Item2))
                {
                    coordinates.RemoveAt(coordinates.Count - 1);
                }
            }
            catch
            {
                coordinates.Clear();
            }

            return coordinates;
        }

        /// <summary>
        /// Even-odd ray-casting test on (latitude, longitude) tuples from
        /// GetGeoJsonSingleRingCoordinates. Points lying on an edge within 1e-7 count as inside.
        /// Fewer than three vertices never contain anything. Example: for the square
        /// (0,0),(0,10),(10,10),(10,0) and the point (5,5), only the two edges spanning latitude 5
        /// are crossed to the east. The flag flips twice from its start, so the point is inside.
        /// </summary>
        public static bool GeoJsonCoordinatesContainCoordinate(List<Tuple<double, double>> coordinates, double latitude, double longitude)
        {
            if (coordinates == null || coordinates.Count < 3)
            {
                return false;
            }

            bool containsCoordinate = false;

            // j trails i by one and starts at the last vertex, so the first pass tests the closing
            // edge from the last vertex back to the first.
            for (int i = 0, j = coordinates.Count - 1; i < coordinates.Count; j = i++)
            {
                double currentLatitude = coordinates[i].Item1;
                double currentLongitude = coordinates[i].Item2;
                double previousLatitude = coordinates[j].Item1;
                double previousLongitude = coordinates[j].Item2;
                double segmentLatitudeDelta = currentLatitude - previousLatitude;
                double segmentLongitudeDelta = currentLongitude - previousLongitude;

                // Zero-length edges are skipped; they would make the collinearity test below true
                // for every point.
                if (Math.Abs(segmentLatitudeDelta) <= 0.0000001 && Math.Abs(segmentLongitudeDelta) <= 0.0000001)
                {
                    continue;
                }

                double crossProduct = (latitude - previousLatitude) * segmentLongitudeDelta - (longitude - previousLongitude) * segmentLatitudeDelta;

                // A near-zero cross product means the point is collinear with the edge. The dot
                // product then has to fall between 0 and the squared edge length, which puts the
                // point between the edge's two ends.
                if (Math.Abs(crossProduct) <= 0.0000001)
                {
                    double dotProduct = (longitude - previousLongitude) * segmentLongitudeDelta + (latitude - previousLatitude) * segmentLatitudeDelta;
                    double squaredSegmentLength = segmentLongitudeDelta * segmentLongitudeDelta + segmentLatitudeDelta * segmentLatitudeDelta;

                    if (dotProduct >= -0.0000001 && dotProduct <= squaredSegmentLength + 0.0000001)
                    {
                        return true;
                    }
                }

                bool crossesLatitude = (currentLatitude > latitude) != (previousLatitude > latitude);
                // This is the longitude at which the edge meets the point's latitude. The division
                // is only relied on when crossesLatitude is true, which requires the two latitudes
                // to differ.
                bool crossesLongitude = longitude < (previousLongitude - currentLongitude) * (latitude - currentLatitude) / (previousLatitude - currentLatitude) + currentLongitude;

                if (crossesLatitude && crossesLongitude)
                {
                    containsCoordinate = !containsCoordinate;
                }
            }

            return containsCoordinate;
        }

        /// <summary>
        /// Compares a (latitude, longitude) tuple with a pair of values within 1e-7 on each axis.
        /// </summary>
        private static bool AreCoordinatesEqual(Tuple<double, double> coordinatePair, double latitude, double longitude)
        {
            return Math.Abs(coordinatePair.Item1 - latitude) <= 0.0000001 && Math.Abs(coordinatePair.Item2 - longitude) <= 0.0000001;
        }

        /// <summary>
        /// Values above 90 are shifted by 180 (e.g. 120 becomes 300). Values of 90 or less are
        /// returned unchanged.
        /// </summary>
        internal static int AdjustAngleOver90(int position)
        {
            if (position > 90)
            {
                position += 180;
            }

            return position;
        }

        /// <summary>
        /// The three custom statuses use the congregation's configured button texts. Every other
        /// status gets its label from UiLabelResolver in the congregation's UI language.
        /// </summary>
        internal static string GetCustomMapButtonText(CongregationDataViewModel databaseMainWindowData, AddressVisitStatuses option)
        {
            if (option == AddressVisitStatuses.Custom1)
            {
                return databaseMainWindowData.CongregationTerritory.AppTerritoryMapCustom1ButtonText;
            }
            else if (option == AddressVisitStatuses.Custom2)
            {
                return databaseMainWindowData.CongregationTerritory.AppTerritoryMapCustom2ButtonText;
            }
            else if (option == AddressVisitStatuses.Custom3)
            {
                return databaseMainWindowData.CongregationTerritory.AppTerritoryMapCustom3ButtonText;
            }
            else
            {
                return UiLabelResolver.GetDoorStatusLabel(databaseMainWindowData.CongregationLanguageUI, option);
            }
        }

        #endregion

        #region Attachments Functions

        /// <summary>
        /// Any ExportFormat not listed, including a Word format, falls back to ".docx".
        /// </summary>
        public static string GetAttachmentExtension(ExportFormat fileFormat)
        {
            return fileFormat switch
            {
                ExportFormat.PDF => ".pdf",
                ExportFormat.JPEG => ".jpg",
                ExportFormat.Html => ".html",
                ExportFormat.Image => ".png",
                ExportFormat.XPS => ".xps",
                ExportFormat.RTF => ".rtf",
                ExportFormat.ODT => ".odt",
                _ => ".docx"
            };
        }

        /// <summary>
        /// Maps by enum member name. A ReportFileFormats name with no ExportFormat member of the
        /// same name makes Enum.Parse throw.
        /// </summary>
        public static string GetAttachmentExtension(ReportFileFormats fileFormat) => GetAttachmentExtension(Enum.Parse<ExportFormat>(fileFormat.ToString()));
        #endregion

        #region String Functions

        /// <summary>
        /// Removes every non-greedy &lt;...&gt; run, e.g. "a&lt;b&gt;c&lt;/b&gt;" becomes "ac".
        /// Because '.' does not match a newline, a tag that spans lines is left in place.
        /// </summary>
        internal static string RemovePatternMatches(string input)
        {
            return Regex.Replace(input, "<.*?>", string.Empty);
        }

        /// <summary>
        /// Turns *text* into &lt;b&gt;text&lt;/b&gt; and _text_ into &lt;i&gt;text&lt;/i&gt;,
        /// HTML-encoding everything else. Markers do not nest, because the inner text is encoded
        /// as-is. An unmatched marker, or one directly followed by the same marker, is emitted
        /// literally. For example, "**x*" gives "*&lt;b&gt;x&lt;/b&gt;".
        /// </summary>
        internal static string ConvertEmphasisToHtml(string text)
        {
            if (string.IsNullOrEmpty(text)) return string.Empty;

            StringBuilder sb = new StringBuilder(text.Length);

            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];

                switch (ch)
                {
                    case '*':
                    case '_':
                        int endPos = text.IndexOf(ch, i + 1);

                        // A result of -1 (no closing marker) or i+1 (an empty pair) both fall
                        // here.
                        if (endPos <= i + 1)
                        {
                            sb.Append(WebUtility.HtmlEncode(ch.ToString()));
                            break;
                        }

                        string tagName = ch == '*' ? "b" : "i";
                        string segment = text.Substring(i + 1, endPos - i - 1);

                        sb.Append('<').Append(tagName).Append('>');
                        sb.Append(WebUtility.HtmlEncode(segment));
                        sb.Append("</").Append(tagName).Append('>');

                        // Jumping to the closing marker makes the loop's i++ resume just after it.
                        i = endPos;
                        break;

                    default:
                        sb.Append(WebUtility.HtmlEncode(ch.ToString()));
                        break;
                }
            }

            // Line endings are then normalized: CRLF pairs are protected as a placeholder, lone
            // CRs become LF, and the placeholder is restored to CRLF.
            return sb.ToString()
                .Replace("\r\n", "<br />")
                .Replace('\r', '\n')
                .Replace("<br />", "\r\n");
        }

        #endregion

        #region Other Functions

        /// <summary>
        /// Shows a warning dialog for the exception, marshalled to the UI thread through the WPF
        /// dispatcher so it can be called from worker threads. PathTooLongException derives from
        /// IOException, so it has to be tested first or it would get the generic disk-error
        /// message.
        /// </summary>
        internal static void ReportException(Exception ex, ProgramUI programUI)
        {
            if (ex is PathTooLongException)
            {
                // The example drive is the first three characters of the startup path, i.e. its
                // drive root.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => programUI.MessageBox_Show($"The required destination on the computer is too long. Choose a different destination folder with a shorter folder path, but avoid choosing a root drive like \"{System.Windows.Forms.Application.StartupPath.Substring(0, 3)}\".", Properties.Settings.Default.MessageHeader, MessageBoxButton.OK, MessageBoxImage.Warning)));
            }
            else if (ex is IOException)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => programUI.MessageBox_Show("The data could not be read due to a disk input/output error. Retry 3 times. Reboot is also recommended.", Properties.Settings.Default.MessageHeader, MessageBoxButton.OK, MessageBoxImage.Warning)));
            }
            else if (ex is UnauthorizedAccessException)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => programUI.MessageBox_Show("Access to the computer's file system was denied.  Run the program as administrator and do not use a protected destination folder path on the computer.", Properties.Settings.Default.MessageHeader, MessageBoxButton.OK, MessageBoxImage.Warning)));
            }
            else if (ex.ToString().Contains("Access to the path"))
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => programUI.MessageBox_Show("Access to the computer's file system was denied.  Run the program as administrator and do not use a protected destination folder path on the computer.", Properties.Settings.Default.MessageHeader, MessageBoxButton.OK, MessageBoxImage.Warning)));
            }
            else
            {
                int showLineNumber;

                // Passing true collects file information. The last frame is the outermost one in
                // the trace, and its file line is reported, which is 0 when no symbol data is
                // available.
                StackTrace st = new(ex, true);
                showLineNumber = st.GetFrame(st.FrameCount - 1).GetFileLineNumber();

                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => programUI.MessageBox_Show($"{DateTime.UtcNow} (UTC) Program Error:{Environment.NewLine}{ex.Message}{Environment.NewLine}Please message the error to the developer @{ProgramConstants.SEND_CRASH_REPORT_URL} or support@mail.example{Environment.NewLine}{Environment.NewLine}EXCEPTION LINE#: {showLineNumber}", Properties.Settings.Default.MessageHeader + " - Program", MessageBoxButton.OK, MessageBoxImage.Warning)));
            }
        }

        /// <summary>
        /// Removes each character that Path.GetInvalidFileNameChars reports, one character per
        /// Replace pass.
        /// </summary>
        public static string CleanFileName(string fileNameString)
        {
            return Path.GetInvalidFileNameChars().Aggregate(fileNameString, (current, c) => current.Replace(c.ToString(), string.Empty));
        }

        /// <summary>
        /// Extension that replaces every case-sensitive, whole-word occurrence of tag in the Spire
        /// document with the normalized replacement text. A null document or blank tag makes it a
        /// no-op; the replacement count is discarded.
        /// </summary>
        public static void ReplaceDocumentText(this Document templateDocument, string tag, string replacementText)
        {
            if (templateDocument is null)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(tag))
            {
                return;
            }

            replacementText = NormalizeTextForDocument(replacementText);
            _ = templateDocument.Replace(tag, replacementText, true, true);
        }

        /// <summary>
        /// Renders every page of the document and stacks the pages in one PNG, so a report of
        /// several pages saved as an image keeps them all.
        /// </summary>
        public static void SaveAllPagesAsPng(Document document, string outputFile)
        {
            // Output width is the widest page and height is the sum of page heights. Pages are
            // drawn left-aligned, each below the previous one; for example, two 800×1000 pages
            // give an 800×2000 image.
            var pages = document.SaveToImages();
            using var image = new System.Drawing.Bitmap(pages.Max(x => x.Width), pages.Sum(x => x.Height));
            using (var graphics = System.Drawing.Graphics.FromImage(image))
            {
                var top = 0;
                foreach (var page in pages)
                {
                    graphics.DrawImage(page, 0, top, page.Width, page.Height);
                    top += page.Height;
                }
            }
            image.Save(outputFile, System.Drawing.Imaging.ImageFormat.Png);
        }

        /// <summary>
        /// Normalizes line endings (CRLF and lone CR end up as Environment.NewLine and LF), keeps
        /// tab, LF, CR and vertical tab (char 11), and drops every other control character.
        /// Trailing spaces and tabs are trimmed from each line and from the end. Empty or null
        /// input returns an empty string.
        /// </summary>
        private static string NormalizeTextForDocument(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            text = text.Replace("\r\n", "<br />").Replace('\r', '\n').Replace("<br />", Environment.NewLine);

            StringBuilder safeText = new StringBuilder(text.Length);

            foreach (char ch in text)
            {
                if (ch == '\t' || ch == '\n' || ch == '\r' || ch == (char)11)
                {
                    safeText.Append(ch);
                    continue;
                }

                if (char.IsControl(ch))
                {
                    continue;
                }

                safeText.Append(ch);
            }

            string normalizedText = safeText.ToString();
            normalizedText = string.Join(Environment.NewLine, normalizedText.Split(new string[] { Environment.NewLine }, StringSplitOptions.None).Select(x => x.TrimEnd(' ', '\t')));

            return normalizedText.TrimEnd(' ', '\t');
        }

        /// <summary>
        /// Applies the same cleanup as NormalizeTextForDocument, without the final trim, then
        /// treats each vertical tab as a manual line break. For example, "A\vB" appends "A", a line
        /// break, then "B". It returns the last TextRange appended, or null when the paragraph is
        /// null, the text is empty, or every segment is empty.
        /// </summary>
        internal static TextRange AppendTextToParagraph(Paragraph paragraph, string text)
        {
            if (paragraph is null || string.IsNullOrEmpty(text))
            {
                return null;
            }

            text = text.Replace("\r\n", "<br />").Replace('\r', '\n').Replace("<br />", Environment.NewLine);

            StringBuilder safeText = new StringBuilder(text.Length);

            foreach (char ch in text)
            {
                if (ch == '\t' || ch == '\n' || ch == '\r' || ch == (char)11)
                {
                    safeText.Append(ch);
                    continue;
                }

                if (char.IsControl(ch))
                {
                    continue;
                }

                safeText.Append(ch);
            }

            string normalizedText = safeText.ToString();
            normalizedText = string.Join(Environment.NewLine, normalizedText.Split(new string[] { Environment.NewLine }, StringSplitOptions.None).Select(x => x.TrimEnd(' ', '\t')));
            TextRange textRange = null;
            string[] verticalTabDelimitedLines = normalizedText.Split(new char[] { (char)11 }, StringSplitOptions.None);

            for (int i = 0; i < verticalTabDelimitedLines.Length; i++)
            {
                // A break goes between segments even when a segment is empty, so consecutive
                // vertical tabs give consecutive line breaks.
                if (i > 0)
                {
                    paragraph.AppendBreak(BreakType.LineBreak);
                }

                if (string.IsNullOrEmpty(verticalTabDelimitedLines[i]) == false)
                {
                    textRange = paragraph.AppendText(verticalTabDelimitedLines[i]);
                }
            }

            return textRange;
        }

        /// <summary>
        /// Deletes every «...» placeholder still left in the document after tag replacement. Unlike
        /// ReplaceDocumentText, a null document throws rather than being ignored.
        /// </summary>
        public static void RemoveUnreplacedTags(Document templateDocument)
        {
            if (templateDocument is null)
            {
                throw new ArgumentNullException(nameof(templateDocument));
            }

            Regex regex = new Regex("«[^»]*»", RegexOptions.Compiled);

            _ = templateDocument.Replace(regex, string.Empty);
        }

        /// <summary>
        /// Requires a non-blank address that EmailAddressAttribute accepts and that contains no
        /// consecutive dots.
        /// </summary>
        internal static bool IsValidEmailAddress(string emailAddress)
        {
            return string.IsNullOrWhiteSpace(emailAddress) == false && new EmailAddressAttribute().IsValid(emailAddress) && emailAddress.Contains("..") == false;
        }

        #endregion
    }
}
