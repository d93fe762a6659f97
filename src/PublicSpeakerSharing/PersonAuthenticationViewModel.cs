/*
 * Keeps the app-access state of the congregation's persons in step with the data model and the
 * server status results, and offers commands to clean up, refresh and reset app authentication and
 * to assign delegates. The constructor subscribes to the person collection, to each person in it
 * and to the data model and status view models, and re-raises WarningsList and
 * UnusedAppAccessRecords whenever a source they read from changes. PersonListApp applies the
 * selected filter and field service group to the data model's person lists. The commands send
 * their changes through AppDataModel.AppConnector and then refresh the status results through
 * AppApprovePersons when the connector still reports Connected.
 */
using MicroMvvm;
using NWS_Desktop;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Holds no lists of its own: WarningsList, UnusedAppAccessRecords and PersonListApp are
    /// recomputed on every read from the shared data model, so change notifications only tell
    /// bindings to read them again.
    /// </summary>
    internal sealed class PersonAuthenticationViewModel : ObservableObject
    {
        private readonly CongregationDataViewModel AppDataModel;
        private readonly DeviceManagerViewModel DeviceManager;
        /// <summary>
        /// May be null; every use outside the clean and refresh commands guards with a
        /// null-conditional.
        /// </summary>
        private readonly CongregationAppViewModel AppApprovePersons;
        private int selectedAppPersonsFilter;
        private int selectedGroupIndex;
        private Person selectedPerson;
        private Person selectedFilterPerson;
        /// <summary>
        /// Set for the duration of CleanAuthentication so the command cannot start twice and
        /// CanRunCleanCache reports false while it runs.
        /// </summary>
        private bool isClearingCache;

        public PersonAuthenticationViewModel(CongregationDataViewModel DataModel, DeviceManagerViewModel DeviceManager, CongregationAppViewModel AppApprovePersons)
        {
            this.AppDataModel = DataModel;
            this.DeviceManager = DeviceManager;
            this.AppApprovePersons = AppApprovePersons;

            // The warnings depend on the server status results, so a new result set re-raises both
            // computed lists.
            if (AppApprovePersons != null)
                AppApprovePersons.PropertyChanged += delegate (object sender, PropertyChangedEventArgs args)
                {
                    if (args.PropertyName == nameof(AppApprovePersons.AppPersonsStatusResults))
                    {
                        RaisePropertyChanged(nameof(WarningsList));
                        RaisePropertyChanged(nameof(UnusedAppAccessRecords));
                    }
                };

            // One shared handler instance is attached to every person so the same instance can
            // later be detached when a person leaves the collection.
            PropertyChangedEventHandler personHandler = delegate (object sender, PropertyChangedEventArgs args)
            {
                if (args.PropertyName == nameof(Person.DisableNWPAppAccess))
                {
                    SetAppApprovalStatus((Person)sender);
                    RaisePropertyChanged(nameof(UnusedAppAccessRecords));
                }
                // While a status check is running, per-person app flags change in bulk, so warning
                // refreshes are skipped then; the status results change afterwards re-raises
                // WarningsList once.
                if (AppApprovePersons?.IsCheckingAppPersonsStatus != true && (args.PropertyName == nameof(Person.AppAuthenticationExists) 
                    || args.PropertyName == nameof(Person.AppAccountExists) || args.PropertyName == nameof(Person.AppDeviceCount) 
                    || args.PropertyName == nameof(Person.IsAppPerson) || args.PropertyName == nameof(Person.Privilege) 
                    || args.PropertyName == nameof(Person.CLMStudent) || args.PropertyName == nameof(Person.FirstName)
                    || args.PropertyName == StringResolver.GetString(-280933504)))
                    RaisePropertyChanged(nameof(WarningsList));
            };

            // Tracks exactly the persons the handler is attached to, so removals from the
            // collection can be detected and unsubscribed without a duplicate subscription for
            // persons still present.
            HashSet<Person> personsCache = new HashSet<Person>();

            foreach (Person person in AppDataModel.Persons)
            {
                personsCache.Add(person);
                SetAppApprovalStatus(person);
                person.PropertyChanged += personHandler;
            }

            // Ignores its arguments and re-syncs the cache against the current collection, which
            // lets it serve both collection change events and a direct call when the whole
            // collection is replaced.
            NotifyCollectionChangedEventHandler personsHandler = delegate
            {
                // ToList takes a snapshot first, because removing from the cache while enumerating
                // it would throw.
                foreach (Person person in personsCache.Where(a => !AppDataModel.Persons.Contains(a)).ToList())
                {
                    person.PropertyChanged -= personHandler;
                    personsCache.Remove(person);
                }

                // Only persons not yet cached get a status and a handler, so a person is never
                // subscribed twice.
                foreach (Person person in AppDataModel.Persons.Where(a => !personsCache.Contains(a)))
                {
                    personsCache.Add(person);
                    SetAppApprovalStatus(person);
                    person.PropertyChanged += personHandler;
                }

                RaisePropertyChanged(nameof(WarningsList));
                RaisePropertyChanged(nameof(UnusedAppAccessRecords));
            };

            // Captured in the closure so that, when the data model swaps in a new collection, the
            // handler can be detached from the old instance rather than the new one.
            ObservableCollection<Person> persons = AppDataModel.Persons;
            persons.CollectionChanged += personsHandler;

            AppDataModel.PropertyChanged += delegate (object sender, PropertyChangedEventArgs args)
            {
                if (args.PropertyName == nameof(AppDataModel.Persons))
                {
                    persons.CollectionChanged -= personsHandler;
                    persons = AppDataModel.Persons;
                    persons.CollectionChanged += personsHandler;
                    // Calling the handler directly unsubscribes persons missing from the new
                    // collection and subscribes the new ones, as if a collection change had fired.
                    personsHandler(sender, null);
                }
                else if (args.PropertyName == StringResolver.GetString(-280849340))
                {
                    // Same guard as in the person handler: no warning refresh while a status check
                    // is in progress.
                    if (AppApprovePersons?.IsCheckingAppPersonsStatus != true)
                        RaisePropertyChanged(nameof(WarningsList));
                }
            };
        }

        /// <summary>
        /// Picks the first failure that applies, in this order: access disabled, blank first name,
        /// no privilege and not a CLM student; otherwise the failure text is empty. A person with
        /// access disabled and a blank first name therefore gets only the access-disabled text.
        /// </summary>
        private void SetAppApprovalStatus(Person person)
        {
            person.AppApprovalFailure = person.DisableNWPAppAccess ? AppDataModel.ProgramUI.AppAccessDisabled : 
                string.IsNullOrWhiteSpace(person.FirstName) ? AppDataModel.ProgramUI.FirstNameMissing :
                person.Privilege == Privilege.No && !person.CLMStudent ? AppDataModel.ProgramUI.NotPublisherOrCLMStudent : string.Empty;
        }

        /// <summary>
        /// Server status entries that still hold any authentication, summary, account or device
        /// document but belong to no local app person. The circuit overseer ID is excluded because
        /// it is never a local person here; with no status results an empty list is returned.
        /// </summary>
        public List<PersonVerificationState> UnusedAppAccessRecords => AppApprovePersons?.AppPersonsStatusResults?.Where(a =>
        {
            return (a.AuthenticationExists || a.SummaryExists || a.AccountExists || a.DeviceDocumentIDs.Count > 0)
                && a.PersonID != ProgramConstants.PERSON_ID_CIRCUIT_OVERSEER && !AppDataModel.Persons.Any(a1 => a1.IsAppPerson && a1.MatchesPersonIDOrID(a.PersonID));
        }).ToList() ?? new List<PersonVerificationState>();
        /// <summary>
        /// IDs of local persons who are not app persons yet still have an authentication, account,
        /// device count or matching device, joined with the person IDs of unused server records.
        /// For example non-app person 12 with an account plus an unused record for 40 gives [12,
        /// 40]; an unused record for 12 as well still gives one 12 after Distinct.
        /// </summary>
        public List<int> WarningsList => AppDataModel.Persons.Where(a => !a.IsAppPerson &&
        (a.AppAuthenticationExists.GetValueOrDefault() || a.AppAccountExists.GetValueOrDefault() || a.AppDeviceCount > 0 ||
                AppDataModel.Devices.Any(b => a.MatchesPersonIDOrID(b.PersonID))))
            .Select(a => a.ID).Concat(UnusedAppAccessRecords.Select(a => a.PersonID)).Distinct().ToList();
        // In the order of ProgramUI.AppPersonsFilter.
        private enum AppApprovePersonsFilter { ApprovedAppPersons, WithoutAppAccess, WithBadAppAccess, WithDelegatesAssigned, AllInCongregation }
        /// <summary>
        /// Indexes into AppApprovePersonsFilter; the setter re-raises the lists that depend on the
        /// filter.
        /// </summary>
        public int SelectedAppPersonsFilter
        {
            get => selectedAppPersonsFilter;
            set
            {
                if (selectedAppPersonsFilter != value)
                {
                    selectedAppPersonsFilter = value;
                    RaisePropertyChanged(nameof(PersonListApp));
                    RaisePropertyChanged(nameof(UnusedAppAccessRecords));
                }
            }
        }
        public int SelectedGroupIndex
        {
            get => selectedGroupIndex;
            set
            {
                if (selectedGroupIndex != value)
                {
                    selectedGroupIndex = value;
                    RaisePropertyChanged(nameof(SelectedGroupIndex));
                    RaisePropertyChanged(nameof(PersonListApp));
                    RaisePropertyChanged(nameof(UnusedAppAccessRecords));
                }
            }
        }
        /// <summary>
        /// The value starts as the app list including the circuit overseer, which is what the
        /// approved-persons filter and any index outside the enum return.
        /// </summary>
        public List<Person> PersonListApp
        {
            get
            {
                var PersonsList = AppDataModel.PersonsListAppWithCO;

                // Lists persons in this congregation who are not app persons, so they can be
                // considered for access.
                if (SelectedAppPersonsFilter == (int)AppApprovePersonsFilter.AllInCongregation)
                    PersonsList = AppDataModel.PersonsListHere.Where(a => !a.IsAppPerson).ToList();
                else if (SelectedAppPersonsFilter == (int)AppApprovePersonsFilter.WithoutAppAccess)
                    PersonsList = AppDataModel.PersonsListApp.Where(a =>
                    !AppDataModel.Devices.Any(b => a.MatchesPersonIDOrID(b.PersonID)) && a.DelegateID == 0).ToList();
                else if (SelectedAppPersonsFilter == (int)AppApprovePersonsFilter.WithBadAppAccess)
                    PersonsList = AppDataModel.PersonsListApp.Where(a => a.DelegateID == 0
                    && AppDataModel.Devices.Any(b => a.MatchesPersonIDOrID(b.PersonID) && (string.IsNullOrWhiteSpace(b.Version) || 
                    b.Version.Length < 3 || HelperMethods.MajorMinorVersion(b.Version) != HelperMethods.MajorMinorVersion(AppDataModel.Settings.LatestAppVersion)))).ToList();
                else if (SelectedAppPersonsFilter == (int)AppApprovePersonsFilter.WithDelegatesAssigned)
                    PersonsList = AppDataModel.PersonsListApp.Where(a => a.DelegateID != 0).ToList();

                // Index 0, negative indexes and indexes past the end of the group list leave the
                // list unfiltered.
                if (SelectedGroupIndex <= 0 || SelectedGroupIndex >= AppDataModel.FieldServiceGroupsListWithAll.Count)
                    return PersonsList;

                return PersonsList.Where(a => a.FieldServiceGroupID == AppDataModel.FieldServiceGroupsListWithAll[SelectedGroupIndex].ID).ToList();
            }
        }
        /// <summary>
        /// Also passed to DeviceManager, and every delegate-related property is re-raised because
        /// they all read SelectedPerson.
        /// </summary>
        public Person SelectedPerson
        {
            get => selectedPerson;
            set
            {
                if (selectedPerson != value)
                {
                    selectedPerson = value;
                    DeviceManager.SelectedPerson = value;
                    RaisePropertyChanged(nameof(SelectedPerson));
                    RaisePropertyChanged(nameof(SelectedPersonDelegateName));
                    RaisePropertyChanged(nameof(HasDelegate));
                    RaisePropertyChanged(nameof(AssignDelegateButtonText));
                }
            }
        }
        /// <summary>
        /// The person picked in the delegate selection dialog, which is bound to this view model;
        /// AssignRemoveDelegate reads it after the dialog closes.
        /// </summary>
        public Person SelectedFilterPerson
        {
            get => selectedFilterPerson;
            set
            {
                if (selectedFilterPerson != value)
                {
                    selectedFilterPerson = value;
                    RaisePropertyChanged(nameof(SelectedFilterPerson));
                    RaisePropertyChanged(nameof(IsFilterPersonSelected));
                }
            }
        }
        public bool IsFilterPersonSelected => SelectedFilterPerson != null;
        /// <summary>
        /// Zero or negative DelegateID counts as no delegate, so the button then offers assigning.
        /// </summary>
        public string AssignDelegateButtonText => SelectedPerson == null || SelectedPerson.DelegateID <= 0 ?
            AppDataModel.ProgramUI.AssignDelegate : AppDataModel.ProgramUI.RemoveDelegate;
        public bool HasDelegate => SelectedPerson != null && SelectedPerson.DelegateID > 0;
        /// <summary>
        /// Returns the None label for DelegateID 0, the delegate's display name when found among
        /// this congregation's persons, and an empty string for no selection or an ID that matches
        /// no one.
        /// </summary>
        public string SelectedPersonDelegateName
        {
            get
            {
                if (SelectedPerson != null)
                {
                    if (SelectedPerson.DelegateID == 0)
                        return AppDataModel.ProgramUI.None;
                    else
                    {
                        Person person = AppDataModel.PersonsListHere.FirstOrDefault(a => a.MatchesPersonIDOrID(SelectedPerson.DelegateID));
                        if (person != null)
                            return person.DisplayName;
                    }
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// A new RelayCommand is built on each read, with CanRunCleanCache deciding whether it can
        /// run.
        /// </summary>
        public ICommand CleanAuthentication => new RelayCommand(async delegate
        {
            if (isClearingCache)
                return;
            // Snapshot taken once so the flagged persons, the log count and the server request all
            // use the same IDs even if the warnings change during the awaits.
            List<int> warningsList = WarningsList;
            if (warningsList.Count > 0)
            {
                isClearingCache = true;
                CommandManager.InvalidateRequerySuggested(); // Allow any processes using the ability to deleting application people to stop
                try
                {
                    // Flags each warned person so BuildDataToSend includes them in the outgoing
                    // data.
                    foreach (Person person in AppDataModel.Persons.Where(a => warningsList.Contains(a.ID)))
                    {
                        person.SendToAppAuthentication = true;
                    }

                    AppDataModel.BuildDataToSend();

                    List<ServerLog> ServerLogs = new List<ServerLog>() { SharingLogBuilder.CreateAppLog(AppDataModel, DataTypes.Person,
                            $"{AppDataModel.ProgramUI.PersonAuthentication} {warningsList.Count}", true, false, null) };
                    // The first list is empty and the second carries only positive IDs, so zero
                    // and negative IDs are left out of it; the unused server records are passed
                    // along separately.
                    await AppDataModel.AppConnector.UpdatePersonAuthentication(new List<int>(), warningsList.Where(a => a > 0).ToList(),
                        ServerLogs, UnusedAppAccessRecords);

                    // The status refresh only runs if the update left the connector connected; its
                    // new results re-raise the warning lists through the constructor subscription.
                    if (AppDataModel.AppConnector.AppStatus == AppStatus.Connected)
                        await AppApprovePersons.UpdatePersonsStatusAsync();
                }
                catch (Exception ex)
                {
                    // Failures are recorded on the connector's status and error text instead of
                    // being shown in a dialog.
                    AppDataModel.AppConnector.AppStatus = AppStatus.Error;
                    AppDataModel.AppConnector.ErrorMessage += Environment.NewLine + ex;
                }
                finally
                {
                    // Runs after success or failure, so the command can be used again.
                    isClearingCache = false;
                    CommandManager.InvalidateRequerySuggested(); // Allow any processes using the ability to deleting application people to stop
                }
            }
        }, CanRunCleanCache);
        /// <summary>
        /// Requires no clean in progress, at least one warning, a connected app, a program status
        /// other than expired and edit access to congregation administration.
        /// </summary>
        private bool CanRunCleanCache()
        {
            return !isClearingCache && WarningsList.Count > 0 && AppDataModel.AppConnector.AppStatus == AppStatus.Connected &&
                AppDataModel.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired &&
                AppDataModel.UserAccess.CongregationAdministration == ViewAccessTypes.Edit;
        }
        /// <summary>
        /// After confirmation, sends every positive ID in the currently filtered list; the task is
        /// discarded because CreateUpdateAppCodes reports its own errors.
        /// </summary>
        public ICommand RefreshAllAuthentication => new RelayCommand(delegate
        {
            bool? result = new MessageDialog4($"{AppDataModel.ProgramUI.AreYouSure}", AppDataModel.ProgramUI.AppRefreshAllAuthenticationMessage
                + Environment.NewLine + Environment.NewLine + AppDataModel.ProgramUI.AppNotDoneOftenMessage,
            string.Empty)
            { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            if (result == true)
            {
                List<int> ids = PersonListApp.Where(a => a.ID > 0).Select(a => a.ID).ToList(); //Do not include the master ID
                _ = CreateUpdateAppCodes(ids);
            }
        }, () => AppDataModel.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired &&
            AppDataModel.UserAccess.CongregationAdministration == ViewAccessTypes.Edit);
        /// <summary>
        /// Sends the IDs as the first list with an empty second list and no unused records, then,
        /// if still connected, refreshes the status results; on a lost connection or an exception
        /// an error window shows the connector message or exception text.
        /// </summary>
        private async Task CreateUpdateAppCodes(List<int> ids)
        {
            try
            {
                List<ServerLog> ServerLogs = new List<ServerLog> { SharingLogBuilder.CreateAppLog(AppDataModel, DataTypes.Person,
                    $"{AppDataModel.ProgramUI.PersonAuthentication} {ids.Count}", true, false, null) };
                await AppDataModel.AppConnector.UpdatePersonAuthentication(ids, new List<int>(), ServerLogs, null);
                if (AppDataModel.AppConnector.AppStatus == AppStatus.Connected)
                {
                    string updatedMessage = string.Empty;
                    foreach (var id in ids)
                    {
                        // IDs with no matching app person are skipped, so they add no line to the
                        // message.
                        Person person = AppDataModel.PersonsListApp.FirstOrDefault(a => a.MatchesPersonIDOrID(id));
                        if (person != null)
                        {
                            // Each line reads tab, "dt.", the upper-cased Updated label, a colon
                            // and the display name, for example "\tdt.UPDATED:" followed by the
                            // name.
                            updatedMessage += "\tdt." + AppDataModel.ProgramUI.Updated.ToUpper() + ":" + person.DisplayName + Environment.NewLine;
                        }
                    }
                    List<ServerLog> spaList = new List<ServerLog>();
                    // The log entry is only created when at least one ID matched a person.
                    if (!string.IsNullOrWhiteSpace(updatedMessage))
                        spaList.Add(SharingLogBuilder.CreateAppLog(AppDataModel, DataTypes.Person, updatedMessage, true, false, null));
                    await AppApprovePersons.UpdatePersonsStatusAsync();
                }
                else
                    Application.Current.Dispatcher.Invoke(delegate
                    {
                        // Dispatcher.Invoke runs the window on the UI thread whichever thread the
                        // continuation resumes on.
                        new MessageWindow2($"{AppDataModel.ProgramUI.Error}", AppDataModel.AppConnector.ErrorMessage)
                        { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                    });
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(delegate
                {
                    new MessageWindow2($"{AppDataModel.ProgramUI.Error}", $"{ex}")
                    { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                });
            }
        }
        /// <summary>
        /// Enabled only for a selected app person whose ID is positive or equals the circuit
        /// overseer constant, with the same expiry and edit-access checks as the other commands.
        /// </summary>
        public ICommand RefreshPersonAuthentication => new RelayCommand(async delegate
        {
            try
            {
                bool? result = new MessageDialog4($"{AppDataModel.ProgramUI.AreYouSure}", AppDataModel.ProgramUI.AppRefreshAuthenticationMessage
                    + Environment.NewLine + Environment.NewLine + AppDataModel.ProgramUI.AppNotDoneOftenMessage,
                    string.Empty)
                { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                if (result == true)
                {
                    // The circuit overseer is handled through the congregation record rather than
                    // per-person codes, so the congregation is updated instead.
                    if (SelectedPerson.ID == ProgramConstants.PERSON_ID_CIRCUIT_OVERSEER)
                    {
                        await AppDataModel.AppConnector.CreateUpdateCongregation();
                        if (AppDataModel.AppConnector.AppStatus == AppStatus.Connected)
                            await AppApprovePersons.UpdatePersonsStatusAsync();
                        else
                            new MessageWindow2($"{AppDataModel.ProgramUI.Error}", AppDataModel.AppConnector.ErrorMessage)
                            { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                    }
                    else
                        await CreateUpdateAppCodes(new List<int> { SelectedPerson.ID });
                }
            }
            catch (Exception ex)
            {
                new MessageWindow2($"{AppDataModel.ProgramUI.Error}", $"{ex}")
                { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            }
        }, () => SelectedPerson != null && SelectedPerson.IsAppPerson && (SelectedPerson.ID > 0 || SelectedPerson.ID == ProgramConstants.PERSON_ID_CIRCUIT_OVERSEER) 
            && AppDataModel.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired &&
            AppDataModel.UserAccess.CongregationAdministration == ViewAccessTypes.Edit);

        /// <summary>
        /// After confirmation, starts the reset for the selected person without awaiting it;
        /// ResetPersonPIN2 shows its own errors.
        /// </summary>
        public ICommand ResetPersonPIN => new RelayCommand(delegate
        {
            bool? result = new MessageDialog4($"{AppDataModel.ProgramUI.AreYouSure}", AppDataModel.ProgramUI.AppResetPINMessage +
                Environment.NewLine + Environment.NewLine + AppDataModel.ProgramUI.AppNotDoneOftenMessage, string.Empty)
            { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            if (result == true)
                _ = ResetPersonPIN2(new List<int> { SelectedPerson.ID });
        }, () => SelectedPerson != null && SelectedPerson.IsAppPerson &&
            AppDataModel.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired &&
            AppDataModel.UserAccess.CongregationAdministration == ViewAccessTypes.Edit);

        /// <summary>
        /// For the circuit overseer the new PIN is copied to the congregation app record and the
        /// congregation is updated; for anyone else the PIN is set on the person and sent through
        /// CreateUpdateAppCodes.
        /// </summary>
        private async Task ResetPersonPIN2(List<int> ids)
        {
            try
            {
                // Captured before any await so the user deleted at the end is the person chosen at
                // the start, even if the selection changes meanwhile.
                Person resetPerson = SelectedPerson;
                if (SelectedPerson.ID == ProgramConstants.PERSON_ID_CIRCUIT_OVERSEER)
                {
                    SelectedPerson.AppPIN = HelperMethods.GenerateRandomNumber();
                    AppDataModel.CongregationApp.AppCOPIN = SelectedPerson.AppPIN;
                    await AppDataModel.AppConnector.CreateUpdateCongregation();
                }
                else
                {
                    SelectedPerson.AppPIN = HelperMethods.GenerateRandomNumber();
                    await CreateUpdateAppCodes(ids);
                }

                // The user ID is the congregation ID, the letter p and the person ID, so
                // congregation 7 and person 15 give "7p15"; the returned value is discarded.
                _ = await AppDataModel.AppConnector.DeleteUsersAsync(AppDataModel.Settings.AppServerID,
                    new List<string> { $"{AppDataModel.Congregation.ID}p{resetPerson.ID}" });
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(delegate
                {
                    new MessageWindow2($"{AppDataModel.ProgramUI.Error}", $"{ex}")
                    { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                });
            }
        }
        /// <summary>
        /// Enabled only for a positive person ID, which excludes the circuit overseer and the
        /// master ID; assigns a delegate when none is set and otherwise offers to remove the
        /// current one.
        /// </summary>
        public ICommand AssignRemoveDelegate => new RelayCommand(delegate
        {
            if (SelectedPerson.DelegateID == 0)
            {
                bool? result = new AppApprovePersonsSelectDelegateDialogBox() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();

                if (result == true && SelectedFilterPerson != null)
                {
                    // A person may act as delegate for at most five others: with four already
                    // pointing to them the assignment goes ahead, and the next attempt is refused
                    // with a message.
                    if (AppDataModel.PersonsList.Where(a => a.DelegateID == SelectedFilterPerson.ID).Count() >= 5)
                    {
                        Application.Current.Dispatcher.Invoke(delegate
                        {
                            new GrayDialogBox($"{AppDataModel.ProgramUI.MaximumDelegatesMessage}")
                            { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                        });
                    }
                    else
                    {
                        // DelegateID is set on the person object directly, which is why the
                        // delegate properties are re-raised at the end of the command.
                        SelectedPerson.DelegateID = SelectedFilterPerson.ID;
                        Application.Current.Dispatcher.Invoke(delegate
                        {
                            new PromptDialog()
                            { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                        });
                    }
                }
            }
            else
            {
                bool? result = new NoticeDialog(AppDataModel.ProgramUI.AreYouSure, string.Empty, string.Empty)
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog();

                if (result == true)
                {
                    // Zero is the value every delegate check in this class treats as no delegate.
                    SelectedPerson.DelegateID = 0;

                    Application.Current.Dispatcher.Invoke(delegate
                    {
                        new PromptDialog()
                        { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                    });
                }
            }
            // Raised whatever the dialogs returned, because SelectedPerson itself does not change
            // and so its setter never raises these.
            RaisePropertyChanged(nameof(HasDelegate));
            RaisePropertyChanged(nameof(AssignDelegateButtonText));
            RaisePropertyChanged(nameof(SelectedPersonDelegateName));
        }, () => SelectedPerson != null && SelectedPerson.ID > 0 && AppDataModel.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired &&
            AppDataModel.UserAccess.CongregationAdministration == ViewAccessTypes.Edit);
    }
}
