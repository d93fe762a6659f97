using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

namespace PublicSpeakerSharing
{
/// <summary>
    /// Class is used for a View Model in relation to a single <see cref="NWS_Desktop.Models.UserTask"/>.
    /// </summary>
    internal sealed partial class TaskViewModel : ObservableObject
    {
        /// <summary>
        /// VM to access the main data
        /// </summary>
        private readonly CongregationDataViewModel main;

        private UserTask _SelectedTask;

        /// <summary>
        /// Starts as an empty collection so bindings never see null before a task is chosen.
        /// </summary>
        private ObservableCollection<Person> _SelectedTaskPersons = new();

        /// <summary>
        /// Set the VM.
        /// </summary>
        public TaskViewModel(CongregationDataViewModel Main)
        {
            main = Main;
        }

        /// <summary>
        /// Update the selected Task, modifying the other
        /// properties to make it easier for the WPF Bindings.
        /// </summary>
        public UserTask SelectedTask
        {
            get => _SelectedTask;
            set
            {
                // Setting the same task again raises no notifications and does not rebuild the
                // person list.
                if (_SelectedTask != value)
                {
                    _SelectedTask = value;
                    RaisePropertyChanged(nameof(SelectedTask));
                    // The dependent properties are computed from SelectedTask, so each one must be
                    // raised here for the bindings to refresh.
                    RaisePropertyChanged(nameof(IsTaskSelected));
                    RaisePropertyChanged(nameof(UserCreatedTaskSelected));
                    RaisePropertyChanged(nameof(SelectedTaskStatus));
                    RaisePropertyChanged(nameof(SelectedTaskStatusColor));
                    LoadSelectedTaskPersons();
                }
            }
        }

        /// <summary>
        /// Used to show/hide the task view's content.
        /// False: hides things
        /// True: shows stuff
        /// </summary>
        public bool IsTaskSelected => SelectedTask != null;

        /// <summary>
        /// True only for tasks not created by the user, despite the name; false when nothing is
        /// selected.
        /// </summary>
        public bool UserCreatedTaskSelected => SelectedTask != null && SelectedTask.UserCreated == false;

        /// <summary>
        /// Gets or Sets persons within a Task.
        /// </summary>
        public ObservableCollection<Person> SelectedTaskPersons
        {
            get => _SelectedTaskPersons;
            set
            {
                if (_SelectedTaskPersons != value)
                {
                    _SelectedTaskPersons = value;
                    RaisePropertyChanged(nameof(SelectedTaskPersons));
                }
            }
        }

        /// <summary>
        /// Fills the persons list from the selected task's person IDs and listens for changes to it.
        /// </summary>
        private void LoadSelectedTaskPersons()
        {
            if (SelectedTask != null)
            {
                SelectedTaskPersons = new ObservableCollection<Person>(main.PersonsList.Where(a => SelectedTask.PersonIDs.Contains(a.ID)));
                SelectedTaskPersons.CollectionChanged += UpdateSelectedTaskPersons;
            }
        }

        /// <summary>
        /// Update the selected Task's person IDs when the person in a Task is added/removed.
        /// </summary>
        private void UpdateSelectedTaskPersons(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Rewrites the task's whole ID list from the collection, so the collection is the
            // source of truth while a task is selected.
            if (SelectedTask != null)
                SelectedTask.PersonIDs = SelectedTaskPersons.Select(e => e.ID).ToList();
        }

        /// <summary>
        /// Gets the current status of a Task as a <see langword="string"/>.
        /// String is modified to a different state based upon the current selected language.
        /// </summary>
        public string SelectedTaskStatus
        {
            get
            {
                if (SelectedTask == null)
                    return string.Empty;

                // A task that is not completed shows as not completed whether or not it is
                // overdue.
                if (!SelectedTask.Completed)
                    return main.ProgramUI.NotCompleted;

                return main.ProgramUI.Completed;
            }
        }

        /// <summary>
        /// Get the color of the status of the actively selected Task.
        /// </summary>
        /// <returns>A WPF <see cref="Brush"/>.</returns>
        public Brush SelectedTaskStatusColor
        {
            get
            {
                if (SelectedTask != null)
                {
                    // Completed wins over Overdue, and Overdue wins over NearlyDue, so a finished
                    // late task shows green.
                    if (SelectedTask.Completed)
                        return Brushes.DarkGreen;
                    else if (SelectedTask.Overdue)
                        return Brushes.Red;
                    else if (SelectedTask.NearlyDue)
                        return Brushes.DarkOrange;
                }

                // Black covers both no selection and a task that is neither due soon nor late.
                return Brushes.Black;
            }
        }

        /// <summary>
        /// Command used to create a new <see cref="UserTask"/>.
        /// </summary>
        public ICommand NewTask => new RelayCommand(CreateTask, CanNewTask);

        private bool CanNewTask()
        {
            // Trial installs and users without edit rights on tasks cannot create tasks.
            return main.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.FreeTrial && main.UserAccess.TasksAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Create a new Task.
        /// </summary>
        public void CreateTask()
        {
            // Falls back to the shared person ID when no personal record exists, so the task
            // always has one assignee and assigner.
            var PersonID = main.MyPerson != null ? main.MyPerson.ID : main.Settings.SharedPersonID;
            // Assigning through the property raises the change notifications and refreshes the
            // person list before the save.
            this.SelectedTask = new UserTask()
            {
                ID = main.GenerateUniqueTaskId(),
                Name = "New " + main.ProgramUI.Task + ".",
                DueDate = DateTime.Now.AddMonths(1),
                PersonIDs = new List<int>{ PersonID },
                AssignedByPersonID = PersonID,
                UserCreated = true,
            };
            // The new task is saved right away, so it exists in the data even if the user makes no
            // edits.
            main.SaveUserTask(this.SelectedTask, false);
        }

        /// <summary>
        /// Command used to delete a <see cref="UserTask"/>.
        /// </summary>
        public ICommand DeleteTask => new RelayCommand(ExecuteDeleteTask, CanDeleteTask);

        private bool CanDeleteTask()
        {
            // Same rules as creating, plus a task must be selected.
            return SelectedTask is not null && main.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.FreeTrial && main.UserAccess.TasksAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Ask to delete the selected Task. Deletes it if the confirmation window returns true.
        /// </summary>
        private void ExecuteDeleteTask()
        {
            // The task is deleted only on an explicit true; closing the dialog any other way
            // leaves it in place.
            if (new MessageDialog5(
                main.ProgramUI.WarningPermanentlyDeleteData, main.ProgramUI.AreYouAbsolutelySure)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this,
            }.ShowDialog() == true)
            {
                main.DeleteUserTask(SelectedTask.ID);
            }
        }

        /// <summary>
        /// Matches either form of person ID through MatchesPersonIDOrID; throws if no task is
        /// selected.
        /// </summary>
        private bool GetIfSelected(Person Person) => SelectedTask.PersonIDs.Any(e => Person.MatchesPersonIDOrID(e));
    }
}
