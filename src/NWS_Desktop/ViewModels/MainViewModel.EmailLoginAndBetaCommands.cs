/*
 * Builds the main view model's quick-step email actions, its login and password-reset commands,
 * the data-to-app commands, the beta report commands and the feedback reminder command. Most quick
 * steps follow one sequence: ResetEmailToFilters clears recipients and filters,
 * QuickStepLoadEmailTemplate picks a custom or default template, recipients are added to
 * EmailViewModel either directly through AddEmails or by selecting a special filter and calling
 * AddQuickStepEmails, and NavigateEmailExecute then shows the email view. Several quick steps set
 * IsProcessingQuickStep to true around the template and recipient steps and back to false before
 * navigating. Every ICommand property builds a new RelayCommand each time it is read. Login
 * compares a SHA-256 hash of the typed password with the stored hash, and a reset replaces that
 * hash only after the new random password has been emailed.
 */
using MicroMvvm;
using Microsoft.Win32;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.ViewModels.CongregationViewModels;
using NWS_Desktop.ViewModels.PrintingViewModels;
using NWS_Desktop.Views.OtherViews;
using NWS_Desktop.Views.PrintingViews;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace NWS_Desktop.ViewModels
{
    internal partial class MainViewModel : ObservableObject
    {
        #region Methods

        #region Email Related
        /// <summary>
        /// Send emails to public talk coordinators (Request for confirmation)
        /// </summary>
        private void QuickStepSendConfirmationRequestsToPublicTalkCoordinatorsExecute()
        {
            // Clearing first means earlier recipients and filter choices do not leak into this
            // batch.
            ResetEmailToFilters();
            // The loop below reads EmailToPersonsFilteredList as it stands after special filter 13
            // is selected.
            EmailViewModel.SelectedSpecialEmailFilter = 13;
            List<Person> publicTalkCoordinatorsGettingEmails = new List<Person>();
            foreach (Person publicTalkCoordinator in EmailViewModel.EmailToPersonsFilteredList)
            {
                // A coordinator qualifies when their congregation has at least one public talk
                // dated today or later whose speaker is not yet confirmed. The Contains check
                // keeps each coordinator in the list once. For example, two unconfirmed future
                // talks from one congregation still add its coordinator a single time.
                if (NWSDataObject.AssignmentsList.Any(x => x.Date.Date >= DateTime.Now.Date && x.Type == AssignmentTypes.PublicTalk && x.PublicSpeakerCongregationID == publicTalkCoordinator.CongregationID && x.SpeakerConfirmed == false) && publicTalkCoordinator is not null && !publicTalkCoordinatorsGettingEmails.Contains(publicTalkCoordinator))
                {
                    publicTalkCoordinatorsGettingEmails.Add(publicTalkCoordinator);
                }
            }
            // AddEmails is skipped when nobody qualifies, but the template is still loaded and the
            // email view still opens.
            if (publicTalkCoordinatorsGettingEmails.Count > 0)
            {
                EmailViewModel.AddEmails(publicTalkCoordinatorsGettingEmails, EmailSendTypes.To);
            }
            // The template is loaded after the recipients are added, unlike the invitation quick
            // steps, which load it first.
            QuickStepLoadEmailTemplate(3, 8);
            NavigateEmailExecute();
        }

        /// <summary>
        /// Email a PTC
        /// </summary>
        private void QuickStepSendPublicTalkCoordinatorEmailExecute(string congregationID)
        {
            // Recipients are reset even when the congregation ID matches nothing, in which case
            // nothing else happens and no view opens.
            ResetEmailToFilters();
            PublicSpeakerCongregation congregation = NWSDataObject.PublicSpeakerCongregationsList.FirstOrDefault((x) => x.ID == congregationID);
            if (congregation is not null)
            {
                EmailViewModel.SelectedSpecialEmailFilter = 13;
                // Only the first person in the filtered list whose CongregationID matches is used.
                // If none matches, the email view still opens with no recipient and no template
                // loaded.
                Person publicTalkCoordinator = EmailViewModel.EmailToPersonsFilteredList.FirstOrDefault((x) => x.CongregationID == congregation.ID);
                if (publicTalkCoordinator is not null)
                {
                    EmailViewModel.AddEmails(new List<Person> { publicTalkCoordinator }, EmailSendTypes.To);
                }
                NavigateEmailExecute();
            }
        }

        /// <summary>
        /// Email Public Speaker Hospitality Reminder
        /// </summary>
        private void QuickStepSendPublicSpeakerHospitalityReminderExecute()
        {
            // Existing emails are cleared as well as the filters, so the recipients become only
            // the speaker and hospitality people found below.
            ResetEmailToFilters();
            EmailViewModel.ClearExistingEmails();

            List<Person> additionalPersons = new List<Person>();
            // Both lookups below match on the calendar date of this Saturday, so a talk or
            // hospitality duty on another day of that weekend is not found.
            DateTime nextSaturday = HelperMethods.GetNextWeekday(DateTime.Now, DayOfWeek.Saturday);
            // Selects the first filter period whose date falls no earlier than five days ago.
            // FindIndex gives -1 if there is none.
            EmailViewModel.SelectedEmailFilterPeriod = EmailViewModel.EmailFilterPeriods.FindIndex((x) => x.Date >= DateTime.Now.AddDays(-5));
            Person speaker = null;
            // Only the first public talk on that Saturday is considered.
            Assignment speakerAssignment = NWSDataObject.AssignmentsList.FirstOrDefault((x) => x.Type == AssignmentTypes.PublicTalk && x.Date.Date == nextSaturday.Date);
            if (speakerAssignment is not null)
            {
                // A speaker from the home congregation is looked up in PersonsList; a visiting
                // speaker is looked up in PublicSpeakersList. Both lookups use the assignment's
                // SpeakerID.
                if (speakerAssignment.PublicSpeakerCongregationID == NWSDataObject.Congregation.ID)
                {
                    speaker = NWSDataObject.PersonsList.FirstOrDefault((x) => x.ID == speakerAssignment.SpeakerID);
                    if (speaker is not null && !additionalPersons.Contains(speaker))
                    {
                        additionalPersons.Add(speaker);
                    }
                }
                else
                {
                    speaker = NWSDataObject.PublicSpeakersList.FirstOrDefault((x) => x.ID == speakerAssignment.SpeakerID);
                    if (speaker is not null && !additionalPersons.Contains(speaker))
                    {
                        additionalPersons.Add(speaker);
                    }
                }
            }
            Assignment hospitalityDuty = NWSDataObject.AssignmentsList.FirstOrDefault((x) => x.Type == AssignmentTypes.Hospitality && x.Date.Date == nextSaturday.Date);
            if (hospitalityDuty is not null)
            {
                // A duty can go to one person or to a field service group. For a group, only its
                // overseer is emailed. Any other AssignTo value adds nobody.
                if (hospitalityDuty.AssignTo == AssignToTypes.Single)
                {
                    // Single assignees are matched by PersonID against UserID, while groups are
                    // matched by group ID against the same UserID field.
                    Person assigneePerson = NWSDataObject.PersonsListHere.FirstOrDefault((x) => x.PersonID == hospitalityDuty.UserID);
                    if (assigneePerson is not null && !additionalPersons.Contains(assigneePerson))
                    {
                        additionalPersons.Add(assigneePerson);
                    }
                }
                else if (hospitalityDuty.AssignTo == AssignToTypes.FieldServiceGroup)
                {
                    FieldServiceGroup fsGroup = NWSDataObject.FieldServiceGroupsList.FirstOrDefault((x) => x.ID == hospitalityDuty.UserID);
                    if (fsGroup is not null)
                    {
                        Person overseer = NWSDataObject.PersonsListHere.FirstOrDefault((x) => x.FieldServiceGroupID == fsGroup.ID && x.GroupResponsibility == GroupResponsibilities.Overseer);
                        if (overseer is not null && !additionalPersons.Contains(overseer))
                        {
                            additionalPersons.Add(overseer);
                        }
                    }
                }
            }
            // Recipients are added even when one of the warnings below is shown next, so the email
            // lists keep them.
            if (additionalPersons.Count > 0)
            {
                EmailViewModel.AddEmails(additionalPersons, EmailSendTypes.To);
            }

            // A missing hospitality duty is reported first, ahead of a missing speaker. The
            // template is loaded and the email view opened only when both were found.
            if (hospitalityDuty is null)
            {
                Application.Current.Dispatcher.Invoke(() => { new CustomWarningInformationView("No Hospitality Assignment found on weekend of " + nextSaturday.Date.ToString(NWSDataObject.Settings.DateFormat)) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog(); });
            }
            else if (speaker is null)
            {
                // The speaker is also null when a talk exists but its SpeakerID matches no one in
                // the list that was searched.
                Application.Current.Dispatcher.Invoke(() => { new CustomWarningInformationView(NWSDataObject.ProgramUI.NoPublicSpeakerEmail) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog(); });
            }
            else
            {
                QuickStepLoadEmailTemplate(3, 11);
                NavigateEmailExecute();
            }
        }
        #endregion

        #region Person Related
        /// <summary>
        /// Checks if the user can edit congregation sharing
        /// </summary>
        /// <param name="selectedSharedPersonID"></param>
        private bool CanQuickStepSendInvitationEmailToSelectedSharedPersonExecute(int? selectedSharedPersonID)
        {
            // The ID parameter is not used; the command is enabled only when the user has Edit
            // access to congregation sharing.
            return NWSDataObject.UserAccess.CongregationSharingAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Send email to selected shared person person
        /// </summary>
        /// <param name="selectedSharedPersonID"></param>
        private void QuickStepSendInvitationEmailToSelectedSharedPersonExecute(int? selectedSharedPersonID)
        {
            // A null ID compares as false here, so null and non-positive IDs do nothing.
            if (selectedSharedPersonID > 0)
            {
                Person person = NWSDataObject.PersonsListHere.FirstOrDefault((x) => x.PersonID == selectedSharedPersonID);
                if (person is not null)
                {
                    ResetEmailToFilters();
                    IsProcessingQuickStep = true;
                    // In this path existing emails are cleared after the template loads, so only
                    // the chosen person remains as a recipient.
                    QuickStepLoadEmailTemplate(7, 1);
                    EmailViewModel.ClearExistingEmails();
                    EmailViewModel.AddEmails(new List<Person>() {person}, EmailSendTypes.To);
                    IsProcessingQuickStep = false;
                    NavigateEmailExecute();
                }
            }
        }

        /// <summary>
        /// Checks if the user can edit congregation sharing
        /// </summary>
        private bool CanQuickStepSendInvitationEmailToAllNotConnectedSharedPersonsExecute()
        {
            // Same rule as the single-person variant: edit access to congregation sharing.
            return NWSDataObject.UserAccess.CongregationSharingAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Send email to shared persons that are not yet connected
        /// </summary>
        private void QuickStepSendInvitationEmailToAllNotConnectedSharedPersonsExecute()
        {
            ResetEmailToFilters();
            IsProcessingQuickStep = true;
            QuickStepLoadEmailTemplate(7, 1);
            // Recipients come from special filter 16 through AddQuickStepEmails rather than from a
            // list built here.
            EmailViewModel.SelectedSpecialEmailFilter = 16;
            EmailViewModel.AddQuickStepEmails();
            IsProcessingQuickStep = false;
            NavigateEmailExecute();
        }

        /// <summary>
        /// Send email to app invited persons that are not yet connected
        /// </summary>
        private void QuickStepSendAppInvitationEmailToNotConnectedAppPersonsExecute()
        {
            ResetEmailToFilters();
            IsProcessingQuickStep = true;
            // Template (7, 2) is shared with the single-person and CO app invitation quick steps;
            // only the recipient source differs.
            QuickStepLoadEmailTemplate(7, 2);
            // Special filter 18 selects the recipients that AddQuickStepEmails then adds.
            EmailViewModel.SelectedSpecialEmailFilter = 18;
            EmailViewModel.AddQuickStepEmails();
            IsProcessingQuickStep = false;
            NavigateEmailExecute();
        }

        /// <summary>
        /// Send email app invitation to a person
        /// </summary>
        /// <param name="person"></param>
        private void QuickStepSendAppInvitationEmailToPersonExecute(Person person)
        {
            // A null person leaves the email state untouched and opens no view. No template is
            // loaded on that path either.
            if (person is not null)
            {
                ResetEmailToFilters();
                IsProcessingQuickStep = true;
                QuickStepLoadEmailTemplate(7, 2);
                EmailViewModel.AddEmails(new List<Person>() {person}, EmailSendTypes.To);
                IsProcessingQuickStep = false;
                NavigateEmailExecute();
            }
        }

        /// <summary>
        /// Send app invitation email to the CO
        /// </summary>
        private void QuickStepSendAppInvitationEmailToCOExecute()
        {
            ResetEmailToFilters();
            IsProcessingQuickStep = true;
            QuickStepLoadEmailTemplate(7, 2);
            // Special filter 21 supplies the recipients here, paired with the same app invitation
            // template as the other app invitations.
            EmailViewModel.SelectedSpecialEmailFilter = 21;
            EmailViewModel.AddQuickStepEmails();
            IsProcessingQuickStep = false;
            NavigateEmailExecute();
        }

        /// <summary>
        /// Send email to app persons using an old version
        /// </summary>
        private void QuickStepSendEmailToAppPersonsWithOldVersionExecute()
        {
            ResetEmailToFilters();
            IsProcessingQuickStep = true;
            QuickStepLoadEmailTemplate(7, 3);
            // Special filter 19 supplies the recipients, paired with template (7, 3).
            EmailViewModel.SelectedSpecialEmailFilter = 19;
            EmailViewModel.AddQuickStepEmails();
            IsProcessingQuickStep = false;
            NavigateEmailExecute();
        }
        #endregion

        #region Group Email Related
        /// <summary>
        /// Check if a field service group is selected
        /// </summary>
        private bool CanQuickStepSendEmailToFieldServiceGroupExecute()
        {
            // Guards the execute method below, which reads SelectedFieldServiceGroup.ID without a
            // null check of its own.
            return GroupsAndFamiliesFieldServiceGroupsViewModel.SelectedFieldServiceGroup != null;
        }

        /// <summary>
        /// Selected field service group
        /// </summary>
        private void QuickStepSendEmailToFieldServiceGroupExecute()
        {
            ResetEmailToFilters();
            IsProcessingQuickStep = true;
            // Every person in PersonsListHere whose FieldServiceGroupID equals the selected
            // group's ID becomes a To recipient. No template is loaded for this quick step.
            EmailViewModel.AddEmails(NWSDataObject.PersonsListHere.Where(x => x.FieldServiceGroupID == GroupsAndFamiliesFieldServiceGroupsViewModel.SelectedFieldServiceGroup.ID).ToList(), EmailSendTypes.To);
            IsProcessingQuickStep = false;
            NavigateEmailExecute();
        }

        /// <summary>
        /// Check if has a selection and person count
        /// </summary>
        private bool CanQuickStepSendEmailToOtherGroupExecute()
        {
            // Requires a selected group with at least one member ID, which the execute method
            // relies on.
            return GroupsAndFamiliesOtherGroupsViewModel.SelectedOtherGroup != null && GroupsAndFamiliesOtherGroupsViewModel.SelectedOtherGroup.PersonsInGroup.Count > 0;
        }

        /// <summary>
        /// Selected other group
        /// </summary>
        private void QuickStepSendEmailToOtherGroupExecute()
        {
            ResetEmailToFilters();
            IsProcessingQuickStep = true;
            List<Person> persons = new();
            // PersonsInGroup holds string IDs, which are matched against Person.ID; IDs with no
            // matching person are skipped. The Contains check keeps each person once.
            foreach (string personID in GroupsAndFamiliesOtherGroupsViewModel.SelectedOtherGroup.PersonsInGroup)
            {
                Person person = NWSDataObject.PersonsListHere.FirstOrDefault((x) => x.ID == personID);
                if (person is not null && !persons.Contains(person))
                {
                    persons.Add(person);
                }
                EmailViewModel.AddEmails(persons, EmailSendTypes.To);
            }
            IsProcessingQuickStep = false;
            NavigateEmailExecute();
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Loads quick step email template
        /// </summary>
        /// <param name="categoryID"></param>
        /// <param name="templateID"></param>
        private void QuickStepLoadEmailTemplate(int categoryID, int templateID)
        {
            // Sets the group index to 0 here even though ResetEmailToFilters also does so, which
            // covers callers that load a template without resetting first.
            NWSDataObject.SelectedGroupIndex = 0;
            // The category is set before the lookups, and both lookups also filter on CategoryID
            // themselves.
            EmailViewModel.SelectedEmailTemplateCategory = categoryID;
            EmailViewModel.EmailTemplatesCustomSelected = true;
            // A custom template is matched by LinkID, while the default fallback is matched by its
            // own ID. For example, (3, 8) first looks for a custom template in category 3 with
            // LinkID 8, then for the default template with ID 8.
            EmailViewModel.SelectedCustomEmailTemplate = EmailViewModel.EmailTemplatesInCategory.FirstOrDefault((x) => x.CategoryID == categoryID && x.LinkID == templateID && x.Custom == true);
            // The custom flag is set to true beforehand and turned off only when no custom
            // template matched, so the flag ends up agreeing with whichever template was picked.
            if (EmailViewModel.SelectedCustomEmailTemplate == null)
            {
                EmailViewModel.EmailTemplatesCustomSelected = false;
                EmailViewModel.SelectedDefaultEmailTemplate = EmailViewModel.EmailTemplatesInCategory.FirstOrDefault((x) => x.CategoryID == categoryID && x.ID == templateID);
            }
            EmailViewModel.LoadEmailTemplateExecute(false);
        }

        /// <summary>
        /// Resets email to filters
        /// </summary>
        private void ResetEmailToFilters()
        {
            // Both the email entries and the persons to email are cleared, so any recipients added
            // later start from an empty set.
            EmailViewModel.Emails.Clear();
            EmailViewModel.PersonsToEmail.Clear();
            NWSDataObject.SelectedEmailToAssignFilter = 0;
            NWSDataObject.SelectedEmailToPersonsFilter = 0;
            NWSDataObject.SelectedGroupIndex = 0;
            EmailViewModel.SelectedSpecialEmailFilter = 0;
            // Rebuilds the filtered person list after every filter has been put back to 0, so
            // callers read a list that reflects the reset.
            EmailViewModel.SetEmailToPersonsFilteredList();
        }

        /// <summary>
        /// Generates a random password from the given characters
        /// </summary>
        /// <param name="characters"></param>
        /// <param name="length"></param>
        private static string GenerateResetPassword(string characters, int length)
        {
            // Requires a non-empty character set, because the modulo below divides by its length.
            // A length of 0 returns an empty string.
            char[] result = new char[length];
            byte[] buffer = new byte[1];
            // The limit is the largest multiple of the set size that fits in a byte. Bytes at or
            // above it are discarded so every character is equally likely. With the 31-character
            // set used for resets, 256 % 31 = 8, giving a limit of 248; bytes 0 to 247 map 8 times
            // onto each character, and bytes 248 to 255 are drawn again.
            int limit = 256 - (256 % characters.Length);
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                int index = 0;
                // Index advances only on accepted bytes, so the loop keeps drawing until all
                // positions are filled.
                while (index < length)
                {
                    // A cryptographic generator is used rather than System.Random, because the
                    // result becomes a login password.
                    rng.GetBytes(buffer);
                    if (buffer[0] < limit)
                    {
                        result[index++] = characters[buffer[0] % characters.Length];
                    }
                }
            }
            return new string(result);
        }
        #endregion
        #endregion

        #region Commands

        #region Quick Step Commands

        #region Email Commands
        /// <summary>
        /// Each read of these properties creates a new RelayCommand, so the command objects are not
        /// shared between bindings.
        /// </summary>
        public ICommand QuickStepSendPublicTalkCoordinatorEmail { get { return new RelayCommand<string>(QuickStepSendPublicTalkCoordinatorEmailExecute); } }
        public ICommand QuickStepSendPublicSpeakerHospitalityReminder { get { return new RelayCommand(QuickStepSendPublicSpeakerHospitalityReminderExecute); } }
        #endregion

        #region Person Commands
        /// <summary>
        /// The int? parameter type lets a null selection reach both the can-execute and execute
        /// methods without a cast failure.
        /// </summary>
        public ICommand QuickStepSendInvitationEmailToSelectedSharedPerson { get { return new RelayCommand<int?>(QuickStepSendInvitationEmailToSelectedSharedPersonExecute, CanQuickStepSendInvitationEmailToSelectedSharedPersonExecute); } }
        public ICommand QuickStepSendInvitationEmailToAllNotConnectedSharedPersons { get { return new RelayCommand(QuickStepSendInvitationEmailToAllNotConnectedSharedPersonsExecute, CanQuickStepSendInvitationEmailToAllNotConnectedSharedPersonsExecute); } }
        public ICommand QuickStepSendAppInvitationEmailToNotConnectedAppPersons { get { return new RelayCommand(QuickStepSendAppInvitationEmailToNotConnectedAppPersonsExecute); } }
        public ICommand QuickStepSendAppInvitationEmailToPerson { get { return new RelayCommand<Person>(QuickStepSendAppInvitationEmailToPersonExecute); } }
        public ICommand QuickStepSendAppInvitationEmailToCO { get { return new RelayCommand(QuickStepSendAppInvitationEmailToCOExecute); } }
        public ICommand QuickStepSendEmailToAppPersonsWithOldVersion { get { return new RelayCommand(QuickStepSendEmailToAppPersonsWithOldVersionExecute); } }
        #endregion

        #region Group Commands
        public ICommand QuickStepSendEmailToFieldServiceGroup { get { return new RelayCommand(QuickStepSendEmailToFieldServiceGroupExecute, CanQuickStepSendEmailToFieldServiceGroupExecute); } }
        public ICommand QuickStepSendEmailToOtherGroup { get { return new RelayCommand(QuickStepSendEmailToOtherGroupExecute, CanQuickStepSendEmailToOtherGroupExecute); } }
        #endregion

        #endregion

        #region Data Tab Commands
        public ICommand SendDataToApp { get { return new RelayCommand(SendDataToAppExecute); } }
        private void SendDataToAppExecute()
        {
            // When the app is not connected, the app view is shown instead of the send view, with
            // false as its argument.
            if (NWSDataObject.AppConnector.AppStatus == AppStatus.Connected)
            {
                SelectSendAppDataViewExecute();
            }
            else
            {
                SelectAppViewExecute(false);
            }
        }
        public ICommand ClearAppDataToSend { get { return new RelayCommand(ClearAppDataToSendExecute); } }
        private void ClearAppDataToSendExecute()
        {
            // Clearing happens only when the confirmation dialog returns true; closing it or
            // cancelling leaves the queued data unchanged.
            CustomAreYouSure customAreYouSure = new CustomAreYouSure
            {
                Owner = Application.Current.MainWindow,
                DataContext = this,
            };
            bool? customWarningResult = customAreYouSure.ShowDialog();
            if (customWarningResult == true)
            {
                // Clears every kind of queued app data at once.
                NWSDataObject.ClearAppDataToSend(AppDataToSendTypes.All);
            }
        }
        #endregion

        #region Login Commands
        /// <summary>
        /// Enter password command
        /// </summary>
        public ICommand EnterPassword { get { return new RelayCommand(EnterPasswordExecuteAsync, CanEnterPasswordExecute); } }
        private bool CanEnterPasswordExecute()
        {
            // Blank or whitespace-only input keeps the command disabled, so an empty password is
            // never hashed.
            return !string.IsNullOrWhiteSpace(Password);
        }
        private async void EnterPasswordExecuteAsync()
        {
            // Resetting the flag first hides an earlier failure message while this attempt runs.
            NWSDataObject.PasswordIncorrect = false;
            // The stored setting holds a SHA-256 hash, so the typed password is hashed and the two
            // hashes are compared as strings.
            if (EncryptionHelper.GetStringSha256Hash(Password) == NWSDataObject.Settings.ProgramPassword)
            {
                // The plain-text password is cleared from the bound property as soon as it
                // matches.
                Password = "";
                NWSDataObject.PasswordValid = true;
                try
                {
                    if (UpdateConnector is not null)
                    {
                        // The update check runs on a thread-pool thread, and any exception it
                        // throws is discarded so login still completes.
                        await Task.Run(() => { UpdateConnector.CheckForUpdatesExecute(); });
                    }
                }
                catch (Exception) { }
                // A mismatch between the recorded and the running version is taken as a new
                // version. The recorded value is updated first, so the updates view opens only
                // once per version.
                if (NWSDataObject.Settings.CurrentProgramVersion != NWSDataObject.Settings.ProgramVersion)
                {
                    NWSDataObject.Settings.CurrentProgramVersion = NWSDataObject.Settings.ProgramVersion;
                    SelectUpdatesViewExecute(false);
                }
            }
            else
            {
                // A wrong password costs a two-second wait, during which PasswordWaiting is true,
                // before PasswordIncorrect is shown.
                NWSDataObject.PasswordWaiting = true;
                await Task.Delay(2000);
                NWSDataObject.PasswordWaiting = false;
                NWSDataObject.PasswordIncorrect = true;
            }
        }

        /// <summary>
        /// Reset password command
        /// </summary>
        public ICommand ResetPassword { get { return new RelayCommand(ResetPasswordExecute); } }
        private void ResetPasswordExecute()
        {
            CustomAreYouSure customAreYouSure = new CustomAreYouSure
            {
                Owner = Application.Current.MainWindow,
                DataContext = this,
            };
            // Nothing is generated or sent unless the user confirms.
            bool? customWarningResult = customAreYouSure.ShowDialog();
            if (customWarningResult == true)
            {
                // The recovery address in settings must be valid; otherwise an error is shown and
                // the password is unchanged.
                if (HelperMethods.EmailAddressValid(NWSDataObject.Settings.Email))
                {
                    // An 8-character password is built from the 31-character set given here.
                    string password = GenerateResetPassword("abcdefghijkmnpqrstvwxyz23456789", 8);
                    SMTPEmailResult emailResult = SMTPEmailer.SendResetPasswordEmail(NWSDataObject.Config.SMTP_HOST, NWSDataObject.Config.SMTP_USERNAME, NWSDataObject.Config.SMTP_PASSWORD, NWSDataObject.Config.SMTP_PORT, NWSDataObject.Settings.Email, password);
                    // The stored hash is replaced only after the email is reported as sent, so a
                    // failed send leaves the old password working.
                    if (emailResult.ResultType == EmailResultTypes.Sent)
                    {
                        NWSDataObject.Settings.ProgramPassword = EncryptionHelper.GetStringSha256Hash(password);
                        Application.Current.Dispatcher.Invoke(() => { new CustomMessageInformationMedium(NWSDataObject.ProgramUI.PasswordResetMessage, NWSDataObject.ProgramUI.PasswordRecoveryEmail + ": " + NWSDataObject.Settings.Email, "") { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog(); });
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(() => { new CustomErrorSmallView(emailResult.ErrorMessage, "") { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog(); });
                    }
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() => { new CustomErrorSmallView(NWSDataObject.ProgramUI.ValidPasswordRecoveryEmailNotFound, "") { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog(); });
                }
            }
        }
        #endregion

        #region Beta Report Commands

        #region Beta Report Attachment Commands
        /// <summary>
        /// Navigate to the attachments view
        /// </summary>
        public ICommand OpenBetaAttachments { get { return new RelayCommand(OpenBetaAttachmentsExecute); } }
        private void OpenBetaAttachmentsExecute()
        {
            // ShowDialog blocks until the attachments window closes. The change notification
            // afterwards lets the bound AttachmentsText pick up any attachments added or removed
            // in it.
            new EmailAttachmentsView { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            RaisePropertyChanged("AttachmentsText");
        }

        /// <summary>
        /// Add an email attachment
        /// </summary>
        public ICommand AddEmailAttachmentFromFile { get { return new RelayCommand(AddEmailAttachmentFromFileExecute, CanAddEmailAttachmentFromFileExecute); } }
        private bool CanAddEmailAttachmentFromFileExecute()
        {
            // The command stays enabled while the list holds five or fewer attachments.
            return EmailAttachments.Count <= 5;
        }
        private void AddEmailAttachmentFromFileExecute()
        {
            OpenFileDialog openDialog = new OpenFileDialog();
            bool? result = openDialog.ShowDialog();
            // An attachment is added only if the dialog returned true and a file exists at the
            // chosen path. The display name is the file name without its folder.
            if (result == true && openDialog.FileName != "" && File.Exists(openDialog.FileName))
            {
                EmailAttachments.Add(new EmailAttachment { Name = Path.GetFileName(openDialog.FileName), FilePath = openDialog.FileName });
            }
        }

        /// <summary>
        /// Removes the selected attachment
        /// </summary>
        public ICommand RemoveEmailAttachment { get { return new RelayCommand(RemoveEmailAttachmentExecute, CanRemoveEmailAttachmentExecute); } }
        private bool CanRemoveEmailAttachmentExecute()
        {
            // Keeps the remove command disabled until an attachment is selected.
            return SelectedEmailAttachment is not null;
        }
        private void RemoveEmailAttachmentExecute()
        {
            EmailAttachments.Remove(SelectedEmailAttachment);
        }
        #endregion

        #region Beta Report Send Report Commands
        /// <summary>
        /// Navigate to the send report view
        /// </summary>
        public ICommand OpenSendBetaReportView { get { return new RelayCommand(OpenSendBetaReportViewExecute); } }
        private void OpenSendBetaReportViewExecute()
        {
            new BetaVersionTestingSendView { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
        }

        /// <summary>
        /// Sends the beta report
        /// </summary>
        public ICommand SendBetaReport { get { return new RelayCommand(SendBetaReportExecute, CanSendBetaReportExecute); } }
        private bool CanSendBetaReportExecute()
        {
            // Either text box alone is enough to enable sending.
            return !string.IsNullOrWhiteSpace(BetaProblemsFoundText) || !string.IsNullOrWhiteSpace(BetaCommentsText);
        }
        private void SendBetaReportExecute()
        {
            // The last-report version is recorded before the email address is checked.
            NWSDataObject.Settings.LastBetaReportSent = ProgramConstants.MAJOR_VERSION;
            // With an invalid address nothing is sent and no message is shown.
            if (HelperMethods.EmailAddressValid(NWSDataObject.Settings.Email))
            {
                SMTPEmailer.SendBetaReportEmail(NWSDataObject.Config.SMTP_HOST, NWSDataObject.Config.SMTP_USERNAME, NWSDataObject.Config.SMTP_PASSWORD, NWSDataObject.Config.SMTP_PORT, NWSDataObject.Settings.FirstName, NWSDataObject.Settings.Email, BetaProblemsFoundText, BetaCommentsText, EmailAttachments.ToList());
                // The success message is shown after the send call returns; the call's return
                // value is not read.
                Application.Current.Dispatcher.Invoke(() => { new CustomMessageInformationSmallView(NWSDataObject.ProgramUI.SentSuccessfully) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog(); });
            }
        }
        #endregion

        #endregion

        #region Feedback Request Commands
        public ICommand FeedbackRemindLater { get { return new RelayCommand(FeedbackRemindLaterExecute); } }
        private void FeedbackRemindLaterExecute()
        {
            // Marks feedback as not yet provided and clears the positive feedback text.
            NWSDataObject.Settings.FeedbackProvided = false;
            NWSDataObject.FeedbackPositiveText = "";
        }
        #endregion
        #endregion
    }
}
