using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Data;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Joins a list of integers into one display string, using the separator returned by
    /// StringResolver.
    /// </summary>
    public sealed class IntegerListJoinConverter : IMultiValueConverter
    {
        public IntegerListJoinConverter()
        {
        }

        #region IMultiValueConverter Members
        /// <summary>
        /// Converts the specified integer values into strings and joins them into one string.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only an ObservableCollection<int> is accepted; any other value, including null,
            // yields an empty string.
            if (values[0] is ObservableCollection<int>)
            {
                ObservableCollection<int> numbers = (ObservableCollection<int>)values[0];
                // The selector delegate is created once and kept in a static field, so later calls
                // reuse it. An empty list gives an empty string.
                return string.Join(StringResolver.GetString(-280918485), numbers.Select<int, string>(IntToStringCache.CachedSelector ?? (IntToStringCache.CachedSelector = new Func<int, string>(IntToStringCache.Instance.Format)))
                    .ToArray<string>());
            }

            return string.Empty;
        }

        /// <summary>
        /// Converts the back.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetTypes">The target types.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion

        /// <summary>
        /// Holds a single shared instance and its cached delegate for the int-to-string projection.
        /// </summary>
        [Serializable]
        private sealed class IntToStringCache
        {
            public static Func<int, string> CachedSelector;
            public static readonly IntegerListJoinConverter.IntToStringCache Instance = new IntegerListJoinConverter.IntToStringCache();
            public IntToStringCache()
            {
            }
            internal string Format(int number)
            {
                // Uses the current thread culture, not the converter's culture argument.
                return number.ToString();
            }
        }
    }
}
