// Stand-in for the Microsoft.WindowsAPICodePack.Shell library: file and folder dialogs over the WPF (Microsoft.Win32) dialogs.
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Win32;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None,
        Ok,
        Cancel,
    }

    /// <summary>A named file type for a dialog, such as ("CSV file", "*.csv").</summary>
    public class CommonFileDialogFilter
    {
        public CommonFileDialogFilter(string displayName, string extensionList)
        {
            DisplayName = displayName;
            ExtensionList = extensionList;
        }

        public string DisplayName { get; }

        public string ExtensionList { get; }
    }

    /// <summary>Picks one file, or one folder when IsFolderPicker is set; FileName holds the choice.</summary>
    public class CommonOpenFileDialog
    {
        public bool IsFolderPicker { get; set; }

        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            if (IsFolderPicker)
            {
                OpenFolderDialog folderDialog = new OpenFolderDialog();
                if (folderDialog.ShowDialog() != true) return CommonFileDialogResult.Cancel;
                FileName = folderDialog.FolderName;
            }
            else
            {
                OpenFileDialog fileDialog = new OpenFileDialog();
                if (fileDialog.ShowDialog() != true) return CommonFileDialogResult.Cancel;
                FileName = fileDialog.FileName;
            }
            return CommonFileDialogResult.Ok;
        }
    }

    /// <summary>Asks for a file to save to, offering DefaultFileName and the Filters; FileName holds the choice.</summary>
    public class CommonSaveFileDialog
    {
        public Collection<CommonFileDialogFilter> Filters { get; } = new Collection<CommonFileDialogFilter>();

        public string Title { get; set; }

        public string DefaultFileName { get; set; }

        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            SaveFileDialog dialog = new SaveFileDialog
            {
                Title = Title,
                FileName = DefaultFileName,
                Filter = string.Join("|", Filters.Select(filter => filter.DisplayName + "|" + filter.ExtensionList))
            };
            if (dialog.ShowDialog() != true) return CommonFileDialogResult.Cancel;
            FileName = dialog.FileName;
            return CommonFileDialogResult.Ok;
        }
    }
}
