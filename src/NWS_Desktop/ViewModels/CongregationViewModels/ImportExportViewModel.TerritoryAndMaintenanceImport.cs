/*
 * Provides the import commands of the import/export screen: a report builder for dated duty
 * records, and handlers that load territories, territory addresses, maintenance categories, tasks
 * and assignments. The file handlers share one sequence: refuse an Expired program or missing Edit
 * access, show a dialog bound to a fresh ImportFromModel, stop on an empty path, raise AppState's
 * busy flags, run the import on a thread-pool task, store the returned text in ImportLog, then
 * clear busy and show file_import_popup_window bound to this view model. The
 * TerritoryHelperAPIClientHelper handlers instead fetch remote data and check the congregation ID
 * and Key before importing.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.UI_Objects;
using PublicSpeakerSharing;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using static NWS_Desktop.Helpers.DiagnosticLogHelper;

namespace NWS_Desktop.ViewModels.CongregationViewModels
{
    // Data Import and Export ViewModel
    public partial class ImportExportViewModel : ObservableObject
    {
        #region Complex ICommands

        #region Duties

        /// <summary>
        /// Builds a readable summary of a duty import: reads dated person records, moves each date
        /// to the start of its duty period, and creates or reassigns one duty per period and type. Records
        /// with a bad date, an unknown duty type or an unmatched person are only reported, never
        /// saved.
        /// </summary>
        private string ImportDuties2(string updateFileString)
        {
            // The report header is the local time in a fixed invariant pattern, so the stamp reads
            // the same under any culture, followed by the MAJOR.MINOR program version.
            string updateUpdateString = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) +
               "\r\nProgram Version: " + ProgramConstants.MAJOR_VERSION + "." + ProgramConstants.MINOR_VERSION.ToString() + Environment.NewLine;

            // Both are reassigned for each record in the loop below; neither keeps a value from
            // one record to the next that the code reads.
            Person person;
            Duty duty;
            string errors = string.Empty;
            List<PersonDateRecord2> dutyRecords = new List<PersonDateRecord2>();

            (errors, dutyRecords) = DynamicCallSites2.ReadRecords(updateFileString, SelectedDateFormat);
            // ReadRecords hands back an error text and the parsed records, and receives
            // SelectedDateFormat for reading dates. The error text is copied into the report
            // whole, with a newline after it even when it is empty.
            updateUpdateString += errors + Environment.NewLine;
            // The count covers every record returned, including ones the loop rejects, so it can
            // be larger than the number of duties created or changed.
            updateUpdateString += "Records Found: " + dutyRecords.Count.ToString() + Environment.NewLine;

            // Each record adds one outcome line to the report (assigned, changed, unchanged, or a
            // rejection reason), plus a rename line first when its note differs from the stored
            // name of its duty type.
            foreach (PersonDateRecord2 dutyRecord in dutyRecords)
            {
                // A record whose Date is DateTime.MinValue, the default, is treated as unreadable
                // and reported as 'Date not Valid - 2' without further work.
                if (dutyRecord.Date != default(DateTime))
                {
                    // The period date starts at the default so the guard further down can tell
                    // whether the weekday search produced a date.
                    DateTime dutyDate = default(DateTime);

                    // Make Saturday if
                    if (congregationData.CongregationSchedule.DutiesAssignByPeriod == (int)ScheduleGroupings.Meeting)
                    {
                        // With meeting grouping, weekend dates and weekday dates get separate
                        // periods: dates that IsWeekend accepts snap to a Saturday, all others to
                        // a Monday.
                        if (HelperMethods.IsWeekend(dutyRecord.Date))
                        {
                            // Starting the Saturday search two days back keeps a weekend date
                            // inside its own weekend: a Sunday starts from the Friday before and a
                            // Saturday from the Thursday before, and the next Saturday from either
                            // is that same weekend's Saturday.
                            dutyDate = HelperMethods.GetNextWeekday(dutyRecord.Date.AddDays(-2), DayOfWeek.Saturday);
                        }
                        else
                        {
                            // Starting six days back and seeking Monday lands on the Monday of the
                            // date's own week: a Wednesday starts from the Thursday before and
                            // reaches that week's Monday, while a Monday starts from the Tuesday
                            // before and reaches itself.
                            dutyDate = HelperMethods.GetNextWeekday(dutyRecord.Date.AddDays(-6), DayOfWeek.Monday);
                        }
                    }
                    else
                    {
                        // With any grouping other than Meeting, weekend dates take this Monday
                        // search too rather than the Saturday one.
                        dutyDate = HelperMethods.GetNextWeekday(dutyRecord.Date.AddDays(-6), DayOfWeek.Monday);
                    }

                    // Records that get this far but end with a default period date are reported as
                    // 'Date not Valid' with the record's raw date.
                    if (dutyDate != default(DateTime))
                    {
                        DutyTypes dutyType = DutyTypes.Unknown;
                        // Enum.TryParse accepts member names and numeric text alike, so a Type of
                        // '999' parses; IsDefined then rejects numbers with no matching member.
                        // TryParse is called without ignoreCase, so the name must match in case.
                        // Either failure leaves Unknown.
                        if (!Enum.TryParse(dutyRecord.Type, out dutyType) || !Enum.IsDefined(typeof(DutyTypes), dutyType))
                        {
                            dutyType = DutyTypes.Unknown;
                        }

                        // Unknown doubles as the rejection marker, so a record whose Type
                        // literally names Unknown is reported as not valid as well.
                        if (dutyType != DutyTypes.Unknown)
                        {
                            // Attempt to find existing Person
                            person = congregationData.PersonsListHere.FirstOrDefault(id => id.FullName == dutyRecord.PersonName);
                            // The lookup compares FullName with PersonName exactly, so a
                            // difference in case or spacing gives 'Person Not Found'. When two
                            // people share a full name, the first in PersonsListHere is used.
                            if (person != null)
                            {
                                // The record's note is treated as the display name of its duty
                                // type: when it differs from the stored name, the stored name is
                                // replaced and the report shows the old name and the note. Later
                                // records of the same type with another note rename it again, so
                                // the last one read sets the final name.
                                string oldDutyType = congregationData.GetDutyName(dutyType);
                                if (oldDutyType != dutyRecord.GetNote())
                                {
                                    updateUpdateString += "Previous Duty was '" + oldDutyType + "' on " + dutyRecord.GetNote() + Environment.NewLine;
                                    congregationData.SetDutyName(dutyType, dutyRecord.GetNote());
                                }

                                // An existing duty is looked up by period date and duty type, so a
                                // duty of another type on the same date is left alone.
                                Duty existingDuty = congregationData.DutiesList.FirstOrDefault(id => id.Date == dutyDate && id.Type == dutyType);
                                if (existingDuty != null)
                                {
                                    // Only UserID changes on an existing duty; its ID, ExpiryDate
                                    // and other fields stay as stored.
                                    if (existingDuty.UserID != person.ID)
                                    {
                                        // Report lines show the record's own date, not the shifted
                                        // period date, so two records on different days of one
                                        // period each name their own day while touching the same
                                        // duty.
                                        updateUpdateString += "Person changed on " + dutyRecord.Date.ToString(congregationData.Settings.ShortDateFormat) + " for " + dutyType.ToString() + Environment.NewLine;
                                        existingDuty.UserID = person.ID;
                                    }
                                    else
                                    {
                                        // The same person on the same period and type changes
                                        // nothing; the line only records that the record was seen.
                                        updateUpdateString += "Person assignment unchanged on " + dutyRecord.Date.ToString(congregationData.Settings.ShortDateFormat) + " for " + dutyType.ToString() + Environment.NewLine;
                                    }
                                }
                                else
                                {
                                    // No duty exists for this period date and type, so a new one
                                    // is created for the matched person.
                                    updateUpdateString += "Assigned " + dutyRecord.Date.ToString(congregationData.Settings.ShortDateFormat) + " for " + dutyType.ToString() + Environment.NewLine;

                                    // ExpiryDate counts DATA_EXPIRY_DAYS_DUTY days from the
                                    // shifted period date, not from the record's date, and the ID
                                    // comes from GenerateUniqueDutyId rather than the file.
                                    duty = new Duty
                                    {
                                        ID = congregationData.GenerateUniqueDutyId(),
                                        Date = dutyDate,
                                        ExpiryDate = dutyDate.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DUTY),
                                        Type = dutyType,
                                        UserID = person.ID
                                    };
                                    congregationData.SaveDuty(duty, false);
                                }
                            }
                            else
                            {
                                // Records with an unmatched name are reported by that name and
                                // change no duty and no duty-type name.
                                updateUpdateString += "Person Not Found: " + dutyRecord.PersonName + Environment.NewLine;
                            }
                        }
                        else
                        {
                            // The raw Type text is echoed so the report shows what the file held,
                            // not the parsed value.
                            updateUpdateString += "Dutytype Not Valid: " + dutyRecord.Type + Environment.NewLine;
                        }
                    }
                    else
                    {
                        updateUpdateString += "Date not Valid: " + dutyRecord.Date.ToString() + Environment.NewLine;
                    }
                }
                else
                {
                    updateUpdateString += "Date not Valid - 2: " + dutyRecord.Date.ToString() + Environment.NewLine;
                }
            }
            // The report text is returned, not shown; callers choose where it is displayed.
            return updateUpdateString;
        }

        #endregion Duties

        #region Territories

        /// <summary>
        /// Each read of the property builds a new RelayCommand; its parameter is the territory the
        /// command was invoked for, and CanImportTerritories decides whether it is enabled.
        /// </summary>
        public ICommand ImportTerritories
        {
            get { return new RelayCommand<Territory>(OpenTerritoryImportDialog, CanImportTerritories); }
        }
        /// <summary>
        /// True only while the program status is not Expired and territory access is Edit; the
        /// Territory parameter is not used in the test.
        /// </summary>
        private bool CanImportTerritories(Territory param)
        {
            return congregationData.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired &&
                congregationData.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
        }
        /// <summary>
        /// SelectedTerritory is set before DialogWindow3 opens, and the window gets this view model
        /// as DataContext, so the chosen territory is available to its bindings. ShowDialog blocks
        /// until the window closes.
        /// </summary>
        private void OpenTerritoryImportDialog(Territory param)
        {
            // BeginOperation returns a disposable, and the using declaration disposes it when the
            // method leaves by any path.
            using var _ = BeginOperation(nameof(OpenTerritoryImportDialog));

            SelectedTerritory = param;
            DialogWindow3 importTerritoriesDialog = new DialogWindow3
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            importTerritoriesDialog.ShowDialog();
        }
        /// <summary>
        /// No CanExecute delegate is given, so the command is always enabled; status and access are
        /// checked inside the handler instead.
        /// </summary>
        public ICommand ImportTerritoriesFromCSV
        {
            get { return new RelayCommand(ImportTerritoriesFromCsvExecute); }
        }
        private async void ImportTerritoriesFromCsvExecute()
        {
            // In an async method the using declaration disposes the operation only when the whole
            // method finishes, which here is after the awaited import and after the result popup
            // closes.
            using var _ = BeginOperation(nameof(ImportTerritoriesFromCsvExecute));

            // Pressed-key states are cleared at the start, before any dialog or message box below
            // can open.
            CSharpHelpers.ForceClearPressedKeyStates();

            // GetUserConsoleResults runs with this import's tag before the status test, so it is
            // called even when the program has expired.
            GetUserConsoleResults("IMPORT_TERRITORIES_BY_DIALOG");
            // An expired program returns silently, with no message, unlike the access failure just
            // below.
            if (congregationData.RegistrationProcessor.ProgramStatus == NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired)
            {
                return;
            }

            if (congregationData.UserAccess.TerritoriesAccess != ViewAccessTypes.Edit)
            {
                MessageBox.Show(congregationData.Language.Lbl_NoPermission, congregationData.Language.Lbl_Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The path is preset to an empty string, so closing the dialog without choosing a file
            // leaves it empty and leads to the blank-path message.
            ImportFromModel importFromModel = new ImportFromModel
            {
                ImportTerritoriesFilePath = "",
                IsPostalCode = false
            };

            // The type list is filled with every TerritoryTypes value and its description, shown
            // through a CollectionViewSource view.
            CollectionViewSource territoryTypes = new CollectionViewSource
            {
                Source = EnumHelper.GetEnumValuesAndDescriptions<TerritoryTypes>()
            };

            ImportFromCSVWindow importFromCSVWindow = new ImportFromCSVWindow();
            importFromCSVWindow.TerritoriesTypeComboBox.ItemsSource = territoryTypes.View;
            importFromCSVWindow.DataContext = importFromModel;
            // ViewModel gives the window a reference to this view model besides its DataContext,
            // which is the ImportFromModel collecting the user's choices.
            importFromCSVWindow.ViewModel = this;
            importFromCSVWindow.ShowDialog();

            // These warnings do not stop the import; only a blank path does. When IsPostalCode is
            // false the type warning shows; when true, the type is compared with Postal and the
            // not-postal-code warning shows if they differ.
            if (importFromModel.ImportTerritoryType == TerritoryTypes.Unknown)
            {
                if (importFromModel.IsPostalCode == false)
                {
                    MessageBox.Show(congregationData.Language.Program_Error_Territory_Type, congregationData.Language.Lbl_Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else if (importFromModel.IsPostalCode == true && importFromModel.ImportTerritoryType != TerritoryTypes.Postal)
                {
                    MessageBox.Show(congregationData.Language.Program_Error_Not_Postal_Code, congregationData.Language.Lbl_Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }

            //If file path was left blank by user
            if (importFromModel.ImportTerritoriesFilePath == "")
            {
                MessageBox.Show(congregationData.Language.Program_Error_Blank_File_Path);
                return;
            }

            // A start entry goes to Territory Import Log.txt in the chosen backup folder before
            // any work, and a finish entry follows once the import returns.
            congregationData.WriteToMonitor(congregationData.ChosenFolders.Backup + @"\Territory Import Log.txt", DateTime.Now.ToString() + " - Importing Territories from File: " + importFromModel.ImportTerritoriesFilePath);

            // Busy text, zero progress and IsBusy are set before the long task, and IsBusy is
            // cleared only after the import has returned.
            AppState.IsBusyTextContent = congregationData.Language.Lbl_ImportingTerritories;
            AppState.IsBusyProgress = 0;
            AppState.IsBusy = true;
            // The processor is built on the UI thread and captured by the worker lambda together
            // with importFromModel.
            TerritoryProcessor territoryProcessor = new TerritoryProcessor(congregationData);

            string importString = string.Empty;
            // The import runs on a thread-pool thread so the busy overlay can keep drawing.
            // importString is written inside the lambda and read after the await, which completes
            // only once the lambda has finished, and the code after it resumes on the UI thread.
            await Task.Run(() =>
            {
                // Arguments in order: the chosen file, an empty string, the data folder with a
                // trailing backslash, the territory type as its int value, then the postal-code,
                // merge-name, merge-boundary, mark-duplicate and delete-KML choices from the
                // dialog.
                importString = territoryProcessor.ImportTerritoriesByExcelFile(
                importFromModel.ImportTerritoriesFilePath,
                "",
                congregationData.FolderPath + @"\",
                (int)importFromModel.ImportTerritoryType,
                importFromModel.IsPostalCode,
                importFromModel.IsMergingOfDuplicateTerritoryNames,
                importFromModel.IsMergingOfDuplicateTerritoryBoundaries,
                importFromModel.IsIndicatingTerritoryDuplicateOnMap,
                importFromModel.IsDeletingKMLAfterImport);
            });
            // The result window shows the screen's import log.
            ImportLog = importString;
            congregationData.WriteToMonitor(congregationData.ChosenFolders.Backup + @"\Territory Import Log.txt", DateTime.Now.ToString() + " - Finished Importing Territories.");

            // IsBusy is cleared before the popup opens, so the overlay is gone while the user
            // reads the log.
            AppState.IsBusy = false;

            file_import_popup_window import_file_popup = new file_import_popup_window
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            import_file_popup.ShowDialog();
        }
        public ICommand ImportTerritoryAddressesFromCSV
        {
            get { return new RelayCommand(ImportTerritoryAddressesFromCsvExecute); }
        }
        /// <summary>
        /// Same sequence as the territory file import, but the dialog gets no type list and only
        /// the addresses path is preset. The address import receives the path and an empty string.
        /// </summary>
        private async void ImportTerritoryAddressesFromCsvExecute()
        {
            using var _ = BeginOperation(nameof(ImportTerritoryAddressesFromCsvExecute));

            CSharpHelpers.ForceClearPressedKeyStates();

            // This handler passes the territory import tag to GetUserConsoleResults.
            GetUserConsoleResults("IMPORT_TERRITORIES_BY_DIALOG");
            if (congregationData.RegistrationProcessor.ProgramStatus == NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired)
            {
                return;
            }

            if (congregationData.UserAccess.TerritoriesAccess != ViewAccessTypes.Edit)
            {
                MessageBox.Show(congregationData.Language.Lbl_NoPermission, congregationData.Language.Lbl_Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            ImportFromModel importFromModel = new ImportFromModel
            {
                ImportTerritoryAddressesFilePath = ""
            };

            ImportFromCSVWindow importFromCSVWindow = new ImportFromCSVWindow();
            importFromCSVWindow.DataContext = importFromModel;
            importFromCSVWindow.ViewModel = this;
            importFromCSVWindow.ShowDialog();

            //If file path was left blank by user
            if (importFromModel.ImportTerritoryAddressesFilePath == "")
            {
                MessageBox.Show(congregationData.Language.Program_Error_Blank_File_Path);
                return;
            }

            // The start entry goes to Territory Import Addresses Log.txt, while the finish entry
            // below goes to Territory Import Log.txt.
            congregationData.WriteToMonitor(congregationData.ChosenFolders.Backup + @"\Territory Import Addresses Log.txt", DateTime.Now.ToString() + " - Importing Addresses from File: " + importFromModel.ImportTerritoryAddressesFilePath);

            // The busy text reuses the territories label.
            AppState.IsBusyTextContent = congregationData.Language.Lbl_ImportingTerritories;
            AppState.IsBusyProgress = 0;
            AppState.IsBusy = true;
            TerritoryProcessor territoryProcessor = new TerritoryProcessor(congregationData);

            string importString = string.Empty;
            await Task.Run(() =>
            {
                importString = territoryProcessor.ImportTerritoryAddressesByExcelFile(importFromModel.ImportTerritoryAddressesFilePath, "");
            });
            ImportLog = importString;
            congregationData.WriteToMonitor(congregationData.ChosenFolders.Backup + @"\Territory Import Log.txt", DateTime.Now.ToString() + " - Finished Importing Addresses.");

            AppState.IsBusy = false;

            file_import_popup_window import_file_popup = new file_import_popup_window
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            import_file_popup.ShowDialog();
        }
        public ICommand ImportTerritoryAssignmentsFromCSV
        {
            get { return new RelayCommand(ImportTerritoryAssignmentsFromCsvExecute); }
        }
        /// <summary>
        /// Same sequence again for an assignments file. Its start entry goes to Territory
        /// Assignments Info Import Log.txt and its finish entry to Territory Import Log.txt.
        /// </summary>
        private async void ImportTerritoryAssignmentsFromCsvExecute()
        {
            using var _ = BeginOperation(nameof(ImportTerritoryAssignmentsFromCsvExecute));

            CSharpHelpers.ForceClearPressedKeyStates();

            GetUserConsoleResults("IMPORT_TERRITORIES_BY_DIALOG");
            if (congregationData.RegistrationProcessor.ProgramStatus == NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired)
            {
                return;
            }

            if (congregationData.UserAccess.TerritoriesAccess != ViewAccessTypes.Edit)
            {
                MessageBox.Show(congregationData.Language.Lbl_NoPermission, congregationData.Language.Lbl_Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            ImportFromModel importFromModel = new ImportFromModel
            {
                ImportTerritoryAssignmentsFilePath = ""
            };

            ImportFromCSVWindow importFromCSVWindow = new ImportFromCSVWindow();
            importFromCSVWindow.DataContext = importFromModel;
            importFromCSVWindow.ViewModel = this;
            importFromCSVWindow.ShowDialog();

            //If file path was left blank by user
            if (importFromModel.ImportTerritoryAssignmentsFilePath == "")
            {
                MessageBox.Show(congregationData.Language.Program_Error_Blank_File_Path);
                return;
            }

            congregationData.WriteToMonitor(congregationData.ChosenFolders.Backup + @"\Territory Assignments Info Import Log.txt", DateTime.Now.ToString() + " - Importing Territories from File: " + importFromModel.ImportTerritoryAssignmentsFilePath);

            AppState.IsBusyTextContent = congregationData.Language.Lbl_ImportingTerritories;
            AppState.IsBusyProgress = 0;
            AppState.IsBusy = true;
            TerritoryProcessor territoryProcessor = new TerritoryProcessor(congregationData);

            string importString = string.Empty;
            await Task.Run(() =>
            {
                importString = territoryProcessor.ImportTerritoryAssignmentsByExcelFile(importFromModel.ImportTerritoryAssignmentsFilePath, "");
            });
            ImportLog = importString;
            congregationData.WriteToMonitor(congregationData.ChosenFolders.Backup + @"\Territory Import Log.txt", DateTime.Now.ToString() + " - Finished Importing Territory Assignments Info.");

            AppState.IsBusy = false;

            file_import_popup_window import_file_popup = new file_import_popup_window
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            import_file_popup.ShowDialog();
        }
        // Territory Helper Mobile
        public ICommand ImportTerritoriesFromTerritoryHelper
        {
            // The lambda awaits a Task-returning handler, so the work is in a method that returns
            // a Task rather than void.
            get { return new RelayCommand(async () => await ImportTerritoriesFromTerritoryHelperExecute()); }
        }
        /// <summary>
        /// Imports territories through TerritoryHelperAPIClientHelper. After the status and access
        /// checks it shows the busy overlay, adds preloaded tags and requests an export, then runs
        /// the network import only when that export is not APPROVED.
        /// </summary>
        private async Task ImportTerritoriesFromTerritoryHelperExecute()
        {
            using var _ = BeginOperation(nameof(ImportTerritoriesFromTerritoryHelperExecute));

            // Need to check Program status first
            GetUserConsoleResults("IMPORT_TERRITORIES_BY_TERRITORYHELPER");
            if (congregationData.RegistrationProcessor.ProgramStatus == NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired)
            {
                return;
            }

            if (congregationData.UserAccess.TerritoriesAccess != ViewAccessTypes.Edit)
            {
                MessageBox.Show(congregationData.Language.Lbl_NoPermission, congregationData.Language.Lbl_Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Start the progress spin
            AppState.IsBusyTextContent = congregationData.Language.Lbl_Loading;

            // These reset the taking-too-long notice and its flag before the busy overlay appears.
            AppState.IsBusyTakingTooLong = Visibility.Hidden;
            AppState.ShowBusyTooLong = false;
            AppState.IsBusyProgress = 0;
            AppState.IsBusy = true;

            // Add Tags
            congregationData.AddPreloadedTags();

            // NotifyParent receives status text and writes it into the busy label, so progress
            // messages from the fetch appear on the overlay. httpPort is the constant default
            // import port.
            var territoryHelperRaw = await TerritoryHelperAPIClientHelper.GetTerritoriesFromTerritoryHelper(
                NotifyParent: (status) => AppState.IsBusyTextContent = status,
                httpPort: ProgramConstants.TERRITORY_HELPER_IMPORT_DEFAULT_PORT
            );

            // Assignments count as supported when the export's Version, cast to int, is 13 or
            // more; a Version of 12 gives false and the territory-only import is used.
            bool IsSupportedByTerritoryAssignments = ((int)territoryHelperRaw.Version >= 13);
            Debug.WriteLine("Territory assignments supported: " + IsSupportedByTerritoryAssignments);

            // If exception or failed then prompt to Manual Import
            if (territoryHelperRaw.ExportOutcome != Models.Serializable.DataExportResult.APPROVED)
            {
                // Attempt to import using network
                await Task.Run(async () =>
                {
                    // The network path runs only when ExportOutcome is anything other than
                    // APPROVED, and all of it runs on a thread-pool thread. Progress 15 is set as
                    // it begins.
                    AppState.IsBusyProgress = 15;

                    // Get the congregation information from TerritoryHelper
                    var congregationInformation = await TerritoryHelperAPIClientHelper.GetCongregationSettingsFromTerritoryHelperAPI();

                    // Check congregation to see if it matches the current congregation
                    bool validCongregation = congregationInformation.FoundFromServer && 
                        congregationData.CongregationInformation != null && 
                        congregationInformation.CongregationID == congregationData.CongregationInformation.ID && 
                        congregationInformation.Key == congregationData.CongregationInformation.Key;

                    // The match needs, in order: the server found the congregation, local
                    // CongregationInformation exists, and both ID and Key equal the local ones.
                    // The null test comes before the ID and Key reads, so a missing local record
                    // fails the match instead of throwing.
                    if (!validCongregation)
                    {
                        // Busy is cleared before the message so the overlay does not stay up
                        // behind it. The return below leaves only the worker lambda, after which
                        // the outer method ends.
                        AppState.IsBusy = false;

                        // The congregation settings don't match so we should inform the user; the
                        // window is made and shown on the UI thread, not this worker thread.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            SimpleMessageBox messageBox = new SimpleMessageBox(
                                LanguageProcessor.Translate("err_import_territories_access_control_congregation_not_matched_title"),
                                LanguageProcessor.Translate("err_import_territories_access_control_congregation_not_matched_text"),
                                LanguageProcessor.Translate("local_lbl_ok"))
                            {
                                Owner = Application.Current.MainWindow
                            };
                            // Dispatcher.Invoke is synchronous, so the worker thread waits here
                            // until the user closes the message.
                            messageBox.ShowDialog();
                        });

                        return;
                    }

                    // The assignment import runs only when the congregation's setting asks for it
                    // and the export version supports it; otherwise territories alone are
                    // imported.
                    if (congregationData.CongregationInformation.IsImportingTerritoryAssignmentsFromTerritoryHelperAPI == true && IsSupportedByTerritoryAssignments)
                    {
                        int importedTerritoryAssignments = await TerritoryHelperAPIClientHelper.ImportTerritoriesAndAssignmentsFromTerritoryHelperAsync(congregationData, 
                            NotifyParent: (status) => AppState.IsBusyTextContent = status);

                        // The translated text holds a [COUNT] marker replaced by the returned
                        // number; with 12 assignments imported, the marker becomes 12.
                        MessageBox.Show(LanguageProcessor.Translate("app_main_ui_imported_x_territory_assignments").Replace("[COUNT]", importedTerritoryAssignments.ToString()));
                    }
                    else
                    {
                        await TerritoryHelperAPIClientHelper.ImportTerritoriesFromTerritoryHelperAsync(congregationData,
                            NotifyParent: (status) => AppState.IsBusyTextContent = status);
                    }

                    // Progress 100 and IsBusy false are set only at the end of a network import
                    // that passed the congregation match.
                    AppState.IsBusyProgress = 100;
                    AppState.IsBusy = false;
                });
            }
         }
        public ICommand ImportTerritoryLocationsFromTerritoryHelper
        {
            get { return new RelayCommand(ImportTerritoryLocationsFromTerritoryHelperExecute); }
        }
        /// <summary>
        /// Nothing is awaited, so the method runs to completion on the calling thread, blocking in
        /// ShowDialog until the ImportTerritoryLocations window closes.
        /// </summary>
        private async void ImportTerritoryLocationsFromTerritoryHelperExecute()
        {
            using var _ = BeginOperation(nameof(ImportTerritoryLocationsFromTerritoryHelperExecute));

            // Need to check Program status first
            GetUserConsoleResults("IMPORT_TERRITORY_LOCATIONS_BY_TERRITORYHELPER");
            if (congregationData.RegistrationProcessor.ProgramStatus == NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired)
            {
                return;
            }

            if (congregationData.UserAccess.TerritoriesAccess != ViewAccessTypes.Edit)
            {
                MessageBox.Show(congregationData.Language.Lbl_NoPermission, congregationData.Language.Lbl_Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            ImportTerritoryLocations importTerritoryLocations = new ImportTerritoryLocations
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            importTerritoryLocations.ShowDialog();
        }
        public ICommand ImportTerritoryLocationsFromTerritoryHelperIntoSelectedTerritory
        {
            get { return new RelayCommand(ImportTerritoryLocationsIntoSelectedTerritoryExecute); }
        }
        /// <summary>
        /// Differs from the handler above only in its operation name and console tag; both open the
        /// same ImportTerritoryLocations window bound to this view model.
        /// </summary>
        private async void ImportTerritoryLocationsIntoSelectedTerritoryExecute()
        {
            using var _ = BeginOperation(nameof(ImportTerritoryLocationsIntoSelectedTerritoryExecute));

            // Need to check Program status first
            GetUserConsoleResults("IMPORT_TERRITORIES_BY_TERRITORYHELPER");
            if (congregationData.RegistrationProcessor.ProgramStatus == NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired)
            {
                return;
            }

            if (congregationData.UserAccess.TerritoriesAccess != ViewAccessTypes.Edit)
            {
                MessageBox.Show(congregationData.Language.Lbl_NoPermission, congregationData.Language.Lbl_Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            ImportTerritoryLocations importTerritoryLocations = new ImportTerritoryLocations
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            importTerritoryLocations.ShowDialog();
        }
        public ICommand ImportTerritoryAssignmentsFromTerritoryHelper
        {
            get { return new RelayCommand(async () => await ImportTerritoryAssignmentsFromTerritoryHelperExecute()); }
        }
        /// <summary>
        /// Same flow as ImportTerritoriesFromTerritoryHelperExecute.
        /// </summary>
        private async Task ImportTerritoryAssignmentsFromTerritoryHelperExecute()
        {
            using var _ = BeginOperation(nameof(ImportTerritoryAssignmentsFromTerritoryHelperExecute));

            // Need to check Program status first
            GetUserConsoleResults("IMPORT_TERRITORY_ASSIGNMENTS_BY_TERRITORYHELPER");
            // The console tag here names territory assignments; the steps after it follow
            // ImportTerritoriesFromTerritoryHelperExecute.
            if (congregationData.RegistrationProcessor.ProgramStatus == NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired)
            {
                return;
            }

            if (congregationData.UserAccess.TerritoriesAccess != ViewAccessTypes.Edit)
            {
                MessageBox.Show(congregationData.Language.Lbl_NoPermission, congregationData.Language.Lbl_Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Start the progress spin
            AppState.IsBusyTextContent = congregationData.Language.Lbl_Loading;

            AppState.IsBusyTakingTooLong = Visibility.Hidden;
            AppState.ShowBusyTooLong = false;
            AppState.IsBusyProgress = 0;
            AppState.IsBusy = true;

            // Add Tags
            congregationData.AddPreloadedTags();

            var territoryHelperRaw = await TerritoryHelperAPIClientHelper.GetTerritoriesFromTerritoryHelper(
                NotifyParent: (status) => AppState.IsBusyTextContent = status,
                httpPort: ProgramConstants.TERRITORY_HELPER_IMPORT_DEFAULT_PORT
            );

            bool IsSupportedByTerritoryAssignments = ((int)territoryHelperRaw.Version >= 13);
            Debug.WriteLine("Territory assignments supported: " + IsSupportedByTerritoryAssignments);

            // If exception or failed then prompt to Manual Import
            if (territoryHelperRaw.ExportOutcome != Models.Serializable.DataExportResult.APPROVED)
            {
                // Attempt to import using network
                await Task.Run(async () =>
                {
                    AppState.IsBusyProgress = 15;

                    // Get the congregation information from TerritoryHelper
                    var congregationInformation = await TerritoryHelperAPIClientHelper.GetCongregationSettingsFromTerritoryHelperAPI();

                    // Check congregation to see if it matches the current congregation
                    bool validCongregation = congregationInformation.FoundFromServer &&
                        congregationData.CongregationInformation != null &&
                        congregationInformation.CongregationID == congregationData.CongregationInformation.ID &&
                        congregationInformation.Key == congregationData.CongregationInformation.Key;

                    // Tests the same four match conditions as the territory import; on failure the
                    // same message is shown through the dispatcher.
                    if (validCongregation == false)
                    {
                        AppState.IsBusy = false;

                        // The congregation settings don't match so we should inform the user; the
                        // window is made and shown on the UI thread, not this worker thread.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            SimpleMessageBox messageBox = new SimpleMessageBox(
                                LanguageProcessor.Translate("err_import_territories_access_control_congregation_not_matched_title"),
                                LanguageProcessor.Translate("err_import_territories_access_control_congregation_not_matched_text"),
                                LanguageProcessor.Translate("local_lbl_ok"))
                            {
                                Owner = Application.Current.MainWindow
                            };
                            messageBox.ShowDialog();
                        });

                        return;
                    }

                    if (congregationData.CongregationInformation.IsImportingTerritoryAssignmentsFromTerritoryHelperAPI == true && IsSupportedByTerritoryAssignments)
                    {
                        // The returned number is the count of imported assignments and feeds the
                        // [COUNT] message below.
                        int importedTerritoryAssignments = await TerritoryHelperAPIClientHelper.ImportTerritoriesAndAssignmentsFromTerritoryHelperAsync(congregationData,
                         NotifyParent: (status) => AppState.IsBusyTextContent = status);

                        MessageBox.Show(LanguageProcessor.Translate("app_main_ui_imported_x_territory_assignments").Replace("[COUNT]", importedTerritoryAssignments.ToString()));
                    }
                    else
                    {
                        await TerritoryHelperAPIClientHelper.ImportTerritoriesFromTerritoryHelperAsync(congregationData,
                            NotifyParent: (status) => AppState.IsBusyTextContent = status);
                    }

                    AppState.IsBusyProgress = 100;
                    AppState.IsBusy = false;
                });
            }
        }
        public ICommand ImportTerritoryAssignmentsFromTerritoryHelperIntoSelectedTerritory 
        {
            get { return new RelayCommand(async () => await ImportTerritoryAssignmentsFromTerritoryHelperIntoSelectedTerritoryExecute()); }
        }

        /// <summary>
        /// Works out a cut-off date from the selected territory's own history, trims both that
        /// history and the service's history to entries after it, then imports assignments into
        /// SelectedTerritory when supported.
        /// </summary>
        private async Task ImportTerritoryAssignmentsFromTerritoryHelperIntoSelectedTerritoryExecute() 
        {
            using var _ = BeginOperation(nameof(ImportTerritoryAssignmentsFromTerritoryHelperIntoSelectedTerritoryExecute));
            Debug.WriteLine("ImportTerritoryAssignmentsFromTerritoryHelperIntoSelectedTerritoryExecute");

            // SelectedTerritory must be set before this runs, because its history supplies the
            // cut-off date.
            var history = SelectedTerritory.GetHistory();

            // Debug.WriteLine is compiled only into DEBUG builds, so this listing has no effect in
            // release builds.
            if (history.Count == 0)
                Debug.WriteLine("It has no history");
            else
            {
                Debug.WriteLine("List of Events in the History");
                for (var i = 0; i < history.Count; i++)
                    Debug.WriteLine(history[i].Description);
            }

            // Get the last available dates from the history
            string recentHistory = string.Empty;
            // Only the first history entry's Description is read. An empty history leaves
            // recentHistory empty, and the search below then returns null.
            if(history.Count > 0)
                recentHistory = history.First().Description;
            // The description is split on semicolons and the first part beginning with the
            // available-date tag followed by ': ' is kept; when no part starts that way the result
            // is null.
            string lastAvailableDates = recentHistory.Split(';').FirstOrDefault(item => item.StartsWith(ProgramConstants.TERRITORY_HELPER_AVAILABLE_DATE_TAG + ": "));
            DateTime dateAvailable = default;

            // If no data exists, use either the configured report start date or 2000-01-01
            if (lastAvailableDates == null)
            {
                Debug.WriteLine("lastAvailableDates is empty");

                // Found region start date
                if (congregationData.UserSettings.CongregationSettings.StartTerrReportDate.ToLowerInvariant() != "")
                {
                    // A non-empty StartTerrReportDate is parsed as yyyy-M-d, which accepts one- or
                    // two-digit month and day. Any other form fails TryParseExact and leaves
                    // dateAvailable at DateTime.MinValue.
                    Debug.WriteLine("user settings has a startTerrReportDate " + congregationData.UserSettings.CongregationSettings.StartTerrReportDate);
                    DateTime.TryParseExact(congregationData.UserSettings.CongregationSettings.StartTerrReportDate, "yyyy-M-d", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateAvailable);
                    Debug.WriteLine("lastAvailableDates is empty - 1: " + dateAvailable.ToString());
                }
                else
                {
                    // With no tagged history entry and no configured start, the cut-off is a fixed
                    // early date, and only history dated after it is kept.
                    dateAvailable = new DateTime(2000, 1, 1);
                    Debug.WriteLine("lastAvailableDates is empty - 2: " + dateAvailable.ToString());
                }
            } 
            else
            {
                Debug.WriteLine("lastAvailableDates is not empty");

                // The tagged part is split on '=' and the text after the first '=' is parsed; with
                // a second '=' only the text between the two is used. A failed parse leaves
                // DateTime.MinValue, so the filter below keeps every entry after MinValue.
                string[] lastAvailableDateSerialized = lastAvailableDates.Split('=');
                DateTime.TryParseExact(lastAvailableDateSerialized[1], "yyyy-M-d", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateAvailable);

                Debug.WriteLine("lastAvailableDates is not empty - 3: " + dateAvailable.ToString());
            }

            // Find all actions that have occurred after that date
            if (history.Count > 0)
            {
                Debug.WriteLine("history count is not 0");
                // Keeps only entries whose Real time is strictly after the cut-off; an entry at
                // exactly the cut-off is dropped.
                history = history.Where(h => h.Real > dateAvailable).ToList();
            }

            Debug.WriteLine("history count: " + history.Count);

            // Start the progress spin
            AppState.IsBusyTextContent = congregationData.Language.Lbl_Loading;

            AppState.IsBusyTakingTooLong = Visibility.Hidden;
            AppState.ShowBusyTooLong = false;
            AppState.IsBusyProgress = 0;
            AppState.IsBusy = true;

            // Add Tags
            congregationData.AddPreloadedTags();

            var territoryHelperRaw = await TerritoryHelperAPIClientHelper.GetTerritoriesFromTerritoryHelper(
                NotifyParent: (status) => AppState.IsBusyTextContent = status,
                httpPort: ProgramConstants.TERRITORY_HELPER_IMPORT_DEFAULT_PORT
            );

            // The service's history is written as JSON to the debug output before any filtering.
            Debug.WriteLine("History: " + JsonSerializer.Serialize(territoryHelperRaw.History));
            bool IsSupportedByTerritoryAssignments = ((int)territoryHelperRaw.Version >= 13);
            Debug.WriteLine("Territory assignments supported: " + IsSupportedByTerritoryAssignments);

            // If exception or failed then prompt to Manual Import
            if (territoryHelperRaw.ExportOutcome != Models.Serializable.DataExportResult.APPROVED)
            {
                // Filter history to the stuff we need, not everything
                territoryHelperRaw.filterHistory(dateAvailable);

                // Attempt to import using network
                await Task.Run(async () =>
                {
                    // By this point the service's history has been trimmed with the same cut-off
                    // date used on the local history.
                    AppState.IsBusyProgress = 15;

                    // Get the congregation information from TerritoryHelper
                    var congregationInformation = await TerritoryHelperAPIClientHelper.GetCongregationSettingsFromTerritoryHelperAPI();

                    // Check congregation to see if it matches the current congregation
                    bool validCongregation = congregationInformation.FoundFromServer &&
                        congregationData.CongregationInformation != null &&
                        congregationInformation.CongregationID == congregationData.CongregationInformation.ID &&
                        congregationInformation.Key == congregationData.CongregationInformation.Key;

                    if (validCongregation == false)
                    {
                        AppState.IsBusy = false;

                        // The congregation settings don't match so we should inform the user; the
                        // window is made and shown on the UI thread, not this worker thread.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            SimpleMessageBox messageBox = new SimpleMessageBox(
                                LanguageProcessor.Translate("err_import_territories_access_control_congregation_not_matched_title"),
                                LanguageProcessor.Translate("err_import_territories_access_control_congregation_not_matched_text"),
                                LanguageProcessor.Translate("local_lbl_ok"))
                            {
                                Owner = Application.Current.MainWindow
                            };
                            messageBox.ShowDialog();
                        });

                        return;
                    }

                    if (congregationData.CongregationInformation.IsImportingTerritoryAssignmentsFromTerritoryHelperAPI == true && IsSupportedByTerritoryAssignments)
                    {
                        // This call also passes SelectedTerritory, while the fallback import below
                        // takes only congregationData, as in the other service handlers.
                        int importedTerritoryAssignments = await TerritoryHelperAPIClientHelper.ImportTerritoryAssignmentsIntoSelectedTerritory(congregationData, SelectedTerritory,
                            NotifyParent: (status) => AppState.IsBusyTextContent = status);

                        MessageBox.Show(LanguageProcessor.Translate("app_main_ui_imported_x_territory_assignments").Replace("[COUNT]", importedTerritoryAssignments.ToString()));
                    }
                    else
                    {
                        await TerritoryHelperAPIClientHelper.ImportTerritoriesFromTerritoryHelperAsync(congregationData, 
                            NotifyParent: (status) => AppState.IsBusyTextContent = status);
                    }

                    AppState.IsBusyProgress = 100;
                    AppState.IsBusy = false;
                });
            }
        }

        // From Google KML
        public ICommand ImportTerritoriesFromGoogleKML
        {
            // The command's parameter is the territory the import applies to, passed straight to
            // the handler.
            get { 
                return new RelayCommand<Territory>( 
                    async (t) => await ImportTerritoriesFromGoogleKMLExecute(t) 
                ); 
            }
        }
        /// <summary>
        /// Sets SelectedTerritory to the given territory, then hands the whole import to
        /// ImportTerritoriesFromKMLString.RunImportProcess with that same territory.
        /// </summary>
        private async Task ImportTerritoriesFromGoogleKMLExecute(Territory param)
        {
            SelectedTerritory = param;

            await ImportTerritoriesFromKMLString.RunImportProcess(congregationData, param);
        }
        #endregion

        #region TerritoryAddresses

        public ICommand ImportTerritoriesFromOTM
        {
            get { return new RelayCommand(ImportTerritoriesFromOtmExecute); }
        }
        /// <summary>
        /// The busy overlay is raised before the parameters are requested, so it stays up while
        /// GetOneTerritoryManagerImportParameters runs.
        /// </summary>
        private async void ImportTerritoriesFromOtmExecute()
        {
            using var _ = BeginOperation(nameof(ImportTerritoriesFromOtmExecute));

            // Need to check Program status first
            GetUserConsoleResults("IMPORT_TERRITORIES_BY_OTM");
            if (congregationData.RegistrationProcessor.ProgramStatus == NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired)
            {
                return;
            }

            if (congregationData.UserAccess.TerritoriesAccess != ViewAccessTypes.Edit)
            {
                MessageBox.Show(congregationData.Language.Lbl_NoPermission, congregationData.Language.Lbl_Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Start the progress spin
            AppState.IsBusyTextContent = congregationData.Language.Lbl_Loading;
            AppState.IsBusyTakingTooLong = Visibility.Hidden;
            AppState.ShowBusyTooLong = false;
            AppState.IsBusyProgress = 0;
            AppState.IsBusy = true;

            var importParameters = await GetOneTerritoryManagerImportParameters();

            if (importParameters == null)
            {
                // user pressed cancel
                AppState.IsBusyProgress = 100;
                // A null result clears busy and ends here; progress is set to 100 first.
                AppState.IsBusy = false;
                return;
            }

            // Two entries, preference and format, are set from constants in the returned parameter
            // dictionary before it is passed on.
            importParameters["preference"] = ProgramConstants.TERRITORY_HELPER_IMPORT_BUILDINGS;
            importParameters["format"] = ProgramConstants.TERRITORY_HELPER_IMPORT_SINGLE_BUILDINGS;

            // ReturnTerritoriesFromOneTerritoryManager receives the completed parameters and runs
            // on a thread-pool thread, awaited here.
            await Task.Run(async () => await ReturnTerritoriesFromOneTerritoryManager(importParameters));
        }
        public ICommand ImportTerritoryAddresses
        {
            // The enabled test is written inline and matches CanImportTerritories: not Expired and
            // Edit territory access.
            get { return new RelayCommand<Territory>(OpenTerritoryAddressImportDialog, (Territory a) => congregationData.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && congregationData.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit); }
        }
        /// <summary>
        /// Sets SelectedTerritory, then opens ChoiceDialog with this view model as DataContext and
        /// waits for it to close.
        /// </summary>
        private void OpenTerritoryAddressImportDialog(Territory param)
        {
            using var _ = BeginOperation(nameof(OpenTerritoryAddressImportDialog));

            SelectedTerritory = param;
            ChoiceDialog ImportTerritoryAddressesDialog = new ChoiceDialog
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            ImportTerritoryAddressesDialog.ShowDialog();
        }
        public ICommand ImportTerritoryAddressesFromGoogleKML
        {
            get { return new RelayCommand(ImportTerritoryAddressesFromGoogleKmlExecute); }
        }
        /// <summary>
        /// Same file-import sequence as the other file handlers, using ImportFromKMLWindow with a
        /// territory type list; no log-file entries are written for this import.
        /// </summary>
        private async void ImportTerritoryAddressesFromGoogleKmlExecute()
        {
            using var _ = BeginOperation(nameof(ImportTerritoryAddressesFromGoogleKmlExecute));

            // Need to check Program status first
            GetUserConsoleResults("IMPORT_TERRITORIES_BY_DIALOG");
            if (congregationData.RegistrationProcessor.ProgramStatus == NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired)
            {
                return;
            }

            if (congregationData.UserAccess.TerritoriesAccess != ViewAccessTypes.Edit)
            {
                MessageBox.Show(congregationData.Language.Lbl_NoPermission, congregationData.Language.Lbl_Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            ImportFromModel importFromModel = new ImportFromModel();

            CollectionViewSource territoryTypes = new CollectionViewSource
            {
                Source = EnumHelper.GetEnumValuesAndDescriptions<TerritoryTypes>()
            };

            ImportFromKMLWindow importFromKMLWindow = new ImportFromKMLWindow();
            importFromKMLWindow.TerritoriesTypeComboBox.ItemsSource = territoryTypes.View;
            // The path is cleared after the model is built and before the window receives it, so
            // an untouched dialog leaves it empty.
            importFromModel.ImportTerritoryKMLFilePath = "";
            importFromKMLWindow.DataContext = importFromModel;
            importFromKMLWindow.ViewModel = this;
            importFromKMLWindow.ShowDialog();
            

            //If file path was left blank by user
            if (importFromModel.ImportTerritoryKMLFilePath == "")
            {
                MessageBox.Show(congregationData.Language.Program_Error_Blank_File_Path);
                return;
            }

            AppState.IsBusyTextContent = congregationData.Language.Lbl_ImportingTerritoryAddresses;
            AppState.IsBusyProgress = 0;
            AppState.IsBusy = true;
            TerritoryProcessor territoryProcessor = new TerritoryProcessor(congregationData);

            string importString = string.Empty;
            await Task.Run(() =>
            {
                // Only the chosen file path is passed to the address import.
                importString = territoryProcessor.ImportTerritoryAddressesByGoogleKMLFile(importFromModel.ImportTerritoryKMLFilePath);
            });
            ImportLog = importString;

            AppState.IsBusy = false;

            file_import_popup_window import_file_popup = new file_import_popup_window
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            import_file_popup.ShowDialog();
        }
        public ICommand ImportTerritoriesFromTerritoryAssistant
        {
            get { return new RelayCommand(ImportTerritoriesFromTerritoryAssistantExecute); }
        }

        // From Territory Assistant
        private async void ImportTerritoriesFromTerritoryAssistantExecute()
        {
            using var _ = BeginOperation(nameof(ImportTerritoriesFromTerritoryAssistantExecute));

            // Need to check Program status first
            GetUserConsoleResults("IMPORT_TERRITORIES_BY_DIALOG");
            if (congregationData.RegistrationProcessor.ProgramStatus == NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired)
            {
                return;
            }

            if (congregationData.UserAccess.TerritoriesAccess != ViewAccessTypes.Edit)
            {
                MessageBox.Show(congregationData.Language.Lbl_NoPermission, congregationData.Language.Lbl_Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            ImportFromModel importFromModel = new ImportFromModel
            {
                ImportTerritoryAssistantRTFFilePath = ""
            };

            ImportFromTerritoryAssistantWindow importFromTerritoryAssistantWindow = new ImportFromTerritoryAssistantWindow();
            importFromTerritoryAssistantWindow.DataContext = importFromModel;
            importFromTerritoryAssistantWindow.ViewModel = this;
            importFromTerritoryAssistantWindow.ShowDialog();


            //If file path was left blank by user
            if (importFromModel.ImportTerritoryAssistantRTFFilePath == "")
            {
                MessageBox.Show(congregationData.Language.Program_Error_Blank_File_Path);
                return;
            }

            AppState.IsBusyTextContent = congregationData.Language.Lbl_ImportingTerritoryAddresses;
            AppState.IsBusyProgress = 0;
            AppState.IsBusy = true;
            TerritoryProcessor territoryProcessor = new TerritoryProcessor(congregationData);

            string importString = string.Empty;
            await Task.Run(() =>
            {
                importString = territoryProcessor.ImportTerritoryAddressesFromTerritoryAssistantFile(importFromModel.ImportTerritoryAssistantRTFFilePath);
            });
            ImportLog = importString;

            AppState.IsBusy = false;

            file_import_popup_window import_file_popup = new file_import_popup_window
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            import_file_popup.ShowDialog();
        }
        public ICommand ImportTerritoryAddressesFromOTM
        {
            get { return new RelayCommand(ImportTerritoryAddressesFromOtmExecute); }
        }
        private async void ImportTerritoryAddressesFromOtmExecute()
        {
            using var _ = BeginOperation(nameof(ImportTerritoryAddressesFromOtmExecute));

            // Need to check Program status first
            GetUserConsoleResults("IMPORT_TERRITORIES_BY_DIALOG");
            if (congregationData.RegistrationProcessor.ProgramStatus == NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired)
            {
                return;
            }

            if (congregationData.UserAccess.TerritoriesAccess != ViewAccessTypes.Edit)
            {
                MessageBox.Show(congregationData.Language.Lbl_NoPermission, congregationData.Language.Lbl_Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }


            MessageBox.Show("not implemented");
        }
        public ICommand ImportTerritoriesFromHourglass
        {
            // The lambda awaits a Task-returning handler, following the other service commands.
            get { return new RelayCommand(async () => await ImportTerritoriesFromHourglassExecute()); }
        }
        public ICommand ImportTerritoryAddressesFromAlba
        {
            get { return new RelayCommand(ImportTerritoryAddressesFromAlbaExecute); }
        }
        /// <summary>
        /// After the checks and busy setup, attempts an address import through
        /// TerritoryHelperAPIClientHelper when the export outcome is not APPROVED, then shows the
        /// ImportAlba window in either case.
        /// </summary>
        private async void ImportTerritoryAddressesFromAlbaExecute()
        {
            using var _ = BeginOperation(nameof(ImportTerritoryAddressesFromAlbaExecute));

            // Need to check Program status first
            GetUserConsoleResults("IMPORT_TERRITORIES_BY_DIALOG");
            if (congregationData.RegistrationProcessor.ProgramStatus == NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired)
            {
                return;
            }

            if (congregationData.UserAccess.TerritoriesAccess != ViewAccessTypes.Edit)
            {
                MessageBox.Show(congregationData.Language.Lbl_NoPermission, congregationData.Language.Lbl_Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }


            // Start the progress spin
            AppState.IsBusyTextContent = congregationData.Language.Lbl_Loading;

            AppState.IsBusyTakingTooLong = Visibility.Hidden;
            AppState.ShowBusyTooLong = false;
            AppState.IsBusyProgress = 0;
            AppState.IsBusy = true;

            // Add Tags
            congregationData.AddPreloadedTags();


            var territoryHelperRaw = await TerritoryHelperAPIClientHelper.GetTerritoriesFromTerritoryHelper(
                NotifyParent: (status) => AppState.IsBusyTextContent = status,
                httpPort: ProgramConstants.TERRITORY_HELPER_IMPORT_DEFAULT_PORT
            );


            // If exception or failed then prompt to Manual Import
            if (territoryHelperRaw.ExportOutcome != Models.Serializable.DataExportResult.APPROVED)
            {
                // Attempt to import using network
                await Task.Run(async () =>
                {
                    // Progress 15 is set on the worker before the address import starts.
                    AppState.IsBusyProgress = 15;
                    await TerritoryHelperAPIClientHelper.ImportTerritoryAddressesFromTerritoryHelperAsync(congregationData,
                        NotifyParent: (status) => AppState.IsBusyTextContent = status);
                });
            }

            // Prompting for the import method
            ImportAlba importAlba = new ImportAlba
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            // ImportAlba opens after the network step whichever way the export outcome went, with
            // this view model as DataContext.
            importAlba.ShowDialog();
        }
        public ICommand ImportTerritoryAddressesFromMultiTerr
        {
            get { return new RelayCommand(ImportTerritoryAddressesFromMultiTerrExecute); }
        }
        /// <summary>
        /// Same steps as the address handler above with its own console tag, ending in the
        /// ImportMultiTerr window instead.
        /// </summary>
        private async void ImportTerritoryAddressesFromMultiTerrExecute()
        {
            using var _ = BeginOperation(nameof(ImportTerritoryAddressesFromMultiTerrExecute));

            // Need to check Program status first
            GetUserConsoleResults("IMPORT_TERRITORY_ADDRESSES_BY_DIALOG");
            if (congregationData.RegistrationProcessor.ProgramStatus == NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired)
            {
                return;
            }

            if (congregationData.UserAccess.TerritoriesAccess != ViewAccessTypes.Edit)
            {
                MessageBox.Show(congregationData.Language.Lbl_NoPermission, congregationData.Language.Lbl_Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }



            // Start the progress spin
            AppState.IsBusyTextContent = congregationData.Language.Lbl_Loading;

            AppState.IsBusyTakingTooLong = Visibility.Hidden;
            AppState.ShowBusyTooLong = false;
            AppState.IsBusyProgress = 0;
            AppState.IsBusy = true;

            // Add Tags
            congregationData.AddPreloadedTags();


            var territoryHelperRaw = await TerritoryHelperAPIClientHelper.GetTerritoriesFromTerritoryHelper(
                NotifyParent: (status) => AppState.IsBusyTextContent = status,
                httpPort: ProgramConstants.TERRITORY_HELPER_IMPORT_DEFAULT_PORT
            );


            // If exception or failed then prompt to Manual Import
            if (territoryHelperRaw.ExportOutcome != Models.Serializable.DataExportResult.APPROVED)
            {
                // Attempt to import using network
                await Task.Run(async () =>
                {
                    AppState.IsBusyProgress = 15;
                    await TerritoryHelperAPIClientHelper.ImportTerritoryAddressesFromTerritoryHelperAsync(congregationData,
                        NotifyParent: (status) => AppState.IsBusyTextContent = status);
                });
            }

            // Prompting for the import method
            ImportMultiTerr importMultiTerr = new ImportMultiTerr
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            importMultiTerr.ShowDialog();
            return;
        }
        #endregion


        #region MaintenanceAll
        /// <summary>
        /// Enabled through CanImportMaintenance, which tests maintenance access rather than
        /// territory access.
        /// </summary>
        public ICommand ImportMaintenance
        {
            get { return new RelayCommand(OpenMaintenanceImportDialog, CanImportMaintenance); }
        }
        /// <summary>
        /// True only when the program is not Expired and ScheduleMaintenanceAccess is Edit.
        /// </summary>
        private bool CanImportMaintenance()
        {
            return congregationData.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired &&
                congregationData.UserAccess.ScheduleMaintenanceAccess == ViewAccessTypes.Edit;
        }
        private void OpenMaintenanceImportDialog()
        {
            using var _ = BeginOperation(nameof(OpenMaintenanceImportDialog));

            MultiButtonDialogWindow ImportmaintenanceDialog = new MultiButtonDialogWindow
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            ImportmaintenanceDialog.ShowDialog();
        }
        public ICommand ImportMaintenanceCategoriesAndTasksFromNWScheduler
        {
            get { return new RelayCommand(ImportMaintenanceCategoriesAndTasksFromNWSchedulerExecute); }
        }
        /// <summary>
        /// Key states are cleared only on the two early exits, right before returning or showing
        /// the warning, not before the import dialog.
        /// </summary>
        public async void ImportMaintenanceCategoriesAndTasksFromNWSchedulerExecute()
        {
            using var _ = BeginOperation(nameof(ImportMaintenanceCategoriesAndTasksFromNWSchedulerExecute));

            if (congregationData.RegistrationProcessor.ProgramStatus == NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired)
            {
                CSharpHelpers.ForceClearPressedKeyStates();
                return;
            }

            if (congregationData.UserAccess.ScheduleMaintenanceAccess != ViewAccessTypes.Edit)
            {
                CSharpHelpers.ForceClearPressedKeyStates();
                MessageBox.Show(congregationData.Language.Lbl_NoPermission, congregationData.Language.Lbl_Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            ImportFromModel importFromModel = new ImportFromModel
            {
                ImportMaintenanceCategoriesAndTasksFilePath = ""
            };

            ImportMaintenanceCategoriesAndTasksWindow importMaintenanceCategoriesAndTasksFromCSVWindow = new ImportMaintenanceCategoriesAndTasksWindow();
            importMaintenanceCategoriesAndTasksFromCSVWindow.DataContext = importFromModel;
            importMaintenanceCategoriesAndTasksFromCSVWindow.ViewModel = this;
            importMaintenanceCategoriesAndTasksFromCSVWindow.ShowDialog();

            //If file path was left blank by user
            if (importFromModel.ImportMaintenanceCategoriesAndTasksFilePath == "")
            {
                MessageBox.Show(congregationData.Language.Program_Error_Blank_File_Path);
                return;
            }

            AppState.IsBusyTextContent = congregationData.Language.Lbl_ImportingMaintenanceCategoriesAndTasks;
            AppState.IsBusyProgress = 0;
            AppState.IsBusy = true;

            string importString = string.Empty;
            // ImportMaintenanceCategoriesAndTasks runs on a thread-pool thread and returns its
            // report text for ImportLog.
            await Task.Run(() =>
            {
                importString = ImportMaintenanceCategoriesAndTasks(importFromModel.ImportMaintenanceCategoriesAndTasksFilePath);
            });
            ImportLog = importString;

            AppState.IsBusy = false;

            file_import_popup_window import_file_popup = new file_import_popup_window
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            import_file_popup.ShowDialog();
        }
        /// <summary>
        /// The chosen file first goes through CheckMaintenanceCategoriesPackage; any non-blank
        /// result counts as errors, is added to the report and nothing is imported. With no errors,
        /// categories and then tasks are read from fixed file names under UPDATES_FOLDER.
        /// </summary>
        private string ImportMaintenanceCategoriesAndTasks(string updateFileString)
        {
            // The header joins translated ProgramUI labels with SPACECHAR and adds the program
            // version; unlike ImportDuties2 it has no time stamp.
            string updateUpdateString = congregationData.ProgramUI.Import + congregationData.ProgramUI.SPACECHAR + congregationData.ProgramUI.Maintenance + congregationData.ProgramUI.SPACECHAR + congregationData.ProgramUI.CategoriesAndTasks +
                "\r\nProgram Version: " + ProgramConstants.MAJOR_VERSION + "." + ProgramConstants.MINOR_VERSION.ToString() + Environment.NewLine;

            string errors = "";

            errors = congregationImporter.CheckMaintenanceCategoriesPackage(updateFileString, congregationData);
            if (string.IsNullOrWhiteSpace(errors))
            {
                MaintenanceTask maintenanceTask;
                List<MaintenanceTaskCategory> maintenanceTaskCategories = new List<MaintenanceTaskCategory>();
                List<MaintenanceTask> maintenanceTasks = new List<MaintenanceTask>();

                (errors, maintenanceTaskCategories) = DynamicCallSites2.ReadTaskCategoriesFromCsv(ProgramConstants.UPDATES_FOLDER + ProgramConstants.EXPORT_MAINTENANCE_CATEGORIES_FILENAME, congregationData);
                // Read errors go into the report but do not stop the categories that were read
                // from being processed.
                updateUpdateString += errors + Environment.NewLine;

                foreach (MaintenanceTaskCategory maintenanceTaskCategory in maintenanceTaskCategories)
                {
                    // Names are compared after trimming and lower-casing, so ' Roof ' in the file
                    // matches an existing 'roof'. A matched category is reported as already
                    // imported and left unchanged.
                    MaintenanceTaskCategory existingMaintenanceTaskCategory = congregationData.MaintenanceTaskCategoriesList.FirstOrDefault(id => id.Name.Trim().ToLower() == maintenanceTaskCategory.Name.Trim().ToLower());
                    if (existingMaintenanceTaskCategory != null)
                    {
                        updateUpdateString += "Already Imported: " + maintenanceTaskCategory.Name + "}" + Environment.NewLine;
                    }
                    else
                    {
                        updateUpdateString += "Importing: " + maintenanceTaskCategory.Name + "}" + Environment.NewLine;
                        // Only unmatched categories reach SaveCategory, passed as they were read
                        // from the file.
                        congregationData.SaveCategory(maintenanceTaskCategory, false);
                    }
                }

                (errors, maintenanceTasks) = DynamicCallSites2.ImportMaintenanceTasks(ProgramConstants.UPDATES_FOLDER + ProgramConstants.EXPORT_MAINTENANCE_TASKS_FILENAME, congregationData);
                // Task read errors join the report in the same way and do not stop the loop.
                updateUpdateString += errors + Environment.NewLine;

                foreach (MaintenanceTask maintenanceTask_raw in maintenanceTasks)
                {
                    // Tasks also match by trimmed, lower-cased name. A match has its CategoryID,
                    // Link, Description and DatesCompleted overwritten with the file's values
                    // while its name and ID stay; an unmatched task is saved as read.
                    maintenanceTask = congregationData.MaintenanceTasksList.FirstOrDefault(id => id.Name.Trim().ToLower() == maintenanceTask_raw.Name.Trim().ToLower());
                    if (maintenanceTask != null)
                    {
                        updateUpdateString += "Updating: " + maintenanceTask.Name + "}" + Environment.NewLine;
                        maintenanceTask.CategoryID = maintenanceTask_raw.CategoryID;
                        maintenanceTask.Link = maintenanceTask_raw.Link;
                        maintenanceTask.Description = maintenanceTask_raw.Description;
                        // The list is replaced as a whole, not merged, so the matched task ends up
                        // with only the file's completion dates.
                        maintenanceTask.DatesCompleted = maintenanceTask_raw.DatesCompleted;
                    }
                    else
                    {
                        updateUpdateString += "Importing: " + maintenanceTask_raw.Name + "}" + Environment.NewLine;
                        congregationData.SaveTask(maintenanceTask_raw, false);
                    }
                }
            }
            else
            {
                // On a failed package check, the check's text ends the report with no newline
                // added.
                updateUpdateString += errors;
            }

            return updateUpdateString;
        }

        public ICommand ImportMaintenanceAssignmentsFromNWScheduler
        {
            get { return new RelayCommand(ImportMaintenanceAssignmentsFromNWSchedulerExecute); }
        }
        /// <summary>
        /// Same gating and dialog sequence as the categories-and-tasks import, using
        /// ImportMaintenanceAssignmentsWindow and its own path field.
        /// </summary>
        public async void ImportMaintenanceAssignmentsFromNWSchedulerExecute()
        {
            using var _ = BeginOperation(nameof(ImportMaintenanceAssignmentsFromNWSchedulerExecute));

            if (congregationData.RegistrationProcessor.ProgramStatus == NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired)
            {
                CSharpHelpers.ForceClearPressedKeyStates();
                return;
            }

            if (congregationData.UserAccess.ScheduleMaintenanceAccess != ViewAccessTypes.Edit)
            {
                CSharpHelpers.ForceClearPressedKeyStates();
                MessageBox.Show(congregationData.Language.Lbl_NoPermission, congregationData.Language.Lbl_Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            ImportFromModel importFromModel = new ImportFromModel
            {
                ImportMaintenanceAssignmentsFilePath = ""
            };

            ImportMaintenanceAssignmentsWindow importMaintenanceCategoriesAndTasksWindow = new ImportMaintenanceAssignmentsWindow();
            importMaintenanceCategoriesAndTasksWindow.DataContext = importFromModel;
            importMaintenanceCategoriesAndTasksWindow.ViewModel = this;
            importMaintenanceCategoriesAndTasksWindow.ShowDialog();

            //If file path was left blank by user
            if (importFromModel.ImportMaintenanceAssignmentsFilePath == "")
            {
                MessageBox.Show(congregationData.Language.Program_Error_Blank_File_Path);
                return;
            }

            AppState.IsBusyTextContent = congregationData.Language.Lbl_ImportingMaintenances;
            AppState.IsBusyProgress = 0;
            AppState.IsBusy = true;

            string importString = string.Empty;
            await Task.Run(() =>
            {
                importString = ImportMaintenanceAssignments(importFromModel.ImportMaintenanceAssignmentsFilePath);
            });
            ImportLog = importString;

            AppState.IsBusy = false;

            file_import_popup_window import_file_popup = new file_import_popup_window
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            import_file_popup.ShowDialog();
        }
        /// <summary>
        /// The file is checked with CheckMaintenanceTaskAssignmentsPackage first; when that returns
        /// blank text, duties are read from a fixed file name under UPDATES_FOLDER and merged into
        /// DutiesList by ID.
        /// </summary>
        private string ImportMaintenanceAssignments(string updateFileString)
        {
            string updateUpdateString = congregationData.ProgramUI.Import + congregationData.ProgramUI.SPACECHAR + congregationData.ProgramUI.Maintenance + congregationData.ProgramUI.SPACECHAR + congregationData.ProgramUI.Assignments +
                "\r\nProgram Version: " + ProgramConstants.MAJOR_VERSION + "." + ProgramConstants.MINOR_VERSION.ToString() + Environment.NewLine;

            string errors = "";
            Duty duty;

            errors = congregationImporter.CheckMaintenanceTaskAssignmentsPackage(updateFileString, congregationData);
            if (string.IsNullOrWhiteSpace(errors))
            {
                List<Duty> dutiesList = null;
                (errors, dutiesList) = DynamicCallSites2.ImportDuties(ProgramConstants.UPDATES_FOLDER + ProgramConstants.EXPORT_MAINTENANCE_TASK_ASSIGNMENTS_FILENAME, congregationData);
                updateUpdateString += errors + Environment.NewLine;

                // Read errors are reported, and the loop still runs over whatever list
                // ImportDuties returned.
                foreach (Duty dutyFromExcel in dutiesList)
                {
                    // Attempt to find existing duty
                    duty = congregationData.DutiesList.FirstOrDefault(id => id.ID == dutyFromExcel.ID);
                    // A match on ID updates only NeighborCongregationID, AssignTo and UserID; the
                    // stored duty's Date, MaintenanceTaskID and ExpiryDate stay as they are.
                    if (duty != null)
                    {
                        // The report names the task through GetTaskName and gives the duty's date
                        // in the short date format.
                        updateUpdateString += "Updating Maintenance: " + congregationData.GetTaskName(duty.MaintenanceTaskID) + " " + duty.Date.ToString(congregationData.Settings.ShortDateFormat) + Environment.NewLine;
                        duty.NeighborCongregationID = dutyFromExcel.NeighborCongregationID;
                        duty.AssignTo = dutyFromExcel.AssignTo;
                        duty.UserID = dutyFromExcel.UserID;
                    }
                    else
                    {
                        updateUpdateString += "Importing Maintenance: " + congregationData.GetTaskName(dutyFromExcel.MaintenanceTaskID) + " " + dutyFromExcel.Date.ToString(congregationData.Settings.ShortDateFormat) + Environment.NewLine;
                        // An unmatched duty gets a newly generated ID before saving, so the ID it
                        // carried in the file is not kept.
                        dutyFromExcel.ID = congregationData.GenerateUniqueDutyId();
                        congregationData.SaveDuty(dutyFromExcel, false);
                    }
                }
            }
            else
            {
                updateUpdateString += errors;
            }

            return updateUpdateString;
        }
        #endregion

        #region MaintenanceCategories
        public ICommand ImportMaintenanceCategoriesFromCSV
        {
            get { return new RelayCommand(ImportMaintenanceCategoriesFromCSVExecute); }
        }
        /// <summary>
        /// Imports a single categories file chosen in ImportFromCSVWindow; start and finish entries
        /// go to Maintenance Categories Info Import Log.txt.
        /// </summary>
        public async void ImportMaintenanceCategoriesFromCSVExecute()
        {
            using var _ = BeginOperation(nameof(ImportMaintenanceCategoriesFromCSVExecute));

            if (congregationData.RegistrationProcessor.ProgramStatus == NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired)
            {
                CSharpHelpers.ForceClearPressedKeyStates();
                return;
            }

            if (congregationData.UserAccess.ScheduleMaintenanceAccess != ViewAccessTypes.Edit)
            {
                CSharpHelpers.ForceClearPressedKeyStates();
                MessageBox.Show(congregationData.Language.Lbl_NoPermission, congregationData.Language.Lbl_Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            ImportFromModel importFromModel = new ImportFromModel
            {
                ImportMaintenanceCategoriesFilePath = ""
            };

            ImportFromCSVWindow importFromCSVWindow = new ImportFromCSVWindow();
            importFromCSVWindow.DataContext = importFromModel;
            importFromCSVWindow.ViewModel = this;
            importFromCSVWindow.ShowDialog();

            //If file path was left blank by user
            if (importFromModel.ImportMaintenanceCategoriesFilePath == "")
            {
                MessageBox.Show(congregationData.Language.Program_Error_Blank_File_Path);
                return;
            }

            congregationData.WriteToMonitor(congregationData.ChosenFolders.Backup + @"\Maintenance Categories Info Import Log.txt", DateTime.Now.ToString() + " - Importing Maintenance Categories from File: " + importFromModel.ImportMaintenanceCategoriesFilePath);

            AppState.IsBusyTextContent = congregationData.Language.Lbl_ImportingMaintenanceCategories;
            AppState.IsBusyProgress = 0;
            AppState.IsBusy = true;

            string importString = string.Empty;
            await Task.Run(() =>
            {
                importString = ImportMaintenanceCategories(importFromModel.ImportMaintenanceCategoriesFilePath);
            });
            ImportLog = importString;

            congregationData.WriteToMonitor(congregationData.ChosenFolders.Backup + @"\Maintenance Categories Info Import Log.txt", DateTime.Now.ToString() + " - Finished Importing Maintenance Categories Info.");

            AppState.IsBusy = false;

            file_import_popup_window import_file_popup = new file_import_popup_window
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            import_file_popup.ShowDialog();
        }
        /// <summary>
        /// Unlike the combined import, this reads the given file directly with no package check,
        /// and wraps the work in a try block.
        /// </summary>
        private string ImportMaintenanceCategories(string updateFileString)
        {
            string updateUpdateString = congregationData.ProgramUI.Import + congregationData.ProgramUI.SPACECHAR + congregationData.ProgramUI.Maintenance + congregationData.ProgramUI.SPACECHAR + congregationData.ProgramUI.Categories +
                "\r\nProgram Version: " + ProgramConstants.MAJOR_VERSION + "." + ProgramConstants.MINOR_VERSION.ToString() + Environment.NewLine;

            string errors = "";

            List<MaintenanceTaskCategory> maintenanceTaskCategories = new List<MaintenanceTaskCategory>();
            MaintenanceTaskCategory existingMaintenanceTaskCategory;
            try
            {
                //Get data
                (errors, maintenanceTaskCategories) = DynamicCallSites2.ReadTaskCategoriesFromCsv(updateFileString, congregationData);
                updateUpdateString += errors + Environment.NewLine;

                foreach (MaintenanceTaskCategory maintenanceTaskCategory in maintenanceTaskCategories)
                {
                    // Same trimmed, lower-cased name match as the combined import; categories
                    // already present are reported and left untouched.
                    existingMaintenanceTaskCategory = congregationData.MaintenanceTaskCategoriesList.FirstOrDefault(id => id.Name.Trim().ToLower() == maintenanceTaskCategory.Name.Trim().ToLower());
                    if (existingMaintenanceTaskCategory != null)
                    {
                        updateUpdateString += "Already Imported: " + maintenanceTaskCategory.Name + "}" + Environment.NewLine;
                    }
                    else
                    {
                        updateUpdateString += "Importing: " + maintenanceTaskCategory.Name + "}" + Environment.NewLine;
                        congregationData.SaveCategory(maintenanceTaskCategory, false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is appended in full, with type, message and stack trace, so it
                // reaches ImportLog and the popup instead of faulting the task. Categories already
                // passed to SaveCategory before the exception are not undone here.
                updateUpdateString += ex.ToString();
            }

            return updateUpdateString;
        }
        #endregion
        #endregion
    }
}
