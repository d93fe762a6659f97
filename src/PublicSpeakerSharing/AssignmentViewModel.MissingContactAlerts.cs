/*
 * Scans active persons and builds two capped alert lists for the assignment view: people whose
 * personal contact information is incomplete, and people whose emergency-contact records produce
 * warnings. ResolveSecretaryMissingContacts covers all active persons not marked incarcerated,
 * while ResolveFieldServiceGroupMissingContacts covers active persons in the current person's
 * field service group. Each method writes its own parallel set of view-model properties: six
 * person slots, six slot display strings and one summary string per list. Slots are filled in the
 * order the persons list yields matches. Counting continues past six, so the summary can still
 * report the full total.
 */
using MicroMvvm;
using NWS_Desktop.ViewModels;
using System.Linq;

namespace PublicSpeakerSharing {
    internal sealed partial class AssignmentViewModel : ObservableObject {

        /// <summary>
        /// Covers every active person whose Incarcerated flag is false. The results go into the
        /// Secretary* properties, and the Secretary* properties are written only by this method.
        /// </summary>
        private void ResolveSecretaryMissingContacts() {
            // All slots and texts are reset before the scan. Otherwise a person flagged on an
            // earlier run would stay visible when fewer people are flagged now. The chained
            // assignment gives every slot the same null value.
            SecretaryMissingContactInfoPerson1 = SecretaryMissingContactInfoPerson2 = SecretaryMissingContactInfoPerson3 = SecretaryMissingContactInfoPerson4 = SecretaryMissingContactInfoPerson5 = SecretaryMissingContactInfoPerson6 = null;
            SecretaryMissingContactInfoPerson1Display = SecretaryMissingContactInfoPerson2Display = SecretaryMissingContactInfoPerson3Display = SecretaryMissingContactInfoPerson4Display = SecretaryMissingContactInfoPerson5Display = SecretaryMissingContactInfoPerson6Display = string.Empty;
            SecretaryMissingContactInfoDisplay = string.Empty;
            // This local counter numbers the flagged people for the personal-information list. It
            // both picks the slot for each person and becomes the number in the summary.
            var SecretaryMissingContactInfoCount = 0;
            SecretaryMissingEmergencyContactsPerson1 = SecretaryMissingEmergencyContactsPerson2 = SecretaryMissingEmergencyContactsPerson3 = SecretaryMissingEmergencyContactsPerson4 = SecretaryMissingEmergencyContactsPerson5 = SecretaryMissingEmergencyContactsPerson6 = null;
            SecretaryMissingEmergencyContactsPerson1Display = SecretaryMissingEmergencyContactsPerson2Display = SecretaryMissingEmergencyContactsPerson3Display = SecretaryMissingEmergencyContactsPerson4Display = SecretaryMissingEmergencyContactsPerson5Display = SecretaryMissingEmergencyContactsPerson6Display = string.Empty;
            SecretaryMissingEmergencyContactsDisplay = string.Empty;
            var SecretaryMissingEmergencyContactCount = 0;
            // The same person is checked against both lists in one pass. The two counters are
            // independent, so one person can sit in different slot positions in each list.
            foreach (var p in context.PersonsListActive.Where(a => a.Incarcerated == false)) {
                // A null, empty or whitespace-only result from this helper means nothing is
                // missing for this person, and the person is skipped for this list.
                var s1 = NWS_Desktop.Helpers.HelperMethods.GetMissingPersonInformation(context, p);
                // Only a non-blank result counts. The helper's text is embedded in the slot's
                // display string as the detail for this person.
                if (!string.IsNullOrWhiteSpace(s1)) {
                    SecretaryMissingContactInfoCount++;
                    // The first flagged person's text starts directly with the display name,
                    // without the leading resolved string that slots 2 to 6 carry.
                    if (SecretaryMissingContactInfoCount == 1) {
                        SecretaryMissingContactInfoPerson1 = p;
                        SecretaryMissingContactInfoPerson1Display = p.DisplayName + StringResolver.GetString(-280916585) + s1 + StringResolver.GetString(-280914433);
                    }

                    if (SecretaryMissingContactInfoCount == 2) {
                        SecretaryMissingContactInfoPerson2 = p;
                        // Slots 2 to 6 differ from slot 1 only by the extra resolved string
                        // prepended before the name. The rest of the text is name, resolved
                        // string, detail, resolved string, exactly as in slot 1.
                        SecretaryMissingContactInfoPerson2Display = StringResolver.GetString(-280913476) + p.DisplayName + StringResolver.GetString(-280916585) + s1 + StringResolver.GetString(-280914433);
                    }

                    if (SecretaryMissingContactInfoCount == 3) {
                        SecretaryMissingContactInfoPerson3 = p;
                        SecretaryMissingContactInfoPerson3Display = StringResolver.GetString(-280913476) + p.DisplayName + StringResolver.GetString(-280916585) + s1 + StringResolver.GetString(-280914433);
                    }

                    if (SecretaryMissingContactInfoCount == 4) {
                        SecretaryMissingContactInfoPerson4 = p;
                        SecretaryMissingContactInfoPerson4Display = StringResolver.GetString(-280913476) + p.DisplayName + StringResolver.GetString(-280916585) + s1 + StringResolver.GetString(-280914433);
                    }

                    if (SecretaryMissingContactInfoCount == 5) {
                        SecretaryMissingContactInfoPerson5 = p;
                        SecretaryMissingContactInfoPerson5Display = StringResolver.GetString(-280913476) + p.DisplayName + StringResolver.GetString(-280916585) + s1 + StringResolver.GetString(-280914433);
                    }

                    // Six is the cap: no seventh slot exists, and people beyond the sixth are only
                    // counted.
                    if (SecretaryMissingContactInfoCount == 6) {
                        SecretaryMissingContactInfoPerson6 = p;
                        SecretaryMissingContactInfoPerson6Display = StringResolver.GetString(-280913476) + p.DisplayName + StringResolver.GetString(-280916585) + s1 + StringResolver.GetString(-280914433);
                    } else if (SecretaryMissingContactInfoCount == 7) {
                        SecretaryMissingContactInfoPerson6Display += StringResolver.GetString(-280816346);
                    }
                }

                // An emergency contact is linked to this person when MatchesPersonIDOrID accepts
                // the contact's PersonID. ToList materialises the matches before they are handed
                // to the warnings helper.
                var l2 = context.EmergencyContactsList.Where(a => p.MatchesPersonIDOrID(a.PersonID)).ToList();
                // The check runs for every scanned person, whether or not the personal-information
                // check flagged them. An empty list still goes through the helper, and a blank
                // result skips the person for this list.
                var s2 = NWS_Desktop.Helpers.HelperMethods.GetEmergencyContactWarnings(context, l2);
                if (!string.IsNullOrWhiteSpace(s2)) {
                    // This counter fills the emergency-contact slots with the same rules as above.
                    // Slot 1 has no prefix, slots 2 to 6 are prefixed, the seventh match appends
                    // the suffix to slot 6, and later matches are only counted.
                    SecretaryMissingEmergencyContactCount++;
                    if (SecretaryMissingEmergencyContactCount == 1) {
                        SecretaryMissingEmergencyContactsPerson1 = p;
                        SecretaryMissingEmergencyContactsPerson1Display = p.DisplayName + StringResolver.GetString(-280916585) + s2 + StringResolver.GetString(-280914433);
                    }

                    if (SecretaryMissingEmergencyContactCount == 2) {
                        SecretaryMissingEmergencyContactsPerson2 = p;
                        SecretaryMissingEmergencyContactsPerson2Display = StringResolver.GetString(-280913476) + p.DisplayName + StringResolver.GetString(-280916585) + s2 + StringResolver.GetString(-280914433);
                    }

                    if (SecretaryMissingEmergencyContactCount == 3) {
                        SecretaryMissingEmergencyContactsPerson3 = p;
                        SecretaryMissingEmergencyContactsPerson3Display = StringResolver.GetString(-280913476) + p.DisplayName + StringResolver.GetString(-280916585) + s2 + StringResolver.GetString(-280914433);
                    }

                    if (SecretaryMissingEmergencyContactCount == 4) {
                        SecretaryMissingEmergencyContactsPerson4 = p;
                        SecretaryMissingEmergencyContactsPerson4Display = StringResolver.GetString(-280913476) + p.DisplayName + StringResolver.GetString(-280916585) + s2 + StringResolver.GetString(-280914433);
                    }

                    if (SecretaryMissingEmergencyContactCount == 5) {
                        SecretaryMissingEmergencyContactsPerson5 = p;
                        SecretaryMissingEmergencyContactsPerson5Display = StringResolver.GetString(-280913476) + p.DisplayName + StringResolver.GetString(-280916585) + s2 + StringResolver.GetString(-280914433);
                    }

                    if (SecretaryMissingEmergencyContactCount == 6) {
                        SecretaryMissingEmergencyContactsPerson6 = p;
                        SecretaryMissingEmergencyContactsPerson6Display = StringResolver.GetString(-280913476) + p.DisplayName + StringResolver.GetString(-280916585) + s2 + StringResolver.GetString(-280914433);
                    } else if (SecretaryMissingEmergencyContactCount == 7) {
                        SecretaryMissingEmergencyContactsPerson6Display += StringResolver.GetString(-280816346);
                    }
                }
            }

            // With no flagged people the summary stays empty, as set at the start of the method.
            if (SecretaryMissingContactInfoCount > 0) {
                // The summary is the full count, then the UI's space character, then a singular or
                // plural phrase chosen by count > 1. For example, a count of 3 gives "3",
                // SPACECHAR, PersonsMissingPersonalInformation. A count of 1 uses
                // PersonMissingPersonalInformation instead.
                SecretaryMissingContactInfoDisplay = SecretaryMissingContactInfoCount.ToString() + context.ProgramUI.SPACECHAR + (SecretaryMissingContactInfoCount > 1 ? context.ProgramUI.PersonsMissingPersonalInformation : context.ProgramUI.PersonMissingPersonalInformation);
            }

            // Same summary rule for emergency contacts, using the independent count. The text
            // stays empty when no one was flagged.
            if (SecretaryMissingEmergencyContactCount > 0) {
                SecretaryMissingEmergencyContactsDisplay = SecretaryMissingEmergencyContactCount.ToString() + context.ProgramUI.SPACECHAR + (SecretaryMissingEmergencyContactCount > 1 ? context.ProgramUI.PersonsMissingEmergencyContactInformation : context.ProgramUI.PersonMissingEmergencyContactInformation);
            }
        }

        /// <summary>
        /// Builds the same two capped lists as the congregation-wide check, but only for active
        /// members of the same field service group. No separate incarceration filter is applied in this
        /// scan.
        /// </summary>
        private void ResolveFieldServiceGroupMissingContacts() {
            // Only the FieldServiceGroup* properties are reset and filled here, so this scan never
            // disturbs the Secretary* results, and the two methods can run in either order.
            FieldServiceGroupMissingContactInfoPerson1 = FieldServiceGroupMissingContactInfoPerson2 = FieldServiceGroupMissingContactInfoPerson3 = FieldServiceGroupMissingContactInfoPerson4 = FieldServiceGroupMissingContactInfoPerson5 = FieldServiceGroupMissingContactInfoPerson6 = null;
            FieldServiceGroupMissingContactInfoPerson1Display = FieldServiceGroupMissingContactInfoPerson2Display = FieldServiceGroupMissingContactInfoPerson3Display = FieldServiceGroupMissingContactInfoPerson4Display = FieldServiceGroupMissingContactInfoPerson5Display = FieldServiceGroupMissingContactInfoPerson6Display = string.Empty;
            FieldServiceGroupMissingContactInfoDisplay = string.Empty;
            // This counter plays the same role as the personal-information counter in the
            // congregation-wide scan. It chooses the slot and supplies the summary number.
            var FieldServiceGroupMissingMissingContactInfoCount = 0;
            FieldServiceGroupMissingEmergencyContactsPerson1 = FieldServiceGroupMissingEmergencyContactsPerson2 = FieldServiceGroupMissingEmergencyContactsPerson3 = FieldServiceGroupMissingEmergencyContactsPerson4 = FieldServiceGroupMissingEmergencyContactsPerson5 = FieldServiceGroupMissingEmergencyContactsPerson6 = null;
            FieldServiceGroupMissingEmergencyContactsPerson1Display = FieldServiceGroupMissingEmergencyContactsPerson2Display = FieldServiceGroupMissingEmergencyContactsPerson3Display = FieldServiceGroupMissingEmergencyContactsPerson4Display = FieldServiceGroupMissingEmergencyContactsPerson5Display = FieldServiceGroupMissingEmergencyContactsPerson6Display = string.Empty;
            FieldServiceGroupMissingEmergencyContactsDisplay = string.Empty;
            var FieldServiceGroupMissingEmergencyContactCount = 0;
            // Membership is decided by equality of FieldServiceGroupID with the current person's
            // value, read from context.MyPerson each time the filter is evaluated.
            foreach (var p in context.PersonsListActive.Where(a => a.FieldServiceGroupID == context.MyPerson.FieldServiceGroupID)) {
                // The per-person check, blank-result rule and slot formatting are the same as in
                // the congregation-wide scan. A person can therefore appear in both sets with
                // identical text, but possibly in a different slot number.
                var s1 = NWS_Desktop.Helpers.HelperMethods.GetMissingPersonInformation(context, p);
                if (!string.IsNullOrWhiteSpace(s1)) {
                    FieldServiceGroupMissingMissingContactInfoCount++;
                    // Slot 1 again has no leading resolved string, while slots 2 to 6 get it
                    // prepended.
                    if (FieldServiceGroupMissingMissingContactInfoCount == 1) {
                        FieldServiceGroupMissingContactInfoPerson1 = p;
                        FieldServiceGroupMissingContactInfoPerson1Display = p.DisplayName + StringResolver.GetString(-280916585) + s1 + StringResolver.GetString(-280914433);
                    }

                    if (FieldServiceGroupMissingMissingContactInfoCount == 2) {
                        FieldServiceGroupMissingContactInfoPerson2 = p;
                        FieldServiceGroupMissingContactInfoPerson2Display = StringResolver.GetString(-280913476) + p.DisplayName + StringResolver.GetString(-280916585) + s1 + StringResolver.GetString(-280914433);
                    }

                    if (FieldServiceGroupMissingMissingContactInfoCount == 3) {
                        FieldServiceGroupMissingContactInfoPerson3 = p;
                        FieldServiceGroupMissingContactInfoPerson3Display = StringResolver.GetString(-280913476) + p.DisplayName + StringResolver.GetString(-280916585) + s1 + StringResolver.GetString(-280914433);
                    }

                    if (FieldServiceGroupMissingMissingContactInfoCount == 4) {
                        FieldServiceGroupMissingContactInfoPerson4 = p;
                        FieldServiceGroupMissingContactInfoPerson4Display = StringResolver.GetString(-280913476) + p.DisplayName + StringResolver.GetString(-280916585) + s1 + StringResolver.GetString(-280914433);
                    }

                    if (FieldServiceGroupMissingMissingContactInfoCount == 5) {
                        FieldServiceGroupMissingContactInfoPerson5 = p;
                        FieldServiceGroupMissingContactInfoPerson5Display = StringResolver.GetString(-280913476) + p.DisplayName + StringResolver.GetString(-280916585) + s1 + StringResolver.GetString(-280914433);
                    }

                    // The cap of six applies here too. The else-if below runs only when the count
                    // is not 6, and adds the suffix to slot 6 exactly once, at the seventh match.
                    if (FieldServiceGroupMissingMissingContactInfoCount == 6) {
                        FieldServiceGroupMissingContactInfoPerson6 = p;
                        FieldServiceGroupMissingContactInfoPerson6Display = StringResolver.GetString(-280913476) + p.DisplayName + StringResolver.GetString(-280916585) + s1 + StringResolver.GetString(-280914433);
                    } else if (FieldServiceGroupMissingMissingContactInfoCount == 7) {
                        FieldServiceGroupMissingContactInfoPerson6Display += StringResolver.GetString(-280816346);
                    }
                }

                // Emergency contacts are matched to the person with the same MatchesPersonIDOrID
                // test as in the congregation-wide scan.
                var l2 = context.EmergencyContactsList.Where(a => p.MatchesPersonIDOrID(a.PersonID)).ToList();
                var s2 = NWS_Desktop.Helpers.HelperMethods.GetEmergencyContactWarnings(context, l2);
                // A blank warnings result, including the result for a person with no matching
                // contacts, leaves this list's counter unchanged.
                if (!string.IsNullOrWhiteSpace(s2)) {
                    FieldServiceGroupMissingEmergencyContactCount++;
                    // Emergency-contact slots follow the same numbering: the first match fills
                    // slot 1 without a prefix, matches 2 to 6 are prefixed, and the seventh
                    // appends the suffix to slot 6.
                    if (FieldServiceGroupMissingEmergencyContactCount == 1) {
                        FieldServiceGroupMissingEmergencyContactsPerson1 = p;
                        FieldServiceGroupMissingEmergencyContactsPerson1Display = p.DisplayName + StringResolver.GetString(-280916585) + s2 + StringResolver.GetString(-280914433);
                    }

                    if (FieldServiceGroupMissingEmergencyContactCount == 2) {
                        FieldServiceGroupMissingEmergencyContactsPerson2 = p;
                        FieldServiceGroupMissingEmergencyContactsPerson2Display = StringResolver.GetString(-280913476) + p.DisplayName + StringResolver.GetString(-280916585) + s2 + StringResolver.GetString(-280914433);
                    }

                    if (FieldServiceGroupMissingEmergencyContactCount == 3) {
                        FieldServiceGroupMissingEmergencyContactsPerson3 = p;
                        FieldServiceGroupMissingEmergencyContactsPerson3Display = StringResolver.GetString(-280913476) + p.DisplayName + StringResolver.GetString(-280916585) + s2 + StringResolver.GetString(-280914433);
                    }

                    if (FieldServiceGroupMissingEmergencyContactCount == 4) {
                        FieldServiceGroupMissingEmergencyContactsPerson4 = p;
                        FieldServiceGroupMissingEmergencyContactsPerson4Display = StringResolver.GetString(-280913476) + p.DisplayName + StringResolver.GetString(-280916585) + s2 + StringResolver.GetString(-280914433);
                    }

                    if (FieldServiceGroupMissingEmergencyContactCount == 5) {
                        FieldServiceGroupMissingEmergencyContactsPerson5 = p;
                        FieldServiceGroupMissingEmergencyContactsPerson5Display = StringResolver.GetString(-280913476) + p.DisplayName + StringResolver.GetString(-280916585) + s2 + StringResolver.GetString(-280914433);
                    }

                    if (FieldServiceGroupMissingEmergencyContactCount == 6) {
                        FieldServiceGroupMissingEmergencyContactsPerson6 = p;
                        FieldServiceGroupMissingEmergencyContactsPerson6Display = StringResolver.GetString(-280913476) + p.DisplayName + StringResolver.GetString(-280916585) + s2 + StringResolver.GetString(-280914433);
                    } else if (FieldServiceGroupMissingEmergencyContactCount == 7) {
                        FieldServiceGroupMissingEmergencyContactsPerson6Display += StringResolver.GetString(-280816346);
                    }
                }
            }

            // The summary uses the full count, including people beyond the six slots. The plural
            // text is used when the count is greater than 1.
            if (FieldServiceGroupMissingMissingContactInfoCount > 0) {
                FieldServiceGroupMissingContactInfoDisplay = FieldServiceGroupMissingMissingContactInfoCount.ToString() + context.ProgramUI.SPACECHAR + (FieldServiceGroupMissingMissingContactInfoCount > 1 ? context.ProgramUI.PersonsMissingPersonalInformation : context.ProgramUI.PersonMissingPersonalInformation);
            }

            // When no group member has emergency-contact warnings, this summary keeps the empty
            // value assigned during the reset.
            if (FieldServiceGroupMissingEmergencyContactCount > 0) {
                FieldServiceGroupMissingEmergencyContactsDisplay = FieldServiceGroupMissingEmergencyContactCount.ToString() + context.ProgramUI.SPACECHAR + (FieldServiceGroupMissingEmergencyContactCount > 1 ? context.ProgramUI.PersonsMissingEmergencyContactInformation : context.ProgramUI.PersonMissingEmergencyContactInformation);
            }
        }
    }
}
