/*
 * Keeps three in-memory collections in step with the rest of the application: announcements,
 * documents and events. Documents and events are loaded from the data folder, and expired records
 * are skipped. Saving and deleting records, or changing a document or event through the change
 * handlers below, stamps a fresh collection timestamp. Those steps also schedule a sync when
 * congregation sharing is on, mark items for the app when it is enabled, and set a per-collection
 * flag before scheduling a log write. Items are soft-deleted: they stay in the collections, and
 * the derived lists filter them out by their Deleted property.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

using MicroMvvm;

using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;

public sealed partial class CongregationDataViewModel : ObservableObject
{
    /// <summary>
    /// Adds a new or incoming announcement. When the data came from the web, the timestamp on the
    /// record is kept as received and no sync is scheduled. Only local additions are stamped and
    /// shared.
    /// </summary>
    public void SaveAnnouncement(CongregationAnnouncement p_CongregationAnnouncement, bool p_IsDataFromWeb)
    {
        // The operation scope lasts until the method returns, so every step below is logged inside
        // it. The lambda builds the logged payload from the source flag and the record.
        using var l_Operation = DiagnosticLogHelper.BeginOperation("ANNOUNCEMENT ADD", () => new
        {
            SourceWeb = p_IsDataFromWeb,
            Record = p_CongregationAnnouncement,
        });

        DiagnosticLogHelper.RememberRecord(p_CongregationAnnouncement);
        // The change handler is attached before the item joins the collection, so later edits made
        // through the UI are tracked.
        p_CongregationAnnouncement.PropertyChanged += announcementChangedHandler;

        // The collection is changed through the application dispatcher, which lets this method be
        // called from a background thread while WPF bindings watch the collection.
        Application.Current.Dispatcher.Invoke(() => { CongregationAnnouncements.Add(p_CongregationAnnouncement); });

        if (!p_IsDataFromWeb)
        {
            // The collection timestamp and the record's timestamp receive the same value, so the
            // newest record matches the collection's last-change time.
            DataTimestamps.CongregationAnnouncementsTimestamp = HelperMethods.GetTimestampUtcNow;
            p_CongregationAnnouncement.Timestamp = DataTimestamps.CongregationAnnouncementsTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                ScheduleSync();
            }
        }

        // FlagState04 is the flag this file sets whenever announcements change. Documents use
        // FlagState05 and events use FlagState03.
        FlagState04 = true;
        ScheduleLogWrite();
        DiagnosticLogger.RecordObjectChange(this, p_CongregationAnnouncement, p_CongregationAnnouncement.Deleted, p_IsDataFromWeb, false);

        // DataTimestamps is raised as well because its inner timestamp value changed, which a
        // binding to the outer object would not otherwise see.
        RaisePropertyChanged(nameof(CongregationAnnouncementsList));
        RaisePropertyChanged(nameof(DataTimestamps));
    }

    /// <summary>
    /// An unknown ID does nothing: no timestamp changes, no sync and no log entry.
    /// </summary>
    public void DeleteAnnouncement(int p_AnnouncementID)
    {
        using var l_Operation = DiagnosticLogHelper.BeginOperation("ANNOUNCEMENT DELETE");

        var l_CongregationAnnouncement = CongregationAnnouncements.FirstOrDefault(a => a.ID == p_AnnouncementID);

        if (l_CongregationAnnouncement != null)
        {
            // The time is read once so that the collection timestamp and the record's delete time
            // are identical.
            var l_DeleteTimestamp = HelperMethods.GetTimestampUtcNow;
            DataTimestamps.CongregationAnnouncementsTimestamp = l_DeleteTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                ScheduleSync();
            }

            if (CongregationApp.AppEnabled)
            {
                // SendToApp is set before Delete runs, so the deletion itself is what the app will
                // be told about.
                l_CongregationAnnouncement.SendToApp = true;
            }

            // The change is recorded with the deleted flag already true, ahead of the actual
            // Delete call. The field-level entry for Deleted follows it.
            DiagnosticLogger.RecordObjectChange(this, l_CongregationAnnouncement, true, false, false);
            l_CongregationAnnouncement.Delete(l_DeleteTimestamp);
            DiagnosticLogHelper.RecordFieldChange(l_CongregationAnnouncement, nameof(CongregationAnnouncement.Deleted));
            FlagState04 = true;
            ScheduleLogWrite();
            RaisePropertyChanged(nameof(CongregationAnnouncementsList));
            RaisePropertyChanged(nameof(DataTimestamps));
        }
    }

    /// <summary>
    /// Gives every announcement, including deleted ones, the same fresh timestamp as the
    /// collection. Nothing is synced or logged here.
    /// </summary>
    public void RefreshAnnouncementTimestamps()
    {
        DataTimestamps.CongregationAnnouncementsTimestamp = HelperMethods.GetTimestampUtcNow;
        // The loop walks a copy of the collection, so the iteration does not depend on the live
        // collection while each Timestamp setter runs.
        foreach (var l_CongregationAnnouncement in CongregationAnnouncements.ToList())
        {
            l_CongregationAnnouncement.Timestamp = DataTimestamps.CongregationAnnouncementsTimestamp;
        }
    }

    /// <summary>
    /// Empties the collection outright rather than soft-deleting. The timestamp is set to -1 when
    /// the data is about to be replaced from the web and to 0 otherwise, so later code can tell the
    /// two cases apart.
    /// </summary>
    public void ClearAnnouncements(bool p_ReplaceFromWeb)
    {
        using var l_Operation = DiagnosticLogHelper.BeginOperation("ANNOUNCEMENT CLEAR");

        CongregationAnnouncements.Clear();
        if (p_ReplaceFromWeb)
        {
            DataTimestamps.CongregationAnnouncementsTimestamp = -1;
        }
        else
        {
            DataTimestamps.CongregationAnnouncementsTimestamp = 0;
        }
        FlagState04 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Picks a random nine-digit ID between 100000000 and 1000000000. The ID is checked against the
    /// full collection, deleted items included, so an ID that still belongs to a soft-deleted
    /// record is not handed out again.
    /// </summary>
    public int GenerateAnnouncementId()
    {
        for (var l_Attempt = 0; l_Attempt < 1000; l_Attempt++)
        {
            var l_NextAnnouncementID = RandomSource.Next(100000000, 1000000000);
            if (!CongregationAnnouncements.Any(a => a.ID == l_NextAnnouncementID))
            {
                return l_NextAnnouncementID;
            }
        }

        // This is reached only after 1000 draws in a row have all collided with existing IDs.
        throw new InvalidOperationException("DatabaseListFull");
    }

    /// <summary>
    /// Matches on the text form of the ID. For example, "123456789" finds ID 123456789, but "
    /// 123456789" or "0123456789" finds nothing and returns the fallback text.
    /// </summary>
    public string GetAnnouncementTitle(string p_Value)
    {
        var l_IDInt = p_Value;
        var l_CongregationAnnouncement = CongregationAnnouncementsList.FirstOrDefault(i => i.ID.ToString() == l_IDInt);
        if (l_CongregationAnnouncement != null) // It's an AnnouncementID
        {
            return l_CongregationAnnouncement.Title;
        }
        else // It's something else
        {
            return "UnknownAnnouncement";
        }
    }

    /// <summary>
    /// Does the same lookup as the string overload, but compares the integer directly.
    /// </summary>
    public string GetAnnouncementTitle(int p_Value)
    {
        var l_CongregationAnnouncement = CongregationAnnouncementsList.FirstOrDefault(i => i.ID == p_Value);
        if (l_CongregationAnnouncement != null)
        {
            return l_CongregationAnnouncement.Title;
        }
        else
        {
            return "UnknownAnnouncement";
        }
    }

    /// <summary>
    /// Replacing the collection with a different instance notifies the derived list and the
    /// timestamps. Assigning the same instance again does nothing. Event handlers are not moved
    /// from the old items to the new ones.
    /// </summary>
    public ObservableCollection<CongregationDocument> CongregationDocuments
    {
        get
        {
            return documentItems;
        }
        set
        {
            if (documentItems != value)
            {
                documentItems = value;
                RaisePropertyChanged(nameof(CongregationDocumentsList));
                RaisePropertyChanged(nameof(DataTimestamps));
            }
        }
    }

    /// <summary>
    /// Rebuilt on every read: only non-deleted documents, sorted ascending by Order. Callers
    /// receive a new list each time, so changes to it do not reach the collection.
    /// </summary>
    public List<CongregationDocument> CongregationDocumentsList => CongregationDocuments.Where(a => !a.Deleted).OrderBy(a => a.Order).ToList();

    /// <summary>
    /// Returns (true, empty) on success. On any exception, including one thrown inside the
    /// dispatcher call, it returns false with the exception text appended to the message key.
    /// </summary>
    public (bool, string) LoadDocuments(bool p_IsSilentCheck)
    {
        try
        {
            var l_CongregationDocuments = DataService.LoadDocuments(ProgramConstants.MY_DATA_FOLDER, p_IsSilentCheck);

            foreach (var l_CongregationDocument in l_CongregationDocuments)
            {
                // A document whose expiry date is already past is logged as expired and left out
                // of the collection. It still sets the document flag so that a log write is
                // scheduled.
                if (AccessRules.IsValidPastDate(l_CongregationDocument.ExpiryDate))
                {
                    // Need to get rid of old ones here
                    DiagnosticLogger.RecordExpiredObject(this, l_CongregationDocument);
                    FlagState05 = true;
                    ScheduleLogWrite();
                    continue;
                }

                DiagnosticLogHelper.RememberRecord(l_CongregationDocument);
                // Only documents that survive the expiry check get the change handler. Expired
                // ones are not tracked at all.
                l_CongregationDocument.PropertyChanged += PropertyChangeHandler07;

                Application.Current.Dispatcher.Invoke(() => { CongregationDocuments.Add(l_CongregationDocument); });
            }

            // The notifications are raised once after the whole batch rather than once per added
            // document.
            RaisePropertyChanged(nameof(CongregationDocumentsList));
            RaisePropertyChanged(nameof(DataTimestamps));

            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "EXCEPTION LOADING DOCUMENTS", () => new { Exception = ex.ToString() }, true);
            return (false, "CongregationDocumentsException" + ex);
        }
    }

    /// <summary>
    /// Mirrors SaveAnnouncement for documents, using the document timestamp,
    /// PropertyChangeHandler07 and FlagState05.
    /// </summary>
    public void SaveDocument(CongregationDocument p_CongregationDocument, bool p_IsDataFromWeb)
    {
        using var l_Operation = DiagnosticLogHelper.BeginOperation("DOCUMENT ADD", () => new
        {
            SourceWeb = p_IsDataFromWeb,
            Record = p_CongregationDocument,
        });

        DiagnosticLogHelper.RememberRecord(p_CongregationDocument);
        p_CongregationDocument.PropertyChanged += PropertyChangeHandler07;

        Application.Current.Dispatcher.Invoke(() => { CongregationDocuments.Add(p_CongregationDocument); });

        if (!p_IsDataFromWeb)
        {
            DataTimestamps.CongregationDocumentsTimestamp = HelperMethods.GetTimestampUtcNow;
            p_CongregationDocument.Timestamp = DataTimestamps.CongregationDocumentsTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                ScheduleSync();
            }
        }

        FlagState05 = true;
        ScheduleLogWrite();
        DiagnosticLogger.RecordObjectChange(this, p_CongregationDocument, p_CongregationDocument.Deleted, p_IsDataFromWeb, false);

        RaisePropertyChanged(nameof(CongregationDocumentsList));
        RaisePropertyChanged(nameof(DataTimestamps));
    }

    /// <summary>
    /// Any property change on a document stamps a new document timestamp and, when sharing is on,
    /// schedules a sync, whatever the property was.
    /// </summary>
    private void OnDocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);
        var l_CongregationDocument = (CongregationDocument)sender;

        // Need to send it to the Congregation Sharing
        DataTimestamps.CongregationDocumentsTimestamp = HelperMethods.GetTimestampUtcNow;
        l_CongregationDocument.Timestamp = DataTimestamps.CongregationDocumentsTimestamp;
        if (Congregation.CongregationSharingEnabled)
        {
            ScheduleSync();
        }

        // Is it getting sent to the App?
        if (CongregationApp.AppEnabled && !string.IsNullOrWhiteSpace(l_CongregationDocument.Title) && l_CongregationDocument.ExpiryDate >= DateTime.Now)
        {
            if (!string.IsNullOrWhiteSpace(l_CongregationDocument.AttachmentFileName) 
                || !string.IsNullOrWhiteSpace(l_CongregationDocument.Link))
            {
                l_CongregationDocument.SendToApp = true;

                // Changes to bookkeeping fields, including Timestamp and SendToApp which this
                // method writes itself, mark the document for sending but do not request a
                // notification. Only other property changes do.
                if (e.PropertyName != "Timestamp" && e.PropertyName != "SendToApp" && e.PropertyName != "TimestampPlusThreeSecond")
                {
                    l_CongregationDocument.SendNotification = true;
                }
            }
        }

        FlagState05 = true;
        ScheduleLogWrite();

        RaisePropertyChanged(nameof(CongregationDocumentsList));
        RaisePropertyChanged(nameof(DataTimestamps));
        // Marks documents as changed for the diagnostics report.
        DiagnosticsReport.CongregationDocuments = true;
    }

    /// <summary>
    /// Mirrors DeleteAnnouncement for documents. The record stays in the collection with its
    /// Deleted property set, so CongregationDocumentsList hides it from then on.
    /// </summary>
    public void DeleteDocument(int p_DocumentID)
    {
        using var l_Operation = DiagnosticLogHelper.BeginOperation("DOCUMENT DELETE");

        var l_CongregationDocument = CongregationDocuments.FirstOrDefault(y => y.ID == p_DocumentID);

        if (l_CongregationDocument != null)
        {
            var l_DeleteTimestamp = HelperMethods.GetTimestampUtcNow;
            DataTimestamps.CongregationDocumentsTimestamp = l_DeleteTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                ScheduleSync();
            }

            if (CongregationApp.AppEnabled)
            {
                l_CongregationDocument.SendToApp = true;
            }

            DiagnosticLogger.RecordObjectChange(this, l_CongregationDocument, true, false, false);
            l_CongregationDocument.Delete(l_DeleteTimestamp);
            DiagnosticLogHelper.RecordFieldChange(l_CongregationDocument, nameof(CongregationDocument.Deleted));
            FlagState05 = true;
            ScheduleLogWrite();

            RaisePropertyChanged(nameof(CongregationDocumentsList));
            RaisePropertyChanged(nameof(DataTimestamps));
        }
    }

    /// <summary>
    /// Stamps every document, deleted ones too, with the new collection time, iterating over a copy
    /// of the collection.
    /// </summary>
    public void RefreshDocumentTimestamps()
    {
        DataTimestamps.CongregationDocumentsTimestamp = HelperMethods.GetTimestampUtcNow;
        foreach (var l_CongregationDocument in CongregationDocuments.ToList())
        {
            l_CongregationDocument.Timestamp = DataTimestamps.CongregationDocumentsTimestamp;
        }
    }

    /// <summary>
    /// Clears documents with the same -1 or 0 timestamp rule as ClearAnnouncements.
    /// </summary>
    public void ClearDocuments(bool p_ReplaceFromWeb)
    {
        using var l_Operation = DiagnosticLogHelper.BeginOperation("DOCUMENT CLEAR");

        CongregationDocuments.Clear();
        if (p_ReplaceFromWeb)
        {
            DataTimestamps.CongregationDocumentsTimestamp = -1;
        }
        else
        {
            DataTimestamps.CongregationDocumentsTimestamp = 0;
        }
        FlagState05 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Uses the same nine-digit random draw and 1000-attempt limit as the other ID generators,
    /// checked against every document including deleted ones.
    /// </summary>
    public int GenerateDocumentId()
    {
        for (var l_Attempt = 0; l_Attempt < 1000; l_Attempt++)
        {
            var l_NextDocumentID = RandomSource.Next(100000000, 1000000000);
            if (!CongregationDocuments.Any(a => a.ID == l_NextDocumentID))
            {
                return l_NextDocumentID;
            }
        }

        throw new InvalidOperationException("DatabaseListFull");
    }

    /// <summary>
    /// Searches only non-deleted documents, so the ID of a deleted document gives the fallback
    /// text.
    /// </summary>
    public string GetDocumentTitle(string p_Value)
    {
        var l_CongregationDocument = CongregationDocumentsList.FirstOrDefault(i => i.ID.ToString() == p_Value);
        if (l_CongregationDocument != null) // It's a DocumentID
        {
            return l_CongregationDocument.Title;
        }
        else // It's something else
        {
            return "UnknownAnnouncement";
        }
    }

    public string GetDocumentTitle(int p_Value)
    {
        var l_CongregationDocument = CongregationDocumentsList.FirstOrDefault(i => i.ID == p_Value);
        if (l_CongregationDocument != null)
        {
            return l_CongregationDocument.Title;
        }
        else
        {
            return "UnknownAnnouncement";
        }
    }

    /// <summary>
    /// Replacing the events collection notifies CongregationEventsList and DataTimestamps. Setting
    /// the same instance again is ignored.
    /// </summary>
    public ObservableCollection<CongregationEvent> CongregationEvents
    {
        get
        {
            return congregationEvents;
        }
        set
        {
            if (congregationEvents != value)
            {
                congregationEvents = value;
                RaisePropertyChanged(nameof(CongregationEventsList));
                RaisePropertyChanged(nameof(DataTimestamps));
            }
        }
    }

    /// <summary>
    /// Hides only deleted events. Every lookup and week search below builds on this list.
    /// </summary>
    public List<CongregationEvent> CongregationEventsList => CongregationEvents.Where(e => !e.Deleted).ToList();

    /// <summary>
    /// Follows the same path as LoadDocuments: expired events are logged and skipped under
    /// FlagState03, and the rest are tracked with PropertyChangeHandler05 and added on the
    /// dispatcher.
    /// </summary>
    public (bool, string) LoadEvents(bool p_IsSilentCheck)
    {
        try
        {
            var l_CongregationEvents = DataService.LoadEvents(ProgramConstants.MY_DATA_FOLDER, p_IsSilentCheck);

            foreach (var l_CongregationEvent in l_CongregationEvents)
            {
                // The expiry check runs per event, so one expired event does not stop the
                // remaining events from loading.
                if (AccessRules.IsValidPastDate(l_CongregationEvent.ExpiryDate))
                {
                    // Need to get rid of old ones here
                    DiagnosticLogger.RecordExpiredObject(this, l_CongregationEvent);
                    FlagState03 = true;
                    ScheduleLogWrite();
                    continue;
                }

                DiagnosticLogHelper.RememberRecord(l_CongregationEvent);
                l_CongregationEvent.PropertyChanged += PropertyChangeHandler05;

                Application.Current.Dispatcher.Invoke(() => { CongregationEvents.Add(l_CongregationEvent); });
            }

            RaisePropertyChanged(nameof(CongregationEventsList));
            RaisePropertyChanged(nameof(DataTimestamps));

            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "EXCEPTION LOADING EVENTS", () => new { Exception = ex.ToString() }, true);
            return (false, "CongregationEventsException" + ex);
        }
    }

    /// <summary>
    /// Mirrors SaveDocument for events. One difference: a locally added event without a start date
    /// is stamped but does not schedule a sync.
    /// </summary>
    public void SaveEvent(CongregationEvent p_CongregationEvent, bool p_IsDataFromWeb)
    {
        using var l_Operation = DiagnosticLogHelper.BeginOperation("EVENT ADD", () => new
        {
            SourceWeb = p_IsDataFromWeb,
            Record = p_CongregationEvent,
        });

        DiagnosticLogHelper.RememberRecord(p_CongregationEvent);
        p_CongregationEvent.PropertyChanged += PropertyChangeHandler05;

        Application.Current.Dispatcher.Invoke(() => { CongregationEvents.Add(p_CongregationEvent); });

        if (!p_IsDataFromWeb)
        {
            DataTimestamps.CongregationEventsTimestamp = HelperMethods.GetTimestampUtcNow;
            p_CongregationEvent.Timestamp = DataTimestamps.CongregationEventsTimestamp;
            if (Congregation.CongregationSharingEnabled)
            {
                if (p_CongregationEvent.StartDate != null)
                {
                    ScheduleSync();
                }
            }
        }

        FlagState03 = true;
        ScheduleLogWrite();
        DiagnosticLogger.RecordObjectChange(this, p_CongregationEvent, p_CongregationEvent.Deleted, p_IsDataFromWeb, false);

        RaisePropertyChanged(nameof(CongregationEventsList));
        RaisePropertyChanged(nameof(DataTimestamps));
    }

    /// <summary>
    /// Restamps the event and the events collection on any property change. A sync is scheduled
    /// only when sharing is on and the event has a start date.
    /// </summary>
    private void OnEventPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);
        var l_CongregationEvent = (CongregationEvent)sender;

        // Need to send it to the Congregation Sharing
        DataTimestamps.CongregationEventsTimestamp = HelperMethods.GetTimestampUtcNow;
        l_CongregationEvent.Timestamp = DataTimestamps.CongregationEventsTimestamp;
        if (Congregation.CongregationSharingEnabled)
        {
            if (l_CongregationEvent.StartDate != null)
            {
                ScheduleSync();
            }
        }

        // Is it getting sent to the App?
        if (CongregationApp.AppEnabled)
        {
            // An event qualifies for the app if it starts no earlier than six days before now, or
            // ends today or later. For example, one that started five days ago qualifies by its
            // start date alone. One that started ten days ago qualifies only if its end date is
            // today or later. An event with no start date never qualifies.
            if (l_CongregationEvent.StartDate != null && (l_CongregationEvent.StartDate >= DateTime.Now.AddDays(-6) || (l_CongregationEvent.EndDate != null && l_CongregationEvent.EndDate.Value.Date >= DateTime.Today)))
            {
                l_CongregationEvent.SendToApp = true;
            }
        }

        FlagState03 = true;
        ScheduleLogWrite();
        // Unlike the document handler, this does not raise the list or timestamp notifications. It
        // marks events in the diagnostics report.
        DiagnosticsReport.CongregationEvents = true;
    }

    /// <summary>
    /// Deleting syncs whenever sharing is on, even for an event without a start date, which
    /// SaveEvent would not sync.
    /// </summary>
    public void DeleteEvent(int p_EventID)
    {
        using var l_Operation = DiagnosticLogHelper.BeginOperation("EVENT DELETE");

        var l_CongregationEvent = CongregationEvents.FirstOrDefault(e => e.ID == p_EventID);

        if (l_CongregationEvent != null)
        {
            var l_DeleteTimestamp = HelperMethods.GetTimestampUtcNow;
            DataTimestamps.CongregationEventsTimestamp = l_DeleteTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                ScheduleSync();
            }

            if (CongregationApp.AppEnabled)
            {
                l_CongregationEvent.SendToApp = true;
            }

            DiagnosticLogger.RecordObjectChange(this, l_CongregationEvent, true, false, false);
            // The event stays in the collection and disappears from CongregationEventsList once
            // Deleted is set.
            l_CongregationEvent.Delete(l_DeleteTimestamp);
            DiagnosticLogHelper.RecordFieldChange(l_CongregationEvent, nameof(CongregationEvent.Deleted));
            FlagState03 = true;
            ScheduleLogWrite();

            RaisePropertyChanged(nameof(CongregationEventsList));
            RaisePropertyChanged(nameof(DataTimestamps));
        }
    }

    /// <summary>
    /// Applies one shared timestamp to all events, deleted ones included, while iterating over a
    /// snapshot of the collection.
    /// </summary>
    public void RefreshEventTimestamps()
    {
        DataTimestamps.CongregationEventsTimestamp = HelperMethods.GetTimestampUtcNow;
        foreach (var l_CongregationEvent in CongregationEvents.ToList())
        {
            l_CongregationEvent.Timestamp = DataTimestamps.CongregationEventsTimestamp;
        }
    }

    /// <summary>
    /// Uses the same -1 or 0 timestamp rule as the other clear methods. FlagState03 marks events
    /// for the log write.
    /// </summary>
    public void ClearEvents(bool p_ReplaceFromWeb)
    {
        using var l_Operation = DiagnosticLogHelper.BeginOperation("EVENT CLEAR");

        CongregationEvents.Clear();
        if (p_ReplaceFromWeb)
        {
            DataTimestamps.CongregationEventsTimestamp = -1;
        }
        else
        {
            DataTimestamps.CongregationEventsTimestamp = 0;
        }
        FlagState03 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Draws from the same nine-digit range. IDs are unique only within the events collection, not
    /// across announcements or documents.
    /// </summary>
    public int GenerateEventId()
    {
        for (var l_Attempt = 0; l_Attempt < 1000; l_Attempt++)
        {
            var l_NextEventID = RandomSource.Next(100000000, 1000000000);
            if (!CongregationEvents.Any(a => a.ID == l_NextEventID))
            {
                return l_NextEventID;
            }
        }

        throw new InvalidOperationException("DatabaseListFull");
    }

    /// <summary>
    /// Looks up the event by the text form of its ID among non-deleted events and returns the
    /// event's Name, not a title.
    /// </summary>
    public string GetEventName(string p_Value)
    {
        var l_IDInt = p_Value;
        var l_CongregationEvent = CongregationEventsList.FirstOrDefault(i => i.ID.ToString() == l_IDInt);
        if (l_CongregationEvent != null) // It's an EventID
        {
            return l_CongregationEvent.Name;
        }
        else // It's something else
        {
            return "UnknownEvent";
        }
    }

    /// <summary>
    /// The integer form of the lookup. A deleted event's ID also gives the fallback text here.
    /// </summary>
    public string GetEventName(int p_Value)
    {
        var l_CongregationEvent = CongregationEventsList.FirstOrDefault(i => i.ID == p_Value);
        if (l_CongregationEvent != null)
        {
            return l_CongregationEvent.Name;
        }
        else
        {
            return "UnknownEvent";
        }
    }

    /// <summary>
    /// The same list as GetCongregationEventsThisWeek, which holds the one copy of this lookup.
    /// </summary>
    public List<CongregationEvent> GetEventsForWeek(DateTime p_ReferenceDate, int p_LanguageGroupID)
        => GetCongregationEventsThisWeek(p_ReferenceDate, p_LanguageGroupID);

    /// <summary>
    /// The same event as GetEventThisMidweek, which holds the one copy of this lookup.
    /// </summary>
    public CongregationEvent FindEventForWeek(DateTime p_ReferenceDate, int p_LanguageGroupID)
        => GetEventThisMidweek(p_ReferenceDate, p_LanguageGroupID);

    /// <summary>
    /// Unlike the other collection properties, replacing this collection raises a change
    /// notification for the property itself and for nothing else.
    /// </summary>
    public ObservableCollection<CongregationFieldServiceReport> CongregationFieldServiceReports
    {
        get
        {
            return fieldServiceReportItems;
        }
        set
        {
            if (fieldServiceReportItems != value)
            {
                fieldServiceReportItems = value;
                RaisePropertyChanged(nameof(CongregationFieldServiceReports));
            }
        }
    }
}
