/*
 * Builds the recipient candidate list for the email screen from a numbered filter choice, sends a
 * test message through Gmail or SMTP, and checks whether the sender settings are complete.
 * SetEmailToPersonsFilteredList reads SelectedSpecialEmailFilter, SelectedEmailFilterPeriod,
 * PersonsToEmail and PersonSearchText, and replaces EmailToPersonsFilteredList with a new list.
 * Most of its branches drop anyone already in PersonsToEmail by comparing ID. TestGoogleEmailAsync
 * sends the test message to the sender's own address and records the outcome in Settings. It
 * raises the matching property change and resets SendingStatus to Unsent. MissingFrom checks the
 * settings that the selected provider needs, including the Gmail signed-in flag that a successful
 * test sets.
 */
using System;
using MicroMvvm;
using System.Linq;
using System.Windows;
using NWS_Desktop.Models;
using NWS_Desktop.Resources;
using System.Windows.Controls;
using Google.Apis.Auth.OAuth2;
using System.Collections.Generic;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Views.OtherViews;

namespace NWS_Desktop.ViewModels.PrintingViewModels
{
    partial class EmailViewModel : ObservableObject
    {
        #region Command Methods
        /// <summary>
        /// Filter values 0 to 22 each choose one branch, and any other value leaves an empty list.
        /// Branches that take a period use EmailFilterPeriods.ElementAtOrDefault, so an
        /// out-of-range SelectedEmailFilterPeriod passes the element type's default value to the
        /// helper rather than throwing.
        /// </summary>
        public void SetEmailToPersonsFilteredList()
        {
            // The shared exclusion !PersonsToEmail.Any(y => y.ID == x.ID) keeps people already
            // chosen out of the list. Filters 9, 13, 14, 15, 19, 21 and 22 do not apply this
            // exclusion here.
            if (SelectedSpecialEmailFilter == 0) // All Publishers
            {
                EmailToPersonsFilteredList =
                    _nwsDataObject.EmailToPersonsAssignFilter.Where(x => !PersonsToEmail.Any(y => y.ID == x.ID)).ToList();
            }
            else if (SelectedSpecialEmailFilter == 1) // All With Parts
            {
                // PersonsWithPart is matched against ID, so only persons whose ID appears in that
                // collection are kept.
                EmailToPersonsFilteredList =
                    _nwsDataObject.EmailToPersonsAssignFilter.Where(x => !PersonsToEmail.Any(y => y.ID == x.ID) && _nwsDataObject.PersonsWithPart.Any(y => y == x.ID)).ToList();
            }
            else if (SelectedSpecialEmailFilter == 2) // All CLM Assignments
            {
                EmailToPersonsFilteredList =
                    GetPersonsWithAssignments(EmailAssignmentDutiesTypes.CLMAll, EmailFilterPeriods.ElementAtOrDefault(SelectedEmailFilterPeriod)).Where(x => !PersonsToEmail.Any(y => y.ID == x.ID)).ToList();
            }
            else if (SelectedSpecialEmailFilter == 3) // All School CLM Assignments
            {
                EmailToPersonsFilteredList =
                    GetPersonsWithAssignments(EmailAssignmentDutiesTypes.CLMSchool, EmailFilterPeriods.ElementAtOrDefault(SelectedEmailFilterPeriod)).Where(x => !PersonsToEmail.Any(y => y.ID == x.ID)).ToList();
            }
            else if (SelectedSpecialEmailFilter == 4) // All Non-School CLM Assignments
            {
                EmailToPersonsFilteredList =
                    GetPersonsWithAssignments(EmailAssignmentDutiesTypes.CLMNonSchool, EmailFilterPeriods.ElementAtOrDefault(SelectedEmailFilterPeriod)).Where(x => !PersonsToEmail.Any(y => y.ID == x.ID)).ToList();
            }
            else if (SelectedSpecialEmailFilter == 5) // All Weekend Assignments
            {
                EmailToPersonsFilteredList =
                    GetPersonsWithAssignments(EmailAssignmentDutiesTypes.Weekend, EmailFilterPeriods.ElementAtOrDefault(SelectedEmailFilterPeriod)).Where(x => !PersonsToEmail.Any(y => y.ID == x.ID)).ToList();
            }
            else if (SelectedSpecialEmailFilter == 6) // All Field Service Assignments
            {
                EmailToPersonsFilteredList =
                    GetPersonsWithAssignments(EmailAssignmentDutiesTypes.FieldService, EmailFilterPeriods.ElementAtOrDefault(SelectedEmailFilterPeriod)).Where(x => !PersonsToEmail.Any(y => y.ID == x.ID)).ToList();
            }
            else if (SelectedSpecialEmailFilter == 7) // All With Duties
            {
                EmailToPersonsFilteredList =
                    GetPersonsWithDuties(EmailFilterPeriods.ElementAtOrDefault(SelectedEmailFilterPeriod)).Where(x => !PersonsToEmail.Any(y => y.ID == x.ID)).ToList();
            }
            else if (SelectedSpecialEmailFilter == 8) // All With Duties Assignment
            {
                EmailToPersonsFilteredList =
                    GetPersonsWithAnyAssignmentsDuties(EmailAssignmentDutiesTypes.All, EmailFilterPeriods.ElementAtOrDefault(SelectedEmailFilterPeriod)).Where(x => !PersonsToEmail.Any(y => y.ID == x.ID)).ToList();
            }
            else if (SelectedSpecialEmailFilter == 9) // All With Overdue Territory
            {
                // The helper's result is used as is, with no PersonsToEmail exclusion applied in
                // this branch.
                EmailToPersonsFilteredList = GetPersonsWithTerritoriesOverdue();
            }
            else if (SelectedSpecialEmailFilter == 10) // All With Public Talk Assignment
            {
                EmailToPersonsFilteredList =
                    GetPersonsWithAssignments(EmailAssignmentDutiesTypes.LocalPublicTalk, EmailFilterPeriods.ElementAtOrDefault(SelectedEmailFilterPeriod)).Where(x => !PersonsToEmail.Any(y => y.ID == x.ID)).ToList();
            }
            else if (SelectedSpecialEmailFilter == 11) // All With Public Speaker
            {
                EmailToPersonsFilteredList = GetPublicSpeakerCOBE(EmailFilterPeriods.ElementAtOrDefault(SelectedEmailFilterPeriod)).Where(x => !PersonsToEmail.Any(y => y.ID == x.ID)).ToList();
            }
            else if (SelectedSpecialEmailFilter == 12) // All With Public Talk Coordinator
            {
                EmailToPersonsFilteredList = GetPublicTalkCoordinator(EmailFilterPeriods.ElementAtOrDefault(SelectedEmailFilterPeriod)).Where(x => !PersonsToEmail.Any(y => y.ID == x.ID)).ToList();
            }
            else if (SelectedSpecialEmailFilter == 13) // Public Speaker List
            {
                // One Person is built for each public speaker congregation's coordinator, ordered
                // by circuit and then by congregation name. Each gets a fresh ID from
                // PersonsNextID, and its MiddleName holds the congregation name.
                List<Person> personsList = new List<Person>();

                foreach (PublicSpeakerCongregation publicSpeakerCongregation in _nwsDataObject.PublicSpeakerCongregationsList.OrderBy(x => x.CircuitID).ThenBy(x => x.Name))
                {
                    // Blank or whitespace search text keeps every entry. Otherwise both sides are
                    // upper-cased before Contains, so the match ignores case: "ann" matches a
                    // first name of "Hanna".
                    if (string.IsNullOrWhiteSpace(PersonSearchText) || publicSpeakerCongregation.PTCFirstName.ToUpper().Contains(PersonSearchText.ToUpper()) || publicSpeakerCongregation.PTCLastName.ToUpper().Contains(PersonSearchText.ToUpper()))
                    {
                        string circuitName = _nwsDataObject.GetCircuitName(publicSpeakerCongregation.CircuitID);

                        if (!string.IsNullOrEmpty(circuitName))
                        {
                            circuitName += " ";
                        }

                        personsList.Add(new Person()
                        {
                            CongregationID = publicSpeakerCongregation.ID,
                            PersonID = _nwsDataObject.PersonsNextID(),
                            FirstName = publicSpeakerCongregation.PTCFirstName,
                            LastName = publicSpeakerCongregation.PTCLastName,
                            Gender = Gender.Male,
                            Email = publicSpeakerCongregation.PTCEmail,
                            MiddleName = publicSpeakerCongregation.Name
                        });
                    }
                }

                EmailToPersonsFilteredList = personsList.ToList();
            }
            else if (SelectedSpecialEmailFilter == 14) // Outgoing Public Speakers
            {
                List<Person> personsList = new List<Person>();

                // Only congregations whose ID appears in PersonsWithPart are kept. Otherwise the
                // loop builds people in the same way as filter 13, but it does not set PersonID.
                foreach (PublicSpeakerCongregation publicSpeakerCongregation in _nwsDataObject.PublicSpeakerCongregationsList.Where(x => _nwsDataObject.PersonsWithPart.Any(y => y == x.ID)).OrderBy(x => x.CircuitID).ThenBy(x => x.Name))
                {
                    if (string.IsNullOrWhiteSpace(PersonSearchText) || publicSpeakerCongregation.PTCFirstName.ToUpper().Contains(PersonSearchText.ToUpper()) || publicSpeakerCongregation.PTCLastName.ToUpper().Contains(PersonSearchText.ToUpper()))
                    {
                        string circuitName = _nwsDataObject.GetCircuitName(publicSpeakerCongregation.CircuitID);

                        if (!string.IsNullOrEmpty(circuitName))
                        {
                            circuitName += " ";
                        }

                        personsList.Add(new Person()
                        {
                            CongregationID = publicSpeakerCongregation.ID,
                            FirstName = publicSpeakerCongregation.PTCFirstName,
                            LastName = publicSpeakerCongregation.PTCLastName,
                            Gender = Gender.Male,
                            Email = publicSpeakerCongregation.PTCEmail,
                            MiddleName = publicSpeakerCongregation.Name
                        });
                    }
                }

                EmailToPersonsFilteredList = personsList.ToList();
            }

            else if (SelectedSpecialEmailFilter == 15) // Missing Report This Month
            {
                // A person is kept when their privilege is not No, they are active, they report
                // here, and they have no report dated within the current calendar month, both ends
                // included. On 15 March, a report dated 31 March counts as filed, but one dated 28
                // February does not.
                EmailToPersonsFilteredList =
                    _nwsDataObject.EmailToPersonsAssignFilter.Where(x => x.Privilege != Privilege.No && x.Active && !x.DoesNotReportHere && !_nwsDataObject.PublisherReportsList.Any(y => y.PersonID == x.PersonID && y.ReportDate >= FormatHandler.FirstDateOfMonth(DateTime.Now) && y.ReportDate <= FormatHandler.LastDateOfMonth(DateTime.Now))).ToList();
            }
            else if (SelectedSpecialEmailFilter == 16) // Disabled Shared Ministry Legacy Accounts
            {
                List<Person> personsList = new List<Person>();

                // Shared persons are compared with PersonsToEmail through the composite ID
                // "congregationID-sharedID". A person is kept when either the desktop or the
                // mobile last connection is older than four months. Run on 10 June, a last
                // connection of 9 February qualifies and one of 11 February does not.
                foreach (SharedPerson sharedPerson in _nwsDataObject.SharedPersons.Where(x => !PersonsToEmail.Any(y => y.ID == _nwsDataObject.Congregation.ID + "-" + x.ID.ToString()) && (x.LastConnectedDesktop < DateTime.Now.AddMonths(-4) || x.LastConnectedMobile < DateTime.Now.AddMonths(-4))))
                {
                    // FullNameReverse goes into FirstName, and LastName is left unset.
                    personsList.Add(new Person()
                    {
                        CongregationID = _nwsDataObject.Congregation.ID,
                        PersonID = sharedPerson.ID,
                        FirstName = sharedPerson.FullNameReverse,
                        Gender = Gender.Male,
                        Email = sharedPerson.Email
                    });
                }

                EmailToPersonsFilteredList = personsList.ToList();
            }
            else if (SelectedSpecialEmailFilter == 17) // Connect New To App
            {
                // Keeps app persons whose DelegateID is 0.
                EmailToPersonsFilteredList =
                    _nwsDataObject.EmailToPersonsAssignFilter.Where(x => !PersonsToEmail.Any(y => y.ID == x.ID) && x.IsAppPerson && x.DelegateID == 0).ToList();
            }
            else if (SelectedSpecialEmailFilter == 18) // Resend To Add To App Instructions
            {
                // Same as filter 17, with the added rule that the person has no entry in Devices.
                EmailToPersonsFilteredList =
                    _nwsDataObject.EmailToPersonsAssignFilter.Where(x => !PersonsToEmail.Any(y => y.ID == x.ID) && x.IsAppPerson && x.DelegateID == 0 && !_nwsDataObject.Devices.Any(y => y.PersonID == x.PersonID)).ToList();
            }
            else if (SelectedSpecialEmailFilter == 19) // Update App Version
            {
                // Outdated means the device version is blank, shorter than three characters, or
                // differs from LatestAppVersion in its major and minor components. For example, a
                // device on "2.4.1" is listed when the latest is "2.5.0", but "2.5.3" is not.
                EmailToPersonsFilteredList =
                    _nwsDataObject.EmailToPersonsAssignFilter.Where(x => x.IsAppPerson && x.DelegateID == 0 && _nwsDataObject.Devices.Any(y => y.PersonID == x.PersonID && (string.IsNullOrWhiteSpace(y.Version) || y.Version.Length < 3 || Helpers.HelperMethods.MajorMinorVersion(y.Version) != Helpers.HelperMethods.MajorMinorVersion(_nwsDataObject.Settings.LatestAppVersion)))).ToList();
            }
            else if (SelectedSpecialEmailFilter == 20) // Unused Invites
            {
                // Keeps only persons whose privilege is E who are not already chosen.
                EmailToPersonsFilteredList =
                    _nwsDataObject.EmailToPersonsAssignFilter.Where(x => !PersonsToEmail.Any(y => y.ID == x.ID) && x.Privilege == Privilege.E).ToList();
            }
            else if (SelectedSpecialEmailFilter == 21) // Circuit Overseer
            {
                // Builds a single synthetic person from the congregation's circuit overseer name
                // and email.
                EmailToPersonsFilteredList = new List<Person>
                {
                    // This id of 1000000 is a placeholder and shouldn't make it and just a placeholder
                    new() { CongregationID = _nwsDataObject.Congregation.ID, PersonID = 1000000, FirstName = _nwsDataObject.Congregation.CircuitOverseerName, Gender = Gender.Male, Email = _nwsDataObject.Congregation.CircuitOverseerEmail }
                };
            }
            else if (SelectedSpecialEmailFilter == 22) // O.W. Group Captain
            {
                List<Person> personsList = new List<Person>();

                // Adds the person whose ID equals each group's CaptainID, and skips groups with no
                // match in PersonsListHere. A person who captains several groups is added once per
                // group.
                foreach (OtherGroup otherGroup in _nwsDataObject.OtherGroupsList)
                {
                    Person person = _nwsDataObject.PersonsListHere.FirstOrDefault(x => x.ID == otherGroup.CaptainID);

                    if (person != null)
                    {
                        personsList.Add(person);
                    }
                }

                EmailToPersonsFilteredList = personsList.ToList();
            }
            else // If somehow not one of the above
            {
                // Leaves an empty list rather than keeping the previous contents.
                EmailToPersonsFilteredList = new List<Person>();
            }
        }

        /// <summary>
        /// Sends a fixed test message from the configured sender to the sender's own address, with
        /// no CC, no BCC and no attachments.
        /// </summary>
        private void TestGoogleEmailAsync(UserCredential userCredential = null)
        {
            // The Gmail API is used only when SendFromGmail is set and a credential is passed.
            // Every other case goes through the SMTP settings, including Gmail selected with no
            // credential.
            if (_nwsDataObject.Settings.SendFromGmail && userCredential is not null)
            {
                SMTPEmailResult emailResult = GoogleEmailer.SendEmail(userCredential, _nwsDataObject.Settings.SenderEmail, _nwsDataObject.Settings.SenderName, new List<string> { _nwsDataObject.Settings.SenderEmail }, new List<string>(), new List<string>(), "Test message from NWS Desktop", "This is a test message generated by NWS Desktop.", new List<EmailAttachment>());

                // The result sets SendFromGmailSignedIn to true or false, and that flag is what
                // MissingFrom checks for the Gmail provider.
                if (emailResult.ResultType == EmailResultTypes.Sent)
                {
                    _nwsDataObject.Settings.SendFromGmailSignedIn = true;
                    // Raising the change lets bindings on SendFromGoogleAuthenticatedStatusText
                    // read the updated flag.
                    RaisePropertyChanged(nameof(SendFromGoogleAuthenticatedStatusText));
                }
                else
                {
                    _nwsDataObject.Settings.SendFromGmailSignedIn = false;
                    RaisePropertyChanged(nameof(SendFromGoogleAuthenticatedStatusText));
                    // Dispatcher.Invoke runs the modal error dialog on the UI thread and waits for
                    // it to close before the method continues.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // The dialog text joins the localized Error label with the message
                        // returned by the emailer.
                        CustomMessageInformationBig customMessageInformationBig = new(_nwsDataObject.ProgramUI.Error + ": " + emailResult.ErrorMessage, "")
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        };
                        customMessageInformationBig.ShowDialog();
                    });
                }
            }
            else
            {
                SMTPEmailResult emailResult = SMTPEmailer.SendEmail(_nwsDataObject.Settings.SenderName, _nwsDataObject.Settings.SenderEmail, _nwsDataObject.Settings.SMTPServer, _nwsDataObject.Settings.SMTPPort, _nwsDataObject.Settings.SMTPUsername, _nwsDataObject.Settings.SMTPPassword, new List<string> { _nwsDataObject.Settings.SenderEmail }, new List<string>(), new List<string>(), "Test message from NWS Desktop", "This is a test message generated by NWS Desktop.", new List<EmailAttachment>());

                if (emailResult.ResultType == EmailResultTypes.Sent)
                {
                    // Stores Sent as the SMTP test status so the bound status text can show it.
                    _nwsDataObject.Settings.SendFromOtherTestingStatusText = EmailResultTypes.Sent;
                    RaisePropertyChanged(nameof(SendFromOtherTestingStatusText));
                }
                else
                {
                    // Stores Error before showing the dialog, so the status text reflects the
                    // failure.
                    _nwsDataObject.Settings.SendFromOtherTestingStatusText = EmailResultTypes.Error;
                    RaisePropertyChanged(nameof(SendFromOtherTestingStatusText));
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        CustomMessageInformationBig customMessageInformationBig = new(_nwsDataObject.ProgramUI.Error + ": " + emailResult.ErrorMessage, "")
                        {
                            Owner = Application.Current.MainWindow,
                            DataContext = this
                        };
                        customMessageInformationBig.ShowDialog();
                    });
                }
            }

            // SendingStatus is reset to Unsent after every test, whether it succeeded or failed.
            SendingStatus = EmailResultTypes.Unsent;
        }

        /// <summary>
        /// Returns true when any setting needed by the selected sending method is missing. Gmail is
        /// checked before Microsoft, so if both flags are set, the Gmail rules apply.
        /// </summary>
        private bool MissingFrom()
        {
            if (_nwsDataObject.Settings.SendFromGmail)
            {
                // For Gmail, a successful sign-in plus a sender name and sender email are
                // required.
                return (!_nwsDataObject.Settings.SendFromGmailSignedIn || string.IsNullOrWhiteSpace(_nwsDataObject.Settings.SenderName) || string.IsNullOrWhiteSpace(_nwsDataObject.Settings.SenderEmail));
            }
            else if (_nwsDataObject.Settings.SendFromMicrosoft)
            {
                return (!_nwsDataObject.Settings.SendFromMicrosoftSignedIn || string.IsNullOrWhiteSpace(_nwsDataObject.Settings.SenderName) || string.IsNullOrWhiteSpace(_nwsDataObject.Settings.SenderEmail));
            }
            else
            {
                // For plain SMTP, all six fields must be present, and a port of 0 counts as
                // missing.
                return
                    (string.IsNullOrWhiteSpace(_nwsDataObject.Settings.SenderName) ||
                     string.IsNullOrWhiteSpace(_nwsDataObject.Settings.SenderEmail) ||
                     string.IsNullOrWhiteSpace(_nwsDataObject.Settings.SMTPServer) ||
                     _nwsDataObject.Settings.SMTPPort == 0 ||
                     string.IsNullOrWhiteSpace(_nwsDataObject.Settings.SMTPUsername) ||
                     string.IsNullOrWhiteSpace(_nwsDataObject.Settings.SMTPPassword));
            }
        }
        #endregion
    }
}
