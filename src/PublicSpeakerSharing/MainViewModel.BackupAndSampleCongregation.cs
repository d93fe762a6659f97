/*
 * Two flows on the main view model. BackupAllDataAsync syncs shared data when sharing is ready,
 * then saves, sends feedback and writes an automatic backup, setting ClosingViewMessage at each
 * stage. OpenSampleCongregation replaces the current data with a sample congregation. It loads
 * English midweek meeting data, creates an ID, clears and seeds data, then builds schedules,
 * talks, duties and field service reports before saving. IsProcessingOpenCongregation blocks
 * re-entry while that runs.
 */
using Firebase.Auth;
using FontAwesome5;
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.Properties;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views;
using Syncfusion.Windows.Tools.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using ThinkGeo.UI.Wpf;
using GalleryEventLibrary = WPF.EventCalendar;

namespace PublicSpeakerSharing
{
    internal sealed partial class MainViewModel : MicroMvvm.ObservableObject
    {
        internal async Task<bool> BackupAllDataAsync()
        {
            // Shared data is synced only if sharing is enabled, the ID is valid, there is data to
            // send and the initial sync has finished; otherwise it goes straight to saving.
            if (NWSDataObject?.Congregation?.CongregationSharingEnabled == true && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID) && NWSDataObject.HasSharedDataToSend && NWSDataObject.SharingConnectedInitialSyncCompleted)
            {
                // A connector that is not Connected skips the sync silently, and the save below
                // still runs.
                if (NWSDataObject.SharingConnector1?.SharingStatus == SharingStatusTypes.Connected)
                {
                    ClosingViewMessage = NWSDataObject.ProgramUI.ClosingViewMessageSyncingSharedData;

                    await NWSDataObject.SharingConnector1.SyncAllSharedData(NWSDataObject.Congregation.ID);

                    await Task.Delay(500);
                }
            }

            ClosingViewMessage = NWSDataObject.ProgramUI.ClosingViewMessageSavingAllData;

            // The save is started but not awaited yet, so it can be raced against a timeout below.
            var dataTask = NWSDataObject.SaveAsync(null, false);

            if (!string.IsNullOrWhiteSpace(updateInstallerPath))
            {
                // When an update installer is queued, the save gets at most five seconds; on
                // timeout the method returns false while the save task keeps running unobserved.
                if (await Task.WhenAny(dataTask, Task.Delay(TimeSpan.FromSeconds(5))) != dataTask)
                {
                    return false;
                }
            }

            // Without a queued installer the save is awaited in full, and a false result returns
            // before feedback and backup.
            if (!await dataTask)
            {
                return false;
            }

            await NWSDataObject.SendFeedbackAsync();

            // A backup is written only for a valid congregation ID, and it runs on the thread
            // pool.
            if (HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID))
            {
                ClosingViewMessage = NWSDataObject.ProgramUI.ClosingViewMessageCreatingAutomaticBackup;

                // A queued update installer also marks the backup as taken before the update.
                var preUpdateBackup = !string.IsNullOrWhiteSpace(updateInstallerPath);
                await Task.Run(() => { fileWriter.WriteAutomaticBackup(preUpdateBackup); });
            }

            return true;
        }

        internal async void OpenSampleCongregation()
        {
            // A second call while one is running returns at once.
            if (IsProcessingOpenCongregation)
            {
                return;
            }

            // Confirmation is asked only when persons exist; a closed dialog (null) counts as
            // declined.
            if (NWSDataObject.PersonsList.Count() > 0)
            {
                //confirm switch congregation
                Window confirmSwitchCongregation = new MessageDialog5(NWSDataObject.ProgramUI.ExistingPersonsFound, NWSDataObject.ProgramUI.AreYouSure) { Owner = Application.Current.MainWindow, DataContext = this };
                bool reponse = confirmSwitchCongregation.ShowDialog() ?? false;

                if (!reponse)
                {
                    return;
                }
            }

            // The flag is set only after confirmation, and the finally block clears it on every
            // exit, early returns included.
            IsProcessingOpenCongregation = true;

            try
            {
                // Yielding at Background priority lets pending higher-priority dispatcher work run
                // before the loading starts.
                await Dispatcher.Yield(DispatcherPriority.Background);

                // Only weeks listed in MidweekMeetingWeeks are kept, and only while not expired: a
                // week dated D stays while D plus DATA_EXPIRY_DAYS_CLM_SCHEDULE is today or later.
                var midwekMeetingData = DataFileLoader.LoadMidweekMeetingData("E").Where(a => CLMViewModel.MidweekMeetingWeeks.Contains(a.Date.Date) && a.Date.Date.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_CLM_SCHEDULE) >= DateTime.Today);

                List<MidweekMeetingData> midweekMeetingDataList = midwekMeetingData.OrderBy(a => a.Date).ToList();

                // With no usable week, the method stops before anything is cleared, so existing
                // data is left untouched.
                if (midweekMeetingDataList.Count == 0)
                {
                    //display message that midweek meetings are not availabe
                    Window midweekMeetingDataNotAvailable = new NWS_Desktop.Views.OtherViews.CustomMessageInformationSmallView(NWSDataObject.ProgramUI.MidweekMeetingDataNotAvailable) { Owner = Application.Current.MainWindow, DataContext = this };
                    midweekMeetingDataNotAvailable.ShowDialog();
                    return;
                }

                string tempCongregationID;

                try
                {
                    // The ID is created before clearing, so a failure here also leaves current
                    // data intact.
                    tempCongregationID = await HelperMethods.CreateCongregationIdAsync(false, NWSDataObject);
                }
                catch (Exception ex)
                {
                    Window wdwRE = new MessageWindow2(NWSDataObject.ProgramUI.Error, ex.ToString()) { Owner = Application.Current.MainWindow, DataContext = this };
                    wdwRE.ShowDialog();
                    return;
                }

                using var diag2 = DiagnosticLogHelper.BeginOperation(MethodBase.GetCurrentMethod().Name, null, null, false, true);

                // From here on the previous congregation's data is gone, even if a later step
                // returns early.
                await NWSDataObject.ClearCurrentDataAsync(false);

                //just in case the user just left and did not go through the counter login
                var userAccess = new UserAccess();
                // Access is fully unlocked so that the sample can be used without the counter
                // login.
                userAccess.UnlockAll();
                NWSDataObject.SetUserAccess(userAccess);

                // The language code "E" matches the midweek data loaded above.
                var congregaiton = new NWS_Desktop.Models.Congregation() { ID = tempCongregationID, Sample = true, LanguageCode = "E" };

                await Task.Run(() => NWSDataObject.SetCongregation(congregaiton, false));

                (bool success, string error) = NWSDataObject.LoadCongregationLanguage();
                if (!success)
                {
                    Window wdwRE = new MessageWindow2(NWSDataObject.ProgramUI.Error, error) { Owner = Application.Current.MainWindow, DataContext = this };
                    wdwRE.ShowDialog();
                    return;
                }

                // The schedule loop below reads events and the circuit overseer name from
                // NWSDataObject after this seeding.
                await Task.Run(() => DemoDataSeeder.SeedDemoData(NWSDataObject));

                // Five steps each add 5 to the progress percentage, 25 points in all.
                NWSDataObject.WaitingProgressPercent += 5;
                CLMViewModel.SelectedLanguageGroupIndex = 0;
                CLMViewModel.MidweekMeetingDataList = midweekMeetingDataList;

                // For each week, selecting the week and then applying its data produces
                // SelectedCLMSchedule, which is saved; the order of these calls matters.
                foreach (var midweekMeetingData in midweekMeetingDataList)
                {
                    CLMViewModel.SelectedWeek = midweekMeetingData.Date.Date;
                    CLMViewModel.ApplyMeetingData(midweekMeetingData);

                    var clmWeek = CLMViewModel.SelectedCLMSchedule;

                    // In a week whose event is a circuit overseer visit, the schedule gets the
                    // congregation's circuit overseer name.
                    if (NWSDataObject.FindEventForWeek(clmWeek.Date, clmWeek.LanguageGroupID)?.Type == EventTypes.CircuitOverseer)
                    {
                        clmWeek.COName = NWSDataObject.Congregation.CircuitOverseerName;
                        clmWeek.CBSDescription = "NWS-CLAM-ED-SEP";
                    }

                    await Task.Run(() => NWSDataObject.AddUpdateCLMSchedule(clmWeek, false));
                }
                LocalNeedsViewModel.RefreshDisplayLocalNeeds();

                NWSDataObject.WaitingProgressPercent += 5;
                await Task.Run(() => LoadPublicTalks());

                NWSDataObject.WaitingProgressPercent += 5;
                // Cleaning duties are auto-assigned by field service group, from a Monday found
                // starting three months before today.
                await Task.Run(() => CleaningScheduleViewModel.AutoAssignDuties(HelperMethods.GetNextWeekday(DateTime.Now.Date.AddMonths(-3), DayOfWeek.Monday), 26, AssignToTypes.FieldServiceGroup, true, false, true, false, false, false, false, false));

                NWSDataObject.WaitingProgressPercent += 5;
                await Task.Run(() => LoadGardenCare());

                NWSDataObject.WaitingProgressPercent += 5;
                // The first day of the current month is the exclusive end of the report loop.
                var month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                DateTime startMonth = ProgramConstants.PUBLISHER_RECORD_KEEP_START_DATE;

                // One report is saved per month from the record start date up to the previous
                // month. For example, a September start in December gives September, October and
                // November.
                while (startMonth < month)
                {
                    var item = new CongregationFieldServiceReport
                    {
                        Date = startMonth,
                        ExpiryDate = HelperMethods.GetFieldServiceReportExpiryDate(startMonth)
                    };
                    NWSDataObject.SaveFieldServiceReport(item, false);
                    CongregationFieldServiceReportViewModel.SelectedMonth = startMonth;
                    // SelectedMonth is set before Update so that each month is recalculated in
                    // turn.
                    await Task.Run(() => CongregationFieldServiceReportViewModel.Update());

                    startMonth = startMonth.AddMonths(1);
                }

                // The view is left on the last completed month.
                CongregationFieldServiceReportViewModel.SelectedMonth = month.AddMonths(-1);
                // The midweek view is left on the Monday found from six days before today.
                CLMViewModel.SelectedWeek = HelperMethods.GetNextWeekday(DateTime.Today.AddDays(-6), DayOfWeek.Monday);

                NWSDataObject.InitializeDefaults();

                // If the final save fails, an error with an empty message is shown and the
                // congregation information is not opened.
                if (!await NWSDataObject.SaveAsync(null, false))
                {
                    Window wdwRE = new MessageWindow2(NWSDataObject.ProgramUI.Error, "") { Owner = Application.Current.MainWindow, DataContext = this };
                    wdwRE.ShowDialog();
                    return;
                }

                ShowCongregationInformation(false);
            }
            finally
            {
                IsProcessingOpenCongregation = false;
            }
        }
    }
}
