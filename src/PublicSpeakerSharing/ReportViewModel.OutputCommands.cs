/*
 * Checks that the selected report has all its inputs, narrows the territory list the user picks
 * from, and exposes the commands the report page binds to. IsReportValid is the shared gate: every
 * output command's can-execute check calls it. Preview, Email and Print also refuse both S21
 * publisher card report types, so only Save stays available for them. ApplyTerritoryFilter
 * rebuilds TerritoriesList from appContext.TerritoriesList using the chosen category and filter
 * index. The select-all and unselect-all commands then act only on whatever that filtered list
 * currently holds.
 */
using System.Linq;
using System.Windows.Input;

using MicroMvvm;

using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// View model for the "Create Report" page.
    /// </summary>
    internal sealed partial class ReportViewModel : ObservableObject
    {
        #region View Model Methods

        /// <summary>
        /// Checks that everything the selected report needs has been filled in.
        /// </summary>
        /// <returns>Returns true if the report can be created.</returns>
        private bool IsReportValid()
        {
            // While processing is under way this returns false, so every output command reports
            // that it cannot execute until processing ends.
            if (IsProcessing)
            {
                return false;
            }

            // Each clause fails the check only when the selected report needs that input; for
            // example, with ReportNeedsYears set and no year ticked, validation fails, but a
            // report that needs no years ignores YearsList. The public speaker summary rejects a
            // congregation ID of "-1" or empty. The field service clause applies only to a
            // template path containing "2_columns_2023_2_weeks" and then demands exactly four
            // selected weeks, so three or five fail. The last clause makes any report that allows
            // picking persons require at least one person.
            if (SelectedTemplate == null || SelectedTemplate.FilePath == string.Empty
                || (ReportNeedsYears && !YearsList.Any(a => a.IsSelected))
                || (ReportNeedsMonth && SelectedMonth == null)
                || (ReportNeedsMultipleMonths && (SelectedStartMonth == null || SelectedEndMonth == null))
                || (ReportNeedsWeeks && !Weeks.Any(a => a.IsSelected == true))
                || (ReportNeedsTerritories && SelectedTerritoryObjects.Count == 0)
                || (SelectedReportType == ReportTypes.MemorialSchedule && (MemorialSchedule == null || MemorialEvent == null))
                || (SelectedReportType == ReportTypes.CustomSchedules && SelectedCustomSchedule == null)
                || (SelectedReportType == ReportTypes.S21PublisherCards && SelectedPersonObjects.Count == 0)
                || (SelectedReportType == ReportTypes.S10CongregationAnalysisReport && SelectedYear == null)
                || (SelectedReportType == ReportTypes.PublicSpeakersExchangeSummary && (SelectedPublicSpeakerCongregationID == "-1" || SelectedPublicSpeakerCongregationID == string.Empty))
                || (SelectedReportType == ReportTypes.FieldServiceSchedule
                    && SelectedTemplate != null && SelectedTemplate.FilePath.Contains("2_columns_2023_2_weeks")
                    && Weeks.Count(a => a.IsSelected) != 4)
                || (CanSelectPersons && SelectedPersonObjects.Count == 0))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Selects the territories using the appropriate filter.
        /// </summary>
        private void ApplyTerritoryFilter()
        {
            // With no category chosen, every territory is listed and the filter index is ignored.
            if (SelectedTerritoryCategory != null)
            {
                // The index picks the rule. In the branches that compare CategoryID here, a
                // category ID of -1 matches every territory.
                if (SelectedTerritoryFilterIndex == 1)
                {
                    TerritoriesList = appContext.TerritoriesList.Where(MatchesTerritoryDataType).ToList();
                }
                else if (SelectedTerritoryFilterIndex == 2)
                {
                    // Keeps territories in the category whose AreaID equals
                    // SelectedTerritoryDataID, where a data ID of -1 accepts any area.
                    TerritoriesList = appContext.TerritoriesList.Where(a => a.CategoryID == SelectedTerritoryCategory.ID || SelectedTerritoryCategory.ID == -1)
                                                       .Where(a => a.AreaID == SelectedTerritoryDataID || SelectedTerritoryDataID == -1).ToList();
                }
                else if (SelectedTerritoryFilterIndex == 3)
                {
                    TerritoriesList = appContext.TerritoriesList.Where(MatchesTerritoryDataId).ToList();
                }
                else if (SelectedTerritoryFilterIndex == 4)
                {
                    // Matches territories whose assigned service group equals
                    // SelectedTerritoryDataID; -1 keeps every territory in the category.
                    TerritoriesList = appContext.TerritoriesList.Where(a => (a.CategoryID == SelectedTerritoryCategory.ID || SelectedTerritoryCategory.ID == -1))
                                                       .Where(a => appContext.GetTerritoryAssignedFieldServiceGroupID(a.ID) == SelectedTerritoryDataID || SelectedTerritoryDataID == -1).ToList();
                }
                else if (SelectedTerritoryFilterIndex == 5)
                {
                    // Each numbered branch from here that calls a named predicate runs it over
                    // every territory in appContext.TerritoriesList.
                    TerritoriesList = appContext.TerritoriesList.Where(HasLastVisitRecord).ToList();
                }
                else if (SelectedTerritoryFilterIndex == 6)
                {
                    TerritoriesList = appContext.TerritoriesList.Where(HasTerritoryCoverage).ToList();
                }
                else if (SelectedTerritoryFilterIndex == 7)
                {
                    // A territory not assigned is never overdue. Otherwise it becomes
                    // overdue once TerritoriesOverduePeriod months have passed since that date,
                    // e.g. a period of 4 and a date of 10 January means overdue after 10 May.
                    TerritoriesList = appContext.TerritoriesList.Where(a => ((a.CategoryID == SelectedTerritoryCategory.ID || SelectedTerritoryCategory.ID == -1)
                                                                      && appContext.GetTerritoryDateAssigned(a.ID, true).HasValue && (System.DateTime.Now > appContext.GetTerritoryDateAssigned(a.ID, true).Value.AddMonths(appContext.CongregationTerritory.TerritoriesOverduePeriod))))
                                                       .ToList();
                }
                else if (SelectedTerritoryFilterIndex == 8)
                {
                    // Unlike the branch above, a missing date counts as qualifying here. A
                    // territory passes only when neither the assigned nor the last completed date is from the last
                    // six months.
                    TerritoriesList = appContext.TerritoriesList.Where(a => ((a.CategoryID == SelectedTerritoryCategory.ID || SelectedTerritoryCategory.ID == -1)
                                                                      && (!appContext.GetTerritoryDateAssigned(a.ID, true).HasValue || (appContext.GetTerritoryDateAssigned(a.ID, true).Value.AddMonths(6) < System.DateTime.Now))
                                                                      && (!appContext.GetTerritoryDateLastCompleted(a.ID).HasValue || (appContext.GetTerritoryDateLastCompleted(a.ID).Value.AddMonths(6) < System.DateTime.Now))))
                                                       .ToList();
                }
                else if (SelectedTerritoryFilterIndex == 9)
                {
                    TerritoriesList = appContext.TerritoriesList.Where(IsTerritoryVisitOverdue).ToList();
                }
                else if (SelectedTerritoryFilterIndex == 10)
                {
                    TerritoriesList = appContext.TerritoriesList.Where(IsTerritoryRecordDueSixMonths).ToList();
                }
                else if (SelectedTerritoryFilterIndex == 11)
                {
                    TerritoriesList = appContext.TerritoriesList.Where(IsTerritoryRecordOverdue).ToList();
                }
                else
                {
                    // Index 0 or any index not handled above falls back to filtering by category
                    // alone.
                    TerritoriesList = appContext.TerritoriesList.Where(a => a.CategoryID == SelectedTerritoryCategory.ID || SelectedTerritoryCategory.ID == -1).ToList();
                }
            }
            else
            {
                // ToList gives TerritoriesList a new list instance instead of appContext's
                // collection, although the Territory objects in it are the same ones.
                TerritoriesList = appContext.TerritoriesList.ToList();
            }
        }

        #endregion View Model Methods

        #region Commands

        /// <summary>
        /// Each read of this property builds a new RelayCommand. Only territories in the current
        /// filtered list are marked, and territories filtered out keep their selection.
        /// </summary>
        public ICommand SelectAllTerritories => new RelayCommand(() =>
        {
            // Iterates over a ToList snapshot of the list rather than over TerritoriesList itself.
            foreach (Territory territory in TerritoriesList.ToList())
            {
                territory.IsSelected = true;
            }
        });

        /// <summary>
        /// Clears the selection only for the territories the current filter shows.
        /// </summary>
        public ICommand UnSelectAllTerritories => new RelayCommand(() =>
        {
            foreach (Territory territory in TerritoriesList.ToList())
            {
                territory.IsSelected = false;
            }
        });

        /// <summary>
        /// Preview stays disabled for both S21 publisher card types even when the report is
        /// otherwise valid.
        /// </summary>
        public ICommand Preview => new RelayCommand(
            PreviewReport,
            () => (IsReportValid() && (SelectedReportType != ReportTypes.S21PublisherCards && SelectedReportType != ReportTypes.S21PublisherCardsForCO)));

        /// <summary>
        /// Save needs only a valid report, so it is the one output left for the S21 card types.
        /// </summary>
        public ICommand Save => new RelayCommand(
            SaveReport,
            () => IsReportValid());

        /// <summary>
        /// The nullable RecipientGroups argument is passed through to EmailReport; the can-execute
        /// check ignores it.
        /// </summary>
        public ICommand Email => new RelayCommand<RecipientGroups?>(
            EmailReport,
            (a) => IsReportValid() && (SelectedReportType != ReportTypes.S21PublisherCards && SelectedReportType != ReportTypes.S21PublisherCardsForCO));

        /// <summary>
        /// Print carries the same S21 exclusion as Preview and Email.
        /// </summary>
        public ICommand Print => new RelayCommand(
            PrintReport,
            () => IsReportValid() && (SelectedReportType != ReportTypes.S21PublisherCards && SelectedReportType != ReportTypes.S21PublisherCardsForCO));

        #endregion Commands
    }
}
