/*
 * Imports public speakers, weekend and public-talk assignments, Life and Ministry meeting
 * schedules and duties for the congregation import/export screen. Each command getter builds a new
 * RelayCommand. The KHS variants clear SelectedImportKHSDataTypes and preselect entries in it,
 * then show ImportDataTypesDialog bound to this view model. They map the chosen entries to
 * ImportDataType values by list position and pass those, with SelectedKHSDataFileName, to
 * ImportKhsDataAsync. CSV variants parse a semicolon-separated file through
 * DataProcessor.ReadCSVFile, build Person or Assignment objects and save them through
 * congregationData once a dialog confirms. The text-based helpers match names against
 * congregationData lists, update matches in place or add new records, and return a report with one
 * line per record.
 */
using Microsoft.Win32;
using MicroMvvm;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.CongregationViews.ImportExport;
using PublicSpeakerSharing;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using static NWS_Desktop.Helpers.DiagnosticLogHelper;

namespace NWS_Desktop.ViewModels.CongregationViewModels
{
    public partial class ImportExportViewModel : ObservableObject
    {
        #region Properties
        /// <summary>
        /// Chooses a path from IsSelectedOwnKHSCongregation. For the own congregation it runs the
        /// KHS data-type dialog and import. Otherwise PromptDialog2 is shown and, if it closes with
        /// true, ImportPersonsFromFileAsync reads persons from whatever SelectedKHSDataFileName
        /// holds at that point.
        /// </summary>
        public ICommand ImportPublicSpeakersFromKHS
        {
            get
            {
                return new RelayCommand(() =>
                {
                    using IDisposable diagnosticLogContext = BeginOperation(nameof(ImportPublicSpeakersFromKHS));
                    // Cleared first, so the file name read after the dialog comes from this run
                    // and not from an earlier import.
                    SelectedKHSDataFileName = string.Empty;

                    if (IsSelectedOwnKHSCongregation)
                    {
                        SelectedImportKHSDataTypes.Clear();
                        // Preselects the entry at index 3 of KHSDataToImportTypes. The same list
                        // is used after the dialog to turn the selection back into ImportDataType
                        // values, so its order matters.
                        SelectedImportKHSDataTypes.Add(congregationData.ProgramUI.KHSDataToImportTypes.ElementAt(3));

                        var result = new ImportDataTypesDialog()
                        {
                            Owner = System.Windows.Application.Current.MainWindow,
                            DataContext = this,
                        }.ShowDialog();

                        // ShowDialog returns bool?, so comparing with true treats both false and
                        // null as a cancel, and nothing is imported.
                        if (result == true)
                        {
                            List<ImportDataType> hsDataToImportTypes = new();

                            // Each selected entry is converted through its position in
                            // KHSDataToImportTypes, so that list's order must line up with the
                            // ImportDataType enum. For example, the entry at index 3 becomes
                            // (ImportDataType)3.
                            foreach (object item in SelectedImportKHSDataTypes)
                            {
                                string dataTypeCode = item.ToString();
                                int index = congregationData.ProgramUI.KHSDataToImportTypes.IndexOf(dataTypeCode);
                                hsDataToImportTypes.Add((ImportDataType)index);
                            }

                            // The result of this call is not awaited inside the command delegate.
                            ImportKhsDataAsync(SelectedKHSDataFileName, hsDataToImportTypes);
                        }
                    }
                    else
                    {
                        // Here PromptDialog2 stands in for the data-type dialog and shares this
                        // view model as DataContext.
                        var result = new PromptDialog2()
                        {
                            Owner = System.Windows.Application.Current.MainWindow,
                            DataContext = this,
                        }.ShowDialog();

                        if (result == true)
                        {
                            ImportPersonsFromFileAsync(SelectedKHSDataFileName);
                        }
                    }
                });
            }
        }
        /// <summary>
        /// Turns each CSV row into a Person, filling names, home phone, privilege, notes and talk
        /// list from fixed column positions. After PromptDialog2 confirms, it saves a new
        /// public-speaker congregation and adds every parsed person to it.
        /// </summary>
        public ICommand ImportPublicSpeakersFromCSV
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    var openFileDialog = new OpenFileDialog
                    {
                        Filter = congregationData.ProgramUI.OpenFileDialogCSVFilter
                    };
                    // A cancelled or closed file dialog returns null or false, so the command ends
                    // without reading anything.
                    if (openFileDialog.ShowDialog() == true)
                    {
                        var fileData = new List<KeyValuePair<int, List<string>>>();

                        // The reader is disposed as soon as ReadCSVFile returns, so the file is
                        // closed before any dialog opens. The separator passed is ";".
                        using (StreamReader reader = new StreamReader(openFileDialog.FileName))
                        {
                            fileData = congregationData.DataProcessor.ReadCSVFile(reader, ";", true);
                        }

                        List<Person> congregationSpeakers = new();
                        foreach (var row in fileData)
                        {
                            Person person = new();

                            // Columns are read by fixed index up to 13, so each row needs at least
                            // 14 values. A shorter row makes the list indexer throw
                            // ArgumentOutOfRangeException and stops the whole import.
                            person.FirstName = row.Value[0];
                            person.LastName = row.Value[1];
                            person.PhoneHome = row.Value[2];
                            // Column 2 fills only the home phone; the email is left empty.
                            person.Email = string.Empty;

                            // Column 3 is lower-cased before the comparison, so "BAS" and "bas"
                            // take the same case.
                            switch (row.Value[3].ToLower())
                            {
                                case "bas":
                                    person.Privilege = Privilege.E;
                                    break;
                                default:
                                    person.Privilege = Privilege.E;
                                    break;
                            }

                            // A lower-cased match in column 10 appends a note. Every note in this
                            // loop is prefixed with Environment.NewLine, so each one starts on its
                            // own line after any existing text.
                            if (row.Value[10].ToLower() == "pien")
                            {
                                person.Notes += Environment.NewLine + "Assignment: Pioneer";
                            }

                            // Column 12 maps onto overlapping windows, so one value can add
                            // several talks. A value of 5 falls in 3..6 and 5..8 and adds ",Talk
                            // 02,Talk 03". A value of 24 falls in 21..24, 23..25 and 24..25 and
                            // adds three talks. A non-numeric value, or one outside 1..25, adds
                            // none. Each talk is appended with a leading comma.
                            if (int.TryParse(row.Value[12], out int val))
                            {
                                if (val >= 1 && val <= 4)
                                    person.PublicTalksCanGive += ",Talk 01";

                                if (val >= 3 && val <= 6)
                                    person.PublicTalksCanGive += ",Talk 02";

                                if (val >= 5 && val <= 8)
                                    person.PublicTalksCanGive += ",Talk 03";

                                if (val >= 7 && val <= 10)
                                    person.PublicTalksCanGive += ",Talk 04";

                                if (val >= 9 && val <= 12)
                                    person.PublicTalksCanGive += ",Talk 05";

                                if (val >= 11 && val <= 14)
                                    person.PublicTalksCanGive += ",Talk 06";

                                if (val >= 13 && val <= 16)
                                    person.PublicTalksCanGive += ",Talk 07";

                                if (val >= 15 && val <= 18)
                                    person.PublicTalksCanGive += ",Talk 08";

                                if (val >= 17 && val <= 20)
                                    person.PublicTalksCanGive += ",Talk 09";

                                if (val >= 19 && val <= 22)
                                    person.PublicTalksCanGive += ",Talk 10";

                                if (val >= 21 && val <= 24)
                                    person.PublicTalksCanGive += ",Talk 11";

                                if (val >= 23 && val <= 25)
                                    person.PublicTalksCanGive += ",Talk 12";

                                if (val >= 24 && val <= 25)
                                    person.PublicTalksCanGive += ",Talk 13";
                            }

                            // Column 13 is lower-cased and must equal one of the three phrases
                            // exactly. Each phrase adds one availability note, and any other text
                            // adds nothing.
                            switch (row.Value[13].ToLower())
                            {
                                case "vol timp partial":
                                    person.Notes += Environment.NewLine + "Assignment: Talks up to 2 weeks per month";
                                    break;
                                case "vol timp scurt":
                                    person.Notes += Environment.NewLine + "Assignment: Talks up to 1 week per month";
                                    break;
                                case "vol necalif":
                                    person.Notes += Environment.NewLine + "Assignment: Available only in emergency situations";
                                    break;
                                default:
                                    break;
                            }

                            congregationSpeakers.Add(person);
                        }

                        // The ID is a new Guid string on every run, so importing the same file
                        // twice gives two separate congregations with the same name.
                        PublicSpeakerCongregation selectedPublicSpeakerCongregation = new()
                        {
                            ID = Guid.NewGuid().ToString(),
                            Name = "Public Speakers",
                        };

                        bool? result = new PromptDialog2()
                        {
                            Owner = System.Windows.Application.Current.MainWindow,
                            DataContext = this,
                        }.ShowDialog();

                        // If the prompt is cancelled, the parsed persons are dropped and nothing
                        // is saved.
                        if (result == true)
                        {
                            // The congregation is saved first, and only then are the speakers
                            // added to it one by one through AddSpeaker.
                            congregationData.SaveCongregation(selectedPublicSpeakerCongregation, false);
                            foreach (Person person in congregationSpeakers)
                            {
                                selectedPublicSpeakerCongregation.AddSpeaker(person);
                            }
                        }
                    }
                });
            }
        }
        /// <summary>
        /// Merges the speakers returned by DynamicCallSites2.ImportPeople into PublicSpeakersList
        /// and builds a text report. The report holds a time-and-version header, an optional
        /// congregation line, the import's own text, and then one "Update" or "Add" line per
        /// speaker.
        /// </summary>
        string ImportPublicSpeakerList(string filePath, PublicSpeakerCongregation publicSpeakerCongregation)
        {
            Person publicSpeaker;

            // Formatted with the invariant culture in day.month.year, hour:minute order, so the
            // header reads the same whatever the user's locale.
            string result = DateTime.Now.ToString("dd.MM.yyyy, HH:mm", CultureInfo.InvariantCulture) + $" - Nas version: {ProgramConstants.MAJOR_VERSION} {ProgramConstants.MINOR_VERSION}" + Environment.NewLine;

            List<Person> tmpPublicSpeakers = new();

            // A null congregation is allowed here. It only drops this header line and is still
            // passed on to ImportPeople unchanged.
            if (publicSpeakerCongregation != null)
            {
                result += $"Import for Public Speaker Congregation (PSC): {publicSpeakerCongregation.Name}" + Environment.NewLine;
            }

            (string ResultImportHSDataBll, List<Person> TmpPublicSpeakers) resultImportHSDataBll =
                DynamicCallSites2.ImportPeople(congregationData, publicSpeakerCongregation, filePath);

            result += resultImportHSDataBll.ResultImportHSDataBll;
            // The tuple's second item replaces the empty list created above. Its persons drive the
            // merge loop below.
            tmpPublicSpeakers = resultImportHSDataBll.TmpPublicSpeakers;

            result += Environment.NewLine;

            foreach (Person tmpPS in tmpPublicSpeakers)
            {
                // A speaker counts as existing when CongregationID is equal and both names match
                // after Trim and ToUpper. For example, " abc " and "ABC" are treated as the same
                // name. If several stored speakers match, the first one is updated.
                publicSpeaker = congregationData.PublicSpeakersList.FirstOrDefault(dt => dt.CongregationID == tmpPS.CongregationID && dt.FirstName.ToUpper().Trim() == tmpPS.FirstName.ToUpper().Trim() && dt.LastName.ToUpper().Trim() == tmpPS.LastName.ToUpper().Trim());

                if (publicSpeaker != null)
                {
                    result += $"Update speaker (FirstName + LastName): {tmpPS.FirstName} {tmpPS.LastName}" + Environment.NewLine;

                    // The stored object is updated field by field rather than replaced, so its ID
                    // and any property not listed here keep their old values.
                    publicSpeaker.FirstName = tmpPS.FirstName;
                    publicSpeaker.LastName = tmpPS.LastName;
                    publicSpeaker.PhoneHome = tmpPS.PhoneHome;
                    publicSpeaker.PhoneMobile = tmpPS.PhoneMobile;
                    publicSpeaker.Email = tmpPS.Email;
                    publicSpeaker.Privilege = tmpPS.Privilege;
                    publicSpeaker.PublicTalksCanGive = tmpPS.PublicTalksCanGive;
                    publicSpeaker.AwayFrequencyPeriod = tmpPS.AwayFrequencyPeriod;
                    publicSpeaker.PublicNotes = tmpPS.PublicNotes;
                    publicSpeaker.Notes = tmpPS.Notes;
                }
                else
                {
                    result += $"Add speaker (FirstName + LastName): {tmpPS.FirstName} {tmpPS.LastName}" + Environment.NewLine;

                    // Speakers with no match are added as new records through SavePublicSpeaker.
                    congregationData.SavePublicSpeaker(tmpPS, false);
                }
            }

            return result;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Resolves a name from imported text into a weekend assignment for the given date, type
        /// and group, and returns a one-line report. Blank or whitespace input returns an empty
        /// string and changes nothing.
        /// </summary>
        string ImportAssignmentFromText(DateTime date, int weekDayType, AssignmentTypes assignmentType, string speakerFirstNameAndLastName)
        {
            if (string.IsNullOrWhiteSpace(speakerFirstNameAndLastName))
            {
                return string.Empty;
            }

            speakerFirstNameAndLastName = speakerFirstNameAndLastName.Trim();
            // Tries "LastName FirstName" first, then "FirstName LastName". The comparison is exact
            // and case-sensitive, and only the input is trimmed.
            Person publicSpeaker = congregationData.PersonsList.FirstOrDefault(dt => dt.LastName + " " + dt.FirstName == speakerFirstNameAndLastName);
            if (publicSpeaker is null)
            {
                publicSpeaker = congregationData.PersonsList.FirstOrDefault(dt => dt.FirstName + " " + dt.LastName == speakerFirstNameAndLastName);
            }

            // Field service groups are searched only when no person matched, and other groups only
            // when neither matched. A person whose name equals a group name therefore wins.
            FieldServiceGroup fieldServiceGroup = publicSpeaker == null ? congregationData.FieldServiceGroupsList.FirstOrDefault(dt => dt.Name == speakerFirstNameAndLastName) : null;
            OtherGroup otherGroup = publicSpeaker == null && fieldServiceGroup == null ? congregationData.OtherGroupsList.FirstOrDefault(dt => dt.Name == speakerFirstNameAndLastName) : null;
            // These defaults stand when nothing matched: the assignment becomes free text holding
            // the trimmed input.
            AssignToTypes assignedTo = AssignToTypes.FreeText;
            int assignedID = 0;
            string assignedName = speakerFirstNameAndLastName;

            if (publicSpeaker != null)
            {
                assignedTo = AssignToTypes.Person;
                assignedID = publicSpeaker.ID;
                // For a linked target the name is cleared, because UserID together with AssignTo
                // identifies it instead.
                assignedName = string.Empty;
            }
            else if (fieldServiceGroup != null)
            {
                assignedTo = AssignToTypes.FieldServiceGroup;
                assignedID = fieldServiceGroup.ID;
                assignedName = string.Empty;
            }
            else if (otherGroup != null)
            {
                assignedTo = AssignToTypes.OtherGroup;
                assignedID = otherGroup.ID;
                assignedName = string.Empty;
            }

            // An existing assignment is found by date, type and LanguageGroupID, with weekDayType
            // stored as the LanguageGroupID. Only the first match is used.
            var foundAssignment = congregationData.AssignmentsList.FirstOrDefault(dt => dt.Date == date && dt.Type == assignmentType && dt.LanguageGroupID == weekDayType);
            // A new assignment gets an ID from GenerateUniqueAssignmentId only when no match was
            // found. A found one keeps its ID.
            Assignment tmpAssignment = foundAssignment ?? new Assignment()
            {
                ID = congregationData.GenerateUniqueAssignmentId(),
                Date = date,
                Type = assignmentType,
                LanguageGroupID = weekDayType,
            };

            // The assign-to fields are written in both cases, so a found assignment is changed in
            // place.
            tmpAssignment.AssignTo = assignedTo;
            tmpAssignment.UserID = assignedID;
            tmpAssignment.UserName = assignedName;

            // Only a newly built assignment goes through SaveAssignment. An updated one is already
            // part of AssignmentsList.
            if (foundAssignment == null)
            {
                congregationData.SaveAssignment(tmpAssignment, false);
            }

            // Five types get fixed labels. Any other type falls back to its enum name.
            var typeLabel = assignmentType switch
            {
                AssignmentTypes.Chairman => "Chairman",
                AssignmentTypes.WatchtowerReader => "Watchtower Reader",
                AssignmentTypes.CustomWeekend1 => "Public Talk",
                AssignmentTypes.CustomWeekend2 => "Watchtower",
                AssignmentTypes.Hospitality => "Hospitality",
                _ => assignmentType.ToString(),
            };

            // The report says "Imported" for a new assignment and "Updated" for an existing one.
            return $"Weekend assignment: {(foundAssignment == null ? "Imported" : "Updated")} - {typeLabel}" + Environment.NewLine;
        }

        /// <summary>
        /// Starts a KHS import with the entries at index 3 and index 10 preselected. It also resets
        /// the selected speaker congregation first.
        /// </summary>
        private void ImportPublicTalksFromKHSData()
        {
            using IDisposable diagnosticLogContext = BeginOperation(nameof(ImportPublicTalksFromKHSData));
            // Cleared so that a congregation chosen in an earlier import is not carried into this
            // one.
            SelectedPublicSpeakerCongregation = null;
            SelectedKHSDataFileName = string.Empty;

            SelectedImportKHSDataTypes.Clear();
            SelectedImportKHSDataTypes.Add(congregationData.ProgramUI.KHSDataToImportTypes.ElementAt(3));
            SelectedImportKHSDataTypes.Add(congregationData.ProgramUI.KHSDataToImportTypes.ElementAt(10));

            var result = new ImportDataTypesDialog()
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this,
            }.ShowDialog();

            // A null or false result from the dialog cancels the import.
            if (result == true)
            {
                List<ImportDataType> hsDataToImportTypes = new();

                foreach (object item in SelectedImportKHSDataTypes)
                {
                    string dataTypeCode = item.ToString();
                    int index = congregationData.ProgramUI.KHSDataToImportTypes.IndexOf(dataTypeCode);
                    hsDataToImportTypes.Add((ImportDataType)index);
                }

                ImportKhsDataAsync(SelectedKHSDataFileName, hsDataToImportTypes);
            }
        }

        public ICommand ImportPublicTalkScheduleFromCSV
        {
            get
            {
                // Each read of the property returns a new command bound to
                // RunImportPublicTalkScheduleFromCSV.
                return new RelayCommand(RunImportPublicTalkScheduleFromCSV);
            }
        }
        /// <summary>
        /// Reads a CSV with a date in column 0, a public-talk name in column 2 and a reader name in
        /// column 3. Each row with a parseable date yields two assignments for language group 0.
        /// One target chosen in WindowAssignTo is then applied to all of them before each is saved.
        /// </summary>
        private async void RunImportPublicTalkScheduleFromCSV()
        {
            var openFileDialog = new OpenFileDialog
            {
                Filter = congregationData.ProgramUI.OpenFileDialogCSVFilter
            };

            if (openFileDialog.ShowDialog() == true) // Do the import
            {
                var fileData = new List<KeyValuePair<int, List<string>>>();

                // Read the file
                using (StreamReader reader = new StreamReader(openFileDialog.FileName))
                {
                    fileData = congregationData.DataProcessor.ReadCSVFile(reader, ";", true);
                }

                List<Assignment> assignments = new();
                foreach (KeyValuePair<int, List<string>> row in fileData)
                {
                    // DateTime.TryParse uses the current culture. A row whose first column is not
                    // a date, such as a header line, is skipped without a report line.
                    if (DateTime.TryParse(row.Value[0], out DateTime date))
                    {
                        Assignment customAssignment;

                        // The name from the file lasts only until the loop below, which overwrites
                        // UserName for each of the four handled target types.
                        customAssignment = new Assignment()
                        {
                            Date = date,
                            Type = AssignmentTypes.CustomWeekend1,
                            LanguageGroupID = 0,
                            UserName = row.Value[2],
                        };
                        assignments.Add(customAssignment);

                        customAssignment = new Assignment()
                        {
                            Date = date,
                            Type = AssignmentTypes.WatchtowerReader,
                            LanguageGroupID = 0,
                            UserName = row.Value[3],
                        };
                        assignments.Add(customAssignment);
                    }
                }

                WindowAssignTo assignTo = new()
                {
                    Owner = System.Windows.Application.Current.MainWindow,
                };

                var result = assignTo.ShowDialog();
                // Null or false both count as cancel, and none of the parsed assignments is saved.
                if (result == null || ((bool)result) == false)
                {
                    return;
                }

                // Gives the label for the report header. Any value other than the three linked
                // kinds reads "Free Text".
                var typeLabel = assignTo.ResultAssignToType switch
                {
                    AssignToTypes.Person => "Person",
                    AssignToTypes.FieldServiceGroup => "Field Service Group",
                    AssignToTypes.OtherGroup => "Other Group",
                    _ => "Free Text",
                };

                string resultText = $"Date: {DateTime.Now:yyyy-MM-dd HH:mm:ss}, Version: {ProgramConstants.MAJOR_VERSION} {ProgramConstants.MINOR_VERSION}, Selection: Assign To {typeLabel}" + Environment.NewLine;

                foreach (Assignment customAssignment in assignments)
                {
                    Person person;
                    switch (assignTo.ResultAssignToType)
                    {
                        case AssignToTypes.Person:
                            // The person is looked up by the ID picked in the dialog, and that
                            // person's ID is then stored. Every imported row gets the same person.
                            person = congregationData.PersonsList.FirstOrDefault(dt => dt.ID == assignTo.ResultLookupAssignToID)!;
                            customAssignment.AssignTo = AssignToTypes.Person;
                            customAssignment.UserID = person.ID;
                            customAssignment.UserName = "";
                            break;
                        // Group IDs are copied straight from the dialog result without a lookup in
                        // the group lists.
                        case AssignToTypes.FieldServiceGroup:
                            customAssignment.AssignTo = AssignToTypes.FieldServiceGroup;
                            customAssignment.UserID = assignTo.ResultLookupAssignToID;
                            customAssignment.UserName = "";
                            break;
                        case AssignToTypes.OtherGroup:
                            customAssignment.AssignTo = AssignToTypes.OtherGroup;
                            customAssignment.UserID = assignTo.ResultLookupAssignToID;
                            customAssignment.UserName = "";
                            break;
                        // In free-text mode every assignment receives the same text from the
                        // dialog, and UserID 0 marks it as unlinked.
                        case AssignToTypes.FreeText:
                            customAssignment.AssignTo = AssignToTypes.FreeText;
                            customAssignment.UserID = 0;
                            customAssignment.UserName = assignTo.ResultAssignToText;
                            break;
                    }

                    var typeLabel2 = customAssignment.Type switch
                    {
                        AssignmentTypes.Chairman => "Chairman",
                        AssignmentTypes.WatchtowerReader => "Watchtower Reader",
                        AssignmentTypes.CustomWeekend1 => "Public Talk",
                        AssignmentTypes.CustomWeekend2 => "Watchtower",
                        AssignmentTypes.Hospitality => "Hospitality",
                        _ => customAssignment.ToString(),
                    };

                    // Adds one report line per assignment. For linked targets UserName was just
                    // cleared, so the line ends right after "to".
                    resultText += $"{customAssignment.Date:yyyy-MM-dd} - {typeLabel2} to {customAssignment.UserName}" + Environment.NewLine;
                    // Assignments are saved one at a time inside the loop, after their report line
                    // is written.
                    congregationData.SaveAssignment(customAssignment, false);
                }

                // The full report is shown once, after all assignments have been saved.
                ShowInformation(resultText);
            }
        }

        public ICommand ImportPublicTalksFromKHS
        {
            get
            {
                return new RelayCommand(ImportPublicTalksFromKHSData);
            }
        }

        /// <summary>
        /// Opens ConfirmWindow2 bound to this view model. The command is enabled only while
        /// CanEditPublicTalkSchedule returns true.
        /// </summary>
        public ICommand ImportPublicTalkSchedule
        {
            get
            {
                return new RelayCommand(() =>
                {
                    using IDisposable diagnosticLogContext = BeginOperation(nameof(ImportPublicTalkSchedule));
                    new ConfirmWindow2()
                    {
                        Owner = System.Windows.Application.Current.MainWindow,
                        DataContext = this,
                    }.ShowDialog();
                }, CanEditPublicTalkSchedule);
            }
        }
        /// <summary>
        /// Acts as the command's CanExecute. It needs a program status other than Expired and Edit
        /// access to the public talk schedule, and both must hold.
        /// </summary>
        bool CanEditPublicTalkSchedule()
        {
            return congregationData.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && congregationData.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
        }

        public ICommand ImportPublicTalkScheduleFromTa1ks
        {
            get
            {
                return new RelayCommand(RunImportPublicTalkScheduleFromTa1ks);
            }
        }
        /// <summary>
        /// Asks for two files one after the other, and cancelling either dialog ends the command.
        /// The first file is read as a list of dates, the second as PublicTalkScheduleCSVRecord
        /// entries. A message box is shown at the end.
        /// </summary>
        private async void RunImportPublicTalkScheduleFromTa1ks()
        {
            var openFileDialogExcel = new OpenFileDialog
            {
                DefaultExt = ".csv",
                Filter = "All Files (*.*)|*.*"
            };
            // Negating "== true" treats both null and false as a cancel.
            if (!(openFileDialogExcel.ShowDialog() == true))
            {
                return;
            }

            var openFileDialogCSV = new OpenFileDialog
            {
                DefaultExt = ".csv",
                Filter = "All Files (*.*)|*.*"
            };

            if (!(openFileDialogCSV.ShowDialog() == true))
            {
                return;
            }

            var fileDataExcel = new List<DateTime>();
            fileDataExcel = congregationData.DataProcessor.ReadCSVFileTA1KSCouncilWeekends(openFileDialogExcel.FileName);

            var fileDataCSV = new List<PublicTalkScheduleCSVRecord>();
            fileDataCSV = congregationData.DataProcessor.ReadPublicTalkScheduleCSVFileTA1KSCouncilWeekends(openFileDialogCSV.FileName);

            // OrderBy is a stable sort, so records with equal dates keep their order from the
            // file.
            fileDataCSV = fileDataCSV.OrderBy(dt => dt.Date).ToList();

            new InformationMessageBox("dasdas")
            {
                Owner = System.Windows.Application.Current.MainWindow
            }.ShowDialog();
        }

        /// <summary>
        /// Opens ConfirmDialog3 bound to this view model. The command is gated by
        /// CanEditCLMSchedule.
        /// </summary>
        public ICommand ImportCLMSchedule
        {
            get
            {
                return new RelayCommand(() =>
                {
                    using IDisposable diagnosticLogContext = BeginOperation(nameof(ImportCLMSchedule));
                    new ConfirmDialog3()
                    {
                        Owner = System.Windows.Application.Current.MainWindow,
                        DataContext = this,
                    }.ShowDialog();
                }, CanEditCLMSchedule);
            }
        }
        /// <summary>
        /// Same rule as CanEditPublicTalkSchedule, but it checks Edit access to the Life and
        /// Ministry meeting schedule instead.
        /// </summary>
        bool CanEditCLMSchedule()
        {
            return congregationData.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && congregationData.UserAccess.ScheduleLifeAndMinistryMeetingAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Runs the KHS import with only the entry at index 9 preselected. Selected entries map to
        /// ImportDataType by position, as in the other KHS commands.
        /// </summary>
        public ICommand ImportCLMScheduleFromKHS
        {
            get
            {
                return new RelayCommand(() =>
                {
                    using IDisposable diagnosticLogContext = BeginOperation(nameof(ImportCLMScheduleFromKHS));
                    SelectedKHSDataFileName = string.Empty;
                    SelectedImportKHSDataTypes.Clear();
                    SelectedImportKHSDataTypes.Add(congregationData.ProgramUI.KHSDataToImportTypes.ElementAt(9));

                    bool? result = new ImportDataTypesDialog()
                    {
                        Owner = System.Windows.Application.Current.MainWindow,
                        DataContext = this,
                    }.ShowDialog();

                    if (result == true)
                    {
                        List<ImportDataType> hsDataToImportTypes = new();

                        foreach (object item in SelectedImportKHSDataTypes)
                        {
                            string dataTypeCode = item.ToString();
                            int index = congregationData.ProgramUI.KHSDataToImportTypes.IndexOf(dataTypeCode);

                            hsDataToImportTypes.Add((ImportDataType)index);
                        }

                        ImportKhsDataAsync(SelectedKHSDataFileName, hsDataToImportTypes);
                    }
                });
            }
        }
        /// <summary>
        /// After ImportFromCLMExplorer closes with true, im2018 builds a list of months from
        /// DefaultMeetingWeekDate. Each month goes to ExportSchedule. Only when that returns true
        /// does ExportData write under AppPathRoot, with a message carrying the schedule's
        /// LastModifiedTime.
        /// </summary>
        public ICommand ImportCLMScheduleFromCLMExplorer
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    var folderBrowserDialog = new ImportFromCLMExplorer
                    {
                        Owner = System.Windows.Application.Current.MainWindow,
                        DataContext = this,
                    };

                    var result = folderBrowserDialog.ShowDialog();

                    if (result != true)
                    {
                        return;
                    }

                    // Declared outside the loop; ExportSchedule fills it through its out parameter
                    // on each pass.
                    Theocraticmonth existingCLMSchedulePath;
                    List<Theocraticmonth> theocraticmonths = ImportStudentAssignmentScheduleClassCLMExplorer.im2018(congregationData.ProgramUI.DefaultMeetingWeekDate);
                    foreach (Theocraticmonth theocraticmonth in theocraticmonths)
                    {
                        if (DataExportMeetingsSchedule.ExportSchedule(theocraticmonth, congregationData.AppPathRoot, out existingCLMSchedulePath))
                        {
                            // A false return from ExportData shows ErrorMessage through
                            // Skeleton.ShowError and then moves on to the next month.
                            if (!congregationData.ExportData(congregationData.AppPathRoot, $"Schedule for Life and Ministry Meeting updated from CLM Explorer Export. LastModifiedTime: {DateTime.Now}.\n{existingCLMSchedulePath.LastModifiedTime:yyyy-MM-dd HH:mm:ss}."))
                            {
                                Skeleton.ShowError(congregationData.ProgramStatus, nameof(congregationData.ExportData) + "()", congregationData.ErrorMessage);
                            }
                        }
                    }
                });
            }
        }

        public ICommand ImportCLMScheduleFromCSV
        {
            get
            {
                return new RelayCommand(RunImportCLMScheduleFromCSV);
            }
        }
        /// <summary>
        /// Shows window_myMeetingsCLMSchedule bound to this view model. If it closes with true, a
        /// completion message is shown with that window as its owner.
        /// </summary>
        private async void RunImportCLMScheduleFromCSV()
        {
            window_myMeetingsCLMSchedule window_MyMeetingsCLMSchedule = new()
            {
                ShowInTaskbar = false,
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this
            };

            if ((bool)window_MyMeetingsCLMSchedule.ShowDialog())
            {
                new InformationMessageBox("Import of the Life and Ministry Meeting Schedule finished.")
                {
                    Owner = window_MyMeetingsCLMSchedule
                }.ShowDialog();
            }
        }

        /// <summary>
        /// Parses the file with DynamicCallSites2.ParseRecords using SelectedDateFormat and turns
        /// each record into a CLM assignment. The report starts with a header, the parser's text
        /// and the record count. It then adds a line for each record that was skipped, added,
        /// updated or left unchanged.
        /// </summary>
        string ImportCLMScheduleFromText(string filePath)
        {
            string resultText = DateTime.Now.ToString("dd.MM.yyyy, HH:mm", CultureInfo.InvariantCulture) + $" - Version: {ProgramConstants.MAJOR_VERSION} {ProgramConstants.MINOR_VERSION}" + Environment.NewLine;

            Dictionary<string, List<MidweekMeetingData>> midweekMeetingData = new();

            (string parseResult, List<PersonRecord> records) = DynamicCallSites2.ParseRecords(filePath, SelectedDateFormat);
            resultText += parseResult + Environment.NewLine;
            resultText += "Records: " + records.Count + Environment.NewLine;

            foreach (PersonRecord record in records)
            {
                // A default DateTime marks a record without a usable date. Its date is written to
                // the report and the record is skipped.
                if (record.Date == default(DateTime))
                {
                    resultText += "Date: " + record.Date.ToString() + Environment.NewLine;
                    continue;
                }

                // The meeting date is taken from GetNextWeekday with Monday, starting five days
                // before the record's date. Records within the same week therefore share the
                // Monday key used below.
                DateTime meetingDate = HelperMethods.GetNextWeekday(record.Date.AddDays(-5), DayOfWeek.Monday);
                // Enum.TryParse also accepts numeric text, so the IsDefined check sends numbers
                // that name no member, such as "999", to Unknown as well.
                if (!Enum.TryParse(record.GetNotes(), out PartTypes partType) || !Enum.IsDefined(typeof(PartTypes), partType))
                {
                    partType = PartTypes.Unknown;
                }

                // Records with an unknown part type write the raw notes text to the report and are
                // skipped.
                if (partType == PartTypes.Unknown)
                {
                    resultText += "Part type: " + record.GetNotes() + Environment.NewLine;
                    continue;
                }

                // The person is matched by exact DisplayName in PersonsListHere. A record with no
                // match is reported by name and skipped.
                Person person = congregationData.PersonsListHere.FirstOrDefault(dt => dt.DisplayName == record.PersonName);
                if (person == null)
                {
                    resultText += "Person: " + record.PersonName + Environment.NewLine;
                    continue;
                }

                // GetRank is used as the language group ID here. The same value keys the schedule
                // check and the assignment lookup below.
                OtherGroup languageGroup = congregationData.LanguageGroupsMidweekMeeting.FirstOrDefault(dt => dt.ID == record.GetRank());
                if (languageGroup == null)
                {
                    resultText += "Languge Group: " + record.GetRank() + Environment.NewLine;
                    continue;
                }

                // Loaded midweek data is cached by language code for the rest of this call, so
                // each language's data is loaded at most once per file.
                if (!midweekMeetingData.ContainsKey(languageGroup.LanguageCode))
                {
                    midweekMeetingData[languageGroup.LanguageCode] = DataFileLoader.LoadMidweekMeetingData(languageGroup.LanguageCode);
                }

                // The schedule for that week and group must be ensured before any assignment is
                // touched. Its result text is added to the report whether it succeeds or fails,
                // and on failure the record is skipped.
                if (!DataImporterCLMExplorer.EnsureCongregationSchedule(congregationData, meetingDate, record.GetRank(), languageGroup.LanguageCode, midweekMeetingData[languageGroup.LanguageCode], SelectedDateFormat, out CLMSchedule _, out string scheduleResult))
                {
                    resultText += scheduleResult;
                    continue;
                }

                resultText += scheduleResult;

                string assignmentText = $"{meetingDate.ToString(congregationData.Settings.ShortDateFormat)} - {partType} - School {record.School} - Language Group {record.GetRank()}" + Environment.NewLine;

                // The lookup key is date, language group and part type; School is not part of it.
                // Two records that differ only in School therefore land on the same assignment,
                // and the second one only changes its PersonID.
                CLMAssignment matchingAssignment = congregationData.CLMAssignmentsList.FirstOrDefault(dt => dt.Date == meetingDate && dt.LanguageGroupID == record.GetRank() && dt.PartType == partType);
                if (matchingAssignment != null)
                {
                    // Only PersonID is changed on a match, and the School stored on it stays as it
                    // was.
                    if (matchingAssignment.PersonID != person.ID)
                    {
                        resultText += "Updated: " + assignmentText;
                        matchingAssignment.PersonID = person.ID;
                    }
                    else
                    {
                        resultText += "Unchanged: " + assignmentText;
                    }
                }
                else
                {
                    resultText += "Added: " + assignmentText;

                    // New CLM assignments take their ID from GenerateUniqueId and keep the school
                    // and group from the record.
                    var newCustomAssignment = new CLMAssignment()
                    {
                        ID = congregationData.GenerateUniqueId(),
                        Date = meetingDate,
                        PartType = partType,
                        PersonID = person.ID,
                        School = record.School,
                        LanguageGroupID = record.GetRank()
                    };

                    // New assignments are stored through UpsertAssignment. Matched ones were
                    // already changed in place above.
                    congregationData.UpsertAssignment(newCustomAssignment, false);
                }
            }

            return resultText;
        }

        public ICommand ImportDuties
        {
            // Each read returns a new command that opens the duties dialog, gated by
            // CanImportDuties.
            get { return new RelayCommand(ShowImportDutiesDialog, CanImportDuties); }
        }
        /// <summary>
        /// Needs a program status other than Expired and Edit access to the duties schedule; both
        /// must hold.
        /// </summary>
        bool CanImportDuties()
        {
            return congregationData.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && congregationData.UserAccess.ScheduleDutiesAccess == ViewAccessTypes.Edit;
        }
        void ShowImportDutiesDialog()
        {
            using IDisposable diagnosticLogContext = BeginOperation(nameof(ShowImportDutiesDialog));

            // The dialog shares this view model as DataContext, so its bindings reach the import
            // commands in this class.
            new DutiesDialog()
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this,
            }.ShowDialog();
        }

        /// <summary>
        /// Runs the KHS import with only the entry at index 11 preselected. Selected entries map to
        /// ImportDataType by position, as in the other KHS commands.
        /// </summary>
        public ICommand ImportDutiesFromKHS
        {
            get
            {
                return new RelayCommand(() =>
                {
                    using IDisposable diagnosticLogContext = BeginOperation(nameof(ImportDutiesFromKHS));
                    SelectedKHSDataFileName = string.Empty;
                    SelectedImportKHSDataTypes.Clear();
                    SelectedImportKHSDataTypes.Add(congregationData.ProgramUI.KHSDataToImportTypes.ElementAt(11));

                    bool? result = new ImportDataTypesDialog()
                    {
                        Owner = System.Windows.Application.Current.MainWindow,
                        DataContext = this,
                    }.ShowDialog();

                    // A false or null result from the dialog ends the command without importing.
                    if (result == true)
                    {
                        List<ImportDataType> hsDataToImportTypes = new();

                        foreach (object item in SelectedImportKHSDataTypes)
                        {
                            string dataTypeCode = item.ToString();
                            int index = congregationData.ProgramUI.KHSDataToImportTypes.IndexOf(dataTypeCode);

                            hsDataToImportTypes.Add((ImportDataType)index);
                        }

                        ImportKhsDataAsync(SelectedKHSDataFileName, hsDataToImportTypes);
                    }
                });
            }
        }

        public ICommand ImportDutiesFromCSV
        {
            get
            {
                // Each read returns a new command bound to RunImportDutiesFromCSV.
                return new RelayCommand(RunImportDutiesFromCSV);
            }
        }

        private async void RunImportDutiesFromCSV()
        {
        }
        #endregion
    }
}
