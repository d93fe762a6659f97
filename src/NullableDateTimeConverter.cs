using System;
using Newtonsoft.Json;

// JsonConverter
public sealed class NullableDateTimeConverter : JsonConverter<DateTime?>
{
    /// <summary>
    /// Dates are written as "yyyy-MM-dd" text in the invariant culture, with "THH:mm:ss" added
    /// where there is a time part, so output does not depend on the machine's locale and a time
    /// (a witnessing shift's start and end) reads back.
    /// </summary>
    public override void WriteJson(JsonWriter writer, DateTime? value, JsonSerializer serializer)
    {
        if (value == null) { writer.WriteNull(); return; }
        var dt = DateTime.SpecifyKind(value.Value, DateTimeKind.Unspecified);
        var date = dt.ToString(dt.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        writer.WriteValue(date);
    }

    public override DateTime? ReadJson(JsonReader reader, Type objectType, DateTime? existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        // Handle nulls directly
        if (reader.TokenType == JsonToken.Null)
            return null;

        // When the reader has already turned the token into a DateTime, it is rebuilt from its
        // fields so the Kind becomes Unspecified, and ticks below one second are dropped.
        if (reader.TokenType == JsonToken.Date)
        {
            var dt = (DateTime)reader.Value;
            return DateTime.SpecifyKind(new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second), DateTimeKind.Unspecified);
        }

        var s = reader.Value?.ToString();
        // Empty or blank strings read as null instead of failing, so an optional date can be
        // stored as "".
        if (string.IsNullOrWhiteSpace(s)) return null;
        s = s.Trim();


        if (DateTime.TryParseExact(s, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture,
            System.Globalization.DateTimeStyles.None, out var dOnly))
            return DateTime.SpecifyKind(dOnly, DateTimeKind.Unspecified);

        // ISO datetime, pick date part (no timezone adjustment)
        if (DateTime.TryParseExact(s, "yyyy-MM-ddTHH:mm:ss.FFFFFFFZ", System.Globalization.CultureInfo.InvariantCulture,
            System.Globalization.DateTimeStyles.None, out var iso))
            return DateTime.SpecifyKind(iso.Date, DateTimeKind.Unspecified);


        // Last resort: the first 19 characters are read as "yyyy-MM-dd HH:mm:ss", so
        // "2024-03-05T10:20:30+02:00" gives 10:20:30 on that day with the offset ignored. Unlike
        // the branches above, this keeps the time.
        if (s.Length >= 19)
        {
            var candidate = s.Substring(0, 19).Replace('T', ' ');
            if (DateTime.TryParseExact(candidate, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None, out var indexDt))
                return DateTime.SpecifyKind(indexDt, DateTimeKind.Unspecified);
        }

        // fallback: couldn't parse
        return null;
    }
}
