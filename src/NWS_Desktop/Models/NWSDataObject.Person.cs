/*
 * Keeps the congregation's in-memory Persons collection in step with disk, local edits, sharing
 * and the app: it loads persons, adds or replaces them by ID, reacts to property changes, deletes
 * them along with their dependent records, and turns IDs into display names. Most changes follow
 * one pattern: stamp DataTimestamps.PersonsTimestamp and the person's Timestamp with the same UTC
 * value, set FlagState17, call StartResetSaveTimer, and, where sharing or the app is enabled, mark
 * records or queue IDs so later timers send them. Inserts into Persons go through the WPF
 * dispatcher, and the derived list properties are refreshed by name with RaisePropertyChanged
 * afterwards. Persons carry two keys: ID, used for lookups and away periods, and PersonID, used by
 * assignments, duties, reports and sharing.
 */
using Google.Cloud.Firestore;
using MicroMvvm;
using NWS_Desktop.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using NWS_Desktop.Models;
using UI_Objects = NWS_Desktop.UI_Objects;
using DataConnection = NWS_Desktop.DataConnection;

    public sealed partial class CongregationDataViewModel : ObservableObject
    {

        /// <summary>
        /// Returns (success, message) rather than throwing: any exception from reading or adding is
        /// caught and returned as (false, text), so callers must check the tuple.
        /// SharingPersonsLoadedSuccessfully is set only when the whole loop finishes.
        /// </summary>
        public (bool, string) LoadPersons(bool restoreFromBackup)
        {
            try
            {
                foreach (Person person in FileReader.LoadPersons(UI_Objects.ProgramConstants.MY_DATA_FOLDER, restoreFromBackup))
                {
                    // An expired person is never added to Persons. The log entry, FlagState17 and
                    // the save timer run once for each expired person, so a file with three
                    // expired records restarts the timer three times.
                    if (DataConnection.CongregationSharingHelpers.HasDataExpired(person.ExpiryDate))
                    {
                        DataConnection.LogWriter.WriteExpiredDataLog(this, person);
                        FlagState17 = true;
                        StartResetSaveTimer();
                    }
                    else if (!Persons.Any(x => x.ID == person.ID))
                    {
                        // IsSelected is cleared before the handler is attached, so this reset does
                        // not reach PropertyChangeHandler19.
                        person.IsSelected = false;
                        person.PropertyChanged += PropertyChangeHandler19;
                        // Invoke is synchronous, so the add finishes on the UI thread before the
                        // next loop pass, and the Persons.Any check above sees persons added
                        // earlier in this loop.
                        Application.Current.Dispatcher.Invoke(() => Persons.Add(person));
                    }
                }

                // Notifications are raised once after the loop instead of once for each added
                // person.
                RaisePropertyChanged("Persons");
                RaisePropertyChanged("PersonsList");
                RaisePropertyChanged("PersonsFilter");
                RaisePropertyChanged("PersonsFamilyFilter");

                // The persons are loaded, so sharing may compare them with the shared persons.
                SharingPersonsLoadedSuccessfully = true;
                return (true, "");
            }
            catch (Exception e)
            {
                return (false, "LoadPersons Error: " + e.ToString());
            }
        }

        /// <summary>
        /// Replaces the person with the same ID, or appends it when no person has that ID.
        /// fromSharing separates received data from local edits: received persons keep their own
        /// Timestamp, get no publisher reports, and do not start the send timer.
        /// </summary>
        public void AddUpdatePerson(Person person, bool fromSharing)
        {
            // The handler is attached before the person is placed in Persons.
            person.PropertyChanged += PropertyChangeHandler19;

            Application.Current.Dispatcher.Invoke(delegate
            {
                Person p = Persons.FirstOrDefault(x => x.ID == person.ID);
                // IndexOf gives -1 when no match exists, and that case falls through to Add.
                int index = p != null ? Persons.IndexOf(p) : -1;
                if (index >= 0 && index < Persons.Count)
                {
                    Persons[index] = person;
                }
                else
                {
                    Persons.Add(person);
                }
            });

            if (!fromSharing)
            {
                CreatePersonPublisherReports(person);
                // One timestamp value goes to both the collection and the person, so the two
                // always match after a local add or update.
                DataTimestamps.PersonsTimestamp = HelperMethods.GetTimestampUtcNow;
                person.Timestamp = DataTimestamps.PersonsTimestamp;
                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                }
            }
            FlagState17 = true;
            StartResetSaveTimer();
            // person.Deleted is passed on, so an incoming person already flagged as deleted is
            // logged as a delete, not an update.
            DataConnection.LogWriter.WriteAddUpdateDeleteDataLog(this, person, person.Deleted, fromSharing);

            RaisePropertyChanged("Persons");
            RaisePropertyChanged("PersonsList");
            RaisePropertyChanged("PersonsFilter");
            RaisePropertyChanged("PersonsAssignFilteredBySearch");
            RaisePropertyChanged("PersonsListHere");
            RaisePropertyChanged("PersonsListReportHere");
            RaisePropertyChanged("PersonsFamilyFilter");
            RaisePropertyChanged("PersonsCount");
        }

        /// <summary>
        /// Handles a property change on one person. IsSelected and AuthenticationStatus return
        /// early, with no timestamp, no save and no sending. Every other property, FamilyName
        /// included, stamps the person and leads on to the cascades, the sharing and app flags and
        /// the save timer.
        /// </summary>
        private void PersonChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Person person = (Person)sender;

            if (e.PropertyName == "IsSelected")
            {
                RaisePropertyChanged("SelectedPersons");
                return;
            }
            if (e.PropertyName == "FamilyName")
            {
                RaisePropertyChanged("Families");
            }
            else if (e.PropertyName == "AuthenticationStatus")
            {
                return;
            }
            DataTimestamps.PersonsTimestamp = HelperMethods.GetTimestampUtcNow;
            person.Timestamp = DataTimestamps.PersonsTimestamp;

            // Only the change to Moved == true cascades. Setting Moved back to false removes
            // nothing and restores nothing. Each query is copied with ToList so the loop does not
            // enumerate a list that the Delete call may change.
            if (e.PropertyName == "Moved" && person.Moved)
            {
                // Away periods are matched on person.ID, while the other dependent lists are
                // matched on PersonID.
                foreach (AwayPeriod a in AwayPeriodsList.Where(x => x.PersonID == person.ID).ToList())
                {
                    DeleteAwayPeriod(a.ID);
                }
                foreach (CLMAssignment cao in CLMAssignmentsList.Where(x => x.PersonID == person.PersonID).ToList())
                {
                    DeleteCLMAssignment(cao.ID);
                }
                // Past local public talk assignments are excluded here; they are kept below as
                // history.
                foreach (Assignment a in AssignmentsList.Where(x => x.UserID == person.PersonID && (x.Type != UI_Objects.Enums.AssignmentTypes.LocalPublicTalk || x.Date >= DateTime.Now)).ToList())
                {
                    DeleteAssignment(a.ID);
                }
                foreach (Duty d in DutiesList.Where(x => x.UserID == person.PersonID).ToList())
                {
                    DeleteDuty(d.ID);
                }

                // The family record is deleted only when one with a positive ID equal to the
                // head's FamilyID exists. The FamilyID > 0 guard stops persons without a family
                // (FamilyID 0) from matching a head whose FamilyID is 0. The head matches the
                // member query too, so its own FamilyID is also reset.
                if (person.FamilyHead)
                {
                    if (FamiliesList.Any(x => x.ID > 0 && x.ID == person.FamilyID))
                    {
                        DeleteFamily(person.FamilyID);
                    }
                    foreach (Person p in PersonsList.Where(x => x.FamilyID > 0 && x.FamilyID == person.FamilyID))
                    {
                        p.FamilyID = 0;
                    }
                }

                // Past local public talk assignments are kept for history but unlinked from the person. The
                // name is frozen into VisitingSpeakerName, and the own congregation becomes the
                // "other" congregation, so the record still reads correctly after the person is
                // gone.
                foreach (Assignment a in AssignmentsList.Where(x => x.UserID == person.PersonID && x.Type == UI_Objects.Enums.AssignmentTypes.LocalPublicTalk && x.Date < DateTime.Now).ToList())
                {
                    a.UserID = 0;
                    a.PublicSpeakerCongregationID = "";
                    a.VisitingSpeakerName = person.DisplayName;
                    a.OtherCongregationName = Congregation.Name;
                }
            }
            if (e.PropertyName == "UseForPublicTalksLocal" && !person.UseForPublicTalksLocal)
            {
                // Dropping a local speaker flag removes only that person's future local talks; past
                // ones stay. Strict > means an event at exactly now is kept.
                foreach (Assignment a in AssignmentsList.Where(x => x.UserID == person.PersonID && x.Type == UI_Objects.Enums.AssignmentTypes.LocalPublicTalk && x.Date > DateTime.Now).ToList())
                {
                    DeleteAssignment(a.ID);
                }
            }
            else if (e.PropertyName == "UseForPublicTalksAway" && !person.UseForPublicTalksAway)
            {
                // This mirrors the local-speaker rule for AwayPublicTalk assignments. The else-if
                // means one change event handles only one of the two flags.
                foreach (Assignment a in AssignmentsList.Where(x => x.UserID == person.PersonID && x.Type == UI_Objects.Enums.AssignmentTypes.AwayPublicTalk && x.Date > DateTime.Now).ToList())
                {
                    DeleteAssignment(a.ID);
                }
            }

            // Any stamped change restarts the shared-data timer. Only FirstName and Email also
            // queue the matching SharedPerson, which is looked up by PersonID.
            if (Congregation.CongregationSharingEnabled && person != null)
            {
                StartSendSharedDataTimer();
                if (e.PropertyName == "FirstName" || e.PropertyName == "Email")
                {
                    SharedPerson sp = SharedPersons.FirstOrDefault(x => x.ID == person.PersonID);
                    if (sp != null)
                    {
                        SharedPersonsWaitingToSend.Add(sp);
                    }
                }
            }

            if (CongregationApp.AppEnabled)
            {
                // These properties affect the person's app login. The PersonID goes to the update
                // queue if IsAppPerson is still true after the change, and to the delete queue
                // otherwise. For example, if Moved becomes true and IsAppPerson turns false, the
                // PersonID goes to PersonAuthenticationDeletePersonIDs.
                if (e.PropertyName == "DisableNWPAppAccess" || e.PropertyName == "Moved" || e.PropertyName == "Removed" || e.PropertyName == "FirstName" || e.PropertyName == "appPIN" || e.PropertyName == "Privilege" || e.PropertyName == "CLMStudent")
                {
                    if (person.IsAppPerson)
                    {
                        PersonAuthenticationUpdatePersonIDs.Add(person.PersonID);
                    }
                    else
                    {
                        PersonAuthenticationDeletePersonIDs.Add(person.PersonID);
                    }
                }

                // For these four access-related properties, SendToApp is set only when the person
                // is no longer an app person. Because of the else-if, these names never reach the
                // field lists below, even for a current app person.
                if (e.PropertyName == "DisableNWPAppAccess" || e.PropertyName == "RemovePersonalInformationFromApp" || e.PropertyName == "Moved" || e.PropertyName == "Removed")
                {
                    if (!person.IsAppPerson)
                    {
                        person.SendToApp = true;
                    }
                }
                else if (person.IsAppPerson)
                {
                    if (e.PropertyName == "FirstName" ||
                        e.PropertyName == "DisplayName" ||
                        e.PropertyName == "appPIN" ||
                        e.PropertyName == "Privilege" ||
                        e.PropertyName == "PioneerStatus" ||
                        e.PropertyName == "InfirmRP" ||
                        e.PropertyName == "DateOfRP" ||
                        e.PropertyName == "CLMStudent" ||
                        e.PropertyName == "FamilyID" ||
                        e.PropertyName == "GroupResponsibility" ||
                        e.PropertyName == "UseForPublicWitnessing" ||
                        e.PropertyName == "UseForPublicWitnessingKeyPerson" ||
                        e.PropertyName == "DoesNotReportHere")
                    {
                        person.SendToApp = true;
                    }

                    // Contact and personal-detail fields are sent only when the app shows users
                    // their own contact information.
                    if (CongregationApp.AppShowMyContactInformation)
                    {
                        if (e.PropertyName == "LastName" ||
                        e.PropertyName == "MiddleName" ||
                        e.PropertyName == "Suffix" ||
                        e.PropertyName == "Address" ||
                        e.PropertyName == "PhoneHome" ||
                        e.PropertyName == "PhoneMobile" ||
                        e.PropertyName == "PhoneWork" ||
                        e.PropertyName == "LinkAddressToFamily" ||
                        e.PropertyName == "Email" ||
                        e.PropertyName == "DOB" ||
                        e.PropertyName == "DateOfBaptism" ||
                        e.PropertyName == "FamilyHead")
                        {
                            person.SendToApp = true;
                        }
                    }
                    // A Duty's UserID holds a person ID or a group ID, depending on AssignTo. The
                    // duties flagged are the person's own and those of the group in
                    // person.FieldServiceGroupID, which already holds the new value. Duties of the
                    // previous group are not flagged here.
                    if (e.PropertyName == "FieldServiceGroupID")
                    {
                        person.SendToApp = true;
                        foreach (Duty d in DutiesList.Where(x => x.AssignTo == UI_Objects.Enums.AssignToTypes.Person && x.UserID == person.PersonID))
                        {
                            d.SendToApp = true;
                        }
                        foreach (Duty d in DutiesList.Where(x => x.AssignTo == UI_Objects.Enums.AssignToTypes.FieldServiceGroup && x.UserID == person.FieldServiceGroupID))
                        {
                            d.SendToApp = true;
                        }
                    }
                }

                // People who asked for their personal data to be removed trigger a refresh of the
                // publisher list only through that request itself.
                if (!person.RemovePersonalInformationFromApp || e.PropertyName == "RemovePersonalInformationFromApp")
                {
                    // PublishersSendToApp is one flag for the whole publisher list, unlike the
                    // per-person SendToApp.
                    if (CongregationApp.AppShowPublisherInformation)
                    {
                        if (e.PropertyName == "DisplayName" ||
                        e.PropertyName == "LastName" ||
                        e.PropertyName == "FieldServiceGroupID" ||
                        e.PropertyName == "GroupResponsibility" ||
                        e.PropertyName == "Active" ||
                        e.PropertyName == "RemovePersonalInformationFromApp")
                        {
                            PublishersSendToApp = true;
                        }
                    }
                    if (CongregationApp.AppShowPublisherInformationContactInformation)
                    {
                        if (e.PropertyName == "LastName" ||
                        e.PropertyName == "MiddleName" ||
                        e.PropertyName == "Suffix" ||
                        e.PropertyName == "Address" ||
                        e.PropertyName == "PhoneHome" ||
                        e.PropertyName == "PhoneMobile" ||
                        e.PropertyName == "PhoneWork" ||
                        e.PropertyName == "LinkAddressToFamily" ||
                        e.PropertyName == "Email" ||
                        e.PropertyName == "DOB" ||
                        e.PropertyName == "DateOfBaptism" ||
                        e.PropertyName == "FamilyHead")
                        {
                            PublishersSendToApp = true;
                        }
                    }
                    if (CongregationApp.AppShowPublisherInformationSpiritualInformation)
                    {
                        if (e.PropertyName == "DOB" ||
                        e.PropertyName == "DateOfBaptism" ||
                        e.PropertyName == "DateOfRP" ||
                        e.PropertyName == "DateOfPrivilege" ||
                        e.PropertyName == "DateOfPioneerSchool" ||
                        e.PropertyName == "DateLastVisited" ||
                        e.PropertyName == "Privilege" ||
                        e.PropertyName == "PioneerStatus" ||
                        e.PropertyName == "NotesSpiritual")
                        {
                            PublishersSendToApp = true;
                        }
                    }
                    // The duty flags sit inside the publisher block, so a person with
                    // RemovePersonalInformationFromApp set does not send duty-eligibility changes
                    // unless the change is to that flag itself.
                    if (CongregationApp.AppAllowSubmitMeetingAttendanceDuty)
                    {
                        if (e.PropertyName == "UseForDuty1" ||
                        e.PropertyName == "UseForDuty2" ||
                        e.PropertyName == "UseForDuty3" ||
                        e.PropertyName == "UseForDuty4" ||
                        e.PropertyName == "UseForDuty5" ||
                        e.PropertyName == "UseForDuty6" ||
                        e.PropertyName == "UseForDuty7" ||
                        e.PropertyName == "UseForDuty8" ||
                        e.PropertyName == "UseForDuty9")
                        {
                            person.SendToApp = true;
                        }
                    }
                }
            }
            // Any stamped change to an away speaker restarts the public speaker sharing timer, but
            // only for a user with Edit access to public talk scheduling.
            if (CongregationSchedule.PublicSpeakerSharingEnabled && UserAccess.SchedulePublicTalksAccess == UI_Objects.Enums.ViewAccessTypes.Edit && person.UseForPublicTalksAway)
            {
                StartSendPublicSpeakerSharingDataTimer();
            }

            FlagState17 = true;
            StartResetSaveTimer();
        }

        /// <summary>
        /// Marks a person for the next app send. The person is skipped when null, when they have
        /// opted out of personal information in the app, or when FirstName equals the empty string.
        /// </summary>
        public void RefreshPersonForApp(Person person)
        {
            if (person != null && !person.RemovePersonalInformationFromApp && person.FirstName != "")
            {
                person.SendToApp = true;
            }
        }

        /// <summary>
        /// Random.Next excludes its upper bound, so candidates run from 10000000 to 99999997,
        /// always eight digits. Each try is checked against every PersonID in Persons. After 10000
        /// failed tries, one more random value is returned without that check.
        /// </summary>
        public int PersonsNextID()
        {
            for (int i = 0; i < 10000; i++)
            {
                int newID = Random.Next(10000000, 99999998);
                if (!Persons.Any(x => x.PersonID == newID))
                {
                    return newID;
                }
            }
            return Random.Next(10000000, 99999998);
        }

        /// <summary>
        /// Looks the person up by ID; an unknown ID does nothing. Publisher reports, emergency
        /// contacts and away periods are always removed. With clearAssignmentsAndDutiesAndFamily
        /// false, CLM assignments, assignments, duties and family links are left in place.
        /// </summary>
        public void DeletePerson(int id, bool clearAssignmentsAndDutiesAndFamily = true)
        {
            Person person = Persons.FirstOrDefault(x => x.ID == id);

            if (person != null)
            {
                // unixTime is read once, so the collection timestamp and the value passed to
                // person.Delete are the same.
                long unixTime = HelperMethods.GetTimestampUtcNow;
                DataTimestamps.PersonsTimestamp = unixTime;

                foreach (PublisherReport pr in PublisherReportsList.Where(x => x.PersonID == person.PersonID).ToList())
                {
                    DeletePublisherReport(pr.ID);
                }
                foreach (EmergencyContact ec in EmergencyContactsList.Where(x => x.PersonID == person.PersonID).ToList())
                {
                    DeleteEmergencyContact(ec.ID);
                }
                foreach (AwayPeriod a in AwayPeriodsList.Where(x => x.PersonID == person.ID).ToList())
                {
                    DeleteAwayPeriod(a.ID);
                }
                if (clearAssignmentsAndDutiesAndFamily)
                {
                    foreach (CLMAssignment cao in CLMAssignmentsList.Where(x => x.PersonID == person.PersonID).ToList())
                    {
                        DeleteCLMAssignment(cao.ID);
                    }
                    // As in PersonChanged, current and future local talks and all other assignment
                    // types are deleted. Past local talks are then kept and rewritten to show the
                    // speaker's name and this congregation, with UserID set to 0.
                    foreach (Assignment a in AssignmentsList.Where(x => x.UserID == person.PersonID && (x.Type != UI_Objects.Enums.AssignmentTypes.LocalPublicTalk || x.Date >= DateTime.Now)).ToList())
                    {
                        DeleteAssignment(a.ID);
                    }
                    foreach (Duty d in DutiesList.Where(x => x.UserID == person.PersonID).ToList())
                    {
                        DeleteDuty(d.ID);
                    }

                    foreach (Assignment a in AssignmentsList.Where(x => x.UserID == person.PersonID && x.Type == UI_Objects.Enums.AssignmentTypes.LocalPublicTalk && x.Date < DateTime.Now).ToList())
                    {
                        a.UserID = 0;
                        a.PublicSpeakerCongregationID = "";
                        a.VisitingSpeakerName = person.DisplayName;
                        a.OtherCongregationName = Congregation.Name;
                    }

                    // Same family cleanup as for a moved family head: the family is removed when
                    // it exists, and every member, including the head, gets FamilyID 0.
                    if (person.FamilyHead)
                    {
                        if (FamiliesList.Any(x => x.ID > 0 && x.ID == person.FamilyID))
                        {
                            DeleteFamily(person.FamilyID);
                        }
                        foreach (Person p in PersonsList.Where(x => x.FamilyID > 0 && x.FamilyID == person.FamilyID))
                        {
                            p.FamilyID = 0;
                        }
                    }
                }

                if (Congregation.CongregationSharingEnabled)
                {
                    StartSendSharedDataTimer();
                    SharedPerson sp = SharedPersons.FirstOrDefault(x => x.ID == person.PersonID);
                    if (sp != null)
                    {
                        SharedPersonsWaitingToSend.Add(sp);
                    }
                }

                // For the app, the person is always marked to send and their PersonID is queued
                // for authentication removal. The publisher list is refreshed only if it is shown
                // and the person had not opted out.
                if (CongregationApp.AppEnabled)
                {
                    person.SendToApp = true;

                    if (CongregationApp.AppShowPublisherInformation && !person.RemovePersonalInformationFromApp)
                    {
                        PublishersSendToApp = true;
                    }

                    PersonAuthenticationDeletePersonIDs.Add(person.PersonID);
                }

                // The log call passes true for deleted and runs before person.Delete is called.
                DataConnection.LogWriter.WriteAddUpdateDeleteDataLog(this, person, true);
                person.Delete(unixTime);
                FlagState17 = true;
                StartResetSaveTimer();

                RaisePropertyChanged("Persons");
                RaisePropertyChanged("PersonsList");
                RaisePropertyChanged("PersonsFilter");
                RaisePropertyChanged("PersonsAssignFilteredBySearch");
                RaisePropertyChanged("PersonsListHere");
                RaisePropertyChanged("PersonsListReportHere");
                RaisePropertyChanged("PersonsFamilyFilter");
                RaisePropertyChanged("PersonsCount");
            }
        }

        /// <summary>
        /// Gives every person the same fresh timestamp. It iterates a snapshot of Persons, and it
        /// sets no save flag and raises no notifications.
        /// </summary>
        public void UpdateAllPersonsTimestamp()
        {
            DataTimestamps.PersonsTimestamp = HelperMethods.GetTimestampUtcNow;
            foreach (Person p in Persons.ToList())
            {
                p.Timestamp = DataTimestamps.PersonsTimestamp;
            }
        }

        /// <summary>
        /// The two timestamp values, -1 when pullData is true and 0 otherwise, keep the two kinds
        /// of clear apart. Unlike the other mutators here, this raises no property notifications,
        /// and Clear runs on the calling thread.
        /// </summary>
        public void ClearAllPersons(bool pullData = false)
        {
            Persons.Clear();
            if (pullData)
            {
                DataTimestamps.PersonsTimestamp = -1;
            }
            else
            {
                DataTimestamps.PersonsTimestamp = 0;
            }
            FlagState17 = true;
            StartResetSaveTimer();
        }

        /// <summary>
        /// Returns a display name. Special IDs -1 to -6 map to fixed labels. Positive IDs are
        /// matched on PersonID, and otherwise personIDString is matched on the ID's text. An unknown person
        /// gives "".
        /// </summary>
        public string GetPersonName(int personID, UI_Objects.Enums.NameFormats nameFormat = UI_Objects.Enums.NameFormats.DisplayName, string personIDString = "", bool showContactInformation = false)
        {
            string name = "";
            Person person = null;

            // The special IDs are checked before the positive-ID lookup. Each returns a fixed
            // label, and Pending alone is upper-cased.
            if (personID == UI_Objects.ProgramConstants.PERSON_ID_NONE)
            {
                return CongregationLanguageUI.None;
            }
            else if (personID == UI_Objects.ProgramConstants.PERSON_ID_CIRCUIT_OVERSEER)
            {
                return CongregationLanguageUI.CircuitOverseer;
            }
            else if (personID == UI_Objects.ProgramConstants.PERSON_ID_JW_STREAM)
            {
                return CongregationLanguageUI.JWStream;
            }
            else if (personID == UI_Objects.ProgramConstants.PERSON_ID_AUTOMATIC_TASK)
            {
                return CongregationLanguageUI.AutomaticTask;
            }
            else if (personID == UI_Objects.ProgramConstants.PERSON_ID_PENDING)
            {
                return CongregationLanguageUI.Pending.ToUpper();
            }
            else if (personID == UI_Objects.ProgramConstants.PERSON_ID_NOT_AVAILABLE)
            {
                return CongregationLanguageUI.NotAvailable;
            }
            // personID 0, or a negative value that is not one of the special IDs, falls through to
            // personIDString. That string is compared exactly with the text of each person's ID,
            // so leading zeros or spaces give no match.
            if (personID > 0)
            {
                person = PersonsList.FirstOrDefault(x => x.PersonID == personID);
            }
            else if (!string.IsNullOrWhiteSpace(personIDString))
            {
                person = PersonsList.FirstOrDefault(x => x.ID.ToString() == personIDString);
            }
            if (person != null)
            {
                name = HelperMethods.GetPersonName(person, nameFormat);
                // At most one phone number is appended, the mobile number taking precedence over
                // home. Example: with PhoneMobile and PhoneHome both set, the result is the name,
                // a space, the mobile abbreviation and the mobile number.
                if (showContactInformation)
                {
                    if (!string.IsNullOrWhiteSpace(person.PhoneMobile))
                    {
                        name += " " + CongregationLanguageUI.MobilePhoneAbbreviation + person.PhoneMobile;
                    }
                    else if (!string.IsNullOrWhiteSpace(person.PhoneHome))
                    {
                        name += " " + CongregationLanguageUI.HomePhoneAbbreviation + person.PhoneHome;
                    }
                    // The coordinator test compares the personID argument, not the found person's
                    // PersonID. When it matches and the congregation address is enabled, that
                    // address is used instead of the person's own email.
                    if (personID == Congregation.PublicTalkCoordinatorPersonID && CongregationSchedule.UseCongregationPublicTalksEmail)
                    {
                        name += " " + CongregationSchedule.CongregationPublicTalksEmail;
                    }
                    else if (!string.IsNullOrWhiteSpace(person.Email))
                    {
                        name += " " + person.Email;
                    }
                }
            }
            return name;
        }
    }
