/*
 * Manages the other groups held in the shared congregation data: one group is selected at a time,
 * its members are shown as a list rebuilt from the persons known here, and persons can be added,
 * removed or made captain. Turning a group's midweek or weekend meeting off, clearing its
 * language-group flag, or deleting a language group first asks for confirmation and then deletes
 * that group's schedules and assignments. Selecting a group resets the person selection and
 * rebuilds the member list, and each membership or captain change rebuilds it again. Most commands
 * are enabled only while the program is not expired and the user has edit access to other groups.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    public sealed partial class OtherGroupViewModel : ObservableObject
    {
        /// <summary>
        /// Shared congregation data that supplies the person and schedule lists, the dialog texts,
        /// the access and program status checks and the save and delete calls; it is never replaced
        /// after construction.
        /// </summary>
        private readonly CongregationDataViewModel appCore = null;
        private OtherGroup selectedOtherGroup = null;
        private Person selectedPerson = null;
        private Person selectedPersonInGroup = null;
        /// <summary>
        /// Starts empty and is swapped for a new collection on every rebuild rather than edited in
        /// place, so bindings learn of changes only through the PersonsInOtherGroup notification.
        /// </summary>
        private ObservableCollection<Person> personsInOtherGroup = new ObservableCollection<Person>();

        public OtherGroupViewModel(CongregationDataViewModel congregationData)
        {
            appCore = congregationData;
        }

        public OtherGroup SelectedOtherGroup
        {
            get
            {
                return selectedOtherGroup;
            }
            set
            {
                // Everything below runs only when the reference changes, so assigning the same
                // group again neither clears the person selection nor rebuilds the list.
                if (selectedOtherGroup != value)
                {
                    selectedOtherGroup = value;
                    RaisePropertyChanged(nameof(SelectedOtherGroup));
                    RaisePropertyChanged(nameof(CanEditSelectedOtherGroup));
                    RaisePropertyChanged(nameof(IsOtherGroupSelected));
                    // The member chosen in the old group is cleared before the rebuild so
                    // IsCaptain is never computed for a person of a different group.
                    SelectedPersonInGroup = null;
                    UpdateInOtherGroups();
                }
            }
        }

        public bool IsOtherGroupSelected
        {
            get
            {
                return SelectedOtherGroup != null;
            }
        }

        public bool CanEditSelectedOtherGroup
        {
            get
            {
                // Needs all three: a selected group, a program status other than Expired and edit
                // access to other groups; the same status and access test guards most commands
                // below.
                return SelectedOtherGroup != null && appCore.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && appCore.UserAccess.CongregationOtherGroupsAccess == ViewAccessTypes.Edit;
            }
        }

        public Person SelectedPerson
        {
            get
            {
                return selectedPerson;
            }
            set
            {
                if (selectedPerson != value)
                {
                    selectedPerson = value;
                    RaisePropertyChanged(nameof(SelectedPerson));
                }
            }
        }

        public Person SelectedPersonInGroup
        {
            get
            {
                return selectedPersonInGroup;
            }
            set
            {
                if (selectedPersonInGroup != value)
                {
                    selectedPersonInGroup = value;
                    RaisePropertyChanged("IsPersonInOtherGroupSelected");
                    // IsCaptain depends on the selected member, so it is re-raised whenever that
                    // member changes.
                    RaisePropertyChanged(nameof(IsCaptain));
                }
            }
        }

        public bool IsCaptain
        {
            get
            {
                // Compares the group's single CaptainID with the selected member's ID; 0 is the
                // value this class uses for no captain.
                return SelectedOtherGroup != null && SelectedPersonInGroup != null && SelectedOtherGroup.CaptainID == SelectedPersonInGroup.ID;
            }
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
                        // Any false value sets CaptainID to 0, even when the selected member is
                        // not the current captain; since a group keeps one CaptainID, making
                        // another member captain replaces the previous one.
                        SelectedOtherGroup.CaptainID = 0;
                        RaisePropertyChanged(nameof(IsCaptain));
                    }

                    // The list is rebuilt on every call with a group and a member selected,
                    // including a true value for a member who already is captain.
                    UpdateInOtherGroups();
                }
            }
        }

        /// <summary>
        /// Rebuilds the member list of the selected group from the persons here; it is empty when
        /// no group is selected.
        /// </summary>
        private void UpdateInOtherGroups()
        {
            // Members come in the order of PersonsListHere, and a stored ID with no matching
            // person there is left out: group IDs {7, 3, 99} with persons 3, 5 and 7 listed in
            // that order yield the list [3, 7].
            PersonsInOtherGroup = SelectedOtherGroup != null ? new ObservableCollection<Person>(appCore.PersonsListHere.Where(a => SelectedOtherGroup.PersonsInGroup.Contains(a.ID))) : new ObservableCollection<Person>();
        }

        public ObservableCollection<Person> PersonsInOtherGroup
        {
            get
            {
                return personsInOtherGroup;
            }
            set
            {
                // Compared by reference, so every rebuild, which always creates a new collection,
                // raises the notification even when the members are the same.
                if (personsInOtherGroup != value)
                {
                    personsInOtherGroup = value;
                    RaisePropertyChanged(nameof(PersonsInOtherGroup));
                }
            }
        }

        public bool HasMidweekMeeting
        {
            get
            {
                return SelectedOtherGroup?.HasMidweekMeeting ?? false;
            }
            set
            {
                // Both directions ask first: turning on takes a simple confirmation, turning off a
                // stronger warning because it deletes data; declining leaves the stored flag as it
                // was.
                if (SelectedOtherGroup != null && SelectedOtherGroup.HasMidweekMeeting != value)
                {
                    if (value)
                    {
                        NoticeDialog confirmationWindow = new NoticeDialog(appCore.ProgramUI.AreYouSure, string.Empty, string.Empty)
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        };

                        if (confirmationWindow.ShowDialog().GetValueOrDefault())
                        {
                            SelectedOtherGroup.HasMidweekMeeting = value;
                        }
                    }
                    else if (!value)
                    {
                        MessageDialog5 warningWindow = new MessageDialog5(appCore.ProgramUI.WarningPermanentlyDeleteData, appCore.ProgramUI.AreYouAbsolutelySure)
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        };

                        if (warningWindow.ShowDialog().GetValueOrDefault())
                        {
                            // The flag is cleared first, then every CLMSchedulesList and
                            // CLMAssignmentsList entry whose LanguageGroupID equals this group's
                            // ID is deleted.
                            SelectedOtherGroup.HasMidweekMeeting = value;

                            // ToList takes a snapshot first, so the loop does not enumerate a list
                            // that the delete call may change.
                            foreach (var s in appCore.CLMSchedulesList.Where(a => a.LanguageGroupID == SelectedOtherGroup.ID).ToList())
                                appCore.DeleteSchedule(s.ID);

                            foreach (var s in appCore.CLMAssignmentsList.Where(a => a.LanguageGroupID == SelectedOtherGroup.ID).ToList())
                                appCore.DeleteCLMAssignment(s.ID);
                        }
                    }

                    // Raised on every path, including a declined dialog, so a bound toggle the
                    // user flipped reads the unchanged flag back and returns to it.
                    RaisePropertyChanged(nameof(HasMidweekMeeting));
                }
            }
        }

        public bool HasWeekendMeeting
        {
            get
            {
                return SelectedOtherGroup?.HasWeekendMeeting ?? false;
            }
            set
            {
                if (SelectedOtherGroup != null && SelectedOtherGroup.HasWeekendMeeting != value)
                {
                    if (value)
                    {
                        NoticeDialog confirmationWindow = new NoticeDialog(appCore.ProgramUI.AreYouSure, string.Empty, string.Empty)
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        };

                        if (confirmationWindow.ShowDialog().GetValueOrDefault())
                        {
                            SelectedOtherGroup.HasWeekendMeeting = value;
                        }
                    }
                    else if (!value)
                    {
                        MessageDialog5 warningWindow = new MessageDialog5(appCore.ProgramUI.WarningPermanentlyDeleteData, appCore.ProgramUI.AreYouAbsolutelySure)
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        };

                        if (warningWindow.ShowDialog().GetValueOrDefault())
                        {
                            SelectedOtherGroup.HasWeekendMeeting = value;

                            // Only this group's assignments whose type IsPublicOrWeekendAssignment
                            // accepts are removed; its other assignment types remain.
                            foreach (var s in appCore.AssignmentsList.Where(a => HelperMethods.IsPublicOrWeekendAssignment(a.Type) && a.LanguageGroupID == SelectedOtherGroup.ID).ToList())
                                appCore.DeleteAssignmentById(s.ID);
                        }
                    }

                    RaisePropertyChanged(nameof(HasWeekendMeeting));
                }
            }
        }

        /// <summary>
        /// Deletes every CLMSchedulesList and CLMAssignmentsList entry and every AssignmentsList
        /// entry of any type tied to the selected group's ID, unlike the weekend switch, which
        /// removes only public or weekend assignments; a group must be selected.
        /// </summary>
        private void DeleteAllItemsForLanguageGroupInOtherGroup()
        {
            foreach (var s in appCore.CLMSchedulesList.Where(a => a.LanguageGroupID == SelectedOtherGroup.ID).ToList())
                appCore.DeleteSchedule(s.ID);

            foreach (var s in appCore.CLMAssignmentsList.Where(a => a.LanguageGroupID == SelectedOtherGroup.ID).ToList())
                appCore.DeleteCLMAssignment(s.ID);

            foreach (var s in appCore.AssignmentsList.Where(a => a.LanguageGroupID == SelectedOtherGroup.ID).ToList())
                appCore.DeleteAssignmentById(s.ID);
        }

        /// <summary>
        /// Expression-bodied, so each read of the property builds a new RelayCommand.
        /// </summary>
        public ICommand NewOtherGroup => new RelayCommand(() =>
        {
            // The new group is selected before it is saved, so the setter has already emptied the
            // member list and cleared the person selection.
            SelectedOtherGroup = new OtherGroup()
            {
                ID = appCore.NextFreeOtherGroupId(),
                Name = "New Group in " + appCore.ProgramUI.Name + StringResolver.GetString(-280926402)
            };

            appCore.SaveOtherGroup(SelectedOtherGroup, false);
        }, () =>
        {
            return appCore.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && appCore.UserAccess.CongregationOtherGroupsAccess == ViewAccessTypes.Edit;
        });

        public ICommand DeleteOtherGroup => new RelayCommand(() =>
        {
            MessageDialog5 warningWindow = new MessageDialog5(appCore.ProgramUI.WarningPermanentlyDeleteData, appCore.ProgramUI.AreYouAbsolutelySure)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };

            // For a language group its schedules and assignments are deleted before the group
            // itself; clearing the selection afterwards empties the member list.
            if (warningWindow.ShowDialog().GetValueOrDefault())
            {
                if (SelectedOtherGroup.IsLanguageGroup)
                {
                    DeleteAllItemsForLanguageGroupInOtherGroup();
                }

                appCore.DeleteOtherGroup(SelectedOtherGroup.ID);
                SelectedOtherGroup = null;
            }
        }, () =>
        {
            return appCore.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && appCore.UserAccess.CongregationOtherGroupsAccess == ViewAccessTypes.Edit && SelectedOtherGroup != null;
        });

        /// <summary>
        /// Reads the flag's current value as the new one and undoes it when the dialog is declined;
        /// no CanExecute delegate is passed.
        /// </summary>
        public ICommand IsLanguageGroupChanged => new RelayCommand(() =>
        {
            if (SelectedOtherGroup.IsLanguageGroup)
            {
                NoticeDialog confirmationWindow = new NoticeDialog(appCore.ProgramUI.AreYouSure, string.Empty, string.Empty)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                };

                if (confirmationWindow.ShowDialog().GetValueOrDefault())
                {
                    // i counts down from 36 to 0, so 37 first-of-month records are saved, oldest
                    // first: if the current month is May, i = 36 gives May three years back and i
                    // = 0 gives this May.
                    for (var i = 36; i > -1; i--)
                    {
                        appCore.SaveAttendanceRecord(new MeetingAttendanceRecord
                        {
                            Date = new DateTime(DateTime.Now.AddMonths(-i).Year, DateTime.Now.AddMonths(-i).Month, 1),
                            LanguageGroupID = SelectedOtherGroup.ID
                        }, true);
                    }
                }
                else
                    SelectedOtherGroup.IsLanguageGroup = false;
            }
            else
            {
                MessageDialog5 warningWindow = new MessageDialog5(appCore.ProgramUI.WarningPermanentlyDeleteData, appCore.ProgramUI.AreYouAbsolutelySure)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                };

                // Confirming deletes the group's schedules and assignments but keeps the group;
                // declining turns the flag back on.
                if (warningWindow.ShowDialog().GetValueOrDefault())
                {
                    DeleteAllItemsForLanguageGroupInOtherGroup();
                }
                else
                    SelectedOtherGroup.IsLanguageGroup = true;
            }
        });

        public ICommand OpenLanguageGroupInformation => new RelayCommand(() =>
        {
            SimpleDialog2 languageGroupInformation = new SimpleDialog2
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };

            languageGroupInformation.ShowDialog();
        }, () =>
        {
            // Needs a selected language group and a non-expired program, but not the edit access
            // the other commands test.
            return appCore.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && SelectedOtherGroup != null && SelectedOtherGroup.IsLanguageGroup;
        });

        public ICommand AddPersonToGroup => new RelayCommand(() =>
        {
            // CanExecute ensures a group and a person are selected and the person is not yet a
            // member, so this path never passes AddPerson a duplicate.
            SelectedOtherGroup.AddPerson(SelectedPerson.ID);
            UpdateInOtherGroups();
        }, () =>
        {
            return SelectedOtherGroup != null && SelectedPerson != null && !SelectedOtherGroup.PersonsInGroup.Any(a => a == SelectedPerson.ID) && appCore.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && appCore.UserAccess.CongregationOtherGroupsAccess == ViewAccessTypes.Edit;
        });

        public ICommand AddAllPersonsToGroup => new RelayCommand(() =>
        {
            NoticeDialog confirmationWindow = new NoticeDialog(appCore.ProgramUI.AreYouSure, string.Empty, string.Empty)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };

            if (confirmationWindow.ShowDialog().GetValueOrDefault())
            {
                // Every person in PersonsAssignFilteredBySearch is passed to AddPerson, including
                // ones already in the group; the list is rebuilt once after the loop.
                foreach (var m in appCore.PersonsAssignFilteredBySearch)
                {
                    SelectedOtherGroup.AddPerson(m.ID);
                }

                UpdateInOtherGroups();
            }
        }, () =>
        {
            return SelectedOtherGroup != null && appCore.PersonsAssignFilteredBySearch.Count > 0 && appCore.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && appCore.UserAccess.CongregationOtherGroupsAccess == ViewAccessTypes.Edit;
        });

        public ICommand RemovePersonFromGroup => new RelayCommand(() =>
        {
            NoticeDialog confirmationWindow = new NoticeDialog(appCore.ProgramUI.AreYouSure, string.Empty, string.Empty)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };

            if (confirmationWindow.ShowDialog().GetValueOrDefault())
            {
                // The captain mark is cleared before removal so the group never names a captain
                // who is no longer a member.
                if (SelectedOtherGroup.CaptainID == SelectedPersonInGroup.ID)
                {
                    SelectedOtherGroup.CaptainID = 0;
                }

                SelectedOtherGroup.RemovePerson(SelectedPersonInGroup.ID);
                UpdateInOtherGroups();
            }
        }, () =>
        {
            return SelectedPersonInGroup != null && SelectedOtherGroup != null && appCore.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && appCore.UserAccess.CongregationOtherGroupsAccess == ViewAccessTypes.Edit;
        });

        public ICommand RemoveAllPersonsFromGroup => new RelayCommand(() =>
        {
            NoticeDialog confirmationWindow = new NoticeDialog(appCore.ProgramUI.AreYouSure, string.Empty, string.Empty)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };

            if (confirmationWindow.ShowDialog().GetValueOrDefault())
            {
                SelectedOtherGroup.CaptainID = 0;

                // ToList copies the IDs, so removing members does not change the sequence being
                // looped over.
                foreach (var m in SelectedOtherGroup.PersonsInGroup.ToList())
                {
                    SelectedOtherGroup.RemovePerson(m);
                }

                UpdateInOtherGroups();
            }
        }, () =>
        {
            // Counts the rebuilt member list, so a group whose stored IDs match no person in
            // PersonsListHere cannot be cleared with this command.
            return PersonsInOtherGroup.Count > 0 && SelectedOtherGroup != null && appCore.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && appCore.UserAccess.CongregationOtherGroupsAccess == ViewAccessTypes.Edit;
        });
    }
}
