/*
 * Holds one long timestamp per data area, a matching int shard count for most of them, and push
 * bookkeeping keyed by the DataTypes enum, all on an ObservableObject so bound views hear about
 * changes. Each long and int property, plus PendingEnableNWSMobile, writes its backing field and
 * raises PropertyChanged only when the incoming value differs from the stored one. UpdateAll
 * stamps all 63 timestamps with one reading of HelperMethods.GetTimestampUtcNow and changes
 * nothing else. ResetAll returns every member except the checkpoint list to the values a new
 * instance starts with. The three collection properties never raise notifications, neither when
 * replaced nor when their contents change.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects.Enums;
using System.Collections.Generic;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// Uses ObservableObject only for RaisePropertyChanged, which each change-guarded setter calls
    /// with nameof of its own property, so renaming a property keeps the event name in step with
    /// it. No member validates its input: any long, int or bool? is stored as given, negative
    /// numbers included. All state lives in the private fields at the end of the class; the public
    /// properties add nothing beyond the change check and the notification.
    /// </summary>
    public class DataTimestamps : ObservableObject
    {
        /// <summary>
        /// The body is empty, but field initializers run first, so a new instance already has empty
        /// AppliedPushIDs and PendingPushes dictionaries and an empty checkpoint list, with every
        /// timestamp and shard count at the default 0 and PendingEnableNWSMobile at null. That
        /// matches what ResetAll produces for those members, so callers can treat a new object and
        /// a reset one alike as long as they do not depend on the checkpoint list.
        /// </summary>
        public DataTimestamps() { }

        /// <summary>
        /// Plain pass-through to appliedPushIDs with no equality check and no notification, so
        /// assigning a new dictionary tells bound views nothing. Values are nullable strings, so a
        /// DataTypes key can be present and map to null, which differs from the key being absent:
        /// ContainsKey reports true for the first and false for the second. ResetAll empties
        /// whichever dictionary is current at that moment rather than swapping in a new one, so any
        /// other holder of the same reference sees it emptied too.
        /// </summary>
        public Dictionary<DataTypes, string?> AppliedPushIDs { get => appliedPushIDs; set => appliedPushIDs = value; }
        /// <summary>
        /// Three-state flag: null, false or true. ResetAll puts it back to null, the same value a
        /// new instance starts with, so a value never set can be told apart from an explicit false.
        /// Unlike the collection properties, this one does raise PropertyChanged.
        /// </summary>
        public bool? PendingEnableNWSMobile
        {
            get => pendingEnableNWSMobile;
            // The comparison is the lifted bool? inequality: null to false counts as a change and
            // raises the event, while null to null or true to true raise nothing. The field is
            // written before RaisePropertyChanged is called, so a handler that reads
            // PendingEnableNWSMobile back gets the new value; swapping the two statements would
            // hand handlers the old one.
            set { if (pendingEnableNWSMobile != value) { pendingEnableNWSMobile = value; RaisePropertyChanged(nameof(PendingEnableNWSMobile)); } }
        }
        /// <summary>
        /// Maps DataTypes values to a bool, again with no notification when the dictionary is
        /// replaced. A key mapped to false and a missing key are different states for code using
        /// ContainsKey or TryGetValue, though both read as not true. ResetAll clears this
        /// dictionary in place right after AppliedPushIDs; UpdateAll leaves both untouched.
        /// </summary>
        public Dictionary<DataTypes, bool> PendingPushes { get => pendingPushes; set => pendingPushes = value; }
        /// <summary>
        /// List of PublicSpeakerSharingCheckpoint1 items with a plain setter and no notification.
        /// Neither UpdateAll nor ResetAll touches it, so its contents survive a reset; it changes
        /// only when callers edit the list or assign a replacement through this setter.
        /// </summary>
        public List<PublicSpeakerSharingCheckpoint1> PublicSpeakerSharingCheckpoints1 { get => publicSpeakerSharingCheckpoints1; set => publicSpeakerSharingCheckpoints1 = value; }
        /// <summary>
        /// First of 63 long timestamp properties, all built the same way: the getter returns the
        /// backing field, and the setter stores the value and raises PropertyChanged only when it
        /// differs. For example, with the field at 1000, setting 1000 again does nothing, while
        /// setting 1001 stores 1001 and raises one event naming CongregationTimestamp. A new
        /// instance and ResetAll both leave it at 0; UpdateAll overwrites it along with the other
        /// 62.
        /// </summary>
        public long CongregationTimestamp
        {
            get => congregationTimestamp;
            set { if (congregationTimestamp != value) { congregationTimestamp = value; RaisePropertyChanged(nameof(CongregationTimestamp)); } }
        }
        /// <summary>
        /// Like most timestamps here, this one has a shard count with the same prefix further down.
        /// ResetAll zeroes both members of such a pair, whereas UpdateAll moves only the timestamp
        /// and leaves the count where it was.
        /// </summary>
        public long CongregationAppTimestamp
        {
            get => congregationAppTimestamp;
            set { if (congregationAppTimestamp != value) { congregationAppTimestamp = value; RaisePropertyChanged(nameof(CongregationAppTimestamp)); } }
        }
        public long CongregationScheduleTimestamp
        {
            get => congregationScheduleTimestamp;
            set { if (congregationScheduleTimestamp != value) { congregationScheduleTimestamp = value; RaisePropertyChanged(nameof(CongregationScheduleTimestamp)); } }
        }
        public long CongregationTerritoryTimestamp
        {
            get => congregationTerritoryTimestamp;
            set { if (congregationTerritoryTimestamp != value) { congregationTerritoryTimestamp = value; RaisePropertyChanged(nameof(CongregationTerritoryTimestamp)); } }
        }
        public long CongregationAnnouncementsTimestamp
        {
            get => congregationAnnouncementsTimestamp;
            set { if (congregationAnnouncementsTimestamp != value) { congregationAnnouncementsTimestamp = value; RaisePropertyChanged(nameof(CongregationAnnouncementsTimestamp)); } }
        }
        public long CongregationDocumentsTimestamp
        {
            get => congregationDocumentsTimestamp;
            set { if (congregationDocumentsTimestamp != value) { congregationDocumentsTimestamp = value; RaisePropertyChanged(nameof(CongregationDocumentsTimestamp)); } }
        }
        public long CongregationEventsTimestamp
        {
            get => congregationEventsTimestamp;
            set { if (congregationEventsTimestamp != value) { congregationEventsTimestamp = value; RaisePropertyChanged(nameof(CongregationEventsTimestamp)); } }
        }
        public long CongregationFieldServiceReportsTimestamp
        {
            get => congregationFieldServiceReportsTimestamp;
            set { if (congregationFieldServiceReportsTimestamp != value) { congregationFieldServiceReportsTimestamp = value; RaisePropertyChanged(nameof(CongregationFieldServiceReportsTimestamp)); } }
        }
        /// <summary>
        /// Starts the run of timestamps without the Congregation prefix; the setter pattern is
        /// identical, and membership in UpdateAll and ResetAll does not depend on the name, since
        /// both chains list all 63 timestamps.
        /// </summary>
        public long FieldServiceGroupsTimestamp
        {
            get => fieldServiceGroupsTimestamp;
            set { if (fieldServiceGroupsTimestamp != value) { fieldServiceGroupsTimestamp = value; RaisePropertyChanged(nameof(FieldServiceGroupsTimestamp)); } }
        }
        public long OtherGroupsTimestamp
        {
            get => otherGroupsTimestamp;
            set { if (otherGroupsTimestamp != value) { otherGroupsTimestamp = value; RaisePropertyChanged(nameof(OtherGroupsTimestamp)); } }
        }
        public long FamiliesTimestamp
        {
            get => familiesTimestamp;
            set { if (familiesTimestamp != value) { familiesTimestamp = value; RaisePropertyChanged(nameof(FamiliesTimestamp)); } }
        }
        /// <summary>
        /// Declared here between FamiliesTimestamp and CircuitsTimestamp, yet listed after
        /// PublicSpeakerSharingIncomingRequestsTimestamp in the UpdateAll and ResetAll chains.
        /// Declaration order has no effect on the chains; their setters run from right to left, so
        /// RaisePropertyChanged for this property is called in chain order, not declaration order.
        /// </summary>
        public long MeetingAttendanceRecordsTimestamp
        {
            get => meetingAttendanceRecordsTimestamp;
            set { if (meetingAttendanceRecordsTimestamp != value) { meetingAttendanceRecordsTimestamp = value; RaisePropertyChanged(nameof(MeetingAttendanceRecordsTimestamp)); } }
        }
        public long CircuitsTimestamp
        {
            get => circuitsTimestamp;
            set { if (circuitsTimestamp != value) { circuitsTimestamp = value; RaisePropertyChanged(nameof(CircuitsTimestamp)); } }
        }
        public long PublicSpeakerCongregationsTimestamp
        {
            get => publicSpeakerCongregationsTimestamp;
            set { if (publicSpeakerCongregationsTimestamp != value) { publicSpeakerCongregationsTimestamp = value; RaisePropertyChanged(nameof(PublicSpeakerCongregationsTimestamp)); } }
        }
        public long PublicSpeakersTimestamp
        {
            get => publicSpeakersTimestamp;
            set { if (publicSpeakersTimestamp != value) { publicSpeakersTimestamp = value; RaisePropertyChanged(nameof(PublicSpeakersTimestamp)); } }
        }
        public long PublicSpeakerRequestsTimestamp
        {
            get => publicSpeakerRequestsTimestamp;
            set { if (publicSpeakerRequestsTimestamp != value) { publicSpeakerRequestsTimestamp = value; RaisePropertyChanged(nameof(PublicSpeakerRequestsTimestamp)); } }
        }
        public long PublicSpeakerSharingCongregationsAndSpeakersTimestamp
        {
            get => publicSpeakerSharingCongregationsAndSpeakersTimestamp;
            set { if (publicSpeakerSharingCongregationsAndSpeakersTimestamp != value) { publicSpeakerSharingCongregationsAndSpeakersTimestamp = value; RaisePropertyChanged(nameof(PublicSpeakerSharingCongregationsAndSpeakersTimestamp)); } }
        }
        /// <summary>
        /// Ends the public speaker timestamps. None of them is linked to
        /// PublicSpeakerSharingCheckpoints1 in this class, so zeroing these values through ResetAll
        /// leaves that list as it was.
        /// </summary>
        public long PublicSpeakerSharingIncomingRequestsTimestamp
        {
            get => publicSpeakerSharingIncomingRequestsTimestamp;
            set { if (publicSpeakerSharingIncomingRequestsTimestamp != value) { publicSpeakerSharingIncomingRequestsTimestamp = value; RaisePropertyChanged(nameof(PublicSpeakerSharingIncomingRequestsTimestamp)); } }
        }
        public long LiteratureRequestsTimestamp
        {
            get => literatureRequestsTimestamp;
            set { if (literatureRequestsTimestamp != value) { literatureRequestsTimestamp = value; RaisePropertyChanged(nameof(LiteratureRequestsTimestamp)); } }
        }
        public long LiteratureItemsTimestamp
        {
            get => literatureItemsTimestamp;
            set { if (literatureItemsTimestamp != value) { literatureItemsTimestamp = value; RaisePropertyChanged(nameof(LiteratureItemsTimestamp)); } }
        }
        public long PersonsTimestamp
        {
            get => personsTimestamp;
            set { if (personsTimestamp != value) { personsTimestamp = value; RaisePropertyChanged(nameof(PersonsTimestamp)); } }
        }
        public long AwayPeriodsTimestamp
        {
            get => awayPeriodsTimestamp;
            set { if (awayPeriodsTimestamp != value) { awayPeriodsTimestamp = value; RaisePropertyChanged(nameof(AwayPeriodsTimestamp)); } }
        }
        public long EmergencyContactsTimestamp
        {
            get => emergencyContactsTimestamp;
            set { if (emergencyContactsTimestamp != value) { emergencyContactsTimestamp = value; RaisePropertyChanged(nameof(EmergencyContactsTimestamp)); } }
        }
        public long PublisherReportsTimestamp
        {
            get => publisherReportsTimestamp;
            set { if (publisherReportsTimestamp != value) { publisherReportsTimestamp = value; RaisePropertyChanged(nameof(PublisherReportsTimestamp)); } }
        }
        /// <summary>
        /// CLMSchedulesTimestamp and CLMAssignmentsTimestamp have backing fields spelled
        /// cLMSchedulesTimestamp and cLMAssignmentsTimestamp, with only the first letter lowered;
        /// COVisitActivities further on follows the same rule with cOVisit, so a search for these
        /// fields must use that spelling.
        /// </summary>
        public long CLMSchedulesTimestamp
        {
            get => cLMSchedulesTimestamp;
            set { if (cLMSchedulesTimestamp != value) { cLMSchedulesTimestamp = value; RaisePropertyChanged(nameof(CLMSchedulesTimestamp)); } }
        }
        public long CLMAssignmentsTimestamp
        {
            get => cLMAssignmentsTimestamp;
            set { if (cLMAssignmentsTimestamp != value) { cLMAssignmentsTimestamp = value; RaisePropertyChanged(nameof(CLMAssignmentsTimestamp)); } }
        }
        public long LocalNeedsTimestamp
        {
            get => localNeedsTimestamp;
            set { if (localNeedsTimestamp != value) { localNeedsTimestamp = value; RaisePropertyChanged(nameof(LocalNeedsTimestamp)); } }
        }
        public long WeekendMeetingSchedulesTimestamp
        {
            get => weekendMeetingSchedulesTimestamp;
            set { if (weekendMeetingSchedulesTimestamp != value) { weekendMeetingSchedulesTimestamp = value; RaisePropertyChanged(nameof(WeekendMeetingSchedulesTimestamp)); } }
        }
        /// <summary>
        /// AssignmentsPTTimestamp, AssignmentsWeekendTimestamp and AssignmentsFieldServiceTimestamp
        /// are separate values, each with its own shard count; writing one through its setter never
        /// moves the others.
        /// </summary>
        public long AssignmentsPTTimestamp
        {
            get => assignmentsPTTimestamp;
            set { if (assignmentsPTTimestamp != value) { assignmentsPTTimestamp = value; RaisePropertyChanged(nameof(AssignmentsPTTimestamp)); } }
        }
        public long AssignmentsWeekendTimestamp
        {
            get => assignmentsWeekendTimestamp;
            set { if (assignmentsWeekendTimestamp != value) { assignmentsWeekendTimestamp = value; RaisePropertyChanged(nameof(AssignmentsWeekendTimestamp)); } }
        }
        public long AssignmentsFieldServiceTimestamp
        {
            get => assignmentsFieldServiceTimestamp;
            set { if (assignmentsFieldServiceTimestamp != value) { assignmentsFieldServiceTimestamp = value; RaisePropertyChanged(nameof(AssignmentsFieldServiceTimestamp)); } }
        }
        public long DutiesTimestamp
        {
            get => dutiesTimestamp;
            set { if (dutiesTimestamp != value) { dutiesTimestamp = value; RaisePropertyChanged(nameof(DutiesTimestamp)); } }
        }
        public long FieldServiceLocationsTimestamp
        {
            get => fieldServiceLocationsTimestamp;
            set { if (fieldServiceLocationsTimestamp != value) { fieldServiceLocationsTimestamp = value; RaisePropertyChanged(nameof(FieldServiceLocationsTimestamp)); } }
        }
        public long FieldServiceMeetingsTimestamp
        {
            get => fieldServiceMeetingsTimestamp;
            set { if (fieldServiceMeetingsTimestamp != value) { fieldServiceMeetingsTimestamp = value; RaisePropertyChanged(nameof(FieldServiceMeetingsTimestamp)); } }
        }
        public long FieldServiceTemplatesTimestamp
        {
            get => fieldServiceTemplatesTimestamp;
            set { if (fieldServiceTemplatesTimestamp != value) { fieldServiceTemplatesTimestamp = value; RaisePropertyChanged(nameof(FieldServiceTemplatesTimestamp)); } }
        }
        /// <summary>
        /// PublicWitnessingLocationsTimestamp, PublicWitnessingReservationsTimestamp and
        /// PublicWitnessingTemplatesTimestamp appear in the same relative order here, in the field
        /// list and in both chains, and each has a shard count.
        /// </summary>
        public long PublicWitnessingLocationsTimestamp
        {
            get => publicWitnessingLocationsTimestamp;
            set { if (publicWitnessingLocationsTimestamp != value) { publicWitnessingLocationsTimestamp = value; RaisePropertyChanged(nameof(PublicWitnessingLocationsTimestamp)); } }
        }
        public long PublicWitnessingReservationsTimestamp
        {
            get => publicWitnessingReservationsTimestamp;
            set { if (publicWitnessingReservationsTimestamp != value) { publicWitnessingReservationsTimestamp = value; RaisePropertyChanged(nameof(PublicWitnessingReservationsTimestamp)); } }
        }
        public long PublicWitnessingTemplatesTimestamp
        {
            get => publicWitnessingTemplatesTimestamp;
            set { if (publicWitnessingTemplatesTimestamp != value) { publicWitnessingTemplatesTimestamp = value; RaisePropertyChanged(nameof(PublicWitnessingTemplatesTimestamp)); } }
        }
        /// <summary>
        /// Declared after the public witnessing timestamps but listed before the field service ones
        /// in both chains, so its setter runs after theirs; as with every timestamp, its place in a
        /// chain changes only when its setter runs, not the value it receives.
        /// </summary>
        public long MaintenanceTasksTimestamp
        {
            get => maintenanceTasksTimestamp;
            set { if (maintenanceTasksTimestamp != value) { maintenanceTasksTimestamp = value; RaisePropertyChanged(nameof(MaintenanceTasksTimestamp)); } }
        }
        public long MaintenanceTaskCategoriesTimestamp
        {
            get => maintenanceTaskCategoriesTimestamp;
            set { if (maintenanceTaskCategoriesTimestamp != value) { maintenanceTaskCategoriesTimestamp = value; RaisePropertyChanged(nameof(MaintenanceTaskCategoriesTimestamp)); } }
        }
        public long COVisitActivitiesTimestamp
        {
            get => cOVisitActivitiesTimestamp;
            set { if (cOVisitActivitiesTimestamp != value) { cOVisitActivitiesTimestamp = value; RaisePropertyChanged(nameof(COVisitActivitiesTimestamp)); } }
        }
        public long SchedulesTimestamp
        {
            get => schedulesTimestamp;
            set { if (schedulesTimestamp != value) { schedulesTimestamp = value; RaisePropertyChanged(nameof(SchedulesTimestamp)); } }
        }
        public long RolesTimestamp
        {
            get => rolesTimestamp;
            set { if (rolesTimestamp != value) { rolesTimestamp = value; RaisePropertyChanged(nameof(RolesTimestamp)); } }
        }
        /// <summary>
        /// Has the matching TerritoriesShardCount below, while the numbered variants that follow,
        /// Territories1Timestamp through Territories3Timestamp, do not.
        /// </summary>
        public long TerritoriesTimestamp
        {
            get => territoriesTimestamp;
            set { if (territoriesTimestamp != value) { territoriesTimestamp = value; RaisePropertyChanged(nameof(TerritoriesTimestamp)); } }
        }
        public long TerritoryAddressesTimestamp
        {
            get => territoryAddressesTimestamp;
            set { if (territoryAddressesTimestamp != value) { territoryAddressesTimestamp = value; RaisePropertyChanged(nameof(TerritoryAddressesTimestamp)); } }
        }
        public long TerritoryAddressApartmentsTimestamp
        {
            get => territoryAddressApartmentsTimestamp;
            set { if (territoryAddressApartmentsTimestamp != value) { territoryAddressApartmentsTimestamp = value; RaisePropertyChanged(nameof(TerritoryAddressApartmentsTimestamp)); } }
        }
        /// <summary>
        /// Starts nine numbered timestamps, three each for territories, territory addresses and
        /// territory address apartments. None of the nine has a shard count property, so ResetAll
        /// zeroes only their timestamps; UpdateAll and ResetAll both include all nine.
        /// </summary>
        public long Territories1Timestamp
        {
            get => territories1Timestamp;
            set { if (territories1Timestamp != value) { territories1Timestamp = value; RaisePropertyChanged(nameof(Territories1Timestamp)); } }
        }
        public long Territories2Timestamp
        {
            get => territories2Timestamp;
            set { if (territories2Timestamp != value) { territories2Timestamp = value; RaisePropertyChanged(nameof(Territories2Timestamp)); } }
        }
        public long Territories3Timestamp
        {
            get => territories3Timestamp;
            set { if (territories3Timestamp != value) { territories3Timestamp = value; RaisePropertyChanged(nameof(Territories3Timestamp)); } }
        }
        public long TerritoryAddresses1Timestamp
        {
            get => territoryAddresses1Timestamp;
            set { if (territoryAddresses1Timestamp != value) { territoryAddresses1Timestamp = value; RaisePropertyChanged(nameof(TerritoryAddresses1Timestamp)); } }
        }
        public long TerritoryAddresses2Timestamp
        {
            get => territoryAddresses2Timestamp;
            set { if (territoryAddresses2Timestamp != value) { territoryAddresses2Timestamp = value; RaisePropertyChanged(nameof(TerritoryAddresses2Timestamp)); } }
        }
        public long TerritoryAddresses3Timestamp
        {
            get => territoryAddresses3Timestamp;
            set { if (territoryAddresses3Timestamp != value) { territoryAddresses3Timestamp = value; RaisePropertyChanged(nameof(TerritoryAddresses3Timestamp)); } }
        }
        public long TerritoryAddressApartments1Timestamp
        {
            get => territoryAddressApartments1Timestamp;
            set { if (territoryAddressApartments1Timestamp != value) { territoryAddressApartments1Timestamp = value; RaisePropertyChanged(nameof(TerritoryAddressApartments1Timestamp)); } }
        }
        public long TerritoryAddressApartments2Timestamp
        {
            get => territoryAddressApartments2Timestamp;
            set { if (territoryAddressApartments2Timestamp != value) { territoryAddressApartments2Timestamp = value; RaisePropertyChanged(nameof(TerritoryAddressApartments2Timestamp)); } }
        }
        public long TerritoryAddressApartments3Timestamp
        {
            get => territoryAddressApartments3Timestamp;
            set { if (territoryAddressApartments3Timestamp != value) { territoryAddressApartments3Timestamp = value; RaisePropertyChanged(nameof(TerritoryAddressApartments3Timestamp)); } }
        }
        /// <summary>
        /// From here through TerritoryLabelsTimestamp the territory timestamps have shard counts
        /// again. In both chains the last three appear as Labels, Areas, Categories, the reverse of
        /// their declaration order here.
        /// </summary>
        public long TerritoryAssignmentsTimestamp
        {
            get => territoryAssignmentsTimestamp;
            set { if (territoryAssignmentsTimestamp != value) { territoryAssignmentsTimestamp = value; RaisePropertyChanged(nameof(TerritoryAssignmentsTimestamp)); } }
        }
        public long TerritoryCampaignsTimestamp
        {
            get => territoryCampaignsTimestamp;
            set { if (territoryCampaignsTimestamp != value) { territoryCampaignsTimestamp = value; RaisePropertyChanged(nameof(TerritoryCampaignsTimestamp)); } }
        }
        public long TerritoryCategoriesTimestamp
        {
            get => territoryCategoriesTimestamp;
            set { if (territoryCategoriesTimestamp != value) { territoryCategoriesTimestamp = value; RaisePropertyChanged(nameof(TerritoryCategoriesTimestamp)); } }
        }
        public long TerritoryAreasTimestamp
        {
            get => territoryAreasTimestamp;
            set { if (territoryAreasTimestamp != value) { territoryAreasTimestamp = value; RaisePropertyChanged(nameof(TerritoryAreasTimestamp)); } }
        }
        public long TerritoryLabelsTimestamp
        {
            get => territoryLabelsTimestamp;
            set { if (territoryLabelsTimestamp != value) { territoryLabelsTimestamp = value; RaisePropertyChanged(nameof(TerritoryLabelsTimestamp)); } }
        }
        /// <summary>
        /// The only non-numbered timestamp without a shard count: there is no DevicesShardCount
        /// property and no devicesShardCount field, so ResetAll has nothing beyond the timestamp to
        /// clear for devices.
        /// </summary>
        public long DevicesTimestamp
        {
            get => devicesTimestamp;
            set { if (devicesTimestamp != value) { devicesTimestamp = value; RaisePropertyChanged(nameof(DevicesTimestamp)); } }
        }
        public long EmailTemplatesTimestamp
        {
            get => emailTemplatesTimestamp;
            set { if (emailTemplatesTimestamp != value) { emailTemplatesTimestamp = value; RaisePropertyChanged(nameof(EmailTemplatesTimestamp)); } }
        }
        /// <summary>
        /// Closes the timestamp list and is the rightmost target in both chains, so its setter is
        /// the first one invoked during UpdateAll and ResetAll, and the CongregationTimestamp
        /// setter is the last.
        /// </summary>
        public long TasksUserTimestamp
        {
            get => tasksUserTimestamp;
            set { if (tasksUserTimestamp != value) { tasksUserTimestamp = value; RaisePropertyChanged(nameof(TasksUserTimestamp)); } }
        }

        /// <summary>
        /// First of 53 int shard counts, built like the timestamps: stored and announced only when
        /// the new value differs. Nothing in this class increases them; ResetAll is the only member
        /// here that writes them, always to 0, and UpdateAll leaves them as they are. No range
        /// check exists, so negative values are stored as given.
        /// </summary>
        public int CongregationShardCount
        {
            get => congregationShardCount;
            set { if (congregationShardCount != value) { congregationShardCount = value; RaisePropertyChanged(nameof(CongregationShardCount)); } }
        }
        public int CongregationAppShardCount
        {
            get => congregationAppShardCount;
            set { if (congregationAppShardCount != value) { congregationAppShardCount = value; RaisePropertyChanged(nameof(CongregationAppShardCount)); } }
        }
        public int CongregationScheduleShardCount
        {
            get => congregationScheduleShardCount;
            set { if (congregationScheduleShardCount != value) { congregationScheduleShardCount = value; RaisePropertyChanged(nameof(CongregationScheduleShardCount)); } }
        }
        public int CongregationTerritoryShardCount
        {
            get => congregationTerritoryShardCount;
            set { if (congregationTerritoryShardCount != value) { congregationTerritoryShardCount = value; RaisePropertyChanged(nameof(CongregationTerritoryShardCount)); } }
        }
        public int CongregationAnnouncementsShardCount
        {
            get => congregationAnnouncementsShardCount;
            set { if (congregationAnnouncementsShardCount != value) { congregationAnnouncementsShardCount = value; RaisePropertyChanged(nameof(CongregationAnnouncementsShardCount)); } }
        }
        public int CongregationDocumentsShardCount
        {
            get => congregationDocumentsShardCount;
            set { if (congregationDocumentsShardCount != value) { congregationDocumentsShardCount = value; RaisePropertyChanged(nameof(CongregationDocumentsShardCount)); } }
        }
        public int CongregationEventsShardCount
        {
            get => congregationEventsShardCount;
            set { if (congregationEventsShardCount != value) { congregationEventsShardCount = value; RaisePropertyChanged(nameof(CongregationEventsShardCount)); } }
        }
        public int CongregationFieldServiceReportsShardCount
        {
            get => congregationFieldServiceReportsShardCount;
            set { if (congregationFieldServiceReportsShardCount != value) { congregationFieldServiceReportsShardCount = value; RaisePropertyChanged(nameof(CongregationFieldServiceReportsShardCount)); } }
        }
        public int FieldServiceGroupsShardCount
        {
            get => fieldServiceGroupsShardCount;
            set { if (fieldServiceGroupsShardCount != value) { fieldServiceGroupsShardCount = value; RaisePropertyChanged(nameof(FieldServiceGroupsShardCount)); } }
        }
        public int OtherGroupsShardCount
        {
            get => otherGroupsShardCount;
            set { if (otherGroupsShardCount != value) { otherGroupsShardCount = value; RaisePropertyChanged(nameof(OtherGroupsShardCount)); } }
        }
        public int FamiliesShardCount
        {
            get => familiesShardCount;
            set { if (familiesShardCount != value) { familiesShardCount = value; RaisePropertyChanged(nameof(FamiliesShardCount)); } }
        }
        public int MeetingAttendanceRecordsShardCount
        {
            get => meetingAttendanceRecordsShardCount;
            set { if (meetingAttendanceRecordsShardCount != value) { meetingAttendanceRecordsShardCount = value; RaisePropertyChanged(nameof(MeetingAttendanceRecordsShardCount)); } }
        }
        public int CircuitsShardCount
        {
            get => circuitsShardCount;
            set { if (circuitsShardCount != value) { circuitsShardCount = value; RaisePropertyChanged(nameof(CircuitsShardCount)); } }
        }
        public int PublicSpeakerCongregationsShardCount
        {
            get => publicSpeakerCongregationsShardCount;
            set { if (publicSpeakerCongregationsShardCount != value) { publicSpeakerCongregationsShardCount = value; RaisePropertyChanged(nameof(PublicSpeakerCongregationsShardCount)); } }
        }
        public int PublicSpeakersShardCount
        {
            get => publicSpeakersShardCount;
            set { if (publicSpeakersShardCount != value) { publicSpeakersShardCount = value; RaisePropertyChanged(nameof(PublicSpeakersShardCount)); } }
        }
        public int PublicSpeakerRequestsShardCount
        {
            get => publicSpeakerRequestsShardCount;
            set { if (publicSpeakerRequestsShardCount != value) { publicSpeakerRequestsShardCount = value; RaisePropertyChanged(nameof(PublicSpeakerRequestsShardCount)); } }
        }
        public int PublicSpeakerSharingCongregationsAndSpeakersShardCount
        {
            get => publicSpeakerSharingCongregationsAndSpeakersShardCount;
            set { if (publicSpeakerSharingCongregationsAndSpeakersShardCount != value) { publicSpeakerSharingCongregationsAndSpeakersShardCount = value; RaisePropertyChanged(nameof(PublicSpeakerSharingCongregationsAndSpeakersShardCount)); } }
        }
        public int PublicSpeakerSharingIncomingRequestsShardCount
        {
            get => publicSpeakerSharingIncomingRequestsShardCount;
            set { if (publicSpeakerSharingIncomingRequestsShardCount != value) { publicSpeakerSharingIncomingRequestsShardCount = value; RaisePropertyChanged(nameof(PublicSpeakerSharingIncomingRequestsShardCount)); } }
        }
        public int LiteratureRequestsShardCount
        {
            get => literatureRequestsShardCount;
            set { if (literatureRequestsShardCount != value) { literatureRequestsShardCount = value; RaisePropertyChanged(nameof(LiteratureRequestsShardCount)); } }
        }
        public int LiteratureItemsShardCount
        {
            get => literatureItemsShardCount;
            set { if (literatureItemsShardCount != value) { literatureItemsShardCount = value; RaisePropertyChanged(nameof(LiteratureItemsShardCount)); } }
        }
        /// <summary>
        /// Like every shard count, this one is independent of its timestamp: setting
        /// PersonsTimestamp leaves it alone, and only ResetAll writes both in one call.
        /// </summary>
        public int PersonsShardCount
        {
            get => personsShardCount;
            set { if (personsShardCount != value) { personsShardCount = value; RaisePropertyChanged(nameof(PersonsShardCount)); } }
        }
        public int AwayPeriodsShardCount
        {
            get => awayPeriodsShardCount;
            set { if (awayPeriodsShardCount != value) { awayPeriodsShardCount = value; RaisePropertyChanged(nameof(AwayPeriodsShardCount)); } }
        }
        public int EmergencyContactsShardCount
        {
            get => emergencyContactsShardCount;
            set { if (emergencyContactsShardCount != value) { emergencyContactsShardCount = value; RaisePropertyChanged(nameof(EmergencyContactsShardCount)); } }
        }
        public int PublisherReportsShardCount
        {
            get => publisherReportsShardCount;
            set { if (publisherReportsShardCount != value) { publisherReportsShardCount = value; RaisePropertyChanged(nameof(PublisherReportsShardCount)); } }
        }
        public int CLMSchedulesShardCount
        {
            get => cLMSchedulesShardCount;
            set { if (cLMSchedulesShardCount != value) { cLMSchedulesShardCount = value; RaisePropertyChanged(nameof(CLMSchedulesShardCount)); } }
        }
        public int CLMAssignmentsShardCount
        {
            get => cLMAssignmentsShardCount;
            set { if (cLMAssignmentsShardCount != value) { cLMAssignmentsShardCount = value; RaisePropertyChanged(nameof(CLMAssignmentsShardCount)); } }
        }
        public int LocalNeedsShardCount
        {
            get => localNeedsShardCount;
            set { if (localNeedsShardCount != value) { localNeedsShardCount = value; RaisePropertyChanged(nameof(LocalNeedsShardCount)); } }
        }
        public int WeekendMeetingSchedulesShardCount
        {
            get => weekendMeetingSchedulesShardCount;
            set { if (weekendMeetingSchedulesShardCount != value) { weekendMeetingSchedulesShardCount = value; RaisePropertyChanged(nameof(WeekendMeetingSchedulesShardCount)); } }
        }
        public int AssignmentsPTShardCount
        {
            get => assignmentsPTShardCount;
            set { if (assignmentsPTShardCount != value) { assignmentsPTShardCount = value; RaisePropertyChanged(nameof(AssignmentsPTShardCount)); } }
        }
        public int AssignmentsWeekendShardCount
        {
            get => assignmentsWeekendShardCount;
            set { if (assignmentsWeekendShardCount != value) { assignmentsWeekendShardCount = value; RaisePropertyChanged(nameof(AssignmentsWeekendShardCount)); } }
        }
        public int AssignmentsFieldServiceShardCount
        {
            get => assignmentsFieldServiceShardCount;
            set { if (assignmentsFieldServiceShardCount != value) { assignmentsFieldServiceShardCount = value; RaisePropertyChanged(nameof(AssignmentsFieldServiceShardCount)); } }
        }
        public int DutiesShardCount
        {
            get => dutiesShardCount;
            set { if (dutiesShardCount != value) { dutiesShardCount = value; RaisePropertyChanged(nameof(DutiesShardCount)); } }
        }
        public int FieldServiceLocationsShardCount
        {
            get => fieldServiceLocationsShardCount;
            set { if (fieldServiceLocationsShardCount != value) { fieldServiceLocationsShardCount = value; RaisePropertyChanged(nameof(FieldServiceLocationsShardCount)); } }
        }
        public int FieldServiceMeetingsShardCount
        {
            get => fieldServiceMeetingsShardCount;
            set { if (fieldServiceMeetingsShardCount != value) { fieldServiceMeetingsShardCount = value; RaisePropertyChanged(nameof(FieldServiceMeetingsShardCount)); } }
        }
        public int FieldServiceTemplatesShardCount
        {
            get => fieldServiceTemplatesShardCount;
            set { if (fieldServiceTemplatesShardCount != value) { fieldServiceTemplatesShardCount = value; RaisePropertyChanged(nameof(FieldServiceTemplatesShardCount)); } }
        }
        public int PublicWitnessingLocationsShardCount
        {
            get => publicWitnessingLocationsShardCount;
            set { if (publicWitnessingLocationsShardCount != value) { publicWitnessingLocationsShardCount = value; RaisePropertyChanged(nameof(PublicWitnessingLocationsShardCount)); } }
        }
        public int PublicWitnessingReservationsShardCount
        {
            get => publicWitnessingReservationsShardCount;
            set { if (publicWitnessingReservationsShardCount != value) { publicWitnessingReservationsShardCount = value; RaisePropertyChanged(nameof(PublicWitnessingReservationsShardCount)); } }
        }
        public int PublicWitnessingTemplatesShardCount
        {
            get => publicWitnessingTemplatesShardCount;
            set { if (publicWitnessingTemplatesShardCount != value) { publicWitnessingTemplatesShardCount = value; RaisePropertyChanged(nameof(PublicWitnessingTemplatesShardCount)); } }
        }
        public int MaintenanceTasksShardCount
        {
            get => maintenanceTasksShardCount;
            set { if (maintenanceTasksShardCount != value) { maintenanceTasksShardCount = value; RaisePropertyChanged(nameof(MaintenanceTasksShardCount)); } }
        }
        public int MaintenanceTaskCategoriesShardCount
        {
            get => maintenanceTaskCategoriesShardCount;
            set { if (maintenanceTaskCategoriesShardCount != value) { maintenanceTaskCategoriesShardCount = value; RaisePropertyChanged(nameof(MaintenanceTaskCategoriesShardCount)); } }
        }
        public int COVisitActivitiesShardCount
        {
            get => cOVisitActivitiesShardCount;
            set { if (cOVisitActivitiesShardCount != value) { cOVisitActivitiesShardCount = value; RaisePropertyChanged(nameof(COVisitActivitiesShardCount)); } }
        }
        public int SchedulesShardCount
        {
            get => schedulesShardCount;
            set { if (schedulesShardCount != value) { schedulesShardCount = value; RaisePropertyChanged(nameof(SchedulesShardCount)); } }
        }
        public int RolesShardCount
        {
            get => rolesShardCount;
            set { if (rolesShardCount != value) { rolesShardCount = value; RaisePropertyChanged(nameof(RolesShardCount)); } }
        }
        public int TerritoriesShardCount
        {
            get => territoriesShardCount;
            set { if (territoriesShardCount != value) { territoriesShardCount = value; RaisePropertyChanged(nameof(TerritoriesShardCount)); } }
        }
        public int TerritoryAddressesShardCount
        {
            get => territoryAddressesShardCount;
            set { if (territoryAddressesShardCount != value) { territoryAddressesShardCount = value; RaisePropertyChanged(nameof(TerritoryAddressesShardCount)); } }
        }
        public int TerritoryAddressApartmentsShardCount
        {
            get => territoryAddressApartmentsShardCount;
            set { if (territoryAddressApartmentsShardCount != value) { territoryAddressApartmentsShardCount = value; RaisePropertyChanged(nameof(TerritoryAddressApartmentsShardCount)); } }
        }
        public int TerritoryAssignmentsShardCount
        {
            get => territoryAssignmentsShardCount;
            set { if (territoryAssignmentsShardCount != value) { territoryAssignmentsShardCount = value; RaisePropertyChanged(nameof(TerritoryAssignmentsShardCount)); } }
        }
        public int TerritoryCampaignsShardCount
        {
            get => territoryCampaignsShardCount;
            set { if (territoryCampaignsShardCount != value) { territoryCampaignsShardCount = value; RaisePropertyChanged(nameof(TerritoryCampaignsShardCount)); } }
        }
        public int TerritoryCategoriesShardCount
        {
            get => territoryCategoriesShardCount;
            set { if (territoryCategoriesShardCount != value) { territoryCategoriesShardCount = value; RaisePropertyChanged(nameof(TerritoryCategoriesShardCount)); } }
        }
        public int TerritoryAreasShardCount
        {
            get => territoryAreasShardCount;
            set { if (territoryAreasShardCount != value) { territoryAreasShardCount = value; RaisePropertyChanged(nameof(TerritoryAreasShardCount)); } }
        }
        public int TerritoryLabelsShardCount
        {
            get => territoryLabelsShardCount;
            set { if (territoryLabelsShardCount != value) { territoryLabelsShardCount = value; RaisePropertyChanged(nameof(TerritoryLabelsShardCount)); } }
        }
        /// <summary>
        /// EmailTemplatesShardCount and TasksUserShardCount end the list. The shard list is ten
        /// entries shorter than the timestamp list, 53 against 63, and the gap is exactly
        /// DevicesTimestamp plus the nine numbered territory timestamps.
        /// </summary>
        public int EmailTemplatesShardCount
        {
            get => emailTemplatesShardCount;
            set { if (emailTemplatesShardCount != value) { emailTemplatesShardCount = value; RaisePropertyChanged(nameof(EmailTemplatesShardCount)); } }
        }
        public int TasksUserShardCount
        {
            get => tasksUserShardCount;
            set { if (tasksUserShardCount != value) { tasksUserShardCount = value; RaisePropertyChanged(nameof(TasksUserShardCount)); } }
        }

        /// <summary>
        /// Stamps every one of the 63 timestamps with the same value, obtained from a single read
        /// of HelperMethods.GetTimestampUtcNow. Shard counts, PendingEnableNWSMobile, both
        /// dictionaries and the checkpoint list are left untouched. Each timestamp raises
        /// PropertyChanged only if its old value differed, so two calls that get the same reading
        /// raise events only the first time; if the helper yields a new value on each read, the
        /// second call raises all 63 again.
        /// </summary>
        public void UpdateAll()
        {
            // C# evaluates a chained assignment right to left and hands the assigned value, not a
            // getter result, to each next setter, so the helper is read once and the
            // TasksUserTimestamp setter runs first. Example: if the read yields 500,
            // CongregationTimestamp already holds 500 and all others hold 0, 62 setters store 500
            // and raise events, and the CongregationTimestamp setter sees no change and stays
            // silent. A new timestamp property must be added to this chain and to the one in
            // ResetAll, or both will skip it.
            CongregationTimestamp = CongregationAppTimestamp = CongregationScheduleTimestamp = CongregationTerritoryTimestamp = CongregationAnnouncementsTimestamp = CongregationDocumentsTimestamp = CongregationEventsTimestamp = CongregationFieldServiceReportsTimestamp = FieldServiceGroupsTimestamp = OtherGroupsTimestamp = FamiliesTimestamp = CircuitsTimestamp = PublicSpeakerCongregationsTimestamp = PublicSpeakersTimestamp = PublicSpeakerRequestsTimestamp = PublicSpeakerSharingCongregationsAndSpeakersTimestamp = PublicSpeakerSharingIncomingRequestsTimestamp = MeetingAttendanceRecordsTimestamp = LiteratureRequestsTimestamp = LiteratureItemsTimestamp = PersonsTimestamp = AwayPeriodsTimestamp = EmergencyContactsTimestamp = PublisherReportsTimestamp = CLMSchedulesTimestamp = CLMAssignmentsTimestamp = LocalNeedsTimestamp = WeekendMeetingSchedulesTimestamp = AssignmentsPTTimestamp = AssignmentsWeekendTimestamp = AssignmentsFieldServiceTimestamp = DutiesTimestamp = MaintenanceTasksTimestamp = MaintenanceTaskCategoriesTimestamp = FieldServiceLocationsTimestamp = FieldServiceMeetingsTimestamp = FieldServiceTemplatesTimestamp = PublicWitnessingLocationsTimestamp = PublicWitnessingReservationsTimestamp = PublicWitnessingTemplatesTimestamp = COVisitActivitiesTimestamp = SchedulesTimestamp = RolesTimestamp = TerritoriesTimestamp = TerritoryAddressesTimestamp = TerritoryAddressApartmentsTimestamp = Territories1Timestamp = Territories2Timestamp = Territories3Timestamp = TerritoryAddresses1Timestamp = TerritoryAddresses2Timestamp = TerritoryAddresses3Timestamp = TerritoryAddressApartments1Timestamp = TerritoryAddressApartments2Timestamp = TerritoryAddressApartments3Timestamp = TerritoryAssignmentsTimestamp = TerritoryCampaignsTimestamp = TerritoryLabelsTimestamp = TerritoryAreasTimestamp = TerritoryCategoriesTimestamp = DevicesTimestamp = EmailTemplatesTimestamp = TasksUserTimestamp = HelperMethods.GetTimestampUtcNow;
        }
        /// <summary>
        /// Brings the instance back to its starting state: flag to null, both dictionaries emptied
        /// in place, all 63 timestamps and all 53 shard counts to 0. The checkpoint list is not
        /// part of it. On an object that is already reset, no PropertyChanged events fire, because
        /// every guarded setter sees an unchanged value.
        /// </summary>
        public void ResetAll()
        {
            // Moving true or false to null counts as a change under the lifted comparison and
            // raises one event; a flag already null raises none.
            PendingEnableNWSMobile = null;
            // Clear empties the current dictionary object and raises no notification; if null had
            // been assigned through the setter, this line would throw NullReferenceException and
            // the remaining steps would not run.
            AppliedPushIDs.Clear();
            // Clears in place like the line above, with no notification, so bound views that show
            // either dictionary are not told about these clears.
            PendingPushes.Clear();
            // Zeroes all 63 timestamps through the same right-to-left chain as UpdateAll, with the
            // 0L literal giving a long; only timestamps that were not already 0 raise
            // PropertyChanged.
            CongregationTimestamp = CongregationAppTimestamp = CongregationScheduleTimestamp = CongregationTerritoryTimestamp = CongregationAnnouncementsTimestamp = CongregationDocumentsTimestamp = CongregationEventsTimestamp = CongregationFieldServiceReportsTimestamp = FieldServiceGroupsTimestamp = OtherGroupsTimestamp = FamiliesTimestamp = CircuitsTimestamp = PublicSpeakerCongregationsTimestamp = PublicSpeakersTimestamp = PublicSpeakerRequestsTimestamp = PublicSpeakerSharingCongregationsAndSpeakersTimestamp = PublicSpeakerSharingIncomingRequestsTimestamp = MeetingAttendanceRecordsTimestamp = LiteratureRequestsTimestamp = LiteratureItemsTimestamp = PersonsTimestamp = AwayPeriodsTimestamp = EmergencyContactsTimestamp = PublisherReportsTimestamp = CLMSchedulesTimestamp = CLMAssignmentsTimestamp = LocalNeedsTimestamp = WeekendMeetingSchedulesTimestamp = AssignmentsPTTimestamp = AssignmentsWeekendTimestamp = AssignmentsFieldServiceTimestamp = DutiesTimestamp = MaintenanceTasksTimestamp = MaintenanceTaskCategoriesTimestamp = FieldServiceLocationsTimestamp = FieldServiceMeetingsTimestamp = FieldServiceTemplatesTimestamp = PublicWitnessingLocationsTimestamp = PublicWitnessingReservationsTimestamp = PublicWitnessingTemplatesTimestamp = COVisitActivitiesTimestamp = SchedulesTimestamp = RolesTimestamp = TerritoriesTimestamp = TerritoryAddressesTimestamp = TerritoryAddressApartmentsTimestamp = Territories1Timestamp = Territories2Timestamp = Territories3Timestamp = TerritoryAddresses1Timestamp = TerritoryAddresses2Timestamp = TerritoryAddresses3Timestamp = TerritoryAddressApartments1Timestamp = TerritoryAddressApartments2Timestamp = TerritoryAddressApartments3Timestamp = TerritoryAssignmentsTimestamp = TerritoryCampaignsTimestamp = TerritoryLabelsTimestamp = TerritoryAreasTimestamp = TerritoryCategoriesTimestamp = DevicesTimestamp = EmailTemplatesTimestamp = TasksUserTimestamp = 0L;
            // Zeroes all 53 shard counts in the same manner. The ten timestamps without a shard
            // count, DevicesTimestamp and the nine numbered territory ones, have no entry here.
            CongregationShardCount = CongregationAppShardCount = CongregationScheduleShardCount = CongregationTerritoryShardCount = CongregationAnnouncementsShardCount = CongregationDocumentsShardCount = CongregationEventsShardCount = CongregationFieldServiceReportsShardCount = FieldServiceGroupsShardCount = OtherGroupsShardCount = FamiliesShardCount = CircuitsShardCount = PublicSpeakerCongregationsShardCount = PublicSpeakersShardCount = PublicSpeakerRequestsShardCount = PublicSpeakerSharingCongregationsAndSpeakersShardCount = PublicSpeakerSharingIncomingRequestsShardCount = MeetingAttendanceRecordsShardCount = LiteratureRequestsShardCount = LiteratureItemsShardCount = PersonsShardCount = AwayPeriodsShardCount = EmergencyContactsShardCount = PublisherReportsShardCount = CLMSchedulesShardCount = CLMAssignmentsShardCount = LocalNeedsShardCount = WeekendMeetingSchedulesShardCount = AssignmentsPTShardCount = AssignmentsWeekendShardCount = AssignmentsFieldServiceShardCount = DutiesShardCount = MaintenanceTasksShardCount = MaintenanceTaskCategoriesShardCount = FieldServiceLocationsShardCount = FieldServiceMeetingsShardCount = FieldServiceTemplatesShardCount = PublicWitnessingLocationsShardCount = PublicWitnessingReservationsShardCount = PublicWitnessingTemplatesShardCount = COVisitActivitiesShardCount = SchedulesShardCount = RolesShardCount = TerritoriesShardCount = TerritoryAddressesShardCount = TerritoryAddressApartmentsShardCount = TerritoryAssignmentsShardCount = TerritoryCampaignsShardCount = TerritoryLabelsShardCount = TerritoryAreasShardCount = TerritoryCategoriesShardCount = EmailTemplatesShardCount = TasksUserShardCount = 0;
        }

        /// <summary>
        /// Backing store for PendingEnableNWSMobile; its default null is also what ResetAll writes.
        /// </summary>
        private bool? pendingEnableNWSMobile;
        /// <summary>
        /// Backing fields for the 63 timestamp properties start at the long default 0, the same
        /// value ResetAll writes, so a zero timestamp cannot tell a new instance from a reset one.
        /// </summary>
        private long congregationTimestamp;
        private long congregationAppTimestamp;
        private long congregationScheduleTimestamp;
        private long congregationTerritoryTimestamp;
        private long congregationAnnouncementsTimestamp;
        private long congregationDocumentsTimestamp;
        private long congregationEventsTimestamp;
        private long congregationFieldServiceReportsTimestamp;
        private long fieldServiceGroupsTimestamp;
        private long otherGroupsTimestamp;
        private long familiesTimestamp;
        private long meetingAttendanceRecordsTimestamp;
        private long circuitsTimestamp;
        private long publicSpeakerCongregationsTimestamp;
        private long publicSpeakersTimestamp;
        private long publicSpeakerRequestsTimestamp;
        private long publicSpeakerSharingCongregationsAndSpeakersTimestamp;
        private long publicSpeakerSharingIncomingRequestsTimestamp;
        private long literatureRequestsTimestamp;
        private long literatureItemsTimestamp;
        private long personsTimestamp;
        private long awayPeriodsTimestamp;
        private long emergencyContactsTimestamp;
        private long publisherReportsTimestamp;
        private long cLMSchedulesTimestamp;
        private long cLMAssignmentsTimestamp;
        private long localNeedsTimestamp;
        private long weekendMeetingSchedulesTimestamp;
        private long assignmentsPTTimestamp;
        private long assignmentsWeekendTimestamp;
        private long assignmentsFieldServiceTimestamp;
        private long dutiesTimestamp;
        private long fieldServiceLocationsTimestamp;
        private long fieldServiceMeetingsTimestamp;
        private long fieldServiceTemplatesTimestamp;
        private long publicWitnessingLocationsTimestamp;
        private long publicWitnessingReservationsTimestamp;
        private long publicWitnessingTemplatesTimestamp;
        private long maintenanceTasksTimestamp;
        private long maintenanceTaskCategoriesTimestamp;
        private long cOVisitActivitiesTimestamp;
        private long schedulesTimestamp;
        private long rolesTimestamp;
        private long territoriesTimestamp;
        private long territoryAddressesTimestamp;
        private long territoryAddressApartmentsTimestamp;
        private long territories1Timestamp;
        private long territories2Timestamp;
        private long territories3Timestamp;
        private long territoryAddresses1Timestamp;
        private long territoryAddresses2Timestamp;
        private long territoryAddresses3Timestamp;
        private long territoryAddressApartments1Timestamp;
        private long territoryAddressApartments2Timestamp;
        private long territoryAddressApartments3Timestamp;
        private long territoryAssignmentsTimestamp;
        private long territoryCampaignsTimestamp;
        private long territoryCategoriesTimestamp;
        private long territoryAreasTimestamp;
        private long territoryLabelsTimestamp;
        private long devicesTimestamp;
        private long emailTemplatesTimestamp;
        private long tasksUserTimestamp;
        /// <summary>
        /// Backing fields for the 53 shard counts start at the int default 0, the only value this
        /// class itself writes to them; any other value comes from callers through the properties.
        /// </summary>
        private int congregationShardCount;
        private int congregationAppShardCount;
        private int congregationScheduleShardCount;
        private int congregationTerritoryShardCount;
        private int congregationAnnouncementsShardCount;
        private int congregationDocumentsShardCount;
        private int congregationEventsShardCount;
        private int congregationFieldServiceReportsShardCount;
        private int fieldServiceGroupsShardCount;
        private int otherGroupsShardCount;
        private int familiesShardCount;
        private int meetingAttendanceRecordsShardCount;
        private int circuitsShardCount;
        private int publicSpeakerCongregationsShardCount;
        private int publicSpeakersShardCount;
        private int publicSpeakerRequestsShardCount;
        private int publicSpeakerSharingCongregationsAndSpeakersShardCount;
        private int publicSpeakerSharingIncomingRequestsShardCount;
        private int literatureRequestsShardCount;
        private int literatureItemsShardCount;
        private int personsShardCount;
        private int awayPeriodsShardCount;
        private int emergencyContactsShardCount;
        private int publisherReportsShardCount;
        private int cLMSchedulesShardCount;
        private int cLMAssignmentsShardCount;
        private int localNeedsShardCount;
        private int weekendMeetingSchedulesShardCount;
        private int assignmentsPTShardCount;
        private int assignmentsWeekendShardCount;
        private int assignmentsFieldServiceShardCount;
        private int dutiesShardCount;
        private int fieldServiceLocationsShardCount;
        private int fieldServiceMeetingsShardCount;
        private int fieldServiceTemplatesShardCount;
        private int publicWitnessingLocationsShardCount;
        private int publicWitnessingReservationsShardCount;
        private int publicWitnessingTemplatesShardCount;
        private int maintenanceTasksShardCount;
        private int maintenanceTaskCategoriesShardCount;
        private int cOVisitActivitiesShardCount;
        private int schedulesShardCount;
        private int rolesShardCount;
        private int territoriesShardCount;
        private int territoryAddressesShardCount;
        private int territoryAddressApartmentsShardCount;
        private int territoryAssignmentsShardCount;
        private int territoryCampaignsShardCount;
        private int territoryCategoriesShardCount;
        private int territoryAreasShardCount;
        private int territoryLabelsShardCount;
        private int emailTemplatesShardCount;
        private int tasksUserShardCount;
        /// <summary>
        /// The initializer creates an empty dictionary per instance, so instances share one only if
        /// a caller assigns the same object to two of them through the setter.
        /// </summary>
        private Dictionary<DataTypes, string?> appliedPushIDs = new();
        /// <summary>
        /// Created the same way per instance; ResetAll needs this object to exist because it calls
        /// Clear on it.
        /// </summary>
        private Dictionary<DataTypes, bool> pendingPushes = new();
        /// <summary>
        /// Created empty per instance and, unlike the two dictionaries, never emptied by ResetAll.
        /// </summary>
        private List<PublicSpeakerSharingCheckpoint1> publicSpeakerSharingCheckpoints1 = new();
    }
}
