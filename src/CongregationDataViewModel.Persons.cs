/*
 * Keeps the congregation's person list, and the records tied to each person, in step with edits,
 * and answers display lookups by person ID. SavePerson adds a person whose ID is not yet held, on
 * the UI dispatcher, and hooks OnPersonPropertyChanged to that person. From then on, each change
 * to a stored property moves a shared persons timestamp and can queue a congregation sync, a
 * public speaker sharing sync and companion app upload flags. DeletePerson removes a person's
 * publisher reports, emergency contacts and away periods before marking the person deleted with
 * the timestamp it also writes to DataTimestamps. Most mutating methods end by setting FlagState17
 * and calling ScheduleLogWrite, while the lookup helpers search PersonsList by PersonID or ID and
 * the filter properties build fresh label lists on every read.
 */
using MicroMvvm;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

public sealed partial class CongregationDataViewModel : ObservableObject
{
    #region Persons

    /// <summary>
    /// Adds p when its ID is not in Persons; otherwise it treats p as an edit of the person already
    /// held. Either way it refreshes the views, marks the data changed, logs the change, raises the
    /// related list properties and ends by returning true.
    /// </summary>
    public bool SavePerson(Person p, bool isAdding, bool sendNotification)
    {
        // The using block disposes the scope returned by BeginOperation on every exit from this
        // method, including an exception thrown inside it.
        using (DiagnosticLogHelper.BeginOperation("AddPersonOrEditPersonInformation", () => new { p.ID, AddingNewPerson = isAdding }))
        {
            DiagnosticLogHelper.RememberRecord(p);
            bool personUpdated = false;
            // Invoke runs the delegate on the WPF UI thread and blocks until it finishes, so
            // Persons is changed on that thread. Because the lambda captures isAdding, the widened
            // value it writes is the one the code after Invoke reads.
            bool completedSuccessfully = Application.Current.Dispatcher.Invoke(() =>
            {
                // Callers save a new person with isAdding false too (the persons editor, the
                // importers, restore, the sample congregation): one whose ID is not yet held is added.
                isAdding |= !Persons.Any(a => a.ID == p.ID);
                if (isAdding)
                {
                    // The handler is attached before the person joins the list, so every later
                    // change to this instance is stamped and shared. A person already held gets no
                    // second subscription from this call.
                    p.PropertyChanged += OnPersonPropertyChanged;
                    Persons.Add(p);
                    personUpdated = true;
                }
                return true;
            });
            if (!completedSuccessfully) return !personUpdated;
            // Only an edit of a person already held stamps the timestamps, fills missing report
            // months and queues a sync here. A newly added person leaves DataTimestamps and
            // p.Timestamp as they are in this method.
            if (!isAdding)
            {
                //This isn't a person being added to the Congregation, but a person that's already part of the Congregation
                //has been edited.
                AddMissingPublisherReportMonths(p);
                // PersonsTimestamp and the person's own Timestamp receive the same value, so the
                // edited person carries the newest persons stamp.
                DataTimestamps.PersonsTimestamp = HelperMethods.GetTimestampUtcNow;
                p.Timestamp = DataTimestamps.PersonsTimestamp;
                if (Congregation.CongregationSharingEnabled)
                {
                    ScheduleSync();
                }
            }
            InvokeRefreshOnDispatcher();
            FlagState17 = true;
            ScheduleLogWrite();

            // The change is logged with the person's current Deleted value and with whether it was
            // added.
            DiagnosticLogger.RecordObjectChange(this, p, p.Deleted, isAdding, false);
            // These notifications let bindings on the related lists, on families and on the
            // congregation read their values again after the person changed.
            RaisePropertyChanged(nameof(AssignmentsList));
            RaisePropertyChanged(nameof(PublisherReportsList));
            RaisePropertyChanged(nameof(EmergencyContactsList));
            RaisePropertyChanged(nameof(AwayPeriodsList));
            RaisePropertyChanged(nameof(PersonsList));
            RaisePropertyChanged(nameof(Persons));
            RaisePropertyChanged(nameof(Families));
            RaisePropertyChanged(nameof(Congregation));
            return true;
        }
    }

    /// <summary>
    /// Runs for every property change raised by a person added through SavePerson. It stamps the
    /// change of a stored property and flags the sync, speaker-sharing and companion app work that
    /// the field needs.
    /// </summary>
    private void OnPersonPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Ticking a person only changes which persons the export dialog hands on; it is no edit.
        if (e.PropertyName == nameof(Person.IsSelected))
        {
            // SelectedPersons is raised again and the method stops, so a selection change skips
            // the timestamp, sync, app flags and log write below.
            RaisePropertyChanged(nameof(SelectedPersons));
            return;
        }
        // A property that is never stored (such as the app screen's AppApprovalFailure) is no edit:
        // it is not stamped, saved or shared.
        JsonObjectContract stored = JsonSerializer.CreateDefault().ContractResolver.ResolveContract(typeof(Person)) as JsonObjectContract;
        // Newtonsoft's default contract for Person lists the members it knows. A name found there
        // with Ignored set (for example through JsonIgnore) is never saved. A name the contract
        // does not list gives null from FirstOrDefault and is treated as a stored change.
        if (stored?.Properties.FirstOrDefault(a => a.UnderlyingName == e.PropertyName)?.Ignored == true)
        {
            return;
        }
        DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);
        Person p = (Person)sender;
        // A first-name change also refreshes PersonsViewFilters, then is stamped, synced, flagged
        // for the app and refreshed like LastName or DOB.
        if (e.PropertyName == nameof(Person.FirstName))
        {
            RaisePropertyChanged(nameof(PersonsViewFilters));
        }
        else if (e.PropertyName == nameof(Person.Deleted))
        {
            // Toggling Deleted raises PersonsList again so that views bound to it read it anew.
            RaisePropertyChanged(nameof(PersonsList));
        }
        // Every stored change, whatever the property, moves the shared persons timestamp and
        // copies it onto this person.
        DataTimestamps.PersonsTimestamp = HelperMethods.GetTimestampUtcNow;
        p.Timestamp = DataTimestamps.PersonsTimestamp;
        // Clearing a talk flag deletes this person's Talk assignments of that kind. ToList copies
        // the matches first so the deletes do not change the sequence being enumerated.
        if (e.PropertyName == nameof(Person.UseForPublicTalksLocal) && !p.UseForPublicTalksLocal)
        {
            // Assignments are matched by comparing their UserID with the person's PersonID, not
            // ID. For example, clearing UseForPublicTalksLocal for a person whose PersonID is 412
            // deletes every LocalPublicTalk assignment with UserID 412 and leaves away talks
            // untouched.
            foreach (Assignment assignment in AssignmentsList.Where(a => a.UserID == p.PersonID && a.Type == AssignmentTypes.LocalPublicTalk).ToList())
            {
                DeleteAssignmentById(assignment.ID);
            }
        }
        else if (e.PropertyName == nameof(Person.UseForPublicTalksAway) && !p.UseForPublicTalksAway)
        {
            foreach (Assignment assignment in AssignmentsList.Where(a => a.UserID == p.PersonID && a.Type is AssignmentTypes.AwayPublicTalk).ToList())
            {
                DeleteAssignmentById(assignment.ID);
            }
        }

        if (Congregation.CongregationSharingEnabled && p != null)
        {
            // While congregation sharing is enabled, any stored change on any person queues a
            // sync.
            ScheduleSync();

            //If the person ID has been changed, re-add to the sharing server queue
            if (e.PropertyName == nameof(Person.PersonID) || e.PropertyName == nameof(Person.ID))
            {
                // SharedPersons is searched by the person's PersonID after the change. When no
                // shared person matches, nothing is queued.
                SharedPerson sp = SharedPersons.FirstOrDefault(a => a.ID == p.PersonID);
                if (sp != null)
                {
                    SharedPersonsWaitingToSend.Add(sp);
                }
            }
        }

        if (CongregationApp.AppEnabled)
        {
            string property = e.PropertyName;
            // Each field-name set raises its own flag, so one change can set more than one.
            // Contact fields count only when the app shows contact information in either of its
            // two ways.
            if (DataExportHelper.ReportFieldNames.Contains(property))
            {
                p.SendToAppAuthentication = true;
            }
            if (DataExportHelper.BasicInformationFieldNames.Contains(property))
            {
                p.SendToAppBasicInformation = true;
            }
            if ((CongregationApp.AppShowMyContactInformation || CongregationApp.AppShowPublisherInformationContactInformation)
                && DataExportHelper.ContactInformationFieldNames.Contains(property))
            {
                p.SendToAppContactInformation = true;
            }
        }

        // A speaker sharing sync needs sharing enabled, edit access to public talk scheduling and
        // a person still marked for away talks. Clearing UseForPublicTalksAway therefore queues
        // none, because the flag is already false when it is checked.
        if (CongregationSchedule.PublicSpeakerSharingEnabled
            && UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit
            && p.UseForPublicTalksAway)
        {
            QueuePublicSpeakerSharingSync();
        }

        // Only FirstName, LastName and DOB changes trigger the dispatcher refresh; other stored
        // fields skip it.
        if (e.PropertyName == nameof(Person.FirstName) || e.PropertyName == nameof(Person.LastName) || e.PropertyName == nameof(Person.DOB))
        {
            InvokeRefreshOnDispatcher();
        }

        // Ends like the other mutators here: FlagState17 is set and a log write is scheduled.
        FlagState17 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Lets other code in the assembly flag the data as changed and schedule the log write without
    /// touching timestamps, sync or app flags.
    /// </summary>
    internal void MarkChanged()
    {
        FlagState17 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Draws random nine-digit IDs from 100000000 to 999999999 and retries on collision. The check
    /// runs against Persons, which can still include deleted people, so old IDs are not reused
    /// while they stay in the list.
    /// </summary>
    /// <summary>
    /// Finds the loaded person that an incoming record with an unknown ID stands for, by first and
    /// last name (case and surrounding spaces ignored). More than one such person is ambiguous:
    /// null comes back and ambiguous is set.
    /// </summary>
    public static Person FindMatchingPerson(IEnumerable<Person> persons, Person person, out bool ambiguous)
    {
        // The incoming person's own ID is excluded, so a record never matches itself. Names are
        // trimmed and compared without regard to case, and a null name equals only another null
        // name.
        List<Person> matches = persons.Where(a => a.ID != person.ID
            && string.Equals(a.FirstName?.Trim(), person.FirstName?.Trim(), StringComparison.OrdinalIgnoreCase)
            && string.Equals(a.LastName?.Trim(), person.LastName?.Trim(), StringComparison.OrdinalIgnoreCase)).ToList();
        // For example, " anna " "SMITH" matches a loaded Anna Smith. Two loaded Anna Smiths give
        // null with ambiguous true, and none gives null with ambiguous false.
        ambiguous = matches.Count > 1;
        return matches.Count == 1 ? matches[0] : null;
    }

    public int GenerateUniquePersonId()
    {
        // Up to 10000 draws are tried before InvalidOperationException is thrown. Each draw is
        // checked against ID only, not against PersonID.
        for (int loop = 0; loop < 10000; loop++)
        {
            int id = RandomSource.Next(100000000, 1000000000);
            if (!Persons.Any(a => a.ID == id))
            {
                return id;
            }
        }
        throw new InvalidOperationException("Too many unique ID attempts failed.");
    }

    public void DeletePerson(int personID)
    {
        using (DiagnosticLogHelper.BeginOperation("DeletePerson", (object)null))
        {
            Person p = Persons.FirstOrDefault(a => a.ID == personID);
            // An ID that matches no person's ID returns without changing anything.
            if (p == null) return;
            // The timestamp is read once and used for both PersonsTimestamp and p.Delete, so the
            // deletion and the persons stamp carry the same value.
            long timestamp = HelperMethods.GetTimestampUtcNow;
            DataTimestamps.PersonsTimestamp = timestamp;
            // Linked records go through their own delete methods first, each over a ToList copy
            // because those deletes change the lists being read. Assignments are not removed by
            // this method.
            foreach (PublisherReport report in PublisherReportsList.Where(a => a.PersonID == personID).ToList())
            {
                DeletePublisherReport(report.ID);
            }
            foreach (EmergencyContact contact in EmergencyContactsList.Where(a => a.PersonID == personID).ToList())
            {
                DeleteEmergencyContact(contact.ID);
            }
            foreach (AwayPeriod period in AwayPeriodsList.Where(a => a.PersonID == personID).ToList())
            {
                DeleteAwayPeriod(period.ID);
            }

            if (Congregation.CongregationSharingEnabled)
            {
                ScheduleSync();
            }

            // With the app enabled, the person is flagged for the authentication and basic
            // information uploads. Contact information is flagged only when the app shows it.
            if (CongregationApp.AppEnabled)
            {
                p.SendToAppAuthentication = true;
                p.SendToAppBasicInformation = true;
                if (CongregationApp.AppShowMyContactInformation || CongregationApp.AppShowPublisherInformationContactInformation)
                {
                    p.SendToAppContactInformation = true;
                }
            }

            // The change is logged as a deletion before p.Delete runs. Nothing here removes p from
            // Persons, so GenerateUniquePersonId still sees its ID.
            DiagnosticLogger.RecordObjectChange(this, p, true, false, false);
            p.Delete(timestamp);
            InvokeRefreshOnDispatcher();

            // The Deleted field change is recorded explicitly after the person is marked deleted.
            DiagnosticLogHelper.RecordFieldChange(p, "Deleted");
            FlagState17 = true;
            ScheduleLogWrite();
            RaisePropertyChanged(nameof(AssignmentsList));
            RaisePropertyChanged(nameof(PublisherReportsList));
            RaisePropertyChanged(nameof(EmergencyContactsList));
            RaisePropertyChanged(nameof(AwayPeriodsList));
            RaisePropertyChanged(nameof(PersonsList));
            RaisePropertyChanged(nameof(Persons));
            RaisePropertyChanged(nameof(Families));
            RaisePropertyChanged(nameof(Congregation));
        }
    }

    public void RefreshPersonTimestamps()
    {
        // Every person gets the same stamp, read once. No change flag or log write follows, unlike
        // the other mutators in this region.
        DataTimestamps.PersonsTimestamp = HelperMethods.GetTimestampUtcNow;
        foreach (Person p in Persons.ToList())
        {
            p.Timestamp = DataTimestamps.PersonsTimestamp;
        }
    }

    public void ResetPersons(bool isDeleting)
    {
        using (DiagnosticLogHelper.BeginOperation("ClearPersons", (object)null))
        {
            Persons.Clear();
            // isDeleting chooses which of the two fixed values, -1 or 0, is stored as
            // PersonsTimestamp; neither comes from the clock.
            if (isDeleting)
            {
                DataTimestamps.PersonsTimestamp = -1L;
            }
            else
            {
                DataTimestamps.PersonsTimestamp = 0L;
            }
            FlagState17 = true;
            ScheduleLogWrite();
        }
    }

    public string GetPersonLabel(int id, NameFormat personNameType, bool includeAllContactInformation)
    {
        int selectedPersonID = id;
        string personInformation = string.Empty;
        Person p = null;
        // Reserved IDs are checked before any lookup and return their label in the congregation
        // language. The pending label alone is upper-cased.
        if (selectedPersonID == ProgramConstants.PERSON_ID_NONE)
        {
            return CongregationLanguageUI.None;
        }
        if (selectedPersonID == ProgramConstants.PERSON_ID_CIRCUIT_OVERSEER)
        {
            return CongregationLanguageUI.CircuitOverseer;
        }
        if (selectedPersonID == ProgramConstants.PERSON_ID_JW_STREAM)
        {
            return CongregationLanguageUI.JWStream;
        }
        if (selectedPersonID == ProgramConstants.PERSON_ID_AUTOMATIC_TASK)
        {
            return CongregationLanguageUI.Automatic;
        }
        if (selectedPersonID == ProgramConstants.PERSON_ID_PENDING)
        {
            return CongregationLanguageUI.Pending.ToUpper();
        }
        if (selectedPersonID == ProgramConstants.PERSON_ID_NOT_AVAILABLE)
        {
            return CongregationLanguageUI.NotAvailable;
        }
        // Only a positive ID is looked up, by PersonID or ID. Zero, a negative ID that is not
        // reserved, or an ID no person has gives an empty string.
        if (selectedPersonID > 0)
        {
            p = PersonsList.FirstOrDefault(a => a.MatchesPersonIDOrID(selectedPersonID));
        }

        if (p != null)
        {
            personInformation = HelperMethods.GetPersonDisplayName(p, personNameType);
            // Contact lines are appended with CRLF: the mobile phone, or the home phone only when
            // there is no mobile, then at most one email line.
            if (includeAllContactInformation)
            {
                if (!string.IsNullOrWhiteSpace(p.PhoneMobile))
                {
                    personInformation += "\r\n" + CongregationLanguageUI.MobilePhoneAbbreviation + p.PhoneMobile;
                }
                else if (!string.IsNullOrWhiteSpace(p.PhoneHome))
                {
                    personInformation += "\r\n" + CongregationLanguageUI.HomePhoneAbbreviation + p.PhoneHome;
                }

                // When the requested ID equals the public talk coordinator's and the congregation
                // uses its shared public talks email, that address replaces the person's own
                // email.
                if (selectedPersonID == Congregation.PublicTalkCoordinatorPersonID && CongregationSchedule.UseCongregationPublicTalksEmail)
                {
                    personInformation += "\r\n" + CongregationSchedule.CongregationPublicTalksEmail;
                }
                else if (!string.IsNullOrWhiteSpace(p.Email))
                {
                    personInformation += "\r\n" + p.Email;
                }
            }
        }
        return personInformation;
    }

    /// <summary>
    /// Returns null for an unknown ID, whereas GetFullNameReverseById returns an empty string in
    /// that case.
    /// </summary>
    public string GetLastNameById(int id)
    {
        int selectedPersonID = id;
        Person p = PersonsList.FirstOrDefault(i => i.MatchesPersonIDOrID(selectedPersonID));
        if (p == null)
        {
            return null;
        }
        return p.LastName;
    }

    public string GetFullNameReverseById(int id)
    {
        int selectedPersonID = id;
        Person p = PersonsList.FirstOrDefault(i => i.MatchesPersonIDOrID(selectedPersonID));
        if (p == null)
        {
            return string.Empty;
        }
        return p.FullNameReverse;
    }

    /// <summary>
    /// A member whose address is linked to the family takes the address of the family head found by
    /// FamilyID. If no head is found the result is an empty string, not the member's own address. A
    /// null person also gives an empty string.
    /// </summary>
    public string GetPersonAddress(Person person)
    {
        if (person != null && person.LinkAddressToFamily && !person.FamilyHead)
        {
            Person familyHead = PersonsList.FirstOrDefault(i => i.FamilyID == person.FamilyID && i.FamilyHead);
            if (familyHead != null)
            {
                return familyHead.Address;
            }
        }
        else if (person != null)
        {
            return person.Address;
        }
        return string.Empty;
    }

    /// <summary>
    /// Follows the same rule as GetPersonAddress and gives (null, null) wherever that method gives
    /// an empty string.
    /// </summary>
    public (double? Latitude, double? Longitude) GetPersonCoordinates(Person person)
    {
        if (person != null && person.LinkAddressToFamily && !person.FamilyHead)
        {
            Person familyHead = PersonsList.FirstOrDefault(i => i.FamilyID == person.FamilyID && i.FamilyHead);
            if (familyHead != null)
            {
                return (familyHead.AddressLatitude, familyHead.AddressLongitude);
            }
        }
        else if (person != null)
        {
            return (person.AddressLatitude, person.AddressLongitude);
        }
        return (null, null);
    }

    /// <summary>
    /// Lists the display name, both phones with their abbreviations and the email, one per line.
    /// Unlike GetPersonLabel, it shows both phones and uses ProgramUI labels.
    /// </summary>
    public string GetPersonContactCard(int id)
    {
        int selectedPersonID = id;
        string personInformation = string.Empty;
        Person p = PersonsList.FirstOrDefault(i => i.MatchesPersonIDOrID(selectedPersonID));
        if (p != null)
        {
            personInformation = p.DisplayName + Environment.NewLine;
            if (!string.IsNullOrWhiteSpace(p.PhoneMobile))
            {
                personInformation += ProgramUI.MobilePhoneAbbreviation + ": " + p.PhoneMobile + Environment.NewLine;
            }
            if (!string.IsNullOrWhiteSpace(p.PhoneHome))
            {
                personInformation += ProgramUI.HomePhoneAbbreviation + ": " + p.PhoneHome + Environment.NewLine;
            }
            if (!string.IsNullOrWhiteSpace(p.Email))
            {
                personInformation += p.Email;
            }
        }
        // Each line ends with Environment.NewLine, so the trailing break left when the email is
        // blank is trimmed here. For example, a name with only a mobile phone gives two lines and
        // no final break; an unknown ID gives an empty string.
        return personInformation.TrimEnd(new char[] { '\r', '\n' });
    }

    /// <summary>
    /// Both flag lookups, this one and IsPersonalInfoRemovedFromApp, give false for an unknown ID.
    /// </summary>
    public bool IsKeyPersonForWitnessing(int id)
    {
        int selectedPersonID = id;
        Person p = PersonsList.FirstOrDefault(i => i.MatchesPersonIDOrID(selectedPersonID));
        if (p == null) return false;
        return p.UseForPublicWitnessingKeyPerson;
    }

    public bool IsPersonalInfoRemovedFromApp(int id)
    {
        int selectedPersonID = id;
        Person p = PersonsList.FirstOrDefault(i => i.MatchesPersonIDOrID(selectedPersonID));
        if (p == null) return false;
        return p.RemovePersonalInformationFromApp;
    }
    #endregion Persons

    #region Validation Properties
    /// <summary>
    /// Builds a new list on every read, so the custom names from Congregation appear as they are at
    /// that moment.
    /// </summary>
    public List<string> PersonsViewFilters
    {
        get
        {
            return new List<string>
            {
                ProgramUI.Everyone
                , ProgramUI.Families
                , ProgramUI.AllPublishers
                , ProgramUI.ActivePublishers, ProgramUI.IrregularPublishers, ProgramUI.InactivePublishers, ProgramUI.UnbaptizedPublishers
                , ProgramUI.NonPublishers

                , ProgramUI.Baptized

                , ProgramUI.Elders
                , ProgramUI.MinisterialServants

                , ProgramUI.AppointedBrothers, ProgramUI.NonAppointedActiveBrothers
                , ProgramUI.Brothers
                , ProgramUI.Sisters

                , ProgramUI.AllPioneers
                , ProgramUI.RegularPioneers, ProgramUI.AuxiliaryPioneers, ProgramUI.SpecialPioneers, ProgramUI.FieldMissionaries

                , ProgramUI.GroupOverseers, ProgramUI.GroupAssistants

                , ProgramUI.FamilyHead
                , ProgramUI.ElderlyInfirm, ProgramUI.Child

                , ProgramUI.Blind, ProgramUI.Deaf

                , ProgramUI.Incarcerated

                , Congregation.CustomPersonInformation1

                , ProgramUI.Anointed

                , ProgramUI.KingdomHallKey

                , Congregation.CustomPersonSpiritual1, Congregation.CustomPersonSpiritual2, Congregation.CustomPersonSpiritual3, Congregation.CustomPersonSpiritual4, Congregation.CustomPersonSpiritual5, Congregation.CustomPersonSpiritual6, Congregation.CustomPersonSpiritual7

                , ProgramUI.ReportsDirectlyToBranch

                , ProgramUI.Removed
                , ProgramUI.Moved
            };
        }
    }
    /// <summary>
    /// Holds the same entries in the same order as PersonsViewFilters, with CongregationLanguageUI
    /// text wherever that list uses ProgramUI.
    /// </summary>
    public List<string> PersonsViewFiltersCongregationUI
    {
        get
        {
            return new List<string>
            {
                CongregationLanguageUI.Everyone
                , CongregationLanguageUI.Families
                , CongregationLanguageUI.AllPublishers
                , CongregationLanguageUI.ActivePublishers, CongregationLanguageUI.IrregularPublishers, CongregationLanguageUI.InactivePublishers, CongregationLanguageUI.UnbaptizedPublishers
                , CongregationLanguageUI.NonPublishers

                , CongregationLanguageUI.Baptized

                , CongregationLanguageUI.Elders
                , CongregationLanguageUI.MinisterialServants

                , CongregationLanguageUI.AppointedBrothers, CongregationLanguageUI.NonAppointedActiveBrothers
                , CongregationLanguageUI.Brothers
                , CongregationLanguageUI.Sisters

                , CongregationLanguageUI.AllPioneers
                , CongregationLanguageUI.RegularPioneers, CongregationLanguageUI.AuxiliaryPioneers, CongregationLanguageUI.SpecialPioneers, CongregationLanguageUI.FieldMissionaries

                , CongregationLanguageUI.GroupOverseers, CongregationLanguageUI.GroupAssistants

                , CongregationLanguageUI.FamilyHead
                , CongregationLanguageUI.ElderlyInfirm, CongregationLanguageUI.Child

                , CongregationLanguageUI.Blind, CongregationLanguageUI.Deaf

                , CongregationLanguageUI.Incarcerated

                , Congregation.CustomPersonInformation1

                , CongregationLanguageUI.Anointed

                , CongregationLanguageUI.KingdomHallKey

                , Congregation.CustomPersonSpiritual1, Congregation.CustomPersonSpiritual2, Congregation.CustomPersonSpiritual3, Congregation.CustomPersonSpiritual4, Congregation.CustomPersonSpiritual5, Congregation.CustomPersonSpiritual6, Congregation.CustomPersonSpiritual7

                , CongregationLanguageUI.ReportsDirectlyToBranch

                , CongregationLanguageUI.Removed
                , CongregationLanguageUI.Moved
            };
        }
    }

    /// <summary>
    /// Same entries and order as PersonsViewFilters, except that Families is left out.
    /// </summary>
    public List<string> EmailToPersonsViewFilters
    {
        get
        {
            return new List<string>
            {
                ProgramUI.Everyone

                , ProgramUI.AllPublishers
                , ProgramUI.ActivePublishers, ProgramUI.IrregularPublishers, ProgramUI.InactivePublishers, ProgramUI.UnbaptizedPublishers
                , ProgramUI.NonPublishers

                , ProgramUI.Baptized

                , ProgramUI.Elders
                , ProgramUI.MinisterialServants

                , ProgramUI.AppointedBrothers, ProgramUI.NonAppointedActiveBrothers
                , ProgramUI.Brothers
                , ProgramUI.Sisters

                , ProgramUI.AllPioneers
                , ProgramUI.RegularPioneers, ProgramUI.AuxiliaryPioneers, ProgramUI.SpecialPioneers, ProgramUI.FieldMissionaries

                , ProgramUI.GroupOverseers, ProgramUI.GroupAssistants

                , ProgramUI.FamilyHead
                , ProgramUI.ElderlyInfirm, ProgramUI.Child

                , ProgramUI.Blind, ProgramUI.Deaf

                , ProgramUI.Incarcerated

                , Congregation.CustomPersonInformation1

                , ProgramUI.Anointed

                , ProgramUI.KingdomHallKey

                , Congregation.CustomPersonSpiritual1, Congregation.CustomPersonSpiritual2, Congregation.CustomPersonSpiritual3, Congregation.CustomPersonSpiritual4, Congregation.CustomPersonSpiritual5, Congregation.CustomPersonSpiritual6, Congregation.CustomPersonSpiritual7

                , ProgramUI.ReportsDirectlyToBranch

                , ProgramUI.Removed
                , ProgramUI.Moved
            };
        }
    }

    /// <summary>
    /// Any comes first. The custom weekend, field service, duty, cleaning and garden care names are
    /// read from CongregationSchedule on each get.
    /// </summary>
    public List<string> PersonsAssignFilters
    {
        get
        {
            return new List<string>
            {
                ProgramUI.Any
                , ProgramUI.Chairman, ProgramUI.AuxiliaryClassroomCounselorShort
                , ProgramUI.Prayer

                , ProgramUI.TreasuresTalk
                , ProgramUI.SpiritualGems
                , ProgramUI.BibleReading

                , ProgramUI.CLMStudent

                , ProgramUI.StartingAConversation
                , ProgramUI.FollowingUp
                , ProgramUI.MakingDisciples
                , ProgramUI.ExplainingYourBeliefs

                , ProgramUI.Talk
                , ProgramUI.Assistant
                , ProgramUI.LivingParts
                , ProgramUI.CongregationBibleStudyAbbreviation
                , ProgramUI.Reader

                , ProgramUI.LocalPublicSpeaker
                , ProgramUI.AwayPublicSpeaker
                , ProgramUI.WeekendChairman
                , CongregationSchedule.CustomWatchtowerReader
                , CongregationSchedule.CustomWeekendAssignment1, CongregationSchedule.CustomWeekendAssignment2

                , ProgramUI.Hospitality
                , ProgramUI.PublicWitnessing
                , ProgramUI.ConductFieldServiceMeetings
                , CongregationSchedule.CustomFSAssignmentName
                , ProgramUI.FieldServicePrayers

                , CongregationSchedule.Duty1Name, CongregationSchedule.Duty2Name, CongregationSchedule.Duty3Name
                , CongregationSchedule.Duty4Name, CongregationSchedule.Duty5Name, CongregationSchedule.Duty6Name
                , CongregationSchedule.Duty7Name, CongregationSchedule.Duty8Name, CongregationSchedule.Duty9Name

                , ProgramUI.Maintenance
                , CongregationSchedule.CleaningType1, CongregationSchedule.CleaningType2, CongregationSchedule.CleaningType3, CongregationSchedule.CleaningType4
                , CongregationSchedule.GardenCareType1, CongregationSchedule.GardenCareType2
            };
        }
    }

    /// <summary>
    /// Lines up entry for entry with PersonsAssignFilters, with CongregationLanguageUI text in
    /// place of ProgramUI.
    /// </summary>
    public List<string> PersonsAssignFiltersCongregationUI
    {
        get
        {
            return new List<string>
            {
                CongregationLanguageUI.Any
                , CongregationLanguageUI.Chairman, CongregationLanguageUI.AuxiliaryClassroomCounselorShort
                , CongregationLanguageUI.Prayer

                , CongregationLanguageUI.TreasuresTalk
                , CongregationLanguageUI.SpiritualGems
                , CongregationLanguageUI.BibleReading

                , CongregationLanguageUI.CLMStudent

                , CongregationLanguageUI.StartingAConversation
                , CongregationLanguageUI.FollowingUp
                , CongregationLanguageUI.MakingDisciples
                , CongregationLanguageUI.ExplainingYourBeliefs

                , CongregationLanguageUI.Talk
                , CongregationLanguageUI.Assistant
                , CongregationLanguageUI.LivingParts
                , CongregationLanguageUI.CongregationBibleStudyAbbreviation
                , CongregationLanguageUI.Reader

                , CongregationLanguageUI.LocalPublicSpeaker
                , CongregationLanguageUI.AwayPublicSpeaker
                , CongregationLanguageUI.WeekendChairman
                , CongregationSchedule.CustomWatchtowerReader
                , CongregationSchedule.CustomWeekendAssignment1, CongregationSchedule.CustomWeekendAssignment2

                , CongregationLanguageUI.Hospitality
                , CongregationLanguageUI.PublicWitnessing
                , CongregationLanguageUI.ConductFieldServiceMeetings
                , CongregationSchedule.CustomFSAssignmentName
                , CongregationLanguageUI.FieldServicePrayers

                , CongregationSchedule.Duty1Name, CongregationSchedule.Duty2Name, CongregationSchedule.Duty3Name
                , CongregationSchedule.Duty4Name, CongregationSchedule.Duty5Name, CongregationSchedule.Duty6Name
                , CongregationSchedule.Duty7Name, CongregationSchedule.Duty8Name, CongregationSchedule.Duty9Name

                , CongregationLanguageUI.Maintenance
                , CongregationSchedule.CleaningType1, CongregationSchedule.CleaningType2, CongregationSchedule.CleaningType3, CongregationSchedule.CleaningType4
                , CongregationSchedule.GardenCareType1, CongregationSchedule.GardenCareType2
            };
        }
    }
    #endregion Validation Properties
}
