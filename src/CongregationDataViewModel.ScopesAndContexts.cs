/*
 * Small private holder classes each keep the values that one operation on the congregation view
 * model needs, and expose them as instance methods used as predicates and callbacks over the view
 * model's collections. Most follow a few shapes: id matchers that compare one stored id with an
 * item's ID; upsert scopes that find an item by ID, pass the old and new item to
 * DiagnosticLogHelper.RecordReplacement, then overwrite it in place or append it; add scopes that
 * append one stored item; and failure scopes that wrap a stored exception in a
 * FailureResult2<JObject>. The public fields must be set before a method is handed out, because
 * the methods read them when called, not when created. A few hold real logic: date-window filters
 * for congregation events, away periods and duties, and a batch merge of many apartments in one
 * pass.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MicroMvvm;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;

public sealed partial class CongregationDataViewModel : ObservableObject
{
    private sealed partial class DataContextHolder
    {
        /// <summary>
        /// Replaces the request whose DocumentID equals DataContext's, or appends DataContext when
        /// none matches. The change handler is moved from the old item to the new one before the
        /// swap, so the item leaving the list no longer calls OnRequestFileChanged and the one
        /// entering it does.
        /// </summary>
        internal void UpsertSpeakerRequest()
        {
            var existing = Owner.PublicSpeakerRequests1.FirstOrDefault(MatchesDocumentId);
            if (existing != null)
            {
                existing.PropertyChanged -= Owner.OnRequestFileChanged;
            }
            DataContext.PropertyChanged += Owner.OnRequestFileChanged;
            if (existing != null)
            {
                // Writing through the indexer keeps the request at its old position instead of
                // moving it to the end of the list.
                Owner.PublicSpeakerRequests1[Owner.PublicSpeakerRequests1.IndexOf(existing)] = DataContext;
                return;
            }
            Owner.PublicSpeakerRequests1.Add(DataContext);
        }

        internal bool MatchesDocumentId(PublicSpeakerRequestItem item)
        {
            return item.DocumentID == DataContext.DocumentID;
        }
    }

    /// <summary>
    /// Carries a territory area to upsert, plus the flag that CanExecute wraps in a
    /// SharedValue&lt;bool&gt;.
    /// </summary>
    private sealed class AreaSaveState
    {
        public bool IsEnabled;
        public CongregationDataViewModel Owner;
        public TerritoryArea Area;

        internal object CanExecute()
        {
            return new SharedValue<bool>(IsEnabled);
        }

        /// <summary>
        /// RecordReplacement receives null as its first argument when no area shares the ID, so it
        /// sees plain additions too. Example: areas with IDs [3, 8] and Area.ID 8 give index 1,
        /// which is overwritten; Area.ID 12 finds nothing and is appended as a third item.
        /// </summary>
        internal void UpsertTerritoryArea()
        {
            var existing = Owner.TerritoryAreas.FirstOrDefault(MatchesAreaId);
            // IndexOf runs only when a match was found, so -1 is left to mean the add case tested
            // below.
            var existingIndex = existing != null ? Owner.TerritoryAreas.IndexOf(existing) : -1;
            DiagnosticLogHelper.RecordReplacement(existing, Area);
            if (existingIndex != -1)
            {
                Owner.TerritoryAreas[existingIndex] = Area;
                return;
            }
            Owner.TerritoryAreas.Add(Area);
        }

        internal bool MatchesAreaId(TerritoryArea area)
        {
            return area.ID == Area.ID;
        }
    }

    /// <summary>
    /// Selects congregation events for one language group relative to the week that begins at
    /// WeekStart; both filters compare calendar dates only, so the time part of WeekStart is
    /// ignored.
    /// </summary>
    private sealed class CongregationEventFilter
    {
        public int LanguageGroupId;
        public CongregationDataViewModel Owner;
        public DateTime WeekStart;

        internal bool MatchesLanguageGroupWeek(CongregationEvent congregationEvent)
        {
            // Only circuit overseer visits of this language group that have a start date can
            // match; all other events are rejected before any date work.
            if (congregationEvent.Type != EventTypes.CircuitOverseerVisit
                || congregationEvent.LanguageGroupID != LanguageGroupId
                || !congregationEvent.StartDate.HasValue)
            {
                return false;
            }

            // The visit's midweek meeting activity supplies the meeting day when one exists;
            // otherwise the next Tuesday from the start date, as computed by GetNextWeekday,
            // stands in for it.
            var activity = PublicSpeakerSharing.COVisitScheduleViewModel.FindMeetingActivity(Owner, congregationEvent, COVisitMeetingTypes.LifeAndMinistryMeeting);
            DateTime meetingDate = activity == null
                ? HelperMethods.GetNextWeekday(congregationEvent.StartDate.Value, DayOfWeek.Tuesday)
                : activity.DateAndTime.Date;

            // An event with no end date is treated as lasting only its start day.
            var lastDay = congregationEvent.EndDate ?? congregationEvent.StartDate.Value;
            // A derived meeting day after the visit has ended means the meeting falls outside the
            // visit, so the event does not count for any week.
            if (meetingDate.Date > lastDay.Date)
            {
                return false;
            }

            // A Sunday meeting date is moved forward one day before the Monday-of-week lookup, so
            // the lookup starts from that Monday rather than from the Sunday.
            var weekDay = meetingDate.DayOfWeek == DayOfWeek.Sunday ? meetingDate.AddDays(1d) : meetingDate;
            return HelperMethods.GetMondayOfWeek(weekDay).Date == WeekStart.Date;
        }

        /// <summary>
        /// Matches this language group's events of any type except circuit overseer visit, service
        /// overseer visit, Other and None, whose start date lies from WeekStart through four days
        /// later, both ends included.
        /// </summary>
        internal bool IsWithinNextFiveDays(CongregationEvent congregationEvent)
        {
            if (congregationEvent.LanguageGroupID == LanguageGroupId
                && congregationEvent.Type != EventTypes.CircuitOverseerVisit
                && congregationEvent.Type != EventTypes.Other
                && congregationEvent.Type != EventTypes.ServiceOverseerVisit
                && congregationEvent.Type != EventTypes.None
                && congregationEvent.StartDate.HasValue
                && congregationEvent.StartDate.Value.Date >= WeekStart.Date)
            {
                // Example: with WeekStart on a Monday, events starting Monday to Friday pass and a
                // Saturday start fails; the earlier check has already rejected starts before
                // Monday.
                return congregationEvent.StartDate.Value.Date <= WeekStart.AddDays(4d).Date;
            }
            return false;
        }
    }

    /// <summary>
    /// Keeps an exception so CaptureFailureResult can turn it into a FailureResult2&lt;JObject&gt;
    /// through DiagnosticLogHelper.CaptureFailure; every exception holder below has this same
    /// single method.
    /// </summary>
    private sealed class FailureCaptureScope11
    {
        public Exception Failure;

        internal object CaptureFailureResult()
        {
            return new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(Failure));
        }
    }

    /// <summary>
    /// Upserts one device, keyed on Device.ID, using the same find, record, then replace-or-append
    /// steps as the area upsert.
    /// </summary>
    private sealed class DeviceUpdateContext
    {
        public CongregationDataViewModel Owner;
        public Device Device;

        internal void UpsertDevice()
        {
            var existing = Owner.Devices.FirstOrDefault(MatchesDeviceId);
            var existingIndex = existing != null ? Owner.Devices.IndexOf(existing) : -1;
            DiagnosticLogHelper.RecordReplacement(existing, Device);
            if (existingIndex != -1)
            {
                Owner.Devices[existingIndex] = Device;
                return;
            }
            Owner.Devices.Add(Device);
        }

        internal bool MatchesDeviceId(Device device)
        {
            return device.ID == Device.ID;
        }
    }

    /// <summary>
    /// Appends the template without checking whether one with the same ID is already present;
    /// EmailTemplateUpsertScope is the keyed variant.
    /// </summary>
    private sealed class EmailTemplateAddScope
    {
        public EmailTemplate Template;
        public CongregationDataViewModel Owner;

        internal void AddEmailTemplate()
        {
            Owner.EmailTemplates.Add(Template);
        }
    }

    private sealed class PersonAssignmentScope
    {
        public Person Person;
        public Func<Assignment, bool> UpcomingPartFilter;
        public Func<Assignment, bool> UpcomingAwayTalkFilter;

        /// <summary>
        /// Upcoming local public talks for this person, matched on either of the person's ids.
        /// </summary>
        internal bool IsUpcomingPart(Assignment assignment)
        {
            // The date is compared with the full current time, not today's date, so an assignment
            // whose Date is today at 00:00 already counts as past once the day has begun.
            return Person.MatchesPersonIDOrID(assignment.UserID) && assignment.Type == AssignmentTypes.LocalPublicTalk && assignment.Date > DateTime.Now;
        }

        /// <summary>
        /// Same rule as IsUpcomingPart, applied to away public talks instead of local ones.
        /// </summary>
        internal bool IsUpcomingAwayTalk(Assignment assignment)
        {
            return Person.MatchesPersonIDOrID(assignment.UserID) && assignment.Type == AssignmentTypes.AwayPublicTalk && assignment.Date > DateTime.Now;
        }

        internal bool IsSamePerson(SharedPerson sharedPerson)
        {
            // A shared person matches when its ID equals either of the person's two ids, as
            // decided by MatchesPersonIDOrID.
            return Person.MatchesPersonIDOrID(sharedPerson.ID);
        }
    }

    /// <summary>
    /// Carries the id of an apartment to find; the match compares that id with the apartment's own
    /// ID only.
    /// </summary>
    private sealed class ApartmentDeleteContext
    {
        public int ApartmentId;

        internal bool MatchesApartmentId(TerritoryAddressApartment apartment)
        {
            return apartment.ID == ApartmentId;
        }
    }

    /// <summary>
    /// Carries the id of a duty to find by exact ID.
    /// </summary>
    private sealed class DeleteDutyContext
    {
        public int DutyId;

        internal bool MatchesDutyId(Duty duty)
        {
            return duty.ID == DutyId;
        }
    }

    /// <summary>
    /// Carries an area id used to look up one territory area.
    /// </summary>
    private sealed class AreaNameLookup
    {
        public int AreaId;

        internal bool MatchesAreaId(TerritoryArea area)
        {
            return area.ID == AreaId;
        }
    }

    /// <summary>
    /// Upserts a circuit overseer visit activity keyed on its ID; CanExecute wraps IsNew in a
    /// SharedValue&lt;bool&gt;.
    /// </summary>
    private sealed class COVisitActivityUpsertScope
    {
        public bool IsNew;
        public CongregationDataViewModel Owner;
        public COVisitActivity Activity;

        internal object CanExecute()
        {
            return new SharedValue<bool>(IsNew);
        }

        internal void UpsertCoVisitActivity()
        {
            var existing = Owner.COVisitActivities.FirstOrDefault(MatchesActivityId);
            var existingIndex = existing != null ? Owner.COVisitActivities.IndexOf(existing) : -1;
            DiagnosticLogHelper.RecordReplacement(existing, Activity);
            if (existingIndex != -1)
            {
                Owner.COVisitActivities[existingIndex] = Activity;
                return;
            }
            Owner.COVisitActivities.Add(Activity);
        }

        internal bool MatchesActivityId(COVisitActivity activity)
        {
            return activity.ID == Activity.ID;
        }
    }

    private sealed class FailureCaptureScope10
    {
        public Exception Failure;

        internal object CaptureFailureResult()
        {
            return new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(Failure));
        }
    }

    /// <summary>
    /// Finds a local need by exact ID.
    /// </summary>
    private sealed class LocalNeedIdFilter
    {
        public int LocalNeedId;

        internal bool MatchesLocalNeedId(LocalNeed localNeed)
        {
            return localNeed.ID == LocalNeedId;
        }
    }

    /// <summary>
    /// Finds a family by exact ID.
    /// </summary>
    private sealed class FamilyIdFilter
    {
        public int FamilyId;

        internal bool MatchesFamilyId(Family family)
        {
            return family.ID == FamilyId;
        }
    }

    private sealed class AutomaticTaskRemoveContext
    {
        public int TaskId;
        public CongregationDataViewModel Owner;
        public TaskAutomatic Task;

        /// <summary>
        /// The lookup uses the stored TaskId, while RemoveAutomaticTask removes the stored Task
        /// instance; both fields have to be set for the pair to act on the same task.
        /// </summary>
        internal bool MatchesTaskId(TaskAutomatic task)
        {
            return task.ID == TaskId;
        }

        internal void RemoveAutomaticTask()
        {
            // The stored object is passed to Remove, so the collection's own equality decides
            // which entry goes; when nothing matches, the collection is left as it was.
            Owner.TasksAutomatic.Remove(Task);
        }
    }

    private sealed class EmailTemplateUpsertScope
    {
        public bool IsNew;
        public CongregationDataViewModel Owner;
        public EmailTemplate Template;

        internal object CanExecute()
        {
            return new SharedValue<bool>(IsNew);
        }

        /// <summary>
        /// Keyed on Template.ID: an existing template with that ID is overwritten at its index,
        /// otherwise Template is appended.
        /// </summary>
        internal void UpsertEmailTemplate()
        {
            var existing = Owner.EmailTemplates.FirstOrDefault(MatchesTemplateId);
            var existingIndex = existing != null ? Owner.EmailTemplates.IndexOf(existing) : -1;
            DiagnosticLogHelper.RecordReplacement(existing, Template);
            if (existingIndex != -1)
            {
                Owner.EmailTemplates[existingIndex] = Template;
                return;
            }
            Owner.EmailTemplates.Add(Template);
        }

        internal bool MatchesTemplateId(EmailTemplate template)
        {
            return template.ID == Template.ID;
        }
    }

    /// <summary>
    /// Appends one campaign to TerritoryCampaigns with no duplicate check.
    /// </summary>
    private sealed class CampaignImportState
    {
        public TerritoryCampaign Campaign;
        public CongregationDataViewModel Owner;

        internal void AddTerritoryCampaign()
        {
            Owner.TerritoryCampaigns.Add(Campaign);
        }
    }

    /// <summary>
    /// Finds a public witnessing location by exact ID.
    /// </summary>
    private sealed class LocationDeleteState
    {
        public int LocationId;

        internal bool MatchesLocationId(PublicWitnessingLocation location)
        {
            return location.ID == LocationId;
        }
    }

    private sealed class AwayPeriodUpsertScope
    {
        public bool IsNew;
        public CongregationDataViewModel Owner;
        public AwayPeriod Period;

        internal object CanExecute()
        {
            return new SharedValue<bool>(IsNew);
        }

        /// <summary>
        /// Away periods are matched on their own ID, not on PersonID, so one person may hold
        /// several periods side by side.
        /// </summary>
        internal void UpsertAwayPeriod()
        {
            var existing = Owner.AwayPeriods.FirstOrDefault(MatchesPeriodId);
            var existingIndex = existing != null ? Owner.AwayPeriods.IndexOf(existing) : -1;
            DiagnosticLogHelper.RecordReplacement(existing, Period);
            if (existingIndex != -1)
            {
                Owner.AwayPeriods[existingIndex] = Period;
                return;
            }
            Owner.AwayPeriods.Add(Period);
        }

        internal bool MatchesPeriodId(AwayPeriod period)
        {
            return period.ID == Period.ID;
        }
    }

    private sealed class StatusLoadScope
    {
        public FirestoreSharingService Service;

        internal System.Threading.Tasks.Task<(SharingRequestStates, string)> LoadStatusAsync()
        {
            // Passes null and false to SubmitCircuitAsync and hands back its task unawaited; the
            // caller receives the state and the text when it awaits.
            return Service.SubmitCircuitAsync(null, false);
        }
    }

    private sealed class RequestIdContext
    {
        public int Id;

        /// <summary>
        /// The same Id is tested against both request types, so one instance can find the stored
        /// request and its list item with the same number.
        /// </summary>
        internal bool MatchesRequestId(PublicSpeakerRequest request)
        {
            return request.ID == Id;
        }

        internal bool MatchesSpeakerRequestId(PublicSpeakerRequestItem request)
        {
            return request.ID == Id;
        }
    }

    private sealed class FailureCaptureScope3
    {
        public Exception Failure;

        internal object CaptureFailureResult()
        {
            return new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(Failure));
        }
    }

    private sealed class ExceptionCapture
    {
        public Exception Failure;

        internal object CaptureFailureResult()
        {
            return new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(Failure));
        }
    }

    /// <summary>
    /// Appends one role to Roles with no duplicate check.
    /// </summary>
    private sealed class RoleAddScope
    {
        public Role Role;
        public CongregationDataViewModel Owner;

        internal void AddRole()
        {
            Owner.Roles.Add(Role);
        }
    }

    /// <summary>
    /// Finds an emergency contact by exact ID.
    /// </summary>
    private sealed class EmergencyContactIdCandidate
    {
        public int Id;

        internal bool MatchesContactId(EmergencyContact contact)
        {
            return contact.ID == Id;
        }
    }

    private sealed class ScheduleSaveContext
    {
        public bool IsNew;
        public CongregationDataViewModel Owner;
        public Schedule Schedule;

        internal object CanExecute()
        {
            return new SharedValue<bool>(IsNew);
        }

        /// <summary>
        /// Schedules are keyed on their ID; a match is overwritten at its index, otherwise the
        /// schedule is appended.
        /// </summary>
        internal void UpsertSchedule()
        {
            var existing = Owner.Schedules.FirstOrDefault(MatchesScheduleId);
            var existingIndex = existing != null ? Owner.Schedules.IndexOf(existing) : -1;
            DiagnosticLogHelper.RecordReplacement(existing, Schedule);
            if (existingIndex != -1)
            {
                Owner.Schedules[existingIndex] = Schedule;
                return;
            }
            Owner.Schedules.Add(Schedule);
        }

        internal bool MatchesScheduleId(Schedule schedule)
        {
            return schedule.ID == Schedule.ID;
        }
    }

    private sealed class CLMAssignmentFilter
    {
        public CLMSchedule Schedule;
        public PartTypes PartType;

        internal bool MatchesScheduleAssignment(CLMAssignment assignment)
        {
            // A CLM assignment matches when its calendar date, part type and language group all
            // equal the schedule's; the times of day on either date are ignored.
            return assignment.Date.Date == Schedule.Date.Date && assignment.PartType == PartType && assignment.LanguageGroupID == Schedule.LanguageGroupID;
        }
    }

    private sealed class DisplayNameContext
    {
        public int TerritoryId;

        internal bool MatchesTerritoryId(Territory territory)
        {
            // Finds the territory whose ID equals TerritoryId.
            return territory.ID == TerritoryId;
        }
    }

    private sealed class PersonIdFilter
    {
        public int PersonId;

        internal bool MatchesPersonId(Person person)
        {
            // Unlike a plain ID test, this matches a person whose ID or PersonID form equals
            // PersonId, as MatchesPersonIDOrID decides.
            return person.MatchesPersonIDOrID(PersonId);
        }
    }

    private sealed class FailureCaptureScope5
    {
        public Exception Failure;

        internal object CaptureFailureResult()
        {
            return new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(Failure));
        }
    }

    private sealed class CircuitIdContext
    {
        public string CircuitId;

        internal bool MatchesCircuitId(Circuit circuit)
        {
            // String == compares ordinally and is case-sensitive, and a null CircuitId matches
            // only a circuit whose ID is also null.
            return circuit.ID == CircuitId;
        }
    }

    private sealed class FieldServiceLocationIdFilter
    {
        public int LocationId;

        internal bool MatchesLocationId(FieldServiceLocation location)
        {
            // Finds a field service location by exact ID.
            return location.ID == LocationId;
        }
    }

    private sealed class PersonDeleteContext
    {
        public int PersonId;
        public Person Person;
        public Func<PublisherReport, bool> PublisherReportFilter;
        public Func<EmergencyContact, bool> EmergencyContactFilter;
        public Func<AwayPeriod, bool> AwayPeriodFilter;

        internal bool MatchesPersonId(Person person)
        {
            // The person itself is found by its ID alone, while the three related-record filters
            // below accept either of the stored Person's ids.
            return person.ID == PersonId;
        }

        /// <summary>
        /// Selects publisher reports whose PersonID refers to the stored Person by either id.
        /// </summary>
        internal bool MatchesPersonReport(PublisherReport report)
        {
            return Person.MatchesPersonIDOrID(report.PersonID);
        }

        internal bool MatchesPersonContact(EmergencyContact contact)
        {
            return Person.MatchesPersonIDOrID(contact.PersonID);
        }

        /// <summary>
        /// Selects away periods belonging to the stored Person; the filter fields above can hold
        /// these methods as delegates.
        /// </summary>
        internal bool MatchesPersonAwayPeriod(AwayPeriod period)
        {
            return Person.MatchesPersonIDOrID(period.PersonID);
        }
    }

    private sealed class FailureCaptureScope8
    {
        public Exception Failure;

        internal object CaptureFailureResult()
        {
            return new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(Failure));
        }
    }

    private sealed class COVisitActivityAddScope
    {
        public COVisitActivity Activity;
        public CongregationDataViewModel Owner;

        internal void AddCoVisitActivity()
        {
            // Appends one activity with no duplicate check; COVisitActivityUpsertScope is the
            // keyed variant.
            Owner.COVisitActivities.Add(Activity);
        }
    }

    private sealed class AssignmentAwayPeriodLookup
    {
        public Assignment Assignment;
        public int PersonId;
        public Person Person;
        public DateTime Date;

        internal bool MatchesOutgoingCongregation(PublicSpeakerCongregation congregation)
        {
            // Finds the public speaker congregation that the stored assignment's outgoing talk
            // refers to.
            return congregation.ID == Assignment.OutgoingTalkCongregationID;
        }

        internal bool MatchesPerson(Person person)
        {
            // Both person matchers compare against PersonId through MatchesPersonIDOrID, so either
            // id form of a person is accepted.
            return person.MatchesPersonIDOrID(PersonId);
        }

        internal bool MatchesPersonByAssignment(Person person)
        {
            return person.MatchesPersonIDOrID(PersonId);
        }

        /// <summary>
        /// True when the period belongs to the stored Person and Date falls within it, both ends
        /// included, comparing dates only. Example: a period from Monday to Wednesday and a Date of
        /// Wednesday at 19:00 gives true, while Thursday gives false.
        /// </summary>
        internal bool IsAwayOnDate(AwayPeriod period)
        {
            if (Person.MatchesPersonIDOrID(period.PersonID) && period.FromDate.Date <= Date.Date)
            {
                return period.ToDate.Date >= Date.Date;
            }
            return false;
        }
    }

    private sealed class FailureCaptureScope4
    {
        public Exception Failure;

        internal object CaptureFailureResult()
        {
            return new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(Failure));
        }
    }

    private sealed class LabelLoadContext
    {
        public TerritoryLabel Label;
        public CongregationDataViewModel Owner;

        internal void AddTerritoryLabel()
        {
            // Appends one label to TerritoryLabels with no duplicate check.
            Owner.TerritoryLabels.Add(Label);
        }
    }

    private sealed class EmergencyContactDeleteContext
    {
        public int ContactId;
        public EmergencyContact Contact;

        internal bool MatchesContactId(EmergencyContact contact)
        {
            return contact.ID == ContactId;
        }

        /// <summary>
        /// Finds the person that the stored contact belongs to, by either of that person's ids.
        /// </summary>
        internal bool MatchesContactPerson(Person person)
        {
            return person.MatchesPersonIDOrID(Contact.PersonID);
        }
    }

    private sealed class DocumentLoadFailureState
    {
        public Exception Failure;

        internal object CaptureFailureResult()
        {
            return new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(Failure));
        }
    }

    private sealed class DeviceNameContext
    {
        public string Token;

        internal bool MatchesDeviceToken(Device device)
        {
            // Ordinal, case-sensitive token comparison; a null Token matches only a device whose
            // Token is also null.
            return device.Token == Token;
        }
    }

    private sealed class AccessCodeFilter
    {
        public string Code;

        internal bool MatchesCode(LanguageInfo language)
        {
            // Language codes are compared ordinally, so codes differing only in letter case do not
            // match.
            return language.Code == Code;
        }
    }

    private sealed class FieldServiceTemplateIdFilter
    {
        public int TemplateId;

        internal bool MatchesTemplateId(FieldServiceTemplate template)
        {
            // Finds a field service template by exact ID.
            return template.ID == TemplateId;
        }
    }

    private sealed class CLMScheduleScope
    {
        public int LanguageGroupId;
        public DateTime Date;
        public CLMSchedule Schedule;

        internal bool MatchesOtherGroup(OtherGroup group)
        {
            return group.ID == LanguageGroupId;
        }

        /// <summary>
        /// A schedule matches on calendar date and language group together, so two groups can each
        /// have a schedule on the same day.
        /// </summary>
        internal bool MatchesScheduleDate(CLMSchedule schedule)
        {
            return schedule.Date.Date == Date.Date && schedule.LanguageGroupID == LanguageGroupId;
        }

        /// <summary>
        /// The three Living matchers find the local need referenced by the stored schedule's first,
        /// second and third living part.
        /// </summary>
        internal bool MatchesLiving1Need(LocalNeed localNeed)
        {
            return localNeed.ID == Schedule.Living1LocalNeedsID;
        }

        internal bool MatchesLiving2Need(LocalNeed localNeed)
        {
            return localNeed.ID == Schedule.Living2LocalNeedsID;
        }

        internal bool MatchesLiving3Need(LocalNeed localNeed)
        {
            return localNeed.ID == Schedule.Living3LocalNeedsID;
        }
    }

    private sealed class OtherGroupUpdateContext
    {
        public bool IsNew;
        public CongregationDataViewModel Owner;
        public OtherGroup Group;

        internal object CanExecute()
        {
            return new SharedValue<bool>(IsNew);
        }

        /// <summary>
        /// Other groups are keyed on their ID; a match is overwritten in place, otherwise the group
        /// is appended.
        /// </summary>
        internal void UpsertOtherGroup()
        {
            var existing = Owner.OtherGroups.FirstOrDefault(MatchesGroupId);
            var existingIndex = existing != null ? Owner.OtherGroups.IndexOf(existing) : -1;
            DiagnosticLogHelper.RecordReplacement(existing, Group);
            if (existingIndex != -1)
            {
                Owner.OtherGroups[existingIndex] = Group;
                return;
            }
            Owner.OtherGroups.Add(Group);
        }

        internal bool MatchesGroupId(OtherGroup group)
        {
            return group.ID == Group.ID;
        }
    }

    private sealed class LabelIdCandidate
    {
        public int LabelId;

        internal bool MatchesLabelId(TerritoryLabel label)
        {
            // Finds a territory label by exact ID.
            return label.ID == LabelId;
        }
    }

    private sealed class ApartmentUpdateContext
    {
        public bool IsNew;
        public CongregationDataViewModel Owner;
        public TerritoryAddressApartment Apartment;

        internal object CanExecute()
        {
            return new SharedValue<bool>(IsNew);
        }

        /// <summary>
        /// Apartments are keyed on their ID; a match is overwritten at its index, otherwise the
        /// apartment is appended. For many apartments at once, ApartmentBatchContext avoids a scan
        /// per item.
        /// </summary>
        internal void UpsertApartment()
        {
            var existing = Owner.TerritoryAddressApartments.FirstOrDefault(MatchesApartmentId);
            var existingIndex = existing != null ? Owner.TerritoryAddressApartments.IndexOf(existing) : -1;
            DiagnosticLogHelper.RecordReplacement(existing, Apartment);
            if (existingIndex != -1)
            {
                Owner.TerritoryAddressApartments[existingIndex] = Apartment;
                return;
            }
            Owner.TerritoryAddressApartments.Add(Apartment);
        }

        internal bool MatchesApartmentId(TerritoryAddressApartment apartment)
        {
            return apartment.ID == Apartment.ID;
        }
    }

    private sealed class GroupWeekendGenerator
    {
        public OtherGroup Group;
        public DateTime Date;
        public Func<WeekendMeetingSchedule, bool> ScheduleFilter;

        internal bool MatchesWeekendSchedule(WeekendMeetingSchedule schedule)
        {
            // A weekend schedule's ID is built from the date, formatted with a resolved pattern
            // under the invariant culture so the result does not change with the user's locale,
            // followed by a resolved separator and the group's ID; the match is an exact string
            // comparison.
            return schedule.ID == Date.ToString(StringResolver.GetString(-280908510), CultureInfo.InvariantCulture) + StringResolver.GetString(-280913405) + Group.ID.ToString();
        }
    }

    private sealed class TerritoryIdFilter2
    {
        public int TerritoryId;

        internal bool MatchesTerritoryId(Territory territory)
        {
            // Finds the territory whose ID equals TerritoryId.
            return territory.ID == TerritoryId;
        }
    }

    private sealed class PublisherReportSaveContext
    {
        public bool IsNew;
        public PublisherReport Report;
        public CongregationDataViewModel Owner;

        internal object CanExecute()
        {
            return new SharedValue<bool>(IsNew);
        }

        internal object CreateReportKey()
        {
            // Builds a record of a resolved label with the report's ID, PersonID and Date.
            return new PersonChangeRecord<string, long, int, DateTime>(StringResolver.GetString(-280910226), Report.ID, Report.PersonID, Report.Date);
        }

        internal void UpsertPublisherReport()
        {
            // Reports are keyed on their own ID, so a second report for the same person and date
            // is added, not merged.
            var existing = Owner.PublisherReports.FirstOrDefault(MatchesReportId);
            var existingIndex = existing != null ? Owner.PublisherReports.IndexOf(existing) : -1;
            DiagnosticLogHelper.RecordReplacement(existing, Report);
            if (existingIndex != -1)
            {
                Owner.PublisherReports[existingIndex] = Report;
                return;
            }
            Owner.PublisherReports.Add(Report);
        }

        internal bool MatchesReportId(PublisherReport report)
        {
            return report.ID == Report.ID;
        }
    }

    private sealed class OtherGroupIdFilter
    {
        public int GroupId;

        internal bool MatchesGroupId(OtherGroup group)
        {
            // Finds an other group by exact ID.
            return group.ID == GroupId;
        }
    }

    private sealed class ApartmentBatchContext
    {
        public CongregationDataViewModel Owner;
        public IReadOnlyList<TerritoryAddressApartment> Apartments;

        /// <summary>
        /// Merges a batch into TerritoryAddressApartments in one pass: each incoming apartment
        /// replaces the entry with the same ID, or is appended when there is none. Example: list
        /// IDs [5, 7] and batch [7, 9, 9] overwrite index 1, append the first 9 at index 2, then
        /// overwrite index 2 with the second 9.
        /// </summary>
        internal void SyncApartments()
        {
            // The ID-to-index map is built once, so each batch item is placed by a map lookup
            // instead of a scan of the list; when IDs repeat in the list, the last index wins.
            var indexById = new Dictionary<int, int>(Owner.TerritoryAddressApartments.Count);
            for (int index = 0; index < Owner.TerritoryAddressApartments.Count; index++)
            {
                indexById[Owner.TerritoryAddressApartments[index].ID] = index;
            }

            foreach (var apartment in Apartments)
            {
                // Removing the handler before adding it leaves a single subscription whether or
                // not the apartment was already wired.
                apartment.PropertyChanged -= Owner.PropertyChangeHandler42;
                DiagnosticLogHelper.RememberRecord(apartment);
                apartment.PropertyChanged += Owner.PropertyChangeHandler42;

                int existingIndex;
                if (indexById.TryGetValue(apartment.ID, out existingIndex))
                {
                    DiagnosticLogHelper.RecordReplacement(Owner.TerritoryAddressApartments[existingIndex], apartment);
                    Owner.TerritoryAddressApartments[existingIndex] = apartment;
                }
                else
                {
                    DiagnosticLogHelper.RecordReplacement(null, apartment);
                    // The new index is recorded before the append, while Count still equals the
                    // slot being filled, so a later batch item with the same ID replaces this one
                    // instead of appending again.
                    indexById[apartment.ID] = Owner.TerritoryAddressApartments.Count;
                    Owner.TerritoryAddressApartments.Add(apartment);
                }
            }
        }
    }

    private sealed class PublicSpeakerRequestIdFilter
    {
        public int RequestId;

        internal bool MatchesRequestId(PublicSpeakerRequest request)
        {
            // Finds a public speaker request by exact ID.
            return request.ID == RequestId;
        }
    }

    private sealed class CongregationAppErrorCapture
    {
        public Exception Failure;

        internal object CaptureFailureResult()
        {
            return new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(Failure));
        }
    }

    private sealed class PersonContactContext
    {
        public int PersonId;

        internal bool MatchesPersonId(Person person)
        {
            // Finds a person by either of their ids.
            return person.MatchesPersonIDOrID(PersonId);
        }
    }

    private sealed class WeekendLoadContext
    {
        public WeekendMeetingSchedule Schedule;
        public CongregationDataViewModel Owner;

        internal void AddWeekendMeetingSchedule()
        {
            // Appends one weekend schedule with no duplicate check.
            Owner.WeekendMeetingSchedules.Add(Schedule);
        }
    }

    private sealed class RemoveSharedPersonContext
    {
        public int Id;

        internal bool MatchesSharedPersonId(SharedPerson sharedPerson)
        {
            // Finds a shared person by exact ID.
            return sharedPerson.ID == Id;
        }
    }

    private sealed class DutyUpsertScope
    {
        public bool IsNew;
        public CongregationDataViewModel Owner;
        public Duty Duty;
        public Func<Duty, bool> DutyFilter;

        internal object CanExecute()
        {
            return new SharedValue<bool>(IsNew);
        }

        /// <summary>
        /// Duties are keyed on their ID; a match is overwritten in place, otherwise the duty is
        /// appended.
        /// </summary>
        internal void UpsertDuty()
        {
            var existing = Owner.Duties.FirstOrDefault(MatchesDutyId);
            var existingIndex = existing != null ? Owner.Duties.IndexOf(existing) : -1;
            DiagnosticLogHelper.RecordReplacement(existing, Duty);
            if (existingIndex != -1)
            {
                Owner.Duties[existingIndex] = Duty;
                return;
            }
            Owner.Duties.Add(Duty);
        }

        internal bool MatchesDutyId(Duty duty)
        {
            return duty.ID == Duty.ID;
        }

        /// <summary>
        /// Finds other duties, those with a different ID, for the same maintenance task on the same
        /// calendar date as the stored duty; the stored duty itself never matches.
        /// </summary>
        internal bool MatchesSameMaintenanceDay(Duty duty)
        {
            if (duty.MaintenanceTaskID == Duty.MaintenanceTaskID && duty.ID != Duty.ID)
            {
                return duty.Date.Date == Duty.Date.Date;
            }
            return false;
        }

        internal bool MatchesCustomRole(Role role)
        {
            // Finds the role the stored duty names as its custom schedule role.
            return role.ID == Duty.CustomScheduleRoleID;
        }
    }

    private sealed class FailureCaptureScope8b
    {
        public Exception Failure;

        internal object CaptureFailureResult()
        {
            return new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(Failure));
        }
    }

    private sealed class FailureCaptureScope9
    {
        public Exception Failure;

        internal object CaptureFailureResult()
        {
            return new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(Failure));
        }
    }

    private sealed class FamilyDeleteContext
    {
        public int FamilyId;
        public Func<Person, bool> FamilyMemberFilter;

        internal bool MatchesFamilyId(Family family)
        {
            return family.ID == FamilyId;
        }

        internal bool MatchesFamilyMember(Person person)
        {
            // The FamilyID > 0 test keeps people with no family from matching, even when FamilyId
            // is zero.
            return person.FamilyID > 0 && person.FamilyID == FamilyId;
        }
    }

    private sealed class LabelSaveContext
    {
        public bool IsNew;
        public CongregationDataViewModel Owner;
        public TerritoryLabel Label;

        internal object CanExecute()
        {
            return new SharedValue<bool>(IsNew);
        }

        internal void UpsertTerritoryLabel()
        {
            var existing = Owner.TerritoryLabels.FirstOrDefault(MatchesLabelId);
            var existingIndex = existing != null ? Owner.TerritoryLabels.IndexOf(existing) : -1;
            DiagnosticLogHelper.RecordReplacement(existing, Label);
            if (existingIndex != -1)
            {
                Owner.TerritoryLabels[existingIndex] = Label;
                return;
            }
            Owner.TerritoryLabels.Add(Label);
        }

        /// <summary>
        /// Labels are keyed on their ID; a match is overwritten in place, otherwise the label is
        /// appended.
        /// </summary>
        internal bool MatchesLabelId(TerritoryLabel label)
        {
            return label.ID == Label.ID;
        }
    }

    private sealed class LocationIdState
    {
        public int LocationId;
        public Func<WitnessingSlot, bool> ShiftFilter;

        /// <summary>
        /// A location matches when its own ID equals LocationId; otherwise it matches when any of
        /// its shifts has that ID.
        /// </summary>
        internal bool HasMatchingLocationOrShift(PublicWitnessingLocation location)
        {
            if (location.ID != LocationId)
            {
                // The shift predicate is created on first use and kept in ShiftFilter, so one
                // delegate is reused for every location checked.
                return location.PublicWitnessingShifts.Any(ShiftFilter ?? (ShiftFilter = MatchesShiftId));
            }
            return true;
        }

        internal bool MatchesShiftId(WitnessingSlot slot)
        {
            return slot.ID == LocationId;
        }
    }

    private sealed partial class AssignmentFailureContext
    {
        public Exception Failure;
    }
}
