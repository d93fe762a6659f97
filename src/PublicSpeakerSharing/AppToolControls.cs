/*
 * Builds lists of people to contact: those holding prisoner phone contact duties in a week, those
 * combined with people from weekly assignments, and people responsible for territories not
 * completed within the overdue period, all drawn from the shared appContext data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

namespace PublicSpeakerSharing {
    internal sealed partial class AppToolControls {
        #region Private Instance Fields
        /// <summary>
        /// Source of every list read here: duties, territory assignments, persons and the overdue
        /// period.
        /// </summary>
        private readonly CongregationDataViewModel appContext;
        #endregion
        #region Private Instance Methods
        private List<Person> GetDutyPersonsForWeek(DateTime dateTime) {
            // The window runs from dateTime up to midnight six days after its date, so a week is
            // seven calendar days.
            DateTime endWeek = dateTime.Date.AddDays(6);
            List<Person> result = new List<Person>();
            foreach (Duty duty in appContext.DutiesList.Where(u => u.Duty_Specific == DutiesSpecific.PrisonerPhoneContact && u.Date >= dateTime && u.Date <= endWeek)) {
                // A duty whose person name is already among an added person's email addresses is
                // skipped, so one person is added once however many duties they hold.
                if (!result.Any(x => x.EmailAddresses.Contains(duty.Duty_PersonName))) {
                    Person person = appContext.EmailToPersonsAssignFilter.FirstOrDefault(x => duty.Duty_PersonName.Matches(x.EmailAddresses, Utilities.Comparer.ExactMatch));
                    if (person != null) {
                        result.Add(person);
                    }
                }
            }

            return result;
        }
        private List<Person> GetCombinedPersonsForWeek(EmailReportType bltype, DateTime dateTime) {
            List<Person> recordTypePersons = GetPersonsForAssignments(bltype, dateTime);
            List<Person> prisonSpeakers = GetDutyPersonsForWeek(dateTime);
            // Grouping by ID keeps the first entry, so an assignment person wins over a duty
            // person with the same ID, and order follows first appearance.
            return recordTypePersons.Concat(prisonSpeakers).GroupBy(x => x.ID).Select(y => y.First()).ToList();
        }
        private List<Person> GetOverduePersons() {
            List<Person> result = new List<Person>();
            // A territory is overdue once today is past the assigned date plus
            // TerritoriesOverduePeriod months: with a period of 4, one assigned on the 10th
            // becomes overdue from the 11th four months later.
            foreach (TerritoryAssignment record in appContext.TerritoryAssignmentsList.Where(a => a.DateAssigned != null && a.DateCompleted == null && DateTime.Now.Date > a.DateAssigned.Value.AddMonths(appContext.CongregationTerritory.TerritoriesOverduePeriod).Date)) {
                // A publisher assignment takes precedence; only when there is none does the
                // group's overseer stand in.
                if (record.AssignedPublisherID > 0) {
                    Person person = appContext.PersonsListHere.FirstOrDefault(a => a.MatchesPersonIDOrID(record.AssignedPublisherID));
                    if (person != null && !result.Any(o => o.ID == person.ID)) {
                        result.Add(person);
                    }
                } else if (record.AssignedFieldServiceGroupID > 0) {
                    Person person = appContext.PersonsListHere.FirstOrDefault(a => a.FieldServiceGroupID == record.AssignedFieldServiceGroupID && a.GroupResponsibility == GroupResponsibilities.Overseer);
                    if (person != null && !result.Any(a => person.MatchesPersonIDOrID(a.ID))) {
                        result.Add(person);
                    }
                }
            }
            return result;
        }
        #endregion
    }
}
