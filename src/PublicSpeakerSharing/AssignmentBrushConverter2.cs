/*
 * Chooses a background brush for an assignment in a multi-binding whose first value is the view
 * model and second the assignment. An assignment with a non-zero user ID is checked with
 * IsAssignmentAway: if away, it gets a brush that BrushConverter parses from a string looked up
 * through StringResolver, and otherwise the settings' light brush. An assignment with a user name
 * or a visiting speaker name also gets the light brush. Everything else falls through to
 * LemonChiffon.
 */
namespace PublicSpeakerSharing
{
    public sealed class AssignmentBrushConverter2 : System.Windows.Data.IMultiValueConverter
    {
        public AssignmentBrushConverter2()
        {
        }
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Both checks must pass, and values must hold at least two items.
            if (values[0] is CongregationDataViewModel && values[1] is NWS_Desktop.Models.Assignment)
            {
                CongregationDataViewModel App = (CongregationDataViewModel)values[0];
                NWS_Desktop.Models.Assignment assignment = (NWS_Desktop.Models.Assignment)values[1];
                if (assignment.UserID != 0)
                {
                    // Only the assignment is passed to the away check; its first and third
                    // arguments are null.
                    if (App.IsAssignmentAway(null, assignment, null))
                    {
                        return new System.Windows.Media.BrushConverter().ConvertFrom(StringResolver.GetString(-280759310));
                    }
                    else
                    {
                        return App.Settings.BRUSH_LIGHT;
                    }
                }
                else if (assignment.UserName != string.Empty)
                {
                    return App.Settings.BRUSH_LIGHT;
                }
                else if (assignment.VisitingSpeakerName != string.Empty)
                {
                    return App.Settings.BRUSH_LIGHT;
                }
            }
            // Reached for wrong binding types and for a zero user ID with both names empty; a null
            // name is not string.Empty and takes the light brush.
            return System.Windows.Media.Brushes.LemonChiffon;
        }
        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // The conversion is one-way.
            throw new System.NotSupportedException();
        }
    }
}
