/*
 * A multi-binding converter that produces one display line for a territory address from the
 * address and the view model.
 */
#pragma warning disable CS1591
#pragma warning disable CS0108
#pragma warning disable CS0649

namespace PublicSpeakerSharing
{
    public sealed class TerritoryAddressConverter : global::System.Windows.Data.IMultiValueConverter
    {

        public TerritoryAddressConverter()
        {
        }

        public object Convert(object[] values, global::System.Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
        {
            // Needs the address at index 0 and the view model at index 1; anything else gives an
            // empty string.
            if (values[0] is global::NWS_Desktop.Models.TerritoryAddress && values[1] is global::CongregationDataViewModel)
            {
                global::NWS_Desktop.Models.TerritoryAddress address;
                address = (global::NWS_Desktop.Models.TerritoryAddress)values[0];
                global::CongregationDataViewModel viewModel;
                viewModel = (global::CongregationDataViewModel)values[1];
                // An entry with no number or street but with a phone is shown by its phone. For
                // example, blank Number and Street with Phone set give the phone, a resolver
                // separator, then the suburb, even when the suburb is null.
                if (global::System.String.IsNullOrWhiteSpace(address.Number) && global::System.String.IsNullOrWhiteSpace(address.Street) && !global::System.String.IsNullOrWhiteSpace(address.Phone))
                {
                    return address.Phone + StringResolver.GetString(-280913476) + address.Suburb;
                }
                // All other addresses, including a fully blank one, go to the shared address
                // formatter along with the view model.
                return NWS_Desktop.Helpers.HelperMethods.FormatAddress(viewModel, address, string.Empty, true, true, false, false, false, string.Empty);
            }
            return global::System.String.Empty;
        }

        public object[] ConvertBack(object value, global::System.Type[] targetTypes, object parameter, global::System.Globalization.CultureInfo culture)
        {
            // One-way only: converting back always throws.
            throw new global::System.NotImplementedException();
        }
    }
}
