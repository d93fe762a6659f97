/*
 * Exposes automatic tasks to a view. It tracks one selected TaskAutomatic and derives from it a
 * selection flag, a user-created flag and a comma-separated list of role names. It also offers
 * commands to create and delete tasks. All data and labels come from the shared
 * CongregationDataViewModel given to the constructor: its ProgramUI supplies the texts, and its
 * RegistrationProcessor status gates both commands. Creating a task adds it to that shared object
 * and selects it, while deleting asks for confirmation in a modal dialog first.
 */
using System.Linq;
using MicroMvvm;
using NWS_Desktop.Models;
using System.Windows;
using System.Windows.Input;
using NWS_Desktop.Views.OtherViews;

namespace LanbeRex.ViewModels.MeViewModels
{
    class TasksAutomaticViewModel : ObservableObject
    {
        private readonly CongregationDataViewModel _brilevioDataObject;

        public TasksAutomaticViewModel(CongregationDataViewModel brilevioDataObject)
        {
            _brilevioDataObject = brilevioDataObject;
        }

        private TaskAutomatic _selectedTask;
        public TaskAutomatic SelectedTask
        {
            get => _selectedTask;
            set
            {
                // Changing the selection also raises change notices for the three derived
                // properties, because they have no setters of their own and bindings would
                // otherwise keep stale values.
                if (_selectedTask != value)
                {
                    _selectedTask = value;
                    RaisePropertyChanged(nameof(SelectedTask));
                    RaisePropertyChanged(nameof(IsTaskSelected));
                    RaisePropertyChanged(nameof(UserCreatedTaskSelected));
                    RaisePropertyChanged(nameof(SelectedTaskRoles));
                }
            }
        }
        public bool IsTaskSelected => SelectedTask != null;
        public bool UserCreatedTaskSelected => SelectedTask != null && SelectedTask.UserCreated;
        public string SelectedTaskRoles
        {
            get
            {
                // Add selected task's roles
                var selectedRoles = "";
                if (SelectedTask != null)
                {
                    foreach (var role in SelectedTask.TargetRoles)
                    {
                        // Each role value is cast to int and used as an index into RolesList. An
                        // index past the end yields null, which concatenates as empty, so role 3
                        // with a two-item list adds just ", ".
                        selectedRoles += _brilevioDataObject.ProgramUI.RolesList.ElementAtOrDefault((int)role) + ", ";
                    }
                }
                // Strips the trailing separator, so "A, B, " becomes "A, B". With no task or no
                // roles the result is the empty string.
                return selectedRoles.TrimEnd(' ').TrimEnd(',');
            }

        }

        /// <summary>
        /// A new RelayCommand is built on every read of this property.
        /// </summary>
        public ICommand NewAutomaticTask => new RelayCommand(NewAutomaticTaskExecute, CanNewAutomaticTaskExecute);

        private bool CanNewAutomaticTaskExecute()
        {
            return _brilevioDataObject.RegistrationProcessor.ProgramStatus != Enums.ProgramStatusTypes.Expired;
        }

        public void NewAutomaticTaskExecute()
        {
            // The new task starts enabled, in month 1, repeating every month, with the placeholder
            // name wrapped in angle brackets. Assigning it through SelectedTask raises the notices
            // before the task is added to the shared list.
            SelectedTask = new TaskAutomatic
            {
                ID = _brilevioDataObject.GenerateUniqueAutomaticTaskId(),
                Name = $"<{_brilevioDataObject.ProgramUI.Task}>",
                UserCreated = true,
                Enabled = true,
                StartMonth = 1,
                RepeatMonths = 1
            };
            _brilevioDataObject.AddAutomaticTask(SelectedTask);
        }

        public ICommand DeleteAutomaticTask => new RelayCommand(DeleteAutomaticTaskExecute, CanDeleteAutomaticTaskExecute);

        private bool CanDeleteAutomaticTaskExecute()
        {
            return SelectedTask != null && SelectedTask.UserCreated && _brilevioDataObject.RegistrationProcessor.ProgramStatus != Enums.ProgramStatusTypes.Expired;
        }

        private void DeleteAutomaticTaskExecute()
        {
            // Are you sure? CustomWarningSmallView.
            var yes = new CustomWarningSmallView(
                _brilevioDataObject.ProgramUI.WarningPermanentlyDeleteData,
                _brilevioDataObject.ProgramUI.AreYouAbsolutelySure)
            { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            // ShowDialog returns a nullable bool, so only an explicit true deletes, and any other
            // close keeps the task. The task is removed by ID, and SelectedTask keeps its value.
            if (yes == true)
            {
                _brilevioDataObject.RemoveAutomaticTask(SelectedTask.ID);
            }
        }
    }
}
