internal static partial class AccessRules {
    /// <summary>
    /// Gets the shard count for the specified data type.
    /// </summary>
    /// <param name="dataType">The data type.</param>
    /// <param name="viewModel">The view model holding shard counts.</param>
    /// <returns>The shard count for the type.</returns>
    public static int GetShardCount(NWS_Desktop.UI_Objects.Enums.DataTypes dataType, CongregationDataViewModel viewModel) {
        // Each case reads one counter from viewModel.DataTimestamps and passes it through
        // Math.Max(1, …), so the result is always at least 1. A stored 0 or -3 comes back as 1,
        // and a stored 4 comes back as 4. Callers can use the result as a divisor or loop bound
        // without their own zero check. viewModel is dereferenced without a null check, so a null
        // view model throws NullReferenceException here.
        switch (dataType) {
            case NWS_Desktop.UI_Objects.Enums.DataTypes.Congregation:
                // Congregation, CongregationApp, CongregationSchedule and CongregationTerritory
                // each keep a shard counter like the collection types. Their DataSetterContext
                // setters take a single object rather than an ObservableCollection.
                return System.Math.Max(1, viewModel.DataTimestamps.CongregationShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.CongregationApp:
                return System.Math.Max(1, viewModel.DataTimestamps.CongregationAppShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.CongregationSchedule:
                return System.Math.Max(1, viewModel.DataTimestamps.CongregationScheduleShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.CongregationTerritory:
                return System.Math.Max(1, viewModel.DataTimestamps.CongregationTerritoryShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.CongregationAnnouncement:
                // The counter names do not always match the enum member names.
                // CongregationAnnouncement reads CongregationAnnouncementsShardCount, in the
                // plural. When adding a case, match it to the actual DataTimestamps member, and
                // write the same member in SetShardCount.
                return System.Math.Max(1, viewModel.DataTimestamps.CongregationAnnouncementsShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.CongregationDocument:
                return System.Math.Max(1, viewModel.DataTimestamps.CongregationDocumentsShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.CongregationEvent:
                return System.Math.Max(1, viewModel.DataTimestamps.CongregationEventsShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.CongregationFieldServiceReport:
                return System.Math.Max(1, viewModel.DataTimestamps.CongregationFieldServiceReportsShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.FieldServiceGroup:
                return System.Math.Max(1, viewModel.DataTimestamps.FieldServiceGroupsShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.OtherGroup:
                return System.Math.Max(1, viewModel.DataTimestamps.OtherGroupsShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.Family:
                return System.Math.Max(1, viewModel.DataTimestamps.FamiliesShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.Circuit:
                return System.Math.Max(1, viewModel.DataTimestamps.CircuitsShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.PublicSpeakerCongregation:
                return System.Math.Max(1, viewModel.DataTimestamps.PublicSpeakerCongregationsShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.PublicSpeaker:
                // PublicSpeaker has its own PublicSpeakersShardCount, separate from
                // PersonsShardCount. DataSetterContext likewise stores public speakers in the
                // PublicSpeakers property, even though the elements are Person objects as in
                // Persons.
                return System.Math.Max(1, viewModel.DataTimestamps.PublicSpeakersShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.PublicSpeakerRequest:
                return System.Math.Max(1, viewModel.DataTimestamps.PublicSpeakerRequestsShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.MeetingAttendanceRecord:
                return System.Math.Max(1, viewModel.DataTimestamps.MeetingAttendanceRecordsShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.LiteratureRequest:
                return System.Math.Max(1, viewModel.DataTimestamps.LiteratureRequestsShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.LiteratureItem:
                return System.Math.Max(1, viewModel.DataTimestamps.LiteratureItemsShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.Person:
                return System.Math.Max(1, viewModel.DataTimestamps.PersonsShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.AwayPeriod:
                return System.Math.Max(1, viewModel.DataTimestamps.AwayPeriodsShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.EmergencyContact:
                return System.Math.Max(1, viewModel.DataTimestamps.EmergencyContactsShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.PublisherReport:
                return System.Math.Max(1, viewModel.DataTimestamps.PublisherReportsShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.CLMSchedule:
                return System.Math.Max(1, viewModel.DataTimestamps.CLMSchedulesShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.CLMAssignment:
                return System.Math.Max(1, viewModel.DataTimestamps.CLMAssignmentsShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.LocalNeed:
                return System.Math.Max(1, viewModel.DataTimestamps.LocalNeedsShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.WeekendMeetingSchedule:
                return System.Math.Max(1, viewModel.DataTimestamps.WeekendMeetingSchedulesShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.AssignmentPublicTalk:
                // The three assignment types each read their own counter: AssignmentsPT,
                // AssignmentsWeekend and AssignmentsFieldService. The three assignment setters in
                // DataSetterContext, however, all write the one Data.Assignments property. Shard
                // counts stay per type while the loaded collection is shared.
                return System.Math.Max(1, viewModel.DataTimestamps.AssignmentsPTShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.AssignmentWeekend:
                return System.Math.Max(1, viewModel.DataTimestamps.AssignmentsWeekendShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.AssignmentFieldService:
                return System.Math.Max(1, viewModel.DataTimestamps.AssignmentsFieldServiceShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.Duty:
                return System.Math.Max(1, viewModel.DataTimestamps.DutiesShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.FieldServiceLocation:
                return System.Math.Max(1, viewModel.DataTimestamps.FieldServiceLocationsShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.FieldServiceMeeting:
                return System.Math.Max(1, viewModel.DataTimestamps.FieldServiceMeetingsShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.FieldServiceTemplate:
                return System.Math.Max(1, viewModel.DataTimestamps.FieldServiceTemplatesShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.PublicWitnessingLocation:
                return System.Math.Max(1, viewModel.DataTimestamps.PublicWitnessingLocationsShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.PublicWitnessingReservation:
                return System.Math.Max(1, viewModel.DataTimestamps.PublicWitnessingReservationsShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.PublicWitnessingTemplate:
                return System.Math.Max(1, viewModel.DataTimestamps.PublicWitnessingTemplatesShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.MaintenanceTaskCategory:
                return System.Math.Max(1, viewModel.DataTimestamps.MaintenanceTaskCategoriesShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.MaintenanceTask:
                return System.Math.Max(1, viewModel.DataTimestamps.MaintenanceTasksShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.COVisitActivity:
                return System.Math.Max(1, viewModel.DataTimestamps.COVisitActivitiesShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.Schedule:
                return System.Math.Max(1, viewModel.DataTimestamps.SchedulesShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.Role:
                return System.Math.Max(1, viewModel.DataTimestamps.RolesShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.Territory:
                return System.Math.Max(1, viewModel.DataTimestamps.TerritoriesShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.TerritoryAddress:
                return System.Math.Max(1, viewModel.DataTimestamps.TerritoryAddressesShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.TerritoryAddressApartment:
                return System.Math.Max(1, viewModel.DataTimestamps.TerritoryAddressApartmentsShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.TerritoryAssignment:
                return System.Math.Max(1, viewModel.DataTimestamps.TerritoryAssignmentsShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.TerritoryCampaign:
                return System.Math.Max(1, viewModel.DataTimestamps.TerritoryCampaignsShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.TerritoryCategory:
                return System.Math.Max(1, viewModel.DataTimestamps.TerritoryCategoriesShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.TerritoryArea:
                return System.Math.Max(1, viewModel.DataTimestamps.TerritoryAreasShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.TerritoryLabel:
                return System.Math.Max(1, viewModel.DataTimestamps.TerritoryLabelsShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.UserTask:
                // UserTask maps to TasksUserShardCount, with the words reversed from the enum
                // name. The matching collection setter, SetUserTasks, writes Data.TasksUser.
                return System.Math.Max(1, viewModel.DataTimestamps.TasksUserShardCount);
            case NWS_Desktop.UI_Objects.Enums.DataTypes.EmailTemplate:
                return System.Math.Max(1, viewModel.DataTimestamps.EmailTemplatesShardCount);
            // Any DataTypes value without a case throws InvalidOperationException, including an
            // integer cast to DataTypes that names no member. The message is a resolved format
            // string filled with the enum value. SetShardCount lists the same types and throws the
            // same way, so a type added here needs a matching case there.
            default:
                throw new System.InvalidOperationException(string.Format(StringResolver.GetString(-280939849), dataType));
        }
    }
    /// <summary>
    /// Sets the shard count for the specified data type.
    /// </summary>
    /// <param name="dataType">The data type.</param>
    /// <param name="viewModel">The view model to update.</param>
    /// <param name="count">The new shard count.</param>
    public static void SetShardCount(NWS_Desktop.UI_Objects.Enums.DataTypes dataType, CongregationDataViewModel viewModel, int count) {
        // The clamp runs before the type is checked, so the stored value already meets the
        // at-least-1 rule that GetShardCount applies on read. A count of 0 stores 1, -5 stores 1
        // and 7 stores 7. Because the clamp also happens on write, a round trip of Set then Get
        // returns the clamped value, never the raw one.
        int i = System.Math.Max(1, count);
        // Each case writes exactly one DataTimestamps counter and then breaks. Counters for other
        // types and the data collections on the view model are not touched. A null viewModel
        // throws NullReferenceException in any matched case.
        switch (dataType) {
            case NWS_Desktop.UI_Objects.Enums.DataTypes.Congregation:
                viewModel.DataTimestamps.CongregationShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.CongregationApp:
                viewModel.DataTimestamps.CongregationAppShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.CongregationSchedule:
                viewModel.DataTimestamps.CongregationScheduleShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.CongregationTerritory:
                viewModel.DataTimestamps.CongregationTerritoryShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.CongregationAnnouncement:
                viewModel.DataTimestamps.CongregationAnnouncementsShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.CongregationDocument:
                viewModel.DataTimestamps.CongregationDocumentsShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.CongregationEvent:
                viewModel.DataTimestamps.CongregationEventsShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.CongregationFieldServiceReport:
                viewModel.DataTimestamps.CongregationFieldServiceReportsShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.FieldServiceGroup:
                viewModel.DataTimestamps.FieldServiceGroupsShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.OtherGroup:
                viewModel.DataTimestamps.OtherGroupsShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.Family:
                viewModel.DataTimestamps.FamiliesShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.Circuit:
                viewModel.DataTimestamps.CircuitsShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.PublicSpeakerCongregation:
                viewModel.DataTimestamps.PublicSpeakerCongregationsShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.PublicSpeaker:
                viewModel.DataTimestamps.PublicSpeakersShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.PublicSpeakerRequest:
                viewModel.DataTimestamps.PublicSpeakerRequestsShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.MeetingAttendanceRecord:
                viewModel.DataTimestamps.MeetingAttendanceRecordsShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.LiteratureRequest:
                viewModel.DataTimestamps.LiteratureRequestsShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.LiteratureItem:
                viewModel.DataTimestamps.LiteratureItemsShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.Person:
                viewModel.DataTimestamps.PersonsShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.AwayPeriod:
                viewModel.DataTimestamps.AwayPeriodsShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.EmergencyContact:
                viewModel.DataTimestamps.EmergencyContactsShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.PublisherReport:
                viewModel.DataTimestamps.PublisherReportsShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.CLMSchedule:
                viewModel.DataTimestamps.CLMSchedulesShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.CLMAssignment:
                viewModel.DataTimestamps.CLMAssignmentsShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.LocalNeed:
                viewModel.DataTimestamps.LocalNeedsShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.WeekendMeetingSchedule:
                viewModel.DataTimestamps.WeekendMeetingSchedulesShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.AssignmentPublicTalk:
                // This counter stays separate from the weekend and field-service assignment
                // counters below, matching the three distinct reads in GetShardCount.
                viewModel.DataTimestamps.AssignmentsPTShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.AssignmentWeekend:
                viewModel.DataTimestamps.AssignmentsWeekendShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.AssignmentFieldService:
                viewModel.DataTimestamps.AssignmentsFieldServiceShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.Duty:
                viewModel.DataTimestamps.DutiesShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.FieldServiceLocation:
                viewModel.DataTimestamps.FieldServiceLocationsShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.FieldServiceMeeting:
                viewModel.DataTimestamps.FieldServiceMeetingsShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.FieldServiceTemplate:
                viewModel.DataTimestamps.FieldServiceTemplatesShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.PublicWitnessingLocation:
                viewModel.DataTimestamps.PublicWitnessingLocationsShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.PublicWitnessingReservation:
                viewModel.DataTimestamps.PublicWitnessingReservationsShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.PublicWitnessingTemplate:
                viewModel.DataTimestamps.PublicWitnessingTemplatesShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.MaintenanceTaskCategory:
                viewModel.DataTimestamps.MaintenanceTaskCategoriesShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.MaintenanceTask:
                viewModel.DataTimestamps.MaintenanceTasksShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.COVisitActivity:
                viewModel.DataTimestamps.COVisitActivitiesShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.Schedule:
                viewModel.DataTimestamps.SchedulesShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.Role:
                viewModel.DataTimestamps.RolesShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.Territory:
                viewModel.DataTimestamps.TerritoriesShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.TerritoryAddress:
                viewModel.DataTimestamps.TerritoryAddressesShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.TerritoryAddressApartment:
                viewModel.DataTimestamps.TerritoryAddressApartmentsShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.TerritoryAssignment:
                viewModel.DataTimestamps.TerritoryAssignmentsShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.TerritoryCampaign:
                viewModel.DataTimestamps.TerritoryCampaignsShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.TerritoryCategory:
                viewModel.DataTimestamps.TerritoryCategoriesShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.TerritoryArea:
                viewModel.DataTimestamps.TerritoryAreasShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.TerritoryLabel:
                viewModel.DataTimestamps.TerritoryLabelsShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.UserTask:
                viewModel.DataTimestamps.TasksUserShardCount = i;
                break;
            case NWS_Desktop.UI_Objects.Enums.DataTypes.EmailTemplate:
                viewModel.DataTimestamps.EmailTemplatesShardCount = i;
                break;
            default:
                // An unmatched type throws before any property is written, so the view model is
                // left unchanged. The message comes from a different resource id than the one
                // GetShardCount uses, and it is formatted with the same single enum argument.
                throw new System.InvalidOperationException(string.Format(StringResolver.GetString(-280939806), dataType));
        }
    }
    /// <summary>
    /// Pairs one weekend meeting schedule with the import context it came from, so that
    /// BuildScheduleRecord can build a record from both later. Both fields must be assigned before
    /// the call, because the method dereferences Schedule and Context.Data without checks.
    /// </summary>
    private sealed class WeekendScheduleCapture {
        /// <summary>
        /// Supplies the ID and Date fields of the record built by BuildScheduleRecord.
        /// </summary>
        public NWS_Desktop.Models.WeekendMeetingSchedule Schedule;
        /// <summary>
        /// Only Context.Data.DataType is read from the context. Token is not used by this class.
        /// </summary>
        public AccessRules.ItemImportContext Context;
        public WeekendScheduleCapture() {
        }
        internal object BuildScheduleRecord() {
            // The record holds four fields in this order: the data type's enum name, the
            // schedule's ID, the schedule's Date, and a fixed resolved string. It is returned as
            // object, so callers see only the boxed record.
            return new ReasonRecord<string, string, System.DateTime, string>(Context.Data.DataType.ToString(), Schedule.ID, Schedule.Date, StringResolver.GetString(-280949930));
        }
    }
    /// <summary>
    /// Carries one JSON token being imported together with the DataSetterContext for the collection
    /// it belongs to. WeekendScheduleCapture and FailureCapture both take their data-type label
    /// from Data.DataType, so Data must be set before either builds a record.
    /// </summary>
    private sealed class ItemImportContext {
        /// <summary>
        /// May hold any JToken kind. FailureCapture reads a property from it only when it is a
        /// JObject and otherwise treats it as absent.
        /// </summary>
        public Newtonsoft.Json.Linq.JToken Token;
        /// <summary>
        /// Shares the setter context, so every item in one import run can refer to the same view
        /// model and data type.
        /// </summary>
        public AccessRules.DataSetterContext Data;
        public ItemImportContext() {
        }
    }
    /// <summary>
    /// Holds an incoming publisher report, its key, and an existing IExpiringItem under that key.
    /// BuildReplaceDecision turns them into a record with diagnostic snapshots of both objects and
    /// the result of the duplicate test.
    /// </summary>
    private sealed class PublisherReportCapture {
        /// <summary>
        /// Passed as the second report to ShouldReplaceDuplicate and snapshotted as the third
        /// record field.
        /// </summary>
        public NWS_Desktop.Models.PublisherReport Report;
        /// <summary>
        /// Copied unchanged into the first record field.
        /// </summary>
        public string Key;
        /// <summary>
        /// Typed as IExpiringItem rather than PublisherReport. It is snapshotted as is, and cast
        /// only for the duplicate test.
        /// </summary>
        public IExpiringItem Source;
        public PublisherReportCapture() {
        }
        internal object BuildReplaceDecision() {
            // The record's fields are Key, a snapshot of Source, a snapshot of Report, and the
            // ShouldReplaceDuplicate result. Both snapshots pass 0 as the second argument to
            // Capture. Source is cast with as, so if it is some other IExpiringItem, null is
            // passed as the first report instead of throwing. ShouldReplaceDuplicate also receives
            // null for its last two arguments.
            return new ReplaceDecision<string, Newtonsoft.Json.Linq.JToken, Newtonsoft.Json.Linq.JToken, bool>(Key, NWS_Desktop.Helpers.DiagnosticLogHelper.Capture(Source, 0), NWS_Desktop.Helpers.DiagnosticLogHelper.Capture(Report, 0), NWS_Desktop.Models.PublisherReport.ShouldReplaceDuplicate((object)Source as NWS_Desktop.Models.PublisherReport, Report, null, null));
        }
    }
    /// <summary>
    /// A generic holder for static delegates and one shared instance. Each closed type
    /// DelegateCache&lt;T0&gt; gets its own copies of the static fields and its own Instance, so
    /// values set for one T0 are not seen through another.
    /// </summary>
    [System.Serializable]
    private sealed class DelegateCache<T0> {
        /// <summary>
        /// Both static delegates start null and are not assigned in this class. Once set, they are
        /// shared by every user of the same closed generic type.
        /// </summary>
        public static System.Func<NWS_Desktop.UI_Objects.Enums.DataTypes, NWS_Desktop.UI_Objects.Enums.DataTypes> DataTypeSelector;
        public static System.Func<NWS_Desktop.Models.EmailTemplate, bool> TemplateFilter;
        /// <summary>
        /// Created once per closed generic type during its static initialisation. SelectDataType is
        /// an instance method, so this object is the receiver when that method is bound to a
        /// delegate such as DataTypeSelector.
        /// </summary>
        public static readonly AccessRules.DelegateCache<T0> Instance = new AccessRules.DelegateCache<T0>();
        public DelegateCache() {
        }
        /// <summary>
        /// Returns its argument unchanged. For example, DataTypes.Person in gives DataTypes.Person
        /// out. Its signature fits the DataTypeSelector delegate type.
        /// </summary>
        internal NWS_Desktop.UI_Objects.Enums.DataTypes SelectDataType(NWS_Desktop.UI_Objects.Enums.DataTypes dataType) {
            return dataType;
        }
    }
    /// <summary>
    /// Turns a possibly null sequence into a non-null List stored in Items. Source must be assigned
    /// before MaterializeList runs, and Items is only valid afterwards.
    /// </summary>
    private sealed class ListBuilder<T0> {
        /// <summary>
        /// Null until MaterializeList has run. After the call it is never null.
        /// </summary>
        public System.Collections.Generic.List<T0> Items;
        /// <summary>
        /// May be null or a lazy query. It is enumerated only once, inside MaterializeList.
        /// </summary>
        public System.Collections.Generic.IEnumerable<T0> Source;
        public ListBuilder() {
        }
        /// <summary>
        /// A null Source yields an empty list. Otherwise Enumerable.ToList enumerates Source once
        /// into a new List, so Items holds the elements as they were at this moment. Any exception
        /// thrown by a deferred query surfaces from this method. Example: with Source null, Items
        /// has 0 items; with Source yielding a and b, Items is [a, b].
        /// </summary>
        internal void MaterializeList() {
            // Stores into the instance through a local alias of this. The effect is the same as
            // assigning Items directly.
            AccessRules.ListBuilder<T0> builder = this;
            System.Collections.Generic.IEnumerable<T0> source = Source;
            System.Collections.Generic.List<T0> list;
            if (source == null) {
                list = null;
            } else {
                list = System.Linq.Enumerable.ToList<T0>(source);
            }
            // ToList does not return null, so this branch is reached only when Source was null. It
            // guarantees Items is an empty list rather than null.
            if (list == null) {
                list = new System.Collections.Generic.List<T0>();
            }
            builder.Items = list;
        }
    }
    /// <summary>
    /// Pairs an exception raised while importing one item with that item's context.
    /// BuildFailureRecord produces a typed failure record that names the data type, the item's
    /// identifying property and a captured form of the error.
    /// </summary>
    private sealed class FailureCapture {
        /// <summary>
        /// Passed to DiagnosticLogHelper.CaptureFailure to produce the record's third field.
        /// </summary>
        public System.Exception Error;
        /// <summary>
        /// Must be set with a non-null Data, because BuildFailureRecord reads Context.Data.DataType
        /// without a null check.
        /// </summary>
        public AccessRules.ItemImportContext Context;
        public FailureCapture() {
        }
        internal object BuildFailureRecord() {
            // The second field is read defensively. If Token is a JObject, its indexer looks up a
            // property by a resolved name and gives null when that property is missing. If Token
            // is a JArray, a JValue or null, the as cast yields null and the ?. operator makes the
            // field null rather than throwing. Only the data-type name and the captured error are
            // always present.
            return new TypedFailure<string, Newtonsoft.Json.Linq.JToken, Newtonsoft.Json.Linq.JObject>(Context.Data.DataType.ToString(), ((object)Context.Token as Newtonsoft.Json.Linq.JObject)?[StringResolver.GetString(-280908659)], NWS_Desktop.Helpers.DiagnosticLogHelper.CaptureFailure(Error));
        }
    }
    /// <summary>
    /// Binds a target view model to the data type being loaded. Each Set method assigns its
    /// argument to one property of Data. Data must be set before any setter is called, since none
    /// of them checks it for null.
    /// </summary>
    private sealed class DataSetterContext {
        /// <summary>
        /// Every setter writes through this reference, so all of them act on the same view model
        /// instance.
        /// </summary>
        public CongregationDataViewModel Data;
        /// <summary>
        /// Read by the record builders, through ItemImportContext.Data.DataType or directly by
        /// SerializationErrorContext, to label the data type in records. None of the setters here
        /// reads it.
        /// </summary>
        public NWS_Desktop.UI_Objects.Enums.DataTypes DataType;
        public DataSetterContext() {
        }
        /// <summary>
        /// The first four setters take one model object. All the others take an
        /// ObservableCollection of the matching model type.
        /// </summary>
        internal void SetCongregation(NWS_Desktop.Models.Congregation value) {
            Data.Congregation = value;
        }
        internal void SetCongregationApp(NWS_Desktop.Models.CongregationApp value) {
            Data.CongregationApp = value;
        }
        internal void SetCongregationSchedule(NWS_Desktop.Models.CongregationSchedule value) {
            Data.CongregationSchedule = value;
        }
        internal void SetCongregationTerritory(NWS_Desktop.Models.CongregationTerritory value) {
            Data.CongregationTerritory = value;
        }
        /// <summary>
        /// From here on, each setter assigns the given collection to its same-named property on
        /// Data. A null argument is assigned as is, without any check in this class.
        /// </summary>
        internal void SetCongregationAnnouncements(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.CongregationAnnouncement> value) {
            Data.CongregationAnnouncements = value;
        }
        internal void SetCongregationDocuments(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.CongregationDocument> value) {
            Data.CongregationDocuments = value;
        }
        internal void SetCongregationEvents(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.CongregationEvent> value) {
            Data.CongregationEvents = value;
        }
        internal void SetCongregationFieldServiceReports(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.CongregationFieldServiceReport> value) {
            Data.CongregationFieldServiceReports = value;
        }
        internal void SetFieldServiceGroups(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.FieldServiceGroup> value) {
            Data.FieldServiceGroups = value;
        }
        internal void SetOtherGroups(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.OtherGroup> value) {
            Data.OtherGroups = value;
        }
        internal void SetFamilies(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.Family> value) {
            Data.Families = value;
        }
        internal void SetCircuits(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.Circuit> value) {
            Data.Circuits = value;
        }
        internal void SetPublicSpeakerCongregations(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.PublicSpeakerCongregation> value) {
            Data.PublicSpeakerCongregations = value;
        }
        /// <summary>
        /// Takes a collection of Person, the same element type as SetPersons. It writes the
        /// separate PublicSpeakers property, not Persons.
        /// </summary>
        internal void SetPublicSpeakers(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.Person> value) {
            Data.PublicSpeakers = value;
        }
        internal void SetPublicSpeakerRequests(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.PublicSpeakerRequest> value) {
            Data.PublicSpeakerRequests = value;
        }
        internal void SetMeetingAttendanceRecords(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.MeetingAttendanceRecord> value) {
            Data.MeetingAttendanceRecords = value;
        }
        internal void SetLiteratureRequests(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.LiteratureRequest> value) {
            Data.LiteratureRequests = value;
        }
        internal void SetLiteratureItems(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.LiteratureItem> value) {
            Data.LiteratureItems = value;
        }
        /// <summary>
        /// Writes Persons. This is the collection whose shard counter is PersonsShardCount, as
        /// distinct from PublicSpeakersShardCount.
        /// </summary>
        internal void SetPersons(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.Person> value) {
            Data.Persons = value;
        }
        internal void SetAwayPeriods(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.AwayPeriod> value) {
            Data.AwayPeriods = value;
        }
        internal void SetEmergencyContacts(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.EmergencyContact> value) {
            Data.EmergencyContacts = value;
        }
        internal void SetPublisherReports(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.PublisherReport> value) {
            Data.PublisherReports = value;
        }
        internal void SetCLMSchedules(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.CLMSchedule> value) {
            Data.CLMSchedules = value;
        }
        internal void SetCLMAssignments(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.CLMAssignment> value) {
            Data.CLMAssignments = value;
        }
        internal void SetLocalNeeds(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.LocalNeed> value) {
            Data.LocalNeeds = value;
        }
        internal void SetWeekendMeetingSchedules(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.WeekendMeetingSchedule> value) {
            Data.WeekendMeetingSchedules = value;
        }
        /// <summary>
        /// SetAssignments, SetAssignmentsAlt1 and SetAssignmentsAlt2 all assign the same
        /// Data.Assignments property. Calling more than one of them leaves whichever value was
        /// assigned last, even though GetShardCount keeps three separate counters for the
        /// assignment types.
        /// </summary>
        internal void SetAssignments(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.Assignment> value) {
            Data.Assignments = value;
        }
        internal void SetAssignmentsAlt1(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.Assignment> value) {
            Data.Assignments = value;
        }
        internal void SetAssignmentsAlt2(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.Assignment> value) {
            Data.Assignments = value;
        }
        internal void SetDuties(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.Duty> value) {
            Data.Duties = value;
        }
        internal void SetFieldServiceLocations(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.FieldServiceLocation> value) {
            Data.FieldServiceLocations = value;
        }
        internal void SetFieldServiceMeetings(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.FieldServiceMeeting> value) {
            Data.FieldServiceMeetings = value;
        }
        internal void SetFieldServiceTemplates(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.FieldServiceTemplate> value) {
            Data.FieldServiceTemplates = value;
        }
        internal void SetPublicWitnessingLocations(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.PublicWitnessingLocation> value) {
            Data.PublicWitnessingLocations = value;
        }
        internal void SetPublicWitnessingReservations(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.PublicWitnessingReservation> value) {
            Data.PublicWitnessingReservations = value;
        }
        internal void SetPublicWitnessingTemplates(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.PublicWitnessingTemplate> value) {
            Data.PublicWitnessingTemplates = value;
        }
        internal void SetMaintenanceTaskCategories(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.MaintenanceTaskCategory> value) {
            Data.MaintenanceTaskCategories = value;
        }
        internal void SetMaintenanceTasks(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.MaintenanceTask> value) {
            Data.MaintenanceTasks = value;
        }
        internal void SetCOVisitActivities(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.COVisitActivity> value) {
            Data.COVisitActivities = value;
        }
        internal void SetSchedules(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.Schedule> value) {
            Data.Schedules = value;
        }
        internal void SetRoles(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.Role> value) {
            Data.Roles = value;
        }
        /// <summary>
        /// SetTerritories and its three Alt variants below all assign Data.Territories. When
        /// several are called, the last assignment wins.
        /// </summary>
        internal void SetTerritories(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.Territory> value) {
            Data.Territories = value;
        }
        /// <summary>
        /// SetTerritoryAddresses and its three Alt variants all assign Data.TerritoryAddresses.
        /// </summary>
        internal void SetTerritoryAddresses(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.TerritoryAddress> value) {
            Data.TerritoryAddresses = value;
        }
        /// <summary>
        /// SetTerritoryAddressApartments and its three Alt variants all assign
        /// Data.TerritoryAddressApartments.
        /// </summary>
        internal void SetTerritoryAddressApartments(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.TerritoryAddressApartment> value) {
            Data.TerritoryAddressApartments = value;
        }
        internal void SetTerritoriesAlt1(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.Territory> value) {
            Data.Territories = value;
        }
        internal void SetTerritoriesAlt2(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.Territory> value) {
            Data.Territories = value;
        }
        internal void SetTerritoriesAlt3(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.Territory> value) {
            Data.Territories = value;
        }
        internal void SetTerritoryAddressesAlt1(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.TerritoryAddress> value) {
            Data.TerritoryAddresses = value;
        }
        internal void SetTerritoryAddressesAlt2(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.TerritoryAddress> value) {
            Data.TerritoryAddresses = value;
        }
        internal void SetTerritoryAddressesAlt3(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.TerritoryAddress> value) {
            Data.TerritoryAddresses = value;
        }
        internal void SetTerritoryAddressApartmentsAlt1(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.TerritoryAddressApartment> value) {
            Data.TerritoryAddressApartments = value;
        }
        internal void SetTerritoryAddressApartmentsAlt2(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.TerritoryAddressApartment> value) {
            Data.TerritoryAddressApartments = value;
        }
        internal void SetTerritoryAddressApartmentsAlt3(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.TerritoryAddressApartment> value) {
            Data.TerritoryAddressApartments = value;
        }
        internal void SetTerritoryAssignments(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.TerritoryAssignment> value) {
            Data.TerritoryAssignments = value;
        }
        internal void SetTerritoryCampaigns(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.TerritoryCampaign> value) {
            Data.TerritoryCampaigns = value;
        }
        internal void SetTerritoryCategories(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.TerritoryCategory> value) {
            Data.TerritoryCategories = value;
        }
        internal void SetTerritoryAreas(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.TerritoryArea> value) {
            Data.TerritoryAreas = value;
        }
        internal void SetTerritoryLabels(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.TerritoryLabel> value) {
            Data.TerritoryLabels = value;
        }
        /// <summary>
        /// The property on Data is named TasksUser, matching TasksUserShardCount, while the method
        /// and the DataTypes member use the UserTask wording.
        /// </summary>
        internal void SetUserTasks(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.UserTask> value) {
            Data.TasksUser = value;
        }
        internal void SetEmailTemplates(System.Collections.ObjectModel.ObservableCollection<NWS_Desktop.Models.EmailTemplate> value) {
            Data.EmailTemplates = value;
        }
    }
    /// <summary>
    /// Pairs a JSON serialization failure with the setter context of the collection being loaded.
    /// BuildSerializationFailureRecord can then log the failure against a data type rather than a
    /// single item.
    /// </summary>
    private sealed class SerializationErrorContext {
        /// <summary>
        /// Passed to DiagnosticLogHelper.CaptureFailure for the record's third field.
        /// </summary>
        public Newtonsoft.Json.JsonSerializationException Error;
        /// <summary>
        /// Here the context is the DataSetterContext itself, not an ItemImportContext. The data
        /// type is therefore read as Context.DataType, one level shallower than in the item-level
        /// records.
        /// </summary>
        public AccessRules.DataSetterContext Context;
        public SerializationErrorContext() {
        }
        internal object BuildSerializationFailureRecord() {
            // The record holds three fields: the data type's enum name, a fixed resolved string,
            // and the captured exception. There is no item token, so unlike FailureCapture it
            // cannot name the failing item.
            return new OperationOutcome<string, string, Newtonsoft.Json.Linq.JObject>(Context.DataType.ToString(), StringResolver.GetString(-280912711), NWS_Desktop.Helpers.DiagnosticLogHelper.CaptureFailure(Error));
        }
    }
    private sealed partial class PersonMatchClosure {
        /// <summary>
        /// The publisher report carried by this partial class. It stays null until assigned.
        /// </summary>
        public NWS_Desktop.Models.PublisherReport Report;
        public PersonMatchClosure() {
        }
    }
}
