/*
 * Three one-way IMultiValueConverters turn bound values into display strings. Each one checks that
 * its first two bound values have the expected types and returns an empty string when they do not.
 * The actual work is passed to view-model methods or resolver helpers.
 */
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Data;

namespace PublicSpeakerSharing
{
    public sealed class DateValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // object values: [int, CongregationDataViewModel]
            if (values[0] is int && values[1] is CongregationDataViewModel)
            {
                // Both casts are safe here because the type checks above have just passed.
                var index = (int)values[0];
                var viewModel = (CongregationDataViewModel)values[1];

                // The view model looks up the checkout date for this row index. The bool argument
                // is passed on as given.
                DateTime? date = viewModel.GetCurrentTerritoryCheckoutDate(index, true);
                if (date.HasValue)
                {
                    // The date is formatted with the user's short date format setting, not with
                    // the culture argument.
                    return date.Value.ToString(viewModel.Settings.ShortDateFormat);
                }
            }

            // This covers a wrong value type as well as an index with no date, so the cell is
            // shown blank rather than causing an error.
            return string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Throwing means these converters only support one-way bindings, where data flows from
            // the source to the view.
            throw new NotSupportedException();
        }
    }

    public sealed class CodeNamesConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The result is built up in the code list's order, and a separator string is added
            // after each name that is found.
            var names = string.Empty;

            // object values: [List<string>, List<LanguageInfo>]
            if (values[0] is List<string> && values[1] is List<LanguageInfo>)
            {
                var codes = (List<string>)values[0];
                var languages = (List<LanguageInfo>)values[1];

                foreach (var code in codes)
                {
                    var language = languages.FirstOrDefault(x => x.Code == code);
                    // A code with no matching language is skipped, so the result can be shorter
                    // than the list of codes.
                    if ((object)language != null)
                    {
                        names = names + language.DisplayName + StringResolver.GetString(-280914452);
                    }
                }
            }

            // Trailing spaces are trimmed first, then trailing commas, so a separator made of
            // these characters does not remain after the last name.
            return names.TrimEnd(' ').TrimEnd(',');
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public sealed class PioneerStatusConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // object values: [Person, ProgramUI]
            if (values[0] is Person && values[1] is ProgramUI)
            {
                var person = (Person)values[0];
                var program = (ProgramUI)values[1];

                // A person whose status is FieldMissionary gets an empty string, and every other
                // status is looked up through the resolver.
                if (person.PioneerStatus != PioneerStatusTypes.FieldMissionary)
                {
                    return UiLabelResolver.GetPioneerStatusLabel(program, person.PioneerStatus, true, string.Empty);
                }

                return string.Empty;
            }

            return string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
