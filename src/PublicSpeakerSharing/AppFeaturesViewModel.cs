/*
 * Exposes the congregation app's feature settings to a WPF view for binding, and records when any
 * of them change. The Index and bool properties read and write straight through
 * `dataViewModel.CongregationApp`, so this class stores no setting values of its own. A setter
 * that changes a value raises a change notification, marks send flags on the first person in
 * `PersonsList`, and sets `FeaturesUpdated`. Each command checks feature flags as they stand when
 * it runs. It turns off or clears settings that depend on a disabled feature, sets `SendToApp` on
 * related records, and usually ends by setting `FeaturesUpdated`. Nothing in this class ever sets
 * `FeaturesUpdated` back to false.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;

namespace PublicSpeakerSharing
{
    internal sealed class AppFeaturesViewModel : ObservableObject
    {
        /// <summary>
        /// Source and destination of every setting and record list used here; all reads and writes
        /// go through it, so changes made in this class land directly on the shared congregation
        /// data.
        /// </summary>
        private readonly CongregationDataViewModel dataViewModel;
        /// <summary>
        /// Working copy of the request notification message while the editor dialog is open; its
        /// setter raises no change notification.
        /// </summary>
        private string emailMessage;
        /// <summary>
        /// Backing field for `FeaturesUpdated`; starts false and is only ever set to true within
        /// this class.
        /// </summary>
        private bool featuresUpdated;
        /// <summary>
        /// Keeps the shared data view model; every property and command depends on it and on its
        /// `CongregationApp` being set.
        /// </summary>
        public AppFeaturesViewModel(CongregationDataViewModel dataViewModel)
        {
            this.dataViewModel = dataViewModel;
        }
        public string EmailMessage
        {
            get
            {
                return emailMessage;
            }
            set
            {
                emailMessage = value;
            }
        }
        /// <summary>
        /// Integer settings like this one are exposed as indexes; the getter returns the stored
        /// number unchanged.
        /// </summary>
        public int ShowPublisherInformationEldersContactInformationIndex
        {
            get
            {
                return dataViewModel.CongregationApp.AppShowPublisherInformationEldersContactInformation;
            }
            set
            {
                // A negative value is ignored, so -1 leaves the stored setting as it was. Setting
                // the same value again also does nothing, so no notification or resend flag
                // follows.
                if (dataViewModel.CongregationApp.AppShowPublisherInformationEldersContactInformation != value && value >= 0)
                {
                    dataViewModel.CongregationApp.AppShowPublisherInformationEldersContactInformation = value;
                    RaisePropertyChanged(StringResolver.GetString(-280635083));
                    // The chained assignment sets all three flags to true on the first entry of
                    // `PersonsList`. `First()` throws `InvalidOperationException` if the list is
                    // empty, so the list must hold at least one person before a changed value is
                    // assigned.
                    dataViewModel.PersonsList.First().SendToAppBasicInformation = dataViewModel.PersonsList.First().SendToAppContactInformation = dataViewModel.PersonsList.First().SendToAppAuthentication = true;
                    // Assigned after the notification and flags, so listeners of `FeaturesUpdated`
                    // see the stored value already changed.
                    FeaturesUpdated = true;
                }
            }
        }
        /// <summary>
        /// A bool setting has no range check; only a real change from true to false or back is
        /// acted on.
        /// </summary>
        public bool ShowPublisherInformationEldersAwayPeriods
        {
            get
            {
                return dataViewModel.CongregationApp.AppShowPublisherInformationEldersAwayPeriods;
            }
            set
            {
                if (dataViewModel.CongregationApp.AppShowPublisherInformationEldersAwayPeriods != value)
                {
                    dataViewModel.CongregationApp.AppShowPublisherInformationEldersAwayPeriods = value;
                    RaisePropertyChanged(StringResolver.GetString(-280635031));
                    // Away period visibility marks only authentication and basic information for
                    // resending, not contact information.
                    dataViewModel.PersonsList.First().SendToAppAuthentication = dataViewModel.PersonsList.First().SendToAppBasicInformation = true;
                    FeaturesUpdated = true;
                }
            }
        }
        /// <summary>
        /// Same pattern as the contact index: negatives and unchanged values are ignored, and three
        /// person flags are set on change.
        /// </summary>
        public int ShowPublisherInformationEldersEmergencyContactInformationIndex
        {
            get
            {
                return dataViewModel.CongregationApp.AppShowPublisherInformationEldersEmergencyContactInformation;
            }
            set
            {
                if (dataViewModel.CongregationApp.AppShowPublisherInformationEldersEmergencyContactInformation != value && value >= 0)
                {
                    dataViewModel.CongregationApp.AppShowPublisherInformationEldersEmergencyContactInformation = value;
                    RaisePropertyChanged(StringResolver.GetString(-280635047));
                    dataViewModel.PersonsList.First().SendToAppBasicInformation = dataViewModel.PersonsList.First().SendToAppContactInformation = dataViewModel.PersonsList.First().SendToAppAuthentication = true;
                    FeaturesUpdated = true;
                }
            }
        }
        public int ShowPublisherInformationEldersSpiritualInformationIndex
        {
            get
            {
                return dataViewModel.CongregationApp.AppShowPublisherInformationEldersSpiritualInformation;
            }
            set
            {
                if (dataViewModel.CongregationApp.AppShowPublisherInformationEldersSpiritualInformation != value && value >= 0)
                {
                    dataViewModel.CongregationApp.AppShowPublisherInformationEldersSpiritualInformation = value;
                    RaisePropertyChanged(StringResolver.GetString(-280635164));
                    dataViewModel.PersonsList.First().SendToAppBasicInformation = dataViewModel.PersonsList.First().SendToAppContactInformation = dataViewModel.PersonsList.First().SendToAppAuthentication = true;
                    FeaturesUpdated = true;
                }
            }
        }
        /// <summary>
        /// Report viewing marks two of the three person flags, like the away period setting.
        /// </summary>
        public int ShowPublisherInformationEldersViewReportsIndex
        {
            get
            {
                return dataViewModel.CongregationApp.AppShowPublisherInformationEldersViewReports;
            }
            set
            {
                if (dataViewModel.CongregationApp.AppShowPublisherInformationEldersViewReports != value && value >= 0)
                {
                    dataViewModel.CongregationApp.AppShowPublisherInformationEldersViewReports = value;
                    RaisePropertyChanged(StringResolver.GetString(-280635174));
                    dataViewModel.PersonsList.First().SendToAppAuthentication = dataViewModel.PersonsList.First().SendToAppBasicInformation = true;
                    FeaturesUpdated = true;
                }
            }
        }
        public int ShowPublisherInformationEldersSubmitReportsIndex
        {
            get
            {
                return dataViewModel.CongregationApp.AppShowPublisherInformationEldersSubmitReports;
            }
            set
            {
                if (dataViewModel.CongregationApp.AppShowPublisherInformationEldersSubmitReports != value && value >= 0)
                {
                    dataViewModel.CongregationApp.AppShowPublisherInformationEldersSubmitReports = value;
                    RaisePropertyChanged(StringResolver.GetString(-280635375));
                    dataViewModel.PersonsList.First().SendToAppAuthentication = dataViewModel.PersonsList.First().SendToAppBasicInformation = true;
                    FeaturesUpdated = true;
                }
            }
        }
        /// <summary>
        /// The ministerial servant properties below mirror the elder ones, each writing its own
        /// `CongregationApp` field.
        /// </summary>
        public int ShowPublisherInformationMinisterialServantsContactInformationIndex
        {
            get
            {
                return dataViewModel.CongregationApp.AppShowPublisherInformationMinisterialServantsContactInformation;
            }
            set
            {
                if (dataViewModel.CongregationApp.AppShowPublisherInformationMinisterialServantsContactInformation != value && value >= 0)
                {
                    dataViewModel.CongregationApp.AppShowPublisherInformationMinisterialServantsContactInformation = value;
                    RaisePropertyChanged(StringResolver.GetString(-280635314));
                    dataViewModel.PersonsList.First().SendToAppBasicInformation = dataViewModel.PersonsList.First().SendToAppContactInformation = dataViewModel.PersonsList.First().SendToAppAuthentication = true;
                    FeaturesUpdated = true;
                }
            }
        }
        public bool ShowPublisherInformationMinisterialServantsAwayPeriods
        {
            get
            {
                return dataViewModel.CongregationApp.AppShowPublisherInformationMinisterialServantsAwayPeriods;
            }
            set
            {
                if (dataViewModel.CongregationApp.AppShowPublisherInformationMinisterialServantsAwayPeriods != value)
                {
                    dataViewModel.CongregationApp.AppShowPublisherInformationMinisterialServantsAwayPeriods = value;
                    RaisePropertyChanged(StringResolver.GetString(-280634479));
                    dataViewModel.PersonsList.First().SendToAppAuthentication = dataViewModel.PersonsList.First().SendToAppBasicInformation = true;
                    FeaturesUpdated = true;
                }
            }
        }
        public int ShowPublisherInformationMinisterialServantsEmergencyContactInformationIndex
        {
            get
            {
                return dataViewModel.CongregationApp.AppShowPublisherInformationMinisterialServantsEmergencyContactInformation;
            }
            set
            {
                if (dataViewModel.CongregationApp.AppShowPublisherInformationMinisterialServantsEmergencyContactInformation != value && value >= 0)
                {
                    dataViewModel.CongregationApp.AppShowPublisherInformationMinisterialServantsEmergencyContactInformation = value;
                    RaisePropertyChanged(StringResolver.GetString(-280634412));
                    // Unlike the elders' emergency contact setting, this one leaves
                    // `SendToAppContactInformation` untouched and sets only two flags.
                    dataViewModel.PersonsList.First().SendToAppAuthentication = dataViewModel.PersonsList.First().SendToAppBasicInformation = true;
                    FeaturesUpdated = true;
                }
            }
        }
        public int ShowPublisherInformationMinisterialServantsSpiritualInformationIndex
        {
            get
            {
                return dataViewModel.CongregationApp.AppShowPublisherInformationMinisterialServantsSpiritualInformation;
            }
            set
            {
                if (dataViewModel.CongregationApp.AppShowPublisherInformationMinisterialServantsSpiritualInformation != value && value >= 0)
                {
                    dataViewModel.CongregationApp.AppShowPublisherInformationMinisterialServantsSpiritualInformation = value;
                    RaisePropertyChanged(StringResolver.GetString(-280634522));
                    // Spiritual information sets all three flags, matching the elders' version.
                    dataViewModel.PersonsList.First().SendToAppBasicInformation = dataViewModel.PersonsList.First().SendToAppContactInformation = dataViewModel.PersonsList.First().SendToAppAuthentication = true;
                    FeaturesUpdated = true;
                }
            }
        }
        public int ShowPublisherInformationMinisterialServantsViewReportsIndex
        {
            get
            {
                return dataViewModel.CongregationApp.AppShowPublisherInformationMinisterialServantsViewReports;
            }
            set
            {
                if (dataViewModel.CongregationApp.AppShowPublisherInformationMinisterialServantsViewReports != value && value >= 0)
                {
                    dataViewModel.CongregationApp.AppShowPublisherInformationMinisterialServantsViewReports = value;
                    RaisePropertyChanged(StringResolver.GetString(-280634709));
                    dataViewModel.PersonsList.First().SendToAppAuthentication = dataViewModel.PersonsList.First().SendToAppBasicInformation = true;
                    FeaturesUpdated = true;
                }
            }
        }
        public int ShowPublisherInformationMinisterialServantsSubmitReportsIndex
        {
            get
            {
                return dataViewModel.CongregationApp.AppShowPublisherInformationMinisterialServantsSubmitReports;
            }
            set
            {
                if (dataViewModel.CongregationApp.AppShowPublisherInformationMinisterialServantsSubmitReports != value && value >= 0)
                {
                    dataViewModel.CongregationApp.AppShowPublisherInformationMinisterialServantsSubmitReports = value;
                    RaisePropertyChanged(StringResolver.GetString(-280634635));
                    dataViewModel.PersonsList.First().SendToAppAuthentication = dataViewModel.PersonsList.First().SendToAppBasicInformation = true;
                    FeaturesUpdated = true;
                }
            }
        }
        /// <summary>
        /// Change marker for the feature settings. It is set by every changing setter and by most
        /// commands; clearing it is left to code outside this class.
        /// </summary>
        public bool FeaturesUpdated
        {
            get
            {
                return featuresUpdated;
            }
            set
            {
                // Notifies only on a real change, so repeated true assignments from several
                // setters raise a single notification.
                if (featuresUpdated != value)
                {
                    featuresUpdated = value;
                    RaisePropertyChanged(StringResolver.GetString(-280634831));
                }
            }
        }
        /// <summary>
        /// Each read of a command property builds a new `RelayCommand` around the handler; none of
        /// these commands keep state between runs.
        /// </summary>
        public ICommand EnableDisableSubmitReports
        {
            get
            {
                return new RelayCommand(ExecuteEnableDisableSubmitReports);
            }
        }
        /// <summary>
        /// Turning report submission on or off also turns off the data processing message if it was
        /// showing; `FeaturesUpdated` is set in both cases.
        /// </summary>
        private void ExecuteEnableDisableSubmitReports()
        {
            if (dataViewModel.CongregationApp.AppShowAllowDataProcessingMessage)
            {
                dataViewModel.CongregationApp.AppShowAllowDataProcessingMessage = false;
            }
            FeaturesUpdated = true;
        }
        public ICommand EnableDisableShowAllowDataProcessingMessage
        {
            get
            {
                return new RelayCommand(ExecuteEnableDisableShowAllowDataProcessingMessage);
            }
        }
        /// <summary>
        /// This handler, and the ones like it below, only marks the settings as changed; the flag
        /// itself is written elsewhere before the command runs.
        /// </summary>
        private void ExecuteEnableDisableShowAllowDataProcessingMessage()
        {
            FeaturesUpdated = true;
        }
        public ICommand EnableDisableAllowSubmitMeetingAttendance
        {
            get
            {
                return new RelayCommand(ExecuteEnableDisableAllowSubmitMeetingAttendance);
            }
        }
        private void ExecuteEnableDisableAllowSubmitMeetingAttendance()
        {
            FeaturesUpdated = true;
        }
        public ICommand EnableDisableAllowSubmitMeetingAttendanceAppointedBrothers
        {
            get
            {
                return new RelayCommand(ExecuteEnableDisableAllowSubmitMeetingAttendanceAppointedBrothers);
            }
        }
        private void ExecuteEnableDisableAllowSubmitMeetingAttendanceAppointedBrothers()
        {
            FeaturesUpdated = true;
        }
        public ICommand EnableDisableAllowSubmitMeetingAttendanceDuty
        {
            get
            {
                return new RelayCommand(ExecuteEnableDisableAllowSubmitMeetingAttendanceDuty);
            }
        }
        private void ExecuteEnableDisableAllowSubmitMeetingAttendanceDuty()
        {
            FeaturesUpdated = true;
        }
        public ICommand EnableDisableAllowSubmitMeetingAttendanceDutyIndex
        {
            get
            {
                return new RelayCommand(ExecuteEnableDisableAllowSubmitMeetingAttendanceDutyIndex);
            }
        }
        private void ExecuteEnableDisableAllowSubmitMeetingAttendanceDutyIndex()
        {
        }
        public ICommand EnableDisableShowCLMTimingOnSchedule
        {
            get
            {
                return new RelayCommand(ExecuteEnableDisableShowCLMTimingOnSchedule);
            }
        }
        private void ExecuteEnableDisableShowCLMTimingOnSchedule()
        {
            FeaturesUpdated = true;
        }
        /// <summary>
        /// Keeps the hospitality settings consistent with the allow flag as it stands when the
        /// command runs.
        /// </summary>
        public ICommand EnableDisableAllowHospitalityRequests
        {
            get
            {
                return new RelayCommand(delegate
                {
                    // With requests disabled, the notification addresses are cleared and automatic
                    // assignment is switched off.
                    if (!dataViewModel.CongregationApp.AppAllowHospitalityRequests)
                    {
                        dataViewModel.CongregationApp.AppHospitalityRequestsNotificationEmails = string.Empty;
                        dataViewModel.CongregationApp.AppAutomaticallyAssignHospitalityRequests = false;
                    }
                    else
                    {
                        // With requests enabled, automatic assignment is always switched on,
                        // overwriting whatever it was before.
                        dataViewModel.CongregationApp.AppAutomaticallyAssignHospitalityRequests = true;
                    }

                    FeaturesUpdated = true;
                });
            }
        }
        public ICommand EnableDisableShowFieldServiceSchedule
        {
            get
            {
                return new RelayCommand(ExecuteEnableDisableShowFieldServiceSchedule);
            }
        }
        /// <summary>
        /// Resends every field service meeting whether the schedule is being shown or hidden.
        /// </summary>
        private void ExecuteEnableDisableShowFieldServiceSchedule()
        {
            // Iterates a copy made by `ToList()`, so the loop does not enumerate the live list
            // while records are being flagged.
            foreach (FieldServiceMeeting meeting in dataViewModel.FieldServiceMeetingsList.ToList())
            {
                meeting.SendToApp = true;
            }
            // Hiding the schedule also turns off sending field service assignments. Field service
            // assignments are then flagged so the app receives their new state.
            if (!dataViewModel.CongregationApp.AppShowFieldServiceSchedule)
            {
                dataViewModel.CongregationApp.SendFieldServiceAssignments = false;
                // Only assignments whose `Type` passes `IsFieldServiceAssignment` are selected;
                // other assignment types keep their current `SendToApp` value.
                foreach (Assignment assignment in dataViewModel.AssignmentsList.Where((Assignment a) => { return NWS_Desktop.Helpers.HelperMethods.IsFieldServiceAssignment(a.Type); }).ToList())
                {
                    assignment.SendToApp = true;
                }
            }
            FeaturesUpdated = true;
        }
        public ICommand EnableDisableShowPublicWitnessing
        {
            get
            {
                return new RelayCommand(ExecuteEnableDisableShowPublicWitnessing);
            }
        }
        /// <summary>
        /// Switching public witnessing resends every location and reservation, whichever way the
        /// feature was switched.
        /// </summary>
        private void ExecuteEnableDisableShowPublicWitnessing()
        {
            // Reservations cannot stay allowed while public witnessing is hidden, so that flag is
            // forced off first.
            if (!dataViewModel.CongregationApp.AppShowPublicWitnessing)
            {
                dataViewModel.CongregationApp.AppAllowReservations = false;
            }
            foreach (PublicWitnessingLocation location in dataViewModel.PublicWitnessingLocationsList)
            {
                location.SendToApp = true;
            }
            foreach (PublicWitnessingReservation reservation in dataViewModel.PublicWitnessingReservationsList)
            {
                reservation.SendToApp = true;
            }
            FeaturesUpdated = true;
        }
        public ICommand EnableDisableAllowReservations
        {
            get
            {
                return new RelayCommand(ExecuteEnableDisableAllowReservations);
            }
        }
        private void ExecuteEnableDisableAllowReservations()
        {
            FeaturesUpdated = true;
        }
        public ICommand EnableDisableSendFieldServiceAssignments
        {
            get
            {
                return new RelayCommand(ExecuteEnableDisableSendFieldServiceAssignments);
            }
        }
        /// <summary>
        /// Resends every field service assignment on each toggle. It does not check
        /// `SendFieldServiceAssignments`, so both states resend the same set.
        /// </summary>
        private void ExecuteEnableDisableSendFieldServiceAssignments()
        {
            foreach (Assignment assignment in dataViewModel.AssignmentsList.Where(a => { return NWS_Desktop.Helpers.HelperMethods.IsFieldServiceAssignment(a.Type); }).ToList())
            {
                assignment.SendToApp = true;
            }
            FeaturesUpdated = true;
        }
        public ICommand EnableDisableAppShowPublisherInformation
        {
            get
            {
                return new RelayCommand(ExecuteEnableDisableAppShowPublisherInformation);
            }
        }
        /// <summary>
        /// Handles the publisher information switch. It may undo the switch, reset all
        /// role-specific visibility settings, and resend contact information.
        /// </summary>
        private void ExecuteEnableDisableAppShowPublisherInformation()
        {
            // With `ProgramStatus` `Individual`, turning the feature on is reverted at once and a
            // message is shown. `FeaturesUpdated` is not set on this path.
            if (dataViewModel.RegistrationProcessor.ProgramStatus == Enums.ProgramStatusTypes.Individual && dataViewModel.CongregationApp.AppShowPublisherInformation)
            {
                dataViewModel.CongregationApp.AppShowPublisherInformation = false;
                // Modal dialog owned by the main window; execution waits here until it closes.
                new MessageDialog2(dataViewModel.ProgramUI.FeatureAvailableInCongregationSilverOrGold) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            }
            else
            {
                // When the feature ends up off, every role-specific setting is reset through its
                // property setter. Each one that actually changes raises its notification, marks
                // the first person's send flags, and sets `FeaturesUpdated`.
                if (!dataViewModel.CongregationApp.AppShowPublisherInformation)
                {
                    // In a chained assignment each setter receives 0 itself; no getter is read.
                    // Settings already at 0 are skipped by their setter's equality check.
                    ShowPublisherInformationEldersViewReportsIndex = ShowPublisherInformationEldersSubmitReportsIndex = ShowPublisherInformationEldersEmergencyContactInformationIndex = ShowPublisherInformationEldersContactInformationIndex = 0;
                    ShowPublisherInformationMinisterialServantsViewReportsIndex = ShowPublisherInformationMinisterialServantsSubmitReportsIndex = ShowPublisherInformationMinisterialServantsEmergencyContactInformationIndex = ShowPublisherInformationMinisterialServantsContactInformationIndex = 0;
                    // Both away period switches go to false the same way, through their setters.
                    ShowPublisherInformationEldersAwayPeriods = ShowPublisherInformationMinisterialServantsAwayPeriods = false;
                }
                // Every person in `PersonsListApp` gets contact information resent, whether the
                // feature was turned on or off.
                foreach (Person person in dataViewModel.PersonsListApp.ToList())
                {
                    person.SendToAppContactInformation = true;
                }
                FeaturesUpdated = true;
            }
        }
        public ICommand EnableDisableShowMyFieldServiceHistory
        {
            get
            {
                return new RelayCommand(ExecuteEnableDisableShowMyFieldServiceHistory);
            }
        }
        /// <summary>
        /// Resends recent publisher reports. This runs on every toggle, without checking the
        /// history flag.
        /// </summary>
        private void ExecuteEnableDisableShowMyFieldServiceHistory()
        {
            // A report qualifies when its person's personal information is not removed from the
            // app and its date falls in the window (now − 13 months, now]. A report from 12 months
            // ago qualifies; one from 14 months ago or a future date does not. `DateTime.Now` is
            // read again for each report.
            System.Collections.Generic.List<PublisherReport> 
                reports = dataViewModel.PublisherReportsList.Where(r => !dataViewModel.IsPersonalInfoRemovedFromApp(r.PersonID) && r.Date > DateTime.Now.AddMonths(-13) && r.Date <= DateTime.Now).ToList();
            
            foreach (PublisherReport report in reports)
            {
                report.SendToApp = true;
            }
            FeaturesUpdated = true;
        }
        public ICommand EnableDisableShowMyContactInformation
        {
            get
            {
                return new RelayCommand(ExecuteEnableDisableShowMyContactInformation);
            }
        }
        /// <summary>
        /// Contact information is resent for every app person on each toggle.
        /// </summary>
        private void ExecuteEnableDisableShowMyContactInformation()
        {
            foreach (Person person in dataViewModel.PersonsListApp.ToList())
            {
                person.SendToAppContactInformation = true;
            }
            // Emergency contacts depend on contact information, so hiding it turns them off. All
            // emergency contacts are then resent to carry that change.
            if (!dataViewModel.CongregationApp.AppShowMyContactInformation)
            {
                dataViewModel.CongregationApp.AppShowMyEmergencyContacts = false;
                foreach (EmergencyContact contact in dataViewModel.EmergencyContactsList.ToList())
                {
                    contact.SendToApp = true;
                }
            }
            FeaturesUpdated = true;
        }
        public ICommand EnableDisableShowMyEmergencyContacts
        {
            get
            {
                return new RelayCommand(ExecuteEnableDisableShowMyEmergencyContacts);
            }
        }
        /// <summary>
        /// Resends every emergency contact on each toggle, whatever the new setting.
        /// </summary>
        private void ExecuteEnableDisableShowMyEmergencyContacts()
        {
            foreach (EmergencyContact contact in dataViewModel.EmergencyContactsList.ToList())
            {
                contact.SendToApp = true;
            }
            FeaturesUpdated = true;
        }
        public ICommand EnableDisableSubmitAwayPeriods
        {
            get
            {
                return new RelayCommand(ExecuteEnableDisableSubmitAwayPeriods);
            }
        }
        /// <summary>
        /// Resends every away period on each toggle, whatever the new setting.
        /// </summary>
        private void ExecuteEnableDisableSubmitAwayPeriods()
        {
            foreach (AwayPeriod period in dataViewModel.AwayPeriodsList.ToList())
            {
                period.SendToApp = true;
            }
            FeaturesUpdated = true;
        }
        public ICommand EnableDisableSubmitAuxiliaryPioneerApplications
        {
            get
            {
                return new RelayCommand(ExecuteEnableDisableSubmitAuxiliaryPioneerApplications);
            }
        }
        /// <summary>
        /// When auxiliary pioneer applications are disallowed, their notification addresses are
        /// cleared; the addresses are kept when the feature is allowed.
        /// </summary>
        private void ExecuteEnableDisableSubmitAuxiliaryPioneerApplications()
        {
            if (!dataViewModel.CongregationApp.AppAllowAuxiliaryPioneerApplications)
            {
                dataViewModel.CongregationApp.AppAuxiliaryPioneerApplicationsNotificationEmails = string.Empty;
            }
            FeaturesUpdated = true;
        }
        public ICommand EnableDisableShowTerritories
        {
            get
            {
                return new RelayCommand(ExecuteEnableDisableShowTerritories);
            }
        }
        /// <summary>
        /// Resends territory data whenever territories are shown or hidden.
        /// </summary>
        private void ExecuteEnableDisableShowTerritories()
        {
            // Hiding territories switches off address submission and territory requests and clears
            // the territory notification addresses. These settings live on
            // `CongregationTerritory`, not `CongregationApp`.
            if (!dataViewModel.CongregationApp.AppShowTerritories)
            {
                dataViewModel.CongregationTerritory.AppAllowSubmitNewAddresses = false;
                dataViewModel.CongregationTerritory.AppAllowTerritoryRequests = false;
                dataViewModel.CongregationTerritory.AppTerritoryNotificationEmails = string.Empty;
            }
            // Only territories with an assigned date are resent, together with their first
            // address and apartment if any.
            foreach (Territory territory in dataViewModel.TerritoriesList.Where(t => { return dataViewModel.GetTerritoryDateAssigned(t.ID, true).HasValue; }))
            {
                territory.SendToApp = true;
                // `FirstOrDefault` yields null when the territory has no address, so the null
                // check skips it.
                TerritoryAddress address = dataViewModel.TerritoryAddressesList.FirstOrDefault(ad => { return ad.TerritoryID == territory.ID; });
                if (address != null)
                {
                    address.SendToApp = true;
                }
                TerritoryAddressApartment apartment = dataViewModel.TerritoryAddressApartmentsList.FirstOrDefault(ap => { return ap.TerritoryID == territory.ID; });
                if (apartment != null)
                {
                    apartment.SendToApp = true;
                }
            }
            // Categories, areas, campaigns and labels are all resent, with no filter by
            // assignment.
            foreach (TerritoryCategory category in dataViewModel.TerritoryCategoriesList)
            {
                category.SendToApp = true;
            }
            foreach (TerritoryArea area in dataViewModel.TerritoryAreasList)
            {
                area.SendToApp = true;
            }
            foreach (TerritoryCampaign campaign in dataViewModel.TerritoryCampaignsList)
            {
                campaign.SendToApp = true;
            }
            foreach (TerritoryLabel label in dataViewModel.TerritoryLabelsList)
            {
                label.SendToApp = true;
            }
            FeaturesUpdated = true;
        }
        public ICommand EnableDisableAllowTerritoryRequests
        {
            get
            {
                // When territory requests are disallowed, the territory notification addresses are
                // cleared; either way the settings are marked as changed.
                return new RelayCommand(delegate
                {
                    if (!dataViewModel.CongregationTerritory.AppAllowTerritoryRequests)
                    {
                        dataViewModel.CongregationTerritory.AppTerritoryNotificationEmails = string.Empty;
                    }
                    FeaturesUpdated = true;
                });
            }
        }
        public ICommand EnableDisableSubmitLiteratureRequests
        {
            get
            {
                return new RelayCommand(ExecuteEnableDisableSubmitLiteratureRequests);
            }
        }
        /// <summary>
        /// Same rule as the auxiliary pioneer applications: addresses are cleared only when
        /// literature requests are disallowed.
        /// </summary>
        private void ExecuteEnableDisableSubmitLiteratureRequests()
        {
            if (!dataViewModel.CongregationApp.AppAllowLiteratureRequests)
            {
                dataViewModel.CongregationApp.AppLiteratureRequestsNotificationEmails = string.Empty;
            }
            FeaturesUpdated = true;
        }
        public ICommand EditAppRequestsNotificationEmailMessage
        {
            get
            {
                return new RelayCommand(ExecuteEditAppRequestsNotificationEmailMessage);
            }
        }
        /// <summary>
        /// Edits the request notification message through a modal window bound to this view model
        /// via `EmailMessage`.
        /// </summary>
        private void ExecuteEditAppRequestsNotificationEmailMessage()
        {
            // Loaded before the window opens, because the `EmailMessage` setter raises no
            // notification, so a later assignment would not reach the bound dialog.
            EmailMessage = dataViewModel.CongregationApp.AppRequestsNotificationEmailMessage;
            new PrimaryWindow() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            // Runs only after `ShowDialog` returns and copies back whatever `EmailMessage` holds
            // then. It does not set `FeaturesUpdated`.
            dataViewModel.CongregationApp.AppRequestsNotificationEmailMessage = EmailMessage;
        }
    }
}
