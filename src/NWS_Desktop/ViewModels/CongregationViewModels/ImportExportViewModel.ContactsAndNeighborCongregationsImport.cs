/*
 * Imports field service figures, emergency contacts, neighbor congregations and public speakers
 * into the congregation data held in congregationData. Each command checks the registration status
 * and the user's access rights, then opens a modal dialog whose DataContext is this view model.
 * The dialogs fill shared properties such as SelectedKHSDataFileName, SelectedImportKHSDataTypes
 * and SelectedPublicSpeakerCongregation, and those properties are read after ShowDialog returns
 * true. File imports run a log-building method on a worker thread while LogoProgressShown is
 * raised, then show the returned text in a popup window. Each builder gets a status message and a
 * list from a reader call, matches every entry against the stored lists, and either changes the
 * stored object, saves a new record, or writes a line saying why the entry was skipped.
 */
using MicroMvvm;
using Microsoft.Win32;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views;
using PublicSpeakerSharing;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace NWS_Desktop.ViewModels.CongregationViewModels
{
    public partial class ImportExportViewModel : ObservableObject
    {
        /// <summary>
        /// Builds a text log while copying field service figures from KHS records onto existing
        /// publisher reports. It never creates a report, so a record only takes effect when the
        /// matched person already has a report for the target month and the user may edit that
        /// person's group.
        /// </summary>
        private string BuildKhsImportReport(string allData, DateTime? dateShared)
        {
            string result = string.Empty;
            string output = congregationData.ProgramUI.ImportOrExportFieldService + Environment.NewLine +
                "NWS version: " + ProgramConstants.MAJOR_VERSION + "." + ProgramConstants.MINOR_VERSION.ToString() + Environment.NewLine;

            // The empty list is replaced by the tuple deconstruction below. The reader call
            // returns a status message, which goes near the top of the log, and the records to
            // process.
            List<MinistryReport> publishers = new List<MinistryReport>();

            (result, publishers) = DynamicCallSites2.ImportRecords(allData);
            output += result + Environment.NewLine;

            output += $"Records from KHS fileted on publishers which are in this passed PublisherReports {publishers.Count}" + Environment.NewLine;

            foreach (var item in publishers)
            {
                // Each record gets its own log line that names the publisher with all three name
                // fields, so a record can be traced even when the lookup fails.
                output += $"Processing record for publisher from KHS: {item.FirstName}.{item.LastName}.{item.Name}" + Environment.NewLine;

                // A record without its own date (DateTime.MinValue) uses the shared date when one
                // is given. When neither exists, the record is skipped with an 'invalid' line.
                var processDate = item.Date;
                if (processDate == DateTime.MinValue && dateShared.HasValue)
                {
                    processDate = dateShared.Value;
                }

                if (processDate != DateTime.MinValue)
                {
                    // The person lookup runs in priority order: the KHS PersonID against ImportID
                    // first, then first and last name together, and the combined Name against
                    // FullName only when either part is blank. Each step takes the first match, so
                    // duplicate names resolve to the earliest person in the list.
                    Person person = null;


                    // check if person exists in database by KHS PersonID
                    if (item.PersonID.HasValue && item.PersonID > 0)
                    {
                        person = congregationData.PersonsListHere.FirstOrDefault(x => x.ImportID == item.PersonID);
                    }

                    // if not found yet try to match by publisher name if available directly in khs file
                    if (person == null)
                    {
                        // Both name parts must be non-blank for the split-name match. A record
                        // with only one of them falls through to the full Name comparison.
                        if (string.IsNullOrWhiteSpace(item.FirstName) == false && string.IsNullOrWhiteSpace(item.LastName) == false)
                        {
                            person = congregationData.PersonsListHere.FirstOrDefault(x => x.FirstName == item.FirstName && x.LastName == item.LastName);
                        }
                        else if (string.IsNullOrWhiteSpace(item.Name) == false)
                        {
                            person = congregationData.PersonsListHere.FirstOrDefault(x => x.FullName == item.Name);
                        }
                    }

                    if (person != null)
                    {
                        // The target report is the one dated exactly one month before the process
                        // date, at midnight. A process date on the 10th matches a report whose
                        // Date equals the 10th of the previous month at 00:00. AddMonths clamps
                        // the day, so the 31st maps to the last day of a shorter previous month.
                        var report = congregationData.PublisherReportsList.FirstOrDefault(x => x.PersonID == person.ID && x.Date == processDate.AddMonths(-1).Date);
                        // The access check comes before the report check, so a person in a group
                        // the user cannot edit is logged as refused even when no report exists.
                        // When access is allowed but no report matches, nothing is changed and
                        // nothing is logged.
                        if (AccessRules.CanEditPublisherGroup(congregationData.UserAccess, person.FieldServiceGroupID) == false)
                        {
                            // not allowed.
                            output += $"{congregationData.ProgramUI.UserAccessSorryNoAccess}: {person.FullName}" + Environment.NewLine;
                        }
                        else if (report != null)
                        {
                            // All six values are overwritten from the record, including empty or
                            // zero ones. The report object in PublisherReportsList is changed in
                            // place.
                            report.SharedInMinistry = item.SharedInMinistry;
                            report.Hours = item.Hours;
                            report.BibleStudies = item.BibleStudies;
                            report.Credit = item.Credit;
                            // A missing AP value becomes the default of its type.
                            report.AP = item.AP.GetValueOrDefault();
                            report.Remarks = item.Remarks;

                            // The date uses the invariant dd.MM.yyyy format, so the log reads the
                            // same under any user culture.
                            output += $"Field record updated ({person.FullName}; {processDate.Date.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture)}" +
                             $"; {congregationData.ProgramUI.SharedInMinistry}: {report.SharedInMinistry}" +
                             $"; {report.BibleStudies}" +
                             $"; {congregationData.ProgramUI.AuxiliaryPioneerAbbreviation}: {report.AP}{report.Hours}" +
                             $"; {report.Credit}" +
                             $")" + Environment.NewLine;
                        }
                    }
                    else
                    {
                        // A record with no matching person is only logged. No person or report is
                        // created for it.
                        output += $"---> Person not found in database" + Environment.NewLine;
                    }
                }
                else
                {
                    output += $"---> Date is invalid, will not be imported" + Environment.NewLine;
                }
            }

            return output;
        }
        public ICommand ImportEmergencyContacts
        {
            get
            {
                // The command can execute only while CanEditEmergencyContacts returns true. A new
                // RelayCommand is returned on every read of the property.
                return new RelayCommand(ShowEmergencyContactsDialog, CanEditEmergencyContacts);
            }
        }
        /// <summary>
        /// Allows the emergency contact import only when the registration is not expired and the
        /// user has edit rights on person information. Any other access level disables the command.
        /// </summary>
        private bool CanEditEmergencyContacts()
        {
            return congregationData.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired &&
                congregationData.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit;
        }
        private void ShowEmergencyContactsDialog()
        {
            // The using declaration keeps the diagnostic operation open until the method returns.
            // That happens after the modal dialog closes, so the whole dialog session falls inside
            // the operation.
            using var _ = DiagnosticLogHelper.BeginOperation("Importing congregation emergency contacts...");
            // The dialog gets this view model as its DataContext, so its bindings reach the import
            // commands declared in this class.
            ImportCongregationEmergencyContacts window = new()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            window.ShowDialog();
        }

        public ICommand ImportEmergencyContactFromKHS
        {
            get
            {
                return new RelayCommand(RunEmergencyContactsKhsImport);
            }
        }
        /// <summary>
        /// Resets the shared selection state and shows the data type dialog with emergency contacts
        /// already chosen. On confirmation it passes the chosen file name and types to
        /// ImportKhsDataAsync.
        /// </summary>
        private void RunEmergencyContactsKhsImport()
        {
            using var _ = DiagnosticLogHelper.BeginOperation(ProgramConstants.KHS_ON_DESK_NAME + " import congregation emergency contacts...");
            // Clearing the file name and the selected types first stops choices from an earlier
            // import from carrying over into this dialog.
            SelectedKHSDataFileName = string.Empty;
            SelectedImportKHSDataTypes.Clear();
            // The emergency contacts type is preselected in the import dialog before it opens.
            var emergencyContactsType = congregationData.ProgramUI.KHSDataToImportTypes.ElementAt((int)ImportDataType.EmergencyContacts);
            // ElementAt with the enum's numeric value requires KHSDataToImportTypes to list its
            // entries in the same order as the ImportDataType values.
            SelectedImportKHSDataTypes.Add(emergencyContactsType);

            ImportDataTypesDialog windowFrom = new()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };

            // ShowDialog returns true only when the dialog sets DialogResult to true. Cancelling
            // or closing the dialog leaves the selection unused.
            if (windowFrom.ShowDialog() == true)
            {
                //checking imported data to import
                var result = new List<ImportDataType>();

                foreach (object item in SelectedImportKHSDataTypes)
                {
                    var selectedItem = item.ToString();
                    // Each selected display string is turned back into an ImportDataType by its
                    // position in KHSDataToImportTypes, the reverse of the ElementAt lookup above.
                    var index = congregationData.ProgramUI.KHSDataToImportTypes.IndexOf(selectedItem);
                    result.Add((ImportDataType)index);
                }

                ImportKhsDataAsync(SelectedKHSDataFileName, result);
            }
        }


        public ICommand ImportEmergencyContactsFromCSV
        {
            get
            {
                return new RelayCommand(RunEmergencyContactsCsvImport);
            }
        }
        /// <summary>
        /// Picks a CSV file, runs the emergency contact import on a worker thread while the
        /// progress logo is shown, and then displays the returned log in a modal popup.
        /// </summary>
        private async void RunEmergencyContactsCsvImport()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Title = congregationData.ProgramUI.ImportEmergencyContacts + ProgramUIConstants.DOTS,
                Filter = ProgramUIConstants.CSV_FILES_ALL_FILES,
                Multiselect = false,
                CheckFileExists = true
            };

            if (openFileDialog.ShowDialog() == true)
            {
                // The import and the log building run on a worker thread.
                string content = openFileDialog.FileName;

                // The progress flag is raised before the worker starts and lowered after it
                // returns. Errors inside the builder's import loop are caught there and written
                // into the log, so those errors do not skip the reset below.
                congregationData.LogoProgressShown = true;

                var output = await Task.Run(() =>
                {
                    // The variable named content holds the selected file's path, so the builder's
                    // allData parameter receives a path rather than file text.
                    return BuildEmergencyContactsImportLog(content);
                });

                congregationData.LogoProgressShown = false;

                // After the await, this code runs again on the UI thread's context, where creating
                // and showing the window is allowed.
                var dataResultViewModel = new DataResultViewModel(output);
                var window = new file_import_popup_window
                {
                    DataContext = dataResultViewModel,
                    Owner = Application.Current.MainWindow,
                    Width = 400,
                    Height = 550
                };
                window.ShowDialog();
            }
        }
        /// <summary>
        /// Reads emergency contacts through the loader and merges each one into
        /// EmergencyContactsList. A contact already stored for the same name and publisher is
        /// updated field by field. Any other contact that has a name is attached to a matched
        /// person and saved as new.
        /// </summary>
        private string BuildEmergencyContactsImportLog(string allData)
        {
            string result = string.Empty;
            string output = congregationData.ProgramUI.ImportEmergencyContacts + Environment.NewLine +
                "NWS version: " + ProgramConstants.MAJOR_VERSION + "." + ProgramConstants.MINOR_VERSION.ToString() + Environment.NewLine;

            List<EmergencyContact> contacts = new List<EmergencyContact>();

            // Any exception from the loader or the loop stops the import at that point and appends
            // the full exception text to the log. Contacts handled before the exception keep their
            // changes.
            try
            {
                (result, contacts) = DynamicCallSites2.LoadEmergencyContacts(allData, congregationData);
                output += result + Environment.NewLine;

                output += $"Contacts in imported file {contacts.Count}" + Environment.NewLine;

                foreach (var item in contacts)
                {
                    // An existing contact matches only when both Name and PublisherID are equal.
                    // The same name under another publisher counts as a new contact.
                    var contact = congregationData.EmergencyContactsList.FirstOrDefault(x => x.Name == item.Name && x.PublisherID == item.PublisherID);
                    if (contact != null)
                    {
                        output += $"Contact in database updated for {contact.Name}, PersonID: {contact.PublisherID}" + Environment.NewLine;

                        // An update keeps the stored value wherever the file gives zero or a blank
                        // string, so a partial row cannot erase existing data. For example, a row
                        // with only Mobile filled changes just the mobile number. The changes are
                        // applied to the listed object itself.
                        if (item.CongregationPersonID > 0)
                        {
                            contact.CongregationPersonID = item.CongregationPersonID;
                        }
                        if (item.Order > 0)
                        {
                            contact.Order = item.Order;
                        }
                        if (string.IsNullOrWhiteSpace(item.Name) == false)
                        {
                            contact.Name = item.Name;
                        }
                        if (string.IsNullOrWhiteSpace(item.Email) == false)
                        {
                            contact.Email = item.Email;
                        }
                        if (string.IsNullOrWhiteSpace(item.Mobile) == false)
                        {
                            contact.Mobile = item.Mobile;
                        }
                        if (string.IsNullOrWhiteSpace(item.Phone) == false)
                        {
                            contact.Phone = item.Phone;
                        }
                        if (string.IsNullOrWhiteSpace(item.Relationship) == false)
                        {
                            contact.Relationship = item.Relationship;
                        }
                        if (string.IsNullOrWhiteSpace(item.Notes) == false)
                        {
                            contact.Notes = item.Notes;
                        }
                    }
                    else
                    {
                        if (string.IsNullOrWhiteSpace(item.Name))
                        {
                            output += $"---> Contact name is empty, will not be imported" + Environment.NewLine;
                        }
                        else
                        {
                            Person person = null;
                            // A positive PublisherID is used on its own: when it matches no
                            // ImportID, the name fields are not tried. The names are used only
                            // when the ID is zero or less and both parts are non-blank.
                            if (item.PublisherID > 0)
                            {
                                person = congregationData.PersonsListHere.FirstOrDefault(x => x.ImportID == item.PublisherID);
                            }
                            else if (string.IsNullOrWhiteSpace(item.PublisherFirstName) == false &&
                                string.IsNullOrWhiteSpace(item.PublisherLastName) == false)
                            {
                                person = congregationData.PersonsListHere.FirstOrDefault(x => x.FirstName == item.PublisherFirstName && x.LastName == item.PublisherLastName);
                            }

                            if (person == null)
                            {
                                //person not found in database
                                output += $"---> Publisher not found in database, PersonID: {item.PublisherID}, FirstName: {item.PublisherFirstName}, LastName: {item.PublisherLastName}" + Environment.NewLine;
                            }
                            else
                            {
                                output += $"New contact added for {item.Name} for publisher {person.DisplayName}" + Environment.NewLine;

                                // The new contact gets a freshly generated ID and is linked to the
                                // person's internal ID through PersonID. PublisherID keeps the
                                // value from the file.
                                item.ID = congregationData.GenerateUniqueEmergencyContactId();
                                item.PersonID = person.ID;

                                congregationData.SaveEmergencyContact(item, false);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                output += ex.ToString();
            }

            return output;
        }

        public ICommand ImportNeighborCongregations
        {
            get
            {
                // Uses the same gate as the emergency contact import, but checks public talk
                // scheduling rights instead of person information rights.
                return new RelayCommand(ShowNeighborCongregationsDialog, () =>
                {
                    return congregationData.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired &&
                    congregationData.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
                });
            }
        }
        private void ShowNeighborCongregationsDialog()
        {
            // Opens the neighbor congregation import choices as a modal dialog bound to this view
            // model. The diagnostic operation lasts until that dialog closes.
            using var _ = DiagnosticLogHelper.BeginOperation("Importing neighbor congregations...");
            DismissableDialog window = new()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            window.ShowDialog();
        }

        public ICommand ImportNeighborCongregationsAndPublicSpeakersFromKHS
        {
            get
            {
                // Resets the selected speaker congregation and the file name, then takes one of
                // two paths depending on IsSelectedOwnKHSCongregation. One path shows the data
                // type dialog with the weekend type preselected and then calls ImportKhsDataAsync.
                // The other shows a file-only prompt and then calls ImportPersonsFromFileAsync.
                return new RelayCommand(() =>
                {
                    using var _ = DiagnosticLogHelper.BeginOperation("Import neighbor congregations from KHS windows processing...");
                    SelectedPublicSpeakerCongregation = null;
                    SelectedKHSDataFileName = string.Empty;

                    if (IsSelectedOwnKHSCongregation)
                    {
                        SelectedImportKHSDataTypes.Clear();
                        // Weekend is preselected by its position, so it depends on the same
                        // ordering rule as the emergency contacts import.
                        SelectedImportKHSDataTypes.Add(congregationData.ProgramUI.KHSDataToImportTypes.ElementAt((int)ImportDataType.Weekend));

                        ImportDataTypesDialog windowFrom = new()
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        };
                        if (windowFrom.ShowDialog() == true)
                        {
                            //checking imported data to import
                            var result = new List<ImportDataType>();

                            // Maps display strings back to ImportDataType values by position, in
                            // the same way as the emergency contacts import.
                            foreach (object item in SelectedImportKHSDataTypes)
                            {
                                var selectedItem = item.ToString();
                                var index = congregationData.ProgramUI.KHSDataToImportTypes.IndexOf(selectedItem);
                                result.Add((ImportDataType)index);
                            }

                            ImportKhsDataAsync(SelectedKHSDataFileName, result);
                        }
                    }
                    else
                    {
                        // The prompt only needs to fill SelectedKHSDataFileName through its
                        // bindings. No data types are chosen on this path.
                        PromptDialog2 selectFileOnly = new()
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        };

                        if (selectFileOnly.ShowDialog() == true)
                        {
                            ImportPersonsFromFileAsync(SelectedKHSDataFileName);
                        }
                    }
                });
            }
        }

        public ICommand ImportNeighborCongregationsAndPublicSpeakersFromNWScheduler
        {
            get
            {
                return new RelayCommand(RunNeighborSchedulerImport);
            }
        }
        /// <summary>
        /// Picks a NWScheduler export, builds the public speaker import log on a worker thread and
        /// shows it. Any exception resets the progress flag and is reported through
        /// ExceptionMessage.
        /// </summary>
        private async void RunNeighborSchedulerImport()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Title = congregationData.ProgramUI.ImportNeighborCongregationsFromNWS + ProgramUIConstants.DOTS,
                Filter = ProgramUIConstants.CSV_FILES_ALL_FILES,
                Multiselect = false,
                CheckFileExists = true
            };

            if (openFileDialog.ShowDialog() == true)
            {
                try
                {
                    // The file is read on the UI thread before the worker starts, so a file that
                    // cannot be read goes to the catch block before the progress flag is raised.
                    // The text itself is not passed on; the builder gets the path.
                    string content = File.ReadAllText(openFileDialog.FileName);

                    congregationData.LogoProgressShown = true;

                    var output = await Task.Run(() =>
                    {
                        return BuildPublicSpeakersImportLog(openFileDialog.FileName);
                    });

                    congregationData.LogoProgressShown = false;

                    var dataResultViewModel = new DataResultViewModel(output);
                    var window = new file_import_popup_window
                    {
                        DataContext = dataResultViewModel,
                        Owner = Application.Current.MainWindow,
                        Width = 600,
                        Height = 650
                    };
                    window.ShowDialog();
                }
                catch (Exception ex)
                {
                    congregationData.LogoProgressShown = false;
                    // ExceptionMessage is run through the application dispatcher, which places it
                    // on the UI thread.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ExceptionMessage(ex);
                    });
                }
            }
        }
        /// <summary>
        /// Replaces neighbor congregations and their speakers with the ones in a speaker package.
        /// For each congregation in the package except the user's own, the matching stored
        /// congregation and its speakers are deleted first. The congregation is then saved again
        /// with the package's data, together with the people tied to it.
        /// </summary>
        private string BuildPublicSpeakersImportLog(string allData)
        {
            string result = string.Empty;

            string output = congregationData.ProgramUI.ImportNeighborCongregationsAndPublicSpeakers + " from NWScheduler for NWS version " +
                ProgramConstants.MAJOR_VERSION + "." + ProgramConstants.MINOR_VERSION.ToString() + Environment.NewLine;

            (result, List<PublicSpeakerCongregation> congregations, List<Person> personsList) = congregationImporter.ReadPublicSpeakerPackage(allData, congregationData);

            // ReadPublicSpeakerPackage returns a status message plus congregation and person
            // lists. The message goes into the log whether or not the read worked.
            output += result + Environment.NewLine;

            // A file the reader cannot read as a speaker package gives its message and no lists.
            if (congregations == null)
                return output;

            foreach (var item in congregations)
            {
                // Every imported congregation is marked as not shared before it is saved.
                item.Shared = false;

                // The own congregation is detected by ID, or by name compared in upper case after
                // trimming. For example, ' north ' and 'NORTH' count as the same name.
                if (item.ID == congregationData.Congregation.ID ||
                    item.Name.ToUpper().Trim() == congregationData.Congregation.Name.ToUpper().Trim())
                {
                    output += $"Congregation same as own, will not be imported: {item.Name}" + Environment.NewLine;
                }
                else
                {

                    output += $"Checking congregation: {item.Name}" + Environment.NewLine;

                    // The stored match uses the same ID-or-name rule. Only the first match is
                    // removed, together with every speaker whose CongregationID is that match's
                    // ID.
                    var congregation = congregationData.PublicSpeakerCongregationsList
                        .FirstOrDefault(x => x.ID == item.ID || item.Name.ToUpper().Trim() == x.Name.ToUpper().Trim());

                    if (congregation != null)
                    {
                        //remove existing congregation
                        congregationData.DeleteCongregation(congregation.ID);

                        //remove congregation's public speakers
                        var speakers = congregationData.PublicSpeakersList.Where(x => x.CongregationID == congregation.ID).ToList();
                        foreach (var speaker in speakers)
                        {
                            congregationData.DeleteSpeaker(speaker.ID);
                        }
                    }

                    //check if having circuit
                    // if circuit does not exist in database add it..
                    if (item.CircuitID != ProgramConstants.PUBLIC_TALK_YOUR_CIRCUIT &&
                        item.CircuitID != ProgramConstants.PUBLIC_TALK_ADMIN_CIRCUIT &&
                        congregationData.CircuitsList.Any(x => x.ID == item.CircuitID || x.Name.ToUpper().Trim() == item.CircuitName.ToUpper().Trim()) == false)
                    {
                        // A circuit is added only when the congregation's circuit ID is neither of
                        // the two reserved circuit IDs and no stored circuit has the same ID or
                        // the same name, compared case-insensitively after trimming. The new
                        // circuit keeps the ID and name from the file.
                        output += $"Congregation's circuit not found, will be added: {item.CircuitName}" + Environment.NewLine;

                        var circuit = new Circuit()
                        {
                            ID = item.CircuitID,
                            Name = item.CircuitName
                        };
                        congregationData.SaveCircuit(circuit, false);
                    }

                    //save congregation
                    congregationData.SaveCongregation(item, false);

                    //add persons
                    var people = personsList.Where(x => x.CongregationID == item.ID).ToList();
                    // Speakers are picked from the package by the imported congregation's ID. The
                    // congregation is saved under that same ID, so the speakers stay linked after
                    // a replace. Each speaker is flagged for talks away before saving.
                    foreach (var person in people)
                    {
                        output += $"Congregation's public speaker: {person.DisplayName}" + Environment.NewLine;
                        person.UseForPublicTalksAway = true;
                        congregationData.SavePublicSpeaker(person, false);
                    }
                }
            }

            return output;
        }

        public ICommand ImportNeighborCongregationsFromCSV
        {
            get
            {
                return new RelayCommand<Circuit>(RunNeighborCongregationsCsvImport);
            }
        }
        /// <summary>
        /// Picks a CSV file and runs the neighbor congregation import on a worker thread. The
        /// command parameter is passed on as the fallback circuit for new congregations.
        /// </summary>
        private async void RunNeighborCongregationsCsvImport(Circuit obj)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Title = congregationData.ProgramUI.ImportNeighborCongregations + ProgramUIConstants.DOTS,
                Filter = ProgramUIConstants.CSV_FILES_ALL_FILES,
                Multiselect = false,
                CheckFileExists = true
            };

            if (openFileDialog.ShowDialog() == true)
            {
                try
                {
                    // As in the NWScheduler import, this read only checks that the file can be
                    // read; the builder receives the path.
                    string content = File.ReadAllText(openFileDialog.FileName);

                    congregationData.LogoProgressShown = true;

                    var output = await Task.Run(() =>
                    {
                        return BuildNeighborCongregationsCsvLog(openFileDialog.FileName, obj);
                    });

                    congregationData.LogoProgressShown = false;

                    var dataResultViewModel = new DataResultViewModel(output);
                    var window = new file_import_popup_window
                    {
                        DataContext = dataResultViewModel,
                        Owner = Application.Current.MainWindow,
                        Width = 600,
                        Height = 650
                    };
                    window.ShowDialog();
                }
                catch (Exception ex)
                {
                    congregationData.LogoProgressShown = false;
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ExceptionMessage(ex);
                    });
                }
            }
        }
        /// <summary>
        /// Merges congregations from a CSV load into PublicSpeakerCongregationsList, matching by
        /// name only. Existing congregations are overwritten field by field, and new ones are
        /// created with a generated ID and a resolved circuit. The log starts with the current
        /// local time in invariant culture.
        /// </summary>
        private string BuildNeighborCongregationsCsvLog(string allData, Circuit defaultCircuit)
        {
            PublicSpeakerCongregation congregation;
            string result = string.Empty;

            string output = DateTime.Now.ToString(CultureInfo.InvariantCulture) +
                " - Import data for neighbor congregations & public speakers for NWS version " +
                ProgramConstants.MAJOR_VERSION + "." + ProgramConstants.MINOR_VERSION.ToString() + Environment.NewLine;

            List<PublicSpeakerCongregation> newCongregations = new List<PublicSpeakerCongregation>();

            (result, newCongregations) = DynamicCallSites2.LoadPublicSpeakers(allData);
            output += result + Environment.NewLine;

            output += $"Congregations & public speakers in imported file {newCongregations.Count}" + Environment.NewLine;

            foreach (var item in newCongregations)
            {
                // Matching ignores case and surrounding spaces but not IDs, so a congregation with
                // a different name in the file arrives as a new entry.
                congregation = congregationData.PublicSpeakerCongregationsList.FirstOrDefault(x => x.Name.ToUpper().Trim() == item.Name.ToUpper().Trim());

                if (congregation != null)
                {
                    output += $"Congregation updated: {congregation.Name}" + Environment.NewLine;

                    // Every field is copied even when the file's value is blank, so empty cells
                    // clear stored data. The circuit of an existing congregation is left
                    // unchanged, and the object in the list is changed directly.
                    congregation.Name = item.Name;
                    congregation.KingdomHallAddress = item.KingdomHallAddress;
                    congregation.WeekendMeetingDay = item.WeekendMeetingDay;
                    congregation.WeekendMeetingTime = item.WeekendMeetingTime;
                    congregation.COBEFirstName = item.COBEFirstName;
                    congregation.COBELastName = item.COBELastName;
                    congregation.COBEPhone = item.COBEPhone;
                    congregation.COBEEmail = item.COBEEmail;
                    congregation.PTCFirstName = item.PTCFirstName;
                    congregation.PTCLastName = item.PTCLastName;
                    congregation.PTCPhone = item.PTCPhone;
                    congregation.PTCEmail = item.PTCEmail;
                    congregation.Notes = item.Notes;
                }
                else
                {
                    // The circuit is resolved in this order: a stored circuit with the same name,
                    // then the circuit passed as the command parameter, then the own-circuit
                    // constant. For example, a row naming an unknown circuit, with no parameter
                    // given, gets PUBLIC_TALK_YOUR_CIRCUIT.
                    string circuitID = ProgramConstants.PUBLIC_TALK_YOUR_CIRCUIT;
                    var circuit = congregationData.CircuitsList.FirstOrDefault(x => x.Name.ToUpper().Trim() == item.CircuitName.ToUpper().Trim());
                    if (circuit != null)
                    {
                        circuitID = circuit.ID;
                    }
                    else
                    {
                        if (defaultCircuit != null)
                            circuitID = defaultCircuit.ID;
                    }

                    output += $"Congregation & public speaker added {item.Name}" + Environment.NewLine;

                    //save congregation
                    congregation = new PublicSpeakerCongregation()
                    {
                        ID = congregationData.CreateUniqueCongregationId(),
                        Name = item.Name,
                        CircuitID = circuitID,
                        KingdomHallAddress = item.KingdomHallAddress,
                        WeekendMeetingDay = item.WeekendMeetingDay,
                        WeekendMeetingTime = item.WeekendMeetingTime,
                        COBEFirstName = item.COBEFirstName,
                        COBELastName = item.COBELastName,
                        COBEPhone = item.COBEPhone,
                        COBEEmail = item.COBEEmail,
                        PTCFirstName = item.PTCFirstName,
                        PTCLastName = item.PTCLastName,
                        PTCPhone = item.PTCPhone,
                        PTCEmail = item.PTCEmail,
                        Notes = item.Notes
                    };
                    // Only congregation fields are copied into the new record, and its ID comes
                    // from CreateUniqueCongregationId rather than from the loaded item.
                    congregationData.SaveCongregation(congregation, false);
                }
            }

            return output;
        }


        public ICommand ImportPublicSpeakers
        {
            get
            {
                return new RelayCommand<PublicSpeakerCongregation>((p) =>
                {
                    using var _ = DiagnosticLogHelper.BeginOperation("Importing public speakers...");
                    // The chosen congregation is stored in SelectedPublicSpeakerCongregation
                    // before the dialog opens. The dialog is bound to this view model, so it works
                    // on that congregation.
                    SelectedPublicSpeakerCongregation = p;

                    ConfirmDialog8 window = new()
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    };
                    window.ShowDialog();

                    return;
                }, CanEditPublicSpeakers);
            }
        }
        /// <summary>
        /// The congregation parameter is not consulted. The command is enabled by the same
        /// registration and public talk edit rule for every congregation.
        /// </summary>
        private bool CanEditPublicSpeakers(PublicSpeakerCongregation congregation)
        {
            return congregationData.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired &&
                congregationData.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
        }
    }
}
