/*
 * Each public method turns one data file under a bundle path into a typed list, using
 * Newtonsoft.Json to parse the file's JSON. The steps are the same in every method: build the file
 * name, log a read-started event, and stop there with an empty list if the file is absent.
 * Otherwise the method reads the text with one of two reader methods chosen by useZipEntry,
 * deserializes it, records a snapshot and returns the list. Any exception is caught: a Failed
 * checkpoint is logged at once, and further error logging is handed to a background task. Each
 * method takes what it needs from its arguments, the ProgramConstants names and the reader
 * helpers, so the loaders can be called independently and in any order. The literature loader and
 * the persons loader each differ slightly from the others at the end.
 */
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// Loads JSON-backed congregation data collections from versioned data files.
/// 
/// Primary responsibilities:
///  - Load congregation announcements, documents, events, field service reports, and groups
///  - Load families, circuits, and public speaker data
///  - Load literature items, literature requests, attendance records, and persons
///  - Read files either directly or through decryption
///  - Log each read and any failure to the diagnostics log; failures return an empty list
/// </summary>
public sealed partial class DataFileLoader
{
    // Announcements
    public List<CongregationAnnouncement> LoadAnnouncements(string bundlePath, bool useZipEntry)
    {
        // The path is built by plain concatenation of bundlePath, the announcements file name, the
        // version separator, the version-75 tag and the extension. No directory separator is
        // inserted, so bundlePath must already end with one, or be meant as a file-name prefix.
        // Only the version-75 name is looked up, so a file saved under any other version tag
        // counts as missing.
        var fileName = bundlePath + ProgramConstants.CONGREGATION_ANNOUNCEMENTS_FILENAME + ProgramConstants.MY_DATA_VERSION_SEPARATOR + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;

        // The start event is written before the existence check, so a missing file still leaves a
        // read-started entry with nothing after it. The detail is a lambda, so its text is built
        // only if DiagnosticLogHelper invokes it.
        DiagnosticLogHelper.Write(
            DiagnosticLogHelper.LogEventKind.ReadStarted,
            StringResolver.GetString(-280989852),
            () => $"File: {Path.GetFileName(fileName)}");

        // Starting with an empty list makes that list the result on every path that never reaches
        // a successful deserialization: missing file, blank content, or an exception thrown before
        // the assignment.
        var result = new List<CongregationAnnouncement>();

        // A missing file is not treated as an error. It produces no Failed event and no exception
        // log, only the empty list.
        if (File.Exists(fileName))
        {
            try
            {
                // useZipEntry picks the reader: true calls DecryptFileContent and false calls
                // ReadDecryptedFile. Either one must return JSON text, and anything either one
                // throws goes to the catch below.
                var json = useZipEntry ? DecryptFileContent(fileName) : ReadDecryptedFile(fileName);
                // Null, empty or whitespace-only text is skipped before Newtonsoft sees it. A
                // zero-byte file therefore returns an empty list and records no snapshot.
                if (!string.IsNullOrWhiteSpace(json))
                {
                    // DeserializeObject returns null when the whole text is the JSON literal null;
                    // the coalesce turns that into an empty list. Malformed JSON, or JSON that
                    // does not map to a list of this type, throws and is handled by the catch.
                    result = JsonConvert.DeserializeObject<List<CongregationAnnouncement>>(json) ?? new List<CongregationAnnouncement>();
                    // The snapshot is recorded only after result holds the parsed list. If this
                    // call throws, the catch logs a failure, but the method still returns the
                    // parsed list, because result was assigned first.
                    DiagnosticLogHelper.RecordLoadedSnapshot(fileName, json, result);
                }
            }
            catch (Exception ex)
            {
                // The Failed event is written synchronously and flagged as a checkpoint. Its
                // detail combines the file name with DiagnosticLogHelper.CaptureFailure's text for
                // the exception, under a fixed label for the collection.
                DiagnosticLogHelper.Write(
                    DiagnosticLogHelper.LogEventKind.Failed,
                    "Congregation announcements",
                    () => $"File: {Path.GetFileName(fileName)}\n{DiagnosticLogHelper.CaptureFailure(ex)}",
                    checkpoint: true);
                // The exception log is started on the thread pool and its task is discarded. The
                // method returns without waiting for it, and an exception thrown inside that
                // logging never reaches the caller. The tag passed in is the name ExceptionHelper
                // records, which is not this method's name.
                _ = System.Threading.Tasks.Task.Run(() => ExceptionHelper.LogException(ex, "GetCongregationAnnouncements"));
            }
        }

        // On the failure path this is normally the empty list from above; it holds data only when
        // the exception came after deserialization.
        return result;
    }

    // Documents
    public List<CongregationDocument> LoadDocuments(string bundlePath, bool useZipEntry)
    {
        // The file name is built exactly as in LoadAnnouncements, with the documents name in
        // place. The separator, version tag and extension constants are shared by every loader, so
        // changing one of them renames all the files together.
        var fileName = bundlePath + ProgramConstants.CONGREGATION_DOCUMENTS_FILENAME + ProgramConstants.MY_DATA_VERSION_SEPARATOR + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;

        DiagnosticLogHelper.Write(
            DiagnosticLogHelper.LogEventKind.ReadStarted,
            StringResolver.GetString(-280989852),
            () => $"File: {Path.GetFileName(fileName)}");

        var result = new List<CongregationDocument>();

        if (File.Exists(fileName))
        {
            try
            {
                // The same useZipEntry switch between DecryptFileContent and ReadDecryptedFile
                // applies. A caller that passes the wrong flag gets whatever that reader does with
                // the file, and any throw is caught below.
                var json = useZipEntry ? DecryptFileContent(fileName) : ReadDecryptedFile(fileName);
                if (!string.IsNullOrWhiteSpace(json))
                {
                    // The coalesce means a file containing just null loads as zero documents
                    // instead of null.
                    result = JsonConvert.DeserializeObject<List<CongregationDocument>>(json) ?? new List<CongregationDocument>();
                    DiagnosticLogHelper.RecordLoadedSnapshot(fileName, json, result);
                }
            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write(
                    DiagnosticLogHelper.LogEventKind.Failed,
                    "Congregation documents",
                    () => $"File: {Path.GetFileName(fileName)}\n{DiagnosticLogHelper.CaptureFailure(ex)}",
                    checkpoint: true);
                // This is fire-and-forget, like the other loaders. The caller may use the empty
                // list before this background log entry has been written.
                _ = System.Threading.Tasks.Task.Run(() => ExceptionHelper.LogException(ex, "GetCongregationDocuments"));
            }
        }

        return result;
    }

    // Events
    public List<CongregationEvent> LoadEvents(string bundlePath, bool useZipEntry)
    {
        // Events are read from their own version-75 file under bundlePath, named the same way as
        // the other collections.
        var fileName = bundlePath + ProgramConstants.CONGREGATION_EVENTS_FILENAME + ProgramConstants.MY_DATA_VERSION_SEPARATOR + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;

        DiagnosticLogHelper.Write(
            DiagnosticLogHelper.LogEventKind.ReadStarted,
            StringResolver.GetString(-280989852),
            () => $"File: {Path.GetFileName(fileName)}");

        var result = new List<CongregationEvent>();

        if (File.Exists(fileName))
        {
            try
            {
                // The text comes from the reader that useZipEntry selects. Blank text on the next
                // line leaves the list empty without logging a failure.
                var json = useZipEntry ? DecryptFileContent(fileName) : ReadDecryptedFile(fileName);
                if (!string.IsNullOrWhiteSpace(json))
                {
                    // For example, a file holding [] deserializes to an empty list, which is
                    // recorded as a snapshot and returned. This differs from a blank file, which
                    // records no snapshot.
                    result = JsonConvert.DeserializeObject<List<CongregationEvent>>(json) ?? new List<CongregationEvent>();
                    DiagnosticLogHelper.RecordLoadedSnapshot(fileName, json, result);
                }
            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write(
                    DiagnosticLogHelper.LogEventKind.Failed,
                    "Congregation events",
                    () => $"File: {Path.GetFileName(fileName)}\n{DiagnosticLogHelper.CaptureFailure(ex)}",
                    checkpoint: true);
                // The ExceptionHelper tag is the only place the call stack's origin is named. The
                // Failed event above carries only the label and the file name.
                _ = System.Threading.Tasks.Task.Run(() => ExceptionHelper.LogException(ex, "GetCongregationEvents"));
            }
        }

        return result;
    }

    // FSR
    public List<CongregationFieldServiceReport> LoadFieldServiceReports(string bundlePath, bool useZipEntry)
    {
        var fileName = bundlePath + ProgramConstants.CONGREGATION_FIELD_SERVICE_REPORTS_FILENAME + ProgramConstants.MY_DATA_VERSION_SEPARATOR + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;

        // The detail here is an anonymous object with FileName, Exists and Source, not a string.
        // Exists is evaluated whenever the lambda runs, so it is a separate check from the
        // File.Exists test below. Source is "zip" when useZipEntry is true and "file" otherwise,
        // so it records the flag, not what the reader actually did.
        DiagnosticLogHelper.Write(
            DiagnosticLogHelper.LogEventKind.ReadStarted,
            StringResolver.GetString(-280989852),
            () => new { FileName = Path.GetFileName(fileName), Exists = File.Exists(fileName), Source = useZipEntry ? "zip" : "file" });

        var result = new List<CongregationFieldServiceReport>();

        if (File.Exists(fileName))
        {
            try
            {
                // After the read, the flow matches the string-logging loaders; only the log
                // payloads and the error sink differ.
                var json = useZipEntry ? DecryptFileContent(fileName) : ReadDecryptedFile(fileName);
                if (!string.IsNullOrWhiteSpace(json))
                {
                    result = JsonConvert.DeserializeObject<List<CongregationFieldServiceReport>>(json) ?? new List<CongregationFieldServiceReport>();
                    DiagnosticLogHelper.RecordLoadedSnapshot(fileName, json, result);
                }
            }
            catch (Exception ex)
            {
                // The failure payload is structured too: it adds Source next to the file name and
                // the captured failure, so the log shows which reader path was taken.
                DiagnosticLogHelper.Write(
                    DiagnosticLogHelper.LogEventKind.Failed,
                    "Field service reports",
                    () => new { FileName = Path.GetFileName(fileName), Source = useZipEntry ? "zip" : "file", Failure = DiagnosticLogHelper.CaptureFailure(ex) },
                    checkpoint: true);
                // The error sink here is DiagnosticLogger.WriteErrorLog, not ExceptionHelper. It
                // receives a resolved message, a newline and the full ex.ToString() text, then the
                // exception itself, a label and false. The lambda captures ex, and the discarded
                // task is not awaited.
                _ = System.Threading.Tasks.Task.Run(() =>
                {
                    DiagnosticLogger.WriteErrorLog(StringResolver.GetString(-280989171) + Environment.NewLine + ex.ToString(), ex, "Field service reports", false);
                });
            }
        }

        return result;
    }

    // FSG
    public List<FieldServiceGroup> LoadFieldServiceGroups(string bundlePath, bool useZipEntry)
    {
        // Field service groups come from a file whose name uses FIELD_SERVICE_GROUPS_FILENAME with
        // the same version and extension suffix.
        var fileName = bundlePath + ProgramConstants.FIELD_SERVICE_GROUPS_FILENAME + ProgramConstants.MY_DATA_VERSION_SEPARATOR + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;

        // Like the report loader, this logs an anonymous object, including an Exists value
        // computed when the lambda runs.
        DiagnosticLogHelper.Write(
            DiagnosticLogHelper.LogEventKind.ReadStarted,
            StringResolver.GetString(-280989852),
            () => new { FileName = Path.GetFileName(fileName), Exists = File.Exists(fileName), Source = useZipEntry ? "zip" : "file" });

        var result = new List<FieldServiceGroup>();

        if (File.Exists(fileName))
        {
            try
            {
                var json = useZipEntry ? DecryptFileContent(fileName) : ReadDecryptedFile(fileName);
                if (!string.IsNullOrWhiteSpace(json))
                {
                    // Each element of the JSON array becomes one FieldServiceGroup. A literal null
                    // file becomes an empty list through the coalesce.
                    result = JsonConvert.DeserializeObject<List<FieldServiceGroup>>(json) ?? new List<FieldServiceGroup>();
                    DiagnosticLogHelper.RecordLoadedSnapshot(fileName, json, result);
                }
            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write(
                    DiagnosticLogHelper.LogEventKind.Failed,
                    "Field service groups",
                    () => new { FileName = Path.GetFileName(fileName), Source = useZipEntry ? "zip" : "file", Failure = DiagnosticLogHelper.CaptureFailure(ex) },
                    checkpoint: true);
                _ = System.Threading.Tasks.Task.Run(() =>
                {
                    // The message key resolved here differs from the one in the report loader, so
                    // the two failures can be told apart in the error log.
                    DiagnosticLogger.WriteErrorLog(StringResolver.GetString(-280986198) + Environment.NewLine + ex.ToString(), ex, "Field service groups", false);
                });
            }
        }

        return result;
    }

    // Groups
    public List<OtherGroup> LoadOtherGroups(string bundlePath, bool useZipEntry)
    {
        // Other groups use OTHER_GROUPS_FILENAME; apart from that, the path rules are those of
        // LoadAnnouncements.
        var fileName = bundlePath + ProgramConstants.OTHER_GROUPS_FILENAME + ProgramConstants.MY_DATA_VERSION_SEPARATOR + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;

        DiagnosticLogHelper.Write(
            DiagnosticLogHelper.LogEventKind.ReadStarted,
            StringResolver.GetString(-280989852),
            () => $"File: {Path.GetFileName(fileName)}");

        var result = new List<OtherGroup>();

        if (File.Exists(fileName))
        {
            try
            {
                var json = useZipEntry ? DecryptFileContent(fileName) : ReadDecryptedFile(fileName);
                if (!string.IsNullOrWhiteSpace(json))
                {
                    // Deserialization errors here are reported under the "Other groups" label and
                    // the GetOtherGroups tag.
                    result = JsonConvert.DeserializeObject<List<OtherGroup>>(json) ?? new List<OtherGroup>();
                    DiagnosticLogHelper.RecordLoadedSnapshot(fileName, json, result);
                }
            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write(
                    DiagnosticLogHelper.LogEventKind.Failed,
                    "Other groups",
                    () => $"File: {Path.GetFileName(fileName)}\n{DiagnosticLogHelper.CaptureFailure(ex)}",
                    checkpoint: true);
                _ = System.Threading.Tasks.Task.Run(() => ExceptionHelper.LogException(ex, "GetOtherGroups"));
            }
        }

        return result;
    }

    // Families
    public List<Family> LoadFamilies(string bundlePath, bool useZipEntry)
    {
        // Families are loaded from FAMILIES_FILENAME with the shared version suffix.
        var fileName = bundlePath + ProgramConstants.FAMILIES_FILENAME + ProgramConstants.MY_DATA_VERSION_SEPARATOR + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;

        DiagnosticLogHelper.Write(
            DiagnosticLogHelper.LogEventKind.ReadStarted,
            StringResolver.GetString(-280989852),
            () => $"File: {Path.GetFileName(fileName)}");

        var result = new List<Family>();

        if (File.Exists(fileName))
        {
            try
            {
                var json = useZipEntry ? DecryptFileContent(fileName) : ReadDecryptedFile(fileName);
                if (!string.IsNullOrWhiteSpace(json))
                {
                    // The parse uses default serializer settings, so JSON nulls overwrite property
                    // values, unlike the person loaders further down.
                    result = JsonConvert.DeserializeObject<List<Family>>(json) ?? new List<Family>();
                    DiagnosticLogHelper.RecordLoadedSnapshot(fileName, json, result);
                }
            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write(
                    DiagnosticLogHelper.LogEventKind.Failed,
                    "Families",
                    () => $"File: {Path.GetFileName(fileName)}\n{DiagnosticLogHelper.CaptureFailure(ex)}",
                    checkpoint: true);
                // Logging runs in the background, and the empty list is returned at once.
                _ = System.Threading.Tasks.Task.Run(() => ExceptionHelper.LogException(ex, "GetFamilies"));
            }
        }

        return result;
    }
    // Circuits
    public List<Circuit> LoadCircuits(string bundlePath, bool useZipEntry)
    {
        // Circuits follow the same naming. A bundlePath without a trailing separator yields a
        // sibling file name, which usually does not exist, so an empty list comes back silently.
        var fileName = bundlePath + ProgramConstants.CIRCUITS_FILENAME + ProgramConstants.MY_DATA_VERSION_SEPARATOR + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;

        DiagnosticLogHelper.Write(
            DiagnosticLogHelper.LogEventKind.ReadStarted,
            StringResolver.GetString(-280989852),
            () => $"File: {Path.GetFileName(fileName)}");

        var result = new List<Circuit>();

        if (File.Exists(fileName))
        {
            try
            {
                var json = useZipEntry ? DecryptFileContent(fileName) : ReadDecryptedFile(fileName);
                if (!string.IsNullOrWhiteSpace(json))
                {
                    // An empty circuits list can mean a missing file, a blank file, [] or null
                    // content, or a caught failure. Only the last one leaves a Failed event.
                    result = JsonConvert.DeserializeObject<List<Circuit>>(json) ?? new List<Circuit>();
                    DiagnosticLogHelper.RecordLoadedSnapshot(fileName, json, result);
                }
            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write(
                    DiagnosticLogHelper.LogEventKind.Failed,
                    "Circuits",
                    () => $"File: {Path.GetFileName(fileName)}\n{DiagnosticLogHelper.CaptureFailure(ex)}",
                    checkpoint: true);
                _ = System.Threading.Tasks.Task.Run(() => ExceptionHelper.LogException(ex, "GetCircuits"));
            }
        }

        return result;
    }

    // Public Speaker Congregations
    public List<PublicSpeakerCongregation> LoadSpeakerCongregations(string bundlePath, bool useZipEntry)
    {
        // Speaker congregations are read from PUBLIC_SPEAKER_CONGREGATIONS_FILENAME.
        var fileName = bundlePath + ProgramConstants.PUBLIC_SPEAKER_CONGREGATIONS_FILENAME + ProgramConstants.MY_DATA_VERSION_SEPARATOR + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;

        DiagnosticLogHelper.Write(
            DiagnosticLogHelper.LogEventKind.ReadStarted,
            StringResolver.GetString(-280989852),
            () => $"File: {Path.GetFileName(fileName)}");

        var result = new List<PublicSpeakerCongregation>();

        if (File.Exists(fileName))
        {
            try
            {
                var json = useZipEntry ? DecryptFileContent(fileName) : ReadDecryptedFile(fileName);
                if (!string.IsNullOrWhiteSpace(json))
                {
                    // The deserialization result, coalesced to an empty list, is what the snapshot
                    // records and the caller receives.
                    result = JsonConvert.DeserializeObject<List<PublicSpeakerCongregation>>(json) ?? new List<PublicSpeakerCongregation>();
                    DiagnosticLogHelper.RecordLoadedSnapshot(fileName, json, result);
                }
            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write(
                    DiagnosticLogHelper.LogEventKind.Failed,
                    "Public speaker congregations",
                    () => $"File: {Path.GetFileName(fileName)}\n{DiagnosticLogHelper.CaptureFailure(ex)}",
                    checkpoint: true);
                _ = System.Threading.Tasks.Task.Run(() => ExceptionHelper.LogException(ex, "GetPublicSpeakerCongregations"));
            }
        }

        return result;
    }

    // Public Speakers
    public List<Person> LoadPublicSpeakers(string bundlePath, bool useZipEntry)
    {
        // Public speakers come back as Person objects from their own file, separate from the
        // registered-persons file used by LoadPersonsReportingSuccess.
        var fileName = bundlePath + ProgramConstants.PUBLIC_SPEAKERS_FILENAME + ProgramConstants.MY_DATA_VERSION_SEPARATOR + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;

        // The start event logs the structured FileName/Exists/Source detail, as the field-service
        // loaders do.
        DiagnosticLogHelper.Write(
            DiagnosticLogHelper.LogEventKind.ReadStarted,
            StringResolver.GetString(-280989852),
            () => new { FileName = Path.GetFileName(fileName), Exists = File.Exists(fileName), Source = useZipEntry ? "zip" : "file" });

        var result = new List<Person>();

        if (File.Exists(fileName))
        {
            try
            {
                var json = useZipEntry ? DecryptFileContent(fileName) : ReadDecryptedFile(fileName);
                if (!string.IsNullOrWhiteSpace(json))
                {
                    // NullValueHandling.Ignore makes Newtonsoft skip JSON properties whose value
                    // is null. Those Person properties keep whatever the constructor or
                    // initializers gave them instead of being set to null.
                    result = JsonConvert.DeserializeObject<List<Person>>(json, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }) ?? new List<Person>();
                    DiagnosticLogHelper.RecordLoadedSnapshot(fileName, json, result);
                }
            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write(
                    DiagnosticLogHelper.LogEventKind.Failed,
                    "Public speakers",
                    () => new { FileName = Path.GetFileName(fileName), Source = useZipEntry ? "zip" : "file", Failure = DiagnosticLogHelper.CaptureFailure(ex) },
                    checkpoint: true);
                _ = System.Threading.Tasks.Task.Run(() =>
                {
                    // Failures go to DiagnosticLogger.WriteErrorLog with their own resolved
                    // message and the "Public speakers" label, on a discarded background task.
                    DiagnosticLogger.WriteErrorLog(StringResolver.GetString(-280986420) + Environment.NewLine + ex.ToString(), ex, "Public speakers", false);
                });
            }
        }

        return result;
    }

    // Public Speaker Requests
    public List<PublicSpeakerRequest> LoadSpeakerRequests(string bundlePath, bool useZipEntry)
    {
        // Speaker requests use PUBLIC_SPEAKER_REQUESTS_FILENAME and the same version-75 suffix.
        var fileName = bundlePath + ProgramConstants.PUBLIC_SPEAKER_REQUESTS_FILENAME + ProgramConstants.MY_DATA_VERSION_SEPARATOR + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;

        DiagnosticLogHelper.Write(
            DiagnosticLogHelper.LogEventKind.ReadStarted,
            StringResolver.GetString(-280989852),
            () => $"File: {Path.GetFileName(fileName)}");

        var result = new List<PublicSpeakerRequest>();

        if (File.Exists(fileName))
        {
            try
            {
                var json = useZipEntry ? DecryptFileContent(fileName) : ReadDecryptedFile(fileName);
                if (!string.IsNullOrWhiteSpace(json))
                {
                    // Default settings apply here: no null-ignoring, unlike the Person loaders.
                    result = JsonConvert.DeserializeObject<List<PublicSpeakerRequest>>(json) ?? new List<PublicSpeakerRequest>();
                    DiagnosticLogHelper.RecordLoadedSnapshot(fileName, json, result);
                }
            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write(
                    DiagnosticLogHelper.LogEventKind.Failed,
                    "Public speaker requests",
                    () => $"File: {Path.GetFileName(fileName)}\n{DiagnosticLogHelper.CaptureFailure(ex)}",
                    checkpoint: true);
                _ = System.Threading.Tasks.Task.Run(() => ExceptionHelper.LogException(ex, "GetPublicSpeakerRequests"));
            }
        }

        return result;
    }
    // Attendance
    public List<MeetingAttendanceRecord> LoadAttendanceRecords(string bundlePath, bool useZipEntry)
    {
        // Attendance records use MEETING_ATTENDANCE_RECORDS_FILENAME; everything else matches
        // LoadAnnouncements.
        var fileName = bundlePath + ProgramConstants.MEETING_ATTENDANCE_RECORDS_FILENAME + ProgramConstants.MY_DATA_VERSION_SEPARATOR + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;

        DiagnosticLogHelper.Write(
            DiagnosticLogHelper.LogEventKind.ReadStarted,
            StringResolver.GetString(-280989852),
            () => $"File: {Path.GetFileName(fileName)}");

        var result = new List<MeetingAttendanceRecord>();

        if (File.Exists(fileName))
        {
            try
            {
                var json = useZipEntry ? DecryptFileContent(fileName) : ReadDecryptedFile(fileName);
                if (!string.IsNullOrWhiteSpace(json))
                {
                    // A parsed attendance list is returned as-is, with no filtering or ordering
                    // applied.
                    result = JsonConvert.DeserializeObject<List<MeetingAttendanceRecord>>(json) ?? new List<MeetingAttendanceRecord>();
                    DiagnosticLogHelper.RecordLoadedSnapshot(fileName, json, result);
                }
            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write(
                    DiagnosticLogHelper.LogEventKind.Failed,
                    "Attendance records",
                    () => $"File: {Path.GetFileName(fileName)}\n{DiagnosticLogHelper.CaptureFailure(ex)}",
                    checkpoint: true);
                _ = System.Threading.Tasks.Task.Run(() => ExceptionHelper.LogException(ex, "GetMeetingAttendanceRecords"));
            }
        }

        return result;
    }
    // Literature
    public List<LiteratureItem> LoadLiterature(string bundlePath, bool useZipEntry)
    {
        // Literature items use LITERATURE_ITEMS_FILENAME. This is the one loader whose return
        // value is not the deserialized list itself.
        var fileName = bundlePath + ProgramConstants.LITERATURE_ITEMS_FILENAME + ProgramConstants.MY_DATA_VERSION_SEPARATOR + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;

        DiagnosticLogHelper.Write(
            DiagnosticLogHelper.LogEventKind.ReadStarted,
            StringResolver.GetString(-280989852),
            () => $"File: {Path.GetFileName(fileName)}");

        var result = new List<LiteratureItem>();

        if (File.Exists(fileName))
        {
            try
            {
                var json = useZipEntry ? DecryptFileContent(fileName) : ReadDecryptedFile(fileName);
                if (!string.IsNullOrWhiteSpace(json))
                {
                    // The deserialized list still holds every item, including those flagged
                    // Deleted.
                    result = JsonConvert.DeserializeObject<List<LiteratureItem>>(json) ?? new List<LiteratureItem>();
                    // The snapshot therefore records the full file contents. For example, 5 items
                    // with 2 marked Deleted give a 5-item snapshot, and the caller gets 3.
                    DiagnosticLogHelper.RecordLoadedSnapshot(fileName, json, result);
                }
            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write(
                    DiagnosticLogHelper.LogEventKind.Failed,
                    "Literature items",
                    () => $"File: {Path.GetFileName(fileName)}\n{DiagnosticLogHelper.CaptureFailure(ex)}",
                    checkpoint: true);
                _ = System.Threading.Tasks.Task.Run(() => ExceptionHelper.LogException(ex, "GetLiteratureList"));
            }
        }

        // Items flagged Deleted stay in the file but are never handed to callers. The returned
        // list is a new list, even when nothing was filtered out.
        return result.Where(x => !x.Deleted).ToList();
    }

    // Other Item Requests
    public List<LiteratureRequest> LoadLiteratureRequests(string bundlePath, bool useZipEntry)
    {
        // Literature requests use LITERATURE_REQUESTS_FILENAME. Unlike the items loader, no
        // Deleted filtering is applied to them.
        var fileName = bundlePath + ProgramConstants.LITERATURE_REQUESTS_FILENAME + ProgramConstants.MY_DATA_VERSION_SEPARATOR + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;

        DiagnosticLogHelper.Write(
            DiagnosticLogHelper.LogEventKind.ReadStarted,
            StringResolver.GetString(-280989852),
            () => $"File: {Path.GetFileName(fileName)}");

        var result = new List<LiteratureRequest>();

        if (File.Exists(fileName))
        {
            try
            {
                var json = useZipEntry ? DecryptFileContent(fileName) : ReadDecryptedFile(fileName);
                if (!string.IsNullOrWhiteSpace(json))
                {
                    // Requests are returned exactly as deserialized.
                    result = JsonConvert.DeserializeObject<List<LiteratureRequest>>(json) ?? new List<LiteratureRequest>();
                    DiagnosticLogHelper.RecordLoadedSnapshot(fileName, json, result);
                }
            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write(
                    DiagnosticLogHelper.LogEventKind.Failed,
                    "Literature requests",
                    () => $"File: {Path.GetFileName(fileName)}\n{DiagnosticLogHelper.CaptureFailure(ex)}",
                    checkpoint: true);
                _ = System.Threading.Tasks.Task.Run(() => ExceptionHelper.LogException(ex, "GetLiteratureRequests"));
            }
        }

        return result;
    }

    // Registered Persons
    public List<Person> LoadPersonsReportingSuccess(string bundlePath, bool useZipEntry, out bool isZipExists)
    {
        // The out parameter has to be assigned on every path, so it starts false. It stays false
        // for a missing file, blank content, or an exception raised before the flag is set.
        isZipExists = false;

        // The list is created before the file name is built, but it serves the same role as in the
        // other loaders: it is the default result.
        var result = new List<Person>();

        var fileName = bundlePath + ProgramConstants.PERSONS_FILENAME + ProgramConstants.MY_DATA_VERSION_SEPARATOR + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;

        DiagnosticLogHelper.Write(
            DiagnosticLogHelper.LogEventKind.ReadStarted,
            StringResolver.GetString(-280989852),
            () => $"File: {Path.GetFileName(fileName)}");

        if (File.Exists(fileName))
        {
            try
            {
                var json = useZipEntry ? DecryptFileContent(fileName) : ReadDecryptedFile(fileName);
                if (!string.IsNullOrWhiteSpace(json))
                {
                    // Like LoadPublicSpeakers, this ignores JSON nulls when filling Person
                    // properties. There is no coalesce here: the deserializer's own return value
                    // is used directly.
                    result = JsonConvert.DeserializeObject<List<Person>>(json, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                    DiagnosticLogHelper.RecordLoadedSnapshot(fileName, json, result);
                    // The flag is true only when the deserializer produced a list. For example, []
                    // gives true with zero persons, while the literal null gives false. Because
                    // the flag is set after the snapshot call, a throw from RecordLoadedSnapshot
                    // leaves it false even though result already holds the parsed persons.
                    isZipExists = result != null;
                }
            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write(
                    DiagnosticLogHelper.LogEventKind.Failed,
                    "Registered persons",
                    () => $"File: {Path.GetFileName(fileName)}\n{DiagnosticLogHelper.CaptureFailure(ex)}",
                    checkpoint: true);
                // As elsewhere, the exception log runs in the background, and isZipExists still
                // reflects only what happened before the throw.
                _ = System.Threading.Tasks.Task.Run(() => ExceptionHelper.LogException(ex, "GetRegisteredPersons"));
            }
        }

        // Callers should read isZipExists together with this list, not the list's count alone, to
        // tell a loaded file from a default result.
        return result;
    }

}
