/*
 * Two-way converter that reports whether a help topic, given as the converter parameter, is set to
 * the Normal offer level in a bound dictionary; on write-back it returns that topic.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

using NWS_Desktop.UI_Objects.Enums;

namespace PublicSpeakerSharing
{
    public sealed class DictionaryLookupConverter : IValueConverter
    {
        public DictionaryLookupConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var levels = (Dictionary<HelpTopics, HelpOfferLevel>)value;
            var topic = (HelpTopics)parameter;

            // A topic missing from the dictionary, or set to any other level, reads as false.
            if (levels.TryGetValue(topic, out HelpOfferLevel level))
            {
                return level == HelpOfferLevel.Normal;
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a true value writes back, producing the topic; false or any other value returns
            // Binding.DoNothing, so the source keeps its current value.
            if (!value.Equals(true))
            {
                return Binding.DoNothing;
            }

            return parameter;
        }
    }
}
