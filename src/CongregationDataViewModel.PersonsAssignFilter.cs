/*
 * Narrows the people in PersonsFilter to those marked for one kind of assignment, chosen by the
 * integer in SelectedAssignFilter. Each read of the property runs the selection again and caches
 * nothing. A change to SelectedAssignFilter, to PersonsFilter or to a flag on Person therefore
 * shows up on the next get.
 */
using System.Collections.Generic;
using System.Linq;
using MicroMvvm;
using NWS_Desktop.Models;

public sealed partial class CongregationDataViewModel : ObservableObject
{
    /// <summary>
    /// Index 0 means no narrowing, and 1 through 43 each test one boolean on Person. Any other
    /// value yields an empty list. Reordering these cases changes what each existing selection
    /// value means, so the numbering must stay in step with whatever sets SelectedAssignFilter.
    /// </summary>
    public List<Person> PersonsAssignFilter
    {
        get
        {
            // Cases match by exact integer value, so a value not listed here falls through to
            // default.
            switch (SelectedAssignFilter)
            {
                // Returns the PersonsFilter list instance itself, not a copy. Adding to or
                // removing from this result also changes PersonsFilter, unlike the filtered cases.
                case 0: return PersonsFilter;
                // Where keeps the source order and ToList builds a new list, so changing this
                // result leaves PersonsFilter as it was. For example, if PersonsFilter holds five
                // people and two of them have UseForChairman true, the result is a new two-element
                // list with those two in their original order. A person listed twice in
                // PersonsFilter also appears twice here.
                case 1: return PersonsFilter
                    .Where(a => a.UseForChairman)
                    .ToList();
                case 2: return PersonsFilter
                    .Where(a => a.UseForAuxiliaryCounselor)
                    .ToList();
                case 3: return PersonsFilter
                    .Where(a => a.UseForPrayers)
                    .ToList();
                case 4: return PersonsFilter
                    .Where(a => a.UseForTreasuresTalk)
                    .ToList();
                case 5: return PersonsFilter
                    .Where(a => a.UseForTreasuresGems)
                    .ToList();
                case 6: return PersonsFilter
                    .Where(a => a.UseForTreasuresBR)
                    .ToList();
                // This case is the only one whose test reads CLMStudent rather than a UseFor flag.
                case 7: return PersonsFilter
                    .Where(a => a.CLMStudent)
                    .ToList();
                case 8: return PersonsFilter
                    .Where(a => a.UseForApplyIC)
                    .ToList();
                case 9: return PersonsFilter
                    .Where(a => a.UseForApplyRV)
                    .ToList();
                case 10: return PersonsFilter
                    .Where(a => a.UseForApplyBS)
                    .ToList();
                case 11: return PersonsFilter
                    .Where(a => a.UseForApplyExplaining)
                    .ToList();
                case 12: return PersonsFilter
                    .Where(a => a.UseForApplyStudentTalk)
                    .ToList();
                case 13: return PersonsFilter
                    .Where(a => a.UseForApplyAssistant)
                    .ToList();
                case 14: return PersonsFilter
                    .Where(a => a.UseForLivingParts)
                    .ToList();
                case 15: return PersonsFilter
                    .Where(a => a.UseForCBS)
                    .ToList();
                case 16: return PersonsFilter
                    .Where(a => a.UseForCBSReader)
                    .ToList();
                case 17: return PersonsFilter
                    .Where(a => a.UseForPublicTalksLocal)
                    .ToList();
                case 18: return PersonsFilter
                    .Where(a => a.UseForPublicTalksAway)
                    .ToList();
                case 19: return PersonsFilter
                    .Where(a => a.UseForWeekendChairman)
                    .ToList();
                case 20: return PersonsFilter
                    .Where(a => a.UseForWatchtowerReader)
                    .ToList();
                case 21: return PersonsFilter
                    .Where(a => a.UseForCustomWeekendAssignment1)
                    .ToList();
                case 22: return PersonsFilter
                    .Where(a => a.UseForCustomWeekendAssignment2)
                    .ToList();
                case 23: return PersonsFilter
                    .Where(a => a.UseForHospitality)
                    .ToList();
                case 24: return PersonsFilter
                    .Where(a => a.UseForPublicWitnessing)
                    .ToList();
                case 25: return PersonsFilter
                    .Where(a => a.UseForConductFSGroups)
                    .ToList();
                case 26: return PersonsFilter
                    .Where(a => a.UseForCustomFS)
                    .ToList();
                case 27: return PersonsFilter
                    .Where(a => a.UseForFSPrayers)
                    .ToList();
                // Cases 28 through 36 read UseForDuty1 to UseForDuty9 in order, so the duty number
                // is the index minus 27; for example, 31 reads UseForDuty4.
                case 28: return PersonsFilter
                    .Where(a => a.UseForDuty1)
                    .ToList();
                case 29: return PersonsFilter
                    .Where(a => a.UseForDuty2)
                    .ToList();
                case 30: return PersonsFilter
                    .Where(a => a.UseForDuty3)
                    .ToList();
                case 31: return PersonsFilter
                    .Where(a => a.UseForDuty4)
                    .ToList();
                case 32: return PersonsFilter
                    .Where(a => a.UseForDuty5)
                    .ToList();
                case 33: return PersonsFilter
                    .Where(a => a.UseForDuty6)
                    .ToList();
                case 34: return PersonsFilter
                    .Where(a => a.UseForDuty7)
                    .ToList();
                case 35: return PersonsFilter
                    .Where(a => a.UseForDuty8)
                    .ToList();
                case 36: return PersonsFilter
                    .Where(a => a.UseForDuty9)
                    .ToList();
                case 37: return PersonsFilter
                    .Where(a => a.UseForMaintenance)
                    .ToList();
                // Cases 38 through 41 read cleaning types 1 to 4 (index minus 37), and cases 42
                // and 43 read garden care types 1 and 2 (index minus 41).
                case 38: return PersonsFilter
                    .Where(a => a.UseForCleaningType1)
                    .ToList();
                case 39: return PersonsFilter
                    .Where(a => a.UseForCleaningType2)
                    .ToList();
                case 40: return PersonsFilter
                    .Where(a => a.UseForCleaningType3)
                    .ToList();
                case 41: return PersonsFilter
                    .Where(a => a.UseForCleaningType4)
                    .ToList();
                case 42: return PersonsFilter
                    .Where(a => a.UseForGardenCareType1)
                    .ToList();
                case 43: return PersonsFilter
                    .Where(a => a.UseForGardenCareType2)
                    .ToList();
                // Negative values and any value above 43 land here. They get a new empty list
                // rather than null, so callers can enumerate the result without a null check.
                default: return new List<Person>();
            }
        }
    }
}
