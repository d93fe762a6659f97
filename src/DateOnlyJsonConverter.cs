/*
 * Reads and writes nullable dates as date-only JSON strings, using the
 * DateOnlyJsonConverter2.DateFormat pattern under the invariant culture. Any time of day is
 * dropped when reading.
 */
using Newtonsoft.Json;
using System;
using System.Globalization;

public sealed class DateOnlyJsonConverter : JsonConverter<DateTime?>
{
    public override void WriteJson(JsonWriter writer, DateTime? value, JsonSerializer serializer)
    {
        if (!value.HasValue)
        {
            writer.WriteNull();
            return;
        }
        string text = value.Value.ToString(DateOnlyJsonConverter2.DateFormat, CultureInfo.InvariantCulture);
        writer.WriteValue(text);
    }

    public override DateTime? ReadJson(JsonReader reader, Type objectType, DateTime? existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
        {
            return null;
        }
        // The reader may already have turned the token into a DateTime, and only its date part is
        // kept.
        if (reader.TokenType == JsonToken.Date)
        {
            return ((DateTime)reader.Value).Date;
        }

        string text = reader.Value?.ToString();
        if (string.IsNullOrWhiteSpace(text))
        {
            return null;
        }

        // Text with dashes at positions 4 and 7 is parsed from its first 10 characters with the
        // exact pattern, so a trailing time part is ignored. If that parse fails, the general
        // parse below still runs.
        if (text.Length >= 10 && text[4] == '-' && text[7] == '-')
        {
            string datePart = text.Length == 10 ? text : text.Substring(0, 10);
            DateTime exact;
            if (DateTime.TryParseExact(datePart, DateOnlyJsonConverter2.DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out exact))
            {
                return exact.Date;
            }
        }

        DateTime parsed;
        if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out parsed))
        {
            return parsed.Date;
        }
        // Text that neither parse accepts gives null instead of an exception.
        return null;
    }
}
