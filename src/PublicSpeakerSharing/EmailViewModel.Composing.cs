/*
 * Holds the compose-screen state of the email view model: the sender and recipient summaries, the
 * person filter, attachments, subject and message text, templates, per-recipient previews, the
 * send mode and the selected log entry. Nearly every computed property reads settings, UI strings
 * or template lists through the context passed to the constructor, so that context must be set
 * before any getter runs. Setters store a value only when it differs, then raise change
 * notifications for the property and for the derived properties that depend on it. Changes to the
 * filter index, the filter period or the search text also rerun UpdateFilteredPersons.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;

namespace PublicSpeakerSharing
{
    internal sealed partial class EmailViewModel : MicroMvvm.ObservableObject
    {
        /// <summary>
        /// Static, so one twenty-second interval is shared by every instance.
        /// </summary>
        private static readonly TimeSpan shortDelay = TimeSpan.FromSeconds(20);

        #region Sending
        private EmailResultTypes sendingStatus = EmailResultTypes.Unsent;
        /// <summary>
        /// SendButtonText is raised as well because the button label is derived from this status;
        /// assigning the same value raises nothing.
        /// </summary>
        public EmailResultTypes SendingStatus { get { return sendingStatus; } set { if (sendingStatus != value) { sendingStatus = value; RaisePropertyChanged(nameof(SendingStatus)); RaisePropertyChanged(nameof(SendButtonText)); } } }
        /// <summary>
        /// Any result other than Unsent, Sent or Error shows no text.
        /// </summary>
        public string SendFromOtherTestingStatusText { get { if (appContext.Settings.SendFromOtherTestingStatusText == EmailResultTypes.Unsent) { return appContext.ProgramUI.Untested; } else if (appContext.Settings.SendFromOtherTestingStatusText == EmailResultTypes.Sent) { return appContext.ProgramUI.TestedOK; } else if (appContext.Settings.SendFromOtherTestingStatusText == EmailResultTypes.Error) { return appContext.ProgramUI.Error; } else { return string.Empty; } } }
        /// <summary>
        /// Picks one of two UI strings from the Gmail signed-in flag in settings, and the Microsoft
        /// property below does the same with its own flag; both read settings on every get.
        /// </summary>
        public string SendFromGoogleAuthenticatedStatusText { get { if (!appContext.Settings.SendFromGmailSignedIn) { return appContext.ProgramUI.NotSignedIn; } else { return appContext.ProgramUI.SignedInSuccessfully; } } }
        public string SendFromMicrosoftAuthenticatedStatusText { get { if (!appContext.Settings.SendFromMicrosoftSignedIn) { return appContext.ProgramUI.NotSignedIn; } else { return appContext.ProgramUI.SignedInSuccessfully; } } }
        /// <summary>
        /// While a send is in progress the same button offers Cancel; every other status, Error
        /// included, shows Send.
        /// </summary>
        public string SendButtonText { get { if (SendingStatus == EmailResultTypes.Sending) { return appContext.ProgramUI.Cancel; } else { return appContext.ProgramUI.Send; } } }
        #endregion

        #region Composing
        /// <summary>
        /// Readonly and assigned only in the constructor, so the settings, UI strings and template
        /// lists that the getters read always come from this one context.
        /// </summary>
        private readonly CongregationDataViewModel appContext;
        /// <summary>
        /// Starts as null until a cancellation source is assigned.
        /// </summary>
        private CancellationTokenSource sendCancellation;
        private EmailTemplate selectedTemplate;

        public EmailViewModel(CongregationDataViewModel context)
        {
            appContext = context;
        }

        //Composing
        private ObservableCollection<Email> emails = new ObservableCollection<Email>();
        /// <summary>
        /// Replacing the whole collection also raises EmailsList; adding to or removing from the
        /// existing collection does not pass through this setter, so it raises neither
        /// notification.
        /// </summary>
        public ObservableCollection<Email> Emails { get { return emails; } set { if (emails != value) { emails = value; RaisePropertyChanged(nameof(Emails)); RaisePropertyChanged(nameof(EmailsList)); } } }
        /// <summary>
        /// Leaves out blind-copy entries and builds a new list on every read.
        /// </summary>
        public List<Email> EmailsList { get { return Emails.Where(a => !a.SendBcc).ToList(); } }

        #region From To Cc and Bcc
        /// <summary>
        /// Both the sender name and the address must be non-empty; with name N and address E the
        /// result is "N &lt;E&gt;", and if either is missing it is empty.
        /// </summary>
        public string FromText { get { if (string.IsNullOrEmpty(appContext.Settings.SenderName) || string.IsNullOrEmpty(appContext.Settings.SenderEmail)) { return string.Empty; } else { return $"{appContext.Settings.SenderName} <{appContext.Settings.SenderEmail}>"; } } }
        /// <summary>
        /// Direct recipients are entries with neither SendCc nor SendBcc set. With three of them
        /// the result is "3 " followed by the Persons string, with one it is that entry's
        /// DisplayName, and with none it is empty.
        /// </summary>
        public string ToText { get { if (Emails.Count(a => !a.SendCc && !a.SendBcc) > 1) { return $"{Emails.Count(a => !a.SendCc && !a.SendBcc)} {appContext.ProgramUI.Persons}"; } else if (Emails.Count(a => !a.SendCc && !a.SendBcc) == 1) { return Emails.FirstOrDefault(a => !a.SendCc && !a.SendBcc).DisplayName; } else { return string.Empty; } } }
        /// <summary>
        /// The count skips entries that also have SendBcc set, so an entry flagged both ways is
        /// counted only as a blind copy.
        /// </summary>
        public string CcText { get { if (Emails.Count(a => !a.SendBcc && a.SendCc) > 1) { return $"{Emails.Count(a => !a.SendBcc && a.SendCc)} {appContext.ProgramUI.Persons}"; } else if (Emails.Count(a => !a.SendBcc && a.SendCc) == 1) { return Emails.FirstOrDefault(a => a.SendCc).DisplayName; } else { return string.Empty; } } }
        /// <summary>
        /// Every entry with SendBcc set counts here, whatever its SendCc flag is.
        /// </summary>
        public string BccText { get { if (Emails.Count(a => a.SendBcc) > 1) { return $"{Emails.Count(a => a.SendBcc)} {appContext.ProgramUI.Persons}"; } else if (Emails.Count(a => a.SendBcc) == 1) { return Emails.FirstOrDefault(a => a.SendBcc).DisplayName; } else { return string.Empty; } } }
        #endregion

        private List<Person> emailToPersonsFilteredList = new List<Person>();
        /// <summary>
        /// The filtered list is replaced as a whole; the notification fires only when a different
        /// list reference is assigned.
        /// </summary>
        public List<Person> EmailToPersonsFilteredList { get { return emailToPersonsFilteredList; } set { if (emailToPersonsFilteredList != value) { emailToPersonsFilteredList = value; RaisePropertyChanged(nameof(EmailToPersonsFilteredList)); } } }

        //Special Filters
        private string emailToViewHeading;
        /// <summary>
        /// These two setters raise no change notification, so a bound view picks up a new value
        /// only when it reads the property again.
        /// </summary>
        public string EmailToViewHeading { get { return emailToViewHeading; } set { emailToViewHeading = value; } }
        private string emailToViewSubheading;
        public string EmailToViewSubheading { get { return emailToViewSubheading; } set { emailToViewSubheading = value; } }

        private int selectedSpecialEmailFilter = 0;
        /// <summary>
        /// A new filter index re-announces the two flags that depend on it and then rebuilds the
        /// filtered person list; the same index does nothing.
        /// </summary>
        public int SelectedSpecialEmailFilter
        {
            get { return selectedSpecialEmailFilter; }
            set
            {
                if (selectedSpecialEmailFilter != value)
                {
                    selectedSpecialEmailFilter = value;
                    RaisePropertyChanged(nameof(SelectedSpecialEmailFilter));
                    RaisePropertyChanged(nameof(IsPublicTalkCoordinatorsSelected));
                    RaisePropertyChanged(nameof(ShowEmailToFilterPeriodsDisplay));
                    UpdateFilteredPersons();
                }
            }
        }
        /// <summary>
        /// True only for filter indices 13 and 14.
        /// </summary>
        public bool IsPublicTalkCoordinatorsSelected { get { return SelectedSpecialEmailFilter == 13 || SelectedSpecialEmailFilter == 14; } }
        /// <summary>
        /// Range(0, 78) gives i from 0 to 77, so the list holds 78 dates, each one month after the
        /// previous, counted from a fixed start. It is a public field, so replacing it raises no
        /// notification.
        /// </summary>
        public List<DateTime> EmailFilterPeriods = Enumerable.Range(0, 78).Select(i => new DateTime(2015, 01, 05).AddMonths(i)).ToList();
        /// <summary>
        /// Each date is passed through FormatWeekRange, and the list is rebuilt on every read.
        /// </summary>
        public List<string> EmailFilterPeriodsDisplay { get { return EmailFilterPeriods.Select(a => FormatWeekRange(a)).ToList(); } }
        /// <summary>
        /// ElementAtOrDefault returns null instead of throwing when the index falls outside 0 to
        /// 77.
        /// </summary>
        public string SelectedEmailFilterPeriodDisplay { get { return EmailFilterPeriodsDisplay.ElementAtOrDefault(SelectedEmailFilterPeriod); } }
        int selectedEmailFilterPeriod = 0;
        /// <summary>
        /// Follows the same pattern as the filter index: it refreshes the display text, then
        /// rebuilds the filtered person list.
        /// </summary>
        public int SelectedEmailFilterPeriod
        {
            get { return selectedEmailFilterPeriod; }
            set
            {
                if (selectedEmailFilterPeriod != value)
                {
                    selectedEmailFilterPeriod = value;
                    RaisePropertyChanged(nameof(SelectedEmailFilterPeriod));
                    RaisePropertyChanged(nameof(SelectedEmailFilterPeriodDisplay));
                    UpdateFilteredPersons();
                }
            }
        }

        /// <summary>
        /// True for filter indices 2 to 8, 10, 11 and 12; false for 0, 1, 9, 13, 14 and any other
        /// index.
        /// </summary>
        public bool ShowEmailToFilterPeriodsDisplay { get { return SelectedSpecialEmailFilter == 2 || SelectedSpecialEmailFilter == 3 || SelectedSpecialEmailFilter == 4 || SelectedSpecialEmailFilter == 5 || SelectedSpecialEmailFilter == 6 || SelectedSpecialEmailFilter == 7 || SelectedSpecialEmailFilter == 8 || SelectedSpecialEmailFilter == 10 || SelectedSpecialEmailFilter == 12 || SelectedSpecialEmailFilter == 11; } }
        /// <summary>
        /// Looks only at the message body, not the subject. It is true if any one of these tags
        /// appears anywhere in the body.
        /// </summary>
        public bool ShowEmailFilterPeriodsDisplay { get { return MessageText.Contains("<MR-DETAILS>") || MessageText.Contains("<Month-Year>") || MessageText.Contains("<Month>") || MessageText.Contains("<Year>") || MessageText.Contains("<Short-Month>") || MessageText.Contains("<Short-Month-Year>") || MessageText.Contains("<Anointed-Month-Year>") || MessageText.Contains("<Previous-Month>"); } }
        /// <summary>
        /// "&lt;MR-DETAILS&gt;" is also one of the tags checked above, so whenever this is true
        /// ShowEmailFilterPeriodsDisplay is true too.
        /// </summary>
        public bool ShowContactDetailsDisplay { get { return MessageText.Contains("<MR-DETAILS>"); } }
        #endregion

        #region To and CC and BCC
        private string personSearchText = string.Empty;
        /// <summary>
        /// Every change to the search text reruns UpdateFilteredPersons.
        /// </summary>
        public string PersonSearchText { get { return personSearchText; } set { if (personSearchText != value) { personSearchText = value; RaisePropertyChanged(nameof(PersonSearchText)); UpdateFilteredPersons(); } } }
        private Person selectedEmailToPerson;
        public Person SelectedEmailToPerson { get { return selectedEmailToPerson; } set { if (selectedEmailToPerson != value) { selectedEmailToPerson = value; RaisePropertyChanged(nameof(SelectedEmailToPerson)); } } }
        private ObservableCollection<Person> personsToEmail = new ObservableCollection<Person>();
        /// <summary>
        /// Holds the people already chosen as recipients, kept apart from the filtered list they
        /// are picked from.
        /// </summary>
        public ObservableCollection<Person> PersonsToEmail { get { return personsToEmail; } set { if (personsToEmail != value) { personsToEmail = value; RaisePropertyChanged(nameof(PersonsToEmail)); } } }
        private Person selectedPersonToEmail;
        public Person SelectedPersonToEmail { get { return selectedPersonToEmail; } set { if (selectedPersonToEmail != value) { selectedPersonToEmail = value; RaisePropertyChanged(nameof(SelectedPersonToEmail)); } } }
        #endregion

        #region Attachments  
        private ObservableCollection<ExportItem> emailAttachments = new ObservableCollection<ExportItem>();
        public ObservableCollection<ExportItem> EmailAttachments { get { return emailAttachments; } set { if (emailAttachments != value) { emailAttachments = value; RaisePropertyChanged(nameof(EmailAttachments)); } } }
        private ExportItem selectedEmailAttachment;
        public ExportItem SelectedEmailAttachment { get { return selectedEmailAttachment; } set { if (selectedEmailAttachment != value) { selectedEmailAttachment = value; RaisePropertyChanged(nameof(SelectedEmailAttachment)); } } }
        /// <summary>
        /// Both this flag and the count below are derived from the collection on each read;
        /// replacing EmailAttachments raises neither of them.
        /// </summary>
        public bool ShowEmailAttachmentsControl { get { return EmailAttachments.Count > 0; } }
        public string NumberOfAttachmentsFormatted { get { return EmailAttachments.Count.ToString(); } }
        /// <summary>
        /// Joins the names with ", " and trims the trailing separator. For example, A with
        /// MultiplePersons set followed by B gives "A &lt;SentIndividually text&gt;, B". Trim also
        /// removes commas or spaces at the very start or end of the names themselves.
        /// </summary>
        public string AttachmentsText { get { string Attachments = string.Empty; foreach (ExportItem Attachment in EmailAttachments) { Attachments += Attachment.Name + (Attachment.MultiplePersons ? $" <{appContext.ProgramUI.SentIndividually}>" : string.Empty) + ", "; } return Attachments.Trim(new char[] { ',', ' ' }); } }
        #endregion

        #region Subject and Email
        private string subjectText = string.Empty;
        /// <summary>
        /// EmailCanSendTogether is raised here and in the message setter because its blocked-term
        /// checks read both texts.
        /// </summary>
        public string SubjectText { get { return subjectText; } set { if (subjectText != value) { subjectText = value; RaisePropertyChanged(nameof(SubjectText)); RaisePropertyChanged(nameof(EmailCanSendTogether)); } } }
        private int subjectCursorPosition;
        public int SubjectCursorPosition { get { return subjectCursorPosition; } set { if (subjectCursorPosition != value) { subjectCursorPosition = value; RaisePropertyChanged(nameof(SubjectCursorPosition)); } } }
        private bool subjectFocused;
        /// <summary>
        /// Only gaining focus updates IsSubjectLastFocused. Losing focus leaves it as it is, so it
        /// keeps track of whether the subject or the message box was focused more recently.
        /// </summary>
        public bool SubjectFocused { get { return subjectFocused; } set { if (subjectFocused != value) { subjectFocused = value; RaisePropertyChanged(nameof(SubjectFocused)); if (value == true) { IsSubjectLastFocused = true; } } } }
        private string messageText = string.Empty;
        public string MessageText { get { return messageText; } set { if (messageText != value) { messageText = value; RaisePropertyChanged(nameof(MessageText)); RaisePropertyChanged(nameof(EmailCanSendTogether)); } } }
        private int messageCursorPosition;
        public int MessageCursorPosition { get { return messageCursorPosition; } set { if (messageCursorPosition != value) { messageCursorPosition = value; RaisePropertyChanged(nameof(MessageCursorPosition)); } } }
        private bool messageFocused;
        /// <summary>
        /// The counterpart of SubjectFocused: focusing the message box marks the subject as no
        /// longer the last focused.
        /// </summary>
        public bool MessageFocused { get { return messageFocused; } set { if (messageFocused != value) { messageFocused = value; RaisePropertyChanged(nameof(MessageFocused)); if (value == true) { IsSubjectLastFocused = false; } } } }
        private bool isSubjectLastFocused;
        public bool IsSubjectLastFocused { get { return isSubjectLastFocused; } set { if (isSubjectLastFocused != value) { isSubjectLastFocused = value; RaisePropertyChanged(nameof(IsSubjectLastFocused)); } } }
        private string selectedEmailTag;
        public string SelectedEmailTag { get { return selectedEmailTag; } set { if (selectedEmailTag != value) { selectedEmailTag = value; RaisePropertyChanged(nameof(SelectedEmailTag)); } } }
        private bool showContactDetails;
        public bool ShowContactDetails { get { return showContactDetails; } set { if (showContactDetails != value) { showContactDetails = value; RaisePropertyChanged(nameof(ShowContactDetails)); } } }
        #endregion

        //Templates
        private int selectedEmailTemplateCategory;
        public int SelectedEmailTemplateCategory { get { return selectedEmailTemplateCategory; } set { if (selectedEmailTemplateCategory != value) { selectedEmailTemplateCategory = value; RaisePropertyChanged(nameof(SelectedEmailTemplateCategory)); RaisePropertyChanged(nameof(EmailTemplatesInCategory)); } } }
        /// <summary>
        /// Default templates are filtered through MatchesTemplateCategory, while custom templates
        /// must have a CategoryID equal to the selected category index. Changing either the
        /// category or the custom flag raises this list.
        /// </summary>
        public List<EmailTemplate> EmailTemplatesInCategory { get { if (!EmailTemplatesCustomSelected) { return appContext.DefaultEmailTemplates.Where(a => MatchesTemplateCategory(a)).ToList(); } else { return appContext.CustomEmailTemplates.Where(a => a.CategoryID == SelectedEmailTemplateCategory).ToList(); } } }
        private bool emailTemplatesCustomSelected;
        public bool EmailTemplatesCustomSelected { get { return emailTemplatesCustomSelected; } set { if (emailTemplatesCustomSelected != value) { emailTemplatesCustomSelected = value; RaisePropertyChanged(nameof(EmailTemplatesCustomSelected)); RaisePropertyChanged(nameof(EmailTemplatesInCategory)); } } }
        private EmailTemplate selectedDefaultEmailTemplate;
        /// <summary>
        /// Each of the two template setters also raises AnyEmailTemplatesSelected, which depends on
        /// both selections.
        /// </summary>
        public EmailTemplate SelectedDefaultEmailTemplate { get { return selectedDefaultEmailTemplate; } set { if (selectedDefaultEmailTemplate != value) { selectedDefaultEmailTemplate = value; RaisePropertyChanged(nameof(SelectedDefaultEmailTemplate)); RaisePropertyChanged(nameof(AnyEmailTemplatesSelected)); } } }
        private EmailTemplate selectedCustomEmailTemplate;
        public EmailTemplate SelectedCustomEmailTemplate { get { return selectedCustomEmailTemplate; } set { if (selectedCustomEmailTemplate != value) { selectedCustomEmailTemplate = value; RaisePropertyChanged(nameof(SelectedCustomEmailTemplate)); RaisePropertyChanged(nameof(AnyEmailTemplatesSelected)); } } }
        /// <summary>
        /// True when a default or a custom template is selected; one selection alone is
        /// enough.
        /// </summary>
        public bool AnyEmailTemplatesSelected { get { return SelectedDefaultEmailTemplate != null || SelectedCustomEmailTemplate != null; } }
        private string newEmailTemplateName;
        public string NewEmailTemplateName { get { return newEmailTemplateName; } set { if (newEmailTemplateName != value) { newEmailTemplateName = value; RaisePropertyChanged(nameof(NewEmailTemplateName)); } } }

        //Ouput
        /// <summary>
        /// One recipient's message as it will be sent, with its placeholders filled in.
        /// </summary>
        public sealed class EmailPreview
        {
            public string DisplayName { get; set; }
            public string Subject { get; set; }
            public string Message { get; set; }
        }
        private List<EmailPreview> emailPreviews = new List<EmailPreview>();
        public List<EmailPreview> EmailPreviews { get { return emailPreviews; } set { if (emailPreviews != value) { emailPreviews = value; RaisePropertyChanged(nameof(EmailPreviews)); } } }
        private EmailPreview selectedEmailPreview;
        public EmailPreview SelectedEmailPreview { get { return selectedEmailPreview; } set { if (selectedEmailPreview != value) { selectedEmailPreview = value; RaisePropertyChanged(nameof(SelectedEmailPreview)); } } }
        /// <summary>
        /// Returns true only when no attachment is marked MultiplePersons and both the subject and
        /// the message pass IsFreeOfBlockedTerms. Otherwise, reading it sets SendIndividually to
        /// true, which also turns SendToAsBCC off, so evaluating this property changes the send
        /// mode.
        /// </summary>
        public bool EmailCanSendTogether
        {
            get
            {
                if (!EmailAttachments.Any(a => a.MultiplePersons) &&
                    HelperMethods.IsFreeOfBlockedTerms(SubjectText) &&
                    HelperMethods.IsFreeOfBlockedTerms(MessageText))
                {
                    return true;
                }
                else
                {
                    SendIndividually = true;
                    return false;
                }
            }
        }
        /// <summary>
        /// Starts in individual mode, which matches the state EmailCanSendTogether forces.
        /// </summary>
        private bool sendIndividually = true;
        /// <summary>
        /// Setting this to true forces SendToAsBCC off; setting it to false leaves SendToAsBCC
        /// unchanged.
        /// </summary>
        public bool SendIndividually { get { return sendIndividually; } set { if (sendIndividually != value) { sendIndividually = value; RaisePropertyChanged(nameof(SendIndividually)); if (value == true) { SendToAsBCC = false; } } } }
        private bool sendToAsBCC = false;
        public bool SendToAsBCC { get { return sendToAsBCC; } set { if (sendToAsBCC != value) { sendToAsBCC = value; RaisePropertyChanged(nameof(SendToAsBCC)); } } }

        private List<string> selectedEmailLogList = new List<string>();
        public List<string> SelectedEmailLogList { get { return selectedEmailLogList; } set { if (selectedEmailLogList != value) { selectedEmailLogList = value; RaisePropertyChanged(nameof(SelectedEmailLogList)); } } }
        private string selectedEmailLogDisplay = string.Empty;
        /// <summary>
        /// After the notification it calls UpdateSelectedEmailDetails, so a newly selected log
        /// entry refreshes its details.
        /// </summary>
        public string SelectedEmailLogDisplay { get { return selectedEmailLogDisplay; } set { if (selectedEmailLogDisplay != value) { selectedEmailLogDisplay = value; RaisePropertyChanged(nameof(SelectedEmailLogDisplay)); UpdateSelectedEmailDetails(); } } }
        private string selectedEmailLogDetails = string.Empty;
        public string SelectedEmailLogDetails { get { return selectedEmailLogDetails; } set { if (selectedEmailLogDetails != value) { selectedEmailLogDetails = value; RaisePropertyChanged(nameof(SelectedEmailLogDetails)); } } }
    }
}
