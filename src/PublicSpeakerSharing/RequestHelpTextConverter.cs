using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using NWS_Desktop.UI_Objects.Enums;

namespace PublicSpeakerSharing
{
/// <summary>
    /// A converter turning the requested help topics into a list to display as a string.
    /// </summary>
    public sealed class RequestHelpTextConverter : IMultiValueConverter
    {
        /// <summary>
        /// A method used to determine a list of request help.
        /// </summary>
        /// <param name="values">The list of request help topics to convert.</param>
        /// <returns>A <see cref="string"/> containing the converted list.</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var requests = string.Empty;
            if (values[0] is Dictionary<HelpTopics, HelpOfferLevel> RequestHelp && values[1] is CongregationDataViewModel main)
            {
                // Sorting by the numeric key keeps the topics in enum order, whatever order the
                // dictionary holds them in.
                foreach (var item in RequestHelp.OrderBy(x => (int)x.Key))
                {
                    int asInt = (int)item.Key;
                    // Keys with no matching display text are skipped, so a short RequestHelpTypes
                    // list drops topics instead of throwing.
                    if (asInt < main.ProgramUI.RequestHelpTypes.Count)
                    {
                        // Only Basic and Expert levels are listed; any other level adds nothing.
                        if (item.Value == HelpOfferLevel.Basic)
                        {
                            requests += main.ProgramUI.RequestHelpTypes[asInt] + ", ";
                        }
                        else if (item.Value == HelpOfferLevel.Expert)
                        {
                            requests += main.ProgramUI.RequestHelpTypes[asInt] + " (" + main.ProgramUI.Expert + "), ";
                        }
                    }
                }
            }
            // Strips the trailing ", "; for Basic keys 0 and 2 the result is "A, C" instead of "A,
            // C, ". An empty or unmatched input gives an empty string.
            return requests.TrimEnd(' ').TrimEnd(',');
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
