/*
 * Sends the congregation data the user has selected to a mobile app service, and can also push
 * notifications about it. Every command reads the selection rows in
 * congregationData.AppDataToSendSummary. SendAllData runs four senders in a fixed order: general
 * data, persons, territories, then territory assignments with public witnessing reservations. It
 * stops at the first one that returns false. Notifications are built only for small sends and are
 * pushed only after the data send succeeds. Any exception is appended to AppConnector.ErrorMessage
 * and sets the status to Error, and a non-blank error message disables both send commands.
 */
using MicroMvvm;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using UI_Objects = NWS_Desktop.UI_Objects;

namespace PublicSpeakerSharing
{
    internal sealed partial class AppDataSendViewModel : ObservableObject
    {
        #region Fields
        /// <summary>
        /// Single source for every list, setting, UI string and the app connector used here. It is
        /// set once in the constructor and never replaced.
        /// </summary>
        private readonly CongregationDataViewModel congregationData;
        /// <summary>
        /// Backing field for Notifications. Each send assigns a new collection rather than clearing
        /// this one, so bindings are notified through the setter.
        /// </summary>
        private ObservableCollection<PushNotificationItem> notifications = new ObservableCollection<PushNotificationItem>();
        #endregion

        #region Constructor
        /// <summary>
        /// Stores the shared congregation view model. Nothing is loaded or sent until a command
        /// runs.
        /// </summary>
        public AppDataSendViewModel(CongregationDataViewModel congregationData)
        {
            this.congregationData = congregationData;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Shared by every serialization call in this class. Ignoring default values leaves out
        /// properties that hold their type's default, such as 0, false or null, so the app receives
        /// only the fields that carry a value.
        /// </summary>
        private static readonly Newtonsoft.Json.JsonSerializerSettings serializerSettings = new Newtonsoft.Json.JsonSerializerSettings
        {
            DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Ignore
        };
        /// <summary>
        /// Shows the error text whenever the connector's ErrorMessage is non-blank, otherwise the
        /// notifications text. The property is computed, so each send command raises its change
        /// notification itself once it finishes.
        /// </summary>
        public string NotificationsHeading => !string.IsNullOrWhiteSpace(congregationData.AppConnector.ErrorMessage) ? congregationData.ProgramUI.Error : congregationData.ProgramUI.Notifications;
        public ObservableCollection<PushNotificationItem> Notifications
        {
            get
            {
                return notifications;
            }
            set
            {
                // The reference check skips notification when the same collection is assigned
                // again. A new collection refreshes the list, the pending count and the heading
                // together.
                if (notifications != value)
                {
                    notifications = value;
                    RaisePropertyChanged(nameof(Notifications));
                    RaisePropertyChanged(nameof(NotificationsToSendCount));
                    RaisePropertyChanged(nameof(NotificationsHeading));
                }
            }
        }
        /// <summary>
        /// True when the current collection is empty, including after a send that built no
        /// notifications.
        /// </summary>
        public bool ShowNone => Notifications.Count == 0;
        /// <summary>
        /// Same selection test used by the send commands' CanExecute, but without the error-message
        /// condition.
        /// </summary>
        public bool CanSendToApp => congregationData.AppDataToSendSummary.Any(a => a.IsSelected);
        /// <summary>
        /// Adds the Count of every selected summary row. For example, two selected rows with counts
        /// 120 and 200 give 320. The send command applies its 300 threshold to this same sum.
        /// </summary>
        public int DataToSendCount => congregationData.AppDataToSendSummary.Where(a => a.IsSelected).Sum(a => a.Count);
        /// <summary>
        /// An item counts as pending while its Result is blank. PushNotifications fills Result with
        /// the sent or failed text, which takes the item out of this count.
        /// </summary>
        public int NotificationsToSendCount => Notifications.Count(a => string.IsNullOrWhiteSpace(a.Result));
        /// <summary>
        /// The getter creates a new RelayCommand each time it is read. It can run only when at
        /// least one row is selected and no error message is present.
        /// </summary>
        public ICommand SendWithNotifications => new RelayCommand(async () =>
        {
            // Starts from an empty list so results from a previous run are not shown. If the
            // threshold below is exceeded, the list stays empty.
            Notifications = new ObservableCollection<PushNotificationItem>();
            try
            {
                // Notifications are built only when the selected counts add up to 300 or less. For
                // example, rows of 120 and 200 give 320, so the data is still sent but no
                // notifications are created or pushed.
                if (congregationData.AppDataToSendSummary.Where(a => a.IsSelected).Sum(a => a.Count) <= 300) Notifications = AppNotificationsCreator.CreateNotifications(congregationData);
                // Push runs only after SendAllData returns true. SendAllData throws when selected
                // types are still waiting, which lands in the catch, so no push happens in that
                // case either.
                if (await SendAllData()) await PushNotifications();
            }
            catch (Exception ex)
            {
                // Appends the full exception text after a line break. Because ErrorMessage is now
                // non-blank, both send commands stay disabled and the heading switches to the
                // error text.
                congregationData.AppConnector.ErrorMessage += $"{Environment.NewLine}{ex}";
                congregationData.AppConnector.AppStatus = UI_Objects.Enums.AppStatus.Error;
            }
            // Raised after success or failure alike, because the heading depends on ErrorMessage,
            // which the connector or the catch block may have changed.
            RaisePropertyChanged(nameof(NotificationsHeading));
        }, () => congregationData.AppDataToSendSummary.Any(a => a.IsSelected) && string.IsNullOrWhiteSpace(congregationData.AppConnector.ErrorMessage));
        /// <summary>
        /// Same flow as SendWithNotifications but sends data only. Notifications is still reset to
        /// an empty list, so earlier results disappear.
        /// </summary>
        public ICommand SendWithoutNotifications => new RelayCommand(async () =>
        {
            Notifications = new ObservableCollection<PushNotificationItem>();
            try
            {
                await SendAllData();
            }
            catch (Exception ex)
            {
                congregationData.AppConnector.ErrorMessage += $"{Environment.NewLine}{ex}";
                congregationData.AppConnector.AppStatus = UI_Objects.Enums.AppStatus.Error;
            }
            RaisePropertyChanged(nameof(NotificationsHeading));
        }, () => congregationData.AppDataToSendSummary.Any(a => a.IsSelected) && string.IsNullOrWhiteSpace(congregationData.AppConnector.ErrorMessage));
        /// <summary>
        /// Asks the congregation view model to rebuild the summary rows that the other commands
        /// read.
        /// </summary>
        public ICommand RefreshAppDataToSendSummary => new RelayCommand(() => congregationData.BuildDataToSend());
        public ICommand ClearAppData => new RelayCommand(() =>
        {
            // The confirmation dialog binds to this view model. ShowDialog returns a nullable
            // bool.
            var dialogResult = new NoticeDialog(congregationData.ProgramUI.AreYouSure, string.Empty, string.Empty)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();

            // Only an explicit true proceeds; false and null both cancel.
            if (true == dialogResult)
            {
                // Takes a list copy of the selected rows first, so the loop does not enumerate the
                // summary while the resets run.
                foreach (var selectedItem in congregationData.AppDataToSendSummary.Where(a => a.IsSelected).ToList())
                {
                    // Resets send flags one selected type at a time, passing false and true as the
                    // other send paths in this class do for single types.
                    congregationData.ResetSendToAppFlags(selectedItem.Type, false, true);
                }
            }
        }, () => congregationData.AppDataToSendSummary.Any(a => a.IsSelected));
        /// <summary>
        /// Enabled whenever the summary has any rows, selected or not.
        /// </summary>
        public ICommand ClearAllAppData => new RelayCommand(() =>
        {
            var dialogResult = new NoticeDialog(congregationData.ProgramUI.AreYouSure, string.Empty, string.Empty)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();

            if (true == dialogResult)
            {
                // One call starting from the Congregation type, with true as the second argument
                // where the per-type clear passes false.
                congregationData.ResetSendToAppFlags(NWS_Desktop.UI_Objects.Enums.DataTypes.Congregation, true, true);
            }
        }, () => congregationData.AppDataToSendSummary.Count > 0);
        /// <summary>
        /// Entries sharing an ID are one message to many devices: each group is sent once with its
        /// device tokens joined by commas, and every entry of it is marked sent or failed.
        /// </summary>
        private async System.Threading.Tasks.Task PushNotifications()
        {
            // The groups are materialized before the first await, so the grouping is fixed for the
            // whole loop. For example, three entries with ID "A" and tokens t1, t2 and t3 produce
            // one call carrying "t1,t2,t3".
            foreach (var group in Notifications.GroupBy(a => a.ID).ToList())
            {
                // The message content comes from the group's first entry. Any non-null result
                // counts as sent and null counts as failed, and that outcome is applied to every
                // entry in the group.
                var result = await congregationData.AppConnector.SendNotifications(congregationData.Settings.AppServerID, group.First(), string.Join(",", group.Select(a => a.DeviceToken)));
                foreach (var item in group)
                    item.Result = result != null ? congregationData.ProgramUI.Sent : congregationData.ProgramUI.SendFail;
            }
            // Raised once after all groups, so the pending count drops to zero once every item has
            // a Result.
            RaisePropertyChanged(nameof(NotificationsToSendCount));
        }
        private async System.Threading.Tasks.Task<bool> SendAllData()
        {
            // Copies the selected rows into new AppDataToSend objects, so every sender below works
            // from the same fixed snapshot even if the summary changes during the awaits.
            var SelectedAppData = congregationData.AppDataToSendSummary
                .Where(a => a.IsSelected)
                .Select(a => new AppDataToSend { Type = a.Type, Count = a.Count, IsSelected = true })
                .ToList();

            // Short-circuit order matters: a false from one sender skips the rest. Sets status
            // Error and returns false without adding a message or throwing.
            if (!await SendData(SelectedAppData) || !await SendPersonData(SelectedAppData) || !await SendTerritoryData(SelectedAppData) || !await SendTerritoryAssignments(SelectedAppData))
            {
                congregationData.AppConnector.AppStatus = UI_Objects.Enums.AppStatus.Error;
                return false;
            }

            // After all sends, any summary row whose type was in the snapshot is treated as still
            // waiting to be sent.
            var RemainingTypes = congregationData.AppDataToSendSummary
                .Where(a => SelectedAppData.Any(s => s.Type == a.Type))
                .Select(a => a.Type)
                .ToList();

            if (RemainingTypes.Count > 0)
            {
                // Throws so the command's catch records the message and sets Error. The message
                // lists the remaining types joined with the resolved separator string.
                throw new InvalidOperationException(congregationData.ProgramUI.DataWaitingToSend + StringResolver.GetString(-280916254) + string.Join(StringResolver.GetString(-280914452), RemainingTypes));
            }

            return true;
        }
        /// <summary>
        /// Collects one payload per selected data type in appData, along with optional custom log
        /// text. Everything then goes to the connector in a single SendStandardAppData call. Most
        /// types need both IsSelected and Count above zero, but announcements, documents, events
        /// and CO visit activities need only IsSelected.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> SendData(List<AppDataToSend> appDataList)
        {
            Dictionary<UI_Objects.Enums.DataTypes, object> appData = new();
            Dictionary<UI_Objects.Enums.DataTypes, string> logMessages = new();

            if (appDataList.Any(a => a.Count > 0 && a.IsSelected && a.Type == UI_Objects.Enums.DataTypes.Congregation))
            {
                // A single serialized object, not a list, so its log count below is 1.
                var congregationObject = DataExportHelper.SerializeObjectOrEmpty(congregationData.Congregation, serializerSettings, DataExportHelper.PersonFieldNames);
                appData[UI_Objects.Enums.DataTypes.Congregation] = congregationObject;
            }

            if (appDataList.Any(a => a.Count > 0 && a.IsSelected && a.Type == UI_Objects.Enums.DataTypes.CongregationApp))
            {
                var congregationAppObject = DataExportHelper.SerializeObjectOrEmpty(congregationData.CongregationApp, serializerSettings, DataExportHelper.AssignmentFieldNames);
                appData[UI_Objects.Enums.DataTypes.CongregationApp] = congregationAppObject;
            }

            if (appDataList.Any(a => a.Count > 0 && a.IsSelected && a.Type == UI_Objects.Enums.DataTypes.CongregationSchedule))
            {
                var congregationScheduleObject = DataExportHelper.SerializeObjectOrEmpty(congregationData.CongregationSchedule, serializerSettings, DataExportHelper.CongregationFieldNames);
                appData[UI_Objects.Enums.DataTypes.CongregationSchedule] = congregationScheduleObject;
            }

            if (appDataList.Any(a => a.Count > 0 && a.IsSelected && a.Type == UI_Objects.Enums.DataTypes.CongregationTerritory))
            {
                var congregationTerritoryObject = DataExportHelper.SerializeObjectOrEmpty(congregationData.CongregationTerritory, serializerSettings, DataExportHelper.TerritoryFieldNames);
                appData[UI_Objects.Enums.DataTypes.CongregationTerritory] = congregationTerritoryObject;
            }

            if (appDataList.Any(a => a.IsSelected && a.Type == UI_Objects.Enums.DataTypes.CongregationAnnouncement))
            {
                // Sent whenever selected, even with a Count of zero.
                appData[UI_Objects.Enums.DataTypes.CongregationAnnouncement] = congregationData.CongregationAnnouncementsList.ToList();
            }

            if (appDataList.Any(a => a.IsSelected && a.Type == UI_Objects.Enums.DataTypes.CongregationDocument))
            {
                // Documents with neither a link nor an attachment download URL are left out.
                appData[UI_Objects.Enums.DataTypes.CongregationDocument] = congregationData.CongregationDocumentsList.Where(a => !string.IsNullOrWhiteSpace(a.Link) || !string.IsNullOrWhiteSpace(a.AttachmentDownloadURL)).ToList();
            }

            if (appDataList.Any(a => a.IsSelected && a.Type == UI_Objects.Enums.DataTypes.CongregationEvent))
            {
                // Events without a StartDate are dropped before serialization.
                appData[UI_Objects.Enums.DataTypes.CongregationEvent] = DataExportHelper.SerializeNonNullItems(congregationData.CongregationEventsList.Where(a => a.StartDate.HasValue).ToList(), serializerSettings, null);
            }

            if (appDataList.Any(a => a.Count > 0 && a.IsSelected && a.Type == UI_Objects.Enums.DataTypes.FieldServiceGroup))
            {
                appData[UI_Objects.Enums.DataTypes.FieldServiceGroup] = DataExportHelper.SerializeNonNullItems(congregationData.FieldServiceGroupsList.ToList(), serializerSettings, null);
            }

            if (appDataList.Any(a => a.Count > 0 && a.IsSelected && a.Type == UI_Objects.Enums.DataTypes.OtherGroup))
            {
                appData[UI_Objects.Enums.DataTypes.OtherGroup] = DataExportHelper.SerializeNonNullItems(congregationData.OtherGroupsList.ToList(), serializerSettings, null);
            }

            if (appDataList.Any(a => a.Count > 0 && a.IsSelected && a.Type == UI_Objects.Enums.DataTypes.Family))
            {
                appData[UI_Objects.Enums.DataTypes.Family] = DataExportHelper.SerializeNonNullItems(congregationData.FamiliesList.ToList(), serializerSettings, null);
            }

            // Cutoff at midnight six days before today. For a run on the 10th it is the 4th at
            // 00:00. Assignment, schedule, meeting and activity filters below keep items on or
            // after it.
            DateTime ItemsSentAfter = DateTime.Now.AddDays(-6).Date;

            // Built once and reused twice: for speaker congregation IDs and for the weekend
            // assignment payload.
            var LocalTalkAssignments = DataExportHelper.CreateLocalTalkAssignments(congregationData);
            // Collects the congregations linked to public talks from the cutoff onward: incoming
            // speakers' congregations, congregations receiving outgoing away talks, and speakers
            // in the local talk assignments. Blank IDs are skipped and duplicates merge in the
            // set.
            var ComingSpeakerCongregationIDs = new HashSet<string>(congregationData.AssignmentsList
                    .Where(a => a.Date.Date >= ItemsSentAfter && a.Type == UI_Objects.Enums.AssignmentTypes.PublicTalk && !string.IsNullOrWhiteSpace(a.PublicSpeakerCongregationID))
                    .Select(a => a.PublicSpeakerCongregationID));
            ComingSpeakerCongregationIDs.UnionWith(congregationData.AssignmentsList
                .Where(a => a.Date.Date >= ItemsSentAfter && a.Type == UI_Objects.Enums.AssignmentTypes.AwayPublicTalk && !string.IsNullOrWhiteSpace(a.OutgoingTalkCongregationID))
                .Select(a => a.OutgoingTalkCongregationID));
            ComingSpeakerCongregationIDs.UnionWith(LocalTalkAssignments.Where(a => !string.IsNullOrWhiteSpace(a.PublicSpeakerCongregationID)).Select(a => a.PublicSpeakerCongregationID));

            // Also triggered by a weekend assignment selection. Either way the payload is stored
            // under the PublicSpeakerCongregation key and holds only congregations in the set
            // above.
            if (appDataList.Any(a => a.Count > 0 && a.IsSelected && (a.Type == UI_Objects.Enums.DataTypes.PublicSpeakerCongregation || a.Type == UI_Objects.Enums.DataTypes.AssignmentWeekend)))
            {
                appData[UI_Objects.Enums.DataTypes.PublicSpeakerCongregation] = DataExportHelper.SerializeNonNullItems(congregationData.PublicSpeakerCongregationsList.Where(a => ComingSpeakerCongregationIDs.Contains(a.ID)).ToList(), serializerSettings, null);
            }

            if (appDataList.Any(a => a.Count > 0 && a.IsSelected && a.Type == UI_Objects.Enums.DataTypes.PublicSpeaker))
            {
                // Only speakers that IsSpeakerRecentlyActive accepts are sent, using the basic
                // information field list.
                var PublicSpeakers = congregationData.PublicSpeakersList.Where(a => congregationData.IsSpeakerRecentlyActive(a)).ToList();
                List<object> PublicSpeakerAppObjects = DataExportHelper.SerializeNonNullItems(PublicSpeakers, serializerSettings, DataExportHelper.GetFieldNames(UI_Objects.Enums.PersonInfoCategory.BasicInformation));
                appData[UI_Objects.Enums.DataTypes.PublicSpeaker] = PublicSpeakerAppObjects;
            }

            if (appDataList.Any(a => a.Count > 0 && a.IsSelected && a.Type == UI_Objects.Enums.DataTypes.EmergencyContact))
            {
                // Either app setting enables emergency contacts. Otherwise an empty list is still
                // stored, so the type is logged with a count of 0.
                if (congregationData.CongregationApp.AppShowMyEmergencyContacts || congregationData.CongregationApp.AppShowPublisherInformationEmergencyContactInformation)
                {
                    appData[UI_Objects.Enums.DataTypes.EmergencyContact] = DataExportHelper.SerializeNonNullItems(congregationData.EmergencyContactsList.Where(a => !congregationData.IsPersonalInfoRemovedFromApp(a.PersonID)).ToList(), serializerSettings, null);
                }
                else
                {
                    appData[UI_Objects.Enums.DataTypes.EmergencyContact] = new List<object>();
                }
            }

            if (appDataList.Any(a => a.Count > 0 && a.IsSelected && a.Type == UI_Objects.Enums.DataTypes.AwayPeriod))
            {
                if (congregationData.CongregationApp.AppAllowAwayPeriods)
                {
                    // Keeps only away periods that end after today, for people whose personal info
                    // is not removed from the app.
                    appData[UI_Objects.Enums.DataTypes.AwayPeriod] = DataExportHelper.SerializeNonNullItems(congregationData.AwayPeriodsList.Where(a => !congregationData.IsPersonalInfoRemovedFromApp(a.PersonID) && a.ToDate.Date > DateTime.Now.Date).ToList(), serializerSettings, null);
                }
                else
                {
                    appData[UI_Objects.Enums.DataTypes.AwayPeriod] = new List<object>();
                }
            }

            if (appDataList.Any(a => a.Count > 0 && a.IsSelected && a.Type == UI_Objects.Enums.DataTypes.PublisherReport))
            {
                List<PublisherReport> PublisherReportsToSend = new List<PublisherReport>();

                // Any of the three view or history settings sends every matching report.
                // Submit-only sends just the latest report per person. With none of these
                // settings, the list stays empty. A report matches when the user is an
                // administrator or passes the access rule, the person's info is not removed, the
                // date is not in the future, and it is either shared in ministry or has remarks.
                if (congregationData.CongregationApp.AppShowMyFieldServiceHistory || congregationData.CongregationApp.AppShowPublisherInformationSubmitReports || congregationData.CongregationApp.AppShowPublisherInformationViewReports)
                {
                    PublisherReportsToSend = congregationData.PublisherReportsList.Where(a => (congregationData.UserAccess.IsCongregationAdministrator || AccessRules.CanAccessPublisherReport(congregationData, a)) && !congregationData.IsPersonalInfoRemovedFromApp(a.PersonID) && a.Date <= DateTime.Now && (a.SharedInMinistry || a.Remarks != string.Empty)).ToList();
                }
                else if (congregationData.CongregationApp.AppAllowSubmitReport)
                {
                    // Groups by person and keeps the report with the latest Date. A person with
                    // reports for two months contributes only the later one.
                    PublisherReportsToSend = congregationData.PublisherReportsList.Where(a => (congregationData.UserAccess.IsCongregationAdministrator || AccessRules.CanAccessPublisherReport(congregationData, a)) && !congregationData.IsPersonalInfoRemovedFromApp(a.PersonID) && a.Date <= DateTime.Now && (a.SharedInMinistry || a.Remarks != string.Empty)).GroupBy(a => a.PersonID).Select(g => g.OrderByDescending(r => r.Date).First()).ToList();
                }

                // The custom log text is built only when reports are sent. An empty payload falls
                // back to the default log line with count 0.
                if (PublisherReportsToSend.Count > 0)
                {
                    appData[UI_Objects.Enums.DataTypes.PublisherReport] = DataExportHelper.SerializeNonNullItems(PublisherReportsToSend, serializerSettings, null);
                    logMessages[UI_Objects.Enums.DataTypes.PublisherReport] = SharingLogBuilder.BuildPublisherReportDetails(congregationData, PublisherReportsToSend);
                }
                else
                {
                    appData[UI_Objects.Enums.DataTypes.PublisherReport] = new List<object>();
                }
            }

            // Midnight on the first day of the current month. It is used only in the duty filter
            // below.
            DateTime MonthStart = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);

            if (appDataList.Any(a => a.Count > 0 && a.IsSelected && a.Type == UI_Objects.Enums.DataTypes.CLMSchedule))
            {
                // Only schedules with meeting data that are not drafts and fall on or after the
                // cutoff.
                appData[UI_Objects.Enums.DataTypes.CLMSchedule] = DataExportHelper.SerializeNonNullItems(congregationData.CLMSchedulesList.Where(a => a.HasMeetingData && !a.Draft && a.Date.Date >= ItemsSentAfter).ToList(), serializerSettings, null);
            }

            if (appDataList.Any(a => a.Count > 0 && a.IsSelected && a.Type == UI_Objects.Enums.DataTypes.CLMAssignment))
            {
                appData[UI_Objects.Enums.DataTypes.CLMAssignment] = DataExportHelper.SerializeNonNullItems(congregationData.CLMAssignmentsList.Where(a => a.Date.Date >= ItemsSentAfter && !a.Draft).ToList(), serializerSettings, null);
            }

            if (appDataList.Any(a => a.Count > 0 && a.IsSelected && a.Type == UI_Objects.Enums.DataTypes.LocalNeed))
            {
                // LocalNeedsList is passed as is, without the list copy or filtering used
                // elsewhere.
                appData[UI_Objects.Enums.DataTypes.LocalNeed] = DataExportHelper.SerializeNonNullItems(congregationData.LocalNeedsList, serializerSettings, null);
            }

            if (appDataList.Any(a => a.Count > 0 && a.IsSelected && a.Type == UI_Objects.Enums.DataTypes.WeekendMeetingSchedule))
            {
                appData[UI_Objects.Enums.DataTypes.WeekendMeetingSchedule] = DataExportHelper.SerializeNonNullItems(congregationData.WeekendMeetingSchedules.Where(a => a.Date.Date >= ItemsSentAfter).ToList(), serializerSettings, null);
            }

            if (appDataList.Any(a => a.Count > 0 && a.IsSelected && a.Type == UI_Objects.Enums.DataTypes.AssignmentWeekend))
            {
                // Public and weekend assignments from the cutoff onward, excluding those whose
                // UserID is 5. The local talk assignments are then appended without a date filter
                // here.
                var WeekendAssignments = congregationData.AssignmentsList.Where(a => HelperMethods.IsPublicOrWeekendAssignment(a.Type) && a.Date.Date >= ItemsSentAfter && a.UserID != 5).ToList();
                WeekendAssignments.AddRange(LocalTalkAssignments);
                appData[UI_Objects.Enums.DataTypes.AssignmentWeekend] = DataExportHelper.SerializeNonNullItems(WeekendAssignments, serializerSettings, null);
            }

            if (appDataList.Any(a => a.Count > 0 && a.IsSelected && a.Type == UI_Objects.Enums.DataTypes.AssignmentFieldService))
            {
                // Gated by an app setting. When it is off, an empty list is sent under the same
                // key.
                if (congregationData.CongregationApp.SendFieldServiceAssignments)
                {
                    appData[UI_Objects.Enums.DataTypes.AssignmentFieldService] = DataExportHelper.SerializeNonNullItems(congregationData.AssignmentsList.Where(a => HelperMethods.IsFieldServiceAssignment(a.Type) && a.Date.Date >= ItemsSentAfter).ToList(), serializerSettings, null);
                }
                else
                {
                    appData[UI_Objects.Enums.DataTypes.AssignmentFieldService] = new List<object>();
                }
            }

            if (appDataList.Any(a => a.Count > 0 && a.IsSelected && a.Type == UI_Objects.Enums.DataTypes.FieldServiceMeeting))
            {
                if (congregationData.CongregationApp.AppShowFieldServiceSchedule)
                {
                    // DateAndTime is compared with the midnight cutoff, so any meeting on the
                    // cutoff day qualifies.
                    appData[UI_Objects.Enums.DataTypes.FieldServiceMeeting] = DataExportHelper.SerializeNonNullItems(congregationData.FieldServiceMeetingsList.Where(a => a.DateAndTime >= ItemsSentAfter).ToList(), serializerSettings, null);
                }
                else
                {
                    appData[UI_Objects.Enums.DataTypes.FieldServiceMeeting] = new List<object>();
                }
            }

            if (appDataList.Any(a => a.Count > 0 && a.IsSelected && a.Type == UI_Objects.Enums.DataTypes.FieldServiceLocation))
            {
                appData[UI_Objects.Enums.DataTypes.FieldServiceLocation] = DataExportHelper.SerializeNonNullItems(congregationData.FieldServiceLocationsList.ToList(), serializerSettings, null);
            }

            if (appDataList.Any(a => a.Count > 0 && a.IsSelected && a.Type == UI_Objects.Enums.DataTypes.PublicWitnessingLocation))
            {
                if (congregationData.CongregationApp.AppShowPublicWitnessing)
                {
                    appData[UI_Objects.Enums.DataTypes.PublicWitnessingLocation] = DataExportHelper.SerializeNonNullItems(congregationData.PublicWitnessingLocationsList.ToList(), serializerSettings, null);
                }
                else
                {
                    appData[UI_Objects.Enums.DataTypes.PublicWitnessingLocation] = new List<object>();
                }
            }

            if (appDataList.Any(a => a.Count > 0 && a.IsSelected && a.Type == UI_Objects.Enums.DataTypes.Duty))
            {
                // Because the date tests are joined with OR, the earlier of the cutoff and the
                // month start wins. On the 3rd, the cutoff falls in the previous month and is
                // used. On the 20th, the whole current month is included. Duties assigned to a
                // neighbor congregation are excluded.
                var Duties = congregationData.DutiesList.Where(a => (a.Date.Date >= ItemsSentAfter || a.Date.Date >= MonthStart) && a.AssignTo != UI_Objects.Enums.AssignToTypes.NeighborCongregation).ToList();
                DateTime TomorrowDate = DateTime.Today;
                appData[UI_Objects.Enums.DataTypes.Duty] = DataExportHelper.SerializeNonNullItems(Duties, serializerSettings, null);
                // The duty summary receives today's date at midnight and the same filtered list
                // that is sent.
                logMessages[UI_Objects.Enums.DataTypes.Duty] = SharingLogBuilder.BuildDutySummary(congregationData, Duties, TomorrowDate);
            }

            if (appDataList.Any(a => a.Count > 0 && a.IsSelected && a.Type == UI_Objects.Enums.DataTypes.MaintenanceTask))
            {
                appData[UI_Objects.Enums.DataTypes.MaintenanceTask] = DataExportHelper.SerializeNonNullItems(congregationData.MaintenanceTasksList.ToList(), serializerSettings, null);
            }

            if (appDataList.Any(a => a.Count > 0 && a.IsSelected && a.Type == UI_Objects.Enums.DataTypes.Schedule))
            {
                // Only user-type custom schedules are sent.
                appData[UI_Objects.Enums.DataTypes.Schedule] = DataExportHelper.SerializeNonNullItems(congregationData.SchedulesList.Where(a => a.Type == UI_Objects.Enums.CustomScheduleTypes.User).ToList(), serializerSettings, DataExportHelper.AwayPeriodFieldNames);
            }

            if (appDataList.Any(a => a.IsSelected && a.Type == UI_Objects.Enums.DataTypes.COVisitActivity))
            {
                // Sent when selected regardless of Count. Shepherding activities and activities
                // before the cutoff are left out.
                appData[UI_Objects.Enums.DataTypes.COVisitActivity] = DataExportHelper.SerializeNonNullItems(congregationData.COVisitActivitiesList.Where(a => a.Type != UI_Objects.Enums.COVisitActivityTypes.Shepherding && a.DateAndTime.Date >= ItemsSentAfter).ToList(), serializerSettings, null);
            }

            if (appDataList.Any(a => a.Count > 0 && a.IsSelected && a.Type == UI_Objects.Enums.DataTypes.Role))
            {
                appData[UI_Objects.Enums.DataTypes.Role] = DataExportHelper.SerializeNonNullItems(congregationData.RolesList.ToList(), serializerSettings, DataExportHelper.EmergencyContactFieldNames);
            }

            if (appDataList.Any(a => a.Count > 0 && a.IsSelected && a.Type == UI_Objects.Enums.DataTypes.TerritoryCategory))
            {
                // The territory categories, areas, labels and campaigns below all depend on
                // AppShowTerritories. When it is off, each sends an empty list instead.
                if (congregationData.CongregationApp.AppShowTerritories)
                {
                    appData[UI_Objects.Enums.DataTypes.TerritoryCategory] = DataExportHelper.SerializeNonNullItems(congregationData.TerritoryCategoriesList.ToList(), serializerSettings, null);
                }
                else
                {
                    appData[UI_Objects.Enums.DataTypes.TerritoryCategory] = new List<object>();
                }
            }

            if (appDataList.Any(a => a.Count > 0 && a.IsSelected && a.Type == UI_Objects.Enums.DataTypes.TerritoryArea))
            {
                if (congregationData.CongregationApp.AppShowTerritories)
                {
                    appData[UI_Objects.Enums.DataTypes.TerritoryArea] = DataExportHelper.SerializeNonNullItems(congregationData.TerritoryAreasList.ToList(), serializerSettings, null);
                }
                else
                {
                    appData[UI_Objects.Enums.DataTypes.TerritoryArea] = new List<object>();
                }
            }

            if (appDataList.Any(a => a.Count > 0 && a.IsSelected && a.Type == UI_Objects.Enums.DataTypes.TerritoryLabel))
            {
                if (congregationData.CongregationApp.AppShowTerritories)
                {
                    appData[UI_Objects.Enums.DataTypes.TerritoryLabel] = DataExportHelper.SerializeNonNullItems(congregationData.TerritoryLabelsList.ToList(), serializerSettings, null);
                }
                else
                {
                    appData[UI_Objects.Enums.DataTypes.TerritoryLabel] = new List<object>();
                }
            }

            if (appDataList.Any(a => a.Count > 0 && a.IsSelected && a.Type == UI_Objects.Enums.DataTypes.TerritoryCampaign))
            {
                if (congregationData.CongregationApp.AppShowTerritories)
                {
                    appData[UI_Objects.Enums.DataTypes.TerritoryCampaign] = DataExportHelper.SerializeNonNullItems(congregationData.TerritoryCampaignsList.ToList(), serializerSettings, null);
                }
                else
                {
                    appData[UI_Objects.Enums.DataTypes.TerritoryCampaign] = new List<object>();
                }
            }

            // With nothing collected, returns true without contacting the connector.
            if (appData.Count > 0)
            {
                List<ServerLog> serverLogs = new List<ServerLog>();

                foreach (var item in appData)
                {
                    var DataType = item.Key;
                    var ObjectCount = 1;

                    // A list payload logs its item count. A single serialized object, like the
                    // congregation entries, logs 1.
                    if (item.Value is System.Collections.ICollection collection) ObjectCount = collection.Count;

                    // Uses the custom log text when one was stored. Otherwise it formats the
                    // sending label, the type's display name and the count. The display name comes
                    // from the DataTypes list at the enum's integer value; ElementAtOrDefault
                    // yields null when that index is missing.
                    string LogMessage = logMessages.TryGetValue(DataType, out var LogMessageValue) ?
                        LogMessageValue :
                        string.Format("{0} {1} - {2}", congregationData.ProgramUI.Sending, congregationData.ProgramUI.DataTypes.ElementAtOrDefault((int)DataType), ObjectCount) + Environment.NewLine;

                    // One server log per data type, all passed with the payload in the same call.
                    serverLogs.Add(SharingLogBuilder.CreateAppLog(congregationData, DataType, LogMessage, true, false, null));
                }

                // The connector's result becomes this sender's result.
                return await congregationData.AppConnector.SendStandardAppData(appData, serverLogs);
            }
            else return true;
        }
        /// <summary>
        /// Runs only when the Person type is selected with a positive Count. The authentication
        /// list holds distinct IDs from the app person list that are flagged for authentication.
        /// The deleted list holds flagged people who are deleted or no longer app persons.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> SendPersonData(List<AppDataToSend> appDataList)
        {
            if (appDataList.Any(a => a.Count > 0 && a.IsSelected && a.Type == UI_Objects.Enums.DataTypes.Person))
            {
                var PersonAuthenticationList = congregationData.PersonsListApp.Where(a => a.SendToAppAuthentication).Select(a => a.ID).Distinct().ToList();
                var DeletedPersons = congregationData.Persons.Where(a => a.SendToAppAuthentication && (a.Deleted || !a.IsAppPerson)).Select(a => a.ID).Distinct().ToList();

                List<ServerLog> authenticationLogs = new List<ServerLog>();

                if (PersonAuthenticationList.Count > 0)
                {
                    authenticationLogs.Add(SharingLogBuilder.CreateAppLog(congregationData, UI_Objects.Enums.DataTypes.Person, string.Format("{0} - {1}", congregationData.ProgramUI.PersonAuthentication, PersonAuthenticationList.Count) + Environment.NewLine, true, false, null));
                }

                if (DeletedPersons.Count > 0)
                {
                    authenticationLogs.Add(SharingLogBuilder.CreateAppLog(congregationData, UI_Objects.Enums.DataTypes.Person, string.Format("{0} - {1}", congregationData.ProgramUI.DeletedFromApp, DeletedPersons.Count) + Environment.NewLine, true, false, null));
                }

                Dictionary<UI_Objects.Enums.PersonInfoCategory, List<Person>> PersonsToSend = new Dictionary<UI_Objects.Enums.PersonInfoCategory, List<Person>>();
                List<ServerLog> personLogs = new List<ServerLog>();

                // The flag on any single person triggers a full send of every local person who has
                // a privilege or is a CLM student, not just the flagged ones.
                if (congregationData.Persons.Any(a => a.SendToAppBasicInformation))
                {
                    var BasicInformationPersons = congregationData.PersonsListHere.Where(a => (a.Privilege != UI_Objects.Enums.Privilege.No) || a.CLMStudent).ToList();

                    PersonsToSend[UI_Objects.Enums.PersonInfoCategory.BasicInformation] = BasicInformationPersons;

                    personLogs.Add(SharingLogBuilder.CreateAppLog(congregationData, UI_Objects.Enums.DataTypes.Person, string.Format("{0} - {1}", congregationData.ProgramUI.PersonInformation, BasicInformationPersons.Count) + Environment.NewLine, true, false, null));
                }

                if (congregationData.Persons.Any(a => a.SendToAppContactInformation))
                {
                    // Same population as basic information, minus anyone whose personal info is
                    // removed from the app.
                    var ContactInformationPersons = congregationData.PersonsListHere.Where(a => !a.RemovePersonalInformationFromApp && ((a.Privilege != UI_Objects.Enums.Privilege.No) || a.CLMStudent)).ToList();

                    PersonsToSend[UI_Objects.Enums.PersonInfoCategory.ContactInformation] = ContactInformationPersons;
                    personLogs.Add(SharingLogBuilder.CreateAppLog(congregationData, UI_Objects.Enums.DataTypes.Person, string.Format("{0} - {1}", congregationData.ProgramUI.ContactInformation, ContactInformationPersons.Count) + Environment.NewLine, true, false, null));
                }

                // Person data goes first. A failure returns false before any authentication update
                // is attempted.
                if (PersonsToSend.Count > 0)
                {
                    var SendPersonSuccess = await congregationData.AppConnector.SendPersonAppData(PersonsToSend, personLogs);
                    if (!SendPersonSuccess) return false;
                }

                // The non-short-circuit OR evaluates both counts; the outcome matches a logical
                // OR.
                if (PersonAuthenticationList.Count > 0 | DeletedPersons.Count > 0)
                {
                    // Authentication changes and deletions are sent together, with their own logs.
                    return await congregationData.AppConnector.UpdatePersonAuthentication(PersonAuthenticationList, DeletedPersons, authenticationLogs, null);
                }
            }

            return true;
        }
        private async System.Threading.Tasks.Task<bool> SendTerritoryData(List<AppDataToSend> appDataList)
        {
            // Territory data covers territories, addresses and apartments. Assignments are tracked
            // separately because they widen the territory set below.
            bool TerritoryDataSelected = appDataList.Any(a => a.Count > 0 && a.IsSelected && (a.Type == UI_Objects.Enums.DataTypes.Territory || a.Type == UI_Objects.Enums.DataTypes.TerritoryAddress || a.Type == UI_Objects.Enums.DataTypes.TerritoryAddressApartment));
            bool TerritoryAssignmentsSelected = appDataList.Any(a => a.Count > 0 && a.IsSelected && a.Type == UI_Objects.Enums.DataTypes.TerritoryAssignment);

            if (TerritoryDataSelected | TerritoryAssignmentsSelected)
            {
                // When territories are hidden in the app, removes the territory app data and
                // returns that result, skipping the set-building below.
                if (!congregationData.CongregationApp.AppShowTerritories)
                {
                    return await congregationData.AppConnector.RemoveTerritoryAppData();
                }

                // Territories shown in the app are those that can be self-assigned or are assigned.
                // Assignments for territories outside this set are never sent.
                HashSet<int> AssignedTerritoriesHashSet = new HashSet<int>(congregationData.TerritoriesList
                    .Where(a => a.AllowSelfAssign || congregationData.GetTerritoryDateAssigned(a.ID) != null)
                    .Select(a => a.ID));

                // Unions the flagged territories, the territories of flagged addresses and
                // apartments, and, if assignments are selected, the territories of qualifying
                // assignments inside the visible set. An assignment qualifies when it is
                // self-assignable, or assigned, not completed and not given to a speaker
                // congregation. Distinct collapses repeats: territory 12 flagged alongside two
                // flagged addresses in 12 yields a single 12.
                var TerritoriesToSend = (congregationData.Territories.Where(a => a.SendToApp).Select(a => a.ID)
                    .Concat(congregationData.TerritoryAddresses.Where(a => a.SendToApp).Select(a => a.TerritoryID))
                    .Concat(congregationData.TerritoryAddressApartments.Where(a => a.SendToApp).Select(a => a.TerritoryID))
                    .Concat(TerritoryAssignmentsSelected ? congregationData.TerritoryAssignmentsList
                        .Where(a => (a.AllowSelfAssign || (a.DateAssigned != null && (a.DateCompleted == null && string.IsNullOrWhiteSpace(a.AssignedPublicSpeakerCongregationID)))) && AssignedTerritoriesHashSet.Contains(a.TerritoryID))
                        .Select(a => a.TerritoryID) : Enumerable.Empty<int>()))
                        .Distinct().ToList();

                if (TerritoriesToSend.Count > 0)
                {
                    var SendTerritorySuccess = await congregationData.AppConnector.SendTerritoryAppData(TerritoriesToSend);

                    // Returns the connector's result as is.
                    return SendTerritorySuccess ? true : false;
                }
                else
                {
                    // With no territory IDs, nothing is uploaded. If territory data was selected,
                    // the send flags of the three territory types are reset.
                    if (TerritoryDataSelected)
                    {
                        congregationData.ResetSendToAppFlags(UI_Objects.Enums.DataTypes.Territory, false, true);
                        congregationData.ResetSendToAppFlags(UI_Objects.Enums.DataTypes.TerritoryAddress, false, true);
                        congregationData.ResetSendToAppFlags(UI_Objects.Enums.DataTypes.TerritoryAddressApartment, false, true);
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// The assignment part needs only IsSelected, not a positive Count. Reservations further
        /// down need both.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> SendTerritoryAssignments(List<AppDataToSend> appDataList)
        {
            if (appDataList.Any(a => a.IsSelected && a.Type == UI_Objects.Enums.DataTypes.TerritoryAssignment))
            {
                // Same hidden-territories check as SendTerritoryData, with the same early return.
                if (!congregationData.CongregationApp.AppShowTerritories)
                {
                    return await congregationData.AppConnector.RemoveTerritoryAppData();
                }

                // Rebuilt here with the same rule as in SendTerritoryData, since that set is local
                // to that method.
                HashSet<int> AssignedTerritoriesHashSet = new HashSet<int>(congregationData.TerritoriesList
                    .Where(a => a.AllowSelfAssign || congregationData.GetTerritoryDateAssigned(a.ID) != null)
                    .Select(a => a.ID));

                // Keeps only qualifying assignments, then the one with the latest Timestamp per
                // territory. Territory 7 with two qualifying rows sends only the newer one.
                var TerritoryAssignmentList = (congregationData.TerritoryAssignmentsList
                        .Where(a => (a.AllowSelfAssign || (a.DateAssigned != null && (a.DateCompleted == null && string.IsNullOrWhiteSpace(a.AssignedPublicSpeakerCongregationID)))) && AssignedTerritoriesHashSet.Contains(a.TerritoryID))
                        .GroupBy(a => a.TerritoryID).Select(g => g.OrderByDescending(a => a.Timestamp).First()))
                        .ToList();

                string LogMessage = string.Empty;

                // Ordered by territory number, descending, for the log. ApplyTerritoryVisibility
                // changes each item in place, so it must run before serialization.
                foreach (var item in TerritoryAssignmentList.OrderByDescending(a => congregationData.GetTerritoryNumber(a.TerritoryID, null)))
                {
                    DataExportHelper.ApplyTerritoryVisibility(congregationData, item);
                    LogMessage += $"{Environment.NewLine}{SharingLogBuilder.DescribeLogObject(congregationData, item)}{Environment.NewLine}";
                }

                // Keyed by territory ID as a string. Grouping left one assignment per territory,
                // so ToDictionary meets no duplicate keys.
                var WrittenObjects = TerritoryAssignmentList.ToDictionary(a => a.TerritoryID.ToString(), a => DataExportHelper.SerializeToDictionary(a, serializerSettings, DataExportHelper.HospitalityFieldNames));

                var SendAssignmentSuccess = await congregationData.AppConnector.SendTerritoryAssignmentsAppData(WrittenObjects, LogMessage);

                // A failed assignment send returns false before any reservations are sent.
                if (!SendAssignmentSuccess) return false;
            }

            // When public witnessing is hidden, nothing is sent and the method falls through to
            // true, unlike the general data types that send an empty list.
            if (appDataList.Any(a => a.Count > 0 && a.IsSelected && a.Type == UI_Objects.Enums.DataTypes.PublicWitnessingReservation))
            {
                if (congregationData.CongregationApp.AppShowPublicWitnessing)
                {
                    var ReservationsList = congregationData.PublicWitnessingReservationsList.ToList();
                    Dictionary<string, Dictionary<string, object>> WeeklyReservationObjects = new Dictionary<string, Dictionary<string, object>>();
                    foreach (var r in ReservationsList)
                    {
                        // Reservations are grouped by their own date in invariant yyyyMMdd form,
                        // giving one object per distinct date.
                        string WeekKey = r.Date.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                        if (!WeeklyReservationObjects.TryGetValue(WeekKey, out var obj))
                        {
                            // The new object's first entry is the last day of the reservation's
                            // month plus seven days, in UTC. In a 30-day month, that is day 30
                            // plus 7, the 7th of the next month. The second entry holds the
                            // reservations timestamp.
                            var month = new DateTime(r.Date.Year, r.Date.Month, DateTime.DaysInMonth(r.Date.Year, r.Date.Month));
                            obj = new Dictionary<string, object>
                            {
                                { StringResolver.GetString(-280918197), month.AddDays(7).ToUniversalTime() },
                                { StringResolver.GetString(-280917699), congregationData.DataTimestamps.PublicWitnessingReservationsTimestamp }
                            };
                            WeeklyReservationObjects[WeekKey] = obj;
                        }

                        // Each slot key combines date, shift and position, and maps to the person
                        // ID as a string. Two reservations for the same slot leave the last one in
                        // the list.
                        string res_key = r.Date.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "--" + r.ShiftID.ToString() + "--" + r.Position.ToString();
                        obj[res_key] = r.PersonID.ToString();

                        // Add timestamp
                        obj[StringResolver.GetString(-280917699)] = congregationData.DataTimestamps.PublicWitnessingReservationsTimestamp;
                    }

                    // All date objects go in one call, and its result is returned.
                    return await congregationData.AppConnector.SendPublicWitnessingReservations(WeeklyReservationObjects);
                }
            }

            // Reached when neither part ran, when reservations are not selected, or after a
            // successful assignment send with public witnessing hidden.
            return true;
        }
        #endregion

    }
}
