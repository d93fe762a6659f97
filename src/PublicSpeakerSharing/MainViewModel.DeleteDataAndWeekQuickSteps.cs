/*
 * Deletes all congregation data after a confirmation dialog, and runs two quick-step flows that
 * each send a report by email. Deletion optionally connects to sharing to remove shared data,
 * resets app flags, clears local data, then blanks stored credentials and keys before showing the
 * getting-started view. Each quick step fills a list of six months, preselects next month and
 * shows QuickStepDialog with this view model as its context, so the selected month and weeks come
 * back through shared properties. The chosen report type, month and weeks are then copied into
 * SaveAndPrintViewModel, and the emailing runs through Task.Run.
 */
using System;
using System.Linq;
using System.Windows;
using MicroMvvm;
using NWS_Desktop.UI_Objects;

namespace PublicSpeakerSharing
{
    internal sealed partial class MainViewModel : ObservableObject
    {
        /// <summary>
        /// Nothing happens unless the confirmation dialog returns true; a cancelled or closed
        /// dialog leaves all data untouched.
        /// </summary>
        public async void DeleteAllDataClick()
        {
            if (new ConfirmationDialog3() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
            {
                IsProcessingOpenCongregation = true;
                // A null NWSDataObject or Congregation makes both comparisons fail, so the sharing
                // steps are skipped and only local clearing runs.
                if (NWSDataObject?.Congregation?.CongregationSharingEnabled == true &&
                    NWSDataObject?.Congregation?.ExportedForCO  == false)
                {
                    NWSDataObject.SharingConnector1.SharingStatus = Enums.SharingStatusTypes.Connecting;
    
                    // The connection is opened first because the removal below goes through the
                    // same connector.
                    await CongregationSharingViewModel.ConnectToSharingAsync(NWSDataObject.Congregation.ID, false, Enums.ConnectionPurpose.Optional);
    
                    if (AlsoDeleteFromSharing)
                    {
                        await NWSDataObject.SharingConnector1.RemoveCongregationAndSharedData(NWSDataObject.Congregation.ID);
                    }
    
                    // Sharing state is reset and the status set to NotConnected even when
                    // AlsoDeleteFromSharing is false and nothing was removed.
                    CongregationSharingViewModel.ResetSharingState(false);
                    NWSDataObject.SharingConnector1.SharingStatus = Enums.SharingStatusTypes.NotConnected;
                }
    
                if (NWSDataObject?.CongregationApp.AppEnabled == true && NWSDataObject?.Congregation?.ExportedForCO == false)
                {
                    // Send-to-app flags are reset whether or not the app is then disabled.
                    NWSDataObject.ResetSendToAppFlags(Enums.DataTypes.Congregation, true, true);
    
                    if (AlsoDisableNWPApp)
                    {
                        await AppViewModel.DisableAppAsync();
                    }
                }
    
                // Local data is cleared before the credentials and keys below are cleared.
                await NWSDataObject.ClearCurrentDataAsync(true);
    
                NWSDataObject.Settings.SharedPersonID = 0;
                NWSDataObject.Settings.JWSchedulerAccountPassword = string.Empty;
    
                NWSDataObject.Settings.CongregationPIN = string.Empty;
                NWSDataObject.Settings.TransferKey = NWSDataObject.Settings.AuthenticationKey = string.Empty;
    
                // User access is replaced with a fresh empty object rather than left with the old
                // congregation's rights.
                NWSDataObject.SetUserAccess(new());
    
                NWSDataObject.DataTimestamps.ResetAll();
    
                // IsProcessingOpenCongregation stays true for these five extra seconds before the
                // view switches.
                await System.Threading.Tasks.Task.Delay(5000);
    
                IsProcessingOpenCongregation = false;
                SelectedViewModel = GettingStartedViewModel;
            }
        }

        /// <summary>
        /// Requires every selected week to have a chairman assignment before any email is prepared.
        /// </summary>
        public async void QuickStepChairmanOutlinesClick()
        {
            ResetEmailState();

            QuickStepOption = Enums.PrintoutTypes.Weeks;
            QuickStepWeeks.Clear();

            QuickStepMonthsList.Clear();

            // Months run from four ahead down to one back, newest first: with current month M the
            // list is M+4, M+3, M+2, M+1, M, M-1, six entries.
            var currentDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            var nextDate = currentDate.AddMonths(4);

            while (nextDate >= currentDate.AddMonths(-1))
            {
                QuickStepMonthsList.Add(new() { Date = nextDate, Number = nextDate.Month, Name = nextDate.Date.ToString("MMMM yyyy", NWSDataObject.CongregationLanguageCultureInfo) });
                nextDate = nextDate.AddMonths(-1);
            }

            // Next month (M+1) is always inside that range, so this preselects it; FirstOrDefault
            // would give null only if the list were empty.
            QuickStepSelectedMonth = QuickStepMonthsList.Where(a => a.Date.Date == new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(1).Date).FirstOrDefault();

            if (new QuickStepDialog() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
            {
                // Confirming the dialog with no week selected ends the step silently.
                if (QuickStepWeeks.Count(a => a.IsSelected) == 0)
                {
                    return;
                }
                else
                {
                    foreach (var item in QuickStepWeeks.Where(a => a.IsSelected))
                    {
                        // A selected week counts as covered if any assignment date lies less than
                        // 3 days before it; later assignment dates give negative differences and
                        // also satisfy the test. The first uncovered week aborts the whole quick
                        // step.
                        if (!NWSDataObject.CLMAssignmentsList.Any(a => (item.Date.Date - a.Date.Date).Days < 3))
                        {
                            // The message names the first uncovered week's date in the configured
                            // short date format, and nothing is sent.
                            new MessageDialog(NWSDataObject.ProgramUI.NoChairmanAssigned + " - " + item.Date.ToString(NWSDataObject.Settings.ShortDateFormat), string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                            return;
                        }
                    }
                }

                IsProcessingQuickStep = true;

                // Category index 3 is set together with the ChairmanOutline report type.
                SaveAndPrintViewModel.SelectedReportCategoryIndex = 3;
                SaveAndPrintViewModel.SelectedReportType = Enums.ReportTypes.ChairmanOutline;
                SaveAndPrintViewModel.SelectedMonth = QuickStepSelectedMonth;
                SaveAndPrintViewModel.Weeks.Clear();

                // Only selected weeks are passed on, unlike the weekly overview step, which passes
                // every week.
                foreach (var week in QuickStepWeeks.Where(a => a.IsSelected))
                {
                    SaveAndPrintViewModel.Weeks.Add(week);
                }

                SaveAndPrintViewModel.SendIndividually = true;
                EmailViewModel.ClearEmailLists();

                PrepareEmailTemplate(2, 1);

                // Recipient selection runs on a thread-pool thread, so the dialog flow returns
                // before emailing finishes.
                await System.Threading.Tasks.Task.Run(SelectRecipientsInReport7);
            }
        }

        /// <summary>
        /// Same month setup as the chairman step, but QuickStepWeeks is not cleared here and there
        /// is no chairman check.
        /// </summary>
        public async void QuickStepWeeklyOverviewClick()
        {
            ResetEmailState();

            QuickStepOption = Enums.PrintoutTypes.Weeks;

            QuickStepMonthsList.Clear();

            var currentDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            var nextDate = currentDate.AddMonths(4);

            while (nextDate >= currentDate.AddMonths(-1))
            {
                QuickStepMonthsList.Add(new() { Date = nextDate, Number = nextDate.Month, Name = nextDate.Date.ToString("MMMM yyyy", NWSDataObject.CongregationLanguageCultureInfo) });
                nextDate = nextDate.AddMonths(-1);
            }

            QuickStepSelectedMonth = QuickStepMonthsList.Where(a => a.Date.Date == new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(1).Date).FirstOrDefault();

            if (new QuickStepDialog() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
            {
                if (QuickStepWeeks.Count(a => a.IsSelected) == 0)
                {
                    return;
                }

                IsProcessingQuickStep = true;

                SaveAndPrintViewModel.SelectedReportCategoryIndex = 0;
                SaveAndPrintViewModel.SelectedReportType = Enums.ReportTypes.WeeklyOverview;
                SaveAndPrintViewModel.SelectedMonth = QuickStepSelectedMonth;
                SaveAndPrintViewModel.Weeks.Clear();

                // Every week is copied regardless of IsSelected; the selection only decides
                // whether the step continues.
                foreach (var week in QuickStepWeeks)
                {
                    SaveAndPrintViewModel.Weeks.Add(week);
                }

                PrepareEmailTemplate(0, 1);

                NWSDataObject.SelectedEmailToPersonsFilter = 10;
                NWSDataObject.SelectedEmailToAssignFilter = 0;

                // The report is emailed to the Everyone recipient group on a thread-pool thread,
                // after the email filters above are set.
                await System.Threading.Tasks.Task.Run(() =>
                {
                    SaveAndPrintViewModel.EmailReport(Enums.RecipientGroups.Everyone);
                });
            }
        }
    }
}
