/*
 * Reads each record of a CSV file into a PublicSpeakerCongregation, taking every column by its
 * lowercase header name and falling back to an empty string when that column is absent. Records
 * are built in file order and collected into one list. Exceptions are not thrown to the caller:
 * they are turned into text in the first tuple element, and the list comes back beside it, holding
 * whatever records were finished before the failure.
 */
using Google.Cloud.Firestore;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
namespace NWS_Desktop.DataConnection
{
    internal static partial class DataImporterCSV
    {
        public static (string DebugMessage, List<PublicSpeakerCongregation> SpeakersFromCSV) ImportPublicSpeakerCongregationsFromCSV(string fileName)
        {
            string debugMessage = string.Empty;
            List<PublicSpeakerCongregation> PublicSpeakerCongregationsFromCSV = new List<PublicSpeakerCongregation>();
            try
            {
                // The HasProperty check before each read lets files that leave out columns still
                // import, because reading a missing member on a dynamic record would throw.
                foreach (dynamic record in HelperMethods.GetCSVRecords(fileName, false, false))
                {
                    string publicSpeakerCongregationName = "";
                    if (HelperMethods.HasProperty(record, "name")) publicSpeakerCongregationName = record.name;

                    string circuitName = "";
                    if (HelperMethods.HasProperty(record, "circuit")) circuitName = record.circuit;

                    string kingdomHallAddress = "";
                    if (HelperMethods.HasProperty(record, "kingdomhalladdress")) kingdomHallAddress = record.kingdomhalladdress;

                    var weekendMeetingDay = "";
                    if (HelperMethods.HasProperty(record, "weekendmeetingday")) weekendMeetingDay = record.weekendmeetingday;

                    DateTime weekendMeetingTime = new DateTime();
                    // Replacing '.' with ':' lets "9.30" parse like "9:30", and "H" takes a one-
                    // or two-digit hour from 0 to 23. If parsing fails, TryParseExact leaves
                    // weekendMeetingTime at default. On success only a time is read, so the date
                    // part is today's date: "19.00" gives today at 19:00.
                    if (HelperMethods.HasProperty(record, "weekendmeetingtime")) DateTime.TryParseExact(record.weekendmeetingtime.Replace('.', ':'), "H:mm", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out weekendMeetingTime);

                    string COBEFirstName = "";
                    if (HelperMethods.HasProperty(record, "cobefirstname")) COBEFirstName = record.cobefirstname;

                    string COBELastName = "";
                    if (HelperMethods.HasProperty(record, "cobelastname")) COBELastName = record.cobelastname;

                    string COBEPhone = "";
                    if (HelperMethods.HasProperty(record, "cobephone")) COBEPhone = record.cobephone;

                    string COBEEmail = "";
                    if (HelperMethods.HasProperty(record, "cobeemail")) COBEEmail = record.cobeemail;

                    string PTCFirstName = "";
                    if (HelperMethods.HasProperty(record, "ptcfirstname")) PTCFirstName = record.ptcfirstname;

                    string PTCLastName = "";
                    if (HelperMethods.HasProperty(record, "ptclastname")) PTCLastName = record.ptclastname;

                    string PTCPhone = "";
                    if (HelperMethods.HasProperty(record, "ptcphone")) PTCPhone = record.ptcphone;

                    string PTCEmail = "";
                    if (HelperMethods.HasProperty(record, "ptcemail")) PTCEmail = record.ptcemail;

                    string notes = "";
                    if (HelperMethods.HasProperty(record, "notes")) notes = record.notes;

                    // A default time, from a missing column or an unparseable value, becomes 9:30
                    // on 1 January 2000. The day text is handed to StringToDayOfWeek unchanged,
                    // even when empty.
                    var publicSpeakerCongregation = new PublicSpeakerCongregation
                    {
                        Name = publicSpeakerCongregationName,
                        CircuitName = circuitName,
                        KingdomHallAddress = kingdomHallAddress,
                        WeekendMeetingDay = HelperMethods.StringToDayOfWeek(weekendMeetingDay),
                        WeekendMeetingTime = weekendMeetingTime != default ? weekendMeetingTime : new DateTime(2000, 1, 1, 9, 30, 00),
                        COBEFirstName = COBEFirstName,
                        COBELastName = COBELastName,
                        COBEEmail = COBEEmail,
                        COBEPhone = COBEPhone,
                        PTCFirstName = PTCFirstName,
                        PTCLastName = PTCLastName,
                        PTCEmail = PTCEmail,
                        PTCPhone = PTCPhone,
                        Notes = notes
                    };
                    // A record is added only once all its fields have been read, so an exception
                    // partway through a row drops that row and keeps the earlier ones.
                    PublicSpeakerCongregationsFromCSV.Add(publicSpeakerCongregation);
                }
            }
            catch (System.IO.IOException)
            {
                // This catch must stay ahead of the general Exception catch: IOException derives
                // from Exception, and in the other order this branch would never run.
                debugMessage += Environment.NewLine + "DataImporterCSV - Import Public Speaker Congregations from CSV - IO ERROR" + Environment.NewLine + "CSV File already open. Please close before Importing.";
            }
            catch (Exception ex)
            {
                debugMessage += "DataImporterCSV - ImportPublicSpeakerCongregationsFromCSV()" + Environment.NewLine + ex.ToString();
            }
            // Callers should treat a non-empty debugMessage as a failure, since the list is
            // returned anyway and may be empty or cut short.
            return (debugMessage, PublicSpeakerCongregationsFromCSV);

        }

    }
}
