// Test-only shim of the Windows Forms type the main screen holds (see the project file).
namespace System.Windows.Forms
{
    public enum DialogResult { None, OK, Cancel, Abort, Retry, Ignore, Yes, No, TryAgain = 10, Continue }
}
