using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Ionic.Zip;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;
using Xunit;

namespace NWS_Desktop.Tests
{
    // The backup and restore screen, the congregation information screen and the Logs screen, driven
    // from what their controls set. Dialogs can't open here: where a command asks for a file or a
    // choice in one, the test hands its worker steps the answer.
    public class BackupRestoreSettingsLogsTests
    {
        // A congregation with one person; every label holds its own name, as a language file gives
        // each label a text (the restore matches the chosen data types by label).
        private static CongregationDataViewModel Data()
        {
            var data = new CongregationDataViewModel();
            data.Config.DATA_KEY = "data key";
            data.Config.ZIP_KEY = "zip key";
            data.Config.LOCAL_DATA_ENTROPY = "entropy";
            foreach (var label in typeof(ProgramUI).GetProperties().Where(a => a.PropertyType == typeof(string) && a.CanWrite))
                label.SetValue(data.ProgramUI, label.Name);
            data.Congregation = new Congregation { ID = "C1", Name = "Lakeside" };
            data.Persons.Add(new Person { ID = 7, FirstName = "Anna", LastName = "Berg" });
            data.Persons.Add(new Person { ID = 8, FirstName = "Ben", LastName = "Dahl" });
            return data;
        }

        // What the screen does once a backup file is chosen (SelectBackupFileClick after its dialog).
        private static BackupRestoreViewModel LoadBackup(CongregationDataViewModel data, string backupFile)
        {
            var screen = new BackupRestoreViewModel(data);
            data.DataService.RestoreBackup(backupFile, false, true);
            typeof(BackupRestoreViewModel).GetMethod("ResetRestoreReportsVariables", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(screen, null);
            screen.SelectedBackupSourceName = Path.GetFileName(backupFile);
            return screen;
        }

        // The restore the Restore button starts once the user has confirmed it, with the chosen labels.
        private static void Restore(BackupRestoreViewModel screen, string[] chosen) =>
            ((Task)typeof(BackupRestoreViewModel).GetMethod("RestoreSelectedDataAsync", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(screen, new object[] { chosen })).GetAwaiter().GetResult();

        [Fact]
        public async Task A_manual_backup_restored_with_everything_brings_the_persons_back()
        {
            var data = Data();
            // The manual backup's writing and zip, as BackupAllDataClickAsync does after its save dialog.
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "nws-tests", Guid.NewGuid().ToString("N"))).FullName;
            string backupFile = folder + ".nws";
            data.FileWriter.EncryptWriteAllBackupData(true, folder);
            using (var zip = new ZipFile { Password = EncryptionHelper.Sha256Hex(data.Config.AutomaticBackupEncryptionPassword), Encryption = EncryptionAlgorithm.WinZipAes256 })
            {
                zip.UpdateDirectory(folder);
                zip.Save(backupFile);
            }
            data.Persons.Clear();

            var screen = LoadBackup(data, backupFile);
            screen.RestoreEverything = true;
            Restore(screen, data.ProgramUI.DataTypesCanRestore.ToArray());
            await data.SaveAsync();

            Assert.Equal(new[] { "Anna", "Ben" }, data.FileReader.LoadPersons(ProgramConstants.MY_DATA_FOLDER, false).Select(a => a.FirstName).OrderBy(a => a));
            Assert.Equal("Lakeside", data.Congregation.Name);
        }

        [Fact]
        public void An_automatic_backup_picked_in_the_selector_restores_the_persons_ticked()
        {
            var data = Data();
            // Other tests write automatic backups to the same folder: this one is named by its own congregation.
            data.Congregation.Name = "Lakeside " + Guid.NewGuid().ToString("N");
            data.FileWriter.WriteAutomaticBackup(false, throwOnError: true);
            data.LoadAutomaticBackups();
            var backup = data.AutomaticBackups.Single(a => a.FileName.Contains("_" + data.Congregation.Name + "_"));
            try
            {
                data.Persons.Clear();
                var screen = new BackupRestoreViewModel(data);
                // The selector lists the screen's automatic backups and sets the picked index.
                screen.SelectedAutomaticBackupIndex = screen.AutomaticBackups.IndexOf(backup);
                screen = LoadBackup(data, screen.AutomaticBackups[screen.SelectedAutomaticBackupIndex].FilePath);
                screen.CheckedDataTypesCanRestore = new ObservableCollection<object> { data.ProgramUI.Persons };
                screen.CheckedPersonsToRestore = new ObservableCollection<object>(screen.PersonsList.Where(a => a.FirstName == "Anna"));

                Restore(screen, screen.CheckedDataTypesCanRestore.Select(a => a.ToString()).ToArray());

                Assert.Equal("Anna", data.Persons.Single().FirstName);
            }
            finally
            {
                File.Delete(backup.FilePath);
            }
        }

        // A manual backup taken as after the program's ordinary start (LoadMyData reads no speaker
        // requests file, so its pending flag stays unset) holds the requests that sharing brought in.
        [Fact]
        public void A_manual_backup_holds_the_speaker_requests_that_sharing_brought_in()
        {
            var data = Data();
            data.PublicSpeakerRequests1.Add(new PublicSpeakerRequestItem { ID = 5, DocumentID = "R5" });
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "nws-tests", Guid.NewGuid().ToString("N"))).FullName;

            data.FileWriter.EncryptWriteAllBackupData(true, folder);

            Assert.Equal("R5", data.DataService.LoadPublicSpeakerRequests(folder + Path.DirectorySeparatorChar, true).Single().DocumentID);
        }

        [Fact]
        public async Task A_meeting_day_changed_on_the_congregation_screen_is_saved()
        {
            var data = Data();
            data.Congregation.MidweekMeetingDay = DayOfWeek.Tuesday;
            data.SetCongregation(data.Congregation, false);
            await data.SaveAsync();

            new CongregationSettingsViewModel(data).MidweekMeetingDay = (int)DayOfWeek.Thursday;
            await data.SaveAsync();

            Assert.Equal(DayOfWeek.Thursday, data.FileReader.LoadCongregation(ProgramConstants.MY_DATA_FOLDER, false).MidweekMeetingDay);
        }

        // Turning password protection on: the warning is confirmed, then in the password dialog OK
        // stays off while the typed password is blank (its IsEnabled binds CanPasswordProtectJWScheduler);
        // the password typed is stored as its SHA-256.
        [Fact]
        public void Password_protection_refuses_a_blank_password_and_stores_the_one_typed()
        {
            var data = Data();
            var settings = new ProgramSettingsViewModel(data);
            bool blankRefused = false;
            System.Windows.Window.Answer = dialog =>
            {
                if (dialog.GetType() != typeof(DialogWindow4)) return true;
                settings.NewPassword = "  ";
                blankRefused = !settings.CanPasswordProtectJWScheduler;
                settings.NewPassword = "secret";
                return settings.CanPasswordProtectJWScheduler;
            };
            try { settings.PasswordProtect = true; }
            finally { System.Windows.Window.Answer = null; }

            Assert.True(blankRefused);
            Assert.True(data.Settings.PasswordProtectProgram);
            Assert.Equal(EncryptionHelper.Sha256Hex("secret"), data.Settings.ProgramPassword);
        }

        // Turning beta updates on: its window asks the program's question (the title its XAML shows); OK turns them on.
        [Fact]
        public void Beta_updates_are_turned_on_after_their_window_asks_the_programs_question()
        {
            var data = Data();
            string asked = null;
            System.Windows.Window.Answer = dialog => { Assert.IsType<AboutWindow>(dialog); asked = dialog.Title; return true; };
            try { new ProgramSettingsViewModel(data).ReceiveBetaVersionUpdates = true; }
            finally { System.Windows.Window.Answer = null; }

            Assert.Equal(data.ProgramUI.AreYouSure, asked);
            Assert.True(data.Congregation.ReceiveBetaVersionUpdates);
        }

        [Fact]
        public void The_logs_screen_lists_the_day_of_a_written_error_log_and_shows_it()
        {
            var data = Data();
            DiagnosticLogger.WriteErrorLog("first failure", null, "test", false);
            LogWriter.WriteErrorLog("second failure");

            var logs = new HelpLogViewModel(data);
            logs.SelectedLogTypeIndex = (int)HelpLogTypes.Error;
            for (int wait = 0; wait < 100 && (logs.IsLoading || !logs.SelectedLogText.Contains("second")); wait++)
                Thread.Sleep(100);

            Assert.Equal(DateTime.Today, logs.LogDates.First());
            Assert.Contains("first failure", logs.SelectedLogText);
            Assert.Contains("second failure", logs.SelectedLogText);
        }

        // A speaker-sharing requests log file that can't be read (here: left half written) doesn't stop
        // the next entry being saved; the file starts again, as the congregations and speakers log does.
        [Fact]
        public void A_request_log_entry_is_saved_after_an_unreadable_requests_log_file()
        {
            var data = Data();
            string file = ProgramConstants.PUBLIC_SPEAKER_SHARING_LOGS_FOLDER + '\\' + ProgramConstants.PUBLIC_SPEAKER_SHARING_REQUESTS_LOGS_FILENAME;
            Directory.CreateDirectory(ProgramConstants.PUBLIC_SPEAKER_SHARING_LOGS_FOLDER);
            File.WriteAllText(file, "half written");

            data.FileWriter.WritePublicSpeakerSharingRequestsLog(new LogEntry2 { Date = DateTime.Now, LogText = "request sent" });

            Assert.Equal("request sent", data.DataService.LoadSpeakerSharingRequestLogs().Single().LogText);
        }
    }
}
