/*
 * Backs the part of AssignmentViewModel that shows summary lists about territory notes,
 * literature, field service group reports, contact details, emergency contacts, public talks and
 * weekend assignments. Each list is a fixed set of six numbered slots: a value (an int ID, a
 * DateTime or a person object), a flag derived from that value on every read, and a display string
 * stored separately. Code that fills the view model writes slot values and texts. The views read
 * the flags to decide what to show. Every setter here only assigns its field and raises no
 * PropertyChanged of its own.
 */
using MicroMvvm;
using System;
namespace PublicSpeakerSharing {
    internal sealed partial class AssignmentViewModel : ObservableObject {
        /// <summary>
        /// Display backing fields start as string.Empty rather than null, so a bound text shows
        /// blank until some code fills it in.
        /// </summary>
        private string territoryHasPublisherNotes4Display = string.Empty;
        private string noTerritoryHasAddressNotesDisplay = string.Empty;
        private string territoryHasAddressNotesDisplay = string.Empty;
        /// <summary>
        /// An ID left at its default of 0 reads as an empty slot in the derived flag
        /// TerritoryHasAddressNotes5.
        /// </summary>
        private int territoryHasAddressNotes5ID;
        private string territoryHasAddressNotes1Display = string.Empty;
        private string territoryHasAddressNotes4Display = string.Empty;
        private string territoryHasAddressNotes5Display = string.Empty;
        private string literatureWaitingToDeliverDisplay = string.Empty;
        /// <summary>
        /// A count of 0 makes IsLiteratureRequested false, and LiteratureWarning too unless the
        /// waiting count is positive.
        /// </summary>
        private int literatureRequestedCount;
        /// <summary>
        /// A null person object marks an empty slot, so HasFieldServiceGroupMissingReportPerson1
        /// stays false until one is assigned.
        /// </summary>
        private MissingReportPerson fieldServiceGroupMissingReportPerson1;
        private MissingReportPerson fieldServiceGroupMissingReportPerson4;
        private string fieldServiceGroupMissingReportPerson1Display = string.Empty;
        private string fieldServiceGroupMissingReportPerson2Display = string.Empty;
        private string fieldServiceGroupMissingReportPerson3Display = string.Empty;
        /// <summary>
        /// Person slots are nullable references; null is the only "no entry" marker the Has flags
        /// check.
        /// </summary>
        private NWS_Desktop.Models.Person fieldServiceGroupMissingContactInfoPerson1;
        private NWS_Desktop.Models.Person fieldServiceGroupMissingContactInfoPerson3;
        private NWS_Desktop.Models.Person fieldServiceGroupMissingContactInfoPerson4;
        private NWS_Desktop.Models.Person fieldServiceGroupMissingContactInfoPerson5;
        private NWS_Desktop.Models.Person fieldServiceGroupMissingContactInfoPerson6;
        private string fieldServiceGroupMissingContactInfoPerson1Display = string.Empty;
        private string fieldServiceGroupMissingContactInfoPerson2Display = string.Empty;
        private string fieldServiceGroupMissingContactInfoPerson3Display = string.Empty;
        private string fieldServiceGroupMissingContactInfoPerson5Display = string.Empty;
        private string fieldServiceGroupMissingEmergencyContactsDisplay = string.Empty;
        private NWS_Desktop.Models.Person fieldServiceGroupMissingEmergencyContactsPerson1;
        private NWS_Desktop.Models.Person fieldServiceGroupMissingEmergencyContactsPerson2;
        private NWS_Desktop.Models.Person fieldServiceGroupMissingEmergencyContactsPerson3;
        private NWS_Desktop.Models.Person fieldServiceGroupMissingEmergencyContactsPerson5;
        private string fieldServiceGroupMissingEmergencyContactsPerson1Display = string.Empty;
        private string fieldServiceGroupMissingEmergencyContactsPerson2Display = string.Empty;
        private string fieldServiceGroupMissingEmergencyContactsPerson3Display = string.Empty;
        private string publicTalksNotScheduledDisplay = string.Empty;
        /// <summary>
        /// A DateTime left at its default (DateTime.MinValue) marks slot 6 as empty for
        /// IsPublicTalksNotScheduled6.
        /// </summary>
        private DateTime publicTalksNotScheduled6Date;

        #region Territory Has Publisher Notes
        /// <summary>
        /// A slot counts as filled only when its ID is above zero, so 0 and any negative ID both
        /// read as no note. For example, an ID of 12 gives true and an ID of -1 gives false.
        /// </summary>
        public bool TerritoryHasPublisherNotes3 => TerritoryHasPublisherNotes3ID > 0;
        public bool TerritoryHasPublisherNotes4 => TerritoryHasPublisherNotes4ID > 0;
        public bool TerritoryHasPublisherNotes5 => TerritoryHasPublisherNotes5ID > 0;
        public bool TerritoryHasPublisherNotes6 => TerritoryHasPublisherNotes6ID > 0;

        /// <summary>
        /// Display texts are independent of the IDs. Setting an ID changes neither its text nor any
        /// other property, so the code that fills a slot has to set both for the view to agree.
        /// </summary>
        public string TerritoryHasPublisherNotes1Display { get => pendingText056; set => pendingText056 = value; }

        public string TerritoryHasPublisherNotes2Display { get => pendingText057; set => pendingText057 = value; }

        public string TerritoryHasPublisherNotes3Display { get => pendingText058; set => pendingText058 = value; }

        public string TerritoryHasPublisherNotes4Display { get => territoryHasPublisherNotes4Display; set => territoryHasPublisherNotes4Display = value; }

        public string TerritoryHasPublisherNotes5Display { get => pendingText060; set => pendingText060 = value; }

        public string TerritoryHasPublisherNotes6Display { get => pendingText061; set => pendingText061 = value; }
        #endregion

        #region Territory Has Address Notes
        /// <summary>
        /// Two separate texts, one for the case with address notes and one for the case without.
        /// Both are plain stored strings, and nothing in this class picks between them from the ID
        /// values.
        /// </summary>
        public string NoTerritoryHasAddressNotesDisplay { get => noTerritoryHasAddressNotesDisplay; set => noTerritoryHasAddressNotesDisplay = value; }

        public string TerritoryHasAddressNotesDisplay { get => territoryHasAddressNotesDisplay; set => territoryHasAddressNotesDisplay = value; }

        /// <summary>
        /// Slot IDs for address notes. Writing one raises no change event for the matching
        /// TerritoryHasAddressNotesN flag below, so a bound view sees the new flag only when a
        /// notification is raised for that flag's name.
        /// </summary>
        public int TerritoryHasAddressNotes1ID { get => addressNotes1Id; set => addressNotes1Id = value; }
        public int TerritoryHasAddressNotes2ID { get => addressNotes2Id; set => addressNotes2Id = value; }
        public int TerritoryHasAddressNotes3ID { get => addressNotes3Id; set => addressNotes3Id = value; }
        public int TerritoryHasAddressNotes4ID { get => addressNotes4Id; set => addressNotes4Id = value; }
        public int TerritoryHasAddressNotes5ID { get => territoryHasAddressNotes5ID; set => territoryHasAddressNotes5ID = value; }
        public int TerritoryHasAddressNotes6ID { get => addressNotes6Id; set => addressNotes6Id = value; }

        /// <summary>
        /// Recomputed on each read from the ID. For example, TerritoryHasAddressNotes3ID = 0 gives
        /// false, and 45 gives true.
        /// </summary>
        public bool TerritoryHasAddressNotes1 => TerritoryHasAddressNotes1ID > 0;
        public bool TerritoryHasAddressNotes2 => TerritoryHasAddressNotes2ID > 0;
        public bool TerritoryHasAddressNotes3 => TerritoryHasAddressNotes3ID > 0;
        public bool TerritoryHasAddressNotes4 => TerritoryHasAddressNotes4ID > 0;
        public bool TerritoryHasAddressNotes5 => TerritoryHasAddressNotes5ID > 0;
        public bool TerritoryHasAddressNotes6 => TerritoryHasAddressNotes6ID > 0;

        /// <summary>
        /// Per-slot note text. Slot 1's text is kept whether or not slot 1's ID is positive, so
        /// clearing the ID alone does not blank the text.
        /// </summary>
        public string TerritoryHasAddressNotes1Display { get => territoryHasAddressNotes1Display; set => territoryHasAddressNotes1Display = value; }

        public string TerritoryHasAddressNotes2Display { get => addressNotes2Text; set => addressNotes2Text = value; }

        public string TerritoryHasAddressNotes3Display { get => addressNotes3Text; set => addressNotes3Text = value; }

        public string TerritoryHasAddressNotes4Display { get => territoryHasAddressNotes4Display; set => territoryHasAddressNotes4Display = value; }

        public string TerritoryHasAddressNotes5Display { get => territoryHasAddressNotes5Display; set => territoryHasAddressNotes5Display = value; }

        public string TerritoryHasAddressNotes6Display { get => addressNotes6Text; set => addressNotes6Text = value; }
        #endregion

        #region Literature Summary
        /// <summary>
        /// Stored text for the two literature lines. The counts below drive the flags, and these
        /// strings are never derived from them.
        /// </summary>
        public string LiteratureRequestedDisplay { get => literatureRequestedText; set => literatureRequestedText = value; }

        public string LiteratureWaitingToDeliverDisplay { get => literatureWaitingToDeliverDisplay; set => literatureWaitingToDeliverDisplay = value; }

        /// <summary>
        /// Counts are plain ints with no lower bound. A negative value behaves like 0 in all three
        /// flags because each tests for greater than zero.
        /// </summary>
        public int LiteratureRequestedCount { get => literatureRequestedCount; set => literatureRequestedCount = value; }

        public int LiteratureWaitingToDeliverCount { get => counter20; set => counter20 = value; }

        /// <summary>
        /// Separate flags so each literature line can be shown on its own.
        /// </summary>
        public bool IsLiteratureRequested => LiteratureRequestedCount > 0;
        public bool IsLiteratureWaitingToDeliver => LiteratureWaitingToDeliverCount > 0;

        /// <summary>
        /// True when either count is positive. For example, requested 0 and waiting 2 gives true,
        /// and both 0 gives false.
        /// </summary>
        public bool LiteratureWarning => LiteratureRequestedCount > 0 || LiteratureWaitingToDeliverCount > 0;
        #endregion

        #region Field Service Group Missing Field Service Reports
        /// <summary>
        /// Recomputed on every read. If MyPerson is null the title is empty. Otherwise it joins, in
        /// order: the FieldServiceGroup text from ProgramUI, a string looked up by StringResolver,
        /// the group name fetched by MyPerson.FieldServiceGroupID, and a second looked-up string.
        /// </summary>
        public string FieldServiceGroupTitle => context.MyPerson == null ? string.Empty : context.ProgramUI.FieldServiceGroup + StringResolver.GetString(-280916585) + context.GetFieldServiceGroupName(context.MyPerson.FieldServiceGroupID) + StringResolver.GetString(-280914433);

        /// <summary>
        /// Heading text for the missing-reports list, stored as given and not built from the slots.
        /// </summary>
        public string FieldServiceGroupMissingReportsDisplay { get => missingReportsText; set => missingReportsText = value; }

        /// <summary>
        /// Six person slots for the missing-reports list. Each is independent, so slot 2 can be
        /// filled while slot 1 is null.
        /// </summary>
        public MissingReportPerson FieldServiceGroupMissingReportPerson1 { get => fieldServiceGroupMissingReportPerson1; set => fieldServiceGroupMissingReportPerson1 = value; }

        public MissingReportPerson FieldServiceGroupMissingReportPerson2 { get => missingReportPerson2; set => missingReportPerson2 = value; }

        public MissingReportPerson FieldServiceGroupMissingReportPerson3 { get => missingReportPerson3; set => missingReportPerson3 = value; }

        public MissingReportPerson FieldServiceGroupMissingReportPerson4 { get => fieldServiceGroupMissingReportPerson4; set => fieldServiceGroupMissingReportPerson4 = value; }

        public MissingReportPerson FieldServiceGroupMissingReportPerson5 { get => missingReportPerson5; set => missingReportPerson5 = value; }

        public MissingReportPerson FieldServiceGroupMissingReportPerson6 { get => missingReportPerson6; set => missingReportPerson6 = value; }

        /// <summary>
        /// Each flag checks only its own slot for null. Nothing here requires the slots to be
        /// filled in order.
        /// </summary>
        public bool HasFieldServiceGroupMissingReportPerson1 => FieldServiceGroupMissingReportPerson1 != null;
        public bool HasFieldServiceGroupMissingReportPerson2 => FieldServiceGroupMissingReportPerson2 != null;
        public bool HasFieldServiceGroupMissingReportPerson3 => FieldServiceGroupMissingReportPerson3 != null;
        public bool HasFieldServiceGroupMissingReportPerson4 => FieldServiceGroupMissingReportPerson4 != null;
        public bool HasFieldServiceGroupMissingReportPerson5 => FieldServiceGroupMissingReportPerson5 != null;
        public bool HasFieldServiceGroupMissingReportPerson6 => FieldServiceGroupMissingReportPerson6 != null;

        /// <summary>
        /// Per-slot label text. It is set separately from the MissingReportPerson in the same slot
        /// and is not read from it.
        /// </summary>
        public string FieldServiceGroupMissingReportPerson1Display { get => fieldServiceGroupMissingReportPerson1Display; set => fieldServiceGroupMissingReportPerson1Display = value; }

        public string FieldServiceGroupMissingReportPerson2Display { get => fieldServiceGroupMissingReportPerson2Display; set => fieldServiceGroupMissingReportPerson2Display = value; }

        public string FieldServiceGroupMissingReportPerson3Display { get => fieldServiceGroupMissingReportPerson3Display; set => fieldServiceGroupMissingReportPerson3Display = value; }

        public string FieldServiceGroupMissingReportPerson4Display { get => missingReportPerson4Text; set => missingReportPerson4Text = value; }

        public string FieldServiceGroupMissingReportPerson5Display { get => missingReportPerson5Text; set => missingReportPerson5Text = value; }

        public string FieldServiceGroupMissingReportPerson6Display { get => missingReportPerson6Text; set => missingReportPerson6Text = value; }
        #endregion

        #region Field Service Group Contact Info and Emergency Contacts
        /// <summary>
        /// Looks only at slot 1 of the contact-info list and slot 1 of the emergency-contacts list.
        /// It is true just when both are null, so a person placed only in slots 2 to 6 leaves it
        /// true.
        /// </summary>
        public bool IsFieldServiceGroupContactInformationUpToDate => !HasFieldServiceGroupMissingContactInfoPerson1 && !HasFieldServiceGroupMissingEmergencyContactsPerson1;

        /// <summary>
        /// Heading text for the missing-contact-info list, kept separate from the six person slots.
        /// </summary>
        public string FieldServiceGroupMissingContactInfoDisplay { get => missingContactInfoText; set => missingContactInfoText = value; }

        /// <summary>
        /// Six person slots for the missing contact details. A null slot makes its
        /// HasFieldServiceGroupMissingContactInfoPersonN flag false.
        /// </summary>
        public NWS_Desktop.Models.Person FieldServiceGroupMissingContactInfoPerson1 { get => fieldServiceGroupMissingContactInfoPerson1; set => fieldServiceGroupMissingContactInfoPerson1 = value; }

        public NWS_Desktop.Models.Person FieldServiceGroupMissingContactInfoPerson2 { get => cachedPerson20; set => cachedPerson20 = value; }

        public NWS_Desktop.Models.Person FieldServiceGroupMissingContactInfoPerson3 { get => fieldServiceGroupMissingContactInfoPerson3; set => fieldServiceGroupMissingContactInfoPerson3 = value; }

        public NWS_Desktop.Models.Person FieldServiceGroupMissingContactInfoPerson4 { get => fieldServiceGroupMissingContactInfoPerson4; set => fieldServiceGroupMissingContactInfoPerson4 = value; }

        public NWS_Desktop.Models.Person FieldServiceGroupMissingContactInfoPerson5 { get => fieldServiceGroupMissingContactInfoPerson5; set => fieldServiceGroupMissingContactInfoPerson5 = value; }

        public NWS_Desktop.Models.Person FieldServiceGroupMissingContactInfoPerson6 { get => fieldServiceGroupMissingContactInfoPerson6; set => fieldServiceGroupMissingContactInfoPerson6 = value; }

        /// <summary>
        /// Null checks on the slots above. Flag 1 also feeds
        /// IsFieldServiceGroupContactInformationUpToDate.
        /// </summary>
        public bool HasFieldServiceGroupMissingContactInfoPerson1 => FieldServiceGroupMissingContactInfoPerson1 != null;
        public bool HasFieldServiceGroupMissingContactInfoPerson2 => FieldServiceGroupMissingContactInfoPerson2 != null;
        public bool HasFieldServiceGroupMissingContactInfoPerson3 => FieldServiceGroupMissingContactInfoPerson3 != null;
        public bool HasFieldServiceGroupMissingContactInfoPerson4 => FieldServiceGroupMissingContactInfoPerson4 != null;
        public bool HasFieldServiceGroupMissingContactInfoPerson5 => FieldServiceGroupMissingContactInfoPerson5 != null;
        public bool HasFieldServiceGroupMissingContactInfoPerson6 => FieldServiceGroupMissingContactInfoPerson6 != null;

        /// <summary>
        /// Label text per contact-info slot, stored apart from the person object in that slot.
        /// </summary>
        public string FieldServiceGroupMissingContactInfoPerson1Display { get => fieldServiceGroupMissingContactInfoPerson1Display; set => fieldServiceGroupMissingContactInfoPerson1Display = value; }

        public string FieldServiceGroupMissingContactInfoPerson2Display { get => fieldServiceGroupMissingContactInfoPerson2Display; set => fieldServiceGroupMissingContactInfoPerson2Display = value; }

        public string FieldServiceGroupMissingContactInfoPerson3Display { get => fieldServiceGroupMissingContactInfoPerson3Display; set => fieldServiceGroupMissingContactInfoPerson3Display = value; }

        public string FieldServiceGroupMissingContactInfoPerson4Display { get => missingContactPerson4Text; set => missingContactPerson4Text = value; }

        public string FieldServiceGroupMissingContactInfoPerson5Display { get => fieldServiceGroupMissingContactInfoPerson5Display; set => fieldServiceGroupMissingContactInfoPerson5Display = value; }

        public string FieldServiceGroupMissingContactInfoPerson6Display { get => missingContactPerson6Text; set => missingContactPerson6Text = value; }

        /// <summary>
        /// Heading text for the missing-emergency-contacts list.
        /// </summary>
        public string FieldServiceGroupMissingEmergencyContactsDisplay { get => fieldServiceGroupMissingEmergencyContactsDisplay; set => fieldServiceGroupMissingEmergencyContactsDisplay = value; }

        /// <summary>
        /// Six person slots for missing emergency contacts, each filled or cleared on its own.
        /// </summary>
        public NWS_Desktop.Models.Person FieldServiceGroupMissingEmergencyContactsPerson1 { get => fieldServiceGroupMissingEmergencyContactsPerson1; set => fieldServiceGroupMissingEmergencyContactsPerson1 = value; }

        public NWS_Desktop.Models.Person FieldServiceGroupMissingEmergencyContactsPerson2 { get => fieldServiceGroupMissingEmergencyContactsPerson2; set => fieldServiceGroupMissingEmergencyContactsPerson2 = value; }

        public NWS_Desktop.Models.Person FieldServiceGroupMissingEmergencyContactsPerson3 { get => fieldServiceGroupMissingEmergencyContactsPerson3; set => fieldServiceGroupMissingEmergencyContactsPerson3 = value; }

        public NWS_Desktop.Models.Person FieldServiceGroupMissingEmergencyContactsPerson4 { get => cachedPerson28; set => cachedPerson28 = value; }

        public NWS_Desktop.Models.Person FieldServiceGroupMissingEmergencyContactsPerson5 { get => fieldServiceGroupMissingEmergencyContactsPerson5; set => fieldServiceGroupMissingEmergencyContactsPerson5 = value; }

        public NWS_Desktop.Models.Person FieldServiceGroupMissingEmergencyContactsPerson6 { get => cachedPerson30; set => cachedPerson30 = value; }

        /// <summary>
        /// Null checks on the emergency-contact slots. Flag 1 also feeds
        /// IsFieldServiceGroupContactInformationUpToDate.
        /// </summary>
        public bool HasFieldServiceGroupMissingEmergencyContactsPerson1 => FieldServiceGroupMissingEmergencyContactsPerson1 != null;
        public bool HasFieldServiceGroupMissingEmergencyContactsPerson2 => FieldServiceGroupMissingEmergencyContactsPerson2 != null;
        public bool HasFieldServiceGroupMissingEmergencyContactsPerson3 => FieldServiceGroupMissingEmergencyContactsPerson3 != null;
        public bool HasFieldServiceGroupMissingEmergencyContactsPerson4 => FieldServiceGroupMissingEmergencyContactsPerson4 != null;
        public bool HasFieldServiceGroupMissingEmergencyContactsPerson5 => FieldServiceGroupMissingEmergencyContactsPerson5 != null;
        public bool HasFieldServiceGroupMissingEmergencyContactsPerson6 => FieldServiceGroupMissingEmergencyContactsPerson6 != null;

        /// <summary>
        /// Label text per emergency-contact slot, set separately from the person in that slot.
        /// </summary>
        public string FieldServiceGroupMissingEmergencyContactsPerson1Display { get => fieldServiceGroupMissingEmergencyContactsPerson1Display; set => fieldServiceGroupMissingEmergencyContactsPerson1Display = value; }

        public string FieldServiceGroupMissingEmergencyContactsPerson2Display { get => fieldServiceGroupMissingEmergencyContactsPerson2Display; set => fieldServiceGroupMissingEmergencyContactsPerson2Display = value; }

        public string FieldServiceGroupMissingEmergencyContactsPerson3Display { get => fieldServiceGroupMissingEmergencyContactsPerson3Display; set => fieldServiceGroupMissingEmergencyContactsPerson3Display = value; }

        public string FieldServiceGroupMissingEmergencyContactsPerson4Display { get => missingEmergencyPerson4Text; set => missingEmergencyPerson4Text = value; }

        public string FieldServiceGroupMissingEmergencyContactsPerson5Display { get => missingEmergencyPerson5Text; set => missingEmergencyPerson5Text = value; }

        public string FieldServiceGroupMissingEmergencyContactsPerson6Display { get => missingEmergencyPerson6Text; set => missingEmergencyPerson6Text = value; }
        #endregion

        #region Public Talks
        /// <summary>
        /// Text for the case where public talks are in place, shown according to
        /// PublicTalksScheduled.
        /// </summary>
        public string PublicTalksScheduledDisplay { get => pendingText093; set => pendingText093 = value; }

        /// <summary>
        /// Reads only the first slot of the not-scheduled list and of the away-conflicts list. It
        /// is true just when both first dates are still at their default, so dates in slots 2 to 6
        /// alone leave it true.
        /// </summary>
        public bool PublicTalksScheduled => !IsPublicTalksNotScheduled1 && !IsPublicTalksAwayConflicts1;

        /// <summary>
        /// Heading text for the list of dates with no public talk scheduled.
        /// </summary>
        public string PublicTalksNotScheduledDisplay { get => publicTalksNotScheduledDisplay; set => publicTalksNotScheduledDisplay = value; }

        /// <summary>
        /// Six date slots. The default DateTime value means empty, so any other value, however
        /// early, counts as an entry.
        /// </summary>
        public DateTime PublicTalksNotScheduled1Date { get => pendingDate01; set => pendingDate01 = value; }

        public DateTime PublicTalksNotScheduled2Date { get => pendingDate02; set => pendingDate02 = value; }

        public DateTime PublicTalksNotScheduled3Date { get => pendingDate03; set => pendingDate03 = value; }

        public DateTime PublicTalksNotScheduled4Date { get => pendingDate04; set => pendingDate04 = value; }

        public DateTime PublicTalksNotScheduled5Date { get => pendingDate05; set => pendingDate05 = value; }

        public DateTime PublicTalksNotScheduled6Date { get => publicTalksNotScheduled6Date; set => publicTalksNotScheduled6Date = value; }

        /// <summary>
        /// Each flag compares its date with default(DateTime). For example, a slot set to
        /// DateTime.MinValue still reads as empty.
        /// </summary>
        public bool IsPublicTalksNotScheduled1 => PublicTalksNotScheduled1Date != default;
        public bool IsPublicTalksNotScheduled2 => PublicTalksNotScheduled2Date != default;
        public bool IsPublicTalksNotScheduled3 => PublicTalksNotScheduled3Date != default;
        public bool IsPublicTalksNotScheduled4 => PublicTalksNotScheduled4Date != default;
        public bool IsPublicTalksNotScheduled5 => PublicTalksNotScheduled5Date != default;
        public bool IsPublicTalksNotScheduled6 => PublicTalksNotScheduled6Date != default;

        /// <summary>
        /// Per-slot text for the not-scheduled dates, stored apart from the dates and not formatted
        /// from them.
        /// </summary>
        public string PublicTalksNotScheduled1Display { get => pendingText094; set => pendingText094 = value; }

        public string PublicTalksNotScheduled2Display { get => pendingText095; set => pendingText095 = value; }

        public string PublicTalksNotScheduled3Display { get => pendingText096; set => pendingText096 = value; }

        public string PublicTalksNotScheduled4Display { get => pendingText097; set => pendingText097 = value; }

        public string PublicTalksNotScheduled5Display { get => pendingText098; set => pendingText098 = value; }

        public string PublicTalksNotScheduled6Display { get => pendingText099; set => pendingText099 = value; }

        /// <summary>
        /// Heading text for the away-conflicts list.
        /// </summary>
        public string PublicTalksAwayConflictsDisplay { get => pendingText100; set => pendingText100 = value; }

        /// <summary>
        /// Six date slots for away conflicts, using the same convention where the default value
        /// means empty.
        /// </summary>
        public DateTime PublicTalksAwayConflicts1Date { get => pendingDate07; set => pendingDate07 = value; }

        public DateTime PublicTalksAwayConflicts2Date { get => pendingDate08; set => pendingDate08 = value; }

        public DateTime PublicTalksAwayConflicts3Date { get => pendingDate09; set => pendingDate09 = value; }

        public DateTime PublicTalksAwayConflicts4Date { get => pendingDate10; set => pendingDate10 = value; }

        public DateTime PublicTalksAwayConflicts5Date { get => pendingDate11; set => pendingDate11 = value; }

        public DateTime PublicTalksAwayConflicts6Date { get => pendingDate12; set => pendingDate12 = value; }

        /// <summary>
        /// Same default-date test as the not-scheduled flags. Flag 1 also feeds
        /// PublicTalksScheduled.
        /// </summary>
        public bool IsPublicTalksAwayConflicts1 => PublicTalksAwayConflicts1Date != default;
        public bool IsPublicTalksAwayConflicts2 => PublicTalksAwayConflicts2Date != default;
        public bool IsPublicTalksAwayConflicts3 => PublicTalksAwayConflicts3Date != default;
        public bool IsPublicTalksAwayConflicts4 => PublicTalksAwayConflicts4Date != default;
        public bool IsPublicTalksAwayConflicts5 => PublicTalksAwayConflicts5Date != default;
        public bool IsPublicTalksAwayConflicts6 => PublicTalksAwayConflicts6Date != default;

        /// <summary>
        /// Per-slot text for the away-conflict dates, set separately from the dates.
        /// </summary>
        public string PublicTalksAwayConflicts1Display { get => pendingText101; set => pendingText101 = value; }

        public string PublicTalksAwayConflicts2Display { get => pendingText102; set => pendingText102 = value; }

        public string PublicTalksAwayConflicts3Display { get => pendingText103; set => pendingText103 = value; }

        public string PublicTalksAwayConflicts4Display { get => pendingText104; set => pendingText104 = value; }

        public string PublicTalksAwayConflicts5Display { get => pendingText105; set => pendingText105 = value; }

        public string PublicTalksAwayConflicts6Display { get => pendingText106; set => pendingText106 = value; }
        #endregion

        #region Weekend Assignments
        /// <summary>
        /// Text for the case where weekend assignments are in place.
        /// </summary>
        public string WeekendAssignmentsScheduledDisplay { get => pendingText107; set => pendingText107 = value; }

        /// <summary>
        /// True only when both the first not-scheduled flag and the first away-conflict flag for
        /// weekends are false, mirroring PublicTalksScheduled.
        /// </summary>
        public bool WeekendAssignmentsScheduled => !IsWeekendAssignmentsNotScheduled1 && !IsWeekendAwayConflicts1;

        /// <summary>
        /// Heading text for weekend assignments that are not scheduled, stored as given.
        /// </summary>
        public string WeekendAssignmentsNotScheduledDisplay { get => pendingText108; set => pendingText108 = value; }
        #endregion
    }
}
