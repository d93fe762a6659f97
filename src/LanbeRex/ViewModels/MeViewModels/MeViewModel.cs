/*
 * Pushes change notifications to the WPF view for the dashboard status properties of MeViewModel,
 * so that bound controls read their getters again and show current values. RefreshStatusDisplay is
 * the only method here. It reads no data and sets no fields. It only calls RaisePropertyChanged,
 * inherited from ObservableObject, with each property name as a string. The notifications run
 * region by region (VE, GO, PTC, SO, TS, Literature Servant, Attendant), then come the completion
 * and overdue flags, then the tick and warning indicators. Code that changes the data behind these
 * properties has to call this method afterwards, or the view keeps its old values.
 */
using MicroMvvm;
using ThinkGeo.UI.Wpf;
using ThinkGeo.Core;

namespace LanbeRex.ViewModels.MeViewModels
{
    partial class MeViewModel : ObservableObject
    {
        /// <summary>
        /// Takes no input and returns nothing. Each RaisePropertyChanged call tells the bindings on
        /// that exact, case-sensitive property name to call the getter again, so the view shows
        /// whatever the getters return at that moment. The names are plain strings, not nameof
        /// expressions, so renaming a property still compiles, but its binding stops refreshing
        /// unless the matching string here is renamed too. Every numbered list here has six slots,
        /// and each slot has a value, a Has or Is flag and a Display string; all three are raised
        /// so a row's visibility and text stay in step.
        /// </summary>
        private void RefreshStatusDisplay()
        {
            //village elders
            #region VE

            #region Secretary missing reports
            //don't show "secretary has not submitted field service reports, empty"
            RaisePropertyChanged("SecretaryMissingReportsDisplay");
            //show person <1/date>
            RaisePropertyChanged("SecretaryMissingReportDate1");
            // Slots 2 to 6 follow slot 1. This method refreshes only these six, so a seventh
            // report date would need its own property and its own call here before any row bound
            // to it refreshes.
            RaisePropertyChanged("SecretaryMissingReportDate2");
            RaisePropertyChanged("SecretaryMissingReportDate3");
            RaisePropertyChanged("SecretaryMissingReportDate4");
            RaisePropertyChanged("SecretaryMissingReportDate5");
            RaisePropertyChanged("SecretaryMissingReportDate6");
            //show person <1/name> if exists
            RaisePropertyChanged("HasSecretaryMissingReportPerson1");
            // All six Has flags are raised, however many entries exist now. This lets a slot that
            // held a person at the last refresh be read again and change its state; skipping a
            // slot would leave its row showing what it showed before.
            RaisePropertyChanged("HasSecretaryMissingReportPerson2");
            RaisePropertyChanged("HasSecretaryMissingReportPerson3");
            RaisePropertyChanged("HasSecretaryMissingReportPerson4");
            RaisePropertyChanged("HasSecretaryMissingReportPerson5");
            RaisePropertyChanged("HasSecretaryMissingReportPerson6");
            //show person <1/name>
            RaisePropertyChanged("SecretaryMissingReportPerson1Display");
            // Each of the six Display strings is raised on its own name, because a binding matches
            // the exact property name and one notification never covers another slot.
            RaisePropertyChanged("SecretaryMissingReportPerson2Display");
            RaisePropertyChanged("SecretaryMissingReportPerson3Display");
            RaisePropertyChanged("SecretaryMissingReportPerson4Display");
            RaisePropertyChanged("SecretaryMissingReportPerson5Display");
            RaisePropertyChanged("SecretaryMissingReportPerson6Display");
            #endregion

            #region Congregation field service report not submitted
            //don't show "congregation not submitted field service reports on"
            RaisePropertyChanged("CongregationFieldServiceReportsNotSubmittedDisplay");
            //hide if no value
            RaisePropertyChanged("CongregationFieldServiceReportNotSubmitted1Date");
            // As in the secretary list, dates 2 to 6 are each raised on their own name, so a
            // binding on slot 4 refreshes only from the call that names slot 4.
            RaisePropertyChanged("CongregationFieldServiceReportNotSubmitted2Date");
            RaisePropertyChanged("CongregationFieldServiceReportNotSubmitted3Date");
            RaisePropertyChanged("CongregationFieldServiceReportNotSubmitted4Date");
            RaisePropertyChanged("CongregationFieldServiceReportNotSubmitted5Date");
            RaisePropertyChanged("CongregationFieldServiceReportNotSubmitted6Date");
            //show date <1/date> if exists
            RaisePropertyChanged("IsCongregationFieldServiceReportNotSubmitted1");
            // These Is flags pair one to one with the dates above. If a flag were left out, its
            // row would keep the visibility it had before this refresh while its date changed.
            RaisePropertyChanged("IsCongregationFieldServiceReportNotSubmitted2");
            RaisePropertyChanged("IsCongregationFieldServiceReportNotSubmitted3");
            RaisePropertyChanged("IsCongregationFieldServiceReportNotSubmitted4");
            RaisePropertyChanged("IsCongregationFieldServiceReportNotSubmitted5");
            RaisePropertyChanged("IsCongregationFieldServiceReportNotSubmitted6");
            //show date <1/date>
            RaisePropertyChanged("CongregationFieldServiceReportNotSubmitted1Display");
            // Display text for the six congregation slots. With it raised, the date, the flag and
            // the text of each slot have all been told to read again.
            RaisePropertyChanged("CongregationFieldServiceReportNotSubmitted2Display");
            RaisePropertyChanged("CongregationFieldServiceReportNotSubmitted3Display");
            RaisePropertyChanged("CongregationFieldServiceReportNotSubmitted4Display");
            RaisePropertyChanged("CongregationFieldServiceReportNotSubmitted5Display");
            RaisePropertyChanged("CongregationFieldServiceReportNotSubmitted6Display");
            #endregion

            #region Not assigned to a field service group
            //don't show "congregation publishers not in a field service group"
            RaisePropertyChanged("PublishersNotAssignedGroupDisplay");
            //show field service group <1/name> if exists
            //is not empty
            RaisePropertyChanged("NotAssignedGroupPerson1");
            // The slot values here are named Person rather than Date, but each slot still has the
            // same value, Has flag and Display triple.
            RaisePropertyChanged("NotAssignedGroupPerson2");
            RaisePropertyChanged("NotAssignedGroupPerson3");
            RaisePropertyChanged("NotAssignedGroupPerson4");
            RaisePropertyChanged("NotAssignedGroupPerson5");
            RaisePropertyChanged("NotAssignedGroupPerson6");
            //show field service group <1/name>
            RaisePropertyChanged("HasNotAssignedGroupPerson1");
            // Has flags for the unassigned list, slots 2 to 6 after slot 1. All six are raised on
            // every call, not only the slots that hold someone now.
            RaisePropertyChanged("HasNotAssignedGroupPerson2");
            RaisePropertyChanged("HasNotAssignedGroupPerson3");
            RaisePropertyChanged("HasNotAssignedGroupPerson4");
            RaisePropertyChanged("HasNotAssignedGroupPerson5");
            RaisePropertyChanged("HasNotAssignedGroupPerson6");
            //show field service group <1/name>
            RaisePropertyChanged("NotAssignedGroupPerson1Display");
            // Display strings for the unassigned list, which complete the triple for each of the
            // six slots.
            RaisePropertyChanged("NotAssignedGroupPerson2Display");
            RaisePropertyChanged("NotAssignedGroupPerson3Display");
            RaisePropertyChanged("NotAssignedGroupPerson4Display");
            RaisePropertyChanged("NotAssignedGroupPerson5Display");
            RaisePropertyChanged("NotAssignedGroupPerson6Display");
            #endregion

            #region Field service groups don't have overseer or assistant
            //don't show "field service groups don't have overseer or assistant"
            RaisePropertyChanged("FieldServiceGroupsMissingOverseerAssistantDisplay");
            //show field service group <1/name> if exists
            //is not empty
            RaisePropertyChanged("FieldServiceGroupMissingOverseerAssistant1");
            // Group values for slots 2 to 6. This method refreshes only slots 1 to 6 of this list.
            RaisePropertyChanged("FieldServiceGroupMissingOverseerAssistant2");
            RaisePropertyChanged("FieldServiceGroupMissingOverseerAssistant3");
            RaisePropertyChanged("FieldServiceGroupMissingOverseerAssistant4");
            RaisePropertyChanged("FieldServiceGroupMissingOverseerAssistant5");
            RaisePropertyChanged("FieldServiceGroupMissingOverseerAssistant6");
            //show field service group <1/name>
            RaisePropertyChanged("HasFieldServiceGroupMissingOverseerAssistant1");
            // Has flags for the six group slots, raised in the same order as the values so each
            // flag follows its value.
            RaisePropertyChanged("HasFieldServiceGroupMissingOverseerAssistant2");
            RaisePropertyChanged("HasFieldServiceGroupMissingOverseerAssistant3");
            RaisePropertyChanged("HasFieldServiceGroupMissingOverseerAssistant4");
            RaisePropertyChanged("HasFieldServiceGroupMissingOverseerAssistant5");
            RaisePropertyChanged("HasFieldServiceGroupMissingOverseerAssistant6");
            //show field service group <1/name>
            RaisePropertyChanged("FieldServiceGroupMissingOverseerAssistant1Display");
            // Display strings for the six group slots. The next region raises a single flag and
            // has no slot list.
            RaisePropertyChanged("FieldServiceGroupMissingOverseerAssistant2Display");
            RaisePropertyChanged("FieldServiceGroupMissingOverseerAssistant3Display");
            RaisePropertyChanged("FieldServiceGroupMissingOverseerAssistant4Display");
            RaisePropertyChanged("FieldServiceGroupMissingOverseerAssistant5Display");
            RaisePropertyChanged("FieldServiceGroupMissingOverseerAssistant6Display");
            #endregion

            #region Field service groups are not completed
            //Field service groups: COMPLETED
            RaisePropertyChanged("IsSecretaryFieldServiceGroupsCompleted");
            #endregion
            #region Secretary Missing Contact Info
            //don't show "congregation publishers do not have contact information"
            RaisePropertyChanged("SecretaryMissingContactInfoDisplay");
            // Person values for slots 1 to 6 follow straight after the header notification. The
            // Has flags and Display strings below complete each slot.
            RaisePropertyChanged("SecretaryMissingContactInfoPerson1");
            RaisePropertyChanged("SecretaryMissingContactInfoPerson2");
            RaisePropertyChanged("SecretaryMissingContactInfoPerson3");
            RaisePropertyChanged("SecretaryMissingContactInfoPerson4");
            RaisePropertyChanged("SecretaryMissingContactInfoPerson5");
            RaisePropertyChanged("SecretaryMissingContactInfoPerson6");
            //show person <1/name>
            RaisePropertyChanged("HasSecretaryMissingContactInfoPerson1");
            // Raised for all six slots on every call, including slots past the current number of
            // people, so a slot that held a person before has its flag read again.
            RaisePropertyChanged("HasSecretaryMissingContactInfoPerson2");
            RaisePropertyChanged("HasSecretaryMissingContactInfoPerson3");
            RaisePropertyChanged("HasSecretaryMissingContactInfoPerson4");
            RaisePropertyChanged("HasSecretaryMissingContactInfoPerson5");
            RaisePropertyChanged("HasSecretaryMissingContactInfoPerson6");
            //show person <1/name>
            RaisePropertyChanged("SecretaryMissingContactInfoPerson1Display");
            // Display strings for the contact list. A binding on any of them refreshes only from
            // its own exact name.
            RaisePropertyChanged("SecretaryMissingContactInfoPerson2Display");
            RaisePropertyChanged("SecretaryMissingContactInfoPerson3Display");
            RaisePropertyChanged("SecretaryMissingContactInfoPerson4Display");
            RaisePropertyChanged("SecretaryMissingContactInfoPerson5Display");
            RaisePropertyChanged("SecretaryMissingContactInfoPerson6Display");
            #endregion
            #region Secretary Missing Emergency Contact
            //don't show "congregation publishers do not have emergency contacts"
            RaisePropertyChanged("SecretaryMissingEmergencyContactsDisplay");
            // Emergency contact person values for slots 1 to 6, laid out like the contact
            // information list just above, with the same six slots.
            RaisePropertyChanged("SecretaryMissingEmergencyContactsPerson1");
            RaisePropertyChanged("SecretaryMissingEmergencyContactsPerson2");
            RaisePropertyChanged("SecretaryMissingEmergencyContactsPerson3");
            RaisePropertyChanged("SecretaryMissingEmergencyContactsPerson4");
            RaisePropertyChanged("SecretaryMissingEmergencyContactsPerson5");
            RaisePropertyChanged("SecretaryMissingEmergencyContactsPerson6");
            //show person <1/name>
            RaisePropertyChanged("HasSecretaryMissingEmergencyContactsPerson1");
            // Has flags for the emergency contact slots, one notification per slot, so each row's
            // visibility binding is read again on its own.
            RaisePropertyChanged("HasSecretaryMissingEmergencyContactsPerson2");
            RaisePropertyChanged("HasSecretaryMissingEmergencyContactsPerson3");
            RaisePropertyChanged("HasSecretaryMissingEmergencyContactsPerson4");
            RaisePropertyChanged("HasSecretaryMissingEmergencyContactsPerson5");
            RaisePropertyChanged("HasSecretaryMissingEmergencyContactsPerson6");
            //show person <1/name>
            RaisePropertyChanged("SecretaryMissingEmergencyContactsPerson1Display");
            // Display strings for the emergency contact slots. After them the VE region raises one
            // up-to-date flag and then moves on to the CLM lists.
            RaisePropertyChanged("SecretaryMissingEmergencyContactsPerson2Display");
            RaisePropertyChanged("SecretaryMissingEmergencyContactsPerson3Display");
            RaisePropertyChanged("SecretaryMissingEmergencyContactsPerson4Display");
            RaisePropertyChanged("SecretaryMissingEmergencyContactsPerson5Display");
            RaisePropertyChanged("SecretaryMissingEmergencyContactsPerson6Display");
            #endregion
            #region Congregation Contact Information Missing
            //don't show contact information missing
            RaisePropertyChanged("IsSecretaryContactInformationUpToDate");
            #endregion

            #region CLM not all parts scheduled
            //don't show CLM not yet filled out
            RaisePropertyChanged("CLMPartsNotScheduledText");
            //show date <1/date> if exists
            RaisePropertyChanged("CLMPart1NotScheduledDate");
            // CLM dates for slots 2 to 6. In these names the digit comes right after CLMPart
            // rather than at the end, so a search for these properties has to use that form.
            RaisePropertyChanged("CLMPart2NotScheduledDate");
            RaisePropertyChanged("CLMPart3NotScheduledDate");
            RaisePropertyChanged("CLMPart4NotScheduledDate");
            RaisePropertyChanged("CLMPart5NotScheduledDate");
            RaisePropertyChanged("CLMPart6NotScheduledDate");
            //has an item
            RaisePropertyChanged("IsCLMPart1NotScheduled");
            // Is flags for the six CLM slots. As in every list here, they are raised whether or
            // not the slot holds an item now.
            RaisePropertyChanged("IsCLMPart2NotScheduled");
            RaisePropertyChanged("IsCLMPart3NotScheduled");
            RaisePropertyChanged("IsCLMPart4NotScheduled");
            RaisePropertyChanged("IsCLMPart5NotScheduled");
            RaisePropertyChanged("IsCLMPart6NotScheduled");
            //show CLM has a missing part <1/part number>
            RaisePropertyChanged("CLMPart1NotScheduledDisplay");
            // Display strings for the six CLM slots, which complete each slot's date, flag and
            // text.
            RaisePropertyChanged("CLMPart2NotScheduledDisplay");
            RaisePropertyChanged("CLMPart3NotScheduledDisplay");
            RaisePropertyChanged("CLMPart4NotScheduledDisplay");
            RaisePropertyChanged("CLMPart5NotScheduledDisplay");
            RaisePropertyChanged("CLMPart6NotScheduledDisplay");
            #endregion
            #region CLM Not On Schedule
            //don't show CLM Conflicts
            RaisePropertyChanged("CLMAwayConflictsText");
            //show conflict item <1/date>
            RaisePropertyChanged("CLMAwayPeriodConflict1Date");
            // Away-period conflict dates 2 to 6. The header of this list is CLMAwayConflictsText,
            // with a Text suffix rather than the Display suffix most headers here use.
            RaisePropertyChanged("CLMAwayPeriodConflict2Date");
            RaisePropertyChanged("CLMAwayPeriodConflict3Date");
            RaisePropertyChanged("CLMAwayPeriodConflict4Date");
            RaisePropertyChanged("CLMAwayPeriodConflict5Date");
            RaisePropertyChanged("CLMAwayPeriodConflict6Date");
            //hasconflict item <1/date>
            RaisePropertyChanged("HasCLMAwayPeriodConflict1");
            // Has flags for the six conflict slots. The prefixes differ from list to list, Has
            // here and Is in the CLM list above, so each name has to be checked against its own
            // list.
            RaisePropertyChanged("HasCLMAwayPeriodConflict2");
            RaisePropertyChanged("HasCLMAwayPeriodConflict3");
            RaisePropertyChanged("HasCLMAwayPeriodConflict4");
            RaisePropertyChanged("HasCLMAwayPeriodConflict5");
            RaisePropertyChanged("HasCLMAwayPeriodConflict6");
            //conflict item <1/Date>
            RaisePropertyChanged("CLMAwayPeriodConflict1Display");
            // Display strings for the six conflict slots. This ends the VE region, and the GO
            // region begins with a single completed flag.
            RaisePropertyChanged("CLMAwayPeriodConflict2Display");
            RaisePropertyChanged("CLMAwayPeriodConflict3Display");
            RaisePropertyChanged("CLMAwayPeriodConflict4Display");
            RaisePropertyChanged("CLMAwayPeriodConflict5Display");
            RaisePropertyChanged("CLMAwayPeriodConflict6Display");
            #endregion

            #endregion

            //group overseer
            #region GO
            #region Field service groups
            //Field service groups: COMPLETED
            RaisePropertyChanged("IsGroupOverseerFieldServiceGroupsCompleted");
            #endregion

            #region My Group Not Submitted Field Service
            //don't show "you have not submitted field service reports, empty"
            RaisePropertyChanged("FieldServiceGroupMissingReportsDisplay");
            //show person <1/date>
            RaisePropertyChanged("FieldServiceGroupMissingReportPerson1");
            // Group report person values for slots 2 to 6, raised after slot 1 under names built
            // from FieldServiceGroupMissingReportPerson and the slot digit.
            RaisePropertyChanged("FieldServiceGroupMissingReportPerson2");
            RaisePropertyChanged("FieldServiceGroupMissingReportPerson3");
            RaisePropertyChanged("FieldServiceGroupMissingReportPerson4");
            RaisePropertyChanged("FieldServiceGroupMissingReportPerson5");
            RaisePropertyChanged("FieldServiceGroupMissingReportPerson6");
            //show person has row
            RaisePropertyChanged("HasFieldServiceGroupMissingReportPerson1");
            // Has flags for the six group report slots, raised after all six values and before any
            // Display string.
            RaisePropertyChanged("HasFieldServiceGroupMissingReportPerson2");
            RaisePropertyChanged("HasFieldServiceGroupMissingReportPerson3");
            RaisePropertyChanged("HasFieldServiceGroupMissingReportPerson4");
            RaisePropertyChanged("HasFieldServiceGroupMissingReportPerson5");
            RaisePropertyChanged("HasFieldServiceGroupMissingReportPerson6");
            //show person <1/name>
            RaisePropertyChanged("FieldServiceGroupMissingReportPerson1Display");
            // Display strings for the six group report slots. A slot is complete once its value,
            // flag and text have all been raised.
            RaisePropertyChanged("FieldServiceGroupMissingReportPerson2Display");
            RaisePropertyChanged("FieldServiceGroupMissingReportPerson3Display");
            RaisePropertyChanged("FieldServiceGroupMissingReportPerson4Display");
            RaisePropertyChanged("FieldServiceGroupMissingReportPerson5Display");
            RaisePropertyChanged("FieldServiceGroupMissingReportPerson6Display");
            #endregion

            #region Field Service Group Missing Contact Info
            //don't show "congregation publishers do not have contact information"
            RaisePropertyChanged("FieldServiceGroupMissingContactInfoDisplay");
            // Group contact person values for slots 1 to 6. They match the
            // SecretaryMissingContactInfo list in the VE region but use the FieldServiceGroup
            // prefix, so the two lists refresh on their own.
            RaisePropertyChanged("FieldServiceGroupMissingContactInfoPerson1");
            RaisePropertyChanged("FieldServiceGroupMissingContactInfoPerson2");
            RaisePropertyChanged("FieldServiceGroupMissingContactInfoPerson3");
            RaisePropertyChanged("FieldServiceGroupMissingContactInfoPerson4");
            RaisePropertyChanged("FieldServiceGroupMissingContactInfoPerson5");
            RaisePropertyChanged("FieldServiceGroupMissingContactInfoPerson6");
            //show person <1/name>
            RaisePropertyChanged("HasFieldServiceGroupMissingContactInfoPerson1");
            // Has flags for the group contact slots. All six are raised on every call, so an
            // emptied slot's flag is read again too.
            RaisePropertyChanged("HasFieldServiceGroupMissingContactInfoPerson2");
            RaisePropertyChanged("HasFieldServiceGroupMissingContactInfoPerson3");
            RaisePropertyChanged("HasFieldServiceGroupMissingContactInfoPerson4");
            RaisePropertyChanged("HasFieldServiceGroupMissingContactInfoPerson5");
            RaisePropertyChanged("HasFieldServiceGroupMissingContactInfoPerson6");
            //show person <1/name>
            RaisePropertyChanged("FieldServiceGroupMissingContactInfoPerson1Display");
            // Display strings for the group contact slots. A slot or list added to the view later
            // needs a matching call in this method to refresh.
            RaisePropertyChanged("FieldServiceGroupMissingContactInfoPerson2Display");
            RaisePropertyChanged("FieldServiceGroupMissingContactInfoPerson3Display");
            RaisePropertyChanged("FieldServiceGroupMissingContactInfoPerson4Display");
            RaisePropertyChanged("FieldServiceGroupMissingContactInfoPerson5Display");
            RaisePropertyChanged("FieldServiceGroupMissingContactInfoPerson6Display");
            #endregion
            #region Field Service Group Missing Emergency Contact
            //don't show "congregation publishers do not have emergency contacts"
            RaisePropertyChanged("FieldServiceGroupMissingEmergencyContactsDisplay");
            // Group emergency contact person values for slots 1 to 6, matching the VE emergency
            // contact list under the FieldServiceGroup prefix.
            RaisePropertyChanged("FieldServiceGroupMissingEmergencyContactsPerson1");
            RaisePropertyChanged("FieldServiceGroupMissingEmergencyContactsPerson2");
            RaisePropertyChanged("FieldServiceGroupMissingEmergencyContactsPerson3");
            RaisePropertyChanged("FieldServiceGroupMissingEmergencyContactsPerson4");
            RaisePropertyChanged("FieldServiceGroupMissingEmergencyContactsPerson5");
            RaisePropertyChanged("FieldServiceGroupMissingEmergencyContactsPerson6");
            //show person <1/name>
            RaisePropertyChanged("HasFieldServiceGroupMissingEmergencyContactsPerson1");
            // Has flags for the six group emergency contact slots, one notification per slot.
            RaisePropertyChanged("HasFieldServiceGroupMissingEmergencyContactsPerson2");
            RaisePropertyChanged("HasFieldServiceGroupMissingEmergencyContactsPerson3");
            RaisePropertyChanged("HasFieldServiceGroupMissingEmergencyContactsPerson4");
            RaisePropertyChanged("HasFieldServiceGroupMissingEmergencyContactsPerson5");
            RaisePropertyChanged("HasFieldServiceGroupMissingEmergencyContactsPerson6");
            //show person <1/name>
            RaisePropertyChanged("FieldServiceGroupMissingEmergencyContactsPerson1Display");
            // Display strings for the six group emergency contact slots. After them a single
            // up-to-date flag closes the GO region.
            RaisePropertyChanged("FieldServiceGroupMissingEmergencyContactsPerson2Display");
            RaisePropertyChanged("FieldServiceGroupMissingEmergencyContactsPerson3Display");
            RaisePropertyChanged("FieldServiceGroupMissingEmergencyContactsPerson4Display");
            RaisePropertyChanged("FieldServiceGroupMissingEmergencyContactsPerson5Display");
            RaisePropertyChanged("FieldServiceGroupMissingEmergencyContactsPerson6Display");
            #endregion
            #region My Group Contact Information Missing
            //don't show contact information missing
            RaisePropertyChanged("IsFieldServiceGroupContactInformationUpToDate");
            #endregion

            #endregion

            //public talk coordinator
            #region PTC

            #region My Group Public Talks are not scheduled
            //show public talks
            RaisePropertyChanged("PublicTalksScheduledDisplay");
            //don't show "you have not scheduled public talks"
            RaisePropertyChanged("PublicTalksNotScheduledDisplay");
            //show date <1/date> if exists
            RaisePropertyChanged("PublicTalksNotScheduled1Date");
            // Public talk dates for slots 2 to 6, named PublicTalksNotScheduled plus the slot
            // digit plus Date.
            RaisePropertyChanged("PublicTalksNotScheduled2Date");
            RaisePropertyChanged("PublicTalksNotScheduled3Date");
            RaisePropertyChanged("PublicTalksNotScheduled4Date");
            RaisePropertyChanged("PublicTalksNotScheduled5Date");
            RaisePropertyChanged("PublicTalksNotScheduled6Date");
            //show public talks not scheduled has an item
            RaisePropertyChanged("IsPublicTalksNotScheduled1");
            // Is flags for the six talk slots, raised for every slot whatever the current number
            // of unscheduled talks.
            RaisePropertyChanged("IsPublicTalksNotScheduled2");
            RaisePropertyChanged("IsPublicTalksNotScheduled3");
            RaisePropertyChanged("IsPublicTalksNotScheduled4");
            RaisePropertyChanged("IsPublicTalksNotScheduled5");
            RaisePropertyChanged("IsPublicTalksNotScheduled6");
            //show public talks not scheduled non conflict items <1/date>
            RaisePropertyChanged("PublicTalksNotScheduled1Display");
            // Display strings for the six talk slots. Each one completes the date, flag and text
            // of its slot.
            RaisePropertyChanged("PublicTalksNotScheduled2Display");
            RaisePropertyChanged("PublicTalksNotScheduled3Display");
            RaisePropertyChanged("PublicTalksNotScheduled4Display");
            RaisePropertyChanged("PublicTalksNotScheduled5Display");
            RaisePropertyChanged("PublicTalksNotScheduled6Display");

            //add non conflict items to public talks scheduled into ui
            RaisePropertyChanged("PublicTalksScheduledDisplay");
            #endregion

            #region My Group Has Public Talk Speakers On Away Dates
            //don't show public talk conflicts
            RaisePropertyChanged("PublicTalksAwayConflictsDisplay");
            //show public talks conflict item <1/date>
            RaisePropertyChanged("PublicTalksAwayConflicts1Date");
            // Talk conflict dates 2 to 6. Here the name uses the plural Conflicts before the slot
            // digit, unlike the singular Conflict in the CLM list, so the two patterns don't
            // match.
            RaisePropertyChanged("PublicTalksAwayConflicts2Date");
            RaisePropertyChanged("PublicTalksAwayConflicts3Date");
            RaisePropertyChanged("PublicTalksAwayConflicts4Date");
            RaisePropertyChanged("PublicTalksAwayConflicts5Date");
            RaisePropertyChanged("PublicTalksAwayConflicts6Date");
            //public talks conflict has an item
            RaisePropertyChanged("IsPublicTalksAwayConflicts1");
            // Is flags for the six talk conflict slots, one notification per slot.
            RaisePropertyChanged("IsPublicTalksAwayConflicts2");
            RaisePropertyChanged("IsPublicTalksAwayConflicts3");
            RaisePropertyChanged("IsPublicTalksAwayConflicts4");
            RaisePropertyChanged("IsPublicTalksAwayConflicts5");
            RaisePropertyChanged("IsPublicTalksAwayConflicts6");
            //public talk away convlfict item <1/Date>
            RaisePropertyChanged("PublicTalksAwayConflicts1Display");
            // Display strings for the six talk conflict slots.
            RaisePropertyChanged("PublicTalksAwayConflicts2Display");
            RaisePropertyChanged("PublicTalksAwayConflicts3Display");
            RaisePropertyChanged("PublicTalksAwayConflicts4Display");
            RaisePropertyChanged("PublicTalksAwayConflicts5Display");
            RaisePropertyChanged("PublicTalksAwayConflicts6Display");

            // PublicTalksScheduled has no Display suffix, so it is a different name from
            // PublicTalksScheduledDisplay. A binding on either one refreshes only when its own
            // name is raised.
            RaisePropertyChanged("PublicTalksScheduled");
            #endregion

            #region My Group Weekend Assignments are not scheduled
            //show weekend assignments
            RaisePropertyChanged("WeekendAssignmentsScheduledDisplay");
            //don't show "you have not scheduled weekend assignments"
            RaisePropertyChanged("WeekendAssignmentsNotScheduledDisplay");
            //show date <1/date> if exists
            RaisePropertyChanged("WeekendAssignmentsNotScheduled1Date");
            // Weekend assignment dates for slots 2 to 6, with the same date, Is flag and Display
            // layout as the public talk list.
            RaisePropertyChanged("WeekendAssignmentsNotScheduled2Date");
            RaisePropertyChanged("WeekendAssignmentsNotScheduled3Date");
            RaisePropertyChanged("WeekendAssignmentsNotScheduled4Date");
            RaisePropertyChanged("WeekendAssignmentsNotScheduled5Date");
            RaisePropertyChanged("WeekendAssignmentsNotScheduled6Date");
            //show weekend assignments not scheduled has an item
            RaisePropertyChanged("IsWeekendAssignmentsNotScheduled1");
            // Is flags for the six weekend slots, raised on every call.
            RaisePropertyChanged("IsWeekendAssignmentsNotScheduled2");
            RaisePropertyChanged("IsWeekendAssignmentsNotScheduled3");
            RaisePropertyChanged("IsWeekendAssignmentsNotScheduled4");
            RaisePropertyChanged("IsWeekendAssignmentsNotScheduled5");
            RaisePropertyChanged("IsWeekendAssignmentsNotScheduled6");
            //show weekend assignments not scheduled non conflict items <1/date>
            RaisePropertyChanged("WeekendAssignmentsNotScheduled1Display");
            // Display strings for the six weekend slots. Once these are raised, each of the six
            // weekend rows has had its date, flag and text read again.
            RaisePropertyChanged("WeekendAssignmentsNotScheduled2Display");
            RaisePropertyChanged("WeekendAssignmentsNotScheduled3Display");
            RaisePropertyChanged("WeekendAssignmentsNotScheduled4Display");
            RaisePropertyChanged("WeekendAssignmentsNotScheduled5Display");
            RaisePropertyChanged("WeekendAssignmentsNotScheduled6Display");
            #endregion

            #region My Group Has Speakers On Away Dates
            //don't show weekend assignment conflicts
            RaisePropertyChanged("WeekendAwayConflictsDisplay");
            //show weekend conflict item <1/date>
            RaisePropertyChanged("WeekendAwayConflicts1Date");
            // Weekend conflict dates 2 to 6, named WeekendAwayConflicts plus the slot digit plus
            // Date.
            RaisePropertyChanged("WeekendAwayConflicts2Date");
            RaisePropertyChanged("WeekendAwayConflicts3Date");
            RaisePropertyChanged("WeekendAwayConflicts4Date");
            RaisePropertyChanged("WeekendAwayConflicts5Date");
            RaisePropertyChanged("WeekendAwayConflicts6Date");
            //weekend conflict has an item
            RaisePropertyChanged("IsWeekendAwayConflicts1");
            // Is flags for the six weekend conflict slots.
            RaisePropertyChanged("IsWeekendAwayConflicts2");
            RaisePropertyChanged("IsWeekendAwayConflicts3");
            RaisePropertyChanged("IsWeekendAwayConflicts4");
            RaisePropertyChanged("IsWeekendAwayConflicts5");
            RaisePropertyChanged("IsWeekendAwayConflicts6");
            //weekend away conflict item <1/Date>
            RaisePropertyChanged("WeekendAwayConflicts1Display");
            // Display strings for the six weekend conflict slots.
            RaisePropertyChanged("WeekendAwayConflicts2Display");
            RaisePropertyChanged("WeekendAwayConflicts3Display");
            RaisePropertyChanged("WeekendAwayConflicts4Display");
            RaisePropertyChanged("WeekendAwayConflicts5Display");
            RaisePropertyChanged("WeekendAwayConflicts6Display");

            // WeekendAssignmentsScheduled is a different name from
            // WeekendAssignmentsScheduledDisplay, which is raised at the start of the weekend
            // list, so each one needs its own call.
            RaisePropertyChanged("WeekendAssignmentsScheduled");
            #endregion
            #endregion

            //service overseer
            #region SO

            #region My Group Missing Field Service Schedule
            //show field service scheduled
            RaisePropertyChanged("FieldServiceScheduledDisplay");
            //don't show "you have not scheduled field service"
            RaisePropertyChanged("FieldServiceNotScheduledDisplay");
            //show date <1/date> if exists
            RaisePropertyChanged("FieldServiceNotScheduled1Date");
            // Field service dates for slots 2 to 6 in the SO region.
            RaisePropertyChanged("FieldServiceNotScheduled2Date");
            RaisePropertyChanged("FieldServiceNotScheduled3Date");
            RaisePropertyChanged("FieldServiceNotScheduled4Date");
            RaisePropertyChanged("FieldServiceNotScheduled5Date");
            RaisePropertyChanged("FieldServiceNotScheduled6Date");
            //field service not scheduled has an item
            RaisePropertyChanged("IsFieldServiceNotScheduled1");
            // Is flags for the six field service slots, raised whether or not each slot holds a
            // date.
            RaisePropertyChanged("IsFieldServiceNotScheduled2");
            RaisePropertyChanged("IsFieldServiceNotScheduled3");
            RaisePropertyChanged("IsFieldServiceNotScheduled4");
            RaisePropertyChanged("IsFieldServiceNotScheduled5");
            RaisePropertyChanged("IsFieldServiceNotScheduled6");
            //show field service not scheduled non conflict items <1/date>
            RaisePropertyChanged("FieldServiceNotScheduled1Display");
            // Display strings for the six field service slots.
            RaisePropertyChanged("FieldServiceNotScheduled2Display");
            RaisePropertyChanged("FieldServiceNotScheduled3Display");
            RaisePropertyChanged("FieldServiceNotScheduled4Display");
            RaisePropertyChanged("FieldServiceNotScheduled5Display");
            RaisePropertyChanged("FieldServiceNotScheduled6Display");

            //add non conflict items to field service scheduled into ui
            RaisePropertyChanged("FieldServiceScheduledDisplay");
            #endregion

            #region My Group Publishers on Away Dates
            //don't show field service conflicts
            RaisePropertyChanged("FieldServiceAwayConflictsDisplay");
            //show field service conflict item <1/date>
            RaisePropertyChanged("FieldServiceAwayConflicts1Date");
            // Field service conflict dates for slots 2 to 6.
            RaisePropertyChanged("FieldServiceAwayConflicts2Date");
            RaisePropertyChanged("FieldServiceAwayConflicts3Date");
            RaisePropertyChanged("FieldServiceAwayConflicts4Date");
            RaisePropertyChanged("FieldServiceAwayConflicts5Date");
            RaisePropertyChanged("FieldServiceAwayConflicts6Date");
            //field service conflict has an item
            RaisePropertyChanged("IsFieldServiceAwayConflicts1");
            // Is flags for the six field service conflict slots.
            RaisePropertyChanged("IsFieldServiceAwayConflicts2");
            RaisePropertyChanged("IsFieldServiceAwayConflicts3");
            RaisePropertyChanged("IsFieldServiceAwayConflicts4");
            RaisePropertyChanged("IsFieldServiceAwayConflicts5");
            RaisePropertyChanged("IsFieldServiceAwayConflicts6");
            //field service away convlfict item <1/Date>
            RaisePropertyChanged("FieldServiceAwayConflicts1Display");
            // Display strings for the six conflict slots. This ends the SO region.
            RaisePropertyChanged("FieldServiceAwayConflicts2Display");
            RaisePropertyChanged("FieldServiceAwayConflicts3Display");
            RaisePropertyChanged("FieldServiceAwayConflicts4Display");
            RaisePropertyChanged("FieldServiceAwayConflicts5Display");
            RaisePropertyChanged("FieldServiceAwayConflicts6Display");
            #endregion
            #endregion

            //territory servant
            #region TS

            #region No Territories Checked Out More Than 120 Days
            //don't show territories are not checked out 120 days
            RaisePropertyChanged("NoTerritoriesOverdueDisplay");
            //show territories are checked out 120 days
            RaisePropertyChanged("TerritoriesOverdueDisplay");
            //territory id overdue is <1/id>, ignore if null, empty
            RaisePropertyChanged("TerritoriesOverdue1ID");
            // Overdue territory IDs for slots 2 to 6. The slot value in this list is an ID. This
            // method only raises the names, so how a null or empty ID is handled depends on the
            // property that carries it.
            RaisePropertyChanged("TerritoriesOverdue2ID");
            RaisePropertyChanged("TerritoriesOverdue3ID");
            RaisePropertyChanged("TerritoriesOverdue4ID");
            RaisePropertyChanged("TerritoriesOverdue5ID");
            RaisePropertyChanged("TerritoriesOverdue6ID");
            //show territories are checked out 120 days has an item
            RaisePropertyChanged("IsTerritoriesOverdue1");
            // Is flags for the six overdue territory slots.
            RaisePropertyChanged("IsTerritoriesOverdue2");
            RaisePropertyChanged("IsTerritoriesOverdue3");
            RaisePropertyChanged("IsTerritoriesOverdue4");
            RaisePropertyChanged("IsTerritoriesOverdue5");
            RaisePropertyChanged("IsTerritoriesOverdue6");
            //show territories are checked out 120 days Number
            RaisePropertyChanged("TerritoriesOverdue1Display");
            // Display strings for the six overdue slots. This method holds no day count; it only
            // asks the view to read these properties again.
            RaisePropertyChanged("TerritoriesOverdue2Display");
            RaisePropertyChanged("TerritoriesOverdue3Display");
            RaisePropertyChanged("TerritoriesOverdue4Display");
            RaisePropertyChanged("TerritoriesOverdue5Display");
            RaisePropertyChanged("TerritoriesOverdue6Display");
            #endregion

            #region No territories have publisher notes
            //no territory that has publisher notes
            RaisePropertyChanged("NoTerritoryHasPublisherNotesDisplay");
            //there is a territory has publisher notes
            RaisePropertyChanged("TerritoryHasPublisherNotesDisplay");
            //territory number <1>
            RaisePropertyChanged("TerritoryHasPublisherNotes1ID");
            // Territory IDs for slots 2 to 6 of the publisher notes list.
            RaisePropertyChanged("TerritoryHasPublisherNotes2ID");
            RaisePropertyChanged("TerritoryHasPublisherNotes3ID");
            RaisePropertyChanged("TerritoryHasPublisherNotes4ID");
            RaisePropertyChanged("TerritoryHasPublisherNotes5ID");
            RaisePropertyChanged("TerritoryHasPublisherNotes6ID");
            //territory has an item
            RaisePropertyChanged("TerritoryHasPublisherNotes1");
            // These slot flags have no Is or Has prefix. TerritoryHasPublisherNotes1 differs from
            // TerritoryHasPublisherNotes1ID and TerritoryHasPublisherNotes1Display only by its
            // suffix, so a slip in the suffix refreshes the wrong property.
            RaisePropertyChanged("TerritoryHasPublisherNotes2");
            RaisePropertyChanged("TerritoryHasPublisherNotes3");
            RaisePropertyChanged("TerritoryHasPublisherNotes4");
            RaisePropertyChanged("TerritoryHasPublisherNotes5");
            RaisePropertyChanged("TerritoryHasPublisherNotes6");
            //territory has notes
            RaisePropertyChanged("TerritoryHasPublisherNotes1Display");
            // Display strings for the six publisher notes slots.
            RaisePropertyChanged("TerritoryHasPublisherNotes2Display");
            RaisePropertyChanged("TerritoryHasPublisherNotes3Display");
            RaisePropertyChanged("TerritoryHasPublisherNotes4Display");
            RaisePropertyChanged("TerritoryHasPublisherNotes5Display");
            RaisePropertyChanged("TerritoryHasPublisherNotes6Display");

            #endregion

            #region No territories have address notes
            // The address notes list has the same shape as the publisher notes list: a No header,
            // then a positive header, then ID, flag and Display for six slots.
            RaisePropertyChanged("NoTerritoryHasAddressNotesDisplay");
            //there is a territory has address notes
            RaisePropertyChanged("TerritoryHasAddressNotesDisplay");
            //territory number <1>
            RaisePropertyChanged("TerritoryHasAddressNotes1ID");
            // Address notes IDs for slots 2 to 6.
            RaisePropertyChanged("TerritoryHasAddressNotes2ID");
            RaisePropertyChanged("TerritoryHasAddressNotes3ID");
            RaisePropertyChanged("TerritoryHasAddressNotes4ID");
            RaisePropertyChanged("TerritoryHasAddressNotes5ID");
            RaisePropertyChanged("TerritoryHasAddressNotes6ID");
            //territory has an item
            RaisePropertyChanged("TerritoryHasAddressNotes1");
            // Slot flags for the address notes list, again with no Is or Has prefix, so they
            // differ from the ID and Display names only by suffix.
            RaisePropertyChanged("TerritoryHasAddressNotes2");
            RaisePropertyChanged("TerritoryHasAddressNotes3");
            RaisePropertyChanged("TerritoryHasAddressNotes4");
            RaisePropertyChanged("TerritoryHasAddressNotes5");
            RaisePropertyChanged("TerritoryHasAddressNotes6");
            //territory has notes
            RaisePropertyChanged("TerritoryHasAddressNotes1Display");
            // Display strings for the six address notes slots. This ends the TS region.
            RaisePropertyChanged("TerritoryHasAddressNotes2Display");
            RaisePropertyChanged("TerritoryHasAddressNotes3Display");
            RaisePropertyChanged("TerritoryHasAddressNotes4Display");
            RaisePropertyChanged("TerritoryHasAddressNotes5Display");
            RaisePropertyChanged("TerritoryHasAddressNotes6Display");
            #endregion

            #endregion

            #region Literature Servant

            #region Has literature requested
            //blank if nothing, shows literature requested
            RaisePropertyChanged("LiteratureRequestedDisplay");
            //blank if nothing, have returned requested  literature
            RaisePropertyChanged("LiteratureWaitingToDeliverDisplay");
            //have 0 when empty
            RaisePropertyChanged("LiteratureRequestedCount");
            //have 0 when empty
            RaisePropertyChanged("LiteratureWaitingToDeliverCount");
            // The Literature Servant region has no numbered slots. These two flags and
            // LiteratureWarning are raised after the counts, so every literature binding is
            // refreshed in the same call.
            RaisePropertyChanged("IsLiteratureRequested");
            RaisePropertyChanged("IsLiteratureWaitingToDeliver");
            RaisePropertyChanged("LiteratureWarning");
            #endregion



            #endregion

            //attendant
            #region Attendant

            #region My Group Missing Time Keeping
            //show duties scheduled
            RaisePropertyChanged("DutiesScheduledDisplay");
            //don't show "you have not scheduled duties"
            RaisePropertyChanged("DutiesNotScheduledDisplay");
            //show date <1/date> if exists
            RaisePropertyChanged("DutiesNotScheduled1Date");
            // Duty dates for slots 2 to 6 in the Attendant region.
            RaisePropertyChanged("DutiesNotScheduled2Date");
            RaisePropertyChanged("DutiesNotScheduled3Date");
            RaisePropertyChanged("DutiesNotScheduled4Date");
            RaisePropertyChanged("DutiesNotScheduled5Date");
            RaisePropertyChanged("DutiesNotScheduled6Date");
            //duties not scheduled has an item
            RaisePropertyChanged("IsDutiesNotScheduled1");
            // Is flags for the six duty slots, raised whether or not a slot holds a date now.
            RaisePropertyChanged("IsDutiesNotScheduled2");
            RaisePropertyChanged("IsDutiesNotScheduled3");
            RaisePropertyChanged("IsDutiesNotScheduled4");
            RaisePropertyChanged("IsDutiesNotScheduled5");
            RaisePropertyChanged("IsDutiesNotScheduled6");
            //show duties not scheduled non conflict items <1/date>
            RaisePropertyChanged("DutiesNotScheduled1Display");
            // Display strings for the six duty slots.
            RaisePropertyChanged("DutiesNotScheduled2Display");
            RaisePropertyChanged("DutiesNotScheduled3Display");
            RaisePropertyChanged("DutiesNotScheduled4Display");
            RaisePropertyChanged("DutiesNotScheduled5Display");
            RaisePropertyChanged("DutiesNotScheduled6Display");

            //add non conflict items to duties scheduled into ui
            RaisePropertyChanged("DutiesScheduledDisplay");
            #endregion

            #region My Group Publishers on Away Dates
            //don't show duties conflicts
            RaisePropertyChanged("DutiesAwayConflictsDisplay");
            //show duties conflict item <1/date>
            RaisePropertyChanged("DutiesAwayConflicts1Date");
            // Duty conflict dates for slots 2 to 6.
            RaisePropertyChanged("DutiesAwayConflicts2Date");
            RaisePropertyChanged("DutiesAwayConflicts3Date");
            RaisePropertyChanged("DutiesAwayConflicts4Date");
            RaisePropertyChanged("DutiesAwayConflicts5Date");
            RaisePropertyChanged("DutiesAwayConflicts6Date");
            //duties conflict has an item
            RaisePropertyChanged("IsDutiesAwayConflicts1");
            // Is flags for the six duty conflict slots.
            RaisePropertyChanged("IsDutiesAwayConflicts2");
            RaisePropertyChanged("IsDutiesAwayConflicts3");
            RaisePropertyChanged("IsDutiesAwayConflicts4");
            RaisePropertyChanged("IsDutiesAwayConflicts5");
            RaisePropertyChanged("IsDutiesAwayConflicts6");
            //duties away convlfict item <1/Date>
            RaisePropertyChanged("DutiesAwayConflicts1Display");
            // Display strings for the six duty conflict slots.
            RaisePropertyChanged("DutiesAwayConflicts2Display");
            RaisePropertyChanged("DutiesAwayConflicts3Display");
            RaisePropertyChanged("DutiesAwayConflicts4Display");
            RaisePropertyChanged("DutiesAwayConflicts5Display");
            RaisePropertyChanged("DutiesAwayConflicts6Display");
            #endregion

            #region My Group Cleaning Duties Not Scheduled
            //show cleaning scheduled
            RaisePropertyChanged("CleaningDutiesScheduledDisplay");
            //don't show "you have not scheduled cleaning"
            RaisePropertyChanged("CleaningDutiesNotScheduledDisplay");
            //show date <1/date> if exists
            RaisePropertyChanged("CleaningDutiesNotScheduled1Date");
            // Cleaning dates for slots 2 to 6. The cleaning list has a header, six dates, flags
            // and Display strings, but no conflict list follows it.
            RaisePropertyChanged("CleaningDutiesNotScheduled2Date");
            RaisePropertyChanged("CleaningDutiesNotScheduled3Date");
            RaisePropertyChanged("CleaningDutiesNotScheduled4Date");
            RaisePropertyChanged("CleaningDutiesNotScheduled5Date");
            RaisePropertyChanged("CleaningDutiesNotScheduled6Date");
            //cleaning not scheduled has an item
            RaisePropertyChanged("IsCleaningDutiesNotScheduled1");
            // Is flags for the six cleaning slots.
            RaisePropertyChanged("IsCleaningDutiesNotScheduled2");
            RaisePropertyChanged("IsCleaningDutiesNotScheduled3");
            RaisePropertyChanged("IsCleaningDutiesNotScheduled4");
            RaisePropertyChanged("IsCleaningDutiesNotScheduled5");
            RaisePropertyChanged("IsCleaningDutiesNotScheduled6");
            //show cleaning not scheduled non conflict items <1/date>
            RaisePropertyChanged("CleaningDutiesNotScheduled1Display");
            // Display strings for the six cleaning slots. This ends the Attendant region.
            RaisePropertyChanged("CleaningDutiesNotScheduled2Display");
            RaisePropertyChanged("CleaningDutiesNotScheduled3Display");
            RaisePropertyChanged("CleaningDutiesNotScheduled4Display");
            RaisePropertyChanged("CleaningDutiesNotScheduled5Display");
            RaisePropertyChanged("CleaningDutiesNotScheduled6Display");
            #endregion

            #endregion


            // The completion and overdue flags sit outside the role regions and are raised after
            // every section list. The COVisit names come in Completed and Overdue pairs for COBE,
            // Secretary and ServiceOverseer, and each half is a separate name with its own call.
            RaisePropertyChanged("IsCOVisitCOBECompleted");
            RaisePropertyChanged("IsCOVisitCOBEOverdue");
            // IsCLMCompleted, IsPublicTalksCompleted and IsDutiesCompleted are separate from the
            // section lists above. Refreshing a section's lists doesn't refresh its completed flag
            // unless that flag is also named here.
            RaisePropertyChanged("IsCLMCompleted");
            RaisePropertyChanged("IsPublicTalksCompleted");
            RaisePropertyChanged("IsDutiesCompleted");
            RaisePropertyChanged("IsCongregationSharingCompleted");
            // The Secretary pair of the COVisit flags, Completed and then Overdue.
            RaisePropertyChanged("IsCOVisitSecretaryCompleted");
            RaisePropertyChanged("IsCOVisitSecretaryOverdue");
            // IsFieldServiceScheduleCompleted, IsSecretaryFieldServiceGroupsCompleted and
            // IsGroupOverseerFieldServiceGroupsCompleted are three distinct names, and each one
            // refreshes only from its own call.
            RaisePropertyChanged("IsFieldServiceScheduleCompleted");
            RaisePropertyChanged("IsCOVisitServiceOverseerCompleted");
            RaisePropertyChanged("IsCOVisitServiceOverseerOverdue");
            // IsTerritoriesCompleted is the last completion flag before the tick region.
            RaisePropertyChanged("IsTerritoriesCompleted");

            #region tick

            // The tick region is raised last, after every section, completion and overdue
            // notification.
            RaisePropertyChanged("ShowPersonInformation");
            // ShowMeViewTick, ShowMeViewOrangeWarning and ShowMeViewRedWarning are three separate
            // names. Each is raised on every call, so any one of them bound in the view is read
            // again even when only another has changed.
            RaisePropertyChanged("ShowMeViewTick");
            RaisePropertyChanged("ShowMeViewOrangeWarning");
            RaisePropertyChanged("ShowMeViewRedWarning");


            #endregion
        }
    }
}
