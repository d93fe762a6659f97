/*
 * Chooses the background brush for an assignment in a WPF multi-binding. It returns lemon chiffon
 * when the inputs are not a CongregationDataViewModel and a CLMAssignment, or when no person is
 * assigned. It returns a brush parsed from a resource string when the view model reports the
 * assignment as away, and the settings' light brush otherwise. ConvertBack throws, so only
 * source-to-target binding works.
 */
using NWS_Desktop.Models;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace PublicSpeakerSharing
{
    public sealed class AssignmentBrushConverter : IMultiValueConverter
    {
        /// <summary>
        /// values[0] must be the CongregationDataViewModel and values[1] the assignment. Any other binding
        /// order falls through to the default brush.
        /// </summary>
        public object Convert(object[] values, System.Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] is CongregationDataViewModel && values[1] is CLMAssignment)
            {
                CongregationDataViewModel program = (CongregationDataViewModel)values[0];
                CLMAssignment assignment = (CLMAssignment)values[1];

                // A PersonID of 0 counts as unassigned and gets the same brush as a mismatched
                // binding.
                if (assignment.PersonID != 0)
                {
                    if (program.IsAssignmentAway(assignment, null, null))
                    {
                        var brushConverter = new BrushConverter();
                        // A new BrushConverter parses the resource string into a fresh brush on
                        // every away result.
                        return (Brush)brushConverter.ConvertFrom(ResourceStrings.GetString(-280759310));
                    }

                    return program.Settings.BRUSH_LIGHT;
                }
                else
                {
                    return Brushes.LemonChiffon;
                }
            }

            return Brushes.LemonChiffon;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
