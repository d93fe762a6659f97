/*
 * Runs a fixed sequence of automatic data-maintenance steps over the congregation data model and
 * gathers what they report into one maintenance log. WriteSharingChangeLog is the entry point. It
 * marks the change source, and when server time is known it uses HasChangesAsync to flag data
 * types with items newer than the server. It then runs the repair steps: some always, others only
 * when the user may edit the matching data type. Each step returns an empty string or text that is
 * appended under a label. The steps shown here remove an old folder, correct settings, roll the
 * next-year meeting days over, align three congregation sub-object IDs, and fix congregation event
 * expiry and weekend data. Failures are logged and rethrown, while the finally block always
 * records completion, writes any log and ends the source change.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Globalization;
using System.IO;
using System.Linq;
using ProgramConstants = NWS_Desktop.UI_Objects.ProgramConstants;

internal static partial class ExpiryRecordUpdater
{
    /// <summary>
    /// Tells whether any record of the data type was changed here after sinceTimestamp, looking at
    /// currentItems or, when none are given, at the data type's records. The data type's own
    /// timestamp is raised to the newest change, so that change goes out with the next push.
    /// </summary>
    internal static Task<bool> HasChangesAsync(CongregationDataViewModel app, DataTypes dataType, long sinceTimestamp, Dictionary<string, IExpiringItem> currentItems)
    {
        // The work runs as a thread-pool task, but the caller shown here blocks on it with
        // GetAwaiter().GetResult(), so in practice the result is used synchronously.
        return Task.Run(() =>
        {
            // Takes the highest Timestamp among the items, for example 250 from timestamps 100,
            // 250 and 180. DefaultIfEmpty(0) makes an empty collection give 0 instead of letting
            // Max throw. A null currentItems falls back to AccessRules.GetItemsByKey for this data
            // type.
            long newest = (currentItems ?? AccessRules.GetItemsByKey(dataType, app)).Values.Select(item => item.Timestamp).DefaultIfEmpty(0).Max();
            // Equal values count as unchanged: a newest of 250 with a sinceTimestamp of 250
            // returns false, and nothing is written.
            if (newest <= sinceTimestamp)
            {
                return false;
            }
            // The timestamp is only ever raised. If the stored data timestamp is already 300 and
            // newest is 250, it stays 300, yet the method still returns true because 250 is past
            // sinceTimestamp.
            if (newest > AccessRules.GetDataTimestamp(dataType, app))
            {
                AccessRules.SetDataTimestamp(dataType, app, newest);
            }
            return true;
        });
    }

    /// <summary>
    /// Runs every maintenance step in a fixed order and writes the combined, labelled results to
    /// the maintenance log. Steps guarded by AccessRules.CanEditDataType run only with edit rights
    /// on that data type. A few steps run unconditionally, and one of two person publisher record
    /// steps is chosen by access level.
    /// </summary>
    internal static void WriteSharingChangeLog(CongregationDataViewModel app)
    {
        // Changes made from here on are attributed to automatic maintenance. The matching
        // EndSourceChange sits in the finally block, so the pair stays balanced even when a step
        // throws.
        app.BeginSourceChange(SharingDataChangeSource.AutomaticDataMaintenance);
        // The "N" format gives 32 hex digits without hyphens. The same id tags the operation's
        // details and the final completion entry, so the two diagnostic records can be matched.
        var sessionId = Guid.NewGuid().ToString("N");
        using var operation = DiagnosticLogHelper.BeginOperation(component: "auto_maintenance",
                                                                 details: () => new
                                                                 {
                                                                     SessionID = sessionId
                                                                 });
        // startTime is taken before any step runs, so the log header shows when maintenance began.
        // wasLoaded stays false unless every step returns normally, and the finally block uses it
        // to choose between OperationCompleted and Failed.
        var startTime = DateTime.Now; var wasLoaded = false;
        // Holds the labelled sections. If it is still empty or whitespace at the end, no
        // maintenance log entry is written at all.
        var log = string.Empty;
        try
        {
            // Comparing with true lets a null connector skip the block just like a connector that
            // has no server time.
            if (app.SharingConnector1?.HasServerTime == true)
            {
                // The server timestamp is the threshold. Any data type with an item newer than it
                // is logged as uploaded_changes, and HasChangesAsync raises that type's data
                // timestamp.
                var serverTime = app.SharingConnector1.ServerTimestamp(false);
                // Enum.GetValues covers every DataTypes member, so each data type is checked,
                // including any added later.
                foreach (var dataType in Enum.GetValues(typeof(DataTypes)).Cast<DataTypes>())
                {
                    // Passing null makes HasChangesAsync read the items from AccessRules instead
                    // of from a supplied dictionary.
                    if (HasChangesAsync(app, dataType, serverTime, null).GetAwaiter().GetResult())
                        log += "uploaded_changes:" + dataType.ToString() + Environment.NewLine;
                }
            }

            // Each step returns an empty string when it has nothing to report. The
            // IsNullOrWhiteSpace check keeps the step's label out of the log in that case, and
            // every later step follows the same pattern. This step and the next run without any
            // permission check.
            var result = RemoveOldSharingLogsFolder(app);
            if (!string.IsNullOrWhiteSpace(result))
                log += "name_card_file_storage_usage:" + Environment.NewLine + result + Environment.NewLine;

            result = FixPersonListDisplayIndex(app);
            if (!string.IsNullOrWhiteSpace(result))
                log += "selected_person_list_option_index_recovery:" + Environment.NewLine + result + Environment.NewLine;

            // Both steps in this block depend on Congregation edit rights. They change
            // app.Congregation and app.CongregationApp, so both are skipped for users who cannot
            // edit congregation data.
            if (AccessRules.CanEditDataType(app, DataTypes.Congregation))
            {
                result = CorrectNextYear(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "current_congregation_id_recovery:" + Environment.NewLine + result + Environment.NewLine;

                result = MatchCongregationAppId(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "current_congregation_id_matching:" + Environment.NewLine + result + Environment.NewLine;
            }

            // Aligns the schedule object's ID with the congregation's ID, but only for users who
            // may edit congregation schedules.
            if (AccessRules.CanEditDataType(app, DataTypes.CongregationSchedule))
            {
                result = MatchCongregationScheduleId(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "current_congregation_schedule_id_matching:" + Environment.NewLine + result + Environment.NewLine;
            }

            // Does the same alignment for the territory object, gated on the CongregationTerritory
            // permission.
            if (AccessRules.CanEditDataType(app, DataTypes.CongregationTerritory))
            {
                result = MatchCongregationTerritoryId(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "current_congregation_territory_id_matching:" + Environment.NewLine + result + Environment.NewLine;
            }

            // Event expiry repairs, and the move of weekend values onto meeting schedules, run
            // only with CongregationEvent edit rights.
            if (AccessRules.CanEditDataType(app, DataTypes.CongregationEvent))
            {
                result = CorrectCongregationEventExpiryDates(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "living_witness_events_expiry_date:" + Environment.NewLine + result + Environment.NewLine;
            }

            if (AccessRules.CanEditDataType(app, DataTypes.CongregationFieldServiceReport))
            {
                result = UpdateFieldServiceReports(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "field_service_report_recovery:" + Environment.NewLine + result + Environment.NewLine;
            }

            if (AccessRules.CanEditDataType(app, DataTypes.FieldServiceGroup))
            {
                result = UpdateFieldServiceGroups(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "field_service_group_until_date_recovery:" + Environment.NewLine + result + Environment.NewLine;
            }

            if (AccessRules.CanEditDataType(app, DataTypes.OtherGroup))
            {
                result = UpdateOtherGroups(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "other_group_day_recovery:" + Environment.NewLine + result + Environment.NewLine;
            }

            if (AccessRules.CanEditDataType(app, DataTypes.Family))
            {
                result = UpdateFamilies(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "long_term_study_member_matching:" + Environment.NewLine + result + Environment.NewLine;
            }

            // Four public talk steps share this single permission check and always run in this
            // order when it passes.
            if (AccessRules.CanEditDataType(app, DataTypes.AssignmentPublicTalk))
            {
                result = UpdateCircuits(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "public_talk_schedule_matching:" + Environment.NewLine + result + Environment.NewLine;

                result = UpdatePublicSpeakerCongregations(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "public_talk_schedule_recovery:" + Environment.NewLine + result + Environment.NewLine;

                result = UpdatePublicSpeakers(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "public_talk_schedule_talk_theme_recovery:" + Environment.NewLine + result + Environment.NewLine;

                result = UpdatePublicSpeakerRequests(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "public_talk_schedule_checked_out_recovery:" + Environment.NewLine + result + Environment.NewLine;
            }

            if (AccessRules.CanEditDataType(app, DataTypes.MeetingAttendanceRecord))
            {
                result = UpdateMeetingAttendanceRecords(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "meeting_attendance_recovery:" + Environment.NewLine + result + Environment.NewLine;
            }

            if (AccessRules.CanEditDataType(app, DataTypes.LiteratureItem))
            {
                result = UpdateLiteratureRequests(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "literature_item_next_year_recovery:" + Environment.NewLine + result + Environment.NewLine;
            }

            // Three steps depend on AwayPeriod edit rights; each one's output is appended under
            // its own label.
            if (AccessRules.CanEditDataType(app, DataTypes.AwayPeriod))
            {
                result = BuildPersonIssuesLog(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "away_period_start_date_after_end_date_correction:" + Environment.NewLine + result + Environment.NewLine;

                result = BuildAwayPeriodsLog(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "away_period_end_date_orphaning:" + Environment.NewLine + result + Environment.NewLine;

                result = BuildEmergencyContactsLog(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "expired_person_away_period_deletion:" + Environment.NewLine + result + Environment.NewLine;
            }

            // Exactly one of the two steps runs, depending on whether PersonPublisherRecordsAccess
            // equals ViewAccessTypes.Edit.
            if (app.UserAccess.PersonPublisherRecordsAccess == ViewAccessTypes.Edit)
            {
                result = BuildDateMaintenanceLog(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "person_publisher_record_in_service_matching:" + Environment.NewLine + result + Environment.NewLine;
            }
            else
            {
                result = BuildDuplicateMaintenanceLog(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "person_publisher_record_congregation_ids_recovery:" + Environment.NewLine + result + Environment.NewLine;
            }

            // Three CLM steps share this one permission check.
            if (AccessRules.CanEditDataType(app, DataTypes.CLMAssignment))
            {
                result = BuildClmScheduleReport(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "clm_assignment_talk_theme_recovery:" + Environment.NewLine + result + Environment.NewLine;

                result = BuildClmAssignmentReport(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "clm_assignment_song_recovery:" + Environment.NewLine + result + Environment.NewLine;

                result = CollectStaleLocalNeeds(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "clm_assignment_book_number_recovery:" + Environment.NewLine + result + Environment.NewLine;
            }

            if (AccessRules.CanEditDataType(app, DataTypes.AssignmentWeekend))
            {
                result = BuildWeekendScheduleReport(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "assignment_session_date_recovery:" + Environment.NewLine + result + Environment.NewLine;
            }

            // This step runs when either of the two permissions holds, unlike the other blocks,
            // which each test a single data type.
            if (AccessRules.CanEditDataType(app, DataTypes.AssignmentWeekend) ||
                AccessRules.CanEditDataType(app, DataTypes.AssignmentFieldService))
            {
                result = BuildAssignmentReport(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "fs_talk_theme_recovery:" + Environment.NewLine + result + Environment.NewLine;
            }

            if (AccessRules.CanEditDataType(app, DataTypes.Duty))
            {
                result = BuildDutyReport(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "duty_recovery:" + Environment.NewLine + result + Environment.NewLine;
            }

            // Three field service meeting steps run under this one permission.
            if (AccessRules.CanEditDataType(app, DataTypes.FieldServiceMeeting))
            {
                result = ExpireFieldServiceLocations(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "fs_released_date_recovery:" + Environment.NewLine + result + Environment.NewLine;

                result = BuildMeetingSummary(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "fs_duration_recovery:" + Environment.NewLine + result + Environment.NewLine;

                result = BuildPublicWitnessingSummary(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "fs_cart_name_recovery:" + Environment.NewLine + result + Environment.NewLine;
            }

            // Both steps use the same label, so if both report something the log shows two
            // sections with the same heading.
            if (AccessRules.CanEditDataType(app, DataTypes.MaintenanceTask))
            {
                result = ExpireMaintenanceTaskCategories(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "maintenance_task_type_recovery:" + Environment.NewLine + result + Environment.NewLine;

                result = ExpireMaintenanceTasks(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "maintenance_task_type_recovery:" + Environment.NewLine + result + Environment.NewLine;
            }

            if (AccessRules.CanEditDataType(app, DataTypes.COVisitActivity))
            {
                result = ExpireCoVisitActivities(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "next_year_activity_recovery:" + Environment.NewLine + result + Environment.NewLine;
            }

            // Two schedule steps run in order under the Schedule permission.
            if (AccessRules.CanEditDataType(app, DataTypes.Schedule))
            {
                result = RemoveDuplicateMemorialSchedules(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "schedule_visit_date_recovery:" + Environment.NewLine + result + Environment.NewLine;

                result = EnsureMemorialSchedule(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "schedule_publisher_deletion:" + Environment.NewLine + result + Environment.NewLine;
            }

            // Seven territory steps run in sequence under one Territory permission check.
            if (AccessRules.CanEditDataType(app, DataTypes.Territory))
            {
                result = BuildTerritoryReport(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "region_number_recovery:" + Environment.NewLine + result + Environment.NewLine;

                result = BuildAddressReport(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "address_already_archived:" + Environment.NewLine + result + Environment.NewLine;

                result = BuildAddressUpdateLog(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "territory_cut_open_street_map_coordinates_recovery:" + Environment.NewLine + result + Environment.NewLine;

                result = BuildAssignmentNotice(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "territory_boundary_configuration_modernized:" + Environment.NewLine + result + Environment.NewLine;

                result = BuildCategoryExpiryLog(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "neighborhood_area_coveing_area_type_renaming:" + Environment.NewLine + result + Environment.NewLine;

                result = BuildAreaExpiryLog(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "missing_territory_number_report:" + Environment.NewLine + result + Environment.NewLine;

                result = BuildLabelUpdateLog(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "bounded_territory_number_role_publisher_update:" + Environment.NewLine + result + Environment.NewLine;
            }

            if (AccessRules.CanEditDataType(app, DataTypes.UserTask))
            {
                result = BuildTaskExpiryLog(app);
                if (!string.IsNullOrWhiteSpace(result))
                    log += "earlier_version_user_task_recording:" + Environment.NewLine + result + Environment.NewLine;
            }

            // The last three steps run for every user, with no permission check. CleanUpLogFolders
            // is the only step that takes no app argument.
            result = BuildIncompleteTasksReport(app);
            if (!string.IsNullOrWhiteSpace(result))
                log += "active_spare_blackout_dates_excursion_records_recovery:" + Environment.NewLine + result + Environment.NewLine;

            result = BuildDeviceExpiryLog(app);
            if (!string.IsNullOrWhiteSpace(result))
                log += "monthly_yearly_territory_report_data_migration:" + Environment.NewLine + result + Environment.NewLine;

            result = CleanUpLogFolders();
            if (!string.IsNullOrWhiteSpace(result))
                log += "old_shared_data_removal:" + Environment.NewLine + result + Environment.NewLine;

            // Reached only when every step has returned without throwing. This is what marks the
            // run as completed in the finally block.
            wasLoaded = true;
        }
        catch (Exception ex)
        {
            // The failure is captured to the diagnostic log and summarised in the maintenance log
            // by type and HResult. The throw then rethrows the original exception with its stack
            // trace, and the finally block still runs before it leaves the method.
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed,
                                      "auto_maintenance",
                                      () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(ex)),
                                      false);
            log += "failed:" + Environment.NewLine + "type:" + ex.GetType().FullName + ", hresult:" + ex.HResult.ToString() + Environment.NewLine;
            throw;
        }
        finally
        {
            // Runs on both paths. After a failure, this adds a second diagnostic entry of kind
            // Failed next to the captured failure written in the catch block.
            DiagnosticLogHelper.Write(wasLoaded ? DiagnosticLogHelper.LogEventKind.OperationCompleted : DiagnosticLogHelper.LogEventKind.Failed,
                                      "auto_maintenance",
                                      () => new
                                      {
                                          SessionID = sessionId,
                                          WasLoaded = wasLoaded
                                      },
                                      false);

            // The header timestamp uses the invariant culture and a fixed pattern, so its text
            // does not depend on the user's regional settings. The header is written on one line,
            // and the collected sections follow after a line break.
            if (!string.IsNullOrWhiteSpace(log))
            {
                DiagnosticLogger.WriteMaintenanceLog(startTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) +
                                                     "; type: " +
                                                     app.ProgramUI.AutomaticDataMaintenance.ToUpper() +
                                                     "; version: " + ProgramConstants.MAJOR_VERSION +
                                                     "; sub-version: " + ProgramConstants.MINOR_VERSION.ToString() +
                                                     "; congregation id: " +
                                                     Environment.NewLine +
                                                     log +
                                                     Environment.NewLine);
            }

            // Because this sits in finally, the automatic-maintenance change source is always
            // ended, even when a step threw.
            app.EndSourceChange(SharingDataChangeSource.AutomaticDataMaintenance);
        }

        // Runs only when no exception escaped, since the catch rethrows; a failed run leaves the
        // UI refresh to other code.
        app.RefreshOnUiThread();
    }

    /// <summary>
    /// Deletes the folder named by ProgramConstants.OLD_SHARING_LOGS_FOLDER if it exists, and
    /// returns an empty string when there is no such folder.
    /// </summary>
    static string RemoveOldSharingLogsFolder(CongregationDataViewModel app)
    {
        var result = string.Empty;
        if (Directory.Exists(ProgramConstants.OLD_SHARING_LOGS_FOLDER))
        {
            try
            {
                // recursive: true removes the folder's files and subfolders too; without it,
                // deleting a non-empty folder throws.
                Directory.Delete(path: ProgramConstants.OLD_SHARING_LOGS_FOLDER,
                                 recursive: true);
                result = result + "old_sharing_logs_folder_removed:" + ProgramConstants.OLD_SHARING_LOGS_FOLDER + Environment.NewLine;
            }
            catch (Exception ex)
            {
                // The catch keeps a failed delete from aborting the rest of maintenance. It
                // records the folder and the exception's type name, so the failure still shows up
                // in the log.
                result = result + "failed_to_remove_old_sharing_logs_folder:" + ProgramConstants.OLD_SHARING_LOGS_FOLDER + ", hresult:" + ex.GetType().Name + "." + Environment.NewLine;
            }
        }

        return result;
    }

    /// <summary>
    /// Makes two independent settings checks, so the result can contain a line from each. The
    /// changes are made on app.Settings directly.
    /// </summary>
    static string FixPersonListDisplayIndex(CongregationDataViewModel app)
    {
        using var operation = DiagnosticLogHelper.BeginOperation(component: "fix_person_list_display_index");
        var result = string.Empty;
        // A negative index is reset to 0. The log line shows the old and new values, so -1 is
        // logged as "selected_person_list_option_index:-1:0".
        if (app.Settings.PersonListDisplayIndex < 0)
        {
            result = result + "selected_person_list_option_index:" + app.Settings.PersonListDisplayIndex.ToString() + ":0" + Environment.NewLine;
            app.Settings.PersonListDisplayIndex = 0;
        }

        var refreshed = app.Settings.VerificationTokenRefreshed;
        // new DateTime() is DateTime.MinValue, the default for a date never set. Such a value is
        // stamped with the current time without touching the token, so the re-verify check below
        // only applies from later runs.
        if (refreshed == new DateTime())
        {
            app.Settings.VerificationTokenRefreshed = DateTime.Now;
            result = result + "sharing_person_verification_token_creation_date:" + DateTime.Now.ToString(app.Settings.ShortDateFormat) + Environment.NewLine;
        }
        else if (app.Congregation.SharingPersonsMustReVerifyPeriod > 0)
        {
            // With an empty token there is nothing to expire, so the date is not checked at all.
            if (!string.IsNullOrWhiteSpace(app.Settings.VerificationToken))
            {
                refreshed = app.Settings.VerificationTokenRefreshed;
                // A token refreshed on the 10th of a month with a 3-month period expires once the
                // current time passes the 10th three months later. AddMonths clamps to the last
                // day when the target month is shorter. Only the token is cleared, and
                // VerificationTokenRefreshed keeps its old value, which is what the log line
                // prints.
                if (refreshed.AddMonths(app.Congregation.SharingPersonsMustReVerifyPeriod) < DateTime.Now)
                {
                    app.Settings.VerificationToken = string.Empty;
                    result = result + "sharing_person_veritifation_token_resetting:" + app.Settings.VerificationTokenRefreshed.ToString(app.Settings.ShortDateFormat) + ", " + app.Congregation.SharingPersonsMustReVerifyPeriod.ToString() + "." + Environment.NewLine;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// NextYear holds the year in which the next-year meeting days and times take over from the
    /// current ones. This method either sets it for the first time or performs that takeover.
    /// </summary>
    static string CorrectNextYear(CongregationDataViewModel app)
    {
        using var operation = DiagnosticLogHelper.BeginOperation(component: "correct_next_year");
        var result = string.Empty;

        // A NextYear of 0 is treated as unset. When the current year is N, it becomes N+1 and
        // nothing is copied from the next-year fields.
        if (app.Congregation.NextYear == 0)
        {
            app.Congregation.NextYear = DateTime.Now.Year + 1;
            result = result + "clm_week_type_assigner_next_year_reset:" + app.Congregation.NextYear.ToString() + Environment.NewLine;
        }
        else
        {
            // Only an exact match with the current year triggers the rollover. Any other non-zero
            // value is left unchanged.
            if (app.Congregation.NextYear == DateTime.Now.Year)
            {
                // The current day and time are captured before they are overwritten, so the log
                // can show before and after. "HH:mm" gives 24-hour time, such as 19:30.
                var midweekBefore = app.Congregation.MidweekMeetingDay.ToString() + ":" + app.Congregation.MidweekMeetingTime.ToString("HH:mm");
                var weekendBefore = app.Congregation.WeekendMeetingDay.ToString() + ":" + app.Congregation.WeekendMeetingTime.ToString("HH:mm");

                // NextYear advances by one year and the next-year day and time values become
                // current. The next-year fields themselves are not cleared, so afterwards they
                // equal the current values.
                app.Congregation.NextYear = DateTime.Now.Year + 1;
                app.Congregation.MidweekMeetingDay = app.Congregation.MidweekMeetingDayNextYear;
                app.Congregation.MidweekMeetingTime = app.Congregation.MidweekMeetingTimeNextYear;
                app.Congregation.WeekendMeetingDay = app.Congregation.WeekendMeetingDayNextYear;
                app.Congregation.WeekendMeetingTime = app.Congregation.WeekendMeetingTimeNextYear;

                // The entry names the current year, then gives the midweek and weekend values as
                // before and after "day:time" pairs separated by " +; ".
                result = result +
                         "clm_week_type_assigner_next_year_updated:" +
                         DateTime.Now.Year.ToString() +
                         " to " +
                         Environment.NewLine +
                         midweekBefore +
                         " +; " +
                         app.Congregation.MidweekMeetingDay.ToString() + ":" + app.Congregation.MidweekMeetingTime.ToString("HH:mm") +
                         Environment.NewLine +
                         weekendBefore +
                         " +; " +
                         app.Congregation.WeekendMeetingDay.ToString() + ":" + app.Congregation.WeekendMeetingTime.ToString("HH:mm") +
                         Environment.NewLine;
            }
        }

        return result;
    }

    /// <summary>
    /// Treats Congregation.ID as the reference value and overwrites CongregationApp.ID when it
    /// differs. The try/finally with its null check disposes the diagnostic operation the same way
    /// a using declaration would.
    /// </summary>
    static string MatchCongregationAppId(CongregationDataViewModel app)
    {
        var operation = DiagnosticLogHelper.BeginOperation(component: "match_congregation_app_id");
        try
        {
            var result = string.Empty;
            // The message is built before the assignment, so it records the mismatched old ID
            // alongside the congregation's ID and name.
            if (app.CongregationApp.ID != app.Congregation.ID)
            {
                result = result + "congregation_app:" + app.CongregationApp.ID + ", congregation_setting:" + app.Congregation.ID + ", name:" + app.Congregation.Name + "." + Environment.NewLine;
                app.CongregationApp.ID = app.Congregation.ID;
            }

            return result;
        } finally
        {
            if (operation != null)
                operation.Dispose();
        }
    }

    /// <summary>
    /// Follows the same pattern as MatchCongregationAppId, but for CongregationSchedule.ID.
    /// </summary>
    static string MatchCongregationScheduleId(CongregationDataViewModel app)
    {
        var operation = DiagnosticLogHelper.BeginOperation(component: "match_congregation_schedule_app_id");
        try
        {
            var result = string.Empty;

            // Only a difference causes a change and a log line; when the IDs already match, an
            // empty string is returned.
            if (app.CongregationSchedule.ID != app.Congregation.ID)
            {
                result = result + "congregation_schedule:" + app.CongregationSchedule.ID + ", congregation_setting:" + app.Congregation.ID + ", name:" + app.Congregation.Name + "." + Environment.NewLine;
                app.CongregationSchedule.ID = app.Congregation.ID;
            }

            return result;
        } finally
        {
            if (operation != null)
                operation.Dispose();
        }
    }

    /// <summary>
    /// Follows the same pattern again, aligning CongregationTerritory.ID with Congregation.ID.
    /// </summary>
    static string MatchCongregationTerritoryId(CongregationDataViewModel app)
    {
        var operation = DiagnosticLogHelper.BeginOperation(component: "match_congregation_territory_app_id");
        try
        {
            var result = string.Empty;

            if (app.CongregationTerritory.ID != app.Congregation.ID)
            {
                result = result + "congregation_territory_id:" + app.CongregationTerritory.ID + ", congregation_setting_id:" + app.Congregation.ID + ", name:" + app.Congregation.Name + "." + Environment.NewLine;
                app.CongregationTerritory.ID = app.Congregation.ID;
            }

            return result;
        } finally
        {
            if (operation != null)
                operation.Dispose();
        }
    }

    /// <summary>
    /// Makes two passes over congregation events. The first gives each event without a valid expiry
    /// date a new one from SetExpiryDate. The second handles events in CongregationEventsList whose
    /// DateString equals ProgramConstants.LOREM_IPSUM: their weekend service talk theme and closing
    /// song move onto the weekend meeting schedule with the same ID.
    /// </summary>
    static string CorrectCongregationEventExpiryDates(CongregationDataViewModel app)
    {
        var operation = DiagnosticLogHelper.BeginOperation(component: "correct_living_witness_event_expiry_date");
        try
        {
            var result = string.Empty;
            foreach (var congregationEvent in app.CongregationEvents.Where(item => HelperMethods.HasValidExpiryDate(item.ExpiryDate) == false))
            {
                congregationEvent.SetExpiryDate();
                // When StartDate is null, the ?. yields null, and string concatenation inserts
                // empty text for it. The expiry date is read after SetExpiryDate, so the log shows
                // the new value.
                result = result + "congregation_event:" + congregationEvent.Name + ", start_date:" + congregationEvent.StartDate?.ToString(app.Settings.ShortDateFormat) + ", id:" + congregationEvent.ID.ToString() + ", expiry_date:" + congregationEvent.ExpiryDate.Value.ToString(app.Settings.ShortDateFormat) + Environment.NewLine;
            }

            // ToList copies the matching events into a separate list before the loop changes their
            // fields.
            foreach (var congregationEvent in app.CongregationEventsList.Where(item => item.DateString == ProgramConstants.LOREM_IPSUM).ToList())
            {
                // Schedules are matched by their string ID against the event's ID converted to a
                // string. Events with no matching schedule are skipped and not logged.
                var schedule = app.WeekendMeetingSchedules.FirstOrDefault(item => item.ID == congregationEvent.ID.ToString());
                if (schedule != null)
                {
                    // Each value moves only when it is set, and the event's copy is cleared
                    // afterwards so a later run does not move it again. An empty theme or a song
                    // of 0 leaves the schedule's value untouched.
                    if (!string.IsNullOrWhiteSpace(congregationEvent.WeekendServiceTalkTheme))
                    {
                        schedule.ServiceTalkTheme = congregationEvent.WeekendServiceTalkTheme;
                        congregationEvent.WeekendServiceTalkTheme = string.Empty;
                    }

                    if (congregationEvent.WeekendClosingSong != 0)
                    {
                        schedule.ClosingSong = congregationEvent.WeekendClosingSong;
                        congregationEvent.WeekendClosingSong = 0;
                    }

                    // A line is logged for every event with a matching schedule, even when neither
                    // value needed to move.
                    result = result + "living_witness_event_congregation_event:" + congregationEvent.Name + ", date:" + schedule.Date.ToString(app.Settings.ShortDateFormat) + Environment.NewLine;
                }
            }

            return result;
        } finally
        {
            if (operation != null)
                operation.Dispose();
        }
    }
}
