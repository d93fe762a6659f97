using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.MainViews;
using NWS_Desktop.Views.OtherViews;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace NWS_Desktop.Models
{
    public partial class NWSDataObject : ObservableObject
    {
        // LOAD SETTINGS //
        public (bool success, string error) LoadSettings()
        {
            // Loads persisted settings. Returns (false, error) when nothing could be read, and in
            // that case still marks the password as valid so the caller is not blocked at a prompt
            // for settings that do not exist.
            Settings = FileReader.LoadSettings();

            if (Settings == null)
            {
                PasswordValid = true;
                return (false, "LoadSettings failed!");
            }

            // The handler is attached before the defaults below are applied. Each default that is
            // written therefore raises SettingsChanged and schedules a save, so repaired values
            // get persisted.
            Settings.PropertyChanged += _settingsChangedEventHandler;

            // A window restored as minimized would open out of sight, so it is reopened in the
            // normal state instead.
            if (Settings.LastWindowState == WindowState.Minimized)
            {
                Settings.LastWindowState = WindowState.Normal;
            }

            if (!Settings.PasswordProtectProgram)
            {
                PasswordValid = true;
            }

            // Gives each installation a persistent identifier the first time one is missing.
            // Because the handler is already attached, the new value is saved.
            if (string.IsNullOrWhiteSpace(Settings.GUID))
            {
                Settings.GUID = Guid.NewGuid().ToString();
            }

            // default(DateTime) means no reminder has ever been recorded. Starting the clock now
            // keeps a backup reminder from firing on the very first run.
            if (Settings.LastBackupReminder == default(DateTime))
            {
                Settings.LastBackupReminder = DateTime.UtcNow;
            }

            // Any format shorter than 10 characters is replaced. For example, "yyyy/MM/dd" is 10
            // characters and yields ten-character dates such as 2024/03/15. A null format would
            // throw here rather than be replaced.
            if (Settings.ShortDateFormat.Length < 10)
            {
                Settings.ShortDateFormat = "yyyy/MM/dd";
            }

            return (true, "");
        }

        // SETTINGS PROPERTY CHANGED EVENT //
        private void SettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            // A change of program language reloads the UI text and version information before the
            // save is scheduled.
            if (e.PropertyName == nameof(Settings.ProgramLanguageCode))
            {
                LoadProgramUI();
                LoadVersionInformation();
            }

            // Setting a pending-save flag and restarting the timer lets a burst of edits collapse
            // into a single save.
            _savingSettings = true;

            StartResetSaveTimer();
        }



        // CONGREGATION //

        // CONGREGATION PROPERTY //
        public Congregation Congregation
        {
            get
            {
                return _congregation;
            }
            set
            {
                if (_congregation != value)
                {
                    _congregation = value;
                    RaisePropertyChanged(nameof(Congregation));
                }
            }
        }



        // LOAD CONGREGATION //
        public (bool success, string error) LoadCongregation(bool restoreFromBackup)
        {
            try
            {
                // FileReader's result is used without a null check. If it returned null, the
                // subscription on the next line would throw and the catch below would report it.
                Congregation = FileReader.LoadCongregation(ProgramConstants.MY_DATA_FOLDER, restoreFromBackup);
                Congregation.PropertyChanged += _congregationChangedEventHandler;

                // Load User Access
                var loadUserAccessResult = LoadUserAccess(restoreFromBackup);

                // Loading stops at the first failing step. Later steps are skipped, and their
                // error is prefixed so the caller can tell which step failed.
                if (!loadUserAccessResult.success)
                {
                    return (loadUserAccessResult.success, "Load User Access ERROR!" + Environment.NewLine + loadUserAccessResult.error);
                }

                // Load Congregation UI
                var loadCongregationUIResult = LoadCongregationUI();

                if (!loadCongregationUIResult.success)
                {
                    return (loadCongregationUIResult.success, "Load Congregation UI ERROR!" + Environment.NewLine + loadCongregationUIResult.error);
                }

                return (true, "");
            }
            catch (Exception ex)
            {
                return (false, "LoadCongregation Error: " + ex);
            }
        }

        // UPDATE CONGREGATION //
        public void UpdateCongregation(Congregation congregation, bool fromSharing)
        {
            // Replaces the whole congregation. A null argument is ignored and has no side effects.
            if (congregation != null)
            {
                Congregation = congregation;

                // Data received through sharing keeps its incoming timestamp. Only local edits get
                // a fresh timestamp and trigger a send back out; otherwise received data would be
                // re-sent with a newer stamp.
                if (!fromSharing)
                {
                    DataTimestamps.CongregationTimestamp = HelperMethods.GetTimestampUtcNow;
                    Congregation.Timestamp = DataTimestamps.CongregationTimestamp;

                    if (Congregation.CongregationSharingEnabled)
                    {
                        StartSendSharedDataTimer();
                    }
                }

                // The handler is attached after the timestamp is written, so that write does not
                // run CongregationChanged. Edits made after replacement are tracked.
                Congregation.PropertyChanged += _congregationChangedEventHandler;

                _savingCongregation = true;

                StartResetSaveTimer();

                LogWriter.WriteAddUpdateDeleteDataLog(this, congregation, false, fromSharing, false);

                RaisePropertyChanged(nameof(Congregation));
            }
        }



        // CONGREGATION PROPERTY CHANGED EVENT //
        private void CongregationChanged(object sender, PropertyChangedEventArgs e)
        {
            // Handles every property change on the congregation. It keeps derived bindings,
            // translated defaults, next-year meeting values, app-send flags and sharing in step,
            // then schedules a save.
            Congregation congregation = (Congregation)sender;

            // ExportedForCO changes are ignored completely: no timestamp, no sharing, no save.
            if (e.PropertyName == nameof(Congregation.ExportedForCO))
            {
                return;
            }
            else if (e.PropertyName == nameof(Congregation.CountryCode))
            {
                // These computed properties read CountryCode, so bindings to them must be told to
                // refresh.
                RaisePropertyChanged(nameof(GetCongregationCountry));
                RaisePropertyChanged(nameof(GetCongregationCountryEnglish));
                RaisePropertyChanged(nameof(HasCongregationCountry));
                RaisePropertyChanged(nameof(ShowRegions));
            }
            else if (e.PropertyName == nameof(Congregation.LanguageCode))
            {
                // Reloads the language-specific labels first. Every default below is read from
                // CongregationLanguageUI and must come from the new language.
                LoadCongregationUI();

                // A reminder is shown for every language except "E". It is shown through the
                // dispatcher because this handler can run off the UI thread.
                if (congregation != null && congregation.LanguageCode != "E")
                {
                    Application.Current.Dispatcher.Invoke(delegate
                    {
                        new CustomMessageInformationMedium(ProgramUI.CongregationLanguageChangeReminder, CongregationLanguageUI.ProblemsWithTranslation + " " + CongregationLanguageUI.Help + " > " + CongregationLanguageUI.ImproveTranslation, "") { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                    });
                }

                // Save Custom Territory Notes 1
                CongregationTerritory.CustomTerritoryNotes1 = CongregationLanguageUI.Notes;

                // Save Custom Territory Notes 2
                CongregationTerritory.CustomTerritoryNotes2 = CongregationLanguageUI.Custom;

                // Save Custom Person Information
                Congregation.CustomPersonInformation1 = CongregationLanguageUI.CustomInformation;

                // Save Custom Spiritual Qualifications
                Congregation.CustomPersonSpiritual1 = CongregationLanguageUI.CustomSpiritual + " 1";
                Congregation.CustomPersonSpiritual2 = CongregationLanguageUI.CustomSpiritual + " 2";
                Congregation.CustomPersonSpiritual3 = CongregationLanguageUI.CustomSpiritual + " 3";
                Congregation.CustomPersonSpiritual4 = CongregationLanguageUI.CustomSpiritual + " 4";
                Congregation.CustomPersonSpiritual5 = CongregationLanguageUI.CustomSpiritual + " 5";
                Congregation.CustomPersonSpiritual6 = CongregationLanguageUI.CustomSpiritual + " 6";
                Congregation.CustomPersonSpiritual7 = CongregationLanguageUI.CustomSpiritual + " 7";

                // Save Custom Schedule Duties
                CongregationSchedule.CustomFSAssignmentName = CongregationLanguageUI.Custom;
                CongregationSchedule.Duty1Name = CongregationLanguageUI.Attendants;
                CongregationSchedule.Duty2Name = CongregationLanguageUI.Security;
                // This one duty label is a fixed string and is not translated.
                CongregationSchedule.Duty3Name = "Zoom Host";
                CongregationSchedule.Duty4Name = CongregationLanguageUI.Microphones;
                CongregationSchedule.Duty5Name = CongregationLanguageUI.AudioVideo;
                CongregationSchedule.Duty6Name = CongregationLanguageUI.Platform;
                CongregationSchedule.Duty7Name = CongregationLanguageUI.Custom + " 1";
                CongregationSchedule.Duty8Name = CongregationLanguageUI.Custom + " 2";
                CongregationSchedule.Duty9Name = CongregationLanguageUI.Custom + " 3";
                CongregationSchedule.CustomWatchtowerReader = CongregationLanguageUI.WatchtowerReader;
                CongregationSchedule.CustomWeekendAssignment1 = CongregationLanguageUI.ClosingPrayer;
                CongregationSchedule.CleaningType1 = CongregationLanguageUI.CleaningLightCleaning;
                CongregationSchedule.CleaningType2 = CongregationLanguageUI.CleaningThoroughCleaning;
                CongregationSchedule.CleaningType3 = CongregationLanguageUI.CleaningMonthlyCleaning;
                CongregationSchedule.CleaningType4 = CongregationLanguageUI.CleaningMajorCleaning;
                CongregationSchedule.GardenCareType1 = CongregationLanguageUI.GardenCare;
                CongregationSchedule.GardenCareType2 = CongregationLanguageUI.Lawn;

                // Update Email Templates
                var defaultEmailTemplates = FileReader.LoadDefaultEmailTemplates(Congregation.LanguageCode);
                foreach (var emailTemplate in defaultEmailTemplates)
                {
                    AddUpdateEmailTemplate(emailTemplate, false);
                }
            }

            // Runs for every property except ExportedForCO. Writing Timestamp raises this handler
            // again, which stamps and schedules once more, and then returns.
            DataTimestamps.CongregationTimestamp = HelperMethods.GetTimestampUtcNow;
            Congregation.Timestamp = DataTimestamps.CongregationTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                StartSendSharedDataTimer();
            }

            // Meeting Days And Times Next Year
            if (e.PropertyName == nameof(Congregation.MidweekMeetingDay))
            {
                Congregation.MidweekMeetingDayNextYear = Congregation.MidweekMeetingDay;
            }
            else if (e.PropertyName == nameof(Congregation.MidweekMeetingTime))
            {
                Congregation.MidweekMeetingTimeNextYear = Congregation.MidweekMeetingTime;
            }
            else if (e.PropertyName == nameof(Congregation.WeekendMeetingDay))
            {
                Congregation.WeekendMeetingDayNextYear = Congregation.WeekendMeetingDay;
            }
            else if (e.PropertyName == nameof(Congregation.WeekendMeetingTime))
            {
                Congregation.WeekendMeetingTimeNextYear = Congregation.WeekendMeetingTime;
            }

            // App
            if (CongregationApp.AppEnabled)
            {
                // Send CLM Schedules To App
                if (e.PropertyName == nameof(Congregation.MidweekMeetingDay) || e.PropertyName == nameof(Congregation.MidweekMeetingTime))
                {
                    // Midweek range. It starts at the first Monday on or after today minus six
                    // days, which is normally the Monday of the current week. It ends at the
                    // earlier of 31 December of this year or today plus
                    // MONTHS_TO_SEND_CLM_SCHEDULE months; the end date is exclusive. Only
                    // assignments with LanguageGroupID -2 are flagged.
                    DateTime startDate = HelperMethods.GetNextWeekday(DateTime.Now.AddDays(-6), DayOfWeek.Monday);
                    DateTime endDate = new DateTime(DateTime.Now.Year, 12, 31);
                    if (DateTime.Now.AddMonths(ProgramConstants.MONTHS_TO_SEND_CLM_SCHEDULE) < endDate)
                    {
                        endDate = DateTime.Now.AddMonths(ProgramConstants.MONTHS_TO_SEND_CLM_SCHEDULE);
                    }

                    foreach (CLMAssignment clmAssignment in CLMAssignmentsList.Where(x => x.Date.Date >= startDate.Date && x.Date.Date < endDate.Date && x.LanguageGroupID == -2))
                    {
                        clmAssignment.SendToApp = true;
                    }
                }
                else if (e.PropertyName == nameof(Congregation.MidweekMeetingDayNextYear) || e.PropertyName == nameof(Congregation.MidweekMeetingTimeNextYear))
                {
                    // Next-year midweek range. It starts at the first Monday of next year and ends
                    // at today plus the constant number of months. If that end falls before next
                    // year starts, nothing matches.
                    DateTime startDate = HelperMethods.GetNextWeekday(new DateTime(DateTime.Now.Year + 1, 1, 1), DayOfWeek.Monday);
                    DateTime endDate = DateTime.Now.AddMonths(ProgramConstants.MONTHS_TO_SEND_CLM_SCHEDULE);

                    foreach (CLMAssignment clmAssignment in CLMAssignmentsList.Where(x => x.Date.Date >= startDate.Date && x.Date.Date < endDate.Date && x.LanguageGroupID == -2))
                    {
                        clmAssignment.SendToApp = true;
                    }
                }

                // Send Weekend Schedules To App
                else if (e.PropertyName == nameof(Congregation.WeekendMeetingDay) || e.PropertyName == nameof(Congregation.WeekendMeetingTime))
                {
                    // Weekend range. It starts at the Saturday in the six days around today and is
                    // capped at the year end, as with the midweek range. Away talks and
                    // field-service assignments are left out.
                    DateTime startDate = HelperMethods.GetNextWeekday(DateTime.Now.AddDays(-6), DayOfWeek.Saturday);
                    DateTime endDate = new DateTime(DateTime.Now.Year, 12, 31);
                    if (DateTime.Now.AddMonths(ProgramConstants.MONTHS_TO_SEND_WEEKEND_SCHEDULE) < endDate)
                    {
                        endDate = DateTime.Now.AddMonths(ProgramConstants.MONTHS_TO_SEND_WEEKEND_SCHEDULE);
                    }

                    foreach (Assignment assignment in AssignmentsList.Where(x => x.Type != AssignmentTypes.AwayPublicTalk && x.Type != AssignmentTypes.FieldServiceConductor && x.Type != AssignmentTypes.CustomFieldService && x.Date.Date >= startDate.Date && x.Date.Date < endDate.Date && x.LanguageGroupID == -2))
                    {
                        assignment.SendToApp = true;
                    }
                }
                else if (e.PropertyName == nameof(Congregation.WeekendMeetingDayNextYear) || e.PropertyName == nameof(Congregation.WeekendMeetingTimeNextYear))
                {
                    // The next-year weekend case starts from the current weekend, not from next
                    // January, and is not capped at the year end. Its range therefore also covers
                    // weeks in the current year.
                    DateTime startDate = HelperMethods.GetNextWeekday(DateTime.Now.AddDays(-6), DayOfWeek.Saturday);
                    DateTime endDate = DateTime.Now.AddMonths(ProgramConstants.MONTHS_TO_SEND_WEEKEND_SCHEDULE);

                    foreach (Assignment assignment in AssignmentsList.Where(x => x.Type != AssignmentTypes.AwayPublicTalk && x.Type != AssignmentTypes.FieldServiceConductor && x.Type != AssignmentTypes.CustomFieldService && x.Date.Date >= startDate.Date && x.Date.Date < endDate.Date && x.LanguageGroupID == -2))
                    {
                        assignment.SendToApp = true;
                    }
                }

                // Any of these meeting or online-meeting fields marks the congregation record
                // itself for the app.
                if (e.PropertyName == nameof(Congregation.MidweekMeetingDay) || e.PropertyName == nameof(Congregation.MidweekMeetingTime) || e.PropertyName == nameof(Congregation.MidweekMeetingDayNextYear) || e.PropertyName == nameof(Congregation.MidweekMeetingTimeNextYear) || e.PropertyName == nameof(Congregation.WeekendMeetingDay) || e.PropertyName == nameof(Congregation.WeekendMeetingTime) || e.PropertyName == nameof(Congregation.WeekendMeetingDayNextYear) || e.PropertyName == nameof(Congregation.WeekendMeetingTimeNextYear) || e.PropertyName == nameof(Congregation.OnlineMeetingsSoftware) || e.PropertyName == nameof(Congregation.OnlineMeetingID) || e.PropertyName == nameof(Congregation.OnlineMeetingPassword) || e.PropertyName == nameof(Congregation.DialInNumber) || e.PropertyName == nameof(Congregation.OnlineMeetingLink) || e.PropertyName == nameof(Congregation.ShowMeetingAttendanceOnline) || e.PropertyName == nameof(Congregation.ShowMeetingAttendanceCustom) || e.PropertyName == nameof(Congregation.MeetingAttendanceCustomName))
                {
                    Congregation.SendToApp = true;
                }
                else if (e.PropertyName == nameof(Congregation.ServiceOverseerPersonID))
                {
                    // Only the person now set as service overseer is flagged. An unmatched ID
                    // flags nobody.
                    Person serviceOverseer = PersonsList.FirstOrDefault(x => x.PersonID == Congregation.ServiceOverseerPersonID);
                    if (serviceOverseer != null)
                    {
                        serviceOverseer.SendToApp = true;
                    }
                }
            }

            // Public-talk sharing is sent only when it is enabled and the user has edit access to
            // public talks.
            if (CongregationSchedule.PublicSpeakerSharingEnabled && UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit)
            {
                StartSendPublicSpeakerSharingDataTimer();
            }

            _savingCongregation = true;

            StartResetSaveTimer();
        }



        // DELETE CONGREGATION //
        public void DeleteCongregation()
        {
            // Replaces the congregation with a blank instance. The handler is reattached, and the
            // deletion is logged and saved.
            Congregation = new Congregation();
            Congregation.PropertyChanged += _congregationChangedEventHandler;

            LogWriter.WriteAddUpdateDeleteDataLog(this, Congregation, true, false, false);

            _savingCongregation = true;

            StartResetSaveTimer();
        }



        // CONGREGATION COUNTRY //
        public string GetCongregationCountry
        {
            get
            {
                // If no key matches, FirstOrDefault returns a default pair whose Value is null, so
                // the fallback text is used.
                KeyValuePair<string, string> result = UI.Countries.FirstOrDefault(x => x.Key == Congregation.CountryCode);

                if (result.Value != null)
                {
                    return result.Value;
                }

                return "No Country Selected. See Congregation Information.";
            }
        }

        public string GetCongregationCountryEnglish
        {
            get
            {
                KeyValuePair<string, string> result = UI.CountriesEnglish.FirstOrDefault(x => x.Key == Congregation.CountryCode);

                if (result.Value != null)
                {
                    return result.Value;
                }

                return "";
            }
        }

        public string GetCongregationCountryDetectedEnglish
        {
            get
            {
                KeyValuePair<string, string> result = UI.CountriesEnglish.FirstOrDefault(x => x.Key == Congregation.CountryCode);

                if (result.Value != null)
                {
                    return result.Value;
                }

                return "";
            }
        }

        public bool HasCongregationCountry
        {
            get
            {
                return UI.Countries.Any(x => x.Key == Congregation.CountryCode);
            }
        }



        // CONGREGATION REGIONS //
        public bool ShowRegions
        {
            get
            {
                // Regions are offered only for the United States code.
                return Congregation.CountryCode == "US";
            }
        }



        // CAN REMOVE CONGREGATION FROM SHARING //
        public bool CanRemoveCongregationFromSharing
        {
            get
            {
                // Removal needs sharing on, edit access, a data set not exported for CO, and at
                // least one of the two sharing connections currently connected.
                return Congregation.CongregationSharingEnabled && UserAccess.CongregationSharingAccess == ViewAccessTypes.Edit && !Congregation.ExportedForCO && (SharingConnector.SharingStatus == SharingStatusTypes.Connected || SharingConnector1.SharingStatus == SharingStatusTypes.Connected);
            }
        }



        // SHOULD CHANGE CONGREGATION SHARING PASSWORD //
        public bool ShouldChangeCongregationSharingPassword
        {
            get
            {
                if (Congregation.CongregationSharingEnabled && UserAccess.CongregationSharingAccess == ViewAccessTypes.Edit)
                {
                    // Prompts for a new password once the last change is more than two years old,
                    // or when no transfer key is stored. Example: a password changed on 2022-01-10
                    // prompts after 2024-01-10.
                    return Congregation.SharingPasswordLastChangedDate.AddYears(2) < DateTime.Now || string.IsNullOrWhiteSpace(Settings.TransferKey);
                }

                return false;
            }
        }



        // CONGREGATION APP //

        // CONGREGATION APP PROPERTY //
        public CongregationApp CongregationApp
        {
            get
            {
                return _congregationApp;
            }
            set
            {
                if (_congregationApp != value)
                {
                    _congregationApp = value;
                    RaisePropertyChanged(nameof(CongregationApp));
                }
            }
        }


        // LOAD CONGREGATION APP //
        public (bool success, string error) LoadCongregationApp(bool restoreFromBackup)
        {
            try
            {
                // Loads the congregation app settings. A failure, including a null result, is
                // returned as an error text instead of being thrown.
                CongregationApp = FileReader.LoadCongregationApp(ProgramConstants.MY_DATA_FOLDER, restoreFromBackup);
                CongregationApp.PropertyChanged += _congregationAppChangedEventHandler;

                return (true, "");
            }
            catch (Exception ex)
            {
                return (false, "LoadCongregationApp Error: " + ex);
            }
        }



        // UPDATE CONGREGATION APP //
        public void UpdateCongregationApp(CongregationApp congregationApp, bool fromSharing)
        {
            if (congregationApp != null)
            {
                CongregationApp = congregationApp;

                if (!fromSharing)
                {
                    DataTimestamps.CongregationAppTimestamp = HelperMethods.GetTimestampUtcNow;
                    CongregationApp.Timestamp = DataTimestamps.CongregationAppTimestamp;

                    if (Congregation.CongregationSharingEnabled)
                    {
                        StartSendSharedDataTimer();
                    }
                }

                CongregationApp.PropertyChanged += _congregationAppChangedEventHandler;

                _savingCongregationApp = true;

                StartResetSaveTimer();

                LogWriter.WriteAddUpdateDeleteDataLog(this, congregationApp, false, fromSharing, false);

                RaisePropertyChanged(nameof(CongregationApp));
            }
        }



        // CONGREGATION APP PROPERTY CHANGED EVENT //
        private void CongregationAppChanged(object sender, PropertyChangedEventArgs e)
        {
            DataTimestamps.CongregationAppTimestamp = HelperMethods.GetTimestampUtcNow;
            CongregationApp.Timestamp = DataTimestamps.CongregationAppTimestamp;

            // Records the name of the changed property in DeleteLog, except for Timestamp and Log
            // changes. The names are taken from Congregation but match here as strings.
            if (e.PropertyName != nameof(Congregation.Timestamp) && e.PropertyName != nameof(Congregation.Log))
            {
                CongregationApp.DeleteLog = e.PropertyName;
            }

            if (Congregation.CongregationSharingEnabled)
            {
                StartSendSharedDataTimer();
            }

            // Tell app something changed
            if (CongregationApp.AppEnabled && e.PropertyName != nameof(CongregationApp.AppCOPIN))
            {
                Congregation.SendToApp = true;
            }

            _savingCongregationApp = true;

            StartResetSaveTimer();
        }



        // DELETE CONGREGATION APP //
        public void DeleteCongregationApp()
        {
            CongregationApp = new CongregationApp();
            CongregationApp.PropertyChanged += _congregationAppChangedEventHandler;

            LogWriter.WriteAddUpdateDeleteDataLog(this, CongregationApp, true, false, false);

            _savingCongregationApp = true;

            StartResetSaveTimer();
        }



        // CAN DISABLE APP //
        public bool CanDisableApp
        {
            get
            {
                // The app can be disabled without a connection when sharing is off. With sharing
                // on, at least one connector must be connected.
                return CongregationApp.AppEnabled && UserAccess.CongregationSharingAccess == ViewAccessTypes.Edit && !Congregation.ExportedForCO && (!Congregation.CongregationSharingEnabled || SharingConnector.SharingStatus == SharingStatusTypes.Connected || SharingConnector1.SharingStatus == SharingStatusTypes.Connected);
            }
        }



        // CONGREGATION SCHEDULE //

        // CONGREGATION SCHEDULE PROPERTY //
        public CongregationSchedule CongregationSchedule
        {
            get
            {
                return _congregationSchedule;
            }
            set
            {
                if (_congregationSchedule != value)
                {
                    _congregationSchedule = value;
                    RaisePropertyChanged(nameof(CongregationSchedule));
                }
            }
        }


        // LOAD CONGREGATION SCHEDULE //
        public (bool success, string error) LoadCongregationSchedule(bool restoreFromBackup)
        {
            try
            {
                // Loads the congregation schedule. A failure is returned as an error text.
                CongregationSchedule = FileReader.LoadCongregationSchedule(ProgramConstants.MY_DATA_FOLDER, restoreFromBackup);
                CongregationSchedule.PropertyChanged += _congregationScheduleChangedEventHandler;

                return (true, "");
            }
            catch (Exception ex)
            {
                return (false, "LoadCongregationSchedule Error: " + ex);
            }
        }



        // UPDATE CONGREGATION SCHEDULE //
        public void UpdateCongregationSchedule(CongregationSchedule congregationSchedule, bool fromSharing)
        {
            if (congregationSchedule != null)
            {
                CongregationSchedule = congregationSchedule;

                if (!fromSharing)
                {
                    DataTimestamps.CongregationScheduleTimestamp = HelperMethods.GetTimestampUtcNow;
                    CongregationSchedule.Timestamp = DataTimestamps.CongregationScheduleTimestamp;

                    if (Congregation.CongregationSharingEnabled)
                    {
                        StartSendSharedDataTimer();
                    }
                }

                CongregationSchedule.PropertyChanged += _congregationScheduleChangedEventHandler;

                _savingCongregationSchedule = true;

                StartResetSaveTimer();

                LogWriter.WriteAddUpdateDeleteDataLog(this, congregationSchedule, false, fromSharing, false);

                RaisePropertyChanged(nameof(CongregationSchedule));
            }
        }



        // CONGREGATION SCHEDULE PROPERTY CHANGED EVENT //
        private void CongregationScheduleChanged(object sender, PropertyChangedEventArgs e)
        {
            DataTimestamps.CongregationScheduleTimestamp = HelperMethods.GetTimestampUtcNow;
            CongregationSchedule.Timestamp = DataTimestamps.CongregationScheduleTimestamp;

            if (e.PropertyName != nameof(Congregation.Timestamp) && e.PropertyName != nameof(Congregation.Log))
            {
                CongregationSchedule.DeleteLog = e.PropertyName;
            }

            if (Congregation.CongregationSharingEnabled)
            {
                StartSendSharedDataTimer();
            }

            // Tell app something changed
            if (CongregationApp.AppEnabled)
            {
                // Only label-type fields are pushed to the app. Other schedule settings are saved
                // and shared but not sent to the app.
                if (e.PropertyName == nameof(CongregationSchedule.CustomWatchtowerReader) || e.PropertyName == nameof(CongregationSchedule.CustomWeekendAssignment1) || e.PropertyName == nameof(CongregationSchedule.CustomWeekendAssignment2) || e.PropertyName == nameof(CongregationSchedule.CustomFSAssignmentName) || e.PropertyName == nameof(CongregationSchedule.Duty1Name) || e.PropertyName == nameof(CongregationSchedule.Duty2Name) || e.PropertyName == nameof(CongregationSchedule.Duty3Name) || e.PropertyName == nameof(CongregationSchedule.Duty4Name) || e.PropertyName == nameof(CongregationSchedule.Duty5Name) || e.PropertyName == nameof(CongregationSchedule.Duty6Name) || e.PropertyName == nameof(CongregationSchedule.Duty7Name) || e.PropertyName == nameof(CongregationSchedule.Duty8Name) || e.PropertyName == nameof(CongregationSchedule.Duty9Name) || e.PropertyName == nameof(CongregationSchedule.CleaningType1) || e.PropertyName == nameof(CongregationSchedule.CleaningType2) || e.PropertyName == nameof(CongregationSchedule.CleaningType3) || e.PropertyName == nameof(CongregationSchedule.CleaningType4) || e.PropertyName == nameof(CongregationSchedule.GardenCareType1) || e.PropertyName == nameof(CongregationSchedule.GardenCareType2))
                {
                    Congregation.SendToApp = true;
                }
            }

            if (CongregationSchedule.PublicSpeakerSharingEnabled && UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit)
            {
                StartSendPublicSpeakerSharingDataTimer();
            }

            _savingCongregationSchedule = true;

            StartResetSaveTimer();
        }



        // DELETE CONGREGATION SCHEDULE //
        public void DeleteCongregationSchedule()
        {
            CongregationSchedule = new CongregationSchedule();
            CongregationSchedule.PropertyChanged += _congregationScheduleChangedEventHandler;

            LogWriter.WriteAddUpdateDeleteDataLog(this, CongregationSchedule, true, false, false);

            _savingCongregationSchedule = true;

            StartResetSaveTimer();
        }



        // CONGREGATION TERRITORY //

        // CONGREGATION TERRITORY PROPERTY //
        public CongregationTerritory CongregationTerritory
        {
            get
            {
                return _congregationTerritory;
            }
            set
            {
                if (_congregationTerritory != value)
                {
                    _congregationTerritory = value;
                    RaisePropertyChanged(nameof(CongregationTerritory));
                }
            }
        }


        // LOAD CONGREGATION TERRITORY //
        public (bool success, string error) LoadCongregationTerritory(bool restoreFromBackup)
        {
            try
            {
                // Loads the congregation territory. A failure is returned as an error text.
                CongregationTerritory = FileReader.LoadCongregationTerritory(ProgramConstants.MY_DATA_FOLDER, restoreFromBackup);
                CongregationTerritory.PropertyChanged += _congregationTerritoryChangedEventHandler;

                return (true, "");
            }
            catch (Exception ex)
            {
                return (false, "LoadCongregationTerritory Error: " + ex);
            }
        }



        // UPDATE CONGREGATION TERRITORY //
        public void UpdateCongregationTerritory(CongregationTerritory congregationTerritory, bool fromSharing)
        {
            if (congregationTerritory != null)
            {
                CongregationTerritory = congregationTerritory;

                if (!fromSharing)
                {
                    DataTimestamps.CongregationTerritoryTimestamp = HelperMethods.GetTimestampUtcNow;
                    CongregationTerritory.Timestamp = DataTimestamps.CongregationTerritoryTimestamp;

                    if (Congregation.CongregationSharingEnabled)
                    {
                        StartSendSharedDataTimer();
                    }
                }

                CongregationTerritory.PropertyChanged += _congregationTerritoryChangedEventHandler;

                _savingCongregationTerritory = true;

                StartResetSaveTimer();

                LogWriter.WriteAddUpdateDeleteDataLog(this, congregationTerritory, false, fromSharing, false);

                RaisePropertyChanged(nameof(CongregationTerritory));
            }
        }



        // CONGREGATION TERRITORY PROPERTY CHANGED EVENT //
        private void CongregationTerritoryChanged(object sender, PropertyChangedEventArgs e)
        {
            DataTimestamps.CongregationTerritoryTimestamp = HelperMethods.GetTimestampUtcNow;
            CongregationTerritory.Timestamp = DataTimestamps.CongregationTerritoryTimestamp;

            if (e.PropertyName != nameof(Congregation.Timestamp) && e.PropertyName != nameof(Congregation.Log))
            {
                CongregationTerritory.DeleteLog = e.PropertyName;
            }

            if (Congregation.CongregationSharingEnabled)
            {
                StartSendSharedDataTimer();
            }

            // Tell app something changed
            if (CongregationApp.AppEnabled && CongregationApp.AppShowTerritories)
            {
                // Address-language settings matter to the app only when
                // ShowAddressLanguageNWPublisher is on. Otherwise these three properties do not
                // mark anything for the app.
                if ((e.PropertyName == nameof(CongregationTerritory.EnableAddressLanguageNWScheduler) || e.PropertyName == nameof(CongregationTerritory.Languages) || e.PropertyName == nameof(CongregationTerritory.LanguagesList)) && !CongregationTerritory.ShowAddressLanguageNWPublisher)
                {
                    // No send to app
                }
                else
                {
                    Congregation.SendToApp = true;
                }
            }

            _savingCongregationTerritory = true;

            StartResetSaveTimer();
        }



        // DELETE CONGREGATION TERRITORY //
        public void DeleteCongregationTerritory()
        {
            CongregationTerritory = new CongregationTerritory();
            CongregationTerritory.PropertyChanged += _congregationTerritoryChangedEventHandler;

            LogWriter.WriteAddUpdateDeleteDataLog(this, CongregationTerritory, true, false, false);

            _savingCongregationTerritory = true;

            StartResetSaveTimer();
        }



        // UPDATE CONGREGATION TIMESTAMP //
        public void UpdateCongregationTimestamp()
        {
            // Stamps the congregation without scheduling a save or a share.
            DataTimestamps.CongregationTimestamp = HelperMethods.GetTimestampUtcNow;
            Congregation.Timestamp = DataTimestamps.CongregationTimestamp;
        }



        // UPDATE CONGREGATION APP TIMESTAMP //
        public void UpdateCongregationAppTimestamp()
        {
            // Stamps the congregation app settings without scheduling a save or a share.
            DataTimestamps.CongregationAppTimestamp = HelperMethods.GetTimestampUtcNow;
            CongregationApp.Timestamp = DataTimestamps.CongregationAppTimestamp;
        }



        // UPDATE CONGREGATION SCHEDULE TIMESTAMP //
        public void UpdateCongregationScheduleTimestamp()
        {
            // Stamps the congregation schedule without scheduling a save or a share.
            DataTimestamps.CongregationScheduleTimestamp = HelperMethods.GetTimestampUtcNow;
            CongregationSchedule.Timestamp = DataTimestamps.CongregationScheduleTimestamp;
        }
    }
}
