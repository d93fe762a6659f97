/*
 * Turns user actions on the midweek schedule screen into changes to the selected week's
 * CLMSchedule. These actions are importing meeting data from a stored list or a workbook file,
 * entering it by hand, clearing or resetting it, editing part descriptions and choosing who fills
 * each part. Each command property builds a new RelayCommand on every read, pairing an action with
 * a guard; the guard usually checks SelectedCLMSchedule, and for data-changing actions also
 * ProgramStatus and edit access. Imported data flows through ApplyMeetingData, which creates a
 * schedule if needed, copies the data in with CopyMeetingDataToSchedule and then calls
 * NotifyScheduleChanged. Description edits pass values through SelectedPartTitle and
 * SelectedPartDescription to a modal FramelessDialog and read the description back after it
 * closes.
 */
using MicroMvvm;
using Microsoft.Win32;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    public sealed partial class MidweekScheduleViewModel : ObservableObject
    {
        #region Methods

        /// <summary>
        /// Applies stored meeting data for the week on screen and reports whether any was found, so
        /// RefreshFromMeetingData can still refresh the view when nothing was applied.
        /// </summary>
        private bool ImportFirstMeetingData()
        {
            // Takes the first entry that IsMidweekInSelectedWeek accepts; any later matches for
            // the same week are ignored.
            var meetingData = MidweekMeetingDataList.FirstOrDefault(IsMidweekInSelectedWeek);
            if (meetingData is null)
            {
                // The dialog result is discarded because the message is only informational; the
                // method returns false right after it closes.
                _ = new MessageBoxWindow(appContext.ProgramUI.MidweekMeetingDataNotAvailable) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                return false;
            }

            ApplyMeetingData(meetingData);
            return true;
        }

        /// <summary>
        /// Internal so other code can push one week's data in directly, as the workbook import does
        /// for the week it finds.
        /// </summary>
        internal void ApplyMeetingData(MidweekMeetingData meetingData)
        {
            var schedule = SelectedCLMSchedule;
            // With no schedule for this week yet, a new one is built from the current week and
            // language group and upserted before any meeting data is copied into it.
            if (schedule is null)
            {
                // When no language group is selected, the ID falls back to -2 and the language
                // code to the congregation's. ClearAllParts uses the same -2 fallback to match
                // assignments.
                schedule = new CLMSchedule
                {
                    // Insert new schedule for this week, language group, and program configuration
                    Date = SelectedWeek.Date,
                    LanguageGroupID = SelectedLanguageGroup?.ID ?? -2,
                    LanguageCode = SelectedLanguageGroup?.LanguageCode ?? appContext.Congregation.LanguageCode,
                    SchoolsThisWeek = appContext.CongregationSchedule.UsualSchools,
                    Timestamp = HelperMethods.GetTimestampUtcNow
                };
                // The schedule is stored first, so the copy below and the assignment calls it
                // makes act on a stored schedule.
                appContext.UpsertSchedule(schedule, false);
            }

            // Update schedule with meeting data
            CopyMeetingDataToSchedule(schedule, meetingData);

            // Runs after the copy so the screen reads the updated fields.
            NotifyScheduleChanged();
        }

        /// <summary>
        /// A new RelayCommand is created on each read of the property, so there is no command state
        /// kept between reads.
        /// </summary>
        public ICommand ManuallyEnterMeetingData
        {
            get { return new RelayCommand(EnterMeetingDataManually, CanEnterMeetingData); }
        }

        /// <summary>
        /// Needs both a ProgramStatus other than 0 and Edit access to the Life and Ministry
        /// schedule; the workbook import command uses the same guard.
        /// </summary>
        private bool CanEnterMeetingData()
        {
            // Both conditions must hold; View-only access or a status of 0 disables the command.
            return appContext.RegistrationProcessor.ProgramStatus != 0
                && appContext.UserAccess.ScheduleLifeAndMinistryMeetingAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Marks the week as having meeting data without filling any fields, so the user can type
        /// the parts in.
        /// </summary>
        private void EnterMeetingDataManually()
        {
            var schedule = SelectedCLMSchedule;
            if (schedule is null)
            {
                // Same creation as in ApplyMeetingData, except the language group ID and code are
                // read directly from SelectedLanguageGroup with no fallback.
                schedule = new CLMSchedule
                {
                    // Insert new schedule for this week, language group, and program configuration
                    Date = SelectedWeek.Date,
                    LanguageGroupID = SelectedLanguageGroup.ID,
                    LanguageCode = SelectedLanguageGroup.LanguageCode,
                    SchoolsThisWeek = appContext.CongregationSchedule.UsualSchools,
                    Timestamp = HelperMethods.GetTimestampUtcNow
                };
                appContext.UpsertSchedule(schedule, false);
            }

            // Only this flag changes; song, part and length fields keep whatever values the
            // schedule already had.
            schedule.HasMeetingData = true;

            NotifyScheduleChanged();
        }

        public ICommand ImportMeetingWorkbookEPUB
        {
            // The lambda awaits the import, and the same guard as manual entry decides whether the
            // command is enabled.
            get { return new RelayCommand(async () => await GetMeetingDataFromWorkbookEPUB(), CanEnterMeetingData); }
        }

        /// <summary>
        /// Imports a meeting workbook file named "name_LANGUAGE_yyyyMM"; the meetings are saved for
        /// that language and the one for the week on screen is applied.
        /// </summary>
        private async Task GetMeetingDataFromWorkbookEPUB()
        {
            // The dialog accepts only .epub and .wbz files. The file context is kept so later
            // steps can use the chosen file name and this view model.
            ImportFileContext fileContext = new ImportFileContext { ViewModel = this, FileDialog = new OpenFileDialog { Filter = "Meeting Workbook (*.epub;*.wbz)|*.epub;*.wbz" } };
            // ShowDialog returns a nullable bool, so both false and null count as a cancel.
            if (fileContext.FileDialog.ShowDialog() != true) return;
            // The name without its extension must split on underscores into exactly three parts.
            // For example, part1_EN_part3 gives the language code EN, and a name with a fourth
            // underscore-separated part is rejected.
            string[] fileInfoParts = Path.GetFileNameWithoutExtension(fileContext.FileDialog.FileName).Split('_');
            if (fileInfoParts.Length != 3)
            {
                fileContext.ShowInvalidFilenameError();
                return;
            }
            // The middle part of the file name becomes the language code for the whole import.
            ImportState importState = new ImportState { FileContext = fileContext, LanguageCode = fileInfoParts[1] };
            List<MidweekMeetingData> meetings;
            // IsProcessing stays true while the workbook is read on a worker thread; CanAutoAssign
            // checks it to stop auto-assign from starting during an import.
            IsProcessing = true;
            // The finally block clears IsProcessing even if ImportWorkbook throws; the exception
            // then continues out of this method.
            try
            {
                (importState.Message, meetings) = await Task.Run(importState.ImportWorkbook);
            }
            finally
            {
                IsProcessing = false;
            }
            // An empty result means nothing usable was read, so the import error is shown and
            // nothing is applied or logged.
            if (meetings.Count == 0)
            {
                importState.ShowImportError();
                return;
            }
            // The language list is reloaded before the lookup so it can contain the language that
            // was just imported.
            LoadMidweekLanguages();
            // Picks the language entry that MatchesLanguageCode accepts, or else the first entry
            // in the list.
            AutomaticallyImportMeetingDataLanguage = MidweekMeetingLanguageList.FirstOrDefault(importState.MatchesLanguageCode) ?? MidweekMeetingLanguageList.First();
            // Only the meeting for the week on screen is applied here; the other meetings in the
            // file are not applied to any schedule.
            MidweekMeetingData selectedWeekData = meetings.FirstOrDefault(fileContext.IsForSelectedWeek);
            if (selectedWeekData != null)
            {
                ApplyMeetingData(selectedWeekData);
            }
            // The import log is saved whether or not the file contained the selected week.
            HelperMethods.SaveOpenImportLog(appContext, importState.Message, "Meeting");
        }

        /// <summary>
        /// Update schedule with provided meeting data
        /// </summary>
        /// <param name="midweekMeetingData">Midweek meeting data</param>
        private void CopyMeetingDataToSchedule(CLMSchedule schedule, MidweekMeetingData midweekMeetingData)
        {
            // Overwrites every meeting-data field of the given schedule, then aligns its
            // assignments with the new parts. Callers pass a schedule that is already stored.
            schedule.HasMeetingData = true;
            schedule.Song1 = midweekMeetingData.Song1;
            schedule.Song2 = midweekMeetingData.Song2;
            schedule.Song3 = midweekMeetingData.Song3;
            schedule.TreasuresTalkTheme = midweekMeetingData.TreasuresTalkTheme;
            // Treasures talk and Spiritual Gems lengths are always 10 and the CBS length is always
            // 30, whatever the imported data holds; ResetScheduleFields restores the same values.
            schedule.TreasuresTalkLength = 10;
            schedule.SpiritualGemsDescription = midweekMeetingData.SpiritualGemsDescription;
            schedule.SpiritualGemsLength = 10;
            schedule.BibleReadingDescription = midweekMeetingData.BibleReadingDescription;
            // Part types are stored as their integer value; the person pickers below compare these
            // integers against 5 and 13.
            schedule.Apply1Type = (int)midweekMeetingData.Apply1Type;
            schedule.Apply1Title = midweekMeetingData.Apply1Title;
            schedule.Apply1Description = midweekMeetingData.Apply1Description;
            schedule.Apply1Length = midweekMeetingData.Apply1Length;
            schedule.Apply2Type = (int)midweekMeetingData.Apply2Type;
            schedule.Apply2Title = midweekMeetingData.Apply2Title;
            schedule.Apply2Description = midweekMeetingData.Apply2Description;
            schedule.Apply2Length = midweekMeetingData.Apply2Length;
            schedule.Apply3Type = (int)midweekMeetingData.Apply3Type;
            schedule.Apply3Title = midweekMeetingData.Apply3Title;
            schedule.Apply3Description = midweekMeetingData.Apply3Description;
            schedule.Apply3Length = midweekMeetingData.Apply3Length;
            schedule.Apply4Type = (int)midweekMeetingData.Apply4Type;
            schedule.Apply4Title = midweekMeetingData.Apply4Title;
            schedule.Apply4Description = midweekMeetingData.Apply4Description;
            schedule.Apply4Length = midweekMeetingData.Apply4Length;
            schedule.Living1Theme = midweekMeetingData.Living1Theme;
            schedule.Living1Description = midweekMeetingData.Living1Description;
            schedule.Living1Length = midweekMeetingData.Living1Length;
            // Type 2 is chosen when the part has no theme, no description (blank or whitespace)
            // and a length of 0 or less. Otherwise the type is 1 unless Living1LocalNeeds is
            // false, which gives 0. For example, a theme of " ", an empty description and length 0
            // give 2, while a theme with LocalNeeds false gives 0.
            schedule.Living1Type = string.IsNullOrWhiteSpace(midweekMeetingData.Living1Theme)
                && string.IsNullOrWhiteSpace(midweekMeetingData.Living1Description)
                && midweekMeetingData.Living1Length <= 0 ?
                2 : midweekMeetingData.Living1LocalNeeds != false ?
                1
                : 0;
            schedule.Living2Theme = midweekMeetingData.Living2Theme;
            schedule.Living2Description = midweekMeetingData.Living2Description;
            schedule.Living2Length = midweekMeetingData.Living2Length;
            // Same three-way rule as Living1, applied to the second Living part.
            schedule.Living2Type = string.IsNullOrWhiteSpace(midweekMeetingData.Living2Theme)
                && string.IsNullOrWhiteSpace(midweekMeetingData.Living2Description)
                && midweekMeetingData.Living2Length <= 0 ?
                2 : midweekMeetingData.Living2LocalNeeds != false ?
                1
                : 0;
            // The third Living part is always set to type 2, and none of its theme, description or
            // length fields are copied.
            schedule.Living3Type = 2;
            schedule.CBSPartNumber = midweekMeetingData.CBSPartNumber;
            schedule.CBSDescription = midweekMeetingData.CBSDescription;
            schedule.CBSLength = 30;

            // Assignments are updated only after all schedule fields are set, so the update sees
            // the new part types and lengths.
            UpdateApplyAssignments(appContext, schedule);

            // Every assignment that GetUnassignedAssignments returns for PartTypes.Unknown is
            // deleted by ID, after UpdateApplyAssignments has run.
            foreach (var clmAssignment in GetUnassignedAssignments(appContext, schedule, PartTypes.Unknown))
            {
                appContext.DeleteCLMAssignment(clmAssignment.ID);
            }
        }

        /// <summary>
        /// The execute method AutoAssignParts is declared elsewhere in this class.
        /// </summary>
        public ICommand AutoAssign
        {
            get { return new RelayCommand(AutoAssignParts, CanAutoAssign); }
        }

        /// <summary>
        /// Beyond the running-state checks, a schedule must be selected and the same status and
        /// Edit-access rules as data entry must hold.
        /// </summary>
        private bool CanAutoAssign()
        {
            // Auto-assign is also blocked while processing is running and while isAutoAssigning is set, so it
            // cannot start twice.
            return !IsProcessing
            && !isAutoAssigning
            && SelectedCLMSchedule is not null
            && appContext.RegistrationProcessor.ProgramStatus != 0
            && appContext.UserAccess.ScheduleLifeAndMinistryMeetingAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Deletes all assignments for the selected week and language group after a confirmation;
        /// the schedule's own meeting fields are left as they are.
        /// </summary>
        public ICommand ClearAll
        {
            get { return new RelayCommand(ClearAllParts, CanClearAll); }
        }

        /// <summary>
        /// The selected-schedule check here is what lets ClearAllParts read
        /// SelectedCLMSchedule.Date without a null check.
        /// </summary>
        private bool CanClearAll()
        {
            return SelectedCLMSchedule is not null
            && appContext.RegistrationProcessor.ProgramStatus != 0
            && appContext.UserAccess.ScheduleLifeAndMinistryMeetingAccess == ViewAccessTypes.Edit;
        }

        private void ClearAllParts()
        {
            // Only a result of true continues; closing the dialog any other way leaves all data in
            // place.
            var dialogResult = new MessageDialog5(appContext.ProgramUI.WarningPermanentlyDeleteData, appContext.ProgramUI.AreYouAbsolutelySure)
            { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            if (dialogResult != true) return;

            // Assignments are matched on the calendar date (time ignored) and on the language
            // group ID, with -2 when no group is selected. ToList takes a fixed snapshot, so the
            // loop does not enumerate a live query while assignments are being deleted.
            var items = appContext.CLMAssignmentsList.Where(_ => _.Date.Date == SelectedCLMSchedule.Date.Date && _.LanguageGroupID == (SelectedLanguageGroup?.ID ?? -2)).ToList();
            foreach (var item in items)
            {
                appContext.DeleteCLMAssignment(item.ID);
            }
            // Raised once after all deletions instead of once per deletion.
            RaiseAssignmentPropertiesChanged();
        }

        public ICommand RefreshMeetingData
        {
            // Enabled only when deleting is allowed and CanImportMeetingData also returns true,
            // since the refresh does both.
            get { return new RelayCommand(RefreshFromMeetingData, () => { return CanDeleteMeetingData() && CanImportMeetingData(); }); }
        }

        /// <summary>
        /// Empties the schedule's meeting fields, then imports the stored meeting data for the week
        /// again.
        /// </summary>
        private void RefreshFromMeetingData()
        {
            var dialogResult = new MessageDialog5(appContext.ProgramUI.WarningPermanentlyDeleteData, appContext.ProgramUI.AreYouAbsolutelySure)
            { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            if (dialogResult != true) return;

            // Fields are reset before the import, so a week with no stored data ends up empty
            // rather than keeping its old data.
            ResetScheduleFields();
            // ApplyMeetingData notifies on success; on failure the reset fields still need a
            // notification, which the next line sends.
            if (!ImportFirstMeetingData())
            {
                NotifyScheduleChanged();
            }
        }

        public ICommand DeleteMeetingData
        {
            get { return new RelayCommand(DeleteMeetingDataRecord, CanDeleteMeetingData); }
        }

        /// <summary>
        /// The selected-schedule check protects ResetScheduleFields, which reads
        /// SelectedCLMSchedule with no null check; both the delete and refresh commands depend on
        /// it.
        /// </summary>
        private bool CanDeleteMeetingData()
        {
            return SelectedCLMSchedule is not null
            && appContext.RegistrationProcessor.ProgramStatus != 0
            && appContext.UserAccess.ScheduleLifeAndMinistryMeetingAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// After confirmation, resets the schedule's meeting fields but keeps the schedule itself
        /// and its assignments.
        /// </summary>
        private void DeleteMeetingDataRecord()
        {
            var dialogResult = new MessageDialog5(appContext.ProgramUI.WarningPermanentlyDeleteData, appContext.ProgramUI.AreYouAbsolutelySure)
            { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            if (dialogResult != true) return;

            ResetScheduleFields();
            NotifyScheduleChanged();
        }

        /// <summary>
        /// Requires SelectedCLMSchedule to be non-null. The enable checks of DeleteMeetingData and
        /// RefreshMeetingData ensure this for both callers.
        /// </summary>
        private void ResetScheduleFields()
        {
            SelectedCLMSchedule.HasMeetingData = false;
            // Songs are set to null rather than to a number, so the schedule stores no song.
            SelectedCLMSchedule.Song1 = null;
            SelectedCLMSchedule.Song2 = null;
            SelectedCLMSchedule.Song3 = null;
            SelectedCLMSchedule.TreasuresTalkTheme = string.Empty;
            // The fixed lengths 10, 10 and 30 match what CopyMeetingDataToSchedule writes, so a
            // reset schedule shows the same timings as an imported one.
            SelectedCLMSchedule.TreasuresTalkLength = 10;
            SelectedCLMSchedule.SpiritualGemsDescription = string.Empty;
            SelectedCLMSchedule.SpiritualGemsLength = 10;
            SelectedCLMSchedule.BibleReadingDescription = string.Empty;
            SelectedCLMSchedule.Apply1Type = 0;
            SelectedCLMSchedule.Apply1Title = string.Empty;
            SelectedCLMSchedule.Apply1Description = string.Empty;
            SelectedCLMSchedule.Apply1Length = 0;
            SelectedCLMSchedule.Apply2Type = 0;
            SelectedCLMSchedule.Apply2Title = string.Empty;
            SelectedCLMSchedule.Apply2Description = string.Empty;
            SelectedCLMSchedule.Apply2Length = 0;
            SelectedCLMSchedule.Apply3Type = 0;
            SelectedCLMSchedule.Apply3Title = string.Empty;
            SelectedCLMSchedule.Apply3Description = string.Empty;
            SelectedCLMSchedule.Apply3Length = 0;
            SelectedCLMSchedule.Apply4Type = 0;
            SelectedCLMSchedule.Apply4Title = string.Empty;
            SelectedCLMSchedule.Apply4Description = string.Empty;
            SelectedCLMSchedule.Apply4Length = 0;
            SelectedCLMSchedule.Living1Theme = string.Empty;
            SelectedCLMSchedule.Living1Length = 0;
            SelectedCLMSchedule.Living1Type = 0;
            SelectedCLMSchedule.Living2Theme = string.Empty;
            SelectedCLMSchedule.Living2Length = 0;
            SelectedCLMSchedule.Living2Type = 0;
            SelectedCLMSchedule.CBSDescription = string.Empty;
            // Living descriptions, the Living3 part and CBSPartNumber are not touched by this
            // reset.
            SelectedCLMSchedule.CBSLength = 30;
        }

        /// <summary>
        /// The chairman notes edit passes true to FramelessDialog, while every part-description
        /// edit passes false.
        /// </summary>
        public ICommand EditChairmanNotes
        {
            get { return new RelayCommand(EditChairmanNotesText, CanEditChairmanNotes); }
        }

        private bool CanEditChairmanNotes()
        {
            return SelectedCLMSchedule is not null;
        }

        /// <summary>
        /// Fills the shared title and description properties, opens the modal dialog bound to this
        /// view model, and then copies the description back to the schedule.
        /// </summary>
        private void EditChairmanNotesText()
        {
            SelectedPartTitle = appContext.ProgramUI.ChairmanNotes;
            SelectedPartDescription = SelectedCLMSchedule.ChairmanNotes;
            // ShowDialog blocks until the dialog closes; its result is ignored.
            _ = new FramelessDialog(true) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            // The text is written back even if the dialog was cancelled, so it keeps any edits
            // left in SelectedPartDescription.
            SelectedCLMSchedule.ChairmanNotes = SelectedPartDescription;
        }

        public ICommand EditDescriptionSpiritualGems
        {
            get { return new RelayCommand(EditSpiritualGemsDescription, CanEditSpiritualGems); }
        }

        private bool CanEditSpiritualGems()
        {
            return SelectedCLMSchedule is not null;
        }

        /// <summary>
        /// Same pattern as the chairman notes edit, using the Spiritual Gems label as the title.
        /// </summary>
        private void EditSpiritualGemsDescription()
        {
            SelectedPartTitle = appContext.ProgramUI.SpiritualGems;
            SelectedPartDescription = SelectedCLMSchedule.SpiritualGemsDescription;
            _ = new FramelessDialog(false) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            SelectedCLMSchedule.SpiritualGemsDescription = SelectedPartDescription;
        }

        /// <summary>
        /// The enable check is written inline; it only requires a selected schedule.
        /// </summary>
        public ICommand EditDescriptionBibleReading
        {
            get { return new RelayCommand(EditBibleReadingDescription, () => { return SelectedCLMSchedule is not null; }); }
        }

        private void EditBibleReadingDescription()
        {
            SelectedPartTitle = appContext.ProgramUI.BibleReading;
            SelectedPartDescription = SelectedCLMSchedule.BibleReadingDescription;
            _ = new FramelessDialog(false) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            SelectedCLMSchedule.BibleReadingDescription = SelectedPartDescription;
        }

        public ICommand EditDescriptionApply1
        {
            get { return new RelayCommand(EditApply1Description, CanEditApply1Description); }
        }

        private bool CanEditApply1Description()
        {
            return SelectedCLMSchedule is not null;
        }

        private void EditApply1Description()
        {
            // The title comes from UiLabelResolver, which receives the part's stored integer type
            // cast back to ApplyPartTypes, so the dialog shows that type's label.
            SelectedPartTitle = UiLabelResolver.GetApplyPartLabel(appContext.ProgramUI, (ApplyPartTypes)SelectedCLMSchedule.Apply1Type, String.Empty);
            SelectedPartDescription = SelectedCLMSchedule.Apply1Description;
            _ = new FramelessDialog(false) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            SelectedCLMSchedule.Apply1Description = SelectedPartDescription;
        }

        public ICommand EditDescriptionApply2
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        // Apply parts 2 to 4 use the same edit-and-copy-back sequence as part 1,
                        // written inline in the command.
                        SelectedPartTitle = UiLabelResolver.GetApplyPartLabel(appContext.ProgramUI, (ApplyPartTypes)SelectedCLMSchedule.Apply2Type, String.Empty);
                        SelectedPartDescription = SelectedCLMSchedule.Apply2Description;
                        _ = new FramelessDialog(false) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                        SelectedCLMSchedule.Apply2Description = SelectedPartDescription;
                    }, CanEditApply2Description);
            }
        }

        private bool CanEditApply2Description()
        {
            return SelectedCLMSchedule is not null;
        }

        public ICommand EditDescriptionApply3
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        SelectedPartTitle = UiLabelResolver.GetApplyPartLabel(appContext.ProgramUI, (ApplyPartTypes)SelectedCLMSchedule.Apply3Type, String.Empty);
                        SelectedPartDescription = SelectedCLMSchedule.Apply3Description;
                        _ = new FramelessDialog(false) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                        SelectedCLMSchedule.Apply3Description = SelectedPartDescription;
                    }, CanEditApply3Description);
            }
        }

        private bool CanEditApply3Description()
        {
            return SelectedCLMSchedule is not null;
        }

        public ICommand EditDescriptionApply4
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        SelectedPartTitle = UiLabelResolver.GetApplyPartLabel(appContext.ProgramUI, (ApplyPartTypes)SelectedCLMSchedule.Apply4Type, String.Empty);
                        SelectedPartDescription = SelectedCLMSchedule.Apply4Description;
                        _ = new FramelessDialog(false) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                        SelectedCLMSchedule.Apply4Description = SelectedPartDescription;
                    }, CanEditApply4Description);
            }
        }

        private bool CanEditApply4Description()
        {
            return SelectedCLMSchedule is not null;
        }

        public ICommand EditDescriptionLiving1
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        // Living parts use the schedule's own theme text as the dialog title
                        // rather than a fixed label.
                        SelectedPartTitle = SelectedCLMSchedule.Living1Theme;
                        SelectedPartDescription = SelectedCLMSchedule.Living1Description;
                        _ = new FramelessDialog(false) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                        SelectedCLMSchedule.Living1Description = SelectedPartDescription;
                    }, CanEditLiving1Description);
            }
        }

        private bool CanEditLiving1Description()
        {
            return SelectedCLMSchedule is not null;
        }

        public ICommand EditDescriptionLiving2
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        SelectedPartTitle = SelectedCLMSchedule.Living2Theme;
                        SelectedPartDescription = SelectedCLMSchedule.Living2Description;
                        _ = new FramelessDialog(false) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                        SelectedCLMSchedule.Living2Description = SelectedPartDescription;
                    }, CanEditLiving2Description);
            }
        }

        private bool CanEditLiving2Description()
        {
            return SelectedCLMSchedule is not null;
        }

        public ICommand EditDescriptionLiving3
        {
            get { return new RelayCommand(EditLiving3Description, CanEditLiving3Description); }
        }

        private bool CanEditLiving3Description()
        {
            return SelectedCLMSchedule is not null;
        }

        private void EditLiving3Description()
        {
            // Living3 is edited the same way as the other Living parts, even though an import
            // always sets its type to 2.
            SelectedPartTitle = SelectedCLMSchedule.Living3Theme;
            SelectedPartDescription = SelectedCLMSchedule.Living3Description;
            _ = new FramelessDialog(false) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            SelectedCLMSchedule.Living3Description = SelectedPartDescription;
        }

        /// <summary>
        /// Switches the displayed school; each of the three school commands is disabled while its
        /// own school is already selected.
        /// </summary>
        public ICommand SelectSchoolMain
        {
            get { return new RelayCommand(SetSchoolMain, CanSelectSchoolMain); }
        }

        private bool CanSelectSchoolMain()
        {
            // Comparing against the current value disables the button for the school already
            // shown.
            return SelectedCLMSchool != HallSites.Main;
        }

        private void SetSchoolMain()
        {
            SelectedCLMSchool = HallSites.Main;
        }

        public ICommand SelectSchoolAuxiliary1
        {
            get { return new RelayCommand(SetSchoolAuxiliary1, () => SelectedCLMSchool != HallSites.Auxiliary1); }
        }

        private void SetSchoolAuxiliary1()
        {
            SelectedCLMSchool = HallSites.Auxiliary1;
        }

        public ICommand SelectSchoolAuxiliary2
        {
            // The execute lambda assigns SelectedCLMSchool directly, with no helper method.
            get { return new RelayCommand(() => SelectedCLMSchool = HallSites.Auxiliary2, CanSelectSchoolAuxiliary2); }
        }

        private bool CanSelectSchoolAuxiliary2()
        {
            return SelectedCLMSchool != HallSites.Auxiliary2;
        }

        /// <summary>
        /// Every person-selection command passes a PartTypes value to SelectPartType, which chooses
        /// the part whose person will be picked.
        /// </summary>
        public ICommand SelectChairmanPerson
        {
            // Most of these commands are enabled only while a schedule is selected.
            get { return new RelayCommand(() => SelectPartType(PartTypes.Chairman), CanPickChairmanPerson); }
        }

        private bool CanPickChairmanPerson()
        {
            return SelectedCLMSchedule is not null;
        }

        public ICommand SelectOpeningPrayerPerson
        {
            get { return new RelayCommand(PickOpeningPrayerPerson, CanPickOpeningPrayerPerson); }
        }

        private bool CanPickOpeningPrayerPerson()
        {
            return SelectedCLMSchedule is not null;
        }

        private void PickOpeningPrayerPerson()
        {
            SelectPartType(PartTypes.OpeningPrayer);
        }

        public ICommand SelectClosingPrayerPerson
        {
            get { return new RelayCommand(PickClosingPrayerPerson, CanPickClosingPrayerPerson); }
        }

        private bool CanPickClosingPrayerPerson()
        {
            return SelectedCLMSchedule is not null;
        }

        private void PickClosingPrayerPerson()
        {
            SelectPartType(PartTypes.ClosingPrayer);
        }

        public ICommand SelectTreasuresTalkPerson
        {
            get { return new RelayCommand(() => SelectPartType(PartTypes.TreasuresTalk), CanPickTreasuresTalkPerson); }
        }

        private bool CanPickTreasuresTalkPerson()
        {
            return SelectedCLMSchedule is not null;
        }

        public ICommand SelectDiggingTalkPerson
        {
            get { return new RelayCommand(() => SelectPartType(PartTypes.SpiritualGems), CanPickDiggingTalkPerson); }
        }

        private bool CanPickDiggingTalkPerson()
        {
            return SelectedCLMSchedule is not null;
        }

        public ICommand SelectLiving1Person
        {
            get { return new RelayCommand(() => SelectPartType(PartTypes.Living1), CanPickLiving1Person); }
        }

        private bool CanPickLiving1Person()
        {
            return SelectedCLMSchedule is not null;
        }

        public ICommand SelectLiving2Person
        {
            get { return new RelayCommand(PickLiving2Person, CanPickLiving2Person); }
        }

        private bool CanPickLiving2Person()
        {
            return SelectedCLMSchedule is not null;
        }

        private void PickLiving2Person()
        {
            SelectPartType(PartTypes.Living2);
        }

        public ICommand SelectLiving3Person
        {
            get { return new RelayCommand(PickLiving3Person, () => { return SelectedCLMSchedule is not null; }); }
        }

        private void PickLiving3Person()
        {
            SelectPartType(PartTypes.Living3);
        }

        public ICommand SelectCBSPerson
        {
            get { return new RelayCommand(PickCBSPerson, () => { return SelectedCLMSchedule is not null; }); }
        }

        private void PickCBSPerson()
        {
            SelectPartType(PartTypes.CBS);
        }

        public ICommand SelectCBSReaderPerson
        {
            get { return new RelayCommand(PickCBSReaderPerson, CanPickCBSReaderPerson); }
        }

        private bool CanPickCBSReaderPerson()
        {
            return SelectedCLMSchedule is not null;
        }

        private void PickCBSReaderPerson()
        {
            SelectPartType(PartTypes.CBSReader);
        }

        public ICommand SelectBibleReadingPerson
        {
            get { return new RelayCommand(() => SelectPartType(PartTypes.BibleReading), CanPickBibleReadingPerson); }
        }

        /// <summary>
        /// Returns true in every case, so this command is enabled even with no schedule selected.
        /// </summary>
        private bool CanPickBibleReadingPerson()
        {
            return true;
        }

        public ICommand SelectApply1Person
        {
            // Picking a person is disabled when the part's stored type is 5 or 13. The same check
            // applies to all four Apply parts, while their assistant pickers only need a schedule.
            get { return new RelayCommand(PickApply1Person, () => { return SelectedCLMSchedule is not null && SelectedCLMSchedule.Apply1Type != 5 && SelectedCLMSchedule.Apply1Type != 13; }); }
        }

        private void PickApply1Person()
        {
            SelectPartType(PartTypes.Apply1);
        }

        public ICommand SelectApply2Person
        {
            get { return new RelayCommand(PickApply2Person, CanPickApply2Person); }
        }

        private bool CanPickApply2Person()
        {
            return SelectedCLMSchedule is not null && SelectedCLMSchedule.Apply2Type != 5 && SelectedCLMSchedule.Apply2Type != 13;
        }

        private void PickApply2Person()
        {
            SelectPartType(PartTypes.Apply2);
        }

        public ICommand SelectApply3Person
        {
            get { return new RelayCommand(() => SelectPartType(PartTypes.Apply3), CanPickApply3Person); }
        }

        private bool CanPickApply3Person()
        {
            return SelectedCLMSchedule is not null && SelectedCLMSchedule.Apply3Type != 5 && SelectedCLMSchedule.Apply3Type != 13;
        }

        public ICommand SelectApply4Person
        {
            get { return new RelayCommand(PickApply4Person, CanPickApply4Person); }
        }

        private bool CanPickApply4Person()
        {
            return SelectedCLMSchedule is not null && SelectedCLMSchedule.Apply4Type != 5 && SelectedCLMSchedule.Apply4Type != 13;
        }

        private void PickApply4Person()
        {
            SelectPartType(PartTypes.Apply4);
        }

        public ICommand SelectApply1AssistPerson
        {
            get { return new RelayCommand(PickApply1AssistPerson, () => { return SelectedCLMSchedule is not null; }); }
        }

        private void PickApply1AssistPerson()
        {
            SelectPartType(PartTypes.Apply1Assistant);
        }

        public ICommand SelectApply2AssistPerson
        {
            get { return new RelayCommand(PickApply2AssistPerson, CanPickApply2AssistPerson); }
        }

        private bool CanPickApply2AssistPerson()
        {
            return SelectedCLMSchedule is not null;
        }

        private void PickApply2AssistPerson()
        {
            SelectPartType(PartTypes.Apply2Assistant);
        }

        public ICommand SelectApply3AssistPerson
        {
            get { return new RelayCommand(() => SelectPartType(PartTypes.Apply3Assistant), CanPickApply3AssistPerson); }
        }

        private bool CanPickApply3AssistPerson()
        {
            return SelectedCLMSchedule is not null;
        }

        public ICommand SelectApply4AssistPerson
        {
            get { return new RelayCommand(PickApply4AssistPerson, CanPickApply4AssistPerson); }
        }

        private bool CanPickApply4AssistPerson()
        {
            return SelectedCLMSchedule is not null;
        }

        private void PickApply4AssistPerson()
        {
            SelectPartType(PartTypes.Apply4Assistant);
        }

        public ICommand SelectAuxiliaryCounselorPerson
        {
            // Enabled only when the week has more than one school.
            get { return new RelayCommand(() => SelectPartType(PartTypes.AuxiliaryClassroomCounselor), () => SelectedCLMSchedule is not null && SelectedCLMSchedule.SchoolsThisWeek > 1); }
        }

        public ICommand ClearPerson
        {
            // Clearing sets SelectedCLMPersonItem to null, but whether the command is enabled
            // depends on SelectedPerson.
            get { return new RelayCommand(() => SelectedCLMPersonItem = null, CanClearPerson); }
        }

        private bool CanClearPerson()
        {
            return SelectedPerson is not null;
        }

        #endregion

        #region Functions

        /// <summary>
        /// Its enable check, CanAddSchool, is declared elsewhere in this class.
        /// </summary>
        public ICommand AddSchool
        {
            // Increments the school count and then selects the HallSites value equal to the new
            // count minus one. For example, going from 1 to 2 schools selects the member whose
            // value is 1.
            get { return new RelayCommand(() => { SelectedCLMSchedule.SchoolsThisWeek++; SelectedCLMSchool = (HallSites)(SelectedCLMSchedule.SchoolsThisWeek - 1); }, CanAddSchool); }
        }

        #endregion
    }
}
