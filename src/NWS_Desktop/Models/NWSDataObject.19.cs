using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using MicroMvvm;
using System.Windows;
using NWS_Desktop.DataConnection;
using System.Collections.ObjectModel;

namespace NWS_Desktop.Models
{
    public partial class NWSDataObject : ObservableObject
    {
        public int FieldServiceLocationsNextID()
        {
            // This tries up to 1000 random seven-digit IDs that are not already in
            // FieldServiceLocations.
            for (int iteration = 0; iteration < 1000; iteration++)
            {
                int id = Random.Next(1000000, 9999999);

                if (!FieldServiceLocations.Any(x => x.ID == id))
                {
                    return id;
                }
            }

            // Once the attempts run out, an ID is returned without checking it against existing
            // entries.
            return Random.Next(1000000, 9999999);
        }
        
        /// <summary>
        /// Only entries that are not deleted are searched. An unknown or deleted ID returns an
        /// empty string.
        /// </summary>
        public string GetLocationName(int locationID, bool includeAddress)
        {
            FieldServiceLocation location = FieldServiceLocationsList.FirstOrDefault(x => x.ID == locationID);

            if (location != null)
            {
                // The address goes on a second line, and only when it is not empty.
                if (includeAddress && location.Address != "")
                {
                    return location.Name + Environment.NewLine + location.Address;
                }

                return location.Name;
            }

            return "";
        }

        #region Field Service Meetings

        public ObservableCollection<FieldServiceMeeting> FieldServiceMeetings
        {
            get { return _fieldServiceMeetings; }
            set
            {
                if (_fieldServiceMeetings != value)
                {
                    _fieldServiceMeetings = value;

                    RaisePropertyChanged("FieldServiceMeetings");
                }
            }
        }

        /// <summary>
        /// A new filtered list is built on every read, so callers get a snapshot that never
        /// includes deleted items.
        /// </summary>
        public List<FieldServiceMeeting> FieldServiceMeetingsList => FieldServiceMeetings.Where(x => !x.Deleted).ToList();

        public (bool IsSuccess, string ErrorMessage) LoadFieldServiceMeetings(bool restoreFromBackup)
        {
            try
            {
                // Expired entries are dropped at load time. They are logged and never added to the
                // collection.
                foreach (FieldServiceMeeting fieldServiceMeeting in FileReader.LoadFieldServiceMeetings(ProgramConstants.MY_DATA_FOLDER, restoreFromBackup))
                {
                    if (CongregationSharingHelpers.HasDataExpired(fieldServiceMeeting.ExpiryDate))
                    {
                        LogWriter.WriteExpiredDataLog(this, fieldServiceMeeting);

                        // Setting the save flag makes the next save rewrite the file without the
                        // expired entries.
                        _savingFieldServiceMeetings = true;
                        StartResetSaveTimer();
                    }
                    else
                    {
                        fieldServiceMeeting.PropertyChanged += _fieldServiceMeetingChangedEventHandler;
                        // Loaded items are added on the UI thread. The handler is attached first,
                        // so later edits are tracked.
                        App.Current.Dispatcher.Invoke(() => { FieldServiceMeetings.Add(fieldServiceMeeting); });
                    }
                }

                // Both names are raised because the filtered list is derived from the collection
                // and has no notification of its own.
                RaisePropertyChanged("FieldServiceMeetings");
                RaisePropertyChanged("FieldServiceMeetingsList");

                return (true, "");
            }
            catch (Exception ex)
            {
                // The full exception text is returned. Items added before the failure stay in the
                // collection.
                return (false, "LoadFieldServiceMeetings Error: " + ex);
            }
        }

        public void AddUpdateFieldServiceMeeting(FieldServiceMeeting fieldServiceMeeting, bool fromSharing)
        {
            // The handler is attached before the item goes into the collection, so later property
            // edits on it are stamped and saved.
            fieldServiceMeeting.PropertyChanged += _fieldServiceMeetingChangedEventHandler;

            // ObservableCollection is bound to WPF views, so it is changed on the UI thread
            // through the dispatcher. Invoke blocks until the change is done, so the code after it
            // sees the updated collection.
            Application.Current.Dispatcher.Invoke(delegate
            {
                // An item with an existing ID replaces the old one at the same index. Any other
                // item is appended. IDs are therefore unique within the collection, deleted
                // entries included.
                FieldServiceMeeting dataToUpdate = FieldServiceMeetings.FirstOrDefault(x => x.ID == fieldServiceMeeting.ID);
                int index = dataToUpdate != null ? FieldServiceMeetings.IndexOf(dataToUpdate) : -1;
                if (index != -1)
                {
                    FieldServiceMeetings[index] = fieldServiceMeeting;
                }
                else
                {
                    FieldServiceMeetings.Add(fieldServiceMeeting);
                }
            });

            // Items that arrive from sharing keep the timestamp they came with. Only local edits
            // are restamped, trigger a send, flag the app, and rebuild assignments. This stops
            // shared data from being echoed back out.
            if (!fromSharing)
            {
                // The collection timestamp and the item timestamp get the same value, so the item
                // reads as the newest change in its collection.
                DataTimestamps.FieldServiceMeetingsTimestamp = HelperMethods.GetTimestampUtcNow;
                fieldServiceMeeting.Timestamp = DataTimestamps.FieldServiceMeetingsTimestamp;

                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }

                if (CongregationApp.AppEnabled && CongregationApp.AppShowFieldServiceSchedule)
                {
                    // The app window runs from six days before now up to
                    // MONTHS_TO_SEND_FIELD_SERVICE_SCHEDULE months ahead. Both ends are inclusive.
                    // Example: if now is Wednesday the 10th, a meeting on Thursday the 4th
                    // qualifies and flags the week starting Monday the 1st. A meeting on Wednesday
                    // the 3rd is too old and is not flagged.
                    if (fieldServiceMeeting.DateAndTime >= DateTime.Now.AddDays(-6))
                    {
                        if (fieldServiceMeeting.DateAndTime <= DateTime.Now.AddMonths(ProgramConstants.MONTHS_TO_SEND_FIELD_SERVICE_SCHEDULE))
                        {
                            // Schedules are kept one per week, keyed by the Monday date. Every
                            // meeting in the same week shares one schedule entry.
                            DateTime mondayDate = HelperMethods.GetMondayOfWeek(fieldServiceMeeting.DateAndTime);

                            FieldServiceSchedule schedule = FieldServiceSchedules.FirstOrDefault(x => x.Date.Date == mondayDate.Date);

                            // A schedule entry is created on demand the first time any meeting in
                            // that week changes.
                            if (schedule == null)
                            {
                                schedule = new FieldServiceSchedule { Date = mondayDate };
                                FieldServiceSchedules.Add(schedule);
                            }

                            // Both fields are set together, so the week is sent again and records
                            // when it was flagged.
                            schedule.SendToApp = true;
                            schedule.SendToAppDate = DateTime.Now;
                        }
                    }
                }

                // The meeting's assignments are rebuilt rather than edited. Every field service
                // assignment on the same calendar day with this meeting's ID is removed, then new
                // ones are added from the current conductor and custom person. A changed conductor
                // therefore replaces the old assignment instead of adding a second one.
                foreach (Assignment assignmentToDelete in AssignmentsList.Where(x =>
                {
                    if (HelperMethods.IsAssignmentFieldService(x.Type))
                    {
                        // Matching uses the date part only. An assignment whose date differs from
                        // the meeting's day is left in place, even if it carries this meeting's
                        // ID.
                        if (x.Date.Date == fieldServiceMeeting.DateAndTime.Date)
                        {
                            return x.FieldServiceMeetingID == fieldServiceMeeting.ID;
                        }
                    }

                    return false;
                }).ToList())
                {
                    DeleteAssignment(assignmentToDelete.ID);
                }

                // An ID of 0 means no conductor is set, so no assignment is created.
                if (fieldServiceMeeting.ConductorID != 0)
                {
                    // Each rebuilt assignment gets a fresh ID, and false is passed as fromSharing,
                    // so the assignment is stamped locally like any local edit.
                    AddUpdateAssignment(new Assignment
                    {
                        ID = AssignmentNextID(),
                        Date = fieldServiceMeeting.DateAndTime,
                        UserID = fieldServiceMeeting.ConductorID,
                        Type = AssignmentTypes.FieldServiceConductor,
                        FieldServiceMeetingID = fieldServiceMeeting.ID
                    }, false);
                }

                // An ID of 0 means no custom assignment person is set.
                if (fieldServiceMeeting.CustomAssignmentPersonID != 0)
                {
                    AddUpdateAssignment(new Assignment
                    {
                        ID = AssignmentNextID(),
                        Date = fieldServiceMeeting.DateAndTime,
                        UserID = fieldServiceMeeting.CustomAssignmentPersonID,
                        Type = AssignmentTypes.CustomFieldService,
                        FieldServiceMeetingID = fieldServiceMeeting.ID
                    }, false);
                }
            }
            
            // The save flag and timer are set even for shared items, so incoming data is also
            // written to disk.
            _savingFieldServiceMeetings = true;
            StartResetSaveTimer();
            LogWriter.WriteAddUpdateDeleteDataLog(this, fieldServiceMeeting, fieldServiceMeeting.Deleted, fromSharing, false);
            
            RaisePropertyChanged("FieldServiceMeetings");
            RaisePropertyChanged("FieldServiceMeetingsList");
        }

        /// <summary>
        /// This runs for every property change on a loaded or added meeting. It repeats the
        /// local-edit work of AddUpdateFieldServiceMeeting: restamp, share, flag the app week,
        /// rebuild assignments, and save.
        /// </summary>
        private void FieldServiceMeetingChanged(object sender, PropertyChangedEventArgs e)
        {
            FieldServiceMeeting fieldServiceMeeting = (FieldServiceMeeting)sender;

            DataTimestamps.FieldServiceMeetingsTimestamp = HelperMethods.GetTimestampUtcNow;
            fieldServiceMeeting.Timestamp = DataTimestamps.FieldServiceMeetingsTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                StartSendSharedDataTimer();
            }
            
            if (CongregationApp.AppEnabled && CongregationApp.AppShowFieldServiceSchedule)
            {
                if (fieldServiceMeeting.DateAndTime >= DateTime.Now.AddDays(-6))
                {
                    // A change to the meeting's SendToAppDate property is excluded from flagging
                    // its week. Every other property change, including Timestamp, still marks the
                    // week for sending.
                    if (fieldServiceMeeting.DateAndTime <= DateTime.Now.AddMonths(ProgramConstants.MONTHS_TO_SEND_FIELD_SERVICE_SCHEDULE) && e.PropertyName != "SendToAppDate")
                    {
                        DateTime mondayDate = HelperMethods.GetMondayOfWeek(fieldServiceMeeting.DateAndTime);

                        FieldServiceSchedule schedule = FieldServiceSchedules.FirstOrDefault(x => x.Date.Date == mondayDate.Date);

                        if (schedule == null)
                        {
                            schedule = new FieldServiceSchedule { Date = mondayDate };
                            FieldServiceSchedules.Add(schedule);
                        }

                        schedule.SendToApp = true;
                        schedule.SendToAppDate = DateTime.Now;
                    }
                }
            }

            foreach (Assignment assignmentToDelete in AssignmentsList.Where(x =>
            {
                if (HelperMethods.IsAssignmentFieldService(x.Type))
                {
                    if (x.Date.Date == fieldServiceMeeting.DateAndTime.Date)
                    {
                        return x.FieldServiceMeetingID == fieldServiceMeeting.ID;
                    }
                }

                return false;
            }).ToList())
            {
                DeleteAssignment(assignmentToDelete.ID);
            }

            if (fieldServiceMeeting.ConductorID != 0)
            {
                AddUpdateAssignment(new Assignment
                {
                    ID = AssignmentNextID(),
                    Date = fieldServiceMeeting.DateAndTime,
                    UserID = fieldServiceMeeting.ConductorID,
                    Type = AssignmentTypes.FieldServiceConductor,
                    FieldServiceMeetingID = fieldServiceMeeting.ID
                }, false);
            }

            if (fieldServiceMeeting.CustomAssignmentPersonID != 0)
            {
                AddUpdateAssignment(new Assignment
                {
                    ID = AssignmentNextID(),
                    Date = fieldServiceMeeting.DateAndTime,
                    UserID = fieldServiceMeeting.CustomAssignmentPersonID,
                    Type = AssignmentTypes.CustomFieldService,
                    FieldServiceMeetingID = fieldServiceMeeting.ID
                }, false);
            }

            _savingFieldServiceMeetings = true;
            StartResetSaveTimer();
            
            // This marks field service meetings as touched for the diagnostics report.
            DiagnosticsReport.FieldServiceMeeting = true;
        }

        public void DeleteFieldServiceMeeting(int id)
        {
            FieldServiceMeeting fieldServiceMeeting = FieldServiceMeetings.FirstOrDefault(x => x.ID == id);

            if (fieldServiceMeeting != null)
            {
                // A single timestamp is taken once, so the collection stamp and the item's
                // deletion stamp match exactly.
                long deletedUTC = HelperMethods.GetTimestampUtcNow;
                DataTimestamps.FieldServiceMeetingsTimestamp = deletedUTC;

                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }

                // Assignments are removed before the meeting is marked deleted, while its date and
                // ID are still read from the live entry.
                foreach (Assignment assignmentToDelete in AssignmentsList.Where(x =>
                {
                    if (HelperMethods.IsAssignmentFieldService(x.Type))
                    {
                        if (x.Date.Date == fieldServiceMeeting.DateAndTime.Date)
                        {
                            return x.FieldServiceMeetingID == fieldServiceMeeting.ID;
                        }
                    }

                    return false;
                }).ToList())
                {
                    DeleteAssignment(assignmentToDelete.ID);
                }

                if (CongregationApp.AppEnabled && CongregationApp.AppShowFieldServiceSchedule)
                {
                    if (fieldServiceMeeting.DateAndTime >= DateTime.Now.AddDays(-6))
                    {
                        if (fieldServiceMeeting.DateAndTime <= DateTime.Now.AddMonths(ProgramConstants.MONTHS_TO_SEND_FIELD_SERVICE_SCHEDULE))
                        {
                            DateTime mondayDate = HelperMethods.GetMondayOfWeek(fieldServiceMeeting.DateAndTime);

                            FieldServiceSchedule schedule = FieldServiceSchedules.FirstOrDefault(x => x.Date.Date == mondayDate.Date);

                            if (schedule == null)
                            {
                                schedule = new FieldServiceSchedule { Date = mondayDate };
                                FieldServiceSchedules.Add(schedule);
                            }

                            schedule.SendToApp = true;
                            schedule.SendToAppDate = DateTime.Now;
                        }
                    }
                }

                // The log is written before Delete, so it records the item as it was when it was
                // removed.
                LogWriter.WriteAddUpdateDeleteDataLog(this, fieldServiceMeeting, true, false, false);

                // This is a soft delete. The entry stays in FieldServiceMeetings with Deleted set,
                // so the deletion can be shared. It drops out of FieldServiceMeetingsList.
                fieldServiceMeeting.Delete(deletedUTC);
                
                _savingFieldServiceMeetings = true;
                StartResetSaveTimer();

                RaisePropertyChanged("FieldServiceMeetings");
                RaisePropertyChanged("FieldServiceMeetingsList");
            }
        }

        /// <summary>
        /// All items get the same new stamp, so the whole collection counts as changed at once.
        /// </summary>
        public void UpdateAllFieldServiceMeetingsTimestamp()
        {
            DataTimestamps.FieldServiceMeetingsTimestamp = HelperMethods.GetTimestampUtcNow;

            // A snapshot is iterated, so handlers raised by setting Timestamp cannot change the
            // collection being looped over.
            foreach (FieldServiceMeeting fieldServiceMeeting in FieldServiceMeetings.ToList())
            {
                fieldServiceMeeting.Timestamp = DataTimestamps.FieldServiceMeetingsTimestamp;
            }
        }

        public void ClearAllFieldServiceMeetings(bool pullData = false)
        {
            FieldServiceMeetings.Clear();
            if (pullData)
            {
                // -1 marks the collection for a pull from shared data. 0 is a plain empty state.
                // Both clear the items first.
                DataTimestamps.FieldServiceMeetingsTimestamp = -1;
            }
            else
            {
                DataTimestamps.FieldServiceMeetingsTimestamp = 0;
            }
            _savingFieldServiceMeetings = true;
            StartResetSaveTimer();
        }

        public void ClearAllFieldService(bool pullData = false)
        {
            // Meetings are cleared first, then templates, using the same pullData setting for
            // both.
            ClearAllFieldServiceMeetings(pullData);
            ClearAllFieldServiceTemplates(pullData);
        }

        public int FieldServiceMeetingsNextID()
        {
            // IDs are seven digits, from 1000000 to 9999998, because the upper bound of
            // Random.Next is exclusive. Deleted entries are still in FieldServiceMeetings, so
            // their IDs are not handed out again.
            for (int iteration = 0; iteration < 10000; iteration++)
            {
                int id = Random.Next(1000000, 9999999);

                if (!FieldServiceMeetings.Any(x => x.ID == id))
                {
                    return id;
                }
            }

            return Random.Next(1000000, 9999999);
        }

        #endregion

        #region Field Service Templates

        public ObservableCollection<FieldServiceTemplate> FieldServiceTemplates {
            get{ return _fieldServiceTemplates; }
            set
            {
                if (_fieldServiceTemplates != value)
                {
                    _fieldServiceTemplates = value;

                    RaisePropertyChanged("FieldServiceTemplates");
                }
            }
        }

        public List<FieldServiceTemplate> FieldServiceTemplatesList => FieldServiceTemplates.Where(x => !x.Deleted).ToList();

        public (bool IsSuccess, string ErrorMessage) LoadFieldServiceTemplates(bool restoreFromBackup)
        {
            try
            {
                // Templates follow the same load rule as meetings. Expired entries are logged,
                // left out, and removed from disk by the next save.
                foreach (FieldServiceTemplate fieldServiceTemplate in FileReader.LoadFieldServiceTemplates(ProgramConstants.MY_DATA_FOLDER, restoreFromBackup))
                {
                    if (CongregationSharingHelpers.HasDataExpired(fieldServiceTemplate.ExpiryDate))
                    {
                        LogWriter.WriteExpiredDataLog(this, fieldServiceTemplate);

                        _savingFieldServiceTemplates = true;
                        StartResetSaveTimer();
                    }
                    else
                    {
                        fieldServiceTemplate.PropertyChanged += _fieldServiceTemplateChangedEventHandler;
                        App.Current.Dispatcher.Invoke(() => { FieldServiceTemplates.Add(fieldServiceTemplate); });
                    }
                }

                RaisePropertyChanged("FieldServiceTemplates");
                RaisePropertyChanged("FieldServiceTemplatesList");

                return (true, "");
            }
            catch (Exception ex)
            {
                return (false, "LoadFieldServiceTemplates Error: " + ex);
            }
        }

        public void AddUpdateFieldServiceTemplate(FieldServiceTemplate fieldServiceTemplate, bool fromSharing)
        {
            fieldServiceTemplate.PropertyChanged += _fieldServiceTemplateChangedEventHandler;

            Application.Current.Dispatcher.Invoke(delegate
            {
                FieldServiceTemplate dataToUpdate = FieldServiceTemplates.FirstOrDefault(x => x.ID == fieldServiceTemplate.ID);
                int index = dataToUpdate != null ? FieldServiceTemplates.IndexOf(dataToUpdate) : -1;
                if (index != -1)
                {
                    FieldServiceTemplates[index] = fieldServiceTemplate;
                }
                else
                {
                    FieldServiceTemplates.Add(fieldServiceTemplate);
                }
            });

            // Templates have no app schedule or assignments. Only the stamp and the share trigger
            // depend on fromSharing.
            if (!fromSharing)
            {
                DataTimestamps.FieldServiceTemplatesTimestamp = HelperMethods.GetTimestampUtcNow;
                fieldServiceTemplate.Timestamp = DataTimestamps.FieldServiceTemplatesTimestamp;

                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }
            }

            _savingFieldServiceTemplates = true;
            StartResetSaveTimer();
            LogWriter.WriteAddUpdateDeleteDataLog(this, fieldServiceTemplate, fieldServiceTemplate.Deleted, fromSharing, false);

            RaisePropertyChanged("FieldServiceTemplates");
            RaisePropertyChanged("FieldServiceTemplatesList");
        }

        private void FieldServiceTemplateChanged(object sender, PropertyChangedEventArgs e)
        {
            FieldServiceTemplate fieldServiceTemplate = (FieldServiceTemplate)sender;

            DataTimestamps.FieldServiceTemplatesTimestamp = HelperMethods.GetTimestampUtcNow;
            fieldServiceTemplate.Timestamp = DataTimestamps.FieldServiceTemplatesTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                StartSendSharedDataTimer();
            }

            _savingFieldServiceTemplates = true;
            StartResetSaveTimer();
        }

        public void DeleteFieldServiceTemplate(int id)
        {
            FieldServiceTemplate fieldServiceTemplate = FieldServiceTemplates.FirstOrDefault(x => x.ID == id);

            if (fieldServiceTemplate != null)
            {
                long deletedUTC = HelperMethods.GetTimestampUtcNow;
                DataTimestamps.FieldServiceTemplatesTimestamp = deletedUTC;

                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }

                LogWriter.WriteAddUpdateDeleteDataLog(this, fieldServiceTemplate, true, false, false);

                // This is a soft delete. The template stays in the collection for sharing and
                // drops out of FieldServiceTemplatesList.
                fieldServiceTemplate.Delete(deletedUTC);
                
                _savingFieldServiceTemplates = true;
                StartResetSaveTimer();

                RaisePropertyChanged("FieldServiceTemplates");
                RaisePropertyChanged("FieldServiceTemplatesList");
            }
        }

        public void UpdateAllFieldServiceTemplatesTimestamp()
        {
            DataTimestamps.FieldServiceTemplatesTimestamp = HelperMethods.GetTimestampUtcNow;

            foreach (FieldServiceTemplate fieldServiceTemplate in FieldServiceTemplates.ToList())
            {
                fieldServiceTemplate.Timestamp = DataTimestamps.FieldServiceTemplatesTimestamp;
            }
        }

        public void ClearAllFieldServiceTemplates(bool pullData = false)
        {
            FieldServiceTemplates.Clear();
            if (pullData)
            {
                // -1 marks a pull and 0 marks a plain clear, the same as for meetings.
                DataTimestamps.FieldServiceTemplatesTimestamp = -1;
            }
            else
            {
                DataTimestamps.FieldServiceTemplatesTimestamp = 0;
            }
            _savingFieldServiceTemplates = true;
            StartResetSaveTimer();
        }

        public int FieldServiceTemplatesNextID()
        {
            // This uses the same seven-digit scheme as the meetings. Deleted templates still hold
            // their IDs.
            for (int iteration = 0; iteration < 10000; iteration++)
            {
                int id = Random.Next(1000000, 9999999);

                if (!FieldServiceTemplates.Any(x => x.ID == id))
                {
                    return id;
                }
            }

            return Random.Next(1000000, 9999999);
        }

        public string GetFieldServiceTemplateName(string id)
        {
            // The string form of each ID is compared with the argument, so the argument must be
            // plain digits with no padding or spaces.
            FieldServiceTemplate fieldServiceTemplate = FieldServiceTemplatesList.FirstOrDefault(x => x.ID.ToString() == id);

            if (fieldServiceTemplate != null)
            {
                return fieldServiceTemplate.Name;
            }

            // Unknown and deleted templates both return this placeholder text rather than null.
            return "NO NAME";
        }

        #endregion

        #region Public Witnessing Locations

        public ObservableCollection<PublicWitnessingLocation> PublicWitnessingLocations {
            get { return _publicWitnessingLocations; }
            set
            {
                if (_publicWitnessingLocations != value)
                {
                    _publicWitnessingLocations = value;

                    RaisePropertyChanged("PublicWitnessingLocations");
                }
            }
        }

        public List<PublicWitnessingLocation> PublicWitnessingLocationsList => PublicWitnessingLocations.Where(x => !x.Deleted).ToList();

        public (bool IsSuccess, string ErrorMessage) LoadPublicWitnessingLocations(bool restoreFromBackup)
        {
            try
            {
                foreach (PublicWitnessingLocation publicWitnessingLocation in FileReader.LoadPublicWitnessingLocations(ProgramConstants.MY_DATA_FOLDER, restoreFromBackup))
                {
                    if (CongregationSharingHelpers.HasDataExpired(publicWitnessingLocation.ExpiryDate))
                    {
                        LogWriter.WriteExpiredDataLog(this, publicWitnessingLocation);

                        _savingPublicWitnessingLocations = true;
                        StartResetSaveTimer();
                    }
                    else
                    {
                        publicWitnessingLocation.PropertyChanged += _publicWitnessingLocationChangedEventHandler;
                        App.Current.Dispatcher.Invoke(() => { PublicWitnessingLocations.Add(publicWitnessingLocation); });
                    }
                }

                // Only the collection name is raised here, because no list-change notification for
                // locations is raised in this part.
                RaisePropertyChanged("PublicWitnessingLocations");

                return (true, "");
            }
            catch (Exception ex)
            {
                return (false, "LoadPublicWitnessingLocations Error: " + ex);
            }
        }

        public void AddUpdatePublicWitnessingLocation(PublicWitnessingLocation publicWitnessingLocation, bool fromSharing)
        {
            publicWitnessingLocation.PropertyChanged += _publicWitnessingLocationChangedEventHandler;

            Application.Current.Dispatcher.Invoke(delegate
            {
                PublicWitnessingLocation dataToUpdate = PublicWitnessingLocations.FirstOrDefault(x => x.ID == publicWitnessingLocation.ID);
                int index = dataToUpdate != null ? PublicWitnessingLocations.IndexOf(dataToUpdate) : -1;
                if (index != -1)
                {
                    PublicWitnessingLocations[index] = publicWitnessingLocation;
                }
                else
                {
                    PublicWitnessingLocations.Add(publicWitnessingLocation);
                }
            });

            if (!fromSharing)
            {
                DataTimestamps.PublicWitnessingLocationsTimestamp = HelperMethods.GetTimestampUtcNow;
                publicWitnessingLocation.Timestamp = DataTimestamps.PublicWitnessingLocationsTimestamp;

                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }
            }

            _savingPublicWitnessingLocations = true;
            StartResetSaveTimer();
            LogWriter.WriteAddUpdateDeleteDataLog(this, publicWitnessingLocation, publicWitnessingLocation.Deleted, fromSharing, false);

            RaisePropertyChanged("PublicWitnessingLocations");
        }

        private void PublicWitnessingLocationChanged(object sender, PropertyChangedEventArgs e)
        {
            PublicWitnessingLocation publicWitnessingLocation = (PublicWitnessingLocation)sender;

            DataTimestamps.PublicWitnessingLocationsTimestamp = HelperMethods.GetTimestampUtcNow;
            publicWitnessingLocation.Timestamp = DataTimestamps.PublicWitnessingLocationsTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                StartSendSharedDataTimer();
            }
            
            // For locations, the whole public witnessing schedule is flagged rather than a single
            // week, so any location edit resends it.
            if (CongregationApp.AppEnabled && CongregationApp.AppShowPublicWitnessing)
            {
                PublicWitnessingScheduleSendToApp = true;
            }

            _savingPublicWitnessingLocations = true;
            StartResetSaveTimer();
        }

        public void DeletePublicWitnessingLocation(int id)
        {
            PublicWitnessingLocation publicWitnessingLocation = PublicWitnessingLocations.FirstOrDefault(x => x.ID == id);

            if (publicWitnessingLocation != null)
            {
                long deletedUTC = HelperMethods.GetTimestampUtcNow;
                DataTimestamps.PublicWitnessingLocationsTimestamp = deletedUTC;

                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }
                
                // A deleted location is flagged for the app the same way an edit is.
                if (CongregationApp.AppEnabled && CongregationApp.AppShowPublicWitnessing)
                {
                    PublicWitnessingScheduleSendToApp = true;
                }

                LogWriter.WriteAddUpdateDeleteDataLog(this, publicWitnessingLocation, true, false, false);

                // This is a soft delete. The location keeps its ID in the collection with Deleted
                // set.
                publicWitnessingLocation.Delete(deletedUTC);
                
                _savingPublicWitnessingLocations = true;
                StartResetSaveTimer();

                RaisePropertyChanged("PublicWitnessingLocations");
            }
        }

        public void UpdateAllPublicWitnessingLocationsTimestamp()
        {
            DataTimestamps.PublicWitnessingLocationsTimestamp = HelperMethods.GetTimestampUtcNow;

            foreach (PublicWitnessingLocation publicWitnessingLocation in PublicWitnessingLocations.ToList())
            {
                publicWitnessingLocation.Timestamp = DataTimestamps.PublicWitnessingLocationsTimestamp;
            }
        }

        public void ClearAllPublicWitnessingLocations(bool pullData = false)
        {
            PublicWitnessingLocations.Clear();
            if (pullData)
            {
                // -1 marks a pull and 0 marks a plain clear.
                DataTimestamps.PublicWitnessingLocationsTimestamp = -1;
            }
            else
            {
                DataTimestamps.PublicWitnessingLocationsTimestamp = 0;
            }
            _savingPublicWitnessingLocations = true;
            StartResetSaveTimer();
        }

        public void ClearAllPublicWitnessing(bool pullData = false)
        {
            // Locations, reservations and templates are all cleared with the same pullData
            // setting.
            ClearAllPublicWitnessingLocations(pullData);
            ClearAllPublicWitnessingReservations(pullData);
            ClearAllPublicWitnessingTemplates(pullData);
        }
        #endregion
    }
}
