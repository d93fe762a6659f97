/*
 * Converts DateTime values to and from JSON strings for Newtonsoft.Json, writing them in
 * CongregationDataContracts.DateFormat with invariant culture. Reading accepts native date tokens,
 * the date format, the date-time format, or a 19-character prefix retried with the date format. A
 * value that fits none of these is logged through HandleInvalidToken and read as default instead
 * of throwing.
 */
using Newtonsoft.Json;
using Syncfusion.UI.Xaml.Scheduler;
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using static NWS_Desktop.Helpers.DiagnosticLogHelper;
using static NWS_Desktop.Helpers.HelperMethods;

public sealed class DateTimeJsonConverter : JsonConverter<DateTime>
{
    public override void WriteJson(JsonWriter writer, DateTime value, JsonSerializer serializer)
    {
        // The clock value is formatted exactly as held, with no conversion between local time and
        // UTC.
        var dateOnly = DateTime.SpecifyKind(value, DateTimeKind.Unspecified);
        var str = dateOnly.ToString(CongregationDataContracts.DateFormat, CultureInfo.InvariantCulture);
        writer.WriteValue(str);
    }

    public override DateTime ReadJson(JsonReader reader, Type objectType, DateTime existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
        {
            HandleInvalidToken(reader, objectType, null);
            return default;
        }

        // Date tokens arrive when the reader parses dates itself. Rebuilding the value from its
        // parts drops fractions of a second and the Kind but keeps the time of day.
        if (reader.TokenType == JsonToken.Date)
        {
            var dt = (DateTime)reader.Value!;
            return DateTime.SpecifyKind(new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second), DateTimeKind.Unspecified);
        }

        var raw = reader.Value?.ToString();

        if (string.IsNullOrWhiteSpace(raw))
        {
            HandleInvalidToken(reader, objectType, raw);
            return default;
        }

        raw = raw.Trim();

        if (DateTime.TryParseExact(raw, CongregationDataContracts.DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dateOnly))
        {
            return DateTime.SpecifyKind(dateOnly, DateTimeKind.Unspecified);
        }

        // A value in the date-time format keeps only its date part, so its time becomes midnight.
        if (DateTime.TryParseExact(raw, CongregationDataContracts.DateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dateTime))
        {
            return DateTime.SpecifyKind(dateTime.Date, DateTimeKind.Unspecified);
        }

        // For longer stamps, the first 19 characters are kept and a T separator becomes a space,
        // which cuts off any trailing fraction or zone suffix before the retry with the date
        // format.
        if (raw.Length >= 19)
        {
            var sub = raw.Substring(0, 19).Replace('T', ' ');

            if (DateTime.TryParseExact(sub, CongregationDataContracts.DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var fallback))
            {
                return DateTime.SpecifyKind(fallback, DateTimeKind.Unspecified);
            }
        }

        HandleInvalidToken(reader, objectType, raw);
        return default;
    }

    /// <summary>
    /// Reports an unreadable date to both the diagnostic status log and the error log. The error
    /// entry carries the JSON path, target type, token type and raw text so the bad field can be
    /// found.
    /// </summary>
    private void HandleInvalidToken(JsonReader reader, Type objectType, string? raw)
    {
        global::NWS_Desktop.Helpers.DiagnosticLogHelper.Write(LogEventKind.Failed, "Date Converter",
            new StatusResult<string, FailureResult<string>>
            ("This is not a valid date string", new FailureResult<string>("Invalid Date String")), true);

        DiagnosticLogger.WriteErrorLog(
            $"Invalid JSON date value at path '{reader.Path}'. " +
            $"ObjectType='{objectType?.FullName}', TokenType={reader.TokenType}, RawValue='{raw}'",
            null,
            "Date Converter",
            false);
    }
}
