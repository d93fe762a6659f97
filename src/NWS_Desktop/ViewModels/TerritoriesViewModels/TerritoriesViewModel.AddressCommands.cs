/*
 * Supplies the address and apartment commands of the territories view model: editing, moving and
 * deleting addresses, clearing coordinates, adding or deleting apartments, and moving publisher
 * notes. Apartments are either written straight to the data store or collected in the pending
 * TerritoryAddressApartmentsToAdd list. Most commands are RelayCommand properties that pair an
 * Execute method with a Can...Execute gate. Most gates require a selected territory or address, a
 * program status other than Expired, and Edit access to territories. After changing data, the
 * methods refresh the map through AddAddressesToMap, reset selections, and call UpdateDisplay or
 * raise a change for the apartment list the view binds to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.Views.OtherViews;
using NWS_Desktop.Views.TerritoriesViews;
using NWS_Desktop.UI_Objects.Enums;
using System.Windows;

namespace NWS_Desktop.ViewModels.TerritoriesViewModels
{
    partial class TerritoriesViewModel : ObservableObject
    {
        /// <summary>
        /// Opens the editor that suits the selected territory's type. The assigned-territory
        /// confirmation applies only when the territories feature is on and the territory has an
        /// assignment date.
        /// </summary>
        private void EditTerritoryAddressExecute()
        {
            if (_nwsDataObject.CongregationApp.AppShowTerritories)
            {
                if (SelectedTerritoryDateAssigned is not null)
                {
                    // ShowDialog returns a nullable bool, so both cancelling (false) and closing
                    // the window (null) fail the "!= true" test and abort the edit.
                    if (new CustomWarningSmallView(_nwsDataObject.ProgramUI.WarningTerritoryCurrentlyAssignedWarning, _nwsDataObject.ProgramUI.AreYouSure) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() != true)
                    {
                        return;
                    }
                }
            }

            // Phone territories get the phone-number dialog and no map refresh. Other types get
            // the address dialog and the map is redrawn afterwards. AddAddressesToMap is a
            // delegate that may be unset, hence the null-conditional call.
            if (SelectedTerritory.Type == TerritoryTypes.Phone)
            {
                new TerritoriesPhoneNumberAddEditView() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            }
            else
            {
                new TerritoriesAddressEditView() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                AddAddressesToMap?.Invoke();
            }

            // Runs whatever the edit dialog returned, because its result is not checked.
            UpdateDisplay();
        }


        /// <summary>
        /// A new RelayCommand is built on every read of the property, each wrapping the same
        /// Execute and CanExecute methods.
        /// </summary>
        public System.Windows.Input.ICommand MoveTerritoryAddresses
        {
            get { return new RelayCommand(MoveTerritoryAddressesExecute, CanMoveTerritoryAddressesExecute); }
        }

        /// <summary>
        /// Enabled only with a territory and an address selected, a program status other than
        /// Expired, and Edit access to territories.
        /// </summary>
        private bool CanMoveTerritoryAddressesExecute()
        {
            return SelectedTerritory is not null && SelectedTerritoryAddress is not null && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Moves addresses to another territory after the same assigned-territory confirmation used
        /// by the edit command.
        /// </summary>
        private void MoveTerritoryAddressesExecute()
        {
            if (_nwsDataObject.CongregationApp.AppShowTerritories)
            {
                if (SelectedTerritoryDateAssigned is not null)
                {
                    if (new CustomWarningSmallView(_nwsDataObject.ProgramUI.WarningTerritoryCurrentlyAssignedWarning, _nwsDataObject.ProgramUI.AreYouSure) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() != true)
                    {
                        return;
                    }
                }
            }

            // Prepares the move dialog. The category index is looked up in the list that includes
            // an All entry; FindIndex gives -1 when no category ID matches.
            // SetTerritoriesListMoveAddress must run before the next line, which searches
            // TerritoriesListMoveAddress.
            SelectedTerritoryCategoryIndexMoveAddress = _nwsDataObject.TerritoryCategoriesListWithAll.FindIndex(x => x.ID == SelectedTerritory.CategoryID);
            SetTerritoriesListMoveAddress();
            // Preselects the territory the selected address belongs to now. FirstOrDefault leaves
            // it null if that territory is absent from the list.
            SelectedTerritoryMoveAddressTerritory = TerritoriesListMoveAddress.FirstOrDefault(x => x.ID == SelectedTerritoryAddress.TerritoryID);


            // Nothing moves unless the dialog returns true and a target is still set. Every
            // IsSelected address of the current territory is moved, not only
            // SelectedTerritoryAddress. ToList takes a snapshot before TerritoryID is changed,
            // because the Where filter tests that same field.
            if (new TerritoryAddressesMoveView { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true && SelectedTerritoryMoveAddressTerritory is not null)
            {
                foreach (var territoryAddress in _nwsDataObject.TerritoryAddressesList.Where(x => x.TerritoryID == SelectedTerritory.ID && x.IsSelected).ToList())
                {
                    territoryAddress.TerritoryID = SelectedTerritoryMoveAddressTerritory.ID;
                    // Apartments keep their own TerritoryID, so it is rewritten to the target as
                    // well. The per-territory limit checks below count apartments by that field.
                    foreach (var apartment in _nwsDataObject.TerritoryAddressApartments.Where(x => x.TerritoryAddressID == territoryAddress.ID).ToList())
                    {
                        apartment.TerritoryID = SelectedTerritoryMoveAddressTerritory.ID;
                    }
                }
                AddAddressesToMap?.Invoke();
                // Both selections are reset because the moved address no longer belongs to
                // SelectedTerritory.
                SelectedTerritoryAddress = null;
                SelectedTerritoryMoveAddressTerritory = null;
                UpdateDisplay();
            }
        }

        public System.Windows.Input.ICommand DeleteTerritoryAddresses
        {
            get { return new RelayCommand(DeleteTerritoryAddressesExecute, CanDeleteTerritoryAddressesExecute); }
        }

        private bool CanDeleteTerritoryAddressesExecute()
        {
            // Same gate as the move command.
            return SelectedTerritory is not null && SelectedTerritoryAddress is not null && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Deletes addresses and their apartments, asking up to two confirmations: the
        /// assigned-territory one, then a permanent-delete warning.
        /// </summary>
        private void DeleteTerritoryAddressesExecute()
        {
            if (_nwsDataObject.CongregationApp.AppShowTerritories)
            {
                if (SelectedTerritoryDateAssigned is not null)
                {
                    if (new CustomWarningSmallView(_nwsDataObject.ProgramUI.WarningTerritoryCurrentlyAssignedWarning, _nwsDataObject.ProgramUI.AreYouSure) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() != true)
                    {
                        return;
                    }
                }
            }

            // Gathers the IsSelected addresses of the current territory before the second dialog
            // so its message can show how many will go. For 3 selected addresses the text is the
            // permanent-delete warning, a newline, "3", a space and the TerritoryAddresses label.
            List<TerritoryAddress> territoryAddressesToDelete = _nwsDataObject.TerritoryAddressesList.Where(x => x.TerritoryID == SelectedTerritory.ID && x.IsSelected).ToList();
            if (new CustomWarningSmallView(_nwsDataObject.ProgramUI.WarningPermanentlyDeleteData + Environment.NewLine + territoryAddressesToDelete.Count().ToString() + _nwsDataObject.ProgramUI.SPACECHAR + _nwsDataObject.ProgramUI.TerritoryAddresses, _nwsDataObject.ProgramUI.AreYouAbsolutelySure) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
            {
                foreach (var territoryAddress in territoryAddressesToDelete)
                {
                    // An address's apartments are deleted before the address, so none are left
                    // pointing at a removed address ID. The inner ToList snapshots them before
                    // DeleteApartment runs.
                    foreach (var apartment in _nwsDataObject.TerritoryAddressApartments.Where(x => x.TerritoryAddressID == territoryAddress.ID).ToList())
                    {
                        _nwsDataObject.DeleteApartment(apartment.ID, false);
                    }
                    _nwsDataObject.DeleteAddress(territoryAddress.ID, false);
                }
                AddAddressesToMap?.Invoke();
                // The selected address may have been deleted, so the selection is reset before the
                // display refreshes.
                SelectedTerritoryAddress = null;
                UpdateDisplay();
            }
        }

        public System.Windows.Input.ICommand ClearAddressCoordinates
        {
            get { return new RelayCommand(ClearAddressCoordinatesExecute, CanClearAddressCoordinatesExecute); }
        }

        private bool CanClearAddressCoordinatesExecute()
        {
            // Enabled only for an address that reports HasCoordinates. Unlike most gates here, it
            // does not check program status or access.
            return SelectedTerritoryAddress is not null && SelectedTerritoryAddress.HasCoordinates;
        }

        private void ClearAddressCoordinatesExecute()
        {
            if (new CustomAreYouSure { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
            {
                // The chained assignment sets Longitude to 0 and then Latitude to the same value.
                // This happens only when the are-you-sure dialog returns true.
                SelectedTerritoryAddress.Latitude = SelectedTerritoryAddress.Longitude = 0;
            }
        }

        /// <summary>
        /// Adds one apartment to the selected address and stores it at once. The limit test uses
        /// "&gt;", so it passes while the combined count equals the maximum. With a maximum of M, a
        /// territory already holding M addresses and apartments still accepts one more.
        /// </summary>
        public void NewTerritoryAddressApartmentExecute()
        {
            if (_nwsDataObject.TerritoryAddressesList.Count(x => x.TerritoryID == SelectedTerritory.ID) + _nwsDataObject.TerritoryAddressApartments.Count(x => x.TerritoryID == SelectedTerritory.ID) > ProgramConstants.MAX_ADDRESSES_AND_APARTMENTS_PER_TERRITORY)
            {
                new CustomMessageInformationSmallView(_nwsDataObject.ProgramUI.TerritoryExceedAddressAndApartmentLimit) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                return;
            }

            // The new apartment becomes the selected one. It gets an ID from
            // GenerateUniqueAddressId, the current territory and address IDs, and the number "0",
            // and is then passed to UpdateApartment.
            SelectedTerritoryAddressApartment = new TerritoryAddressApartment() { ID = _nwsDataObject.GenerateUniqueAddressId(), TerritoryID = SelectedTerritory.ID, TerritoryAddressID = SelectedTerritoryAddress.ID, Number = "0" };
            _nwsDataObject.UpdateApartment(SelectedTerritoryAddressApartment, false, false);

            // Raising the change makes the view re-read SelectedTerritoryAddressApartments, which
            // now includes the stored apartment.
            RaisePropertyChanged(nameof(SelectedTerritoryAddressApartments));
        }

        public System.Windows.Input.ICommand NewTerritoryAddressApartment
        {
            get { return new RelayCommand(NewTerritoryAddressApartmentExecute, CanNewTerritoryAddressApartmentExecute); }
        }

        private bool CanNewTerritoryAddressApartmentExecute()
        {
            return SelectedTerritory is not null && SelectedTerritoryAddress is not null && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Creates apartments numbered 1 up to the range. The range is capped at 99 before the
        /// confirmation, so the dialog shows the capped value.
        /// </summary>
        public void NewTerritoryAddressApartmentRangeExecute()
        {
            if (SelectedTerritoryAddressApartmentRange > 99)
            {
                SelectedTerritoryAddressApartmentRange = 99;
            }

            if (new CustomQuestionMediumView(_nwsDataObject.ProgramUI.TerritoryAddApartmentNumberRangeMessage + " " + SelectedTerritoryAddressApartmentRange, _nwsDataObject.ProgramUI.AreYouSure, "") { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
            {
                // Example: with a range of 5 where "2" and "4" already exist on the address, only
                // 1, 3 and 5 are created. The limit is checked again before each number against
                // stored data, so the loop can stop partway.
                for (int i = 1; i <= SelectedTerritoryAddressApartmentRange; i++)
                {
                    if (_nwsDataObject.TerritoryAddressesList.Count(x => x.TerritoryID == SelectedTerritory.ID) + _nwsDataObject.TerritoryAddressApartments.Count(x => x.TerritoryID == SelectedTerritory.ID) > ProgramConstants.MAX_ADDRESSES_AND_APARTMENTS_PER_TERRITORY)
                    {
                        new CustomMessageInformationSmallView(_nwsDataObject.ProgramUI.TerritoryExceedAddressAndApartmentLimit) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                        // Apartments added before the limit was reached stay, and the list is
                        // refreshed to show them before returning.
                        RaisePropertyChanged(nameof(SelectedTerritoryAddressApartments));
                        return;
                    }

                    // Numbers are compared as strings, so an existing "02" does not match i = 2.
                    if (!SelectedTerritoryAddressApartments.Any(x => x.Number == i.ToString()))
                    {
                        SelectedTerritoryAddressApartment = new TerritoryAddressApartment() { ID = _nwsDataObject.GenerateUniqueAddressId(), TerritoryID = SelectedTerritory.ID, TerritoryAddressID = SelectedTerritoryAddress.ID, Number = i.ToString() };
                        _nwsDataObject.UpdateApartment(SelectedTerritoryAddressApartment, false, false);
                    }
                }
                RaisePropertyChanged(nameof(SelectedTerritoryAddressApartments));
            }
        }

        public System.Windows.Input.ICommand NewTerritoryAddressApartmentRange
        {
            get { return new RelayCommand(NewTerritoryAddressApartmentRangeExecute, CanNewTerritoryAddressApartmentRangeExecute); }
        }

        private bool CanNewTerritoryAddressApartmentRangeExecute()
        {
            // Also requires a positive range, so a range of 0 disables the command. Negative
            // values never reach the loop.
            return SelectedTerritory is not null && SelectedTerritoryAddress is not null && SelectedTerritoryAddressApartmentRange > 0 && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;

        }

        /// <summary>
        /// Deletes every IsSelected apartment of the selected address.
        /// SelectedTerritoryAddressApartment only has to be non-null for the command to be enabled;
        /// it is not itself the target.
        /// </summary>
        private void DeleteTerritoryAddressApartmentExecute()
        {
            if (new CustomWarningSmallView(_nwsDataObject.ProgramUI.WarningPermanentlyDeleteData, _nwsDataObject.ProgramUI.AreYouAbsolutelySure) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
            {
                foreach (var apartment in _nwsDataObject.TerritoryAddressApartments.Where(x => x.TerritoryAddressID == SelectedTerritoryAddress.ID && x.IsSelected).ToList())
                {
                    _nwsDataObject.DeleteApartment(apartment.ID, false);
                }
                RaisePropertyChanged(nameof(SelectedTerritoryAddressApartments));
            }
        }

        public System.Windows.Input.ICommand DeleteTerritoryAddressApartment
        {
            get { return new RelayCommand(DeleteTerritoryAddressApartmentExecute, CanDeleteTerritoryAddressApartmentExecute); }
        }

        private bool CanDeleteTerritoryAddressApartmentExecute()
        {
            return SelectedTerritoryAddress is not null && SelectedTerritoryAddressApartment is not null && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;

        }

        /// <summary>
        /// Works like NewTerritoryAddressApartmentExecute, but the apartment is only appended to
        /// TerritoryAddressApartmentsToAdd, not written through UpdateApartment. The limit count
        /// covers stored addresses and apartments only, not entries waiting in the pending list.
        /// </summary>
        public void NewTerritoryAddressApartmentToAddExecute()
        {
            if (_nwsDataObject.TerritoryAddressesList.Count(x => x.TerritoryID == SelectedTerritory.ID) + _nwsDataObject.TerritoryAddressApartments.Count(x => x.TerritoryID == SelectedTerritory.ID) > ProgramConstants.MAX_ADDRESSES_AND_APARTMENTS_PER_TERRITORY)
            {

                new CustomMessageInformationSmallView(_nwsDataObject.ProgramUI.TerritoryExceedAddressAndApartmentLimit) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                return;
            }

            SelectedTerritoryAddressApartment = new TerritoryAddressApartment() { ID = _nwsDataObject.GenerateUniqueAddressId(), TerritoryID = SelectedTerritory.ID, TerritoryAddressID = SelectedTerritoryAddress.ID, Number = "0" };
            TerritoryAddressApartmentsToAdd.Add(SelectedTerritoryAddressApartment);

            // The pending list is refreshed for the view after the new entry is appended.
            RaisePropertyChanged(nameof(TerritoryAddressApartmentsToAdd));
        }

        public System.Windows.Input.ICommand NewTerritoryAddressApartmentToAdd
        {
            get { return new RelayCommand(NewTerritoryAddressApartmentToAddExecute, CanNewTerritoryAddressApartmentToAddExecute); }
        }

        private bool CanNewTerritoryAddressApartmentToAddExecute()
        {
            return SelectedTerritory is not null && SelectedTerritoryAddress is not null && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Pending-list counterpart of the range command. Confirmation uses a warning dialog, and
        /// the range is capped at 99 first.
        /// </summary>
        public void NewTerritoryAddressApartmentRangeToAddExecute()
        {
            if (SelectedTerritoryAddressApartmentRange > 99)
            {
                SelectedTerritoryAddressApartmentRange = 99;
            }

            if (new CustomWarningSmallView(_nwsDataObject.ProgramUI.TerritoryAddApartmentNumberRangeMessage + " " + SelectedTerritoryAddressApartmentRange, _nwsDataObject.ProgramUI.AreYouSure) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
            {
                for (int i = 1; i <= SelectedTerritoryAddressApartmentRange; i++)
                {
                    if (_nwsDataObject.TerritoryAddressesList.Count(x => x.TerritoryID == SelectedTerritory.ID) + _nwsDataObject.TerritoryAddressApartments.Count(x => x.TerritoryID == SelectedTerritory.ID) > ProgramConstants.MAX_ADDRESSES_AND_APARTMENTS_PER_TERRITORY)
                    {
                        new CustomMessageInformationSmallView(_nwsDataObject.ProgramUI.TerritoryExceedAddressAndApartmentLimit) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                        RaisePropertyChanged(nameof(TerritoryAddressApartmentsToAdd));
                        return;
                    }

                    // Skipped numbers are those already in SelectedTerritoryAddressApartments.
                    // Entries already waiting in TerritoryAddressApartmentsToAdd are not checked.
                    if (!SelectedTerritoryAddressApartments.Any(x => x.Number == i.ToString()))
                    {
                        SelectedTerritoryAddressApartment = new TerritoryAddressApartment() { ID = _nwsDataObject.GenerateUniqueAddressId(), TerritoryID = SelectedTerritory.ID, TerritoryAddressID = SelectedTerritoryAddress.ID, Number = i.ToString() };
                        TerritoryAddressApartmentsToAdd.Add(SelectedTerritoryAddressApartment);
                    }
                }
                RaisePropertyChanged(nameof(TerritoryAddressApartmentsToAdd));
            }
        }

        public System.Windows.Input.ICommand NewTerritoryAddressApartmentRangeToAdd
        {
            get { return new RelayCommand(NewTerritoryAddressApartmentRangeToAddExecute, CanNewTerritoryAddressApartmentRangeToAddExecute); }
        }

        private bool CanNewTerritoryAddressApartmentRangeToAddExecute()
        {
            // Same gate as the stored range command: a positive range, both selections, a status
            // other than Expired, and Edit access.
            return SelectedTerritory is not null && SelectedTerritoryAddress is not null && SelectedTerritoryAddressApartmentRange > 0 && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;

        }

        /// <summary>
        /// Removes the IsSelected entries from the pending list after confirmation; stored
        /// apartments are untouched. ToList snapshots the matches because Remove changes the
        /// collection being filtered.
        /// </summary>
        private void DeleteTerritoryAddressApartmentToAddExecute()
        {
            if (new CustomWarningSmallView(_nwsDataObject.ProgramUI.WarningPermanentlyDeleteData, _nwsDataObject.ProgramUI.AreYouAbsolutelySure) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
            {
                foreach (var apartment in TerritoryAddressApartmentsToAdd.Where(x => x.IsSelected).ToList())
                {
                    TerritoryAddressApartmentsToAdd.Remove(apartment);
                }
                RaisePropertyChanged(nameof(TerritoryAddressApartmentsToAdd));
            }
        }

        public System.Windows.Input.ICommand DeleteTerritoryAddressApartmentToAdd
        {
            get { return new RelayCommand(DeleteTerritoryAddressApartmentToAddExecute, CanDeleteTerritoryAddressApartmentToAddExecute); }
        }

        private bool CanDeleteTerritoryAddressApartmentToAddExecute()
        {
            // Requires a selected apartment like the stored delete, though the Execute method
            // removes all selected pending entries.
            return SelectedTerritoryAddress is not null && SelectedTerritoryAddressApartment is not null && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;

        }

        /// <summary>
        /// Has no CanExecute, so the command is always enabled; the null check lives inside the
        /// Execute method.
        /// </summary>
        public System.Windows.Input.ICommand ClearNotesFromPublisher
        {
            get { return new RelayCommand(ClearNotesFromPublisherExecute); }
        }

        private void ClearNotesFromPublisherExecute()
        {
            if (SelectedTerritoryAddress is not null)
            {
                // Does nothing when no address is selected; otherwise the publisher notes become
                // an empty string.
                SelectedTerritoryAddress.NotesFromPublisher = "";
            }
        }

        public System.Windows.Input.ICommand ClearApartmentNotesFromPublisher
        {
            get { return new RelayCommand(ClearApartmentNotesFromPublisherExecute); }
        }

        private void ClearApartmentNotesFromPublisherExecute()
        {
            if (SelectedTerritoryAddressApartment is not null)
            {
                // Same as the address version, applied to the selected apartment.
                SelectedTerritoryAddressApartment.NotesFromPublisher = "";
            }
        }

        public System.Windows.Input.ICommand CopyNotesFromPublisherToNotes
        {
            get { return new RelayCommand(CopyNotesFromPublisherToNotesExecute); }
        }

        /// <summary>
        /// Replaces Notes with NotesFromPublisher rather than appending, so earlier Notes are lost.
        /// The publisher field is cleared only after the copy, so the order of these two
        /// assignments matters.
        /// </summary>
        private void CopyNotesFromPublisherToNotesExecute()
        {
            if (SelectedTerritoryAddress is not null)
            {
                SelectedTerritoryAddress.Notes = SelectedTerritoryAddress.NotesFromPublisher;
                SelectedTerritoryAddress.NotesFromPublisher = "";
            }
        }

        public System.Windows.Input.ICommand CopyNotesApartmentFromPublisherToNotes
        {
            get { return new RelayCommand(CopyNotesApartmentFromPublisherToNotesExecute); }
        }

        private void CopyNotesApartmentFromPublisherToNotesExecute()
        {
            if (SelectedTerritoryAddressApartment is not null)
            {
                // Overwrites the apartment's Notes, then clears its publisher notes; reversing the
                // two lines would copy an empty string.
                SelectedTerritoryAddressApartment.Notes = SelectedTerritoryAddressApartment.NotesFromPublisher;
                SelectedTerritoryAddressApartment.NotesFromPublisher = "";
            }
        }

        public System.Windows.Input.ICommand ExportSelectedAddressTypesToCSV
        {
            get { return new RelayCommand(ExportSelectedAddressTypesToCSVExecute, CanExportSelectedAddressTypesToCSVExecute); }
        }

        /// <summary>
        /// Needs only a selected territory, not an address, plus a status other than Expired and
        /// Edit access to territories.
        /// </summary>
        private bool CanExportSelectedAddressTypesToCSVExecute()
        {
            return SelectedTerritory is not null && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
        }
    }
}
