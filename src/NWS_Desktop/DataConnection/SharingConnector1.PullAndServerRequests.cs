/*
 * Manages a congregation's shared data in Firestore and the program's calls to the sharing
 * region's cloud function. ProcessPullData only rewinds per-kind sync timestamps to -1.
 * ChangeCongregationSharingRegion pairs that reset with a delete in the old region, so the data
 * can be written again in the new one. RemoveCongregationAndSharedData and RemoveAllSharedData
 * delete collections one at a time in a fixed order, and ResendVerificationCode and EmailAllElders
 * build HTML mail through EmailHelper. SendRequestAsync finds its host with MatchesSharingRegion
 * from appContext settings; the small helpers at the end set SharingStatus to Failed, test regions
 * or people, and raise the property changes the UI binds to.
 */
using Google.Cloud.Firestore;
using MicroMvvm;
using MimeKit;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PublicSpeakerSharing;
using Syncfusion.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows;


namespace NWS_Desktop.DataConnection
{
    public partial class SharingConnector1 : ObservableObject
    {
        /// <summary>
        /// Sets the stored sync timestamp of one kind of shared data to -1, or of every kind when
        /// pullAllData is true; nothing is fetched or written to Firestore here. When pullAllData
        /// is true, the sharedDataType argument makes no difference. With pullAllData false, a kind
        /// that no branch matches leaves every timestamp untouched. Each branch is tested on its
        /// own, so a single call can reset several kinds only through the grouped territory
        /// branches or pullAllData.
        /// </summary>
        public void ProcessPullData(DataTypes sharedDataType, bool pullAllData = false)
        {
            // The four congregation kinds are set as direct properties of
            // appContext.DataTimestamps, not through AccessRules.
            if (sharedDataType == DataTypes.Congregation
                || pullAllData)
            {
                appContext.DataTimestamps.CongregationTimestamp = -1;
            }
            if (sharedDataType == DataTypes.CongregationApp
                || pullAllData)
            {
                appContext.DataTimestamps.CongregationAppTimestamp = -1;
            }
            if (sharedDataType == DataTypes.CongregationSchedule
                || pullAllData)
            {
                appContext.DataTimestamps.CongregationScheduleTimestamp = -1;
            }
            if (sharedDataType == DataTypes.CongregationTerritory
                || pullAllData)
            {
                appContext.DataTimestamps.CongregationTerritoryTimestamp = -1;
            }
            if (sharedDataType == DataTypes.CongregationEvent
                || pullAllData)
            {
                // From here on, each kind is reset through AccessRules.SetDataTimestamp with the
                // same -1 that the direct properties above receive.
                AccessRules.SetDataTimestamp(DataTypes.CongregationEvent, appContext, -1);
            }
            if (sharedDataType == DataTypes.CongregationAnnouncement
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.CongregationAnnouncement, appContext, -1);
            }
            if (sharedDataType == DataTypes.CongregationDocument
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.CongregationDocument, appContext, -1);
            }
            if (sharedDataType == DataTypes.CongregationFieldServiceReport
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.CongregationFieldServiceReport, appContext, -1);
            }
            if (sharedDataType == DataTypes.FieldServiceGroup
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.FieldServiceGroup, appContext, -1);
            }
            if (sharedDataType == DataTypes.OtherGroup
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.OtherGroup, appContext, -1);
            }
            if (sharedDataType == DataTypes.Family
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.Family, appContext, -1);
            }
            if (sharedDataType == DataTypes.Circuit
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.Circuit, appContext, -1);
            }
            if (sharedDataType == DataTypes.PublicSpeakerCongregation
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.PublicSpeakerCongregation, appContext, -1);
            }
            if (sharedDataType == DataTypes.PublicSpeaker
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.PublicSpeaker, appContext, -1);
            }
            if (sharedDataType == DataTypes.PublicSpeakerRequest
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.PublicSpeakerRequest, appContext, -1);
            }
            if (sharedDataType == DataTypes.LiteratureRequest
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.LiteratureRequest, appContext, -1);
            }
            if (sharedDataType == DataTypes.LiteratureItem
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.LiteratureItem, appContext, -1);
            }
            if (sharedDataType == DataTypes.MeetingAttendanceRecord
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.MeetingAttendanceRecord, appContext, -1);
            }
            if (sharedDataType == DataTypes.Person
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.Person, appContext, -1);
            }
            if (sharedDataType == DataTypes.AwayPeriod
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.AwayPeriod, appContext, -1);
            }
            if (sharedDataType == DataTypes.EmergencyContact
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.EmergencyContact, appContext, -1);
            }
            // Publisher reports are skipped while DisablePublisherReportsSharing is set, even when
            // pullAllData is true, so their timestamp keeps its current value.
            if ((sharedDataType == DataTypes.PublisherReport
                || pullAllData) && !this.appContext.Congregation.DisablePublisherReportsSharing)
            {
                AccessRules.SetDataTimestamp(DataTypes.PublisherReport, appContext, -1);
            }
            if (sharedDataType == DataTypes.CLMSchedule
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.CLMSchedule, appContext, -1);
            }
            if (sharedDataType == DataTypes.CLMAssignment
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.CLMAssignment, appContext, -1);
            }
            if (sharedDataType == DataTypes.LocalNeed
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.LocalNeed, appContext, -1);
            }
            if (sharedDataType == DataTypes.WeekendMeetingSchedule
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.WeekendMeetingSchedule, appContext, -1);
            }
            if (sharedDataType == DataTypes.AssignmentPublicTalk
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.AssignmentPublicTalk, appContext, -1);
            }
            if (sharedDataType == DataTypes.AssignmentWeekend
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.AssignmentWeekend, appContext, -1);
            }
            if (sharedDataType == DataTypes.AssignmentFieldService
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.AssignmentFieldService, appContext, -1);
            }
            if (sharedDataType == DataTypes.Duty
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.Duty, appContext, -1);
            }
            if (sharedDataType == DataTypes.FieldServiceLocation
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.FieldServiceLocation, appContext, -1);
            }
            if (sharedDataType == DataTypes.FieldServiceMeeting
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.FieldServiceMeeting, appContext, -1);
            }
            if (sharedDataType == DataTypes.FieldServiceTemplate
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.FieldServiceTemplate, appContext, -1);
            }
            if (sharedDataType == DataTypes.PublicWitnessingLocation
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.PublicWitnessingLocation, appContext, -1);
            }
            if (sharedDataType == DataTypes.PublicWitnessingTemplate
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.PublicWitnessingTemplate, appContext, -1);
            }
            if (sharedDataType == DataTypes.PublicWitnessingReservation
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.PublicWitnessingReservation, appContext, -1);
            }
            if (sharedDataType == DataTypes.MaintenanceTask
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.MaintenanceTask, appContext, -1);
            }
            if (sharedDataType == DataTypes.MaintenanceTaskCategory
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.MaintenanceTaskCategory, appContext, -1);
            }
            if (sharedDataType == DataTypes.COVisitActivity
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.COVisitActivity, appContext, -1);
            }
            if (sharedDataType == DataTypes.Schedule
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.Schedule, appContext, -1);
            }
            if (sharedDataType == DataTypes.Role
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.Role, appContext, -1);
            }
            // Territory and its numbered variants are reset as a group. Passing any one of the
            // four, for example Territory2, sets all four timestamps to -1. The address and
            // apartment families below follow the same rule.
            if (sharedDataType == DataTypes.Territory
                || sharedDataType == DataTypes.Territory1
                || sharedDataType == DataTypes.Territory2
                || sharedDataType == DataTypes.Territory3
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.Territory, appContext, -1);
                AccessRules.SetDataTimestamp(DataTypes.Territory1, appContext, -1);
                AccessRules.SetDataTimestamp(DataTypes.Territory2, appContext, -1);
                AccessRules.SetDataTimestamp(DataTypes.Territory3, appContext, -1);
            }
            if (sharedDataType == DataTypes.TerritoryAddress
                || sharedDataType == DataTypes.TerritoryAddress1
                || sharedDataType == DataTypes.TerritoryAddress2
                || sharedDataType == DataTypes.TerritoryAddress3
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.TerritoryAddress, appContext, -1);
                AccessRules.SetDataTimestamp(DataTypes.TerritoryAddress1, appContext, -1);
                AccessRules.SetDataTimestamp(DataTypes.TerritoryAddress2, appContext, -1);
                AccessRules.SetDataTimestamp(DataTypes.TerritoryAddress3, appContext, -1);
            }
            if (sharedDataType == DataTypes.TerritoryAddressApartment
                || sharedDataType == DataTypes.TerritoryAddressApartment1
                || sharedDataType == DataTypes.TerritoryAddressApartment2
                || sharedDataType == DataTypes.TerritoryAddressApartment3
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.TerritoryAddressApartment, appContext, -1);
                AccessRules.SetDataTimestamp(DataTypes.TerritoryAddressApartment1, appContext, -1);
                AccessRules.SetDataTimestamp(DataTypes.TerritoryAddressApartment2, appContext, -1);
                AccessRules.SetDataTimestamp(DataTypes.TerritoryAddressApartment3, appContext, -1);
            }
            // TerritoryAssignment and the kinds after it have no numbered variants and are reset
            // alone.
            if (sharedDataType == DataTypes.TerritoryAssignment
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.TerritoryAssignment, appContext, -1);
            }
            if (sharedDataType == DataTypes.TerritoryCampaign
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.TerritoryCampaign, appContext, -1);
            }
            if (sharedDataType == DataTypes.TerritoryCategory
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.TerritoryCategory, appContext, -1);
            }
            if (sharedDataType == DataTypes.TerritoryArea
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.TerritoryArea, appContext, -1);
            }
            if (sharedDataType == DataTypes.TerritoryLabel
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.TerritoryLabel, appContext, -1);
            }
            if (sharedDataType == DataTypes.UserTask
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.UserTask, appContext, -1);
            }
            if (sharedDataType == DataTypes.EmailTemplate
                || pullAllData)
            {
                AccessRules.SetDataTimestamp(DataTypes.EmailTemplate, appContext, -1);
            }
        }

        /// <summary>
        /// Deletes the congregation, its settings and its version records, then all of the
        /// congregation's shared collections. It then shows the NotSaved dialog and returns true.
        /// Every deletion is awaited in turn, so an exception from any one stops the rest and
        /// reaches the caller instead of a return value.
        /// </summary>
        public async Task<bool> RemoveCongregationAndSharedData(string congregationID)
        {
            // These three calls open a handle for the named project with FirestoreDb.Create each
            // time instead of using the connector's firestoreDb. Unlike the calls in
            // RemoveAllSharedData, they pass no congregation ID.
            await DeleteCollection(FirestoreDb.Create("example-sharing-project"), DataTypes.Congregation.ToString(), 500);
            await DeleteCollection(FirestoreDb.Create("example-sharing-project"), CollectionNames.CongregationSettings.ToString(), 500);
            await DeleteCollection(FirestoreDb.Create("example-sharing-project"), CollectionNames.NWSVersions.ToString(), 500);
            // Shared data is removed only after the three congregation-level collections; an
            // exception before this point leaves all shared data in place.
            await RemoveAllSharedData(congregationID);
            // Show is non-modal and sets no owner, unlike ShowUnsavedChangesDialog, so execution
            // goes straight on to the return.
            MessageDialog messageDialog = new MessageDialog(appContext.ProgramUI.NotSaved, "");
            messageDialog.Show();

            return true;
        }
        /// <summary>
        /// For congregationID, deletes the Setting and RemoteSetting collections, then one
        /// collection per data kind, each named by the kind's enum name. The kinds and their order
        /// match those reset in ProcessPullData after its four congregation kinds. Deletions run
        /// one after another, so an exception partway leaves the later collections untouched.
        /// Publisher reports are deleted here whatever DisablePublisherReportsSharing is set to.
        /// </summary>
        public async Task RemoveAllSharedData(string congregationID)
        {
            // Setting is also the collection that ResendVerificationCode searches by congregation
            // ID and writes the verification code into.
            await DeleteCollection(firestoreDb, CollectionNames.Setting.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, CollectionNames.RemoteSetting.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.CongregationEvent.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.CongregationAnnouncement.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.CongregationDocument.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.CongregationFieldServiceReport.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.FieldServiceGroup.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.OtherGroup.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.Family.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.Circuit.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.PublicSpeakerCongregation.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.PublicSpeaker.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.PublicSpeakerRequest.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.LiteratureRequest.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.LiteratureItem.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.MeetingAttendanceRecord.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.Person.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.AwayPeriod.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.EmergencyContact.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.PublisherReport.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.CLMSchedule.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.CLMAssignment.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.LocalNeed.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.WeekendMeetingSchedule.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.AssignmentPublicTalk.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.AssignmentWeekend.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.AssignmentFieldService.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.Duty.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.FieldServiceLocation.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.FieldServiceMeeting.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.FieldServiceTemplate.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.PublicWitnessingLocation.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.PublicWitnessingTemplate.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.PublicWitnessingReservation.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.MaintenanceTask.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.MaintenanceTaskCategory.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.COVisitActivity.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.Schedule.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.Role.ToString(), 500, congregationID);
            // Each numbered territory, address and apartment variant is a separate collection, so
            // each has its own call here.
            await DeleteCollection(firestoreDb, DataTypes.Territory.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.Territory1.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.Territory2.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.Territory3.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.TerritoryAddress.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.TerritoryAddress1.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.TerritoryAddress2.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.TerritoryAddress3.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.TerritoryAddressApartment.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.TerritoryAddressApartment1.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.TerritoryAddressApartment2.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.TerritoryAddressApartment3.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.TerritoryAssignment.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.TerritoryCampaign.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.TerritoryCategory.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.TerritoryArea.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.TerritoryLabel.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.UserTask.ToString(), 500, congregationID);
            await DeleteCollection(firestoreDb, DataTypes.EmailTemplate.ToString(), 500, congregationID);
        }
        /// <summary>
        /// Finds the Setting documents whose congregation ID field equals congregationID and stores
        /// a new six-digit code in the first one that exists. It then mails that code to the
        /// address in appContext.Settings.Email and returns what SendMessage reports for that one
        /// email. With no matching document, the code is neither stored nor sent, and the result is
        /// false.
        /// </summary>
        public async Task<bool> ResendVerificationCode(string congregationID)
        {
            Query sharedDataQuery = firestoreDb.Collection(CollectionNames.Setting.ToString()).WhereEqualTo(SharedConstants.CongregationID, congregationID);
            QuerySnapshot sharedDataQuerySnapshot = await sharedDataQuery.GetSnapshotAsync();
            // The bytes come from a cryptographic generator, not System.Random. The using block
            // disposes the generator once the four bytes are filled.
            byte[] randomBytes = new byte[4];
            using (RandomNumberGenerator randomNumberGenerator = RandomNumberGenerator.Create())
            {
                randomNumberGenerator.GetBytes(randomBytes);
            }
            // The four bytes are read as an unsigned integer, reduced modulo 899999 and offset by
            // 100000, which gives a code from 100000 to 999998. Example: a value of 1000000 gives
            // 1000000 % 899999 = 100001, so the code is 200001.
            int verificationCode = 100000 + (int)(BitConverter.ToUInt32(randomBytes, 0) % 899999);
            foreach (DocumentSnapshot document in sharedDataQuerySnapshot.Documents)
            {
                if (document.Exists)
                {
                    DocumentReference settingDocumentReference = document.Reference;
                    Dictionary<string, object> data = new Dictionary<string, object>
                    {
                        {SharedConstants.VerificationCode, verificationCode }
                    };
                    // MergeAll writes only the VerificationCode field and keeps the document's
                    // other fields as they are.
                    await settingDocumentReference.SetAsync(data, SetOptions.MergeAll);
                    // A new EmailHelper is built for this send from appContext. The From address
                    // comes from GetFromNameAndAddress, and the user's own Settings.Email is the
                    // single recipient.
                    EmailHelper emailHelper = new EmailHelper(this.appContext);
                    StringBuilder stringBuilderHTML = new StringBuilder();
                    stringBuilderHTML.Append("<p>Hello,</p>" + Environment.NewLine);
                    stringBuilderHTML.Append("<p></p>" + Environment.NewLine);
                    stringBuilderHTML.Append("<p>Your verification code is: " + verificationCode.ToString() + "</p>" + Environment.NewLine);
                    stringBuilderHTML.Append($"<p>With max respect, The {this.appContext.ProgramUI.ProgramName} Program.</p>" + Environment.NewLine);
                    MimeMessage mimeMessage = emailHelper.GenerateMimeMessage("", EmailHelper.GetFromNameAndAddress(this.appContext), new string[] { this.appContext.Settings.Email }, Array.Empty<string>(),
                        $"Congregation Verification Code", stringBuilderHTML.ToString(), Array.Empty<string>(), MessagePriority.Normal);
                    // Returning inside the loop means only the first existing document gets a code
                    // and an email; any later matches are left unchanged.
                    return emailHelper.SendMessage(EmailHelper.GetFromNameAndAddress(this.appContext), mimeMessage);
                }
            }

            return false;
        }
        /// <summary>
        /// Sends one urgent HTML email, from an address built for user, to every shared person who
        /// is not marked for remote deletion and has a non-blank email. Nothing happens unless
        /// congregation sharing is enabled and the current user is a congregation administrator.
        /// The method contains no await, so all the work is done before the returned task
        /// completes.
        /// </summary>
        public async Task EmailAllElders(string message, string user, string region)
        {
            if (this.appContext.Congregation.CongregationSharingEnabled && this.appContext.UserAccess.IsCongregationAdministrator)
            {
                try
                {
                    EmailHelper emailHelper = new EmailHelper(this.appContext);
                    StringBuilder stringBuilderHTML = new StringBuilder();
                    stringBuilderHTML.Append("<p>This email is for all NWS-O5E users within this congregation with Elder privileges.</p>" + Environment.NewLine);
                    stringBuilderHTML.Append($"<p></p>" + Environment.NewLine);
                    // Both user and message are HTML-encoded before newlines become <br>.
                    // Replacing after encoding keeps the inserted tags from being escaped, while
                    // markup typed into the message shows as text. Example: "a<b" then a newline
                    // then "c" becomes "a&lt;b<br>c".
                    stringBuilderHTML.Append("<p>" + System.Net.WebUtility.HtmlEncode(user) + " has communicated to you:" + Environment.NewLine + System.Net.WebUtility.HtmlEncode(message).Replace(Environment.NewLine, "<br>") + "</p>" + Environment.NewLine);
                    stringBuilderHTML.Append($"<p>With max respect, The {this.appContext.ProgramUI.ProgramName} Program.</p>" + Environment.NewLine);
                    // Persons with RemotelyDeleteData set or a blank email are left out, and the
                    // recipient array passed on may be empty. The subject line uses region and
                    // user unencoded, since it is a plain header rather than HTML.
                    MimeMessage mimeMessage = emailHelper.GenerateMimeMessage("", EmailHelper.GetFromNameAndAddress(this.appContext, user), this.appContext.SharedPersons.Where(person => !person.RemotelyDeleteData && !string.IsNullOrWhiteSpace(person.Email)).Select(person => person.Email).ToArray(), Array.Empty<string>(),
                        $"NWS-O5E Administrators Message from {region} Region {user}", stringBuilderHTML.ToString(), Array.Empty<string>(), MessagePriority.Urgent);
                    // The bool from SendMessage is not used, so only exceptions reach the catch
                    // below.
                    emailHelper.SendMessage(EmailHelper.GetFromNameAndAddress(this.appContext, user), mimeMessage);
                }
                catch (Exception ex)
                {
                    // Any exception from building or sending the mail is written to the server log
                    // and not rethrown.
                    WriteServerLogDB(ex.ToString());
                }
            }
        }
        /// <summary>
        /// Copies one Firestore document into a SharedData record of the given kind. The document
        /// ID becomes DataID, and optional fields missing from the document keep the SharedData
        /// defaults.
        /// </summary>
        private SharedData ToSharedData(DataTypes dataType, DocumentSnapshot document)
        {
            // DataSendReceiveDate is taken from DateTime.Now, so it is local time, not UTC.
            SharedData sharedData = new SharedData()
            {
                DataSendReceiveDate = DateTime.Now,
                DataID = document.Id,
                Type = dataType
            };
            if (document.ContainsField(SharedConstants.DataChangeDate))
            {
                // DataChangeDate is stored as a long; its decimal digits are parsed as a date with
                // the decoded format string. If parsing fails, TryParseExact sets result to
                // default(DateTime), and that value is still assigned.
                DateTime.TryParseExact(document.GetValue<long>(SharedConstants.DataChangeDate).ToString(), DataTimestampHelper.Base4Helper.Decode(OnlineConstants.VzkI), CultureInfo.InvariantCulture,
                                        DateTimeStyles.None, out DateTime result);
                sharedData.DataChangeDate = result;
            }
            if (document.ContainsField(SharedConstants.SharedPersonID))
            {
                sharedData.SharedPersonID = document.GetValue<int>(SharedConstants.SharedPersonID);
            }
            if (document.ContainsField(SharedConstants.ProgramVersion))
            {
                sharedData.ProgramVersion = document.GetValue<string>(SharedConstants.ProgramVersion);
            }
            if (document.ContainsField(SharedConstants.Description))
            {
                sharedData.Description = document.GetValue<string>(SharedConstants.Description);
            }

            return sharedData;
        }

        /// <summary>
        /// Posts request as JSON to functionString, relative to the base address, and returns the
        /// reply body parsed as a JObject. Any non-success status code gives null. A new HttpClient
        /// is built on every call, so no connection settings carry over between calls.
        /// </summary>
        private async Task<JObject> SendRequestAsync(string functionString, object request)
        {
            // The host is the selected sharing region's cloud function address from the config; the hidden
            // timeout and media type are left to the framework's defaults.
            HttpClient httpClient = new HttpClient(new HttpClientHandler() { UseDefaultCredentials = true, })
            {
                // First throws InvalidOperationException, before any request is sent, when no
                // entry in SharingRegions has the ID stored in Settings.SharingServerRegion.
                BaseAddress = new Uri(appContext.SharingRegions.First(MatchesSharingRegion).CloudFunction),
                DefaultRequestHeaders = { { OnlineConstants.heej, Environment.UserName }, { OnlineConstants.hein, "gzip, deflate, br" } }
            };

            string serializedRequest = Newtonsoft.Json.JsonConvert.SerializeObject(request);
            StringContent httpContent = new StringContent(serializedRequest, Encoding.UTF8);
            // A network failure comes out as an exception from PostAsync rather than as a null
            // return.
            HttpResponseMessage response = await httpClient.PostAsync(functionString, httpContent);
            if (response.IsSuccessStatusCode)
            {
                string jsonString = await response.Content.ReadAsStringAsync();
                // JObject.Parse throws if the body is not a JSON object, for example when the top
                // level is an array.
                return JObject.Parse(jsonString);
            }

            // A reply such as 404 or 500 ends here with null, and its body is not read.
            return null;
        }

        /// <summary>
        /// Moves the congregation to another cloud region: the connection moves to the destination
        /// (LoginToFirestore also stores the region in the settings), the congregation's shared data
        /// is deleted from the source region and all timestamps are reset, so the next sync writes
        /// all data to the destination. Returns false and changes nothing when firestoreDb is null,
        /// and false when the destination cannot be reached.
        /// </summary>
        public async Task<bool> ChangeCongregationSharingRegion(ServerEndpoint destination)
        {
            // Without a current database there is no source region to delete from, so nothing is
            // moved and no timestamp is reset.
            if (firestoreDb != null)
            {
                // The source handle is kept before LoginToFirestore moves the connection, so the
                // delete below still targets the old region.
                FirestoreDb sourceDb = firestoreDb;
                if (!await LoginToFirestore(destination))
                {
                    // A failed login returns before any deletion or timestamp reset, so the source
                    // region keeps its data.
                    return false;
                }
                // The delete covers the SharedData collection under the collection root, keyed by
                // the formatted congregation ID, and runs in the source database only.
                await DeleteCollection(sourceDb, $"{FirestoreDatabaseVariables.CollectionRoot}/{HelperMethods.FormatEncryptedCode(this.appContext.Congregation.ID)}/{FirestoreDatabaseVariables.Collection_SharedData}", 500);
                // The first seven calls reset only their own kind. The calls with pullAllData true
                // each reset every kind, so everything listed in ProcessPullData is reset after
                // the first of them; each kind is then synced again and, finding no data in the
                // destination, sends the local data there.
                ProcessPullData(DataTypes.Congregation);
                ProcessPullData(DataTypes.CongregationApp);
                ProcessPullData(DataTypes.CongregationSchedule);
                ProcessPullData(DataTypes.CongregationTerritory);
                ProcessPullData(DataTypes.CongregationEvent);
                ProcessPullData(DataTypes.CongregationAnnouncement);
                ProcessPullData(DataTypes.CongregationDocument);
                // DisablePublisherReportsSharing is checked inside ProcessPullData, so while it is
                // set, neither this call nor any later one resets the publisher report timestamp.
                ProcessPullData(DataTypes.PublisherReport, true);
                ProcessPullData(DataTypes.CLMSchedule, true);
                ProcessPullData(DataTypes.CLMAssignment, true);
                ProcessPullData(DataTypes.LocalNeed, true);
                ProcessPullData(DataTypes.WeekendMeetingSchedule, true);
                ProcessPullData(DataTypes.AssignmentPublicTalk, true);
                ProcessPullData(DataTypes.AssignmentWeekend, true);
                ProcessPullData(DataTypes.AssignmentFieldService, true);
                ProcessPullData(DataTypes.Duty, true);
                ProcessPullData(DataTypes.FieldServiceLocation, true);
                ProcessPullData(DataTypes.FieldServiceMeeting, true);
                ProcessPullData(DataTypes.FieldServiceTemplate, true);
                ProcessPullData(DataTypes.PublicWitnessingLocation, true);
                ProcessPullData(DataTypes.PublicWitnessingTemplate, true);
                ProcessPullData(DataTypes.PublicWitnessingReservation, true);
                // Raising the status properties lets bound UI re-read the sharing state after the
                // move.
                UpdateSharingStatus();

                return true;
            }

            return false;
        }
        /// <summary>
        /// Calls the cloud function named by AppendSharedDataActions.Z0WJ and returns the array
        /// under the SharedConstants.Value key of the reply as a list of strings, in the order the
        /// server sent them.
        /// </summary>
        public async Task<List<string>> DownloadSharingSecurityLogs()
        {
            // Array.Empty<string>() serializes to [], so the request body is an empty JSON array.
            var jObject = await SendRequestAsync(AppendSharedDataActions.Z0WJ, Array.Empty<string>());
            List<string> logItems = new List<string>();

            foreach (var row in jObject[SharedConstants.Value] as JArray)
            {
                // The explicit string cast converts each JToken; a JSON null element becomes a
                // null entry in the list.
                logItems.Add((string)row);
            }

            return logItems;
        }
        /// <summary>
        /// Public entry point for other code to refresh the sharing status bindings; it only
        /// forwards to RaiseSharingStatusChanged.
        /// </summary>
        public void UpdateSharingStatus()
        {
            RaiseSharingStatusChanged();
        }
        private void RaiseSharingStatusChanged()
        {
            // All four names are raised on every call, so a binding to any of them re-reads its
            // value whenever the status is refreshed.
            RaisePropertyChanged(SharedConstants.IsConnectionAvailableForSharing);
            RaisePropertyChanged(SharedConstants.IsConnectionNotAvailableForSharing);
            RaisePropertyChanged(SharedConstants.SharingStatusAsString);
            RaisePropertyChanged(SharedConstants.AreConnectionErrorsPresent);
        }
        /// <summary>
        /// Serializes the user's identity, settings and program version to JSON and returns the
        /// text produced by EncryptionHelper.EncryptV2Argon2idGcm. The anonymous type's property
        /// names become the JSON keys, so renaming one changes what the receiving side gets.
        /// </summary>
        private string EncryptAuthPayload(string sharedPersonAccessNodeToken, string loginNetBios)
        {
            // A missing authentication key, verification token or first name becomes an empty
            // string rather than a JSON null. The email is lower-cased and trimmed, so case and
            // surrounding spaces don't change the payload. Every occurrence of
            // OnlineConstants.biel is removed from loginNetBios.
            string requestText = JsonConvert.SerializeObject(new
            {
                SharedPersonAccessNodeToken = sharedPersonAccessNodeToken,
                SharedPersonAuthenticationKey = appContext.Settings.AuthenticationKey ?? string.Empty,
                SharedPersonEmail = appContext.Settings.Email.ToLower().Trim(),
                SharedPersonVerificationToken = appContext.Settings.VerificationToken ?? string.Empty,
                LoginNetBIOS = loginNetBios.Replace(OnlineConstants.biel, string.Empty),
                ProgramMajorVersion = ProgramConstants.MAJOR_VERSION,
                ProgramMinorVersion = ProgramConstants.MINOR_VERSION.ToString(),
                SharedPersonFirstName = appContext.Settings.FirstName ?? string.Empty,
                SharedPersonGUID = appContext.Settings.GUID,
                LoginMachine = Environment.MachineName,
            });

            // The key comes from the config field bjjw and the second argument from
            // OnlineConstants; neither value is set in this method.
            return EncryptionHelper.EncryptV2Argon2idGcm(requestText, this.appContext.Config.bjjw, OnlineConstants.aosz);
        }
        /// <summary>
        /// Predicate for SharingRegions lookups: it is true when the region's ID equals the region
        /// chosen in settings. SendRequestAsync passes it to First.
        /// </summary>
        private bool MatchesSharingRegion(ServerEndpoint region)
        {
            return region.ID == this.appContext.Settings.SharingServerRegion;
        }
        /// <summary>
        /// Builds an anonymous object holding the current SharingStatus as text and an error
        /// message that StringResolver returns for its numeric key. A serializer sees this object
        /// as Status plus Error.Message.
        /// </summary>
        private object CreateStatusMessage()
        {
            return new
            {
                Status = SharingStatus.ToString(),
                Error = new { Message = StringResolver.GetString(-280759033) }
            };
        }
        /// <summary>
        /// Shows the NotSaved dialog modally, owned by the main window, and blocks until the user
        /// closes it. In WPF, reading Application.Current.MainWindow and calling ShowDialog both
        /// need the UI thread.
        /// </summary>
        private void ShowUnsavedChangesDialog()
        {
            MessageDialog messageDialog = new MessageDialog(appContext.ProgramUI.NotSaved, string.Empty)
            {
                Owner = Application.Current.MainWindow
            };
            messageDialog.ShowDialog();
        }
        /// <summary>
        /// Returns the token that firebaseAuthLink holds at call time inside an already completed
        /// task; no refresh or network call happens.
        /// </summary>
        private Task<string> GetFirebaseTokenAsync()
        {
            return Task.FromResult(firebaseAuthLink.FirebaseToken);
        }
        /// <summary>
        /// Sets SharingStatus to Failed and returns the status, so a caller can record a failure
        /// and pass the status on in one expression.
        /// </summary>
        private SharingStatusTypes ResetSharingStatus()
        {
            SharingStatus = SharingStatusTypes.Failed;

            return SharingStatus;
        }
        /// <summary>
        /// Same effect as ResetSharingStatus, as are the other numbered copies down to
        /// ResetSharingStatus10; the this. prefix some of them use changes nothing.
        /// </summary>
        private SharingStatusTypes ResetSharingStatus2()
        {
            SharingStatus = SharingStatusTypes.Failed;

            return SharingStatus;
        }
        /// <summary>
        /// Same test as MatchesSharingRegion. The numbered copies down to MatchesSharingRegion8
        /// differ only in their parameter name.
        /// </summary>
        private bool MatchesSharingRegion2(ServerEndpoint region)
        {
            return region.ID == this.appContext.Settings.SharingServerRegion;
        }
        /// <summary>
        /// True only for the shared person whose ID matches Settings.SharedPersonID, who is not
        /// marked for remote deletion and who has a UserAccess object; if any one check fails, the
        /// result is false.
        /// </summary>
        private bool IsActiveSharedPerson(SharedPerson person)
        {
            return person.ID == this.appContext.Settings.SharedPersonID && !person.RemotelyDeleteData && person.UserAccess != null;
        }
        private SharingStatusTypes ResetSharingStatus3()
        {
            this.SharingStatus = SharingStatusTypes.Failed;

            return this.SharingStatus;
        }
        private SharingStatusTypes ResetSharingStatus4()
        {
            this.SharingStatus = SharingStatusTypes.Failed;

            return this.SharingStatus;
        }
        private SharingStatusTypes ResetSharingStatus5()
        {
            this.SharingStatus = SharingStatusTypes.Failed;

            return this.SharingStatus;
        }
        private SharingStatusTypes ResetSharingStatus6()
        {
            this.SharingStatus = SharingStatusTypes.Failed;

            return this.SharingStatus;
        }
        private bool MatchesSharingRegion3(ServerEndpoint cloudRegion)
        {
            return cloudRegion.ID == this.appContext.Settings.SharingServerRegion;
        }
        private SharingStatusTypes ResetSharingStatus7()
        {
            this.SharingStatus = SharingStatusTypes.Failed;

            return this.SharingStatus;
        }
        private SharingStatusTypes ResetSharingStatus8()
        {
            this.SharingStatus = SharingStatusTypes.Failed;

            return this.SharingStatus;
        }
        private bool MatchesSharingRegion4(ServerEndpoint cloudRegion)
        {
            return cloudRegion.ID == this.appContext.Settings.SharingServerRegion;
        }
        private SharingStatusTypes ResetSharingStatus9()
        {
            this.SharingStatus = SharingStatusTypes.Failed;

            return this.SharingStatus;
        }
        private SharingStatusTypes ResetSharingStatus10()
        {
            this.SharingStatus = SharingStatusTypes.Failed;

            return this.SharingStatus;
        }
        private bool MatchesSharingRegion5(ServerEndpoint dbCloudRegion)
        {
            return dbCloudRegion.ID == this.appContext.Settings.SharingServerRegion;
        }
        private bool MatchesSharingRegion6(ServerEndpoint cloudRegion)
        {
            return cloudRegion.ID == this.appContext.Settings.SharingServerRegion;
        }
        private bool MatchesSharingRegion7(ServerEndpoint cloudRegion)
        {
            return cloudRegion.ID == this.appContext.Settings.SharingServerRegion;
        }
        private bool MatchesSharingRegion8(ServerEndpoint cloudRegion)
        {
            return cloudRegion.ID == this.appContext.Settings.SharingServerRegion;
        }
    }
}
