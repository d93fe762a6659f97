/*
 * Builds the recipient list and the attachments for the email screen's view model.
 * UpdateFilteredPersons turns the selected special filter and period into
 * EmailToPersonsFilteredList, drawing on the duty, territory and assignment helpers below and on
 * appContext's person and congregation lists. AddRecipientEmails then copies valid addresses from
 * such a list into Emails and raises change notices for the derived To, Cc, Bcc and status
 * properties. Attachments are collected on the UI thread and later resolved per email, so folder
 * attachments yield only the files whose name prefix matches that recipient. Sender settings and
 * feature-enablement warnings are checked from appContext before sending.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;

namespace PublicSpeakerSharing
{
    internal sealed partial class EmailViewModel : ObservableObject
    {
        #region Email Methods
        /// <summary>
        /// filter EmailToPersonsFilteredList
        /// </summary>
        public void UpdateFilteredPersons()
        {
            // Each branch replaces the whole list, so the previous filter's result never carries
            // over. A period index outside EmailFilterPeriods gives ElementAtOrDefault's default,
            // DateTime.MinValue, rather than throwing. Values outside 0 to 22 fall to the final
            // else and clear the list.
            if (SelectedSpecialEmailFilter == 0)
            {
                EmailToPersonsFilteredList = appContext.EmailToPersonsAssignFilter.Where(a => !IsAlreadyAdded(a)).ToList();
            }
            else if (SelectedSpecialEmailFilter == 1)
            {
                EmailToPersonsFilteredList = appContext.EmailToPersonsAssignFilter.Where(a => IsEligibleByPersonId(a)).ToList();
            }
            else if (SelectedSpecialEmailFilter == 2)
            {
                EmailToPersonsFilteredList = GetPersonsForAssignments(EmailAssignmentDutiesTypes.CLMAll, EmailFilterPeriods.ElementAtOrDefault(SelectedEmailFilterPeriod)).Where(a => CanAddPersonFilter(a)).ToList();
            }
            else if (SelectedSpecialEmailFilter == 3)
            {
                EmailToPersonsFilteredList = GetPersonsForAssignments(EmailAssignmentDutiesTypes.CLMSchool, EmailFilterPeriods.ElementAtOrDefault(SelectedEmailFilterPeriod)).Where(a => !IsAlreadyAdded(a)).ToList();
            }
            else if (SelectedSpecialEmailFilter == 4)
            {
                EmailToPersonsFilteredList = GetPersonsForAssignments(EmailAssignmentDutiesTypes.CLMNonSchool, EmailFilterPeriods.ElementAtOrDefault(SelectedEmailFilterPeriod)).Where(a => CanAddSpeaker(a)).ToList();
            }
            else if (SelectedSpecialEmailFilter == 5)
            {
                EmailToPersonsFilteredList = GetPersonsForAssignments(EmailAssignmentDutiesTypes.Weekend, EmailFilterPeriods.ElementAtOrDefault(SelectedEmailFilterPeriod)).Where(a => CanAddGroupMember(a)).ToList();
            }
            else if (SelectedSpecialEmailFilter == 6)
            {
                EmailToPersonsFilteredList = GetPersonsForAssignments(EmailAssignmentDutiesTypes.FieldService, EmailFilterPeriods.ElementAtOrDefault(SelectedEmailFilterPeriod)).Where(a => !IsAlreadyAdded(a)).ToList();
            }
            else if (SelectedSpecialEmailFilter == 7)
            {
                EmailToPersonsFilteredList = GetDutyPersonsForWeek(EmailFilterPeriods.ElementAtOrDefault(SelectedEmailFilterPeriod)).Where(a => !IsAlreadyAdded(a)).ToList();
            }
            else if (SelectedSpecialEmailFilter == 8)
            {
                EmailToPersonsFilteredList = GetCombinedPersonsForWeek(EmailAssignmentDutiesTypes.All, EmailFilterPeriods.ElementAtOrDefault(SelectedEmailFilterPeriod)).Where(a => !IsAlreadyAdded(a)).ToList();
            }
            else if (SelectedSpecialEmailFilter == 9)
            {
                EmailToPersonsFilteredList = GetOverduePersons().Where(a => CanAddAssignee(a)).ToList();
            }
            else if (SelectedSpecialEmailFilter == 10)
            {
                EmailToPersonsFilteredList = GetPersonsForAssignments(EmailAssignmentDutiesTypes.LocalPublicTalk, EmailFilterPeriods.ElementAtOrDefault(SelectedEmailFilterPeriod)).Where(a => CanAddFieldGroupMember(a)).ToList();
            }
            else if (SelectedSpecialEmailFilter == 11)
            {
                EmailToPersonsFilteredList = GetPublicSpeakerPersons(EmailFilterPeriods.ElementAtOrDefault(SelectedEmailFilterPeriod)).Where(a => !IsAlreadyAdded(a)).ToList();
            }
            else if (SelectedSpecialEmailFilter == 12)
            {
                EmailToPersonsFilteredList = GetWeekendSpeakers(EmailFilterPeriods.ElementAtOrDefault(SelectedEmailFilterPeriod)).Where(a => !IsAlreadyAdded(a)).ToList();
            }
            else if (SelectedSpecialEmailFilter == 13)
            {
                // Speaker congregations are wrapped as Person objects so they fit the same list.
                // MiddleName holds the congregation's name and CongregationID its ID, while a
                // newly generated ID keeps each wrapper distinct from real persons.
                List<Person> NotSpeakersPeople = new List<Person>();

                foreach (var speaker in appContext.PublicSpeakerCongregationsList.OrderBy(a => a.CircuitID).ThenBy(a => a.Name))
                {
                    // Both sides are upper-cased, so "smi" matches "Smith". A blank search text
                    // keeps every congregation.
                    if (string.IsNullOrWhiteSpace(PersonSearchText) || speaker.PTCFirstName.ToUpper().Contains(PersonSearchText.ToUpper()) || speaker.PTCLastName.ToUpper().Contains(PersonSearchText.ToUpper()))
                    {
                        NotSpeakersPeople.Add(new Person { CongregationID = speaker.ID, ID = appContext.GenerateUniquePersonId(), FirstName = speaker.PTCFirstName, LastName = speaker.PTCLastName, Gender = Gender.Male, Email = speaker.PTCEmail, MiddleName = speaker.Name });
                    }
                }

                EmailToPersonsFilteredList = NotSpeakersPeople.Where(a => !IsAlreadyAdded(a)).ToList();
            }
            else if (SelectedSpecialEmailFilter == 14)
            {
                List<Person> NotSpeakersPeople = new List<Person>();

                // Only congregations whose ID, as text, appears in pendingNames are kept, ordered
                // by circuit and then by name.
                foreach (var speaker in appContext.PublicSpeakerCongregationsList.Where(a => appContext.pendingNames.Any(name => name == a.ID.ToString())).OrderBy(a => a.CircuitID).ThenBy(a => a.Name))
                {
                    if (string.IsNullOrWhiteSpace(PersonSearchText) || speaker.PTCFirstName.ToUpper().Contains(PersonSearchText.ToUpper()) || speaker.PTCLastName.ToUpper().Contains(PersonSearchText.ToUpper()))
                    {
                        // Unlike filter 13, no ID is generated here, so ID keeps its default.
                        // GetAttachmentsForEmail matches these recipients by CongregationID while
                        // this filter is selected.
                        NotSpeakersPeople.Add(new Person { CongregationID = speaker.ID, FirstName = speaker.PTCFirstName, LastName = speaker.PTCLastName, Gender = Gender.Male, Email = speaker.PTCEmail, MiddleName = speaker.Name });
                    }
                }

                EmailToPersonsFilteredList = NotSpeakersPeople.Where(a => CanAddCongregationPerson(a)).ToList();
            }
            else if (SelectedSpecialEmailFilter == 15)
            {
                EmailToPersonsFilteredList = appContext.EmailToPersonsAssignFilter.Where(a => IsEligibleReporter(a)).ToList();
            }
            else if (SelectedSpecialEmailFilter == 16)
            {
                List<Person> sharedPersons = new List<Person>();

                // Shared persons are offered only to users with Edit access to congregation
                // administration; a null UserAccess leaves the list empty. FirstName carries the
                // full reversed name, so the wrapper has no separate last name.
                if (appContext.UserAccess?.CongregationAdministration == ViewAccessTypes.Edit)
                {
                    foreach (var sp in appContext.SharedPersons.Where(a => IsSharedPersonAvailable(a)))
                    {
                        sharedPersons.Add(new Person { CongregationID = appContext.Congregation.ID, ID = sp.ID, FirstName = sp.FullNameReverse, Gender = Gender.Male, Email = sp.Email });
                    }
                }
                EmailToPersonsFilteredList = sharedPersons.ToList();
            }
            else if (SelectedSpecialEmailFilter == 17)
            {
                EmailToPersonsFilteredList = appContext.EmailToPersonsAssignFilter.Where(a => !IsAlreadyAdded(a) && a.IsAppPerson && a.DelegateID == 0).ToList();
            }
            else if (SelectedSpecialEmailFilter == 18)
            {
                EmailToPersonsFilteredList = appContext.EmailToPersonsAssignFilter.Where(a => HasNoDevice(a)).ToList();
            }
            else if (SelectedSpecialEmailFilter == 19)
            {
                EmailToPersonsFilteredList = appContext.EmailToPersonsAssignFilter.Where(a => HasOutdatedAppDevice(a)).ToList();
            }
            else if (SelectedSpecialEmailFilter == 20)
            {
                EmailToPersonsFilteredList = appContext.EmailToPersonsAssignFilter.Where(a => !IsAlreadyAdded(a) && a.Privilege == Privilege.E).ToList();
            }
            else if (SelectedSpecialEmailFilter == 21)
            {
                // A single wrapper for the circuit overseer is built from the congregation record
                // with the fixed overseer ID. CanAddDelegate may drop it, leaving the list empty.
                EmailToPersonsFilteredList = new List<Person> { new Person { CongregationID = appContext.Congregation.ID, ID = ProgramConstants.PERSON_ID_CIRCUIT_OVERSEER, FirstName = appContext.Congregation.CircuitOverseerName, Gender = Gender.Male, Email = appContext.Congregation.CircuitOverseerEmail } }.Where(a => CanAddDelegate(a)).ToList();
            }
            else if (SelectedSpecialEmailFilter == 22)
            {
                var otherEmailToPersonsFilteredList = new List<Person>();
                // Results follow the order of OtherGroupsList, one captain per group.
                foreach (var type in appContext.OtherGroupsList)
                {
                    // Groups whose captain matches no person are dropped.
                    var personToAdd = appContext.PersonsListHere.FirstOrDefault(p => p.MatchesPersonIDOrID(type.CaptainID));
                    if (personToAdd != null && !IsAlreadyAdded(personToAdd))
                    {
                        otherEmailToPersonsFilteredList.Add(personToAdd);
                    }
                }

                EmailToPersonsFilteredList = otherEmailToPersonsFilteredList.ToList();
            }
            else
            {
                EmailToPersonsFilteredList = new List<Person>();
            }
        }

        /// <summary>
        /// These flags are computed on each read and raise no notice themselves; AddRecipientEmails
        /// raises it for them after changing Emails.
        /// </summary>
        public bool HasEmails => Emails.Count > 0;
        public bool HasUnsentEmails => Emails.Any(a => a.Result == EmailResultTypes.Unsent);
        public bool HasUnsentOrFailedEmails => Emails.Any(a => a.Result == EmailResultTypes.Unsent || a.Result == EmailResultTypes.Error);
        public bool HasFailedEmails => Emails.Any(a => a.Result == EmailResultTypes.Error);

        /// <summary>
        /// Persons with a duty in the seven days from startDate, limited to EmailToPersonsAssignFilter.
        /// </summary>
        private List<Person> GetDutyPersonsForWeek(DateTime startDate)
        {
            // The window spans seven calendar days: a Monday start date gives an end date of the
            // following Sunday at midnight.
            DateTime endDate = startDate.Date.AddDays(6);
            List<Person> persons = new List<Person>();
            foreach (Duty duty in appContext.DutiesList.Where(a => a.Date >= startDate && a.Date <= endDate && a.AssignTo == AssignToTypes.Person))
            {
                DutyMatch dutyMatch = new DutyMatch { Duty = duty };
                // The person must come from EmailToPersonsAssignFilter, so duty holders outside
                // that filter are skipped.
                Person person = appContext.EmailToPersonsAssignFilter.FirstOrDefault(dutyMatch.IsDutyUser);
                // The IsDutyUserCopy test against the persons already collected keeps a person
                // with several duties in the week to one entry.
                if (person != null && !persons.Any(dutyMatch.IsDutyUserCopy))
                {
                    persons.Add(person);
                }
            }
            return persons;
        }

        /// <summary>
        /// Persons with assignments of the type or duties in the week, each once; assignment
        /// holders come first.
        /// </summary>
        private List<Person> GetCombinedPersonsForWeek(EmailAssignmentDutiesTypes type, DateTime startDate)
        {
            // Concat puts assignment holders first, and GroupBy keeps each ID's first occurrence
            // in that order. A person found by both helpers is therefore taken from the assignment
            // list, and persons sharing an ID collapse into one.
            return GetPersonsForAssignments(type, startDate).Concat(GetDutyPersonsForWeek(startDate)).GroupBy(a => a.ID).Select(a => a.First()).ToList();
        }

        /// <summary>
        /// Persons holding a territory longer than the overdue period; a territory assigned to a
        /// group is reported to the group's overseer.
        /// </summary>
        private List<Person> GetOverduePersons()
        {
            List<Person> persons = new List<Person>();
            // The overdue period is counted in months back from now. With a period of 4, a run on
            // 15 July counts every still-open assignment given before 15 March.
            foreach (TerritoryAssignment territoryAssignment in appContext.TerritoryAssignmentsList.Where(a => a.DateAssigned != null && a.DateCompleted == null && a.DateAssigned < DateTime.Now.AddMonths(-appContext.CongregationTerritory.TerritoriesOverduePeriod)))
            {
                // A publisher ID above zero wins. Otherwise the overseer of the assigned field
                // service group is used, and when both IDs are zero no person is found and the
                // assignment is skipped.
                Person person = territoryAssignment.AssignedPublisherID > 0
                    ? appContext.PersonsListHere.FirstOrDefault(a => a.MatchesPersonIDOrID(territoryAssignment.AssignedPublisherID))
                    : appContext.PersonsListHere.FirstOrDefault(a => territoryAssignment.AssignedFieldServiceGroupID > 0 && a.FieldServiceGroupID == territoryAssignment.AssignedFieldServiceGroupID && a.GroupResponsibility == GroupResponsibilities.Overseer);
                // The check stops a publisher or overseer holding several overdue territories from
                // being listed more than once.
                if (person != null && !persons.Contains(person))
                {
                    persons.Add(person);
                }
            }
            return persons;
        }

        /// <summary>
        /// Checks whether the sender settings needed to send emails are incomplete
        /// </summary>
        /// <returns></returns>
        private bool IsEmailSettingsIncomplete()
        {
            // Gmail is checked before Microsoft, so when both flags are set only the Gmail sign-in
            // counts. The method returns true when something is missing.
            if (appContext.Settings.SendFromGmail)
            {
                return !appContext.Settings.SendFromGmailSignedIn || string.IsNullOrWhiteSpace(appContext.Settings.SenderName) || string.IsNullOrWhiteSpace(appContext.Settings.SenderEmail);
            }

            if (appContext.Settings.SendFromMicrosoft)
            {
                return !appContext.Settings.SendFromMicrosoftSignedIn || string.IsNullOrWhiteSpace(appContext.Settings.SenderName) || string.IsNullOrWhiteSpace(appContext.Settings.SenderEmail);
            }

            // SMTP
            return string.IsNullOrWhiteSpace(appContext.Settings.SenderName)
                || string.IsNullOrWhiteSpace(appContext.Settings.SenderEmail)
                || string.IsNullOrWhiteSpace(appContext.Settings.SMTPServer)
                || appContext.Settings.SMTPPort == 0
                || string.IsNullOrWhiteSpace(appContext.Settings.SMTPUsername)
                || string.IsNullOrWhiteSpace(appContext.Settings.SMTPPassword);
        }

        /// <summary>
        /// Add emails from the filtered list to the selected persons list
        /// </summary>
        /// <param name="filteredList">List of person to add to the emails list</param>
        /// <param name="emailTypes"> Determines which emails with be stored in the "cc" and which are stored in the "bcc" email addresses. If none are provided, all emails will be stored in the field</param>
        public void AddRecipientEmails(List<Person> filteredList, EmailSendMode emailTypes)
        {
            // Each valid address yields its own Email, so a person with two valid addresses
            // becomes two entries and one with none adds nothing. Addresses already in Emails are
            // not checked here.
            foreach (var person in filteredList)
            {
                if (HelperMethods.IsValidEmailAddress(person.Email))
                {
                    // Any mode other than Cc or Bcc leaves both flags false, which places the
                    // address on the To line.
                    Emails.Add(new Email { SendCc = (emailTypes == EmailSendMode.Cc), SendBcc = (emailTypes == EmailSendMode.Bcc), PersonID = person.ID, LegacyPersonID = person.LegacyPersonID, CongregationID = person.CongregationID, EmailAddress = person.Email, DisplayName = person.DisplayName, FirstName = person.FirstName, LastName = person.LastName, Result = EmailResultTypes.Unsent });
                }
                if (HelperMethods.IsValidEmailAddress(person.Email2))
                {
                    Emails.Add(new Email { SendCc = (emailTypes == EmailSendMode.Cc), SendBcc = (emailTypes == EmailSendMode.Bcc), PersonID = person.ID, LegacyPersonID = person.LegacyPersonID, CongregationID = person.CongregationID, EmailAddress = person.Email2, DisplayName = person.DisplayName, FirstName = person.FirstName, LastName = person.LastName, Result = EmailResultTypes.Unsent });
                }
            }

            // The view reads the status flags and text lines from Emails, so each must be raised
            // after the list changes.
            RaisePropertyChanged(nameof(Emails));
            // The screen's To, Cc and Bcc lines.
            RaisePropertyChanged(nameof(ToText));
            RaisePropertyChanged(nameof(CcText));
            RaisePropertyChanged(nameof(BccText));
            RaisePropertyChanged(nameof(HasEmails));
            RaisePropertyChanged(nameof(HasUnsentEmails));
            RaisePropertyChanged(nameof(HasUnsentOrFailedEmails));
            RaisePropertyChanged(nameof(HasFailedEmails));
        }


        public void AddAttachmentOnUiThread(ExportItem attachment)
        {
            // Invoke runs the body synchronously on the dispatcher thread, so the notice raised
            // below follows the add.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Only one folder attachment is kept: a second folder is ignored once one is
                // present, while plain files are still accepted.
                if(EmailAttachments.Any(a => a.MultiplePersons && attachment.MultiplePersons))
                {
                    return;
                }
                else if(attachment.MultiplePersons && Directory.Exists(attachment.FilePath))
                {
                    EmailAttachments.Add(attachment);
                }
                else if(File.Exists(attachment.FilePath))
                {
                    EmailAttachments.Add(attachment);
                }
            });

            RaisePropertyChanged(nameof(EmailAttachments));
        }

        /// <summary>
        /// Gets the attachments to send with an email, picking the per-person files from folder attachments
        /// </summary>
        /// <param name="email">The email the attachments are sent with</param>
        /// <returns></returns>
        private List<ExportItem> GetAttachmentsForEmail(Email email)
        {
            List<ExportItem> attachments = new List<ExportItem>();

            foreach (ExportItem attachment in EmailAttachments)
            {
                if (attachment.MultiplePersons)
                {
                    // Every file in the folder is considered, and the checks below decide which of
                    // them belong to this email.
                    foreach (string filePath in Directory.GetFiles(attachment.FilePath))
                    {
                        // This branch depends on the screen's current filter at send time, not on
                        // how the email was created.
                        if (SelectedSpecialEmailFilter == 14)
                        {
                            string fileKey = string.Empty;
                            string[] nameParts = Path.GetFileName(filePath).Split(new char[] { '_' });
                            if (nameParts.Length >= 2)
                            {
                                fileKey = nameParts[0];
                            }

                            // The key is the file name's text before the first underscore with a
                            // fixed suffix appended, compared as text with the recipient's
                            // CongregationID; this branch never parses a number. A file name without any
                            // underscore leaves the key empty, so the comparison is against the
                            // suffix alone.
                            if (fileKey + StringResolver.GetString(-280705059) == email.CongregationID.ToString())
                            {
                                attachments.Add(new ExportItem { Name = attachment.Name + Path.GetExtension(filePath), FilePath = filePath });
                            }
                        }
                        else
                        {
                            // A name such as "123_report.pdf" yields 123. A name without an
                            // underscore or with a non-numeric prefix leaves personId at 0, which
                            // then matches any email whose PersonID or LegacyPersonID is 0.
                            int personId = 0;
                            string[] nameParts = Path.GetFileName(filePath).Split(new char[] { '_' });
                            if (nameParts.Length >= 2)
                            {
                                int.TryParse(nameParts[0], out personId);
                            }

                            if (personId == email.PersonID || personId == email.LegacyPersonID)
                            {
                                // The attachment name becomes the base name, a dash, the group
                                // name or the person's full name, and then the file's extension. A
                                // person not found in PersonsList gives group ID 0 to
                                // GetFieldServiceGroupName.
                                if (attachment.ShowGroupName)
                                {
                                    Person person = appContext.PersonsList.FirstOrDefault(p => p.MatchesPersonIDOrID(personId));
                                    attachments.Add(new ExportItem { Name = attachment.Name + " - " + appContext.GetFieldServiceGroupName(person?.FieldServiceGroupID ?? 0) + Path.GetExtension(filePath), FilePath = filePath });
                                }
                                else
                                {
                                    attachments.Add(new ExportItem { Name = attachment.Name + " - " + appContext.GetPersonLabel(personId, NameFormat.FullName, false) + Path.GetExtension(filePath), FilePath = filePath });
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The extension is appended to the shared attachment object itself, so later
                    // emails find it already present and do not add it twice. For example,
                    // "Schedule" with file "s.pdf" becomes "Schedule.pdf". A file with no
                    // extension leaves the name unchanged, since every name ends with an empty
                    // string.
                    if (!attachment.Name.EndsWith(Path.GetExtension(attachment.FilePath)))
                    {
                        attachment.Name += Path.GetExtension(attachment.FilePath);
                    }
                    attachments.Add(attachment);
                }
            }

            return attachments;
        }

        /// <summary>
        /// Gets a warning when the email invites to a feature that is not enabled for the congregation
        /// </summary>
        /// <param name="additionalText">Further text of the email to check</param>
        /// <returns>The warning message, or null if there is nothing to warn about</returns>
        private string GetSharingWarningMessage(string additionalText)
        {
            // Custom templates are identified through LinkID and built-in ones through ID. With no
            // template, templateId is null and reads as 0 below.
            int? templateId = (selectedTemplate?.Custom ?? false) ? new int?(selectedTemplate.LinkID) : selectedTemplate?.ID;
            string content = SubjectText + MessageText + additionalText;

            // A template of category 7 with ID 1, or certain text anywhere in the subject, message
            // or extra text, marks the email as needing congregation sharing. ID 2 and other text
            // mark it as needing the app.
            bool needsSharing = selectedTemplate?.CategoryID == 7 && templateId.GetValueOrDefault() == 1
                || content.Contains(StringResolver.GetString(-280636825));
            bool needsApp = selectedTemplate?.CategoryID == 7 && templateId.GetValueOrDefault() == 2
                || content.Contains(StringResolver.GetString(-280705244))
                || content.Contains(StringResolver.GetString(-280636845))
                || content.Contains(StringResolver.GetString(-280820065));

            // Sharing is checked first, so an email needing both features returns only the sharing
            // message. A null congregation counts as sharing not enabled, since != true also holds
            // for null.
            if (needsSharing && appContext.Congregation?.CongregationSharingEnabled != true)
            {
                return appContext.ProgramUI.EmailInvitationEnableSharingMessage;
            }

            // A null CongregationApp is treated as the app not being enabled.
            if (needsApp && appContext.CongregationApp?.AppEnabled != true)
            {
                return appContext.ProgramUI.EmailInvitationEnableAppMessage;
            }

            return null;
        }
        #endregion
    }
}
