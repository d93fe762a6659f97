/*
 * Runs a one-pass repair over the shared data object held in NWSDataObject: it fills in missing
 * expiry dates, clears expiry and visit dates from 2010 or earlier, fixes broken cross-references,
 * moves old settings from CongregationApp to CongregationTerritory, and deletes old log folders
 * and files. PerformAutomaticDataMaintenance is the only entry point. Each private maintenance
 * method changes the object in place and returns its own text log. The entry point runs most of
 * these methods only when CongregationSharingHelpers grants edit access to the matching
 * SharedDataTypes value. It then joins the non-empty logs under section headers, adds a
 * timestamped title, and passes the result to LogWriter. Two helper pairs move week and weekend
 * dates to Monday and Saturday midnight with Unspecified kind, so that dates stored with different
 * times or kinds compare equal.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace NWS_Desktop.DataConnection;

/// <summary>
/// A stateless static class. All of its data comes from the NWSDataObject passed in, and every
/// repair is made directly on the objects that this parameter exposes.
/// </summary>
internal static class AutomaticDataMaintenance
{
    #region Public Methods
    /// <summary>
    /// Builds the maintenance log section by section while running each repair. A section is added
    /// only when its method returns non-whitespace text. Several methods also change data without
    /// logging anything, so an empty log does not mean nothing changed. Inside a gated block the
    /// calls run in the order shown, and later repairs read lists that earlier ones have already
    /// cleaned.
    /// </summary>
    internal static void PerformAutomaticDataMaintenance(NWSDataObject _nwsDataObject)
    {
        // The log starts empty, and the final non-whitespace check depends on that. If no section
        // reports anything, no log file is written at all.
        string _log = "";

        // The data-file and settings repairs run before any access check, so they run for every
        // user whatever their sharing rights.
        string _logMaintenance = DataFileMaintenance(_nwsDataObject);
        if(!string.IsNullOrWhiteSpace(_logMaintenance))
        {
            _log += "Data File Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
        }

        _logMaintenance = SettingsMaintenance(_nwsDataObject);
        if(!string.IsNullOrWhiteSpace(_logMaintenance))
        {
            _log += "Settings Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
        }

        // Both congregation-level repairs need edit access to Congregation data. The
        // CongregationApp migration writes into CongregationTerritory, yet it is gated on
        // Congregation access and not on CongregationTerritory access.
        if(CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.Congregation))
        {
            _logMaintenance = CongregationMaintenance(_nwsDataObject);
            if(!string.IsNullOrWhiteSpace(_logMaintenance))
            {
                _log += "Congregation Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
            }

            _logMaintenance = CongregationAppMaintenance(_nwsDataObject);
            if(!string.IsNullOrWhiteSpace(_logMaintenance))
            {
                _log += "Congregation App Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
            }
        }

        // The schedule and territory sections each only copy Congregation.ID into their own object
        // when the IDs differ. They are gated separately so a user with edit rights to one kind of
        // shared data does not repair the other.
        if(CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.CongregationSchedule))
        {
            _logMaintenance = CongregationScheduleMaintenance(_nwsDataObject);
            if(!string.IsNullOrWhiteSpace(_logMaintenance))
            {
                _log += "Congregation Schedule Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
            }
        }

        if(CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.CongregationTerritory))
        {
            _logMaintenance = CongregationTerritoryMaintenance(_nwsDataObject);
            if(!string.IsNullOrWhiteSpace(_logMaintenance))
            {
                _log += "Congregation Territory Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
            }
        }

        if(CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.CongregationEvent))
        {
            _logMaintenance = CongregationEventsMaintenance(_nwsDataObject);
            if(!string.IsNullOrWhiteSpace(_logMaintenance))
            {
                _log += "Congregation Events Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
            }
        }

        // The method name and the header text are spelled as they appear in the code. Renaming
        // either one changes what shows up in the maintenance log, so update both together.
        if(CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.CongregationFieldServiceReport))
        {
            _logMaintenance = CongregationFieldSerivceReportsMaintenance(_nwsDataObject);
            if(!string.IsNullOrWhiteSpace(_logMaintenance))
            {
                _log += "Congregation Field Serivce Reports Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
            }
        }

        if(CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.FieldServiceGroup))
        {
            _logMaintenance = FieldServiceGroupsMaintenance(_nwsDataObject);
            if(!string.IsNullOrWhiteSpace(_logMaintenance))
            {
                _log += "Field Service Groups Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
            }
        }

        if(CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.OtherGroup))
        {
            _logMaintenance = OtherGroupsMaintenance(_nwsDataObject);
            if(!string.IsNullOrWhiteSpace(_logMaintenance))
            {
                _log += "Other Groups Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
            }
        }

        if(CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.Family))
        {
            _logMaintenance = FamiliesMaintenance(_nwsDataObject);
            if(!string.IsNullOrWhiteSpace(_logMaintenance))
            {
                _log += "Families Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
            }
        }

        // Circuits are repaired before speaker congregations, because that step checks each
        // congregation's CircuitID against CircuitsList. Speaker congregations are repaired before
        // speakers, because the speaker step matches CongregationID against that list and calls
        // ToUpper on congregation names, which the congregation step has already filled when they
        // were blank.
        if(CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.AssignmentPublicTalk))
        {
            _logMaintenance = CircuitsMaintenance(_nwsDataObject);
            if(!string.IsNullOrWhiteSpace(_logMaintenance))
            {
                _log += "Circuits Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
            }

            _logMaintenance = PublicSpeakerCongregationsMaintenance(_nwsDataObject);
            if(!string.IsNullOrWhiteSpace(_logMaintenance))
            {
                _log += "Public Speaker Congregations Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
            }

            _logMaintenance = PublicSpeakersMaintenance(_nwsDataObject);
            if(!string.IsNullOrWhiteSpace(_logMaintenance))
            {
                _log += "Public Speakers Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
            }

            _logMaintenance = PublicSpeakerRequestsMaintenance(_nwsDataObject);
            if(!string.IsNullOrWhiteSpace(_logMaintenance))
            {
                _log += "Public Speaker Requests Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
            }
        }

        if(CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.MeetingAttendanceRecord))
        {
            _logMaintenance = MeetingAttendanceMaintenance(_nwsDataObject);
            if(!string.IsNullOrWhiteSpace(_logMaintenance))
            {
                _log += "Meeting Attendance Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
            }
        }

        if(CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.LiteratureItem))
        {
            _logMaintenance = LiteratureRequestsMaintenance(_nwsDataObject);
            if(!string.IsNullOrWhiteSpace(_logMaintenance))
            {
                _log += "Literature Requests Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
            }
        }

        // Persons are repaired first. The away-period and emergency-contact steps then delete
        // records whose person IDs are not found in PersonsListHere.
        if(CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.AwayPeriod))
        {
            _logMaintenance = PersonsMaintenance(_nwsDataObject);
            if(!string.IsNullOrWhiteSpace(_logMaintenance))
            {
                _log += "Persons Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
            }


            _logMaintenance = AwayPeriodsMaintenance(_nwsDataObject);
            if(!string.IsNullOrWhiteSpace(_logMaintenance))
            {
                _log += "Unavailable Periods Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
            }

            _logMaintenance = EmergencyContactsMaintenance(_nwsDataObject);
            if(!string.IsNullOrWhiteSpace(_logMaintenance))
            {
                _log += "Emergency Contacts Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
            }
        }

        if(CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.PublisherReport))
        {
            _logMaintenance = PublisherReportsMaintenance(_nwsDataObject);
            if(!string.IsNullOrWhiteSpace(_logMaintenance))
            {
                _log += "Publisher Reports Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
            }
        }

        // Schedules, then assignments, then local needs, all under CLMAssignment edit access. The
        // schedule and assignment steps each look up the upcoming circuit overseer visit event on
        // their own.
        if(CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.CLMAssignment))
        {
            _logMaintenance = CLMSchedulesMaintenance(_nwsDataObject);
            if(!string.IsNullOrWhiteSpace(_logMaintenance))
            {
                _log += "CLM Schedules Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
            }

            _logMaintenance = CLMAssignmentsMaintenance(_nwsDataObject);
            if(!string.IsNullOrWhiteSpace(_logMaintenance))
            {
                _log += "CLM Assignments Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
            }

            _logMaintenance = LocalNeedsMaintenance(_nwsDataObject);
            if(!string.IsNullOrWhiteSpace(_logMaintenance))
            {
                _log += "Local Needs Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
            }
        }

        // Only weekend meeting schedules are gated on AssignmentWeekend alone. The general
        // assignments step below also runs for users who have field-service assignment access.
        if(CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.AssignmentWeekend))
        {
            _logMaintenance = WeekendMeetingSchedulesMaintenance(_nwsDataObject);
            if(!string.IsNullOrWhiteSpace(_logMaintenance))
            {
                _log += "Weekend Meeting Schedules Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
            }
        }

        // AssignmentsMaintenance re-checks AssignmentWeekend access inside its own body. A user
        // who only has field-service access therefore gets expiry dates filled in, but no weekend
        // date normalisation and no removal of circuit-overseer-week readers.
        if(CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.AssignmentWeekend) ||
            CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.AssignmentFieldService))
        {
            _logMaintenance = AssignmentsMaintenance(_nwsDataObject);
            if(!string.IsNullOrWhiteSpace(_logMaintenance))
            {
                _log += "Assignments Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
            }
        }

        if(CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.Duty))
        {
            _logMaintenance = DutiesMaintenance(_nwsDataObject);
            if(!string.IsNullOrWhiteSpace(_logMaintenance))
            {
                _log += "Duties Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
            }
        }

        if(CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.FieldServiceMeeting))
        {
            _logMaintenance = FieldServiceLocationsMaintenance(_nwsDataObject);
            if(!string.IsNullOrWhiteSpace(_logMaintenance))
            {
                _log += "Field Service Locations Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
            }

            _logMaintenance = FieldServiceMeetingsMaintenance(_nwsDataObject);
            if(!string.IsNullOrWhiteSpace(_logMaintenance))
            {
                _log += "Field Service Meetings Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
            }

            _logMaintenance = PublicWitnessingReservationsMaintenance(_nwsDataObject);
            if(!string.IsNullOrWhiteSpace(_logMaintenance))
            {
                _log += "Public Witnessing Reservations Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
            }
        }

        // Categories are repaired before tasks, so the task step's CategoryID lookup sees the
        // cleaned category list. Both sections are logged under the same header text.
        if(CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.MaintenanceTask))
        {
            _logMaintenance = MaintenanceTaskCategoriesMaintenance(_nwsDataObject);
            if(!string.IsNullOrWhiteSpace(_logMaintenance))
            {
                _log += "Maintenance Tasks Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
            }

            _logMaintenance = MaintenanceTasksMaintenance(_nwsDataObject);
            if(!string.IsNullOrWhiteSpace(_logMaintenance))
            {
                _log += "Maintenance Tasks Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
            }
        }

        if(CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.COVisitActivity))
        {
            _logMaintenance = COVisitActivitiesMaintenance(_nwsDataObject);
            if(!string.IsNullOrWhiteSpace(_logMaintenance))
            {
                _log += "Circuit Overseer Visit Activities Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
            }
        }

        // All territory-related repairs share Territory1 edit access. Territories run first and
        // read the category and area lists before those lists are themselves repaired further down
        // this block.
        if(CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.Territory1))
        {
            _logMaintenance = TerritoriesMaintenance(_nwsDataObject);
            if(!string.IsNullOrWhiteSpace(_logMaintenance))
            {
                _log += "Territories Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
            }

            _logMaintenance = TerritoryAddressesMaintenance(_nwsDataObject);
            if(!string.IsNullOrWhiteSpace(_logMaintenance))
            {
                _log += "Territory Addresses Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
            }

            _logMaintenance = TerritoryAddressApartmentsMaintenance(_nwsDataObject);
            if(!string.IsNullOrWhiteSpace(_logMaintenance))
            {
                _log += "Territory Address Apartments Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
            }

            _logMaintenance = TerritoryAssignmentsMaintenance(_nwsDataObject);
            if(!string.IsNullOrWhiteSpace(_logMaintenance))
            {
                _log += "Territory Assignments Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
            }

            _logMaintenance = TerritoryCategoriesMaintenance(_nwsDataObject);
            if(!string.IsNullOrWhiteSpace(_logMaintenance))
            {
                _log += "Territory Categories Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
            }

            _logMaintenance = TerritoryAreasMaintenance(_nwsDataObject);
            if(!string.IsNullOrWhiteSpace(_logMaintenance))
            {
                _log += "Territory Areas Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
            }

            _logMaintenance = TerritoryLabelsMaintenance(_nwsDataObject);
            if(!string.IsNullOrWhiteSpace(_logMaintenance))
            {
                _log += "Territory Labels Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
            }
        }

        if(CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.UserTask))
        {
            _logMaintenance = TasksUserMaintenance(_nwsDataObject);
            if(!string.IsNullOrWhiteSpace(_logMaintenance))
            {
                _log += "Tasks User Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
            }
        }



        // File clean-up runs for every user, after all the data repairs. It returns whatever text
        // it collected, and that text decides whether this section appears.
        _logMaintenance = FileMaintenance();
        if(!string.IsNullOrWhiteSpace(_logMaintenance))
        {
            _log += "File Maintenance" + Environment.NewLine + _logMaintenance + Environment.NewLine;
        }

        // The title line is added only when at least one section produced text, so runs with
        // nothing to report leave no trace in the maintenance log.
        if(!string.IsNullOrWhiteSpace(_log))
        {
            // The title is built from the local date and time in invariant formats, the
            // upper-cased UI label, and the two version constants. It is placed before the
            // collected sections, for example a line with date, time, the label in capitals and
            // "(major #minor NWS Desktop)", followed by every section in the order it ran.
            _log = DateTime.Now.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + " " + DateTime.Now.ToString("HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + " " +
                   _nwsDataObject.ProgramUI.AutomaticDataMaintenance.ToUpper() + " (" + ProgramConstants.MAJOR_VERSION + " #" + ProgramConstants.MINOR_VERSION + " NWS Desktop)" +
                   Environment.NewLine + _log;

            // The finished text is passed to LogWriter in a single call, so the whole run appears
            // as one block.
            LogWriter.WriteDataMaintenanceLog(_log);
        }
    }
    #endregion

    #region Maintenance Methods
    /// <summary>
    /// Removes a leftover sharing-logs folder if one still exists.
    /// </summary>
    private static string DataFileMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";

        // Remove unused file folders.
        if(Directory.Exists(ProgramConstants.OLD_SHARING_LOGS_FOLDER))
        {
            // Any failure, such as a locked file, is swallowed. The log line is added only after
            // Delete returns, so a failed delete leaves no entry and is tried again on the next
            // run.
            try
            {
                Directory.Delete(ProgramConstants.OLD_SHARING_LOGS_FOLDER, true);
                _log += " - Deleting old Sharing Logs folder: " + ProgramConstants.OLD_SHARING_LOGS_FOLDER + Environment.NewLine;
            }
            catch(Exception)
            {
            }
        }

        return _log;
    }

    /// <summary>
    /// Repairs two settings. A negative PersonListDisplayIndex is clamped to 0. A sharing
    /// verification token is cleared once it is older than the congregation's re-verify period in
    /// months.
    /// </summary>
    private static string SettingsMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";

        // Only negative values are repaired. There is no upper bound check here.
        if(_nwsDataObject.Settings.PersonListDisplayIndex < 0)
        {
            _nwsDataObject.Settings.PersonListDisplayIndex = 0;
            _log += " - Setting PersonListDisplayIndex to 0" + Environment.NewLine;
        }

        // An unset refresh time is stamped with the current time and nothing is logged. On that
        // run the expiry check is skipped entirely, because the check below sits in the else
        // branch.
        if(_nwsDataObject.Settings.VerificationTokenRefreshed == DateTime.MinValue)
        {
            _nwsDataObject.Settings.VerificationTokenRefreshed = DateTime.Now;
        }
        else if(_nwsDataObject.Congregation.SharingPersonsMustReVerifyPeriod > 0 && !string.IsNullOrWhiteSpace(_nwsDataObject.Settings.VerificationToken))
        {
            // Worked example: with a re-verify period of 6 and a token refreshed eight months ago,
            // refresh time plus 6 months lies two months in the past, so the token is cleared. A
            // period of 0 or less turns expiry off, and a blank token is never checked.
            if(_nwsDataObject.Settings.VerificationTokenRefreshed.AddMonths(_nwsDataObject.Congregation.SharingPersonsMustReVerifyPeriod) < DateTime.Now)
            {
                _nwsDataObject.Settings.VerificationToken = "";
                _log += " - Clearing Congregation Sharing Verification Token, Token has expired." + Environment.NewLine;
            }
        }

        return _log;
    }

    /// <summary>
    /// Keeps the congregation's NextYear one year ahead of the current year and rolls the next-year
    /// meeting settings into the current ones once that year arrives.
    /// </summary>
    private static string CongregationMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";

        // A NextYear of zero counts as never set. It becomes the current year plus one, and the
        // meeting day and time are left untouched.
        if(_nwsDataObject.Congregation.NextYear == 0)
        {
            _nwsDataObject.Congregation.NextYear = DateTime.Now.Year + 1;
            _log += " - Setting Next Year: " + (DateTime.Now.Year + 1).ToString() + Environment.NewLine;
        }
        else if(_nwsDataObject.Congregation.NextYear == DateTime.Now.Year)
        {
            // Reached only when NextYear equals the current year, which means the year stored last
            // time has now started. In year Y the run moves NextYear to Y+1 and copies the four
            // next-year meeting fields over the current ones. A NextYear older than the current
            // year matches neither branch and is left as is.
            _nwsDataObject.Congregation.NextYear = DateTime.Now.Year + 1;
            _nwsDataObject.Congregation.MidweekMeetingDay = _nwsDataObject.Congregation.MidweekMeetingDayNextYear;
            _nwsDataObject.Congregation.MidweekMeetingTime = _nwsDataObject.Congregation.MidweekMeetingTimeNextYear;
            _nwsDataObject.Congregation.WeekendMeetingDay = _nwsDataObject.Congregation.WeekendMeetingDayNextYear;
            _nwsDataObject.Congregation.WeekendMeetingTime = _nwsDataObject.Congregation.WeekendMeetingTimeNextYear;
            _log += " - Updating Meeting Day and Time (for the new year)" + Environment.NewLine;
        }

        return _log;
    }

    /// <summary>
    /// Syncs CongregationApp.ID with the congregation ID, then moves a list of territory settings
    /// from CongregationApp to CongregationTerritory. Only the ID change is logged.
    /// </summary>
    private static string CongregationAppMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";

        // Any mismatch counts as missing and is overwritten, not only an empty ID. The log line
        // reports the ID that was written.
        if(_nwsDataObject.CongregationApp.ID != _nwsDataObject.Congregation.ID)
        {
            _nwsDataObject.CongregationApp.ID = _nwsDataObject.Congregation.ID;
            _log += " - Congregation (App) missing ID. Setting: " + _nwsDataObject.Congregation.ID + Environment.NewLine;
        }

        // Migration pattern for flags that are off by default: when the CongregationApp flag is
        // true, it is copied to CongregationTerritory and the App flag is reset to false. Because
        // of the reset, each block acts at most once until the App flag becomes true again. When
        // the App flag is false, the territory value is not touched.
        if(_nwsDataObject.CongregationApp.AppAllowSubmitNewAddresses)
        {
            _nwsDataObject.CongregationTerritory.AppAllowSubmitNewAddresses = true;
            _nwsDataObject.CongregationApp.AppAllowSubmitNewAddresses = false;
        }

        // The same move for a numeric option: any non-zero value is copied across and the App
        // value is reset to 0.
        if(_nwsDataObject.CongregationApp.AllowSelfAssignTerritoriesOption != 0)
        {
            _nwsDataObject.CongregationTerritory.AllowSelfAssignTerritoriesOption = _nwsDataObject.CongregationApp.AllowSelfAssignTerritoriesOption;
            _nwsDataObject.CongregationApp.AllowSelfAssignTerritoriesOption = 0;
        }

        // Opposite polarity for flags that are on by default: only a false App value is copied, as
        // false, and the App flag is then reset to true, so the migration does not run again.
        if(!_nwsDataObject.CongregationApp.AllowSelfCompleteTerritories)
        {
            _nwsDataObject.CongregationTerritory.AllowSelfCompleteTerritories = false;
            _nwsDataObject.CongregationApp.AllowSelfCompleteTerritories = true;
        }

        if(_nwsDataObject.CongregationApp.AppAllowTerritoryRequests)
        {
            _nwsDataObject.CongregationTerritory.AppAllowTerritoryRequests = true;
            _nwsDataObject.CongregationApp.AppAllowTerritoryRequests = false;
        }

        if(_nwsDataObject.CongregationApp.ShowTerritoryWorkingNotes)
        {
            _nwsDataObject.CongregationTerritory.ShowTerritoryWorkingNotes = true;
            _nwsDataObject.CongregationApp.ShowTerritoryWorkingNotes = false;
        }

        if(_nwsDataObject.CongregationApp.AppAllowEditAddressNotes)
        {
            _nwsDataObject.CongregationTerritory.AppAllowEditAddressNotes = true;
            _nwsDataObject.CongregationApp.AppAllowEditAddressNotes = false;
        }

        if(_nwsDataObject.CongregationApp.AppNavigateByCoordinates)
        {
            _nwsDataObject.CongregationTerritory.AppNavigateByCoordinates = true;
            _nwsDataObject.CongregationApp.AppNavigateByCoordinates = false;
        }

        #region Map Buttons & Info Display
        // The three map-button blocks per mode are on by default, so they move only a false value.
        // The three custom buttons and the suburb and postal code display flags are off by
        // default, so they move only a true value. The same group repeats for In Person, Phone,
        // Letter Writing and Business.
        if(!_nwsDataObject.CongregationApp.AppTerritoryShowMapAtHomeButtonInPerson)
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryShowMapAtHomeButtonInPerson = false;
            _nwsDataObject.CongregationApp.AppTerritoryShowMapAtHomeButtonInPerson = true;
        }

        if(!_nwsDataObject.CongregationApp.AppTerritoryShowMapNotHomeButtonInPerson)
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryShowMapNotHomeButtonInPerson = false;
            _nwsDataObject.CongregationApp.AppTerritoryShowMapNotHomeButtonInPerson = true;
        }

        if(!_nwsDataObject.CongregationApp.AppTerritoryShowMapDoNotCallButtonInPerson)
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryShowMapDoNotCallButtonInPerson = false;
            _nwsDataObject.CongregationApp.AppTerritoryShowMapDoNotCallButtonInPerson = true;
        }

        if(_nwsDataObject.CongregationApp.AppTerritoryShowMapCustom1ButtonInPerson)
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryShowMapCustom1ButtonInPerson = true;
            _nwsDataObject.CongregationApp.AppTerritoryShowMapCustom1ButtonInPerson = false;
        }

        if(_nwsDataObject.CongregationApp.AppTerritoryShowMapCustom2ButtonInPerson)
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryShowMapCustom2ButtonInPerson = true;
            _nwsDataObject.CongregationApp.AppTerritoryShowMapCustom2ButtonInPerson = false;
        }

        if(_nwsDataObject.CongregationApp.AppTerritoryShowMapCustom3ButtonInPerson)
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryShowMapCustom3ButtonInPerson = true;
            _nwsDataObject.CongregationApp.AppTerritoryShowMapCustom3ButtonInPerson = false;
        }

        if(_nwsDataObject.CongregationApp.AppTerritoryAddressShowSuburbInPerson)
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryAddressShowSuburbInPerson = true;
            _nwsDataObject.CongregationApp.AppTerritoryAddressShowSuburbInPerson = false;
        }

        if(_nwsDataObject.CongregationApp.AppTerritoryAddressShowPostalCodeInPerson)
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryAddressShowPostalCodeInPerson = true;
            _nwsDataObject.CongregationApp.AppTerritoryAddressShowPostalCodeInPerson = false;
        }

        if(!_nwsDataObject.CongregationApp.AppTerritoryShowMapAtHomeButtonPhone)
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryShowMapAtHomeButtonPhone = false;
            _nwsDataObject.CongregationApp.AppTerritoryShowMapAtHomeButtonPhone = true;
        }
        if(!_nwsDataObject.CongregationApp.AppTerritoryShowMapNotHomeButtonPhone)
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryShowMapNotHomeButtonPhone = false;
            _nwsDataObject.CongregationApp.AppTerritoryShowMapNotHomeButtonPhone = true;
        }

        if(!_nwsDataObject.CongregationApp.AppTerritoryShowMapDoNotCallButtonPhone)
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryShowMapDoNotCallButtonPhone = false;
            _nwsDataObject.CongregationApp.AppTerritoryShowMapDoNotCallButtonPhone = true;
        }

        if(_nwsDataObject.CongregationApp.AppTerritoryShowMapCustom1ButtonPhone)
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryShowMapCustom1ButtonPhone = true;
            _nwsDataObject.CongregationApp.AppTerritoryShowMapCustom1ButtonPhone = false;
        }

        if(_nwsDataObject.CongregationApp.AppTerritoryShowMapCustom2ButtonPhone)
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryShowMapCustom2ButtonPhone = true;
            _nwsDataObject.CongregationApp.AppTerritoryShowMapCustom2ButtonPhone = false;
        }

        if(_nwsDataObject.CongregationApp.AppTerritoryShowMapCustom3ButtonPhone)
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryShowMapCustom3ButtonPhone = true;
            _nwsDataObject.CongregationApp.AppTerritoryShowMapCustom3ButtonPhone = false;
        }

        if(_nwsDataObject.CongregationApp.AppTerritoryAddressShowSuburbPhone)
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryAddressShowSuburbPhone = true;
            _nwsDataObject.CongregationApp.AppTerritoryAddressShowSuburbPhone = false;
        }

        if(_nwsDataObject.CongregationApp.AppTerritoryAddressShowPostalCodePhone)
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryAddressShowPostalCodePhone = true;
            _nwsDataObject.CongregationApp.AppTerritoryAddressShowPostalCodePhone = false;
        }

        if(!_nwsDataObject.CongregationApp.AppTerritoryShowMapAtHomeButtonLetterWriting)
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryShowMapAtHomeButtonLetterWriting = false;
            _nwsDataObject.CongregationApp.AppTerritoryShowMapAtHomeButtonLetterWriting = true;
        }
        if(!_nwsDataObject.CongregationApp.AppTerritoryShowMapNotHomeButtonLetterWriting)
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryShowMapNotHomeButtonLetterWriting = false;
            _nwsDataObject.CongregationApp.AppTerritoryShowMapNotHomeButtonLetterWriting = true;
        }

        if(!_nwsDataObject.CongregationApp.AppTerritoryShowMapDoNotCallButtonLetterWriting)
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryShowMapDoNotCallButtonLetterWriting = false;
            _nwsDataObject.CongregationApp.AppTerritoryShowMapDoNotCallButtonLetterWriting = true;
        }

        if(_nwsDataObject.CongregationApp.AppTerritoryShowMapCustom1ButtonLetterWriting)
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryShowMapCustom1ButtonLetterWriting = true;
            _nwsDataObject.CongregationApp.AppTerritoryShowMapCustom1ButtonLetterWriting = false;
        }

        if(_nwsDataObject.CongregationApp.AppTerritoryShowMapCustom2ButtonLetterWriting)
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryShowMapCustom2ButtonLetterWriting = true;
            _nwsDataObject.CongregationApp.AppTerritoryShowMapCustom2ButtonLetterWriting = false;
        }

        if(_nwsDataObject.CongregationApp.AppTerritoryShowMapCustom3ButtonLetterWriting)
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryShowMapCustom3ButtonLetterWriting = true;
            _nwsDataObject.CongregationApp.AppTerritoryShowMapCustom3ButtonLetterWriting = false;
        }

        if(_nwsDataObject.CongregationApp.AppTerritoryAddressShowSuburbLetterWriting)
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryAddressShowSuburbLetterWriting = true;
            _nwsDataObject.CongregationApp.AppTerritoryAddressShowSuburbLetterWriting = false;
        }

        if(_nwsDataObject.CongregationApp.AppTerritoryAddressShowPostalCodeLetterWriting)
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryAddressShowPostalCodeLetterWriting = true;
            _nwsDataObject.CongregationApp.AppTerritoryAddressShowPostalCodeLetterWriting = false;
        }

        if(!_nwsDataObject.CongregationApp.AppTerritoryShowMapAtHomeButtonBusiness)
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryShowMapAtHomeButtonBusiness = false;
            _nwsDataObject.CongregationApp.AppTerritoryShowMapAtHomeButtonBusiness = true;
        }

        if(!_nwsDataObject.CongregationApp.AppTerritoryShowMapNotHomeButtonBusiness)
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryShowMapNotHomeButtonBusiness = false;
            _nwsDataObject.CongregationApp.AppTerritoryShowMapNotHomeButtonBusiness = true;
        }

        if(!_nwsDataObject.CongregationApp.AppTerritoryShowMapDoNotCallButtonBusiness)
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryShowMapDoNotCallButtonBusiness = false;
            _nwsDataObject.CongregationApp.AppTerritoryShowMapDoNotCallButtonBusiness = true;
        }

        if(_nwsDataObject.CongregationApp.AppTerritoryShowMapCustom1ButtonBusiness)
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryShowMapCustom1ButtonBusiness = true;
            _nwsDataObject.CongregationApp.AppTerritoryShowMapCustom1ButtonBusiness = false;
        }

        if(_nwsDataObject.CongregationApp.AppTerritoryShowMapCustom2ButtonBusiness)
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryShowMapCustom2ButtonBusiness = true;
            _nwsDataObject.CongregationApp.AppTerritoryShowMapCustom2ButtonBusiness = false;
        }

        if(_nwsDataObject.CongregationApp.AppTerritoryShowMapCustom3ButtonBusiness)
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryShowMapCustom3ButtonBusiness = true;
            _nwsDataObject.CongregationApp.AppTerritoryShowMapCustom3ButtonBusiness = false;
        }

        if(_nwsDataObject.CongregationApp.AppTerritoryAddressShowSuburbBusiness)
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryAddressShowSuburbBusiness = true;
            _nwsDataObject.CongregationApp.AppTerritoryAddressShowSuburbBusiness = false;
        }

        if(_nwsDataObject.CongregationApp.AppTerritoryAddressShowPostalCodeBusiness)
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryAddressShowPostalCodeBusiness = true;
            _nwsDataObject.CongregationApp.AppTerritoryAddressShowPostalCodeBusiness = false;
        }

        // Custom button text is moved whenever it differs from "Custom", and the App field is
        // reset to "Custom". A null App value also differs, so it would be copied across as null.
        if(_nwsDataObject.CongregationApp.AppTerritoryMapCustom1ButtonText != "Custom")
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryMapCustom1ButtonText = _nwsDataObject.CongregationApp.AppTerritoryMapCustom1ButtonText;
            _nwsDataObject.CongregationApp.AppTerritoryMapCustom1ButtonText = "Custom";
        }

        // The colour strings use the same rule with a fixed colour string as the reset value: any
        // other value is copied to CongregationTerritory and the App field is set back to that
        // string.
        if(_nwsDataObject.CongregationApp.AppTerritoryMapCustom1ButtonColorString != "#4B0076")
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryMapCustom1ButtonColorString = _nwsDataObject.CongregationApp.AppTerritoryMapCustom1ButtonColorString;
            _nwsDataObject.CongregationApp.AppTerritoryMapCustom1ButtonColorString = "#4B0076";
        }

        if(_nwsDataObject.CongregationApp.AppTerritoryMapCustom2ButtonText != "Custom")
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryMapCustom2ButtonText = _nwsDataObject.CongregationApp.AppTerritoryMapCustom2ButtonText;
            _nwsDataObject.CongregationApp.AppTerritoryMapCustom2ButtonText = "Custom";
        }

        if(_nwsDataObject.CongregationApp.AppTerritoryMapCustom2ButtonColorString != "#4B0076")
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryMapCustom2ButtonColorString = _nwsDataObject.CongregationApp.AppTerritoryMapCustom2ButtonColorString;
            _nwsDataObject.CongregationApp.AppTerritoryMapCustom2ButtonColorString = "#4B0076";
        }

        if(_nwsDataObject.CongregationApp.AppTerritoryMapCustom3ButtonText != "Custom")
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryMapCustom3ButtonText = _nwsDataObject.CongregationApp.AppTerritoryMapCustom3ButtonText;
            _nwsDataObject.CongregationApp.AppTerritoryMapCustom3ButtonText = "Custom";
        }

        if(_nwsDataObject.CongregationApp.AppTerritoryMapCustom3ButtonColorString != "#4B0076")
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryMapCustom3ButtonColorString = _nwsDataObject.CongregationApp.AppTerritoryMapCustom3ButtonColorString;
            _nwsDataObject.CongregationApp.AppTerritoryMapCustom3ButtonColorString = "#4B0076";
        }

        // Notification emails are moved whenever the App value is not exactly the empty string,
        // and the App value is then emptied.
        if(_nwsDataObject.CongregationApp.AppTerritoryNotificationEmails != "")
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryNotificationEmails = _nwsDataObject.CongregationApp.AppTerritoryNotificationEmails;
            _nwsDataObject.CongregationApp.AppTerritoryNotificationEmails = "";
        }
        #endregion

        return _log;
    }

    /// <summary>
    /// Forces the schedule record's ID to match the congregation ID and logs the ID it wrote.
    /// </summary>
    private static string CongregationScheduleMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";

        if(_nwsDataObject.CongregationSchedule.ID != _nwsDataObject.Congregation.ID)
        {
            _nwsDataObject.CongregationSchedule.ID = _nwsDataObject.Congregation.ID;
            _log += " - Congregation (Schedule) missing ID. Setting: " + _nwsDataObject.Congregation.ID + Environment.NewLine;
        }

        return _log;
    }

    /// <summary>
    /// Syncs the territory record's ID with the congregation ID and replaces the map overlay ID
    /// value 1 with the GoogleHybridMap enum value, logging each change.
    /// </summary>
    private static string CongregationTerritoryMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";

        if(_nwsDataObject.CongregationTerritory.ID != _nwsDataObject.Congregation.ID)
        {
            _nwsDataObject.CongregationTerritory.ID = _nwsDataObject.Congregation.ID;
            _log += " - Congregation (Territory) missing ID. Setting: " + _nwsDataObject.Congregation.ID + Environment.NewLine;
        }

        if(_nwsDataObject.CongregationTerritory.AppTerritoryMapOverlayID == 1)
        {
            _nwsDataObject.CongregationTerritory.AppTerritoryMapOverlayID = (int)MapOverlays.GoogleHybridMap;
            _log += " - Changing to Google Maps for default App Map Overlap" + Environment.NewLine;
        }

        return _log;
    }

    /// <summary>
    /// Fills in expiry dates for congregation events through each event's own SetExpiryDate, and
    /// logs the event ID and the resulting date.
    /// </summary>
    private static string CongregationEventsMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";

        // Only expiry dates equal to DateTime.MinValue are chosen. A null expiry is not equal to
        // MinValue, so events with null are skipped.
        foreach(CongregationEvent _event in _nwsDataObject.CongregationEvents.Where(x => x.ExpiryDate == DateTime.MinValue))
        {
            _event.SetExpiryDate();
            _log += " - Missing Expiry Date. Event ID: " + _event.ID + ", Setting Expiry Date: " + _event.ExpiryDate?.ToString(_nwsDataObject.Settings.ShortDateFormat) + Environment.NewLine;
        }

        return _log;
    }

    /// <summary>
    /// Fills in missing expiry dates for congregation field service reports from each report's
    /// Date, using the shared helper that publisher reports also use.
    /// </summary>
    private static string CongregationFieldSerivceReportsMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";

        foreach(CongregationFieldServiceReport _FSReport in _nwsDataObject.CongregationFieldServiceReports.Where(x => x.ExpiryDate == DateTime.MinValue))
        {
            // The expiry depends only on the report date, so two reports with the same Date get
            // the same expiry.
            _FSReport.ExpiryDate = HelperMethods.GetFieldServiceReportExpiryDate(_FSReport.Date);
            _log += " - Missing Expiry Date. Date: " + _FSReport.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + 
                    ", new Expiry Date: " + _FSReport.ExpiryDate?.ToString(_nwsDataObject.Settings.ShortDateFormat) + Environment.NewLine;
        }

        return _log;
    }

    /// <summary>
    /// For each field service group: gives a blank name a marker name and clears an expiry date
    /// from 2010 or earlier. The same pattern repeats for other groups, families and circuits
    /// below.
    /// </summary>
    private static string FieldServiceGroupsMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";

        foreach(FieldServiceGroup _group in _nwsDataObject.FieldServiceGroupsList)
        {
            if(string.IsNullOrWhiteSpace(_group.Name))
            {
                // The name becomes the congregation language name in capitals, wrapped in angle
                // brackets. The log always says <NAME>, whatever text was actually written.
                _group.Name = "<" + _nwsDataObject.CongregationLanguageUI.Name.ToUpper() + ">";
                _log += " - Missing Name. Adding <NAME>" + Environment.NewLine;
            }

            // Any non-null expiry whose year is 2010 or earlier is cleared to null. Nullable
            // expiry fields are tested against this year cutoff, while other repairs test against
            // DateTime.MinValue.
            if(_group.ExpiryDate != null && _group.ExpiryDate.Value.Date.Year <= 2010)
            {
                _log += " - Invalid Expiry Date: " + _group.ExpiryDate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + ", clearing Expiry Date." + Environment.NewLine;
                _group.ExpiryDate = null;
                // The save runs once for each group it fixes, inside the loop. Name fixes alone do
                // not call a save here.
                _nwsDataObject.SaveFieldServiceGroups();
            }
        }

        return _log;
    }

    /// <summary>
    /// Same repair as for field service groups, applied to other groups and saved through
    /// SaveOtherGroups.
    /// </summary>
    private static string OtherGroupsMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";

        foreach(OtherGroup _group in _nwsDataObject.OtherGroupsList)
        {
            if(string.IsNullOrWhiteSpace(_group.Name))
            {
                _group.Name = "<" + _nwsDataObject.CongregationLanguageUI.Name.ToUpper() + ">";
                _log += " - Missing Name. Adding <NAME>" + Environment.NewLine;
            }

            if(_group.ExpiryDate != null && _group.ExpiryDate.Value.Date.Year <= 2010)
            {
                _log += " - Invalid Expiry Date: " + _group.ExpiryDate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + ", clearing Expiry Date." + Environment.NewLine;
                _group.ExpiryDate = null;
                _nwsDataObject.SaveOtherGroups();
            }
        }

        return _log;
    }

    /// <summary>
    /// Same repair applied to families: a blank name gets the marker and an old expiry date is
    /// cleared, with a save after each cleared expiry.
    /// </summary>
    private static string FamiliesMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";

        foreach(Family _family in _nwsDataObject.FamiliesList)
        {
            if(string.IsNullOrWhiteSpace(_family.Name))
            {
                _family.Name = "<" + _nwsDataObject.CongregationLanguageUI.Name.ToUpper() + ">";
                _log += " - Missing Name. Adding <NAME>" + Environment.NewLine;
            }

            if(_family.ExpiryDate != null && _family.ExpiryDate.Value.Date.Year <= 2010)
            {
                _log += " - Invalid Expiry Date: " + _family.ExpiryDate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + ", clearing Expiry Date." + Environment.NewLine;
                _family.ExpiryDate = null;
                _nwsDataObject.SaveFamilies();
            }
        }

        return _log;
    }

    /// <summary>
    /// Circuits get the same name and expiry repair. It runs before speaker congregations are
    /// checked against CircuitsList.
    /// </summary>
    private static string CircuitsMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";

        foreach(Circuit _circuit in _nwsDataObject.CircuitsList)
        {
            if(string.IsNullOrWhiteSpace(_circuit.Name))
            {
                _circuit.Name = "<" + _nwsDataObject.CongregationLanguageUI.Name.ToUpper() + ">";
                _log += " - Missing Name. Adding <NAME>" + Environment.NewLine;
            }

            if(_circuit.ExpiryDate != null && _circuit.ExpiryDate.Value.Date.Year <= 2010)
            {
                _log += " - Invalid Expiry Date: " + _circuit.ExpiryDate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + ", clearing Expiry Date." + Environment.NewLine;
                _circuit.ExpiryDate = null;
                _nwsDataObject.SaveCircuits();
            }
        }

        return _log;
    }

    /// <summary>
    /// Repairs the congregations that public speakers belong to: removes an entry that duplicates
    /// the user's own congregation, fixes circuit links and names, rolls meeting settings into the
    /// new year and clears old expiry dates.
    /// </summary>
    private static string PublicSpeakerCongregationsMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";

        // The loop runs over a ToList copy, so it can keep going while
        // DeletePublicSpeakerCongregation changes the source list.
        foreach(PublicSpeakerCongregation _congregation in _nwsDataObject.PublicSpeakerCongregationsList.ToList())
        {
            // An entry whose ID equals the user's own congregation ID is deleted. No other checks
            // run on it.
            if(_congregation.ID == _nwsDataObject.Congregation.ID)
            {
                _log += " - Duplicate My Congregation found. Removing." + Environment.NewLine;
                _nwsDataObject.DeletePublicSpeakerCongregation(_congregation.ID);
            }
            else
            {
                // A blank CircuitID is set to the fixed value "0000-0000" and the circuit name is
                // cleared. The lookup in the next branch skips that value.
                if(string.IsNullOrWhiteSpace(_congregation.CircuitID))
                {
                    _congregation.CircuitName = "";
                    _congregation.CircuitID = "0000-0000";
                    _log += " - Circuit ID missing: " + _congregation.Name + ". Setting CircuitID to 0000-0000." + Environment.NewLine;
                }
                else if(_congregation.CircuitID != "0000-0000" && !_nwsDataObject.CircuitsList.Any(x => x.ID == _congregation.CircuitID))
                {
                    // Here the log line is built before the fields are overwritten, so it records
                    // the old circuit name and ID that were dropped.
                    _log += " - Circuit missing or deleted: " + _congregation.Name + ", Circuit Name: " + _congregation.CircuitName + ", Circuit ID: " + _congregation.CircuitID + ". Setting CircuitID to 0000-0000." + Environment.NewLine;
                    _congregation.CircuitName = "";
                    _congregation.CircuitID = "0000-0000";
                }

                if(string.IsNullOrWhiteSpace(_congregation.Name))
                {
                    _congregation.Name = "<" + _nwsDataObject.CongregationLanguageUI.Name.ToUpper() + ">";
                    _log += " - Missing Name. Adding <NAME>" + Environment.NewLine;
                }

                // Unlike the user's own congregation, any NextYear that is not the current year
                // plus one is rolled. That includes 0 and years more than one behind. The
                // next-year weekend day and time then become the current ones.
                if(_congregation.NextYear != DateTime.Now.Year + 1)
                {
                    _congregation.NextYear = DateTime.Now.Year + 1;
                    _congregation.WeekendMeetingDay = _congregation.WeekendMeetingDayNextYear;
                    _congregation.WeekendMeetingTime = _congregation.WeekendMeetingTimeNextYear;
                    _log += " - Updating Meeting Day and Time (for the new year): " + _congregation.Name + Environment.NewLine;
                }

                if(_congregation.ExpiryDate != null && _congregation.ExpiryDate.Value.Date.Year <= 2010)
                {
                    _log += " - Invalid Expiry Date: " + _congregation.ExpiryDate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + ", clearing Expiry Date." + Environment.NewLine;
                    _congregation.ExpiryDate = null;
                    _nwsDataObject.SavePublicSpeakerCongregations();
                }
            }
        }

        return _log;
    }

    /// <summary>
    /// Makes every public speaker point to an existing speaker congregation, moving unlinked
    /// speakers into an "unknown" congregation. It also names blank speakers and clears expiry
    /// dates from 2010 or earlier.
    /// </summary>
    private static string PublicSpeakersMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";

        foreach(Person publicSpeaker in _nwsDataObject.PublicSpeakersList.ToList())
        {
            // A speaker is moved when CongregationID is blank, or when it matches no entry still
            // in the list after the previous step's deletions.
            if(string.IsNullOrWhiteSpace(publicSpeaker.CongregationID) || !_nwsDataObject.PublicSpeakerCongregationsList.Any(x => x.ID == publicSpeaker.CongregationID))
            {
                // The unknown congregation is found by comparing upper-cased names with the
                // localised Unknown text. Any congregation with that name, whatever its ID, is
                // reused.
                PublicSpeakerCongregation _unknownCongregation = _nwsDataObject.PublicSpeakerCongregationsList.FirstOrDefault(x => x.Name.ToUpper() == _nwsDataObject.ProgramUI.Unknown.ToUpper());
                if(_unknownCongregation == null)
                {
                    // It is created only when no match exists, with the next free ID, the fixed
                    // "0000-0000" circuit and NextYear set one ahead. Whether later speakers in
                    // this run find it depends on AddUpdatePublicSpeakerCongregation putting it
                    // into PublicSpeakerCongregationsList.
                    _unknownCongregation = new PublicSpeakerCongregation()
                    {
                        ID = _nwsDataObject.PublicSpeakerCongregationNextID(),
                        Name = _nwsDataObject.ProgramUI.Unknown.ToUpper(),
                        CircuitID = "0000-0000",
                        NextYear = DateTime.Now.Year + 1
                    };

                    _nwsDataObject.AddUpdatePublicSpeakerCongregation(_unknownCongregation, false);
                }

                publicSpeaker.CongregationID = _unknownCongregation.ID;
                _log += " - Congregation missing or deleted. Move Public Speaker to UNKNOWN Congregation: " + publicSpeaker.DisplayName + Environment.NewLine;
            }

            // A name is missing only when both first and last name are blank. In that case only
            // FirstName receives the marker.
            if(string.IsNullOrWhiteSpace(publicSpeaker.FirstName) && string.IsNullOrWhiteSpace(publicSpeaker.LastName))
            {
                publicSpeaker.FirstName = "<" + _nwsDataObject.CongregationLanguageUI.Name.ToUpper() + ">";
                _log += " - Missing Name. Adding <NAME>" + Environment.NewLine;
            }

            if(publicSpeaker.ExpiryDate != null && publicSpeaker.ExpiryDate.Value.Date.Year <= 2010)
            {
                _log += " - Invalid Expiry Date: " + publicSpeaker.ExpiryDate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + ", clearing Expiry Date." + Environment.NewLine;
                publicSpeaker.ExpiryDate = null;
                _nwsDataObject.SavePublicSpeakers();
            }
        }

        return _log;
    }

    /// <summary>
    /// For each public speaker request: fills in a missing expiry, moves each requested date to
    /// Saturday midnight, and reports confirmed requests whose public talk assignment is missing.
    /// </summary>
    private static string PublicSpeakerRequestsMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";

        foreach(PublicSpeakerRequest _request in _nwsDataObject.PublicSpeakerRequestsList)
        {
            // Worked example: with requested dates on two Saturdays, the earlier one is chosen
            // after sorting, and the expiry is that date plus
            // DATA_EXPIRY_DAYS_PUBLIC_SPEAKER_REQUEST days. A request with no dates counts the
            // same number of days from now.
            if(_request.ExpiryDate == DateTime.MinValue)
            {
                if(_request.RequestedDates.Count > 0)
                {
                    _request.ExpiryDate = _request.RequestedDates.OrderBy(x => x).FirstOrDefault().AddDays(ProgramConstants.DATA_EXPIRY_DAYS_PUBLIC_SPEAKER_REQUEST);
                }
                else
                {
                    _request.ExpiryDate = DateTime.Now.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_PUBLIC_SPEAKER_REQUEST);
                }

                _log += " - Missing Expiry Date. Setting Expiry Date: " + _request.ExpiryDate?.ToString(_nwsDataObject.Settings.ShortDateFormat) + Environment.NewLine;
                _nwsDataObject.SavePublicSpeakerRequests();
            }

            // An indexed for loop is used because each element is replaced in place. foreach would
            // not allow writing back into RequestedDates.
            for(int i = 0; i < _request.RequestedDates.Count; i++)
            {
                DateTime storedValue = _request.RequestedDates[i];

                // Any date that is not Saturday midnight with Unspecified kind is rewritten. The
                // before and after values, including their kinds, go into the log, and the request
                // list is saved after each fix.
                if(!AutomaticDataMaintenance.IsSaturdayMidnightUnspecified(storedValue))
                {
                    DateTime before = storedValue;
                    DateTime after = FixWeekendAnchorToSaturdayUnspecified(storedValue);
                    _request.RequestedDates[i] = after;
                    _log += " - Fixed PublicSpeakerRequest.RequestedDates[" + i + "] from " + before.ToString("yyyy-MM-dd HH:mm:ss") + " [" + before.Kind + "] to " + after.ToString("yyyy-MM-dd HH:mm:ss") + " [" + after.Kind +
                            "]" + Environment.NewLine;
                    _nwsDataObject.SavePublicSpeakerRequests();
                }
            }

            // This is only reported and the data is not changed. The log asks the user to refresh
            // requests so the missing assignment can be recreated elsewhere.
            if(_request.RequestStatus == PublicSpeakerRequestStatuses.Confirmed || _request.RequestStatus == PublicSpeakerRequestStatuses.ConfirmedUpdated)
            {
                if(!_nwsDataObject.AssignmentsList.Any(x => x.RequestID == _request.ID))
                {
                    _log += " - Confirmed Request, but Public Talk Assignment missing or deleted. RequestID: " + _request.ID + ". Please click Refresh Requests." + Environment.NewLine;
                }
            }
        }

        return _log;
    }

    /// <summary>
    /// Fills in missing expiry dates on meeting attendance records, using each record's
    /// SetExpiryDate.
    /// </summary>
    private static string MeetingAttendanceMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";

        foreach(MeetingAttendanceRecord _meetingAttendanceRecord in _nwsDataObject.MeetingAttendanceRecords)
        {
            if(_meetingAttendanceRecord.ExpiryDate == DateTime.MinValue)
            {
                _meetingAttendanceRecord.SetExpiryDate();

                _log += " - Missing Expiry Date. Setting Expiry Date: " + _meetingAttendanceRecord.ExpiryDate?.ToString(_nwsDataObject.Settings.ShortDateFormat) + Environment.NewLine;
            }
        }

        return _log;
    }

    /// <summary>
    /// Gives literature requests with IDs of 5 or lower an expiry of the current time, so they
    /// count as expired from now on.
    /// </summary>
    private static string LiteratureRequestsMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";

        // Reoccuring Requests are auto-generated and should never be saved.
        foreach(LiteratureRequest _literatureRequest in _nwsDataObject.LiteratureRequests)
        {
            // The change is only a new expiry timestamp. The record stays in the list, and this
            // method saves nothing.
            if(_literatureRequest.ID <= 5)
            {
                _literatureRequest.ExpiryDate = DateTime.Now;
                _log += " - Removing Reoccuring Literature Request (these are auto-generated). Literature Request ID: " + _literatureRequest.ID.ToString() + Environment.NewLine;
            }
        }

        return _log;
    }

    /// <summary>
    /// Ties every person to the user's congregation, gives blank full names a marker first name and
    /// clears expiry dates from 2010 or earlier.
    /// </summary>
    private static string PersonsMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";

        foreach(Person _person in _nwsDataObject.PersonsList.ToList())
        {
            // Any differing CongregationID is overwritten, not only an empty one.
            if(_person.CongregationID != _nwsDataObject.Congregation.ID)
            {
                _person.CongregationID = _nwsDataObject.Congregation.ID;
                _log += " - Person Congregation ID missing. Setting Congregation ID." + Environment.NewLine;
            }

            // The check uses FullName, but the fix writes only FirstName. The log names the record
            // by its PersonID.
            if(string.IsNullOrWhiteSpace(_person.FullName))
            {
                _person.FirstName = "<" + _nwsDataObject.CongregationLanguageUI.Name.ToUpper() + ">";
                _log += " - Person Name is blank, Adding <NAME> to " + _person.PersonID + Environment.NewLine;
            }

            if(_person.ExpiryDate != null && _person.ExpiryDate.Value.Date.Year <= 2010)
            {
                _log += " - Invalid Expiry Date: " + _person.ExpiryDate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + ", clearing Expiry Date." + Environment.NewLine;
                _person.ExpiryDate = null;
                _nwsDataObject.SavePersons();
            }
        }

        return _log;
    }

    /// <summary>
    /// Fills in expiry dates for away periods and deletes periods whose person is not found in
    /// PersonsListHere.
    /// </summary>
    private static string AwayPeriodsMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";
        // The ID set is built once, before the loop, from each person's ID property. Lookups are
        // linear searches on the array.
        int[] _arrayPersonsID = _nwsDataObject.PersonsListHere.Select(x => x.ID).ToArray();

        foreach(AwayPeriod _awayPeriod in _nwsDataObject.AwayPeriodsList.ToList())
        {
            if(_awayPeriod.ExpiryDate == DateTime.MinValue)
            {
                _awayPeriod.SetExpiryDate();
                _log += " - Missing Expiry Date. Setting Expiry Date: " + _awayPeriod.ExpiryDate?.ToString(_nwsDataObject.Settings.ShortDateFormat) + Environment.NewLine;
            }

            // The expiry is filled in before this check, so a period that is removed can also
            // produce an expiry log line in the same run.
            if(!_arrayPersonsID.Contains(_awayPeriod.PersonID))
            {
                _log += " - Away Period exists, but Person missing, moved or deleted. Removing Away Period." + Environment.NewLine;
                _nwsDataObject.DeleteAwayPeriod(_awayPeriod.ID);
            }
        }

        return _log;
    }

    /// <summary>
    /// Removes emergency contacts whose person is gone. For the rest it names blank contacts,
    /// breaks links to congregation members that are gone, and clears contact details stored on
    /// linked contacts.
    /// </summary>
    private static string EmergencyContactsMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";
        // Unlike the away-period step, this set is built from each person's PersonID property. It
        // is used both for the owner check and for the linked member check.
        int[] idArray = _nwsDataObject.PersonsListHere.Select(x => x.PersonID).ToArray();

        foreach(EmergencyContact _emergencyContact in _nwsDataObject.EmergencyContactsList.ToList())
        {
            if(!idArray.Contains(_emergencyContact.PersonID))
            {
                _log += " - Emergency Contact exists, but Person missing, moved or deleted. Removing Emergency Contact." + Environment.NewLine;
                _nwsDataObject.DeleteEmergencyContact(_emergencyContact.ID);
            }
            else
            {
                if(string.IsNullOrWhiteSpace(_emergencyContact.Name))
                {
                    _emergencyContact.Name = "<" + _nwsDataObject.CongregationLanguageUI.Name.ToUpper() + ">";
                    _log += " - Missing Name. Adding <NAME>" + Environment.NewLine;
                }

                // A link is kept only when CongregationPerson is true and the linked ID is found
                // in the set. Otherwise the ID is reset to 0 and the flag is left as it is.
                if(_emergencyContact.CongregationPersonID > 0)
                {
                    if(!_emergencyContact.CongregationPerson || !idArray.Contains(_emergencyContact.CongregationPersonID))
                    {
                        _emergencyContact.CongregationPersonID = 0;
                        _log += " - Emergency Contact has CongregationPersonID, but Congregation Person missing, moved or deleted. Clearing CongregationPersonID." + Environment.NewLine;
                    }
                }

                // This runs after the link check, so only links that survived it have their email,
                // phone and mobile set to empty. The chained assignment gives all three the same
                // empty string.
                if(_emergencyContact.CongregationPersonID > 0 && _emergencyContact.CongregationPerson)
                {
                    if(!string.IsNullOrEmpty(_emergencyContact.Email) || !string.IsNullOrEmpty(_emergencyContact.Phone) || !string.IsNullOrEmpty(_emergencyContact.Mobile))
                    {
                        _emergencyContact.Email = _emergencyContact.Phone = _emergencyContact.Mobile = "";
                        _log += " - Emergency Contact is Congregation Person, clearing unlinked data." + Environment.NewLine;
                    }
                }

                if(_emergencyContact.ExpiryDate != null && _emergencyContact.ExpiryDate.Value.Date.Year <= 2010)
                {
                    _log += " - Invalid Expiry Date: " + _emergencyContact.ExpiryDate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + ", clearing Expiry Date." + Environment.NewLine;
                    _emergencyContact.ExpiryDate = null;
                    _nwsDataObject.SaveEmergencyContacts();
                }
            }
        }

        return _log;
    }

    /// <summary>
    /// Deletes publisher reports that have no date, fills in missing expiry dates on the rest, then
    /// asks the data object to create reports for every person here.
    /// </summary>
    private static string PublisherReportsMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";

        foreach(PublisherReport _publisherReport in _nwsDataObject.PublisherReports.ToList())
        {
            // A report with no Date is deleted and not given an expiry. The else branch keeps the
            // two repairs apart.
            if(_publisherReport.Date == DateTime.MinValue)
            {
                _log += " - Publisher Report Date is empty. PersonID: " + _publisherReport.PersonID + ". Delete Publisher Report." + Environment.NewLine;
                _nwsDataObject.DeletePublisherReport(_publisherReport.ID);
            }
            else if(_publisherReport.ExpiryDate == DateTime.MinValue)
            {
                // This uses the same date-based helper as congregation field service reports. The
                // log includes the person ID and the report date.
                _publisherReport.ExpiryDate = HelperMethods.GetFieldServiceReportExpiryDate(_publisherReport.Date);
                _log += " - Missing Expiry Date, Person ID: " + _publisherReport.PersonID + " " + _publisherReport.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + ". Setting Expiry Date: " + _publisherReport.ExpiryDate?.ToString(_nwsDataObject.Settings.ShortDateFormat) + Environment.NewLine;
            }
        }

        // Add new Publisher Reports.
        foreach(Person _person in _nwsDataObject.PersonsListHere)
        {
            // This runs for each person in PersonsListHere on every run, and nothing from it is
            // logged.
            _nwsDataObject.CreatePersonPublisherReports(_person);
        }

        return _log;
    }

    /// <summary>
    /// Moves CLM schedule dates to Monday midnight, fills in missing expiry dates, and prepares the
    /// schedule for the week of the next circuit overseer visit.
    /// </summary>
    private static string CLMSchedulesMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";

        foreach(CLMSchedule _CLMSchedule in _nwsDataObject.CLMSchedules.ToList())
        {
            // DateTime.MinValue falls on a Monday at midnight with Unspecified kind, so unset
            // dates pass this check and are left alone.
            if(!IsMondayMidnightUnspecified(_CLMSchedule.Date))
            {
                DateTime before = _CLMSchedule.Date;
                _CLMSchedule.Date = FixWeekAnchorToMondayUnspecified(_CLMSchedule.Date);
                _log += " - Fixed CLMSchedule.Date from " + before.ToString("yyyy-MM-dd HH:mm:ss") + " [" + before.Kind + "] to " + _CLMSchedule.Date.ToString("yyyy-MM-dd HH:mm:ss") + " [" + _CLMSchedule.Date.Kind + "]" + Environment.NewLine;
            }

            // The date is fixed before the expiry is filled in. A deleted schedule expires
            // DATA_EXPIRY_DAYS_DELETED_DATA days from today, and a live one uses its own
            // SetExpiryDate.
            if(_CLMSchedule.ExpiryDate == DateTime.MinValue)
            {
                if(_CLMSchedule.Deleted)
                {
                    _CLMSchedule.ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
                }
                else
                {
                    _CLMSchedule.SetExpiryDate();
                }

                _log += " - Missing Expiry Date. Setting Expiry Date: " + _CLMSchedule.ExpiryDate?.ToString(_nwsDataObject.Settings.ShortDateFormat) + Environment.NewLine;
            }
        }

        // The first event in list order of the circuit overseer type whose StartDate is now or
        // later is chosen. That is not necessarily the earliest such event.
        CongregationEvent? upcomingCOVisitEvent = _nwsDataObject.CongregationEventsList.FirstOrDefault(x => x.Type == CongregationEventTypes.CircuitOverseerVisit && x.StartDate >= DateTime.Now);
        if(upcomingCOVisitEvent != null)
        {
            // The matching week's Monday is found with GetNextWeekday, starting two days before
            // the event start.
            DateTime mondayDate = HelperMethods.GetNextWeekday(upcomingCOVisitEvent.StartDate.Value.AddDays(-2), DayOfWeek.Monday);
            CLMSchedule? _CLMSchedule = _nwsDataObject.CLMSchedulesList.FirstOrDefault(x => x.Date.Date == mondayDate.Date && upcomingCOVisitEvent.LanguageGroupID == x.LanguageGroupID);
            if(_CLMSchedule != null)
            {
                // Both fields must be blank, so a schedule the user has already edited is left
                // alone. The description becomes the localised Title text in angle brackets.
                if(string.IsNullOrWhiteSpace(_CLMSchedule.COName) && string.IsNullOrWhiteSpace(_CLMSchedule.CBSDescription))
                {
                    _log += " - Upcoming Circuit Overseer Visit Event detected. Setting Circuit Overseer Name and default Service Talk title." + Environment.NewLine;
                    _CLMSchedule.COName = _nwsDataObject.Congregation.CircuitOverseerName;
                    _CLMSchedule.CBSDescription = "<" + _nwsDataObject.CongregationLanguageUI.Title + ">";
                }
            }
        }

        return _log;
    }

    /// <summary>
    /// Moves CLM assignment dates to Monday midnight, fills in missing expiry dates, and removes
    /// assignments that do not apply in the week of the next circuit overseer visit.
    /// </summary>
    private static string CLMAssignmentsMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";

        foreach(CLMAssignment _CLMAssignment in _nwsDataObject.CLMAssignments.ToList())
        {
            // The same Monday rule as for schedules. Fixes are logged, but this method does not
            // save.
            if(!IsMondayMidnightUnspecified(_CLMAssignment.Date))
            {
                DateTime before = _CLMAssignment.Date;
                _CLMAssignment.Date = FixWeekAnchorToMondayUnspecified(_CLMAssignment.Date);
                _log += " - Fixed CLMAssignment.Date from " + before.ToString("yyyy-MM-dd HH:mm:ss") + " [" + before.Kind + "] to " + _CLMAssignment.Date.ToString("yyyy-MM-dd HH:mm:ss") + " [" + _CLMAssignment.Date.Kind + "]" + Environment.NewLine;
            }

            if(_CLMAssignment.ExpiryDate == DateTime.MinValue)
            {
                if(_CLMAssignment.Deleted)
                {
                    _CLMAssignment.ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
                }
                else
                {
                    _CLMAssignment.SetExpiryDate();
                }

                _log += " - Missing Expiry Date. Setting Expiry Date: " + _CLMAssignment.ExpiryDate?.ToString(_nwsDataObject.Settings.ShortDateFormat) + Environment.NewLine;
            }
        }

        // Circuit Overseer
        CongregationEvent? upcomingCOVisitEvent = _nwsDataObject.CongregationEventsList.FirstOrDefault(x => x.Type == CongregationEventTypes.CircuitOverseerVisit && x.StartDate >= DateTime.Now);
        if(upcomingCOVisitEvent != null)
        {
            DateTime mondayDate = HelperMethods.GetNextWeekday(upcomingCOVisitEvent.StartDate.Value.AddDays(-2), DayOfWeek.Monday);
            // Assignments on that Monday with School greater than 1 and the event's language group
            // are deleted. ToList takes a copy first, so the deletions do not disturb the query.
            foreach(CLMAssignment _CLMAssignment in _nwsDataObject.CLMAssignmentsList.Where(x => x.Date.Date == mondayDate.Date && x.School > 1 && upcomingCOVisitEvent.LanguageGroupID == x.LanguageGroupID).ToList())
            {
                _log += " - Upcoming Circuit Overseer Visit Event detected. Removing Auxiliary School Assignment: " +
                        _CLMAssignment.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " +
                        _nwsDataObject.GetPersonName(_CLMAssignment.PersonID, NameFormats.DisplayName, "", false) +
                        Environment.NewLine;

                _nwsDataObject.DeleteCLMAssignment(_CLMAssignment.ID);
            }

            // The same Monday, and both CBS part types, are removed in a second pass over a fresh
            // copy of the list.
            foreach(CLMAssignment _CLMAssignment in _nwsDataObject.CLMAssignmentsList.Where(x => x.Date.Date == mondayDate.Date && (x.PartType == PartTypes.CBS || x.PartType == PartTypes.CBSReader) && upcomingCOVisitEvent.LanguageGroupID == x.LanguageGroupID).ToList())
            {
                _log += " - Upcoming Circuit Overseer Visit Event detected. Removing CBS Conductor and CSB Reader Assignment: " +
                        _CLMAssignment.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " +
                        _nwsDataObject.GetPersonName(_CLMAssignment.PersonID, NameFormats.DisplayName, "", false) +
                        Environment.NewLine;

                _nwsDataObject.DeleteCLMAssignment(_CLMAssignment.ID);
            }
        }

        return _log;
    }

    private static string LocalNeedsMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";

        foreach(LocalNeed _localNeed in _nwsDataObject.LocalNeedsList)
        {
            if(_localNeed.ExpiryDate != null && _localNeed.ExpiryDate.Value.Date.Year <= 2010)
            {
                _log += " - Invalid Expiry Date: " + _localNeed.ExpiryDate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + ", clearing Expiry Date." + Environment.NewLine;
                _localNeed.ExpiryDate = null;
                _nwsDataObject.SaveLocalNeeds();
            }
        }

        return _log;
    }

    private static string WeekendMeetingSchedulesMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";

        foreach(WeekendMeetingSchedule _schedule in _nwsDataObject.WeekendMeetingSchedules.ToList())
        {
            if(_schedule.Date != DateTime.MinValue && !IsSaturdayMidnightUnspecified(_schedule.Date))
            {
                DateTime before = _schedule.Date;
                _schedule.Date = FixWeekendAnchorToSaturdayUnspecified(_schedule.Date);
                _log += " - Fixed WeekendMeetingSchedule.Date from " + before.ToString("yyyy-MM-dd HH:mm:ss") + " [" + before.Kind + "] to " +
                        _schedule.Date.ToString("yyyy-MM-dd HH:mm:ss") + " [" + _schedule.Date.Kind + "]" + Environment.NewLine;
            }

            if(_schedule.ExpiryDate == DateTime.MinValue)
            {
                _schedule.ExpiryDate = _schedule.Date.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_WEEKEND_SCHEDULE);
                _log += " - Missing Expiry Date. Setting Expiry Date: " + _schedule.ExpiryDate?.ToString(_nwsDataObject.Settings.ShortDateFormat) + Environment.NewLine;
                _nwsDataObject.SaveWeekendMeetingSchedules();
            }
        }

        _nwsDataObject.AddNewWeekendMeetingSchedules();

        return _log;
    }

    /// <summary>
    /// Moves weekend and public talk assignment dates to Saturday midnight, fills in missing expiry
    /// dates, and removes the Watchtower reader for the weekend of the next circuit overseer visit.
    /// </summary>
    private static string AssignmentsMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";

        foreach(Assignment _assignment in _nwsDataObject.Assignments.ToList())
        {
            // Dates are rewritten only for users with weekend assignment access, only for
            // assignment types the helper counts as public talk or weekend, and never for unset
            // dates.
            if(CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.AssignmentWeekend) &&
               _assignment.Date != DateTime.MinValue && HelperMethods.IsAssignmentPublicTalkOrWeekend(_assignment.Type) &&
               !IsSaturdayMidnightUnspecified(_assignment.Date))
            {
                DateTime before = _assignment.Date;
                _assignment.Date = FixWeekendAnchorToSaturdayUnspecified(_assignment.Date);
                _log += " - Fixed Assignment.Date from " + before.ToString("yyyy-MM-dd HH:mm:ss") + " [" + before.Kind + "] to " + _assignment.Date.ToString("yyyy-MM-dd HH:mm:ss") + " [" + _assignment.Date.Kind + "]" + Environment.NewLine;
            }

            // A deleted assignment expires DATA_EXPIRY_DAYS_DELETED_DATA days from today, and a
            // live one uses SetExpiryDate. Assignments are saved after each filled expiry.
            if(_assignment.ExpiryDate == DateTime.MinValue)
            {
                if(_assignment.Deleted)
                {
                    _assignment.ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
                }
                else
                {
                    _assignment.SetExpiryDate();
                }

                _log += " - Missing Expiry Date. Setting Expiry Date: " + _assignment.ExpiryDate?.ToString(_nwsDataObject.Settings.ShortDateFormat) + Environment.NewLine;
                _nwsDataObject.SaveAssignments();
            }
        }

        // Circuit Overseer
        if(CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SharedDataTypes.AssignmentWeekend))
        {
            // The same first-upcoming-event rule as the CLM steps. Here the target day is the
            // Saturday found from the event start itself, with no two-day offset.
            CongregationEvent? upcomingCOVisitEvent = _nwsDataObject.CongregationEventsList.FirstOrDefault(x => x.Type == CongregationEventTypes.CircuitOverseerVisit && x.StartDate >= DateTime.Now);
            if(upcomingCOVisitEvent != null)
            {
                DateTime saturdayDate = HelperMethods.GetNextWeekday(upcomingCOVisitEvent.StartDate.Value, DayOfWeek.Saturday);
                // Only WatchtowerReader assignments on that exact date and in the event's language
                // group are deleted. The person's name goes into the log before deletion.
                foreach(Assignment _assignment in _nwsDataObject.AssignmentsList.Where(x => x.Type == AssignmentTypes.WatchtowerReader && x.Date.Date == saturdayDate.Date && upcomingCOVisitEvent.LanguageGroupID == x.LanguageGroupID).ToList())
                {
                    _log += " - Upcoming Circuit Overseer Visit Event detected. Removing Watchtower Reader assignment: " +
                            _assignment.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + " " +
                            _nwsDataObject.GetPersonName(_assignment.UserID, NameFormats.DisplayName, "", false) +
                            Environment.NewLine;

                    _nwsDataObject.DeleteAssignment(_assignment.ID);
                }
            }
        }

        return _log;
    }

    /// <summary>
    /// Fills in missing duty expiry dates: deleted duties get a fixed offset from today, and live
    /// ones use their own SetExpiryDate.
    /// </summary>
    private static string DutiesMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";

        // Changing ExpiryDate inside this Where loop is allowed because the collection itself is
        // not changed. Each duty is saved after its fix.
        foreach(Duty _duty in _nwsDataObject.Duties.Where(x => x.ExpiryDate == DateTime.MinValue))
        {
            if(_duty.Deleted)
            {
                _duty.ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA); 
            }
            else
            {
                _duty.SetExpiryDate();
            }

            _log += " - Missing Expiry Date. Setting Expiry Date: " + _duty.ExpiryDate?.ToString(_nwsDataObject.Settings.ShortDateFormat) + Environment.NewLine;
            _nwsDataObject.SaveDuties();
        }

        return _log;
    }

    /// <summary>
    /// Clears field service location expiry dates from 2010 or earlier and saves after each one.
    /// </summary>
    private static string FieldServiceLocationsMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";

        foreach(FieldServiceLocation _location in _nwsDataObject.FieldServiceLocationsList)
        {
            if(_location.ExpiryDate != null && _location.ExpiryDate.Value.Date.Year <= 2010)
            {
                _log += " - Invalid Expiry Date: " + _location.ExpiryDate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + ", clearing Expiry Date." + Environment.NewLine;
                _location.ExpiryDate = null;
                _nwsDataObject.SaveFieldServiceLocations();
            }
        }

        return _log;
    }

    /// <summary>
    /// Fills in missing expiry dates for field service meetings, then replaces each meeting's group
    /// object list with a list of group IDs.
    /// </summary>
    private static string FieldServiceMeetingsMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";

        // Live meetings use RefreshExpiryDate, not SetExpiryDate. Deleted meetings expire a fixed
        // number of days from today.
        foreach(FieldServiceMeeting _meeting in _nwsDataObject.FieldServiceMeetings.Where(x => x.ExpiryDate == DateTime.MinValue))
        {
            if(_meeting.Deleted)
            {
                _meeting.ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
            }
            else
            {
                _meeting.RefreshExpiryDate();
            }

            _log += " - Missing Expiry Date. Setting Expiry Date: " + _meeting.ExpiryDate?.ToString(_nwsDataObject.Settings.ShortDateFormat) + Environment.NewLine;
        }

        // Convert FieldServiceGroups to FieldServiceGroupIDs.
        foreach(FieldServiceMeeting _meeting in _nwsDataObject.FieldServiceMeetings.Where(x => x.FieldServiceGroups.Count > 0 && x.FieldServiceGroupIDs.Count == 0))
        {
            // Only meetings that still hold group objects and have no IDs yet are converted, so
            // each meeting converts once. The group list is then emptied, so the conversion does
            // not repeat.
            _meeting.FieldServiceGroupIDs = new System.Collections.ObjectModel.ObservableCollection<int>(_meeting.FieldServiceGroups.Select(x => x.ID));
            _meeting.FieldServiceGroups = new System.Collections.ObjectModel.ObservableCollection<FieldServiceGroup>();
            _log += " - Converted FieldServiceGroups to FieldServiceGroupIDs." + Environment.NewLine;
        }

        return _log;
    }

    /// <summary>
    /// Fills in missing expiry dates on public witnessing reservations: deleted ones count from
    /// today, live ones count a fixed number of days from the reservation Date.
    /// </summary>
    private static string PublicWitnessingReservationsMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";

        foreach(PublicWitnessingReservation _reservation in _nwsDataObject.PublicWitnessingReservations.Where(x => x.ExpiryDate == DateTime.MinValue).ToList())
        {
            if(_reservation.Deleted)
            { 
                _reservation.ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA); 
            }
            else
            {
                _reservation.ExpiryDate = _reservation.Date.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_PUBLIC_WITNESSING_RESERVATION);
            }

            _log += " - Missing Expiry Date. Setting Expiry Date: " + _reservation.ExpiryDate?.ToString(_nwsDataObject.Settings.ShortDateFormat) + Environment.NewLine;
        }

        return _log;
    }

    /// <summary>
    /// Clears task category expiry dates from 2010 or earlier. This runs before tasks check their
    /// CategoryID against this list.
    /// </summary>
    private static string MaintenanceTaskCategoriesMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";

        foreach(MaintenanceTaskCategory _category in _nwsDataObject.MaintenanceTaskCategoriesList)
        {
            if(_category.ExpiryDate != null && _category.ExpiryDate.Value.Date.Year <= 2010)
            {
                _log += " - Invalid Expiry Date: " + _category.ExpiryDate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + ", clearing Expiry Date." + Environment.NewLine;
                _category.ExpiryDate = null;
                _nwsDataObject.SaveMaintenanceTaskCategories();
            }
        }

        return _log;
    }

    /// <summary>
    /// Clears dangling task category links and old expiry dates on maintenance tasks.
    /// </summary>
    private static string MaintenanceTasksMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";

        foreach(MaintenanceTask _maintenanceTask in _nwsDataObject.MaintenanceTasksList)
        {
            // A CategoryID of 0 or less counts as "no category" and is never looked up. Only
            // positive IDs that match no category are reset to 0.
            if(_maintenanceTask.CategoryID > 0 && !_nwsDataObject.MaintenanceTaskCategoriesList.Any(x => x.ID == _maintenanceTask.CategoryID))
            {
                _maintenanceTask.CategoryID = 0;
                _log += " - Maintenance Tasks CategoryID exists, but Category missing or deleted. Clear CategoryID." + Environment.NewLine;
            }

            if(_maintenanceTask.ExpiryDate != null && _maintenanceTask.ExpiryDate.Value.Date.Year <= 2010)
            {
                _log += " - Invalid Expiry Date: " + _maintenanceTask.ExpiryDate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + ", clearing Expiry Date." + Environment.NewLine;
                _maintenanceTask.ExpiryDate = null;
                _nwsDataObject.SaveMaintenanceTasks();
            }
        }

        return _log;
    }

    /// <summary>
    /// Fills in missing expiry dates for circuit overseer visit activities: deleted ones count from
    /// today, live ones from DateAndTime plus DATA_EXPIRY_DAYS_CO_VISIT_ACTIVITY.
    /// </summary>
    private static string COVisitActivitiesMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";

        foreach(COVisitActivity _activity in _nwsDataObject.COVisitActivities.Where(x => x.ExpiryDate == DateTime.MinValue).ToList())
        {
            if(_activity.Deleted)
            {
                _activity.ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
            }
            else
            {
                _activity.ExpiryDate = _activity.DateAndTime.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_CO_VISIT_ACTIVITY);
            }

            _log += " - Missing Expiry Date. Setting Expiry Date: " + _activity.ExpiryDate?.ToString(_nwsDataObject.Settings.ShortDateFormat) + Environment.NewLine;
        }

        return _log;
    }

    /// <summary>
    /// Deletes territories without a number, then for each remaining territory syncs its
    /// last-completed date, resets unknown category and area IDs, and clears old expiry dates.
    /// Finally it turns off self-assign where settings or a current assignment forbid it.
    /// </summary>
    private static string TerritoriesMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";
        HashSet<int> _territoryCategories = new(_nwsDataObject.TerritoryCategoriesList.Select(x => x.ID));
        HashSet<int> _territoryAreas = new(_nwsDataObject.TerritoryAreasList.Select(x => x.ID));
        // A territory counts as currently assigned when any of its assignments has an assigned
        // date and no completed date. The sets are built before the loops, so the lookups are
        // constant time.
        HashSet<int> _territoryCurrentlyAssigned = new(_nwsDataObject.TerritoryAssignmentsList.Where(x => x.DateAssigned != null && x.DateCompleted == null).Select(x => x.TerritoryID));

        // The copy made by ToList lets DeleteTerritory run while the loop is in progress. Number 0
        // is the only value treated as missing.
        foreach(Territory _territory in _nwsDataObject.TerritoriesList.Where(x => x.Number == 0).ToList())
        {
            _log += " - Territory missing Territory Number, TerritoryID: " + _territory.ID.ToString() + ". Remove." + Environment.NewLine;
            _nwsDataObject.DeleteTerritory(_territory.ID);
        }

        foreach(Territory _territory in _nwsDataObject.TerritoriesList)
        {
            {
                // DefaultIfEmpty turns an empty match into a single null, which Aggregate returns
                // unchanged, so the result is null. Otherwise the pairwise fold keeps the later
                // DateCompleted: for dates D1 < D2 it keeps D2, and a tie keeps the second item.
                DateTime? lastCompletedAssignmentDate = _nwsDataObject.TerritoryAssignmentsList.Where(x => x.TerritoryID == _territory.ID && x.DateCompleted != null).DefaultIfEmpty().Aggregate((a, b) => a != null && b != null && a.DateCompleted > b.DateCompleted ? a : b)?.DateCompleted;
                if(lastCompletedAssignmentDate != null)
                {
                    DateTime _lastCompleted = lastCompletedAssignmentDate.GetValueOrDefault();
                    // The historical date is overwritten when it is null or falls on a different
                    // calendar day from the latest completion. A later completion therefore
                    // replaces an older historical value on the next run.
                    if(_territory.HistoricalLastCompleted == null || _territory.HistoricalLastCompleted.Value.Date != _lastCompleted.Date)
                    {
                        _log += " - Territory has been Completed, but missing Historical Last Completed Date. Setting Historical Last Completed: " + _lastCompleted.ToString(_nwsDataObject.Settings.ShortDateFormat) + Environment.NewLine;
                        _territory.HistoricalLastCompleted = _lastCompleted;
                    }
                }
            }

            // Any CategoryID missing from the existing category IDs is set to 0 and logged. This
            // includes 0 itself unless some category has ID 0.
            if(!_territoryCategories.Contains(_territory.CategoryID))
            {
                _log += " - Territory Category not found. Setting Category to 'No Category'. TerritoryID: " + _territory.ID + Environment.NewLine;
                _territory.CategoryID = 0;
            }

            // Area IDs follow the same rule against the area list and are reset to 0.
            if(!_territoryAreas.Contains(_territory.AreaID))
            {
                _log += " - Territory Area not found. Clearing Territory Area. TerritoryID: " + _territory.ID + Environment.NewLine;
                _territory.AreaID = 0;
            }

            if(_territory.ExpiryDate != null && _territory.ExpiryDate.Value.Date.Year <= 2010)
            {
                _log += " - Invalid Expiry Date: " + _territory.ExpiryDate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + ", clearing Expiry Date." + Environment.NewLine;
                _territory.ExpiryDate = null;
                _nwsDataObject.SaveTerritories();
            }
        }

        foreach(Territory _territory in _nwsDataObject.TerritoriesList.Where(x => x.AllowSelfAssign))
        {
            // Self-assign is removed when the app does not show territories or the territory
            // self-assign option is 0. Otherwise it is removed when the territory is out with a
            // publisher now.
            if(!_nwsDataObject.CongregationApp.AppShowTerritories || _nwsDataObject.CongregationTerritory.AllowSelfAssignTerritoriesOption == 0)
            {
                _log += " - Territory is set to Allow Self Assign, but Territory Settings do not allow this. Removing Self-Assign. TerritoryID: " + _territory.ID + Environment.NewLine;
                _territory.AllowSelfAssign = false;
            }
            else if(_territoryCurrentlyAssigned.Contains(_territory.ID))
            {
                _log += " - Territory is set to Allow Self Assign, but already assigned. Removing Self-Assign. TerritoryID: " + _territory.ID + Environment.NewLine;
                _territory.AllowSelfAssign = false;
            }
        }

        return _log;
    }

    /// <summary>
    /// Clears unknown language IDs and any of the five visit dates or the expiry from 2010 or
    /// earlier on territory addresses.
    /// </summary>
    private static string TerritoryAddressesMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";
        // Valid language IDs come from the territory settings' language list. LanguageID 0 is
        // never checked.
        int[] _arrayLanguages = _nwsDataObject.CongregationTerritory.Languages.Select(x => x.ID).ToArray();

        foreach(TerritoryAddress _territoryAddress in _nwsDataObject.TerritoryAddressesList.ToList())
        {
            if(_territoryAddress.LanguageID != 0 && !_arrayLanguages.Contains(_territoryAddress.LanguageID))
            {
                _log += " - Territory Address has language, but Language missing or deleted. Clearing Language, ID: " + _territoryAddress.LanguageID + "." + Environment.NewLine;
                _territoryAddress.LanguageID = 0;
            }

            // The five visit dates use the same year cutoff as expiry dates but do not call a
            // save. Only a cleared expiry saves the addresses.
            if(_territoryAddress.Date1 != null && _territoryAddress.Date1.Value.Date.Year <= 2010)
            {
                _log += " - Invalid Date1: " + _territoryAddress.Date1.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + ", clearing Date1." + Environment.NewLine;
                _territoryAddress.Date1 = null;
            }

            if(_territoryAddress.Date2 != null && _territoryAddress.Date2.Value.Date.Year <= 2010)
            {
                _log += " - Invalid Date2: " + _territoryAddress.Date2.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + ", clearing Date2." + Environment.NewLine;
                _territoryAddress.Date2 = null;
            }

            if(_territoryAddress.Date3 != null && _territoryAddress.Date3.Value.Date.Year <= 2010)
            {
                _log += " - Invalid Date3: " + _territoryAddress.Date3.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + ", clearing Date3." + Environment.NewLine;
                _territoryAddress.Date3 = null;
            }

            if(_territoryAddress.Date4 != null && _territoryAddress.Date4.Value.Date.Year <= 2010)
            {
                _log += " - Invalid Date4: " + _territoryAddress.Date4.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + ", clearing Date4." + Environment.NewLine;
                _territoryAddress.Date4 = null;
            }

            if(_territoryAddress.Date5 != null && _territoryAddress.Date5.Value.Date.Year <= 2010)
            {
                _log += " - Invalid Date5: " + _territoryAddress.Date5.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + ", clearing Date5." + Environment.NewLine;
                _territoryAddress.Date5 = null;
            }

            if(_territoryAddress.ExpiryDate != null && _territoryAddress.ExpiryDate.Value.Date.Year <= 2010)
            {
                _log += " - Invalid Expiry Date: " + _territoryAddress.ExpiryDate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + ", clearing Expiry Date." + Environment.NewLine;
                _territoryAddress.ExpiryDate = null;
                _nwsDataObject.SaveTerritoryAddresses();
            }
        }

        return _log;
    }

    /// <summary>
    /// Applies the address repairs to apartments, and also copies the TerritoryID of the parent
    /// address onto any apartment whose own TerritoryID differs.
    /// </summary>
    private static string TerritoryAddressApartmentsMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";
        int[] _arrayLanguages = _nwsDataObject.CongregationTerritory.Languages.Select(x => x.ID).ToArray();
        // GroupBy before ToDictionary keeps the first address for each ID, so duplicate address
        // IDs do not make the dictionary build throw.
        Dictionary<int, TerritoryAddress> territoryAddressById = _nwsDataObject.TerritoryAddressesList.GroupBy(x => x.ID).ToDictionary(x => x.Key, x => x.First());
        foreach(TerritoryAddressApartment _territoryAddressApartment in _nwsDataObject.TerritoryAddressApartmentsList.ToList())
        {
            if(_territoryAddressApartment.LanguageID != 0 && !_arrayLanguages.Contains(_territoryAddressApartment.LanguageID))
            {
                _log += " - Territory Address Apartment has language, but Language missing or deleted. Clearing Language, ID: " + _territoryAddressApartment.LanguageID + "." + Environment.NewLine;
                _territoryAddressApartment.LanguageID = 0;
            }

            // Apartments whose parent address is not found keep their TerritoryID. Note that the
            // log prints the parent's TerritoryID under the label Address ID.
            if(territoryAddressById.TryGetValue(_territoryAddressApartment.TerritoryAddressID, out TerritoryAddress? _territoryAddress) && _territoryAddress != null)
            {
                if(_territoryAddressApartment.TerritoryID != _territoryAddress.TerritoryID)
                {
                    _log += " - Territory Address Apartment TerritoryID does not match parent Territory Address. Address ID: " + _territoryAddress.TerritoryID + ", Fixing. " + Environment.NewLine;
                    _territoryAddressApartment.TerritoryID = _territoryAddress.TerritoryID;
                }
            }

            if(_territoryAddressApartment.Date1 != null && _territoryAddressApartment.Date1.Value.Date.Year <= 2010)
            {
                _log += " - Invalid Date1: " + _territoryAddressApartment.Date1.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + ", clearing Date1." + Environment.NewLine;
                _territoryAddressApartment.Date1 = null;
            }

            if(_territoryAddressApartment.Date2 != null && _territoryAddressApartment.Date2.Value.Date.Year <= 2010)
            {
                _log += " - Invalid Date2: " + _territoryAddressApartment.Date2.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + ", clearing Date2." + Environment.NewLine;
                _territoryAddressApartment.Date2 = null;
            }

            if(_territoryAddressApartment.Date3 != null && _territoryAddressApartment.Date3.Value.Date.Year <= 2010)
            {
                _log += " - Invalid Date3: " + _territoryAddressApartment.Date3.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + ", clearing Date3." + Environment.NewLine;
                _territoryAddressApartment.Date3 = null;
            }

            if(_territoryAddressApartment.Date4 != null && _territoryAddressApartment.Date4.Value.Date.Year <= 2010)
            {
                _log += " - Invalid Date4: " + _territoryAddressApartment.Date4.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + ", clearing Date4." + Environment.NewLine;
                _territoryAddressApartment.Date4 = null;
            }

            if(_territoryAddressApartment.Date5 != null && _territoryAddressApartment.Date5.Value.Date.Year <= 2010)
            {
                _log += " - Invalid Date5: " + _territoryAddressApartment.Date5.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + ", clearing Date5." + Environment.NewLine;
                _territoryAddressApartment.Date5 = null;
            }

            if(_territoryAddressApartment.ExpiryDate != null && _territoryAddressApartment.ExpiryDate.Value.Date.Year <= 2010)
            {
                _log += " - Invalid Expiry Date: " + _territoryAddressApartment.ExpiryDate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + ", clearing Expiry Date." + Environment.NewLine;
                _territoryAddressApartment.ExpiryDate = null;
                _nwsDataObject.SaveTerritoryAddressApartments();
            }
        }

        return _log;
    }

    /// <summary>
    /// Fills in missing territory assignment expiry dates in order of preference: deleted
    /// assignments, then the completion date, then the assignment date, and otherwise now.
    /// </summary>
    private static string TerritoryAssignmentsMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";

        foreach(TerritoryAssignment _territoryAssignment in _nwsDataObject.TerritoryAssignments.Where(x => x.ExpiryDate == DateTime.MinValue).ToList())
        {
            if(_territoryAssignment.Deleted)
            {
                _territoryAssignment.ExpiryDate = DateTime.Today.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
            }
            else if(_territoryAssignment.DateCompleted != null)
            {
                _territoryAssignment.ExpiryDate = HelperMethods.GetTerritoryAssignmentExpiryDate(_territoryAssignment.DateCompleted.Value);
            }
            else if(_territoryAssignment.DateAssigned != null)
            {
                _territoryAssignment.ExpiryDate = HelperMethods.GetTerritoryAssignmentExpiryDate(_territoryAssignment.DateAssigned.Value);
            }
            else
            {
                // An assignment with neither date expires at the current time, so it counts as
                // expired from now on.
                _territoryAssignment.ExpiryDate = DateTime.Now;
            }

            _log += " - Missing Expiry Date. Setting Expiry Date: " + _territoryAssignment.ExpiryDate?.ToString(_nwsDataObject.Settings.ShortDateFormat) + Environment.NewLine;
        }

        return _log;
    }

    /// <summary>
    /// Clears territory category expiry dates from 2010 or earlier and saves after each one.
    /// </summary>
    private static string TerritoryCategoriesMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";

        foreach(TerritoryCategory _category in _nwsDataObject.TerritoryCategoriesList)
        {
            if(_category.ExpiryDate != null && _category.ExpiryDate.Value.Date.Year <= 2010)
            {
                _log += " - Invalid Expiry Date: " + _category.ExpiryDate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + ", clearing Expiry Date." + Environment.NewLine;
                _category.ExpiryDate = null;
                _nwsDataObject.SaveTerritoryCategories();
            }
        }

        return _log;
    }

    /// <summary>
    /// Clears territory area expiry dates from 2010 or earlier and saves after each one.
    /// </summary>
    private static string TerritoryAreasMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";

        foreach(TerritoryArea _area in _nwsDataObject.TerritoryAreasList)
        {
            if(_area.ExpiryDate != null && _area.ExpiryDate.Value.Date.Year <= 2010)
            {
                _log += " - Invalid Expiry Date: " + _area.ExpiryDate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + ", clearing Expiry Date." + Environment.NewLine;
                _area.ExpiryDate = null;
                _nwsDataObject.SaveTerritoryAreas();
            }
        }

        return _log;
    }

    /// <summary>
    /// Adds decimal-degree coordinates to territory labels that only have meter values, and clears
    /// old label expiry dates. The whole pass is wrapped so that a ThinkGeo load failure skips it.
    /// </summary>
    private static string TerritoryLabelsMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";

        try
        {
            foreach(TerritoryLabel _TerritoryLabel in _nwsDataObject.TerritoryLabelsList.ToList())
            {
                // A label is reprojected only when both meter values are non-zero and both degree
                // values are exactly zero. A label sitting on a zero axis in either system is
                // skipped.
                if(_TerritoryLabel.LatitudeMeters != 0 && _TerritoryLabel.LongitudeMeters != 0 && _TerritoryLabel.LatitudeDegrees == 0 && _TerritoryLabel.LongitudeDegrees == 0)
                {
                    // The meter pair is passed in the order latitude then longitude. The projected
                    // point's Y is then stored as latitude and its X as longitude.
                    ThinkGeo.Core.PointShape point = HelperMethods.ReprojectPointShapeMetersToDecimalDegrees(new ThinkGeo.Core.PointShape(_TerritoryLabel.LatitudeMeters, _TerritoryLabel.LongitudeMeters));
                    _TerritoryLabel.LatitudeDegrees = point.Y;
                    _TerritoryLabel.LongitudeDegrees = point.X;
                    _log += " - Territory Label exists, but missing Latitude Degrees and Longitude Degrees. Adding." + Environment.NewLine;
                }

                if(_TerritoryLabel.ExpiryDate != null && _TerritoryLabel.ExpiryDate.Value.Date.Year <= 2010)
                {
                    _log += " - Invalid Expiry Date: " + _TerritoryLabel.ExpiryDate.Value.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + ", clearing Expiry Date." + Environment.NewLine;
                    _TerritoryLabel.ExpiryDate = null;
                    _nwsDataObject.SaveTerritoryLabels();
                }
            }
        }
        catch(FileLoadException ex)
        {
            // The catch sits outside the loop, so a load failure stops the pass for all remaining
            // labels, including their expiry repairs. The error goes to the error log and a short
            // note goes to the maintenance log.
            LogWriter.WriteErrorLog(string.Format("ThinkGeo blocked/unloadable. Skipping TerritoryLabelsMaintenance reprojection: {0}", ex));
            _log += " - Skipping Territory Label reprojection (ThinkGeo blocked by Windows policy)." + Environment.NewLine;
        }

        return _log;
    }

    /// <summary>
    /// Fills in missing expiry dates on user tasks. Deleted tasks count from their completion date
    /// or today, completed tasks from their completion date, and open tasks from their DueDate.
    /// </summary>
    private static string TasksUserMaintenance(NWSDataObject _nwsDataObject)
    {
        string _log = "";

        foreach(UserTask _task in _nwsDataObject.TasksUser.Where(x => x.ExpiryDate == DateTime.MinValue))
        {
            if(_task.Deleted)
            {
                // Deleted tasks use the deleted-data offset, counted from CompletedDate when it is
                // set, otherwise from today.
                _task.ExpiryDate = (_task.CompletedDate ?? DateTime.Today).AddDays(ProgramConstants.DATA_EXPIRY_DAYS_DELETED_DATA);
            }
            else if(_task.CompletedDate != null)
            {
                _task.ExpiryDate = _task.CompletedDate.Value.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_TASK_USER);
            }
            else
            {
                _task.ExpiryDate = _task.DueDate.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_TASK_USER);
            }

            _log += " - Missing Expiry Date. Setting Expiry Date: " + _task.ExpiryDate?.ToString(_nwsDataObject.Settings.ShortDateFormat) + Environment.NewLine;
        }

        return _log;
    }

    /// <summary>
    /// Deletes several old log folders under the local application data folder, then deletes files
    /// older than the log age limit in the current log folders. Nothing here writes to _log.
    /// </summary>
    private static string FileMaintenance()
    {
        string _log = "";

        // A single try covers every step, so the first exception stops all remaining deletions for
        // this run and is written to the error log.
        try
        {
            // Each old folder is deleted recursively, including its contents. The paths are built
            // by plain string joining with backslash separators.
            if(Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\NW Scheduler\NWPAppLogs\"))
            {
                Directory.Delete(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\NW Scheduler\NWPAppLogs\", true);
            }

            if(Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\NW Scheduler\Logs\NWPAppLogs\"))
            {
                Directory.Delete(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\NW Scheduler\Logs\NWPAppLogs\", true);
            }

            if(Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\NW Scheduler\SharingLogs\"))
            {
                Directory.Delete(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\NW Scheduler\SharingLogs\", true);
            }

            if(Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\NW Scheduler\Logs\ErrorLogs\"))
            {
                Directory.Delete(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\NW Scheduler\Logs\ErrorLogs\", true);
            }

            if(Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\NW Scheduler\Logs\EmailLogs\"))
            {
                Directory.Delete(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\NW Scheduler\Logs\EmailLogs\", true);
            }



            // Delete Old Files
            List<string> folders = new()
            {
                ProgramConstants.ERROR_LOGS_FOLDER,
                ProgramConstants.DATA_ADD_UPDATE_DELETE_LOGS_FOLDER,
                ProgramConstants.DATA_EXPIRED_LOGS_FOLDER,
                ProgramConstants.DATA_MAINTENANCE_LOGS_FOLDER,
                ProgramConstants.EMAIL_LOGS_FOLDER
            };

            // Only files directly inside each folder are checked. Subfolders are not searched, and
            // a missing folder is skipped.
            foreach(var folder in folders)
            {
                if(Directory.Exists(folder))
                {
                    foreach(var file in Directory.GetFiles(folder))
                    {
                        FileInfo fileInfo = new(file);
                        // Worked example: if LOCAL_LOG_FILES_MAX_DAYS were 30, a file last written
                        // 31 days ago gives last write plus 30 days earlier than now, so it is
                        // deleted. A file written 29 days ago is kept.
                        if(fileInfo.LastWriteTime.AddDays(ProgramConstants.LOCAL_LOG_FILES_MAX_DAYS) < DateTime.Now)
                        {
                            fileInfo.Delete();
                        }
                    }
                }
            }
        }
        catch(Exception ex)
        {
            LogWriter.WriteErrorLog(ex.ToString());
        }

        return _log;
    }

    /// <summary>
    /// True only for a Monday at exactly midnight with Unspecified kind. A Monday midnight stored
    /// with Utc or Local kind fails and gets rewritten.
    /// </summary>
    public static bool IsMondayMidnightUnspecified(DateTime value)
    {
        return value.DayOfWeek == DayOfWeek.Monday
               && value.TimeOfDay == TimeSpan.Zero
               && value.Kind == DateTimeKind.Unspecified;
    }

    /// <summary>
    /// Moves a week date to the Monday of its week, keeps the calendar date as stored, and drops
    /// time and kind. DateTime.MinValue is returned unchanged.
    /// </summary>
    private static DateTime FixWeekAnchorToMondayUnspecified(DateTime storedValue)
    {
        // Keep MinValue untouched
        if(storedValue == DateTime.MinValue)
        {
            // default(DateTime) is DateTime.MinValue, so this returns the input as it was.
            return default;
        }

        // Normalise to date-only, unspecified kind, then find Monday in that week.
        // If the date ever ends up as Sunday, push it forward to Monday first.
        DateTime normalisedDate = new DateTime(storedValue.Year, storedValue.Month, storedValue.Day); // Kind = Unspecified.

        if(normalisedDate.DayOfWeek == DayOfWeek.Sunday)
        {
            normalisedDate = normalisedDate.AddDays(1);
        }

        // DayOfWeek runs from Sunday=0 to Saturday=6. Wednesday gives (3-1+7)%7=2, so the result
        // is two days back. Monday gives 0. A Sunday was already moved to Monday above, so it ends
        // on the following Monday, not the previous one.
        int daysBackToMonday = ((int)normalisedDate.DayOfWeek - 1 + 7) % 7;
        DateTime mondayDate = normalisedDate.AddDays(-daysBackToMonday);

        // No time-zone conversion happens anywhere in this method. A Tuesday 23:00 Utc value
        // becomes the Monday before that Tuesday at midnight, Unspecified.
        return DateTime.SpecifyKind(mondayDate.Date, DateTimeKind.Unspecified);
    }

    /// <summary>
    /// True only for a Saturday at exactly midnight with Unspecified kind. The weekend repairs use
    /// this to decide whether a date needs rewriting.
    /// </summary>
    public static bool IsSaturdayMidnightUnspecified(DateTime value)
    {
        return value.DayOfWeek == DayOfWeek.Saturday
               && value.TimeOfDay == TimeSpan.Zero
               && value.Kind == DateTimeKind.Unspecified;
    }

    /// <summary>
    /// Moves a weekend date to its Saturday at midnight, Unspecified. DateTime.MinValue is returned
    /// unchanged.
    /// </summary>
    private static DateTime FixWeekendAnchorToSaturdayUnspecified(DateTime storedValue)
    {
        // Keep MinValue untouched
        if(storedValue == DateTime.MinValue)
        {
            return default;
        }

        // Normalise to date-only, unspecified kind, then find the week's Saturday.
        // A Friday in the stored data is treated as being in the following weekend.
        DateTime normalisedDate = new DateTime(storedValue.Year, storedValue.Month, storedValue.Day); // Kind = Unspecified.

        // Only Friday moves forward, onto the next day, which is the following Saturday.
        if(normalisedDate.DayOfWeek == DayOfWeek.Friday)
        {
            normalisedDate = normalisedDate.AddDays(1);
        }

        // (day - 6 + 7) % 7 counts back to the Saturday before. Saturday gives 0, Sunday gives 1
        // and Monday gives 2. Thursday gives 5, so a Thursday goes back five days to the previous
        // Saturday, while a Friday has already been moved forward.
        int daysBackToSaturday = ((int)normalisedDate.DayOfWeek - (int)DayOfWeek.Saturday + 7) % 7;
        DateTime saturdayDate = normalisedDate.AddDays(-daysBackToSaturday);

        return DateTime.SpecifyKind(saturdayDate.Date, DateTimeKind.Unspecified);
    }
    #endregion
}
