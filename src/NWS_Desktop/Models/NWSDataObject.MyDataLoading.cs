/*
 * Loads every kind of congregation data at startup by calling one loader after another in a fixed
 * order. Each loader gets the same restoreFromBackup flag, except the final timestamps loader,
 * which takes no argument. Each loader returns a success flag and an inner error text. The first
 * failure stops the sequence and returns false, the log built so far, and a labelled error
 * message. After each success, a line stamped with the stopwatch's elapsed time is added to a
 * shared startup log string. Once every loader has succeeded, the shared person is looked up,
 * clearing of the temp folder is started in the background, and the method returns true with the
 * full log.
 */
using NWS_Desktop.DataConnection;
using NWS_Desktop.UI_Objects;
using Org.BouncyCastle.Utilities;
using System;
using System.Diagnostics;
using System.Runtime;
using System.Security.Cryptography.Xml;
using System.Threading.Tasks;
using System.Windows;
using NWS_Desktop.Models;

    public sealed partial class CongregationDataViewModel : MicroMvvm.ObservableObject
    {
        /// <summary>
        /// Returns an unnamed tuple: the first item is the overall success flag, the second is the
        /// startup log, and the third is the error message, which is empty on success. Callers must
        /// read the items by position. The stopwatch is only read here, never started, stopped or
        /// reset, so whoever owns it decides what the elapsed times are measured from.
        /// </summary>
        public (bool, string, string) LoadMyData(Stopwatch stopwatch, bool restoreFromBackup)
        {
            // The header line is stamped with the elapsed time before any loading, and each later
            // OK line is indented two spaces beneath it. Stamps are cumulative, not per step. For
            // example, if the header shows 1.2 s and the Congregation line shows 1.5 s, that load
            // took about 0.3 s.
            string startupLog = stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": LoadMyData()" + Environment.NewLine;

            {
                // CONGREGATION
                var (success, innerError) = LoadCongregation(restoreFromBackup);
                // Each step sits in its own brace block so that success and innerError can be
                // declared again by every step without name clashes. Returning here sends back the
                // header line only, because no OK line has been added yet.
                if (!success)
                    return (success, startupLog, "Load Congregation ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Congregation OK!" + Environment.NewLine;
            }

            {
                // CONGREGATION SETTINGS
                var (success, innerError) = LoadCongregationApp(restoreFromBackup);
                // If this step fails, the returned log holds the header and the Congregation OK
                // line, but nothing for this step. The failure is reported only through the third
                // tuple item.
                if (!success)
                    return (success, startupLog, "Load Congregation app Settings ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Congregation app Settings OK!" + Environment.NewLine;
            }

            {
                // CONGREGATION SCHEDULE
                var (success, innerError) = LoadCongregationSchedule(restoreFromBackup);
                // Worked case: if LoadCongregationSchedule fails, the result is (false, header
                // plus two OK lines, "Load Congregation Schedule Settings ERROR!" followed by a
                // newline and innerError). No later loader runs.
                if (!success)
                    return (success, startupLog, "Load Congregation Schedule Settings ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Congregation Schedule Settings OK!" + Environment.NewLine;
            }

            {
                // CONGREGATION SCHEDULE TERRITORY
                var (success, innerError) = LoadCongregationTerritory(restoreFromBackup);
                // This label reads "Territory Settings" for LoadCongregationTerritory. It is
                // separate from the later LoadTerritories step, whose lines say "Territories", so
                // the two can be told apart in the log.
                if (!success)
                    return (success, startupLog, "Load Congregation Territory Settings ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Congregation Territory Settings OK!" + Environment.NewLine;
            }

            {
                // ANNOUNCEMENTS
                var (success, innerError) = LoadCongregationAnnouncements(restoreFromBackup);
                // restoreFromBackup is passed to each loader unchanged. This method never looks at
                // the flag itself, so any difference between a normal load and a restore happens
                // inside the loaders.
                if (!success)
                    return (success, startupLog, "Load Congregation Announcements ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Congregation Announcements OK!" + Environment.NewLine;
            }

            {
                // DOCUMENTS
                var (success, innerError) = LoadCongregationDocuments(restoreFromBackup);
                // The error message is a fixed label, then a newline, then innerError. If a loader
                // reports failure with an empty innerError, the message is just the label and a
                // trailing newline.
                if (!success)
                    return (success, startupLog, "Load Congregation Documents ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Congregation Documents OK!" + Environment.NewLine;
            }

            {
                // EVENTS
                var (success, innerError) = LoadCongregationEvents(restoreFromBackup);
                // There is no try/catch in this method. An exception thrown by a loader is not
                // turned into a false result here; it passes straight to the caller, and the
                // partial log is lost with it.
                if (!success)
                    return (success, startupLog, "Load Congregation Events ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Congregation Events OK!" + Environment.NewLine;
            }

            {
                // FIELD SERVICE REPORTS
                var (success, innerError) = LoadCongregationFieldServiceReports(restoreFromBackup);
                // A failure at any step leaves earlier loaders' work in place. This method does
                // nothing to undo what already loaded before it returns false.
                if (!success)
                    return (success, startupLog, "Load Congregation Field Service Reports ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Congregation Field Service Reports OK!" + Environment.NewLine;
            }

            {
                // GROUPS
                var (success, innerError) = LoadFieldServiceGroups(restoreFromBackup);
                // Steps run strictly in the written order on the calling thread. Moving a block
                // changes which loaders have already finished when each later one starts.
                if (!success)
                    return (success, startupLog, "Load Field Service Groups ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Field Service Groups OK!" + Environment.NewLine;
            }

            {
                // OTHER GROUPS
                var (success, innerError) = LoadOtherGroups(restoreFromBackup);
                // The other-groups step runs right after the field service groups step. Its log
                // lines read "Other Groups".
                if (!success)
                    return (success, startupLog, "Load Other Groups ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Other Groups OK!" + Environment.NewLine;
            }

            {
                // CIRCUITS
                var (success, innerError) = LoadCircuits(restoreFromBackup);
                // The OK line is added only after a successful return, so the log's last stamped
                // step always names the last loader that finished successfully.
                if (!success)
                    return (success, startupLog, "Load Circuits ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Circuits OK!" + Environment.NewLine;
            }

            {
                // PUB SPKR CONG
                var (success, innerError) = LoadPublicSpeakerCongregations(restoreFromBackup);
                // Public speaker congregations load here, before the public speakers and the
                // speaker requests in the next two steps.
                if (!success)
                    return (success, startupLog, "Load Public Speaker Congregations ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Public Speaker Congregations OK!" + Environment.NewLine;
            }

            {
                // PUB SPKR
                var (success, innerError) = LoadPublicSpeakers(restoreFromBackup);
                // Each failure label starts with "Load" and ends with "ERROR!", and each success
                // line ends with "OK!". Log readers can split on these markers.
                if (!success)
                    return (success, startupLog, "Load Public Speakers ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Public Speakers OK!" + Environment.NewLine;
            }

            {
                // PUB SPKR REQUESTS
                var (success, innerError) = LoadPublicSpeakerRequests(restoreFromBackup);
                // This is the last of the three public speaker steps. The requests load after both
                // their congregations and the speakers.
                if (!success)
                    return (success, startupLog, "Load Public Speaker Requests ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Public Speaker Requests OK!" + Environment.NewLine;
            }

            {
                // FAMILIES
                var (success, innerError) = LoadFamilies(restoreFromBackup);
                // Families load before persons in this sequence.
                if (!success)
                    return (success, startupLog, "Load Families ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Families OK!" + Environment.NewLine;
            }

            {
                // FIELD SERVICE MEETING ATTENDANCE
                var (success, innerError) = LoadMeetingAttendanceRecords(restoreFromBackup);
                // The attendance step's label reads "Meeting Attendance Records", which differs
                // from the step's own heading comment. Search the log for that label.
                if (!success)
                    return (success, startupLog, "Load Meeting Attendance Records ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Meeting Attendance Records OK!" + Environment.NewLine;
            }

            {
                // LITERATURE ITEM
                var (success, innerError) = LoadLiteratureItems(restoreFromBackup);
                // Literature items load immediately before literature requests.
                if (!success)
                    return (success, startupLog, "Load Literature Items ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Literature Items OK!" + Environment.NewLine;
            }

            {
                // LITERATURE REQUESTS
                var (success, innerError) = LoadLiteratureRequests(restoreFromBackup);
                // This is the second literature step. Its failure stops the sequence before
                // persons are loaded.
                if (!success)
                    return (success, startupLog, "Load Literature Requests ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Literature Requests OK!" + Environment.NewLine;
            }

            {
                // PERSONS
                var (success, innerError) = LoadPersons(restoreFromBackup);
                // If persons fail to load, the method returns here, so neither FindSharedPerson
                // nor the temp folder clearing runs.
                if (!success)
                    return (success, startupLog, "Load Persons ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Persons OK!" + Environment.NewLine;
            }

            {
                // PERSON AWAY PERIOD
                var (success, innerError) = LoadAwayPeriods(restoreFromBackup);
                // LoadAwayPeriods is logged under "Unavailable Periods", not "Away Periods".
                // Search the log for that label.
                if (!success)
                    return (success, startupLog, "Load Unavailable Periods ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Unavailable Periods OK!" + Environment.NewLine;
            }

            {
                // PERSON EMERGENCY MEETING CONTACT
                var (success, innerError) = LoadEmergencyContacts(restoreFromBackup);
                // Emergency contacts load after persons.
                if (!success)
                    return (success, startupLog, "Load Emergency Contacts ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Emergency Contacts OK!" + Environment.NewLine;
            }

            {
                // PUBLISHER REPORT
                var (success, innerError) = LoadPublisherReports(restoreFromBackup);
                // Publisher reports load after persons. They are separate from the field service
                // reports step earlier, which is logged as "Congregation Field Service Reports".
                if (!success)
                    return (success, startupLog, "Load Publisher Reports ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Publisher Reports OK!" + Environment.NewLine;
            }

            {
                // CLM SCHEDULE
                var (success, innerError) = LoadCLMSchedules(restoreFromBackup);
                // CLM schedules load just before CLM assignments.
                if (!success)
                    return (success, startupLog, "Load CLM Schedules ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load CLM Schedules OK!" + Environment.NewLine;
            }

            {
                // CLM ASSIGN
                var (success, innerError) = LoadCLMAssignments(restoreFromBackup);
                // CLM assignments load right after the CLM schedules.
                if (!success)
                    return (success, startupLog, "Load CLM Assignments ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load CLM Assignments OK!" + Environment.NewLine;
            }

            {
                // LOCAL NEEDS
                var (success, innerError) = LoadLocalNeeds(restoreFromBackup);
                // The local needs step is logged as "Local Needs".
                if (!success)
                    return (success, startupLog, "Load Local Needs ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Local Needs OK!" + Environment.NewLine;
            }

            {
                // OUTGOING ASSIGN SCHEDULE
                var (success, innerError) = LoadWeekendMeetingSchedules(restoreFromBackup);
                // LoadWeekendMeetingSchedules is logged as "Weekend Meeting Schedules", even
                // though its heading comment says outgoing assignment schedule.
                if (!success)
                    return (success, startupLog, "Load Weekend Meeting Schedules ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Weekend Meeting Schedules OK!" + Environment.NewLine;
            }

            {
                // OUTGOING ASSIGN ASSIGN
                var (success, innerError) = LoadAssignments(restoreFromBackup);
                // LoadAssignments is logged as "Assignments". It is a different call from
                // LoadAssignments3 later on, which is logged as "Territory Assignments".
                if (!success)
                    return (success, startupLog, "Load Assignments ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Assignments OK!" + Environment.NewLine;
            }

            {
                // FIELD SERVICE LOC
                var (success, innerError) = LoadFieldServiceLocations(restoreFromBackup);
                // This starts the three field service steps: locations, then meetings, then
                // templates.
                if (!success)
                    return (success, startupLog, "Load Field Service Locations ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Field Service Locations OK!" + Environment.NewLine;
            }

            {
                // FIELD SERVICE MEETING
                var (success, innerError) = LoadFieldServiceMeetings(restoreFromBackup);
                // Field service meetings load after their locations.
                if (!success)
                    return (success, startupLog, "Load Field Service Meetings ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Field Service Meetings OK!" + Environment.NewLine;
            }

            {
                // FIELD SERVICE TEMPLATES
                var (success, innerError) = LoadFieldServiceTemplates(restoreFromBackup);
                // This is the last of the three field service steps.
                if (!success)
                    return (success, startupLog, "Load Field Service Templates ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Field Service Templates OK!" + Environment.NewLine;
            }

            {
                // PUBLIC WITNESSING LOCATION
                var (success, innerError) = LoadPublicWitnessingLocations(restoreFromBackup);
                // This starts the three public witnessing steps: locations, then reservations,
                // then templates.
                if (!success)
                    return (success, startupLog, "Load Public Witnessing Locations ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Public Witnessing Locations OK!" + Environment.NewLine;
            }

            {
                // PUBLIC WITNESSING RESERVATION
                var (success, innerError) = LoadPublicWitnessingReservations(restoreFromBackup);
                // Reservations load after the public witnessing locations.
                if (!success)
                    return (success, startupLog, "Load Public Witnessing Reservations ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Public Witnessing Reservations OK!" + Environment.NewLine;
            }

            {
                // PUBLIC WITNESSING TEMPLATES
                var (success, innerError) = LoadPublicWitnessingTemplates(restoreFromBackup);
                // This is the last of the three public witnessing steps.
                if (!success)
                    return (success, startupLog, "Load Public Witnessing Templates ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Public Witnessing Templates OK!" + Environment.NewLine;
            }

            {
                // DUTIES
                var (success, innerError) = LoadDuties(restoreFromBackup);
                // The duties step is logged as "Duties".
                if (!success)
                    return (success, startupLog, "Load Duties ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Duties OK!" + Environment.NewLine;
            }

            {
                // MAINTENANCE TASK CATEGORY
                var (success, innerError) = LoadMaintenanceTaskCategories(restoreFromBackup);
                // Maintenance task categories load right before the maintenance tasks. They are
                // separate from the territory categories loaded later by LoadCategories2.
                if (!success)
                    return (success, startupLog, "Load Maintenance Task Categories ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Maintenance Task Categories OK!" + Environment.NewLine;
            }

            {
                // MAINTENANCE TASK 
                var (success, innerError) = LoadMaintenanceTasks(restoreFromBackup);
                // Maintenance tasks load right after their categories.
                if (!success)
                    return (success, startupLog, "Load Maintenance Tasks ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Maintenance Tasks OK!" + Environment.NewLine;
            }

            {
                // CO VISIT ACTIVITIES
                var (success, innerError) = LoadCOVisitActivities(restoreFromBackup);
                // The CO visit activities step is logged as "CO Visit Activities".
                if (!success)
                    return (success, startupLog, "Load CO Visit Activities ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load CO Visit Activities OK!" + Environment.NewLine;
            }

            {
                // SCHEDULE SI
                var (success, innerError) = LoadSchedules(restoreFromBackup);
                // LoadSchedules is logged simply as "Schedules". It is distinct from the
                // congregation schedule, CLM schedule and weekend meeting schedule steps.
                if (!success)
                    return (success, startupLog, "Load Schedules ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Schedules OK!" + Environment.NewLine;
            }

            {
                // ROLES
                var (success, innerError) = LoadRoles(restoreFromBackup);
                // Roles load after the schedules step.
                if (!success)
                    return (success, startupLog, "Load Roles ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Roles OK!" + Environment.NewLine;
            }

            {
                // SI AND TERR TERRITORY
                var (success, innerError) = LoadTerritories(restoreFromBackup);
                // Territories load here. Their addresses, apartments, assignments, campaigns,
                // categories, areas and labels follow in that order.
                if (!success)
                    return (success, startupLog, "Load Territories ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Territories OK!" + Environment.NewLine;
            }

            {
                // TERRITORY ADDRESSES
                var (success, innerError) = LoadTerritoryAddresses(restoreFromBackup);
                // Territory addresses load right after the territories.
                if (!success)
                    return (success, startupLog, "Load Territory Addresses ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Territory Addresses OK!" + Environment.NewLine;
            }

            {
                // ADD APT
                var (success, innerError) = LoadApartments(restoreFromBackup);
                // LoadApartments is logged as "Territory Address Apartments" and runs after the
                // addresses.
                if (!success)
                    return (success, startupLog, "Load Territory Address Apartments ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Territory Address Apartments OK!" + Environment.NewLine;
            }

            {
                // TERRITORY ASSIGNMENTS
                var (success, innerError) = LoadAssignments3(restoreFromBackup);
                // LoadAssignments3 is logged as "Territory Assignments". Do not confuse it with
                // the earlier LoadAssignments step.
                if (!success)
                    return (success, startupLog, "Load Territory Assignments ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Territory Assignments OK!" + Environment.NewLine;
            }

            {
                // TERRITORY CAMPAIGN
                var (success, innerError) = LoadCampaigns(restoreFromBackup);
                // LoadCampaigns is logged as "Territory Campaigns".
                if (!success)
                    return (success, startupLog, "Load Territory Campaigns ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Territory Campaigns OK!" + Environment.NewLine;
            }

            {
                // TERRITORY CATEGORY
                var (success, innerError) = LoadCategories2(restoreFromBackup);
                // LoadCategories2 is logged as "Territory Categories".
                if (!success)
                    return (success, startupLog, "Load Territory Categories ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Territory Categories OK!" + Environment.NewLine;
            }

            {
                // TERRITORY AREAS
                var (success, innerError) = LoadAreas(restoreFromBackup);
                // LoadAreas is logged as "Territory Areas".
                if (!success)
                    return (success, startupLog, "Load Territory Areas ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Territory Areas OK!" + Environment.NewLine;
            }

            {
                // TERRITORY LABEL
                var (success, innerError) = LoadTerritoryLabels(restoreFromBackup);
                // Territory labels are the last of the territory steps.
                if (!success)
                    return (success, startupLog, "Load Territory Labels ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Territory Labels OK!" + Environment.NewLine;
            }

            {
                // EMAIL TEMPLATE
                var (success, innerError) = LoadEmailTemplates(restoreFromBackup);
                // Email templates load after all the territory steps.
                if (!success)
                    return (success, startupLog, "Load Email Templates ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Email Templates OK!" + Environment.NewLine;
            }

            {
                // CUSTOM TASKS
                var (success, innerError) = LoadUserTasks(restoreFromBackup);
                // LoadUserTasks is logged as "Custom Tasks".
                if (!success)
                    return (success, startupLog, "Load Custom Tasks ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Custom Tasks OK!" + Environment.NewLine;
            }

            {
                // AUTO TASKS
                var (success, innerError) = LoadAutomaticTasks(restoreFromBackup);
                // The failure label here reads "Load Tasks Automatic ERROR!", while the success
                // line reads "Load Automatic Tasks OK!". A search of the log for this step needs
                // both wordings.
                if (!success)
                    return (success, startupLog, "Load Tasks Automatic ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Automatic Tasks OK!" + Environment.NewLine;
            }

            {
                // DEVICES
                var (success, innerError) = LoadDevices(restoreFromBackup);
                // The devices step is logged as "Devices".
                if (!success)
                    return (success, startupLog, "Load Devices ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Devices OK!" + Environment.NewLine;
            }

            {
                // MAPS TO DELETE
                var (success, innerError) = LoadMapsToDelete(restoreFromBackup);
                // The maps-to-delete step is the last loader that receives restoreFromBackup.
                if (!success)
                    return (success, startupLog, "Load Maps to Delete ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Maps to Delete OK!" + Environment.NewLine;
            }

            {
                // LAST UPDATED
                var (success, innerError) = LoadDataTimestamps();
                // LoadDataTimestamps takes no argument, so it runs the same way whether or not a
                // restore was requested. It is the last loader, so passing this check means every
                // step succeeded.
                if (!success)
                    return (success, startupLog, "Load Last Updated Records ERROR!" + Environment.NewLine + innerError);
                else
                    startupLog += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": Load Last Updated Records OK!" + Environment.NewLine;
            }

            // The person this computer belongs to, now that the persons are loaded (as RunStartupChecks does).
            FindSharedPerson();

            // Task.Run queues the clearing on the thread pool and is not awaited. The method
            // returns at once, possibly before the folder is cleared, and any exception thrown
            // inside the lambda is never observed by this method or its caller.
            Task.Run(() =>
            {
                // The clearing is given true as its argument. The call is made only after every
                // loader has succeeded.
                FileWriter.ClearTempFolder(true);
            });

            // The success result carries the full log, with the header and one OK line per step,
            // and an empty error string. Neither FindSharedPerson nor the background clearing adds
            // anything to the log.
            return (true, startupLog, "");
        }
    }
