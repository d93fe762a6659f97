/*
 * Turns an enum value into display text for a binding. It uses the first custom attribute on the
 * value's field if that attribute is a DescriptionAttribute with non-null text, and otherwise the
 * member name. Null, non-enum and undefined values give an empty string.
 */
#pragma warning disable CS1591
#pragma warning disable CS0108
#pragma warning disable CS0649

namespace PublicSpeakerSharing
{
    public sealed class EnumDescriptionConverter : global::System.Windows.Data.IValueConverter
    {

        public EnumDescriptionConverter()
        {
        }

        private string GetEnumDescription(global::System.Enum enumValue)
        {
            // IsDefined rejects values that have no named member, such as combined flags, so
            // GetField below is only reached for a value that names a field.
            if (enumValue == null || !global::System.Enum.IsDefined(enumValue.GetType(), enumValue))
            {
                return string.Empty;
            }
            global::System.Reflection.FieldInfo fieldInfo;
            fieldInfo = enumValue.GetType().GetField(enumValue.ToString());
            object[] array;
            array = fieldInfo.GetCustomAttributes(false);
            // A field with no attributes shows its member name.
            if (array.Length == 0)
            {
                return enumValue.ToString();
            }
            global::System.ComponentModel.DescriptionAttribute descriptionAttribute;
            // Only the first attribute is checked; if an attribute of another type comes first,
            // the name is shown even when a description exists further on.
            descriptionAttribute = (array[0] as global::System.ComponentModel.DescriptionAttribute);
            string result;
            result = ((descriptionAttribute != null) ? descriptionAttribute.Description : null);
            if (result == null)
            {
                result = enumValue.ToString();
            }
            return result;
        }

        /// <summary>
        /// Non-enum input becomes null through the as cast and so yields an empty string.
        /// </summary>
        object global::System.Windows.Data.IValueConverter.Convert(object value, global::System.Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
        {
            global::System.Enum enumValue;
            enumValue = (value as global::System.Enum);
            return this.GetEnumDescription(enumValue);
        }

        /// <summary>
        /// Every value converts back to an empty string; no enum is recovered.
        /// </summary>
        object global::System.Windows.Data.IValueConverter.ConvertBack(object value, global::System.Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
        {
            return string.Empty;
        }
    }
}
