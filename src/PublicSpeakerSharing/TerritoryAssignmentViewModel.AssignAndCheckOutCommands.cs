/*
 * Territory conversion, address reset, assignment, self-assignment toggling and check-out logic
 * for the territory assignment view, exposed as RelayCommands whose can-execute checks combine the
 * selected territory, Edit access to territories and a program status other than Expired.
 * Conversion has two steps: PrepareConvertTerritory builds NewConvertTerritory and default flags,
 * then the copy methods fill caller-supplied lists with copies that point at it. Assignment works
 * on DefaultTerritoryAssignment: AssignTerritoryToPersonGroupCongregation leaves at most one
 * assignee and a CheckOutDate, which CheckOutTerritory requires before it stamps DateAssigned and
 * saves. State is shared through appContext and the view model's selection properties, and most
 * actions end by raising change notifications so bindings refresh.
 */
using System;
using System.Windows;
using System.Windows.Input;
using NWS_Desktop.Models;
using MicroMvvm;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.UI_Objects;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace PublicSpeakerSharing
{
    internal sealed partial class TerritoryAssignmentViewModel : ObservableObject
    {
        // Convert Territory
        private void PrepareConvertTerritory(TerritoryTypes newTerritoryType)
        {
            // The new territory gets a fresh ID but reuses the selected territory's Number and
            // AreaID. Only its Suffix depends on the type: the phone abbreviation for
            // TerritoryTypes.Phone, and the letter-writing abbreviation for every other type.
            // SelectedTerritory must be non-null here, since its members are read without a check.
            NewConvertTerritory = new Territory
            {
                ID = appContext.GenerateUniqueTerritoryId(),
                Type = newTerritoryType,
                Number = SelectedTerritory.Number,
                Suffix = newTerritoryType == TerritoryTypes.Phone ? appContext.ProgramUI.PhoneAbbreviation : appContext.ProgramUI.LetterWritingAbbreviation,
                AreaID = SelectedTerritory.AreaID
            };
            // Both lookups pick the list entry whose ID is 0, and they yield null if the list has
            // no such entry.
            NewConvertTerritoryCategory = appContext.TerritoryCategoriesList.FirstOrDefault(t => t.ID == 0); // Undefined
            NewConvertTerritoryArea = appContext.TerritoryAreasList.FirstOrDefault(a => a.ID == 0); // Undefined
            // Default flag set for a conversion: ConvertTypeNotHome alone starts true, and the six
            // other flags start false.
            ConvertTypeAvailable = false;
            ConvertTypeAtHome = false;
            ConvertTypeDoNotCall = false;
            ConvertTypeNotHome = true;
            ConvertTypeCustom1 = false;
            ConvertTypeCustom2 = false;
            ConvertTypeCustom3 = false;

            // Raises change notifications for five properties whose names come from
            // StringResolver, so bindings reread the state prepared above.
            RaisePropertyChanged(StringResolver.GetString(-280734367));
            RaisePropertyChanged(StringResolver.GetString(-280734341));
            RaisePropertyChanged(StringResolver.GetString(-280734555));
            RaisePropertyChanged(StringResolver.GetString(-280734533));
            RaisePropertyChanged(StringResolver.GetString(-280734568));
        }

        /// <summary>
        /// Fills the two caller-supplied lists with copies of the selected territory's addresses
        /// and apartments that point at NewConvertTerritory, so PrepareConvertTerritory must have
        /// run first; nothing is added to appContext here. Status and dates are not copied, so the
        /// copies start with the default values of those properties.
        /// </summary>
        private void CopyAddressesAndApartments(List<TerritoryAddress> territoryAddressesToConvert, List<TerritoryAddressApartment> territoryAddressApartmentsToConvert)
        {
            // ToList takes a snapshot of the selected territory's addresses before the loop runs.
            foreach(var address in appContext.TerritoryAddressesList.Where(ex => ex.TerritoryID == SelectedTerritory.ID).ToList())
            {
                // An apartment building is judged by its apartments, not by its own status.
                if(address.AddressType == (int)TerritoryAddressTypes.Apartment)
                {
                    // Set once any apartment matches, and the building copy is kept only then. For
                    // example, a building with three apartments of which one matches yields one
                    // apartment copy plus one building copy; with none matching, neither is added.
                    bool addAddress = false;
                    var newAddress = new TerritoryAddress
                    {
                        ID = appContext.GenerateUniqueAddressId(),
                        TerritoryID = NewConvertTerritory.ID,
                        AddressType = address.AddressType,
                        Number = address.Number,
                        Street = address.Street,
                        Suburb = address.Suburb,
                        State = address.State,
                        PostalCode = address.PostalCode,
                        Name = address.Name,
                        Phone = address.Phone,
                        Notes = address.Notes
                    };
                    
                    foreach(var apartment in appContext.TerritoryAddressApartments.Where(ex => ex.TerritoryAddressID == address.ID).ToList())
                    {
                        if(IsConvertTypeMatch((AddressVisitStatuses)apartment.Status))
                        {
                            // Each apartment copy is linked to the new building copy through
                            // newAddress.ID, so the pair stays consistent even though the building
                            // is added to its list after its apartments.
                            var newApartment = new TerritoryAddressApartment
                            {
                                ID = appContext.GenerateUniqueAddressId(),
                                TerritoryID = NewConvertTerritory.ID,
                                TerritoryAddressID = newAddress.ID,
                                Number = apartment.Number,
                                Name = apartment.Name,
                                Phone = apartment.Phone,
                                Notes = apartment.Notes
                            };
                            territoryAddressApartmentsToConvert.Add(newApartment);
                            addAddress = true;
                        }
                    }
                    if(addAddress)
                    {
                        territoryAddressesToConvert.Add(newAddress);
                    }
                }
                else
                {
                    // Any other address type is copied only when its own status passes
                    // IsConvertTypeMatch.
                    if (IsConvertTypeMatch((AddressVisitStatuses)address.Status))
                    {
                        var newAddress = new TerritoryAddress
                        {
                            ID = appContext.GenerateUniqueAddressId(),
                            TerritoryID = NewConvertTerritory.ID,
                            AddressType = address.AddressType,
                            Number = address.Number,
                            Street = address.Street,
                            Suburb = address.Suburb,
                            State = address.State,
                            PostalCode = address.PostalCode,
                            Name = address.Name,
                            Phone = address.Phone,
                            Notes = address.Notes
                        };
                        territoryAddressesToConvert.Add(newAddress);
                    }
                }
            }
        }

        /// <summary>
        /// Builds phone-only copies: every kept entry needs a phone that is not blank and a status
        /// that passes IsConvertTypeMatch. Each copy carries only suburb, name, phone and notes,
        /// and leaves out number, street, state and postal code. Like CopyAddressesAndApartments,
        /// it relies on NewConvertTerritory and SelectedTerritory being set and only appends to the
        /// given list.
        /// </summary>
        private void CopyAddressesWithPhones(List<TerritoryAddress> territoryAddressesToConvert)
        {
            foreach (var address in appContext.TerritoryAddressesList.Where(ex => ex.TerritoryID == SelectedTerritory.ID).ToList())
            {
                if (address.AddressType == (int)TerritoryAddressTypes.Apartment)
                {
                    // Each apartment in a building becomes a separate address in the new
                    // territory. Like a standalone address, an apartment needs a phone number that
                    // is not blank and a matching visit status.
                    foreach(var apartment in appContext.TerritoryAddressApartments.Where(ex => ex.TerritoryAddressID == address.ID && !string.IsNullOrWhiteSpace(ex.Phone) && IsConvertTypeMatch((AddressVisitStatuses)ex.Status)).ToList())
                    {
                        // The copy keeps the building's AddressType and Suburb but takes the
                        // apartment's name, phone and notes. For example, a building with four
                        // apartments, two of them with phones and a matching status, adds two
                        // addresses.
                        var newAddress = new TerritoryAddress
                        {
                            ID = appContext.GenerateUniqueAddressId(),
                            TerritoryID = NewConvertTerritory.ID,
                            AddressType = address.AddressType,
                            Suburb = address.Suburb,
                            Name = apartment.Name,
                            Phone = apartment.Phone,
                            Notes = apartment.Notes
                        };
                        territoryAddressesToConvert.Add(newAddress);
                    }
                }
                else
                {
                    // IsNullOrWhiteSpace treats null, empty and spaces-only phones the same way,
                    // so none of these is copied.
                    if (!string.IsNullOrWhiteSpace(address.Phone) && IsConvertTypeMatch((AddressVisitStatuses)address.Status))
                    {
                        var newAddress = new TerritoryAddress
                        {
                            ID = appContext.GenerateUniqueAddressId(),
                            TerritoryID = NewConvertTerritory.ID,
                            AddressType = address.AddressType,
                            Suburb = address.Suburb,
                            Name = address.Name,
                            Phone = address.Phone,
                            Notes = address.Notes
                        };
                        territoryAddressesToConvert.Add(newAddress);
                    }
                }
            }
        }

        // Reset Addresses
        public ICommand ResetAddresses
        {
            // Each read of the property builds a new RelayCommand; its second delegate decides
            // whether the command can run.
            get
            {
                return new RelayCommand(ExecuteResetAddresses, CanResetAddresses);
            }
        }

        private bool CanResetAddresses()
        {
            // A reset needs a selected territory, a program status other than Expired and Edit
            // access to territories.
            return SelectedTerritory != null && appContext.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && appContext.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit;
        }

        private void ExecuteResetAddresses()
        {
            // A territory that is checked out is left untouched: the user sees only the message,
            // and the method returns.
            if(appContext.GetTerritoryAssignmentFromCheckoutTerritoryId(SelectedTerritory.ID) != null) // Check if territory is currently assigned
            {
                new MessageDialog2(appContext.ProgramUI.TerritoryCurrentlyAssignedResetAddressesMessage)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog();
                return;
            }

            // The flags are set before the ConfirmDialog opens with this view model as its
            // DataContext, so the dialog sees ConvertTypeAtHome and ConvertTypeNotHome true and
            // the rest false.
            ConvertTypeAtHome = true;
            ConvertTypeNotHome = true;
            ConvertTypeAvailable = false;
            ConvertTypeDoNotCall = false;
            ConvertTypeCustom1 = false;
            ConvertTypeCustom2 = false;
            ConvertTypeCustom3 = false;

            // ShowDialog returns a nullable bool, which is cast here; only a true result resets
            // anything.
            if ((bool)new ConfirmDialog
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog())
            {
                // Every address of the territory goes back to Available, with its five dates
                // cleared and its NotHomeAttempt and PersonID set to 0. The same reset then
                // follows for apartments.
                foreach (var address in appContext.TerritoryAddressesList.Where(ex => ex.TerritoryID == SelectedTerritory.ID).ToList())
                {
                    address.Status = (int)AddressVisitStatuses.Available;
                    address.Date1 = null;
                    address.Date2 = null;
                    address.Date3 = null;
                    address.Date4 = null;
                    address.Date5 = null;
                    address.NotHomeAttempt = 0;
                    address.PersonID = 0;
                }

                // Apartments are matched by their own TerritoryID rather than through their
                // building address.
                foreach (var apartment in appContext.TerritoryAddressApartments.Where(ex => ex.TerritoryID == SelectedTerritory.ID).ToList())
                {
                    apartment.Status = (int)AddressVisitStatuses.Available;
                    apartment.Date1 = null;
                    apartment.Date2 = null;
                    apartment.Date3 = null;
                    apartment.Date4 = null;
                    apartment.Date5 = null;
                    apartment.NotHomeAttempt = 0;
                    apartment.PersonID = 0;
                }

                // Change notification for all territory properties is raised once, after both
                // loops.
                RaiseAllTerritoryProperties();
            }
        }

        // Receive Updated Address
        public ICommand ReceiveUpdatedTerritoryAddresses
        {
            get
            {
                // The command starts the async import and does not wait for it to finish. It can
                // run only with Edit access, the congregation app enabled, a selected territory
                // and that territory assigned.
                return new RelayCommand(async () => { await appContext.AppConnector.AutomaticallyImportAppData(); }, () =>
                {
                    return appContext.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit && appContext.CongregationApp.AppEnabled && SelectedTerritory != null && IsSelectedTerritoryAssigned;
                });
            }
        }

        // Assign To Person
        public ICommand SelectTerritoryAssignToPersonGroupCongregation
        {
            get
            {
                return new RelayCommand(() =>
                {
                    AssignTerritoryToPersonGroupCongregation();
                }, () =>
                {
                    // Direct assignment is offered only when the default assignment is not open
                    // for self-assignment, on top of the selection, access and program-status
                    // checks.
                    return SelectedTerritory != null && DefaultTerritoryAssignment != null && DefaultTerritoryAssignment.AllowSelfAssign == false && appContext.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit && appContext.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired;
                });
            }
        }

        private void AssignTerritoryToPersonGroupCongregation()
        {
            if (DefaultTerritoryAssignment == null) return;

            // Filtering runs before the preselection and the dialog below.
            FilterAssignToCandidates();

            // Preselects the tab and item from the current assignee, checking publisher, then
            // group, then congregation, and the first one set wins. Index 0 is publisher, 1 is
            // group and 2 is congregation; if no assignee is set, nothing is preselected.
            if(DefaultTerritoryAssignment.AssignedPublisherID != 0)
            {
                SelectedTerritoryAssignToTypeIndex = 0;
                SelectedPublisher = appContext.PersonListAssignTerritory.FirstOrDefault(a => a.ID == DefaultTerritoryAssignment.AssignedPublisherID);
            }
            else if(DefaultTerritoryAssignment.AssignedFieldServiceGroupID != 0)
            {
                SelectedTerritoryAssignToTypeIndex = 1;
                SelectedFieldServiceGroup = appContext.FieldServiceGroupsList.FirstOrDefault(a => a.ID == DefaultTerritoryAssignment.AssignedFieldServiceGroupID);
            }
            else if (DefaultTerritoryAssignment.AssignedPublicSpeakerCongregationID != string.Empty)
            {
                SelectedTerritoryAssignToTypeIndex = 2;
                SelectedPublicSpeakerCongregation = appContext.PublicSpeakerCongregationsList.FirstOrDefault(a => a.ID == DefaultTerritoryAssignment.AssignedPublicSpeakerCongregationID);
            }

            // The dialog shares this view model as its DataContext, and the branches below read
            // the three selection properties after it closes; only a true result changes the
            // assignment.
            var h = new SearchDialog
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            if ((bool)h.ShowDialog())
            {
                // Accepting the dialog always sets the app visibility to Congregation, even in the
                // final branch that clears the assignee.
                SelectedNWPAppShowTo = TerritoryNWPAppShowToOptions.Congregation;

                // Selections are checked in the order publisher, group, congregation. The first
                // non-null one becomes the sole assignee, and the other two assignee fields are
                // cleared.
                if(SelectedPublisher != null)
                {
                    DefaultTerritoryAssignment.AssignedPublisherID = SelectedPublisher.ID;
                    DefaultTerritoryAssignment.AssignedFieldServiceGroupID = 0;
                    DefaultTerritoryAssignment.AssignedPublicSpeakerCongregationID = string.Empty;
                    // The show-to list is created on demand, and the publisher is added only once,
                    // so picking the same person again leaves the list unchanged.
                    if (DefaultTerritoryAssignment.ShowToPublisherIDs == null)
                    {
                        DefaultTerritoryAssignment.ShowToPublisherIDs = new List<int>();
                    }
                    if(!DefaultTerritoryAssignment.ShowToPublisherIDs.Contains(SelectedPublisher.ID))
                    {
                        DefaultTerritoryAssignment.ShowToPublisherIDs.Add(SelectedPublisher.ID);
                    }
                    // An existing CheckOutDate is kept; only a missing one defaults to now.
                    if(CheckOutDate == null)
                    {
                        CheckOutDate = DateTime.Now;
                    }
                }
                else if(SelectedFieldServiceGroup != null)
                {
                    DefaultTerritoryAssignment.AssignedFieldServiceGroupID = SelectedFieldServiceGroup.ID;
                    DefaultTerritoryAssignment.AssignedPublisherID = 0;
                    DefaultTerritoryAssignment.AssignedPublicSpeakerCongregationID = string.Empty;
                    if (DefaultTerritoryAssignment.ShowToFieldServiceGroupIDs == null)
                    {
                        DefaultTerritoryAssignment.ShowToFieldServiceGroupIDs = new List<int>();
                    }
                    if (!DefaultTerritoryAssignment.ShowToFieldServiceGroupIDs.Contains(SelectedFieldServiceGroup.ID))
                    {
                        DefaultTerritoryAssignment.ShowToFieldServiceGroupIDs.Add(SelectedFieldServiceGroup.ID);
                    }
                    if (CheckOutDate == null)
                    {
                        CheckOutDate = DateTime.Now;
                    }
                }
                else if (SelectedPublicSpeakerCongregation != null)
                {
                    DefaultTerritoryAssignment.AssignedPublicSpeakerCongregationID = SelectedPublicSpeakerCongregation.ID;
                    DefaultTerritoryAssignment.AssignedPublisherID = 0;
                    DefaultTerritoryAssignment.AssignedFieldServiceGroupID = 0;
                    // Choosing a congregation replaces both show-to lists with new, empty lists.
                    DefaultTerritoryAssignment.ShowToPublisherIDs = new List<int>();
                    DefaultTerritoryAssignment.ShowToFieldServiceGroupIDs = new List<int>();
                    if (CheckOutDate == null)
                    {
                        CheckOutDate = DateTime.Now;
                    }
                }
                else
                {
                    // With no selection after acceptance, all three assignee fields are cleared,
                    // and the check-out command cannot run until an assignee is set again.
                    DefaultTerritoryAssignment.AssignedPublisherID = 0;
                    DefaultTerritoryAssignment.AssignedFieldServiceGroupID = 0;
                    DefaultTerritoryAssignment.AssignedPublicSpeakerCongregationID = string.Empty;
                }
            }

            // Selections are cleared whether or not the dialog was accepted, so the next opening
            // starts again from the preselection above.
            SelectedPublisher = null;
            SelectedFieldServiceGroup = null;
            SelectedPublicSpeakerCongregation = null;

            RaiseAllTerritoryProperties();
        }

        public ICommand ClearTerritoryAssigToPersonGroupCongregation
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ClearAssignmentSelections();
                }, () =>
                {
                    // Enabled as long as any of the three selections holds a value.
                    return SelectedPublisher != null || SelectedFieldServiceGroup != null || SelectedPublicSpeakerCongregation != null;
                });
            }
        }

        private void ClearAssignmentSelections()
        {
            SelectedPublisher = null;
            SelectedFieldServiceGroup = null;
            SelectedPublicSpeakerCongregation = null;
        }

        public ICommand AllowRemoveSelfAssignTerritory
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ToggleSelfAssignTerritory();
                }, () =>
                {
                    // Toggling self-assignment is allowed only while the territory is not checked
                    // out, on top of the usual selection, access and status checks.
                    return SelectedTerritory != null && DefaultTerritoryAssignment != null && IsSelectedTerritoryAssigned == false && appContext.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit && appContext.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired;
                });
            }
        }

        private void ToggleSelfAssignTerritory()
        {
            if (DefaultTerritoryAssignment == null) return;

            // Turning self-assignment off deletes the default assignment record through
            // DeleteAssignment2 and reloads it, rather than saving the changed flag.
            if (DefaultTerritoryAssignment.AllowSelfAssign == true)
            {
                DefaultTerritoryAssignment.AllowSelfAssign = false;
                appContext.DeleteAssignment2(DefaultTerritoryAssignment.ID);
                
                LoadDefaultTerritoryAssignment();
                RefreshTerritoriesView();
            }
            else
            {
                // Check that the allowed number of self assigned territories hasn't been exceeded
                var publisherSelfAssignedTerritoryAssignments = appContext.TerritoryAssignmentsList.Where(a => a.DateAssigned == null && a.DateCompleted == null && a.AllowSelfAssign == true).ToList();
                // The list counts assignments across all territories that are open for
                // self-assignment and neither assigned nor completed. The comparison is >=, so
                // once the count reaches MAX_TERRITORIES_SELF_ASSIGN, enabling one more is refused
                // and the user is shown the list instead.
                if (publisherSelfAssignedTerritoryAssignments.Count >= ProgramConstants.MAX_TERRITORIES_SELF_ASSIGN)
                {
                    // Show a message
                    string maxTerritoryAssignedMessage = string.Empty;
                    // Builds the listing by appending each territory name followed by a separator
                    // string from StringResolver.
                    foreach (var ta in publisherSelfAssignedTerritoryAssignments)
                    {
                        maxTerritoryAssignedMessage += appContext.GetTerritoryName(ta.TerritoryID) + StringResolver.GetString(-280918485);
                    }
                    var message = appContext.ProgramUI.TerritoryAssignmentsMaxSelfAssign + ProgramConstants.MAX_TERRITORIES_SELF_ASSIGN.ToString()
                        + Environment.NewLine + StringResolver.GetString(-280914441) + maxTerritoryAssignedMessage + StringResolver.GetString(-280914433);
                    var sh = new MessageDialog2(message)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    };
                    sh.ShowDialog();
                }
                else
                {
                    // The self-assign window ends three months from now. AddMonths clamps to the
                    // last valid day, so the 31st of a month maps to the 30th when the target
                    // month is shorter.
                    DefaultTerritoryAssignment.AllowSelfAssign = true;
                    DefaultTerritoryAssignment.ExpiryDate = DateTime.Now.AddMonths(3);
                    appContext.UpdateAssignment(DefaultTerritoryAssignment, false, false);
                    RefreshTerritoriesView();
                }
            }
            // These three notifications are raised after every branch, including the refusal.
            RaisePropertyChanged(StringResolver.GetString(-280712514));
            RaisePropertyChanged(StringResolver.GetString(-280712557));
            RaisePropertyChanged(StringResolver.GetString(-280712459));
        }

        public ICommand CheckOutTerritory
        {
            get
            {
                return new RelayCommand(() =>
                {
                    CheckOutTerritoryAssignment();
                }, () =>
                {
                    // Check-out needs all of these: a selected territory that is not yet assigned
                    // and has a default assignment; a CheckOutDate; an assignee, meaning a
                    // non-zero publisher or group ID or a congregation ID that is not blank; Edit
                    // access; and a program status other than Expired.
                    if (SelectedTerritory != null && DefaultTerritoryAssignment != null && IsSelectedTerritoryAssigned == false)
                    {
                        if (CheckOutDate.HasValue)
                        {
                            if (DefaultTerritoryAssignment.AssignedPublisherID != 0 || DefaultTerritoryAssignment.AssignedFieldServiceGroupID != 0 || !string.IsNullOrWhiteSpace(DefaultTerritoryAssignment.AssignedPublicSpeakerCongregationID))
                            {
                                if (appContext.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit)
                                {
                                    return appContext.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired;
                                }
                            }
                        }
                    }
                    return false;
                });
            }
        }

        private void CheckOutTerritoryAssignment()
        {
            if (DefaultTerritoryAssignment == null) return;

            // Limits apply only to publishers and groups; a congregation assignee goes straight to
            // the status warning.
            if (DefaultTerritoryAssignment.AssignedPublisherID != 0)
            {
                // Check that this publisher hasn't exceeded the allowed assigned territories
                var publisherAssignedTerritoryAssignments = appContext.TerritoryAssignmentsList.Where(a => a.AssignedPublisherID == DefaultTerritoryAssignment.AssignedPublisherID && a.DateAssigned != null && a.DateCompleted == null);
                // Counts this publisher's assignments that are assigned and not completed. The
                // query is lazy, so Count and the loop below each evaluate it. Reaching
                // MAX_TERRITORIES_ASSIGNED_PERSON is already enough to block the check-out.
                if (publisherAssignedTerritoryAssignments.Count() >= ProgramConstants.MAX_TERRITORIES_ASSIGNED_PERSON)
                {
                    // Show a message
                    string maxTerritoryAssignedMessage = string.Empty;
                    foreach (var ta in publisherAssignedTerritoryAssignments)
                    {
                        maxTerritoryAssignedMessage += appContext.GetTerritoryName(ta.TerritoryID) + StringResolver.GetString(-280918485);
                    }
                    var message = appContext.ProgramUI.TerritoryAssignmentsPublisherMaxMessage1 + ProgramConstants.MAX_TERRITORIES_ASSIGNED_PERSON.ToString() + Environment.NewLine
                        + StringResolver.GetString(-280914441) + maxTerritoryAssignedMessage + StringResolver.GetString(-280914433);
                    var sh = new MessageDialog2(message)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    };
                    sh.ShowDialog();
                    return;
                }
            }
            else if(DefaultTerritoryAssignment.AssignedFieldServiceGroupID != 0)
            {
                // Check that this group hasn't exceeded the allowed assigned territories
                var groupAssignedTerritoryAssignments = appContext.TerritoryAssignmentsList.Where(a => a.AssignedFieldServiceGroupID == DefaultTerritoryAssignment.AssignedFieldServiceGroupID && a.DateAssigned != null && a.DateCompleted == null);
                // Same rule as for publishers, applied to field service groups with
                // MAX_TERRITORIES_ASSIGNED_GROUP.
                if (groupAssignedTerritoryAssignments.Count() >= ProgramConstants.MAX_TERRITORIES_ASSIGNED_GROUP)
                {
                    // Show a message
                    string maxTerritoryAssignedMessage = string.Empty;
                    foreach (var ta in groupAssignedTerritoryAssignments)
                    {
                        maxTerritoryAssignedMessage += appContext.GetTerritoryName(ta.TerritoryID) + StringResolver.GetString(-280918485);
                    }
                    var message = appContext.ProgramUI.TerritoryAssignmentsFieldServiceGroupMaxMessage1 + ProgramConstants.MAX_TERRITORIES_ASSIGNED_GROUP.ToString() + Environment.NewLine
                        + StringResolver.GetString(-280914441) + maxTerritoryAssignedMessage + StringResolver.GetString(-280914433);
                    var sh = new MessageDialog2(message)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    };
                    sh.ShowDialog();
                    return;
                }
            }

            // If any address or apartment of the territory is still marked NotHome or DoNotCall,
            // the user is asked whether to assign anyway, and declining cancels the check-out.
            if (appContext.TerritoryAddressesList.Any(ex => ex.TerritoryID == SelectedTerritory.ID && (ex.Status == (int)AddressVisitStatuses.NotHome || ex.Status == (int)AddressVisitStatuses.DoNotCall))
                || appContext.TerritoryAddressApartments.Any(ex => ex.TerritoryID == SelectedTerritory.ID && (ex.Status == (int)AddressVisitStatuses.NotHome || ex.Status == (int)AddressVisitStatuses.DoNotCall)))
            {
                if(!(bool)new MessageDialog5(appContext.ProgramUI.TerritoryNotReset, appContext.ProgramUI.TerritoryNotResetAssignAnyway)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog())
                {
                    return;
                }
            }

            // DateAssigned is set before SetExpiryDate is called, and then the assignment is
            // saved. The saved assignment becomes the selected historic one, and PublisherLocked
            // is set to true.
            DefaultTerritoryAssignment.DateAssigned = CheckOutDate;
            DefaultTerritoryAssignment.SetExpiryDate();
            appContext.UpdateAssignment(DefaultTerritoryAssignment, false, false);
            SelectedHistoricTerritoryAssignment = DefaultTerritoryAssignment;
            PublisherLocked = true;
            RefreshTerritoriesView();
        }

        public ICommand CheckInTerritory
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ConfirmCheckIn();
                }, () =>
                {
                    // Check-in needs a selected territory that is assigned, a CheckInDate, Edit
                    // access and a program status other than Expired; ConfirmCheckIn does the
                    // work.
                    if (SelectedTerritory != null && IsSelectedTerritoryAssigned)
                    {
                        if (CheckInDate.HasValue && appContext.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit)
                        {
                            return appContext.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired;
                        }
                    }
                    return false;
                });
            }
        }
    }
}
