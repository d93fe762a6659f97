/*
 * Multi-value converter that shows the label for a DisplayMode stored as an int. It looks up the
 * label through UiLabelResolver, using the ProgramUI of the CongregationDataViewModel given as the
 * second value.
 */
using NWS_Desktop;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Globalization;
using System.Windows.Data;

namespace PublicSpeakerSharing
{
    public sealed class EnumNameConverter : IMultiValueConverter
    {
        public EnumNameConverter()
        {
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The first value must be a boxed int, not a DisplayMode, and the second must be a
            // CongregationDataViewModel; otherwise the label is an empty string.
            if (values[0] is int && values[1] is CongregationDataViewModel)
            {
                var displayModeValue = (int)values[0];
                CongregationDataViewModel viewModel = (CongregationDataViewModel)values[1];

                // The int is cast straight to DisplayMode, so a number with no named member still
                // reaches the resolver.
                return UiLabelResolver.GetFamilyTypeLabel(viewModel.ProgramUI, (DisplayMode)displayModeValue);
            }

            return string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
