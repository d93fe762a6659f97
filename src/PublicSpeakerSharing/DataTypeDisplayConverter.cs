/*
 * Multi-value binding converter that turns a DataTypes value into its display label. It looks up
 * the label through UiLabelResolver, using the ProgramUI of the CongregationDataViewModel passed
 * as the second binding value, and it converts one way only.
 */
using NWS_Desktop;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Globalization;
using System.Windows.Data;

namespace PublicSpeakerSharing
{
    public sealed class DataTypeDisplayConverter : IMultiValueConverter
    {
        public DataTypeDisplayConverter()
        {
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Both values are type-checked because a multi-binding can deliver placeholders such
            // as DependencyProperty.UnsetValue while sources load; in that case an empty string is
            // shown instead of throwing.
            if (values[0] is DataTypes && values[1] is CongregationDataViewModel)
            {
                var dataType = (DataTypes)values[0];
                var viewModel = (CongregationDataViewModel)values[1];

                return UiLabelResolver.GetDataTypeLabel(viewModel.ProgramUI, dataType);
            }

            return string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Write-back is not supported, so bindings using this converter must be one-way.
            throw new NotSupportedException();
        }
    }
}
