/*
 * Helpers that decide whether a person can take a public talk or a meeting part, and that build
 * the localized text shown for a person. GetPublicTalkOutlineAvailability turns the Saturday date
 * into the speaker congregation's meeting time. It then runs these checks in order: congregation
 * events, existing local or away talks, away periods and, only if nothing was found, recent talks
 * and weekly away limits. A later match overwrites the result and tip of an earlier one.
 * GetCLMSchedulePersonDisplayWarnings instead stops at the first warning it finds. All methods
 * read their data from the CongregationDataViewModel passed in.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;

namespace NWS_Desktop.Helpers
{
    public static partial class HelperMethods
    {
        #region PublicTalk

        #region GetPublicTalkOutlineAvailabilityInformation

        /// <summary>
        /// Passes every argument unchanged to GetPublicTalkOutlineAvailability and returns its
        /// tuple as is.
        /// </summary>
        internal static (PublicTalkOutlineAvailabilityTypes availability, string text, Assignment existingAssignment, PublicSpeakerRequestStatuses requestStatus) GetPublicSpeakerAvailability(CongregationDataViewModel _nwsDataObject, DateTime date, Person person, bool showRecentTalk) => GetPublicTalkOutlineAvailability(_nwsDataObject, date, person, showRecentTalk);

        /// <summary>
        /// Gets full availability text for a speaker for a given date.
        /// Takes into account congregation event, away and existing talk of speaker
        /// </summary>
        /// <param name="_nwsDataObject"></param>
        /// <param name="date"></param>
        /// <param name="person"></param>
        /// <param name="showRecentTalk"></param>
        /// <returns></returns>
        internal static (PublicTalkOutlineAvailabilityTypes availability, string text, Assignment existingAssignment, PublicSpeakerRequestStatuses requestStatus) GetPublicTalkOutlineAvailability(
            CongregationDataViewModel _nwsDataObject, DateTime date, Person person, bool showRecentTalk)
        {
            // The result starts as Available with the upper-cased Available label. Each later
            // check that matches replaces both the availability type and the tip.
            // existingAssignment and requestStatus are set only by the existing-talk checks for
            // speakers of this congregation.
            PublicTalkOutlineAvailabilityTypes availability = PublicTalkOutlineAvailabilityTypes.Available;
            string tip = _nwsDataObject.ProgramUI.Available.ToUpper();
            Assignment existingAssignment = null;
            PublicSpeakerRequestStatuses requestStatus = PublicSpeakerRequestStatuses.NotRequested;

            // Congregation of a speaker from another congregation
            PublicSpeakerCongregation speakerCongregation = null;
            // Only speakers from another congregation get a speakerCongregation. For local
            // speakers it stays null, so the meeting time and event lookups use this congregation.
            if (person.CongregationID != _nwsDataObject.Congregation.ID)
            {
                speakerCongregation = _nwsDataObject.PublicSpeakerCongregationsList.FirstOrDefault(x => x.ID == person.CongregationID);
            }

            // This is the fallback when the speaker's congregation is not in
            // PublicSpeakerCongregationsList: it is looked up in PublicSpeakerCongregations. A
            // non-null sharedCongregation also decides, further down, which speaker list is
            // counted for the weekly away limit.
            PublicSpeakerCongregation sharedCongregation = speakerCongregation == null && person.CongregationID != _nwsDataObject.Congregation.ID
                ? _nwsDataObject.PublicSpeakerCongregations.FirstOrDefault(x => x.ID == person.CongregationID)
                : null;
            if (sharedCongregation != null)
            {
                // Copies only the meeting day and time fields, the events and the away limit into
                // a new object, so later code can treat both sources the same way. Events is
                // assigned by reference, not copied element by element.
                speakerCongregation = new PublicSpeakerCongregation()
                {
                    ID = sharedCongregation.ID,
                    WeekendMeetingDay = sharedCongregation.WeekendMeetingDay,
                    WeekendMeetingTime = sharedCongregation.WeekendMeetingTime,
                    WeekendMeetingDayNextYear = sharedCongregation.WeekendMeetingDayNextYear,
                    WeekendMeetingTimeNextYear = sharedCongregation.WeekendMeetingTimeNextYear,
                    Events = sharedCongregation.Events,
                    MaximumAwaySpeakersPerWeek = sharedCongregation.MaximumAwaySpeakersPerWeek
                };
            }

            // Requests, away periods and future talks are compared with this meeting date and
            // time; assignments are stored on the Saturday passed in and matched by its date.
            DateTime congregationMeetingTime = SaturdayDateToCongregationWeekendMeetingDateTime(date, _nwsDataObject, null, speakerCongregation, 0, true);

            // Checks if speaker is congregation event (ie: assembly, convention, memorial)
            CongregationEvent currentEvent = FindWeekendCongregationEvent(_nwsDataObject, date, -2, speakerCongregation);
            // Only NoMeeting, Assembly, Convention and Memorial events block the speaker. Any
            // other event type leaves the result Available and lets the normal checks run.
            bool isCongregationEvent = currentEvent != null && (currentEvent.Type == EventTypes.NoMeeting || currentEvent.Type == EventTypes.Assembly || currentEvent.Type == EventTypes.Convention || currentEvent.Type == EventTypes.Memorial);
            if (isCongregationEvent)
            {
                availability = PublicTalkOutlineAvailabilityTypes.CongregationEvent;
                // The event label is picked from ProgramUI.EventTypes at the index given by
                // EventTypeToIndex. If that index is out of range, ElementAtOrDefault returns null
                // and the tip ends after the line break.
                tip = _nwsDataObject.ProgramUI.Unavailable.ToUpper() + "\r\n" + _nwsDataObject.ProgramUI.EventTypes.ElementAtOrDefault(EventTypeToIndex(currentEvent.Type));
            }

            // The checks below run when there is no blocking event, or whenever showRecentTalk is
            // true. In the second case an existing talk or away period can replace the
            // CongregationEvent result. The recent-talk and limit block still runs only while the
            // result is Available, so it is skipped after an event.
            if (!isCongregationEvent | showRecentTalk)
            {
                // For speakers of this congregation, talks and away periods come from the
                // congregation-wide lists. For visiting speakers, they come from collections held
                // on the Person itself.
                if (person.CongregationID == _nwsDataObject.Congregation.ID)
                {
                    // The assignment is matched by the calendar date of the Saturday passed in,
                    // not by meeting time. The speaker's congregation must also match, so a talk
                    // recorded under another congregation ID is not found here.
                    var assignmentLocal = _nwsDataObject.AssignmentsList.FirstOrDefault(x => x.Date.Date == date.Date
                                                                                && x.Type == AssignmentTypes.LocalPublicTalk && x.UserID == person.ID && x.PublicSpeakerCongregationID == person.CongregationID);

                    if (assignmentLocal != null)
                    {
                        availability = PublicTalkOutlineAvailabilityTypes.ExistingLocalTalkThisWeekend;

                        tip = _nwsDataObject.ProgramUI.Unavailable.ToUpper() + "\r\n" + _nwsDataObject.ProgramUI.PublicTalkThisWeekend + ":\r\n" + _nwsDataObject.GetCongregationNameForAssignment(string.Empty, assignmentLocal) + "\r\n";
                        existingAssignment = assignmentLocal;
                        // The request is matched by the exact meeting DateTime and by an approval
                        // for this speaker. Only the status of the first such request is reported.
                        var request = _nwsDataObject.PublicSpeakerRequestsList.FirstOrDefault(x => x.Date == congregationMeetingTime && x.PublicSpeakerRequestApprovals.Any(a => a.SpeakerID == person.ID));
                        if (request != null)
                        {
                            requestStatus = request.RequestStatus;
                        }
                    }

                    // An away talk is always given by a speaker of this congregation.
                    var assignmentAway = _nwsDataObject.AssignmentsList.FirstOrDefault(x => x.Date.Date == date.Date
                                                                                && x.Type == AssignmentTypes.AwayPublicTalk
                                                                                && x.UserID == person.ID);

                    // This is checked after the local talk. If both exist, the away talk replaces
                    // the local talk's availability, tip and existingAssignment.
                    if (assignmentAway != null)
                    {
                        availability = PublicTalkOutlineAvailabilityTypes.ExistingAwayTalkThisWeekend;

                        tip = _nwsDataObject.ProgramUI.Unavailable.ToUpper() + "\r\n" + _nwsDataObject.ProgramUI.PublicTalkThisWeekend + ":\r\n" + _nwsDataObject.GetCongregationNameForAssignment(string.Empty, assignmentAway) + "\r\n";
                        existingAssignment = assignmentAway;
                        // This looks up the request the same way as for the local talk, so the
                        // status comes from whichever request matches the meeting time, not from
                        // the assignment found.
                        var request = _nwsDataObject.PublicSpeakerRequestsList.FirstOrDefault(x => x.Date == congregationMeetingTime && x.PublicSpeakerRequestApprovals.Any(a => a.SpeakerID == person.ID));
                        if (request != null)
                        {
                            requestStatus = request.RequestStatus;
                        }
                    }

                    // Already scheduled awayperiod?
                    AwayPeriod awayPeriod = _nwsDataObject.AwayPeriodsList.FirstOrDefault(x => x.PersonID == person.ID
                                                                                                && x.FromDate <= congregationMeetingTime
                                                                                                && x.ToDate >= congregationMeetingTime);
                    // The away period range is inclusive at both ends around the meeting time. It
                    // overrides an existing talk's type and tip, but existingAssignment and
                    // requestStatus keep the values set above.
                    if (awayPeriod != null)
                    {
                        availability = PublicTalkOutlineAvailabilityTypes.Away;
                        tip = _nwsDataObject.ProgramUI.Away.ToUpper() + "\r\n" + awayPeriod.FromDate.ToString(_nwsDataObject.Settings.ShortDateFormat) + " - " + awayPeriod.ToDate.ToString(_nwsDataObject.Settings.ShortDateFormat);
                    }
                }
                else
                {
                    // For a visiting speaker, only the away periods attached to the Person are
                    // searched, again inclusive of FromDate and ToDate.
                    var awayPeriod = person.AwayPeriods.FirstOrDefault(x => x.FromDate <= congregationMeetingTime
                                                                            && x.ToDate >= congregationMeetingTime);
                    if (awayPeriod != null)
                    {
                        availability = PublicTalkOutlineAvailabilityTypes.Away;
                        tip = _nwsDataObject.ProgramUI.Away.ToUpper() + "\r\n" + awayPeriod.FromDate.ToString(_nwsDataObject.Settings.ShortDateFormat) + " - " + awayPeriod.ToDate.ToString(_nwsDataObject.Settings.ShortDateFormat);
                    }

                    // there is an existing away talk this weekend (from another congregation)
                    if (person.FuturePublicTalks.Any(talkDate => talkDate == congregationMeetingTime))
                    {
                        // A future talk at exactly the meeting time overrides an away period found
                        // just above. No assignment or request status is available for visiting
                        // speakers.
                        availability = PublicTalkOutlineAvailabilityTypes.ExistingAwayTalkThisWeekend;
                        tip = _nwsDataObject.ProgramUI.Unavailable.ToUpper() + "\r\n" + _nwsDataObject.ProgramUI.PublicTalkThisWeekend;
                    }
                }

                // no other appointments, check if speaker gave talk recently
                if (availability == PublicTalkOutlineAvailabilityTypes.Available)
                {
                    // The recent-talk result replaces the tip even when no recent talk is found.
                    // In that case the text is empty, so an Available speaker ends with an empty
                    // tip rather than the Available label.
                    var recentAvailability = GetRecentPublicTalkOutlineAvailability(_nwsDataObject, date, person);
                    availability = recentAvailability.availability;
                    tip = recentAvailability.text;

                    // Check maximum away speakers per week
                    if (person.CongregationID == _nwsDataObject.Congregation.ID && _nwsDataObject.Settings.MaximumAwaySpeakersPerWeek > 0)
                    {
                        // This counts every away talk on that Saturday for the whole congregation,
                        // not just this speaker's. For example, with a limit of 2 and two away
                        // talks already booked, the count is 2 and the speaker is blocked. It runs
                        // after the recent-talk check, so it can also replace a RecentTalk result.
                        var existingAwayTalks = _nwsDataObject.AssignmentsList.Count(x => x.Date.Date == date.Date
                                                                                        && x.Type == AssignmentTypes.AwayPublicTalk);

                        // The test is >=, so reaching the limit already blocks one more away
                        // speaker.
                        if (existingAwayTalks >= _nwsDataObject.Settings.MaximumAwaySpeakersPerWeek)
                        {
                            availability = PublicTalkOutlineAvailabilityTypes.TooManySpeakersAway;
                            tip = _nwsDataObject.ProgramUI.Unavailable.ToUpper() + "\r\n" + _nwsDataObject.ProgramUI.TooManySpeakersAwayThisWeek + ":\r\n" + existingAwayTalks.ToString() + "\r\n";
                        }
                    }
                    else if (speakerCongregation != null && speakerCongregation.MaximumAwaySpeakersPerWeek > 0)
                    {
                        // For a visiting speaker, this counts how many speakers from the same
                        // congregation already have a talk at this exact meeting time.
                        var personsAwayThisWeek = 0;
                        // If the congregation came from the shared list, the speakers are read
                        // from PublicSpeakers; otherwise they are read from PublicSpeakersList.
                        IEnumerable<Person> speakers = sharedCongregation == null ? _nwsDataObject.PublicSpeakersList.AsEnumerable() : _nwsDataObject.PublicSpeakers.AsEnumerable();
                        // Speakers whose AwayFrequencyType is AtMost are left out of the count.
                        foreach (var personAway in speakers.Where(x =>
                        x.AwayFrequencyType != (int)AwayFrequencyTypes.AtMost
                        && x.CongregationID == person.CongregationID))
                        {
                            if (personAway.FuturePublicTalks.Any(talkDate => talkDate == congregationMeetingTime))
                            {
                                personsAwayThisWeek += 1;
                            }
                        }

                        // As with the local limit, equality already blocks. For example, limit 1
                        // with one speaker booked gives TooManySpeakersAway.
                        if (personsAwayThisWeek >= speakerCongregation.MaximumAwaySpeakersPerWeek)
                        {
                            availability = PublicTalkOutlineAvailabilityTypes.TooManySpeakersAway;
                            tip = _nwsDataObject.ProgramUI.Unavailable.ToUpper() + "\r\n" + _nwsDataObject.ProgramUI.TooManySpeakersAwayThisWeek + ":\r\n" + personsAwayThisWeek.ToString() + "\r\n";
                        }
                    }
                }
            }

            // existingAssignment is null and requestStatus is NotRequested unless a local
            // speaker's existing talk was found.
            return (availability, tip, existingAssignment, requestStatus);
        }

        /// <summary>
        /// only takes into account recent public talks
        /// </summary>
        /// <param name="_nwsDataObject"></param>
        /// <param name="date"></param>
        /// <param name="person"></param>
        /// <returns></returns>
        public static (PublicTalkOutlineAvailabilityTypes availability, string text) GetRecentPublicTalkOutlineAvailability(CongregationDataViewModel _nwsDataObject, DateTime date, Person person)
        {
            // The result stays Available with empty text unless a talk falls inside the speaker's
            // frequency window around the date. The window reaches forward as well as back, so
            // later booked talks also count as recent.
            PublicTalkOutlineAvailabilityTypes availability = PublicTalkOutlineAvailabilityTypes.Available;
            string text = string.Empty;

            // A default date skips all checks and returns Available with empty text.
            if (date != default)
            {
                // calculate the away check date range
                DateTime minDate;
                DateTime maxDate;
                // Monthly speakers use whole calendar months. With AwayFrequencyPeriod 3 and a
                // date in month M, minDate is the first day of month M-2 and maxDate is the last
                // day of month M. A period of 1 covers just the date's own month.
                if (person.AwayFrequencyType == (int)AwayFrequencyTypes.EveryMonth)
                {
                    DateTime minDateC = date.AddMonths(-(person.AwayFrequencyPeriod - 1));
                    minDate = new DateTime(minDateC.Date.Year, minDateC.Date.Month, 1);
                    DateTime maxDateC = date.AddMonths(1);
                    maxDate = new DateTime(maxDateC.Date.Year, maxDateC.Date.Month, 1).AddDays(-1);
                }
                else
                {
                    // Other frequency types use weeks with one extra day on each side. Period 2
                    // gives date minus 8 days to date plus 8 days, and period 1 gives plus or
                    // minus 1 day. Both bounds are inclusive.
                    minDate = date.Date.AddDays((person.AwayFrequencyPeriod - 1) * -7 - 1);
                    maxDate = date.Date.AddDays((person.AwayFrequencyPeriod - 1) * 7 + 1);
                }

                // Check for past local talks
                if (person.CongregationID == _nwsDataObject.Congregation.ID)
                {
                    // Time to check if they gave a talk in the past?
                    Assignment talk = _nwsDataObject.AssignmentsList.FirstOrDefault(x => (x.Date >= minDate && x.Date <= maxDate)
                        && (x.Type == AssignmentTypes.LocalPublicTalk || x.Type == AssignmentTypes.AwayPublicTalk) && x.UserID == person.ID && x.PublicSpeakerCongregationID == person.CongregationID);
                    // Local and away talks both count, but only those recorded for this speaker
                    // under his own congregation ID. The tip shows the date of the first matching
                    // assignment in the list.
                    if (talk != null)
                    {
                        availability = PublicTalkOutlineAvailabilityTypes.RecentTalk;
                        text = _nwsDataObject.ProgramUI.Unavailable.ToUpper() + "\r\n" + _nwsDataObject.ProgramUI.RecentPublicTalk + ":\r\n" + talk.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + "\r\n";
                    }
                }
                else // Check or past visiting talks
                {
                    // FuturePublicTalks holds DateTime values, so default(DateTime) is what
                    // signals that no talk fell inside the window.
                    var talkDate = person.FuturePublicTalks.FirstOrDefault(x => x >= minDate && x <= maxDate);
                    if (talkDate != default)
                    {
                        availability = PublicTalkOutlineAvailabilityTypes.RecentTalk;
                        text = _nwsDataObject.ProgramUI.Unavailable.ToUpper() + "\r\n" + _nwsDataObject.ProgramUI.RecentPublicTalk + ":\r\n" + talkDate.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + "\r\n";
                    }
                }
            }

            return (availability, text);
        }

        #endregion

        #region GenerateInvitationRequest

        /// <summary>
        /// A null request yields the NotRequested label without reading any other field. Otherwise
        /// the label depends on the status, on whether this congregation made the request, and on
        /// ActionRequired, with br joining the parts.
        /// </summary>
        internal static string GetPublicSpeakerRequestStatusText(CongregationDataViewModel _nwsDataObject, PublicSpeakerRequest speakerRequest, bool detailed)
        {
            string br = detailed ? Environment.NewLine : "\r\n";
            if (speakerRequest == null) return _nwsDataObject.ProgramUI.NotRequested;

            return UiLabelResolver.GetSpeakerRequestDetail(_nwsDataObject.ProgramUI, speakerRequest.RequestStatus, speakerRequest.RequesterCongregationID == _nwsDataObject.Congregation.ID, speakerRequest.ActionRequired, br);
        }

        #endregion

        #endregion PublicTalk

        #region Helper Methods

        /// <summary>
        /// Maps each NameFormat value to a Person name property. Any value not listed returns an
        /// empty string. The combined format joins DisplayName and the reversed comma name with a
        /// separator read from StringResolver.
        /// </summary>
        internal static string GetPersonDisplayName(Person person, NameFormat nameFormat)
        {
            if (nameFormat == NameFormat.FirstLast)
            {
                return person.FullNameNoMiddle;
            }

            if (nameFormat == NameFormat.FirstMiddleLast)
            {
                return person.FullName;
            }

            if (nameFormat == NameFormat.LastFirst)
            {
                return person.FullNameReverse;
            }

            if (nameFormat == NameFormat.LastCommaFirst)
            {
                return person.FullNameReverseComma;
            }

            if (nameFormat == NameFormat.LastCommaFirstMiddle)
            {
                return person.FullNameReverseWithMiddleComma;
            }

            if (nameFormat == NameFormat.DisplayName)
            {
                return person.DisplayName;
            }

            if (nameFormat == NameFormat.DisplayNameAndLastCommaFirst)
            {
                return person.DisplayName + StringResolver.GetString(-280916328) + person.FullNameReverseComma;
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds a fixed block of text framed by dashed lines. Name, full name, email and gender
        /// always appear. Date of birth, phones and address appear only when present. DOB uses the
        /// invariant "d" pattern, so it is formatted the same way whatever the user's culture.
        /// </summary>
        internal static string BuildPersonInfoText(Person person)
        {
            string snapshot = LanguageResource.PersonSnapshot + Environment.NewLine;
            snapshot += "-------------" + Environment.NewLine;

            snapshot += LanguageResource.Name + ": " + person.DisplayName + Environment.NewLine;
            // The full name is always written as "Last, First Middle; Suffix", so empty middle
            // names or suffixes still leave their separators in the text.
            snapshot += LanguageResource.FullName + ": " + person.LastName + ", " + person.FirstName + " " + person.MiddleName + "; " + person.Suffix + Environment.NewLine;

            if (person.DOB.HasValue)
            {
                snapshot += LanguageResource.DateOfBirth + ": " + person.DOB?.ToString("d", CultureInfo.InvariantCulture) + Environment.NewLine;
            }

            snapshot += LanguageResource.Email + ": " + person.Email + Environment.NewLine;
            snapshot += LanguageResource.Gender + ": " + (person.Gender == Gender.Male ? LanguageResource.Male : LanguageResource.Female) + Environment.NewLine;

            if (!string.IsNullOrWhiteSpace(person.PhoneHome))
            {
                snapshot += LanguageResource.PhoneHome + ": " + person.PhoneHome + Environment.NewLine;
            }

            if (!string.IsNullOrWhiteSpace(person.PhoneMobile))
            {
                snapshot += LanguageResource.PhoneMobile + ": " + person.PhoneMobile + Environment.NewLine;
            }

            if (!string.IsNullOrWhiteSpace(person.PhoneWork))
            {
                snapshot += LanguageResource.PhoneWork + ": " + person.PhoneWork + Environment.NewLine;
            }

            if (!string.IsNullOrWhiteSpace(person.Address))
            {
                // "\r\n" is replaced first so a Windows line break becomes a single ", " and not
                // two. Bare "\n" and "\r" are handled afterwards.
                string address = person.Address.Replace("\r\n", ", ").Replace("\n", ", ").Replace("\r", ", ");
                snapshot += LanguageResource.Address + ": " + address + Environment.NewLine;
            }

            snapshot += "-------------";

            return snapshot;
        }

        /// <summary>
        /// Each field is checked only when its MissingPersonInformationFields setting is on. The
        /// labels of the missing fields are joined with ", " in a fixed order. If nothing is
        /// missing, the result is an empty string.
        /// </summary>
        internal static string GetMissingPersonInformation(CongregationDataViewModel _nwsDataObject, Person person)
        {
            string missing = string.Empty;

            if (_nwsDataObject.Settings.MissingPersonInformationFieldsFirstName && string.IsNullOrWhiteSpace(person.FirstName))
            {
                missing += _nwsDataObject.CongregationLanguageUI.FirstName + ", ";
            }

            if (_nwsDataObject.Settings.MissingPersonInformationFieldsLastName && string.IsNullOrWhiteSpace(person.LastName))
            {
                missing += _nwsDataObject.CongregationLanguageUI.LastName + ", ";
            }

            // The address is required for a person who does not use the family address. For a
            // person who does, it is required only of the family head (next check), so other
            // linked members are never flagged.
            if (_nwsDataObject.Settings.MissingPersonInformationFieldsAddress && string.IsNullOrWhiteSpace(person.Address) && !person.LinkAddressToFamily)
            {
                missing += _nwsDataObject.CongregationLanguageUI.Address + ", ";
            }

            if (_nwsDataObject.Settings.MissingPersonInformationFieldsAddress && string.IsNullOrWhiteSpace(person.Address) && person.LinkAddressToFamily && person.FamilyHead)
            {
                missing += _nwsDataObject.CongregationLanguageUI.Address + ", ";
            }

            if (_nwsDataObject.Settings.MissingPersonInformationFieldsEmail && string.IsNullOrWhiteSpace(person.Email))
            {
                missing += _nwsDataObject.CongregationLanguageUI.Email + ", ";
            }

            // Only home and mobile phones are considered, and having either one is enough. The
            // work phone is not checked.
            if (_nwsDataObject.Settings.MissingPersonInformationFieldsPhone && string.IsNullOrWhiteSpace(person.PhoneHome) && string.IsNullOrWhiteSpace(person.PhoneMobile))
            {
                missing += _nwsDataObject.CongregationLanguageUI.Phone + ", ";
            }

            if (_nwsDataObject.Settings.MissingPersonInformationFieldsDateOfBirth)
            {
                if (person.DOB is null)
                {
                    missing += _nwsDataObject.CongregationLanguageUI.DateOfBirth + ", ";
                }
            }

            // A FamilyID of zero or below means the person has no family.
            if (_nwsDataObject.Settings.MissingPersonInformationFieldsFamily && person.FamilyID <= 0)
            {
                missing += _nwsDataObject.CongregationLanguageUI.Family + ", ";
            }

            // The baptism date is required only when Privilege is neither No nor UBP.
            if (_nwsDataObject.Settings.MissingPersonInformationFieldsDateImmersed && person.Privilege != Privilege.No && person.Privilege != Privilege.UBP)
            {
                if (person.DateOfBaptism is null)
                {
                    missing += _nwsDataObject.CongregationLanguageUI.DateOfBaptism + ", ";
                }
            }

            // Trimming spaces and then commas removes the final ", ". For example, "First name,
            // Email, " becomes "First name, Email".
            return missing.TrimEnd(' ').TrimEnd(',');
        }

        /// <summary>
        /// Forwards to GetEmergencyContactWarnings with the same arguments.
        /// </summary>
        internal static string GetEmergencyContactsMissing(CongregationDataViewModel _nwsDataObject, List<EmergencyContact> emergencyContacts) => GetEmergencyContactWarnings(_nwsDataObject, emergencyContacts);

        /// <summary>
        /// The whole check is gated by the EmergencyContactsMissingContactDetails setting. It
        /// expects a non-null list, since Count is read directly. The result is a comma-joined list
        /// of problems, or empty if there are none.
        /// </summary>
        internal static string GetEmergencyContactWarnings(CongregationDataViewModel _nwsDataObject, List<EmergencyContact> emergencyContacts)
        {
            string missing = string.Empty;

            if (_nwsDataObject.Settings.EmergencyContactsMissingContactDetails)
            {
                if (emergencyContacts.Count == 0)
                {
                    missing += _nwsDataObject.CongregationLanguageUI.EmergencyContactsMissing + ", ";
                }

                // Contacts are numbered from 1 by their position in the list. The counter advances
                // for every contact, so the numbers in the warnings match the list even when
                // earlier contacts have no problem.
                int i = 1;

                foreach (var emergencyContact in emergencyContacts)
                {
                    // A contact marked as a congregation person must still match someone in
                    // PersonsListHere by MatchesPersonIDOrID. Otherwise it is reported as not
                    // linked, and its own contact fields are not checked.
                    if (emergencyContact.CongregationPerson
                        && !_nwsDataObject.PersonsListHere.Any(x => x.MatchesPersonIDOrID(emergencyContact.CongregationPersonID)))
                    {
                        missing += _nwsDataObject.CongregationLanguageUI.EmergencyContact + " " + i + " - " + _nwsDataObject.CongregationLanguageUI.NotLinked + ", ";
                    }
                    else if (!emergencyContact.CongregationPerson)
                    {
                        // An external contact needs at least one of phone, mobile or email. Only
                        // when one is present is the name checked, so each contact produces at
                        // most one warning.
                        if (string.IsNullOrWhiteSpace(emergencyContact.Phone) && string.IsNullOrWhiteSpace(emergencyContact.Mobile) && string.IsNullOrWhiteSpace(emergencyContact.Email))
                        {
                            missing += _nwsDataObject.CongregationLanguageUI.EmergencyContact + " " + i + " - " + _nwsDataObject.CongregationLanguageUI.ContactInformation + ", ";
                        }
                        else if (string.IsNullOrWhiteSpace(emergencyContact.Name))
                        {
                            missing += _nwsDataObject.CongregationLanguageUI.EmergencyContact + " " + i + " - " + _nwsDataObject.CongregationLanguageUI.Name + ", ";
                        }
                    }

                    i++;
                }
            }

            return missing.TrimEnd(' ').TrimEnd(',');
        }

        /// <summary>
        /// If no endDate is given and the person is away on startDate, the text includes that date.
        /// Otherwise the check is for any away period overlapping startDate to endDate, and only
        /// the Away label is returned.
        /// </summary>
        public static string GetAwayWarningText(CongregationDataViewModel _nwsDataObject, Person person, DateTime startDate, DateTime endDate = default)
        {
            string dayOp = string.Empty;

            if (endDate == default && _nwsDataObject.IsPersonAwayOn(person.ID, startDate))
            {
                dayOp = _nwsDataObject.ProgramUI.Away + ":" + Environment.NewLine +
                                startDate.ToString(_nwsDataObject.Settings.ShortDateFormat);
                dayOp += Environment.NewLine;
            }
            else if (_nwsDataObject.HasAwayPeriodOverlap(person.ID, startDate, endDate))
            {
                dayOp = _nwsDataObject.ProgramUI.Away;
                dayOp += Environment.NewLine;
            }

            // Trailing line breaks are removed so callers can join this text with other warnings
            // without blank lines.
            return dayOp.TrimEnd('\r', '\n');
        }

        /// <summary>
        /// The checks run in a fixed order: away, own part this week, a family member's part, a
        /// same-type part within weeksGap, then a duty. Once one sets showWarning, the later ones
        /// are skipped, so only the first warning is shown. alreadyAssigned is set by the part,
        /// family and gap checks, while dutyAlreadyAssigned is set only by the duty check.
        /// </summary>
        public static (string showWarning, bool isAway, bool alreadyAssigned, bool dutyAlreadyAssigned, bool timePeriod) GetCLMSchedulePersonDisplayWarnings(CongregationDataViewModel _nwsDataObject, Person person, PartTypes partType, DateTime meetingDate, int weeksGap, bool avoidSchedulingFamilyOnSameDay, List<CLMAssignment> assignments = null, bool includeDutyWarnings = true)
        {
            string showWarning = string.Empty;
            bool isAway = false;
            bool alreadyAssigned = false;
            bool dutyAlreadyAssigned = false;
            bool timePeriod = false;

            // Has the potential participant scheduled AWAY?
            var dayOp = GetAwayWarningText(_nwsDataObject, person, meetingDate);

            // Only the away check sets isAway. Because it runs first, an away warning hides every
            // other warning.
            if (!string.IsNullOrWhiteSpace(dayOp))
            {
                isAway = true;
                showWarning = dayOp;
            }

            // Already a part this week?
            if (string.IsNullOrWhiteSpace(showWarning))
            {
                // When assignments is given, it is searched instead of the congregation list, here
                // and in the family and gap checks.
                var existingAssignment = GetExistingPartWarningText(_nwsDataObject, person, meetingDate, assignments: assignments);
                if (!string.IsNullOrWhiteSpace(existingAssignment))
                {
                    alreadyAssigned = true;
                    showWarning = existingAssignment;
                }
            }

            // Already a family member part this week? (Optional warning, depending on settings)
            if (string.IsNullOrWhiteSpace(showWarning) & avoidSchedulingFamilyOnSameDay)
            {
                // Family members share a positive FamilyID and exclude the person. The first
                // member found with a part supplies the warning, and it sets alreadyAssigned
                // rather than a separate flag.
                foreach (var familyPerson in _nwsDataObject.PersonsListHere.Where(x => x.FamilyID == person.FamilyID && x.FamilyID > 0 && x.ID != person.ID))
                {
                    var existingAssignment = GetExistingPartWarningText(_nwsDataObject, familyPerson, meetingDate, assignments: assignments);
                    if (!string.IsNullOrWhiteSpace(existingAssignment))
                    {
                        alreadyAssigned = true;
                        showWarning = _nwsDataObject.ProgramUI.FamilyOnSameDay + ":" + Environment.NewLine + existingAssignment + Environment.NewLine;
                        break;
                    }
                }
            }

            // Already a part X weeks previously? (Optional warning, depending on settings)
            if (string.IsNullOrWhiteSpace(showWarning) && weeksGap > 1)
            {
                // With weeksGap 3, the window runs from 21 days before to 21 days after the
                // meeting. Both bounds are exclusive, so a part exactly 21 days away does not
                // count. A weeksGap of 1 or less skips this check.
                DateTime gapStart = meetingDate.AddDays(weeksGap * -7);
                DateTime gapEnd = meetingDate.AddDays(weeksGap * 7);
                var previousAssignments = assignments ?? _nwsDataObject.CLMAssignmentsList;

                // Only parts of the same type count toward the repeat check.
                var firstAssignmentInGap = previousAssignments.FirstOrDefault(x => x.PartType == partType && x.PersonID == person.ID && x.Date > gapStart && x.Date < gapEnd);
                if (firstAssignmentInGap != null)
                {
                    timePeriod = true;
                    alreadyAssigned = true;

                    // The label chosen depends only on the part type asked for, because the found
                    // assignment always has that same type.
                    if (IsApplyOrBibleReadingPart(partType))
                    {
                        showWarning = _nwsDataObject.ProgramUI.RecentSchool + ":" + Environment.NewLine + firstAssignmentInGap.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + "\r\n";
                    }
                    else
                    {
                        showWarning = _nwsDataObject.ProgramUI.RecentNonSchool + ":" + Environment.NewLine + firstAssignmentInGap.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + "\r\n";
                    }
                }
            }

            // Already a duty part this week? (depending on the param the check will be conducted)
            if (includeDutyWarnings && string.IsNullOrWhiteSpace(showWarning))
            {
                // The duty check is skipped when includeDutyWarnings is false. It sets only
                // dutyAlreadyAssigned and leaves alreadyAssigned false.
                var dutyAssignment = GetExistingDutyWarningText(_nwsDataObject, person, meetingDate);
                if (!string.IsNullOrWhiteSpace(dutyAssignment))
                {
                    dutyAlreadyAssigned = true;
                    showWarning = dutyAssignment;
                }
            }

            // showWarning is empty when no check matched, and in that case all the flags are
            // false.
            return (showWarning, isAway, alreadyAssigned, dutyAlreadyAssigned, timePeriod);
        }
        #endregion
    }
}
