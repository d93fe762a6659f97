using System;
using System.IO;
using NWS_Desktop.UI_Objects;

namespace NWS_Desktop.Helpers
{
    /// <summary>
    /// Folders the export pickers start in.
    /// </summary>
    public static class FileSystemExtensions
    {
        /// <summary>
        /// Returns the folder the save picker starts in and the backup folder, which is created
        /// when missing. The picker starts in the backup folder, or on the desktop when the file
        /// is one that is handed on to someone.
        /// </summary>
        public static (string, string) GetBackupDirectory(CongregationDataViewModel data, bool handedOn = false)
        {
            Directory.CreateDirectory(ProgramConstants.AUTOMATIC_BACKUP_FOLDER);
            return (handedOn ? Environment.GetFolderPath(Environment.SpecialFolder.Desktop) : ProgramConstants.AUTOMATIC_BACKUP_FOLDER, ProgramConstants.AUTOMATIC_BACKUP_FOLDER);
        }
    }
}
