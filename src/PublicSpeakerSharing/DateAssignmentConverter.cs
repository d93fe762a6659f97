/*
 * Tells a binding whether a date already has an entry in a collection, checking speaker requests
 * first and then request approvals; the answer is a bool, and ConvertBack is not supported.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

using NWS_Desktop.Models;

namespace PublicSpeakerSharing {
    public class DateAssignmentConverter : IMultiValueConverter {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            // values must hold at least two items; a date paired with a request collection is
            // answered here, and dates must match exactly, time of day included.
            if (values[0] is DateTime) {
                var slotDate = (DateTime)values[0];
                var requests = values[1] as ObservableCollection<PublicSpeakerRequest2>;

                if (requests != null) {
                    return requests.Any(a => a.Date == slotDate);
                }
            }

            if (values[0] is DateTime && values[1] is ObservableCollection<PublicSpeakerRequestApproval>) {
                var approvalDate = (DateTime)values[0];
                var approvals = (ObservableCollection<PublicSpeakerRequestApproval>)values[1];

                return approvals.Any(a => a.Date == approvalDate);
            }

            return false;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
