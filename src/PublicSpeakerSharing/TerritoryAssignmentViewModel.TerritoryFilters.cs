using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace PublicSpeakerSharing
{
    internal sealed partial class TerritoryAssignmentViewModel : ObservableObject
    {
        /// <summary>
        /// Rebuilds TerritoriesListFiltered. The filter index is the position in
        /// ProgramUI.TerritoryFilterTypes (0 all, 1 type, 2 area, 3 person, 4 group, 5 currently
        /// worked, 6 available to self-assign, 7 overdue, 8/9 not worked in 6/12 months, 10/11 not
        /// completed in 6/12 months, 12 active campaign, 13 not in an active campaign, 14 any
        /// campaign, 15 no campaign). The list is then narrowed by the search text and ordered by the
        /// key chosen through SetTerritoryListFilter; choosing the same key again reverses it.
        /// </summary>
        private void UpdateFilteredTerritories()
        {
            if (SelectedTerritoryCategory == null)
            {
                TerritoriesListFiltered = new ObservableCollection<Territory>();
                return;
            }

            Func<Territory, bool> filter = SelectedTerritoryFilterIndex switch
            {
                1 => MatchesTypeFilter,
                2 => MatchesAreaFilter,
                3 => a => MatchesCategoryFilter(a) && (SelectedTerritoryDataID == -1 || appContext.PersonsList.Where(MatchesPersonFilter).Any(p => p.MatchesPersonIDOrID(appContext.GetTerritoryAssignmentAssignedPublisher(a.ID)))),
                4 => a => MatchesCategoryFilter(a) && (SelectedTerritoryDataID == -1 || appContext.GetTerritoryAssignmentAssignedServiceGroup(a.ID) == SelectedTerritoryDataID),
                5 => IsCurrentlyAssigned,
                6 => PassesSelectionFilter,
                7 => IsOverdue2,
                8 => IsIdleForSixMonths,
                9 => IsIdleForTwelveMonths,
                10 => IsNotCompletedInSixMonths,
                11 => HasNoAssignmentRecords,
                12 => a => MatchesCategoryFilter(a) && !HasNoActiveCampaign(a),
                13 => HasNoActiveCampaign,
                14 => HasCampaignAssignment,
                15 => a => MatchesCategoryFilter(a) && !HasCampaignAssignment(a),
                _ => MatchesCategoryFilter,
            };

            IEnumerable<Territory> territories = appContext.TerritoriesList.Where(filter).Where(a => string.IsNullOrWhiteSpace(TerritoriesSearchText)
                || appContext.GetDbTerritoryDisplayNumberById(0, a).Contains(TerritoriesSearchText, StringComparison.OrdinalIgnoreCase)
                || GetAreaName(a).Contains(TerritoriesSearchText, StringComparison.OrdinalIgnoreCase));

            territories = mapMode switch
            {
                MapMode.Name => territories.OrderBy(IsConvertedValueEmpty).ThenBy(ConvertToSortValue),
                MapMode.Type => territories.OrderBy(a => a.Type),
                MapMode.Publisher or MapMode.Assignee => territories.OrderBy(a => appContext.GetTerritoryAssignmentFromCheckoutTerritoryId(a.ID) is TerritoryAssignment t ? appContext.GetAssigneeName(t) : string.Empty),
                MapMode.LastWorked => territories.OrderBy(a => GetTerritorySelection(a).Item2).ThenBy(a => GetTerritorySelection(a).Item3),
                _ => territories,
            };

            TerritoriesListFiltered = new ObservableCollection<Territory>(hasLoadedMap ? territories.Reverse() : territories);
        }

        private void UpdateFilteredTerritoriesMoveAddress()
        {
            TerritoriesListMoveAddress = SelectedTerritoryCategoryMoveAddress == null ? new ObservableCollection<Territory>() : new ObservableCollection<Territory>(appContext.TerritoriesList.Where(DoesTerritoryMatchCategory));
        }

        public List<TerritoryAddressApartment> SelectedTerritoryAddressApartments => SelectedTerritoryAddress == null ? new List<TerritoryAddressApartment>() : HelperMethods.OrderApartments(appContext.TerritoryAddressApartmentsList.Where(IsApartmentOfSelectedAddress)).ToList();

        /// <summary>
        /// Territory filters by their position in ProgramUI.TerritoryFilterTypes. The first five
        /// pick by a chosen value; from Custom (position 5) to the last one the filters follow the
        /// assignment records, so IsAddressListMode has the list rebuilt after a change.
        /// </summary>
        private enum TerritoryFilterKind { All, Type, Area, Person, Group, Custom, AssignedNotAuthorized = 15 }

        // A completion within the last twelve months.
        private sealed class CompletedWithinYearFilter
        {
            public Territory Territory;

            internal bool Matches(TerritoryAssignment e) => e.TerritoryID == Territory.ID && e.DateCompleted.HasValue && e.DateCompleted.Value.Date >= DateTime.Now.AddMonths(-12).Date;
        }

        // An assignment that is out now: assigned and not yet completed.
        private sealed class AssignedTerritoryFilter
        {
            public TerritoryAssignmentViewModel ParentViewModel;
            public Territory Territory;

            internal bool Matches(TerritoryAssignment e) => e.TerritoryID == Territory.ID && e.DateAssigned.HasValue && !e.DateCompleted.HasValue;
        }

        // Any assignment record of the territory.
        private sealed class NoAssignmentTerritoryFilter
        {
            public Territory Territory;

            internal bool Matches(TerritoryAssignment e) => e.TerritoryID == Territory.ID;
        }
    }

    /// <summary>
    /// Fixed texts of the territory screen that are not in the language files.
    /// </summary>
    internal static class CommonStrings
    {
        public const string LabelTerritorySize = "{0} ";
        public const string UnitKilobytes = "KB";
    }
}
