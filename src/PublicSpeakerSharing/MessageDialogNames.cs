namespace PublicSpeakerSharing
{
    // The program opens its message windows under many names. Each name below is one of the two
    // message windows the program has: MessageDialog7 (lines of text, with OK alone or with
    // Yes and No) and ErrorDetailsDialog (error text that can be copied).

    #region Messages with OK

    public class BasicMessageWindow : MessageDialog7 { public BasicMessageWindow(string message) : base(message, showCancel: false) { } }
    public class Email_Message_Window : MessageDialog7 { public Email_Message_Window(string message) : base(message, showCancel: false) { } }
    public class GrayDialogBox : MessageDialog7 { public GrayDialogBox(string message) : base(message, showCancel: false) { } }
    public class AssignmentWarningDialog : MessageDialog7 { public AssignmentWarningDialog(string message) : base(message, showCancel: false) { } }
    public class InformationDialog : MessageDialog7 { public InformationDialog(string message) : base(message, showCancel: false) { } }
    public class NoInformationToPrintDialog : MessageDialog7 { public NoInformationToPrintDialog(string message) : base(message, showCancel: false) { } }
    public class NoAccessDialog : MessageDialog7 { public NoAccessDialog(string message) : base(message, showCancel: false) { } }
    public class OkMessageBox : MessageDialog7 { public OkMessageBox(string message) : base(message, showCancel: false) { } }
    public class SingleLineMessageWindow : MessageDialog7 { public SingleLineMessageWindow(string message) : base(message, showCancel: false) { } }
    public class SingleMessageDialog : MessageDialog7 { public SingleMessageDialog(string message) : base(message, showCancel: false) { } }
    public class SingleMessageWindow : MessageDialog7 { public SingleMessageWindow(string message) : base(message, showCancel: false) { } }
    public class MessageBoxWindow : MessageDialog7 { public MessageBoxWindow(string message) : base(message, showCancel: false) { } }
    public class MessageBoxYesNo : MessageDialog7 { public MessageBoxYesNo(string message) : base(message, showCancel: false) { } }
    public class WinAcceptWarning : MessageDialog7 { public WinAcceptWarning(string message) : base(message, showCancel: false) { } }
    public class Dialog_Confirmation : MessageDialog7 { public Dialog_Confirmation(string message) : base(message, showCancel: false) { } }
    public class ErrorReport : MessageDialog7 { public ErrorReport(string message) : base(message, showCancel: false) { } }
    public class MustHaveCountPersonOrMoreCampaignWarning : MessageDialog7 { public MustHaveCountPersonOrMoreCampaignWarning(string message) : base(message, showCancel: false) { } }

    public class MessageDialog : MessageDialog7 { public MessageDialog(string title, string detail = "") : base(title, detail, showCancel: false) { } }
    public class TwoLineMessageWindow : MessageDialog7 { public TwoLineMessageWindow(string title, string detail) : base(title, detail, showCancel: false) { } }
    public class MessageWindow2 : MessageDialog7 { public MessageWindow2(string title, string detail) : base(title, detail, showCancel: false) { } }
    public class MessageDialog6 : MessageDialog7 { public MessageDialog6(string header, string title) : base(header, title, showCancel: false) { } }
    public class OpenAlertWindow : MessageDialog7 { public OpenAlertWindow(string title, string detail, string note = "") : base(title, detail, note, showCancel: false) { } }

    public class ThreeLineMessageWindow : MessageDialog7 { public ThreeLineMessageWindow(string title, string detail, string note) : base(title, detail, note, showCancel: false) { } }
    public class ErrorDetailsWindow : MessageDialog7 { public ErrorDetailsWindow(string title, string detail, string note) : base(title, detail, note, showCancel: false) { } }
    public class FileOpenErrorDialog : MessageDialog7 { public FileOpenErrorDialog(string title, string detail, string note) : base(title, detail, note, showCancel: false) { } }
    public class Confirm_OK_Cancel_Window : MessageDialog7 { public Confirm_OK_Cancel_Window(string title, string detail, string note) : base(title, detail, note, showCancel: false) { } }
    public class ContactDetailsDialog : MessageDialog7 { public ContactDetailsDialog(string title, string detail, string note) : base(title, detail, note, showCancel: false) { } }
    public class WinInformationMessageLargeText : MessageDialog7 { public WinInformationMessageLargeText(string title, string text, string note) : base(title, note, detailedText: text, showCancel: false) { } }

    /// <summary>
    /// The OK button carries the label the caller passes.
    /// </summary>
    public class SimpleMessageBox : MessageDialog7
    {
        public SimpleMessageBox(string title, string text, string okText) : base(title, text, showCancel: false)
        {
            btnOk.Content = okText;
        }
    }

    #endregion

    #region Questions with Yes and No

    public class MessageDialog4 : MessageDialog7 { public MessageDialog4(string title, string detail, string note) : base(title, detail, note) { } }
    public class DetailMessageDialog : MessageDialog7 { public DetailMessageDialog(string title, string detail, string note = "") : base(title, detail, note) { } }
    public class PinMessageWindow : MessageDialog7 { public PinMessageWindow(string title, string pin, string note) : base(title, pin, note) { } }

    #endregion

    #region Error texts

    public class ErrorListDialog : ErrorDetailsDialog { public ErrorListDialog(string message) : base(message) { } }
    public class ErrorMessageDialog : ErrorDetailsDialog { public ErrorMessageDialog(string message) : base(message) { } }
    public class ErrorMessageWindow : ErrorDetailsDialog { public ErrorMessageWindow(string message) : base(message) { } }
    public class ExceptionDialog : ErrorDetailsDialog { public ExceptionDialog(string message) : base(message) { } }
    public class AutoAssignFailureMessageBox : ErrorDetailsDialog { public AutoAssignFailureMessageBox(string message) : base(message) { } }
    public class RetryMessageWindow : ErrorDetailsDialog { public RetryMessageWindow(string message) : base(message) { } }
    public class JobErrorPopup : ErrorDetailsDialog { public JobErrorPopup(string message) : base(message) { } }
    public class ErrorDetailsReport : ErrorDetailsDialog { public ErrorDetailsReport(string message) : base(message) { } }
    public class Message_Expander : ErrorDetailsDialog { public Message_Expander(string message) : base(message) { } }
    public class NoInternetOrProblemAccessingDatabase : ErrorDetailsDialog { public NoInternetOrProblemAccessingDatabase(string message) : base(message) { } }
    public class ImportLogWindow : ErrorDetailsDialog { public ImportLogWindow(string log) : base(log) { } }

    #endregion
}
