/*
 * Builds the list of people for the selected filter category, choosing among 41 cases by the
 * integer SelectedPersonFilter. Most cases start from PersonsFilteredBySearch and keep only people
 * in the selected field service group, where a group ID of -1 stands for all groups. Case 0 reads
 * PersonsEveryoneFilteredBySearch and sorts its result, while cases 39 and 40 read PersonsList
 * directly, skipping both the search and the group restriction. Nothing is cached, so each read
 * reflects the current selections and source collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

public sealed partial class CongregationDataViewModel : MicroMvvm.ObservableObject
{
    public List<Person> PersonsFilter
    {
        // Every read runs the matching query again and returns a new list, so callers must read
        // the property again after SelectedPersonFilter, SelectedFieldServiceGroup or the source
        // lists change.
        get
        {
            switch (SelectedPersonFilter)
            {
                // Case 0 is the only sorted case and the only one using
                // PersonsEveryoneFilteredBySearch. OrderBy and ThenBy are stable, so people with
                // equal IsRemoved and IsInactive keys keep their source order.
                case 0:
                    return PersonsEveryoneFilteredBySearch.Where(IsInGroupNotMoved)
                        .OrderBy(DelegateCache.Instance.IsRemoved).ThenBy(DelegateCache.Instance.IsInactive).ToList();
                case 1:
                    // The group test keeps a person when FieldServiceGroupID equals the selected
                    // ID, or when that ID is -1. For example, ID 3 keeps only group 3, while -1
                    // keeps everyone. SelectedFieldServiceGroup is read for each person, so it
                    // must be non-null whenever a group-restricted case runs.
                    return PersonsFilteredBySearch.Where((a) =>
                    (a.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                case 2:
                    return PersonsFilteredBySearch.Where(HasPrivilegeInGroup).ToList();
                case 3:
                    return PersonsFilteredBySearch.Where(IsActivePublisherInGroup).ToList();
                case 4:
                    return PersonsFilteredBySearch.Where(IsActiveIrregularInGroup).ToList();
                case 5:
                    return PersonsFilteredBySearch.Where(IsInactivePublisherInGroup).ToList();
                case 6:
                    return PersonsFilteredBySearch.Where(IsUnbaptizedPublisherInGroup).ToList();
                case 7:
                    // Keeps people whose Privilege is exactly Privilege.No, within the selected
                    // group.
                    return PersonsFilteredBySearch.Where((a) =>
                    (a.Privilege == Privilege.No) &&
                    (a.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                case 8:
                    return PersonsFilteredBySearch.Where(IsBaptizedPublisherInGroup).ToList();
                case 9:
                    // Keeps people whose Privilege is exactly Privilege.E, within the selected
                    // group.
                    return PersonsFilteredBySearch.Where((a) =>
                    (a.Privilege == Privilege.E) &&
                    (a.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                case 10:
                    return PersonsFilteredBySearch.Where(IsMinisterialServantInGroup).ToList();
                case 11:
                    return PersonsFilteredBySearch.Where(IsElderOrMinisterialServantInGroup).ToList();
                case 12:
                    // Keeps active males who hold neither Privilege.E nor Privilege.MS, within the
                    // selected group.
                    return PersonsFilteredBySearch.Where((a) =>
                    (a.Active) &&
                    (a.Gender == Genders.Male) &&
                    (a.Privilege != Privilege.E && a.Privilege != Privilege.MS) &&
                    (a.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                case 13:
                    // Keeps males whose Privilege is anything other than No or UBP. Unlike case
                    // 12, it does not test Active.
                    return PersonsFilteredBySearch.Where((a) =>
                    (a.Gender == Genders.Male) && (a.Privilege != Privilege.No && a.Privilege != Privilege.UBP) &&
                    (a.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                case 14:
                    return PersonsFilteredBySearch.Where(IsSisterPublisherInGroup).ToList();
                case 15:
                    return PersonsFilteredBySearch.Where(HasReportsOrPioneerStatus).ToList();
                case 16:
                    return PersonsFilteredBySearch.Where(IsRegularPioneerInGroup).ToList();
                case 17:
                    // A person matches if their PioneerStatus is AuxiliaryPioneer, or if some
                    // report matched through MatchesPersonIDOrID has the AP flag and a date in the
                    // current calendar month and year. DateTime.Now is read at query time, so the
                    // same data can give a different result in a later month.
                    return PersonsFilteredBySearch.Where((a) =>
                    ((a.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)) &&
                    ((a.PioneerStatus == PioneerStatusTypes.AuxiliaryPioneer) ||
                    (PublisherReportsList.ToList().Any(e => a.MatchesPersonIDOrID(e.PersonID) &&
                    (e.Date.Month == DateTime.Now.Month) &&
                    (e.Date.Year == DateTime.Now.Year) &&
                    (e.AP))))).ToList();
                case 18:
                    // Keeps people with the SpecialPioneer status, within the selected group.
                    return PersonsFilteredBySearch.Where((a) =>
                    (a.PioneerStatus == PioneerStatusTypes.SpecialPioneer) &&
                    (a.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                case 19:
                    return PersonsFilteredBySearch.Where(IsFieldMissionaryInGroup).ToList();
                case 20:
                    // Keeps people whose GroupResponsibility is Overseer, within the selected
                    // group.
                    return PersonsFilteredBySearch.Where((a) =>
                    (a.GroupResponsibility == GroupResponsibilities.Overseer) &&
                    (a.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                case 21:
                    return PersonsFilteredBySearch.Where(IsAssistantInGroup).ToList();
                case 22:
                    return PersonsFilteredBySearch.Where(IsFamilyHeadInGroup).ToList();
                case 23:
                    // Keeps people flagged ElderlyInfirm, within the selected group.
                    return PersonsFilteredBySearch.Where((a) =>
                    (a.ElderlyInfirm) &&
                    (a.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
                case 24:
                    return PersonsFilteredBySearch.Where(IsChildInGroup).ToList();
                case 25:
                    return PersonsFilteredBySearch.Where(IsBlindInGroup).ToList();
                case 26:
                    return PersonsFilteredBySearch.Where(IsDeafInGroup).ToList();
                case 27:
                    return PersonsFilteredBySearch.Where(IsIncarceratedInGroup).ToList();
                case 28:
                    // Keeps people with CustomInformation1 set, within the selected group.
                    return PersonsFilteredBySearch.Where((a) =>
                    ((a.CustomInformation1) &&
                    (a.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1))).ToList();
                case 29:
                    return PersonsFilteredBySearch.Where(IsAnointedInGroup).ToList();
                case 30:
                    // Keeps people with the KingdomHallKey flag set, within the selected group.
                    return PersonsFilteredBySearch.Where((a) =>
                    ((a.KingdomHallKey) && (a.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1))).ToList();
                case 31:
                    // Cases 31, 33, 35 and 36 test CustomSpiritual1, 3, 5 and 6 inline. Each
                    // applies the same group condition as the named predicates.
                    return PersonsFilteredBySearch.Where((a) =>
                    ((a.CustomSpiritual1) && (a.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1))).ToList();
                case 32:
                    return PersonsFilteredBySearch.Where(IsCustomSpiritual2InGroup).ToList();
                case 33:
                    return PersonsFilteredBySearch.Where((a) =>
                    ((a.CustomSpiritual3) && (a.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1))).ToList();
                case 34:
                    return PersonsFilteredBySearch.Where(IsCustomSpiritual4InGroup).ToList();
                case 35:
                    return PersonsFilteredBySearch.Where((a) =>
                    ((a.CustomSpiritual5) && (a.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1))).ToList();
                case 36:
                    return PersonsFilteredBySearch.Where((a) =>
                    ((a.CustomSpiritual6) && (a.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1))).ToList();
                case 37:
                    return PersonsFilteredBySearch.Where(IsCustomSpiritual7InGroup).ToList();
                case 38:
                    return PersonsFilteredBySearch.Where(DoesNotReportHereInGroup).ToList();
                case 39:
                    // Starts from the full PersonsList, so neither the search text nor the
                    // selected group narrows this result.
                    return PersonsList.Where(DelegateCache.Instance.IsRemovedNotMoved).ToList();
                case 40:
                    // Keeps every person with Moved set, also ignoring the search and the group.
                    return PersonsList.Where((a) =>
                    (a.Moved)).ToList();
                default:
                    // Any other index, including a negative one, yields an empty list instead of
                    // throwing, so the view shows no rows.
                    return new List<Person>();
            }
        }
    }
}
