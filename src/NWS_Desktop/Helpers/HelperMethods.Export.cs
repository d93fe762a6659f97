using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Ionic.Zip;
using NWS_Desktop.UI_Objects;

namespace NWS_Desktop.Helpers
{
    public static partial class HelperMethods
    {
        /// <summary>
        /// Writes the congregation's data as a .nws file: the archive of the encrypted data sets
        /// that an automatic backup holds. Returns an empty string, or the error.
        /// </summary>
        public static string ExportFile(string fileName, CongregationDataViewModel data)
        {
            try
            {
                data.FileWriter.EncryptWriteAllBackupData(true);
                using (var xZip = new ZipFile())
                {
                    xZip.Password = EncryptionHelper.Sha256Hex(data.Config.ZIP_KEY);
                    xZip.Encryption = EncryptionAlgorithm.WinZipAes256;
                    xZip.AddDirectory(ProgramConstants.TEMP_FOLDER);
                    xZip.Save(fileName);
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
        }

        /// <summary>
        /// Reads a .nws file written by ExportFile: its data sets are unpacked into the data folder
        /// and read in, as after a restored backup. Returns the load log, or the error.
        /// </summary>
        public static string ImportXML(string fileName, CongregationDataViewModel data)
        {
            try
            {
                string xFolder = Path.GetFullPath(ProgramConstants.MY_DATA_FOLDER) + Path.DirectorySeparatorChar;
                using (var xZip = ZipFile.Read(fileName))
                {
                    var xOutside = xZip.FirstOrDefault(a => !Path.GetFullPath(Path.Combine(xFolder, a.FileName)).StartsWith(xFolder, StringComparison.OrdinalIgnoreCase));
                    if (xOutside != null) { throw new InvalidDataException(xOutside.FileName); }
                    xZip.Password = EncryptionHelper.Sha256Hex(data.Config.ZIP_KEY);
                    xZip.ExtractAll(xFolder, ExtractExistingFileAction.OverwriteSilently);
                }
                var (xSuccess, xLog, xError) = data.RunStartupChecks(Stopwatch.StartNew(), true);
                return xSuccess ? xLog : xLog + xError;
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
        }
    }
}
