/*
 * Holds the data behind a set of alert lists: seven groups (unscheduled and away-conflict items
 * for weekend assignments, field service and duties, plus unscheduled cleaning duties), each with
 * six numbered slots, followed by a small set of CO visit flags. Each slot pairs a DateTime with a
 * display string, and its Is... property reports the slot as present only when the date differs
 * from default(DateTime). Slot dates and texts are plain get/set pass-throughs to fields and raise
 * no change notification. Only the four CO visit flag setters notify, and only on an actual change
 * of value. The two derived NotPrepared properties combine the general upcoming-visit flag with
 * one per-role completion flag.
 */
using System;
using MicroMvvm;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Alert data: unscheduled assignments, away conflicts and CO visit preparation.
    /// </summary>
    internal sealed partial class AssignmentViewModel : ObservableObject
    {
        /// <summary>
        /// These fields back only some slots: slot 5 of the unscheduled weekend assignments, slot 6
        /// of the weekend away conflicts, slot 4 of the unscheduled field service items, slots 2, 5
        /// and 6 of the field service away conflicts, slot 3 of the unscheduled duties and slots 1
        /// and 4 of the duty away conflicts. The other slots read and write the pendingDate and
        /// pendingText fields, so a slot's number does not predict its backing field name.
        /// </summary>
        private DateTime weekendAssignmentsNotScheduled5Date;
        private DateTime weekendAwayConflicts6Date;
        private DateTime fieldServiceNotScheduled4Date;
        private DateTime fieldServiceAwayConflicts2Date;
        private DateTime fieldServiceAwayConflicts5Date;
        private DateTime fieldServiceAwayConflicts6Date;
        private DateTime dutiesNotScheduled3Date;
        /// <summary>
        /// The only backing field here with an initializer, so DutiesNotScheduled6Display reads as
        /// string.Empty rather than null before anything is assigned.
        /// </summary>
        private string dutiesNotScheduled6Display = string.Empty;
        private DateTime dutiesAwayConflicts1Date;
        private DateTime dutiesAwayConflicts4Date;

        #region Weekend Assignments Not Scheduled
        /// <summary>
        /// Slot dates are stored exactly as given, with no validation or ordering. Leaving a slot
        /// at default(DateTime) is what marks it empty, because its Is... flag compares against
        /// that value.
        /// </summary>
        public DateTime WeekendAssignmentsNotScheduled1Date { get => pendingDate13; set => pendingDate13 = value; }
        public DateTime WeekendAssignmentsNotScheduled2Date { get => pendingDate14; set => pendingDate14 = value; }
        public DateTime WeekendAssignmentsNotScheduled3Date { get => pendingDate15; set => pendingDate15 = value; }
        public DateTime WeekendAssignmentsNotScheduled4Date { get => pendingDate16; set => pendingDate16 = value; }
        public DateTime WeekendAssignmentsNotScheduled5Date { get => weekendAssignmentsNotScheduled5Date; set => weekendAssignmentsNotScheduled5Date = value; }
        public DateTime WeekendAssignmentsNotScheduled6Date { get => pendingDate18; set => pendingDate18 = value; }

        /// <summary>
        /// Each flag is recomputed on every read and has no backing field or notification of its
        /// own. For example, a slot whose date is DateTime.MinValue reads false, and any later date
        /// reads true. DateTime equality compares ticks only, so a default value with a different
        /// Kind still counts as empty.
        /// </summary>
        public bool IsWeekendAssignmentsNotScheduled1 => WeekendAssignmentsNotScheduled1Date != default(DateTime);
        public bool IsWeekendAssignmentsNotScheduled2 => WeekendAssignmentsNotScheduled2Date != default(DateTime);
        public bool IsWeekendAssignmentsNotScheduled3 => WeekendAssignmentsNotScheduled3Date != default(DateTime);
        public bool IsWeekendAssignmentsNotScheduled4 => WeekendAssignmentsNotScheduled4Date != default(DateTime);
        public bool IsWeekendAssignmentsNotScheduled5 => WeekendAssignmentsNotScheduled5Date != default(DateTime);
        public bool IsWeekendAssignmentsNotScheduled6 => WeekendAssignmentsNotScheduled6Date != default(DateTime);
        /// <summary>
        /// The display texts are independent of the dates: setting a text does not change the
        /// matching Is... flag, and an empty date hides the slot whatever its text holds.
        /// </summary>
        public string WeekendAssignmentsNotScheduled1Display { get => pendingText109; set => pendingText109 = value; }
        public string WeekendAssignmentsNotScheduled2Display { get => pendingText110; set => pendingText110 = value; }
        public string WeekendAssignmentsNotScheduled3Display { get => pendingText111; set => pendingText111 = value; }
        public string WeekendAssignmentsNotScheduled4Display { get => pendingText112; set => pendingText112 = value; }
        public string WeekendAssignmentsNotScheduled5Display { get => pendingText113; set => pendingText113 = value; }
        public string WeekendAssignmentsNotScheduled6Display { get => pendingText114; set => pendingText114 = value; }
        /// <summary>
        /// This summary text for the weekend away conflicts group sits at the end of the preceding
        /// region. The same layout repeats further down, where each region closes with the summary
        /// strings of the groups that follow it.
        /// </summary>
        public string WeekendAwayConflictsDisplay { get => pendingText115; set => pendingText115 = value; }

        #endregion

        #region Weekend Away Conflicts
        /// <summary>
        /// Same six-slot pattern as above: a slot counts as present only once it is given a date
        /// other than default(DateTime), and setting a date raises no notification.
        /// </summary>
        public DateTime WeekendAwayConflicts1Date { get => pendingDate19; set => pendingDate19 = value; }
        public DateTime WeekendAwayConflicts2Date { get => pendingDate20; set => pendingDate20 = value; }
        public DateTime WeekendAwayConflicts3Date { get => pendingDate21; set => pendingDate21 = value; }
        public DateTime WeekendAwayConflicts4Date { get => pendingDate22; set => pendingDate22 = value; }
        public DateTime WeekendAwayConflicts5Date { get => pendingDate23; set => pendingDate23 = value; }
        public DateTime WeekendAwayConflicts6Date { get => weekendAwayConflicts6Date; set => weekendAwayConflicts6Date = value; }

        /// <summary>
        /// Recomputed on every read from the matching date, so these flags track the dates directly
        /// and never hold a value of their own.
        /// </summary>
        public bool IsWeekendAwayConflicts1 => WeekendAwayConflicts1Date != default(DateTime);
        public bool IsWeekendAwayConflicts2 => WeekendAwayConflicts2Date != default(DateTime);
        public bool IsWeekendAwayConflicts3 => WeekendAwayConflicts3Date != default(DateTime);
        public bool IsWeekendAwayConflicts4 => WeekendAwayConflicts4Date != default(DateTime);
        public bool IsWeekendAwayConflicts5 => WeekendAwayConflicts5Date != default(DateTime);
        public bool IsWeekendAwayConflicts6 => WeekendAwayConflicts6Date != default(DateTime);
        /// <summary>
        /// Slot texts are stored and returned unchanged. Their null or empty state has no effect on
        /// whether the slot is shown.
        /// </summary>
        public string WeekendAwayConflicts1Display { get => pendingText116; set => pendingText116 = value; }
        public string WeekendAwayConflicts2Display { get => pendingText117; set => pendingText117 = value; }
        public string WeekendAwayConflicts3Display { get => pendingText118; set => pendingText118 = value; }
        public string WeekendAwayConflicts4Display { get => pendingText119; set => pendingText119 = value; }
        public string WeekendAwayConflicts5Display { get => pendingText120; set => pendingText120 = value; }
        public string WeekendAwayConflicts6Display { get => pendingText121; set => pendingText121 = value; }
        /// <summary>
        /// Summary texts for the field service groups. The scheduled and not-scheduled texts are
        /// separate fields, and nothing here keeps them consistent with each other or with the
        /// slots below.
        /// </summary>
        public string FieldServiceScheduledDisplay { get => pendingText122; set => pendingText122 = value; }
        public string FieldServiceNotScheduledDisplay { get => pendingText123; set => pendingText123 = value; }

        #endregion

        #region Field Service Not Scheduled
        /// <summary>
        /// Slot 4 is backed by a field declared in this file, and its neighbours use pendingDate
        /// fields, so changing one slot's storage does not affect the others.
        /// </summary>
        public DateTime FieldServiceNotScheduled1Date { get => pendingDate25; set => pendingDate25 = value; }
        public DateTime FieldServiceNotScheduled2Date { get => pendingDate26; set => pendingDate26 = value; }
        public DateTime FieldServiceNotScheduled3Date { get => pendingDate27; set => pendingDate27 = value; }
        public DateTime FieldServiceNotScheduled4Date { get => fieldServiceNotScheduled4Date; set => fieldServiceNotScheduled4Date = value; }
        public DateTime FieldServiceNotScheduled5Date { get => pendingDate29; set => pendingDate29 = value; }
        public DateTime FieldServiceNotScheduled6Date { get => pendingDate30; set => pendingDate30 = value; }

        /// <summary>
        /// Each flag reads only its own slot's date, so slots are independent and may be filled in
        /// any order, for example slots 1 and 3 with slot 2 left empty.
        /// </summary>
        public bool IsFieldServiceNotScheduled1 => FieldServiceNotScheduled1Date != default(DateTime);
        public bool IsFieldServiceNotScheduled2 => FieldServiceNotScheduled2Date != default(DateTime);
        public bool IsFieldServiceNotScheduled3 => FieldServiceNotScheduled3Date != default(DateTime);
        public bool IsFieldServiceNotScheduled4 => FieldServiceNotScheduled4Date != default(DateTime);
        public bool IsFieldServiceNotScheduled5 => FieldServiceNotScheduled5Date != default(DateTime);
        public bool IsFieldServiceNotScheduled6 => FieldServiceNotScheduled6Date != default(DateTime);
        public string FieldServiceNotScheduled1Display { get => pendingText124; set => pendingText124 = value; }
        public string FieldServiceNotScheduled2Display { get => pendingText125; set => pendingText125 = value; }
        public string FieldServiceNotScheduled3Display { get => pendingText126; set => pendingText126 = value; }
        public string FieldServiceNotScheduled4Display { get => pendingText127; set => pendingText127 = value; }
        public string FieldServiceNotScheduled5Display { get => pendingText128; set => pendingText128 = value; }
        public string FieldServiceNotScheduled6Display { get => pendingText129; set => pendingText129 = value; }
        /// <summary>
        /// Summary text for the field service away conflicts, backed by pendingText001 rather than
        /// continuing the numbering of its neighbours.
        /// </summary>
        public string FieldServiceAwayConflictsDisplay { get => pendingText001; set => pendingText001 = value; }

        #endregion

        #region Field Service Away Conflicts
        /// <summary>
        /// Slots 2, 5 and 6 use fields declared here and slots 1, 3 and 4 use pendingDate fields.
        /// Every slot behaves the same whichever field backs it.
        /// </summary>
        public DateTime FieldServiceAwayConflicts1Date { get => pendingDate31; set => pendingDate31 = value; }
        public DateTime FieldServiceAwayConflicts2Date { get => fieldServiceAwayConflicts2Date; set => fieldServiceAwayConflicts2Date = value; }
        public DateTime FieldServiceAwayConflicts3Date { get => pendingDate33; set => pendingDate33 = value; }
        public DateTime FieldServiceAwayConflicts4Date { get => pendingDate34; set => pendingDate34 = value; }
        public DateTime FieldServiceAwayConflicts5Date { get => fieldServiceAwayConflicts5Date; set => fieldServiceAwayConflicts5Date = value; }
        public DateTime FieldServiceAwayConflicts6Date { get => fieldServiceAwayConflicts6Date; set => fieldServiceAwayConflicts6Date = value; }

        /// <summary>
        /// These flags are true for any non-default date, including dates in the past; nothing here
        /// compares them with the current time.
        /// </summary>
        public bool IsFieldServiceAwayConflicts1 => FieldServiceAwayConflicts1Date != default(DateTime);
        public bool IsFieldServiceAwayConflicts2 => FieldServiceAwayConflicts2Date != default(DateTime);
        public bool IsFieldServiceAwayConflicts3 => FieldServiceAwayConflicts3Date != default(DateTime);
        public bool IsFieldServiceAwayConflicts4 => FieldServiceAwayConflicts4Date != default(DateTime);
        public bool IsFieldServiceAwayConflicts5 => FieldServiceAwayConflicts5Date != default(DateTime);
        public bool IsFieldServiceAwayConflicts6 => FieldServiceAwayConflicts6Date != default(DateTime);
        /// <summary>
        /// Texts for the six field service away-conflict slots, paired with the dates above only by
        /// their slot number.
        /// </summary>
        public string FieldServiceAwayConflicts1Display { get => pendingText130; set => pendingText130 = value; }
        public string FieldServiceAwayConflicts2Display { get => pendingText131; set => pendingText131 = value; }
        public string FieldServiceAwayConflicts3Display { get => pendingText132; set => pendingText132 = value; }
        public string FieldServiceAwayConflicts4Display { get => pendingText133; set => pendingText133 = value; }
        public string FieldServiceAwayConflicts5Display { get => pendingText134; set => pendingText134 = value; }
        public string FieldServiceAwayConflicts6Display { get => pendingText135; set => pendingText135 = value; }
        /// <summary>
        /// Summary texts for the duty groups, kept apart from the cleaning duty summaries further
        /// down.
        /// </summary>
        public string DutiesScheduledDisplay { get => pendingText136; set => pendingText136 = value; }
        public string DutiesNotScheduledDisplay { get => pendingText137; set => pendingText137 = value; }

        #endregion

        #region Duties Not Scheduled
        /// <summary>
        /// Slot 3 is backed by a field declared here, and the other duty slots use pendingDate
        /// fields.
        /// </summary>
        public DateTime DutiesNotScheduled1Date { get => pendingDate37; set => pendingDate37 = value; }
        public DateTime DutiesNotScheduled2Date { get => pendingDate38; set => pendingDate38 = value; }
        public DateTime DutiesNotScheduled3Date { get => dutiesNotScheduled3Date; set => dutiesNotScheduled3Date = value; }
        public DateTime DutiesNotScheduled4Date { get => pendingDate40; set => pendingDate40 = value; }
        public DateTime DutiesNotScheduled5Date { get => pendingDate41; set => pendingDate41 = value; }
        public DateTime DutiesNotScheduled6Date { get => pendingDate42; set => pendingDate42 = value; }

        /// <summary>
        /// A duty slot counts as present whenever its date is not default(DateTime), with the same
        /// rule as every other group.
        /// </summary>
        public bool IsDutiesNotScheduled1 => DutiesNotScheduled1Date != default(DateTime);
        public bool IsDutiesNotScheduled2 => DutiesNotScheduled2Date != default(DateTime);
        public bool IsDutiesNotScheduled3 => DutiesNotScheduled3Date != default(DateTime);
        public bool IsDutiesNotScheduled4 => DutiesNotScheduled4Date != default(DateTime);
        public bool IsDutiesNotScheduled5 => DutiesNotScheduled5Date != default(DateTime);
        public bool IsDutiesNotScheduled6 => DutiesNotScheduled6Date != default(DateTime);
        public string DutiesNotScheduled1Display { get => pendingText138; set => pendingText138 = value; }
        public string DutiesNotScheduled2Display { get => pendingText139; set => pendingText139 = value; }
        public string DutiesNotScheduled3Display { get => pendingText140; set => pendingText140 = value; }
        public string DutiesNotScheduled4Display { get => pendingText141; set => pendingText141 = value; }
        public string DutiesNotScheduled5Display { get => pendingText142; set => pendingText142 = value; }
        /// <summary>
        /// The one display slot backed by an initialized field, so it returns string.Empty and not
        /// null until it is first set.
        /// </summary>
        public string DutiesNotScheduled6Display { get => dutiesNotScheduled6Display; set => dutiesNotScheduled6Display = value; }
        public string DutiesAwayConflictsDisplay { get => pendingText144; set => pendingText144 = value; }

        #endregion

        #region Duties Away Conflicts
        /// <summary>
        /// Slots 1 and 4 use fields declared here. Assigning default(DateTime) to any slot clears
        /// it, and its Is... flag then reads false.
        /// </summary>
        public DateTime DutiesAwayConflicts1Date { get => dutiesAwayConflicts1Date; set => dutiesAwayConflicts1Date = value; }
        public DateTime DutiesAwayConflicts2Date { get => pendingDate44; set => pendingDate44 = value; }
        public DateTime DutiesAwayConflicts3Date { get => pendingDate45; set => pendingDate45 = value; }
        public DateTime DutiesAwayConflicts4Date { get => dutiesAwayConflicts4Date; set => dutiesAwayConflicts4Date = value; }
        public DateTime DutiesAwayConflicts5Date { get => pendingDate47; set => pendingDate47 = value; }
        public DateTime DutiesAwayConflicts6Date { get => pendingDate48; set => pendingDate48 = value; }

        /// <summary>
        /// Like every other Is... flag, these read false for an unset slot and raise no
        /// notification when the date changes.
        /// </summary>
        public bool IsDutiesAwayConflicts1 => DutiesAwayConflicts1Date != default(DateTime);
        public bool IsDutiesAwayConflicts2 => DutiesAwayConflicts2Date != default(DateTime);
        public bool IsDutiesAwayConflicts3 => DutiesAwayConflicts3Date != default(DateTime);
        public bool IsDutiesAwayConflicts4 => DutiesAwayConflicts4Date != default(DateTime);
        public bool IsDutiesAwayConflicts5 => DutiesAwayConflicts5Date != default(DateTime);
        public bool IsDutiesAwayConflicts6 => DutiesAwayConflicts6Date != default(DateTime);
        public string DutiesAwayConflicts1Display { get => pendingText145; set => pendingText145 = value; }
        public string DutiesAwayConflicts2Display { get => pendingText146; set => pendingText146 = value; }
        public string DutiesAwayConflicts3Display { get => pendingText147; set => pendingText147 = value; }
        public string DutiesAwayConflicts4Display { get => pendingText148; set => pendingText148 = value; }
        public string DutiesAwayConflicts5Display { get => pendingText149; set => pendingText149 = value; }
        public string DutiesAwayConflicts6Display { get => pendingText150; set => pendingText150 = value; }
        /// <summary>
        /// Summary texts for the cleaning duties, placed at the end of the duty away-conflicts
        /// region ahead of the group they describe.
        /// </summary>
        public string CleaningDutiesScheduledDisplay { get => pendingText151; set => pendingText151 = value; }
        public string CleaningDutiesNotScheduledDisplay { get => pendingText152; set => pendingText152 = value; }

        #endregion

        #region Cleaning Duties Not Scheduled
        /// <summary>
        /// All six cleaning duty slots use consecutive pendingDate fields, 49 through 54.
        /// </summary>
        public DateTime CleaningDutiesNotScheduled1Date { get => pendingDate49; set => pendingDate49 = value; }
        public DateTime CleaningDutiesNotScheduled2Date { get => pendingDate50; set => pendingDate50 = value; }
        public DateTime CleaningDutiesNotScheduled3Date { get => pendingDate51; set => pendingDate51 = value; }
        public DateTime CleaningDutiesNotScheduled4Date { get => pendingDate52; set => pendingDate52 = value; }
        public DateTime CleaningDutiesNotScheduled5Date { get => pendingDate53; set => pendingDate53 = value; }
        public DateTime CleaningDutiesNotScheduled6Date { get => pendingDate54; set => pendingDate54 = value; }

        /// <summary>
        /// Each flag follows only its own slot's date, so a slot is shown exactly while its date is
        /// set.
        /// </summary>
        public bool IsCleaningDutiesNotScheduled1 => CleaningDutiesNotScheduled1Date != default(DateTime);
        public bool IsCleaningDutiesNotScheduled2 => CleaningDutiesNotScheduled2Date != default(DateTime);
        public bool IsCleaningDutiesNotScheduled3 => CleaningDutiesNotScheduled3Date != default(DateTime);
        public bool IsCleaningDutiesNotScheduled4 => CleaningDutiesNotScheduled4Date != default(DateTime);
        public bool IsCleaningDutiesNotScheduled5 => CleaningDutiesNotScheduled5Date != default(DateTime);
        public bool IsCleaningDutiesNotScheduled6 => CleaningDutiesNotScheduled6Date != default(DateTime);
        /// <summary>
        /// Texts for the cleaning duty slots, stored as given with no notification when they
        /// change.
        /// </summary>
        public string CleaningDutiesNotScheduled1Display { get => pendingText153; set => pendingText153 = value; }
        public string CleaningDutiesNotScheduled2Display { get => pendingText154; set => pendingText154 = value; }
        public string CleaningDutiesNotScheduled3Display { get => pendingText155; set => pendingText155 = value; }
        public string CleaningDutiesNotScheduled4Display { get => pendingText156; set => pendingText156 = value; }
        public string CleaningDutiesNotScheduled5Display { get => pendingText157; set => pendingText157 = value; }
        public string CleaningDutiesNotScheduled6Display { get => pendingText158; set => pendingText158 = value; }
        #endregion

        #region CO Visit
        /// <summary>
        /// Raises notifications only when the value actually changes, so assigning the same value
        /// twice is a no-op. It raises five names, read from ResourceStrings by numeric key. Three
        /// of those keys are also the second key raised by the COBE, Secretary and ServiceOverseer
        /// setters, which ties each role flag's extra notification to this general flag.
        /// </summary>
        public bool HasUpcomingCOVisit { get => warningFlag01; set { if (warningFlag01 != value) { warningFlag01 = value; RaisePropertyChanged(ResourceStrings.GetString(-280659405)); RaisePropertyChanged(ResourceStrings.GetString(-280659446)); RaisePropertyChanged(ResourceStrings.GetString(-280659341)); RaisePropertyChanged(ResourceStrings.GetString(-280659365)); RaisePropertyChanged(ResourceStrings.GetString(-280664690)); } }
        }

        /// <summary>
        /// Raises two notifications on a change. The second key matches one raised by the
        /// HasUpcomingCOVisit setter, so a change to either flag sends the same name through.
        /// </summary>
        public bool COVisitPreparationCompleteCOBE { get => warningFlag02; set { if (warningFlag02 != value) { warningFlag02 = value; RaisePropertyChanged(ResourceStrings.GetString(-280664581)); RaisePropertyChanged(ResourceStrings.GetString(-280659341)); } }
        }

        /// <summary>
        /// Same change-only pattern as the COBE flag, with its own first key. Its second key is
        /// also raised by the HasUpcomingCOVisit setter.
        /// </summary>
        public bool COVisitPreparationCompleteSecretary { get => warningFlag03; set { if (warningFlag03 != value) { warningFlag03 = value; RaisePropertyChanged(ResourceStrings.GetString(-280664794)); RaisePropertyChanged(ResourceStrings.GetString(-280659365)); } }
        }

        /// <summary>
        /// Same pattern again. Its second key also appears among the five raised by
        /// HasUpcomingCOVisit, though no derived NotPrepared property for this role is defined
        /// alongside the other two.
        /// </summary>
        public bool COVisitPreparationCompleteServiceOverseer { get => warningFlag04; set { if (warningFlag04 != value) { warningFlag04 = value; RaisePropertyChanged(ResourceStrings.GetString(-280664824)); RaisePropertyChanged(ResourceStrings.GetString(-280664690)); } }
        }

        /// <summary>
        /// Computed on each read with no notification of its own, so a bound view refreshes it only
        /// when a setter raises its name. Example: an upcoming visit with COBE preparation not
        /// complete gives true, and setting COVisitPreparationCompleteCOBE to true turns it false.
        /// </summary>
        public bool HasUpcomingCOVisitNotPreparedCOBE => HasUpcomingCOVisit && !COVisitPreparationCompleteCOBE;
        public bool HasUpcomingCOVisitNotPreparedSecretary => HasUpcomingCOVisit && !COVisitPreparationCompleteSecretary;
        #endregion
    }
}
