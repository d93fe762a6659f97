/*
 * Fills the selected midweek week's assignments automatically, one kind of part at a time, from
 * the on/off choices the user confirms in a dialog. AutoAssignParts clears some of those choices,
 * shows the dialog bound to this view model, and on confirmation passes the current property
 * values to RefreshScheduleAsync. RefreshScheduleAsync first reloads the week, then requests the
 * non-school parts, then the classroom parts for each school in turn. The text returned for every
 * request is collected into one message that is logged and may be shown as a warning. The
 * isAutoAssigning field keeps a second run from starting while one is in progress.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static NWS_Desktop.Helpers.DiagnosticLogHelper;

namespace PublicSpeakerSharing
{
    public sealed partial class MidweekScheduleViewModel : ObservableObject
    {
        /// <summary>
        /// Re-entry guard for RefreshScheduleAsync: set before any work starts and cleared in its
        /// finally block, so a call that arrives during a run returns at once without touching the
        /// schedule.
        /// </summary>
        private bool isAutoAssigning;

        /// <summary>
        /// Runs one auto-assignment pass for a week, with one flag per kind of part, and collects
        /// every text returned by GetPartDisplayTextAsync into a single message. When
        /// selectedCLMSchedule is null, nothing is loaded or assigned and only a Warning entry is
        /// logged. forceRefresh is passed on to the load and to every part request, and
        /// suppressDialogs only hides the shortage warning, not the error dialog.
        /// </summary>
        private async Task RefreshScheduleAsync(
            CLMSchedule selectedCLMSchedule,
            bool autoAssignMainHall,
            bool autoAssignAuxiliaryClassroom1,
            bool autoAssignAuxiliaryClassroom2,
            bool autoAssignChairman,
            bool autoAssignCongregationBibleStudy,
            bool autoAssignTreasuresTalk,
            bool autoAssignLivingParts,
            bool autoAssignDiggingForSpiritualGems,
            bool autoAssignCBSReader,
            bool autoAssignPrayers,
            bool autoAssignAuxiliaryCounselor,
            bool autoAssignBibleReading,
            bool autoAssignSchoolParts,
            bool autoAssignSchoolPartsAssistants,
            bool forceRefresh,
            bool suppressDialogs)
        {
            // The logging scope is opened before the re-entry check, so a rejected call is still
            // recorded. The logged modes come from the view model's properties rather than the
            // parameters.
            using var operationScope = DiagnosticLogHelper.BeginOperation("Auto Assignment Run", () => new
            {
                SelectedCLMScheduleWeek = selectedCLMSchedule?.Date,
                AutoAssignCOVisitModes = new
                {
                    Chairman = AutoAssignChairman,
                    CongregationBibleStudy = AutoAssignCongregationBibleStudy,
                    TreasuresTalk = AutoAssignTreasuresTalk,
                    LivingParts = AutoAssignLivingParts,
                    DiggingForSpiritualGems = AutoAssignDiggingForSpiritualGems,
                    CBSReader = AutoAssignCBSReader,
                    Prayers = AutoAssignPrayers
                },
                AutoAssignClassroomModes = new
                {
                    MainHall = AutoAssignMainHall,
                    AuxiliaryClassroom1 = AutoAssignAuxiliaryClassroom1,
                    AuxiliaryClassroom2 = AutoAssignAuxiliaryClassroom2,
                    AuxiliaryCounselor = AutoAssignAuxiliaryCounselor,
                    BibleReading = AutoAssignBibleReading,
                    SchoolParts = AutoAssignSchoolParts,
                    SchoolPartsAssistants = AutoAssignSchoolPartsAssistants
                }
            });

            // This early return comes before the try, so a rejected call neither clears the flag
            // nor raises property changes.
            if (isAutoAssigning)
                return;
            isAutoAssigning = true;

            try
            {
                try
                {
                    // Each part request appends its text here, and a non-blank result at the end
                    // counts as a shortage to report.
                    string fullErrorMessage = string.Empty;

                    if (selectedCLMSchedule != null)
                    {
                        // SelectedRecentTypeIndex is 0 while the non-school parts are requested
                        // and is set to 1 before the classroom loop.
                        SelectedRecentTypeIndex = 0;

                        // The chosen kinds of parts are cleared from this week first, so the
                        // people picked below are not held back by the parts being replaced.
                        await LoadWeekAsync(
                            selectedCLMSchedule.Date,
                            reloadDetails: autoAssignMainHall,
                            hasSlotTwo: autoAssignAuxiliaryClassroom1,
                            hasSlotThree: autoAssignAuxiliaryClassroom2,
                            reloadPersons: autoAssignChairman,
                            reloadSelection: autoAssignCongregationBibleStudy,
                            reloadGroups: autoAssignTreasuresTalk,
                            reloadLanguage: autoAssignLivingParts,
                            reloadOther: autoAssignDiggingForSpiritualGems,
                            reloadSummary: autoAssignCBSReader,
                            reloadSchedules: autoAssignPrayers,
                            reloadFilters: autoAssignAuxiliaryCounselor,
                            reloadFlagC: autoAssignBibleReading,
                            reloadFlagD: autoAssignSchoolParts,
                            reloadFlagE: autoAssignSchoolPartsAssistants,
                            isRefresh: forceRefresh);

                        if (autoAssignChairman)
                            fullErrorMessage += await GetPartDisplayTextAsync(selectedCLMSchedule, PartTypes.Chairman, 1, forceRefresh);
                        // The Congregation Bible Study and its reader are skipped while IsCOVisit
                        // is true, even if their flags are set.
                        if (autoAssignCongregationBibleStudy && !IsCOVisit)
                            fullErrorMessage += await GetPartDisplayTextAsync(selectedCLMSchedule, PartTypes.CBS, 1, forceRefresh);
                        if (autoAssignTreasuresTalk)
                            fullErrorMessage += await GetPartDisplayTextAsync(selectedCLMSchedule, PartTypes.TreasuresTalk, 1, forceRefresh);
                        if (autoAssignLivingParts)
                        {
                            // Only Living parts whose type is 0 are assigned. The second part also
                            // needs a non-blank theme. For example, with Living1Type 0, a blank
                            // Living2Theme and Living2Type 0, only Living1 is requested.
                            if (selectedCLMSchedule.Living1Type == 0)
                                fullErrorMessage += await GetPartDisplayTextAsync(selectedCLMSchedule, PartTypes.Living1, 1, forceRefresh);
                            if (selectedCLMSchedule != null && !string.IsNullOrWhiteSpace(selectedCLMSchedule.Living2Theme) && selectedCLMSchedule.Living2Type == 0)
                                fullErrorMessage += await GetPartDisplayTextAsync(selectedCLMSchedule, PartTypes.Living2, 1, forceRefresh);
                        }
                        if (autoAssignDiggingForSpiritualGems)
                            fullErrorMessage += await GetPartDisplayTextAsync(selectedCLMSchedule, PartTypes.SpiritualGems, 1, forceRefresh);
                        if (autoAssignCBSReader && !IsCOVisit)
                            fullErrorMessage += await GetPartDisplayTextAsync(selectedCLMSchedule, PartTypes.CBSReader, 1, forceRefresh);
                        if (autoAssignPrayers)
                        {
                            // Both prayers share the one flag, and the opening prayer is always
                            // requested before the closing one.
                            fullErrorMessage += await GetPartDisplayTextAsync(selectedCLMSchedule, PartTypes.OpeningPrayer, 1, forceRefresh);
                            fullErrorMessage += await GetPartDisplayTextAsync(selectedCLMSchedule, PartTypes.ClosingPrayer, 1, forceRefresh);
                        }

                        SelectedRecentTypeIndex = 1;

                        // Schools are numbered from 1, and 1, 2 and 3 match the main hall and the
                        // two auxiliary classrooms. Example: SchoolsThisWeek 3, no CO visit,
                        // MainHall and AuxiliaryClassroom2 on and AuxiliaryClassroom1 off: schools
                        // 1 and 3 are filled and school 2 is passed over.
                        for (int schoolIndex = 1; schoolIndex <= selectedCLMSchedule.SchoolsThisWeek; schoolIndex++)
                        {
                            // During a CO visit only school 1, the main hall, is processed,
                            // whatever SchoolsThisWeek holds.
                            if (schoolIndex <= 1 || !IsCOVisit)
                            {
                                if ((autoAssignMainHall && schoolIndex == 1) || (autoAssignAuxiliaryClassroom1 && schoolIndex == 2) || (autoAssignAuxiliaryClassroom2 && schoolIndex == 3))
                                {
                                    // A counselor is requested only for auxiliary classrooms
                                    // (index 2 or 3), never for the main hall.
                                    if (autoAssignAuxiliaryCounselor && schoolIndex > 1)
                                        fullErrorMessage += await GetPartDisplayTextAsync(selectedCLMSchedule, PartTypes.AuxiliaryClassroomCounselor, schoolIndex, forceRefresh);

                                    if (autoAssignSchoolParts)
                                    {
                                        // Apply parts are requested in the order 4, 3, 2, 1, and
                                        // only when their type is none of None, Video or
                                        // MakingDisciplesChairmanTalk. Keep this order if results depend on which
                                        // part is filled first.
                                        if (selectedCLMSchedule.Apply4Type is not (int)ApplyPartTypes.None and not (int)ApplyPartTypes.Video and not (int)ApplyPartTypes.MakingDisciplesChairmanTalk)
                                            fullErrorMessage += await GetPartDisplayTextAsync(selectedCLMSchedule, PartTypes.Apply4, schoolIndex, forceRefresh);

                                        if (selectedCLMSchedule.Apply3Type is not (int)ApplyPartTypes.None and not (int)ApplyPartTypes.Video and not (int)ApplyPartTypes.MakingDisciplesChairmanTalk)
                                            fullErrorMessage += await GetPartDisplayTextAsync(selectedCLMSchedule, PartTypes.Apply3, schoolIndex, forceRefresh);

                                        if (selectedCLMSchedule.Apply2Type is not (int)ApplyPartTypes.None and not (int)ApplyPartTypes.Video and not (int)ApplyPartTypes.MakingDisciplesChairmanTalk)
                                            fullErrorMessage += await GetPartDisplayTextAsync(selectedCLMSchedule, PartTypes.Apply2, schoolIndex, forceRefresh);

                                        if (selectedCLMSchedule.Apply1Type is not (int)ApplyPartTypes.None and not (int)ApplyPartTypes.Video and not (int)ApplyPartTypes.MakingDisciplesChairmanTalk)
                                            fullErrorMessage += await GetPartDisplayTextAsync(selectedCLMSchedule, PartTypes.Apply1, schoolIndex, forceRefresh);
                                    }

                                    // The Bible reading is requested after the apply parts and
                                    // before their assistants.
                                    if (autoAssignBibleReading)
                                        fullErrorMessage += await GetPartDisplayTextAsync(selectedCLMSchedule, PartTypes.BibleReading, schoolIndex, forceRefresh);

                                    // Assistants need both the school-parts flag and the
                                    // assistants flag, and each apply part's assistant is
                                    // requested only when its Show flag is set.
                                    if (autoAssignSchoolParts && autoAssignSchoolPartsAssistants)
                                    {
                                        if (selectedCLMSchedule.ShowApply1Assistant)
                                            fullErrorMessage += await GetPartDisplayTextAsync(selectedCLMSchedule, PartTypes.Apply1Assistant, schoolIndex, forceRefresh);

                                        if (selectedCLMSchedule.ShowApply2Assistant)
                                            fullErrorMessage += await GetPartDisplayTextAsync(selectedCLMSchedule, PartTypes.Apply2Assistant, schoolIndex, forceRefresh);

                                        if (selectedCLMSchedule.ShowApply3Assistant)
                                            fullErrorMessage += await GetPartDisplayTextAsync(selectedCLMSchedule, PartTypes.Apply3Assistant, schoolIndex, forceRefresh);

                                        if (selectedCLMSchedule.ShowApply4Assistant)
                                            fullErrorMessage += await GetPartDisplayTextAsync(selectedCLMSchedule, PartTypes.Apply4Assistant, schoolIndex, forceRefresh);
                                    }
                                }
                            }
                        }
                    }

                    // A non-null week is logged as Success even when the collected message reports
                    // shortages.
                    DiagnosticLogHelper.Write(selectedCLMSchedule == null ? LogEventKind.Warning : LogEventKind.Success, "Auto Assignment Run", () => new
                    {
                        SelectedCLMScheduleWeek = selectedCLMSchedule?.Date,
                        RevisionWarningMessage = fullErrorMessage
                    });

                    // The dialog is built on the UI thread through the dispatcher, because the
                    // code after an await may run elsewhere. Surrounding whitespace is trimmed
                    // from the collected text before it is shown.
                    if (!string.IsNullOrWhiteSpace(fullErrorMessage) && !suppressDialogs)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            WarningDialog warningDialog = new WarningDialog();
                            warningDialog.DescriptionTextBlock.Text = appContext.ProgramUI.AutoAssignNotEnoughPersonsAvailable;
                            warningDialog.MessageTextBlock.Text = fullErrorMessage.Trim();

                            warningDialog.ShowDialog();
                        });
                    }
                }
                catch (Exception ex)
                {
                    // Any exception during loading or assignment ends the pass. The remaining
                    // parts are not requested, and the error is logged as Failed.
                    DiagnosticLogHelper.Write(LogEventKind.Failed, "Auto Assignment Run", () => new
                    {
                        SelectedCLMScheduleWeek = selectedCLMSchedule?.Date,
                        ExceptionMessage = ex.Message
                    });

                    // The error dialog is shown even when suppressDialogs is true. It receives the
                    // week and this view model as context.
                    Application.Current.Dispatcher.Invoke(new ExceptionReportContext { Error = ex, Context = new ScheduleContext { Schedule = selectedCLMSchedule, ViewModel = this } }.ShowErrorDialog);
                }
            }
            finally
            {
                // Runs after both success and a caught failure, so a later run can start and bound
                // views pick up the new assignments.
                isAutoAssigning = false;
                RaiseAssignmentPropertiesChanged();
            }
        }

        /// <summary>
        /// Command handler. It resets some auto-assign choices, asks the user to confirm in a modal
        /// dialog, and then runs RefreshScheduleAsync with forceRefresh false and suppressDialogs
        /// true, so no shortage warning appears from this path.
        /// </summary>
        private async void AutoAssignParts()
        {
            // A failure while resetting the choices is reported but does not stop the dialog from
            // opening.
            try
            {
                autoAssignAllNonSchoolParts = false;
                autoAssignAllSchoolParts = false;
                ClearChairmanAndPrayerAutoAssign();
                ClearAuxiliaryAutoAssign();
                ClearUnusedAuxiliaryClassrooms();
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(new ExceptionReportContext { Error = ex, Context = new ScheduleContext { Schedule = SelectedCLMSchedule, ViewModel = this } }.ShowErrorDialog);
            }

            SingleButtonDialog autoAssignDialog = new SingleButtonDialog();
            autoAssignDialog.Owner = Application.Current.MainWindow;
            // The dialog binds directly to this view model, so its checkboxes read and write the
            // AutoAssign properties passed below.
            autoAssignDialog.DataContext = this;

            // A closed or cancelled dialog yields false or null, and GetValueOrDefault turns null
            // into false, so the run only starts on an explicit true.
            if (!autoAssignDialog.ShowDialog().GetValueOrDefault())
                return;

            // IsProcessing is raised and commands are asked to re-query CanExecute, so command
            // states are re-evaluated while the pass runs.
            IsProcessing = true;
            CommandManager.InvalidateRequerySuggested();

            try
            {
                // The arguments are read from the properties at this point, after the dialog has
                // closed, so they reflect the user's final choices.
                await RefreshScheduleAsync(
                    SelectedCLMSchedule,
                    AutoAssignMainHall,
                    AutoAssignAuxiliaryClassroom1,
                    AutoAssignAuxiliaryClassroom2,
                    AutoAssignChairman,
                    AutoAssignCongregationBibleStudy,
                    AutoAssignTreasuresTalk,
                    AutoAssignLivingParts,
                    AutoAssignDiggingForSpiritualGems,
                    AutoAssignCBSReader,
                    AutoAssignPrayers,
                    AutoAssignAuxiliaryCounselor,
                    AutoAssignBibleReading,
                    AutoAssignSchoolParts,
                    AutoAssignSchoolPartsAssistants,
                    false,
                    true);
            }
            finally
            {
                // Restored in finally, so command states recover even if RefreshScheduleAsync
                // throws outside its own handler.
                IsProcessing = false;
                CommandManager.InvalidateRequerySuggested();
            }
        }
    }
}
