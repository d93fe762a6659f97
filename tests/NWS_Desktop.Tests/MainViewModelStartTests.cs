using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;
using Xunit;

namespace NWS_Desktop.Tests
{
    // The start as MainWindow runs it: the main view model made with its own constructor, then the
    // window's Loaded event, which picks the first screen.
    public class MainViewModelStartTests : IDisposable
    {
        public void Dispose()
        {
            Window.Answer = null;
            Application.Current.MainWindow = null;
        }

        // MainWindow makes itself the main window before it makes its view model, which hooks the
        // window's Loaded and Closing; the window then loads. A test that changes what the start's Loaded work reads
        // waits for that work to end.
        internal static MainViewModel Start(bool loadedWorkEnded = false)
        {
            var window = new Window();
            Application.Current.MainWindow = window;
            var main = new MainViewModel();
            Assert.True(main.LoadedSuccesfully, main.LoadingErrorMessage);
            if (loadedWorkEnded)
                Loaded(window);
            else
                window.RaiseEvent(new RoutedEventArgs(FrameworkElement.LoadedEvent));
            return main;
        }

        /// <summary>
        /// The main window's Loaded raised, as WPF raises it once the window shows, and the async work its handlers began
        /// (the start's) waited for to its end, so a test changes nothing that work reads before it is done.
        /// </summary>
        private static void Loaded(Window window)
        {
            var outer = SynchronizationContext.Current;
            var loaded = new LoadedWork();
            SynchronizationContext.SetSynchronizationContext(loaded);
            try { window.RaiseEvent(new RoutedEventArgs(FrameworkElement.LoadedEvent)); }
            finally { SynchronizationContext.SetSynchronizationContext(outer); }
            Assert.True(loaded.Ended.Wait(TimeSpan.FromSeconds(60)), "the start's Loaded work ended");
        }

        /// <summary>The context a UI thread gives the window's Loaded handlers: it tells when the async work they start has ended.</summary>
        private sealed class LoadedWork : SynchronizationContext
        {
            private readonly TaskCompletionSource ended = new(TaskCreationOptions.RunContinuationsAsynchronously);
            private int running;
            public Task Ended => ended.Task;
            public override void OperationStarted() => Interlocked.Increment(ref running);
            public override void OperationCompleted() { if (Interlocked.Decrement(ref running) == 0) ended.TrySetResult(); }
        }

        private static void WaitFor(Func<bool> condition)
        {
            for (int wait = 0; wait < 100 && !condition(); wait++)
                Thread.Sleep(100);
        }

        [Fact]
        public void The_start_shows_welcome_then_getting_started_and_waits_for_the_program_password()
        {
            StartTests.EmptyDataFolder();

            // An empty data folder: no name or e-mail yet, so the Welcome screen.
            var main = Start();
            Assert.Same(main.WelcomeViewModel, main.SelectedViewModel);
            Assert.True(main.NWSDataObject.PasswordValid);

            // Welcome's Get started with a name and e-mail, confirmed in its dialog: no congregation
            // yet, so GettingStarted.
            main.FirstName = "Anna";
            main.Email = "anna@example.org";
            Window.Answer = dialog => true;
            main.WelcomeViewStart.Execute(null);
            Assert.Same(main.GettingStartedViewModel, main.SelectedViewModel);

            // The settings screen's password protection, then the autosave.
            Window.Answer = dialog =>
            {
                if (dialog.GetType() == typeof(DialogWindow4)) main.SettingsViewModel.NewPassword = "secret";
                return true;
            };
            main.SettingsViewModel.PasswordProtect = true;
            Window.Answer = null;
            Assert.True(main.NWSDataObject.SaveAsync(null, false).GetAwaiter().GetResult());

            // The next start waits for the password: a wrong one is refused, the right one opens it.
            var next = Start();
            Assert.Same(next.GettingStartedViewModel, next.SelectedViewModel);
            Assert.False(next.NWSDataObject.PasswordValid);
            Assert.False(next.EnterPassword.CanExecute(null));
            next.Password = "wrong";
            next.EnterPassword.Execute(null);
            WaitFor(() => next.NWSDataObject.PasswordIncorrect);
            Assert.True(next.NWSDataObject.PasswordIncorrect);
            Assert.False(next.NWSDataObject.PasswordValid);

            next.Password = "secret";
            next.EnterPassword.Execute(null);
            Assert.True(next.NWSDataObject.PasswordValid);
            Assert.False(next.NWSDataObject.PasswordIncorrect);
            Assert.Equal(string.Empty, next.Password);
        }

        // A start with a congregation four weeks after the last backup reminder: the reminder shows what its
        // XAML binds, each path read on its DataContext (the main view model) as WPF reads it.
        [Fact]
        public void A_start_due_a_backup_reminder_shows_the_programs_reminder_texts()
        {
            StartTests.LayShippedProgramData();
            var data = new CongregationDataViewModel();
            Assert.True(data.LoadProgramData(new Stopwatch()).Item1);
            Assert.True(data.LoadMyData(new Stopwatch(), false).Item1);
            data.Settings.FirstName = "Anna";
            data.Settings.Email = "anna@example.org";
            data.Settings.LastBackupReminder = DateTime.Now.AddDays(-29);
            data.SetCongregation(new Congregation { ID = "ABCDEFGHIJ1234567" }, false);
            Assert.True(data.SaveAsync(null, false).GetAwaiter().GetResult());

            Window reminder = null;
            Window.Answer = dialog => { if (dialog.GetType() == typeof(PasswordPromptWindow)) reminder = dialog; return false; };
            Start();
            WaitFor(() => reminder != null);

            var shown = TestSetup.Xaml(nameof(PasswordPromptWindow)).Descendants()
                .Select(e => (string)e.Attribute("Text") ?? (string)e.Attribute("Content")).Where(text => text != null)
                .Select(text => !text.StartsWith("{Binding ") ? text : text[9..^1].Split('.').Aggregate(reminder.DataContext, (source, name) => source.GetType().GetProperty(name).GetValue(source)));
            var ui = ((MainViewModel)reminder.DataContext).NWSDataObject.ProgramUI;
            Assert.Equal(new[] { ui.BackupReminder, ui.BackupReminderMessage1, ui.BackupReminderMessage2, ui.BackupReminderMessage3, ui.BackupReminderMessage4, ui.OK, ui.Cancel }, shown);
        }

        // The automatic maintenance writes its log into the maintenance logs folder (which the start
        // makes), where the Logs screen lists it by its day.
        [Fact]
        public void The_automatic_maintenance_log_is_listed_and_shown_on_the_logs_screen()
        {
            Directory.CreateDirectory(ProgramConstants.DATA_MAINTENANCE_LOGS_FOLDER);
            var data = new CongregationDataViewModel { Congregation = new Congregation { ID = "C1" } };
            // Every label holds its own name, as a language file gives each one a text.
            foreach (var label in typeof(ProgramUI).GetProperties().Where(a => a.PropertyType == typeof(string) && a.CanWrite))
                label.SetValue(data.ProgramUI, label.Name);
            data.Settings.PersonListDisplayIndex = -1;
            AutomaticDataMaintenance.PerformAutomaticDataMaintenance(data);

            // The Logs screen opens on the automatic maintenance logs; its Refresh lists them.
            var logs = new HelpLogViewModel(data);
            Assert.Equal(HelpLogTypes.AutomaticMaintenance, logs.SelectedLogType);
            logs.RefreshLogs.Execute(null);
            WaitFor(() => !logs.IsLoading && logs.SelectedLogText.Contains("PersonListDisplayIndex"));

            Assert.Equal(DateTime.Today, logs.LogDates.First());
            Assert.Contains("PersonListDisplayIndex", logs.SelectedLogText);
        }

        // The Me screen's jump to the field service groups, given a group's ID, opens the groups screen
        // with that group selected; given none, the selection is kept.
        [Fact]
        public void The_field_service_groups_screen_opened_with_a_groups_id_selects_that_group()
        {
            StartTests.EmptyDataFolder();
            var main = Start(true);
            main.NWSDataObject.SetCongregation(new Congregation { ID = "ABCDEFGHIJ1234567" }, false);
            main.NWSDataObject.SaveFieldServiceGroup(new FieldServiceGroup { ID = 10002, Name = "North" }, false);
            main.NWSDataObject.SaveFieldServiceGroup(new FieldServiceGroup { ID = 10003, Name = "South" }, false);
            main.SelectMeView.Execute(null);

            main.NavigateFieldServiceGroupsView.Execute(10003);
            Assert.Same(main.GroupsAndFamiliesFieldServiceGroupsViewModel, main.SelectedGroupsAndFamiliesViewModel);
            Assert.Equal("South", main.GroupsAndFamiliesFieldServiceGroupsViewModel.SelectedFieldServiceGroup?.Name);

            main.NavigateFieldServiceGroupsView.Execute(null);
            Assert.Equal("South", main.GroupsAndFamiliesFieldServiceGroupsViewModel.SelectedFieldServiceGroup?.Name);
        }
    }
}
