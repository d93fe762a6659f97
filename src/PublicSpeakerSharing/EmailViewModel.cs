/*
 * Edits the recipients, attachments, template and message text of an outgoing email through WPF
 * commands that modal dialogs bind to. Each command property builds a new RelayCommand on every
 * read, pairing an action with a predicate that enables or disables it. CC and BCC editing copies
 * the matching entries of Emails into the PersonsToEmail working list and lets the add/remove
 * commands change that list while a dialog is open. When the dialog closes, the old entries are
 * replaced from the list. The filter predicates decide who may be offered for adding; most exclude
 * people already in PersonsToEmail. After changing state, methods raise PropertyChanged so bound
 * views refresh.
 */
using System;
using System.Linq;

namespace PublicSpeakerSharing
{
    internal sealed partial class EmailViewModel : MicroMvvm.ObservableObject
    {
        #region " =================== [Button Section] =================== "
        #region " -------------------- [Opening Windows] --------------------"
        /// <summary>
        /// Fills PersonsToEmail with the people now marked as CC, shows the picker modally, then
        /// swaps the old CC emails for the edited list. A person is added once even if several CC
        /// emails carry their ID. CC emails whose PersonID matches no entry in
        /// appContext.PersonsList are removed afterwards and not added back.
        /// </summary>
        private void SelectCc()
        {
            EmailToViewHeading = appContext.ProgramUI.SendCc;
            EmailToViewSubheading = appContext.ProgramUI.PersonsToCc;

            PersonsToEmail.Clear();
            // ToList takes a snapshot of the CC emails before the loop starts.
            foreach (NWS_Desktop.Models.Email emailTo in Emails.Where(a => a.SendCc).ToList())
            {
                NWS_Desktop.Models.Person person = appContext.PersonsList.FirstOrDefault(a => a.MatchesPersonIDOrID(emailTo.PersonID));

                if (person != null && !PersonsToEmail.Contains(person))
                {
                    PersonsToEmail.Add(person);
                }
            }

            // The filtered candidate list must be rebuilt after PersonsToEmail changes, so people
            // already chosen are not offered again.
            UpdateFilteredPersons();

            // ShowDialog blocks until the window closes, so the replacement below only runs after
            // the user has finished editing.
            new InfoDialog2 { Owner = System.Windows.Application.Current.MainWindow, DataContext = this }
                .ShowDialog();

            // ToList is needed here because removing from Emails while enumerating the live query
            // would throw InvalidOperationException.
            foreach (NWS_Desktop.Models.Email email in Emails.Where(a => a.SendCc).ToList())
            {
                Emails.Remove(email);
            }

            // Whatever PersonsToEmail holds when the dialog closes becomes the full CC set; an
            // empty list leaves no CC recipients.
            AddRecipientEmails(PersonsToEmail.ToList(), NWS_Desktop.UI_Objects.Enums.EmailSendMode.Cc);
        }

        public System.Windows.Input.ICommand OpenBcc
        {
            get { return new MicroMvvm.RelayCommand(SelectBcc); }
        }

        /// <summary>
        /// Same flow as SelectCc, applied to emails with SendBcc set and re-added in Bcc mode.
        /// </summary>
        private void SelectBcc()
        {
            EmailToViewHeading = appContext.ProgramUI.SendBcc;
            EmailToViewSubheading = appContext.ProgramUI.PersonsToBcc;

            PersonsToEmail.Clear();
            foreach (NWS_Desktop.Models.Email emailTo in Emails.Where(a => a.SendBcc).ToList())
            {
                NWS_Desktop.Models.Person person = appContext.PersonsList.FirstOrDefault(a => a.MatchesPersonIDOrID(emailTo.PersonID));

                if (person != null && !PersonsToEmail.Contains(person))
                {
                    PersonsToEmail.Add(person);
                }
            }

            UpdateFilteredPersons();

            new InfoDialog2 { Owner = System.Windows.Application.Current.MainWindow, DataContext = this }
                .ShowDialog();

            foreach (NWS_Desktop.Models.Email email in Emails.Where(a => a.SendBcc).ToList())
            {
                Emails.Remove(email);
            }

            AddRecipientEmails(PersonsToEmail.ToList(), NWS_Desktop.UI_Objects.Enums.EmailSendMode.Bcc);
        }
        #endregion

        #region " -------------------- [Address List] --------------------"
        #region " - Add Person To Email - "
        public System.Windows.Input.ICommand AddPersonToEmail
        {
            get { return new MicroMvvm.RelayCommand(AddSelectedPerson, CanAddPerson); }
        }

        /// <summary>
        /// A person can only be added when they have both a display name and an email address;
        /// AddAllPersons filters on the same rule.
        /// </summary>
        private bool CanAddPerson()
        {
            return SelectedEmailToPerson != null
                && !String.IsNullOrEmpty(SelectedEmailToPerson.DisplayName)
                && !String.IsNullOrEmpty(SelectedEmailToPerson.Email);
        }

        /// <summary>
        /// Adds no duplicate check of its own, so it relies on the filtered list leaving out people
        /// already added.
        /// </summary>
        private void AddSelectedPerson()
        {
            PersonsToEmail.Add(SelectedEmailToPerson);

            UpdateFilteredPersons();

            // RaisePropertyChanged for PersonsToEmail lets bindings on the list refresh.
            RaisePropertyChanged(nameof(PersonsToEmail));
        }
        #endregion

        #region " - Add All Persons To Email - "
        public System.Windows.Input.ICommand AddAllPersonsToEmail
        {
            get { return new MicroMvvm.RelayCommand(AddAllPersons, CanAddAllPersons); }
        }

        /// <summary>
        /// Enabled only while the filtered candidate list has at least one entry.
        /// </summary>
        private bool CanAddAllPersons()
        {
            return EmailToPersonsFilteredList != null
                && EmailToPersonsFilteredList.Count() > 0;
        }

        /// <summary>
        /// Adds every filtered candidate that has both a display name and an email. Candidates
        /// missing either are skipped without notice.
        /// </summary>
        public void AddAllPersons()
        {
            foreach (NWS_Desktop.Models.Person person in EmailToPersonsFilteredList.Where(a => !String.IsNullOrEmpty(a.DisplayName) && !String.IsNullOrEmpty(a.Email)))
            {
                PersonsToEmail.Add(person);
            }

            UpdateFilteredPersons();

            RaisePropertyChanged(nameof(PersonsToEmail));
        }
        #endregion

        #region " - Remove Person To Email - "
        public System.Windows.Input.ICommand RemovePersonToEmail
        {
            get { return new MicroMvvm.RelayCommand(RemoveSelectedPerson, () => SelectedPersonToEmail != null); }
        }

        /// <summary>
        /// Removing a person makes them a candidate again once UpdateFilteredPersons rebuilds the
        /// filtered list.
        /// </summary>
        private void RemoveSelectedPerson()
        {
            PersonsToEmail.Remove(SelectedPersonToEmail);

            UpdateFilteredPersons();

            RaisePropertyChanged(nameof(PersonsToEmail));
        }
        #endregion

        #region " - Remove All Persons to Email - "
        public System.Windows.Input.ICommand RemoveAllPersonsToEmail
        {
            get { return new MicroMvvm.RelayCommand(() =>
                {
                    PersonsToEmail.Clear();

                    UpdateFilteredPersons();

                    RaisePropertyChanged(nameof(PersonsToEmail));
                },
                CanRemoveAllPersons);
            }
        }

        /// <summary>
        /// Keeps "remove all" disabled when the list is already empty.
        /// </summary>
        private bool CanRemoveAllPersons()
        {
            return PersonsToEmail.Count > 0;
        }
        #endregion
        #endregion

        #region " -------------------- [Attachments List] --------------------"
        public System.Windows.Input.ICommand OpenAttachments
        {
            get { return new MicroMvvm.RelayCommand(OpenAttachmentsDialog); }
        }

        /// <summary>
        /// The attachments window is modal, so the attachment visibility and summary text are only
        /// refreshed after it closes.
        /// </summary>
        private void OpenAttachmentsDialog()
        {
            new InfoWindow { Owner = System.Windows.Application.Current.MainWindow, DataContext = this }
                .ShowDialog();

            RaisePropertyChanged(nameof(ShowEmailAttachmentsControl));
            RaisePropertyChanged(nameof(AttachmentsText));
        }

        #region " - Add Attachment - "
        public System.Windows.Input.ICommand AddEmailAttachmentFromFile
        {
            get { return new MicroMvvm.RelayCommand(() =>
                {
                    // Cancelling the file dialog adds nothing, but AttachmentsText is still
                    // refreshed.
                    Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
                    if (ofd.ShowDialog() == true)
                    {
                        // Checks the path again before building an ExportItem named after the file
                        // part of the path, e.g. "report.pdf" for a full path ending in that name.
                        if (ofd.FileName != String.Empty && System.IO.File.Exists(ofd.FileName))
                        {
                            AddAttachmentOnUiThread(new ExportItem { Name = System.IO.Path.GetFileName(ofd.FileName), FilePath = ofd.FileName });
                        }
                    }

                    RaisePropertyChanged(nameof(AttachmentsText));
                },
                () => EmailAttachments.Count <= 5); }
        }
        #endregion

        #region " - Remove Attachment - "
        public System.Windows.Input.ICommand RemoveEmailAttachment
        {
            get { return new MicroMvvm.RelayCommand(RemoveAttachment, CanRemoveAttachment); }
        }

        private bool CanRemoveAttachment()
        {
            return SelectedEmailAttachment != null;
        }

        /// <summary>
        /// The count text, attachment visibility and summary text all depend on EmailAttachments,
        /// so each is raised after the removal.
        /// </summary>
        private void RemoveAttachment()
        {
            EmailAttachments.Remove(SelectedEmailAttachment);

            RaisePropertyChanged(nameof(NumberOfAttachmentsFormatted));
            RaisePropertyChanged(nameof(ShowEmailAttachmentsControl));
            RaisePropertyChanged(nameof(AttachmentsText));
        }
        #endregion
        #endregion

        #region " -------------------- [Message Section] --------------------"
        #region " - Email Template - "
        public System.Windows.Input.ICommand AddEmailTag
        {
            get { return new MicroMvvm.RelayCommand(AddTagToText, CanAddTag); }
        }

        private bool CanAddTag()
        {
            return !String.IsNullOrWhiteSpace(SelectedEmailTag);
        }

        /// <summary>
        /// Inserts the selected tag at the stored cursor position of whichever field had focus
        /// last. Example: SubjectText "Hello", SubjectCursorPosition 5, tag "X" gives "HelloX". The
        /// position must lie between 0 and the text length, or string.Insert throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void AddTagToText()
        {
            if (IsSubjectLastFocused)
            {
                SubjectText = SubjectText.Insert(SubjectCursorPosition, SelectedEmailTag);
            }
            else
            {
                MessageText = MessageText.Insert(MessageCursorPosition, SelectedEmailTag);
            }

            // Both fields are raised no matter which one changed.
            RaisePropertyChanged(nameof(SubjectText));
            RaisePropertyChanged(nameof(MessageText));
        }

        public System.Windows.Input.ICommand LoadEmailTemplate
        {
            get { return new MicroMvvm.RelayCommand<Boolean?>(ApplyTemplate,
                a =>
                {
                    // Enabled when a template is selected in whichever list (custom or default) is
                    // active.
                    return (!EmailTemplatesCustomSelected && SelectedDefaultEmailTemplate != null) ||
                          (EmailTemplatesCustomSelected && SelectedCustomEmailTemplate != null);
                }); }
        }

        /// <summary>
        /// Replaces the subject and message with the active template's text. Passing true first
        /// asks for confirmation; declining leaves the text unchanged.
        /// </summary>
        public void ApplyTemplate(Boolean? overwriteConfirm)
        {
            // Default template with CategoryID 7 and ID 2 is refused for users whose
            // CongregationAdministration access is None. The check looks only at the default
            // selection, even when the custom list is active.
            if (SelectedDefaultEmailTemplate?.CategoryID == 7 &&
                SelectedDefaultEmailTemplate.ID == 2 &&
                appContext.UserAccess.CongregationAdministration == NWS_Desktop.UI_Objects.Enums.ViewAccessTypes.None)
            {
                new NoAccessDialog(appContext.ProgramUI.UserAccessSorryNoAccess) { Owner = System.Windows.Application.Current.MainWindow, DataContext = this }
                    .ShowDialog();

                return;
            }

            if (overwriteConfirm == true)
            {
                if (!(new NoticeDialog(appContext.ProgramUI.AreYouSure, string.Empty, string.Empty) { Owner = System.Windows.Application.Current.MainWindow, DataContext = this }.ShowDialog() == true))
                {
                    return;
                }
            }

            // Remembers which template was applied; ClearEmailData sets this back to null.
            selectedTemplate = EmailTemplatesCustomSelected ? SelectedCustomEmailTemplate : SelectedDefaultEmailTemplate;

            if (EmailTemplatesCustomSelected)
            {
                // A null template or null field yields an empty string, so the text properties
                // never become null here.
                SubjectText = SelectedCustomEmailTemplate?.Subject ?? String.Empty;
                MessageText = SelectedCustomEmailTemplate?.Message ?? String.Empty;
            }
            else
            {
                SubjectText = SelectedDefaultEmailTemplate?.Subject ?? String.Empty;
                MessageText = SelectedDefaultEmailTemplate?.Message ?? String.Empty;
            }

            RaisePropertyChanged(nameof(SubjectText));
            RaisePropertyChanged(nameof(MessageText));
        }

        public System.Windows.Input.ICommand SaveEmailTemplate
        {
            get { return new MicroMvvm.RelayCommand(SaveTemplate, CanSaveTemplate); }
        }

        private bool CanSaveTemplate()
        {
            return !String.IsNullOrEmpty(NewEmailTemplateName);
        }

        /// <summary>
        /// Saves the current subject and message as a custom template under NewEmailTemplateName.
        /// An existing custom template with that exact name is updated in place; otherwise a new
        /// one is created.
        /// </summary>
        private void SaveTemplate()
        {
            // Switches to the custom list before the lookup, so the saved template becomes the
            // active custom selection.
            EmailTemplatesCustomSelected = true;
            NWS_Desktop.Models.EmailTemplate emailTemplate = appContext.EmailTemplatesList.FirstOrDefault(MatchesCustomTemplateName);

            if (emailTemplate != null)
            {
                // The matching template is changed in place; SaveEmailTemplate is called only for
                // a new template.
                emailTemplate.CategoryID = SelectedEmailTemplateCategory;
                emailTemplate.Subject = SubjectText;
                emailTemplate.Message = MessageText;

                SelectedCustomEmailTemplate = emailTemplate;
            }
            else
            {
                // A new template gets a generated ID and links to the selected default template's
                // ID, or 0 when none is selected.
                NWS_Desktop.Models.EmailTemplate newEmailTemplate = new NWS_Desktop.Models.EmailTemplate
                {
                    ID = appContext.GenerateUniqueTemplateId(),
                    CategoryID = SelectedEmailTemplateCategory,
                    Name = NewEmailTemplateName,
                    Subject = SubjectText,
                    Message = MessageText,
                    Custom = true,
                    LinkID = SelectedDefaultEmailTemplate?.ID ?? 0,
                };

                appContext.SaveEmailTemplate(newEmailTemplate, false);

                SelectedCustomEmailTemplate = newEmailTemplate;
            }

            new MessageDialog2($"{NewEmailTemplateName}{appContext.ProgramUI.SPACECHAR}{appContext.ProgramUI.Saved}") { Owner = System.Windows.Application.Current.MainWindow, DataContext = this }
                .ShowDialog();

            // Clearing the name disables CanSaveTemplate until a new name is typed.
            NewEmailTemplateName = String.Empty;
        }

        public System.Windows.Input.ICommand DeleteEmailTemplate
        {
            get { return new MicroMvvm.RelayCommand(() =>
                {
                    // Deletes only after the user confirms; CanDeleteTemplate ensures a custom
                    // template is selected.
                    if (new NoticeDialog(appContext.ProgramUI.AreYouSure, string.Empty, string.Empty) { Owner = System.Windows.Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
                    {
                        appContext.DeleteEmailTemplate(SelectedCustomEmailTemplate.ID);
                    }
                },
                CanDeleteTemplate); }
        }

        private bool CanDeleteTemplate()
        {
            return EmailTemplatesCustomSelected && SelectedCustomEmailTemplate != null;
        }
        #endregion

        #region " - Formatting - "
        /// <summary>
        /// Builds a seven-day range string from the given date, e.g. a Monday through the following
        /// Sunday, using the configured range format and program culture.
        /// </summary>
        private string FormatWeekRange(DateTime date)
        {
            return NWS_Desktop.Helpers.HelperMethods.GetDateRangeString(date, date.AddDays(6), appContext.Settings.DateRangeFormat, appContext.ProgramLanguageCultureInfo, true, true);
        }
        #endregion

        #region " - Filtering - "
        private bool MatchesTemplateCategory(NWS_Desktop.Models.EmailTemplate et)
        {
            return et.CategoryID == SelectedEmailTemplateCategory;
        }

        /// <summary>
        /// Membership is tested with == against entries in PersonsToEmail; a null person counts as
        /// not added.
        /// </summary>
        private bool IsAlreadyAdded(NWS_Desktop.Models.Person p)
        {
            NWS_Desktop.Models.Person localP = p;

            return (localP != null) && PersonsToEmail.Any(a => (a == localP));
        }

        /// <summary>
        /// Offers a person only if not yet added and their ID, in either form MatchesPersonIDOrID
        /// accepts, is in appContext.pendingIds.
        /// </summary>
        private bool IsEligibleByPersonId(NWS_Desktop.Models.Person p)
        {
            NWS_Desktop.Models.Person localP = p;

            return !IsAlreadyAdded(localP) && appContext.pendingIds.Any(a => localP.MatchesPersonIDOrID(a));
        }

        /// <summary>
        /// These per-group filters all apply the same rule: exclude people already in
        /// PersonsToEmail.
        /// </summary>
        private bool CanAddPersonFilter(NWS_Desktop.Models.Person p)
        {
            return !IsAlreadyAdded(p);
        }

        private bool CanAddSpeaker(NWS_Desktop.Models.Person p)
        {
            return !IsAlreadyAdded(p);
        }

        private bool CanAddGroupMember(NWS_Desktop.Models.Person p)
        {
            return !IsAlreadyAdded(p);
        }

        private bool CanAddAssignee(NWS_Desktop.Models.Person p)
        {
            return !IsAlreadyAdded(p);
        }

        private bool CanAddFieldGroupMember(NWS_Desktop.Models.Person p)
        {
            return !IsAlreadyAdded(p);
        }

        private bool CanAddCongregationPerson(NWS_Desktop.Models.Person p)
        {
            return !IsAlreadyAdded(p);
        }

        /// <summary>
        /// A reporter candidate must not be added yet, must hold a privilege other than No, must be
        /// active, must report here, and must have no entry yet in PublisherReportsList.
        /// </summary>
        private bool IsEligibleReporter(NWS_Desktop.Models.Person p)
        {
            NWS_Desktop.Models.Person localP = p;

            return !IsAlreadyAdded(localP) &&
                    localP.Privilege != NWS_Desktop.UI_Objects.Enums.Privilege.No &&
                    localP.Active &&
                    !localP.DoesNotReportHere &&
                    !appContext.PublisherReportsList.Any(a => localP.MatchesPersonIDOrID(a.PersonID));
        }

        /// <summary>
        /// Shared persons are matched by ID instead of by reference, and qualify only when they
        /// have no devices.
        /// </summary>
        private bool IsSharedPersonAvailable(NWS_Desktop.Models.SharedPerson p)
        {
            var localP = p;

            return !PersonsToEmail.Any(a => a.MatchesPersonIDOrID(localP.ID)) &&
                    !CollectionHelpers.HasElements(localP.Devices);
        }

        /// <summary>
        /// Targets app users who act for themselves (DelegateID 0) and have no device registered in
        /// appContext.Devices.
        /// </summary>
        private bool HasNoDevice(NWS_Desktop.Models.Person p)
        {
            NWS_Desktop.Models.Person localP = p;

            return !IsAlreadyAdded(localP) &&
                    localP.IsAppPerson &&
                    localP.DelegateID == 0 &&
                    !appContext.Devices.Any(a => localP.MatchesPersonIDOrID(a.PersonID));
        }

        /// <summary>
        /// Targets app users with at least one device whose version is blank, shorter than three
        /// characters, or has a first three characters different from LatestAppVersion's. Example:
        /// device "2.4.1" against latest "2.5.0" compares "2.4" with "2.5", so it counts as
        /// outdated.
        /// </summary>
        private bool HasOutdatedAppDevice(NWS_Desktop.Models.Person p)
        {
            NWS_Desktop.Models.Person localP = p;

            return !IsAlreadyAdded(localP) &&
                    localP.IsAppPerson &&
                    localP.DelegateID == 0 &&
                 appContext.Devices.Any(a => localP.MatchesPersonIDOrID(a.PersonID) &&
                         (String.IsNullOrWhiteSpace(a.Version) || a.Version.Length < 3 || a.Version.Substring(0, 3) != appContext.Settings.LatestAppVersion.Substring(0, 3)));
        }

        private bool CanAddDelegate(NWS_Desktop.Models.Person p)
        {
            return !IsAlreadyAdded(p);
        }

        /// <summary>
        /// Only custom templates can match, so a default template with the same name is never
        /// overwritten.
        /// </summary>
        private bool MatchesCustomTemplateName(NWS_Desktop.Models.EmailTemplate et)
        {
            return et.Name == NewEmailTemplateName && et.Custom;
        }
        #endregion

        #region " - Exceptions - "
        /// <summary>
        /// Shows a modal error built from ProgramUI.Error and a resolved string.
        /// </summary>
        private void ShowError()
        {
            new MessageWindow3(appContext.ProgramUI.Error + StringResolver.GetString(-280705318), String.Empty) { Owner = System.Windows.Application.Current.MainWindow, DataContext = this }
                .ShowDialog();
        }
        #endregion
        #endregion

        #region " -------------------- [Sending] --------------------"
        public System.Windows.Input.ICommand SendEmail
        {
            get { return new MicroMvvm.RelayCommand(SendEmails, CanSend); }
        }

        /// <summary>
        /// Sending is never disabled by this predicate.
        /// </summary>
        private Boolean CanSend()
        {
            return true;
        }
        #endregion

        #region " -------------------- [Preview] --------------------"
        public System.Windows.Input.ICommand PreviewEmail
        {
            get { return new MicroMvvm.RelayCommand(PreviewEmailMethod, CanPreview); }
        }

        /// <summary>
        /// Preview needs at least one recipient email and is blocked while a send is in progress.
        /// </summary>
        private Boolean CanPreview()
        {
            return SendingStatus != NWS_Desktop.UI_Objects.Enums.EmailResultTypes.Sending &&
                   Emails.Count() > 0;
        }

        public System.Windows.Input.ICommand CopyPreviewMessage
        {
            get { return new MicroMvvm.RelayCommand(CopyPreview); }
        }

        /// <summary>
        /// The confirmation dialog appears even when no preview is selected and nothing was copied.
        /// </summary>
        private void CopyPreview()
        {
            if (SelectedEmailPreview != null)
            {
                System.Windows.Clipboard.SetText(SelectedEmailPreview.Message);
            }

            new MessageDialog2(appContext.ProgramUI.CopiedClipboard) { Owner = System.Windows.Application.Current.MainWindow, DataContext = this }
                                                .ShowDialog();
        }
        #endregion

        #region " -------------------- [Sent] --------------------"
        public System.Windows.Input.ICommand OpenSendLog
        {
            get { return new MicroMvvm.RelayCommand(OpenSendLogDialog, CanOpenSendLog); }
        }

        private Boolean CanOpenSendLog()
        {
            return true;
        }

        /// <summary>
        /// The log name list is reloaded from DataService and the display cleared before the window
        /// opens, so it never shows text from an earlier selection.
        /// </summary>
        private void OpenSendLogDialog()
        {
            SelectedEmailLogDisplay = String.Empty;
            SelectedEmailLogList = appContext.DataService.ListEmailLogNames();

            new SendLogWindow { Owner = System.Windows.Application.Current.MainWindow, DataContext = this }
                .ShowDialog();
        }
        #endregion

        #region " -------------------- [Main] --------------------"
        public System.Windows.Input.ICommand ClearEmail
        {
            get { return new MicroMvvm.RelayCommand(ClearEmailData, CanClearEmail); }
        }

        private bool CanClearEmail()
        {
            // Clearing is blocked only while a send is in progress.
            return !(SendingStatus == NWS_Desktop.UI_Objects.Enums.EmailResultTypes.Sending);
        }

        /// <summary>
        /// After confirmation, resets the email to an unsent, empty state: recipients, working
        /// list, attachments, subject, message and applied template.
        /// </summary>
        private void ClearEmailData()
        {
            if (new NoticeDialog(appContext.ProgramUI.AreYouSure, string.Empty, string.Empty) { Owner = System.Windows.Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
            {
                SendingStatus = NWS_Desktop.UI_Objects.Enums.EmailResultTypes.Unsent;

                Emails.Clear();
                PersonsToEmail.Clear();
                EmailAttachments.Clear();
                // The chained assignment sets MessageText to empty and then SubjectText to the
                // same value.
                SubjectText = MessageText = String.Empty;
                selectedTemplate = null;

                RaisePropertyChanged(nameof(SelectedEmailTemplateCategory));
                // Some notifications use names returned by StringResolver instead of nameof.
                RaisePropertyChanged(StringResolver.GetString(-280705032));
                RaisePropertyChanged(StringResolver.GetString(-280705073));
                RaisePropertyChanged(nameof(ShowEmailAttachmentsControl));
                RaisePropertyChanged(nameof(AttachmentsText));
                RaisePropertyChanged(StringResolver.GetString(-280700114));
            }
        }
        #endregion
        #endregion
    }
}
