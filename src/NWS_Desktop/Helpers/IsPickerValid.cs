using Microsoft.Win32;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NWS_Desktop.Helpers
{
    /// <summary>
    /// Asks for files (or a folder) and checks the answer: ForOpen picks files to read, ForSave a file to
    /// write, ForFolder a folder; WithExtension sets the extension and the rules; Show shows the picker and gives
    /// the checked result.
    /// </summary>
    public class IsPickerValid
    {
        public class PickedFile
        {
            public string FileName { get; set; }
        }

        enum PickerMode { Open, Save, Folder }

        readonly string caption;
        PickerMode mode = PickerMode.Open;
        string extension = string.Empty;
        AddFileExtension addExtension = AddFileExtension.Required;
        FileExistsValidate existsRule = FileExistsValidate.YesMustExist;
        int count = 1;
        string initialDirectory = string.Empty;

        public bool IsValid { get; private set; }
        public List<string> ErrorMessages { get; } = new();
        public List<PickedFile> Files { get; } = new();

        public IsPickerValid(string caption)
        {
            this.caption = caption;
        }

        public IsPickerValid ForOpen() { mode = PickerMode.Open; return this; }

        public IsPickerValid ForSave() { mode = PickerMode.Save; return this; }

        public IsPickerValid ForFolder() { mode = PickerMode.Folder; return this; }

        /// <summary>
        /// The directory is used only when useDirectory is set.
        /// </summary>
        public IsPickerValid WithExtension(string extension, AddFileExtension addExtension = AddFileExtension.Required, FileExistsValidate existsRule = FileExistsValidate.YesMustExist, int count = 1, bool useDirectory = false, string directory = "")
        {
            this.extension = "." + (extension ?? string.Empty).TrimStart('.');
            this.addExtension = addExtension;
            this.existsRule = existsRule;
            this.count = count;
            initialDirectory = useDirectory ? directory : string.Empty;
            return this;
        }

        public IsPickerValid Show()
        {
            string filter = $"{caption} (*{extension})|*{extension}";
            string[] names;
            if (mode == PickerMode.Folder)
            {
                var dialog = new OpenFolderDialog { Title = caption, InitialDirectory = initialDirectory };
                names = dialog.ShowDialog() == true ? new[] { dialog.FolderName } : new string[0];
            }
            else if (mode == PickerMode.Save)
            {
                var dialog = new SaveFileDialog { Title = caption, Filter = filter, InitialDirectory = initialDirectory, OverwritePrompt = false };
                names = dialog.ShowDialog() == true ? new[] { dialog.FileName } : new string[0];
            }
            else
            {
                var dialog = new OpenFileDialog { Title = caption, Filter = filter, InitialDirectory = initialDirectory, Multiselect = count > 1 };
                names = dialog.ShowDialog() == true ? dialog.FileNames : new string[0];
            }

            if (names.Length == 0)
                ErrorMessages.Add(caption);
            foreach (string picked in names)
            {
                string name = picked;
                if (mode != PickerMode.Folder && addExtension == AddFileExtension.Required && !name.EndsWith(extension, System.StringComparison.OrdinalIgnoreCase))
                    name += extension;
                bool exists = mode == PickerMode.Folder ? Directory.Exists(name) : File.Exists(name);
                // A folder is always picked to write into, so only files are held to the rule.
                if (mode != PickerMode.Folder && exists != (existsRule == FileExistsValidate.YesMustExist))
                    ErrorMessages.Add(name);
                else
                    Files.Add(new PickedFile { FileName = name });
            }
            if (mode == PickerMode.Open && Files.Count > count)
                ErrorMessages.Add(caption);
            IsValid = ErrorMessages.Count == 0;
            return this;
        }
    }
}
