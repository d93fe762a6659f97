/*
 * Nested helper types for a schedule view model. Most are small classes that hold captured values,
 * and their methods act as predicates over assignments and persons or show modal dialogs.
 * GetPartDisplayTextAsync picks the first available candidate for one part and saves the
 * assignment, returning empty text on success or a part name plus a suffix on failure.
 * AssignPartsAsync walks a list of assignments and clears or deletes each one, optionally giving
 * the dispatcher a turn after about 16 ms of work. PredicateCache supplies one shared instance
 * whose methods are wrapped once into static delegate fields and reused on later calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using MicroMvvm;
using Microsoft.Win32;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

namespace PublicSpeakerSharing
{
    public sealed partial class MidweekScheduleViewModel : ObservableObject
    {
        /// <summary>
        /// Carries the missing-parts text and the schedule context that the auto-assign result
        /// dialog and its binding value need.
        /// </summary>
        private sealed class AutoAssignDialogContext
        {
            public string MissingParts;
            public ScheduleContext Context;

            /// <summary>
            /// Returns an anonymous object whose Week is null when there is no schedule. ErrorName
            /// is chosen in order: one resource string when Schedule is null, another when
            /// MissingParts is null or whitespace, and a third otherwise.
            /// </summary>
            internal object BuildDateValue()
            {
                return new
                {
                    Week = ((this.Context.Schedule != null) ? new DateTime?(this.Context.Schedule.Date) : null),
                    ErrorName = ((this.Context.Schedule == null) ? ResourceStrings.GetString(-280772902) : (string.IsNullOrWhiteSpace(this.MissingParts) ? ResourceStrings.GetString(-280772970) : ResourceStrings.GetString(-280772888)))
                };
            }

            internal void ShowAutoAssignMessage()
            {
                // The dialog text is the not-enough-persons message, a resource separator, then
                // MissingParts. Setting DataContext to the view model lets the window bind against
                // it, and Owner keeps the modal window over the main window.
                new BasicMessageWindow(this.Context.ViewModel.appContext.ProgramUI.AutoAssignNotEnoughPersonsAvailable + ResourceStrings.GetString(-280913476) + this.MissingParts)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this.Context.ViewModel
                }.ShowDialog();
            }
        }

        /// <summary>
        /// Holds the language code, the error text and the file context for one workbook import.
        /// </summary>
        private sealed class ImportState
        {
            public string Message;

            public string LanguageCode;

            public ImportFileContext FileContext;

            internal void ShowImportError()
            {
                // Shows the invalid-date message followed by a separator and Message. Unlike the
                // auto-assign dialog, no DataContext is set here.
                new BasicMessageWindow(this.FileContext.ViewModel.appContext.ProgramUI.ImportMeetingWorkbookDateInvalid + ResourceStrings.GetString(-280913476) + this.Message)
                {
                    Owner = Application.Current.MainWindow
                }.ShowDialog();
            }

            /// <summary>
            /// Passes the app context, the language code and the file name picked in the open-file
            /// dialog to the importer, so FileContext and its FileDialog must be set first. The
            /// tuple is a string together with the list of imported meetings.
            /// </summary>
            internal (string, List<MidweekMeetingData>) ImportWorkbook()
            {
                return MidweekMeetingImporter.ImportMeetings(this.FileContext.ViewModel.appContext, this.LanguageCode, this.FileContext.FileDialog.FileName);
            }

            /// <summary>
            /// Uses string equality, so the comparison is case-sensitive.
            /// </summary>
            internal bool MatchesLanguageCode(LanguageInfo l)
            {
                return l.Code == this.LanguageCode;
            }
        }

        /// <summary>
        /// Holds a school number and the date-filter context that the per-school part predicates
        /// below read.
        /// </summary>
        private sealed class PartSlotContext
        {
            public int School;

            public DateFilterContext PersonSelectionContext;

            /// <summary>
            /// Matches only non-deleted Bible reading parts whose School equals the stored school.
            /// </summary>
            internal bool IsBibleReadingForSchool(CLMAssignment a)
            {
                return !a.Deleted
                   && a.PartType == PartTypes.BibleReading
                   && a.School == this.School;
            }

            /// <summary>
            /// An apply part passes only if it is not deleted, belongs to the school, is not a
            /// video type under the selected schedule, and is not a making-disciples chairman talk
            /// under the schedule of its own week. The two checks can therefore read different
            /// schedules.
            /// </summary>
            internal bool IsNonVideoApplyPart(CLMAssignment a)
            {
                if (!a.Deleted
                    && (a.PartType == PartTypes.Apply1 || a.PartType == PartTypes.Apply2 || a.PartType == PartTypes.Apply3 || a.PartType == PartTypes.Apply4)
                    && a.School == this.School
                    && HelperMethods.GetApplyPartType(a.PartType, this.PersonSelectionContext.SelectedSchedule) != ApplyPartTypes.Video)
                {
                    // The key is the date part plus the language group, the same shape
                    // ScheduleKeyOf builds. FirstOrDefault gives null when the entry holds no
                    // schedule.
                    CLMSchedule schedule = this.PersonSelectionContext.SchedulesLookup[new ValueTuple<DateTime, int>(a.Date.Date, a.LanguageGroupID)].FirstOrDefault();
                    return HelperMethods.GetApplyPartType(a.PartType, schedule) != ApplyPartTypes.MakingDisciplesChairmanTalk;
                }
                return false;
            }

            /// <summary>
            /// Despite its name, this matches non-deleted assistant parts of the stored school, as
            /// decided by HelperMethods.IsAssistantPart.
            /// </summary>
            internal bool IsDisplayablePart(CLMAssignment a)
            {
                return !a.Deleted
                   && HelperMethods.IsAssistantPart(a.PartType)
                   && a.School == this.School;
            }
        }

        /// <summary>
        /// Pairs a caught exception with the schedule context so the failure can be logged and
        /// shown.
        /// </summary>
        private sealed class ExceptionReportContext
        {
            public Exception Error;

            public ScheduleContext Context;

            /// <summary>
            /// Wraps the result of DiagnosticLogHelper.CaptureFailure in an anonymous object under
            /// the name CapturedFailure.
            /// </summary>
            internal object BuildFailureResult()
            {
                return new
                {
                    CapturedFailure = DiagnosticLogHelper.CaptureFailure(this.Error)
                };
            }

            internal void ShowErrorDialog()
            {
                // The message is a resource prefix followed by Exception.ToString(), so the dialog
                // shows the type, the message and the stack trace.
                new AutoAssignFailureMessageBox(ResourceStrings.GetString(-280697719) + this.Error.ToString())
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this.Context.ViewModel
                }.ShowDialog();
            }
        }

        /// <summary>
        /// Start runs MoveNext at once on the calling thread. With allowYield false, the whole
        /// selection and save finishes before the task is returned. State -1 marks a first run.
        /// </summary>
        private Task<string> GetPartDisplayTextAsync(CLMSchedule schedule, PartTypes partType, int school, bool allowYield)
        {
            GetPartTextStateMachine stateMachine = new GetPartTextStateMachine { builder = AsyncTaskMethodBuilder<string>.Create(), ViewModel = this, Schedule = schedule, PartType = partType, School = school, AllowYield = allowYield, state = -1 };
            stateMachine.builder.Start(ref stateMachine);
            return stateMachine.builder.Task;
        }

        /// <summary>
        /// Fields carry the arguments across the one possible await. State is -1 while running, 0
        /// while suspended at the dispatcher yield, and -2 once the task has completed.
        /// </summary>
        private struct GetPartTextStateMachine : IAsyncStateMachine
        {
            public int state;

            public AsyncTaskMethodBuilder<string> builder;

            public bool AllowYield;

            public MidweekScheduleViewModel ViewModel;

            public CLMSchedule Schedule;

            public PartTypes PartType;

            public int School;

            private DispatcherPriorityAwaiter YieldAwaiter;

            void IAsyncStateMachine.MoveNext()
            {
                int num = this.state;
                MidweekScheduleViewModel viewModel = this.ViewModel;
                string result;
                try
                {
                    // This block runs only on resumption (state 0) or on a first run that may
                    // yield. Otherwise the method goes straight to choosing a person.
                    if (num == 0 || this.AllowYield)
                    {
                        DispatcherPriorityAwaiter awaiter;
                        if (num != 0)
                        {
                            // Dispatcher.Yield at Background priority lets pending higher-priority
                            // dispatcher work, such as input and rendering, run before the
                            // selection work.
                            awaiter = Dispatcher.Yield(DispatcherPriority.Background).GetAwaiter();
                            if (!awaiter.IsCompleted)
                            {
                                this.state = 0;
                                this.YieldAwaiter = awaiter;
                                // AwaitOnCompleted registers MoveNext to run again when the
                                // dispatcher resumes. Returning here leaves the task incomplete.
                                this.builder.AwaitOnCompleted<DispatcherPriorityAwaiter, GetPartTextStateMachine>(ref awaiter, ref this);
                                return;
                            }
                        }
                        else
                        {
                            // On resumption the saved awaiter is restored and the field cleared.
                            // Resetting state to -1 keeps the remaining code from being treated as
                            // a resume.
                            awaiter = this.YieldAwaiter;
                            this.YieldAwaiter = default(DispatcherPriorityAwaiter);
                            this.state = -1;
                        }
                        awaiter.GetResult();
                    }

                    // Takes the first candidate, in the order BuildPersonCandidates returns them,
                    // that is neither Away nor flagged WarningPart. The filter delegate is created
                    // once and stored in a static field for later calls.
                    SelectCLMPersonItem selectCLMPersonItem = viewModel.BuildPersonCandidates(this.Schedule, this.PartType, this.School, default(PersonFilterType), true)
                        .FirstOrDefault(PredicateCache.IsAvailablePerson ?? (PredicateCache.IsAvailablePerson = new Func<SelectCLMPersonItem, bool>(PredicateCache.Instance.IsAvailable)));
                    Person person = viewModel.FindPersonForItem(selectCLMPersonItem);
                    // A null person, such as when no candidate qualified, takes the failure branch
                    // and saves nothing.
                    if (person != null)
                    {
                        viewModel.SaveAssignment(this.Schedule.Date, person, this.PartType, this.School);
                        // When Apply1Type is 5, the chairman or counselor is also saved to the
                        // first apply part of the same school.
                        if (this.PartType == PartTypes.Chairman && this.Schedule.Apply1Type == 5)
                        {
                            viewModel.SaveAssignment(this.Schedule.Date, person, PartTypes.Apply1, this.School);
                        }
                        if (this.PartType == PartTypes.AuxiliaryClassroomCounselor && this.Schedule.Apply1Type == 5)
                        {
                            viewModel.SaveAssignment(this.Schedule.Date, person, PartTypes.Apply1, this.School);
                        }
                        // Empty text means the part was filled. A non-empty result is the text
                        // reported for a part that could not be filled.
                        result = string.Empty;
                    }
                    else
                    {
                        // The part name is looked up by the enum's integer value. If that index is
                        // past the end of the list, ElementAtOrDefault gives null and only the
                        // suffix remains.
                        result = viewModel.appContext.ProgramUI.PartTypes.ElementAtOrDefault((int)this.PartType) + ResourceStrings.GetString(-280914452);
                    }
                }
                catch (Exception exception)
                {
                    // State -2 marks completion. The exception is stored in the task instead of
                    // being thrown to the caller of GetPartDisplayTextAsync.
                    this.state = -2;
                    this.builder.SetException(exception);
                    return;
                }
                this.state = -2;
                this.builder.SetResult(result);
            }

            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                this.builder.SetStateMachine(stateMachine);
            }
        }

        /// <summary>
        /// School numbers here are SelectedCLMSchool + 1, so a selected school value of 0 matches
        /// assignments with School 1, and 1 matches School 2.
        /// </summary>
        private sealed class AssignmentFilter
        {
            public CLMSchedule Schedule;

            public MidweekScheduleViewModel ViewModel;

            internal bool IsOnScheduleDate(CLMAssignment a)
            {
                // With a null Schedule the lifted comparison against a null DateTime? is false, so
                // nothing matches. With no language group, -2 is compared instead. PersonID 0
                // entries are excluded, which keeps only slots that have a person.
                return a.Date.Date == this.Schedule?.Date.Date && a.LanguageGroupID == (this.ViewModel.SelectedLanguageGroup?.ID ?? -2) && a.PersonID != 0;
            }

            internal bool IsCounselorForSchool(CLMAssignment a)
            {
                // Example: SelectedCLMSchool 1 gives School 2, so only the counselor part of the
                // second school matches.
                return a.PartType == PartTypes.AuxiliaryClassroomCounselor && (a.School == (int)(this.ViewModel.SelectedCLMSchool + 1));
            }

            internal bool IsBibleReadingForSelectedSchool(CLMAssignment a)
            {
                return a.PartType == PartTypes.BibleReading && (a.School == (int)(this.ViewModel.SelectedCLMSchool + 1));
            }

            internal bool IsApply1ForSchool(CLMAssignment a)
            {
                return a.PartType == PartTypes.Apply1 && (a.School == (int)(this.ViewModel.SelectedCLMSchool + 1));
            }

            internal bool IsApply2ForSchool(CLMAssignment a)
            {
                return a.PartType == PartTypes.Apply2 && (a.School == (int)(this.ViewModel.SelectedCLMSchool + 1));
            }

            internal bool IsApply3ForSchool(CLMAssignment a)
            {
                return a.PartType == PartTypes.Apply3 && (a.School == (int)(this.ViewModel.SelectedCLMSchool + 1));
            }

            internal bool IsApply4ForSchool(CLMAssignment a)
            {
                return a.PartType == PartTypes.Apply4 && (a.School == (int)(this.ViewModel.SelectedCLMSchool + 1));
            }

            internal bool IsApply1AssistantForSchool(CLMAssignment a)
            {
                return a.PartType == PartTypes.Apply1Assistant && (a.School == (int)(this.ViewModel.SelectedCLMSchool + 1));
            }

            internal bool IsApply2AssistantForSchool(CLMAssignment a)
            {
                return a.PartType == PartTypes.Apply2Assistant && (a.School == (int)(this.ViewModel.SelectedCLMSchool + 1));
            }

            internal bool IsApply3AssistantForSchool(CLMAssignment a)
            {
                return a.PartType == PartTypes.Apply3Assistant && (a.School == (int)(this.ViewModel.SelectedCLMSchool + 1));
            }

            internal bool IsApply4AssistantForSchool(CLMAssignment a)
            {
                return a.PartType == PartTypes.Apply4Assistant && (a.School == (int)(this.ViewModel.SelectedCLMSchool + 1));
            }
        }

        /// <summary>
        /// Holds a part type, the selected schedule and a filter delegate used when updating apply
        /// parts.
        /// </summary>
        private sealed class ApplyPartContext
        {
            public PartTypes PartType;
            public ScheduleContext ScheduleSelection;
            public Func<CLMAssignment, bool> Filter;

            /// <summary>
            /// Matches the counterpart of PartType, as given by
            /// HelperMethods.GetPartTypeCounterpart, on the schedule's date and language group in
            /// any school. ScheduleSelection.Schedule must be non-null.
            /// </summary>
            internal bool MatchesSelectedPart(CLMAssignment a)
            {
                return a.Date.Date == this.ScheduleSelection.Schedule.Date.Date && a.LanguageGroupID == this.ScheduleSelection.Schedule.LanguageGroupID && a.PartType == HelperMethods.GetPartTypeCounterpart(this.PartType);
            }
        }

        private sealed class ApplyPartUpdateClosure
        {
            /// <summary>
            /// The school number these predicates compare against, combined with the shared
            /// ApplyPartContext.
            /// </summary>
            public int SchoolNumber;

            public ApplyPartContext Selection;

            internal bool IsMainSchoolPart(CLMAssignment a)
            {
                // The main part depends on the school: school 1 expects Chairman, and any other
                // number expects AuxiliaryClassroomCounselor. For example, SchoolNumber 2 matches
                // the counselor entry of that date and language group.
                return a.Date.Date == this.Selection.ScheduleSelection.Schedule.Date.Date && a.LanguageGroupID == this.Selection.ScheduleSelection.Schedule.LanguageGroupID && a.School == this.SchoolNumber && a.PartType == ((this.SchoolNumber == 1) ? PartTypes.Chairman : PartTypes.AuxiliaryClassroomCounselor);
            }

            internal bool IsSelectedPartForSchool(CLMAssignment a)
            {
                // Same date, language group and school as above, but requires the exact PartType
                // held in Selection.
                return a.Date.Date == this.Selection.ScheduleSelection.Schedule.Date.Date && a.LanguageGroupID == this.Selection.ScheduleSelection.Schedule.LanguageGroupID && a.School == this.SchoolNumber && a.PartType == this.Selection.PartType;
            }
        }

        /// <summary>
        /// forceNamesUpdate only clears the person of each part (the slot stays); otherwise the
        /// parts are deleted. useDemo lets the work yield to the dispatcher.
        /// </summary>
        private Task AssignPartsAsync(List<CLMAssignment> assignments, bool forceNamesUpdate, bool useDemo)
        {
            // forceNamesUpdate maps to ClearPersonOnly and useDemo maps to AllowYield. The loop
            // starts synchronously and can only suspend at a yield.
            AssignPartsStateMachine stateMachine = new AssignPartsStateMachine { builder = AsyncTaskMethodBuilder.Create(), ViewModel = this, Assignments = assignments, ClearPersonOnly = forceNamesUpdate, AllowYield = useDemo, state = -1 };
            stateMachine.builder.Start(ref stateMachine);
            return stateMachine.builder.Task;
        }

        /// <summary>
        /// The enumerator and the stopwatch are fields so that after a yield the loop resumes at
        /// the same list position with the same timer.
        /// </summary>
        private struct AssignPartsStateMachine : IAsyncStateMachine
        {
            public int state;

            public AsyncTaskMethodBuilder builder;

            public List<CLMAssignment> Assignments;

            public bool ClearPersonOnly;

            public MidweekScheduleViewModel ViewModel;

            public bool AllowYield;

            private Stopwatch Timer;

            private List<CLMAssignment>.Enumerator AssignmentsEnumerator;

            private DispatcherPriorityAwaiter YieldAwaiter;

            void IAsyncStateMachine.MoveNext()
            {
                int num = this.state;
                MidweekScheduleViewModel viewModel = this.ViewModel;
                try
                {
                    if (num != 0)
                    {
                        // Only a first entry starts the timer and the enumeration. A resumption
                        // keeps both so that no element is handled twice.
                        this.Timer = Stopwatch.StartNew();
                        this.AssignmentsEnumerator = this.Assignments.GetEnumerator();
                    }
                    try
                    {
                        // On resumption the first pass skips MoveNext, completing the pending
                        // await. The next pass then advances past the element handled before the
                        // yield.
                        bool resuming = num == 0;
                        while (resuming || this.AssignmentsEnumerator.MoveNext())
                        {
                            DispatcherPriorityAwaiter awaiter;
                            if (resuming)
                            {
                                resuming = false;
                                awaiter = this.YieldAwaiter;
                                this.YieldAwaiter = default(DispatcherPriorityAwaiter);
                                num = this.state = -1;
                            }
                            else
                            {
                                CLMAssignment current = this.AssignmentsEnumerator.Current;
                                // Deleted entries are neither cleared nor deleted, and they never
                                // trigger a yield check.
                                if (current.Deleted)
                                {
                                    continue;
                                }
                                if (this.ClearPersonOnly)
                                {
                                    // Only the in-memory object changes here. No save call is made
                                    // in this loop.
                                    current.PersonID = 0;
                                }
                                else
                                {
                                    viewModel.appContext.DeleteCLMAssignment(current.ID);
                                }
                                // Yields only when allowed and when at least 16 ms have passed
                                // since the last resume. For example, at 5 ms per item the timer
                                // reads 15 after three items and 20 after four, so the fourth item
                                // triggers the yield.
                                if (!this.AllowYield || this.Timer.ElapsedMilliseconds < 16L)
                                {
                                    continue;
                                }
                                awaiter = Dispatcher.Yield(DispatcherPriority.Background).GetAwaiter();
                                if (!awaiter.IsCompleted)
                                {
                                    num = this.state = 0;
                                    this.YieldAwaiter = awaiter;
                                    this.builder.AwaitOnCompleted<DispatcherPriorityAwaiter, AssignPartsStateMachine>(ref awaiter, ref this);
                                    return;
                                }
                            }
                            // Reached on resumption or when the yield completed at once.
                            // Restarting the timer gives the next batch a fresh 16 ms budget.
                            awaiter.GetResult();
                            this.Timer.Restart();
                        }
                    }
                    finally
                    {
                        // num is 0 only while suspended, so the enumerator is not disposed while
                        // the loop waits. It is disposed on normal completion and on an exception.
                        if (num < 0)
                        {
                            this.AssignmentsEnumerator.Dispose();
                        }
                    }
                    this.AssignmentsEnumerator = default(List<CLMAssignment>.Enumerator);
                }
                catch (Exception exception)
                {
                    this.state = -2;
                    // The stopwatch is released on both the failure and the success path before
                    // the task is completed.
                    this.Timer = null;
                    this.builder.SetException(exception);
                    return;
                }
                this.state = -2;
                this.Timer = null;
                this.builder.SetResult();
            }

            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                this.builder.SetStateMachine(stateMachine);
            }
        }

        /// <summary>
        /// Pairs a schedule with the view model. BuildScheduleDate gives a Week value that is null
        /// when there is no schedule.
        /// </summary>
        private sealed class ScheduleContext
        {
            public CLMSchedule Schedule;

            public MidweekScheduleViewModel ViewModel;

            internal object BuildScheduleDate()
            {
                return new
                {
                    Week = ((this.Schedule != null) ? new DateTime?(this.Schedule.Date) : null)
                };
            }
        }

        /// <summary>
        /// Holds the required gender, the family id and the selection context used to filter
        /// apply-assistant candidates.
        /// </summary>
        private sealed class ApplyAssistantPersonFilter
        {
            public Gender RequiredGender;

            public int FamilyID;

            public SelectionContext Context;

            internal bool IsEligibleApplyAssistant(Person a)
            {
                if (a.UseForApplyAssistant)
                {
                    // A person of another gender still qualifies when FamilyID is positive, the
                    // family matches, and the assistant apply type is starting a conversation or
                    // an explaining-your-beliefs demo. A FamilyID of 0 or less turns this
                    // exception off.
                    if (a.Gender == this.RequiredGender
                        || (this.FamilyID > 0 && a.FamilyID == this.FamilyID
                            && (this.Context.ViewModel.GetAssistantApplyType(this.Context.Schedule, this.Context.PartType) == ApplyPartTypes.StartingAConversation
                                || this.Context.ViewModel.GetAssistantApplyType(this.Context.Schedule, this.Context.PartType) == ApplyPartTypes.ExplainingYourBeliefsDemo)))
                    {
                        // Hall rule: AllowedHall 0 passes for any hall, 1 passes only in hall 1,
                        // and 2 passes only in halls above 1. For example, AllowedHall 2 with
                        // HallNumber 1 falls through to the return, which gives false.
                        if (a.AllowedHall != 0 && (a.AllowedHall != 1 || this.Context.HallNumber != 1))
                        {
                            return a.AllowedHall == 2 && this.Context.HallNumber > 1;
                        }
                        return true;
                    }
                }
                return false;
            }
        }

        private sealed class PersonLookupContext
        {
            public SelectCLMPersonItem Item;

            internal bool MatchesSelectedPerson(Person a)
            {
                // The match is delegated to Person.MatchesPersonIDOrID with the item's PersonID.
                return a.MatchesPersonIDOrID(this.Item.PersonID);
            }
        }

        /// <summary>
        /// Holds the hall number, schedule and part type for the current selection, and is also
        /// read by ApplyAssistantPersonFilter.
        /// </summary>
        private sealed class SelectionContext
        {
            public MidweekScheduleViewModel ViewModel;

            public int HallNumber;

            public CLMSchedule Schedule;

            public PartTypes PartType;

            internal bool IsInLanguageGroup(Person a)
            {
                // SelectedLanguageGroup must be non-null, or accessing PersonsInGroup throws.
                return this.ViewModel.SelectedLanguageGroup.PersonsInGroup.Contains(a.ID);
            }

            internal bool IsEligibleForTreasuresBR(Person a)
            {
                // Requires UseForTreasuresBR and then applies the same hall rule as
                // IsEligibleForHall.
                if (a.UseForTreasuresBR)
                {
                    if (a.AllowedHall != 0 && (a.AllowedHall != 1 || this.HallNumber != 1))
                    {
                        return a.AllowedHall == 2 && this.HallNumber > 1;
                    }
                    return true;
                }
                return false;
            }

            internal bool IsEligibleForHall(Person a)
            {
                if (a.AllowedHall != 0 && (a.AllowedHall != 1 || this.HallNumber != 1))
                {
                    return a.AllowedHall == 2 && this.HallNumber > 1;
                }
                return true;
            }
        }

        /// <summary>
        /// Instance supplies the target object for the methods below. Each static field caches a
        /// delegate the first time it is needed, as with IsAvailablePerson, and the same delegate
        /// is reused afterwards.
        /// </summary>
        private sealed class PredicateCache
        {
            public static readonly PredicateCache Instance = new PredicateCache();

            public static Func<CLMAssignment, bool> ChairmanPartFilter;

            public static Func<CLMAssignment, bool> TreasuresTalkPartFilter;

            public static Func<CLMAssignment, bool> Living1PartFilter;

            public static Func<CLMAssignment, bool> Living2PartFilter;

            public static Func<CLMAssignment, bool> Living3PartFilter;

            public static Func<CLMAssignment, bool> ActiveChairmanFilter;

            public static Func<CLMAssignment, bool> ActivePrayerFilter;

            public static Func<CLMAssignment, bool> ActiveTreasuresTalkFilter;

            public static Func<CLMAssignment, bool> ActiveSpiritualGemsFilter;

            public static Func<CLMAssignment, bool> ActiveLivingFilter;

            public static Func<Person, bool> MalePersonFilter;

            public static Func<Person, Guid> RandomPersonGuid;

            public static Func<Person, bool> ChairmanEligibleFilter;

            public static Func<Person, Guid> PersonGuidSelector;

            public static Func<Person, Guid> ShuffleKeySelector;

            public static Func<OtherGroup, bool> ActiveOtherGroupFilter;

            public static Func<Person, bool> AuxiliaryCounselorEligibleFilter;

            public static Func<Person, bool> TreasuresTalkEligibleFilter;

            public static Func<Person, bool> LivingPartsEligibleFilter;

            public static Func<Person, bool> CbsEligibleFilter;

            public static Func<Person, bool> CbsReaderEligibleFilter;

            public static Func<Person, bool> ApplyIcEligibleFilter;

            public static Func<Person, bool> ApplyRvEligibleFilter;

            public static Func<Person, bool> ApplyBsEligibleFilter;

            public static Func<Person, bool> ApplyStudentTalkEligibleFilter;

            public static Func<Person, bool> EligibleForPart1Filter;

            public static Func<Person, bool> EligibleForPart2Filter;

            public static Func<Person, bool> EligibleForPart3Filter;

            public static Func<Person, bool> EligibleForPart4Filter;

            public static Func<Person, bool> EligibleForPart5Filter;

            public static Func<Person, bool> EligibleForPart6Filter;

            public static Func<Person, bool> EligibleForPart7Filter;

            public static Func<SelectCLMPersonItem, DateTime?> RecentDateSelector;

            public static Func<CLMAssignment, DateTime> AssignmentDateSelector;

            public static Func<SelectCLMPersonItem, bool> IsAvailablePerson;

            public static Func<CLMSchedule, ValueTuple<DateTime, int>> ScheduleKeySelector;

            public static Func<CLMAssignment, bool> ActiveCbsFilter;

            public static Func<CLMAssignment, bool> ActiveCbsReaderFilter;

            public static Func<CLMAssignment, bool> ActiveCounselorFilter;

            public static Func<CLMAssignment, bool> ActiveChairmanAssignmentFilter;

            public static Func<CLMAssignment, bool> ActivePrayerAssignmentFilter;

            public static Func<CLMAssignment, bool> ActiveLivingAssignmentFilter;

            public static Func<CLMAssignment, bool> ActiveSpiritualGemsAssignmentFilter;

            public static Func<CLMAssignment, bool> ActiveTreasuresTalkAssignmentFilter;

            public static Func<SelectCLMPersonItem, bool> WithoutWarningFilter;

            public static Func<string, bool> IsNonEmptyPartName;

            internal bool IsChairmanPart(CLMAssignment a)
            {
                return a.PartType == PartTypes.Chairman;
            }

            internal bool IsTreasuresTalkPart(CLMAssignment a)
            {
                return a.PartType == PartTypes.TreasuresTalk;
            }

            internal bool IsLiving1Part(CLMAssignment a)
            {
                return a.PartType == PartTypes.Living1;
            }

            internal bool IsLiving2Part(CLMAssignment a)
            {
                return a.PartType == PartTypes.Living2;
            }

            internal bool IsLiving3Part(CLMAssignment a)
            {
                return a.PartType == PartTypes.Living3;
            }

            internal bool IsMalePerson(Person a)
            {
                return a.Gender == Gender.Male;
            }

            /// <summary>
            /// The argument is ignored and a new Guid is made on each call. Ordering a sequence by
            /// this key gives a random order.
            /// </summary>
            internal Guid CreatePersonGuid(Person a)
            {
                return Guid.NewGuid();
            }

            internal bool IsChairmanEligible(Person a)
            {
                return a.UseForChairman;
            }

            internal bool IsAuxiliaryCounselorEligible(Person a)
            {
                return a.UseForAuxiliaryCounselor;
            }

            internal bool IsTreasuresTalkEligible(Person a)
            {
                return a.UseForTreasuresTalk;
            }

            internal bool IsLivingPartsEligible(Person a)
            {
                return a.UseForLivingParts;
            }

            internal bool IsCbsEligible(Person a)
            {
                return a.UseForCBS;
            }

            internal bool IsCbsReaderEligible(Person a)
            {
                return a.UseForCBSReader;
            }

            internal bool IsApplyIcEligible(Person a)
            {
                return a.UseForApplyIC;
            }

            internal bool IsApplyRvEligible(Person a)
            {
                return a.UseForApplyRV;
            }

            internal bool IsApplyBsEligible(Person a)
            {
                return a.UseForApplyBS;
            }

            internal bool IsApplyStudentTalkEligible(Person a)
            {
                return a.UseForApplyStudentTalk;
            }

            internal DateTime? RecentDateOf(SelectCLMPersonItem a)
            {
                return a.RecentDate;
            }

            internal DateTime AssignmentDateOf(CLMAssignment a)
            {
                return a.Date;
            }

            /// <summary>
            /// Available means neither away nor flagged with a warning. IsWithoutWarning checks the
            /// same two flags under a separate cached delegate.
            /// </summary>
            internal bool IsAvailable(SelectCLMPersonItem a)
            {
                return !a.Away && !a.WarningPart;
            }

            /// <summary>
            /// Only the date part is used, so assignments and schedules at different times of the
            /// same day share a key.
            /// </summary>
            internal ValueTuple<DateTime, int> ScheduleKeyOf(CLMSchedule a)
            {
                return new ValueTuple<DateTime, int>(a.Date.Date, a.LanguageGroupID);
            }

            internal bool IsActiveChairmanPart(CLMAssignment a)
            {
                return !a.Deleted && a.PartType == PartTypes.Chairman;
            }

            internal bool IsActivePrayerPart(CLMAssignment a)
            {
                // Opening and closing prayers both count as one prayer category here.
                return !a.Deleted && (a.PartType == PartTypes.OpeningPrayer || a.PartType == PartTypes.ClosingPrayer);
            }

            internal bool IsActiveTreasuresTalkPart(CLMAssignment a)
            {
                return !a.Deleted && a.PartType == PartTypes.TreasuresTalk;
            }

            internal bool IsActiveSpiritualGemsPart(CLMAssignment a)
            {
                return !a.Deleted && a.PartType == PartTypes.SpiritualGems;
            }

            internal bool IsActiveLivingPart(CLMAssignment a)
            {
                // Any of the three Living parts matches if it is not deleted.
                return !a.Deleted && (a.PartType == PartTypes.Living1 || a.PartType == PartTypes.Living2 || a.PartType == PartTypes.Living3);
            }

            internal bool IsActiveCbsPart(CLMAssignment a)
            {
                return !a.Deleted && a.PartType == PartTypes.CBS;
            }

            internal bool IsActiveCbsReaderPart(CLMAssignment a)
            {
                return !a.Deleted && a.PartType == PartTypes.CBSReader;
            }

            internal bool IsActiveAuxiliaryCounselorPart(CLMAssignment a)
            {
                return !a.Deleted && a.PartType == PartTypes.AuxiliaryClassroomCounselor;
            }

            internal bool IsWithoutWarning(SelectCLMPersonItem a)
            {
                return !a.WarningPart && !a.Away;
            }
        }

        /// <summary>
        /// Pairs the view model with the open-file dialog used for importing a workbook.
        /// </summary>
        private sealed class ImportFileContext
        {
            public MidweekScheduleViewModel ViewModel;

            public OpenFileDialog FileDialog;

            internal void ShowInvalidFilenameError()
            {
                new BasicMessageWindow(this.ViewModel.appContext.ProgramUI.ImportMeetingWorkbookFilenameIncorrect)
                {
                    Owner = Application.Current.MainWindow
                }.ShowDialog();
            }

            internal bool IsForSelectedWeek(MidweekMeetingData a)
            {
                // Compares both sides by date only, so an imported meeting at any time of day on
                // the selected week's date matches.
                return a.Date.Date == this.ViewModel.SelectedWeek.Date;
            }
        }
    }
}
