/*
 * Runs the main view model's quick-step actions and creates a new congregation. Each quick step
 * resets email state, presets report options on SaveAndPrintViewModel, and shows a modal
 * QuickStepWindow bound to this view model. Only when the dialog returns true does it set
 * IsProcessingQuickStep, refill the person selection, prepare an email template, and run recipient
 * selection or emailing on a background task. CreateNewCongregation gets a fresh ID, then clears
 * and reloads the data. It then installs the new congregation with full user access and clears
 * IsProcessingOpenCongregation.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace PublicSpeakerSharing
{
    sealed partial class MainViewModel : ObservableObject
    {
        private async void QuickStepEmergencyContactList()
        {
            ResetEmailState();
            // Category and type are set before the dialog opens so that QuickStepWindow shows
            // them. The same happens for the other quick steps that set options up front.
            SaveAndPrintViewModel.SelectedReportCategoryIndex = 2;
            SaveAndPrintViewModel.SelectedReportType = ReportType.EmergencyContactList;

            if (new QuickStepWindow() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
            {
                IsProcessingQuickStep = true; //Loading can be a few seconds at times, so we show the loading wait panel with valuable user information.
                SaveAndPrintViewModel.GroupByFamily = true;
                SaveAndPrintViewModel.SeparateByGroup = true;
                SaveAndPrintViewModel.SendIndividually = true;
                // Both selection collections are cleared before refilling, so people left over
                // from an earlier report are not kept or added twice.
                SaveAndPrintViewModel.SelectedPersonObjects.Clear();
                SaveAndPrintViewModel.SelectedPersonsToPrint.Clear();
                // Every person in PersonsListHere is selected, whereas the monthly report uses
                // PersonsListActive.
                foreach (Person singlePersonObject in NWSDataObject.PersonsListHere) SaveAndPrintViewModel.SelectedPersonsToPrint.Add(singlePersonObject);

                PrepareEmailTemplate(6, 1);
                // Recipient selection runs on the thread pool after the template is prepared,
                // keeping the window responsive while the wait panel shows.
                await Task.Run(SelectRecipientsInReport3);
            }
        }

        private async void QuickStepMonthlyReport()
        {
            ResetEmailState();
            QuickStepOption = PrintoutTypes.Month;
            // The month list is rebuilt on each run, so repeated quick steps do not pile up
            // entries.
            QuickStepMonthsList.Clear();

            //Get current year and month
            DateTime currentMonth = new(DateTime.Now.Year, DateTime.Now.Month, 1);
            //Add the previous month to start that's a default
            for (DateTime monthCounting = currentMonth.AddMonths(-1); monthCounting >= currentMonth.AddMonths(-6); monthCounting = monthCounting.AddMonths(-1))
            {
                // The loop yields six first-of-month dates, newest first. For example, if the
                // current month is March, it yields February back through September. Each name
                // uses the congregation's culture, and the day is always 1.
                QuickStepMonthsList.Add(new SelectableItem2() { Date = monthCounting, Number = monthCounting.Month, Name = monthCounting.Date.ToString("MMMM d, yyyy", NWSDataObject.CongregationLanguageCultureInfo) });
            }
            // The list always holds six items here, so First cannot throw. It selects the previous
            // month.
            QuickStepSelectedMonth = QuickStepMonthsList.First(); //Do after adding the items to the list, so it all already has a default

            if (new QuickStepWindow() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
            {
                IsProcessingQuickStep = true; //Loading can be a few seconds at times, so we show the loading wait panel with valuable user information.
                SaveAndPrintViewModel.SelectedReportCategoryIndex = 1;
                SaveAndPrintViewModel.SelectedReportType = ReportType.PublishersFieldServiceSummary;
                // Start and end are the same month, so the summary covers a single month.
                SaveAndPrintViewModel.SelectedStartMonth = SaveAndPrintViewModel.SelectedEndMonth = QuickStepSelectedMonth;
                SaveAndPrintViewModel.SeparateByGroup = true;
                SaveAndPrintViewModel.SendIndividually = true;
                SaveAndPrintViewModel.SelectedPersonObjects.Clear();
                SaveAndPrintViewModel.SelectedPersonsToPrint.Clear();
                foreach (Person singlePersonObject in NWSDataObject.PersonsListActive) SaveAndPrintViewModel.SelectedPersonsToPrint.Add(singlePersonObject);

                PrepareEmailTemplate(4, 5);
                await Task.Run(SelectRecipientsInReport6);
            }
        }

        private async void QuickStepCondensedContactList()
        {
            ResetEmailState();
            QuickStepOption = PrintoutTypes.EmergencyContactListCondensed;

            if (new QuickStepWindow() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
            {
                IsProcessingQuickStep = true; //Loading can be a few seconds at times, so we show the loading wait panel with valuable user information.
                SaveAndPrintViewModel.SelectedReportCategoryIndex = 2;

                // With the condensed option, SendIndividually keeps whatever value it already had.
                // The full list turns it off so that one report is sent.
                if (QuickStepEmergencyContactListCondensed)
                {
                    SaveAndPrintViewModel.SelectedReportType = ReportType.EmergencyContactListCondensed;
                }
                else
                {
                    SaveAndPrintViewModel.SelectedReportType = ReportType.EmergencyContactList;
                    SaveAndPrintViewModel.SendIndividually = false;
                }

                SaveAndPrintViewModel.GroupByFamily = true;
                SaveAndPrintViewModel.SeparateByGroup = false;
                SaveAndPrintViewModel.SelectedPersonObjects.Clear();
                SaveAndPrintViewModel.SelectedPersonsToPrint.Clear();
                foreach (Person singlePersonObject in NWSDataObject.PersonsListHere) SaveAndPrintViewModel.SelectedPersonsToPrint.Add(singlePersonObject);

                PrepareEmailTemplate(6, 2);
                NWSDataObject.SelectedEmailToPersonsFilter = 0;
                // The report goes straight to the elders on a background thread. The
                // email-to-persons filter is set to 0 first.
                await Task.Run(() => { SaveAndPrintViewModel.EmailReport(RecipientGroups.Elders); });
            }
        }

        private async void CreateNewCongregation()
        {
            IsProcessingOpenCongregation = true;

            //Generate an ID for a new congregation so it doesn't stomp on any existing
            string generatedCongregationID;

            // If ID generation fails, the busy flag is cleared and the exception text is shown.
            // The method then returns before any existing data is touched.
            try
            {
                generatedCongregationID = await HelperMethods.CreateCongregationIdAsync(false, NWSDataObject);
            }
            catch (Exception ex)
            {
                IsProcessingOpenCongregation = false;
                _ = new MessageWindow2(NWSDataObject.ProgramUI.Error, ex.ToString()) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                return;
            }

            NWSDataObject.DataTimestamps.ResetAll();
            // Timestamps are reset and current data cleared before maintenance and reload. The
            // clear result is discarded.
            _ = await NWSDataObject.ClearCurrentDataAsync(false);

            // Data maintenance runs before the data loads again so the new congregation starts
            // from the cleared state; the load results are not used afterwards.
            await Task.Run(() => NWS_Desktop.DataConnection.AutomaticDataMaintenance.PerformAutomaticDataMaintenance(NWSDataObject));
            (bool loadSuccess, string congregationLanguageCode, string congregationLanguageVariant) = await Task.Run(() => NWSDataObject.LoadMyData(new System.Diagnostics.Stopwatch(), false));

            // The new congregation gets the generated ID, is marked as not a sample, and takes the
            // invariant culture's two-letter language code.
            NWSDataObject.SetCongregation(new Congregation
            {
                ID = generatedCongregationID,
                Sample = false,
                LanguageCode = CultureInfo.InvariantCulture.TwoLetterISOLanguageName
            }, false);

            // A fresh UserAccess with everything unlocked replaces the previous access settings.
            UserAccess userAccess = new();
            userAccess.UnlockAll();
            NWSDataObject.SetUserAccess(userAccess);

            ShowCongregationInformation(false);
            // The busy flag is cleared only after ShowCongregationInformation returns.
            IsProcessingOpenCongregation = false;
        }
    }
}
