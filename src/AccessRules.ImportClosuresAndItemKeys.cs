/*
 * Builds a dictionary of the app's records for one sync data type, keyed by each record's ID text.
 * It also holds small context classes that package a data type name, IDs and captured errors into
 * record objects for reporting. GetItemsByKey switches on DataTypes. It passes a collection,
 * sometimes narrowed by an IdSelectors filter, to Keyed, or passes one congregation-level record
 * to Single. The shared IdSelectors.Instance supplies its methods as delegates. Each context class
 * reads fields at the moment its Build method runs, so whoever creates it must assign those fields
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

internal static partial class AccessRules
{
	private sealed partial class PersonMatchClosure
	{
		/// <summary>
		/// Reads Report.PersonID on each call rather than at creation, so the people that match
		/// follow whatever Report holds when the predicate runs.
		/// </summary>
		internal bool MatchesPersonId(Person person)
		{
			return person.MatchesPersonIDOrID(Report.PersonID);
		}
	}

	private sealed class DataTypeTotalClosure<T0>
	{
		/// <summary>
		/// Read on every ComputeDataTypeTotal call. It must be assigned before that call, and
		/// reassigning it changes later results.
		/// </summary>
		public CongregationDataViewModel Source;

		/// <summary>
		/// Returns whatever GetDataTimestamp gives for the data type and Source; nothing is summed
		/// here despite the name.
		/// </summary>
		internal long ComputeDataTypeTotal(DataTypes dataType)
		{
			return GetDataTimestamp(dataType, Source);
		}
	}

	private sealed class ScheduleItemContext
	{
		/// <summary>
		/// Supplies the ID and date; both this and Context must be set before BuildScheduleTuple,
		/// which dereferences each.
		/// </summary>
		public CLMSchedule Schedule;

		public ItemImportContext Context;

		internal object BuildScheduleTuple()
		{
			// Packs the data type name, the schedule's ID and date, and a resolved message into
			// one ReasonRecord; Context.Data must be non-null.
			return new ReasonRecord<string, string, DateTime, string>(Context.Data.DataType.ToString(), Schedule.ID, Schedule.Date, StringResolver.GetString(-280949897));
		}
	}

	private sealed class DictionaryHolder<T0> where T0 : IExpiringItem
	{
		/// <summary>
		/// Shared through ItemFilter.TemplateHolder, so every filter pointing at one holder looks
		/// up keys in the same dictionary.
		/// </summary>
		public Dictionary<string, IExpiringItem> Templates;
	}

	private sealed class SerializationFailureClosure
	{
		/// <summary>
		/// Captured by DiagnosticLogHelper.CaptureFailure when BuildSerializationFailure runs; it
		/// must be set first.
		/// </summary>
		public JsonSerializationException SerializationError;

		public ItemImportContext Context;

		internal object BuildSerializationFailure()
		{
			// The `as` cast makes a token that is not a JObject yield null for the looked-up field
			// instead of throwing. The message text is the same resolved string used by the reader
			// failures below.
			return new FailureRecord<string, JToken, string, JObject>(Context.Data.DataType.ToString(), (Context.Token as JObject)?[StringResolver.GetString(-280908659)], StringResolver.GetString(-280912711), DiagnosticLogHelper.CaptureFailure(SerializationError));
		}
	}

	private sealed class ExceptionErrorContext
	{
		public Exception Error;

		public DataSetterContext Source;

		/// <summary>
		/// Pairs only the data type name with the captured exception; unlike the item-level
		/// builders it carries no token field.
		/// </summary>
		internal object BuildExceptionFailure()
		{
			return new TypeFailurePair<string, JObject>(Source.DataType.ToString(), DiagnosticLogHelper.CaptureFailure(Error));
		}
	}

	[Serializable]
	private sealed class IdSelectors
	{
		/// <summary>
		/// The one instance whose method groups GetItemsByKey passes as selectors; each use makes a
		/// new delegate over this instance.
		/// </summary>
		public static readonly IdSelectors Instance = new IdSelectors();

		/// <summary>
		/// Static delegate slots, one per selector method below with the matching signature; the
		/// bool ones line up with the filter methods.
		/// </summary>
		public static Func<CongregationAnnouncement, string> CongregationAnnouncementKey;

		public static Func<CongregationDocument, string> CongregationDocumentKey;

		public static Func<CongregationEvent, string> CongregationEventKey;

		public static Func<CongregationFieldServiceReport, string> CongregationFieldServiceReportKey;

		public static Func<FieldServiceGroup, string> FieldServiceGroupKey;

		public static Func<OtherGroup, string> OtherGroupKey;

		public static Func<Family, string> FamilyKey;

		public static Func<Circuit, string> CircuitKey;

		public static Func<PublicSpeakerCongregation, string> PublicSpeakerCongregationKey;

		public static Func<Person, string> PersonKey;

		public static Func<PublicSpeakerRequest, string> PublicSpeakerRequestKey;

		public static Func<MeetingAttendanceRecord, string> MeetingAttendanceRecordKey;

		public static Func<LiteratureRequest, string> LiteratureRequestKey;

		public static Func<LiteratureItem, bool> LiteratureItemNotInbuiltFilter;

		public static Func<LiteratureItem, string> LiteratureItemKey;

		public static Func<Person, string> PersonIdKey;

		public static Func<AwayPeriod, string> AwayPeriodKey;

		public static Func<EmergencyContact, string> EmergencyContactKey;

		public static Func<CLMSchedule, string> CLMScheduleKey;

		public static Func<CLMAssignment, string> CLMAssignmentKey;

		public static Func<LocalNeed, string> LocalNeedKey;

		public static Func<WeekendMeetingSchedule, string> WeekendMeetingScheduleKey;

		public static Func<Assignment, bool> AssignmentTypeCheckOne;

		public static Func<Assignment, string> AssignmentIdOne;

		public static Func<Assignment, bool> AssignmentTypeCheckTwo;

		public static Func<Assignment, string> AssignmentIdTwo;

		public static Func<Assignment, bool> AssignmentTypeCheckThree;

		public static Func<Assignment, string> AssignmentIdThree;

		public static Func<Duty, string> DutyKey;

		public static Func<FieldServiceLocation, string> FieldServiceLocationKey;

		public static Func<FieldServiceMeeting, string> FieldServiceMeetingKey;

		public static Func<FieldServiceTemplate, string> FieldServiceTemplateKey;

		public static Func<PublicWitnessingLocation, string> PublicWitnessingLocationKey;

		public static Func<PublicWitnessingReservation, string> PublicWitnessingReservationKey;

		public static Func<PublicWitnessingTemplate, string> PublicWitnessingTemplateKey;

		public static Func<MaintenanceTaskCategory, string> MaintenanceTaskCategoryKey;

		public static Func<MaintenanceTask, string> MaintenanceTaskKey;

		public static Func<COVisitActivity, string> COVisitActivityKey;

		public static Func<Schedule, string> ScheduleKey;

		public static Func<Role, string> RoleKey;

		public static Func<Territory, string> TerritoryKey;

		public static Func<TerritoryAddress, string> TerritoryAddressKey;

		public static Func<TerritoryAddressApartment, string> TerritoryAddressApartmentKey;

		public static Func<Territory, bool> TerritoryIdMatchesOne;

		public static Func<Territory, string> TerritoryIdText;

		public static Func<Territory, bool> TerritoryIdMatchesTwo;

		public static Func<Territory, string> TerritoryIdTextTwo;

		public static Func<Territory, bool> TerritoryIdMatchesThree;

		public static Func<Territory, string> TerritoryIdTextThree;

		public static Func<TerritoryAddress, bool> TerritoryAddressIdMatchesOne;

		public static Func<TerritoryAddress, string> TerritoryAddressIdText;

		public static Func<TerritoryAddress, bool> TerritoryAddressIdMatchesTwo;

		public static Func<TerritoryAddress, string> TerritoryAddressIdTextTwo;

		public static Func<TerritoryAddress, bool> TerritoryAddressIdMatchesThree;

		public static Func<TerritoryAddress, string> TerritoryAddressIdTextThree;

		public static Func<TerritoryAddressApartment, bool> ApartmentIdMatchesOne;

		public static Func<TerritoryAddressApartment, string> ApartmentIdText;

		public static Func<TerritoryAddressApartment, bool> ApartmentIdMatchesTwo;

		public static Func<TerritoryAddressApartment, string> ApartmentIdTextTwo;

		public static Func<TerritoryAddressApartment, bool> ApartmentIdMatchesThree;

		public static Func<TerritoryAddressApartment, string> ApartmentIdTextThree;

		public static Func<TerritoryAssignment, string> TerritoryAssignmentKey;

		public static Func<TerritoryCampaign, string> TerritoryCampaignKey;

		public static Func<TerritoryCategory, string> TerritoryCategoryKey;

		public static Func<TerritoryArea, string> TerritoryAreaKey;

		public static Func<TerritoryLabel, string> TerritoryLabelKey;

		public static Func<UserTask, string> UserTaskKey;

		public static Func<EmailTemplate, bool> CustomEmailTemplateFilter;

		public static Func<EmailTemplate, string> EmailTemplateKey;

		/// <summary>
		/// Each Get…Id method turns the record's ID into its text form with ToString. That text is
		/// the dictionary key, so two records whose IDs print the same collide in Keyed.
		/// </summary>
		internal string GetAnnouncementId(CongregationAnnouncement item)
		{
			return item.ID.ToString();
		}

		internal string GetDocumentId(CongregationDocument item)
		{
			return item.ID.ToString();
		}

		internal string GetEventId(CongregationEvent item)
		{
			return item.ID.ToString();
		}

		internal string GetFieldServiceReportId(CongregationFieldServiceReport item)
		{
			return item.ID.ToString();
		}

		internal string GetFieldServiceGroupId(FieldServiceGroup item)
		{
			return item.ID.ToString();
		}

		internal string GetOtherGroupId(OtherGroup item)
		{
			return item.ID.ToString();
		}

		internal string GetFamilyId(Family item)
		{
			return item.ID.ToString();
		}

		internal string GetCircuitId(Circuit item)
		{
			return item.ID.ToString();
		}

		internal string GetPublicSpeakerCongregationId(PublicSpeakerCongregation item)
		{
			return item.ID.ToString();
		}

		/// <summary>
		/// Used for public speakers; GetPersonIdText gives the same text and is used for the Person
		/// data type.
		/// </summary>
		internal string GetPersonId(Person item)
		{
			return item.ID.ToString();
		}

		internal string GetPublicSpeakerRequestId(PublicSpeakerRequest item)
		{
			return item.ID.ToString();
		}

		internal string GetAttendanceRecordId(MeetingAttendanceRecord item)
		{
			return item.ID.ToString();
		}

		internal string GetLiteratureRequestId(LiteratureRequest item)
		{
			return item.ID.ToString();
		}

		/// <summary>
		/// Keeps literature items whose Inbuilt flag is false, so built-in items never enter the
		/// LiteratureItem dictionary.
		/// </summary>
		internal bool IsNotInbuiltLiterature(LiteratureItem item)
		{
			return !item.Inbuilt;
		}

		internal string GetLiteratureItemId(LiteratureItem item)
		{
			return item.ID.ToString();
		}

		internal string GetPersonIdText(Person item)
		{
			return item.ID.ToString();
		}

		internal string GetAwayPeriodId(AwayPeriod item)
		{
			return item.ID.ToString();
		}

		internal string GetEmergencyContactId(EmergencyContact item)
		{
			return item.ID.ToString();
		}

		internal string GetCLMScheduleId(CLMSchedule item)
		{
			return item.ID.ToString();
		}

		internal string GetCLMAssignmentId(CLMAssignment item)
		{
			return item.ID.ToString();
		}

		internal string GetLocalNeedId(LocalNeed item)
		{
			return item.ID.ToString();
		}

		internal string GetWeekendMeetingScheduleId(WeekendMeetingSchedule item)
		{
			return item.ID.ToString();
		}

		/// <summary>
		/// The three assignment checks each feed a separate data type from the same Assignments
		/// list. The filters run independently, so an assignment that passes more than one check
		/// appears in each of those dictionaries.
		/// </summary>
		internal bool IsAssignmentTypeOne(Assignment item)
		{
			// Tests the assignment's Type through HelperMethods.IsPublicTalkAssignment; the two
			// checks below do the same with their own helper.
			return HelperMethods.IsPublicTalkAssignment(item.Type);
		}

		internal string GetAssignmentIdOne(Assignment item)
		{
			return item.ID.ToString();
		}

		internal bool IsAssignmentTypeTwo(Assignment item)
		{
			return HelperMethods.IsWeekendAssignment(item.Type);
		}

		internal string GetAssignmentIdTwo(Assignment item)
		{
			return item.ID.ToString();
		}

		internal bool IsAssignmentTypeThree(Assignment item)
		{
			return HelperMethods.IsFieldServiceAssignment(item.Type);
		}

		internal string GetAssignmentIdThree(Assignment item)
		{
			return item.ID.ToString();
		}

		internal string GetDutyId(Duty item)
		{
			return item.ID.ToString();
		}

		internal string GetFieldServiceLocationId(FieldServiceLocation item)
		{
			return item.ID.ToString();
		}

		internal string GetFieldServiceMeetingId(FieldServiceMeeting item)
		{
			return item.ID.ToString();
		}

		internal string GetFieldServiceTemplateId(FieldServiceTemplate item)
		{
			return item.ID.ToString();
		}

		internal string GetPublicWitnessingLocationId(PublicWitnessingLocation item)
		{
			return item.ID.ToString();
		}

		internal string GetPublicWitnessingReservationId(PublicWitnessingReservation item)
		{
			return item.ID.ToString();
		}

		internal string GetPublicWitnessingTemplateId(PublicWitnessingTemplate item)
		{
			return item.ID.ToString();
		}

		internal string GetMaintenanceTaskCategoryId(MaintenanceTaskCategory item)
		{
			return item.ID.ToString();
		}

		internal string GetMaintenanceTaskId(MaintenanceTask item)
		{
			return item.ID.ToString();
		}

		internal string GetCOVisitActivityId(COVisitActivity item)
		{
			return item.ID.ToString();
		}

		internal string GetScheduleId(Schedule item)
		{
			return item.ID.ToString();
		}

		internal string GetRoleId(Role item)
		{
			return item.ID.ToString();
		}

		internal string GetTerritoryId(Territory item)
		{
			return item.ID.ToString();
		}

		internal string GetTerritoryAddressId(TerritoryAddress item)
		{
			return item.ID.ToString();
		}

		internal string GetTerritoryAddressApartmentId(TerritoryAddressApartment item)
		{
			return item.ID.ToString();
		}

		/// <summary>
		/// The numbered territory, address and apartment checks all pass the record's ID with group
		/// number 1, 2 or 3 to HelperMethods.IsInSongGroup. A record outside all three groups shows
		/// up only under the unnumbered data type.
		/// </summary>
		internal bool IsTerritoryIdOne(Territory item)
		{
			return HelperMethods.IsInSongGroup(item.ID, 1);
		}

		internal string GetTerritoryIdText(Territory item)
		{
			return item.ID.ToString();
		}

		internal bool IsTerritoryIdTwo(Territory item)
		{
			return HelperMethods.IsInSongGroup(item.ID, 2);
		}

		internal string GetTerritoryIdTextTwo(Territory item)
		{
			return item.ID.ToString();
		}

		internal bool IsTerritoryIdThree(Territory item)
		{
			return HelperMethods.IsInSongGroup(item.ID, 3);
		}

		internal string GetTerritoryIdTextThree(Territory item)
		{
			return item.ID.ToString();
		}

		internal bool IsTerritoryAddressIdOne(TerritoryAddress item)
		{
			return HelperMethods.IsInSongGroup(item.ID, 1);
		}

		internal string GetTerritoryAddressIdText(TerritoryAddress item)
		{
			return item.ID.ToString();
		}

		internal bool IsTerritoryAddressIdTwo(TerritoryAddress item)
		{
			return HelperMethods.IsInSongGroup(item.ID, 2);
		}

		internal string GetTerritoryAddressIdTextTwo(TerritoryAddress item)
		{
			return item.ID.ToString();
		}

		internal bool IsTerritoryAddressIdThree(TerritoryAddress item)
		{
			return HelperMethods.IsInSongGroup(item.ID, 3);
		}

		internal string GetTerritoryAddressIdTextThree(TerritoryAddress item)
		{
			return item.ID.ToString();
		}

		internal bool IsApartmentIdOne(TerritoryAddressApartment item)
		{
			return HelperMethods.IsInSongGroup(item.ID, 1);
		}

		internal string GetApartmentIdText(TerritoryAddressApartment item)
		{
			return item.ID.ToString();
		}

		internal bool IsApartmentIdTwo(TerritoryAddressApartment item)
		{
			return HelperMethods.IsInSongGroup(item.ID, 2);
		}

		internal string GetApartmentIdTextTwo(TerritoryAddressApartment item)
		{
			return item.ID.ToString();
		}

		internal bool IsApartmentIdThree(TerritoryAddressApartment item)
		{
			return HelperMethods.IsInSongGroup(item.ID, 3);
		}

		internal string GetApartmentIdTextThree(TerritoryAddressApartment item)
		{
			return item.ID.ToString();
		}

		internal string GetTerritoryAssignmentId(TerritoryAssignment item)
		{
			return item.ID.ToString();
		}

		internal string GetTerritoryCampaignId(TerritoryCampaign item)
		{
			return item.ID.ToString();
		}

		internal string GetTerritoryCategoryId(TerritoryCategory item)
		{
			return item.ID.ToString();
		}

		internal string GetTerritoryAreaId(TerritoryArea item)
		{
			return item.ID.ToString();
		}

		internal string GetTerritoryLabelId(TerritoryLabel item)
		{
			return item.ID.ToString();
		}

		internal string GetUserTaskId(UserTask item)
		{
			return item.ID.ToString();
		}

		/// <summary>
		/// Only templates whose Custom flag is true go into the EmailTemplate dictionary.
		/// </summary>
		internal bool IsCustomEmailTemplate(EmailTemplate item)
		{
			return item.Custom;
		}

		internal string GetEmailTemplateId(EmailTemplate item)
		{
			return item.ID.ToString();
		}
	}

	private sealed class ReaderErrorContext
	{
		/// <summary>
		/// Captured when BuildReaderFailure runs; both this and Source must be set before that
		/// call.
		/// </summary>
		public JsonReaderException ReaderError;

		public DataSetterContext Source;

		internal object BuildReaderFailure()
		{
			// Builds a three-part outcome of data type name, the shared resolved message and the
			// captured reader error. It has no token part because DataSetterContext carries none
			// here.
			return new OperationOutcome<string, string, JObject>(Source.DataType.ToString(), StringResolver.GetString(-280912711), DiagnosticLogHelper.CaptureFailure(ReaderError));
		}
	}

	private sealed class ReaderFailureContext
	{
		public JsonReaderException ReaderError;

		public ItemImportContext Context;

		internal object BuildReaderLinqFailure()
		{
			// Same shape as BuildSerializationFailure but for a reader exception. A non-JObject
			// token again gives null for the field rather than an exception.
			return new FailureRecord<string, JToken, string, JObject>(Context.Data.DataType.ToString(), (Context.Token as JObject)?[StringResolver.GetString(-280908659)], StringResolver.GetString(-280912711), DiagnosticLogHelper.CaptureFailure(ReaderError));
		}
	}

	private sealed class ItemFilter<T0> where T0 : IExpiringItem
	{
		/// <summary>
		/// Captured in full as the third value of the lookup record.
		/// </summary>
		public T0 Template;

		/// <summary>
		/// May be null or blank; BuildTemplateLookup picks its message from that and looks up an
		/// empty string in place of null.
		/// </summary>
		public string Key;

		/// <summary>
		/// Must be set, with non-null Templates, before BuildTemplateLookup runs.
		/// </summary>
		public DictionaryHolder<T0> TemplateHolder;

		internal object BuildTemplateLookup()
		{
			IExpiringItem result;
			// The second value is one resolved message when Key is null or whitespace, another
			// otherwise. The last value is the captured stored item if Templates has an entry
			// under Key (or under "" for a null Key), else null. Example: Key "a1" stored gives
			// its capture, while Key "  " gives the blank-key message and looks up "  ".
			return new DiscardResult<string, string, JToken, JToken>(Key, string.IsNullOrWhiteSpace(Key) ? StringResolver.GetString(-280950142) : StringResolver.GetString(-280950095), DiagnosticLogHelper.Capture(Template), TemplateHolder.Templates.TryGetValue(Key ?? string.Empty, out result) ? DiagnosticLogHelper.Capture(result) : null);
		}
	}

	/// <summary>
	/// The records of one shared data type keyed by their ID text, deleted ones included, so that a
	/// sync can compare them with the server's. The numbered territory kinds hold the records of
	/// their ID group; the congregation's single records are keyed by the congregation ID they carry.
	/// </summary>
	public static Dictionary<string, IExpiringItem> GetItemsByKey(DataTypes dataType, CongregationDataViewModel app)
	{
		// Fetched once so every case below draws its method groups from the same instance.
		IdSelectors s = IdSelectors.Instance;
		// Each case builds a fresh dictionary from the app's current collections, so the result is
		// a snapshot. Congregation-level kinds pass their ID through `?.`, so a missing record
		// hands a null ID to Single's check. PublisherReport uses an inline lambda instead of an
		// IdSelectors method. Any DataTypes value not listed falls to the last arm and yields an
		// empty dictionary, not an error.
		return dataType switch
		{
			DataTypes.Congregation => Single(app.Congregation, app.Congregation?.ID),
			DataTypes.CongregationApp => Single(app.CongregationApp, app.CongregationApp?.ID),
			DataTypes.CongregationSchedule => Single(app.CongregationSchedule, app.CongregationSchedule?.ID),
			DataTypes.CongregationTerritory => Single(app.CongregationTerritory, app.CongregationTerritory?.ID),
			DataTypes.CongregationAnnouncement => Keyed(app.CongregationAnnouncements, s.GetAnnouncementId),
			DataTypes.CongregationDocument => Keyed(app.CongregationDocuments, s.GetDocumentId),
			DataTypes.CongregationEvent => Keyed(app.CongregationEvents, s.GetEventId),
			DataTypes.CongregationFieldServiceReport => Keyed(app.CongregationFieldServiceReports, s.GetFieldServiceReportId),
			DataTypes.FieldServiceGroup => Keyed(app.FieldServiceGroups, s.GetFieldServiceGroupId),
			DataTypes.OtherGroup => Keyed(app.OtherGroups, s.GetOtherGroupId),
			DataTypes.Family => Keyed(app.Families, s.GetFamilyId),
			DataTypes.Circuit => Keyed(app.Circuits, s.GetCircuitId),
			DataTypes.PublicSpeakerCongregation => Keyed(app.PublicSpeakerCongregations, s.GetPublicSpeakerCongregationId),
			DataTypes.PublicSpeaker => Keyed(app.PublicSpeakers, s.GetPersonId),
			DataTypes.PublicSpeakerRequest => Keyed(app.PublicSpeakerRequests, s.GetPublicSpeakerRequestId),
			DataTypes.MeetingAttendanceRecord => Keyed(app.MeetingAttendanceRecords, s.GetAttendanceRecordId),
			DataTypes.LiteratureRequest => Keyed(app.LiteratureRequests, s.GetLiteratureRequestId),
			DataTypes.LiteratureItem => Keyed(app.LiteratureItems.Where(s.IsNotInbuiltLiterature), s.GetLiteratureItemId),
			DataTypes.Person => Keyed(app.Persons, s.GetPersonIdText),
			DataTypes.AwayPeriod => Keyed(app.AwayPeriods, s.GetAwayPeriodId),
			DataTypes.EmergencyContact => Keyed(app.EmergencyContacts, s.GetEmergencyContactId),
			DataTypes.PublisherReport => Keyed(app.PublisherReports, report => report.ID.ToString()),
			DataTypes.CLMSchedule => Keyed(app.CLMSchedules, s.GetCLMScheduleId),
			DataTypes.CLMAssignment => Keyed(app.CLMAssignments, s.GetCLMAssignmentId),
			DataTypes.LocalNeed => Keyed(app.LocalNeeds, s.GetLocalNeedId),
			DataTypes.WeekendMeetingSchedule => Keyed(app.WeekendMeetingSchedules, s.GetWeekendMeetingScheduleId),
			DataTypes.AssignmentPublicTalk => Keyed(app.Assignments.Where(s.IsAssignmentTypeOne), s.GetAssignmentIdOne),
			DataTypes.AssignmentWeekend => Keyed(app.Assignments.Where(s.IsAssignmentTypeTwo), s.GetAssignmentIdTwo),
			DataTypes.AssignmentFieldService => Keyed(app.Assignments.Where(s.IsAssignmentTypeThree), s.GetAssignmentIdThree),
			DataTypes.Duty => Keyed(app.Duties, s.GetDutyId),
			DataTypes.FieldServiceLocation => Keyed(app.FieldServiceLocations, s.GetFieldServiceLocationId),
			DataTypes.FieldServiceMeeting => Keyed(app.FieldServiceMeetings, s.GetFieldServiceMeetingId),
			DataTypes.FieldServiceTemplate => Keyed(app.FieldServiceTemplates, s.GetFieldServiceTemplateId),
			DataTypes.PublicWitnessingLocation => Keyed(app.PublicWitnessingLocations, s.GetPublicWitnessingLocationId),
			DataTypes.PublicWitnessingReservation => Keyed(app.PublicWitnessingReservations, s.GetPublicWitnessingReservationId),
			DataTypes.PublicWitnessingTemplate => Keyed(app.PublicWitnessingTemplates, s.GetPublicWitnessingTemplateId),
			DataTypes.MaintenanceTaskCategory => Keyed(app.MaintenanceTaskCategories, s.GetMaintenanceTaskCategoryId),
			DataTypes.MaintenanceTask => Keyed(app.MaintenanceTasks, s.GetMaintenanceTaskId),
			DataTypes.COVisitActivity => Keyed(app.COVisitActivities, s.GetCOVisitActivityId),
			DataTypes.Schedule => Keyed(app.Schedules, s.GetScheduleId),
			DataTypes.Role => Keyed(app.Roles, s.GetRoleId),
			DataTypes.Territory => Keyed(app.Territories, s.GetTerritoryId),
			DataTypes.TerritoryAddress => Keyed(app.TerritoryAddresses, s.GetTerritoryAddressId),
			DataTypes.TerritoryAddressApartment => Keyed(app.TerritoryAddressApartments, s.GetTerritoryAddressApartmentId),
			DataTypes.Territory1 => Keyed(app.Territories.Where(s.IsTerritoryIdOne), s.GetTerritoryIdText),
			DataTypes.Territory2 => Keyed(app.Territories.Where(s.IsTerritoryIdTwo), s.GetTerritoryIdTextTwo),
			DataTypes.Territory3 => Keyed(app.Territories.Where(s.IsTerritoryIdThree), s.GetTerritoryIdTextThree),
			DataTypes.TerritoryAddress1 => Keyed(app.TerritoryAddresses.Where(s.IsTerritoryAddressIdOne), s.GetTerritoryAddressIdText),
			DataTypes.TerritoryAddress2 => Keyed(app.TerritoryAddresses.Where(s.IsTerritoryAddressIdTwo), s.GetTerritoryAddressIdTextTwo),
			DataTypes.TerritoryAddress3 => Keyed(app.TerritoryAddresses.Where(s.IsTerritoryAddressIdThree), s.GetTerritoryAddressIdTextThree),
			DataTypes.TerritoryAddressApartment1 => Keyed(app.TerritoryAddressApartments.Where(s.IsApartmentIdOne), s.GetApartmentIdText),
			DataTypes.TerritoryAddressApartment2 => Keyed(app.TerritoryAddressApartments.Where(s.IsApartmentIdTwo), s.GetApartmentIdTextTwo),
			DataTypes.TerritoryAddressApartment3 => Keyed(app.TerritoryAddressApartments.Where(s.IsApartmentIdThree), s.GetApartmentIdTextThree),
			DataTypes.TerritoryAssignment => Keyed(app.TerritoryAssignments, s.GetTerritoryAssignmentId),
			DataTypes.TerritoryCampaign => Keyed(app.TerritoryCampaigns, s.GetTerritoryCampaignId),
			DataTypes.TerritoryCategory => Keyed(app.TerritoryCategories, s.GetTerritoryCategoryId),
			DataTypes.TerritoryArea => Keyed(app.TerritoryAreas, s.GetTerritoryAreaId),
			DataTypes.TerritoryLabel => Keyed(app.TerritoryLabels, s.GetTerritoryLabelId),
			DataTypes.UserTask => Keyed(app.TasksUser, s.GetUserTaskId),
			DataTypes.EmailTemplate => Keyed(app.EmailTemplates.Where(s.IsCustomEmailTemplate), s.GetEmailTemplateId),
			_ => new Dictionary<string, IExpiringItem>()
		};
	}

	// A single record is shared only under a valid congregation ID, which the receiving side checks.
	private static Dictionary<string, IExpiringItem> Single(IExpiringItem item, string id) =>
		HelperMethods.IsValidCongregationId(id) ? new Dictionary<string, IExpiringItem> { { id, item } } : new Dictionary<string, IExpiringItem>();

	// A later record with an ID already seen takes its place.
	private static Dictionary<string, IExpiringItem> Keyed<T>(IEnumerable<T> items, Func<T, string> key) where T : IExpiringItem
	{
		// New per call; an empty source collection gives an empty dictionary.
		Dictionary<string, IExpiringItem> byKey = new Dictionary<string, IExpiringItem>();
		foreach (T item in items)
		{
			// Written through the indexer, not Add, which is what lets a repeated key overwrite.
			// Example: IDs "7", "9", "7" leave two entries, with "7" holding the third record. A
			// null key from the selector would still throw ArgumentNullException.
			byKey[key(item)] = item;
		}
		return byKey;
	}
}
