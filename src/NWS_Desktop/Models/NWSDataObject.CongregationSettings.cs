/*
 * Keeps the view model's four congregation records (Congregation, CongregationApp,
 * CongregationSchedule and CongregationTerritory) in step with edits, sharing and the companion
 * app. Each record has an Update method and a Delete method. Update takes a new instance, stamps
 * it with a fresh UTC timestamp unless it came from sharing, subscribes a numbered change handler,
 * logs the change and notifies bindings. Delete swaps in an empty instance. The change handlers
 * refresh the record's timestamp, start the shared-data timer when congregation sharing is
 * enabled, and flag records or schedule entries with SendToApp when the app is enabled. Most paths
 * end by calling StartResetSaveTimer so the pending edit is picked up for saving.
 */
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.OtherViews;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using NWS_Desktop.Models;

    public sealed partial class CongregationDataViewModel : ObservableObject
    {

        // SETTINGS PROPERTY CHANGED EVENT //
        private void SettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            // Handles changes on the settings object. Only a change of ProgramLanguageCode reloads
            // the program texts and version information; any other setting goes straight to
            // enabling Save.
            if (e.PropertyName == nameof(Settings.ProgramLanguageCode))
            {
                LoadProgramUI();
                LoadVersionInformation();
            }

            // Runs for every settings property, including the language code, so any settings edit
            // makes Save available.
            IsSaveEnabled = true;

            StartResetSaveTimer();
        }

        // UPDATE CONGREGATION //
        public void UpdateCongregation(Congregation congregation, bool fromSharing)
        {
            // A null congregation is ignored entirely: nothing is replaced, logged or raised.
            if (congregation != null)
            {
                Congregation = congregation;

                // Data received through sharing keeps the Timestamp it arrived with and does not
                // start the send timer. Only a local update gets a fresh stamp and may be queued
                // for sending.
                if (!fromSharing)
                {
                    DataTimestamps.CongregationTimestamp = HelperMethods.GetTimestampUtcNow;
                    // DataTimestamps and the record get the same value, read once, so the two
                    // never differ even by a tick.
                    Congregation.Timestamp = DataTimestamps.CongregationTimestamp;

                    if (Congregation.CongregationSharingEnabled)
                    {
                        StartSendSharedDataTimer();
                    }
                }

                // The handler is attached to the new instance, so edits made after this call are
                // tracked.
                Congregation.PropertyChanged += PropertyChangeHandler01;

                IsExportEnabled = true;

                StartResetSaveTimer();

                // The third argument is false here, while the Delete methods pass true in that
                // slot; fromSharing is passed through unchanged.
                LogWriter.WriteAddUpdateDeleteDataLog(this, congregation, false, fromSharing, false);

                // Raised last, so bound views see the instance only after its timestamp, handler
                // and log entry are in place.
                RaisePropertyChanged(nameof(Congregation));
            }
        }



        // CONGREGATION PROPERTY CHANGED EVENT //
        private void CongregationChanged(object sender, PropertyChangedEventArgs e)
        {
            // A direct cast: a sender that is not a Congregation throws, and a null sender stays
            // null, which the check further down allows for. Later steps read the Congregation
            // property, not this local.
            Congregation congregation = (Congregation)sender;

            // An ExportedForCO change leaves the method at once. It refreshes no timestamp, starts
            // no timer, and does not touch the export or save state.
            if (e.PropertyName == nameof(Congregation.ExportedForCO))
            {
                return;
            }
            else if (e.PropertyName == nameof(Congregation.CountryCode))
            {
                // These members are derived from CountryCode, so bindings are told to read them
                // again.
                RaisePropertyChanged(nameof(GetCongregationCountry));
                RaisePropertyChanged(nameof(GetCongregationCountryEnglish));
                RaisePropertyChanged(nameof(HasCongregationCountry));
                RaisePropertyChanged(nameof(ShowRegions));
            }
            else if (e.PropertyName == nameof(Congregation.LanguageCode))
            {
                // Runs first, before CongregationLanguageUI is read for the dialog text and the
                // default labels below.
                LoadCongregationUI();

                // The reminder is skipped when the new language code is "E". Every other code
                // shows it.
                if (congregation != null && congregation.LanguageCode != "E")
                {
                    // Dispatcher.Invoke runs the dialog on the UI thread and waits. ShowDialog
                    // blocks until the user closes it, so the label resets below happen only after
                    // that.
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
                // The seven spiritual-qualification labels share one translated word plus a
                // number. For example, a CustomSpiritual text of "Skill" gives "Skill 1" through
                // "Skill 7". Any names the user typed earlier are overwritten.
                Congregation.CustomPersonSpiritual2 = CongregationLanguageUI.CustomSpiritual + " 2";
                Congregation.CustomPersonSpiritual3 = CongregationLanguageUI.CustomSpiritual + " 3";
                Congregation.CustomPersonSpiritual4 = CongregationLanguageUI.CustomSpiritual + " 4";
                Congregation.CustomPersonSpiritual5 = CongregationLanguageUI.CustomSpiritual + " 5";
                Congregation.CustomPersonSpiritual6 = CongregationLanguageUI.CustomSpiritual + " 6";
                Congregation.CustomPersonSpiritual7 = CongregationLanguageUI.CustomSpiritual + " 7";

                // Save Custom Schedule Duties
                CongregationSchedule.CustomFSAssignmentName = CongregationLanguageUI.Custom;
                // Duty names are reset to the new language's texts. Duty3Name is the exception: it
                // is set to a fixed string that does not come from CongregationLanguageUI. Duty7
                // to Duty9 reuse the Custom text with " 1" to " 3" appended.
                CongregationSchedule.Duty1Name = CongregationLanguageUI.Attendants;
                CongregationSchedule.Duty2Name = CongregationLanguageUI.Security;
                CongregationSchedule.Duty3Name = "Zoom Host";
                CongregationSchedule.Duty4Name = CongregationLanguageUI.Microphones;
                CongregationSchedule.Duty5Name = CongregationLanguageUI.AudioVideo;
                CongregationSchedule.Duty6Name = CongregationLanguageUI.Platform;
                CongregationSchedule.Duty7Name = CongregationLanguageUI.Custom + " 1";
                CongregationSchedule.Duty8Name = CongregationLanguageUI.Custom + " 2";
                CongregationSchedule.Duty9Name = CongregationLanguageUI.Custom + " 3";
                CongregationSchedule.CustomWatchtowerReader = CongregationLanguageUI.WatchtowerReader;
                CongregationSchedule.CustomWeekendAssignment1 = CongregationLanguageUI.ClosingPrayer;
                // The four cleaning types and two garden-care types are also reset to translated
                // defaults, replacing earlier custom wording.
                CongregationSchedule.CleaningType1 = CongregationLanguageUI.CleaningLightCleaning;
                CongregationSchedule.CleaningType2 = CongregationLanguageUI.CleaningThoroughCleaning;
                CongregationSchedule.CleaningType3 = CongregationLanguageUI.CleaningMonthlyCleaning;
                CongregationSchedule.CleaningType4 = CongregationLanguageUI.CleaningMajorCleaning;
                CongregationSchedule.GardenCareType1 = CongregationLanguageUI.GardenCare;
                CongregationSchedule.GardenCareType2 = CongregationLanguageUI.Lawn;

                // Update Email Templates
                var defaultEmailTemplates = FileReader.LoadDefaultEmailTemplates(Congregation.LanguageCode);
                // Each default template loaded for the new language code is passed to
                // AddUpdateEmailTemplate with false. Whether an existing template is replaced or a
                // new one is added depends on that method.
                foreach (var emailTemplate in defaultEmailTemplates)
                {
                    AddUpdateEmailTemplate(emailTemplate, false);
                }
            }

            // Every Congregation change except ExportedForCO reaches this point and refreshes both
            // timestamps, language and country changes included.
            DataTimestamps.CongregationTimestamp = HelperMethods.GetTimestampUtcNow;
            Congregation.Timestamp = DataTimestamps.CongregationTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                StartSendSharedDataTimer();
            }

            // Meeting Days And Times Next Year
            if (e.PropertyName == nameof(Congregation.MidweekMeetingDay))
            {
                // Changing this year's midweek day copies it to the next-year field, so both years
                // start equal until the next-year value is edited on its own.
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
                    // The current-year midweek window starts from the date GetNextWeekday returns
                    // for six days before now, using Monday.
                    DateTime startDate = HelperMethods.GetNextWeekday(DateTime.Now.AddDays(-6), DayOfWeek.Monday);
                    // The end is 31 December of this year, pulled in to now plus
                    // MONTHS_TO_SEND_CLM_SCHEDULE when that comes earlier. For example, if now
                    // plus those months falls in June, June is the end; if it falls in February of
                    // next year, 31 December stays the end.
                    DateTime endDate = new DateTime(DateTime.Now.Year, 12, 31);
                    if (DateTime.Now.AddMonths(ProgramConstants.MONTHS_TO_SEND_CLM_SCHEDULE) < endDate)
                    {
                        endDate = DateTime.Now.AddMonths(ProgramConstants.MONTHS_TO_SEND_CLM_SCHEDULE);
                    }

                    // The end date is exclusive, so an entry dated exactly on the end day is not
                    // flagged. Only entries whose LanguageGroupID is -2 are marked.
                    foreach (CLMAssignment clmAssignment in CLMAssignmentsList.Where(x => x.Date.Date >= startDate.Date && x.Date.Date < endDate.Date && x.LanguageGroupID == -2))
                    {
                        clmAssignment.SendToApp = true;
                    }
                }
                else if (e.PropertyName == nameof(Congregation.MidweekMeetingDayNextYear) || e.PropertyName == nameof(Congregation.MidweekMeetingTimeNextYear))
                {
                    // The next-year window starts at the Monday GetNextWeekday returns from 1
                    // January of next year. It ends at now plus the CLM months, with no year-end
                    // cap. When that end still falls in this year, no entry lies in the range and
                    // nothing is flagged.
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
                    // The weekend window is built like the midweek one, but around Saturday and
                    // using MONTHS_TO_SEND_WEEKEND_SCHEDULE for the cap.
                    DateTime startDate = HelperMethods.GetNextWeekday(DateTime.Now.AddDays(-6), DayOfWeek.Saturday);
                    DateTime endDate = new DateTime(DateTime.Now.Year, 12, 31);
                    if (DateTime.Now.AddMonths(ProgramConstants.MONTHS_TO_SEND_WEEKEND_SCHEDULE) < endDate)
                    {
                        endDate = DateTime.Now.AddMonths(ProgramConstants.MONTHS_TO_SEND_WEEKEND_SCHEDULE);
                    }

                    // Away public talks, field service conductor entries and custom field service
                    // entries are left out. Only entries with LanguageGroupID -2 inside the window
                    // are flagged.
                    foreach (Assignment assignment in AssignmentsList.Where(x => x.Type != AssignmentTypes.AwayPublicTalk && x.Type != AssignmentTypes.FieldServiceConductor && x.Type != AssignmentTypes.CustomFieldService && x.Date.Date >= startDate.Date && x.Date.Date < endDate.Date && x.LanguageGroupID == -2))
                    {
                        assignment.SendToApp = true;
                    }
                }
                else if (e.PropertyName == nameof(Congregation.WeekendMeetingDayNextYear) || e.PropertyName == nameof(Congregation.WeekendMeetingTimeNextYear))
                {
                    // For next-year weekend changes, the start is the same one used for the
                    // current-year weekend branch. The end is now plus the weekend months, not
                    // capped at 31 December.
                    DateTime startDate = HelperMethods.GetNextWeekday(DateTime.Now.AddDays(-6), DayOfWeek.Saturday);
                    DateTime endDate = DateTime.Now.AddMonths(ProgramConstants.MONTHS_TO_SEND_WEEKEND_SCHEDULE);

                    foreach (Assignment assignment in AssignmentsList.Where(x => x.Type != AssignmentTypes.AwayPublicTalk && x.Type != AssignmentTypes.FieldServiceConductor && x.Type != AssignmentTypes.CustomFieldService && x.Date.Date >= startDate.Date && x.Date.Date < endDate.Date && x.LanguageGroupID == -2))
                    {
                        assignment.SendToApp = true;
                    }
                }

                // This is a separate check from the one above. Meeting day and time changes flag
                // both the schedule entries and the Congregation record itself. Online meeting and
                // attendance display settings flag only the Congregation record.
                if (e.PropertyName == nameof(Congregation.MidweekMeetingDay) || e.PropertyName == nameof(Congregation.MidweekMeetingTime) || e.PropertyName == nameof(Congregation.MidweekMeetingDayNextYear) || e.PropertyName == nameof(Congregation.MidweekMeetingTimeNextYear) || e.PropertyName == nameof(Congregation.WeekendMeetingDay) || e.PropertyName == nameof(Congregation.WeekendMeetingTime) || e.PropertyName == nameof(Congregation.WeekendMeetingDayNextYear) || e.PropertyName == nameof(Congregation.WeekendMeetingTimeNextYear) || e.PropertyName == nameof(Congregation.OnlineMeetingsSoftware) || e.PropertyName == nameof(Congregation.OnlineMeetingID) || e.PropertyName == nameof(Congregation.OnlineMeetingPassword) || e.PropertyName == nameof(Congregation.DialInNumber) || e.PropertyName == nameof(Congregation.OnlineMeetingLink) || e.PropertyName == nameof(Congregation.ShowMeetingAttendanceOnline) || e.PropertyName == nameof(Congregation.ShowMeetingAttendanceCustom) || e.PropertyName == nameof(Congregation.MeetingAttendanceCustomName))
                {
                    Congregation.SendToApp = true;
                }
                else if (e.PropertyName == nameof(Congregation.ServiceOverseerPersonID))
                {
                    // Only the person now set as service overseer is flagged. If no person in
                    // PersonsList has that ID, nothing is sent.
                    Person serviceOverseer = PersonsList.FirstOrDefault(x => x.PersonID == Congregation.ServiceOverseerPersonID);
                    if (serviceOverseer != null)
                    {
                        serviceOverseer.SendToApp = true;
                    }
                }
            }

            // Public speaker sharing data is queued only when that sharing is enabled and the user
            // may edit public talk schedules.
            if (CongregationSchedule.PublicSpeakerSharingEnabled && UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit)
            {
                StartSendPublicSpeakerSharingDataTimer();
            }

            IsExportEnabled = true;

            StartResetSaveTimer();
        }



        // DELETE CONGREGATION //
        public void DeleteCongregation()
        {
            // The replacement is a fresh Congregation; no timestamp is set on it here.
            Congregation = new Congregation();
            // The handler is attached again so edits to the empty record are still tracked after
            // deletion.
            Congregation.PropertyChanged += PropertyChangeHandler01;

            LogWriter.WriteAddUpdateDeleteDataLog(this, Congregation, true, false, false);

            IsExportEnabled = true;

            StartResetSaveTimer();
        }



        // UPDATE CONGREGATION APP //
        public void UpdateCongregationApp(CongregationApp congregationApp, bool fromSharing)
        {
            // Follows the same pattern as UpdateCongregation. It differs in three ways: it uses
            // the app timestamp, attaches PropertyChangeHandler02, and sets IsSearchVisible.
            if (congregationApp != null)
            {
                CongregationApp = congregationApp;

                if (!fromSharing)
                {
                    DataTimestamps.CongregationAppTimestamp = HelperMethods.GetTimestampUtcNow;
                    CongregationApp.Timestamp = DataTimestamps.CongregationAppTimestamp;

                    // Whether the app record is sent depends on the sharing flag of the
                    // Congregation record, not of the app record.
                    if (Congregation.CongregationSharingEnabled)
                    {
                        StartSendSharedDataTimer();
                    }
                }

                CongregationApp.PropertyChanged += PropertyChangeHandler02;

                IsSearchVisible = true;

                StartResetSaveTimer();

                LogWriter.WriteAddUpdateDeleteDataLog(this, congregationApp, false, fromSharing, false);

                RaisePropertyChanged(nameof(CongregationApp));
            }
        }



        // CONGREGATION APP PROPERTY CHANGED EVENT //
        private void CongregationAppChanged(object sender, PropertyChangedEventArgs e)
        {
            // The timestamp is refreshed for every property, including Timestamp and DeleteLog
            // themselves.
            DataTimestamps.CongregationAppTimestamp = HelperMethods.GetTimestampUtcNow;
            CongregationApp.Timestamp = DataTimestamps.CongregationAppTimestamp;

            // Records the name of the changed property in DeleteLog, except for Timestamp and DeleteLog
            // changes. The names are taken from Congregation but match here as strings.
            if (e.PropertyName != nameof(Congregation.Timestamp) && e.PropertyName != nameof(Congregation.DeleteLog))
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
                // Any app setting change tells the app to refresh the congregation, except
                // AppCOPIN. It applies only while the app is enabled.
                Congregation.SendToApp = true;
            }

            IsSearchVisible = true;

            StartResetSaveTimer();
        }



        // DELETE CONGREGATION APP //
        public void DeleteCongregationApp()
        {
            // Replaces the app record with an empty CongregationApp and attaches the handler, but
            // leaves the app timestamp unchanged.
            CongregationApp = new CongregationApp();
            CongregationApp.PropertyChanged += PropertyChangeHandler02;

            LogWriter.WriteAddUpdateDeleteDataLog(this, CongregationApp, true, false, false);

            IsSearchVisible = true;

            StartResetSaveTimer();
        }



        // UPDATE CONGREGATION SCHEDULE //
        public void UpdateCongregationSchedule(CongregationSchedule congregationSchedule, bool fromSharing)
        {
            // Same pattern as the other Update methods, using the schedule timestamp,
            // PropertyChangeHandler03 and FlagState01. A null schedule is ignored.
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

                CongregationSchedule.PropertyChanged += PropertyChangeHandler03;

                FlagState01 = true;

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

            // The names are compared against Congregation members, as in the app handler.
            // DeleteLog keeps the last property name other than Timestamp or DeleteLog.
            if (e.PropertyName != nameof(Congregation.Timestamp) && e.PropertyName != nameof(Congregation.DeleteLog))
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
                // Only a change to a custom label name (assignment, duty, cleaning or garden-care
                // name) flags the Congregation record for the app. Other schedule settings are not
                // sent this way.
                if (e.PropertyName == nameof(CongregationSchedule.CustomWatchtowerReader) || e.PropertyName == nameof(CongregationSchedule.CustomWeekendAssignment1) || e.PropertyName == nameof(CongregationSchedule.CustomWeekendAssignment2) || e.PropertyName == nameof(CongregationSchedule.CustomFSAssignmentName) || e.PropertyName == nameof(CongregationSchedule.Duty1Name) || e.PropertyName == nameof(CongregationSchedule.Duty2Name) || e.PropertyName == nameof(CongregationSchedule.Duty3Name) || e.PropertyName == nameof(CongregationSchedule.Duty4Name) || e.PropertyName == nameof(CongregationSchedule.Duty5Name) || e.PropertyName == nameof(CongregationSchedule.Duty6Name) || e.PropertyName == nameof(CongregationSchedule.Duty7Name) || e.PropertyName == nameof(CongregationSchedule.Duty8Name) || e.PropertyName == nameof(CongregationSchedule.Duty9Name) || e.PropertyName == nameof(CongregationSchedule.CleaningType1) || e.PropertyName == nameof(CongregationSchedule.CleaningType2) || e.PropertyName == nameof(CongregationSchedule.CleaningType3) || e.PropertyName == nameof(CongregationSchedule.CleaningType4) || e.PropertyName == nameof(CongregationSchedule.GardenCareType1) || e.PropertyName == nameof(CongregationSchedule.GardenCareType2))
                {
                    Congregation.SendToApp = true;
                }
            }

            // Any schedule change queues public speaker sharing data under the same
            // enabled-and-edit-access condition used for Congregation changes.
            if (CongregationSchedule.PublicSpeakerSharingEnabled && UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit)
            {
                StartSendPublicSpeakerSharingDataTimer();
            }

            FlagState01 = true;

            StartResetSaveTimer();
        }



        // DELETE CONGREGATION SCHEDULE //
        public void DeleteCongregationSchedule()
        {
            // Resets the schedule to an empty CongregationSchedule with its handler attached. No
            // timestamp is set here.
            CongregationSchedule = new CongregationSchedule();
            CongregationSchedule.PropertyChanged += PropertyChangeHandler03;

            LogWriter.WriteAddUpdateDeleteDataLog(this, CongregationSchedule, true, false, false);

            FlagState01 = true;

            StartResetSaveTimer();
        }



        // UPDATE CONGREGATION TERRITORY //
        public void UpdateCongregationTerritory(CongregationTerritory congregationTerritory, bool fromSharing)
        {
            // Same pattern as the other Update methods, using the territory timestamp,
            // PropertyChangeHandler04 and FlagState02.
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

                CongregationTerritory.PropertyChanged += PropertyChangeHandler04;

                FlagState02 = true;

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

            // Keeps the last changed property name in DeleteLog, skipping Timestamp and DeleteLog,
            // as the schedule handler does.
            if (e.PropertyName != nameof(Congregation.Timestamp) && e.PropertyName != nameof(Congregation.DeleteLog))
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
                // Changes to the address-language settings are held back while
                // ShowAddressLanguageNWPublisher is false. Once it is true, they are sent like
                // every other territory change.
                if ((e.PropertyName == nameof(CongregationTerritory.EnableAddressLanguageNWScheduler) || e.PropertyName == nameof(CongregationTerritory.Languages) || e.PropertyName == nameof(CongregationTerritory.LanguagesList)) && !CongregationTerritory.ShowAddressLanguageNWPublisher)
                {
                    // No send to app
                }
                else
                {
                    Congregation.SendToApp = true;
                }
            }

            FlagState02 = true;

            StartResetSaveTimer();
        }



        // DELETE CONGREGATION TERRITORY //
        public void DeleteCongregationTerritory()
        {
            // Resets the territory to an empty CongregationTerritory and attaches its handler; the
            // territory timestamp is left as it was.
            CongregationTerritory = new CongregationTerritory();
            CongregationTerritory.PropertyChanged += PropertyChangeHandler04;

            LogWriter.WriteAddUpdateDeleteDataLog(this, CongregationTerritory, true, false, false);

            FlagState02 = true;

            StartResetSaveTimer();
        }



        // UPDATE CONGREGATION TIMESTAMP //
        public void UpdateCongregationTimestamp()
        {
            // Stamps the Congregation record without starting timers, logging or raising changes.
            // The same value goes to both places.
            DataTimestamps.CongregationTimestamp = HelperMethods.GetTimestampUtcNow;
            Congregation.Timestamp = DataTimestamps.CongregationTimestamp;
        }



        // UPDATE CONGREGATION APP TIMESTAMP //
        public void UpdateCongregationAppTimestamp()
        {
            // Same as the congregation stamp, but for the app record and its DataTimestamps entry.
            DataTimestamps.CongregationAppTimestamp = HelperMethods.GetTimestampUtcNow;
            CongregationApp.Timestamp = DataTimestamps.CongregationAppTimestamp;
        }



        // UPDATE CONGREGATION SCHEDULE TIMESTAMP //
        public void UpdateCongregationScheduleTimestamp()
        {
            // Same as the congregation stamp, for the schedule record. The territory record has no
            // matching method here.
            DataTimestamps.CongregationScheduleTimestamp = HelperMethods.GetTimestampUtcNow;
            CongregationSchedule.Timestamp = DataTimestamps.CongregationScheduleTimestamp;
        }
    }
