/*
 * Converts DateTime values to and from date-only JSON strings for Newtonsoft.Json. WriteJson
 * writes yyyy-MM-dd. ReadJson accepts a date token the reader already parsed, a string starting
 * with a yyyy-MM-dd prefix, or any other string the invariant culture can parse, and drops the
 * time of day. Null, blank or unparseable input does not throw: ReportFailure logs it and
 * default(DateTime) is returned.
 */
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using System;
using System.Globalization;
using System.Linq;
using static NWS_Desktop.Helpers.DiagnosticLogHelper;

public sealed class DateOnlyJsonConverter2 : JsonConverter<DateTime>
{
    /// <summary>The date-only format the program's JSON date converters write and read.</summary>
    internal const string DateFormat = "yyyy-MM-dd";

    public DateOnlyJsonConverter2()
    {
    }


    public override void WriteJson(
        JsonWriter writer, DateTime value, JsonSerializer serializer)
    {
        // The invariant culture keeps the digits and hyphens fixed whatever the thread culture is,
        // and any time component is dropped.
        string formatted = value.ToString(DateFormat, CultureInfo.InvariantCulture);
        writer.WriteValue(formatted);
    }

    public override DateTime ReadJson(
        JsonReader reader, Type objectType, DateTime existingValue,
        bool hasExistingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
        {
            ReportFailure(reader, objectType, null);
            return default;
        }

        // This branch is taken when the reader's date parsing settings have already turned the
        // string into a DateTime; only its date part is kept.
        if (reader.TokenType == JsonToken.Date)
        {
            DateTime dt = (DateTime)reader.Value;
            return dt.Date;
        }
        else
        {
            string s = reader.Value?.ToString();

            if (string.IsNullOrWhiteSpace(s))
            {
                ReportFailure(reader, objectType, s);
                return default;
            }

            // Support either "yyyy-MM-dd" or "yyyy-MM-ddTHH:mm:ss..." from Firestore.
            // If the string contains a date part, try exact "yyyy-MM-dd" first.
            if (s.Length >= 10 && s[4] == '-' && s[7] == '-')
            {
                // Indexes 4 and 7 are where yyyy-MM-dd puts its hyphens, so a value shaped like
                // yyyy-MM-ddTHH:mm:ss is cut to its first 10 characters and parsed exactly.
                string datePart = s.Length == 10 ? s : s.Substring(0, 10);
                if (DateTime.TryParseExact(
                        datePart,
                        "yyyy-MM-dd",
                        CultureInfo.InvariantCulture,
                        DateTimeStyles.None,
                        out var exact))
                {
                    return exact.Date;
                }
            }

            // This is the fallback for other layouts, or for a prefix that failed the exact parse.
            // RoundtripKind keeps a trailing Z as UTC rather than converting it to local time, so
            // .Date takes the UTC date.
            if (DateTime.TryParse(
                    s,
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.RoundtripKind,
                    out var general))
            {
                return general.Date;
            }

            ReportFailure(reader, objectType, s);
            return default;
        }
    }

    /// <summary>
    /// Writes two log entries: a structured failure event, and an error message with the JSON path,
    /// token type and offending text.
    /// </summary>
    private void ReportFailure(JsonReader reader, Type objectType, string s)
    {
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "", new { source = "DateOnlyJsonConverter2", exception = new { exceptionsuccess = "Exception: Failed DateConversion" } }, true);
        DiagnosticLogger.WriteErrorLog(
        $"JSON parse failed at {reader.Path}\r\nExpected DateOnly(yyyy-MM-dd).\r\nActual: {objectType?.FullName}, Token={reader.TokenType}, Found:{s}", null, "DateOnlyJsonConverter2", false);
    }
}
