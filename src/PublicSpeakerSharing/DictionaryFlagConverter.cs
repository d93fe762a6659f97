/*
 * Binds a flag to one topic in a help-topic dictionary. Convert is true only when the parameter
 * topic maps to Currently. ConvertBack returns the topic when the flag is set true and
 * Binding.DoNothing otherwise.
 */
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;


namespace PublicSpeakerSharing
{
    public sealed class DictionaryFlagConverter : System.Windows.Data.IValueConverter
    {
        public DictionaryFlagConverter() { }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both casts throw if the value is not this dictionary type or the parameter is not a
            // HelpTopics.
            var values = (Dictionary<HelpTopics, HelpOfferLevel>)value;
            var param = (HelpTopics)parameter;

            if (values.TryGetValue(param, out HelpOfferLevel result))
            {
                return result == HelpOfferLevel.Currently;
            }
            return false;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unchecking writes nothing back, so the source keeps its old value.
            if (!value.Equals(true))
                return System.Windows.Data.Binding.DoNothing;
            return parameter;
        }
    }
}
