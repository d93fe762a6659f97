using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.Models;
using System.Globalization;
using static NWS_Desktop.Helpers.DiagnosticLogHelper;
using System.Collections.Concurrent;
using Ionic.Zip;
using System.Linq.Expressions;

namespace NWS_Desktop.DataConnection
{
    public partial class FileWriter
    {
        #region Write Data

        /// <summary>
        /// Writes all TerritoryAreas to local storage
        /// </summary>
        /// <param name="territoryAreas">The TerritoryAreas to write to local storage</param>
        public void WriteTerritoryAreas(List<TerritoryArea> territoryAreas)
        {
            // Duplicates are logged first, then removed below; the log keeps the first item of
            // each ID group as Saved and the rest as Filtered, matching the First() kept by the
            // write.
            foreach (IGrouping<int, TerritoryArea> duplicateTerritoryAreas in territoryAreas.GroupBy(e => e.ID).Where(e => e.Count() > 1))
            {
                Write(LogEventKind.DuplicateFiltered, $"Duplicate {ProgramConstants.TERRITORY_AREAS_FILENAME} filtered out",
                    () => new { File = ProgramConstants.TERRITORY_AREAS_FILENAME, ID = duplicateTerritoryAreas.Key, Saved = Capture(duplicateTerritoryAreas.First()), Filtered = Capture(duplicateTerritoryAreas.Skip(1)) });
            }

            // GroupBy keeps source order, so for each ID the earliest item in the list wins and
            // the file has one entry per ID.
            WriteVersionedData(ProgramConstants.TERRITORY_AREAS_FILENAME, territoryAreas.GroupBy(a => a.ID).Select(a => a.First()).ToList());
        }

        /// <summary>
        /// Writes all TerritoryCategories to local storage
        /// </summary>
        /// <param name="territoryCategories">The TerritoryCategories to write to local storage</param>
        public void WriteTerritoryCategories(List<TerritoryCategory> territoryCategories)
        {
            foreach (IGrouping<int, TerritoryCategory> duplicateTerritoryCategories in territoryCategories.GroupBy(a => a.ID).Where(e => e.Count() > 1))
            {
                // Unlike the other writers, Capture is given 2 here.
                Write(LogEventKind.DuplicateFiltered, $"Duplicate {ProgramConstants.TERRITORY_CATEGORIES_FILENAME} filtered out",
                    () => new { File = ProgramConstants.TERRITORY_CATEGORIES_FILENAME, ID = duplicateTerritoryCategories.Key, Saved = Capture(duplicateTerritoryCategories.First(), 2), Filtered = Capture(duplicateTerritoryCategories.Skip(1), 2) });
            }

            WriteVersionedData(ProgramConstants.TERRITORY_CATEGORIES_FILENAME, territoryCategories.GroupBy(a => a.ID).Select(a => a.First()).ToList());
        }

        /// <summary>
        /// Writes all Devices to local storage
        /// </summary>
        /// <param name="devices">The Devices to write to local storage</param>
        public void WriteDevices(List<Device> devices)
        {
            // Devices are deduplicated by ID (person and device name).
            foreach (IGrouping<string, Device> duplicateDevices in devices.GroupBy(d => d.ID).Where(e => e.Count() > 1))
            {
                Write(LogEventKind.DuplicateFiltered, $"Duplicate {ProgramConstants.DEVICES_FILENAME} filtered out",
                    () => new { File = ProgramConstants.DEVICES_FILENAME, ID = duplicateDevices.Key, Saved = Capture(duplicateDevices.First()), Filtered = Capture(duplicateDevices.Skip(1)) });
            }

            WriteVersionedData(ProgramConstants.DEVICES_FILENAME, devices.GroupBy(d => d.ID).Select(a => a.First()).ToList());
        }

        /// <summary>
        /// Writes all CustomEmailTemplates to local storage
        /// </summary>
        /// <param name="emailTemplates">The Email Templates to write to local storage</param>
        public void WriteCustomEmailTemplates(List<EmailTemplate> emailTemplates)
        {
            foreach (IGrouping<int, EmailTemplate> duplicateEmailTemplates in emailTemplates.GroupBy(e => e.ID).Where(e => e.Count() > 1))
            {
                Write(LogEventKind.DuplicateFiltered, $"Duplicate {ProgramConstants.EMAIL_TEMPLATES_FILENAME} filtered out",
                    () => new { File = ProgramConstants.EMAIL_TEMPLATES_FILENAME, ID = duplicateEmailTemplates.Key, Saved = Capture(duplicateEmailTemplates.First()), Filtered = Capture(duplicateEmailTemplates.Skip(1)) });
            }

            WriteVersionedData(ProgramConstants.EMAIL_TEMPLATES_FILENAME, emailTemplates.GroupBy(e => e.ID).Select(a => a.First()).ToList());
        }

        /// <summary>
        /// Writes all UserTasks to local storage
        /// </summary>
        /// <param name="tasksUser">The UserTasks to write to local storage</param>
        public void WriteTasksUser(List<UserTask> tasksUser)
        {
            foreach (IGrouping<int, UserTask> duplicateTasksUser in tasksUser.GroupBy(a => a.ID).Where(e => e.Count() > 1))
            {
                Write(LogEventKind.DuplicateFiltered, $"Duplicate {ProgramConstants.TASKS_USER_FILENAME} filtered out",
                    () => new { File = ProgramConstants.TASKS_USER_FILENAME, ID = duplicateTasksUser.Key, Saved = Capture(duplicateTasksUser.First()), Filtered = Capture(duplicateTasksUser.Skip(1)) });
            }
            WriteVersionedData(ProgramConstants.TASKS_USER_FILENAME, tasksUser.GroupBy(a => a.ID).Select(a => a.First()).ToList());
        }

        public void WriteTasksAutomatic(List<TaskAutomatic> tasksAutomatic)
        {
            // Entries whose LastAutoUpdate is DateTime.MinValue or 1 Jan 1900 are not written at
            // all, so a task that has never auto-updated is dropped from the file rather than
            // stored with a placeholder date.
            WriteVersionedData(ProgramConstants.TASKS_AUTOMATIC_FILENAME, tasksAutomatic.Where(a => !a.LastAutoUpdate.Equals(DateTime.MinValue) && !a.LastAutoUpdate.Equals(new DateTime(1900, 1, 1))));
        }

        /// <summary>
        /// Writes all UserMaster access to local storage
        /// </summary>
        /// <param name="userAccess">The User Access list to write to local storage</param>
        public void WriteUserAccess(UserAccess userAccess)
        {
            WriteVersionedData(ProgramConstants.USER_ACCESS_FILENAME, userAccess);
        }

        /// <summary>
        /// Writes the Public Speaker Sharing Congregations and Speakers log to local storage
        /// </summary>
        /// <param name="publicSpeakerSharingLog">The log to write</param>
        public void WritePublicSpeakerSharingCongregationsAndSpeakersLog(LogEntry2 publicSpeakerSharingLog)
        {
            string filePath = ProgramConstants.PUBLIC_SPEAKER_SHARING_LOGS_FOLDER + '\\' + ProgramConstants.PUBLIC_SPEAKER_SHARING_CONGREGATIONS_AND_SPEAKERS_LOGS_FILENAME;
            try
            {
                if (!Directory.Exists(ProgramConstants.PUBLIC_SPEAKER_SHARING_LOGS_FOLDER))
                {
                    Directory.CreateDirectory(ProgramConstants.PUBLIC_SPEAKER_SHARING_LOGS_FOLDER);
                }

                List<LogEntry2> publicSpeakerSharingLogs = new List<LogEntry2>();
                if (File.Exists(filePath))
                {
                    try
                    {
                        // A file that cannot be decrypted or parsed is logged and replaced by an
                        // empty list, so the new entry is still saved but every earlier entry in
                        // the file is dropped on this write.
                        string publicSpeakerSharingLogsJsonDataToRead = EncryptionHelper.UnprotectForCurrentUser(File.ReadAllText(filePath), DataObject.Config.LOCAL_DATA_ENTROPY);
                        // The literal "null" is what a serialized null list looks like; it is
                        // treated like an empty file rather than deserialized.
                        if (!string.IsNullOrWhiteSpace(publicSpeakerSharingLogsJsonDataToRead) && publicSpeakerSharingLogsJsonDataToRead != "null")
                        {
                            publicSpeakerSharingLogs = JsonConvert.DeserializeObject<List<LogEntry2>>(publicSpeakerSharingLogsJsonDataToRead, IgnoreDefaultsSettings) ?? new List<LogEntry2>();
                        }
                        else
                        {
                            DiagnosticLogger.WriteErrorLog("Failed to Deserialize Json File - Json File is Empty", null, ProgramConstants.ERROR_LOGS_FOLDER, false);
                        }
                    }
                    catch (Exception exc)
                    {
                        DiagnosticLogger.WriteErrorLog("Failed to Read: " + Environment.NewLine + exc.ToString(), null, ProgramConstants.ERROR_LOGS_FOLDER, false);
                        publicSpeakerSharingLogs = new List<LogEntry2>();
                    }
                }

                // Add new log and remove expired logs
                publicSpeakerSharingLogs.Add(publicSpeakerSharingLog);
                // The new entry is added before trimming, so an entry whose own Date is already
                // older than the retention window is removed again and never reaches the file.
                // ToList takes a snapshot so removing from the list inside the loop does not break
                // the enumeration.
                foreach (LogEntry2 publicSpeakerSharingLogExpiredLog in publicSpeakerSharingLogs.Where(a => a.Date < DateTime.Now.AddDays(-ProgramConstants.LOCAL_PUBLIC_SPEAKER_SHARING_LOG_MAX_DAYS)).ToList())
                {
                    publicSpeakerSharingLogs.Remove(publicSpeakerSharingLogExpiredLog);
                }

                string publicSpeakerSharingLogData = EncryptionHelper.ProtectForCurrentUser(JsonConvert.SerializeObject(publicSpeakerSharingLogs, IgnoreDefaultsSettings), DataObject.Config.LOCAL_DATA_ENTROPY);
                File.WriteAllText(filePath, publicSpeakerSharingLogData);
            }
            catch (Exception exc)
            {
                DiagnosticLogger.WriteErrorLog("Failed to Write: " + Environment.NewLine + exc.ToString(), exc, ProgramConstants.ERROR_LOGS_FOLDER, false);
            }
        }

        public void WritePublicSpeakerSharingRequestsLog(LogEntry2 publicSpeakerSharingLogs)
        {
            string filePath = ProgramConstants.PUBLIC_SPEAKER_SHARING_LOGS_FOLDER + '\\' + ProgramConstants.PUBLIC_SPEAKER_SHARING_REQUESTS_LOGS_FILENAME;
            try
            {
                //   builds the directory if it doesn't exist
                if (!Directory.Exists(ProgramConstants.PUBLIC_SPEAKER_SHARING_LOGS_FOLDER))
                {
                    Directory.CreateDirectory(ProgramConstants.PUBLIC_SPEAKER_SHARING_LOGS_FOLDER);
                }

                List<LogEntry2> publicSpeakerSharingLogsList = new List<LogEntry2>();
                if (File.Exists(filePath))
                {
                    // A missing or empty decrypted file yields an empty list. As in the
                    // congregations log, a file that cannot be read, decrypted or parsed is logged
                    // and left as an empty list, so the new entry is still saved but every earlier
                    // entry in the file is dropped on this write.
                    try
                    {
                        publicSpeakerSharingLogsList = JsonConvert.DeserializeObject<List<LogEntry2>>(EncryptionHelper.UnprotectForCurrentUser(File.ReadAllText(filePath), DataObject.Config.LOCAL_DATA_ENTROPY)) ?? new List<LogEntry2>();
                    }
                    catch (Exception exc)
                    {
                        DiagnosticLogger.WriteErrorLog("Failed to Read: " + Environment.NewLine + exc.ToString(), null, ProgramConstants.ERROR_LOGS_FOLDER, false);
                    }
                }

                publicSpeakerSharingLogsList.Add(publicSpeakerSharingLogs);

                // ToList snapshots the expired entries first; removing from the list while
                // enumerating the live Where query would throw.
                foreach (LogEntry2 publicSpeakerSharingLog in publicSpeakerSharingLogsList.Where(a => a.Date < DateTime.Now.AddDays(-ProgramConstants.LOCAL_PUBLIC_SPEAKER_SHARING_LOG_MAX_DAYS)).ToList())
                {
                    publicSpeakerSharingLogsList.Remove(publicSpeakerSharingLog);
                }


                string publicSpeakerSharingLogData = EncryptionHelper.ProtectForCurrentUser(JsonConvert.SerializeObject(publicSpeakerSharingLogsList, IgnoreDefaultsSettings), DataObject.Config.LOCAL_DATA_ENTROPY);
                File.WriteAllText(filePath, publicSpeakerSharingLogData);
            }

            catch (Exception exc)
            {
                DiagnosticLogger.WriteErrorLog("Failed to Write: " + Environment.NewLine + exc.ToString(), exc, ProgramConstants.ERROR_LOGS_FOLDER, false);
            }
        }

        /// <summary>
        /// Writes the Email Log to local storage
        /// </summary>
        /// <param name="dataID">Data ID of the email log file</param>
        /// <param name="emailLog">Log to write</param>
        public void WriteEmailLog(string dataID, string emailLog)
        {
            // EMAIL_LOGS_FOLDER is joined to the file name with no separator, so it must already
            // end with one. The ".txt" extension is the one the e-mail log readers list and open.
            string filePath = ProgramConstants.EMAIL_LOGS_FOLDER + dataID + ".txt";
            try
            {
                //   builds the directory if it doesn't exist
                if (!Directory.Exists(ProgramConstants.EMAIL_LOGS_FOLDER))
                {
                    Directory.CreateDirectory(ProgramConstants.EMAIL_LOGS_FOLDER);
                }

                // Reads and prepends current log to log
                string currentLogContent = string.Empty;
                if (File.Exists(filePath))
                {
                    currentLogContent = File.ReadAllText(filePath);
                }

                // Newest entry goes first, so the file reads top-down from latest to oldest; the
                // whole file is read and rewritten each time, so cost grows with log size.
                currentLogContent = emailLog + Environment.NewLine + currentLogContent;
                File.WriteAllText(filePath, currentLogContent);
            }

            catch (Exception exc)
            {
                DiagnosticLogger.WriteErrorLog(exc.ToString(), exc, ProgramConstants.ERROR_LOGS_FOLDER, false);
            }
        }

        /// <summary>
        /// Writes the automatic backup
        /// </summary>
        public void WriteAutomaticBackup(bool preUpdateBackup, bool throwOnError = false)
        {
            try
            {
                //   builds the directory if it doesn't exist
                if (!Directory.Exists(ProgramConstants.AUTOMATIC_BACKUP_FOLDER))
                {
                    Directory.CreateDirectory(ProgramConstants.AUTOMATIC_BACKUP_FOLDER);
                }

                // The name has minute precision, so two backups of the same kind in the same
                // minute share a name and the later Save targets the same path. A null
                // congregation name leaves an empty segment between the underscores. For example,
                // 3:07 PM on 5 March 2024 with congregation "North" and version 4.2 gives
                // "03-05-2024 3-07 PM_North_4.2.nws".
                string zipFileName = DateTime.Now.ToString("MM-dd-yyyy h-mm tt", CultureInfo.InvariantCulture) + "_" + DataObject?.Congregation?.Name + "_" + ProgramConstants.MAJOR_VERSION + "." +
                    ProgramConstants.MINOR_VERSION.ToString() + ".nws";
                if (preUpdateBackup)
                {
                    // Same name with a "_PRE_UPDATE" suffix so pre-update backups can be told
                    // apart from routine ones.
                    zipFileName = DateTime.Now.ToString("MM-dd-yyyy h-mm tt", CultureInfo.InvariantCulture) + "_" + DataObject?.Congregation?.Name + "_" + ProgramConstants.MAJOR_VERSION + "." +
                        ProgramConstants.MINOR_VERSION.ToString() + "_PRE_UPDATE.nws";
                }


                // Write backup
                EncryptWriteAllBackupData(throwOnError);

                // compress back up folder
                using (ZipFile zip = new ZipFile())
                {
                    // The zip password is the SHA-256 hex of the configured password, not the
                    // password itself, so opening a backup by hand needs the same hash.
                    zip.Password = EncryptionHelper.Sha256Hex(DataObject.Config.ZIP_KEY);
                    zip.Encryption = EncryptionAlgorithm.WinZipAes256;
                    zip.AddDirectory(ProgramConstants.TEMP_FOLDER);
                    // .bak files in the temp folder are excluded from the archive.
                    zip.RemoveSelectedEntries("*.bak");
                    zip.Save(Path.Combine(ProgramConstants.AUTOMATIC_BACKUP_FOLDER, zipFileName));
                }
            }
            catch (Exception exc)
            {
                // The failure is logged, and the diagnostic log write runs on a background task so
                // the caller is not held up.
                Write(LogEventKind.Failed, "Failed to Back Up Data", () => new { Error = exc }, true);
                Task.Run(() => DiagnosticLogger.WriteErrorLog(exc.ToString(), exc, ProgramConstants.ERROR_LOGS_FOLDER, false));
                // A bare throw rethrows with the original stack trace; when throwOnError is false
                // the failure is swallowed here.
                if (throwOnError) { throw; }
            }

            // Old-backup cleanup runs in the background and only when the method does not rethrow,
            // so it also runs after a swallowed failure.
            Task.Run(DeleteOldAutomaticBackups);
        }
        #endregion Write Data
    }
}
