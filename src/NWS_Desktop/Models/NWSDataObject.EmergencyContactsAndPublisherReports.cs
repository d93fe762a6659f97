/*
 * Keeps the view model's away-period text, emergency contacts, publisher reports and midweek
 * schedules in step with edits. Each AddUpdate method subscribes a change handler, then replaces
 * or appends the item by ID on the UI dispatcher. For a local change, not one from sharing, it
 * also stamps the kind-wide timestamp onto the item, starts the shared-data send timer and marks
 * people or publishers for the app. Every path then sets a dirty flag and restarts the save timer.
 * The change handlers repeat the local stamping for later property edits, and the Clear methods
 * reset the kind's timestamp to -1 or 0.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using MicroMvvm;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using static NWS_Desktop.DataConnection.CongregationSharingHelpers;
using HelperMethods = NWS_Desktop.Helpers.HelperMethods;
using NWS_Desktop.Models;

    public sealed partial class CongregationDataViewModel : ObservableObject
	{
        #region AwayPeriods

        /// <summary>
        /// The same lookup as FindAwayPeriodForAssignment, which holds the one copy of it.
        /// </summary>
        public AwayPeriod GetAwayPeriodForAssignmentOrDuty(CLMAssignment cLMAssignment, Assignment assignment, Duty duty)
            => FindAwayPeriodForAssignment(cLMAssignment, assignment, duty);

		/// <summary>
		/// True exactly when the lookup finds an away period covering the given assignment or duty.
		/// </summary>
		public bool IsAwayForAssignmentOrDuty(CLMAssignment cLMAssignment, Assignment assignment, Duty duty)
        {
			return GetAwayPeriodForAssignmentOrDuty(cLMAssignment, assignment, duty) != null;
		}

        public string GetAllPublicSpeakerAvailabilityText(Person speaker)
        {
            IEnumerable<AwayPeriod> fullList;

            // A speaker from this congregation is read from the congregation's own away-period
            // list; a visiting speaker's periods come from the speaker object itself.
            if (speaker.CongregationID == Congregation.ID)
            {
                fullList = AwayPeriodsList.Where(x => x.PersonID == speaker.ID).OrderBy(x => x.FromDate);
            }
            else
            {
                fullList = speaker.AwayPeriods.OrderBy(x => x.FromDate);
            }

            // With no periods at all, the result is a single all-dates-available line, still
            // ending in a newline.
            if (!fullList.Any())
            {
                return ProgramUI.AllDatesAvailable + Environment.NewLine;
            }

            string text = "";
            // Starts at DateTime.MinValue, so the first period always opens a new range.
            DateTime nextDate = new();

            // Merges sorted periods into ranges: a period starting on or before the current end
            // only extends it, and a later start closes the range and opens another. Example: 1–5
            // Jan, 4–10 Jan, 15–20 Jan gives "1 Jan - 10 Jan" and "15 Jan - 20 Jan". A period
            // starting 11 Jan would still open a new range, because the test is strictly after the
            // end date.
            foreach (var item in fullList)
            {
                if (item.FromDate.Date > nextDate.Date)
                {
                    // The first range has no earlier range to close, so no end date is written
                    // before it.
                    if (item != fullList.First())
                    {
                        text += nextDate.ToString(Settings.ShortDateFormat) + Environment.NewLine;
                    }

                    nextDate = item.ToDate;
                    text += ProgramUI.NotAvailable + ": " + item.FromDate.ToString(Settings.ShortDateFormat) + " - ";
                }
                else if (nextDate.Date < item.ToDate.Date)
                {
                    nextDate = item.ToDate;
                }

                // The last item closes whatever range is still open, whether it opened that range
                // or only extended it.
                if (item == fullList.Last())
                    text += nextDate.ToString(Settings.ShortDateFormat) + Environment.NewLine;
            }

            return text;
        }
        #endregion AwayPeriods
        #region EmergencyContacts

        public void AddUpdateEmergencyContact(EmergencyContact emergencyContact, bool fromSharing)
        {
            emergencyContact.PropertyChanged += PropertyChangeHandler21;

            // Invoke runs the collection change on the UI thread and waits for it, so the steps
            // below see the updated collection. An existing ID is replaced at the same position; a
            // new ID is appended.
            Application.Current.Dispatcher.Invoke(() =>
            {
                var old = EmergencyContacts.FirstOrDefault(x => x.ID == emergencyContact.ID);
                int index = (old != null) ? EmergencyContacts.IndexOf(old) : -1;

                if (index != -1)
                {
                    EmergencyContacts[index] = emergencyContact;
                }
                else
                {
                    EmergencyContacts.Add(emergencyContact);
                }
            });
            
            // Items that arrived through sharing keep the timestamp they came with and do not
            // start another send.
            if (!fromSharing)
            {
                // The kind-wide timestamp and the item's timestamp are set to the same value.
                DataTimestamps.EmergencyContactsTimestamp = HelperMethods.GetTimestampUtcNow;
                emergencyContact.Timestamp = DataTimestamps.EmergencyContactsTimestamp;

                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }

                if (CongregationApp.AppEnabled)
                {
                    // The owning person is matched on PersonID; if none is found, nothing is
                    // marked for the app.
                    Person person = PersonsList.FirstOrDefault(x => x.PersonID == emergencyContact.PersonID);
                    if (person is not null)
                    {
						if (CongregationApp.AppShowMyEmergencyContacts)
						{
							person.SendToApp = true;
						}

                        // Publisher information is re-sent only for people who have not had their
                        // personal information removed from the app.
                        if (CongregationApp.AppShowPublisherInformationEmergencyContactInformation && person.RemovePersonalInformationFromApp == false)
                        {
                            PublishersSendToApp = true;
                        }
                    }
				}
			}

            // The dirty flag, save timer and log run for both local and shared changes.
            FlagState19 = true;
            StartResetSaveTimer();
            LogWriter.WriteAddUpdateDeleteDataLog(this, emergencyContact, emergencyContact.Deleted, fromSharing);

            RaisePropertyChanged("EmergencyContacts");
            RaisePropertyChanged("EmergencyContactsList");
        }

        private void EmergencyContactChanged(object sender, PropertyChangedEventArgs e)
        {
            // The handler assigns Timestamp below. Ignoring these two property names keeps that
            // write, if it raises PropertyChanged, from being treated as an edit and re-entering
            // this path.
            if (e.PropertyName == "Timestamp" || e.PropertyName == "TimestampDate")
            {
                return;
            }

            EmergencyContact emergencyContact = (EmergencyContact)sender;

            DataTimestamps.EmergencyContactsTimestamp = HelperMethods.GetTimestampUtcNow;
            emergencyContact.Timestamp = DataTimestamps.EmergencyContactsTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                StartSendSharedDataTimer();
            }
            
			if (CongregationApp.AppEnabled )
			{
				Person person = PersonsList.FirstOrDefault(x => x.PersonID == emergencyContact.PersonID);

				if (person is not null)
				{
					if (CongregationApp.AppShowMyEmergencyContacts)
					{
						person.SendToApp = true;
					}

					if (CongregationApp.AppShowPublisherInformationEmergencyContactInformation && person.RemovePersonalInformationFromApp == false)
					{
						PublishersSendToApp = true;
					}
				}
			}

            FlagState19 = true;
            StartResetSaveTimer();
            // Only the change handler sets this diagnostics flag; the add path does not.
            DiagnosticsReport.EmergencyContacts = true;
        }

        /// <summary>
        /// Every contact gets the same single timestamp value. ToList takes a snapshot before the
        /// items are changed.
        /// </summary>
        public void UpdateAllEmergencyContactsTimestamp()
        {
            DataTimestamps.EmergencyContactsTimestamp = HelperMethods.GetTimestampUtcNow;

            foreach (var item in EmergencyContacts.ToList())
            {
                item.Timestamp = DataTimestamps.EmergencyContactsTimestamp;
            }
        }

        /// <summary>
        /// pullData chooses -1 for the timestamp, otherwise 0. The collection is emptied directly,
        /// without the dispatcher, logging or property notifications used by the add path.
        /// </summary>
        public void ClearAllEmergencyContacts(bool pullData = false)
        {
            EmergencyContacts.Clear();

            if (pullData)
            {
                DataTimestamps.EmergencyContactsTimestamp = -1;
            }
            else
            {
                DataTimestamps.EmergencyContactsTimestamp = 0;
            }

            FlagState19 = true;
            StartResetSaveTimer();
        }

        /// <summary>
        /// Picks random IDs from 1000000 to 9999998, because the upper bound of Random.Next is
        /// exclusive. It retries up to 10000 times to avoid an ID already in use, then returns a
        /// final value that is not checked against existing IDs.
        /// </summary>
        public int EmergencyContactsNextID()
        {
            int tries = 0;
            while (tries < 10000)
            {
                int id = Random.Next(1000000, 9999999);
                if (!EmergencyContacts.Any(x => x.ID == id))
                {
                    return id;
                }
                else
                {
                    tries += 1;
                }
            }
            return Random.Next(1000000, 9999999);
        }
        #endregion EmergencyContacts
        #region PublisherReports

        public void AddUpdatePublisherReport(PublisherReport publisherReport, bool fromSharing)
        {
            // Mirrors the emergency-contact add path, with extra conditions for sharing and for
            // the app.
            publisherReport.PropertyChanged += PropertyChangeHandler22;

            Application.Current.Dispatcher.Invoke(() =>
            {
                var old = PublisherReports.FirstOrDefault(x => x.ID == publisherReport.ID);
                int index = (old != null) ? PublisherReports.IndexOf(old) : -1;

                if (index != -1)
                {
                    PublisherReports[index] = publisherReport;
                }
                else
                {
                    PublisherReports.Add(publisherReport);
                }
            });
            
            if (!fromSharing)
            {
                DataTimestamps.PublisherReportsTimestamp = HelperMethods.GetTimestampUtcNow;
                publisherReport.Timestamp = DataTimestamps.PublisherReportsTimestamp;

                // Sharing also requires that publisher-report sharing is not disabled for the
                // congregation.
                if (Congregation.CongregationSharingEnabled && !Congregation.DisablePublisherReportsSharing)
                {
                    StartSendSharedDataTimer();
                }

                // In this add path, only reports with SharedInMinistry set trigger app updates;
                // the change handler below does not check it.
                if (CongregationApp.AppEnabled && publisherReport.SharedInMinistry)
                {
                    Person person = PersonsList.FirstOrDefault(x => x.PersonID == publisherReport.PersonID);
                    if (person is not null)
                    {
                        if (person.RemovePersonalInformationFromApp == false)
                        {
                            if (CongregationApp.AppAllowSubmitReport || CongregationApp.AppShowMyFieldServiceHistory)
                            {
                                // When the person has a delegate, the delegate is refreshed
                                // instead, looked up in PersonsListHere. If no delegate is found
                                // there, nobody is refreshed.
                                if (person.DelegateID > 0)
                                {
                                    Person personDelegate = PersonsListHere.FirstOrDefault(x => x.PersonID == person.DelegateID);
                                    if (personDelegate is not null)
                                    {
                                        RefreshPersonForApp(personDelegate);
                                    }
                                }
                                else
                                {
                                    RefreshPersonForApp(person);
                                }
                            }

                            if (CongregationApp.AppShowPublisherInformationSubmitReports || CongregationApp.AppShowPublisherInformationViewReports)
                            {
                                PublishersSendToApp = true;
                            }
                        }
                    }
                }
            }

            FlagState20 = true;
            StartResetSaveTimer();
            LogWriter.WriteAddUpdateDeleteDataLog(this, publisherReport, publisherReport.Deleted, fromSharing);

            RaisePropertyChanged("PublisherReports");
            RaisePropertyChanged("PublisherReportsList");
        }

        private void PublisherReportChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsSelected is ignored here; any other property change, Timestamp included,
            // restamps the report and continues.
            if (e.PropertyName == "IsSelected")
            {
                return;
            }

            PublisherReport publisherReport = (PublisherReport)sender;

            DataTimestamps.PublisherReportsTimestamp = HelperMethods.GetTimestampUtcNow;
            publisherReport.Timestamp = DataTimestamps.PublisherReportsTimestamp;

            if (Congregation.CongregationSharingEnabled && !Congregation.DisablePublisherReportsSharing)
            {
                StartSendSharedDataTimer();
            }

            if (CongregationApp.AppEnabled)
            {
                Person person = PersonsList.FirstOrDefault(x => x.PersonID == publisherReport.PersonID);
                if (person is not null)
                {
                    if (person.RemovePersonalInformationFromApp == false)
                    {
                        if (CongregationApp.AppAllowSubmitReport || CongregationApp.AppShowMyFieldServiceHistory)
                        {
                            if (person.DelegateID > 0)
                            {
                                Person personDelegate = PersonsListHere.FirstOrDefault(x => x.PersonID == person.DelegateID);
                                if (personDelegate is not null)
                                {
                                    RefreshPersonForApp(personDelegate);
                                }
                            }
                            else
                            {
                                RefreshPersonForApp(person);
                            }
                        }

                        if (CongregationApp.AppShowPublisherInformationSubmitReports || CongregationApp.AppShowPublisherInformationViewReports)
                        {
                            PublishersSendToApp = true;
                        }
                    }
                }
            }

            FlagState20 = true;
            StartResetSaveTimer();
            DiagnosticsReport.PublisherReports = true;
        }

        public void CreatePersonPublisherReports(Person person)
        {
            // Nothing is created unless the current user has report edit access for the person's
            // field service group.
            if (HasPublisherReportsEditAccess(this, person.FieldServiceGroupID))
            {
                // Snapshot of existing reports, taken once. Each month in the loop is distinct, so
                // reports added during the loop need not be in it.
                List<PublisherReport> thisUserReports = PublisherReportsList.Where(x => x.PersonID == person.PersonID).ToList();

                // Steps one month at a time from the start constant through the end constant,
                // inclusive. Months whose exact day already has a report are skipped. AddMonths
                // clamps to the month's length, so a start of 31 Jan continues 28 or 29 Feb, then
                // the 28th or 29th of each later month.
                DateTime currentReport = ProgramConstants.PUBLISHER_RECORD_KEEP_START_DATE;
                while (currentReport <= ProgramConstants.PUBLISHER_RECORD_KEEP_END_DATE)
                {
                    if (!thisUserReports.Any(x => x.Date.Date == currentReport.Date))
                    {
                        PublisherReport publisherReport = new()
                        {
                            Date = currentReport,
                            ExpiryDate = HelperMethods.GetFieldServiceReportExpiryDate(currentReport),
                            PersonID = person.PersonID,
                            AP = (person.PioneerStatus == PioneerStatusTypes.AuxiliaryPioneer)
                        };

                        // Each new report goes through the local add path, so each one is stamped,
                        // may start the sharing timer and is logged.
                        AddUpdatePublisherReport(publisherReport, false);
                    }
                    currentReport = currentReport.AddMonths(1);
                }
            }
        }

        /// <summary>
        /// Uses one timestamp for all reports, over a snapshot of PublisherReportsList.
        /// </summary>
        public void UpdateAllPublisherReportsTimestamp()
        {
            DataTimestamps.PublisherReportsTimestamp = HelperMethods.GetTimestampUtcNow;

            foreach (var item in PublisherReportsList.ToList())
            {
                item.Timestamp = DataTimestamps.PublisherReportsTimestamp;
            }
        }

        /// <summary>
        /// Same reset rule as for emergency contacts: -1 when pullData, otherwise 0.
        /// </summary>
        public void ClearAllPublisherReports(bool pullData = false)
        {
            PublisherReports.Clear();

            if (pullData)
            {
                DataTimestamps.PublisherReportsTimestamp = -1;
            }
            else
            {
                DataTimestamps.PublisherReportsTimestamp = 0;
            }

            FlagState20 = true;
            StartResetSaveTimer();
        }
        #endregion PublisherReports
        #region CLMSchedules

        public void AddUpdateCLMSchedule(CLMSchedule cLMSchedule, bool fromSharing)
        {
            // Same replace-or-append pattern as the other kinds, keyed on the schedule ID.
            cLMSchedule.PropertyChanged += PropertyChangeHandler23;

            Application.Current.Dispatcher.Invoke(() =>
            {
                var old = CLMSchedules.FirstOrDefault(x => x.ID == cLMSchedule.ID);
                int index = (old != null) ? CLMSchedules.IndexOf(old) : -1;

                if (index != -1)
                {
                    CLMSchedules[index] = cLMSchedule;
                }
                else
                {
                    CLMSchedules.Add(cLMSchedule);
                }
            });
            
            if (!fromSharing)
            {
                DataTimestamps.CLMSchedulesTimestamp = HelperMethods.GetTimestampUtcNow;
                cLMSchedule.Timestamp = DataTimestamps.CLMSchedulesTimestamp;


                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }

                // Schedules are queued for the app only when loading is not in progress, the
                // schedule has meeting data and it is not a draft.
                if (CongregationApp.AppEnabled && IsLoadingCLMSchedules == false && cLMSchedule.HasMeetingData && !cLMSchedule.Draft)
                {
                    // The window runs from six days before now to MONTHS_TO_SEND_CLM_SCHEDULE
                    // months ahead, and both bounds include the current time of day. At 09:00 on
                    // the 10th, a schedule dated the 4th at midnight falls outside, while the 5th
                    // falls inside.
                    if (cLMSchedule.Date >= DateTime.Now.AddDays(-6))
                    {
                        // Each (Date, LanguageGroupID) pair is queued once, however many times the
                        // schedule is saved.
                        if (cLMSchedule.Date <= DateTime.Now.AddMonths(ProgramConstants.MONTHS_TO_SEND_CLM_SCHEDULE) && !MidweekMeetingScheduleAssignmentsSendToAppDates.Contains((cLMSchedule.Date, cLMSchedule.LanguageGroupID)))
                        {
                            MidweekMeetingScheduleAssignmentsSendToAppDates.Add((cLMSchedule.Date, cLMSchedule.LanguageGroupID));
                        }
                    }
                }
            }
            
            // As with the other kinds, this flag and the save timer run for both local and shared
            // changes.
            FlagState21 = true;
            StartResetSaveTimer();
            LogWriter.WriteAddUpdateDeleteDataLog(this, cLMSchedule, cLMSchedule.Deleted, fromSharing);

            RaisePropertyChanged("CLMSchedules");
            RaisePropertyChanged("CLMSchedulesList");
        }


        #endregion CLMSchedules
    }
