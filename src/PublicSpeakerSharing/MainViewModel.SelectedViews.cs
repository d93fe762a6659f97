/*
 * Holds the main window's navigation state: which page view model fills the main area, and which
 * sub-view model and sub-view enum is active in each section. Each of these properties raises a
 * notification only on a real change. Commands usually set the sub-view model first, then the main
 * view enum, then SelectedViewModel. That setter swaps in the error view model when loading
 * failed, and it refuses to clear a live selection. Back and forward move mainHeadingLimit over
 * the MainHeadingIndexes history, and section commands record visits unless told they come from
 * history.
 */
using ImageResizer;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using IO = System.IO;

namespace PublicSpeakerSharing
{
    internal sealed partial class MainViewModel : ObservableObject
    {
        /// <summary>
        /// Gets or sets selected help page view model.
        /// </summary>
        public HelpOfferViewModel HelpOfferPersonalViewModel { get { return helpOfferPersonalViewModel; } set { if (helpOfferPersonalViewModel != value) { helpOfferPersonalViewModel = value; RaisePropertyChanged(nameof(HelpOfferPersonalViewModel)); } } }

        /// <summary>
        /// Gets or sets selected help page view model.
        /// </summary>
        public ReportHost HelpVideosViewModel { get { return helpVideosViewModel; } set { if (helpVideosViewModel != value) { helpVideosViewModel = value; RaisePropertyChanged(nameof(HelpVideosViewModel)); } } }

        /// <summary>
        /// Gets or sets selected help page view model.
        /// </summary>
        public LoadingViewModel HelpTestimonialsViewModel { get { return helpTestimonialsViewModel; } set { if (helpTestimonialsViewModel != value) { helpTestimonialsViewModel = value; RaisePropertyChanged(nameof(HelpTestimonialsViewModel)); } } }

        /// <summary>
        /// Gets or sets selected me page view model.
        /// </summary>
        public AssignmentViewModel MeViewModel { get { return meViewModel; } set { if (meViewModel != value) { meViewModel = value; RaisePropertyChanged(nameof(MeViewModel)); } } }

        /// <summary>
        /// Gets or sets selected tasks page view model.
        /// </summary>
        public PlaceholderViewModel2 TasksViewModel { get { return tasksViewModel; } set { if (tasksViewModel != value) { tasksViewModel = value; RaisePropertyChanged(nameof(TasksViewModel)); } } }

        /// <summary>
        /// Gets or sets selected tasks page view model.
        /// </summary>
        public TaskViewModel TasksUserViewModel { get { return tasksUserViewModel; } set { if (tasksUserViewModel != value) { tasksUserViewModel = value; RaisePropertyChanged(nameof(TasksUserViewModel)); } } }

        /// <summary>
        /// Gets or sets selected tasks page view model.
        /// </summary>
        public AutomaticTaskViewModel TasksAutomaticViewModel { get { return tasksAutomaticViewModel; } set { if (tasksAutomaticViewModel != value) { tasksAutomaticViewModel = value; RaisePropertyChanged(nameof(TasksAutomaticViewModel)); } } }

        /// <summary>
        /// Gets or sets selected login page view model.
        /// </summary>
        public LicensePurchaseViewModel RegistrationViewModel { get { return registrationViewModel; } set { if (registrationViewModel != value) { registrationViewModel = value; RaisePropertyChanged(nameof(RegistrationViewModel)); } } }

        /// <summary>
        /// Gets or sets selected me alerts page view model.
        /// </summary>
        public NWS_Desktop.ViewModels.MeViewModels.MeViewAlertsViewModel MeViewAlertsViewModel { get { return meViewAlertsViewModel; } set { if (meViewAlertsViewModel != value) { meViewAlertsViewModel = value; RaisePropertyChanged(nameof(MeViewAlertsViewModel)); } } }

        /// <summary>
        /// Gets or sets selected settings page view model.
        /// </summary>
        public ProgramSettingsViewModel SettingsViewModel { get { return settingsViewModel; } set { if (settingsViewModel != value) { settingsViewModel = value; RaisePropertyChanged(nameof(SettingsViewModel)); } } }

        /// <summary>
        /// Gets or sets selected updates page view model.
        /// </summary>
        public UpdateViewModel UpdatesViewModel { get { return updatesViewModel; } set { if (updatesViewModel != value) { updatesViewModel = value; RaisePropertyChanged(nameof(UpdatesViewModel)); } } }

        /// <summary>
        /// Gets or sets selected view model.
        /// </summary>
        public object SelectedViewModel
        {
            // Returns the backing field as stored, which may be ErrorLoadingViewModel after a
            // failed load.
            get
            {
                return selectedItem;
            }
            set
            {
                // While LoadedSuccesfully is false, any requested page is replaced by
                // ErrorLoadingViewModel, so no normal page can be selected until loading has
                // succeeded.
                if (!LoadedSuccesfully)
                {
                    value = ErrorLoadingViewModel;
                }

                // A null request is never stored. It reaches this branch when a caller passes
                // null, or when loading failed and ErrorLoadingViewModel is itself null.
                if (value == null)
                {
                    // If a real page is already shown, the null is logged and dropped, and that
                    // page stays in place. For example, assigning null while CongregationViewModel
                    // is selected keeps CongregationViewModel.
                    if (selectedItem != null && selectedItem != ErrorLoadingViewModel)
                    {
                        DiagnosticLogger.WriteErrorLog(StringResolver.GetString(-280661081), null, StringResolver.GetString(-280661034), false);
                        return;
                    }

                    // With no usable page selected (nothing yet, or only the error page), the null
                    // is treated as a load failure. A line from StringResolver is appended to
                    // LoadingErrorMessage and the load error is shown.
                    LoadingErrorMessage += Environment.NewLine + StringResolver.GetString(-280661202);
                    ShowLoadError(StringResolver.GetString(-280661034), null);
                }
                else if (selectedItem != value)
                {
                    // This is a reference comparison, so assigning the already selected instance
                    // raises nothing.
                    selectedItem = value;
                    // The property name sent here is resolved through StringResolver rather than
                    // nameof.
                    RaisePropertyChanged(StringResolver.GetString(-280661034));
                    // HideCongregationSharingErrorMessage is computed from SelectedViewModel, so
                    // it must be re-notified whenever the selection changes.
                    RaisePropertyChanged(nameof(HideCongregationSharingErrorMessage));
                }
            }
        }

        /// <summary>
        /// Gets is selected view model congregation sharing, welcome, getting started or updates.
        /// </summary>
        public bool HideCongregationSharingErrorMessage
        {
            get
            {
                // True when loading failed, or when the selected page is the sharing, welcome,
                // getting started or updates page. On any other page after a successful load it is
                // false.
                return !LoadedSuccesfully || SelectedViewModel == CongregationSharingViewModel || SelectedViewModel == WelcomeViewModel || SelectedViewModel == GettingStartedViewModel || SelectedViewModel == UpdatesViewModel;
            }
        }

        /// <summary>
        /// Gets or sets whether to ignore congregation sharing error.
        /// </summary>
        public bool IgnoreCongregationSharingErrorMessage
        {
            get
            {
                return ignoreCongregationSharingErrorMessage;
            }
            set
            {
                // Setting the same value again raises no notification. The same change check is
                // repeated in every state property below.
                if (ignoreCongregationSharingErrorMessage != value)
                {
                    ignoreCongregationSharingErrorMessage = value;
                    RaisePropertyChanged(nameof(IgnoreCongregationSharingErrorMessage));
                }
            }
        }

        /// <summary>
        /// Gets or sets selected view.
        /// </summary>
        public MainViews SelectedMainView
        {
            get
            {
                return selectedMainView;
            }
            set
            {
                if (selectedMainView != value)
                {
                    selectedMainView = value;
                    RaisePropertyChanged(nameof(SelectedMainView));
                    // SharingIconColor is also notified here because its value follows from the
                    // main view.
                    RaisePropertyChanged(nameof(SharingIconColor));
                }
            }
        }

        /// <summary>
        /// Gets or sets selected congregation view model.
        /// </summary>
        public object SelectedCongregationViewModel
        {
            get
            {
                return selectedCongregationViewModel;
            }
            set
            {
                // The Selected...ViewModel properties are typed object and compared by reference:
                // any view model instance can be assigned, and reassigning the same instance
                // notifies nothing.
                if (selectedCongregationViewModel != value)
                {
                    selectedCongregationViewModel = value;
                    RaisePropertyChanged(nameof(SelectedCongregationViewModel));
                }
            }
        }

        /// <summary>
        /// Gets or sets selected congregation sharing view model.
        /// </summary>
        public object SelectedCongregationSharingViewModel
        {
            get
            {
                return selectedCongregationSharingViewModel;
            }
            set
            {
                if (selectedCongregationSharingViewModel != value)
                {
                    selectedCongregationSharingViewModel = value;
                    RaisePropertyChanged(nameof(SelectedCongregationSharingViewModel));
                }
            }
        }

        /// <summary>
        /// Gets or sets selected congregation field service report view model.
        /// </summary>
        public object SelectedCongregationFieldServiceReportViewModel
        {
            get
            {
                return selectedCongregationFieldServiceReportViewModel;
            }
            set
            {
                if (selectedCongregationFieldServiceReportViewModel != value)
                {
                    selectedCongregationFieldServiceReportViewModel = value;
                    RaisePropertyChanged(nameof(SelectedCongregationFieldServiceReportViewModel));
                }
            }
        }

        /// <summary>
        /// Gets or sets selected groups and families view model.
        /// </summary>
        public object SelectedGroupsAndFamiliesViewModel
        {
            get
            {
                return selectedGroupsAndFamiliesViewModel;
            }
            set
            {
                if (selectedGroupsAndFamiliesViewModel != value)
                {
                    selectedGroupsAndFamiliesViewModel = value;
                    RaisePropertyChanged(nameof(SelectedGroupsAndFamiliesViewModel));
                }
            }
        }

        /// <summary>
        /// Gets or sets selected circuits congregations and speakers view model.
        /// </summary>
        public object SelectedCircuitsCongregationsAndSpeakersViewModel
        {
            get
            {
                return selectedCircuitsCongregationsAndSpeakersViewModel;
            }
            set
            {
                if (selectedCircuitsCongregationsAndSpeakersViewModel != value)
                {
                    selectedCircuitsCongregationsAndSpeakersViewModel = value;
                    RaisePropertyChanged(nameof(SelectedCircuitsCongregationsAndSpeakersViewModel));
                }
            }
        }

        /// <summary>
        /// Gets or sets selected territory sub view model.
        /// </summary>
        public object SelectedTerritorySubViewModel
        {
            get
            {
                return selectedTerritorySubViewModel;
            }
            set
            {
                if (selectedTerritorySubViewModel != value)
                {
                    selectedTerritorySubViewModel = value;
                    RaisePropertyChanged(nameof(SelectedTerritorySubViewModel));
                }
            }
        }

        /// <summary>
        /// Gets or sets selected literature view model.
        /// </summary>
        public object SelectedLiteratureViewModel
        {
            get
            {
                return selectedLiteratureViewModel;
            }
            set
            {
                if (selectedLiteratureViewModel != value)
                {
                    selectedLiteratureViewModel = value;
                    RaisePropertyChanged(nameof(SelectedLiteratureViewModel));
                }
            }
        }

        /// <summary>
        /// Gets or sets selected persons view model.
        /// </summary>
        public object SelectedPersonsViewModel
        {
            get
            {
                return selectedPersonsViewModel;
            }
            set
            {
                if (selectedPersonsViewModel != value)
                {
                    selectedPersonsViewModel = value;
                    RaisePropertyChanged(nameof(SelectedPersonsViewModel));
                }
            }
        }

        /// <summary>
        /// Gets or sets selected public witnessing view model.
        /// </summary>
        public object SelectedPublicWitnessingViewModel
        {
            get
            {
                return selectedPublicWitnessingViewModel;
            }
            set
            {
                if (selectedPublicWitnessingViewModel != value)
                {
                    selectedPublicWitnessingViewModel = value;
                    RaisePropertyChanged(nameof(SelectedPublicWitnessingViewModel));
                }
            }
        }

        /// <summary>
        /// Gets or sets selected tasks view model.
        /// </summary>
        public object SelectedTasksViewModel
        {
            get
            {
                return selectedTasksViewModel;
            }
            set
            {
                if (selectedTasksViewModel != value)
                {
                    selectedTasksViewModel = value;
                    RaisePropertyChanged(nameof(SelectedTasksViewModel));
                }
            }
        }

        /// <summary>
        /// Gets or sets selected congregation sharing view.
        /// </summary>
        public SharingViews SelectedCongregationSharingView
        {
            get
            {
                return selectedCongregationSharingView;
            }
            set
            {
                // This value outlives the sharing page. SelectCongregationSharingView reads it to
                // reopen the last shown sub-view, and ShowCongregationSharingOverview,
                // ShowSharedPersons and ShowSharingLogs each set it.
                if (selectedCongregationSharingView != value)
                {
                    selectedCongregationSharingView = value;
                    RaisePropertyChanged(nameof(SelectedCongregationSharingView));
                }
            }
        }

        /// <summary>
        /// Gets or sets selected congregation field service report view.
        /// </summary>
        public ShareAudiences SelectedCongregationFieldServiceReportView
        {
            get
            {
                return selectedCongregationFieldServiceReportView;
            }
            set
            {
                if (selectedCongregationFieldServiceReportView != value)
                {
                    selectedCongregationFieldServiceReportView = value;
                    RaisePropertyChanged(nameof(SelectedCongregationFieldServiceReportView));
                }
            }
        }

        /// <summary>
        /// Gets or sets selected groups and families view.
        /// </summary>
        public GroupKinds SelectedGroupsAndFamiliesView
        {
            get
            {
                return selectedGroupsAndFamiliesView;
            }
            set
            {
                if (selectedGroupsAndFamiliesView != value)
                {
                    selectedGroupsAndFamiliesView = value;
                    RaisePropertyChanged(nameof(SelectedGroupsAndFamiliesView));
                }
            }
        }

        /// <summary>
        /// Gets or sets selected territories main view.
        /// </summary>
        public TerritoryViews SelectedTerritoriesView
        {
            get
            {
                return selectedTerritoriesView;
            }
            set
            {
                if (selectedTerritoriesView != value)
                {
                    selectedTerritoriesView = value;
                    RaisePropertyChanged(nameof(SelectedTerritoriesView));
                }
            }
        }

        /// <summary>
        /// Gets or sets selected territories sub view.
        /// </summary>
        public TerritorySections SelectedTerritorySubView
        {
            get
            {
                return selectedTerritorySubView;
            }
            set
            {
                if (selectedTerritorySubView != value)
                {
                    selectedTerritorySubView = value;
                    RaisePropertyChanged(nameof(SelectedTerritorySubView));
                }
            }
        }

        /// <summary>
        /// Gets or sets selected literature view.
        /// </summary>
        public LiteratureListKinds SelectedLiteratureView
        {
            get
            {
                return selectedLiteratureView;
            }
            set
            {
                if (selectedLiteratureView != value)
                {
                    selectedLiteratureView = value;
                    RaisePropertyChanged(nameof(SelectedLiteratureView));
                }
            }
        }

        /// <summary>
        /// Gets or sets selected persons view.
        /// </summary>
        public PersonPrintSections SelectedPersonsView
        {
            get
            {
                return selectedPersonsView;
            }
            set
            {
                if (selectedPersonsView != value)
                {
                    selectedPersonsView = value;
                    RaisePropertyChanged(nameof(SelectedPersonsView));
                }
            }
        }

        /// <summary>
        /// Gets or sets selected public witnessing view.
        /// </summary>
        public WitnessingOutputTypes SelectedPublicWitnessingView
        {
            get
            {
                return selectedPublicWitnessingView;
            }
            set
            {
                if (selectedPublicWitnessingView != value)
                {
                    selectedPublicWitnessingView = value;
                    RaisePropertyChanged(nameof(SelectedPublicWitnessingView));
                }
            }
        }

        /// <summary>
        /// Gets or sets selected tasks view.
        /// </summary>
        public TaskListViews SelectedTasksView
        {
            get
            {
                return selectedTasksView;
            }
            set
            {
                if (selectedTasksView != value)
                {
                    selectedTasksView = value;
                    RaisePropertyChanged(nameof(SelectedTasksView));
                }
            }
        }

        /// <summary>
        /// Gets navigate to next view model.
        /// </summary>
        public ICommand NavigateForward => new RelayCommand(() =>
        {
            // The command is enabled only while loading succeeded and mainHeadingLimit is below 4,
            // so after this increment it is at most 4 and the computed index is at most Count - 1.
            // The position is raised before the lookup, so the new position picks the screen.
            mainHeadingLimit++;
            // Forward moves one step toward the newest entry. The history is read as a five-slot
            // window over the end of MainHeadingIndexes, and position 4 is the newest screen. The index
            // is Count - (5 - position), so with 7 entries and position 4 it is 6, the last one.
            // ElementAtOrDefault gives null when the index falls outside the list, so
            // NavigateToScreen can receive null.
            NavigateToScreen(MainHeadingIndexes.ElementAtOrDefault(MainHeadingIndexes.Count - (5 - mainHeadingLimit)));
        }, () => LoadedSuccesfully && mainHeadingLimit < 4);

        /// <summary>
        /// Gets navigate to previous view model.
        /// </summary>
        public ICommand NavigateBackwards => new RelayCommand(() =>
        {
            // Back is enabled only when loading succeeded, the history holds at least two entries,
            // and mainHeadingLimit is above both 0 and 5 - Count. With 3 entries at position 3, 3
            // > 2 holds, so the position drops to 2 and the index becomes 3 - (5 - 2) = 0, the
            // oldest entry. At position 2 the command is disabled, so back cannot step past the
            // oldest entry.
            mainHeadingLimit--;
            // This uses the same index formula as the forward command, read after the decrement.
            NavigateToScreen(MainHeadingIndexes.ElementAtOrDefault(MainHeadingIndexes.Count - (5 - mainHeadingLimit)));
        }, () => LoadedSuccesfully && mainHeadingLimit > 0 && mainHeadingLimit > 5 - MainHeadingIndexes.Count && MainHeadingIndexes.Count >= 2);

        /// <summary>
        /// Gets expands or closes "me" in navigation.
        /// </summary>
        public ICommand ExpandCloseMe => new RelayCommand(() =>
        {
            // Like every command here, this property builds a new RelayCommand on each read, so
            // commands hold no state of their own. The toggle lives in MeExpanded, and two calls
            // restore the original value.
            MeExpanded = !MeExpanded;
        });

        /// <summary>
        /// Gets ignore the congregation sharing error.
        /// </summary>
        public ICommand IgnoreCongregationSharingError => new RelayCommand(() =>
        {
            // ShowDialog returns a nullable bool, and GetValueOrDefault treats a dialog closed
            // without a result as a refusal. Only an explicit confirmation sets the flag.
            if (new MessageDialog4(NWSDataObject.ProgramUI.WarningCongregationSharingHasProblemIgnoreMessage1 + Environment.NewLine + Environment.NewLine + NWSDataObject.ProgramUI.CongregationSharingHasProblemIgnoreMessage2 + Environment.NewLine + NWSDataObject.ProgramUI.CongregationSharingHasProblemIgnoreMessage3, NWSDataObject.ProgramUI.AreYouAbsolutelySure, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
            {
                // Nothing in this command resets the flag to false.
                IgnoreCongregationSharingErrorMessage = true;
            }
        });

        /// <summary>
        /// Gets copy the error details.
        /// </summary>
        public ICommand CopyErrorDetails => new RelayCommand<string>((message) =>
        {
            // Blank or null details copy nothing and show no dialog.
            if (string.IsNullOrWhiteSpace(message))
            {
                return;
            }

            try
            {
                // The clipboard text has three lines: the program version, the congregation ID and
                // the message. A missing congregation or ID concatenates as an empty string,
                // leaving the middle line empty. The WinForms call keeps the data after the
                // program exits (copy is true) and retries 5 times, 100 ms apart, when the
                // clipboard is busy.
                System.Windows.Forms.Clipboard.SetDataObject(ProgramVersion + Environment.NewLine + NWSDataObject?.Congregation?.ID + Environment.NewLine + message, true, 5, 100);
                // The confirmation appears only after the copy succeeded, because an exception
                // skips this line.
                _ = new MessageDialog2(NWSDataObject.ProgramUI.CopiedClipboard) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            }
            catch (System.Runtime.InteropServices.ExternalException e)
            {
                // The clipboard call throws ExternalException when it still cannot reach the
                // clipboard after its retries. The error is logged, the command ends quietly, and
                // no confirmation is shown.
                DiagnosticLogger.WriteErrorLog(e.ToString(), null, StringResolver.GetString(-280657986), false);
            }
        });

        /// <summary>
        /// Gets update getting started message interactively.
        /// </summary>
        public ICommand UpdateGettingStartedMessage => new RelayCommand<string>((message) =>
        {
            // The parameter is compared in order against keys returned by StringResolver, and the
            // first match picks the matching explanation text from ProgramUI. A parameter that
            // matches none of the keys leaves GettingStartedMessage unchanged.
            if (message == StringResolver.GetString(-280658020))
            {
                GettingStartedMessage = NWSDataObject.ProgramUI.CreateNewCongregationMessage;
            }
            else if (message == StringResolver.GetString(-280929069))
            {
                GettingStartedMessage = NWSDataObject.ProgramUI.CreateSampleCongregationMessage;
            }
            else if (message == StringResolver.GetString(-280657946))
            {
                GettingStartedMessage = NWSDataObject.ProgramUI.OpenCongregationFromSharingMessage;
            }
            else if (message == StringResolver.GetString(-280657936))
            {
                GettingStartedMessage = NWSDataObject.ProgramUI.OpenCongregationFromFileMessage;
            }
            else if (message == StringResolver.GetString(-280657983))
            {
                GettingStartedMessage = NWSDataObject.ProgramUI.OpenCongregationFromAutomaticBackupMessage;
            }
            else if (message == StringResolver.GetString(-280657968))
            {
                GettingStartedMessage = NWSDataObject.ProgramUI.ImportCongregationFromKHS;
            }
            else if (message == StringResolver.GetString(-280658144))
            {
                GettingStartedMessage = NWSDataObject.ProgramUI.ImportCongregationFromHourglass;
            }
            else if (message == StringResolver.GetString(-280658114))
            {
                GettingStartedMessage = NWSDataObject.ProgramUI.ImportCongregationFromTSWin;
            }
            else if (message == StringResolver.GetString(-280658168))
            {
                GettingStartedMessage = NWSDataObject.ProgramUI.ImportCongregationFromDeckhand;
            }
            else if (message == StringResolver.GetString(-280658073))
            {
                GettingStartedMessage = NWSDataObject.ProgramUI.ImportCongregationFromCLMExplorer;
            }
            else if (message == StringResolver.GetString(-280658049))
            {
                GettingStartedMessage = NWSDataObject.ProgramUI.ImportCongregationFromCSVFile;
            }
        });

        /// <summary>
        /// Gets clear a getting started message.
        /// </summary>
        public ICommand ClearGettingStartedMessage => new RelayCommand(() =>
        {
            // Empties the text that UpdateGettingStartedMessage sets.
            GettingStartedMessage = string.Empty;
        });

        /// <summary>
        /// Gets proceed to have any congregation data from the welcome view.
        /// </summary>
        public ICommand WelcomeViewStart => new RelayCommand(() =>
        {
            // The command is enabled only when the welcome page's AgreePolicies is set (false if
            // there is no welcome page) and neither the first name nor the trimmed email is blank.
            // The checks below run in order and stop at the first failure: the address format on
            // the trimmed text, a forbidden substring, then an optional warning.
            if (!HelperMethods.IsValidEmailAddress(Email.Trim()))
            {
                _ = new MessageDialog2(NWSDataObject.ProgramUI.EmailInvalid) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                return;
            }

            // This substring check runs on the text as entered, untrimmed. The substring it looks
            // for comes from StringResolver.
            if (Email.Contains(StringResolver.GetString(-280815027)))
            {
                _ = new MessageDialog2(NWSDataObject.ProgramUI.PleaseDoNotUsejwpubEmail) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                return;
            }

            // Malformed markers do not block the address outright, because the warning dialog lets
            // the user continue.
            if (HelperMethods.HasMalformedMarkers(Email.Trim()))
            {
                bool result1 = new EmailWarningDialog()
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this,
                }.ShowDialog().GetValueOrDefault();

                // Refusing or closing the warning (false or no result) stops here, and nothing is
                // saved.
                if (!result1)
                {
                    return;
                }
            }

            // The final confirmation shows the first name and the address as typed, each joined to
            // its ProgramUI label by a string from StringResolver. Only a positive answer saves
            // anything.
            bool result = new MessageDialog4(NWSDataObject.ProgramUI.FirstName + StringResolver.GetString(-280916254) + FirstName + Environment.NewLine + NWSDataObject.ProgramUI.Email + StringResolver.GetString(-280916254) + Email, NWSDataObject.ProgramUI.PleaseCarefullyCheckAndConfirm, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault();

            if (result)
            {
                // The first name is saved as typed, without trimming.
                NWSDataObject.Settings.FirstName = FirstName;
                // The saved address is trimmed, unlike the one shown in the confirmation.
                NWSDataObject.Settings.Email = Email.Trim();

                // Routing after saving follows a fixed order. A sharing page waiting at its
                // identify step wins first. Next comes the getting started page when there is no
                // congregation with a valid ID. Otherwise the congregation page is shown.
                if (CongregationSharingViewModel.CongregationSharingView == SharingViews.IdentifyView)
                {
                    SelectedViewModel = CongregationSharingViewModel;
                }
                else if (NWSDataObject.Congregation == null || !HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID))
                {
                    SelectedViewModel = GettingStartedViewModel;
                }
                else
                {
                    SelectedViewModel = CongregationViewModel;
                }
            }
        }, () => (WelcomeViewModel?.AgreePolicies ?? false) && !string.IsNullOrWhiteSpace(FirstName) && !string.IsNullOrWhiteSpace(Email.Trim()));

        /// <summary>
        /// Gets create a new congregation.
        /// </summary>
        public ICommand CreateCongregation => new RelayCommand(CreateNewCongregation);

        /// <summary>
        /// Gets open a sample congregation.
        /// </summary>
        public ICommand SampleCongregation => new RelayCommand(OpenSampleCongregation, CanOpenCongregation);

        /// <summary>
        /// Gets open a congregation from the sharing.
        /// </summary>
        public ICommand OpenCongregationFromSharing => new RelayCommand(() => _ = RunOpenCongregationFromSharing(), () => LoadedSuccesfully && NWSDataObject?.SharingConnector1 != null && NWSDataObject.SharingRegions.Count > 0);

        /// <summary>
        /// Opens a congregation from the sharing.
        /// </summary>
        private Task RunOpenCongregationFromSharing()
        {
            // The congregation is chosen and connected on the sharing screen, whose state is
            // refreshed before it is shown.
            CongregationSharingViewModel.RefreshSharingViewState();

            // The heading and main view enum are set before SelectedViewModel, so the sharing page
            // is selected with its heading and section already in place.
            MainHeading = NWSDataObject.ProgramUI.OpenCongregationFromSharing;
            SelectedMainView = MainViews.CongregationView;
            SelectedViewModel = CongregationSharingViewModel;
            // All work above is synchronous, so the returned task is already completed and the
            // command discards it. The command is enabled only after a successful load with a
            // sharing connector and at least one sharing region.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Gets delete the congregation.
        /// </summary>
        public ICommand DeleteCongregation => new RelayCommand(DeleteAllDataClick, () => !string.IsNullOrWhiteSpace(NWSDataObject?.Congregation?.ID));

        /// <summary>
        /// Gets selects a congregation view.
        /// </summary>
        public ICommand SelectCongregationView => new RelayCommand<bool?>((fromHistory) =>
        {
            // The command is enabled whenever some page other than the welcome page is selected.
            // The congregation sub-view is prepared before the page itself is chosen.
            MainHeading = NWSDataObject.ProgramUI.Congregation;
            SelectedMainView = MainViews.CongregationView;

            // The choice saved by SelectCongregationOverviewView and
            // SelectCongregationCalendarView decides which sub-view returns. Any value other than
            // Overview opens the calendar.
            if (NWSDataObject.Settings.SelectedCongregationView == CongregationViews.Overview)
            {
                CongregationOverviewViewModel.RefreshAll();
                SelectedCongregationViewModel = CongregationOverviewViewModel;
            }
            else
            {
                CongregationCalendarViewModel.RebuildCalendarEvents();
                SelectedCongregationViewModel = CongregationCalendarViewModel;
            }

            // Without a valid congregation ID the getting started page is shown instead, even
            // though the congregation sub-view was still prepared above.
            if (!HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID))
            {
                SelectedViewModel = GettingStartedViewModel;
            }
            else
            {
                SelectedViewModel = CongregationViewModel;
            }
        }, (fromHistory) => SelectedViewModel != null && SelectedViewModel != WelcomeViewModel);

        /// <summary>
        /// Gets selects a congregation overview view.
        /// </summary>
        public ICommand SelectCongregationOverviewView => new RelayCommand(() =>
        {
            // The overview is refreshed before it is assigned, and the choice is then saved for
            // SelectCongregationView. The command is enabled only on a page other than welcome or
            // getting started, with a valid congregation ID.
            CongregationOverviewViewModel.RefreshAll();
            SelectedCongregationViewModel = CongregationOverviewViewModel;
            SelectedMainView = MainViews.CongregationView;
            SelectedViewModel = CongregationViewModel;
            NWSDataObject.Settings.SelectedCongregationView = CongregationViews.Overview;
        }, () => SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID));

        /// <summary>
        /// Gets selects a congregation calendar view.
        /// </summary>
        public ICommand SelectCongregationCalendarView => new RelayCommand(() =>
        {
            // This follows the same order as the overview command: the calendar events are rebuilt
            // first, and Calendar is saved as the choice.
            CongregationCalendarViewModel.RebuildCalendarEvents();
            SelectedCongregationViewModel = CongregationCalendarViewModel;
            SelectedMainView = MainViews.CongregationView;
            SelectedViewModel = CongregationViewModel;
            NWSDataObject.Settings.SelectedCongregationView = CongregationViews.Calendar;
        }, () => SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID));

        /// <summary>
        /// Gets selects a congregation information view.
        /// </summary>
        public ICommand SelectCongregationInformationView => new RelayCommand<bool?>((fromHistory) =>
        {
            // Enabled under the same page and congregation ID conditions as the overview command.
            MainHeading = NWSDataObject.ProgramUI.CongregationInformation;
            SelectedMainView = MainViews.CongregationView;

            // Only an explicit true skips recording the visit. A null parameter, as when the
            // command is given none, counts as false through GetValueOrDefault.
            if (!fromHistory.GetValueOrDefault())
            {
                TrackRecentScreen(MainHeadingIndex.CongregationInformation);
            }

            SelectedViewModel = CongregationInformationViewModel;
        }, (fromHistory) => SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID));

        /// <summary>
        /// Gets selects a congregation sharing view.
        /// </summary>
        public ICommand SelectCongregationSharingView => new RelayCommand<bool?>((fromHistory) =>
        {
            // This repeats the availability part of the enable condition, because Execute can be
            // called without CanExecute being checked first. The enable condition adds the page,
            // congregation ID and ExportedForCO checks.
            if (!LoadedSuccesfully || NWSDataObject?.SharingConnector1 == null || NWSDataObject.SharingRegions.Count == 0)
            {
                return;
            }

            // In the enable condition, the negated ExportedForCO comparison holds only when
            // ExportedForCO is false. A missing congregation yields null, the negation keeps it
            // null, and null == true is false, so the command is disabled.
            MainHeading = NWSDataObject?.ProgramUI?.CongregationSharing;
            SelectedMainView = MainViews.CongregationView;

            if (!fromHistory.GetValueOrDefault())
            {
                TrackRecentScreen(MainHeadingIndex.CongregationSharing);
            }

            // The sharing state is refreshed before the page is selected, and the sub-view is then
            // restored from SelectedCongregationSharingView.
            CongregationSharingViewModel.RefreshSharingViewState();
            SelectedViewModel = CongregationSharingViewModel;

            // For example, if the logs were last shown, reopening refreshes and shows the logs
            // again. Any value other than the three checked here, including IdentifyView, falls
            // through to the overview.
            if (SelectedCongregationSharingView == SharingViews.SharedPersonsView)
            {
                ShowSharedPersons();
                return;
            }

            if (SelectedCongregationSharingView == SharingViews.SharingLogsView)
            {
                ShowSharingLogs();
                return;
            }

            if (SelectedCongregationSharingView == SharingViews.SharingProblemsView)
            {
                ShowSharingProblems();
                return;
            }

            ShowCongregationSharingOverview();
        }, (fromHistory) => LoadedSuccesfully && NWSDataObject?.SharingConnector1 != null && NWSDataObject.SharingRegions.Count > 0 && SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID) && !NWSDataObject?.Congregation?.ExportedForCO == true);

        /// <summary>
        /// Gets selects a congregation sharing overview view.
        /// </summary>
        public ICommand SelectCongregationSharingOverviewView => new RelayCommand(ShowCongregationSharingOverview, () => SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID));

        /// <summary>
        /// Shows the congregation sharing overview.
        /// </summary>
        private void ShowCongregationSharingOverview()
        {
            // The overview view model is assigned before its person lists are refreshed, and the
            // sub-view enum is updated last.
            SelectedCongregationSharingViewModel = CongregationSharingOverviewViewModel;
            CongregationSharingOverviewViewModel.RefreshPersonLists();
            SelectedCongregationSharingView = SharingViews.OverviewView;
        }

        /// <summary>
        /// Gets selects a congregation sharing shared persons view.
        /// </summary>
        public ICommand SelectCongregationSharingSharedPersonsView => new RelayCommand(ShowSharedPersons, () => SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID));

        /// <summary>
        /// Shows the shared persons of the congregation sharing.
        /// </summary>
        private void ShowSharedPersons()
        {
            // Unlike the overview and the logs, nothing is refreshed here, so the shared persons
            // view model is shown as it stands.
            SelectedCongregationSharingViewModel = CongregationSharingSharedPersonsViewModel;
            SelectedCongregationSharingView = SharingViews.SharedPersonsView;
        }

        /// <summary>
        /// Gets selects a congregation sharing sharing logs view.
        /// </summary>
        public ICommand SelectCongregationSharingSharingLogsView => new RelayCommand(ShowSharingLogs, () => SelectedViewModel != null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel && HelperMethods.IsValidCongregationId(NWSDataObject?.Congregation?.ID));

        /// <summary>
        /// Shows the logs of the congregation sharing.
        /// </summary>
        private void ShowSharingLogs()
        {
            // The log text is reloaded before the logs view model is assigned, so the logs become
            // visible with the refreshed text.
            CongregationSharingSharingLogsViewModel.RefreshLogText();
            SelectedCongregationSharingViewModel = CongregationSharingSharingLogsViewModel;
            SelectedCongregationSharingView = SharingViews.SharingLogsView;
        }
    }
}
