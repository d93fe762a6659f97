/*
 * Serializes the program's data objects to JSON and writes them under fixed folders:
 * configuration, registration key, settings, data timestamps, meeting data and versioned
 * congregation datasets. Each JSON string is gzip-compressed by GzipStringCodec and then
 * encrypted, either with EncryptV2Argon2idGcm or with current-user protection and
 * Config.LOCAL_DATA_ENTROPY; the data timestamps are compressed only, and the meeting files are
 * plain indented JSON. The instance writers read their key material from the shared view model
 * passed to the constructor, while WriteMeetings is static and uses none of it. Timestamps and
 * versioned datasets are written to a ".tmp" file that then replaces the target, with a short
 * retry on three lock-related errors; those two writers rethrow after logging, and the rest only
 * log.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using NWS_Desktop.Models;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using Formatting = Newtonsoft.Json.Formatting;
using JsonConvert = Newtonsoft.Json.JsonConvert;
using JsonSerializerSettings = Newtonsoft.Json.JsonSerializerSettings;
using DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling;
namespace NWS_Desktop.DataConnection
{
    public partial class FileWriter
    {
        /// <summary>
        /// Source of Config.LOCAL_DATA_ENTROPY and Config.DATA_KEY, read on every write, so it must
        /// be set before any instance writer runs.
        /// </summary>
        private readonly CongregationDataViewModel DataObject;

        public FileWriter(CongregationDataViewModel nwsDataObject)
        {
            DataObject = nwsDataObject;
        }

        /// <summary>
        /// Shared by WriteConfig and WriteEncryptedData, so members still holding their type's
        /// default value are left out of the JSON.
        /// </summary>
        private static readonly JsonSerializerSettings IgnoreDefaultsSettings = new JsonSerializerSettings
        {
            DefaultValueHandling = DefaultValueHandling.Ignore
        };

        /// <summary>
        /// Pipeline is serialize, compress, encrypt, write; an exception at any step is logged and
        /// swallowed, so the caller cannot tell whether the file was written.
        /// </summary>
        public void WriteConfig(AppConfigurationData config)
        {
            try
            {
                if (!Directory.Exists(ProgramConstants.NW_SCHEDULER_FOLDER))
                {
                    Directory.CreateDirectory(ProgramConstants.NW_SCHEDULER_FOLDER);
                }

                string jsonData = JsonConvert.SerializeObject(config, IgnoreDefaultsSettings);

                string compressedData = GzipStringCodec.Compress(jsonData);

                // The passphrase joins GetDataKeyPart() with a machine-level environment variable;
                // if that variable is unset the call returns null and C# concatenation leaves only
                // the key part.
                string encryptedData = EncryptionHelper.EncryptV2Argon2idGcm(compressedData, ProgramConstants.AppSettings.GetDataKeyPart() + Environment.GetEnvironmentVariable(StringResolver.GetString(-280992882), EnvironmentVariableTarget.Machine), StringResolver.GetString(-280992872));

                // Overwrites the file in place, with no temporary file.
                File.WriteAllText(ProgramConstants.CONFIG_FILE, encryptedData);
            }
            catch (Exception ex)
            {
                DiagnosticLogger.WriteErrorLog(ex.ToString(), ex, StringResolver.GetString(-280990778), false);
            }
        }

        /// <summary>
        /// A null, empty or whitespace key deletes the stored key file instead of writing one, so
        /// passing blank clears the registration.
        /// </summary>
        public void WriteRegistrationKey(string registrationKey)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(registrationKey))
                {
                    // File.Delete does not throw when the file is already absent, so clearing
                    // twice is harmless.
                    File.Delete(ProgramConstants.NW_SCHEDULER_FOLDER + ProgramConstants.REGISTRATION_KEY_FILENAME);
                }
                else
                {
                    if (!Directory.Exists(ProgramConstants.NW_SCHEDULER_FOLDER))
                    {
                        Directory.CreateDirectory(ProgramConstants.NW_SCHEDULER_FOLDER);
                    }

                    string targetFilepath = ProgramConstants.NW_SCHEDULER_FOLDER + ProgramConstants.REGISTRATION_KEY_FILENAME;
                    // The key is encrypted with the current-user protection, using
                    // Config.LOCAL_DATA_ENTROPY.
                    string data = EncryptionHelper.ProtectForCurrentUser(registrationKey, DataObject.Config.LOCAL_DATA_ENTROPY);

                    File.WriteAllText(targetFilepath, data);
                }
            }
            catch (Exception ex)
            {
                DiagnosticLogger.WriteErrorLog(ex.ToString(), ex, StringResolver.GetString(-280990768), false);
            }
        }

        /// <summary>
        /// Unlike WriteConfig, it serializes with default settings, so default-valued members are
        /// written too; failures are logged and not rethrown.
        /// </summary>
        public void WriteSettings(Settings settings)
        {
            // The operation scope is disposed when the method returns, after the completion or
            // failure event has been written.
            using var operation = DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280990923));
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.WriteStarted, StringResolver.GetString(-280990923));
            try
            {
                if (!Directory.Exists(ProgramConstants.NW_SCHEDULER_FOLDER))
                {
                    Directory.CreateDirectory(ProgramConstants.NW_SCHEDULER_FOLDER);
                }

                var targetFilepath = ProgramConstants.NW_SCHEDULER_FOLDER + ProgramConstants.SETTINGS_NEW_FILENAME;
                var settingsAsString = JsonConvert.SerializeObject(settings);
                var compressedSettings = GzipStringCodec.Compress(settingsAsString);
                // Current-user protection ties the file to the Windows account that wrote it.
                var encryptedSettings = Helpers.EncryptionHelper.ProtectForCurrentUser(compressedSettings, DataObject.Config.LOCAL_DATA_ENTROPY);

                File.WriteAllText(targetFilepath, encryptedSettings);
                DiagnosticLogHelper.Write(
                    DiagnosticLogHelper.LogEventKind.WriteCompleted,
                    StringResolver.GetString(-280990923),
                    () => new
                    {
                        targetFile = ProgramConstants.SETTINGS_NEW_FILENAME
                    },
                    checkpoint: true);
            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write(
                    DiagnosticLogHelper.LogEventKind.Failed,
                    StringResolver.GetString(-280990923),
                    () => new
                    {
                        targetFile = ProgramConstants.SETTINGS_NEW_FILENAME,
                        failure = DiagnosticLogHelper.CaptureFailure(ex)
                    },
                    checkpoint: true);
                DiagnosticLogger.WriteErrorLog(ex.ToString(), ex, StringResolver.GetString(-280990923), false);
            }
        }

        /// <summary>
        /// Unlike the other simple writers, this one rethrows after logging, so callers see the
        /// failure.
        /// </summary>
        public void WriteDataTimestamps(DataTimestamps dataTimestamps)
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.WriteStarted, StringResolver.GetString(-280990975));
            try
            {
                if (!Directory.Exists(ProgramConstants.NW_SCHEDULER_FOLDER))
                {
                    Directory.CreateDirectory(ProgramConstants.NW_SCHEDULER_FOLDER);
                }

                var targetFilepath = ProgramConstants.NW_SCHEDULER_FOLDER + ProgramConstants.DATA_TIMESTAMPS_FILENAME;
                var dataTimestampsAsString = JsonConvert.SerializeObject(dataTimestamps);

                // Only compressed, not encrypted.
                var compressedDataTimestamps = GzipStringCodec.Compress(dataTimestampsAsString);
                // Writing to a sibling ".tmp" first means the target is swapped for complete
                // content instead of being truncated and rewritten in place.
                var temporaryFilepath = targetFilepath + ".tmp";
                File.WriteAllText(temporaryFilepath, compressedDataTimestamps);

                // At most three tries: the filter accepts attempts 0 and 1 only when the low 16
                // bits of HResult match one of three codes, so a failure on attempt 2, or any
                // other IOException, reaches the outer catch.
                for (int attempt = 0; ; attempt++)
                {
                    try
                    {
                        // File.Replace needs an existing target and File.Move needs an absent one,
                        // so the branch picks whichever fits.
                        if (File.Exists(targetFilepath))
                        {
                            File.Replace(temporaryFilepath, targetFilepath, null);
                        }
                        else
                        {
                            File.Move(temporaryFilepath, targetFilepath);
                        }

                        break;
                    }
                    catch (IOException ioex) when (
                        attempt < 2
                        && ((ioex.HResult & 0xFFFF) == 32
                            || (ioex.HResult & 0xFFFF) == 33
                            || (ioex.HResult & 0xFFFF) == 1175))
                    {
                        DiagnosticLogger.WriteErrorLog(
                            "Retrying data timestamps persistence after a short transient file lock: " + ioex,
                            ioex,
                            StringResolver.GetString(-280990975),
                            false);
                        // Two 50 ms pauses at most, so a lock held longer than about 100 ms ends
                        // in failure.
                        Thread.Sleep(50);
                    }
                }

                DiagnosticLogHelper.Write(
                    DiagnosticLogHelper.LogEventKind.WriteCompleted,
                    StringResolver.GetString(-280990975),
                    () => new
                    {
                        targetFile = ProgramConstants.DATA_TIMESTAMPS_FILENAME
                    },
                    checkpoint: true);
            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write(
                    DiagnosticLogHelper.LogEventKind.Failed,
                    StringResolver.GetString(-280990975),
                    () => new
                    {
                        targetFile = ProgramConstants.DATA_TIMESTAMPS_FILENAME,
                        failure = DiagnosticLogHelper.CaptureFailure(ex)
                    },
                    checkpoint: true);
                DiagnosticLogger.WriteErrorLog(ex.ToString(), ex, StringResolver.GetString(-280990975), false);
                // Rethrown after the failure event and error log.
                throw;
            }
        }

        /// <summary>
        /// Saves Midweek Meeting data as a single date-named JSON file (e.g. "2026-01-26.json"),
        /// named after the date of the latest meeting kept.
        /// </summary>
        public static void WriteMeetings(List<MidweekMeetingData> meetings, string languageCode)
        {
            try
            {
                // Files are grouped per language code, one subfolder each.
                var langFolder = Path.Combine(ProgramConstants.MEETING_DATA_FOLDER, languageCode);
                if (!Directory.Exists(langFolder))
                    Directory.CreateDirectory(langFolder);

                // Establish the window start (first Monday from the 1st of the month, 9 months ago)
                var windowStart = HelperMethods.GetNextWeekday(
                    new DateTime(DateTime.Now.AddMonths(-9).Year, DateTime.Now.AddMonths(-9).Month, 1),
                    DayOfWeek.Monday);

                // Keeps meetings dated on or after windowStart, ordered by full date and time, and
                // one per calendar day: Last() takes the latest time, and since OrderBy is stable,
                // equal times resolve to the later one in the input. For example, two entries both
                // dated 3 March 00:00 leave only the second.
                var localMeetings = meetings
                    .Where(a => a.Date >= windowStart)
                    .OrderBy(a => a.Date).GroupBy(a => a.Date.Date).Select(a => a.Last()).ToList();

                // When no meetings fall inside the window, nothing is written, and the existing
                // files are left in place.
                if (localMeetings.Count == 0)
                    return;

                // The list is sorted, so its last item is the newest meeting, and its date names
                // the file.
                var latestDate = localMeetings.Last().Date;

                var dateStr = latestDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                var filePath = Path.Combine(langFolder, dateStr + ".json");

                // Camel-case names with defaults included, so every property appears, unlike the
                // shared IgnoreDefaultsSettings.
                var json = JsonConvert.SerializeObject(localMeetings, Formatting.Indented, new JsonSerializerSettings
                {
                    ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver(),
                    DefaultValueHandling = DefaultValueHandling.Include
                });
                // Writing before the cleanup loop means a failed write leaves the earlier files
                // untouched.
                File.WriteAllText(filePath, json);

                // Remove the other existing files once the new one is written
                foreach (var oldFile in Directory.GetFiles(langFolder, "*.json"))
                    if (!string.Equals(oldFile, filePath, StringComparison.OrdinalIgnoreCase))
                        File.Delete(oldFile);
            }
            catch (Exception ex)
            {
                // The static writer only logs, so callers never see a failure.
                DiagnosticLogger.WriteErrorLog(ex.ToString(), ex, nameof(WriteMeetings), false);
            }
        }

        /// <summary>
        /// The folder defaults to TEMP_FOLDER and is not created here, so the caller must make sure
        /// it exists. Errors are rethrown only when throwException is true.
        /// </summary>
        private void WriteEncryptedData(string fileName, dynamic data, bool throwException = false, string folder = null)
        {
            try
            {
                // Name becomes fileName, "_", MY_DATA_VERSION_75, then the extension; the catch
                // block logs this suffixed name once it has been applied.
                fileName += "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;

                string dataAsString = JsonConvert.SerializeObject(data, IgnoreDefaultsSettings);
                string compressedDataAsString = GzipStringCodec.Compress(dataAsString);
                // Backup files are encrypted with DATA_KEY, which the restore reads them back with.
                string encryptedDataAsString = EncryptionHelper.EncryptV2Argon2idGcm(compressedDataAsString, DataObject.Config.DATA_KEY, StringResolver.GetString(-280992872));
                File.WriteAllText(Path.Combine(folder ?? ProgramConstants.TEMP_FOLDER, fileName), encryptedDataAsString);

            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write(
                    DiagnosticLogHelper.LogEventKind.Failed,
                    StringResolver.GetString(-280991089),
                    () => new
                    {
                        targetFile = fileName,
                        failure = DiagnosticLogHelper.CaptureFailure(ex)
                    },
                    checkpoint: true);
                DiagnosticLogger.WriteErrorLog(ex.ToString(), ex, StringResolver.GetString(-280991089), false);
                if (throwException)
                    throw;
            }
        }

        /// <summary>
        /// Always rethrows after logging. The stage variable records which phase failed, so the
        /// failure event can say whether the error came during serialization, encryption or file
        /// replacement.
        /// </summary>
        private void WriteVersionedData(string fileName, dynamic data)
        {
            using var operation = DiagnosticLogHelper.BeginOperation(
                StringResolver.GetString(-280991006),
                () => new { targetFile = fileName });
            string stage = StringResolver.GetString(-280991027);
            DiagnosticLogHelper.Write(
                DiagnosticLogHelper.LogEventKind.WriteStarted,
                StringResolver.GetString(-280991006),
                () => new { targetFile = fileName },
                checkpoint: false);
            try
            {
                // Same suffix rule as WriteEncryptedData, but the result is joined to
                // MY_DATA_FOLDER by plain concatenation.
                fileName += "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;

                if (!Directory.Exists(ProgramConstants.MY_DATA_FOLDER))
                    Directory.CreateDirectory(ProgramConstants.MY_DATA_FOLDER);

                string dataAsString = JsonConvert.SerializeObject(data, IgnoreDefaultsSettings);

                // The pattern test runs on the runtime type, so only collections of
                // PublisherReport add an inventory entry to the diagnostics.
                if (data is IEnumerable<PublisherReport> publisherReports)
                {
                    DiagnosticLogHelper.RecordPublisherReportInventory(
                        publisherReports,
                        StringResolver.GetString(-280991011));
                }

                DiagnosticLogHelper.Write(
                    DiagnosticLogHelper.LogEventKind.PublicationPrepared,
                    StringResolver.GetString(-280991006),
                    () => new { targetFile = fileName });
                // The stage is advanced before compression and again before file output, so a
                // failure is logged under the step last entered.
                stage = StringResolver.GetString(-280991189);
                string compressedDataAsString = GzipStringCodec.Compress(dataAsString);
                string encryptedDataAsString = EncryptionHelper.ProtectForCurrentUser(compressedDataAsString, DataObject.Config.LOCAL_DATA_ENTROPY);
                stage = StringResolver.GetString(-280991231);
                string targetPath = ProgramConstants.MY_DATA_FOLDER + fileName;
                string temporaryPath = targetPath + ".tmp";
                File.WriteAllText(temporaryPath, encryptedDataAsString);

                // Same bounded retry and replace-or-move swap as in WriteDataTimestamps.
                for (int attempt = 0; ; attempt++)
                {
                    try
                    {
                        if (File.Exists(targetPath))
                        {
                            File.Replace(temporaryPath, targetPath, null);
                        }
                        else
                        {
                            File.Move(temporaryPath, targetPath);
                        }

                        break;
                    }
                    catch (IOException ioex) when (
                        attempt < 2
                        && ((ioex.HResult & 0xFFFF) == 32
                            || (ioex.HResult & 0xFFFF) == 33
                            || (ioex.HResult & 0xFFFF) == 1175))
                    {
                        DiagnosticLogger.WriteErrorLog(
                            "Retrying encrypted collection persistence after a short transient file lock: " + ioex,
                            ioex,
                            StringResolver.GetString(-280991006),
                            false);
                        Thread.Sleep(50);
                    }
                }

                DiagnosticLogHelper.Write(
                    DiagnosticLogHelper.LogEventKind.WriteCompleted,
                    StringResolver.GetString(-280991006),
                    () => new { targetFile = fileName },
                    checkpoint: true);
            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write(
                    DiagnosticLogHelper.LogEventKind.Failed,
                    StringResolver.GetString(-280991006),
                    () => new { targetFile = fileName, stage, failure = DiagnosticLogHelper.CaptureFailure(ex) },
                    checkpoint: true);
                DiagnosticLogger.WriteErrorLog(ex.ToString(), ex, StringResolver.GetString(-280991006), false);
                throw;
            }
        }

        /// <summary>
        /// The four dataset writers below pass their object and fixed file name to
        /// WriteVersionedData unchanged, so they rethrow its failures.
        /// </summary>
        public void WriteCongregation(Congregation congregation)
        {
            WriteVersionedData(ProgramConstants.CONGREGATION_FILENAME, congregation);
        }

        public void WriteCongregationApp(CongregationApp congregationApp)
        {
            WriteVersionedData(ProgramConstants.CONGREGATION_APP_FILENAME, congregationApp);
        }

        public void WriteCongregationSchedule(CongregationSchedule congregationSchedule)
        {
            WriteVersionedData(ProgramConstants.CONGREGATION_SCHEDULE_FILENAME, congregationSchedule);
        }

        public void WriteCongregationTerritory(CongregationTerritory congregationTerritory)
        {
            WriteVersionedData(ProgramConstants.CONGREGATION_TERRITORY_FILENAME, congregationTerritory);
        }

        /// <summary>
        /// IDs are unique in the file: for IDs [5, 7, 5] one DuplicateFiltered event is logged for
        /// 5 with one ignored row, and two events are written, the first 5 and then 7.
        /// </summary>
        public void WriteCongregationEvents(List<CongregationEvent> congregationEvents)
        {
            // Logging runs before the write, so the duplicates are recorded even if
            // WriteVersionedData later throws.
            foreach (var duplicate in congregationEvents.GroupBy(a => a.ID).Where(a => a.Count() > 1))
            {
                DiagnosticLogHelper.Write(
                    DiagnosticLogHelper.LogEventKind.DuplicateFiltered,
                    StringResolver.GetString(-280991109),
                    () => new
                    {
                        datasetName = ProgramConstants.CONGREGATION_EVENTS_FILENAME,
                        eventId = duplicate.Key,
                        firstRow = DiagnosticLogHelper.Capture(duplicate.First()),
                        ignoredRows = DiagnosticLogHelper.Capture(duplicate.Skip(1))
                    });
            }
            // GroupBy keeps first-appearance order, so the list keeps the original order minus
            // later repeats.
            WriteVersionedData(ProgramConstants.CONGREGATION_EVENTS_FILENAME, congregationEvents.GroupBy(a => a.ID).Select(a => a.First()).ToList());
        }
    }
}
