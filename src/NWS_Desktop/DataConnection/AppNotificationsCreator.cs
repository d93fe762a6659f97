/*
 * Builds the push notifications to send to members' devices from the data held in one
 * NWSDataObject. CreateNotifications runs a fixed series of sections: events, announcements and
 * documents, congregation-wide duties, midweek meeting parts, assignments, person and group
 * duties, public witnessing reservations and territories. Each section runs only when the matching
 * AppDataToSendSummary entry is selected and has a count above zero. A section joins item texts
 * with newlines into one message per audience (all app users, a field service group, an other
 * group or one person). It then adds one Notification for each device of each recipient who has
 * turned that kind of notification on. All sections fill one shared collection under a per-device
 * cap, so the order of the sections decides which messages are kept once a device is full.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace NWS_Desktop.DataConnection
{
  /// <summary>
  /// Stateless helper; the one method reads the data object it is given and returns a new
  /// collection.
  /// </summary>
  public static class AppNotificationsCreator
  {
    /// <summary>
    /// Walks the sections top to bottom and returns every Notification built. If no summary entry
    /// is selected with a count, the result is empty. Nothing in the data object is written. The
    /// only side effect is drawing numbers from the shared NWSDataObject.Random instance.
    /// </summary>
    public static ObservableCollection<Notification> CreateNotifications(NWSDataObject _nwsDataObject)
    {
      // Every per-device cap check below counts over this whole collection. A device that fills up
      // in an early section therefore gets nothing from the later sections.
      ObservableCollection<Notification> notifications = new ObservableCollection<Notification>();

      #region Create Congregation Event Notification

      // The three event audiences below (general, field service group, other group) are built only
      // when the event entry in the send summary is selected and reports at least one item.
      if (_nwsDataObject.AppDataToSendSummary.Any(x => x.Count > 0 && x.IsSelected && x.Type == UI_Objects.Enums.DataTypes.CongregationEvent))
      {
        // Declared once and reassigned in each of the three event sub-sections, unlike the later
        // sections, which declare their own local ID.
        int notificationID;

        #region General

        // Accumulates one line per general event, i.e. an event tied to neither a field service
        // group nor an other group.
        var generalCongEventNames = "";

        // An event counts as general only with FieldServiceGroupID exactly 0 and OtherGroupID zero
        // or negative. Deleted events and events not flagged SendToApp are left out of all three
        // event audiences.
        foreach (var congEvent in _nwsDataObject.CongregationEventsList.Where(x =>
          x.SendToApp &&
          !x.Deleted &&
          x.FieldServiceGroupID == 0 &&
          x.OtherGroupID <= 0))
        {
          generalCongEventNames += congEvent.Name + Environment.NewLine; ;
        }

        // Removes the separator left after the last name, e.g. "A\r\nB\r\n" becomes "A\r\nB". When
        // no event matched, the string stays empty and the check below skips the whole audience.
        generalCongEventNames = generalCongEventNames.TrimEnd('\r', '\n');

        if (!string.IsNullOrWhiteSpace(generalCongEventNames))
        {
          // Next(1000, 9999) returns a value from 1000 to 9998. One ID is drawn per message and
          // shared by every device copy of it. Each message draws independently, and the value is
          // not checked against IDs drawn earlier.
          notificationID = NWSDataObject.Random.Next(1000, 9999);

          // General events go to every app user who has the information board and events setting
          // on, whatever their group.
          foreach (var person in _nwsDataObject.PersonsListApp.Where(x =>
            x.NotificationsInformationBoardAndEvents).ToList())
          {
            // Loop through person's devices
            foreach (var device in _nwsDataObject.Devices.Where(x =>
              x.PersonID == person.PersonID))
            {
              // The per-device cap is keyed by device token, so it counts messages from all
              // sections and all persons that share the token. Once the limit is reached, this and
              // every later message for that device is dropped silently.
              if (notifications.Count(x => x.DeviceToken == device.Token) < UI_Objects.ProgramConstants.MAX_NOTIFICATIONS_PER_DEVICE)
              {
                // Title is the localized section heading; Description carries the newline-joined
                // item list built above.
                notifications.Add(new Notification
                {
                  ID = notificationID,
                  Title = _nwsDataObject.CongregationLanguageUI.CongregationEvents,
                  Description = generalCongEventNames,
                  PersonName = person.DisplayName,
                  DeviceName = device.Name,
                  DeviceToken = device.Token
                });
              }
            }
          }
        }

        #endregion

        #region Field Service Group

        // Maps each field service group ID to the newline-joined names of its events, so each
        // group gets one combined message.
        var fsgDict = new Dictionary<int, string>();

        // Only the field service group ID is tested here. An event with both a group ID above zero
        // and an other group ID above zero is therefore also picked up by the other group section
        // below.
        foreach (var congEvent in _nwsDataObject.CongregationEventsList.Where(x => x.SendToApp && !x.Deleted && x.FieldServiceGroupID > 0))
        {
          // The first event of a group creates the entry and later events append to it. Calling
          // Add alone would throw on the second event of the same group.
          if (fsgDict.ContainsKey(congEvent.FieldServiceGroupID))
          {
            fsgDict[congEvent.FieldServiceGroupID] += congEvent.Name + Environment.NewLine;
          }
          else
          {
            fsgDict.Add(congEvent.FieldServiceGroupID, congEvent.Name + Environment.NewLine);
          }
        }

        // Rebuilds the dictionary with the trailing newline trimmed from each value. Changing
        // values while enumerating the same dictionary would not be allowed, which is why a new
        // one is built.
        fsgDict = fsgDict.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.TrimEnd('\r', '\n'));

        // Each group with at least one event gets its own ID, and the message goes to its members
        // who have event notifications on.
        foreach (var fieldServiceGroupIDWithEvent in fsgDict)
        {
          notificationID = NWSDataObject.Random.Next(1000, 9999);

          // Get persons in Field Service Group
          foreach (var person in _nwsDataObject.PersonsListApp.Where(x =>
            x.NotificationsInformationBoardAndEvents &&
            x.FieldServiceGroupID == fieldServiceGroupIDWithEvent.Key))
          {
            // Loop through person's devices
            foreach (var device in _nwsDataObject.Devices.Where(x =>
              x.PersonID == person.PersonID))
            {
              if (notifications.Count(x => x.DeviceToken == device.Token) < UI_Objects.ProgramConstants.MAX_NOTIFICATIONS_PER_DEVICE)
              {
                notifications.Add(new Notification
                {
                  ID = notificationID,
                  Title = _nwsDataObject.CongregationLanguageUI.CongregationEvents,
                  Description = fieldServiceGroupIDWithEvent.Value,
                  PersonName = person.DisplayName,
                  DeviceName = device.Name,
                  DeviceToken = device.Token,
                });
              }
            }
          }
        }

        #endregion

        #region Other Group

        // Same grouping as the field service dictionary, keyed by OtherGroupID instead.
        var otherGroupDict = new Dictionary<int, string>();

        // Events whose OtherGroupID is above zero land here regardless of their field service
        // group ID.
        foreach (var congEvent in _nwsDataObject.CongregationEventsList.Where(x =>
          x.SendToApp &&
          !x.Deleted &&
          x.OtherGroupID > 0))
        {
          if (otherGroupDict.ContainsKey(congEvent.OtherGroupID))
          {
            otherGroupDict[congEvent.OtherGroupID] += congEvent.Name + Environment.NewLine;
          }
          else
          {
            otherGroupDict.Add(congEvent.OtherGroupID, congEvent.Name + Environment.NewLine);
          }
        }

        otherGroupDict = otherGroupDict.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.TrimEnd('\r', '\n'));

        foreach (var otherGroupIDWithEvent in otherGroupDict)
        {
          // The group definition is looked up to get its member list. The event dictionary holds
          // only the group ID and the text.
          OtherGroup otherGroup = _nwsDataObject.OtherGroupsList.FirstOrDefault(x =>
              x.ID == otherGroupIDWithEvent.Key);

          // If an event refers to a group ID missing from OtherGroupsList, its text is dropped and
          // no ID is drawn.
          if (otherGroup != null)
          {
            notificationID = NWSDataObject.Random.Next(1000, 9999);

            // Get persons in Other Group
            foreach (var person in _nwsDataObject.PersonsListApp.Where(x =>
              x.NotificationsInformationBoardAndEvents &&
              otherGroup.PersonsInGroup.Contains(x.ID)))
            {
              // Loop through person's devices
              foreach (var device in _nwsDataObject.Devices.Where(x =>
                x.PersonID == person.PersonID))
              {
                // Same shared per-device cap as the other sections.
                if (notifications.Count(x => x.DeviceToken == device.Token) < UI_Objects.ProgramConstants.MAX_NOTIFICATIONS_PER_DEVICE)
                {
                  notifications.Add(new Notification
                  {
                    ID = notificationID,
                    Title = _nwsDataObject.CongregationLanguageUI.CongregationEvents,
                    Description = otherGroupIDWithEvent.Value,
                    PersonName = person.DisplayName,
                    DeviceName = device.Name,
                    DeviceToken = device.Token
                  });
                }
              }
            }
          }
        }

        #endregion
      }

      #endregion

      #region Create Congregation Announcements Notification

      // This single gate covers both general announcements and congregation documents; documents
      // have no gate of their own.
      if (_nwsDataObject.AppDataToSendSummary.Any(x => x.Count > 0 && x.IsSelected && x.Type == UI_Objects.Enums.DataTypes.CongregationAnnouncement))
      {
        #region General Announcements

        var generalCongAnnouncementTitles = "";

        // Besides SendToApp, an announcement must have SendNotification set, must not be deleted,
        // and must have a DisplayAfterDate strictly before the current local time. Items scheduled
        // for later are left out until a run after that moment.
        foreach (var congAnnouncement in _nwsDataObject.CongregationAnnouncementsList.Where(x =>
          x.SendToApp &&
          x.SendNotification &&
          !x.Deleted &&
          x.DisplayAfterDate < DateTime.Now))
        {
          generalCongAnnouncementTitles += congAnnouncement.Title + Environment.NewLine; ;
        }

        // Strips the final separator; an empty result means no qualifying announcement, and the
        // audience is skipped.
        generalCongAnnouncementTitles = generalCongAnnouncementTitles.TrimEnd('\r', '\n');

        if (!string.IsNullOrWhiteSpace(generalCongAnnouncementTitles))
        {
          var notificationID = NWSDataObject.Random.Next(1000, 9999);

          // Announcements use the information board and events setting, the same as events.
          foreach (var person in _nwsDataObject.PersonsListApp.Where(x =>
            x.NotificationsInformationBoardAndEvents).ToList())
          {
            // Loop through person's devices
            foreach (var device in _nwsDataObject.Devices.Where(x =>
              x.PersonID == person.PersonID))
            {
              if (notifications.Count(x => x.DeviceToken == device.Token) < UI_Objects.ProgramConstants.MAX_NOTIFICATIONS_PER_DEVICE)
              {
                notifications.Add(new Notification
                {
                  ID = notificationID,
                  Title = _nwsDataObject.CongregationLanguageUI.CongregationAnnouncements,
                  Description = generalCongAnnouncementTitles,
                  PersonName = person.DisplayName,
                  DeviceName = device.Name,
                  DeviceToken = device.Token
                });
              }
            }
          }
        }

        #endregion

        #region Congregation Documents

        var generalCongDocTitles = "";

        // Documents pass the same four conditions as announcements, including the DisplayAfterDate
        // cut-off.
        foreach (var congDoc in _nwsDataObject.CongregationDocumentsList.Where(x =>
          x.SendToApp &&
          x.SendNotification &&
          !x.Deleted &&
          x.DisplayAfterDate < DateTime.Now))
        {
          generalCongDocTitles += congDoc.Title + Environment.NewLine; ;
        }

        generalCongDocTitles = generalCongDocTitles.TrimEnd('\r', '\n');

        // Skips the document message when no document qualified.
        if (!string.IsNullOrWhiteSpace(generalCongDocTitles))
        {
          var notificationID = NWSDataObject.Random.Next(1000, 9999);

          foreach (var person in _nwsDataObject.PersonsListApp.Where(x =>
            x.NotificationsInformationBoardAndEvents).ToList())
          {
            // Loop through person's devices
            foreach (var device in _nwsDataObject.Devices.Where(x =>
              x.PersonID == person.PersonID))
            {
              if (notifications.Count(x => x.DeviceToken == device.Token) < UI_Objects.ProgramConstants.MAX_NOTIFICATIONS_PER_DEVICE)
              {
                notifications.Add(new Notification
                {
                  ID = notificationID,
                  Title = _nwsDataObject.CongregationLanguageUI.CongregationDocuments,
                  Description = generalCongDocTitles,
                  PersonName = person.DisplayName,
                  DeviceName = device.Name,
                  DeviceToken = device.Token
                });
              }
            }
          }
        }

        #endregion
      }

      #endregion

      #region Create Congregation Assignments Notification

      #region Create Duty Notification

      // Congregation-wide duties from DutiesList. The same Duty entry gates a second, per-person
      // and per-group duty section further down.
      if (_nwsDataObject.AppDataToSendSummary.Any(x => x.Count > 0 && x.IsSelected && x.Type == UI_Objects.Enums.DataTypes.Duty))
      {
        #region General

        var generalCongDutyNames = "";

        // Only duties assigned to the whole congregation are collected here, deleted ones
        // included, so that their change notice is sent too.
        foreach (var cd in _nwsDataObject.DutiesList.Where(x =>
          x.SendToApp &&
          x.AssignTo == UI_Objects.Enums.AssignToTypes.MyCongregation))
        {
          DateTime meetingDate;

          // A Monday date is read as the week of a midweek meeting; any other weekday is passed to
          // the weekend meeting conversion.
          if (cd.Date.DayOfWeek == DayOfWeek.Monday)
          {
            meetingDate = Helpers.HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(cd.Date, _nwsDataObject);
          }
          else
          {
            meetingDate = Helpers.HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(cd.Date, _nwsDataObject);
          }

          #region Create Notification Description

          // Each line is the meeting date in the configured short date format, a space, and the
          // duty name in the congregation language. Taking .Date drops the time part before
          // formatting.
          var notificationDescription =
              meetingDate.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " +
              _nwsDataObject.GetDutyNameCongregationLanguage(cd);

          if (cd.Deleted)
          {
            // For a deleted duty, the line becomes the text before the first " - " in DeleteLog
            // followed by the upper-cased localized Changed word. A log of "X - Y - Z" yields "X "
            // plus that word. A log without " - " is kept whole.
            notificationDescription = cd.DeleteLog.Split(new string[] { " - " }, StringSplitOptions.None).FirstOrDefault() +
              " " + _nwsDataObject.CongregationLanguageUI.Changed.ToUpper();
          }

          #endregion

          // Lines for all congregation duties join into one message that goes to everyone.
          generalCongDutyNames +=
            notificationDescription +
            Environment.NewLine;
        }

        generalCongDutyNames = generalCongDutyNames.TrimEnd('\r', '\n');

        if (!string.IsNullOrWhiteSpace(generalCongDutyNames))
        {
          var notificationID = NWSDataObject.Random.Next(1000, 9999);

          // Duty messages use the assignments and duties setting, not the events setting.
          foreach (var person in _nwsDataObject.PersonsListApp.Where(x =>
            x.NotificationsAssignmentsAndDuties).ToList())
          {
            // Loop through person's devices
            foreach (var device in _nwsDataObject.Devices.Where(x =>
              x.PersonID == person.PersonID))
            {
              if (notifications.Count(x => x.DeviceToken == device.Token) < UI_Objects.ProgramConstants.MAX_NOTIFICATIONS_PER_DEVICE)
              {
                notifications.Add(new Notification
                {
                  ID = notificationID,
                  Title = _nwsDataObject.CongregationLanguageUI.Duties,
                  Description = generalCongDutyNames,
                  PersonName = person.DisplayName,
                  DeviceName = device.Name,
                  DeviceToken = device.Token
                });
              }
            }
          }
        }

        #endregion
      }

      #endregion

      #region Create CLM Assignment Notification

      // Midweek meeting parts are grouped per assigned person, so each person gets one message
      // listing their own parts.
      if (_nwsDataObject.AppDataToSendSummary.Any(x => x.Count > 0 && x.IsSelected && x.Type == UI_Objects.Enums.DataTypes.CLMAssignment))
      {

        #region Persons

        // Maps a person ID to that person's newline-joined part lines.
        var personDict = new Dictionary<int, string>();

        foreach (var grp in _nwsDataObject.CLMAssignments.Where(x =>
          x.SendToApp))
        {
          // Every part date is converted as a midweek (Monday) week, with no weekday check. The
          // part's language group is passed so that the group's own meeting time is used.
          var meetingDate = Helpers.HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(grp.Date, _nwsDataObject, null, grp.LanguageGroupID);

          #region Create Notification Description

          // Date in the short date format followed by the part title looked up by date, part type
          // and language group.
          var notificationDescription =
              meetingDate.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " +
              _nwsDataObject.GetCLMPartTitle(grp.Date, grp.PartType, grp.LanguageGroupID);

          if (grp.Deleted)
          {
            // A deleted part shows the DeleteLog text before the first " - " plus the upper-cased
            // Changed word, as in the other sections.
            notificationDescription = grp.DeleteLog.Split(new string[] { " - " }, StringSplitOptions.None).FirstOrDefault() +
              " " + _nwsDataObject.CongregationLanguageUI.Changed.ToUpper();
          }

          #endregion

          // Parts of the same person are appended to one entry, in the order CLMAssignments yields
          // them.
          if (personDict.ContainsKey(grp.PersonID))
          {
            personDict[grp.PersonID] +=
                notificationDescription +
              Environment.NewLine;
          }
          else
          {
            personDict.Add(grp.PersonID,
              notificationDescription +
              Environment.NewLine);
          }
        }

        // Trims the trailing separator from each person's text.
        personDict = personDict.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.TrimEnd('\r', '\n'));

        foreach (var personIDNotification in personDict)
        {
          // A person ID missing from PersonsListApp yields null; that person's text is then
          // dropped.
          var person = _nwsDataObject.PersonsListApp.FirstOrDefault(x =>
              x.PersonID == personIDNotification.Key);

          // Recipients must exist in the app list and have the assignments and duties setting on.
          // The ID is drawn only for people who pass.
          if (person != null && person.NotificationsAssignmentsAndDuties)
          {
            var notificationID = NWSDataObject.Random.Next(1000, 9999);

            // Loop through person's devices
            foreach (var device in _nwsDataObject.Devices.Where(x =>
              x.PersonID == person.PersonID))
            {
              // Per-device cap; parts are checked after events, announcements, documents and
              // congregation duties have taken their share.
              if (notifications.Count(x => x.DeviceToken == device.Token) < UI_Objects.ProgramConstants.MAX_NOTIFICATIONS_PER_DEVICE)
              {
                notifications.Add(new Notification
                {
                  ID = notificationID,
                  Title = _nwsDataObject.CongregationLanguageUI.LifeAndMinistryMeetingAssignments,
                  Description = personIDNotification.Value,
                  PersonName = person.DisplayName,
                  DeviceName = device.Name,
                  DeviceToken = device.Token
                });
              }
            }
          }
        }

        #endregion
      }

      #endregion

      #region Create Assignment Notification

      // Either the weekend or the field service assignment entry opens this section, and both
      // kinds come from the same Assignments list.
      if (_nwsDataObject.AppDataToSendSummary.Any(x => x.Count > 0 && x.IsSelected && (x.Type == UI_Objects.Enums.DataTypes.AssignmentWeekend || x.Type == UI_Objects.Enums.DataTypes.AssignmentFieldService)))
      {
        #region Persons

        var personDict = new Dictionary<int, string>();

        // Every assignment flagged SendToApp is taken, deleted ones included, grouped under its
        // UserID.
        foreach (var ass in _nwsDataObject.Assignments.Where(x =>
          x.SendToApp ))
        {
          DateTime meetingDate;

          // A Monday date uses the midweek conversion, any other day the weekend conversion, both
          // with the assignment's language group.
          if (ass.Date.DayOfWeek == DayOfWeek.Monday)
          {
            meetingDate = Helpers.HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(ass.Date, _nwsDataObject, null, ass.LanguageGroupID);
          }
          else
          {
            meetingDate = Helpers.HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(ass.Date, _nwsDataObject, null, null, ass.LanguageGroupID);
          }

          #region Create Notification Description

          // The assignment name is resolved from its type and language group in that group's
          // language.
          var notificationDescription =
              meetingDate.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " +
              _nwsDataObject.GetAssignmentNameLanguage(ass.Type, null, ass.LanguageGroupID);

          if (ass.Deleted)
          {
            // Deleted assignments show the DeleteLog prefix and the Changed word instead of date
            // and name.
            notificationDescription = ass.DeleteLog.Split(new string[] { " - " }, StringSplitOptions.None).FirstOrDefault() +
              " " + _nwsDataObject.CongregationLanguageUI.Changed.ToUpper();
          }

          #endregion

          // UserID is the dictionary key here and is matched against PersonID when recipients are
          // looked up below.
          if (personDict.ContainsKey(ass.UserID))
          {
            personDict[ass.UserID] +=
                notificationDescription +
              Environment.NewLine;
          }
          else
          {
            personDict.Add(ass.UserID,
              notificationDescription +
              Environment.NewLine);
          }
        }

        // Trims each person's text as in the other sections.
        personDict = personDict.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.TrimEnd('\r', '\n'));

        foreach (var personIDWithAssignment in personDict)
        {
          var person = _nwsDataObject.PersonsListApp.FirstOrDefault(x =>
              x.PersonID == personIDWithAssignment.Key);

          // Only people in the app list with the assignments and duties setting on receive their
          // assignments.
          if (person != null && person.NotificationsAssignmentsAndDuties)
          {
            var notificationID = NWSDataObject.Random.Next(1000, 9999);

            // Loop through person's devices
            foreach (var device in _nwsDataObject.Devices.Where(x =>
              x.PersonID == person.PersonID))
            {
              if (notifications.Count(x => x.DeviceToken == device.Token) < UI_Objects.ProgramConstants.MAX_NOTIFICATIONS_PER_DEVICE)
              {
                notifications.Add(new Notification
                {
                  ID = notificationID,
                  Title = _nwsDataObject.CongregationLanguageUI.CongregationAssignments,
                  Description = personIDWithAssignment.Value,
                  PersonName = person.DisplayName,
                  DeviceName = device.Name,
                  DeviceToken = device.Token
                });
              }
            }
          }
        }

        #endregion
      }

      #endregion

      #region Create Duty Notification

      // Second use of the Duty gate: duties from Duties addressed to a single person, a field
      // service group or an other group.
      if (_nwsDataObject.AppDataToSendSummary.Any(x => x.Count > 0 && x.IsSelected && x.Type == UI_Objects.Enums.DataTypes.Duty))
      {
        #region Persons

        var personDict = new Dictionary<int, string>();

        // Only duties assigned to an individual go into this person dictionary.
        foreach (var duty in _nwsDataObject.Duties.Where(x =>
          x.SendToApp &&
          x.AssignTo == UI_Objects.Enums.AssignToTypes.Person))
        {
          // Skip maintenance tasks already completed in that month
          if (HelperMethods.IsMaintenanceDuty(duty.Type))
          {
            // Looks up the maintenance task by the ID stored on the duty; if none is found, the
            // duty is kept.
            var maintenanceTask = _nwsDataObject.MaintenanceTasksList.FirstOrDefault(x => x.ID == duty.MaintenanceTaskID);

            // A maintenance duty is skipped when its task has any completion date in the same year
            // and month as the duty date. For example, a duty in month 3 is dropped once any
            // completion in month 3 of that year is recorded.
            if (maintenanceTask != null && maintenanceTask.DatesCompleted.Any(x =>
              x.Year == duty.Date.Year &&
              x.Month == duty.Date.Month))
            {
              continue;
            }
          }

          #region Create Notification Description

          // The initial value is always replaced by one of the two branches below.
          DateTime meetingDate = new DateTime();

          if (duty.Date.DayOfWeek == DayOfWeek.Monday)
          {
            meetingDate = Helpers.HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(duty.Date, _nwsDataObject);
          }
          else
          {
            meetingDate = Helpers.HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(duty.Date, _nwsDataObject);
          }

          // Unlike the congregation-duty section, the full meeting DateTime is formatted, with no
          // .Date.
          var notificationDescription =
            meetingDate.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " +
            _nwsDataObject.GetDutyNameCongregationLanguage(duty);

          if (duty.Deleted)
          {
            // Deleted duties show the DeleteLog prefix plus the upper-cased Changed word.
            notificationDescription = duty.DeleteLog.Split(new string[] { " - " }, StringSplitOptions.None).FirstOrDefault() +
              " " + _nwsDataObject.CongregationLanguageUI.Changed.ToUpper();
          }

          #endregion

          // Groups duties by UserID, which is matched to PersonID below.
          if (personDict.ContainsKey(duty.UserID))
          {
            personDict[duty.UserID] +=
                notificationDescription +
              Environment.NewLine;
          }
          else
          {
            personDict.Add(duty.UserID,
              notificationDescription +
              Environment.NewLine);
          }
        }

        personDict = personDict.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.TrimEnd('\r', '\n'));

        // Each person with at least one duty gets one message, provided they are in the app list
        // and have the setting on.
        foreach (var personIDWithDuty in personDict)
        {
          var person = _nwsDataObject.PersonsListApp.FirstOrDefault(x =>
              x.PersonID == personIDWithDuty.Key);

          if (person != null && person.NotificationsAssignmentsAndDuties)
          {
            var notificationID = NWSDataObject.Random.Next(1000, 9999);

            // Loop through person's devices
            foreach (var device in _nwsDataObject.Devices.Where(x =>
              x.PersonID == person.PersonID))
            {
              // Per-device cap, shared with every earlier section.
              if (notifications.Count(x => x.DeviceToken == device.Token) < UI_Objects.ProgramConstants.MAX_NOTIFICATIONS_PER_DEVICE)
              {
                notifications.Add(new Notification
                {
                  ID = notificationID,
                  Title = _nwsDataObject.CongregationLanguageUI.Duties,
                  Description = personIDWithDuty.Value,
                  PersonName = person.DisplayName,
                  DeviceName = device.Name,
                  DeviceToken = device.Token
                });
              }
            }
          }
        }

        #endregion

        #region Field Service Group

        // Maps a duty's UserID value to the joined duty lines; that value is compared with each
        // person's FieldServiceGroupID below.
        var fsgDict = new Dictionary<int, string>();

        // Picks duties assigned to a field service group. Maintenance duties are not checked for
        // completion in this section.
        foreach (var duty in _nwsDataObject.Duties.Where(x =>
          x.SendToApp &&
          x.AssignTo == UI_Objects.Enums.AssignToTypes.FieldServiceGroup))
        {
          #region Create Notification Description

          DateTime meetingDate = new DateTime();

          if (duty.Date.DayOfWeek == DayOfWeek.Monday)
          {
            meetingDate = Helpers.HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(duty.Date, _nwsDataObject);
          }
          else
          {
            meetingDate = Helpers.HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(duty.Date, _nwsDataObject);
          }

          var notificationDescription =
            meetingDate.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " +
            _nwsDataObject.GetDutyNameCongregationLanguage(duty);

          // Deleted group duties are replaced by the DeleteLog prefix and the Changed word.
          if (duty.Deleted)
          {
            notificationDescription = duty.DeleteLog.Split(new string[] { " - " }, StringSplitOptions.None).FirstOrDefault() +
              " " + _nwsDataObject.CongregationLanguageUI.Changed.ToUpper();
          }

          #endregion

          // Duties with the same UserID value append to one entry.
          if (fsgDict.ContainsKey(duty.UserID))
          {
            fsgDict[duty.UserID] +=
                notificationDescription +
              Environment.NewLine;
          }
          else
          {
            fsgDict.Add(duty.UserID,
              notificationDescription +
              Environment.NewLine);
          }
        }

        fsgDict = fsgDict.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.TrimEnd('\r', '\n'));

        // One ID per group; every member with the assignments and duties setting on receives the
        // same text.
        foreach (var fieldServiceGroupIDWithDuty in fsgDict)
        {
          var notificationID = NWSDataObject.Random.Next(1000, 9999);

          // Get persons in Field Service Group
          foreach (var person in _nwsDataObject.PersonsListApp.Where(x =>
            x.NotificationsAssignmentsAndDuties &&
            x.FieldServiceGroupID == fieldServiceGroupIDWithDuty.Key))
          {
            // Loop through person's devices
            foreach (var device in _nwsDataObject.Devices.Where(x =>
              x.PersonID == person.PersonID))
            {
              if (notifications.Count(x => x.DeviceToken == device.Token) < UI_Objects.ProgramConstants.MAX_NOTIFICATIONS_PER_DEVICE)
              {
                notifications.Add(new Notification
                {
                  ID = notificationID,
                  Title = _nwsDataObject.CongregationLanguageUI.Duties,
                  Description = fieldServiceGroupIDWithDuty.Value,
                  PersonName = person.DisplayName,
                  DeviceName = device.Name,
                  DeviceToken = device.Token
                });
              }
            }
          }
        }

        #endregion

        #region Other Group

        // Same pattern for other groups; the duty's UserID value is looked up as an
        // OtherGroupsList ID.
        var otherGroupDict = new Dictionary<int, string>();

        // Only duties assigned to an other group; maintenance completion is not checked here
        // either.
        foreach (var duty in _nwsDataObject.Duties.Where(x =>
          x.SendToApp &&
          x.AssignTo == UI_Objects.Enums.AssignToTypes.OtherGroup))
        {
          #region Create Notification Description

          DateTime meetingDate = new DateTime();

          if (duty.Date.DayOfWeek == DayOfWeek.Monday)
          {
            meetingDate = Helpers.HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(duty.Date, _nwsDataObject);
          }
          else
          {
            meetingDate = Helpers.HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(duty.Date, _nwsDataObject);
          }

          var notificationDescription =
            meetingDate.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " +
            _nwsDataObject.GetDutyNameCongregationLanguage(duty);

          if (duty.Deleted)
          {
            // Deleted duties show the DeleteLog prefix and the Changed word.
            notificationDescription = duty.DeleteLog.Split(new string[] { " - " }, StringSplitOptions.None).FirstOrDefault() +
              " " + _nwsDataObject.CongregationLanguageUI.Changed.ToUpper();
          }

          #endregion

          // Appends duty lines that share the same UserID value.
          if (otherGroupDict.ContainsKey(duty.UserID))
          {
            otherGroupDict[duty.UserID] +=
                notificationDescription +
              Environment.NewLine;
          }
          else
          {
            otherGroupDict.Add(duty.UserID,
              notificationDescription +
              Environment.NewLine);
          }
        }

        otherGroupDict = otherGroupDict.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.TrimEnd('\r', '\n'));

        foreach (var otherGroupIDWithDuty in otherGroupDict)
        {
          // The group is needed for its PersonsInGroup list; the dictionary holds only the ID.
          OtherGroup otherGroup = _nwsDataObject.OtherGroupsList.FirstOrDefault(x =>
              x.ID == otherGroupIDWithDuty.Key);

          // Text for a group ID not found in OtherGroupsList is dropped without drawing an ID.
          if (otherGroup != null)
          {
            var notificationID = NWSDataObject.Random.Next(1000, 9999);

            // Get persons in Other Group
            foreach (var person in _nwsDataObject.PersonsListApp.Where(x =>
              x.NotificationsAssignmentsAndDuties &&
              otherGroup.PersonsInGroup.Contains(x.ID)))
            {
              // Loop through person's devices
              foreach (var device in _nwsDataObject.Devices.Where(x =>
                x.PersonID == person.PersonID))
              {
                if (notifications.Count(x => x.DeviceToken == device.Token) < UI_Objects.ProgramConstants.MAX_NOTIFICATIONS_PER_DEVICE)
                {
                  notifications.Add(new Notification
                  {
                    ID = notificationID,
                    Title = _nwsDataObject.CongregationLanguageUI.Duties,
                    Description = otherGroupIDWithDuty.Value,
                    PersonName = person.DisplayName,
                    DeviceName = device.Name,
                    DeviceToken = device.Token
                  });
                }
              }
            }
          }
        }

        #endregion
      }

      #endregion

      #endregion

      #region Create Congregation Reservation Notification

      // Public witnessing reservations are grouped per reserving person.
      if (_nwsDataObject.AppDataToSendSummary.Any(x => x.Count > 0 && x.IsSelected && x.Type == UI_Objects.Enums.DataTypes.PublicWitnessingReservation))
      {
        var personDict = new Dictionary<int, string>();

        foreach (var cr in _nwsDataObject.PublicWitnessingReservations.Where(x =>
          x.SendToApp))
        {
          // A reservation line is only its date in the short date format, without a location or
          // time.
          var notificationDescription = cr.Date.ToString(_nwsDataObject.Settings.ShortDateFormat);

          if (cr.Deleted)
          {
            // A deleted reservation shows only the upper-cased Changed word, with no date, because
            // no DeleteLog prefix is used here.
            notificationDescription = _nwsDataObject.CongregationLanguageUI.Changed.ToUpper();
          }

          // Reservations of the same person are appended to one entry.
          if (personDict.ContainsKey(cr.PersonID))
          {
            personDict[cr.PersonID] +=
                notificationDescription +
              Environment.NewLine;
          }
          else
          {
            personDict.Add(cr.PersonID,
              notificationDescription +
              Environment.NewLine);
          }
        }

        // Trims the trailing separator from each person's list.
        personDict = personDict.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.TrimEnd('\r', '\n'));

        foreach (var personIDWithPublicWitnessingReservation in personDict)
        {
          // A person missing from PersonsListApp gets no reservation message.
          var person = _nwsDataObject.PersonsListApp.FirstOrDefault(x => x.PersonID == personIDWithPublicWitnessingReservation.Key);

          // Reservations use the assignments and duties setting.
          if (person != null && person.NotificationsAssignmentsAndDuties)
          {
            var notificationID = NWSDataObject.Random.Next(1000, 9999);

            // Loop through person's devices
            foreach (var device in _nwsDataObject.Devices.Where(x =>
              x.PersonID == person.PersonID))
            {
              if (notifications.Count(x => x.DeviceToken == device.Token) < UI_Objects.ProgramConstants.MAX_NOTIFICATIONS_PER_DEVICE)
              {
                notifications.Add(new Notification
                {
                  ID = notificationID,
                  Title = _nwsDataObject.CongregationLanguageUI.PublicWitnessingReservations,
                  Description = personIDWithPublicWitnessingReservation.Value,
                  PersonName = person.DisplayName,
                  DeviceName = device.Name,
                  DeviceToken = device.Token
                });
              }
            }
          }
        }
      }

      #endregion

      #region Create Territory Notification

      // Territories are grouped by the person they are currently assigned to, not by the territory
      // record itself.
      if (_nwsDataObject.AppDataToSendSummary.Any(x => x.Count > 0 && x.IsSelected && x.Type == UI_Objects.Enums.DataTypes.Territory))
      {
        var personDict = new Dictionary<int, string>();

        foreach (var terr in _nwsDataObject.TerritoriesList.Where(x => x.SendToApp))
        {
          // The assignee is resolved through a separate lookup by territory ID.
          var currentAssignedPersonID = _nwsDataObject.GetTerritoryAssignedPersonID(terr.ID);
          // Territories with no assignee (zero or negative ID) are left out of every message.
          if (currentAssignedPersonID > 0)
          {
            // The line text is the territory code and name from GetTerritoryCodeAndName.
            var territoryTitle = _nwsDataObject.GetTerritoryCodeAndName(0, terr);

            // Several territories of one person append to a single entry.
            if (personDict.ContainsKey(currentAssignedPersonID))
            {
              personDict[currentAssignedPersonID] += territoryTitle + Environment.NewLine;
            }
            else
            {
              personDict.Add(currentAssignedPersonID, territoryTitle + Environment.NewLine);
            }
          }
        }

        // Trims each person's territory list.
        personDict = personDict.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.TrimEnd('\r', '\n'));

        foreach (var personIDWithTerritory in personDict)
        {
          // Looks up the assignee in the app list; if absent, the message is dropped.
          var person = _nwsDataObject.PersonsListApp.FirstOrDefault(x => x.PersonID == personIDWithTerritory.Key);

          if (person != null && person.NotificationsAssignmentsAndDuties)
          {
            var notificationID = NWSDataObject.Random.Next(1000, 9999);

            // Loop through person's devices
            foreach (var device in _nwsDataObject.Devices.Where(x =>
              x.PersonID == person.PersonID))
            {
              // Last section, so territory messages are the first to be dropped when a device has
              // reached its cap.
              if (notifications.Count(x => x.DeviceToken == device.Token) < UI_Objects.ProgramConstants.MAX_NOTIFICATIONS_PER_DEVICE)
              {
                notifications.Add(new Notification
                {
                  ID = notificationID,
                  Title = _nwsDataObject.CongregationLanguageUI.TerritoriesAssigned,
                  Description = personIDWithTerritory.Value,
                  PersonName = person.DisplayName,
                  DeviceName = device.Name,
                  DeviceToken = device.Token
                });
              }
            }
          }
        }
      }

      #endregion

      // Returns the collection with notifications in section order; within a section, the order
      // follows the persons, groups and devices lists.
      return notifications;
    }
  }
}
