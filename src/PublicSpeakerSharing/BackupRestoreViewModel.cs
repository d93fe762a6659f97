/*
 * Backs up congregation data into a password-protected zip archive and restores chosen parts of a
 * backup into the live data held by the shared CongregationDataViewModel. A backup writes every
 * data file into a fresh temp folder through FileWriter, zips that folder with WinZip AES-256
 * encryption, can add the map files, and then deletes the folder. A restore has two stages.
 * LoadBackupSourceAsync unpacks a backup with DataFileLoader, and ResetRestoreReportsVariables
 * reads each type from ProgramConstants.TEMP_FOLDER into private snapshot lists. RestoreDataClick
 * then checks access and asks for confirmation, and RestoreSelectedDataAsync replaces the matching
 * live collections on the UI dispatcher and pushes the changed types. Selections are matched by
 * localized display labels, so the checked items, ProgramUI.DataTypesCanRestore and
 * UiLabelResolver must all agree.
 */
using Ionic.Zip;
using MicroMvvm;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// View model for the backup and restore screen. Private fields hold a snapshot of the one
    /// backup that is currently loaded. Public properties carry the selection state that the
    /// restore UI binds to. All real data changes go to the CongregationDataViewModel passed to the
    /// constructor.
    /// </summary>
    public sealed class BackupRestoreViewModel : ObservableObject
    {
        #region Constructors

        /// <summary>
        /// The writer and the reader share the dataContext that the restore later changes, so
        /// backups, unpacking and restoring all work against the same congregation state.
        /// </summary>
        public BackupRestoreViewModel(CongregationDataViewModel dataContext)
        {
            this.dataContext = dataContext;
            LocalData = new FileWriter(dataContext);
            LocalDataReader = new DataFileLoader(dataContext);
        }

        #endregion

        #region Objects, Variables, and Properties

        /// <summary>
        /// Live program data. Restoring clears or trims its collections and refills them through
        /// its Save, Update and Delete methods. Backing up reads its configuration and territories.
        /// </summary>
        private readonly CongregationDataViewModel dataContext;

        /// <summary>
        /// Writes the encrypted data files for a backup and clears the temp folder when a loaded
        /// backup is discarded.
        /// </summary>
        private readonly FileWriter LocalData;

        /// <summary>
        /// Unpacks a backup and loads each data type back from a folder, in this file always
        /// ProgramConstants.TEMP_FOLDER.
        /// </summary>
        private readonly DataFileLoader LocalDataReader;

        /// <summary>
        /// The four single settings objects from the loaded backup stay null until
        /// ResetRestoreReportsVariables runs. The restore passes them unchanged to the matching Set
        /// method on dataContext.
        /// </summary>
        private Congregation Congregation = null;

        private CongregationApp CongregationApp = null;

        private CongregationSchedule CongregationSchedule = null;

        private CongregationTerritory CongregationTerritory = null;

        /// <summary>
        /// Every snapshot list starts empty, so the counts in UpdateDataToBackupList and
        /// RestorePublisherReportsCount are 0 until a backup is loaded. Each load replaces these
        /// lists with new ones rather than adding to them.
        /// </summary>
        private List<CongregationAnnouncement> CongregationAnnouncements = new List<CongregationAnnouncement>();

        private List<CongregationDocument> CongregationDocuments = new List<CongregationDocument>();

        private List<CongregationEvent> CongregationEvents = new List<CongregationEvent>();

        private List<CongregationFieldServiceReport> CongregationFieldServiceReports = new List<CongregationFieldServiceReport>();

        private List<FieldServiceGroup> FieldServiceGroups = new List<FieldServiceGroup>();

        private List<OtherGroup> OtherGroups = new List<OtherGroup>();

        private List<Family> Families = new List<Family>();

        private List<Circuit> Circuits = new List<Circuit>();

        /// <summary>
        /// Holds every speaker in the backup. The restore keeps only the speakers whose
        /// CongregationID is set and differs from the current congregation's ID.
        /// </summary>
        private List<Person> PublicSpeakers = new List<Person>();

        /// <summary>
        /// Holds the congregations that speakers belong to. They are restored together with
        /// PublicSpeakers under one label and counted together in the summary.
        /// </summary>
        private List<PublicSpeakerCongregation> PublicSpeakerCongregations = new List<PublicSpeakerCongregation>();

        private List<PublicSpeakerRequest> PublicSpeakerRequests = new List<PublicSpeakerRequest>();

        private List<MeetingAttendanceRecord> MeetingAttendanceRecords = new List<MeetingAttendanceRecord>();

        private List<LiteratureItem> Literature = new List<LiteratureItem>();

        private List<LiteratureRequest> LiteratureRequests = new List<LiteratureRequest>();

        /// <summary>
        /// Backup copies of person-related records. They serve both the full Persons restore and
        /// the per-person restore, which picks entries by person ID.
        /// </summary>
        private List<AwayPeriod> AwayPeriodsSaved = new List<AwayPeriod>();

        private List<EmergencyContact> EmergencyContactsSaved = new List<EmergencyContact>();

        /// <summary>
        /// Holds the backup's publisher reports. The year and month filters count them and restore
        /// them by their Date.
        /// </summary>
        private List<PublisherReport> PublisherReportsSaved = new List<PublisherReport>();

        private List<CLMSchedule> CLMSchedules = new List<CLMSchedule>();

        private List<CLMAssignment> CLMAssignments = new List<CLMAssignment>();

        /// <summary>
        /// Holds only the field service assignments from the backup. ResetRestoreReportsVariables
        /// splits one loaded assignment list three ways by type.
        /// </summary>
        private List<Assignment> Assignments = new List<Assignment>();

        /// <summary>
        /// Holds the public talk assignments from the backup, the part of the split that passes
        /// IsPublicTalkAssignment.
        /// </summary>
        private List<Assignment> AssignmentsPublicTalksTalks = new List<Assignment>();

        /// <summary>
        /// Holds the weekend meeting assignments from the backup, the part of the split that passes
        /// IsWeekendAssignment.
        /// </summary>
        private List<Assignment> AssignmentsWeekendMeetings = new List<Assignment>();

        private List<FieldServiceLocation> FieldServiceLocations = new List<FieldServiceLocation>();

        private List<FieldServiceMeeting> FieldServiceMeetings = new List<FieldServiceMeeting>();

        private List<FieldServiceTemplate> FieldServiceTemplates = new List<FieldServiceTemplate>();

        private List<PublicWitnessingLocation> PublicWitnessingLocations = new List<PublicWitnessingLocation>();

        private List<PublicWitnessingReservation> PublicWitnessingReservations = new List<PublicWitnessingReservation>();

        private List<PublicWitnessingTemplate> PublicWitnessingTemplates = new List<PublicWitnessingTemplate>();

        /// <summary>
        /// Duties from the backup in all categories. The restore divides them into general,
        /// cleaning or garden care, and maintenance groups with the HelperMethods duty tests.
        /// </summary>
        private List<Duty> Duties = new List<Duty>();

        private List<MaintenanceTask> MaintenanceTasks = new List<MaintenanceTask>();

        private List<MaintenanceTaskCategory> MaintenanceTaskCategories = new List<MaintenanceTaskCategory>();

        private List<COVisitActivity> COVisitActivities = new List<COVisitActivity>();

        private List<Schedule> Schedules = new List<Schedule>();

        private List<Role> Roles = new List<Role>();

        /// <summary>
        /// The per-territory address and apartment restores filter these by TerritoryID.
        /// </summary>
        private List<TerritoryAddress> TerritoryAddresses = new List<TerritoryAddress>();

        private List<TerritoryAddressApartment> TerritoryAddressApartments = new List<TerritoryAddressApartment>();

        private List<TerritoryAssignment> TerritoryAssignments = new List<TerritoryAssignment>();

        private List<TerritoryCampaign> TerritoryCampaigns = new List<TerritoryCampaign>();

        private List<TerritoryCategory> TerritoryCategories = new List<TerritoryCategory>();

        private List<TerritoryArea> TerritoryAreas = new List<TerritoryArea>();

        private List<TerritoryLabel> TerritoryLabels = new List<TerritoryLabel>();

        private List<EmailTemplate> EmailTemplates = new List<EmailTemplate>();

        private List<UserTask> UserTasks = new List<UserTask>();

        /// <summary>
        /// Busy flag for the backup and restore work. Each flow sets it before heavy work and
        /// clears it in a finally block.
        /// </summary>
        private bool processingBackupRestore = false;
        /// <summary>
        /// Raises PropertyChanged only when the value really changes, so clearing an already
        /// cleared flag notifies no one.
        /// </summary>
        public bool ProcessingBackupRestore
        {
            get { return processingBackupRestore; }
            set
            {
                if (processingBackupRestore != value)
                {
                    processingBackupRestore = value;
                    RaisePropertyChanged(nameof(ProcessingBackupRestore));
                }
            }
        }

        /// <summary>
        /// Holds every person from the backup, deleted ones included, sorted by FullNameReverse at
        /// load. The full Persons restore saves this whole list.
        /// </summary>
        public List<Person> Persons { get; set; } = new List<Person>();

        /// <summary>
        /// Builds a new list on each read, leaving out persons marked Deleted. RestoreSomePersons
        /// compares its count with the checked persons, and the summary uses this count as well.
        /// </summary>
        public List<Person> PersonsList
        {
            get { return Persons.Where(a => a.Deleted == false).ToList(); }
        }

        /// <summary>
        /// Holds the backup's territories, deleted ones included, ordered at load with categorized
        /// territories first, then by category name, then by number.
        /// </summary>
        public List<Territory> Territories { get; set; } = new List<Territory>();

        /// <summary>
        /// Lists the territories not marked Deleted. TerritoriesWithAddresses and
        /// TerritoriesWithAssignments are built from this filtered list.
        /// </summary>
        public List<Territory> TerritoriesList
        {
            get { return Territories.Where(a => a.Deleted == false).ToList(); }
        }

        /// <summary>
        /// Backup territories that are not deleted and own at least one address in the backup. The
        /// per-territory address restore only visits territories that appear here.
        /// </summary>
        public List<Territory> TerritoriesWithAddresses { get; set; } = new List<Territory>();

        /// <summary>
        /// Backup territories that are not deleted and own at least one assignment record in the
        /// backup. They limit the per-territory assignment restore in the same way.
        /// </summary>
        public List<Territory> TerritoriesWithAssignments { get; set; } = new List<Territory>();

        /// <summary>
        /// The automatic backups the selector offers; SelectedAutomaticBackupIndex indexes this list.
        /// </summary>
        public List<ReportFile> AutomaticBackups => dataContext.AutomaticBackups;

        /// <summary>
        /// The value -1 means no entry is chosen. ElementAtOrDefault returns null for -1 or any
        /// index past the end, so SelectAutomaticBackupClick then loads nothing.
        /// </summary>
        private int selectedAutomaticBackupIndex = -1;
        public int SelectedAutomaticBackupIndex
        {
            get { return selectedAutomaticBackupIndex; }
            set
            {
                if (selectedAutomaticBackupIndex != value)
                {
                    selectedAutomaticBackupIndex = value;
                    RaisePropertyChanged(nameof(SelectedAutomaticBackupIndex));
                }
            }
        }

        /// <summary>
        /// Display name of the loaded backup. An empty string means no backup is loaded, and
        /// ClearBackupClick resets it to that.
        /// </summary>
        private string selectedBackupSourceName = string.Empty;
        /// <summary>
        /// Setting it also raises BackupLoaded and ShowSelectedDataToRestoreMessage, because both
        /// are computed from this name.
        /// </summary>
        public string SelectedBackupSourceName
        {
            get { return selectedBackupSourceName; }
            set
            {
                if (selectedBackupSourceName != value)
                {
                    selectedBackupSourceName = value;
                    RaisePropertyChanged(nameof(SelectedBackupSourceName));
                    RaisePropertyChanged(nameof(BackupLoaded));
                    RaisePropertyChanged(nameof(ShowSelectedDataToRestoreMessage));
                }
            }
        }

        /// <summary>
        /// Becomes true once a non-blank source name is set. The RestoreData command's CanExecute
        /// requires it.
        /// </summary>
        public bool BackupLoaded
        {
            get { return string.IsNullOrWhiteSpace(SelectedBackupSourceName) == false; }
        }

        /// <summary>
        /// When true, the restore uses every label in ProgramUI.DataTypesCanRestore and ignores
        /// CheckedDataTypesCanRestore. The single-type checks still look at the checked list.
        /// </summary>
        private bool restoreEverything = false;
        public bool RestoreEverything
        {
            get { return restoreEverything; }
            set
            {
                if (restoreEverything != value)
                {
                    restoreEverything = value;
                    RaisePropertyChanged(nameof(RestoreEverything));
                }
            }
        }

        /// <summary>
        /// Holds the checked data-type display labels as objects. The code compares them to
        /// ProgramUI strings through ToString or Contains, so the items must be those exact label
        /// strings.
        /// </summary>
        private ObservableCollection<object> checkedDataTypesCanRestore = new ObservableCollection<object>();
        public ObservableCollection<object> CheckedDataTypesCanRestore
        {
            get { return checkedDataTypesCanRestore; }
            set
            {
                if (checkedDataTypesCanRestore != value)
                {
                    checkedDataTypesCanRestore = value;
                    RaisePropertyChanged(nameof(CheckedDataTypesCanRestore));
                }
            }
        }

        /// <summary>
        /// Holds the Person objects picked for a per-person restore. RestoreSelectedDataAsync casts
        /// each item to Person, so nothing else may be added.
        /// </summary>
        private ObservableCollection<object> checkedPersonsToRestore = new ObservableCollection<object>();
        public ObservableCollection<object> CheckedPersonsToRestore
        {
            get { return checkedPersonsToRestore; }
            set
            {
                if (checkedPersonsToRestore != value)
                {
                    checkedPersonsToRestore = value;
                    RaisePropertyChanged(nameof(CheckedPersonsToRestore));
                }
            }
        }

        /// <summary>
        /// The list is rebuilt from DateTime.Now on each read. It is "All" followed by the
        /// previous, current and next year, so index 0 means every year and index 2 means the
        /// current year.
        /// </summary>
        public List<string> RestorePublisherReportsYears
        {
            get
            {
                List<int> list = new List<int>() { DateTime.Now.Year - 1, DateTime.Now.Year, DateTime.Now.Year + 1 };
                // The years are converted to strings so "All" can be prepended.
                // RestorePublisherReportsCount and the restore parse the chosen entry back to an
                // int.
                return list.ConvertAll(a => { return a.ToString(); }).Prepend("All").ToList();
            }
        }

        /// <summary>
        /// "All" comes first, followed by the month names of the program culture. Index n for n
        /// from 1 to 12 therefore equals DateTime.Month n, which the report filters compare against
        /// directly.
        /// </summary>
        public List<string> RestorePublisherReportsMonths
        {
            get { return dataContext.ProgramLanguageCultureInfo.DateTimeFormat.MonthNames.Prepend("All").ToList(); }
        }

        /// <summary>
        /// Index 0 means every year. Any other value indexes RestorePublisherReportsYears, and
        /// setting it refreshes RestorePublisherReportsCount.
        /// </summary>
        private int selectedRestorePublisherReportsYearIndex = 0;
        public int SelectedRestorePublisherReportsYearIndex
        {
            get { return selectedRestorePublisherReportsYearIndex; }
            set
            {
                if (selectedRestorePublisherReportsYearIndex != value)
                {
                    selectedRestorePublisherReportsYearIndex = value;
                    RaisePropertyChanged(nameof(SelectedRestorePublisherReportsYearIndex));
                    RaisePropertyChanged(nameof(RestorePublisherReportsCount));
                }
            }
        }

        /// <summary>
        /// Index 0 means every month. Any other value is used directly as a month number, and
        /// setting it also refreshes the count.
        /// </summary>
        private int selectedRestorePublisherReportsMonthIndex = 0;
        public int SelectedRestorePublisherReportsMonthIndex
        {
            get { return selectedRestorePublisherReportsMonthIndex; }
            set
            {
                if (selectedRestorePublisherReportsMonthIndex != value)
                {
                    selectedRestorePublisherReportsMonthIndex = value;
                    RaisePropertyChanged(nameof(SelectedRestorePublisherReportsMonthIndex));
                    RaisePropertyChanged(nameof(RestorePublisherReportsCount));
                }
            }
        }

        /// <summary>
        /// Counts the backup reports that the current year and month choice would restore, using
        /// the same four cases as the publisher report restore. For example, year index 2 with
        /// month index 3 counts the reports dated in March of the current year.
        /// </summary>
        public int RestorePublisherReportsCount
        {
            get
            {
                // With both indexes at 0 nothing is filtered, so this is the number of reports in
                // the backup.
                if (SelectedRestorePublisherReportsYearIndex == 0 && SelectedRestorePublisherReportsMonthIndex == 0)
                {
                    return PublisherReportsSaved.Count();
                }
                else if (SelectedRestorePublisherReportsYearIndex == 0 && SelectedRestorePublisherReportsMonthIndex != 0)
                {
                    // A month without a year matches that month in every year, so month index 3
                    // counts March reports from all years.
                    return PublisherReportsSaved.Count(a => a.Date.Month == SelectedRestorePublisherReportsMonthIndex);
                }
                else
                {
                    // Turns the chosen year label back into a number. This branch is reached only
                    // when the year index is not 0, so it never parses "All".
                    int selectedYear = int.Parse(RestorePublisherReportsYears.ElementAt(SelectedRestorePublisherReportsYearIndex));

                    if (SelectedRestorePublisherReportsMonthIndex == 0)
                    {
                        return PublisherReportsSaved.Count(a => a.Date.Year == selectedYear);
                    }
                    else
                    {
                        return PublisherReportsSaved.Count(a => a.Date.Year == selectedYear && a.Date.Month == SelectedRestorePublisherReportsMonthIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Lists the distinct months that have attendance records, each formatted as "yyyy MMMM" in
        /// the program culture and in date order, with "All" first. The restore parses the chosen
        /// label back with the same format and culture, so the two must stay identical.
        /// </summary>
        public List<string> RestoreMeetingAttendanceRecordsMonths
        {
            // OrderBy runs before Distinct, so the labels come out in calendar order and not in
            // alphabetical order.
            get { return MeetingAttendanceRecords.OrderBy(a => a.Date).Select(a => a.Date.ToString("yyyy MMMM", dataContext.ProgramLanguageCultureInfo)).Distinct().Prepend("All").ToList(); }
        }

        /// <summary>
        /// Index 0 restores every attendance record. Any other value picks one month label from
        /// RestoreMeetingAttendanceRecordsMonths, which LoadBackupSourceAsync resets to 0 whenever
        /// that list is rebuilt.
        /// </summary>
        private int selectedRestoreMeetingAttendanceRecordsMonthIndex = 0;
        public int SelectedRestoreMeetingAttendanceRecordsMonthIndex
        {
            get { return selectedRestoreMeetingAttendanceRecordsMonthIndex; }
            set
            {
                if (selectedRestoreMeetingAttendanceRecordsMonthIndex != value)
                {
                    selectedRestoreMeetingAttendanceRecordsMonthIndex = value;
                    RaisePropertyChanged(nameof(SelectedRestoreMeetingAttendanceRecordsMonthIndex));
                }
            }
        }

        /// <summary>
        /// Holds the Territory objects picked when territories, territory addresses or territory
        /// assignments are the only checked type. The restore casts each item to Territory.
        /// </summary>
        private ObservableCollection<object> checkedTerritoriesToRestore = new ObservableCollection<object>();
        public ObservableCollection<object> CheckedTerritoriesToRestore
        {
            get { return checkedTerritoriesToRestore; }
            set
            {
                if (checkedTerritoriesToRestore != value)
                {
                    checkedTerritoriesToRestore = value;
                    RaisePropertyChanged(nameof(CheckedTerritoriesToRestore));
                }
            }
        }

        /// <summary>
        /// Holds one row per checked type, each with its label and the number of backup items under
        /// it. UpdateDataToBackupList rebuilds it.
        /// </summary>
        private ObservableCollection<NamedCount> dataToRestoreList = new ObservableCollection<NamedCount>();
        public ObservableCollection<NamedCount> DataToRestoreList
        {
            get { return dataToRestoreList; }
            set
            {
                if (dataToRestoreList != value)
                {
                    dataToRestoreList = value;
                    RaisePropertyChanged(nameof(DataToRestoreList));
                }
            }
        }

        /// <summary>
        /// True when a backup is loaded but no type is checked, which prompts the user to choose
        /// data.
        /// </summary>
        public bool ShowSelectedDataToRestoreMessage
        {
            get { return BackupLoaded && CheckedDataTypesCanRestore.Count() == 0; }
        }

        /// <summary>
        /// The summary list is shown only when something is checked and the single checked type is
        /// not one that has its own picker, such as persons, report filters, attendance months or
        /// territory lists.
        /// </summary>
        public bool ShowDataListToRestore
        {
            get { return ShowSelectedDataToRestoreMessage == false && OnlyPersonsToRestore == false && OnlyPublisherReportsToRestore == false && OnlyMeetingAttendanceRecordsToRestore == false && OnlyTerritoriesToRestore == false && OnlyTerritoryAddressesToRestore == false && OnlyTerritoryAssignmentsToRestore == false; }
        }

        /// <summary>
        /// True when Persons is the only checked label. This turns on the person picker and the
        /// partial person restore.
        /// </summary>
        public bool OnlyPersonsToRestore
        {
            get { return CheckedDataTypesCanRestore.Count == 1 && CheckedDataTypesCanRestore.Contains(dataContext.ProgramUI.Persons); }
        }

        /// <summary>
        /// True when the person picker leaves some persons out. For example, with 40 persons in
        /// PersonsList and 3 checked this is true and only those 3 are restored, while with all 40
        /// checked the full restore path runs.
        /// </summary>
        public bool RestoreSomePersons
        {
            get { return OnlyPersonsToRestore == true && CheckedPersonsToRestore.Count() != PersonsList.Count(); }
        }

        /// <summary>
        /// True when publisher reports are the only checked type. The year and month filters are
        /// shown for this case.
        /// </summary>
        public bool OnlyPublisherReportsToRestore
        {
            get { return CheckedDataTypesCanRestore.Count == 1 && CheckedDataTypesCanRestore.Contains(dataContext.ProgramUI.PublisherReports); }
        }

        /// <summary>
        /// Unlike the checks around it, this one gets its label from UiLabelResolver rather than
        /// from a ProgramUI property.
        /// </summary>
        public bool OnlyMeetingAttendanceRecordsToRestore
        {
            get { return CheckedDataTypesCanRestore.Count == 1 && CheckedDataTypesCanRestore.Contains(UiLabelResolver.GetRestorableDataTypeLabel(dataContext.ProgramUI, DataTypesCanRestore.MeetingAttendanceRecords)); }
        }

        /// <summary>
        /// True when territories are the only checked type. The restore then replaces only the
        /// checked territories and their map files.
        /// </summary>
        public bool OnlyTerritoriesToRestore
        {
            get { return CheckedDataTypesCanRestore.Count == 1 && CheckedDataTypesCanRestore.Contains(dataContext.ProgramUI.Territories); }
        }

        /// <summary>
        /// True when territory addresses are the only checked type. The restore then replaces
        /// addresses and apartments territory by territory.
        /// </summary>
        public bool OnlyTerritoryAddressesToRestore
        {
            get { return CheckedDataTypesCanRestore.Count == 1 && CheckedDataTypesCanRestore.Contains(dataContext.ProgramUI.TerritoryAddresses); }
        }

        /// <summary>
        /// True when territory assignment records are the only checked type. The restore then
        /// replaces assignments for the checked territories only.
        /// </summary>
        public bool OnlyTerritoryAssignmentsToRestore
        {
            get { return CheckedDataTypesCanRestore.Count == 1 && CheckedDataTypesCanRestore.Contains(dataContext.ProgramUI.TerritoryAssignmentRecords); }
        }

        #endregion

        #region Commands / Methods

        /// <summary>
        /// Each read creates a new RelayCommand. It can run only when a congregation is loaded and
        /// that congregation is not marked ExportedForCO.
        /// </summary>
        public ICommand BackupAllData
        {
            // The first test already requires a non-null Congregation, so the null-conditional
            // chain afterwards only guards the ExportedForCO read.
            get => new RelayCommand(BackupAllDataClick, () => dataContext.Congregation != null && dataContext?.Congregation?.ExportedForCO == false);
        }

        /// <summary>
        /// Starts the async backup without awaiting it. BackupAllDataClickAsync catches its own
        /// exceptions and shows them in dialogs.
        /// </summary>
        public void BackupAllDataClick()
        {
            _ = BackupAllDataClickAsync();
        }

        /// <summary>
        /// Backs up the data to a user selected file.
        /// </summary>
        private async Task BackupAllDataClickAsync()
        {
            try
            {
                // Map files go into the archive only if some territory names a map file and the
                // user agrees in the dialog.
                bool includeMapFiles = false;
                if (dataContext.TerritoriesList.Any(a => string.IsNullOrWhiteSpace(a.MapFileName) == false))
                {
                    // The dialog gets this view model as its DataContext. Only a true result from
                    // ShowDialog counts as agreement.
                    if (new DetailMessageDialog(dataContext.ProgramUI.BackupIncludeMapFiles1, dataContext.ProgramUI.BackupIncludeMapFiles2) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                    {
                        includeMapFiles = true;
                    }
                }

                // The suggested file name is built from the current time formatted with a resolved
                // pattern, resolved separator strings, the congregation name and the program
                // version parts.
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                // A missing congregation adds nothing to the name, because concatenating a null
                // string yields an empty piece.
                saveFileDialog.FileName = DateTime.Now.ToString(StringResolver.GetString(-281013220), CultureInfo.InvariantCulture) + StringResolver.GetString(-280913476) + dataContext?.Congregation?.Name + StringResolver.GetString(-281013130) + ProgramConstants.MAJOR_VERSION.Replace(StringResolver.GetString(-280892894), string.Empty) + StringResolver.GetString(-280919788) + ProgramConstants.MINOR_VERSION.ToString();
                saveFileDialog.DefaultExt = StringResolver.GetString(-281013182);
                // A cancelled dialog returns before the busy flag is set, so no work and no
                // cleanup is needed.
                if (saveFileDialog.ShowDialog() != true)
                {
                    return;
                }

                // The short delay yields to the dispatcher so the busy binding can update before
                // the work starts. ConfigureAwait(true) brings execution back to the UI thread for
                // the dialogs that follow.
                ProcessingBackupRestore = true;
                await Task.Delay(100).ConfigureAwait(true);

                // A new GUID in "N" format, which is 32 hex digits with no dashes, gives each
                // backup its own temp folder, so files from an earlier backup are never zipped by
                // mistake.
                string BackupPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
                try
                {
                    // Creating the folder and writing the encrypted data files run on a worker
                    // thread, off the UI thread.
                    await Task.Run(() =>
                    {
                        Directory.CreateDirectory(BackupPath);
                        LocalData.EncryptWriteAllBackupData(true, BackupPath);
                    });

                    using (ZipFile zipFile = new ZipFile())
                    {
                        // The archive password is the hex SHA-256 digest of the configured
                        // automatic-backup password, not the plain password. Anything that opens
                        // these archives must use the same derivation.
                        zipFile.Password = EncryptionHelper.Sha256Hex(dataContext.Config.AutomaticBackupEncryptionPassword);
                        zipFile.Encryption = EncryptionAlgorithm.WinZipAes256;
                        // DotNetZip's UpdateDirectory with no archive path places the temp
                        // folder's files at the root of the archive.
                        zipFile.UpdateDirectory(BackupPath);

                        if (includeMapFiles == true)
                        {
                            // The map folder is added under its own folder name inside the
                            // archive, and only if it exists on disk. RestoreMapFiles later looks
                            // for a folder with the same resolved name under the temp folder.
                            string BackupMapsPath = Path.Combine(ProgramConstants.MY_DATA_FOLDER, StringResolver.GetString(-280629132));
                            if (Directory.Exists(BackupMapsPath) == true)
                            {
                                zipFile.UpdateDirectory(BackupMapsPath, StringResolver.GetString(-280629132));
                            }
                        }

                        // Saving, which includes encryption and compression, runs on a worker
                        // thread. The using block disposes the ZipFile once the save is done.
                        await Task.Run(() => zipFile.Save(saveFileDialog.FileName));
                    }
                }
                finally
                {
                    // This cleanup runs whether zipping worked or failed. A failure to delete the
                    // temp folder is only logged, so it neither masks the original error nor turns
                    // a good backup into a failure.
                    try
                    {
                        await Task.Run(() =>
                        {
                            if (Directory.Exists(BackupPath) == true)
                            {
                                Directory.Delete(BackupPath, true);
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        DiagnosticLogger.WriteErrorLog(ex.ToString(), ex, StringResolver.GetString(-280629127), false);
                    }
                }

                // The busy flag is cleared before the success dialog so the busy overlay is gone
                // while the dialog waits for the user.
                ProcessingBackupRestore = false;
                new MessageDialog2(dataContext.ProgramUI.BackupSuccessful) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            }
            catch (Exception ex)
            {
                // Both dialogs run through Dispatcher.Invoke, the first with the short failure
                // message and the second with the full exception text.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    new MessageDialog(dataContext.ProgramUI.BackupFailed, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                    new Message_Expander(ex.ToString()) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                });
            }
            finally
            {
                // Runs on every path, including a cancelled save dialog. Setting false when the
                // flag is already false raises no notification.
                ProcessingBackupRestore = false;
            }
        }

        /// <summary>
        /// Each read creates a new command with no CanExecute test, so a backup file can be picked
        /// at any time.
        /// </summary>
        public ICommand SelectBackupFile
        {
            get => new RelayCommand(SelectBackupFileClick);
        }

        /// <summary>
        /// An async void handler is required for the command. It is protected because
        /// LoadBackupSourceAsync handles its own errors.
        /// </summary>
        private async void SelectBackupFileClick()
        {
            OpenFileDialog folderSelectDialog = new OpenFileDialog();

            bool? result = folderSelectDialog.ShowDialog();
            if (result == true)
            {
                // The full path is loaded, but only the file name part is shown as the source
                // name.
                await LoadBackupSourceAsync(folderSelectDialog.FileName, Path.GetFileName(folderSelectDialog.FileName));
            }
        }

        /// <summary>
        /// Each read creates a new command that opens the automatic backup selector without any
        /// precondition.
        /// </summary>
        public ICommand SelectAutomaticBackup
        {
            get => new RelayCommand(SelectAutomaticBackupClick);
        }

        private async void SelectAutomaticBackupClick()
        {
            // Refreshes dataContext.AutomaticBackups before the dialog opens, so the selector and
            // the index below both refer to the same fresh list.
            dataContext.LoadAutomaticBackups();

            // The selector dialog gets this view model as its DataContext. Any result other than
            // true leaves the loaded backup as it was.
            if (new MoreInformationNeeded_BackupSelector() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() != true)
            {
                return;
            }

            // SelectedAutomaticBackupIndex indexes the same list that AutomaticBackups exposes. An
            // index of -1 or one past the end gives null.
            ReportFile automaticBackupLocation = dataContext.AutomaticBackups.ElementAtOrDefault(SelectedAutomaticBackupIndex);

            if (automaticBackupLocation != null)
            {
                await LoadBackupSourceAsync(automaticBackupLocation.FilePath, automaticBackupLocation.DisplayName);
            }
        }

        /// <summary>
        /// Loads a backup file, picked or automatic, as the restore source. Both async void
        /// handlers await it; it catches its own exceptions while loading the backup and shows
        /// the message.
        /// </summary>
        private async Task LoadBackupSourceAsync(string filePath, string sourceName)
        {
            // Sets the busy flag and yields once so the UI can show it before the blocking file
            // work starts.
            ProcessingBackupRestore = true;
            await Task.Delay(100).ConfigureAwait(true);
            try
            {
                // Unpacks the backup on a worker thread. ResetRestoreReportsVariables then reads
                // the result from ProgramConstants.TEMP_FOLDER.
                await Task.Run(() => LocalDataReader.RestoreBackup(filePath, false, false)).ConfigureAwait(true);
                // Replaces every snapshot list on a worker thread. The properties that depend on
                // these lists are raised afterwards on the UI thread.
                await Task.Run(() => ResetRestoreReportsVariables()).ConfigureAwait(true);

                // The attendance month list was just rebuilt from the new records, so an old index
                // could point to a different month or past the end. It is reset to "All".
                SelectedRestoreMeetingAttendanceRecordsMonthIndex = 0;
                RaisePropertyChanged(nameof(RestoreMeetingAttendanceRecordsMonths));
                RaisePropertyChanged(nameof(RestorePublisherReportsCount));

                // The name is set last, so BackupLoaded becomes true only after every list has
                // loaded. If loading throws, the previous name and state stay in place.
                SelectedBackupSourceName = sourceName;
            }
            catch (Exception ex)
            {
                // The message is shown on the UI thread, because ConfigureAwait(true) resumed the
                // method there.
                new InfoDialog(ex.Message, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            }
            finally
            {
                // Runs after success or failure, so the screen never stays stuck in the busy
                // state.
                ProcessingBackupRestore = false;
            }
        }

        /// <summary>
        /// Each read creates a new command that discards the loaded backup.
        /// </summary>
        public ICommand ClearBackup
        {
            get => new RelayCommand(ClearBackupClick);
        }

        /// <summary>
        /// Clears the temp folder and then the source name. With the name empty, BackupLoaded turns
        /// false and the RestoreData command can no longer run.
        /// </summary>
        private void ClearBackupClick()
        {
            // The snapshot lists keep their old contents until the next load replaces them. With
            // no backup loaded, no restore can use them.
            LocalData.ClearTempFolder(true);
            SelectedBackupSourceName = string.Empty;
        }

        /// <summary>
        /// Each read creates a new command. It can run only with a non-exported congregation and a
        /// loaded backup.
        /// </summary>
        public ICommand RestoreData
        {
            get => new RelayCommand(RestoreDataClick, () => dataContext.Congregation != null && dataContext?.Congregation?.ExportedForCO == false && BackupLoaded == true);
        }

        /// <summary>
        /// The restore flow runs in this order: check access for each selected type, confirm, reset
        /// the app send flags, restore off the UI thread, then report the result. Any early return
        /// leaves the live data untouched.
        /// </summary>
        private async void RestoreDataClick()
        {
            // Opens a diagnostic operation scope recording whether everything is restored and the
            // chosen year and month filters. Year is logged as null when "All" is chosen.
            using (DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280629157), () => new { Source = StringResolver.GetString(-280989483), RestoreEverything, Year = SelectedRestorePublisherReportsYearIndex == 0 ? null : RestorePublisherReportsYears.ElementAtOrDefault(SelectedRestorePublisherReportsYearIndex), Month = SelectedRestorePublisherReportsMonthIndex }, null, false, false))
            {
                // Output holds the display labels of the checked types, or of every type when
                // everything is to be restored. Every later test matches on these label strings.
                string[] Output = (RestoreEverything ? dataContext.ProgramUI.DataTypesCanRestore : CheckedDataTypesCanRestore.Select(a => a.ToString())).ToArray();

                // Every DataTypesCanRestore value whose label appears in Output is checked against
                // AccessRules before anything is changed.
                foreach (var item in Enum.GetValues(typeof(DataTypesCanRestore)))
                {
                    string DisplayName = UiLabelResolver.GetRestorableDataTypeLabel(dataContext.ProgramUI, (DataTypesCanRestore)item);
                    // A value whose label resolves blank can never be selected, so it is skipped
                    // here just as IsDataTypeSelected skips it.
                    if (string.IsNullOrWhiteSpace(DisplayName) == false && Output.Contains(DisplayName) == true)
                    {
                        // The first type the user may not restore stops the whole restore. The
                        // user sees which label was refused, and no data has been changed yet.
                        if (AccessRules.CanRestoreDataType(dataContext, (DataTypesCanRestore)item) == false)
                        {
                            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Skipped, StringResolver.GetString(-280629157), () => new { Reason = StringResolver.GetString(-280910226) }, false);
                            new InfoDialog(dataContext.ProgramUI.UserAccessSorryNoAccess + " " + DisplayName + "." + Environment.NewLine + Environment.NewLine + dataContext.ProgramUI.UserAccessSeeHelp, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                            return;
                        }
                    }
                }

                // Asks for confirmation that existing data will be overwritten. Any result other
                // than true cancels.
                var result = new MessageDialog5(dataContext.ProgramUI.WarningRestoreDataOverwriteExisting, dataContext.ProgramUI.AreYouSure) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                if (result != true)
                {
                    DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Skipped, StringResolver.GetString(-280629157), () => new { Reason = StringResolver.GetString(-280774471) }, false);
                    return;
                }

                // Resets the congregation's send-to-app flags only when the app link is enabled
                // and the congregation is not exported for CO. This happens before any data is
                // replaced.
                if (dataContext?.CongregationApp?.AppEnabled == true && dataContext?.Congregation?.ExportedForCO != true)
                {
                    dataContext.ResetSendToAppFlags(DataTypes.Congregation, true, true);
                }

                // The busy flag is set only after both dialogs, so the overlay never covers the
                // confirmation.
                ProcessingBackupRestore = true;
                await Task.Delay(100).ConfigureAwait(true);
                try
                {
                    try
                    {
                        // Task.Run with an async lambda unwraps the inner task. Awaiting it
                        // therefore waits for the whole restore, including the cloud push, and any
                        // exception it throws arrives in the catch below.
                        await Task.Run(() => RestoreSelectedDataAsync(Output)).ConfigureAwait(true);
                    }
                    catch (Exception ex)
                    {
                        // Logs the failure with captured details. Changes already applied before
                        // the exception are not rolled back.
                        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, StringResolver.GetString(-280629157), () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(ex)), true);
                        // The message dialog is marshalled to the UI thread. The return skips the
                        // success message, and the finally block still clears the busy flag.
                        Application.Current.Dispatcher.Invoke(() => new InfoDialog(ex.Message, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog());
                        return;
                    }
                }
                finally
                {
                    // Clears the busy flag before any result dialog is shown.
                    ProcessingBackupRestore = false;
                }

                new MessageDialog2(dataContext.ProgramUI.RestoreSuccessful) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                // When restored data is now waiting to be sent to the app, a prompt asks the user
                // about it.
                if (dataContext.HasAppDataToSend == true)
                {
                    Application.Current.Dispatcher.Invoke(() => new PromptDialog() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog());
                }
            }
        }

        /// <summary>
        /// Runs on a worker thread. Each change to dataContext goes through Dispatcher.Invoke so it
        /// happens on the UI thread. Most blocks clear a live collection and then save every backup
        /// item with false as the second argument. The types that changed are collected in
        /// dataTypesToPush for the sharing step at the end.
        /// </summary>
        private async Task RestoreSelectedDataAsync(string[] Output)
        {
            // The list may hold the same type more than once, for example Duty from each of the
            // three duty blocks, and it is passed on in that form.
            List<DataTypes> dataTypesToPush = new List<DataTypes>();

            #region Restore the Congregation Settings

            // The four settings objects are replaced whole by the matching Set method, each
            // counted as one item in the summary.
            if (IsDataTypeSelected(Output, DataTypesCanRestore.CongregationInformation) == true)
            {
                Application.Current.Dispatcher.Invoke(() => dataContext.SetCongregation(Congregation, false));
                dataTypesToPush.Add(DataTypes.Congregation);
            }

            if (IsDataTypeSelected(Output, DataTypesCanRestore.CongregationApp) == true)
            {
                Application.Current.Dispatcher.Invoke(() => dataContext.SetCongregationApp(CongregationApp, false));
                dataTypesToPush.Add(DataTypes.CongregationApp);
            }

            if (IsDataTypeSelected(Output, DataTypesCanRestore.CongregationSchedule) == true)
            {
                Application.Current.Dispatcher.Invoke(() => dataContext.SetCongregationSchedule(CongregationSchedule, false));
                dataTypesToPush.Add(DataTypes.CongregationSchedule);
            }

            if (IsDataTypeSelected(Output, DataTypesCanRestore.CongregationTerritory) == true)
            {
                Application.Current.Dispatcher.Invoke(() => dataContext.SetCongregationTerritory(CongregationTerritory, false));
                dataTypesToPush.Add(DataTypes.CongregationTerritory);
            }

            // Announcements and documents share one label. Both are replaced, each in its own
            // dispatcher call and each added to the push list.
            if (IsDataTypeSelected(Output, DataTypesCanRestore.InformationBoard) == true)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    dataContext.CongregationAnnouncements.Clear();
                    foreach (var item in CongregationAnnouncements)
                    {
                        dataContext.SaveAnnouncement(item, false);
                    }
                });
                dataTypesToPush.Add(DataTypes.CongregationAnnouncement);

                Application.Current.Dispatcher.Invoke(() =>
                {
                    dataContext.CongregationDocuments.Clear();
                    foreach (var item in CongregationDocuments)
                    {
                        dataContext.SaveDocument(item, false);
                    }
                });
                dataTypesToPush.Add(DataTypes.CongregationDocument);
            }

            if (IsDataTypeSelected(Output, DataTypesCanRestore.CongregationEvents) == true)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    dataContext.CongregationEvents.Clear();
                    foreach (var item in CongregationEvents)
                    {
                        dataContext.SaveEvent(item, false);
                    }
                });
                dataTypesToPush.Add(DataTypes.CongregationEvent);
            }

            if (IsDataTypeSelected(Output, DataTypesCanRestore.CongregationFieldServiceReportS1) == true)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    dataContext.CongregationFieldServiceReports.Clear();
                    foreach (var item in CongregationFieldServiceReports)
                    {
                        dataContext.SaveFieldServiceReport(item, false);
                    }
                });
                dataTypesToPush.Add(DataTypes.CongregationFieldServiceReport);
            }

            // Families are also replaced by a full Persons restore. When both are selected they
            // are replaced twice from the same backup list.
            if (IsDataTypeSelected(Output, DataTypesCanRestore.Families) == true)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    dataContext.Families.Clear();
                    foreach (var item in Families)
                    {
                        dataContext.SaveFamily(item, false);
                    }
                });
                dataTypesToPush.Add(DataTypes.Family);
            }

            if (IsDataTypeSelected(Output, DataTypesCanRestore.FieldServiceGroups) == true)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    dataContext.FieldServiceGroups.Clear();
                    foreach (var item in FieldServiceGroups)
                    {
                        dataContext.SaveFieldServiceGroup(item, false);
                    }
                });
                dataTypesToPush.Add(DataTypes.FieldServiceGroup);
            }

            if (IsDataTypeSelected(Output, DataTypesCanRestore.OtherGroups) == true)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    dataContext.OtherGroups.Clear();
                    foreach (var item in OtherGroups)
                    {
                        dataContext.SaveOtherGroup(item, false);
                    }
                });
                dataTypesToPush.Add(DataTypes.OtherGroup);
            }

            if (IsDataTypeSelected(Output, DataTypesCanRestore.Circuits) == true)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    dataContext.Circuits.Clear();
                    foreach (var item in Circuits)
                    {
                        dataContext.SaveCircuit(item, false);
                    }
                });
                dataTypesToPush.Add(DataTypes.Circuit);
            }

            // Speaker congregations are replaced before speakers, so the congregations are in
            // place when the speakers that refer to them are saved.
            if (IsDataTypeSelected(Output, DataTypesCanRestore.CongregationsAndSpeakers) == true)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    dataContext.PublicSpeakerCongregations.Clear();
                    foreach (var item in PublicSpeakerCongregations)
                    {
                        dataContext.SaveCongregation(item, false);
                    }
                });
                dataTypesToPush.Add(DataTypes.PublicSpeakerCongregation);

                Application.Current.Dispatcher.Invoke(() =>
                {
                    dataContext.PublicSpeakers.Clear();
                    // Only speakers that belong to another congregation are restored. Speakers
                    // with a blank CongregationID or the current congregation's ID are left out
                    // and do not reappear after the clear.
                    foreach (var item in PublicSpeakers.Where(a => (string.IsNullOrWhiteSpace(a.CongregationID) == false && a.CongregationID != dataContext?.Congregation?.ID)))
                    {
                        dataContext.SavePublicSpeaker(item, false);
                    }
                });
                dataTypesToPush.Add(DataTypes.PublicSpeaker);
            }

            if (IsDataTypeSelected(Output, DataTypesCanRestore.PublicSpeakerRequests) == true)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    dataContext.PublicSpeakerRequests.Clear();
                    foreach (var item in PublicSpeakerRequests)
                    {
                        dataContext.SavePublicSpeakerRequest(item, false);
                    }
                });
                dataTypesToPush.Add(DataTypes.PublicSpeakerRequest);
            }

            if (IsDataTypeSelected(Output, DataTypesCanRestore.MeetingAttendanceRecords) == true)
            {
                // Index 0 replaces every attendance record. Any other index replaces only the
                // records in the chosen calendar month.
                if (SelectedRestoreMeetingAttendanceRecordsMonthIndex == 0)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        dataContext.MeetingAttendanceRecords.Clear();
                        foreach (var item in MeetingAttendanceRecords)
                        {
                            dataContext.SaveAttendanceRecord(item, false);
                        }
                    });
                    dataTypesToPush.Add(DataTypes.MeetingAttendanceRecord);
                }
                else
                {
                    // The chosen label is parsed back with the same "yyyy MMMM" format and program
                    // culture that built it, which gives the first day of that month.
                    string selectedDate = RestoreMeetingAttendanceRecordsMonths.ElementAt(SelectedRestoreMeetingAttendanceRecordsMonthIndex);
                    DateTime selectedMonth = DateTime.ParseExact(selectedDate, "yyyy MMMM", dataContext.ProgramLanguageCultureInfo);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // The matching live records are collected into a list before removal, so
                        // the collection is not changed while it is being enumerated. Records in
                        // other months stay as they are.
                        dataContext.MeetingAttendanceRecords.Where(a => a.Date.Year == selectedMonth.Year && a.Date.Month == selectedMonth.Month).ToList().ForEach(a => dataContext.MeetingAttendanceRecords.Remove(a));
                        foreach (var item in MeetingAttendanceRecords.Where(a => a.Date.Year == selectedMonth.Year && a.Date.Month == selectedMonth.Month))
                        {
                            dataContext.SaveAttendanceRecord(item, false);
                        }
                    });
                    dataTypesToPush.Add(DataTypes.MeetingAttendanceRecord);
                }
            }

            // Literature items and literature requests share one label and are both replaced, with
            // items before requests, through AddOrUpdate methods.
            if (IsDataTypeSelected(Output, DataTypesCanRestore.Literature) == true)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    dataContext.LiteratureItems.Clear();
                    foreach (var item in Literature)
                    {
                        dataContext.AddOrUpdateLiteratureItem(item, false);
                    }
                });
                dataTypesToPush.Add(DataTypes.LiteratureItem);

                Application.Current.Dispatcher.Invoke(() =>
                {
                    dataContext.LiteratureRequests.Clear();
                    foreach (var item in LiteratureRequests)
                    {
                        dataContext.AddOrUpdateLiteratureRequest(item, false);
                    }
                });
                dataTypesToPush.Add(DataTypes.LiteratureRequest);
            }

            if (IsDataTypeSelected(Output, DataTypesCanRestore.Persons) == true)
            {
                // A partial restore replaces each checked person with the backup copy together
                // with that person's away periods, emergency contacts and publisher reports. It
                // adds nothing to dataTypesToPush, so no sharing push follows from it.
                if (RestoreSomePersons == true)
                {
                    DataTimestamps timeStamp = dataContext.DataTimestamps;
                    // Sets one current UTC timestamp on all four related timestamp fields, and the
                    // restored items below are stamped with these values.
                    timeStamp.PersonsTimestamp = timeStamp.AwayPeriodsTimestamp = timeStamp.EmergencyContactsTimestamp = timeStamp.PublisherReportsTimestamp = HelperMethods.GetTimestampUtcNow;

                    foreach (var item in CheckedPersonsToRestore)
                    {
                        // Items come from the person picker, which is filled from the backup's
                        // Person objects. The cast fails on any other item type.
                        Person person = (Person)item;
                        person.Timestamp = dataContext.DataTimestamps.PersonsTimestamp;

                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // The backup's copy takes the place of the live person with the same
                            // ID, as the full restore clears the list before saving its copies.
                            dataContext.Persons.Remove(dataContext.Persons.FirstOrDefault(a => a.ID == person.ID));
                            // The second and third false arguments pass through to SavePerson
                            // unchanged, the same as in the full restore below.
                            dataContext.SavePerson(person, false, false);

                            // Away periods are matched on PersonID only. The live ones are deleted
                            // through DeleteAwayPeriod before the backup's are saved with the new
                            // timestamp.
                            foreach (var period in dataContext.AwayPeriods.Where(a => a.PersonID == person.ID).ToList())
                            {
                                dataContext.DeleteAwayPeriod(period.ID);
                            }
                            foreach (var period in AwayPeriodsSaved.Where(a => a.PersonID == person.ID))
                            {
                                period.Timestamp = dataContext.DataTimestamps.AwayPeriodsTimestamp;
                                dataContext.SaveAwayPeriod(period, false);
                            }

                            // Emergency contacts and publisher reports are matched with
                            // MatchesPersonIDOrID rather than plain ID equality. Both the deletes
                            // and the saves use that same test.
                            foreach (var contact in dataContext.EmergencyContacts.Where(a => person.MatchesPersonIDOrID(a.PersonID)).ToList())
                            {
                                dataContext.DeleteEmergencyContact(contact.ID);
                            }
                            foreach (var contact in EmergencyContactsSaved.Where(a => person.MatchesPersonIDOrID(a.PersonID)))
                            {
                                contact.Timestamp = dataContext.DataTimestamps.EmergencyContactsTimestamp;
                                dataContext.SaveEmergencyContact(contact, false);
                            }

                            // ToList takes a snapshot of the matches, so deleting reports does not
                            // change the collection that is being enumerated.
                            foreach (var report in dataContext.PublisherReports.Where(a => person.MatchesPersonIDOrID(a.PersonID)).ToList())
                            {
                                dataContext.DeletePublisherReport(report.ID);
                            }
                            foreach (var report in PublisherReportsSaved.Where(a => person.MatchesPersonIDOrID(a.PersonID)))
                            {
                                report.Timestamp = dataContext.DataTimestamps.PublisherReportsTimestamp;
                                dataContext.SavePublisherReport(report, false);
                            }
                        });
                    }
                }
                else
                {
                    // A full person restore also replaces all away periods, emergency contacts and
                    // families, so these lists stay consistent with the restored persons.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        dataContext.Persons.Clear();
                        foreach (var item in Persons)
                        {
                            dataContext.SavePerson(item, false, false);
                        }
                    });
                    dataTypesToPush.Add(DataTypes.Person);

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        dataContext.AwayPeriods.Clear();
                        foreach (var item in AwayPeriodsSaved)
                        {
                            dataContext.SaveAwayPeriod(item, false);
                        }
                    });
                    dataTypesToPush.Add(DataTypes.AwayPeriod);

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        dataContext.EmergencyContacts.Clear();
                        foreach (var item in EmergencyContactsSaved)
                        {
                            dataContext.SaveEmergencyContact(item, false);
                        }
                    });
                    dataTypesToPush.Add(DataTypes.EmergencyContact);

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        dataContext.Families.Clear();
                        foreach (var item in Families)
                        {
                            dataContext.SaveFamily(item, false);
                        }
                    });
                    dataTypesToPush.Add(DataTypes.Family);
                }
            }

            // Emergency contacts can be restored on their own. When Persons is also fully
            // restored, the contacts are replaced a second time from the same list.
            if (IsDataTypeSelected(Output, DataTypesCanRestore.EmergencyContacts) == true)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    dataContext.EmergencyContacts.Clear();
                    foreach (var item in EmergencyContactsSaved)
                    {
                        dataContext.SaveEmergencyContact(item, false);
                    }
                });
                dataTypesToPush.Add(DataTypes.EmergencyContact);
            }

            // The four branches match the cases in RestorePublisherReportsCount, so the count
            // shown is the number of backup reports saved here.
            if (IsDataTypeSelected(Output, DataTypesCanRestore.PublisherReports) == true)
            {
                if (SelectedRestorePublisherReportsYearIndex == 0 && SelectedRestorePublisherReportsMonthIndex == 0)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // With a PublisherRecordsGroupID of -1 the live list is cleared directly.
                        // Otherwise each report is removed through DeletePublisherReport.
                        if (dataContext.UserAccess.PublisherRecordsGroupID == -1)
                        {
                            dataContext.PublisherReports.Clear();
                        }
                        else
                        {
                            foreach (var report in dataContext.PublisherReports.ToList())
                            {
                                dataContext.DeletePublisherReport(report.ID);
                            }
                        }
                        foreach (var item in PublisherReportsSaved)
                        {
                            dataContext.SavePublisherReport(item, false);
                        }
                    });
                    dataTypesToPush.Add(DataTypes.PublisherReport);
                }
                else if (SelectedRestorePublisherReportsYearIndex == 0)
                {
                    // A month without a year replaces that month in every year. Month index 3, for
                    // example, swaps all March reports of every year.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        foreach (var report in dataContext.PublisherReports.Where(a => a.Date.Month == SelectedRestorePublisherReportsMonthIndex).ToList())
                        {
                            dataContext.DeletePublisherReport(report.ID);
                        }
                        foreach (var item in PublisherReportsSaved.Where(a => a.Date.Month == SelectedRestorePublisherReportsMonthIndex))
                        {
                            dataContext.SavePublisherReport(item, false);
                        }
                    });
                    dataTypesToPush.Add(DataTypes.PublisherReport);
                }
                else
                {
                    // The chosen year label is parsed back to an int. Index 0 was handled above,
                    // so "All" never reaches the parse.
                    int selectedYear = int.Parse(RestorePublisherReportsYears.ElementAt(SelectedRestorePublisherReportsYearIndex));
                    if (SelectedRestorePublisherReportsMonthIndex == 0)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            foreach (var report in dataContext.PublisherReports.Where(a => a.Date.Year == selectedYear).ToList())
                            {
                                dataContext.DeletePublisherReport(report.ID);
                            }
                            foreach (var item in PublisherReportsSaved.Where(a => a.Date.Year == selectedYear))
                            {
                                dataContext.SavePublisherReport(item, false);
                            }
                        });
                        dataTypesToPush.Add(DataTypes.PublisherReport);
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            foreach (var report in dataContext.PublisherReports.Where(a => a.Date.Year == selectedYear && a.Date.Month == SelectedRestorePublisherReportsMonthIndex).ToList())
                            {
                                dataContext.DeletePublisherReport(report.ID);
                            }
                            foreach (var item in PublisherReportsSaved.Where(a => a.Date.Year == selectedYear && a.Date.Month == SelectedRestorePublisherReportsMonthIndex))
                            {
                                dataContext.SavePublisherReport(item, false);
                            }
                        });
                        dataTypesToPush.Add(DataTypes.PublisherReport);
                    }
                }
            }

            // Schedules and assignments of this kind are replaced through Upsert methods, with
            // schedules before assignments.
            if (IsDataTypeSelected(Output, DataTypesCanRestore.CLMAssignments) == true)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    dataContext.CLMSchedules.Clear();
                    foreach (var item in CLMSchedules)
                    {
                        dataContext.UpsertSchedule(item, false);
                    }
                });
                dataTypesToPush.Add(DataTypes.CLMSchedule);

                Application.Current.Dispatcher.Invoke(() =>
                {
                    dataContext.CLMAssignments.Clear();
                    foreach (var item in CLMAssignments)
                    {
                        dataContext.UpsertAssignment(item, false);
                    }
                });
                dataTypesToPush.Add(DataTypes.CLMAssignment);
            }

            // Each of the three assignment blocks deletes only the live assignments that pass its
            // type test and saves the backup subset split by the same test at load. Assignments of
            // other types stay untouched.
            if (IsDataTypeSelected(Output, DataTypesCanRestore.AssignmentsPublicTalks) == true)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // The matching IDs are collected first and then deleted one by one through
                    // DeleteAssignmentById.
                    foreach (var assignment in dataContext.Assignments.Where(a => HelperMethods.IsPublicTalkAssignment(a.Type)).ToList())
                    {
                        dataContext.DeleteAssignmentById(assignment.ID);
                    }
                    foreach (var item in AssignmentsPublicTalksTalks)
                    {
                        dataContext.SaveAssignment(item, false);
                    }
                });
                dataTypesToPush.Add(DataTypes.AssignmentPublicTalk);
            }

            if (IsDataTypeSelected(Output, DataTypesCanRestore.AssignmentsWeekend) == true)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    foreach (var assignment in dataContext.Assignments.Where(a => HelperMethods.IsWeekendAssignment(a.Type)).ToList())
                    {
                        dataContext.DeleteAssignmentById(assignment.ID);
                    }
                    foreach (var item in AssignmentsWeekendMeetings)
                    {
                        dataContext.SaveAssignment(item, false);
                    }
                });
                dataTypesToPush.Add(DataTypes.AssignmentWeekend);
            }

            if (IsDataTypeSelected(Output, DataTypesCanRestore.AssignmentsFieldService) == true)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    foreach (var assignment in dataContext.Assignments.Where(a => HelperMethods.IsFieldServiceAssignment(a.Type)).ToList())
                    {
                        dataContext.DeleteAssignmentById(assignment.ID);
                    }
                    // Despite its general name, the Assignments field holds only the field service
                    // subset of the backup.
                    foreach (var item in Assignments)
                    {
                        dataContext.SaveAssignment(item, false);
                    }
                });
                dataTypesToPush.Add(DataTypes.AssignmentFieldService);
            }

            // Locations, meetings and templates are all replaced under one label, though the
            // summary counts only the meetings.
            if (IsDataTypeSelected(Output, DataTypesCanRestore.FieldServiceSchedules) == true)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    dataContext.FieldServiceLocations.Clear();
                    foreach (var item in FieldServiceLocations)
                    {
                        dataContext.SaveFieldServiceLocation(item, false);
                    }
                });
                dataTypesToPush.Add(DataTypes.FieldServiceLocation);

                Application.Current.Dispatcher.Invoke(() =>
                {
                    dataContext.FieldServiceMeetings.Clear();
                    foreach (var item in FieldServiceMeetings)
                    {
                        dataContext.SaveFieldServiceMeeting(item, false);
                    }
                });
                dataTypesToPush.Add(DataTypes.FieldServiceMeeting);

                Application.Current.Dispatcher.Invoke(() =>
                {
                    dataContext.FieldServiceTemplates.Clear();
                    foreach (var item in FieldServiceTemplates)
                    {
                        dataContext.SaveFieldServiceTemplate(item, false);
                    }
                });
                dataTypesToPush.Add(DataTypes.FieldServiceTemplate);
            }

            // Locations, reservations and templates are all replaced under one label. The summary
            // counts locations and reservations.
            if (IsDataTypeSelected(Output, DataTypesCanRestore.PublicWitnessing) == true)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    dataContext.PublicWitnessingLocations.Clear();
                    foreach (var item in PublicWitnessingLocations)
                    {
                        dataContext.SavePublicWitnessingLocation(item, false);
                    }
                });
                dataTypesToPush.Add(DataTypes.PublicWitnessingLocation);

                Application.Current.Dispatcher.Invoke(() =>
                {
                    dataContext.PublicWitnessingReservations.Clear();
                    foreach (var item in PublicWitnessingReservations)
                    {
                        dataContext.SavePublicWitnessingReservation(item, false, false);
                    }
                });
                dataTypesToPush.Add(DataTypes.PublicWitnessingReservation);

                Application.Current.Dispatcher.Invoke(() =>
                {
                    dataContext.PublicWitnessingTemplates.Clear();
                    foreach (var item in PublicWitnessingTemplates)
                    {
                        dataContext.SaveTemplate(item, false);
                    }
                });
                dataTypesToPush.Add(DataTypes.PublicWitnessingTemplate);
            }

            if (IsDataTypeSelected(Output, DataTypesCanRestore.Duties) == true)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // General duties are those that are neither maintenance, cleaning nor garden
                    // care. Deleting and saving only this group leaves the other two groups'
                    // duties alone.
                    foreach (var duty in dataContext.Duties.Where(a => HelperMethods.IsMaintenanceDuty(a.Type) == false && HelperMethods.IsCleaningDuty(a.Type) == false && HelperMethods.IsGardenCareDuty(a.Type) == false).ToList())
                    {
                        dataContext.DeleteDutyById(duty.ID);
                    }
                    foreach (var item in Duties.Where(a => HelperMethods.IsMaintenanceDuty(a.Type) == false && HelperMethods.IsCleaningDuty(a.Type) == false && HelperMethods.IsGardenCareDuty(a.Type) == false))
                    {
                        dataContext.SaveDuty(item, false);
                    }
                });
                dataTypesToPush.Add(DataTypes.Duty);
            }

            // Cleaning and garden care duties form one group, so restoring it does not touch
            // general or maintenance duties.
            if (IsDataTypeSelected(Output, DataTypesCanRestore.CleaningAndGardenCare) == true)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    foreach (var duty in dataContext.Duties.Where(a => HelperMethods.IsCleaningDuty(a.Type) == true || HelperMethods.IsGardenCareDuty(a.Type) == true).ToList())
                    {
                        dataContext.DeleteDutyById(duty.ID);
                    }
                    foreach (var item in Duties.Where(a => HelperMethods.IsCleaningDuty(a.Type) == true || HelperMethods.IsGardenCareDuty(a.Type) == true))
                    {
                        dataContext.SaveDuty(item, false);
                    }
                });
                dataTypesToPush.Add(DataTypes.Duty);
            }

            // Maintenance duties, tasks and categories are replaced here and added for pushing.
            if (IsDataTypeSelected(Output, DataTypesCanRestore.Maintenance) == true)
            {
                // Maintenance duties are chosen by IsMaintenanceDuty. Task categories are replaced
                // before tasks, so the categories exist when the tasks are saved.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    foreach (var duty in dataContext.Duties.Where(a => HelperMethods.IsMaintenanceDuty(a.Type) == true).ToList())
                    {
                        dataContext.DeleteDutyById(duty.ID);
                    }
                    foreach (var item in Duties.Where(a => HelperMethods.IsMaintenanceDuty(a.Type) == true))
                    {
                        dataContext.SaveDuty(item, false);
                    }
                });
                dataTypesToPush.Add(DataTypes.Duty);

                Application.Current.Dispatcher.Invoke(() =>
                {
                    dataContext.MaintenanceTaskCategories.Clear();
                    foreach (var item in MaintenanceTaskCategories)
                    {
                        dataContext.SaveCategory(item, false);
                    }
                });
                dataTypesToPush.Add(DataTypes.MaintenanceTaskCategory);

                Application.Current.Dispatcher.Invoke(() =>
                {
                    dataContext.MaintenanceTasks.Clear();
                    foreach (var item in MaintenanceTasks)
                    {
                        dataContext.SaveTask(item, false);
                    }
                });
                dataTypesToPush.Add(DataTypes.MaintenanceTask);
            }

            // Replaces all CO visit activities with the backup's list.
            if (IsDataTypeSelected(Output, DataTypesCanRestore.CircuitOverseerVisitSchedule) == true)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    dataContext.COVisitActivities.Clear();
                    foreach (var item in COVisitActivities)
                    {
                        dataContext.SaveVisitActivity(item, false);
                    }
                });
                dataTypesToPush.Add(DataTypes.COVisitActivity);
            }

            if (IsDataTypeSelected(Output, DataTypesCanRestore.Schedules) == true)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    dataContext.Schedules.Clear();
                    foreach (var item in Schedules)
                    {
                        dataContext.SaveSchedule(item, false);
                    }
                });
                dataTypesToPush.Add(DataTypes.Schedule);
            }

            if (IsDataTypeSelected(Output, DataTypesCanRestore.Roles) == true)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    dataContext.Roles.Clear();
                    foreach (var item in Roles)
                    {
                        dataContext.SaveRole(item, false);
                    }
                });
                dataTypesToPush.Add(DataTypes.Role);
            }

            // Territories can be restored in part, when only checked territories are chosen, or in
            // full. Only the full path adds Territory to the push list.
            if (IsDataTypeSelected(Output, DataTypesCanRestore.Territories) == true)
            {
                if (OnlyTerritoriesToRestore == true)
                {
                    // The checked objects are copied into a typed list, which both RestoreMapFiles
                    // and the ID matching below use.
                    List<Territory> territories = new List<Territory>();
                    foreach (Territory territory in CheckedTerritoriesToRestore)
                    {
                        territories.Add(territory);
                    }
                    // Map files are copied on the worker thread before the dispatcher call, and
                    // only for the checked territories.
                    RestoreMapFiles(territories);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // Live territories with the same IDs are deleted and then re-added from
                        // the backup. Territories that were not checked stay unchanged.
                        foreach (var territory in dataContext.Territories.Where(a => territories.Any(t => t.ID == a.ID)).ToList())
                        {
                            dataContext.DeleteTerritory(territory.ID);
                        }
                        foreach (var item in territories)
                        {
                            dataContext.AddTerritoryFromList(item, false);
                        }
                    });
                }
                else
                {
                    // Passing null copies every map file in the backup. This call also runs on the
                    // worker thread.
                    RestoreMapFiles(null);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // The full restore adds every backup territory, including those marked
                        // Deleted, because it uses Territories and not TerritoriesList.
                        dataContext.Territories.Clear();
                        foreach (var item in Territories)
                        {
                            dataContext.AddTerritoryFromList(item, false);
                        }
                    });
                    dataTypesToPush.Add(DataTypes.Territory);
                }
            }

            if (IsDataTypeSelected(Output, DataTypesCanRestore.TerritoryAddresses) == true)
            {
                // The partial restore visits only territories that are both checked and have
                // addresses in the backup. Each territory gets its own dispatcher call.
                if (OnlyTerritoryAddressesToRestore == true)
                {
                    List<Territory> territories = new List<Territory>();
                    foreach (Territory territory in CheckedTerritoriesToRestore)
                    {
                        territories.Add(territory);
                    }
                    // A checked territory with no addresses in the backup is not in
                    // TerritoriesWithAddresses, so its live addresses are left untouched.
                    foreach (var item in TerritoriesWithAddresses.Where(a => territories.Any(t => t.ID == a.ID)).ToList())
                    {
                        // Addresses and then apartments of this territory are deleted and re-added
                        // from the backup. The false arguments are passed through unchanged.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            foreach (var address in dataContext.TerritoryAddresses.Where(a => a.TerritoryID == item.ID).ToList())
                            {
                                dataContext.DeleteAddress(address.ID, false);
                            }
                            foreach (var address in TerritoryAddresses.Where(a => a.TerritoryID == item.ID))
                            {
                                dataContext.UpdateAddress(address, false, false);
                            }
                            foreach (var apartment in dataContext.TerritoryAddressApartments.Where(a => a.TerritoryID == item.ID).ToList())
                            {
                                dataContext.DeleteApartment(apartment.ID, false);
                            }
                            foreach (var apartment in TerritoryAddressApartments.Where(a => a.TerritoryID == item.ID))
                            {
                                dataContext.UpdateApartment(apartment, false, false);
                            }
                        });
                    }
                }
                else
                {
                    // The full restore replaces all addresses and then all apartments, pushing
                    // both types.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        dataContext.TerritoryAddresses.Clear();
                        foreach (var item in TerritoryAddresses)
                        {
                            dataContext.UpdateAddress(item, false, false);
                        }
                    });
                    dataTypesToPush.Add(DataTypes.TerritoryAddress);

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        dataContext.TerritoryAddressApartments.Clear();
                        foreach (var item in TerritoryAddressApartments)
                        {
                            dataContext.UpdateApartment(item, false, false);
                        }
                    });
                    dataTypesToPush.Add(DataTypes.TerritoryAddressApartment);
                }
            }

            if (IsDataTypeSelected(Output, DataTypesCanRestore.TerritoryAssignmentRecords) == true)
            {
                // The partial restore works like the address one. For each checked territory that
                // has assignments in the backup, its live assignments are swapped for the
                // backup's.
                if (OnlyTerritoryAssignmentsToRestore == true)
                {
                    List<Territory> territories = new List<Territory>();
                    foreach (Territory territory in CheckedTerritoriesToRestore)
                    {
                        territories.Add(territory);
                    }
                    // The loop runs over TerritoriesWithAssignments, so a checked territory with
                    // no backup assignments keeps its live records.
                    foreach (var item in TerritoriesWithAssignments.Where(a => territories.Any(t => t.ID == a.ID)).ToList())
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            foreach (var assignment in dataContext.TerritoryAssignments.Where(a => a.TerritoryID == item.ID).ToList())
                            {
                                dataContext.DeleteAssignment2(assignment.ID);
                            }
                            foreach (var assignment in TerritoryAssignments.Where(a => a.TerritoryID == item.ID))
                            {
                                dataContext.UpdateAssignment(assignment, false, false);
                            }
                        });
                    }
                }
                else
                {
                    // The full restore replaces every territory assignment record and marks
                    // TerritoryAssignment for pushing.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        dataContext.TerritoryAssignments.Clear();
                        foreach (var item in TerritoryAssignments)
                        {
                            dataContext.UpdateAssignment(item, false, false);
                        }
                    });
                    dataTypesToPush.Add(DataTypes.TerritoryAssignment);
                }
            }

            // Campaigns, categories, areas and labels are each replaced whole, one label per type.
            if (IsDataTypeSelected(Output, DataTypesCanRestore.TerritoryCampaigns) == true)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    dataContext.TerritoryCampaigns.Clear();
                    foreach (var item in TerritoryCampaigns)
                    {
                        dataContext.SaveCampaign(item, false);
                    }
                });
                dataTypesToPush.Add(DataTypes.TerritoryCampaign);
            }

            if (IsDataTypeSelected(Output, DataTypesCanRestore.TerritoryCategories) == true)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    dataContext.TerritoryCategories.Clear();
                    foreach (var item in TerritoryCategories)
                    {
                        dataContext.SaveCategory(item, false);
                    }
                });
                dataTypesToPush.Add(DataTypes.TerritoryCategory);
            }

            if (IsDataTypeSelected(Output, DataTypesCanRestore.TerritoryAreas) == true)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    dataContext.TerritoryAreas.Clear();
                    foreach (var item in TerritoryAreas)
                    {
                        dataContext.SaveArea(item, false);
                    }
                });
                dataTypesToPush.Add(DataTypes.TerritoryArea);
            }

            if (IsDataTypeSelected(Output, DataTypesCanRestore.TerritoryLabels) == true)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    dataContext.TerritoryLabels.Clear();
                    foreach (var item in TerritoryLabels)
                    {
                        dataContext.SaveTerritoryLabel(item, false);
                    }
                });
                dataTypesToPush.Add(DataTypes.TerritoryLabel);
            }

            // After clearing, the default templates for the congregation's language code are saved
            // first and the backup's templates after them.
            if (IsDataTypeSelected(Output, DataTypesCanRestore.EmailTemplates) == true)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    dataContext.EmailTemplates.Clear();
                    // This overload takes a language code, unlike the folder-based load used for
                    // the backup's own templates.
                    List<EmailTemplate> templates = LocalDataReader.LoadEmailTemplates(dataContext.Congregation.LanguageCode);
                    foreach (var item in templates)
                    {
                        dataContext.SaveEmailTemplate(item, false);
                    }
                    foreach (var item in EmailTemplates)
                    {
                        dataContext.SaveEmailTemplate(item, false);
                    }
                });
                dataTypesToPush.Add(DataTypes.EmailTemplate);
            }

            // The live list is named TasksUser, while the backup list is UserTasks.
            if (IsDataTypeSelected(Output, DataTypesCanRestore.Tasks) == true)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    dataContext.TasksUser.Clear();
                    foreach (var item in UserTasks)
                    {
                        dataContext.SaveUserTask(item, false);
                    }
                });
                dataTypesToPush.Add(DataTypes.UserTask);
            }

            #endregion

            // When the user has a publisher records group, publisher reports are not pushed with
            // the other types. ScheduleSync runs instead, and only if reports were actually
            // restored.
            if (dataContext.UserAccess.PublisherRecordsGroupID != -1)
            {
                // Remove returns true only when PublisherReport was in the list, which happens
                // only if some publisher report branch ran.
                if (dataTypesToPush.Remove(DataTypes.PublisherReport) == true)
                {
                    dataContext.ScheduleSync();
                }
            }

            // A push happens only when congregation sharing is on and at least one type remains.
            // Pending changes are marked before the push starts.
            if (dataContext.Congregation.CongregationSharingEnabled == true && dataTypesToPush.Count > 0)
            {
                dataContext.MarkPendingChange(dataTypesToPush, SharingDataChangeSource.RestoreFromBackup);

                // The push runs on a worker thread. A false result throws with the NotSaved text,
                // which RestoreDataClick catches and shows. Local changes made above remain in
                // place.
                bool pushToCloud = await Task.Run(() => dataContext.SharingConnector1.PushSharedData(dataTypesToPush, false, false));
                if (pushToCloud == false)
                {
                    throw new InvalidOperationException(dataContext.ProgramUI.NotSaved);
                }
            }
        }

        /// <summary>
        /// Copies map files from the resolved map subfolder of the temp folder into the same
        /// subfolder under the data folder, overwriting files with the same name. A null list
        /// copies every file. Otherwise a file is copied only if its name starts, ignoring case,
        /// with a territory's ID followed by a resolved suffix.
        /// </summary>
        private void RestoreMapFiles(List<Territory> territories)
        {
            string sourceFolder = Path.Combine(ProgramConstants.TEMP_FOLDER, StringResolver.GetString(-280629132));
            // A backup made without map files has no such folder, and then nothing is copied.
            if (Directory.Exists(sourceFolder) == false)
            {
                return;
            }

            string destinationFolder = Path.Combine(ProgramConstants.MY_DATA_FOLDER, StringResolver.GetString(-280629132));
            // CreateDirectory does nothing when the folder already exists, so the copy always has
            // a target.
            Directory.CreateDirectory(destinationFolder);

            foreach (string file in Directory.GetFiles(sourceFolder))
            {
                string fileName = Path.GetFileName(file);
                if (string.IsNullOrWhiteSpace(fileName) == false)
                {
                    // Territory ID 12, for example, matches file names that begin with "12"
                    // followed by the resolved suffix.
                    if (territories == null || territories.Any(a => fileName.StartsWith(a.ID.ToString() + StringResolver.GetString(-280913405), StringComparison.OrdinalIgnoreCase)))
                    {
                        // The final true argument overwrites an existing map with the backup's
                        // copy.
                        File.Copy(file, Path.Combine(destinationFolder, fileName), true);
                    }
                }
            }
        }

        /// <summary>
        /// A type counts as selected when its non-blank display label appears in Output. This
        /// matches how the access check in RestoreDataClick finds the selected types.
        /// </summary>
        private bool IsDataTypeSelected(string[] Output, DataTypesCanRestore dataType)
        {
            string DisplayName = UiLabelResolver.GetRestorableDataTypeLabel(dataContext.ProgramUI, dataType);
            return string.IsNullOrWhiteSpace(DisplayName) == false && Output.Contains(DisplayName);
        }

        /// <summary>
        /// Reloads every snapshot list from ProgramConstants.TEMP_FOLDER, replacing the previous
        /// backup's data. It runs on a worker thread, so it only assigns fields and raises no
        /// property notifications itself.
        /// </summary>
        private void ResetRestoreReportsVariables()
        {
            // Each loader is called with the temp folder and true, the same pair used for every
            // type read from the backup here.
            Congregation = LocalDataReader.LoadCongregation(ProgramConstants.TEMP_FOLDER, true);
            CongregationApp = LocalDataReader.LoadCongregationApp(ProgramConstants.TEMP_FOLDER, true);
            CongregationSchedule = LocalDataReader.LoadCongregationSchedule(ProgramConstants.TEMP_FOLDER, true);
            CongregationTerritory = LocalDataReader.LoadCongregationTerritory(ProgramConstants.TEMP_FOLDER, true);
            CongregationAnnouncements = LocalDataReader.LoadAnnouncements(ProgramConstants.TEMP_FOLDER, true);
            CongregationDocuments = LocalDataReader.LoadDocuments(ProgramConstants.TEMP_FOLDER, true);
            CongregationEvents = LocalDataReader.LoadEvents(ProgramConstants.TEMP_FOLDER, true);
            CongregationFieldServiceReports = LocalDataReader.LoadFieldServiceReports(ProgramConstants.TEMP_FOLDER, true);
            FieldServiceGroups = LocalDataReader.LoadFieldServiceGroups(ProgramConstants.TEMP_FOLDER, true);
            OtherGroups = LocalDataReader.LoadOtherGroups(ProgramConstants.TEMP_FOLDER, true);
            Families = LocalDataReader.LoadFamilies(ProgramConstants.TEMP_FOLDER, true);
            Circuits = LocalDataReader.LoadCircuits(ProgramConstants.TEMP_FOLDER, true);
            PublicSpeakers = LocalDataReader.LoadPublicSpeakers(ProgramConstants.TEMP_FOLDER, true);
            PublicSpeakerCongregations = LocalDataReader.LoadSpeakerCongregations(ProgramConstants.TEMP_FOLDER, true);
            PublicSpeakerRequests = LocalDataReader.LoadSpeakerRequests(ProgramConstants.TEMP_FOLDER, true);
            MeetingAttendanceRecords = LocalDataReader.LoadAttendanceRecords(ProgramConstants.TEMP_FOLDER, true);
            Literature = LocalDataReader.LoadLiterature(ProgramConstants.TEMP_FOLDER, true);
            LiteratureRequests = LocalDataReader.LoadLiteratureRequests(ProgramConstants.TEMP_FOLDER, true);

            // The out flag reporting collected encrypted person data is received here and not used
            // further.
            Persons = LocalDataReader.LoadPersonsReportingSuccess(ProgramConstants.TEMP_FOLDER, true, out bool encryptedPersonDataCollected).OrderBy(a => a.FullNameReverse).ToList();
            AwayPeriodsSaved = LocalDataReader.LoadAwayPeriods(ProgramConstants.TEMP_FOLDER, true);
            EmergencyContactsSaved = LocalDataReader.LoadEmergencyContacts(ProgramConstants.TEMP_FOLDER, true);
            PublisherReportsSaved = LocalDataReader.LoadPublisherReports(ProgramConstants.TEMP_FOLDER, true);

            CLMSchedules = LocalDataReader.LoadClmSchedules(ProgramConstants.TEMP_FOLDER, true);
            CLMAssignments = LocalDataReader.LoadClmAssignments(ProgramConstants.TEMP_FOLDER, true);
            // Assignments are loaded once and split into three lists by type. The restore later
            // uses the same type tests to choose which live assignments to delete.
            List<Assignment> assignments = LocalDataReader.LoadAssignments(ProgramConstants.TEMP_FOLDER, true);
            AssignmentsPublicTalksTalks = assignments.Where(a => HelperMethods.IsPublicTalkAssignment(a.Type) == true).ToList();
            AssignmentsWeekendMeetings = assignments.Where(a => HelperMethods.IsWeekendAssignment(a.Type) == true).ToList();
            Assignments = assignments.Where(a => HelperMethods.IsFieldServiceAssignment(a.Type) == true).ToList();
            FieldServiceLocations = LocalDataReader.LoadFieldServiceLocations(ProgramConstants.TEMP_FOLDER, true);
            FieldServiceMeetings = LocalDataReader.LoadFieldServiceMeetings(ProgramConstants.TEMP_FOLDER, true);
            FieldServiceTemplates = LocalDataReader.LoadFieldServiceTemplates(ProgramConstants.TEMP_FOLDER, true);
            PublicWitnessingLocations = LocalDataReader.LoadPublicWitnessingLocations(ProgramConstants.TEMP_FOLDER, true);
            PublicWitnessingReservations = LocalDataReader.LoadPublicWitnessingReservations(ProgramConstants.TEMP_FOLDER, true);
            PublicWitnessingTemplates = LocalDataReader.LoadPublicWitnessingTemplates(ProgramConstants.TEMP_FOLDER, true);
            Duties = LocalDataReader.LoadDuties(ProgramConstants.TEMP_FOLDER, true);
            MaintenanceTasks = LocalDataReader.LoadMaintenanceTasks(ProgramConstants.TEMP_FOLDER, true);
            MaintenanceTaskCategories = LocalDataReader.LoadMaintenanceTaskCategories(ProgramConstants.TEMP_FOLDER, true);
            COVisitActivities = LocalDataReader.LoadCoVisitActivities(ProgramConstants.TEMP_FOLDER, true);
            Schedules = LocalDataReader.LoadSchedules(ProgramConstants.TEMP_FOLDER, true);
            Roles = LocalDataReader.LoadRoles(ProgramConstants.TEMP_FOLDER, true);

            // OrderBy on CategoryID == 0 places false before true, so territories with a category
            // come before uncategorized ones. They are then ordered by category display name and
            // by number.
            Territories = LocalDataReader.LoadTerritories(ProgramConstants.TEMP_FOLDER, true).OrderBy(a => a.CategoryID == 0).ThenBy(a => dataContext.GetCategoryDisplayName(a.CategoryID, 0)).ThenBy(a => a.Number).ToList();
            TerritoryAddresses = LocalDataReader.LoadTerritoryAddresses(ProgramConstants.TEMP_FOLDER, true);
            // This must run after Territories and TerritoryAddresses are assigned, because it
            // filters TerritoriesList against the new addresses.
            TerritoriesWithAddresses = TerritoriesList.Where(a => TerritoryAddresses.Any(e => e.TerritoryID == a.ID)).OrderBy(a => a.CategoryID == 0).ThenBy(a => dataContext.GetCategoryDisplayName(a.CategoryID, 0)).ThenBy(a => a.Number).ToList();
            TerritoryAddressApartments = LocalDataReader.LoadTerritoryAddressApartments(ProgramConstants.TEMP_FOLDER, true);
            TerritoryAssignments = LocalDataReader.LoadTerritoryAssignments(ProgramConstants.TEMP_FOLDER, true);
            // This likewise depends on Territories and TerritoryAssignments already being loaded
            // above.
            TerritoriesWithAssignments = TerritoriesList.Where(a => TerritoryAssignments.Any(e => e.TerritoryID == a.ID)).OrderBy(a => a.CategoryID == 0).ThenBy(a => dataContext.GetCategoryDisplayName(a.CategoryID, 0)).ThenBy(a => a.Number).ToList();
            TerritoryCampaigns = LocalDataReader.LoadTerritoryCampaigns(ProgramConstants.TEMP_FOLDER, true);
            TerritoryCategories = LocalDataReader.LoadTerritoryCategories(ProgramConstants.TEMP_FOLDER, true);
            TerritoryAreas = LocalDataReader.LoadTerritoryAreas(ProgramConstants.TEMP_FOLDER, true);
            TerritoryLabels = LocalDataReader.LoadTerritoryLabels(ProgramConstants.TEMP_FOLDER, true);
            EmailTemplates = LocalDataReader.LoadEmailTemplates(ProgramConstants.TEMP_FOLDER, true);
            UserTasks = LocalDataReader.LoadUserTasks(ProgramConstants.TEMP_FOLDER, true);
        }

        /// <summary>
        /// Raises change notifications for the selection-dependent properties, some of them named
        /// through resolved strings. It then rebuilds the summary list, but only when
        /// ShowDataListToRestore is true.
        /// </summary>
        public void RestoreMotionAnimationCompleted()
        {
            RaisePropertyChanged(nameof(ShowSelectedDataToRestoreMessage));
            RaisePropertyChanged(StringResolver.GetString(-280628654));
            RaisePropertyChanged(StringResolver.GetString(-280625737));
            RaisePropertyChanged(nameof(RestoreMeetingAttendanceRecordsMonths));
            RaisePropertyChanged(StringResolver.GetString(-280625765));
            RaisePropertyChanged(StringResolver.GetString(-280625721));
            RaisePropertyChanged(StringResolver.GetString(-280625884));
            RaisePropertyChanged(StringResolver.GetString(-280625918));
            RaisePropertyChanged(StringResolver.GetString(-280625814));
            RaisePropertyChanged(nameof(CheckedPersonsToRestore));
            RaisePropertyChanged(nameof(CheckedTerritoriesToRestore));
            RaisePropertyChanged(StringResolver.GetString(-280938450));
            RaisePropertyChanged(StringResolver.GetString(-280822367));
            RaisePropertyChanged(StringResolver.GetString(-280943867));
            RaisePropertyChanged(StringResolver.GetString(-280826742));
            RaisePropertyChanged(StringResolver.GetString(-280625842));
            RaisePropertyChanged(StringResolver.GetString(-280626001));

            // When a single-type picker is showing instead of the summary, the counting work is
            // skipped.
            if (ShowDataListToRestore == true)
            {
                UpdateDataToBackupList();
            }
        }

        /// <summary>
        /// Raises a change notification for one property whose name is resolved at runtime.
        /// </summary>
        public void RestoreMotionAnimationComplete()
        {
            RaisePropertyChanged(StringResolver.GetString(-280626034));
        }

        /// <summary>
        /// Builds one summary row for each checked label. The row's position in
        /// ProgramUI.DataTypesCanRestore decides which backup lists are counted, so that array's
        /// order must match these index checks.
        /// </summary>
        private void UpdateDataToBackupList()
        {
            // Clearing first keeps rows from an earlier selection out of the list.
            DataToRestoreList.Clear();

            foreach (var selected in CheckedDataTypesCanRestore)
            {
                // Any label that matches no position keeps Value at 0, but it still gets a row.
                string SelectedOption = selected.ToString();
                int Value = 0;

                // Positions 0 to 3 are the single settings objects, so each of them counts as 1.
                if (SelectedOption == dataContext.ProgramUI.DataTypesCanRestore[0])
                {
                    Value = 1;
                }
                else if (SelectedOption == dataContext.ProgramUI.DataTypesCanRestore[1])
                {
                    Value = 1;
                }
                else if (SelectedOption == dataContext.ProgramUI.DataTypesCanRestore[2])
                {
                    Value = 1;
                }
                else if (SelectedOption == dataContext.ProgramUI.DataTypesCanRestore[3])
                {
                    Value = 1;
                }
                else if (SelectedOption == dataContext.ProgramUI.DataTypesCanRestore[4])
                {
                    // Labels that cover two lists show their sum. For example, 4 announcements and
                    // 2 documents give 6.
                    Value = CongregationAnnouncements.Count() + CongregationDocuments.Count();
                }
                else if (SelectedOption == dataContext.ProgramUI.DataTypesCanRestore[5])
                {
                    Value = CongregationEvents.Count();
                }
                else if (SelectedOption == dataContext.ProgramUI.DataTypesCanRestore[6])
                {
                    Value = CongregationFieldServiceReports.Count();
                }
                else if (SelectedOption == dataContext.ProgramUI.DataTypesCanRestore[7])
                {
                    Value = Families.Count();
                }
                else if (SelectedOption == dataContext.ProgramUI.DataTypesCanRestore[8])
                {
                    Value = FieldServiceGroups.Count();
                }
                else if (SelectedOption == dataContext.ProgramUI.DataTypesCanRestore[9])
                {
                    Value = OtherGroups.Count();
                }
                else if (SelectedOption == dataContext.ProgramUI.DataTypesCanRestore[10])
                {
                    Value = Circuits.Count();
                }
                else if (SelectedOption == dataContext.ProgramUI.DataTypesCanRestore[11])
                {
                    // Congregations and speakers are summed from the full backup lists. For
                    // example, 5 congregations and 30 speakers show 35.
                    Value = PublicSpeakerCongregations.Count() + PublicSpeakers.Count();
                }
                else if (SelectedOption == dataContext.ProgramUI.DataTypesCanRestore[12])
                {
                    Value = PublicSpeakerRequests.Count();
                }
                else if (SelectedOption == dataContext.ProgramUI.DataTypesCanRestore[13])
                {
                    Value = MeetingAttendanceRecords.Count();
                }
                else if (SelectedOption == dataContext.ProgramUI.DataTypesCanRestore[14])
                {
                    Value = Literature.Count() + LiteratureRequests.Count();
                }
                else if (SelectedOption == dataContext.ProgramUI.DataTypesCanRestore[15])
                {
                    // Persons are counted from PersonsList, so deleted persons in the backup are
                    // not included.
                    Value = PersonsList.Count();
                }
                else if (SelectedOption == dataContext.ProgramUI.DataTypesCanRestore[16])
                {
                    Value = EmergencyContactsSaved.Count();
                }
                else if (SelectedOption == dataContext.ProgramUI.DataTypesCanRestore[17])
                {
                    Value = PublisherReportsSaved.Count();
                }
                else if (SelectedOption == dataContext.ProgramUI.DataTypesCanRestore[18])
                {
                    Value = CLMAssignments.Count();
                }
                else if (SelectedOption == dataContext.ProgramUI.DataTypesCanRestore[19])
                {
                    Value = AssignmentsPublicTalksTalks.Count();
                }
                else if (SelectedOption == dataContext.ProgramUI.DataTypesCanRestore[20])
                {
                    Value = AssignmentsWeekendMeetings.Count();
                }
                else if (SelectedOption == dataContext.ProgramUI.DataTypesCanRestore[21])
                {
                    Value = Assignments.Count();
                }
                else if (SelectedOption == dataContext.ProgramUI.DataTypesCanRestore[22])
                {
                    Value = FieldServiceMeetings.Count();
                }
                else if (SelectedOption == dataContext.ProgramUI.DataTypesCanRestore[23])
                {
                    Value = PublicWitnessingLocations.Count() + PublicWitnessingReservations.Count();
                }
                else if (SelectedOption == dataContext.ProgramUI.DataTypesCanRestore[24])
                {
                    // The three duty counts use the same type tests as the three duty restore
                    // blocks.
                    Value = Duties.Count(a => HelperMethods.IsMaintenanceDuty(a.Type) == false && HelperMethods.IsCleaningDuty(a.Type) == false && HelperMethods.IsGardenCareDuty(a.Type) == false);
                }
                else if (SelectedOption == dataContext.ProgramUI.DataTypesCanRestore[25])
                {
                    Value = Duties.Count(a => HelperMethods.IsCleaningDuty(a.Type) == true || HelperMethods.IsGardenCareDuty(a.Type) == true);
                }
                else if (SelectedOption == dataContext.ProgramUI.DataTypesCanRestore[26])
                {
                    Value = MaintenanceTasks.Count() + MaintenanceTaskCategories.Count();
                }
                else if (SelectedOption == dataContext.ProgramUI.DataTypesCanRestore[27])
                {
                    Value = COVisitActivities.Count();
                }
                else if (SelectedOption == dataContext.ProgramUI.DataTypesCanRestore[28])
                {
                    Value = Schedules.Count();
                }
                else if (SelectedOption == dataContext.ProgramUI.DataTypesCanRestore[29])
                {
                    Value = Roles.Count();
                }
                else if (SelectedOption == dataContext.ProgramUI.DataTypesCanRestore[30])
                {
                    // Territories are counted from TerritoriesList, which leaves out territories
                    // marked Deleted.
                    Value = TerritoriesList.Count();
                }
                else if (SelectedOption == dataContext.ProgramUI.DataTypesCanRestore[31])
                {
                    Value = TerritoryAddresses.Count() + TerritoryAddressApartments.Count();
                }
                else if (SelectedOption == dataContext.ProgramUI.DataTypesCanRestore[32])
                {
                    Value = TerritoryAssignments.Count();
                }
                else if (SelectedOption == dataContext.ProgramUI.DataTypesCanRestore[33])
                {
                    Value = TerritoryCampaigns.Count();
                }
                else if (SelectedOption == dataContext.ProgramUI.DataTypesCanRestore[34])
                {
                    Value = TerritoryCategories.Count();
                }
                else if (SelectedOption == dataContext.ProgramUI.DataTypesCanRestore[35])
                {
                    Value = TerritoryAreas.Count();
                }
                else if (SelectedOption == dataContext.ProgramUI.DataTypesCanRestore[36])
                {
                    Value = TerritoryLabels.Count();
                }
                else if (SelectedOption == dataContext.ProgramUI.DataTypesCanRestore[37])
                {
                    Value = EmailTemplates.Count();
                }
                else if (SelectedOption == dataContext.ProgramUI.DataTypesCanRestore[38])
                {
                    Value = UserTasks.Count();
                }

                // The row is added even when the count is 0.
                DataToRestoreList.Add(new NamedCount() { Name = SelectedOption, Count = Value });
            }

            // Raises DataToRestoreList in addition to the collection's own change events.
            RaisePropertyChanged(nameof(DataToRestoreList));
        }

        #endregion
    }
}
