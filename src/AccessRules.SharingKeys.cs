/*
 * Maps each data type the application shares across a congregation to its sharing key, and clears
 * the locally held copy of that data type. GetSharingConstant turns a DataTypes value into its
 * ProgramConstants key, and GetPersonSectionName builds keys for sub-sections of person data by
 * appending a suffix to the persons key. ResetSharingFlags switches over the same set of data
 * types and routes each one to a clear, reset, delete or remove call on the supplied view model.
 * The two key lookups throw InvalidOperationException for a value they do not match, while
 * ResetSharingFlags does nothing for such a value.
 */
using System;
using NWS_Desktop.UI_Objects;

internal static partial class AccessRules
{
    /// <summary>
    /// Returns the sharing key for a data type through a flat switch in which each case maps to
    /// exactly one constant. A new DataTypes member needs a case here and a matching case in
    /// ResetSharingFlags, or a lookup for it reaches the throw below.
    /// </summary>
    public static string GetSharingConstant(Enums.DataTypes dataType)
    {
        // Every case returns directly, so control only falls out of the switch when no case
        // matched.
        switch (dataType)
        {
            // The four congregation-level types each get their own key, although ResetSharingFlags
            // handles all four in a single branch.
            case Enums.DataTypes.Congregation: return ProgramConstants.CONGREGATION_SHARING_CONGREGATION;
            case Enums.DataTypes.CongregationApp: return ProgramConstants.CONGREGATION_SHARING_CONGREGATION_APP;
            case Enums.DataTypes.CongregationSchedule: return ProgramConstants.CONGREGATION_SHARING_CONGREGATION_SCHEDULE;
            case Enums.DataTypes.CongregationTerritory: return ProgramConstants.CONGREGATION_SHARING_CONGREGATION_TERRITORY;
            case Enums.DataTypes.CongregationAnnouncement: return ProgramConstants.CONGREGATION_SHARING_CONGREGATION_ANNOUNCEMENTS;
            case Enums.DataTypes.CongregationDocument: return ProgramConstants.CONGREGATION_SHARING_CONGREGATION_DOCUMENTS;
            case Enums.DataTypes.CongregationEvent: return ProgramConstants.CONGREGATION_SHARING_CONGREGATION_EVENTS;
            case Enums.DataTypes.CongregationFieldServiceReport: return ProgramConstants.CONGREGATION_SHARING_CONGREGATION_FIELD_SERVICE_REPORT;
            case Enums.DataTypes.FieldServiceGroup: return ProgramConstants.CONGREGATION_SHARING_FIELD_SERVICE_GROUPS;
            case Enums.DataTypes.OtherGroup: return ProgramConstants.CONGREGATION_SHARING_OTHER_GROUPS;
            case Enums.DataTypes.Family: return ProgramConstants.CONGREGATION_SHARING_FAMILIES;
            case Enums.DataTypes.Circuit: return ProgramConstants.CONGREGATION_SHARING_CIRCUITS;
            // The enum name and the constant name differ here: PublicSpeakerCongregation maps to
            // the neighbor congregations key. Keep this pairing as written when renaming either
            // side.
            case Enums.DataTypes.PublicSpeakerCongregation: return ProgramConstants.CONGREGATION_SHARING_NEIGHBOR_CONGREGATIONS;
            case Enums.DataTypes.PublicSpeaker: return ProgramConstants.CONGREGATION_SHARING_PUBLIC_SPEAKERS;
            case Enums.DataTypes.PublicSpeakerRequest: return ProgramConstants.CONGREGATION_SHARING_PUBLIC_SPEAKER_REQUESTS;
            case Enums.DataTypes.MeetingAttendanceRecord: return ProgramConstants.CONGREGATION_SHARING_MEETING_ATTENDANCE_RECORDS;
            case Enums.DataTypes.LiteratureRequest: return ProgramConstants.CONGREGATION_SHARING_LITERATURE_REQUESTS;
            case Enums.DataTypes.LiteratureItem: return ProgramConstants.CONGREGATION_SHARING_LITERATURE_ITEMS;
            case Enums.DataTypes.Person: return ProgramConstants.CONGREGATION_SHARING_PERSONS;
            // AwayPeriod maps to the unavailable periods key. The two names differ, so searching
            // for one will not find the other.
            case Enums.DataTypes.AwayPeriod: return ProgramConstants.CONGREGATION_SHARING_UNAVAILABLE_PERIODS;
            case Enums.DataTypes.EmergencyContact: return ProgramConstants.CONGREGATION_SHARING_EMERGENCY_CONTACTS;
            case Enums.DataTypes.PublisherReport: return ProgramConstants.CONGREGATION_SHARING_PUBLISHER_REPORTS;
            // The CLM schedule and assignment types have keys separate from the plain Schedule
            // type further down. Keep the CLM and plain variants apart.
            case Enums.DataTypes.CLMSchedule: return ProgramConstants.CONGREGATION_SHARING_CLM_SCHEDULES;
            case Enums.DataTypes.CLMAssignment: return ProgramConstants.CONGREGATION_SHARING_CLM_ASSIGNMENTS;
            case Enums.DataTypes.LocalNeed: return ProgramConstants.CONGREGATION_SHARING_LOCAl_NEEDS;
            case Enums.DataTypes.WeekendMeetingSchedule: return ProgramConstants.CONGREGATION_SHARING_WEEKEND_MEETING_SCHEDULES;
            case Enums.DataTypes.AssignmentPublicTalk: return ProgramConstants.CONGREGATION_SHARING_ASSIGNMENTS_PUBLIC_TALK;
            case Enums.DataTypes.AssignmentWeekend: return ProgramConstants.CONGREGATION_SHARING_ASSIGNMENTS_WEEKEND;
            case Enums.DataTypes.AssignmentFieldService: return ProgramConstants.CONGREGATION_SHARING_ASSIGNMENTS_FIELD_SERVICE;
            case Enums.DataTypes.Duty: return ProgramConstants.CONGREGATION_SHARING_DUTIES;
            case Enums.DataTypes.FieldServiceLocation: return ProgramConstants.CONGREGATION_SHARING_FIELD_SERVICE_LOCATIONS;
            case Enums.DataTypes.FieldServiceMeeting: return ProgramConstants.CONGREGATION_SHARING_FIELD_SERVICE_MEETINGS;
            case Enums.DataTypes.FieldServiceTemplate: return ProgramConstants.CONGREGATION_SHARING_FIELD_SERVICE_TEMPLATES;
            case Enums.DataTypes.PublicWitnessingLocation: return ProgramConstants.CONGREGATION_SHARING_PUBLIC_WITNESSING_LOCATIONS;
            case Enums.DataTypes.PublicWitnessingReservation: return ProgramConstants.CONGREGATION_SHARING_PUBLIC_WITNESSING_RESERVATIONS;
            case Enums.DataTypes.PublicWitnessingTemplate: return ProgramConstants.CONGREGATION_SHARING_PUBLIC_WITNESSING_TEMPLATES;
            case Enums.DataTypes.MaintenanceTaskCategory: return ProgramConstants.CONGREGATION_SHARING_MAINTENANCE_CATEGORIES;
            case Enums.DataTypes.MaintenanceTask: return ProgramConstants.CONGREGATION_SHARING_MAINTENANCE_TASKS;
            case Enums.DataTypes.COVisitActivity: return ProgramConstants.CONGREGATION_SHARING_CO_VISIT_ACTIVITIES;
            case Enums.DataTypes.Schedule: return ProgramConstants.CONGREGATION_SHARING_SCHEDULES;
            case Enums.DataTypes.Role: return ProgramConstants.CONGREGATION_SHARING_ROLES;
            case Enums.DataTypes.Territory: return ProgramConstants.CONGREGATION_SHARING_TERRITORIES;
            case Enums.DataTypes.TerritoryAddress: return ProgramConstants.CONGREGATION_SHARING_TERRITORY_ADDRESSES;
            case Enums.DataTypes.TerritoryAddressApartment: return ProgramConstants.CONGREGATION_SHARING_TERRITORY_ADDRESS_APARTMENTS;
            // The numbered territory, address and apartment variants each get their own key.
            // ResetSharingFlags, by contrast, collapses each family of four into one call.
            case Enums.DataTypes.Territory1: return ProgramConstants.CONGREGATION_SHARING_TERRITORIES1;
            case Enums.DataTypes.Territory2: return ProgramConstants.CONGREGATION_SHARING_TERRITORIES2;
            case Enums.DataTypes.Territory3: return ProgramConstants.CONGREGATION_SHARING_TERRITORIES3;
            case Enums.DataTypes.TerritoryAddress1: return ProgramConstants.CONGREGATION_SHARING_TERRITORY_ADDRESSES1;
            case Enums.DataTypes.TerritoryAddress2: return ProgramConstants.CONGREGATION_SHARING_TERRITORY_ADDRESSES2;
            case Enums.DataTypes.TerritoryAddress3: return ProgramConstants.CONGREGATION_SHARING_TERRITORY_ADDRESSES3;
            case Enums.DataTypes.TerritoryAddressApartment1: return ProgramConstants.CONGREGATION_SHARING_TERRITORY_ADDRESS_APARTMENTS1;
            case Enums.DataTypes.TerritoryAddressApartment2: return ProgramConstants.CONGREGATION_SHARING_TERRITORY_ADDRESS_APARTMENTS2;
            case Enums.DataTypes.TerritoryAddressApartment3: return ProgramConstants.CONGREGATION_SHARING_TERRITORY_ADDRESS_APARTMENTS3;
            case Enums.DataTypes.TerritoryAssignment: return ProgramConstants.CONGREGATION_SHARING_TERRITORY_ASSIGNMENTS;
            case Enums.DataTypes.TerritoryCampaign: return ProgramConstants.CONGREGATION_SHARING_TERRITORY_CAMPAIGNS;
            case Enums.DataTypes.TerritoryCategory: return ProgramConstants.CONGREGATION_SHARING_TERRITORY_CATEGORIES;
            case Enums.DataTypes.TerritoryArea: return ProgramConstants.CONGREGATION_SHARING_TERRITORY_AREAS;
            case Enums.DataTypes.TerritoryLabel: return ProgramConstants.CONGREGATION_SHARING_TERRITORY_LABELS;
            case Enums.DataTypes.UserTask: return ProgramConstants.CONGREGATION_SHARING_TASKS_USER;
            case Enums.DataTypes.EmailTemplate: return ProgramConstants.CONGREGATION_SHARING_EMAIL_TEMPLATE;
        }

        // Reached for any value with no case, including an integer cast to DataTypes that names no
        // member. The message comes from formatting EXC_UNHANDLED_ENUM with the value, so it shows
        // the enum member name or the raw number.
        throw new InvalidOperationException(string.Format(ProgramMessages.EXC_UNHANDLED_ENUM, dataType));
    }

    /// <summary>
    /// Builds the sharing key for one category of person information. It starts from the same
    /// persons key that GetSharingConstant returns for DataTypes.Person.
    /// </summary>
    public static string GetPersonSectionName(Enums.PersonInfoCategory classification)
    {
        // Plain string concatenation with no separator added. For BasicInformation the key is the
        // persons constant immediately followed by the basic-info suffix, so any separator must
        // already be part of one of the constants.
        if (classification == Enums.PersonInfoCategory.BasicInformation) return ProgramConstants.CONGREGATION_SHARING_PERSONS + ProgramConstants.CONGREGATION_SHARING_CLASSIFICATION_PERSONS_BASIC_INFO;
        else if (classification == Enums.PersonInfoCategory.ContactInformation) return ProgramConstants.CONGREGATION_SHARING_PERSONS + ProgramConstants.CONGREGATION_SHARING_CLASSIFICATION_PERSONS_CONTACT_INFO;
        else throw new InvalidOperationException(string.Format(ProgramMessages.EXC_UNHANDLED_ENUM, classification));
    }

    /// <summary>
    /// Clears the view model's local state for one shared data type. Each branch makes a single
    /// call on sd and passes false as its only flag, except the congregation-level branch, which
    /// sets a timestamp.
    /// </summary>
    public static void ResetSharingFlags(Enums.DataTypes dt, CongregationDataViewModel sd)
    {
        // There is no default branch, so a data type with no case leaves sd untouched and raises
        // no error, unlike the throwing lookups above.
        switch (dt)
        {
            // These four types are not cleared through a collection method. Their branch hands the
            // data type and a timestamp of zero to SetDataTimestamp, so the congregation-level
            // record resets to zero while the record itself stays in place.
            case Enums.DataTypes.Congregation:
            case Enums.DataTypes.CongregationApp:
            case Enums.DataTypes.CongregationSchedule:
            case Enums.DataTypes.CongregationTerritory:
                SetDataTimestamp(dt, sd, 0L);
                break;
            case Enums.DataTypes.CongregationAnnouncement:
                // Each remaining case pairs one data type with one view-model method. The method
                // verbs differ by type (Clear, Reset, Delete, Remove), so copy the exact method
                // for a type rather than assuming a naming pattern.
                sd.ClearAnnouncements(false);
                break;
            case Enums.DataTypes.CongregationDocument:
                sd.ClearDocuments(false);
                break;
            case Enums.DataTypes.CongregationEvent:
                sd.ClearEvents(false);
                break;
            case Enums.DataTypes.CongregationFieldServiceReport:
                sd.ClearFieldServiceReports(false);
                break;
            case Enums.DataTypes.FieldServiceGroup:
                sd.ClearFieldServiceGroups(false);
                break;
            case Enums.DataTypes.OtherGroup:
                sd.ClearOtherGroups(false);
                break;
            case Enums.DataTypes.Family:
                sd.ClearFamilies(false);
                break;
            case Enums.DataTypes.Circuit:
                sd.ClearCircuits(false);
                break;
            case Enums.DataTypes.PublicSpeakerCongregation:
                // PublicSpeakerCongregation clears the view model's congregations collection,
                // matching the neighbor congregations key chosen above.
                sd.ClearCongregations(false);
                break;
            case Enums.DataTypes.PublicSpeaker:
                sd.ResetSpeakers(false);
                break;
            case Enums.DataTypes.PublicSpeakerRequest:
                sd.ResetPublicSpeakerRequests(false);
                break;
            case Enums.DataTypes.MeetingAttendanceRecord:
                sd.ResetAttendanceRecords(false);
                break;
            case Enums.DataTypes.LiteratureRequest:
                // Both literature types go through DeleteAll methods rather than Clear or Reset.
                sd.DeleteAllLiteratureRequests(false);
                break;
            case Enums.DataTypes.LiteratureItem:
                sd.DeleteAllLiteratureItems(false);
                break;
            case Enums.DataTypes.Person:
                sd.ResetPersons(false);
                break;
            case Enums.DataTypes.AwayPeriod:
                sd.ResetAwayPeriods(false);
                break;
            case Enums.DataTypes.EmergencyContact:
                sd.ResetEmergencyContacts(false);
                break;
            case Enums.DataTypes.PublisherReport:
                sd.ResetPublisherReports(false);
                break;
            case Enums.DataTypes.CLMSchedule:
                // CLMSchedule calls ClearSchedules, while the plain Schedule type below calls
                // ClearSchedules2. The two must not be swapped.
                sd.ClearSchedules(false);
                break;
            case Enums.DataTypes.CLMAssignment:
                // CLMAssignment uses ClearAssignments, whereas TerritoryAssignment further down
                // uses ResetAssignments. Similar names point to different collections.
                sd.ClearAssignments(false);
                break;
            case Enums.DataTypes.LocalNeed:
                sd.ClearLocalNeeds(false);
                break;
            case Enums.DataTypes.WeekendMeetingSchedule:
                sd.ClearWeekendSchedules(false);
                break;
            case Enums.DataTypes.AssignmentPublicTalk:
                // The three assignment kinds each call a separate Remove method.
                sd.RemovePublicTalkAssignments(false);
                break;
            case Enums.DataTypes.AssignmentWeekend:
                sd.RemoveWeekendAssignments(false);
                break;
            case Enums.DataTypes.AssignmentFieldService:
                sd.RemoveFieldServiceAssignments(false);
                break;
            case Enums.DataTypes.Duty:
                sd.ClearDuties(false);
                break;
            case Enums.DataTypes.FieldServiceLocation:
                sd.ClearFieldServiceLocations(false);
                break;
            case Enums.DataTypes.FieldServiceMeeting:
                sd.ClearFieldServiceMeetings(false);
                break;
            case Enums.DataTypes.FieldServiceTemplate:
                sd.ClearFieldServiceTemplates(false);
                break;
            case Enums.DataTypes.PublicWitnessingLocation:
                sd.ClearPublicWitnessingLocations(false);
                break;
            case Enums.DataTypes.PublicWitnessingReservation:
                sd.ClearReservations(false);
                break;
            case Enums.DataTypes.PublicWitnessingTemplate:
                // PublicWitnessingTemplate calls ResetTemplates, while FieldServiceTemplate above
                // calls ClearFieldServiceTemplates. The two template kinds are handled
                // independently.
                sd.ResetTemplates(false);
                break;
            case Enums.DataTypes.MaintenanceTaskCategory:
                // MaintenanceTaskCategory calls ResetCategories, but TerritoryCategory below calls
                // ClearCategories. Check which one a change targets.
                sd.ResetCategories(false);
                break;
            case Enums.DataTypes.MaintenanceTask:
                sd.ClearTasks(false);
                break;
            case Enums.DataTypes.COVisitActivity:
                sd.ClearVisitActivities(false);
                break;
            case Enums.DataTypes.Schedule:
                sd.ClearSchedules2(false);
                break;
            case Enums.DataTypes.Role:
                sd.ClearRoles(false);
                break;
            // All four territory variants fall through to the same RefreshTerritoriesList call.
            // Resetting any one numbered variant therefore refreshes the whole territory list, not
            // just that variant.
            case Enums.DataTypes.Territory:
            case Enums.DataTypes.Territory1:
            case Enums.DataTypes.Territory2:
            case Enums.DataTypes.Territory3:
                sd.RefreshTerritoriesList(false);
                break;
            // The four address variants likewise share a single ResetAddresses call.
            case Enums.DataTypes.TerritoryAddress:
            case Enums.DataTypes.TerritoryAddress1:
            case Enums.DataTypes.TerritoryAddress2:
            case Enums.DataTypes.TerritoryAddress3:
                sd.ResetAddresses(false);
                break;
            // The four apartment variants share ResetApartments in the same way.
            case Enums.DataTypes.TerritoryAddressApartment:
            case Enums.DataTypes.TerritoryAddressApartment1:
            case Enums.DataTypes.TerritoryAddressApartment2:
            case Enums.DataTypes.TerritoryAddressApartment3:
                sd.ResetApartments(false);
                break;
            case Enums.DataTypes.TerritoryAssignment:
                sd.ResetAssignments(false);
                break;
            case Enums.DataTypes.TerritoryCampaign:
                sd.ClearCampaigns(false);
                break;
            case Enums.DataTypes.TerritoryCategory:
                sd.ClearCategories(false);
                break;
            case Enums.DataTypes.TerritoryArea:
                sd.ResetTerritoryAreas(false);
                break;
            case Enums.DataTypes.TerritoryLabel:
                sd.ResetTerritoryLabels(false);
                break;
            case Enums.DataTypes.UserTask:
                sd.ResetUserTasks(false);
                break;
            // This is the last handled type. Anything past it leaves the switch with no action
            // taken.
            case Enums.DataTypes.EmailTemplate:
                sd.ResetEmailTemplates(false);
                break;
        }
    }
}
