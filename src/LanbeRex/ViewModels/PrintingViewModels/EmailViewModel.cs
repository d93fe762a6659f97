/*
 * Builds the plain-text bodies of emails sent to one person. It covers a week of their assignments
 * and duties of chosen kinds, their territories that are due or overdue, and the contact for the
 * congregation of a week's visiting public speaker. Each method reads lists from the shared
 * _brilevioDataObject and filters them by person and by a seven-day window. It sorts the matches
 * by date and appends lines built from the congregation's localized labels and date formats.
 * Problems come back as text in the result, not as exceptions, so the caller can drop the string
 * straight into a message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MicroMvvm;
using LanbeRex.Helpers;
using LanbeRex.Helpers.Database;
using LanbeRex.Models;
using LanbeRex.UI_Objects;
using LanbeRex.UI_Objects.Enums;
using LanbeRex.UserControls.CustomComboBoxes;
using LanbeRex.Views.Printing;
using BRILEVIO_Library_Base;

namespace LanbeRex.ViewModels.PrintingViewModels
{
    internal partial class EmailViewModel : ObservableObject
    {
        /// <summary>
        /// Sections are appended in a fixed order: midweek (CLM), weekend, field service, local
        /// public talks, away public talks, then duties. A single type fills only its own section,
        /// and All fills every one in that order. Entries are separated by blank lines, and the
        /// trailing separators are trimmed before returning.
        /// </summary>
        private string GetAssignmentsDutiesText(string personIDString, EmailAssignmentDutiesTypes emailAssignmentType, DateTime startDate)
        {
            string answer = "";

            // A personIDString that converts to 0 stops the method at once with an error text,
            // before any list is searched.
            int personID = HelperMethods.SpeakerIDToPersonID(personIDString);

            if (personID == 0) { return "ERROR - PERSON ID IS 0";  }

            // Both bounds are compared on .Date, so the window is seven calendar days inclusive. A
            // start on day N covers N to N+6 whatever the time of day. DateTime.MinValue plus six
            // days does not overflow, so computing this before the MinValue check is harmless.
            DateTime endDate = startDate.Date.AddDays(6);

            // A MinValue start is returned as error text rather than yielding an empty week.
            if (startDate == DateTime.MinValue) { return "ERROR - Start Date is null";  }

            if (emailAssignmentType == EmailAssignmentDutiesTypes.MinistryAndLiving ||
                emailAssignmentType == EmailAssignmentDutiesTypes.CLMSchool ||
                emailAssignmentType == EmailAssignmentDutiesTypes.CLMNonSchool ||
                emailAssignmentType == EmailAssignmentDutiesTypes.All)
            {
                // This base query serves MinistryAndLiving and All. The two branches below replace
                // it with the same filter narrowed to school or non-school parts. The query is
                // lazy and runs only in the foreach.
                var CLMAssignments = _brilevioDataObject.CLMAssignmentsList.Where(x => x.PersonID == personID && x.Date.Date >= startDate.Date && x.Date.Date <= endDate.Date);

                if (emailAssignmentType == EmailAssignmentDutiesTypes.CLMSchool)
                {
                    CLMAssignments = _brilevioDataObject.CLMAssignmentsList.Where(x => x.PersonID == personID && x.Date.Date >= startDate.Date && x.Date.Date <= endDate.Date && HelperMethods.IsSchool(x.PartType));
                }
                else if (emailAssignmentType == EmailAssignmentDutiesTypes.CLMNonSchool)
                {
                    CLMAssignments = _brilevioDataObject.CLMAssignmentsList.Where(x => x.PersonID == personID && x.Date.Date >= startDate.Date && x.Date.Date <= endDate.Date && !HelperMethods.IsSchool(x.PartType));
                }

                foreach (CLMAssignment cLMAssignment in CLMAssignments.OrderBy(x => x.Date))
                {
                    // The group lookup can return null, and a group with ID 0 is treated the same
                    // as none. Either way the entry belongs to the main congregation and no group
                    // name line is written.
                    OtherGroup OtherGroup = _brilevioDataObject.OtherGroupsList.FirstOrDefault(x => x.ID == cLMAssignment.LanguageGroupID);

                    // The meeting date and time come from the assignment's stored date together
                    // with the group's midweek schedule, or the congregation's schedule when there
                    // is no group.
                    DateTime meetingDate = HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(cLMAssignment.Date, _brilevioDataObject, OtherGroup);

                    string groupName = "";
                    if (OtherGroup is not null && OtherGroup.ID > 0)
                    {
                        groupName = OtherGroup.Name;
                    }

                    answer += $"{meetingDate.ToString(_brilevioDataObject.Settings.DateFormat)}{Environment.NewLine}";

                    if (!string.IsNullOrWhiteSpace(groupName)) { answer += $"{groupName}{Environment.NewLine}"; }

                    string cLMPartTitle = _brilevioDataObject.GetCLMPartTitle(cLMAssignment.Date, cLMAssignment.PartType, cLMAssignment.LanguageGroupID);
                    string cLMPartDescription = _brilevioDataObject.GetCLMPartDescription(cLMAssignment.Date, cLMAssignment.PartType, cLMAssignment.LanguageGroupID);

                    if (!string.IsNullOrWhiteSpace(cLMPartTitle)) { answer += $"{cLMPartTitle}{Environment.NewLine}"; }
                    if (!string.IsNullOrWhiteSpace(cLMPartDescription)) { answer += $"{cLMPartDescription}{Environment.NewLine}"; }

                    // The school line appears when the congregation usually runs more than one
                    // school, or when this part is in school 2 or higher. School is 1-based, so
                    // School 2 reads SchoolHallTypes[1]. An index outside the list gives the
                    // default value, which prints as empty.
                    if (_brilevioDataObject.CongregationSchedule.UsualSchools > 1 || cLMAssignment.School > 1)
                    {
                        answer += $"{_brilevioDataObject.CongregationLanguageUI.School}{": "}{_brilevioDataObject.CongregationLanguageUI.SchoolHallTypes.ElementAtOrDefault(cLMAssignment.School - 1)}{Environment.NewLine}";
                    }

                    // An assistant is shown the person on the partner part under the Contact
                    // label. A main part that needs an assistant is shown its assistant under
                    // AssistantCLM. Neither line adds its own newline, because the NewLine
                    // appended after this block ends it.
                    if (ShowContactDetails)
                    {
                        if (HelperMethods.IsSchoolAssistant(cLMAssignment.PartType))
                        {
                            answer += $"{_brilevioDataObject.CongregationLanguageUI.Contact}{": "}{_brilevioDataObject.GetCLMAssignmentPersonName(cLMAssignment.Date, HelperMethods.GetPartnerCLMPartType(cLMAssignment.PartType), cLMAssignment.School, cLMAssignment.LanguageGroupID, NameFormats.DisplayName, true)}";
                        }
                        else if (HelperMethods.NeedsSchoolAssistant(HelperMethods.GetApplyPartType(cLMAssignment.PartType, cLMAssignment.Date, _brilevioDataObject.CLMSchedulesList.ToList())))
                        {
                            answer += $"{_brilevioDataObject.CongregationLanguageUI.AssistantCLM}{": "}{_brilevioDataObject.GetCLMAssignmentPersonName(cLMAssignment.Date, HelperMethods.GetPartnerCLMPartType(cLMAssignment.PartType), cLMAssignment.School, cLMAssignment.LanguageGroupID, NameFormats.DisplayName, true)}";
                        }
                    }
                    answer += Environment.NewLine;

                    if (ShowContactDetails)
                    {
                        // The chairman is matched by calendar day and language group, so a group
                        // meeting lists its own chairman. Nothing is written when no chairman is
                        // assigned.
                        CLMAssignment chairmanAssignment = _brilevioDataObject.CLMAssignmentsList.FirstOrDefault(x => x.Date.Date == cLMAssignment.Date.Date && x.LanguageGroupID == cLMAssignment.LanguageGroupID && x.PartType == CLMPartTypes.Chairman);

                        if (chairmanAssignment is not null)
                        {
                            answer += $"{_brilevioDataObject.CongregationLanguageUI.Chairman}{": "}{_brilevioDataObject.GetPersonName(chairmanAssignment.PersonID, NameFormats.DisplayName, "", true)}{Environment.NewLine}";
                        }
                    }
                }
            }

            if (emailAssignmentType == EmailAssignmentDutiesTypes.Weekend ||
                emailAssignmentType == EmailAssignmentDutiesTypes.All)
            {
                // The weekend loop takes every assignment of this person in the window, whatever
                // its type. The branches below decide how each type is rendered.
                foreach (Assignment assignment in _brilevioDataObject.AssignmentsList.Where(x => x.UserID == personID && x.Date.Date >= startDate.Date && x.Date.Date <= endDate.Date).OrderBy(x => x.Date))
                {
                    // The group is looked up only for a positive LanguageGroupID. groupName then
                    // falls back to empty when the group is missing.
                    OtherGroup OtherGroup = null;
                    if (assignment.LanguageGroupID > 0) { OtherGroup = _brilevioDataObject.OtherGroupsList.FirstOrDefault(x => x.ID == assignment.LanguageGroupID); }
                    string groupName = OtherGroup?.Name ?? "";
                    DateTime meetingDate = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(assignment.Date, _brilevioDataObject, OtherGroup);

                    // Local public talks skip the group name line here.
                    if (assignment.Type != AssignmentTypes.LocalPublicTalk && !string.IsNullOrWhiteSpace(groupName)) { answer += $"{groupName}{Environment.NewLine}"; }

                    // Public talks take their whole text from GetPublicTalkDetails, followed by a
                    // blank line. No separate meeting date line is written for them.
                    if (assignment.Type == AssignmentTypes.LocalPublicTalk || assignment.Type == AssignmentTypes.AwayPublicTalk)
                    {
                        answer += $"{GetPublicTalkDetails(assignment)}{Environment.NewLine}{Environment.NewLine}";
                    }
                    else if (assignment.Type == AssignmentTypes.Chairman)
                    {
                        answer += $"{meetingDate.ToString(_brilevioDataObject.Settings.DateFormat)}{Environment.NewLine}";
                        answer += $"{_brilevioDataObject.GetAssignmentNameLanguage(assignment.Type, OtherGroup)}{Environment.NewLine}";

                        // The chairman entry also describes the local public talk held on the same
                        // calendar day. The first matching talk is taken without comparing
                        // language groups.
                        var LocalPublicTalk = _brilevioDataObject.AssignmentsList.FirstOrDefault(x => x.Date.Date == assignment.Date.Date && x.Type == AssignmentTypes.LocalPublicTalk);

                        if (LocalPublicTalk is not null)
                        {
                            // A speaker from this congregation is named from the person list, with
                            // the congregation's own name. A visiting speaker is named through the
                            // public speaker records by SpeakerID and PublicSpeakerCongregationID.
                            if (LocalPublicTalk.PublicSpeakerCongregationID == _brilevioDataObject.Congregation.ID)
                            {
                                answer += $"{_brilevioDataObject.CongregationLanguageUI.PublicSpeaker}{": "}{_brilevioDataObject.GetPersonName(LocalPublicTalk.UserID, NameFormats.DisplayName, "", false)}{Environment.NewLine}";
                                answer += $"{_brilevioDataObject.CongregationLanguageUI.Congregation}{": "}{_brilevioDataObject.Congregation.Name}{Environment.NewLine}";
                            }
                            else
                            {
                                answer += $"{_brilevioDataObject.CongregationLanguageUI.PublicSpeaker}{": "}{_brilevioDataObject.GetPublicSpeakerName(LocalPublicTalk.SpeakerID, NameFormats.DisplayName, LocalPublicTalk)}{Environment.NewLine}";
                                answer += $"{_brilevioDataObject.CongregationLanguageUI.Congregation}{": "}{_brilevioDataObject.GetPublicSpeakerCongregationName(LocalPublicTalk.PublicSpeakerCongregationID, LocalPublicTalk)}{Environment.NewLine}";
                            }

                            answer += $"{_brilevioDataObject.GetPublicTalkOutlineText(LocalPublicTalk.Date, LocalPublicTalk, true, true)}{Environment.NewLine}";
                            // A null Song is treated as 0, and either value leaves the song line
                            // out.
                            if ((LocalPublicTalk.Song ?? 0) != 0) { answer += $"{_brilevioDataObject.CongregationLanguageUI.Song}{": "}{LocalPublicTalk.Song}{Environment.NewLine}"; }
                        }
                        answer += Environment.NewLine;
                    }
                    else if (assignment.AssignTo == AssignToTypes.Person && assignment.UserID == personID)
                    {
                        // The meeting time follows the group's weekend schedule when a group is
                        // found, else the main congregation's weekend schedule.
                        meetingDate = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(assignment.Date, _brilevioDataObject, OtherGroup);

                        // Any other assignment given to this person prints just the meeting date
                        // and the localized assignment name.
                        answer += $"{meetingDate.ToString(_brilevioDataObject.Settings.DateFormat)}{Environment.NewLine}";
                        answer += $"{_brilevioDataObject.GetAssignmentNameLanguage(assignment.Type, OtherGroup)}{Environment.NewLine}";
                    }
                }
            }

            if (emailAssignmentType == EmailAssignmentDutiesTypes.FieldService ||
                emailAssignmentType == EmailAssignmentDutiesTypes.All)
            {
                // Each field service entry shows its date and name. It then shows the time and
                // location of the field service meeting held by the same person on the same
                // calendar day, when one exists.
                foreach (Assignment fieldServiceAssignment in _brilevioDataObject.AssignmentsList.Where(x => x.UserID == personID && x.Type == AssignmentTypes.FieldService && x.Date.Date >= startDate.Date && x.Date.Date <= endDate.Date).OrderBy(x => x.Date))
                {
                    answer += $"{fieldServiceAssignment.Date.ToString(_brilevioDataObject.Settings.DateFormat)}{Environment.NewLine}";
                    answer += $"{_brilevioDataObject.GetAssignmentNameLanguage(fieldServiceAssignment.Type, null)}{Environment.NewLine}";

                    FieldServiceMeeting fieldServiceMeeting = _brilevioDataObject.FieldServiceMeetingsList.FirstOrDefault(x => x.PersonID == fieldServiceAssignment.UserID && x.DateAndTime.Date == fieldServiceAssignment.Date.Date);

                    if (fieldServiceMeeting is not null)
                    {
                        answer += $"{fieldServiceMeeting.DateAndTime.ToString(_brilevioDataObject.Settings.TimeFormat)}{Environment.NewLine}";

                        FieldServiceLocation fieldServiceLocation = _brilevioDataObject.FieldServiceLocationsList.FirstOrDefault(x => x.ID == fieldServiceMeeting.FieldServiceLocationID);
                        // A meeting whose location ID matches no location still prints its time,
                        // but no location line.
                        if (fieldServiceLocation is not null) { answer += $"{fieldServiceLocation.Name}{Environment.NewLine}"; }
                    }
                    answer += Environment.NewLine;
                }
            }

            if (emailAssignmentType == EmailAssignmentDutiesTypes.LocalPublicTalk ||
                emailAssignmentType == EmailAssignmentDutiesTypes.All)
            {
                foreach (Assignment publicTalkassignment in _brilevioDataObject.AssignmentsList.Where(x => x.UserID == personID && x.Type == AssignmentTypes.LocalPublicTalk && x.Date.Date >= startDate.Date && x.Date.Date <= endDate.Date).OrderBy(x => x.Date))
                {
                    answer += $"{GetPublicTalkDetails(publicTalkassignment)}{Environment.NewLine}{Environment.NewLine}";
                }
                // The error text replaces the answer only when LocalPublicTalk was asked for
                // alone. At that point answer holds nothing but this section, so blank means no
                // talks were found. Under All, an empty section is simply left empty.
                if (emailAssignmentType == EmailAssignmentDutiesTypes.LocalPublicTalk && string.IsNullOrWhiteSpace(answer))
                {
                    answer = $"Error - No Local Public Talks found for {_brilevioDataObject.GetPublicSpeakerName(personIDString, NameFormats.FirstLastName)} between {startDate.ToString(_brilevioDataObject.Settings.ShortDateFormat)} and {endDate.ToString(_brilevioDataObject.Settings.ShortDateFormat)}";
                }
            }

            if (emailAssignmentType == EmailAssignmentDutiesTypes.AwayPublicTalk ||
                emailAssignmentType == EmailAssignmentDutiesTypes.All)
            {
                foreach (Assignment publicTalkassignment in _brilevioDataObject.AssignmentsList.Where(x => x.UserID == personID && x.Type == AssignmentTypes.AwayPublicTalk && x.Date.Date >= startDate.Date && x.Date.Date <= endDate.Date).OrderBy(x => x.Date))
                {
                    answer += $"{GetPublicTalkDetails(publicTalkassignment)}{Environment.NewLine}{Environment.NewLine}";

                    // Away talks add a block about the host congregation after the talk details,
                    // but only when that text is not blank.
                    string awayCongregationDetailsString = GetAwayPublicTalkCongregationDetails(publicTalkassignment);
                    if (!string.IsNullOrWhiteSpace(awayCongregationDetailsString))
                    {
                        answer += $"{awayCongregationDetailsString}{Environment.NewLine}{Environment.NewLine}";
                    }
                }

                if (emailAssignmentType == EmailAssignmentDutiesTypes.AwayPublicTalk && string.IsNullOrWhiteSpace(answer))
                {
                    answer = $"Error - No Away Public Talks found for {_brilevioDataObject.GetPublicSpeakerName(personIDString, NameFormats.FirstLastName)} between {startDate.ToString(_brilevioDataObject.Settings.ShortDateFormat)} and {endDate.ToString(_brilevioDataObject.Settings.ShortDateFormat)}";
                }

            }

            if (emailAssignmentType == EmailAssignmentDutiesTypes.Duties ||
                emailAssignmentType == EmailAssignmentDutiesTypes.All)
            {
                foreach (Duty duty in _brilevioDataObject.DutiesList.Where(x => x.PersonID == personID && x.Date.Date >= startDate.Date && x.Date.Date <= endDate.Date).OrderBy(x => x.Date))
                {
                    DateTime meetingDate;

                    // A duty dated on a Monday takes the midweek meeting time. A duty on any other
                    // day takes the weekend meeting time, in both cases with no group.
                    if (duty.Date.DayOfWeek == DayOfWeek.Monday)
                    {
                        meetingDate = HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(duty.Date, _brilevioDataObject, null);
                    }
                    else
                    {
                        meetingDate = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(duty.Date, _brilevioDataObject, null);
                    }

                    // When DutiesAssignBy is 0, a Monday duty covers the whole week. Its line
                    // becomes a range from the duty date to six days later, in place of a single
                    // meeting date.
                    if (duty.Date.DayOfWeek == DayOfWeek.Monday && _brilevioDataObject.CongregationSchedule.DutiesAssignBy == 0)
                    {
                        answer += $"{duty.Date.ToString(_brilevioDataObject.Settings.DateFormat)}{"-"}{duty.Date.AddDays(6).ToString(_brilevioDataObject.Settings.DateFormat)}{Environment.NewLine}";
                    }
                    else
                    {
                        answer += $"{meetingDate.ToString(_brilevioDataObject.Settings.DateFormat)}{Environment.NewLine}";
                    }

                    answer += $"{_brilevioDataObject.GetDutyName(duty.Type)}{Environment.NewLine}{Environment.NewLine}";
                }
            }

            // All trailing CR and LF characters are removed, so the separators after the last
            // entry leave no blank lines. An empty answer stays empty.
            return answer.TrimEnd(new char[] { '\r', '\n' });
        }

        /// <summary>
        /// Lists the person's open territory assignments that are close to due or overdue. When the
        /// person oversees a field service group, it then adds the open assignments of that group.
        /// </summary>
        private string GetTerritoriesOverdueText(string personIDString)
        {
            int personID = HelperMethods.SpeakerIDToPersonID(personIDString);

            string answer = "";

            // The cutoff is now minus (TerritoriesOverduePeriod - 1) months, and the due date
            // shown is DateAssigned plus the full period. With a period of 4, a territory appears
            // once it has been out more than 3 months. That is about a month before its due date
            // at 4 months, and it keeps appearing while it stays open. Only entries with a
            // DateAssigned and no DateCompleted are counted.
            foreach (TerritoryAssignment territoryAssignment in _brilevioDataObject.TerritoryAssignmentsList.Where(x => x.PublisherID == personID && x.DateAssigned != null && x.DateCompleted == null && x.DateAssigned < (DateTime.Now.AddMonths(-_brilevioDataObject.CongregationTerritory.TerritoriesOverduePeriod + 1))).OrderBy(x => x.DateAssigned))
            {
                answer += $"{_brilevioDataObject.CongregationLanguageUI.Territory}{": "}{_brilevioDataObject.GetTerritoryCodeAndName(territoryAssignment.TerritoryID, null)}{", "}{_brilevioDataObject.CongregationLanguageUI.DueDate}{": "}{territoryAssignment.DateAssigned.Value.AddMonths(_brilevioDataObject.CongregationTerritory.TerritoriesOverduePeriod).ToString(_brilevioDataObject.Settings.DateFormat)}{Environment.NewLine}";
            }

            // When no person is found, or the person's GroupResponsibility is not Overseer, the
            // group section is skipped. The result then lists only their own assignments.
            Person person = _brilevioDataObject.PersonsListHere.FirstOrDefault(x => x.PersonID == personID);

            if (person is not null && person.GroupResponsibility == GroupResponsibilities.Overseer)
            {
                // Group assignments are matched on FieldServiceGroupID rather than on the
                // publisher, and each line uses the same cutoff and due date rule as above.
                foreach (TerritoryAssignment territoryAssignment in _brilevioDataObject.TerritoryAssignmentsList.Where(x => x.FieldServiceGroupID == person.FieldServiceGroupID && x.DateAssigned != null && x.DateCompleted == null && x.DateAssigned < (DateTime.Now.AddMonths(-_brilevioDataObject.CongregationTerritory.TerritoriesOverduePeriod + 1))).OrderBy(x => x.DateAssigned))
                {
                    answer += $"{_brilevioDataObject.CongregationLanguageUI.Territory}{": "}{_brilevioDataObject.GetTerritoryCodeAndName(territoryAssignment.TerritoryID, null)}{", "}{_brilevioDataObject.CongregationLanguageUI.DueDate}{": "}{territoryAssignment.DateAssigned.Value.AddMonths(_brilevioDataObject.CongregationTerritory.TerritoriesOverduePeriod).ToString(_brilevioDataObject.Settings.DateFormat)}{Environment.NewLine}";
                }

            }

            // The trailing newline of the last line is trimmed, so an empty list gives an empty
            // string.
            return answer.TrimEnd(new char[] { '\r', '\n' });
        }

        /// <summary>
        /// Returns the COBE contact for the congregation of the local public talk speaker in the
        /// seven-day window from startDate. Only the first local public talk found is used. No
        /// talk, or an unknown speaker congregation, gives an empty list.
        /// </summary>
        private List<Person> GetPublicSpeakerCOBE(DateTime startDate)
        {
            DateTime endDate = startDate.Date.AddDays(6);
            Assignment publicTalkAssignment = _brilevioDataObject.AssignmentsList.FirstOrDefault(x => x.Date.Date >= startDate.Date && x.Date.Date <= endDate.Date && x.Type  == AssignmentTypes.LocalPublicTalk);
            if (publicTalkAssignment is not null)
            {
                if (publicTalkAssignment.PublicSpeakerCongregationID == _brilevioDataObject.Congregation.ID)
                {
                    // For a home speaker, the contact is the person whose ID equals
                    // Congregation.COBEPersonID. FirstOrDefault yields null when no person
                    // matches, so the list then holds a single null entry.
                    return new List<Person> { _brilevioDataObject.PersonsListHere.FirstOrDefault(x => x.PersonID == _brilevioDataObject.Congregation.COBEPersonID) };
                }

                PublicSpeakerCongregation PublicSpeakerCongregation = _brilevioDataObject.PublicSpeakerCongregationsList.FirstOrDefault(x => x.ID == publicTalkAssignment.PublicSpeakerCongregationID);

                if (PublicSpeakerCongregation is not null)
                {
                    // For a visiting speaker, a new Person is built from the COBE name and email
                    // stored on the speaker's congregation record. Its other fields keep their
                    // defaults.
                    return new List<Person>() { new Person() {FirstName = PublicSpeakerCongregation.COBEFirstName, LastName = PublicSpeakerCongregation.COBELastName, Email = PublicSpeakerCongregation.COBEEmail } };
                }

            }

            return new List<Person>();
        }
    }
}
