/*
 * Holds the bindable state of the main window's view model: program status values, the login and
 * feedback-email form fields, the quick-step month and week choices, and one slot for each page's
 * child view model. Most properties follow one pattern: the setter compares the new value with its
 * backing field, stores it and raises PropertyChanged with the property name as a string, so bound
 * WPF controls refresh only on a real change. Auto-properties and computed getters raise nothing,
 * so their bindings refresh only when other code raises their names. Two setters do more: a new
 * quick-step start month also refreshes the end-month list, and a new quick-step month rebuilds
 * the week list through SetQuickStepWeeks.
 */
using Google.Cloud.Firestore;


using MicroMvvm;

using MimeKit;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Helpers.SimpleClasses;
using NWS_Desktop.Models;
using NWS_Desktop.Properties;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.UI_Pages;
using NWS_Desktop.ViewModels.CongregationSharingViewModels;
using NWS_Desktop.ViewModels.CongregationViewModels;
using NWS_Desktop.ViewModels.OtherViewModels;
using NWS_Desktop.ViewModels.PersonsViewModels;
using NWS_Desktop.ViewModels.ScheduleViewModels;
using NWS_Desktop.ViewModels.ScheduleViewModels.ScheduleCartView;
using NWS_Desktop.ViewModels.TerritoriesViewModels;
using NWS_Desktop.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

using DialogResult = System.Windows.Forms.DialogResult;

using Month = NWS_Desktop.Models.Month;

namespace NWS_Desktop.ViewModels
{
    partial class MainViewModel : ObservableObject
    {
        #region Program Stuff
        /// <summary>
        /// True only when the email saved in the program settings exactly matches one fixed
        /// address; the comparison is ordinal and case-sensitive, so the same address in a
        /// different case gives false.
        /// </summary>
        public bool DeveloperAccess
        {
            // Reads the settings on every call and raises no change notification, so a binding
            // sees a new settings email only after something raises DeveloperAccess.
            get
            {
                return NWSDataObject.Settings.Email == "developer@mail.example";
            }
        }

        /// <summary>
        /// Chooses the icon brush from the current main view: white for any view other than the
        /// enum's default value, and the settings' main brush for the default view.
        /// </summary>
        public Brush SharingIconColor
        {
            get
            {
                // default(MainViewOptions) is the enum member whose value is zero, so reordering
                // the enum changes which view gets the main brush; nothing here raises
                // SharingIconColor when SelectedMainView changes.
                return SelectedMainView != default(MainViewOptions) ? Brushes.White : NWSDataObject.Settings.BRUSH_MAIN ;
            }
        }

        /// <summary>
        /// Heading text for the main window, change-notified so bound controls update when the page
        /// sets a new heading.
        /// </summary>
        public string MainHeading
        {
            get { return _mainHeading; }
            set
            {
                // String != compares contents, so assigning an equal string raises no event.
                if (_mainHeading != value)
                {
                    _mainHeading = value;
                    // The name is passed as a literal, so renaming the property without changing
                    // this string silently breaks its bindings.
                    RaisePropertyChanged("MainHeading");
                }
            }
        }

        /// <summary>
        /// Flag for whether the program finished loading, change-notified like the other state
        /// flags.
        /// </summary>
        public bool LoadedSuccesfully
        {
            get { return _loadedSuccesfully; }
            set
            {
                if (_loadedSuccesfully != value)
                {
                    _loadedSuccesfully = value;
                    RaisePropertyChanged("LoadedSuccesfully");
                }
            }
        }
        /// <summary>
        /// Builds the version label shown to the user from the program constants, recomputed on
        /// every read.
        /// </summary>
        public string ProgramVersion
        {
            get
            {
                // For a release build the label is the major version, " #" and the minor version;
                // with a major version of 3 and a minor version of 12 it reads "3 #12".
                if (!NWS_Desktop.UI_Objects.ProgramConstants.IS_BETA)
                {
                    return NWS_Desktop.UI_Objects.ProgramConstants.MAJOR_VERSION + " #" + NWS_Desktop.UI_Objects.ProgramConstants.MINOR_VERSION.ToString();
                }
                else
                {

                    // A beta build gets the same text with " B" appended, so the same numbers give
                    // "3 #12 B".
                    return NWS_Desktop.UI_Objects.ProgramConstants.MAJOR_VERSION + " #" + NWS_Desktop.UI_Objects.ProgramConstants.MINOR_VERSION.ToString() + " B";
                }
            }
        }

        /// <summary>
        /// Plain auto-property: reading the current value works, but a binding sees a change only
        /// if other code raises ConnectCloudMessage.
        /// </summary>
        public string ConnectCloudMessage { get; set; }

        /// <summary>
        /// Also an auto-property with no change notification, so it must be set before the bound
        /// view reads it or be raised by name afterwards.
        /// </summary>
        public string DisplayMessageText { get; set; }

        /// <summary>
        /// Holds the update connector so other parts of the view model can reach it; nothing in
        /// this part creates or uses it.
        /// </summary>
        public DataConnection.UpdateConnector UpdateConnector { get; set; }
        /// <summary>
        /// These two options are plain auto-properties that a dialog can bind to two-way; reading
        /// them after the dialog closes gives the user's last choice.
        /// </summary>
        public bool AlsoDeleteFromSharing { get; set; }
        public bool AlsoDisableNWPApp { get; set; }

        /// <summary>
        /// Stores the Windows Forms dialog result from the inactivity warning so the caller can
        /// read which button closed it.
        /// </summary>
        public DialogResult ProgramInactivityWarningViewDialogResult { get; set; }

        /// <summary>
        /// Seconds shown by the close warning; each change raises PropertyChanged, so a countdown
        /// that sets it once a second updates the bound text each tick.
        /// </summary>
        public int CloseWarningSeconds
        {
            get
            {
                return _closeWarningSeconds;
            }
            set
            {
                // Int comparison means setting the same count twice in a row raises no event.
                if (_closeWarningSeconds != value)
                {
                    _closeWarningSeconds = value;
                    RaisePropertyChanged("CloseWarningSeconds");
                }
            }
        }

        /// <summary>
        /// Minutes the program has been open, taken from HelperMethods.GetUptimeMinutes on each
        /// read and never stored.
        /// </summary>
        public int ProgramOpenTimeMinutes
        {
            get
            {

                // With no backing field or notification, a bound label shows the value from its
                // last read until something raises ProgramOpenTimeMinutes.
                return HelperMethods.GetUptimeMinutes();

            }
        }
        /// <summary>
        /// Message text for the closing view, change-notified so it can be swapped while the view
        /// is showing.
        /// </summary>
        public string ClosingViewMessage
        {
            get
            {
                return _closingViewMessage;
            }
            set
            {
                if (_closingViewMessage != value)
                {
                    _closingViewMessage = value;
                    RaisePropertyChanged("ClosingViewMessage");
                }
            }
        }
        #endregion

        /// <summary>
        /// Expanded state of a collapsible section, change-notified so a two-way binding and code
        /// that sets it stay in step.
        /// </summary>
        public bool MeExpanded
        {
            get
            {
                return _meExpanded;
            }
            set
            {
                if (_meExpanded != value)
                {
                    _meExpanded = value;
                    RaisePropertyChanged("MeExpanded");
                }
            }
        }
        /// <summary>
        /// Text for the getting-started screen, change-notified so the screen updates when the
        /// message is set.
        /// </summary>
        public string GettingStartedMessage
        {
            get
            {
                return _gettingStartedMessage;
            }
            set
            {
                if (_gettingStartedMessage != value)
                {
                    _gettingStartedMessage = value;
                    RaisePropertyChanged("GettingStartedMessage");
                }
            }
        }
        /// <summary>
        /// Password text held as a plain string in this view model and raised on change like the
        /// other form fields.
        /// </summary>
        public string Password
        {
            get { return _password; }
            set
            {
                if (_password != value)
                {
                    _password = value;
                    RaisePropertyChanged("Password");
                }
            }
        }
        /// <summary>
        /// Toggles whether the password is shown; bound views switch their display when this
        /// raises.
        /// </summary>
        public bool ShowPassword
        {
            get { return _showPassword; }
            set
            {
                if (_showPassword != value)
                {
                    _showPassword = value;
                    RaisePropertyChanged("ShowPassword");
                }
            }
        }
        /// <summary>
        /// Busy flag for an update in progress; views typically bind progress indicators or disable
        /// controls on it.
        /// </summary>
        public bool Updating
        {
            get { return _updating; }
            set
            {
                if (_updating != value)
                {
                    _updating = value;
                    RaisePropertyChanged("Updating");
                }
            }
        }
        /// <summary>
        /// Busy flag while a congregation is being opened, raised on each real change so the UI can
        /// show progress and reset when it is cleared.
        /// </summary>
        public bool IsProcessingOpenCongregation
        {
            get
            {
                return _isProcessingOpenCongregation;
            }
            set
            {
                if (_isProcessingOpenCongregation != value)
                {
                    _isProcessingOpenCongregation = value;
                    RaisePropertyChanged("IsProcessingOpenCongregation");
                }
            }
        }
        /// <summary>
        /// First name and email below are form fields bound two-way, each raising PropertyChanged
        /// when the text actually changes.
        /// </summary>
        public string FirstName
        {
            get { return _firstName; }
            set
            {
                if (_firstName != value)
                {
                    _firstName = value;
                    RaisePropertyChanged("FirstName");
                }
            }
        }
        public string Email
        {
            get { return _email; }
            set
            {
                if (_email != value)
                {
                    _email = value;
                    RaisePropertyChanged("Email");
                }
            }
        }

        /// <summary>
        /// Text fields for beta feedback, one for problems found and one for general comments, both
        /// change-notified.
        /// </summary>
        public string BetaProblemsFoundText
        {
            get { return _betaProblemsFoundText; }
            set
            {
                if (_betaProblemsFoundText != value)
                {
                    _betaProblemsFoundText = value;
                    RaisePropertyChanged("BetaProblemsFoundText");
                }
            }
        }
        public string BetaCommentsText
        {
            get { return _betaCommentsText; }
            set
            {
                if (_betaCommentsText != value)
                {
                    _betaCommentsText = value;
                    RaisePropertyChanged("BetaCommentsText");
                }
            }
        }
        /// <summary>
        /// The attachment collection itself is change-notified only when the whole collection is
        /// replaced; adding or removing items relies on ObservableCollection's own notifications.
        /// </summary>
        public ObservableCollection<EmailAttachment> EmailAttachments
        {
            get { return _emailAttachments; }
            set
            {
                // Reference comparison: assigning the same collection instance again raises
                // nothing.
                if (_emailAttachments != value)
                {
                    _emailAttachments = value;
                    RaisePropertyChanged("EmailAttachments");
                }
            }
        }
        /// <summary>
        /// Attachment currently selected in the list, for example to remove it; it is not checked
        /// to be a member of EmailAttachments.
        /// </summary>
        public EmailAttachment SelectedEmailAttachment
        {
            get { return _selectedEmailAttachment; }
            set
            {
                if (_selectedEmailAttachment != value)
                {
                    _selectedEmailAttachment = value;
                    RaisePropertyChanged("SelectedEmailAttachment");
                }
            }
        }

        /// <summary>
        /// Joins all attachment names into one comma-separated line; EmailAttachments must be
        /// non-null because it is enumerated directly.
        /// </summary>
        public string AttachmentsText
        {
            get
            {
                string s = "";
                // Each name is followed by ", ", so names "a.pdf" and "b.png" build "a.pdf, b.png,
                // ".
                foreach (var item in EmailAttachments)
                {
                    s += item.Name + ", ";
                }
                // Trimming commas and spaces at both ends drops the last separator, turning
                // "a.pdf, b.png, " into "a.pdf, b.png"; an empty collection gives "". A name that
                // itself starts or ends with a comma loses it when first or last.
                return s.Trim(',', ' ');
            }
        }

        #region Quick step

        /// <summary>
        /// Quick-step options are plain auto-properties read when the quick step runs; they raise
        /// no change notification of their own.
        /// </summary>
        public QuickStepOptions QuickStepOption { get; set; }
        public bool QuickStepEmergencyContactListCondensed { get; set; }
        public int QuickStepSelectedQuickStepCLMReminderType { get; set; }
        public bool QuickStepCopyTheirPublicTalkCoordinator { get; set; }
        public bool QuickStepCopyYourPublicTalkCoordinator { get; set; }
        public int QuickStepSelectedPublicTalkEmailType { get; set; }



        /// <summary>
        /// Start month of a quick-step range; its setter also raises QuickStepEndMonthsList so the
        /// end-month picker recomputes its choices.
        /// </summary>
        public Month QuickStepSelectedStartMonth
        {
            get
            {
                return _quickStepSelectedStartMonth;
            }
            set
            {
                if (_quickStepSelectedStartMonth != value)
                {
                    _quickStepSelectedStartMonth = value;
                    RaisePropertyChanged("QuickStepSelectedStartMonth");
                    // Without this second notification the end-month list would keep offering
                    // months before the new start month.
                    RaisePropertyChanged("QuickStepEndMonthsList");
                }
            }
        }
        /// <summary>
        /// Months allowed as the end of the range: those in QuickStepMonthsList that fall on or
        /// after the selected start month.
        /// </summary>
        public List<Month> QuickStepEndMonthsList
        {
            get
            {
                // With no start month chosen there is nothing to filter against, so an empty list
                // is returned instead of every month.
                if (QuickStepSelectedStartMonth == null)
                    return new List<Month>();

                // Comparing .Date drops any time of day; with months January to June and a start
                // of March, the result is March to June. A new list is built on every read.
                return QuickStepMonthsList.Where(x => x.Date.Date >= QuickStepSelectedStartMonth.Date.Date).ToList();
            }
        }
        /// <summary>
        /// End month is a plain auto-property and is not cleared or checked when the start month
        /// changes, so a previously chosen end can lie before a newer start.
        /// </summary>
        public Month QuickStepSelectedEndMonth { get; set; }

        /// <summary>
        /// Single month picked for a quick step; changing it rebuilds the week list.
        /// </summary>
        public Month QuickStepSelectedMonth
        {
            get
            {
                return _quickStepSelectedMonth;
            }
            set
            {
                if (_quickStepSelectedMonth != value)
                {
                    _quickStepSelectedMonth = value;
                    RaisePropertyChanged("QuickStepSelectedMonth");
                    // Called after the field is stored and the change raised, so SetQuickStepWeeks
                    // works from the new month; selecting the same month again skips the rebuild.
                    SetQuickStepWeeks();
                }
            }
        }
        /// <summary>
        /// Weeks for the selected quick-step month, replaced as a whole collection and raised so
        /// the bound list shows the new weeks.
        /// </summary>
        public ObservableCollection<Week> QuickStepWeeks
        {
            get
            {
                return _quickStepWeeks;
            }
            set
            {
                if (_quickStepWeeks != value)
                {
                    _quickStepWeeks = value;
                    RaisePropertyChanged("QuickStepWeeks");
                }
            }
        }
        /// <summary>
        /// Busy flag for a running quick step, change-notified so progress display and command
        /// availability follow it.
        /// </summary>
        public bool IsProcessingQuickStep
        {
            get { return _isProcessingQuickStep; }
            set
            {
                if (_isProcessingQuickStep != value)
                {
                    _isProcessingQuickStep = value;
                    RaisePropertyChanged("IsProcessingQuickStep");
                }
            }
        }
        #endregion

        #region Navigation stuff

        /// <summary>
        /// Each property in this region holds the child view model for one page or tab; the view
        /// shows whichever is set, and replacing an instance raises PropertyChanged so its bound
        /// content switches.
        /// </summary>
        public ErrorLoadingViewModel ErrorLoadingViewModel
        {
            get { return _errorLoadingViewModel; }
            set
            {
                // View model fields are compared by reference, so assigning the same instance
                // again raises nothing and the bound content is not rebuilt.
                if (_errorLoadingViewModel != value)
                {
                    _errorLoadingViewModel = value;
                    RaisePropertyChanged("ErrorLoadingViewModel");
                }
            }
        }
        /// <summary>
        /// Welcome and getting-started pages are held like the other pages, so leaving them set
        /// keeps their state until replaced.
        /// </summary>
        public WelcomeViewModel WelcomeViewModel
        {
            get { return _welcomeViewModel; }
            set
            {
                if (_welcomeViewModel != value)
                {
                    _welcomeViewModel = value;
                    RaisePropertyChanged("WelcomeViewModel");
                }
            }
        }
        public GettingStartedViewModel GettingStartedViewModel
        {
            get
            {
                return _gettingStartedViewModel;
            }
            set
            {
                if (_gettingStartedViewModel != value)
                {
                    _gettingStartedViewModel = value;
                    RaisePropertyChanged("GettingStartedViewModel");
                }
            }
        }
        /// <summary>
        /// The congregation view models here cover the congregation page and its overview, calendar
        /// and information tabs, each stored and raised independently.
        /// </summary>
        public CongregationViewModel CongregationViewModel
        {
            get { return _congregationViewModel; }
            set
            {
                if (_congregationViewModel != value)
                {
                    _congregationViewModel = value;
                    RaisePropertyChanged("CongregationViewModel");
                }
            }
        }
        public CongregationOverviewViewModel CongregationOverviewViewModel
        {
            get
            {
                return _congregationOverviewViewModel;
            }
            set
            {
                if (_congregationOverviewViewModel != value)
                {
                    _congregationOverviewViewModel = value;
                    RaisePropertyChanged("CongregationOverviewViewModel");
                }
            }
        }
        public CongregationCalendarViewModel CongregationCalendarViewModel
        {
            get
            {
                return _congregationCalendarViewModel;
            }
            set
            {
                if (_congregationCalendarViewModel != value)
                {
                    _congregationCalendarViewModel = value;
                    RaisePropertyChanged("CongregationCalendarViewModel");
                }
            }
        }
        public CongregationInformationViewModel CongregationInformationViewModel
        {
            get
            {
                return _CongregationInformationViewModel;
            }
            set
            {
                if (_CongregationInformationViewModel != value)
                {
                    _CongregationInformationViewModel = value;
                    RaisePropertyChanged("CongregationInformationViewModel");
                }
            }
        }



        /// <summary>
        /// Sharing view models for the shared congregation data: the main sharing page and its
        /// overview, shared persons, sharing logs and sharing problems tabs.
        /// </summary>
        public CongregationSharingViewModel CongregationSharingViewModel
        {
            get { return _congregationSharingViewModel; }
            set
            {
                if (_congregationSharingViewModel != value)
                {
                    _congregationSharingViewModel = value;
                    RaisePropertyChanged("CongregationSharingViewModel");
                }
            }
        }
        public CongregationSharingOverviewViewModel CongregationSharingOverviewViewModel
        {
            get
            {
                return _congregationSharingOverviewViewModel;
            }
            set
            {
                if (_congregationSharingOverviewViewModel != value)
                {
                    _congregationSharingOverviewViewModel = value;
                    RaisePropertyChanged("CongregationSharingOverviewViewModel");
                }
            }
        }
        public CongregationSharingSharedPersonsViewModel CongregationSharingSharedPersonsViewModel
        {
            get
            {
                return _congregationSharingSharedPersonsViewModel;
            }
            set
            {
                if (_congregationSharingSharedPersonsViewModel != value)
                {
                    _congregationSharingSharedPersonsViewModel = value;
                    RaisePropertyChanged("CongregationSharingSharedPersonsViewModel");
                }
            }
        }
        public CongregationSharingSharingLogsViewModel CongregationSharingSharingLogsViewModel
        {
            get
            {
                return _congregationSharingSharingLogsViewModel;
            }
            set
            {
                if (_congregationSharingSharingLogsViewModel != value)
                {
                    _congregationSharingSharingLogsViewModel = value;
                    RaisePropertyChanged("CongregationSharingSharingLogsViewModel");
                }
            }
        }
        public CongregationSharingSharingProblemsViewModel CongregationSharingSharingProblemsViewModel
        {
            get
            {
                return _congregationSharingSharingProblemsViewModel;
            }
            set
            {
                if (_congregationSharingSharingProblemsViewModel != value)
                {
                    _congregationSharingSharingProblemsViewModel = value;
                    RaisePropertyChanged("CongregationSharingSharingProblemsViewModel");
                }
            }
        }



        /// <summary>
        /// Information board and congregation events pages, each held with the same store-and-raise
        /// setter.
        /// </summary>
        public InformationBoardViewModel InformationBoardViewModel
        {
            get
            {
                return _InformationBoardViewModel;
            }
            set
            {
                if (_InformationBoardViewModel != value)
                {
                    _InformationBoardViewModel = value;
                    RaisePropertyChanged("InformationBoardViewModel");
                }
            }
        }
        public CongregationEventsViewModel CongregationEventsViewModel
        {
            get
            {
                return _congregationEventsViewModel;
            }
            set
            {
                if (_congregationEventsViewModel != value)
                {
                    _congregationEventsViewModel = value;
                    RaisePropertyChanged("CongregationEventsViewModel");
                }
            }
        }
        /// <summary>
        /// Groups and families page plus its field service groups, other groups and families tabs.
        /// </summary>
        public GroupsAndFamiliesViewModel GroupsAndFamiliesViewModel
        {
            get
            {
                return _groupsAndFamiliesViewModel;
            }
            set
            {
                if (_groupsAndFamiliesViewModel != value)
                {
                    _groupsAndFamiliesViewModel = value;
                    RaisePropertyChanged("GroupsAndFamiliesViewModel");
                }
            }
        }
        public GroupsAndFamiliesFieldServiceGroupsViewModel GroupsAndFamiliesFieldServiceGroupsViewModel
        {
            get
            {
                return _groupsAndFamiliesFieldServiceGroupsViewModel;
            }
            set
            {
                if (_groupsAndFamiliesFieldServiceGroupsViewModel != value)
                {
                    _groupsAndFamiliesFieldServiceGroupsViewModel = value;
                    RaisePropertyChanged("GroupsAndFamiliesFieldServiceGroupsViewModel");
                }
            }
        }
        public GroupsAndFamiliesOtherGroupsViewModel GroupsAndFamiliesOtherGroupsViewModel
        {
            get
            {
                return _groupsAndFamiliesOtherGroupsViewModel;
            }
            set
            {
                if (_groupsAndFamiliesOtherGroupsViewModel != value)
                {
                    _groupsAndFamiliesOtherGroupsViewModel = value;
                    RaisePropertyChanged("GroupsAndFamiliesOtherGroupsViewModel");
                }
            }
        }
        public GroupsAndFamiliesFamiliesViewModel GroupsAndFamiliesFamiliesViewModel
        {
            get
            {
                return _groupsAndFamiliesFamiliesViewModel;
            }
            set
            {
                if (_groupsAndFamiliesFamiliesViewModel != value)
                {
                    _groupsAndFamiliesFamiliesViewModel = value;
                    RaisePropertyChanged("GroupsAndFamiliesFamiliesViewModel");
                }
            }
        }
        /// <summary>
        /// The property type is qualified with its sub-namespace because that namespace is not
        /// imported at the top.
        /// </summary>
        public PublicSpeakerSharingViewModels.PublicSpeakerSharingViewModel PublicSpeakerSharingViewModel
        {
            get
            {
                return _publicSpeakerSharingViewModel;
            }
            set
            {
                if (_publicSpeakerSharingViewModel != value)
                {
                    _publicSpeakerSharingViewModel = value;
                    RaisePropertyChanged("PublicSpeakerSharingViewModel");
                }
            }
        }
        /// <summary>
        /// Meeting attendance page view model.
        /// </summary>
        public MeetingAttendanceViewModel MeetingAttendanceViewModel
        {
            get
            {
                return _meetingAttendanceViewModel;
            }
            set
            {
                if (_meetingAttendanceViewModel != value)
                {
                    _meetingAttendanceViewModel = value;
                    RaisePropertyChanged("MeetingAttendanceViewModel");
                }
            }
        }
        /// <summary>
        /// Field service report page and its congregation, JWorg and publishers tabs.
        /// </summary>
        public CongregationFieldServiceReportViewModel CongregationFieldServiceReportViewModel
        {
            get
            {
                return _congregationFieldServiceReportViewModel;
            }
            set
            {
                if (_congregationFieldServiceReportViewModel != value)
                {
                    _congregationFieldServiceReportViewModel = value;
                    RaisePropertyChanged("CongregationFieldServiceReportViewModel");
                }
            }
        }
        public CongregationFieldServiceReportCongregationViewModel CongregationFieldServiceReportCongregationViewModel
        {
            get
            {
                return _congregationFieldServiceReportCongregationViewModel;
            }
            set
            {
                if (_congregationFieldServiceReportCongregationViewModel != value)
                {
                    _congregationFieldServiceReportCongregationViewModel = value;
                    RaisePropertyChanged("CongregationFieldServiceReportCongregationViewModel");
                }
            }
        }
        public CongregationFieldServiceReportJWorgViewModel CongregationFieldServiceReportJWorgViewModel
        {
            get
            {
                return _congregationFieldServiceReportJWorgViewModel;
            }
            set
            {
                if (_congregationFieldServiceReportJWorgViewModel != value)
                {
                    _congregationFieldServiceReportJWorgViewModel = value;
                    RaisePropertyChanged("CongregationFieldServiceReportJWorgViewModel");
                }
            }
        }
        public CongregationFieldServiceReportPublishersViewModel CongregationFieldServiceReportPublishersViewModel
        {
            get
            {
                return _congregationFieldServiceReportPublishersViewModel;
            }
            set
            {
                if (_congregationFieldServiceReportPublishersViewModel != value)
                {
                    _congregationFieldServiceReportPublishersViewModel = value;
                    RaisePropertyChanged("CongregationFieldServiceReportPublishersViewModel");
                }
            }
        }
        /// <summary>
        /// Circuits, congregations and speakers page view model.
        /// </summary>
        public CircuitsCongregationsAndSpeakersViewModel CircuitsCongregationsAndSpeakersViewModel
        {
            get
            {
                return _circuitsCongregationsAndSpeakersViewModel;
            }
            set
            {
                if (_circuitsCongregationsAndSpeakersViewModel != value)
                {
                    _circuitsCongregationsAndSpeakersViewModel = value;
                    RaisePropertyChanged("CircuitsCongregationsAndSpeakersViewModel");
                }
            }
        }
        /// <summary>
        /// Territory view models: the main page, list, list-and-map, master map, campaigns and
        /// settings, followed by the single-territory views below.
        /// </summary>
        public TerritoriesViewModel TerritoriesViewModel
        {
            get
            {
                return _territoriesViewModel;
            }
            set
            {
                if (_territoriesViewModel != value)
                {
                    _territoriesViewModel = value;
                    RaisePropertyChanged("TerritoriesViewModel");
                }
            }
        }
        public TerritoriesListViewModel TerritoriesListViewModel
        {
            get
            {
                return _territoriesListViewModel;
            }
            set
            {
                if (_territoriesListViewModel != value)
                {
                    _territoriesListViewModel = value;
                    RaisePropertyChanged("TerritoriesListViewModel");
                }
            }
        }
        public TerritoriesListAndMapViewModel TerritoriesListAndMapViewModel
        {
            get
            {
                return _territoriesListAndMapViewModel;
            }
            set
            {
                if (_territoriesListAndMapViewModel != value)
                {
                    _territoriesListAndMapViewModel = value;
                    RaisePropertyChanged("TerritoriesListAndMapViewModel");
                }
            }
        }
        public TerritoriesMasterMapViewModel TerritoriesMasterMapViewModel
        {
            get
            {
                return _territoriesMasterMapViewModel;
            }
            set
            {
                if (_territoriesMasterMapViewModel != value)
                {
                    _territoriesMasterMapViewModel = value;
                    RaisePropertyChanged("TerritoriesMasterMapViewModel");
                }
            }
        }
        public TerritoriesCampaignsViewModel TerritoriesCampaignsViewModel
        {
            get
            {
                return _territoriesCampaignsViewModel;
            }
            set
            {
                if (_territoriesCampaignsViewModel != value)
                {
                    _territoriesCampaignsViewModel = value;
                    RaisePropertyChanged("TerritoriesCampaignsViewModel");
                }
            }
        }
        public TerritoriesSettingsViewModel TerritoriesSettingsViewModel
        {
            get
            {
                return _territoriesSettingsViewModel;
            }
            set
            {
                if (_territoriesSettingsViewModel != value)
                {
                    _territoriesSettingsViewModel = value;
                    RaisePropertyChanged("TerritoriesSettingsViewModel");
                }
            }
        }
        /// <summary>
        /// Single-territory views: the ThinkGeo map, information, assignments, addresses and map
        /// tabs, each replaced and raised on its own.
        /// </summary>
        public TerritoryThinkGeoMapViewModel TerritoryThinkGeoMapViewModel
        {
            get
            {
                return _territoryThinkGeoMapViewModel;
            }
            set
            {
                if (_territoryThinkGeoMapViewModel != value)
                {
                    _territoryThinkGeoMapViewModel = value;
                    RaisePropertyChanged("TerritoryThinkGeoMapViewModel");
                }
            }
        }
        public TerritoryInformationViewModel TerritoryInformationViewModel
        {
            get
            {
                return _territoryInformationViewModel;
            }
            set
            {
                if (_territoryInformationViewModel != value)
                {
                    _territoryInformationViewModel = value;
                    RaisePropertyChanged("TerritoryInformationViewModel");
                }
            }
        }
        public TerritoryAssignmentsViewModel TerritoryAssignmentsViewModel
        {
            get
            {
                return _territoryAssignmentsViewModel;
            }
            set
            {
                if (_territoryAssignmentsViewModel != value)
                {
                    _territoryAssignmentsViewModel = value;
                    RaisePropertyChanged("TerritoryAssignmentsViewModel");
                }
            }
        }
        public TerritoryAddressesViewModel TerritoryAddressesViewModel
        {
            get
            {
                return _territoryAddressesViewModel;
            }
            set
            {
                if (_territoryAddressesViewModel != value)
                {
                    _territoryAddressesViewModel = value;
                    RaisePropertyChanged("TerritoryAddressesViewModel");
                }
            }
        }
        public TerritoryMapViewModel TerritoryMapViewModel
        {
            get
            {
                return _territoryMapViewModel;
            }
            set
            {
                if (_territoryMapViewModel != value)
                {
                    _territoryMapViewModel = value;
                    RaisePropertyChanged("TerritoryMapViewModel");
                }
            }
        }
        /// <summary>
        /// Literature page and its requests and items tabs.
        /// </summary>
        public LiteratureViewModel LiteratureViewModel
        {
            get
            {
                return _literatureViewModel;
            }
            set
            {
                if (_literatureViewModel != value)
                {
                    _literatureViewModel = value;
                    RaisePropertyChanged("LiteratureViewModel");
                }
            }
        }
        public LiteratureRequestsViewModel LiteratureRequestsViewModel
        {
            get
            {
                return _literatureRequestsViewModel;
            }
            set
            {
                if (_literatureRequestsViewModel != value)
                {
                    _literatureRequestsViewModel = value;
                    RaisePropertyChanged("LiteratureRequestsViewModel");
                }
            }
        }
        public LiteratureItemsViewModel LiteratureItemsViewModel
        {
            get
            {
                return _literatureItemsViewModel;
            }
            set
            {
                if (_literatureItemsViewModel != value)
                {
                    _literatureItemsViewModel = value;
                    RaisePropertyChanged("LiteratureItemsViewModel");
                }
            }
        }
        /// <summary>
        /// Congregation responsibilities page view model.
        /// </summary>
        public CongregationResponsibilitiesViewModel CongregationResponsibilitiesViewModel
        {
            get { return _congregationResponsibilitiesViewModel; }
            set
            {
                if (_congregationResponsibilitiesViewModel != value)
                {
                    _congregationResponsibilitiesViewModel = value;
                    RaisePropertyChanged("CongregationResponsibilitiesViewModel");
                }
            }
        }
        /// <summary>
        /// Import/export, data maintenance and backup/restore pages, each a separate slot the
        /// navigation code fills when the page opens.
        /// </summary>
        public ImportExportViewModel ImportExportViewModel
        {
            get
            {
                return _importExportViewModel;
            }
            set
            {
                if (_importExportViewModel != value)
                {
                    _importExportViewModel = value;
                    RaisePropertyChanged("ImportExportViewModel");
                }
            }
        }
        public DataMaintenanceViewModel DataMaintenanceViewModel
        {
            get
            {
                return _dataMaintenanceViewModel;
            }
            set
            {
                if (_dataMaintenanceViewModel != value)
                {
                    _dataMaintenanceViewModel = value;
                    RaisePropertyChanged("DataMaintenanceViewModel");
                }
            }
        }
        public BackupRestoreViewModel BackupRestoreViewModel
        {
            get
            {
                return _backupRestoreViewModel;
            }
            set
            {
                if (_backupRestoreViewModel != value)
                {
                    _backupRestoreViewModel = value;
                    RaisePropertyChanged("BackupRestoreViewModel");
                }
            }
        }


        /// <summary>
        /// Persons page and its information, emergency, spiritual, assign and publisher record
        /// tabs.
        /// </summary>
        public PersonsViewModel PersonsViewModel
        {
            get
            {
                return _personsViewModel;
            }
            set
            {
                if (_personsViewModel != value)
                {
                    _personsViewModel = value;
                    RaisePropertyChanged("PersonsViewModel");
                }
            }
        }
        public PersonsInformationViewModel PersonsInformationViewModel
        {
            get
            {
                return _personsInformationViewModel;
            }
            set
            {
                if (_personsInformationViewModel != value)
                {
                    _personsInformationViewModel = value;
                    RaisePropertyChanged("PersonsInformationViewModel");
                }
            }
        }
        public PersonsEmergencyViewModel PersonsEmergencyViewModel
        {
            get
            {
                return _personsEmergencyViewModel;
            }
            set
            {
                if (_personsEmergencyViewModel != value)
                {
                    _personsEmergencyViewModel = value;
                    RaisePropertyChanged("PersonsEmergencyViewModel");
                }
            }
        }
        public PersonsSpiritualViewModel PersonsSpiritualViewModel
        {
            get
            {
                return _personsSpiritualViewModel;
            }
            set
            {
                if (_personsSpiritualViewModel != value)
                {
                    _personsSpiritualViewModel = value;
                    RaisePropertyChanged("PersonsSpiritualViewModel");
                }
            }
        }
        public PersonsAssignViewModel PersonsAssignViewModel
        {
            get
            {
                return _personsAssignViewModel;
            }
            set
            {
                if (_personsAssignViewModel != value)
                {
                    _personsAssignViewModel = value;
                    RaisePropertyChanged("PersonsAssignViewModel");
                }
            }
        }
        public PersonsPublisherRecordViewModel PersonsPublisherRecordViewModel
        {
            get
            {
                return _personsPublisherRecordViewModel;
            }
            set
            {
                if (_personsPublisherRecordViewModel != value)
                {
                    _personsPublisherRecordViewModel = value;
                    RaisePropertyChanged("PersonsPublisherRecordViewModel");
                }
            }
        }

        /// <summary>
        /// Schedule page and its meeting schedule views below: CLM, local needs, and local, away
        /// and combined public talks.
        /// </summary>
        public ScheduleViewModel ScheduleViewModel
        {
            get
            {
                return _scheduleViewModel;
            }
            set
            {
                if (_scheduleViewModel != value)
                {
                    _scheduleViewModel = value;
                    RaisePropertyChanged("ScheduleViewModel");
                }
            }
        }
        public CLMViewModel CLMViewModel
        {
            get
            {
                return _cLMViewModel;
            }
            set
            {
                if (_cLMViewModel != value)
                {
                    _cLMViewModel = value;
                    RaisePropertyChanged("CLMViewModel");
                }
            }
        }
        public LocalNeedsViewModel LocalNeedsViewModel
        {
            get
            {
                return _localNeedsViewModel;
            }
            set
            {
                if (_localNeedsViewModel != value)
                {
                    _localNeedsViewModel = value;
                    RaisePropertyChanged("LocalNeedsViewModel");
                }
            }
        }
        public PublicTalksLocalViewModel PublicTalksLocalViewModel
        {
            get
            {
                return _publicTalksLocalViewModel;
            }
            set
            {
                if (_publicTalksLocalViewModel != value)
                {
                    _publicTalksLocalViewModel = value;
                    RaisePropertyChanged("PublicTalksLocalViewModel");
                }
            }
        }
        public PublicTalksAwayViewModel PublicTalksAwayViewModel
        {
            get
            {
                return _publicTalksAwayViewModel;
            }
            set
            {
                if (_publicTalksAwayViewModel != value)
                {
                    _publicTalksAwayViewModel = value;
                    RaisePropertyChanged("PublicTalksAwayViewModel");
                }
            }
        }


        /// <summary>
        /// Combined public talks view model, last of the schedule slots, using the same
        /// compare-store-raise setter as the rest of the region.
        /// </summary>
        public PublicTalksCombinedViewModel PublicTalksCombinedViewModel
        {
            get { return _publicTalksCombinedViewModel; }
            set
            {
                if (_publicTalksCombinedViewModel != value)
                {
                    _publicTalksCombinedViewModel = value;
                    RaisePropertyChanged("PublicTalksCombinedViewModel");
                }
            }
        }

        #endregion
    }
}
