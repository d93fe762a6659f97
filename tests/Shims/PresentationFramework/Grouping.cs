// Test-only shim: a view's grouping by an item's property, through a value converter, as WPF's.
using System.Globalization;

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public class PropertyGroupDescription : ComponentModel.GroupDescription
    {
        public PropertyGroupDescription() { }

        public PropertyGroupDescription(string propertyName) => PropertyName = propertyName;

        public PropertyGroupDescription(string propertyName, IValueConverter converter) : this(propertyName) => Converter = converter;

        public string PropertyName { get; set; }

        public IValueConverter Converter { get; set; }

        /// <summary>The item's property (the item itself when no name is given), through the converter.</summary>
        public override object GroupNameFromItem(object item, int level, CultureInfo culture)
        {
            object value = string.IsNullOrEmpty(PropertyName) ? item : item?.GetType().GetProperty(PropertyName)?.GetValue(item);
            return Converter != null ? Converter.Convert(value, typeof(object), level, culture) : value;
        }
    }
}
