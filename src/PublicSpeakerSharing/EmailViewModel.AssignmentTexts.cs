/*
 * Builds plain-text email bodies for one person from the lists held on appContext: a week's
 * meeting assignments and duties, their open territory assignments, and the visiting public
 * speaker contact for a week. BuildScheduleText resolves the person, then appends sections in a
 * fixed order (midweek parts, local talks, away talks, weekend parts, field service, duties), each
 * filtered to the same seven-day window and to the person's id. Every section formats its dates
 * with appContext.Settings, separates entries with blank lines, and relies on the unshown
 * BuildAssignmentText for talk entries. The two text builders strip trailing line breaks before
 * returning, and the schedule builder adds contact lines only when ShowContactDetails is set.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PublicSpeakerSharing
{
    internal sealed partial class EmailViewModel : ObservableObject
    {
        /// <summary>
        /// Returns a resolved message instead of a schedule when the id is 0, the start date is
        /// unset, or no person matches. Otherwise the result is the concatenation of every section
        /// selected by type; All selects every section, and an empty string means nothing matched.
        /// </summary>
        private string BuildScheduleText(int personId, EmailAssignmentDutiesTypes type, DateTime startDate)
        {
            // The window is inclusive on both ends and compares dates only, so it covers seven
            // days: a start on day 0 matches items dated day 0 through day 6, whatever the time of
            // day in startDate.
            DateTime endDate = startDate.Date.AddDays(6);
            string text = string.Empty;
            // The id check runs before the date check, so a call with both unset returns the id
            // message.
            if (personId is 0)
            {
                return StringResolver.GetString(-280705259);
            }
            if (startDate == DateTime.MinValue)
            {
                return StringResolver.GetString(-280705176);
            }

            // Local persons are matched on PersonID, while every later filter uses
            // MatchesPersonIDOrID, so an assignment stored under either of the person's ids is
            // found.
            Person person = appContext.PersonsListHere.FirstOrDefault(p => p.PersonID == personId);

            if (person == null)
            {
                // When no local person matches, the id is tried among public
                // speakers. A speaker found this way is still used later to pick the person's own
                // assignments and duties.
                person = appContext.PublicSpeakersList.FirstOrDefault(p => p.MatchesPersonIDOrID(personId));
                if (person == null)
                {
                    return StringResolver.GetString(-280705205);
                }
            }

            // CLMAll and All keep every midweek part. CLMSchool keeps only apply and Bible reading
            // parts, and CLMNonSchool keeps only the rest.
            if (type is EmailAssignmentDutiesTypes.CLMAll or EmailAssignmentDutiesTypes.CLMSchool or EmailAssignmentDutiesTypes.CLMNonSchool or EmailAssignmentDutiesTypes.All)
            {
                IEnumerable<CLMAssignment> clmAssignments = appContext.CLMAssignmentsList.Where(a => a.Date.Date >= startDate.Date && a.Date.Date <= endDate && person.MatchesPersonIDOrID(a.PersonID));

                switch (type)
                {
                    case EmailAssignmentDutiesTypes.CLMSchool:
                        clmAssignments = clmAssignments.Where(a => HelperMethods.IsApplyOrBibleReadingPart(a.PartType));
                        break;
                    case EmailAssignmentDutiesTypes.CLMNonSchool:
                        clmAssignments = clmAssignments.Where(a => !HelperMethods.IsApplyOrBibleReadingPart(a.PartType));
                        break;
                    default:
                        break;
                }

                foreach (CLMAssignment clmAssignment in clmAssignments.OrderBy(a => a.Date))
                {
                    // A LanguageGroupID that matches no group leaves otherGroup null, and the name
                    // line is then skipped.
                    OtherGroup otherGroup = appContext.OtherGroupsList.FirstOrDefault(og => og.ID == clmAssignment.LanguageGroupID);
                    string otherGroupName = otherGroup?.Name ?? string.Empty;

                    // Assignments are stored under the week's Monday; this converts that date to
                    // the actual meeting date and time, taking the group's own schedule into
                    // account when a group was found.
                    DateTime dateTime = HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(clmAssignment.Date, appContext, otherGroup);

                    text += dateTime.ToString(appContext.Settings.DateFormat) + Environment.NewLine;
                    if (!string.IsNullOrWhiteSpace(otherGroupName))
                    {
                        text += otherGroupName + Environment.NewLine;
                    }

                    string businessConventionTalkType = appContext.GetPartDisplayTitle(clmAssignment.Date, clmAssignment.PartType, clmAssignment.LanguageGroupID);
                    string convetionProgramType = appContext.GetPartDescription(clmAssignment.Date, clmAssignment.PartType, clmAssignment.LanguageGroupID);

                    if (!string.IsNullOrWhiteSpace(businessConventionTalkType))
                    {
                        text += businessConventionTalkType + Environment.NewLine;
                    }
                    if (!string.IsNullOrWhiteSpace(convetionProgramType))
                    {
                        text += convetionProgramType + Environment.NewLine;
                    }

                    // The school line appears when the congregation usually runs more than one
                    // school or this part is in a second or later school. School 1 reads hall name
                    // index 0 and School 2 reads index 1; an index past the list yields null,
                    // which concatenates as an empty name.
                    if (appContext.CongregationSchedule.UsualSchools > 1 || clmAssignment.School > 1)
                    {
                        text += appContext.CongregationLanguageUI.School + ": " + appContext.CongregationLanguageUI.SchoolHallTypes.ElementAtOrDefault(clmAssignment.School - 1) + Environment.NewLine;
                    }
                    // Both branches name the person holding the counterpart part in the same
                    // school and group, with telephone. An assistant part labels that person as
                    // the contact; a demonstration part labels them as the assistant. Neither line
                    // ends with a newline.
                    if (ShowContactDetails)
                    {
                        if (HelperMethods.IsAssistantPart(clmAssignment.PartType))
                        {
                            text += appContext.CongregationLanguageUI.Contact + ": " + appContext.GetAssignedPersonLabel(clmAssignment.Date, HelperMethods.GetPartTypeCounterpart(clmAssignment.PartType), clmAssignment.School, clmAssignment.LanguageGroupID, NameFormat.FullNameWithTelephone, true);
                        }
                        else if (HelperMethods.IsDemonstrationPart(HelperMethods.GetApplyPartType(clmAssignment.PartType, clmAssignment.Date, appContext.CLMSchedulesList.ToList())))
                        {
                            text += appContext.CongregationLanguageUI.AssistantCLM + ": " + appContext.GetAssignedPersonLabel(clmAssignment.Date, HelperMethods.GetPartTypeCounterpart(clmAssignment.PartType), clmAssignment.School, clmAssignment.LanguageGroupID, NameFormat.FullNameWithTelephone, true);
                        }
                    }
                    // Ends the contact line when one was written; with no contact line it leaves a
                    // blank line after the entry.
                    text += Environment.NewLine;

                    if (ShowContactDetails)
                    {
                        // The chairman lookup is keyed to the week of startDate, not to the
                        // assignment's own date. It runs once per listed assignment, so the
                        // chairman line can appear more than once. It is also appended without a
                        // trailing newline.
                        CLMAssignment clmChairmanPerson = appContext.CLMAssignmentsList.FirstOrDefault(c => c.Date.Date >= startDate.Date && c.Date.Date <= endDate && c.PartType == PartTypes.Chairman);
                        if (clmChairmanPerson is not null)
                        {
                            text += appContext.CongregationLanguageUI.Chairman + ": " + appContext.GetPersonLabel(clmChairmanPerson.PersonID, NameFormat.FullNameWithTelephone, true);
                        }
                    }
                }
            }

            // Local and away talk entries are formatted entirely by BuildAssignmentText and
            // separated by two line breaks.
            if (type is EmailAssignmentDutiesTypes.LocalPublicTalk or EmailAssignmentDutiesTypes.All)
            {
                List<Assignment> assWeekendMeetingAssignments = appContext.AssignmentsList;
                var assWeekendMeetingAssignmentQuery = assWeekendMeetingAssignments.Where(a => a.Date.Date >= startDate.Date && a.Date.Date <= endDate && a.Type == AssignmentTypes.LocalPublicTalk && person.MatchesPersonIDOrID(a.UserID));

                foreach (Assignment assignment in assWeekendMeetingAssignmentQuery.OrderBy(p => p.Date))
                {
                    text += BuildAssignmentText(assignment) + Environment.NewLine + Environment.NewLine;
                }
            }

            if (type is EmailAssignmentDutiesTypes.AwayPublicTalk or EmailAssignmentDutiesTypes.All)
            {
                List<Assignment> assWeekendMeetingAssignments = appContext.AssignmentsList;
                var assWeekendMeetingAssignmentQuery = assWeekendMeetingAssignments.Where(a => a.Date.Date >= startDate.Date && a.Date.Date <= endDate && a.Type == AssignmentTypes.AwayPublicTalk && person.MatchesPersonIDOrID(a.UserID));

                foreach (Assignment assignment in assWeekendMeetingAssignmentQuery.OrderBy(p => p.Date))
                {
                    text += BuildAssignmentText(assignment) + Environment.NewLine + Environment.NewLine;
                }
            }

            if (type is EmailAssignmentDutiesTypes.Weekend or EmailAssignmentDutiesTypes.All)
            {
                List<Assignment> assWeekendMeetingAssignments = appContext.AssignmentsList;
                // The weekend window starts five days after startDate, so for a Monday start it
                // holds only days 5 and 6. No type filter applies here: every assignment of the
                // person on those days is listed, and the branches below decide how.
                var assWeekendMeetingAssignmentQuery = assWeekendMeetingAssignments.Where(a => a.Date.Date >= startDate.AddDays(5).Date && a.Date.Date <= endDate && person.MatchesPersonIDOrID(a.UserID));

                foreach (Assignment assignment in assWeekendMeetingAssignmentQuery.OrderBy(p => p.Date))
                {
                    // The group is looked up only for a positive LanguageGroupID; 0 or less means
                    // no group.
                    OtherGroup otherGroup = assignment.LanguageGroupID > 0 ? appContext.OtherGroupsList.FirstOrDefault(og => og.ID == assignment.LanguageGroupID) : null;
                    string otherGroupName = otherGroup?.Name ?? string.Empty;

                    DateTime date = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(assignment.Date, appContext, otherGroup);

                    // The group name heads every entry except type 0, whose text comes from
                    // BuildAssignmentText.
                    if (assignment.Type is not 0 && !string.IsNullOrWhiteSpace(otherGroupName))
                    {
                        text += otherGroupName + Environment.NewLine;
                    }

                    // Type 0 and away talks use the talk formatter. The chairman gets a block
                    // describing the local talk he introduces, and other types fall to the last
                    // branch.
                    if (assignment.Type is 0 or AssignmentTypes.AwayPublicTalk)
                    {
                        text += BuildAssignmentText(assignment) + Environment.NewLine + Environment.NewLine;
                    }
                    else if (assignment.Type is AssignmentTypes.Chairman)
                    {
                        text += date.ToString(appContext.Settings.DateFormat) + Environment.NewLine;
                        text += appContext.GetGroupAssignmentTypeName(assignment.Type, otherGroup, 0) + Environment.NewLine;
                        // Takes the first local talk on the same calendar day, in any language
                        // group, so the chairman's own group is not used to choose it.
                        Assignment localPublicTalk = appContext.AssignmentsList.FirstOrDefault(a => a.Date.Date == assignment.Date.Date && a.Type == AssignmentTypes.LocalPublicTalk);

                        if (localPublicTalk is not null)
                        {
                            // A speaker from this congregation is labelled from local persons with
                            // the home congregation's name; any other speaker is labelled through
                            // the speaker and congregation lookups for that talk.
                            if (localPublicTalk.PublicSpeakerCongregationID == appContext.Congregation.ID)
                            {
                                text += appContext.CongregationLanguageUI.PublicSpeaker + ": " + appContext.GetPersonLabel(localPublicTalk.UserID, NameFormat.FullNameWithTelephone, false) + Environment.NewLine;
                                text += appContext.CongregationLanguageUI.Congregation + ": " + appContext.Congregation.Name + Environment.NewLine;
                            }
                            else
                            {
                                text += appContext.CongregationLanguageUI.PublicSpeaker + ": " + appContext.GetSpeakerDisplayName(localPublicTalk.UserID, localPublicTalk.PublicSpeakerCongregationID, NameFormat.FullNameWithTelephone, localPublicTalk) + Environment.NewLine;
                                text += appContext.CongregationLanguageUI.Congregation + ": " + appContext.GetCongregationNameForAssignment(localPublicTalk.PublicSpeakerCongregationID, localPublicTalk) + Environment.NewLine;
                            }
                            text += appContext.GetOutlineDisplayText(localPublicTalk.Date, localPublicTalk, true, true) + Environment.NewLine;

                            // The opening song comes from the weekend schedule matching both the
                            // talk's day and its language group, and is printed only when it is
                            // above 0.
                            WeekendMeetingSchedule weekendMeeting = appContext.WeekendMeetingSchedules.FirstOrDefault(w => w.Date.Date == localPublicTalk.Date.Date && w.LanguageGroupID == localPublicTalk.LanguageGroupID);

                            if (weekendMeeting is not null)
                            {
                                if (weekendMeeting.OpeningSong > 0)
                                {
                                    text += appContext.CongregationLanguageUI.OpeningSong + ": " + weekendMeeting.OpeningSong + Environment.NewLine;
                                }
                            }
                        }
                        text += Environment.NewLine;
                    }
                    else if (assignment.AssignTo == 0 && person.MatchesPersonIDOrID(assignment.UserID))
                    {
                        // This recomputes the date without the group, so these entries show the
                        // congregation's own weekend meeting time.
                        date = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(assignment.Date, appContext);
                        text += date.ToString(appContext.Settings.DateFormat) + Environment.NewLine;
                        text += appContext.GetGroupAssignmentTypeName(assignment.Type, otherGroup, 0) + Environment.NewLine;
                    }
                }
            }

            // Field service entries print the stored assignment date unconverted, then the type
            // name, then the meeting time and location name when the meeting and location ids
            // resolve.
            if (type is EmailAssignmentDutiesTypes.FieldService or EmailAssignmentDutiesTypes.All)
            {
                List<Assignment> assWeekendMeetingAssignments = appContext.AssignmentsList;
                var assWeekendMeetingAssignmentQuery = assWeekendMeetingAssignments.Where(a => a.Date.Date >= startDate.Date && a.Date.Date <= endDate && HelperMethods.IsFieldServiceAssignment(a.Type) && person.MatchesPersonIDOrID(a.UserID));

                foreach (Assignment assignment in assWeekendMeetingAssignmentQuery.OrderBy(p => p.Date))
                {
                    text += assignment.Date.ToString(appContext.Settings.DateFormat) + Environment.NewLine;
                    text += appContext.GetGroupAssignmentTypeName(assignment.Type, null, 0) + Environment.NewLine;

                    FieldServiceMeeting fieldServiceMeeting = appContext.FieldServiceMeetingsList.FirstOrDefault(fs => fs.ID == assignment.FieldServiceMeetingID);

                    if (fieldServiceMeeting is not null)
                    {
                        text += fieldServiceMeeting.DateAndTime.ToString(appContext.Settings.TimeFormat) + Environment.NewLine;
                        FieldServiceLocation fieldServiceLocation = appContext.FieldServiceLocationsList.FirstOrDefault(f => f.ID == fieldServiceMeeting.LocationID);
                        if (fieldServiceLocation is not null)
                        {
                            text += fieldServiceLocation.Name + Environment.NewLine;
                        }
                    }
                    text += Environment.NewLine;
                }

            }

            // Duty dates on a Monday convert to the midweek meeting date; any other day converts
            // to the weekend meeting date.
            if (type is EmailAssignmentDutiesTypes.Duties or EmailAssignmentDutiesTypes.All)
            {
                List<Duty> dutiesList = appContext.DutiesList;
                var dutiesQuery = dutiesList.Where(a => a.Date.Date >= startDate.Date && a.Date.Date <= endDate && person.MatchesPersonIDOrID(a.UserID));

                foreach (Duty dt in dutiesQuery.OrderBy(a => a.Date))
                {
                    DateTime date = dt.Date.DayOfWeek == DayOfWeek.Monday ? HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(dt.Date, appContext) : HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(dt.Date, appContext);
                    // With DutiesAssignByPeriod 0, a Monday duty is shown as a whole week: a duty
                    // on day 0 prints day 0 to day 6 instead of the meeting date.
                    if (dt.Date.DayOfWeek == DayOfWeek.Monday && appContext.CongregationSchedule.DutiesAssignByPeriod == 0)
                    {
                        text += dt.Date.ToString(appContext.Settings.DateFormat) + " - " + dt.Date.AddDays(6).ToString(appContext.Settings.DateFormat) + Environment.NewLine;
                    }
                    else
                    {
                        text += date.ToString(appContext.Settings.DateFormat) + Environment.NewLine;
                    }

                    text += appContext.GetDutyName(dt.Type) + Environment.NewLine + Environment.NewLine;
                }
            }

            // Removes the trailing separators left by the last entry so the text ends on content.
            return text.TrimEnd(new char[] { '\r', '\n' });
        }

        /// <summary>
        /// Lists the person's open territory assignments, oldest first, each with a due date equal
        /// to DateAssigned plus TerritoriesOverduePeriod months; with a period of 4, a territory
        /// assigned in month 1 is due in month 5. DateAssigned is read with Value, so open
        /// assignments need it set.
        /// </summary>
        private string BuildTerritoryText(int personId)
        {
            string text = string.Empty;

            // The person is looked up by PersonID, but territories are matched on person.ID, so
            // the two id fields have distinct roles here.
            Person person = appContext.PersonsListHere.FirstOrDefault(p => p.PersonID == personId);

            if (person is not null)
            {
                List<TerritoryAssignment> sortable = appContext.TerritoryAssignmentsList;
                // Only open assignments, those with no DateCompleted, are listed, oldest first.
                var sortableQuery = sortable.Where(t => t.AssignedPublisherID == person.ID && t.DateCompleted == null);

                foreach (TerritoryAssignment ta in sortableQuery.OrderBy(na => na.DateAssigned))
                {
                    text += appContext.CongregationLanguageUI.Territory + ": " + appContext.GetDbTerritoryDisplayNumberById(ta.TerritoryID, null) + ", " +
                        appContext.CongregationLanguageUI.DueDate + ": " + ta.DateAssigned.Value.AddMonths(appContext.CongregationTerritory.TerritoriesOverduePeriod).ToString(appContext.Settings.DateFormat) + Environment.NewLine;
                }
            }

            // An overseer additionally gets every open assignment in the congregation, so their
            // own appear in both lists.
            if (person is not null && person.GroupResponsibility == GroupResponsibilities.Overseer)
            {
                List<TerritoryAssignment> ages = appContext.TerritoryAssignmentsList;
                var agesQuery = ages.Where(ta => ta.DateCompleted == null);

                foreach (TerritoryAssignment ta in agesQuery.OrderBy(na => na.DateAssigned))
                {
                    text += appContext.CongregationLanguageUI.Territory + ": " + appContext.GetDbTerritoryDisplayNumberById(ta.TerritoryID, null) + ", " +
                        appContext.CongregationLanguageUI.DueDate + ": " + ta.DateAssigned.Value.AddMonths(appContext.CongregationTerritory.TerritoriesOverduePeriod).ToString(appContext.Settings.DateFormat) + Environment.NewLine;
                }
            }

            // An unknown id yields an empty string.
            return text.TrimEnd(new char[] { '\r', '\n' });
        }

        /// <summary>
        /// Returns the contact for the first local public talk found in the seven-day window
        /// starting at dateTime: the local speaker when the talk's congregation is this one,
        /// otherwise a new Person built from that congregation's COBE name and email fields.
        /// </summary>
        private List<Person> GetPublicSpeakerPersons(DateTime dateTime)
        {
            DateTime dateTimeTo = dateTime.Date.AddDays(6);

            Assignment assSchedule = appContext.AssignmentsList.FirstOrDefault(a => a.Date.Date >= dateTime.Date && a.Date.Date <= dateTimeTo && a.Type is AssignmentTypes.LocalPublicTalk);

            if (assSchedule is not null)
            {
                if (assSchedule.PublicSpeakerCongregationID == appContext.Congregation.ID)
                {
                    // FirstOrDefault can return null, so this list may hold a single null entry
                    // when no local person has the talk's UserID.
                    return [appContext.PersonsListHere.FirstOrDefault(p => p.ID == assSchedule.UserID)];
                }
                else
                {
                    PublicSpeakerCongregation publicSpeakerCongregation = appContext.PublicSpeakerCongregationsList.FirstOrDefault(p => p.ID == assSchedule.PublicSpeakerCongregationID);

                    if (publicSpeakerCongregation is not null)
                    {
                        return [new() { FirstName = publicSpeakerCongregation.COBEFirstName, LastName = publicSpeakerCongregation.COBELastName, Email = publicSpeakerCongregation.COBEEmail }];
                    }
                }
            }
            // Reached when the week has no local talk or the speaker's congregation is not in the
            // list.
            return [];
        }
    }
}
