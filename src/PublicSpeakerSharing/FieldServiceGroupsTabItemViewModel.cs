/*
 * Drives a tab that shows up to six field service groups side by side, each in a slot with its
 * members, a selected member, and counts by privilege and pioneer status. A 1-based start index
 * and the per-page setting decide which entries of the main view model's group list (unassigned
 * group first) the slots show. RefreshSlots recomputes the slot indices, and each index change
 * reloads that slot's persons from the main view model's person list. Adding or deleting a group,
 * renaming the selected group, paging and changing the per-page count all end in RefreshSlots.
 * Dragging persons onto a slot's grid moves them into that slot's group and reloads every slot,
 * and edits are gated on a program status other than Expired and on edit access to person
 * information.
 */
using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using ThinkGeo.Core;
using GongSolutions.Wpf.DragDrop;
using System.Windows.Controls;
using System.Windows.Media;

namespace PublicSpeakerSharing
{
    public sealed partial class FieldServiceGroupsTabItemViewModel : ObservableObject, IDropTarget
    {
        #region Fields

        /// <summary>
        /// Supplies the group and person lists, the per-page setting, UI strings, registration
        /// status and user access; the tab keeps no copy of these lists and reads them again on
        /// each use.
        /// </summary>
        private readonly CongregationDataViewModel myMainViewModel;
        private int myNavigatePersonID = 0;
        /// <summary>
        /// 1-based position of the first visible group: slot 1 shows list index start - 1, and slot
        /// N shows start + N - 2. Starting at 1 makes the first page begin with the list's first
        /// entry.
        /// </summary>
        private int myFieldServiceGroupsStartIndex = 1;
        private FieldServiceGroup mySelectedFieldServiceGroup;
        /// <summary>
        /// Starts at -1 rather than 0, so the first RefreshSlots at the default start of 1 sets
        /// slot 1 to index 0, sees a change, raises the slot's notifications and loads its persons.
        /// ElementAtOrDefault returns null for -1, so until then slot 1 has no group.
        /// </summary>
        private int mySelectedFieldServiceGroup1Index = -1;
        /// <summary>
        /// Slots 2 to 6 start at 0; RefreshSlots gives each one a start-based index once the
        /// per-page setting reaches that slot, and leaves the index unchanged while the slot is
        /// hidden.
        /// </summary>
        private int mySelectedFieldServiceGroup2Index;
        private int mySelectedFieldServiceGroup3Index;
        private int mySelectedFieldServiceGroup4Index;
        private int mySelectedFieldServiceGroup5Index;
        private int mySelectedFieldServiceGroup6Index;
        /// <summary>
        /// Row chosen in each slot's grid, read by the matching SelectGroupNOverseerAssistant
        /// command; setting it triggers nothing else.
        /// </summary>
        private Person mySelectedGroup1Person;
        private Person mySelectedGroup2Person;
        private Person mySelectedGroup3Person;
        private Person mySelectedGroup4Person;
        private Person mySelectedGroup5Person;
        private Person mySelectedGroup6Person;
        /// <summary>
        /// One GroupSlotViewModel per slot, created with Show true and no persons; RefreshSlots
        /// hides slots 2 to 6 unless the per-page setting reaches them.
        /// </summary>
        private GroupSlotViewModel myFieldServiceGroup1ViewModel = new();
        private GroupSlotViewModel myFieldServiceGroup2ViewModel = new();
        private GroupSlotViewModel myFieldServiceGroup3ViewModel = new();
        private GroupSlotViewModel myFieldServiceGroup4ViewModel = new();
        private GroupSlotViewModel myFieldServiceGroup5ViewModel = new();
        private GroupSlotViewModel myFieldServiceGroup6ViewModel = new();

        #endregion // Fields

        /// <summary>
        /// Only stores the main view model; the slots stay empty until RefreshSlots runs, through
        /// one of the commands or a caller.
        /// </summary>
        public FieldServiceGroupsTabItemViewModel(CongregationDataViewModel mainViewModel)
        {
            myMainViewModel = mainViewModel;
        }

        #region Properties

        public int NavigatePersonID { get => myNavigatePersonID; set => myNavigatePersonID = value; }
        /// <summary>
        /// Setting this alone moves no slot; the paging commands call RefreshSlots right after
        /// changing it.
        /// </summary>
        public int FieldServiceGroupsStartIndex
        {
            get => myFieldServiceGroupsStartIndex;
            set
            {
                if (myFieldServiceGroupsStartIndex != value)
                {
                    myFieldServiceGroupsStartIndex = value;
                    RaisePropertyChanged(nameof(FieldServiceGroupsStartIndex));
                }
            }
        }
        public FieldServiceGroup SelectedFieldServiceGroup
        {
            get => mySelectedFieldServiceGroup;
            set
            {
                if (mySelectedFieldServiceGroup != value)
                {
                    // A name typed for the selected group re-sorts the groups, so the slots are re-pointed.
                    if (mySelectedFieldServiceGroup != null) { mySelectedFieldServiceGroup.PropertyChanged -= OnSelectedFieldServiceGroupPropertyChanged; }
                    mySelectedFieldServiceGroup = value;
                    // Only the current selection stays hooked, because the old group was unhooked
                    // above; renaming a group that is no longer selected does not refresh the
                    // slots.
                    if (value != null) { value.PropertyChanged += OnSelectedFieldServiceGroupPropertyChanged; }
                    RaisePropertyChanged(nameof(SelectedFieldServiceGroup));
                    // CanEditSelectedFieldServiceGroup is computed from the selection, so its
                    // notification goes out with every change of selection.
                    RaisePropertyChanged(nameof(CanEditSelectedFieldServiceGroup));
                }
            }
        }
        /// <summary>
        /// True only for a selected group with an ID above 0 (never the unassigned group, ID 0), a
        /// program status other than Expired, and Edit access to person information. Its
        /// notification is raised only when the selection changes, so a change in status or access
        /// alone is not announced from here.
        /// </summary>
        public bool CanEditSelectedFieldServiceGroup => SelectedFieldServiceGroup != null && SelectedFieldServiceGroup.ID > 0 && myMainViewModel.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && myMainViewModel.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit;
        /// <summary>
        /// Each index setter follows the same order: store the index, announce it, announce the
        /// group it now resolves to, then rebuild that slot's persons and counts. Setting the
        /// current value does nothing, which is why RefreshSlots reloads all slots itself.
        /// </summary>
        public int SelectedFieldServiceGroup1Index
        {
            get => mySelectedFieldServiceGroup1Index;
            set
            {
                if (mySelectedFieldServiceGroup1Index != value)
                {
                    mySelectedFieldServiceGroup1Index = value;
                    RaisePropertyChanged(nameof(SelectedFieldServiceGroup1Index));
                    RaisePropertyChanged(nameof(SelectedFieldServiceGroup1));
                    UpdateFieldServiceGroup1Persons();
                }
            }
        }
        /// <summary>
        /// Resolved from the main list on every read; an index past either end gives null, which
        /// leaves the slot empty. Example: with five entries, index 5 gives null.
        /// </summary>
        public FieldServiceGroup SelectedFieldServiceGroup1 => myMainViewModel.FieldServiceGroupsListWithUnassignedAtStart.ElementAtOrDefault(SelectedFieldServiceGroup1Index);
        public int SelectedFieldServiceGroup2Index
        {
            get => mySelectedFieldServiceGroup2Index;
            set
            {
                if (mySelectedFieldServiceGroup2Index != value)
                {
                    mySelectedFieldServiceGroup2Index = value;
                    RaisePropertyChanged(nameof(SelectedFieldServiceGroup2Index));
                    RaisePropertyChanged(nameof(SelectedFieldServiceGroup2));
                    UpdateFieldServiceGroup2Persons();
                }
            }
        }
        /// <summary>
        /// Same lookup as slot 1; after RefreshSlots, slot N reads index start + N - 2.
        /// </summary>
        public FieldServiceGroup SelectedFieldServiceGroup2 => myMainViewModel.FieldServiceGroupsListWithUnassignedAtStart.ElementAtOrDefault(SelectedFieldServiceGroup2Index);
        public int SelectedFieldServiceGroup3Index
        {
            get => mySelectedFieldServiceGroup3Index;
            set
            {
                if (mySelectedFieldServiceGroup3Index != value)
                {
                    mySelectedFieldServiceGroup3Index = value;
                    RaisePropertyChanged(nameof(SelectedFieldServiceGroup3Index));
                    RaisePropertyChanged(nameof(SelectedFieldServiceGroup3));
                    UpdateFieldServiceGroup3Persons();
                }
            }
        }
        public FieldServiceGroup SelectedFieldServiceGroup3 => myMainViewModel.FieldServiceGroupsListWithUnassignedAtStart.ElementAtOrDefault(SelectedFieldServiceGroup3Index);
        public int SelectedFieldServiceGroup4Index
        {
            get => mySelectedFieldServiceGroup4Index;
            set
            {
                if (mySelectedFieldServiceGroup4Index != value)
                {
                    mySelectedFieldServiceGroup4Index = value;
                    RaisePropertyChanged(nameof(SelectedFieldServiceGroup4Index));
                    RaisePropertyChanged(nameof(SelectedFieldServiceGroup4));
                    UpdateFieldServiceGroup4Persons();
                }
            }
        }
        public FieldServiceGroup SelectedFieldServiceGroup4 => myMainViewModel.FieldServiceGroupsListWithUnassignedAtStart.ElementAtOrDefault(SelectedFieldServiceGroup4Index);
        public int SelectedFieldServiceGroup5Index
        {
            get => mySelectedFieldServiceGroup5Index;
            set
            {
                if (mySelectedFieldServiceGroup5Index != value)
                {
                    mySelectedFieldServiceGroup5Index = value;
                    RaisePropertyChanged(nameof(SelectedFieldServiceGroup5Index));
                    RaisePropertyChanged(nameof(SelectedFieldServiceGroup5));
                    UpdateFieldServiceGroup5Persons();
                }
            }
        }
        public FieldServiceGroup SelectedFieldServiceGroup5 => myMainViewModel.FieldServiceGroupsListWithUnassignedAtStart.ElementAtOrDefault(SelectedFieldServiceGroup5Index);
        public int SelectedFieldServiceGroup6Index
        {
            get => mySelectedFieldServiceGroup6Index;
            set
            {
                if (mySelectedFieldServiceGroup6Index != value)
                {
                    mySelectedFieldServiceGroup6Index = value;
                    RaisePropertyChanged(nameof(SelectedFieldServiceGroup6Index));
                    RaisePropertyChanged(nameof(SelectedFieldServiceGroup6));
                    UpdateFieldServiceGroup6Persons();
                }
            }
        }
        public FieldServiceGroup SelectedFieldServiceGroup6 => myMainViewModel.FieldServiceGroupsListWithUnassignedAtStart.ElementAtOrDefault(SelectedFieldServiceGroup6Index);
        /// <summary>
        /// Nothing in this class replaces the slot objects; RefreshSlots and
        /// UpdateFieldServiceGroupPersons change their properties instead, so this setter only
        /// matters to outside callers.
        /// </summary>
        public GroupSlotViewModel FieldServiceGroup1ViewModel
        {
            get => myFieldServiceGroup1ViewModel;
            set
            {
                if (myFieldServiceGroup1ViewModel != value)
                {
                    myFieldServiceGroup1ViewModel = value;
                    RaisePropertyChanged(nameof(FieldServiceGroup1ViewModel));
                }
            }
        }
        public GroupSlotViewModel FieldServiceGroup2ViewModel
        {
            get => myFieldServiceGroup2ViewModel;
            set
            {
                if (myFieldServiceGroup2ViewModel != value)
                {
                    myFieldServiceGroup2ViewModel = value;
                    RaisePropertyChanged(nameof(FieldServiceGroup2ViewModel));
                }
            }
        }
        public GroupSlotViewModel FieldServiceGroup3ViewModel
        {
            get => myFieldServiceGroup3ViewModel;
            set
            {
                if (myFieldServiceGroup3ViewModel != value)
                {
                    myFieldServiceGroup3ViewModel = value;
                    RaisePropertyChanged(nameof(FieldServiceGroup3ViewModel));
                }
            }
        }
        public GroupSlotViewModel FieldServiceGroup4ViewModel
        {
            get => myFieldServiceGroup4ViewModel;
            set
            {
                if (myFieldServiceGroup4ViewModel != value)
                {
                    myFieldServiceGroup4ViewModel = value;
                    RaisePropertyChanged(nameof(FieldServiceGroup4ViewModel));
                }
            }
        }
        public GroupSlotViewModel FieldServiceGroup5ViewModel
        {
            get => myFieldServiceGroup5ViewModel;
            set
            {
                if (myFieldServiceGroup5ViewModel != value)
                {
                    myFieldServiceGroup5ViewModel = value;
                    RaisePropertyChanged(nameof(FieldServiceGroup5ViewModel));
                }
            }
        }
        public GroupSlotViewModel FieldServiceGroup6ViewModel
        {
            get => myFieldServiceGroup6ViewModel;
            set
            {
                if (myFieldServiceGroup6ViewModel != value)
                {
                    myFieldServiceGroup6ViewModel = value;
                    RaisePropertyChanged(nameof(FieldServiceGroup6ViewModel));
                }
            }
        }
        /// <summary>
        /// Notifying property only; the matching command checks it for null before use.
        /// </summary>
        public Person SelectedGroup1Person
        {
            get => mySelectedGroup1Person;
            set
            {
                if (mySelectedGroup1Person != value)
                {
                    mySelectedGroup1Person = value;
                    RaisePropertyChanged(nameof(SelectedGroup1Person));
                }
            }
        }
        public Person SelectedGroup2Person
        {
            get => mySelectedGroup2Person;
            set
            {
                if (mySelectedGroup2Person != value)
                {
                    mySelectedGroup2Person = value;
                    RaisePropertyChanged(nameof(SelectedGroup2Person));
                }
            }
        }
        public Person SelectedGroup3Person
        {
            get => mySelectedGroup3Person;
            set
            {
                if (mySelectedGroup3Person != value)
                {
                    mySelectedGroup3Person = value;
                    RaisePropertyChanged(nameof(SelectedGroup3Person));
                }
            }
        }
        public Person SelectedGroup4Person
        {
            get => mySelectedGroup4Person;
            set
            {
                if (mySelectedGroup4Person != value)
                {
                    mySelectedGroup4Person = value;
                    RaisePropertyChanged(nameof(SelectedGroup4Person));
                }
            }
        }
        public Person SelectedGroup5Person
        {
            get => mySelectedGroup5Person;
            set
            {
                if (mySelectedGroup5Person != value)
                {
                    mySelectedGroup5Person = value;
                    RaisePropertyChanged(nameof(SelectedGroup5Person));
                }
            }
        }
        public Person SelectedGroup6Person
        {
            get => mySelectedGroup6Person;
            set
            {
                if (mySelectedGroup6Person != value)
                {
                    mySelectedGroup6Person = value;
                    RaisePropertyChanged(nameof(SelectedGroup6Person));
                }
            }
        }

        #endregion // Properties

        #region Methods

        /// <summary>
        /// Reacts only to Name; any other property change on the selected group leaves the slots as
        /// they are.
        /// </summary>
        private void OnSelectedFieldServiceGroupPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(FieldServiceGroup.Name)) { RefreshSlots(); }
        }
        /// <summary>
        /// Order matters here: slots 2 to 6 are hidden first and shown again only as far as the
        /// per-page setting goes, then indices are set, then every slot is reloaded. Example: start
        /// 3 with 4 per page gives slots 1 to 4 the indices 2, 3, 4 and 5 and hides slots 5 and 6.
        /// </summary>
        public void RefreshSlots()
        {
            // Slot 1 is never hidden here; it keeps the Show value true that it was created with,
            // so a per-page value of 1 or less shows slot 1 alone.
            FieldServiceGroup2ViewModel.Show = FieldServiceGroup3ViewModel.Show = FieldServiceGroup4ViewModel.Show = FieldServiceGroup5ViewModel.Show = FieldServiceGroup6ViewModel.Show = false;

            SelectedFieldServiceGroup1Index = FieldServiceGroupsStartIndex - 1;
            // Each test adds one slot, so a per-page value above 6 shows the same six slots as 6.
            if (myMainViewModel.Settings.FieldServiceGroupsPerPage > 1) //Shows Field Service Group 2
            {
                FieldServiceGroup2ViewModel.Show = true;
                SelectedFieldServiceGroup2Index = FieldServiceGroupsStartIndex;
            }
            if (myMainViewModel.Settings.FieldServiceGroupsPerPage > 2) //Shows Field Service Group 3
            {
                FieldServiceGroup3ViewModel.Show = true;
                SelectedFieldServiceGroup3Index = FieldServiceGroupsStartIndex + 1;
            }
            if (myMainViewModel.Settings.FieldServiceGroupsPerPage > 3) //Shows Field Service Group 4
            {
                FieldServiceGroup4ViewModel.Show = true;
                SelectedFieldServiceGroup4Index = FieldServiceGroupsStartIndex + 2;
            }
            if (myMainViewModel.Settings.FieldServiceGroupsPerPage > 4) //Shows Field Service Group 5
            {
                FieldServiceGroup5ViewModel.Show = true;
                SelectedFieldServiceGroup5Index = FieldServiceGroupsStartIndex + 3;
            }
            // A slot above the per-page value keeps its earlier index, and the reload below still
            // fills its hidden persons and counts.
            if (myMainViewModel.Settings.FieldServiceGroupsPerPage > 5) //Shows Field Service Group 6
            {
                FieldServiceGroup6ViewModel.Show = true;
                SelectedFieldServiceGroup6Index = FieldServiceGroupsStartIndex + 4;
            }
            // A slot that keeps its group is reloaded too, so persons moved elsewhere since (on the
            // persons screen) show in their new group when the screen is opened again. A slot that
            // keeps its index announces its heading too: a group added or deleted moves the groups
            // sorted after it to other indices.
            UpdateAllFieldServiceGroups();
            RaisePropertyChanged(nameof(SelectedFieldServiceGroup1));
            RaisePropertyChanged(nameof(SelectedFieldServiceGroup2));
            RaisePropertyChanged(nameof(SelectedFieldServiceGroup3));
            RaisePropertyChanged(nameof(SelectedFieldServiceGroup4));
            RaisePropertyChanged(nameof(SelectedFieldServiceGroup5));
            RaisePropertyChanged(nameof(SelectedFieldServiceGroup6));
        }
        /// <summary>
        /// Rebuilds all six slots in slot order, hidden ones included; it is called after a drop
        /// and from RefreshSlots.
        /// </summary>
        private void UpdateAllFieldServiceGroups()
        {
            UpdateFieldServiceGroup1Persons();
            UpdateFieldServiceGroup2Persons();
            UpdateFieldServiceGroup3Persons();
            UpdateFieldServiceGroup4Persons();
            UpdateFieldServiceGroup5Persons();
            UpdateFieldServiceGroup6Persons();
        }
        /// <summary>
        /// Each wrapper pairs a slot with the group its index currently resolves to, so callers
        /// need no index.
        /// </summary>
        private void UpdateFieldServiceGroup1Persons() => UpdateFieldServiceGroupPersons(FieldServiceGroup1ViewModel, SelectedFieldServiceGroup1);
        private void UpdateFieldServiceGroup2Persons() => UpdateFieldServiceGroupPersons(FieldServiceGroup2ViewModel, SelectedFieldServiceGroup2);
        private void UpdateFieldServiceGroup3Persons() => UpdateFieldServiceGroupPersons(FieldServiceGroup3ViewModel, SelectedFieldServiceGroup3);
        private void UpdateFieldServiceGroup4Persons() => UpdateFieldServiceGroupPersons(FieldServiceGroup4ViewModel, SelectedFieldServiceGroup4);
        private void UpdateFieldServiceGroup5Persons() => UpdateFieldServiceGroupPersons(FieldServiceGroup5ViewModel, SelectedFieldServiceGroup5);
        private void UpdateFieldServiceGroup6Persons() => UpdateFieldServiceGroupPersons(FieldServiceGroup6ViewModel, SelectedFieldServiceGroup6);
        /// <summary>
        /// Fills a slot with the members of its group (overseer and assistant first, then by name)
        /// and counts them. A slot past the end of the list is left empty; the unassigned group
        /// (ID 0) has no overseer to edit.
        /// </summary>
        private void UpdateFieldServiceGroupPersons(GroupSlotViewModel slot, FieldServiceGroup group)
        {
            // The filter on FieldServiceGroupID makes the unassigned group (ID 0) list every
            // person whose group ID is 0. OrderBy on "== None" puts false (has a responsibility)
            // before true, then responsibilities follow the enum's numeric order, then last name,
            // then first name. Example: two members without a responsibility, Young and Adams,
            // come out as Adams, then Young.
            var persons = group == null ? new List<Person>() : myMainViewModel.PersonsListHere.Where(a => a.FieldServiceGroupID == group.ID)
                .OrderBy(a => a.GroupResponsibility == GroupResponsibilities.None).ThenBy(a => a.GroupResponsibility).ThenBy(a => a.LastName).ThenBy(a => a.FirstName).ToList();
            // A new collection is built on each reload rather than refilling the old one, so the
            // Persons setter raises its change and the slot's grid rebinds to the new members.
            slot.Persons = new ObservableCollection<Person>(persons);
            // Also false for a null group, which happens when the slot's index lies past the end
            // of the list.
            slot.CanEditOverseer = group != null && group.ID > 0;
            // Counts every member whose privilege is neither No nor UBP, so elders and ministerial
            // servants count here and in their own totals. Example: an elder, a ministerial
            // servant, one UBP and one with No give Publishers 2, Unbaptized 1, Elders 1,
            // MinisterialServants 1, with four persons listed.
            slot.Publishers = persons.Count(a => a.Privilege != Privilege.No && a.Privilege != Privilege.UBP);
            slot.Unbaptized = persons.Count(a => a.Privilege == Privilege.UBP);
            slot.Elders = persons.Count(a => a.Privilege == Privilege.E);
            slot.MinisterialServants = persons.Count(a => a.Privilege == Privilege.MS);
            // Pioneer totals depend only on PioneerStatus, so one member can add to both a
            // privilege total and a pioneer total, but to at most one pioneer total.
            slot.SpecialPioneers = persons.Count(a => a.PioneerStatus == PioneerStatusTypes.SpecialPioneer);
            slot.RegularPioneers = persons.Count(a => a.PioneerStatus == PioneerStatusTypes.RegularPioneer);
            slot.AuxiliaryPioneers = persons.Count(a => a.PioneerStatus == PioneerStatusTypes.AuxiliaryPioneer);
        }

        #endregion // Methods

        #region Commands

        /// <summary>
        /// Each read of the property builds a new RelayCommand. The command only warns when the
        /// selected member is Overseer while another member of the same slot, compared by ID, is
        /// also Overseer, or likewise for Assistant; the member's responsibility is left as it
        /// stands. Nothing happens when no member is selected or the slot has no group.
        /// </summary>
        public ICommand SelectGroup1OverseerAssistant => new RelayCommand(() =>
        {
            if (SelectedGroup1Person != null && SelectedFieldServiceGroup1 != null)
            {
                if (SelectedGroup1Person.GroupResponsibility == GroupResponsibilities.Overseer && FieldServiceGroup1ViewModel.Persons.Any(a => a.ID != SelectedGroup1Person.ID && a.GroupResponsibility == GroupResponsibilities.Overseer))
                {
                    // Modal warning owned by the main window, with this view model as its data
                    // context.
                    new NWS_Desktop.Views.OtherViews.CustomWarningInformationView(myMainViewModel.ProgramUI.WarningGroupAlreadyHasOverseer) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                }
                else if (SelectedGroup1Person.GroupResponsibility == GroupResponsibilities.Assistant && FieldServiceGroup1ViewModel.Persons.Any(a => a.ID != SelectedGroup1Person.ID && a.GroupResponsibility == GroupResponsibilities.Assistant))
                {
                    new NWS_Desktop.Views.OtherViews.CustomWarningInformationView(myMainViewModel.ProgramUI.WarningGroupAlreadyHasAssistant) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                }
            }
        });
        /// <summary>
        /// Slots 2 to 6 repeat the slot 1 check with their own selected member, group and persons
        /// list.
        /// </summary>
        public ICommand SelectGroup2OverseerAssistant => new RelayCommand(() =>
        {
            if (SelectedGroup2Person != null && SelectedFieldServiceGroup2 != null)
            {
                if (SelectedGroup2Person.GroupResponsibility == GroupResponsibilities.Overseer && FieldServiceGroup2ViewModel.Persons.Any(a => a.ID != SelectedGroup2Person.ID && a.GroupResponsibility == GroupResponsibilities.Overseer))
                {
                    new NWS_Desktop.Views.OtherViews.CustomWarningInformationView(myMainViewModel.ProgramUI.WarningGroupAlreadyHasOverseer) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                }
                else if (SelectedGroup2Person.GroupResponsibility == GroupResponsibilities.Assistant && FieldServiceGroup2ViewModel.Persons.Any(a => a.ID != SelectedGroup2Person.ID && a.GroupResponsibility == GroupResponsibilities.Assistant))
                {
                    new NWS_Desktop.Views.OtherViews.CustomWarningInformationView(myMainViewModel.ProgramUI.WarningGroupAlreadyHasAssistant) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                }
            }
        });
        public ICommand SelectGroup3OverseerAssistant => new RelayCommand(() =>
        {
            if (SelectedGroup3Person != null && SelectedFieldServiceGroup3 != null)
            {
                if (SelectedGroup3Person.GroupResponsibility == GroupResponsibilities.Overseer && FieldServiceGroup3ViewModel.Persons.Any(a => a.ID != SelectedGroup3Person.ID && a.GroupResponsibility == GroupResponsibilities.Overseer))
                {
                    new NWS_Desktop.Views.OtherViews.CustomWarningInformationView(myMainViewModel.ProgramUI.WarningGroupAlreadyHasOverseer) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                }
                else if (SelectedGroup3Person.GroupResponsibility == GroupResponsibilities.Assistant && FieldServiceGroup3ViewModel.Persons.Any(a => a.ID != SelectedGroup3Person.ID && a.GroupResponsibility == GroupResponsibilities.Assistant))
                {
                    new NWS_Desktop.Views.OtherViews.CustomWarningInformationView(myMainViewModel.ProgramUI.WarningGroupAlreadyHasAssistant) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                }
            }
        });
        public ICommand SelectGroup4OverseerAssistant => new RelayCommand(() =>
        {
            if (SelectedGroup4Person != null && SelectedFieldServiceGroup4 != null)
            {
                if (SelectedGroup4Person.GroupResponsibility == GroupResponsibilities.Overseer && FieldServiceGroup4ViewModel.Persons.Any(a => a.ID != SelectedGroup4Person.ID && a.GroupResponsibility == GroupResponsibilities.Overseer))
                {
                    new NWS_Desktop.Views.OtherViews.CustomWarningInformationView(myMainViewModel.ProgramUI.WarningGroupAlreadyHasOverseer) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                }
                else if (SelectedGroup4Person.GroupResponsibility == GroupResponsibilities.Assistant && FieldServiceGroup4ViewModel.Persons.Any(a => a.ID != SelectedGroup4Person.ID && a.GroupResponsibility == GroupResponsibilities.Assistant))
                {
                    new NWS_Desktop.Views.OtherViews.CustomWarningInformationView(myMainViewModel.ProgramUI.WarningGroupAlreadyHasAssistant) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                }
            }
        });
        public ICommand SelectGroup5OverseerAssistant => new RelayCommand(() =>
        {
            if (SelectedGroup5Person != null && SelectedFieldServiceGroup5 != null)
            {
                if (SelectedGroup5Person.GroupResponsibility == GroupResponsibilities.Overseer && FieldServiceGroup5ViewModel.Persons.Any(a => a.ID != SelectedGroup5Person.ID && a.GroupResponsibility == GroupResponsibilities.Overseer))
                {
                    new NWS_Desktop.Views.OtherViews.CustomWarningInformationView(myMainViewModel.ProgramUI.WarningGroupAlreadyHasOverseer) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                }
                else if (SelectedGroup5Person.GroupResponsibility == GroupResponsibilities.Assistant && FieldServiceGroup5ViewModel.Persons.Any(a => a.ID != SelectedGroup5Person.ID && a.GroupResponsibility == GroupResponsibilities.Assistant))
                {
                    new NWS_Desktop.Views.OtherViews.CustomWarningInformationView(myMainViewModel.ProgramUI.WarningGroupAlreadyHasAssistant) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                }
            }
        });
        public ICommand SelectGroup6OverseerAssistant => new RelayCommand(() =>
        {
            if (SelectedGroup6Person != null && SelectedFieldServiceGroup6 != null)
            {
                if (SelectedGroup6Person.GroupResponsibility == GroupResponsibilities.Overseer && FieldServiceGroup6ViewModel.Persons.Any(a => a.ID != SelectedGroup6Person.ID && a.GroupResponsibility == GroupResponsibilities.Overseer))
                {
                    new NWS_Desktop.Views.OtherViews.CustomWarningInformationView(myMainViewModel.ProgramUI.WarningGroupAlreadyHasOverseer) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                }
                else if (SelectedGroup6Person.GroupResponsibility == GroupResponsibilities.Assistant && FieldServiceGroup6ViewModel.Persons.Any(a => a.ID != SelectedGroup6Person.ID && a.GroupResponsibility == GroupResponsibilities.Assistant))
                {
                    new NWS_Desktop.Views.OtherViews.CustomWarningInformationView(myMainViewModel.ProgramUI.WarningGroupAlreadyHasAssistant) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                }
            }
        });
        /// <summary>
        /// Disabled at start index 1, so slot 1 never goes below list index 0.
        /// </summary>
        public ICommand PreviousPage => new RelayCommand(() =>
        {
            // Steps by one group, not one page: start 1 with 3 per page shows indices 0 to 2, and
            // one step back from start 2 returns there from indices 1 to 3.
            FieldServiceGroupsStartIndex -= 1;
            RefreshSlots();
        }, () =>
        {
            return FieldServiceGroupsStartIndex > 1;
        });
        public ICommand NextPage => new RelayCommand(() =>
        {
            FieldServiceGroupsStartIndex += 1;
            RefreshSlots();
        }, () =>
        {
            // Enabled while start <= count - perPage, so the last page ends on the last group.
            // Example: a count of 8 with 3 per page allows start to reach 6, where the slots show
            // indices 5, 6 and 7.
            return FieldServiceGroupsStartIndex <= myMainViewModel.FieldServiceGroupsListWithUnassigned.Count - myMainViewModel.Settings.FieldServiceGroupsPerPage;
        });
        /// <summary>
        /// The per-page value lives in the main view model's settings; this command only rereads it
        /// through RefreshSlots after it has changed.
        /// </summary>
        public ICommand UpdateFieldServiceGroupssPerPage => new RelayCommand(() =>
        {
            RefreshSlots();
        });
        public ICommand NewFieldServiceGroup => new RelayCommand(() =>
        {
            // The new group becomes the selection, and so is hooked for renames, before it is
            // saved; its ID comes from the main view model's NextFreeGroupId.
            SelectedFieldServiceGroup = new FieldServiceGroup { ID = myMainViewModel.NextFreeGroupId(), Name = "New " + myMainViewModel.ProgramUI.Name + " Group" };
            myMainViewModel.SaveFieldServiceGroup(SelectedFieldServiceGroup, false);

            // Makes the slots read the main list again after the save, so the page reflects the
            // group list as it stands after the save.
            RefreshSlots();
        }, () =>
        {
            // Same gate as Drop: a status other than Expired and Edit access to person
            // information; unlike delete, it needs no selected group.
            return myMainViewModel.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && myMainViewModel.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit;
        });
        public ICommand DeleteFieldServiceGroup => new RelayCommand(() =>
        {
            // Only a true result from the confirmation dialog goes on; ShowDialog returns a
            // nullable bool, so a cancelled or closed dialog leaves everything unchanged.
            if (new MessageDialog5(myMainViewModel.ProgramUI.WarningPermanentlyDeleteData, myMainViewModel.ProgramUI.AreYouAbsolutelySure) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog() == true)
            {
                // ToList takes the group's members before their group IDs change, so the loop
                // walks a fixed set. Each member moves to the unassigned group (ID 0) with no
                // responsibility before the group itself is deleted.
                foreach (Person person in myMainViewModel.PersonsListHere.Where(a => a.FieldServiceGroupID == SelectedFieldServiceGroup.ID).ToList())
                {
                    person.GroupResponsibility = GroupResponsibilities.None;
                    person.FieldServiceGroupID = 0;
                }

                // CanExecute requires CanEditSelectedFieldServiceGroup, so when the command is
                // allowed the selection is non-null with an ID above 0. The start index is not
                // changed afterwards, so a page near the end of the shorter list can show trailing
                // empty slots.
                myMainViewModel.DeleteFieldServiceGroup(SelectedFieldServiceGroup.ID);
                RefreshSlots();
            }
        }, () =>
        {
            // The status and access tests repeat those inside CanEditSelectedFieldServiceGroup.
            return myMainViewModel.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && myMainViewModel.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit && CanEditSelectedFieldServiceGroup;
        });

        #endregion // Commands

        #region Drag and Drop

        /// <summary>
        /// Accepts the drag when the data is one Person or a List&lt;object&gt; and the target
        /// collection is an ObservableCollection&lt;Person&gt;, showing a highlight adorner and a
        /// Copy effect. Otherwise Effects is left as it was. Access is not checked here; Drop
        /// checks it.
        /// </summary>
        public void DragOver(IDropInfo dropInfo)
        {
            List<Person> movingPersons = new();
			ObservableCollection<Person> targetCollection = dropInfo.TargetCollection as ObservableCollection<Person>;

            if (dropInfo.Data is Person) { movingPersons.Add(dropInfo.Data as Person); }
            else { foreach (object o in dropInfo.Data as List<object>) { movingPersons.Add(o as Person); } }
            
            if (movingPersons.Count > 0 && targetCollection != null)
            {
                dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
                dropInfo.Effects = System.Windows.DragDropEffects.Copy;
            }
        }
        public void Drop(IDropInfo dropInfo)
        {
            // Does nothing unless the status is not Expired and the user has Edit access, the same
            // gate as the commands.
            if (myMainViewModel.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && myMainViewModel.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit)
            {
                List<Person> movingPersons = new();
                DataGrid targetDataGrid = (DataGrid)dropInfo.VisualTarget;
                FieldServiceGroup targetFieldServiceGroup = null;

                if (dropInfo.Data is Person) { movingPersons.Add(dropInfo.Data as Person); }
                else { foreach (object o in dropInfo.Data as List<object>) { movingPersons.Add(o as Person); } }

                // The target slot is found by the DataGrid's Name; a name outside the six listed
                // leaves the target group null, so no person is changed.
                switch (targetDataGrid.Name) //Determine the target Field Service Group that the moved person will be placed in
                {
                    case "MyFieldServiceGroup1DataGrid":
                        targetFieldServiceGroup = SelectedFieldServiceGroup1;
                        break;
                    case "MyFieldServiceGroup2DataGrid":
                        targetFieldServiceGroup = SelectedFieldServiceGroup2;
                        break;
                    case "MyFieldServiceGroup3DataGrid":
                        targetFieldServiceGroup = SelectedFieldServiceGroup3;
                        break;
                    case "MyFieldServiceGroup4DataGrid":
                        targetFieldServiceGroup = SelectedFieldServiceGroup4;
                        break;
                    case "MyFieldServiceGroup5DataGrid":
                        targetFieldServiceGroup = SelectedFieldServiceGroup5;
                        break;
                    case "MyFieldServiceGroup6DataGrid":
                        targetFieldServiceGroup = SelectedFieldServiceGroup6;
                        break;
                }

                bool saveRequired = false;

                // A member already in the target group is skipped. Every moved member loses its
                // responsibility, so an overseer or assistant arrives as an ordinary member and
                // cannot trip the single-overseer warning.
                foreach (Person person in movingPersons)
                {
                    if (targetFieldServiceGroup != null && person.FieldServiceGroupID != targetFieldServiceGroup.ID)
                    {
                        person.FieldServiceGroupID = targetFieldServiceGroup.ID;
                        person.GroupResponsibility = GroupResponsibilities.None;
                        saveRequired = true;
                    }
                }

                // Reloads all six slots because the moved members may have come from any of them;
                // when no member changed, no reload happens.
                if (saveRequired) { UpdateAllFieldServiceGroups(); }
            }
        }
        /// <summary>
        /// The remaining IDropTarget members are needed by the interface and do nothing here.
        /// </summary>
        public void DragEnter(IDropInfo dropInfo)
        {            
        }
        public void DragLeave(IDropInfo dropInfo)
        {            
        }
        public void DropHint(IDropHintInfo dropInfo)
        {            
        }

        #endregion // Drag and Drop

        #region Nested Types

        /// <summary>
        /// Per-slot state bound by one slot of the tab: visibility, whether its overseer can be
        /// edited, its members and seven totals. Every property raises its change only when the
        /// value actually differs.
        /// </summary>
        public sealed class GroupSlotViewModel : ObservableObject
        {
            private bool myShow = true;
            /// <summary>
            /// Starts true; UpdateFieldServiceGroupPersons sets it false for a null group or an ID
            /// of 0 or below.
            /// </summary>
            private bool myCanEditOverseer = true;
            private ObservableCollection<Person> myPersons = new();
            private int myPublishers;
            private int myUnbaptized;
            private int myElders;
            private int myMinisterialServants;
            private int mySpecialPioneers;
            private int myRegularPioneers;
            private int myAuxiliaryPioneers;

            /// <summary>
            /// Written only by RefreshSlots, and only for slots 2 to 6.
            /// </summary>
            public bool Show
            {
                get => myShow;
                set
                {
                    if (myShow != value)
                    {
                        myShow = value;
                        RaisePropertyChanged(nameof(Show));
                    }
                }
            }
            public bool CanEditOverseer
            {
                get => myCanEditOverseer;
                set
                {
                    if (myCanEditOverseer != value)
                    {
                        myCanEditOverseer = value;
                        RaisePropertyChanged(nameof(CanEditOverseer));
                    }
                }
            }
            /// <summary>
            /// Replaced whole by UpdateFieldServiceGroupPersons on each reload; this notification
            /// is what makes the slot's grid show the new members.
            /// </summary>
            public ObservableCollection<Person> Persons
            {
                get => myPersons;
                set
                {
                    if (myPersons != value)
                    {
                        myPersons = value;
                        RaisePropertyChanged(nameof(Persons));
                    }
                }
            }
            public int Publishers
            {
                get => myPublishers;
                set
                {
                    if (myPublishers != value)
                    {
                        myPublishers = value;
                        RaisePropertyChanged(nameof(Publishers));
                    }
                }
            }
            public int Unbaptized
            {
                get => myUnbaptized;
                set
                {
                    if (myUnbaptized != value)
                    {
                        myUnbaptized = value;
                        RaisePropertyChanged(nameof(Unbaptized));
                    }
                }
            }
            public int Elders
            {
                get => myElders;
                set
                {
                    if (myElders != value)
                    {
                        myElders = value;
                        RaisePropertyChanged(nameof(Elders));
                    }
                }
            }
            public int MinisterialServants
            {
                get => myMinisterialServants;
                set
                {
                    if (myMinisterialServants != value)
                    {
                        myMinisterialServants = value;
                        RaisePropertyChanged(nameof(MinisterialServants));
                    }
                }
            }
            public int SpecialPioneers
            {
                get => mySpecialPioneers;
                set
                {
                    if (mySpecialPioneers != value)
                    {
                        mySpecialPioneers = value;
                        RaisePropertyChanged(nameof(SpecialPioneers));
                    }
                }
            }
            public int RegularPioneers
            {
                get => myRegularPioneers;
                set
                {
                    if (myRegularPioneers != value)
                    {
                        myRegularPioneers = value;
                        RaisePropertyChanged(nameof(RegularPioneers));
                    }
                }
            }
            public int AuxiliaryPioneers
            {
                get => myAuxiliaryPioneers;
                set
                {
                    if (myAuxiliaryPioneers != value)
                    {
                        myAuxiliaryPioneers = value;
                        RaisePropertyChanged(nameof(AuxiliaryPioneers));
                    }
                }
            }

            /// <summary>
            /// Sets the seven totals to 0 through their setters, so a notification goes out only
            /// for a total that was not already 0; Persons, Show and CanEditOverseer are left as
            /// they are.
            /// </summary>
            public void ResetCounts()
            {
                Publishers = Unbaptized = Elders = MinisterialServants = SpecialPioneers = RegularPioneers = AuxiliaryPioneers = 0;
            }
        }

        #endregion // Nested Types
    }
}
