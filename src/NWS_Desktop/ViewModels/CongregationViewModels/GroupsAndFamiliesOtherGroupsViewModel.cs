/*
 * Backs the screen that edits congregation "other groups", with every read and write going through
 * the shared data object given to the constructor. SelectedOtherGroup is the hub: changing it
 * clears the member selection, renotifies the derived flags and rebuilds PersonsInOtherGroup by
 * matching person IDs against the group's PersonsInGroup list. The commands add and remove
 * members, create and delete groups, and flip the language-group and meeting flags, with a
 * confirmation dialog before anything is removed or switched. Switching a flag off or deleting a
 * group also deletes schedules, assignments or CLM entries whose LanguageGroupID equals the
 * group's ID. Most edit commands are enabled only while the program status is not Expired and the
 * user has Edit access to other groups.
 */
#region Using directives

using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.CongregationViews;
using NWS_Desktop.Views.OtherViews;

#endregion

namespace NWS_Desktop.ViewModels.CongregationViewModels
{
    /// <summary>
    /// Keeps only the current selections and the derived member list; the groups, persons,
    /// schedules and assignments themselves live in the shared data object.
    /// </summary>
    public class GroupsAndFamiliesOtherGroupsViewModel : ObservableObject
    {
        #region Properties

        /// <summary>
        /// Source of the person lists, schedules, assignments, UI strings, registration status and
        /// user access, and of the add, update and delete methods this class calls.
        /// </summary>
        private readonly NWSDataObject _nwsDataObject;
        /// <summary>
        /// Starts as an empty collection so bindings never see null before a group is picked;
        /// RefreshPersonsInOtherGroup replaces it whole rather than editing it in place.
        /// </summary>
        private ObservableCollection<Person> _personsInOtherGroup = new ObservableCollection<Person>();
        private OtherGroup _selectedOtherGroup;
        /// <summary>
        /// Candidate person to add to the group, which CanAddPersonToGroupExecute checks against
        /// the current membership.
        /// </summary>
        private Person _selectedPerson;
        /// <summary>
        /// Person picked from the group's member list; IsCaptain and the remove command act on this
        /// one.
        /// </summary>
        private Person _selectedPersonInGroup;

        #endregion


        #region Constructor 

        public GroupsAndFamiliesOtherGroupsViewModel(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        #endregion


        #region Public Properties

        public OtherGroup SelectedOtherGroup
        {
            get => _selectedOtherGroup;
            set
            {
                if (_selectedOtherGroup != value)
                {
                    _selectedOtherGroup = value;
                    RaisePropertyChanged(nameof(SelectedOtherGroup));
                    RaisePropertyChanged(nameof(IsOtherGroupSelected));
                    RaisePropertyChanged(nameof(CanEditSelectedOtherGroup));
                    RaisePropertyChanged(nameof(HasMidweekMeeting));
                    RaisePropertyChanged(nameof(HasWeekendMeeting));
                    // Clearing the member selection before the list is rebuilt keeps IsCaptain and
                    // the remove command from acting on a person who belonged to the previous
                    // group.
                    SelectedPersonInGroup = null;
                    RefreshPersonsInOtherGroup();
                }
            }
        }

        public bool IsOtherGroupSelected => SelectedOtherGroup != null;

        /// <summary>
        /// True only when a group is selected, the program status is not Expired and the user's
        /// access to other groups is Edit; losing any one of the three makes the group read-only.
        /// </summary>
        public bool CanEditSelectedOtherGroup => SelectedOtherGroup != null && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.CongregationOtherGroupsAccess == ViewAccessTypes.Edit;

        public Person SelectedPerson
        {
            get => _selectedPerson;
            set
            {
                if (_selectedPerson != value)
                {
                    _selectedPerson = value;
                    RaisePropertyChanged(nameof(SelectedPerson));
                }
            }
        }

        public Person SelectedPersonInGroup
        {
            get => _selectedPersonInGroup;
            set
            {
                if (_selectedPersonInGroup != value)
                {
                    _selectedPersonInGroup = value;
                    RaisePropertyChanged(nameof(SelectedPersonInGroup));
                    RaisePropertyChanged(nameof(IsCaptain));
                }
            }
        }

        public bool IsCaptain
        {
            // A CaptainID of 0 stands for "no captain", so with a group whose CaptainID is 0 this
            // is false for every member.
            get => SelectedOtherGroup != null && SelectedPersonInGroup != null && SelectedOtherGroup.CaptainID == SelectedPersonInGroup.ID;
            // Setting true makes the selected member the captain, for example CaptainID 7 becomes
            // 12 when the member with ID 12 is selected; setting false writes 0. The member list
            // is rebuilt afterwards in both cases, and nothing happens without both selections.
            set
            {
                if (SelectedOtherGroup != null && SelectedPersonInGroup != null)
                {
                    if (value && SelectedOtherGroup.CaptainID != SelectedPersonInGroup.ID)
                    {
                        SelectedOtherGroup.CaptainID = SelectedPersonInGroup.ID;
                        RaisePropertyChanged(nameof(IsCaptain));
                    }
                    else if (!value)
                    {
                        SelectedOtherGroup.CaptainID = 0;
                        RaisePropertyChanged(nameof(IsCaptain));
                    }

                    RefreshPersonsInOtherGroup();
                }
            }
        }
        
        /// <summary>
        /// Members of the selected group shown in the view; RefreshPersonsInOtherGroup assigns a
        /// new collection each time.
        /// </summary>
        public ObservableCollection<Person> PersonsInOtherGroup
        {
            get => _personsInOtherGroup;
            set
            {
                if (_personsInOtherGroup != value)
                {
                    _personsInOtherGroup = value;
                    RaisePropertyChanged(nameof(PersonsInOtherGroup));
                }
            }
        }

        
        public bool HasMidweekMeeting
        {
            // Reads the flag straight from the selected group and reports false when nothing is
            // selected.
            get => SelectedOtherGroup?.HasMidweekMeeting ?? false;
            set
            {
                // Turning the flag on asks a plain confirmation. Turning it off shows the
                // permanent-delete warning and, once confirmed, deletes the group's CLM schedules
                // and CLM assignments. On cancel the stored flag stays unchanged, and the property
                // change raised at the end makes the bound control show that stored value again.
                if (SelectedOtherGroup != null && SelectedOtherGroup.HasMidweekMeeting != value)
                {
                    if (value)
                    {
                        CustomAreYouSure window = new CustomAreYouSure
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        };
                        var result = window.ShowDialog();

                        if (result == true)
                            SelectedOtherGroup.HasMidweekMeeting = value;
                    }

                    if (!value)
                    {
                        CustomWarningSmallView window = new CustomWarningSmallView(_nwsDataObject.ProgramUI.WarningPermanentlyDeleteData, _nwsDataObject.ProgramUI.AreYouAbsolutelySure)
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        };
                        var result = window.ShowDialog();

                        if (result == true)
                        {
                            SelectedOtherGroup.HasMidweekMeeting = value;
                            // The matches are copied with ToList before the loop, so the loop does
                            // not enumerate the source list while the delete methods run against
                            // it.
                            foreach (var clm in _nwsDataObject.CLMSchedulesList.Where(x => x.LanguageGroupID == SelectedOtherGroup.ID).ToList())
                                _nwsDataObject.DeleteCLMSchedule(clm.ID);
                            foreach (var clm in _nwsDataObject.CLMAssignmentsList.Where(x => x.LanguageGroupID == SelectedOtherGroup.ID).ToList())
                                _nwsDataObject.DeleteCLMAssignment(clm.ID);
                        }
                    }

                    RaisePropertyChanged(nameof(HasMidweekMeeting));
                }
            }
        }

        public bool HasWeekendMeeting
        {
            // Same pattern as HasMidweekMeeting, except that switching off removes only this
            // group's assignments whose type passes IsAssignmentPublicTalkOrWeekend.
            get => SelectedOtherGroup?.HasWeekendMeeting ?? false;
            set
            {
                if (SelectedOtherGroup != null && SelectedOtherGroup.HasWeekendMeeting != value)
                {
                    if (value)
                    {
                        CustomAreYouSure window = new CustomAreYouSure
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        };
                        var result = window.ShowDialog();

                        if (result == true)
                            SelectedOtherGroup.HasWeekendMeeting = value;
                    }

                    if (!value)
                    {
                        CustomWarningSmallView window = new CustomWarningSmallView(_nwsDataObject.ProgramUI.WarningPermanentlyDeleteData, _nwsDataObject.ProgramUI.AreYouAbsolutelySure)
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        };
                        var result = window.ShowDialog();

                        if (result == true)
                        {
                            SelectedOtherGroup.HasWeekendMeeting = value;
                            // Assignments of other types that carry this LanguageGroupID are left
                            // in place; only CleanDeletedLanguageGroup removes those.
                            foreach (var ass in _nwsDataObject.AssignmentsList.Where(x => HelperMethods.IsAssignmentPublicTalkOrWeekend(x.Type) && x.LanguageGroupID == SelectedOtherGroup.ID).ToList())
                                _nwsDataObject.DeleteAssignment(ass.ID);
                        }
                    }

                    RaisePropertyChanged(nameof(HasWeekendMeeting));
                }
            }
        }

        #endregion


        #region Methods
        
        /// <summary>
        /// Deletes every CLM schedule, CLM assignment and assignment of any type tied to the
        /// selected group's ID. It reads SelectedOtherGroup.ID, so callers must run it while the
        /// group is still selected.
        /// </summary>
        private void CleanDeletedLanguageGroup()
        {
            foreach (var clm in _nwsDataObject.CLMSchedulesList.Where(x => x.LanguageGroupID == SelectedOtherGroup.ID).ToList())
                _nwsDataObject.DeleteCLMSchedule(clm.ID);
            foreach (var clm in _nwsDataObject.CLMAssignmentsList.Where(x => x.LanguageGroupID == SelectedOtherGroup.ID).ToList())
                _nwsDataObject.DeleteCLMAssignment(clm.ID);
            foreach (var ass in _nwsDataObject.AssignmentsList.Where(x => x.LanguageGroupID == SelectedOtherGroup.ID).ToList())
                _nwsDataObject.DeleteAssignment(ass.ID);

        }

        /// <summary>
        /// Keeps the persons from PersonsListHere whose ID appears in the group's PersonsInGroup,
        /// in PersonsListHere order. A member ID with no matching person is skipped, and with no
        /// group selected the list becomes empty.
        /// </summary>
        private void RefreshPersonsInOtherGroup()
        {
            if (SelectedOtherGroup != null)
                PersonsInOtherGroup = _nwsDataObject.PersonsListHere.Where(x => SelectedOtherGroup.PersonsInGroup.Any(y => y == x.ID)).ToObservableCollection();
            else
                PersonsInOtherGroup = new ObservableCollection<Person>();
        }

        #endregion

        #region Commanding

        #region New Other Group

        /// <summary>
        /// Each read of a command property builds a new RelayCommand around the same Execute and
        /// CanExecute pair.
        /// </summary>
        public ICommand NewOtherGroup => new RelayCommand(NewOtherGroupExecute, CanNewOtherGroupExecute);

        private bool CanNewOtherGroupExecute()
        {
            return _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.CongregationOtherGroupsAccess == ViewAccessTypes.Edit;
        }

        private void NewOtherGroupExecute()
        {
            // The new group is selected first, so the view switches to it at once. It takes the
            // next free ID and a placeholder name made by wrapping the UI string for "Name" in
            // angle brackets.
            SelectedOtherGroup = new OtherGroup
            {
                ID = _nwsDataObject.OtherGroupsNextID(),
                Name = "<" + _nwsDataObject.ProgramUI.Name + ">"
            };

            _nwsDataObject.AddUpdateOtherGroup(SelectedOtherGroup, false);
        }

        #endregion


        #region Delete Other Group

        public ICommand DeleteOtherGroup => new RelayCommand(DeleteOtherGroupExecute, CanDeleteOtherGroupExecute);

        private bool CanDeleteOtherGroupExecute()
        {
            return _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.CongregationOtherGroupsAccess == ViewAccessTypes.Edit && SelectedOtherGroup != null;
        }

        /// <summary>
        /// After the warning is confirmed, every member is flagged SendToApp, language-group data
        /// is removed, the group is deleted and the selection is cleared, which also empties the
        /// member list.
        /// </summary>
        private void DeleteOtherGroupExecute()
        {
            CustomWarningSmallView window = new CustomWarningSmallView(_nwsDataObject.ProgramUI.WarningPermanentlyDeleteData, _nwsDataObject.ProgramUI.AreYouAbsolutelySure)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            var result = window.ShowDialog();

            if (result == true)
            {
                foreach (var personID in SelectedOtherGroup.PersonsInGroup)
                {
                    // Members are looked up in PersonsList; IDs with no matching person are
                    // skipped rather than treated as errors.
                    var person = _nwsDataObject.PersonsList.Where(x => x.ID == personID).FirstOrDefault();
                    if (person != null)
                    {
                        person.SendToApp = true;
                    }
                }

                if (SelectedOtherGroup.IsLanguageGroup)
                {
                    // Must come before DeleteOtherGroup and before the selection is cleared,
                    // because the cleanup reads SelectedOtherGroup.ID.
                    CleanDeletedLanguageGroup();
                }

                _nwsDataObject.DeleteOtherGroup(SelectedOtherGroup.ID);

                SelectedOtherGroup = null;
            }
        }

        #endregion

        #region IsLanguageGroup

        public ICommand IsLanguageGroupChanged => new RelayCommand(IsLanguageGroupChangedExecute);
        /// <summary>
        /// Runs after the view has already flipped IsLanguageGroup, so it acts on the new value. It
        /// has no CanExecute and reads SelectedOtherGroup directly, so a group must be selected.
        /// Cancelling either dialog puts the flag back to its earlier value.
        /// </summary>
        private void IsLanguageGroupChangedExecute()
        {
            if (SelectedOtherGroup.IsLanguageGroup)
            {
                CustomAreYouSure window = new CustomAreYouSure
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                };
                var result = window.ShowDialog();

                if (result == true)
                {
                    // With i running from 36 down to 0 this writes 37 records, each dated the
                    // first day of a month, from 36 months ago up to the current month, all tied
                    // to this group's ID.
                    for (int i = 36; i > -1; i--)
                        _nwsDataObject.AddUpdateMeetingAttendanceRecord(new MeetingAttendanceRecord { Date = new DateTime(DateTime.Now.AddMonths(-i).Year, DateTime.Now.AddMonths(-i).Month, 1), LanguageGroupID = SelectedOtherGroup.ID }, true);
                }
                else
                    SelectedOtherGroup.IsLanguageGroup = false;

            }
            else
            {
                // Switching a language group off shows the permanent-delete warning, because
                // confirming removes all of the group's schedules and assignments.
                CustomWarningSmallView window = new CustomWarningSmallView(_nwsDataObject.ProgramUI.WarningPermanentlyDeleteData, _nwsDataObject.ProgramUI.AreYouAbsolutelySure)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                };
                var result = window.ShowDialog();

                if (result == true)
                    CleanDeletedLanguageGroup();
                else
                    SelectedOtherGroup.IsLanguageGroup = true;
            }



        }

        #endregion

        #region Open Language Group Information

        public ICommand OpenLanguageGroupInformation => new RelayCommand(OpenLanguageGroupInformationExecute, CanOpenLanguageGroupInformationExecute);

        private bool CanOpenLanguageGroupInformationExecute()
        {
            // Unlike the edit commands, this needs no Edit access, only a status other than
            // Expired and a selected language group.
            return _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && SelectedOtherGroup != null && SelectedOtherGroup.IsLanguageGroup;
        }

        private void OpenLanguageGroupInformationExecute()
        {
            // The dialog uses this view model as its DataContext, so it binds to the same selected
            // group.
            LanguageGroupInformationView window = new LanguageGroupInformationView
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            window.ShowDialog();
        }

        #endregion

        #region Add Person To Group

        public ICommand AddPersonToGroup => new RelayCommand(AddPersonToGroupExecute, CanAddPersonToGroupExecute);

        private bool CanAddPersonToGroupExecute()
        {
            // Disabled when the selected person's ID is already in the group, so this command
            // never adds the same ID twice.
            return SelectedOtherGroup != null && SelectedPerson != null && !SelectedOtherGroup.PersonsInGroup.Any(x => x == SelectedPerson.ID) && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.CongregationOtherGroupsAccess == ViewAccessTypes.Edit;
        }

        private void AddPersonToGroupExecute()
        {
            SelectedOtherGroup.AddPerson(SelectedPerson.ID);
            // SendToApp is set on the person after the ID is added, and the member list is then
            // rebuilt from the data object.
            SelectedPerson.SendToApp = true;
            RefreshPersonsInOtherGroup();
        }

        #endregion

        #region Add All Persons To Group

        public ICommand AddAllPersonsToGroup => new RelayCommand(AddAllPersonsToGroupExecute, CanAddAllPersonsToGroupExecute);

        private bool CanAddAllPersonsToGroupExecute()
        {
            // Enabled only when a group is selected, the search-filtered person list in the data
            // object is not empty, the status is not Expired and access is Edit.
            return SelectedOtherGroup != null && _nwsDataObject.PersonsAssignFilteredBySearch.Count > 0 && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.CongregationOtherGroupsAccess == ViewAccessTypes.Edit;
        }

        private void AddAllPersonsToGroupExecute()
        {
            CustomAreYouSure window = new CustomAreYouSure
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            var result = window.ShowDialog();

            if (result == true)
            {
                // Adds every person in the current search filter. Unlike the single-add command,
                // it does not first check whether each ID is already a member.
                foreach (var person in _nwsDataObject.PersonsAssignFilteredBySearch)
                {
                    SelectedOtherGroup.AddPerson(person.ID);
                    person.SendToApp = true;
                }

                RefreshPersonsInOtherGroup();
            }
        }

        #endregion

        #region Remove Person From Group

        public ICommand RemovePersonFromGroup => new RelayCommand(RemovePersonFromGroupExecute, CanRemovePersonFromGroupExecute);

        private bool CanRemovePersonFromGroupExecute()
        {
            return SelectedPersonInGroup != null && SelectedOtherGroup != null && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.CongregationOtherGroupsAccess == ViewAccessTypes.Edit;
        }

        private void RemovePersonFromGroupExecute()
        {
            CustomAreYouSure window = new CustomAreYouSure
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            var result = window.ShowDialog();

            if (result == true)
            {
                // Clearing the captain before the removal keeps CaptainID from pointing at someone
                // who is no longer in the group.
                if (SelectedOtherGroup.CaptainID == SelectedPersonInGroup.ID)
                    SelectedOtherGroup.CaptainID = 0;

                SelectedOtherGroup.RemovePerson(SelectedPersonInGroup.ID);
                SelectedPersonInGroup.SendToApp = true;
                RefreshPersonsInOtherGroup();
            }
        }

        #endregion

        #region Remove All Persons From Group

        public ICommand RemoveAllPersonsFromGroup => new RelayCommand(RemoveAllPersonsFromGroupExecute, CanRemoveAllPersonsFromGroupExecute);

        private bool CanRemoveAllPersonsFromGroupExecute()
        {
            // Checks the displayed PersonsInOtherGroup rather than PersonsInGroup, so member IDs
            // that match no loaded person don't enable the command.
            return PersonsInOtherGroup.Count > 0 && SelectedOtherGroup != null && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _nwsDataObject.UserAccess.CongregationOtherGroupsAccess == ViewAccessTypes.Edit;
        }

        private void RemoveAllPersonsFromGroupExecute()
        {
            CustomAreYouSure window = new CustomAreYouSure
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            var result = window.ShowDialog();

            if (result == true)
            {
                // The captain is cleared once up front, since every member is about to be removed.
                SelectedOtherGroup.CaptainID = 0;
                // Loops over a copy of PersonsInGroup because RemovePerson changes that list
                // during the loop.
                foreach (var personID in SelectedOtherGroup.PersonsInGroup.ToList())
                {
                    SelectedOtherGroup.RemovePerson(personID);
                    var person = _nwsDataObject.PersonsList.Where(x => x.ID == personID).FirstOrDefault();
                    if (person != null)
                    {
                        person.SendToApp = true;
                    }
                }

                RefreshPersonsInOtherGroup();
            }
        }

        #endregion



        #endregion
    }
}
