/*
 * Holds the small state objects that CongregationDataViewModel's operations use as predicates and
 * upsert steps, plus a few view-model methods for autosave, licence start-up and feedback. The ID
 * matchers each store one key and compare it against an item's ID, so they can be passed to LINQ
 * lookups such as FirstOrDefault. Each upsert context holds an Owner and an incoming item. It
 * finds the stored item with the same ID, passes the old and new values to
 * DiagnosticLogHelper.RecordReplacement, and then either overwrites that slot or appends. The
 * CreateResult methods wrap a stored bool in SharedValue<bool>, or a captured exception in
 * FailureResult2<JObject>. Persons and territories get richer matching, covering legacy IDs,
 * timestamps and batch replacement.
 */
using MicroMvvm;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

public sealed partial class CongregationDataViewModel : ObservableObject
{
        private sealed partial class AssignmentFailureContext {
            /// <summary>
            /// Wraps the Failure exception through DiagnosticLogHelper.CaptureFailure into a
            /// FailureResult2&lt;JObject&gt;, the same failure shape the other capture classes
            /// produce.
            /// </summary>
            internal object CreateResult() {
                return new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(Failure));
            }
        }

        /// <summary>
        /// Predicate state for finding a territory campaign whose ID equals CampaignId.
        /// </summary>
        private sealed class CampaignIdMatcher {
            public int CampaignId;
            internal bool IsSameCampaign(TerritoryCampaign campaign) {
                return campaign.ID == CampaignId;
            }
        }

        /// <summary>
        /// Upserts one public witnessing template into the owner's collection, keyed by ID; Result
        /// is only read back through CreateResult and is not set by Upsert.
        /// </summary>
        private sealed class PublicWitnessingTemplateUpserter {
            public bool Result;
            public CongregationDataViewModel Owner;
            public PublicWitnessingTemplate Template;
            internal object CreateResult() {
                return new SharedValue<bool>(Result);
            }
            internal void Upsert() {
                // A linear search by ID; the first match wins, so if the collection holds two
                // items with the same ID, only the earlier one is replaced.
                PublicWitnessingTemplate existing = Owner.PublicWitnessingTemplates.FirstOrDefault(IsSameTemplate);
                // The index comes from IndexOf on the found instance rather than from a second ID
                // search, so it points at exactly the element FirstOrDefault returned.
                int index = existing != null ? Owner.PublicWitnessingTemplates.IndexOf(existing) : -1;
                // Called before the collection changes, with existing set to null when the
                // template is new.
                DiagnosticLogHelper.RecordReplacement(existing, Template);
                // Replacing in place keeps the item's position in the collection and gives a
                // replace rather than a remove-and-add change.
                if (index != -1) {
                    Owner.PublicWitnessingTemplates[index] = Template;
                } else {
                    Owner.PublicWitnessingTemplates.Add(Template);
                }
            }
            internal bool IsSameTemplate(PublicWitnessingTemplate template) {
                return template.ID == Template.ID;
            }
        }

        /// <summary>
        /// Same ID-keyed upsert pattern as the template upserter, applied to the owner's field
        /// service groups.
        /// </summary>
        private sealed class FieldServiceGroupUpserter {
            public bool Result;
            public CongregationDataViewModel Owner;
            public FieldServiceGroup Group;
            internal object CreateResult() {
                return new SharedValue<bool>(Result);
            }
            internal void Upsert() {
                FieldServiceGroup existing = Owner.FieldServiceGroups.FirstOrDefault(IsSameGroup);
                int index = existing != null ? Owner.FieldServiceGroups.IndexOf(existing) : -1;
                DiagnosticLogHelper.RecordReplacement(existing, Group);
                if (index != -1) {
                    Owner.FieldServiceGroups[index] = Group;
                } else {
                    Owner.FieldServiceGroups.Add(Group);
                }
            }
            internal bool IsSameGroup(FieldServiceGroup group) {
                return group.ID == Group.ID;
            }
        }

        /// <summary>
        /// Saves one Person into Owner.Persons, using a matching strategy that depends on
        /// IsLegacyMode. The three Func fields cache the predicate delegates, so each is created at
        /// most once per context.
        /// </summary>
        private sealed class PersonSaveContext {
            public bool Result;
            public CongregationDataViewModel Owner;
            public Person Person;
            public bool IsLegacyMode;
            /// <summary>
            /// Set only by FindMatchingPerson's out parameter; when the ID lookup already found
            /// someone, it keeps whatever value it held before.
            /// </summary>
            public bool IsAmbiguous;
            public Func<Person, bool> MatchById;
            public Func<Person, bool> MatchByLegacyId;
            public Func<Person, bool> MatchByLegacyLink;
            internal object CreateResult() {
                return new SharedValue<bool>(Result);
            }
            /// <summary>
            /// Returns false when the save is skipped, and true after a replace or append. The
            /// return value is not copied into Result.
            /// </summary>
            internal bool Upsert() {
                // The first attempt is always an exact ID match. The `??=`-style expression builds
                // the IsSameId delegate on first use and reuses it afterwards.
                Person existing = Owner.Persons.FirstOrDefault(MatchById ?? (MatchById = new Func<Person, bool>(IsSameId)));
                if (IsLegacyMode) {
                    if (existing == null) {
                        // The fallback match is only consulted in legacy mode, and only when no
                        // person shares the incoming ID.
                        existing = CongregationDataViewModel.FindMatchingPerson(Owner.Persons, Person, out IsAmbiguous);
                    }
                    // An ambiguous fallback match aborts the whole save, so nothing is replaced,
                    // appended or subscribed.
                    if (IsAmbiguous) {
                        return false;
                    }
                    // An incoming person that is not strictly newer than the stored one is
                    // dropped, so equal timestamps also skip the save.
                    if (existing != null && existing.Timestamp >= Person.Timestamp) {
                        return false;
                    }
                    // Remaps IDs when the stored person remembers the incoming ID as its legacy
                    // ID. Example: stored ID 42 with LegacyPersonID 7, incoming ID 7. Afterwards
                    // the incoming person has LegacyPersonID 7 and ID 42, and it then replaces the
                    // stored record.
                    if (existing != null && existing.LegacyPersonID > 0 && existing.LegacyPersonID == Person.ID) {
                        Person.LegacyPersonID = Person.ID;
                        Person.ID = existing.ID;
                    }
                }
                else {
                    // Outside legacy mode, an incoming person that carries a legacy ID can match a
                    // stored person whose current ID, or whose own legacy ID, equals it.
                    if (existing == null && Person.LegacyPersonID > 0) {
                        existing = Owner.Persons.FirstOrDefault(MatchByLegacyId ?? (MatchByLegacyId = new Func<Person, bool>(IsSameLegacyId)));
                    }
                    // The last resort matches a stored person that lists the incoming ID as its
                    // legacy ID. IDs of 0 or less skip this search.
                    if (existing == null && Person.ID > 0) {
                        existing = Owner.Persons.FirstOrDefault(MatchByLegacyLink ?? (MatchByLegacyLink = new Func<Person, bool>(IsLegacyLinked)));
                    }
                }
                // The owner's handler is attached before the person enters the collection, so
                // changes made after insertion are observed.
                Person.PropertyChanged += Owner.PropertyChangeHandler19;
                int index = existing != null ? Owner.Persons.IndexOf(existing) : -1;
                DiagnosticLogHelper.RecordReplacement(existing, Person);
                // The bounds check also sends the -1 "not found" index to the append branch.
                if (index >= 0 && index < Owner.Persons.Count) {
                    Owner.Persons[index] = Person;
                } else {
                    Owner.Persons.Add(Person);
                }
                return true;
            }
            internal bool IsSameId(Person person) {
                return person.ID == Person.ID;
            }
            internal bool IsSameLegacyId(Person person) {
                // Matches either direction of the legacy link: the stored current ID equals the
                // incoming legacy ID, or both carry the same legacy ID.
                return person.ID == Person.LegacyPersonID || person.LegacyPersonID == Person.LegacyPersonID;
            }
            internal bool IsLegacyLinked(Person person) {
                return person.LegacyPersonID == Person.ID;
            }
        }

        private sealed class MaintenanceTaskIdMatcher {
            public int TaskId;
            internal bool IsSameTask(MaintenanceTask task) {
                return task.ID == TaskId;
            }
        }

        private sealed class EmailTemplateIdMatcher2 {
            public int TemplateId;
            internal bool IsSameTemplate(EmailTemplate template) {
                return template.ID == TemplateId;
            }
        }

        private sealed class LiteratureItemIdFilter {
            public int ItemId;
            internal bool IsSameItem(LiteratureItem item) {
                return item.ID == ItemId;
            }
        }

        private sealed class LiteratureRequestUpserter {
            public bool Result;
            public CongregationDataViewModel Owner;
            public LiteratureRequest Request;
            internal object CreateResult() {
                return new SharedValue<bool>(Result);
            }
            internal void Upsert() {
                LiteratureRequest existing = Owner.LiteratureRequests.FirstOrDefault(IsSameRequest);
                int index = existing != null ? Owner.LiteratureRequests.IndexOf(existing) : -1;
                DiagnosticLogHelper.RecordReplacement(existing, Request);
                if (index != -1) {
                    Owner.LiteratureRequests[index] = Request;
                } else {
                    Owner.LiteratureRequests.Add(Request);
                }
            }
            internal bool IsSameRequest(LiteratureRequest request) {
                return request.ID == Request.ID;
            }
        }

        private sealed class LiteratureRequestIdMatcher {
            public int RequestId;
            internal bool IsSameRequest(LiteratureRequest request) {
                return request.ID == RequestId;
            }
        }

        private sealed class ScheduleIdMatcher {
            public int ScheduleId;
            internal bool IsSameSchedule(Schedule schedule) {
                return schedule.ID == ScheduleId;
            }
        }

        /// <summary>
        /// Matching is delegated to Person.MatchesPersonIDOrID, with PersonId passed as a nullable
        /// int.
        /// </summary>
        private sealed class PersonByIdContext {
            public int PersonId;
            internal bool MatchesPerson(Person person) {
                return person.MatchesPersonIDOrID(new int?(PersonId));
            }
        }

        /// <summary>
        /// Carries two independent keys so one object can supply predicates for both a category
        /// lookup and a territory lookup.
        /// </summary>
        private sealed class CategoryDisplayLookup {
            public int CategoryId;
            public int TerritoryId;
            internal bool IsSameCategory(TerritoryCategory category) {
                return category.ID == CategoryId;
            }
            internal bool IsSameTerritory(Territory territory) {
                return territory.ID == TerritoryId;
            }
        }

        /// <summary>
        /// One stored ID serves as the predicate for both CLM assignments and regular assignments.
        /// </summary>
        private sealed class AssignmentIdMatcher2 {
            public int AssignmentId;
            internal bool IsSameClmAssignment(CLMAssignment assignment) {
                return assignment.ID == AssignmentId;
            }
            internal bool IsSameAssignment(Assignment assignment) {
                return assignment.ID == AssignmentId;
            }
        }

        private sealed class FieldServiceMeetingIdMatcher {
            public int MeetingId;
            internal bool IsSameMeeting(FieldServiceMeeting meeting) {
                return meeting.ID == MeetingId;
            }
        }

        /// <summary>
        /// Same exception-to-FailureResult2&lt;JObject&gt; wrapping as the other capture classes.
        /// </summary>
        private sealed class FailureJsonCapture {
            public Exception Failure;
            internal object CreateResult() {
                return new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(Failure));
            }
        }

        /// <summary>
        /// ID-keyed upsert for field service meetings; it also provides IsMeetingAssignment for
        /// finding the assignments tied to this meeting.
        /// </summary>
        private sealed class FieldServiceMeetingUpserter {
            public bool Result;
            public CongregationDataViewModel Owner;
            public FieldServiceMeeting Meeting;
            public Func<Assignment, bool> MatchAssignment;
            internal object CreateResult() {
                return new SharedValue<bool>(Result);
            }
            internal void Upsert() {
                FieldServiceMeeting existing = Owner.FieldServiceMeetings.FirstOrDefault(IsSameMeeting);
                int index = existing != null ? Owner.FieldServiceMeetings.IndexOf(existing) : -1;
                DiagnosticLogHelper.RecordReplacement(existing, Meeting);
                if (index != -1) {
                    Owner.FieldServiceMeetings[index] = Meeting;
                } else {
                    Owner.FieldServiceMeetings.Add(Meeting);
                }
            }
            internal bool IsSameMeeting(FieldServiceMeeting meeting) {
                return meeting.ID == Meeting.ID;
            }
            /// <summary>
            /// An assignment belongs to the meeting only when all three tests pass: a field-service
            /// type, the same calendar day (times are ignored through .Date), and a
            /// FieldServiceMeetingID equal to the meeting's ID.
            /// </summary>
            internal bool IsMeetingAssignment(Assignment assignment) {
                if (HelperMethods.IsFieldServiceAssignment(assignment.Type)) {
                    if (assignment.Date.Date == Meeting.DateAndTime.Date) {
                        return assignment.FieldServiceMeetingID == Meeting.ID;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// ID-keyed upsert for user tasks in Owner.TasksUser.
        /// </summary>
        private sealed class TaskSaveContext {
            public bool Result;
            public CongregationDataViewModel Owner;
            public UserTask Task;
            internal object CreateResult() {
                return new SharedValue<bool>(Result);
            }
            internal void Upsert() {
                UserTask existing = Owner.TasksUser.FirstOrDefault(IsSameTask);
                int index = existing != null ? Owner.TasksUser.IndexOf(existing) : -1;
                DiagnosticLogHelper.RecordReplacement(existing, Task);
                if (index != -1) {
                    Owner.TasksUser[index] = Task;
                } else {
                    Owner.TasksUser.Add(Task);
                }
            }
            internal bool IsSameTask(UserTask task) {
                return task.ID == Task.ID;
            }
        }

        /// <summary>
        /// ID-keyed upsert for field service locations.
        /// </summary>
        private sealed class FieldServiceLocationUpserter {
            public bool Result;
            public CongregationDataViewModel Owner;
            public FieldServiceLocation Location;
            internal object CreateResult() {
                return new SharedValue<bool>(Result);
            }
            internal void Upsert() {
                FieldServiceLocation existing = Owner.FieldServiceLocations.FirstOrDefault(IsSameLocation);
                int index = existing != null ? Owner.FieldServiceLocations.IndexOf(existing) : -1;
                DiagnosticLogHelper.RecordReplacement(existing, Location);
                if (index != -1) {
                    Owner.FieldServiceLocations[index] = Location;
                } else {
                    Owner.FieldServiceLocations.Add(Location);
                }
            }
            internal bool IsSameLocation(FieldServiceLocation location) {
                return location.ID == Location.ID;
            }
        }

        /// <summary>
        /// Always returns true; when DiagnosticsSender is null nothing is sent. Any exception from
        /// SendDiagnostics propagates to the caller rather than producing false.
        /// </summary>
        public async Task<bool> SendFeedbackAsync() {
            if (DiagnosticsSender != null) {
                await DiagnosticsSender.SendDiagnostics();
            }
            return true;
        }

        /// <summary>
        /// Shares one ID between an Assignment predicate and a CLMAssignment predicate.
        /// </summary>
        private sealed class AssignmentOrClmIdMatcher {
            public int AssignmentId;
            internal bool IsSameAssignment(Assignment assignment) {
                return assignment.ID == AssignmentId;
            }
            internal bool IsSameClmAssignment(CLMAssignment assignment) {
                return assignment.ID == AssignmentId;
            }
        }

        /// <summary>
        /// Wraps Failure into a FailureResult2&lt;JObject&gt; via CaptureFailure.
        /// </summary>
        private sealed class ErrorJsonCapture {
            public Exception Failure;
            internal object CreateResult() {
                return new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(Failure));
            }
        }

        /// <summary>
        /// Both predicates read Number.Value, so Number must have a value before either one runs,
        /// or they throw InvalidOperationException.
        /// </summary>
        private sealed class SongLabelContext {
            public int? Number;
            internal bool IsMatchingSong(Song song) {
                return song.Number == Number.Value;
            }
            internal bool IsMatchingNumber(Song song) {
                return song.Number == Number.Value;
            }
        }

        /// <summary>
        /// ID-keyed upsert for field service templates.
        /// </summary>
        private sealed class FieldServiceTemplateUpserter {
            public bool Result;
            public CongregationDataViewModel Owner;
            public FieldServiceTemplate Template;
            internal object CreateResult() {
                return new SharedValue<bool>(Result);
            }
            internal void Upsert() {
                FieldServiceTemplate existing = Owner.FieldServiceTemplates.FirstOrDefault(IsSameTemplate);
                int index = existing != null ? Owner.FieldServiceTemplates.IndexOf(existing) : -1;
                DiagnosticLogHelper.RecordReplacement(existing, Template);
                if (index != -1) {
                    Owner.FieldServiceTemplates[index] = Template;
                } else {
                    Owner.FieldServiceTemplates.Add(Template);
                }
            }
            internal bool IsSameTemplate(FieldServiceTemplate template) {
                return template.ID == Template.ID;
            }
        }

        /// <summary>
        /// ID-keyed upsert for emergency contacts. MatchesPerson also lets the same state find the
        /// Person that a contact's PersonID refers to.
        /// </summary>
        private sealed class EmergencyContactSaveContext {
            public bool Result;
            public CongregationDataViewModel Owner;
            public EmergencyContact Contact;
            internal object CreateResult() {
                return new SharedValue<bool>(Result);
            }
            internal void Upsert() {
                EmergencyContact existing = Owner.EmergencyContacts.FirstOrDefault(IsSameContact);
                int index = existing != null ? Owner.EmergencyContacts.IndexOf(existing) : -1;
                DiagnosticLogHelper.RecordReplacement(existing, Contact);
                if (index != -1) {
                    Owner.EmergencyContacts[index] = Contact;
                } else {
                    Owner.EmergencyContacts.Add(Contact);
                }
            }
            internal bool IsSameContact(EmergencyContact contact) {
                return contact.ID == Contact.ID;
            }
            internal bool MatchesPerson(Person person) {
                return person.MatchesPersonIDOrID(new int?(Contact.PersonID));
            }
        }

        /// <summary>
        /// Appends the area unconditionally, with no ID check, so calling it twice adds the area
        /// twice.
        /// </summary>
        private sealed class AreaImportState {
            public TerritoryArea Area;
            public CongregationDataViewModel Owner;
            internal void AddArea() {
                Owner.TerritoryAreas.Add(Area);
            }
        }

        /// <summary>
        /// Counts timer ticks and saves only once RetryCount reaches
        /// ProgramConstants.WRITE_TO_FILE_DELAY_SECONDS. For example, if that constant were 5,
        /// ticks 1 to 4 return early and tick 5 resets the count, stops the timer and saves.
        /// </summary>
        private async void AutoSaveTimerTick(object sender, EventArgs e) {
            RetryCount++;
            if (RetryCount < ProgramConstants.WRITE_TO_FILE_DELAY_SECONDS) {
                return;
            }
            RetryCount = 0;
            // The timer is stopped before the save is awaited, so no further ticks arrive while
            // SaveAsync runs. It is an async void handler, so exceptions from SaveAsync cannot be
            // observed by the code that raised the tick.
            ConnectionTimer.Stop();
            await SaveAsync(null, false);
        }

        /// <summary>
        /// ID-keyed upsert for territory campaigns.
        /// </summary>
        private sealed class CampaignSaveState {
            public bool Result;
            public CongregationDataViewModel Owner;
            public TerritoryCampaign Campaign;
            internal object CreateResult() {
                return new SharedValue<bool>(Result);
            }
            internal void Upsert() {
                TerritoryCampaign existing = Owner.TerritoryCampaigns.FirstOrDefault(IsSameCampaign);
                int index = existing != null ? Owner.TerritoryCampaigns.IndexOf(existing) : -1;
                DiagnosticLogHelper.RecordReplacement(existing, Campaign);
                if (index != -1) {
                    Owner.TerritoryCampaigns[index] = Campaign;
                } else {
                    Owner.TerritoryCampaigns.Add(Campaign);
                }
            }
            internal bool IsSameCampaign(TerritoryCampaign campaign) {
                return campaign.ID == Campaign.ID;
            }
        }

        /// <summary>
        /// Appends a meeting without checking for an existing ID.
        /// </summary>
        private sealed class FieldServiceMeetingAdder {
            public FieldServiceMeeting Meeting;
            public CongregationDataViewModel Owner;
            internal void AddMeeting() {
                Owner.FieldServiceMeetings.Add(Meeting);
            }
        }

        private sealed class FieldServiceLocationIdMatcher {
            public int LocationId;
            internal bool IsSameLocation(FieldServiceLocation location) {
                return location.ID == LocationId;
            }
        }

        /// <summary>
        /// Merges a batch of territories into Owner.Territories in one pass. It uses a dictionary
        /// from ID to list index instead of searching the list once per territory.
        /// </summary>
        private sealed class TerritoriesSaveContext {
            public CongregationDataViewModel Owner;
            public IReadOnlyList<Territory> Territories2;
            internal void ReplaceTerritories() {
                Dictionary<int, int> indexById = new Dictionary<int, int>(Owner.Territories.Count);
                for (int i = 0; i < Owner.Territories.Count; i++) {
                    // If the list already holds duplicate IDs, the last index overwrites earlier
                    // ones, so later slots are the ones that get replaced.
                    indexById[Owner.Territories[i].ID] = i;
                }

                foreach (Territory territory in Territories2) {
                    // Removing the handler before adding it means a territory that was already
                    // subscribed once ends up with a single subscription rather than two.
                    territory.PropertyChanged -= Owner.PropertyChangeHandler40;
                    DiagnosticLogHelper.RememberRecord(territory);
                    territory.PropertyChanged += Owner.PropertyChangeHandler40;
                    int index;
                    if (indexById.TryGetValue(territory.ID, out index)) {
                        Owner.Territories[index] = territory;
                    }
                    else {
                        // Recording the new index before appending means a repeated ID later in
                        // Territories2 replaces this entry. For example, two incoming territories
                        // with ID 9 and none stored: the first is appended at Count, and the
                        // second overwrites that slot.
                        indexById[territory.ID] = Owner.Territories.Count;
                        Owner.Territories.Add(territory);
                    }
                }
            }
        }

        private sealed class RoleIdMatcher2 {
            public int RoleId;
            internal bool IsSameRole(Role role) {
                return role.ID == RoleId;
            }
        }

        private sealed class PublicSpeakerRequestIdMatcher {
            public int RequestId;
            internal bool IsSameRequest(PublicSpeakerRequest request) {
                return request.ID == RequestId;
            }
        }

        /// <summary>
        /// ID-keyed upsert for automatic tasks. It has no Result field or CreateResult, unlike the
        /// other upsert contexts.
        /// </summary>
        private sealed class AutomaticTaskSaveContext {
            public CongregationDataViewModel Owner;
            public TaskAutomatic Task;
            internal void Upsert() {
                TaskAutomatic existing = Owner.TasksAutomatic.FirstOrDefault(IsSameTask);
                int index = existing != null ? Owner.TasksAutomatic.IndexOf(existing) : -1;
                DiagnosticLogHelper.RecordReplacement(existing, Task);
                if (index != -1) {
                    Owner.TasksAutomatic[index] = Task;
                } else {
                    Owner.TasksAutomatic.Add(Task);
                }
            }
            internal bool IsSameTask(TaskAutomatic task) {
                return task.ID == Task.ID;
            }
        }

        private sealed class PersonMatchByIdMatcher {
            public int PersonId;
            internal bool MatchesPerson(Person person) {
                return person.MatchesPersonIDOrID(new int?(PersonId));
            }
        }

        /// <summary>
        /// Finds the LanguageInfo whose Code equals the group's LanguageCode.
        /// </summary>
        private sealed class LanguageGroupMatcher {
            public OtherGroup Group;
            internal bool IsSameLanguage(LanguageInfo language) {
                return language.Code == Group.LanguageCode;
            }
        }

        private sealed class GroupLookupContext {
            public int GroupId;
            internal bool IsSameGroup(OtherGroup group) {
                return group.ID == GroupId;
            }
        }

        /// <summary>
        /// ID-keyed upsert for local needs.
        /// </summary>
        private sealed class LocalNeedSaveContext {
            public bool Result;
            public CongregationDataViewModel Owner;
            public LocalNeed Need;
            internal object CreateResult() {
                return new SharedValue<bool>(Result);
            }
            internal void Upsert() {
                LocalNeed existing = Owner.LocalNeeds.FirstOrDefault(IsSameNeed);
                int index = existing != null ? Owner.LocalNeeds.IndexOf(existing) : -1;
                DiagnosticLogHelper.RecordReplacement(existing, Need);
                if (index != -1) {
                    Owner.LocalNeeds[index] = Need;
                } else {
                    Owner.LocalNeeds.Add(Need);
                }
            }
            internal bool IsSameNeed(LocalNeed need) {
                return need.ID == Need.ID;
            }
        }

        /// <summary>
        /// Appends a reservation without checking for an existing ID.
        /// </summary>
        private sealed class PublicWitnessingReservationAdder {
            public PublicWitnessingReservation Reservation;
            public CongregationDataViewModel Owner;
            internal void AddReservation() {
                Owner.PublicWitnessingReservations.Add(Reservation);
            }
        }

        private sealed class AssignmentChangeContext {
            public CLMAssignment Assignment;
            /// <summary>
            /// A schedule matches when it falls on the same calendar day and has the same
            /// LanguageGroupID as the assignment.
            /// </summary>
            internal bool IsSameSchedule(CLMSchedule schedule) {
                if (schedule.Date.Date == Assignment.Date.Date) {
                    return schedule.LanguageGroupID == Assignment.LanguageGroupID;
                }
                return false;
            }
            internal bool IsSameAssignment(CLMAssignment assignment) {
                // Looks for the partner slot rather than the assignment itself. It needs the same
                // day, school and language group, and a part type equal to what
                // GetPartTypeCounterpart returns for this assignment's part type.
                return assignment.Date.Date == Assignment.Date.Date && assignment.PartType == HelperMethods.GetPartTypeCounterpart(Assignment.PartType) && assignment.School == Assignment.School && assignment.LanguageGroupID == Assignment.LanguageGroupID;
            }
            /// <summary>
            /// Applies exactly the same test as IsSameAssignment.
            /// </summary>
            internal bool IsSameAssignmentSlot(CLMAssignment assignment) {
                return assignment.Date.Date == Assignment.Date.Date && assignment.PartType == HelperMethods.GetPartTypeCounterpart(Assignment.PartType) && assignment.School == Assignment.School && assignment.LanguageGroupID == Assignment.LanguageGroupID;
            }
        }

        /// <summary>
        /// Wraps Failure into a FailureResult2&lt;JObject&gt; via CaptureFailure.
        /// </summary>
        private sealed class ExceptionReportCapture {
            public Exception Failure;
            internal object CreateResult() {
                return new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(Failure));
            }
        }

        private sealed class CategoryCodeLookup {
            public int CategoryId;
            internal bool IsSameCategory(TerritoryCategory category) {
                // A CategoryId of 0 or below matches no category, even one whose ID is also 0.
                if (CategoryId > 0) {
                    return category.ID == CategoryId;
                }
                return false;
            }
        }

        /// <summary>
        /// Wraps Failure into a FailureResult2&lt;JObject&gt; via CaptureFailure.
        /// </summary>
        private sealed class DeviceLoadFailureContext {
            public Exception Failure;
            internal object CreateResult() {
                return new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(Failure));
            }
        }

        private sealed class FieldServiceTemplateIdMatcher {
            public int TemplateId;
            internal bool IsSameTemplate(FieldServiceTemplate template) {
                return template.ID == TemplateId;
            }
        }

        /// <summary>
        /// Sets up licensing in a fixed order: build a LicenseState, load the trial expiry and
        /// stored licence, connect to the licence server, optionally refresh, and then report the
        /// program status. A failed connection returns its own (false, summary) pair unchanged.
        /// </summary>
        internal async Task<(bool Success, string Summary)> InitializeAsync() {
            try {
                RegistrationProcessor = new LicenseState(this);
                RegistrationProcessor.LoadFreeTrialExpiry();
                RegistrationProcessor.LoadStoredLicense();
                (bool success, string summary) = await RegistrationProcessor.ConnectToLicenseServerAsync();
                if (!success) {
                    return (Success: success, Summary: summary);
                }

                if (!Congregation.CongregationSharingEnabled) {
                    // The licence is refreshed only when congregation sharing is disabled.
                    await RegistrationProcessor.RefreshLicenseAsync(true);
                }

                await RegistrationProcessor.licenseServer.UpdateProgramStatusForDiagnostics(RegistrationProcessor.ProgramStatus, RegistrationProcessor.RegistrationExpiryDate);
                // An empty summary marks success.
                return (Success: true, Summary: string.Empty);
            }
            catch (Exception ex) {
                // Any exception from the steps above becomes (false, resolved message text
                // followed by the exception text), so callers see a failure result rather than an
                // exception.
                return (Success: false, Summary: StringResolver.GetString(-280833787) + ex?.ToString());
            }
        }

        /// <summary>
        /// Wraps Failure into a FailureResult2&lt;JObject&gt; via CaptureFailure.
        /// </summary>
        private sealed class SyncFaultCapture {
            public Exception Failure;
            internal object CreateResult() {
                return new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(Failure));
            }
        }
}
