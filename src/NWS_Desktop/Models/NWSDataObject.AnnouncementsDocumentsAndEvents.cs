/*
 * Keeps the congregation's announcements, documents and events in memory and stamps every change
 * so it can be saved, shared and pushed to the app. Adds and updates go through AddUpdate methods,
 * which replace an item with the same ID or append it on the UI thread. Edits go through the
 * Changed handlers, and removals go through Delete methods that mark the item with a timestamp
 * rather than taking it out of the collection. Each path refreshes a per-category timestamp in
 * DataTimestamps, sets that category's FlagState field and restarts the save timer. When sharing
 * is on, each path also starts the shared-data timer, and when the app is on it may mark items or
 * meeting weeks to be sent.
 */
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using NWS_Desktop.Models;

    public sealed partial class CongregationDataViewModel : MicroMvvm.ObservableObject
    {
        #region General

        /// <summary>
        /// Gives the territory the same fresh UTC stamp as the DataTimestamps entry, so both hold
        /// one identical value.
        /// </summary>
        public void UpdateCongregationTerritoryTimestamp()
        {
            DataTimestamps.CongregationTerritoryTimestamp = HelperMethods.GetTimestampUtcNow;
            CongregationTerritory.Timestamp = DataTimestamps.CongregationTerritoryTimestamp;
        }

        /// <summary>
        /// Looks the language up by ID in the territory's list and returns its name, or an empty
        /// string when no language has that ID.
        /// </summary>
        public string GetCongregationTerritoryLanguageName(int languageID)
        {
            Language language = CongregationTerritory.Languages.FirstOrDefault(x => x.ID == languageID);
            if (language != null)
            {
                return language.Name;
            }
            return "";
        }
        #endregion
        #region Congregation Announcements
        /// <summary>
        /// Upserts by ID, so an announcement whose ID already exists replaces the old object at the
        /// same index and keeps its list position. A local edit (fromSharing false) gets a new
        /// timestamp and may trigger sharing. An item that arrived through sharing keeps the
        /// timestamp it came with.
        /// </summary>
        public void AddUpdateCongregationAnnouncement(CongregationAnnouncement congregationAnnouncement, bool fromSharing)
        {
            // The handler is attached before the collection changes, so later edits to this object
            // reach the change logic.
            congregationAnnouncement.PropertyChanged += announcementChangedHandler;
            // The collection is changed through the WPF dispatcher, which runs the block on the UI
            // thread and waits for it to finish before the timestamp and save steps below.
            Application.Current.Dispatcher.Invoke(() =>
            {
                CongregationAnnouncement foundCongregationAnnouncement = CongregationAnnouncements.FirstOrDefault(x => x.ID == congregationAnnouncement.ID);
                var index = foundCongregationAnnouncement != null ? CongregationAnnouncements.IndexOf(foundCongregationAnnouncement) : -1;
                if (index != -1)
                {
                    CongregationAnnouncements[index] = congregationAnnouncement;
                }
                else
                {
                    CongregationAnnouncements.Add(congregationAnnouncement);
                }
            });
            if (!fromSharing)
            {
                DataTimestamps.CongregationAnnouncementsTimestamp = HelperMethods.GetTimestampUtcNow;
                congregationAnnouncement.Timestamp = DataTimestamps.CongregationAnnouncementsTimestamp;
                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }
            }
            // Both local and shared updates mark announcements for saving and restart the save
            // timer.
            FlagState04 = true;
            StartResetSaveTimer();
            LogWriter.WriteAddUpdateDeleteDataLog(this, congregationAnnouncement, congregationAnnouncement.Deleted, fromSharing, false);
            RaisePropertyChanged("CongregationAnnouncements"); RaisePropertyChanged("CongregationAnnouncementsList");
        }
        /// <summary>
        /// Runs on each property change of a stored announcement and re-stamps both the
        /// announcement and the category with the current UTC time. When the app is enabled, it
        /// decides whether the item should go to the app.
        /// </summary>
        private void CongregationAnnouncementChanged(object sender, PropertyChangedEventArgs e)
        {
            CongregationAnnouncement congregationAnnouncement = (CongregationAnnouncement)sender;
            DataTimestamps.CongregationAnnouncementsTimestamp = HelperMethods.GetTimestampUtcNow;
            congregationAnnouncement.Timestamp = DataTimestamps.CongregationAnnouncementsTimestamp;
            if (Congregation.CongregationSharingEnabled)
            {
                StartSendSharedDataTimer();
            }
            if (CongregationApp.AppEnabled)
            {
                // Only announcements with a non-blank title and an expiry date not yet passed are
                // marked. A change to SendToAppDate itself is skipped, so the handler's own write
                // of that property does not restart this branch if it re-raises the event.
                if (!string.IsNullOrWhiteSpace(congregationAnnouncement.Title) && congregationAnnouncement.ExpiryDate >= DateTime.Now && e.PropertyName != "SendToAppDate")
                {
                    congregationAnnouncement.SendToApp = true;
                    // Changes to ordering, deletion, expiry or timestamp still mark the item for
                    // sending, but they do not give it a new send date or a notification. For
                    // example, editing Title sets all three flags, while changing DisplayOrder
                    // only sets SendToApp.
                    if (e.PropertyName != "Order" && e.PropertyName != "DisplayOrder" && e.PropertyName != "Deleted" && e.PropertyName != "ExpiryDate" && e.PropertyName != "Timestamp" && e.PropertyName != "Timestamp")
                    {
                        congregationAnnouncement.SendToAppDate = DateTime.Now;
                        congregationAnnouncement.SendNotification = true;
                    }
                }
            }
            FlagState04 = true;
            StartResetSaveTimer();
            RaisePropertyChanged("CongregationAnnouncements"); RaisePropertyChanged("CongregationAnnouncementsList");
            DiagnosticsReport.CongregationAnnouncements = true;
        }
        /// <summary>
        /// Does nothing when no announcement has the ID. Otherwise the item is marked deleted with
        /// the same timestamp that is written to the category, so both carry one value.
        /// </summary>
        public void DeleteCongregationAnnouncement(int id)
        {
            CongregationAnnouncement cannouncement = CongregationAnnouncements.FirstOrDefault(x => x.ID == id);
            if (cannouncement != null)
            {
                long timestamp = HelperMethods.GetTimestampUtcNow;
                DataTimestamps.CongregationAnnouncementsTimestamp = timestamp;
                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }
                if (CongregationApp.AppEnabled)
                {
                    // An announcement that has already expired is not re-sent to the app when it
                    // is deleted.
                    if (cannouncement.ExpiryDate >= DateTime.Now)
                    {
                        cannouncement.SendToApp = true;
                    }
                }
                // The log is written before Delete is called, so it records the item as it was
                // before being marked.
                LogWriter.WriteAddUpdateDeleteDataLog(this, cannouncement, true, false, false);
                cannouncement.Delete(timestamp); FlagState04 = true;
                StartResetSaveTimer();
                RaisePropertyChanged("CongregationAnnouncements"); RaisePropertyChanged("CongregationAnnouncementsList");
            }
        }
        /// <summary>
        /// Every announcement gets the same new category timestamp. The loop runs over a ToList
        /// copy, so changes made to the collection while stamping do not break the enumeration.
        /// </summary>
        public void UpdateAllCongregationAnnouncementsTimestamp()
        {
            DataTimestamps.CongregationAnnouncementsTimestamp = HelperMethods.GetTimestampUtcNow;
            foreach (CongregationAnnouncement cannouncement in CongregationAnnouncements.ToList())
            {
                cannouncement.Timestamp = DataTimestamps.CongregationAnnouncementsTimestamp;
            }
        }
        /// <summary>
        /// PullData true or false -1 or 0
        /// </summary>
        /// <param name="pullData"></param>
        public void ClearAllCongregationAnnouncements(bool pullData = false)
        {
            // The category timestamp becomes -1 when pullData is true and 0 otherwise. The save
            // flag is raised in both cases.
            CongregationAnnouncements.Clear();
            if (pullData)
            {
                DataTimestamps.CongregationAnnouncementsTimestamp = -1;
            }
            else
            {
                DataTimestamps.CongregationAnnouncementsTimestamp = 0;
            }
            FlagState04 = true;
            StartResetSaveTimer();
        }
        /// <summary>
        /// Tries up to 1000 random IDs from Random.Next(1000000, 9999999), so values range from
        /// 1000000 to 9999998, and returns the first one that no announcement uses. If all 1000
        /// tries collide, the last line returns a further random ID without checking it.
        /// </summary>
        public int CongregationAnnouncementsNextID()
        {
            for (int i = 0; i < 1000; ++i)
            {
                int id = Random.Next(1000000, 9999999);
                if (!CongregationAnnouncements.Any(x => x.ID == id))
                {
                    return id;
                }
            }
            return Random.Next(1000000, 9999999);
        }
        #region FORD Grid
        /// <summary>
        /// Matches on the ID's string form, so "42" finds ID 42 but "042" does not. It searches
        /// CongregationAnnouncementsList rather than the collection and returns "NO TITLE" when
        /// nothing matches.
        /// </summary>
        public string GetCongregationAnnouncementTitle(string id)
        {
            CongregationAnnouncement congregationAnnouncement = CongregationAnnouncementsList.FirstOrDefault(x => x.ID.ToString() == id);
            if (congregationAnnouncement != null)
            {
                return congregationAnnouncement.Title;
            }
            return "NO TITLE";
        }
        /// <summary>
        /// Integer overload of the lookup above, with the same list and the same "NO TITLE"
        /// fallback.
        /// </summary>
        public string GetCongregationAnnouncementTitle(int id)
        {
            CongregationAnnouncement congregationAnnouncement = CongregationAnnouncementsList.FirstOrDefault(x => x.ID == id);
            if (congregationAnnouncement != null)
            {
                return congregationAnnouncement.Title;
            }
            return "NO TITLE";
        }
        #endregion
        #endregion
        #region Congregation Documents
        /// <summary>
        /// Reads documents from the data folder, or from backup when restoreFromBackup is true. An
        /// exception anywhere is caught and reported as (false, message with the exception text).
        /// Documents added before the exception stay in the collection.
        /// </summary>
        public (bool Success, string Message) LoadCongregationDocuments(bool restoreFromBackup)
        {
            try
            {
                foreach (CongregationDocument congregationDocument in FileReader.LoadCongregationDocuments(ProgramConstants.MY_DATA_FOLDER, restoreFromBackup))
                {
                    // Expired documents are logged and left out of the collection. FlagState05 is
                    // set so the next save writes the list without them.
                    if (CongregationSharingHelpers.HasDataExpired(congregationDocument.ExpiryDate))
                    {
                        LogWriter.WriteExpiredDataLog(this, congregationDocument);
                        FlagState05 = true;
                        StartResetSaveTimer();
                    }
                    else
                    {
                        // Only documents that are kept get the change handler and are added on the
                        // UI thread.
                        congregationDocument.PropertyChanged += PropertyChangeHandler07;
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            CongregationDocuments.Add(congregationDocument);
                        });
                    }
                }
                // A successful load returns (true, "") after raising change notices for both the
                // collection and the list property.
                RaisePropertyChanged("CongregationDocuments"); RaisePropertyChanged("CongregationDocumentsList");
                return (true, "");
            }
            catch (Exception ex)
            {
                return (false, $"LoadCongregationDocuments Error: {ex}");
            }
        }
        /// <summary>
        /// Same upsert-by-ID flow as announcements. Local changes are stamped and shared, while
        /// shared changes keep their own timestamp. Every call sets FlagState05 and restarts the
        /// save timer.
        /// </summary>
        public void AddUpdateCongregationDocument(CongregationDocument congregationDocument, bool fromSharing)
        {
            congregationDocument.PropertyChanged += PropertyChangeHandler07;
            Application.Current.Dispatcher.Invoke(() =>
            {
                CongregationDocument foundCongregationDocument = CongregationDocuments.FirstOrDefault(x => x.ID == congregationDocument.ID);
                var index = foundCongregationDocument != null ? CongregationDocuments.IndexOf(foundCongregationDocument) : -1;
                if (index != -1)
                {
                    CongregationDocuments[index] = congregationDocument;
                }
                else
                {
                    CongregationDocuments.Add(congregationDocument);
                }
            });
            if (!fromSharing)
            {
                DataTimestamps.CongregationDocumentsTimestamp = HelperMethods.GetTimestampUtcNow;
                congregationDocument.Timestamp = DataTimestamps.CongregationDocumentsTimestamp;
                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }
            }
            FlagState05 = true;
            StartResetSaveTimer();
            LogWriter.WriteAddUpdateDeleteDataLog(this, congregationDocument, congregationDocument.Deleted, fromSharing, false);
            RaisePropertyChanged("CongregationDocuments"); RaisePropertyChanged("CongregationDocumentsList");
        }
        /// <summary>
        /// Re-stamps the edited document and the documents category, and starts the share timer
        /// when sharing is enabled.
        /// </summary>
        private void CongregationDocumentChanged(object sender, PropertyChangedEventArgs e)
        {
            CongregationDocument congregationDocument = (CongregationDocument)sender;
            DataTimestamps.CongregationDocumentsTimestamp = HelperMethods.GetTimestampUtcNow;
            congregationDocument.Timestamp = DataTimestamps.CongregationDocumentsTimestamp;
            if (Congregation.CongregationSharingEnabled)
            {
                StartSendSharedDataTimer();
            }
            if (CongregationApp.AppEnabled)
            {
                // A document is sent to the app only when it has a title, either a local
                // attachment path or a link, an expiry date not yet passed, and the change is not
                // to SendToAppDate. For example, a titled document with only a link qualifies, but
                // one with a title and no attachment or link does not.
                if (!string.IsNullOrWhiteSpace(congregationDocument.Title))
                {
                    if (!string.IsNullOrWhiteSpace(congregationDocument.AttachmentLocalPath) || !string.IsNullOrWhiteSpace(congregationDocument.Link))
                    {
                        if (congregationDocument.ExpiryDate >= DateTime.Now && e.PropertyName != "SendToAppDate")
                        {
                            congregationDocument.SendToApp = true;
                            // Order, display order, deletion, expiry and timestamp changes set
                            // SendToApp only. Any other property also refreshes the send date and
                            // requests a notification.
                            if (e.PropertyName != "Order" && e.PropertyName != "DisplayOrder" && e.PropertyName != "Deleted" && e.PropertyName != "ExpiryDate" && e.PropertyName != "Timestamp")
                            {
                                congregationDocument.SendToAppDate = DateTime.Now;
                                congregationDocument.SendNotification = true;
                            }
                        }
                    }
                }
            }
            FlagState05 = true;
            StartResetSaveTimer();
            RaisePropertyChanged("CongregationDocuments"); RaisePropertyChanged("CongregationDocumentsList");
            DiagnosticsReport.CongregationDocuments = true;
        }
        /// <summary>
        /// Unknown IDs are ignored. For a found document that has not expired, deletion refreshes
        /// SendToAppDate while the app is enabled, and the document is then marked deleted with the
        /// category's timestamp.
        /// </summary>
        public void DeleteCongregationDocument(int id)
        {
            CongregationDocument cdocument = CongregationDocuments.FirstOrDefault(x => x.ID == id);
            if (cdocument != null)
            {
                long timestamp = HelperMethods.GetTimestampUtcNow;
                DataTimestamps.CongregationDocumentsTimestamp = timestamp;
                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }
                if (CongregationApp.AppEnabled)
                {
                    if (cdocument.ExpiryDate >= DateTime.Now)
                    {
                        cdocument.SendToAppDate = DateTime.Now;
                    }
                }
                // The log is written before Delete marks the document.
                LogWriter.WriteAddUpdateDeleteDataLog(this, cdocument, true, false, false);
                cdocument.Delete(timestamp);
                FlagState05 = true;
                StartResetSaveTimer();
                RaisePropertyChanged("CongregationDocuments"); RaisePropertyChanged("CongregationDocumentsList");
            }
        }
        /// <summary>
        /// Applies one new timestamp to the category and to every document, iterating over a copy
        /// of the collection.
        /// </summary>
        public void UpdateAllCongregationDocumentsTimestamp()
        {
            DataTimestamps.CongregationDocumentsTimestamp = HelperMethods.GetTimestampUtcNow;
            foreach (CongregationDocument cdocument in CongregationDocuments.ToList())
            {
                cdocument.Timestamp = DataTimestamps.CongregationDocumentsTimestamp;
            }
        }
        /// <summary>
        /// PullData true or false -1 or 0
        /// </summary>
        /// <param name="pullData"></param>
        public void ClearAllCongregationDocuments(bool pullData = false)
        {
            CongregationDocuments.Clear();
            if (pullData)
            {
                DataTimestamps.CongregationDocumentsTimestamp = -1;
            }
            else
            {
                DataTimestamps.CongregationDocumentsTimestamp = 0;
            }
            FlagState05 = true;
            StartResetSaveTimer();
        }
        /// <summary>
        /// Random seven-digit ID from 1000000 to 9999998 that no document uses, found within 1000
        /// tries. After 1000 collisions it returns an unchecked random value.
        /// </summary>
        public int CongregationDocumentsNextID()
        {
            for (int i = 0; i < 1000; ++i)
            {
                int id = Random.Next(1000000, 9999999);
                if (!CongregationDocuments.Any(x => x.ID == id))
                {
                    return id;
                }
            }
            return Random.Next(1000000, 9999999);
        }
        #region FORD Grid
        /// <summary>
        /// String-keyed title lookup over CongregationDocumentsList, comparing the ID's ToString
        /// form and falling back to "NO TITLE".
        /// </summary>
        public string GetCongregationDocumentTitle(string id)
        {
            CongregationDocument congregationDocument = CongregationDocumentsList.FirstOrDefault(x => x.ID.ToString() == id);
            if (congregationDocument != null)
            {
                return congregationDocument.Title;
            }
            return "NO TITLE";
        }
        /// <summary>
        /// Integer-keyed form of the lookup above.
        /// </summary>
        public string GetCongregationDocumentTitle(int id)
        {
            CongregationDocument congregationDocument = CongregationDocumentsList.FirstOrDefault(x => x.ID == id);
            if (congregationDocument != null)
            {
                return congregationDocument.Title;
            }
            return "NO TITLE";
        }
        #endregion
        #endregion
        #region Congregation Events
        /// <summary>
        /// Loads events from the data folder or backup. Expired events are logged and dropped, with
        /// FlagState03 set so the drop is saved. The rest get the change handler and are added on
        /// the UI thread. Failures return (false, message) and keep any events already added.
        /// </summary>
        public (bool Success, string Message) LoadCongregationEvents(bool restoreFromBackup)
        {
            try
            {
                foreach (CongregationEvent congregationEvent in FileReader.LoadCongregationEvents(ProgramConstants.MY_DATA_FOLDER, restoreFromBackup))
                {
                    if (CongregationSharingHelpers.HasDataExpired(congregationEvent.ExpiryDate))
                    {
                        LogWriter.WriteExpiredDataLog(this, congregationEvent);
                        FlagState03 = true;
                        StartResetSaveTimer();
                    }
                    else
                    {
                        congregationEvent.PropertyChanged += PropertyChangeHandler05;
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            CongregationEvents.Add(congregationEvent);
                        });
                    }
                }
                RaisePropertyChanged("CongregationEvents"); RaisePropertyChanged("CongregationEventsList");
                return (true, "");
            }
            catch (Exception ex)
            {
                return (false, $"LoadCongregationEvents Error: {ex}");
            }
        }
        /// <summary>
        /// Upserts an event by ID on the UI thread. For a local change, the event and category are
        /// stamped, and the share timer starts only if sharing is on and the event has a start
        /// date.
        /// </summary>
        public void AddUpdateCongregationEvent(CongregationEvent congregationEvent, bool fromSharing)
        {
            congregationEvent.PropertyChanged += PropertyChangeHandler05;
            Application.Current.Dispatcher.Invoke(() =>
            {
                CongregationEvent foundCongregationEvent = CongregationEvents.FirstOrDefault(x => x.ID == congregationEvent.ID);
                var index = foundCongregationEvent != null ? CongregationEvents.IndexOf(foundCongregationEvent) : -1;
                if (index != -1)
                {
                    CongregationEvents[index] = congregationEvent;
                }
                else
                {
                    CongregationEvents.Add(congregationEvent);
                }
            });
            if (!fromSharing)
            {
                DataTimestamps.CongregationEventsTimestamp = HelperMethods.GetTimestampUtcNow;
                congregationEvent.Timestamp = DataTimestamps.CongregationEventsTimestamp;
                if (Congregation.CongregationSharingEnabled)
                {
                    if (congregationEvent.StartDate != null)
                    {
                        StartSendSharedDataTimer();
                    }
                }
            }
            FlagState03 = true;
            StartResetSaveTimer();
            LogWriter.WriteAddUpdateDeleteDataLog(this, congregationEvent, congregationEvent.Deleted, fromSharing, false);
            RaisePropertyChanged("CongregationEvents"); RaisePropertyChanged("CongregationEventsList");
        }
        /// <summary>
        /// Re-stamps the edited event and the events category. It then decides which meeting weeks
        /// must be re-sent to the app, because an event can affect that week's midweek and weekend
        /// schedules. Unlike the announcement and document handlers, it raises no collection change
        /// notice.
        /// </summary>
        private void CongregationEventChanged(object sender, PropertyChangedEventArgs e)
        {
            CongregationEvent congregationEvent = (CongregationEvent)sender;
            DataTimestamps.CongregationEventsTimestamp = HelperMethods.GetTimestampUtcNow;
            congregationEvent.Timestamp = DataTimestamps.CongregationEventsTimestamp;
            if (Congregation.CongregationSharingEnabled)
            {
                if (congregationEvent.StartDate != null)
                {
                    StartSendSharedDataTimer();
                }
            }
            if (CongregationApp.AppEnabled)
            {
                // Because && binds tighter than ||, this reads: a start date is set, and either it
                // is no more than 6 days in the past or an end date lies in the future. For
                // example, an event that started 10 days ago and ends tomorrow still qualifies
                // through its end date.
                if (congregationEvent.StartDate != null && (congregationEvent.StartDate >= DateTime.Now.AddDays(-6) ||
                    congregationEvent.EndDate != null && congregationEvent.EndDate > DateTime.Now))
                {
                    congregationEvent.SendToApp = true;
                    // Other and ServiceOverseerVisit events do not touch the meeting schedules. A
                    // change to SendToApp is skipped here, so the SendToApp assignment just above
                    // does not queue the weeks again if it re-raises the event.
                    if (congregationEvent.Type != EventTypes.Other && congregationEvent.Type != EventTypes.ServiceOverseerVisit && e.PropertyName != "SendToApp")
                    {
                        // Only events starting within MONTHS_TO_SEND_CLM_SCHEDULE months from now
                        // queue schedule weeks.
                        if (congregationEvent.StartDate <= DateTime.Now.AddMonths(ProgramConstants.MONTHS_TO_SEND_CLM_SCHEDULE))
                        {
                            // The week is keyed by its Monday together with the event's language
                            // group. Each of the four lists gains the pair only once, so repeated
                            // edits in the same week add no duplicates.
                            DateTime mondayDate = HelperMethods.GetMondayOfWeek(congregationEvent.StartDate.Value);
                            if (!MidweekMeetingScheduleAssignmentsSendToAppDates.Contains((mondayDate, congregationEvent.LanguageGroupID)))
                            {
                                MidweekMeetingScheduleAssignmentsSendToAppDates.Add((mondayDate, congregationEvent.LanguageGroupID));
                            }
                            if (!MidweekMeetingScheduleDutiesSendToAppDates.Contains((mondayDate, congregationEvent.LanguageGroupID)))
                            {
                                MidweekMeetingScheduleDutiesSendToAppDates.Add((mondayDate, congregationEvent.LanguageGroupID));
                            }

                            // Weekend schedules are keyed by the Saturday of the same week instead
                            // of the Monday.
                            DateTime saturdayDate = HelperMethods.GetSaturdayOfWeek(congregationEvent.StartDate.Value);
                            if (!WeekendMeetingScheduleAssignmentsSendToAppDates.Contains((saturdayDate, congregationEvent.LanguageGroupID)))
                            {
                                WeekendMeetingScheduleAssignmentsSendToAppDates.Add((saturdayDate, congregationEvent.LanguageGroupID));
                            }
                            if (!WeekendMeetingScheduleDutiesSendToAppDates.Contains((saturdayDate, congregationEvent.LanguageGroupID)))
                            {
                                WeekendMeetingScheduleDutiesSendToAppDates.Add((saturdayDate, congregationEvent.LanguageGroupID));
                            }
                        }
                    }
                    // When a meeting-day change moves its start date onto a weekday, every CLM
                    // assignment whose date part equals that week's Monday is marked to be
                    // re-sent. A start on Saturday or Sunday marks none.
                    if (congregationEvent.Type == EventTypes.MeetingDayChange && e.PropertyName == "StartDate")
                    {
                        if (congregationEvent.StartDate.Value.DayOfWeek != DayOfWeek.Saturday && congregationEvent.StartDate.Value.DayOfWeek != DayOfWeek.Sunday)
                        {
                            DateTime mondayDate = HelperMethods.GetMondayOfWeek(congregationEvent.StartDate.Value);
                            foreach (CLMAssignment clmAssignment in CLMAssignmentsList.Where(x => x.Date.Date == mondayDate))
                            {
                                clmAssignment.SendToApp = true;
                            }
                        }
                    }
                }
            }
            FlagState03 = true;
            StartResetSaveTimer();
            DiagnosticsReport.CongregationEvents = true;
        }
        /// <summary>
        /// Ignores unknown IDs. For an event that qualifies by the same date window as the change
        /// handler and starts within MONTHS_TO_SEND_CLM_SCHEDULE months, it sets SendToApp and
        /// queues that week's midweek and weekend schedule keys before marking the event deleted.
        /// The event type is not checked here.
        /// </summary>
        public void DeleteCongregationEvent(int id)
        {
            CongregationEvent cevent = CongregationEvents.FirstOrDefault(x => x.ID == id);
            if (cevent != null)
            {
                long timestamp = HelperMethods.GetTimestampUtcNow;
                DataTimestamps.CongregationEventsTimestamp = timestamp;
                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }
                if (CongregationApp.AppEnabled)
                {
                    if (cevent.StartDate != null && (cevent.StartDate >= DateTime.Now.AddDays(-6) ||
                    cevent.EndDate != null && cevent.EndDate > DateTime.Now))
                    {
                        if (cevent.StartDate <= DateTime.Now.AddMonths(ProgramConstants.MONTHS_TO_SEND_CLM_SCHEDULE))
                        {
                            cevent.SendToApp = true;
                            DateTime mondayDate = HelperMethods.GetMondayOfWeek(cevent.StartDate.Value);
                            if (!MidweekMeetingScheduleAssignmentsSendToAppDates.Contains((mondayDate, cevent.LanguageGroupID)))
                            {
                                MidweekMeetingScheduleAssignmentsSendToAppDates.Add((mondayDate, cevent.LanguageGroupID));
                            }
                            if (!MidweekMeetingScheduleDutiesSendToAppDates.Contains((mondayDate, cevent.LanguageGroupID)))
                            {
                                MidweekMeetingScheduleDutiesSendToAppDates.Add((mondayDate, cevent.LanguageGroupID));
                            }

                            DateTime saturdayDate = HelperMethods.GetSaturdayOfWeek(cevent.StartDate.Value);
                            if (!WeekendMeetingScheduleAssignmentsSendToAppDates.Contains((saturdayDate, cevent.LanguageGroupID)))
                            {
                                WeekendMeetingScheduleAssignmentsSendToAppDates.Add((saturdayDate, cevent.LanguageGroupID));
                            }
                            if (!WeekendMeetingScheduleDutiesSendToAppDates.Contains((saturdayDate, cevent.LanguageGroupID)))
                            {
                                WeekendMeetingScheduleDutiesSendToAppDates.Add((saturdayDate, cevent.LanguageGroupID));
                            }
                        }
                    }
                }
                // The deletion is logged first, then the event is marked deleted with the same
                // timestamp stored for the category.
                LogWriter.WriteAddUpdateDeleteDataLog(this, cevent, true, false, false);
                cevent.Delete(timestamp);
                FlagState03 = true;
                StartResetSaveTimer();
                RaisePropertyChanged("CongregationEvents"); RaisePropertyChanged("CongregationEventsList");
            }
        }
        /// <summary>
        /// Stamps the events category and every event with one shared new value, looping over a
        /// snapshot of the collection.
        /// </summary>
        public void UpdateAllCongregationEventsTimestamp()
        {
            DataTimestamps.CongregationEventsTimestamp = HelperMethods.GetTimestampUtcNow;
            foreach (CongregationEvent cevent in CongregationEvents.ToList())
            {
                cevent.Timestamp = DataTimestamps.CongregationEventsTimestamp;
            }
        }
        #endregion
    }
