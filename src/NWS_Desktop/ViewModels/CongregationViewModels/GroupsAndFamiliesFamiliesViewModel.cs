/*
 * Lets the user create and delete families and move persons into and out of them, all against one
 * shared NWSDataObject passed in at construction. Selecting a family clears the in-family person
 * selection and rebuilds PersonsInFamily by filtering the shared person list on FamilyID. Every
 * membership change writes FamilyID (and FamilyHead on removal) directly on the Person objects and
 * then rebuilds that list. Every command's enable check starts with the same gate: program status
 * is not Expired and person-information access is Edit. Delete, bulk add and both removals first
 * ask for confirmation in a modal dialog owned by the main window.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.OtherViews;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace NWS_Desktop.ViewModels.CongregationViewModels
{
    class GroupsAndFamiliesFamiliesViewModel : ObservableObject
    {
        private readonly NWSDataObject _nwsDataObject;

        public GroupsAndFamiliesFamiliesViewModel(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }

        private Family _selectedFamily;
        public Family SelectedFamily
        {
            get => _selectedFamily;
            set
            {
                // Clearing SelectedPersonInFamily before the refresh keeps a person from the
                // previous family from staying selected. CanEditSelectedFamily and
                // IsSelectedPersonInFamilySelected are raised here because both are computed from
                // SelectedFamily and have no setters of their own.
                if (_selectedFamily != value)
                {
                    _selectedFamily = value;
                    RaisePropertyChanged(nameof(SelectedFamily));
                    RaisePropertyChanged(nameof(CanEditSelectedFamily));
                    RaisePropertyChanged(nameof(IsSelectedPersonInFamilySelected));
                    SelectedPersonInFamily = null;
                    RefreshPersonsInFamily();
                }
            }
        }

        /// <summary>
        /// Editing needs a family with a positive ID as well as the usual status and access gate,
        /// so a family whose ID is 0 or less is shown but stays read-only.
        /// </summary>
        public bool CanEditSelectedFamily => SelectedFamily != null && SelectedFamily.ID > 0 && _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired &&
                                           _nwsDataObject.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit;

        /// <summary>
        /// The person picked from the wider list of persons, used only as the source for
        /// AddPersonToFamily; it is independent of SelectedPersonInFamily.
        /// </summary>
        private Person _selectedPerson;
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

        private Person _selectedPersonInFamily;
        public Person SelectedPersonInFamily
        {
            get => _selectedPersonInFamily;
            set
            {
                if (_selectedPersonInFamily != value)
                {
                    _selectedPersonInFamily = value;
                    RaisePropertyChanged(nameof(SelectedPersonInFamily));
                    RaisePropertyChanged(nameof(IsSelectedPersonInFamilySelected));
                }
            }
        }

        /// <summary>
        /// True only when the family is editable and a member is picked, so the member selection
        /// alone never enables editing.
        /// </summary>
        public bool IsSelectedPersonInFamilySelected => CanEditSelectedFamily && SelectedPersonInFamily != null;

        private ObservableCollection<Person> _personsInFamily = new ObservableCollection<Person>();
        public ObservableCollection<Person> PersonsInFamily
        {
            get => _personsInFamily;
            set
            {
                if (_personsInFamily != value)
                {
                    _personsInFamily = value;
                    RaisePropertyChanged(nameof(PersonsInFamily));
                }
            }
        }

        /// <summary>
        /// Builds a fresh collection instead of changing the existing one, so the PersonsInFamily
        /// setter raises its change notice and bindings pick up the new list. With no family
        /// selected the list is empty.
        /// </summary>
        private void RefreshPersonsInFamily()
        {
            if (SelectedFamily != null)
            {
                PersonsInFamily = _nwsDataObject.PersonsListHere.Where(x => x.FamilyID == SelectedFamily.ID).ToObservableCollection();
            }
            else
            {
                PersonsInFamily = new ObservableCollection<Person>();
            }
        }

        public ICommand NewFamily
        {
            get
            {
                // Each read of the property creates a new RelayCommand wrapping the execute and
                // can-execute methods.
                return new RelayCommand(NewFamilyExecute, CanNewFamilyExecute);
            }
        }
        private bool CanNewFamilyExecute()
        {
            return _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired &&
                   _nwsDataObject.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit;
        }
        private void NewFamilyExecute()
        {
            // Assigning through the SelectedFamily setter selects the new family and runs the
            // refresh, which finds no members yet. The placeholder name is the program name
            // wrapped in angle brackets, for example a name of Families gives <Families>.
            SelectedFamily = new Family()
            {
                ID = _nwsDataObject.FamiliesNextID(),
                Name = "<" + _nwsDataObject.ProgramUI.Name + ">"
            };

            // The family is passed on only after it is selected, with the same object the view now
            // shows.
            _nwsDataObject.AddUpdateFamily(SelectedFamily, false);

        }

        public ICommand DeleteFamily
        {
            get
            {
                return new RelayCommand(DeleteFamilyExecute, CanDeleteFamilyExecute);
            }
        }
        private bool CanDeleteFamilyExecute()
        {
            return _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired &&
                   _nwsDataObject.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit
                   && (CanEditSelectedFamily == true);
        }
        private void DeleteFamilyExecute()
        {
            bool? result = new CustomWarningSmallView(_nwsDataObject.ProgramUI.WarningPermanentlyDeleteData, _nwsDataObject.ProgramUI.AreYouAbsolutelySure)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();

            if (result == true)
            {
                _nwsDataObject.DeleteFamily(SelectedFamily.ID);
                // Clearing the selection empties PersonsInFamily and the member selection through
                // the setter, so nothing still points at the deleted family.
                SelectedFamily = null;
            }
        }

        public ICommand AddPersonToFamily
        {
            get
            {
                return new RelayCommand(AddPersonToFamilyExecute, CanAddPersonToFamilyExecute);
            }
        }
        private bool CanAddPersonToFamilyExecute()
        {
            return _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired &&
                   _nwsDataObject.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit
                   && SelectedFamily != null
                   && SelectedPerson != null
                   && SelectedFamily.ID != SelectedPerson.FamilyID;
        }
        private void AddPersonToFamilyExecute()
        {
            // Only the person's FamilyID changes; the refresh then picks the person up because the
            // filter reads FamilyID from the shared list.
            SelectedPerson.FamilyID = SelectedFamily.ID;
            RefreshPersonsInFamily();
        }

        public ICommand AddAllPersonsToFamily
        {
            get
            {
                return new RelayCommand(AddAllPersonsToFamilyExecute, CanAddAllPersonsToFamilyExecute);
            }
        }
        private bool CanAddAllPersonsToFamilyExecute()
        {
            return _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired &&
                   _nwsDataObject.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit
                   && SelectedFamily != null
                   && _nwsDataObject.PersonsAssignFilteredBySearch.Count > 0;
        }
        private void AddAllPersonsToFamilyExecute()
        {
            bool? result = new CustomAreYouSure
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();

            if (result == true)
            {
                // Every person in the filtered list is reassigned, including persons who currently
                // belong to another family.
                foreach (var person in _nwsDataObject.PersonsAssignFilteredBySearch)
                {
                    person.FamilyID = SelectedFamily.ID;
                }

                RefreshPersonsInFamily();
            }
        }

        public ICommand RemovePersonFromFamily
        {
            get
            {
                return new RelayCommand(RemovePersonFromFamilyExecute, CanRemovePersonFromFamilyExecute);
            }
        }
        private bool CanRemovePersonFromFamilyExecute()
        {
            return _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired &&
                   _nwsDataObject.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit
                   && SelectedPersonInFamily != null
                   && SelectedFamily != null;
        }
        private void RemovePersonFromFamilyExecute()
        {
            bool? result = new CustomAreYouSure
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();

            if (result == true)
            {
                // A FamilyID of 0 is what this view model writes to leave a person with no family,
                // and the head flag is cleared with it so no one outside the family stays marked
                // as head.
                SelectedPersonInFamily.FamilyID = 0;
                SelectedPersonInFamily.FamilyHead = false;
                RefreshPersonsInFamily();
            }
        }

        public ICommand RemoveAllPersonsFromFamily
        {
            get
            {
                return new RelayCommand(RemoveAllPersonsFromFamilyExecute, CanRemoveAllPersonsFromFamilyExecute);
            }
        }
        private bool CanRemoveAllPersonsFromFamilyExecute()
        {
            return _nwsDataObject.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired &&
                   _nwsDataObject.UserAccess.PersonInformationAccess == ViewAccessTypes.Edit
                   && PersonsInFamily.Count > 0
                   && SelectedFamily != null;
        }
        private void RemoveAllPersonsFromFamilyExecute()
        {
            bool? result = new CustomAreYouSure
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();

            if (result == true)
            {
                // Changing FamilyID inside the loop does not alter PersonsInFamily itself; the
                // collection is replaced only afterwards by the refresh, so enumeration is not
                // disturbed.
                foreach (var person in PersonsInFamily)
                {
                    person.FamilyID = 0;
                    person.FamilyHead = false;
                }

                RefreshPersonsInFamily();
            }
        }
    }
}
