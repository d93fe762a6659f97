/*
 * Adds to ReportViewModel the predicates and selectors that filter report months, service weeks
 * and years, people, events and reports, along with small holder classes that carry values into
 * those callbacks, and the PDF preview action. The month predicates compare only the date part of
 * an item against a month computed from the current clock or from a captured report's date.
 * PreviewReport checks the request, builds a uniquely suffixed PDF path, waits for
 * RequestConfirmationAsync, and then either opens the file through the shell or shows an error on
 * the dispatcher.
 */
using FontAwesome5;
using FontAwesome6;
using LiveCharts;
using LiveCharts.Wpf;
using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;

namespace PublicSpeakerSharing
{
    internal sealed partial class ReportViewModel : ObservableObject
    {
        private sealed partial class DelegateCache
        {
            /// <summary>
            /// Matches only the first of August in the current calendar year, so the result changes
            /// when the year turns; any time of day on the month's date is dropped before
            /// comparing.
            /// </summary>
            internal bool IsAugustOfCurrentYear(ReportMonth a)
            {
                DateTime date1 = a.Date;
                DateTime date2 = date1.Date;
                date1 = DateTime.Now;
                date1 = new DateTime(date1.Year, 8, 1);
                return date2 == date1.Date;
            }
            /// <summary>
            /// The target is the first day of the month six months back, with its year taken from
            /// the same shifted date, so the lookback crosses year boundaries correctly: run in
            /// March, AddMonths(-6) lands in September of the previous year, and only the first of
            /// that September matches.
            /// </summary>
            internal bool IsSixMonthsAgo(ReportMonth a)
            {
                DateTime date1 = a.Date;
                DateTime date2 = date1.Date;
                date1 = DateTime.Now;
                date1 = date1.AddMonths(-6);
                int year = date1.Year;
                date1 = DateTime.Now;
                date1 = date1.AddMonths(-6);
                date1 = new DateTime(year, date1.Month, 1);
                return date2 == date1.Date;
            }
            /// <summary>
            /// Matches the first day of the current month; a ReportMonth stored on any other day of
            /// the month does not match.
            /// </summary>
            internal bool IsCurrentMonth(ReportMonth a)
            {
                DateTime date1 = a.Date;
                DateTime date2 = date1.Date;
                date1 = DateTime.Now;
                int year = date1.Year;
                date1 = DateTime.Now;
                date1 = new DateTime(year, date1.Month, 1);
                return date2 == date1.Date;
            }
            internal bool IsCurrentMonthAgain(ReportMonth a)
            {
                DateTime date1 = a.Date;
                DateTime date2 = date1.Date;
                date1 = DateTime.Now;
                int year = date1.Year;
                date1 = DateTime.Now;
                date1 = new DateTime(year, date1.Month, 1);
                return date2 == date1.Date;
            }
            /// <summary>
            /// Year and month both come from now plus two months, so running in November targets
            /// the first of January of the next year.
            /// </summary>
            internal bool IsTwoMonthsAhead(ReportMonth a)
            {
                DateTime date1 = a.Date;
                DateTime date2 = date1.Date;
                date1 = DateTime.Now;
                date1 = date1.AddMonths(2);
                int year = date1.Year;
                date1 = DateTime.Now;
                date1 = date1.AddMonths(2);
                date1 = new DateTime(year, date1.Month, 1);
                return date2 == date1.Date;
            }
            internal bool IsCurrentMonthThird(ReportMonth a)
            {
                DateTime date1 = a.Date;
                DateTime date2 = date1.Date;
                date1 = DateTime.Now;
                int year = date1.Year;
                date1 = DateTime.Now;
                date1 = new DateTime(year, date1.Month, 1);
                return date2 == date1.Date;
            }
            /// <summary>
            /// Running in December gives a target of the first of January of the next year, because
            /// the year is read from the shifted date rather than from today.
            /// </summary>
            internal bool IsNextMonth(ReportMonth a)
            {
                DateTime date1 = a.Date;
                DateTime date2 = date1.Date;
                date1 = DateTime.Now;
                date1 = date1.AddMonths(1);
                int year = date1.Year;
                date1 = DateTime.Now;
                date1 = date1.AddMonths(1);
                date1 = new DateTime(year, date1.Month, 1);
                return date2 == date1.Date;
            }
            internal bool IsCurrentMonthFourth(ReportMonth a)
            {
                DateTime date1 = a.Date;
                DateTime date2 = date1.Date;
                date1 = DateTime.Now;
                int year = date1.Year;
                date1 = DateTime.Now;
                date1 = new DateTime(year, date1.Month, 1);
                return date2 == date1.Date;
            }
            /// <summary>
            /// Year and month both come from now plus five months, so running in September targets
            /// the first of February of the next year.
            /// </summary>
            internal bool IsFiveMonthsAhead(ReportMonth a)
            {
                DateTime date1 = a.Date;
                DateTime date2 = date1.Date;
                date1 = DateTime.Now;
                date1 = date1.AddMonths(5);
                int year = date1.Year;
                date1 = DateTime.Now;
                date1 = date1.AddMonths(5);
                date1 = new DateTime(year, date1.Month, 1);
                return date2 == date1.Date;
            }
            /// <summary>
            /// Events with no start date never match. Otherwise the start date must fall on or
            /// after the date seven days ago, with future events included, and the event type must
            /// be CircuitOverseer; for example, an event that started eight days ago is rejected.
            /// </summary>
            internal bool IsRecentCircuitOverseerEvent(CongregationEvent a)
            {
                if (a.StartDate.HasValue)
                {
                    DateTime date1 = a.StartDate.Value;
                    DateTime date2 = date1.Date;
                    date1 = DateTime.Now;
                    date1 = date1.AddDays(-7.0);
                    if (date2 >= date1.Date)
                        return a.Type == EventTypes.CircuitOverseer;
                }
                return false;
            }
            internal bool IsDatedItemSelected1(ServiceWeek a)
            {
                return a.IsSelected;
            }
            internal bool IsNumberedItemSelected1(ServiceYear a)
            {
                return a.IsSelected;
            }
            internal bool IsNumberedItemSelected2(ServiceYear a)
            {
                return a.IsSelected;
            }
            internal bool IsNumberedItemSelected3(ServiceYear a)
            {
                return a.IsSelected;
            }
            internal bool IsNumberedItemSelected4(ServiceYear a)
            {
                return a.IsSelected;
            }
            internal string GetReverseFullName(Person a)
            {
                return a.FullNameReverse;
            }
            internal bool IsNumberedItemSelected5(ServiceYear a)
            {
                return a.IsSelected;
            }
            internal bool IsDatedItemSelected2(ServiceWeek a)
            {
                return a.IsSelected;
            }
            internal bool IsDatedItemSelected3(ServiceWeek a)
            {
                return a.IsSelected;
            }
            internal bool IsDatedItemSelected4(ServiceWeek a)
            {
                return a.IsSelected;
            }
            internal bool IsDatedItemSelected5(ServiceWeek a)
            {
                return a.IsSelected;
            }
            internal DateTime GetDatedItemDate1(ServiceWeek a)
            {
                return a.Date;
            }
            internal bool IsDatedItemSelected6(ServiceWeek a)
            {
                return a.IsSelected;
            }
            internal bool IsDatedItemSelected7(ServiceWeek a)
            {
                return a.IsSelected;
            }
            internal DateTime GetDatedItemDate2(ServiceWeek a)
            {
                return a.Date;
            }
            internal bool IsDatedItemSelected8(ServiceWeek a)
            {
                return a.IsSelected;
            }
            internal DateTime GetDatedItemDate3(ServiceWeek a)
            {
                return a.Date;
            }
            internal int GetNumberedItemNumber1(ServiceYear a)
            {
                return a.Number;
            }
            internal bool IsNumberedItemSelected6(ServiceYear a)
            {
                return a.IsSelected;
            }
            internal bool IsDatedItemSelected9(ServiceWeek a)
            {
                return a.IsSelected;
            }
            internal bool IsDatedItemSelected10(ServiceWeek a)
            {
                return a.IsSelected;
            }
            /// <summary>
            /// Inactive people never match, whatever their status; active people match only with
            /// one of the three listed pioneer statuses.
            /// </summary>
            internal bool IsActivePioneer(Person a)
            {
                return a.Active && (a.PioneerStatus == PioneerStatusTypes.RegularPioneer || a.PioneerStatus == PioneerStatusTypes.SpecialPioneer || a.PioneerStatus == PioneerStatusTypes.FieldMissionary);
            }
            internal bool IsNumberedItemSelected7(ServiceYear a)
            {
                return a.IsSelected;
            }
            internal int GetNumberedItemNumber2(ServiceYear a)
            {
                return a.Number;
            }
            internal bool IsNumberedItemSelected8(ServiceYear a)
            {
                return a.IsSelected;
            }
            internal int GetNumberedItemNumber3(ServiceYear a)
            {
                return a.Number;
            }
            internal bool IsDatedItemSelected11(ServiceWeek a)
            {
                return a.IsSelected;
            }
            internal bool IsDatedItemSelected12(ServiceWeek a)
            {
                return a.IsSelected;
            }
            internal bool IsReportSubmitted(CongregationFieldServiceReport a)
            {
                return a.Submitted;
            }
        }

        /// <summary>
        /// Both fields must be set before ShowNotSubmittedDialog runs, because the method reads the
        /// view model's UI text and uses details as the dialog body.
        /// </summary>
        private sealed class DialogLauncher
        {
            public string details;
            public ReportViewModel viewModel;

            internal void ShowNotSubmittedDialog()
            {
                // The dialog title comes from the program UI text, the body is details, and the
                // third argument is an empty string; the dialog is modal over the main window.
                new InfoDialog(this.viewModel.appContext.ProgramUI.Previous12MonthsNotSubmitted, this.details, string.Empty)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this.viewModel
                }.ShowDialog();
            }
        }

        /// <summary>
        /// Holds the chosen name format so that a callback can read it.
        /// </summary>
        private sealed class ExportRequest
        {
            public NameFormat NameFormat;
        }

        /// <summary>
        /// Pairs a flag value with the view model it applies to, so that both can be passed to a
        /// callback.
        /// </summary>
        private sealed class ToggleCapture
        {
            public bool value;
            public ReportViewModel viewModel;
        }

        /// <summary>
        /// A null filterDate turns the filter off.
        /// </summary>
        private sealed class MemorialQuery
        {
            public DateTime? filterDate;

            /// <summary>
            /// With no filter every event matches. With a filter, events must have a start date,
            /// because StartDate.Value is read directly, and only the date parts are compared, so
            /// time of day is ignored.
            /// </summary>
            internal bool MatchesFilterDate(CongregationEvent a)
            {
                DateTime? nullable;
                if ((nullable = this.filterDate).HasValue)
                    return a.StartDate.Value.Date == nullable.GetValueOrDefault().Date;
                return true;
            }
        }

        private async void PreviewReport()
        {
            // A true result from ValidateReportRequest ends the preview with no further action.
            if (this.ValidateReportRequest())
                return;
            // Publisher cards with graphs are limited to 15 selected people; above that the user
            // is told that graphs cannot be included and nothing is generated.
            if (this.SelectedReportType == ReportType.S21PublisherCards && this.IncludeGraphs && this.SelectedPersonObjects.Count<object>() > 15)
            {
                new MessageDialog(this.appContext.ProgramUI.GraphsCannotBeIncluded)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog();
                return;
            }
            // The preview is always built as a single document, never sent per person.
            this.SendIndividually = false;
            // The path is the updates folder, then the report file name, then a resolved string,
            // then a random number from 0 to 998 (Next(999) excludes 999), then the PDF extension.
            // The random part gives each preview its own file name.
            string[] strArray = new string[5]
            {
                ProgramConstants.UPDATES_FOLDER,
                this.GetReportFileName(),
                StringResolver.GetString(-280913405),
                CongregationDataViewModel.RandomSource.Next(999).ToString(),
                NWS_Desktop.Helpers.HelperMethods.GetAttachmentExtension(ExportFormat.PDF)
            };
            string fileName = string.Concat(strArray);
            // The result has three states: null ends the preview silently, true means the PDF is
            // ready to open, and false leads to the failure message.
            bool? result = await this.RequestConfirmationAsync(fileName, ExportFormat.PDF);
            if (!result.HasValue)
                return;
            if (result.Value)
            {
                Process process = new Process();
                process.StartInfo.FileName = fileName;
                // Through the shell, with an empty verb, the file opens in the default handler for
                // PDF files.
                process.StartInfo.UseShellExecute = true;
                process.StartInfo.Verb = string.Empty;
                try
                {
                    process.Start();
                }
                catch (Exception)
                {
                    // If no program can open the file, the missing-viewer message is shown on the
                    // UI thread and IsProcessing is cleared so the view leaves its busy state.
                    Application.Current.Dispatcher.Invoke(new Action(this.ShowPdfViewerMissingMessage));
                    this.IsProcessing = false;
                }
            }
            else
                Application.Current.Dispatcher.Invoke(new Action(this.ShowErrorReportFailedMessage));
        }

        /// <summary>
        /// Filters months relative to a captured report rather than to the clock; report must be
        /// set before either method is called.
        /// </summary>
        private sealed class ReportDateFilter
        {
            public CongregationFieldServiceReport report;

            /// <summary>
            /// Unlike the clock-based predicates, this keeps the report's day of month: a report
            /// dated the first of June matches only the month dated the first of January.
            /// </summary>
            internal bool IsFiveMonthsBeforeReport(ReportMonth a)
            {
                DateTime date1 = a.Date;
                DateTime date2 = date1.Date;
                date1 = this.report.Date;
                date1 = date1.AddMonths(-5);
                return date2 == date1.Date;
            }

            /// <summary>
            /// Compares date parts only, so the month must fall on exactly the report's calendar
            /// day.
            /// </summary>
            internal bool IsSameDateAsReport(ReportMonth a) => a.Date.Date == this.report.Date.Date;
        }

        /// <summary>
        /// Holds the field service group that a callback compares against.
        /// </summary>
        private sealed class GroupCapture
        {
            public FieldServiceGroup Group;
        }
    }
}
