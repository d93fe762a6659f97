/*
 * Three Newtonsoft.Json converters turn DateTime values into fixed invariant-culture text and
 * back, and always mark what they read as DateTimeKind.Unspecified. Reading checks cases in order:
 * a null token, a token the reader has already turned into a date, exact text in the converter's
 * layout, and then a looser fallback. The non-nullable converter cannot return absence, so it logs
 * through LogWriter and returns default. The two nullable converters return null and log nothing.
 */
using Newtonsoft.Json;
using NWS_Desktop.DataConnection;
using System;
using System.Globalization;

public sealed class DateAndTimeJsonConverter : JsonConverter<DateTime>
{
    /// <summary>
    /// The layout is 24-hour with no fractional seconds or offset, so writing drops milliseconds
    /// and time-zone information.
    /// </summary>
    private const string Format = "yyyy-MM-dd HH:mm:ss";

    public override void WriteJson(JsonWriter writer, DateTime value, JsonSerializer serializer)
    {
        // Always write local wall time
        DateTime local = DateTime.SpecifyKind(value, DateTimeKind.Unspecified);

        string formatted = local.ToString(Format, CultureInfo.InvariantCulture);

        writer.WriteValue(formatted);
    }

    public override DateTime ReadJson(
        JsonReader reader,
        Type objectType,
        DateTime existingValue,
        bool hasExistingValue,
        JsonSerializer serializer)
    {
        // NULL
        if (reader.TokenType == JsonToken.Null)
        {
            LogFailure(reader, objectType, null);
            // default(DateTime) is DateTime.MinValue, which is what a JSON null becomes for a
            // non-nullable property.
            return default;
        }

        // Newtonsoft auto-convert
        if (reader.TokenType == JsonToken.Date)
        {
            // Rebuilding from the components drops everything below a second, so 14:30:05.250
            // comes back as 14:30:05.
            DateTime raw = (DateTime)reader.Value;

            // Force local wall-time
            return DateTime.SpecifyKind(
                new DateTime(
                    raw.Year,
                    raw.Month,
                    raw.Day,
                    raw.Hour,
                    raw.Minute,
                    raw.Second
                ),
                DateTimeKind.Unspecified
            );
        }

        string text = reader.Value?.ToString();

        if (string.IsNullOrWhiteSpace(text))
        {
            LogFailure(reader, objectType, text);
            return default;
        }

        // Trimming is needed because TryParseExact with DateTimeStyles.None rejects leading or
        // trailing whitespace.
        text = text.Trim();

        // EXACT FORMAT
        if (DateTime.TryParseExact(
                text,
                Format,
                CultureInfo.InvariantCulture,
                DateTimeStyles.None,
                out DateTime result))
        {
            return DateTime.SpecifyKind(result, DateTimeKind.Unspecified);
        }

        // Emergency fallback for ISO datetime text
        if (text.Length >= 19 &&
            DateTime.TryParseExact(
                text.Substring(0, 19).Replace('T', ' '),
                Format,
                CultureInfo.InvariantCulture,
                DateTimeStyles.None,
                out DateTime iso))
        {
            // The 19-character prefix covers date, 'T' and time, and swapping 'T' for a space lets
            // Format match. Any fraction, 'Z' or offset after it is discarded without conversion,
            // so text ending in T08:15:00.123+02:00 reads as 08:15:00.
            return DateTime.SpecifyKind(iso, DateTimeKind.Unspecified);
        }

        LogFailure(reader, objectType, text);

        // Non-string tokens such as integers also end here, because their ToString text never
        // matches the layout.
        return default;
    }

    // SHARED LOGGING
    private void LogFailure(
        JsonReader reader,
        Type objectType,
        string rawValue)
    {
        // Path names the JSON property that failed. A null rawValue prints as empty quotes, the
        // same as an empty string.
        LogWriter.WriteErrorLog(
            $"DateAndTimeJsonConverter FAILED. " +
            $"Path: {reader.Path}, " +
            $"TargetType: {objectType?.FullName}, " +
            $"TokenType: {reader.TokenType}, " +
            $"RawValue: '{rawValue}'");
    }
}

/// <summary>
/// Same reading and writing rules as DateAndTimeJsonConverter, except that null, blank and
/// unparseable input all give null and nothing is logged.
/// </summary>
public sealed class NullableDateAndTimeJsonConverter : JsonConverter<DateTime?>
{
    private const string Format = "yyyy-MM-dd HH:mm:ss";

    public override void WriteJson(
        JsonWriter writer,
        DateTime? value,
        JsonSerializer serializer)
    {
        // Serialize null
        if (value is null)
        {
            writer.WriteNull();
            return;
        }

        // Always write local wall time
        DateTime local = DateTime.SpecifyKind(
            value.Value,
            DateTimeKind.Unspecified
        );

        string formatted = local.ToString(
            Format,
            CultureInfo.InvariantCulture
        );

        writer.WriteValue(formatted);
    }

    public override DateTime? ReadJson(
        JsonReader reader,
        Type objectType,
        DateTime? existingValue,
        bool hasExistingValue,
        JsonSerializer serializer)
    {
        // Serialized as null
        if (reader.TokenType == JsonToken.Null)
        {
            return null;
        }

        // Newtonsoft auto-converted
        if (reader.TokenType == JsonToken.Date)
        {
            DateTime raw = (DateTime)reader.Value;

            return DateTime.SpecifyKind(
                new DateTime(
                    raw.Year,
                    raw.Month,
                    raw.Day,
                    raw.Hour,
                    raw.Minute,
                    raw.Second
                ),
                DateTimeKind.Unspecified
            );
        }

        string text = reader.Value?.ToString();

        if (string.IsNullOrWhiteSpace(text))
        {
            return null;
        }

        text = text.Trim();

        // Exact match
        if (DateTime.TryParseExact(
                text,
                Format,
                CultureInfo.InvariantCulture,
                DateTimeStyles.None,
                out DateTime result))
        {
            return DateTime.SpecifyKind(
                result,
                DateTimeKind.Unspecified
            );
        }

        // Emergency ISO fallback
        if (text.Length >= 19 &&
            DateTime.TryParseExact(
                text.Substring(0, 19).Replace('T', ' '),
                Format,
                CultureInfo.InvariantCulture,
                DateTimeStyles.None,
                out DateTime iso))
        {
            return DateTime.SpecifyKind(
                iso,
                DateTimeKind.Unspecified
            );
        }

        return null;
    }
}




/// <summary>
/// Date-only: writing omits the time of day entirely, and reading always returns a value whose time
/// is midnight.
/// </summary>
public sealed class NullableDateOnlyJsonConverter : JsonConverter<DateTime?>
{
    private const string Format = "yyyy-MM-dd";

    public override void WriteJson(
        JsonWriter writer,
        DateTime? value,
        JsonSerializer serializer)
    {
        // NULL
        if (value is null)
        {
            writer.WriteNull();
            return;
        }

        // Always write calendar date only
        string formatted = value.Value.ToString(
            Format,
            CultureInfo.InvariantCulture
        );

        writer.WriteValue(formatted);
    }

    public override DateTime? ReadJson(
        JsonReader reader,
        Type objectType,
        DateTime? existingValue,
        bool hasExistingValue,
        JsonSerializer serializer)
    {
        // NULL
        if (reader.TokenType == JsonToken.Null)
        {
            return null;
        }

        // Newtonsoft auto-convert
        if (reader.TokenType == JsonToken.Date)
        {
            // .Date keeps the calendar day and sets the time to 00:00:00.
            DateTime raw = (DateTime)reader.Value;

            // Strip time component
            return raw.Date;
        }

        string text = reader.Value?.ToString();

        if (string.IsNullOrWhiteSpace(text))
        {
            return null;
        }

        // Fast exact-date parsing for yyyy-MM-dd
        if (text.Length >= 10 &&
            text[4] == '-' &&
            text[7] == '-')
        {
            // Dashes at indexes 4 and 7 mark a yyyy-MM-dd prefix, and only the first ten
            // characters are parsed, so a trailing time and offset are ignored. There is no Trim
            // here, so leading whitespace skips this path.
            if (DateTime.TryParseExact(
                    text.Length == 10 ? text : text.Substring(0, 10),
                    Format,
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.None,
                    out DateTime exactDate))
            {
                return exactDate.Date;
            }
        }

        // Emergency fallback for DateTime strings
        if (DateTime.TryParse(
                text,
                CultureInfo.InvariantCulture,
                DateTimeStyles.RoundtripKind,
                out DateTime parsed))
        {
            // This catches other layouts the invariant culture understands. With RoundtripKind,
            // text carrying an explicit offset is converted to local time before .Date is taken,
            // so the day can differ from the text; a trailing 'Z' keeps the UTC clock.
            return parsed.Date;
        }

        // Anything that neither path can parse becomes null, the same result as blank input.
        return null;
    }
}
