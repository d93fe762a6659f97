/*
 * Decides whether each meeting part, weekend assignment and duty slot should be offered for
 * scheduling, shortens long text and refreshes the view's bindings. CanSchedulePart runs a chain
 * of early rejections and finishes with a switch over the apply-part types stored on the week's
 * CLMSchedule. The weekend and duty checks share the context field, reading switches from
 * context.Settings and slot names from context.CongregationSchedule. RefreshDisplay must call
 * UpdateRoles before raising change notifications, so that bindings re-read the updated values.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;

namespace PublicSpeakerSharing
{
    internal sealed partial class AssignmentViewModel : ObservableObject
    {
        /// <summary>
        /// Returns true only when no check below rejects the part, so a new rule must return false
        /// before the final switch. For example, Apply1 at location 2 in a week where
        /// SchoolsThisWeek is 1 passes the apply-part check but fails the school-count check,
        /// giving false.
        /// </summary>
        private bool CanSchedulePart(
        PartTypes type,
        CLMSchedule currentSchedule,
        int currentPartLocationCount,
        CongregationEvent? hasCongregationEvent)
        {
            if (type == PartTypes.Unknown)
            {
                return false;
            }

            // Only apply and Bible reading parts may be placed at a location above 1, and every
            // other part type is rejected there.
            if (!HelperMethods.IsApplyOrBibleReadingPart(type) && currentPartLocationCount > 1)
            {
                return false;
            }

            // Living2 and Living3 are offered only when the week has a non-blank theme for them.
            if (type == PartTypes.Living2 && string.IsNullOrWhiteSpace(currentSchedule.Living2Theme))
            {
                return false;
            }

            if (type == PartTypes.Living3 && string.IsNullOrWhiteSpace(currentSchedule.Living3Theme))
            {
                return false;
            }

            // When the week has a circuit overseer visit, the CBS and its reader are dropped. Every
            // part is also limited to location 1, including apply and Bible reading parts that
            // would otherwise be allowed elsewhere.
            if (hasCongregationEvent != null && hasCongregationEvent.Type == EventTypes.CircuitOverseer)
            {
                if (type is PartTypes.CBS or PartTypes.CBSReader)
                {
                    return false;
                }

                if (currentPartLocationCount > 1)
                {
                    return false;
                }
            }

            // The CBS reader is offered only while this setting is true.
            if (type == PartTypes.CBSReader && !context.Settings.LifeAndMinistryMeetingNotScheduledCBSReader)
            {
                return false;
            }

            // The location number may not exceed the week's school count. With SchoolsThisWeek at
            // 2, locations 1 and 2 pass and 3 is rejected; with 0, even location 1 is rejected.
            if (currentSchedule.SchoolsThisWeek < currentPartLocationCount)
            {
                return false;
            }

            // Together with the school-count check, this means the auxiliary classroom counselor
            // can appear only at locations 2 up to SchoolsThisWeek.
            if (type == PartTypes.AuxiliaryClassroomCounselor && currentPartLocationCount == 1)
            {
                return false;
            }

            // The apply slot types are stored as integers and cast to ApplyPartTypes here. A main
            // apply part needs a slot type other than NoPart, and its assistant needs a
            // demonstration type. Any part type not listed has already passed every earlier check
            // and returns true.
            return type switch
            {
                PartTypes.Apply1 => (ApplyPartTypes)currentSchedule.Apply1Type != ApplyPartTypes.NoPart,
                PartTypes.Apply2 => (ApplyPartTypes)currentSchedule.Apply2Type != ApplyPartTypes.NoPart,
                PartTypes.Apply3 => (ApplyPartTypes)currentSchedule.Apply3Type != ApplyPartTypes.NoPart,
                PartTypes.Apply4 => (ApplyPartTypes)currentSchedule.Apply4Type != ApplyPartTypes.NoPart,
                PartTypes.Apply1Assistant => HelperMethods.IsDemonstrationPart((ApplyPartTypes)currentSchedule.Apply1Type),
                PartTypes.Apply2Assistant => HelperMethods.IsDemonstrationPart((ApplyPartTypes)currentSchedule.Apply2Type),
                PartTypes.Apply3Assistant => HelperMethods.IsDemonstrationPart((ApplyPartTypes)currentSchedule.Apply3Type),
                PartTypes.Apply4Assistant => HelperMethods.IsDemonstrationPart((ApplyPartTypes)currentSchedule.Apply4Type),
                _ => true,
            };
        }

        /// <summary>
        /// Returns true when a weekend assignment is switched off in settings. The chairman needs
        /// only the setting. The other three also need a non-blank custom name, so turning a
        /// setting on while its name is empty still leaves that assignment scheduled.
        /// </summary>
        private bool IsWeekendAssignmentNotScheduled(AssignmentTypes type)
        {
            if (context.Settings.WeekendAssignmentsNotScheduledChairman && type == AssignmentTypes.Chairman)
            {
                return true;
            }

            if (context.Settings.WeekendAssignmentsNotScheduledWTReader && type == AssignmentTypes.WatchtowerReader && !string.IsNullOrWhiteSpace(context.CongregationSchedule.CustomWatchtowerReader))
            {
                return true;
            }

            if (context.Settings.WeekendAssignmentsNotScheduledCustom1 && type == AssignmentTypes.CustomWeekend1 && !string.IsNullOrWhiteSpace(context.CongregationSchedule.CustomWeekendAssignment1))
            {
                return true;
            }

            if (context.Settings.WeekendAssignmentsNotScheduledCustom2 && type == AssignmentTypes.CustomWeekend2 && !string.IsNullOrWhiteSpace(context.CongregationSchedule.CustomWeekendAssignment2))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks only the first position (P1) of each of the nine duties. Each duty's setting must
        /// be on and its name non-blank, and the first match returns true.
        /// </summary>
        private bool IsDutyPrimaryNotScheduled(DutyTypes type)
        {
            if (context.Settings.DutiesNotScheduledDuty1 && type == DutyTypes.Duty1P1 && !string.IsNullOrWhiteSpace(context.CongregationSchedule.Duty1Name))
            {
                return true;
            }

            if (context.Settings.DutiesNotScheduledDuty2 && type == DutyTypes.Duty2P1 && !string.IsNullOrWhiteSpace(context.CongregationSchedule.Duty2Name))
            {
                return true;
            }

            if (context.Settings.DutiesNotScheduledDuty3 && type == DutyTypes.Duty3P1 && !string.IsNullOrWhiteSpace(context.CongregationSchedule.Duty3Name))
            {
                return true;
            }

            if (context.Settings.DutiesNotScheduledDuty4 && type == DutyTypes.Duty4P1 && !string.IsNullOrWhiteSpace(context.CongregationSchedule.Duty4Name))
            {
                return true;
            }

            if (context.Settings.DutiesNotScheduledDuty5 && type == DutyTypes.Duty5P1 && !string.IsNullOrWhiteSpace(context.CongregationSchedule.Duty5Name))
            {
                return true;
            }

            if (context.Settings.DutiesNotScheduledDuty6 && type == DutyTypes.Duty6P1 && !string.IsNullOrWhiteSpace(context.CongregationSchedule.Duty6Name))
            {
                return true;
            }

            if (context.Settings.DutiesNotScheduledDuty7 && type == DutyTypes.Duty7P1 && !string.IsNullOrWhiteSpace(context.CongregationSchedule.Duty7Name))
            {
                return true;
            }

            if (context.Settings.DutiesNotScheduledDuty8 && type == DutyTypes.Duty8P1 && !string.IsNullOrWhiteSpace(context.CongregationSchedule.Duty8Name))
            {
                return true;
            }

            if (context.Settings.DutiesNotScheduledDuty9 && type == DutyTypes.Duty9P1 && !string.IsNullOrWhiteSpace(context.CongregationSchedule.Duty9Name))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Applies the same setting-plus-name test to every position of a duty: P1 to P4 for duty 4
        /// and P1 and P2 for the others. For example, with DutiesNotScheduledDuty4 on and Duty4Name
        /// non-blank, Duty4P3 returns true, while with the name blank it falls through to false.
        /// </summary>
        private bool IsDutyNotScheduled(DutyTypes type)
        {
            if (context.Settings.DutiesNotScheduledDuty1)
            {
                if (type == DutyTypes.Duty1P1 || type == DutyTypes.Duty1P2)
                {
                    if (!string.IsNullOrWhiteSpace(context.CongregationSchedule.Duty1Name))
                    {
                        return true;
                    }
                }
            }

            if (context.Settings.DutiesNotScheduledDuty2)
            {
                if (type == DutyTypes.Duty2P1 || type == DutyTypes.Duty2P2)
                {
                    if (!string.IsNullOrWhiteSpace(context.CongregationSchedule.Duty2Name))
                    {
                        return true;
                    }
                }
            }

            if (context.Settings.DutiesNotScheduledDuty3)
            {
                if (type == DutyTypes.Duty3P1 || type == DutyTypes.Duty3P2)
                {
                    if (!string.IsNullOrWhiteSpace(context.CongregationSchedule.Duty3Name))
                    {
                        return true;
                    }
                }
            }

            if (context.Settings.DutiesNotScheduledDuty4)
            {
                if (type == DutyTypes.Duty4P1 || type == DutyTypes.Duty4P2 || type == DutyTypes.Duty4P3 || type == DutyTypes.Duty4P4)
                {
                    if (!string.IsNullOrWhiteSpace(context.CongregationSchedule.Duty4Name))
                    {
                        return true;
                    }
                }
            }

            if (context.Settings.DutiesNotScheduledDuty5)
            {
                if (type == DutyTypes.Duty5P1 || type == DutyTypes.Duty5P2)
                {
                    if (!string.IsNullOrWhiteSpace(context.CongregationSchedule.Duty5Name))
                    {
                        return true;
                    }
                }
            }

            if (context.Settings.DutiesNotScheduledDuty6)
            {
                if (type == DutyTypes.Duty6P1 || type == DutyTypes.Duty6P2)
                {
                    if (!string.IsNullOrWhiteSpace(context.CongregationSchedule.Duty6Name))
                    {
                        return true;
                    }
                }
            }

            if (context.Settings.DutiesNotScheduledDuty7)
            {
                if (type == DutyTypes.Duty7P1 || type == DutyTypes.Duty7P2)
                {
                    if (!string.IsNullOrWhiteSpace(context.CongregationSchedule.Duty7Name))
                    {
                        return true;
                    }
                }
            }

            if (context.Settings.DutiesNotScheduledDuty8)
            {
                if (type == DutyTypes.Duty8P1 || type == DutyTypes.Duty8P2)
                {
                    if (!string.IsNullOrWhiteSpace(context.CongregationSchedule.Duty8Name))
                    {
                        return true;
                    }
                }
            }

            if (context.Settings.DutiesNotScheduledDuty9)
            {
                if (type == DutyTypes.Duty9P1 || type == DutyTypes.Duty9P2)
                {
                    if (!string.IsNullOrWhiteSpace(context.CongregationSchedule.Duty9Name))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Text of 140 characters or fewer is returned unchanged. Longer text keeps its first 140
        /// characters followed by a resource suffix, so a 200-character input yields 140 characters
        /// plus the suffix. The text must not be null, because reading Length on null throws.
        /// </summary>
        private string TruncateText(string text)
        {
            if (text.Length <= 140)
            {
                return text;
            }

            return text.Substring(0, 140) + ResourceStrings.GetString(-280816346);
        }

        /// <summary>
        /// Recomputes roles and then notifies the view, so that every bound property is read again
        /// after the role update.
        /// </summary>
        public void RefreshDisplay()
        {
            // Must run before the notifications, otherwise bindings would re-read values from
            // before the update.
            UpdateRoles();
            RaiseAllPropertiesChanged();
            // The property names come from ResourceStrings when the method runs and are raised one
            // by one after the general notification.
            RaisePropertyChanged(ResourceStrings.GetString(-280664943));
            RaisePropertyChanged(ResourceStrings.GetString(-280664857));
            RaisePropertyChanged(ResourceStrings.GetString(-280664835));
            RaisePropertyChanged(ResourceStrings.GetString(-280664875));
            RaisePropertyChanged(ResourceStrings.GetString(-280665055));
            RaisePropertyChanged(ResourceStrings.GetString(-280665031));
            RaisePropertyChanged(ResourceStrings.GetString(-280664875));
            RaisePropertyChanged(ResourceStrings.GetString(-280665055));
        }
    }
}
