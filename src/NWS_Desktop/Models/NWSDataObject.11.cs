using MicroMvvm;
using System.Collections.Generic;
using System.Linq;

namespace NWS_Desktop.Models
{
    public partial class NWSDataObject : ObservableObject
    {
        /// <summary>
        /// Narrows PersonsFilter to people qualified for the assignment chosen by
        /// SelectedAssignFilter. It is recomputed on every read, so each read sees the current
        /// flags and list contents.
        /// </summary>
        public List<Person> PersonsAssignFilter
        {
            get
            {
                // Each number from 0 to 43 maps to exactly one qualification flag. Renumbering or
                // reordering cases changes which people every existing SelectedAssignFilter value
                // yields.
                switch (SelectedAssignFilter)
                {
                    case 0:
                        // Returns the PersonsFilter instance itself, not a copy. Changes a caller
                        // makes to this result also change PersonsFilter, and a null PersonsFilter
                        // comes back as null.
                        return PersonsFilter;
                    case 1:
                        // From here on, each case builds a new list that does not follow later
                        // changes to PersonsFilter. A null PersonsFilter makes Where throw
                        // ArgumentNullException.
                        return PersonsFilter.Where(x => x.UseForChairman).ToList();
                    case 2:
                        return PersonsFilter.Where(x => x.UseForAuxiliaryCounselor).ToList();
                    case 3:
                        return PersonsFilter.Where(x => x.UseForPrayers).ToList();
                    case 4:
                        return PersonsFilter.Where(x => x.UseForTreasuresTalk).ToList();
                    case 5:
                        return PersonsFilter.Where(x => x.UseForTreasuresGems).ToList();
                    case 6:
                        return PersonsFilter.Where(x => x.UseForTreasuresBR).ToList();
                    case 7:
                        return PersonsFilter.Where(x => x.CLMStudent).ToList();
                    case 8:
                        return PersonsFilter.Where(x => x.UseForApplyIC).ToList();
                    case 9:
                        return PersonsFilter.Where(x => x.UseForApplyRV).ToList();
                    case 10:
                        return PersonsFilter.Where(x => x.UseForApplyBS).ToList();
                    case 11:
                        return PersonsFilter.Where(x => x.UseForApplyExplaining).ToList();
                    case 12:
                        return PersonsFilter.Where(x => x.UseForApplyStudentTalk).ToList();
                    case 13:
                        return PersonsFilter.Where(x => x.UseForApplyAssistant).ToList();
                    case 14:
                        return PersonsFilter.Where(x => x.UseForLivingParts).ToList();
                    case 15:
                        return PersonsFilter.Where(x => x.UseForCBS).ToList();
                    case 16:
                        return PersonsFilter.Where(x => x.UseForCBSReader).ToList();
                    case 17:
                        return PersonsFilter.Where(x => x.UseForPublicTalksLocal).ToList();
                    case 18:
                        return PersonsFilter.Where(x => x.UseForPublicTalksAway).ToList();
                    case 19:
                        return PersonsFilter.Where(x => x.UseForWeekendChairman).ToList();
                    case 20:
                        return PersonsFilter.Where(x => x.UseForWatchtowerReader).ToList();
                    case 21:
                        return PersonsFilter.Where(x => x.UseForCustomWeekendAssignment1).ToList();
                    case 22:
                        return PersonsFilter.Where(x => x.UseForCustomWeekendAssignment2).ToList();
                    case 23:
                        return PersonsFilter.Where(x => x.UseForHospitality).ToList();
                    case 24:
                        return PersonsFilter.Where(x => x.UseForPublicWitnessing).ToList();
                    case 25:
                        return PersonsFilter.Where(x => x.UseForConductFSGroups).ToList();
                    case 26:
                        return PersonsFilter.Where(x => x.UseForCustomFS).ToList();
                    case 27:
                        return PersonsFilter.Where(x => x.UseForFSPrayers).ToList();
                    case 28:
                        return PersonsFilter.Where(x => x.UseForDuty1).ToList();
                    case 29:
                        return PersonsFilter.Where(x => x.UseForDuty2).ToList();
                    case 30:
                        return PersonsFilter.Where(x => x.UseForDuty3).ToList();
                    case 31:
                        return PersonsFilter.Where(x => x.UseForDuty4).ToList();
                    case 32:
                        return PersonsFilter.Where(x => x.UseForDuty5).ToList();
                    case 33:
                        return PersonsFilter.Where(x => x.UseForDuty6).ToList();
                    case 34:
                        return PersonsFilter.Where(x => x.UseForDuty7).ToList();
                    case 35:
                        return PersonsFilter.Where(x => x.UseForDuty8).ToList();
                    case 36:
                        return PersonsFilter.Where(x => x.UseForDuty9).ToList();
                    case 37:
                        return PersonsFilter.Where(x => x.UseForMaintenance).ToList();
                    case 38:
                        return PersonsFilter.Where(x => x.UseForCleaningType1).ToList();
                    case 39:
                        return PersonsFilter.Where(x => x.UseForCleaningType2).ToList();
                    case 40:
                        return PersonsFilter.Where(x => x.UseForCleaningType3).ToList();
                    case 41:
                        return PersonsFilter.Where(x => x.UseForCleaningType4).ToList();
                    case 42:
                        return PersonsFilter.Where(x => x.UseForGardenCareType1).ToList();
                    case 43:
                        return PersonsFilter.Where(x => x.UseForGardenCareType2).ToList();
                    // Any number outside 0–43, including negative values, gives a new empty list
                    // rather than an exception. Callers can bind to the result without checking
                    // for null.
                    default:
                        return new List<Person>();
                }
            }
        }
    }
}
