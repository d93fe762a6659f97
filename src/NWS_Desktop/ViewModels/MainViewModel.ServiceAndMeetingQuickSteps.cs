/*
 * Runs one-click quick steps that email service, meeting and territory reports or reminders to
 * preset groups of people, and one that creates a service overseer visit event. Most report quick
 * steps follow the same path. They reset the email filters, set QuickStepOption and fill
 * QuickStepMonthsList so the shared QuickStepOptionsView (bound to this view model) shows the
 * right choices, then on OK copy those choices into SaveAndPrintViewModel, load an email template
 * and run SaveAndPrintViewModel.EmailExecute on a background task. Reminder quick steps instead
 * set EmailViewModel.SelectedSpecialEmailFilter, build messages with
 * EmailViewModel.AddQuickStepEmails on the UI thread and then navigate to the email view. The
 * months list, selected month, weeks and option fields are shared by every quick step, so the
 * month-based ones rebuild the list before the dialog opens.
 */
using MicroMvvm;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NWS_Desktop.CustomControls.PageNavPanel;
using NWS_Desktop.Models;
using NWS_Desktop.Models.Firebase_Objects;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Utilities;
using NWS_Desktop.ViewModels.CongregationViewModels;
using NWS_Desktop.ViewModels.MeDataViewModels;
using NWS_Desktop.ViewModels.PersonsViewModels;
using NWS_Desktop.ViewModels.PrintingViewModels;
using NWS_Desktop.ViewModels.ScriptureViewModels;
using NWS_Desktop.ViewModels.SettingsViewModels;
using NWS_Desktop.Views.MaintenanceViews;
using NWS_Desktop.Views.MeViews;
using NWS_Desktop.Views.OtherViews;
using NWS_Desktop.Views.PersonsViews;
using NWS_Desktop.Views.PrintViews;
using NWS_Desktop.Views.SettingsViews;
using Spire.Doc.Collections;
using Spire.Doc.Documents;
using Spire.Doc.Fields.Shapes;
using System;
using System.Data;
using System.Linq;
using System.Windows.Input;

namespace NWS_Desktop.ViewModels
{
    partial class MainViewModel : ObservableObject
    {
        #region Quick Stuff
        /// <summary>
        /// Offers the current month and the six before it, then on OK sets up the group collection
        /// report for the chosen month and sends it on a background task.
        /// </summary>
        async void QuickStepSendFieldServiceCollectionToGroupOverseersExecute()
        {
            // Clear filters
            ResetEmailToFilters();

            // Load options for processing the report
            QuickStepOption = QuickStepOptions.FieldServiceReportCollection;

            // Populate the months list
            QuickStepMonthsList.Clear();
            // Anchoring on day 1 keeps AddMonths from clamping to the last day of a shorter month,
            // so every step lands on a month start.
            var date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);

            // The bound is the first of the current month minus six months, so the loop yields
            // seven entries, newest first: the current month, then six earlier ones.
            while (date >= new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-6))
            {
                // The name is formatted with the congregation's culture, so month names follow the
                // congregation language rather than the machine locale.
                QuickStepMonthsList.Add(new Month { Date = date, Number = date.Month, Name = date.Date.ToString("MMMM yyyy", NWSDataObject.CongregationLanguageCultureInfo) });
                date = date.AddMonths(-1);
            }

            // Set the initial values
            if (QuickStepMonthsList.Count > 1)
            {
                // The list always holds seven entries here, so the newest entry, the current
                // month, becomes the default choice.
                QuickStepSelectedMonth = QuickStepMonthsList.FirstOrDefault();
            }

            // Load the options UI
            var result = new QuickStepOptionsView
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();

            // Begin processing the report
            if (result == true)
            {
                // Raised only after the user confirms the dialog; cancelling leaves it untouched
                // and sends nothing.
                IsProcessingQuickStep = true;

                SaveAndPrintViewModel.SelectedReportType = ReportTypes.GroupFieldServiceReportsCollection;
                SaveAndPrintViewModel.SelectedMonth = QuickStepSelectedMonth;
                SaveAndPrintViewModel.SendIndividually = true;

                // The two numbers are passed to QuickStepLoadEmailTemplate as they stand, before
                // the send begins.
                QuickStepLoadEmailTemplate(4, 3);

                // Begin sending reports via email
                await System.Threading.Tasks.Task.Run(() =>
                {
                    // EmailExecute runs on a thread-pool thread through Task.Run, so the UI thread
                    // is not blocked while reports are built and mailed.
                    SaveAndPrintViewModel.EmailExecute(EmailSpecialFilterTypes.EveryoneInReport);
                });
            }
        }
        /// <summary>
        /// Each read of this property builds a fresh RelayCommand around the matching Execute
        /// method; every quick step command below follows the same pattern.
        /// </summary>
        public ICommand QuickStepSendGroupFieldServiceSummaryToGroupOverseers
        {
            get { return new RelayCommand(QuickStepSendGroupFieldServiceSummaryToGroupOverseersExecute); }
        }
        /// <summary>
        /// Offers the six months before the current one and, on OK, emails a one-month publishers'
        /// summary, separated by group and covering every active person.
        /// </summary>
        async void QuickStepSendGroupFieldServiceSummaryToGroupOverseersExecute()
        {
            // Clear filters
            ResetEmailToFilters();

            // Load options for processing the report
            QuickStepOption = QuickStepOptions.Month;

            // Populate the months list
            QuickStepMonthsList.Clear();
            // Starting one month back leaves out the current month. With the same six-month lower
            // bound, the list has six entries, newest first, so the First() call below always
            // finds an entry and picks the previous month.
            var date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-1);

            while (date >= new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-6))
            {
                QuickStepMonthsList.Add(new Month { Date = date, Number = date.Month, Name = date.Date.ToString("MMMM yyyy", NWSDataObject.CongregationLanguageCultureInfo) });
                date = date.AddMonths(-1);
            }

            // Set the initial values
            QuickStepSelectedMonth = QuickStepMonthsList.First();

            // Load the options UI
            var result = new QuickStepOptionsView
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();

            // Begin processing the report
            if (result == true)
            {
                IsProcessingQuickStep = true;

                SaveAndPrintViewModel.SelectedReportType = ReportTypes.PublishersFieldServiceSummary;
                // The chained assignment gives start and end the same month, so the summary range
                // is exactly one month.
                SaveAndPrintViewModel.SelectedStartMonth = SaveAndPrintViewModel.SelectedEndMonth = QuickStepSelectedMonth;
                SaveAndPrintViewModel.SeparateByGroup = true;
                SaveAndPrintViewModel.SendIndividually = true;
                // Both selection lists are emptied first, so people chosen in an earlier print run
                // are not mixed with the list built next.
                SaveAndPrintViewModel.SelectedPersonObjects.Clear();
                SaveAndPrintViewModel.SelectedPersonsToPrint.Clear();
                // Every active person is added, so the summary is not limited to a manual
                // selection.
                foreach (var person in NWSDataObject.PersonsListActive)
                {
                    SaveAndPrintViewModel.SelectedPersonsToPrint.Add(person);
                }

                // Loaded after the report settings and before the background send.
                QuickStepLoadEmailTemplate(4, 5);

                // Begin sending reports via email
                await System.Threading.Tasks.Task.Run(() =>
                {
                    SaveAndPrintViewModel.EmailExecute(EmailSpecialFilterTypes.EveryoneInReport);
                });
            }
        }
        public ICommand QuickStepSendCongregationFieldServiceSummaryToAllElders
        {
            get { return new RelayCommand(QuickStepSendCongregationFieldServiceSummaryToAllEldersExecute); }
        }
        /// <summary>
        /// Uses the same six-month list as the group summary, then emails the congregation summary
        /// with graphs for the chosen month.
        /// </summary>
        async void QuickStepSendCongregationFieldServiceSummaryToAllEldersExecute()
        {
            // Clear filters
            ResetEmailToFilters();

            // Load options for processing the report
            QuickStepOption = QuickStepOptions.Month;

            // Populate the months list
            QuickStepMonthsList.Clear();
            // As in the group summary, the list runs from the previous month back six months. That
            // gives six entries, and the first one, the previous month, becomes the default.
            var date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-1);

            while (date >= new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-6))
            {
                QuickStepMonthsList.Add(new Month { Date = date, Number = date.Month, Name = date.Date.ToString("MMMM yyyy", NWSDataObject.CongregationLanguageCultureInfo) });
                date = date.AddMonths(-1);
            }

            // Set the initial values
            QuickStepSelectedMonth = QuickStepMonthsList.First();

            // Load the options UI
            var result = new QuickStepOptionsView
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();

            // Begin processing the report
            if (result == true)
            {
                IsProcessingQuickStep = true;

                SaveAndPrintViewModel.SelectedReportType = ReportTypes.CongregationFieldServiceSummary;
                SaveAndPrintViewModel.SelectedMonth = QuickStepSelectedMonth;
                // Graphs are switched on for this report before the email is built.
                SaveAndPrintViewModel.IncludeGraphs = true;

                QuickStepLoadEmailTemplate(4, 6);

                // The preset person filter is set on the shared data object before the send. This
                // send uses the Everyone special filter rather than EveryoneInReport.
                NWSDataObject.SelectedEmailToPersonsFilter = 8;

                // Begin sending reports via email
                await System.Threading.Tasks.Task.Run(() =>
                {
                    // Runs off the UI thread like the other report sends.
                    SaveAndPrintViewModel.EmailExecute(EmailSpecialFilterTypes.Everyone);
                });
            }
        }
        public ICommand QuickStepCreateServiceOverseerVisitEvent
        {
            get { return new RelayCommand(QuickStepCreateServiceOverseerVisitEventExecute); }
        }
        /// <summary>
        /// Sends no email. It creates a visit event tied to a field service group, saves it and
        /// opens it on the congregation events page.
        /// </summary>
        void QuickStepCreateServiceOverseerVisitEventExecute()
        {
            // Check to make sure there is at least one group
            if (NWSDataObject.FieldServiceGroupsList.Count == 0)
            {
                // With no groups, an error dialog is shown and the method stops, because the new
                // event needs a group ID; the dialog's result is not used.
                var result = new CustomErrorSmallView(NWSDataObject.ProgramUI.NoGroupsMessage, "")
                {
                    Owner = System.Windows.Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog();

                // Returning here means the FirstOrDefault() call below always finds a group, so
                // reading its ID is not done on null. The event is attached to the first group in
                // the list and selected on CongregationEventsViewModel before navigation, so the
                // events page opens on it.
                return;
            }

            // Create a new quick event
            var congregationEvent = new CongregationEvent
            {
                ID = NWSDataObject.CongregationEventsNextID(),
                Type = EventTypes.ServiceOverseerVisit,
                Name = NWSDataObject.CongregationLanguageUI.ServiceOverseerVisit,
                FieldServiceGroupID = NWSDataObject.FieldServiceGroupsList.FirstOrDefault().ID
            };

            // Save the event
            NWSDataObject.AddUpdateCongregationEvent(congregationEvent, false);

            // Trigger the congregation event page to load the new event
            CongregationEventsViewModel.SelectedCongregationEvent = congregationEvent;

            // Send the user there
            SelectCongregationEventsViewExecute(false);
        }
        public ICommand QuickStepSendChairmanOutlinesToChairmen
        {
            get { return new RelayCommand(QuickStepSendChairmanOutlinesToChairmenExecute); }
        }
        /// <summary>
        /// Offers a window from four months ahead back to last month. On OK with at least one week
        /// ticked, it emails chairman outlines for the chosen weeks.
        /// </summary>
        async void QuickStepSendChairmanOutlinesToChairmenExecute()
        {
            // Clear filters
            ResetEmailToFilters();

            // Load options for processing the report
            QuickStepOption = QuickStepOptions.Weeks;

            // Populate the months list
            QuickStepMonthsList.Clear();
            // Starts four months ahead and stops one month back, giving six entries, latest first.
            // Because the six months are consecutive, each month number appears once, so the
            // default pick by the current month's number finds exactly the current month.
            var date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(4);

            while (date >= new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-1))
            {
                // Same culture-based month name as the other lists.
                QuickStepMonthsList.Add(new Month { Date = date, Number = date.Month, Name = date.Date.ToString("MMMM yyyy", NWSDataObject.CongregationLanguageCultureInfo) });
                date = date.AddMonths(-1);
            }

            // Set the initial values
            QuickStepSelectedMonth = QuickStepMonthsList.Where(x => x.Number == DateTime.Now.Month).FirstOrDefault();

            // Load the options UI
            var result = new QuickStepOptionsView
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();

            // Begin processing the report
            if (result == true)
            {
                // Check to make sure a week has been selected
                if (QuickStepWeeks.Count(x => x.IsSelected) == 0) { return; }

                // Reached only when at least one week is ticked; an OK with no weeks returns
                // before any processing state is set.
                IsProcessingQuickStep = true;

                SaveAndPrintViewModel.SelectedReportType = ReportTypes.ChairmanOutline;
                SaveAndPrintViewModel.SelectedMonth = QuickStepSelectedMonth;
                // Weeks left over from an earlier run are removed before this run's weeks are
                // added.
                SaveAndPrintViewModel.Weeks.Clear();
                // Every week from QuickStepWeeks is added, ticked or not, so the selection flags
                // travel with the weeks.
                foreach (var week in QuickStepWeeks) { SaveAndPrintViewModel.Weeks.Add(week); }
                SaveAndPrintViewModel.SendIndividually = true;

                // Of the quick steps here, only this one clears earlier emails from EmailViewModel
                // before loading its template.
                EmailViewModel.ClearExistingEmails();
                QuickStepLoadEmailTemplate(2, 1);

                // Begin sending reports via email
                await System.Threading.Tasks.Task.Run(() =>
                {
                    // Runs the send on a background task once the weeks and template are set.
                    SaveAndPrintViewModel.EmailExecute(EmailSpecialFilterTypes.EveryoneInReport);
                });
            }
        }
        public ICommand QuickStepSendAssignmentSlipsToStudents
        {
            get { return new RelayCommand(QuickStepSendAssignmentSlipsToStudentsExecute); }
        }
        /// <summary>
        /// Same month window and week check as the chairman outlines, but it sends assignment slips
        /// and picks a slip template by name.
        /// </summary>
        async void QuickStepSendAssignmentSlipsToStudentsExecute()
        {
            // Clear filters
            ResetEmailToFilters();

            // Load options for processing the report
            QuickStepOption = QuickStepOptions.AssignmentSlips;

            // Populate the months list
            QuickStepMonthsList.Clear();
            // Six entries from four months ahead down to last month, with the current month
            // preselected by its number.
            var date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(4);

            while (date >= new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-1))
            {
                QuickStepMonthsList.Add(new Month { Date = date, Number = date.Month, Name = date.Date.ToString("MMMM yyyy", NWSDataObject.CongregationLanguageCultureInfo) });
                date = date.AddMonths(-1);
            }

            // Set the initial values
            QuickStepSelectedMonth = QuickStepMonthsList.Where(x => x.Number == DateTime.Now.Month).FirstOrDefault();

            // Load the options UI
            var result = new QuickStepOptionsView
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();

            // Begin processing the report
            if (result == true)
            {
                // Check to make sure a week has been selected
                if (QuickStepWeeks.Count(x => x.IsSelected) == 0) { return; }

                // Set only when at least one week is ticked.
                IsProcessingQuickStep = true;

                SaveAndPrintViewModel.SelectedReportType = ReportTypes.AssignmentSlips;
                SaveAndPrintViewModel.SelectedMonth = QuickStepSelectedMonth;
                SaveAndPrintViewModel.Weeks.Clear();
                // All weeks are added with their IsSelected flags, as for the chairman outlines.
                foreach (var week in QuickStepWeeks) { SaveAndPrintViewModel.Weeks.Add(week); }
                SaveAndPrintViewModel.SendIndividually = true;

                // The template is looked up by exact name. If no template has that name,
                // FirstOrDefault yields null and SelectedTemplate receives null.
                SaveAndPrintViewModel.SelectedTemplate = NWSDataObject.Templates.FirstOrDefault(x => x.Name == "S-89 (1 per page)");

                QuickStepLoadEmailTemplate(2, 2);

                // Begin sending reports via email
                await System.Threading.Tasks.Task.Run(() =>
                {
                    SaveAndPrintViewModel.EmailExecute(EmailSpecialFilterTypes.EveryoneInReport);
                });
            }
        }
        public ICommand QuickStepSendSchoolWorksheetsToChairmenAndAuxiliaryCounselors
        {
            get { return new RelayCommand(QuickStepSendSchoolWorksheetsToChairmenAndAuxiliaryCounselorsExecute); }
        }
        /// <summary>
        /// Same flow as the chairman outlines for school worksheets; only the report type and
        /// template numbers differ, and earlier emails are not cleared.
        /// </summary>
        async void QuickStepSendSchoolWorksheetsToChairmenAndAuxiliaryCounselorsExecute()
        {
            // Clear filters
            ResetEmailToFilters();

            // Load options for processing the report
            QuickStepOption = QuickStepOptions.Weeks;

            // Populate the months list
            QuickStepMonthsList.Clear();
            // Same six-month window and current-month default as the other weekly quick steps.
            var date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(4);

            while (date >= new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-1))
            {
                QuickStepMonthsList.Add(new Month { Date = date, Number = date.Month, Name = date.Date.ToString("MMMM yyyy", NWSDataObject.CongregationLanguageCultureInfo) });
                date = date.AddMonths(-1);
            }

            // Set the initial values
            QuickStepSelectedMonth = QuickStepMonthsList.Where(x => x.Number == DateTime.Now.Month).FirstOrDefault();

            // Load the options UI
            var result = new QuickStepOptionsView
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();

            // Begin processing the report
            if (result == true)
            {
                // Check to make sure a week has been selected
                if (QuickStepWeeks.Count(x => x.IsSelected) == 0) { return; }

                // Set only after the dialog is confirmed and at least one week is ticked.
                IsProcessingQuickStep = true;

                SaveAndPrintViewModel.SelectedReportType = ReportTypes.SchoolWorksheets;
                SaveAndPrintViewModel.SelectedMonth = QuickStepSelectedMonth;
                SaveAndPrintViewModel.Weeks.Clear();
                // Weeks are added ticked or not, as in the other weekly quick steps.
                foreach (var week in QuickStepWeeks) { SaveAndPrintViewModel.Weeks.Add(week); }
                SaveAndPrintViewModel.SendIndividually = true;

                QuickStepLoadEmailTemplate(2, 3);

                // Begin sending reports via email
                await System.Threading.Tasks.Task.Run(() =>
                {
                    SaveAndPrintViewModel.EmailExecute(EmailSpecialFilterTypes.EveryoneInReport);
                });
            }
        }
        public ICommand QuickStepSendAssignedTerritoriesToGroupOverseers
        {
            get { return new RelayCommand(QuickStepSendAssignedTerritoriesToGroupOverseersExecute); }
        }
        /// <summary>
        /// Has no options dialog. It checks that some territory is assigned, then emails the
        /// assigned-territories report.
        /// </summary>
        async void QuickStepSendAssignedTerritoriesToGroupOverseersExecute()
        {
            // Clear filters
            ResetEmailToFilters();

            // Check that there are territories assigned
            if (NWSDataObject.TerritoriesList.Count(x => NWSDataObject.GetTerritoryDateAssigned(x.ID, true) != null) == 0)
            {
                // The count above keeps territories whose assigned-date lookup is not null. When
                // none qualify, the error dialog is shown through the dispatcher so it runs on the
                // UI thread.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    var result = new CustomErrorSmallView("No Assigned Territories", "")
                    {
                        Owner = System.Windows.Application.Current.MainWindow,
                        DataContext = this
                    }.ShowDialog();
                }));

                // Returns before IsProcessingQuickStep is set or anything is sent.
                return;
            }

            // Begin processing the report
            IsProcessingQuickStep = true;

            SaveAndPrintViewModel.SelectedReportType = ReportTypes.TerritoriesAssigned;
            SaveAndPrintViewModel.SendIndividually = true;

            // Template is loaded before the background send, as in the other report quick steps.
            QuickStepLoadEmailTemplate(5, 1);

            // Begin sending reports via email
            await System.Threading.Tasks.Task.Run(() =>
            {
                SaveAndPrintViewModel.EmailExecute(EmailSpecialFilterTypes.EveryoneInReport);
            });
        }
        public ICommand QuickStepSendOverdueTerritoriesReminder
        {
            get { return new RelayCommand(QuickStepSendOverdueTerritoriesReminderExecute); }
        }
        /// <summary>
        /// Runs synchronously with no dialog. It loads a template, picks special filter 9, has
        /// EmailViewModel build the emails and then navigates to the email view.
        /// </summary>
        void QuickStepSendOverdueTerritoriesReminderExecute()
        {
            // Clear filters
            ResetEmailToFilters();

            // Load email template
            QuickStepLoadEmailTemplate(5, 2);

            // Load emails
            EmailViewModel.SelectedSpecialEmailFilter = 9;
            // Called after the template and filter are set, so both are in place when the emails
            // are built.
            EmailViewModel.AddQuickStepEmails();
            NavigateEmailExecute();
        }
        public ICommand QuickStepSendTerritoryCoverageToAllElders
        {
            get { return new RelayCommand(QuickStepSendTerritoryCoverageToAllEldersExecute); }
        }
        /// <summary>
        /// No dialog. It emails the territory coverage report with graphs, using the same preset
        /// person filter and Everyone filter as the congregation summary.
        /// </summary>
        async void QuickStepSendTerritoryCoverageToAllEldersExecute()
        {
            // Clear filters
            ResetEmailToFilters();

            // Begin processing the report
            IsProcessingQuickStep = true;

            SaveAndPrintViewModel.SelectedReportType = ReportTypes.TerritoryCoverage;
            SaveAndPrintViewModel.IncludeGraphs = true;

            QuickStepLoadEmailTemplate(5, 3);

            // Set on the shared data object before the background send reads it.
            NWSDataObject.SelectedEmailToPersonsFilter = 8;

            // Begin sending reports via email
            await System.Threading.Tasks.Task.Run(() =>
            {
                SaveAndPrintViewModel.EmailExecute(EmailSpecialFilterTypes.Everyone);
            });
        }
        public ICommand QuickStepSendLifeAndMinistryMeetingAssignmentReminders
        {
            get { return new RelayCommand(QuickStepSendLifeAndMinistryMeetingAssignmentRemindersExecute); }
        }
        /// <summary>
        /// Asks which reminder type to send, maps the choice to a template and special filter,
        /// builds the emails on the UI thread and opens the email view.
        /// </summary>
        void QuickStepSendLifeAndMinistryMeetingAssignmentRemindersExecute()
        {
            // Clear filters
            ResetEmailToFilters();

            // Load options for generating the reminder
            QuickStepOption = QuickStepOptions.CLMReminders;

            // Load the options UI
            var result = new QuickStepOptionsView
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();

            if (result == true)
            {
                IsProcessingQuickStep = true;

                // Types 0, 1 and 2 pick templates (1,1), (1,2) and (1,3) with special filters 2, 3
                // and 4. Any other value loads no template and leaves the filter as it was, but
                // emails are still built.
                if (QuickStepSelectedQuickStepCLMReminderType == 0)
                {
                    QuickStepLoadEmailTemplate(1, 1);

                    EmailViewModel.SelectedSpecialEmailFilter = 2;
                }
                else if (QuickStepSelectedQuickStepCLMReminderType == 1)
                {
                    QuickStepLoadEmailTemplate(1, 2);

                    EmailViewModel.SelectedSpecialEmailFilter = 3;
                }
                else if (QuickStepSelectedQuickStepCLMReminderType == 2)
                {
                    QuickStepLoadEmailTemplate(1, 3);

                    EmailViewModel.SelectedSpecialEmailFilter = 4;
                }

                // Runs after the branch above, so it uses whichever template and filter the branch
                // set.
                EmailViewModel.AddQuickStepEmails();

                // Cleared here because the work above ran synchronously and is finished before
                // navigation.
                IsProcessingQuickStep = false;

                NavigateEmailExecute();
            }
        }
        public ICommand QuickStepSendWeekendMeetingAssignmentReminders
        {
            get { return new RelayCommand(QuickStepSendWeekendMeetingAssignmentRemindersExecute); }
        }
        /// <summary>
        /// Uses the Period options dialog, then template (1,4) with special filter 5.
        /// </summary>
        void QuickStepSendWeekendMeetingAssignmentRemindersExecute()
        {
            // Clear filters
            ResetEmailToFilters();

            // Load options for generating the reminder
            QuickStepOption = QuickStepOptions.Period;

            // Load the options UI
            var result = new QuickStepOptionsView
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();

            if (result == true)
            {
                IsProcessingQuickStep = true;

                QuickStepLoadEmailTemplate(1, 4);

                EmailViewModel.SelectedSpecialEmailFilter = 5;
                EmailViewModel.AddQuickStepEmails();

                // Cleared after the synchronous build and before switching views.
                IsProcessingQuickStep = false;
                NavigateEmailExecute();
            }
        }
        public ICommand QuickStepSendFieldServiceAssignmentReminders
        {
            get { return new RelayCommand(QuickStepSendFieldServiceAssignmentRemindersExecute); }
        }
        /// <summary>
        /// Same Period dialog as the weekend reminders, with template (1,5) and special filter 6.
        /// </summary>
        void QuickStepSendFieldServiceAssignmentRemindersExecute()
        {
            // Clear filters
            ResetEmailToFilters();

            // Load options for generating the reminder
            QuickStepOption = QuickStepOptions.Period;

            // Load the options UI
            var result = new QuickStepOptionsView
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();

            if (result == true)
            {
                IsProcessingQuickStep = true;

                QuickStepLoadEmailTemplate(1, 5);

                // The person and assignment filters on the data object are set to 0 before filter
                // 6 is applied. The other reminder quick steps leave these filters as
                // ResetEmailToFilters set them.
                NWSDataObject.SelectedEmailToPersonsFilter = 0;
                NWSDataObject.SelectedEmailToAssignFilter = 0;

                EmailViewModel.SelectedSpecialEmailFilter = 6;
                EmailViewModel.AddQuickStepEmails();

                // Cleared once the emails are built, before navigation.
                IsProcessingQuickStep = false;
                NavigateEmailExecute();
            }
        }
        public ICommand QuickStepSendCongregationDutiesReminders
        {
            get { return new RelayCommand(QuickStepSendCongregationDutiesRemindersExecute); }
        }
        /// <summary>
        /// Same Period dialog flow, with template (1,6) and special filter 7.
        /// </summary>
        void QuickStepSendCongregationDutiesRemindersExecute()
        {
            // Clear filters
            ResetEmailToFilters();

            // Load options for generating the reminder
            QuickStepOption = QuickStepOptions.Period;

            // Load the options UI
            var result = new QuickStepOptionsView
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();

            if (result == true)
            {
                IsProcessingQuickStep = true;

                QuickStepLoadEmailTemplate(1, 6);

                EmailViewModel.SelectedSpecialEmailFilter = 7;
                EmailViewModel.AddQuickStepEmails();

                // Cleared after the synchronous build, as in the other reminder quick steps.
                IsProcessingQuickStep = false;
                NavigateEmailExecute();
            }
        }
        /// <summary>
        /// Returns a new RelayCommand on every read, bound to
        /// QuickStepSendUpcomingMaintenanceTasksExecute.
        /// </summary>
        public ICommand QuickStepSendUpcomingMaintenanceTasks
        {
            get { return new RelayCommand(QuickStepSendUpcomingMaintenanceTasksExecute); }
        }
        #endregion
    }
}
