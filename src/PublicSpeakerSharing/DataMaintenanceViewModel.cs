/*
 * Scans the congregation data held by the shared CongregationDataViewModel for inconsistencies,
 * reports each one as text and, on request, repairs them. Both commands run one pass through
 * DetectDataProblemsMethodPrivate, which calls a checker for each data type the user may edit.
 * Each checker walks its list, appends a line for every problem and, only when fix is true,
 * deletes, expires or detaches the record through MainWindow. The blocks are joined under
 * localized headings into DataProblemsLog, which is then split into two halves for display. A fix
 * run is wrapped in BeginSourceChange/EndSourceChange, and the Firestore check batches its
 * document writes and flags local territories for re-sending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Google.Cloud.Firestore;
using MicroMvvm;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using static NWS_Desktop.Helpers.HelperMethods;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// View model behind the data maintenance screen. It holds no data of its own beyond the log
    /// strings; every list it checks and every delete it performs goes through the MainWindow
    /// reference.
    /// </summary>
    internal sealed class DataMaintenanceViewModel : ObservableObject
    {
        /// <summary>
        /// Shared congregation view model that owns all data lists, access rules, localized UI text
        /// and the delete, mark and sync methods called here.
        /// </summary>
        private readonly CongregationDataViewModel MainWindow;

        /// <summary>
        /// True after a detection run that produced text; a fix run sets it back to false.
        /// </summary>
        private bool _hasProblemData;
        /// <summary>
        /// Full problem log built by a run. The two fields after it hold the same text split into a
        /// first and second half, so the log can be shown side by side.
        /// </summary>
        private string _dataProblemsLog = string.Empty;
        private string _dataProblemsLog1 = string.Empty;
        private string _dataProblemsLog2 = string.Empty;

        /// <summary>
        /// The caller supplies the shared view model; this class only reads and changes data
        /// through it.
        /// </summary>
        public DataMaintenanceViewModel(CongregationDataViewModel mainWindow)
        {
            MainWindow = mainWindow;
        }

        /// <summary>
        /// Raises PropertyChanged only when the value actually changes, so repeated assignments of
        /// the same value don't refresh bindings.
        /// </summary>
        public bool HasProblemData
        {
            get => _hasProblemData;
            set
            {
                if (_hasProblemData != value)
                {
                    _hasProblemData = value;
                    RaisePropertyChanged(nameof(HasProblemData));
                }
            }
        }

        /// <summary>
        /// The fix command's CanExecute reads this property, so a non-blank value here is what
        /// enables fixing.
        /// </summary>
        public string DataProblemsLog
        {
            get => _dataProblemsLog;
            set
            {
                if (_dataProblemsLog != value)
                {
                    _dataProblemsLog = value;
                    RaisePropertyChanged(nameof(DataProblemsLog));
                }
            }
        }

        /// <summary>
        /// First half of the log, or the localized "None" text after a detection run that found
        /// nothing.
        /// </summary>
        public string DataProblemsLog1
        {
            get => _dataProblemsLog1;
            set
            {
                if (_dataProblemsLog1 != value)
                {
                    _dataProblemsLog1 = value;
                    RaisePropertyChanged(nameof(DataProblemsLog1));
                }
            }
        }

        /// <summary>
        /// Second half of the log, filled by DataProblemsLogBreakInHalf.
        /// </summary>
        public string DataProblemsLog2
        {
            get => _dataProblemsLog2;
            set
            {
                if (_dataProblemsLog2 != value)
                {
                    _dataProblemsLog2 = value;
                    RaisePropertyChanged(nameof(DataProblemsLog2));
                }
            }
        }

        /// <summary>
        /// A new RelayCommand is created on every read of this property. It can run whenever the
        /// program status is anything other than Expired.
        /// </summary>
        public ICommand DetectDataProblems => new RelayCommand(DetectDataProblemsMethod, () => MainWindow.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired);

        /// <summary>
        /// async void, because it is a command handler; the await lets the Firestore check finish
        /// before HasProblemData is derived from the log.
        /// </summary>
        private async void DetectDataProblemsMethod()
        {
            // fix: false only collects problem text; nothing is deleted or changed.
            await DetectDataProblemsMethodPrivate(fix: false);
            // Any non-whitespace log text, including a single section heading, counts as problem
            // data.
            HasProblemData = !string.IsNullOrWhiteSpace(DataProblemsLog);

            if (!HasProblemData)
            {
                // Shows the localized "None" text in the first display half so an empty result is
                // visible rather than blank.
                DataProblemsLog1 = MainWindow.ProgramUI.None;
            }
        }

        /// <summary>
        /// Enabled only when the status is not Expired and a previous run left non-blank text in
        /// the log, so detection has to run before fixing is possible.
        /// </summary>
        public ICommand FixProblemData => new RelayCommand(FixProblemDataMethod, () => MainWindow.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && !string.IsNullOrWhiteSpace(DataProblemsLog));

        /// <summary>
        /// Reruns every check with fix: true, so the repair acts on the data as it is now, not on
        /// the earlier detection results.
        /// </summary>
        private async void FixProblemDataMethod()
        {
            await DetectDataProblemsMethodPrivate(fix: true);
            // Cleared unconditionally after the fix run, whether or not each problem could
            // actually be repaired.
            HasProblemData = false;
        }

        /// <summary>
        /// Splits the log into two roughly equal halves by line count, with the extra line going to
        /// the first half.
        /// </summary>
        private void DataProblemsLogBreakInHalf()
        {
            // Normalizes CRLF to LF first so that splitting on a single '\n' also works for text
            // built with Environment.NewLine; a null log becomes one empty line.
            var array = (DataProblemsLog ?? "").Replace("\r\n", "\n").Split('\n');
            var half = (array.Length + 1) / 2;

            DataProblemsLog1 = string.Join(Environment.NewLine, array.Take(half));
            DataProblemsLog2 = string.Join(Environment.NewLine, array.Skip(half));
        }

        /// <summary>
        /// Runs each checker in a fixed order and appends its output under a heading. The same path
        /// serves detection and repair; only the fix flag differs.
        /// </summary>
        private async Task DetectDataProblemsMethodPrivate(bool fix)
        {
            // Clears all three logs first so text from an earlier run never mixes into this one.
            DataProblemsLog = string.Empty;
            DataProblemsLog1 = string.Empty;
            DataProblemsLog2 = string.Empty;

            if (fix)
            {
                // Opened before the try so that the finally block always has a matching
                // EndSourceChange to close it.
                MainWindow.BeginSourceChange(SharingDataChangeSource.ManualDataMaintenance);
            }

            try
            {
                if (fix)
                {
                    // In fix mode the log starts with the localized fix title and a "---"
                    // separator line; detection output has no header.
                    DataProblemsLog = string.Concat(DataProblemsLog, MainWindow.ProgramUI.FixProblemData, Environment.NewLine);
                    DataProblemsLog = string.Concat(DataProblemsLog, $"---{Environment.NewLine}");
                }

                // MeetingAttendanceRecord
                if (AccessRules.CanEditDataType(MainWindow, DataTypes.MeetingAttendanceRecord))
                {
                    // Checked first so expired attendance records are out of the way before the
                    // family and person checks run.
                    var dataAttendance = FixLanguageGroupProblem_MeetingAttendanceRecord(fix);

                    if (!string.IsNullOrWhiteSpace(dataAttendance))
                    {
                        // Each section is written as heading, colon, newline, the checker's lines,
                        // then one blank line; a checker that returns only whitespace adds no
                        // heading.
                        DataProblemsLog = $"{DataProblemsLog}{MainWindow.ProgramUI.MeetingAttendanceRecords}:{Environment.NewLine}{dataAttendance}{Environment.NewLine}";
                    }
                }

                // Family
                if (AccessRules.CanEditDataType(MainWindow, DataTypes.Family))
                {
                    // Family checks run before person checks, so families removed here are already
                    // gone when persons are examined.
                    var dataFamily = FixFamilyPersonProblems_Family(fix);

                    if (!string.IsNullOrWhiteSpace(dataFamily))
                    {
                        DataProblemsLog = $"{DataProblemsLog}{MainWindow.ProgramUI.Families}:{Environment.NewLine}{dataFamily}{Environment.NewLine}";
                    }
                }

                // Person
                if (AccessRules.CanEditDataType(MainWindow, DataTypes.Person))
                {
                    var dataPerson = FixFamilyPersonProblems_Person(fix);

                    if (!string.IsNullOrWhiteSpace(dataPerson))
                    {
                        DataProblemsLog = $"{DataProblemsLog}{MainWindow.ProgramUI.Persons}:{Environment.NewLine}{dataPerson}{Environment.NewLine}";
                    }
                }

                // Publisher reports are gated by the user's publisher-records view access being
                // Edit, not by CanEditDataType like the other sections.
                if (MainWindow.UserAccess.PersonPublisherRecordsAccess == ViewAccessTypes.Edit)
                {
                    var dataPublisherReport = FixProblem_PublisherReport(fix);

                    if (!string.IsNullOrWhiteSpace(dataPublisherReport))
                    {
                        DataProblemsLog = $"{DataProblemsLog}{MainWindow.ProgramUI.PublisherReports}:{Environment.NewLine}{dataPublisherReport}{Environment.NewLine}";
                    }
                }

                // CongregationFieldServiceReport
                if (AccessRules.CanEditDataType(MainWindow, DataTypes.CongregationFieldServiceReport))
                {
                    // Congregation service reports are checked against each other only, not
                    // against persons.
                    var dataCongregationFieldServiceReport = FixProblem_CongregationFieldServiceReport(fix);

                    if (!string.IsNullOrWhiteSpace(dataCongregationFieldServiceReport))
                    {
                        DataProblemsLog = $"{DataProblemsLog}{MainWindow.ProgramUI.CongregationFieldServiceReports}:{Environment.NewLine}{dataCongregationFieldServiceReport}{Environment.NewLine}";
                    }
                }

                // Both CLM checks share one access rule and both write their section under the
                // same CLMSchedule heading.
                if (AccessRules.CanEditDataType(MainWindow, DataTypes.CLMAssignment))
                {
                    // CLMLanguages
                    var dateCLMLanguages = FixProblem_CLMLanguages(fix);

                    if (!string.IsNullOrWhiteSpace(dateCLMLanguages))
                    {
                        DataProblemsLog =  $"{DataProblemsLog}{MainWindow.ProgramUI.CLMSchedule}:{Environment.NewLine}{dateCLMLanguages}{Environment.NewLine}";
                    }

                    // CLMAssignments
                    var dateCLMAssignments = FixProblem_CLMAssignments(fix);

                    if (!string.IsNullOrWhiteSpace(dateCLMAssignments))
                    {
                        DataProblemsLog =  $"{DataProblemsLog}{MainWindow.ProgramUI.CLMSchedule}:{Environment.NewLine}{dateCLMAssignments}{Environment.NewLine}";
                    }
                }

                // Weekend schedule and weekend assignment checks share the AssignmentWeekend
                // access rule.
                if (AccessRules.CanEditDataType(MainWindow, DataTypes.AssignmentWeekend))
                {
                    // WeekendMeetingSchedule
                    var dataWeekendMeetingSchedule = FixLanguageGroupProblem_WeekendMeetingSchedule(fix);

                    if (!string.IsNullOrWhiteSpace(dataWeekendMeetingSchedule))
                    {
                        DataProblemsLog = $"{DataProblemsLog}{MainWindow.ProgramUI.WeekendMeetingSchedule}:{Environment.NewLine}{dataWeekendMeetingSchedule}{Environment.NewLine}";
                    }

                    // Assignments
                    var dataAssignment = FixProblem_Assignments(fix);

                    if (!string.IsNullOrWhiteSpace(dataAssignment))
                    {
                        DataProblemsLog = $"{DataProblemsLog}{MainWindow.ProgramUI.AssignmentsWeekend}:{Environment.NewLine}{dataAssignment}{Environment.NewLine}";
                    }
                }

                // One checker covers invalid types, weekday rules, duplicates and missing
                // assignees for duties.
                if (AccessRules.CanEditDataType(MainWindow, DataTypes.Duty))
                {
                    // Duties
                    var dataToDo = FixProblem_Duties(fix);

                    if (!string.IsNullOrWhiteSpace(dataToDo))
                    {
                        DataProblemsLog = $"{DataProblemsLog}{MainWindow.ProgramUI.Duties}:{Environment.NewLine}{dataToDo}{Environment.NewLine}";
                    }
                }

                // PublicWitnessingReservations
                if (AccessRules.CanEditDataType(MainWindow, DataTypes.FieldServiceMeeting))
                {
                    // Public witnessing reservations are checked under the FieldServiceMeeting
                    // access rule.
                    var dataFieldMeeting = FixProblem_FieldServiceMeetings(fix);

                    if (!string.IsNullOrWhiteSpace(dataFieldMeeting))
                    {
                        DataProblemsLog = $"{DataProblemsLog}{MainWindow.ProgramUI.FieldServiceMeetings}:{Environment.NewLine}{dataFieldMeeting}{Environment.NewLine}";
                    }
                }

                if (AccessRules.CanEditDataType(MainWindow, DataTypes.COVisitActivity))
                {
                    // Visit Activities
                    var dataVisitActivity = FixProblem_VisitActivities(fix);

                    if (!string.IsNullOrWhiteSpace(dataVisitActivity))
                    {
                        DataProblemsLog = $"{DataProblemsLog}{MainWindow.ProgramUI.COVisitActivities}:{Environment.NewLine}{dataVisitActivity}{Environment.NewLine}";
                    }
                }

                // The four related territory checks only compare against TerritoriesList, so they
                // report orphans regardless of the order they run in.
                if (AccessRules.CanEditDataType(MainWindow, DataTypes.Territory))
                {
                    // Territories
                    var dataTerritory = FixProblem_Territories(fix);

                    if (!string.IsNullOrWhiteSpace(dataTerritory))
                    {
                        DataProblemsLog = $"{DataProblemsLog}{MainWindow.ProgramUI.Territories}:{Environment.NewLine}{dataTerritory}{Environment.NewLine}";
                    }

                    // TerritoryAddresses
                    var dataTerritoryAddresses = FixProblem_TerritoryAddresses(fix);

                    if (!string.IsNullOrWhiteSpace(dataTerritoryAddresses))
                    {
                        DataProblemsLog = $"{DataProblemsLog}{MainWindow.ProgramUI.TerritoryAddresses}:{Environment.NewLine}{dataTerritoryAddresses}{Environment.NewLine}";
                    }

                    // TerritoryAddressApartments
                    var dataTerritoryAddressApartments = FixProblem_TerritoryAddressApartments(fix);

                    if (!string.IsNullOrWhiteSpace(dataTerritoryAddressApartments))
                    {
                        DataProblemsLog = $"{DataProblemsLog}{MainWindow.ProgramUI.TerritoryApartments}:{Environment.NewLine}{dataTerritoryAddressApartments}{Environment.NewLine}";
                    }

                    // TerritoryAssignments
                    var dataTerritoryAssignments = FixProblem_TerritoryAssignments(fix);

                    if (!string.IsNullOrWhiteSpace(dataTerritoryAssignments))
                    {
                        DataProblemsLog = $"{DataProblemsLog}{MainWindow.ProgramUI.TerritoryAssignments}:{Environment.NewLine}{dataTerritoryAssignments}{Environment.NewLine}";
                    }

                    // Territory Labels
                    var dataTerritoryLabels = FixProblem_TerritoryLabels(fix);

                    if (!string.IsNullOrWhiteSpace(dataTerritoryLabels))
                    {
                        DataProblemsLog = $"{DataProblemsLog}{MainWindow.ProgramUI.TerritoryLabels}:{Environment.NewLine}{dataTerritoryLabels}{Environment.NewLine}";
                    }
                }

                // The only awaited step: it reads Firestore, so it runs only when the app feature
                // is enabled, the connector reports Connected and the user may edit territories.
                if (MainWindow.CongregationApp.AppEnabled && MainWindow.AppConnector.AppStatus == AppStatus.Connected && AccessRules.CanEditDataType(MainWindow, DataTypes.Territory))
                {
                    // Runs after the local territory checks, so in fix mode it compares the app
                    // against local data that has already been cleaned.
                    var dataTerritoryApp = await FixProblem_TerritoriesOnApp(fix);
                    if (!string.IsNullOrWhiteSpace(dataTerritoryApp))
                    {
                        DataProblemsLog = $"{DataProblemsLog}{MainWindow.ProgramUI.Territories} ({MainWindow.ProgramUI.NWPublisherApp}):{Environment.NewLine}{dataTerritoryApp}{Environment.NewLine}";
                    }
                }

                if (fix)
                {
                    // Closing separator and localized "Completed" text, mirroring the header
                    // written at the start of a fix run.
                    DataProblemsLog = string.Concat(DataProblemsLog, $"---{Environment.NewLine}");
                    DataProblemsLog = string.Concat(DataProblemsLog, MainWindow.ProgramUI.Completed);
                }
            }
            finally
            {
                if (fix)
                {
                    // Always runs in fix mode, even if a checker throws, so the source change
                    // opened above is never left open.
                    MainWindow.EndSourceChange(SharingDataChangeSource.ManualDataMaintenance);
                }
            }

            // Reached only when no exception escapes the try; after a failure the display halves
            // stay empty as cleared at the start.
            DataProblemsLogBreakInHalf();
        }

        #region MeetingAttendance

        /// <summary>
        /// Flags attendance records whose language group no longer exists, but only those for which
        /// IsValidPastDate rejects the expiry date and whose expiry date is not today. Fixing
        /// expires the record by setting ExpiryDate to now instead of deleting it.
        /// </summary>
        private string FixLanguageGroupProblem_MeetingAttendanceRecord(bool fix)
        {
            var text = string.Empty;

            foreach (var item in MainWindow.MeetingAttendanceRecords)
            {
                if (!AccessRules.IsValidPastDate(item.ExpiryDate))
                {
                    // The today test means a record expired earlier in the same day, for example
                    // by a previous fix run, is not reported again.
                    if (item.ExpiryDate?.Date != DateTime.Today && !MainWindow.LanguageGroupsAll.Any(ex => ex.ID == item.LanguageGroupID))
                    {
                        text += $"'AttendanceGroupID': {item.LanguageGroupID}{Environment.NewLine}";
                        if (fix)
                        {
                            item.ExpiryDate = DateTime.Now;
                        }
                    }
                }
            }

            return text;
        }
        #endregion MeetingAttendance

        #region Family

        /// <summary>
        /// Three passes over families and persons: duplicate family IDs, families no person belongs
        /// to, and persons whose FamilyID points to no family. Each pass reads the lists again, so
        /// it sees the effect of deletions made by the pass before it.
        /// </summary>
        private string FixFamilyPersonProblems_Family(bool fix)
        {
            var text = string.Empty;

            // Only positive IDs take part. Families are grouped by ID, and any group with more
            // than one entry is a duplicate; for example three families with ID 7 give one group.
            var groups = MainWindow.FamiliesList.Where(x => x.ID > 0).GroupBy(x => x.ID).Where(x => x.Count() > 1).ToList();
            foreach (var family in groups)
            {
                // Skip(1) keeps the first family of the group in list order and reports the
                // others.
                foreach (var f in family.Skip(1).ToList())
                {
                    text = $"{text}'Family ID': {f.ID}{Environment.NewLine}'Family Name': {f.Name}{Environment.NewLine}";

                    if (fix)
                    {
                        MainWindow.DeleteFamily(f.ID);
                    }
                }
            }

            // ToList takes a snapshot so that DeleteFamily can change FamiliesList while the loop
            // is running.
            foreach (var f in MainWindow.FamiliesList.Where(x => x.ID > 0).ToList())
            {
                // A family counts as empty when no entry in PersonsList has its ID as FamilyID.
                if (!MainWindow.PersonsList.Any(id => id.FamilyID == f.ID))
                {
                    text += $"'Empty Family Name': {f.Name}{Environment.NewLine}";
                    if (fix)
                    {
                        MainWindow.DeleteFamily(f.ID);
                    }
                }
            }

            // Persons with FamilyID 0 or less are not in a family and are skipped.
            foreach (var person in MainWindow.PersonsList.Where(x => x.FamilyID > 0).ToList())
            {
                if (!MainWindow.FamiliesList.Any(id => id.ID == person.FamilyID))
                {
                    text += $"'{person.DisplayName}' FamilyID '{person.FamilyID}{Environment.NewLine}";
                    if (fix)
                    {
                        // Detaches the person rather than deleting anything: FamilyID 0 means no
                        // family.
                        person.FamilyID = 0;
                    }
                }
            }

            return text;
        }
        #endregion Family

        #region PersonProblems
        /// <summary>
        /// Finds groups of person records that refer to the same person through ID or
        /// LegacyPersonID, keeps one record per group and deletes the others. Deletions are stamped
        /// with a fresh timestamp, and the view model is then marked changed and, when sharing is
        /// on, a sync is scheduled.
        /// </summary>
        private string FixFamilyPersonProblems_Person(bool fix)
        {
            var text = string.Empty;
            var shouldUpdateFromParity = false;

            // Sorting by FullNameReverse decides which person seeds each group; a person already
            // seen in an earlier group is skipped, so the same group isn't reported twice.
            var list = MainWindow.PersonsList.OrderBy(x => x.FullNameReverse).ToList();

            var alreadyChecked = new HashSet<Person>();
            foreach (var person in list)
            {
                if (alreadyChecked.Contains(person))
                {
                    //  There is already a rule for this problem
                    continue;
                }

                // Direct matches with the seed person only. Example: seed A has ID 10 and
                // LegacyPersonID 0; B has ID 20 and LegacyPersonID 10. B matches through the third
                // clause, and A itself matches through the first, giving a group of two.
                var duplicatedList = MainWindow.PersonsList.Where(p =>
                    p.ID == person.ID ||
                    (person.LegacyPersonID > 0 && p.ID == person.LegacyPersonID) ||
                    (p.LegacyPersonID > 0 && p.LegacyPersonID == person.ID) ||
                    (person.LegacyPersonID > 0 && p.LegacyPersonID == person.LegacyPersonID)
                ).ToList();

                // Every member is marked as checked even when there is no duplicate, so the loop
                // never seeds a second group with the same records.
                foreach (var p in duplicatedList)
                {
                    alreadyChecked.Add(p);
                }

                // A group of one holds only the seed itself.
                if (duplicatedList.Count <= 1)
                {
                    continue;
                }

                // Sorting descending on a bool puts true first, so records with both a positive ID
                // and a positive LegacyPersonID win; ties go to the newest Timestamp.
                var chosen = duplicatedList.OrderByDescending(p => p.ID > 0 && p.LegacyPersonID > 0).ThenByDescending(p => p.Timestamp).First();

                // Exclusion is by ID, so any other record that shares the chosen record's ID is
                // neither reported nor deleted.
                var duplicateList = duplicatedList.Where(p => p.ID != chosen.ID).ToList();

                foreach (var duplicate in duplicateList)
                {
                    text = $"{text}'Chosen ID': {chosen.ID} / {chosen.LegacyPersonID}{Environment.NewLine}'Duplicate': {chosen.FullNameReverse}{Environment.NewLine}";

                    if (fix)
                    {
                        // The same timestamp is stored as the persons timestamp and passed to
                        // Delete, so the deletion and the collection timestamp agree.
                        long ts = GetTimestampUtcNow;
                        MainWindow.DataTimestamps.PersonsTimestamp = ts;

                        duplicate.Delete(ts);

                        shouldUpdateFromParity = true;
                    }
                }
            }

            // Marked and synced once after all groups instead of once per deletion; nothing
            // happens in detection mode or when nothing was deleted.
            if (fix && shouldUpdateFromParity)
            {
                MainWindow.MarkChanged();

                if (MainWindow.Congregation.CongregationSharingEnabled)
                {
                    MainWindow.ScheduleSync();
                }
            }

            return text;
        }
        #endregion PersonProblems

        #region PublisherReports

        /// <summary>
        /// Two checks on publisher reports: reports for persons that don't exist, and several
        /// reports that map to the same report key for one person. Each fix decision is written to
        /// the diagnostic log, and sharing is triggered once at the end if a duplicate was removed.
        /// </summary>
        private string FixProblem_PublisherReport(bool fix)
        {
            // The using block scopes every diagnostic entry written below to one
            // MaintenanceDetectDataProblems operation and closes it when the method returns.
            using (DiagnosticLogHelper.BeginOperation("MaintenanceDetectDataProblems", null, null, false, false))
            {
                var text = string.Empty;

                var anyFixed = false;

                // Publisher with no record

                foreach (var prReport in MainWindow.PublisherReportsList.ToList().Where(r => AccessRules.CanAccessPublisherReport(MainWindow, r)))
                {
                    // MatchesPersonIDOrID lets a report filed under either the current ID or the
                    // legacy ID count as having a person.
                    if (MainWindow.PersonsList.Any(p => p.MatchesPersonIDOrID(prReport.PersonID)))
                    {
                        //  This is not a problem.
                        continue;
                    }

                    text += $"'NonexistentPersonID': {prReport.PersonID}{Environment.NewLine}'Date': {prReport.Date.ToString(MainWindow.Settings.ShortDateFormat)}{Environment.NewLine}";

                    if (fix)
                    {
                        // Reports without a person are deleted by ID; the decision record includes
                        // the reason NonexistentPerson.
                        MainWindow.DeletePublisherReport(prReport.ID);
                        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.MaintenanceDecision, "MaintenanceDetectDataProblems", () => new { PublisherReportDelete = prReport.ID, prReport.PersonID, prReport.Date, prReport.Deleted, Reason = "NonexistentPerson" }, true);
                    }
                }

                // PersonsDictionaryByIDOrLegacyID

                var personsDictionaryByIDOrLegacyID = new Dictionary<int, Person>();

                // Maps both the ID and the LegacyPersonID of each person to that person. Keys of 0
                // or less are left out, and when two persons share a key the first one in
                // PersonsList keeps it.
                foreach (var person in MainWindow.PersonsList)
                {
                    if (person.ID > 0 && !personsDictionaryByIDOrLegacyID.ContainsKey(person.ID))
                    {
                        personsDictionaryByIDOrLegacyID.Add(person.ID, person);
                    }

                    if (person.LegacyPersonID > 0 && !personsDictionaryByIDOrLegacyID.ContainsKey(person.LegacyPersonID))
                    {
                        personsDictionaryByIDOrLegacyID.Add(person.LegacyPersonID, person);
                    }
                }

                // Publisher reports within the user's field service groups

                var publisherReportsWithPublisherInfo = MainWindow.PublisherReportsList
                    .Select(prReport =>
                    {
                        // TryGetValue leaves person null when no key matches; those reports are
                        // dropped by the Where below.
                        personsDictionaryByIDOrLegacyID.TryGetValue(prReport.PersonID, out var person);
                        return new
                        {
                            PublisherReport = prReport,
                            Person = person
                        };
                    }).Where(x => x.Person != null && AccessRules.CanEditPublisherGroup(MainWindow.UserAccess, x.Person.FieldServiceGroupID)).ToList();

                // The grouping key is built from the resolved Person.ID, not the report's own
                // PersonID, so reports filed under a legacy ID and the current ID for the same
                // date fall into one group.
                var groupedDuplicates = publisherReportsWithPublisherInfo
                    .GroupBy(x => PublisherReport.GetPublisherReportID(x.PublisherReport.Date, x.Person.ID))
                    .Where(g => g.Count() > 1)
                    .ToList();

                foreach (var group in groupedDuplicates)
                {
                    var decisionLog = new StringBuilder();
                    // Aggregate walks the group left to right: with reports r1, r2 and r3 it
                    // compares r1 with r2, keeps the winner as a, then compares a with r3.
                    // ShouldReplaceDuplicate returning true makes the newer candidate d the
                    // survivor, and its reasoning is collected in decisionLog.
                    var mergedRecord = group.Select(x => x.PublisherReport).Aggregate((a, d) => PublisherReport.ShouldReplaceDuplicate(a, d, decisionLog, null) ? d : a);

                    // The decision text is logged for every duplicate group, including in
                    // detection mode.
                    DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.MaintenanceDecision, "MaintenanceDetectDataProblems", () => new { DuplicateGroupProblem = group.Key, Decision = decisionLog.ToString() }, false);

                    // Reference inequality: every report object other than the survivor is slated
                    // for removal.
                    var prReportsToDelete = group.Select(x => x.PublisherReport).Where(x => x != mergedRecord).ToList();

                    foreach (var prReport in prReportsToDelete)
                    {
                        text = $"{text}'BatchedPublisherReport': {MainWindow.ProgramUI.Keep}{Environment.NewLine}" +
                            $"{MainWindow.ProgramUI.PersonID}: {mergedRecord.PersonID}{Environment.NewLine}" +
                            $"{MainWindow.ProgramUI.Date}: {mergedRecord.Date.ToString(MainWindow.Settings.ShortDateFormat)}{Environment.NewLine}" +
                            $"{MainWindow.ProgramUI.SharedInMinistry}: {mergedRecord.SharedInMinistry}{Environment.NewLine}" +
                            $"{MainWindow.ProgramUI.Deleted}: {mergedRecord.Deleted}{Environment.NewLine}" +
                            $"'PublisherReportToDeleteDB': {MainWindow.ProgramUI.Remove}{Environment.NewLine}" +
                            $"{MainWindow.ProgramUI.PersonID}: {prReport.PersonID}{Environment.NewLine}" +
                            $"{MainWindow.ProgramUI.Date}: {prReport.Date.ToString(MainWindow.Settings.ShortDateFormat)}{Environment.NewLine}" +
                            $"{MainWindow.ProgramUI.SharedInMinistry}: {prReport.SharedInMinistry}{Environment.NewLine}" +
                            $"{MainWindow.ProgramUI.Deleted}: {prReport.Deleted}{Environment.NewLine}{Environment.NewLine}";

                        // In detection mode only the comparison text is written; nothing is
                        // removed or logged as an action.
                        if (!fix)
                        {
                            continue;
                        }

                        var removed = false;
                        // Removal is run synchronously on the application dispatcher, and removed
                        // records whether the report was actually in PublisherReports.
                        Application.Current.Dispatcher.Invoke(() => { removed = MainWindow.PublisherReports.Remove(prReport); });
                        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.MaintenanceDecision, "MaintenanceDetectDataProblems", () => new { prReport.ID, prReport.PersonID, prReport.Date, Kept = DiagnosticLogHelper.Capture(mergedRecord, 0), Deleted = removed, Action = "RemoveDuplicate" }, true);

                        if (removed)
                        {
                            // Sharing is triggered below only when at least one removal succeeded.
                            anyFixed = true;
                        }
                    }
                }

                if (fix && anyFixed)
                {
                    // Marks publisher reports dirty and shares them once after every group has
                    // been processed.
                    MainWindow.MarkPublisherReportsDirtyAndShare();
                }

                return text;
            }
        }
        #endregion PublisherReports

        #region CongregationFieldServiceReports

        /// <summary>
        /// Finds congregation service reports that share a calendar date and keeps one per date.
        /// Reports are ordered with submitted ones first, then newest Timestamp, then highest ID;
        /// the first one is kept.
        /// </summary>
        private string FixProblem_CongregationFieldServiceReport(bool fix)
        {
            var text = string.Empty;
            foreach (var listGroup in MainWindow.CongregationFieldServiceReports.GroupBy(x => x.Date.Date).Where(x => x.Count() > 1).ToList())
            {
                var listOrdered = listGroup.OrderByDescending(ex => ex.Submitted)
                    .ThenByDescending(x => x.Timestamp)
                    .ThenByDescending(x => x.ID)
                    .ToList();
                var first = listOrdered.First();
                foreach (var record in listOrdered.Skip(1).ToList())
                {
                    // Each deleted report is logged next to the one that is kept, with both
                    // Submitted flags, so the reason for the choice can be seen.
                    text = $"{text}'Duplicate ID': {first.ID}{Environment.NewLine}'Submitted': {first.Submitted}{Environment.NewLine}'ID': {record.ID}{Environment.NewLine}'Submitted': {record.Submitted}{Environment.NewLine}'Date': {record.Date.ToString(MainWindow.Settings.ShortDateFormat)}{Environment.NewLine}";

                    if (fix)
                    {
                        MainWindow.DeleteFieldServiceReport(record);
                    }
                }
            }

            return text;
        }

        #endregion Attendance

        #region Weekend Meeting / Watchtower / Midweek Meetings
        #region WeekendMeetingSchedule

        /// <summary>
        /// Two checks on weekend schedules: a language group that no longer exists, and a second
        /// schedule with the same date and language group. Both are fixed by setting ExpiryDate to
        /// now, not by deleting, and one schedule can be reported under both checks.
        /// </summary>
        private string FixLanguageGroupProblem_WeekendMeetingSchedule(bool fix)
        {
            var text = string.Empty;
            var weekendMeetingSchedulesIDString = new HashSet<string>();

            foreach (var item in MainWindow.WeekendMeetingSchedules.ToList())
            {
                if (!MainWindow.LanguageGroupsAll.Any(x => x.ID == item.LanguageGroupID))
                {
                    text +=  $"{Environment.NewLine}'ID': {item.LanguageGroupID}{Environment.NewLine}";
                    if (fix)
                    {
                        item.ExpiryDate = DateTime.Now;
                    }
                }

                // The key is the date formatted with the current culture's short date pattern, "_"
                // and the language group ID. The first schedule with a key is kept and every later
                // one in list order is flagged.
                var itemDateString = $"{item.Date.Date.ToString("d")}_{item.LanguageGroupID.ToString()}";

                // HashSet.Add returns false when the key is already present, which is how a repeat
                // is detected.
                if (!weekendMeetingSchedulesIDString.Add(itemDateString))
                {
                    text = $"{text}'Date': '{item.Date.ToShortDateString()}'{Environment.NewLine}'ID': {item.LanguageGroupID}{Environment.NewLine}";
                    if (fix)
                    {
                        item.ExpiryDate = DateTime.Now;
                    }
                }
            }

            return text;
        }
        #endregion WeekendMeetingSchedule

        #region Assignments

        /// <summary>
        /// An assignment counts as empty when it is a local public talk with no speaker
        /// congregation, no other congregation name, UserID 0 and no visiting speaker name. A null
        /// or whitespace string counts as missing here.
        /// </summary>
        static internal bool IsEmptyAssignment(Assignment a)
        {
            return a.Type == AssignmentTypes.LocalPublicTalk &&
                string.IsNullOrWhiteSpace(a.PublicSpeakerCongregationID) &&
                string.IsNullOrWhiteSpace(a.OtherCongregationName) &&
                a.UserID == 0 &&
                string.IsNullOrWhiteSpace(a.VisitingSpeakerName);
        }

        /// <summary>
        /// Checks weekend assignments for empty local talks, away talks with no target congregation
        /// or with no valid speaker, and duplicate assignments for the same slot. The duplicate
        /// pass reads AssignmentsList again, so it sees deletions made by the first pass.
        /// </summary>
        private string FixProblem_Assignments(bool fix)
        {
            var text = string.Empty;

            foreach (var item in MainWindow.AssignmentsList.ToList())
            {
                if (IsEmptyAssignment(item))
                {
                    text +=  $"'Date': {item.Date.ToString(MainWindow.Settings.ShortDateFormat)}{Environment.NewLine}";
                    if (fix)
                    {
                        MainWindow.DeleteAssignmentById(item.ID);
                    }
                }
                else if (item.Type == AssignmentTypes.AwayPublicTalk && item.UserID >= 0)
                {
                    // The comparison is exact equality with string.Empty, so a null congregation
                    // ID or name does not take this branch.
                    if (item.OutgoingTalkCongregationID == string.Empty && item.OtherCongregationName == string.Empty)
                    {
                        text = $"{text}'Name of the other congregation': None{Environment.NewLine}";
                        if (fix)
                        {
                            MainWindow.DeleteAssignmentById(item.ID);
                        }
                    }
                    else if (!MainWindow.PersonsListHere.Any(a => a.MatchesPersonIDOrID(item.UserID) && a.UseForPublicTalksAway))
                    {
                        // The speaker must match a person here by ID or legacy ID and have
                        // UseForPublicTalksAway set; otherwise the away talk is flagged.
                        text = $"{text}'WT Reader ID': {item.UserID}{Environment.NewLine}";
                        if (fix)
                        {
                            MainWindow.DeleteAssignmentById(item.ID);
                        }
                    }
                }
            }

            // Duplicate

            var duplicates = MainWindow.AssignmentsList.Where(x => !IsEmptyAssignment(x) && HelperMethods.IsPublicOrWeekendAssignment(x.Type) && (x.Type != AssignmentTypes.AwayPublicTalk || (x.UserID != ProgramConstants.PERSON_ID_PENDING)))
                .GroupBy(a => new { a.Date.Date, a.Type, LanguageGroupID = a.Type != AssignmentTypes.AwayPublicTalk ? (int?)a.LanguageGroupID : null, UserID = a.Type == AssignmentTypes.AwayPublicTalk ? (int?)a.UserID : null })
                .Where(a => a.Count() > 1)
                .ToList();

            // The groups above are keyed by date and type, plus the language group for every type
            // except away talks and the UserID for away talks. Empty assignments, types outside
            // public or weekend, and away talks with the pending person ID are left out.
            foreach (var g in duplicates)
            {
                // Records tied to a request win: when any record in the group has RequestID > 0,
                // only those are candidates. Example: IDs 1 (no request, newest) and 2 (request)
                // keep 2.
                var records = g.Any(day => day.RequestID > 0) ? g.Where(day => day.RequestID > 0).ToList() : g.ToList();
                // Among the candidates the newest Timestamp is kept.
                var recordToKeep = records.OrderByDescending(day => day.Timestamp).First();

                // Every other record in the whole group is deleted, including other records with a
                // request.
                foreach (var item in g.Where(x => x.ID != recordToKeep.ID).ToList())
                {
                    text = $"{text}'MainID': {recordToKeep.ID}{Environment.NewLine}'MainRequestID': {recordToKeep.RequestID}{Environment.NewLine}'MainTimestamp': {recordToKeep.Timestamp}" +
                        $"{Environment.NewLine}'ID': {item.ID}{Environment.NewLine}'RequestID': {item.RequestID}{Environment.NewLine}'Timestamp': {item.Timestamp}" +
                        $"{Environment.NewLine}'Date': {item.Date.ToString(MainWindow.Settings.ShortDateFormat)}" +
                        $"{Environment.NewLine}'Workbook Type': {item.Type}{Environment.NewLine}";

                    if (fix)
                    {
                        MainWindow.DeleteAssignmentById(item.ID);
                    }
                }
            }

            return text;
        }
        #endregion Duplicate
        #endregion Weekend Meeting / Watchtower / Midweek Meetings

        #region Duties/Duty
        /// <summary>
        /// Checks duties in four stages: undefined types, platform or cleaning duties on weekdays
        /// that aren't allowed, repeated duties for the same slot, and duties whose assignee no
        /// longer exists. Each stage reads DutiesList again, so it sees deletions from the stage
        /// before it.
        /// </summary>
        private string FixProblem_Duties(bool fix)
        {
            var text = string.Empty;
            // Enum.IsDefined also catches numeric values stored in the Type field that match no
            // named DutyTypes member.
            foreach (var item in MainWindow.DutiesList.Where(x => x.Type == DutyTypes.Unknown || !Enum.IsDefined(typeof(DutyTypes), x.Type)).ToList())
            {
                text +=  $"'{MainWindow.ProgramUI.InvalidDutyType}': {item.ID}{Environment.NewLine}'Date': {item.Date.ToString(MainWindow.Settings.ShortDateFormat)}{Environment.NewLine}'Duty type': {((int)item.Type).ToString()}{Environment.NewLine}";

                if (fix)
                {
                    MainWindow.DeleteDutyById(item.ID);
                }
            }

            #region Duplicated
            // Platform duties with a set date: when DutiesAssignByPeriod is 0, any dated on a
            // Monday is flagged; otherwise Monday and Saturday are both flagged. Duties with a
            // default date are left out.
            var list = MainWindow.DutiesList.Where(x => x.Date != default && HelperMethods.IsPlatformDuty(x.Type)).Where(a =>
            {
                if (MainWindow.CongregationSchedule.DutiesAssignByPeriod == 0)
                {
                    return a.Date.DayOfWeek != DayOfWeek.Monday;
                }
                else
                {
                    return a.Date.DayOfWeek != DayOfWeek.Monday && a.Date.DayOfWeek != DayOfWeek.Saturday;
                }
            }).ToList();

            foreach (var duty in list.ToList())
            {
                text =  $"{text}'ID': {duty.ID}{Environment.NewLine}'Date': {duty.Date.ToString(MainWindow.Settings.ShortDateFormat)}{Environment.NewLine}'Duty type': {duty.Type.ToString()}{Environment.NewLine}";
                if (fix)
                {
                    MainWindow.DeleteDutyById(duty.ID);
                }
            }

            // Same weekday rule for cleaning duties, driven by CleaningAssignByPeriod instead.
            var list2 = MainWindow.DutiesList.Where(x => x.Date != default && HelperMethods.IsCleaningDuty(x.Type)).Where(a =>
            {
                if (MainWindow.CongregationSchedule.CleaningAssignByPeriod == 0)
                {
                    return a.Date.DayOfWeek != DayOfWeek.Monday;
                }
                else
                {
                    return a.Date.DayOfWeek != DayOfWeek.Monday && a.Date.DayOfWeek != DayOfWeek.Saturday;
                }
            }).ToList();

            foreach (var duty in list2.ToList())
            {
                text = $"{text}'ID': {duty.ID}{Environment.NewLine}'Date': {duty.Date.ToString(MainWindow.Settings.ShortDateFormat)}{Environment.NewLine}'Duty type': {duty.Type}{Environment.NewLine}";
                if (fix)
                {
                    MainWindow.DeleteDutyById(duty.ID);
                }
            }
            #endregion Duplicated

            #region DutiesMultipleByDay

            // At most one platform duty of a type per calendar day: the newest Timestamp is kept
            // and the rest are deleted.
            var multipleToDoByDay = MainWindow.DutiesList.Where(x => x.Date != default && HelperMethods.IsPlatformDuty(x.Type))
                .GroupBy(x => new { x.Date.Date, x.Type })
                .Where(x => x.Count() > 1).ToList();

            foreach (var duty in multipleToDoByDay)
            {
                var keep = duty.OrderByDescending(x => x.Timestamp).First();
                foreach (var todo in duty.Where(x => x.ID != keep.ID).ToList())
                {
                    text = $"{text}'MainID': {keep.ID}{Environment.NewLine}'MainTimestamp': {keep.Timestamp}{Environment.NewLine}'ID': {todo.ID}{Environment.NewLine}'Timestamp': {todo.Timestamp}{Environment.NewLine}'Date': {todo.Date.ToString(MainWindow.Settings.ShortDateFormat)}{Environment.NewLine}'Duty type': {todo.Type}{Environment.NewLine}";

                    if (fix)
                    {
                        MainWindow.DeleteDutyById(todo.ID);
                    }
                }
            }
            #endregion DutiesMultipleByDay
            #region Once in a tinme period

            // All other duties are grouped by date, type, maintenance task, custom role and
            // position; only an exact repeat of all five fields counts as a duplicate.
            var multipleToDoByDayMaintenancesTasks = MainWindow.DutiesList.Where(x => x.Date != default).Where(x => !HelperMethods.IsPlatformDuty(x.Type))
                .GroupBy(x => new { x.Date.Date, x.Type, x.MaintenanceTaskID, x.CustomScheduleRoleID, x.CustomSchedulePosition })
                .Where(x => x.Count() > 1).ToList();

            foreach (var duty in multipleToDoByDayMaintenancesTasks)
            {
                var keep = duty.OrderByDescending(x => x.Timestamp).First();
                foreach (var todo in duty.Where(x => x.ID != keep.ID).ToList())
                {
                    text =  $"{text}'MainID': {keep.ID}{Environment.NewLine}'MainTimestamp': {keep.Timestamp}{Environment.NewLine}'ID': {todo.ID}{Environment.NewLine}'Timestamp': {todo.Timestamp}{Environment.NewLine}'Date': {todo.Date.ToString(MainWindow.Settings.ShortDateFormat)}{Environment.NewLine}'Duty type': {todo.Type}{Environment.NewLine}";

                    if (fix)
                    {
                        MainWindow.DeleteDutyById(todo.ID);
                    }
                }
            }
            #endregion Once in a tinme period

            #region Check for duties assigned to users that does not exist anymore

            // The assignee check depends on AssignTo. Publisher, field service group and other
            // group are checked; any other AssignTo value is not.
            foreach (var duty in MainWindow.DutiesList.ToList())
            {
                switch (duty.AssignTo)
                {
                    case AssignToTypes.Publisher:
                    {
                        // The UserID > 0 test inside Any means a publisher duty with UserID 0 or
                        // below never finds a match, so it is always flagged.
                        if (!MainWindow.PersonsListHere.Any(a => duty.UserID > 0 && a.MatchesPersonIDOrID(duty.UserID)))
                        {
                            text = $"{text}'ID': {duty.UserID}{Environment.NewLine}";
                            if (fix)
                            {
                                MainWindow.DeleteDutyById(duty.ID);
                            }
                        }

                        break;
                    }

                    case AssignToTypes.FieldServiceGroup:
                    {
                        // For group assignees, UserID holds the group ID and must exist in the
                        // matching group list.
                        if (!MainWindow.FieldServiceGroupsList.Any(a => a.ID == duty.UserID))
                        {
                            text = $"{text}'Field service group ID': {duty.UserID}{Environment.NewLine}";
                            if (fix)
                            {
                                MainWindow.DeleteDutyById(duty.ID);
                            }
                        }

                        break;
                    }

                    case AssignToTypes.OtherGroup:
                    {
                        if (!MainWindow.OtherGroupsList.Any(a => a.ID == duty.UserID))
                        {
                            text = $"{text}'ID': {duty.UserID}{Environment.NewLine}";
                            if (fix)
                            {
                                MainWindow.DeleteDutyById(duty.ID);
                            }
                        }

                        break;
                    }
                }
            }
            #endregion Check for duties assigned to users that does not exist anymore

            return text;
        }
        #endregion Duties/ToDo

        #region FieldServiceMeetings
        /// <summary>
        /// Checks public witnessing reservations in order: a duplicate date, shift and position;
        /// then a person that no longer exists; then a shift with no location or a date outside the
        /// location's availability. Each reservation gets at most one entry.
        /// </summary>
        private string FixProblem_FieldServiceMeetings(bool fix)
        {
            var text = string.Empty;

            var persons = MainWindow.PersonsListHere.ToList();
            // A snapshot ordered by Position is iterated, while the duplicate test below queries
            // the live list.
            var list = MainWindow.PublicWitnessingReservationsList.OrderBy(x => x.Position).ToList();

            foreach (var item in list)
            {
                // Any other reservation with the same date, shift and position counts. In
                // detection mode both members of a pair are reported, because each one sees the
                // other.
                if (MainWindow.PublicWitnessingReservationsList.Any(a => a.Date.Date == item.Date.Date && a.ShiftID == item.ShiftID && a.Position == item.Position && a.ID != item.ID))
                {
                    text += $"'Day and time duplicates.'{Environment.NewLine}";
                    if (fix)
                    {
                        MainWindow.DeleteReservation(item.ID, false);
                    }
                }
                else if (item.PersonID > 0 && !persons.Any(a => a.MatchesPersonIDOrID(item.PersonID)))
                {
                    text = $"{text}'PeronaName': None. '{item.PersonID}{Environment.NewLine}";

                    if (fix)
                    {
                        MainWindow.DeleteReservation(item.ID, false);
                    }
                }
                else
                {
                    // The location is found through the shift: the first location whose shift list
                    // contains the reservation's ShiftID.
                    var location = MainWindow.PublicWitnessingLocationsList.FirstOrDefault(a => a.PublicWitnessingShifts.Any(b => b.ID == item.ShiftID));

                    if (location == null)
                    {
                        text += $"'There is no speakers list'{Environment.NewLine}";
                        if (fix)
                        {
                            MainWindow.DeleteReservation(item.ID, false);
                        }
                    }
                    else if (!(location.AvailableFrom.Date <= item.Date.Date && location.AvailableTo.Date >= item.Date.Date))
                    {
                        text = $"{text}'The speakers list is not available on this date'{Environment.NewLine}";
                        if (fix)
                        {
                            MainWindow.DeleteReservation(item.ID, false);
                        }
                    }
                }
            }

            return text;
        }
        #endregion FieldServiceMeetings

        #region Visit Activity
        /// <summary>
        /// Flags visit activities whose event is missing or has a null StartDate; fixing deletes
        /// the activity.
        /// </summary>
        private string FixProblem_VisitActivities(bool fix)
        {
            var text = string.Empty;

            foreach (var visitActivity in MainWindow.COVisitActivitiesList.ToList())
            {
                if (!MainWindow.CongregationEventsList.Any(x => x.ID == visitActivity.EventID && x.StartDate != null))
                {
                    text += $"'Event dates have no date'{Environment.NewLine}";
                    if (fix)
                    {
                        MainWindow.DeleteVisitActivity(visitActivity.ID);
                    }
                }
            }

            return text;
        }
        #endregion Visit Activity

        #region Territories

        #region TerritoriesMMD
        /// <summary>
        /// Validates each territory that has a non-blank MapPolygon. Item1 of the result is the
        /// validity and Item2 the status text that is logged. Fixing clears the polygon, the
        /// GeoJson and both center coordinates instead of deleting the territory.
        /// </summary>
        private string FixProblem_Territories(bool fix)
        {
            var text = string.Empty;

            foreach (var territory in MainWindow.TerritoriesList.Where(x => !string.IsNullOrWhiteSpace(x.MapPolygon)).ToList())
            {
                var checkResult = HelperMethods.ValidateTerritoryBoundary(territory);
                if (!checkResult.Item1)
                {
                    text += $"'Territory'{MainWindow.GetDbTerritoryDisplayNumberById(territory.ID, null)}{Environment.NewLine}'Status'{checkResult.Item2}{Environment.NewLine}";

                    if (fix)
                    {
                        territory.MapPolygon = string.Empty;
                        territory.GeoJson = string.Empty;
                        territory.CenterLatitude = 0;
                        territory.CenterLongitude = 0;
                    }
                }
            }

            return text;
        }
        #endregion TerritoriesMMD

        #region TerritoryAddressesMMD
        /// <summary>
        /// An address is orphaned when its TerritoryID is missing from TerritoriesList. The IDs are
        /// copied into an array once so the list isn't scanned again for each address.
        /// </summary>
        private string FixProblem_TerritoryAddresses(bool fix)
        {
            var text = string.Empty;

            var territoryIDs = MainWindow.TerritoriesList.Select(x => x.ID).ToArray();

            foreach (var territoryAddress in MainWindow.TerritoryAddressesList.ToList())
            {
                if (!territoryIDs.Contains(territoryAddress.TerritoryID))
                {
                    text += $"'Territory ID'{territoryAddress.TerritoryID.ToString()}{Environment.NewLine}'Address'{territoryAddress.LogAddress}{Environment.NewLine}";
                    if (fix)
                    {
                        MainWindow.DeleteAddress(territoryAddress.ID, false);
                    }
                }
            }

            return text;
        }
        #endregion TerritoryAddressesMMD

        #region TerritoryAddressApartmentsMMD
        /// <summary>
        /// The territory check comes first, so an apartment missing both its territory and its
        /// address is reported and deleted once, under the territory message.
        /// </summary>
        private string FixProblem_TerritoryAddressApartments(bool fix)
        {
            var text = string.Empty;

            var territoryIDs = MainWindow.TerritoriesList.Select(x => x.ID).ToArray();
            var territoryAddressIDs = MainWindow.TerritoryAddressesList.Select(x => x.ID).ToArray();

            foreach (var apartment in MainWindow.TerritoryAddressApartmentsList.ToList())
            {
                if (!territoryIDs.Contains(apartment.TerritoryID))
                {
                    text += $"'Territory ID'{apartment.TerritoryID}{Environment.NewLine}'Apt'{apartment.Number}{Environment.NewLine}";
                    if (fix)
                    {
                        MainWindow.DeleteApartment(apartment.ID, false);
                    }
                }
                else if (!territoryAddressIDs.Contains(apartment.TerritoryAddressID))
                {
                    text += $"'Territory Address ID'{apartment.TerritoryAddressID}{Environment.NewLine}'Apt'{apartment.Number}{Environment.NewLine}";
                    if (fix)
                    {
                        MainWindow.DeleteApartment(apartment.ID, false);
                    }
                }
            }

            return text;
        }

        #endregion TerritoryAddressApartmentsMMD

        #region TerritoryAssignmentsMMD
        /// <summary>
        /// Territory assignments that point to a territory that doesn't exist are deleted through
        /// DeleteAssignment2.
        /// </summary>
        private string FixProblem_TerritoryAssignments(bool fix)
        {
            var text = string.Empty;

            var territoryIDs = MainWindow.TerritoriesList.Select(x => x.ID).ToArray();

            foreach (var territoryAssignment in MainWindow.TerritoryAssignmentsList.ToList())
            {
                if (!territoryIDs.Contains(territoryAssignment.TerritoryID))
                {
                    text += $"'Territory ID'{territoryAssignment.TerritoryID.ToString()}{Environment.NewLine}";

                    if (fix)
                    {
                        MainWindow.DeleteAssignment2(territoryAssignment.ID);
                    }
                }
            }

            return text;
        }
        #endregion TerritoryAssignmentsMMD

        #region TerritoryLabelsMMD
        /// <summary>
        /// Territory labels that point to a territory that doesn't exist are deleted by ID.
        /// </summary>
        private string FixProblem_TerritoryLabels(bool fix)
        {
            var text = string.Empty;

            var territoryIDs = MainWindow.TerritoriesList.Select(x => x.ID).ToArray();

            foreach (var territoryLabel in MainWindow.TerritoryLabelsList.ToList())
            {
                if (!territoryIDs.Contains(territoryLabel.TerritoryID))
                {
                    text += $"'Territory ID'{territoryLabel.TerritoryID.ToString()}{Environment.NewLine}";

                    if (fix)
                    {
                        MainWindow.DeleteTerritoryLabel(territoryLabel.ID);
                    }
                }
            }

            return text;
        }
        #endregion TerritoryLabelsMMD
        #endregion Territories

        #region Territories App
        /// <summary>
        /// Compares the Firestore data used by the publisher app with local territories. Unknown or
        /// malformed documents and fields are logged and, in fix mode, deleted in write batches.
        /// Territories whose app document is incomplete or missing are flagged to be sent again.
        /// Nothing is written in detection mode; only the log text is built.
        /// </summary>
        private async Task<string> FixProblem_TerritoriesOnApp(bool fix)
        {
            var text = string.Empty;
            var invalidTerritoryAppData = false;
            var didCommit = false;
            // Four-space prefix used to indent territory names under each message in the log.
            var indent = "    ";

            // The FirestoreDb instance is read from AppConnector's private _firestoreDb field by
            // reflection. If the field isn't found or holds no database, the check returns empty
            // text.
            var firestoreDbField = typeof(AppConnector).GetField("_firestoreDb", BindingFlags.NonPublic | BindingFlags.Instance);
            var firestoreDb = firestoreDbField?.GetValue(MainWindow.AppConnector) as FirestoreDb;

            if (firestoreDb == null)
            {
                return text;
            }

            // Territories expected in the app: those that allow self-assignment or currently have
            // an assigned date. Every Firestore ID is checked against this set.
            var territoriesHereIDs = new HashSet<int>(MainWindow.TerritoriesList.Where(a => a.AllowSelfAssign || MainWindow.GetTerritoryDateAssigned(a.ID) != null).Select(a => a.ID));
            // GroupBy before ToDictionary keeps the first record for each ID, so duplicate IDs in
            // the local lists can't make ToDictionary throw.
            var territoryAddressesDic = MainWindow.TerritoryAddressesList.GroupBy(x => x.ID).ToDictionary(x => x.Key, x => x.First());
            var territoryAddressApartmentsDic = MainWindow.TerritoryAddressApartmentsList.GroupBy(x => x.ID).ToDictionary(x => x.Key, x => x.First());

            // Root document for this congregation inside the Territories collection, named by
            // FormatEncryptedCode of the congregation ID. The sub-collections below hang off it.
            var territoriesRef = firestoreDb.Collection("Territories").Document(HelperMethods.FormatEncryptedCode(MainWindow.Congregation.ID));
            // Shared by the local functions below: the batch is created on the first write and
            // reset after each commit, and batchCount counts the writes still waiting.
            WriteBatch batch = null;
            var batchCount = 0;

            // Commits the pending writes. Without force it waits until 450 writes have gathered,
            // so for example the 450th update triggers a commit and the next write starts a new
            // batch.
            async Task CommitBatchAsync(bool force)
            {
                if (batch == null || batchCount == 0)
                {
                    return;
                }

                // If not forced and under limit, do nothing
                if (!force && batchCount < 450) // safety margin below 500
                {
                    return;
                }

                await batch.CommitAsync();
                batch = null;
                batchCount = 0;
            }

            void EnsureBatch()
            {
                if (batch == null)
                {
                    batch = firestoreDb.StartBatch();
                }
            }

            // In fix mode this queues a field delete for each distinct key on one document.
            // Distinct is needed because ToDictionary throws on repeated keys.
            async Task UpdateDocumentAsync(DocumentReference docRef, IEnumerable<string> keysToRemove)
            {
                if (!fix)
                {
                    return;
                }

                // Each key becomes a single-segment FieldPath, so keys such as "12|34" are
                // addressed literally and not read as dotted paths.
                var fieldUpdates = keysToRemove.Distinct().ToDictionary(k => new FieldPath(k), k => FieldValue.Delete);

                if (fieldUpdates.Count == 0)
                {
                    return;
                }

                EnsureBatch();
                batch.Update(docRef, fieldUpdates);
                batchCount++;

                await CommitBatchAsync(false);
            }

            // Queues a delete of the whole document; a no-op in detection mode.
            async Task DeleteDocumentAsync(DocumentReference docRef)
            {
                if (!fix)
                {
                    return;
                }

                EnsureBatch();
                batch.Delete(docRef);
                batchCount++;

                await CommitBatchAsync(false);
            }

            // Builds "name (id)" for log lines and uses the localized Unknown text when the
            // territory has no display number.
            string GetTerritoryDisplayName(int territoryId)
            {
                var t = MainWindow.Territories.FirstOrDefault(x => x.ID == territoryId);
                var name = MainWindow.GetDbTerritoryDisplayNumberById(0, t);
                if (string.IsNullOrWhiteSpace(name))
                {
                    name = MainWindow.ProgramUI.Unknown;
                }

                return $"{name} ({territoryId})";
            }

            // Flags a local territory and all of its assignments to be sent to the app, and adds
            // it to the authoritative refresh set. A territory not found locally is ignored.
            void MarkTerritoryForApp(int territoryId)
            {
                if (!fix)
                {
                    return;
                }

                var territory = MainWindow.TerritoriesList.FirstOrDefault(x => x.ID == territoryId);
                if (territory == null)
                {
                    return;
                }

                territory.SendToApp = true;

                MainWindow.AuthoritativeTerritoryAppRefreshIDs.Add(territoryId);

                var assignments = MainWindow.TerritoryAssignmentsList.Where(ta => ta.TerritoryID == territoryId).ToList();

                if (assignments.Count > 0)
                {
                    // When there are assignments to send, TerritoryAssignment is taken out of the
                    // "refresh with no items" set.
                    MainWindow.AppDataTypesToRefreshWithNoItems.Remove(DataTypes.TerritoryAssignment);
                }

                foreach (var a in assignments)
                {
                    a.SendToApp = true;
                }

                // Set even though no Firestore commit happens here; it only makes BuildDataToSend
                // run at the end.
                didCommit = true;
            }

            // Flags every territory assignment for re-sending. When there are none,
            // TerritoryAssignment is added to the "refresh with no items" set instead, so the
            // app's copy can still be refreshed as empty.
            void MarkAllTerritoryAssignmentsForApp()
            {
                if (!fix)
                {
                    return;
                }

                var territoryAssignmentsList = MainWindow.TerritoryAssignmentsList;

                if (territoryAssignmentsList.Count == 0)
                {
                    MainWindow.AppDataTypesToRefreshWithNoItems.Add(DataTypes.TerritoryAssignment);
                }
                else
                {
                    MainWindow.AppDataTypesToRefreshWithNoItems.Remove(DataTypes.TerritoryAssignment);

                    foreach (var territoryAssignment in territoryAssignmentsList)
                    {
                        territoryAssignment.SendToApp = true;
                    }
                }

                didCommit = true;
            }

            //  Territory documents

            var territoriesSnapshot = await territoriesRef.Collection("Territories").GetSnapshotAsync();
            // territoryDocIDs holds every expected territory that has a document;
            // validTerritoryDocIDs holds only those whose document also has a name and a positive
            // address count.
            var territoryDocIDs = new HashSet<int>();
            var validTerritoryDocIDs = new HashSet<int>();

            foreach (var territoryDoc in territoriesSnapshot.Documents)
            {
                // Missing documents and documents whose ID starts with an underscore are skipped,
                // not validated.
                if (territoryDoc == null || !territoryDoc.Exists || territoryDoc.Id.StartsWith("_"))
                {
                    continue;
                }

                //  Validate territory ID
                if (!TryGetPositiveInt(territoryDoc.Id, out var territoryID) || !territoriesHereIDs.Contains(territoryID))
                {
                    // A failed parse leaves territoryID at 0, so the raw document ID is shown. A
                    // parsed ID that isn't expected here is shown by its display name.
                    text += $"'Unknown territory'{Environment.NewLine}{indent}{(territoryID > 0 ? GetTerritoryDisplayName(territoryID) : territoryDoc.Id)}{Environment.NewLine}";
                    await DeleteDocumentAsync(territoryDoc.Reference);
                    continue;
                }

                territoryDocIDs.Add(territoryID);

                var data = territoryDoc.ToDictionary();

                // Name must be a non-blank string. AddressCount must be a positive number, and
                // long, int and double are all accepted because integer fields come back from
                // Firestore as long.
                var hasName = data.TryGetValue("Name", out var nameValue) && nameValue is string nameString && !string.IsNullOrWhiteSpace(nameString);
                var hasAddressCount = data.TryGetValue("AddressCount", out var countValue) &&
                    ((countValue is long longCount && longCount > 0) || (countValue is int intCount && intCount > 0) || (countValue is double doubleCount && doubleCount > 0));

                // An incomplete document is not deleted or logged on its own line; the territory
                // is re-sent and one summary message is added at the end.
                if (!hasName || !hasAddressCount)
                {
                    invalidTerritoryAppData = true;
                    MarkTerritoryForApp(territoryID);
                }
                else
                {
                    validTerritoryDocIDs.Add(territoryID);
                }
            }

            //  Territories that have no document in the app

            foreach (var missingTerritoryID in territoriesHereIDs.Except(territoryDocIDs))
            {
                // Expected territories with no document at all are re-sent in the same way as
                // incomplete ones.
                invalidTerritoryAppData = true;
                MarkTerritoryForApp(missingTerritoryID);
            }

            //  Address documents

            var addressesSnapshot = await territoriesRef.Collection("TerritoryAddresses").GetSnapshotAsync();

            // Each address document is named by a territory ID. Its field keys are either an
            // address ID ("12") or an address ID and apartment ID ("12|34"); OtherAddressCount is
            // the one field kept as it is.
            foreach (var addressesDoc in addressesSnapshot.Documents)
            {
                if (addressesDoc == null || !addressesDoc.Exists || addressesDoc.Id.StartsWith("_"))
                {
                    continue;
                }

                // Documents for unknown territories are deleted whole, in the same way as unknown
                // territory documents.
                if (!TryGetPositiveInt(addressesDoc.Id, out var territoryIDForAppPath) || !territoriesHereIDs.Contains(territoryIDForAppPath))
                {
                    text += $"'Unknown territory addresses'{Environment.NewLine}{indent}{(territoryIDForAppPath > 0 ? GetTerritoryDisplayName(territoryIDForAppPath) : addressesDoc.Id)}{Environment.NewLine}";
                    await DeleteDocumentAsync(addressesDoc.Reference);
                    continue;
                }

                var data = addressesDoc.ToDictionary();
                // An empty document has nothing to check and is left as it is.
                if (data == null || data.Count == 0)
                {
                    continue;
                }

                var territoryName = MainWindow.GetDbTerritoryDisplayNumberById(territoryIDForAppPath, null);
                var keysToRemove = new List<string>();

                //  Scan fields
                foreach (var kvp in data)
                {
                    //  Ignore known keys
                    if (kvp.Key == "OtherAddressCount")
                    {
                        continue;
                    }

                    // Examples: "12" splits into 1 part, "12|34" into 2 parts, and "1|2|3" into 3
                    // parts, which ends in the invalid-key branch.
                    var parts = kvp.Key.Split('|');

                    // A single key must parse, must be a local address and that address must
                    // belong to this document's territory.
                    if (parts.Length == 1)
                    {
                        //  Validate territory address ID
                        if (!int.TryParse(parts[0], out var territoryAddressID))
                        {
                            text += $"'Invalid address key'{Environment.NewLine}{indent}{territoryName}{Environment.NewLine}'Key': {kvp.Key}{Environment.NewLine}";
                            keysToRemove.Add(kvp.Key);
                        }
                        else if (!territoryAddressesDic.TryGetValue(territoryAddressID, out var territoryAddress))
                        {
                            text += $"'Missing address'{Environment.NewLine}{indent}{territoryName}{Environment.NewLine}'Address ID': {territoryAddressID.ToString()}{Environment.NewLine}";
                            keysToRemove.Add(kvp.Key);
                        }
                        else if (territoryAddress.TerritoryID != territoryIDForAppPath)
                        {
                            // The address exists but belongs to another territory; the key is
                            // removed from this document and the territory it belongs to is
                            // logged.
                            var addressLabel = MainWindow.GetAddressLogAddress(territoryAddressID);
                            var territoryNameWhereItShouldBe = MainWindow.GetDbTerritoryDisplayNumberById(territoryAddress.TerritoryID, null);
                            text += $"'Address in wrong territory'{Environment.NewLine}{indent}{territoryName}{Environment.NewLine}'Address': {addressLabel}{Environment.NewLine}'Should be in': {territoryNameWhereItShouldBe}{Environment.NewLine}";
                            keysToRemove.Add(kvp.Key);
                        }
                    }
                    else if (parts.Length == 2)
                    {
                        //  Validate territory apartment key parts
                        if (!int.TryParse(parts[0], out var territoryAddressID) || !int.TryParse(parts[1], out var territoryAddressApartmentID))
                        {
                            // An apartment key needs both parts to parse, the address and the
                            // apartment to exist locally, and the address, the apartment and the
                            // document to agree on one territory.
                            text += $"'Invalid apartment key'{Environment.NewLine}{indent}{territoryName}{Environment.NewLine}'Key': {kvp.Key}{Environment.NewLine}";
                            keysToRemove.Add(kvp.Key);
                        }
                        else if (!territoryAddressesDic.TryGetValue(territoryAddressID, out var territoryAddress))
                        {
                            text += $"'Missing address for apartment'{Environment.NewLine}{indent}{territoryName}{Environment.NewLine}'Address ID': {territoryAddressID.ToString()}{Environment.NewLine}'Apt ID': {territoryAddressApartmentID.ToString()}{Environment.NewLine}";
                            keysToRemove.Add(kvp.Key);
                        }
                        else if (!territoryAddressApartmentsDic.TryGetValue(territoryAddressApartmentID, out var territoryAddressApartment))
                        {
                            var addressLabel = MainWindow.GetAddressLogAddress(territoryAddressID);
                            text += $"'Missing apartment'{Environment.NewLine}{indent}{territoryName}{Environment.NewLine}'Address': {addressLabel}{Environment.NewLine}'Apartment ID': {territoryAddressApartmentID.ToString()}{Environment.NewLine}";
                            keysToRemove.Add(kvp.Key);
                        }
                        else if (territoryAddress.TerritoryID != territoryIDForAppPath || territoryAddressApartment.TerritoryID != territoryIDForAppPath || territoryAddressApartment.TerritoryAddressID != territoryAddressID)
                        {
                            // The log shows the territory of the address and the territory of the
                            // apartment separately, so it is clear which of the two disagrees.
                            var addressLabel = MainWindow.GetAddressLogAddress(territoryAddressID);
                            var itShouldBeInTerritoryLabel = MainWindow.GetDbTerritoryDisplayNumberById(territoryAddress.TerritoryID, null);
                            var theTerritoryForTargetAddressIDLabel = MainWindow.GetDbTerritoryDisplayNumberById(territoryAddressApartment.TerritoryID, null);

                            text += $"'Apartment in wrong territory'{Environment.NewLine}{indent}{territoryName}{Environment.NewLine}" +
                                $"'Address': {addressLabel}{Environment.NewLine}" +
                                $"'Address territory': {itShouldBeInTerritoryLabel}{Environment.NewLine}" +
                                $"'Apt': {territoryAddressApartment.Number}{Environment.NewLine}" +
                                $"'Apartment territory': {theTerritoryForTargetAddressIDLabel}{Environment.NewLine}";

                            keysToRemove.Add(kvp.Key);
                        }
                    }
                    else
                    {
                        // Keys with three or more parts are always invalid.
                        text += $"'Invalid key'{Environment.NewLine}{indent}{territoryName}{Environment.NewLine}'Key': {kvp.Key}{Environment.NewLine}";
                        keysToRemove.Add(kvp.Key);
                    }
                }

                // Documents with no bad keys are not written.
                if (keysToRemove.Count <= 0)
                {
                    continue;
                }

                // The document is deleted whole only when it has no OtherAddressCount and every
                // other key is bad. Example: three keys, all bad, gives a delete; the same with
                // OtherAddressCount present gives a field update.
                var keyCountWithoutOther = data.Count(a => a.Key != "OtherAddressCount");
                var deleteAddressesDoc = !data.ContainsKey("OtherAddressCount") && keysToRemove.Distinct().Count() == keyCountWithoutOther;

                if (deleteAddressesDoc)
                {
                    await DeleteDocumentAsync(addressesDoc.Reference);
                }
                else
                {
                    await UpdateDocumentAsync(addressesDoc.Reference, keysToRemove);
                }
            }

            //  Assignments

            var assignmentTypeReference = territoriesRef.Collection("TerritoryAssignments").Document(AccessRules.GetSharingConstant(DataTypes.TerritoryAssignment));
            // Territory assignments are stored in a single document whose field keys are territory
            // IDs; it is named by the sharing constant for TerritoryAssignment.
            var assignmentDocumentSnapshot = await assignmentTypeReference.GetSnapshotAsync();

            if (assignmentDocumentSnapshot != null && assignmentDocumentSnapshot.Exists)
            {
                var assignmentDocumentData = assignmentDocumentSnapshot.ToDictionary();
                var idStringsForDeletion = new List<string>();

                foreach (var kvp in assignmentDocumentData)
                {
                    // Keys that aren't positive integers, or that aren't expected territories, are
                    // logged and removed.
                    if (!TryGetPositiveInt(kvp.Key, out var territoryId) || !territoriesHereIDs.Contains(territoryId))
                    {
                        text += $"'Unknown territory assignment'{Environment.NewLine}{indent}{(territoryId > 0 ? GetTerritoryDisplayName(territoryId) : kvp.Key)}{Environment.NewLine}";
                        idStringsForDeletion.Add(kvp.Key);
                    }
                    else if (!validTerritoryDocIDs.Contains(territoryId))
                    {
                        // The territory is known, but its own document is missing or incomplete.
                        // The assignment is removed without a separate log line, and the territory
                        // is re-sent.
                        invalidTerritoryAppData = true;
                        idStringsForDeletion.Add(kvp.Key);
                    }
                    else if (!(kvp.Value is Dictionary<string, object> assignmentData))
                    {
                        // Each value must be a map; any other type is logged with its .NET type
                        // name, or "null".
                        text += $"'Invalid assignment data'{Environment.NewLine}{indent}{GetTerritoryDisplayName(territoryId)}{Environment.NewLine}'Type': {kvp.Value?.GetType().FullName ?? "null"}{Environment.NewLine}";
                        idStringsForDeletion.Add(kvp.Key);
                    }
                    else
                    {
                        // Reads TerritoryID and falls back to territoryId when the first key is
                        // absent.
                        if (!assignmentData.TryGetValue("TerritoryID", out var assignmentTerritoryIDValue))
                        {
                            assignmentData.TryGetValue("territoryId", out assignmentTerritoryIDValue);
                        }

                        // A missing value is null, so TryGetPositiveInt fails and the entry counts
                        // as a mismatch. It also fails when the inner ID differs from the key.
                        if (!TryGetPositiveInt(assignmentTerritoryIDValue, out var assignmentTerritoryID) || assignmentTerritoryID != territoryId || !validTerritoryDocIDs.Contains(assignmentTerritoryID))
                        {
                            text += $"'Assignment territory mismatch'{Environment.NewLine}{indent}{GetTerritoryDisplayName(territoryId)}{Environment.NewLine}'Territory ID': {(assignmentTerritoryID > 0 ? assignmentTerritoryID.ToString() : MainWindow.ProgramUI.Unknown)}{Environment.NewLine}";
                            idStringsForDeletion.Add(kvp.Key);
                        }
                    }
                }

                if (idStringsForDeletion.Count > 0)
                {
                    // Any removal re-sends all local territory assignments, not only the ones for
                    // the affected territories.
                    MarkAllTerritoryAssignmentsForApp();

                    // When every distinct key is removed the document is deleted; otherwise only
                    // the bad fields are.
                    if (idStringsForDeletion.Distinct().Count() == assignmentDocumentData.Count)
                    {
                        //  Remove document if no assignment remains
                        await DeleteDocumentAsync(assignmentTypeReference);
                    }
                    else
                    {
                        await UpdateDocumentAsync(assignmentTypeReference, idStringsForDeletion);
                    }
                }
            }

            // Forced commit of whatever is left in the batch; in detection mode no batch was ever
            // started, so nothing happens.
            await CommitBatchAsync(true);

            if (didCommit)
            {
                // Rebuilds the outgoing data once, after all territories and assignments have been
                // flagged.
                MainWindow.BuildDataToSend();
            }

            if (invalidTerritoryAppData)
            {
                // One summary line stands for every incomplete or missing territory document found
                // above.
                text += $"'{MainWindow.ProgramUI.InvalidTerritoryAppData}{Environment.NewLine}";
            }

            return text;
        }

        /// <summary>
        /// Accepts an int, a long up to int.MaxValue, or anything whose ToString parses as an int,
        /// and returns true only for a value above 0. Examples: 5L gives 5 and true, "007" gives 7
        /// and true, "-3" gives false but leaves result at -3, and null gives false with 0.
        /// </summary>
        static internal bool TryGetPositiveInt(object value, out int result)
        {
            result = 0;

            if (value == null)
            {
                return false;
            }

            if (value is int intValue)
            {
                result = intValue;
            }
            else if (value is long longValue && longValue <= int.MaxValue)
            {
                result = (int)longValue;
            }
            else if (!int.TryParse(value.ToString(), out result))
            {
                return false;
            }

            return result > 0;
        }
        #endregion Territories App

        #region CLM
        #region CLMSchedule
        /// <summary>
        /// CLM schedules whose language group no longer exists are deleted outright, not expired.
        /// </summary>
        private string FixProblem_CLMLanguages(bool fix)
        {
            var text = string.Empty;

            foreach (var item in MainWindow.CLMSchedulesList.ToList())
            {
                // if the group does not exits
                if (!MainWindow.LanguageGroupsAll.Any(x => x.ID == item.LanguageGroupID))
                {
                    text += $"'GID': {item.LanguageGroupID}{Environment.NewLine}";
                    if (fix)
                    {
                        MainWindow.DeleteSchedule(item.ID);
                    }
                }
            }

            return text;
        }
        #endregion CLMSchedule

        #region CLMAssignments
        /// <summary>
        /// CLM assignments with PersonID 0 or above must match a person here by ID or legacy ID, so
        /// PersonID 0 is always reported. Negative IDs are skipped.
        /// </summary>
        private string FixProblem_CLMAssignments(bool fix)
        {
            var text = string.Empty;

            foreach (var item in MainWindow.CLMAssignmentsList.Where(x => x.PersonID >= 0).ToList())
            {
                // if the person does not exits
                if (!MainWindow.PersonsListHere.Any(a => a.MatchesPersonIDOrID(item.PersonID)))
                {
                    text += $"'Person Name': None{Environment.NewLine}'Person ID': {item.PersonID}{Environment.NewLine}'Date': {item.Date.ToString(MainWindow.Settings.ShortDateFormat)}{Environment.NewLine}'Part': {item.PartType}{Environment.NewLine}";
                    if (fix)
                    {
                        MainWindow.DeleteCLMAssignment(item.ID);
                    }
                }
            }

            return text;
        }
        #endregion CLMAssignments
        #endregion CLM
    }
}
