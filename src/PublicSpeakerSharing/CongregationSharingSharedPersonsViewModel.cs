/*
 * Backs the shared-persons page of congregation sharing: a user with Edit rights on congregation
 * administration can add congregation members as shared persons, edit their access rights, remove
 * them, and back up or restore the whole list. Each change is first sent through
 * _mainUI.SharingConnector1, and _mainUI's local list is updated only when that send succeeds.
 * Selecting a shared person builds a detached copy of its UserAccess, and the view edits that
 * copy. A failed save keeps the edited copy in a dictionary keyed by person ID, so it comes back
 * when that person is selected again. Restores unpack a backup into the temp folder, load the list
 * from it and replay each entry as an add, an update or a remote removal.
 */
using Microsoft.Win32;
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    internal sealed class CongregationSharingSharedPersonsViewModel : ObservableObject
    {
        // ══════════════════════════════ DYNAMIC ROLE HANDLING ══════════════════════════════
        /// <summary>
        /// Called whenever any attribute value is changed. This is used to mark the
        /// UserAccessChanged property as {True} and enable the Save/Reset command buttons.
        /// </summary>
        PropertyChangedEventHandler UserAccessChangedHandler;

        // ══════════════════════════════ CONSTRUCTOR ══════════════════════════════
        private readonly CongregationDataViewModel _mainUI;
        public CongregationSharingSharedPersonsViewModel(CongregationDataViewModel mainUI)
        {
            _mainUI = mainUI;

            // The handler delegate is created once here so that ShowSharedPerson can remove it and
            // add it back on every access object it shows.
            UserAccessChangedHandler = UserAccess_PropertyChanged;
        }

        // ══════════════════════════════ PROPERTIES ══════════════════════════════
        private Person _selectedFilterPerson;
        /// <summary>
        /// Person picked in the add dialog; OnAddSharedPerson reads it after that dialog closes and
        /// stops when it is null.
        /// </summary>
        public Person SelectedFilterPerson
        {
            get { return _selectedFilterPerson; }
            set
            {
                if (_selectedFilterPerson != value)
                {
                    _selectedFilterPerson = value;
                    RaisePropertyChanged(nameof(SelectedFilterPerson));
                    RaisePropertyChanged(nameof(IsFilterPersonSelected));
                }
            }
        }

        private UserAccess _selectedUserAccess;
        public UserAccess SelectedUserAccess
        {
            get { return _selectedUserAccess; }
            set
            {
                if (_selectedUserAccess != value)
                {
                    _selectedUserAccess = value;
                    RaisePropertyChanged(nameof(SelectedUserAccess));
                }
            }
        }

        /// <summary>
        /// Holds edits whose save failed, keyed by SharedPerson.ID. ShowSharedPerson prefers an
        /// entry here over the stored access. A successful save or a reset removes the entry.
        /// </summary>
        private readonly Dictionary<int, UserAccess> _dicSelectedUserAccess = new Dictionary<int, UserAccess>();

        private int _selectedRoleType;
        public int SelectedRoleType
        {
            get { return _selectedRoleType; }
            set
            {
                if (_selectedRoleType != value)
                {
                    _selectedRoleType = value;
                    RaisePropertyChanged(nameof(SelectedRoleType));

                    // Picking a role overwrites the current access values with that role's
                    // template straight away.
                    ChangeUserAccess();
                }
            }
        }

        private bool _showEveryone;
        public bool ShowEveryone
        {
            get { return _showEveryone; }
            set
            {
                if (_showEveryone != value)
                {
                    _showEveryone = value;
                    RaisePropertyChanged(nameof(ShowEveryone));
                    // PersonsList is computed on each get, so raising it makes bound lists query
                    // it again with the new filter.
                    RaisePropertyChanged(nameof(PersonsList));
                }
            }
        }

        public List<Person> PersonsList
        {
            get
            {
                // With ShowEveryone on, everyone here is listed except persons whose privilege is
                // No or UBP; with it off, only the appointed list is shown. The first branch
                // builds a new list on every get.
                return ShowEveryone ? _mainUI.PersonsListHere.Where(_ => _.Privilege != Privilege.No && _.Privilege != Privilege.UBP).ToList() :
                                     _mainUI.PersonsListAppointed;
            }
        }

        private SharedPerson _selectedSharedPerson;
        public SharedPerson SelectedSharedPerson
        {
            get { return _selectedSharedPerson; }
            set
            {
                if (_selectedSharedPerson != value)
                {
                    _selectedSharedPerson = value;
                    RaisePropertyChanged(nameof(SelectedSharedPerson));
                    RaisePropertyChanged(nameof(SelectedSharedPersonName));
                    RaisePropertyChanged(nameof(IsSharedPersonSelected));
                    RaisePropertyChanged(nameof(IsMeSelected));

                    // Each new selection rebuilds SelectedUserAccess, so unsaved edits of the
                    // previous person are dropped unless a failed save kept them in the
                    // dictionary.
                    ShowSharedPerson();
                }
            }
        }

        public string SelectedSharedPersonName
        {
            get { return SelectedSharedPerson?.FullNameReverse; }
        }

        private bool _userAccessChanged;
        public bool UserAccessChanged
        {
            get { return _userAccessChanged; }
            set
            {
                if (_userAccessChanged != value)
                {
                    _userAccessChanged = value;
                    RaisePropertyChanged(nameof(UserAccessChanged));
                }
            }
        }

        private bool _remotelyDeleteData;
        public bool RemotelyDeleteData
        {
            get { return _remotelyDeleteData; }
            set { _remotelyDeleteData = value; } // NOTE: doesn't need to RaisePropertyChanged!
        }

        public bool IsFilterPersonSelected
        {
            get { return SelectedFilterPerson != null; }
        }

        public bool IsSharedPersonSelected
        {
            get { return SelectedSharedPerson != null; }
        }

        public bool IsMeSelected
        {
            // Compares against the current user's own shared-person ID. ChangeUserAccess and
            // AllowRemoveSharedPerson make the same comparison.
            get { return SelectedSharedPerson != null && (SelectedSharedPerson.ID == _mainUI.Settings.SharedPersonID); }
        }

        /// <summary>
        /// The automatic backups the backup choice window lists; SelectedAutomaticBackupIndex points
        /// into it.
        /// </summary>
        public List<ReportFile> AutomaticBackups => _mainUI.AutomaticBackups;

        /// <summary>
        /// -1 means no backup has been chosen; ElementAtOrDefault(-1) returns null, so the
        /// automatic restore stops at that check.
        /// </summary>
        private int _selectedAutomaticBackupIndex = -1;
        public int SelectedAutomaticBackupIndex
        {
            get { return _selectedAutomaticBackupIndex; }
            set
            {
                if (_selectedAutomaticBackupIndex != value)
                {
                    _selectedAutomaticBackupIndex = value;
                    RaisePropertyChanged(nameof(SelectedAutomaticBackupIndex));
                }
            }
        }

        private bool _isProcessing;
        public bool IsProcessing
        {
            get { return _isProcessing; }
            set
            {
                if (_isProcessing != value)
                {
                    _isProcessing = value;
                    RaisePropertyChanged(nameof(IsProcessing));
                }
            }
        }

        public bool HasEditPublisherReportsAllGroups
        {
            get
            {
                // True only for Edit access with PublisherRecordsGroupID equal to -1, the value
                // ShowSharedPerson puts in place of 0.
                return SelectedUserAccess != null && SelectedUserAccess.PersonPublisherRecordsAccess == ViewAccessTypes.Edit && SelectedUserAccess.PublisherRecordsGroupID == -1;
            }
        }


        // ══════════════════════════════ METHODS ══════════════════════════════
        private void ShowSharedPerson()
        {
            // The flag is cleared first; the branches below set it again when the shown access
            // already differs from what is stored.
            UserAccessChanged = false;
            // Resets the role picker for the newly shown person. The setter calls ChangeUserAccess
            // only when the value actually changes.
            SelectedRoleType = 0;

            // A kept failed edit wins and is marked changed, so Save stays enabled for it.
            if (SelectedSharedPerson != null && _dicSelectedUserAccess.TryGetValue(SelectedSharedPerson.ID, out UserAccess userAccess))
            {
                SelectedUserAccess = userAccess;
                UserAccessChanged = true;
            }
            else if (SelectedSharedPerson != null && SelectedSharedPerson.UserAccess != null)
            {
                // The JSON round trip makes a detached copy, so edits in the view don't touch
                // SelectedSharedPerson.UserAccess until a save replaces it.
                var serialized = JsonConvert.SerializeObject(SelectedSharedPerson.UserAccess);
                SelectedUserAccess = string.IsNullOrEmpty(serialized) ? new UserAccess() : JsonConvert.DeserializeObject<UserAccess>(serialized);
            }
            else
            {
                SelectedUserAccess = new UserAccess();
            }

            // A stored group ID of 0 is shown as -1. For example, a stored 0 becomes -1 and
            // UserAccessChanged turns true, so Save is offered even though nothing was edited.
            if (SelectedUserAccess.PublisherRecordsGroupID == 0)
            {
                SelectedUserAccess.PublisherRecordsGroupID = -1;
                UserAccessChanged = true;
            }

            // Removing before adding keeps the handler from being attached twice when the same
            // object is shown again, for example a dictionary entry.
            SelectedUserAccess.PropertyChanged -= UserAccessChangedHandler;
            SelectedUserAccess.PropertyChanged += UserAccessChangedHandler;

            // Raised by hand because replacing SelectedUserAccess doesn't raise it.
            RaisePropertyChanged(nameof(HasEditPublisherReportsAllGroups));
        }

        private void ChangeUserAccess()
        {
            // Roles.SelectRole means "no template". The current access values are left as they are.
            if (SelectedUserAccess != null && SelectedRoleType != (int)Roles.SelectRole)
            {
                // The template writes into the currently shown access object, so
                // UserAccess_PropertyChanged may also fire for each value it sets.
                SelectedUserAccess.LoadRecommendedUserAccess((Roles)SelectedRoleType);

                // NOTE: Don't let Congregation Administration be taken from the current user.
                if (SelectedSharedPerson.ID == _mainUI.Settings.SharedPersonID)
                {
                    // The current user's own record always keeps Edit on congregation
                    // administration, whatever template was chosen.
                    SelectedUserAccess.CongregationAdministration = ViewAccessTypes.Edit;
                }

                UserAccessChanged = true;
            }
        }

        /// <summary>
        /// Any attribute edit on the shown access marks it unsaved and refreshes the all-groups
        /// flag, which depends on two of its values.
        /// </summary>
        private void UserAccess_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UserAccessChanged = true;
            RaisePropertyChanged(nameof(HasEditPublisherReportsAllGroups));
        }


        // ══════════════════════════════ COMMANDS ══════════════════════════════
        public ICommand AddSharedPerson
        {
            // Each get returns a new RelayCommand built from the same execute and can-execute
            // methods.
            get { return new RelayCommand(OnAddSharedPerson, AllowAddSharedPerson); }
        }

        private bool AllowAddSharedPerson()
        {
            // The same gate is used by the add, backup and restore commands: the program status
            // must not be Expired and the current user needs Edit on congregation administration.
            return _mainUI.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired &&
                   _mainUI.UserAccess != null && _mainUI.UserAccess.CongregationAdministration == ViewAccessTypes.Edit;
        }

        private async void OnAddSharedPerson()
        {
            // The picker opens on the appointed-persons list each time.
            ShowEveryone = false;
            var specifyPerson = new DialogWindow2() { Owner = Application.Current.MainWindow, DataContext = this };
            // Stops when the dialog is cancelled or no person was picked.
            if (specifyPerson.ShowDialog() != true || SelectedFilterPerson == null)
                return;

            string email = SelectedFilterPerson.Email;
            // The person must have a valid email, because the shared entry is matched and stored
            // by email.
            if (!HelperMethods.IsValidEmailAddress(email))
            {
                new MessageDialog(_mainUI.ProgramUI.SharedPersonInvalidEmail, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                return;
            }
            // A person counts as already shared when the ID matches, or when the trimmed email
            // matches a non-blank stored email.
            if (_mainUI.SharedPersons.Any(_ => _.ID == SelectedFilterPerson.ID || (!string.IsNullOrWhiteSpace(_.Email) && _.Email.Trim() == SelectedFilterPerson.Email.Trim())))
            {
                new MessageDialog(_mainUI.ProgramUI.PersonAlreadyShared, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                return;
            }

            // Persons without a privilege get an extra confirmation before sharing.
            if (SelectedFilterPerson.Privilege == Privilege.No)
            {
                // Persons with privilege No must pass this extra confirmation before they are
                // shared.
                var continueSharingReportAccounting = new MessageDialog5(_mainUI.ProgramUI.AreYouSure, _mainUI.ProgramUI.CongregationSharingAppointedBrothers) { Owner = Application.Current.MainWindow, DataContext = this };
                if (continueSharingReportAccounting.ShowDialog() != true)
                    return;
            }

            var userAccess = new UserAccess();
            // E persons start from the Secretary template. Everyone else starts with no role
            // template.
            userAccess.LoadRecommendedUserAccess(SelectedFilterPerson.Privilege == Privilege.E ? Roles.Secretary : Roles.SelectRole);

            // Email is stored lower-cased and trimmed. FirstConnect marks the entry as not yet
            // connected.
            var newShared = new SharedPerson()
            {
                ID = SelectedFilterPerson.ID,
                Email = SelectedFilterPerson.Email.ToLower().Trim(),
                UserAccess = userAccess,
                FirstConnect = true,
            };

            // The new entry is sent first; nothing is added locally unless the send succeeds.
            var success = await _mainUI.SharingConnector1.ProcessSendSharedPersons(new List<SharedPerson>() { newShared }, SharedDataSet.AddSharedPerson);
            if (!success)
            {
                new MessageDialog(_mainUI.ProgramUI.NotSaved, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                return;
            }

            // Adds the entry to the main list only after the send succeeded.
            _mainUI.AddSharedPerson(newShared, true);
            // Selecting the new entry runs ShowSharedPerson, which shows a detached copy of its
            // access for editing.
            SelectedSharedPerson = newShared;
        }

        public ICommand BackupSharedPersons
        {
            get { return new RelayCommand(OnBackupSharedPersons, () => { return _mainUI.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _mainUI.UserAccess != null && _mainUI.UserAccess.CongregationAdministration == ViewAccessTypes.Edit; }); }
        }

        private void OnBackupSharedPersons()
        {
            // NOTE: Must be .zip!
            var internalSaveFileDialog = new SaveFileDialog()
            {
                FileName = DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + " " + _mainUI?.Congregation?.Name + " " + ProgramConstants.MAJOR_VERSION.Replace("_", string.Empty) + " " + ProgramConstants.MINOR_VERSION,
                DefaultExt = ProgramConstants.BACKUP_FILE_EXTENSION,
                Filter = _mainUI.ProgramUI.Backup + " (*.zip)|*.zip"
            };

            // When the dialog is cancelled nothing is written.
            bool? result = internalSaveFileDialog.ShowDialog();

            // Show Save File Dialog Box.
            if (result == true)
            {
                // Try to backup!
                try
                {
                    var fileWriter1 = new FileWriter(_mainUI);
                    // The temp folder is cleared before the JSON file is written into it.
                    fileWriter1.ClearTempFolder(true);

                    // Save JSON.
                    string tempTextFile = ProgramConstants.TEMP_FOLDER + ProgramConstants.SHARED_PERSONS_FILENAME + ProgramConstants.MY_DOT + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;

                    // Steps in order: serialise, gzip, encrypt with Argon2id/GCM under the data key
                    // the restore decrypts with, write the text to the temp file, then wrap it in
                    // an AES-256 zip. The restore reads the same file name back.
                    string data = JsonConvert.SerializeObject(_mainUI.SharedPersons);

                    var compressedData = GzipStringCodec.Compress(data);

                    var encryptedData = EncryptionHelper.EncryptV2Argon2idGcm(compressedData, _mainUI.Config.DATA_KEY, string.Empty);

                    // NOTE: Anything written in the file will be encoded as UTF-8 when saving.
                    System.IO.File.WriteAllText(tempTextFile, encryptedData);
                    using (var zip = new Ionic.Zip.ZipFile())
                    {
                        // The zip password is the SHA-256 hex of the configured backup password.
                        // Both restore paths derive it the same way.
                        zip.Password = EncryptionHelper.Sha256Hex(_mainUI.Config.ZIP_PASS_BACK_UP_FILES);
                        zip.Encryption = Ionic.Zip.EncryptionAlgorithm.WinZipAes256;
                        zip.AddFile(tempTextFile, string.Empty);
                        // Only the single temp file is added, at the zip's root, so the restore
                        // finds it directly under TEMP_FOLDER after extraction.
                        zip.Save(internalSaveFileDialog.FileName);
                    }

                    // The success message is inside the try, so it appears only when every step
                    // completed.
                    new MessageDialog2(_mainUI.ProgramUI.BackupSuccessful) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                }
                catch (Exception ex)
                {
                    // Any failure in clearing, encrypting, writing or zipping is logged and shown
                    // with the exception message.
                    DiagnosticLogger.WriteErrorLog("Congregation - Backup (internalSaveFileDialog.ShowDialog()). " + ex.ToString(), ex, "OnBackupSharedPersons(); Congregation Page ", false);
                    new TwoLineMessageWindow(_mainUI.ProgramUI.BackupFailed, ex.Message) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                }
            }

            return;
        }

        public ICommand RestoreSharedPersons
        {
            get { return new RelayCommand(OnRestoreSharedPersons, AllowRestoreSharedPersons); }
        }

        private bool AllowRestoreSharedPersons()
        {
            return _mainUI.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _mainUI.UserAccess != null && _mainUI.UserAccess.CongregationAdministration == ViewAccessTypes.Edit;
        }

        private void OnRestoreSharedPersons()
        {
            // Restoring may add, update or remotely remove every shared person, so a strong
            // confirmation comes first.
            var continueRestore = new MessageDialog5(_mainUI.ProgramUI.WarningAffectAllSharedPersons, _mainUI.ProgramUI.AreYouAbsolutelySure) { Owner = Application.Current.MainWindow, DataContext = this };
            if (continueRestore.ShowDialog() != true)
                return;

            // Opens a window bound to this view model; nothing else in this method runs after it
            // closes.
            new DialogWindow() { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
        }

        public ICommand RestoreSharedPersonsFromAutomaticBackup
        {
            get { return new RelayCommand(OnRestoreSharedPersonsFromAutomaticBackup, () => { return _mainUI.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _mainUI.UserAccess != null && _mainUI.UserAccess.CongregationAdministration == ViewAccessTypes.Edit; }); }
        }

        private void OnRestoreSharedPersonsFromAutomaticBackup()
        {
            // The returned Task is not awaited, so errors surface through the catch block inside
            // the method.
            DoRestoreSharedPersonsFromAutomaticBackup();
        }

        private async Task DoRestoreSharedPersonsFromAutomaticBackup()
        {
            var lstCorruptedFilename = new List<string>();

            try
            {
                // Reloads the list from the data service so the chooser shows the current backups.
                _mainUI.AutomaticBackups = _mainUI.DataService.LoadAutomaticBackups();

                var chooseBackup = new AutomaticBackupSelectionWindow() { Owner = Application.Current.MainWindow, DataContext = this };
                // Stops on cancel or when the chosen index is outside the list, including the -1
                // default.
                if (chooseBackup.ShowDialog() != true || _mainUI.AutomaticBackups.ElementAtOrDefault(SelectedAutomaticBackupIndex) == null)
                    return;

                // The busy flag is set only after a backup was chosen; the finally block always
                // clears it.
                IsProcessing = true;

                // RestoreBackup runs on a worker thread so the window stays responsive. The
                // shared-persons file is then looked for in the temp folder.
                await Task.Run(() => { _mainUI.DataService.RestoreBackup(_mainUI.AutomaticBackups.ElementAtOrDefault(SelectedAutomaticBackupIndex).FilePath, true, true); });

                // NOTE: Open JSON.
                string fileWeSearch = ProgramConstants.SHARED_PERSONS_FILENAME + ProgramConstants.MY_DOT + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;

                // A backup without this file is reported as not a valid shared-persons backup.
                if (System.IO.File.Exists(ProgramConstants.TEMP_FOLDER + fileWeSearch))
                {
                    var lstSharedPersons = _mainUI.DataService.LoadSharedPersons(ProgramConstants.TEMP_FOLDER + fileWeSearch, lstCorruptedFilename);
                    if (lstSharedPersons.Count > 0)
                    {
                        // The entry whose email equals the current user's own email is not
                        // replayed.
                        var lstSharingConnector = lstSharedPersons.Where(_ => _.Email != _mainUI.Settings.Email);

                        foreach (var sharedPerson in lstSharingConnector)
                        {
                            // An ID already in the main list is sent as an update; any other ID is
                            // sent as an add.
                            SharedDataSet sendSharedPersonMethods = _mainUI.SharedPersons.Any(_ => _.ID == sharedPerson.ID) ? SharedDataSet.UpdateSharedPerson : SharedDataSet.AddSharedPerson;

                            // NOTE: Don't sync if RemotelyDeleteData == true.
                            if (sharedPerson.RemotelyDeleteData == true)
                            {
                                // Entries flagged for remote deletion are removed on the server
                                // instead of being sent.
                                var deleteOperationSuccess = await _mainUI.SharingConnector1.RemoveSharedPerson(sharedPerson, true);
                                if (!deleteOperationSuccess)
                                {
                                    // Each failed entry is recorded as its email and ID, and the
                                    // finally block lists them all.
                                    lstCorruptedFilename.Add(sharedPerson.Email + " (" + sharedPerson.ID + ")" + ProgramConstants.BR);
                                    // When the connector reports an error message the loop stops;
                                    // otherwise it moves on to the next entry.
                                    if (_mainUI.SharingConnector1.HasErrorMessage == true)
                                        break;
                                    continue;
                                }
                            }
                            else
                            {
                                var success = await _mainUI.SharingConnector1.ProcessSendSharedPersons(new List<SharedPerson>() { sharedPerson }, sendSharedPersonMethods);
                                if (!success)
                                {
                                    lstCorruptedFilename.Add(sharedPerson.Email + " (" + sharedPerson.ID + ")" + ProgramConstants.BR);
                                    if (_mainUI.SharingConnector1.HasErrorMessage == true)
                                        break;
                                    continue;
                                }
                            }

                            // NOTE: Save this individual data.
                            _mainUI.AddSharedPerson(sharedPerson, true);
                        }
                    }
                    else
                    {
                        // An empty list counts as an invalid file only when loading recorded no
                        // corrupted names; otherwise the finally block reports those names.
                        if (lstCorruptedFilename.Count == 0)
                            throw new InvalidDataException(_mainUI.ProgramUI.FileNotValidSharedPersonsBackup);
                    }
                }
                else
                    throw new InvalidDataException(_mainUI.ProgramUI.FileNotValidSharedPersonsBackup);
            }
            catch (Exception ex)
            {
                DiagnosticLogger.WriteErrorLog("DoRestoreSharedPersonsFromAutomaticBackup(). " + ex.ToString(), ex, "_ Shared Persons - DoRestoreSharedPersonsFromAutomaticBackup().", false);
                new TwoLineMessageWindow(_mainUI.ProgramUI.Error, ex.Message) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            }
            finally
            {
                // Runs after success, after a caught error and after an early return, so the busy
                // state never stays set.
                IsProcessing = false;

                // Failures collected so far are shown even when an exception ended the loop early.
                if (lstCorruptedFilename.Count > 0)
                    new TwoLineMessageWindow(_mainUI.ProgramUI.NotSaved, string.Join(Environment.NewLine, lstCorruptedFilename)) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            }

            return;
        }

        public ICommand RestoreSharedPersonsFromFile
        {
            get { return new RelayCommand(OnRestoreSharedPersonsFromFile, () => { return _mainUI.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _mainUI.UserAccess != null && _mainUI.UserAccess.CongregationAdministration == ViewAccessTypes.Edit; }); }
        }

        private void OnRestoreSharedPersonsFromFile()
        {
            // The returned Task is not awaited; DoRestoreSharedPersonsFromFile catches and shows
            // its own errors.
            DoRestoreSharedPersonsFromFile();
        }

        private async Task DoRestoreSharedPersonsFromFile()
        {
            var lstCorruptedFilename = new List<string>();
            // Only .zip files are offered, matching what OnBackupSharedPersons writes.
            OpenFileDialog internalOpenDialog = new OpenFileDialog() { Filter = _mainUI.ProgramUI.Backup + " (*.zip)|*.zip" };
            if (internalOpenDialog.ShowDialog() != true)
                return;

            // The busy flag is set only after a file was chosen.
            IsProcessing = true;
            try
            {
                var fileWriter1 = new FileWriter(_mainUI);
                // The temp folder is cleared on a worker thread before extraction, so stale files
                // from an earlier restore aren't picked up.
                await Task.Run(() => fileWriter1.ClearTempFolder(true));

                // NOTE: Unzip file in TEMP_FOLDER and open JSON file!
                using (var zip = Ionic.Zip.ZipFile.Read(internalOpenDialog.FileName))
                {
                    // Uses the same derived password as OnBackupSharedPersons.
                    zip.Password = EncryptionHelper.Sha256Hex(_mainUI.Config.ZIP_PASS_BACK_UP_FILES);
                    await Task.Run(() =>
                    {
                        // Existing files with the same names are overwritten without prompting.
                        zip.ExtractAll(ProgramConstants.TEMP_FOLDER, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
                    });
                    string fileWeSearch = ProgramConstants.SHARED_PERSONS_FILENAME + ProgramConstants.MY_DOT + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
                    string fileWithV300 = string.Empty;
                    // The versioned file name is tried first, then the shared-persons name with
                    // the backup extension. If neither exists the zip is rejected.
                    if (System.IO.File.Exists(ProgramConstants.TEMP_FOLDER + fileWeSearch))
                        fileWithV300 = ProgramConstants.TEMP_FOLDER + fileWeSearch;
                    else if (System.IO.File.Exists(ProgramConstants.TEMP_FOLDER + ProgramConstants.SHARED_PERSONS_FILENAME + ProgramConstants.BACKUP_FILE_EXTENSION))
                        fileWithV300 = ProgramConstants.TEMP_FOLDER + ProgramConstants.SHARED_PERSONS_FILENAME + ProgramConstants.BACKUP_FILE_EXTENSION;
                    else
                        throw new InvalidDataException(_mainUI.ProgramUI.FileNotValidSharedPersonsBackup);

                    // Entries that fail to load are added to lstCorruptedFilename, which the
                    // finally block shows.
                    var lstSharedPersons = _mainUI.DataService.LoadSharedPersons(fileWithV300, lstCorruptedFilename);

                    if (lstSharedPersons.Count > 0)
                    {
                        // As in the automatic restore, the current user's own entry is skipped and
                        // each other entry is replayed on its own.
                        var lstSharingConnector = lstSharedPersons.Where(_ => _.Email != _mainUI.Settings.Email);

                        // NOTE: Add and update as many S.P. as it can.
                        foreach (var sharedPerson in lstSharingConnector)
                        {
                            // ID match against the current list picks update rather than add.
                            SharedDataSet sendSharedPersonMethods = _mainUI.SharedPersons.Any(_ => _.ID == sharedPerson.ID) ? SharedDataSet.UpdateSharedPerson : SharedDataSet.AddSharedPerson;

                            // NOTE: Don't sync if RemotelyDeleteData == true.
                            if (sharedPerson.RemotelyDeleteData == true)
                            {
                                var deleteOperationSuccess = await _mainUI.SharingConnector1.RemoveSharedPerson(sharedPerson, true);
                                if (!deleteOperationSuccess)
                                {
                                    lstCorruptedFilename.Add(sharedPerson.Email + " (" + sharedPerson.ID + ")" + ProgramConstants.BR);
                                    if (_mainUI.SharingConnector1.HasErrorMessage == true)
                                        break;
                                    continue;
                                }
                            }
                            else
                            {
                                var success = await _mainUI.SharingConnector1.ProcessSendSharedPersons(new List<SharedPerson>() { sharedPerson }, sendSharedPersonMethods);
                                if (!success)
                                {
                                    lstCorruptedFilename.Add(sharedPerson.Email + " (" + sharedPerson.ID + ")" + ProgramConstants.BR);
                                    if (_mainUI.SharingConnector1.HasErrorMessage == true)
                                        break;
                                    continue;
                                }
                            }

                            // NOTE: Save this individual data.
                            _mainUI.AddSharedPerson(sharedPerson, true);
                        }
                    }
                    else
                    {
                        if (lstCorruptedFilename.Count == 0)
                            throw new InvalidDataException(_mainUI.ProgramUI.FileNotValidSharedPersonsBackup);
                    }
                }
            }
            catch (Exception ex)
            {
                DiagnosticLogger.WriteErrorLog("DoRestoreSharedPersonsFromFile(). " + ex.ToString(), ex, "_ Shared Persons - DoRestoreSharedPersonsFromFile().", false);
                new TwoLineMessageWindow(_mainUI.ProgramUI.Error, ex.Message) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            }
            finally
            {
                IsProcessing = false;

                if (lstCorruptedFilename.Count > 0)
                    new TwoLineMessageWindow(_mainUI.ProgramUI.NotSaved, string.Join(Environment.NewLine, lstCorruptedFilename)) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            }

            return;
        }


        public ICommand SaveUserAccess
        {
            get { return new RelayCommand(OnSaveUserAccess, AllowOnSaveUserAccess); }
        }

        private bool AllowOnSaveUserAccess()
        {
            // Save is enabled only for unsaved edits on a selected person not flagged for remote
            // deletion, by a user with Edit on congregation administration, while the program
            // status is not Expired.
            return UserAccessChanged && SelectedSharedPerson != null && !SelectedSharedPerson.RemotelyDeleteData &&
                   _mainUI.UserAccess.CongregationAdministration == ViewAccessTypes.Edit &&
                   _mainUI.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired;
        }

        private async void OnSaveUserAccess()
        {
            // The user must confirm before anything is sent.
            var continueSave = new NoticeDialog(_mainUI.ProgramUI.AreYouSure, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this };
            if (continueSave.ShowDialog() != true)
                return;

            // Logged and reported, because without a selected person there is nothing to attach
            // the access to.
            if (SelectedSharedPerson == null)
            {
                DiagnosticLogger.WriteErrorLog("SaveUserAccess(). " + "SelectedSharedPerson == null", null, "OnSaveUserAccess(); Shared Persons Settings", false);
                new MessageDialog(_mainUI.ProgramUI.NotSaved, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                return;
            }

            // Cleared before the await, so Save and Reset disable while the send runs.
            UserAccessChanged = false;
            var sharedPerson = SelectedSharedPerson;
            var newUserAccess = SelectedUserAccess;
            // Kept so the stored access can be put back if the send fails.
            var previousUserAccess = sharedPerson.UserAccess;
            // A copy of the new access is attached before sending, because the connector sends the
            // whole SharedPerson.
            sharedPerson.UserAccess = JsonConvert.DeserializeObject<UserAccess>(JsonConvert.SerializeObject(newUserAccess));

            // Sends the whole person with the copied access as an update.
            var success = await _mainUI.SharingConnector1.ProcessSendSharedPersons(new List<SharedPerson>() { sharedPerson }, SharedDataSet.UpdateSharedPerson);
            if (!success)
            {
                // On failure the stored access is put back, so the list still holds what the
                // server has.
                sharedPerson.UserAccess = previousUserAccess;
                // The unsent edit is kept under the person's ID, so reselecting the person shows
                // it again as unsaved.
                _dicSelectedUserAccess[sharedPerson.ID] = newUserAccess;

                // The view is restored only when the user hasn't moved to a different person
                // during the await.
                if (SelectedSharedPerson == null || SelectedSharedPerson.ID == sharedPerson.ID)
                {
                    // If this is the already selected object, the setter does nothing, so the
                    // lines below set the access and flags directly.
                    SelectedSharedPerson = _mainUI.SharedPersons.FirstOrDefault(_ => _.ID == sharedPerson.ID) ?? sharedPerson;
                    SelectedUserAccess = newUserAccess;
                    RaisePropertyChanged(nameof(HasEditPublisherReportsAllGroups));
                    UserAccessChanged = true;
                }

                new MessageDialog(_mainUI.ProgramUI.NotSaved, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
                return;
            }

            // The saved edit no longer needs to be kept.
            _dicSelectedUserAccess.Remove(sharedPerson.ID);

            // The main list may hold a different object with the same ID; it gets the same saved
            // access.
            var storedSharedPerson = _mainUI.SharedPersons.FirstOrDefault(_ => _.ID == sharedPerson.ID);
            if (storedSharedPerson != null)
                storedSharedPerson.UserAccess = sharedPerson.UserAccess;

            // Queues the updated person's data through the main view model.
            _mainUI.QueueSharedPersonData(sharedPerson, true);

            // Saving one's own entry applies the new rights to the running session.
            if (sharedPerson.ID == _mainUI.Settings.SharedPersonID)
                _mainUI.SetUserAccess(sharedPerson.UserAccess);

            new MessageDialog2(_mainUI.ProgramUI.SavedSuccessfully) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
        }

        public ICommand ResetUserAccess
        {
            get { return new RelayCommand(OnResetUserAccess, AllowOnResetUserAccess); }
        }

        private bool AllowOnResetUserAccess()
        {
            // Same conditions as Save, checked in a different order.
            return UserAccessChanged && _mainUI.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired &&
                   SelectedSharedPerson != null && !SelectedSharedPerson.RemotelyDeleteData &&
                   _mainUI.UserAccess.CongregationAdministration == ViewAccessTypes.Edit;
        }

        private void OnResetUserAccess()
        {
            var continueReset = new NoticeDialog(_mainUI.ProgramUI.AreYouSure, string.Empty, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this };
            if (continueReset.ShowDialog() != true)
                return;

            if (SelectedSharedPerson != null)
            {
                // Dropping the kept edit makes ShowSharedPerson rebuild the access from the stored
                // copy.
                _dicSelectedUserAccess.Remove(SelectedSharedPerson.ID);
            }

            // Rebuilds the shown access and clears the unsaved flag, unless the stored group ID
            // was 0 and is changed to -1 again.
            ShowSharedPerson();
        }

        public ICommand RemoveSharedPerson
        {
            get { return new RelayCommand(OnRemoveSharedPerson, AllowRemoveSharedPerson); }
        }

        private bool AllowRemoveSharedPerson()
        {
            // The current user's own entry can never be removed.
            return _mainUI.RegistrationProcessor.ProgramStatus != NWS_Desktop.UI_Objects.Enums.ProgramStatusTypes.Expired && _mainUI.UserAccess != null && _mainUI.UserAccess.CongregationAdministration == ViewAccessTypes.Edit &&
                   SelectedSharedPerson != null && SelectedSharedPerson.ID != _mainUI.Settings.SharedPersonID; // We can't remove ourselves
        }

        private async void OnRemoveSharedPerson()
        {
            // ID and object are captured before any dialog or await, so a later selection change
            // doesn't affect which entry is removed.
            int sharedPersonID = SelectedSharedPerson.ID;
            var sharedPerson = SelectedSharedPerson;
            bool remotelyDeleteData = false;

            // For an entry already flagged for remote deletion, this confirmation leads to a
            // removal with remotelyDeleteData still false.
            if (sharedPerson.RemotelyDeleteData)
            {
                var continueDeletion = new MessageDialog5(_mainUI.ProgramUI.CongregationSharingCancelRemoteDeletionMessage, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this };
                if (continueDeletion.ShowDialog() != true)
                    return;
            }
            else
            {
                // The confirmation dialog is bound to this view model; RemotelyDeleteData is read
                // once it closes.
                var confirm = new SimpleDialog() { Owner = Application.Current.MainWindow, DataContext = this };
                if (confirm.ShowDialog() != true)
                    return;

                // The remote-deletion choice is read here and passed with the removal.
                remotelyDeleteData = RemotelyDeleteData;
            }

            // The entry is removed on the server first; the local list changes only on success.
            var success = await _mainUI.SharingConnector1.RemoveSharedPerson(sharedPerson, remotelyDeleteData);

            if (success)
            {
                // Drops the entry from the main list, passing the same remote-deletion choice.
                _mainUI.RemoveSharedPerson(sharedPersonID, remotelyDeleteData);
            }
            else
            {
                new MessageDialog(_mainUI.ProgramUI.Error, string.Empty) { Owner = Application.Current.MainWindow, DataContext = this }.ShowDialog();
            }

        }
    }
}
