using System;
using System.Collections.Generic;
using System.Linq;
using MicroMvvm;
using NWS_Desktop.UI_Objects.Enums;

namespace NWS_Desktop.Models
{
    public partial class NWSDataObject : ObservableObject
    {
        /// <summary>
        /// Each read runs the query again and returns a new list. Changes made to a returned list
        /// are not kept, and every call sees the current SelectedPersonFilter and group.
        /// </summary>
        public List<Person> PersonsFilter
        {
            get
            {
                switch (SelectedPersonFilter)
                {
                    case 0:
                        // Case 0 reads PersonsEveryoneFilteredBySearch, unlike cases 1 to 38.
                        // Moved persons are left out here and are listed only under case 40.
                        // OrderBy on a bool puts false before true, so removed persons go to the
                        // end. Within each of those two blocks, active persons come before
                        // inactive ones. For example, (removed, inactive) pairs F/T, T/F, F/F come
                        // out as F/F, F/T, T/F.
                        return PersonsEveryoneFilteredBySearch.Where(x => x.Moved == false && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).OrderBy(x => x.Removed).ThenBy(x => x.Inactive).ToList();
                    case 1:
                        // A SelectedFieldServiceGroup.ID of -1 means all groups, and every case up
                        // to 38 repeats this test. SelectedFieldServiceGroup must be non-null
                        // whenever the source list has entries, because the predicate reads its ID
                        // for each person.
                        return PersonsFilteredBySearch.Where(x => x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1).ToList();
                    case 2:
                        return PersonsFilteredBySearch.Where(x => x.Privilege != Privilege.No && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                    case 3:
                        return PersonsFilteredBySearch.Where(x => x.Active == true && x.Privilege != Privilege.No && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                    case 4:
                        // This is the same set as case 3 with the further rule that Regular is
                        // false.
                        return PersonsFilteredBySearch.Where(x => x.Active == true && x.Privilege != Privilege.No && x.Regular == false && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                    case 5:
                        // This is the complement of case 3 on Active, among persons whose
                        // privilege is not No.
                        return PersonsFilteredBySearch.Where(x => x.Active == false && x.Privilege != Privilege.No && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                    case 6:
                        return PersonsFilteredBySearch.Where(x => x.Privilege == Privilege.UBP && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                    case 7:
                        return PersonsFilteredBySearch.Where(x => x.Privilege == Privilege.No && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                    case 8:
                        // This keeps every privilege except No and UBP. Cases 13 and 14 split this
                        // set by gender.
                        return PersonsFilteredBySearch.Where(x => x.Privilege != Privilege.No && x.Privilege != Privilege.UBP && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                    case 9:
                        return PersonsFilteredBySearch.Where(x => x.Privilege == Privilege.E && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                    case 10:
                        return PersonsFilteredBySearch.Where(x => x.Privilege == Privilege.MS && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                    case 11:
                        return PersonsFilteredBySearch.Where(x => (x.Privilege == Privilege.E || x.Privilege == Privilege.MS) && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                    case 12:
                        // This keeps active males who are neither E nor MS, so persons with
                        // Privilege.No are included.
                        return PersonsFilteredBySearch.Where(x => x.Active == true && x.Gender == Gender.Male && (x.Privilege != Privilege.E && x.Privilege != Privilege.MS) && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                    case 13:
                        return PersonsFilteredBySearch.Where(x => x.Gender == Gender.Male && x.Privilege != Privilege.No && x.Privilege != Privilege.UBP && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                    case 14:
                        return PersonsFilteredBySearch.Where(x => x.Gender == Gender.Female && x.Privilege != Privilege.No && x.Privilege != Privilege.UBP && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                    case 15:
                        // A report with AP set counts as pioneering even when PioneerStatus is
                        // None. Only a report dated in the current local month and year counts, so
                        // the same month of an earlier year does not match.
                        return PersonsFilteredBySearch.Where(x => (x.PioneerStatus != PioneerStatusTypes.None
                        || PublisherReportsList.ToList().Any(y => y.PersonID == x.PersonID && y.Date.Month == DateTime.Now.Month && y.Date.Year == DateTime.Now.Year && y.AP == true))
                        && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                    case 16:
                        return PersonsFilteredBySearch.Where(x => x.PioneerStatus == PioneerStatusTypes.RegularPioneer && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                    case 17:
                        // This matches persons whose status is AuxiliaryPioneer, or who have an AP
                        // report for the current month and year. It uses the same report rule as
                        // case 15.
                        return PersonsFilteredBySearch.Where(x => (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)
                        && (x.PioneerStatus == PioneerStatusTypes.AuxiliaryPioneer || PublisherReportsList.ToList().Any(y => y.PersonID == x.PersonID && y.Date.Month == DateTime.Now.Month && y.Date.Year == DateTime.Now.Year && y.AP == true))).ToList();
                    case 18:
                        return PersonsFilteredBySearch.Where(x => x.PioneerStatus == PioneerStatusTypes.SpecialPioneer && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                    case 19:
                        return PersonsFilteredBySearch.Where(x => x.PioneerStatus == PioneerStatusTypes.FieldMissionary && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                    case 20:
                        return PersonsFilteredBySearch.Where(x => x.GroupResponsibility == GroupResponsibilities.Overseer && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                    case 21:
                        return PersonsFilteredBySearch.Where(x => x.GroupResponsibility == GroupResponsibilities.Assistant && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                    case 22:
                        return PersonsFilteredBySearch.Where(x => x.FamilyHead && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                    case 23:
                        return PersonsFilteredBySearch.Where(x => x.ElderlyInfirm && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                    case 24:
                        return PersonsFilteredBySearch.Where(x => x.Child && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                    case 25:
                        return PersonsFilteredBySearch.Where(x => x.Blind && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                    case 26:
                        return PersonsFilteredBySearch.Where(x => x.Deaf && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                    case 27:
                        return PersonsFilteredBySearch.Where(x => x.Incarcerated && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                    case 28:
                        return PersonsFilteredBySearch.Where(x => x.CustomInformation1 && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                    case 29:
                        return PersonsFilteredBySearch.Where(x => x.Anointed && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                    case 30:
                        return PersonsFilteredBySearch.Where(x => x.KingdomHallKey && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                    case 31:
                        return PersonsFilteredBySearch.Where(x => x.CustomSpiritual1 && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                    case 32:
                        return PersonsFilteredBySearch.Where(x => x.CustomSpiritual2 && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                    case 33:
                        return PersonsFilteredBySearch.Where(x => x.CustomSpiritual3 && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                    case 34:
                        return PersonsFilteredBySearch.Where(x => x.CustomSpiritual4 && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                    case 35:
                        return PersonsFilteredBySearch.Where(x => x.CustomSpiritual5 && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                    case 36:
                        return PersonsFilteredBySearch.Where(x => x.CustomSpiritual6 && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                    case 37:
                        return PersonsFilteredBySearch.Where(x => x.CustomSpiritual7 && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                    case 38:
                        return PersonsFilteredBySearch.Where(x => x.DoesNotReportHere && (x.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                    case 39:
                        // Cases 39 and 40 skip both the search filter and the group filter and
                        // read PersonsList directly. SelectedFieldServiceGroup is not read here. A
                        // person who is both moved and removed appears only under case 40.
                        return PersonsList.Where(x => x.Moved == false && x.Removed).ToList();
                    case 40:
                        return PersonsList.Where(x => x.Moved).ToList();
                    // An index outside 0 to 40 gives an empty list, never null.
                    default:
                        return new List<Person>();
                }
            }
        }
    }
}
