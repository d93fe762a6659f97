/*
 * Clears the per-record "send to app" flags once data of one type, or of every type, has been
 * refreshed to the app. It also holds the bound state for the app notification and email logs,
 * public speaker sharing, automatic backups, diagnostics and feedback. ResetSendToAppFlags ends by
 * calling BuildDataToSend, so the outgoing data is rebuilt from the flags it just cleared.
 * QueuePublicSpeakerSharingSync and ScheduleLogWrite both start their timer only when it is idle;
 * otherwise they reset a counter, so repeated calls share one running timer. Setters raise change
 * notifications only when the value differs, and they also raise any derived property that reads
 * them, such as ShowAnyPublicSpeakerSharingWarning or CanSendFeedback.
 */
using MicroMvvm;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Threading.Tasks;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Controls;
using System.Net.NetworkInformation;
using ThinkGeo.Core;
using System.Windows.Controls.Primitives;
using NWS_Desktop.UI_Objects;
using System.Xml.Linq;
using NWS_Desktop.Models;
using CsvHelper;
using NWS_Desktop.Helpers;
using ImageResizer;
using NWS_Desktop.DataConnection;
using PublicSpeakerSharing;

public sealed partial class CongregationDataViewModel : ObservableObject
{

    /// <summary>
    /// Clears only the flags of the type named by toRefresh unless isEmpty is true, in which case
    /// every block runs and all types are cleared. Each loop visits only items whose flag is set,
    /// so items that were not pending are left alone. For example, toRefresh = Family with isEmpty
    /// = false removes Family from AppDataTypesToRefreshWithNoItems, clears SendToApp on the
    /// flagged families only, and then rebuilds the data to send.
    /// </summary>
    public void ResetSendToAppFlags(DataTypes toRefresh, bool isEmpty, bool extendAppAuthentication)
    {
        // With isEmpty the whole set of types waiting to refresh with no items is emptied;
        // otherwise only the given type is taken out of it.
        if (isEmpty)
        {
            AppDataTypesToRefreshWithNoItems.Clear();
        }
        else
        {
            AppDataTypesToRefreshWithNoItems.Remove(toRefresh);
        }

        // Congregation, CongregationApp, CongregationSchedule and CongregationTerritory are single
        // objects, so each has one flag to clear rather than a collection to walk.
        if (toRefresh == DataTypes.Congregation || isEmpty)
        {
            Congregation.SendToApp = false;
        }
        if (toRefresh == DataTypes.CongregationApp || isEmpty)
        {
            CongregationApp.SendToApp = false;
        }
        if (toRefresh == DataTypes.CongregationSchedule || isEmpty)
        {
            CongregationSchedule.SendToApp = false;
        }
        if (toRefresh == DataTypes.CongregationTerritory || isEmpty)
        {
            CongregationTerritory.SendToApp = false;
        }

        if (toRefresh == DataTypes.CongregationAnnouncement || isEmpty)
        {
            // Announcements and documents also clear SendNotification here, so a pending
            // notification is dropped together with the send flag. Events and the later types have
            // only SendToApp cleared.
            foreach (var item in CongregationAnnouncements.Where(x => x.SendToApp))
            {
                item.SendToApp = false;
                item.SendNotification = false;
            }
        }
        if (toRefresh == DataTypes.CongregationDocument || isEmpty)
        {
            foreach (var item in CongregationDocuments.Where(x => x.SendToApp))
            {
                item.SendToApp = false;
                item.SendNotification = false;
            }
        }
        if (toRefresh == DataTypes.CongregationEvent || isEmpty)
        {
            foreach (var item in CongregationEvents.Where(x => x.SendToApp))
            {
                item.SendToApp = false;
            }
        }

        if (toRefresh == DataTypes.FieldServiceGroup || isEmpty)
        {
            foreach (var item in FieldServiceGroups.Where(x => x.SendToApp))
            {
                item.SendToApp = false;
            }
        }
        if (toRefresh == DataTypes.OtherGroup || isEmpty)
        {
            foreach (var item in OtherGroups.Where(x => x.SendToApp))
            {
                item.SendToApp = false;
            }
        }

        if (toRefresh == DataTypes.Family || isEmpty)
        {
            foreach (var item in Families.Where(x => x.SendToApp))
            {
                item.SendToApp = false;
            }
        }
        if (toRefresh == DataTypes.PublicSpeakerCongregation || isEmpty)
        {
            foreach (var item in PublicSpeakerCongregations.Where(x => x.SendToApp))
            {
                item.SendToApp = false;
            }
        }
        if (toRefresh == DataTypes.PublicSpeaker || isEmpty)
        {
            // Public speakers are selected and reset through SendToAppPublicSpeaker, not
            // SendToApp.
            foreach (var item in PublicSpeakers.Where(x => x.SendToAppPublicSpeaker))
            {
                item.SendToAppPublicSpeaker = false;
            }
        }
        if (toRefresh == DataTypes.Person || isEmpty)
        {
            // Persons are selected by SendToApp, but what gets cleared is the basic and contact
            // information flags, plus the authentication flag when requested.
            foreach (var item in Persons.Where(x => x.SendToApp))
            {
                // When extendAppAuthentication is false, SendToAppAuthentication keeps its current
                // value and stays pending for a later send.
                if (extendAppAuthentication)
                {
                    item.SendToAppAuthentication = false;
                }

                item.SendToAppBasicInformation = item.SendToAppContactInformation = false;
            }
        }

        if (toRefresh == DataTypes.AwayPeriod || isEmpty)
        {
            foreach (var item in AwayPeriods.Where(x => x.SendToApp))
            {
                item.SendToApp = false;
            }
        }
        if (toRefresh == DataTypes.EmergencyContact || isEmpty)
        {
            foreach (var item in EmergencyContacts.Where(x => x.SendToApp))
            {
                item.SendToApp = false;
            }
        }
        if (toRefresh == DataTypes.PublisherReport || isEmpty)
        {
            foreach (var item in PublisherReports.Where(x => x.SendToApp))
            {
                item.SendToApp = false;
            }
        }

        if (toRefresh == DataTypes.CLMAssignment || isEmpty)
        {
            foreach (var item in CLMAssignments.Where(x => x.SendToApp))
            {
                item.SendToApp = false;
            }
        }
        if (toRefresh == DataTypes.CLMSchedule || isEmpty)
        {
            foreach (var item in CLMSchedules.Where(x => x.SendToApp))
            {
                item.SendToApp = false;
            }
        }

        if (toRefresh == DataTypes.LocalNeed || isEmpty)
        {
            foreach (var item in LocalNeeds.Where(x => x.SendToApp))
            {
                item.SendToApp = false;
            }
        }

        if (toRefresh == DataTypes.WeekendMeetingSchedule || isEmpty)
        {
            foreach (var item in WeekendMeetingSchedules.Where(x => x.SendToApp))
            {
                item.SendToApp = false;
            }
        }
        if (toRefresh == DataTypes.AssignmentWeekend || isEmpty)
        {
            // Weekend and field service assignments share the Assignments collection. Each block
            // filters by assignment type, so resetting one kind leaves the other kind's flags
            // untouched.
            foreach (var item in Assignments.Where(x => HelperMethods.IsPublicOrWeekendAssignment(x.Type) && x.SendToApp))
            {
                item.SendToApp = false;
            }
        }

        if (toRefresh == DataTypes.AssignmentFieldService || isEmpty)
        {
            foreach (var item in Assignments.Where(x => HelperMethods.IsFieldServiceAssignment(x.Type) && x.SendToApp))
            {
                item.SendToApp = false;
            }
        }
        if (toRefresh == DataTypes.FieldServiceMeeting || isEmpty)
        {
            foreach (var item in FieldServiceMeetings.Where(x => x.SendToApp))
            {
                item.SendToApp = false;
            }
        }
        if (toRefresh == DataTypes.FieldServiceLocation || isEmpty)
        {
            foreach (var item in FieldServiceLocations.Where(x => x.SendToApp))
            {
                item.SendToApp = false;
            }
        }

        if (toRefresh == DataTypes.PublicWitnessingLocation || isEmpty)
        {
            foreach (var item in PublicWitnessingLocations.Where(x => x.SendToApp))
            {
                item.SendToApp = false;
            }
        }
        if (toRefresh == DataTypes.PublicWitnessingReservation || isEmpty)
        {
            foreach (var item in PublicWitnessingReservations.Where(x => x.SendToApp))
            {
                item.SendToApp = false;
            }
        }

        if (toRefresh == DataTypes.Duty || isEmpty)
        {
            foreach (var item in Duties.Where(x => x.SendToApp))
            {
                item.SendToApp = false;
            }
        }
        if (toRefresh == DataTypes.MaintenanceTask || isEmpty)
        {
            foreach (var item in MaintenanceTasks.Where(x => x.SendToApp))
            {
                item.SendToApp = false;
            }
        }
        if (toRefresh == DataTypes.Schedule || isEmpty)
        {
            foreach (var item in Schedules.Where(x => x.SendToApp))
            {
                item.SendToApp = false;
            }
        }
        if (toRefresh == DataTypes.Role || isEmpty)
        {
            foreach (var item in Roles.Where(x => x.SendToApp))
            {
                item.SendToApp = false;
            }
        }

        if (toRefresh == DataTypes.COVisitActivity || isEmpty)
        {
            foreach (var item in COVisitActivities.Where(x => x.SendToApp))
            {
                item.SendToApp = false;
            }
        }

        if (toRefresh == DataTypes.Territory || isEmpty)
        {
            foreach (var item in Territories.Where(x => x.SendToApp))
            {
                item.SendToApp = false;
            }

            // A territory refresh also empties AuthoritativeTerritoryAppRefreshIDs, even when no
            // territory had its flag set.
            AuthoritativeTerritoryAppRefreshIDs.Clear();
        }
        if (toRefresh == DataTypes.TerritoryAddress || isEmpty)
        {
            foreach (var item in TerritoryAddresses.Where(x => x.SendToApp))
            {
                item.SendToApp = false;
            }
        }
        if (toRefresh == DataTypes.TerritoryAddressApartment || isEmpty)
        {
            foreach (var item in TerritoryAddressApartments.Where(x => x.SendToApp))
            {
                item.SendToApp = false;
            }
        }
        if (toRefresh == DataTypes.TerritoryAssignment || isEmpty)
        {
            foreach (var item in TerritoryAssignments.Where(x => x.SendToApp))
            {
                item.SendToApp = false;
            }
        }
        if (toRefresh == DataTypes.TerritoryCategory || isEmpty)
        {
            foreach (var item in TerritoryCategories.Where(x => x.SendToApp))
            {
                item.SendToApp = false;
            }
        }
        if (toRefresh == DataTypes.TerritoryArea || isEmpty)
        {
            foreach (var item in TerritoryAreas.Where(x => x.SendToApp))
            {
                item.SendToApp = false;
            }
        }
        if (toRefresh == DataTypes.TerritoryLabel || isEmpty)
        {
            foreach (var item in TerritoryLabels.Where(x => x.SendToApp))
            {
                item.SendToApp = false;
            }
        }
        if (toRefresh == DataTypes.TerritoryCampaign || isEmpty)
        {
            foreach (var item in TerritoryCampaigns.Where(x => x.SendToApp))
            {
                item.SendToApp = false;
            }
        }

        // Runs after every matching flag has been cleared, and runs even when no item matched, so
        // the rebuilt data reflects the reset state.
        BuildDataToSend();
    }
    /// <summary>
    /// Text of the app notifications log, kept in pendingTextO. A notification is raised only when
    /// the text actually changes.
    /// </summary>
    public string AppNotificationsLog
    {
        get => pendingTextO;
        set
        {
            if (pendingTextO != value)
            {
                pendingTextO = value;
                RaisePropertyChanged(nameof(AppNotificationsLog));
            }
        }
    }
    public string GetSharedPersonFirstName()
    {
        // Takes the first person in PersonsListHere whose MatchesPersonIDOrID accepts
        // Settings.SharedPersonID. If there is no such person, an empty string is returned instead
        // of null.
        var me = PersonsListHere.FirstOrDefault(a => a.MatchesPersonIDOrID(Settings.SharedPersonID));
        if (me != null)
        {
            return me.FirstName;
        }

        return string.Empty;
    }

    /// <summary>
    /// The sharing connector is stored in SessionInfo. Assigning it raises a notification only when
    /// a different instance is set.
    /// </summary>
    public FirestoreSharingService PublicSpeakerSharingConnector
    {
        get => SessionInfo; set
        {
            if (SessionInfo != value)
            {
                SessionInfo = value;

                RaisePropertyChanged(nameof(PublicSpeakerSharingConnector));
            }
        }
    }
    public bool ShowAnyPublicSpeakerSharingWarning
    {
        // True only when the user has Edit access to public talk scheduling and at least one of
        // the two warnings is on. With View access the combined warning stays off whatever the two
        // flags hold.
        get => UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit && (ShowPublicSpeakerSharingRequestsWarning || ShowPublicSpeakerSharingCongregationsWarning);
    }
    public bool ShowPublicSpeakerSharingRequestsWarning
    {
        // Stored in HasChanges. The setter also raises ShowAnyPublicSpeakerSharingWarning, because
        // that getter reads this value.
        get => HasChanges;
        set
        {
            if (HasChanges != value)
            {
                HasChanges = value;

                RaisePropertyChanged(nameof(ShowPublicSpeakerSharingRequestsWarning));
                RaisePropertyChanged(nameof(ShowAnyPublicSpeakerSharingWarning));
            }
        }
    }
    public bool ShowPublicSpeakerSharingCongregationsWarning
    {
        // Stored in HasErrors, with the same double notification as the requests warning.
        get => HasErrors;
        set
        {
            if (HasErrors != value)
            {
                HasErrors = value;

                RaisePropertyChanged(nameof(ShowPublicSpeakerSharingCongregationsWarning));
                RaisePropertyChanged(nameof(ShowAnyPublicSpeakerSharingWarning));
            }
        }
    }
    public void UpdatePublicSpeakerRequestWarning()
    {
        // On when any speaker request has ActionRequired set. An empty request list turns the
        // warning off.
        ShowPublicSpeakerSharingRequestsWarning = PublicSpeakerRequestsList.Any(a => a.ActionRequired);
    }

    public (bool Success, string Message) TryStartPublicSpeakerSharing()
    {
        try
        {
            // The service is built with this view model passed in. If construction throws, the
            // exception is logged and returned as a failure message that carries the exception
            // text. On success the message is an empty string.
            PublicSpeakerSharingConnector = new FirestoreSharingService(this);

            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, $"{nameof(TryStartPublicSpeakerSharing)} at {DateTime.Now}", () => $"{nameof(TryStartPublicSpeakerSharing)} at {DateTime.Now}: {ex}", true);

            return (false, $"Secret ID: 0618202422161940\r\nUnable to create public speaker connection.{ex}");
        }
    }

    internal void QueuePublicSpeakerSharingSync()
    {
        // HasPublicSpeakerSharingDataToSend is set only while sharing is enabled, but the timer
        // below is started or reset either way.
        if (CongregationSchedule.PublicSpeakerSharingEnabled)
        {
            HasPublicSpeakerSharingDataToSend = true;
        }

        // If StatusTimer is already running, it is not started a second time; PageIndex is reset
        // to 0 and the method returns.
        if (StatusTimer.IsEnabled)
        {
            PageIndex = 0;
            return;
        }

        StatusTimer.Start();
    }

    public void StopPublicSpeakerSharingSync()
    {
        // Only stops StatusTimer; HasPublicSpeakerSharingDataToSend keeps whatever value it had.
        StatusTimer.Stop();
    }

    /// <summary>
    /// Backup file list, stored in PendingItems. The change check compares list references, so
    /// changing the same list in place raises no notification.
    /// </summary>
    public List<ReportFile> AutomaticBackups
    {
        get => PendingItems;
        set
        {
            if (PendingItems != value)
            {
                PendingItems = value;

                RaisePropertyChanged(nameof(AutomaticBackups));
            }
        }
    }

    public void LoadAutomaticBackups()
    {
        try
        {
            // If loading throws, AutomaticBackups keeps its previous list and the error is shown
            // in a dialog. The dialog is opened through Dispatcher.Invoke so that it runs on the
            // UI thread, owned by the main window.
            AutomaticBackups = DataService.LoadAutomaticBackups();
        }
        catch (Exception ex)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                new MessageBoxWindow($"Failed to list automatic backup files.\r\n\r\n{ex}") { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            });
        }
    }

    /// <summary>
    /// Diagnostics report, stored in syncState, with a notification raised only when a different
    /// object is assigned.
    /// </summary>
    public ProgramRegistration DiagnosticsReport
    {
        get => syncState;
        set
        {
            if (syncState != value)
            {
                syncState = value;

                RaisePropertyChanged(nameof(DiagnosticsReport));
            }
        }
    }
    /// <summary>
    /// The diagnostics connector is kept in DiagnosticsConnector and exposed here under a different
    /// name for binding.
    /// </summary>
    public NWS_Desktop.DataConnection.DiagnosticsConnector DiagnosticsSender
    {
        get => DiagnosticsConnector; set
        {
            if (DiagnosticsConnector != value)
            {
                DiagnosticsConnector = value;

                RaisePropertyChanged(nameof(DiagnosticsSender));
            }
        }
    }

    private (bool Success, string Message) TryStartDiagnosticsSender()
    {
        try
        {
            // The connector is created with this view model and then asked to create its
            // connection. Exceptions thrown on this path are turned into (false, message), and the
            // message includes the exception text.
            DiagnosticsSender = new NWS_Desktop.DataConnection.DiagnosticsConnector(this);

            DiagnosticsSender.CreateDiagnosticsConnectionAsync();

            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            return (false, $"Secret ID: 0512220106231033\r\nFailed to create diagnostics report connection.{ex}");
        }
    }
    public string FeedbackSelectedCountryCode
    {
        // The selected feedback country code is stored in StatusMessage.
        get => StatusMessage;
        set
        {
            if (StatusMessage != value)
            {
                StatusMessage = value;

                RaisePropertyChanged(nameof(FeedbackSelectedCountryCode));
            }
        }
    }
    public string FeedbackRegion
    {
        // The setter assigns pendingTextP directly, without comparing values or raising a change
        // notification.
        get => pendingTextP;
        set
        {
            pendingTextP = value;
        }
    }
    public string FeedbackPositiveText
    {
        get => pendingTextQ;
        set
        {
            if (pendingTextQ != value)
            {
                pendingTextQ = value;

                // CanSendFeedback is raised as well, because its result depends on this text.
                RaisePropertyChanged(nameof(FeedbackPositiveText));
                RaisePropertyChanged(nameof(CanSendFeedback));
            }
        }
    }
    public bool FeedbackAgreeWebsite
    {
        // The website agreement is stored in isSyncReady. Its setter raises CanSendFeedback for
        // the same reason as the text setter.
        get => isSyncReady;
        set
        {
            if (isSyncReady != value)
            {
                isSyncReady = value;

                RaisePropertyChanged(nameof(FeedbackAgreeWebsite));
                RaisePropertyChanged(nameof(CanSendFeedback));
            }
        }
    }
    public bool CanSendFeedback
    {
        get
        {
            // The text must be longer than 10 characters and the agreement must be checked. A
            // 10-character text gives false; an 11-character text with the box checked gives true.
            if (FeedbackPositiveText.Length > 10 && FeedbackAgreeWebsite)
            {
                return true;
            }

            return false;
        }
    }

    public string EmailLog
    {
        // Email log text, stored in pendingTextR.
        get => pendingTextR;
        set
        {
            if (pendingTextR != value)
            {
                pendingTextR = value;

                RaisePropertyChanged(nameof(EmailLog));
            }
        }
    }


    public void AppendEmailLog(string message, EmailResultTypes? result, int? expirationMinutes, Exception ex, bool dryRun, bool subscribersOnly)
    {
        // New messages are put in front, so the newest entry appears first. With EmailLog "A" and
        // message "B", the result is "B", a newline, then "A".
        EmailLog = $"{message}{Environment.NewLine}{EmailLog}";

        // FlagState51 is set before the deferred write is scheduled.
        FlagState51 = true;

        ScheduleLogWrite();
    }

    private void ScheduleLogWrite()
    {
        // Logs a SaveScheduled event that carries the write delay constant and whether
        // ConnectionTimer is already running.
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.SaveScheduled, $"{nameof(AutoSaveTimerTick)} at {DateTime.Now}", () => new RetryDelay<int, bool>(ProgramConstants.WRITE_TO_FILE_DELAY_SECONDS, ConnectionTimer.IsEnabled), false);

        // While ConnectionTimer runs, a new request only resets RetryCount to 0 instead of
        // starting the timer again, so several log changes in a row lead to one scheduled write.
        if (ConnectionTimer.IsEnabled)
        {
            RetryCount = 0;
            return;
        }

        ConnectionTimer.Start();
    }

    public bool HasPendingChanges()
    {
        // True when IsDirty or any one of the listed flags is set; evaluation stops at the first
        // true value. A flag counts toward pending changes only if it appears in this expression.
        return IsDirty || FlagState03 || FlagState04 || FlagState05 || FlagState06 || FlagState07 || FlagState08 || FlagState09 || FlagState10 || FlagState13 || FlagState14 || FlagState16 || FlagState11 || FlagState12 || FlagState17 || FlagState18 || FlagState19 || FlagState20 || FlagState22 || FlagState25 || FlagState26 || FlagState27 || meetingsDirty || FlagState29 || FlagState30 || reservationsDirty || FlagState32 || FlagState33 || FlagState34 || FlagState36 || FlagState37 || territoriesDirty || addressesDirty || FlagState41 || FlagState42 || FlagState43 || FlagState40 || FlagState45 || areasDirty || FlagState46 || FlagState35 || FlagState47 || FlagState48 || FlagState53;
    }
}
