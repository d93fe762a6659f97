/*
 * Answers per-user permission questions from the access levels held in app.UserAccess.
 * CanViewDataType maps each DataTypes value to the area setting that must be at View, and
 * CanRestoreDataType maps each DataTypesCanRestore value to the setting that must be at Edit, with
 * congregation administrators allowed to restore anything. Publisher-report access adds a group
 * restriction on top of the Edit check: CanAccessPublisherReport finds the report's person and
 * passes that person's field service group to CanEditPublisherGroup. The remaining helpers are
 * independent of one another: a readable summary of a UserAccess, a case-insensitive host-name
 * screen on text, fixed-size text chunking and a count-suffixed label for a data type. No method
 * keeps state of its own; each reads only its arguments.
 */
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

internal static partial class AccessRules {
    /// <summary>
    /// Each data type is checked against one access area, or against several where any one of them
    /// is enough. A value with no case here falls to the default and is denied, so a new DataTypes
    /// member stays hidden until it gets a case.
    /// </summary>
    internal static bool CanViewDataType(CongregationDataViewModel app, DataTypes dataType) {
        switch (dataType) {
            case DataTypes.Congregation:
                // Congregation and CongregationApp are both governed by the single
                // CongregationAdministration setting.
                return app.UserAccess.CongregationAdministration == ViewAccessTypes.View;

            case DataTypes.CongregationApp:
                return app.UserAccess.CongregationAdministration == ViewAccessTypes.View;

            case DataTypes.CongregationSchedule:
                // Schedule data is visible if any one of the schedule-related areas is at View, as
                // decided by HasAnyScheduleAccess below.
                return HasAnyScheduleAccess(app);

            case DataTypes.CongregationTerritory:
                return app.UserAccess.TerritoriesAccess == ViewAccessTypes.View;

            case DataTypes.CongregationAnnouncement:
            case DataTypes.CongregationDocument:
                return app.UserAccess.InformationBoardAccess == ViewAccessTypes.View;

            case DataTypes.CongregationEvent:
                return app.UserAccess.CongregationEventsAccess == ViewAccessTypes.View;

            case DataTypes.CongregationFieldServiceReport:
                return app.UserAccess.CongregationFieldServiceReportAccess == ViewAccessTypes.View;

            case DataTypes.FieldServiceGroup:
                // Field service groups share PersonInformationAccess with families, away periods
                // and emergency contacts rather than having a setting of their own.
                return app.UserAccess.PersonInformationAccess == ViewAccessTypes.View;

            case DataTypes.OtherGroup:
                return app.UserAccess.CongregationOtherGroupsAccess == ViewAccessTypes.View;

            case DataTypes.Family:
                return app.UserAccess.PersonInformationAccess == ViewAccessTypes.View;

            // Circuits and public speaker data are all gated by the public talks schedule setting,
            // the same one used for the weekend meeting types further down.
            case DataTypes.Circuit:
            case DataTypes.PublicSpeakerCongregation:
            case DataTypes.PublicSpeaker:
            case DataTypes.PublicSpeakerRequest:
                return app.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.View;

            case DataTypes.MeetingAttendanceRecord:
                return app.UserAccess.CongregationMeetingAttendanceAccess == ViewAccessTypes.View;

            case DataTypes.LiteratureItem:
                return app.UserAccess.LiteratureAccess == ViewAccessTypes.View;

            case DataTypes.LiteratureRequest:
                return app.UserAccess.LiteratureAccess == ViewAccessTypes.View;

            case DataTypes.Person:
                // A person record is visible through any of three person areas. For example, a
                // user whose only View setting is PersonSpiritualAccess still passes here, even
                // though PersonInformationAccess is not at View.
                return app.UserAccess.PersonInformationAccess == ViewAccessTypes.View ||
                        app.UserAccess.PersonAssignAccess == ViewAccessTypes.View ||
                        app.UserAccess.PersonSpiritualAccess == ViewAccessTypes.View;

            case DataTypes.AwayPeriod:
            case DataTypes.EmergencyContact:
                return app.UserAccess.PersonInformationAccess == ViewAccessTypes.View;

            case DataTypes.PublisherReport:
                return app.UserAccess.PersonPublisherRecordsAccess == ViewAccessTypes.View;

            case DataTypes.CLMSchedule:
            case DataTypes.CLMAssignment:
                return app.UserAccess.ScheduleLifeAndMinistryMeetingAccess == ViewAccessTypes.View;

            case DataTypes.LocalNeed:
                return app.UserAccess.ScheduleLocalNeedsAccess == ViewAccessTypes.View;

            case DataTypes.WeekendMeetingSchedule:
            case DataTypes.AssignmentPublicTalk:
            case DataTypes.AssignmentWeekend:
                return app.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.View;

            case DataTypes.AssignmentFieldService:
                return app.UserAccess.ScheduleFieldServiceAccess == ViewAccessTypes.View;

            case DataTypes.Duty:
                // Duties are visible through any of four schedule settings, so a user with only
                // cleaning or only public talks access at View can see them.
                return app.UserAccess.ScheduleDutiesAccess == ViewAccessTypes.View ||
                        app.UserAccess.ScheduleCleaningAccess == ViewAccessTypes.View ||
                        app.UserAccess.ScheduleMaintenanceAccess == ViewAccessTypes.View ||
                        app.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.View;

            case DataTypes.FieldServiceLocation:
            case DataTypes.FieldServiceMeeting:
            case DataTypes.FieldServiceTemplate:
            case DataTypes.PublicWitnessingLocation:
            case DataTypes.PublicWitnessingReservation:
            case DataTypes.PublicWitnessingTemplate:
                return app.UserAccess.ScheduleFieldServiceAccess == ViewAccessTypes.View;

            case DataTypes.MaintenanceTaskCategory:
            case DataTypes.MaintenanceTask:
                return app.UserAccess.ScheduleMaintenanceAccess == ViewAccessTypes.View;

            // Circuit overseer visit activities are tied to the congregation events setting rather
            // than to a schedule setting.
            case DataTypes.COVisitActivity:
                return app.UserAccess.CongregationEventsAccess == ViewAccessTypes.View;

            case DataTypes.Schedule:
            case DataTypes.Role:
                return app.UserAccess.ScheduleCustomSchedulesAccess == ViewAccessTypes.View;

            // Every territory-related type, including the numbered variants, uses the one
            // TerritoriesAccess setting, so changing that setting affects all of them together.
            case DataTypes.Territory:
            case DataTypes.TerritoryAddress:
            case DataTypes.TerritoryAddressApartment:
            case DataTypes.Territory1:
            case DataTypes.Territory2:
            case DataTypes.Territory3:
            case DataTypes.TerritoryAddress1:
            case DataTypes.TerritoryAddress2:
            case DataTypes.TerritoryAddress3:
            case DataTypes.TerritoryAddressApartment1:
            case DataTypes.TerritoryAddressApartment2:
            case DataTypes.TerritoryAddressApartment3:
            case DataTypes.TerritoryAssignment:
            case DataTypes.TerritoryCampaign:
            case DataTypes.TerritoryCategory:
            case DataTypes.TerritoryArea:
            case DataTypes.TerritoryLabel:
                return app.UserAccess.TerritoriesAccess == ViewAccessTypes.View;

            case DataTypes.EmailTemplate:
                return true; // all logged in users can view email templates

            case DataTypes.UserTask:
                return app.UserAccess.TasksAccess == ViewAccessTypes.View;

            // Any value not listed above, whether known or not, is refused.
            default:
                return false;
        }
    }

    /// <summary>
    /// True when at least one of seven areas is at View, and false only when all seven fail. The
    /// congregation events area counts here alongside the schedule settings. ScheduleCleaningAccess
    /// and ScheduleLocalNeedsAccess are not among the seven.
    /// </summary>
    internal static bool HasAnyScheduleAccess(CongregationDataViewModel app) {
        return (app.UserAccess.ScheduleLifeAndMinistryMeetingAccess == ViewAccessTypes.View ||
                app.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.View ||
                app.UserAccess.ScheduleDutiesAccess == ViewAccessTypes.View ||
                app.UserAccess.ScheduleFieldServiceAccess == ViewAccessTypes.View ||
                app.UserAccess.ScheduleMaintenanceAccess == ViewAccessTypes.View ||
                app.UserAccess.ScheduleCustomSchedulesAccess == ViewAccessTypes.View ||
                app.UserAccess.CongregationEventsAccess == ViewAccessTypes.View);
    }

    /// <summary>
    /// Decides whether the user may restore data of the given kind. An administrator passes at
    /// once. Anyone else needs Edit on the area that owns the data, or on one of two areas for
    /// Duties. Email templates are open to everyone, and an unmatched value is denied.
    /// </summary>
    internal static bool CanRestoreDataType(CongregationDataViewModel app, DataTypesCanRestore dataType) {
        // Checked first, so administrator status overrides every per-area setting below, including
        // any that would deny.
        if (app.UserAccess.IsCongregationAdministrator) {
            return true;
        }

        if (dataType == DataTypesCanRestore.CongregationInformation) {
            return app.UserAccess.CongregationAdministration == ViewAccessTypes.Edit;
        }

        if (dataType == DataTypesCanRestore.CongregationApp) {
            return app.UserAccess.CongregationAdministration == ViewAccessTypes.Edit;
        }

        if (dataType == DataTypesCanRestore.CongregationSchedule) {
            // Delegates to HasAnyScheduleEdit, so Edit on a single schedule area is enough to
            // restore congregation schedule data.
            return HasAnyScheduleEdit(app);
        }

        if (dataType == DataTypesCanRestore.CongregationTerritory) {
            return app.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
        }

        if (dataType == DataTypesCanRestore.InformationBoard) {
            return app.UserAccess.InformationBoardAccess == ViewAccessTypes.Edit;
        }

        if (dataType == DataTypesCanRestore.CongregationEvents) {
            return app.UserAccess.CongregationEventsAccess == ViewAccessTypes.Edit;
        }

        if (dataType == DataTypesCanRestore.CongregationFieldServiceReportS1) {
            return app.UserAccess.CongregationFieldServiceReportAccess == ViewAccessTypes.Edit;
        }

        if (dataType == DataTypesCanRestore.Families) {
            return app.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit;
        }

        if (dataType == DataTypesCanRestore.FieldServiceGroups) {
            return app.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit;
        }

        if (dataType == DataTypesCanRestore.OtherGroups) {
            return app.UserAccess.CongregationOtherGroupsAccess == ViewAccessTypes.Edit;
        }

        if (dataType == DataTypesCanRestore.Circuits) {
            return app.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
        }

        if (dataType == DataTypesCanRestore.CongregationsAndSpeakers) {
            return app.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
        }

        if (dataType == DataTypesCanRestore.PublicSpeakerRequests) {
            return app.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
        }

        if (dataType == DataTypesCanRestore.MeetingAttendanceRecords) {
            return app.UserAccess.CongregationMeetingAttendanceAccess == ViewAccessTypes.Edit;
        }

        if (dataType == DataTypesCanRestore.Literature) {
            return app.UserAccess.LiteratureAccess == ViewAccessTypes.Edit;
        }

        if (dataType == DataTypesCanRestore.Persons) {
            return app.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit;
        }

        if (dataType == DataTypesCanRestore.EmergencyContacts) {
            return app.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit;
        }

        if (dataType == DataTypesCanRestore.PublisherReports) {
            return app.UserAccess.PersonPublisherRecordsAccess == ViewAccessTypes.Edit;
        }

        if (dataType == DataTypesCanRestore.CLMAssignments) {
            return app.UserAccess.ScheduleLifeAndMinistryMeetingAccess == ViewAccessTypes.Edit;
        }

        if (dataType == DataTypesCanRestore.AssignmentsPublicTalks) {
            return app.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
        }

        if (dataType == DataTypesCanRestore.AssignmentsWeekend) {
            return app.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
        }

        if (dataType == DataTypesCanRestore.AssignmentsFieldService) {
            return app.UserAccess.ScheduleFieldServiceAccess == ViewAccessTypes.Edit;
        }

        if (dataType == DataTypesCanRestore.FieldServiceSchedules) {
            return app.UserAccess.ScheduleFieldServiceAccess == ViewAccessTypes.Edit;
        }

        if (dataType == DataTypesCanRestore.PublicWitnessing) {
            return app.UserAccess.ScheduleFieldServiceAccess == ViewAccessTypes.Edit;
        }

        if (dataType == DataTypesCanRestore.Duties) {
            // Duties accept Edit on either the duties schedule or the custom schedules area.
            return app.UserAccess.ScheduleDutiesAccess == ViewAccessTypes.Edit || app.UserAccess.ScheduleCustomSchedulesAccess == ViewAccessTypes.Edit;
        }

        if (dataType == DataTypesCanRestore.CleaningAndGardenCare) {
            return app.UserAccess.ScheduleCleaningAccess == ViewAccessTypes.Edit;
        }

        if (dataType == DataTypesCanRestore.Maintenance) {
            return app.UserAccess.ScheduleMaintenanceAccess == ViewAccessTypes.Edit;
        }

        if (dataType == DataTypesCanRestore.CircuitOverseerVisitSchedule) {
            return app.UserAccess.CongregationEventsAccess == ViewAccessTypes.Edit;
        }

        if (dataType == DataTypesCanRestore.Schedules) {
            return app.UserAccess.ScheduleCustomSchedulesAccess == ViewAccessTypes.Edit;
        }

        if (dataType == DataTypesCanRestore.Roles) {
            return app.UserAccess.ScheduleCustomSchedulesAccess == ViewAccessTypes.Edit;
        }

        if (dataType == DataTypesCanRestore.Territories) {
            return app.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
        }

        if (dataType == DataTypesCanRestore.TerritoryAddresses) {
            return app.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
        }

        if (dataType == DataTypesCanRestore.TerritoryAssignmentRecords) {
            return app.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
        }

        if (dataType == DataTypesCanRestore.TerritoryCampaigns) {
            return app.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
        }

        if (dataType == DataTypesCanRestore.TerritoryCategories) {
            return app.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
        }

        if (dataType == DataTypesCanRestore.TerritoryAreas) {
            return app.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
        }

        if (dataType == DataTypesCanRestore.TerritoryLabels) {
            return app.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
        }

        if (dataType == DataTypesCanRestore.EmailTemplates) {
            // Email templates can be restored by any user, matching CanViewDataType, where they
            // are visible to everyone.
            return true;
        }

        if (dataType == DataTypesCanRestore.Tasks) {
            return app.UserAccess.TasksAccess == ViewAccessTypes.Edit;
        }

        // Reached only when no branch matched the value, so it is refused.
        return false;
    }

    /// <summary>
    /// Requires Edit on publisher records, then one of three group conditions. The target group is
    /// 0, or the user's PublisherRecordsGroupID is -1 (all groups), or the two IDs are equal. With
    /// a user group of 3, a target of 3 or 0 passes and a target of 5 fails. With a user group of
    /// -1, every target passes.
    /// </summary>
    public static bool CanEditPublisherGroup(NWS_Desktop.Models.UserAccess access, int publisherGroupID) {
        return access.PersonPublisherRecordsAccess == ViewAccessTypes.Edit &&
            (publisherGroupID == 0 ||
            access.PublisherRecordsGroupID == -1 ||
            access.PublisherRecordsGroupID == publisherGroupID);
    }

    /// <summary>
    /// Returns false for a null report and for users without Edit on publisher records. Users with
    /// an unrestricted group pass at once. Otherwise the report's person is found and checked
    /// against that person's field service group.
    /// </summary>
    public static bool CanAccessPublisherReport(CongregationDataViewModel app, PublisherReport pr) {
        // Passing 0 satisfies the group condition by itself, so this call tests only the Edit
        // requirement.
        if (pr == null || !CanEditPublisherGroup(app.UserAccess, 0)) {
            return false;
        }

        // A target of -1 matches only when the user's own PublisherRecordsGroupID is -1, so this
        // call detects unrestricted access without a person lookup.
        if (CanEditPublisherGroup(app.UserAccess, -1)) {
            return true;
        }

        // Takes the first person in app.PersonsList for which MatchesPersonIDOrID accepts the
        // report's PersonID. When no person matches, the result is null.
        var publisher = app.PersonsList.FirstOrDefault(x => x.MatchesPersonIDOrID(pr.PersonID));

        // A report whose person is not found is refused. A person whose FieldServiceGroupID is 0
        // passes for any restricted user, because 0 always satisfies CanEditPublisherGroup.
        return publisher != null && CanEditPublisherGroup(app.UserAccess, publisher.FieldServiceGroupID);
    }

    /// <summary>
    /// Builds one line per access area, joined with "\n", for showing a user's rights as text. A
    /// null argument yields an empty string instead of throwing.
    /// </summary>
    public static string DescribeUserAccess(NWS_Desktop.Models.UserAccess userAccess) {
        if (userAccess == null) {
            return String.Empty;
        }

        // Each area value goes through FormatAccessLevel. The group ID line prints the raw number,
        // so unrestricted access appears as -1. The last line turns
        // CanAppReceiveAppDataPublisherReports into Allowed or Forbidden.
        return String.Join("\n", new string[] {
            "Congregation administration: " + FormatAccessLevel(userAccess.CongregationAdministration),
            "Information board: " + FormatAccessLevel(userAccess.InformationBoardAccess),
            "Congregation events: " + FormatAccessLevel(userAccess.CongregationEventsAccess),
            "Field service report: " + FormatAccessLevel(userAccess.CongregationFieldServiceReportAccess),
            "Organisation groups: " + FormatAccessLevel(userAccess.CongregationOtherGroupsAccess),
            "Meeting attendance: " + FormatAccessLevel(userAccess.CongregationMeetingAttendanceAccess),
            "Literature: " + FormatAccessLevel(userAccess.LiteratureAccess),
            "Person: Contact info: " + FormatAccessLevel(userAccess.PersonInformationAccess),
            "Person: Spiritual info: " + FormatAccessLevel(userAccess.PersonSpiritualAccess),
            "Person: Assignments: " + FormatAccessLevel(userAccess.PersonAssignAccess),
            "Person: Publisher records: " + FormatAccessLevel(userAccess.PersonPublisherRecordsAccess),
            "Person: Publisher records access admin GroupID: " + userAccess.PublisherRecordsGroupID,
            "Schedule meeting: " + FormatAccessLevel(userAccess.ScheduleLifeAndMinistryMeetingAccess),
            "Schedule local needs: " + FormatAccessLevel(userAccess.ScheduleLocalNeedsAccess),
            "Schedule talks: " + FormatAccessLevel(userAccess.SchedulePublicTalksAccess),
            "Schedule field service: " + FormatAccessLevel(userAccess.ScheduleFieldServiceAccess),
            "Schedule duties: " + FormatAccessLevel(userAccess.ScheduleDutiesAccess),
            "Schedule maintenance: " + FormatAccessLevel(userAccess.ScheduleMaintenanceAccess),
            "Schedule cleaning: " + FormatAccessLevel(userAccess.ScheduleCleaningAccess),
            "Schedule custom: " + FormatAccessLevel(userAccess.ScheduleCustomSchedulesAccess),
            "Territories: " + FormatAccessLevel(userAccess.TerritoriesAccess),
            "Tasks: " + FormatAccessLevel(userAccess.TasksAccess),
            "Senseless Acts of Deletion: " + (userAccess.CanAppReceiveAppDataPublisherReports ? "Allowed" : "Forbidden")
        });
    }

    /// <summary>
    /// Maps an access level to its label. Edit and View have their own text, and every other value,
    /// including any later enum member, reads as "No rights".
    /// </summary>
    private static string FormatAccessLevel(ViewAccessTypes viewAccess) {
        if (viewAccess == ViewAccessTypes.Edit) {
            return "Edit rights";
        } else if (viewAccess == ViewAccessTypes.View) {
            return "View rights";
        } else {
            return "No rights";
        }
    }

    /// <summary>
    /// Reports whether the text contains any of a fixed list of host names anywhere within it.
    /// Matching is a plain substring search, so a name embedded in a longer address or sentence
    /// also counts. Null, empty and whitespace-only input return false before any search.
    /// </summary>
    public static bool ContainsRestrictedTerm(string input) {
        if (String.IsNullOrWhiteSpace(input)) {
            return false;
        }

        // OrdinalIgnoreCase compares characters without culture rules and ignores letter case, so
        // "DropBox.COM" matches "dropbox.com". The chain of || stops at the first hit.
        return input.IndexOf("accounts.google.com", StringComparison.OrdinalIgnoreCase) >= 0 ||
            input.IndexOf("acuityscheduling.com", StringComparison.OrdinalIgnoreCase) >= 0 ||
            input.IndexOf("appleid.apple.com", StringComparison.OrdinalIgnoreCase) >= 0 ||
            input.IndexOf("aws.amazon.com", StringComparison.OrdinalIgnoreCase) >= 0 ||
            input.IndexOf("blog.hootsuite.com", StringComparison.OrdinalIgnoreCase) >= 0 ||
            input.IndexOf("campaignmonitor.com", StringComparison.OrdinalIgnoreCase) >= 0 ||
            input.IndexOf("cointopay.eu", StringComparison.OrdinalIgnoreCase) >= 0 ||
            input.IndexOf("dropbox.com", StringComparison.OrdinalIgnoreCase) >= 0 ||
            input.IndexOf("email.microsoftonline.com", StringComparison.OrdinalIgnoreCase) >= 0 ||
            input.IndexOf("inquiry.blockfolio.com", StringComparison.OrdinalIgnoreCase) >= 0 ||
            input.IndexOf("mailchimp.com", StringComparison.OrdinalIgnoreCase) >= 0 ||
            input.IndexOf("mail-notifications.trezor.io", StringComparison.OrdinalIgnoreCase) >= 0 ||
            input.IndexOf("nexi.ch", StringComparison.OrdinalIgnoreCase) >= 0 ||
            input.IndexOf("nextdns.io", StringComparison.OrdinalIgnoreCase) >= 0 ||
            input.IndexOf("notify.dnsfilter.com", StringComparison.OrdinalIgnoreCase) >= 0 ||
            input.IndexOf("pinterest.com", StringComparison.OrdinalIgnoreCase) >= 0 ||
            input.IndexOf("post.xero.com", StringComparison.OrdinalIgnoreCase) >= 0 ||
            input.IndexOf("salesforce.com", StringComparison.OrdinalIgnoreCase) >= 0;
    }

    /// <summary>
    /// Cuts the text into consecutive pieces of chunkSize characters, with a shorter final piece.
    /// For example, "abcdefg" with a chunkSize of 3 gives "abc", "def" and "g". The pieces joined
    /// in order rebuild the input.
    /// </summary>
    public static List<string> SplitIntoChunks(string text, int chunkSize) {
        List<string> chunks = new List<string>();

        // Null or empty text produces a list with one empty string rather than an empty list, so
        // callers always get at least one element.
        if (string.IsNullOrEmpty(text)) {
            chunks.Add(string.Empty);
            return chunks;
        }

        for (int index = 0; index < text.Length; index += chunkSize) {
            // Math.Min limits the last piece to the characters left. For a 7-character text and a
            // chunkSize of 3, the loop visits index 0, 3 and 6, giving sizes 3, 3 and 1, so
            // Substring never runs past the end.
            int thisChunkSize = Math.Min(chunkSize, text.Length - index);
            chunks.Add(text.Substring(index, thisChunkSize));
        }

        return chunks;
    }

    /// <summary>
    /// Takes the label from GetSharingConstant and adds the count as a suffix only when key is
    /// above 1.
    /// </summary>
    public static string FormatDataTypeWithCount(DataTypes dataType, int key) {
        string dataTypeText = GetSharingConstant(dataType);
        // A key of 0, 1 or a negative number returns the label unchanged, so a single item carries
        // no count.
        if (key > 1) {
            return dataTypeText + " (" + key.ToString();
        } else {
            return dataTypeText;
        }
    }
}
