// Test-only shim: WPF's file dialogs (Microsoft.Win32), with real WPF's names and the members the program sets. No
// dialog opens here: the test answers one as its user would (CommonDialog.Answer picks the file and gives the result),
// and one that no test answers fails the test, as a window's dialog does.
namespace Microsoft.Win32
{
    public abstract class CommonDialog
    {
        /// <summary>The test's answer to the next file dialog shown: given the dialog, it returns the result.</summary>
        public static System.Func<CommonDialog, bool?> Answer { get; set; }

        public virtual bool? ShowDialog() => Answer != null ? Answer(this) : throw new System.InvalidOperationException("A test opened the dialog " + GetType().Name);
    }

    public abstract class FileDialog : CommonDialog
    {
        public bool AddExtension { get; set; } = true;

        public string DefaultExt { get; set; }

        public string FileName { get; set; }

        public string Filter { get; set; }
    }

    public sealed class SaveFileDialog : FileDialog { }
}
