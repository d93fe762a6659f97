/*
 * Backs the congregation-sharing screen: picking people to share data with, editing the access
 * each shared person gets, removing them, and backing up or restoring the whole shared-person
 * list. The selected person's access is never edited in place: SetSelectedUserAccess puts a JSON
 * round-tripped copy into SelectedUserAccess, and edits on that copy raise UserAccessChanged
 * through a PropertyChanged handler. SaveUserAccess copies it back the same way before handing the
 * person to the data object. Picking a role overwrites the copy with a recommended set. Every
 * command's can-execute check requires that the program status is not CongregationFileMissing and
 * that the current user has Edit on congregation sharing, and each dialog gets this instance as
 * DataContext.
 */
using GongSolutions.Wpf.DragDrop.Utilities;
using MicroMvvm;
using Microsoft.Win32;
using Newtonsoft.Json;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.CongregationSharingViews;
using NWS_Desktop.Views.CongregationViews;
using NWS_Desktop.Views.OtherViews;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace NWS_Desktop.ViewModels.CongregationSharingViewModels
{
    internal class CongregationSharingSharedPersonsViewModel : ObservableObject
    {
        /// <summary>
        /// Built once in the constructor, so the same delegate instance is attached to each access
        /// copy that SetSelectedUserAccess creates.
        /// </summary>
        private PropertyChangedEventHandler _userAccessChangedEventHandler;
        /// <summary>
        /// Shared data object that holds the person lists, the shared persons, settings, UI strings
        /// and file helpers that every member here reads from or writes through.
        /// </summary>
        private readonly NWSDataObject _nwsDataObject;
        private Person _selectedFilterPerson;
        /// <summary>
        /// Working copy being edited, never the instance stored on SelectedSharedPerson; it only
        /// reaches the stored person through SaveUserAccessExecute.
        /// </summary>
        private UserAccess _selectedUserAccess;
        /// <summary>
        /// Holds a Roles value as an int for binding; any change triggers
        /// ChangeRecommendedUserAccess.
        /// </summary>
        private int _selectedRoleType;
        private bool _showEveryone;
        private SharedPerson _selectedSharedPerson;
        /// <summary>
        /// True once the working copy differs from what was loaded or last saved; it gates the Save
        /// and Reset commands.
        /// </summary>
        private bool _userAccessChanged;
        /// <summary>
        /// Starts at -1 so that, before the backup dialog sets it, ElementAtOrDefault finds no
        /// backup and the automatic restore does nothing.
        /// </summary>
        private int _selectedAutomaticBackupIndex = -1;
        /// <summary>
        /// Raised around the background restore work so the view can show progress.
        /// </summary>
        private bool _isProcessing;

        public CongregationSharingSharedPersonsViewModel(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
            _userAccessChangedEventHandler = new PropertyChangedEventHandler(UpdateUserAccessChanged);
        }

        public Person SelectedFilterPerson
        {
            get { return _selectedFilterPerson; }
            set
            {
                // Raises IsFilterPersonSelected as well, because that property is computed from
                // this one and has no setter of its own.
                if (_selectedFilterPerson != value)
                {
                    _selectedFilterPerson = value;
                    RaisePropertyChanged("SelectedFilterPerson");
                    RaisePropertyChanged("IsFilterPersonSelected");
                }
            }
        }

        public UserAccess SelectedUserAccess
        {
            get { return _selectedUserAccess; }
            set
            {
                if (_selectedUserAccess != value)
                {
                    _selectedUserAccess = value;
                    RaisePropertyChanged("SelectedUserAccess");
                }
            }
        }

        public int SelectedRoleType
        {
            get { return _selectedRoleType; }
            set
            {
                if (_selectedRoleType != value)
                {
                    _selectedRoleType = value;
                    RaisePropertyChanged("SelectedRoleType");

                    // Runs after the notification so the recommended set is applied to whatever
                    // SelectedUserAccess currently holds.
                    ChangeRecommendedUserAccess();
                }
            }
        }

        public bool ShowEveryone
        {
            get { return _showEveryone; }
            set
            {
                if (_showEveryone != value)
                {
                    _showEveryone = value;
                    RaisePropertyChanged("ShowEveryone");
                    // PersonsList is computed from ShowEveryone, so the view is told to re-read it
                    // whenever this flag flips.
                    RaisePropertyChanged("PersonsList");
                }
            }
        }

        /// <summary>
        /// Source list for the add-person dialog; builds a new filtered list on each read when
        /// ShowEveryone is set.
        /// </summary>
        public List<Person> PersonsList
        {
            get
            {
                // With ShowEveryone off, the appointed list is returned as is; with it on,
                // everyone in PersonsListHere is included except entries whose Privilege is No or
                // UBP.
                if (!ShowEveryone) return _nwsDataObject.PersonsListAppointed;
                else return _nwsDataObject.PersonsListHere.Where(x => x.Privilege != Privilege.No && x.Privilege != Privilege.UBP).ToList();
            }
        }

        public SharedPerson SelectedSharedPerson
        {
            get { return _selectedSharedPerson; }
            set
            {
                if (_selectedSharedPerson != value)
                {
                    // Each dependent read-only property is re-raised, then a fresh working copy of
                    // the new person's access is loaded, which also clears UserAccessChanged.
                    _selectedSharedPerson = value;
                    RaisePropertyChanged("SelectedSharedPerson");
                    RaisePropertyChanged("IsSharedPersonSelected");
                    RaisePropertyChanged("IsMeSelected");
                    RaisePropertyChanged("SelectedSharedPersonName");
                    RaisePropertyChanged("DisplayLastConnectedDesktop");
                    RaisePropertyChanged("DisplayLastConnectedMobile");

                    SetSelectedUserAccess();
                }
            }
        }

        public string SelectedSharedPersonName
        {
            get
            {
                if (SelectedSharedPerson is null) return null;
                else return SelectedSharedPerson.FullNameReverse;
            }
        }

        /// <summary>
        /// Relative time since the selected person last connected from the desktop program; empty
        /// when nothing is selected.
        /// </summary>
        public string DisplayLastConnectedDesktop
        {
            get
            {
                if (SelectedSharedPerson == null) return "";
                return BuildDisplayLastConnected(SelectedSharedPerson.LastConnectedDesktop);
            }
        }

        /// <summary>
        /// Same as DisplayLastConnectedDesktop but for the mobile connection time.
        /// </summary>
        public string DisplayLastConnectedMobile
        {
            get
            {
                if (SelectedSharedPerson == null) return "";
                return BuildDisplayLastConnected(SelectedSharedPerson.LastConnectedMobile);
            }
        }

        public bool UserAccessChanged
        {
            get { return _userAccessChanged; }
            set
            {
                if (_userAccessChanged != value)
                {
                    _userAccessChanged = value;
                    RaisePropertyChanged("UserAccessChanged");
                }
            }
        }

        /// <summary>
        /// Plain auto-property with no change notification; the remove dialog can set it, and
        /// RemoveSharedPersonExecute reads it.
        /// </summary>
        public bool RemotelyDeleteData { get; set; }

        public bool IsFilterPersonSelected { get { return SelectedFilterPerson is not null; } }
        public bool IsSharedPersonSelected { get { return SelectedSharedPerson is not null; } }
        /// <summary>
        /// True when the selected shared person is the current user, matched by ID against
        /// Settings.SharedPersonID.
        /// </summary>
        public bool IsMeSelected { get { return SelectedSharedPerson is not null && SelectedSharedPerson.ID == _nwsDataObject.Settings.SharedPersonID; } }

        public int SelectedAutomaticBackupIndex
        {
            get => _selectedAutomaticBackupIndex;
            set
            {
                if (_selectedAutomaticBackupIndex != value)
                {
                    _selectedAutomaticBackupIndex = value;
                    RaisePropertyChanged("SelectedAutomaticBackupIndex");
                }
            }
        }

        public bool IsProcessing
        {
            get => _isProcessing;
            set
            {
                if (_isProcessing != value)
                {
                    _isProcessing = value;
                    RaisePropertyChanged("IsProcessing");
                }
            }
        }

        /// <summary>
        /// Computed from the working copy: true only when publisher records access is Edit and
        /// PublisherRecordsGroupID equals -1. It is re-raised whenever the copy is replaced or
        /// changes.
        /// </summary>
        public bool HasEditPublisherReportsAllGroups { get { return SelectedUserAccess is not null && SelectedUserAccess.PersonPublisherRecordsAccess == UI_Objects.Enums.ViewAccessTypes.Edit && SelectedUserAccess.PublisherRecordsGroupID == -1; } }

        #region Methods
        /// <summary>
        /// Returns an empty string for a missing value or one before a fixed cutoff date, otherwise
        /// a whole count of minutes, hours or days followed by the localized suffix.
        /// </summary>
        private string BuildDisplayLastConnected(DateTime? lastConnected)
        {
            if (!lastConnected.HasValue || lastConnected.Value < new DateTime(2025, 1, 1)) return "";

            // The elapsed time is taken against DateTime.UtcNow, so the stored value is compared
            // as a UTC time.
            var minutes = (DateTime.UtcNow - lastConnected.Value).TotalMinutes;

            // Up to 120 minutes shows minutes: 90.7 minutes gives "90" plus the minutes-ago text.
            if (minutes <= 120) // 0-2 hours
            {
                return ((int)minutes) + _nwsDataObject.ProgramUI.SPACECHAR + _nwsDataObject.ProgramUI.MinutesAgo;
            }
            else if (minutes <= 2880) // 2 hours to 2 days
            {
                // The cast applies before the division, so this is integer division that
                // truncates: 300.5 minutes gives 300 / 60 = 5 hours.
                return ((int)minutes / 60) + _nwsDataObject.ProgramUI.SPACECHAR + _nwsDataObject.ProgramUI.HoursAgo;
            }
            else // older than 2 days
            {
                // For 5000 minutes: 5000 / 60 = 83, then 83 / 24 = 3 days.
                return ((int)minutes / 60 / 24) + _nwsDataObject.ProgramUI.SPACECHAR + _nwsDataObject.ProgramUI.DaysAgo;
            }
        }

        //Note: have to serialize, deserialize and create new class, otherwise UserAccess is referenced and data not saved to json
        private void SetSelectedUserAccess()
        {
            // The flag and the role are reset before the new copy is assigned. If the role was not
            // already 0, the role setter calls ChangeRecommendedUserAccess against the copy that
            // was current until now.
            UserAccessChanged = false;
            SelectedRoleType = 0;

            if (SelectedSharedPerson is not null && SelectedSharedPerson.UserAccess is not null)
            {
                // The serialize and deserialize round trip yields an independent UserAccess, so
                // edits in the editor do not touch the stored person until a save.
                string serializedUserAccess = JsonConvert.SerializeObject(SelectedSharedPerson.UserAccess);
                SelectedUserAccess = !string.IsNullOrEmpty(serializedUserAccess) ? JsonConvert.DeserializeObject<UserAccess>(serializedUserAccess) : new UserAccess();
            }
            else SelectedUserAccess = new UserAccess();

            // Any property change on the new copy now marks UserAccessChanged, which enables Save
            // and Reset.
            SelectedUserAccess.PropertyChanged += _userAccessChangedEventHandler;
            RaisePropertyChanged("HasEditPublisherReportsAllGroups");
        }

        /// <summary>
        /// Roles.Normal leaves the working copy untouched; any other role overwrites it with that
        /// role's recommended settings and marks it changed.
        /// </summary>
        private void ChangeRecommendedUserAccess()
        {
            //gets recommended user access based on role
            if (SelectedUserAccess != null && SelectedRoleType != (int)Roles.Normal)
            {
                SelectedUserAccess.LoadRecommendedUserAccess((Roles)SelectedRoleType);

                // When the person being edited is the current user, sharing access is forced back
                // to Edit. Each command here requires that access, and saving one's own access
                // feeds it into UpdateUserAccess.
                if (SelectedSharedPerson.ID == _nwsDataObject.Settings.SharedPersonID) SelectedUserAccess.CongregationSharingAccess = ViewAccessTypes.Edit;

                UserAccessChanged = true;
            }
        }

        /// <summary>
        /// Handler attached to each working copy: any property change marks the copy as edited and
        /// refreshes the computed HasEditPublisherReportsAllGroups.
        /// </summary>
        private void UpdateUserAccessChanged(object sender, PropertyChangedEventArgs e)
        {
            UserAccessChanged = true;
            RaisePropertyChanged("HasEditPublisherReportsAllGroups");
        }

        #endregion

        #region Commands

        /// <summary>
        /// A new RelayCommand is built on each read of the property.
        /// </summary>
        public ICommand AddSharedPerson
        {
            get { return new RelayCommand(AddSharedPersonExecute, CanAddSharedPersonExecute); }
        }

        private bool CanAddSharedPersonExecute()
        {
            return _nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatuses.CongregationFileMissing && _nwsDataObject.UserAccess is not null && _nwsDataObject.UserAccess.CongregationSharingAccess == ViewAccessTypes.Edit;
        }

        private void AddSharedPersonExecute()
        {
            // Resets the dialog's list to the appointed persons before it opens.
            ShowEveryone = false;

            CongregationSharingAddSharedPersonView dialog = new()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            };
            bool? result = dialog.ShowDialog();
            if (result == true)
            {
                // The dialog binds to this instance, so the person picked there arrives through
                // SelectedFilterPerson; with nothing picked, a confirmed dialog adds nobody.
                if (SelectedFilterPerson is not null)
                {
                    // Each rejection shows an error dialog and returns without adding anything.
                    if (!HelperMethods.EmailAddressValid(SelectedFilterPerson.Email))
                    {
                        new CustomErrorSmallView(_nwsDataObject.ProgramUI.SharedPersonInvalidEmail, "")
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        }.ShowDialog();

                        return;
                    }

                    //check duplicate with same email or same userid
                    if (_nwsDataObject.SharedPersons.Any(x => x.ID == SelectedFilterPerson.PersonID || (!string.IsNullOrWhiteSpace(x.Email) && x.Email.Trim() == SelectedFilterPerson.Email.Trim())))
                    {
                        new CustomErrorSmallView(_nwsDataObject.ProgramUI.PersonAlreadyShared, "")
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        }.ShowDialog();
                        return;
                    }

                    // People whose Privilege is No can still be added, but only after an extra
                    // confirmation.
                    if (SelectedFilterPerson.Privilege == Privilege.No)
                    {
                        result = new CustomWarningSmallView(_nwsDataObject.ProgramUI.AreYouSure, _nwsDataObject.ProgramUI.CongregationSharingAppointedBrothers)
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        }.ShowDialog();

                        if (result != true) return;
                    }

                    var recommendedUserAccess = new UserAccess();
                    // Starting access is chosen by privilege: E gets the ServiceOverseerAssistant
                    // set, and any other privilege gets the PublisherRecords set.
                    recommendedUserAccess.LoadRecommendedUserAccess(SelectedFilterPerson.Privilege == Privilege.E ? Roles.ServiceOverseerAssistant : Roles.PublisherRecords);

                    // The email is stored lowercased and trimmed; the expiry is the local time
                    // plus DATA_EXPIRY_DAYS_ADD_SHARED_PERSON days, converted to UTC.
                    var newPerson = new SharedPerson()
                    {
                        ID = SelectedFilterPerson.PersonID,
                        Email = SelectedFilterPerson.Email.ToLower().Trim(),
                        ExpiryDate = DateTime.Now.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_ADD_SHARED_PERSON).ToUniversalTime(),
                        UserAccess = recommendedUserAccess,
                        FirstConnect = true,
                    };

                    // Selecting the new person first loads a working copy of its recommended
                    // access into the editor, before the person is handed to the data object.
                    SelectedSharedPerson = newPerson;
                    _nwsDataObject.AddSharedPerson(SelectedSharedPerson, false);
                }
            }
        }

        public ICommand BackupSharedPersons
        {
            get { return new RelayCommand(BackupSharedPersonsExecuteAsync, CanBackupSharedPersonsExecute); }
        }

        private bool CanBackupSharedPersonsExecute()
        {
            return _nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatuses.CongregationFileMissing && _nwsDataObject.UserAccess is not null && _nwsDataObject.UserAccess.CongregationSharingAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Runs synchronously despite its name: it picks a target file, writes an encrypted
        /// shared-persons file to the temp folder, then packs it into a password-protected zip at
        /// the chosen path.
        /// </summary>
        private void BackupSharedPersonsExecuteAsync()
        {
            // The suggested name joins an invariant-culture yyyy-MM-dd date, the congregation
            // name, a fixed label and the program version with the dots removed from the major
            // part. A null congregation leaves the name part empty.
            SaveFileDialog saveFileDialog = new()
            {
                FileName =
                DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
                + " " + _nwsDataObject?.Congregation?.Name
                + " Shared Persons Backup " + ProgramConstants.MAJOR_VERSION.Replace(".", "") + "-" + ProgramConstants.MINOR_VERSION,
                DefaultExt = ".NWSchedulerBackup",
                Filter = "New World Scheduler Backup (.NWSchedulerBackup)|*.NWSchedulerBackup",
            };

            if (saveFileDialog.ShowDialog() == true)
            {
                try
                {
                    FileWriter fileWriter = new(_nwsDataObject);
                    // Clearing the temp folder first ensures the zip only picks up the file
                    // written below.
                    fileWriter.ClearTempFolder(true);

                    //save shared persons
                    var tempSharedPersonsFile = ProgramConstants.TEMP_FOLDER + ProgramConstants.SHARED_PERSONS_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
                    // The whole SharedPersons list is serialized to JSON and then encrypted with
                    // DATA_KEY and the "localData" string before it touches disk.
                    var json = EncryptionHelper.EncryptV2Argon2idGcm(JsonConvert.SerializeObject(_nwsDataObject.SharedPersons), _nwsDataObject.Config.DATA_KEY, "localData");
                    File.WriteAllText(tempSharedPersonsFile, json);

                    using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
                    {
                        // The zip password is the SHA-256 hash string of ZIP_KEY. The file restore
                        // derives the same password, so both sides must keep this derivation in
                        // step.
                        zip.Password = EncryptionHelper.GetStringSha256Hash(_nwsDataObject.Config.ZIP_KEY);
                        zip.Encryption = Ionic.Zip.EncryptionAlgorithm.WinZipAes256;
                        // Stored at the zip root so that extracting into the temp folder puts the
                        // file where the restores look for it.
                        zip.AddFile(tempSharedPersonsFile, "/");

                        zip.Save(saveFileDialog.FileName);
                    }

                    new CustomMessageInformationSmallView(_nwsDataObject.ProgramUI.BackupSuccessful)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    }.ShowDialog();
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.Invoke(delegate
                    {
                        new CustomErrorSmallView(_nwsDataObject.ProgramUI.BackupFailed, "")
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        }.ShowDialog();

                        new CustomErrorCrashView(ex.ToString())
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        }.ShowDialog();
                    });
                }
            }
        }

        public ICommand RestoreSharedPersons
        {
            get { return new RelayCommand(RestoreSharedPersonsExecuteAsync, CanRestoreSharedPersonsExecute); }
        }

        private bool CanRestoreSharedPersonsExecute()
        {
            return _nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatuses.CongregationFileMissing && _nwsDataObject.UserAccess is not null && _nwsDataObject.UserAccess.CongregationSharingAccess == ViewAccessTypes.Edit;
        }

        /// <summary>
        /// Only asks for a strong confirmation, because a restore affects every shared person, and
        /// then opens the restore view on this same instance, where anything it binds resolves.
        /// </summary>
        private void RestoreSharedPersonsExecuteAsync()
        {
            bool? res = new CustomWarningSmallView(_nwsDataObject.ProgramUI.WarningAffectAllSharedPersons, _nwsDataObject.ProgramUI.AreYouAbsolutelySure)
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();
            if (res == true)
            {
                CongregationSharingRestoreSharedPersonsView dialog = new()
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                };
                dialog.ShowDialog();
            }
        }

        public ICommand RestoreSharedPersonsFromAutomaticBackup
        {
            get { return new RelayCommand(RestoreSharedPersonsFromAutomaticBackupExecuteAsync, CanRestoreSharedPersonsFromAutomaticBackupExecute); }
        }

        private bool CanRestoreSharedPersonsFromAutomaticBackupExecute()
        {
            return _nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatuses.CongregationFileMissing && _nwsDataObject.UserAccess is not null && _nwsDataObject.UserAccess.CongregationSharingAccess == ViewAccessTypes.Edit;
        }

        private void RestoreSharedPersonsFromAutomaticBackupExecuteAsync()
        {
            // The returned task is not awaited, so this command returns while the restore is still
            // running.
            ProcessRestoreSharedPersonsFromAutomaticBackupAsync();
        }

        private async Task ProcessRestoreSharedPersonsFromAutomaticBackupAsync()
        {
            // Automatic backups are loaded before the dialog opens, so the selection view can list
            // them and write the chosen position into SelectedAutomaticBackupIndex.
            _nwsDataObject.LoadAutomaticBackups();

            bool? result = new BackupRestoreSelectAutomaticBackupView()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();

            if (result == true)
            {
                // ElementAtOrDefault returns null for an index of -1 or one past the end, so an
                // unset or stale selection skips the restore without an error.
                if (_nwsDataObject.AutomaticBackups.ElementAtOrDefault(SelectedAutomaticBackupIndex) != null)
                {
                    IsProcessing = true;
                    try
                    {

                    //unzip file
                    await Task.Run(() => _nwsDataObject.FileReader.ExtractBackupFile(_nwsDataObject.AutomaticBackups.ElementAtOrDefault(SelectedAutomaticBackupIndex).FilePath, true));

                    var file = ProgramConstants.SHARED_PERSONS_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
                    if (File.Exists(ProgramConstants.TEMP_FOLDER + file))
                    {
                        // Only the current-format shared-persons file is checked for here. Every
                        // loaded entry except one whose email matches Settings.Email exactly is
                        // passed to AddSharedPerson.
                        var sharedPersons = _nwsDataObject.FileReader.LoadSharedPersons(ProgramConstants.TEMP_FOLDER + file);
                        if (sharedPersons.Count > 0)
                        {
                            foreach (var sharedPerson in sharedPersons.Where(x => x.Email != _nwsDataObject.Settings.Email))
                            {
                                _nwsDataObject.AddSharedPerson(sharedPerson, false);
                            }
                        }
                        else
                        {
                            // Dialogs are shown through the application dispatcher so they open on
                            // the UI thread and block until dismissed.
                            Application.Current.Dispatcher.Invoke(delegate
                            {
                                new CustomErrorSmallView("No Shared Persons found in this Automatic Backup", "")
                                {
                                    Owner = Application.Current.MainWindow,
                                    DataContext = this
                                }.ShowDialog();
                            });
                        }
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(delegate
                        {
                            new CustomErrorSmallView("No Shared Persons found in this Automatic Backup", "")
                            {
                                Owner = Application.Current.MainWindow,
                                DataContext = this
                            }.ShowDialog();
                        });
                    }
                    }
                    catch (Exception ex)
                    {
                        ShowRestoreFailure("RestoreSharedPersonsFromAutomaticBackup", ex);
                    }

                    // Reached after both success and a caught failure, so the busy indicator is
                    // always cleared once a backup was found.
                    IsProcessing = false;
                }
            }
        }

        public ICommand RestoreSharedPersonsFromFile
        {
            get { return new RelayCommand(RestoreSharedPersonsFromFileExecuteAsync, CanRestoreSharedPersonsFromFileExecute); }
        }

        private bool CanRestoreSharedPersonsFromFileExecute()
        {
            return _nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatuses.CongregationFileMissing && _nwsDataObject.UserAccess is not null && _nwsDataObject.UserAccess.CongregationSharingAccess == ViewAccessTypes.Edit;
        }

        private void RestoreSharedPersonsFromFileExecuteAsync()
        {
            ProcessRestoreSharedPersonsFromFile();
        }

        /// <summary>
        /// The selected archive is extracted into the cleared temp folder. The current-format file
        /// is loaded in preference to the older SharedPersonsBackup.json name, and the loaded
        /// persons are added.
        /// </summary>
        private async Task ProcessRestoreSharedPersonsFromFile()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog()
            {
                Filter = "New World Scheduler Backup|*.NWSchedulerBackup;*.zip"
            };

            if (openFileDialog.ShowDialog() == true)
            {
                IsProcessing = true;

                FileWriter fileWriter = new(_nwsDataObject);
                // The temp folder is emptied first so leftovers from an earlier extraction can't
                // be mistaken for this archive's contents.
                await Task.Run(() => fileWriter.ClearTempFolder(true));

                try
                {
                    using Ionic.Zip.ZipFile zip = Ionic.Zip.ZipFile.Read(openFileDialog.FileName);
                    zip.Password = EncryptionHelper.GetStringSha256Hash(_nwsDataObject.Config.ZIP_KEY);
                    // Existing files are overwritten silently, so a file of the same name already
                    // in the temp folder is replaced.
                    await Task.Run(() => zip.ExtractAll(ProgramConstants.TEMP_FOLDER, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently));

                    var v72json = "SharedPersonsBackup.json";
                    var v75json = ProgramConstants.SHARED_PERSONS_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;

                    //establish full path to load file or show error if it doesn't exist
                    var fileToRead = "";

                    // Order matters: when both names are present, the current-format file wins.
                    if (File.Exists(ProgramConstants.TEMP_FOLDER + v75json))
                    {
                        fileToRead = ProgramConstants.TEMP_FOLDER + v75json;
                    }
                    else if (File.Exists(ProgramConstants.TEMP_FOLDER + v72json))
                    {
                        fileToRead = ProgramConstants.TEMP_FOLDER + v72json;
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(delegate
                        {
                            new CustomErrorSmallView(_nwsDataObject.ProgramUI.FileNotValidSharedPersonsBackup, "")
                            {
                                Owner = Application.Current.MainWindow,
                                DataContext = this
                            }.ShowDialog();
                        });

                        // The early return skips the reset at the end of the method, so the busy
                        // flag is cleared here.
                        IsProcessing = false;
                        return;
                    }

                    var sharedPersons = _nwsDataObject.FileReader.LoadSharedPersons(fileToRead);
                    if (sharedPersons.Count > 0)
                    {
                        // Same filtering as the automatic restore: the entry whose email matches
                        // the current user's Settings.Email is skipped.
                        foreach (var sharedPerson in sharedPersons.Where(x => x.Email != _nwsDataObject.Settings.Email))
                        {
                            _nwsDataObject.AddSharedPerson(sharedPerson, false);
                        }
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(delegate
                        {
                            new CustomErrorSmallView("No Shared Persons found in Backup file", "")
                            {
                                Owner = Application.Current.MainWindow,
                                DataContext = this
                            }.ShowDialog();
                        });
                    }

                }
                catch (Exception ex)
                {
                    // A wrong password, a corrupt archive or unreadable contents all land here and
                    // are reported as an invalid backup.
                    ShowRestoreFailure("RestoreSharedPersons", ex);
                }

                IsProcessing = false;
            }
        }

        // A backup that can't be read: the not-valid message, then the error with the restore that
        // met it.
        private void ShowRestoreFailure(string restoreName, Exception ex)
        {
            // Both dialogs run inside a single dispatcher call, so the crash details appear only
            // after the first message is dismissed.
            Application.Current.Dispatcher.Invoke(delegate
            {
                new CustomErrorSmallView(_nwsDataObject.ProgramUI.FileNotValidSharedPersonsBackup, "")
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog();

                // The restore name is placed before the exception text so that the two restore
                // paths can be told apart in the report.
                new CustomErrorCrashView("Error " + restoreName + "() - " + ex.ToString())
                {
                    Owner = Application.Current.MainWindow,
                    DataContext = this
                }.ShowDialog();
            });
        }

        public ICommand SaveUserAccess
        {
            get { return new RelayCommand(SaveUserAccessExecute, CanSaveUserAccessExecute); }
        }

        private bool CanSaveUserAccessExecute()
        {
            // Save needs pending edits on a selected person whose RemotelyDeleteData is not set,
            // plus Edit sharing access and a loaded congregation file.
            return UserAccessChanged && SelectedSharedPerson is not null
                && !SelectedSharedPerson.RemotelyDeleteData
                && _nwsDataObject.UserAccess.CongregationSharingAccess == ViewAccessTypes.Edit
                && _nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatuses.CongregationFileMissing;
        }

        private void SaveUserAccessExecute()
        {
            bool? result = new CustomAreYouSure()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();
            if (result == true)
            {
                if (SelectedSharedPerson is not null)
                {
                    // Cleared before the copy is taken so that Save and Reset disable as soon as
                    // the stored data matches the editor.
                    UserAccessChanged = false;

                    // The stored person gets its own copy, so later edits in the editor stay
                    // detached until the next save.
                    SelectedSharedPerson.UserAccess = JsonConvert.DeserializeObject<UserAccess>(JsonConvert.SerializeObject(SelectedUserAccess));
                    _nwsDataObject.UpdateSharedPerson(SelectedSharedPerson);

                    // When the saved person is the current user, the new access is also handed to
                    // UpdateUserAccess, so the program's own UserAccess follows the save.
                    if (SelectedSharedPerson != null && SelectedSharedPerson.ID == _nwsDataObject.Settings.SharedPersonID)
                    {
                        _nwsDataObject.UpdateUserAccess(SelectedSharedPerson.UserAccess);
                    }

                    new CustomMessageInformationSmallView(_nwsDataObject.ProgramUI.SavedSuccessfully)
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    }.ShowDialog();
                }
                else
                {
                    new CustomErrorSmallView("User Access save error. Please try again.", "")
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    }.ShowDialog();
                }
            }
        }

        public ICommand ResetUserAccess
        {
            get { return new RelayCommand(ResetUserAccessExecute, CanResetUserAccessExecute); }
        }

        /// <summary>
        /// Same conditions as CanSaveUserAccessExecute, checked in a different order.
        /// </summary>
        private bool CanResetUserAccessExecute()
        {
            return UserAccessChanged && _nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatuses.CongregationFileMissing && SelectedSharedPerson is not null
                && !SelectedSharedPerson.RemotelyDeleteData
                && _nwsDataObject.UserAccess.CongregationSharingAccess == ViewAccessTypes.Edit;
        }

        private void ResetUserAccessExecute()
        {
            bool? result = new CustomAreYouSure()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();

            if (result == true)
            {
                // Reloading the working copy from the stored person throws away all unsaved edits
                // and clears UserAccessChanged.
                SetSelectedUserAccess();
            }
        }

        public ICommand RemoveSharedPerson
        {
            get { return new RelayCommand(RemoveSharedPersonExecute, CanRemoveSharedPersonExecute); }
        }

        private bool CanRemoveSharedPersonExecute()
        {
            // Besides the common checks, a person must be selected and must not be the current
            // user, so no one can remove their own entry.
            return _nwsDataObject.RegistrationProcessor.ProgramStatus != ProgramStatuses.CongregationFileMissing && _nwsDataObject.UserAccess is not null && _nwsDataObject.UserAccess.CongregationSharingAccess == ViewAccessTypes.Edit && SelectedSharedPerson is not null && SelectedSharedPerson.ID != _nwsDataObject.Settings.SharedPersonID;
        }

        private void RemoveSharedPersonExecute()
        {
            // The ID is captured before the dialog opens, and the removal uses this captured
            // value.
            int tempID = SelectedSharedPerson.ID;
            bool? result = new CongregationSharingRemovePersonView()
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();
            if (result == true)
            {
                // RemotelyDeleteData is read after the dialog closes, so whatever the dialog set
                // on it is passed along with the removal.
                _nwsDataObject.RemoveSharedPerson(tempID, RemotelyDeleteData);
            }
        }
        #endregion
    }
}
