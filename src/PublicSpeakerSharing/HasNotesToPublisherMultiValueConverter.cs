/*
 * Multi-binding converter that reports whether an address, or one of its apartments when the
 * address is of type 1, has notes from a publisher.
 */
using NWS_Desktop.Models;
using System;
using System.Linq;
using System.Windows.Data;

namespace PublicSpeakerSharing {
    public sealed class HasNotesToPublisherMultiValueConverter : IMultiValueConverter {
        public object Convert(object[] values, Type targetType,
            object parameter, System.Globalization.CultureInfo culture) {
            // Expects the address at index 0 and the view model at index 1; any other types give
            // false.
            if (values[0] is TerritoryAddress && values[1] is CongregationDataViewModel) {
                TerritoryAddress obj = (TerritoryAddress)values[0];
                CongregationDataViewModel model = (CongregationDataViewModel)values[1];

                if (obj.HasNotesFromPublisher)
                    return true;

                // Only type-1 addresses look at apartments, matched by TerritoryAddressID; an
                // address with ID 7 checks each apartment with TerritoryAddressID 7 and stops at
                // the first with notes.
                if (obj.AddressType == 1) {
                    foreach(TerritoryAddressApartment apt in model.TerritoryAddressApartmentsList.Where(x => x.TerritoryAddressID == obj.ID)) {
                        if (apt.HasNotesFromPublisher) 
                            return true;
                    }
                }
            }

            return false;
        }

        public object[] ConvertBack(object value, Type[] targetType,
            object parameter, System.Globalization.CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
