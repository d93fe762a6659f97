/*
 * Backs a device manager view: the user picks a person, the view lists that person's devices from
 * the shared congregation view model, and a command deletes the selected device after a
 * confirmation dialog. DevicesList is recomputed on every read and raises no change of its own.
 * The code therefore raises SelectedPerson whenever the list may differ, so bindings re-read it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

internal sealed class DeviceManagerViewModel : ObservableObject {
    private readonly CongregationDataViewModel _appUserViewModel;

    public DeviceManagerViewModel(CongregationDataViewModel appUserViewModel) {
        _appUserViewModel = appUserViewModel;
        // Only a notification named SelectedPerson from the congregation view model is handled. A
        // selected device that is missing from the recomputed list is dropped before the refresh.
        _appUserViewModel.PropertyChanged += (_, e) => {
            if (e.PropertyName == nameof(SelectedPerson)) {
                if (SelectedDevice is not null && !DevicesList.Contains(SelectedDevice)) {
                    SelectedDevice = null;
                }

                RaisePropertyChanged(nameof(SelectedPerson));
            }
        };
    }

    #region Person

    private Person? _selectedPerson;
    public Person? SelectedPerson {
        get => _selectedPerson;
        set {
            if (_selectedPerson != value) {
                _selectedPerson = value;

                // Changing the person always clears the device selection, because each person has
                // a separate device list.
                SelectedDevice = null;

                RaisePropertyChanged(nameof(SelectedPerson));
            }
        }
    }

    public List<Device> DevicesList {
        get {
            if (SelectedPerson is not null) {
                // Builds a fresh list on each read, keeping the devices whose PersonID the person
                // accepts through MatchesPersonIDOrID. With no person selected, the list is empty.
                return _appUserViewModel.DevicesList.Where(a => SelectedPerson.MatchesPersonIDOrID(a.PersonID)).ToList();
            }

            return [];
        }
    }

    private Device? _SelectedDevice;
    public Device? SelectedDevice {
        get => _SelectedDevice;
        set {
            if (_SelectedDevice != value) {
                _SelectedDevice = value;

                RaisePropertyChanged(nameof(SelectedDevice));
            }
        }
    }

    private int _selectedFilterDevice;
    public int SelectedFilterDevice {
        get => _selectedFilterDevice;
        set {
            if (_selectedFilterDevice != value) {
                _selectedFilterDevice = value;

                RaisePropertyChanged(nameof(SelectedFilterDevice));
                // Raising SelectedPerson makes bindings re-read DevicesList after the filter value
                // changes.
                RaisePropertyChanged(nameof(SelectedPerson));
            }
        }
    }
    #endregion

    #region Device

    public ICommand RemoveDevice => new RelayCommand(RemoveDevice_Action, RemoveDevice_CanExecute);
    /// <summary>
    /// Removal needs an app person, a selected device, an unexpired registration and edit rights
    /// on congregation administration.
    /// </summary>
    private bool RemoveDevice_CanExecute() => SelectedPerson is not null && SelectedPerson.IsAppPerson && SelectedDevice is not null && _appUserViewModel.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && _appUserViewModel.UserAccess.CongregationAdministration == ViewAccessTypes.Edit;
    private async void RemoveDevice_Action() {
        // The device is captured before the dialog, so the one removed is the one selected when
        // the command ran. The null-forgiving use below relies on CanExecute having required a
        // selected device.
        Device? removeDevice = SelectedDevice;

        var window = new PublicSpeakerSharing.NoticeDialog { Owner = Application.Current.MainWindow, DataContext = this };
        if (window.ShowDialog() == true) {
            // The key is the congregation ID, then "-P", then the person ID: congregation 12 and
            // PersonID 7 give "12-P7".
            List<string> personKeyString = [$"{_appUserViewModel.Congregation.ID}-P{removeDevice!.PersonID}"];

            // The user deletion is awaited, and the device removal below only goes ahead when it
            // succeeds; a failure stays in the connector's error status.
            if (!await _appUserViewModel.AppConnector.DeleteUsersAsync(_appUserViewModel.Settings.AppServerID, personKeyString)) {
                return;
            }

            // With no device ID, the server-side removal is skipped, but the local update below
            // still runs.
            if (!string.IsNullOrWhiteSpace(removeDevice.ID)) {
                await _appUserViewModel.AppConnector.RemoveDevice(removeDevice.ID);
            }

            _appUserViewModel.UpdateDeviceById(removeDevice.Token, null);

            RaisePropertyChanged(nameof(SelectedPerson));
        }
    }
    #endregion
}
