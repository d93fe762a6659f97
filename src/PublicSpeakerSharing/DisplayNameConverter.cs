using System;
using System.Globalization;
using System.Windows.Data;

namespace PublicSpeakerSharing
{
/// <summary>
    /// A converter class used to determine a display name.
    /// </summary>
    /// <seealso cref="IMultiValueConverter" />
    public sealed class DisplayNameConverter : IMultiValueConverter
    {
        /// <summary>
        /// Method is used to convert an ID and a Hash to a display name.
        /// </summary>
        /// <param name="values">The values are all the required info to get the name.</param>
        /// <returns>A <see cref="string"/> containing the name.</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The second value replaces the first when the first equals the view model's own
            // congregation hash, so the user's own entry resolves through a different key.
            if (values[0] is string id && values[1] is string Hash && values[2] is PublicSpeakerSharingViewModel2 ui)
                return ui.GetCongregationName(id == ui.CongregationIDHash ? Hash : id, null);

            // The same three-value shape is matched again for the other view model type; values
            // must hold at least three items or indexing throws.
            if (values[0] is string IDMy && values[1] is string HashMy && values[2] is CongregationDataViewModel main)
            {
                //Make sure inputed data matches whether display self or someone else
                if (IDMy != main.Congregation.ID)
                    return main.GetCongregationNameForAssignment(IDMy, null);
                else
                    return main.GetCongregationNameForAssignment(HashMy, null);
            }

            // An empty string is returned when the values do not match either shape, for example
            // while a binding is still unresolved.
            return string.Empty;
        }

        /// <summary>
        /// This method is called when converting a value back. Converting back is not supported.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
