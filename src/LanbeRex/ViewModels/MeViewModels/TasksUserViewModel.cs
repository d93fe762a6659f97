/*
 * Backs a view of user tasks. It holds the selected UserTask, mirrors that task's assigned people
 * in an observable collection, and derives a status text and a status colour from the task's
 * flags. Selecting a task rebuilds SelectedTaskPersons from the shared person list and subscribes
 * to its changes. As a result, adding or removing people in the view writes the new ID list
 * straight back to the task. The new and delete commands need a non-expired program status and
 * Edit access to tasks, and delete also needs a selection and a confirmed dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.OtherViews;
using System.Windows.Input;
using System.Windows.Media;

namespace LanbeRex.ViewModels.MeViewModels
{
    class TasksUserViewModel : ObservableObject
    {
        private readonly CongregationDataViewModel _brilevioDataObject;

        public TasksUserViewModel(CongregationDataViewModel brilevioDataObject)
        {
            _brilevioDataObject = brilevioDataObject;
        }

        private UserTask _selectedTask;
        /// <summary>
        /// Starts empty rather than null, so bindings have a collection before any task is
        /// selected.
        /// </summary>
        private ObservableCollection<Person> _selectedTaskPersons = new ObservableCollection<Person>();

        public UserTask SelectedTask
        {
            get => _selectedTask;
            set
            {
                if (_selectedTask != value)
                {
                    _selectedTask = value;
                    RaisePropertyChanged(nameof(SelectedTask));
                    RaisePropertyChanged(nameof(IsTaskSelected));
                    RaisePropertyChanged(nameof(SelectedTaskStatus));
                    RaisePropertyChanged(nameof(SelectedTaskStatusColor));
                    // The person list is rebuilt after the notices, and only when the selection
                    // actually changes.
                    SetSelectedTaskPersons();
                }
            }
        }
        public bool IsTaskSelected => SelectedTask != null;
        public bool UserCreatedTaskSelected => SelectedTask != null && !SelectedTask.UserCreated;


        public ObservableCollection<Person> SelectedTaskPersons
        {
            get => _selectedTaskPersons;
            set
            {
                if (_selectedTaskPersons != value)
                {
                    _selectedTaskPersons = value;
                    RaisePropertyChanged(nameof(SelectedTaskPersons));
                }
            }
        }

        #region SelectedTask Persons

        /// <summary>
        /// Replaces PersonIDs as a whole with the IDs currently in the collection, in collection
        /// order. This happens on any add, remove, move or reset.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (SelectedTask != null)
            {
                // Update the selected task's persons
                SelectedTask.PersonIDs = SelectedTaskPersons.Select(x => x.PersonID).ToList();
            }
        }

        #endregion

        // Add task status
        public string SelectedTaskStatus
        {
            get
            {
                // Add selected task's status
                if (SelectedTask == null)
                    return "";

                // Any value of Completed other than false yields the completed text.
                if (SelectedTask.Completed == false)
                {
                    return _brilevioDataObject.ProgramUI.NotCompleted;
                }
                else
                {
                    return _brilevioDataObject.ProgramUI.Completed;
                }
            }
        }

        // Colors
        public Brush SelectedTaskStatusColor
        {
            get
            {
                // Checks run in priority order: completed wins over overdue, and overdue over
                // nearly due. No task, or none of the three flags true, gives black.
                if (SelectedTask != null)
                {
                    if (SelectedTask.Completed == true)
                    {
                        return Brushes.DarkGreen;
                    }
                    else if (SelectedTask.Overdue == true)
                    {
                        return Brushes.Red;
                    }
                    else if (SelectedTask.NearlyDue == true)
                    {
                        return Brushes.DarkOrange;
                    }
                }
                return Brushes.Black;
            }
        }

        private void SetSelectedTaskPersons()
        {
            // Update the selected task's persons lists
            if (SelectedTask != null)
            {
                // Keeps the order of PersonsList, not of PersonIDs, and drops IDs with no matching
                // person. Duplicate IDs still give one entry per person.
                SelectedTaskPersons = _brilevioDataObject.PersonsList.Where(x => SelectedTask.PersonIDs.Any(y => y == x.PersonID)).ToObservableCollection();
                // The handler is attached to each newly built collection. When no task is
                // selected, the previous collection and its handler stay in place.
                SelectedTaskPersons.CollectionChanged += OnCollectionChanged;
            }
        }

        public ICommand NewTask => new RelayCommand(NewTaskExecute, CanNewTaskExecute);

        private bool CanNewTaskExecute()
        {
            return _brilevioDataObject.RegistrationProcessor.ProgramStatus != Enums.ProgramStatusTypes.Expired &&
                _brilevioDataObject.UserAccess.TasksAccess == ViewAccessTypes.Edit;
        }
        public void NewTaskExecute()
        {
            // The new task is due one month from now and is assigned both to and by the person
            // from Settings.SharedPersonID. The setter builds the persons list from that ID before
            // the task is stored.
            SelectedTask = new UserTask
            {
                ID = _brilevioDataObject.GenerateUniqueTaskId(),
                Name = $"<{_brilevioDataObject.ProgramUI.Task}>",
                DueDate = DateTime.Now.AddMonths(1),
                PersonIDs = new List<int> { _brilevioDataObject.Settings.SharedPersonID },
                AssignedByPersonID = _brilevioDataObject.Settings.SharedPersonID,
                UserCreated = true
            };
            _brilevioDataObject.AddUpdateUserTask(SelectedTask, false);
        }

        public ICommand DeleteTask => new RelayCommand(DeleteTaskExecute, CanDeleteTaskExecute);

        private bool CanDeleteTaskExecute()
        {
            // Task selected, can edit program and access is edit
            return SelectedTask != null &&
                _brilevioDataObject.RegistrationProcessor.ProgramStatus != Enums.ProgramStatusTypes.Expired &&
                _brilevioDataObject.UserAccess.TasksAccess == ViewAccessTypes.Edit;
        }

        private void DeleteTaskExecute()
        {
            // Are you sure? CustomWarningSmallView.
            var yes = new CustomWarningSmallView(
                _brilevioDataObject.ProgramUI.WarningPermanentlyDeleteData,
                _brilevioDataObject.ProgramUI.AreYouAbsolutelySure)
            { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            // Only an explicit true from the dialog deletes, using the selected task's ID.
            if (yes == true)
            {
                _brilevioDataObject.DeleteUserTask(SelectedTask.ID);
            }

        }
    }
}
