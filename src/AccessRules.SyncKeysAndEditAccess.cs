/*
 * Builds the field-name keys under which a data type's sync timestamp and item count are stored.
 * It also records a new timestamp on a congregation view model, reads long values from Firestore
 * snapshots, and decides from a user's access flags whether that user may edit a given data type.
 * The key builders feed StoreSyncValues, which writes one timestamp under two keys and a count
 * under a third into a dictionary the caller supplies. SetDataTimestamp and CanEditDataType are
 * both switches over DataTypes, but they treat an unlisted type differently: the first throws, the
 * second returns false. All members are static and keep no state of their own, so every effect
 * lands on the dictionary or view model passed in.
 */
using System;
using System.Collections.Generic;
using Google.Cloud.Firestore;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;

internal static partial class AccessRules
{
    /// <summary>
    /// Produces the per-type key by appending a suffix resolved through StringResolver to the enum
    /// member's name, so each DataTypes value, numbered variants included, gets a key built from
    /// its own name. StoreSyncValues writes the last-update timestamp under it.
    /// </summary>
    public static string GetDataTypeKey(DataTypes dataType)
    {
        return dataType.ToString() + StringResolver.GetString(-280920001);
    }

    /// <summary>
    /// Same shape as GetDataTypeKey but with a different resolved suffix. Nothing in this file
    /// reads or writes this key.
    /// </summary>
    public static string GetDataTypeAltKey(DataTypes dataType)
    {
        return dataType.ToString() + StringResolver.GetString(-280938953);
    }

    /// <summary>
    /// Builds the normalized timestamp key from the enum name as returned by
    /// HelperMethods.RemoveIntegers, plus a resolved suffix. StoreSyncValues stores the last-update
    /// timestamp here as well as under GetDataTypeKey.
    /// </summary>
    public static string GetNormalizedKey(DataTypes dataType)
    {
        // The extra territory segment below is added only when dataType is exactly Territory,
        // TerritoryAddress or TerritoryAddressApartment. For Territory1 or TerritoryAddress2 the
        // comparison fails, so those keys get only the final suffix, even though their names pass
        // through the same RemoveIntegers call.
        string tableName = HelperMethods.RemoveIntegers(dataType.ToString());

        // hard coded
        if (dataType == DataTypes.Territory || dataType == DataTypes.TerritoryAddress || dataType == DataTypes.TerritoryAddressApartment)
            tableName += StringResolver.GetString(-280939002);

        // This final suffix differs from the one GetNormalizedCountKey uses, which keeps a type's
        // timestamp and count entries apart when both sit in the same dictionary.
        return tableName + StringResolver.GetString(-280939000);
    }

    /// <summary>
    /// Mirrors GetNormalizedKey step for step, including the territory special case, and differs
    /// only in the last suffix. Any change to the table-name rule must be made in both methods, or
    /// the count key will stop pairing with its timestamp key.
    /// </summary>
    public static string GetNormalizedCountKey(DataTypes dataType)
    {
        string tableName = HelperMethods.RemoveIntegers(dataType.ToString());

        // hard coded
        if (dataType == DataTypes.Territory || dataType == DataTypes.TerritoryAddress || dataType == DataTypes.TerritoryAddressApartment)
            tableName += StringResolver.GetString(-280939002);

        // StoreSyncValues writes the item count under this key.
        return tableName + StringResolver.GetString(-280938908);
    }

    /// <summary>
    /// Copies newTimestamp into the one DataTimestamps property that belongs to dataType; the view
    /// model is changed in place and nothing is returned. The numbered territory variants have
    /// properties separate from the unnumbered ones, so setting Territory leaves
    /// Territories1Timestamp unchanged.
    /// </summary>
    public static void SetDataTimestamp(DataTypes dataType, CongregationDataViewModel data, long newTimestamp)
    {
        // A new DataTypes member needs a case here with a matching DataTimestamps property to
        // assign, and a case in CanEditDataType. Without a case in this switch, every call for
        // that type throws.
        switch (dataType)
        {
            case DataTypes.Congregation:
                {
                    data.DataTimestamps.CongregationTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.CongregationApp:
                {
                    data.DataTimestamps.CongregationAppTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.CongregationSchedule:
                {
                    data.DataTimestamps.CongregationScheduleTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.CongregationTerritory:
                {
                    data.DataTimestamps.CongregationTerritoryTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.CongregationAnnouncement:
                {
                    data.DataTimestamps.CongregationAnnouncementsTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.CongregationDocument:
                {
                    data.DataTimestamps.CongregationDocumentsTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.CongregationEvent:
                {
                    data.DataTimestamps.CongregationEventsTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.CongregationFieldServiceReport:
                {
                    data.DataTimestamps.CongregationFieldServiceReportsTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.FieldServiceGroup:
                {
                    data.DataTimestamps.FieldServiceGroupsTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.OtherGroup:
                {
                    data.DataTimestamps.OtherGroupsTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.Family:
                {
                    data.DataTimestamps.FamiliesTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.Circuit:
                {
                    data.DataTimestamps.CircuitsTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.PublicSpeakerCongregation:
                {
                    data.DataTimestamps.PublicSpeakerCongregationsTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.PublicSpeaker:
                {
                    data.DataTimestamps.PublicSpeakersTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.PublicSpeakerRequest:
                {
                    data.DataTimestamps.PublicSpeakerRequestsTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.MeetingAttendanceRecord:
                {
                    data.DataTimestamps.MeetingAttendanceRecordsTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.LiteratureRequest:
                {
                    data.DataTimestamps.LiteratureRequestsTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.LiteratureItem:
                {
                    data.DataTimestamps.LiteratureItemsTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.Person:
                {
                    data.DataTimestamps.PersonsTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.AwayPeriod:
                {
                    data.DataTimestamps.AwayPeriodsTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.EmergencyContact:
                {
                    data.DataTimestamps.EmergencyContactsTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.PublisherReport:
                {
                    data.DataTimestamps.PublisherReportsTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.CLMSchedule:
                {
                    data.DataTimestamps.CLMSchedulesTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.CLMAssignment:
                {
                    data.DataTimestamps.CLMAssignmentsTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.LocalNeed:
                {
                    data.DataTimestamps.LocalNeedsTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.WeekendMeetingSchedule:
                {
                    data.DataTimestamps.WeekendMeetingSchedulesTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.AssignmentPublicTalk:
                {
                    data.DataTimestamps.AssignmentsPTTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.AssignmentWeekend:
                {
                    data.DataTimestamps.AssignmentsWeekendTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.AssignmentFieldService:
                {
                    data.DataTimestamps.AssignmentsFieldServiceTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.Duty:
                {
                    data.DataTimestamps.DutiesTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.FieldServiceLocation:
                {
                    data.DataTimestamps.FieldServiceLocationsTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.FieldServiceMeeting:
                {
                    data.DataTimestamps.FieldServiceMeetingsTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.FieldServiceTemplate:
                {
                    data.DataTimestamps.FieldServiceTemplatesTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.PublicWitnessingLocation:
                {
                    data.DataTimestamps.PublicWitnessingLocationsTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.PublicWitnessingReservation:
                {
                    data.DataTimestamps.PublicWitnessingReservationsTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.PublicWitnessingTemplate:
                {
                    data.DataTimestamps.PublicWitnessingTemplatesTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.MaintenanceTaskCategory:
                {
                    data.DataTimestamps.MaintenanceTaskCategoriesTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.MaintenanceTask:
                {
                    data.DataTimestamps.MaintenanceTasksTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.COVisitActivity:
                {
                    data.DataTimestamps.COVisitActivitiesTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.Schedule:
                {
                    data.DataTimestamps.SchedulesTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.Role:
                {
                    data.DataTimestamps.RolesTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.Territory:
                {
                    data.DataTimestamps.TerritoriesTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.TerritoryAddress:
                {
                    data.DataTimestamps.TerritoryAddressesTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.TerritoryAddressApartment:
                {
                    data.DataTimestamps.TerritoryAddressApartmentsTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.Territory1:
                {
                    data.DataTimestamps.Territories1Timestamp = newTimestamp;
                    break;
                }
            case DataTypes.Territory2:
                {
                    data.DataTimestamps.Territories2Timestamp = newTimestamp;
                    break;
                }
            case DataTypes.Territory3:
                {
                    data.DataTimestamps.Territories3Timestamp = newTimestamp;
                    break;
                }
            case DataTypes.TerritoryAddress1:
                {
                    data.DataTimestamps.TerritoryAddresses1Timestamp = newTimestamp;
                    break;
                }
            case DataTypes.TerritoryAddress2:
                {
                    data.DataTimestamps.TerritoryAddresses2Timestamp = newTimestamp;
                    break;
                }
            case DataTypes.TerritoryAddress3:
                {
                    data.DataTimestamps.TerritoryAddresses3Timestamp = newTimestamp;
                    break;
                }
            case DataTypes.TerritoryAddressApartment1:
                {
                    data.DataTimestamps.TerritoryAddressApartments1Timestamp = newTimestamp;
                    break;
                }
            case DataTypes.TerritoryAddressApartment2:
                {
                    data.DataTimestamps.TerritoryAddressApartments2Timestamp = newTimestamp;
                    break;
                }
            case DataTypes.TerritoryAddressApartment3:
                {
                    data.DataTimestamps.TerritoryAddressApartments3Timestamp = newTimestamp;
                    break;
                }
            case DataTypes.TerritoryAssignment:
                {
                    data.DataTimestamps.TerritoryAssignmentsTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.TerritoryCampaign:
                {
                    data.DataTimestamps.TerritoryCampaignsTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.TerritoryCategory:
                {
                    data.DataTimestamps.TerritoryCategoriesTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.TerritoryArea:
                {
                    data.DataTimestamps.TerritoryAreasTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.TerritoryLabel:
                {
                    data.DataTimestamps.TerritoryLabelsTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.UserTask:
                {
                    data.DataTimestamps.TasksUserTimestamp = newTimestamp;
                    break;
                }
            case DataTypes.EmailTemplate:
                {
                    data.DataTimestamps.EmailTemplatesTimestamp = newTimestamp;
                    break;
                }
            default:
                {
                    // A type without a case ends here, so an unhandled type fails at the first
                    // timestamp update instead of being skipped. CanEditDataType, by contrast,
                    // quietly returns false for unlisted types.
                    throw new InvalidOperationException($"{dataType} has not been added to ViewModelBaseExtensions.EvaluateDataTimestamp");
                }
        }
    }

    /// <summary>
    /// Writes one data type's sync values into a pending update dictionary: the last-update
    /// timestamp under both GetDataTypeKey and GetNormalizedKey, and the count under
    /// GetNormalizedCountKey. The indexer overwrites existing entries, so calling this twice for
    /// one type keeps the second values. Two types whose normalized keys come out equal overwrite
    /// each other's normalized entries, and the last call wins.
    /// </summary>
    public static void StoreSyncValues(Dictionary<string, object> updateItem, DataTypes dataType, long firebaseLastUpdate, int firebaseCountUpdate)
    {
        updateItem[GetDataTypeKey(dataType)] = firebaseLastUpdate;
        updateItem[GetNormalizedKey(dataType)] = firebaseLastUpdate;
        // The count is stored as a boxed int while both timestamps are boxed longs, so code
        // reading this dictionary cannot assume one numeric type for every sync value.
        updateItem[GetNormalizedCountKey(dataType)] = firebaseCountUpdate;
    }

    /// <summary>
    /// Reads a numeric field from a Firestore document and returns 0 when the document does not
    /// exist or lacks the field. A returned 0 can therefore mean either that the value is absent or
    /// that a stored zero was read; callers cannot tell the two apart.
    /// </summary>
    public static long GetSnapshotLong(DocumentSnapshot documentSnapshot, string fieldName)
    {
        // Exists is checked first because a snapshot of a missing document has no fields to look
        // up.
        if (!documentSnapshot.Exists || !documentSnapshot.ContainsField(fieldName))
            return 0;
        else
            return documentSnapshot.GetValue<long>(fieldName);
    }

    /// <summary>
    /// Returns true only for a date that is not null, falls after
    /// ProgramConstants.MOBILE_MINIMUM_DATE, has a year after 2010 and lies strictly before today.
    /// Time of day is dropped for the minimum and today comparisons, so any time on today's date
    /// fails, while yesterday at 23:59 passes if it also clears the other two tests. 2010-12-31
    /// always fails on the year test.
    /// </summary>
    public static bool IsValidPastDate(DateTime? date)
    {
        // The year test is separate from the minimum-date test, so whichever of the two bounds is
        // later becomes the effective lower limit.
        if (date != null 
            && date.Value.Date > ProgramConstants.MOBILE_MINIMUM_DATE.Date 
            && date.Value.Year > 2010 
            && date.Value.Date < DateTime.Today)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Thin entry point that passes its arguments unchanged to CanEditDataType, so both give the
    /// same answer for every input.
    /// </summary>
    internal static bool CanUserEdit(CongregationDataViewModel userCredentials, DataTypes dataType)
    {
        return CanEditDataType(userCredentials, dataType);
    }

    /// <summary>
    /// Maps a data type to the access flags that permit editing it. It returns true only when at
    /// least one required flag equals ViewAccessTypes.Edit; any other flag value denies editing.
    /// Many types share a flag, so changing what one flag allows affects every type mapped to it.
    /// userCredentials and its UserAccess are read directly, so callers must pass both set.
    /// </summary>
    internal static bool CanEditDataType(CongregationDataViewModel userCredentials, DataTypes dataType)
    {
        switch (dataType)
        {
            case DataTypes.Congregation:
            case DataTypes.CongregationApp:
                {
                    // Both the congregation record and its app settings require
                    // CongregationAdministration at Edit.
                    return userCredentials.UserAccess.CongregationAdministration == ViewAccessTypes.Edit;
                }
            // CongregationSchedule is editable with any of the eight flags checked by
            // HasAnyScheduleEdit, including CongregationEventsAccess.
            case DataTypes.CongregationSchedule:
                {
                    return HasAnyScheduleEdit(userCredentials);
                }
            case DataTypes.CongregationTerritory:
                {
                    return userCredentials.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
                }
            case DataTypes.CongregationAnnouncement:
            case DataTypes.CongregationDocument:
                {
                    return userCredentials.UserAccess.InformationBoardAccess == ViewAccessTypes.Edit;
                }
            case DataTypes.CongregationEvent:
                {
                    return userCredentials.UserAccess.CongregationEventsAccess == ViewAccessTypes.Edit;
                }
            case DataTypes.CongregationFieldServiceReport:
                {
                    return userCredentials.UserAccess.CongregationFieldServiceReportAccess == ViewAccessTypes.Edit;
                }
            // Field service groups are governed by PersonInformationAccess rather than by a
            // schedule flag. The same flag covers families, away periods and emergency contacts.
            case DataTypes.FieldServiceGroup:
                {
                    return userCredentials.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit;
                }
            case DataTypes.OtherGroup:
                {
                    return userCredentials.UserAccess.CongregationOtherGroupsAccess == ViewAccessTypes.Edit;
                }
            case DataTypes.Family:
                {
                    return userCredentials.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit;
                }
            case DataTypes.Circuit:
            case DataTypes.PublicSpeakerCongregation:
            case DataTypes.PublicSpeaker:
            case DataTypes.PublicSpeakerRequest:
                {
                    // Circuits, speaker congregations, speakers and speaker requests all use
                    // SchedulePublicTalksAccess, the same flag as the weekend meeting and
                    // assignment types further down.
                    return userCredentials.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
                }
            case DataTypes.MeetingAttendanceRecord:
                {
                    return userCredentials.UserAccess.CongregationMeetingAttendanceAccess == ViewAccessTypes.Edit;
                }
            case DataTypes.LiteratureRequest:
            case DataTypes.LiteratureItem:
                {
                    return userCredentials.UserAccess.LiteratureAccess == ViewAccessTypes.Edit;
                }
            // A person record is editable with any one of the three person flags. For example, a
            // user with only PersonSpiritualAccess at Edit and the other two below Edit still gets
            // true.
            case DataTypes.Person:
                {
                    return userCredentials.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit
                        || userCredentials.UserAccess.PersonAssignAccess == ViewAccessTypes.Edit
                        || userCredentials.UserAccess.PersonSpiritualAccess == ViewAccessTypes.Edit;
                }
            case DataTypes.AwayPeriod:
            case DataTypes.EmergencyContact:
                {
                    return userCredentials.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit;
                }
            // Publisher reports defer to CanEditPublisherGroup with -1 as its second argument, so
            // the answer comes from that method's handling of that value rather than from a single
            // flag here.
            case DataTypes.PublisherReport:
                {
                    return CanEditPublisherGroup(userCredentials.UserAccess, -1);
                }
            case DataTypes.CLMSchedule:
            case DataTypes.CLMAssignment:
                {
                    return userCredentials.UserAccess.ScheduleLifeAndMinistryMeetingAccess == ViewAccessTypes.Edit;
                }
            // Local needs accept either their own flag or the Life and Ministry meeting flag,
            // which also governs CLMSchedule and CLMAssignment.
            case DataTypes.LocalNeed:
                {
                    return userCredentials.UserAccess.ScheduleLocalNeedsAccess == ViewAccessTypes.Edit
                        || userCredentials.UserAccess.ScheduleLifeAndMinistryMeetingAccess == ViewAccessTypes.Edit;
                }
            case DataTypes.WeekendMeetingSchedule:
            case DataTypes.AssignmentPublicTalk:
            case DataTypes.AssignmentWeekend:
                {
                    return userCredentials.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
                }
            case DataTypes.AssignmentFieldService:
                {
                    return userCredentials.UserAccess.ScheduleFieldServiceAccess == ViewAccessTypes.Edit;
                }
            // Duty accepts any of four schedule flags, so a user who can edit only cleaning
            // schedules is granted the whole Duty type by this check.
            case DataTypes.Duty:
                {
                    return userCredentials.UserAccess.ScheduleDutiesAccess == ViewAccessTypes.Edit
                        || userCredentials.UserAccess.ScheduleCleaningAccess == ViewAccessTypes.Edit
                        || userCredentials.UserAccess.ScheduleMaintenanceAccess == ViewAccessTypes.Edit
                        || userCredentials.UserAccess.ScheduleCustomSchedulesAccess == ViewAccessTypes.Edit;
                }
            case DataTypes.FieldServiceLocation:
            case DataTypes.FieldServiceMeeting:
            case DataTypes.FieldServiceTemplate:
            case DataTypes.PublicWitnessingLocation:
            case DataTypes.PublicWitnessingReservation:
            case DataTypes.PublicWitnessingTemplate:
                {
                    return userCredentials.UserAccess.ScheduleFieldServiceAccess == ViewAccessTypes.Edit;
                }
            case DataTypes.MaintenanceTaskCategory:
            case DataTypes.MaintenanceTask:
                {
                    return userCredentials.UserAccess.ScheduleMaintenanceAccess == ViewAccessTypes.Edit;
                }
            // COVisitActivity follows CongregationEventsAccess, the same flag as
            // CongregationEvent.
            case DataTypes.COVisitActivity:
                {
                    return userCredentials.UserAccess.CongregationEventsAccess == ViewAccessTypes.Edit;
                }
            case DataTypes.Schedule:
            case DataTypes.Role:
                {
                    return userCredentials.UserAccess.ScheduleCustomSchedulesAccess == ViewAccessTypes.Edit;
                }
            // All territory types, numbered or not, together with the assignment, campaign,
            // category, area and label types, share TerritoriesAccess, which CongregationTerritory
            // also uses.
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
                {
                    return userCredentials.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
                }
            // Email templates are editable for every user, whatever their access flags.
            case DataTypes.EmailTemplate:
                {
                    return true;
                }
            case DataTypes.UserTask:
                {
                    return userCredentials.UserAccess.TasksAccess == ViewAccessTypes.Edit;
                }
            // Any data type without a case here is denied rather than raising an error.
            default:
                {
                    return false;
                }
        }
    }

    /// <summary>
    /// Returns true when at least one of eight flags is at Edit: cleaning, Life and Ministry,
    /// public talks, duties, field service, maintenance, congregation events and custom schedules.
    /// TasksAccess, TerritoriesAccess and LiteratureAccess are not checked, so a user with only
    /// those at Edit gets false.
    /// </summary>
    internal static bool HasAnyScheduleEdit(CongregationDataViewModel userCredentials)
    {
        return userCredentials.UserAccess.ScheduleCleaningAccess == ViewAccessTypes.Edit
                            || userCredentials.UserAccess.ScheduleLifeAndMinistryMeetingAccess == ViewAccessTypes.Edit
                            || userCredentials.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit
                            || userCredentials.UserAccess.ScheduleDutiesAccess == ViewAccessTypes.Edit
                            || userCredentials.UserAccess.ScheduleFieldServiceAccess == ViewAccessTypes.Edit
                            || userCredentials.UserAccess.ScheduleMaintenanceAccess == ViewAccessTypes.Edit
                            || userCredentials.UserAccess.CongregationEventsAccess == ViewAccessTypes.Edit
                            || userCredentials.UserAccess.ScheduleCustomSchedulesAccess == ViewAccessTypes.Edit;
    }
}
