using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ionic.Zip;
using Newtonsoft.Json;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;

namespace NWS_Desktop.Helpers
{
    /// <summary>
    /// Writes the person transfer package that DataFileLoader.ReadPersonTransferPackage reads: the
    /// persons, their publisher reports (when the user may see them) and their emergency contacts,
    /// each as encrypted JSON, in a zip protected like the program's other packages.
    /// </summary>
    internal static class DataExporter
    {
        /// <summary>
        /// Saves the package into the folder. Returns an empty text on success, else the error.
        /// </summary>
        public static string ExportPersonList(CongregationDataViewModel data, string folder, List<Person> persons)
        {
            try
            {
                new FileWriter(data).ClearTempFolder(true);
                Directory.CreateDirectory(ProgramConstants.TEMP_FOLDER);
                List<int> personIDs = persons.Select(p => p.ID).ToList();

                using ZipFile zip = new ZipFile
                {
                    Password = EncryptionHelper.Sha256Hex(data.Config.ZIP_KEY),
                    Encryption = EncryptionAlgorithm.WinZipAes256
                };
                zip.AddFile(WriteTransferFile(data, ProgramConstants.TRANSFER_PERSON_FILENAME, persons), "/");
                if (data.UserAccess.PersonPublisherRecordsAccess != ViewAccessTypes.None)
                    zip.AddFile(WriteTransferFile(data, ProgramConstants.TRANSFER_PUBLISHER_REPORTS_FILENAME, data.PublisherReportsList.Where(r => personIDs.Contains(r.PersonID)).ToList()), "/");
                zip.AddFile(WriteTransferFile(data, ProgramConstants.TRANSFER_EMERGENCY_CONTACTS_FILENAME, data.EmergencyContactsList.Where(c => personIDs.Contains(c.PersonID)).ToList()), "/");
                zip.Save(Path.Combine(folder, $"{data.Congregation.Name} {data.ProgramUI.Persons}.zip"));
                return string.Empty;
            }
            catch (IOException)
            {
                return data.ProgramUI.FileCurrentlyOpenPleaseClose;
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
        }

        private static string WriteTransferFile<T>(CongregationDataViewModel data, string fileName, List<T> items)
        {
            string path = Path.Combine(ProgramConstants.TEMP_FOLDER, fileName);
            File.WriteAllText(path, EncryptionHelper.EncryptArgon2idAES256(JsonConvert.SerializeObject(items), data.Config.PERSONS_TRANSFER_KEY));
            return path;
        }
    }
}
