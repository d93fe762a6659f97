/*
 * Partial of the main view model that drives two kinds of shortcut. The report shortcuts switch to
 * the save-and-print view and preselect a report category and report type. The quick steps reset
 * the email recipient filters and load an email template, and some of them then open email
 * directly. Others first ask for options in a modal QuickStepOptionsView bound to this view model.
 * On OK they copy the chosen months, weeks or persons into SaveAndPrintViewModel and run its
 * EmailExecute on a pool thread. While a step is working, IsProcessingQuickStep is raised and is
 * cleared again on some paths.
 */
using MicroMvvm;
using NWS_Desktop.DataManager;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.ViewModels;
using NWS_Desktop.ViewModels.AllDashboardsViewModels;
using NWS_Desktop.ViewModels.PersonsViewModels;
using NWS_Desktop.ViewModels.PrintingViewModels;
using NWS_Desktop.ViewModels.QuickStepOptionsViewModels;
using NWS_Desktop.Views;
using NWS_Desktop.Views.MeViews;
using NWS_Desktop.Views.PrintingViews;
using Syncfusion.Windows.Controls.Input;
using Syncfusion.Windows.Shared;
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static NWS_Desktop.Helpers.ComHelper;
using static NWS_Desktop.Helpers.HelperMethods;

namespace NWS_Desktop.ViewModels
{
	internal partial class MainViewModel : ObservableObject
    {
        #region Quick Step

        #region Commands Nav Reports
        /// <summary>
        /// Each read of this property builds a new RelayCommand, and the same holds for every
        /// command property below.
        /// </summary>
        public ICommand NavigatePrintPublicWitnessingSchedule => new RelayCommand(NavigatePrintPublicWitnessingScheduleExecute);
        private void NavigatePrintPublicWitnessingScheduleExecute()
        {
			 // The view is switched first, and the selections are then set on the view model that
			 // the save-and-print view shows. The false argument is passed unchanged, as in every
			 // other navigation call here.
			 SelectSaveAndPrintViewExecute(false);
			
			// The category is stored as an index, so the enum value is cast to int. It is assigned
			// before the report type in every report shortcut.
			SaveAndPrintViewModel.SelectedReportCategoryIndex = (int)ReportCategory.Groups;
           SaveAndPrintViewModel.SelectedReportType = ReportTypes.PublicWitnessingSchedule;
        }

		public ICommand NavigatePrintCOVisitSchedule => new RelayCommand(NavigatePrintCOVisitScheduleExecute);
		private void NavigatePrintCOVisitScheduleExecute()
		{
			SelectSaveAndPrintViewExecute(false);
			
			// Visit schedule, circuit overseer report, meal details, publisher records and
			// scheduled field ministry list all share this category and differ only in report
			// type.
			SaveAndPrintViewModel.SelectedReportCategoryIndex = (int)ReportCategory.CircuitOverseer;
           SaveAndPrintViewModel.SelectedReportType = ReportTypes.CircuitOverseerVisitSchedule;
		}

		public ICommand NavigatePrintCOReport => new RelayCommand(NavigatePrintCOReportExecute);
		private void NavigatePrintCOReportExecute()
		{
			SelectSaveAndPrintViewExecute(false);
			
			SaveAndPrintViewModel.SelectedReportCategoryIndex = (int)ReportCategory.CircuitOverseer;
           SaveAndPrintViewModel.SelectedReportType = ReportTypes.CircuitOverseerReport;
		}

        public ICommand NavigatePrintDetailsOfHostShepherdingMeals => new RelayCommand(NavigatePrintDetailsOfHostShepherdingMealsExecute);
        private void NavigatePrintDetailsOfHostShepherdingMealsExecute()
        {
			 SelectSaveAndPrintViewExecute(false);
			
			SaveAndPrintViewModel.SelectedReportCategoryIndex = (int)ReportCategory.CircuitOverseer;
            SaveAndPrintViewModel.SelectedReportType = ReportTypes.CODetailsHostShepherdingMeals;
        }

		public ICommand NavigatePrintPublisherRecordsCO => new RelayCommand(NavigatePrintPublisherRecordsCOExecute);
		private void NavigatePrintPublisherRecordsCOExecute()
		{
			SelectSaveAndPrintViewExecute(false);
			
			SaveAndPrintViewModel.SelectedReportCategoryIndex = (int)ReportCategory.CircuitOverseer;
            SaveAndPrintViewModel.SelectedReportType = ReportTypes.S21PublisherCardsForCO;
		}

		public ICommand NavigatePrintCOListScheduledFieldMinistry => new RelayCommand(NavigatePrintCOListScheduledFieldMinistryExecute);
		private void NavigatePrintCOListScheduledFieldMinistryExecute()
		{
			SelectSaveAndPrintViewExecute(false);
			
			SaveAndPrintViewModel.SelectedReportCategoryIndex = (int)ReportCategory.CircuitOverseer;
            SaveAndPrintViewModel.SelectedReportType = ReportTypes.COListScheduledFieldMinistry;
		}

		#endregion

        #region Commands - Quick steps

        public ICommand NavigateEmail => new RelayCommand(NavigateEmailExecute);
		private void NavigateEmailExecute()
		{
			SelectEmailViewExecute(false);
		}

		/// <summary>
		/// Carries the print view's state into the email view. It copies the print view's special
		/// filter, adds the quick-step recipients and adds the print view's attachment if there is
		/// one. It then opens email and lowers IsProcessingQuickStep, which the send quick steps
		/// raise before they email.
		/// </summary>
		private void NavigateEmailFromPrintExecute()
		{
			EmailViewModel.SelectedSpecialEmailFilter = (int)SaveAndPrintViewModel.EmailSpecialFilter;
			EmailViewModel.AddQuickStepEmails();

			// With no attachment, the email still opens, only with recipients and no file.
			if (SaveAndPrintViewModel.Attachment != null)
			{
				EmailViewModel.AddEmailAttachments(SaveAndPrintViewModel.Attachment);
			}

			SelectEmailViewExecute(false);

			IsProcessingQuickStep = false;
		}

		public ICommand NavigateAppPersonsView => new RelayCommand(NavigateAppPersonsViewExecute);
		private void NavigateAppPersonsViewExecute()
		{
            SelectAppPersonsViewExecute();
		}

		public ICommand NavigateWelcomeView => new RelayCommand(NavigateWelcomeViewExecute);
		private void NavigateWelcomeViewExecute()
		{
			// The welcome screen's name and email are refreshed from the stored settings before
			// that screen is shown, so it reflects any edits made since.
			FirstName = NWSDataObject.Settings.FirstName;
			Email = NWSDataObject.Settings.Email;
			SelectedViewModel = WelcomeViewModel;
			SelectedMainView = MainViews.CongregationView;
		}

        public ICommand QuickStepSendWeeklyOverviewToAppointedBrothers => new RelayCommand(QuickStepSendWeeklyOverviewToAppointedBrothersExecute);
		/// <summary>
		/// This handler is async void because it is run from a command. The UI thread returns from
		/// the await once EmailExecute finishes on the pool thread.
		/// </summary>
		private async void QuickStepSendWeeklyOverviewToAppointedBrothersExecute()
		{
			// Recipient filters are reset at the start of every quick step that sends something,
			// so a previous step's filters can't leak into this one.
			ResetEmailToFilters();

			QuickStepOption = QuickStepOptions.Weeks;
			QuickStepMonthsList.Clear();
			// The loop runs from four months ahead back to one month before the current month,
			// newest first. For current month M it adds M+4, M+3, M+2, M+1, M and M-1, six
			// entries, each the first day of its month.
			var startDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
			for (var date = startDate.AddMonths(4); date >= startDate.AddMonths(-1); date = date.AddMonths(-1))
			{
				QuickStepMonthsList.Add(new Month { Date = date, Number = date.Month, Name = date.Date.ToString("MMMM yyyy", NWSDataObject.CongregationLanguageCultureInfo) });
			}

			// The current month is preselected by matching the first of the current month, which
			// the loop always adds. FirstOrDefault therefore finds it unless the date changes
			// between these lines.
			QuickStepSelectedMonth = QuickStepMonthsList.Where(x => x.Date.Date == new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1)).FirstOrDefault();

			// The dialog is modal and owned by the main window. It edits the QuickStep properties
			// on this view model directly, since this is its DataContext.
			var view = new QuickStepOptionsView { Owner = System.Windows.Application.Current.MainWindow, DataContext = this};
			var result = view.ShowDialog();

            // ShowDialog returns a nullable bool, so cancel or close (false or null) ends the step
            // with nothing changed.
            if (result == true)
            {
				// The step ends quietly when no week is ticked, before IsProcessingQuickStep is
				// raised, so the flag stays low.
				if (QuickStepWeeks.Where(x => x.IsSelected).Count() <= 0)
				{
					return;
				}

				IsProcessingQuickStep = true;
				SaveAndPrintViewModel.SelectedReportType = ReportTypes.WeeklyOverview;
				SaveAndPrintViewModel.SelectedMonth = QuickStepSelectedMonth;
				SaveAndPrintViewModel.Weeks.Clear();
				// Every week is copied, not just the ticked ones, so the IsSelected flags travel
				// with them into the print view model.
				foreach (var week in QuickStepWeeks)
				{
					SaveAndPrintViewModel.Weeks.Add(week);
				}

				QuickStepLoadEmailTemplate((int)CategoriesTypes.Congregation, (int)CongregationEmailTemplates.WeeklyOverview);
				// The persons filter is set to Everyone and the assignment filter to 0 after the
				// template loads, so these values are the ones in place when EmailExecute runs.
				NWSDataObject.SelectedEmailToPersonsFilter = (int)SpecialEmailFilterTypes.Everyone;
				NWSDataObject.SelectedEmailToAssignFilter = 0;

				// Building and emailing the report runs on the thread pool, keeping the UI thread
				// free during the work.
				await Task.Run(() =>
				{
					SaveAndPrintViewModel.EmailExecute(EmailSpecialFilterTypes.Everyone);
				});
			}
		}

        public ICommand QuickStepSendPublicWitnessingSchedule => new RelayCommand(QuickStepSendPublicWitnessingScheduleExecute);
		private async void QuickStepSendPublicWitnessingScheduleExecute()
        {
			ResetEmailToFilters();

			QuickStepOption = QuickStepOptions.Weeks;
			QuickStepMonthsList.Clear();
			var startDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
			// This window is narrower than the weekly overview: for current month M it holds M+2,
			// M+1, M and M-1, four entries, newest first.
			for (var date = startDate.AddMonths(2); date >= startDate.AddMonths(-1); date = date.AddMonths(-1))
			{
				QuickStepMonthsList.Add(new Month { Date = date, Number = date.Month, Name = date.Date.ToString("MMMM yyyy", NWSDataObject.CongregationLanguageCultureInfo) });
			}

			QuickStepSelectedMonth = QuickStepMonthsList.Where(x => x.Date.Date == new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1)).FirstOrDefault();

			var view = new QuickStepOptionsView { Owner = System.Windows.Application.Current.MainWindow, DataContext = this };
			var result = view.ShowDialog();

			// There is no check for ticked weeks here, unlike the weekly overview, so the report
			// is built with whatever the dialog left.
			if (result == true)
			{
				IsProcessingQuickStep = true;
				// Group-wide recipients are set before the template loads. The report then goes
				// out as a single email, since SendIndividually is false.
				NWSDataObject.SelectedEmailToPersonsFilter = (int)SpecialEmailFilterTypes.AllGroups;
				SaveAndPrintViewModel.SelectedReportType = ReportTypes.PublicWitnessingSchedule;
				SaveAndPrintViewModel.SelectedMonth = QuickStepSelectedMonth;
				SaveAndPrintViewModel.Weeks.Clear();
				foreach (var week in QuickStepWeeks)
				{
					SaveAndPrintViewModel.Weeks.Add(week);
				}
				SaveAndPrintViewModel.SendIndividually = false;
				QuickStepLoadEmailTemplate((int)CategoriesTypes.Congregation, (int)CongregationEmailTemplates.EveryoneInCurrentReport);

                await Task.Run(() =>
                {
					SaveAndPrintViewModel.EmailExecute(EmailSpecialFilterTypes.Everyone);
                });
			}
        }

		public ICommand QuickStepSendCongregationDutyScheduleToThoseWithDuties => new RelayCommand(QuickStepSendCongregationDutyScheduleToThoseWithDutiesExecute);
		private async void QuickStepSendCongregationDutyScheduleToThoseWithDutiesExecute()
		{
			ResetEmailToFilters();

			QuickStepOption = QuickStepOptions.DutiesSchedule;
			QuickStepMonthsList.Clear();
			var startDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
			// Unlike the week-based steps, the list runs forward from the current month: for M it
			// holds M, M+1, M+2 and M+3, oldest first.
			for (var date = startDate; date <= startDate.AddMonths(3); date = date.AddMonths(1))
			{
				QuickStepMonthsList.Add(new Month { Date = date, Number = date.Month, Name = date.Date.ToString("MMMM yyyy", NWSDataObject.CongregationLanguageCultureInfo) });
			}

			// The default range covers the whole list, from the current month to three months
			// ahead. The dialog can narrow it.
			QuickStepSelectedStartMonth = QuickStepMonthsList.FirstOrDefault();
			QuickStepSelectedEndMonth = QuickStepMonthsList.LastOrDefault();

			var view = new QuickStepOptionsView { Owner = System.Windows.Application.Current.MainWindow, DataContext = this };
			var result = view.ShowDialog();

			if (result == true)
			{
				IsProcessingQuickStep = true;
				SaveAndPrintViewModel.SelectedReportType = ReportTypes.DutiesSchedule;
				SaveAndPrintViewModel.SelectedStartMonth = QuickStepSelectedStartMonth;
				SaveAndPrintViewModel.SelectedEndMonth = QuickStepSelectedEndMonth;
				QuickStepLoadEmailTemplate((int)CategoriesTypes.Congregation, (int)CongregationEmailTemplates.EveryoneInCurrentReport);

				await Task.Run(() =>
				{
					// EveryoneInReport sends to the people who appear in the generated schedule
					// rather than to a fixed group.
					SaveAndPrintViewModel.EmailExecute(EmailSpecialFilterTypes.EveryoneInReport);
				});
			}
		}

		public ICommand QuickStepSendCleaningAndGardenCareSchedule => new RelayCommand(QuickStepSendCleaningAndGardenCareScheduleExecute);
		private async void QuickStepSendCleaningAndGardenCareScheduleExecute()
		{
			ResetEmailToFilters();

			QuickStepOption = QuickStepOptions.CleaningGardenCareSchedule;
			QuickStepMonthsList.Clear();
			var startDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
			// Same four-month forward window and default full range as the duty schedule. Only the
			// option and report type differ.
			for (var date = startDate; date <= startDate.AddMonths(3); date = date.AddMonths(1))
			{
				QuickStepMonthsList.Add(new Month { Date = date, Number = date.Month, Name = date.Date.ToString("MMMM yyyy", NWSDataObject.CongregationLanguageCultureInfo) });
			}

			QuickStepSelectedStartMonth = QuickStepMonthsList.FirstOrDefault();
			QuickStepSelectedEndMonth = QuickStepMonthsList.LastOrDefault();

			var view = new QuickStepOptionsView { Owner = System.Windows.Application.Current.MainWindow, DataContext = this };
			var result = view.ShowDialog();

			if (result == true)
			{
				IsProcessingQuickStep = true;
				SaveAndPrintViewModel.SelectedReportType = ReportTypes.CleaningSchedule;
				SaveAndPrintViewModel.SelectedStartMonth = QuickStepSelectedStartMonth;
				SaveAndPrintViewModel.SelectedEndMonth = QuickStepSelectedEndMonth;
				QuickStepLoadEmailTemplate((int)CategoriesTypes.Congregation, (int)CongregationEmailTemplates.EveryoneInCurrentReport);

				await Task.Run(() =>
				{
					SaveAndPrintViewModel.EmailExecute(EmailSpecialFilterTypes.EveryoneInReport);
				});
			}
		}

		public ICommand QuickStepPersonsViewNewPerson => new RelayCommand(QuickStepPersonsViewNewPersonExecute);
        private void QuickStepPersonsViewNewPersonExecute()
        {
			// The persons information view is selected before the persons view, and the new person
			// is only added after both switches.
			SelectPersonsInformationViewExecute();
			SelectPersonsViewExecute(false);

			PersonsViewModel.AddPersonExecute();
		}

		public ICommand QuickStepSendGroupEmergencyContactListToGroupOverseers => new RelayCommand(QuickStepSendGroupEmergencyContactListToGroupOverseersExecute);
		private async void QuickStepSendGroupEmergencyContactListToGroupOverseersExecute()
		{
			ResetEmailToFilters();

			// The report type is set before the dialog opens. QuickStepOption is left as the
			// previous step set it.
			SaveAndPrintViewModel.SelectedReportType = ReportTypes.EmergencyContactList;

			var view = new QuickStepOptionsView { Owner = System.Windows.Application.Current.MainWindow, DataContext = this };
			var result = view.ShowDialog();

			if (result == true)
			{
				IsProcessingQuickStep = true;
				// The list is grouped by family and split per group, with one email for each
				// group.
				SaveAndPrintViewModel.GroupByFamily = true;
				SaveAndPrintViewModel.SeparateByGroup = true;
				SaveAndPrintViewModel.SendIndividually = true;
				// Both selection collections are emptied and SelectedPersonsToPrint is refilled
				// from PersonsListHere, so the report covers that whole list and not an earlier
				// manual selection.
				SaveAndPrintViewModel.SelectedPersonObjects.Clear();
				SaveAndPrintViewModel.SelectedPersonsToPrint.Clear();
				foreach (var person in NWSDataObject.PersonsListHere)
				{
					SaveAndPrintViewModel.SelectedPersonsToPrint.Add(person);
				}
				QuickStepLoadEmailTemplate((int)CategoriesTypes.GroupOverseers, (int)GroupOverseerEmailTemplates.EmergenyContactListWithEmergencyPhoneNumbers);

                await Task.Run(() =>
                {
					SaveAndPrintViewModel.EmailExecute(EmailSpecialFilterTypes.EveryoneInReport);
				});
			}
		}

		public ICommand QuickStepSendCongregationEmergencyContactListToAllElders => new RelayCommand(QuickStepSendCongregationEmergencyContactListToAllEldersExecute);
		private async void QuickStepSendCongregationEmergencyContactListToAllEldersExecute()
		{
			ResetEmailToFilters();

			QuickStepOption = QuickStepOptions.EmergencyContactListCondensed;

			var view = new QuickStepOptionsView { Owner = System.Windows.Application.Current.MainWindow, DataContext = this };
			var result = view.ShowDialog();

			if (result == true)
			{
				IsProcessingQuickStep = true;
				// The dialog's checkbox picks the condensed or the full list. SendIndividually is
				// forced false only for the full list; the condensed branch keeps its previous
				// value.
				if (QuickStepEmergencyContactListCondensed)
				{
					SaveAndPrintViewModel.SelectedReportType = ReportTypes.EmergencyContactListCondensed;
				}
				else
				{
					SaveAndPrintViewModel.SelectedReportType = ReportTypes.EmergencyContactList;
					SaveAndPrintViewModel.SendIndividually = false;
				}
				SaveAndPrintViewModel.GroupByFamily = true;
				// No per-group split here, unlike the group overseer version, so the congregation
				// list is one report.
				SaveAndPrintViewModel.SeparateByGroup = false;
				SaveAndPrintViewModel.SelectedPersonObjects.Clear();
				SaveAndPrintViewModel.SelectedPersonsToPrint.Clear();
				foreach (var person in NWSDataObject.PersonsListHere)
				{
					SaveAndPrintViewModel.SelectedPersonsToPrint.Add(person);
				}
				QuickStepLoadEmailTemplate((int)CategoriesTypes.GroupOverseers, (int)GroupOverseerEmailTemplates.CongregationEmergencyContactList);
				// The persons filter is cleared to 0 after the template loads, and recipients then
				// come from the Elders special filter passed to EmailExecute.
				NWSDataObject.SelectedEmailToPersonsFilter = 0;

				await Task.Run(() =>
				{
					SaveAndPrintViewModel.EmailExecute(EmailSpecialFilterTypes.Elders);
				});
			}
		}

		public ICommand QuickStepSendMissingInformationOrEmergencyContactsToGroupOverseers => new RelayCommand(QuickStepSendMissingInformationOrEmergencyContactsToGroupOverseersExecute);
		/// <summary>
		/// Opens email with no dialog and no report: the recipients come from the ByGroupMembers
		/// filter via AddQuickStepEmails, set just before.
		/// </summary>
		private void QuickStepSendMissingInformationOrEmergencyContactsToGroupOverseersExecute()
		{
			ResetEmailToFilters();
			QuickStepLoadEmailTemplate((int)CategoriesTypes.GroupOverseers, (int)GroupOverseerEmailTemplates.MissingInformationEmergencyContactPhoneNumbers);
			NWSDataObject.SelectedEmailToPersonsFilter = (int)SpecialEmailFilterTypes.ByGroupMembers;
			EmailViewModel.AddQuickStepEmails();
			NavigateEmailExecute();
		}

		public ICommand QuickStepSendPublishersFieldServiceGroup => new RelayCommand(QuickStepSendPublishersFieldServiceGroupExecute);
        private void QuickStepSendPublishersFieldServiceGroupExecute()
        {
			ResetEmailToFilters();

			QuickStepLoadEmailTemplate((int)CategoriesTypes.GroupOverseers, (int)GroupOverseerEmailTemplates.FieldServiceGroup);
			// Only persons whose Privilege is not No are added as To recipients.
			// IsProcessingQuickStep is lowered here although this method never raises it.
			EmailViewModel.AddEmails(NWSDataObject.PersonsListHere.Where(x => x.Privilege != Privilege.No).ToList(), EmailSendTypes.To);
			IsProcessingQuickStep = false;
			NavigateEmailExecute();
		}

        public ICommand QuickStepSendPersonvCard => new RelayCommand<Person>(QuickStepSendPersonvCardExecute);
		/// <summary>
		/// The flag is raised for the background vCard work and lowered before email opens. A
		/// Person parameter is taken from the command's parameter.
		/// </summary>
		private async void QuickStepSendPersonvCardExecute(Person person)
        {
			ResetEmailToFilters();

			IsProcessingQuickStep = true;
            await Task.Run(() =>
            {
				ProcessSendPersonvCard(person);
			});
			IsProcessingQuickStep = false;
            
			NavigateEmailExecute();
        }

        private void ProcessSendPersonvCard(Person person)
        {
			// The returned string is written out as the file's contents. It is not used as a path.
			var emailFilePath = HelperMethods.GetPersonvCard(person);
			// The attachment path joins the attachments folder constant, the display name and .vcf
			// with no separator added, so the constant supplies any trailing separator. A second
			// send for the same display name overwrites the earlier file.
			var emailAttachmentTxt = ProgramConstants.ATTACHMENTS_FOLDER + person.DisplayName + ".vcf";

			File.WriteAllText(emailAttachmentTxt, emailFilePath);

			// Existing recipients are cleared first, so the email starts empty apart from the
			// template and this attachment.
			EmailViewModel.ClearExistingEmails();
			QuickStepLoadEmailTemplate((int)CategoriesTypes.GroupOverseers, (int)GroupOverseerEmailTemplates.PersonvCard);

			// The template's subject is prefixed with the person's name and a space, so the loaded
			// template has to set SubjectText before this line.
			EmailViewModel.SubjectText = person.DisplayName + " " + EmailViewModel.SubjectText;

			// Name carries the file name alone, while FilePath keeps the full written path.
			EmailViewModel.AddEmailAttachments(new EmailAttachment
			{
				Name = Path.GetFileName(emailAttachmentTxt),
				FilePath = emailAttachmentTxt
			});
        }

		public ICommand QuickStepSendMissingReportsListToGroupOverseers => new RelayCommand(QuickStepSendMissingReportsListToGroupOverseersExecute);
		private async void QuickStepSendMissingReportsListToGroupOverseersExecute()
		{
			ResetEmailToFilters();

			var view = new QuickStepOptionsView { Owner = System.Windows.Application.Current.MainWindow, DataContext = this };
			var result = view.ShowDialog();

			if (result == true)
			{
				IsProcessingQuickStep = true;
				SaveAndPrintViewModel.SelectedReportType = ReportTypes.MissingReports;
				SaveAndPrintViewModel.SendIndividually = true;
				// The one-month missing-reports template goes out one email per recipient, since
				// SendIndividually is true, to group members of the report.
				QuickStepLoadEmailTemplate((int)CategoriesTypes.PublishersReports, (int)PublishersReportsEmailTemplates.MissingReportsOneMonthOnly);
				NWSDataObject.SelectedEmailToPersonsFilter = (int)SpecialEmailFilterTypes.ByGroupMembers;

				await Task.Run(() =>
				{
					SaveAndPrintViewModel.EmailExecute(EmailSpecialFilterTypes.EveryoneInReport);
				});
			}
		}

		public ICommand QuickStepSendPublishersReportNotReceivedReminders => new RelayCommand(QuickStepSendPublishersReportNotReceivedRemindersExecute);
        /// <summary>
        /// Raises and lowers IsProcessingQuickStep around synchronous work on the UI thread, then
        /// opens email with publishers whose reports are missing.
        /// </summary>
        private void QuickStepSendPublishersReportNotReceivedRemindersExecute()
        {
			ResetEmailToFilters();
			IsProcessingQuickStep = true;
			QuickStepLoadEmailTemplate((int)CategoriesTypes.PublishersReports, (int)PublishersReportsEmailTemplates.ReportsNotReceivedReminder);
			// The filter is set on EmailViewModel itself, not on NWSDataObject, and it must be in
			// place before AddQuickStepEmails reads recipients.
			EmailViewModel.SelectedSpecialEmailFilter = (int)SpecialEmailFilterTypes.PublishersWithReportsMissing;
			EmailViewModel.AddQuickStepEmails();
			IsProcessingQuickStep = false;
			NavigateEmailExecute();
		}

        public ICommand QuickStepSendFieldServiceGroupReportNotReceivedReminders => new RelayCommand(QuickStepSendFieldServiceGroupReportNotReceivedRemindersExecute);
        private void QuickStepSendFieldServiceGroupReportNotReceivedRemindersExecute()
        {
			ResetEmailToFilters();

			IsProcessingQuickStep = true;
			QuickStepLoadEmailTemplate((int)CategoriesTypes.PublishersReports, (int)PublishersReportsEmailTemplates.ReportsNotReceivedReminder);
			EmailViewModel.SelectedSpecialEmailFilter = (int)SpecialEmailFilterTypes.PublishersWithReportsMissing;

			// The current user is found by matching the shared person ID from settings. If there
			// is no match, the group selection is left unchanged.
			var me = NWSDataObject.PersonsList.FirstOrDefault(x => x.PersonID == NWSDataObject.Settings.SharedPersonID);
			if (me != null)
			{
				// The index is looked up in the list that includes an All entry. It is stored only
				// when found (0 or more); FindIndex returns -1 when no group matches.
				var index = NWSDataObject.FieldServiceGroupsListWithAll.FindIndex(x => x.ID == me.FieldServiceGroupID);
				if (index >= 0)
				{
					NWSDataObject.SelectedGroupIndex = index;
				}
			}

			// Recipients are added after the group index is set, so the chosen group is in place
			// when AddQuickStepEmails runs.
			EmailViewModel.AddQuickStepEmails();
			IsProcessingQuickStep = false;
			NavigateEmailExecute();
		}
        /// <summary>
        /// Bound to its own Execute method, in the same pattern as the other quick-step commands.
        /// </summary>
        public ICommand QuickStepSendFieldServiceCollectionToGroupOverseers => new RelayCommand(QuickStepSendFieldServiceCollectionToGroupOverseersExecute);
        #endregion

        #endregion
    }
}
