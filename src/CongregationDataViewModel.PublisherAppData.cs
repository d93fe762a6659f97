/*
 * Manages the view model's link to the publisher app in both directions.
 * LoadNWPublisherAppConnection gives the configured app servers regional display names and creates
 * the AppConnector, reporting failure as a tuple instead of throwing. On the outgoing side,
 * ClearAppDataToSend resets pending-send markers and then calls BuildDataToSend so the summary
 * shows what remains. These markers are flags on entities, single view-model flags, or collections
 * of dates and person IDs. On the incoming side, AppDataToReceiveList is changed on the UI
 * dispatcher, and each change raises notifications for the list, its summary and
 * HasAppDataToReceive so bound views refresh together.
 */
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
        public (bool success, string message) LoadNWPublisherAppConnection()
        {
            // Works on a new list built from the configured servers; IDs 1 through 5 get localized
            // region names from ProgramUI, and any other server keeps the DisplayName it already
            // has.
            AppServers = Config.APP_SERVERS.ToList();
            AppServers.Where(x => x.ID == 1).FirstOrDefault().DisplayName = ProgramUI.NorthAmerica;
            AppServers.Where(x => x.ID == 2).FirstOrDefault().DisplayName = ProgramUI.SouthAmerica;
            AppServers.Where(x => x.ID == 3).FirstOrDefault().DisplayName = ProgramUI.Europe;
            AppServers.Where(x => x.ID == 4).FirstOrDefault().DisplayName = ProgramUI.AsiaPacific;
            AppServers.Where(x => x.ID == 5).FirstOrDefault().DisplayName = ProgramUI.Africa;

            // Raised after the names are set so a bound server picker reads the localized names.
            RaisePropertyChanged("AppServers");

            try
            {
                // The connector is given this view model. Any exception from its construction
                // becomes a false result carrying the full exception text, which leaves reporting
                // to the caller.
                AppConnector = new DataConnection.AppConnector(this);

                return (true, "");
            }
            catch (Exception ex)
            {
                return (false, "LoadNWPublisherAppConnection Error: " + ex.ToString());
            }
        }


        /// <summary>
        /// Marks every entry of AppDataToReceiveListSelectedTypeList as selected; an empty list
        /// changes nothing.
        /// </summary>
        void SetSelectedAppDataToReceiveIsSelected()
        {
            foreach (AppDataToReceive type in AppDataToReceiveListSelectedTypeList)
            {
                type.IsSelected = true;
            }
        }


        /// <summary>
        /// Clears pending-send state for one type, or for every type when All is passed, then
        /// rebuilds the summary. Each branch must match how BuildDataToSend counts that
        /// type, or the row will reappear after clearing.
        /// </summary>
        public void ClearAppDataToSend(UI_Objects.Enums.AppDataToSendTypes appDataToSendType)
        {
            if (appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.Congregation || appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.All)
            {
                // The congregation record is a single object, so one flag covers it, unlike the
                // collection-based types below.
                Congregation.SendToApp = false;
            }

            if (appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.InformationBoard || appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.All)
            {
                // Announcements and documents both belong to the information board, so both are
                // cleared here, and SendNotification is reset along with SendToApp so no
                // notification request stays on an item that is no longer pending.
                foreach (CongregationAnnouncement announcement in CongregationAnnouncements.Where(x => x.SendToApp))
                {
                    announcement.SendToApp = false;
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
                // Authentication changes are held as person IDs queued for update and for deletion
                // rather than as flags on Person, so clearing empties both queues.
                PersonAuthenticationUpdatePersonIDs.Clear();
                PersonAuthenticationDeletePersonIDs.Clear();
            }

            if (appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.Publishers || appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.All)
            {
                // Publishers and the public witnessing schedule are tracked by single view-model
                // flags rather than per item.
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
                // Meeting schedules are pending by date: each of these four collections holds its
                // own dates, and clearing one type leaves the other three untouched.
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

            if (appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.Duty || appDataToSendType == UI_Objects.Enums.AppDataToSendTypes.All)
            {
                // Duties share one collection but are split by AssignTo. This branch clears only
                // duties not assigned to MyCongregation, and the CongregationDuty branch below
                // clears only those that are, so clearing one type keeps the other pending; All
                // clears both.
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
                // Clearing the address type also resets pending apartments, which are cleared
                // under the same type.
                foreach (TerritoryAddress address in TerritoryAddresses.Where(x => x.SendToApp))
                {
                    address.SendToApp = false;
                }

                foreach (TerritoryAddressApartment apartment in TerritoryAddressApartments.Where(x => x.SendToApp))
                {
                    apartment.SendToApp = false;
                }
            }

            // Runs once after all branches, so the summary is recalculated a single time even when
            // All clears every type.
            BuildDataToSend();
        }


        public void AddAppDataToReceive(AppDataToReceive appDataToReceive)
        {
            // Dispatcher.Invoke runs the add synchronously on the UI thread. This lets the method
            // be called from a background thread while the list is only touched on the UI thread,
            // and the list is already updated when the notifications below fire.
            Application.Current.Dispatcher.Invoke(() =>
            {
                AppDataToReceiveList.Add(appDataToReceive);
            });

            // The summary and HasAppDataToReceive are raised with the list so bindings to them
            // re-read after every change.
            RaisePropertyChanged("AppDataToReceiveList");
            RaisePropertyChanged("AppDataToReceiveSummary");
            RaisePropertyChanged(nameof(HasAppDataToReceive));
        }


        /// <summary>
        /// Mirrors AddAppDataToReceive: removal runs on the UI thread and the same three
        /// notifications follow.
        /// </summary>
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


        public void ClearAppDataToReceive()
        {
            // Application.Current can be null when no WPF Application object exists, so the list
            // is then cleared directly on the calling thread.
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

            // These Received collections are cleared on the calling thread, not through the
            // dispatcher, so no received data remains once the list is emptied.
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

        public string GetMyLogName()
        {
            // If several persons match Settings.SharedPersonID, the first in PersonsListHere wins;
            // no match yields an empty string rather than null.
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
