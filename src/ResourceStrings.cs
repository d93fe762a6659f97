using System.Globalization;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Stands where the hidden resource strings are looked up by number. It decodes nothing: every
    /// number comes back as its own text.
    /// </summary>
    internal static class ResourceStrings
    {
        public static string GetString(int id)
        {
            return id.ToString(CultureInfo.InvariantCulture);
        }
    }
}
