/*
 * Holds MainViewModel's page and sub-page view models as settable properties, plus the
 * IsProcessingQuickStep flag. The properties are grouped by name prefix: congregation, sharing,
 * groups and families, field service reports, territories, literature, persons, schedules,
 * printing, app and help. Every public setter but one follows the same three steps: compare the
 * incoming value with the backing field using !=, store it, then call RaisePropertyChanged from
 * ObservableObject with the property's own name taken through nameof. Listeners are therefore told
 * about a page only when a different object is assigned. PublicSpeakerSharingViewModel1 is the
 * exception: its setter is private and announces nothing.
 */
using MicroMvvm;

namespace PublicSpeakerSharing
{
    internal sealed partial class MainViewModel : ObservableObject
    {
        /// <summary>
        /// A plain bool compared by value. Setting true while it is already true stores nothing and
        /// raises nothing. A true, true, false sequence of writes from false therefore produces two
        /// notifications, one per real change.
        /// </summary>
        public bool IsProcessingQuickStep
        {
            get => isProcessingQuickStep;
            set
            {
                // The guard keeps repeated assignments silent. Without it, every write, even one
                // that repeats the current value, would call RaisePropertyChanged.
                if (isProcessingQuickStep != value)
                {
                    // The field is stored before the notification. Anything RaisePropertyChanged
                    // triggers that reads the getter sees the new value, not the old one.
                    isProcessingQuickStep = value;
                    // nameof yields the string "IsProcessingQuickStep" at compile time, so
                    // renaming the property also renames the announced name. The same holds for
                    // every setter in this class.
                    RaisePropertyChanged(nameof(IsProcessingQuickStep));
                }
            }
        }

        /// <summary>
        /// The declared type is PlaceholderViewModel. Bindings through ErrorLoadingViewModel reach
        /// only the members of that type.
        /// </summary>
        public PlaceholderViewModel ErrorLoadingViewModel
        {
            get => errorLoadingViewModel;
            set
            {
                // For a type that keeps the default reference comparison, this checks identity.
                // Assigning the same instance again is silent, while assigning null over a set
                // page is announced once.
                if (errorLoadingViewModel != value)
                {
                    errorLoadingViewModel = value;
                    RaisePropertyChanged(nameof(ErrorLoadingViewModel));
                }
            }
        }

        /// <summary>
        /// The property is named WelcomeViewModel but typed PolicyAgreementViewModel. Searches for
        /// where this page is used should follow the property name, not the type name.
        /// </summary>
        public PolicyAgreementViewModel WelcomeViewModel
        {
            get => welcomeViewModel;
            set
            {
                if (welcomeViewModel != value)
                {
                    welcomeViewModel = value;
                    RaisePropertyChanged(nameof(WelcomeViewModel));
                }
            }
        }

        /// <summary>
        /// The getter only returns the backing field; it creates nothing on first read.
        /// </summary>
        public GettingStartedPageViewModel GettingStartedViewModel
        {
            get => gettingStartedViewModel;
            set
            {
                if (gettingStartedViewModel != value)
                {
                    gettingStartedViewModel = value;
                    RaisePropertyChanged(nameof(GettingStartedViewModel));
                }
            }
        }

        /// <summary>
        /// Holds a ProgramAwareViewModel. The Congregation prefix groups it with the overview,
        /// calendar, information and sharing pages below. Each page keeps its own field, so
        /// swapping one leaves the others untouched.
        /// </summary>
        public ProgramAwareViewModel CongregationViewModel
        {
            get => congregationViewModel;
            set
            {
                if (congregationViewModel != value)
                {
                    congregationViewModel = value;
                    RaisePropertyChanged(nameof(CongregationViewModel));
                }
            }
        }

        /// <summary>
        /// Replacing the overview announces only CongregationOverviewViewModel and not
        /// CongregationViewModel, because each setter names only itself.
        /// </summary>
        public ComparisonStatisticsViewModel CongregationOverviewViewModel
        {
            get => congregationOverviewViewModel;
            set
            {
                if (congregationOverviewViewModel != value)
                {
                    congregationOverviewViewModel = value;
                    RaisePropertyChanged(nameof(CongregationOverviewViewModel));
                }
            }
        }

        /// <summary>
        /// Holds a CalendarViewModel. LiteratureItemsViewModel further down holds a CalendarModule,
        /// which is a different type, so the two are not interchangeable.
        /// </summary>
        public CalendarViewModel CongregationCalendarViewModel
        {
            get => congregationCalendarViewModel;
            set
            {
                if (congregationCalendarViewModel != value)
                {
                    congregationCalendarViewModel = value;
                    RaisePropertyChanged(nameof(CongregationCalendarViewModel));
                }
            }
        }

        /// <summary>
        /// The name says Information but the type is CongregationSettingsViewModel. Members reached
        /// through this property are the settings type's members.
        /// </summary>
        public CongregationSettingsViewModel CongregationInformationViewModel
        {
            get => congregationInformationViewModel;
            set
            {
                if (congregationInformationViewModel != value)
                {
                    congregationInformationViewModel = value;
                    RaisePropertyChanged(nameof(CongregationInformationViewModel));
                }
            }
        }

        /// <summary>
        /// The property and its type share the name CongregationSharingViewModel, which C# permits.
        /// In an expression inside this class, the simple name refers to this property.
        /// </summary>
        public CongregationSharingViewModel CongregationSharingViewModel
        {
            get => congregationSharingViewModel;
            set
            {
                if (congregationSharingViewModel != value)
                {
                    congregationSharingViewModel = value;
                    RaisePropertyChanged(nameof(CongregationSharingViewModel));
                }
            }
        }

        /// <summary>
        /// This is the first of four sharing sub-pages (overview, shared persons, logs, problems).
        /// The overview is held as a SharingPermissionsViewModel.
        /// </summary>
        public SharingPermissionsViewModel CongregationSharingOverviewViewModel
        {
            get => congregationSharingOverviewViewModel;
            set
            {
                if (congregationSharingOverviewViewModel != value)
                {
                    congregationSharingOverviewViewModel = value;
                    RaisePropertyChanged(nameof(CongregationSharingOverviewViewModel));
                }
            }
        }

        public CongregationSharingSharedPersonsViewModel CongregationSharingSharedPersonsViewModel
        {
            get => congregationSharingSharedPersonsViewModel;
            set
            {
                // The same guard as the other setters applies, so reassigning the current
                // shared-persons page raises nothing.
                if (congregationSharingSharedPersonsViewModel != value)
                {
                    congregationSharingSharedPersonsViewModel = value;
                    RaisePropertyChanged(nameof(CongregationSharingSharedPersonsViewModel));
                }
            }
        }

        /// <summary>
        /// Holds the sharing logs page as a SharingLogsViewModel. It is separate from
        /// AppLogsViewModel and HelpLogsViewModel, which hold other log types.
        /// </summary>
        public SharingLogsViewModel CongregationSharingSharingLogsViewModel
        {
            get => congregationSharingSharingLogsViewModel;
            set
            {
                if (congregationSharingSharingLogsViewModel != value)
                {
                    congregationSharingSharingLogsViewModel = value;
                    RaisePropertyChanged(nameof(CongregationSharingSharingLogsViewModel));
                }
            }
        }

        /// <summary>
        /// The sharing-problems page is held as a SharedDataViewModel. The name and type differ, so
        /// search by the property name to find its users.
        /// </summary>
        public SharedDataViewModel CongregationSharingSharingProblemsViewModel
        {
            get => congregationSharingSharingProblemsViewModel;
            set
            {
                if (congregationSharingSharingProblemsViewModel != value)
                {
                    congregationSharingSharingProblemsViewModel = value;
                    RaisePropertyChanged(nameof(CongregationSharingSharingProblemsViewModel));
                }
            }
        }
        /// <summary>
        /// Typed CongregationBoardViewModel but named without the Congregation prefix. It sits
        /// after the sharing group and carries no sharing prefix either.
        /// </summary>
        public CongregationBoardViewModel InformationBoardViewModel
        {
            get => informationBoardViewModel;
            set
            {
                if (informationBoardViewModel != value)
                {
                    informationBoardViewModel = value;
                    RaisePropertyChanged(nameof(InformationBoardViewModel));
                }
            }
        }
        /// <summary>
        /// The property name is plural (CongregationEventsViewModel), but the type is singular
        /// (CongregationEventViewModel). The two differ by one letter.
        /// </summary>
        public CongregationEventViewModel CongregationEventsViewModel
        {
            get => congregationEventsViewModel;
            set
            {
                if (congregationEventsViewModel != value)
                {
                    congregationEventsViewModel = value;
                    RaisePropertyChanged(nameof(CongregationEventsViewModel));
                }
            }
        }

        /// <summary>
        /// The declared type is BindableModel. Only that type's members are reachable through this
        /// property without a cast, even if a more specific object is assigned.
        /// </summary>
        public BindableModel GroupsAndFamiliesViewModel
        {
            get => groupsAndFamiliesViewModel;
            set
            {
                if (groupsAndFamiliesViewModel != value)
                {
                    groupsAndFamiliesViewModel = value;
                    RaisePropertyChanged(nameof(GroupsAndFamiliesViewModel));
                }
            }
        }

        /// <summary>
        /// This is the first of three GroupsAndFamilies sub-pages. Each announces only its own
        /// name, so changing it does not re-announce GroupsAndFamiliesViewModel.
        /// </summary>
        public FieldServiceGroupsTabItemViewModel GroupsAndFamiliesFieldServiceGroupsViewModel
        {
            get => groupsAndFamiliesFieldServiceGroupsViewModel;
            set
            {
                if (groupsAndFamiliesFieldServiceGroupsViewModel != value)
                {
                    groupsAndFamiliesFieldServiceGroupsViewModel = value;
                    RaisePropertyChanged(nameof(GroupsAndFamiliesFieldServiceGroupsViewModel));
                }
            }
        }

        /// <summary>
        /// Holds an OtherGroupViewModel. TerritoriesListViewModel below holds an
        /// OtherGroupDialogViewModel, which is a different type despite the similar name.
        /// </summary>
        public OtherGroupViewModel GroupsAndFamiliesOtherGroupsViewModel
        {
            get => groupsAndFamiliesOtherGroupsViewModel;
            set
            {
                if (groupsAndFamiliesOtherGroupsViewModel != value)
                {
                    groupsAndFamiliesOtherGroupsViewModel = value;
                    RaisePropertyChanged(nameof(GroupsAndFamiliesOtherGroupsViewModel));
                }
            }
        }

        /// <summary>
        /// Holds a FamilyViewModel under the GroupsAndFamilies prefix.
        /// </summary>
        public FamilyViewModel GroupsAndFamiliesFamiliesViewModel
        {
            get => groupsAndFamiliesFamiliesViewModel;
            set
            {
                if (groupsAndFamiliesFamiliesViewModel != value)
                {
                    groupsAndFamiliesFamiliesViewModel = value;
                    RaisePropertyChanged(nameof(GroupsAndFamiliesFamiliesViewModel));
                }
            }
        }

        /// <summary>
        /// The property is named PublicSpeakerSharingViewModel1 but holds a
        /// PublicSpeakerSharingViewModel2: the same screen as PublicSpeakerSharingViewModel, under
        /// the name the sharing page and its view bind to.
        /// </summary>
        public PublicSpeakerSharingViewModel2 PublicSpeakerSharingViewModel1
        {
            get => publicSpeakerSharingViewModel1;
            // The private setter skips both the != check and RaisePropertyChanged. Only code
            // inside MainViewModel can assign it, and a new instance is not announced to anything
            // that read the property earlier.
            private set => publicSpeakerSharingViewModel1 = value;
        }
        /// <summary>
        /// This property has its own field, separate from PublicSpeakerSharingViewModel1, although
        /// both are PublicSpeakerSharingViewModel2. Assigning here changes only this property, and
        /// the two hold the same instance only when both are set to it.
        /// </summary>
        public PublicSpeakerSharingViewModel2 PublicSpeakerSharingViewModel
        {
            get => publicSpeakerSharingViewModel;
            set
            {
                if (publicSpeakerSharingViewModel != value)
                {
                    publicSpeakerSharingViewModel = value;
                    RaisePropertyChanged(nameof(PublicSpeakerSharingViewModel));
                }
            }
        }

        /// <summary>
        /// The property and its type share the name MeetingAttendanceViewModel. In expressions
        /// inside this class, the simple name refers to the property.
        /// </summary>
        public MeetingAttendanceViewModel MeetingAttendanceViewModel
        {
            get => meetingAttendanceViewModel;
            set
            {
                if (meetingAttendanceViewModel != value)
                {
                    meetingAttendanceViewModel = value;
                    RaisePropertyChanged(nameof(MeetingAttendanceViewModel));
                }
            }
        }

        /// <summary>
        /// Holds a FieldServiceReportViewModel. CongregationFieldServiceReportPublishersViewModel
        /// holds FieldServiceReportViewModel2, a separate type, so a value of one is not assignable
        /// to the other unless the two types are related.
        /// </summary>
        public FieldServiceReportViewModel CongregationFieldServiceReportViewModel
        {
            get => congregationFieldServiceReportViewModel;
            set
            {
                if (congregationFieldServiceReportViewModel != value)
                {
                    congregationFieldServiceReportViewModel = value;
                    RaisePropertyChanged(nameof(CongregationFieldServiceReportViewModel));
                }
            }
        }

        public UnusedPlaceholder CongregationFieldServiceReportCongregationViewModel
        {
            get => congregationFieldServiceReportCongregationViewModel;
            set
            {
                // The field service report sub-pages follow the same compare-store-announce steps
                // as the main report page.
                if (congregationFieldServiceReportCongregationViewModel != value)
                {
                    congregationFieldServiceReportCongregationViewModel = value;
                    RaisePropertyChanged(nameof(CongregationFieldServiceReportCongregationViewModel));
                }
            }
        }

        public UnusedPlaceholderTwo CongregationFieldServiceReportJWorgViewModel
        {
            get => congregationFieldServiceReportJWorgViewModel;
            set
            {
                if (congregationFieldServiceReportJWorgViewModel != value)
                {
                    congregationFieldServiceReportJWorgViewModel = value;
                    RaisePropertyChanged(nameof(CongregationFieldServiceReportJWorgViewModel));
                }
            }
        }

        /// <summary>
        /// The publishers sub-page is typed FieldServiceReportViewModel2. Changing it does not
        /// re-announce CongregationFieldServiceReportViewModel.
        /// </summary>
        public FieldServiceReportViewModel2 CongregationFieldServiceReportPublishersViewModel
        {
            get => congregationFieldServiceReportPublishersViewModel;
            set
            {
                if (congregationFieldServiceReportPublishersViewModel != value)
                {
                    congregationFieldServiceReportPublishersViewModel = value;
                    RaisePropertyChanged(nameof(CongregationFieldServiceReportPublishersViewModel));
                }
            }
        }

        /// <summary>
        /// Holds a PublicSpeakerViewModel under the CircuitsCongregationsAndSpeakers name. It is a
        /// different type from the PublicSpeakerSharingViewModel2 held by the two sharing
        /// properties above.
        /// </summary>
        public PublicSpeakerViewModel CircuitsCongregationsAndSpeakersViewModel
        {
            get => circuitsCongregationsAndSpeakersViewModel;
            set
            {
                if (circuitsCongregationsAndSpeakersViewModel != value)
                {
                    circuitsCongregationsAndSpeakersViewModel = value;
                    RaisePropertyChanged(nameof(CircuitsCongregationsAndSpeakersViewModel));
                }
            }
        }

        /// <summary>
        /// The plural Territories prefix marks the area-wide pages: overview, list, list and map,
        /// master map, campaigns and settings. The singular Territory prefix further down marks
        /// per-territory detail pages.
        /// </summary>
        public TerritoryAssignmentViewModel TerritoriesViewModel
        {
            get => territoriesViewModel;
            set
            {
                if (territoriesViewModel != value)
                {
                    territoriesViewModel = value;
                    RaisePropertyChanged(nameof(TerritoriesViewModel));
                }
            }
        }

        /// <summary>
        /// The territories list is held as an OtherGroupDialogViewModel. Bindings through this name
        /// reach that type's members.
        /// </summary>
        public OtherGroupDialogViewModel TerritoriesListViewModel
        {
            get => territoriesListViewModel;
            set
            {
                if (territoriesListViewModel != value)
                {
                    territoriesListViewModel = value;
                    RaisePropertyChanged(nameof(TerritoriesListViewModel));
                }
            }
        }

        /// <summary>
        /// The list-and-map page is typed ProgramDataViewModel. It is distinct from
        /// TerritoriesListViewModel and has its own field.
        /// </summary>
        public ProgramDataViewModel TerritoriesListAndMapViewModel
        {
            get => territoriesListAndMapViewModel;
            set
            {
                if (territoriesListAndMapViewModel != value)
                {
                    territoriesListAndMapViewModel = value;
                    RaisePropertyChanged(nameof(TerritoriesListAndMapViewModel));
                }
            }
        }

        /// <summary>
        /// Holds a TerritoryMasterMapViewModel. It is distinct from TerritoryMapViewModel, which is
        /// one of the per-territory detail pages.
        /// </summary>
        public TerritoryMasterMapViewModel TerritoriesMasterMapViewModel
        {
            get => territoriesMasterMapViewModel;
            set
            {
                if (territoriesMasterMapViewModel != value)
                {
                    territoriesMasterMapViewModel = value;
                    RaisePropertyChanged(nameof(TerritoriesMasterMapViewModel));
                }
            }
        }

        /// <summary>
        /// Holds the campaigns page as a TerritoryCampaignViewModel, whose name is singular
        /// although the property name is plural.
        /// </summary>
        public TerritoryCampaignViewModel TerritoriesCampaignsViewModel
        {
            get => territoriesCampaignsViewModel;
            set
            {
                if (territoriesCampaignsViewModel != value)
                {
                    territoriesCampaignsViewModel = value;
                    RaisePropertyChanged(nameof(TerritoriesCampaignsViewModel));
                }
            }
        }

        /// <summary>
        /// Holds the territory settings page. It is separate from CongregationInformationViewModel,
        /// which holds a CongregationSettingsViewModel.
        /// </summary>
        public TerritorySettingsViewModel TerritoriesSettingsViewModel
        {
            get => territoriesSettingsViewModel;
            set
            {
                if (territoriesSettingsViewModel != value)
                {
                    territoriesSettingsViewModel = value;
                    RaisePropertyChanged(nameof(TerritoriesSettingsViewModel));
                }
            }
        }

        /// <summary>
        /// The declared type is EmptyMarker. As with the EmptyHolder and EmptyHelper properties
        /// below, only that type's members are reachable through the property.
        /// </summary>
        public EmptyMarker TerritoryThinkGeoMapViewModel
        {
            get => territoryThinkGeoMapViewModel;
            set
            {
                if (territoryThinkGeoMapViewModel != value)
                {
                    territoryThinkGeoMapViewModel = value;
                    RaisePropertyChanged(nameof(TerritoryThinkGeoMapViewModel));
                }
            }
        }

        /// <summary>
        /// The namespace-qualified type ties this property to the TerritoryInformationViewModel in
        /// NWS_Desktop.ViewModels.TerritoriesViewModels, independent of the file's using
        /// directives. This is the first of the singular Territory detail pages.
        /// </summary>
        public NWS_Desktop.ViewModels.TerritoriesViewModels.TerritoryInformationViewModel TerritoryInformationViewModel
        {
            get => territoryInformationViewModel;
            set
            {
                if (territoryInformationViewModel != value)
                {
                    territoryInformationViewModel = value;
                    RaisePropertyChanged(nameof(TerritoryInformationViewModel));
                }
            }
        }

        /// <summary>
        /// The assignments detail page is typed EmptyHolder.
        /// </summary>
        public EmptyHolder TerritoryAssignmentsViewModel
        {
            get => territoryAssignmentsViewModel;
            set
            {
                if (territoryAssignmentsViewModel != value)
                {
                    territoryAssignmentsViewModel = value;
                    RaisePropertyChanged(nameof(TerritoryAssignmentsViewModel));
                }
            }
        }

        /// <summary>
        /// The addresses detail page is typed EmptyHelper.
        /// </summary>
        public EmptyHelper TerritoryAddressesViewModel
        {
            get => territoryAddressesViewModel;
            set
            {
                if (territoryAddressesViewModel != value)
                {
                    territoryAddressesViewModel = value;
                    RaisePropertyChanged(nameof(TerritoryAddressesViewModel));
                }
            }
        }

        /// <summary>
        /// This is also namespace-qualified into NWS_Desktop.ViewModels.TerritoriesViewModels, so
        /// it names that namespace's TerritoryMapViewModel regardless of the usings.
        /// </summary>
        public NWS_Desktop.ViewModels.TerritoriesViewModels.TerritoryMapViewModel TerritoryMapViewModel
        {
            get => territoryMapViewModel;
            set
            {
                if (territoryMapViewModel != value)
                {
                    territoryMapViewModel = value;
                    RaisePropertyChanged(nameof(TerritoryMapViewModel));
                }
            }
        }

        /// <summary>
        /// The property is named LiteratureViewModel but typed LiteratureViewModel2. Inside this
        /// class, the expression LiteratureViewModel means this property.
        /// </summary>
        public LiteratureViewModel2 LiteratureViewModel
        {
            get => literatureViewModel;
            set
            {
                if (literatureViewModel != value)
                {
                    literatureViewModel = value;
                    RaisePropertyChanged(nameof(LiteratureViewModel));
                }
            }
        }

        /// <summary>
        /// The type is qualified into NWS_Desktop.ViewModels.CongregationViewModels, not the
        /// territories namespace, although the property sits with the literature pages.
        /// </summary>
        public NWS_Desktop.ViewModels.CongregationViewModels.LiteratureRequestsViewModel LiteratureRequestsViewModel
        {
            get => literatureRequestsViewModel;
            set
            {
                if (literatureRequestsViewModel != value)
                {
                    literatureRequestsViewModel = value;
                    RaisePropertyChanged(nameof(LiteratureRequestsViewModel));
                }
            }
        }

        /// <summary>
        /// The literature items page is held as a CalendarModule. That is unrelated by name to
        /// CongregationCalendarViewModel's CalendarViewModel type.
        /// </summary>
        public CalendarModule LiteratureItemsViewModel
        {
            get => literatureItemsViewModel;
            set
            {
                if (literatureItemsViewModel != value)
                {
                    literatureItemsViewModel = value;
                    RaisePropertyChanged(nameof(LiteratureItemsViewModel));
                }
            }
        }

        /// <summary>
        /// Congregation responsibilities are held as an AssignmentsViewModel.
        /// PersonsAssignViewModel holds a different type.
        /// </summary>
        public AssignmentsViewModel CongregationResponsibilitiesViewModel
        {
            get => congregationResponsibilitiesViewModel;
            set
            {
                if (congregationResponsibilitiesViewModel != value)
                {
                    congregationResponsibilitiesViewModel = value;
                    RaisePropertyChanged(nameof(CongregationResponsibilitiesViewModel));
                }
            }
        }

        /// <summary>
        /// The type is qualified into NWS_Desktop.ViewModels.CongregationViewModels, and the
        /// property and type share the simple name ImportExportViewModel.
        /// </summary>
        public NWS_Desktop.ViewModels.CongregationViewModels.ImportExportViewModel ImportExportViewModel
        {
            get => importExportViewModel;
            set
            {
                if (importExportViewModel != value)
                {
                    importExportViewModel = value;
                    RaisePropertyChanged(nameof(ImportExportViewModel));
                }
            }
        }

        /// <summary>
        /// The property and type share the name DataMaintenanceViewModel. In expressions here, the
        /// name means the property.
        /// </summary>
        public DataMaintenanceViewModel DataMaintenanceViewModel
        {
            get => dataMaintenanceViewModel;
            set
            {
                if (dataMaintenanceViewModel != value)
                {
                    dataMaintenanceViewModel = value;
                    RaisePropertyChanged(nameof(DataMaintenanceViewModel));
                }
            }
        }

        /// <summary>
        /// The backup and restore page follows the same guard. Assigning the same instance twice is
        /// announced once.
        /// </summary>
        public BackupRestoreViewModel BackupRestoreViewModel
        {
            get => backupRestoreViewModel;
            set
            {
                if (backupRestoreViewModel != value)
                {
                    backupRestoreViewModel = value;
                    RaisePropertyChanged(nameof(BackupRestoreViewModel));
                }
            }
        }

        /// <summary>
        /// This is the main Persons page, held as a PersonEditorViewModel. The information,
        /// emergency, spiritual, assign and publisher-record sub-pages below each have their own
        /// field and notification.
        /// </summary>
        public PersonEditorViewModel PersonsViewModel
        {
            get => personsViewModel;
            set
            {
                if (personsViewModel != value)
                {
                    personsViewModel = value;
                    RaisePropertyChanged(nameof(PersonsViewModel));
                }
            }
        }

        /// <summary>
        /// Typed PlaceholderHelper2. Bindings through PersonsInformationViewModel reach only that
        /// type's members.
        /// </summary>
        public PlaceholderHelper2 PersonsInformationViewModel
        {
            get => personsInformationViewModel;
            set
            {
                if (personsInformationViewModel != value)
                {
                    personsInformationViewModel = value;
                    RaisePropertyChanged(nameof(PersonsInformationViewModel));
                }
            }
        }

        /// <summary>
        /// The emergency sub-page is typed PlaceholderDialog.
        /// </summary>
        public PlaceholderDialog PersonsEmergencyViewModel
        {
            get => personsEmergencyViewModel;
            set
            {
                if (personsEmergencyViewModel != value)
                {
                    personsEmergencyViewModel = value;
                    RaisePropertyChanged(nameof(PersonsEmergencyViewModel));
                }
            }
        }

        /// <summary>
        /// Holds a SpiritualInformationViewModel. Changing it announces PersonsSpiritualViewModel
        /// only, not PersonsViewModel.
        /// </summary>
        public SpiritualInformationViewModel PersonsSpiritualViewModel
        {
            get => personsSpiritualViewModel;
            set
            {
                if (personsSpiritualViewModel != value)
                {
                    personsSpiritualViewModel = value;
                    RaisePropertyChanged(nameof(PersonsSpiritualViewModel));
                }
            }
        }

        /// <summary>
        /// The assign sub-page is typed PlaceholderType.
        /// </summary>
        public PlaceholderType PersonsAssignViewModel
        {
            get => personsAssignViewModel;
            set
            {
                if (personsAssignViewModel != value)
                {
                    personsAssignViewModel = value;
                    RaisePropertyChanged(nameof(PersonsAssignViewModel));
                }
            }
        }

        /// <summary>
        /// Holds the publisher record as a PublisherRecordViewModel. It is separate from the field
        /// service report properties, which hold FieldServiceReportViewModel types.
        /// </summary>
        public PublisherRecordViewModel PersonsPublisherRecordViewModel
        {
            get => personsPublisherRecordViewModel;
            set
            {
                if (personsPublisherRecordViewModel != value)
                {
                    personsPublisherRecordViewModel = value;
                    RaisePropertyChanged(nameof(PersonsPublisherRecordViewModel));
                }
            }
        }

        /// <summary>
        /// The property is named ScheduleViewModel but holds a MeetingScheduleViewModel. The type
        /// ScheduleViewModel is what CustomSchedulesViewModel holds, and inside this class the
        /// expression ScheduleViewModel means this property.
        /// </summary>
        public MeetingScheduleViewModel ScheduleViewModel
        {
            get => scheduleViewModel;
            set
            {
                if (scheduleViewModel != value)
                {
                    scheduleViewModel = value;
                    RaisePropertyChanged(nameof(ScheduleViewModel));
                }
            }
        }

        /// <summary>
        /// The field is clmViewModel, but nameof announces "CLMViewModel" with that exact casing.
        /// Anything matching on the announced name must use the uppercase form.
        /// </summary>
        public MidweekScheduleViewModel CLMViewModel
        {
            get => clmViewModel;
            set
            {
                if (clmViewModel != value)
                {
                    clmViewModel = value;
                    RaisePropertyChanged(nameof(CLMViewModel));
                }
            }
        }

        /// <summary>
        /// The property is named LocalNeedsViewModel but typed LocalNeedsViewModel2. The expression
        /// LocalNeedsViewModel here refers to the property.
        /// </summary>
        public LocalNeedsViewModel2 LocalNeedsViewModel
        {
            get => localNeedsViewModel;
            set
            {
                if (localNeedsViewModel != value)
                {
                    localNeedsViewModel = value;
                    RaisePropertyChanged(nameof(LocalNeedsViewModel));
                }
            }
        }

        /// <summary>
        /// This is the first of three PublicTalks pages (local, away, combined). The local page is
        /// held as a PublicTalkScheduleViewModel.
        /// </summary>
        public PublicTalkScheduleViewModel PublicTalksLocalViewModel
        {
            get => publicTalksLocalViewModel;
            set
            {
                if (publicTalksLocalViewModel != value)
                {
                    publicTalksLocalViewModel = value;
                    RaisePropertyChanged(nameof(PublicTalksLocalViewModel));
                }
            }
        }

        /// <summary>
        /// The away page is typed AwayPublicSpeakersViewModel.
        /// </summary>
        public AwayPublicSpeakersViewModel PublicTalksAwayViewModel
        {
            get => publicTalksAwayViewModel;
            set
            {
                if (publicTalksAwayViewModel != value)
                {
                    publicTalksAwayViewModel = value;
                    RaisePropertyChanged(nameof(PublicTalksAwayViewModel));
                }
            }
        }

        /// <summary>
        /// The combined page is typed CombinedTalksViewModel. Its changes are announced apart from
        /// the local and away pages.
        /// </summary>
        public CombinedTalksViewModel PublicTalksCombinedViewModel
        {
            get => publicTalksCombinedViewModel;
            set
            {
                if (publicTalksCombinedViewModel != value)
                {
                    publicTalksCombinedViewModel = value;
                    RaisePropertyChanged(nameof(PublicTalksCombinedViewModel));
                }
            }
        }

        /// <summary>
        /// The duties schedule is held as a DashboardShiftManagerViewModel. Bindings through this
        /// name reach that type's members.
        /// </summary>
        public DashboardShiftManagerViewModel DutiesScheduleViewModel
        {
            get => dutiesScheduleViewModel;
            set
            {
                if (dutiesScheduleViewModel != value)
                {
                    dutiesScheduleViewModel = value;
                    RaisePropertyChanged(nameof(DutiesScheduleViewModel));
                }
            }
        }

        /// <summary>
        /// The property is named CleaningScheduleViewModel but typed CleaningScheduleViewModel2.
        /// </summary>
        public CleaningScheduleViewModel2 CleaningScheduleViewModel
        {
            get => cleaningScheduleViewModel;
            set
            {
                if (cleaningScheduleViewModel != value)
                {
                    cleaningScheduleViewModel = value;
                    RaisePropertyChanged(nameof(CleaningScheduleViewModel));
                }
            }
        }

        /// <summary>
        /// The maintenance schedule is typed MaintenanceScheduleViewModel. It is distinct from
        /// DataMaintenanceViewModel, which holds a DataMaintenanceViewModel.
        /// </summary>
        public MaintenanceScheduleViewModel MaintenanceViewModel
        {
            get => maintenanceViewModel;
            set
            {
                if (maintenanceViewModel != value)
                {
                    maintenanceViewModel = value;
                    RaisePropertyChanged(nameof(MaintenanceViewModel));
                }
            }
        }

        /// <summary>
        /// Holds a GardenCareScheduleViewModel under GardenCareViewModel.
        /// </summary>
        public GardenCareScheduleViewModel GardenCareViewModel
        {
            get => gardenCareViewModel;
            set
            {
                if (gardenCareViewModel != value)
                {
                    gardenCareViewModel = value;
                    RaisePropertyChanged(nameof(GardenCareViewModel));
                }
            }
        }

        /// <summary>
        /// The property is named FieldServiceScheduleViewModel but typed
        /// FieldServiceScheduleViewModel2, so the expression FieldServiceScheduleViewModel here
        /// means the property.
        /// </summary>
        public FieldServiceScheduleViewModel2 FieldServiceScheduleViewModel
        {
            get => fieldServiceScheduleViewModel;
            set
            {
                if (fieldServiceScheduleViewModel != value)
                {
                    fieldServiceScheduleViewModel = value;
                    RaisePropertyChanged(nameof(FieldServiceScheduleViewModel));
                }
            }
        }

        /// <summary>
        /// PublicWitnessingViewModel holds the type PublicWitnessingScheduleViewModel. The next
        /// property, named PublicWitnessingScheduleViewModel, holds a CalendarSupport instead.
        /// </summary>
        public PublicWitnessingScheduleViewModel PublicWitnessingViewModel
        {
            get => publicWitnessingViewModel;
            set
            {
                if (publicWitnessingViewModel != value)
                {
                    publicWitnessingViewModel = value;
                    RaisePropertyChanged(nameof(PublicWitnessingViewModel));
                }
            }
        }

        /// <summary>
        /// Inside this class, the expression PublicWitnessingScheduleViewModel refers to this
        /// CalendarSupport property, not to the view model type of the same name.
        /// </summary>
        public CalendarSupport PublicWitnessingScheduleViewModel
        {
            get => publicWitnessingScheduleViewModel;
            set
            {
                if (publicWitnessingScheduleViewModel != value)
                {
                    publicWitnessingScheduleViewModel = value;
                    RaisePropertyChanged(nameof(PublicWitnessingScheduleViewModel));
                }
            }
        }

        /// <summary>
        /// The carts sub-page is typed PlaceholderHelper3.
        /// </summary>
        public PlaceholderHelper3 PublicWitnessingCartsViewModel
        {
            get => publicWitnessingCartsViewModel;
            set
            {
                if (publicWitnessingCartsViewModel != value)
                {
                    publicWitnessingCartsViewModel = value;
                    RaisePropertyChanged(nameof(PublicWitnessingCartsViewModel));
                }
            }
        }

        /// <summary>
        /// The field is coVisitScheduleViewModel, while the announced name is
        /// "COVisitScheduleViewModel", with the casing taken from the property.
        /// </summary>
        public COVisitScheduleViewModel COVisitScheduleViewModel
        {
            get => coVisitScheduleViewModel;
            set
            {
                if (coVisitScheduleViewModel != value)
                {
                    coVisitScheduleViewModel = value;
                    RaisePropertyChanged(nameof(COVisitScheduleViewModel));
                }
            }
        }

        /// <summary>
        /// The memorial schedule is held as a MemorialArrangementsViewModel.
        /// </summary>
        public MemorialArrangementsViewModel MemorialScheduleViewModel
        {
            get => memorialScheduleViewModel;
            set
            {
                if (memorialScheduleViewModel != value)
                {
                    memorialScheduleViewModel = value;
                    RaisePropertyChanged(nameof(MemorialScheduleViewModel));
                }
            }
        }

        /// <summary>
        /// Holds the type ScheduleViewModel, not the MeetingScheduleViewModel held by the property
        /// named ScheduleViewModel.
        /// </summary>
        public ScheduleViewModel CustomSchedulesViewModel
        {
            get => customSchedulesViewModel;
            set
            {
                if (customSchedulesViewModel != value)
                {
                    customSchedulesViewModel = value;
                    RaisePropertyChanged(nameof(CustomSchedulesViewModel));
                }
            }
        }

        /// <summary>
        /// Named PrintingViewModel but typed ServiceChartsViewModel.
        /// </summary>
        public ServiceChartsViewModel PrintingViewModel
        {
            get => printingViewModel;
            set
            {
                if (printingViewModel != value)
                {
                    printingViewModel = value;
                    RaisePropertyChanged(nameof(PrintingViewModel));
                }
            }
        }

        /// <summary>
        /// The save-and-print page is a ReportViewModel. It has its own field, separate from
        /// PrintingViewModel.
        /// </summary>
        public ReportViewModel SaveAndPrintViewModel
        {
            get => saveAndPrintViewModel;
            set
            {
                if (saveAndPrintViewModel != value)
                {
                    saveAndPrintViewModel = value;
                    RaisePropertyChanged(nameof(SaveAndPrintViewModel));
                }
            }
        }

        /// <summary>
        /// The property and type share the name EmailViewModel.
        /// </summary>
        public EmailViewModel EmailViewModel
        {
            get => emailViewModel;
            set
            {
                if (emailViewModel != value)
                {
                    emailViewModel = value;
                    RaisePropertyChanged(nameof(EmailViewModel));
                }
            }
        }

        /// <summary>
        /// This is the main App page, held as a CongregationAppViewModel. The send, receive,
        /// persons, devices, settings and logs sub-pages follow, and each announces only itself.
        /// </summary>
        public CongregationAppViewModel AppViewModel
        {
            get => appViewModel;
            set
            {
                if (appViewModel != value)
                {
                    appViewModel = value;
                    RaisePropertyChanged(nameof(AppViewModel));
                }
            }
        }

        /// <summary>
        /// The send-data sub-page is typed AppDataSendViewModel.
        /// </summary>
        public AppDataSendViewModel AppSendDataViewModel
        {
            get => appSendDataViewModel;
            set
            {
                if (appSendDataViewModel != value)
                {
                    appSendDataViewModel = value;
                    RaisePropertyChanged(nameof(AppSendDataViewModel));
                }
            }
        }

        /// <summary>
        /// The receive-data sub-page is held as an ImportSummaryViewModel.
        /// </summary>
        public ImportSummaryViewModel AppReceiveDataViewModel
        {
            get => appReceiveDataViewModel;
            set
            {
                if (appReceiveDataViewModel != value)
                {
                    appReceiveDataViewModel = value;
                    RaisePropertyChanged(nameof(AppReceiveDataViewModel));
                }
            }
        }

        /// <summary>
        /// The app persons sub-page is typed PersonAuthenticationViewModel. It is distinct from
        /// PersonsViewModel's PersonEditorViewModel.
        /// </summary>
        public PersonAuthenticationViewModel AppPersonsViewModel
        {
            get => appPersonsViewModel;
            set
            {
                if (appPersonsViewModel != value)
                {
                    appPersonsViewModel = value;
                    RaisePropertyChanged(nameof(AppPersonsViewModel));
                }
            }
        }

        /// <summary>
        /// Backed by the field reportBuilder rather than one named after the property. Only writes
        /// through this setter are announced as AppDevicesViewModel. A write straight to
        /// reportBuilder changes what the getter returns without any notification.
        /// </summary>
        public DeviceManagerViewModel AppDevicesViewModel
        {
            get => reportBuilder;
            set
            {
                if (reportBuilder != value)
                {
                    reportBuilder = value;
                    RaisePropertyChanged(nameof(AppDevicesViewModel));
                }
            }
        }

        /// <summary>
        /// The app settings sub-page is typed AppFeaturesViewModel.
        /// </summary>
        public AppFeaturesViewModel AppSettingsViewModel
        {
            get => appSettingsViewModel;
            set
            {
                if (appSettingsViewModel != value)
                {
                    appSettingsViewModel = value;
                    RaisePropertyChanged(nameof(AppSettingsViewModel));
                }
            }
        }

        /// <summary>
        /// Holds an AppLogViewModel. HelpLogsViewModel holds a HelpLogViewModel, a separate type
        /// with its own field.
        /// </summary>
        public AppLogViewModel AppLogsViewModel
        {
            get => appLogsViewModel;
            set
            {
                if (appLogsViewModel != value)
                {
                    appLogsViewModel = value;
                    RaisePropertyChanged(nameof(AppLogsViewModel));
                }
            }
        }

        /// <summary>
        /// The help logs page is typed HelpLogViewModel. Changing it does not announce
        /// HelpViewModel.
        /// </summary>
        public HelpLogViewModel HelpLogsViewModel
        {
            get => helpLogsViewModel;
            set
            {
                if (helpLogsViewModel != value)
                {
                    helpLogsViewModel = value;
                    RaisePropertyChanged(nameof(HelpLogsViewModel));
                }
            }
        }

        /// <summary>
        /// The help page is held as an ExpandableMenuViewModel, so bindings through HelpViewModel
        /// reach that type's members.
        /// </summary>
        public ExpandableMenuViewModel HelpViewModel
        {
            get => helpViewModel;
            set
            {
                if (helpViewModel != value)
                {
                    helpViewModel = value;
                    RaisePropertyChanged(nameof(HelpViewModel));
                }
            }
        }

        /// <summary>
        /// The personal help request page is typed HelpRequestViewModel. Like the other setters, it
        /// stores and announces only when the value differs under !=.
        /// </summary>
        public HelpRequestViewModel HelpRequestPersonalViewModel
        {
            get => helpRequestPersonalViewModel;
            set
            {
                if (helpRequestPersonalViewModel != value)
                {
                    helpRequestPersonalViewModel = value;
                    RaisePropertyChanged(nameof(HelpRequestPersonalViewModel));
                }
            }
        }
    }
}
