/*
 * Saves lists of congregation, group, circuit and speaker records. Each method drops entries that
 * share an ID and passes the rest to WriteVersionedData along with a file-name constant for that
 * list. All methods except the last also log one diagnostic entry per repeated ID, giving the
 * file, the ID, the kept record and the dropped ones. LINQ GroupBy yields groups in the order each
 * key first appears and keeps elements in input order, so the earliest record for an ID is the one
 * written and the survivors stay in input order.
 */
using Newtonsoft.Json.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NWS_Desktop.DataConnection
{
    public partial class FileWriter
    {
        /// <summary>
        /// Example: records a, b, c with IDs 5, 7, 5 give one log entry for ID 5, with a saved and
        /// c filtered, and the written list is a, b. An empty list logs nothing and writes an empty
        /// list. A null list makes GroupBy throw ArgumentNullException before anything is logged or
        /// written.
        /// </summary>
        public void WriteCongregationAnnouncements(List<CongregationAnnouncement> congregationAnnouncements)
        {
            // The query is lazy and runs only when the foreach enumerates it. Only IDs with two or
            // more records reach the log.
            var removedDuplicates = congregationAnnouncements.GroupBy(a => a.ID).Where(a => a.Count() > 1);
            // r.First() and r.Skip(1) match exactly what the next line keeps and drops, so the
            // logged Saved value is the record actually written.
            foreach (var r in removedDuplicates) DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.DuplicateFiltered, "Removing duplicated records from {0}: {1} - {2} - {3}", () => new { File = ProgramConstants.CONGREGATION_ANNOUNCEMENTS_FILENAME, ID = r.Key, Saved = DiagnosticLogHelper.Capture(r.First()), Filtered = DiagnosticLogHelper.Capture(r.Skip(1)) }, false);
            // Grouping runs again here because the query above holds only the duplicated IDs, not
            // the unique ones. ToList builds a new list, so the caller's list is not modified.
            WriteVersionedData(ProgramConstants.CONGREGATION_ANNOUNCEMENTS_FILENAME, congregationAnnouncements.GroupBy(a => a.ID).Select(a => a.First()).ToList());
        }

        /// <summary>
        /// Documents use the same keep-first rule. Their duplicates are logged under the documents
        /// file-name constant.
        /// </summary>
        public void WriteCongregationDocuments(List<CongregationDocument> congregationDocuments)
        {
            var removedDuplicates = congregationDocuments.GroupBy(a => a.ID).Where(a => a.Count() > 1);
            foreach (var r in removedDuplicates) DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.DuplicateFiltered, "Removing duplicated records from {0}: {1} - {2} - {3}", () => new { File = ProgramConstants.CONGREGATION_DOCUMENTS_FILENAME, ID = r.Key, Saved = DiagnosticLogHelper.Capture(r.First()), Filtered = DiagnosticLogHelper.Capture(r.Skip(1)) }, false);
            WriteVersionedData(ProgramConstants.CONGREGATION_DOCUMENTS_FILENAME, congregationDocuments.GroupBy(a => a.ID).Select(a => a.First()).ToList());
        }

        /// <summary>
        /// If two reports share an ID, only the first one in the list is saved, whatever the later
        /// ones contain.
        /// </summary>
        public void WriteCongregationFieldServiceReports(List<CongregationFieldServiceReport> congregationFieldServiceReports)
        {
            var removedDuplicates = congregationFieldServiceReports.GroupBy(a => a.ID).Where(a => a.Count() > 1);
            foreach (var r in removedDuplicates) DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.DuplicateFiltered, "Removing duplicated records from {0}: {1} - {2} - {3}", () => new { File = ProgramConstants.CONGREGATION_FIELD_SERVICE_REPORTS_FILENAME, ID = r.Key, Saved = DiagnosticLogHelper.Capture(r.First()), Filtered = DiagnosticLogHelper.Capture(r.Skip(1)) }, false);
            WriteVersionedData(ProgramConstants.CONGREGATION_FIELD_SERVICE_REPORTS_FILENAME, congregationFieldServiceReports.GroupBy(a => a.ID).Select(a => a.First()).ToList());
        }

        /// <summary>
        /// A group listed twice keeps only its first entry's data. Any changes carried by the later
        /// copy are dropped, but they stay visible in the log.
        /// </summary>
        public void WriteFieldServiceGroups(List<FieldServiceGroup> fieldServiceGroups)
        {
            var removedDuplicates = fieldServiceGroups.GroupBy(a => a.ID).Where(a => a.Count() > 1);
            foreach (var r in removedDuplicates) DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.DuplicateFiltered, "Removing duplicated records from {0}: {1} - {2} - {3}", () => new { File = ProgramConstants.FIELD_SERVICE_GROUPS_FILENAME, ID = r.Key, Saved = DiagnosticLogHelper.Capture(r.First()), Filtered = DiagnosticLogHelper.Capture(r.Skip(1)) }, false);
            WriteVersionedData(ProgramConstants.FIELD_SERVICE_GROUPS_FILENAME, fieldServiceGroups.GroupBy(a => a.ID).Select(a => a.First()).ToList());
        }

        /// <summary>
        /// The logged file name must match the constant passed to WriteVersionedData so the
        /// diagnostics point at the file that was written.
        /// </summary>
        public void WriteOtherGroups(List<OtherGroup> otherGroups)
        {
            var removedDuplicates = otherGroups.GroupBy(a => a.ID).Where(a => a.Count() > 1);
            foreach (var r in removedDuplicates) DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.DuplicateFiltered, "Removing duplicated records from {0}: {1} - {2} - {3}", () => new { File = ProgramConstants.OTHER_GROUPS_FILENAME, ID = r.Key, Saved = DiagnosticLogHelper.Capture(r.First()), Filtered = DiagnosticLogHelper.Capture(r.Skip(1)) }, false);
            WriteVersionedData(ProgramConstants.OTHER_GROUPS_FILENAME, otherGroups.GroupBy(a => a.ID).Select(a => a.First()).ToList());
        }
        /// <summary>
        /// Attendance records are deduplicated only by ID. Two entries with different IDs but
        /// identical contents are both written.
        /// </summary>
        public void WriteMeetingAttendanceRecords(List<MeetingAttendanceRecord> meetingAttendanceRecords)
        {
            var removedDuplicates = meetingAttendanceRecords.GroupBy(a => a.ID).Where(a => a.Count() > 1);
            foreach (var r in removedDuplicates) DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.DuplicateFiltered, "Removing duplicated records from {0}: {1} - {2} - {3}", () => new { File = ProgramConstants.MEETING_ATTENDANCE_RECORDS_FILENAME, ID = r.Key, Saved = DiagnosticLogHelper.Capture(r.First()), Filtered = DiagnosticLogHelper.Capture(r.Skip(1)) }, false);
            WriteVersionedData(ProgramConstants.MEETING_ATTENDANCE_RECORDS_FILENAME, meetingAttendanceRecords.GroupBy(a => a.ID).Select(a => a.First()).ToList());
        }

        /// <summary>
        /// Circuits follow the same pattern, using CIRCUITS_FILENAME for both logging and writing.
        /// </summary>
        public void WriteCircuits(List<Circuit> circuits)
        {
            var removedDuplicates = circuits.GroupBy(a => a.ID).Where(a => a.Count() > 1);
            foreach (var r in removedDuplicates) DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.DuplicateFiltered, "Removing duplicated records from {0}: {1} - {2} - {3}", () => new { File = ProgramConstants.CIRCUITS_FILENAME, ID = r.Key, Saved = DiagnosticLogHelper.Capture(r.First()), Filtered = DiagnosticLogHelper.Capture(r.Skip(1)) }, false);
            WriteVersionedData(ProgramConstants.CIRCUITS_FILENAME, circuits.GroupBy(a => a.ID).Select(a => a.First()).ToList());
        }

        /// <summary>
        /// Speaker congregations are deduplicated by their own ID, independently of the speaker
        /// list written below.
        /// </summary>
        public void WritePublicSpeakerCongregations(List<PublicSpeakerCongregation> publicSpeakerCongregations)
        {
            var removedDuplicates = publicSpeakerCongregations.GroupBy(a => a.ID).Where(a => a.Count() > 1);
            foreach (var r in removedDuplicates) DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.DuplicateFiltered, "Removing duplicated records from {0}: {1} - {2} - {3}", () => new { File = ProgramConstants.PUBLIC_SPEAKER_CONGREGATIONS_FILENAME, ID = r.Key, Saved = DiagnosticLogHelper.Capture(r.First()), Filtered = DiagnosticLogHelper.Capture(r.Skip(1)) }, false);
            WriteVersionedData(ProgramConstants.PUBLIC_SPEAKER_CONGREGATIONS_FILENAME, publicSpeakerCongregations.GroupBy(a => a.ID).Select(a => a.First()).ToList());
        }

        /// <summary>
        /// Public speakers are Person records, so deduplication uses Person.ID and the log captures
        /// whole Person objects.
        /// </summary>
        public void WritePublicSpeakers(List<Person> publicSpeakers)
        {
            var removedDuplicates = publicSpeakers.GroupBy(a => a.ID).Where(a => a.Count() > 1);
            foreach (var r in removedDuplicates) DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.DuplicateFiltered, "Removing duplicated records from {0}: {1} - {2} - {3}", () => new { File = ProgramConstants.PUBLIC_SPEAKERS_FILENAME, ID = r.Key, Saved = DiagnosticLogHelper.Capture(r.First()), Filtered = DiagnosticLogHelper.Capture(r.Skip(1)) }, false);
            WriteVersionedData(ProgramConstants.PUBLIC_SPEAKERS_FILENAME, publicSpeakers.GroupBy(a => a.ID).Select(a => a.First()).ToList());
        }

        /// <summary>
        /// Unlike the writers above, this one logs nothing. Repeated IDs are dropped silently,
        /// still keeping the first occurrence.
        /// </summary>
        public void WritePublicSpeakerRequests1(List<PublicSpeakerSharing.PublicSpeakerRequestItem> records)
        {
            WriteVersionedData(ProgramConstants.PUBLIC_SPEAKER_REQUESTS_FILENAME1, records.GroupBy(a => a.ID).Select(a => a.First()).ToList());
        }
    }
}
