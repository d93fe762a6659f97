// Stand-in for ThinkGeo.Core (not the vendor's library): colours, brushes, fonts, styles and zoom levels.
using System.Collections.ObjectModel;

namespace ThinkGeo.Core
{
    public struct GeoColor
    {
        public GeoColor(byte red, byte green, byte blue)
            : this(255, red, green, blue)
        {
        }

        public GeoColor(int alpha, int red, int green, int blue)
        {
            AlphaComponent = (byte)alpha;
            RedComponent = (byte)red;
            GreenComponent = (byte)green;
            BlueComponent = (byte)blue;
        }

        internal byte AlphaComponent { get; }

        internal byte RedComponent { get; }

        internal byte GreenComponent { get; }

        internal byte BlueComponent { get; }
    }

    public static class GeoColors
    {
        public static GeoColor Transparent => new GeoColor(0, 255, 255, 255);

        public static GeoColor Black => new GeoColor(0, 0, 0);

        public static GeoColor DarkGray => new GeoColor(169, 169, 169);
    }

    public abstract class GeoBrush
    {
    }

    public class GeoSolidBrush : GeoBrush
    {
        public GeoSolidBrush(GeoColor color)
        {
            Color = color;
        }

        internal GeoColor Color { get; }
    }

    public static class GeoBrushes
    {
        public static GeoSolidBrush Black => new GeoSolidBrush(GeoColors.Black);

        public static GeoSolidBrush DarkGray => new GeoSolidBrush(GeoColors.DarkGray);
    }

    public class GeoPen
    {
        public GeoPen(GeoColor color, float width)
        {
            Color = color;
            Width = width;
        }

        internal GeoColor Color { get; }

        internal float Width { get; }
    }

    public enum DrawingFontStyles
    {
        Regular = 0,
        Bold = 1,
        Italic = 2
    }

    public class GeoFont
    {
        public GeoFont(string fontName, float size)
            : this(fontName, size, DrawingFontStyles.Regular)
        {
        }

        public GeoFont(string fontName, float size, DrawingFontStyles style)
        {
            FontName = fontName;
            Size = size;
            Style = style;
        }

        internal string FontName { get; }

        internal float Size { get; }

        internal DrawingFontStyles Style { get; }
    }

    public enum TextPlacement
    {
        Center,
        Upper,
        Right,
        TopLeft,
        BottomRight
    }

    public enum DrawingLevel
    {
        LabelLevel,
        // The same level under a second name used by older callers.
        LabelsLevel = LabelLevel
    }

    public abstract class GeoStyle
    {
    }

    public class AreaStyle : GeoStyle
    {
        internal GeoPen OutlinePen { get; private set; }

        internal GeoSolidBrush FillBrush { get; private set; }

        public static AreaStyle CreateSimpleAreaStyle(GeoColor fillColor, GeoColor outlineColor, float outlinePenWidth)
        {
            return new AreaStyle { FillBrush = new GeoSolidBrush(fillColor), OutlinePen = new GeoPen(outlineColor, outlinePenWidth) };
        }
    }

    public class PointStyle : GeoStyle
    {
        public PointStyle(GeoImage image)
        {
            Image = image;
        }

        internal GeoImage Image { get; }

        public double ImageScale { get; set; } = 1;
    }

    public class TextStyle : GeoStyle
    {
        public TextStyle()
        {
        }

        public TextStyle(string textColumnName, GeoFont textFont, GeoSolidBrush textSolidBrush)
        {
            TextColumnName = textColumnName;
            Font = textFont;
            TextBrush = textSolidBrush;
        }

        /// <summary>The feature column whose value is the text drawn.</summary>
        public string TextColumnName { get; set; }

        public GeoFont Font { get; set; }

        public GeoBrush TextBrush { get; set; }

        public GeoPen HaloPen { get; set; }

        public double RotationAngle { get; set; }

        public float YOffsetInPixel { get; set; }

        public TextPlacement TextPlacement { get; set; }

        public DrawingLevel DrawingLevel { get; set; }
    }

    public class FilterStyle : GeoStyle
    {
        public Collection<GeoStyle> Styles { get; } = new Collection<GeoStyle>();
    }

    public enum ApplyUntilZoomLevel
    {
        Level13 = 13,
        Level14 = 14,
        Level16 = 16,
        Level17 = 17,
        Level20 = 20
    }

    public class ZoomLevel
    {
        internal ZoomLevel(double scale)
        {
            Scale = scale;
        }

        public double Scale { get; }

        public Collection<GeoStyle> CustomStyles { get; } = new Collection<GeoStyle>();

        public ApplyUntilZoomLevel ApplyUntilZoomLevel { get; set; }
    }

    /// <summary>
    /// Web Mercator zoom levels: level 1 is the whole world (about 1:590,591,790 at 96 dpi)
    /// and each level halves the scale of the one before.
    /// </summary>
    public class ZoomLevelSet
    {
        private const double Level01Scale = 590591789.0;

        public ZoomLevel ZoomLevel01 { get; } = new ZoomLevel(ScaleOf(1));

        public ZoomLevel ZoomLevel14 { get; } = new ZoomLevel(ScaleOf(14));

        public ZoomLevel ZoomLevel15 { get; } = new ZoomLevel(ScaleOf(15));

        public ZoomLevel ZoomLevel16 { get; } = new ZoomLevel(ScaleOf(16));

        public ZoomLevel ZoomLevel17 { get; } = new ZoomLevel(ScaleOf(17));

        public ZoomLevel ZoomLevel18 { get; } = new ZoomLevel(ScaleOf(18));

        private static double ScaleOf(int level) => Level01Scale / System.Math.Pow(2, level - 1);
    }
}
