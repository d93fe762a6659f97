/*
 * Territory, boundary, label and address commands for the territory assignment view. Each command
 * is an ICommand property that builds a new RelayCommand on every read, and its can-execute lambda
 * gates it on a selected territory or address, a program status other than FreeTrial, and edit
 * access to territories. Most actions share one pattern: an optional warning when the selected
 * territory is assigned, then a modal dialog owned by the main window with this view model as its
 * DataContext, then changes to the lists held by appContext. After changing data they call
 * RaiseAllTerritoryProperties and the optional map callbacks so bindings and the map redraw.
 * SelectedTerritoryAddress is prepared before an address dialog opens and read back after it
 * closes.
 */
using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    internal sealed partial class TerritoryAssignmentViewModel : ObservableObject
    {
        /// <summary>
        /// Creates one empty territory and makes it the selection, after checking plan caps in
        /// order: Individual stops at 100 territories, CongregationSilver at 500, and any status at
        /// 1000. For example, a Silver user with 500 territories gets the 500 message and nothing
        /// changes; with 499 the checks pass and the new territory makes 500. Each cap shows a
        /// modal message and returns before any data is touched.
        /// </summary>
        private void AddTerritory()
        {
            // If individual and there are already 100 territories, communicate
            if (appContext.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.Individual && appContext.TerritoriesList.Count >= 100)
            {
                var tmsb = new MessageDialog2(appContext.ProgramUI.FeatureExceeded100Territories);
                tmsb.Owner = System.Windows.Application.Current.MainWindow;
                tmsb.DataContext = this;
                tmsb.ShowDialog();
                return;
            }

            // This check tests for CongregationSilver only, so a Silver user never meets the 100
            // cap above and an Individual user never reaches this message.
            if (appContext.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.CongregationSilver && appContext.TerritoriesList.Count >= 500)
            {
                var tmsb = new MessageDialog2(appContext.ProgramUI.FeatureExceeded500Territories);
                tmsb.Owner = System.Windows.Application.Current.MainWindow;
                tmsb.DataContext = this;
                tmsb.ShowDialog();
                return;
            }

            // No status test here, so 1000 is the ceiling for every status, including those whose
            // lower caps already passed.
            if (appContext.TerritoriesList.Count >= 1000)
            {
                var tmsb = new MessageDialog2(appContext.ProgramUI.FeatureExceeded1000Territories);
                tmsb.Owner = System.Windows.Application.Current.MainWindow;
                tmsb.DataContext = this;
                tmsb.ShowDialog();
                return;
            }

            // Deselect existing selected territories in the list
            foreach (var t in appContext.TerritoriesList.Where(a => a.IsSelected).ToList())
            {
                // Clearing the old checked items leaves no earlier territory selected once the new
                // one becomes SelectedTerritory.
                t.IsSelected = false;
            }

            // Add new territory
            var catID = 0;
            // A category ID of 0 or less leaves the new territory in category 0, while a positive
            // ID, say 5, puts it in category 5. SelectedTerritoryCategory must be non-null here.
            if (SelectedTerritoryCategory.ID > 0)
            {
                catID = SelectedTerritoryCategory.ID;
            }

            // The ID comes from GenerateUniqueTerritoryId. Assigning to SelectedTerritory before
            // adding means the object put in the list is the same instance the view shows as
            // selected.
            SelectedTerritory = new Territory() { ID = appContext.GenerateUniqueTerritoryId(), CategoryID = catID };
            appContext.AddTerritoryFromList(SelectedTerritory, false);

            // The property change notifications are raised before UpdateFilteredTerritories, so
            // that the list is rebuilt with bindings that already reflect the new territory.
            RaiseAllTerritoryProperties();
            UpdateFilteredTerritories();
        }


        /// <summary>
        /// Deletes every territory whose IsSelected is set, not only SelectedTerritory, at most 50
        /// at a time. A selection of 51 shows the limit message and deletes nothing, while 50 goes
        /// on to the confirmation, which shows the count followed by the territories label.
        /// </summary>
        public ICommand DeleteTerritories
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Selected territories
                    var selectedTerritoryObjects = appContext.TerritoriesList.Where(a => a.IsSelected == true).ToList();

                    // Only 50 territories can erased at a time
                    if (selectedTerritoryObjects.Count() > 50)
                    {
                        MessageDialog2 mb = new MessageDialog2(appContext.ProgramUI.OnlyDelete50Territories);
                        mb.Owner = System.Windows.Application.Current.MainWindow;
                        mb.DataContext = this;
                        mb.ShowDialog();
                        return;
                    }

                    // You are about to permanently delete. Are you absolutely affirmative?
                    MessageDialog5 messageBox = new MessageDialog5(appContext.ProgramUI.WarningPermanentlyDeleteData + Environment.NewLine + selectedTerritoryObjects.Count().ToString() + appContext.ProgramUI.SPACECHAR + appContext.ProgramUI.Territories, appContext.ProgramUI.AreYouAbsolutelySure);
                    messageBox.Owner = System.Windows.Application.Current.MainWindow;
                    messageBox.DataContext = this;
                    // Only an explicit true deletes; false, or null when the dialog is closed,
                    // keeps everything.
                    if (messageBox.ShowDialog() == true)
                    {
                        foreach (var t in selectedTerritoryObjects)
                        {
                            appContext.DeleteTerritory(t.ID);
                        }

                        // Once the territories are deleted, the selection is cleared so no view
                        // keeps showing a removed territory. Properties are then raised before the
                        // filtered list is rebuilt, in the same order AddTerritory uses.
                        RefreshTerritories?.Invoke();
                        SelectedTerritory = null;
                        RaiseAllTerritoryProperties();
                        UpdateFilteredTerritories();
                    }
                }, () =>
                {
                    // The predicate checks SelectedTerritory, but the territories actually deleted
                    // are the checked ones, which are gathered only when the command runs.
                    return (SelectedTerritory != null && appContext.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.FreeTrial && appContext.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit);
                });
            }
        }
        /// <summary>
        /// After confirmation, removes the selected territory's boundary in both stored forms,
        /// MapPolygon and GeoJson, and sets latitude and longitude to 0 on every address of that
        /// territory. The addresses stay in the territory; only their coordinates are cleared.
        /// </summary>
        public ICommand DeleteTerritoryBoundary
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // You are about to permanently delete. Are you absolutely affirmative?
                    MessageDialog5 messageBox = new MessageDialog5(appContext.ProgramUI.WarningPermanentlyDeleteData, appContext.ProgramUI.AreYouAbsolutelySure);
                    messageBox.Owner = System.Windows.Application.Current.MainWindow;
                    messageBox.DataContext = this;
                    if (messageBox.ShowDialog() == true)
                    {
                        // Addresses are matched by TerritoryID across the whole address list, so
                        // every address in the territory loses its position.
                        var addressItems = appContext.TerritoryAddressesList.Where(a => a.TerritoryID == SelectedTerritory.ID).ToList();
                        foreach (var da in addressItems)
                        {
                            da.Latitude = da.Longitude = 0;
                        }

                        SelectedTerritory.MapPolygon = string.Empty;
                        SelectedTerritory.GeoJson = string.Empty;
                        // RefreshTerritories may be unset, so it is called with the
                        // null-conditional operator; when set it lets the map redraw without the
                        // boundary.
                        RefreshTerritories?.Invoke();

                        RaiseAllTerritoryProperties();
                    }
                }, () =>
                {
                    // Disabled while map functions run, and enabled only when the territory has a
                    // boundary in at least one of its two forms, since otherwise there is nothing
                    // to delete.
                    return (SelectedTerritory != null && !IsPerformingMapFunctions &&
                            (!string.IsNullOrWhiteSpace(SelectedTerritory.MapPolygon) || !string.IsNullOrWhiteSpace(SelectedTerritory.GeoJson)) &&
                            appContext.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.FreeTrial && appContext.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit);
                });
            }
        }
        /// <summary>
        /// Each run flips label editing mode. It is enabled under the same rule as CanMoveLabels: a
        /// selected territory with a boundary, a non-trial status and edit access.
        /// </summary>
        public ICommand AddEditLabels
        {
            get
            {
                return new RelayCommand(() =>
                {
                    IsAddingEditingLabels = !IsAddingEditingLabels;
                }, () =>
                {
                    return (SelectedTerritory != null && (!string.IsNullOrWhiteSpace(SelectedTerritory.MapPolygon) || !string.IsNullOrWhiteSpace(SelectedTerritory.GeoJson)) &&
                        appContext.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.FreeTrial && appContext.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit);
                });
            }
        }
        /// <summary>
        /// MoveLabelsAction runs before IsMovingLabels is flipped, so the callback sees the mode as
        /// it was before this click.
        /// </summary>
        public ICommand MoveLabels
        {
            get
            {
                return new RelayCommand(() =>
                {
                    MoveLabelsAction?.Invoke();
                    IsMovingLabels = !IsMovingLabels;
                },
                CanMoveLabels);
            }
        }

        /// <summary>
        /// Requires a boundary in MapPolygon or GeoJson, because labels sit on a drawn territory.
        /// </summary>
        private bool CanMoveLabels()
        {
            return (SelectedTerritory != null && (!string.IsNullOrWhiteSpace(SelectedTerritory.MapPolygon) || !string.IsNullOrWhiteSpace(SelectedTerritory.GeoJson)) &&
                        appContext.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.FreeTrial && appContext.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit);
        }

        /// <summary>
        /// After confirmation, deletes every label whose TerritoryID matches the selected
        /// territory, one DeleteTerritoryLabel call per label, then asks the map to redraw its
        /// labels. With no labels the loop does nothing, but the redraw and property refresh still
        /// run.
        /// </summary>
        public ICommand RemoveAllLabels
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // You are about to permanently delete. Are you absolutely affirmative?
                    MessageDialog5 messageBox = new MessageDialog5(appContext.ProgramUI.WarningPermanentlyDeleteData, appContext.ProgramUI.AreYouAbsolutelySure);
                    messageBox.Owner = System.Windows.Application.Current.MainWindow;
                    messageBox.DataContext = this;
                    if (messageBox.ShowDialog() == true)
                    {
                        // ToList copies the matches, so the loop walks its own list rather than a
                        // live query over TerritoryLabelsList.
                        var territoryLabels = appContext.TerritoryLabelsList.Where(a => a.TerritoryID == SelectedTerritory.ID).ToList();
                        foreach (var t in territoryLabels)
                        {
                            appContext.DeleteTerritoryLabel(t.ID);
                        }

                        AddLabelsToMap?.Invoke();
                        RaiseAllTerritoryProperties();
                    }
                }, CanRemoveAllLabels);
            }
        }

        /// <summary>
        /// Unlike CanMoveLabels, this does not require a boundary, so labels can be cleared from a
        /// territory that has none.
        /// </summary>
        private bool CanRemoveAllLabels()
        {
            return (SelectedTerritory != null && appContext.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.FreeTrial && appContext.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit);
        }

        /// <summary>
        /// There is no can-execute, so the command is always enabled and is not gated on status or
        /// access; the condition inside decides whether anything happens.
        /// </summary>
        public ICommand MapRightClick
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // A right click shows the map loading only when a territory is selected and no shape
                    // drawing, shape editing or marker editing is in progress. Otherwise it does
                    // nothing.
                    if (SelectedTerritory != null && !IsDrawingShape && !IsEditingShape && !IsEditingAddressMarker)
                    {
                        ShowMapLoadingFor(5);
                    }
                });
            }
        }
        /// <summary>
        /// The command parameter, which may be null, goes straight to AddTerritoryAddress as a
        /// template; the can-execute ignores it.
        /// </summary>
        public ICommand NewTerritoryAddress
        {
            get
            {
                return new RelayCommand<TerritoryAddress>(AddTerritoryAddress, (a) =>
                {
                    return (SelectedTerritory != null && appContext.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.FreeTrial && appContext.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit);
                });
            }
        }
        /// <summary>
        /// Guards run in this order, and any one of them ends the call before data changes: the
        /// assigned-territory warning, the trial address cap, the non-Gold cap, the per-territory
        /// address cap, the combined address and apartment cap, and the boundary requirement. Only
        /// then is a new address with a fresh ID built, optionally filled from template a, and
        /// shown in InputDialog. Saving writes the address and each queued apartment, while
        /// cancelling drops it; the queued apartment list is cleared either way.
        /// </summary>
        public void AddTerritoryAddress(TerritoryAddress a)
        {
            // The warning appears only when the congregation app shows territories and the
            // selected territory is assigned. Anything but a true answer cancels.
            if (appContext.CongregationApp.AppShowTerritories && IsSelectedTerritoryAssigned)
            {
                MessageDialog5 assignedBox = new MessageDialog5(appContext.ProgramUI.WarningTerritoryCurrentlyAssignedWarning, appContext.ProgramUI.AreYouSure);
                assignedBox.Owner = System.Windows.Application.Current.MainWindow;
                assignedBox.DataContext = this;
                if (assignedBox.ShowDialog() != true)
                {
                    return;
                }
            }

            // This counts addresses across all territories, not only the selected one.
            if (appContext.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.FreeTrial && appContext.TerritoryAddressesList.Count >= ProgramConstants.TRIAL_PERIOD_MAX_ADDRESSES)
            {
                var tmsb = new MessageDialog2(appContext.ProgramUI.TerritoryExceedAddressLimitFreeTrial);
                tmsb.Owner = System.Windows.Application.Current.MainWindow;
                tmsb.DataContext = this;
                tmsb.ShowDialog();
                return;
            }

            // Any status other than CongregationGold, including FreeTrial already handled above,
            // is held to the same TRIAL_PERIOD_MAX_ADDRESSES total, so only Gold can go past it.
            if (appContext.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.CongregationGold && appContext.TerritoryAddressesList.Count >= ProgramConstants.TRIAL_PERIOD_MAX_ADDRESSES)
            {
                var tmsb = new MessageDialog2(appContext.ProgramUI.FeatureAvailableInCongregationGold);
                tmsb.Owner = System.Windows.Application.Current.MainWindow;
                tmsb.DataContext = this;
                tmsb.ShowDialog();
                return;
            }

            // Can't add if the address limit of the territory is exceeded
            if (appContext.TerritoryAddressesList.Count(ta => ta.TerritoryID == SelectedTerritory.ID) > ProgramConstants.MAX_ADDRESSES_PER_TERRITORY)
            {
                // The test is strictly greater than MAX_ADDRESSES_PER_TERRITORY, so a territory
                // holding exactly that many addresses still passes.
                var tmsb = new MessageDialog2(appContext.ProgramUI.TerritoryExceedAddressLimit);
                tmsb.Owner = System.Windows.Application.Current.MainWindow;
                tmsb.DataContext = this;
                tmsb.ShowDialog();
                return;
            }

            // Can't add if the address and apartment limit of the territory is exceeded
            if (appContext.TerritoryAddressesList.Count(by => by.TerritoryID == SelectedTerritory.ID) + appContext.TerritoryAddressApartments.Count(db => db.TerritoryID == SelectedTerritory.ID) > ProgramConstants.MAX_ADDRESSES_AND_APARTMENTS_PER_TERRITORY)
            {
                // Addresses and apartments of the selected territory are counted from their two
                // lists and summed; for example, 40 addresses and 70 apartments count as 110
                // against MAX_ADDRESSES_AND_APARTMENTS_PER_TERRITORY.
                var tmsb = new MessageDialog2(appContext.ProgramUI.TerritoryExceedAddressAndApartmentLimit);
                tmsb.Owner = System.Windows.Application.Current.MainWindow;
                tmsb.DataContext = this;
                tmsb.ShowDialog();
                return;
            }

            foreach (TerritoryAddress da in appContext.TerritoryAddressesList.Where(ia => ia.IsSelected == true).ToList())
            {
                // Clears any checked addresses, so bulk deletion, which acts on IsSelected
                // addresses, does not pick up earlier ones.
                da.IsSelected = false;
            }

            if (SelectedTerritory.Type == TerritoryTypes.InPerson || SelectedTerritory.Type == TerritoryTypes.Business)
            {
                // InPerson and Business territories need a non-blank MapPolygon before addresses
                // can be added, and a GeoJson boundary alone does not satisfy this. Other types
                // skip the check.
                if (string.IsNullOrWhiteSpace(SelectedTerritory.MapPolygon))
                {
                    // Dispatcher.Invoke shows the message synchronously on the UI thread; the
                    // method then returns without creating an address.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        MessageDialog2 tmsb = new MessageDialog2(appContext.ProgramUI.TerritoryFirstAddTerritoryBoundary);
                        tmsb.Owner = Application.Current.MainWindow;
                        tmsb.DataContext = this;
                        tmsb.ShowDialog();
                    });
                    return;
                }
            }

            // The new address lives only in SelectedTerritoryAddress until the dialog is
            // confirmed, and nothing is written to appContext before then.
            SelectedTerritoryAddress = new TerritoryAddress() { ID = appContext.GenerateUniqueAddressId(), TerritoryID = SelectedTerritory.ID };

            IsMapLoading = false;

            // A template copies its address fields, name, phone and coordinates, while the fresh
            // ID and TerritoryID are kept.
            if (a != null)
            {
                SelectedTerritoryAddress.Number = a.Number;
                SelectedTerritoryAddress.Street = a.Street;
                SelectedTerritoryAddress.Suburb = a.Suburb;
                SelectedTerritoryAddress.State = a.State;
                SelectedTerritoryAddress.PostalCode = a.PostalCode;
                SelectedTerritoryAddress.Name = a.Name;
                SelectedTerritoryAddress.Phone = a.Phone;
                SelectedTerritoryAddress.Latitude = a.Latitude;
                SelectedTerritoryAddress.Longitude = a.Longitude;
            }
            var tbsb = new InputDialog() { Owner = System.Windows.Application.Current.MainWindow, DataContext = this };

            if (tbsb.ShowDialog() == true)
            {
                // The address is saved first, then each apartment queued in
                // TerritoryAddressApartmentsToAdd while the dialog was open.
                appContext.UpdateAddress(SelectedTerritoryAddress, false, false);

                foreach (var tada in TerritoryAddressApartmentsToAdd)
                {
                    appContext.UpdateApartment(tada, false, false);
                }
                RaiseAllTerritoryProperties();
            }
            else
            {
                // On cancel, the selection is dropped, and the list never held the new address.
                SelectedTerritoryAddress = null;
            }

            // Clear updated apartment list
            TerritoryAddressApartmentsToAdd.Clear();
        }
        /// <summary>
        /// Runs the async SearchAddress on the selected address with false as its second argument.
        /// It is enabled only for an address that has no coordinates yet but has a non-blank
        /// LogAddress to search with.
        /// </summary>
        public ICommand LocateTerritoryAddress
        {
            get
            {
                return new RelayCommand(async () => await SearchAddress(SelectedTerritoryAddress, false), () =>
                {
                    return (SelectedTerritory != null && SelectedTerritoryAddress != null && !SelectedTerritoryAddress.HasCoordinates && !string.IsNullOrWhiteSpace(SelectedTerritoryAddress.LogAddress) &&
                        appContext.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.FreeTrial && appContext.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit);
                });
            }
        }
        /// <summary>
        /// Edits SelectedTerritoryAddress in TerritoryAddressBox after the assigned warning. The
        /// dialog result is not checked, so properties refresh however the box closed, and the map
        /// redraws only when the address has coordinates.
        /// </summary>
        public ICommand EditTerritoryAddress
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (appContext.CongregationApp.AppShowTerritories && IsSelectedTerritoryAssigned)
                    {
                        MessageDialog5 assignedBox = new MessageDialog5(appContext.ProgramUI.WarningTerritoryCurrentlyAssignedWarning, appContext.ProgramUI.AreYouSure);
                        assignedBox.Owner = System.Windows.Application.Current.MainWindow;
                        assignedBox.DataContext = this;
                        if (assignedBox.ShowDialog() != true)
                        {
                            return;
                        }
                    }

                    var tbsb = new TerritoryAddressBox() { Owner = System.Windows.Application.Current.MainWindow, DataContext = this };
                    tbsb.ShowDialog();
                    if (SelectedTerritoryAddress.HasCoordinates)
                    {
                        AddAddressesToMap?.Invoke(); // Need to update on map
                    }
                    RaiseAllTerritoryProperties();
                },
                () =>
                {
                    return (SelectedTerritoryAddress != null && appContext.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.FreeTrial && appContext.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit);
                });
            }
        }
        /// <summary>
        /// Moves the selected address, and every apartment linked to it, to another territory
        /// picked in MoveTerritoryAddressBox. Before the box opens, the destination list is
        /// filtered to the selected territory's category and preselects the first territory there
        /// that is not the current one.
        /// </summary>
        public ICommand MoveTerritoryAddresses
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (appContext.CongregationApp.AppShowTerritories && IsSelectedTerritoryAssigned)
                    {
                        MessageDialog5 assignedBox = new MessageDialog5(appContext.ProgramUI.WarningTerritoryCurrentlyAssignedWarning, appContext.ProgramUI.AreYouSure);
                        assignedBox.Owner = System.Windows.Application.Current.MainWindow;
                        assignedBox.DataContext = this;
                        if (assignedBox.ShowDialog() != true)
                        {
                            return;
                        }
                    }

                    // FindIndex gives -1 when CategoryID matches no entry in
                    // TerritoryCategoriesListWithAll.
                    SelectedTerritoryCategoryIndexMoveAddress = appContext.TerritoryCategoriesListWithAll.FindIndex(a => a.ID == SelectedTerritory.CategoryID);
                    UpdateFilteredTerritoriesMoveAddress();
                    // FirstOrDefault yields null when the filtered list holds no other territory,
                    // and the check after the dialog then stops the move.
                    SelectedTerritoryMoveAddressTerritory = TerritoriesListMoveAddress.FirstOrDefault(a => a.ID != SelectedTerritory.ID);
                    var mtab = new MoveTerritoryAddressBox() { Owner = System.Windows.Application.Current.MainWindow, DataContext = this };
                    // The move needs both a true result and a chosen destination, so a null
                    // destination moves nothing even after confirmation.
                    if (mtab.ShowDialog() == true && SelectedTerritoryMoveAddressTerritory != null)
                    {
                        // Add to new Territory
                        foreach (TerritoryAddress tad in appContext.TerritoryAddressesList.Where(t => t.ID == SelectedTerritoryAddress.ID).ToList())
                        {
                            // The address and each of its apartments get the new TerritoryID, so
                            // the apartments stay with their address and still count toward that
                            // territory's apartment total.
                            tad.TerritoryID = SelectedTerritoryMoveAddressTerritory.ID;

                            // Update apartments
                            foreach (TerritoryAddressApartment tadaf in appContext.TerritoryAddressApartments.Where(t => t.TerritoryAddressID == tad.ID).ToList())
                            {
                                tadaf.TerritoryID = SelectedTerritoryMoveAddressTerritory.ID;
                            }
                        }
                        AddAddressesToMap?.Invoke(); // Need to update on map

                        // Reset
                        SelectedTerritoryAddress = null;
                        // Both selections are cleared, so no stale address stays selected in the
                        // old territory's list.
                        SelectedTerritoryMoveAddressTerritory = null;
                        RaiseAllTerritoryProperties();
                    }
                },
                () =>
                {
                    return (SelectedTerritory != null && SelectedTerritoryAddress != null && appContext.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.FreeTrial && appContext.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit);
                });
            }
        }
        /// <summary>
        /// Deletes the checked addresses of the selected territory, not only
        /// SelectedTerritoryAddress, after the assigned warning and a confirmation showing the
        /// count. If none are checked, the count reads 0, and confirming deletes nothing but still
        /// refreshes.
        /// </summary>
        public ICommand DeleteTerritoryAddresses
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (appContext.CongregationApp.AppShowTerritories && IsSelectedTerritoryAssigned)
                    {
                        MessageDialog5 assignedBox = new MessageDialog5(appContext.ProgramUI.WarningTerritoryCurrentlyAssignedWarning, appContext.ProgramUI.AreYouSure);
                        assignedBox.Owner = System.Windows.Application.Current.MainWindow;
                        assignedBox.DataContext = this;
                        if (assignedBox.ShowDialog() != true)
                        {
                            return;
                        }
                    }

                    // Selected addresses
                    var territoryAddresses = appContext.TerritoryAddressesList.Where(a => a.TerritoryID == SelectedTerritory.ID && a.IsSelected == true).ToList();

                    // You are about to permanently delete. Are you absolutely affirmative?
                    MessageDialog5 messageBox = new MessageDialog5(appContext.ProgramUI.WarningPermanentlyDeleteData + Environment.NewLine + territoryAddresses.Count().ToString() + appContext.ProgramUI.SPACECHAR + appContext.ProgramUI.TerritoryAddresses, appContext.ProgramUI.AreYouAbsolutelySure);
                    messageBox.Owner = System.Windows.Application.Current.MainWindow;
                    messageBox.DataContext = this;
                    if (messageBox.ShowDialog() == true)
                    {
                        foreach (var da in territoryAddresses)
                        {
                            // Delete associated apartments from deleted address
                            foreach (var ta in appContext.TerritoryAddressApartments.Where(a => a.TerritoryAddressID == da.ID).ToList())
                            {
                                // Each address's apartments are deleted before the address itself,
                                // so no apartment is left pointing at a removed address ID.
                                appContext.DeleteApartment(ta.ID, false);
                            }

                            appContext.DeleteAddress(da.ID, false);
                        }

                        // The map redraws addresses once after the whole batch rather than once
                        // per address.
                        AddAddressesToMap?.Invoke(); // Need to update on map
                        SelectedTerritoryAddress = null;
                        RaiseAllTerritoryProperties();
                    }
                },
                () =>
                {
                    return (SelectedTerritory != null && SelectedTerritoryAddress != null && appContext.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.FreeTrial && appContext.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit);
                });
            }
        }
        /// <summary>
        /// Unlinks the person from the address by setting PersonID to 0 and blanking Name and
        /// Phone. The command is enabled only while PersonID is non-zero, so 0 is taken as no
        /// person.
        /// </summary>
        public ICommand ClearAddressPublisher
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (SelectedTerritoryAddress != null)
                    {
                        SelectedTerritoryAddress.PersonID = 0;
                        SelectedTerritoryAddress.Phone = string.Empty;
                        SelectedTerritoryAddress.Name = string.Empty;
                    }
                },
                () =>
                {
                    return (SelectedTerritoryAddress != null && SelectedTerritoryAddress.PersonID != 0);
                });
            }
        }
        /// <summary>
        /// Does the same for the selected apartment, clearing its PersonID, Phone and Name, and is
        /// enabled only while its PersonID is non-zero.
        /// </summary>
        public ICommand ClearApartmentPublisher
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (SelectedTerritoryAddressApartment != null)
                    {
                        SelectedTerritoryAddressApartment.PersonID = 0;
                        SelectedTerritoryAddressApartment.Phone = string.Empty;
                        SelectedTerritoryAddressApartment.Name = string.Empty;
                    }
                },
                () =>
                {
                    return (SelectedTerritoryAddressApartment != null && SelectedTerritoryAddressApartment.PersonID != 0);
                });
            }
        }
        /// <summary>
        /// Setting DateLastHome to null makes the can-execute false, so the command disables itself
        /// once the date is cleared.
        /// </summary>
        public ICommand ClearAddressLastHome
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (SelectedTerritoryAddress != null)
                    {
                        SelectedTerritoryAddress.DateLastHome = null;
                    }
                },
                () =>
                {
                    return (SelectedTerritoryAddress != null && SelectedTerritoryAddress.DateLastHome != null);
                });
            }
        }
    }
}
