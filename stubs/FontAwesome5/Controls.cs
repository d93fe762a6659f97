// Stand-in for the FontAwesome5 library: icon elements. No icon art ships with the stand-in, so each
// icon shows as a blank placeholder of the size it is given.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.fontawesome.com/icons/", "FontAwesome5")]

namespace FontAwesome5
{
    /// <summary>Font icon: a text block that carries the chosen icon.</summary>
    public class FontAwesome : TextBlock
    {
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register(nameof(Icon), typeof(EFontAwesomeIcon), typeof(FontAwesome), new PropertyMetadata(EFontAwesomeIcon.None));

        public EFontAwesomeIcon Icon
        {
            get => (EFontAwesomeIcon)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }
    }

    /// <summary>Vector icon: an image that carries the chosen icon.</summary>
    public class SvgAwesome : Image
    {
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register(nameof(Icon), typeof(EFontAwesomeIcon), typeof(SvgAwesome), new PropertyMetadata(EFontAwesomeIcon.None));

        public EFontAwesomeIcon Icon
        {
            get => (EFontAwesomeIcon)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }
    }
}
