/*
 * Reads each kind of stored program data from its own versioned file under a caller-given root
 * folder and turns the JSON text into a typed list. Every loader builds the path the same way,
 * then chooses between DecryptFileContent and ReadDecryptedFile using the decrypt flag, and hands
 * the text to Newtonsoft.Json. All but the public speaker requests loader log the request, skip
 * blank files and catch any failure. After a caught failure they write a structured log entry plus
 * a background error log and still return a list. The speaker requests loader logs nothing and
 * lets failures reach the caller. The shown methods keep no state between calls, so they can be
 * called in any order.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using PublicSpeakerSharing;

public sealed partial class DataFileLoader
{
    /// <summary>
    /// Returns an empty list when the file is missing, holds only whitespace, or fails to read or
    /// parse. It returns null only when the file's JSON is the literal null, which is why the
    /// return type is nullable.
    /// </summary>
    public List<AwayPeriod>? LoadAwayPeriods(string webRootPath, bool decrypt)
    {
        // Starts as an empty list so that every path that never reaches a successful parse still
        // returns a non-null list.
        List<AwayPeriod> itemsToReturn = new List<AwayPeriod>();

        // Plain concatenation with no separator added, so webRootPath must already end with a
        // directory separator; a root such as C:\Data with no trailing backslash would have the
        // file name glued onto the folder name "Data".
        string theFilePathString = webRootPath + ProgramConstants.UNAVAILABLE_PERIODS_FILENAME + ProgramConstants.MY_DATA_VERSION_SEPARATOR + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
        // Logged before the existence check, so a missing file leaves only this entry, which
        // carries the full path and the requested mode.
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadStarted, "Away periods load requested.", () => new { FilePath = theFilePathString, EncryptedRequested = decrypt }, checkpoint: false);

        // A missing file is not treated as an error: nothing is logged as failed and the empty
        // list from above is returned.
        if (File.Exists(theFilePathString))
        {
            try
            {
                // The flag only picks which of the class's two readers supplies the text;
                // everything after this line is the same either way, and any exception from either
                // reader is caught below.
                var rawContent = decrypt ? DecryptFileContent(theFilePathString) : ReadDecryptedFile(theFilePathString);

                // A file of only whitespace is skipped here, so it yields the empty list instead
                // of reaching the parser.
                if (!string.IsNullOrWhiteSpace(rawContent))
                {
                    // Malformed JSON throws and lands in the catch; the JSON literal null parses
                    // without error and replaces the empty list with null.
                    itemsToReturn = JsonConvert.DeserializeObject<List<AwayPeriod>>(rawContent);
                    // Runs only after a successful parse; if this call throws, itemsToReturn
                    // already holds the parsed list, so that list is returned even though a
                    // failure is logged.
                    DiagnosticLogHelper.RecordLoadedSnapshot(theFilePathString, rawContent, itemsToReturn);
                }
            }
            catch (Exception ex)
            {
                // The structured failure entry is written on the calling thread with checkpoint
                // set, before the method returns.
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "Away periods file failed to load.", () => DiagnosticLogHelper.CaptureFailure(ex), checkpoint: true);
                // The error log runs on the thread pool and is not awaited, so the method returns
                // without waiting for it, and an exception inside that task is not observed here.
                // DateTime.Now is read when the task runs, not when the exception was caught.
                _ = Task.Run(() => DiagnosticLogger.WriteErrorLog($"[{DateTime.Now}] - THE PROGRAM DATA MY_UNAVAILABLE_PERIODS.data FILE WAS CORRUPTED AND FAILED TO OPEN: {Environment.NewLine}{ex}", ex, "Away periods file failed to load.", false));
            }
        }

        // Holds the parsed list, null for a JSON null, or the initial empty list on every other
        // path.
        return itemsToReturn;
    }

    /// <summary>
    /// Differs from the other loaders: no logging, no blank-content check and no try/catch, so
    /// read, decrypt and parse exceptions reach the caller. The result is never null.
    /// </summary>
    public List<PublicSpeakerRequestItem> LoadPublicSpeakerRequests(string inputWebRootPath, bool decrypt)
    {
        // Same concatenation rule as the other loaders: inputWebRootPath must end with a directory
        // separator.
        string theFilePathString = inputWebRootPath + ProgramConstants.PUBLIC_SPEAKER_REQUESTS_FILENAME1 + ProgramConstants.MY_DATA_VERSION_SEPARATOR + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;

        // A missing file gives a fresh empty list, the only case where this method returns without
        // reading anything.
        if (!File.Exists(theFilePathString))
            return new List<PublicSpeakerRequestItem>();

        // Whatever text comes back goes straight to the parser below, including empty or
        // whitespace-only content.
        string fileContent = decrypt ? DecryptFileContent(theFilePathString) : ReadDecryptedFile(theFilePathString);

        // A parse that yields null, such as the JSON literal null, is turned into an
        // InvalidDataException, so a caller gets either a list or an exception.
        return JsonConvert.DeserializeObject<List<PublicSpeakerRequestItem>>(fileContent)
            ?? throw new InvalidDataException("There was a problem reading the program's line schedules data file.");
    }

    /// <summary>
    /// Same flow as LoadAwayPeriods: an empty list on a missing, blank or failing file, and null
    /// only for a JSON null.
    /// </summary>
    public List<EmergencyContact>? LoadEmergencyContacts(string webRootPath, bool decrypt)
    {
        List<EmergencyContact> itemsToReturn = new List<EmergencyContact>();

        // Same path rule: webRootPath must end with a separator, and the name, version separator,
        // version and extension are joined with nothing between them.
        string theFilePathString = webRootPath + ProgramConstants.EMERGENCY_CONTACTS_FILENAME + ProgramConstants.MY_DATA_VERSION_SEPARATOR + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadStarted, "Emergency contacts load requested.", () => new { FilePath = theFilePathString, EncryptedRequested = decrypt }, checkpoint: false);

        if (File.Exists(theFilePathString))
        {
            try
            {
                var rawContent = decrypt ? DecryptFileContent(theFilePathString) : ReadDecryptedFile(theFilePathString);

                // Whitespace-only content keeps the empty list and is not logged as a failure.
                if (!string.IsNullOrWhiteSpace(rawContent))
                {
                    // Plain default deserializer settings, unlike the publisher reports loader
                    // below.
                    itemsToReturn = JsonConvert.DeserializeObject<List<EmergencyContact>>(rawContent);
                    DiagnosticLogHelper.RecordLoadedSnapshot(theFilePathString, rawContent, itemsToReturn);
                }
            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "Emergency contacts file failed to load.", () => DiagnosticLogHelper.CaptureFailure(ex), checkpoint: true);
                // The name in this message is built from the base file name and extension only,
                // without the version part, so it is shorter than the path actually opened; the
                // full path appears only in the ReadStarted entry above.
                _ = Task.Run(()=> DiagnosticLogger.WriteErrorLog($"[{DateTime.Now}] - THE PROGRAM DATA {ProgramConstants.EMERGENCY_CONTACTS_FILENAME + ProgramConstants.MY_DATA_FILE_EXTENSION} FILE WAS CORRUPTED AND FAILED TO OPEN: {Environment.NewLine}{ex}", ex, "Emergency contacts file failed to load.", false));
            }  
        }

        return itemsToReturn;
    }

    /// <summary>
    /// Same flow as the loaders above; the collection expression on the next line creates the same
    /// empty List as new List elsewhere.
    /// </summary>
    public List<PublisherReport>? LoadPublisherReports(string webRootPath, bool decrypt)
    {
        List<PublisherReport> itemsToReturn = [];

        // Needs webRootPath to end with a separator, like every other path built in this class.
        string theFilePathString = webRootPath + ProgramConstants.PUBLISHER_REPORTS_FILENAME + ProgramConstants.MY_DATA_VERSION_SEPARATOR + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadStarted, "Publisher reports load requested.", () => new { FilePath = theFilePathString, EncryptedRequested = decrypt }, checkpoint: false);

        if (File.Exists(theFilePathString))
        {
            try
            {
                var rawContent = decrypt ? DecryptFileContent(theFilePathString) : ReadDecryptedFile(theFilePathString);

                if (!string.IsNullOrWhiteSpace(rawContent))
                {
                    // The only loader that passes settings: with NullValueHandling.Ignore, JSON
                    // properties whose value is null are skipped, so those members keep whatever
                    // value the type gives them on construction instead of being set to null.
                    itemsToReturn = JsonConvert.DeserializeObject<List<PublisherReport>>(rawContent, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                    // The snapshot receives the list as parsed with the null-skipping settings,
                    // not a default parse.
                    DiagnosticLogHelper.RecordLoadedSnapshot(theFilePathString, rawContent, itemsToReturn);
                }
            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "Publisher reports file failed to load.", () => DiagnosticLogHelper.CaptureFailure(ex), checkpoint: true);
                // The file name in this message is a fixed literal, not built from
                // PUBLISHER_REPORTS_FILENAME, so renaming that constant leaves this text
                // unchanged.
                _ = Task.Run(()=> DiagnosticLogger.WriteErrorLog($"[{DateTime.Now}] - THE PROGRAM DATA MY_PUBLISHER_REPORTS.data FILE WAS CORRUPTED AND FAILED TO OPEN: {Environment.NewLine}{ex}", ex, "Publisher reports file failed to load.", false));
            }
        }

        return itemsToReturn;
    }

    /// <summary>
    /// Same flow as LoadAwayPeriods, for CLMSchedule items: an empty list on a missing, blank or
    /// failing file.
    /// </summary>
    public List<CLMSchedule>? LoadClmSchedules(string webRootPath, bool decrypt)
    {
        List<CLMSchedule> itemsToReturn = new List<CLMSchedule>();

        // Path joined by concatenation; a root without a trailing separator produces a different
        // file name rather than an error.
        string theFilePathString = webRootPath + ProgramConstants.CLM_SCHEDULES_FILENAME + ProgramConstants.MY_DATA_VERSION_SEPARATOR + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadStarted, "Class schedules load requested.", () => new { FilePath = theFilePathString, EncryptedRequested = decrypt }, checkpoint: false);

        if (File.Exists(theFilePathString))
        {
            try
            {
                var rawContent = decrypt ? DecryptFileContent(theFilePathString) : ReadDecryptedFile(theFilePathString);

                if (!string.IsNullOrWhiteSpace(rawContent))
                {
                    // Malformed JSON throws into the catch below, and a JSON null returns null to
                    // the caller.
                    itemsToReturn = JsonConvert.DeserializeObject<List<CLMSchedule>>(rawContent);
                    DiagnosticLogHelper.RecordLoadedSnapshot(theFilePathString, rawContent, itemsToReturn);
                }
            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "Class schedules file failed to load.", () => DiagnosticLogHelper.CaptureFailure(ex), checkpoint: true);
                // Fixed literal file name in the message; it does not follow
                // CLM_SCHEDULES_FILENAME or the version suffix.
                _ = Task.Run(()=> DiagnosticLogger.WriteErrorLog($"[{DateTime.Now}] - THE PROGRAM DATA MY_CLM_SCHEDULES.data FILE WAS CORRUPTED AND FAILED TO OPEN: {Environment.NewLine}{ex}", ex, "Class schedules file failed to load.", false));
            }
        }

        return itemsToReturn;
    }

    /// <summary>
    /// Same flow as LoadAwayPeriods, for CLMAssignment items.
    /// </summary>
    public List<CLMAssignment>? LoadClmAssignments(string webRootPath, bool decrypt)
    {
        List<CLMAssignment> itemsToReturn = new List<CLMAssignment>();

        string theFilePathString = webRootPath + ProgramConstants.CLM_ASSIGNMENTS_FILENAME + ProgramConstants.MY_DATA_VERSION_SEPARATOR + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadStarted, "Class assignments load requested.", () => new { FilePath = theFilePathString, EncryptedRequested = decrypt }, checkpoint: false);

        if (File.Exists(theFilePathString))
        {
            try
            {
                // Chooses the reader by the decrypt flag; both outcomes go through the same blank
                // check and parse.
                var rawContent = decrypt ? DecryptFileContent(theFilePathString) : ReadDecryptedFile(theFilePathString);

                if (!string.IsNullOrWhiteSpace(rawContent))
                {
                    // On success this replaces the empty list; on a JSON null the method returns
                    // null.
                    itemsToReturn = JsonConvert.DeserializeObject<List<CLMAssignment>>(rawContent);
                    DiagnosticLogHelper.RecordLoadedSnapshot(theFilePathString, rawContent, itemsToReturn);
                }
            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "Class assignments file failed to load.", () => DiagnosticLogHelper.CaptureFailure(ex), checkpoint: true);
                // Fixed literal file name in the message, independent of CLM_ASSIGNMENTS_FILENAME.
                _ = Task.Run(()=> DiagnosticLogger.WriteErrorLog($"[{DateTime.Now}] - THE PROGRAM DATA MY_CLM_ASSIGNMENTS.data FILE WAS CORRUPTED AND FAILED TO OPEN: {Environment.NewLine}{ex}", ex, "Class assignments file failed to load.", false));
            }
        }

        return itemsToReturn;
    }

    /// <summary>
    /// Same flow as LoadAwayPeriods, for LocalNeed items.
    /// </summary>
    public List<LocalNeed>? LoadLocalNeeds(string webRootPath, bool decrypt)
    {
        List<LocalNeed> itemsToReturn = new List<LocalNeed>();

        string theFilePathString = webRootPath + ProgramConstants.LOCAL_NEEDS_FILENAME + ProgramConstants.MY_DATA_VERSION_SEPARATOR + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadStarted, "Local needs load requested.", () => new { FilePath = theFilePathString, EncryptedRequested = decrypt }, checkpoint: false);

        if (File.Exists(theFilePathString))
        {
            try
            {
                var rawContent = decrypt ? DecryptFileContent(theFilePathString) : ReadDecryptedFile(theFilePathString);

                if (!string.IsNullOrWhiteSpace(rawContent))
                {
                    // Parse errors are caught below and give the empty list; a JSON null gives
                    // null.
                    itemsToReturn = JsonConvert.DeserializeObject<List<LocalNeed>>(rawContent);
                    DiagnosticLogHelper.RecordLoadedSnapshot(theFilePathString, rawContent, itemsToReturn);
                }
            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "Local needs file failed to load.", () => DiagnosticLogHelper.CaptureFailure(ex), checkpoint: true);
                // Like the emergency contacts message, the name here is built from the base name
                // and extension and leaves out the version part of the real path.
                _ = Task.Run(()=> DiagnosticLogger.WriteErrorLog($"[{DateTime.Now}] - THE PROGRAM DATA {ProgramConstants.LOCAL_NEEDS_FILENAME + ProgramConstants.MY_DATA_FILE_EXTENSION} FILE WAS CORRUPTED AND FAILED TO OPEN: {Environment.NewLine}{ex}", ex, "Local needs file failed to load.", false));
            }
        }

        return itemsToReturn;
    }

    /// <summary>
    /// Same flow as LoadAwayPeriods, for WeekendMeetingSchedule items.
    /// </summary>
    public List<WeekendMeetingSchedule>? LoadWeekendMeetingSchedules(string webRootPath, bool decrypt)
    {
        List<WeekendMeetingSchedule> itemsToReturn = new List<WeekendMeetingSchedule>();

        string theFilePathString = webRootPath + ProgramConstants.WEEKEND_MEETING_SCHEDULES_FILENAME + ProgramConstants.MY_DATA_VERSION_SEPARATOR + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadStarted, "Weekend meeting schedules load requested.", () => new { FilePath = theFilePathString, EncryptedRequested = decrypt }, checkpoint: false);

        if (File.Exists(theFilePathString))
        {
            try
            {
                var rawContent = decrypt ? DecryptFileContent(theFilePathString) : ReadDecryptedFile(theFilePathString);

                // Whitespace-only content is left as the empty list without a failure entry.
                if (!string.IsNullOrWhiteSpace(rawContent))
                {
                    itemsToReturn = JsonConvert.DeserializeObject<List<WeekendMeetingSchedule>>(rawContent);
                    DiagnosticLogHelper.RecordLoadedSnapshot(theFilePathString, rawContent, itemsToReturn);
                }
            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "Weekend meeting schedules file failed to load.", () => DiagnosticLogHelper.CaptureFailure(ex), checkpoint: true);
                // Fixed literal file name in the message, not derived from
                // WEEKEND_MEETING_SCHEDULES_FILENAME.
                _ = Task.Run(()=> DiagnosticLogger.WriteErrorLog($"[{DateTime.Now}] - THE PROGRAM DATA MY_WEEKEND_MEETING_SCHEDULES.data FILE WAS CORRUPTED AND FAILED TO OPEN: {Environment.NewLine}{ex}", ex, "Weekend meeting schedules file failed to load.", false));
            }
        }

        return itemsToReturn;
    }

    /// <summary>
    /// Same flow as LoadAwayPeriods, for Assignment items.
    /// </summary>
    public List<Assignment>? LoadAssignments(string webRootPath, bool decrypt)
    {
        List<Assignment> itemsToReturn = new List<Assignment>();

        string theFilePathString = webRootPath + ProgramConstants.ASSIGNMENTS_FILENAME + ProgramConstants.MY_DATA_VERSION_SEPARATOR + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadStarted, "Assignments load requested.", () => new { FilePath = theFilePathString, EncryptedRequested = decrypt }, checkpoint: false);

        if (File.Exists(theFilePathString))
        {
            try
            {
                var rawContent = decrypt ? DecryptFileContent(theFilePathString) : ReadDecryptedFile(theFilePathString);

                if (!string.IsNullOrWhiteSpace(rawContent))
                {
                    // On success the parsed list is returned as is; a JSON null returns null.
                    itemsToReturn = JsonConvert.DeserializeObject<List<Assignment>>(rawContent);
                    DiagnosticLogHelper.RecordLoadedSnapshot(theFilePathString, rawContent, itemsToReturn);
                }
            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "Assignments file failed to load.", () => DiagnosticLogHelper.CaptureFailure(ex), checkpoint: true);
                // Fixed literal file name in the message, not derived from ASSIGNMENTS_FILENAME.
                _ = Task.Run(()=> DiagnosticLogger.WriteErrorLog($"[{DateTime.Now}] - THE PROGRAM DATA MY_ASSIGNMENTS.data FILE WAS CORRUPTED AND FAILED TO OPEN: {Environment.NewLine}{ex}", ex, "Assignments file failed to load.", false));
            }
        }

        return itemsToReturn;
    }

    /// <summary>
    /// Same flow as LoadAwayPeriods, for Duty items.
    /// </summary>
    public List<Duty>? LoadDuties(string webRootPath, bool decrypt)
    {
        List<Duty> itemsToReturn = new List<Duty>();

        string theFilePathString = webRootPath + ProgramConstants.DUTIES_FILENAME + ProgramConstants.MY_DATA_VERSION_SEPARATOR + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadStarted, "Duties load requested.", () => new { FilePath = theFilePathString, EncryptedRequested = decrypt }, checkpoint: false);

        if (File.Exists(theFilePathString))
        {
            try
            {
                var rawContent = decrypt ? DecryptFileContent(theFilePathString) : ReadDecryptedFile(theFilePathString);

                if (!string.IsNullOrWhiteSpace(rawContent))
                {
                    // Plain default settings; a parse failure is caught below and the empty list
                    // is returned.
                    itemsToReturn = JsonConvert.DeserializeObject<List<Duty>>(rawContent);
                    DiagnosticLogHelper.RecordLoadedSnapshot(theFilePathString, rawContent, itemsToReturn);
                }
            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "Duties file failed to load.", () => DiagnosticLogHelper.CaptureFailure(ex), checkpoint: true);
                // The message text is a fixed literal whose file stem is not built from
                // DUTIES_FILENAME, so the name shown may not match the path opened; the full path
                // is only in the ReadStarted entry.
                _ = Task.Run(()=> DiagnosticLogger.WriteErrorLog($"[{DateTime.Now}] - THE PROGRAM DATA MY_RESPONSIBILITIES.data FILE WAS CORRUPTED AND FAILED TO OPEN: {Environment.NewLine}{ex}", ex, "Duties file failed to load.", false));
            }
        }

        return itemsToReturn;
    }

    /// <summary>
    /// Same flow as LoadAwayPeriods, for FieldServiceLocation items.
    /// </summary>
    public List<FieldServiceLocation>? LoadFieldServiceLocations(string webRootPath, bool decrypt)
    {
        List<FieldServiceLocation> itemsToReturn = new List<FieldServiceLocation>();

        string theFilePathString = webRootPath + ProgramConstants.FIELD_SERVICE_LOCATIONS_FILENAME + ProgramConstants.MY_DATA_VERSION_SEPARATOR + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadStarted, "Field service locations load requested.", () => new { FilePath = theFilePathString, EncryptedRequested = decrypt }, checkpoint: false);

        if (File.Exists(theFilePathString))
        {
            try
            {
                var rawContent = decrypt ? DecryptFileContent(theFilePathString) : ReadDecryptedFile(theFilePathString);

                if (!string.IsNullOrWhiteSpace(rawContent))
                {
                    // A JSON null returns null; malformed JSON falls to the catch and returns the
                    // empty list.
                    itemsToReturn = JsonConvert.DeserializeObject<List<FieldServiceLocation>>(rawContent);
                    DiagnosticLogHelper.RecordLoadedSnapshot(theFilePathString, rawContent, itemsToReturn);
                }
            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "Field service locations file failed to load.", () => DiagnosticLogHelper.CaptureFailure(ex), checkpoint: true);
                // Fixed literal file name in the message, not derived from
                // FIELD_SERVICE_LOCATIONS_FILENAME.
                _ = Task.Run(()=> DiagnosticLogger.WriteErrorLog($"[{DateTime.Now}] - THE PROGRAM DATA MY_FIELD_SERVICE_LOCATIONS.data FILE WAS CORRUPTED AND FAILED TO OPEN: {Environment.NewLine}{ex}", ex, "Field service locations file failed to load.", false));
            }
        }

        return itemsToReturn;
    }

    /// <summary>
    /// Same flow as LoadAwayPeriods, for FieldServiceMeeting items.
    /// </summary>
    public List<FieldServiceMeeting>? LoadFieldServiceMeetings(string webRootPath, bool decrypt)
    {
        List<FieldServiceMeeting> itemsToReturn = new List<FieldServiceMeeting>();

        string theFilePathString = webRootPath + ProgramConstants.FIELD_SERVICE_MEETINGS_FILENAME + ProgramConstants.MY_DATA_VERSION_SEPARATOR + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadStarted, "Field service meetings load requested.", () => new { FilePath = theFilePathString, EncryptedRequested = decrypt }, checkpoint: false);

        if (File.Exists(theFilePathString))
        {
            try
            {
                var rawContent = decrypt ? DecryptFileContent(theFilePathString) : ReadDecryptedFile(theFilePathString);

                if (!string.IsNullOrWhiteSpace(rawContent))
                {
                    // On success this replaces the empty list and is then passed to the snapshot
                    // call.
                    itemsToReturn = JsonConvert.DeserializeObject<List<FieldServiceMeeting>>(rawContent);
                    DiagnosticLogHelper.RecordLoadedSnapshot(theFilePathString, rawContent, itemsToReturn);
                }
            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "Field service meetings file failed to load.", () => DiagnosticLogHelper.CaptureFailure(ex), checkpoint: true);
                // Fixed literal file name in the message, not derived from
                // FIELD_SERVICE_MEETINGS_FILENAME.
                _ = Task.Run(()=> DiagnosticLogger.WriteErrorLog($"[{DateTime.Now}] - THE PROGRAM DATA MY_FIELD_SERVICE_MEETINGS.data FILE WAS CORRUPTED AND FAILED TO OPEN: {Environment.NewLine}{ex}", ex, "Field service meetings file failed to load.", false));
            }
        }

        return itemsToReturn;
    }

    /// <summary>
    /// Same flow as LoadAwayPeriods, for FieldServiceTemplate items.
    /// </summary>
    public List<FieldServiceTemplate>? LoadFieldServiceTemplates(string webRootPath, bool decrypt)
    {
        List<FieldServiceTemplate> itemsToReturn = new List<FieldServiceTemplate>();

        string theFilePathString = webRootPath + ProgramConstants.FIELD_SERVICE_TEMPLATES_FILENAME + ProgramConstants.MY_DATA_VERSION_SEPARATOR + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadStarted, "Field service templates load requested.", () => new { FilePath = theFilePathString, EncryptedRequested = decrypt }, checkpoint: false);

        if (File.Exists(theFilePathString))
        {
            try
            {
                var rawContent = decrypt ? DecryptFileContent(theFilePathString) : ReadDecryptedFile(theFilePathString);

                if (!string.IsNullOrWhiteSpace(rawContent))
                {
                    // A JSON null returns null; anything unparseable returns the empty list after
                    // logging.
                    itemsToReturn = JsonConvert.DeserializeObject<List<FieldServiceTemplate>>(rawContent);
                    DiagnosticLogHelper.RecordLoadedSnapshot(theFilePathString, rawContent, itemsToReturn);
                }
            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "Field service templates file failed to load.", () => DiagnosticLogHelper.CaptureFailure(ex), checkpoint: true);
                // Name built from the base name and extension, leaving out the version part of the
                // real path.
                _ = Task.Run(()=> DiagnosticLogger.WriteErrorLog($"[{DateTime.Now}] - THE PROGRAM DATA {ProgramConstants.FIELD_SERVICE_TEMPLATES_FILENAME + ProgramConstants.MY_DATA_FILE_EXTENSION} FILE WAS CORRUPTED AND FAILED TO OPEN: {Environment.NewLine}{ex}", ex, "Field service templates file failed to load.", false));
            }
        }

        return itemsToReturn;
    }

    /// <summary>
    /// Same return rules as LoadAwayPeriods, but its log entries carry the file name, an existence
    /// flag and an encryption label instead of the full path.
    /// </summary>
    public List<PublicWitnessingLocation>? LoadPublicWitnessingLocations(string webRootPath, bool decrypt)
    {
        // The local copy of the flag drives both the reader choice and the "encrypted" or
        // "plain-text" label, so the two always agree.
        bool description = decrypt;
        List<PublicWitnessingLocation> itemsToReturn = new List<PublicWitnessingLocation>();

        string theFilePathString = webRootPath + ProgramConstants.PUBLIC_WITNESSING_LOCATIONS_FILENAME + ProgramConstants.MY_DATA_VERSION_SEPARATOR + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
        // Exists in this payload comes from its own File.Exists call, separate from the check
        // below, so the two can differ if the file appears or disappears in between.
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadStarted, "Public witnessing template file load requested.", () => new { File = Path.GetFileName(theFilePathString), Exists = File.Exists(theFilePathString), Encryption = description ? "encrypted" : "plain-text" }, checkpoint: false);

        if (File.Exists(theFilePathString))
        {
            try
            {
                // The reader is chosen from the local copy, which always equals decrypt.
                var rawContent = description ? DecryptFileContent(theFilePathString) : ReadDecryptedFile(theFilePathString);

                if (!string.IsNullOrWhiteSpace(rawContent))
                {
                    // Parsed with default settings; a JSON null returns null, and a failure is
                    // caught below.
                    itemsToReturn = JsonConvert.DeserializeObject<List<PublicWitnessingLocation>>(rawContent);
                    DiagnosticLogHelper.RecordLoadedSnapshot(theFilePathString, rawContent, itemsToReturn);
                }
            }
            catch (Exception ex)
            {
                // This failure entry wraps the captured exception together with the file name and
                // mode, so it identifies the file without the ReadStarted entry.
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "Public witnessing template file failed to load.", () => new { File = Path.GetFileName(theFilePathString), Encryption = description ? "encrypted" : "plain-text", Failure = DiagnosticLogHelper.CaptureFailure(ex) }, checkpoint: true);
                // This background message carries neither a timestamp nor a file name; the
                // structured entry above is what identifies the file.
                _ = Task.Run(() => DiagnosticLogger.WriteErrorLog($"THE PROGRAM DATA FILE WAS CORRUPTED AND FAILED TO OPEN: {Environment.NewLine}{ex}", ex, "Public witnessing template file failed to load.", false));
            }
        }

        return itemsToReturn;
    }

    /// <summary>
    /// Same flow as LoadAwayPeriods, for PublicWitnessingReservation items.
    /// </summary>
    public List<PublicWitnessingReservation>? LoadPublicWitnessingReservations(string webRootPath, bool decrypt)
    {
        List<PublicWitnessingReservation> itemsToReturn = new List<PublicWitnessingReservation>();

        string theFilePathString = webRootPath + ProgramConstants.PUBLIC_WITNESSING_RESERVATIONS_FILENAME + ProgramConstants.MY_DATA_VERSION_SEPARATOR + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadStarted, "Public witnessing reservations load requested.", () => new { FilePath = theFilePathString, EncryptedRequested = decrypt }, checkpoint: false);

        if (File.Exists(theFilePathString))
        {
            try
            {
                var rawContent = decrypt ? DecryptFileContent(theFilePathString) : ReadDecryptedFile(theFilePathString);

                if (!string.IsNullOrWhiteSpace(rawContent))
                {
                    // On success this replaces the empty list; a JSON null returns null.
                    itemsToReturn = JsonConvert.DeserializeObject<List<PublicWitnessingReservation>>(rawContent);
                    DiagnosticLogHelper.RecordLoadedSnapshot(theFilePathString, rawContent, itemsToReturn);
                }
            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "Public witnessing reservations file failed to load.", () => DiagnosticLogHelper.CaptureFailure(ex), checkpoint: true);
                // Fixed literal file name in the message, not derived from
                // PUBLIC_WITNESSING_RESERVATIONS_FILENAME.
                _ = Task.Run(()=> DiagnosticLogger.WriteErrorLog($"[{DateTime.Now}] - THE PROGRAM DATA MY_PUBLIC_WITNESSING_RESERVATIONS.data FILE WAS CORRUPTED AND FAILED TO OPEN: {Environment.NewLine}{ex}", ex, "Public witnessing reservations file failed to load.", false));
            }
        }

        return itemsToReturn;
    }

    /// <summary>
    /// Same flow as LoadAwayPeriods, for PublicWitnessingTemplate items.
    /// </summary>
    public List<PublicWitnessingTemplate>? LoadPublicWitnessingTemplates(string webRootPath, bool decrypt)
    {
        List<PublicWitnessingTemplate> itemsToReturn = new List<PublicWitnessingTemplate>();

        string theFilePathString = webRootPath + ProgramConstants.PUBLIC_WITNESSING_TEMPLATES_FILENAME + ProgramConstants.MY_DATA_VERSION_SEPARATOR + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadStarted, "Public witnessing templates load requested.", () => new { FilePath = theFilePathString, EncryptedRequested = decrypt }, checkpoint: false);

        if (File.Exists(theFilePathString))
        {
            try
            {
                var rawContent = decrypt ? DecryptFileContent(theFilePathString) : ReadDecryptedFile(theFilePathString);

                if (!string.IsNullOrWhiteSpace(rawContent))
                {
                    // Malformed JSON is caught below and yields the empty list; a JSON null yields
                    // null.
                    itemsToReturn = JsonConvert.DeserializeObject<List<PublicWitnessingTemplate>>(rawContent);
                    DiagnosticLogHelper.RecordLoadedSnapshot(theFilePathString, rawContent, itemsToReturn);
                }
            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "Public witnessing templates file failed to load.", () => DiagnosticLogHelper.CaptureFailure(ex), checkpoint: true);
                // Fixed literal file name in the message, not derived from
                // PUBLIC_WITNESSING_TEMPLATES_FILENAME.
                _ = Task.Run(()=> DiagnosticLogger.WriteErrorLog($"[{DateTime.Now}] - THE PROGRAM DATA MY_PUBLIC_WITNESSING_TEMPLATES.data FILE WAS CORRUPTED AND FAILED TO OPEN: {Environment.NewLine}{ex}", ex, "Public witnessing templates file failed to load.", false));
            }
        }

        // As in the other catching loaders, the parsed list, null for a JSON null, or the initial
        // empty list.
        return itemsToReturn;
    }

}
