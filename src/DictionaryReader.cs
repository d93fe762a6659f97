/*
 * Reads typed values out of an object-valued dictionary, falling back to a caller-given default
 * when a key is missing, null or of an unusable type. Each method converts the few shapes it
 * accepts and treats everything else as absent.
 */
using System;
using System.Globalization;
using System.Collections.Generic;

internal static class DictionaryReader
{
    /// <summary>
    /// Accepts bools, strings parsed by bool.TryParse, and int or long values where any nonzero
    /// number counts as true; e.g. 2 gives true, while "yes" gives the default.
    /// </summary>
    public static bool GetBool(IDictionary<string, object> values, string key, bool defaultValue)
    {
        if (!values.TryGetValue(key, out object value) || value == null)
        {
            return defaultValue;
        }
        if (value is bool boolValue)
        {
            return boolValue;
        }
        if (value is string str)
        {
            return bool.TryParse(str, out bool result) ? result : defaultValue;
        }
        if (value is int intValue)
        {
            return intValue != 0;
        }
        if (value is long longValue)
        {
            return longValue != 0;
        }
        return defaultValue;
    }

    public static string GetString(IDictionary<string, object> values, string key, string defaultValue)
    {
        return !values.TryGetValue(key, out object value) || value == null ? defaultValue : value.ToString();
    }

    public static int GetInt(IDictionary<string, object> values, string key, int defaultValue)
    {
        if (!values.TryGetValue(key, out object value) || value == null)
        {
            return defaultValue;
        }
        switch (value)
        {
            case int intValue:
                return intValue;
            case long longValue:
                // Longs outside the int range fall back to the default instead of wrapping.
                return longValue is >= int.MinValue and <= int.MaxValue ? (int)longValue : defaultValue;
            // Doubles qualify only when whole and within the int range: 42.0 gives 42, while 42.5
            // or 3e10 give the default.
            case double num when num >= -2147483648.0 && num <= 2147483647.0 && num == Math.Truncate(num):
                return (int)num;
            case string s:
                return int.TryParse(s, out int parsed) ? parsed : defaultValue;
            default:
                return defaultValue;
        }
    }

    /// <summary>
    /// Takes no default parameter: a missing key, a non-string or blank value, or text not matching
    /// format exactly under the invariant culture yields DateTime.MinValue.
    /// </summary>
    public static DateTime GetDateTime(IDictionary<string, object> values, string key, string format)
    {
        if (!values.TryGetValue(key, out object value))
        {
            return default(DateTime);
        }
        string s = value as string;
        return string.IsNullOrWhiteSpace(s) ? default(DateTime) : DateTime.TryParseExact(s, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime parsed) ? parsed : default(DateTime);
    }
}
