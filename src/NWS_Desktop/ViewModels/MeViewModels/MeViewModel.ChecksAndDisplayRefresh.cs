/*
 * Decides, from the shared _nwsDataObject settings and congregation schedule, whether a weekend
 * assignment or duty type falls under a "not scheduled" setting that calls for a check, and holds
 * small display helpers for the same view model. Each check pairs a settings flag with a type
 * match and, for every case but Chairman, a non-blank name in the congregation schedule, so a flag
 * has no effect while its label is empty. A trimming helper caps text at 140 characters, and two
 * refresh methods raise change notifications through the ObservableObject base so bound views
 * reread their values.
 */
using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;

namespace NWS_Desktop.ViewModels.MeViewModels
{
    internal partial class MeViewModel : ObservableObject
    {
        /// <summary>
        /// Returns true when the given type's "not scheduled" flag is on; for the reader and the
        /// two custom assignments the matching schedule label must also be non-blank. For example,
        /// with WeekendAssignmentsNotScheduledWTReader on but CustomWatchtowerReader empty or
        /// whitespace, WatchtowerReader gets false. Any type not listed here, or any listed type
        /// whose flag is off, gets false.
        /// </summary>
        private bool WeekendAssignmentNeedsChecking(AssignmentTypes assignmentType)
        {
            // Chairman has no label test, so its flag alone decides.
            if (_nwsDataObject.Settings.WeekendAssignmentsNotScheduledChairman && assignmentType == AssignmentTypes.Chairman)
            {
                return true;
            }
            else if (_nwsDataObject.Settings.WeekendAssignmentsNotScheduledWTReader && assignmentType == AssignmentTypes.WatchtowerReader && !String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.CustomWatchtowerReader))
            {
                return true;
            }
            else if (_nwsDataObject.Settings.WeekendAssignmentsNotScheduledCustom1 && assignmentType == AssignmentTypes.CustomWeekend1 && !String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.CustomWeekendAssignment1))
            {
                return true;
            }
            else if (_nwsDataObject.Settings.WeekendAssignmentsNotScheduledCustom2 && assignmentType == AssignmentTypes.CustomWeekend2 && !String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.CustomWeekendAssignment2))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Tests just the P1 member of each of the nine duties: its flag must be on and the duty's
        /// name in the schedule non-blank. A P2 value such as Duty3P2 matches no branch and yields
        /// false even when Duty3 is flagged; DutyNeedsCheckingAway is the variant that accepts the
        /// other parts.
        /// </summary>
        private bool DutyNeedsChecking(DutyTypes dutyType)
        {
            if (_nwsDataObject.Settings.DutiesNotScheduledDuty1 && dutyType == DutyTypes.Duty1P1 && !String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty1Name))
            {
                return true;
            }
            else if (_nwsDataObject.Settings.DutiesNotScheduledDuty2 && dutyType == DutyTypes.Duty2P1 && !String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty2Name))
            {
                return true;
            }
            else if (_nwsDataObject.Settings.DutiesNotScheduledDuty3 && dutyType == DutyTypes.Duty3P1 && !String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty3Name))
            {
                return true;
            }
            else if (_nwsDataObject.Settings.DutiesNotScheduledDuty4 && dutyType == DutyTypes.Duty4P1 && !String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty4Name))
            {
                return true;
            }
            else if (_nwsDataObject.Settings.DutiesNotScheduledDuty5 && dutyType == DutyTypes.Duty5P1 && !String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty5Name))
            {
                return true;
            }
            else if (_nwsDataObject.Settings.DutiesNotScheduledDuty6 && dutyType == DutyTypes.Duty6P1 && !String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty6Name))
            {
                return true;
            }
            else if (_nwsDataObject.Settings.DutiesNotScheduledDuty7 && dutyType == DutyTypes.Duty7P1 && !String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty7Name))
            {
                return true;
            }
            else if (_nwsDataObject.Settings.DutiesNotScheduledDuty8 && dutyType == DutyTypes.Duty8P1 && !String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty8Name))
            {
                return true;
            }
            else if (_nwsDataObject.Settings.DutiesNotScheduledDuty9 && dutyType == DutyTypes.Duty9P1 && !String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty9Name))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Like DutyNeedsChecking, but every part of a duty counts: P1 and P2 for most duties, and
        /// P1 through P4 for Duty4. Each block stands alone rather than forming an else-if chain. A
        /// flagged duty whose type matches but whose name is blank falls through to later blocks,
        /// which cannot match that type, so the result is false. Example: with Duty4 flagged and
        /// Duty4Name non-blank, Duty4P3 gives true.
        /// </summary>
        private bool DutyNeedsCheckingAway(DutyTypes dutyType)
        {
            if (_nwsDataObject.Settings.DutiesNotScheduledDuty1)
            {
                // The unbraced inner if is the body of this type test, so the name is read only
                // when the type matches.
                if (dutyType == DutyTypes.Duty1P1 || dutyType == DutyTypes.Duty1P2)
                if (!String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty1Name))
                {
                    return true;
                }
            }
            if (_nwsDataObject.Settings.DutiesNotScheduledDuty2)
            {
                if (dutyType == DutyTypes.Duty2P1 || dutyType == DutyTypes.Duty2P2)
                if (!String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty2Name))
                {
                    return true;
                }
            }
            if (_nwsDataObject.Settings.DutiesNotScheduledDuty3)
            {
                if (dutyType == DutyTypes.Duty3P1 || dutyType == DutyTypes.Duty3P2)
                    if (!String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty3Name))
                {
                    return true;
                }
            }
            if (_nwsDataObject.Settings.DutiesNotScheduledDuty4)
            {
                // Duty4 is the one duty with four parts.
                if (dutyType == DutyTypes.Duty4P1 || dutyType == DutyTypes.Duty4P2 || dutyType == DutyTypes.Duty4P3 || dutyType == DutyTypes.Duty4P4)
                if (!String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty4Name))
                {
                    return true;
                }
            }
            if (_nwsDataObject.Settings.DutiesNotScheduledDuty5)
            {
                if (dutyType == DutyTypes.Duty5P1 || dutyType == DutyTypes.Duty5P2)
                if (!String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty5Name))
                {
                    return true;
                }
            }
            if (_nwsDataObject.Settings.DutiesNotScheduledDuty6)
            {
                if (dutyType == DutyTypes.Duty6P1 || dutyType == DutyTypes.Duty6P2)
                if (!String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty6Name))
                {
                    return true;
                }
            }
            if (_nwsDataObject.Settings.DutiesNotScheduledDuty7)
            {
                if (dutyType == DutyTypes.Duty7P1 || dutyType == DutyTypes.Duty7P2)
                if (!String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty7Name))
                {
                    return true;
                }
            }
            if (_nwsDataObject.Settings.DutiesNotScheduledDuty8)
            {
                if (dutyType == DutyTypes.Duty8P1 || dutyType == DutyTypes.Duty8P2)
                if (!String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty8Name))
                {
                    return true;
                }
            }
            if (_nwsDataObject.Settings.DutiesNotScheduledDuty9)
            {
                if (dutyType == DutyTypes.Duty9P1 || dutyType == DutyTypes.Duty9P2)
                if (!String.IsNullOrWhiteSpace(_nwsDataObject.CongregationSchedule.Duty9Name))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Caps text for display at 140 characters plus an ellipsis. A 200-character string becomes
        /// its first 140 characters followed by "...", 143 in all. A string of exactly 140
        /// characters is returned unchanged. The text must not be null, since its Length is read
        /// first.
        /// </summary>
        private string TrimLength(string text)
        {
            if (text.Length <= 140)
            {
                return text;
            }

            return text.Substring(0, 140) + "...";
        }

        /// <summary>
        /// Raises change notifications for the five task and identity properties by name, so their
        /// bindings reread them. The strings must match the property names exactly, because a
        /// misspelt name raises a notice that no binding receives.
        /// </summary>
        private void RefreshMeDisplay()
        {
            RaisePropertyChanged("NoTasks");
            RaisePropertyChanged("HasOverdueTasks");
            RaisePropertyChanged("HasNearlyDueTasks");
            RaisePropertyChanged("MeDisplayName");
            RaisePropertyChanged("MeDisplayInitials");
        }

        /// <summary>
        /// The Set...Status methods fill plain properties that raise nothing, so once they have
        /// run every binding of the screen is told to read again (an empty name means all).
        /// </summary>
        private void RefreshStatusDisplay()
        {
            RaisePropertyChanged(string.Empty);
        }
    }
}
