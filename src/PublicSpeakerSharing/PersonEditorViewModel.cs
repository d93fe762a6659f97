/*
 * Backs a WPF person editor: it holds the selected person and projects that person's family,
 * emergency contacts, away periods, publisher reports and assignment history out of the shared
 * congregation model as bindable properties and relay commands. Selecting a person calls
 * RaisePersonPropertiesChanged, which re-raises the dependent properties, re-locks the first
 * email, re-syncs the field service group index, reloads the service-year reports and recomputes
 * totals and averages. Most edits write straight onto the Person or list objects held by the
 * model, and confirmation dialogs gate destructive steps. Moving, removing or deleting a person
 * first runs BuildOutstandingItems, which lists every future or open duty the person still holds.
 * Geocoding runs asynchronously and sets IsProcessing while it works.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using FontAwesome5;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;

using ThinkGeo.Core;

namespace PublicSpeakerSharing
{
    internal sealed partial class PersonEditorViewModel : ObservableObject
    {
        /// <summary>
        /// Shared congregation data; every list lookup, save, delete, id generation and permission
        /// check in this editor goes through it, while the editor itself keeps only selections and
        /// UI state.
        /// </summary>
        readonly CongregationDataViewModel Model;

        /// <summary>
        /// Takes the congregation model that all lookups and edits go through.
        /// </summary>
        public PersonEditorViewModel(CongregationDataViewModel model)
        {
            Model = model;
            // Defaults the service year shown in the publisher record: from month 10 onward the
            // following year is chosen, so in month 11 of year Y the editor opens on Y + 1;
            // earlier months keep the field initializer's current year.
            if (DateTime.Now.Month >= 10)
            {
                SelectedServiceYear = DateTime.Now.Year + 1;
            }
        }

        #region Properties

        // Selections
        private PersonPrintSections selectedPersonView;
        /// <summary>
        /// Which print section is shown for the person; it is stored and raised here and has no
        /// other effect in this class.
        /// </summary>
        public PersonPrintSections SelectedPersonView
        {
            get => selectedPersonView;
            set
            {
                if (selectedPersonView != value)
                {
                    selectedPersonView = value;
                    RaisePropertyChanged(nameof(SelectedPersonView));
                }
            }
        }

        private Person selectedPerson;
        /// <summary>
        /// Selecting a person drives the whole editor: besides the two direct notifications,
        /// RaisePersonPropertiesChanged refreshes the derived values and reloads the publisher
        /// reports for the new person.
        /// </summary>
        public Person SelectedPerson
        {
            get => selectedPerson;
            set
            {
                if (selectedPerson != value)
                {
                    selectedPerson = value;
                    RaisePropertyChanged(nameof(SelectedPerson));
                    RaisePropertyChanged(nameof(IsPersonSelected));

                    // Runs after the field is set, because every refresh it triggers reads
                    // SelectedPerson.
                    RaisePersonPropertiesChanged();
                }
            }
        }

        /// <summary>
        /// Inactivity only counts for people whose Privilege is not No; with no selection the
        /// result is false.
        /// </summary>
        public bool IsSelectedPersonInactive
        {
            get { if (SelectedPerson == null) { return false; } else { return SelectedPerson.Privilege != Privilege.No && !SelectedPerson.Active; } }
        }

        private int selectedFieldServiceGroupIndex;
        /// <summary>
        /// Index into the model's field service group list that includes the unassigned entry; a
        /// change is pushed to the selected person before the field is stored.
        /// </summary>
        public int SelectedFieldServiceGroupIndex
        {
            get => selectedFieldServiceGroupIndex;
            set
            {
                if (selectedFieldServiceGroupIndex != value)
                {
                    // Called with the old and new index before the backing field changes; only the
                    // new index is used to look up the group written to the person.
                    SelectedFieldServiceGroupChanged(selectedFieldServiceGroupIndex, value);
                    selectedFieldServiceGroupIndex = value;
                    RaisePropertyChanged(nameof(SelectedFieldServiceGroupIndex));
                    RaisePropertyChanged(nameof(SelectedFieldServiceGroup));
                }
            }
        }
        /// <summary>
        /// ElementAtOrDefault returns null for an index of -1 or past the end, so a person whose
        /// group id is not in the list shows no group.
        /// </summary>
        public FieldServiceGroup SelectedFieldServiceGroup => Model.FieldServiceGroupsListWithUnassigned.ElementAtOrDefault(SelectedFieldServiceGroupIndex);

        // Family
        public int SelectedFamilyID
        {
            // 0 stands for "no family" both when the person has no family and when nothing is
            // selected.
            get => SelectedPerson?.FamilyID ?? 0;
            set
            {
                if (SelectedPerson != null && SelectedPerson.FamilyID != value)
                {
                    SelectedPerson.FamilyID = value;
                    // Leaving a family (id 0) also turns off address linking, since there is no
                    // family address left to link to.
                    if (value == 0) { SelectedPerson.LinkAddressToFamily = false; }

                    RaisePropertyChanged(nameof(SelectedFamilyID));
                    RaisePropertyChanged(nameof(SelectedFamily));
                    RaisePropertyChanged("SelectedPersonAddress");
                    RaisePropertyChanged(nameof(SelectedPersonLinkAddressToFamily));
                    RaisePropertyChanged("SelectedPersonFamilyHead");
                    RaisePropertyChanged("CanSetFamilyHead");
                }
            }
        }
        /// <summary>
        /// Looked up on each read from the model's family list; null when the id is 0 or no family
        /// has it.
        /// </summary>
        public Family SelectedFamily => Model.FamiliesList.FirstOrDefault(a => a.ID == SelectedFamilyID);
        /// <summary>
        /// The family's FamilyType is used as a position in the localized FamilyTypes list; an
        /// out-of-range type yields the element default instead of throwing.
        /// </summary>
        public string SelectedPersonFamilyType => SelectedFamily == null ? string.Empty : Model.ProgramUI.FamilyTypes.ElementAtOrDefault(SelectedFamily.FamilyType);

        /// <summary>
        /// Rebuilt on every read from the model list, matched with MatchesPersonIDOrID and sorted
        /// by Order, so raising EmergencyContacts is how the commands below make the UI re-read it
        /// after adding, deleting or reordering.
        /// </summary>
        public List<EmergencyContact> EmergencyContacts => SelectedPerson == null ? new List<EmergencyContact>() : Model.EmergencyContactsList.Where(a => SelectedPerson.MatchesPersonIDOrID(a.PersonID)).OrderBy(a => a.Order).ToList();
        private EmergencyContact selectedEmergencyContact;
        /// <summary>
        /// The contact being edited; a change re-raises the mobile, phone, linking flag and
        /// read-only state that depend on it.
        /// </summary>
        public EmergencyContact SelectedEmergencyContact
        {
            get => selectedEmergencyContact;
            set
            {
                if (selectedEmergencyContact != value)
                {
                    selectedEmergencyContact = value;
                    RaisePropertyChanged(nameof(SelectedEmergencyContact));
                    RaisePropertyChanged("SelectedEmergencyContactMobile");
                    RaisePropertyChanged(nameof(SelectedEmergencyContactCongregationPerson));
                    RaisePropertyChanged("SelectedEmergencyContactPhone");
                    RaisePropertyChanged(nameof(SelectedEmergencyContactCongregationPerson));
                    RaisePropertyChanged("SelectedEmergencyContactTextBoxIsReadOnly");
                }
            }
        }
        /// <summary>
        /// True only when the contact is flagged as a congregation person and its
        /// CongregationPersonID matches someone in PersonsListHere; a flagged contact whose person
        /// is no longer found gives false.
        /// </summary>
        public bool LinkedPersonSelected => SelectedEmergencyContact == null ? false : SelectedEmergencyContact.CongregationPerson && Model.PersonsListHere.Any(a => a.MatchesPersonIDOrID(SelectedEmergencyContact.CongregationPersonID));
        /// <summary>
        /// The flag is set but no matching person exists, so the contact still needs a link; false
        /// with no contact selected.
        /// </summary>
        public bool PersonNeedsLinking => SelectedEmergencyContact == null ? false : SelectedEmergencyContact.CongregationPerson && !LinkedPersonSelected;
        private Person selectedEmergencyContactPerson;
        /// <summary>
        /// Person picked in the person input dialog; the emergency contact commands read it after
        /// the dialog closes.
        /// </summary>
        public Person SelectedEmergencyContactPerson
        {
            get => selectedEmergencyContactPerson;
            set
            {
                if (selectedEmergencyContactPerson != value)
                {
                    selectedEmergencyContactPerson = value;
                    RaisePropertyChanged(nameof(SelectedEmergencyContactPerson));
                }
            }
        }
        public bool SelectedEmergencyContactCongregationPerson
        {
            // Reads and writes the contact's CongregationPerson flag; setting it with no contact
            // selected does nothing.
            get => SelectedEmergencyContact == null ? false : SelectedEmergencyContact.CongregationPerson;
            set
            {
                if (SelectedEmergencyContact != null && SelectedEmergencyContact.CongregationPerson != value)
                {
                    SelectedEmergencyContact.CongregationPerson = value;
                    RaisePropertyChanged("SelectedEmergencyContactMobile");
                    RaisePropertyChanged(nameof(SelectedEmergencyContactCongregationPerson));
                    RaisePropertyChanged("SelectedEmergencyContactTextBoxIsReadOnly");
                }
            }
        }

        /// <summary>
        /// Unlike EmergencyContacts this returns null, not an empty list, when no person is
        /// selected; periods are ordered by start date.
        /// </summary>
        public List<AwayPeriod> SelectedPersonAwayPeriods => SelectedPerson == null ? null : Model.AwayPeriodsList.Where(a => SelectedPerson.MatchesPersonIDOrID(a.PersonID)).OrderBy(a => a.FromDate).ToList();
        private AwayPeriod selectedAwayPeriod;
        /// <summary>
        /// Current away period in the away dialog; IsAwayPeriodSelected and the from-date binding
        /// follow it.
        /// </summary>
        public AwayPeriod SelectedAwayPeriod
        {
            get => selectedAwayPeriod;
            set
            {
                if (selectedAwayPeriod != value)
                {
                    selectedAwayPeriod = value;
                    RaisePropertyChanged(nameof(SelectedAwayPeriod));
                    RaisePropertyChanged(nameof(IsAwayPeriodSelected));
                    RaisePropertyChanged("SelectedAwayPeriodFromDate");
                }
            }
        }
        public bool IsAwayPeriodSelected => SelectedAwayPeriod != null;

        /// <summary>
        /// History lists are replaced wholesale by the Load methods; the setters compare
        /// references, so assigning a freshly built list always raises a change.
        /// </summary>
        private List<CLMAssignment> clmAssignmentHistory = new List<CLMAssignment>();
        public List<CLMAssignment> CLMAssignmentHistory
        {
            get => clmAssignmentHistory;
            set
            {
                if (clmAssignmentHistory != value)
                {
                    clmAssignmentHistory = value;
                    RaisePropertyChanged(nameof(CLMAssignmentHistory));
                }
            }
        }
        private CLMAssignment selectedCLMHistory;
        public CLMAssignment SelectedCLMHistory
        {
            get => selectedCLMHistory;
            set
            {
                if (selectedCLMHistory != value)
                {
                    selectedCLMHistory = value;
                    RaisePropertyChanged(nameof(SelectedCLMHistory));
                }
            }
        }

        /// <summary>
        /// PublicTalk serves as the row type for the talk, assignment and duty histories alike;
        /// only some of its fields are filled for each.
        /// </summary>
        private List<PublicTalk> publicTalksHistory = new List<PublicTalk>();
        public List<PublicTalk> PublicTalksHistory
        {
            get => publicTalksHistory;
            set
            {
                if (publicTalksHistory != value)
                {
                    publicTalksHistory = value;
                    RaisePropertyChanged(nameof(PublicTalksHistory));
                }
            }
        }
        /// <summary>
        /// Selection within the talk history; DeleteSelectedPublicTalksHistory is enabled only
        /// while it is set.
        /// </summary>
        private PublicTalk selectedPublicTalksHistory;
        public PublicTalk SelectedPublicTalksHistory
        {
            get => selectedPublicTalksHistory;
            set
            {
                if (selectedPublicTalksHistory != value)
                {
                    selectedPublicTalksHistory = value;
                    RaisePropertyChanged(nameof(SelectedPublicTalksHistory));
                }
            }
        }

        private List<PublicTalk> assignmentHistory = new List<PublicTalk>();
        public List<PublicTalk> AssignmentHistory
        {
            get => assignmentHistory;
            set
            {
                if (assignmentHistory != value)
                {
                    assignmentHistory = value;
                    RaisePropertyChanged(nameof(AssignmentHistory));
                }
            }
        }
        /// <summary>
        /// Selection within the assignment history; DeleteSelectedAssignmentHistory uses its ID.
        /// </summary>
        private PublicTalk selectedAssignmentHistory;
        public PublicTalk SelectedAssignmentHistory
        {
            get => selectedAssignmentHistory;
            set
            {
                if (selectedAssignmentHistory != value)
                {
                    selectedAssignmentHistory = value;
                    RaisePropertyChanged(nameof(SelectedAssignmentHistory));
                }
            }
        }

        private List<PublicTalk> dutiesHistory = new List<PublicTalk>();
        public List<PublicTalk> DutiesHistory
        {
            get => dutiesHistory;
            set
            {
                if (dutiesHistory != value)
                {
                    dutiesHistory = value;
                    RaisePropertyChanged(nameof(DutiesHistory));
                }
            }
        }
        /// <summary>
        /// Selection within the duty history; DeleteSelectedDutyHistory uses its ID.
        /// </summary>
        private PublicTalk selectedDutyHistory;
        public PublicTalk SelectedDutyHistory
        {
            get => selectedDutyHistory;
            set
            {
                if (selectedDutyHistory != value)
                {
                    selectedDutyHistory = value;
                    RaisePropertyChanged(nameof(SelectedDutyHistory));
                }
            }
        }

        /// <summary>
        /// Starts locked and is forced back to true by RaisePersonPropertiesChanged on every
        /// selection, so an unlock lasts only for the person it was made on.
        /// </summary>
        private bool email1Locked = true;
        public bool Email1Locked
        {
            get => email1Locked; set
            {
                if (email1Locked != value)
                {
                    email1Locked = value;
                    RaisePropertyChanged(nameof(Email1Locked));
                    RaisePropertyChanged(nameof(CanEditEmail1));
                    RaisePropertyChanged(nameof(ShowLock));
                    RaisePropertyChanged(nameof(ShowUnlock));
                }
            }
        }
        /// <summary>
        /// Email 1 is editable for anyone not in SharedPersons; for a shared person it is editable
        /// only after UnlockEmail1 clears the lock.
        /// </summary>
        public bool CanEditEmail1 => SelectedPerson == null ? false : (!Model.SharedPersons.Any(a => a.ID == SelectedPerson.ID) || !Email1Locked);
        /// <summary>
        /// Unlock button shows only for shared persons while locked; ShowLock below is its exact
        /// opposite for shared persons, and both are false for everyone else.
        /// </summary>
        public bool ShowUnlock => SelectedPerson == null ? false : Model.SharedPersons.Any(a => a.ID == SelectedPerson.ID && Email1Locked);
        public bool ShowLock => SelectedPerson == null ? false : Model.SharedPersons.Any(a => a.ID == SelectedPerson.ID && !Email1Locked);
        /// <summary>
        /// The conditional binds last, so this reads as "not a family head and FamilyID &gt; 0": a
        /// head, a person with no family, or no selection all give false.
        /// </summary>
        public bool CanLinkAddressToFamily => SelectedPerson == null ? false : SelectedPerson.FamilyHead || SelectedPerson.FamilyID <= 0 ? false : true;
        /// <summary>
        /// Text of the address Model.GetPersonAddress resolves for the person, shown next to the
        /// link option.
        /// </summary>
        public string LinkedFamilyHeadAddress => Model.GetPersonAddress(SelectedPerson);
        public bool SelectedPersonLinkAddressToFamily
        {
            get => SelectedPerson?.LinkAddressToFamily ?? false;
            set
            {
                if (SelectedPerson != null && SelectedPerson.LinkAddressToFamily != value)
                {
                    SelectedPerson.LinkAddressToFamily = value;
                    // Turning linking on erases the person's own Address text; turning it off
                    // leaves the field empty rather than restoring it.
                    if (value) { SelectedPerson.Address = string.Empty; }
                    RaisePersonPropertiesChanged();
                }
            }
        }

        /// <summary>
        /// Only users with Edit access to person information may set the moved flag.
        /// </summary>
        public bool CanSetMoved => Model.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit;

        /// <summary>
        /// Set for the duration of Command_Geolocate_Process so the view can show progress while
        /// geocoding runs.
        /// </summary>
        private bool isProcessing;
        public bool IsProcessing
        {
            get => isProcessing;
            set
            {
                if (isProcessing != value)
                {
                    isProcessing = value;
                    RaisePropertyChanged(nameof(IsProcessing));
                }
            }
        }

        /// <summary>
        /// Binds the date the person first started preaching, stored as DateOfFirstMonth.
        /// </summary>
        public DateTime? SelectedPersonDateFirstStartedPreaching
        {
            get => SelectedPerson?.DateOfFirstMonth;
            set
            {
                if (SelectedPerson != null && SelectedPerson.DateOfFirstMonth != value)
                {
                    // A first-preaching date later than the baptism date is refused with a warning
                    // and the stored value is kept; for example, a first month after a baptism
                    // earlier that year is rejected, while an equal or earlier date is accepted.
                    if (value != null && SelectedPerson.DateOfBaptism != null && value.Value > SelectedPerson.DateOfBaptism.Value)
                    {
                        new Dialog_Confirmation(Model.ProgramUI.WarningDateFirstStartedPreachingBeforeDateImmersed) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                    }
                    else
                    {
                        SelectedPerson.DateOfFirstMonth = value;
                    }
                    // Raised on both paths, so after a rejection the control re-reads the
                    // unchanged stored date and drops the user's entry.
                    RaisePropertyChanged(nameof(SelectedPersonDateFirstStartedPreaching));
                }
            }
        }
        public PioneerStatusTypes SelectedPersonPioneerStatus
        {
            get => SelectedPerson?.PioneerStatus ?? PioneerStatusTypes.No;
            set
            {
                if (SelectedPerson != null && SelectedPerson.PioneerStatus != value)
                {
                    // The status is stored before the reports are adjusted, whether or not the
                    // user may edit the report group.
                    SelectedPerson.PioneerStatus = value;

                    // Only users allowed to edit this person's field service group touch the
                    // reports; others change the status alone.
                    if (value == PioneerStatusTypes.AuxiliaryPioneer && AccessRules.CanEditPublisherGroup(Model.UserAccess, SelectedPerson.FieldServiceGroupID))
                    {
                        // Reports dated from the first day of the current month onward are marked
                        // auxiliary pioneer; earlier months are left as they were.
                        foreach (PublisherReport pr in Model.PublisherReportsList.Where(a => a.Date >= new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1) && SelectedPerson.MatchesPersonIDOrID(a.PersonID)))
                        {
                            pr.AP = true;
                        }
                    }
                    else if (AccessRules.CanEditPublisherGroup(Model.UserAccess, SelectedPerson.FieldServiceGroupID))
                    {
                        // Any status other than auxiliary pioneer clears the AP mark on the same
                        // current and future reports.
                        foreach (PublisherReport pr in Model.PublisherReportsList.Where(a => a.Date >= new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1) && SelectedPerson.MatchesPersonIDOrID(a.PersonID)))
                        {
                            pr.AP = false;
                        }
                    }

                    RaisePropertyChanged(nameof(SelectedPersonPioneerStatus));
                }
            }
        }
        public bool SelectedPersonRemoved
        {
            get => SelectedPerson == null ? false : SelectedPerson.Removed;
            set
            {
                if (SelectedPerson != null && SelectedPerson.Removed != value)
                {
                    // Setting Removed goes through SetPersonAsMovedAway, which asks first and
                    // resets privileges and future assignments; clearing it just resets the flag.
                    // The property is raised either way, so a declined dialog snaps the checkbox
                    // back to false.
                    if (value) { SetPersonAsMovedAway(); } else { SelectedPerson.Removed = value; }
                    RaisePropertyChanged(nameof(SelectedPersonRemoved));
                }
            }
        }
        public bool SelectedPersonMoved
        {
            get => SelectedPerson == null ? false : SelectedPerson.Moved;
            set
            {
                if (SelectedPerson != null && SelectedPerson.Moved != value)
                {
                    // Marking as moved goes through SetPersonAsMoved and its outstanding-items
                    // check; un-marking clears the flag and sets ExpiryDate to DateTime.MinValue,
                    // undoing the six-month expiry that SetPersonAsMoved sets.
                    if (value) { SetPersonAsMoved(); } else { SelectedPerson.Moved = value; SelectedPerson.ExpiryDate = DateTime.MinValue; }
                    RaisePropertyChanged(nameof(SelectedPersonMoved));
                }
            }
        }
        public bool SelectedPersonDisableAppAccess
        {
            get => SelectedPerson == null ? false : SelectedPerson.DisableNWPAppAccess;
            set
            {
                if (SelectedPerson != null && SelectedPerson.DisableNWPAppAccess != value)
                {
                    // Disabling goes through DisableAppAccess, which confirms and removes the
                    // person's app account; the early return skips the notification here.
                    if (value) { DisableAppAccess(); return; }
                    SelectedPerson.DisableNWPAppAccess = value;
                    RaisePropertyChanged(nameof(SelectedPersonDisableAppAccess));
                }
            }
        }
        public bool SelectedPersonRemovePersonInformationFromApp
        {
            get => SelectedPerson == null ? false : SelectedPerson.RemovePersonalInformationFromApp;
            set
            {
                if (SelectedPerson != null && SelectedPerson.RemovePersonalInformationFromApp != value)
                {
                    // Turning removal on goes through RemovePersonalInformationFromApp, which sets
                    // the flag only after confirmation; turning it off clears the flag directly.
                    if (value) { RemovePersonalInformationFromApp(); return; }
                    SelectedPerson.RemovePersonalInformationFromApp = value;
                    RaisePropertyChanged(nameof(SelectedPersonRemovePersonInformationFromApp));
                }
            }
        }
        public bool SelectedPersonUseForPublicTalksLocal
        {
            get => SelectedPerson == null ? false : SelectedPerson.UseForPublicTalksLocal;
            set
            {
                if (SelectedPerson != null && SelectedPerson.UseForPublicTalksLocal != value)
                {
                    // Unchecking is refused while the person still has a local public talk
                    // assignment dated now or later; the match compares UserID with the person's
                    // ID directly.
                    if (!value && Model.AssignmentsList.Any(a => a.UserID == SelectedPerson.ID && a.Date >= DateTime.Now && a.Type == AssignmentTypes.LocalPublicTalk))
                    {
                        new Dialog_Confirmation(Model.ProgramUI.WarningPersonHasFuturePublicTalks) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                    }
                    else
                    {
                        SelectedPerson.UseForPublicTalksLocal = value;
                        RaisePropertyChanged(nameof(SelectedPersonUseForPublicTalksLocal));
                    }

                }
            }
        }
        public bool SelectedPersonUseForPublicTalksAway
        {
            get => SelectedPerson == null ? false : SelectedPerson.UseForPublicTalksAway;
            set
            {
                if (SelectedPerson != null && SelectedPerson.UseForPublicTalksAway != value)
                {
                    // Same rule for away talks: the flag cannot be cleared while a future away
                    // public talk assignment exists.
                    if (!value && Model.AssignmentsList.Any(a => a.UserID == SelectedPerson.ID && a.Date >= DateTime.Now && a.Type == AssignmentTypes.AwayPublicTalk))
                    {
                        new Dialog_Confirmation(Model.ProgramUI.WarningPersonHasFuturePublicTalks) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                    }
                    else
                    {
                        SelectedPerson.UseForPublicTalksAway = value;
                        RaisePropertyChanged(nameof(SelectedPersonUseForPublicTalksAway));
                    }

                }
            }
        }
        private string personSearchText = string.Empty;
        /// <summary>
        /// Search text for the person picker; each change re-raises the filtered list.
        /// </summary>
        public string PersonSearchText
        {
            get => personSearchText;
            set
            {
                if (personSearchText != value)
                {
                    personSearchText = value;
                    RaisePropertyChanged(nameof(PersonSearchText));
                    RaisePropertyChanged(nameof(PersonsFilteredBySearch));
                }
            }
        }
        /// <summary>
        /// Empty text returns the model's list itself; otherwise first, last or display name must
        /// contain the text, compared in upper case so the search ignores case ("ann" matches
        /// "Joanne").
        /// </summary>
        public List<Person> PersonsFilteredBySearch => PersonSearchText == string.Empty ? Model.PersonsListHere : Model.PersonsListHere.Where(a => a.FirstName.ToUpper().Contains(PersonSearchText.ToUpper()) || a.LastName.ToUpper().Contains(PersonSearchText.ToUpper()) || a.DisplayName.ToUpper().Contains(PersonSearchText.ToUpper())).ToList();

        private PublisherReport selectedLastPublisherReport;
        /// <summary>
        /// Selection in the last-publisher-record grid; it is stored and raised with no further
        /// effect here.
        /// </summary>
        public PublisherReport SelectedLastPublisherReport
        {
            get => selectedLastPublisherReport;
            set
            {
                if (selectedLastPublisherReport != value)
                {
                    selectedLastPublisherReport = value;
                    RaisePropertyChanged(nameof(SelectedLastPublisherReport));
                }
            }
        }
        private PublisherReport selectedPublisherReport;
        /// <summary>
        /// Picking a report row triggers PublisherReportSelected, which recomputes the month count
        /// and re-raises totals and averages.
        /// </summary>
        public PublisherReport SelectedPublisherReport
        {
            get => selectedPublisherReport;
            set
            {
                if (selectedPublisherReport != value)
                {
                    selectedPublisherReport = value;
                    RaisePropertyChanged(nameof(SelectedPublisherReport));
                    RaisePropertyChanged(nameof(IsSelectedPublisherReport));

                    PublisherReportSelected();
                }
            }
        }
        private int selectedServiceYear = DateTime.Now.Year;
        /// <summary>
        /// Service year whose reports are listed; starts at the current calendar year unless the
        /// constructor moves it on.
        /// </summary>
        public int SelectedServiceYear
        {
            get => selectedServiceYear;
            set
            {
                if (selectedServiceYear != value)
                {
                    selectedServiceYear = value;
                    RaisePropertyChanged(nameof(SelectedServiceYear));
                    // The reports must be reloaded for the new year before PublisherReportSelected
                    // recomputes totals from them.
                    RefreshPublisherReports();
                    PublisherReportSelected();
                }
            }
        }
        private int monthsForAverage = 1;
        /// <summary>
        /// Divisor for the three averages; starts at 1 and is recomputed by
        /// RecalculateMonthsForAverage.
        /// </summary>
        public int MonthsForAverage
        {
            get => monthsForAverage;
            set
            {
                if (monthsForAverage != value)
                {
                    monthsForAverage = value;
                    RaisePropertyChanged(nameof(MonthsForAverage));
                }
            }
        }
        private ObservableCollection<PublisherReport> personsPublisherReports = new ObservableCollection<PublisherReport>();
        /// <summary>
        /// Reports of the selected person for SelectedServiceYear, replaced as a whole by
        /// RefreshPublisherReports.
        /// </summary>
        public ObservableCollection<PublisherReport> PersonsPublisherReports
        {
            get => personsPublisherReports;
            set
            {
                if (personsPublisherReports != value)
                {
                    personsPublisherReports = value;
                    RaisePropertyChanged(nameof(PersonsPublisherReports));
                }
            }
        }
        /// <summary>
        /// Sums over the listed reports, counting a null entry as 0.
        /// </summary>
        public float TotalHours => PersonsPublisherReports == null ? 0 : PersonsPublisherReports.Sum(a => a.Hours.GetValueOrDefault());
        public int TotalBibleStudies => PersonsPublisherReports == null ? 0 : PersonsPublisherReports.Sum(a => a.BibleStudies.GetValueOrDefault());
        public int TotalCredit => PersonsPublisherReports == null ? 0 : PersonsPublisherReports.Sum(a => a.Credit.GetValueOrDefault());
        public string AverageHours
        {
            get
            {
                // Total divided by MonthsForAverage with two decimals in the current culture, e.g.
                // 30 hours over 4 months gives "7.50".
                return ((float)TotalHours / (float)MonthsForAverage).ToString("F2");
            }
        }
        public string AverageBibleStudies
        {
            get
            {
                return ((float)TotalBibleStudies / (float)MonthsForAverage).ToString("F2");
            }
        }
        public string AverageCredit
        {
            get
            {
                return ((float)TotalCredit / (float)MonthsForAverage).ToString("F2");
            }
        }

        /// <summary>
        /// Counts the whole months of the selected service year that have passed, starting no
        /// earlier than the person's first preaching month.
        /// </summary>
        public void RecalculateMonthsForAverage()
        {
            DateTime toDate1 = DateTime.Now;
            // Once September 1 of the service year has been reached, the count stops there, so a
            // finished year gives 12.
            if (DateTime.Now >= new DateTime(SelectedServiceYear, 9, 1))
            {
                toDate1 = new DateTime(SelectedServiceYear, 9, 1);
            }
            // The service year runs from September 1 of the previous calendar year.
            DateTime fromDate1 = new DateTime(SelectedServiceYear - 1, 9, 1);
            if (SelectedPerson != null)
            {
                if (SelectedPerson.DateOfFirstMonth != null)
                {
                    // A first preaching month later than that start moves the start forward to the
                    // first of that month.
                    if (new DateTime(SelectedPerson.DateOfFirstMonth.Value.Year, SelectedPerson.DateOfFirstMonth.Value.Month, 1) > fromDate1)
                    {
                        fromDate1 = new DateTime(SelectedPerson.DateOfFirstMonth.Value.Year, SelectedPerson.DateOfFirstMonth.Value.Month, 1);
                    }
                }
            }
            // Whole-month difference, the current month excluded: in mid-January of year Y for
            // service year Y, Sept 1 of Y-1 to January gives 12 + 1 - 9 = 4; with a first month of
            // November Y-1 it gives 12 + 1 - 11 = 2.
            MonthsForAverage = ((toDate1.Year - fromDate1.Year) * 12) + toDate1.Month - fromDate1.Month;
        }

        #region Commands

        /// <summary>
        /// Adding people is blocked in the free trial and without Edit access to person
        /// information.
        /// </summary>
        public bool CanAddPerson => Model.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.FreeTrial && Model.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit;
        public bool IsPersonSelected => SelectedPerson != null;
        public bool IsSelectedEmergencyContact => SelectedEmergencyContact != null;
        /// <summary>
        /// True only when a person is selected who is not the one set as SharedPersonID in the
        /// settings.
        /// </summary>
        public bool IsEditOthers => SelectedPerson == null ? false : Model.Settings.SharedPersonID == SelectedPerson.ID ? false : true;

        public Brush IsAwayColor => SelectedPerson == null || Model.IsPersonAwayOn(SelectedPerson.ID, DateTime.Now) ? Brushes.Black : Brushes.Red;
        /// <summary>
        /// Checks run in order: Privilege No gives no text, then inactive wins over irregular, and
        /// active is left over.
        /// </summary>
        public string SelectedPersonActiveText
        {
            get
            {
                if (SelectedPerson != null)
                {
                    if (SelectedPerson.Privilege == Privilege.No)
                    {
                        return string.Empty;
                    }
                    else if (!SelectedPerson.Active)
                    {
                        return Model.ProgramUI.Inactive;
                    }
                    else if (!SelectedPerson.Regular)
                    {
                        return Model.ProgramUI.Irregular;
                    }
                    else
                    {
                        return Model.ProgramUI.Active;
                    }
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        /// <summary>
        /// Unlike the text, the colour ignores Privilege: red for inactive, orange for irregular,
        /// green otherwise or with no selection.
        /// </summary>
        public Brush SelectedPersonActiveColor
        {
            get
            {
                if (SelectedPerson != null)
                {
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
                else
                {
                    return Brushes.DarkGreen;
                }
            }
        }
        public bool IsSelectedPublisherReport => SelectedPublisherReport != null;

        /// <summary>
        /// Each read builds a new RelayCommand; the second lambda is its can-execute check.
        /// </summary>
        public ICommand AddPerson
        {
            get
            {
                return new RelayCommand(
                    () => AddNewPerson(),
                    () => CanAddPerson);
            }
        }

        /// <summary>
        /// Checks the person limit for the licence, then creates, saves and selects a new person.
        /// </summary>
        public void AddNewPerson()
        {
            // Individual and Silver licences have the lower person cap and stop here with their
            // own message.
            if (Model.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.Individual || Model.RegistrationProcessor.ProgramStatus == ProgramStatusTypes.CongregationSilver)
            {
                if (Model.PersonsCount >= ProgramConstants.MAX_PERSONS_INDIVIDUAL_CONGREGATION_SILVER)
                {
                    new MessageDialog2(Model.ProgramUI.FeatureExceeded250Persons) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                    return;
                }
            }
            // Applies to every licence, so the lower-tier ones also pass this check.
            if (Model.PersonsCount >= ProgramConstants.MAX_PERSONS_CONGREGATION_GOLD)
            {
                new MessageDialog2(Model.ProgramUI.FeatureExceeded350Persons) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                return;
            }

            // New people start with the congregation's ID, a fresh unique ID, a random app PIN and
            // Female as gender.
            var person = new Person()
            {
                CongregationID = Model.Congregation.ID,
                ID = Model.GenerateUniquePersonId(),
                AppPIN = HelperMethods.GenerateRandomNumber(),
                Gender = Gender.Female
            };
            // Saved before the report months are added and before selection, so both steps find
            // the person in the model.
            Model.SavePerson(person, false, false);
            // A new person gets his publisher-record months now, as an edited one does when saved.
            Model.AddMissingPublisherReportMonths(person);
            Model.SelectedGroupIndex = 0;
            // The group filter is reset to the first entry and the list shown again, so the new
            // person is visible before it is selected.
            RaisePropertyChanged(nameof(PersonsFilteredBySearch));
            // Selecting last runs RaisePersonPropertiesChanged for the new person.
            SelectedPerson = person;
        }

        public ICommand DeletePerson
        {
            get
            {
                // The person matching the settings' SharedPersonID cannot be deleted, and deleting
                // needs Edit access outside the free trial.
                return new RelayCommand(
                    () => Command_DeletePerson(),
                    () => SelectedPerson != null && !SelectedPerson.MatchesPersonIDOrID(Model.Settings.SharedPersonID) && Model.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.FreeTrial && Model.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit);
            }
        }

        private void Command_DeletePerson()
        {
            // Deletion only proceeds when the outstanding-items check passes: no future public
            // talks, and the user confirms the remaining list.
            if (ValidateMoveToRemove())
            {
                Model.DeletePerson(SelectedPerson.ID);
                RaisePropertyChanged(nameof(PersonsFilteredBySearch));
            }
        }
        public ICommand NavigateAddress
        {
            get
            {
                return new RelayCommand(
                    () => Command_NavigateAddress(),
                    () => SelectedPerson != null);
            }
        }
        private void Command_NavigateAddress()
        {
            // Turns the model's address text into a query: HTML breaks and new lines become
            // commas, spaces become '+' and non-breaking space entities are dropped.
            string mapQuery = Model.GetPersonAddress(SelectedPerson).Replace("<br />", ", ").Replace(Environment.NewLine, ", ").Replace(' ', '+').Replace("&nbsp;", "");

            if (SelectedPerson.HasAddressCoordinates)
            {
                // Coordinates replace the text when present; decimal commas from the current
                // culture are turned into dots, so 52,37 becomes 52.37.
                mapQuery = SelectedPerson.AddressLatitude.ToString().Replace(',', '.') + "," + SelectedPerson.AddressLongitude.ToString().Replace(',', '.');
            }

            // Google Maps search URL with the text or "lat,long" as query.
            string url = "https://www.google.com/maps/search/?api=1&query=" + mapQuery;
            try
            {
                // Opening a URL this way asks the shell to use the default browser.
                System.Diagnostics.Process.Start(url);
            }
            catch (Exception)
            {
                try
                {
                    // Fallback when the shell cannot open the URL: Internet Explorer is started
                    // with it explicitly.
                    System.Diagnostics.Process.Start("IExplore.exe", url);
                }
                catch (Exception ex2)
                {
                    // When both attempts fail, the exception message is shown in a dialog on the
                    // UI thread.
                    Application.Current.Dispatcher.Invoke(() => { new MessageDialog(Model.ProgramUI.ComputerCannotOpenLink + Environment.NewLine + "Exception Message:" + Environment.NewLine + ex2.Message, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog(); });
                }
            }
        }
        public ICommand GeolocateAddress
        {
            get
            {
                // The async lambda runs geocoding for the selected person only; directVerify false
                // lets geocoding errors be shown.
                return new RelayCommand(
                    async () => await Command_Geolocate_Process(false),
                    () => SelectedPerson != null);
            }
        }
        public ICommand UnlockEmail1
        {
            get
            {
                // Unlocking asks for confirmation; a closed or declined dialog (null or false)
                // keeps the lock.
                return new RelayCommand(
                    () => { if (new MessageDialog4(Model.ProgramUI.WarningSharedPersonEditEmailMessage, Model.ProgramUI.AreYouSure, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() ?? false) { Email1Locked = false; } },
                    () => SelectedPerson != null && Email1Locked);
            }
        }
        public ICommand LockEmail1
        {
            get
            {
                // Re-locking needs no confirmation.
                return new RelayCommand(
                    () => Email1Locked = true,
                    () => SelectedPerson != null && !Email1Locked);
            }
        }
        public ICommand SetFamilyHead
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        // Reads FamilyHead after the checkbox has changed it. A person already in
                        // a family cannot become head here: the flag is reverted and a warning
                        // shown.
                        if (SelectedPerson.FamilyHead && SelectedPerson.FamilyID > 0)
                        {
                            SelectedPerson.FamilyHead = false;
                            new Dialog_Confirmation(Model.ProgramUI.WarningPersonAlreadyPartOfFamily) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                        }
                        else if (SelectedPerson.FamilyHead)
                        {
                            // A new head with no family gets a fresh family named after them,
                            // which becomes their FamilyID with address linking turned on; any
                            // family found for the current ID is deleted first.
                            if (SelectedFamily != null && SelectedFamily.ID > 0) { Model.DeleteFamily(SelectedFamily.ID); }
                            var newFamily = new Family { ID = Model.GenerateFamilyId(), FamilyHeadID = SelectedPerson.ID, Name = SelectedPerson.LastName + ", " + SelectedPerson.FirstName + "'s Family" };
                            Model.SaveFamily(newFamily, false);
                            SelectedPerson.FamilyID = newFamily.ID;
                            SelectedPerson.LinkAddressToFamily = true;
                        }
                        else
                        {
                            // Giving up headship asks whether to remove the family; if so, it is
                            // deleted and every person of this congregation in it, the selected
                            // one included, is detached and loses the head flag.
                            if ((new MessageDialog4(Model.ProgramUI.AlsoRemoveFamily, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() ?? false))
                            {
                                Model.DeleteFamily(SelectedPerson.FamilyID);
                                foreach (Person person in Model.PersonsList.Where(a => a.CongregationID == Model.Congregation.ID && a.FamilyID == SelectedPerson.FamilyID).ToList())
                                {
                                    person.FamilyID = 0;
                                    person.FamilyHead = false;
                                }
                                SelectedPerson.FamilyID = 0;
                                // FamilyID is already 0 here, so this setter does nothing;
                                // RaisePersonPropertiesChanged below refreshes the bindings
                                // instead.
                                SelectedFamilyID = 0;
                            }
                            // Runs whether or not the family was removed, so the former head no
                            // longer links to a family address.
                            SelectedPerson.LinkAddressToFamily = false;
                        }
                        // Refreshes every person-dependent binding, since family, address and
                        // linking may all have changed.
                        RaisePersonPropertiesChanged();
                    },
                    () => SelectedPerson != null);
            }
        }

        public ICommand OpenHistory
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        // All four histories are rebuilt and their selections cleared before the
                        // window opens, so nothing from another person is shown.
                        LoadCLMHistory();
                        LoadPublicTalksHistory();
                        LoadAssignmentHistory();
                        LoadDutiesHistory();
                        SelectedCLMHistory = null;
                        SelectedDutyHistory = null;
                        SelectedPublicTalksHistory = SelectedAssignmentHistory = null;
                        new BlankWindow() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                    },
                    () => SelectedPerson != null);
            }
        }
        public ICommand DeleteSelectedCLMHistory
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        // Each history delete needs the stronger "absolutely sure" confirmation;
                        // the list is then rebuilt from the model and the selection cleared.
                        if ((new MessageDialog5(Model.ProgramUI.WarningPermanentlyDeleteData, Model.ProgramUI.AreYouAbsolutelySure) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog()).GetValueOrDefault())
                        {
                            Model.DeleteCLMAssignment(SelectedCLMHistory.ID);
                            LoadCLMHistory();
                            SelectedCLMHistory = null;
                        }
                    },
                    () => SelectedCLMHistory != null && Model.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.FreeTrial && Model.UserAccess.ScheduleLifeAndMinistryMeetingAccess == ViewAccessTypes.Edit);
            }
        }
        public ICommand DeleteSelectedPublicTalksHistory
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        if ((new MessageDialog5(Model.ProgramUI.WarningPermanentlyDeleteData, Model.ProgramUI.AreYouAbsolutelySure) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog()).GetValueOrDefault())
                        {
                            // Talk entries carry the assignment's ID, so the assignment itself is
                            // deleted from the model.
                            Model.DeleteAssignmentById(SelectedPublicTalksHistory.ID);
                            LoadPublicTalksHistory();
                            SelectedPublicTalksHistory = null;
                        }

                    },
                    () => SelectedPublicTalksHistory != null && Model.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.FreeTrial && Model.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit);
            }
        }
        public ICommand DeleteSelectedAssignmentHistory
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        if ((new MessageDialog5(Model.ProgramUI.WarningPermanentlyDeleteData, Model.ProgramUI.AreYouAbsolutelySure) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog()).GetValueOrDefault())
                        {
                            // Non-talk assignments are checked against the same public talk
                            // scheduling access as talks.
                            Model.DeleteAssignmentById(SelectedAssignmentHistory.ID);
                            LoadAssignmentHistory();
                            SelectedAssignmentHistory = null;
                        }
                    },
                    () => SelectedAssignmentHistory != null && Model.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.FreeTrial && Model.UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit);
            }
        }
        public ICommand DeleteSelectedDutyHistory
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        if ((new MessageDialog5(Model.ProgramUI.WarningPermanentlyDeleteData, Model.ProgramUI.AreYouAbsolutelySure) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog()).GetValueOrDefault())
                        {
                            // Duty rows carry the duty's ID; deletion needs Edit access to duty
                            // scheduling.
                            Model.DeleteDutyById(SelectedDutyHistory.ID);
                            LoadDutiesHistory();
                            SelectedDutyHistory = null;
                        }
                    },
                    () => SelectedDutyHistory != null && Model.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.FreeTrial && Model.UserAccess.ScheduleDutiesAccess == ViewAccessTypes.Edit);
            }
        }
        public ICommand OpenAway
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        // Clears the selection and refreshes the list before the dialog so it
                        // opens on current data.
                        SelectedAwayPeriod = null;
                        RaisePropertyChanged(nameof(SelectedPersonAwayPeriods));
                        new AwayPeriodDialog() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();

                        if (SelectedPerson != null)
                        {
                            // Auto Extend Away Periods To A Week After Ending Date
                            foreach (var ap in Model.AwayPeriodsList.Where(a => SelectedPerson.MatchesPersonIDOrID(a.PersonID)).ToList())
                            {
                                // After the dialog closes, every away period of the person expires
                                // a week after it ends, e.g. ending on the 10th expires on the
                                // 17th.
                                ap.ExpiryDate = ap.ToDate.AddDays(7);
                            }

                            // Warn user about parts he cannot fulfill
                            string uldw = HelperMethods.GetPartsBetweenAllAwayDatesText(Model, SelectedPerson) + Environment.NewLine;
                            // The helper's text always has a new line appended, but
                            // IsNullOrWhiteSpace treats that as empty, so the dialog only appears
                            // when parts were found.
                            if (!string.IsNullOrWhiteSpace(uldw))
                            {
                                new InfoDialog(Model.ProgramUI.WarningPersonHasPartsWhileAway + Environment.NewLine + Environment.NewLine + SelectedPerson.DisplayName + Environment.NewLine + uldw, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                            }

                            // Offered only to a family head with a family and at least one away
                            // period.
                            if (SelectedPerson.FamilyHead && SelectedPerson.FamilyID > 0 && Model.AwayPeriodsList.Any(a => SelectedPerson.MatchesPersonIDOrID(a.PersonID)))
                            {
                                if (new MessageDialog4(Model.ProgramUI.AwayPeriodsApplyToAllFamilyMembers, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog().GetValueOrDefault())
                                {
                                    // Everyone else in the head's family across PersonsList; the
                                    // query runs anew on each enumeration.
                                    var otherPersons = Model.PersonsList.Where(a => a.ID != SelectedPerson.ID && SelectedPerson.FamilyID > 0 && a.FamilyID == SelectedPerson.FamilyID);
                                    // More than ten matching members asks for an extra
                                    // confirmation showing the first 50 characters of their names;
                                    // declining stops before anything is copied.
                                    if (otherPersons.Count() > 10)
                                    {
                                        var otherNames = string.Empty;
                                        foreach (var person in otherPersons)
                                        {
                                            otherNames += person.DisplayName + ", ";
                                        }
                                        if (!(new MessageDialog5(Model.ProgramUI.WarningHouseholdTooManyMembers + otherPersons.Count() + " " + Model.ProgramUI.Family + " " + SelectedPerson.FamilyID + Environment.NewLine + new string(otherNames.Take(50).ToArray()), Model.ProgramUI.AreYouAbsolutelySure) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog()).GetValueOrDefault())
                                        {
                                            return;
                                        }
                                    }

                                    // For each member, existing away periods are deleted and
                                    // replaced by copies of the head's, each with a new ID;
                                    // ExpiryDate is not copied.
                                    foreach (var person in Model.PersonsList.Where(a => a.ID != SelectedPerson.ID && SelectedPerson.FamilyID > 0 && a.FamilyID == SelectedPerson.FamilyID).ToList())
                                    {
                                        foreach (var ap in Model.AwayPeriodsList.Where(a => person.MatchesPersonIDOrID(a.PersonID)).ToList())
                                        {
                                            Model.DeleteAwayPeriod(ap.ID);
                                        }
                                        foreach (var ap in Model.AwayPeriodsList.Where(a => SelectedPerson.MatchesPersonIDOrID(a.PersonID)).ToList())
                                        {
                                            var nap = new AwayPeriod { ID = Model.GenerateUniqueAwayPeriodId(), PersonID = person.ID, FromDate = ap.FromDate, ToDate = ap.ToDate };
                                            Model.SaveAwayPeriod(nap, false);
                                        }
                                    }
                                }
                            }
                        }
                    },
                    () => SelectedPerson != null);
            }
        }
        public ICommand NewAwayPeriod
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        // A new period runs from now for seven days, is saved at once and becomes
                        // the selection so it can be edited.
                        SelectedAwayPeriod = new AwayPeriod { ID = Model.GenerateUniqueAwayPeriodId(), PersonID = SelectedPerson.ID, FromDate = DateTime.Now, ToDate = DateTime.Now.AddDays(7) };
                        Model.SaveAwayPeriod(SelectedAwayPeriod, false);
                        RaisePropertyChanged(nameof(SelectedPersonAwayPeriods));
                    },
                    () => SelectedPerson != null && Model.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.FreeTrial && Model.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit);
            }
        }
        public ICommand DeleteAwayPeriod
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        // Deletion needs the strong confirmation; the selection is cleared and the
                        // list re-read.
                        if ((new MessageDialog5(Model.ProgramUI.WarningPermanentlyDeleteData, Model.ProgramUI.AreYouAbsolutelySure) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog()).GetValueOrDefault())
                        {
                            Model.DeleteAwayPeriod(SelectedAwayPeriod.ID);
                            SelectedAwayPeriod = null;
                            RaisePropertyChanged(nameof(SelectedPersonAwayPeriods));
                        }
                    },
                    () => SelectedAwayPeriod != null && Model.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.FreeTrial && Model.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit);
            }
        }
        public ICommand NewEmergencyContactFromCongregation
        {
            get
            {
                return new RelayCommand(
                     () =>
                     {
                         // Clearing the search first makes the person picker start with everyone
                         // listed.
                         PersonSearchText = string.Empty;
                         // A contact is only created when the dialog returns true and a person was
                         // picked.
                         if ((new Dialog_Input_Person() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog()).GetValueOrDefault() && SelectedEmergencyContactPerson != null)
                         {
                             // A linked contact takes the picked person's name and ID and goes to
                             // the end of the list with Order = current count + 1, e.g. 4 when
                             // three exist.
                             SelectedEmergencyContact = new EmergencyContact
                             {
                                 ID = Model.GenerateUniqueEmergencyContactId(),
                                 PersonID = SelectedPerson.ID,
                                 CongregationPersonID = SelectedEmergencyContactPerson.ID,
                                 Order = EmergencyContacts.Count() + 1,
                                 Name = SelectedEmergencyContactPerson.DisplayName,
                                 CongregationPerson = true
                             };
                             Model.SaveEmergencyContact(SelectedEmergencyContact, false);
                             RaisePropertyChanged(nameof(EmergencyContacts));
                         }
                     },
                     () => SelectedPerson != null && Model.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.FreeTrial && Model.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit);
            }
        }
        public ICommand NewEmergencyContactFromOther
        {
            get
            {
                return new RelayCommand(
                     () =>
                     {
                         // A free-text contact starts with a name made of two joined UI strings
                         // and goes to the end of the order.
                         SelectedEmergencyContact = new EmergencyContact { ID = Model.GenerateUniqueEmergencyContactId(), PersonID = SelectedPerson.ID, Name = Model.ProgramUI.Congregation + Model.ProgramUI.Name, Order = EmergencyContacts.Count() + 1 };
                         Model.SaveEmergencyContact(SelectedEmergencyContact, false);
                         RaisePropertyChanged(nameof(EmergencyContacts));
                     },
                     () => SelectedPerson != null && Model.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.FreeTrial && Model.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit);
            }
        }
        public ICommand CopyEmergencyContactsFromFamilyHead
        {
            get
            {
                return new RelayCommand(
                     () =>
                     {
                         // Replacement is confirmed first because the person's existing contacts
                         // are deleted.
                         if ((new MessageDialog5(Model.ProgramUI.WarningPermanentlyDeleteData, Model.ProgramUI.AreYouAbsolutelySure) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog()).GetValueOrDefault())
                         {
                             // The head is the first person here with the same FamilyID and the
                             // FamilyHead flag; without one nothing is deleted and a warning is
                             // shown.
                             var FamilyHead = Model.PersonsListHere.FirstOrDefault(a => a.FamilyID == SelectedPerson.FamilyID && a.FamilyHead);
                             if (FamilyHead != null)
                             {
                                 foreach (var ec in Model.EmergencyContactsList.Where(a => SelectedPerson.MatchesPersonIDOrID(a.PersonID)).ToList())
                                 {
                                     Model.DeleteEmergencyContact(ec.ID);
                                 }
                                 foreach (var ec in Model.EmergencyContactsList.Where(a => FamilyHead.MatchesPersonIDOrID(a.PersonID)).ToList())
                                 {
                                     // Copies each of the head's contacts with the copy
                                     // constructor, giving it a new ID and the selected person as
                                     // owner; Order comes along from the head's contact.
                                     var nec = new EmergencyContact(ec) { ID = Model.GenerateUniqueEmergencyContactId(), PersonID = SelectedPerson.ID };
                                     Model.SaveEmergencyContact(nec, false);
                                 }
                             }
                             else
                             {
                                 new Dialog_Confirmation(Model.ProgramUI.WarningFamilyHeadNotSet) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                             }

                             SelectedEmergencyContact = null;
                             RaisePropertyChanged(nameof(EmergencyContacts));
                         }
                     },
                     () => SelectedPerson != null && !SelectedPerson.FamilyHead && SelectedPerson.FamilyID > 0 && Model.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.FreeTrial && Model.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit);
            }
        }
        public ICommand LinkEmergencyContact
        {
            get
            {
                return new RelayCommand(
                     () =>
                     {
                         PersonSearchText = string.Empty;
                         if (SelectedEmergencyContact != null && !string.IsNullOrWhiteSpace(SelectedEmergencyContact.Name))
                         {
                             // Preselects in the picker the first person whose display name
                             // contains the contact's free-text name; this comparison is
                             // case-sensitive.
                             SelectedEmergencyContactPerson = PersonsFilteredBySearch.FirstOrDefault(a => a.DisplayName.Contains(SelectedEmergencyContact.Name));
                         }

                         // On confirm the contact is pointed at the picked person; its name and
                         // numbers are left as they are.
                         if ((new Dialog_Input_Person() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog()).GetValueOrDefault() && SelectedEmergencyContactPerson != null)
                         {
                             SelectedEmergencyContact.CongregationPersonID = SelectedEmergencyContactPerson.ID;
                             RaisePropertyChanged(nameof(EmergencyContacts));
                             RaisePropertyChanged(nameof(SelectedEmergencyContactCongregationPerson));
                             RaisePropertyChanged("SelectedEmergencyContactTextBoxIsReadOnly");
                         }
                     },
                     () => SelectedPerson != null && SelectedEmergencyContact != null && !LinkedPersonSelected && Model.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.FreeTrial && Model.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit);
            }
        }
        public ICommand UnlinkEmergencyContact
        {
            get
            {
                return new RelayCommand(
                     () =>
                     {
                         // On confirm the linked person's name, mobile, home phone and email are
                         // copied into the contact as plain text before the link is cleared, so
                         // the details survive the unlink.
                         if ((new NoticeDialog(Model.ProgramUI.AreYouSure, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog()).GetValueOrDefault())
                         {
                             var linkedPerson = Model.PersonsList.FirstOrDefault(a => a.MatchesPersonIDOrID(SelectedEmergencyContact.CongregationPersonID));
                             if (linkedPerson != null)
                             {
                                 SelectedEmergencyContact.Name = linkedPerson.DisplayName;
                                 SelectedEmergencyContact.Mobile = linkedPerson.PhoneMobile;
                                 SelectedEmergencyContact.Phone = linkedPerson.PhoneHome;
                                 SelectedEmergencyContact.Email = linkedPerson.Email;
                             }
                             SelectedEmergencyContact.CongregationPersonID = 0;
                             SelectedEmergencyContact.CongregationPerson = false;
                         }
                         // Raised even when the dialog is declined, so the bindings re-read the
                         // contact either way.
                         RaisePropertyChanged(nameof(SelectedEmergencyContact));
                         RaisePropertyChanged(nameof(SelectedEmergencyContactCongregationPerson));
                         RaisePropertyChanged("SelectedEmergencyContactTextBoxIsReadOnly");
                     },
                     () => SelectedPerson != null && LinkedPersonSelected && Model.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.FreeTrial && Model.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit);
            }
        }
        public ICommand DeleteEmergencyContact
        {
            get
            {
                return new RelayCommand(
                     () =>
                     {
                         if ((new MessageDialog5(Model.ProgramUI.WarningPermanentlyDeleteData, Model.ProgramUI.AreYouAbsolutelySure) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog()).GetValueOrDefault())
                         {
                             Model.DeleteEmergencyContact(SelectedEmergencyContact.ID);
                             SelectedEmergencyContact = null;
                             RaisePropertyChanged(nameof(EmergencyContacts));
                         }
                     },
                     () => SelectedEmergencyContact != null && Model.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.FreeTrial && Model.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit);
            }
        }
        public ICommand EmergencyContactOrderUp
        {
            get
            {
                return new RelayCommand(
                     () =>
                     {
                         // Positions come from the Order-sorted list; moving up swaps Order with
                         // the previous entry, e.g. orders 1,2,3 with the third selected become
                         // 1,3,2 after the next re-read.
                         var index = EmergencyContacts.IndexOf(SelectedEmergencyContact);
                         if (index != 0)
                         {
                             var prevEC = EmergencyContacts[index - 1];
                             if (prevEC != null) { prevEC.Order += 1; }
                             SelectedEmergencyContact.Order -= 1;
                             RaisePropertyChanged(nameof(EmergencyContacts));
                         }

                     },
                     () => SelectedEmergencyContact != null && Model.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.FreeTrial && Model.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit);
            }
        }
        public ICommand EmergencyContactOrderDown
        {
            get
            {
                return new RelayCommand(
                     () =>
                     {
                         // Mirror of moving up: the next entry's Order drops by one and the
                         // selected one's rises by one, unless it is already last.
                         var index = EmergencyContacts.IndexOf(SelectedEmergencyContact);
                         if (index != EmergencyContacts.Count - 1)
                         {
                             var nextEC = EmergencyContacts[index + 1];
                             if (nextEC != null) { nextEC.Order -= 1; }
                             SelectedEmergencyContact.Order += 1;
                             RaisePropertyChanged(nameof(EmergencyContacts));
                         }

                     },
                     () => SelectedEmergencyContact != null && Model.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.FreeTrial && Model.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit);
            }
        }
        public ICommand OpenLastPublisherRecord
        {
            get
            {
                return new RelayCommand(
                     () =>
                     {
                         // An incomplete record (fewer than 12 months) is rebuilt as twelve empty
                         // monthly reports running September to August, but only by users who may
                         // edit the person's group.
                         if (SelectedPerson.LastPublisherRecord.Count < 12 && AccessRules.CanEditPublisherGroup(Model.UserAccess, SelectedPerson.FieldServiceGroupID))
                         {
                             SelectedPerson.LastPublisherRecord.Clear();
                             SelectedPerson.LastPublisherRecord.Add(new PublisherReport { Date = new DateTime(2000, 9, 1), PersonID = SelectedPerson.ID });
                             SelectedPerson.LastPublisherRecord.Add(new PublisherReport { Date = new DateTime(2000, 10, 1), PersonID = SelectedPerson.ID });
                             SelectedPerson.LastPublisherRecord.Add(new PublisherReport { Date = new DateTime(2000, 11, 1), PersonID = SelectedPerson.ID });
                             SelectedPerson.LastPublisherRecord.Add(new PublisherReport { Date = new DateTime(2000, 12, 1), PersonID = SelectedPerson.ID });
                             SelectedPerson.LastPublisherRecord.Add(new PublisherReport { Date = new DateTime(2001, 1, 1), PersonID = SelectedPerson.ID });
                             SelectedPerson.LastPublisherRecord.Add(new PublisherReport { Date = new DateTime(2001, 2, 1), PersonID = SelectedPerson.ID });
                             SelectedPerson.LastPublisherRecord.Add(new PublisherReport { Date = new DateTime(2001, 3, 1), PersonID = SelectedPerson.ID });
                             SelectedPerson.LastPublisherRecord.Add(new PublisherReport { Date = new DateTime(2001, 4, 1), PersonID = SelectedPerson.ID });
                             SelectedPerson.LastPublisherRecord.Add(new PublisherReport { Date = new DateTime(2001, 5, 1), PersonID = SelectedPerson.ID });
                             SelectedPerson.LastPublisherRecord.Add(new PublisherReport { Date = new DateTime(2001, 6, 1), PersonID = SelectedPerson.ID });
                             SelectedPerson.LastPublisherRecord.Add(new PublisherReport { Date = new DateTime(2001, 7, 1), PersonID = SelectedPerson.ID });
                             SelectedPerson.LastPublisherRecord.Add(new PublisherReport { Date = new DateTime(2001, 8, 1), PersonID = SelectedPerson.ID });
                         }
                         // Each report is handed to the diagnostic log before the grid opens, and
                         // after it closes six editable fields are passed to RecordFieldChange.
                         foreach (var report in SelectedPerson.LastPublisherRecord)
                         {
                             DiagnosticLogHelper.RememberRecord(report);
                         }
                         new GridKeyNavigationWindow() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                         foreach (var report in SelectedPerson.LastPublisherRecord)
                         {
                             DiagnosticLogHelper.RecordFieldChange(report, nameof(report.BibleStudies));
                             DiagnosticLogHelper.RecordFieldChange(report, nameof(report.Credit));
                             DiagnosticLogHelper.RecordFieldChange(report, nameof(report.Hours));
                             DiagnosticLogHelper.RecordFieldChange(report, nameof(report.AP));
                             DiagnosticLogHelper.RecordFieldChange(report, nameof(report.Remarks));
                             DiagnosticLogHelper.RecordFieldChange(report, nameof(report.SharedInMinistry));
                         }
                         // The person is told the record changed only if the user may edit the
                         // group.
                         if (AccessRules.CanEditPublisherGroup(Model.UserAccess, SelectedPerson.FieldServiceGroupID))
                         {
                             SelectedPerson.LastPublisherRecordUpdated();
                         }
                     },
                     () => SelectedPerson != null);
            }
        }
        public ICommand CopyToLastPublisherRecord
        {
            get
            {
                // Available only for inactive publishers (Privilege not No) when the user may edit
                // the group.
                return new RelayCommand(
                     () =>
                     {
                         if ((new NoticeDialog(Model.ProgramUI.AreYouSure, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog()).GetValueOrDefault())
                         {
                             SelectedPerson.LastPublisherRecord.Clear();
                             // The record is filled with the same report objects listed for the
                             // selected service year, oldest first, and that year is stored with
                             // it.
                             foreach (var report in PersonsPublisherReports.OrderBy(a => a.Date))
                             {
                                 SelectedPerson.LastPublisherRecord.Add(report);
                             }
                             SelectedPerson.LastPublisherRecordServiceYear = SelectedServiceYear;
                             SelectedPerson.LastPublisherRecordUpdated();
                             new MessageDialog2(Model.ProgramUI.Completed) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                         }
                     },
                     () => SelectedPerson != null && SelectedPerson.Privilege != Privilege.No && !SelectedPerson.Active && AccessRules.CanEditPublisherGroup(Model.UserAccess, SelectedPerson.FieldServiceGroupID));
            }
        }
        public ICommand ChangeActiveStatus
        {
            get
            {
                return new RelayCommand(
                     () =>
                     {
                         if ((new NoticeDialog(Model.ProgramUI.AreYouSure, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog()).GetValueOrDefault())
                         {
                             // On confirmation an active person's saved last record is cleared and
                             // its service year reset to 0, when the user may edit the group.
                             if (SelectedPerson.Active && AccessRules.CanEditPublisherGroup(Model.UserAccess, SelectedPerson.FieldServiceGroupID))
                             {
                                 SelectedPerson.LastPublisherRecord.Clear();
                                 SelectedPerson.LastPublisherRecordServiceYear = 0;
                             }
                         }
                         else
                         {
                             SelectedPerson.Active = !SelectedPerson.Active;
                         }
                     },
                     () => SelectedPerson != null);
            }
        }

        public ICommand CheckGroupOverseerServant
        {
            get
            {
                return new RelayCommand(
                    () => Command_CheckGroupOverseerServant(),
                    () => SelectedPerson != null && SelectedPerson.FieldServiceGroupID > 0 ? true : false);
            }
        }

        private void Command_CheckGroupOverseerServant()
        {
            // Only warns: another person in the same group with the Overseer responsibility is
            // named, and nothing is changed.
            var fieldServiceGroupOverseer = Model.PersonsListHere.FirstOrDefault(a => a.FieldServiceGroupID == SelectedPerson.FieldServiceGroupID && a.ID != SelectedPerson.ID && a.GroupResponsibility == GroupResponsibilities.Overseer);
            if (fieldServiceGroupOverseer != null)
            {
                new Dialog_Confirmation(Model.ProgramUI.WarningGroupAlreadyHasOverseer + ": " + fieldServiceGroupOverseer.DisplayName + ".") { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            }
        }
        public ICommand CheckGroupAssistant
        {
            get
            {
                return new RelayCommand(
                    () => Command_CheckGroupAssistant(),
                    () => SelectedPerson != null && SelectedPerson.FieldServiceGroupID > 0 ? true : false);
            }
        }
        private void Command_CheckGroupAssistant()
        {
            // Same check for the Assistant responsibility.
            var fieldServiceGroupAssistant = Model.PersonsListHere.FirstOrDefault(a => a.FieldServiceGroupID == SelectedPerson.FieldServiceGroupID && a.ID != SelectedPerson.ID && a.GroupResponsibility == GroupResponsibilities.Assistant);
            if (fieldServiceGroupAssistant != null)
            {
                new Dialog_Confirmation(Model.ProgramUI.WarningGroupAlreadyHasAssistant + ": " + fieldServiceGroupAssistant.DisplayName + ".") { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            }
        }

        public ICommand CheckAllTreasures
        {
            get
            {
                return new RelayCommand<bool?>(
                    (Boolean? checkAll) => Command_CheckAllTreasures(checkAll),
                    (Boolean? checkAll) => SelectedPerson != null);
            }
        }
        private void Command_CheckAllTreasures(bool? checkAll)
        {
            // Only true sets the flags; false and null both clear this whole set.
            if (checkAll == true)
            {
                SelectedPerson.UseForTreasuresGems = SelectedPerson.UseForTreasuresBR = SelectedPerson.UseForTreasuresTalk = SelectedPerson.UseForPrayers = SelectedPerson.UseForAuxiliaryCounselor = SelectedPerson.UseForChairman = true;
            }
            else
            {
                SelectedPerson.UseForTreasuresGems = SelectedPerson.UseForTreasuresBR = SelectedPerson.UseForTreasuresTalk = SelectedPerson.UseForPrayers = SelectedPerson.UseForAuxiliaryCounselor = SelectedPerson.UseForChairman = false;
            }
        }
        public ICommand CheckAllApply
        {
            get
            {
                return new RelayCommand<bool?>(
                    (Boolean? checkAll) => Command_CheckAllApply(checkAll),
                    (Boolean? checkAll) => SelectedPerson != null);
            }
        }
        /// <summary>
        /// Same pattern for the apply-yourself set, which includes the CLMStudent flag.
        /// </summary>
        private void Command_CheckAllApply(bool? checkAll)
        {
            if (checkAll == true)
            {
                SelectedPerson.CLMStudent = SelectedPerson.UseForApplyIC = SelectedPerson.UseForApplyRV = SelectedPerson.UseForApplyBS = SelectedPerson.UseForApplyExplaining = SelectedPerson.UseForApplyAssistant = SelectedPerson.UseForApplyStudentTalk = true;
            }
            else
            {
                SelectedPerson.CLMStudent = SelectedPerson.UseForApplyIC = SelectedPerson.UseForApplyRV = SelectedPerson.UseForApplyBS = SelectedPerson.UseForApplyExplaining = SelectedPerson.UseForApplyAssistant = SelectedPerson.UseForApplyStudentTalk = false;
            }
        }
        public ICommand CheckAllLiving
        {
            get
            {
                return new RelayCommand<bool?>(
                    (Boolean? checkAll) => Command_CheckAllLiving(checkAll),
                    (Boolean? checkAll) => SelectedPerson != null);
            }
        }
        /// <summary>
        /// Living-part set: living parts, CBS and CBS reader.
        /// </summary>
        private void Command_CheckAllLiving(bool? checkAll)
        {
            if (checkAll == true)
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
            get
            {
                return new RelayCommand<bool?>(
                    (Boolean? checkAll) => Command_CheckAllPublicTalks(checkAll),
                    (Boolean? checkAll) => SelectedPerson != null);
            }
        }
        /// <summary>
        /// Weekend set, including both public talk flags; these are written on the person directly,
        /// not through the guarded properties above.
        /// </summary>
        private void Command_CheckAllPublicTalks(bool? checkAll)
        {
            if (checkAll == true)
            {
                SelectedPerson.UseForCustomWeekendAssignment2 = SelectedPerson.UseForHospitality = SelectedPerson.UseForCustomWeekendAssignment1 = SelectedPerson.UseForPublicTalksAway = SelectedPerson.UseForPublicTalksLocal = SelectedPerson.UseForWatchtowerReader = SelectedPerson.UseForWeekendChairman = true;
            }
            else
            {
                SelectedPerson.UseForCustomWeekendAssignment2 = SelectedPerson.UseForHospitality = SelectedPerson.UseForCustomWeekendAssignment1 = SelectedPerson.UseForPublicTalksAway = SelectedPerson.UseForPublicTalksLocal = SelectedPerson.UseForWatchtowerReader = SelectedPerson.UseForWeekendChairman = false;
            }
        }
        public ICommand CheckAllFieldService
        {
            get
            {
                return new RelayCommand<bool?>(
                    (Boolean? checkAll) => Command_CheckAllFieldService(checkAll),
                    (Boolean? checkAll) => SelectedPerson != null);
            }
        }
        /// <summary>
        /// Field service set, including public witnessing and its key person flag.
        /// </summary>
        private void Command_CheckAllFieldService(bool? checkAll)
        {
            if (checkAll == true)
            {
                SelectedPerson.UseForConductFSGroups = SelectedPerson.UseForFSPrayers = SelectedPerson.UseForCustomFS = SelectedPerson.UseForPublicWitnessing = SelectedPerson.UseForPublicWitnessingKeyPerson = true;
            }
            else
            {
                SelectedPerson.UseForConductFSGroups = SelectedPerson.UseForFSPrayers = SelectedPerson.UseForCustomFS = SelectedPerson.UseForPublicWitnessing = SelectedPerson.UseForPublicWitnessingKeyPerson = false;
            }
        }
        public ICommand CheckAllDuties
        {
            get
            {
                return new RelayCommand<bool?>(
                    (Boolean? checkAll) => Command_CheckAllDuties(checkAll),
                    (Boolean? checkAll) => SelectedPerson != null);
            }
        }
        /// <summary>
        /// Duty set: all nine numbered duties plus maintenance.
        /// </summary>
        private void Command_CheckAllDuties(bool? checkAll)
        {
            if (checkAll == true)
            {
                SelectedPerson.UseForDuty1 = SelectedPerson.UseForDuty2 = SelectedPerson.UseForDuty3 = SelectedPerson.UseForDuty4 = SelectedPerson.UseForDuty5 = SelectedPerson.UseForDuty6 = SelectedPerson.UseForDuty7 = SelectedPerson.UseForDuty8 = SelectedPerson.UseForDuty9 = SelectedPerson.UseForMaintenance = true;
            }
            else
            {
                SelectedPerson.UseForDuty1 = SelectedPerson.UseForDuty2 = SelectedPerson.UseForDuty3 = SelectedPerson.UseForDuty4 = SelectedPerson.UseForDuty5 = SelectedPerson.UseForDuty6 = SelectedPerson.UseForDuty7 = SelectedPerson.UseForDuty8 = SelectedPerson.UseForDuty9 = SelectedPerson.UseForMaintenance = false;
            }
        }
        public ICommand CheckAllCleaningGardenCare
        {
            get
            {
                return new RelayCommand<bool?>(
                    (Boolean? checkAll) =>
                    {
                        // Cleaning and garden care set, handled inline rather than through a
                        // helper method.
                        if (checkAll == true)
                        {
                            SelectedPerson.UseForCleaningType1 = SelectedPerson.UseForCleaningType2 = SelectedPerson.UseForCleaningType3 = SelectedPerson.UseForCleaningType4 = SelectedPerson.UseForGardenCareType1 = SelectedPerson.UseForGardenCareType2 = true;
                        }
                        else
                        {
                            SelectedPerson.UseForCleaningType1 = SelectedPerson.UseForCleaningType2 = SelectedPerson.UseForCleaningType3 = SelectedPerson.UseForCleaningType4 = SelectedPerson.UseForGardenCareType1 = SelectedPerson.UseForGardenCareType2 = false;
                        }

                    },
                    (Boolean? checkAll) => SelectedPerson != null);
            }
        }
        public ICommand ClearPublisherRecordMonth
        {
            get
            {
                return new RelayCommand(
                     () =>
                     {
                         if ((new NoticeDialog(Model.ProgramUI.AreYouSure, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog()).GetValueOrDefault())
                         {
                             // Empties the selected month: not shared, no studies, credit or
                             // hours, blank remarks; the report itself stays in the list.
                             SelectedPublisherReport.SharedInMinistry = false;
                             SelectedPublisherReport.BibleStudies = SelectedPublisherReport.Credit = null;
                             SelectedPublisherReport.Hours = null;
                             SelectedPublisherReport.Remarks = string.Empty;
                         }
                     },
                     () => SelectedPerson != null && SelectedPublisherReport != null && Model.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.FreeTrial && AccessRules.CanEditPublisherGroup(Model.UserAccess, SelectedPerson.FieldServiceGroupID));
            }
        }
        public ICommand ClearNonPioneerHours
        {
            get
            {
                return new RelayCommand(
                     () =>
                     {
                         if ((new MessageDialog4(Model.ProgramUI.ClearNonPioneerHoursExplanation, Model.ProgramUI.AreYouAbsolutelySure, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog()).GetValueOrDefault())
                         {
                             // Goes over every report of the person with hours and no AP mark, in
                             // all service years.
                             foreach (var pr in Model.PublisherReportsList.Where(a => SelectedPerson.MatchesPersonIDOrID(a.PersonID) && a.Hours != null && !a.AP))
                             {
                                 // Hours are cleared for everyone except IsRPSPFM persons, whose
                                 // hours are cleared only for reports dated before DateOfRP; with
                                 // no DateOfRP they are kept.
                                 if (!SelectedPerson.IsRPSPFM)
                                 {
                                     pr.Hours = null;
                                 }
                                 else if (SelectedPerson.IsRPSPFM && SelectedPerson.DateOfRP != null && SelectedPerson.DateOfRP.Value.Date > pr.Date.Date)
                                 {
                                     pr.Hours = null;
                                 }
                             }
                         }
                     },
                     () => SelectedPerson != null && Model.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.FreeTrial && AccessRules.CanEditPublisherGroup(Model.UserAccess, SelectedPerson.FieldServiceGroupID));
            }
        }
        #endregion
        #endregion

        #region Raisings/Selections
        /// <summary>
        /// FindIndex returns -1 when the person's group is not in the list; the property setter
        /// then looks up a null group and leaves the person's group ID unchanged.
        /// </summary>
        private void UpdateSelectedFieldServiceGroupIndex()
        {
            if (SelectedPerson != null)
            {
                SelectedFieldServiceGroupIndex = Model.FieldServiceGroupsListWithUnassigned.FindIndex(a => a.ID == SelectedPerson.FieldServiceGroupID);
                return;
            }
            // With no person the index falls back to the first entry.
            SelectedFieldServiceGroupIndex = 0;
        }
        private void SelectedFieldServiceGroupChanged(int oldValue, int newValue)
        {
            // Looked up by position; an index of -1 or past the end gives null and nothing is
            // written.
            var selectedValueFSSGroup = Model.FieldServiceGroupsListWithUnassigned.ElementAtOrDefault(newValue);

            if (SelectedPerson != null && selectedValueFSSGroup != null && SelectedPerson.FieldServiceGroupID != selectedValueFSSGroup.ID)
            {
                SelectedPerson.FieldServiceGroupID = selectedValueFSSGroup.ID;
            }
        }
        /// <summary>
        /// Re-raises every person-dependent binding; it runs on selection and after family or
        /// address changes.
        /// </summary>
        public void RaisePersonPropertiesChanged()
        {
            RaisePropertyChanged(nameof(IsSelectedPersonInactive));
            RaisePropertyChanged(nameof(SelectedPersonActiveText));
            RaisePropertyChanged(nameof(SelectedPersonActiveColor));
            RaisePropertyChanged(nameof(EmergencyContacts));
            RaisePropertyChanged(nameof(SelectedEmergencyContact));
            RaisePropertyChanged(nameof(SelectedEmergencyContactCongregationPerson));
            RaisePropertyChanged(nameof(SelectedPersonRemoved));
            RaisePropertyChanged(nameof(SelectedPersonMoved));
            RaisePropertyChanged(nameof(SelectedPersonDisableAppAccess));
            RaisePropertyChanged(nameof(SelectedPersonRemovePersonInformationFromApp));
            RaisePropertyChanged("SelectedPersonFamilyHead");
            RaisePropertyChanged("SelectedPersonAddress");
            RaisePropertyChanged(nameof(SelectedPersonDateFirstStartedPreaching));
            RaisePropertyChanged(nameof(SelectedPersonAwayPeriods));
            // Resets the email lock so an unlock never carries over to another person.
            Email1Locked = true;
            RaisePropertyChanged(nameof(CanEditEmail1));
            RaisePropertyChanged(nameof(ShowLock));
            RaisePropertyChanged(nameof(ShowUnlock));
            // The group index is synced before the reports are reloaded, and the reports before
            // PublisherReportSelected, so the totals are computed from the new person's list.
            UpdateSelectedFieldServiceGroupIndex();
            RefreshPublisherReports();
            PublisherReportSelected();
            RaisePropertyChanged(nameof(SelectedFamilyID));
            RaisePropertyChanged("CanSetFamilyHead");
            RaisePropertyChanged(nameof(SelectedPersonLinkAddressToFamily));
            RaisePropertyChanged(nameof(SelectedPersonPioneerStatus));
            RaisePropertyChanged(nameof(SelectedPersonUseForPublicTalksLocal));
            RaisePropertyChanged(nameof(SelectedPersonUseForPublicTalksAway));
        }
        /// <summary>
        /// Lists the selected person's reports of the selected service year, oldest month first.
        /// </summary>
        private void RefreshPublisherReports()
        {
            PersonsPublisherReports = SelectedPerson == null ? new ObservableCollection<PublisherReport>() : new ObservableCollection<PublisherReport>(Model.PublisherReportsList.Where(a => SelectedPerson.MatchesPersonIDOrID(a.PersonID) && HelperMethods.DateToServiceYear(a.Date) == SelectedServiceYear).OrderBy(a => a.Date));
        }

        /// <summary>
        /// Recomputes the month divisor first so the three averages raised afterwards use it.
        /// </summary>
        private void PublisherReportSelected()
        {
            RecalculateMonthsForAverage();
            RaisePropertyChanged(nameof(TotalHours));
            RaisePropertyChanged(nameof(TotalBibleStudies));
            RaisePropertyChanged(nameof(TotalCredit));
            RaisePropertyChanged(nameof(AverageHours));
            RaisePropertyChanged(nameof(AverageBibleStudies));
            RaisePropertyChanged(nameof(AverageCredit));
        }
        #endregion
        #region Methods

        private async Task Command_Geolocate_Process(bool directVerify)
        {
            // Geocoding runs only under the Gold licence or the free trial; other licences get a
            // message and stop.
            if (Model.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.CongregationGold && Model.RegistrationProcessor.ProgramStatus != ProgramStatusTypes.FreeTrial)
            {
                new MessageDialog2(Model.ProgramUI.FeatureAvailableInCongregationGold) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                return;
            }

            var person = SelectedPerson;
            // Active people other than this one who have their own non-blank address, no
            // coordinates and no family link can be geocoded in the same run if the user agrees.
            var personsWithoutCoordinates = GetPersonsWithoutCoordinates(person);
            var verifyOtherPersons = false;
            if (personsWithoutCoordinates.Count > 0)
            {
                var upwdm = Model.ProgramUI.OtherPublishersWithoutCoordinatesMessage + Model.ProgramUI.SPACECHAR + "(" + personsWithoutCoordinates.Count + Model.ProgramUI.SPACECHAR + Model.ProgramUI.Publishers.ToLower() + ")";
                verifyOtherPersons = (new MessageDialog4(upwdm, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() ?? false);
            }

            // Set before the try so the finally always clears it, even if a geocoding call throws.
            IsProcessing = true;
            try
            {
                string dialogTitle = GetCompleteAddressPart(person);
                // The selected person is geocoded with the caller's directVerify, so the command's
                // false lets errors be shown.
                await GetGeocodedAddressAsync(person, dialogTitle, directVerify);

                if (verifyOtherPersons)
                {
                    foreach (var personInGroup in personsWithoutCoordinates)
                    {
                        dialogTitle = GetCompleteAddressPart(personInGroup);
                        // Others are geocoded with directVerify true, which suppresses their error
                        // dialogs and stores coordinates only where a point came back.
                        await GetGeocodedAddressAsync(personInGroup, dialogTitle, true);
                    }
                }
            }
            finally
            {
                IsProcessing = false;
            }
        }
        private List<Person> GetPersonsWithoutCoordinates(Person PersonToIgnore)
        {
            // Self is excluded by ID, not by MatchesPersonIDOrID.
            return Model.PersonsListActive.Where(a => a.ID != PersonToIgnore.ID && !a.LinkAddressToFamily && !a.HasAddressCoordinates && !string.IsNullOrWhiteSpace(a.Address)).ToList();
        }
        /// <summary>
        /// Returns the complete address.
        /// </summary>
        private string GetCompleteAddressPart(Person person)
        {
            // Model address with new lines turned into commas, spaces into '+', slashes into '-',
            // and the text "Unit" removed case-sensitively.
            string fullAddress = Model.GetPersonAddress(person).Replace(Environment.NewLine, ", ").Replace(' ', '+').Replace('/', '-').Replace("Unit", "");

            var userCountryCode = Model.Congregation.CountryCode;
            // The country name comes from the congregation's country code and is appended unless
            // the address already contains it.
            var countryFromCode = Model.UI.Countries.FirstOrDefault(x => x.Key == userCountryCode).Value;
            if (countryFromCode != null && !fullAddress.Contains(countryFromCode))
            {
                fullAddress += ", " + countryFromCode;
            }

            return fullAddress;
        }
        private async Task GetGeocodedAddressAsync(Person person, string address, bool directVerify)
        {
            // Item1 and Item2 carry a message for the user, and Item3 the point found.
            var result = await HelperMethods.GetTerritoryPointAsync(Model, address);

            // When directVerify is false any message is shown and no coordinates are stored; with
            // directVerify true the message is ignored.
            if (!directVerify && !string.IsNullOrWhiteSpace(result.Item1))
            {
                // If there is a problem while geocoding, show the user the message.
                new TwoLineMessageWindow(result.Item1, result.Item2) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            }
            else if (result.Item3 != null)
            {
                // If the result was computed as expected, update user's coordinates.
                var point = HelperMethods.ConvertPointToGeographic(result.Item3);

                // The converted point uses Y as latitude and X as longitude.
                if (point != null)
                {
                    person.AddressLatitude = point.Y;
                    person.AddressLongitude = point.X;
                }
            }
        }

        private void LoadCLMHistory()
        {
            if (SelectedPerson != null)
            {
                var newList = new List<CLMAssignment>();

                // CLM assignments of the person, oldest first.
                foreach (var cla in Model.CLMAssignmentsList.Where(a => SelectedPerson.MatchesPersonIDOrID(a.PersonID)).OrderBy(a => a.Date))
                {
                    newList.Add(cla);
                }

                CLMAssignmentHistory = newList.ToList();
            }
        }
        private void LoadPublicTalksHistory()
        {
            var newListPH = new List<PublicTalk>();
            if (SelectedPerson != null)
            {
                foreach (var assignment in Model.AssignmentsList.Where(a => SelectedPerson.MatchesPersonIDOrID(a.UserID) && (a.Type == AssignmentTypes.LocalPublicTalk || a.Type == AssignmentTypes.AwayPublicTalk)).OrderBy(a => a.Date))
                {
                    // A local talk shows the speaker's congregation, while an away talk shows the
                    // congregation it is given at.
                    if (assignment.Type == AssignmentTypes.LocalPublicTalk)
                    {
                        newListPH.Add(new PublicTalk() { ID = assignment.ID, Date = assignment.Date, Congregation = Model.GetCongregationNameForAssignment(assignment.PublicSpeakerCongregationID, assignment), Outline = assignment.OutlineNumber.ToString() });
                    }
                    else
                    {
                        newListPH.Add(new PublicTalk() { ID = assignment.ID, Date = assignment.Date, Congregation = Model.GetCongregationNameForAssignment(assignment.OutgoingTalkCongregationID, assignment), Outline = assignment.OutlineNumber.ToString() });
                    }
                }
            }
            PublicTalksHistory = newListPH;
        }
        private void LoadAssignmentHistory()
        {
            var newListPH = new List<PublicTalk>();
            if (SelectedPerson != null)
            {
                // Every assignment type except the two public talk types, labelled with its type
                // name.
                foreach (var assignment in Model.AssignmentsList.Where(a => SelectedPerson.MatchesPersonIDOrID(a.UserID) && (a.Type != AssignmentTypes.LocalPublicTalk && a.Type != AssignmentTypes.AwayPublicTalk)).OrderBy(a => a.Date))
                {
                    newListPH.Add(new PublicTalk() { ID = assignment.ID, Date = assignment.Date, Name = Model.GetAssignmentTypeName(assignment.Type) });
                }
            }
            AssignmentHistory = newListPH;
        }
        private void LoadDutiesHistory()
        {
            var newListPH = new List<PublicTalk>();
            if (SelectedPerson != null)
            {
                // Duties are labelled with their duty name; duty ID and date fill the shared row
                // type.
                foreach (var d in Model.DutiesList.Where(a => SelectedPerson.MatchesPersonIDOrID(a.UserID)).OrderBy(a => a.Date))
                {
                    newListPH.Add(new PublicTalk() { ID = d.ID, Date = d.Date, Name = Model.GetDutyName(d.Type) });
                }
            }
            DutiesHistory = newListPH;
        }
        private void SetPersonAsMovedAway()
        {
            // Runs only after the strong confirmation; declining leaves the person untouched.
            if ((new MessageDialog5(Model.ProgramUI.WarningPersonSetRemoved, Model.ProgramUI.AreYouAbsolutelySure) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog()).GetValueOrDefault())
            {
                // Clears the treasures, apply, living, weekend, duty and field service flag sets.
                Command_CheckAllTreasures(false);
                Command_CheckAllApply(false);
                Command_CheckAllLiving(false);
                Command_CheckAllPublicTalks(false);
                Command_CheckAllDuties(false);
                Command_CheckAllFieldService(false);

                var person = SelectedPerson;
                // A removed person is locked out of the app, made inactive, non-student, plain
                // publisher, no pioneer and without group responsibility.
                person.Removed = true;
                person.DisableNWPAppAccess = true;
                person.Active = person.CLMStudent = false;
                person.Privilege = Privilege.PUB;
                person.PioneerStatus = PioneerStatusTypes.No;
                person.GroupResponsibility = GroupResponsibilities.None;

                // Assignments, CLM parts and duties dated today or later are deleted; past history
                // stays.
                foreach (var item in Model.CLMAssignmentsList.Where(a => person.MatchesPersonIDOrID(a.PersonID) && a.Date.Date >= DateTime.Now.Date).ToList())
                {
                    Model.DeleteCLMAssignment(item.ID);
                }
                foreach (var item in Model.AssignmentsList.Where(a => person.MatchesPersonIDOrID(a.UserID) && a.Date.Date >= DateTime.Now.Date).ToList())
                {
                    Model.DeleteAssignmentById(item.ID);
                }
                foreach (var item in Model.DutiesList.Where(a => person.MatchesPersonIDOrID(a.UserID) && a.Date.Date >= DateTime.Now.Date).ToList())
                {
                    Model.DeleteDutyById(item.ID);
                }
            }
        }
        private void SetPersonAsMoved()
        {
            // Moving stops unless the outstanding-items check passes and the user confirms.
            if (!ValidateMoveToRemove()) { return; }

            // Emergency contacts and away periods of the person are deleted outright.
            foreach (var ec in Model.EmergencyContactsList.Where(a => SelectedPerson.MatchesPersonIDOrID(a.PersonID)).ToList())
            {
                Model.DeleteEmergencyContact(ec.ID);
            }
            foreach (var ap in Model.AwayPeriodsList.Where(a => SelectedPerson.MatchesPersonIDOrID(a.PersonID)).ToList())
            {
                Model.DeleteAwayPeriod(ap.ID);
            }
            SelectedPerson.Moved = true;
            // The moved record expires six months from now; clearing Moved sets ExpiryDate back to
            // DateTime.MinValue.
            SelectedPerson.ExpiryDate = DateTime.Now.AddMonths(6);
        }
        private bool ValidateMoveToRemove()
        {
            // Without a selected person nothing can be moved or deleted, so false is returned.
            if (SelectedPerson == null) { return false; }

            var (p3, p4) = BuildOutstandingItems(SelectedPerson);

            // Both lists are shown in one message, separated by a blank line, empty ones left out.
            var msg = string.Join(Environment.NewLine + Environment.NewLine, new[] { p3, p4 }.Where(a => !string.IsNullOrWhiteSpace(a)));

            // Future public talks block the move or delete outright: the dialog only informs, and
            // false is returned.
            if (!string.IsNullOrWhiteSpace(p3))
            {
                new MessageDialog7(SelectedPerson.DisplayName, Model.ProgramUI.WarningPersonHasFuturePublicTalks, string.Empty, string.Empty, msg, false) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                return false;
            }
            else
            {
                // Otherwise the user decides; the heading text appears only when other items are
                // pending, and a closed dialog (null) counts as no.
                return (new MessageDialog7(SelectedPerson.DisplayName, string.IsNullOrWhiteSpace(p4) ? string.Empty : Model.ProgramUI.PersonMoveOrDeleteOutstandingItems, string.Empty, Model.ProgramUI.PersonMoveOrDeleteContinue, msg, true) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() ?? false);
            }
        }

        /// <summary>
        /// Collects everything the person is still responsible for. Item1 lists future public
        /// talks; Item2 lists other dated items, then undated roles and links; each dated line is
        /// "date: name" in date order.
        /// </summary>
        internal (string, string) BuildOutstandingItems(Person person)
        {
            #region Public Talks And Study Dates

            // Today is the cut-off; earlier items count only where a loop has no date filter.
            var minDate = DateTime.Today;

            var datesAsPublicSpeaker = new List<(DateTime, string)>();
            var futureDates = new List<(DateTime, string)>();
            var futureDatesList = new List<string>();

            // Publisher assignments of the person, except local talks given by a speaker from
            // another congregation (a set speaker congregation ID that differs from ours).
            foreach (var assignment in Model.AssignmentsList.Where(a => a.AssignTo == AssignToTypes.Publisher && person.MatchesPersonIDOrID(a.UserID) && (a.Type != AssignmentTypes.LocalPublicTalk || string.IsNullOrWhiteSpace(a.PublicSpeakerCongregationID) || a.PublicSpeakerCongregationID == Model.Congregation.ID)))
            {
                var newDate = assignment.Date;
                // Weekend and public assignments are stored by Saturday date and turned into the
                // meeting's actual date and time; an away talk uses the congregation it is given
                // at.
                if (HelperMethods.IsPublicOrWeekendAssignment(assignment.Type))
                {
                    var pc = assignment.Type == AssignmentTypes.AwayPublicTalk ? Model.PublicSpeakerCongregationsList.FirstOrDefault(a => a.ID == assignment.OutgoingTalkCongregationID) : null;
                    newDate = HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(assignment.Date, Model, null, pc, assignment.LanguageGroupID, true);
                }

                if (newDate.Date >= minDate)
                {
                    var assignmentName = Model.GetAssignmentTypeName(assignment.Type);
                    if (assignment.LanguageGroupID > 0)
                    {
                        assignmentName += " (" + Model.GetOtherGroupName(assignment.LanguageGroupID) + ")";
                    }

                    // Talks go to their own list, which is the one that blocks a move; away talks
                    // name the host congregation.
                    if (HelperMethods.IsPublicTalkAssignment(assignment.Type))
                    {
                        if (assignment.Type == AssignmentTypes.AwayPublicTalk)
                        {
                            assignmentName += " AT " + Model.GetCongregationNameForAssignment(assignment.OutgoingTalkCongregationID, null);
                        }
                        datesAsPublicSpeaker.Add((newDate, assignmentName));
                    }
                    else
                    {
                        // A field service assignment already represented by a meeting that names
                        // this person is skipped, since the meeting loop below adds it.
                        if (HelperMethods.IsFieldServiceAssignment(assignment.Type) && Model.FieldServiceMeetingsList.Any(a => a.ID == assignment.FieldServiceMeetingID && (assignment.Type == AssignmentTypes.FieldServiceConductor ? person.MatchesPersonIDOrID(a.ConductorPersonID) : person.MatchesPersonIDOrID(a.CustomAssignmentPersonID))))
                        {
                            continue;
                        }
                        // Likewise a public witnessing assignment with a matching reservation for
                        // the same day and shift is left to the reservation loop.
                        if (assignment.Type == AssignmentTypes.PublicWitnessing && Model.PublicWitnessingReservationsList.Any(a => person.MatchesPersonIDOrID(a.PersonID) && a.Date.Date == assignment.Date.Date && a.ShiftID == assignment.ShiftID))
                        {
                            continue;
                        }

                        futureDates.Add((newDate, assignmentName));
                    }
                }
            }
            foreach (var clm in Model.CLMAssignmentsList.Where(a => person.MatchesPersonIDOrID(a.PersonID)))
            {
                // CLM parts are stored by Monday date and turned into the midweek meeting's date
                // and time before the cut-off check.
                var newDate = HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(clm.Date, Model, null, clm.LanguageGroupID);
                if (newDate.Date >= minDate)
                {
                    var clmName = Model.ProgramUI.LifeAndMinistryMeeting + ": " + Model.GetPartDisplayTitle(clm.Date, clm.PartType, clm.LanguageGroupID);
                    // The school number is shown for apply and reading parts, and for any part in
                    // a school above 1.
                    if (HelperMethods.IsApplyOrBibleReadingPart(clm.PartType) || clm.School > 1)
                    {
                        clmName += " (" + Model.ProgramUI.School + ": " + clm.School + ")";
                    }
                    if (clm.LanguageGroupID > 0)
                    {
                        clmName += " (" + Model.GetOtherGroupName(clm.LanguageGroupID) + ")";
                    }
                    futureDates.Add((newDate, clmName));
                }
            }
            // Each duty is included when its cutoff date, the end of the period it covers, is
            // today or later; by default that is the duty's own date.
            foreach (var d in Model.DutiesList.Where(a => a.AssignTo == AssignToTypes.Publisher && person.MatchesPersonIDOrID(a.UserID)))
            {
                var newDate = d.Date;
                var dutyName = Model.ProgramUI.Duties + ": " + Model.GetDutyDisplayName(d);
                var cutoffDate = newDate;
                if (HelperMethods.IsMaintenanceDuty(d.Type))
                {
                    // A maintenance duty is dropped once its task is completed on that date;
                    // otherwise cutoff becomes today, so it is always listed.
                    if (Model.IsTaskCompletedOn(d.MaintenanceTaskID, d.Date))
                    {
                        continue;
                    }
                    dutyName = Model.ProgramUI.Maintenance + ": " + Model.GetDutyDisplayName(d);
                    cutoffDate = minDate;
                }
                else if (d.IsCustomScheduleDuty)
                {
                    var selectedRole = Model.RolesList.FirstOrDefault(a => a.ID == d.CustomScheduleRoleID);
                    var schedule = Model.SchedulesList.FirstOrDefault(a => a.ID == selectedRole?.ScheduleID);
                    // Custom schedule duties are named after their schedule and role; a missing
                    // role or schedule just leaves that part blank.
                    dutyName = schedule?.Name + ": " + Model.GetRoleName(d.CustomScheduleRoleID);
                }
                else if (HelperMethods.IsGardenCareDuty(d.Type))
                {
                    // Garden care with period 1 covers the whole month, e.g. a duty on the 10th
                    // stays outstanding until the month's last day; any other period covers six
                    // days after the date.
                    cutoffDate = Model.CongregationSchedule.GardenCareAssignByPeriod == 1 ? new DateTime(newDate.Year, newDate.Month, 1).AddMonths(1).AddDays(-1) : newDate.AddDays(6);
                    dutyName = Model.ProgramUI.GardenCare + ": " + Model.GetDutyDisplayName(d);
                }
                else if (HelperMethods.IsPlatformDuty(d.Type) || HelperMethods.IsCleaningDuty(d.Type))
                {
                    var assignmentPeriod = HelperMethods.IsCleaningDuty(d.Type) ? Model.CongregationSchedule.CleaningAssignByPeriod : Model.CongregationSchedule.DutiesAssignByPeriod;
                    if (HelperMethods.IsCleaningDuty(d.Type))
                    {
                        dutyName = Model.ProgramUI.Cleaning + ": " + Model.GetDutyDisplayName(d);
                    }
                    // Period 0 covers a week from the duty date; other periods tie the duty to its
                    // meeting, midweek when dated on a Monday and weekend otherwise.
                    if (assignmentPeriod == 0)
                    {
                        cutoffDate = newDate.AddDays(6);
                    }
                    else
                    {
                        newDate = d.Date.DayOfWeek == DayOfWeek.Monday ? HelperMethods.MondayDateToCongregationMidweekMeetingDateTime(d.Date, Model, null, 0) : HelperMethods.SaturdayDateToCongregationWeekendMeetingDateTime(d.Date, Model, null, null, 0, true);
                        cutoffDate = newDate;
                    }
                }
                if (cutoffDate.Date >= minDate)
                {
                    futureDates.Add((newDate, dutyName));
                }
            }
            // Future field service meetings the person conducts or has the custom assignment in,
            // each labelled with its location.
            foreach (var i in Model.FieldServiceMeetingsList.Where(a => a.DateAndTime.Date >= minDate))
            {
                var location = Model.FieldServiceLocationsList.FirstOrDefault(a => a.ID == i.LocationID);
                if (person.MatchesPersonIDOrID(i.ConductorPersonID))
                {
                    futureDates.Add((i.DateAndTime, Model.GetAssignmentTypeName(AssignmentTypes.FieldServiceConductor) + " - " + location?.Name));
                }
                if (person.MatchesPersonIDOrID(i.CustomAssignmentPersonID))
                {
                    futureDates.Add((i.DateAndTime, Model.GetAssignmentTypeName(AssignmentTypes.CustomFieldService) + " - " + location?.Name));
                }
            }
            // Future public witnessing reservations; location and shift are found through the
            // shift ID, and missing ones leave blanks.
            foreach (var item in Model.PublicWitnessingReservationsList.Where(a => person.MatchesPersonIDOrID(a.PersonID) && a.Date.Date >= minDate))
            {
                var location = Model.PublicWitnessingLocationsList.FirstOrDefault(a => a.PublicWitnessingShifts.Any(s => s.ID == item.ShiftID));
                var shift = location?.PublicWitnessingShifts.FirstOrDefault(a => a.ID == item.ShiftID);
                var locationName = Model.FieldServiceLocationsList.FirstOrDefault(a => a.ID == location?.LocationID)?.Name;
                futureDates.Add((item.Date, Model.ProgramUI.PublicWitnessing + " - " + locationName + ", " + shift?.StartTimeStringLocalDisplay));
            }
            #endregion
            #region Field Service

            // Template meetings and reservations have no date, so they go to the undated list,
            // once per matching meeting that is not deleted.
            foreach (var template in Model.FieldServiceTemplatesList)
            {
                foreach (var meeting in template.FieldServiceMeetings.Where(a => !a.Deleted))
                {
                    if (person.MatchesPersonIDOrID(meeting.ConductorPersonID))
                    {
                        futureDatesList.Add(Model.ProgramUI.FieldServiceTemplates + ": " + template.Name + " - " + Model.GetAssignmentTypeName(AssignmentTypes.FieldServiceConductor));
                    }
                    if (person.MatchesPersonIDOrID(meeting.CustomAssignmentPersonID))
                    {
                        futureDatesList.Add(Model.ProgramUI.FieldServiceTemplates + ": " + template.Name + " - " + Model.GetAssignmentTypeName(AssignmentTypes.CustomFieldService));
                    }
                }
            }
            foreach (var template in Model.PublicWitnessingTemplatesList)
            {
                foreach (var reservation in template.PublicWitnessingReservations.Where(a => !a.Deleted && person.MatchesPersonIDOrID(a.PersonID)))
                {
                    futureDatesList.Add(Model.ProgramUI.PublicWitnessingTemplates + ": " + template.Name);
                }
            }
            #endregion
            #region Territory And C.O.

            // Territories assigned and not yet completed are listed at their assignment date
            // whatever its age.
            foreach (var item in Model.TerritoryAssignmentsList.Where(a => person.MatchesPersonIDOrID(a.AssignedPublisherID) && a.DateAssigned != null && a.DateCompleted == null))
            {
                futureDates.Add((item.DateAssigned.Value, Model.ProgramUI.TerritoryAssignments + ": " + Model.GetTerritoryNumber(item.TerritoryID, null)));
            }
            // Future circuit overseer visit activities where the person is the publisher or one of
            // the partners or wife partners.
            foreach (var item in Model.COVisitActivitiesList.Where(a => a.DateAndTime.Date >= minDate && (person.MatchesPersonIDOrID(a.PublisherID) || a.COPartnersIDs.Any(p => person.MatchesPersonIDOrID(p)) || a.COWifePartnersIDs.Any(p => person.MatchesPersonIDOrID(p)))))
            {
                futureDates.Add((item.DateAndTime, Model.ProgramUI.CircuitOverseerVisitActivities + ": " + item.DateAndTime.ToString(Model.Settings.TimeFormat)));
            }
            // Events the person hosts that have a start date and end today or later; a missing end
            // date falls back to the start date.
            foreach (var item in Model.CongregationEventsList.Where(a => person.MatchesPersonIDOrID(a.COHostID) && a.StartDate != null && (a.EndDate ?? a.StartDate).Value.Date >= minDate))
            {
                futureDates.Add((item.StartDate.Value, Model.ProgramUI.CircuitOverseerVisit + ": " + Model.ProgramUI.Host));
            }

            #endregion
            #region Other

            // Unfinished tasks are listed whatever their due date.
            foreach (var item in Model.TasksUserList.Where(a => !a.Completed && (person.MatchesPersonIDOrID(a.TargetPersonID) || a.PersonIDs.Any(p => person.MatchesPersonIDOrID(p)))))
            {
                futureDates.Add((item.DueDate, Model.ProgramUI.Tasks + ": " + item.Name));
            }

            var crtext = AssignmentsViewModel.DescribeResponsibilities(Model, person, true, Model.ProgramUI);

            // The responsibilities text is split on vertical tab characters, one undated line per
            // responsibility.
            foreach (var item in crtext.Split(new[] { '\v' }, StringSplitOptions.RemoveEmptyEntries))
            {
                futureDatesList.Add(Model.ProgramUI.CongregationResponsibilities + ": " + item);
            }

            foreach (var item in Model.FamiliesList.Where(a => a.ID > 0 && person.MatchesPersonIDOrID(a.FamilyHeadID)))
            {
                futureDatesList.Add(Model.ProgramUI.FamilyHead + ": " + item.Name);
            }
            foreach (var item in Model.OtherGroupsList.Where(a => person.MatchesPersonIDOrID(a.CaptainID) || a.PersonsInGroup.Any(p => person.MatchesPersonIDOrID(p))))
            {
                futureDatesList.Add(Model.ProgramUI.OtherGroups + ": " + item.Name + (person.MatchesPersonIDOrID(item.CaptainID) ? " (" + Model.ProgramUI.Captain + ")" : string.Empty));
            }
            // People who have this person as their delegate, other than the person themself.
            foreach (var item in Model.PersonsList.Where(a => !person.MatchesPersonIDOrID(a.ID) && person.MatchesPersonIDOrID(a.DelegateID)))
            {
                futureDatesList.Add(Model.ProgramUI.DelegateText + ": " + item.DisplayName);
            }
            // Contacts of other people that link to this person.
            foreach (var item in Model.EmergencyContactsList.Where(a => !person.MatchesPersonIDOrID(a.PersonID) && a.CongregationPerson && person.MatchesPersonIDOrID(a.CongregationPersonID)))
            {
                futureDatesList.Add(Model.ProgramUI.EmergencyContact + ": " + Model.GetPersonLabel(item.PersonID, NameFormat.Default, false));
            }
            // Literature requests of the person whose status is other than 3 or 4, labelled with
            // the item's title or, failing that, its free text.
            foreach (var item in Model.LiteratureRequestsList.Where(a => person.MatchesPersonIDOrID(a.PersonID) && a.Status != 3 && a.Status != 4))
            {
                futureDates.Add((item.Date, Model.ProgramUI.LiteratureRequests + ": " + (Model.LiteratureItemsList.FirstOrDefault(a => a.ID == item.LiteratureItemID)?.Title ?? item.LiteratureItemFreeText)));
            }
            // Requests to this congregation that are not cancelled and name the person as a
            // speaker add one line for each requested date from today on.
            foreach (var potherdi in Model.PublicSpeakerRequestsList.Where(a => a.RequestStatus != PublicSpeakerRequestStatuses.Cancelled && a.RequestedCongregationID == Model.Congregation.ID && a.RequestedSpeakersAndOutlines.Any(s => person.MatchesPersonIDOrID(s.SpeakerID))))
            {
                foreach (var potherda in potherdi.RequestedDates.Where(a => a.Date >= minDate))
                {
                    futureDates.Add((potherda, Model.ProgramUI.PublicSpeakerRequests + ": " + Model.GetCongregationNameForAssignment(potherdi.RequesterCongregationID, null)));
                }
            }
            #endregion
            // Item2 puts the date-sorted entries first and appends the undated ones in the order
            // they were collected.
            return (string.Join(Environment.NewLine, datesAsPublicSpeaker.OrderBy(a => a.Item1).Select(a => a.Item1.ToString(Model.Settings.ShortDateFormat) + ": " + a.Item2)), string.Join(Environment.NewLine, futureDates.OrderBy(a => a.Item1).Select(a => a.Item1.ToString(Model.Settings.ShortDateFormat) + ": " + a.Item2).Concat(futureDatesList)));
        }
        private void DisableAppAccess()
        {
            // Runs only after confirmation; declining leaves the flag off.
            if ((new MessageDialog4(Model.ProgramUI.AppDisableAppAccessMessage1, Model.ProgramUI.AreYouSure, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog()).GetValueOrDefault())
            {
                if (Model.CongregationApp.AppEnabled)
                {
                    #region Delete User From Firebase
                    // When the congregation app is enabled, the person's app user is deleted by
                    // the key "congregation ID|person ID"; the call is started without awaiting
                    // it.
                    var keys = new List<string> { Model.Congregation.ID + "|" + SelectedPerson.ID };
                    Model.AppConnector.DeleteUsersAsync(Model.Settings.AppServerID, keys);
                    #endregion
                }
                // Set after the removal request whether or not the app is enabled.
                SelectedPerson.DisableNWPAppAccess = true;
            }
        }
        private void RemovePersonalInformationFromApp()
        {
            // The flag is set only after confirmation; nothing else is done here.
            if ((new MessageDialog4(Model.ProgramUI.AppRemovePersonInformationMessage, Model.ProgramUI.AreYouSure, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog()).GetValueOrDefault())
            {
                SelectedPerson.RemovePersonalInformationFromApp = true;
            }
        }
        #endregion
    }
}
