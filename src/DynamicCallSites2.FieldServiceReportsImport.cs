/*
 * Reads ministry report rows from a CSV file into MinistryReport objects and returns any error
 * text together with the accepted reports. Each dynamic record from HelperMethods.GetCSVRecords
 * needs a parseable date no earlier than ProgramConstants.PUBLISHER_RECORD_KEEP_START_DATE, plus
 * either a positive person ID or both names. Optional columns are copied only when the record has
 * them. A row that fails a check adds a line to the error text and the import goes on, while an
 * exception ends the loop but still returns the reports gathered so far.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

internal static partial class DynamicCallSites2
{
    public static (string, List<MinistryReport>) ImportRecords(string filePath)
    {
        string errors = string.Empty; MinistryReport report; DateTime datePublished; string firstName, lastName; List<MinistryReport> reports = new List<MinistryReport>(); int personId; List<dynamic> records; int? intValue; string text; float hours = default(float); float? hoursValue; int bibleStudies = default(int), credit = default(int);
        try
        {
            records = NWS_Desktop.Helpers.HelperMethods.GetCSVRecords(filePath, false, false);
            foreach (dynamic d in records)
            {
                // MinValue marks "no valid date" for the checks below, and TryParseExact also
                // leaves it at MinValue when parsing fails.
                datePublished = DateTime.MinValue;
                if (NWS_Desktop.Helpers.HelperMethods.HasProperty(d, StringResolver.GetString(-280968772)))
                    DateTime.TryParseExact(d.DatePublished, StringResolver.GetString(-280911684), CultureInfo.InvariantCulture, DateTimeStyles.None, out datePublished);
                else
                {
                    // A row without the date column is reported and skipped before any name or ID
                    // checks.
                    errors += StringResolver.GetString(-280966685) + Environment.NewLine;
                    continue;
                }

                // Unparseable dates and dates before the keep-start date are each reported with
                // the raw text, and only later dates go on to build a report.
                if (datePublished == DateTime.MinValue)
                    errors += StringResolver.GetString(-280966698) + d.DatePublished + Environment.NewLine;
                else if (datePublished < NWS_Desktop.UI_Objects.ProgramConstants.PUBLISHER_RECORD_KEEP_START_DATE)
                    errors += StringResolver.GetString(-280966794) + d.DatePublished + Environment.NewLine;
                else
                {
                    firstName = string.Empty; lastName = string.Empty; if (NWS_Desktop.Helpers.HelperMethods.HasProperty(d, StringResolver.GetString(-280964250))) firstName = d.FirstName; if (NWS_Desktop.Helpers.HelperMethods.HasProperty(d, StringResolver.GetString(-280964257))) lastName = d.LastName; personId = 0; if (NWS_Desktop.Helpers.HelperMethods.HasProperty(d, StringResolver.GetString(-280967026))) int.TryParse(d.PersonID, out personId);
                    // && binds tighter than ||, so a positive ID alone is enough, and otherwise
                    // both names must be non-blank; with ID 0, first name "Ann" and a blank last
                    // name, the row is rejected and the first-name error below is added.
                    if (personId > 0 || !string.IsNullOrWhiteSpace(firstName) && !string.IsNullOrWhiteSpace(lastName))
                    {
                        report = new MinistryReport { FirstName = firstName, LastName = lastName, PersonID = personId }; if (datePublished != DateTime.MinValue) report.Date = datePublished;
                        // A flag is true only when its first character, upper-cased, is 'T', so
                        // "true" and "t" give true, while an empty value gives '\0' and therefore
                        // false.
                        if (NWS_Desktop.Helpers.HelperMethods.HasProperty(d, StringResolver.GetString(-280966925))) report.SharedInMinistry = ((string)d.InMinistry).ToUpper().FirstOrDefault() == 'T';
                        // Text that does not parse sets the field to null rather than zero, so
                        // "abc" hours gives null hours.
                        if (NWS_Desktop.Helpers.HelperMethods.HasProperty(d, StringResolver.GetString(-280966947))) { if (float.TryParse(d.Hours, out hours)) hoursValue = hours; else hoursValue = null; report.Hours = hoursValue; }
                        if (NWS_Desktop.Helpers.HelperMethods.HasProperty(d, StringResolver.GetString(-280967126))) { if (int.TryParse(d.BibleStudies, out bibleStudies)) intValue = bibleStudies; else intValue = null; report.BibleStudies = intValue; }
                        if (NWS_Desktop.Helpers.HelperMethods.HasProperty(d, StringResolver.GetString(-280967160))) { if (int.TryParse(d.Credit, out credit)) intValue = credit; else intValue = null; report.Credit = intValue; }
                        if (NWS_Desktop.Helpers.HelperMethods.HasProperty(d, StringResolver.GetString(-280967072))) { text = d.AP; report.AP = text.ToUpper().FirstOrDefault() == 'T'; }
                        if (NWS_Desktop.Helpers.HelperMethods.HasProperty(d, StringResolver.GetString(-280967044))) { text = d.Remarks; report.Remarks = text; }
                        reports.Add(report);
                    }
                    else if (!string.IsNullOrWhiteSpace(firstName)) errors = errors + StringResolver.GetString(-280967102) + Environment.NewLine;
                    else if (!string.IsNullOrWhiteSpace(lastName)) errors = errors + StringResolver.GetString(-280966269) + Environment.NewLine;
                }
            }
        }
        catch (IOException) { errors = errors + Environment.NewLine + StringResolver.GetString(-280966207) + Environment.NewLine + StringResolver.GetString(-280942340); }
        catch (Exception exception) { errors = errors + StringResolver.GetString(-280966394) + Environment.NewLine + exception.ToString(); }
        // Reports added before an exception are still returned alongside the error text.
        return (errors, reports);
    }
}
