/*
 * Turns the numeric SelectedEmailToPersonsFilter into a list of Person objects. Each index picks
 * one filter, run over PersonsListHere or, for the last two cases, over PersonsList. Most filters
 * also limit the result to the selected field service group, and a SelectedFieldServiceGroup ID of
 * -1 lets every group through. Nothing is cached: each read runs the filter again and builds a new
 * List, so changes to the source lists show on the next read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

public sealed partial class CongregationDataViewModel : MicroMvvm.ObservableObject {
    /// <summary>
    /// The getter returns a new list, so adding or removing items in it leaves PersonsListHere
    /// unchanged.
    /// </summary>
    public System.Collections.Generic.List<NWS_Desktop.Models.Person> EmailToPersonsFilter {
        get {
            switch (SelectedEmailToPersonsFilter) {
            case 0:
                // OrderBy is a stable sort, so people with equal keys from
                // DelegateCache.Instance.IsInactive keep their order from PersonsListHere. This is
                // the only case that sorts.
                return PersonsListHere.Where(IsInGroup).OrderBy(DelegateCache.Instance.IsInactive).ToList();
            case 1:
                return PersonsListHere.Where(IsPublisherInGroup).ToList();
            case 2:
                // Each lambda repeats the group test. With SelectedFieldServiceGroup.ID 3, a
                // person with FieldServiceGroupID 3 passes and one with 5 fails, while ID -1 lets
                // both pass. SelectedFieldServiceGroup is read for each person, so it must be set
                // whenever the list has people.
                return PersonsListHere.Where(a => a.Active && a.Privilege != Privilege.No && (a.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
            case 3:
                return PersonsListHere.Where(IsActiveNonRegularInGroup).ToList();
            case 4:
                // Mirrors case 2 but keeps only people whose Active flag is false.
                return PersonsListHere.Where(a => !a.Active && a.Privilege != Privilege.No && (a.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
            case 5:
                return PersonsListHere.Where(a => a.Privilege == Privilege.UBP && (a.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
            case 6:
                return PersonsListHere.Where(IsNotPublisherInGroup).ToList();
            case 7:
                return PersonsListHere.Where(IsBaptizedMemberInGroup).ToList();
            case 8:
                return PersonsListHere.Where(IsElderInGroup).ToList();
            case 9:
                return PersonsListHere.Where(IsMinisterialServantOnlyInGroup).ToList();
            case 10:
                return PersonsListHere.Where(IsElderOrMinisterialMemberInGroup).ToList();
            case 11:
                // Requires Active and Male, then drops both E and MS. Unlike cases 12 and 13, it
                // does not exclude Privilege.No.
                return PersonsListHere.Where(a => a.Active && a.Gender == Gender.Male && a.Privilege != Privilege.E  && a.Privilege != Privilege.MS && (a.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
            case 12:
                // Cases 12 and 13 do not check Active, so inactive people with a matching
                // privilege are included.
                return PersonsListHere.Where(a => a.Gender == Gender.Male && a.Privilege != Privilege.No && a.Privilege != Privilege.UBP && (a.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
            case 13:
                return PersonsListHere.Where(a => a.Gender == Gender.Female && a.Privilege != Privilege.No && a.Privilege != Privilege.UBP && (a.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
            case 14:
                return PersonsListHere.Where(IsPioneerOrReportedThisMonth).ToList();
            case 15:
                return PersonsListHere.Where(IsRegularPioneerInSelectedGroup).ToList();
            case 16:
                // A person passes with AuxiliaryPioneer status, or with a report that has AP set
                // and is dated in the month and year of DateTime.Now. A report from the same month
                // of the previous year fails the year test. MatchesPersonIDOrID ties each report
                // to the person, and PublisherReportsList is copied with ToList for every person
                // checked.
                return PersonsListHere.Where(a => (a.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1) && (a.PioneerStatus == PioneerStatusTypes.AuxiliaryPioneer || PublisherReportsList.ToList().Any(e => a.MatchesPersonIDOrID(e.PersonID) && e.Date.Month == DateTime.Now.Month && e.Date.Year == DateTime.Now.Year && e.AP))).ToList();
            case 17:
                return PersonsListHere.Where(IsSpecialPioneerInGroup).ToList();
            case 18:
                return PersonsListHere.Where(a => a.PioneerStatus == PioneerStatusTypes.FieldMissionary && (a.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
            case 19:
                return PersonsListHere.Where(IsOverseerInGroup).ToList();
            case 20:
                return PersonsListHere.Where(IsAssistantInSelectedGroup).ToList();
            case 21:
                return PersonsListHere.Where(a => a.FamilyHead && (a.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
            case 22:
                return PersonsListHere.Where(IsElderlyOrInfirmInGroup).ToList();
            case 23:
                return PersonsListHere.Where(a => a.Child && (a.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
            case 24:
                return PersonsListHere.Where(IsBlindInSelectedGroup).ToList();
            case 25:
                return PersonsListHere.Where(IsDeafInSelectedGroup).ToList();
            case 27:
                return PersonsListHere.Where(HasCustomInformation1InGroup).ToList();
            case 28:
                return PersonsListHere.Where(IsAnointedInSelectedGroup).ToList();
            case 29:
                return PersonsListHere.Where(HasKingdomHallKeyInGroup).ToList();
            case 30:
                return PersonsListHere.Where(IsCustomSpiritual1InGroup).ToList();
            case 31:
                return PersonsListHere.Where(a => a.CustomSpiritual2 && (a.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
            case 32:
                return PersonsListHere.Where(IsCustomSpiritual3InGroup).ToList();
            case 33:
                return PersonsListHere.Where(IsCustomSpiritual4InSelectedGroup).ToList();
            case 34:
                return PersonsListHere.Where(a => a.CustomSpiritual5 && (a.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
            case 35:
                return PersonsListHere.Where(IsCustomSpiritual6InGroup).ToList();
            case 36:
                return PersonsListHere.Where(a => a.CustomSpiritual7 && (a.FieldServiceGroupID == SelectedFieldServiceGroup.ID || SelectedFieldServiceGroup.ID == -1)).ToList();
            case 37:
                return PersonsListHere.Where(DoesNotReportHereInSelectedGroup).ToList();
            case 38:
                // Cases 38 and 39 read PersonsList instead of PersonsListHere and apply no group
                // test, so the selected field service group does not affect them.
                return PersonsList.Where(DelegateCache.Instance.IsRemovedNotMoved).ToList();
            case 39:
                return PersonsList.Where(a => a.Moved).ToList();
            default:
                // Any index without a case, including 26, negative values and anything above 39,
                // gives a new empty list instead of throwing.
                return new List<Person> { };
            }
        }
    }
}
