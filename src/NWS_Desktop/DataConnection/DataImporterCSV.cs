/*
 * Reads a CSV file of emergency contacts into EmergencyContact objects and returns them with a
 * dated log text. Each row comes back as a dynamic record, and each column is optional and looked
 * up by its lowercase name. Whole-number columns are parsed and text columns are copied as they
 * are. Failures do not propagate: they are written into the notes, so the returned list may be
 * empty or hold only the rows read before the error.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using NWS_Desktop.Models;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;

namespace NWS_Desktop.DataConnection
{
    internal static partial class DataImporterCSV
    {
        public static (string notes, List<EmergencyContact> emergencyContacts) ImportEmergencyContactsFromCSV(string fileName, NWSDataObject _nwsDataObject)
        {
            string notes = "";
            // The log always starts with this header line, which holds an invariant-culture date
            // and the program version, whether or not the import succeeds.
            notes = $"{DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)} Import Emergency Contacts from CSV - {ProgramConstants.MAJOR_VERSION} {ProgramConstants.MINOR_VERSION.ToString()}" + Environment.NewLine;
            List<EmergencyContact> emergencyContacts = new List<EmergencyContact>();

            try
            {
                var csvRecords = HelperMethods.GetCSVRecords(fileName, false, false);

                foreach (dynamic record in csvRecords)
                {
                    int ID = 0;
                    // TryParse sets the value to 0 when parsing fails, so a missing, blank or
                    // non-numeric cell such as "abc" gives 0, while "12" gives 12.
                    if (HelperMethods.HasProperty(record, "id")) Int32.TryParse(record.id, out ID);
                    int PublisherID = 0;
                    if (HelperMethods.HasProperty(record, "publisherid")) Int32.TryParse(record.publisherid, out PublisherID);
                    int CongregationPersonID = 0;
                    if (HelperMethods.HasProperty(record, "congregationpersonid")) Int32.TryParse(record.congregationpersonid, out CongregationPersonID);
                    int Order = 0;
                    if (HelperMethods.HasProperty(record, "order")) Int32.TryParse(record.order, out Order);
                    string PublisherFirstName = "";
                    // Text is taken without trimming or validation, and an absent column leaves
                    // the empty default.
                    if (HelperMethods.HasProperty(record, "publisherfirstname")) PublisherFirstName = record.publisherfirstname;
                    string PublisherLastName = "";
                    if (HelperMethods.HasProperty(record, "publisherlastname")) PublisherLastName = record.publisherlastname;
                    string Name = "";
                    if (HelperMethods.HasProperty(record, "name")) Name = record.name;
                    string Email = "";
                    if (HelperMethods.HasProperty(record, "email")) Email = record.email;
                    string Mobile = "";
                    if (HelperMethods.HasProperty(record, "mobile")) Mobile = record.mobile;
                    string Phone = "";
                    if (HelperMethods.HasProperty(record, "phone")) Phone = record.phone;
                    string Relationship = "";
                    if (HelperMethods.HasProperty(record, "relationship")) Relationship = record.relationship;
                    string Notes = "";
                    if (HelperMethods.HasProperty(record, "notes")) Notes = record.notes;
                    

                    EmergencyContact emergencyContact = new EmergencyContact
                    {
                        ID = ID,
                        PublisherID = PublisherID,
                        CongregationPersonID = CongregationPersonID,
                        Order = Order,
                        PublisherFirstName = PublisherFirstName,
                        PublisherLastName = PublisherLastName,
                        Name = Name,
                        Email = Email,
                        Mobile = Mobile,
                        Phone = Phone,
                        Relationship = Relationship,
                        Notes = Notes
                    };

                    // A contact is added only after all of its fields are read, so a row that
                    // throws partway through is left out, but earlier rows stay in the list.
                    emergencyContacts.Add(emergencyContact);
                }
            }
            catch (IOException)
            {
                // This handler must come before the general one, because an IOException is also an
                // Exception and would otherwise be caught there.
                notes = notes + Environment.NewLine + "DataImporterCSV - Import EmergencyContacts Speakers from CSV - IOERROR" + Environment.NewLine
                    + "CSV File already open. Please close before Importing.";
            }
            catch (Exception ex)
            {
                // The full exception text, including its stack trace, is appended directly after
                // the header line.
                notes = notes + "DataImporterCSV - ImportEmergencyContactsFromCSV()" + Environment.NewLine
                    + ex.ToString();
            }
            // Both values are returned on every path, so callers must read the notes to tell a
            // partial import from a complete one.
            return (notes, emergencyContacts);
        }
    }
}
