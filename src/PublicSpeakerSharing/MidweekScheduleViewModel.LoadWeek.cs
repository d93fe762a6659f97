/*
 * Auto-assigns one week of midweek parts. LoadWeekAsync filters the assignment list to seven days
 * from startDate in the selected language group, then awaits AssignPartsAsync once for each
 * enabled part group, one call after another. Each boolean parameter gates one group, and
 * isRefresh is passed as useDemo to every call. A DateFilterContext holds the state its predicates
 * read, and a PartSlotContext shares that context while a loop runs schools 1 to 3.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PublicSpeakerSharing
{
    public sealed partial class MidweekScheduleViewModel : MicroMvvm.ObservableObject
    {
        public async Task LoadWeekAsync(DateTime startDate, bool reloadPersons = true, bool isRefresh = true, bool reloadSchedules = true, bool reloadGroups = true, bool reloadOther = true, bool reloadLanguage = true, bool reloadSelection = true, bool reloadFilters = true, bool reloadSummary = true, bool reloadDetails = true, bool hasSlotTwo = true, bool hasSlotThree = true, bool reloadFlagC = true, bool reloadFlagD = true, bool reloadFlagE = true)
        {
            // The predicates read this object's fields for each assignment; Owner is read live, so
            // the selected language group is looked up on every test rather than captured here.
            DateFilterContext dateFilter = new DateFilterContext();
            dateFilter.FromDate = startDate;
            dateFilter.Owner = this;
            // Built once before any await, so every group below filters the same list; each group
            // gets its own ToList copy of the items that match.
            List<NWS_Desktop.Models.CLMAssignment> assignments = appContext.CLMAssignmentsList.Where(dateFilter.IsOnOrAfterFromDate).ToList();
            // Groups schedules by their (Date, LanguageGroupID) pair, so several schedules for one
            // date and group share a single key.
            dateFilter.SchedulesLookup = appContext.CLMSchedulesList.ToLookup((NWS_Desktop.Models.CLMSchedule a) => (Date: a.Date, LanguageGroupID: a.LanguageGroupID));
            dateFilter.SelectedSchedule = SelectedCLMSchedule;
            if (reloadPersons)
            {
                // reloadPersons gates only the non-deleted chairman parts; because each call is
                // awaited, a group finishes before the next one starts.
                await AssignPartsAsync(assignments.Where((NWS_Desktop.Models.CLMAssignment a) => !a.Deleted && a.PartType == NWS_Desktop.UI_Objects.Enums.PartTypes.Chairman).ToList(), forceNamesUpdate: false, useDemo: isRefresh);
            }
            if (reloadSchedules)
            {
                await AssignPartsAsync(assignments.Where(PredicateCache.Instance.IsActivePrayerPart).ToList(), forceNamesUpdate: false, useDemo: isRefresh);
            }
            if (reloadGroups)
            {
                await AssignPartsAsync(assignments.Where(PredicateCache.Instance.IsActiveTreasuresTalkPart).ToList(), forceNamesUpdate: false, useDemo: isRefresh);
            }
            if (reloadOther)
            {
                await AssignPartsAsync(assignments.Where(PredicateCache.Instance.IsActiveSpiritualGemsPart).ToList(), forceNamesUpdate: false, useDemo: isRefresh);
            }
            if (reloadLanguage)
            {
                // Only the three Living parts pass forceNamesUpdate true; every other group passes
                // false.
                await AssignPartsAsync(assignments.Where((NWS_Desktop.Models.CLMAssignment a) => !a.Deleted && (a.PartType == NWS_Desktop.UI_Objects.Enums.PartTypes.Living1 || a.PartType == NWS_Desktop.UI_Objects.Enums.PartTypes.Living2 || a.PartType == NWS_Desktop.UI_Objects.Enums.PartTypes.Living3)).ToList(), forceNamesUpdate: true, useDemo: isRefresh);
            }
            if (reloadSelection)
            {
                await AssignPartsAsync(assignments.Where((NWS_Desktop.Models.CLMAssignment a) => !a.Deleted && a.PartType == NWS_Desktop.UI_Objects.Enums.PartTypes.CBS).ToList(), forceNamesUpdate: false, useDemo: isRefresh);
            }
            if (reloadFilters)
            {
                await AssignPartsAsync(assignments.Where(PredicateCache.Instance.IsActiveAuxiliaryCounselorPart).ToList(), forceNamesUpdate: false, useDemo: isRefresh);
            }
            if (reloadSummary)
            {
                await AssignPartsAsync(assignments.Where(PredicateCache.Instance.IsActiveCbsReaderPart).ToList(), forceNamesUpdate: false, useDemo: isRefresh);
            }
            // Runs the query again after the earlier groups have been awaited;
            // IsOnOrAfterFromDateAny uses the same seven-day and language-group test as
            // IsOnOrAfterFromDate.
            assignments = appContext.CLMAssignmentsList.Where(dateFilter.IsOnOrAfterFromDateAny).ToList();
            // The slot context reaches the date filter through PersonSelectionContext, and the
            // loop sets its School field before each predicate runs.
            PartSlotContext slot = new PartSlotContext();
            slot.PersonSelectionContext = dateFilter;
            // reloadDetails gates school 1, hasSlotTwo school 2 and hasSlotThree school 3; for
            // example, true, false, true runs the inner groups for schools 1 and 3 only.
            for (slot.School = 1; slot.School <= 3; slot.School++)
            {
                if ((reloadDetails && slot.School == 1) || (hasSlotTwo && slot.School == 2) || (hasSlotThree && slot.School == 3))
                {
                    // Within an enabled school, reloadFlagC, reloadFlagD and reloadFlagE each gate
                    // one filtered call, so at most nine calls run across the loop.
                    if (reloadFlagC)
                    {
                        await AssignPartsAsync(assignments.Where(slot.IsBibleReadingForSchool).ToList(), forceNamesUpdate: false, useDemo: isRefresh);
                    }
                    if (reloadFlagD)
                    {
                        await AssignPartsAsync(assignments.Where(slot.IsNonVideoApplyPart).ToList(), forceNamesUpdate: false, useDemo: isRefresh);
                    }
                    if (reloadFlagE)
                    {
                        await AssignPartsAsync(assignments.Where(slot.IsDisplayablePart).ToList(), forceNamesUpdate: false, useDemo: isRefresh);
                    }
                }
            }
        }

        private sealed class DateFilterContext
        {
            public DateTime FromDate;
            public MidweekScheduleViewModel Owner;
            public NWS_Desktop.Models.CLMSchedule SelectedSchedule;
            public ILookup<ValueTuple<DateTime, int>, NWS_Desktop.Models.CLMSchedule> SchedulesLookup;

            internal bool IsOnOrAfterFromDate(NWS_Desktop.Models.CLMAssignment a)
            {
                // Only the week auto-assign fills, from its start day for seven days: dates are
                // compared without their time part, so an assignment later on the start day still
                // matches. With no language group selected, the assignment's LanguageGroupID is
                // compared against -2.
                return a.Date.Date >= FromDate.Date && a.Date.Date < FromDate.Date.AddDays(7) && a.LanguageGroupID == (Owner.SelectedLanguageGroup?.ID ?? (-2));
            }

            internal bool IsOnOrAfterFromDateAny(NWS_Desktop.Models.CLMAssignment a)
            {
                // For example, a FromDate of 15:00 on a Monday keeps items dated that Monday
                // through Sunday and drops the following Monday.
                return a.Date.Date >= FromDate.Date && a.Date.Date < FromDate.Date.AddDays(7) && a.LanguageGroupID == (Owner.SelectedLanguageGroup?.ID ?? (-2));
            }
        }
    }
}
