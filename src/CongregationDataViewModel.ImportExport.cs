using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.ViewModels;
using PublicSpeakerSharing;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

/// <summary>
/// The members the import/export screen reaches the data object by. Most hand on to what the
/// data object already does (saving, backups, clearing, texts).
/// </summary>
public sealed partial class CongregationDataViewModel
{
    #region Progress

    private bool logoProgressShown;

    /// <summary>Shows the program's busy logo while an import or export runs.</summary>
    public bool LogoProgressShown
    {
        get => logoProgressShown;
        set { if (logoProgressShown != value) { logoProgressShown = value; RaisePropertyChanged(nameof(LogoProgressShown)); } }
    }

    #endregion

    #region Names the screen uses for what the data object has

    /// <summary>The UI texts (the program's language file).</summary>
    public ProgramUI Language => ProgramUI;

    public LicenseState User => RegistrationProcessor;

    public Enums.ProgramStatusTypes ProgramStatus => RegistrationProcessor.ProgramStatus;

    public string ErrorMessage { get; private set; } = string.Empty;

    /// <summary>The folder that holds the program's data.</summary>
    public string AppPathRoot => ProgramConstants.MY_DATA_FOLDER;

    public string FolderPath => ProgramConstants.MY_DATA_FOLDER;

    /// <summary>Congregation reports dated before this are past the time they are kept.</summary>
    public DateTime ActivitiesImportRecordReminderCutOffDate => ProgramConstants.PUBLISHER_RECORD_KEEP_START_DATE;

    public List<MaintenanceTaskCategory> CategoriesKeepingList => MaintenanceTaskCategoriesList;

    public List<MaintenanceTask> TasksKeepingList => MaintenanceTasksList;

    public void AddNewEntry(UserAccess userAccess) => SetUserAccess(userAccess);

    public Task<bool> CurrentCongregationHasId() => Task.FromResult(HelperMethods.IsValidCongregationId(Congregation?.ID));

    #endregion

    #region Saving, backups and clearing

    public Task SaveCongregationDataAsync(bool showMessage) => SaveAsync();

    public Task SaveOpenRangeDataTablesAsync(bool showMessage) => SaveAsync();

    public void SaveCongregationFile(UserAccess userAccess)
    {
        SetUserAccess(userAccess);
        _ = SaveAsync();
    }

    /// <summary>
    /// Writes the data to the program's data folder; on failure the reason is in ErrorMessage.
    /// </summary>
    public bool ExportData(string folder, string note)
    {
        ErrorMessage = string.Empty;
        try
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.OperationContext, nameof(ExportData), note);
            return Task.Run(() => SaveAsync()).GetAwaiter().GetResult();
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
            return false;
        }
    }

    /// <summary>
    /// Writes a backup of the current data before an import. The answer starts with "Success:" when the
    /// backup was written, otherwise it holds the error.
    /// </summary>
    public async Task<string> BackupCongregationData(LocalBackupReason reason, bool preUpdateBackup)
    {
        try
        {
            await Task.Run(() => FileWriter.WriteAutomaticBackup(preUpdateBackup, true));
            return "Success: " + reason;
        }
        catch (Exception ex)
        {
            return ex.Message;
        }
    }

    public Task BackupCurrentData(bool preUpdateBackup) => Task.Run(() => FileWriter.WriteAutomaticBackup(preUpdateBackup));

    /// <summary>Keeps a backup of the current data before a backup is restored over it.</summary>
    public void DataRestoreFromBackup() => FileWriter.WriteAutomaticBackup(false);

    /// <summary>Empties every data list of the congregation.</summary>
    public void ClearDatabase()
    {
        Application.Current.Dispatcher.Invoke(() =>
        {
            ClearAllPersons(); ClearAllFamilies(); ClearAllFieldServiceGroups(); ClearAllOtherGroups(); ClearAllRoles();
            ClearAllPublisherReports(); ClearAllCongregationFieldServiceReports(); ClearAllEmergencyContacts(); ClearAllAwayPeriods();
            ClearAllCLMSchedules(); ClearAllCLMAssignments(); ClearAllWeekendMeetingSchedules(); ClearAllAssignmentsWeekend(); ClearAllAssignmentsPT();
            ClearAllSchedules(); ClearAllDuties(); ClearAllLocalNeeds(); ClearAllMeetingAttendanceRecords(); ClearAllCOVisitActivities();
            ClearAllFieldService(); ClearAllFieldServiceLocations(); ClearAllFieldServiceMeetings(); ClearAllFieldServiceTemplates(); ClearAllAssignmentsFieldService();
            ClearAllPublicSpeakers(); ClearAllPublicSpeakerCongregations(); ClearAllPublicSpeakerRequests(); ClearAllCircuits();
            ClearAllPublicWitnessing(); ClearAllPublicWitnessingLocations(); ClearAllPublicWitnessingReservations(); ClearAllPublicWitnessingTemplates();
            ClearAllTerritories(); ClearAllMaintenance(); ClearAllMaintenanceTasks(); ClearAllMaintenanceTaskCategories();
            ClearAllLiteratureItems(); ClearAllLiteratureRequests(); ClearAllCongregationAnnouncements(); ClearAllCongregationDocuments(); ClearAllCongregationEvents();
        });
    }

    public Task ClearLocalDataAsync(bool pullData) => Task.Run(ClearDatabase);

    #endregion

    #region Activity log

    /// <summary>Time since a logged activity began, as text.</summary>
    public sealed class ActivityTiming
    {
        private readonly Stopwatch stopwatch = Stopwatch.StartNew();
        public string Text => stopwatch.Elapsed.ToString();
    }

    private ActivityTiming activityTiming = new ActivityTiming();

    public Task WriteActivityTimingAsync(string activity)
    {
        activityTiming = new ActivityTiming();
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.OperationStarted, activity);
        return Task.CompletedTask;
    }

    public void LogActivityTiming(string activity, Func<ActivityTiming, object[]> details)
    {
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.OperationContext, activity, () => string.Join(" | ", details(activityTiming)));
    }

    public FeatureOperationScope BeginFeatureOperation(string feature, object details) => new FeatureOperationScope(feature, DiagnosticLogHelper.BeginOperation(feature, details));

    public CongregationDataViewModel DeckhandActivityLogger => this;

    /// <summary>Tells the screens that the congregation's data changed.</summary>
    public Task NotifyCongregationMutatedAsync(MutationKind kind, string congregationId)
    {
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Mutation, nameof(NotifyCongregationMutatedAsync), kind);
        RaisePropertyChanged(nameof(PersonsList));
        RaisePropertyChanged(nameof(Congregation));
        return Task.CompletedTask;
    }

    /// <summary>Appends a line to a log file.</summary>
    public void WriteToMonitor(string filePath, string line)
    {
        try { File.AppendAllText(filePath, line + Environment.NewLine); }
        catch (Exception ex) { Debug.WriteLine(ex.Message); }
    }

    public FolderSet ChosenFolders { get; } = new FolderSet();

    public sealed class FolderSet
    {
        public string Backup => ProgramConstants.AUTOMATIC_BACKUP_FOLDER;
    }

    #endregion

    #region Public speaker files

    public string PublicSpeakersFilepathReport { get; set; } = string.Empty;
    public string PublicSpeakersFilenameReport { get; set; } = string.Empty;
    public string PublicSpeakerCongregationFilepathReport { get; set; } = string.Empty;
    public string PublicSpeakerCongregationFilenameReport { get; set; } = string.Empty;
    public string PublisherFilepath { get; set; } = string.Empty;

    public bool PublicSpeakersHaveEmails() => PublicSpeakersList.Any(a => !string.IsNullOrWhiteSpace(a.Email));

    private static string DefaultFolder(string folder) => string.IsNullOrWhiteSpace(folder) ? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) : folder;

    public string PublicSpeakersFolderpathReport(bool withoutEmails, string folder, string name) => Path.Combine(DefaultFolder(folder), string.IsNullOrWhiteSpace(name) ? ProgramUI.PublicSpeakers : name);

    public string PublicSpeakerCongregationFolderpathReport(string folder, string name) => Path.Combine(DefaultFolder(folder), string.IsNullOrWhiteSpace(name) ? ProgramUI.NeighborCongregations : name);

    public string PublicSpeakerCongregationsFileDestination(string folder, string name, string suffix) => Path.Combine(DefaultFolder(folder), (string.IsNullOrWhiteSpace(name) ? suffix : name) + ".csv");

    public string PublicSpeakerFileDestination(string folder, string name, string congregationName) => Path.Combine(DefaultFolder(folder), (string.IsNullOrWhiteSpace(name) ? congregationName : name) + ".csv");

    /// <summary>Runs an export to the chosen file; an answer other than empty is shown as the error.</summary>
    private async Task<bool> RunExport(Func<string, string> export, string filePath, string title)
    {
        string result;
        try { result = await Task.Run(() => export(filePath)); }
        catch (Exception ex) { result = ex.Message; }
        if (string.IsNullOrEmpty(result)) return true;
        Application.Current.Dispatcher.Invoke(() => new TwoLineMessageWindow(title + " " + ProgramUI.Error, result) { Owner = Application.Current.MainWindow }.ShowDialog());
        return false;
    }

    private static string AskFile(string filePath, string extension)
    {
        Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog { InitialDirectory = Path.GetDirectoryName(filePath), FileName = Path.GetFileNameWithoutExtension(filePath), DefaultExt = extension, Filter = $"*{extension}|*{extension}" };
        return dialog.ShowDialog() == true ? dialog.FileName : null;
    }

    public Task<bool> PDFFileExists(Func<string, PublicSpeakerCongregation, string> export, string filePath, string title, int reportNumber, PublicSpeakerCongregation congregation)
    {
        string file = AskFile(filePath, ".pdf");
        return file == null ? Task.FromResult(false) : RunExport(a => export(a, congregation), file, title);
    }

    public Task<bool> HasOverwrittenFile(Func<string, string> export, string filePath, string extension, string title, int reportNumber)
    {
        string file = AskFile(filePath, extension);
        return file == null ? Task.FromResult(false) : RunExport(export, file, title);
    }

    public Task<bool> HasOverwrittenFile(Func<string, List<Person>, PublicSpeakerCongregation, string> export, string filePath, string extension, string title, int reportNumber, PublicSpeakerCongregation congregation)
    {
        // The speakers of the chosen congregation, or all when the "all" entry (ID -1) is chosen.
        List<Person> speakers = PublicSpeakersList.Where(a => congregation == null || congregation.ID == "-1" || a.CongregationID == congregation.ID).ToList();
        return HasOverwrittenFile(a => export(a, speakers, congregation), filePath, extension, title, reportNumber);
    }

    #endregion

    #region Other names the screen uses

    /// <summary>The congregation's settings the territory imports compare and read.</summary>
    public Congregation CongregationInformation => Congregation;

    public UserSettingsView UserSettings => new UserSettingsView(this);

    public sealed class UserSettingsView
    {
        private readonly CongregationDataViewModel data;
        public UserSettingsView(CongregationDataViewModel data) { this.data = data; }
        public Congregation CongregationSettings => data.Congregation;
    }

    /// <summary>The program's own data file type, offered by the congregation import.</summary>
    public ProgramDataInfo ProgramData { get; } = new ProgramDataInfo();

    public sealed class ProgramDataInfo
    {
        public string ProgramFileType => ProgramConstants.APPLICATION_NAME;
        public string ProgramExtension => ProgramConstants.MY_DATA_FILE_EXTENSION.TrimStart('.');
    }

    /// <summary>Refreshes the licence before an import replaces the congregation's data.</summary>
    public Task LoadTokenAsync(bool forceRefresh) => RegistrationProcessor.RefreshLicenseAsync(forceRefresh);

    /// <summary>Loads the territory labels kept in the data folder, when none are loaded yet, so the imports can match them.</summary>
    public void AddPreloadedTags()
    {
        if (TerritoryLabels.Count == 0) LoadTerritoryLabels(false);
    }

    // The program keeps no students, notes, resources or archived reports: the import logs count none.
    public IReadOnlyCollection<object> ArchivedPublisherReportsList => Array.Empty<object>();
    public IReadOnlyCollection<object> StudiesList => Array.Empty<object>();
    public IReadOnlyCollection<object> NoteList => Array.Empty<object>();
    public IReadOnlyCollection<object> ResourcesList => Array.Empty<object>();

    /// <summary>Writes a changed data set to the data folder (the program saves all its data together).</summary>
    public CongregationDataViewModel LocalPersistenceSvc => this;

    public Task UpdateRepository(CommonDataSetTypes dataSet) => SaveAsync();

    public AdministrationViewModel AdministrationViewModel => new AdministrationViewModel(this);

    public void UpdateTerritoryTimestamps()
    {
        DataTimestamps.TerritoriesTimestamp = HelperMethods.GetTimestampUtcNow;

        foreach (var item in territories.ToList())
            item.Timestamp = DataTimestamps.TerritoriesTimestamp;
    }

    /// <summary>Asks where to save an export; empty when the user cancels. With no extension the path comes without one.</summary>
    public string GetFilePathToExportTo(string fileName, string extension)
    {
        Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog { FileName = fileName, DefaultExt = extension, AddExtension = extension.Length > 0, Filter = extension.Length > 0 ? $"*.{extension}|*.{extension}" : string.Empty };
        return dialog.ShowDialog() == true ? dialog.FileName : string.Empty;
    }

    public string GetPersonDetail(int personId, PersonDetailTypes detail)
    {
        Person person = PersonsList.FirstOrDefault(a => a.ID == personId);
        return person != null && detail == PersonDetailTypes.Email ? person.Email : string.Empty;
    }

    /// <summary>The e-mail addresses of a field service group's persons, joined by "; ".</summary>
    public string GetNWDMGroupEmailsString(int groupId, bool skipEmpty)
    {
        return string.Join("; ", PersonsListHere.Where(a => a.FieldServiceGroupID == groupId && (!skipEmpty || !string.IsNullOrWhiteSpace(a.Email))).Select(a => a.Email));
    }

    /// <summary>
    /// Writes the assignments of the given territories as a package (a zip holding the territories
    /// and their assignments as JSON). The answer is empty on success, else the error.
    /// </summary>
    public string ExportTerritoryAssignmentsAsJWPUB(string filePath, IList<Territory> territories)
    {
        try
        {
            List<TerritoryAssignment> assignments = TerritoryAssignmentsList.Where(a => territories.Any(t => t.ID == a.TerritoryID)).ToList();
            using Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile();
            zip.AddEntry(ProgramConstants.TERRITORIES_FILENAME, Newtonsoft.Json.JsonConvert.SerializeObject(territories));
            zip.AddEntry(ProgramConstants.TERRITORY_ASSIGNMENTS_FILENAME, Newtonsoft.Json.JsonConvert.SerializeObject(assignments));
            zip.Save(filePath);
            return string.Empty;
        }
        catch (Exception ex)
        {
            return ex.Message;
        }
    }

    /// <summary>The readers of the public speaker and public talk CSV files.</summary>
    public CsvDataProcessor DataProcessor => new CsvDataProcessor(this);

    public sealed class CsvDataProcessor
    {
        private readonly CongregationDataViewModel data;
        public CsvDataProcessor(CongregationDataViewModel data) { this.data = data; }

        /// <summary>The rows of a delimited file (number of the row, its fields); blank rows are skipped.</summary>
        public List<KeyValuePair<int, List<string>>> ReadCSVFile(StreamReader reader, string delimiter, bool hasHeader)
        {
            List<KeyValuePair<int, List<string>>> rows = new List<KeyValuePair<int, List<string>>>();
            CsvHelper.Configuration.CsvConfiguration config = new CsvHelper.Configuration.CsvConfiguration(System.Globalization.CultureInfo.InvariantCulture) { Delimiter = delimiter, HasHeaderRecord = hasHeader, BadDataFound = null, IgnoreBlankLines = true };
            using CsvHelper.CsvParser parser = new CsvHelper.CsvParser(reader, config);
            bool header = hasHeader;
            while (parser.Read())
            {
                if (header) { header = false; continue; }
                rows.Add(new KeyValuePair<int, List<string>>(parser.Row, parser.Record.ToList()));
            }
            return rows;
        }

        /// <summary>The dates in the first column of a file of weekends (rows whose first field is no date are skipped).</summary>
        public List<DateTime> ReadCSVFileTA1KSCouncilWeekends(string fileName)
        {
            using StreamReader reader = new StreamReader(fileName);
            return ReadCSVFile(reader, ",", false).Select(a => DateTime.TryParse(a.Value.FirstOrDefault(), data.CongregationLanguageCultureInfo, System.Globalization.DateTimeStyles.None, out DateTime date) ? date : (DateTime?)null).Where(a => a.HasValue).Select(a => a.Value).ToList();
        }

        /// <summary>The public talk schedule of a Ta1ks CSV file, read by the program's Ta1ks importer.</summary>
        public List<PublicTalkScheduleCSVRecord> ReadPublicTalkScheduleCSVFileTA1KSCouncilWeekends(string fileName)
        {
            return DataImporterTSWin.ImportPublicTalksFromTa1ks(data, fileName).Item2.Select(a => new PublicTalkScheduleCSVRecord { Date = a.Date }).ToList();
        }
    }

    #endregion
}

/// <summary>The administration log: what users did, written to the program's diagnostic log.</summary>
public sealed class AdministrationViewModel
{
    private readonly CongregationDataViewModel data;

    public AdministrationViewModel(CongregationDataViewModel data) { this.data = data; }

    public string Administration_Log_TerritoryText => data.ProgramUI.Territories;

    public void CreateAdministrationLog(string logType, string message)
    {
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.OperationCompleted, logType, message);
    }

    public static string LogMessage_UserExportedData(CongregationDataViewModel data, LicenseState user, string what)
    {
        return $"{user.LicensedTo} ({data.Congregation?.Name}): {what}";
    }
}

/// <summary>A logged feature operation: Complete writes what it finished with, Dispose ends the operation.</summary>
public sealed class FeatureOperationScope : IDisposable
{
    private readonly string feature;
    private readonly IDisposable operation;

    public FeatureOperationScope(string feature, IDisposable operation) { this.feature = feature; this.operation = operation; }

    public void Complete(object details) => DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.OperationCompleted, feature, details);

    public void Dispose() => operation?.Dispose();
}

public sealed partial class CongregationDataViewModel
{
    #region Weekend scheduling history export

    /// <summary>
    /// Whether the local speaker of a public talk has confirmed it, as kept on that weekend's
    /// meeting (the Saturday of the talk's week, in the talk's language group).
    /// </summary>
    public string GetSpeakerTalkStatus(Assignment talk)
        => WeekendScheduleOfAssignment(talk)?.SpeakerConfirmed == true ? ProgramUI.Confirmed : ProgramUI.Unconfirmed;

    /// <summary>
    /// The hospitality status of a visiting speaker's talk weekend (unconfirmed, confirmed or not
    /// available); a weekend with no meeting record counts as unconfirmed.
    /// </summary>
    public string SpeakerGetHospitalityStatus(Assignment talk)
        => ProgramUI.HospitalityStatusTypes.ElementAtOrDefault(WeekendScheduleOfAssignment(talk)?.HospitalityStatus ?? 0) ?? string.Empty;

    private WeekendMeetingSchedule WeekendScheduleOfAssignment(Assignment a)
        => WeekendMeetingSchedules.FirstOrDefault(x => x.LanguageGroupID == a.LanguageGroupID && x.Date.Date == HelperMethods.GetSaturdayOfWeek(a.Date));

    #endregion
}
