using System;
using System.Collections.ObjectModel;
using System.Linq;
using MicroMvvm;
using System.Windows;
using Newtonsoft.Json;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Models;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// View Model class for the Family Manager view.
    /// </summary>
    internal sealed partial class FamilyViewModel : ObservableObject
    {
        #region Fields
        /// <summary>
        /// Owner of the data and the permission and program-status checks that every command here
        /// consults.
        /// </summary>
        private readonly CongregationDataViewModel _mainViewModel;

        private Family _selectedFamily;

        private Person _selectedPerson;

        private Person _selectedPersonInFamily;
        /// <summary>
        /// Starts as an empty collection, so the command checks can read its Count before any
        /// family is chosen.
        /// </summary>
        private ObservableCollection<Person> _personsInFamily = new ObservableCollection<Person>();
        #endregion

        #region Constructors
        public FamilyViewModel(CongregationDataViewModel mainViewModel)
        {
            _mainViewModel = mainViewModel;
        }
        #endregion

        #region Properties

        /// <summary>
        /// The selected Family.
        /// </summary>
        public Family SelectedFamily
        {
            get { return _selectedFamily; }
            set
            {
                if (_selectedFamily != value)
                {
                    _selectedFamily = value;
                    // CanEditSelectedFamily and IsSelectedPersonInFamilySelected depend on the
                    // family, so bindings to them must be refreshed here as well.
                    RaisePropertyChanged(nameof(SelectedFamily));
                    RaisePropertyChanged(nameof(CanEditSelectedFamily));
                    RaisePropertyChanged(nameof(IsSelectedPersonInFamilySelected));

                    // A member picked in the previous family must not stay selected once the
                    // family changes.
                    SelectedPersonInFamily = null;

                    // Rebuilds the member list for the new family; this runs after the member
                    // selection is cleared.
                    TriggerPersonsInFamilyUpdate();
                }
            }
        }

        /// <summary>
        /// Determines if you can edit the Family.
        /// </summary>
        public bool CanEditSelectedFamily
        {
            get
            {
                // A family with an ID of zero or less counts as not editable. Edit access is
                // required, and a completed program locks all changes.
                return SelectedFamily != null 
                    && SelectedFamily.ID > 0 
                    && _mainViewModel.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired
                    && _mainViewModel.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit;
            }
        }

        /// <summary>
        /// The selected Person. (Person outside of family)
        /// </summary>
        public Person SelectedPerson
        {
            get { return _selectedPerson; }
            set
            {
                if (_selectedPerson != value)
                {
                    _selectedPerson = value;
                    RaisePropertyChanged(nameof(SelectedPerson));
                }
            }
        }

        /// <summary>
        /// The selected Person in Family.
        /// </summary>
        public Person SelectedPersonInFamily
        {
            get { return _selectedPersonInFamily; }
            set
            {
                if (_selectedPersonInFamily != value)
                {
                    _selectedPersonInFamily = value;
                    RaisePropertyChanged(nameof(SelectedPersonInFamily));
                    // IsSelectedPersonInFamilySelected depends on this selection, so its binding
                    // is refreshed here too.
                    RaisePropertyChanged(nameof(IsSelectedPersonInFamilySelected));
                }
            }
        }

        /// <summary>
        /// Determines if a person in family is selected.
        /// </summary>
        public bool IsSelectedPersonInFamilySelected
        {
            get
            {
                return CanEditSelectedFamily && SelectedPersonInFamily != null;
            }
        }

        /// <summary>
        /// The collection of Persons who are in the selected Family.
        /// </summary>
        public ObservableCollection<Person> PersonsInFamily
        {
            get { return _personsInFamily; }
            set
            {
                if (_personsInFamily != value)
                {
                    _personsInFamily = value;
                    RaisePropertyChanged(nameof(PersonsInFamily));
                }
            }
        }

        #endregion

        /// <summary>
        /// Rebuilds the member list from the persons whose FamilyID is the selected family's; with
        /// no family selected the list is empty.
        /// </summary>
        private void TriggerPersonsInFamilyUpdate()
        {
            PersonsInFamily = new ObservableCollection<Person>(SelectedFamily == null ? Enumerable.Empty<Person>() : _mainViewModel.PersonsListHere.Where(p => p.FamilyID == SelectedFamily.ID));
        }

        #region Command Properties

        /// <summary>
        /// The command for creating a new Family.
        /// </summary>
        public ICommand NewFamily
        {
            // A new RelayCommand is built on every get, so the can-execute check always reads the
            // current state.
            get { return new RelayCommand(CreateNewFamily, CanCreateNewFamily); }
        }

        /// <summary>
        /// Command bool to determine if the user can create a new family.
        /// </summary>
        /// <returns></returns>
        private bool CanCreateNewFamily()
        {
            return _mainViewModel.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired
                && _mainViewModel.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Command method to create a new family.
        /// </summary>
        private void CreateNewFamily()
        {
            // Assigning through the property clears the member selection and refreshes the member
            // list before the save.
            SelectedFamily = new Family()
            {
                ID = _mainViewModel.GenerateFamilyId(),
                Name = _mainViewModel.ProgramUI.Family.ToUpper() + " " + _mainViewModel.ProgramUI.Name + " #1",
            };

            // Saves the new family as soon as it is created. The meaning of false is defined by
            // SaveFamily.
            _mainViewModel.SaveFamily(SelectedFamily, false);
        }

        /// <summary>
        /// The command for deleting a Family.
        /// </summary>
        public ICommand DeleteFamily
        {
            get { return new RelayCommand(DeleteCurrentFamily, CanDeleteCurrentFamily); }
        }

        /// <summary>
        /// Command bool to determine if the user can delete the current family.
        /// </summary>
        /// <returns></returns>
        private bool CanDeleteCurrentFamily()
        {
            // Repeats the status and access checks. CanEditSelectedFamily also requires a selected
            // family with a positive ID.
            return _mainViewModel.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired
                && _mainViewModel.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit
                && CanEditSelectedFamily;
        }

        /// <summary>
        /// Command method to delete the current family.
        /// </summary>
        private void DeleteCurrentFamily()
        {
            // Prompt for confirmation before deleting data.
            Window la_confirmationDialog = new MessageDialog5(_mainViewModel.ProgramUI.WarningPermanentlyDeleteData, _mainViewModel.ProgramUI.AreYouAbsolutelySure)
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this,
            };

            // ShowDialog returns a nullable bool. Closing the window without a button leaves it
            // null, which counts as not confirmed.
            Nullable<bool> ll_confirmed = la_confirmationDialog.ShowDialog();

            if (ll_confirmed == true)
            {
                // The ID is read before SelectedFamily is cleared on the next line.
                _mainViewModel.DeleteFamily(SelectedFamily.ID);
                SelectedFamily = null;
            }
        }

        /// <summary>
        /// The command for adding a person to a family.
        /// </summary>
        public ICommand AddPersonToFamily
        {
            get
            {
                return new RelayCommand(AddPersonToCurrentFamily,
                    delegate
                    {
                        // Disabled when the person is already in this family, so an add always
                        // changes FamilyID.
                        return _mainViewModel.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired
                            && _mainViewModel.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit
                            && SelectedFamily != null && SelectedPerson != null && SelectedFamily.ID != SelectedPerson.FamilyID;
                    });
            }
        }

        /// <summary>
        /// Command method to add a person to the current family.
        /// </summary>
        private void AddPersonToCurrentFamily()
        {
            // Only FamilyID changes here, and nothing is saved in this method.
            SelectedPerson.FamilyID = SelectedFamily.ID;

            TriggerPersonsInFamilyUpdate();
        }

        /// <summary>
        /// The command for adding all persons to a family.
        /// </summary>
        public ICommand AddAllPersonsToFamily
        {
            get
            {
                return new RelayCommand(AddAllPersonsToCurrentFamily,
                    delegate
                    {
                        // Needs at least one person in the search-filtered list, because the loop
                        // below acts on exactly that list.
                        return _mainViewModel.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired
                            && _mainViewModel.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit
                            && SelectedFamily != null && _mainViewModel.PersonsAssignFilteredBySearch.Count > 0;
                    });
            }
        }

        /// <summary>
        /// Command method to add all persons to the current family.
        /// </summary>
        private void AddAllPersonsToCurrentFamily()
        {
            Window la_confirmationDialog = new NoticeDialog(_mainViewModel.ProgramUI.AreYouSure, string.Empty, string.Empty)
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this,
            };

            Nullable<bool> ll_confirmed = la_confirmationDialog.ShowDialog();

            if (ll_confirmed == true)
            {
                // Every person matching the current search moves to this family, including anyone
                // who belonged to another family.
                foreach (Person lo_Person in _mainViewModel.PersonsAssignFilteredBySearch)
                {
                    lo_Person.FamilyID = SelectedFamily.ID;
                }

                TriggerPersonsInFamilyUpdate();
            }
        }

        /// <summary>
        /// The command for removing a person from a family.
        /// </summary>
        public ICommand RemovePersonFromFamily
        {
            get
            {
                return new RelayCommand(RemovePersonFromCurrentFamily,
                    delegate
                    {
                        return _mainViewModel.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired
                            && _mainViewModel.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit
                            && SelectedPersonInFamily != null && SelectedFamily != null;
                    });
            }
        }

        /// <summary>
        /// Command method to remove a person from the current family.
        /// </summary>
        private void RemovePersonFromCurrentFamily()
        {
            Window la_confirmationDialog = new NoticeDialog(_mainViewModel.ProgramUI.AreYouSure, string.Empty, string.Empty)
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this,
            };

            Nullable<bool> ll_confirmed = la_confirmationDialog.ShowDialog();

            if (ll_confirmed == true)
            {
                // Zero marks a person with no family. FamilyHead is cleared as well, so a person
                // outside any family is never a family head.
                SelectedPersonInFamily.FamilyID = 0;
                SelectedPersonInFamily.FamilyHead = false;

                TriggerPersonsInFamilyUpdate();
            }
        }

        /// <summary>
        /// The command for removing all persons from a family.
        /// </summary>
        public ICommand RemoveAllPersonsFromFamily
        {
            get
            {
                return new RelayCommand(RemoveAllPersonsFromCurrentFamily,
                    delegate
                    {
                        // Disabled when the family has no members, so the confirmation is never
                        // shown for an empty family.
                        return _mainViewModel.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired
                            && _mainViewModel.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit
                            && PersonsInFamily.Count > 0 && SelectedFamily != null;
                    });
            }
        }

        /// <summary>
        /// Command method to remove all persons from the current family.
        /// </summary>
        private void RemoveAllPersonsFromCurrentFamily()
        {
            Window la_confirmationDialog = new NoticeDialog(_mainViewModel.ProgramUI.AreYouSure, string.Empty, string.Empty)
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this,
            };

            Nullable<bool> ll_confirmed = la_confirmationDialog.ShowDialog();

            if (ll_confirmed == true)
            {
                // This only changes properties of each person, not PersonsInFamily itself, so the
                // loop is not broken while it runs.
                foreach (Person lo_Person in PersonsInFamily)
                {
                    lo_Person.FamilyID = 0;
                    lo_Person.FamilyHead = false;
                }

                TriggerPersonsInFamilyUpdate();
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Determine if person in family.
        /// </summary>
        /// <param name="person"></param>
        /// <returns></returns>
        private bool IsPersonInSelectedFamily(Person person)
        {
            // Throws if no family is selected, so callers must check SelectedFamily first.
            return person.FamilyID == SelectedFamily.ID;
        }
        #endregion
    }
}
