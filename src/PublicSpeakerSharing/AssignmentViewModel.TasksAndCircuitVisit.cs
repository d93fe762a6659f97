/*
 * Runs the assignment view model's commands for choosing or clearing the shared person the user
 * identifies as, showing a task's details, completing a task and summing up circuit overseer visit
 * checklists. Each command getter builds a new RelayCommand bound to a private handler. Handlers
 * that ask the user open a modal dialog owned by the main window, with this view model as its data
 * context, and act only when that dialog returns true. State lives in the shared context
 * (Settings, MyPerson, the person, task and report lists). Handlers finish with RefreshDisplay or
 * RaiseAllPropertiesChanged so bindings reread it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MicroMvvm;
using NWS_Desktop.UI_Objects.Enums;
using static NWS_Desktop.Helpers.HelperMethods;
using NWS_Desktop.Models;

namespace PublicSpeakerSharing
{
    internal sealed partial class AssignmentViewModel : ObservableObject
    {
        private void SelectFilterPerson()
        {
            SelectSharedPersonDialog dialog = new SelectSharedPersonDialog
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this
            };
            // ShowDialog returns a nullable bool, and GetValueOrDefault treats a closed or
            // cancelled dialog (null or false) as no change; a null selection also leaves the
            // settings untouched.
            if (dialog.ShowDialog().GetValueOrDefault() && SelectedFilterPerson != null)
            {
                context.Settings.SharedPersonID = SelectedFilterPerson.ID;
                // MyPerson is looked up again from the saved ID rather than taken from the
                // selection; if no person matches, FirstOrDefault leaves it null.
                context.MyPerson = context.PersonsList.FirstOrDefault(w => w.MatchesPersonIDOrID(context.Settings.SharedPersonID));
                RefreshDisplay();
            }
        }
        public ICommand RemoveIdentify { get { return new RelayCommand(ClearIdentify); } }
        private void ClearIdentify()
        {
            NoticeDialog rmi = new NoticeDialog(context.ProgramUI.AreYouSure, string.Empty, string.Empty)
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this
            };
            if (rmi.ShowDialog().GetValueOrDefault())
            {
                // An ID of 0 with a fresh empty Person marks that no one is identified; unlike the
                // selection path, MyPerson is not left null here.
                context.Settings.SharedPersonID = 0;
                context.MyPerson = new Person();
                RefreshDisplay();
            }
        }
        public ICommand OpenDescription { get { return new RelayCommand<int>(OpenTaskDescription); } }
        private void OpenTaskDescription(int id)
        {
            UserTask task = context.TasksUserList.FirstOrDefault(w => w.ID == id);
            if (task != null)
            {
                // All four texts are reset first so a previous task's details never carry over
                // into this one.
                SelectedTaskAssignedTo = SelectedTaskDescription = SelectedTaskName = SelectedTaskAssignedBy = string.Empty;
                foreach (int personid in task.PersonIDs)
                {
                    SelectedTaskAssignedTo = SelectedTaskAssignedTo + context.GetPersonLabel(personid, NameFormat.FirstLastName, false) + ", ";
                }
                // Every name is followed by ", ", so the final space and comma are trimmed: IDs
                // labelled A and B give "A, B". A task with no person IDs leaves the text empty.
                SelectedTaskAssignedTo = SelectedTaskAssignedTo.TrimEnd(' ').TrimEnd(',');
                SelectedTaskAssignedBy = context.GetPersonLabel(task.AssignedByPersonID, NameFormat.FirstLastName, false);
                SelectedTaskName = task.Name;
                SelectedTaskDescription = task.Description;

                SplashWindow taskDescription = new SplashWindow
                {
                    Owner = System.Windows.Application.Current.MainWindow,
                    DataContext = this
                };
                // Shown modally with this view model as its data context, so it can read the four
                // values set just above.
                taskDescription.ShowDialog();
            }
        }
        /// <summary>
        /// These setters raise no change notification, so a view sees new values only if it reads
        /// them after they are set, as the dialog created above does.
        /// </summary>
        public string SelectedTaskAssignedTo { get { return assignedToText; } set { assignedToText = value; } }
        public string SelectedTaskAssignedBy { get { return assignedByText; } set { assignedByText = value; } }
        public string SelectedTaskName { get { return pendingText004; } set { pendingText004 = value; } }
        public string SelectedTaskDescription { get { return pendingText005; } set { pendingText005 = value; } }
        /// <summary>
        /// Deleted tasks are ignored. If the target person exists, the task requests auxiliary
        /// pioneer months, and the user may edit that person's service group, the user is offered
        /// to flag those months as AP before the task is completed.
        /// </summary>
        public void CompleteTask(UserTask task)
        {
            if (task.Deleted)
            {
                return;
            }
            Person assignedPerson = context.PersonsList.FirstOrDefault(w => w.MatchesPersonIDOrID(task.TargetPersonID));
            if (assignedPerson != null)
            {
                if (task.AuxiliaryPioneerMonthsRequested.Count > 0 && AccessRules.CanEditPublisherGroup(context.UserAccess, assignedPerson.FieldServiceGroupID))
                {
                    // Keeps only requested months whose report for this person is not already
                    // flagged AP. Dates are matched through GetPublisherReportID for the person,
                    // so two dates with the same ID count as the same report. Example: March and
                    // April requested, March already AP, so only April remains.
                    List<DateTime> autoAuxiliaryPioneerMonthsToSet = task.AuxiliaryPioneerMonthsRequested
                        .Where(w => { DateTime d = w; return !context.PublisherReportsList.Any(e => assignedPerson.MatchesPersonIDOrID(e.PersonID) && PublisherReport.GetPublisherReportID(e.Date, assignedPerson.ID) == PublisherReport.GetPublisherReportID(d, assignedPerson.ID) && e.AP); }).ToList();
                    if (autoAuxiliaryPioneerMonthsToSet.Count > 0)
                    {
                        DetailMessageDialog wn = new DetailMessageDialog(context.ProgramUI.ApprovePublisherAsAuxiliaryPioneeringForRequestedMonths, string.Empty)
                        {
                            Owner = System.Windows.Application.Current.MainWindow,
                            DataContext = this
                        };
                        if (wn.ShowDialog().GetValueOrDefault())
                        {
                            // Missing report months are created first so the lookup below can find
                            // a report for each requested month; a month that still has no report
                            // is skipped.
                            context.AddMissingPublisherReportMonths(assignedPerson);
                            foreach (DateTime month in autoAuxiliaryPioneerMonthsToSet)
                            {
                                PublisherReport report = context.PublisherReportsList.FirstOrDefault(w => assignedPerson.MatchesPersonIDOrID(w.PersonID) && PublisherReport.GetPublisherReportID(w.Date, assignedPerson.ID) == PublisherReport.GetPublisherReportID(month, assignedPerson.ID));
                                if (report != null){report.AP = true;}
                            }
                        }
                    }
                }
            }
            // Completion is recorded even when the person is not found, access is denied or the
            // dialog is declined.
            task.Completed = true;
            RefreshDisplay();
        }
        public ICommand RefreshStatus { get { return new RelayCommand(RefreshView); } }
        private void RefreshView()
        {
            RefreshDisplay();
        }
        #region Circuit Overseer Visit COBE
        public ICommand RefreshCircuitOverseerVisitCOBEStatus { get { return new RelayCommand(UpdateCircuitOverseerCOBEStatus); } }
        private void UpdateCircuitOverseerCOBEStatus()
        {
            // Preparation counts as complete only when all seven COBE checkboxes are set; any one
            // unchecked box makes it false.
            if (!context.Settings.COVisitCOBECheckbox1 || !context.Settings.COVisitCOBECheckbox2 || !context.Settings.COVisitCOBECheckbox3
                || !context.Settings.COVisitCOBECheckbox4 || !context.Settings.COVisitCOBECheckbox5 || !context.Settings.COVisitCOBECheckbox6
                || !context.Settings.COVisitCOBECheckbox7)
            {
                COVisitPreparationCompleteCOBE = false;
            }
            else
            {
                COVisitPreparationCompleteCOBE = true;
            }
            // Change notifications are raised for every property so bindings pick up the new flag.
            RaiseAllPropertiesChanged();
        }
        #endregion
        #region Circuit Overseer Visit Secretary
        public ICommand RefreshCircuitOverseerVisitSecretaryStatus { get { return new RelayCommand(UpdateCircuitOverseerSecretaryStatus); } }
        private void UpdateCircuitOverseerSecretaryStatus()
        {
            // Same rule as the COBE check, over the six secretary checkboxes.
            if (!context.Settings.COVisitSecretaryCheckbox1 || !context.Settings.COVisitSecretaryCheckbox2 || !context.Settings.COVisitSecretaryCheckbox3
                || !context.Settings.COVisitSecretaryCheckbox4 || !context.Settings.COVisitSecretaryCheckbox5 || !context.Settings.COVisitSecretaryCheckbox6)
            {
                COVisitPreparationCompleteSecretary = false;
            }
            else
            {
                COVisitPreparationCompleteSecretary = true;
            }
            RaiseAllPropertiesChanged();
        }
        #endregion
        #region Circuit Overseer Visit Service Overseer
        public ICommand RefreshCircuitOverseerVisitServiceOverseerStatus { get { return new RelayCommand(UpdateCircuitOverseerServiceOverseerStatus); } }
        private void UpdateCircuitOverseerServiceOverseerStatus()
        {
            // Same rule over the six service overseer checkboxes.
            if (!context.Settings.COVisitServiceOverseerCheckbox1 || !context.Settings.COVisitServiceOverseerCheckbox2 || !context.Settings.COVisitServiceOverseerCheckbox3
                || !context.Settings.COVisitServiceOverseerCheckbox4 || !context.Settings.COVisitServiceOverseerCheckbox5 || !context.Settings.COVisitServiceOverseerCheckbox6)
            {
                COVisitPreparationCompleteServiceOverseer = false;
            }
            else
            {
                COVisitPreparationCompleteServiceOverseer = true;
            }
            RaiseAllPropertiesChanged();
        }
        #endregion
    }
}
