/*
 * Turns a bound yyyyMMdd date string and a bound CultureInfo into a yyyy-MM-dd display string for
 * a WPF multi-binding; converting back throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;

public sealed class DateStringConverter : IMultiValueConverter
{
   public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
   {
      if (values[0] is string && values[1] is CultureInfo)
      {
         var stringDate = (string)values[0];
         var dateCulture = (CultureInfo)values[1];

         //Date Format
         DateTime date;
         // Parsing uses the converter's culture argument and formatting uses the bound culture.
         // Other input types or an unparseable string give an empty string.
         if (DateTime.TryParseExact(stringDate, "yyyyMMdd", culture, DateTimeStyles.None, out date))
            return date.ToString("yyyy-MM-dd", dateCulture);
      }

      return string.Empty;
   }

   public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
   {
      throw new NotSupportedException();
   }
}
