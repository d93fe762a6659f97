/*
 * Computes the territory dashboard for one selected category and comparison period, and exposes
 * two chart collections that raise change notifications when replaced. BuildDashboardData copies
 * the territory and assignment lists and filters them to the category. It then derives
 * per-territory lookups: the open assignment, the latest completed assignment, and a
 * last-completed date that also honours manually set historical dates. Counts, averages, top-ten
 * lists and chart series are all read from those lookups and written into a fresh
 * DashboardSnapshot, which is returned rather than stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Helpers;
using System.Collections.ObjectModel;

namespace PublicSpeakerSharing;

internal sealed partial class TerritoryAssignmentViewModel : ObservableObject
{
    #region Properties
    /// <summary>
    /// Overview chart statistics data
    /// </summary>
    public ObservableCollection<ColorOption> OverviewChartData
    {
        get { return OverviewItems; }
        set
        {
            // Notifies only when a different collection instance is assigned; changes to items
            // inside the same collection get no notification from this setter.
            if (OverviewItems != value)
            {
                OverviewItems = value;
                RaisePropertyChanged(nameof(OverviewChartData));
            }
        }
    }

    /// <summary>
    /// Completed per month chart data
    /// </summary>
    public ObservableCollection<ColorOption> CompletedPerMonthChartData
    {
        get { return CompletedPerMonthItems; }
        set
        {
            // Same reference check as OverviewChartData, so reassigning the current collection
            // raises nothing.
            if (CompletedPerMonthItems != value)
            {
                CompletedPerMonthItems = value;
                RaisePropertyChanged(nameof(CompletedPerMonthChartData));
            }
        }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Calculate dashboard statistics for the selected criteria
    /// </summary>
    private DashboardSnapshot BuildDashboardData()
    {
        // Every collection starts empty and the text fields start as the Unknown label, so an
        // early return or a period with no completions still yields a snapshot with no null
        // collections.
        DashboardSnapshot stats = new()
        {
            ChartMostDormant = [],
            ChartMostActive = [],
            MostActiveOrDormantTimeTerritories = [],
            ChartStatusDistribution = [],
            ChartCompletionsPerMonth = [],
            AverageOutDaysText = appContext.ProgramUI.Unknown,
            AverageDaysPerCompletion = appContext.ProgramUI.Unknown,
            WorkedPercentageForPeriod = string.Empty
        };

        TerritoryCategory selectedCategory = SelectedDashboardTerritoryCategory;
        // With no category selected, the defaults are returned unchanged.
        if (selectedCategory == null)
        {
            return stats;
        }

        DateTime now = DateTime.Now;
        DateTime upperRange = now.Date;
        // Any period type other than the three named ones falls back to three months.
        int monthsToLookBack = 3;
        if (SelectedComparisonPeriodType == ComparisonPeriodType.SixMonths) monthsToLookBack = 6;
        else if (SelectedComparisonPeriodType == ComparisonPeriodType.TwelveMonths) monthsToLookBack = 12;
        else if (SelectedComparisonPeriodType == ComparisonPeriodType.TwoYears) monthsToLookBack = 24;
        // lowerRange keeps the current day of month: on the 20th with a three-month period it is
        // the 20th three months earlier at midnight, while upperRange is today at midnight.
        DateTime lowerRange = now.AddMonths(-monthsToLookBack).Date;
        int categoryId = selectedCategory.ID;
        int overdueThreshold = appContext.CongregationTerritory.TerritoriesOverduePeriod;

        // Both source lists are copied once, so every later query works on the same set of
        // records.
        List<Territory> allTerritories = appContext.TerritoriesList.ToList();
        List<TerritoryAssignment> allAssignments = appContext.TerritoryAssignmentsList.ToList();

        // Build lookup dictionaries
        List<Territory> dashboardTerritories = allTerritories.Where(t => t.CategoryID == categoryId).ToList();
        HashSet<int> territoryIdsToConsider = dashboardTerritories.Select(a => a.ID).ToHashSet();
        Dictionary<int, Territory> territoryLookup = dashboardTerritories.ToDictionary(a => a.ID);
        
        List<TerritoryAssignment> dashboardAssignments = allAssignments
            .Where(a => territoryIdsToConsider.Contains(a.TerritoryID))
            .ToList();

        // Assignments that are currently out, one per territory
        Dictionary<int, TerritoryAssignment> currentAssignments = dashboardAssignments
            .Where(a => a.DateAssigned.HasValue && !a.DateCompleted.HasValue)
            .GroupBy(a => a.TerritoryID)
            .ToDictionary(g => g.Key, g => g.OrderBy(a => a.DateAssigned).First());
        
        // Only completed assignments count here, so a territory whose only records are open has no
        // entry.
        Dictionary<int, TerritoryAssignment> mostRecentAssignments = dashboardAssignments
            .Where(a => a.DateCompleted.HasValue)
            .GroupBy(a => a.TerritoryID)
            .ToDictionary(g => g.Key, g => g.OrderByDescending(a => a.DateCompleted.Value).First());

        // Get as an Active dictionary to reduce steps later
        Dictionary<int, DateTime> lastCompletedData = mostRecentAssignments.ToDictionary(a => a.Key, a => a.Value.DateCompleted.Value);

        // Include the "HistoricalLastCompleted" dates for territories that may not have a corresponding assignment record (manual date setting)
        foreach (Territory territory in dashboardTerritories.Where(a => a.HistoricalLastCompleted != null))
        {
            // First check if it exists in the dictionary and if the territory's date is more recent
            if (lastCompletedData.TryGetValue(territory.ID, out DateTime oldDate))
            {
                // The historical date replaces the assignment date only when it is strictly later;
                // equal or earlier dates keep the assignment-derived value.
                if ((territory.HistoricalLastCompleted.Value) <= oldDate) continue;
            }
            // Territories with no completed assignment get their historical date as a new entry.
            lastCompletedData[territory.ID] = territory.HistoricalLastCompleted.Value;
        }

        // Get a list of all of the territories that have been worked
        HashSet<int> territoriesWorkedWithinPeriod = dashboardAssignments.Where(a => a.DateCompleted >= lowerRange).Select(a => a.TerritoryID).ToHashSet();
        // Every assignment completed in the period has already lifted its territory's
        // last-completed date into the period. This union therefore only adds the historical-only
        // territories, and the set ends up the same size as completedCount.
        territoriesWorkedWithinPeriod.UnionWith(
            lastCompletedData.Where(a => a.Value >= lowerRange).Select(a => a.Key));

        // Currently assigned territories
        List<TerritoryAssignment> assignedWithinPeriod = currentAssignments.Values.Where(a => a.DateAssigned <= upperRange).ToList();
        // Each territory is counted at most once, no matter how many times it was completed in the
        // period.
        int completedCount = lastCompletedData.Count(a => a.Value >= lowerRange);
        // Overdue means not worked in the period and either never completed or last completed more
        // than overdueThreshold months before today. With a threshold of 4 on a three-month
        // period, a territory done five months ago is overdue and one done three and a half months
        // ago is not.
        List<Territory> overdueTerritoriesList = dashboardTerritories
            .Where(a => !territoriesWorkedWithinPeriod.Contains(a.ID)
                && (!lastCompletedData.TryGetValue(a.ID, out DateTime lastDate) || lastDate < upperRange.AddMonths(-overdueThreshold)))
            .ToList();

        #region Apply statistics
        // Apply territory stats
        stats.TotalCountForPeriod = dashboardTerritories.Count;
        stats.AssignedCountForPeriod = assignedWithinPeriod.Count;
        // Available is the total minus the open assignments dated up to today.
        stats.AvailableCountForPeriod = stats.TotalCountForPeriod - stats.AssignedCountForPeriod;
        stats.WorkedCountForPeriod = completedCount;
        // The count is concatenated directly in front of the formatted percentage of completed
        // over total territories.
        stats.WorkedPercentageForPeriod = stats.WorkedCountForPeriod.ToString() + HelperMethods.FormatPercentage(completedCount, dashboardTerritories.Count);
        stats.OverdueCountForPeriod = overdueTerritoriesList.Count;
        // Worked and overdue territories are disjoint subsets of the category, so the three counts
        // sum to the total and this value cannot go negative.
        stats.NotWorkedCountForPeriod = stats.TotalCountForPeriod - stats.WorkedCountForPeriod - stats.OverdueCountForPeriod;

        // Territories completed within the period
        List<TerritoryAssignment> recentlyCompletedAssignments = mostRecentAssignments.Values.Where(a => a.DateCompleted >= lowerRange).ToList();
        // DaysOut comes only from each territory's latest completed assignment. Historical-only
        // completions and earlier completions in the same period do not affect the average, and
        // with none the Unknown text stays.
        if (recentlyCompletedAssignments.Count > 0)
        {
            stats.AverageOutDaysText = recentlyCompletedAssignments.Average(a => a.DaysOut).ToString("0.00") + " " + appContext.CongregationLanguageUI.Days;
        }

        // Months per full coverage calculation
        double periodMonthsTotal = completedCount / (double)monthsToLookBack;
        {
            // periodMonthsTotal is territories completed per month, and the total divided by that
            // rate gives months for full coverage: 40 territories with 12 completed in three
            // months is 4 per month, so 10 months. The cast truncates, but because completedCount
            // never exceeds the total, the result is at least the period length whenever anything
            // was completed.
            int averageDaysPerCompletion = periodMonthsTotal > 0 ? (int)(stats.TotalCountForPeriod / periodMonthsTotal) : 0;
            // Only the no-completion case reaches Unknown; the number is labelled with the Months
            // text.
            stats.AverageDaysPerCompletion = averageDaysPerCompletion > 0 ? averageDaysPerCompletion.ToString() + " " + appContext.CongregationLanguageUI.Months : appContext.ProgramUI.Unknown;
        }

        // Most dormant territories (not worked within the period, oldest first)
        List<Territory> mostDormantList = dashboardTerritories
            .Where(a => !territoriesWorkedWithinPeriod.Contains(a.ID))
            .OrderBy(a => lastCompletedData.TryGetValue(a.ID, out DateTime lastDate) ? lastDate : (DateTime?)null)
            .Take(10)
            .ToList();

        // Candidates were ordered by last completed date, with never-completed territories keyed
        // as null, which sorts ahead of any date, so they lead the list. At most ten are kept, and
        // a non-blank area name is appended in parentheses.
        foreach (Territory territory in mostDormantList)
        {
            string territoryName = appContext.GetTerritoryName(territory.ID, null);
            string territoryAreaName = appContext.GetTerritoryAreaName(territory.AreaID);
            if (!string.IsNullOrWhiteSpace(territoryAreaName))
            {
                territoryName = territoryName + " (" + territoryAreaName + ")";
            }
            stats.ChartMostDormant[territory.ID] = territoryName;
        }

        // Most active territories (most recently completed first)
        foreach (KeyValuePair<int, DateTime> kvp in lastCompletedData.OrderByDescending(a => a.Value))
        {
            // Last-completed dates are walked newest first and the first ten category territories
            // are taken, so historical dates count as activity here.
            if (territoryLookup.TryGetValue(kvp.Key, out Territory territoryEntry) && !stats.ChartMostActive.ContainsKey(territoryEntry.ID))
            {
                string territoryName = appContext.GetTerritoryName(0, territoryEntry);
                string territoryAreaName = appContext.GetTerritoryAreaName(territoryEntry.AreaID);
                if (!string.IsNullOrWhiteSpace(territoryAreaName))
                {
                    territoryName = territoryName + " (" + territoryAreaName + ")";
                }
                stats.ChartMostActive.Add(territoryEntry.ID, territoryName);

                // The limit is checked after adding, so the dictionary holds at most ten entries.
                if (stats.ChartMostActive.Count >= 10) break;
            }
        }

        // Territories that have been out the longest
        IEnumerable<TerritoryAssignment> longestOutAssignments = currentAssignments.Values
            .Where(a => territoryIdsToConsider.Contains(a.TerritoryID))
            .OrderBy(a => a.DateAssigned.Value);

        // Open assignments come oldest first, so the territories out the longest lead; these names
        // carry no area suffix.
        foreach (TerritoryAssignment assignment in longestOutAssignments)
        {
            if (territoryLookup.TryGetValue(assignment.TerritoryID, out _))
            {
                if (!stats.MostActiveOrDormantTimeTerritories.ContainsKey(assignment.TerritoryID))
                {
                    stats.MostActiveOrDormantTimeTerritories.Add(assignment.TerritoryID, appContext.GetTerritoryName(assignment.TerritoryID, null));
                }

                // Stops once ten territories have been collected.
                if (stats.MostActiveOrDormantTimeTerritories.Count >= 10) break;
            }
        }
        #endregion

        #region Status Distribution Chart Data
        // The three slices take the worked, not-worked and overdue counts in that order, so
        // together they cover every territory in the category.
        stats.ChartStatusDistribution.Add(new ColorOption
        {
            Name = appContext.ProgramUI.Completed,
            Value = stats.WorkedCountForPeriod,
            Color = Brushes.DarkGreen
        });
        stats.ChartStatusDistribution.Add(new ColorOption
        {
            Name = appContext.ProgramUI.CurrentlyBeingWorked,
            Value = stats.NotWorkedCountForPeriod,
            Color = Brushes.Orange
        });
        stats.ChartStatusDistribution.Add(new ColorOption
        {
            Name = appContext.ProgramUI.NotWorked,
            Value = stats.OverdueCountForPeriod,
            Color = Brushes.Red
        });
        #endregion

        #region Completed territories chart data
        // Unlike the per-territory counts above, every completed assignment in the range counts
        // here, so a territory done twice in the period adds two completions. The range ends at
        // today's midnight.
        List<TerritoryAssignment> recentCompletedAssignments = dashboardAssignments
            .Where(a => a.DateCompleted >= lowerRange && a.DateCompleted <= upperRange)
            .ToList();

        Dictionary<(int Year, int Month), int> completionsByMonth = recentCompletedAssignments
            .GroupBy(a => new { a.DateCompleted.Value.Year, a.DateCompleted.Value.Month })
            .ToDictionary(
                g => (g.Key.Year, g.Key.Month),
                g => g.Count()
            );

        // Keys are territory and completion day, so the check below matches at day level rather
        // than by month.
        HashSet<(int, DateTime)> countedTerritoriesPerMonth = recentCompletedAssignments
            .Select(a => (a.TerritoryID, a.DateCompleted.Value.Date))
            .ToHashSet();

        // Add completions from territories with HistoricalLastCompleted that don't have assignment records
        IEnumerable<Territory> territoriesWithHistoricalDates = dashboardTerritories
            .Where(t => t.HistoricalLastCompleted >= lowerRange);

        // A historical date is added to its month only when no assignment for that territory was
        // completed on the same day, so a manual date mirroring a record is not counted twice.
        // This filter has no upper bound, so a date in the current month is counted but falls
        // outside the charted months.
        foreach (Territory territory in territoriesWithHistoricalDates)
        {
            if (!countedTerritoriesPerMonth.Contains((territory.ID, territory.HistoricalLastCompleted.Value.Date)))
            {
                (int Year, int Month) key = (territory.HistoricalLastCompleted.Value.Year, territory.HistoricalLastCompleted.Value.Month);
                completionsByMonth.TryGetValue(key, out int currentCount);
                completionsByMonth[key] = currentCount + 1;
            }
        }

        // The loop starts monthsToLookBack months before the first of this month and stops before
        // it, producing exactly monthsToLookBack bars and leaving the current month out. The first
        // bar only holds completions on or after lowerRange's day of month.
        DateTime currentDate = new(now.Year, now.Month, 1);

        for (DateTime monthDate = currentDate.AddMonths(-monthsToLookBack); monthDate < currentDate; monthDate = monthDate.AddMonths(1))
        {
            // Three- and six-month periods use the program's month names indexed by month number.
            // Twelve months switch to a culture abbreviation, and two years add a two-digit year
            // so repeated months stay distinct.
            string monthLabel = appContext.UI.MonthNames[monthDate.Month];
            
            if (monthsToLookBack == 12)
            {
                monthLabel = monthDate.ToString("MMM");
            }
            else if (monthsToLookBack > 12)
            {
                monthLabel = monthDate.ToString("MMM yy");
            }

            // Months with no completions get a zero bar rather than being skipped.
            completionsByMonth.TryGetValue((monthDate.Year, monthDate.Month), out int completionCount);

            stats.ChartCompletionsPerMonth.Add(new ColorOption
            {
                Name = monthLabel,
                Value = completionCount
            });
        }
        #endregion

        // The snapshot is returned without assigning anything to the chart properties above.
        return stats;
    }
    #endregion
}
