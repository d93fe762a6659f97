using NWS_Desktop.DataConnection;
using NWS_Desktop.UI_Objects;
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Writes error and data-maintenance logs; every writer swallows its own failures so logging can
/// never crash the caller.
/// </summary>
public static class DiagnosticLogger
{
    /// <summary>
    /// A lock object to ensure only one thread writes to the error log at a time
    /// </summary>
    private static readonly object LogLock = new object();

    /// <summary>
    /// A lock object to ensure only one thread writes to the data maintenance logs at a time
    /// </summary>
    private static readonly object DataMaintenanceLogLock = new object();

    /// <summary>
    /// Appends a time-stamped entry with the program version to the current period's error file;
    /// exception, source and notify are not written.
    /// </summary>
    public static void WriteErrorLog(string message, Exception exception, string source, bool notify)
    {
        try
        {
            lock (LogLock)
            {
                // Make sure the error log folder exists
                Directory.CreateDirectory(ProgramConstants.ERROR_LOGS_FOLDER);

                // Determine the name of the log file
                DateTime now = DateTime.Now;
                // The file name comes from the current day, so entries group into one file a day,
                // named as LogWriter names the error logs.
                string logFileName = Path.Combine(ProgramConstants.ERROR_LOGS_FOLDER, now.ToString(LogWriter.LOG_FILE_DATE_FORMAT) + LogWriter.LOG_FILE_EXTENSION);

                // Write the custom message to the log file
                File.AppendAllText(logFileName, now.ToString(StringResolver.GetString(-280912521)) + StringResolver.GetString(-281011129) + ProgramConstants.MAJOR_VERSION + StringResolver.GetString(-280913476) + ProgramConstants.MINOR_VERSION + StringResolver.GetString(-280914433) + Environment.NewLine + message + Environment.NewLine + Environment.NewLine);
            }
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Overwrites a single fixed log file each call; a failure goes to the error log instead.
    /// </summary>
    public static void WriteLogFile(string contents)
    {
        try
        {
            Directory.CreateDirectory(ProgramConstants.LOGS_FOLDER);
            File.WriteAllText(Path.Combine(ProgramConstants.LOGS_FOLDER, StringResolver.GetString(-281011116)), contents);
        }
        catch (Exception ex)
        {
            WriteErrorLog(StringResolver.GetString(-281010263) + ex, ex, StringResolver.GetString(-281010304), false);
        }
    }

    public static void LogMessage(string message)
    {
    }

    /// <summary>
    /// Used to log the details of data maintenance operations such as downloads, updates, and deletions
    /// </summary>
    public static void WriteMaintenanceLog(string message)
    {
        try
        {
            lock (DataMaintenanceLogLock)
            {
                // Make sure the data maintenance logs folder exists
                Directory.CreateDirectory(ProgramConstants.DATA_MAINTENANCE_LOGS_FOLDER);

                // Determine the name of the log file
                string logFileName = Path.Combine(ProgramConstants.DATA_MAINTENANCE_LOGS_FOLDER, DateTime.Now.ToString(LogWriter.LOG_FILE_DATE_FORMAT) + LogWriter.LOG_FILE_EXTENSION);

                // Write the custom message to the log file
                File.AppendAllText(logFileName, message);
            }
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Records a change for one object, optionally with a hash entry first; null items are ignored.
    /// </summary>
    public static void RecordObjectChange(CongregationDataViewModel viewModel, object item, bool recordHash, bool isUpdate = false, bool isRemoval = false)
    {
        try
        {
            if (item == null)
            {
                return;
            }
            if (recordHash)
            {
                NWS_Desktop.Helpers.DiagnosticLogHelper.RecordFieldChange(item, StringResolver.GetString(-280922194));
            }
            NWS_Desktop.Helpers.DiagnosticLogHelper.RecordRequest(item, recordHash, isUpdate, isRemoval, null);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// As above for each non-null item, passing the selector's result as the request's extra value.
    /// </summary>
    public static void RecordObjects<T>(CongregationDataViewModel viewModel, IEnumerable<T> items, Func<T, object> selector, bool recordHash, bool isUpdate, bool isRemoval)
    {
        try
        {
            if (items == null)
            {
                return;
            }
            foreach (T item in items)
            {
                if (item != null)
                {
                    if (recordHash)
                    {
                        NWS_Desktop.Helpers.DiagnosticLogHelper.RecordFieldChange(item, StringResolver.GetString(-280922194));
                    }
                    NWS_Desktop.Helpers.DiagnosticLogHelper.RecordRequest(item, recordHash, isUpdate, isRemoval, selector(item));
                }
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// A null item is ignored.
    /// </summary>
    public static void RecordExpiredObject(CongregationDataViewModel viewModel, object item)
    {
        try
        {
            if (item == null)
            {
                return;
            }
            NWS_Desktop.Helpers.DiagnosticLogHelper.RecordExpired(item);
        }
        catch (Exception)
        {
        }
    }
}
