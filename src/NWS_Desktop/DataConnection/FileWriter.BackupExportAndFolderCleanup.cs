/*
 * Writes the in-memory congregation data out as one encrypted file per collection, builds
 * password-protected zip exports of public speaker and KHS data, and empties or trims the working
 * folders those steps use. EncryptWriteAllBackupData clears the temp folder only when no target
 * folder is given, then hands each collection to WriteEncryptedData in a fixed sequence. Both
 * exports stage files in the updates folder, pack them into a WinZip AES-256 archive and clear
 * that folder again, so they rely on it holding nothing else in the meantime. The folder-clearing
 * entry points and DeleteAllAutomaticBackups go through ClearFolder, which logs failures instead
 * of throwing them.
 */
using Ionic.Zip;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace NWS_Desktop.DataConnection
{
    public partial class FileWriter
    {
        /// <summary>
        /// Passes each collection of DataObject to WriteEncryptedData, one file each, with
        /// throwOnError and backupFolder forwarded unchanged to every call, so how a single failed
        /// write is handled is decided there. Lists are copied with ToList before being handed on.
        /// </summary>
        public void EncryptWriteAllBackupData(bool throwOnError = false, string backupFolder = null)
        {
            // Only a null backupFolder clears the temp folder, subfolders included. A folder given
            // by the caller is written into as it stands, so older files already in it are not
            // removed first.
            if (backupFolder == null)
            {
                ClearTempFolder(clearMultipleBackups: true);
            }

            // Congregation, CongregationApp, CongregationSchedule, CongregationTerritory and
            // UserAccess are passed without a ToList copy; every other entry is a list.
            WriteEncryptedData(ProgramConstants.CONGREGATION_FILENAME, DataObject.Congregation, throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.CONGREGATION_APP_FILENAME, DataObject.CongregationApp, throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.CONGREGATION_SCHEDULE_FILENAME, DataObject.CongregationSchedule, throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.CONGREGATION_TERRITORY_FILENAME, DataObject.CongregationTerritory, throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.CONGREGATION_EVENTS_FILENAME, DataObject.CongregationEvents.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.CONGREGATION_ANNOUNCEMENTS_FILENAME, DataObject.CongregationAnnouncements.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.CONGREGATION_DOCUMENTS_FILENAME, DataObject.CongregationDocuments.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.CONGREGATION_FIELD_SERVICE_REPORTS_FILENAME, DataObject.CongregationFieldServiceReports.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.FIELD_SERVICE_GROUPS_FILENAME, DataObject.FieldServiceGroups.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.OTHER_GROUPS_FILENAME, DataObject.OtherGroups.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.MEETING_ATTENDANCE_RECORDS_FILENAME, DataObject.MeetingAttendanceRecords.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.CIRCUITS_FILENAME, DataObject.Circuits.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.PUBLIC_SPEAKER_CONGREGATIONS_FILENAME, DataObject.PublicSpeakerCongregations.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.PUBLIC_SPEAKERS_FILENAME, DataObject.PublicSpeakers.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.PUBLIC_SPEAKER_REQUESTS_FILENAME, DataObject.PublicSpeakerRequests.ToList(), throwOnError, backupFolder);
            // The pending flag is set only once the second speaker-requests file has been read
            // (or the data reset); an ordinary start does not read it, and sharing fills the set
            // in memory. So the set is written while the flag is set or while it holds requests;
            // an empty set left out reads back as empty, since a missing file loads as none.
            if (DataObject.GetPendingFlag() || DataObject.PublicSpeakerRequests1.Count > 0)
            {
                WriteEncryptedData(ProgramConstants.PUBLIC_SPEAKER_REQUESTS_FILENAME1, DataObject.PublicSpeakerRequests1.ToList(), throwOnError, backupFolder);
            }
            WriteEncryptedData(ProgramConstants.LITERATURE_ITEMS_FILENAME, DataObject.LiteratureItems.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.LITERATURE_REQUESTS_FILENAME, DataObject.LiteratureRequests.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.PERSONS_FILENAME, DataObject.Persons.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.UNAVAILABLE_PERIODS_FILENAME, DataObject.AwayPeriods.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.EMERGENCY_CONTACTS_FILENAME, DataObject.EmergencyContacts.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.FAMILIES_FILENAME, DataObject.Families.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.PUBLISHER_REPORTS_FILENAME, DataObject.PublisherReports.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.CLM_SCHEDULES_FILENAME, DataObject.CLMSchedules.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.CLM_ASSIGNMENTS_FILENAME, DataObject.CLMAssignments.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.LOCAL_NEEDS_FILENAME, DataObject.LocalNeeds.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.WEEKEND_MEETING_SCHEDULES_FILENAME, DataObject.WeekendMeetingSchedules.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.ASSIGNMENTS_FILENAME, DataObject.Assignments.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.DUTIES_FILENAME, DataObject.Duties.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.FIELD_SERVICE_LOCATIONS_FILENAME, DataObject.FieldServiceLocations.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.FIELD_SERVICE_MEETINGS_FILENAME, DataObject.FieldServiceMeetings.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.FIELD_SERVICE_TEMPLATES_FILENAME, DataObject.FieldServiceTemplates.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.PUBLIC_WITNESSING_LOCATIONS_FILENAME, DataObject.PublicWitnessingLocations.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.PUBLIC_WITNESSING_RESERVATIONS_FILENAME, DataObject.PublicWitnessingReservations.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.PUBLIC_WITNESSING_TEMPLATES_FILENAME, DataObject.PublicWitnessingTemplates.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.MAINTENANCE_TASKS_FILENAME, DataObject.MaintenanceTasks.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.MAINTENANCE_TASK_CATEGORIES_FILENAME, DataObject.MaintenanceTaskCategories.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.CO_VISIT_ACTIVITIES_FILENAME, DataObject.COVisitActivities.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.CUSTOM_SCHEDULES_FILENAME, DataObject.Schedules.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.ROLES_FILENAME, DataObject.Roles.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.TERRITORIES_FILENAME, DataObject.Territories.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.TERRITORY_ADDRESSES_FILENAME, DataObject.TerritoryAddresses.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.TERRITORY_ADDRESS_APARTMENTS_FILENAME, DataObject.TerritoryAddressApartments.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.TERRITORY_ASSIGNMENTS_FILENAME, DataObject.TerritoryAssignments.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.TERRITORY_CAMPAIGNS_FILENAME, DataObject.TerritoryCampaigns.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.TERRITORY_LABELS_FILENAME, DataObject.TerritoryLabels.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.TERRITORY_AREAS_FILENAME, DataObject.TerritoryAreas.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.TERRITORY_CATEGORIES_FILENAME, DataObject.TerritoryCategories.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.DEVICES_FILENAME, DataObject.Devices.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.EMAIL_TEMPLATES_FILENAME, DataObject.EmailTemplates.ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.TASKS_USER_FILENAME, DataObject.TasksUser.ToList(), throwOnError, backupFolder);
            // Keeps only the automatic tasks that IsUserCreatedAutomaticTask accepts. For example,
            // three tasks with LastAutoUpdate values of DateTime.MinValue, 1900-01-01 and a real
            // run time write a list holding only the third.
            WriteEncryptedData(ProgramConstants.TASKS_AUTOMATIC_FILENAME, DataObject.TasksAutomatic.Where(IsUserCreatedAutomaticTask).ToList(), throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.USER_ACCESS_FILENAME, DataObject.UserAccess, throwOnError, backupFolder);
            WriteEncryptedData(ProgramConstants.SHARED_PERSONS_FILENAME, DataObject.SharedPersons.ToList(), throwOnError, backupFolder);
        }

        /// <summary>
        /// Encrypts the speaker congregations and the speakers separately with the public speakers
        /// transfer key and the shared context. Each result is written to its own file in the
        /// updates folder, and the whole folder is then zipped to fileName. Any failure is logged
        /// and rethrown.
        /// </summary>
        public void ExportPublicSpeakers(List<PublicSpeakerCongregation> congregations, List<Person> publicSpeakers, string fileName)
        {
            try
            {
                Directory.CreateDirectory(ProgramConstants.UPDATES_FOLDER);
                // AddDirectory below packs everything in the updates folder, so emptying it first
                // is what keeps the archive down to the two files written here.
                ClearUpdatesFolder(true);
                string fullPath = ProgramConstants.UPDATES_FOLDER + ProgramConstants.EXPORT_PUBLIC_SPEAKER_CONGREGATIONS_FILENAME;
                string cypherString = EncryptionHelper.EncryptV2Argon2idGcm(JsonConvert.SerializeObject(congregations), DataObject.Config.PUBLIC_SPEAKERS_TRANSFER_KEY, fileEncryptionContext);
                File.WriteAllText(fullPath, cypherString);
                fullPath = ProgramConstants.UPDATES_FOLDER + ProgramConstants.EXPORT_PUBLIC_SPEAKERS_FILENAME;
                cypherString = EncryptionHelper.EncryptV2Argon2idGcm(JsonConvert.SerializeObject(publicSpeakers), DataObject.Config.PUBLIC_SPEAKERS_TRANSFER_KEY, fileEncryptionContext);
                File.WriteAllText(fullPath, cypherString);

                using (ZipFile zip = new ZipFile())
                {
                    // The archive password is the SHA-256 hex of ZIP_KEY, not the key itself;
                    // WriteExportedKHSData uses its key directly.
                    zip.Password = EncryptionHelper.Sha256Hex(DataObject.Config.ZIP_KEY);
                    zip.Encryption = EncryptionAlgorithm.WinZipAes256;
                    zip.AddDirectory(ProgramConstants.UPDATES_FOLDER);
                    zip.Save(fileName);
                }

                // Removes the staged files so they are not picked up by the next operation that
                // zips or reads the updates folder.
                ClearUpdatesFolder(true);
            }
            catch (Exception ex)
            {
                // The failure is logged with the target file name and also published on a
                // background task that is not awaited. The bare throw then hands the original
                // exception and its stack trace to the caller.
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, nameof(ExportPublicSpeakers), () => new { fileName }, true);
                _ = Task.Run(() => DiagnosticLogHelper.PublishFailureAsync(nameof(ExportPublicSpeakers), ex, new { fileName }));
                throw;
            }
        }

        /// <summary>
        /// Serializes the object to indented JSON, zips that one file with the KHS export key, and
        /// reports its outcome through the return value rather than by throwing. It returns an
        /// empty string on success and "ERROR: " followed by the exception text on any failure
        /// inside the try.
        /// </summary>
        public string WriteExportedKHSData(ExpandoObject congregationObject, string fileName)
        {
            try
            {
                // The JSON name comes from the target's file name only, since
                // GetFileNameWithoutExtension drops both the directory and the extension. For
                // example, a fileName of "D:\out\Export.zip" stages UPDATES_FOLDER +
                // "Export.json".
                string fullPath = ProgramConstants.UPDATES_FOLDER + Path.GetFileNameWithoutExtension(fileName) + ".json";
                Directory.CreateDirectory(ProgramConstants.UPDATES_FOLDER);
                File.WriteAllText(fullPath, JsonConvert.SerializeObject(congregationObject, Formatting.Indented));

                using (ZipFile zip = new ZipFile())
                {
                    // Unlike the public speaker export, the configured key is used as the password
                    // exactly as stored, with no hashing.
                    zip.Password = DataObject.Config.EXPORT_TO_KHS_KEY;
                    zip.Encryption = EncryptionAlgorithm.WinZipAes256;
                    // An empty directory path in the archive puts the JSON file at the archive's
                    // root rather than under its folder path on disk.
                    zip.AddFile(fullPath, string.Empty);
                    zip.Save(fileName);
                }

                // Clears the staged JSON and any subfolders after the archive is saved. If an
                // exception occurs earlier, the catch returns first and this step never runs.
                ClearUpdatesFolder(true);
                return string.Empty;
            }
            catch (Exception ex)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, nameof(WriteExportedKHSData), () => new { fileName }, true);
                DiagnosticLogger.WriteErrorLog(ex.ToString(), ex, nameof(WriteExportedKHSData), false);
                return "ERROR: " + ex;
            }
        }

        /// <summary>
        /// Context given to the encryption of exported files; FileReader decrypts them with the same
        /// "localData" context.
        /// </summary>
        private const string fileEncryptionContext = "localData";

        /// <summary>
        /// How many automatic backups DeleteOldAutomaticBackups leaves in place, newest first.
        /// </summary>
        private const int AutomaticBackupsToKeep = 10;

        /// <summary>
        /// Automatic tasks that are saved: the same ones WriteTasksAutomatic keeps, those that have
        /// run at least once.
        /// </summary>
        private static bool IsUserCreatedAutomaticTask(TaskAutomatic task)
        {
            // The time part counts as well, because Equals compares the full value. A task with
            // LastAutoUpdate of 1900-01-01 00:00 is excluded, while 1900-01-01 08:00 is kept.
            return !task.LastAutoUpdate.Equals(DateTime.MinValue) && !task.LastAutoUpdate.Equals(new DateTime(1900, 1, 1));
        }

        /// <summary>
        /// Empties the temp folder that backups and exports are built in. With
        /// clearMultipleBackups the folders inside it go as well.
        /// </summary>
        public void ClearTempFolder(bool clearMultipleBackups)
        {
            ClearFolder(ProgramConstants.TEMP_FOLDER, clearMultipleBackups);
        }

        /// <summary>
        /// Empties the updates folder that imports and downloads are unpacked in. With
        /// clearSubFolders the folders inside it (such as the minor updates) go as well.
        /// </summary>
        public void ClearUpdatesFolder(bool clearSubFolders)
        {
            ClearFolder(ProgramConstants.UPDATES_FOLDER, clearSubFolders);
        }

        /// <summary>
        /// Subfolders are always removed here, since there is no flag to keep them.
        /// </summary>
        public void ClearMinorUpdatesFolder()
        {
            ClearFolder(ProgramConstants.MINOR_UPDATES_FOLDER, true);
        }

        /// <summary>Empties the folder that e-mail attachments and printed reports are written to.</summary>
        public void ClearAttachmentsFolder(bool clearSubFolders)
        {
            ClearFolder(ProgramConstants.ATTACHMENTS_FOLDER, clearSubFolders);
        }

        /// <summary>
        /// Passes false, so only files directly in the automatic backup folder are deleted and any
        /// subfolders stay. A missing folder is created empty.
        /// </summary>
        public void DeleteAllAutomaticBackups()
        {
            ClearFolder(ProgramConstants.AUTOMATIC_BACKUP_FOLDER, false);
        }

        /// <summary>The maps still to be deleted from the cloud store, read back by FileReader.LoadMapsToDelete.</summary>
        public void WriteMapsToDelete(List<string> mapsToDelete)
        {
            // Goes through WriteVersionedData rather than WriteEncryptedData, which the backup set
            // uses.
            WriteVersionedData(ProgramConstants.MAPS_TO_DELETE_FILENAME, mapsToDelete);
        }

        /// <summary>
        /// Creates the folder first so a missing folder does not make GetFiles fail; afterwards it
        /// exists and is empty. Exceptions are only logged. Because one try surrounds both loops,
        /// the first file or folder that cannot be deleted ends the clearing, and everything after
        /// it stays.
        /// </summary>
        private static void ClearFolder(string folder, bool clearSubFolders)
        {
            try
            {
                Directory.CreateDirectory(folder);
                foreach (string file in Directory.GetFiles(folder))
                {
                    File.Delete(file);
                }
                if (clearSubFolders)
                {
                    foreach (string subFolder in Directory.GetDirectories(folder))
                    {
                        // The recursive flag removes each subfolder together with everything
                        // nested inside it.
                        Directory.Delete(subFolder, true);
                    }
                }
            }
            catch (Exception ex)
            {
                DiagnosticLogger.WriteErrorLog(ex.ToString(), ex, nameof(ClearFolder), false);
            }
        }

        /// <summary>
        /// Deletes the automatic backups beyond the newest AutomaticBackupsToKeep.
        /// </summary>
        public void DeleteOldAutomaticBackups()
        {
            try
            {
                // Unlike ClearFolder, a missing backup folder is left uncreated and the method
                // simply returns.
                if (!Directory.Exists(ProgramConstants.AUTOMATIC_BACKUP_FOLDER)) return;
                // Every file in the folder counts, whatever its extension, ranked newest first by
                // last write time. For example, with 13 files the 10 newest are skipped and the 3
                // oldest deleted; with 10 or fewer, nothing is deleted.
                foreach (FileInfo oldBackup in new DirectoryInfo(ProgramConstants.AUTOMATIC_BACKUP_FOLDER).GetFiles()
                    .OrderByDescending(x => x.LastWriteTimeUtc).Skip(AutomaticBackupsToKeep))
                {
                    oldBackup.Delete();
                }
            }
            catch (Exception ex)
            {
                DiagnosticLogger.WriteErrorLog(ex.ToString(), ex, nameof(DeleteOldAutomaticBackups), false);
            }
        }

        /// <summary>
        /// Ensures the maps folder exists, deletes the files directly inside it, then pauses two
        /// seconds before the returned task completes. Errors are logged and never reach the
        /// caller.
        /// </summary>
        public async Task ClearMapsFolderAsync()
        {
            try
            {
                if (!Directory.Exists(ProgramConstants.MAPS_FOLDER))
                {
                    Directory.CreateDirectory(ProgramConstants.MAPS_FOLDER);
                }

                // Only files directly inside ProgramConstants.MAPS_FOLDER are deleted. Subfolders and their
                // contents are left alone.
                foreach (var file in new DirectoryInfo(ProgramConstants.MAPS_FOLDER).GetFiles())
                {
                    file.Delete();
                }

                // The pause happens only when every delete succeeded; if an exception is thrown,
                // the task completes without it.
                await Task.Delay(2000);
            }
            catch (Exception ex)
            {
                // The log write is queued on the thread pool and not awaited, so the method
                // finishes without waiting for it.
                _ = Task.Run(() => DiagnosticLogger.WriteErrorLog(ex.ToString(), ex, StringResolver.GetString(-280990739), false));
            }
        }
    }
}
