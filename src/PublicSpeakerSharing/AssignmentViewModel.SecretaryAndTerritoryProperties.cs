/*
 * Holds the values a view binds to for several lists: people with missing reports, report dates
 * not submitted, people missing contact information or emergency contacts, people with no group,
 * groups missing an overseer or assistant, overdue territories and territories with notes. Each
 * list is spread over up to six numbered slots. A slot pairs a value (a date, a Person, a
 * FieldServiceGroup or an integer ID) and a display string with a read-only flag. The flag is
 * computed from the value each time it is read. A slot counts as empty when its value is the
 * type's default: DateTime default, a null reference, or an ID of zero or less.
 */
using System;

using MicroMvvm;

using NWS_Desktop.Models;

namespace PublicSpeakerSharing
{
    internal sealed partial class AssignmentViewModel : ObservableObject
    {
        /// <summary>
        /// The string fields start as string.Empty, so a bound text shows blank rather than null
        /// before anything is assigned. No setter in this class checks its input, so assigning null
        /// later stores null as given.
        /// </summary>
        private string secretaryMissingReportPerson1Display = string.Empty;
        private string secretaryMissingReportPerson2Display = string.Empty;
        /// <summary>
        /// Starts at default(DateTime), which is DateTime.MinValue. The matching
        /// IsCongregationFieldServiceReportNotSubmitted1 flag reads that value as an empty slot.
        /// </summary>
        private DateTime congregationFieldServiceReportNotSubmitted1Date;
        private string congregationFieldServiceReportNotSubmitted2Display = string.Empty;
        /// <summary>
        /// A null Person marks an empty slot. The matching Has… flag compares the reference against
        /// null, so leaving or setting this to null hides the slot.
        /// </summary>
        private Person secretaryMissingContactInfoPerson1;
        private Person secretaryMissingContactInfoPerson2;
        private string notAssignedGroupPerson4Display = string.Empty;
        private string notAssignedGroupPerson6Display = string.Empty;
        private string fieldServiceGroupsMissingOverseerAssistantDisplay = string.Empty;
        /// <summary>
        /// The same null-means-empty rule applies to groups. Their flags also depend on a settings
        /// switch, so a stored group can still report as absent.
        /// </summary>
        private FieldServiceGroup fieldServiceGroupMissingOverseerAssistant1;
        private FieldServiceGroup fieldServiceGroupMissingOverseerAssistant3;
        private FieldServiceGroup fieldServiceGroupMissingOverseerAssistant5;
        private string fieldServiceGroupMissingOverseerAssistant1Display = string.Empty;
        private string fieldServiceGroupMissingOverseerAssistant2Display = string.Empty;
        private string fieldServiceGroupMissingOverseerAssistant3Display = string.Empty;
        private string fieldServiceGroupMissingOverseerAssistant4Display = string.Empty;
        private string fieldServiceGroupMissingOverseerAssistant5Display = string.Empty;
        private string territoriesOverdueDisplay = string.Empty;
        /// <summary>
        /// Territory ID fields start at zero, and IsTerritoriesOverdue1 and IsTerritoriesOverdue2
        /// treat zero as no entry. A real territory therefore needs a positive ID to be shown.
        /// </summary>
        private int territoriesOverdue1ID;
        private int territoriesOverdue2ID;
        private string territoriesOverdue1Display = string.Empty;
        private string noTerritoryHasPublisherNotesDisplay = string.Empty;
        /// <summary>
        /// Same rule as the overdue IDs. TerritoryHasPublisherNotes2 is true only when this holds a
        /// value above zero.
        /// </summary>
        private int territoryHasPublisherNotes2ID;

        /// <summary>
        /// Report-person slots 4 to 6 decide presence from their dates, not from their display
        /// text. For example, slot 4 with a date assigned reads true, and slot 4 left at or reset
        /// to default(DateTime) reads false, even if SecretaryMissingReportPerson4Display still
        /// holds text.
        /// </summary>
        public bool HasSecretaryMissingReportPerson4 => SecretaryMissingReportDate4 != default;
        public bool HasSecretaryMissingReportPerson5 => SecretaryMissingReportDate5 != default;
        public bool HasSecretaryMissingReportPerson6 => SecretaryMissingReportDate6 != default;

        /// <summary>
        /// Display strings are plain storage. Nothing here builds the text from a Person or a date,
        /// so the text and the matching value must be kept in step by whatever code assigns them.
        /// </summary>
        public string SecretaryMissingReportPerson1Display
        {
            get => secretaryMissingReportPerson1Display;
            set => secretaryMissingReportPerson1Display = value;
        }

        public string SecretaryMissingReportPerson2Display
        {
            get => secretaryMissingReportPerson2Display;
            set => secretaryMissingReportPerson2Display = value;
        }

        /// <summary>
        /// Slots 3 to 6 keep their text in the pendingText fields rather than fields named after
        /// the property. Reading or writing either name reaches the same storage.
        /// </summary>
        public string SecretaryMissingReportPerson3Display
        {
            get => pendingText007;
            set => pendingText007 = value;
        }

        public string SecretaryMissingReportPerson4Display
        {
            get => pendingText008;
            set => pendingText008 = value;
        }

        public string SecretaryMissingReportPerson5Display
        {
            get => pendingText009;
            set => pendingText009 = value;
        }

        public string SecretaryMissingReportPerson6Display
        {
            get => pendingText010;
            set => pendingText010 = value;
        }

        /// <summary>
        /// Summary text for the unsubmitted-report list as a whole, stored separately from the six
        /// per-slot texts below it.
        /// </summary>
        public string CongregationFieldServiceReportsNotSubmittedDisplay
        {
            get => congregationFieldServiceReportsNotSubmittedDisplay;
            set => congregationFieldServiceReportsNotSubmittedDisplay = value;
        }

        /// <summary>
        /// The six dates drive the six IsCongregationFieldServiceReportNotSubmitted flags.
        /// Assigning a date fills a slot, and assigning default clears it.
        /// </summary>
        public DateTime CongregationFieldServiceReportNotSubmitted1Date
        {
            get => congregationFieldServiceReportNotSubmitted1Date;
            set => congregationFieldServiceReportNotSubmitted1Date = value;
        }

        public DateTime CongregationFieldServiceReportNotSubmitted2Date
        {
            get => congregationFieldServiceReportNotSubmitted2Date;
            set => congregationFieldServiceReportNotSubmitted2Date = value;
        }

        public DateTime CongregationFieldServiceReportNotSubmitted3Date
        {
            get => congregationFieldServiceReportNotSubmitted3Date;
            set => congregationFieldServiceReportNotSubmitted3Date = value;
        }

        public DateTime CongregationFieldServiceReportNotSubmitted4Date
        {
            get => congregationFieldServiceReportNotSubmitted4Date;
            set => congregationFieldServiceReportNotSubmitted4Date = value;
        }

        public DateTime CongregationFieldServiceReportNotSubmitted5Date
        {
            get => congregationFieldServiceReportNotSubmitted5Date;
            set => congregationFieldServiceReportNotSubmitted5Date = value;
        }

        public DateTime CongregationFieldServiceReportNotSubmitted6Date
        {
            get => congregationFieldServiceReportNotSubmitted6Date;
            set => congregationFieldServiceReportNotSubmitted6Date = value;
        }

        /// <summary>
        /// Each flag is recalculated from the stored date on every read. With slot 1 set to a real
        /// month and slot 2 never assigned, flag 1 reads true and flag 2 reads false. No flag
        /// raises a change notification from these members, so a bound view sees a new value only
        /// when it reads the property again.
        /// </summary>
        public bool IsCongregationFieldServiceReportNotSubmitted1 => CongregationFieldServiceReportNotSubmitted1Date != default;
        public bool IsCongregationFieldServiceReportNotSubmitted2 => CongregationFieldServiceReportNotSubmitted2Date != default;
        public bool IsCongregationFieldServiceReportNotSubmitted3 => CongregationFieldServiceReportNotSubmitted3Date != default;
        public bool IsCongregationFieldServiceReportNotSubmitted4 => CongregationFieldServiceReportNotSubmitted4Date != default;
        public bool IsCongregationFieldServiceReportNotSubmitted5 => CongregationFieldServiceReportNotSubmitted5Date != default;
        public bool IsCongregationFieldServiceReportNotSubmitted6 => CongregationFieldServiceReportNotSubmitted6Date != default;

        /// <summary>
        /// Per-slot text for the unsubmitted-report dates. Slots 1 and 2 use fields named after
        /// them, and slots 3 to 6 use fields of the same pattern.
        /// </summary>
        public string CongregationFieldServiceReportNotSubmitted1Display
        {
            get => congregationFieldServiceReportNotSubmitted1Display;
            set => congregationFieldServiceReportNotSubmitted1Display = value;
        }

        public string CongregationFieldServiceReportNotSubmitted2Display
        {
            get => congregationFieldServiceReportNotSubmitted2Display;
            set => congregationFieldServiceReportNotSubmitted2Display = value;
        }

        public string CongregationFieldServiceReportNotSubmitted3Display
        {
            get => congregationFieldServiceReportNotSubmitted3Display;
            set => congregationFieldServiceReportNotSubmitted3Display = value;
        }

        public string CongregationFieldServiceReportNotSubmitted4Display
        {
            get => congregationFieldServiceReportNotSubmitted4Display;
            set => congregationFieldServiceReportNotSubmitted4Display = value;
        }

        public string CongregationFieldServiceReportNotSubmitted5Display
        {
            get => congregationFieldServiceReportNotSubmitted5Display;
            set => congregationFieldServiceReportNotSubmitted5Display = value;
        }

        public string CongregationFieldServiceReportNotSubmitted6Display
        {
            get => congregationFieldServiceReportNotSubmitted6Display;
            set => congregationFieldServiceReportNotSubmitted6Display = value;
        }

        /// <summary>
        /// Checks only slot 1 of the missing-contact-info list and slot 1 of the
        /// missing-emergency-contacts list. It gives a correct answer only if those lists are
        /// always filled from slot 1 upward. A person placed only in slot 2 or later would leave
        /// this true. Both slot 1 values null gives true, and either one set gives false.
        /// </summary>
        public bool IsSecretaryContactInformationUpToDate => !HasSecretaryMissingContactInfoPerson1 && !HasSecretaryMissingEmergencyContactsPerson1;

        /// <summary>
        /// Heading text for the missing-contact-info list, kept apart from the six per-person
        /// display strings.
        /// </summary>
        public string SecretaryMissingContactInfoDisplay
        {
            get => pendingText018;
            set => pendingText018 = value;
        }

        /// <summary>
        /// The Person references here are held as given, and nothing in this class reads their
        /// members. Presence is decided only by whether the reference is null.
        /// </summary>
        public Person SecretaryMissingContactInfoPerson1
        {
            get => secretaryMissingContactInfoPerson1;
            set => secretaryMissingContactInfoPerson1 = value;
        }

        public Person SecretaryMissingContactInfoPerson2
        {
            get => secretaryMissingContactInfoPerson2;
            set => secretaryMissingContactInfoPerson2 = value;
        }

        /// <summary>
        /// Slots 3 to 6 use the cachedPerson fields as storage, numbered to match, so
        /// SecretaryMissingContactInfoPerson3 reads and writes cachedPerson03.
        /// </summary>
        public Person SecretaryMissingContactInfoPerson3
        {
            get => cachedPerson03;
            set => cachedPerson03 = value;
        }

        public Person SecretaryMissingContactInfoPerson4
        {
            get => cachedPerson04;
            set => cachedPerson04 = value;
        }

        public Person SecretaryMissingContactInfoPerson5
        {
            get => cachedPerson05;
            set => cachedPerson05 = value;
        }

        public Person SecretaryMissingContactInfoPerson6
        {
            get => cachedPerson06;
            set => cachedPerson06 = value;
        }

        /// <summary>
        /// The cast to object forces a plain reference comparison with null. This skips any ==
        /// operator Person may define, so the flag depends only on whether a reference is stored.
        /// </summary>
        public bool HasSecretaryMissingContactInfoPerson1 => (object)SecretaryMissingContactInfoPerson1 != null;
        public bool HasSecretaryMissingContactInfoPerson2 => (object)SecretaryMissingContactInfoPerson2 != null;
        public bool HasSecretaryMissingContactInfoPerson3 => (object)SecretaryMissingContactInfoPerson3 != null;
        public bool HasSecretaryMissingContactInfoPerson4 => (object)SecretaryMissingContactInfoPerson4 != null;
        public bool HasSecretaryMissingContactInfoPerson5 => (object)SecretaryMissingContactInfoPerson5 != null;
        public bool HasSecretaryMissingContactInfoPerson6 => (object)SecretaryMissingContactInfoPerson6 != null;

        /// <summary>
        /// Text for each missing-contact-info slot, in pendingText019 to pendingText024 in slot
        /// order. It is shown or hidden according to the matching Has… flag, not its own content.
        /// </summary>
        public string SecretaryMissingContactInfoPerson1Display
        {
            get => pendingText019;
            set => pendingText019 = value;
        }

        public string SecretaryMissingContactInfoPerson2Display
        {
            get => pendingText020;
            set => pendingText020 = value;
        }

        public string SecretaryMissingContactInfoPerson3Display
        {
            get => pendingText021;
            set => pendingText021 = value;
        }

        public string SecretaryMissingContactInfoPerson4Display
        {
            get => pendingText022;
            set => pendingText022 = value;
        }

        public string SecretaryMissingContactInfoPerson5Display
        {
            get => pendingText023;
            set => pendingText023 = value;
        }

        public string SecretaryMissingContactInfoPerson6Display
        {
            get => pendingText024;
            set => pendingText024 = value;
        }

        /// <summary>
        /// Heading text for the missing-emergency-contacts list, stored in pendingText025 just
        /// after the contact-info texts.
        /// </summary>
        public string SecretaryMissingEmergencyContactsDisplay
        {
            get => pendingText025;
            set => pendingText025 = value;
        }

        /// <summary>
        /// The emergency-contacts list reuses the cachedPerson sequence, taking cachedPerson07 to
        /// cachedPerson12 for slots 1 to 6. Assigning through one name changes the other.
        /// </summary>
        public Person SecretaryMissingEmergencyContactsPerson1
        {
            get => cachedPerson07;
            set => cachedPerson07 = value;
        }

        public Person SecretaryMissingEmergencyContactsPerson2
        {
            get => cachedPerson08;
            set => cachedPerson08 = value;
        }

        public Person SecretaryMissingEmergencyContactsPerson3
        {
            get => cachedPerson09;
            set => cachedPerson09 = value;
        }

        public Person SecretaryMissingEmergencyContactsPerson4
        {
            get => cachedPerson10;
            set => cachedPerson10 = value;
        }

        public Person SecretaryMissingEmergencyContactsPerson5
        {
            get => cachedPerson11;
            set => cachedPerson11 = value;
        }

        public Person SecretaryMissingEmergencyContactsPerson6
        {
            get => cachedPerson12;
            set => cachedPerson12 = value;
        }

        /// <summary>
        /// Reference null checks as above. Slot 1 also feeds IsSecretaryContactInformationUpToDate,
        /// so filling slot 1 turns that flag false.
        /// </summary>
        public bool HasSecretaryMissingEmergencyContactsPerson1 => (object)SecretaryMissingEmergencyContactsPerson1 != null;
        public bool HasSecretaryMissingEmergencyContactsPerson2 => (object)SecretaryMissingEmergencyContactsPerson2 != null;
        public bool HasSecretaryMissingEmergencyContactsPerson3 => (object)SecretaryMissingEmergencyContactsPerson3 != null;
        public bool HasSecretaryMissingEmergencyContactsPerson4 => (object)SecretaryMissingEmergencyContactsPerson4 != null;
        public bool HasSecretaryMissingEmergencyContactsPerson5 => (object)SecretaryMissingEmergencyContactsPerson5 != null;
        public bool HasSecretaryMissingEmergencyContactsPerson6 => (object)SecretaryMissingEmergencyContactsPerson6 != null;

        /// <summary>
        /// Per-slot emergency-contacts text in pendingText026 to pendingText031, following the same
        /// slot order as the Person properties.
        /// </summary>
        public string SecretaryMissingEmergencyContactsPerson1Display
        {
            get => pendingText026;
            set => pendingText026 = value;
        }

        public string SecretaryMissingEmergencyContactsPerson2Display
        {
            get => pendingText027;
            set => pendingText027 = value;
        }

        public string SecretaryMissingEmergencyContactsPerson3Display
        {
            get => pendingText028;
            set => pendingText028 = value;
        }

        public string SecretaryMissingEmergencyContactsPerson4Display
        {
            get => pendingText029;
            set => pendingText029 = value;
        }

        public string SecretaryMissingEmergencyContactsPerson5Display
        {
            get => pendingText030;
            set => pendingText030 = value;
        }

        public string SecretaryMissingEmergencyContactsPerson6Display
        {
            get => pendingText031;
            set => pendingText031 = value;
        }

        /// <summary>
        /// Heading text for the no-group list, stored in pendingText032.
        /// </summary>
        public string PublishersNotAssignedGroupDisplay
        {
            get => pendingText032;
            set => pendingText032 = value;
        }

        /// <summary>
        /// The no-group list takes cachedPerson13 to cachedPerson18 for slots 1 to 6, continuing
        /// the numbering used by the two secretary lists.
        /// </summary>
        public Person NotAssignedGroupPerson1
        {
            get => cachedPerson13;
            set => cachedPerson13 = value;
        }

        public Person NotAssignedGroupPerson2
        {
            get => cachedPerson14;
            set => cachedPerson14 = value;
        }

        public Person NotAssignedGroupPerson3
        {
            get => cachedPerson15;
            set => cachedPerson15 = value;
        }

        public Person NotAssignedGroupPerson4
        {
            get => cachedPerson16;
            set => cachedPerson16 = value;
        }

        public Person NotAssignedGroupPerson5
        {
            get => cachedPerson17;
            set => cachedPerson17 = value;
        }

        public Person NotAssignedGroupPerson6
        {
            get => cachedPerson18;
            set => cachedPerson18 = value;
        }

        /// <summary>
        /// The cast to object forces a reference null check. A slot counts as filled as soon as any
        /// Person reference is stored, whatever its contents.
        /// </summary>
        public bool HasNotAssignedGroupPerson1 => (object)NotAssignedGroupPerson1 != null;
        public bool HasNotAssignedGroupPerson2 => (object)NotAssignedGroupPerson2 != null;
        public bool HasNotAssignedGroupPerson3 => (object)NotAssignedGroupPerson3 != null;
        public bool HasNotAssignedGroupPerson4 => (object)NotAssignedGroupPerson4 != null;
        public bool HasNotAssignedGroupPerson5 => (object)NotAssignedGroupPerson5 != null;
        public bool HasNotAssignedGroupPerson6 => (object)NotAssignedGroupPerson6 != null;

        /// <summary>
        /// Per-slot no-group text with its own named fields. Slots 4 and 6 are initialised to
        /// string.Empty above.
        /// </summary>
        public string NotAssignedGroupPerson1Display
        {
            get => notAssignedGroupPerson1Display;
            set => notAssignedGroupPerson1Display = value;
        }

        public string NotAssignedGroupPerson2Display
        {
            get => notAssignedGroupPerson2Display;
            set => notAssignedGroupPerson2Display = value;
        }

        public string NotAssignedGroupPerson3Display
        {
            get => notAssignedGroupPerson3Display;
            set => notAssignedGroupPerson3Display = value;
        }

        public string NotAssignedGroupPerson4Display
        {
            get => notAssignedGroupPerson4Display;
            set => notAssignedGroupPerson4Display = value;
        }

        public string NotAssignedGroupPerson5Display
        {
            get => notAssignedGroupPerson5Display;
            set => notAssignedGroupPerson5Display = value;
        }

        public string NotAssignedGroupPerson6Display
        {
            get => notAssignedGroupPerson6Display;
            set => notAssignedGroupPerson6Display = value;
        }

        /// <summary>
        /// Heading text for the groups-missing-overseer-or-assistant list.
        /// </summary>
        public string FieldServiceGroupsMissingOverseerAssistantDisplay
        {
            get => fieldServiceGroupsMissingOverseerAssistantDisplay;
            set => fieldServiceGroupsMissingOverseerAssistantDisplay = value;
        }

        /// <summary>
        /// Odd slots 1, 3 and 5 use fields named after the property, and even slots 2, 4 and 6 use
        /// the fieldServiceGroup fields of matching number. Either way, null means the slot is
        /// empty.
        /// </summary>
        public FieldServiceGroup FieldServiceGroupMissingOverseerAssistant1
        {
            get => fieldServiceGroupMissingOverseerAssistant1;
            set => fieldServiceGroupMissingOverseerAssistant1 = value;
        }

        public FieldServiceGroup FieldServiceGroupMissingOverseerAssistant2
        {
            get => fieldServiceGroup02;
            set => fieldServiceGroup02 = value;
        }

        public FieldServiceGroup FieldServiceGroupMissingOverseerAssistant3
        {
            get => fieldServiceGroupMissingOverseerAssistant3;
            set => fieldServiceGroupMissingOverseerAssistant3 = value;
        }

        public FieldServiceGroup FieldServiceGroupMissingOverseerAssistant4
        {
            get => fieldServiceGroup04;
            set => fieldServiceGroup04 = value;
        }

        public FieldServiceGroup FieldServiceGroupMissingOverseerAssistant5
        {
            get => fieldServiceGroupMissingOverseerAssistant5;
            set => fieldServiceGroupMissingOverseerAssistant5 = value;
        }

        public FieldServiceGroup FieldServiceGroupMissingOverseerAssistant6
        {
            get => fieldServiceGroup06;
            set => fieldServiceGroup06 = value;
        }

        /// <summary>
        /// A slot reports present only when a group is stored and
        /// context.Settings.ShowMissingGroupOverseersAndAssistants is true. With the setting off,
        /// all six flags read false even when groups are assigned, and the stored groups and texts
        /// stay unchanged. The setting is read on each access, so a change takes effect at the next
        /// read. The &amp;&amp; short-circuits, so context is not touched for an empty slot.
        /// </summary>
        public bool HasFieldServiceGroupMissingOverseerAssistant1 => (object)FieldServiceGroupMissingOverseerAssistant1 != null && context.Settings.ShowMissingGroupOverseersAndAssistants;
        public bool HasFieldServiceGroupMissingOverseerAssistant2 => (object)FieldServiceGroupMissingOverseerAssistant2 != null && context.Settings.ShowMissingGroupOverseersAndAssistants;
        public bool HasFieldServiceGroupMissingOverseerAssistant3 => (object)FieldServiceGroupMissingOverseerAssistant3 != null && context.Settings.ShowMissingGroupOverseersAndAssistants;
        public bool HasFieldServiceGroupMissingOverseerAssistant4 => (object)FieldServiceGroupMissingOverseerAssistant4 != null && context.Settings.ShowMissingGroupOverseersAndAssistants;
        public bool HasFieldServiceGroupMissingOverseerAssistant5 => (object)FieldServiceGroupMissingOverseerAssistant5 != null && context.Settings.ShowMissingGroupOverseersAndAssistants;
        public bool HasFieldServiceGroupMissingOverseerAssistant6 => (object)FieldServiceGroupMissingOverseerAssistant6 != null && context.Settings.ShowMissingGroupOverseersAndAssistants;

        /// <summary>
        /// Text for each group slot. It is not cleared when the setting hides a slot, so turning
        /// the setting back on shows the last assigned text again.
        /// </summary>
        public string FieldServiceGroupMissingOverseerAssistant1Display
        {
            get => fieldServiceGroupMissingOverseerAssistant1Display;
            set => fieldServiceGroupMissingOverseerAssistant1Display = value;
        }

        public string FieldServiceGroupMissingOverseerAssistant2Display
        {
            get => fieldServiceGroupMissingOverseerAssistant2Display;
            set => fieldServiceGroupMissingOverseerAssistant2Display = value;
        }

        public string FieldServiceGroupMissingOverseerAssistant3Display
        {
            get => fieldServiceGroupMissingOverseerAssistant3Display;
            set => fieldServiceGroupMissingOverseerAssistant3Display = value;
        }

        public string FieldServiceGroupMissingOverseerAssistant4Display
        {
            get => fieldServiceGroupMissingOverseerAssistant4Display;
            set => fieldServiceGroupMissingOverseerAssistant4Display = value;
        }

        public string FieldServiceGroupMissingOverseerAssistant5Display
        {
            get => fieldServiceGroupMissingOverseerAssistant5Display;
            set => fieldServiceGroupMissingOverseerAssistant5Display = value;
        }

        public string FieldServiceGroupMissingOverseerAssistant6Display
        {
            get => fieldServiceGroupMissingOverseerAssistant6Display;
            set => fieldServiceGroupMissingOverseerAssistant6Display = value;
        }

        /// <summary>
        /// Text for the no-overdue case, kept apart from TerritoriesOverdueDisplay so that each can
        /// be bound separately.
        /// </summary>
        public string NoTerritoriesOverdueDisplay
        {
            get => noTerritoriesOverdueDisplay;
            set => noTerritoriesOverdueDisplay = value;
        }

        public string TerritoriesOverdueDisplay
        {
            get => territoriesOverdueDisplay;
            set => territoriesOverdueDisplay = value;
        }

        /// <summary>
        /// Overdue territory IDs. Slots 1 and 2 use named fields, and slots 3 to 6 use counter03 to
        /// counter06.
        /// </summary>
        public int TerritoriesOverdue1ID
        {
            get => territoriesOverdue1ID;
            set => territoriesOverdue1ID = value;
        }

        public int TerritoriesOverdue2ID
        {
            get => territoriesOverdue2ID;
            set => territoriesOverdue2ID = value;
        }

        public int TerritoriesOverdue3ID
        {
            get => counter03;
            set => counter03 = value;
        }

        public int TerritoriesOverdue4ID
        {
            get => counter04;
            set => counter04 = value;
        }

        public int TerritoriesOverdue5ID
        {
            get => counter05;
            set => counter05 = value;
        }

        public int TerritoriesOverdue6ID
        {
            get => counter06;
            set => counter06 = value;
        }

        /// <summary>
        /// A slot counts as filled only for an ID above zero, so zero and negative values both read
        /// as empty. For example, TerritoriesOverdue3ID = 42 gives true, while 0 or -1 gives false.
        /// </summary>
        public bool IsTerritoriesOverdue1 => TerritoriesOverdue1ID > 0;
        public bool IsTerritoriesOverdue2 => TerritoriesOverdue2ID > 0;
        public bool IsTerritoriesOverdue3 => TerritoriesOverdue3ID > 0;
        public bool IsTerritoriesOverdue4 => TerritoriesOverdue4ID > 0;
        public bool IsTerritoriesOverdue5 => TerritoriesOverdue5ID > 0;
        public bool IsTerritoriesOverdue6 => TerritoriesOverdue6ID > 0;

        /// <summary>
        /// Per-slot overdue text. Slot 1 has its own field, and slots 2 to 6 use pendingText049 to
        /// pendingText053. The text does not affect IsTerritoriesOverdue, which reads only the ID.
        /// </summary>
        public string TerritoriesOverdue1Display
        {
            get => territoriesOverdue1Display;
            set => territoriesOverdue1Display = value;
        }

        public string TerritoriesOverdue2Display
        {
            get => pendingText049;
            set => pendingText049 = value;
        }

        public string TerritoriesOverdue3Display
        {
            get => pendingText050;
            set => pendingText050 = value;
        }

        public string TerritoriesOverdue4Display
        {
            get => pendingText051;
            set => pendingText051 = value;
        }

        public string TerritoriesOverdue5Display
        {
            get => pendingText052;
            set => pendingText052 = value;
        }

        public string TerritoriesOverdue6Display
        {
            get => pendingText053;
            set => pendingText053 = value;
        }

        /// <summary>
        /// Text for the no-notes case, paired with TerritoryHasPublisherNotesDisplay below as
        /// separate bound strings.
        /// </summary>
        public string NoTerritoryHasPublisherNotesDisplay
        {
            get => noTerritoryHasPublisherNotesDisplay;
            set => noTerritoryHasPublisherNotesDisplay = value;
        }

        public string TerritoryHasPublisherNotesDisplay
        {
            get => pendingText055;
            set => pendingText055 = value;
        }

        /// <summary>
        /// Notes territory IDs. Slot 2 uses its own field, and slots 1 and 3 to 6 use counter07 and
        /// counter09 to counter12.
        /// </summary>
        public int TerritoryHasPublisherNotes1ID
        {
            get => counter07;
            set => counter07 = value;
        }

        public int TerritoryHasPublisherNotes2ID
        {
            get => territoryHasPublisherNotes2ID;
            set => territoryHasPublisherNotes2ID = value;
        }

        public int TerritoryHasPublisherNotes3ID
        {
            get => counter09;
            set => counter09 = value;
        }

        public int TerritoryHasPublisherNotes4ID
        {
            get => counter10;
            set => counter10 = value;
        }

        public int TerritoryHasPublisherNotes5ID
        {
            get => counter11;
            set => counter11 = value;
        }

        public int TerritoryHasPublisherNotes6ID
        {
            get => counter12;
            set => counter12 = value;
        }

        /// <summary>
        /// Boolean flags exist here for notes slots 1 and 2 only, each true when its ID is above
        /// zero. For example, TerritoryHasPublisherNotes2ID = 7 gives true, while an untouched
        /// slot, still at zero, gives false.
        /// </summary>
        public bool TerritoryHasPublisherNotes1 => TerritoryHasPublisherNotes1ID > 0;
        public bool TerritoryHasPublisherNotes2 => TerritoryHasPublisherNotes2ID > 0;
    }
}
