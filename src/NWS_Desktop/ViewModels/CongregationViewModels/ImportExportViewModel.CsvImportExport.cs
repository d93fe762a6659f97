/*
 * Imports congregation territory assignments from a CSV file and exports congregation data to CSV,
 * with the ImportExportViewModel command handlers showing the file dialogs, running the file work
 * on a background task, and reporting the outcome in message windows. While the work runs,
 * ProcessingImportExport is set to true, and each handler sets it back to false when it finishes.
 * The row builders turn a Person, PublisherReport, EmergencyContact or Duty into the typed record
 * that makes up one CSV line, using congregationData lookups for names, addresses, coordinates and
 * dates. The dialog helpers show the shared "cannot open file" warning and the import log as an
 * error.
 */
using Microsoft.Win32;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace NWS_Desktop.ViewModels.CongregationViewModels
{
    public partial class ImportExportViewModel : ObservableObject
    {
        #region Methods

        #region Import CSV

        /// <summary>
        /// Command handler for the CSV import. It is async void, so the try/catch below is what
        /// keeps a failing import from escaping the handler; the whole run sits inside a diagnostic
        /// operation scope.
        /// </summary>
        private async void ImportCSVExportManageImport(object obj)
        {
            using (DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280642357), null, null, false, false))
            {
                try
                {
                    // Only the chosen file name leaves this dialog; a cancelled dialog gives false
                    // and skips the import.
                    OpenFileDialog fileDialog = new OpenFileDialog { Filter = "|*.csv" };
                    if (fileDialog.ShowDialog().GetValueOrDefault())
                    {
                        // Set before the background task starts so the UI shows the busy state for
                        // the whole import.
                        ProcessingImportExport = true;

                        // Parsing and applying the CSV runs off the UI thread; the returned string
                        // is the import log that is shown and saved afterwards.
                        string strResult = await Task.Run(() =>
                            {
                                // A new importer is created for each run over the shared
                                // congregationData, so no parser state carries over between
                                // imports.
                                TerritoryAssignmentsCsvImportExport csvObj = new TerritoryAssignmentsCsvImportExport(congregationData);
                                return csvObj.ImportCongregationTerritoryAssignmentsFromCSV(fileDialog.FileName);
                            }
                        );


                        // The log is stored before the change notification is raised, so bound
                        // views read the new text rather than the old one.
                        ImportLog = strResult;
                        ProcessingImportExport = false;
                        RaisePropertyChanged("ImportLog");

                        // Saves the log under a title built from the two ProgramUI labels and
                        // opens it, so the user can read what the import did.
                        HelperMethods.SaveOpenImportLog(congregationData, ImportLog, $"{congregationData.ProgramUI.TerritoryAssignments} {congregationData.ProgramUI.FromCSVFile}");
                    }
                }
                catch (Exception ex)
                {
                    // Reset here as well, or a failed import would leave the view stuck in its
                    // busy state.
                    ProcessingImportExport = false;
                    // The full exception text, stack trace included, goes into the second line of
                    // the error window.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        _ = new TwoLineMessageWindow(congregationData.ProgramUI.Error, ex.ToString())
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        }.ShowDialog();
                    });
                }

                // Runs on every path (cancelled dialog, success or caught failure), so no
                // territory stays selected after an import attempt.
                SelectedTerritory = null;
            }
        }

        #endregion Import CSV

        #region Export CSV

        /// <summary>
        /// Command handler for the territory assignment CSV export. The background export returns
        /// an empty or whitespace string on success and an error text otherwise.
        /// </summary>
        private async void ExportCSVExportManageExport(object obj)
        {
            // The default file name is the current date in the user's short date format with every
            // '/' turned into '-', since a slash cannot appear in a file name, followed by " - "
            // and the congregation name.
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                FileName = $"{DateTime.Now.ToString(congregationData.Settings.ShortDateFormat).Replace('/', '-')} - {congregationData.Congregation.Name}.csv",
                DefaultExt = ".csv",
                Filter = "CSV Files|*.csv"
            };
            var result = saveFileDialog.ShowDialog();

            // A cancelled or closed dialog returns false or null; both end the export before any
            // busy state is set.
            if (!result.GetValueOrDefault())
            {
                return;
            }

            ProcessingImportExport = true;

            // Writing the file runs on a worker thread; the continuation below resumes after the
            // await, where the dialogs are created.
            var strResult = await Task.Run(() =>
            {
                return ExportTerritoryAssignmentsToCSVExecute(saveFileDialog.FileName);
            });

            ProcessingImportExport = false;

            // Any non-blank result counts as failure and is shown after the "export failed" text
            // as "Error: <result>".
            if (!string.IsNullOrWhiteSpace(strResult))
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    _ = new MessageWindow(
                    $"{congregationData.ProgramUI.ExportFailed}{Environment.NewLine}{congregationData.ProgramUI.Error + ": " + strResult}", string.Empty, string.Empty)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    }.ShowDialog();
                });
            }
            else
            {
                // The dialog result is reused: true means the user asked to open the saved file's
                // location now.
                result = new MessageDialog4(congregationData.ProgramUI.SavedSuccessfully, congregationData.ProgramUI.OpenNow, string.Empty)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog();

                // The process target is the folder that holds the file, not the file itself, so
                // with shell execute and the default verb the system's folder view opens.
                if (result.GetValueOrDefault())
                {
                    // Prepare the process that opens the folder of the saved file
                    ProcessStartInfo start = new ProcessStartInfo
                    {
                        FileName = Path.GetDirectoryName(saveFileDialog.FileName),
                        UseShellExecute = true,
                        Verb = string.Empty
                    };

                    // Run the external process
                    using (Process proc = new Process { StartInfo = start })
                    {
                        try
                        {
                            // Start can throw when the shell has no handler for the target; the
                            // catch turns that into the "computer cannot open file" message
                            // instead of an unhandled error.
                            _ = proc.Start();
                        }
                        catch (Exception)
                        {
                            // For some reason the operating system has no clue on how to
                            // open this file. Hence, give the User this obvious warning.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                _ = new MessageWindow(
                                    congregationData.ProgramUI.ComputerCannotOpenFile, string.Empty, string.Empty)
                                {
                                    Owner = Application.Current.MainWindow,
                                    DataContext = this
                                }.ShowDialog();
                            });
                        }
                    }
                }
            }
        }

        #endregion Export CSV

        #region Export Rows

        /// <summary>
        /// Builds one person row in the tuple-like record that gives the person export its column
        /// order, so the argument order below must match the generic type list exactly. Coordinates
        /// use the invariant culture, so a latitude like 51.5 is written as "51.5" and never
        /// "51,5", which would split a comma-separated field. Nullable dates become text in the
        /// user's short date format, or an empty string when unset; DateOfRemoved is passed through
        /// unformatted as DateTime?.
        /// </summary>
        private PersonRecord3<int, string, string, string, string, string, string, string, string, string, string, string, string, Gender, string, string, bool, int, int, string, GroupResponsibilities, bool, int, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, Privilege, string, bool, bool, string, PioneerStatusTypes, bool, DateTime?, bool, string, bool, string, bool, string, bool, string, bool, string, bool, string, bool, string, string,
            bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, string,
            bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool> BuildPersonRow(Person person)
        {
            (double? latitude, double? longitude) = congregationData.GetPersonCoordinates(person);

            // Returns an empty cell when no coordinate is known.
            string FormatCoordinate(double? value) => value.HasValue ? Convert.ToString(value.Value, CultureInfo.InvariantCulture) : string.Empty;
            string FormatDate(DateTime? date) => date.HasValue ? date.Value.ToString(congregationData.Settings.ShortDateFormat) : string.Empty;

            // Commas and semicolons in the address are replaced by spaces so the address cannot
            // break into extra CSV fields. The group name is looked up among the field service
            // groups including the unassigned entry, and an ID with no match gives an empty name.
            return new PersonRecord3<int, string, string, string, string, string, string, string, string, string, string, string, string, Gender, string, string, bool, int, int, string, GroupResponsibilities, bool, int, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, Privilege, string, bool, bool, string, PioneerStatusTypes, bool, DateTime?, bool, string, bool, string, bool, string, bool, string, bool, string, bool, string, bool, string, string,
                bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, string,
                bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool, bool>(
                person.ID,
                person.FirstName,
                person.MiddleName,
                person.LastName,
                person.DisplayName,
                person.PhoneHome,
                person.PhoneMobile,
                person.PhoneWork,
                congregationData.GetPersonAddress(person).Replace(',', ' ').Replace(';', ' '),
                FormatCoordinate(latitude),
                FormatCoordinate(longitude),
                person.Email,
                person.Email2,
                person.Gender,
                FormatDate(person.DOB),
                FormatDate(person.DateOfBaptism),
                person.FamilyHead,
                person.FamilyID,
                person.FieldServiceGroupID,
                congregationData.FieldServiceGroupsListWithUnassigned.FirstOrDefault(g => g.ID == person.FieldServiceGroupID) != null
                    ? congregationData.FieldServiceGroupsListWithUnassigned.FirstOrDefault(g => g.ID == person.FieldServiceGroupID).Name
                    : string.Empty,
                person.GroupResponsibility,
                person.CLMStudent,
                person.AllowedHall,
                person.Anointed,
                person.ElderlyInfirm,
                person.Child,
                person.Blind,
                person.Deaf,
                person.CustomInformation1,
                person.Incarcerated,
                person.DisableNWPAppAccess,
                person.RemovePersonalInformationFromApp,
                person.Moved,
                person.Privilege,
                FormatDate(person.DateOfPrivilege),
                person.Active,
                person.Regular,
                FormatDate(person.DateOfFirstMonth),
                person.PioneerStatus,
                person.Removed,
                person.DateOfRemoved,
                person.CustomSpiritual1,
                FormatDate(person.CustomSpiritual1Date),
                person.CustomSpiritual2,
                FormatDate(person.CustomSpiritual2Date),
                person.CustomSpiritual3,
                FormatDate(person.CustomSpiritual3Date),
                person.CustomSpiritual4,
                person.CustomSpiritual4Text,
                person.CustomSpiritual5,
                person.CustomSpiritual5Text,
                person.CustomSpiritual6,
                person.CustomSpiritual6Text,
                person.CustomSpiritual7,
                FormatDate(person.CustomSpiritual7Date),
                person.Notes,
                person.UseForChairman,
                person.UseForAuxiliaryCounselor,
                person.UseForPrayers,
                person.UseForTreasuresTalk,
                person.UseForTreasuresGems,
                person.UseForTreasuresBR,
                person.UseForApplyIC,
                person.UseForApplyRV,
                person.UseForApplyBS,
                person.UseForApplyExplaining,
                person.UseForApplyStudentTalk,
                person.UseForApplyAssistant,
                person.UseForLivingParts,
                person.UseForCBS,
                person.UseForCBSReader,
                person.UseForPublicTalksLocal,
                person.UseForPublicTalksAway,
                person.PublicTalksCanGive,
                person.UseForWeekendChairman,
                person.UseForWatchtowerReader,
                person.UseForCustomWeekendAssignment1,
                person.UseForCustomWeekendAssignment2,
                person.UseForHospitality,
                person.UseForPublicWitnessing,
                person.UseForPublicWitnessingKeyPerson,
                person.UseForConductFSGroups,
                person.UseForFSPrayers,
                person.UseForCustomFS,
                person.UseForDuty1,
                person.UseForDuty2,
                person.UseForDuty3,
                person.UseForDuty4,
                person.UseForDuty5,
                person.UseForDuty6,
                person.UseForDuty7,
                person.UseForDuty8,
                person.UseForDuty9,
                person.UseForMaintenance,
                person.UseForCleaningType1,
                person.UseForCleaningType2,
                person.UseForCleaningType3,
                person.UseForCleaningType4,
                person.UseForGardenCareType1,
                person.UseForGardenCareType2);
        }

        /// <summary>
        /// Builds a name and coordinates row. When PersonsExportFamilyHeadsOnly is set, the label
        /// is the family name found through the person's FamilyID instead of the person's display
        /// name; the coordinates are formatted in the invariant culture, and a missing value is
        /// written as an empty string.
        /// </summary>
        private GeoLocation<string, string, string> BuildPersonCoordinatesRow(Person person)
        {
            (double? latitude, double? longitude) = congregationData.GetPersonCoordinates(person);

            string FormatCoordinate(double? value) => value.HasValue ? Convert.ToString(value.Value, CultureInfo.InvariantCulture) : string.Empty;

            return new GeoLocation<string, string, string>(
                PersonsExportFamilyHeadsOnly ? congregationData.GetFamilyName(person.FamilyID) : person.DisplayName,
                FormatCoordinate(latitude),
                FormatCoordinate(longitude));
        }

        /// <summary>
        /// Tells whether any person in PersonsList matches the report's PersonID through
        /// MatchesPersonIDOrID, the same match BuildPublisherReportRow uses when it requires a
        /// person.
        /// </summary>
        private bool HasPersonForReport(PublisherReport report)
        {
            return congregationData.PersonsList.Any(p => p.MatchesPersonIDOrID(report.PersonID));
        }

        /// <summary>
        /// Builds one field service report row. The person is found with First, which throws
        /// InvalidOperationException when no person matches the report's PersonID, so
        /// HasPersonForReport is the check a caller can run before this. The date is formatted with
        /// the invariant culture, so it does not change with the machine's locale.
        /// </summary>
        private FieldServiceReport<string, string, string, bool, int?, bool, float?, int?, string> BuildPublisherReportRow(PublisherReport report)
        {
            return new FieldServiceReport<string, string, string, bool, int?, bool, float?, int?, string>(
                report.Date.ToString(StringResolver.GetString(-280911684), CultureInfo.InvariantCulture),
                congregationData.PersonsList.First(p => p.MatchesPersonIDOrID(report.PersonID)).FirstName,
                congregationData.PersonsList.First(p => p.MatchesPersonIDOrID(report.PersonID)).LastName,
                report.SharedInMinistry,
                report.BibleStudies,
                report.AP,
                report.Hours,
                report.Credit,
                report.Remarks);
        }

        /// <summary>
        /// Builds one emergency contact row. The owner's first and last name come from
        /// PersonsListHere and fall back to empty strings when no person has that ID, so a contact
        /// whose person is missing is still exported with its IDs and contact details.
        /// </summary>
        private PublisherRecord2<int, string, string, int, int, int, string, string, string, string, string, string> BuildEmergencyContactRow(EmergencyContact contact)
        {
            return new PublisherRecord2<int, string, string, int, int, int, string, string, string, string, string, string>(
                contact.PersonID,
                congregationData.PersonsListHere.FirstOrDefault(p => p.ID == contact.PersonID)?.FirstName ?? string.Empty,
                congregationData.PersonsListHere.FirstOrDefault(p => p.ID == contact.PersonID)?.LastName ?? string.Empty,
                contact.ID,
                contact.CongregationPersonID,
                contact.Order,
                contact.Name,
                contact.Email,
                contact.Mobile,
                contact.Phone,
                contact.Relationship,
                contact.Notes);
        }

        /// <summary>
        /// Builds one duty row. A duty dated on a Monday is mapped to the congregation's actual
        /// midweek meeting date, and any other date is treated as a weekend key and mapped to the
        /// weekend meeting date; both are then formatted with the user's short date format. The
        /// duty type is written both as the enum value and as its display name.
        /// </summary>
        private ServiceRecord<string, string, DutyTypes, string> BuildDutyRow(Duty duty)
        {
            string meetingDate = duty.Date.DayOfWeek == DayOfWeek.Monday
                ? HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(duty.Date, congregationData, null, 0).ToString(congregationData.Settings.ShortDateFormat)
                : HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(duty.Date, congregationData, null, null, 0, true).ToString(congregationData.Settings.ShortDateFormat);

            return new ServiceRecord<string, string, DutyTypes, string>(
                meetingDate,
                congregationData.GetPersonLabel(duty.UserID, NameFormat.Default, false),
                duty.Type,
                congregationData.GetDutyName(duty.Type));
        }

        /// <summary>
        /// Returns the category code for the territory's CategoryID, not a longer display name.
        /// </summary>
        private string GetCategoryName(Territory territory)
        {
            return congregationData.GetCategoryCode(territory.CategoryID);
        }

        /// <summary>
        /// Builds one maintenance duty row. The congregation column holds the neighbor
        /// congregation's name only when the duty is assigned to a neighbor congregation, and
        /// otherwise the own congregation's name. The completion flag is checked for the duty's
        /// task on the duty's own date, and the date uses the invariant culture.
        /// </summary>
        private TaskRecord<string, AssignToTypes, string, string, DutyTypes, string, string, bool> BuildMaintenanceDutyRow(Duty duty)
        {
            return new TaskRecord<string, AssignToTypes, string, string, DutyTypes, string, string, bool>(
                duty.Date.ToString(StringResolver.GetString(-280910309), CultureInfo.InvariantCulture),
                duty.AssignTo,
                duty.AssignTo == AssignToTypes.NeighborCongregation ? congregationData.GetCongregationNameForAssignment(duty.NeighborCongregationID, null) : congregationData.Congregation.Name,
                congregationData.GetAssigneeName(duty, NameFormat.FullName),
                duty.Type,
                congregationData.GetCategoryName(0, duty.MaintenanceTaskID),
                congregationData.GetTaskName(duty.MaintenanceTaskID),
                congregationData.IsTaskCompletedOn(duty.MaintenanceTaskID, duty.Date));
        }

        #endregion Export Rows

        #region Dialogs

        /// <summary>
        /// Shows the modal "computer cannot open file" message, owned by the main window.
        /// </summary>
        private void ShowCannotOpenFileWarning()
        {
            _ = new MessageWindow(congregationData.ProgramUI.ComputerCannotOpenFile, string.Empty, string.Empty)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();
        }

        /// <summary>
        /// Shows the current ImportLog as the second line of a modal error window, so the text
        /// shown is whatever the last import stored.
        /// </summary>
        private void ShowImportLogErrorFromImport()
        {
            _ = new TwoLineMessageWindow(congregationData.ProgramUI.Error, ImportLog)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();
        }

        /// <summary>
        /// Shows the same modal "computer cannot open file" message as ShowCannotOpenFileWarning,
        /// for use on the export path.
        /// </summary>
        private void ShowCannotOpenFileWarningForExport()
        {
            _ = new MessageWindow(congregationData.ProgramUI.ComputerCannotOpenFile, string.Empty, string.Empty)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();
        }

        /// <summary>
        /// Shows ImportLog in the modal error window, as ShowImportLogErrorFromImport does, for use
        /// on the export path.
        /// </summary>
        private void ShowImportLogErrorFromExport()
        {
            _ = new TwoLineMessageWindow(congregationData.ProgramUI.Error, ImportLog)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();
        }

        /// <summary>
        /// Shows the modal "computer cannot open file" message when a saved file cannot be opened.
        /// </summary>
        private void ShowCannotOpenFileWarningForSave()
        {
            _ = new MessageWindow(congregationData.ProgramUI.ComputerCannotOpenFile, string.Empty, string.Empty)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();
        }

        #endregion Dialogs

        #endregion Methods

    }
}
