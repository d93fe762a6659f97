/*
 * Loads congregation rows from a CSV file into PublicSpeakerCongregation objects and returns them
 * together with an error message. Each row is read as a dynamic record, and each column is copied
 * only when HelperMethods.HasProperty finds it, so missing columns leave empty strings. The
 * meeting time is parsed separately and falls back to 9:30 when it cannot be read. Exceptions are
 * caught and turned into the returned message instead of being thrown to the caller.
 */
using CsvHelper.Configuration;
using CsvHelper;
using NWS_Desktop.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using NWS_Desktop.Models;
using Spire.Doc.Fields;
using Syncfusion.Windows.Controls.Input;
using System.Windows.Media.Animation;

internal static partial class DynamicCallSites2
{
    /// <summary>
    /// Returns (errors, list). The error text is empty on success. If an exception stops the loop
    /// partway, the list still holds the rows added before the failure.
    /// </summary>
    public static (string, List<PublicSpeakerCongregation>) LoadPublicSpeakers(string publicSpeakerCSVPath)
    {
        // get csv stuff
        var Errors = string.Empty;
        var CongregationList = new List<PublicSpeakerCongregation>();
        try
        {
            var csvContents = HelperMethods.GetCSVRecords(publicSpeakerCSVPath, false, false);

            // Rows are dynamic, so column names are resolved at run time and a misspelt name is
            // not caught at compile time.
            foreach (dynamic record in csvContents)
            {
                var CongregationName = string.Empty;
                // Checking for the column before reading it lets files that lack optional columns
                // still import, with those fields left as empty strings.
                if (HelperMethods.HasProperty(record, "Congregation_Name"))

                    CongregationName = record.Congregation_Name;
                var CircuitName = string.Empty;
                if (HelperMethods.HasProperty(record, "Circuit_Name"))

                    CircuitName = record.Circuit_Name;
                var KingdomHallAddress = string.Empty;
                if (HelperMethods.HasProperty(record, "Address"))

                    KingdomHallAddress = record.Address;

                var WeekendMeetingDay = string.Empty;
                if (HelperMethods.HasProperty(record, "WeekendMeetingDay"))

                    WeekendMeetingDay = record.WeekendMeetingDay;

                DateTime WeekendMeetingDateTime = new DateTime();
                // Dots become colons, so "9.30.00" parses as 9:30:00. The format demands seconds,
                // so "9:30" fails. On failure the out value is default(DateTime), which triggers
                // the fallback below. Midnight still parses to a non-default value, because a
                // time-only parse takes the current date.
                if (HelperMethods.HasProperty(record, "WeekendMeetingTime"))
                    DateTime.TryParseExact(record.WeekendMeetingTime.Replace('.', ':'), "H:mm:ss", CultureInfo.InvariantCulture,
                       DateTimeStyles.None, out WeekendMeetingDateTime);

                var COBEFirstName = string.Empty;
                if (HelperMethods.HasProperty(record, "COBE_First_Name"))

                    COBEFirstName = record.COBE_First_Name;
                var COBELastName = string.Empty;
                if (HelperMethods.HasProperty(record, "COBE_Last_Name"))

                    COBELastName = record.COBE_Last_Name;

                var COBEEmail = string.Empty;
                if (HelperMethods.HasProperty(record, "COBE_Email_Address"))

                    COBEEmail = record.COBE_Email_Address;

                var COBEPhone = string.Empty;
                if (HelperMethods.HasProperty(record, "COBE_Phone"))

                    COBEPhone = record.COBE_Phone;

                var PTCFirstName = string.Empty;
                if (HelperMethods.HasProperty(record, "PTC_First_Name"))

                    PTCFirstName = record.PTC_First_Name;

                var PTCLastName = string.Empty;
                if (HelperMethods.HasProperty(record, "PTC_Last_Name"))

                    PTCLastName = record.PTC_Last_Name;

                var PTCEmail = string.Empty;
                if (HelperMethods.HasProperty(record, "PTC_Email_Address"))

                    PTCEmail = record.PTC_Email_Address;

                var PTCPhone = string.Empty;
                if (HelperMethods.HasProperty(record, "PTC_Phone"))

                    PTCPhone = record.PTC_Phone;

                var Notes = string.Empty;
                if (HelperMethods.HasProperty(record, "Notes"))

                    Notes = record.Notes;

                var newSpeakerCongregation = new PublicSpeakerCongregation
                {
                    Name = CongregationName,
                    CircuitName = CircuitName,
                    KingdomHallAddress = KingdomHallAddress,
                    WeekendMeetingDay = HelperMethods.ParseDayOfWeek(WeekendMeetingDay),
                    WeekendMeetingTime = WeekendMeetingDateTime != default(DateTime) ? WeekendMeetingDateTime : new DateTime(2000, 01, 01, 9, 30, 00),
                    COBEFirstName = COBEFirstName,
                    COBELastName = COBELastName,
                    COBEEmail = COBEEmail,
                    COBEPhone = COBEPhone,
                    PTCFirstName = PTCFirstName,
                    PTCLastName = PTCLastName,
                    PTCEmail = PTCEmail,
                    PTCPhone = PTCPhone,
                    Notes = Notes
                };
                CongregationList.Add(newSpeakerCongregation);

            }
        }
        catch (IOException)
        {
            // IOException is caught before the general Exception handler so that file and lock
            // problems get their own advice text.
            Errors += Environment.NewLine + $"Error: Could not migrate congregation list." + Environment.NewLine + "Please re-save the FIle with a different name or check if the file is locked by another program.";
        }
        catch (Exception ex)
        {
            // Any other failure appends the full exception text, including the stack trace, for
            // diagnosis.
            Errors += $"Error: Could not migrate congregations list." + Environment.NewLine + ex.ToString();
        }
        return (Errors, CongregationList);
    }
}
