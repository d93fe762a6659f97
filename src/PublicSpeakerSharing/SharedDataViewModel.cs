/*
 * View model for choosing a shared data type and pulling or pushing it through the congregation's
 * sharing connector. A selected index into AccessRules.SyncDataTypes maps to a data type, enables
 * the pull command and decides what is pulled or pushed. Both operations refuse publisher reports
 * when the congregation has disabled their sharing, otherwise they ask for confirmation in a modal
 * dialog owned by the main window; pushing also checks edit rights and reports a failed save.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using MicroMvvm;
using NWS_Desktop.UI_Objects.Enums;

namespace PublicSpeakerSharing
{
    internal sealed class SharedDataViewModel : ObservableObject
    {
        /// <summary>
        /// Source of the congregation record, the UI texts and the sharing connector that every
        /// command here uses.
        /// </summary>
        private readonly CongregationDataViewModel congregationData;

        /// <summary>
        /// -1 means nothing is selected, which disables PullData and makes SelectedSharedDataType
        /// fall back to Congregation.
        /// </summary>
        private int selectedSharedDataTypeIndex = -1;
        public SharedDataViewModel(CongregationDataViewModel congregationDataViewModel)
        {
            congregationData = congregationDataViewModel;
        }
        public int SelectedSharedDataTypeIndex
        {
            get { return selectedSharedDataTypeIndex; }
            set
            {
                // Raising both names keeps bindings to the derived data type in step with the
                // index; setting the same value raises nothing.
                if (selectedSharedDataTypeIndex != value)
                {
                    selectedSharedDataTypeIndex = value;
                    RaisePropertyChanged("SelectedSharedDataTypeIndex");
                    RaisePropertyChanged("SelectedSharedDataType");
                }
            }
        }
        public DataTypes SelectedSharedDataType
        {
            get
            {
                // Any index outside the list maps to Congregation, so -1, or index 5 with only 3
                // sync types, both yield Congregation.
                if (SelectedSharedDataTypeIndex >= 0 && SelectedSharedDataTypeIndex < AccessRules.SyncDataTypes.Count)
                {
                    return AccessRules.SyncDataTypes[SelectedSharedDataTypeIndex];
                }
                else
                {
                    return DataTypes.Congregation;
                }
            }
        }
        /// <summary>
        /// A new RelayCommand is built on each read; it can run only while the connector holds a
        /// non-empty minor error message.
        /// </summary>
        public ICommand ClearMinorSharingErrorMessage { get { return new RelayCommand(() => SharingControl1_ClearMinorSharingErrorMessage(), () => SharingControl1_CanClearMinorSharingErrorMessage()); } }
        private bool SharingControl1_CanClearMinorSharingErrorMessage() => this.congregationData.SharingConnector1.MinorErrorMessage != string.Empty;
        private void SharingControl1_ClearMinorSharingErrorMessage() => this.congregationData.SharingConnector1.MinorErrorMessage = string.Empty;
        /// <summary>
        /// Tests the index rather than the data type, because SelectedSharedDataType cannot tell no
        /// selection apart from Congregation.
        /// </summary>
        public ICommand PullData { get { return new RelayCommand(() => PullDataCommand(), () => SelectedSharedDataTypeIndex >= 0); } }
        private void PullDataCommand()
        {
            // With publisher report sharing disabled, only an explanatory yes/no box is shown and
            // nothing is pulled, whatever the answer.
            if (SelectedSharedDataType == DataTypes.PublisherReport && congregationData.Congregation.DisablePublisherReportsSharing)
            {
                MessageBoxYesNo messageBoxYesNo = new MessageBoxYesNo(congregationData.ProgramUI.PullDataPublisherReportsSharingDisabled) { Owner = Application.Current.MainWindow, DataContext = this };
                messageBoxYesNo.ShowDialog();
            }
            else
            {
                OkDialogWindow messageBoxOk = new OkDialogWindow() { Owner = Application.Current.MainWindow, DataContext = this };
                // ShowDialog returns a nullable bool, so closing the window without OK (false or
                // null) skips the pull.
                if (messageBoxOk.ShowDialog() == true)
                {
                    // The chosen type is pulled first, then all shared data is synced for this
                    // congregation's ID.
                    congregationData.SharingConnector1.ProcessPullData(SelectedSharedDataType, false);
                    congregationData.SharingConnector1.SyncAllSharedData(congregationData.Congregation.ID, null, null);
                }
            }
        }
        public ICommand PushData { get { return new RelayCommand(async () => await PushDataHere()); } }
        private async Task PushDataHere()
        {
            if (SelectedSharedDataType == DataTypes.PublisherReport && congregationData.Congregation.DisablePublisherReportsSharing)
            {
                MessageBoxYesNo messageBoxYesNo = new MessageBoxYesNo(congregationData.ProgramUI.PushDataPublisherReportsSharingDisabled) { Owner = Application.Current.MainWindow, DataContext = this };
                messageBoxYesNo.ShowDialog();
            }
            else
            {
                // Edit rights are checked before any confirmation, so a user without access sees
                // only the no-access message.
                if (AccessRules.CanEditDataType(congregationData, SelectedSharedDataType))
                {
                    AcknowledgeDialog acknowledgeDialog = new AcknowledgeDialog() { Owner = Application.Current.MainWindow, DataContext = this };
                    if (acknowledgeDialog.ShowDialog() == true)
                    {
                        bool wasPushSuccessful;
                        // Territory, territory address and apartment selections each push their
                        // three related types in one call, e.g. TerritoryAddress1 sends
                        // TerritoryAddress1, 2 and 3; every other type is pushed alone.
                        if (SelectedSharedDataType == DataTypes.Territory1)
                        {
                            wasPushSuccessful = await congregationData.SharingConnector1.PushSharedData(new List<DataTypes> { DataTypes.Territory1, DataTypes.Territory2, DataTypes.Territory3 }, false, false);
                        }
                        else if (SelectedSharedDataType == DataTypes.TerritoryAddress1)
                        {
                            wasPushSuccessful = await congregationData.SharingConnector1.PushSharedData(new List<DataTypes> { DataTypes.TerritoryAddress1, DataTypes.TerritoryAddress2, DataTypes.TerritoryAddress3 }, false, false);
                        }
                        else if (SelectedSharedDataType == DataTypes.TerritoryAddressApartment1)
                        {
                            wasPushSuccessful = await congregationData.SharingConnector1.PushSharedData(new List<DataTypes> { DataTypes.TerritoryAddressApartment1, DataTypes.TerritoryAddressApartment2, DataTypes.TerritoryAddressApartment3 }, false, false);
                        }
                        else
                        {
                            wasPushSuccessful = await congregationData.SharingConnector1.PushSharedData(new List<DataTypes> { SelectedSharedDataType }, false, false);
                        }
                        // The push is awaited first, so the not-saved message appears only after
                        // the connector reports failure.
                        if (!wasPushSuccessful)
                        {
                            MessageDialog messageDialog = new MessageDialog(congregationData.ProgramUI.NotSaved, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this };
                            messageDialog.ShowDialog();
                        }
                    }
                }
                else
                {
                    MessageDialog2 messageDialog2 = new MessageDialog2(congregationData.ProgramUI.UserAccessSorryNoAccess) { Owner = Application.Current.MainWindow, DataContext = this };
                    messageDialog2.ShowDialog();
                }
            }
        }
    }
}
