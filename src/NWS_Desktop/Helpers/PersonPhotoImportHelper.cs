using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace NWS_Desktop.Helpers
{
    /// <summary>
    /// Takes person photos out of a zip of JPG files.
    /// </summary>
    internal static class PersonPhotoImportHelper
    {
        /// <summary>
        /// Each JPG whose name (without extension) is a person's ID or "FirstName LastName" is saved
        /// as "ID.jpg" in the Photos folder of the program data. Returns the log: one line for each
        /// photo saved or not matched.
        /// </summary>
        internal static string OpenImportPersonPhotosZipFileAllAtOnce(string zipFileName, CongregationDataViewModel nwsDataObject)
        {
            string log = string.Empty;
            string photosFolder = Path.Combine(ProgramConstants.MY_DATA_FOLDER, "Photos");
            try
            {
                Directory.CreateDirectory(photosFolder);
                using ZipArchive zip = ZipFile.OpenRead(zipFileName);
                foreach (ZipArchiveEntry entry in zip.Entries.Where(e => e.Name.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) || e.Name.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase)))
                {
                    string name = Path.GetFileNameWithoutExtension(entry.Name).Trim();
                    Person person = nwsDataObject.PersonsList.FirstOrDefault(p => p.ID.ToString() == name || string.Equals($"{p.FirstName} {p.LastName}".Trim(), name, StringComparison.OrdinalIgnoreCase));
                    if (person == null)
                    {
                        log += $"{entry.Name}: {nwsDataObject.ProgramUI.Error}" + Environment.NewLine;
                        continue;
                    }
                    entry.ExtractToFile(Path.Combine(photosFolder, person.ID + ".jpg"), true);
                    log += $"{entry.Name}: {person.DisplayName}" + Environment.NewLine;
                }
            }
            catch (Exception ex)
            {
                log += ex.ToString();
            }
            return log;
        }
    }
}
