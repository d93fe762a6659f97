/*
 * Startup defaults, a check that the diagnostics sender started, a modal translation reminder,
 * many list-filter predicates, task and shared-person matching, a timer-driven sharing sync, and
 * one save method per collection all live here. Most person predicates end with the same group
 * test: a person passes when their FieldServiceGroupID equals the selected group's ID, or when the
 * selected group's ID is -1, which lets every group through. The sync path has three parts:
 * OnSyncTimerTickAsync counts ticks in AttemptCount, ScheduleSharingSend can push that count to
 * the threshold, and the send runs only when HasSharedDataToSend is set and the connector reports
 * Connected. Each save method passes its collection to the matching FileWriter call, mostly as a
 * ToList copy.
 */
#nullable disable
using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

public sealed partial class CongregationDataViewModel : ObservableObject
{
    #region General

    /// <summary>
    /// IsDirty comes from GetPendingFlag, while every other flag named here ends up true, and
    /// RetryCount starts one below WRITE_TO_FILE_DELAY_SECONDS.
    /// </summary>
    public void InitializeDefaults()
    {
        IsDirty = GetPendingFlag();
        // A chained assignment runs right to left: FlagState52 gets true first, and each
        // assignment passes true on to the next name, so allSet is true. Any flag added to this
        // chain is also set to true.
        bool allSet = FlagState29 = FlagState30 = reservationsDirty = FlagState32 = FlagState33 = FlagState34 = FlagState07 = FlagState08 = FlagState09 = FlagState10 = FlagState11 = FlagState12 = FlagState17 = FlagState18 = FlagState19 = FlagState20 = FlagState21 = FlagState22 = FlagState23 = FlagState24 = FlagState25 = FlagState26 = FlagState35 = FlagState36 = FlagState37 = territoriesDirty = addressesDirty = FlagState41 = FlagState42 = FlagState43 = FlagState40 = areasDirty = FlagState45 = FlagState46 = FlagState47 = FlagState48 = FlagState49 = FlagState53 = FlagState52 = true;
        meetingsDirty = allSet;
        // allSet is always true here, so export, search visibility and these flags all start
        // enabled.
        IsExportEnabled = IsSearchVisible = FlagState01 = FlagState02 = FlagState03 = FlagState04 = FlagState05 = FlagState06 = FlagState13 = FlagState14 = FlagState15 = FlagState16 = FlagState27 = allSet;
        RetryCount = ProgramConstants.WRITE_TO_FILE_DELAY_SECONDS - 1;
    }

    /// <summary>
    /// Neither a false result nor an exception is rethrown, so startup carries on either way. Both
    /// paths log with the same resolved prefix and category.
    /// </summary>
    private void VerifyStartup()
    {
        try
        {
            var (isStarted, failedToStartMessage) = TryStartDiagnosticsSender();

            if (!isStarted)
            {
                // The failure message is appended to the prefix, and no exception object is passed
                // because none was thrown.
                DiagnosticLogger.WriteErrorLog(StringResolver.GetString(-280852861) + failedToStartMessage, null, StringResolver.GetString(-280852755), false);
            }
        }
        catch (Exception ex)
        {
            // Concatenating ex calls its ToString, so the logged text holds the exception type,
            // message and stack trace, and ex is also passed on its own.
            DiagnosticLogger.WriteErrorLog(StringResolver.GetString(-280852861) + ex, ex, StringResolver.GetString(-280852755), false);
        }
    }

    #endregion

    #region Congregation Language Change Reminder

    /// <summary>
    /// ShowDialog blocks until the user closes the window. Setting Owner to the main window keeps
    /// the dialog in front of it, and DataContext = this makes the dialog's bindings resolve
    /// against this view model.
    /// </summary>
    private void ShowTranslationReminder()
    {
        new NWS_Desktop.Views.OtherViews.CustomMessageInformationMedium(ProgramUI.CongregationLanguageChangeReminder, CongregationLanguageUI.ProblemsWithTranslation + "\n\n" + CongregationLanguageUI.Help + "\n" + CongregationLanguageUI.ImproveTranslation, string.Empty)
        {
            Owner = System.Windows.Application.Current.MainWindow,
            DataContext = this
        }.ShowDialog();
    }

    /// <summary>
    /// The == on strings is an ordinal, case-sensitive test of the dictionary key against
    /// Congregation.CountryCode.
    /// </summary>
    private bool IsCurrentCountryEntry(KeyValuePair<string, string> languageCodeAndNameKVP) => languageCodeAndNameKVP.Key == Congregation.CountryCode;
    private bool IsCurrentCountryKey(KeyValuePair<string, string> languageCodeAndNameKVP) => languageCodeAndNameKVP.Key == Congregation.CountryCode;
    private bool IsSameCongregation(PublicSpeakerCongregation psc) => psc.ID == Congregation.ID;
    private bool IsSameCircuit(PublicSpeakerCongregation psc) => psc.CircuitID == CongregationSchedule.CircuitID;
    /// <summary>
    /// A congregation whose CircuitID matches no entry in CircuitsList counts as not disabled. If
    /// several circuits share an ID, only the first is checked.
    /// </summary>
    private bool IsCircuitDisabled(PublicSpeakerCongregation psc) => CircuitsList.FirstOrDefault(c => c.ID == psc.CircuitID)?.Disabled ?? false;
    /// <summary>
    /// This forwards only the circuit ID to the GetCircuitName overload that takes an ID.
    /// </summary>
    private string GetCircuitName(PublicSpeakerCongregation psc) => GetCircuitName(psc.CircuitID);

    #endregion

    #region Person’s public talk requests
    private bool IsRequestFromOtherCongregation(PublicSpeakerRequest req) => req.RequesterCongregationID != Congregation.ID;
    #endregion

    #region Edit Blackout Dates
    /// <summary>
    /// The test is case-insensitive through ToUpper. A non-blank DisplayName containing the text is
    /// enough. Otherwise first name, last name or the digits of the ID are tried. For example, the
    /// search "ann" matches DisplayName "Annie" directly, and with a blank DisplayName it matches
    /// FirstName "Joanna", while "12" matches ID 123.
    /// </summary>
    private bool MatchesPersonSearch(Person p)
    {
        return string.IsNullOrWhiteSpace(p.DisplayName) || !p.DisplayName.ToUpper().Contains(PersonSearchText.ToUpper())
            ? p.FirstName.ToUpper().Contains(PersonSearchText.ToUpper()) || p.LastName.ToUpper().Contains(PersonSearchText.ToUpper()) || p.ID.ToString().Contains(PersonSearchText)
            : true;
    }
    #endregion

    #region Generate People with Date
    /// <summary>
    /// Moved people are excluded, and privilege is not checked.
    /// </summary>
    private bool IsInGroupNotMoved(Person p) => !p.Moved && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    private bool HasPrivilegeInGroup(Person p) => p.Privilege != Privilege.No && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);

    /// <summary>
    /// Active publishers: Active is set and Privilege is anything but No.
    /// </summary>
    private bool IsActivePublisherInGroup(Person p) => p.Active && p.Privilege != Privilege.No && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    /// <summary>
    /// This is the same as the active-publisher test, but it also leaves out anyone marked Regular.
    /// </summary>
    private bool IsActiveIrregularInGroup(Person p) => p.Active && p.Privilege != Privilege.No && !p.Regular && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    private bool IsInactivePublisherInGroup(Person p) => !p.Active && p.Privilege != Privilege.No && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    /// <summary>
    /// Only the UBP privilege passes, so Privilege.No and every other value fail.
    /// </summary>
    private bool IsUnbaptizedPublisherInGroup(Person p) => p.Privilege == Privilege.UBP && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    /// <summary>
    /// Any privilege other than No and UBP passes, which includes E and MS.
    /// </summary>
    private bool IsBaptizedPublisherInGroup(Person p) => p.Privilege != Privilege.No && p.Privilege != Privilege.UBP && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    private bool IsMinisterialServantInGroup(Person p) => p.Privilege == Privilege.MS && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    private bool IsElderOrMinisterialServantInGroup(Person p) => (p.Privilege == Privilege.E || p.Privilege == Privilege.MS) && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    /// <summary>
    /// Gender must be Female, with the same privilege rule as the baptized test above.
    /// </summary>
    private bool IsSisterPublisherInGroup(Person p) => p.Gender == Gender.Female && p.Privilege != Privilege.No && p.Privilege != Privilege.UBP && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    /// <summary>
    /// A person passes with any pioneer status other than None, or with a report in
    /// PublisherReportsList for them, dated in the current local month and year, with AP set. If
    /// today is in March, a March report of this year with AP qualifies, but March of last year
    /// does not. The reports list is copied with ToList on every call, once per person tested.
    /// </summary>
    private bool HasReportsOrPioneerStatus(Person p) => (p.PioneerStatus != PioneerStatusTypes.None || PublisherReportsList.ToList().Any(pr => p.MatchesPersonIDOrID(pr.PersonID) && pr.Date.Month == DateTime.Now.Month && pr.Date.Year == DateTime.Now.Year && pr.AP)) && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    private bool IsRegularPioneerInGroup(Person p) => p.PioneerStatus == PioneerStatusTypes.RegularPioneer && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    private bool IsFieldMissionaryInGroup(Person p) => p.PioneerStatus == PioneerStatusTypes.FieldMissionary && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    private bool IsAssistantInGroup(Person p) => p.GroupResponsibility == GroupResponsibilities.Assistant && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    private bool IsFamilyHeadInGroup(Person p) => p.FamilyHead && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    private bool IsChildInGroup(Person p) => p.Child && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    private bool IsBlindInGroup(Person p) => p.Blind && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    private bool IsDeafInGroup(Person p) => p.Deaf && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    private bool IsIncarceratedInGroup(Person p) => p.Incarcerated && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);

    private bool IsAnointedInGroup(Person p) => p.Anointed && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);

    private bool IsCustomSpiritual2InGroup(Person p) => p.CustomSpiritual2 && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    private bool IsCustomSpiritual4InGroup(Person p) => p.CustomSpiritual4 && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    private bool IsCustomSpiritual7InGroup(Person p) => p.CustomSpiritual7 && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    private bool DoesNotReportHereInGroup(Person p) => p.DoesNotReportHere && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    #endregion
    #region Grid Help Features
    /// <summary>
    /// Only the group test is applied, so with ID -1 every person passes.
    /// </summary>
    private bool IsInGroup(Person p) => p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1;
    private bool IsPublisherInGroup(Person p) => p.Privilege != Privilege.No && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    private bool IsActiveNonRegularInGroup(Person p) => p.Active && p.Privilege != Privilege.No && !p.Regular && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    /// <summary>
    /// This is the inverse of the publisher test: only people with Privilege.No pass.
    /// </summary>
    private bool IsNotPublisherInGroup(Person p) => p.Privilege == Privilege.No && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    private bool IsBaptizedMemberInGroup(Person p) => p.Privilege != Privilege.No && p.Privilege != Privilege.UBP && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    private bool IsElderInGroup(Person p) => p.Privilege == Privilege.E && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    private bool IsMinisterialServantOnlyInGroup(Person p) => p.Privilege == Privilege.MS && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    private bool IsElderOrMinisterialMemberInGroup(Person p) => (p.Privilege == Privilege.E || p.Privilege == Privilege.MS) && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);

    private bool IsPioneerOrReportedThisMonth(Person p) => (p.PioneerStatus != PioneerStatusTypes.None || PublisherReportsList.ToList().Any(pr => p.MatchesPersonIDOrID(pr.PersonID) && pr.Date.Month == DateTime.Now.Month && pr.Date.Year == DateTime.Now.Year && pr.AP)) && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    private bool IsRegularPioneerInSelectedGroup(Person p) => p.PioneerStatus == PioneerStatusTypes.RegularPioneer && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    private bool IsSpecialPioneerInGroup(Person p) => p.PioneerStatus == PioneerStatusTypes.SpecialPioneer && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);

    private bool IsOverseerInGroup(Person p) => p.GroupResponsibility == GroupResponsibilities.Overseer && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    private bool IsAssistantInSelectedGroup(Person p) => p.GroupResponsibility == GroupResponsibilities.Assistant && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    /// <summary>
    /// The ElderlyInfirm flag decides the match, limited by the group test.
    /// </summary>
    private bool IsElderlyOrInfirmInGroup(Person p) => p.ElderlyInfirm && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    private bool IsBlindInSelectedGroup(Person p) => p.Blind && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    private bool IsDeafInSelectedGroup(Person p) => p.Deaf && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    private bool HasCustomInformation1InGroup(Person p) => p.CustomInformation1 && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    private bool IsAnointedInSelectedGroup(Person p) => p.Anointed && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    private bool HasKingdomHallKeyInGroup(Person p) => p.KingdomHallKey && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    private bool IsCustomSpiritual1InGroup(Person p) => p.CustomSpiritual1 && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    private bool IsCustomSpiritual3InGroup(Person p) => p.CustomSpiritual3 && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    private bool IsCustomSpiritual4InSelectedGroup(Person p) => p.CustomSpiritual4 && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    private bool IsCustomSpiritual6InGroup(Person p) => p.CustomSpiritual6 && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    private bool DoesNotReportHereInSelectedGroup(Person p) => p.DoesNotReportHere && (p.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1);
    #endregion
    #region CLM Assignments
    /// <summary>
    /// This empties the in-memory list only. Nothing reaches disk until SaveCLMAssignments runs.
    /// </summary>
    void ClearCLMAssignments()
    {
        CLMAssignments.Clear();
    }
    #endregion

    #region Self Assigned Tasks

    /// <summary>
    /// When MyPerson is null, every task fails. Otherwise a task passes if MyPerson is one of its
    /// assignees, or assigned it, or if PersonIDs is empty, so tasks with no assignees show for
    /// everyone.
    /// </summary>
    private bool IsTaskAssignedToMe(UserTask ut) => MyPerson != null && (ut.PersonIDs.Any(id => MyPerson.MatchesPersonIDOrID(id)) || MyPerson.MatchesPersonIDOrID(ut.AssignedByPersonID) || ut.PersonIDs.Count == 0);

    #endregion

    #region Miscellaneous 
    /// <summary>
    /// Unlike IsTaskAssignedToMe, completed tasks, tasks MyPerson only assigned, and tasks with no
    /// assignees are all left out.
    /// </summary>
    private bool IsPendingTaskForMe(UserTask ut) => !ut.Completed && MyPerson != null && ut.PersonIDs.Any(id => MyPerson.MatchesPersonIDOrID(id));

    /// <summary>
    /// The year and day are fixed, so only the month affects the result. monthNumber must be 1 to
    /// 12, or the DateTime constructor throws ArgumentOutOfRangeException. For example, 3 gives the
    /// full month name in ProgramLanguageCultureInfo, such as "March" under an English culture.
    /// </summary>
    private KeyValuePair<int, string> GetMonthNameEntry(int monthNumber) => new KeyValuePair<int, string>(monthNumber, new DateTime(2000, monthNumber, 1).ToString("MMMM", ProgramLanguageCultureInfo));
    #endregion

    #region Shared Congregation Persons
    /// <summary>
    /// When DisplayLastNameFirstName is off, the label is built from the ID in first-then-last
    /// format. When it is on, the shared person's own FullNameReverse is used.
    /// </summary>
    private string GetSharedPersonDisplayName(SharedPerson sp) => !Settings.DisplayLastNameFirstName ? GetPersonLabel(sp.ID, NameFormat.FirstNameLastName, false) : sp.FullNameReverse;

    private void UpdateUnmatchedSharedPersons()
    {
        // When the local persons failed to load, the list is left empty. Together with the flag
        // check below, this leaves every shared person matched rather than marking all of them
        // unmatched.
        var persons = SharingPersonsLoadedSuccessfully ? Persons.Where(p => !p.Moved).ToList() : new List<Person>();
        foreach (SharedPerson sharedPerson in SharedPersons)
        {
            // A shared person is unmatched only if loading succeeded and no local person who has
            // not moved matches their ID.
            sharedPerson.IsUnmatched = SharingPersonsLoadedSuccessfully && !persons.Any(p => p.MatchesPersonIDOrID(sharedPerson.ID));
        }
    }

    #endregion

    #region Sharing Sync

    /// <summary>
    /// Counts ticks of the sync delay and sends the shared data once the count reaches the delay.
    /// </summary>
    private async void OnSyncTimerTickAsync(object sender, EventArgs e)
    {
        // Each tick adds one, and the method returns until the count reaches
        // SEND_SHARING_DATA_DELAY_SECONDS.
        AttemptCount++;
        if (AttemptCount < ProgramConstants.SEND_SHARING_DATA_DELAY_SECONDS)
        {
            return;
        }

        // The counter is reset and the timer stopped before any send, so no further ticks arrive
        // until something restarts RefreshTimer.
        AttemptCount = 0;
        RefreshTimer.Stop();
        if (HasSharedDataToSend && SharingConnector1?.SharingStatus == SharingStatusTypes.Connected)
        {
            // The pending flag is cleared before the await, so changes made during the send can
            // set it again for a later sync.
            HasSharedDataToSend = false;
            // The sync runs on the thread pool and its returned tuple is not used. Because the
            // method is async void, an exception from the awaited task is not returned to a
            // caller.
            await Task.Run(SyncSharedDataAsync);
        }
    }

    Task<(string options, SharingStatusTypes status)> SyncSharedDataAsync()
    {
        // Only the congregation ID is passed, and the other two arguments are null.
        return SharingConnector1.SyncAllSharedData(Congregation.ID, null, null);
    }

    private object GetSharingStatus()
    {
        // Any entry in lastChangeTicksBySource counts as pending changes.
        var hasChanges = lastChangeTicksBySource.Count > 0;
        // With no connector, the whole ?. chain yields null, so the status text is null rather
        // than a status name.
        return new DeferredSourceStatus<bool, string>(hasChanges, SharingConnector1?.SharingStatus.ToString());
    }

    private void ScheduleSharingSend()
    {
        // The send is only brought forward while the timer is running and there is data to send.
        // Otherwise the counter is left alone.
        var syncEnabled = RefreshTimer.IsEnabled && HasSharedDataToSend;
        if (syncEnabled)
        {
            // Setting the counter to the threshold makes the next tick send at once. With a delay
            // of 5, the count becomes 6 on the next tick, fails the "< 5" check, and the send goes
            // ahead.
            AttemptCount = ProgramConstants.SEND_SHARING_DATA_DELAY_SECONDS;
        }
    }
    #endregion

    #region Save To Disk
    /// <summary>
    /// The whole Congregation object goes straight to the writer, with no copy.
    /// </summary>
    void SaveCongregation()
    {
        FileWriter.WriteCongregation(Congregation);
    }

    void SaveCongregationApp()
    {
        FileWriter.WriteCongregationApp(CongregationApp);
    }

    void SaveCongregationSchedule()
    {
        FileWriter.WriteCongregationSchedule(CongregationSchedule);
    }

    void SaveCongregationTerritory()
    {
        FileWriter.WriteCongregationTerritory(CongregationTerritory);
    }
    void SaveCongregationEvents()
    {
        // ToList hands the writer a separate list, so edits to the collection after this call do
        // not change what is written.
        FileWriter.WriteCongregationEvents(CongregationEvents.ToList());
    }
    void SaveCongregationAnnouncements()
    {
        FileWriter.WriteCongregationAnnouncements(CongregationAnnouncements.ToList());
    }
    void SaveCongregationDocuments()
    {
        FileWriter.WriteCongregationDocuments(CongregationDocuments.ToList());
    }
    void SaveCongregationFieldServiceReports()
    {
        FileWriter.WriteCongregationFieldServiceReports(CongregationFieldServiceReports.ToList());
    }
    internal void SaveFieldServiceGroups()
    {
        FileWriter.WriteFieldServiceGroups(FieldServiceGroups.ToList());
    }
    internal void SaveOtherGroups()
    {
        FileWriter.WriteOtherGroups(OtherGroups.ToList());
    }
    internal void SaveCircuits()
    {
        FileWriter.WriteCircuits(Circuits.ToList());
    }
    internal void SavePublicSpeakerCongregations()
    {
        FileWriter.WritePublicSpeakerCongregations(PublicSpeakerCongregations.ToList());
    }
    internal void SavePublicSpeakers()
    {
        FileWriter.WritePublicSpeakers(PublicSpeakers.ToList());
    }
    void SavePublicSpeakerRequestExports()
    {
        // This writes the PublicSpeakerRequests1 collection through its own writer method,
        // separate from PublicSpeakerRequests below.
        FileWriter.WritePublicSpeakerRequests1(PublicSpeakerRequests1.ToList());
    }
    internal void SavePublicSpeakerRequests()
    {
        FileWriter.WritePublicSpeakerRequests(PublicSpeakerRequests.ToList());
    }
    void SaveMeetingAttendanceRecords()
    {
        FileWriter.WriteMeetingAttendanceRecords(MeetingAttendanceRecords.ToList());
    }
    void SaveLiteratureRequests()
    {
        FileWriter.WriteLiteratureRequests(LiteratureRequests.ToList());
    }
    void SaveLiteratureItems()
    {
        // Inbuilt items are filtered out, so only items without the Inbuilt flag are written.
        FileWriter.WriteLiteratureItems(LiteratureItems.Where(i => !i.Inbuilt).ToList());
    }
    internal void SavePersons()
    {
        // The full list is written, including people marked Moved.
        FileWriter.WritePersons(Persons.ToList());
    }
    void SaveAwayPeriods()
    {
        FileWriter.WriteAwayPeriods(AwayPeriods.ToList());
    }
    internal void SaveEmergencyContacts()
    {
        FileWriter.WriteEmergencyContacts(EmergencyContacts.ToList());
    }
    internal void SaveFamilies()
    {
        FileWriter.WriteFamilies(Families.ToList());
    }
    void SaveCLMSchedules()
    {
        FileWriter.WriteCLMSchedules(CLMSchedules.ToList());
    }
    void SaveCLMAssignments()
    {
        FileWriter.WriteCLMAssignments(CLMAssignments.ToList());
    }
    internal void SaveLocalNeeds()
    {
        FileWriter.WriteLocalNeeds(LocalNeeds.ToList());
    }
    internal void SaveWeekendMeetingSchedules()
    {
        FileWriter.WriteWeekendMeetingSchedules(WeekendMeetingSchedules.ToList());
    }
    internal void SaveAssignments()
    {
        FileWriter.WriteAssignments(Assignments.ToList());
    }
    internal void SaveDuties()
    {
        FileWriter.WriteDuties(Duties.ToList());
    }
    internal void SaveFieldServiceLocations()
    {
        FileWriter.WriteFieldServiceLocations(FieldServiceLocations.ToList());
    }
    void SaveFieldServiceMeetings()
    {
        FileWriter.WriteFieldServiceMeetings(FieldServiceMeetings.ToList());
    }
    void SaveFieldServiceTemplates()
    {
        FileWriter.WriteFieldServiceTemplates(FieldServiceTemplates.ToList());
    }
    void SavePublicWitnessingLocations()
    {
        FileWriter.WritePublicWitnessingLocations(PublicWitnessingLocations.ToList());
    }
    #endregion
}
