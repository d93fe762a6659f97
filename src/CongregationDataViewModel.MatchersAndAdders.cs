/*
 * Nested helper types for the congregation view model, each holding a few fields set by the caller
 * and exposing predicate methods (passed to Any, Where or FirstOrDefault) or small actions that
 * change the owner's collections. A caller creates an instance with the empty constructor, assigns
 * every field the chosen method reads, then hands the method on as a delegate. So a method run
 * before its fields are set sees default values. Several save helpers upsert a record: find the
 * first item with the same ID, log the pair, then replace it at its index or append it. The
 * failure helpers turn an exception into a FailureResult2<JObject>.
 */
#pragma warning disable CS1591

using Google.Cloud.Firestore;
using Google.Cloud.Firestore.V1;
using GongSolutions.Wpf.DragDrop;
using LiveCharts;
using LiveCharts.Wpf;
using Microsoft.CSharp.RuntimeBinder;
using MicroMvvm;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NWS_Desktop;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;
using RandomNameGeneratorLibrary;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Task = System.Threading.Tasks.Task;

public sealed partial class CongregationDataViewModel : ObservableObject
{
    private sealed partial class SpeakerActivityContext
    {
        /// <summary>
        /// The owner supplies the requesting congregation's ID and the speaker collections; it must
        /// be set before MatchesConfirmedRequest runs.
        /// </summary>
        public CongregationDataViewModel Owner;
        public Person Person;
        public DateTime FromDate;
        /// <summary>
        /// Starts null and is filled on the first MatchesConfirmedRequest call, so later calls
        /// reuse one delegate instead of building a new one each time.
        /// </summary>
        public Func<PublicSpeakerRequestApproval, bool> ApprovalTest;

        /// <summary>
        /// True only for a request sent from the owner's congregation to the person's congregation,
        /// in status Confirmed or ConfirmedUpdated, with at least one approval passing
        /// ApprovalTest. A Confirmed request between the right congregations whose approvals all
        /// fail the test still returns false.
        /// </summary>
        internal bool MatchesConfirmedRequest(PublicSpeakerRequest a)
        {
            if (a.RequesterCongregationID == Owner.Congregation.ID && a.RequestedCongregationID == Person.CongregationID)
            {
                if (a.RequestStatus == PublicSpeakerRequestStatuses.Confirmed || a.RequestStatus == PublicSpeakerRequestStatuses.ConfirmedUpdated)
                {
                    // If a caller assigned its own test to ApprovalTest, that test is used;
                    // otherwise IsApprovedForSpeaker is stored and applied.
                    return a.PublicSpeakerRequestApprovals.Any(ApprovalTest ?? (ApprovalTest = IsApprovedForSpeaker));
                }
            }
            return false;
        }

        /// <summary>
        /// Only the approval's date is truncated to its day; FromDate is compared as given, so an
        /// approval on FromDate's own day passes only when FromDate carries no time of day.
        /// </summary>
        internal bool IsApprovedForSpeaker(PublicSpeakerRequestApproval a)
        {
            return a.Date.Date >= FromDate && a.Status == PublicSpeakerRequestApprovalStatuses.Confirmed && Person.MatchesPersonIDOrID(a.SpeakerID);
        }
    }

    /// <summary>
    /// Holds an apartment for AddApartment, which appends it to the owner's list with no duplicate
    /// check.
    /// </summary>
    private sealed class ApartmentAdder
    {
        public TerritoryAddressApartment Apartment;
        public CongregationDataViewModel Owner;

        public ApartmentAdder()
        {
        }

        internal void AddApartment()
        {
            Owner.TerritoryAddressApartments.Add(Apartment);
        }
    }

    /// <summary>
    /// Holds a user task for AddTask, which appends it to the owner's TasksUser with no duplicate
    /// check.
    /// </summary>
    private sealed class TaskAdder
    {
        public UserTask Task;
        public CongregationDataViewModel Owner;

        public TaskAdder()
        {
        }

        internal void AddTask()
        {
            Owner.TasksUser.Add(Task);
        }
    }

    /// <summary>
    /// Upserts Document into the owner's CongregationDocuments by ID; WrapFlag wraps Flag in a
    /// fresh SharedValue&lt;bool&gt;.
    /// </summary>
    private sealed class DocumentSaveState
    {
        public bool Flag;
        public CongregationDataViewModel Owner;
        public CongregationDocument Document;

        public DocumentSaveState()
        {
        }

        internal object WrapFlag()
        {
            // Wraps Flag as it is at call time; a later change to Flag does not reach an object
            // this already returned.
            return new SharedValue<bool>(Flag);
        }

        internal void SaveDocument()
        {
            // Takes the first document with a matching ID, so if the list already holds several
            // with that ID, only the first is ever replaced.
            var existing = Owner.CongregationDocuments.FirstOrDefault(d => d.ID == Document.ID);
            // -1 means no match and leads to an append below; IndexOf finds the position of the
            // instance that was just found.
            var index = existing == null ? -1 : Owner.CongregationDocuments.IndexOf(existing);
            // Logged before the list changes, so the pair is (old, new) on a replace and (null,
            // new) on an append.
            DiagnosticLogHelper.RecordReplacement(existing, Document);
            if (index != -1)
            {
                // Replacing at the index keeps the document's position in the list instead of
                // moving it to the end.
                Owner.CongregationDocuments[index] = Document;
            }
            else
            {
                Owner.CongregationDocuments.Add(Document);
            }
        }

        /// <summary>
        /// The same ID test as the lambda in SaveDocument, kept as a named method so it can be
        /// passed as a delegate.
        /// </summary>
        internal bool MatchesDocumentId(CongregationDocument d)
        {
            return d.ID == Document.ID;
        }
    }

    /// <summary>
    /// Matches a speaker congregation by its string ID, using ordinal string equality; a null
    /// TargetId matches only congregations whose ID is null.
    /// </summary>
    private sealed class CongregationIdMatcher
    {
        public string TargetId;

        public CongregationIdMatcher()
        {
        }

        internal bool MatchesCongregationId(PublicSpeakerCongregation a)
        {
            return a.ID == TargetId;
        }
    }

    /// <summary>
    /// Matches a schedule whose integer ID equals ScheduleId.
    /// </summary>
    private sealed class ScheduleIdMatcher2
    {
        public int ScheduleId;

        public ScheduleIdMatcher2()
        {
        }

        internal bool MatchesScheduleId(Schedule a)
        {
            return a.ID == ScheduleId;
        }
    }

    /// <summary>
    /// Holds an exception and turns it into a failed JSON result.
    /// </summary>
    private sealed class FailureJsonResponse
    {
        public Exception Failure;

        public FailureJsonResponse()
        {
        }

        internal object WrapFailure()
        {
            // The exception goes through DiagnosticLogHelper.CaptureFailure first, and the value
            // that call returns is what FailureResult2 wraps.
            return new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(Failure));
        }
    }

    /// <summary>
    /// Upserts Record into the owner's MeetingAttendanceRecords by ID, the same way
    /// DocumentSaveState handles documents.
    /// </summary>
    private sealed class AttendanceRecordUpserter
    {
        public bool Flag;
        public CongregationDataViewModel Owner;
        public MeetingAttendanceRecord Record;

        public AttendanceRecordUpserter()
        {
        }

        internal object WrapFlag()
        {
            return new SharedValue<bool>(Flag);
        }

        internal void SaveRecord()
        {
            // The first record with the same ID is the one replaced; when none matches, the record
            // is appended below.
            var existing = Owner.MeetingAttendanceRecords.FirstOrDefault(r => r.ID == Record.ID);
            var index = existing == null ? -1 : Owner.MeetingAttendanceRecords.IndexOf(existing);
            // The old record, or null when there is none, is logged with the new one before the
            // list changes.
            DiagnosticLogHelper.RecordReplacement(existing, Record);
            if (index != -1)
            {
                Owner.MeetingAttendanceRecords[index] = Record;
            }
            else
            {
                Owner.MeetingAttendanceRecords.Add(Record);
            }
        }

        internal bool MatchesRecordId(MeetingAttendanceRecord a)
        {
            return a.ID == Record.ID;
        }
    }

    /// <summary>
    /// Matches a user task whose ID equals TaskId.
    /// </summary>
    private sealed class TaskDeleteContext
    {
        public int TaskId;

        public TaskDeleteContext()
        {
        }

        internal bool MatchesTaskId(UserTask a)
        {
            return a.ID == TaskId;
        }
    }

    /// <summary>
    /// Matches a person through MatchesPersonIDOrID, so PersonId may fit either identifier that
    /// method checks.
    /// </summary>
    private sealed class PersonIdMatcher2
    {
        public int PersonId;

        public PersonIdMatcher2()
        {
        }

        internal bool MatchesPerson(Person a)
        {
            return a.MatchesPersonIDOrID(PersonId);
        }
    }

    /// <summary>
    /// Holds the data type, owner and JSON tokens for one Export call.
    /// </summary>
    private sealed class ExportRequest
    {
        public DataTypes DataType;
        public CongregationDataViewModel Owner;
        public IReadOnlyList<JToken> Tokens;

        public ExportRequest()
        {
        }

        internal string Export()
        {
            // Hands the tokens to AccessRules.ImportRecords with the two boolean arguments fixed
            // at true and false, and returns that call's string result unchanged.
            return AccessRules.ImportRecords(DataType, Owner, Tokens, true, false);
        }
    }

    /// <summary>
    /// Holds an exception and turns it into a failed JSON result in the same way as
    /// FailureJsonResponse.
    /// </summary>
    private sealed class FailureJsonPayload
    {
        public Exception Failure;

        public FailureJsonPayload()
        {
        }

        internal object WrapFailure()
        {
            return new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(Failure));
        }
    }

    /// <summary>
    /// Matches a territory category whose ID equals CategoryId.
    /// </summary>
    private sealed class CategoryDeleteState
    {
        public int CategoryId;

        public CategoryDeleteState()
        {
        }

        internal bool MatchesCategoryId(TerritoryCategory a)
        {
            return a.ID == CategoryId;
        }
    }

    /// <summary>
    /// Holds an exception and turns it into a failed JSON result in the same way as
    /// FailureJsonResponse.
    /// </summary>
    private sealed class CategoryLoadError
    {
        public Exception Failure;

        public CategoryLoadError()
        {
        }

        internal object WrapFailure()
        {
            return new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(Failure));
        }
    }

    /// <summary>
    /// Finds devices by push token and, if PersonId is given, by person. RemoveDevice works on the
    /// separate Device field, not on the devices MatchesDevice accepted.
    /// </summary>
    private sealed class DeviceRemovalFilter
    {
        public string Token;
        public int? PersonId;
        public CongregationDataViewModel Owner;
        public Device Device;

        public DeviceRemovalFilter()
        {
        }

        /// <summary>
        /// The token must match first. With PersonId null, every device with that token matches;
        /// with PersonId 4, only a device with token and PersonID 4 matches.
        /// </summary>
        internal bool MatchesDevice(Device a)
        {
            if (a.Token == Token)
            {
                if (PersonId.HasValue)
                {
                    return a.PersonID == PersonId.GetValueOrDefault();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes the instance in Device from the owner's Devices; the caller must set Device to
        /// the item it wants gone.
        /// </summary>
        internal void RemoveDevice()
        {
            Owner.Devices.Remove(Device);
        }
    }

    /// <summary>
    /// Holds an exception and turns it into a failed JSON result in the same way as
    /// FailureJsonResponse.
    /// </summary>
    private sealed class CongregationErrorCapture
    {
        public Exception Failure;

        public CongregationErrorCapture()
        {
        }

        internal object WrapFailure()
        {
            return new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(Failure));
        }
    }

    /// <summary>
    /// Finds the person an away period belongs to.
    /// </summary>
    private sealed class AwayPeriodPersonMatcher
    {
        public AwayPeriod Period;

        public AwayPeriodPersonMatcher()
        {
        }

        /// <summary>
        /// Compares the plain ID only, not MatchesPersonIDOrID, so a period stored under the
        /// person's other identifier does not match here.
        /// </summary>
        internal bool MatchesPeriodPerson(Person person)
        {
            return person.ID == Period.PersonID;
        }
    }

    /// <summary>
    /// Upserts Circuit into the owner's Circuits by ID, using the same find, log and
    /// replace-or-append steps as DocumentSaveState.
    /// </summary>
    private sealed class CircuitSaveContext
    {
        public bool Flag;
        public CongregationDataViewModel Owner;
        public Circuit Circuit;

        public CircuitSaveContext()
        {
        }

        internal object WrapFlag()
        {
            return new SharedValue<bool>(Flag);
        }

        internal void SaveCircuit()
        {
            // The first circuit with the same ID is replaced in place; if none matches, the
            // circuit is appended.
            var existing = Owner.Circuits.FirstOrDefault(c => c.ID == Circuit.ID);
            var index = existing == null ? -1 : Owner.Circuits.IndexOf(existing);
            DiagnosticLogHelper.RecordReplacement(existing, Circuit);
            if (index != -1)
            {
                Owner.Circuits[index] = Circuit;
            }
            else
            {
                Owner.Circuits.Add(Circuit);
            }
        }

        internal bool MatchesCircuitId(Circuit c)
        {
            return c.ID == Circuit.ID;
        }
    }

    /// <summary>
    /// Matches a congregation document whose ID equals DocumentId.
    /// </summary>
    private sealed class DocumentIdMatcher2
    {
        public int DocumentId;

        public DocumentIdMatcher2()
        {
        }

        internal bool MatchesDocumentId(CongregationDocument a)
        {
            return a.ID == DocumentId;
        }
    }

    /// <summary>
    /// Holds the owner for ClearTemporaryFiles and a flag that WrapFlag copies into a new
    /// SharedValue&lt;bool&gt;.
    /// </summary>
    private sealed class StartupCheckContext
    {
        public bool Flag;
        public CongregationDataViewModel Owner;

        public StartupCheckContext()
        {
        }

        internal object WrapFlag()
        {
            return new SharedValue<bool>(Flag);
        }

        internal void ClearTemporaryFiles()
        {
            // Passes true to the owner's file writer's ClearTempFolder; the method returns
            // nothing, so a caller gets no result from it.
            Owner.FileWriter.ClearTempFolder(true);
        }
    }

    /// <summary>
    /// Three predicates, one for each of the schedule's Living1, Living2 and Living3 local-need
    /// IDs, so a caller can look up each part's local need separately.
    /// </summary>
    private sealed class LivingNeedMatcher
    {
        public CLMSchedule Schedule;

        public LivingNeedMatcher()
        {
        }

        internal bool MatchesLiving1LocalNeed(LocalNeed a)
        {
            return a.ID == Schedule.Living1LocalNeedsID;
        }

        internal bool MatchesLiving2LocalNeed(LocalNeed a)
        {
            return a.ID == Schedule.Living2LocalNeedsID;
        }

        internal bool MatchesLiving3LocalNeed(LocalNeed a)
        {
            return a.ID == Schedule.Living3LocalNeedsID;
        }
    }

    /// <summary>
    /// Matches a speaker congregation by SpeakerCongregationId and people by Congregation2.ID. The
    /// two are set separately, so BelongsToCongregation needs Congregation2 assigned first.
    /// </summary>
    private sealed class CongregationDeleteContext
    {
        public string SpeakerCongregationId;
        public PublicSpeakerCongregation Congregation2;
        public Func<Person, bool> PersonFilter;

        public CongregationDeleteContext()
        {
        }

        internal bool MatchesCongregationId(PublicSpeakerCongregation a)
        {
            return a.ID == SpeakerCongregationId;
        }

        internal bool BelongsToCongregation(Person person)
        {
            // Ordinal string comparison, so IDs that differ only in case do not match.
            return person.CongregationID == Congregation2.ID;
        }
    }

    private sealed class AnnouncementErrorCapture
    {
        public Exception Failure;

        public AnnouncementErrorCapture()
        {
        }

        internal object WrapFailure()
        {
            return new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(Failure));
        }
    }

    /// <summary>
    /// Works with one person's publisher reports. BuildReportIdSet lists the report IDs already
    /// held, and AppendReports makes any missing monthly reports and writes one log line per date
    /// into Report.
    /// </summary>
    private sealed class PublisherContext
    {
        public CongregationDataViewModel Owner;
        public Person Person;
        public List<DateTime> Dates;
        public string Report;
        public Func<PublisherReport, bool> ReportPersonFilter;
        public Func<PublisherReport, long> ReportIdSelector;

        public PublisherContext()
        {
        }

        /// <summary>
        /// Keeps the reports whose PersonID fits Person and maps each to an ID rebuilt from its
        /// date and Person.ID. Two reports on the same date give one set entry. Both delegates are
        /// cached on first use, as ApprovalTest is above.
        /// </summary>
        internal HashSet<long> BuildReportIdSet()
        {
            return new HashSet<long>(Owner.PublisherReportsList.Where(ReportPersonFilter ?? (ReportPersonFilter = MatchesPerson)).Select(ReportIdSelector ?? (ReportIdSelector = SelectReportId)));
        }

        internal bool MatchesPerson(PublisherReport a)
        {
            return Person.MatchesPersonIDOrID(a.PersonID);
        }

        internal long SelectReportId(PublisherReport a)
        {
            // Uses Person.ID, not the report's own PersonID, so a report stored under the person's
            // other identifier still gets the ID this person's reports use.
            return PublisherReport.GetPublisherReportID(a.Date, Person.ID);
        }

        /// <summary>
        /// Report grows by one line per entry in Dates; if Report starts null, the first += behaves
        /// as if it were empty.
        /// </summary>
        internal void AppendReports()
        {
            foreach (var date in Dates)
            {
                // A new lookup for each date, so the delegates passed to Any and Where each see
                // only that date and its ID.
                var lookup = new PublisherReportLookup();
                lookup.PublisherContext = this;
                lookup.ReportDate = date;
                // The ID for this person and date, computed the same way as in SelectReportId, so
                // it can be set beside the IDs BuildReportIdSet gathers.
                lookup.ReportId = PublisherReport.GetPublisherReportID(lookup.ReportDate, Person.ID);
                if (Owner.PublisherReportsList.Any(lookup.MatchesPersonReport))
                {
                    // Uses the invariant culture, so the logged date reads like 2-digit month and
                    // day with a 4-digit year whatever the user's locale.
                    Report += "Field Service Report exists for " + Person.ID + ": " + lookup.ReportDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + ": " + lookup.ReportId + Environment.NewLine;
                }
                else
                {
                    // Taken before the new report is saved, so the count below reflects only what
                    // PublisherReports held beforehand.
                    lookup.ReportsForDate = Owner.PublisherReports.Where(lookup.MatchesDeletedPersonReport).ToList();
                    // The log detail comes from a lambda, so CreateReportKeyResult runs only if
                    // DiagnosticLogHelper.Write calls it.
                    DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.MaintenanceDecision, "Field Service Report not exists for ", () => lookup.CreateReportKeyResult(), false);
                    var report = new PublisherReport();
                    report.Date = lookup.ReportDate;
                    // The expiry date comes from the helper for this date, so the rule for it
                    // stays in one place.
                    report.ExpiryDate = HelperMethods.GetFieldServiceReportExpiryDate(lookup.ReportDate);
                    report.PersonID = Person.ID;
                    // Set from the person's current pioneer status, not from any earlier report.
                    report.AP = Person.PioneerStatus == PioneerStatusTypes.AuxiliaryPioneer;
                    // Whether the save added the report is checked on the next line through
                    // Contains on PublisherReports rather than taken from a return value.
                    Owner.SavePublisherReport(report, false);
                    // With two earlier reports for the date and AP set, the line ends "...:
                    // yyyy-MM, Duplicates Found: 2 time(s), AP: True". Here the month is formatted
                    // with the current culture, unlike the exists line.
                    Report += "Local Publisher Report Creation: " + (Owner.PublisherReports.Contains(report) ? "Added" : "Not Added") + ", " + Person.DisplayName + ": " + lookup.ReportDate.ToString("yyyy-MM") + ", " + (lookup.ReportsForDate.Count > 0 ? "Duplicates Found: " + lookup.ReportsForDate.Count + " time(s)" : string.Empty) + (report.AP ? ", AP: True" : string.Empty) + Environment.NewLine;
                }
            }
        }
    }

    /// <summary>
    /// Matches a congregation event whose ID equals EventId.
    /// </summary>
    private sealed class CongregationEventIdMatcher
    {
        public int EventId;

        public CongregationEventIdMatcher()
        {
        }

        internal bool MatchesEventId(CongregationEvent a)
        {
            return a.ID == EventId;
        }
    }

    /// <summary>
    /// Matches speaker congregations either by a given ID or by the assignment's outgoing-talk
    /// congregation ID.
    /// </summary>
    private sealed class AssignmentCongregationContext
    {
        public string CongregationId;
        public Assignment Assignment;

        public AssignmentCongregationContext()
        {
        }

        internal bool MatchesCongregationId(PublicSpeakerCongregation a)
        {
            return a.ID == CongregationId;
        }

        internal bool MatchesOutgoingTalkCongregation(PublicSpeakerCongregation a)
        {
            return a.ID == Assignment.OutgoingTalkCongregationID;
        }
    }

    /// <summary>
    /// Upserts a CLM assignment into the owner's CLMAssignments, first by ID and then by its paired
    /// slot on the same day.
    /// </summary>
    private sealed class AssignmentUpdateContext2
    {
        public bool Flag;
        public CongregationDataViewModel Owner;
        public CLMAssignment Assignment;

        public AssignmentUpdateContext2()
        {
        }

        internal object WrapFlag()
        {
            return new SharedValue<bool>(Flag);
        }

        internal void SaveAssignment()
        {
            // A match by ID wins; the slot search runs only when no assignment has this ID.
            var existing = Owner.CLMAssignments.FirstOrDefault(c => c.ID == Assignment.ID);
            if (existing == null)
            {
                // Falls back to an assignment on the same day, school and language group whose
                // part type is the counterpart of this one, so that assignment is replaced instead
                // of a second one being added.
                existing = Owner.CLMAssignments.FirstOrDefault(MatchesSlot);
            }
            var index = existing == null ? -1 : Owner.CLMAssignments.IndexOf(existing);
            // Logs the replaced assignment, or null on an append, before the list changes.
            DiagnosticLogHelper.RecordReplacement(existing, Assignment);
            if (index != -1)
            {
                Owner.CLMAssignments[index] = Assignment;
            }
            else
            {
                Owner.CLMAssignments.Add(Assignment);
            }
        }

        internal bool MatchesAssignmentId(CLMAssignment c)
        {
            return c.ID == Assignment.ID;
        }

        internal bool MatchesSlot(CLMAssignment c)
        {
            // Compares dates by day only, so times of day on either side are ignored; the part
            // type is compared with GetPartTypeCounterpart's result, not with Assignment.PartType
            // itself.
            return c.Date.Date == Assignment.Date.Date && c.PartType == HelperMethods.GetPartTypeCounterpart(Assignment.PartType) && c.School == Assignment.School && c.LanguageGroupID == Assignment.LanguageGroupID;
        }

        internal bool MatchesSlotAlternate(CLMAssignment c)
        {
            // The same test as MatchesSlot, offered as a second delegate.
            return c.Date.Date == Assignment.Date.Date && c.PartType == HelperMethods.GetPartTypeCounterpart(Assignment.PartType) && c.School == Assignment.School && c.LanguageGroupID == Assignment.LanguageGroupID;
        }

        internal bool MatchesSchedule(CLMSchedule s)
        {
            // A schedule matches on the same day and language group, whatever its time of day.
            return (s.Date.Date == Assignment.Date.Date) && (s.LanguageGroupID == Assignment.LanguageGroupID);
        }
    }

    /// <summary>
    /// Two tests on a territory's assignments, both skipping deleted ones and those for other
    /// territories.
    /// </summary>
    private sealed class AssignmentLookupContext
    {
        public int TerritoryId;

        public AssignmentLookupContext()
        {
        }

        /// <summary>
        /// Open means DateAssigned has a value and DateCompleted does not; an assignment with
        /// neither date is not counted.
        /// </summary>
        internal bool IsAssignedAndOpen(TerritoryAssignment a)
        {
            if (!a.Deleted && a.TerritoryID == TerritoryId)
            {
                if (a.DateAssigned.HasValue)
                {
                    return !a.DateCompleted.HasValue;
                }
            }
            return false;
        }

        /// <summary>
        /// Accepts a self-assignable or still-open assignment only when it has no speaker
        /// congregation ID; null, empty and whitespace-only IDs all count as none, so an open one
        /// with ID "  " passes.
        /// </summary>
        internal bool IsUnassignedSelfAssignable(TerritoryAssignment a)
        {
            if (!a.Deleted && a.TerritoryID == TerritoryId)
            {
                if (a.AllowSelfAssign || (a.DateAssigned.HasValue && !a.DateCompleted.HasValue))
                {
                    return string.IsNullOrWhiteSpace(a.AssignedPublicSpeakerCongregationID);
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Reads Duty.UserID as a person ID, a field service group ID or another group's ID, one
    /// predicate each; the caller picks the reading that fits the duty.
    /// </summary>
    private sealed class DutyAssigneeContext
    {
        public Duty Duty;

        public DutyAssigneeContext()
        {
        }

        internal bool MatchesUser(Person person)
        {
            return person.MatchesPersonIDOrID(Duty.UserID);
        }

        /// <summary>
        /// Compares the person's field service group ID with UserID, so it accepts every member of
        /// that group, not one person.
        /// </summary>
        internal bool MatchesFieldServiceGroup(Person person)
        {
            return person.FieldServiceGroupID == Duty.UserID;
        }

        internal bool MatchesOtherGroup(OtherGroup a)
        {
            return a.ID == Duty.UserID;
        }
    }

    /// <summary>
    /// Holds an automatic task to match by ID or to append to the owner's TasksAutomatic with no
    /// duplicate check.
    /// </summary>
    private sealed class AutomaticTaskAdder
    {
        public TaskAutomatic AutomaticTask;
        public CongregationDataViewModel Owner;

        public AutomaticTaskAdder()
        {
        }

        internal bool MatchesAutomaticTaskId(TaskAutomatic a)
        {
            return a.ID == AutomaticTask.ID;
        }

        internal void AddAutomaticTask()
        {
            Owner.TasksAutomatic.Add(AutomaticTask);
        }
    }

    /// <summary>
    /// Finds the field service group and the automatic task that a user task points to.
    /// </summary>
    private sealed class TaskChangedContext
    {
        public UserTask Task;

        public TaskChangedContext()
        {
        }

        internal bool MatchesTargetGroup(FieldServiceGroup a)
        {
            return a.ID == Task.TargetFieldServiceGroupID;
        }

        internal bool MatchesAutomaticTask(TaskAutomatic a)
        {
            return a.ID == Task.AutomaticTaskID;
        }
    }

    /// <summary>
    /// Merges a batch of addresses into the owner's TerritoryAddresses, replacing by ID or
    /// appending, and keeps each address's change handler attached once.
    /// </summary>
    private sealed class TerritoryAddressBatchContext
    {
        public CongregationDataViewModel Owner;
        public IReadOnlyList<TerritoryAddress> Addresses;

        public TerritoryAddressBatchContext()
        {
        }

        internal void SyncAddresses()
        {
            // Index map built once, so the batch costs one pass over each list instead of a search
            // per address. With duplicate IDs in the owner's list, the later index wins.
            var indexById = new Dictionary<int, int>(Owner.TerritoryAddresses.Count);
            for (var i = 0; i < Owner.TerritoryAddresses.Count; i = i + 1)
            {
                indexById[Owner.TerritoryAddresses[i].ID] = i;
            }
            foreach (var address in Addresses)
            {
                // Unsubscribing first means the += below leaves at most one copy of this handler
                // on the address, even if it was already attached.
                address.PropertyChanged -= Owner.PropertyChangeHandler41;
                DiagnosticLogHelper.RememberRecord(address);
                address.PropertyChanged += Owner.PropertyChangeHandler41;
                // Overwritten by TryGetValue; the starting value is never read.
                var index = 0;
                var found = indexById.TryGetValue(address.ID, out index);
                if (found)
                {
                    DiagnosticLogHelper.RecordReplacement(Owner.TerritoryAddresses[index], address);
                    Owner.TerritoryAddresses[index] = address;
                }
                else
                {
                    DiagnosticLogHelper.RecordReplacement(null, address);
                    // Recording the index of the appended address means a later address in the
                    // same batch with this ID replaces it. A batch [7, 7] with 7 absent appends
                    // once, then replaces that entry.
                    indexById[address.ID] = Owner.TerritoryAddresses.Count;
                    Owner.TerritoryAddresses.Add(address);
                }
            }
        }
    }

    /// <summary>
    /// Holds an emergency contact that AddContact appends to the owner's list with no duplicate
    /// check.
    /// </summary>
    private sealed class EmergencyContactAdder
    {
        public EmergencyContact Contact;
        public CongregationDataViewModel Owner;

        public EmergencyContactAdder()
        {
        }

        internal void AddContact()
        {
            Owner.EmergencyContacts.Add(Contact);
        }
    }

    /// <summary>
    /// Holds a group that AddGroup appends to the owner's OtherGroups with no duplicate check.
    /// </summary>
    private sealed class OtherGroupAdder
    {
        public OtherGroup Group;
        public CongregationDataViewModel Owner;

        public OtherGroupAdder()
        {
        }

        internal void AddGroup()
        {
            Owner.OtherGroups.Add(Group);
        }
    }

    /// <summary>
    /// Matches a publisher report whose long ID equals ReportId.
    /// </summary>
    private sealed class PublisherReportDeleteContext
    {
        public long ReportId;

        public PublisherReportDeleteContext()
        {
        }

        internal bool MatchesReportId(PublisherReport a)
        {
            return a.ID == ReportId;
        }
    }

    /// <summary>
    /// Removes one speaker request from the owner's PublicSpeakerRequests1 list.
    /// </summary>
    private sealed class PublicSpeakerRequestDetacher
    {
        public PublicSpeakerRequestItem Request;
        public CongregationDataViewModel Owner;

        public PublicSpeakerRequestDetacher()
        {
        }

        internal void DetachRequest()
        {
            // Detached before removal so the removed request no longer calls the owner's handler
            // when its properties change.
            Request.PropertyChanged -= Owner.OnRequestFileChanged;
            Owner.PublicSpeakerRequests1.Remove(Request);
        }
    }

    /// <summary>
    /// Deletion filters for a territory: MatchesTerritoryId uses TerritoryId, while the address,
    /// apartment, assignment and label tests use Territory.ID and need Territory set first.
    /// </summary>
    private sealed class DeleteTerritoryContext
    {
        public int TerritoryId;
        public Territory Territory;
        public Func<TerritoryAddress, bool> AddressFilter;
        public Func<TerritoryAddressApartment, bool> ApartmentFilter;
        public Func<TerritoryAssignment, bool> AssignmentFilter;
        public Func<TerritoryLabel, bool> LabelFilter;

        public DeleteTerritoryContext()
        {
        }

        internal bool MatchesTerritoryId(Territory a)
        {
            return a.ID == TerritoryId;
        }

        internal bool MatchesAddressTerritory(TerritoryAddress a)
        {
            return a.TerritoryID == Territory.ID;
        }

        internal bool MatchesApartmentTerritory(TerritoryAddressApartment a)
        {
            return a.TerritoryID == Territory.ID;
        }

        internal bool MatchesAssignmentTerritory(TerritoryAssignment a)
        {
            return a.TerritoryID == Territory.ID;
        }

        internal bool MatchesLabelTerritory(TerritoryLabel a)
        {
            return a.TerritoryID == Territory.ID;
        }
    }

    /// <summary>
    /// Holds a duty that AddDuty appends to the owner's Duties with no duplicate check.
    /// </summary>
    private sealed class DutyAdder
    {
        public Duty Duty;
        public CongregationDataViewModel Owner;

        public DutyAdder()
        {
        }

        internal void AddDuty()
        {
            Owner.Duties.Add(Duty);
        }
    }

    /// <summary>
    /// Two identical person tests through MatchesPersonIDOrID, offered as separate delegates.
    /// </summary>
    private sealed class PersonIdDualMatcher
    {
        public int PersonId;

        public PersonIdDualMatcher()
        {
        }

        internal bool MatchesPerson(Person person)
        {
            return person.MatchesPersonIDOrID(PersonId);
        }

        internal bool MatchesPersonAlternate(Person person)
        {
            return person.MatchesPersonIDOrID(PersonId);
        }
    }

    /// <summary>
    /// Finds an assignment in an exact slot: same day, school, language group and this exact part
    /// type, with no counterpart mapping as in MatchesSlot.
    /// </summary>
    private sealed class AssignmentSearch
    {
        public DateTime Date;
        public PartTypes PartType;
        public int School;
        public int LanguageGroupId;

        public AssignmentSearch()
        {
        }

        internal bool MatchesAssignmentSlot(CLMAssignment assignment)
        {
            return ((((assignment.Date.Date == Date.Date) && (assignment.PartType == PartType)) && (assignment.School == School)) && (assignment.LanguageGroupID == LanguageGroupId));
        }
    }

    /// <summary>
    /// Links a person to records under an older identifier.
    /// </summary>
    private sealed class LegacyPersonMatcher
    {
        public Person Person;

        public LegacyPersonMatcher()
        {
        }

        internal bool MatchesLegacyPerson(Person other)
        {
            // With Person ID 12 and LegacyPersonID 5, other people with ID 5, legacy ID 5 or
            // legacy ID 12 match. A legacy ID of 0 or below turns off the first two tests, so
            // people without one never match on a shared 0.
            return (((Person.LegacyPersonID > 0) && ((other.ID == Person.LegacyPersonID) || (other.LegacyPersonID == Person.LegacyPersonID))) || ((Person.ID > 0) && (other.LegacyPersonID == Person.ID)));
        }
    }

    /// <summary>
    /// Finds Person's away periods that overlap the given range.
    /// </summary>
    private sealed class AwayPeriodOverlapFilter
    {
        public Person Person;
        public DateTime FromDate;
        public DateTime ToDate;

        public AwayPeriodOverlapFilter()
        {
        }

        internal bool IsAwayDuring(AwayPeriod a)
        {
            if (Person.MatchesPersonIDOrID(a.PersonID))
            {
                // An away period counts when it shares at least one day with the range from the
                // FromDate day through the ToDate day. For example, if the period is 5–6 and the
                // range is 1–10, this returns true.
                return ((a.FromDate.Date <= ToDate.Date) && (a.ToDate.Date >= FromDate.Date));
            }
            return false;
        }
    }

    /// <summary>
    /// Matches an announcement whose ID equals AnnouncementId.
    /// </summary>
    private sealed class AnnouncementDeleteState
    {
        public int AnnouncementId;

        public AnnouncementDeleteState()
        {
        }

        internal bool MatchesAnnouncementId(CongregationAnnouncement announcement)
        {
            return announcement.ID == AnnouncementId;
        }
    }

    /// <summary>
    /// Uses one ID to match either an address or an apartment, by each record's own ID.
    /// </summary>
    private sealed class AddressOrApartmentIdMatcher
    {
        public int AddressId;

        public AddressOrApartmentIdMatcher()
        {
        }

        internal bool MatchesAddressId(TerritoryAddress a)
        {
            return a.ID == AddressId;
        }

        internal bool MatchesApartmentAddressId(TerritoryAddressApartment a)
        {
            return a.ID == AddressId;
        }
    }

    /// <summary>
    /// Matches a person by congregation ID and person identifier together, or by the identifier
    /// alone.
    /// </summary>
    private sealed class CongregationPersonMatcher
    {
        public string CongregationId;
        public int PersonId;

        public CongregationPersonMatcher()
        {
        }

        internal bool MatchesCongregationAndPerson(Person person)
        {
            return (person.CongregationID == CongregationId && person.MatchesPersonIDOrID(PersonId));
        }

        internal bool MatchesPersonId(Person person)
        {
            return person.MatchesPersonIDOrID(PersonId);
        }
    }

    /// <summary>
    /// Matches a maintenance task by ID and a date by calendar day.
    /// </summary>
    private sealed class MaintenanceTaskFilter2
    {
        public int MaintenanceTaskId;
        public DateTime Date;

        public MaintenanceTaskFilter2()
        {
        }

        internal bool MatchesTaskId(MaintenanceTask task)
        {
            return task.ID == MaintenanceTaskId;
        }

        internal bool MatchesDate(DateTime value)
        {
            // Comparing invariant yyyy-MM-dd strings compares by day only: 23:59 and 00:01 on the
            // same day match.
            return value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) == Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Matches a congregation event whose ID equals EventId.
    /// </summary>
    private sealed class EventIdMatcher
    {
        public int EventId;

        public EventIdMatcher()
        {
        }

        internal bool MatchesEventId(CongregationEvent a)
        {
            return a.ID == EventId;
        }
    }

    /// <summary>
    /// Matches a territory whose ID equals TerritoryId.
    /// </summary>
    private sealed class TerritoryIdMatcher
    {
        public int TerritoryId;

        public TerritoryIdMatcher()
        {
        }

        internal bool MatchesTerritoryId(Territory a)
        {
            return a.ID == TerritoryId;
        }
    }

    /// <summary>
    /// Tests whether an away period covers the whole range and belongs to someone in the owner's
    /// PersonsList.
    /// </summary>
    private sealed class AwayPeriodPersonFilter2
    {
        public DateTime FromDate;
        public DateTime ToDate;
        public CongregationDataViewModel Owner;
        public int PersonId;

        public AwayPeriodPersonFilter2()
        {
        }

        /// <summary>
        /// Unlike AwayPeriodOverlapFilter, the period must cover the full range by day: days 1–10
        /// cover 3–5 but not 8–12. Only then is the person list scanned, through AwayPeriodContext.
        /// </summary>
        internal bool IsAwayForAnyPerson(AwayPeriod a)
        {
            var context = new AwayPeriodContext();
            context.PersonContext = this;
            context.Period = a;
            if (context.Period.FromDate.Date <= FromDate.Date)
            {
                if (context.Period.ToDate.Date >= ToDate.Date)
                {
                    return Owner.PersonsList.Any(context.MatchesAwayPeriodPerson);
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Holds a location that AddLocation appends to the owner's FieldServiceLocations with no
    /// duplicate check.
    /// </summary>
    private sealed class LocationAdder
    {
        public FieldServiceLocation Location;
        public CongregationDataViewModel Owner;

        public LocationAdder()
        {
        }

        internal void AddLocation()
        {
            Owner.FieldServiceLocations.Add(Location);
        }
    }

    /// <summary>
    /// Matches a public witnessing reservation whose ID equals ReservationId.
    /// </summary>
    private sealed class ReservationFilter
    {
        public int ReservationId;

        public ReservationFilter()
        {
        }

        internal bool MatchesReservationId(PublicWitnessingReservation a)
        {
            return a.ID == ReservationId;
        }
    }

    /// <summary>
    /// Holds an assignment that AddAssignment appends to the owner's Assignments with no duplicate
    /// check.
    /// </summary>
    private sealed class AssignmentAdder
    {
        public Assignment Assignment;
        public CongregationDataViewModel Owner;

        public AssignmentAdder()
        {
        }

        internal void AddAssignment()
        {
            Owner.Assignments.Add(Assignment);
        }
    }

    /// <summary>
    /// Finds the territory a territory assignment refers to.
    /// </summary>
    private sealed class AssignedTerritoryMatcher
    {
        public TerritoryAssignment TerritoryAssignment;

        public AssignedTerritoryMatcher()
        {
        }

        internal bool MatchesAssignedTerritory(Territory a)
        {
            return a.ID == TerritoryAssignment.TerritoryID;
        }
    }

    /// <summary>
    /// Holds an exception and turns it into a failed JSON result in the same way as
    /// FailureJsonResponse.
    /// </summary>
    private sealed class FailureJsonContainer
    {
        public Exception Failure;

        public FailureJsonContainer()
        {
        }

        internal object WrapFailure()
        {
            return new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(Failure));
        }
    }

    /// <summary>
    /// Finds a local public talk on a day and the outline whose number equals the assignment's
    /// outline number; the two outline tests are identical.
    /// </summary>
    private sealed class LocalTalkOutlineMatcher
    {
        public DateTime Date;
        public Assignment Assignment;

        public LocalTalkOutlineMatcher()
        {
        }

        internal bool IsLocalTalkOnDate(Assignment a)
        {
            // Compares by day, so a talk at any time on Date's day matches.
            return (a.Date.Date == Date.Date && a.Type == AssignmentTypes.LocalPublicTalk);
        }

        internal bool MatchesOutlineNumber(Outline a)
        {
            return a.Number == Assignment.OutlineNumber;
        }

        internal bool MatchesOutlineNumberAlternate(Outline a)
        {
            return a.Number == Assignment.OutlineNumber;
        }
    }

    private sealed class CurrentMonthPioneerFilter
    {
        public Person Person;

        public CurrentMonthPioneerFilter()
        {
        }

        /// <summary>
        /// Reads the local clock at each call, so the month and year it checks change at local
        /// midnight on a month boundary; the report's AP flag must also be set.
        /// </summary>
        internal bool IsAuxiliaryPioneerThisMonth(PublisherReport a)
        {
            return Person.MatchesPersonIDOrID(a.PersonID) && a.Date.Month == DateTime.Now.Month && a.Date.Year == DateTime.Now.Year && a.AP;
        }
    }

    /// <summary>
    /// Matches a territory area whose ID equals AreaId.
    /// </summary>
    private sealed class AreaIdCandidate
    {
        public int AreaId;

        public AreaIdCandidate()
        {
        }

        internal bool MatchesAreaId(TerritoryArea a)
        {
            return a.ID == AreaId;
        }
    }

    /// <summary>
    /// MatchesAddressId uses AddressId, while MatchesApartmentAddress uses Address.ID, so Address
    /// must be set before apartments are filtered.
    /// </summary>
    private sealed class AddressApartmentMatcher
    {
        public int AddressId;
        public TerritoryAddress Address;
        public Func<TerritoryAddressApartment, bool> ApartmentFilter;

        public AddressApartmentMatcher()
        {
        }

        internal bool MatchesAddressId(TerritoryAddress a)
        {
            return a.ID == AddressId;
        }

        internal bool MatchesApartmentAddress(TerritoryAddressApartment a)
        {
            return a.TerritoryAddressID == Address.ID;
        }
    }

    /// <summary>
    /// Matches a territory category whose ID equals CategoryId.
    /// </summary>
    private sealed class CategoryIdGenerator
    {
        public int CategoryId;

        public CategoryIdGenerator()
        {
        }

        internal bool FindCategory(TerritoryCategory a)
        {
            return a.ID == CategoryId;
        }
    }

    [StructLayout(LayoutKind.Auto)]
    private partial struct AsyncDataStateMachine
    {
        /// <summary>
        /// Records where the asynchronous method resumes; Builder completes the Task&lt;bool&gt;
        /// handed to the caller.
        /// </summary>
        public int State;

        public AsyncTaskMethodBuilder<bool> Builder;

        public CongregationDataViewModel Owner;

        public DataTypes? DataType;

        public bool Flag;

        private ExportOperation PendingOperation;

        private bool Resumed;

        /// <summary>
        /// Keeps the pending await, so execution can pick up again once it finishes.
        /// </summary>
        private TaskAwaiter Awaiter;

        /// <summary>
        /// Keeps the disposable that must stay open while the method is suspended at an await.
        /// </summary>
        private IDisposable Resource;
    }
}
#pragma warning restore CS1591
