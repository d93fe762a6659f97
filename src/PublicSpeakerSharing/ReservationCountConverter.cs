/*
 * Multi-binding converter that turns a slot, a shift date and the congregation data into text made
 * of a reservation count, a resolver-supplied separator and the slot's capacity. A nested filter
 * object holds the slot and date, and its method serves as the Count predicate over the
 * congregation's public witnessing reservations.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using NWS_Desktop.Models;

namespace PublicSpeakerSharing
{
    public sealed class ReservationCountConverter : IMultiValueConverter
    {
        public ReservationCountConverter() { }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or wrongly typed values fail these type tests, so the binding shows an empty
            // string instead of a count.
            if (values[0] is WitnessingSlot && values[1] is DateTime && values[2] is CongregationDataViewModel)
            {
                ReservationFilter filter = new ReservationFilter();
                filter.Slot = (WitnessingSlot)values[0];
                filter.ShiftDate = (DateTime)values[1];
                var congregationData = (CongregationDataViewModel)values[2];
                int c = congregationData.PublicWitnessingReservations.Count(filter.IsMatchingReservation);
                // For example, 2 matching reservations in a slot with MaxPersons 4 give "2", then
                // the separator, then "4".
                return c.ToString() + StringResolver.GetString(-280942085) + filter.Slot.MaxPersons.ToString();
            }
            else
            {
                return string.Empty;
            }
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        private sealed class ReservationFilter
        {
            public DateTime ShiftDate;
            public WitnessingSlot Slot;
            public ReservationFilter() { }
            internal bool IsMatchingReservation(PublicWitnessingReservation reservation)
            {
                // Only the date parts are compared, so a reservation at 14:30 matches a shift date
                // at midnight of the same day.
                return reservation.Date.Date == ShiftDate.Date && reservation.ShiftID == Slot.ID;
            }
        }
    }
}
