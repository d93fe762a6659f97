/*
 * Keeps the in-memory lists of other congregations and their visiting public speakers in step with
 * edits, sharing and saving, and formats their names, meeting times, talk outlines and contact
 * details for display. Every add, update, delete or tracked property change stamps the item and
 * the matching DataTimestamps entry with the current UTC timestamp, starts the shared-data send
 * timer when congregation sharing is on, and sets FlagState14 (congregations) or FlagState15
 * (speakers) before starting the reset-save timer. Changes to the collections themselves are made
 * on the WPF dispatcher thread. Deleting a congregation deletes each of its speakers first, and
 * deleting a speaker removes or detaches that speaker's public talk assignments. The lookup
 * helpers fall back from the speaker and congregation lists to text stored on an assignment, and
 * return an empty string when nothing matches.
 */
using MicroMvvm;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using NWS_Desktop.Models;

    public sealed partial class CongregationDataViewModel : ObservableObject
    {
        #region Public Speaker Congregations

        /// <summary>
        /// Returns (true, "") on success; any exception is caught and returned as (false, message),
        /// and congregations added before the failure stay in the collection.
        /// </summary>
        public (bool, string) LoadPublicSpeakerCongregations(bool restoreFromBackup)
        {
            try
            {
                var publicSpeakerCongregations = FileReader.LoadPublicSpeakerCongregations(ProgramConstants.MY_DATA_FOLDER, restoreFromBackup);
                foreach (PublicSpeakerCongregation publicSpeakerCongregation in publicSpeakerCongregations)
                {
                    // Expired congregations are logged and skipped, so they never reach
                    // PublicSpeakerCongregations. FlagState14 is still raised and the save timer
                    // started, so the reduced set is picked up on the next save.
                    if (CongregationSharingHelpers.HasDataExpired(publicSpeakerCongregation.ExpiryDate))
                    {
                        // Delete expired data
                        LogWriter.WriteExpiredDataLog(this, publicSpeakerCongregation);
                        FlagState14 = true;
                        StartResetSaveTimer();
                        continue;
                    }
                    // Kept entries get the change handler before they are added, so later edits to
                    // them update timestamps and trigger sharing and saving.
                    publicSpeakerCongregation.PropertyChanged += PropertyChangeHandler12;
                    // Invoke is synchronous, so each Add has happened on the UI thread before the
                    // loop moves to the next entry.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        PublicSpeakerCongregations.Add(publicSpeakerCongregation);
                    });
                }
                return (true, "");
            }
            catch (Exception ex)
            {
                return (false, "LoadPublicSpeakerCongregations Error: " + ex);
            }
        }

        /// <summary>
        /// Works as an upsert keyed on ID. An existing entry with the same ID is replaced in place,
        /// which keeps its list position; otherwise the item is appended.
        /// </summary>
        public void AddUpdatePublicSpeakerCongregation(PublicSpeakerCongregation publicSpeakerCongregation, bool fromSharing)
        {
            // The handler is attached to the incoming instance, because it is the one stored in
            // the collection.
            publicSpeakerCongregation.PropertyChanged += PropertyChangeHandler12;
            Application.Current.Dispatcher.Invoke(() =>
            {
                var existing = PublicSpeakerCongregations.FirstOrDefault(x => x.ID == publicSpeakerCongregation.ID);
                int existingIndex = existing != null ? PublicSpeakerCongregations.IndexOf(existing) : -1;
                if (existingIndex != -1)
                {
                    PublicSpeakerCongregations[existingIndex] = publicSpeakerCongregation;
                }
                else
                {
                    PublicSpeakerCongregations.Add(publicSpeakerCongregation);
                }
            });
            // Data received through sharing keeps the timestamp it arrived with and is not sent
            // back out. Only local edits get a new timestamp and start the send timer.
            if (!fromSharing)
            {
                DataTimestamps.PublicSpeakerCongregationsTimestamp = HelperMethods.GetTimestampUtcNow;
                publicSpeakerCongregation.Timestamp = DataTimestamps.PublicSpeakerCongregationsTimestamp;
                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }
            }
            FlagState14 = true;
            StartResetSaveTimer();
            LogWriter.WriteAddUpdateDeleteDataLog(this, publicSpeakerCongregation, publicSpeakerCongregation.Deleted, fromSharing, false);
            // Each derived congregation list is re-notified, because a single add or replace can
            // change the contents of all of them.
            RaisePropertyChanged("PublicSpeakerCongregations");
            RaisePropertyChanged("PublicSpeakerCongregationsList");
            RaisePropertyChanged("PublicSpeakerCongregationsWithAll");
            RaisePropertyChanged("PublicSpeakerCongregationsWithAllNoSelf");
            RaisePropertyChanged("PublicSpeakerCongregationsWithSelf");
            RaisePropertyChanged("PublicSpeakerCongregationsFiltered");
        }

        /// <summary>
        /// Runs for any property change on a stored congregation. It restamps both the congregation
        /// and the collection timestamp, so the edit counts as newer data when shared.
        /// </summary>
        private void PublicSpeakerCongregationChanged(object sender, PropertyChangedEventArgs e)
        {
            var publicSpeakerCongregation = (PublicSpeakerCongregation)sender;
            DataTimestamps.PublicSpeakerCongregationsTimestamp = HelperMethods.GetTimestampUtcNow;
            publicSpeakerCongregation.Timestamp = DataTimestamps.PublicSpeakerCongregationsTimestamp;
            if (Congregation.CongregationSharingEnabled)
            {
                StartSendSharedDataTimer();
            }
            // Check if changed congregation is this one
            if (publicSpeakerCongregation.ID == Congregation.ID && e.PropertyName == "Notes")
            {
                CongregationSchedule.PublicTalkNotes = publicSpeakerCongregation.Notes;
            }

            // If the meeting address and so on is changed, resend the assignments to the app
            if (CongregationApp.AppEnabled)
            {
                // Only these meeting and contact properties matter to the app. Other changes to
                // the congregation do not cause any resend.
                if (e.PropertyName == "WeekendMeetingDay" || e.PropertyName == "WeekendMeetingTime" || e.PropertyName == "WeekendMeetingDayNextYear" || e.PropertyName == "WeekendMeetingTimeNextYear" || e.PropertyName == "KingdomHallAddress" || e.PropertyName == "PTCName" || e.PropertyName == "PTCPhone" || e.PropertyName == "PTCEmail")
                {
                    // Set send to app for the future public talk assignments for the changed congregation 
                    foreach (var assignment in AssignmentsList.Where(x => x.Type == AssignmentTypes.AwayPublicTalk && x.Date >= DateTime.Now && x.OutgoingTalkCongregationID == publicSpeakerCongregation.ID).ToList())
                    {
                        assignment.SendToApp = true;
                    }
                }
            }
            FlagState14 = true;
            StartResetSaveTimer();
            DiagnosticsReport.PublicSpeakers = true;
        }

        /// <summary>
        /// An unknown ID does nothing. The same timestamp is used for the collection stamp and for
        /// the congregation's Delete call, so both record one moment.
        /// </summary>
        public void DeletePublicSpeakerCongregation(string id)
        {
            var publicSpeakerCongregation = PublicSpeakerCongregations.FirstOrDefault(x => x.ID == id);
            if (publicSpeakerCongregation != null)
            {
                // Change timestamp
                var timestamp = HelperMethods.GetTimestampUtcNow;
                DataTimestamps.PublicSpeakerCongregationsTimestamp = timestamp;
                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }
                // Delete public speakers from here
                foreach (var person in PublicSpeakersList.Where(x => x.CongregationID == publicSpeakerCongregation.ID).ToList())
                {
                    DeletePublicSpeaker(person.ID);
                }
                // Delete the congregation with new timestamp
                LogWriter.WriteAddUpdateDeleteDataLog(this, publicSpeakerCongregation, true, false, false);
                // The congregation is passed to Delete with the timestamp rather than removed from
                // PublicSpeakerCongregations here.
                publicSpeakerCongregation.Delete(timestamp);
                FlagState14 = true;
                StartResetSaveTimer();
                RaisePropertyChanged("PublicSpeakerCongregations");
                RaisePropertyChanged("PublicSpeakerCongregationsList");
                RaisePropertyChanged("PublicSpeakerCongregationsWithAll");
                RaisePropertyChanged("PublicSpeakerCongregationsWithAllNoSelf");
                RaisePropertyChanged("PublicSpeakerCongregationsWithSelf");
                RaisePropertyChanged("PublicSpeakerCongregationsFiltered");
            }
        }

        /// <summary>
        /// Gives every congregation one shared new timestamp, equal to the collection stamp. ToList
        /// snapshots the collection while it is updated.
        /// </summary>
        public void UpdateAllPublicSpeakerCongregationsTimestamp()
        {
            DataTimestamps.PublicSpeakerCongregationsTimestamp = HelperMethods.GetTimestampUtcNow;
            foreach (var publicSpeakerCongregation in PublicSpeakerCongregations.ToList())
            {
                publicSpeakerCongregation.Timestamp = DataTimestamps.PublicSpeakerCongregationsTimestamp;
            }
        }

        /// <summary>
        /// The pullData flag only picks the collection timestamp left behind: -1 when pulling data,
        /// otherwise 0. No handlers are detached and no sharing timer is started.
        /// </summary>
        public void ClearAllPublicSpeakerCongregations(bool pullData = false)
        {
            PublicSpeakerCongregations.Clear();
            if (pullData)
            {
                DataTimestamps.PublicSpeakerCongregationsTimestamp = -1;
            }
            else
            {
                DataTimestamps.PublicSpeakerCongregationsTimestamp = 0;
            }
            FlagState14 = true;
            StartResetSaveTimer();
        }

        /// <summary>
        /// Random.Next excludes its upper bound, so IDs are seven-digit strings from 1000000 to
        /// 9999998. It makes up to 10000 tries for one not already in use, then returns a final
        /// random value without checking it.
        /// </summary>
        public string PublicSpeakerCongregationNextID()
        {
            for (int i = 0; i < 10000; i++)
            {
                var id = NWSDataObject.Random.Next(1000000, 9999999).ToString();
                if (!PublicSpeakerCongregations.Any(x => x.ID == id))
                {
                    return id;
                }
            }
            return NWSDataObject.Random.Next(1000000, 9999999).ToString();
        }

        /// <summary>
        /// Lookup order is: a congregation matching congregationID (the home congregation
        /// included), then the assignment's stored OtherCongregationName, then for a local talk
        /// whose speaker congregation is home the home name, then for an away talk the outgoing
        /// congregation's name. Otherwise it returns "".
        /// </summary>
        public string GetPublicSpeakerCongregationName(string congregationID, Assignment assignment = null)
        {
            var pc = PublicSpeakerCongregationsWithSelf.FirstOrDefault(x => x.ID == congregationID);
            if (pc != null)
            {
                return pc.Name;
            }
            else if (assignment != null && !string.IsNullOrWhiteSpace(assignment.OtherCongregationName))
            {
                return assignment.OtherCongregationName;
            }
            else if (assignment != null)
            {
                // Reached only when congregationID matched nothing and no OtherCongregationName
                // was stored.
                if (assignment.Type == AssignmentTypes.LocalPublicTalk && assignment.PublicSpeakerCongregationID == Congregation.ID)
                {
                    return Congregation.Name;
                }
                else if (assignment.Type == AssignmentTypes.AwayPublicTalk)
                {
                    pc = PublicSpeakerCongregationsWithSelf.FirstOrDefault(x => x.ID == assignment.OutgoingTalkCongregationID);
                    if (pc != null)
                    {
                        return pc.Name;
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Returns the localized day name, a space, then the time formatted with
        /// Settings.TimeFormat. The day name comes from CongregationLanguageCultureInfo, not the
        /// program language. An ID that matches neither the home congregation nor an entry in
        /// PublicSpeakerCongregationsList returns "".
        /// </summary>
        public string GetPublicSpeakerCongregationMeetingDayTime(string congregationID, bool nextYear = false)
        {
            var meetingResult = "";
            if (congregationID == Congregation.ID)
            {
                if (nextYear)
                {
                    meetingResult = CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(Congregation.WeekendMeetingDayNextYear) + " " + Congregation.WeekendMeetingTimeNextYear.ToString(Settings.TimeFormat);
                }
                else
                {
                    meetingResult = CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(Congregation.WeekendMeetingDay) + " " + Congregation.WeekendMeetingTime.ToString(Settings.TimeFormat);
                }
            }
            else
            {
                var pc = PublicSpeakerCongregationsList.FirstOrDefault(x => x.ID == congregationID);
                if (pc != null)
                {
                    // A stored day outside DayOfWeek is overwritten on the entry itself before
                    // formatting, so the bad value is corrected for later reads too.
                    if (!Enum.IsDefined(typeof(DayOfWeek), pc.WeekendMeetingDay))
                    {
                        pc.WeekendMeetingDay = DayOfWeek.Sunday; // so that the app does not return an error message
                    }
                    if (!Enum.IsDefined(typeof(DayOfWeek), pc.WeekendMeetingDayNextYear))
                    {
                        pc.WeekendMeetingDayNextYear = DayOfWeek.Sunday; // so that the app does not return an error message
                    }
                    if (nextYear)
                    {
                        meetingResult = CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(pc.WeekendMeetingDayNextYear) + " " + pc.WeekendMeetingTimeNextYear.ToString(Settings.TimeFormat);
                    }
                    else
                    {
                        meetingResult = CongregationLanguageCultureInfo.DateTimeFormat.GetDayName(pc.WeekendMeetingDay) + " " + pc.WeekendMeetingTime.ToString(Settings.TimeFormat);
                    }
                }
            }
            return meetingResult;
        }

        /// <summary>
        /// When no assignment is passed, the first local public talk on the same calendar date is
        /// used, ignoring time of day. If none exists, the result is "".
        /// </summary>
        public string GetPublicTalkOutlineText(DateTime date, Assignment publicSpeakerAssignment, bool congregationLanguage, bool includeUpdateDate)
        {
            var result = "";
            if (publicSpeakerAssignment == null)
            {
                publicSpeakerAssignment = AssignmentsList.FirstOrDefault(x => x.Date.Date == date.Date && x.Type == AssignmentTypes.LocalPublicTalk);
            }
            if (publicSpeakerAssignment != null)
            {
                Outline outline;
                // Outline numbers are matched against either the congregation-language or the
                // program-language outline list, so one assignment can produce titles in two
                // languages.
                if (congregationLanguage)
                {
                    outline = CongregationLanguageOutlines.FirstOrDefault(x => x.Number == publicSpeakerAssignment.OutlineNumber);
                }
                else
                {
                    outline = ProgramLanguageOutlines.FirstOrDefault(x => x.Number == publicSpeakerAssignment.OutlineNumber);
                }
                if (outline != null)
                {
                    result = outline.DisplayName;
                    if (includeUpdateDate)
                    {
                        // A null LastUpdated or DateTime.MinValue counts as unknown and adds no
                        // suffix.
                        if (outline.LastUpdated != null && outline.LastUpdated != DateTime.MinValue)
                        {
                            // Month and year use the invariant culture, so the month name is
                            // English whatever the congregation or program language is.
                            result = result + " (" + ProgramUI.Updated + ProgramUI.SPACECHAR + outline.LastUpdated.Value.ToString("MMMM yyyy", CultureInfo.InvariantCulture) + ")";
                        }
                    }
                }
                else
                {
                    // If the number matches no outline, the name stored on the assignment is shown
                    // instead, which may be empty.
                    result = publicSpeakerAssignment.OutlineName;
                }
            }
            return result;
        }
        #endregion
        #region Public Speakers

        /// <summary>
        /// Same upsert-by-ID pattern as congregations, but it raises FlagState15 and notifies only
        /// the speaker lists.
        /// </summary>
        public void AddUpdatePublicSpeaker(Person publicSpeaker, bool fromSharing)
        {
            publicSpeaker.PropertyChanged += PropertyChangeHandler13;
            Application.Current.Dispatcher.Invoke(() =>
            {
                var existing = PublicSpeakers.FirstOrDefault(x => x.ID == publicSpeaker.ID);
                int existingIndex = existing != null ? PublicSpeakers.IndexOf(existing) : -1;
                if (existingIndex != -1)
                {
                    PublicSpeakers[existingIndex] = publicSpeaker;
                }
                else
                {
                    PublicSpeakers.Add(publicSpeaker);
                }
            });
            // As with congregations, shared data keeps its incoming timestamp and does not start
            // the send timer.
            if (!fromSharing)
            {
                DataTimestamps.PublicSpeakersTimestamp = HelperMethods.GetTimestampUtcNow;
                publicSpeaker.Timestamp = DataTimestamps.PublicSpeakersTimestamp;
                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }
            }
            FlagState15 = true;
            StartResetSaveTimer();
            LogWriter.WriteAddUpdateDeleteDataLog(this, publicSpeaker, publicSpeaker.Deleted, fromSharing, false);
            RaisePropertyChanged("PublicSpeakers");
            RaisePropertyChanged("PublicSpeakersList");
            RaisePropertyChanged("PublicSpeakersFiltered");
        }

        /// <summary>
        /// Runs for property changes on stored speakers.
        /// </summary>
        private void PublicSpeakerChanged(object sender, PropertyChangedEventArgs e)
        {
            // Selection changes are UI-only, so they must not restamp, share or save the speaker.
            if (e.PropertyName == "IsSelected")
            {
                return;
            }
            var publicSpeaker = (Person)sender;
            DataTimestamps.PublicSpeakersTimestamp = HelperMethods.GetTimestampUtcNow;
            publicSpeaker.Timestamp = DataTimestamps.PublicSpeakersTimestamp;
            if (Congregation.CongregationSharingEnabled)
            {
                StartSendSharedDataTimer();
            }
            FlagState15 = true;
            StartResetSaveTimer();
        }

        /// <summary>
        /// Same retry scheme as the congregation IDs, but returns an int. Uniqueness is checked
        /// against PersonID, and the final fallback value is unchecked.
        /// </summary>
        public int PublicSpeakersNextID()
        {
            for (int i = 0; i < 10000; i++)
            {
                var id = NWSDataObject.Random.Next(1000000, 9999999);
                if (!PublicSpeakers.Any(x => x.PersonID == id))
                {
                    return id;
                }
            }
            return NWSDataObject.Random.Next(1000000, 9999999);
        }

        /// <summary>
        /// An unknown ID does nothing. Assignments are matched on both the speaker's congregation
        /// and PersonID, so a speaker with the same PersonID in another congregation is not
        /// affected.
        /// </summary>
        public void DeletePublicSpeaker(int id)
        {
            var publicSpeaker = PublicSpeakers.FirstOrDefault(x => x.ID == id);
            if (publicSpeaker != null)
            {
                // Change timestamp
                var timestamp = HelperMethods.GetTimestampUtcNow;
                DataTimestamps.PublicSpeakersTimestamp = timestamp;
                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }
                // Change assignment
                foreach (var assignment in AssignmentsList.Where(x => HelperMethods.IsAssignmentPublicTalk(x.Type) && x.PublicSpeakerCongregationID == publicSpeaker.CongregationID && x.UserID == publicSpeaker.PersonID).ToList())
                {
                    // Assignments strictly after the current moment are deleted outright. Past
                    // ones and ones at the current moment are kept as history.
                    if (assignment.Date > DateTime.Now)
                    {
                        DeleteAssignment(assignment.ID);
                        continue;
                    }
                    // A kept assignment is cut loose from the speaker record, but the speaker's
                    // display name and congregation name are copied onto it. GetPublicSpeakerName
                    // and GetPublicSpeakerCongregationName can then still show them through their
                    // assignment fallbacks.
                    assignment.UserID = 0;
                    assignment.PublicSpeakerCongregationID = ""; // When speaker is deleted, keep the congregation. Don't set the home congregation here.
                    assignment.VisitingSpeakerName = publicSpeaker.DisplayName;
                    // This is called without an assignment, so it resolves only through the
                    // congregation lists. An unknown congregation gives "".
                    assignment.OtherCongregationName = GetPublicSpeakerCongregationName(publicSpeaker.CongregationID);
                }
                // Delete the public speakers with new timestamp
                LogWriter.WriteAddUpdateDeleteDataLog(this, publicSpeaker, true, false, false);
                publicSpeaker.Delete(timestamp);
                FlagState15 = true;
                StartResetSaveTimer();
                RaisePropertyChanged("PublicSpeakers");
                RaisePropertyChanged("PublicSpeakersList");
                RaisePropertyChanged("PublicSpeakersFiltered");
            }
        }

        /// <summary>
        /// Same single-timestamp restamp as for congregations, applied to all speakers.
        /// </summary>
        public void UpdateAllPublicSpeakersTimestamp()
        {
            DataTimestamps.PublicSpeakersTimestamp = HelperMethods.GetTimestampUtcNow;
            foreach (var publicSpeaker in PublicSpeakers.ToList())
            {
                publicSpeaker.Timestamp = DataTimestamps.PublicSpeakersTimestamp;
            }
        }

        /// <summary>
        /// Mirrors ClearAllPublicSpeakerCongregations: -1 when pulling data, otherwise 0, then
        /// flags a save with FlagState15.
        /// </summary>
        public void ClearAllPublicSpeakers(bool pullData = false)
        {
            PublicSpeakers.Clear();
            if (pullData)
            {
                DataTimestamps.PublicSpeakersTimestamp = -1;
            }
            else
            {
                DataTimestamps.PublicSpeakersTimestamp = 0;
            }
            FlagState15 = true;
            StartResetSaveTimer();
        }

        /// <summary>
        /// Checks visiting speakers first, then local persons with the same ID, then the name
        /// stored on the assignment. An ID found in both lists resolves to the visiting speaker.
        /// </summary>
        public string GetPublicSpeakerName(int id, NameFormats nameFormat = NameFormats.FirstLastName, Assignment assignment = null)
        {
            var ps = PublicSpeakersList.FirstOrDefault(x => x.ID == id);
            if (ps != null)
            {
                return HelperMethods.GetPersonName(ps, nameFormat);
            }
            var person = PersonsListHere.FirstOrDefault(x => x.ID == id);
            if (person != null)
            {
                return HelperMethods.GetPersonName(person, nameFormat);
            }
            else if (assignment != null && !string.IsNullOrWhiteSpace(assignment.VisitingSpeakerName))
            {
                return assignment.VisitingSpeakerName;
            }
            return "";
        }

        /// <summary>
        /// Unlike GetPublicSpeakerName, this does not search local persons.
        /// </summary>
        public string GetPublicSpeakerFirstName(int id, Assignment assignment = null)
        {
            var ps = PublicSpeakersList.FirstOrDefault(x => x.ID == id);
            if (ps != null)
            {
                return ps.FirstName;
            }
            else if (assignment != null && !string.IsNullOrWhiteSpace(assignment.VisitingSpeakerName))
            {
                // The stored name is split on single spaces and the first piece is used. For
                // example, "given middle family" gives "given".
                return assignment.VisitingSpeakerName.Split(' ').FirstOrDefault() ?? "";
            }
            return "";
        }

        public string GetPublicSpeakerLastName(int id, Assignment assignment = null)
        {
            var ps = PublicSpeakersList.FirstOrDefault(x => x.ID == id);
            if (ps != null)
            {
                return ps.LastName;
            }
            else if (assignment != null && !string.IsNullOrWhiteSpace(assignment.VisitingSpeakerName))
            {
                // Takes the last space-separated piece, so "given middle family" gives "family".
                return assignment.VisitingSpeakerName.Split(' ').LastOrDefault() ?? "";
            }
            return "";
        }

        /// <summary>
        /// Builds the full name, then optional mobile and home phone lines with their
        /// abbreviations, then the email address. Each line but the email ends in a newline.
        /// </summary>
        public string GetPublicSpeakerContactDetails(int id)
        {
            var result = "";
            var ps = PublicSpeakersList.FirstOrDefault(x => x.ID == id);
            if (ps != null)
            {
                result = ps.FullName + Environment.NewLine;
                if (!string.IsNullOrWhiteSpace(ps.PhoneMobile))
                {
                    result += ProgramUI.MobilePhoneAbbreviation + " " + ps.PhoneMobile + Environment.NewLine;
                }
                if (!string.IsNullOrWhiteSpace(ps.PhoneHome))
                {
                    result += ProgramUI.HomePhoneAbbreviation + " " + ps.PhoneHome + Environment.NewLine;
                }
                if (!string.IsNullOrWhiteSpace(ps.Email))
                {
                    result += ps.Email;
                }
            }
            // Removes the trailing newline left when later fields are empty. With only a mobile
            // number, the result is two lines with nothing after the phone number.
            return result.TrimEnd('\r', '\n');
        }

        /// <summary>
        /// Searches visiting speakers first, then local persons. It returns the found person's
        /// Email as stored, and "" only when the ID is in neither list.
        /// </summary>
        public string GetPublicSpeakerEmail(int id)
        {
            var person = PublicSpeakersList.FirstOrDefault(x => x.ID == id);
            if (person != null)
            {
                return person.Email;
            }
            var person2 = PersonsListHere.FirstOrDefault(x => x.ID == id);
            if (person2 != null)
            {
                return person2.Email;
            }
            return "";
        }
        #endregion
    }
