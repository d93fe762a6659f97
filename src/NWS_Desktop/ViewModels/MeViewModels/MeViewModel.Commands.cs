/*
 * Provides the commands behind the Me screen: choosing which person the user is, clearing that
 * choice, showing one task's details in a modal dialog, and recomputing three visit-preparation
 * completion flags from checklist settings. Identity changes store SharedPersonID in
 * _nwsDataObject.Settings and then call SetMe, so SetMe must run after the setting is written.
 * Task details are copied into four string properties before the dialog opens, and the dialog
 * binds to this same view model. Each checklist refresh sets its flag and then calls
 * RefreshStatusDisplay.
 */
using Microsoft.Win32;
using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.MeViews;
using System;
using System.Linq;
using System.Security.Policy;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Media3D;
using ThinkGeo.Core;

namespace NWS_Desktop.ViewModels.MeViewModels
{
    internal partial class MeViewModel : ObservableObject
    {
        /// <summary>
        /// A new RelayCommand is built every time this property is read.
        /// </summary>
        public ICommand IdentifyYourself { get { return new RelayCommand(IdentifyYourselfExecute); } }
        private void IdentifyYourselfExecute()
        {
            // The dialog's DataContext is this view model, so a selection made in it is read back
            // here through SelectedFilterPerson.
            Views.PersonsViews.PersonSelectView PersonSelectView = new Views.PersonsViews.PersonSelectView
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };

            bool? personSelected = PersonSelectView.ShowDialog();

            // ShowDialog returns a nullable bool, and only an explicit true counts. Cancelling, or
            // confirming with no person chosen, leaves the stored identity unchanged.
            if (personSelected == true && SelectedFilterPerson != null)
            {
                // The ID is stored before SetMe is called so that SetMe reads the new value.
                _nwsDataObject.Settings.SharedPersonID = SelectedFilterPerson.PersonID;
                SetMe();
            }
        }

        public ICommand RemoveIdentify { get { return new RelayCommand(RemoveIdentifyExecute); } }
        private void RemoveIdentifyExecute()
        {
            Views.OtherViews.CustomAreYouSure confirmView = new Views.OtherViews.CustomAreYouSure
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };

            bool? confirm = confirmView.ShowDialog();

            if (confirm == true)
            {
                // Unset the settings
                _nwsDataObject.Settings.SharedPersonID = 0;

                // Unset the Me object
                Me = null;

                // SetMe runs after both the stored ID is set to 0 and Me is set to null.
                SetMe();
            }
        }

        public ICommand OpenDescription { get { return new RelayCommand<int>(OpenDescriptionExecute); } }

        private void OpenDescriptionExecute(int ID)
        {
            // An ID with no matching task does nothing, and no dialog opens.
            UserTask Task = _nwsDataObject.TasksUserList.FirstOrDefault(x => x.ID == ID);

            if (Task != null)
            {
                // All four fields are cleared first because SelectedTaskAssignedTo is built by
                // appending, and values from a previously opened task would otherwise remain.
                SelectedTaskName = SelectedTaskDescription = SelectedTaskAssignedTo = SelectedTaskAssignedBy = "";

                foreach (int id in Task.PersonIDs)
                {
                    SelectedTaskAssignedTo += _nwsDataObject.GetPersonName(id) + ", ";
                }
                // For two people named A and B the loop builds "A, B, ". Trimming spaces and then
                // the comma gives "A, B". A task with no PersonIDs ends with an empty string.
                SelectedTaskAssignedTo = SelectedTaskAssignedTo.TrimEnd(' ').TrimEnd(',');
                SelectedTaskAssignedBy = _nwsDataObject.GetPersonName(Task.AssignedByPersonID);
                SelectedTaskName = Task.Name;
                SelectedTaskDescription = Task.Description;

                Views.MeViews.TasksDescriptionView OpenTasksDescriptionView = new Views.MeViews.TasksDescriptionView
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                };

                OpenTasksDescriptionView.ShowDialog();
            }
        }

        /// <summary>
        /// These are plain auto-properties with no change notification, so they are filled in
        /// before the dialog that binds to them is created.
        /// </summary>
        public string SelectedTaskAssignedTo { get; set; }
        public string SelectedTaskAssignedBy { get; set; }
        public string SelectedTaskName { get; set; }
        public string SelectedTaskDescription { get; set; }

        public ICommand RefreshStatus { get { return new RelayCommand(RefreshStatusExecute); } }

        private void RefreshStatusExecute()
        {
            // Only refreshes the display. Unlike IdentifyYourself, it does not change the stored
            // identity.
            RefreshMeDisplay();
        }

        public ICommand RefreshCircuitOverseerVisitCOBEStatus { get { return new RelayCommand(RefreshCircuitOverseerVisitCOBEStatusExecute); } }

        private void RefreshCircuitOverseerVisitCOBEStatusExecute()
        {
            // The preparation counts as complete only when all seven checkboxes are true. Any
            // single unchecked box makes it incomplete.
            if (!_nwsDataObject.Settings.COVisitCOBECheckbox1
                || !_nwsDataObject.Settings.COVisitCOBECheckbox2
                || !_nwsDataObject.Settings.COVisitCOBECheckbox3
                || !_nwsDataObject.Settings.COVisitCOBECheckbox4
                || !_nwsDataObject.Settings.COVisitCOBECheckbox5
                || !_nwsDataObject.Settings.COVisitCOBECheckbox6
                || !_nwsDataObject.Settings.COVisitCOBECheckbox7)
            {
                COVisitPreparationCompleteCOBE = false;
            }
            else
            {
                COVisitPreparationCompleteCOBE = true;
            }

            // The flag is set before this call so that the refreshed display shows the new value.
            RefreshStatusDisplay();
        }
       
        public ICommand RefreshCircuitOverseerVisitSecretaryStatus { get { return new RelayCommand(RefreshCircuitOverseerVisitSecretaryStatusExecute); } }
        private void RefreshCircuitOverseerVisitSecretaryStatusExecute()
        {
            // Follows the same rule as the other checklists, here over six checkboxes.
            if (!_nwsDataObject.Settings.COVisitSecretaryCheckbox1
                || !_nwsDataObject.Settings.COVisitSecretaryCheckbox2
                || !_nwsDataObject.Settings.COVisitSecretaryCheckbox3
                || !_nwsDataObject.Settings.COVisitSecretaryCheckbox4
                || !_nwsDataObject.Settings.COVisitSecretaryCheckbox5
                || !_nwsDataObject.Settings.COVisitSecretaryCheckbox6)
            {
                COVisitPreparationCompleteSecretary = false;
            }
            else
            {
                COVisitPreparationCompleteSecretary = true;
            }

            RefreshStatusDisplay();
        }

        public ICommand RefreshCircuitOverseerVisitServiceOverseerStatus { get { return new RelayCommand(RefreshCircuitOverseerVisitServiceOverseerStatusExecute); } }

        private void RefreshCircuitOverseerVisitServiceOverseerStatusExecute()
        {
            // Complete only when all six of these checkboxes are true.
            if (!_nwsDataObject.Settings.COVisitServiceOverseerCheckbox1
                || !_nwsDataObject.Settings.COVisitServiceOverseerCheckbox2
                || !_nwsDataObject.Settings.COVisitServiceOverseerCheckbox3
                || !_nwsDataObject.Settings.COVisitServiceOverseerCheckbox4
                || !_nwsDataObject.Settings.COVisitServiceOverseerCheckbox5
                || !_nwsDataObject.Settings.COVisitServiceOverseerCheckbox6)
            {
                COVisitPreparationCompleteServiceOverseer = false;
            }
            else
            {
                COVisitPreparationCompleteServiceOverseer = true;
            }

            RefreshStatusDisplay();
        }
    }
}
