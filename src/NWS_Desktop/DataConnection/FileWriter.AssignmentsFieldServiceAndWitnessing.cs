/*
 * Each public method takes a list of one kind of record, drops entries that share a key, and
 * passes the rest to WriteVersionedData with that kind's file name constant. Every method settles
 * duplicates the same way: the first entry in list order is kept. Each group with more than one
 * entry is reported to DiagnosticLogHelper as a DuplicateFiltered event that names the file, the
 * key, the kept record and the dropped records. Weekend meeting schedules are keyed by UniqueKey
 * and every other kind by ID. Logging always happens before the write, and the caller's list is
 * left as it was because a new list is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.Helpers;

namespace NWS_Desktop.DataConnection
{
    public partial class FileWriter
    {

        /// <summary>
        /// Unlike the other writers, this one groups by UniqueKey instead of ID, so two schedules
        /// with equal IDs but different UniqueKey values are both written.
        /// </summary>
        public void WriteWeekendMeetingSchedules(List<WeekendMeetingSchedule> weekendMeetingSchedule)
        {
            // GroupBy keeps source order inside each group, so First() is the earliest entry and
            // Skip(1) holds every later one. The payload is built inside a lambda rather than
            // passed as a ready object.
            foreach (var weekendMeetingGroup in weekendMeetingSchedule.GroupBy(x => x.UniqueKey).Where(x => x.Count() > 1))
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.DuplicateFiltered, nameof(FileWriter), () => new { file = ProgramConstants.WEEKEND_MEETING_SCHEDULES_FILENAME, id = weekendMeetingGroup.Key, kept = DiagnosticLogHelper.Capture(weekendMeetingGroup.First()), dropped = DiagnosticLogHelper.Capture(weekendMeetingGroup.Skip(1)) }, false);
            // The grouping is run again here instead of reusing the first pass, so the source list
            // is enumerated twice. Both passes use the same key, so the logged and written results
            // agree.
            WriteVersionedData(ProgramConstants.WEEKEND_MEETING_SCHEDULES_FILENAME, weekendMeetingSchedule.GroupBy(x => x.UniqueKey).Select(x => x.First()).ToList());
        }

        /// <summary>
        /// For example, IDs [A, B, A, C, A] log one event for A, with the first A kept and two
        /// dropped, and write [A, B, C].
        /// </summary>
        public void WriteAssignments(List<Assignment> assignments)
        {
            // Only groups with a count above one produce an event. An empty list or a list of
            // distinct IDs logs nothing.
            foreach (var dupGroup in assignments.GroupBy(a => a.ID).Where(a => a.Count() > 1))
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.DuplicateFiltered, nameof(FileWriter), () => new { file = ProgramConstants.ASSIGNMENTS_FILENAME, id = dupGroup.Key, kept = DiagnosticLogHelper.Capture(dupGroup.First()), dropped = DiagnosticLogHelper.Capture(dupGroup.Skip(1)) }, false);
            // Select(First) keeps each key's first entry, and the keys appear in the order they
            // first occur in the input.
            WriteVersionedData(ProgramConstants.ASSIGNMENTS_FILENAME, assignments.GroupBy(a => a.ID).Select(a => a.First()).ToList());
        }

        public void WriteDuties(List<Duty> duties)
        {
            foreach (var dupGroup in duties.GroupBy(a => a.ID).Where(a => a.Count() > 1))
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.DuplicateFiltered, nameof(FileWriter), () => new { file = ProgramConstants.DUTIES_FILENAME, id = dupGroup.Key, kept = DiagnosticLogHelper.Capture(dupGroup.First()), dropped = DiagnosticLogHelper.Capture(dupGroup.Skip(1)) }, false);
            // An empty input still reaches WriteVersionedData, as an empty list.
            WriteVersionedData(ProgramConstants.DUTIES_FILENAME, duties.GroupBy(a => a.ID).Select(a => a.First()).ToList());
        }

        public void WriteFieldServiceLocations(List<FieldServiceLocation> fieldServiceLocations)
        {
            foreach (var dupGroup in fieldServiceLocations.GroupBy(a => a.ID).Where(a => a.Count() > 1))
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.DuplicateFiltered, nameof(FileWriter), () => new { file = ProgramConstants.FIELD_SERVICE_LOCATIONS_FILENAME, id = dupGroup.Key, kept = DiagnosticLogHelper.Capture(dupGroup.First()), dropped = DiagnosticLogHelper.Capture(dupGroup.Skip(1)) }, false);
            WriteVersionedData(ProgramConstants.FIELD_SERVICE_LOCATIONS_FILENAME, fieldServiceLocations.GroupBy(a => a.ID).Select(a => a.First()).ToList());
        }

        /// <summary>
        /// This method has the same steps as its siblings; the braces around the loop body change
        /// nothing.
        /// </summary>
        public void WriteFieldServiceMeetings(List<FieldServiceMeeting> fieldServiceMeetings)
        {
            foreach (var dupGroup in fieldServiceMeetings.GroupBy(a => a.ID).Where(a => a.Count() > 1))
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.DuplicateFiltered, nameof(FileWriter), () => new { file = ProgramConstants.FIELD_SERVICE_MEETINGS_FILENAME, id = dupGroup.Key, kept = DiagnosticLogHelper.Capture(dupGroup.First()), dropped = DiagnosticLogHelper.Capture(dupGroup.Skip(1)) }, false);
            }

            // Records dropped here are not returned or changed; they appear only in the diagnostic
            // event logged above.
            WriteVersionedData(ProgramConstants.FIELD_SERVICE_MEETINGS_FILENAME, fieldServiceMeetings.GroupBy(a => a.ID).Select(a => a.First()).ToList());
        }

        public void WriteFieldServiceTemplates(List<FieldServiceTemplate> fieldServiceTemplates)
        {
            foreach (var dupGroup in fieldServiceTemplates.GroupBy(a => a.ID).Where(a => a.Count() > 1))
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.DuplicateFiltered, nameof(FileWriter), () => new { file = ProgramConstants.FIELD_SERVICE_TEMPLATES_FILENAME, id = dupGroup.Key, kept = DiagnosticLogHelper.Capture(dupGroup.First()), dropped = DiagnosticLogHelper.Capture(dupGroup.Skip(1)) }, false);
            WriteVersionedData(ProgramConstants.FIELD_SERVICE_TEMPLATES_FILENAME, fieldServiceTemplates.GroupBy(a => a.ID).Select(a => a.First()).ToList());
        }

        public void WritePublicWitnessingLocations(List<PublicWitnessingLocation> publicWitnessingLocations)
        {
            // The file name constant in the log payload must match the one passed to
            // WriteVersionedData so that the event points to the file that was written.
            foreach (var dupGroup in publicWitnessingLocations.GroupBy(a => a.ID).Where(a => a.Count() > 1))
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.DuplicateFiltered, nameof(FileWriter), () => new { file = ProgramConstants.PUBLIC_WITNESSING_LOCATIONS_FILENAME, id = dupGroup.Key, kept = DiagnosticLogHelper.Capture(dupGroup.First()), dropped = DiagnosticLogHelper.Capture(dupGroup.Skip(1)) }, false);
            WriteVersionedData(ProgramConstants.PUBLIC_WITNESSING_LOCATIONS_FILENAME, publicWitnessingLocations.GroupBy(a => a.ID).Select(a => a.First()).ToList());
        }

        public void WritePublicWitnessingReservations(List<PublicWitnessingReservation> publicWitnessingReservations)
        {
            foreach (var dupGroup in publicWitnessingReservations.GroupBy(a => a.ID).Where(a => a.Count() > 1))
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.DuplicateFiltered, nameof(FileWriter), () => new { file = ProgramConstants.PUBLIC_WITNESSING_RESERVATIONS_FILENAME, id = dupGroup.Key, kept = DiagnosticLogHelper.Capture(dupGroup.First()), dropped = DiagnosticLogHelper.Capture(dupGroup.Skip(1)) }, false);
            // A null list would fail in GroupBy in the loop above before this line runs, so
            // nothing is written for it.
            WriteVersionedData(ProgramConstants.PUBLIC_WITNESSING_RESERVATIONS_FILENAME, publicWitnessingReservations.GroupBy(a => a.ID).Select(a => a.First()).ToList());
        }

        public void WritePublicWitnessingTemplates(List<PublicWitnessingTemplate> publicWitnessingTemplates)
        {
            foreach (var dupGroup in publicWitnessingTemplates.GroupBy(a => a.ID).Where(a => a.Count() > 1))
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.DuplicateFiltered, nameof(FileWriter), () => new { file = ProgramConstants.PUBLIC_WITNESSING_TEMPLATES_FILENAME, id = dupGroup.Key, kept = DiagnosticLogHelper.Capture(dupGroup.First()), dropped = DiagnosticLogHelper.Capture(dupGroup.Skip(1)) }, false);
            // Any change to the keep-first rule must be made in both the logging loop and this
            // line, or the logged kept record will differ from the one written.
            WriteVersionedData(ProgramConstants.PUBLIC_WITNESSING_TEMPLATES_FILENAME, publicWitnessingTemplates.GroupBy(a => a.ID).Select(a => a.First()).ToList());
        }
    }
}
