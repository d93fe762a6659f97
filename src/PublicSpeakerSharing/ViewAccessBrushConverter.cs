/*
 * A multi-binding converter that chooses a brush for an access level. It returns light grey for no
 * access, the settings' main brush for any other level, and black when the inputs are not an
 * access type and a view model.
 */
#pragma warning disable CS1591
#pragma warning disable CS0108
#pragma warning disable CS0649

namespace PublicSpeakerSharing
{
    public sealed class ViewAccessBrushConverter : global::System.Windows.Data.IMultiValueConverter
    {

        public ViewAccessBrushConverter()
        {
        }

        public object Convert(object[] values, global::System.Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
        {
            // A boxed value passes this check only when its type is exactly this enum; an int with
            // the same numeric value does not.
            if (values[0] is global::NWS_Desktop.UI_Objects.Enums.ViewAccessTypes && values[1] is global::CongregationDataViewModel)
            {
                global::NWS_Desktop.UI_Objects.Enums.ViewAccessTypes accessType;
                accessType = (global::NWS_Desktop.UI_Objects.Enums.ViewAccessTypes)values[0];
                global::CongregationDataViewModel viewModel;
                viewModel = (global::CongregationDataViewModel)values[1];
                if (accessType == NWS_Desktop.UI_Objects.Enums.ViewAccessTypes.None)
                {
                    // None is the only level that gets grey; every other level, defined or not,
                    // gets the main brush.
                    return global::System.Windows.Media.Brushes.LightGray;
                }
                // Read on each conversion, so a changed setting shows the next time the binding
                // updates; a null Settings throws NullReferenceException here.
                return viewModel.Settings.BRUSH_MAIN;
            }
            // Black covers missing or wrong-typed inputs, for example while the bindings are still
            // unset.
            return global::System.Windows.Media.Brushes.Black;
        }

        public object[] ConvertBack(object value, global::System.Type[] targetTypes, object parameter, global::System.Globalization.CultureInfo culture)
        {
            // One-way only: converting back always throws.
            throw new global::System.NotImplementedException();
        }
    }
}
