/*
 * Manages the midweek schedule's schools, local-needs choices and workbook import for the selected
 * week. RelayCommand objects are created anew on each property read, and their can-execute
 * predicates check the selected schedule and the user's edit access. The three local-needs
 * commands share SelectedLocalNeed with a modal that gets this view model as its DataContext. When
 * the modal closes with a true result, the value left in SelectedLocalNeed is written to the
 * schedule as an ID. The import checks the file name, may ask the user to confirm, runs the
 * importer on a background task, then refreshes the languages and applies the data for the
 * selected week.
 */
using MicroMvvm;
using Microsoft.Win32;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    public sealed partial class MidweekScheduleViewModel : ObservableObject
    {
        /// <summary>
        /// A school can be added only while the week has fewer than three, so from 1 or 2. The
        /// program status must also not be Expired, and the user needs Edit access.
        /// </summary>
        private bool CanAddSchool()
        {
            return HasSelectedCLMSchedule && SelectedCLMSchedule.SchoolsThisWeek < 3 && appContext.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && appContext.UserAccess.ScheduleLifeAndMinistryMeetingAccess == ViewAccessTypes.Edit;
        }

        public ICommand RemoveSchool
        {
            get
            {
                // Enabled only when more than one school exists and the selected school is the
                // last one. For example, with SchoolsThisWeek = 3 the selection must be
                // (HallSites)2, because the enum value is the school count minus one.
                return new RelayCommand(RemoveLastSchool, () => HasSelectedCLMSchedule && SelectedCLMSchedule.SchoolsThisWeek > 1 && SelectedCLMSchool == (HallSites)(SelectedCLMSchedule.SchoolsThisWeek - 1) && appContext.UserAccess.ScheduleLifeAndMinistryMeetingAccess == ViewAccessTypes.Edit);
            }
        }

        /// <summary>
        /// Asks for confirmation, then deletes every assignment on the schedule's date whose School
        /// equals SchoolsThisWeek, which is the highest-numbered school, and lowers the count by
        /// one.
        /// </summary>
        private void RemoveLastSchool()
        {
            var removeModal = new MessageDialog5(appContext.ProgramUI.WarningPermanentlyDeleteData, appContext.ProgramUI.AreYouAbsolutelySure)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            var removeModalResult = removeModal.ShowDialog();

            // A null dialog result, where the window closed without a choice, counts as a refusal.
            if (removeModalResult.GetValueOrDefault())
            {
                // When no language group is selected, -2 is used as the group ID to match. ToList
                // fixes the set of matches before any deletion runs.
                var remove = appContext.CLMAssignmentsList.Where(a => (a.Date.Date == SelectedCLMSchedule.Date.Date) && a.School == SelectedCLMSchedule.SchoolsThisWeek && (a.LanguageGroupID == (SelectedLanguageGroup?.ID ?? -2))).ToList();
                foreach (var r in remove)
                {
                    appContext.DeleteCLMAssignment(r.ID);
                }
                // The count has to drop before the selection is recomputed. For example, going
                // from 3 schools to 2 moves the selection to (HallSites)1, the new last school.
                SelectedCLMSchedule.SchoolsThisWeek--;
                SelectedCLMSchool = (HallSites)(SelectedCLMSchedule.SchoolsThisWeek - 1);
            }
        }

        public ICommand SelectLiving1LocalNeeds
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Preselects the part's current local need. An ID of 0, or one not found in
                    // the list, gives null.
                    SelectedLocalNeed = appContext.LocalNeedsList.FirstOrDefault(a => a.ID == SelectedCLMSchedule.Living1LocalNeedsID);
                    LocalNeedsModal objectEditorWindow = new()
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this,
                    };
                    var result = objectEditorWindow.ShowDialog();
                    // Nothing changes unless the modal returns true.
                    if (result.GetValueOrDefault())
                    {
                        if (SelectedLocalNeed is not null)
                        {
                            SelectedCLMSchedule.Living1LocalNeedsID = SelectedLocalNeed.ID;
                        }
                        else
                        {
                            // 0 records that no local need is set for this part.
                            SelectedCLMSchedule.Living1LocalNeedsID = 0;
                        }
                        // Raised after the ID is stored, so the bindings read the final selection.
                        RaisePropertyChanged(nameof(SelectedLocalNeed));
                    }
                }, CanSelectLiving1LocalNeeds);
            }
        }
        private bool CanSelectLiving1LocalNeeds()
        {
            return SelectedCLMSchedule is not null && appContext.UserAccess.ScheduleLifeAndMinistryMeetingAccess == ViewAccessTypes.Edit;
        }
        public ICommand SelectLiving2LocalNeeds
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Same flow as the Living1 command, but reads and writes Living2LocalNeedsID.
                    SelectedLocalNeed = appContext.LocalNeedsList.FirstOrDefault(a => a.ID == SelectedCLMSchedule.Living2LocalNeedsID);
                    LocalNeedsModal objectEditorWindow = new()
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this,
                    };
                    var result = objectEditorWindow.ShowDialog();
                    if (result.GetValueOrDefault())
                    {
                        if (SelectedLocalNeed is not null)
                        {
                            SelectedCLMSchedule.Living2LocalNeedsID = SelectedLocalNeed.ID;
                        }
                        else
                        {
                            SelectedCLMSchedule.Living2LocalNeedsID = 0;
                        }
                        RaisePropertyChanged(nameof(SelectedLocalNeed));
                    }
                }, CanSelectLiving2LocalNeeds);
            }
        }
        private bool CanSelectLiving2LocalNeeds()
        {
            return SelectedCLMSchedule is not null && appContext.UserAccess.ScheduleLifeAndMinistryMeetingAccess == ViewAccessTypes.Edit;
        }
        public ICommand SelectLiving3LocalNeeds
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Same flow again for Living3LocalNeedsID. Its can-execute check is written
                    // inline but tests the same conditions as the other two.
                    SelectedLocalNeed = appContext.LocalNeedsList.FirstOrDefault(a => a.ID == SelectedCLMSchedule.Living3LocalNeedsID);
                    LocalNeedsModal objectEditorWindow = new()
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this,
                    };
                    var result = objectEditorWindow.ShowDialog();
                    if (result.GetValueOrDefault())
                    {
                        if (SelectedLocalNeed is not null)
                        {
                            SelectedCLMSchedule.Living3LocalNeedsID = SelectedLocalNeed.ID;
                        }
                        else
                        {
                            SelectedCLMSchedule.Living3LocalNeedsID = 0;
                        }
                        RaisePropertyChanged(nameof(SelectedLocalNeed));
                    }
                }, () => SelectedCLMSchedule is not null && appContext.UserAccess.ScheduleLifeAndMinistryMeetingAccess == ViewAccessTypes.Edit);
            }
        }

        public ICommand ClearSelectedLocalNeed
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // This only clears the shared selection. A schedule ID changes only when a
                    // local-needs modal later closes with true.
                    SelectedLocalNeed = null;
                }, () => SelectedLocalNeed is not null);
            }
        }

        public ICommand NavigateToWOL
        {
            get
            {
                return new RelayCommand(() =>
                {
                    try
                    {
                        // The address is WOLAddress followed by year/month/day without zero
                        // padding, so 5 March 2024 becomes …2024/3/5.
                        Process.Start(appContext.CongregationLanguage.WOLAddress
                            + SelectedCLMSchedule.Date.Year.ToString() + "/"
                            + (SelectedCLMSchedule.Date.Month).ToString() + "/"
                            + (SelectedCLMSchedule.Date.Day).ToString());
                    }
                    catch (Exception)
                    {
                        // If starting the address directly throws, the same address is passed to
                        // explorer.exe as an argument. A second failure shows a message dialog
                        // instead.
                        try
                        {
                            Process.Start("explorer.exe", appContext.CongregationLanguage.WOLAddress
                                + SelectedCLMSchedule.Date.Year.ToString() + "/"
                                + (SelectedCLMSchedule.Date.Month).ToString() + "/"
                                + (SelectedCLMSchedule.Date.Day).ToString());
                        }
                        catch (Exception)
                        {
                            var computerCannotOpenLinkModal = new MessageDialog(appContext.ProgramUI.ComputerCannotOpenLink
                        + Environment.NewLine
                        + Environment.NewLine
                        + Environment.NewLine,
                    string.Empty)
                            {
                                Owner = Application.Current.MainWindow,
                                DataContext = this
                            };
                            computerCannotOpenLinkModal.ShowDialog();
                        }
                    }
                });
            }
        }

        private bool MatchesCongregationLanguage(LanguageInfo a)
        {
            return a.Code == appContext.Congregation.LanguageCode;
        }

        private bool IsMeetingInSelectedWeek(MidweekMeetingData a)
        {
            // Both sides compare only the date part, so any time of day on either value is
            // ignored.
            return a.Date.Date == SelectedWeek.Date;
        }

        private bool IsSchool1AttendanceGroup(FieldServiceGroup a)
        {
            return a.ID == SelectedCLMSchedule.School1AttendanceGroupID;
        }

        private bool MatchesSelectedCLMPerson(Person a)
        {
            // Calls MatchesPersonIDOrID on the candidate person with the selected item's PersonID.
            return a.MatchesPersonIDOrID(SelectedCLMPersonItem.PersonID);
        }

        private bool MatchesSelectedPerson(CLMAssignment a)
        {
            // The direction is reversed here: the selected person is tested against the
            // assignment's PersonID.
            return SelectedPerson.MatchesPersonIDOrID(a.PersonID);
        }

        private bool IsSameScheduleAssignment(CLMAssignment a)
        {
            return a.Date.Date == SelectedCLMSchedule.Date.Date && a.LanguageGroupID == SelectedCLMSchedule.LanguageGroupID;
        }

        private bool IsLiving1Assignment(CLMAssignment a)
        {
            // Matches on date, language group and part type, so each Living helper selects only
            // its own part.
            return a.Date.Date == SelectedCLMSchedule.Date.Date && a.LanguageGroupID == SelectedCLMSchedule.LanguageGroupID && a.PartType == PartTypes.Living1;
        }

        private bool IsLiving2Assignment(CLMAssignment a)
        {
            return a.Date.Date == SelectedCLMSchedule.Date.Date && a.LanguageGroupID == SelectedCLMSchedule.LanguageGroupID && a.PartType == PartTypes.Living2;
        }

        private bool IsLiving3Assignment(CLMAssignment a)
        {
            return a.Date.Date == SelectedCLMSchedule.Date.Date && a.LanguageGroupID == SelectedCLMSchedule.LanguageGroupID && a.PartType == PartTypes.Living3;
        }

        private bool IsRecentNonStandardSchedule(CLMSchedule a)
        {
            // Matches schedules dated from seven days ago onward, with language group -2, whose
            // school count differs from the congregation's usual number.
            return a.Date.Date >= DateTime.Now.AddDays(-7).Date && a.LanguageGroupID == -2 && a.SchoolsThisWeek != appContext.CongregationSchedule.UsualSchools;
        }

        private bool IsMidweekInSelectedWeek(MidweekMeetingData a)
        {
            return a.Date.Date == SelectedWeek.Date;
        }

        private async void LoadMeetingDataFromExcelAsync()
        {
            // Only .xlsx files are offered. Cancelling the dialog ends the method with no effect.
            var openFileDialog = new OpenFileDialog() { Filter = "Excel Workbook (*.xlsx)|*.xlsx" };
            if (openFileDialog.ShowDialog() == true)
            {
                // The name without its extension must split on '_' into exactly three parts. For
                // example, "Week_en_240304" gives the language "en" and the date text "240304".
                var fileInfoParts = Path.GetFileNameWithoutExtension(openFileDialog.FileName).Split('_');
                if (fileInfoParts.Length != 3)
                {
                    Application.Current.Dispatcher.Invoke(() => MessageBox.Show(appContext.ProgramUI.ImportMeetingWorkbookFilenameIncorrect));
                    return;
                }
                var congregationCode = fileInfoParts[2];
                DateTime canBeDate;
                // congregationCode holds the third part, which is parsed as a yyMMdd date. A
                // failed parse leaves DateTime.MinValue, which the next check rejects. The parsed
                // date is only validated here and is not used further.
                DateTime.TryParseExact(congregationCode, "yyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out canBeDate);
                if (canBeDate == DateTime.MinValue)
                {
                    Application.Current.Dispatcher.Invoke(() => MessageBox.Show(appContext.ProgramUI.ImportMeetingWorkbookDateInvalid));
                    return;
                }

                var languageCode = fileInfoParts[1];

                // The confirmation dialog appears only when the file's language differs from the
                // selected group's code, ignoring case. It also appears when no group is selected,
                // because null never equals the file's code. Any result other than true cancels
                // the import.
                if (!string.Equals(languageCode, SelectedLanguageGroup?.LanguageCode, StringComparison.OrdinalIgnoreCase)
                    && new MessageDialog5(appContext.ProgramUI.ImportMeetingWorkbookNotMatchLanguage, appContext.ProgramUI.AreYouSure)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    }.ShowDialog() is not true)
                {
                    return;
                }

                // The finally block clears IsProcessing on every exit, including the early return
                // after an IO error.
                IsProcessing = true;
                (string Details, List<MidweekMeetingData> LoadedData) saved;
                try
                {
                    // The importer runs on a thread-pool task, and execution resumes after the
                    // await on the calling context. Only IO and access errors are reported here;
                    // other exceptions propagate out of this async void method.
                    saved = await Task.Run(() => MidweekMeetingImporter.ImportMeetings(appContext, languageCode, openFileDialog.FileName));
                }
                catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
                {
                    HelperMethods.ReportException(ex, appContext.ProgramUI);
                    return;
                }
                finally
                {
                    IsProcessing = false;
                }

                // The languages are reloaded before the lookup so the list reflects the import. If
                // the file's code is not in the list, the first entry is used.
                LoadMidweekLanguages();
                AutomaticallyImportMeetingDataLanguage = MidweekMeetingLanguageList.FirstOrDefault(a => a.Code == languageCode) ?? MidweekMeetingLanguageList.First();

                // Only the imported entry for the currently selected week is applied to the open
                // schedule.
                var importedLocalMeetingData = saved.LoadedData.FirstOrDefault(a => a.Date.Date == SelectedWeek.Date);
                if (importedLocalMeetingData is not null)
                {
                    ApplyMeetingData(importedLocalMeetingData);
                }

                // The import details are logged whether or not any entry matched the selected
                // week.
                HelperMethods.SaveOpenImportLog(appContext, saved.Details, "Meeting");
            }
        }
    }
}
