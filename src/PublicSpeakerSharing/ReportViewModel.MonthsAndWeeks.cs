/*
 * Builds the month choices and default month selections for the report screen, and the Monday
 * weeks of the chosen month. LoadMonths fills MonthsList with first-of-month entries over a window
 * set by SelectedReportType, or from the CLM schedules. It then sets SelectedMonth, clears
 * SelectedYear and sets SelectedStartMonth and SelectedEndMonth to defaults for the report type.
 * LoadWeeks reads SelectedMonth and rebuilds Weeks from it, so run after LoadMonths it lists the
 * weeks of the month that method picked. Both methods change the shared collections in place and
 * take cultures, schedules, reports and the date format from appContext.
 */
using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

namespace PublicSpeakerSharing
{
    internal sealed partial class ReportViewModel : ObservableObject
    {
        /// <summary>
        /// Every default selection below is looked up in the freshly built MonthsList by year and
        /// month. A default month outside the window for the report type stays null rather than
        /// being added.
        /// </summary>
        private void LoadMonths() 
        {
            // Cleared first so that switching report type never leaves months from the previous
            // window behind; if no branch matches, the list stays empty.
            MonthsList.Clear();

            // Summary and field service reports list only past months, newest first, from last
            // month back to the record keeping start date. If that date is later than last month,
            // the loop body never runs and the list is empty.
            if (SelectedReportType == ReportTypes.CongregationSummary
                || SelectedReportType == ReportTypes.CongregationFieldServiceSummary
                || SelectedReportType == ReportTypes.GroupFieldServiceSummary
                || SelectedReportType == ReportTypes.PublishersFieldServiceSummary
                || SelectedReportType == ReportTypes.JWOrgSummary
                || SelectedReportType == ReportTypes.RegularPioneerHours
                || SelectedReportType == ReportTypes.CircuitOverseerReport)
            {
                var startMonth = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                startMonth = startMonth.AddMonths(-1); // Don't include current month

                // Each step moves back one calendar month from a first-of-month date, so every
                // entry keeps day 1.
                for (DateTime date = startMonth; date >= ProgramConstants.PUBLISHER_RECORD_KEEP_START_DATE; date = date.AddMonths(-1))
                {
                    this.MonthsList.Add(new ReportMonth
                    {
                        Date = date,
                        Number = date.Month,
                        Name = date.Date.ToString(StringResolver.GetString(-280908459), this.appContext.CongregationLanguageCultureInfo),
                    });
                }
            }
            else if (this.SelectedReportType == ReportTypes.GroupFieldServiceReportsCollection || this.SelectedReportType == ReportTypes.FieldServiceSchedule || this.SelectedReportType == ReportTypes.PublicWitnessingSchedule )
            {
                // The lower bounds in these backward loops compare a first-of-month date with a
                // time three months ago that includes today's day and time. On 15 May the list
                // runs from August down to March, since 1 March is after 15 February and 1
                // February is not.
                var startMonth = new DateTime(DateTime.Now.AddMonths(3).Year, DateTime.Now.AddMonths(3).Month, 1);

                for (DateTime date = startMonth; date >= DateTime.Now.AddMonths(-3); date = date.AddMonths(-1))
                {
                    this.MonthsList.Add(new ReportMonth
                    {
                        Date = date,
                        Number = date.Month,
                        Name = date.Date.ToString(StringResolver.GetString(-280908459), this.appContext.CongregationLanguageCultureInfo),
                    });
                }
            }
            else if (this.SelectedReportType == ReportTypes.DutiesUsageHistory || this.SelectedReportType == ReportTypes.Pioneers)
            {
                // Runs from six months ahead back over about a year. On 15 May 2024 it lists
                // November 2024 down to June 2023, which is 18 entries.
                var startMonth = new DateTime(DateTime.Now.AddMonths(6).Year, DateTime.Now.AddMonths(6).Month, 1);

                for (DateTime date = startMonth; date >= DateTime.Now.AddMonths(-12); date = date.AddMonths(-1))
                {
                    this.MonthsList.Add(new ReportMonth
                    {
                        Date = date,
                        Number = date.Month,
                        Name = date.Date.ToString(StringResolver.GetString(-280908459), this.appContext.CongregationLanguageCultureInfo),
                    });
                }
            }
            else if (this.SelectedReportType == ReportTypes.AllAssignmentsAndDutiesByPerson
                || this.SelectedReportType == ReportTypes.DutiesSchedule
                || this.SelectedReportType == ReportTypes.CleaningSchedule
                || this.SelectedReportType == ReportTypes.GardenCareSchedule
                || this.SelectedReportType == ReportTypes.MaintenanceScheduleMonthly 
                || this.SelectedReportType == ReportTypes.MaintenanceDutiesByPerson)
            {
                // Six months ahead down to the first month that starts on or after the same day
                // four months ago.
                var startMonth = new DateTime(DateTime.Now.AddMonths(6).Year, DateTime.Now.AddMonths(6).Month, 1);

                for (DateTime date = startMonth; date >= DateTime.Now.AddMonths(-4); date = date.AddMonths(-1))
                {
                    this.MonthsList.Add(new ReportMonth
                    {
                        Date = date,
                        Number = date.Month,
                        Name = date.Date.ToString(StringResolver.GetString(-280908459), this.appContext.CongregationLanguageCultureInfo),
                    });
                }
            }
            else if (this.SelectedReportType == ReportTypes.PublicTalkAssignments
           || this.SelectedReportType == ReportTypes.PublicTalkSchedule
           || this.SelectedReportType == ReportTypes.UpcomingPublicSpeakers
           || this.SelectedReportType == ReportTypes.VisitingSpeakerInvitations)
            {
                // Talk-related reports use the longest forward window: eighteen months ahead down
                // to about six months back.
                var startMonth = new DateTime(DateTime.Now.AddMonths(18).Year, DateTime.Now.AddMonths(18).Month, 1);

                for (DateTime date = startMonth; date >= DateTime.Now.AddMonths(-6); date = date.AddMonths(-1))
                {
                    this.MonthsList.Add(new ReportMonth
                    {
                        Date = date,
                        Number = date.Month,
                        Name = date.Date.ToString(StringResolver.GetString(-280908459), this.appContext.CongregationLanguageCultureInfo),
                    });
                }
            }
            else if (this.SelectedReportType == ReportTypes.CongregationEvents
                || this.SelectedReportType == ReportTypes.PublicSpeakersAvailability)
            {

                // Unlike the other branches, this one counts forward and lists the oldest month
                // first. On 15 May 2024 it yields May 2024 through May 2025, because 1 May 2025 is
                // still before 15 May 2025.
                var startMonth = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);

                for (DateTime date = startMonth; date <= DateTime.Now.AddMonths(12); date = date.AddMonths(1))
                {
                    this.MonthsList.Add(new ReportMonth
                    {
                        Date = date,
                        Number = date.Month,
                        Name = date.Date.ToString(StringResolver.GetString(-280908459), this.appContext.CongregationLanguageCultureInfo),
                    });
                }
            }
            else if (this.SelectedReportCategory == ReportCategories.CLM || this.SelectedReportType == ReportTypes.WeeklyOverview)
            {
                // Null schedules are skipped, and sorting newest first makes the month list
                // descend like most other branches.
                var list = this.appContext.CLMSchedulesList.Where(a => a != null).OrderByDescending(a => a.Date);
                foreach (CLMSchedule clm in list)
                {
                    // Many schedules can fall in one month, so a month is added only once. Its
                    // Date is set to the first of the month, while its name is formatted from the
                    // schedule's own date using the program culture rather than the congregation
                    // culture.
                    if (!this.MonthsList.Any(a => a.Date.Date.Year == clm.Date.Date.Year && a.Date.Date.Month == clm.Date.Date.Month))
                    {
                        this.MonthsList.Add(new ReportMonth
                        {
                            Date = new DateTime(clm.Date.Date.Year, clm.Date.Date.Month, 1),
                            Number = clm.Date.Month,
                            Name = clm.Date.ToString(StringResolver.GetString(-280908459), this.appContext.ProgramLanguageCultureInfo),
                        });
                    }
                }
            }

            // SELECTED MONTH
            SelectedMonth = this.MonthsList.FirstOrDefault(a => a.Date.Date.Month == DateTime.Now.Month && a.Date.Date.Year == DateTime.Now.Year);
            // Falls back to last month, which is what the summary window offers because it leaves
            // the current month out. If neither month is listed, SelectedMonth ends up null.
            if (SelectedMonth == null)
            {
                SelectedMonth = this.MonthsList.FirstOrDefault(a => a.Date.Date.Month == DateTime.Now.AddMonths(-1).Month && a.Date.Date.Year == DateTime.Now.AddMonths(-1).Year);
            }

            // SELECTED YEAR
            SelectedYear = null;

            // SELECTED MONTHS
            SelectedStartMonth = null;
            // These resets happen before the type-specific defaults, so a report type whose
            // lookups find nothing ends with null selections rather than values left from the
            // previous type.
            SelectedEndMonth = null;

            if (SelectedReportType == ReportTypes.CircuitOverseerReport 
                || SelectedReportType == ReportTypes.PublishersFieldServiceSummary)
            {
                // Takes the latest submitted congregation report dated up to now and uses its
                // month as both start and end. That makes a one-month range for these reports.
                var month = this.appContext
                    .CongregationFieldServiceReports
                    .Where(a => a.Date.Date <= DateTime.Now && a.Submitted)
                    .OrderByDescending(a => a.Date)
                    .FirstOrDefault();

                // With no such report the chain ends here, so both range selections stay null and
                // the general default below is not applied.
                if (month != null)
                {
                    SelectedStartMonth = this.MonthsList.FirstOrDefault(a => a.Date.Date.Month == month.Date.Date.Month && a.Date.Date.Year == month.Date.Date.Year);
                    SelectedEndMonth = this.MonthsList.FirstOrDefault(a => a.Date.Date.Month == month.Date.Date.Month && a.Date.Date.Year == month.Date.Date.Year);
                    return;
                }
            }

            else if (SelectedReportType == ReportTypes.AllAssignmentsAndDutiesByPerson)
            {
                // Starts with this month and ends with next month.
                SelectedStartMonth = this.MonthsList.FirstOrDefault(a => a.Date.Date.Month == DateTime.Now.Month && a.Date.Date.Year == DateTime.Now.Year);
                SelectedEndMonth = this.MonthsList.FirstOrDefault(a => a.Date.Date.Month == DateTime.Now.AddMonths(1).Month && a.Date.Date.Year == DateTime.Now.AddMonths(1).Year);
                return;
            }

            else if (SelectedReportType == ReportTypes.RegularPioneerHours)
            {
                // Covers six months ending with the current month: with the current month being
                // May, the start is December.
                SelectedStartMonth = this.MonthsList.FirstOrDefault(a => a.Date.Date.Month == DateTime.Now.AddMonths(-5).Month && a.Date.Date.Year == DateTime.Now.AddMonths(-5).Year);
                SelectedEndMonth = this.MonthsList.FirstOrDefault(a => a.Date.Date.Month == DateTime.Now.Month && a.Date.Date.Year == DateTime.Now.Year);
                return;
            }

            else if (SelectedReportType == ReportTypes.SchoolUsageHistory
                || SelectedReportType == ReportTypes.NonSchoolUsageHistory
                || SelectedReportType == ReportTypes.DutiesUsageHistory)
            {
                // Targets a twelve-month span back from the current month. Each end is set only if
                // that month is in the list built above.
                SelectedStartMonth = this.MonthsList.FirstOrDefault(a => a.Date.Date.Month == DateTime.Now.AddMonths(-12).Month && a.Date.Date.Year == DateTime.Now.AddMonths(-12).Year);
                SelectedEndMonth = this.MonthsList.FirstOrDefault(a => a.Date.Date.Month == DateTime.Now.Month && a.Date.Date.Year == DateTime.Now.Year);
                return;
            }

            else if (SelectedReportType == ReportTypes.PublicTalkSchedule)
            {
                // The end, seventeen months ahead, falls one month short of the last listed month,
                // which is eighteen months ahead.
                SelectedStartMonth = this.MonthsList.FirstOrDefault(a => a.Date.Date.Month == DateTime.Now.Month && a.Date.Date.Year == DateTime.Now.Year);
                SelectedEndMonth = this.MonthsList.FirstOrDefault(a => a.Date.Date.Month == DateTime.Now.AddMonths(17).Month && a.Date.Date.Year == DateTime.Now.AddMonths(17).Year);
                return;
            }

            else if (this.SelectedReportType == ReportTypes.DutiesSchedule 
                || this.SelectedReportType == ReportTypes.CleaningSchedule
                || this.SelectedReportType == ReportTypes.GardenCareSchedule 
                || this.SelectedReportType == ReportTypes.MaintenanceDutiesByPerson)
            {
                // Three months back through the current month; the window above reaches one month
                // further back.
                SelectedStartMonth = this.MonthsList.FirstOrDefault(a => a.Date.Date.Month == DateTime.Now.AddMonths(-3).Month && a.Date.Date.Year == DateTime.Now.AddMonths(-3).Year);
                SelectedEndMonth = this.MonthsList.FirstOrDefault(a => a.Date.Date.Month == DateTime.Now.Month && a.Date.Date.Year == DateTime.Now.Year);
                return;
            }

            else
            {
                // Default range for all other report types: last month through the current month.
                SelectedStartMonth = this.MonthsList.FirstOrDefault(a => a.Date.Date.Month == DateTime.Now.AddMonths(-1).Month && a.Date.Date.Year == DateTime.Now.AddMonths(-1).Year);
                SelectedEndMonth = this.MonthsList.FirstOrDefault(a => a.Date.Date.Month == DateTime.Now.Month && a.Date.Date.Year == DateTime.Now.Year);
            }
        }

        /// <summary>
        /// A week is listed for each Monday whose date falls inside SelectedMonth. A Monday near
        /// the end of the month whose week runs into the next month still counts here, while days
        /// before the first Monday are not counted as a week.
        /// </summary>
        private void LoadWeeks()
        {
            Weeks.Clear();

            if (SelectedMonth != null)
            {
                var weekStartNumber = 1;
                // Tests each day of the month in turn, so the loop runs 28 to 31 times and adds
                // four or five weeks.
                while (weekStartNumber <= DateTime.DaysInMonth(SelectedMonth.Date.Year, SelectedMonth.Date.Month))
                {
                    // For example, in a month that begins on a Wednesday, the Mondays are days 6,
                    // 13, 20 and 27, so four weeks are added.
                    if (new DateTime(SelectedMonth.Date.Year, SelectedMonth.Date.Month, weekStartNumber).DayOfWeek == DayOfWeek.Monday)
                    {
                        // Every week starts out selected, and its display text uses the date
                        // format from the app settings instead of a culture.
                        this.Weeks.Add(new ServiceWeek { Date = new DateTime(SelectedMonth.Date.Year, SelectedMonth.Date.Month, weekStartNumber), DisplayDate = new DateTime(SelectedMonth.Date.Year, SelectedMonth.Date.Month, weekStartNumber).Date.ToString(this.appContext.Settings.DateFormat), IsSelected = true});
                    }

                    weekStartNumber++;
                }
            }

            // Raised even when SelectedMonth is null and the list was only cleared, so views bound
            // to Weeks show it empty.
            base.RaisePropertyChanged("Weeks");
        }
    }
}
