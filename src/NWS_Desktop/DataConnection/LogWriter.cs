/*
 * Writes the program's text logs to files under the configured log folders. The error,
 * maintenance, data-change and expiry logs each append to one file per day, named by the current
 * date. The startup log is overwritten on each call, and the connection log keeps its newest
 * entries first and is trimmed to 20,000 characters. The startup and connection writers report
 * their own failures through WriteErrorLog, while the other writers ignore theirs.
 */
using Google.Cloud.Firestore;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using System;
using System.IO;

namespace NWS_Desktop.DataConnection
{
    public static class LogWriter
    {
        /// <summary>
        /// The error and maintenance logs are named by the day in this format plus this extension,
        /// for example 2024-03-05.txt; the Logs screen reads the day back from the name.
        /// </summary>
        public const string LOG_FILE_DATE_FORMAT = "yyyy-MM-dd";
        public const string LOG_FILE_EXTENSION = ".txt";

        /// <summary>
        /// Appends a header line (date, time, ERROR, major and minor version) followed by the error
        /// text and a blank line to today's error file.
        /// </summary>
        public static void WriteErrorLog(string error)
        {
            string errorLogFilenamePath = Path.Combine(ProgramConstants.ERROR_LOGS_FOLDER, DateTime.Now.ToString(LOG_FILE_DATE_FORMAT) + LOG_FILE_EXTENSION);
            string log = DateTime.Now.ToString("yyyy-MM-dd") + " " + DateTime.Now.ToString("HH:mm:ss") + " ERROR (" + ProgramConstants.MAJOR_VERSION + " " + ProgramConstants.MINOR_VERSION + ")" + Environment.NewLine + error + Environment.NewLine + Environment.NewLine;

            try
            {
                File.AppendAllText(errorLogFilenamePath, log);
            }
            catch (Exception) { }
        }

        public static void WriteStartupLog(string startupLog)
        {
            try
            {
                // WriteAllText replaces the previous contents, so only the most recent startup is
                // kept.
                File.WriteAllText(ProgramConstants.LOGS_FOLDER + @"\Last Startup Log.txt", startupLog);
            }
            catch (Exception err) { WriteErrorLog("WriteStartupLog() " + err.ToString()); }
        }
        public static void WriteConnectionLog(string log)
        {
            try
            {
                string path = ProgramConstants.LOGS_FOLDER + @"\Recent Connection Log.txt";
                string currentInfo = File.Exists(path) ? File.ReadAllText(path) : "";
                // The new log goes in front of the existing text, so the file reads newest first.
                string combined = log + currentInfo;

                // trim to 20,000 characters
                if (combined.Length > 20_000)
                {
                    // The last separator marks the start of the oldest logged run, so cutting
                    // there drops that whole run. For example, with 25,000 characters and the last
                    // separator at 18,000, 18,000 characters are kept.
                    int sepIndex = combined.LastIndexOf("=== NWS Desktop Connect and Sync all Shared Data ===",
                                                       StringComparison.Ordinal);
                    // A separator at index 0 means the text holds only one run, so nothing is cut
                    // here and the hard limit below applies instead.
                    if (sepIndex > 0 && sepIndex < combined.Length - "=== NWS Desktop Connect and Sync all Shared Data ===".Length)
                    {
                        combined = combined.Substring(0, sepIndex);
                    }
                    // Dropping one run may still leave more than the limit, so the text is then
                    // cut at exactly 20,000 characters, which loses the oldest text.
                    if (combined.Length > 20_000)
                    {
                        combined = combined.Substring(0, 20_000);
                    }
                }
                File.WriteAllText(path, combined);
            }
            catch (Exception err) { WriteErrorLog("WriteConnectionLog() " + err); }
        }
        public static void WriteDataMaintenanceLog(string dataMaintenanceLog)
        {
            string dataMaintenanceLogFilenamePath = Path.Combine(ProgramConstants.DATA_MAINTENANCE_LOGS_FOLDER, DateTime.Now.ToString(LOG_FILE_DATE_FORMAT) + LOG_FILE_EXTENSION);

            try
            {
                File.AppendAllText(dataMaintenanceLogFilenamePath, dataMaintenanceLog);
            }
            catch (Exception) { }
        }

        public static void WriteAddUpdateDeleteDataLog(NWSDataObject nwsDataObject, dynamic data, bool deleted, bool fromSharing = false, bool fromApp = false)
        {
            // The folder constant is joined by plain concatenation rather than Path.Combine.
            string dataLogFilenamePath = ProgramConstants.DATA_ADD_UPDATE_DELETE_LOGS_FOLDER + DateTime.Now.ToString("yyyy-MM-dd") + ".txt";
            string log = DateTime.Now.ToString("yyyy-MM-dd") + " " + DateTime.Now.ToString("HH:mm:ss") + " ";

            if (deleted)
                log += $"{nwsDataObject.ProgramUI.Delete.ToUpper()} ";
            else
                log += $"{nwsDataObject.ProgramUI.AddUpdate.ToUpper()} ";

            log += HelperMethods.GetDataLogTypeName(nwsDataObject, data);
            // When both flags are set, fromSharing takes precedence over fromApp.
            string source = "from Local";
            if (fromSharing) source = "from Sharing";
            else if (fromApp) source = "from NW Publisher app";
            // Because data is dynamic, ID and Timestamp are resolved at run time, and a missing
            // member throws outside the try.
            log += " (ID: " + data.ID + ", timestamp: " + data.Timestamp + ", " + source + ")" + Environment.NewLine;

            try
            {
                File.AppendAllText(dataLogFilenamePath, log);
            }
            catch (Exception) { }
        }

        public static void WriteExpiredDataLog(NWSDataObject nwsDataObject, dynamic data)
        {
            string dataLogFilenamePath = ProgramConstants.DATA_EXPIRED_LOGS_FOLDER + DateTime.Now.ToString("yyyy-MM-dd") + ".txt";
            string log = DateTime.Now.ToString("yyyy-MM-dd") + " " + DateTime.Now.ToString("HH:mm:ss") + " ";

            // data.ExpiryDate must hold a value, because .Value is read below before the try. The
            // date is formatted with the user's short date format setting.
            DateTime? expDate = data.ExpiryDate;
            log += HelperMethods.GetDataLogTypeName(nwsDataObject, data);
            log += " (ID: " + data.ID + ", timestamp: " + data.Timestamp + ", Expiry Date: " + expDate.Value.ToString(nwsDataObject.Settings.ShortDateFormat) + ")" + Environment.NewLine;
            
            try
            {
                File.AppendAllText(dataLogFilenamePath, log);
            }
            catch (Exception) { }
        }

    }
}
