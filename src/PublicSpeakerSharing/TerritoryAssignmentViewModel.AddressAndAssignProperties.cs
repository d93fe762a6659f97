/*
 * Bindable state for the territory screen: the selected address and apartment with their status,
 * type, territory and language, the address list filters, the territory conversion options, the
 * default assignment, and the assign-to panel on the right. Most setters compare the new value
 * with the stored one, write it to a backing field or to a model object from appContext, and raise
 * change notices for the properties that depend on it. Getters such as the filtered address list,
 * the address count and the publisher list are rebuilt from appContext collections on every read.
 * Bound views therefore see new results only when some setter raises that property's name.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace PublicSpeakerSharing
{
    internal sealed partial class TerritoryAssignmentViewModel : ObservableObject
    {
        /// <summary>
        /// Backing field for NewConvertTerritoryCategory; like the other conversion values, its
        /// setter raises no change notice.
        /// </summary>
        private TerritoryCategory newConvertTerritoryCategory;

        #region Territory Address Selected

        /// <summary>
        /// The new value is compared with the current one using !=, and nothing happens when they
        /// are equal. A different address refreshes the territory, status and number-field bindings
        /// plus the map state. TerritoryAddressSelected fires only when the new address is not
        /// null, has coordinates and IsSelectingAddressMarkers is false.
        /// </summary>
        public TerritoryAddress SelectedTerritoryAddress
        {
            get => currentAddress;
            set
            {
                if (currentAddress != value)
                {
                    currentAddress = value;
                    RaisePropertyChanged(nameof(SelectedTerritoryAddress));
                    RaisePropertyChanged(nameof(SelectedTerritoryAddressTerritory));
                    RaisePropertyChanged(nameof(SelectedTerritoryAddressStatusIndex));
                    RaisePropertyChanged(nameof(AddressCanHaveNumber));
                    RaiseMapStateChanged();
                    if (value != null && value.HasCoordinates && !IsSelectingAddressMarkers)
                    {
                        TerritoryAddressSelected?.Invoke();
                    }
                }
            }
        }

        /// <summary>
        /// Returns -1 with no address, which a bound selector shows as no selection. The setter
        /// ignores a null address, values outside 0 to TerritoryAddressStatusTypes.Count - 1, and
        /// the status already stored.
        /// </summary>
        public int SelectedTerritoryAddressStatusIndex
        {
            get => SelectedTerritoryAddress?.Status ?? -1;
            set
            {
                if (SelectedTerritoryAddress == null || value < 0 || value >= appContext.TerritoryAddressStatusTypes.Count || SelectedTerritoryAddress.Status == value)
                {
                    return;
                }

                SelectedTerritoryAddress.Status = value;

                // Only status 1 stamps DateLastHome and Date1 with today. For example, going from
                // 0 to 1 sets both dates, while going from 1 to 2 leaves them as they were.
                if (value == 1)
                {
                    SelectedTerritoryAddress.DateLastHome = SelectedTerritoryAddress.Date1 = DateTime.Today;
                }

                RaisePropertyChanged(nameof(SelectedTerritoryAddressStatusIndex));
            }
        }

        public List<Person> TerritoryAddressPublishers
        {
            get
            {
                // The list is rebuilt on each read. It keeps people from PersonListAssignTerritory
                // whose entry in SharedPersonsList has View or Edit access to territories.
                List<Person> persons = appContext.PersonListAssignTerritory.Where(p => appContext.SharedPersonsList.Any(s => s.ID == p.ID && (s.UserAccess.TerritoriesAccess == ViewAccessTypes.View || s.UserAccess.TerritoriesAccess == ViewAccessTypes.Edit))).ToList();
                // For an address with apartments the assignee is read from the selected apartment,
                // so with no apartment selected personId is null. Otherwise it is read from the
                // address.
                int? personId = ((SelectedTerritoryAddress?.HasApartments ?? false) ? SelectedTerritoryAddressApartment?.PersonID : SelectedTerritoryAddress?.PersonID);
                Person person = appContext.PersonsList.FirstOrDefault(p => p.ID == personId);
                // The current assignee is added even without view or edit access to territories, so the
                // selector can still show the person already stored.
                if (person != null && !persons.Any(p => p.ID == person.ID))
                {
                    persons.Add(person);
                }

                return persons;
            }
        }

        public Territory SelectedTerritoryAddressTerritory
        {
            // Null when no address is selected; otherwise the first territory in TerritoriesList
            // that IsSameTerritoryOfAddress accepts.
            get => SelectedTerritoryAddress == null ? null : appContext.TerritoriesList.FirstOrDefault(IsSameTerritoryOfAddress);
            set
            {
                // Acts only when both the address and the new territory are set and the territory
                // ID really changes. Reselecting the same territory does not bump any versions.
                if (value != null && SelectedTerritoryAddress != null && SelectedTerritoryAddress.TerritoryID != value.ID)
                {
                    // The old ID is captured before TerritoryID is overwritten. A lookup made
                    // after that line would find the new territory instead of the old one.
                    var oldTid = SelectedTerritoryAddress.TerritoryID;
                    var oldTerritory = appContext.TerritoriesList.FirstOrDefault(a => a.ID == oldTid);
                    SelectedTerritoryAddress.TerritoryID = value.ID;

                    // Apartment records carry their own TerritoryID, so each apartment of this
                    // address is moved along with it. Otherwise they would still be counted under
                    // the old territory.
                    foreach (var apt in appContext.TerritoryAddressApartments.Where(a => a.TerritoryAddressID == SelectedTerritoryAddress.ID))
                    {
                        apt.TerritoryID = value.ID;
                    }

                    // Both the territory the address left and the one it joined get a version
                    // update. Each one is flagged SendToApp only when UpdateTerritoryVersion
                    // returns true.
                    if (oldTerritory != null && appContext.UpdateTerritoryVersion(oldTerritory, 0))
                    {
                        oldTerritory.SendToApp = true;
                    }

                    if (appContext.UpdateTerritoryVersion(value, 0))
                    {
                        value.SendToApp = true;
                    }

                    RaisePropertyChanged(nameof(SelectedTerritoryAddressTerritory));
                }
            }
        }

        public int SelectedTerritoryAddressAddressTypeIndex
        {
            // Returns 0 when no address is selected.
            get => SelectedTerritoryAddress == null ? 0 : SelectedTerritoryAddress.AddressType;
            set
            {
                // Nothing runs when no address is selected or the chosen type equals the stored
                // one.
                if (SelectedTerritoryAddress != null && SelectedTerritoryAddress.AddressType != value)
                {
                    // Leaving the apartment type needs a confirmation
                    if (SelectedTerritoryAddress.AddressType != 1 || new NoticeDialog(appContext.ProgramUI.AreYouSure, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
                    {
                        // Delete
                        if (SelectedTerritoryAddress.HasApartments)
                        {
                            // ToList copies the matching apartments before any are deleted, so the
                            // loop does not run a live query over a collection that
                            // DeleteApartment changes.
                            foreach (var apt in appContext.TerritoryAddressApartments.Where(a => a.TerritoryAddressID == SelectedTerritoryAddress.ID).ToList())
                            {
                                appContext.DeleteApartment(apt.ID, false);
                            }
                        }

                        SelectedTerritoryAddress.AddressType = value;
                        // The publisher list and the territory are refreshed because the assignee
                        // source switches between the apartment and the address when HasApartments
                        // changes.
                        RaisePropertyChanged(nameof(TerritoryAddressPublishers));
                        RaisePropertyChanged(nameof(SelectedTerritoryAddressTerritory));
                    }

                    // This address type has no name, number or phone
                    if (SelectedTerritoryAddress.AddressType == 4)
                    {
                        // This test reads the type now stored on the address, not the requested
                        // value.
                        SelectedTerritoryAddress.Name = SelectedTerritoryAddress.Number = SelectedTerritoryAddress.Phone = string.Empty;
                    }

                    // Apt became "Not Started"
                    if (value == 1)
                    {
                        SelectedTerritoryAddress.Status = 0;
                    }

                    // These notices are raised on every change attempt. A bound selector therefore
                    // re-reads the stored type and status even if the confirmation was declined.
                    RaisePropertyChanged(nameof(SelectedTerritoryAddressAddressTypeIndex));
                    RaisePropertyChanged(nameof(SelectedTerritoryAddressStatusIndex));
                    RaisePropertyChanged(nameof(AddressCanHaveNumber));
                }
            }
        }

        /// <summary>
        /// Target territory for moving an address, kept in lastTerritory. It only notifies its own
        /// name and does not touch the address.
        /// </summary>
        public Territory SelectedTerritoryMoveAddressTerritory
        {
            get => lastTerritory;
            set
            {
                if (lastTerritory != value)
                {
                    lastTerritory = value;
                    RaisePropertyChanged(nameof(SelectedTerritoryMoveAddressTerritory));
                }
            }
        }

        /// <summary>
        /// With nothing selected this is true. Type 4 has no name, number or phone.
        /// </summary>
        public bool AddressCanHaveNumber => SelectedTerritoryAddress?.AddressType != 4;

        /// <summary>
        /// Index 0 means all types, and index n keeps addresses with AddressType n - 1. The
        /// filtered list is re-raised so the view asks for it again.
        /// </summary>
        public int SelectedTerritoryAddressTypeFilterIndex
        {
            get => addressTypeFilterIndex;
            set
            {
                if (addressTypeFilterIndex != value)
                {
                    addressTypeFilterIndex = value;
                    RaisePropertyChanged(nameof(SelectedTerritoryAddressTypeFilterIndex));
                    RaisePropertyChanged(nameof(TerritoryAddressesFiltered));
                }
            }
        }

        /// <summary>
        /// Stored in areaIndexCache. Index 0 means all statuses, and index n keeps Status n - 1;
        /// for example, index 2 keeps only status 1.
        /// </summary>
        public int SelectedTerritoryStatusTypeFilterIndex
        {
            get => areaIndexCache;
            set
            {
                if (areaIndexCache != value)
                {
                    areaIndexCache = value;
                    RaisePropertyChanged(nameof(SelectedTerritoryStatusTypeFilterIndex));
                    RaisePropertyChanged(nameof(TerritoryAddressesFiltered));
                }
            }
        }

        /// <summary>
        /// An empty list is returned when no territory is selected. Otherwise addresses of that
        /// territory pass both filters and are ordered by HelperMethods.OrderAddressesForTerritory
        /// using the CongregationTerritory settings. With type filter 0 and status filter 3, every
        /// type passes but only Status 2 does.
        /// </summary>
        public List<TerritoryAddress> TerritoryAddressesFiltered
        {
            get
            {
                if (SelectedTerritory == null)
                {
                    return new List<TerritoryAddress>();
                }
                else
                {
                    return HelperMethods.OrderAddressesForTerritory(appContext.TerritoryAddressesList.Where(a =>
                    {
                        if (a.TerritoryID == SelectedTerritory.ID)
                        {
                            if (SelectedTerritoryAddressTypeFilterIndex == 0 || SelectedTerritoryAddressTypeFilterIndex - 1 == a.AddressType)
                            {
                                if (SelectedTerritoryStatusTypeFilterIndex == 0 || SelectedTerritoryStatusTypeFilterIndex - 1 == a.Status)
                                {
                                    return true;
                                }
                            }
                        }

                        return false;
                    }), appContext.CongregationTerritory).ToList();
                }
            }
        }

        /// <summary>
        /// Unlike address selection, changing the apartment neither refreshes map state nor fires
        /// TerritoryAddressSelected. It only refreshes the apartment-bound fields and
        /// AddressCanHaveNumber.
        /// </summary>
        public TerritoryAddressApartment SelectedTerritoryAddressApartment
        {
            get => currentApartment;
            set
            {
                if (currentApartment != value)
                {
                    currentApartment = value;
                    RaisePropertyChanged(nameof(SelectedTerritoryAddressApartment));
                    RaisePropertyChanged(nameof(IsTerritoryAddressApartmentSelected));
                    RaisePropertyChanged(nameof(SelectedTerritoryAddressApartmentLanguageIndex));
                    RaisePropertyChanged(nameof(SelectedTerritoryAddressApartmentStatusIndex));
                    RaisePropertyChanged(nameof(AddressCanHaveNumber));
                }
            }
        }

        public bool IsTerritoryAddressApartmentSelected => SelectedTerritoryAddressApartment != null;

        /// <summary>
        /// Follows the same rules as the address status: -1 with no apartment, range and equality
        /// guards on set, and status 1 stamps DateLastHome and Date1 with today.
        /// </summary>
        public int SelectedTerritoryAddressApartmentStatusIndex
        {
            get => SelectedTerritoryAddressApartment?.Status ?? -1;
            set
            {
                if (SelectedTerritoryAddressApartment == null || value < 0 || value >= appContext.TerritoryAddressStatusTypes.Count || SelectedTerritoryAddressApartment.Status == value)
                {
                    return;
                }

                SelectedTerritoryAddressApartment.Status = value;

                if (value == 1)
                {
                    SelectedTerritoryAddressApartment.DateLastHome = SelectedTerritoryAddressApartment.Date1 = DateTime.Today;
                }

                RaisePropertyChanged(nameof(SelectedTerritoryAddressApartmentStatusIndex));
            }
        }

        // Add multiple apartments:
        public ObservableCollection<TerritoryAddressApartment> TerritoryAddressApartmentsToAdd
        {
            // The setter raises no change notice, so a bound view keeps the old collection until
            // it reads the property again.
            get => apartmentList;
            set => apartmentList = value;
        }

        /// <summary>
        /// Stored in apartmentRange with no change notice.
        /// </summary>
        public int SelectedTerritoryAddressApartmentRange
        {
            get => apartmentRange;
            set => apartmentRange = value;
        }

        #endregion

        public string SelectedTerritoryAddressesCount
        {
            get
            {
                if (SelectedTerritory == null)
                {
                    return string.Empty;
                }
                else
                {
                    // The ID is copied once so the two counting lambdas do not re-read
                    // SelectedTerritory for every element.
                    int tid = SelectedTerritory.ID;
                    int addressesCount = appContext.TerritoryAddressesList.Count(a => a.TerritoryID == tid);
                    int apartmentsCount = appContext.TerritoryAddressApartmentsList.Count(a => a.TerritoryID == tid);

                    // The total is addresses plus apartments, and the bracket appears only when
                    // apartments exist. For example, 10 addresses and 4 apartments give "14  (4 "
                    // followed by the Apartments label and ")", while 10 and 0 give "10".
                    if (apartmentsCount > 0)
                    {
                        return $"{addressesCount + apartmentsCount}  ({apartmentsCount} {appContext.ProgramUI.Apartments})";
                    }
                    else
                    {
                        return $"{addressesCount + apartmentsCount}";
                    }
                }
            }
        }

        public string SelectedTerritoryCompletedPercentage
        {
            get
            {
                if (SelectedTerritory != null)
                {
                    int percentage = HelperMethods.GetTerritoryCoveragePercent(appContext, SelectedTerritory.ID);
                    // A percentage of 0 or below shows an empty string instead of "0%", and so
                    // does having no selected territory.
                    if (percentage > 0)
                    {
                        return $"{percentage}%";
                    }
                }

                return string.Empty;
            }
        }

        #region Tertitory Conversion Vars
        /// <summary>
        /// These conversion values are plain stored fields. None of them raises change notices, so
        /// bound controls only pick up values set from code when they re-read them.
        /// </summary>
        public Territory NewConvertTerritory
        {
            get => moveTerritory;
            set => moveTerritory = value;
        }
        public TerritoryCategory NewConvertTerritoryCategory
        {
            get => newConvertTerritoryCategory;
            set => newConvertTerritoryCategory = value;
        }
        public TerritoryArea NewConvertTerritoryArea
        {
            get => moveArea;
            set => moveArea = value;
        }
        /// <summary>
        /// Phone wording is used only when NewConvertTerritory is set and its Type is Phone. A null
        /// territory or any other type gets the letter-writing title and label.
        /// </summary>
        public string NewConvertTerritoryTitle => NewConvertTerritory != null && NewConvertTerritory.Type == TerritoryTypes.Phone ? appContext.ProgramUI.NewPhoneWitnessingTerritory : appContext.ProgramUI.NewLetterWritingTerritory;
        public string NewConvertTerritoryTypeLabel => NewConvertTerritory != null && NewConvertTerritory.Type == TerritoryTypes.Phone ? appContext.ProgramUI.PhoneWitnessing : appContext.ProgramUI.LetterWriting;
        /// <summary>
        /// Stored in currentLabel and notifies only its own name.
        /// </summary>
        public TerritoryLabel SelectedTerritoryLabel
        {
            get => currentLabel;
            set
            {
                if (currentLabel != value)
                {
                    currentLabel = value;
                    RaisePropertyChanged(nameof(SelectedTerritoryLabel));
                }
            }
        }
        /// <summary>
        /// Seven ConvertType flags follow, all stored without change notices.
        /// </summary>
        public bool ConvertTypeAvailable
        {
            get => convertAvailable;
            set => convertAvailable = value;
        }
        public bool ConvertTypeAtHome
        {
            get => convertAtHome;
            set => convertAtHome = value;
        }
        public bool ConvertTypeNotHome
        {
            get => convertNotHome;
            set => convertNotHome = value;
        }
        public bool ConvertTypeDoNotCall
        {
            get => convertDoNotCall;
            set => convertDoNotCall = value;
        }
        public bool ConvertTypeCustom1
        {
            get => convertCustom1;
            set => convertCustom1 = value;
        }
        public bool ConvertTypeCustom2
        {
            get => convertCustom2;
            set => convertCustom2 = value;
        }
        public bool ConvertTypeCustom3
        {
            get => convertCustom3;
            set => convertCustom3 = value;
        }


        #endregion

        /// <summary>
        /// True only with a selected territory and the congregation territory setting
        /// EnableAddressLanguageNWScheduler turned on.
        /// </summary>
        public bool ShowAddressLanguage => SelectedTerritory != null && appContext.CongregationTerritory.EnableAddressLanguageNWScheduler;

        public int SelectedTerritoryAddressLanguageIndex
        {
            get
            {
                if (SelectedTerritoryAddress != null)
                {
                    // FindIndex gives -1 when the address's LanguageID is not in
                    // TerritoryAddressLanguages, and 0 is returned with no address.
                    return appContext.TerritoryAddressLanguages.FindIndex(a => a.ID == SelectedTerritoryAddress.LanguageID);
                }

                return 0;
            }
            set
            {
                if (SelectedTerritoryAddress != null)
                {
                    // An index outside the list makes ElementAtOrDefault return null, which stores
                    // LanguageID 0. For example, index 5 in a list of 3 languages clears the
                    // language to 0.
                    var nlang = appContext.TerritoryAddressLanguages.ElementAtOrDefault(value);
                    var valueID = nlang?.ID ?? 0;
                    if (valueID != SelectedTerritoryAddress.LanguageID)
                    {
                        SelectedTerritoryAddress.LanguageID = valueID;
                        RaisePropertyChanged(nameof(SelectedTerritoryAddressLanguageIndex));
                    }
                }
            }
        }

        public int SelectedTerritoryAddressApartmentLanguageIndex
        {
            get
            {
                if (SelectedTerritoryAddressApartment != null)
                {
                    // Matching goes through IsSelectedApartmentLanguage, and -1 means no match.
                    return appContext.TerritoryAddressLanguages.FindIndex(IsSelectedApartmentLanguage);
                }

                return 0;
            }
            set
            {
                if (SelectedTerritoryAddressApartment != null)
                {
                    // Uses the same out-of-range rule as the address language: a missing entry
                    // stores LanguageID 0.
                    var nlang = appContext.TerritoryAddressLanguages.ElementAtOrDefault(value);
                    var valueID = nlang?.ID ?? 0;
                    if (valueID != SelectedTerritoryAddressApartment.LanguageID)
                    {
                        SelectedTerritoryAddressApartment.LanguageID = valueID;
                        RaisePropertyChanged(nameof(SelectedTerritoryAddressApartmentLanguageIndex));
                    }
                }
            }
        }

        #region Default Territory Selected Assignment
        /// <summary>
        /// Backed by assignmentCount; it notifies only its own name.
        /// </summary>
        public int SelectedLanguageIndex
        {
            get => assignmentCount;
            set
            {
                if (assignmentCount != value)
                {
                    assignmentCount = value;
                    RaisePropertyChanged(nameof(SelectedLanguageIndex));
                }
            }
        }

        /// <summary>
        /// A new assignment raises only its own name and IsSelectedTerritoryAssigned. Other
        /// properties derived from it are refreshed only when raised elsewhere.
        /// </summary>
        public TerritoryAssignment DefaultTerritoryAssignment
        {
            get => currentAssignment;
            set
            {
                if (currentAssignment != value)
                {
                    currentAssignment = value;
                    RaisePropertyChanged(nameof(DefaultTerritoryAssignment));
                    RaisePropertyChanged(nameof(IsSelectedTerritoryAssigned));
                }
            }
        }

        /// <summary>
        /// Counts as assigned only when DateAssigned has a value, not merely when an assignment
        /// object exists.
        /// </summary>
        public bool IsSelectedTerritoryAssigned => DefaultTerritoryAssignment != null && DefaultTerritoryAssignment.DateAssigned.HasValue;

        /// <summary>
        /// An ID of 0 means no publisher, and a null assignment also reads as 0.
        /// </summary>
        public bool IsAssignToPersonSelected => (DefaultTerritoryAssignment?.AssignedPublisherID ?? 0) != 0;

        public bool HasSeletedOrAssignedPublisherOrFieldServiceGroup => (DefaultTerritoryAssignment?.AssignedPublisherID ?? 0) != 0 || (DefaultTerritoryAssignment?.AssignedFieldServiceGroupID ?? 0) != 0;

        /// <summary>
        /// An empty congregation ID means none, and a null assignment reads as empty.
        /// </summary>
        public bool IsAssignToNeighborCongregationSelected => (DefaultTerritoryAssignment?.AssignedPublicSpeakerCongregationID ?? string.Empty) != string.Empty;

        /// <summary>
        /// Fields are checked in order: publisher, then field service group, then congregation, and
        /// the first one set wins. For example, publisher 0 and group 7 return group 7's name. A
        /// lookup that finds nothing gives an empty string.
        /// </summary>
        public string SelectedTerritoryAssignToPersonGroupCongregation
        {
            get
            {
                if (DefaultTerritoryAssignment == null)
                {
                    return string.Empty;
                }

                if (DefaultTerritoryAssignment.AssignedPublisherID != 0)
                {
                    return appContext.PersonListAssignTerritory.FirstOrDefault(MatchesAssignedPublisher)?.DisplayName ?? string.Empty;
                }
                else if (DefaultTerritoryAssignment.AssignedFieldServiceGroupID != 0)
                {
                    return appContext.FieldServiceGroupsList.FirstOrDefault(a => a.ID == DefaultTerritoryAssignment.AssignedFieldServiceGroupID)?.Name ?? string.Empty;
                }
                else if (DefaultTerritoryAssignment.AssignedPublicSpeakerCongregationID != string.Empty)
                {
                    return appContext.PublicSpeakerCongregationsList.FirstOrDefault(a => a.ID == DefaultTerritoryAssignment.AssignedPublicSpeakerCongregationID)?.Name ?? string.Empty;
                }

                return string.Empty;
            }
        }

        #endregion

        #region RIGHT MENU

        /// <summary>
        /// The index is cast straight to AssigneeKinds. Both names are raised before
        /// FilterAssignToCandidates runs.
        /// </summary>
        public int SelectedTerritoryAssignToTypeIndex
        {
            get => assignToTypeIndex;
            set
            {
                if (assignToTypeIndex != value)
                {
                    assignToTypeIndex = value;
                    RaisePropertyChanged(nameof(SelectedTerritoryAssignToTypeIndex));
                    RaisePropertyChanged(nameof(SelectedTerritoryAssignToType));
                    FilterAssignToCandidates();
                }
            }
        }

        public AssigneeKinds SelectedTerritoryAssignToType => (AssigneeKinds)SelectedTerritoryAssignToTypeIndex;

        /// <summary>
        /// Every text change re-runs FilterAssignToCandidates, with no delay between keystrokes.
        /// </summary>
        public string TerritoryAssignToSearchText
        {
            get => assignSearchText;
            set
            {
                if (assignSearchText != value)
                {
                    assignSearchText = value;
                    RaisePropertyChanged(nameof(TerritoryAssignToSearchText));
                    FilterAssignToCandidates();
                }
            }
        }

        /// <summary>
        /// Candidate lists and their selections notify only when the reference changes. Refilling
        /// the same List object raises nothing.
        /// </summary>
        public List<Person> PublishersList
        {
            get => personList;
            set
            {
                if (personList != value)
                {
                    personList = value;
                    RaisePropertyChanged(nameof(PublishersList));
                }
            }
        }

        public Person SelectedPublisher
        {
            get => selectedPerson;
            set
            {
                if (selectedPerson != value)
                {
                    selectedPerson = value;
                    RaisePropertyChanged(nameof(SelectedPublisher));
                }
            }
        }

        public List<FieldServiceGroup> FieldServiceGroupsList
        {
            get => fieldServiceGroupList;
            set
            {
                if (fieldServiceGroupList != value)
                {
                    fieldServiceGroupList = value;
                    RaisePropertyChanged(nameof(FieldServiceGroupsList));
                }
            }
        }

        public FieldServiceGroup SelectedFieldServiceGroup
        {
            get => selectedFieldServiceGroup;
            set
            {
                if (selectedFieldServiceGroup != value)
                {
                    selectedFieldServiceGroup = value;
                    RaisePropertyChanged(nameof(SelectedFieldServiceGroup));
                }
            }
        }

        public List<PublicSpeakerCongregation> PublicSpeakerCongregationsList
        {
            get => publicSpeakerCongregations;
            set
            {
                if (publicSpeakerCongregations != value)
                {
                    publicSpeakerCongregations = value;
                    RaisePropertyChanged(nameof(PublicSpeakerCongregationsList));
                }
            }
        }

        public PublicSpeakerCongregation SelectedPublicSpeakerCongregation
        {
            get => selectedPublicSpeakerCongregation;
            set
            {
                if (selectedPublicSpeakerCongregation != value)
                {
                    selectedPublicSpeakerCongregation = value;
                    RaisePropertyChanged(nameof(SelectedPublicSpeakerCongregation));
                }
            }
        }

        /// <summary>
        /// This and ShowRemoveSelfAssign share the same preconditions and differ only in
        /// AllowSelfAssign, so at most one of them is true. Both are false with no assignment, when
        /// the app hides territories, or when AllowSelfAssignTerritoriesOption is 0.
        /// </summary>
        public bool ShowAllowSelfAssign => DefaultTerritoryAssignment != null && appContext.CongregationApp.AppShowTerritories && appContext.CongregationTerritory.AllowSelfAssignTerritoriesOption != 0 && !DefaultTerritoryAssignment.AllowSelfAssign;

        public bool ShowRemoveSelfAssign => DefaultTerritoryAssignment != null && appContext.CongregationApp.AppShowTerritories && appContext.CongregationTerritory.AllowSelfAssignTerritoriesOption != 0 && DefaultTerritoryAssignment.AllowSelfAssign;

        /// <summary>
        /// True only when an assignment exists and AllowSelfAssign is set on it.
        /// </summary>
        public bool SelectedTerritorySelfAssigned => DefaultTerritoryAssignment != null && DefaultTerritoryAssignment.AllowSelfAssign;

        public TerritoryNWPAppShowToOptions SelectedNWPAppShowTo
        {
            // Falls back to Congregation when there is no assignment. The setter does nothing in
            // that case and refreshes the two visibility flags that depend on it.
            get => DefaultTerritoryAssignment?.NWPAppShowTo ?? TerritoryNWPAppShowToOptions.Congregation;
            set
            {
                if (DefaultTerritoryAssignment != null && DefaultTerritoryAssignment.NWPAppShowTo != value)
                {
                    DefaultTerritoryAssignment.NWPAppShowTo = value;
                    RaisePropertyChanged(nameof(SelectedNWPAppShowTo));
                    RaisePropertyChanged(nameof(IsNWPAppShowToFieldServiceGroups));
                    RaisePropertyChanged(nameof(IsNWPAppShowToPersons));
                }
            }
        }

        public bool IsNWPAppShowToFieldServiceGroups => SelectedNWPAppShowTo == TerritoryNWPAppShowToOptions.FieldServiceGroup;

        public bool IsNWPAppShowToPersons => SelectedNWPAppShowTo == TerritoryNWPAppShowToOptions.Publisher;

        public ObservableCollection<FieldServiceGroup> SelectedShowToFieldServiceGroups
        {
            get
            {
                if (DefaultTerritoryAssignment == null)
                {
                    return new ObservableCollection<FieldServiceGroup>();
                }

                // A new collection is built on each read from FieldServiceGroups whose IDs appear
                // in ShowToFieldServiceGroupIDs, in FieldServiceGroups order. Editing the returned
                // collection does not change the assignment; only the setter stores IDs.
                return new ObservableCollection<FieldServiceGroup>(appContext.FieldServiceGroups.Where(a => DefaultTerritoryAssignment.ShowToFieldServiceGroupIDs.Contains(a.ID)));
            }
            set
            {
                if (DefaultTerritoryAssignment != null)
                {
                    // A null collection is stored as an empty ID list. The setter does nothing
                    // when there is no assignment.
                    DefaultTerritoryAssignment.ShowToFieldServiceGroupIDs = value?.Select(a => a.ID).ToList() ?? new List<int>();
                    RaisePropertyChanged(nameof(SelectedShowToFieldServiceGroups));
                }
            }
        }

        #endregion
    }
}
