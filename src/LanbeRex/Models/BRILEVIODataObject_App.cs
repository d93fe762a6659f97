using NWS_Desktop.DataConnection;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.Views.OtherViews;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using NWS_Desktop.Models;
using UI_Objects = NWS_Desktop.UI_Objects;
using DataConnection = NWS_Desktop.DataConnection;

    #region App
    public sealed partial class CongregationDataViewModel
    {
        /// <summary>
        /// Builds the server list and the app connector. A failure in the connector is returned as
        /// (false, message) rather than thrown, so the caller decides how to report it.
        /// </summary>
        public (bool success, string message) LoadNWPublisherAppConnection()
        {
            // ToList copies the configured servers into a new list, so the display names below are
            // set on this list's items before the UI is told about it.
            AppServers = Config.APP_SERVERS.ToList();
            // FirstOrDefault returns null when no server has this ID, and setting DisplayName
            // would then throw. This happens outside the try block, so it is not turned into a
            // (false, message) result.
            AppServers.Where(x => x.ID == 1).FirstOrDefault().DisplayName = ProgramUI.NorthAmerica;
            AppServers.Where(x => x.ID == 2).FirstOrDefault().DisplayName = ProgramUI.SouthAmerica;
            AppServers.Where(x => x.ID == 3).FirstOrDefault().DisplayName = ProgramUI.Europe;
            AppServers.Where(x => x.ID == 4).FirstOrDefault().DisplayName = ProgramUI.AsiaPacific;
            AppServers.Where(x => x.ID == 5).FirstOrDefault().DisplayName = ProgramUI.Africa;

            // The list was replaced with a new one, so the binding is notified once, after every
            // display name is set.
            RaisePropertyChanged("AppServers");

            try
            {
                AppConnector = new DataConnection.AppConnector(this);

                return (true, "");
            }
            catch (Exception ex)
            {
                return (false, "LoadNWPublisherAppConnection Error: " + ex.ToString());
            }
        }


        /// <summary>
        /// Marks every type in the selected-type list as selected. This only sets flags to true and
        /// never clears one.
        /// </summary>
        void SetSelectedAppDataToReceiveIsSelected()
        {
            foreach (AppDataToReceive type in AppDataToReceiveListSelectedTypeList)
            {
                type.IsSelected = true;
            }
        }


        /// <summary>
        /// Rebuilds the whole pending-send summary from the current SendToApp flags and pending
        /// ID/date lists. A type with nothing pending gets no row, so an empty collection means
        /// there is nothing to send. Every row starts selected.
        /// </summary>
        public void CreateAppDataToSendSummary()
        {
            ObservableCollection<AppDataToSend> appDataToSendSummary = new ObservableCollection<AppDataToSend>();

            if (Congregation.SendToApp)
            {
                // Single-object types such as the congregation, publishers and the public
                // witnessing schedule always show Count 1, because they are sent whole.
                appDataToSendSummary.Add(new AppDataToSend() { Type = UI_Objects.Enums.AppDataToSendTypes.Congregation, Count = 1, IsSelected = true });
            }

            // Announcements and documents share one InformationBoard row. For example, 2 flagged
            // announcements and 3 flagged documents give Count 5.
            int count = CongregationAnnouncements.Count(x => x.SendToApp) + CongregationDocuments.Count(x => x.SendToApp);
            if (count > 0)
            {
                appDataToSendSummary.Add(new AppDataToSend() { Type = UI_Objects.Enums.AppDataToSendTypes.InformationBoard, Count = count, IsSelected = true });
            }

            int count_congregationEvents = CongregationEvents.Count(x => x.SendToApp);
            if (count_congregationEvents > 0)
            {
                appDataToSendSummary.Add(new AppDataToSend() { Type = UI_Objects.Enums.AppDataToSendTypes.CongregationEvent, Count = count_congregationEvents, IsSelected = true });
            }

            int count_persons = Persons.Count(x => x.SendToApp);
            if (count_persons > 0)
            {
                appDataToSendSummary.Add(new AppDataToSend() { Type = UI_Objects.Enums.AppDataToSendTypes.Person, Count = count_persons, IsSelected = true });
            }

            // The row appears if either list has entries. Its count is updates plus deletes, so 2
            // updates and 1 delete give Count 3.
            if (PersonAuthenticationUpdatePersonIDs.Count > 0 ||
                PersonAuthenticationDeletePersonIDs.Count > 0)
            {
                appDataToSendSummary.Add(new AppDataToSend() { Type = UI_Objects.Enums.AppDataToSendTypes.PersonAuthentication, Count = PersonAuthenticationUpdatePersonIDs.Count + PersonAuthenticationDeletePersonIDs.Count, IsSelected = true });
            }

            if (PublishersSendToApp)
            {
                appDataToSendSummary.Add(new AppDataToSend() { Type = UI_Objects.Enums.AppDataToSendTypes.Publishers, Count = 1, IsSelected = true });
            }

            int count_CLMAssignments = CLMAssignments.Count(x => x.SendToApp);
            if (count_CLMAssignments > 0)
            {
                appDataToSendSummary.Add(new AppDataToSend() { Type = UI_Objects.Enums.AppDataToSendTypes.CLMAssignment, Count = count_CLMAssignments, IsSelected = true });
            }

            int count_PrivateAssignments = Assignments.Count(x => x.SendToApp);
            if (count_PrivateAssignments > 0)
            {
                appDataToSendSummary.Add(new AppDataToSend() { Type = UI_Objects.Enums.AppDataToSendTypes.Assignment, Count = count_PrivateAssignments, IsSelected = true });
            }

            // Schedule rows also require Edit access to at least one related view. Pending dates
            // stay in their lists when the user lacks that access; they are just not listed.
            if (MidweekMeetingScheduleAssignmentsSendToAppDates.Count > 0)
            {
                if (UserAccess.ScheduleLifeAndMinistryMeetingAccess == UI_Objects.Enums.ViewAccessTypes.Edit ||
                    UserAccess.ScheduleLocalNeedsAccess == UI_Objects.Enums.ViewAccessTypes.Edit ||
                    UserAccess.CongregationEventsAccess == UI_Objects.Enums.ViewAccessTypes.Edit)
                {
                    appDataToSendSummary.Add(new AppDataToSend() { Type = UI_Objects.Enums.AppDataToSendTypes.MidweekMeetingScheduleAssignments, Count = MidweekMeetingScheduleAssignmentsSendToAppDates.Count, IsSelected = true });
                }
            }

            if (MidweekMeetingScheduleDutiesSendToAppDates.Count > 0)
            {
                if (UserAccess.ScheduleDutiesAccess == UI_Objects.Enums.ViewAccessTypes.Edit ||
                    UserAccess.ScheduleCleaningAccess == UI_Objects.Enums.ViewAccessTypes.Edit ||
                    UserAccess.CongregationEventsAccess == UI_Objects.Enums.ViewAccessTypes.Edit)
                {
                    appDataToSendSummary.Add(new AppDataToSend() { Type = UI_Objects.Enums.AppDataToSendTypes.MidweekMeetingScheduleDuties, Count = MidweekMeetingScheduleDutiesSendToAppDates.Count, IsSelected = true });
                }
            }

            if (WeekendMeetingScheduleAssignmentsSendToAppDates.Count > 0)
            {
                if (UserAccess.SchedulePublicTalksAccess == UI_Objects.Enums.ViewAccessTypes.Edit ||
                    UserAccess.CongregationEventsAccess == UI_Objects.Enums.ViewAccessTypes.Edit)
                {
                    appDataToSendSummary.Add(new AppDataToSend() { Type = UI_Objects.Enums.AppDataToSendTypes.WeekendMeetingScheduleAssignments, Count = WeekendMeetingScheduleAssignmentsSendToAppDates.Count, IsSelected = true });
                }
            }

            if (WeekendMeetingScheduleDutiesSendToAppDates.Count > 0)
            {
                if (UserAccess.ScheduleDutiesAccess == UI_Objects.Enums.ViewAccessTypes.Edit ||
                    UserAccess.ScheduleCleaningAccess == UI_Objects.Enums.ViewAccessTypes.Edit ||
                    UserAccess.CongregationEventsAccess == UI_Objects.Enums.ViewAccessTypes.Edit)
                {
                    appDataToSendSummary.Add(new AppDataToSend() { Type = UI_Objects.Enums.AppDataToSendTypes.WeekendMeetingScheduleDuties, Count = WeekendMeetingScheduleDutiesSendToAppDates.Count, IsSelected = true });
                }
            }

            int count_groups = FieldServiceSchedules.Count(x => x.SendToApp);
            if (count_groups > 0)
            {
                appDataToSendSummary.Add(new AppDataToSend() { Type = UI_Objects.Enums.AppDataToSendTypes.FieldServiceSchedule, Count = count_groups, IsSelected = true });
            }

            if (PublicWitnessingScheduleSendToApp)
            {
                appDataToSendSummary.Add(new AppDataToSend() { Type = UI_Objects.Enums.AppDataToSendTypes.PublicWitnessingSchedule, Count = 1, IsSelected = true });
            }

            int count_reservations = PublicWitnessingReservations.Count(x => x.SendToApp);
            if (count_reservations > 0)
            {
                appDataToSendSummary.Add(new AppDataToSend() { Type = UI_Objects.Enums.AppDataToSendTypes.PublicWitnessingReservation, Count = count_reservations, IsSelected = true });
            }

            // Duties are split by AssignTo. Duties for MyCongregation go to the CongregationDuty
            // row and all others go to the Duty row, so each flagged duty is counted exactly once.
            // ClearAppDataToSend uses the same split.
            int count_local = Duties.Count(x => x.SendToApp && x.AssignTo != UI_Objects.Enums.AssignToTypes.MyCongregation);
            if (count_local > 0)
            {
                appDataToSendSummary.Add(new AppDataToSend() { Type = UI_Objects.Enums.AppDataToSendTypes.Duty, Count = count_local, IsSelected = true });
            }

            int count_congregation = Duties.Count(x => x.SendToApp && x.AssignTo == UI_Objects.Enums.AssignToTypes.MyCongregation);
            if (count_congregation > 0)
            {
                appDataToSendSummary.Add(new AppDataToSend() { Type = UI_Objects.Enums.AppDataToSendTypes.CongregationDuty, Count = count_congregation, IsSelected = true });
            }

            int count_territories = Territories.Count(x => x.SendToApp);
            if (count_territories > 0)
            {
                appDataToSendSummary.Add(new AppDataToSend() { Type = UI_Objects.Enums.AppDataToSendTypes.Territory, Count = count_territories, IsSelected = true });
            }

            // Addresses and apartments share one TerritoryAddress row, and their counts are added
            // together.
            int count_addresses = TerritoryAddresses.Count(x => x.SendToApp) + TerritoryAddressApartments.Count(x => x.SendToApp);
            if (count_addresses > 0)
            {
                appDataToSendSummary.Add(new AppDataToSend() { Type = UI_Objects.Enums.AppDataToSendTypes.TerritoryAddress, Count = count_addresses, IsSelected = true });
            }

            // The summary is built off the UI thread and then assigned on the dispatcher thread,
            // because the UI is bound to it.
            Application.Current.Dispatcher.Invoke(() =>
            {
                AppDataToSendSummary = appDataToSendSummary;
            });

            // HasAppDataToSend depends on the new summary, so it is raised after the assignment.
            RaisePropertyChanged(nameof(HasAppDataToSend));
        }


        /// <summary>
        /// Clears pending-send state for one type, or for every type when All is passed, then
        /// rebuilds the summary. Each branch must match how CreateAppDataToSendSummary counts that
        /// type, or the row will reappear after clearing.
        /// </summary>
        public void ClearAppDataToSend(UI_Objects.Enums.AppDataToSendTypes appDataToSendType)
        {
            if (appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.Congregation || appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.All)
            {
                Congregation.SendToApp = false;
            }

            if (appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.InformationBoard || appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.All)
            {
                foreach (CongregationAnnouncement announcement in CongregationAnnouncements.Where(x => x.SendToApp))
                {
                    announcement.SendToApp = false;
                    // SendNotification is cleared along with SendToApp, so the next send does not
                    // carry over a notification for an announcement or document that was already
                    // cleared.
                    announcement.SendNotification = false;
                }

                foreach (CongregationDocument document in CongregationDocuments.Where(x => x.SendToApp))
                {
                    document.SendToApp = false;
                    document.SendNotification = false;
                }
            }

            if (appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.CongregationEvent || appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.All)
            {
                foreach (CongregationEvent evt in CongregationEvents.Where(x => x.SendToApp))
                {
                    evt.SendToApp = false;
                }
            }

            if (appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.Person || appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.All)
            {
                foreach (Person person in Persons.Where(x => x.SendToApp))
                {
                    person.SendToApp = false;
                }
            }

            if (appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.PersonAuthentication || appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.All)
            {
                PersonAuthenticationUpdatePersonIDs.Clear();
                PersonAuthenticationDeletePersonIDs.Clear();
            }

            if (appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.Publishers || appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.All)
            {
                PublishersSendToApp = false;
            }

            if (appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.CLMAssignment || appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.All)
            {
                foreach (CLMAssignment assignment in CLMAssignments.Where(x => x.SendToApp))
                {
                    assignment.SendToApp = false;
                }
            }

            if (appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.Assignment || appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.All)
            {
                foreach (Assignment assignment in Assignments.Where(x => x.SendToApp))
                {
                    assignment.SendToApp = false;
                }
            }

            if (appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.MidweekMeetingScheduleAssignments || appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.All)
            {
                MidweekMeetingScheduleAssignmentsSendToAppDates.Clear();
            }

            if (appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.MidweekMeetingScheduleDuties || appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.All)
            {
                MidweekMeetingScheduleDutiesSendToAppDates.Clear();
            }

            if (appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.WeekendMeetingScheduleAssignments || appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.All)
            {
                WeekendMeetingScheduleAssignmentsSendToAppDates.Clear();
            }

            if (appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.WeekendMeetingScheduleDuties || appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.All)
            {
                WeekendMeetingScheduleDutiesSendToAppDates.Clear();
            }

            if (appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.FieldServiceSchedule || appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.All)
            {
                foreach (FieldServiceSchedule grp in FieldServiceSchedules.Where(x => x.SendToApp))
                {
                    grp.SendToApp = false;
                }
            }

            if (appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.PublicWitnessingSchedule || appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.All)
            {
                PublicWitnessingScheduleSendToApp = false;
            }

            if (appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.PublicWitnessingReservation || appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.All)
            {
                foreach (PublicWitnessingReservation reservation in PublicWitnessingReservations.Where(x => x.SendToApp))
                {
                    reservation.SendToApp = false;
                }
            }

            // This uses the same AssignTo filter as the Duty row, so clearing Duty leaves
            // MyCongregation duties pending, and the reverse holds for CongregationDuty.
            if (appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.Duty || appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.All)
            {
                foreach (Duty duty in Duties.Where(x => x.SendToApp && x.AssignTo != UI_Objects.Enums.AssignToTypes.MyCongregation))
                {
                    duty.SendToApp = false;
                }
            }

            if (appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.CongregationDuty || appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.All)
            {
                foreach (Duty duty in Duties.Where(x => x.SendToApp && x.AssignTo == UI_Objects.Enums.AssignToTypes.MyCongregation))
                {
                    duty.SendToApp = false;
                }
            }

            if (appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.Territory || appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.All)
            {
                foreach (Territory territory in Territories.Where(x => x.SendToApp))
                {
                    territory.SendToApp = false;
                }
            }

            if (appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.TerritoryAddress || appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.All)
            {
                foreach (TerritoryAddress address in TerritoryAddresses.Where(x => x.SendToApp))
                {
                    address.SendToApp = false;
                }

                foreach (TerritoryAddressApartment apartment in TerritoryAddressApartments.Where(x => x.SendToApp))
                {
                    apartment.SendToApp = false;
                }
            }

            // The summary is rebuilt here so the UI drops the rows that were just cleared.
            CreateAppDataToSendSummary();
        }


        /// <summary>
        /// The list is changed on the dispatcher thread because it is bound to the UI. The summary
        /// and the has-data flag are derived from it, so they are raised along with it.
        /// </summary>
        public void AddAppDataToReceive(AppDataToReceive appDataToReceive)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                AppDataToReceiveList.Add(appDataToReceive);
            });

            RaisePropertyChanged("AppDataToReceiveList");
            RaisePropertyChanged("AppDataToReceiveSummary");
            RaisePropertyChanged(nameof(HasAppDataToReceive));
        }


        public void RemoveAppDataToReceive(AppDataToReceive appDataToReceive)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                AppDataToReceiveList.Remove(appDataToReceive);
            });

            RaisePropertyChanged("AppDataToReceiveList");
            RaisePropertyChanged("AppDataToReceiveSummary");
            RaisePropertyChanged(nameof(HasAppDataToReceive));
        }


        /// <summary>
        /// When there is no current Application (for example during shutdown), the list is cleared
        /// directly on the calling thread, so this method does not depend on a dispatcher being
        /// present.
        /// </summary>
        public void ClearAppDataToReceive()
        {
            System.Windows.Threading.Dispatcher dispatcher = Application.Current?.Dispatcher;
            if (dispatcher != null)
            {
                dispatcher.Invoke(() =>
                {
                    AppDataToReceiveList.Clear();
                });
            }
            else
            {
                AppDataToReceiveList.Clear();
            }

            // The Received* collections are cleared on the calling thread, not through the
            // dispatcher, unlike AppDataToReceiveList.
            ReceivedMidweekMeetingAttendance.Clear();
            ReceivedWeekendMeetingAttendance.Clear();
            ReceivedTerritories.Clear();
            ReceivedPublisherReports.Clear();
            ReceivedPersonInformation.Clear();
            ReceivedEmergencyContacts.Clear();
            ReceivedAwayPeriods.Clear();
            ReceivedLiteratureRequests.Clear();
            ReceivedHospitalityRequests.Clear();
            ReceivedTerritoryRequests.Clear();

            RaisePropertyChanged("AppDataToReceiveList");
            RaisePropertyChanged("AppDataToReceiveSummary");
            RaisePropertyChanged(nameof(HasAppDataToReceive));
        }
        #region Notifications

        /// <summary>
        /// Returns the first name of the person whose PersonID matches Settings.SharedPersonID.
        /// When no such person exists it returns an empty string instead of null.
        /// </summary>
        public string GetMyLogName()
        {
            Person myPerson = PersonsListHere.FirstOrDefault(x => x.PersonID == Settings.SharedPersonID);
            if (myPerson != null)
            {
                return myPerson.FirstName;
            }
            else
            {
                return "";
            }
        }
        #endregion Notifications
    }
    #endregion App
