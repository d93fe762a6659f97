/*
 * Builds the status summaries for four areas: unscheduled or conflicting midweek meeting parts,
 * missing publisher reports, unsubmitted congregation reports, and field service group gaps. Each
 * method first resets its own fixed block of six slot properties and its summary text, then scans
 * collections held by _nwsDataObject and fills the slots in the order items are found. Slots after
 * the first get a leading space so the displays read as one list when shown side by side. A
 * seventh find appends "..." to the sixth slot, while the counters keep running, so each summary
 * reports the full total even though only six items are named. The methods share no state beyond
 * _nwsDataObject and can run in any order.
 */
using MicroMvvm;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Spire.Doc.Documents;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.RightsManagement;
using System.Windows;
using System.Windows.Xps;

namespace NWS_Desktop.ViewModels.MeViewModels
{
    internal partial class MeViewModel : ObservableObject
    {
        /// <summary>
        /// Walks the language group -2 midweek schedules in date order and counts two things per
        /// week, school and part type: parts that must be scheduled but have no assigned person,
        /// and assigned parts whose person is away on the meeting day.
        /// </summary>
        private void SetCLMStatus()
        {
            // Everything is cleared first, so a run that finds nothing leaves no entries from an
            // earlier call.
            CLMPartsNotScheduledText = "";
            int count = 0;

            // new DateTime() is DateTime.MinValue, which marks a slot as holding no date.
            CLMPart1NotScheduledDate = CLMPart2NotScheduledDate = CLMPart3NotScheduledDate = CLMPart4NotScheduledDate = CLMPart5NotScheduledDate = CLMPart6NotScheduledDate = new DateTime();
            CLMPart1NotScheduledDisplay = CLMPart2NotScheduledDisplay = CLMPart3NotScheduledDisplay = CLMPart4NotScheduledDisplay = CLMPart5NotScheduledDisplay = CLMPart6NotScheduledDisplay = "";

            // count2 counts away-period conflicts separately from the unscheduled parts counted in
            // count.
            int count2 = 0;
            CLMAwayConflictsText = "";

            CLMAwayPeriodConflict1Date = CLMAwayPeriodConflict2Date = CLMAwayPeriodConflict3Date = CLMAwayPeriodConflict4Date = CLMAwayPeriodConflict5Date = CLMAwayPeriodConflict6Date = new DateTime();
            CLMAwayPeriodConflict1Display = CLMAwayPeriodConflict2Display = CLMAwayPeriodConflict3Display = CLMAwayPeriodConflict4Display = CLMAwayPeriodConflict5Display = CLMAwayPeriodConflict6Display = "";

            // Ascending order lets the break below end the whole scan at the first schedule past
            // the configured number of months, since every later one is later still; a schedule
            // dated within the last six days is still checked.
            foreach (CLMSchedule clmSchedule in _nwsDataObject.CLMSchedulesList.Where(x => x.LanguageGroupID == -2 && x.Date > DateTime.Now.AddDays(-6)).OrderBy(x => x.Date)) // Start checking from 6 days ago
            {
                // Exit loop if beyond scheduling period
                if (clmSchedule.Date > DateTime.Now.AddMonths(_nwsDataObject.Settings.LifeAndMinistryMeetingNotScheduledPeriod)) break;
                
                // The midweek event may be null; the ?. checks below then treat the week as a
                // normal meeting week.
                CongregationEvent congregationEvent = _nwsDataObject.GetEventThisMidweek(clmSchedule.Date, -2);
                // This list is used with Any, so an empty list simply means no assembly or
                // convention this week.
                List<CongregationEvent> scheduleEvent = _nwsDataObject.GetCongregationEventsThisWeek(clmSchedule.Date, -2);
                // Schools are numbered from 1 up to UsualSchools; if UsualSchools is zero or less,
                // no part of the week is checked.
                for (int school = 1; school <= _nwsDataObject.CongregationSchedule.UsualSchools; school++)
                {
                    // The skip test does not depend on the school, so a week with an assembly or
                    // convention, or a NoMeeting or Memorial midweek event, is skipped for every
                    // school.
                    if (!scheduleEvent.Any(x => x.Type == EventTypes.Assembly) && !scheduleEvent.Any(x => x.Type == EventTypes.Convention) && congregationEvent?.Type != EventTypes.NoMeeting && congregationEvent?.Type != EventTypes.Memorial)
                    {
                        // Every PartTypes value is visited; MustScheduleCLMPart decides which of
                        // them need a person in this week and school.
                        foreach (PartTypes partType in Enum.GetValues(typeof(PartTypes)))
                        {

                            // The label is found by the enum's numeric value; when the index is
                            // past the end of the list it is null, which concatenates as empty
                            // text, giving "()" in the display.
                            string partTypeText = _nwsDataObject.ProgramUI.PartTypes.ElementAtOrDefault((int)partType);

                            // School 1 keeps the plain label; for example, school 2 gets the
                            // label, a space, the School text, a space and 2.
                            if (school > 1)
                            {
                                partTypeText += " " + _nwsDataObject.ProgramUI.School + " " + school;
                            }

                            // Only parts that pass this test can count as unscheduled or as an
                            // away conflict.
                            if (MustScheduleCLMPart(partType, clmSchedule, school, congregationEvent))
                            {
                                // A part counts as assigned when an assignment on the same
                                // calendar day, part type and language group has a nonzero
                                // PersonID and either matches this school or has School 0, which
                                // matches every school.
                                CLMAssignment clmAssignment = _nwsDataObject.CLMAssignmentsList.FirstOrDefault(x => x.Date.Date == clmSchedule.Date.Date && x.PartType == partType && x.PersonID != 0 && (x.School == school || x.School == 0) && x.LanguageGroupID == -2);
                                if (clmAssignment == null)
                                {
                                    // With nine unscheduled parts, slots one to six are filled,
                                    // "..." is appended once at the seventh, the eighth and ninth
                                    // only raise count, and the summary reads 9 followed by the
                                    // PartsNotScheduled text.
                                    count++;
                                    if (count == 1)
                                    {
                                        // The slot keeps the schedule date itself, while the
                                        // display shows it in the configured short date format
                                        // with the part label in brackets.
                                        CLMPart1NotScheduledDate = clmSchedule.Date;
                                        CLMPart1NotScheduledDisplay = clmSchedule.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " (" + partTypeText + ")";
                                    }
                                    else if (count == 2)
                                    {
                                        CLMPart2NotScheduledDate = clmSchedule.Date;
                                        // The leading space separates this entry from the previous
                                        // slot when they are displayed one after another.
                                        CLMPart2NotScheduledDisplay = " " + clmSchedule.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " (" + partTypeText + ")";
                                    }
                                    else if (count == 3)
                                    {
                                        CLMPart3NotScheduledDate = clmSchedule.Date;
                                        CLMPart3NotScheduledDisplay = " " + clmSchedule.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " (" + partTypeText + ")";
                                    }
                                    else if (count == 4)
                                    {
                                        CLMPart4NotScheduledDate = clmSchedule.Date;
                                        CLMPart4NotScheduledDisplay = " " + clmSchedule.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " (" + partTypeText + ")";
                                    }
                                    else if (count == 5)
                                    {
                                        CLMPart5NotScheduledDate = clmSchedule.Date;
                                        CLMPart5NotScheduledDisplay = " " + clmSchedule.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " (" + partTypeText + ")";
                                    }
                                    else if (count == 6)
                                    {
                                        CLMPart6NotScheduledDate = clmSchedule.Date;
                                        CLMPart6NotScheduledDisplay = " " + clmSchedule.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " (" + partTypeText + ")";
                                    }
                                    else if (count == 7)
                                    {
                                        // Matching count exactly 7 appends the ellipsis once,
                                        // however many more parts follow.
                                        CLMPart6NotScheduledDisplay += "...";
                                    }
                                }
                                else // Check if part is assigned person is AwayPeriod
                                {
                                    // The schedule date is converted to the actual midweek meeting
                                    // date before the away check, because a person can be away on
                                    // the meeting day without being away on the schedule's date.
                                    DateTime date = HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(clmSchedule.Date, _nwsDataObject);
                                    // The check uses the assigned person and the converted meeting
                                    // date.
                                    if (_nwsDataObject.IsAway(clmAssignment.PersonID, date))
                                    {
                                        // Conflicts fill their own six slots with the same
                                        // first-six-then-ellipsis rule as the unscheduled parts.
                                        count2++;
                                        if (count2 == 1)
                                        {
                                            CLMAwayPeriodConflict1Date = clmSchedule.Date;
                                            // The stored date is the schedule date, but the
                                            // display shows the meeting date followed by the
                                            // person's display name.
                                            CLMAwayPeriodConflict1Display = date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(clmAssignment.PersonID, NameFormats.DisplayName);
                                        }
                                        else if (count2 == 2)
                                        {
                                            CLMAwayPeriodConflict2Date = clmSchedule.Date;
                                            CLMAwayPeriodConflict2Display = " " + date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(clmAssignment.PersonID, NameFormats.DisplayName);
                                        }
                                        else if (count2 == 3)
                                        {
                                            CLMAwayPeriodConflict3Date = clmSchedule.Date;
                                            CLMAwayPeriodConflict3Display = " " + date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(clmAssignment.PersonID, NameFormats.DisplayName);
                                        }
                                        else if (count2 == 4)
                                        {
                                            CLMAwayPeriodConflict4Date = clmSchedule.Date;
                                            CLMAwayPeriodConflict4Display = " " + date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(clmAssignment.PersonID, NameFormats.DisplayName);
                                        }
                                        else if (count2 == 5)
                                        {
                                            CLMAwayPeriodConflict5Date = clmSchedule.Date;
                                            CLMAwayPeriodConflict5Display = " " + date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(clmAssignment.PersonID, NameFormats.DisplayName);
                                        }
                                        else if (count2 == 6)
                                        {
                                            CLMAwayPeriodConflict6Date = clmSchedule.Date;
                                            CLMAwayPeriodConflict6Display = " " + date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " + _nwsDataObject.GetPersonName(clmAssignment.PersonID, NameFormats.DisplayName);
                                        }
                                        else if (count2 == 7)
                                        {
                                            // Only the seventh conflict adds the ellipsis; later
                                            // ones only raise count2.
                                            CLMAwayPeriodConflict6Display += "...";
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // With no unscheduled parts the summary stays empty, as reset above, rather than
            // showing zero.
            if (count > 0)
            {
                CLMPartsNotScheduledText = count.ToString() + " " + _nwsDataObject.ProgramUI.PartsNotScheduled;
            }

            if (count2 > 0)
            {
                // The conflict summary follows the same rule: empty when count2 is zero.
                CLMAwayConflictsText = count2.ToString() + " " + _nwsDataObject.ProgramUI.AwayPeriodConflicts;
            }
        }

        /// <summary>
        /// For each active person, collects that person's missing reports and lists up to six
        /// people; count totals the missing reports and count2 counts people with at least one.
        /// </summary>
        private void SetSecretaryReportsMissing()
        {
            int count = 0;
            int count2 = 0;

            SecretaryMissingReportDate1 = SecretaryMissingReportDate2 = SecretaryMissingReportDate3 = SecretaryMissingReportDate4 = SecretaryMissingReportDate5 = SecretaryMissingReportDate6 = new DateTime();
            SecretaryMissingReportPerson1Display = SecretaryMissingReportPerson2Display = SecretaryMissingReportPerson3Display = SecretaryMissingReportPerson4Display = SecretaryMissingReportPerson5Display = SecretaryMissingReportPerson6Display = "";
            SecretaryMissingReportsDisplay = "";

            // The first day of the current month is the reference month passed to
            // GetMissingReports for every person.
            DateTime thisMonth = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);


            foreach (Person person in _nwsDataObject.PersonsListActive)
            {
                // The list is used for its count, its first element and its first three elements.
                List<PublisherReport> missingReports = GetMissingReports(person, thisMonth);
                
                // Adding the list size for every person, including zero, makes count the total
                // number of missing reports, not the number of people.
                count += missingReports.Count;
                if (missingReports.Count > 0)
                {
                    count2++;

                    string text = person.DisplayName + " ";
                    // At most three months are written per person, each in invariant yyyy-MM form
                    // followed by a space.
                    foreach (PublisherReport publisherReport in missingReports.Take(3))
                    {
                        text += publisherReport.Date.ToString("yyyy-MM", CultureInfo.InvariantCulture) + " ";
                    }
                    // The trim removes the trailing space left by the loop, along with any
                    // trailing commas.
                    text = text.TrimEnd(' ',',');
                    // More than three missing reports end the text with "...; "; three or fewer
                    // end it with ";". For example, five missing reports show the first three
                    // months and then the ellipsis.
                    if (missingReports.Count > 3)
                    {
                        text += "...; ";
                    }
                    else
                    {
                        text += ";";
                    }


                    if (count2 == 1)
                    {
                        // First() cannot fail here because the enclosing test requires at least
                        // one missing report; it takes the earliest in the list's own order.
                        SecretaryMissingReportDate1 = missingReports.First().Date;
                        
                        SecretaryMissingReportPerson1Display = text;
                    }
                    else if (count2 == 2)
                    {
                        SecretaryMissingReportDate2 = missingReports.First().Date;

                        SecretaryMissingReportPerson2Display = text;
                    }
                    else if (count2 == 3)
                    {
                        SecretaryMissingReportDate3 = missingReports.First().Date;

                        SecretaryMissingReportPerson3Display = text;
                    }
                    else if (count2 == 4)
                    {
                        SecretaryMissingReportDate4 = missingReports.First().Date;

                        SecretaryMissingReportPerson4Display = text;
                    }
                    else if (count2 == 5)
                    {
                        SecretaryMissingReportDate5 = missingReports.First().Date;

                        SecretaryMissingReportPerson5Display = text;
                    }
                    else if (count2 == 6)
                    {
                        SecretaryMissingReportDate6 = missingReports.First().Date;

                        SecretaryMissingReportPerson6Display = text;
                    }
                    else if (count2 == 7)
                    {
                        // An eighth or later person with missing reports raises count2 but changes
                        // no slot.
                        SecretaryMissingReportPerson6Display += "...";
                    }
                }
            }

            // Unlike the other summaries, this one is set even when nothing is missing, so it
            // shows 0 and the MissingReports text, separated by SPACECHAR.
            SecretaryMissingReportsDisplay = count.ToString() + _nwsDataObject.ProgramUI.SPACECHAR + _nwsDataObject.ProgramUI.MissingReports;
        }

        /// <summary>
        /// Lists congregation reports in the twelve months before the current month that are marked
        /// as not submitted, naming up to six of them by month.
        /// </summary>
        private void SetCongregationFieldServiceReportsStatus()
        {
            CongregationFieldServiceReportsNotSubmittedDisplay = "";
            int count2 = 0;

            CongregationFieldServiceReportNotSubmitted1Display = CongregationFieldServiceReportNotSubmitted2Display = CongregationFieldServiceReportNotSubmitted3Display = CongregationFieldServiceReportNotSubmitted4Display = CongregationFieldServiceReportNotSubmitted5Display = CongregationFieldServiceReportNotSubmitted6Display = "";
            CongregationFieldServiceReportNotSubmitted1Date = CongregationFieldServiceReportNotSubmitted2Date = CongregationFieldServiceReportNotSubmitted3Date = CongregationFieldServiceReportNotSubmitted4Date = CongregationFieldServiceReportNotSubmitted5Date = CongregationFieldServiceReportNotSubmitted6Date = new DateTime();

            // The first day of the current month bounds the window: reports dated on or after the
            // same day twelve months earlier and before this day, so the current month itself is
            // never included.
            DateTime thisMonth = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);

            // No ordering is applied, so the slots follow the collection's own order.
            foreach (CongregationFieldServiceReport NotSubmitted in _nwsDataObject.CongregationFieldServiceReports.Where(x => x.Date.Date >= thisMonth.AddMonths(-12).Date && x.Date < thisMonth.Date && x.Submitted == false))
            {
                count2++;

                if (count2 == 1)
                {
                    // Months are shown in invariant yyyy-MM form; the first slot has no leading
                    // space.
                    CongregationFieldServiceReportNotSubmitted1Display = NotSubmitted.Date.ToString("yyyy-MM", CultureInfo.InvariantCulture);
                    CongregationFieldServiceReportNotSubmitted1Date = NotSubmitted.Date;
                }
                else if (count2 == 2)
                {
                    CongregationFieldServiceReportNotSubmitted2Display = " " + NotSubmitted.Date.ToString("yyyy-MM", CultureInfo.InvariantCulture);
                    CongregationFieldServiceReportNotSubmitted2Date = NotSubmitted.Date;
                }
                else if (count2 == 3)
                {
                    CongregationFieldServiceReportNotSubmitted3Display = " " + NotSubmitted.Date.ToString("yyyy-MM", CultureInfo.InvariantCulture);
                    CongregationFieldServiceReportNotSubmitted3Date = NotSubmitted.Date;
                }
                else if (count2 == 4)
                {
                    CongregationFieldServiceReportNotSubmitted4Display = " " + NotSubmitted.Date.ToString("yyyy-MM", CultureInfo.InvariantCulture);
                    CongregationFieldServiceReportNotSubmitted4Date = NotSubmitted.Date;
                }
                else if (count2 == 5)
                {
                    CongregationFieldServiceReportNotSubmitted5Display = " " + NotSubmitted.Date.ToString("yyyy-MM", CultureInfo.InvariantCulture);
                    CongregationFieldServiceReportNotSubmitted5Date = NotSubmitted.Date;
                }
                else if (count2 == 6)
                {
                    CongregationFieldServiceReportNotSubmitted6Display = " " + NotSubmitted.Date.ToString("yyyy-MM", CultureInfo.InvariantCulture);
                    CongregationFieldServiceReportNotSubmitted6Date = NotSubmitted.Date;
                }
                else if (count2 == 7)
                {
                    // The seventh unsubmitted report adds the ellipsis to the sixth slot; any
                    // later ones only raise the count.
                    CongregationFieldServiceReportNotSubmitted6Display += "...";
                }
            }

            if (count2 > 0)
            {
                // The summary is left empty when every report in the window is submitted.
                CongregationFieldServiceReportsNotSubmittedDisplay = count2.ToString() + " " + _nwsDataObject.ProgramUI.CongregationFieldServiceReportsNotYetSubmitted;
            }
        }

        /// <summary>
        /// Finds persons who hold a privilege but have no valid field service group, and, when the
        /// setting allows, groups lacking an overseer or an assistant, filling six slots for each.
        /// </summary>
        private void SetFieldServiceGroupsStatus()
        {

            PublishersNotAssignedGroupDisplay = "";
            int count = 0;
            int count2 = 0;
            // These slots hold the Person objects themselves, with null meaning an empty slot,
            // alongside the name displays.
            NotAssignedGroupPerson1 = NotAssignedGroupPerson2 = NotAssignedGroupPerson3 = NotAssignedGroupPerson4 = NotAssignedGroupPerson5 = NotAssignedGroupPerson6 = null;
            NotAssignedGroupPerson1Display = NotAssignedGroupPerson2Display = NotAssignedGroupPerson3Display = NotAssignedGroupPerson4Display = NotAssignedGroupPerson5Display = NotAssignedGroupPerson6Display = "";

            FieldServiceGroupsMissingOverseerAssistantDisplay = "";
            // Group slots work the same way, holding FieldServiceGroup objects or null.
            FieldServiceGroupMissingOverseerAssistant1 = FieldServiceGroupMissingOverseerAssistant2 = FieldServiceGroupMissingOverseerAssistant3 = FieldServiceGroupMissingOverseerAssistant4 = FieldServiceGroupMissingOverseerAssistant5 = FieldServiceGroupMissingOverseerAssistant6 = null;
            FieldServiceGroupMissingOverseerAssistant1Display = FieldServiceGroupMissingOverseerAssistant2Display = FieldServiceGroupMissingOverseerAssistant3Display = FieldServiceGroupMissingOverseerAssistant4Display = FieldServiceGroupMissingOverseerAssistant5Display = FieldServiceGroupMissingOverseerAssistant6Display = "";


            // Only persons in PersonsListHere whose Privilege is not No are checked for a group.
            foreach (Person person in _nwsDataObject.PersonsListHere.Where(x => x.Privilege != Privilege.No))
            {
                // A person counts as unassigned when the group ID is zero or negative, or when it
                // names no group in FieldServiceGroupsList.
                if (person.FieldServiceGroupID <= 0 || !_nwsDataObject.FieldServiceGroupsList.Any(x => x.ID == person.FieldServiceGroupID))
                {
                    // Entries fill the first six slots; the seventh appends "..." to the sixth,
                    // and later ones only raise count.
                    count++;
                    if (count == 1)
                    {
                        NotAssignedGroupPerson1 = person;
                        NotAssignedGroupPerson1Display = person.DisplayName;
                    }
                    else if (count == 2)
                    {
                        NotAssignedGroupPerson2 = person;
                        NotAssignedGroupPerson2Display = " " + person.DisplayName;
                    }
                    else if (count == 3)
                    {
                        NotAssignedGroupPerson3 = person;
                        NotAssignedGroupPerson3Display = " " + person.DisplayName;
                    }
                    else if (count == 4)
                    {
                        NotAssignedGroupPerson4 = person;
                        NotAssignedGroupPerson4Display = " " + person.DisplayName;
                    }
                    else if (count == 5)
                    {
                        NotAssignedGroupPerson5 = person;
                        NotAssignedGroupPerson5Display = " " + person.DisplayName;
                    }
                    else if (count == 6)
                    {
                        NotAssignedGroupPerson6 = person;
                        NotAssignedGroupPerson6Display = " " + person.DisplayName;
                    }
                    else if (count == 7)
                    {
                        NotAssignedGroupPerson6Display += "...";
                    }

                }
            }

            // The setting is tested inside the loop for each group; when it is off, no group is
            // flagged and count2 stays zero, leaving the display empty.
            foreach (FieldServiceGroup group in _nwsDataObject.FieldServiceGroupsList)
            {
                // A group is flagged when no person in PersonsListHere has it as their group with
                // the Overseer responsibility, or none has it with the Assistant responsibility;
                // one missing role is enough.
                if (_nwsDataObject.Settings.ShowMissingGroupOverseersAndAssistants 
                    && (!_nwsDataObject.PersonsListHere.Any(x => x.FieldServiceGroupID == group.ID && x.GroupResponsibility == GroupResponsibilities.Overseer) 
                    || !_nwsDataObject.PersonsListHere.Any(x => x.FieldServiceGroupID == group.ID && x.GroupResponsibility == GroupResponsibilities.Assistant)))
                    {
                    // Flagged groups are named by Name with the same six slots and a single
                    // ellipsis on the seventh.
                    count2++;
                    if (count2 == 1)
                    {
                        FieldServiceGroupMissingOverseerAssistant1 = group;
                        FieldServiceGroupMissingOverseerAssistant1Display = group.Name;
                    }
                    else if (count2 == 2)
                    {
                        FieldServiceGroupMissingOverseerAssistant2 = group;
                        FieldServiceGroupMissingOverseerAssistant2Display = " " + group.Name;
                    }
                    else if (count2 == 3)
                    {
                        FieldServiceGroupMissingOverseerAssistant3 = group;
                        FieldServiceGroupMissingOverseerAssistant3Display = " " + group.Name;
                    }
                    else if (count2 == 4)
                    {
                        FieldServiceGroupMissingOverseerAssistant4 = group;
                        FieldServiceGroupMissingOverseerAssistant4Display = " " + group.Name;
                    }
                    else if (count2 == 5)
                    {
                        FieldServiceGroupMissingOverseerAssistant5 = group;
                        FieldServiceGroupMissingOverseerAssistant5Display = " " + group.Name;
                    }
                    else if (count2 == 6)
                    {
                        FieldServiceGroupMissingOverseerAssistant6 = group;
                        FieldServiceGroupMissingOverseerAssistant6Display = " " + group.Name;
                    }
                    else if (count2 == 7)
                    {
                        FieldServiceGroupMissingOverseerAssistant6Display += "...";
                    }
                }
            }

            if (count > 0)
            {
                // The summary text appears only when at least one person lacks a group.
                PublishersNotAssignedGroupDisplay = count.ToString() + " " + _nwsDataObject.ProgramUI.PersonsNotAssignedGroup;
            }

            if (count2 > 0)
            {
                // Likewise, this summary appears only when at least one group was flagged.
                FieldServiceGroupsMissingOverseerAssistantDisplay = count2.ToString() + " " + _nwsDataObject.ProgramUI.FieldServiceGroupsMissingOverseerAssistant;
            }
        }
    }
}
