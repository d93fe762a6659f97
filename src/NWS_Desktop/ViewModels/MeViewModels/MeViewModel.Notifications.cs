/*
 * Holds the numbered notification slots for the personal view: up to six entries per kind, each a
 * date, a Person, a group, a record view object or an integer ID. Each stored slot has a read-only
 * flag that is recomputed on every get from a sentinel test: DateTime.MinValue for dates, null for
 * references, and zero or below for IDs and counts. The slots are plain auto-properties whose
 * setters only store the value. Anything observing the flags therefore sees new values only if
 * change notification is raised for them by some other means. Several summary flags look at slot 1
 * alone, so each list is expected to fill from slot 1 upward without gaps.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using System;
using System.Windows;

namespace NWS_Desktop.ViewModels.MeViewModels
{
    internal partial class MeViewModel : ObservableObject
    {
        #region Notifications
        /// <summary>
        /// Each flag turns true once its date slot holds anything but DateTime.MinValue.
        /// DateTime.MinValue is also default(DateTime), so a slot that was never assigned, or was
        /// reset to MinValue, reads as empty. The date itself is never compared with today, so any
        /// real date turns the flag on, however old it is.
        /// </summary>
        public bool IsCongregationFieldServiceReportNotSubmitted2 { get => CongregationFieldServiceReportNotSubmitted2Date != DateTime.MinValue; }
        public bool IsCongregationFieldServiceReportNotSubmitted3 { get => CongregationFieldServiceReportNotSubmitted3Date != DateTime.MinValue; }
        public bool IsCongregationFieldServiceReportNotSubmitted4 { get => CongregationFieldServiceReportNotSubmitted4Date != DateTime.MinValue; }
        public bool IsCongregationFieldServiceReportNotSubmitted5 { get => CongregationFieldServiceReportNotSubmitted5Date != DateTime.MinValue; }
        public bool IsCongregationFieldServiceReportNotSubmitted6 { get => CongregationFieldServiceReportNotSubmitted6Date != DateTime.MinValue; }

        /// <summary>
        /// Summarises both secretary lists from their first slots only, and is true when neither
        /// slot 1 holds a Person. Example: ContactInfoPerson1 is null and EmergencyContactsPerson1
        /// is set, so the result is false. This holds only while each list fills from slot 1
        /// upward, because a Person in a later slot is not looked at here.
        /// </summary>
        public bool IsSecretaryContactInformationUpToDate { get => !HasSecretaryMissingContactInfoPerson1 && !HasSecretaryMissingEmergencyContactsPerson1; }
        /// <summary>
        /// People listed for missing contact details, one per slot. A null slot means that entry
        /// has nothing to show, and its Has flag below reads false.
        /// </summary>
        public Person SecretaryMissingContactInfoPerson1 { get; set; }
        public Person SecretaryMissingContactInfoPerson2 { get; set; }
        public Person SecretaryMissingContactInfoPerson3 { get; set; }
        public Person SecretaryMissingContactInfoPerson4 { get; set; }
        public Person SecretaryMissingContactInfoPerson5 { get; set; }
        public Person SecretaryMissingContactInfoPerson6 { get; set; }
        /// <summary>
        /// Each Has flag mirrors its slot one to one and is true exactly when the slot is non-null.
        /// The flags store nothing and are evaluated again on every read.
        /// </summary>
        public bool HasSecretaryMissingContactInfoPerson1 { get => SecretaryMissingContactInfoPerson1 != null; }
        public bool HasSecretaryMissingContactInfoPerson2 { get => SecretaryMissingContactInfoPerson2 != null; }
        public bool HasSecretaryMissingContactInfoPerson3 { get => SecretaryMissingContactInfoPerson3 != null; }
        public bool HasSecretaryMissingContactInfoPerson4 { get => SecretaryMissingContactInfoPerson4 != null; }
        public bool HasSecretaryMissingContactInfoPerson5 { get => SecretaryMissingContactInfoPerson5 != null; }
        public bool HasSecretaryMissingContactInfoPerson6 { get => SecretaryMissingContactInfoPerson6 != null; }
        /// <summary>
        /// A second secretary list, kept apart from the contact-info list, so the same Person may
        /// sit in both. Slot 1 of this list also feeds IsSecretaryContactInformationUpToDate.
        /// </summary>
        public Person SecretaryMissingEmergencyContactsPerson1 { get; set; }
        public Person SecretaryMissingEmergencyContactsPerson2 { get; set; }
        public Person SecretaryMissingEmergencyContactsPerson3 { get; set; }
        public Person SecretaryMissingEmergencyContactsPerson4 { get; set; }
        public Person SecretaryMissingEmergencyContactsPerson5 { get; set; }
        public Person SecretaryMissingEmergencyContactsPerson6 { get; set; }
        /// <summary>
        /// Same null test as the contact-info flags. Only the slot-1 flag takes part in the
        /// up-to-date summary; slots 2 to 6 only gate their own entries.
        /// </summary>
        public bool HasSecretaryMissingEmergencyContactsPerson1 { get => SecretaryMissingEmergencyContactsPerson1 != null; }
        public bool HasSecretaryMissingEmergencyContactsPerson2 { get => SecretaryMissingEmergencyContactsPerson2 != null; }
        public bool HasSecretaryMissingEmergencyContactsPerson3 { get => SecretaryMissingEmergencyContactsPerson3 != null; }
        public bool HasSecretaryMissingEmergencyContactsPerson4 { get => SecretaryMissingEmergencyContactsPerson4 != null; }
        public bool HasSecretaryMissingEmergencyContactsPerson5 { get => SecretaryMissingEmergencyContactsPerson5 != null; }
        public bool HasSecretaryMissingEmergencyContactsPerson6 { get => SecretaryMissingEmergencyContactsPerson6 != null; }

        /// <summary>
        /// People without a field service group, up to six. No summary flag combines these slots,
        /// so each one is judged only by its own Has flag.
        /// </summary>
        public Person NotAssignedGroupPerson1 { get; set; }
        public Person NotAssignedGroupPerson2 { get; set; }
        public Person NotAssignedGroupPerson3 { get; set; }
        public Person NotAssignedGroupPerson4 { get; set; }
        public Person NotAssignedGroupPerson5 { get; set; }
        public Person NotAssignedGroupPerson6 { get; set; }
        /// <summary>
        /// True when the matching slot is non-null. Example: filling slots 1 and 2 and leaving the
        /// rest null gives true, true, false, false, false, false.
        /// </summary>
        public bool HasNotAssignedGroupPerson1 { get => NotAssignedGroupPerson1 != null; }
        public bool HasNotAssignedGroupPerson2 { get => NotAssignedGroupPerson2 != null; }
        public bool HasNotAssignedGroupPerson3 { get => NotAssignedGroupPerson3 != null; }
        public bool HasNotAssignedGroupPerson4 { get => NotAssignedGroupPerson4 != null; }
        public bool HasNotAssignedGroupPerson5 { get => NotAssignedGroupPerson5 != null; }
        public bool HasNotAssignedGroupPerson6 { get => NotAssignedGroupPerson6 != null; }

        /// <summary>
        /// Groups lacking an overseer or assistant are held as FieldServiceGroup references, one
        /// per slot.
        /// </summary>
        public FieldServiceGroup FieldServiceGroupMissingOverseerAssistant1 { get; set; }
        public FieldServiceGroup FieldServiceGroupMissingOverseerAssistant2 { get; set; }
        public FieldServiceGroup FieldServiceGroupMissingOverseerAssistant3 { get; set; }
        public FieldServiceGroup FieldServiceGroupMissingOverseerAssistant4 { get; set; }
        public FieldServiceGroup FieldServiceGroupMissingOverseerAssistant5 { get; set; }
        public FieldServiceGroup FieldServiceGroupMissingOverseerAssistant6 { get; set; }
        /// <summary>
        /// These flags also require the ShowMissingGroupOverseersAndAssistants setting, so
        /// switching it off hides every entry while the slots keep their groups. The null test
        /// comes first and &amp;&amp; short-circuits, so an empty slot reads false without touching
        /// _nwsDataObject. A filled slot does read _nwsDataObject.Settings, so both must be
        /// non-null then. Example: slot set and setting false gives false; slot set and setting
        /// true gives true.
        /// </summary>
        public bool HasFieldServiceGroupMissingOverseerAssistant1 { get => FieldServiceGroupMissingOverseerAssistant1 != null && _nwsDataObject.Settings.ShowMissingGroupOverseersAndAssistants; }
        public bool HasFieldServiceGroupMissingOverseerAssistant2 { get => FieldServiceGroupMissingOverseerAssistant2 != null && _nwsDataObject.Settings.ShowMissingGroupOverseersAndAssistants; }
        public bool HasFieldServiceGroupMissingOverseerAssistant3 { get => FieldServiceGroupMissingOverseerAssistant3 != null && _nwsDataObject.Settings.ShowMissingGroupOverseersAndAssistants; }
        public bool HasFieldServiceGroupMissingOverseerAssistant4 { get => FieldServiceGroupMissingOverseerAssistant4 != null && _nwsDataObject.Settings.ShowMissingGroupOverseersAndAssistants; }
        public bool HasFieldServiceGroupMissingOverseerAssistant5 { get => FieldServiceGroupMissingOverseerAssistant5 != null && _nwsDataObject.Settings.ShowMissingGroupOverseersAndAssistants; }
        public bool HasFieldServiceGroupMissingOverseerAssistant6 { get => FieldServiceGroupMissingOverseerAssistant6 != null && _nwsDataObject.Settings.ShowMissingGroupOverseersAndAssistants; }

        /// <summary>
        /// Territory slots hold IDs rather than objects. Zero, the default for int, marks an empty
        /// slot.
        /// </summary>
        public int TerritoriesOverdue1ID { get; set; }
        public int TerritoriesOverdue2ID { get; set; }
        public int TerritoriesOverdue3ID { get; set; }
        public int TerritoriesOverdue4ID { get; set; }
        public int TerritoriesOverdue5ID { get; set; }
        public int TerritoriesOverdue6ID { get; set; }
        /// <summary>
        /// The test is &gt; 0 rather than != 0, so a negative ID also counts as empty. Example: 17
        /// gives true, while 0 or -1 gives false.
        /// </summary>
        public bool IsTerritoriesOverdue1 { get => TerritoriesOverdue1ID > 0; }
        public bool IsTerritoriesOverdue2 { get => TerritoriesOverdue2ID > 0; }
        public bool IsTerritoriesOverdue3 { get => TerritoriesOverdue3ID > 0; }
        public bool IsTerritoriesOverdue4 { get => TerritoriesOverdue4ID > 0; }
        public bool IsTerritoriesOverdue5 { get => TerritoriesOverdue5ID > 0; }
        public bool IsTerritoriesOverdue6 { get => TerritoriesOverdue6ID > 0; }

        /// <summary>
        /// New-address slots follow the same ID convention, with 0 meaning no entry.
        /// </summary>
        public int NewAddress1ID { get; set; }
        public int NewAddress2ID { get; set; }
        public int NewAddress3ID { get; set; }
        public int NewAddress4ID { get; set; }
        public int NewAddress5ID { get; set; }
        public int NewAddress6ID { get; set; }
        /// <summary>
        /// Each flag depends on its own ID only. Example: NewAddress4ID = 9 with the others at 0
        /// makes only IsNewAddress4 true.
        /// </summary>
        public bool IsNewAddress1 { get => NewAddress1ID > 0; }
        public bool IsNewAddress2 { get => NewAddress2ID > 0; }
        public bool IsNewAddress3 { get => NewAddress3ID > 0; }
        public bool IsNewAddress4 { get => NewAddress4ID > 0; }
        public bool IsNewAddress5 { get => NewAddress5ID > 0; }
        public bool IsNewAddress6 { get => NewAddress6ID > 0; }

        /// <summary>
        /// IDs of territories whose publisher notes should be shown, one per slot, where 0 means
        /// empty.
        /// </summary>
        public int TerritoryHasPublisherNotes1ID { get; set; }
        public int TerritoryHasPublisherNotes2ID { get; set; }
        public int TerritoryHasPublisherNotes3ID { get; set; }
        public int TerritoryHasPublisherNotes4ID { get; set; }
        public int TerritoryHasPublisherNotes5ID { get; set; }
        public int TerritoryHasPublisherNotes6ID { get; set; }
        /// <summary>
        /// These flags carry the bare names while their IDs carry the ID suffix. The rule is the
        /// same &gt; 0 test: an ID of 5 in slot 3 makes TerritoryHasPublisherNotes3 true and leaves
        /// the other five unchanged.
        /// </summary>
        public bool TerritoryHasPublisherNotes1 { get => TerritoryHasPublisherNotes1ID > 0; }
        public bool TerritoryHasPublisherNotes2 { get => TerritoryHasPublisherNotes2ID > 0; }
        public bool TerritoryHasPublisherNotes3 { get => TerritoryHasPublisherNotes3ID > 0; }
        public bool TerritoryHasPublisherNotes4 { get => TerritoryHasPublisherNotes4ID > 0; }
        public bool TerritoryHasPublisherNotes5 { get => TerritoryHasPublisherNotes5ID > 0; }
        public bool TerritoryHasPublisherNotes6 { get => TerritoryHasPublisherNotes6ID > 0; }

        /// <summary>
        /// IDs of territories with address notes, using the same empty-at-zero rule as the
        /// publisher-notes slots.
        /// </summary>
        public int TerritoryHasAddressNotes1ID { get; set; }
        public int TerritoryHasAddressNotes2ID { get; set; }
        public int TerritoryHasAddressNotes3ID { get; set; }
        public int TerritoryHasAddressNotes4ID { get; set; }
        public int TerritoryHasAddressNotes5ID { get; set; }
        public int TerritoryHasAddressNotes6ID { get; set; }
        /// <summary>
        /// True only for a positive ID. A stale negative value reads as no entry rather than as a
        /// territory.
        /// </summary>
        public bool TerritoryHasAddressNotes1 { get => TerritoryHasAddressNotes1ID > 0; }
        public bool TerritoryHasAddressNotes2 { get => TerritoryHasAddressNotes2ID > 0; }
        public bool TerritoryHasAddressNotes3 { get => TerritoryHasAddressNotes3ID > 0; }
        public bool TerritoryHasAddressNotes4 { get => TerritoryHasAddressNotes4ID > 0; }
        public bool TerritoryHasAddressNotes5 { get => TerritoryHasAddressNotes5ID > 0; }
        public bool TerritoryHasAddressNotes6 { get => TerritoryHasAddressNotes6ID > 0; }

        /// <summary>
        /// Counts rather than slots: these hold how many literature items are requested or waiting
        /// to be delivered, not which ones.
        /// </summary>
        public int LiteratureRequestedCount { get; set; }
        public int LiteratureWaitingToDeliverCount { get; set; }
        /// <summary>
        /// Each count is tested with &gt; 0, so a negative count behaves like zero.
        /// </summary>
        public bool IsLiteratureRequested { get => LiteratureRequestedCount > 0; }
        public bool IsLiteratureWaitingToDeliver { get => LiteratureWaitingToDeliverCount > 0; }
        /// <summary>
        /// Combines both counts with ||. Example: Requested 0 and Waiting 3 gives
        /// IsLiteratureRequested false, IsLiteratureWaitingToDeliver true, and LiteratureWarning
        /// true. Only both at zero or below clears it.
        /// </summary>
        public bool LiteratureWarning { get => LiteratureRequestedCount > 0 || LiteratureWaitingToDeliverCount > 0; }

        /// <summary>
        /// With Me null this yields an empty string, so _nwsDataObject is not touched. Otherwise it
        /// joins the program's label with the group name looked up by Me.FieldServiceGroupID, so a
        /// label "Group" and name "North" give "Group (North)". The value is built again on every
        /// read, so a renamed group shows on the next get.
        /// </summary>
        public string FieldServiceGroupTitle { get => Me == null ? "" : $"{_nwsDataObject.ProgramUI.FieldServiceGroup} ({_nwsDataObject.GetFieldServiceGroupName(Me.FieldServiceGroupID)})"; }

        /// <summary>
        /// Publishers in the user's group with a missing report. Each slot holds a
        /// NavigatePublisherRecordViewObject rather than a bare Person.
        /// </summary>
        public NavigatePublisherRecordViewObject FieldServiceGroupMissingReportPerson1 { get; set; }
        public NavigatePublisherRecordViewObject FieldServiceGroupMissingReportPerson2 { get; set; }
        public NavigatePublisherRecordViewObject FieldServiceGroupMissingReportPerson3 { get; set; }
        public NavigatePublisherRecordViewObject FieldServiceGroupMissingReportPerson4 { get; set; }
        public NavigatePublisherRecordViewObject FieldServiceGroupMissingReportPerson5 { get; set; }
        public NavigatePublisherRecordViewObject FieldServiceGroupMissingReportPerson6 { get; set; }
        /// <summary>
        /// Plain null tests. No summary flag combines these slots, so each entry stands alone.
        /// </summary>
        public bool HasFieldServiceGroupMissingReportPerson1 { get => FieldServiceGroupMissingReportPerson1 != null; }
        public bool HasFieldServiceGroupMissingReportPerson2 { get => FieldServiceGroupMissingReportPerson2 != null; }
        public bool HasFieldServiceGroupMissingReportPerson3 { get => FieldServiceGroupMissingReportPerson3 != null; }
        public bool HasFieldServiceGroupMissingReportPerson4 { get => FieldServiceGroupMissingReportPerson4 != null; }
        public bool HasFieldServiceGroupMissingReportPerson5 { get => FieldServiceGroupMissingReportPerson5 != null; }
        public bool HasFieldServiceGroupMissingReportPerson6 { get => FieldServiceGroupMissingReportPerson6 != null; }

        /// <summary>
        /// Same slot-1-only rule as the secretary summary, applied to the group lists. A Person in
        /// slot 1 of either list makes this false.
        /// </summary>
        public bool IsFieldServiceGroupContactInformationUpToDate { get => !HasFieldServiceGroupMissingContactInfoPerson1 && !HasFieldServiceGroupMissingEmergencyContactsPerson1; }
        /// <summary>
        /// Group members missing contact details, filled the same way as the secretary list but
        /// held separately, so the two summaries can differ.
        /// </summary>
        public Person FieldServiceGroupMissingContactInfoPerson1 { get; set; }
        public Person FieldServiceGroupMissingContactInfoPerson2 { get; set; }
        public Person FieldServiceGroupMissingContactInfoPerson3 { get; set; }
        public Person FieldServiceGroupMissingContactInfoPerson4 { get; set; }
        public Person FieldServiceGroupMissingContactInfoPerson5 { get; set; }
        public Person FieldServiceGroupMissingContactInfoPerson6 { get; set; }
        /// <summary>
        /// True when the slot is non-null. Only the slot-1 flag feeds
        /// IsFieldServiceGroupContactInformationUpToDate.
        /// </summary>
        public bool HasFieldServiceGroupMissingContactInfoPerson1 { get => FieldServiceGroupMissingContactInfoPerson1 != null; }
        public bool HasFieldServiceGroupMissingContactInfoPerson2 { get => FieldServiceGroupMissingContactInfoPerson2 != null; }
        public bool HasFieldServiceGroupMissingContactInfoPerson3 { get => FieldServiceGroupMissingContactInfoPerson3 != null; }
        public bool HasFieldServiceGroupMissingContactInfoPerson4 { get => FieldServiceGroupMissingContactInfoPerson4 != null; }
        public bool HasFieldServiceGroupMissingContactInfoPerson5 { get => FieldServiceGroupMissingContactInfoPerson5 != null; }
        public bool HasFieldServiceGroupMissingContactInfoPerson6 { get => FieldServiceGroupMissingContactInfoPerson6 != null; }
        /// <summary>
        /// Group members missing emergency contacts. Slot 1 is read by the up-to-date summary
        /// above.
        /// </summary>
        public Person FieldServiceGroupMissingEmergencyContactsPerson1 { get; set; }
        public Person FieldServiceGroupMissingEmergencyContactsPerson2 { get; set; }
        public Person FieldServiceGroupMissingEmergencyContactsPerson3 { get; set; }
        public Person FieldServiceGroupMissingEmergencyContactsPerson4 { get; set; }
        public Person FieldServiceGroupMissingEmergencyContactsPerson5 { get; set; }
        public Person FieldServiceGroupMissingEmergencyContactsPerson6 { get; set; }
        /// <summary>
        /// Null test per slot, as in the other Person lists.
        /// </summary>
        public bool HasFieldServiceGroupMissingEmergencyContactsPerson1 { get => FieldServiceGroupMissingEmergencyContactsPerson1 != null; }
        public bool HasFieldServiceGroupMissingEmergencyContactsPerson2 { get => FieldServiceGroupMissingEmergencyContactsPerson2 != null; }
        public bool HasFieldServiceGroupMissingEmergencyContactsPerson3 { get => FieldServiceGroupMissingEmergencyContactsPerson3 != null; }
        public bool HasFieldServiceGroupMissingEmergencyContactsPerson4 { get => FieldServiceGroupMissingEmergencyContactsPerson4 != null; }
        public bool HasFieldServiceGroupMissingEmergencyContactsPerson5 { get => FieldServiceGroupMissingEmergencyContactsPerson5 != null; }
        public bool HasFieldServiceGroupMissingEmergencyContactsPerson6 { get => FieldServiceGroupMissingEmergencyContactsPerson6 != null; }

        /// <summary>
        /// True only when both slot 1 of the not-scheduled dates and slot 1 of the away conflicts
        /// are DateTime.MinValue. Example: a not-scheduled date in slot 1 and no conflict gives
        /// false.
        /// </summary>
        public bool PublicTalksScheduled { get => !IsPublicTalksNotScheduled1 && !IsPublicTalksAwayConflicts1; }
        /// <summary>
        /// A free-text value stored as given. It is not derived from the dates below, and no flag
        /// here tests it for null or empty.
        /// </summary>
        public string PublicTalksNotScheduledDisplay { get; set; }
        /// <summary>
        /// Dates of public talks not yet scheduled. DateTime.MinValue marks an empty slot.
        /// </summary>
        public DateTime PublicTalksNotScheduled1Date { get; set; }
        public DateTime PublicTalksNotScheduled2Date { get; set; }
        public DateTime PublicTalksNotScheduled3Date { get; set; }
        public DateTime PublicTalksNotScheduled4Date { get; set; }
        public DateTime PublicTalksNotScheduled5Date { get; set; }
        public DateTime PublicTalksNotScheduled6Date { get; set; }
        /// <summary>
        /// True for any date other than MinValue. The date is not compared with today, so an old
        /// date still counts.
        /// </summary>
        public bool IsPublicTalksNotScheduled1 { get => PublicTalksNotScheduled1Date != DateTime.MinValue; }
        public bool IsPublicTalksNotScheduled2 { get => PublicTalksNotScheduled2Date != DateTime.MinValue; }
        public bool IsPublicTalksNotScheduled3 { get => PublicTalksNotScheduled3Date != DateTime.MinValue; }
        public bool IsPublicTalksNotScheduled4 { get => PublicTalksNotScheduled4Date != DateTime.MinValue; }
        public bool IsPublicTalksNotScheduled5 { get => PublicTalksNotScheduled5Date != DateTime.MinValue; }
        public bool IsPublicTalksNotScheduled6 { get => PublicTalksNotScheduled6Date != DateTime.MinValue; }

        /// <summary>
        /// Dates where a public talk clashes with an away entry. Slot 1 also feeds
        /// PublicTalksScheduled.
        /// </summary>
        public DateTime PublicTalksAwayConflicts1Date { get; set; }
        public DateTime PublicTalksAwayConflicts2Date { get; set; }
        public DateTime PublicTalksAwayConflicts3Date { get; set; }
        public DateTime PublicTalksAwayConflicts4Date { get; set; }
        public DateTime PublicTalksAwayConflicts5Date { get; set; }
        public DateTime PublicTalksAwayConflicts6Date { get; set; }
        /// <summary>
        /// Sentinel test on each conflict date, independent of the not-scheduled dates above.
        /// </summary>
        public bool IsPublicTalksAwayConflicts1 { get => PublicTalksAwayConflicts1Date != DateTime.MinValue; }
        public bool IsPublicTalksAwayConflicts2 { get => PublicTalksAwayConflicts2Date != DateTime.MinValue; }
        public bool IsPublicTalksAwayConflicts3 { get => PublicTalksAwayConflicts3Date != DateTime.MinValue; }
        public bool IsPublicTalksAwayConflicts4 { get => PublicTalksAwayConflicts4Date != DateTime.MinValue; }
        public bool IsPublicTalksAwayConflicts5 { get => PublicTalksAwayConflicts5Date != DateTime.MinValue; }
        public bool IsPublicTalksAwayConflicts6 { get => PublicTalksAwayConflicts6Date != DateTime.MinValue; }

        /// <summary>
        /// Mirrors PublicTalksScheduled for weekend assignments and is false as soon as either
        /// slot-1 date is set.
        /// </summary>
        public bool WeekendAssignmentsScheduled { get => !IsWeekendAssignmentsNotScheduled1 && !IsWeekendAwayConflicts1; }
        /// <summary>
        /// Weekend dates still lacking assignments, one per slot, with MinValue meaning empty.
        /// </summary>
        public DateTime WeekendAssignmentsNotScheduled1Date { get; set; }
        public DateTime WeekendAssignmentsNotScheduled2Date { get; set; }
        public DateTime WeekendAssignmentsNotScheduled3Date { get; set; }
        public DateTime WeekendAssignmentsNotScheduled4Date { get; set; }
        public DateTime WeekendAssignmentsNotScheduled5Date { get; set; }
        public DateTime WeekendAssignmentsNotScheduled6Date { get; set; }
        /// <summary>
        /// Each flag checks only its own date. Setting slot 2 alone makes
        /// IsWeekendAssignmentsNotScheduled2 true, yet WeekendAssignmentsScheduled stays true
        /// because it reads slot 1.
        /// </summary>
        public bool IsWeekendAssignmentsNotScheduled1 { get => WeekendAssignmentsNotScheduled1Date != DateTime.MinValue; }
        public bool IsWeekendAssignmentsNotScheduled2 { get => WeekendAssignmentsNotScheduled2Date != DateTime.MinValue; }
        public bool IsWeekendAssignmentsNotScheduled3 { get => WeekendAssignmentsNotScheduled3Date != DateTime.MinValue; }
        public bool IsWeekendAssignmentsNotScheduled4 { get => WeekendAssignmentsNotScheduled4Date != DateTime.MinValue; }
        public bool IsWeekendAssignmentsNotScheduled5 { get => WeekendAssignmentsNotScheduled5Date != DateTime.MinValue; }
        public bool IsWeekendAssignmentsNotScheduled6 { get => WeekendAssignmentsNotScheduled6Date != DateTime.MinValue; }

        /// <summary>
        /// Weekend dates with away conflicts. Slot 1 feeds WeekendAssignmentsScheduled.
        /// </summary>
        public DateTime WeekendAwayConflicts1Date { get; set; }
        public DateTime WeekendAwayConflicts2Date { get; set; }
        public DateTime WeekendAwayConflicts3Date { get; set; }
        public DateTime WeekendAwayConflicts4Date { get; set; }
        public DateTime WeekendAwayConflicts5Date { get; set; }
        public DateTime WeekendAwayConflicts6Date { get; set; }
        /// <summary>
        /// MinValue sentinel test per slot, as for the other date lists.
        /// </summary>
        public bool IsWeekendAwayConflicts1 { get => WeekendAwayConflicts1Date != DateTime.MinValue; }
        public bool IsWeekendAwayConflicts2 { get => WeekendAwayConflicts2Date != DateTime.MinValue; }
        public bool IsWeekendAwayConflicts3 { get => WeekendAwayConflicts3Date != DateTime.MinValue; }
        public bool IsWeekendAwayConflicts4 { get => WeekendAwayConflicts4Date != DateTime.MinValue; }
        public bool IsWeekendAwayConflicts5 { get => WeekendAwayConflicts5Date != DateTime.MinValue; }
        public bool IsWeekendAwayConflicts6 { get => WeekendAwayConflicts6Date != DateTime.MinValue; }

        /// <summary>
        /// Field service dates not yet scheduled. No summary flag combines these, so each slot
        /// stands alone.
        /// </summary>
        public DateTime FieldServiceNotScheduled1Date { get; set; }
        public DateTime FieldServiceNotScheduled2Date { get; set; }
        public DateTime FieldServiceNotScheduled3Date { get; set; }
        public DateTime FieldServiceNotScheduled4Date { get; set; }
        public DateTime FieldServiceNotScheduled5Date { get; set; }
        public DateTime FieldServiceNotScheduled6Date { get; set; }
        /// <summary>
        /// True once a slot holds any date other than DateTime.MinValue.
        /// </summary>
        public bool IsFieldServiceNotScheduled1 { get => FieldServiceNotScheduled1Date != DateTime.MinValue; }
        public bool IsFieldServiceNotScheduled2 { get => FieldServiceNotScheduled2Date != DateTime.MinValue; }
        public bool IsFieldServiceNotScheduled3 { get => FieldServiceNotScheduled3Date != DateTime.MinValue; }
        public bool IsFieldServiceNotScheduled4 { get => FieldServiceNotScheduled4Date != DateTime.MinValue; }
        public bool IsFieldServiceNotScheduled5 { get => FieldServiceNotScheduled5Date != DateTime.MinValue; }
        public bool IsFieldServiceNotScheduled6 { get => FieldServiceNotScheduled6Date != DateTime.MinValue; }

        /// <summary>
        /// Display text stored as given. It is independent of the conflict dates that follow and is
        /// not checked by any flag.
        /// </summary>
        public string FieldServiceAwayConflictsDisplay { get; set; }
        /// <summary>
        /// Field service dates clashing with away entries, where MinValue marks an empty slot.
        /// </summary>
        public DateTime FieldServiceAwayConflicts1Date { get; set; }
        public DateTime FieldServiceAwayConflicts2Date { get; set; }
        public DateTime FieldServiceAwayConflicts3Date { get; set; }
        public DateTime FieldServiceAwayConflicts4Date { get; set; }
        public DateTime FieldServiceAwayConflicts5Date { get; set; }
        public DateTime FieldServiceAwayConflicts6Date { get; set; }
        /// <summary>
        /// Per-slot sentinel flags with no combined summary.
        /// </summary>
        public bool IsFieldServiceAwayConflicts1 { get => FieldServiceAwayConflicts1Date != DateTime.MinValue; }
        public bool IsFieldServiceAwayConflicts2 { get => FieldServiceAwayConflicts2Date != DateTime.MinValue; }
        public bool IsFieldServiceAwayConflicts3 { get => FieldServiceAwayConflicts3Date != DateTime.MinValue; }
        public bool IsFieldServiceAwayConflicts4 { get => FieldServiceAwayConflicts4Date != DateTime.MinValue; }
        public bool IsFieldServiceAwayConflicts5 { get => FieldServiceAwayConflicts5Date != DateTime.MinValue; }
        public bool IsFieldServiceAwayConflicts6 { get => FieldServiceAwayConflicts6Date != DateTime.MinValue; }

        /// <summary>
        /// Dates with duties not yet scheduled, one per slot.
        /// </summary>
        public DateTime DutiesNotScheduled1Date { get; set; }
        public DateTime DutiesNotScheduled2Date { get; set; }
        public DateTime DutiesNotScheduled3Date { get; set; }
        public DateTime DutiesNotScheduled4Date { get; set; }
        public DateTime DutiesNotScheduled5Date { get; set; }
        public DateTime DutiesNotScheduled6Date { get; set; }
        /// <summary>
        /// Each flag compares its own date with DateTime.MinValue. Example: a default date gives
        /// false, and any assigned date gives true.
        /// </summary>
        public bool IsDutiesNotScheduled1 { get => DutiesNotScheduled1Date != DateTime.MinValue; }
        public bool IsDutiesNotScheduled2 { get => DutiesNotScheduled2Date != DateTime.MinValue; }
        public bool IsDutiesNotScheduled3 { get => DutiesNotScheduled3Date != DateTime.MinValue; }
        public bool IsDutiesNotScheduled4 { get => DutiesNotScheduled4Date != DateTime.MinValue; }
        public bool IsDutiesNotScheduled5 { get => DutiesNotScheduled5Date != DateTime.MinValue; }
        public bool IsDutiesNotScheduled6 { get => DutiesNotScheduled6Date != DateTime.MinValue; }

        /// <summary>
        /// Dates where duty assignments clash with away entries.
        /// </summary>
        public DateTime DutiesAwayConflicts1Date { get; set; }
        public DateTime DutiesAwayConflicts2Date { get; set; }
        public DateTime DutiesAwayConflicts3Date { get; set; }
        public DateTime DutiesAwayConflicts4Date { get; set; }
        public DateTime DutiesAwayConflicts5Date { get; set; }
        public DateTime DutiesAwayConflicts6Date { get; set; }
        /// <summary>
        /// Same sentinel test, independent of the not-scheduled duty dates.
        /// </summary>
        public bool IsDutiesAwayConflicts1 { get => DutiesAwayConflicts1Date != DateTime.MinValue; }
        public bool IsDutiesAwayConflicts2 { get => DutiesAwayConflicts2Date != DateTime.MinValue; }
        public bool IsDutiesAwayConflicts3 { get => DutiesAwayConflicts3Date != DateTime.MinValue; }
        public bool IsDutiesAwayConflicts4 { get => DutiesAwayConflicts4Date != DateTime.MinValue; }
        public bool IsDutiesAwayConflicts5 { get => DutiesAwayConflicts5Date != DateTime.MinValue; }
        public bool IsDutiesAwayConflicts6 { get => DutiesAwayConflicts6Date != DateTime.MinValue; }

        /// <summary>
        /// Cleaning duty dates not yet scheduled, held in six date slots where MinValue means
        /// empty.
        /// </summary>
        public DateTime CleaningDutiesNotScheduled1Date { get; set; }
        public DateTime CleaningDutiesNotScheduled2Date { get; set; }
        public DateTime CleaningDutiesNotScheduled3Date { get; set; }
        public DateTime CleaningDutiesNotScheduled4Date { get; set; }
        public DateTime CleaningDutiesNotScheduled5Date { get; set; }
        public DateTime CleaningDutiesNotScheduled6Date { get; set; }
        /// <summary>
        /// True when slot 1 holds a real date rather than DateTime.MinValue.
        /// </summary>
        public bool IsCleaningDutiesNotScheduled1 { get => CleaningDutiesNotScheduled1Date != DateTime.MinValue; }
        public bool IsCleaningDutiesNotScheduled2 { get => CleaningDutiesNotScheduled2Date != DateTime.MinValue; }
        #endregion Notifications
    }
}
