/*
 * Holds the quick-step commands of the main view model. Most of them fill in the shared
 * EmailViewModel for one kind of message and then switch to it. The usual order is
 * ResetEmailState, then PrepareEmailTemplate with a source/option pair, then optional filter
 * settings and a RefreshEmails call, and finally ShowEmailView. Some commands first show a
 * QuickStepOptionsWindow bound to this view model and only continue when it returns true. Others
 * collect attachment files from the settings' out folder, and if none are there they prepare the
 * template and scan again. IsProcessingQuickStep is raised around the work, and NWSDataObject
 * supplies the persons, groups, duties and settings that every command reads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Media;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using NWS_Desktop.UI_Objects.Enums;

namespace PublicSpeakerSharing
{
    internal sealed partial class MainViewModel : ObservableObject
    {
        /// <summary>
        /// Each read of this property builds a new RelayCommand. No email is involved: the command
        /// shows the persons information, calls ShowPersons with false, and then calls
        /// AddNewPerson. Because of that order, the new person is added only after both view
        /// switches have run.
        /// </summary>
        public ICommand QuickStepPersonsViewNewPerson
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ShowPersonsInformation();
                    ShowPersons(false);
                    PersonsViewModel.AddNewPerson();
                });
            }
        }

        #region Send Group Emergency Contact List To Group Overseers
        public ICommand QuickStepSendGroupEmergencyContactListToGroupOverseers
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    ResetEmailState();
                    // Empties the selected-persons email list before the template step, so persons
                    // picked for an earlier email are not carried into this one.
                    NWSDataObject.RemoveAllFromSelectedPersonsToEmailList();
                    PrepareEmailTemplate((int)QuickStepSources.AssignFeature, (int)AssignQuickStepFeatureOptions.GroupEmergencyContactList);
                    // Task.Delay takes milliseconds, so the view opens QUICK_STEP_WAIT_TIME ms
                    // after the template step. ResetEmailState runs both before and after this
                    // sequence.
                    await Task.Delay(ProgramConstants.QUICK_STEP_WAIT_TIME);
                    ShowEmailView();
                    ResetEmailState();
                });
            }
        }
        #endregion

        #region Send Congregation Emergency Contact List To All Elders
        public ICommand QuickStepSendCongregationEmergencyContactListToAllElders
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    ResetEmailState();
                    // Same sequence as the group version above, except that the selected-persons
                    // list is not emptied first.
                    PrepareEmailTemplate((int)QuickStepSources.AssignFeature, (int)AssignQuickStepFeatureOptions.CongregationEmergencyContactList); 
                    await Task.Delay(ProgramConstants.QUICK_STEP_WAIT_TIME);
                    ShowEmailView();
                    ResetEmailState();
                });
            }
        }
        #endregion

        #region Send Missing Information Or Emergency Contacts To Elders
        public ICommand QuickStepSendMissingInformationOrEmergencyContactsToGroupOverseers
        {
            get
            {
                // Unlike the lambda-based commands, this one points at a named method, and that
                // method runs synchronously with no delay.
                return new RelayCommand(ExecuteMissingInformationSend);
            }
        }

        private void ExecuteMissingInformationSend()
        {
            ResetEmailState();
            // The source/option pair and the persons filter are passed as bare numbers. The filter
            // is set after the template step and before RefreshEmails, so the refresh runs with it
            // in place.
            PrepareEmailTemplate(6, 4); 
            NWSDataObject.SelectedEmailToPersonsFilter = 19;
            EmailViewModel.RefreshEmails();
            ShowEmailView();
        }
        #endregion

        #region Send Publishers Field Service Group
        public ICommand QuickStepSendPublishersFieldServiceGroup
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ResetEmailState();
                    PrepareEmailTemplate(6, 6);
                    // Every person in PersonsListHere whose IsPublisherOrMinistryStudent is true
                    // is added as a To recipient. The query is turned into a list before it is
                    // passed.
                    EmailViewModel.AddRecipientEmails(NWSDataObject.PersonsListHere.Where(p => p.IsPublisherOrMinistryStudent).ToList(), EmailSendMode.To);
                    // This command clears IsProcessingQuickStep but never sets it to true itself.
                    IsProcessingQuickStep = false;
                    ShowEmailView();
                });
            }
        }
        #endregion

        #region Send Personv/Vcard
        public ICommand QuickStepSendPersonvCard
        {
            get
            {
                // The command takes the person as its parameter. With a null person only
                // ResetEmailState runs. Otherwise the vCard is attached, the view is shown after
                // one wait, and the person is added as a To recipient after a second wait, so the
                // recipient is added once the email view is already showing.
                return new RelayCommand<Person>(async (p) =>
                {
                    ResetEmailState();
                    if (p != null)
                    {
                        AttachPersonVCard(p);
                        await Task.Delay(ProgramConstants.QUICK_STEP_WAIT_TIME);
                        ShowEmailView();
                        await Task.Delay(ProgramConstants.QUICK_STEP_WAIT_TIME);
                        EmailViewModel.AddRecipientEmails(new List<Person> { p }, EmailSendMode.To);
                    }
                });
            }
        }

        /// <summary>
        /// Builds the person's info text and writes it to a .vcf file named after DisplayName in
        /// the attachments folder. For example, "Ann Lee" gives ATTACHMENTS_FOLDER + "Ann Lee.vcf".
        /// The folder constant is joined by plain concatenation, so it must end with a separator.
        /// File.WriteAllText replaces any file that already has that name.
        /// </summary>
        private void AttachPersonVCard(Person p)
        {
            var vcardText = HelperMethods.BuildPersonInfoText(p);

            string verCardPath = ProgramConstants.ATTACHMENTS_FOLDER + p.DisplayName + ".vcf";
            File.WriteAllText(verCardPath, vcardText);
            // The lists are cleared before the template step. The subject is then read back from
            // that template and prefixed, for example "Ann Lee - " followed by the template
            // subject.
            EmailViewModel.ClearEmailLists();
            PrepareEmailTemplate(6, 5);
            EmailViewModel.SubjectText = p.DisplayName + " - " + EmailViewModel.SubjectText;
            // Only the file name is used as the attachment's Name, while FilePath keeps the full
            // path.
            EmailViewModel.AddAttachmentOnUiThread(new ExportItem { Name = Path.GetFileName(verCardPath), FilePath = verCardPath });
        }

        #endregion

        #region Send Missing Reports List to Group Overseers
        public ICommand QuickStepSendMissingReportsListToGroupOverseers
        {
            get
            {
                return new RelayCommand(SendMissingReportsListAsync);
            }
        }

        /// <summary>
        /// Because this is async void, the RelayCommand cannot observe any exception raised after
        /// the await. It only resets, waits and shows the view, with no template step of its own.
        /// </summary>
        private async void SendMissingReportsListAsync()
        {
            ResetEmailState();
            await Task.Delay(ProgramConstants.QUICK_STEP_WAIT_TIME);
            ShowEmailView();
        }
        #endregion

        #region Send Publishers Report Not Recieved Reminders
        public ICommand QuickStepSendPublishersReportNotReceivedReminders
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ResetEmailState();
                    // IsProcessingQuickStep is true only while the template is prepared and the
                    // recipients are refreshed. It is cleared before the view is shown.
                    IsProcessingQuickStep = true;
                    PrepareEmailTemplate(4, 2);
                    // Filter 15 and template pair (4, 2) are passed as bare numbers. The
                    // group-level command below uses the same pair.
                    EmailViewModel.SelectedSpecialEmailFilter = 15;
                    EmailViewModel.RefreshEmails();
                    IsProcessingQuickStep = false;
                    ShowEmailView();
                });
            }
        }
        #endregion

        #region Send Field Service Group Report Not Recieved Reminders
        public ICommand QuickStepSendFieldServiceGroupReportNotReceivedReminders
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ResetEmailState();
                    IsProcessingQuickStep = true;
                    PrepareEmailTemplate(4, 2);
                    EmailViewModel.SelectedSpecialEmailFilter = 15;
                    // Looks up the person whose ID or person ID matches Settings.SharedPersonID.
                    // If that person's group is found, its index is selected before RefreshEmails
                    // runs. For example, a group at position 3 of FieldServiceGroupsListWithAll
                    // sets SelectedGroupIndex to 3. If no person is found, or FindIndex returns
                    // -1, the current selection stays as it was.
                    var MyPerson = NWSDataObject.PersonsList.FirstOrDefault(pp => pp.MatchesPersonIDOrID(NWSDataObject.Settings.SharedPersonID));
                    if (MyPerson != null)
                    {
                        var FSGIndex = NWSDataObject.FieldServiceGroupsListWithAll.FindIndex(p => p.ID == MyPerson.FieldServiceGroupID);
                        if (FSGIndex >= 0)
                        {
                            NWSDataObject.SelectedGroupIndex = FSGIndex;
                        }
                    }
                    EmailViewModel.RefreshEmails();
                    IsProcessingQuickStep = false;
                    ShowEmailView();
                });
            }
        }
        #endregion

        #region Send Field Service Collection to Group Overseers
        public ICommand QuickStepSendFieldServiceCollectionToGroupOverseers
        {
            get
            {
                return new RelayCommand(async() =>
                {
                    // With exactly one group, the export window is shown first and the field
                    // service summary is sent through EmailViewModel. With any other group count,
                    // the summary template is prepared instead.
                    if (NWSDataObject.Congregation.GroupsCount == 1)
                    {
                        var WindowResult = NWSDataObject.ShowWindow(WindowTypeOptions.ExportDataToLibereOffice);
                        // The window is given the main window as its owner and this view model as
                        // its DataContext.
                        var window = new ExportDataToLiberOfficeWindow(NWSDataObject) { Owner = Application.Current.MainWindow };
                        window.DataContext = this;
                        // ShowDialog blocks until the window closes. The steps below then run
                        // without reading its result.
                        window.ShowDialog();
                        IsProcessingQuickStep = true;
                        // A fixed 500 ms wait comes before SendFieldServiceSummary.
                        // ResetEmailState runs only after the summary call.
                        await Task.Delay(500);
                        EmailViewModel.SendFieldServiceSummary(FieldServiceSummaryEmailOptions.GroupFieldServiceReport);
                        ResetEmailState();
                        await Task.Delay(ProgramConstants.QUICK_STEP_WAIT_TIME);
                        ShowEmailView();
                    }
                    else
                    {
                        // This branch leaves IsProcessingQuickStep set to true when it shows the
                        // view.
                        ResetEmailState();
                        IsProcessingQuickStep = true;
                        PrepareEmailTemplate((int)QuickStepSources.MessagesFeature, (int)MessagesQuickStepFeatureOptions.FieldServiceSummaryReport);
                        await Task.Delay(ProgramConstants.QUICK_STEP_WAIT_TIME);
                        ShowEmailView();
                    }
                });
            }
        }
        #endregion

        #region Send Group Field Service Summary To Group Overseers
        public ICommand QuickStepSendGroupFieldServiceSummaryToGroupOverseers
        {
            get
            {
                return new RelayCommand(SendGroupFieldServiceSummaryAsync);
            }
        }

        /// <summary>
        /// Same pattern as the assigned-territories and maintenance methods: reset, raise
        /// IsProcessingQuickStep, prepare the template, wait, then show the view. The flag is not
        /// cleared here.
        /// </summary>
        private async void SendGroupFieldServiceSummaryAsync()
        {
            ResetEmailState();
            IsProcessingQuickStep = true;
            PrepareEmailTemplate((int)QuickStepSources.MessagesFeature, (int)MessagesQuickStepFeatureOptions.GroupFieldServiceSummaryReport);
            await Task.Delay(ProgramConstants.QUICK_STEP_WAIT_TIME);
            ShowEmailView();
        }
        #endregion

        #region Send Congregation Field Service Summary To All Elders
        public ICommand QuickStepSendCongregationFieldServiceSummaryToAllElders
        {
            get
            {
                return new RelayCommand(SendCongregationFieldServiceSummaryAsync);
            }
        }
        /// <summary>
        /// Uses the same FieldServiceSummaryReport option as the multi-group branch of the
        /// collection command above.
        /// </summary>
        private async void SendCongregationFieldServiceSummaryAsync()
        {
            ResetEmailState();
            IsProcessingQuickStep = true;
            PrepareEmailTemplate((int)QuickStepSources.MessagesFeature, (int)MessagesQuickStepFeatureOptions.FieldServiceSummaryReport);
            await Task.Delay(ProgramConstants.QUICK_STEP_WAIT_TIME);
            ShowEmailView();
        }
        #endregion

        #region QuickStepCreateServiceOverseerVisitEvent
        public ICommand QuickStepCreateServiceOverseerVisitEvent
        {
            get
            {
                // This command only forwards to CreateServiceOverseerVisitEvent and prepares no
                // email.
                return new RelayCommand(CreateServiceOverseerVisitEvent);
            }
        }
        #endregion

        #region Send Chairman Outlines To Chairmen
        public ICommand QuickStepSendChairmanOutlinesToChairmen
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    ResetEmailState();
                    var attachmentList = new List<ExportItem>();
                    // Directory.CreateDirectory returns the existing folder when it is already
                    // there. The returned info is then used to set the folder's attributes to
                    // Normal.
                    Directory.CreateDirectory(NWSDataObject.Settings.OutFolderPath);
                    var outFolder = Directory.CreateDirectory(NWSDataObject.Settings.OutFolderPath);
                    outFolder.Attributes = FileAttributes.Normal;
                    // GetFiles searches only the top level of the out folder, and its pattern
                    // picks up every .docx file in it.
                    var filePaths = Directory.GetFiles(NWSDataObject.Settings.OutFolderPath, "*.docx");
                    // When no .docx files are present, the template step runs, the processing flag
                    // is raised and lowered across two waits, and the folder is scanned again.
                    // Whatever that second scan finds becomes the attachment set.
                    if (filePaths.Count() == 0)
                    {
                        PrepareEmailTemplate((int)QuickStepSources.MessagesFeature, (int)MessagesQuickStepFeatureOptions.ChairmanOutlines);
                        IsProcessingQuickStep = true;
                        await Task.Delay(ProgramConstants.QUICK_STEP_WAIT_TIME);
                        IsProcessingQuickStep = false;
                        await Task.Delay(ProgramConstants.QUICK_STEP_WAIT_TIME);
                        filePaths = Directory.GetFiles(NWSDataObject.Settings.OutFolderPath, "*.docx");
                    }                    
                    if (filePaths.Count() > 0)
                    {
                        foreach (var filePath in filePaths)
                        {
                            attachmentList.Add(new ExportItem { Name = System.IO.Path.GetFileName(filePath), FilePath = filePath });
                        }
                    }
                    // The lists are cleared after the template step. The attachments and
                    // recipients added next are therefore the only ones gathered by this command
                    // itself.
                    EmailViewModel.ClearEmailLists();
                    // Hides the priority filter before the files and recipients are added.
                    EmailViewModel.EmailPriorityFilterisVisible = false;
                    EmailViewModel.AddFiles(attachmentList);
                    foreach (var p in NWSDataObject.PersonsListHere)
                    {
                        // A person is added once if any assignment returned by
                        // GetAssignments(true, false) is a ChairmanOutline. Each person is visited
                        // once, so nobody is added twice by this loop.
                        var hasChairmanOutlines = p.GetAssignments(true, false).Exists(a => a.AssignmentType == Enums.AssignmentTypes.ChairmanOutline);
                        if (hasChairmanOutlines)
                        {
                            EmailViewModel.AddSinglePersonToEmail(p);
                        }
                    }
                    // Switches the main screen to Tools before the email view is shown.
                    NWSDataObject.SelectedMainScreenIndex = (int)MainScreenOptions.Tools;
                    ShowEmailView();
                });
            }
        }
        #endregion

        #region Send Assignment Slips To Students
        public ICommand QuickStepSendAssignmentSlipsToStudents
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ResetEmailState();
                    // Selects ministry students who have at least one LM student assignment, of
                    // the six Week1 to Week3 part types, dated today or later. The comparison is
                    // against midnight today, so an assignment at 19:00 today qualifies and one
                    // yesterday does not.
                    var students = NWSDataObject.PersonsListHere.Where(p =>
                        p.IsMinistryStudent &&
                        p.GetAssignedTimesForPeriod(false, false).Exists(a => a.AssignedTime >= DateTime.Now.Date && (a.AssignmentType == Enums.AssignmentTypes.LMStudentsWeek1Part1 ||
                                                                                                                a.AssignmentType == Enums.AssignmentTypes.LMStudentsWeek1Part2 ||
                                                                                                                a.AssignmentType == Enums.AssignmentTypes.LMStudentsWeek2Part1 ||
                                                                                                                a.AssignmentType == Enums.AssignmentTypes.LMStudentsWeek2Part2 ||
                                                                                                                a.AssignmentType == Enums.AssignmentTypes.LMStudentsWeek3Part1 ||
                                                                                                                a.AssignmentType == Enums.AssignmentTypes.LMStudentsWeek3Part2))).ToList();
                    PrepareEmailTemplate((int)QuickStepSources.MessagesFeature, (int)MessagesQuickStepFeatureOptions.StudentsAssignmentSlips);
                    EmailViewModel.AddRecipientEmails(students, EmailSendMode.To);
                    // Recipients are added before this second ResetEmailState. The command then
                    // returns to the Home screen and does not call ShowEmailView.
                    ResetEmailState();
                    NWSDataObject.SelectedMainScreenIndex = (int)MainScreenOptions.Home;
                });
            }
        }
        #endregion

        #region Send School Worksheets To Chairmen and Auxiliary Counselors
        public ICommand QuickStepSendSchoolWorksheetsToChairmenAndAuxiliaryCounselors
        {
            get
            {
                return new RelayCommand(async () =>
                {
                    ResetEmailState();
                    ResetEmailState();
                    var attachmentList = new List<ExportItem>();
                    DateTime mondayDate = HelperMethods.GetMondayDate();
                    // Only PDF files in the top level of the out folder are considered.
                    var outFiles = Directory.GetFiles(NWSDataObject.Settings.OutFolderPath, "*.pdf");

                    foreach (var filePath in outFiles)
                    {
                        // A file matches when its full path contains the two-digit month, the
                        // two-digit day of the Monday returned by GetMondayDate, and SchoolWSName.
                        // For Monday 4 March that means "03" and "04". Contains checks the whole
                        // path, folder names included, and the two numbers need not be next to
                        // each other.
                        if (filePath.Contains(mondayDate.Month.ToString("00")) && filePath.Contains(mondayDate.Day.ToString("00")) && filePath.Contains(NWSDataObject.ProgramUI.SchoolWSName))
                        {
                            attachmentList.Add(new ExportItem { Name = System.IO.Path.GetFileName(filePath), FilePath = filePath });
                        }
                    }

                    // The template step and the second scan run only when the first scan matched
                    // nothing. The second scan adds into the still-empty list with the same three
                    // tests.
                    if (attachmentList.Count == 0)
                    {
                        PrepareEmailTemplate((int)QuickStepSources.MessagesFeature, (int)MessagesQuickStepFeatureOptions.SchoolWorksheetsToChairmen);
                        IsProcessingQuickStep = true;
                        await Task.Delay(ProgramConstants.QUICK_STEP_WAIT_TIME);
                        IsProcessingQuickStep = false;
                        await Task.Delay(ProgramConstants.QUICK_STEP_WAIT_TIME);
                        outFiles = Directory.GetFiles(NWSDataObject.Settings.OutFolderPath, "*.pdf");
                        foreach (var filePath in outFiles)
                        {
                            if (filePath.Contains(mondayDate.Month.ToString("00")) && filePath.Contains(mondayDate.Day.ToString("00")) && filePath.Contains(NWSDataObject.ProgramUI.SchoolWSName))
                            {
                                attachmentList.Add(new ExportItem { Name = System.IO.Path.GetFileName(filePath), FilePath = filePath });
                            }
                        }
                    }

                    // Attachments are added only after the lists are cleared. This clear comes
                    // after any template step taken above.
                    EmailViewModel.ClearEmailLists();
                    EmailViewModel.AddFiles(attachmentList);

                    // Persons are taken from PersonsHere, not PersonsListHere. A person qualifies
                    // if any assignment from GetAssignments(false, true) is SchoolChairman,
                    // SchoolAuxCounselor or FSMidWeekChairman. Checking FirstOrDefault against
                    // null works as an "any" test.
                    var persons = NWSDataObject.PersonsHere.Where(w => w.GetAssignments(false, true).FirstOrDefault(f => f.AssignmentType == AssignmentTypes.SchoolChairman || f.AssignmentType == AssignmentTypes.SchoolAuxCounselor || f.AssignmentType == AssignmentTypes.FSMidWeekChairman) != null).ToList();
                    foreach (var person in persons)
                    {
                        EmailViewModel.AddSinglePersonToEmail(person);
                    }
                    NWSDataObject.SelectedMainScreenIndex = (int)MainScreenOptions.Tools;
                    ShowEmailView();
                });
            }
        }
        #endregion

        #region Send Assigned Territories To Group Overseers
        public ICommand QuickStepSendAssignedTerritoriesToGroupOverseers
        {
            get
            {
                return new RelayCommand(SendAssignedTerritoriesAsync);
            }
        }

        private async void SendAssignedTerritoriesAsync()
        {
            ResetEmailState();
            IsProcessingQuickStep = true;
            // IsProcessingQuickStep is left set to true when the view is shown.
            PrepareEmailTemplate((int)QuickStepSources.MessagesFeature, (int)MessagesQuickStepFeatureOptions.AssignedTerritoriesToGroupOverseers);
            await Task.Delay(ProgramConstants.QUICK_STEP_WAIT_TIME);
            ShowEmailView();
        }
        #endregion

        #region Send Overdue Territories Reminder
        public ICommand QuickStepSendOverdueTerritoriesReminder
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ResetEmailState();
                    // Template pair (5, 2) and special filter 9 are passed as bare numbers. The
                    // filter is set before RefreshEmails so the refresh uses it.
                    PrepareEmailTemplate(5, 2);
                    EmailViewModel.SelectedSpecialEmailFilter = 9;
                    EmailViewModel.RefreshEmails();
                    ShowEmailView();
                });
            }
        }
        #endregion

        #region Send Territory Coverage To All Elders
        public ICommand QuickStepSendTerritoryCoverageToAllElders
        {
            get
            {
                return new RelayCommand(SendTerritoryCoverageAsync);
            }
        }

        private async void SendTerritoryCoverageAsync()
        {
            ResetEmailState();
            IsProcessingQuickStep = true;
            PrepareEmailTemplate((int)QuickStepSources.TerritoryNetworkFeature, (int)TerritoryNetworkQuickStepFeatureOptions.TerritoryCoverageToAllElders);
            // Two waits run back to back, QUICK_STEP_WAIT_TIME and then 500 ms, before the flag is
            // cleared and the view is shown.
            await Task.Delay(ProgramConstants.QUICK_STEP_WAIT_TIME);
            await Task.Delay(500);
            IsProcessingQuickStep = false;
            ShowEmailView();
            // The template is selected after the view is shown. The index is that of the first
            // FSGroupTemplates entry of type TerritoryStats, or -1 if there is none.
            EmailViewModel.SelectedMessageTemplateIndex = EmailViewModel.FSGroupTemplates.FindIndex(f => f.TemplateType == Enums.TemplateTypes.TerritoryStats);
        }
        #endregion

        #region Send Life and Ministry Meeting Assignment Reminders
        public ICommand QuickStepSendLifeAndMinistryMeetingAssignmentReminders
        {
            get
            {
                return new RelayCommand(SendLifeAndMinistryReminders);
            }
        }

        private void SendLifeAndMinistryReminders()
        {
            ResetEmailState();
            // QuickStepOption is set before the options window opens. The window's DataContext is
            // this view model.
            QuickStepOption = PrintoutTypes.CLMReminders;
            // ShowDialog returns a bool?. GetValueOrDefault turns null into false, so closing the
            // window without a true result skips all the work.
            if (new QuickStepOptionsWindow { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
            {
                IsProcessingQuickStep = true;
                // Reminder types 0, 1 and 2 map to template pairs (1, 1), (1, 2) and (1, 3) and to
                // special filters 2, 3 and 4. Any other value sets neither, but RefreshEmails and
                // ShowEmailView still run.
                if (QuickStepSelectedQuickStepCLMReminderType == 0)
                {
                    PrepareEmailTemplate(1, 1);
                    EmailViewModel.SelectedSpecialEmailFilter = 2;
                }
                else if (QuickStepSelectedQuickStepCLMReminderType == 1)
                {
                    PrepareEmailTemplate(1, 2);
                    EmailViewModel.SelectedSpecialEmailFilter = 3;
                }
                else if (QuickStepSelectedQuickStepCLMReminderType == 2)
                {
                    PrepareEmailTemplate(1, 3);
                    EmailViewModel.SelectedSpecialEmailFilter = 4;
                }
                EmailViewModel.RefreshEmails();
                IsProcessingQuickStep = false;
                ShowEmailView();
            }
        }
        #endregion

        #region Send Weekend Meeting Assignment Reminders
        public ICommand QuickStepSendWeekendMeetingAssignmentReminders
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ResetEmailState();
                    QuickStepOption = PrintoutTypes.Period;
                    if (new QuickStepOptionsWindow { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
                    {
                        IsProcessingQuickStep = true;
                        // Runs only after the Period options dialog returns true. It uses template
                        // pair (1, 4) and special filter 5.
                        PrepareEmailTemplate(1, 4);
                        EmailViewModel.SelectedSpecialEmailFilter = 5;
                        EmailViewModel.RefreshEmails();
                        IsProcessingQuickStep = false;
                        ShowEmailView();
                    }
                });
            }
        }
        #endregion

        #region Send Field Service Assignment Reminders
        public ICommand QuickStepSendFieldServiceAssignmentReminders
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ResetEmailState();
                    QuickStepOption = PrintoutTypes.Period;
                    if (new QuickStepOptionsWindow { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
                    {
                        IsProcessingQuickStep = true;
                        PrepareEmailTemplate(1, 5);
                        // Both the persons filter and the assign filter are reset to 0 before
                        // special filter 6 is set and the list is refreshed.
                        NWSDataObject.SelectedEmailToPersonsFilter = 0;
                        NWSDataObject.SelectedEmailToAssignFilter = 0;
                        EmailViewModel.SelectedSpecialEmailFilter = 6;
                        EmailViewModel.RefreshEmails();
                        IsProcessingQuickStep = false;
                        ShowEmailView();
                    }
                });
            }
        }
        #endregion

        #region Send Congregation Duties Reminders
        public ICommand QuickStepSendCongregationDutiesReminders
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ResetEmailState();
                    QuickStepOption = PrintoutTypes.Period;
                    if (new QuickStepOptionsWindow { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
                    {
                        IsProcessingQuickStep = true;
                        // Same dialog-gated sequence as the two commands above, with template pair
                        // (1, 6) and special filter 7.
                        PrepareEmailTemplate(1, 6);
                        EmailViewModel.SelectedSpecialEmailFilter = 7;
                        EmailViewModel.RefreshEmails();
                        IsProcessingQuickStep = false;
                        ShowEmailView();
                    }
                });
            }
        }

        #endregion

        #region Send Upcoming Maintenance Tasks
        public ICommand QuickStepSendUpcomingMaintenanceTasks
        {
            get
            {
                return new RelayCommand(SendUpcomingMaintenanceTasksAsync);
            }
        }

        private async void SendUpcomingMaintenanceTasksAsync()
        {
            ResetEmailState();
            IsProcessingQuickStep = true;
            // IsProcessingQuickStep is left set to true when the view is shown.
            PrepareEmailTemplate((int)QuickStepSources.MessagesFeature, (int)MessagesQuickStepFeatureOptions.UpcomingMaintenance);
            await Task.Delay(ProgramConstants.QUICK_STEP_WAIT_TIME);
            ShowEmailView();
        }
        #endregion

        #region Send Maintenance Task Details
        public ICommand QuickStepSendMaintenanceTaskDetails
        {
            get
            {
                // The command parameter is a value tuple of category ID and due date. It is passed
                // straight to SendMaintenanceTaskDetailsFor.
                return new RelayCommand<(int TaskCategoryID, DateTime TaskDueDate)>(SendMaintenanceTaskDetailsFor);
            }
        }

        /// <summary>
        /// Prepares template (1, 9) and then looks for the first maintenance task due on the same
        /// calendar date as the argument whose category matches. If no task matches, the method
        /// stops after the template step and the email view is not shown.
        /// </summary>
        private void SendMaintenanceTaskDetailsFor((int TaskCategoryID, DateTime TaskDueDate) dc)
        {
            ResetEmailState();
            EmailViewModel.ClearEmailLists();
            PrepareEmailTemplate(1, 9);

            var maintenanceTask = NWSDataObject.MaintenanceTasksList.FirstOrDefault(y => y.TaskDueDate.Date == dc.TaskDueDate.Date && y.MatchesTaskCategoryIDOrID(dc.TaskCategoryID));
            if (maintenanceTask != null)
            {
                // persons collects the recipients without repeats. assignedTo gathers one assignee
                // name per duty, each followed by ", ".
                var persons = new List<Person>();
                var assignedTo = string.Empty;
                // Only duties whose TaskCategoryIDOrID equals the task's are used. ToList takes a
                // snapshot of the filtered duties before the loop.
                foreach (var duty in NWSDataObject.DutiesList.Where(y => y.TaskCategoryIDOrID == maintenanceTask.TaskCategoryIDOrID).ToList())
                {
                    // External-person duties add that person. Field-service-group duties add the
                    // group's overseer. Other-group duties add every member found in
                    // PersonsListHere. IDs with no matching person are skipped.
                    if (duty.AssignTo == AssignToTypes.ExternalPerson)
                    {
                        var person = NWSDataObject.PersonsListHere.FirstOrDefault(p => p.ID == duty.ExternalPersonID);
                        if (person != null && !persons.Contains(person))
                        {
                            persons.Add(person);
                        }
                    }
                    else if (duty.AssignTo == AssignToTypes.FieldServiceGroup)
                    {
                        var person = NWSDataObject.PersonsListHere.FirstOrDefault(p => p.ID == duty.FieldServiceGroupOverseerID);                                
                        if (person != null && !persons.Contains(person))
                        {
                            persons.Add(person);
                        }
                    }
                    else if (duty.AssignTo == AssignToTypes.OtherGroup)
                    {
                        var otherGroup = NWSDataObject.OtherGroupsList.FirstOrDefault(k => k.ID == duty.OtherGroupID);
                        if (otherGroup != null)
                        {
                            foreach (var personIDOrID in otherGroup.PersonsInGroup)
                            {
                                var person = NWSDataObject.PersonsListHere.FirstOrDefault(p => p.ID == personIDOrID);
                                if (person != null && !persons.Contains(person))
                                {
                                    persons.Add(person);
                                }
                            }
                        }
                    }
                    // The assignee name is appended for every duty, whichever branch ran above.
                    assignedTo = assignedTo + NWSDataObject.GetAssigneeName(duty, NameFormat.DateSplit) + ", ";
                }

                EmailViewModel.AddRecipientEmails(persons, EmailSendMode.To);
                // Removes the trailing separator. For example, "A, B, " becomes "A, B", and an
                // empty string stays empty.
                assignedTo = assignedTo.TrimEnd(' ').TrimEnd(',');
                // The same joined assignee list fills both [ASSIGNED TO] and [TASKNAMES]. The
                // remaining placeholders come from the task itself.
                EmailViewModel.MessageText = EmailViewModel.MessageText.Replace("[ASSIGNED TO]", assignedTo);
                EmailViewModel.MessageText = EmailViewModel.MessageText.Replace("[TASKNAMES]", assignedTo);
                EmailViewModel.MessageText = EmailViewModel.MessageText.Replace("[TASKNAME]", maintenanceTask.Name);
                EmailViewModel.MessageText = EmailViewModel.MessageText.Replace("[TASKDESCRIPTION]", maintenanceTask.Description);
                EmailViewModel.MessageText = EmailViewModel.MessageText.Replace("[TASKLINK]", maintenanceTask.Link);
                ShowEmailView();
            }
        }
        #endregion

        #region SendPublicTalkReminder
        public ICommand QuickStepSendPublicTalkReminder
        {
            get
            {
                return new RelayCommand<DateTime?>(SendPublicTalkReminderFor);
            }
        }

        /// <summary>
        /// A non-null date switches to the specific-date option and selects the filter period whose
        /// Date equals it exactly. FindIndex gives -1 when no period matches. Everything after that
        /// runs only if the options dialog returns true.
        /// </summary>
        private void SendPublicTalkReminderFor(DateTime? TargetPTDate)
        {
            ResetEmailState();

            QuickStepOption = PrintoutTypes.PublicSpeakerReminder;
            EmailViewModel.ClearEmailLists();
            if (TargetPTDate != null)
            {
                QuickStepOption = PrintoutTypes.PublicSpeakerReminderSpecificDate;
                EmailViewModel.SelectedEmailFilterPeriod = EmailViewModel.EmailFilterPeriods.FindIndex(f => f.Date == TargetPTDate.Value);
            }
            if (new QuickStepOptionsWindow { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
            {
                IsProcessingQuickStep = true;
                PrepareEmailTemplate(3, 1);
                EmailViewModel.SelectedSpecialEmailFilter = 10;
                // The refresh fills PersonsToEmail. The coordinator handling below looks only at
                // the first entry.
                EmailViewModel.RefreshEmails();

                var personsPTCList = new List<Person>();
                // ec collects the notice text shown in an InfoDialog. It stays empty when every
                // coordinator was found.
                var ec = string.Empty;
                
                var p = EmailViewModel.PersonsToEmail.FirstOrDefault();
                // With no recipient, both coordinator blocks are skipped, but the dialog check and
                // ShowEmailView still run.
                if (p != null)
                {
                    if (QuickStepCopyTheirPublicTalkCoordinator)
                    {
                        // Looks up the speaker's congregation by p.CongregationID. If none is
                        // found, the "not found" notice for the neighbour congregation is added.
                        var publicSpeakerCongregation = NWSDataObject.PublicSpeakerCongregationsList.FirstOrDefault(f => f.ID == p.CongregationID);
                        if (publicSpeakerCongregation != null)
                        {
                            // Emails are compared case-insensitively through ToUpper. The
                            // neighbour coordinator is copied only if the congregation name, the
                            // coordinator email and the speaker email are all non-blank and the
                            // two emails differ.
                            if (!string.IsNullOrWhiteSpace(publicSpeakerCongregation.Name) && !string.IsNullOrWhiteSpace(publicSpeakerCongregation.PTCEmail) && !string.IsNullOrWhiteSpace(p.Email) && p.Email.ToUpper() != publicSpeakerCongregation.PTCEmail.ToUpper())
                            {
                                // A temporary Person is built from the coordinator fields with a
                                // freshly generated ID, so it can be passed as a Cc recipient.
                                var personPTC = new Person
                                {
                                    CongregationID = publicSpeakerCongregation.ID,
                                    ID = NWSDataObject.GenerateUniquePersonId(),
                                    FirstName = publicSpeakerCongregation.PTCFirstName,
                                    LastName = publicSpeakerCongregation.PTCLastName,
                                    Gender = Gender.Male,
                                    Email = publicSpeakerCongregation.PTCEmail
                                };
                                if (personPTC != null && !personsPTCList.Contains(personPTC))
                                {
                                    personsPTCList.Add(personPTC);
                                }
                            }
                            else if (!string.IsNullOrWhiteSpace(p.Email) && !string.IsNullOrWhiteSpace(publicSpeakerCongregation.PTCEmail) && p.Email.ToUpper() == publicSpeakerCongregation.PTCEmail.ToUpper())
                            {
                                // Reached when the speaker's own email is the coordinator email.
                                // The notice uses the "#" form, not the "not found" wording.
                                ec = ec + Environment.NewLine + Environment.NewLine + "#" + NWSDataObject.ProgramUI.NeighborCongregation + ":" + Environment.NewLine + NWSDataObject.ProgramUI.NoPublicTalkCoordinatorFoundMessage;
                            }
                            else
                            {
                                // Reached when the name or either email is blank.
                                ec = ec + Environment.NewLine + Environment.NewLine + NWSDataObject.ProgramUI.NoPublicTalkCoordinatorFound + " " + NWSDataObject.ProgramUI.NeighborCongregation + ":" + Environment.NewLine + NWSDataObject.ProgramUI.NoPublicTalkCoordinatorFoundMessage;
                            }
                        }
                        else
                        {
                            ec = ec + Environment.NewLine + Environment.NewLine + NWSDataObject.ProgramUI.NoPublicTalkCoordinatorFound + " " + NWSDataObject.ProgramUI.NeighborCongregation + ":" + Environment.NewLine + NWSDataObject.ProgramUI.NoPublicTalkCoordinatorFoundMessage;
                        }
                    }
                    if (QuickStepCopyYourPublicTalkCoordinator)
                    {
                        // The local coordinator is the person whose ID equals
                        // CongregationSchedule.PersonIDOrID. When that person is missing, nothing
                        // is added, not even a notice.
                        var myPTC = NWSDataObject.PersonsListHere.FirstOrDefault(f => f.ID == NWSDataObject.CongregationSchedule.PersonIDOrID);
                        if (myPTC != null)
                        {
                            var fn = myPTC.FirstName;
                            var ln = myPTC.LastName;
                            var email = myPTC.Email;
                            // When UseCongregationPublicTalksEmail is on and the congregation
                            // address is non-blank, it replaces the coordinator's personal email.
                            if (NWSDataObject.CongregationSchedule.UseCongregationPublicTalksEmail && !string.IsNullOrWhiteSpace(NWSDataObject.CongregationSchedule.CongregationPublicTalksEmail))
                            {
                                email = NWSDataObject.CongregationSchedule.CongregationPublicTalksEmail;
                            }
                            if (!string.IsNullOrWhiteSpace(fn) && !string.IsNullOrWhiteSpace(email) && p.Email?.ToUpper() != email.ToUpper())
                            {
                                var personPTC = new Person
                                {
                                    CongregationID = NWSDataObject.Congregation.ID,
                                    ID = NWSDataObject.GenerateUniquePersonId(),
                                    FirstName = fn,
                                    LastName = ln,
                                    Gender = Gender.Male,
                                    Email = email
                                };
                                if (personPTC != null && !personsPTCList.Contains(personPTC))
                                {
                                    personsPTCList.Add(personPTC);
                                }
                            }
                            else if (p.Email?.ToUpper() != email?.ToUpper())
                            {
                                // Reached when the first name or email is blank and the emails
                                // still differ.
                                ec = ec + Environment.NewLine + Environment.NewLine + "#" + NWSDataObject.ProgramUI.NeighborCongregation + ":" + Environment.NewLine + NWSDataObject.ProgramUI.NoPublicTalkCoordinatorFoundMessage;
                            }
                            else
                            {
                                // Reached when the coordinator's email equals the speaker's. This
                                // notice names the own congregation.
                                ec = ec + Environment.NewLine + Environment.NewLine + NWSDataObject.ProgramUI.NoPublicTalkCoordinatorFound + " " + NWSDataObject.Congregation.Name + ":";
                            }
                        }
                    }
                }

                if (personsPTCList.Count > 0)
                {
                    // Any coordinators collected are added as Cc recipients, after the To list
                    // built by RefreshEmails.
                    EmailViewModel.AddRecipientEmails(personsPTCList, EmailSendMode.Cc);
                }
                if (!string.IsNullOrEmpty(ec))
                {
                    // The notice dialog is modal and is shown before the email view opens. Both
                    // trailing strings are passed empty.
                    var window = new InfoDialog(ec, string.Empty, string.Empty) { Owner = Application.Current.MainWindow };
                    window.DataContext = this;
                    window.ShowDialog();
                }

                // The processing flag is cleared only after the notice dialog has been closed.
                IsProcessingQuickStep = false;
                ShowEmailView();
            }
        }
        #endregion
    }
}
