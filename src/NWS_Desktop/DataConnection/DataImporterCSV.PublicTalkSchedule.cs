/*
 * Reads a public talk schedule CSV into a list of PublicTalkCSV objects, one per row, read field
 * by field from a dynamic record. Every column is optional: a missing or unparseable value falls
 * back to a default (empty string, 0, false, or -2 for the language group) instead of failing the
 * row. Dates are moved onto the Saturday of that weekend before being stored. Exceptions are not
 * rethrown but turned into text in the returned error string.
 */
using CsvHelper;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static NWS_Desktop.Helpers.HelperMethods;

namespace NWS_Desktop.DataConnection
{
    static partial class DataImporterCSV
    {
        /// <summary>
        /// Returns the error text and the list together; if an exception stops the loop, the rows
        /// read before it stay in the list and are returned with the message.
        /// </summary>
        public static (string ErrorMessages, List<PublicTalkCSV> PublicTalks) ImportPublicTalkScheduleFromCSV(string fileName, string selectedDateFormat)
        {
            string errorMessages = "";
            List<PublicTalkCSV> importedPublicTalks = new List<PublicTalkCSV>();

            try
            {
                // Rows come back as dynamic objects addressed by lowercase column names, so each
                // column below is checked with HasProperty before it is read.
                IEnumerable records = NWS_Desktop.Helpers.HelperMethods.GetCSVRecords(fileName, false, false);

                foreach (dynamic record in records)
                {
                    DateTime date = new DateTime();
                    if (NWS_Desktop.Helpers.HelperMethods.HasProperty(record, "date"))
                    {
                        // Only the parsed date (Item1) of the returned tuple is used; any other
                        // parts of the result are ignored here.
                        date = HelperMethods.GetDateFromString(record.date, selectedDateFormat).Item1;
                    }
                    // The default DateTime stands for "no date", and it is kept unchanged rather
                    // than being shifted to a Saturday.
                    if (date != new DateTime())
                    {
                        // Going back five days and then forward to a Saturday maps a Friday,
                        // Saturday or Sunday onto that weekend's Saturday: Sunday minus 5 is
                        // Tuesday, and the next Saturday is the day before that Sunday.
                        date = date.AddDays(-5).GetNextWeekday(DayOfWeek.Saturday);
                    }
                    string congregation = "";
                    if (HelperMethods.HasProperty(record, "congregation"))
                    {
                        congregation = record.congregation;
                    }
                    string publicSpeaker = "";
                    if (HelperMethods.HasProperty(record, "publicspeaker"))
                    {
                        publicSpeaker = record.publicspeaker;
                    }
                    int outlinenumber = 0;
                    if (HelperMethods.HasProperty(record, "outlinenumber"))
                    {
                        // TryParse sets outlinenumber to 0 when the text is not a whole number;
                        // the "outline" column is read only when "outlinenumber" is absent.
                        Int32.TryParse(record.outlinenumber, out outlinenumber);
                    }
                    else
                    {
                        if (HelperMethods.HasProperty(record, "outline"))
                        {
                            Int32.TryParse(record.outline, out outlinenumber);
                        }
                    }
                    string outlinename = "";
                    if (HelperMethods.HasProperty(record, "outlinename"))
                    {
                        outlinename = record.outlinename;
                    }
                    int song = 0;
                    if (HelperMethods.HasProperty(record, "song"))
                    {
                        Int32.TryParse(record.song, out song);
                    }
                    bool confirmed = false;
                    if (HelperMethods.HasProperty(record, "confirmed"))
                    {
                        // Only the first character counts, case-insensitive: "true", "T" or "tRUE"
                        // give true, while "yes", "1" or an empty cell give false, since
                        // FirstOrDefault on an empty string returns '\0'.
                        confirmed = ((string)record.confirmed).ToUpper().FirstOrDefault() == 'T';
                    }
                    else
                    {
                        // "speakerconfirmed" is read only when there is no "confirmed" column.
                        if (HelperMethods.HasProperty(record, "speakerconfirmed"))
                        {
                            confirmed = ((string)record.speakerconfirmed).ToUpper().FirstOrDefault() == 'T';
                        }
                    }
                    bool availableforhospitality = false;
                    if (HelperMethods.HasProperty(record, "availableforhospitality"))
                    {
                        availableforhospitality = ((string)record.availableforhospitality).ToUpper().FirstOrDefault() == 'T';
                    }
                    string notes = "";
                    if (HelperMethods.HasProperty(record, "notes"))
                    {
                        notes = record.notes;
                    }
                    // -2 is the stored value for "no language group".
                    int language = -2;
                    if (HelperMethods.HasProperty(record, "languagegroupid"))
                    {
                        Int32.TryParse(record.languagegroupid, out language);
                    }
                    // A failed TryParse leaves 0, so zero, negative and unparseable values all
                    // become -2; for example "3" stays 3, while "0" or "abc" give -2.
                    if (language <= 0)
                    {
                        language = -2;
                    }
                    string chairman = "";
                    if (HelperMethods.HasProperty(record, "chairman"))
                    {
                        chairman = record.chairman;
                    }
                    string watchtowerReader = "";
                    if (HelperMethods.HasProperty(record, "watchtowerreader"))
                    {
                        watchtowerReader = record.watchtowerreader;
                    }
                    string customWeekendAssignment1 = "";
                    if (HelperMethods.HasProperty(record, "customweekendassignment1"))
                    {
                        customWeekendAssignment1 = record.customweekendassignment1;
                    }
                    string customWeekendAssignment2 = "";
                    if (HelperMethods.HasProperty(record, "customweekendassignment2"))
                    {
                        customWeekendAssignment2 = record.customweekendassignment2;
                    }
                    string hospitality = "";
                    if (HelperMethods.HasProperty(record, "hospitality"))
                    {
                        hospitality = record.hospitality;
                    }

                    PublicTalkCSV publicTalk = new PublicTalkCSV()
                    {
                        Date = date,
                        Congregation = congregation,
                        PublicSpeaker = publicSpeaker,
                        OutlineNumber = outlinenumber,
                        OutlineName = outlinename,
                        Song = song,
                        Confirmed = confirmed,
                        AvailableForHospitality = availableforhospitality,
                        Notes = notes,
                        LanguageGroupID = language,
                        Chairman = chairman,
                        WatchtowerReader = watchtowerReader,
                        CustomWeekendAssignment1 = customWeekendAssignment1,
                        CustomWeekendAssignment2 = customWeekendAssignment2,
                        Hospitality = hospitality
                    };

                    importedPublicTalks.Add(publicTalk);
                }
            }
            catch (System.IO.IOException)
            {
                // Any IOException is reported as the file being open elsewhere; the message starts
                // with a line break.
                errorMessages += Environment.NewLine + "DataImporterCSV - Import Public Talks from CSV - IO ERROR" + Environment.NewLine + "CSV File already open. Please close before Importing.";
            }
            catch (Exception ex)
            {
                // Other exceptions are reported with their full text, including the stack trace.
                errorMessages += "DataImporterCSV - ImportPublicTalksFromCSV()" + Environment.NewLine + ex.ToString();
            }
            // An empty error string means the import ran without an exception.
            return (errorMessages, importedPublicTalks);
        }
    }
}
