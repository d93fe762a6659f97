/*
 * Pushes pending desktop changes to the companion app and builds push notifications for it, driven
 * by the AppDataToSendSummary rows held on the shared NWSDataObject. Each command's can-execute
 * test reads those rows. The send commands reset the notification list and start
 * ProcessSendAppDataAsync. That method walks the data groups in a fixed order and hands each
 * selected group to AppConnector. Only when AppStatus then reads Connected does it log the group
 * and clear its pending flags. AppStatus is shared state: once it becomes Error, most later groups
 * are skipped, and the clear commands ask for confirmation before resetting pending data.
 */
using MicroMvvm;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.ViewModels;
using NWS_Desktop.ViewModels.AppViewModels;
using NWS_Desktop.Views;
using NWS_Desktop.Views.OtherViews;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace NWS_Desktop.ViewModels.AppViewModels
{
    /// <summary>
    /// Bound to the send-data screen. Apart from the notification list and the error flag, every
    /// value it shows is computed on each read from the NWSDataObject passed to the constructor.
    /// </summary>
    internal class AppSendDataViewModel : ObservableObject
    {
        /// <summary>
        /// Shared program state. Every command here reads or changes its summary rows, its
        /// pending-item lists and its AppConnector status.
        /// </summary>
        private readonly NWSDataObject _nwsDataObject;

        /// <summary>
        /// Within this class it is only ever set back to false, by the ClearSendNotificationsError
        /// command.
        /// </summary>
        private bool _sendNotificationsError = false;
        public bool SendNotificationsError
        {
            get { return _sendNotificationsError; }
            set
            {
                // The equality guard keeps bindings from being notified when the value does not
                // actually change.
                if (_sendNotificationsError != value)
                {
                    _sendNotificationsError = value;
                    RaisePropertyChanged("SendNotificationsError");
                }
            }
        }

        /// <summary>
        /// Starts empty. Each send command replaces it with a new instance rather than clearing the
        /// old one, so the setter's change notices fire.
        /// </summary>
        private ObservableCollection<Notification> _notifications = new ObservableCollection<Notification>();
        public ObservableCollection<Notification> Notifications
        {
            get { return _notifications; }
            set
            {
                // This is a reference compare, so only assigning a different collection raises
                // notices. Adding to or removing from the current collection does not refresh
                // ShowNone.
                if (_notifications != value)
                {
                    _notifications = value;
                    RaisePropertyChanged("Notifications");
                    // ShowNone has no backing field and depends on Notifications, so replacing the
                    // collection must also tell bindings to re-read it.
                    RaisePropertyChanged("ShowNone");
                }
            }
        }

        /// <summary>
        /// Only refreshed on screen when a PropertyChanged for it is raised, which happens in the
        /// Notifications setter and at the start of a send.
        /// </summary>
        public bool ShowNone
        {
            get { return Notifications.Count == 0; }
        }

        /// <summary>
        /// True when at least one row is both selected and non-empty. For example, rows (Count 3,
        /// not selected) and (Count 0, selected) give false. The send and clear commands use the
        /// same test.
        /// </summary>
        public bool CanSendToApp
        {
            get { return _nwsDataObject.AppDataToSendSummary.Any(x => x.Count > 0 && x.IsSelected); }
        }

        /// <summary>
        /// Sums only selected rows and ignores whether each is non-empty. For example, selected
        /// rows with Count 5 and 2 plus an unselected row with 10 give 7.
        /// </summary>
        public int DataToSendCount
        {
            get { return _nwsDataObject.AppDataToSendSummary.Where(x => x.IsSelected).Sum(x => x.Count); }
        }

        /// <summary>
        /// Counts entries whose Result is still blank. SendNotifications writes sent or failure
        /// text into Result, so after a send only entries that got no matching response stay
        /// counted.
        /// </summary>
        public int NotificationsToSendCount
        {
            get { return Notifications.Count(x => string.IsNullOrWhiteSpace(x.Result)); }
        }

        /// <summary>
        /// Every member reads through this object without checking it, so it must be non-null.
        /// </summary>
        public AppSendDataViewModel(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        /// <summary>
        /// A new RelayCommand is built on every read of the property.
        /// </summary>
        public ICommand SendWithNotifications { get { return new RelayCommand(SendWithNotificationsExecute, CanSendWithNotificationsExecute); } }

        /// <summary>
        /// Same selected-and-non-empty test as CanSendToApp, so the button is disabled when nothing
        /// selected has pending items.
        /// </summary>
        private bool CanSendWithNotificationsExecute()
        {
            return _nwsDataObject.AppDataToSendSummary.Any(x => x.Count > 0 && x.IsSelected);
        }

        private void SendWithNotificationsExecute()
        {
            // The list is replaced first so that entries from an earlier send are never sent
            // again.
            Notifications = new ObservableCollection<Notification>();
            // Notifications are built only when the selected total is at most 300. For example,
            // 120 items builds them, while 301 leaves the list empty, so SendNotifications then
            // sends nothing.
            if (_nwsDataObject.AppDataToSendSummary.Where(x => x.IsSelected).Sum(x => x.Count) <= 300)
            {
                CreateNotifications();
            }

            // Fire-and-forget call. The async void method returns at its first await, so this
            // command finishes before any data reaches the app.
            ProcessSendAppDataAsync();
        }

        /// <summary>
        /// Same flow as SendWithNotifications except that no notifications are built.
        /// </summary>
        public ICommand SendWithoutNotifications { get { return new RelayCommand(SendWithoutNotificationsExecute, CanSendWithoutNotificationsExecute); } }

        private bool CanSendWithoutNotificationsExecute()
        {
            return _nwsDataObject.AppDataToSendSummary.Any(x => x.Count > 0 && x.IsSelected);
        }

        private void SendWithoutNotificationsExecute()
        {
            // The empty list is what suppresses notifications: SendNotifications still runs at the
            // end but loops over no IDs.
            Notifications = new ObservableCollection<Notification>();

            ProcessSendAppDataAsync();
        }
        /// <summary>
        /// Sends each selected group in this order: congregation objects, person authentication,
        /// person objects, publishers, public witnessing reservations, territories, territory
        /// addresses, then logs and notifications. Each group gathers its data, awaits one
        /// AppConnector call, and only if AppStatus is Connected afterwards appends a log and
        /// clears that type. A group whose call fails therefore stays pending for the next send.
        /// Being async void, its caller cannot await it or catch its exceptions.
        /// </summary>
        private async void ProcessSendAppDataAsync()
        {
            RaisePropertyChanged("ShowNone");

            List<AppDataLog> appDataLogs = new List<AppDataLog>();

            // Copied into a list so the checks below iterate a fixed set of rows, even if clearing
            // a group alters the live summary's membership.
            List<AppDataToSend> appDataToSendSummary = _nwsDataObject.AppDataToSendSummary.ToList();
            // Congregation Objects

            // Congregation
            // Information Board
            // Congregation Events
            // Midweek Meeting Schedule
            // Weekend Meeting Schedule
            // Field Service Schedule
            // Congregation Duties
            if (appDataToSendSummary.Any(x => x.Count > 0 && x.IsSelected && HelperMethods.IsCongregationObjectAppDataType(x.Type)))
            {
                // All congregation parts are gathered first and sent in one
                // UpdateCongregationObject call. Whole parts are marked with booleans. Meeting
                // schedules are passed as the (DateTime, int) pairs pending on the data object,
                // and an empty list stands for that part not being selected.
                bool updateCongregation = appDataToSendSummary.Any(x => x.Count > 0 && x.IsSelected && HelperMethods.IsAppDataToSendType(x.Type, AppDataToSendTypes.Congregation));
                bool updateInformationBoard = appDataToSendSummary.Any(x => x.Count > 0 && x.IsSelected && HelperMethods.IsAppDataToSendType(x.Type, AppDataToSendTypes.InformationBoard));
                bool updateCongregationEvents = appDataToSendSummary.Any(x => x.Count > 0 && x.IsSelected && HelperMethods.IsAppDataToSendType(x.Type, AppDataToSendTypes.CongregationEvent));

                List<(DateTime, int)> updatedMidweekMeetingSchedulesAssignments = new List<(DateTime, int)>();
                if (appDataToSendSummary.Any(x => x.Count > 0 && x.IsSelected && HelperMethods.IsAppDataToSendType(x.Type, AppDataToSendTypes.MidweekMeetingScheduleAssignments)))
                {
                    // ToList copies the pairs, so later changes to the pending list do not alter
                    // what is passed here or what is logged below.
                    updatedMidweekMeetingSchedulesAssignments = _nwsDataObject.MidweekMeetingScheduleAssignmentsSendToAppDates.ToList();
                }

                List<(DateTime, int)> updatedMidweekMeetingSchedulesDuties = new List<(DateTime, int)>();
                if (appDataToSendSummary.Any(x => x.Count > 0 && x.IsSelected && HelperMethods.IsAppDataToSendType(x.Type, AppDataToSendTypes.MidweekMeetingScheduleDuties)))
                {
                    updatedMidweekMeetingSchedulesDuties = _nwsDataObject.MidweekMeetingScheduleDutiesSendToAppDates.ToList();
                }

                List<(DateTime, int)> updatedWeekendMeetingSchedulesAssignments = new List<(DateTime, int)>();
                if (appDataToSendSummary.Any(x => x.Count > 0 && x.IsSelected && HelperMethods.IsAppDataToSendType(x.Type, AppDataToSendTypes.WeekendMeetingScheduleAssignments)))
                {
                    updatedWeekendMeetingSchedulesAssignments = _nwsDataObject.WeekendMeetingScheduleAssignmentsSendToAppDates.ToList();
                }

                List<(DateTime, int)> updatedWeekendMeetingSchedulesDuties = new List<(DateTime, int)>();
                if (appDataToSendSummary.Any(x => x.Count > 0 && x.IsSelected && HelperMethods.IsAppDataToSendType(x.Type, AppDataToSendTypes.WeekendMeetingScheduleDuties)))
                {
                    updatedWeekendMeetingSchedulesDuties = _nwsDataObject.WeekendMeetingScheduleDutiesSendToAppDates.ToList();
                }

                bool updateFieldServiceSchedules = appDataToSendSummary.Any(x => x.Count > 0 && x.IsSelected && HelperMethods.IsAppDataToSendType(x.Type, AppDataToSendTypes.FieldServiceSchedule));
                bool updatePublicWitnessingSchedule = appDataToSendSummary.Any(x => x.Count > 0 && x.IsSelected && HelperMethods.IsAppDataToSendType(x.Type, AppDataToSendTypes.PublicWitnessingSchedule));

                List<Duty> congregationDutiesToUpdate = new List<Duty>();
                if (appDataToSendSummary.Any(x => x.Count > 0 && x.IsSelected && HelperMethods.IsAppDataToSendType(x.Type, AppDataToSendTypes.CongregationDuty)))
                {
                    // Only duties assigned to MyCongregation go with the congregation object. The
                    // rest are sent with the person objects further down.
                    congregationDutiesToUpdate = _nwsDataObject.Duties.Where(x => x.SendToApp && x.AssignTo == AssignToTypes.MyCongregation).ToList();
                }

                // No result is used from this call. AppStatus afterwards is the only sign of
                // whether it worked.
                await _nwsDataObject.AppConnector.UpdateCongregationObject(updateCongregation, updateInformationBoard, updateCongregationEvents,
                    updatedMidweekMeetingSchedulesAssignments, updatedMidweekMeetingSchedulesDuties, updatedWeekendMeetingSchedulesAssignments, updatedWeekendMeetingSchedulesDuties,
                    updateFieldServiceSchedules, updatePublicWitnessingSchedule, congregationDutiesToUpdate);

                // On any status other than Connected, nothing is logged and every congregation
                // part keeps its pending flags.
                if (_nwsDataObject.AppConnector.AppStatus == AppStatus.Connected)
                {
                    // Congregation
                    if (updateCongregation)
                    {
                        // The congregation settings log holds only the label, not field-by-field
                        // detail.
                        appDataLogs.Add(DataLogCreator.CreateAppDataLog(_nwsDataObject, " - " + _nwsDataObject.ProgramUI.CongregationInformation, AppDataSentLogCategories.CongregationAndSettings));
                        _nwsDataObject.ClearAppDataToSend(AppDataToSendTypes.Congregation);
                    }

                    // Information Board
                    if (updateInformationBoard)
                    {
                        // Builds one log entry with one " - text" line per item. For example, two
                        // announcements and one document give three lines.
                        string log = "";
                        // Built before the clear call below, so the log is read while the items
                        // are still marked SendToApp.
                        foreach (CongregationAnnouncement announcement in _nwsDataObject.CongregationAnnouncements.Where(x => x.SendToApp))
                        {
                            log += " - " + _nwsDataObject.ProgramUI.Announcement + ": " + announcement.Announcement + Environment.NewLine;
                        }
                        foreach (CongregationDocument document in _nwsDataObject.CongregationDocuments.Where(x => x.SendToApp))
                        {
                            log += " - " + _nwsDataObject.ProgramUI.Document + ": " + document.Title + Environment.NewLine;
                        }

                        appDataLogs.Add(DataLogCreator.CreateAppDataLog(_nwsDataObject, log, AppDataSentLogCategories.InformationBoard));
                        _nwsDataObject.ClearAppDataToSend(AppDataToSendTypes.InformationBoard);
                    }

                    // Congregation Events
                    if (updateCongregationEvents)
                    {
                        string log = "";
                        foreach (CongregationEvent congregationEvent in _nwsDataObject.CongregationEvents.Where(x => x.SendToApp))
                        {
                            log += " - " + congregationEvent.Name + Environment.NewLine;
                        }

                        appDataLogs.Add(DataLogCreator.CreateAppDataLog(_nwsDataObject, log, AppDataSentLogCategories.CongregationEvents));
                        _nwsDataObject.ClearAppDataToSend(AppDataToSendTypes.CongregationEvent);
                    }

                    // Midweek Meeting Schedules Assignments
                    if (updatedMidweekMeetingSchedulesAssignments.Count > 0)
                    {
                        string log = "";
                        foreach ((DateTime, int) schedule in updatedMidweekMeetingSchedulesAssignments)
                        {
                            // Each line is the date in the user's ShortDateFormat, followed by the
                            // name GetOtherGroupName gives for the int half of the pair.
                            log += " - " + schedule.Item1.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetOtherGroupName(schedule.Item2) + Environment.NewLine;
                        }

                        // Midweek assignments and midweek duties become two separate entries, both
                        // under the MidweekMeeting category.
                        appDataLogs.Add(DataLogCreator.CreateAppDataLog(_nwsDataObject, log, AppDataSentLogCategories.MidweekMeeting));
                        _nwsDataObject.ClearAppDataToSend(AppDataToSendTypes.MidweekMeetingScheduleAssignments);
                    }

                    // Midweek Meeting Schedules Duties
                    if (updatedMidweekMeetingSchedulesDuties.Count > 0)
                    {
                        string log = "";
                        foreach ((DateTime, int) schedule in updatedMidweekMeetingSchedulesDuties)
                        {
                            log += " - " + schedule.Item1.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetOtherGroupName(schedule.Item2) + Environment.NewLine;
                        }

                        appDataLogs.Add(DataLogCreator.CreateAppDataLog(_nwsDataObject, log, AppDataSentLogCategories.MidweekMeeting));
                        _nwsDataObject.ClearAppDataToSend(AppDataToSendTypes.MidweekMeetingScheduleDuties);
                    }

                    // Weekend Meeting Schedules Assignments
                    if (updatedWeekendMeetingSchedulesAssignments.Count > 0)
                    {
                        string log = "";
                        foreach ((DateTime, int) schedule in updatedWeekendMeetingSchedulesAssignments)
                        {
                            log += " - " + schedule.Item1.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetOtherGroupName(schedule.Item2) +  Environment.NewLine;
                        }

                        // As with midweek, weekend assignments and weekend duties are logged as
                        // two entries under WeekendMeeting.
                        appDataLogs.Add(DataLogCreator.CreateAppDataLog(_nwsDataObject, log, AppDataSentLogCategories.WeekendMeeting));
                        _nwsDataObject.ClearAppDataToSend(AppDataToSendTypes.WeekendMeetingScheduleAssignments);
                    }

                    // Weekend Meeting Schedules Duties
                    if (updatedWeekendMeetingSchedulesDuties.Count > 0)
                    {
                        string log = "";
                        foreach ((DateTime, int) schedule in updatedWeekendMeetingSchedulesDuties)
                        {
                            log += " - " + schedule.Item1.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetOtherGroupName(schedule.Item2) + Environment.NewLine;
                        }

                        appDataLogs.Add(DataLogCreator.CreateAppDataLog(_nwsDataObject, log, AppDataSentLogCategories.WeekendMeeting));
                        _nwsDataObject.ClearAppDataToSend(AppDataToSendTypes.WeekendMeetingScheduleDuties);
                    }

                    // Field Service Schedule
                    if (updateFieldServiceSchedules)
                    {
                        string log = "";
                        foreach (FieldServiceSchedule schedule in _nwsDataObject.FieldServiceSchedules.Where(x => x.SendToApp))
                        {
                            // Field service lines carry only the schedule date.
                            log += " - " + schedule.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + Environment.NewLine;
                        }

                        appDataLogs.Add(DataLogCreator.CreateAppDataLog(_nwsDataObject, log, AppDataSentLogCategories.FieldService));
                        _nwsDataObject.ClearAppDataToSend(AppDataToSendTypes.FieldServiceSchedule);
                    }

                    // Public Witnessing Schedule
                    if (updatePublicWitnessingSchedule)
                    {
                        // Logged as a single label under the FieldService category, not per item.
                        appDataLogs.Add(DataLogCreator.CreateAppDataLog(_nwsDataObject, " - " + _nwsDataObject.ProgramUI.PublicWitnessingSchedule, AppDataSentLogCategories.FieldService));
                        _nwsDataObject.ClearAppDataToSend(AppDataToSendTypes.PublicWitnessingSchedule);
                    }

                    // Congregation Duties
                    if (congregationDutiesToUpdate.Count > 0)
                    {
                        string log = "";
                        foreach (Duty duty in congregationDutiesToUpdate)
                        {
                            // Duty text comes from DataLogCreator.CreateDataLogText, the same
                            // helper used for CLM assignments, assignments and the non-schedule
                            // duties below.
                            log += " - " + DataLogCreator.CreateDataLogText(_nwsDataObject, duty) + Environment.NewLine;
                        }

                        appDataLogs.Add(DataLogCreator.CreateAppDataLog(_nwsDataObject, log, AppDataSentLogCategories.Duties));
                        _nwsDataObject.ClearAppDataToSend(AppDataToSendTypes.CongregationDuty);
                    }
                }
            }

            // Person Authentication
            if (_nwsDataObject.AppConnector.AppStatus != AppStatus.Error)
            {
                if (appDataToSendSummary.Any(x => x.Count > 0 && x.IsSelected && HelperMethods.IsAppDataToSendType(x.Type, AppDataToSendTypes.PersonAuthentication)))
                {
                    // IDs of zero or below are dropped, and an ID present in both lists is removed
                    // from the updates, so deletion wins. For example, delete {4, 0} and update
                    // {4, 7} give delete {4} and update {7}.
                    List<int> deletePersonIds = _nwsDataObject.PersonAuthenticationDeletePersonIDs.Where(personId => personId > 0).ToList();
                    List<int> updatePersonIds = _nwsDataObject.PersonAuthenticationUpdatePersonIDs.Where(personId => personId > 0).Except(deletePersonIds).ToList();

                    // Both lists go in one call. On success the log names updated persons first,
                    // then deleted ones.
                    await _nwsDataObject.AppConnector.UpdatePersonAuthentication(updatePersonIds, deletePersonIds);

                    if (_nwsDataObject.AppConnector.AppStatus == AppStatus.Connected)
                    {
                        string log = "";
                        foreach (int personID in updatePersonIds)
                        {
                            // Updated names come from PersonsListApp. A person not found there is
                            // left out of the log but still counts as sent.
                            Person person = _nwsDataObject.PersonsListApp.FirstOrDefault(x => x.PersonID == personID);
                            if (person != null)
                            {
                                log += " - " + _nwsDataObject.ProgramUI.Updated.ToUpper() + " " + person.DisplayName + Environment.NewLine;
                            }
                        }

                        foreach (int personID in deletePersonIds)
                        {
                            // Deleted persons are looked up in the full Persons collection. A
                            // person marked Deleted is named by its DeleteLog instead of its
                            // display name.
                            Person person = _nwsDataObject.Persons.FirstOrDefault(x => x.PersonID == personID);

                            string name = person.DisplayName;
                            if (person.Deleted)
                            {
                                name = person.DeleteLog;
                            }
                            log += " - " + _nwsDataObject.ProgramUI.Deleted + " " + name + Environment.NewLine;
                        }

                        // The entry is added only if some line was written, but the type is
                        // cleared either way.
                        if (!string.IsNullOrWhiteSpace(log))
                        {
                            appDataLogs.Add(DataLogCreator.CreateAppDataLog(_nwsDataObject, log, AppDataSentLogCategories.PersonAuthentication));
                        }
                        _nwsDataObject.ClearAppDataToSend(AppDataToSendTypes.PersonAuthentication);
                    }
                }
            }

            // Person Objects

            // Persons
            // CLM Assignments
            // Assignments
            // Congregation Duties (non schedule)
            if (_nwsDataObject.AppConnector.AppStatus != AppStatus.Error)
            {
                // The lists start empty so that unselected parts reach UpdatePersonObjects as
                // empty lists.
                List<Person> personsToUpdate = new List<Person>();
                List<Person> personsToDelete = new List<Person>();
                List<CLMAssignment> cLMAssignmentsToUpdate = new List<CLMAssignment>();
                List<Assignment> assignmentsToUpdate = new List<Assignment>();
                List<Duty> congregationDutiesToUpdate = new List<Duty>();

                if (appDataToSendSummary.Any(x => x.Count > 0 && x.IsSelected && HelperMethods.IsAppDataToSendType(x.Type, AppDataToSendTypes.Person)))
                {
                    // Persons flagged SendToApp are split by IsAppPerson: those that still are app
                    // persons are updated, and the rest are deleted from the app.
                    personsToUpdate = _nwsDataObject.Persons.Where(x => x.SendToApp && x.IsAppPerson).ToList();
                    personsToDelete = _nwsDataObject.Persons.Where(x => x.SendToApp && !x.IsAppPerson).ToList();
                }

                if (appDataToSendSummary.Any(x => x.Count > 0 && x.IsSelected && HelperMethods.IsAppDataToSendType(x.Type, AppDataToSendTypes.CLMAssignment)))
                {
                    cLMAssignmentsToUpdate = _nwsDataObject.CLMAssignments.Where(x => x.SendToApp).ToList();
                }

                if (appDataToSendSummary.Any(x => x.Count > 0 && x.IsSelected && HelperMethods.IsAppDataToSendType(x.Type, AppDataToSendTypes.Assignment)))
                {
                    assignmentsToUpdate = _nwsDataObject.Assignments.Where(x => x.SendToApp).ToList();
                }

                if (appDataToSendSummary.Any(x => x.Count > 0 && x.IsSelected && HelperMethods.IsAppDataToSendType(x.Type, AppDataToSendTypes.Duty)))
                {
                    // The complement of the congregation-duty filter above: duties whose AssignTo
                    // is not MyCongregation.
                    congregationDutiesToUpdate = _nwsDataObject.Duties.Where(x => x.SendToApp && x.AssignTo != AssignToTypes.MyCongregation).ToList();
                }

                // Collects every person whose object must be rebuilt. Union drops duplicates, so
                // an ID in both lists appears once.
                List<int> allPersonIDs = personsToUpdate.Select(x => x.PersonID).Union(personsToDelete.Select(x => x.PersonID)).ToList();

                // For each CLM assignment, the delegate is added when DelegateID is above zero,
                // otherwise the person. For example, person 12 with DelegateID 30 adds 30, not 12.
                // Assignments whose person is not in PersonsList add no ID.
                foreach (CLMAssignment assignment in cLMAssignmentsToUpdate)
                {
                    Person assignmentPerson = _nwsDataObject.PersonsList.FirstOrDefault(x => x.PersonID == assignment.PersonID);
                    if (assignmentPerson != null)
                    {
                        int personID = assignmentPerson.PersonID;
                        if (assignmentPerson.DelegateID > 0)
                        {
                            personID = assignmentPerson.DelegateID;
                        }

                        if (!allPersonIDs.Contains(personID))
                        {
                            allPersonIDs.Add(personID);
                        }
                    }
                }

                // Assignment and duty person IDs are also kept in their own lists, because
                // UpdatePersonObjects takes them separately as well as within the combined set.
                List<int> assignmentPersonIDs = new List<int>();
                foreach (Assignment assignment in assignmentsToUpdate)
                {
                    foreach (int personID in _nwsDataObject.GetAssignmentPersonIDs(assignment))
                    {
                        if (!assignmentPersonIDs.Contains(personID))
                        {
                            assignmentPersonIDs.Add(personID);
                        }
                    }
                }

                List<int> dutyPersonIDs = new List<int>();
                foreach (Duty duty in congregationDutiesToUpdate)
                {
                    foreach (int personID in _nwsDataObject.GetDutyPersonIDs(duty))
                    {
                        if (!dutyPersonIDs.Contains(personID))
                        {
                            dutyPersonIDs.Add(personID);
                        }
                    }
                }

                // For example, {3, 5} joined with assignment IDs {5, 8} and duty IDs {8} gives {3,
                // 5, 8}.
                allPersonIDs = allPersonIDs.Union(assignmentPersonIDs).Union(dutyPersonIDs).ToList();

                // If no person is touched, the call is skipped, and nothing in this group is
                // logged or cleared.
                if (allPersonIDs.Count() > 0)
                {
                    await _nwsDataObject.AppConnector.UpdatePersonObjects(allPersonIDs, personsToUpdate, personsToDelete,
                        cLMAssignmentsToUpdate, assignmentsToUpdate, assignmentPersonIDs, dutyPersonIDs);

                    if (_nwsDataObject.AppConnector.AppStatus == AppStatus.Connected)
                    {
                        // Persons
                        if (personsToUpdate.Count > 0 || personsToDelete.Count > 0)
                        {
                            string log = "";

                            foreach (Person person in personsToUpdate)
                            {
                                log += " - " + person.DisplayName + Environment.NewLine;
                            }

                            foreach (Person person in personsToDelete)
                            {
                                string name = person.DisplayName;
                                if (person.Deleted)
                                {
                                    name = person.DeleteLog;
                                }
                                log += " - " + _nwsDataObject.ProgramUI.Delete + " " + name + Environment.NewLine;
                            }

                            appDataLogs.Add(DataLogCreator.CreateAppDataLog(_nwsDataObject, log, AppDataSentLogCategories.Persons));
                            _nwsDataObject.ClearAppDataToSend(AppDataToSendTypes.Person);
                        }

                        // CLM Assignments
                        if (cLMAssignmentsToUpdate.Count > 0)
                        {
                            string log = "";

                            foreach (CLMAssignment assignment in cLMAssignmentsToUpdate)
                            {
                                log += " - " + DataLogCreator.CreateDataLogText(_nwsDataObject, assignment) + Environment.NewLine;
                            }

                            appDataLogs.Add(DataLogCreator.CreateAppDataLog(_nwsDataObject, log, AppDataSentLogCategories.MidweekMeeting));
                            _nwsDataObject.ClearAppDataToSend(AppDataToSendTypes.CLMAssignment);
                        }

                        // Assignments
                        if (assignmentsToUpdate.Count > 0)
                        {
                            // Assignments are split by type. Public talk or weekend types go to a
                            // WeekendMeeting entry and all others to a FieldService entry, and
                            // each entry is added only if it has lines.
                            string logPublicTalkWeekend = "";
                            string logFSSchedule = "";

                            foreach (Assignment assignment in assignmentsToUpdate)
                            {
                                if (HelperMethods.IsAssignmentPublicTalkOrWeekend(assignment.Type))
                                {
                                    logPublicTalkWeekend += " - " + DataLogCreator.CreateDataLogText(_nwsDataObject, assignment) + Environment.NewLine;
                                }
                                else
                                {
                                    logFSSchedule += " - " + DataLogCreator.CreateDataLogText(_nwsDataObject, assignment) + Environment.NewLine;
                                }
                            }

                            if (logPublicTalkWeekend != "")
                            {
                                appDataLogs.Add(DataLogCreator.CreateAppDataLog(_nwsDataObject, logPublicTalkWeekend, AppDataSentLogCategories.WeekendMeeting));
                            }

                            if (logFSSchedule != "")
                            {
                                appDataLogs.Add(DataLogCreator.CreateAppDataLog(_nwsDataObject, logFSSchedule, AppDataSentLogCategories.FieldService));
                            }

                            // The Assignment type is cleared once, whether one or two entries were
                            // written.
                            _nwsDataObject.ClearAppDataToSend(AppDataToSendTypes.Assignment);
                        }

                        // Congregation Duties (non schedule)
                        if (congregationDutiesToUpdate.Count > 0)
                        {
                            string log = "";
                            foreach (Duty duty in congregationDutiesToUpdate)
                            {
                                log += " - " + DataLogCreator.CreateDataLogText(_nwsDataObject, duty) + Environment.NewLine;
                            }

                            appDataLogs.Add(DataLogCreator.CreateAppDataLog(_nwsDataObject, log, AppDataSentLogCategories.Duties));
                            _nwsDataObject.ClearAppDataToSend(AppDataToSendTypes.Duty);
                        }
                    }
                }
            }

            // Publishers
            if (_nwsDataObject.AppConnector.AppStatus != AppStatus.Error)
            {
                // Needs both a selected, non-empty Publishers row and PublishersSendToApp.
                // AppShowPublisherInformation then decides between updating and removing the
                // publishers object, and both outcomes are logged with the same label.
                if (appDataToSendSummary.Any(x => x.Count > 0 && x.IsSelected && HelperMethods.IsAppDataToSendType(x.Type, AppDataToSendTypes.Publishers)) && _nwsDataObject.PublishersSendToApp)
                {
                    if (_nwsDataObject.CongregationApp.AppShowPublisherInformation)
                    {
                        await _nwsDataObject.AppConnector.UpdatePublishersObject();
                    }
                    else
                    {
                        await _nwsDataObject.AppConnector.RemovePublishersObject();
                    }

                    if (_nwsDataObject.AppConnector.AppStatus == AppStatus.Connected)
                    {
                        appDataLogs.Add(DataLogCreator.CreateAppDataLog(_nwsDataObject, " - " + _nwsDataObject.ProgramUI.PublishersInformation, AppDataSentLogCategories.Persons));
                        _nwsDataObject.ClearAppDataToSend(AppDataToSendTypes.Publishers);
                    }
                }
            }

            // Public Witnessing Reservations
            if (appDataToSendSummary.Any(x => x.Count > 0 && x.IsSelected && HelperMethods.IsAppDataToSendType(x.Type, AppDataToSendTypes.PublicWitnessingReservation)))
            {
                if (appDataToSendSummary.Any(x => x.Count > 0 && x.IsSelected && HelperMethods.IsAppDataToSendType(x.Type, AppDataToSendTypes.PublicWitnessingReservation)))
                {
                    // AppShowPublicWitnessing decides whether reservations are updated or removed
                    // in the app.
                    if (_nwsDataObject.CongregationApp.AppShowPublicWitnessing)
                    {
                        await _nwsDataObject.AppConnector.UpdatePublicWitnessingReservations();
                    }
                    else
                    {
                        await _nwsDataObject.AppConnector.RemovePublicWitnessingReservations();
                    }

                    if (_nwsDataObject.AppConnector.AppStatus == AppStatus.Connected)
                    {
                        appDataLogs.Add(DataLogCreator.CreateAppDataLog(_nwsDataObject, " - " + _nwsDataObject.ProgramUI.PublicWitnessingReservations, AppDataSentLogCategories.FieldService));
                        _nwsDataObject.ClearAppDataToSend(AppDataToSendTypes.PublicWitnessingReservation);
                    }
                }
            }

            // Territories
            if (_nwsDataObject.AppConnector.AppStatus != AppStatus.Error)
            {
                if (appDataToSendSummary.Any(x => x.Count > 0 && x.IsSelected && HelperMethods.IsAppDataToSendType(x.Type, AppDataToSendTypes.Territory)))
                {
                    // Sends territories that allow self assignment, or that
                    // GetTerritoryDateAssigned reports an assigned date for.
                    List<Territory> territoriesAssignedList = _nwsDataObject.TerritoriesList.Where(x => x.AllowSelfAssign || _nwsDataObject.GetTerritoryDateAssigned(x.ID) != null).ToList();
                    (IDictionary<string, object> value, string tempDataSource) = AppObjectCreator.CreateTerritoriesObject(_nwsDataObject, territoriesAssignedList);

                    // A non-blank tempDataSource skips the upload entirely. The Territory type
                    // then stays pending and nothing is logged.
                    if (string.IsNullOrWhiteSpace(tempDataSource))
                    {
                        // Stamps the send time as Unix milliseconds under "t" and adds an expiry
                        // DATA_EXPIRY_DAYS_APP_TERRITORY_ADDRESS days from now, converted to UTC,
                        // before the dictionary is uploaded.
                        value.Add("t", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
                        value.Add("expiryDate", DateTime.Now.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_APP_TERRITORY_ADDRESS).ToUniversalTime());

                        await _nwsDataObject.AppConnector.UpdateTerritoriesObject(value);

                        if (_nwsDataObject.AppConnector.AppStatus == AppStatus.Connected)
                        {
                            string log = "";
                            foreach (Territory territory in territoriesAssignedList)
                            {
                                log += " - " + _nwsDataObject.GetTerritoryCodeAndName(territoryID: territory.ID, territory: territory) + Environment.NewLine;
                            }

                            appDataLogs.Add(DataLogCreator.CreateAppDataLog(_nwsDataObject, log, AppDataSentLogCategories.Territories));
                            _nwsDataObject.ClearAppDataToSend(AppDataToSendTypes.Territory);
                        }
                    }
                }
            }

            // Territory Addresses
            if (_nwsDataObject.AppConnector.AppStatus != AppStatus.Error)
            {
                if (appDataToSendSummary.Any(x => x.Count > 0 && x.IsSelected && HelperMethods.IsAppDataToSendType(x.Type, AppDataToSendTypes.TerritoryAddress)))
                {
                    // Territory IDs come from both addresses and apartments flagged SendToApp, and
                    // Distinct keeps one per territory. For example, addresses in 2, 2 and 5 plus
                    // an apartment in 5 give [2, 5].
                    IEnumerable<int> territoriesWithAddress = _nwsDataObject.TerritoryAddresses.Where(address => address.SendToApp).Select(address => address.TerritoryID);
                    IEnumerable<int> territoriesWithApartment = _nwsDataObject.TerritoryAddressApartments.Where(apartment => apartment.SendToApp).Select(apartment => apartment.TerritoryID);
                    List<int> uniqueTerritories = territoriesWithAddress.Concat(territoriesWithApartment).Distinct().ToList();

                    await _nwsDataObject.AppConnector.UpdateTerritoryAddressObjects(uniqueTerritories);

                    if (_nwsDataObject.AppConnector.AppStatus == AppStatus.Connected)
                    {
                        string log = "";
                        foreach (int territoryID in uniqueTerritories)
                        {
                            log += " - " + _nwsDataObject.GetTerritoryCodeAndName(territoryID: territoryID) + Environment.NewLine;
                        }

                        appDataLogs.Add(DataLogCreator.CreateAppDataLog(_nwsDataObject, log, AppDataSentLogCategories.Territories));
                        _nwsDataObject.ClearAppDataToSend(AppDataToSendTypes.TerritoryAddress);
                    }
                }
            }

            // Send Logs
            if (_nwsDataObject.AppConnector.AppStatus == AppStatus.Connected)
            {
                // Logs and notifications go out only if the last status is Connected. All
                // collected logs are sent in one call with the Synced category.
                if (appDataLogs.Count > 0)
                {
                    await _nwsDataObject.AppConnector.SendAppDataLogs(appDataLogs, PublicSpeakerSharing.AppLogCategories.Synced);
                }

                // Notifications are sent after the data and the logs. With an empty Notifications
                // list this step does nothing.
                await SendNotifications();
            }
        }

        /// <summary>
        /// Has no can-execute test, so it is always enabled.
        /// </summary>
        public ICommand RefreshAppDataToSendSummary { get { return new RelayCommand(RefreshAppDataToSendSummaryExecuteAsync); } }

        /// <summary>
        /// Runs synchronously: it only asks the data object to rebuild the summary.
        /// </summary>
        private void RefreshAppDataToSendSummaryExecuteAsync()
        {
            _nwsDataObject.BuildDataToSend();
        }

        public ICommand ClearAppData { get { return new RelayCommand(ClearAppDataExecuteAsync, CanClearAppDataExecute); } }

        private bool CanClearAppDataExecute()
        {
            return _nwsDataObject.AppDataToSendSummary.Any(x => x.Count > 0 && x.IsSelected);
        }

        private void ClearAppDataExecuteAsync()
        {
            // Modal confirmation with this view model as DataContext. ShowDialog returns a
            // nullable bool, and only an explicit true goes ahead.
            bool? result = new CustomAreYouSure
            {
                Owner = Application.Current.MainWindow,
                DataContext = this,
            }.ShowDialog();

            if (result == true)
            {
                // ToList copies the rows first, because ResetSendToAppFlags may change the summary
                // while the loop runs.
                foreach (AppDataToSend appDataToSend in _nwsDataObject.AppDataToSendSummary.Where(x => x.Count > 0 && x.IsSelected).ToList())
                {
                    // Each selected, non-empty row is reset by its type, while unselected rows
                    // keep their pending items.
                    _nwsDataObject.ResetSendToAppFlags(appDataToSend.Type, false, true);
                }
            }
        }

        public ICommand ClearAllAppData { get { return new RelayCommand(ClearAllAppDataExecuteAsync, CanClearAllAppDataExecute); } }

        private bool CanClearAllAppDataExecute()
        {
            // Enabled whenever the summary has any row, even if every row is unselected or has a
            // zero count.
            return _nwsDataObject.AppDataToSendSummary.Count > 0;
        }

        private void ClearAllAppDataExecuteAsync()
        {
            bool? result = new CustomAreYouSure
            {
                Owner = Application.Current.MainWindow,
                DataContext = this,
            }.ShowDialog();

            if (result == true)
            {
                // Clears every type in one call through AppDataToSendTypes.All, regardless of
                // selection.
                _nwsDataObject.ClearAppDataToSend(AppDataToSendTypes.All);
            }
        }

        public ICommand ClearSendNotificationsError { get { return new RelayCommand(ClearSendNotificationsErrorExecuteAsync, CanClearSendNotificationsErrorExecute); } }

        private bool CanClearSendNotificationsErrorExecute()
        {
            // Always enabled.
            return true;
        }

        private void ClearSendNotificationsErrorExecuteAsync()
        {
            // Besides hiding the error, resetting AppStatus to Connected lets the next send pass
            // the checks that skip groups on Error.
            SendNotificationsError = false;
            _nwsDataObject.AppConnector.AppStatus = AppStatus.Connected;
        }

        #region methods

        /// <summary>
        /// AppNotificationsCreator returns a new collection. Assigning it through the setter raises
        /// change notices for Notifications and ShowNone.
        /// </summary>
        public void CreateNotifications()
        {
            Notifications = AppNotificationsCreator.CreateNotifications(_nwsDataObject);
        }

        /// <summary>
        /// Groups entries by ID, and each ID becomes one call carrying all of its device tokens
        /// joined by commas. For example, three entries with ID 4 and tokens a, b and c give one
        /// call with "a,b,c". Only the first entry of each group is passed as the payload.
        /// </summary>
        private async Task SendNotifications()
        {
            List<int> notificationIDs = Notifications.Select(x => x.ID).Distinct().ToList();

            foreach (int notificationID in notificationIDs)
            {
                List<Notification> notificationsToSend = Notifications.Where(x => x.ID == notificationID).ToList();
                Notification notification = notificationsToSend.FirstOrDefault();
                List<string> deviceTokens = notificationsToSend.Select(x => x.DeviceToken).ToList();

                string deviceTokensString = string.Join(",", deviceTokens);

                // The result is dynamic, so responses, success and error.message are resolved at
                // run time, and a missing member fails only when it is read.
                dynamic notificationResult = await _nwsDataObject.AppConnector.SendNotifications(_nwsDataObject.Settings.AppServerID, notification, deviceTokensString);

                // If this call fails, no Result is written for the group and the loop goes on to
                // the next ID.
                if (_nwsDataObject.AppConnector.AppStatus == AppStatus.Connected)
                {
                    // Responses are matched to entries by position: the n-th response belongs to
                    // the n-th entry, the same order used to build the token string.
                    int notifIndex = 0;

                    foreach (var response in notificationResult.responses)
                    {
                        // This bound ignores responses beyond the entry count. If there are fewer
                        // responses than entries, the remaining entries get no Result.
                        if (notifIndex < notificationsToSend.Count)
                        {
                            if (response.success)
                            {
                                notificationsToSend[notifIndex].Result = _nwsDataObject.ProgramUI.Sent;
                            }
                            else
                            {
                                // The failure text is SendFail, plus ": " and the error message
                                // when the response includes one.
                                string result = _nwsDataObject.ProgramUI.SendFail;
                                if (response.error != null)
                                {
                                    result += ": " + response.error.message;
                                }

                                notificationsToSend[notifIndex].Result = result;
                            }
                        }

                        notifIndex++;
                    }
                }
            }
        }

        #endregion
    }
}
