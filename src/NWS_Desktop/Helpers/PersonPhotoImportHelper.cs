using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace NWS_Desktop.Helpers
{
    /// <summary>
    /// Takes person photos out of a zip of JPG files, or a folder of them.
    /// </summary>
    internal static class PersonPhotoImportHelper
    {
        internal static string OpenImportPersonPhotosZipFileAllAtOnce(string zipFileName, CongregationDataViewModel nwsDataObject)
        {
            try
            {
                using ZipArchive zip = ZipFile.OpenRead(zipFileName);
                return SavePhotos(nwsDataObject, nwsDataObject.PersonsList, zip.Entries.Select(e => (e.Name, (Action<string>)(path => e.ExtractToFile(path, true)))));
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
        }

        /// <summary>
        /// Each JPG whose name (without extension) is one of the persons' ID or "FirstName LastName" is
        /// saved as "ID.jpg" in the Photos folder of the program data. Returns the log: one line for
        /// each photo saved or not matched.
        /// </summary>
        internal static string SavePhotos(CongregationDataViewModel nwsDataObject, IEnumerable<Person> persons, IEnumerable<(string FileName, Action<string> SaveTo)> photos)
        {
            string log = string.Empty;
            string photosFolder = Path.Combine(ProgramConstants.MY_DATA_FOLDER, "Photos");
            try
            {
                Directory.CreateDirectory(photosFolder);
                foreach (var (fileName, saveTo) in photos.Where(p => p.FileName.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) || p.FileName.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase)))
                {
                    string name = Path.GetFileNameWithoutExtension(fileName).Trim();
                    Person person = persons.FirstOrDefault(p => p.ID.ToString() == name || string.Equals($"{p.FirstName} {p.LastName}".Trim(), name, StringComparison.OrdinalIgnoreCase));
                    if (person == null)
                    {
                        log += $"{fileName}: {nwsDataObject.ProgramUI.Error}" + Environment.NewLine;
                        continue;
                    }
                    saveTo(Path.Combine(photosFolder, person.ID + ".jpg"));
                    log += $"{fileName}: {person.DisplayName}" + Environment.NewLine;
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
