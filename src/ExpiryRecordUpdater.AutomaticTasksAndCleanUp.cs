/*
 * Provides a report of tasks that the automatic-task step newly adds to a congregation, a clean-up
 * routine that deletes several folders under local app data and prunes old log files, and helpers
 * that test or compute week starts on a Monday or Saturday basis. The report and clean-up methods
 * return strings that stay empty when there is nothing to say. The week-start helpers drop the
 * time of day and return Unspecified-kind values, the same Kind that the midnight checks require.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal static partial class ExpiryRecordUpdater
{
    #region Private Methods

    private static string BuildIncompleteTasksReport(CongregationDataViewModel congregation)
    {
        using (DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280950612), null, null, false, false))
        {
            string tasks = string.Empty;

            // Only Get Not Yet Included Tasks
            HashSet<UserTask> addedForPublisher = new HashSet<UserTask>(congregation.TasksUser);

            // This must run after the snapshot. Only tasks it adds to TasksUser are missing from
            // the set, and those are the only ones listed. If it adds nothing, the report is an
            // empty string. Membership follows UserTask's equality.
            DefaultAutomaticTasks.ProcessAutomaticTasks(congregation);

            foreach (UserTask task in congregation.TasksUser.Where(task => !addedForPublisher.Contains(task)))
            {
                // Each listed task gets its own line, with the due date shown in the
                // congregation's short date format.
                tasks += Environment.NewLine + "- " + task.Name + ": " + task.DueDate.ToString(congregation.Settings.ShortDateFormat) + ")" + Environment.NewLine;
            }

            return tasks;
        }
    }

    private static string CleanUpLogFolders()
    {
        string errorsEncountered = string.Empty;

        // One try block covers every step, so the first exception skips all later deletions and
        // the log pruning. It is then logged and reported only by its type name, and an empty
        // result means every step ran.
        try
        {
            // Backup Utility Folders Moved to Local App Data [JWPub Info, Temporary JWPub Files, Temporary Media Download Folder]
            if (Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\" + ProgramConstants.APPLICATION_NAME + @"\JWPubInfo\"))
            {
                // The recursive delete removes the folder together with everything inside it.
                Directory.Delete(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\" + ProgramConstants.APPLICATION_NAME + @"\JWPubInfo\", true);
            }

            if (Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\" + ProgramConstants.APPLICATION_NAME + @"\MediaDownload\"))
            {
                Directory.Delete(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\" + ProgramConstants.APPLICATION_NAME + @"\MediaDownload\", true);
            }

            if (Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\JWPub\"))
            {
                Directory.Delete(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\JWPub\", true);
            }

            if (Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\" + ProgramConstants.APPLICATION_NAME + @"\DATA_EXPORT\"))
            {
                Directory.Delete(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\" + ProgramConstants.APPLICATION_NAME + @"\DATA_EXPORT\", true);
            }

            if (Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\" + ProgramConstants.APPLICATION_NAME + @"\GmailService\"))
            {
                Directory.Delete(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\" + ProgramConstants.APPLICATION_NAME + @"\GmailService\", true);
            }

            // Clean-Up Old Logs
            foreach (var folder in new List<string>() { ProgramConstants.ERROR_LOGS_FOLDER, ProgramConstants.DATA_ADD_UPDATE_DELETE_LOGS_FOLDER, ProgramConstants.DATA_EXPIRED_LOGS_FOLDER, ProgramConstants.DATA_MAINTENANCE_LOGS_FOLDER, ProgramConstants.EMAIL_LOGS_FOLDER })
            {
                // A listed log folder that does not exist is skipped, not treated as an error.
                if (Directory.Exists(folder))
                {
                    foreach (var file in Directory.GetFiles(folder))
                    {
                        FileInfo fInfo = new FileInfo(file);

                        // The check compares against local time. A file last written 31 days ago
                        // is deleted, and one written 29 days ago is kept.
                        if (fInfo.LastWriteTime.AddDays(30) < DateTime.Now)
                        {
                            fInfo.Delete();
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            DiagnosticLogger.WriteErrorLog(ex.ToString(), null, StringResolver.GetString(-280950692), false);
            errorsEncountered += Environment.NewLine + Environment.NewLine + ex.GetType().Name + " when performing Final Clean-Up." + Environment.NewLine;
        }

        return errorsEncountered;
    }
    #endregion

    #region Public Methods

    public static bool IsMondayMidnight(DateTime value)
    {
        // Kind must be Unspecified, so DateTime.Today, which has Local kind, returns false even at
        // Monday midnight.
        return value.DayOfWeek == DayOfWeek.Monday && value.TimeOfDay == TimeSpan.Zero && value.Kind == DateTimeKind.Unspecified;
    }

    private static DateTime GetWeekStartMonday(DateTime day)
    {
        // default equals DateTime.MinValue, so this sentinel passes through unchanged instead of
        // being shifted.
        if (day == DateTime.MinValue)
        {
            return default;
        }

        DateTime clean = new DateTime(day.Year, day.Month, day.Day);
        // A Sunday is moved forward, so it maps to the following Monday rather than the one before
        // it.
        if ((int)clean.DayOfWeek == (int)DayOfWeek.Sunday)
        {
            clean = clean.AddDays(1);
        }

        // For Wednesday, (3 - 1 + 7) % 7 = 2, which steps back two days to Monday. The +7 keeps
        // the value non-negative before the modulo.
        int offset = ((int)clean.DayOfWeek - (int)DayOfWeek.Monday + 7) % 7;
        DateTime monday = clean.AddDays(-offset).Date;

        return DateTime.SpecifyKind(monday, DateTimeKind.Unspecified);
    }

    public static bool IsSaturdayMidnight(DateTime value)
    {
        // This has the same rules as IsMondayMidnight but for Saturday, so a Local or Utc value
        // never matches.
        return value.DayOfWeek == DayOfWeek.Saturday && value.TimeOfDay == TimeSpan.Zero && value.Kind == DateTimeKind.Unspecified;
    }

    private static DateTime GetWeekStartSaturday(DateTime day)
    {
        if (day == DateTime.MinValue)
        {
            return default;
        }

        DateTime clean = new DateTime(day.Year, day.Month, day.Day);
        // A Friday is moved forward, so it maps to the next day's Saturday rather than the
        // previous week's.
        if (clean.DayOfWeek == DayOfWeek.Friday)
        {
            clean = clean.AddDays(1);
        }

        // Saturday is 6, so Thursday gives (4 - 6 + 7) % 7 = 5 and Sunday gives 1. Both land on
        // the preceding Saturday.
        int offset = ((int)clean.DayOfWeek - (int)DayOfWeek.Saturday + 7) % 7;
        DateTime saturday = clean.AddDays(-offset).Date;

        return DateTime.SpecifyKind(saturday, DateTimeKind.Unspecified);
    }
    #endregion
}
