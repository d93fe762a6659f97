/*
 * Keeps the congregation's field service locations, field service meetings, field service
 * templates and public witnessing locations in observable collections on the shared view model.
 * The three add/update methods put an item into its collection on the UI dispatcher, subscribe a
 * property-change handler, stamp the collection and item timestamps for local edits, set a dirty
 * flag and start the save timer. Local meeting edits also flag that week's field service schedule
 * for the app and rebuild the meeting's field service assignments. Clear methods empty a
 * collection and set its timestamp to -1 when pulling data, or 0 otherwise, and the ID helpers
 * draw random seven-digit IDs not yet in use.
 */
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
using NWS_Desktop.Models;

    public sealed partial class CongregationDataViewModel : ObservableObject
    {
        /// <summary>
        /// Draws random IDs between 1000000 and 9999998 (Next excludes its upper bound) until one
        /// is not used by any field service location. After 1000 draws that all collide, it returns
        /// one more draw without checking it against the collection.
        /// </summary>
        public int FieldServiceLocationsNextID()
        {
            for (int iteration = 0; iteration < 1000; iteration++)
            {
                int id = Random.Next(1000000, 9999999);

                if (!FieldServiceLocations.Any(x => x.ID == id))
                {
                    return id;
                }
            }

            return Random.Next(1000000, 9999999);
        }
        
        /// <summary>
        /// Looks the ID up in FieldServiceLocationsList and returns an empty string when no
        /// location has it, so callers can show the result directly.
        /// </summary>
        public string GetLocationName(int locationID, bool includeAddress)
        {
            FieldServiceLocation location = FieldServiceLocationsList.FirstOrDefault(x => x.ID == locationID);

            if (location != null)
            {
                // The address goes on its own line under the name, and only when asked for and not
                // empty; otherwise just the name comes back.
                if (includeAddress && location.Address != "")
                {
                    return location.Name + Environment.NewLine + location.Address;
                }

                return location.Name;
            }

            return "";
        }
        #region Field Service Meetings

        public void AddUpdateFieldServiceMeeting(FieldServiceMeeting fieldServiceMeeting, bool fromSharing)
        {
            // The handler is attached before the item enters the collection, so later edits to
            // this object raise change events whether the item was new or a replacement.
            fieldServiceMeeting.PropertyChanged += PropertyChangeHandler30;

            // The collections are changed inside Dispatcher.Invoke, which runs the delegate on the
            // UI thread and waits for it, so the steps below see the updated collection.
            Application.Current.Dispatcher.Invoke(delegate
            {
                FieldServiceMeeting dataToUpdate = FieldServiceMeetings.FirstOrDefault(x => x.ID == fieldServiceMeeting.ID);
                // A match by ID is replaced at the same index, which keeps the meeting's position
                // in the list; an unknown ID is appended.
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

            // Data from sharing keeps the timestamp it arrived with and does not start another
            // share, flag the app schedule or rebuild assignments; only local edits do those
            // steps.
            if (!fromSharing)
            {
                DataTimestamps.FieldServiceMeetingsTimestamp = HelperMethods.GetTimestampUtcNow;
                fieldServiceMeeting.Timestamp = DataTimestamps.FieldServiceMeetingsTimestamp;

                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }

                if (CongregationApp.AppEnabled && CongregationApp.AppShowFieldServiceSchedule)
                {
                    // The app is told only about meetings from six days ago up to
                    // MONTHS_TO_SEND_FIELD_SERVICE_SCHEDULE months ahead. For example, a meeting
                    // on a Wednesday in range marks the schedule dated to that week's Monday,
                    // creating that schedule first if none exists.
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

                            // SendToAppDate records when the week was last flagged, alongside the
                            // SendToApp flag itself.
                            schedule.SendToApp = true;
                            schedule.SendToAppDate = DateTime.Now;
                        }
                    }
                }

                // The meeting's assignments are rebuilt rather than edited. Every field service
                // assignment with this meeting's ID is removed, whatever its date, then new ones
                // are added from the current conductor and custom person. A changed conductor or
                // day therefore replaces the old assignment instead of adding a second one.
                foreach (Assignment assignmentToDelete in AssignmentsList.Where(x =>
                {
                    if (HelperMethods.IsAssignmentFieldService(x.Type))
                    {
                        return x.FieldServiceMeetingID == fieldServiceMeeting.ID;
                    }

                    return false;
                }).ToList())
                {
                    DeleteAssignment(assignmentToDelete.ID);
                }

                // A ConductorID of 0 means no conductor, so no conductor assignment is made.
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

                // A CustomAssignmentPersonID of 0 likewise means no custom assignment is created.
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
            
            // These steps run for both local and shared data: the meetings are marked dirty, the
            // save timer starts, the change is logged and both bound properties are refreshed.
            meetingsDirty = true;
            StartResetSaveTimer();
            LogWriter.WriteAddUpdateDeleteDataLog(this, fieldServiceMeeting, fieldServiceMeeting.Deleted, fromSharing, false);
            
            RaisePropertyChanged("FieldServiceMeetings");
            RaisePropertyChanged("FieldServiceMeetingsList");
        }

        /// <summary>
        /// Handles property changes on a meeting. It repeats the local path of
        /// AddUpdateFieldServiceMeeting: it restamps, starts a share, flags the week for the app
        /// and rebuilds assignments. It does not change the collection, write the log or raise
        /// collection property changes.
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
                    // A change to SendToAppDate does not flag the schedule again; every other
                    // property change on a meeting in range does.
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

            // As in AddUpdateFieldServiceMeeting, every field service assignment tied to this
            // meeting ID is removed, then rebuilt from the current conductor and custom person.
            // ToList takes a copy first, because DeleteAssignment changes the list being filtered.
            foreach (Assignment assignmentToDelete in AssignmentsList.Where(x =>
            {
                if (HelperMethods.IsAssignmentFieldService(x.Type))
                {
                    return x.FieldServiceMeetingID == fieldServiceMeeting.ID;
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

            meetingsDirty = true;
            StartResetSaveTimer();
            
            // Marks that field service meetings changed in the diagnostics report.
            DiagnosticsReport.FieldServiceMeeting = true;
        }

        /// <summary>
        /// All meetings get the same new timestamp as the collection, so the whole set reads as
        /// changed at one instant. ToList walks a copy of the collection.
        /// </summary>
        public void UpdateAllFieldServiceMeetingsTimestamp()
        {
            DataTimestamps.FieldServiceMeetingsTimestamp = HelperMethods.GetTimestampUtcNow;

            foreach (FieldServiceMeeting fieldServiceMeeting in FieldServiceMeetings.ToList())
            {
                fieldServiceMeeting.Timestamp = DataTimestamps.FieldServiceMeetingsTimestamp;
            }
        }

        /// <summary>
        /// Empties the meetings. The collection timestamp is set to -1 when pulling data and to 0
        /// otherwise, so a pull leaves a value that differs from the ordinary cleared state.
        /// </summary>
        public void ClearAllFieldServiceMeetings(bool pullData = false)
        {
            FieldServiceMeetings.Clear();
            if (pullData)
            {
                DataTimestamps.FieldServiceMeetingsTimestamp = -1;
            }
            else
            {
                DataTimestamps.FieldServiceMeetingsTimestamp = 0;
            }
            meetingsDirty = true;
            StartResetSaveTimer();
        }

        /// <summary>
        /// Clears the meetings first, then the templates, and passes the same pullData choice to
        /// both.
        /// </summary>
        public void ClearAllFieldService(bool pullData = false)
        {
            ClearAllFieldServiceMeetings(pullData);
            ClearAllFieldServiceTemplates(pullData);
        }

        /// <summary>
        /// Works like FieldServiceLocationsNextID over the meetings, but allows 10000 draws before
        /// it returns an unchecked one.
        /// </summary>
        public int FieldServiceMeetingsNextID()
        {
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

        /// <summary>
        /// Follows the same steps as AddUpdateFieldServiceMeeting without the app schedule and
        /// assignment steps, with FlagState29 as the dirty flag.
        /// </summary>
        public void AddUpdateFieldServiceTemplate(FieldServiceTemplate fieldServiceTemplate, bool fromSharing)
        {
            // The handler is attached before the item is inserted, so later edits to the template
            // raise change events.
            fieldServiceTemplate.PropertyChanged += PropertyChangeHandler31;

            Application.Current.Dispatcher.Invoke(delegate
            {
                // A template whose ID already exists replaces the old one at its index; any other
                // template is appended.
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

            // Templates from sharing keep their incoming timestamp and do not start another share.
            if (!fromSharing)
            {
                DataTimestamps.FieldServiceTemplatesTimestamp = HelperMethods.GetTimestampUtcNow;
                fieldServiceTemplate.Timestamp = DataTimestamps.FieldServiceTemplatesTimestamp;

                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }
            }

            // FlagState29 and the save timer are set for shared data as well as local data.
            FlagState29 = true;
            StartResetSaveTimer();
            LogWriter.WriteAddUpdateDeleteDataLog(this, fieldServiceTemplate, fieldServiceTemplate.Deleted, fromSharing, false);

            RaisePropertyChanged("FieldServiceTemplates");
            RaisePropertyChanged("FieldServiceTemplatesList");
        }

        /// <summary>
        /// Handles property changes on a template. It restamps the collection and the item, starts
        /// sharing if enabled, and marks the templates for saving.
        /// </summary>
        private void FieldServiceTemplateChanged(object sender, PropertyChangedEventArgs e)
        {
            FieldServiceTemplate fieldServiceTemplate = (FieldServiceTemplate)sender;

            DataTimestamps.FieldServiceTemplatesTimestamp = HelperMethods.GetTimestampUtcNow;
            fieldServiceTemplate.Timestamp = DataTimestamps.FieldServiceTemplatesTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                StartSendSharedDataTimer();
            }

            FlagState29 = true;
            StartResetSaveTimer();
        }

        /// <summary>
        /// Gives every template the collection's new timestamp, walking a copy of the collection.
        /// </summary>
        public void UpdateAllFieldServiceTemplatesTimestamp()
        {
            DataTimestamps.FieldServiceTemplatesTimestamp = HelperMethods.GetTimestampUtcNow;

            foreach (FieldServiceTemplate fieldServiceTemplate in FieldServiceTemplates.ToList())
            {
                fieldServiceTemplate.Timestamp = DataTimestamps.FieldServiceTemplatesTimestamp;
            }
        }

        /// <summary>
        /// Empties the templates and sets their timestamp to -1 for a pull, or 0 otherwise, then
        /// marks them for saving.
        /// </summary>
        public void ClearAllFieldServiceTemplates(bool pullData = false)
        {
            FieldServiceTemplates.Clear();
            if (pullData)
            {
                DataTimestamps.FieldServiceTemplatesTimestamp = -1;
            }
            else
            {
                DataTimestamps.FieldServiceTemplatesTimestamp = 0;
            }
            FlagState29 = true;
            StartResetSaveTimer();
        }

        /// <summary>
        /// Draws random IDs that no template uses, trying up to 10000 times before it returns an
        /// unchecked draw.
        /// </summary>
        public int FieldServiceTemplatesNextID()
        {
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
        #endregion
        #region Public Witnessing Locations

        /// <summary>
        /// Inserts or replaces a public witnessing location by ID with the same pattern as the
        /// templates, using FlagState30 as its dirty flag.
        /// </summary>
        public void AddUpdatePublicWitnessingLocation(PublicWitnessingLocation publicWitnessingLocation, bool fromSharing)
        {
            publicWitnessingLocation.PropertyChanged += PropertyChangeHandler32;

            // Runs on the UI thread through the dispatcher; a known ID is replaced at its index
            // and an unknown one is appended.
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

            // Only local edits restamp the location and start sharing; shared data keeps its own
            // timestamp.
            if (!fromSharing)
            {
                DataTimestamps.PublicWitnessingLocationsTimestamp = HelperMethods.GetTimestampUtcNow;
                publicWitnessingLocation.Timestamp = DataTimestamps.PublicWitnessingLocationsTimestamp;

                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }
            }

            // Unlike the meeting and template methods, only PublicWitnessingLocations is refreshed
            // here; there is no second list property.
            FlagState30 = true;
            StartResetSaveTimer();
            LogWriter.WriteAddUpdateDeleteDataLog(this, publicWitnessingLocation, publicWitnessingLocation.Deleted, fromSharing, false);

            RaisePropertyChanged("PublicWitnessingLocations");
        }

        /// <summary>
        /// Handles property changes on a location. Besides restamping and sharing, it sets
        /// PublicWitnessingScheduleSendToApp when the app shows public witnessing.
        /// AddUpdatePublicWitnessingLocation does not set that flag.
        /// </summary>
        private void PublicWitnessingLocationChanged(object sender, PropertyChangedEventArgs e)
        {
            PublicWitnessingLocation publicWitnessingLocation = (PublicWitnessingLocation)sender;

            DataTimestamps.PublicWitnessingLocationsTimestamp = HelperMethods.GetTimestampUtcNow;
            publicWitnessingLocation.Timestamp = DataTimestamps.PublicWitnessingLocationsTimestamp;

            if (Congregation.CongregationSharingEnabled)
            {
                StartSendSharedDataTimer();
            }
            
            if (CongregationApp.AppEnabled && CongregationApp.AppShowPublicWitnessing)
            {
                PublicWitnessingScheduleSendToApp = true;
            }

            FlagState30 = true;
            StartResetSaveTimer();
        }

        /// <summary>
        /// Gives every location the collection's new timestamp, walking a copy of the collection.
        /// </summary>
        public void UpdateAllPublicWitnessingLocationsTimestamp()
        {
            DataTimestamps.PublicWitnessingLocationsTimestamp = HelperMethods.GetTimestampUtcNow;

            foreach (PublicWitnessingLocation publicWitnessingLocation in PublicWitnessingLocations.ToList())
            {
                publicWitnessingLocation.Timestamp = DataTimestamps.PublicWitnessingLocationsTimestamp;
            }
        }

        /// <summary>
        /// Empties the locations, sets the timestamp to -1 for a pull or 0 otherwise, and marks
        /// them for saving.
        /// </summary>
        public void ClearAllPublicWitnessingLocations(bool pullData = false)
        {
            PublicWitnessingLocations.Clear();
            if (pullData)
            {
                DataTimestamps.PublicWitnessingLocationsTimestamp = -1;
            }
            else
            {
                DataTimestamps.PublicWitnessingLocationsTimestamp = 0;
            }
            FlagState30 = true;
            StartResetSaveTimer();
        }

        /// <summary>
        /// Clears the locations, then the reservations, then the templates, each with the same
        /// pullData choice.
        /// </summary>
        public void ClearAllPublicWitnessing(bool pullData = false)
        {
            ClearAllPublicWitnessingLocations(pullData);
            ClearAllPublicWitnessingReservations(pullData);
            ClearAllPublicWitnessingTemplates(pullData);
        }
        #endregion
    }
