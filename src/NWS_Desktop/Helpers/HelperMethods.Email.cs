using System.Text.RegularExpressions;

namespace NWS_Desktop.Helpers
{
    public static partial class HelperMethods
    {
        /// <summary>
        /// True when the text holds no "#Tag#" placeholder. Placeholders are filled per recipient,
        /// so a subject or message holding one cannot go out as one message to everyone.
        /// </summary>
        internal static bool IsFreeOfBlockedTerms(string text)
        {
            return !Regex.IsMatch(text ?? string.Empty, "#[A-Za-z]+#");
        }
    }
}
