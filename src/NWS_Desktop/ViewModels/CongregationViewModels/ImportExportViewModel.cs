/*
 * Holds the import commands of the congregation import/export view model, plus two helpers that
 * turn a file into saved persons. Each async command follows the same path: it opens an activity
 * scope and picks a file. It then takes a backup whose result must start with "Success:", runs an
 * importer, shows its summary text, refreshes repositories and sends mutation notices. The two
 * helpers enforce the person caps for the program status before each person. They also re-point
 * reports and emergency contacts whenever a person's ID changes, so linked records follow their
 * person. All members share congregationData and the view model's selection properties (file name,
 * data types, date, date format and the ImportPerson* switches), which the dialogs bind to because
 * they use this object as DataContext.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Linq;
using MicroMvvm;
using System.Collections.Generic;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using Microsoft.Win32;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;

namespace NWS_Desktop.ViewModels.CongregationViewModels
{
    public partial class ImportExportViewModel : ObservableObject
    {
        #region Csv Export/Import
        /// <summary>
        /// Reads a person transfer package and saves its persons, reports and emergency contacts,
        /// returning a log text built line by line. It returns an empty string instead of a log
        /// when the package gives no person or report list. For each person it checks the caps,
        /// remaps IDs so linked records follow, resets the congregation-specific fields, and saves
        /// the person. It then saves that person's reports and contacts, so nothing is saved for a
        /// person skipped by a cap.
        /// </summary>
        private string ImportKhsFile(string filename)
        {
            // The log starts with the localized import label and the program's major.minor version
            // on its own line.
            string result = $"{congregationData.ProgramUI.ImportPersons} {ProgramConstants.MAJOR_VERSION}.{ProgramConstants.MINOR_VERSION}" + Environment.NewLine;
            string info = string.Empty;

            // These initial values are all replaced by the tuple the importer returns; only the
            // returned lists are used below.
            List<Person> listOfPersons = null;
            List<PublisherReport> listOfReports = null;
            List<EmergencyContact> listOfEC = new List<EmergencyContact>();

            (info, listOfPersons, listOfReports, listOfEC) = congregationImporter.ReadPersonTransferPackage(filename, congregationData);

            result += info + Environment.NewLine;

            // A null list means the package could not be read, and info then carries the reason.
            // Only persons and reports are tested here.
            if (listOfPersons == null || listOfReports == null)
            {
                // Dispatcher.Invoke runs the message box on the UI thread, whichever thread calls
                // this helper.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show(info);
                });
                // An empty string tells the caller that nothing was imported, as opposed to a log
                // with lines in it.
                return string.Empty;
            }

            result += $"Number of Persons: {listOfPersons.Count()}" + Environment.NewLine;
            result += $"Number of Reports: {listOfReports.Count()}" + Environment.NewLine;

            foreach (var person in listOfPersons)
            {
                // Individual and CongregationSilver share the lower cap. The check compares the
                // current PersonsCount before each person, so a skipped person is only named in
                // the log, and its reports and contacts stay unsaved.
                if (congregationData.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.Individual ||
                    congregationData.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.CongregationSilver)
                {
                    if (congregationData.PersonsCount >= ProgramConstants.MAX_PERSONS_INDIVIDUAL_CONGREGATION_SILVER)
                    {
                        result += $"{person.DisplayName}" + $": {congregationData.ProgramUI.FeatureExceeded250Persons}" + Environment.NewLine;
                        continue;
                    }
                }

                // This cap is tested for every program status, including the two lower tiers
                // above.
                if (congregationData.PersonsCount >= ProgramConstants.MAX_PERSONS_CONGREGATION_GOLD)
                {
                    result += $"{person.DisplayName}" + $": {congregationData.ProgramUI.FeatureExceeded350Persons}" + Environment.NewLine;
                    continue;
                }

                // The ID is captured before any remapping, because the second remap step below
                // looks up reports and contacts by this original value.
                int personID = person.ID;
                int legacyPersonID = person.LegacyPersonID;

                // Records keyed by the person's legacy ID are moved to the current ID, and the
                // legacy ID is cleared. Example: ID 12 and legacy ID 7 turn every report and
                // contact with PersonID 7 into PersonID 12.
                if (legacyPersonID > 0)
                {
                    foreach (PublisherReport report in listOfReports.Where(a => a.PersonID == legacyPersonID))
                        report.PersonID = personID;

                    foreach (EmergencyContact contact in listOfEC.Where(a => a.PersonID == legacyPersonID))
                        contact.PersonID = personID;

                    person.LegacyPersonID = 0;
                }

                // A missing (zero or negative) ID, or one already used by a local person, gets a
                // fresh unique ID, and records are re-pointed again. The order matters. Example:
                // legacy ID 7, ID 12 taken locally, new ID 40: reports go 7 to 12 in the step
                // above, then 12 to 40 here, so they still end on the saved person.
                if (personID <= 0 || congregationData.Persons.Any(p => p.ID == personID))
                {
                    int newPersonID = congregationData.GenerateUniquePersonId();

                    foreach (PublisherReport report in listOfReports.Where(a => a.PersonID == personID))
                        report.PersonID = newPersonID;

                    foreach (EmergencyContact contact in listOfEC.Where(a => a.PersonID == personID))
                        contact.PersonID = newPersonID;

                    person.ID = newPersonID;
                }

                // Each imported person logs its final ID with its Active and Removed values, so
                // the log can be checked against the saved records.
                result += "– Import: " + person.DisplayName + " ID: " + person.ID + " | " + person.Active + " | " + person.Removed + Environment.NewLine;

                // These fields are reset before saving, so the person joins this congregation
                // without a field service group. The person also gets a freshly generated app PIN,
                // is not marked as moved and has no expiry date.
                person.FieldServiceGroupID = 0;
                person.AppPIN = HelperMethods.GenerateRandomNumber();
                person.CongregationID = congregationData.Congregation.ID;
                person.Moved = false;
                person.ExpiryDate = null;
                congregationData.SavePerson(person, false, false);

                // The app send flags are set only when the congregation app is enabled and the
                // person is an app person. Contact information is flagged only if either
                // contact-display setting is on. These flags are set after SavePerson has been
                // called.
                if (congregationData.CongregationApp.AppEnabled && person.IsAppPerson)
                {
                    person.SendToAppAuthentication = true;
                    person.SendToAppBasicInformation = true;
                    if (congregationData.CongregationApp.AppShowMyContactInformation || congregationData.CongregationApp.AppShowPublisherInformationContactInformation)
                        person.SendToAppContactInformation = true;
                }

                // Reports are matched on the person's final ID and grouped by Date, and only the
                // first report of each date is saved. Example: three reports, two with the same
                // date, leave two saved reports.
                foreach (PublisherReport report in listOfReports.Where(a => a.PersonID == person.ID).GroupBy(a => a.Date).Select(g => g.First()))
                {
                    congregationData.SavePublisherReport(report, false);
                    result += $"–– Report with date from import: {report.Date.ToString(congregationData.Settings.ShortDateFormat)} ID: {report.PersonID}" + Environment.NewLine;
                }

                // Contacts are not deduplicated; every contact now pointing at the final ID is
                // saved.
                foreach (EmergencyContact contact in listOfEC.Where(a => a.PersonID == person.ID))
                {
                    congregationData.SaveEmergencyContact(contact, false);
                    result += $"–– Emergency Contact: {contact.Name} ID: {contact.PersonID}" + Environment.NewLine;
                }
            }
            return result;
        }

        /// <summary>
        /// A new RelayCommand is built on each read of the property and runs ImportFileWithLog.
        /// </summary>
        public ICommand ImportPersonsFromCSV
        {
            get { return new RelayCommand(ImportFileWithLog); }
        }
        #endregion

        #region Import KHS/TSW /CLM / Hourglass
        /// <summary>
        /// Reads a person list with the selected date format and merges it into the local persons
        /// by name. A person whose name matches a local person updates that person, only in the
        /// field groups switched on by ImportPersonInformation, ImportPersonSpiritual and
        /// ImportPersonAssign. A person with no match is added with a new ID. The returned text
        /// lists each update, addition and cap skip.
        /// </summary>
        private string ImportCsvPersons(string filename)
        {
            string info = string.Empty;

            // The empty list is replaced by the list the reader returns.
            List<Person> listOfPersons = new List<Person>();

            (info, listOfPersons) = DynamicCallSites2.ReadPersonsFromKHS(filename, congregationData, SelectedDateFormat);

            info += Environment.NewLine;
            info += $"Number of Persons: {listOfPersons.Count}" + Environment.NewLine;
            foreach (Person person in listOfPersons)
            {
                // The same caps as in ImportKhsFile are tested before matching, so at the cap even
                // persons that would only update an existing record are skipped.
                if (congregationData.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.Individual ||
                    congregationData.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.CongregationSilver)
                {
                    if (congregationData.PersonsCount >= ProgramConstants.MAX_PERSONS_INDIVIDUAL_CONGREGATION_SILVER)
                    {
                        info += $"{person.DisplayName}" + $": {congregationData.ProgramUI.FeatureExceeded250Persons}" + Environment.NewLine;
                        continue;
                    }
                }

                if (congregationData.PersonsCount >= ProgramConstants.MAX_PERSONS_CONGREGATION_GOLD)
                {
                    info += $"{person.DisplayName}" + $": {congregationData.ProgramUI.FeatureExceeded350Persons}" + Environment.NewLine;
                    continue;
                }

                // The match compares trimmed, upper-cased first and last names; the middle name
                // plays no part. Example: " anna " / "SMITH" matches a local "Anna" / "Smith".
                // With two local persons of the same name, the first in PersonsList is the one
                // updated.
                var match = congregationData.PersonsList.FirstOrDefault(p => p.FirstName.ToUpper().Trim() == person.FirstName.ToUpper().Trim() && p.LastName.ToUpper().Trim() == person.LastName.ToUpper().Trim());

                // A matched person is changed in place on the object from PersonsList; this method
                // calls no save for these updates, only for new persons.
                if (match != null)
                {
                    info += $"– Update: {match.DisplayName}" + $" ID: {match.ID}" + Environment.NewLine;

                    // Text fields overwrite only when the incoming value is not string.Empty, so
                    // blank cells keep local data. A null incoming string is not equal to
                    // string.Empty, so it is copied. Group and family IDs copy only when nonzero,
                    // and DOB only when set. Gender, Anointed, Removed, ElderlyInfirm, Child and
                    // CustomInformation1 are always copied.
                    if (ImportPersonInformation)
                    {
                        if (person.MiddleName != string.Empty) match.MiddleName = person.MiddleName;
                        if (person.PhoneMobile != string.Empty) match.PhoneMobile = person.PhoneMobile;
                        if (person.PhoneHome != string.Empty) match.PhoneHome = person.PhoneHome;
                        if (person.PhoneWork != string.Empty) match.PhoneWork = person.PhoneWork;
                        if (person.Address != string.Empty) match.Address = person.Address;
                        if (person.Email != string.Empty) match.Email = person.Email;
                        match.Gender = person.Gender;
                        if (person.FieldServiceGroupID != 0) match.FieldServiceGroupID = person.FieldServiceGroupID;
                        if (person.FamilyID != 0) match.FamilyID = person.FamilyID;
                        if (person.DOB != null) match.DOB = person.DOB;
                        match.Anointed = person.Anointed;
                        match.Removed = person.Removed;
                        match.ElderlyInfirm = person.ElderlyInfirm;
                        match.Child = person.Child;
                        match.CustomInformation1 = person.CustomInformation1;
                        if (person.Notes != string.Empty) match.Notes = person.Notes;


                    }

                    // Privilege, Active, Regular and PioneerStatus are always taken from the file.
                    if (ImportPersonSpiritual)
                    {
                        match.Privilege = person.Privilege;
                        match.Active = person.Active;
                        match.Regular = person.Regular;
                        match.PioneerStatus = person.PioneerStatus;

                        // A null date in the file leaves the local date as it is, so an empty
                        // column cannot clear a recorded baptism, RP, first-month or removed date.
                        if (person.DateOfBaptism != null)
                            match.DateOfBaptism = person.DateOfBaptism;
                        if (person.DateOfRP != null)
                            match.DateOfRP = person.DateOfRP;
                        if (person.DateOfFirstMonth != null)
                            match.DateOfFirstMonth = person.DateOfFirstMonth;
                        if (person.DateOfRemoved != null)
                            match.DateOfRemoved = person.DateOfRemoved;


                        // The custom spiritual values and their dates or texts are copied as they
                        // are, nulls included, so the file's values replace the local ones.
                        match.CustomSpiritual1 = person.CustomSpiritual1;
                        match.CustomSpiritual1Date = person.CustomSpiritual1Date;
                        match.CustomSpiritual2 = person.CustomSpiritual2;
                        match.CustomSpiritual2Date = person.CustomSpiritual2Date;
                        match.CustomSpiritual3 = person.CustomSpiritual3;
                        match.CustomSpiritual3Date = person.CustomSpiritual3Date;
                        match.CustomSpiritual4 = person.CustomSpiritual4;
                        match.CustomSpiritual4Text = person.CustomSpiritual4Text;
                        match.CustomSpiritual5 = person.CustomSpiritual5;
                        match.CustomSpiritual5Text = person.CustomSpiritual5Text;
                        match.CustomSpiritual6 = person.CustomSpiritual6;
                        match.CustomSpiritual6Text = person.CustomSpiritual6Text;
                        match.CustomSpiritual7 = person.CustomSpiritual7;
                        match.CustomSpiritual7Date = person.CustomSpiritual7Date;
                    }

                    // Every assignment flag is copied without a condition, so a false in the file
                    // clears a local assignment.
                    if (ImportPersonAssign)
                    {
                        match.UseForChairman = person.UseForChairman;
                        match.UseForAuxiliaryCounselor = person.UseForAuxiliaryCounselor;
                        match.UseForPrayers = person.UseForPrayers;
                        match.UseForTreasuresTalk = person.UseForTreasuresTalk;
                        match.UseForTreasuresGems = person.UseForTreasuresGems;
                        match.UseForTreasuresBR = person.UseForTreasuresBR;
                        match.UseForApplyIC = person.UseForApplyIC;
                        match.UseForApplyRV = person.UseForApplyRV;
                        match.UseForApplyBS = person.UseForApplyBS;
                        match.UseForApplyExplaining = person.UseForApplyExplaining;
                        match.UseForApplyStudentTalk = person.UseForApplyStudentTalk;
                        match.UseForApplyAssistant = person.UseForApplyAssistant;
                        match.UseForLivingParts = person.UseForLivingParts;
                        match.UseForCBS = person.UseForCBS;
                        match.UseForCBSReader = person.UseForCBSReader;
                        match.UseForPublicTalksLocal = person.UseForPublicTalksLocal;
                        match.UseForPublicTalksAway = person.UseForPublicTalksAway;
                        match.PublicTalksCanGive = person.PublicTalksCanGive;
                        match.UseForWeekendChairman = person.UseForWeekendChairman;
                        match.UseForWatchtowerReader = person.UseForWatchtowerReader;
                        match.UseForCustomWeekendAssignment1 = person.UseForCustomWeekendAssignment1;
                        match.UseForCustomWeekendAssignment2 = person.UseForCustomWeekendAssignment2;
                        match.UseForHospitality = person.UseForHospitality;
                        match.UseForPublicWitnessing = person.UseForPublicWitnessing;
                        match.UseForConductFSGroups = person.UseForConductFSGroups;
                        match.UseForCustomFS = person.UseForCustomFS;
                        match.UseForFSPrayers = person.UseForFSPrayers;
                        match.UseForDuty1 = person.UseForDuty1;
                        match.UseForDuty2 = person.UseForDuty2;
                        match.UseForDuty3 = person.UseForDuty3;
                        match.UseForDuty4 = person.UseForDuty4;
                        match.UseForDuty5 = person.UseForDuty5;
                        match.UseForDuty6 = person.UseForDuty6;
                        match.UseForDuty7 = person.UseForDuty7;
                        match.UseForDuty8 = person.UseForDuty8;
                        match.UseForMaintenance = person.UseForMaintenance;
                        match.UseForCleaningType1 = person.UseForCleaningType1;
                        match.UseForCleaningType2 = person.UseForCleaningType2;
                        match.UseForCleaningType3 = person.UseForCleaningType3;
                        match.UseForCleaningType4 = person.UseForCleaningType4;
                        match.UseForGardenCareType1 = person.UseForGardenCareType1;
                        match.UseForGardenCareType2 = person.UseForGardenCareType2;
                    }
                }
                else
                {
                    // A new person always gets a generated ID, so any ID read from the file is
                    // discarded. The person also gets this congregation's ID and a new app PIN
                    // before being saved.
                    person.CongregationID = congregationData.Congregation.ID;
                    person.ID = congregationData.GenerateUniquePersonId();
                    person.AppPIN = HelperMethods.GenerateRandomNumber();
                    congregationData.SavePerson(person, false, false);

                    // Only added persons report their new ID here; updates were logged before
                    // their fields were copied.
                    info += $"– Import: {person.DisplayName}" + $" ID: {person.ID}" + Environment.NewLine;
                }
            }
            return info;
        }

        public ICommand ImportPersonsFromKHS
        {
            // The command builds a fresh RelayCommand on each read and opens the data type dialog.
            get { return new RelayCommand(ShowKhsImportDialog); }
        }

        /// <summary>
        /// Shows a modal dialog bound to this view model so the user can choose a file and the data
        /// types to import. It starts with the file name cleared and four types preselected. On OK
        /// it converts the chosen display strings back to ImportDataType values and passes them,
        /// with the file name, to ImportKhsDataAsync.
        /// </summary>
        private void ShowKhsImportDialog()
        {
            // The using declaration disposes the scope when the method returns, whether or not the
            // dialog was confirmed.
            using var activityScope = DiagnosticLogHelper.BeginOperation("EditMenu.ImportPersonsFromKHS", null, null, false, false);

            SelectedKHSDataFileName = string.Empty;
            SelectedImportKHSDataTypes.Clear();
            // Preselection reads display strings by the enum's value as an index, so
            // KHSDataToImportTypes must list its strings in the same order as ImportDataType.
            SelectedImportKHSDataTypes.Add(congregationData.ProgramUI.KHSDataToImportTypes.ElementAt((int)ImportDataType.Persons));
            SelectedImportKHSDataTypes.Add(congregationData.ProgramUI.KHSDataToImportTypes.ElementAt((int)ImportDataType.Students));
            SelectedImportKHSDataTypes.Add(congregationData.ProgramUI.KHSDataToImportTypes.ElementAt((int)ImportDataType.Aides));
            SelectedImportKHSDataTypes.Add(congregationData.ProgramUI.KHSDataToImportTypes.ElementAt((int)ImportDataType.Reports));

            ImportDataTypesDialog importPersonsFromKHSDialog = new ImportDataTypesDialog()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };

            // GetValueOrDefault treats a dialog closed without a result (null) as a cancel.
            if (importPersonsFromKHSDialog.ShowDialog().GetValueOrDefault())
            {
                List<ImportDataType> selectedKHSData = new List<ImportDataType>();
                foreach (object obj in SelectedImportKHSDataTypes)
                {
                    string selecteddDataType = obj.ToString();
                    // The position of each selected string in KHSDataToImportTypes is cast back to
                    // the enum, which relies on the same ordering rule as the preselection. A
                    // string missing from the list would give IndexOf -1.
                    int index = congregationData.ProgramUI.KHSDataToImportTypes.IndexOf(selecteddDataType);
                    selectedKHSData.Add((ImportDataType)index);
                }
                ImportKhsDataAsync(SelectedKHSDataFileName, selectedKHSData);
            }
        }
        #region Import TSW Theocratic School
        public ICommand ImportPersonsFromTSWin
        {
            // Builds a RelayCommand that runs RunTsWinImportAsync.
            get { return new RelayCommand(RunTsWinImportAsync); }
        }
#endregion
        #region Livingwords Hourglass Integration
        public ICommand ImportPersonsFromHourglass
        {
            get
            {
                // Imports persons from an .xlsx workbook. It refreshes the congregation metadata
                // and logs the loaded counts, then asks for the file. The import runs only if the
                // user picks a file and the backup succeeds. The scope is completed only on that
                // path, so a cancel or failed backup ends with the scope disposed but not
                // completed.
                return new RelayCommand(async () =>
                {
                    using var activityScope = congregationData.DeckhandActivityLogger.BeginFeatureOperation("EditMenu.ImportPersonsFromExcel",
                        new
                        {
                            congregationData.Congregation.ID
                        });
                    await congregationData.WriteActivityTimingAsync("ImportExport.ExportPersons.Start");

                    string info = string.Empty;
                    await congregationData.NotifyCongregationMutatedAsync(MutationKind.CongregationMetadataRefreshed, congregationData.Congregation.ID);
                    // LogActivityTiming receives a lambda, so the listed values and the stopwatch
                    // text are read when the logger runs it.
                    congregationData.LogActivityTiming("ImportExport.ImportPersonsFromExcel.Loaded", stopWatch =>
                    [
                        congregationData.Congregation.ID,
                        congregationData.Congregation.Name,
                        congregationData.PersonsList.Count,
                        congregationData.PublisherReportsList.Count,
                        congregationData.ArchivedPublisherReportsList.Count,
                        congregationData.EmergencyContactsList.Count,
                        stopWatch.Text
                    ]);

                    Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog
                    {
                        Title = congregationData.ProgramUI.ImportSelectFile,
                        Filter = $"{congregationData.ProgramUI.ImportExcelFilterXLSX} (*.xlsx)|*.xlsx",
                        Multiselect = false
                    };

                    // A closed dialog (null) counts as cancel, and nothing else happens in the
                    // command.
                    bool result = openFileDialog.ShowDialog().GetValueOrDefault();

                    if (result)
                    {
                        // The backup runs before any data changes. Its result is a text, and only
                        // one starting with "Success:" in any letter case lets the import go on.
                        string backupResult = await congregationData.BackupCongregationData(LocalBackupReason.Import, false);
                        if (!backupResult.StartsWith("Success:", StringComparison.OrdinalIgnoreCase))
                        {
                            // A failed backup shows the localized cancel message followed by the
                            // backup's own text, logs it, and returns before the import.
                            MessageBox.Show(
                                $"{congregationData.ProgramUI.BackupFailedImportCancelled}\n\n{backupResult}");
                            congregationData.LogActivityTiming("ImportExport.ImportPersonsFromExcel.BackupFailed", stopWatch =>
                            [
                                congregationData.Congregation.ID,
                                congregationData.Congregation.Name,
                                "Excel",
                                openFileDialog.FileName,
                                backupResult,
                                stopWatch.Text
                            ]);
                            return;
                        }

                        // The Hourglass importer receives the file, the congregation and the data
                        // object, and returns the summary text shown next.
                        info = ImportExportExecution.ImportPersonsFromExcelHourglass(openFileDialog.FileName, congregationData.Congregation, congregationData);

                        MessageBox.Show(info);

                        // PersonUpdated and PersonMoved are combined as flags into one notice for
                        // this congregation.
                        await congregationData.NotifyCongregationMutatedAsync(MutationKind.PersonUpdated | MutationKind.PersonMoved, congregationData.Congregation.ID);
                        congregationData.LogActivityTiming("ImportExport.ImportPersonsFromExcel.OperationCompleted", stopWatch =>
                        [
                            congregationData.Congregation.ID,
                            congregationData.Congregation.Name,
                            "Excel",
                            openFileDialog.FileName,
                            false,
                            "Before",
                            congregationData.PersonsList.Count,
                            congregationData.PublisherReportsList.Count,
                            congregationData.ArchivedPublisherReportsList.Count,
                            congregationData.EmergencyContactsList.Count,
                            "After",
                            congregationData.PersonsList.Count,
                            congregationData.PublisherReportsList.Count,
                            congregationData.ArchivedPublisherReportsList.Count,
                            congregationData.EmergencyContactsList.Count,
                            stopWatch.Text
                        ]);

                        activityScope.Complete(new
                        {
                            congregationData.Congregation.ID,
                            congregationData.Congregation.Name,
                            ImportFormat = "Excel",
                            FileName = openFileDialog.FileName
                        });
                    }
                });
            }
        }
#endregion

        #region Import Deckhand
        public ICommand ImportPersonsFromDeckhand
        {
            get
            {
                // Imports from a Deckhand file. It follows the same backup-gated flow as the Excel
                // import, but the dialog has no filter and the file must also exist. After the
                // import, the Students, Notes and Resources repositories are refreshed before the
                // mutation notice.
                return new RelayCommand(async () =>
                {
                    using var activityScope = congregationData.DeckhandActivityLogger.BeginFeatureOperation("EditMenu.ImportPersonsFromDeckhand",
                        new
                        {
                            congregationData.Congregation.ID
                        });
                    await congregationData.WriteActivityTimingAsync("ImportExport.ExportPersons.Start");

                    string info = string.Empty;
                    await congregationData.NotifyCongregationMutatedAsync(MutationKind.CongregationMetadataRefreshed, congregationData.Congregation.ID);
                    congregationData.LogActivityTiming("ImportExport.ImportPersonsFromDeckhand.Loaded", stopWatch =>
                    [
                        congregationData.Congregation.ID,
                        congregationData.Congregation.Name,
                        congregationData.PersonsList.Count,
                        congregationData.StudiesList.Count,
                        congregationData.NoteList.Count,
                        congregationData.ResourcesList.Count,
                        congregationData.PublisherReportsList.Count,
                        congregationData.ArchivedPublisherReportsList.Count,
                        congregationData.EmergencyContactsList.Count,
                        stopWatch.Text
                    ]);

                    var openDialog = new Microsoft.Win32.OpenFileDialog
                    {
                        Title = congregationData.ProgramUI.ImportSelectFile
                    };

                    bool proceed = openDialog.ShowDialog().GetValueOrDefault();

                    // File.Exists is checked because this dialog has no filter, so any path the
                    // dialog returns is tested before use.
                    if (proceed && System.IO.File.Exists(openDialog.FileName))
                    {
                        string backupResult = await congregationData.BackupCongregationData(LocalBackupReason.Import, false);
                        if (!backupResult.StartsWith("Success:", StringComparison.OrdinalIgnoreCase))
                        {
                            MessageBox.Show(
                                $"{congregationData.ProgramUI.BackupFailedImportCancelled}\n\n{backupResult}");
                            congregationData.LogActivityTiming("ImportExport.ImportPersonsFromDeckhand.BackupFailed", stopWatch =>
                            [
                                congregationData.Congregation.ID,
                                congregationData.Congregation.Name,
                                "Deckhand",
                                openDialog.FileName,
                                backupResult,
                                stopWatch.Text
                            ]);
                            return;
                        }

                        info = ImportExportExecution.ImportPersonsFromDeckhand(congregationData.Congregation, openDialog.FileName, congregationData);

                        MessageBox.Show(info);

                        // The three repository updates are awaited one after another, so all are
                        // done before listeners get the mutation notice.
                        await congregationData.LocalPersistenceSvc.UpdateRepository(CommonDataSetTypes.Students);
                        await congregationData.LocalPersistenceSvc.UpdateRepository(CommonDataSetTypes.Notes);
                        await congregationData.LocalPersistenceSvc.UpdateRepository(CommonDataSetTypes.Resources);
                        await congregationData.NotifyCongregationMutatedAsync(MutationKind.PersonUpdated | MutationKind.PersonMoved, congregationData.Congregation.ID);
                        congregationData.LogActivityTiming("ImportExport.ImportPersonsFromDeckhand.OperationCompleted", stopWatch =>
                        [
                            congregationData.Congregation.ID,
                            congregationData.Congregation.Name,
                            "Deckhand",
                            openDialog.FileName,
                            false,
                            "Before",
                            congregationData.PersonsList.Count,
                            congregationData.StudiesList.Count,
                            congregationData.NoteList.Count,
                            congregationData.ResourcesList.Count,
                            congregationData.PublisherReportsList.Count,
                            congregationData.ArchivedPublisherReportsList.Count,
                            congregationData.EmergencyContactsList.Count,
                            "After",
                            congregationData.PersonsList.Count,
                            congregationData.StudiesList.Count,
                            congregationData.NoteList.Count,
                            congregationData.ResourcesList.Count,
                            congregationData.PublisherReportsList.Count,
                            congregationData.ArchivedPublisherReportsList.Count,
                            congregationData.EmergencyContactsList.Count,
                            stopWatch.Text
                        ]);

                        // Completion records the Deckhand format and the chosen file.
                        activityScope.Complete(new
                        {
                            congregationData.Congregation.ID,
                            congregationData.Congregation.Name,
                            ImportFormat = "Deckhand",
                            FileName = openDialog.FileName
                        });
                    }
                });
            }
        }
        #endregion

        #region Import CLM
        public ICommand ImportPersonsFromCLMExplorer
        {
            // Builds a RelayCommand that runs RunClmExplorerImportAsync.
            get { return new RelayCommand(RunClmExplorerImportAsync); }
        }
        #endregion

        #region Import Field Service Reports
        public ICommand ImportFieldServiceReports
        {
            get
            {
                // The command parameter is the date for the report dialog. CanExecute ignores it
                // and allows the command only when the program status is not Expired and the user
                // has Edit access to publisher records.
                return new RelayCommand<DateTime?>(
                    ShowFieldServiceReportsDialog,
                    a => congregationData.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && congregationData.UserAccess.PersonPublisherRecordsAccess == ViewAccessTypes.Edit);
            }
        }


        /// <summary>
        /// Stores the date where the dialog's bindings can read it, then shows ConfirmDialog9
        /// modally with this view model as its DataContext. The dialog's result is not used here.
        /// </summary>
        private void ShowFieldServiceReportsDialog(DateTime? date)
        {
            using var activityScope = DiagnosticLogHelper.BeginOperation("EditMenu.ImportFieldServiceReports", null, null, false, false);

            SelectedDateTime = date;
            ConfirmDialog9 personReportsRead = new ConfirmDialog9()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            personReportsRead.ShowDialog();
        }
        #endregion

        public ICommand ImportFieldServiceReportsFromDeckhand
        {
            // Uses the same Expired and Edit-access condition as the other report imports.
            get { return new RelayCommand(RunDeckhandReportImportAsync, () => congregationData.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && congregationData.UserAccess.PersonPublisherRecordsAccess == ViewAccessTypes.Edit); }
        }

        public ICommand ImportFieldServiceReportsFromCSV
        {
            get
            {
                // Imports field service reports from a CSV file. The date chosen in the report
                // dialog is kept in the scope and the logs. The metadata refresh and start log
                // come after a successful backup. The summary, repository updates, notice and
                // completion happen only when the CSV reader returns true; a false result shows
                // nothing.
                return new RelayCommand(async () =>
                {
                    using var activityScope = congregationData.DeckhandActivityLogger.BeginFeatureOperation("EditMenu.ImportFieldServiceReportFromCSV",
                        new
                        {
                            congregationData.Congregation.ID,
                            congregationData.Congregation.Name,
                            Date = SelectedDateTime
                        });

                    // This guard stops only View access when the command is executed directly.
                    // Other access values pass here and are held back by the CanExecute condition.
                    if (congregationData.UserAccess.PersonPublisherRecordsAccess == ViewAccessTypes.View)
                        return;

                    Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog
                    {
                        Title = congregationData.ProgramUI.ImportCSVSelectFile,
                        Filter = $"{congregationData.ProgramUI.ImportCSVExportToCSVSelectFileCSVFilter} (*.csv)|*.csv"
                    };
                    // The dialog allows only .csv files, and a null result counts as cancel.
                    bool result = openFileDialog.ShowDialog().GetValueOrDefault();

                    if (result)
                    {
                        string backupResult = await congregationData.BackupCongregationData(LocalBackupReason.Import, false);
                        if (!backupResult.StartsWith("Success:", StringComparison.OrdinalIgnoreCase))
                        {
                            MessageBox.Show(
                                $"{congregationData.ProgramUI.BackupFailedImportCancelled}\n\n{backupResult}");
                            congregationData.LogActivityTiming("ImportExport.ImportFieldServiceReportsFromCSV.BackupFailed", stopWatch =>
                            [
                                congregationData.Congregation.ID,
                                congregationData.Congregation.Name,
                                SelectedDateTime,
                                openFileDialog.FileName,
                                backupResult,
                                stopWatch.Text
                            ]);
                            return;
                        }

                        await congregationData.NotifyCongregationMutatedAsync(MutationKind.CongregationMetadataRefreshed, congregationData.Congregation.ID);
                        congregationData.LogActivityTiming("ImportExport.ImportFieldServiceReportsFromCSV.Start", stopWatch =>
                        [
                            congregationData.Congregation.ID,
                            congregationData.Congregation.Name,
                            SelectedDateTime,
                            congregationData.PersonsList.Count,
                            congregationData.PublisherReportsList.Count,
                            congregationData.ArchivedPublisherReportsList.Count,
                            congregationData.EmergencyContactsList.Count,
                            stopWatch.Text
                        ]);

                        // The reader returns success as a bool and hands back its details through
                        // importResult, which is formatted for the message only on success.
                        if (ImportExportCSV.ReadCSV_LocalReports(
                                openFileDialog.FileName,
                                congregationData,
                                out ImportCSVResult importResult))
                        {
                            string info = ImportCSVResultFormatter.FormatForUi(importResult, congregationData);

                            MessageBox.Show(info);

                            // The Students, Persons and PublisherReports repositories are
                            // refreshed in turn before the mutation notice.
                            await congregationData.LocalPersistenceSvc.UpdateRepository(CommonDataSetTypes.Students);
                            await congregationData.LocalPersistenceSvc.UpdateRepository(CommonDataSetTypes.Persons);
                            await congregationData.LocalPersistenceSvc.UpdateRepository(CommonDataSetTypes.PublisherReports);

                            await congregationData.NotifyCongregationMutatedAsync(MutationKind.PersonUpdated | MutationKind.PersonMoved, congregationData.Congregation.ID);
                            congregationData.LogActivityTiming("ImportExport.ImportFieldServiceReportsFromCSV.OperationCompleted", stopWatch =>
                            [
                                congregationData.Congregation.ID,
                                congregationData.Congregation.Name,
                                SelectedDateTime,
                                openFileDialog.FileName,
                                false,
                                "Before",
                                congregationData.PersonsList.Count,
                                congregationData.PublisherReportsList.Count,
                                congregationData.ArchivedPublisherReportsList.Count,
                                congregationData.EmergencyContactsList.Count,
                                "After",
                                congregationData.PersonsList.Count,
                                congregationData.PublisherReportsList.Count,
                                congregationData.ArchivedPublisherReportsList.Count,
                                congregationData.EmergencyContactsList.Count,
                                stopWatch.Text
                            ]);

                            // Completion records the CSV format, the file, and that the
                            // congregation was not overwritten.
                            activityScope.Complete(new
                            {
                                congregationData.Congregation.ID,
                                congregationData.Congregation.Name,
                                ImportFormat = "CSV",
                                FileName = openFileDialog.FileName,
                                CongregationOverwritten = false
                            });
                        }
                    }
                }, () => congregationData.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && congregationData.UserAccess.PersonPublisherRecordsAccess == ViewAccessTypes.Edit);
            }
        }
        #endregion

    }
}
