/*
 * Declares public static delegate slots shaped as predicates, key selectors, element-to-value
 * selectors and factories over the congregation model types, together with one shared instance
 * whose small methods can fill those slots. Most methods read one or two properties of their
 * argument and return a bool or a string. The four CreateLookupKey methods instead take no
 * argument and build a wrapped string value. None of the fields gets a value in this part of the
 * class, so until something assigns them each holds null, and invoking an unassigned one throws
 * NullReferenceException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

public sealed partial class CongregationDataViewModel : MicroMvvm.ObservableObject
{
  [Serializable]
  private sealed partial class DelegateCache
  {
    /// <summary>
    /// These four parameterless Func&lt;object&gt; slots have the same shape as CreateLookupKey1
    /// through CreateLookupKey4, so a method group such as Instance.CreateLookupKey1 converts to
    /// one of them directly.
    /// </summary>
    public static Func<object> LookupFactoryOne;
    public static Func<object> LookupFactoryTwo;
    public static Func<object> LookupFactoryThree;
    public static Func<object> LookupFactoryFour;
    /// <summary>
    /// Bool slots keep or drop an element and int slots yield a key per element.
    /// AnnouncementActiveFilter matches the signature of IsAnnouncementActive, so that method can
    /// be bound here.
    /// </summary>
    public static Func<CongregationAnnouncement, bool> AnnouncementActiveFilter;
    public static Func<CongregationAnnouncement, int> AnnouncementIdSelector;
    public static Func<CongregationDocument, bool> DocumentActiveFilter;
    public static Func<CongregationDocument, int> DocumentIdSelector;
    public static Func<CongregationEvent, bool> EventActiveFilter;
    /// <summary>
    /// A DateTime selector used as an ordering key compares by tick value. Two reports with equal
    /// dates keep their relative order under OrderBy because that sort is stable.
    /// </summary>
    public static Func<CongregationFieldServiceReport, DateTime> FieldServiceReportDateSelector;
    public static Func<FieldServiceGroup, bool> FieldServiceGroupActiveFilter;
    public static Func<FieldServiceGroup, string> FieldServiceGroupNameSelector;
    /// <summary>
    /// Three filter and name-selector pairs for OtherGroup line up with IsOtherGroupLanguage,
    /// IsMidweekLanguageGroup and IsWeekendLanguageGroup, each paired with a string selector of the
    /// GetOtherGroupName shape.
    /// </summary>
    public static Func<OtherGroup, bool> OtherGroupLanguageFilter;
    public static Func<OtherGroup, bool> OtherGroupLanguageOnlyFilter;
    public static Func<OtherGroup, string> OtherGroupNameSelector;
    public static Func<OtherGroup, bool> OtherGroupMidweekFilter;
    public static Func<OtherGroup, string> OtherGroupMidweekNameSelector;
    public static Func<OtherGroup, bool> OtherGroupWeekendFilter;
    public static Func<OtherGroup, string> OtherGroupWeekendNameSelector;
    public static Func<OtherGroup, bool> OtherGroupActiveFilter;
    public static Func<OtherGroup, string> OtherGroupSortNameSelector;
    public static Func<Family, bool> FamilyActiveFilter;
    public static Func<Family, string> FamilyNameSelector;
    /// <summary>
    /// The Circuit filter and name pair matches IsCircuitActive and GetCircuitName. The secondary
    /// pair has the same shapes and can hold a second predicate and key without replacing the
    /// first.
    /// </summary>
    public static Func<Circuit, bool> CircuitActiveFilter;
    public static Func<Circuit, string> CircuitNameSelector;
    public static Func<Circuit, bool> CircuitSecondaryFilter;
    public static Func<Circuit, string> CircuitSecondaryNameSelector;
    /// <summary>
    /// SpeakerCongregationCircuitFilter has the shape of IsSpeakerInCircuit. That method compares
    /// against a string that is resolved again on every call.
    /// </summary>
    public static Func<PublicSpeakerCongregation, bool> SpeakerCongregationFilter;
    public static Func<PublicSpeakerCongregation, string> SpeakerCongregationNameSelector;
    public static Func<PublicSpeakerCongregation, bool> SpeakerCongregationCircuitFilter;
    public static Func<PublicSpeakerCongregation, string> SpeakerCongregationCircuitNameSelector;
    /// <summary>
    /// The Person filter slots fit IsPersonActive and IsPersonActiveForList, and the string slots
    /// fit GetPersonReverseName and GetPersonName. Pairing a reverse-name key with a full-name
    /// display value sorts by surname while showing the normal order.
    /// </summary>
    public static Func<Person, bool> PersonActiveFilter;
    public static Func<Person, string> PersonReverseNameSelector;
    public static Func<Person, bool> PersonActiveSortFilter;
    public static Func<Person, string> PersonFullNameSelector;
    public static Func<PublicSpeakerRequest, bool> SpeakerRequestActiveFilter;
    public static Func<LiteratureItem, bool> LiteratureItemFilter;
    public static Func<LiteratureRequest, bool> LiteratureRequestActiveFilter;
    /// <summary>
    /// PersonFilter1 through PersonFilter112 only promise a Func&lt;Person, bool&gt;. Their numbers
    /// say nothing about which test each holds, so read the assignment before relying on one.
    /// </summary>
    public static Func<Person, bool> PersonFilter1;
    public static Func<Person, string> PersonSortNameSelector;
    public static Func<Person, bool> PersonFilter2;
    public static Func<Person, string> PersonDisplayNameSelector;
    public static Func<Person, bool> PersonFilter3;
    public static Func<Person, bool> PersonFilter4;
    public static Func<Person, bool> PersonFilter5;
    public static Func<Person, bool> PersonFilter6;
    public static Func<Person, bool> PersonFilter7;
    public static Func<Person, bool> PersonFilter8;
    public static Func<Person, bool> PersonFilter9;
    public static Func<Person, bool> PersonFilter10;
    public static Func<Person, bool> PersonFilter11;
    public static Func<Person, bool> PersonFilter12;
    public static Func<Person, bool> PersonFilter13;
    public static Func<Person, bool> PersonFilter14;
    public static Func<Person, bool> PersonFilter15;
    public static Func<Person, bool> PersonFilter16;
    public static Func<Person, bool> PersonFilter17;
    public static Func<Person, bool> PersonFilter18;
    public static Func<Person, bool> PersonFilter19;
    public static Func<Person, bool> PersonFilter20;
    public static Func<Person, bool> PersonFilter21;
    public static Func<Person, bool> PersonFilter22;
    public static Func<Person, bool> PersonFilter23;
    public static Func<Person, bool> PersonFilter24;
    public static Func<Person, bool> PersonFilter25;
    public static Func<Person, bool> PersonFilter26;
    public static Func<Person, bool> PersonFilter27;
    public static Func<Person, bool> PersonFilter28;
    public static Func<Person, bool> PersonFilter29;
    public static Func<Person, bool> PersonFilter30;
    public static Func<Person, bool> PersonFilter31;
    public static Func<Person, bool> PersonFilter32;
    public static Func<Person, bool> PersonFilter33;
    public static Func<Person, bool> PersonFilter34;
    public static Func<Person, bool> PersonFilter35;
    public static Func<Person, bool> PersonFilter36;
    public static Func<Person, bool> PersonFilter37;
    public static Func<Person, bool> PersonFilter38;
    public static Func<Person, bool> PersonFilter39;
    public static Func<Person, bool> PersonFilter40;
    public static Func<Person, bool> PersonFilter41;
    public static Func<Person, bool> PersonFilter42;
    public static Func<Person, bool> PersonFilter43;
    public static Func<Person, bool> PersonFilter44;
    public static Func<Person, bool> PersonFilter45;
    public static Func<Person, bool> PersonFilter46;
    public static Func<Person, bool> PersonFilter47;
    public static Func<Person, bool> PersonFilter48;
    public static Func<Person, bool> PersonFilter49;
    public static Func<Person, bool> PersonFilter50;
    public static Func<Person, bool> PersonFilter51;
    public static Func<Person, bool> PersonFilter52;
    public static Func<Person, bool> PersonFilter53;
    public static Func<Person, bool> PersonFilter54;
    public static Func<Person, bool> PersonFilter55;
    public static Func<Person, bool> PersonFilter56;
    public static Func<Person, bool> PersonFilter57;
    public static Func<Person, bool> PersonFilter58;
    public static Func<Person, bool> PersonFilter59;
    public static Func<Person, bool> PersonFilter60;
    public static Func<Person, bool> PersonFilter61;
    public static Func<Person, bool> PersonFilter62;
    public static Func<Person, bool> PersonFilter63;
    public static Func<Person, bool> PersonFilter64;
    public static Func<Person, bool> PersonFilter65;
    public static Func<Person, bool> PersonFilter66;
    public static Func<Person, bool> PersonFilter67;
    public static Func<Person, bool> PersonFilter68;
    public static Func<Person, bool> PersonFilter69;
    public static Func<Person, bool> PersonFilter70;
    public static Func<Person, bool> PersonFilter71;
    public static Func<Person, bool> PersonFilter72;
    public static Func<Person, bool> PersonFilter73;
    public static Func<Person, bool> PersonFilter74;
    public static Func<Person, bool> PersonFilter75;
    public static Func<Person, bool> PersonFilter76;
    public static Func<Person, bool> PersonFilter77;
    public static Func<Person, bool> PersonFilter78;
    public static Func<Person, bool> PersonFilter79;
    public static Func<Person, bool> PersonFilter80;
    public static Func<Person, bool> PersonFilter81;
    public static Func<Person, bool> PersonFilter82;
    public static Func<Person, bool> PersonFilter83;
    public static Func<Person, bool> PersonFilter84;
    public static Func<Person, bool> PersonFilter85;
    public static Func<Person, bool> PersonFilter86;
    public static Func<Person, bool> PersonFilter87;
    public static Func<Person, bool> PersonFilter88;
    public static Func<Person, bool> PersonFilter89;
    public static Func<Person, bool> PersonFilter90;
    public static Func<Person, bool> PersonFilter91;
    public static Func<Person, bool> PersonFilter92;
    public static Func<Person, bool> PersonFilter93;
    public static Func<Person, bool> PersonFilter94;
    public static Func<Person, bool> PersonFilter95;
    public static Func<Person, bool> PersonFilter96;
    public static Func<Person, bool> PersonFilter97;
    public static Func<Person, bool> PersonFilter98;
    public static Func<Person, bool> PersonFilter99;
    public static Func<Person, bool> PersonFilter100;
    public static Func<Person, bool> PersonFilter101;
    public static Func<Person, bool> PersonFilter102;
    public static Func<Person, bool> PersonFilter103;
    public static Func<Person, bool> PersonFilter104;
    public static Func<Person, bool> PersonFilter105;
    public static Func<Person, bool> PersonFilter106;
    public static Func<Person, bool> PersonFilter107;
    public static Func<Person, bool> PersonFilter108;
    public static Func<Person, bool> PersonFilter109;
    public static Func<Person, bool> PersonFilter110;
    public static Func<Person, bool> PersonFilter111;
    public static Func<Person, bool> PersonFilter112;
    /// <summary>
    /// Start and end selectors are separate slots, so a caller can order by start and then by end
    /// through ThenBy without writing a combined key.
    /// </summary>
    public static Func<AwayPeriod, bool> AwayPeriodActiveFilter;
    public static Func<AwayPeriod, DateTime> AwayPeriodStartSelector;
    public static Func<AwayPeriod, DateTime> AwayPeriodEndSelector;
    public static Func<EmergencyContact, bool> EmergencyContactActiveFilter;
    public static Func<PublisherReport, bool> PublisherReportFilter;
    public static Func<CLMSchedule, bool> CLMScheduleFilter;
    public static Func<CLMAssignment, bool> CLMAssignmentFilter;
    /// <summary>
    /// This selector returns DateTime?. With the default comparer a null date orders before every
    /// real date in ascending order, so undated assignments come first.
    /// </summary>
    public static Func<CLMAssignment, DateTime?> CLMAssignmentDateSelector;
    public static Func<LocalNeed, bool> LocalNeedFilter;
    public static Func<OtherGroup, bool> OtherGroupSecondaryFilter;
    /// <summary>
    /// AssignmentFilter1 through AssignmentFilter7 are unlabelled Assignment predicates. Only their
    /// assigned body tells what each one keeps.
    /// </summary>
    public static Func<Assignment, bool> AssignmentFilter1;
    public static Func<Assignment, bool> AssignmentFilter2;
    public static Func<Assignment, bool> AssignmentFilter3;
    public static Func<Assignment, bool> AssignmentFilter4;
    public static Func<Assignment, bool> AssignmentFilter5;
    public static Func<Assignment, bool> AssignmentFilter6;
    public static Func<Assignment, bool> AssignmentFilter7;
    public static Func<Assignment, DateTime> AssignmentDateSelector;
    /// <summary>
    /// Int-returning Person selectors fit Sum, Max or OrderBy. With Sum, a total past int.MaxValue
    /// throws OverflowException, because Enumerable.Sum over int runs in a checked context.
    /// </summary>
    public static Func<Person, int> PersonCountSelector1;
    public static Func<Duty, bool> DutyFilter1;
    public static Func<Person, int> PersonCountSelector2;
    public static Func<Person, int> PersonCountSelector3;
    /// <summary>
    /// Each FieldServiceLocation, FieldServiceMeeting and PublicWitnessing slot is a plain
    /// predicate. The same types get further predicates in the two parallel blocks below.
    /// </summary>
    public static Func<FieldServiceLocation, bool> FieldServiceLocationFilter1;
    public static Func<FieldServiceLocation, bool> FieldServiceLocationFilter2;
    public static Func<FieldServiceLocation, string> FieldServiceLocationNameSelector;
    public static Func<FieldServiceMeeting, bool> FieldServiceMeetingFilter1;
    public static Func<FieldServiceTemplate, bool> FieldServiceTemplateFilter;
    public static Func<PublicWitnessingLocation, bool> PublicWitnessingLocationFilter1;
    public static Func<PublicWitnessingReservation, bool> PublicWitnessingReservationFilter1;
    public static Func<PublicWitnessingTemplate, bool> PublicWitnessingTemplateFilter;
    public static Func<MaintenanceTaskCategory, bool> MaintenanceTaskCategoryFilter;
    public static Func<MaintenanceTaskCategory, string> MaintenanceTaskCategoryNameSelector;
    public static Func<MaintenanceTask, bool> MaintenanceTaskFilter1;
    public static Func<MaintenanceTask, string> MaintenanceTaskNameSelector;
    public static Func<COVisitActivity, bool> COVisitActivityFilter1;
    public static Func<Schedule, bool> ScheduleFilter1;
    public static Func<Schedule, string> ScheduleNameSelector;
    public static Func<Schedule, bool> ScheduleFilter2;
    public static Func<Role, bool> RoleFilter1;
    public static Func<Role, int> RoleCountSelector;
    public static Func<Territory, bool> TerritoryFilter1;
    public static Func<Territory, bool> TerritoryFilter2;
    public static Func<Territory, int> TerritoryCountSelector;
    public static Func<Territory, string> TerritoryNameSelector;
    public static Func<TerritoryAssignment, bool> TerritoryAssignmentFilter1;
    public static Func<TerritoryAssignment, int> TerritoryAssignmentCountSelector;
    public static Func<Territory, bool> TerritoryFilter3;
    /// <summary>
    /// The selector returns object, so a value-type key is boxed. Ordering or grouping on it then
    /// uses the boxed value's own Equals and comparison.
    /// </summary>
    public static Func<Territory, object> TerritoryObjectSelector;
    public static Func<TerritoryAssignment, bool> TerritoryAssignmentFilter2;
    /// <summary>
    /// Five nullable-date selectors over TerritoryAssignment let different orderings, for example
    /// by one date and then another, use separate keys. A null in any of them sorts first in
    /// ascending order.
    /// </summary>
    public static Func<TerritoryAssignment, DateTime?> TerritoryAssignmentDateSelector1;
    public static Func<TerritoryAssignment, bool> TerritoryAssignmentFilter3;
    public static Func<TerritoryAssignment, DateTime?> TerritoryAssignmentDateSelector2;
    public static Func<TerritoryAssignment, DateTime?> TerritoryAssignmentDateSelector3;
    public static Func<TerritoryAssignment, DateTime?> TerritoryAssignmentDateSelector4;
    public static Func<TerritoryAddress, bool> TerritoryAddressFilter1;
    /// <summary>
    /// A Func&lt;string, int, TResult&gt; has the shape of the indexed Enumerable.Select overload,
    /// where the int is the element's zero-based position. It can also serve as any two-argument
    /// factory.
    /// </summary>
    public static Func<string, int, LabeledStatus<string, int>> BoxedTupleFactory1;
    /// <summary>
    /// The filter, count and name slots read back a LabeledStatus&lt;string, int&gt; built by
    /// BoxedTupleFactory1. The second set below mirrors them for BoxedTupleFactory2.
    /// </summary>
    public static Func<LabeledStatus<string, int>, bool> BoxedTupleFilter1;
    public static Func<LabeledStatus<string, int>, int> BoxedTupleCountSelector1;
    public static Func<LabeledStatus<string, int>, string> BoxedTupleNameSelector1;
    public static Func<string, int, LabeledStatus<string, int>> BoxedTupleFactory2;
    public static Func<LabeledStatus<string, int>, bool> BoxedTupleFilter2;
    public static Func<LabeledStatus<string, int>, int> BoxedTupleCountSelector2;
    public static Func<LabeledStatus<string, int>, string> BoxedTupleNameSelector2;
    /// <summary>
    /// Like TerritoryObjectSelector, these selectors return object, so the same boxing and
    /// comparison rules apply to address and apartment keys.
    /// </summary>
    public static Func<TerritoryAddress, object> TerritoryAddressObjectSelector;
    public static Func<TerritoryAddressApartment, bool> TerritoryAddressApartmentFilter1;
    public static Func<TerritoryAddressApartment, object> TerritoryAddressApartmentObjectSelector;
    public static Func<TerritoryAssignment, bool> TerritoryAssignmentFilter4;
    public static Func<TerritoryAssignment, bool> TerritoryAssignmentFilter5;
    public static Func<TerritoryAssignment, DateTime?> TerritoryAssignmentDateSelector5;
    public static Func<TerritoryCampaign, bool> TerritoryCampaignFilter1;
    public static Func<TerritoryCampaign, DateTime> TerritoryCampaignDateSelector;
    public static Func<TerritoryCampaign, bool> TerritoryCampaignFilter2;
    public static Func<TerritoryCategory, bool> TerritoryCategoryFilter;
    public static Func<TerritoryCategory, string> TerritoryCategoryNameSelector;
    public static Func<TerritoryArea, bool> TerritoryAreaFilter1;
    public static Func<TerritoryArea, string> TerritoryAreaNameSelector1;
    public static Func<TerritoryArea, bool> TerritoryAreaFilter2;
    public static Func<TerritoryArea, string> TerritoryAreaNameSelector2;
    public static Func<TerritoryLabel, bool> TerritoryLabelFilter;
    /// <summary>
    /// UserTask has three predicates and one DateTime key. TaskAutomatic and EmailTemplate pair
    /// predicates with int selectors of the same filter-then-key form.
    /// </summary>
    public static Func<UserTask, bool> UserTaskFilter1;
    public static Func<UserTask, bool> UserTaskFilter2;
    public static Func<UserTask, DateTime> UserTaskDateSelector;
    public static Func<UserTask, bool> UserTaskFilter3;
    public static Func<TaskAutomatic, bool> TaskAutomaticFilter;
    public static Func<TaskAutomatic, int> TaskAutomaticCountSelector;
    public static Func<EmailTemplate, bool> EmailTemplateFilter1;
    public static Func<EmailTemplate, int> EmailTemplateCountSelector;
    public static Func<EmailTemplate, bool> EmailTemplateFilter2;
    public static Func<EmailTemplate, bool> EmailTemplateFilter3;
    public static Func<Device, bool> DeviceFilter;
    public static Func<Device, string> DeviceNameSelector;
    /// <summary>
    /// This slot takes a whole IGrouping&lt;string, Device&gt; and returns a single Device, which
    /// fits reducing each group from GroupBy to one representative, such as its first element.
    /// </summary>
    public static Func<IGrouping<string, Device>, Device> DeviceGroupSelector;
    public static Func<Outline, int> OutlineCountSelector;
    public static Func<LanguageInfo, bool> ListEntryFilter1;
    /// <summary>
    /// Paired int-key and string-value selectors over KeyValuePair&lt;int, string&gt; fit
    /// ToDictionary. Used there, a repeated key throws ArgumentException.
    /// </summary>
    public static Func<KeyValuePair<int, string>, int> KeyValueIntSelector;
    public static Func<KeyValuePair<int, string>, string> KeyValueStringSelector;
    /// <summary>
    /// KeyValueFilter1 through KeyValueFilter13 and the six string selectors share one element
    /// type. They are numbered, not labelled, so which entry each keeps is decided only by the
    /// assigned body.
    /// </summary>
    public static Func<KeyValuePair<string, string>, bool> KeyValueFilter1;
    public static Func<KeyValuePair<string, string>, bool> KeyValueFilter2;
    public static Func<KeyValuePair<string, string>, bool> KeyValueFilter3;
    public static Func<KeyValuePair<string, string>, bool> KeyValueFilter4;
    public static Func<KeyValuePair<string, string>, bool> KeyValueFilter5;
    public static Func<KeyValuePair<string, string>, bool> KeyValueFilter6;
    public static Func<KeyValuePair<string, string>, string> KeyValueStringSelector1;
    public static Func<KeyValuePair<string, string>, string> KeyValueStringSelector2;
    public static Func<KeyValuePair<string, string>, string> KeyValueStringSelector3;
    public static Func<KeyValuePair<string, string>, bool> KeyValueFilter7;
    public static Func<KeyValuePair<string, string>, bool> KeyValueFilter8;
    public static Func<KeyValuePair<string, string>, bool> KeyValueFilter9;
    public static Func<KeyValuePair<string, string>, bool> KeyValueFilter10;
    public static Func<KeyValuePair<string, string>, bool> KeyValueFilter11;
    public static Func<KeyValuePair<string, string>, bool> KeyValueFilter12;
    public static Func<KeyValuePair<string, string>, bool> KeyValueFilter13;
    public static Func<KeyValuePair<string, string>, string> KeyValueStringSelector4;
    public static Func<KeyValuePair<string, string>, string> KeyValueStringSelector5;
    public static Func<KeyValuePair<string, string>, string> KeyValueStringSelector6;
    /// <summary>
    /// Only a string is read from each RegionInfo2, which fits it as an ordering key or display
    /// text.
    /// </summary>
    public static Func<RegionInfo2, string> NamedItemNameSelector;
    public static Func<LanguageInfo, bool> ListEntryFilter2;
    public static Func<LanguageInfo, bool> ListEntryFilter3;
    /// <summary>
    /// The five ServerEndpoint predicates and the five ServerEnvironment predicates below are
    /// numbered slots of one shape. A caller can narrow candidates step by step by chaining Where
    /// with them.
    /// </summary>
    public static Func<ServerEndpoint, bool> CandidateFilter1;
    public static Func<ServerEndpoint, bool> CandidateFilter2;
    public static Func<ServerEndpoint, bool> CandidateFilter3;
    public static Func<ServerEndpoint, bool> CandidateFilter4;
    public static Func<ServerEndpoint, bool> CandidateFilter5;
    public static Func<SharedPerson, bool> SharedPersonFilter;
    public static Func<Person, bool> PersonFilter113;
    /// <summary>
    /// Two int selectors over SharingDataChangeSource can key the same sequence in two ways, for
    /// example grouping by one and ordering by the other.
    /// </summary>
    public static Func<SharingDataChangeSource, int> SharingSourceSelector1;
    public static Func<SharingDataChangeSource, int> SharingSourceSelector2;
    public static Func<ServerEnvironment, bool> SharingEntryFilter1;
    public static Func<ServerEnvironment, bool> SharingEntryFilter2;
    public static Func<ServerEnvironment, bool> SharingEntryFilter3;
    public static Func<ServerEnvironment, bool> SharingEntryFilter4;
    public static Func<ServerEnvironment, bool> SharingEntryFilter5;
    /// <summary>
    /// This block of 35 predicate slots lists the same entity types in the same order as the block
    /// that starts at AnnouncementActiveFilter3, with two slots each for Person and Assignment.
    /// Keep both blocks aligned when adding a type.
    /// </summary>
    public static Func<CongregationAnnouncement, bool> AnnouncementActiveFilter2;
    public static Func<CongregationDocument, bool> DocumentActiveFilter2;
    public static Func<CongregationEvent, bool> EventActiveFilter2;
    public static Func<FieldServiceGroup, bool> FieldServiceGroupActiveFilter2;
    public static Func<OtherGroup, bool> OtherGroupActiveFilter2;
    public static Func<Family, bool> FamilyActiveFilter2;
    public static Func<PublicSpeakerCongregation, bool> SpeakerCongregationFilter2;
    public static Func<Person, bool> PersonFilter114;
    public static Func<Person, bool> PersonFilter115;
    public static Func<AwayPeriod, bool> AwayPeriodActiveFilter2;
    public static Func<EmergencyContact, bool> EmergencyContactActiveFilter2;
    public static Func<PublisherReport, bool> PublisherReportFilter2;
    public static Func<CLMAssignment, bool> CLMAssignmentFilter2;
    public static Func<CLMSchedule, bool> CLMScheduleFilter2;
    public static Func<LocalNeed, bool> LocalNeedFilter2;
    public static Func<WeekendMeetingSchedule, bool> WeekendMeetingScheduleFilter1;
    public static Func<Assignment, bool> AssignmentFilter8;
    public static Func<Assignment, bool> AssignmentFilter9;
    public static Func<FieldServiceMeeting, bool> FieldServiceMeetingFilter2;
    public static Func<FieldServiceLocation, bool> FieldServiceLocationFilter3;
    public static Func<PublicWitnessingLocation, bool> PublicWitnessingLocationFilter2;
    public static Func<PublicWitnessingReservation, bool> PublicWitnessingReservationFilter2;
    public static Func<Duty, bool> DutyFilter2;
    public static Func<MaintenanceTask, bool> MaintenanceTaskFilter2;
    public static Func<Schedule, bool> ScheduleFilter3;
    public static Func<Role, bool> RoleFilter2;
    public static Func<COVisitActivity, bool> COVisitActivityFilter2;
    public static Func<Territory, bool> TerritoryFilter4;
    public static Func<TerritoryAddress, bool> TerritoryAddressFilter2;
    public static Func<TerritoryAddressApartment, bool> TerritoryAddressApartmentFilter2;
    public static Func<TerritoryAssignment, bool> TerritoryAssignmentFilter6;
    public static Func<TerritoryCategory, bool> TerritoryCategoryFilter2;
    public static Func<TerritoryArea, bool> TerritoryAreaFilter3;
    public static Func<TerritoryLabel, bool> TerritoryLabelFilter2;
    public static Func<TerritoryCampaign, bool> TerritoryCampaignFilter3;
    /// <summary>
    /// The third set of per-type predicates matches the previous block slot for slot. Each type can
    /// therefore hold three independent filters without one assignment overwriting another.
    /// </summary>
    public static Func<CongregationAnnouncement, bool> AnnouncementActiveFilter3;
    public static Func<CongregationDocument, bool> DocumentActiveFilter3;
    public static Func<CongregationEvent, bool> EventActiveFilter3;
    public static Func<FieldServiceGroup, bool> FieldServiceGroupActiveFilter3;
    public static Func<OtherGroup, bool> OtherGroupActiveFilter3;
    public static Func<Family, bool> FamilyActiveFilter3;
    public static Func<PublicSpeakerCongregation, bool> SpeakerCongregationFilter3;
    public static Func<Person, bool> PersonFilter116;
    public static Func<Person, bool> PersonFilter117;
    public static Func<AwayPeriod, bool> AwayPeriodActiveFilter3;
    public static Func<EmergencyContact, bool> EmergencyContactActiveFilter3;
    public static Func<PublisherReport, bool> PublisherReportFilter3;
    public static Func<CLMAssignment, bool> CLMAssignmentFilter3;
    public static Func<CLMSchedule, bool> CLMScheduleFilter3;
    public static Func<LocalNeed, bool> LocalNeedFilter3;
    public static Func<WeekendMeetingSchedule, bool> WeekendMeetingScheduleFilter2;
    public static Func<Assignment, bool> AssignmentFilter10;
    public static Func<Assignment, bool> AssignmentFilter11;
    public static Func<FieldServiceMeeting, bool> FieldServiceMeetingFilter3;
    public static Func<FieldServiceLocation, bool> FieldServiceLocationFilter4;
    public static Func<PublicWitnessingLocation, bool> PublicWitnessingLocationFilter3;
    public static Func<PublicWitnessingReservation, bool> PublicWitnessingReservationFilter3;
    public static Func<Duty, bool> DutyFilter3;
    public static Func<MaintenanceTask, bool> MaintenanceTaskFilter3;
    public static Func<Schedule, bool> ScheduleFilter4;
    public static Func<Role, bool> RoleFilter3;
    public static Func<COVisitActivity, bool> COVisitActivityFilter3;
    public static Func<Territory, bool> TerritoryFilter5;
    public static Func<TerritoryAddress, bool> TerritoryAddressFilter3;
    public static Func<TerritoryAddressApartment, bool> TerritoryAddressApartmentFilter3;
    public static Func<TerritoryAssignment, bool> TerritoryAssignmentFilter7;
    public static Func<TerritoryCategory, bool> TerritoryCategoryFilter3;
    public static Func<TerritoryArea, bool> TerritoryAreaFilter4;
    public static Func<TerritoryLabel, bool> TerritoryLabelFilter3;
    public static Func<TerritoryCampaign, bool> TerritoryCampaignFilter4;
    /// <summary>
    /// These last two predicates are separate from SpeakerRequestActiveFilter and
    /// LiteratureItemFilter, so assigning one leaves the earlier slot as it was.
    /// </summary>
    public static Func<PublicSpeakerRequest, bool> PublicSpeakerRequestFilter;
    public static Func<LiteratureItem, bool> LiteratureItemFilter2;

    /// <summary>
    /// Built once during type initialization and never replaced, because the field is readonly. The
    /// methods below are instance methods, so delegates made from them are bound to this object.
    /// </summary>
    public static readonly DelegateCache Instance = new DelegateCache();

    /// <summary>
    /// Each call allocates a new FailureResult&lt;string&gt; around a string fetched from
    /// StringResolver and wraps it in FailureResult2. The result is typed object, so a caller must
    /// cast it back to use it.
    /// </summary>
    internal object CreateLookupKey1()
    {
      return new FailureResult2<FailureResult<string>>(new FailureResult<string>(StringResolver.GetString(-280832785)));
    }

    /// <summary>
    /// Same construction as CreateLookupKey1 with a different resolver number. The string is
    /// resolved on every call rather than stored.
    /// </summary>
    internal object CreateLookupKey2()
    {
      return new FailureResult2<FailureResult<string>>(new FailureResult<string>(StringResolver.GetString(-280832973)));
    }

    /// <summary>
    /// Same wrapping as the other CreateLookupKey methods. Only the number passed to
    /// StringResolver.GetString differs, so the results differ only in their inner string.
    /// </summary>
    internal object CreateLookupKey3()
    {
      return new FailureResult2<FailureResult<string>>(new FailureResult<string>(StringResolver.GetString(-280832959)));
    }

    /// <summary>
    /// Fourth lookup-key builder, with the same two-level wrapper. Each call yields a fresh object,
    /// so two calls never return the same reference.
    /// </summary>
    internal object CreateLookupKey4()
    {
      return new FailureResult2<FailureResult<string>>(new FailureResult<string>(StringResolver.GetString(-280832106)));
    }

    /// <summary>
    /// Returns true for announcements not marked Deleted, so used in Where it drops deleted items.
    /// A null announcement throws on the property read.
    /// </summary>
    internal bool IsAnnouncementActive(CongregationAnnouncement a)
    {
      return !a.Deleted;
    }

    /// <summary>
    /// Reads the Active flag, not Deleted. A person counts as inactive here whatever Deleted holds,
    /// so this test and IsPersonActive can disagree.
    /// </summary>
    internal bool IsInactive(Person a)
    {
      return !a.Active;
    }

    /// <summary>
    /// Returns Removed unchanged. Unlike IsRemovedNotMoved, it also keeps people who have Moved
    /// set.
    /// </summary>
    internal bool IsRemoved(Person a)
    {
      return a.Removed;
    }

    /// <summary>
    /// Both flags count: Removed true with Moved false gives true, Removed true with Moved true
    /// gives false, and Removed false always gives false because &amp;&amp; stops there.
    /// </summary>
    internal bool IsRemovedNotMoved(Person a)
    {
      return a.Removed && !a.Moved;
    }

    /// <summary>
    /// Keeps events whose Deleted flag is false. This is the same test as for announcements and
    /// groups, but written as a separate method per model type.
    /// </summary>
    internal bool IsEventActive(CongregationEvent a)
    {
      return !a.Deleted;
    }

    /// <summary>
    /// Keeps field service groups whose Deleted flag is false. A null element in the sequence
    /// throws here.
    /// </summary>
    internal bool IsFieldServiceGroupActive(FieldServiceGroup a)
    {
      return !a.Deleted;
    }

    /// <summary>
    /// Returns Name unchanged. As an OrderBy key with the default comparer, a null name sorts
    /// before all others and the comparison is culture-sensitive.
    /// </summary>
    internal string GetFieldServiceGroupName(FieldServiceGroup a)
    {
      return a.Name;
    }

    /// <summary>
    /// Returns IsLanguageGroup alone. The midweek and weekend tests below add a meeting condition
    /// on top of it.
    /// </summary>
    internal bool IsOtherGroupLanguage(OtherGroup a)
    {
      return a.IsLanguageGroup;
    }

    /// <summary>
    /// Returns Name unchanged, for sorting or display. The same null-first, culture-sensitive
    /// ordering applies as for group names.
    /// </summary>
    internal string GetOtherGroupName(OtherGroup a)
    {
      return a.Name;
    }

    /// <summary>
    /// A language group without a midweek meeting gives false. A group with HasMidweekMeeting set
    /// but IsLanguageGroup clear also gives false.
    /// </summary>
    internal bool IsMidweekLanguageGroup(OtherGroup a)
    {
      return a.IsLanguageGroup && a.HasMidweekMeeting;
    }

    /// <summary>
    /// Both flags must be set. For example, IsLanguageGroup true with HasWeekendMeeting false gives
    /// false, so such a group is left out of a weekend list.
    /// </summary>
    internal bool IsWeekendLanguageGroup(OtherGroup a)
    {
      return a.IsLanguageGroup && a.HasWeekendMeeting;
    }

    /// <summary>
    /// Keeps circuits whose Deleted flag is false. The flag is read directly, with no other state
    /// involved.
    /// </summary>
    internal bool IsCircuitActive(Circuit a)
    {
      return !a.Deleted;
    }

    /// <summary>
    /// Returns Name unchanged, which fits the CircuitNameSelector slot as an ordering or display
    /// key.
    /// </summary>
    internal string GetCircuitName(Circuit a)
    {
      return a.Name;
    }

    /// <summary>
    /// Compares CircuitID with a string resolved through StringResolver on every call, so filtering
    /// a long list repeats that lookup once per element.
    /// </summary>
    internal bool IsSpeakerInCircuit(PublicSpeakerCongregation a)
    {
      return a.CircuitID == StringResolver.GetString(-280927928);
    }

    /// <summary>
    /// Keeps people whose Deleted flag is false. IsPersonActiveForList and IsPersonIncludedActive
    /// have the same body, but changing one leaves the others as they are.
    /// </summary>
    internal bool IsPersonActive(Person a)
    {
      return !a.Deleted;
    }

    /// <summary>
    /// Returns FullNameReverse, so as an ordering key people sort by whatever part of the name that
    /// property puts first.
    /// </summary>
    internal string GetPersonReverseName(Person a)
    {
      return a.FullNameReverse;
    }

    /// <summary>
    /// Same Deleted test as IsPersonActive, kept as a separate method so it can be bound to its own
    /// slot.
    /// </summary>
    internal bool IsPersonActiveForList(Person a)
    {
      return !a.Deleted;
    }

    /// <summary>
    /// Returns FullName, which fits a display-value slot after sorting by GetPersonReverseName.
    /// </summary>
    internal string GetPersonName(Person a)
    {
      return a.FullName;
    }

    /// <summary>
    /// Keeps speaker requests not marked Deleted. A null request throws on the property read.
    /// </summary>
    internal bool IsSpeakerRequestActive(PublicSpeakerRequest a)
    {
      return !a.Deleted;
    }

    /// <summary>
    /// Keeps literature requests not marked Deleted, with the same single-flag test as the other
    /// request types.
    /// </summary>
    internal bool IsLiteratureRequestActive(LiteratureRequest a)
    {
      return !a.Deleted;
    }

    /// <summary>
    /// Identical result to GetPersonReverseName, since both return FullNameReverse.
    /// </summary>
    internal string GetPersonSortName(Person a)
    {
      return a.FullNameReverse;
    }

    /// <summary>
    /// Third copy of the Person Deleted test. It gives the same answer as IsPersonActive for every
    /// person.
    /// </summary>
    internal bool IsPersonIncludedActive(Person a)
    {
      return !a.Deleted;
    }

    /// <summary>
    /// Returns FullName, like GetPersonName, for the full-name selector slot.
    /// </summary>
    internal string GetPersonFullName(Person a)
    {
      return a.FullName;
    }

    /// <summary>
    /// All four conditions must hold, checked left to right with short-circuiting. For example, a
    /// person with Moved false, DoesNotReportHere false, Privilege E and Removed false passes,
    /// while the same person with Privilege.No or Removed true is excluded.
    /// </summary>
    internal bool IsPersonReportingHere(Person a)
    {
      // Excluding moved out, only return those for whom "Do not include in territory report" option isn't checked.
      return !a.Moved && !a.DoesNotReportHere && a.Privilege != Privilege.No && !a.Removed;
    }

    /// <summary>
    /// Matches only when Privilege equals Privilege.E exactly. Every other privilege value,
    /// Privilege.No included, gives false.
    /// </summary>
    internal bool IsElder(Person a)
    {
      return a.Privilege == Privilege.E;
    }

    /// <summary>
    /// Matches only Privilege.MS by equality. Used next to IsElder, it lets a caller split people
    /// into separate lists by privilege value.
    /// </summary>
    internal bool IsMinisterialServant(Person a)
    {
      return a.Privilege == Privilege.MS;
    }
  }
}
