/*
 * View model behind the persons screens. It keeps one selected person and exposes that person's
 * data, drawn from the shared NWSDataObject, for WPF binding: field service group, family,
 * emergency contacts, away periods, assignment histories and publisher reports for a chosen
 * service year. Assigning SelectedPerson runs RefreshPersonData. That re-raises the derived
 * properties, relocks the email field, resyncs the group index and family selection, rebuilds the
 * report list and recomputes totals and averages. Most commands require a selected person, a
 * program status other than Expired and edit access before they can run. Their Execute methods
 * confirm through modal dialogs owned by the main window and then write straight onto the selected
 * Person or through NWSDataObject add and delete calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MicroMvvm;
using NWS_Desktop.Models;
using System.Collections.ObjectModel;
using System.Windows;
using NWS_Desktop.Helpers;
using System.Diagnostics;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.OtherViews;
using NWS_Desktop.ViewModels.PersonsViewModels;
using System.Windows.Media;
using System.Windows.Controls;
using NWS_Desktop.DataConnection;
using System.Net.Mail;
using NWS_Desktop.Views.PersonsViews;
using NWS_Desktop.UI_Objects;

namespace NWS_Desktop.ViewModels.PersonsViewModels
{
    /// <summary>
    /// The same instance is passed as DataContext to every modal dialog it opens: history, away
    /// periods, the emergency contact picker and the last publisher record. Those dialogs therefore
    /// read and write the same selection properties as the main persons view, and anything they
    /// change is visible here once they close.
    /// </summary>
    class PersonsViewModel : ObservableObject
    {
        /// <summary>
        /// Source of every list, lookup, localized string, setting and add or delete call used
        /// below. It is assigned once in the constructor, before any property setter that reads it
        /// can run.
        /// </summary>
        private readonly NWSDataObject _nwsDataObject;

        private PersonPrintSections _selectedPersonView;
        private Person _selectedPerson;
        /// <summary>
        /// A position in FieldServiceGroupsListWithUnassigned, not a group ID.
        /// SetNewFieldServiceGroupID turns a changed index into the group ID written on the person,
        /// and SetSelectedFieldServiceGroup turns the person's group ID back into an index.
        /// </summary>
        private int _selectedFieldServiceGroupIndex;
        private Family _selectedFamily;
        private EmergencyContact _selectedEmergencyContact;
        private Person _selectedEmergencyContactPerson;
        private AwayPeriod _selectedAwayPeriod;
        private CLMAssignment _selectedCLMHistory;
        private HistoryItem _selectedPublicTalksHistory;
        private HistoryItem _selectedAssignmentHistory;
        private HistoryItem _selectedDutyHistory;
        /// <summary>
        /// Bound busy flag. GeolocateAddressExecute sets it before starting the forward geocoding
        /// query, and ProcessGeolocateAddressAsync clears it when the query result comes back.
        /// </summary>
        private bool _isProcessing = false;
        private PublisherReport _selectedLastPublisherReport;
        private PublisherReport _selectedPublisherReport;

        /// <summary>
        /// These four history lists stay empty until OpenHistoryExecute fills them. After that they
        /// are rebuilt only when the history dialog reopens or after a row is deleted, so they can
        /// lag behind changes made elsewhere.
        /// </summary>
        private List<CLMAssignment> _cLMAssignmentHistory = new List<CLMAssignment>();
        private List<HistoryItem> _publicTalksHistory = new List<HistoryItem>();
        private List<HistoryItem> _assignmentHistory = new List<HistoryItem>();
        private List<HistoryItem> _dutiesHistory = new List<HistoryItem>();

        /// <summary>
        /// Starts locked, and RefreshPersonData locks it again on every person change, so unlocking
        /// the first email address lasts only while the same person stays selected.
        /// </summary>
        private bool _email1Locked = true;

        private string _personSearchText = "";

        /// <summary>
        /// Service years run from 1 September to 31 August and carry the number of the calendar
        /// year they end in, as SetPublisherReports' date range shows. The constructor advances
        /// this default when the current month is October or later.
        /// </summary>
        private int _selectedServiceYear = DateTime.Now.Year;

        /// <summary>
        /// Divisor for the three Average strings. It starts at 1 and is overwritten by
        /// SetMonthsForAverage every time UpdateTotalsAverages runs.
        /// </summary>
        private int _monthsForAverage = 1;

        /// <summary>
        /// Reports of the selected person that fall inside SelectedServiceYear, ordered by date.
        /// SetPublisherReports replaces the whole collection instead of editing it in place.
        /// </summary>
        private ObservableCollection<PublisherReport> _personsPublisherReports = new ObservableCollection<PublisherReport>();

        /// <summary>
        /// Example: during September 2023 the service year stays 2023 (September 2022 to August
        /// 2023); from 1 October 2023 it becomes 2024.
        /// </summary>
        public PersonsViewModel(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;

            if (DateTime.Now.Month >= 10)
            {
                // Assigning through the property instead of the field runs SetPublisherReports and
                // UpdateTotalsAverages, which is why _nwsDataObject must be set first. No person
                // is selected yet, so the report collection ends up empty.
                SelectedServiceYear = DateTime.Now.Year + 1;
            }
        }

        /// <summary>
        /// The chosen section of the person view. It is only stored and announced here; nothing
        /// else in this view model reads it.
        /// </summary>
        public PersonPrintSections SelectedPersonView
        {
            get { return _selectedPersonView; }
            set
            {
                if (_selectedPersonView != value)
                {
                    _selectedPersonView = value;
                    RaisePropertyChanged("SelectedPersonView");
                }
            }
        }

        public Person SelectedPerson
        {
            get { return _selectedPerson; }
            set
            {
                if (_selectedPerson != value)
                {
                    _selectedPerson = value;
                    RaisePropertyChanged("SelectedPerson");
                    RaisePropertyChanged("IsSelectedPersonInactive");
                    // Every person-dependent value is re-announced and resynced here. Without this
                    // call the group index, family, reports and totals would keep showing the
                    // previous person's data.
                    RefreshPersonData();
                }
            }
        }

        /// <summary>
        /// True only for a person whose privilege is anything other than No and who is not active.
        /// This is the same test CanCopyToLastPublisherRecordExecute uses.
        /// </summary>
        public bool IsSelectedPersonInactive
        {
            get { return SelectedPerson != null && SelectedPerson.Privilege != Privilege.No && !SelectedPerson.Active; }
        }

        public int SelectedFieldServiceGroupIndex
        {
            get { return _selectedFieldServiceGroupIndex; }
            set
            {
                if (_selectedFieldServiceGroupIndex != value)
                {
                    // Runs before the field changes. Only its second argument, the new index, is
                    // used: it writes that group's ID onto the person. When the index comes from
                    // SetSelectedFieldServiceGroup, the ID already matches and nothing is written
                    // back.
                    SetNewFieldServiceGroupID(_selectedFieldServiceGroupIndex, value);
                    _selectedFieldServiceGroupIndex = value;
                    RaisePropertyChanged("SelectedFieldServiceGroupIndex");
                    RaisePropertyChanged("SelectedFieldServiceGroup");
                }
            }
        }

        public FieldServiceGroup SelectedFieldServiceGroup
        {
            get
            {
                // ElementAtOrDefault returns null both for an index of -1, which FindIndex yields
                // when the person's group is not listed, and for an index past the end of the
                // list.
                return _nwsDataObject.FieldServiceGroupsListWithUnassigned.ElementAtOrDefault(SelectedFieldServiceGroupIndex);
            }
        }

        public Family SelectedFamily
        {
            get { return _selectedFamily; }
            set
            {
                if (_selectedFamily != value)
                {
                    _selectedFamily = value;
                    RaisePropertyChanged("SelectedFamily");
                    // SetFamilyID copies the chosen family's ID onto the person, so choosing a
                    // family in the UI reassigns the person to it. Setting the selection to null
                    // leaves the person's FamilyID unchanged.
                    SetFamilyID();
                    RaisePropertyChanged("CanLinkAddressToFamily");
                    RaisePropertyChanged("SelectedPersonFamilyType");
                }
            }
        }

        public string SelectedPersonFamilyType
        {
            get
            {
                if (SelectedFamily == null)
                {
                    return "";
                }

                // FamilyType is used as a position in the localized FamilyTypes list. A value
                // outside that list's range returns null rather than throwing.
                return _nwsDataObject.ProgramUI.FamilyTypes.ElementAtOrDefault(SelectedFamily.FamilyType);
            }
        }

        public List<EmergencyContact> EmergencyContacts
        {
            // A fresh list is built on every read, filtered by PersonID and sorted by Order. Order
            // is therefore the only stored sequence, and the reorder commands take their positions
            // from this freshly sorted list.
            get { return (SelectedPerson == null) ? new List<EmergencyContact>() : _nwsDataObject.EmergencyContactsList.Where(x => x.PersonID == SelectedPerson.PersonID).OrderBy(x => x.Order).ToList(); }
        }

        public EmergencyContact SelectedEmergencyContact
        {
            get { return _selectedEmergencyContact; }
            set
            {
                if (_selectedEmergencyContact != value)
                {
                    _selectedEmergencyContact = value;
                    RaisePropertyChanged("SelectedEmergencyContact");
                    RaisePropertyChanged("SelectedEmergencyContactCongregationPerson");
                    RaisePropertyChanged("LinkedPersonSelected");
                    RaisePropertyChanged("IsSelectedEmergencyContact");
                    RaisePropertyChanged("LinkedPersonSelected");
                    RaisePropertyChanged("PersonNeedsLinking");
                }
            }
        }

        public bool LinkedPersonSelected
        {
            // The contact must be flagged as a congregation person and its CongregationPersonID
            // must be found in PersonsListHere. A flagged contact whose ID is 0 or missing from
            // that list gives false here, which makes PersonNeedsLinking true.
            get { return SelectedEmergencyContact != null && SelectedEmergencyContact.CongregationPerson && _nwsDataObject.PersonsListHere.Any(x => x.PersonID == SelectedEmergencyContact.CongregationPersonID); }
        }

        public bool PersonNeedsLinking
        {
            // True exactly for flagged contacts that have no matching person. This drives whether
            // the link prompt is shown.
            get { return SelectedEmergencyContact != null && SelectedEmergencyContact.CongregationPerson && !LinkedPersonSelected; }
        }

        public Person SelectedEmergencyContactPerson
        {
            get { return _selectedEmergencyContactPerson; }
            set
            {
                if (_selectedEmergencyContactPerson != value)
                {
                    _selectedEmergencyContactPerson = value;
                    RaisePropertyChanged("SelectedEmergencyContactPerson");
                }
            }
        }

        public bool SelectedEmergencyContactCongregationPerson
        {
            get { return SelectedEmergencyContact != null && SelectedEmergencyContact.CongregationPerson; }
            set
            {
                if (SelectedEmergencyContact != null && SelectedEmergencyContact.CongregationPerson != value)
                {
                    // Writes the flag straight onto the contact object. It does not touch
                    // CongregationPersonID, so an existing link ID survives being switched off and
                    // on again.
                    SelectedEmergencyContact.CongregationPerson = value;
                    RaisePropertyChanged("SelectedEmergencyContactCongregationPerson");
                    RaisePropertyChanged("LinkedPersonSelected");
                    RaisePropertyChanged("PersonNeedsLinking");
                }
            }
        }

        public List<AwayPeriod> SelectedPersonAwayPeriods
        {
            get
            {
                if (SelectedPerson == null)
                {
                    // Returns null rather than an empty list when no person is selected, unlike
                    // EmergencyContacts, which returns an empty list in that case.
                    return null;
                }

                // Away periods are matched on the person's ID, while emergency contacts, reports
                // and assignments are matched on PersonID.
                return _nwsDataObject.AwayPeriodsList.Where(x => x.PersonID == SelectedPerson.ID).OrderBy(x => x.FromDate).ToList();
            }
        }

        public AwayPeriod SelectedAwayPeriod
        {
            get { return _selectedAwayPeriod; }
            set
            {
                if (_selectedAwayPeriod != value)
                {
                    _selectedAwayPeriod = value;
                    RaisePropertyChanged("SelectedAwayPeriod");
                    RaisePropertyChanged("IsAwayPeriodSelected");
                }
            }
        }

        public bool IsAwayPeriodSelected
        {
            get { return (SelectedAwayPeriod != null); }
        }

        public List<CLMAssignment> CLMAssignmentHistory
        {
            get { return _cLMAssignmentHistory; }
            set
            {
                // The comparison is by reference, so assigning a newly built list always raises a
                // change notification, even when its contents equal the old list.
                if (_cLMAssignmentHistory != value)
                {
                    _cLMAssignmentHistory = value;
                    RaisePropertyChanged("CLMAssignmentHistory");
                }
            }
        }

        public CLMAssignment SelectedCLMHistory
        {
            get { return _selectedCLMHistory; }
            set
            {
                if (_selectedCLMHistory != value)
                {
                    _selectedCLMHistory = value;
                    RaisePropertyChanged("SelectedCLMHistory");
                }
            }
        }

        public List<HistoryItem> PublicTalksHistory
        {
            get { return _publicTalksHistory; }
            set
            {
                if (_publicTalksHistory != value)
                {
                    _publicTalksHistory = value;
                    RaisePropertyChanged("PublicTalksHistory");
                }
            }
        }

        public HistoryItem SelectedPublicTalksHistory
        {
            get { return _selectedPublicTalksHistory; }
            set
            {
                if (_selectedPublicTalksHistory != value)
                {
                    _selectedPublicTalksHistory = value;
                    RaisePropertyChanged("SelectedPublicTalksHistory");
                }
            }
        }

        public List<HistoryItem> AssignmentHistory
        {
            get { return _assignmentHistory; }
            set
            {
                if (_assignmentHistory != value)
                {
                    _assignmentHistory = value;
                    RaisePropertyChanged("AssignmentHistory");
                }
            }
        }

        public HistoryItem SelectedAssignmentHistory
        {
            get { return _selectedAssignmentHistory; }
            set
            {
                if (_selectedAssignmentHistory != value)
                {
                    _selectedAssignmentHistory = value;
                    RaisePropertyChanged("SelectedAssignmentHistory");
                }
            }
        }

        public List<HistoryItem> DutiesHistory
        {
            get { return _dutiesHistory; }
            set
            {
                if (_dutiesHistory != value)
                {
                    _dutiesHistory = value;
                    RaisePropertyChanged("DutiesHistory");
                }
            }
        }

        public HistoryItem SelectedDutyHistory
        {
            get { return _selectedDutyHistory; }
            set
            {
                if (_selectedDutyHistory != value)
                {
                    _selectedDutyHistory = value;
                    RaisePropertyChanged("SelectedDutyHistory");
                }
            }
        }

        public bool Email1Locked
        {
            get { return _email1Locked; }
            set
            {
                if (_email1Locked != value)
                {
                    _email1Locked = value;
                    RaisePropertyChanged("Email1Locked");
                    RaisePropertyChanged("CanEditEmail1");
                    RaisePropertyChanged("ShowUnlock");
                    RaisePropertyChanged("ShowLock");
                }
            }
        }

        public bool CanEditEmail1
        {
            // Editing is allowed when the person is not in SharedPersons, or when the person is
            // shared and the field has been unlocked through UnlockEmail1. With no person selected
            // it is always false.
            get { return SelectedPerson != null && (!_nwsDataObject.SharedPersons.Any(x => x.ID == SelectedPerson.PersonID) || !Email1Locked); }
        }

        public bool ShowUnlock
        {
            // Both buttons appear only for shared persons: Unlock while the field is locked, Lock
            // while it is unlocked. For persons who are not shared, neither is shown.
            get { return SelectedPerson != null && _nwsDataObject.SharedPersons.Any(x => x.ID == SelectedPerson.PersonID && Email1Locked); }
        }

        public bool ShowLock
        {
            get { return SelectedPerson != null && _nwsDataObject.SharedPersons.Any(x => x.ID == SelectedPerson.PersonID && !Email1Locked); }
        }

        public bool CanLinkAddressToFamily
        {
            // Only a non-head member of a real family (FamilyID greater than 0) can take over an
            // address through the family link.
            get { return SelectedPerson != null && !SelectedPerson.FamilyHead && SelectedPerson.FamilyID > 0; }
        }

        public string LinkedFamilyHeadAddress
        {
            // Re-raised by RefreshPersonData, so the displayed address follows both person changes
            // and changes to the link flag.
            get { return _nwsDataObject.GetPersonAddress(SelectedPerson); }
        }

        public bool SelectedPersonLinkAddressToFamily
        {
            get { return SelectedPerson != null && SelectedPerson.LinkAddressToFamily; }
            set
            {
                if (SelectedPerson != null && SelectedPerson.LinkAddressToFamily != value)
                {
                    SelectedPerson.LinkAddressToFamily = value;
                    // Turning the link on blanks the person's own address. Turning it back off
                    // does not restore the old text.
                    if (value)
                    {
                        SelectedPerson.Address = "";
                    }
                    // A full refresh re-announces SelectedPersonLinkAddressToFamily,
                    // CanLinkAddressToFamily and LinkedFamilyHeadAddress. It also relocks the
                    // email field.
                    RefreshPersonData();
                }
            }
        }

        public bool CanSetMoved
        {
            // Depends only on person-information edit access. Program status is not checked here,
            // unlike the other edit guards.
            get { return _nwsDataObject.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit; }
        }

        public bool IsProcessing
        {
            get { return _isProcessing; }
            set
            {
                if (_isProcessing != value)
                {
                    _isProcessing = value;
                    RaisePropertyChanged("IsProcessing");
                }
            }
        }

        public DateTime? SelectedPersonDateFirstStartedPreaching
        {
            get
            {
                return SelectedPerson?.DateOfFirstMonth;
            }
            set
            {
                if (SelectedPerson != null && SelectedPerson.DateOfFirstMonth != value)
                {
                    // A first-preaching date later than the baptism date is refused with a
                    // warning. Example: baptism 1 May 2020 and an entered date of 1 January 2021
                    // shows the warning and leaves the stored date unchanged. A null value is
                    // always accepted.
                    if (value.HasValue && SelectedPerson.DateOfBaptism.HasValue && value.Value > SelectedPerson.DateOfBaptism.Value)
                    {
                        new CustomWarningInformationView(_nwsDataObject.ProgramUI.WarningDateFirstStartedPreachingBeforeDateImmersed)
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        }.ShowDialog();
                    }
                    else
                    {
                        SelectedPerson.DateOfFirstMonth = value;
                    }
                    // Raised on both paths, so after a refusal the bound control reads back and
                    // shows the date that is still stored.
                    RaisePropertyChanged("SelectedPersonDateFirstStartedPreaching");
                }
            }
        }

        public PioneerStatusTypes SelectedPersonPioneerStatus
        {
            get
            {
                return SelectedPerson?.PioneerStatus ?? PioneerStatusTypes.No;
            }
            set
            {
                if (SelectedPerson != null && SelectedPerson.PioneerStatus != value)
                {
                    SelectedPerson.PioneerStatus = value;
                    // Reports dated on or after the first day of the current month get AP set to
                    // whether the new status is AuxiliaryPioneer. Example: a change made on 17
                    // March updates the March report and any later ones; February and earlier keep
                    // their flag.
                    if (value == PioneerStatusTypes.AuxiliaryPioneer)
                    {
                        foreach (var item in _nwsDataObject.PublisherReportsList.Where(x => x.Date >= new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1) && x.PersonID == SelectedPerson.PersonID))
                        {
                            item.AP = true;
                        }
                    }
                    else
                    {
                        foreach (var item in _nwsDataObject.PublisherReportsList.Where(x => x.Date >= new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1) && x.PersonID == SelectedPerson.PersonID))
                        {
                            item.AP = false;
                        }
                    }
                    RaisePropertyChanged("SelectedPersonPioneerStatus");
                }
            }
        }

        public bool SelectedPersonRemoved
        {
            get { return SelectedPerson != null && SelectedPerson.Removed; }
            set
            {
                if (SelectedPerson != null && SelectedPerson.Removed != value)
                {
                    // Marking a person removed goes through SetRemoved, which asks for
                    // confirmation first. Clearing the flag only resets Removed; the roles,
                    // privilege and status that SetRemoved changed are not restored.
                    if (value)
                    {
                        SetRemoved();
                    }
                    else
                    {
                        SelectedPerson.Removed = value;
                    }
                    // Raised even when the SetRemoved confirmation is declined, so a checkbox that
                    // was ticked snaps back to the unchanged Removed value.
                    RaisePropertyChanged("SelectedPersonRemoved");
                }
            }
        }

        public bool SelectedPersonMoved
        {
            get { return SelectedPerson != null && SelectedPerson.Moved; }
            set
            {
                if (SelectedPerson != null && SelectedPerson.Moved != value)
                {
                    if (value)
                    {
                        ProcessPersonMoved();
                    }
                    else
                    {
                        SelectedPerson.Moved = value;
                        // Clearing Moved also resets ExpiryDate to DateTime.MinValue, replacing
                        // the six-month expiry that ProcessPersonMoved sets.
                        SelectedPerson.ExpiryDate = DateTime.MinValue;
                    }
                    RaisePropertyChanged("SelectedPersonMoved");
                }
            }
        }

        public bool SelectedPersonDisableAppAccess
        {
            get { return SelectedPerson != null && SelectedPerson.DisableNWPAppAccess; }
            set
            {
                if (SelectedPerson != null && SelectedPerson.DisableNWPAppAccess != value)
                {
                    // The true path hands off to SetDisableAppAccess and returns before this
                    // setter raises its own notification. The flag changes only if that dialog is
                    // confirmed.
                    if (value)
                    {
                        SetDisableAppAccess();
                        return;
                    }
                    SelectedPerson.DisableNWPAppAccess = value;
                    RaisePropertyChanged("SelectedPersonDisableAppAccess");
                }
            }
        }

        public bool SelectedPersonRemovePersonInformationFromApp
        {
            get { return SelectedPerson != null && SelectedPerson.RemovePersonalInformationFromApp; }
            set
            {
                if (SelectedPerson != null && (SelectedPerson.RemovePersonalInformationFromApp != value))
                {
                    // Same pattern as app access: setting the flag waits for confirmation in
                    // SetRemovePersonalInformationFromApp, while clearing it applies at once.
                    if (value)
                    {
                        SetRemovePersonalInformationFromApp();
                        return;
                    }
                    SelectedPerson.RemovePersonalInformationFromApp = value;
                    RaisePropertyChanged("SelectedPersonRemovePersonInformationFromApp");
                }
            }
        }

        public bool SelectedPersonUseForPublicTalksLocal
        {
            get { return SelectedPerson != null && SelectedPerson.UseForPublicTalksLocal; }
            set
            {
                if (SelectedPerson != null && SelectedPerson.UseForPublicTalksLocal != value)
                {
                    // Switching local public talks off is blocked while the person has any
                    // LocalPublicTalk assignment dated now or later. Switching it on is never
                    // blocked.
                    if (!value && _nwsDataObject.AssignmentsList.Any(x => x.UserID == SelectedPerson.PersonID && x.Date >= DateTime.Now && x.Type == AssignmentTypes.LocalPublicTalk))
                    {
                        new CustomWarningInformationView(_nwsDataObject.ProgramUI.WarningPersonHasFuturePublicTalks)
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        }.ShowDialog();
                        return;
                    }
                    SelectedPerson.UseForPublicTalksLocal = value;
                    RaisePropertyChanged("SelectedPersonUseForPublicTalksLocal");
                }
            }
        }

        public bool SelectedPersonUseForPublicTalksAway
        {
            get { return SelectedPerson != null && SelectedPerson.UseForPublicTalksAway; }
            set
            {
                if (SelectedPerson != null && SelectedPerson.UseForPublicTalksAway != value)
                {
                    // The away-talk setting has the same rule, checked against future
                    // AwayPublicTalk assignments instead.
                    if (!value && _nwsDataObject.AssignmentsList.Any(x => x.UserID == SelectedPerson.PersonID && x.Date >= DateTime.Now && x.Type == AssignmentTypes.AwayPublicTalk))
                    {
                        new CustomWarningInformationView(_nwsDataObject.ProgramUI.WarningPersonHasFuturePublicTalks)
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        }.ShowDialog();
                        return;
                    }
                    SelectedPerson.UseForPublicTalksAway = value;
                    RaisePropertyChanged("SelectedPersonUseForPublicTalksAway");
                }
            }
        }

        public string PersonSearchText
        {
            get { return _personSearchText; }
            set
            {
                if (_personSearchText != value)
                {
                    _personSearchText = value;
                    RaisePropertyChanged("PersonSearchText");
                    RaisePropertyChanged("PersonsFilteredBySearch");
                }
            }
        }

        public List<Person> PersonsFilteredBySearch
        {
            get
            {
                // With empty search text the data object's own list is returned as it is, not a
                // filtered copy.
                if (PersonSearchText == "")
                {
                    return _nwsDataObject.PersonsListHere;
                }
                // The match is a case-insensitive substring test against first name, last name or
                // display name. Example: "an" matches a first name "Daniel". Both sides are
                // upper-cased with the current culture.
                return _nwsDataObject.PersonsListHere.Where(x => x.FirstName.ToUpper().Contains(PersonSearchText.ToUpper()) || x.LastName.ToUpper().Contains(PersonSearchText.ToUpper()) || x.DisplayName.ToUpper().Contains(PersonSearchText.ToUpper())).ToList();
            }
        }

        public PublisherReport SelectedLastPublisherReport
        {
            get { return _selectedLastPublisherReport; }
            set
            {
                if (_selectedLastPublisherReport != value)
                {
                    _selectedLastPublisherReport = value;
                    RaisePropertyChanged("SelectedLastPublisherReport");
                }
            }
        }

        public PublisherReport SelectedPublisherReport
        {
            get { return _selectedPublisherReport; }
            set
            {
                if (_selectedPublisherReport != value)
                {
                    _selectedPublisherReport = value;
                    RaisePropertyChanged("SelectedPublisherReport");
                    RaisePropertyChanged("IsSelectedPublisherReport");
                    // Changing the selected report row also recomputes MonthsForAverage and
                    // re-announces the totals and averages, so the sums pick up edits made to
                    // report rows since the last recompute.
                    UpdateTotalsAverages();
                }
            }
        }

        public int SelectedServiceYear
        {
            get { return _selectedServiceYear; }
            set
            {
                if(_selectedServiceYear != value)
                {
                    _selectedServiceYear = value;
                    RaisePropertyChanged("SelectedServiceYear");
                    // The order matters. The totals sum PersonsPublisherReports, so the collection
                    // must be rebuilt for the new year before UpdateTotalsAverages runs.
                    SetPublisherReports();
                    UpdateTotalsAverages();
                }
            }
        }

        public int MonthsForAverage
        {
            get { return _monthsForAverage; }
            set
            {
                if (_monthsForAverage != value)
                {
                    _monthsForAverage = value;
                    RaisePropertyChanged("MonthsForAverage");
                }
            }
        }

        public ObservableCollection<PublisherReport> PersonsPublisherReports
        {
            get { return _personsPublisherReports; }
            set
            {
                if (_personsPublisherReports != value)
                {
                    _personsPublisherReports = value;
                    RaisePropertyChanged("PersonsPublisherReports");
                }
            }
        }

        public float TotalHours
        {
            get
            {
                if (PersonsPublisherReports == null)
                {
                    return 0;
                }
                // Months with no value count as 0. Example: hours of 10, null and 5.5 give 15.5. A
                // null collection also gives 0.
                return PersonsPublisherReports.Sum(x => (x.Hours == null) ? 0 : x.Hours.Value);
            }
        }

        public int TotalBibleStudies
        {
            get
            {
                if (PersonsPublisherReports == null)
                {
                    return 0;
                }
                return PersonsPublisherReports.Sum(x => (x.BibleStudies == null) ? 0 : x.BibleStudies.Value);
            }
        }

        public int TotalCredit
        {
            get
            {
                if (PersonsPublisherReports == null)
                {
                    return 0;
                }
                return PersonsPublisherReports.Sum(x => (x.Credit == null) ? 0 : x.Credit.Value);
            }
        }

        public string AverageHours
        {
            get
            {
                // Example: 15.5 hours over 3 months gives 5.1666…, which the "0.0" format rounds
                // to "5.2". The decimal separator follows the current culture.
                return ((float)this.TotalHours / (float)this.MonthsForAverage).ToString("0.0");
            }
        }

        public string AverageBibleStudies
        {
            get
            {
                return ((float)this.TotalBibleStudies / (float)this.MonthsForAverage).ToString("0.0");
            }
        }

        public string AverageCredit
        {
            get
            {
                return ((float)this.TotalCredit / (float)this.MonthsForAverage).ToString("0.0");
            }
        }

        public void SetMonthsForAverage()
        {
            // The month count runs from the start of the service year, or from the person's first
            // month if later, up to the current month. The current month itself is not counted.
            // Only the year and month of each end point matter.
            var toDate = DateTime.Now;
            // Once 1 September of the selected year has passed, the service year is over and the
            // end point is capped at that date, giving a full twelve months.
            if (DateTime.Now >= new DateTime(SelectedServiceYear, 9, 1))
            {
                toDate = new DateTime(SelectedServiceYear, 9, 1);
            }

            // Example: for service year 2024 the start point is 1 September 2023.
            var fromDate = new DateTime(SelectedServiceYear - 1, 9, 1);

            if (SelectedPerson != null)
            {
                if (SelectedPerson.DateOfFirstMonth.HasValue)
                {
                    // A person who started preaching inside the service year is averaged only over
                    // the months since then. The first-month date is normalised to the 1st before
                    // comparing.
                    if (new DateTime(SelectedPerson.DateOfFirstMonth.Value.Year, SelectedPerson.DateOfFirstMonth.Value.Month, 1) > fromDate)
                    {
                        fromDate = new DateTime(SelectedPerson.DateOfFirstMonth.Value.Year, SelectedPerson.DateOfFirstMonth.Value.Month, 1);
                    }
                }
            }

            // Example: year 2024 on 15 January 2024 gives (2024−2023)×12 + 1 − 9 = 4 (September to
            // December). With a first month of March 2024, checked after 1 September 2024, it
            // gives 6 (March to August).
            this.MonthsForAverage = ((toDate.Year - fromDate.Year) * 12) + toDate.Month - fromDate.Month;
        }

        public bool CanAddPerson
        {
            // New persons need a program status other than Expired and person-information edit
            // access.
            get { return _nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit; }
        }

        public bool IsPersonSelected
        {
            get { return (SelectedPerson != null); }
        }

        public bool IsSelectedEmergencyContact
        {
            get { return (SelectedEmergencyContact != null); }
        }

        public bool IsEditOthers
        {
            // False for the person whose PersonID equals Settings.SharedPersonID and when no
            // person is selected; true for everyone else.
            get { return SelectedPerson != null && !(_nwsDataObject.Settings.SharedPersonID == SelectedPerson.PersonID); }
        }

        public Brush IsAwayColor
        {
            get
            {
                // Black is returned both when no person is selected and when IsAway reports the
                // person away at the current moment. Red is returned in every other case.
                if (SelectedPerson == null || _nwsDataObject.IsAway(SelectedPerson.ID, DateTime.Now))
                {
                    return Brushes.Black;
                }
                return Brushes.Red;
            }
        }

        public string SelectedPersonActiveText
        {
            get
            {
                if (SelectedPerson != null)
                {
                    // Precedence: privilege No gives empty text, then inactive, then irregular,
                    // then active. An inactive irregular person therefore shows Inactive.
                    if (SelectedPerson.Privilege == Privilege.No)
                    {
                        return "";
                    }
                    else if (!SelectedPerson.Active)
                    {
                        return _nwsDataObject.ProgramUI.Inactive;
                    }
                    else if (!SelectedPerson.Regular)
                    {
                        return _nwsDataObject.ProgramUI.Irregular;
                    }
                    else
                    {
                        return _nwsDataObject.ProgramUI.Active;
                    }
                }
                return "";
            }
        }

        public Brush SelectedPersonActiveColor
        {
            get
            {
                if (SelectedPerson != null)
                {
                    // Unlike the text, the colour ignores privilege. A person with privilege No
                    // who is inactive shows red beside empty text, and no selection gives dark
                    // green.
                    if (!SelectedPerson.Active)
                    {
                        return Brushes.Red;
                    }
                    else if (!SelectedPerson.Regular)
                    {
                        return Brushes.DarkOrange;
                    }
                    else
                    {
                        return Brushes.DarkGreen;
                    }
                }
                return Brushes.DarkGreen;
            }
        }

        public bool IsSelectedPublisherReport
        {
            get { return SelectedPublisherReport != null; }
        }

        public ICommand AddPerson
        {
            // Each read of a command property creates a new RelayCommand wrapping the Execute and
            // CanExecute methods below. The same pattern is used for every command in this class.
            get { return new RelayCommand(() => AddPersonExecute(), () => CanAddPersonExecute()); }
        }

        private bool CanAddPersonExecute()
        {
            return CanAddPerson;
        }

        public void AddPersonExecute()
        {
            // The person count is checked against two limits. Individual and CongregationSilver
            // are first held to the lower constant, and then every status, those two included, is
            // held to MAX_PERSONS_CONGREGATION_GOLD.
            switch (_nwsDataObject.RegistrationProcessor.ProgramStatus)
            {
                case ProgramStatusTypes.Individual:
                case ProgramStatusTypes.CongregationSilver:
                    if (_nwsDataObject.PersonsCount >= ProgramConstants.MAX_PERSONS_INDIVIDUAL_CONGREGATION_SILVER)
                    {
                        new CustomMessageInformationSmallView(_nwsDataObject.ProgramUI.FeatureExceeded250Persons)
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        }.ShowDialog();
                        return;
                    }
                    break;
            }

            if (_nwsDataObject.PersonsCount >= ProgramConstants.MAX_PERSONS_CONGREGATION_GOLD)
            {
                new CustomMessageInformationSmallView(_nwsDataObject.ProgramUI.FeatureExceeded350Persons)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog();
                return;
            }

            // A new person gets the next PersonID, a random app PIN and the female gender default.
            // Every other field keeps its type default until it is edited.
            var newCongregationPerson = new Person
            {
                CongregationID = _nwsDataObject.Congregation.ID,
                PersonID = _nwsDataObject.PersonsNextID(),
                AppPIN = HelperMethods.GenerateRandomNumber(),
                Gender = Gender.Female,
            };
            // The person is added to the data object before being selected, so RefreshPersonData
            // runs against a person who already exists in the shared lists. The data object's
            // SelectedGroupIndex is reset to 0 in between.
            _nwsDataObject.AddUpdatePerson(newCongregationPerson, false);
            _nwsDataObject.SelectedGroupIndex = 0;
            SelectedPerson = newCongregationPerson;
        }

        public ICommand DeletePerson
        {
            get { return new RelayCommand(() => DeletePersonExecute(), () => CanDeletePersonExecute()); }
        }

        private bool CanDeletePersonExecute()
        {
            // Guards deletion: a selected person other than the one whose PersonID is
            // Settings.SharedPersonID, a program status other than Expired, and person-information
            // edit access.
            return SelectedPerson != null && SelectedPerson.PersonID != _nwsDataObject.Settings.SharedPersonID && _nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit;
        }

        private void DeletePersonExecute()
        {
            //Check for public talks...
            {
                // Both queries are lazy. Count() and the foreach each run the filter again against
                // AssignmentsList.
                var assignments = _nwsDataObject.AssignmentsList.Where(x => x.UserID == SelectedPerson.PersonID && x.Date >= DateTime.Now && x.Type == AssignmentTypes.LocalPublicTalk);
                var awayPublicTalks = _nwsDataObject.AssignmentsList.Where(x => x.UserID == SelectedPerson.PersonID && x.Date >= DateTime.Now && x.Type == AssignmentTypes.AwayPublicTalk);

                if (assignments.Count() > 0)
                {
                    string dates = "";
                    foreach (var ass in assignments)
                    {
                        // The dates are joined into one text with ", " after each entry, including
                        // the last, and shown below the warning.
                        dates += ass.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + ", ";
                    }

                    new CustomWarningInformationView(_nwsDataObject.ProgramUI.WarningPersonHasFuturePublicTalks + Environment.NewLine + Environment.NewLine + dates)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    }.ShowDialog();
                    return;
                }
                else if (awayPublicTalks.Count() > 0)
                {
                    string dates = "";
                    foreach (var ass in awayPublicTalks)
                    {
                        dates += ass.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + ", ";
                    }

                    new CustomWarningInformationView(_nwsDataObject.ProgramUI.WarningPersonHasFuturePublicTalks + Environment.NewLine + Environment.NewLine + dates)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    }.ShowDialog();
                    return;
                }
            }

            //Check for territory assignments...
            {
                // An open territory assignment is one belonging to this publisher that has been
                // assigned and not completed. Unlike future talks, these only ask for confirmation
                // and do not block.
                var assignments = _nwsDataObject.TerritoryAssignmentsList.Where(x =>
                {
                    if (x.PublisherID == SelectedPerson.PersonID)
                    {
                        if (x.DateAssigned != null)
                        {
                            return x.DateCompleted == null;
                        }
                    }
                    return false;
                });

                if (assignments.Count() > 0)
                {
                    string territories = "";
                    foreach (var terr in assignments)
                    {
                        territories += (_nwsDataObject.GetTerritoryCodeAndName(terr.TerritoryID) + " " + terr.DateAssigned.Value.ToString(_nwsDataObject.Settings.ShortDateFormat) + ", ");
                    }

                    var res = new CustomWarningMediumView(_nwsDataObject.ProgramUI.WarningPersonHasCurrentTerritoryAssignments, territories, _nwsDataObject.ProgramUI.AreYouSure)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    }.ShowDialog();
                    if (res != true)
                    {
                        return;
                    }
                }
            }

            //Let them know the data will be deleted...
            bool? result2 = new CustomWarningSmallView(_nwsDataObject.ProgramUI.WarningPermanentlyDeleteData, _nwsDataObject.ProgramUI.AreYouAbsolutelySure)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();
            if (result2 == true)
            {
                // The delete call receives the person's ID, not PersonID, plus true as its second
                // argument. This runs only after the final permanent-deletion confirmation returns
                // true.
                _nwsDataObject.DeletePerson(SelectedPerson.ID, true);
            }
        }

        public ICommand NavigateAddress
        {
            get { return new RelayCommand(() => NavigateAddressExecute(), () => CanNavigateAddressExecute()); }
        }

        private bool CanNavigateAddressExecute()
        {
            return SelectedPerson != null;
        }

        private void NavigateAddressExecute()
        {
            // Escaping order matters. "+" is encoded first so the "+" signs later inserted for
            // line breaks and spaces survive. Example: "12/3 Main St" becomes "12%2F3+Main+St".
            string myAddress = _nwsDataObject.GetPersonAddress(SelectedPerson).Replace("+", "%2B").Replace(Environment.NewLine, "+").Replace(" ", "+").Replace("/", "%2F");
            if (SelectedPerson.HasAddressCoordinates)
            {
                // Stored coordinates take priority over the address text. Commas are swapped for
                // dots so cultures with a decimal comma still produce a valid coordinate pair; for
                // example, "51,5" becomes "51.5".
                myAddress = SelectedPerson.AddressLatitude.ToString().Replace(",", ".") + "," + SelectedPerson.AddressLongitude.ToString().Replace(",", ".");
            }
            var url = "https://www.google.com/maps/search/" + myAddress;
            try
            {
                // Opening the URL goes through the shell so the default browser handles it. If
                // that throws, explorer.exe is asked to open the URL instead.
                Process.Start(url);
            }
            catch (Exception)
            {
                try
                {
                    Process.Start("explorer.exe", url);
                }
                catch (Exception)
                {
                    // When both launches fail, an error dialog with steps for setting a default
                    // browser is shown on the UI thread through the dispatcher.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        new CustomErrorSmallView(_nwsDataObject.ProgramUI.ComputerCannotOpenLink + Environment.NewLine + "1) Click Start > Settings > Apps > Default apps" + Environment.NewLine + "2) Under Web browser, change to Google Chrome or Microsoft Edge", "")
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        }.ShowDialog();
                    });
                }
            }
        }

        public ICommand GeolocateAddress
        {
            get { return new RelayCommand(() => GeolocateAddressExecute(), () => CanGeolocateAddressExecute()); }
        }

        private bool CanGeolocateAddressExecute()
        {
            return SelectedPerson != null;
        }

        private void GeolocateAddressExecute()
        {
            // Geolocation is available only with CongregationGold or FreeTrial status. Any other
            // status shows an information dialog and stops.
            if (_nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.CongregationGold && _nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.FreeTrial)
            {
                new CustomMessageInformationSmallView(_nwsDataObject.ProgramUI.FeatureAvailableInCongregationGold)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog();
                return;
            }

            IsProcessing = true;
            // The escaping differs from NavigateAddress: "/" becomes "-", "#" is dropped, and an
            // existing "+" is left as it is.
            var address = _nwsDataObject.GetPersonAddress(SelectedPerson).Replace(Environment.NewLine, "+").Replace(" ", "+").Replace("/", "-").Replace("#", "");
            // The country name looked up from the congregation's country code is appended unless
            // the address already contains it, which narrows the geocoding query. An unknown code
            // gives null, and nothing is appended.
            var country = _nwsDataObject.UI.Countries.FirstOrDefault(x => x.Key == _nwsDataObject.Congregation.CountryCode).Value;
            if (country != null && !address.Contains(country))
            {
                address = address + " " + country;
            }

            // Not awaited. The command returns at once, and IsProcessing stays true until the
            // asynchronous query finishes.
            ProcessGeolocateAddressAsync(address);
        }

        private async Task ProcessGeolocateAddressAsync(string address)
        {
            // The next LocationIQ API key is selected on the data object before each query is
            // sent.
            _nwsDataObject.GetLocationIQNextAPIKey();

            // Item1 carries error text, Item2 an error value, and Item3 the resulting point in
            // meters.
            var result = await HelperMethods.PerformForwardGeocodingQueryAsync(_nwsDataObject, address);
            var jsonResults = result.Item1;
            var error = result.Item2;
            var point = result.Item3;

            IsProcessing = false;
            // Non-blank text in Item1 is treated as a failure and shown in an error dialog, and
            // the coordinates stay as they were. Otherwise a returned point is reprojected to
            // decimal degrees, with Y stored as latitude and X as longitude.
            if (!string.IsNullOrWhiteSpace(jsonResults))
            {
                new CustomErrorMediumView(jsonResults, error)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog();
            }
            else if (point != null)
            {
                var latLon = HelperMethods.ReprojectPointShapeMetersToDecimalDegrees(point);
                if (latLon != null)
                {
                    SelectedPerson.AddressLatitude = latLon.Y;
                    SelectedPerson.AddressLongitude = latLon.X;
                }
            }
        }

        public ICommand UnlockEmail1
        {
            get { return new RelayCommand(() => UnlockEmail1Execute(), () => CanUnlockEmail1Execute()); }
        }

        private bool CanUnlockEmail1Execute()
        {
            return SelectedPerson != null && Email1Locked == true;
        }

        private void UnlockEmail1Execute()
        {
            // Unlocking needs confirmation. The email field stays locked unless the dialog returns
            // true.
            var result = new CustomQuestionMediumView(_nwsDataObject.ProgramUI.WarningSharedPersonEditEmailMessage, _nwsDataObject.ProgramUI.AreYouSure)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();
            if (result == true)
            {
                Email1Locked = false;
            }
        }

        public ICommand LockEmail1
        {
            get { return new RelayCommand(() => LockEmail1Execute(), () => CanLockEmail1Execute()); }
        }

        private bool CanLockEmail1Execute()
        {
            return SelectedPerson != null && Email1Locked == false;
        }

        private void LockEmail1Execute()
        {
            Email1Locked = true;
        }

        public ICommand SetFamilyHead
        {
            get { return new RelayCommand(() => SetFamilyHeadExecute(), () => CanSetFamilyHeadExecute()); }
        }

        private bool CanSetFamilyHeadExecute()
        {
            return SelectedPerson != null;
        }

        private void SetFamilyHeadExecute()
        {
            // This branch runs whenever FamilyHead is set and FamilyID is greater than zero, which
            // unsets the head flag and warns.
            if (SelectedPerson.FamilyHead && SelectedPerson.FamilyID > 0)
            {
                SelectedPerson.FamilyHead = false;
                new CustomWarningInformationView(_nwsDataObject.ProgramUI.WarningPersonAlreadyPartOfFamily)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog();
            }
            else if (SelectedPerson.FamilyHead)
            {
                // A person who has just become a head and has no family yet replaces any existing
                // selected family (one with ID greater than 0) with a new one.
                if (SelectedFamily != null && SelectedFamily.ID > 0)
                {
                    _nwsDataObject.DeleteFamily(SelectedFamily.ID);
                }

                // Assigning SelectedFamily runs SetFamilyID immediately, so the person's FamilyID
                // already holds the new ID before the family is added. The family name has the
                // form "LastName (FirstName)".
                SelectedFamily = new Family
                {
                    ID = _nwsDataObject.FamiliesNextID(),
                    FamilyHeadID = SelectedPerson.PersonID,
                    Name = SelectedPerson.LastName + " (" + SelectedPerson.FirstName + ")",
                };
                _nwsDataObject.AddUpdateFamily(SelectedFamily, false);
                SelectedPerson.FamilyID = SelectedFamily.ID;
                // The new head is linked to the family address straight away.
                SelectedPerson.LinkAddressToFamily = true;
            }
            else
            {
                // Clearing the head flag asks whether the family should also be removed. Answering
                // no keeps the family and the members' IDs and only turns off the address link.
                var result = new CustomQuestionMediumView(_nwsDataObject.ProgramUI.AlsoRemoveFamily,"","")
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog();
                if (result == true)
                {
                    _nwsDataObject.DeleteFamily(SelectedPerson.FamilyID);
                    // ToList materialises the members before the loop. The filter compares against
                    // SelectedPerson.FamilyID, which becomes -1 when the loop reaches the selected
                    // person, who is one of the members.
                    foreach (var item in _nwsDataObject.PersonsList.Where(x => x.CongregationID == _nwsDataObject.Congregation.ID && x.FamilyID == SelectedPerson.FamilyID).ToList())
                    {
                        item.FamilyID = -1;
                        item.FamilyHead = false;
                    }
                    SelectedPerson.FamilyID = -1;

                    SelectedFamily = null;
                }

                SelectedPerson.LinkAddressToFamily = false;
            }

            // Refreshes the family selection, address link and group data so the view matches
            // whichever branch ran.
            RefreshPersonData();
        }

        public ICommand OpenHistory
        {
            get { return new RelayCommand(() => OpenHistoryExecute(), () => CanOpenHistoryExecute()); }
        }

        private bool CanOpenHistoryExecute()
        {
            return SelectedPerson != null;
        }

        private void OpenHistoryExecute()
        {
            // All four history lists are rebuilt from the current data each time the dialog opens.
            SetCLMAssignmentHistory();
            SetPublicTalksHistory();
            SetAssignmentHistory();
            SetDutiesHistory();

            SelectedCLMHistory = null;
            HistoryItem historyItem = null;
            // Clearing every selection first leaves the delete commands disabled until the user
            // picks a row.
            SelectedDutyHistory = SelectedAssignmentHistory = SelectedPublicTalksHistory = historyItem;

            var dialog = new PersonHistoryView()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            dialog.ShowDialog();
        }

        public ICommand DeleteSelectedCLMHistory
        {
            get { return new RelayCommand(() => DeleteSelectedCLMHistoryExecute(), () => CanDeleteSelectedCLMHistoryExecute()); }
        }

        private bool CanDeleteSelectedCLMHistoryExecute()
        {
            // Deleting a CLM history row needs life-and-ministry schedule edit access, and the
            // program status must not be Expired.
            return SelectedCLMHistory != null && _nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.ScheduleLifeAndMinistryMeetingAccess == ViewAccessTypes.Edit;
        }

        private void DeleteSelectedCLMHistoryExecute()
        {
            bool? result = new CustomWarningSmallView(_nwsDataObject.ProgramUI.WarningPermanentlyDeleteData, _nwsDataObject.ProgramUI.AreYouAbsolutelySure)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();
            if (result == true)
            {
                // The entry is deleted from the shared data, the list is rebuilt, and then the
                // selection is cleared so the removed row is no longer targeted.
                _nwsDataObject.DeleteCLMAssignment(SelectedCLMHistory.ID);
                SetCLMAssignmentHistory();
                SelectedCLMHistory = null;
            }
        }

        public ICommand DeleteSelectedPublicTalksHistory
        {
            get { return new RelayCommand(() => DeleteSelectedPublicTalksHistoryExecute(), () => CanDeleteSelectedPublicTalksHistoryExecute()); }
        }

        private bool CanDeleteSelectedPublicTalksHistoryExecute()
        {
            return SelectedPublicTalksHistory != null && _nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
        }

        private void DeleteSelectedPublicTalksHistoryExecute()
        {
            bool? result = new CustomWarningSmallView(_nwsDataObject.ProgramUI.WarningPermanentlyDeleteData, _nwsDataObject.ProgramUI.AreYouAbsolutelySure)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();
            if (result == true)
            {
                _nwsDataObject.DeleteAssignment(SelectedPublicTalksHistory.ID);
                SetPublicTalksHistory();
                SelectedPublicTalksHistory = null;
            }
        }

        public ICommand DeleteSelectedAssignmentHistory
        {
            get { return new RelayCommand(() => DeleteSelectedAssignmentHistoryExecute(), () => CanDeleteSelectedAssignmentHistoryExecute()); }
        }

        private bool CanDeleteSelectedAssignmentHistoryExecute()
        {
            // Deleting a general assignment history row checks SchedulePublicTalksAccess, the same
            // right the public talk history delete checks.
            return SelectedAssignmentHistory != null && _nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit;
        }

        private void DeleteSelectedAssignmentHistoryExecute()
        {
            bool? result = new CustomWarningSmallView(_nwsDataObject.ProgramUI.WarningPermanentlyDeleteData, _nwsDataObject.ProgramUI.AreYouAbsolutelySure)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();
            if (result == true)
            {
                _nwsDataObject.DeleteAssignment(SelectedAssignmentHistory.ID);
                SetAssignmentHistory();
                SelectedAssignmentHistory = null;
            }
        }

        public ICommand DeleteSelectedDutyHistory
        {
            get { return new RelayCommand(() => DeleteSelectedDutyHistoryExecute(), () => CanDeleteSelectedDutyHistoryExecute()); }
        }

        private bool CanDeleteSelectedDutyHistoryExecute()
        {
            // Deleting a duty history row checks duties schedule access instead.
            return SelectedDutyHistory != null && _nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.ScheduleDutiesAccess == ViewAccessTypes.Edit;
        }

        private void DeleteSelectedDutyHistoryExecute()
        {
            bool? result = new CustomWarningSmallView(_nwsDataObject.ProgramUI.WarningPermanentlyDeleteData, _nwsDataObject.ProgramUI.AreYouAbsolutelySure)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();
            if (result == true)
            {
                _nwsDataObject.DeleteDuty(SelectedDutyHistory.ID);
                SetDutiesHistory();
                SelectedDutyHistory = null;
            }
        }

        public ICommand OpenAway
        {
            get { return new RelayCommand(() => OpenAwayExecute(), () => CanOpenAwayExecute()); }
        }

        private bool CanOpenAwayExecute()
        {
            return SelectedPerson != null;
        }

        private void OpenAwayExecute()
        {
            // The selection is cleared and the away list re-announced before the dialog opens, so
            // it shows fresh rows with nothing selected.
            SelectedAwayPeriod = null;
            RaisePropertyChanged("SelectedPersonAwayPeriods");
            var dialog = new PersonAwayView()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            dialog.ShowDialog();

            if (SelectedPerson != null)
            {
                // After the dialog closes, each of the person's away periods gets an expiry one
                // week after its end. Example: an end date of 10 June gives an expiry of 17 June.
                foreach (var item in _nwsDataObject.AwayPeriodsList.Where(x => x.PersonID == SelectedPerson.ID).ToList())
                {
                    item.ExpiryDate = item.ToDate.AddDays(7);
                }

                // Appending a line break does not defeat the emptiness check, because
                // IsNullOrWhiteSpace treats it as whitespace. The warning appears only when the
                // helper returns text.
                var awayDateParts = HelperMethods.GetPartsBetweenAllAwayDatesText(_nwsDataObject, SelectedPerson) + Environment.NewLine;
                if (!string.IsNullOrWhiteSpace(awayDateParts))
                {
                    new CustomWarningInformationMediumView(_nwsDataObject.ProgramUI.WarningPersonHasPartsWhileAway + Environment.NewLine + Environment.NewLine + SelectedPerson.DisplayName + Environment.NewLine + awayDateParts, "", "")
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    }.ShowDialog();
                }

                // Propagation is offered only to a family head who belongs to a real family and
                // still has at least one away period.
                if (SelectedPerson.FamilyHead && SelectedPerson.FamilyID > 0 && _nwsDataObject.AwayPeriodsList.Any(x => x.PersonID == SelectedPerson.ID))
                {
                    var result = new CustomQuestionMediumView(_nwsDataObject.ProgramUI.AwayPeriodsApplyToAllFamilyMembers, "", "")
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    }.ShowDialog();
                    if (result == true)
                    {
                        var familyMembers = _nwsDataObject.PersonsList.Where(x => x.ID != SelectedPerson.ID && SelectedPerson.FamilyID > 0 && x.FamilyID == SelectedPerson.FamilyID);
                        // More than ten members sharing the FamilyID needs a second confirmation.
                        // That dialog shows the count and the first 50 characters of the
                        // comma-joined names, which Take(50) cuts.
                        if (familyMembers.Count() > 10)
                        {
                            string allNames = "";
                            foreach (var fm in familyMembers)
                            {
                                allNames += fm.DisplayName + ",";
                            }
                            result = new CustomWarningSmallView("There are many people with the same Family ID as this person! (" + familyMembers.Count() + " Persons with Family ID #" + SelectedPerson.FamilyID + ")" + Environment.NewLine + new string(allNames.Take(50).ToArray()), _nwsDataObject.ProgramUI.AreYouAbsolutelySure)
                            {
                                Owner = Application.Current.MainWindow,
                                DataContext = this
                            }.ShowDialog();
                            if (result != true)
                            {
                                return;
                            }
                        }

                        // For every other member, their existing away periods are deleted and then
                        // replaced with copies of the head's periods. Each copy gets a new ID and
                        // carries only the person, from date and to date.
                        foreach (var person in _nwsDataObject.PersonsList.Where(x => x.ID != SelectedPerson.ID && SelectedPerson.FamilyID > 0 && x.FamilyID == SelectedPerson.FamilyID).ToList())
                        {
                            foreach (var familyAwayPeriod in _nwsDataObject.AwayPeriodsList.Where(x => x.PersonID == person.ID).ToList())
                            {
                                _nwsDataObject.DeleteAwayPeriod(familyAwayPeriod.ID);
                            }
                            foreach (var myAwayPeriod in _nwsDataObject.AwayPeriodsList.Where(x => x.PersonID == SelectedPerson.ID).ToList())
                            {
                                var newAwayPeriod = new AwayPeriod
                                {
                                    ID = _nwsDataObject.AwayPeriodsNextID(),
                                    PersonID = person.ID,
                                    FromDate = myAwayPeriod.FromDate,
                                    ToDate = myAwayPeriod.ToDate
                                };
                                _nwsDataObject.AddUpdateAwayPeriod(newAwayPeriod, false);
                            }
                        }
                    }
                }
            }
        }

        public ICommand NewAwayPeriod
        {
            get { return new RelayCommand(() => NewAwayPeriodExecute(), () => CanNewAwayPeriodExecute()); }
        }

        private bool CanNewAwayPeriodExecute()
        {
            return SelectedPerson != null && _nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit;
        }

        private void NewAwayPeriodExecute()
        {
            // The new period starts now and ends seven days later. It is added to the data object
            // at once, so it exists before the user edits its dates.
            SelectedAwayPeriod = new AwayPeriod
            {
                ID = _nwsDataObject.AwayPeriodsNextID(),
                PersonID = SelectedPerson.ID,
                FromDate = DateTime.Now,
                ToDate = DateTime.Now.AddDays(7),
            };
            _nwsDataObject.AddUpdateAwayPeriod(SelectedAwayPeriod, false);
            RaisePropertyChanged("SelectedPersonAwayPeriods");
        }

        public ICommand DeleteAwayPeriod
        {
            get { return new RelayCommand(() => DeleteAwayPeriodExecute(), () => CanDeleteAwayPeriodExecute()); }
        }

        private bool CanDeleteAwayPeriodExecute()
        {
            return SelectedAwayPeriod != null && _nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit;
        }

        private void DeleteAwayPeriodExecute()
        {
            bool? result = new CustomWarningSmallView(_nwsDataObject.ProgramUI.WarningPermanentlyDeleteData, _nwsDataObject.ProgramUI.AreYouAbsolutelySure)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();
            if (result == true)
            {
                // The period is deleted by ID, the selection is cleared, and the list is
                // re-announced so the removed row disappears.
                _nwsDataObject.DeleteAwayPeriod(SelectedAwayPeriod.ID);
                SelectedAwayPeriod = null;
                RaisePropertyChanged("SelectedPersonAwayPeriods");
            }
        }

        public ICommand NewEmergencyContactFromCongregation
        {
            get { return new RelayCommand(() => NewEmergencyContactFromCongregationExecute(), () => CanNewEmergencyContactFromCongregationExecute()); }
        }

        private bool CanNewEmergencyContactFromCongregationExecute()
        {
            return SelectedPerson != null && _nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit;
        }

        private void NewEmergencyContactFromCongregationExecute()
        {
            // The search text is cleared so the picker dialog opens with the full, unfiltered
            // person list.
            PersonSearchText = "";
            var result = new PersonSelectEmergencyContactView()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();
            if (result == true && SelectedEmergencyContactPerson != null)
            {
                // The new contact goes to the end of the list: with two contacts ordered 1 and 2,
                // Order becomes 3. It is linked to the picked person and takes that person's
                // display name.
                SelectedEmergencyContact = new EmergencyContact
                {
                    ID = _nwsDataObject.EmergencyContactsNextID(),
                    PersonID = SelectedPerson.PersonID,
                    CongregationPersonID = SelectedEmergencyContactPerson.PersonID,
                    Order = EmergencyContacts.Count() + 1,
                    Name = SelectedEmergencyContactPerson.DisplayName,
                    CongregationPerson = true,
                };
                _nwsDataObject.AddUpdateEmergencyContact(SelectedEmergencyContact, false);
                RaisePropertyChanged("EmergencyContacts");
            }
        }

        public ICommand NewEmergencyContactFromOther
        {
            get { return new RelayCommand(() => NewEmergencyContactFromOtherExecute(), () => CanNewEmergencyContactFromOtherExecute()); }
        }

        private bool CanNewEmergencyContactFromOtherExecute()
        {
            return SelectedPerson != null && _nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit;
        }

        private void NewEmergencyContactFromOtherExecute()
        {
            // A free-standing contact starts with the localized word for name in angle brackets as
            // its name, has no congregation link, and goes to the end of the list.
            SelectedEmergencyContact = new EmergencyContact
            {
                ID = _nwsDataObject.EmergencyContactsNextID(),
                PersonID = SelectedPerson.PersonID,
                Name = "<" + _nwsDataObject.ProgramUI.Name + ">",
                Order = EmergencyContacts.Count() + 1,
            };
            _nwsDataObject.AddUpdateEmergencyContact(SelectedEmergencyContact, false);
            RaisePropertyChanged("EmergencyContacts");
        }

        public ICommand CopyEmergencyContactsFromFamilyHead
        {
            get { return new RelayCommand(() => CopyEmergencyContactsFromFamilyHeadExecute(), () => CanCopyEmergencyContactsFromFamilyHeadExecute()); }
        }

        private bool CanCopyEmergencyContactsFromFamilyHeadExecute()
        {
            return SelectedPerson != null && !SelectedPerson.FamilyHead && SelectedPerson.FamilyID > 0 && _nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit;
        }

        private void CopyEmergencyContactsFromFamilyHeadExecute()
        {
            bool? result2 = new CustomWarningSmallView(_nwsDataObject.ProgramUI.WarningPermanentlyDeleteData, _nwsDataObject.ProgramUI.AreYouAbsolutelySure)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();
            if (result2 == true)
            {
                // Looks up the head of the person's family in PersonsListHere. If no head is
                // found, nothing is deleted and an error message is shown.
                var family = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.FamilyID == SelectedPerson.FamilyID && x.FamilyHead);
                if (family != null)
                {
                    // The person's existing contacts are deleted first, so afterwards the person
                    // holds only the head's contacts.
                    foreach (var existingContact in _nwsDataObject.EmergencyContactsList.Where(x => x.PersonID == SelectedPerson.PersonID).ToList())
                    {
                        _nwsDataObject.DeleteEmergencyContact(existingContact.ID);
                    }
                    foreach (var existingContact in _nwsDataObject.EmergencyContactsList.Where(x => x.PersonID == family.PersonID).ToList())
                    {
                        // Each copy starts from the head's contact and then gets a new ID and this
                        // person's PersonID.
                        var newContact = new EmergencyContact(existingContact)
                        {
                            ID = _nwsDataObject.EmergencyContactsNextID(),
                            PersonID = SelectedPerson.PersonID,
                        };
                        _nwsDataObject.AddUpdateEmergencyContact(newContact, false);
                    }
                }
                else
                {
                    new CustomWarningInformationView("Error: Family Head not found.")
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    }.ShowDialog();
                }
                SelectedEmergencyContact = null;
                RaisePropertyChanged("EmergencyContacts");
            }
        }

        public ICommand LinkEmergencyContact
        {
            get { return new RelayCommand(() => LinkEmergencyContactExecute(), () => CanLinkEmergencyContactExecute()); }
        }

        private bool CanLinkEmergencyContactExecute()
        {
            return SelectedPerson != null && SelectedEmergencyContact != null && !LinkedPersonSelected && _nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit;
        }

        private void LinkEmergencyContactExecute()
        {
            PersonSearchText = "";
            //Try to match the name...
            if (SelectedEmergencyContact != null && !string.IsNullOrWhiteSpace(SelectedEmergencyContact.Name))
            {
                // The picker opens with a preselection: the first listed person whose display name
                // contains the contact's name. This match is case-sensitive, unlike the search
                // filter.
                SelectedEmergencyContactPerson = PersonsFilteredBySearch.FirstOrDefault(x => x.DisplayName.Contains(SelectedEmergencyContact.Name));
            }
            var result = new PersonSelectEmergencyContactView()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();
            if (result == true && SelectedEmergencyContactPerson != null)
            {
                // Only the link ID is written here. LinkedPersonSelected becomes true only if the
                // contact is also flagged as a congregation person.
                SelectedEmergencyContact.CongregationPersonID = SelectedEmergencyContactPerson.PersonID;
                RaisePropertyChanged("EmergencyContacts");
                RaisePropertyChanged("LinkedPersonSelected");
                RaisePropertyChanged("PersonNeedsLinking");
            }
        }

        public ICommand UnlinkEmergencyContact
        {
            get { return new RelayCommand(() => UnlinkEmergencyContactExecute(), () => CanUnlinkEmergencyContactExecute()); }
        }

        private bool CanUnlinkEmergencyContactExecute()
        {
            return SelectedPerson != null && LinkedPersonSelected && _nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit;
        }

        private void UnlinkEmergencyContactExecute()
        {
            var result = new CustomAreYouSure()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();
            if (result == true)
            {
                var linkedPerson = _nwsDataObject.PersonsList.FirstOrDefault(x => x.PersonID == SelectedEmergencyContact.CongregationPersonID);
                if (linkedPerson != null)
                {
                    // The linked person's current name, mobile, home phone and email are copied
                    // onto the contact, so it still holds usable details once the link is removed.
                    SelectedEmergencyContact.Name = linkedPerson.DisplayName;
                    SelectedEmergencyContact.Mobile = linkedPerson.PhoneMobile;
                    SelectedEmergencyContact.Phone = linkedPerson.PhoneHome;
                    SelectedEmergencyContact.Email = linkedPerson.Email;
                }
                // The link ID is reset to 0 and the congregation flag is cleared.
                SelectedEmergencyContact.CongregationPersonID = 0;
                SelectedEmergencyContact.CongregationPerson = false;
            }
            // These notifications are raised whether or not the dialog was confirmed.
            RaisePropertyChanged("SelectedEmergencyContact");
            RaisePropertyChanged("LinkedPersonSelected");
            RaisePropertyChanged("PersonNeedsLinking");
        }

        public ICommand DeleteEmergencyContact
        {
            get { return new RelayCommand(() => DeleteEmergencyContactExecute(), () => CanDeleteEmergencyContactExecute()); }
        }

        private bool CanDeleteEmergencyContactExecute()
        {
            return SelectedEmergencyContact != null && _nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit;
        }

        private void DeleteEmergencyContactExecute()
        {
            bool? result = new CustomWarningSmallView(_nwsDataObject.ProgramUI.WarningPermanentlyDeleteData, _nwsDataObject.ProgramUI.AreYouAbsolutelySure)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();
            if (result == true)
            {
                // The contact is deleted by ID, and the selection is cleared before the list is
                // re-announced.
                _nwsDataObject.DeleteEmergencyContact(SelectedEmergencyContact.ID);
                SelectedEmergencyContact = null;
                RaisePropertyChanged("EmergencyContacts");
            }
        }

        public ICommand EmergencyContactOrderUp
        {
            get { return new RelayCommand(() => EmergencyContactOrderUpExecute(), () => CanEmergencyContactOrderUpExecute()); }
        }

        private bool CanEmergencyContactOrderUpExecute()
        {
            return SelectedEmergencyContact != null && _nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit;
        }

        private void EmergencyContactOrderUpExecute()
        {
            // Moving up swaps Order values with the contact just above. Example: with orders 1, 2,
            // 3 and the third contact selected, the second becomes 3 and the selected one becomes
            // 2. The list sorts itself again on its next read.
            int currentIndex = EmergencyContacts.IndexOf(SelectedEmergencyContact);
            if (currentIndex != 0)
            {
                var previousContact = EmergencyContacts[currentIndex - 1];
                if (previousContact != null) previousContact.Order = previousContact.Order + 1;
                SelectedEmergencyContact.Order = SelectedEmergencyContact.Order - 1;
                RaisePropertyChanged("EmergencyContacts");
            }
        }

        public ICommand EmergencyContactOrderDown
        {
            get { return new RelayCommand(() => EmergencyContactOrderDownExecute(), () => CanEmergencyContactOrderDownExecute()); }
        }

        private bool CanEmergencyContactOrderDownExecute()
        {
            return SelectedEmergencyContact != null && _nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit;
        }

        private void EmergencyContactOrderDownExecute()
        {
            int currentIndex = EmergencyContacts.IndexOf(SelectedEmergencyContact);
            // Moving down mirrors moving up: the next contact's Order drops by one and the
            // selected contact's rises by one. The last contact is left where it is.
            if (currentIndex != EmergencyContacts.Count - 1)
            {
                var nextContact = EmergencyContacts[currentIndex + 1];
                if (nextContact != null) nextContact.Order = nextContact.Order - 1;
                SelectedEmergencyContact.Order = SelectedEmergencyContact.Order + 1;
                RaisePropertyChanged("EmergencyContacts");
            }
        }

        public ICommand OpenLastPublisherRecord
        {
            get { return new RelayCommand(() => OpenLastPublisherRecordExecute(), () => CanOpenLastPublisherRecordExecute()); }
        }

        private bool CanOpenLastPublisherRecordExecute()
        {
            return SelectedPerson != null;
        }

        private void OpenLastPublisherRecordExecute()
        {
            // A record with fewer than twelve months is reset to twelve empty monthly reports,
            // dated September 2000 through August 2001 and carrying this person's PersonID, so the
            // editor always has a full service year of rows.
            if (SelectedPerson.LastPublisherRecord.Count < 12)
            {
                SelectedPerson.LastPublisherRecord.Clear();
                SelectedPerson.LastPublisherRecord.Add(new PublisherReport { Date = new DateTime(2000, 9, 1), PersonID = SelectedPerson.PersonID });
                SelectedPerson.LastPublisherRecord.Add(new PublisherReport { Date = new DateTime(2000, 10, 1), PersonID = SelectedPerson.PersonID });
                SelectedPerson.LastPublisherRecord.Add(new PublisherReport { Date = new DateTime(2000, 11, 1), PersonID = SelectedPerson.PersonID });
                SelectedPerson.LastPublisherRecord.Add(new PublisherReport { Date = new DateTime(2000, 12, 1), PersonID = SelectedPerson.PersonID });
                SelectedPerson.LastPublisherRecord.Add(new PublisherReport { Date = new DateTime(2001, 1, 1), PersonID = SelectedPerson.PersonID });
                SelectedPerson.LastPublisherRecord.Add(new PublisherReport { Date = new DateTime(2001, 2, 1), PersonID = SelectedPerson.PersonID });
                SelectedPerson.LastPublisherRecord.Add(new PublisherReport { Date = new DateTime(2001, 3, 1), PersonID = SelectedPerson.PersonID });
                SelectedPerson.LastPublisherRecord.Add(new PublisherReport { Date = new DateTime(2001, 4, 1), PersonID = SelectedPerson.PersonID });
                SelectedPerson.LastPublisherRecord.Add(new PublisherReport { Date = new DateTime(2001, 5, 1), PersonID = SelectedPerson.PersonID });
                SelectedPerson.LastPublisherRecord.Add(new PublisherReport { Date = new DateTime(2001, 6, 1), PersonID = SelectedPerson.PersonID });
                SelectedPerson.LastPublisherRecord.Add(new PublisherReport { Date = new DateTime(2001, 7, 1), PersonID = SelectedPerson.PersonID });
                SelectedPerson.LastPublisherRecord.Add(new PublisherReport { Date = new DateTime(2001, 8, 1), PersonID = SelectedPerson.PersonID });
            }

            var dialog = new PersonLastPublisherReportView()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            dialog.ShowDialog();

            // Called after the dialog closes, once the months have been edited.
            SelectedPerson.LastPublisherRecordUpdated();
        }

        public ICommand CopyToLastPublisherRecord
        {
            get { return new RelayCommand(() => CopyToLastPublisherRecordExecute(), () => CanCopyToLastPublisherRecordExecute()); }
        }

        private bool CanCopyToLastPublisherRecordExecute()
        {
            return SelectedPerson != null && SelectedPerson.Privilege != Privilege.No && !SelectedPerson.Active;
        }

        private void CopyToLastPublisherRecordExecute()
        {
            var result = new CustomAreYouSure()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();
            if (result == true)
            {
                // Replaces the stored last record with the service-year reports currently shown,
                // ordered by date, and stores which service year they came from.
                SelectedPerson.LastPublisherRecord.Clear();
                foreach (var item in PersonsPublisherReports.OrderBy(x => x.Date))
                {
                    SelectedPerson.LastPublisherRecord.Add(item);
                }
                SelectedPerson.LastPublisherRecordServiceYear = SelectedServiceYear;
                SelectedPerson.LastPublisherRecordUpdated();

                new CustomMessageInformationSmallView(_nwsDataObject.ProgramUI.Completed)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog();
            }
        }

        public ICommand ChangeActiveStatus
        {
            get { return new RelayCommand(() => ChangeActiveStatusExecute(), () => CanChangeActiveStatusExecute()); }
        }

        private bool CanChangeActiveStatusExecute()
        {
            return SelectedPerson != null;
        }

        private void ChangeActiveStatusExecute()
        {
            var result = new CustomAreYouSure()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();
            if (result == true)
            {
                // On confirmation, a person who is still active loses the stored last record and
                // its service year, which is set to 0.
                if (SelectedPerson.Active)
                {
                    SelectedPerson.LastPublisherRecord.Clear();
                    SelectedPerson.LastPublisherRecordServiceYear = 0;
                }
            }
            else
            {
                // Any result other than true, whether declined or closed, inverts Active.
                SelectedPerson.Active = !SelectedPerson.Active;
            }
        }

        public ICommand CheckGroupOverseerServant
        {
            get { return new RelayCommand(() => CheckGroupOverseerServantExecute(), () => CanCheckGroupOverseerServantExecute()); }
        }

        private bool CanCheckGroupOverseerServantExecute()
        {
            if (SelectedPerson != null && SelectedPerson.FieldServiceGroupID > 0)
            {
                return true;
            }
            return false;
        }

        private void CheckGroupOverseerServantExecute()
        {
            // Only warns, and changes nothing, when another person in the same field service group
            // already has the Overseer responsibility. The selected person is excluded so that
            // re-checking the same person does not warn.
            var overseer = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.FieldServiceGroupID == SelectedPerson.FieldServiceGroupID && x.ID != SelectedPerson.ID && x.GroupResponsibility == GroupResponsibilities.Overseer);
            if (overseer != null)
            {
                new CustomWarningInformationView(_nwsDataObject.ProgramUI.WarningGroupAlreadyHasOverseer + " (" + overseer.DisplayName + ")")
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog();
            }
        }

        public ICommand CheckGroupAssistant
        {
            get { return new RelayCommand(() => CheckGroupAssistantExecute(), () => CanCheckGroupAssistantExecute()); }
        }

        private bool CanCheckGroupAssistantExecute()
        {
            if (SelectedPerson != null && SelectedPerson.FieldServiceGroupID > 0)
            {
                return true;
            }
            return false;
        }

        private void CheckGroupAssistantExecute()
        {
            // Same check for the Assistant responsibility within the group.
            var assistant = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.FieldServiceGroupID == SelectedPerson.FieldServiceGroupID && x.ID != SelectedPerson.ID && x.GroupResponsibility == GroupResponsibilities.Assistant);
            if (assistant != null)
            {
                new CustomWarningInformationView(_nwsDataObject.ProgramUI.WarningGroupAlreadyHasAssistant + " (" + assistant.DisplayName + ")")
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog();
            }
        }

        public ICommand CheckAllTreasures
        {
            get { return new RelayCommand<bool?>(x => CheckAllTreasuresExecute(x), x => CanCheckAllTreasuresExecute(x)); }
        }

        private bool CanCheckAllTreasuresExecute(bool? isSelected)
        {
            return SelectedPerson != null;
        }

        private void CheckAllTreasuresExecute(bool? isSelected)
        {
            // A null isSelected is treated as unchecked, so every flag in the group is cleared.
            if (isSelected == true)
            {
                SelectedPerson.UseForChairman = SelectedPerson.UseForAuxiliaryCounselor = SelectedPerson.UseForPrayers = SelectedPerson.UseForTreasuresTalk = SelectedPerson.UseForTreasuresBR = SelectedPerson.UseForTreasuresGems = true;
            }
            else
            {
                SelectedPerson.UseForChairman = SelectedPerson.UseForAuxiliaryCounselor = SelectedPerson.UseForPrayers = SelectedPerson.UseForTreasuresTalk = SelectedPerson.UseForTreasuresBR = SelectedPerson.UseForTreasuresGems = false;
            }
        }

        public ICommand CheckAllApply
        {
            get { return new RelayCommand<bool?>(x => CheckAllApplyExecute(x), x => CanCheckAllApplyExecute(x)); }
        }

        private bool CanCheckAllApplyExecute(bool? isSelected)
        {
            return SelectedPerson != null;
        }

        private void CheckAllApplyExecute(bool? isSelected)
        {
            if (isSelected == true)
            {
                // This group also sets the CLMStudent flag along with the individual apply-part
                // flags.
                SelectedPerson.CLMStudent = SelectedPerson.UseForApplyIC = SelectedPerson.UseForApplyRV = SelectedPerson.UseForApplyBS = SelectedPerson.UseForApplyExplaining = SelectedPerson.UseForApplyAssistant = SelectedPerson.UseForApplyStudentTalk = true;
            }
            else
            {
                SelectedPerson.CLMStudent = SelectedPerson.UseForApplyIC = SelectedPerson.UseForApplyRV = SelectedPerson.UseForApplyBS = SelectedPerson.UseForApplyExplaining = SelectedPerson.UseForApplyAssistant = SelectedPerson.UseForApplyStudentTalk = false;
            }
        }

        public ICommand CheckAllLiving
        {
            get { return new RelayCommand<bool?>(x => CheckAllLivingExecute(x), x => CanCheckAllLivingExecute(x)); }
        }

        private bool CanCheckAllLivingExecute(bool? isSelected)
        {
            return SelectedPerson != null;
        }

        private void CheckAllLivingExecute(bool? isSelected)
        {
            if (isSelected == true)
            {
                SelectedPerson.UseForLivingParts = SelectedPerson.UseForCBS = SelectedPerson.UseForCBSReader = true;
            }
            else
            {
                SelectedPerson.UseForLivingParts = SelectedPerson.UseForCBS = SelectedPerson.UseForCBSReader = false;
            }
        }

        public ICommand CheckAllPublicTalks
        {
            get { return new RelayCommand<bool?>(x => CheckAllPublicTalksExecute(x), x => CanCheckAllPublicTalksExecute(x)); }
        }

        private bool CanCheckAllPublicTalksExecute(bool? isSelected)
        {
            return SelectedPerson != null;
        }

        private void CheckAllPublicTalksExecute(bool? isSelected)
        {
            if (isSelected == true)
            {
                // Setting the local and away talk flags this way goes around the future-talk
                // checks in the two talk setters.
                SelectedPerson.UseForWeekendChairman = SelectedPerson.UseForWatchtowerReader = SelectedPerson.UseForPublicTalksLocal = SelectedPerson.UseForPublicTalksAway = SelectedPerson.UseForCustomWeekendAssignment1 = SelectedPerson.UseForCustomWeekendAssignment2 = SelectedPerson.UseForHospitality  = true;
            }
            else
            {
                SelectedPerson.UseForWeekendChairman = SelectedPerson.UseForWatchtowerReader = SelectedPerson.UseForPublicTalksLocal = SelectedPerson.UseForPublicTalksAway = SelectedPerson.UseForCustomWeekendAssignment1 = SelectedPerson.UseForCustomWeekendAssignment2 = SelectedPerson.UseForHospitality = false;
            }
        }

        public ICommand CheckAllFieldService
        {
            get { return new RelayCommand<bool?>(x => CheckAllFieldServiceExecute(x), x => CanCheckAllFieldServiceExecute(x)); }
        }

        private bool CanCheckAllFieldServiceExecute(bool? isSelected)
        {
            return SelectedPerson != null;
        }

        private void CheckAllFieldServiceExecute(bool? isSelected)
        {
            if (isSelected == true)
            {
                SelectedPerson.UseForPublicWitnessing = SelectedPerson.UseForPublicWitnessingKeyPerson = SelectedPerson.UseForConductFSGroups = SelectedPerson.UseForFSPrayers = SelectedPerson.UseForCustomFS = true;
            }
            else
            {
                SelectedPerson.UseForPublicWitnessing = SelectedPerson.UseForPublicWitnessingKeyPerson = SelectedPerson.UseForConductFSGroups = SelectedPerson.UseForFSPrayers = SelectedPerson.UseForCustomFS = false;
            }
        }

        public ICommand CheckAllDuties
        {
            get { return new RelayCommand<bool?>(x => CheckAllDutiesExecute(x), x => CanCheckAllDutiesExecute(x)); }
        }

        private bool CanCheckAllDutiesExecute(bool? isSelected)
        {
            return SelectedPerson != null;
        }

        private void CheckAllDutiesExecute(bool? isSelected)
        {
            if (isSelected == true)
            {
                // The duties group covers the nine numbered duties plus maintenance.
                SelectedPerson.UseForDuty1 = SelectedPerson.UseForDuty2 = SelectedPerson.UseForDuty3 = SelectedPerson.UseForDuty4 = SelectedPerson.UseForDuty5 = SelectedPerson.UseForDuty6 = SelectedPerson.UseForDuty7 = SelectedPerson.UseForDuty8 = SelectedPerson.UseForDuty9 = SelectedPerson.UseForMaintenance = true;
            }
            else
            {
                SelectedPerson.UseForDuty1 = SelectedPerson.UseForDuty2 = SelectedPerson.UseForDuty3 = SelectedPerson.UseForDuty4 = SelectedPerson.UseForDuty5 = SelectedPerson.UseForDuty6 = SelectedPerson.UseForDuty7 = SelectedPerson.UseForDuty8 = SelectedPerson.UseForDuty9 = SelectedPerson.UseForMaintenance = false;
            }
        }

        public ICommand CheckAllCleaningGardenCare
        {
            get { return new RelayCommand<bool?>(x => CheckAllCleaningGardenCareExecute(x), x => CanCheckAllCleaningGardenCareExecute(x)); }
        }

        private bool CanCheckAllCleaningGardenCareExecute(bool? isSelected)
        {
            return SelectedPerson != null;
        }

        private void CheckAllCleaningGardenCareExecute(bool? isSelected)
        {
            if (isSelected == true)
            {
                SelectedPerson.UseForCleaningType1 = SelectedPerson.UseForCleaningType2 = SelectedPerson.UseForCleaningType3 = SelectedPerson.UseForCleaningType4 = SelectedPerson.UseForGardenCareType1 = SelectedPerson.UseForGardenCareType2 = true;
            }
            else
            {
                SelectedPerson.UseForCleaningType1 = SelectedPerson.UseForCleaningType2 = SelectedPerson.UseForCleaningType3 = SelectedPerson.UseForCleaningType4 = SelectedPerson.UseForGardenCareType1 = SelectedPerson.UseForGardenCareType2 = false;
            }
        }

        public ICommand ClearPublisherRecordMonth
        {
            get { return new RelayCommand(() => ClearPublisherRecordMonthExecute(), () => CanClearPublisherRecordMonthExecute()); }
        }

        private bool CanClearPublisherRecordMonthExecute()
        {
            // Clearing a month needs a selected report row, a program status other than Expired,
            // and publisher-report edit access for the person's field service group.
            return SelectedPerson != null && SelectedPublisherReport != null && _nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && CongregationSharingHelpers.HasPublisherReportsEditAccess(_nwsDataObject, SelectedPerson.FieldServiceGroupID);
        }

        private void ClearPublisherRecordMonthExecute()
        {
            var result = new CustomAreYouSure()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();
            if (result == true)
            {
                // Clears every field of the selected month: ministry flag, credit, studies and
                // hours set to null, and remarks set to empty text.
                SelectedPublisherReport.SharedInMinistry = false;
                SelectedPublisherReport.Credit = SelectedPublisherReport.BibleStudies = null;
                SelectedPublisherReport.Hours = null;
                SelectedPublisherReport.Remarks = "";
                // When the congregation app is enabled, the person's app data is refreshed so the
                // cleared month reaches the app as well.
                if (_nwsDataObject.CongregationApp.AppEnabled)
                {
                    _nwsDataObject.RefreshPersonForApp(SelectedPerson);
                }
            }
        }

        public ICommand ClearNonPioneerHours
        {
            get { return new RelayCommand(() => ClearNonPioneerHoursExecute(), () => CanClearNonPioneerHoursExecute()); }
        }

        private bool CanClearNonPioneerHoursExecute()
        {
            return SelectedPerson != null && _nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.Expired && CongregationSharingHelpers.HasPublisherReportsEditAccess(_nwsDataObject, SelectedPerson.FieldServiceGroupID);
        }

        private void ClearNonPioneerHoursExecute()
        {
            var result = new CustomQuestionMediumView(_nwsDataObject.ProgramUI.ClearNonPioneerHoursExplanation, _nwsDataObject.ProgramUI.AreYouAbsolutelySure, "")
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();
            if (result == true)
            {
                // Only reports that have hours and are not marked AP are considered.
                foreach (var item in _nwsDataObject.PublisherReportsList.Where(x => x.PersonID == SelectedPerson.PersonID && x.Hours != null && !x.AP))
                {
                    if (!SelectedPerson.IsRPSPFM)
                    {
                        item.Hours = null;
                    }
                    else if (SelectedPerson.IsRPSPFM)
                    {
                        // For a person where IsRPSPFM is true, hours are cleared only from months
                        // before DateOfRP. Example: with DateOfRP on 1 March 2024, February 2024
                        // is cleared and March is kept. With no DateOfRP, nothing is cleared.
                        if (SelectedPerson.DateOfRP != null)
                        {
                            if (SelectedPerson.DateOfRP.Value.Date > item.Date.Date)
                            {
                                item.Hours = null;
                            }
                        }
                    }
                }
            }
        }

        private void SetSelectedFieldServiceGroup()
        {
            if (SelectedPerson != null)
            {
                // FindIndex gives -1 when the person's group is not listed. The index setter then
                // writes nothing back, because ElementAtOrDefault(-1) is null.
                SelectedFieldServiceGroupIndex = _nwsDataObject.FieldServiceGroupsListWithUnassigned.FindIndex(x => x.ID == SelectedPerson.FieldServiceGroupID);
            }
            else
            {
                SelectedFieldServiceGroupIndex = 0;
            }
        }

        private void SetNewFieldServiceGroupID(int oldID, int newID)
        {
            FieldServiceGroup newFSGroup = _nwsDataObject.FieldServiceGroupsListWithUnassigned.ElementAtOrDefault(newID);
            if (SelectedPerson != null && newFSGroup != null && SelectedPerson.FieldServiceGroupID != newFSGroup.ID)
            {
                SelectedPerson.FieldServiceGroupID = newFSGroup.ID;
            }
        }

        private void SetSelectedFamily()
        {
            if (SelectedPerson != null)
            {
                // Null when no family has the person's FamilyID. Assigning null through
                // SelectedFamily leaves the person's FamilyID as it is.
                SelectedFamily = _nwsDataObject.FamiliesList.FirstOrDefault(x => x.ID == SelectedPerson.FamilyID);
            }
            else
            {
                SelectedFamily = null;
            }
        }

        private void SetFamilyID()
        {
            if (SelectedPerson != null && SelectedFamily != null && SelectedPerson.FamilyID != SelectedFamily.ID)
            {
                SelectedPerson.FamilyID = SelectedFamily.ID;
                // A family whose ID is -1 also turns off address linking, because there is no real
                // family address to link to.
                if (SelectedPerson.FamilyID == -1)
                {
                    SelectedPerson.LinkAddressToFamily = false;
                }
            }
        }

        private void SetPublisherReports()
        {
            if (SelectedPerson != null)
            {
                PersonsPublisherReports = _nwsDataObject.PublisherReportsList.Where(x =>
                {
                    if (x.PersonID == SelectedPerson.PersonID)
                    {
                        // Keeps dates from 1 September of the previous year through 1 August at
                        // midnight of the selected year. Example: year 2024 covers 1 September
                        // 2023 to 1 August 2024. An August report dated after the 1st falls
                        // outside the range.
                        if (x.Date.Date >= new DateTime(SelectedServiceYear - 1, 9, 1).Date &&
                        x.Date <= new DateTime(SelectedServiceYear, 8, 1).Date)
                        {
                            return true;
                        }
                    }
                    return false;
                }).OrderBy(x => x.Date).ToObservableCollection();
            }
            else
            {
                PersonsPublisherReports = new ObservableCollection<PublisherReport>();
            }
        }

        private void SetCLMAssignmentHistory()
        {
            if (SelectedPerson != null)
            {
                // No else branch: with no person selected, the previous list is kept.
                CLMAssignmentHistory = _nwsDataObject.CLMAssignmentsList.Where(x => x.PersonID == SelectedPerson.PersonID).OrderBy(x => x.Date).ToList();
            }
        }

        private void SetPublicTalksHistory()
        {
            List<HistoryItem> tempHistory = new List<HistoryItem>();
            if (SelectedPerson != null)
            {
                foreach (Assignment assignment in _nwsDataObject.AssignmentsList.Where(x => x.UserID == SelectedPerson.PersonID && (x.Type == AssignmentTypes.LocalPublicTalk || x.Type == AssignmentTypes.AwayPublicTalk)).OrderBy(x => x.Date))
                {
                    // Local talks name the congregation through PublicSpeakerCongregationID, and
                    // away talks through OutgoingTalkCongregationID.
                    if (assignment.Type == AssignmentTypes.LocalPublicTalk)
                    {
                        tempHistory.Add(new HistoryItem()
                        {
                            ID = assignment.ID,
                            Date = assignment.Date,
                            Congregation = _nwsDataObject.GetPublicSpeakerCongregationName(assignment.PublicSpeakerCongregationID, assignment),
                            Outline = assignment.OutlineNumber.ToString(),
                        });
                    }
                    else
                    {
                        tempHistory.Add(new HistoryItem()
                        {
                            ID = assignment.ID,
                            Date = assignment.Date,
                            Congregation = _nwsDataObject.GetPublicSpeakerCongregationName(assignment.OutgoingTalkCongregationID, assignment),
                            Outline = assignment.OutlineNumber.ToString(),
                        });
                    }
                }
            }
            // The new list is built in a local variable and assigned once, so the binding receives
            // a single change notification.
            PublicTalksHistory = tempHistory;
        }

        private void SetAssignmentHistory()
        {
            List<HistoryItem> tempHistory = new List<HistoryItem>();
            if (SelectedPerson != null)
            {
                // Every assignment except the two public talk types, which are listed in
                // PublicTalksHistory instead.
                foreach (Assignment assignment in _nwsDataObject.AssignmentsList.Where(x => x.UserID == SelectedPerson.PersonID && x.Type != AssignmentTypes.LocalPublicTalk && !(x.Type == AssignmentTypes.AwayPublicTalk)).OrderBy(x => x.Date))
                {
                    tempHistory.Add(new HistoryItem()
                    {
                        ID = assignment.ID,
                        Date = assignment.Date,
                        Name = _nwsDataObject.GetAssignmentName(assignment.Type),
                    });
                }
            }
            AssignmentHistory = tempHistory;
        }

        private void SetDutiesHistory()
        {
            List<HistoryItem> tempHistory = new List<HistoryItem>();
            if (SelectedPerson != null)
            {
                foreach (Duty duty in _nwsDataObject.DutiesList.Where(x => x.UserID == SelectedPerson.PersonID).OrderBy(x => x.Date))
                {
                    tempHistory.Add(new HistoryItem()
                    {
                        ID = duty.ID,
                        Date = duty.Date,
                        Name = _nwsDataObject.GetDutyName(duty.Type),
                    });
                }
            }
            DutiesHistory = tempHistory;
        }

        private void SetRemoved()
        {
            // Nothing changes unless this warning returns true.
            var result = new CustomWarningSmallView(_nwsDataObject.ProgramUI.WarningPersonSetRemoved, _nwsDataObject.ProgramUI.AreYouAbsolutelySure)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();
            if (result == true)
            {
                //Set everything false...
                CheckAllTreasuresExecute(false);
                CheckAllApplyExecute(false);
                CheckAllLivingExecute(false);
                CheckAllPublicTalksExecute(false);
                CheckAllDutiesExecute(false);
                CheckAllFieldServiceExecute(false);
                // Besides clearing the role flags, removal disables app access, deactivates the
                // person, clears CLMStudent, resets privilege to PUB, pioneer status to No and
                // group responsibility to None.
                SelectedPerson.Removed = true;
                SelectedPerson.DisableNWPAppAccess = true;
                SelectedPerson.CLMStudent = SelectedPerson.Active = false;
                SelectedPerson.Privilege = Privilege.PUB;
                SelectedPerson.PioneerStatus = PioneerStatusTypes.No;
                SelectedPerson.GroupResponsibility = GroupResponsibilities.None;

                //Delete future scheduling...
                foreach (var assignment in _nwsDataObject.CLMAssignmentsList.Where(x => x.PersonID == SelectedPerson.PersonID && x.Date.Date >= DateTime.Now.Date).ToList())
                {
                    _nwsDataObject.DeleteCLMAssignment(assignment.ID);
                }
                // Each query is materialised with ToList before deleting, because the deletes
                // change the lists being filtered. The date-only comparison also catches items
                // from earlier today.
                foreach (var assignment in _nwsDataObject.AssignmentsList.Where(x => x.UserID == SelectedPerson.PersonID && x.Date.Date >= DateTime.Now.Date).ToList())
                {
                    _nwsDataObject.DeleteAssignment(assignment.ID);
                }
                foreach (var duty in _nwsDataObject.DutiesList.Where(x => x.UserID == SelectedPerson.PersonID && x.Date.Date >= DateTime.Now.Date).ToList())
                {
                    _nwsDataObject.DeleteDuty(duty.ID);
                }
            }
        }

        private void ProcessPersonMoved()
        {
            // Same blocking check as in DeletePersonExecute: any future local or away public talk
            // stops the move with a list of dates.
            var assignments = _nwsDataObject.AssignmentsList.Where(x => x.UserID == SelectedPerson.PersonID && x.Date >= DateTime.Now && x.Type == AssignmentTypes.LocalPublicTalk);
            var awayPublicTalks = _nwsDataObject.AssignmentsList.Where(x => x.UserID == SelectedPerson.PersonID && x.Date >= DateTime.Now && x.Type == AssignmentTypes.AwayPublicTalk);

            if (assignments.Count() > 0)
            {
                string dates = "";
                foreach (var ass in assignments)
                {
                    dates += ass.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + ", ";
                }

                new CustomWarningInformationView(_nwsDataObject.ProgramUI.WarningPersonHasFuturePublicTalks + Environment.NewLine + Environment.NewLine + dates)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog();
                return;
            }
            else if (awayPublicTalks.Count() > 0)
            {
                string dates = "";
                foreach (var ass in awayPublicTalks)
                {
                    dates += ass.Date.ToString(_nwsDataObject.Settings.ShortDateFormat) + ", ";
                }

                new CustomWarningInformationView(_nwsDataObject.ProgramUI.WarningPersonHasFuturePublicTalks + Environment.NewLine + Environment.NewLine + dates)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog();
                return;
            }

            //Check for territory assignments...
            {
                var assignments2 = _nwsDataObject.TerritoryAssignmentsList.Where(x =>
                {
                    if (x.PublisherID == SelectedPerson.PersonID)
                    {
                        if (x.DateAssigned != null)
                        {
                            return x.DateCompleted == null;
                        }
                    }
                    return false;
                });

                // Open territory assignments only need confirmation, and the move goes ahead if
                // the user agrees.
                if (assignments2.Count() > 0)
                {
                    string territories = "";
                    foreach (var terr in assignments2)
                    {
                        territories += (_nwsDataObject.GetTerritoryCodeAndName(terr.TerritoryID) + " " + terr.DateAssigned.Value.ToString(_nwsDataObject.Settings.ShortDateFormat) + ", ");
                    }

                    var res = new CustomWarningMediumView(_nwsDataObject.ProgramUI.WarningPersonHasCurrentTerritoryAssignments, territories, _nwsDataObject.ProgramUI.AreYouSure)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    }.ShowDialog();
                    if (res != true)
                    {
                        return;
                    }
                }
            }

            var result = new CustomAreYouSure()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();

            if (result == true)
            {
                // When a family head moves, the family is deleted and every member's FamilyID is
                // reset to 0. That includes the head's own FamilyID.
                if (SelectedPerson.FamilyHead)
                {
                    //Delete family...
                    if (_nwsDataObject.FamiliesList.Any(x => x.ID > 0 && x.ID == SelectedPerson.FamilyID))
                    {
                        _nwsDataObject.DeleteFamily(SelectedPerson.FamilyID);
                    }
                    //Clear family assignment for the family members...
                    foreach (var item in _nwsDataObject.PersonsList.Where(x => x.FamilyID > 0 && x.FamilyID == SelectedPerson.FamilyID).ToList())
                    {
                        item.FamilyID = 0;
                    }
                }

                //Clear out any public talks in the past...
                foreach (var assignment in _nwsDataObject.AssignmentsList.Where(x => x.UserID == SelectedPerson.PersonID && x.Type == AssignmentTypes.LocalPublicTalk && x.Date < DateTime.Now).ToList())
                {
                    // Past talks are turned into visiting-speaker entries. The user link is
                    // cleared and the speaker and congregation are kept as plain text, so the
                    // history survives the person leaving.
                    assignment.UserID = 0;
                    assignment.PublicSpeakerCongregationID = "";
                    assignment.VisitingSpeakerName = SelectedPerson.DisplayName;
                    assignment.OtherCongregationName = _nwsDataObject.Congregation.Name;
                }

                SelectedPerson.Moved = true;
                // Example: a move recorded on 10 January gets an expiry date of 10 July.
                SelectedPerson.ExpiryDate = DateTime.Now.AddMonths(6);
            }
        }

        private void SetDisableAppAccess()
        {
                var result = new CustomQuestionMediumView(_nwsDataObject.ProgramUI.AppDisableAppAccessMessage1, _nwsDataObject.ProgramUI.AreYouSure, "")
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog();
                if (result == true)
                {
                // The app account is deleted on the server only when the congregation app is
                // enabled. The local flag is set in either case once the dialog is confirmed.
                if (_nwsDataObject.CongregationApp.AppEnabled)
                {
                    // The app user ID combines congregation ID and PersonID with a hyphen, in the
                    // form "CongregationID-PersonID".
                    List<string> userIDs = new List<string>()
                {
                    _nwsDataObject.Congregation.ID + "-" + SelectedPerson.PersonID,
                };
                    // This call is not awaited, so the flag on the next line is set without
                    // waiting for the server to reply.
                    _nwsDataObject.AppConnector.DeleteUsersAsync(_nwsDataObject.Settings.AppServerID, userIDs);
                }
                SelectedPerson.DisableNWPAppAccess = true;
                }
        }

        private void SetRemovePersonalInformationFromApp()
        {
                var result = new CustomQuestionMediumView(_nwsDataObject.ProgramUI.AppRemovePersonInformationMessage, _nwsDataObject.ProgramUI.AreYouSure, "")
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog();
                if (result == true)
                {
                    SelectedPerson.RemovePersonalInformationFromApp = true;
                // When the app shows publisher information, the data object is flagged to send
                // publishers to the app again.
                if (_nwsDataObject.CongregationApp.AppShowPublisherInformation)
                {
                    _nwsDataObject.PublishersSendToApp = true;
                }
            }
        }

        private void UpdateTotalsAverages()
        {
            // The month count has to be recomputed before the averages are announced, because the
            // three Average strings divide by it.
            SetMonthsForAverage();
            RaisePropertyChanged("TotalHours");
            RaisePropertyChanged("TotalBibleStudies");
            RaisePropertyChanged("TotalCredit");
            RaisePropertyChanged("AverageHours");
            RaisePropertyChanged("AverageBibleStudies");
            RaisePropertyChanged("AverageCredit");
        }

        public void RefreshPersonData()
        {
            // Raised first so controls bound to the selection state update before the sync steps
            // below run.
            RaisePropertyChanged("IsPersonSelected");
            RaisePropertyChanged("IsAwayColor");
            RaisePropertyChanged("IsEditOthers");
            RaisePropertyChanged("EmergencyContacts");
            RaisePropertyChanged("SelectedPersonActiveText");
            RaisePropertyChanged("SelectedPersonActiveColor");
            RaisePropertyChanged("SelectedPersonRemoved");
            RaisePropertyChanged("SelectedPersonMoved");
            RaisePropertyChanged("SelectedPersonDisableAppAccess");
            RaisePropertyChanged("SelectedPersonRemovePersonInformationFromApp");
            RaisePropertyChanged("SelectedPersonLinkAddressToFamily");
            RaisePropertyChanged("CanLinkAddressToFamily");
            RaisePropertyChanged("SelectedPersonDateFirstStartedPreaching");
            RaisePropertyChanged("SelectedPersonAwayPeriods");
            // Changing person always relocks the email field; the Email1Locked setter already
            // announces the dependent properties.
            Email1Locked = true;
            RaisePropertyChanged("CanEditEmail1");
            RaisePropertyChanged("ShowUnlock");
            RaisePropertyChanged("ShowLock");
            // Group and family are resynced from the person's stored IDs. Their setters write back
            // onto the person only when the values differ.
            SetSelectedFieldServiceGroup();
            SetSelectedFamily();
            // The reports are rebuilt for the current service year, and then the totals and
            // averages are recomputed from them.
            SetPublisherReports();
            UpdateTotalsAverages();
            RaisePropertyChanged("LinkedFamilyHeadAddress");
            RaisePropertyChanged("SelectedPersonPioneerStatus");
            RaisePropertyChanged("SelectedPersonUseForPublicTalksLocal");
            RaisePropertyChanged("SelectedPersonUseForPublicTalksAway");
        }
    }
}
