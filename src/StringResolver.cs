using System.Globalization;

/// <summary>
/// Stands where the program's hidden strings are looked up by number. It decodes nothing: every
/// number comes back as its own text.
/// </summary>
internal static class StringResolver
{
    public static string GetString(int id)
    {
        return id.ToString(CultureInfo.InvariantCulture);
    }
}
