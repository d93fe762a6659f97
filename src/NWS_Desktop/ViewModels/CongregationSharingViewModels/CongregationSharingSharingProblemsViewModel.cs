/*
 * Backs the sharing problems screen, where the user picks a shared data type by index and pulls it
 * from or pushes it to the sharing server after confirming in a dialog. Pull and push stay
 * disabled until a type is selected; push also requires edit access and otherwise shows a
 * no-access message. The new-server setting chooses which connector pulls and syncs, and pushes of
 * the first territory, territory address and apartment types carry their two sibling types along.
 * It also clears the connector's minor error message and opens the recent connection log file.
 */
using MicroMvvm;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.CongregationSharingViews;
using NWS_Desktop.Views.OtherViews;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace NWS_Desktop.ViewModels.CongregationSharingViewModels
{
    internal class CongregationSharingSharingProblemsViewModel : ObservableObject
    {
        private readonly NWSDataObject _nwsDataObject;

        /// <summary>
        /// Starts at -1, meaning nothing selected, which keeps pull and push disabled until the
        /// combo sets an index.
        /// </summary>
        private int _selectedSharedDataTypeIndex = -1;

        public CongregationSharingSharingProblemsViewModel(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        public int SelectedSharedDataTypeIndex
        {
            get => _selectedSharedDataTypeIndex;
            set
            {
                // Only the index and the derived type are re-announced; command availability is
                // left to RelayCommand's own requery.
                if (_selectedSharedDataTypeIndex != value)
                {
                    _selectedSharedDataTypeIndex = value;
                    RaisePropertyChanged(nameof(SelectedSharedDataTypeIndex));
                    RaisePropertyChanged(nameof(SelectedSharedDataType));
                }
            }
        }

        public SharedDataTypes SelectedSharedDataType =>
            CongregationSharingHelpers.SharedDataTypesCombo.ElementAtOrDefault(SelectedSharedDataTypeIndex);

        // Cleaning Sharing messages
        public ICommand ClearMinorSharingErrorMessage => new RelayCommand(ClearMinorSharingErrorMessageExecute, CanClearMinorSharingErrorMessageExecute);

        private bool CanClearMinorSharingErrorMessageExecute()
        {
            // The clear command is enabled only while the connector holds a message other than the
            // empty string.
            return _nwsDataObject.SharingConnector1.MinorErrorMessage != "";
        }

        private void ClearMinorSharingErrorMessageExecute()
        {
            _nwsDataObject.SharingConnector1.MinorErrorMessage = "";
        }

        public ICommand OpenConnectionLogs => new RelayCommand(OpenConnectionLogsExecute);

        private void OpenConnectionLogsExecute()
        {
            var process = new Process();
            // Opens the log through the shell, so the default program for .txt files shows it.
            process.StartInfo.FileName = ProgramConstants.LOGS_FOLDER + "\\Recent Connection Log.txt";
            process.StartInfo.Verb = "";
            process.StartInfo.UseShellExecute = true;
            try
            {
                // If the file is missing or cannot be opened, the exception is caught and nothing
                // is shown to the user.
                process.Start();
            }
            catch (System.Exception)
            {

            }
        }

        //Push & Pull
        public ICommand PullData => new RelayCommand(PullDataExecute, CanPullDataExecute);

        private bool CanPullDataExecute()
        {
            // Pull and push both use this check, so a selected type is all either needs to be
            // enabled.
            return SelectedSharedDataTypeIndex >= 0;
        }

        private void PullDataExecute()
        {
            // The confirmation dialog binds to this view model, so it sees the same selected type.
            CongregationSharingPullView pullWindow = new()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this,
            };

            // Data is pulled only when the user confirms; cancelling or closing the dialog does
            // nothing.
            if (pullWindow.ShowDialog() == true)
            {
                // On the new server the pull is followed by a sync of all shared data for the
                // current congregation; otherwise the other connector pulls and syncs.
                if (_nwsDataObject.Settings.IsNewSharingServer)
                {
                    _nwsDataObject.SharingConnector1.ProcessPullData(SelectedSharedDataType);
                    _nwsDataObject.SharingConnector1.SyncAllSharedData(_nwsDataObject.Congregation.ID);
                }
                else
                {
                    _nwsDataObject.SharingConnector.ProcessPullData(SelectedSharedDataType);
                    _nwsDataObject.SharingConnector.SyncSharedData(_nwsDataObject.Congregation.ID);
                }
            }
        }

        /// <summary>
        /// Uses the pull check, so push is enabled by selection alone and access is checked inside
        /// PushDataExecute.
        /// </summary>
        public ICommand PushData => new RelayCommand(PushDataExecute, CanPullDataExecute);

        private async void PushDataExecute()
        {
            // Pushing needs edit access; view access is not enough.
            if (CongregationSharingHelpers.HasEditUserAccessToThisSharedData(_nwsDataObject, SelectedSharedDataType))
            {
                CongregationSharingPushView pushWindow = new()
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this,
                };

                if (pushWindow.ShowDialog() == true)
                {
                    if (_nwsDataObject.Settings.IsNewSharingServer)
                    {
                        // For Territory Types, we should push both Type1, Type2 and Type3.
                        if (SelectedSharedDataType == SharedDataTypes.Territory1)
                        {
                            // Selecting Territory1 pushes Territory1, Territory2 and Territory3
                            // together in one call; the address and apartment groups below work
                            // the same way, keyed on their first type.
                            var allSharingTypes = new List<SharedDataTypes> { SharedDataTypes.Territory1, SharedDataTypes.Territory2, SharedDataTypes.Territory3 };
                            await _nwsDataObject.SharingConnector1.PushSharedData(allSharingTypes);
                        }
                        else if (SelectedSharedDataType == SharedDataTypes.TerritoryAddress1)
                        {
                            var allSharingTypes = new List<SharedDataTypes> { SharedDataTypes.TerritoryAddress1, SharedDataTypes.TerritoryAddress2, SharedDataTypes.TerritoryAddress3 };
                            await _nwsDataObject.SharingConnector1.PushSharedData(allSharingTypes);
                        }
                        else if (SelectedSharedDataType == SharedDataTypes.TerritoryAddressApartment1)
                        {
                            var allSharingTypes = new List<SharedDataTypes> { SharedDataTypes.TerritoryAddressApartment1, SharedDataTypes.TerritoryAddressApartment2, SharedDataTypes.TerritoryAddressApartment3 };
                            await _nwsDataObject.SharingConnector1.PushSharedData(allSharingTypes);
                        }
                        else
                        {
                            // Any other type, including Territory2 or Territory3 picked directly,
                            // is pushed on its own.
                            await _nwsDataObject.SharingConnector1.PushSharedData(new List<SharedDataTypes> { SelectedSharedDataType });
                        }
                    }
                    else
                    {
                        // For Territory Types, we should push both Type1, Type2 and Type3.
                        if (SelectedSharedDataType == SharedDataTypes.Territory1)
                        {
                            var allSharingTypes = new List<SharedDataTypes> { SharedDataTypes.Territory1, SharedDataTypes.Territory2, SharedDataTypes.Territory3 };
                            await _nwsDataObject.SharingConnector1.PushSharedData(allSharingTypes);
                        }
                        else if (SelectedSharedDataType == SharedDataTypes.TerritoryAddress1)
                        {
                            var allSharingTypes = new List<SharedDataTypes> { SharedDataTypes.TerritoryAddress1, SharedDataTypes.TerritoryAddress2, SharedDataTypes.TerritoryAddress3 };
                            await _nwsDataObject.SharingConnector1.PushSharedData(allSharingTypes);
                        }
                        else if (SelectedSharedDataType == SharedDataTypes.TerritoryAddressApartment1)
                        {
                            var allSharingTypes = new List<SharedDataTypes> { SharedDataTypes.TerritoryAddressApartment1, SharedDataTypes.TerritoryAddressApartment2, SharedDataTypes.TerritoryAddressApartment3 };
                            await _nwsDataObject.SharingConnector1.PushSharedData(allSharingTypes);
                        }
                        else
                        {
                            await _nwsDataObject.SharingConnector1.PushSharedData(new List<SharedDataTypes> { SelectedSharedDataType });
                        }
                    }
                }
            }
            else
            {
                // Without edit access no confirmation dialog opens; only this message is shown.
                CustomMessageInformationSmallView customMessageInformationSmallView = new(_nwsDataObject.ProgramUI.UserAccessSorryNoAccess)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this,
                };

                _ = customMessageInformationSmallView.ShowDialog();
            }
        }
    }
}
