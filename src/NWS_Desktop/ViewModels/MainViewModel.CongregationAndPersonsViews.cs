using MicroMvvm;
using FontAwesome6;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.DataAccess;
using NWS_Desktop.UI_Objects.Enums;

namespace NWS_Desktop.ViewModels;

internal partial class MainViewModel : ObservableObject
{
    #region FIELD SERVICE GROUPS

    // This Func tells if the view can execute based of if the congregation ID is valid
    private bool CanSelectFieldServiceGroupsViewExecute()
    {
        // Every navigation command shares this gate. Nothing is available while no view model is
        // selected or while the Welcome or Getting Started screen is showing. A missing
        // NWSDataObject or Congregation sends a null ID to the validity check.
        if (SelectedViewModel is not null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
        {
            return HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID);
        }

        return false;
    }

    // This is the action for the ICommand binded to the navigation button
    // This code here runs when you click on the Groups and Families Button.    
    private void SelectFieldServiceGroupsViewExecute()
    {
        // A sub tab switch changes only the groups and families pair, and the heading, history and
        // main view stay as they are. The view model and the enum value are set together and must
        // name the same tab.
        SelectedGroupsAndFamiliesViewModel = GroupsAndFamiliesFieldServiceGroupsViewModel;
        SelectedGroupsAndFamiliesView = GroupsAndFamiliesViews.FieldServiceGroups;
    }

    #endregion

    #region OTHER GROUPS

    // This creates the ICommand for the binding used on the navigation button. 
    public ICommand SelectOtherGroupsView => new RelayCommand(SelectOtherGroupsViewExecute, CanSelectOtherGroupsViewExecute);

    // This Func tells if the view can execute based of if the congregation ID is valid
    private bool CanSelectOtherGroupsViewExecute()
    {
        if (SelectedViewModel is not null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
        {
            return HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID);
        }

        return false;
    }

    // This is the action for the ICommand binded to the navigation button
    // This code here runs when you click on the Other Groups button
    private void SelectOtherGroupsViewExecute()
    {
        // Sets the view model and enum as a pair for the Other Groups tab, and no history entry is
        // made.
        SelectedGroupsAndFamiliesViewModel = GroupsAndFamiliesOtherGroupsViewModel;
        SelectedGroupsAndFamiliesView = GroupsAndFamiliesViews.OtherGroups;
    }

    #endregion

    #region FAMILIES

    // This creates the ICommand for the binding used on the navigation button. 
    public ICommand SelectFamiliesView => new RelayCommand(SelectFamiliesViewExecute, CanSelectFamiliesViewExecute);

    // This Func tells if the view can execute based of if the congregation ID is valid
    private bool CanSelectFamiliesViewExecute()
    {
        if (SelectedViewModel is not null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
        {
            return HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID);
        }

        return false;
    }

    // This is the action for the ICommand binded to the navigation button
    // This code here runs when you click on the Families button.
    private void SelectFamiliesViewExecute()
    {
        // Sets the view model and enum as a pair for the Families tab, and no history entry is
        // made.
        SelectedGroupsAndFamiliesViewModel = GroupsAndFamiliesFamiliesViewModel;
        SelectedGroupsAndFamiliesView = GroupsAndFamiliesViews.Families;
    }

    #endregion

    #region CIRCUITS, CONGREGATIONS & SPEAKERS

    // This creates the ICommand for the binding used on the navigation button.
    public ICommand SelectCircuitsCongregationsAndSpeakersView => new RelayCommand<bool?>(SelectCircuitsCongregationsAndSpeakersViewExecute, CanSelectCircuitsCongregationsAndSpeakersViewExecute);

    // This Func tells if the view can execute based of if the congregation ID is valid
    private bool CanSelectCircuitsCongregationsAndSpeakersViewExecute(bool? fromNavigationButtons = false)
    {
        if (SelectedViewModel is not null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
        {
            return HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID);
        }

        return false;
    }

    // This is the action for the ICommand binded to the navigation button
    // This code here runs when you click on the Circuits, Congregations & Speakers button
    private void SelectCircuitsCongregationsAndSpeakersViewExecute(bool? fromNavigationButtons = false)
    {
        // Relies on CanExecute having passed, because NWSDataObject is used here without a null
        // check.
        MainHeading = NWSDataObject.ProgramUI.CircuitsCongregationsAndSpeakers;

        // Only an explicit true skips recording, and both false and null record the visit. History
        // is updated while the previous view model is still selected, because SelectedViewModel
        // only changes below.
        if (fromNavigationButtons != true)
        {
            UpdateNavigationHistory(AllViews.CongregationCircuitsCongregationsAndSpeakersView);
        }        

        // Several sections share MainViews.CongregationView, and SelectedViewModel is what tells
        // them apart. The heading and history are set before this switch.
        SelectedViewModel = CircuitsCongregationsAndSpeakersViewModel;
        SelectedMainView = MainViews.CongregationView;
    }
    #endregion

    #region PUBLIC SPEAKER SHARING

    // This creates the ICommand for the binding used on the navigation button. 
    public ICommand SelectPublicSpeakerSharingView => new RelayCommand<bool?>(SelectPublicSpeakerSharingViewExecute, CanSelectPublicSpeakerSharingViewExecute);

    // This Func tells if the view can execute based of if the congregation ID is valid
    private bool CanSelectPublicSpeakerSharingViewExecute(bool? fromNavigationButtons = false)
    {
        if (SelectedViewModel is not null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
        {
            // ExportedForCO is compared with == false, so both a true flag and a null from a
            // missing Congregation keep Public Speaker Sharing disabled. Only a loaded
            // congregation whose flag is explicitly false enables it, and its ID must also pass
            // the validity check.
            if (HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID) &&
            NWSDataObject?.Congregation?.ExportedForCO == false)
                return true;
        }

        return false;
    }

    // This is the action for the ICommand binded to the navigation button
    // This code here runs when you click on the Public Speaker Sharing button
    private void SelectPublicSpeakerSharingViewExecute(bool? fromNavigationButtons = false)
    {
        // NWSDataObject is used without a null check, so this relies on CanExecute having admitted
        // a loaded congregation.
        MainHeading = NWSDataObject.ProgramUI.PublicSpeakerSharing;

        if (fromNavigationButtons != true)
        {
            UpdateNavigationHistory(AllViews.CongregationPublicSpeakerSharingView);
        }

        SelectedViewModel = PublicSpeakerSharingViewModel;
        SelectedMainView = MainViews.CongregationView;       
    }

    #endregion

    #region MEETING ATTENDANCE

    // This creates the ICommand for the binding used on the navigation button.
    public ICommand SelectCongregationMeetingAttendanceView => new RelayCommand<bool?>(SelectCongregationMeetingAttendanceViewExecute, CanSelectCongregationMeetingAttendanceViewExecute);

    // This Func tells if the view can execute based of if the congregation ID is valid
    private bool CanSelectCongregationMeetingAttendanceViewExecute(bool? fromNavigationButtons = false)
    {
        if (SelectedViewModel is not null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
        {
            return HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID);
        }

        return false;
    }

    // This is the action for the ICommand binded to the navigation button    
    // This code here runs when you click on the Meeting Attendance button
    private void SelectCongregationMeetingAttendanceViewExecute(bool? fromNavigationButtons = false)
    {
        MainHeading = NWSDataObject.ProgramUI.MeetingAttendance;

        if (fromNavigationButtons != true)
        {
            UpdateNavigationHistory(AllViews.CongregationMeetingAttendanceView);
        }        

        SelectedViewModel = MeetingAttendanceViewModel;
        SelectedMainView = MainViews.CongregationView;
    }

    #endregion

    #region LITTERATURE

    // This creates the ICommand for the binding used on the navigation button. 
    public ICommand SelectLiteratureView => new RelayCommand<bool?>(SelectLiteratureViewExecute, CanSelectLiteratureViewExecute);

    // This Func tells if the view can execute based of if the congregation ID is valid
    private bool CanSelectLiteratureViewExecute(bool? fromNavigationButtons = false)
    {
        if (SelectedViewModel is not null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
        {
            return HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID);
        }

        return false;
    }

    // This is the action for the ICommand binded to the navigation button
    // This code here runs when you click on the Literature button
    private void SelectLiteratureViewExecute(bool? fromNavigationButtons = false)
    {
        // The filtered request list is rebuilt on every visit, before the sub tab is chosen and
        // before the view model is shown.
        LiteratureViewModel.SetLiteratureRequestsFiltered();

        MainHeading = NWSDataObject.ProgramUI.Literature;

        if (fromNavigationButtons != true)
        {
            UpdateNavigationHistory(AllViews.CongregationLiteratureView);
        }        

        // Only LiteratureRequests restores the requests tab. Any other SelectedLiteratureView
        // value falls back to the items tab.
        if (SelectedLiteratureView is LiteratureViews.LiteratureRequests)
        {
            SelectedLiteratureViewModel = LiteratureRequestsViewModel;
        }
        else
        {
            SelectedLiteratureViewModel = LiteratureItemsViewModel;
        }

        // The sub tab view model is chosen before LiteratureViewModel becomes the selected view
        // model.
        SelectedViewModel = LiteratureViewModel;
        SelectedMainView = MainViews.CongregationView;
    }

    // This creates the ICommand for the binding used on the navigation button.
    public ICommand SelectLiteratureRequestsView => new RelayCommand(SelectLiteratureRequestsViewExecute, CanSelectLiteratureRequestsViewExecute);

    // This Func tells if the view can execute based of if the congregation ID is valid
    private bool CanSelectLiteratureRequestsViewExecute()
    {
        if (SelectedViewModel is not null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
        {
            return HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID);
        }

        return false;
    }

    // This is the action for the ICommand binded to the navigation button
    // This code here runs when you click on the Literature Requests navigation button
    private void SelectLiteratureRequestsViewExecute()
    {
        // SelectedLiteratureView is what SelectLiteratureViewExecute reads to restore this tab on
        // the next visit, so it must stay in step with the view model.
        SelectedLiteratureViewModel = LiteratureRequestsViewModel;
        SelectedLiteratureView = LiteratureViews.LiteratureRequests;
    }

    // This creates the ICommand for the binding used on the navigation button.
    public ICommand SelectLiteratureItemsView => new RelayCommand(SelectLiteratureItemsViewExecute, CanSelectLiteratureItemsViewExecute);

    // This Func tells if the view can execute based of if the congregation ID is valid
    private bool CanSelectLiteratureItemsViewExecute()
    {
        if (SelectedViewModel is not null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
        {
            return HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID);
        }

        return false;
    }

    // This is the action for the ICommand binded to the navigation button
    // This code here runs when you click on the Literature Items navigation button
    private void SelectLiteratureItemsViewExecute()
    {
        // Storing LiteratureItems here also makes the items tab the one restored on the next
        // Literature visit.
        SelectedLiteratureViewModel = LiteratureItemsViewModel;
        SelectedLiteratureView = LiteratureViews.LiteratureItems;
    }

    #endregion

    #region CONGREGATION RESPONSIBILITIES

    // This creates the ICommand for the binding used on the navigation button.
    public ICommand SelectCongregationResponsibilitiesView => new RelayCommand<bool?>(SelectCongregationResponsibilitiesViewExecute, CanSelectCongregationResponsibilitiesViewExecute);

    // This Func tells if the view can execute based of if the congregation ID is valid
    private bool CanSelectCongregationResponsibilitiesViewExecute(bool? fromNavigationButtons = false)
    {
        if (SelectedViewModel is not null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
        {
            return HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID);
        }

        return false;
    }

    // This is the action for the ICommand binded to the navigation button
    // This code here runs when you click on the Congregation Responsibilities navigation button
    private void SelectCongregationResponsibilitiesViewExecute(bool? fromNavigationButtons = false)
    {
        MainHeading = NWSDataObject.ProgramUI.CongregationResponsibilities;

        if (fromNavigationButtons != true)
        {
            UpdateNavigationHistory(AllViews.CongregationResonsibilitiesView);
        }

        SelectedViewModel = CongregationResponsibilitiesViewModel;
        SelectedMainView = MainViews.CongregationView;
    }
    #endregion

    #region IMPORT OR EXPORT

    // This creates the ICommand for the binding used on the navigation button.
    public ICommand SelectImportExportView => new RelayCommand<bool?>(SelectImportExportViewExecute, CanSelectImportExportViewExecute);

    // This Func tells if the view can execute based of if the congregation ID is valid
    private bool CanSelectImportExportViewExecute(bool? fromNavigationButtons = false)
    {
        if (SelectedViewModel is not null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
        {
            // Sample == false is false for null as well as for true. Import or Export therefore
            // stays disabled for a sample congregation and also when no congregation is loaded.
            if (HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID) &&
            NWSDataObject?.Congregation?.Sample == false)
                return true;
        }

        return false;
    }

    // This is the action for the ICommand binded to the navigation button
    // This code here runs when you click on the Import or Export navigation button       
    private void SelectImportExportViewExecute(bool? fromNavigationButtons = false)
    {
        MainHeading = NWSDataObject.ProgramUI.ImportOrExport;
        // Import or Export is not added to navigation history, unlike the other congregation views
        // that take the same argument.
        SelectedViewModel = ImportExportViewModel;
        SelectedMainView = MainViews.CongregationView;       
    }

    #endregion

    #region DATA MAINTENANCE

    // This creates the ICommand for the binding used on the navigation button.
    public ICommand SelectDataMaintenanceView => new RelayCommand(SelectDataMaintenanceViewExecute, CanSelectDataMaintenanceViewExecute);

    // This Func tells if the view can execute based of if the congregation ID is valid
    private bool CanSelectDataMaintenanceViewExecute()
    {
        if (SelectedViewModel is not null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
        {
            // Same nullable rule as Import or Export: Data Maintenance is offered only when Sample
            // is explicitly false, never for a sample congregation or a null one.
            if (HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID) &&
            NWSDataObject?.Congregation?.Sample == false)
                return true;
        }

        return false;
    }

    // This is the action for the ICommand binded to the navigation button
    // This code here runs when you click on the Data Maintenance navigation button    
    private void SelectDataMaintenanceViewExecute()
    {
        MainHeading = NWSDataObject.ProgramUI.DataMaintenance;
        // Data Maintenance is not added to navigation history.
        SelectedViewModel = DataMaintenanceViewModel;
        SelectedMainView = MainViews.CongregationView;
    }

    #endregion

    #region BACKUP OR RESTORE 

    // This creates the ICommand for the binding used on the navigation button.
    public ICommand SelectBackupRestoreView => new RelayCommand<bool?>(SelectBackupRestoreViewExecute, CanSelectBackupRestoreViewExecute);

    // This Func tells if the view can execute based of if the congregation ID is valid
    private bool CanSelectBackupRestoreViewExecute(bool? fromNavigationButtons = false)
    {
        if (SelectedViewModel is not null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
        {
            // Same nullable rule again: Backup or Restore needs a valid ID and Sample explicitly
            // false, so a null Congregation disables it.
            if (HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID) &&
            NWSDataObject?.Congregation?.Sample == false)
                return true;
        }

        return false;
    }

    // This is the action for the ICommand binded to the navigation button
    // This code here runs when you click on the Backup or Restore navigation button    
    private void SelectBackupRestoreViewExecute(bool? fromNavigationButtons = false)
    {
        MainHeading = NWSDataObject.ProgramUI.BackupAndRestore;
        // Backup or Restore is not added to navigation history.
        SelectedViewModel = BackupRestoreViewModel;
        SelectedMainView = MainViews.CongregationView;       
    }

    #endregion

    #region PERSONS

    // This creates the ICommand for the binding used on the navigation button.
    public ICommand SelectPersonsView => new RelayCommand<bool?>(SelectPersonsViewExecute, CanSelectPersonsViewExecute);

    // This Func tells if the view can execute based of if the congregation ID is valid
    private bool CanSelectPersonsViewExecute(bool? fromNavigationButtons = false)
    {
        if (SelectedViewModel is not null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
        {
            return HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID);
        }

        return false;
    }

    // This is the action for the ICommand binded to the navigation button
    // This code here runs when you click on the Persons navigation button
    private void SelectPersonsViewExecute(bool? fromNavigationButtons = false)
    {
        // Changes the Main Heading
        MainHeading = NWSDataObject.ProgramUI.Persons;

        if (fromNavigationButtons != true)
        {
            UpdateNavigationHistory(AllViews.PersonsView);
        }       

        #region Updates Individual Person's UI

        // Updates the individual persons UI to whatever the specific view is
        // This allows for the when we change persons, the UI stays on the specific tab
        // For example, we change in the Assign tab, we go to another person and it stays on the Assign tab for the person we changed to.
        if (SelectedPersonsView is PersonsViews.Information)
        {
            // A SelectedPersonsView value not listed in this chain leaves SelectedPersonsViewModel
            // holding whatever it was last assigned.
            SelectedPersonsViewModel = PersonsInformationViewModel;
        }
        else if (SelectedPersonsView is PersonsViews.Emergency)
        {
            SelectedPersonsViewModel = PersonsEmergencyViewModel;
        }
        else if (SelectedPersonsView is PersonsViews.Spiritual)
        {
            SelectedPersonsViewModel = PersonsSpiritualViewModel;
        }
        else if (SelectedPersonsView is PersonsViews.Assign)
        {
            SelectedPersonsViewModel = PersonsAssignViewModel;
        }
        else if (SelectedPersonsView is PersonsViews.PublisherRecord)
        {
            SelectedPersonsViewModel = PersonsPublisherRecordViewModel;
        }

        #endregion

        // We make sure that the when we go back the Persons tag, no other person is selected
        foreach (var person in NWSDataObject.PersonsList.ToList())
        {
            // When no person is selected, nothing is cleared and every IsSelected flag stays as it
            // was. Otherwise every person whose ID differs from the selected one is cleared. The
            // loop walks a ToList copy, so it is unaffected if PersonsList changes while
            // IsSelected is being set.
            if (PersonsViewModel.SelectedPerson != null && PersonsViewModel.SelectedPerson.ID != person.ID)
            {
                person.IsSelected = false;
            }
        }

        // Runs after the selection flags are settled and before PersonsViewModel becomes the
        // selected view model.
        PersonsViewModel.RefreshPersonData();

        SelectedViewModel = PersonsViewModel;
        // Persons uses its own main view rather than CongregationView.
        SelectedMainView = MainViews.PersonsView;       
    }

    // This creates the ICommand for the binding used on the navigation button.
    public ICommand SelectPersonsInformationView => new RelayCommand(SelectPersonsInformationViewExecute, CanSelectPersonsInformationViewExecute);

    // This Func tells if the view can execute based of if the congregation ID is valid
    private bool CanSelectPersonsInformationViewExecute()
    {
        if (SelectedViewModel is not null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
        {
            return HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID);
        }

        return false;
    }

    // This is the action for the ICommand binded to the navigation button
    // This code here runs when you click on the Information navigation button. 
    private void SelectPersonsInformationViewExecute()
    {
        // SelectedPersonsView is what SelectPersonsViewExecute reads to restore this tab, so the
        // enum and view model must always name the same tab.
        SelectedPersonsViewModel = PersonsInformationViewModel;
        SelectedPersonsView = PersonsViews.Information;
    }

    // This creates the ICommand for the binding used on the navigation button.
    public ICommand SelectPersonsEmergencyView => new RelayCommand(SelectPersonsEmergencyViewExecute, CanSelectPersonsEmergencyViewExecute);

    // This Func tells if the view can execute based of if the congregation ID is valid
    private bool CanSelectPersonsEmergencyViewExecute()
    {
        if (SelectedViewModel is not null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
        {
            return HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID);
        }

        return false;
    }

    // This is the action for the ICommand binded to the navigation button
    // This code here runs when you click on the Emergency navigation button
    private void SelectPersonsEmergencyViewExecute()
    {
        // Keep the pair in step so the Emergency tab is the one restored on the next Persons
        // visit.
        SelectedPersonsViewModel = PersonsEmergencyViewModel;
        SelectedPersonsView = PersonsViews.Emergency;               
    }

    // This creates the ICommand for the binding used on the navigation button.
    public ICommand SelectPersonsSpiritualView => new RelayCommand(SelectPersonsSpiritualViewExecute, CanSelectPersonsSpiritualViewExecute);

    // This Func tells if the view can execute based of if the congregation ID is valid
    private bool CanSelectPersonsSpiritualViewExecute()
    {
        if (SelectedViewModel is not null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
        {
            return HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID);
        }

        return false;
    }

    // This is the action for the ICommand binded to the navigation button
    // This code here runs when you click on the Spiritual navigation button   
    private void SelectPersonsSpiritualViewExecute()
    {
        // Keep the pair in step so the Spiritual tab is the one restored on the next Persons
        // visit.
        SelectedPersonsViewModel = PersonsSpiritualViewModel;
        SelectedPersonsView = PersonsViews.Spiritual;
    }

    // This creates the ICommand for the binding used on the navigation button.
    public ICommand SelectPersonsAssignView => new RelayCommand(SelectPersonsAssignViewExecute, CanSelectPersonsAssignViewExecute);

    // This Func tells if the view can execute based of if the congregation ID is valid
    private bool CanSelectPersonsAssignViewExecute()
    {
        if (SelectedViewModel is not null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
        {
            return HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID);
        }

        return false;
    }

    // This is the action for the ICommand binded to the navigation button
    // This code here runs when you click on the Assign navigation button   
    private void SelectPersonsAssignViewExecute()
    {
        // Keep the pair in step so the Assign tab is the one restored on the next Persons visit.
        SelectedPersonsViewModel = PersonsAssignViewModel;
        SelectedPersonsView = PersonsViews.Assign;
    }

    // This creates the ICommand for the binding used on the navigation button.
    public ICommand SelectPersonsPublisherRecordView => new RelayCommand(SelectPersonsPublisherRecordViewExecute, CanSelectPersonsPublisherRecordViewExecute);

    // This Func tells if the view can execute based of if the congregation ID is valid
    private bool CanSelectPersonsPublisherRecordViewExecute()
    {
        if (SelectedViewModel is not null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
        {
            return HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID);
        }

        return false;
    }

    // This is the action for the ICommand binded to the navigation button
    // This code here runs when you click on the Publisher Record navigation button
    private void SelectPersonsPublisherRecordViewExecute()
    {
        // Keep the pair in step so the Publisher Record tab is the one restored on the next
        // Persons visit.
        SelectedPersonsViewModel = PersonsPublisherRecordViewModel;
        SelectedPersonsView = PersonsViews.PublisherRecord;
    }
    #endregion

    #region SCHEDULE & SCHEDULE TABS

    #region SCHEDULE

    // This creates the ICommand for the binding used on the navigation button.    
    public ICommand SelectScheduleView => new RelayCommand<bool?>(SelectScheduleViewExecute, CanSelectScheduleViewExecute);

    // This Func tells if the view can execute based of if the congregation ID is valid
    private bool CanSelectScheduleViewExecute(bool? fromNavigationButtons = false)
    {
        if (SelectedViewModel is not null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
        {
            return HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID);
        }

        return false;

    }
    // This is the action for the ICommand binded to the navigation button.
    // This code here runs when you click on the Schedule navigation button
    private void SelectScheduleViewExecute(bool? fromNavigationButtons = false)
    {
        MainHeading = NWSDataObject.ProgramUI.Schedule;

        if (fromNavigationButtons != true)
        {
            UpdateNavigationHistory(AllViews.ScheduleView);
        }  

        // The schedule is prepared before SelectedViewModel changes, so the view is bound only
        // after its data is set.
        ScheduleViewModel.SetSchedule();
        SelectedViewModel = ScheduleViewModel;
        // All schedule tabs share MainViews.ScheduleView, and SelectedViewModel tells them apart.
        SelectedMainView = MainViews.ScheduleView;        
    }

    #endregion

    #region LIFE AND MINISTRY

    // This creates the ICommand for the binding used on the navigation button.
    public ICommand SelectCLMView => new RelayCommand<bool?>(SelectCLMViewExecute, CanSelectCLMViewExecute);

    // This Func tells if the view can execute based of if the congregation ID is valid
    private bool CanSelectCLMViewExecute(bool? fromNavigationButtons = false)
    {
        if (SelectedViewModel is not null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
        {
            return HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID);
        }

        return false;
    }

    // This is the action for the ICommand binded to the navigation button
    // This code here runs when you click on the CLM navigation button   
    private void SelectCLMViewExecute(bool? fromNavigationButtons = false)
    {
        MainHeading = NWSDataObject.ProgramUI.LifeAndMinistryMeeting;

        if (fromNavigationButtons != true)
        {
            UpdateNavigationHistory(AllViews.ScheduleCLMView);
        }        

        // Every visit resets the CLM view to the first language group, index 0, whatever group was
        // chosen before.
        CLMViewModel.SelectedLanguageGroupIndex = 0;
        SelectedViewModel = CLMViewModel;
        SelectedMainView = MainViews.ScheduleView;
    }
    #endregion

    #region LOCAL NEEDS

    // This creates the ICommand for the binding used on the navigation button.   
    public ICommand SelectLocalNeedsView => new RelayCommand<bool?>(SelectLocalNeedsViewExecute, CanSelectLocalNeedsViewExecute);

    // This Func tells if the view can execute based of if the congregation ID is valid
    private bool CanSelectLocalNeedsViewExecute(bool? fromNavigationButtons = false)
    {
        if (SelectedViewModel is not null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
        {
            return HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID);
        }

        return false;
    }

    // This is the action for the ICommand binded to the navigation button
    // This code here runs when you click on the Local Needs navigation button      
    private void SelectLocalNeedsViewExecute(bool? fromNavigationButtons = false)
    {
        MainHeading = NWSDataObject.ProgramUI.LocalNeeds;

        if (fromNavigationButtons != true)
        {
            UpdateNavigationHistory(AllViews.ScheduleLocalNeedsView);
        }

        // The display list is rebuilt on every visit, before the view model is shown.
        LocalNeedsViewModel.SetDisplayLocalNeedList();
        SelectedViewModel = LocalNeedsViewModel;
        SelectedMainView = MainViews.ScheduleView;        
    }
    #endregion

    #region PUBLIC TALK INCOMING

    // This creates the ICommand for the binding used on the navigation button.
    public ICommand SelectPublicTalkIncomingScheduleView => new RelayCommand<bool?>(SelectPublicTalkIncomingScheduleViewExecute, CanSelectPublicTalkIncomingScheduleViewExecute);

    // This Func tells if the view can execute based of if the congregation ID is valid
    private bool CanSelectPublicTalkIncomingScheduleViewExecute(bool? fromNavigationButtons = false)
    {
        if (SelectedViewModel is not null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
        {
            return HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID);
        }

        return false;
    }

    // This is the action for the ICommand binded to the navigation button
    // This code here runs when you click on the Public Talk Incoming navigation button  
    private void SelectPublicTalkIncomingScheduleViewExecute(bool? fromNavigationButtons = false)
    {
        MainHeading = NWSDataObject.ProgramUI.PublicTalksLocal;

        if (fromNavigationButtons != true)
        {
            UpdateNavigationHistory(AllViews.SchedulePublicTalksLocalView);
        }

        // Every visit starts on the first language group. The check skips the setter when the
        // index is already 0.
        if (PublicTalksLocalViewModel.SelectedLanguageGroupIndex != 0)
            PublicTalksLocalViewModel.SelectedLanguageGroupIndex = 0;

        // Runs after the index reset, so the incoming schedule is built while
        // SelectedLanguageGroupIndex is 0.
        PublicTalksLocalViewModel.SetPublicTalkIncomingSchedule(true);
        SelectedViewModel = PublicTalksLocalViewModel;
        SelectedMainView = MainViews.ScheduleView;
    }
    #endregion

    #region PUBLIC TALK OUTGOING

    // This creates the ICommand for the binding used on the navigation button.
    public ICommand SelectPublicTalkOutgoingScheduleView => new RelayCommand<bool?>(SelectPublicTalkOutgoingScheduleViewExecute, CanSelectPublicTalkOutgoingScheduleViewExecute);

    // This Func tells if the view can execute based of if the congregation ID is valid
    private bool CanSelectPublicTalkOutgoingScheduleViewExecute(bool? fromNavigationButtons = false)
    {
        if (SelectedViewModel is not null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
        {
            return HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID);
        }

        return false;
    }

    // This is the action for the ICommand binded to the navigation button
    // This code here runs when you click on the Public Talk Outgoing navigation button       
    private void SelectPublicTalkOutgoingScheduleViewExecute(bool? fromNavigationButtons = false)
    {
        MainHeading = NWSDataObject.ProgramUI.PublicTalksAway;

        if (fromNavigationButtons != true)
        {
            UpdateNavigationHistory(AllViews.SchedulePublicTalksAwayView);
        }

        // The away schedule is rebuilt on every visit, before the view model is shown.
        PublicTalksAwayViewModel.SetPublicTalkAwaySchedule();

        SelectedViewModel = PublicTalksAwayViewModel;
        SelectedMainView = MainViews.ScheduleView;        
    }
    #endregion

    #region PUBLIC TALK COMBINED

    // This creates the ICommand for the binding used on the navigation button.
    public ICommand SelectPublicTalkCombinedScheduleView => new RelayCommand<bool?>(SelectPublicTalkCombinedScheduleViewExecute, CanSelectPublicTalkCombinedScheduleViewExecute);

    // This Func tells if the view can execute based of if the congregation ID is valid
    private bool CanSelectPublicTalkCombinedScheduleViewExecute(bool? fromNavigationButtons = false)
    {
        if (SelectedViewModel is not null && SelectedViewModel != WelcomeViewModel && SelectedViewModel != GettingStartedViewModel)
        {
            return HelperMethods.IsCongregationIDValid(NWSDataObject?.Congregation?.ID);
        }

        return false;
    }

    // This is the action for the ICommand binded to the navigation button
    // This code here runs when you click on the Public Talk Combined navigation button    
    private void SelectPublicTalkCombinedScheduleViewExecute(bool? fromNavigationButtons = false)
    {
        MainHeading = NWSDataObject.ProgramUI.PublicTalks;

        if (fromNavigationButtons != true)
        {
            UpdateNavigationHistory(AllViews.SchedulePublicTalksCombinedView);
        }

        // The combined view has its own view model, but both the local and the away schedules are
        // rebuilt first. The local one gets the same true argument the incoming view passes.
        PublicTalksLocalViewModel.SetPublicTalkIncomingSchedule(true);
        PublicTalksAwayViewModel.SetPublicTalkAwaySchedule();

        // The combined view model is assigned only after both schedules it draws on have been
        // rebuilt.
        SelectedViewModel = PublicTalksCombinedViewModel;
        SelectedMainView = MainViews.ScheduleView;        
    }
    #endregion

    #endregion
}
