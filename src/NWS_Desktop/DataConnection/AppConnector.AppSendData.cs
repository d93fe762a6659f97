using Google.Cloud.Firestore;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace NWS_Desktop.DataConnection
{
    /// <summary>
    /// The uploads of the other version's send screen (AppSendDataViewModel). Each hands what it is
    /// given on to the program's own senders, which build the data and write it: the kinds of the
    /// send summary through AppDataSendViewModel, territories through SendTerritoryAppData, person
    /// sections through SendPersonAppData and logs through SendAppDataServerLogsAsync. AppStatus
    /// tells the screen how the send went.
    /// </summary>
    public partial class AppConnector : ObservableObject
    {
        public async Task UpdateCongregationObject(bool updateCongregation, bool updateInformationBoard, bool updateCongregationEvents,
            List<(DateTime, int)> midweekMeetingSchedulesAssignments, List<(DateTime, int)> midweekMeetingSchedulesDuties,
            List<(DateTime, int)> weekendMeetingSchedulesAssignments, List<(DateTime, int)> weekendMeetingSchedulesDuties,
            bool updateFieldServiceSchedules, bool updatePublicWitnessingSchedule, List<Duty> congregationDuties)
        {
            var kinds = new List<AppDataToSendTypes>();
            if (updateCongregation) kinds.Add(AppDataToSendTypes.Congregation);
            if (updateInformationBoard) kinds.Add(AppDataToSendTypes.InformationBoard);
            if (updateCongregationEvents) kinds.Add(AppDataToSendTypes.CongregationEvent);
            if (midweekMeetingSchedulesAssignments.Count > 0) kinds.Add(AppDataToSendTypes.MidweekMeetingScheduleAssignments);
            if (midweekMeetingSchedulesDuties.Count > 0) kinds.Add(AppDataToSendTypes.MidweekMeetingScheduleDuties);
            if (weekendMeetingSchedulesAssignments.Count > 0) kinds.Add(AppDataToSendTypes.WeekendMeetingScheduleAssignments);
            if (weekendMeetingSchedulesDuties.Count > 0) kinds.Add(AppDataToSendTypes.WeekendMeetingScheduleDuties);
            if (updateFieldServiceSchedules) kinds.Add(AppDataToSendTypes.FieldServiceSchedule);
            if (updatePublicWitnessingSchedule) kinds.Add(AppDataToSendTypes.PublicWitnessingSchedule);
            if (congregationDuties.Count > 0) kinds.Add(AppDataToSendTypes.CongregationDuty);

            await SendAppDataToSendTypes(kinds);
        }

        public async Task UpdatePersonObjects(List<int> personIDs, List<Person> personsToUpdate, List<Person> personsToDelete,
            List<CLMAssignment> cLMAssignments, List<Assignment> assignments, List<int> assignmentPersonIDs, List<int> dutyPersonIDs)
        {
            var kinds = new List<AppDataToSendTypes>();
            if (personsToUpdate.Count > 0 || personsToDelete.Count > 0) kinds.Add(AppDataToSendTypes.Person);
            if (cLMAssignments.Count > 0) kinds.Add(AppDataToSendTypes.CLMAssignment);
            if (assignments.Count > 0) kinds.Add(AppDataToSendTypes.Assignment);
            if (dutyPersonIDs.Count > 0) kinds.Add(AppDataToSendTypes.Duty);

            await SendAppDataToSendTypes(kinds);
        }

        /// <summary>
        /// The publishers are the people with a privilege whose personal information is not removed
        /// from the app (as AppObjectCreator.CreatePublishersObject takes them); they go in the
        /// contact-information section.
        /// </summary>
        public async Task UpdatePublishersObject()
        {
            var publishers = congregationData.PersonsListHere.Where(x => x.Privilege != Privilege.No && !x.RemovePersonalInformationFromApp).ToList();
            await SendPersonAppData(new Dictionary<PersonInfoCategory, List<Person>> { [PersonInfoCategory.ContactInformation] = publishers }, new List<ServerLog>());
        }

        /// <summary>An empty list makes SendPersonAppData delete the section on the server.</summary>
        public async Task RemovePublishersObject()
        {
            await SendPersonAppData(new Dictionary<PersonInfoCategory, List<Person>> { [PersonInfoCategory.ContactInformation] = new List<Person>() }, new List<ServerLog>());
        }

        public async Task UpdatePublicWitnessingReservations()
        {
            await SendAppDataToSendTypes(new[] { AppDataToSendTypes.PublicWitnessingReservation });
        }

        /// <summary>Deletes every reservation document of the congregation on the server.</summary>
        public async Task RemovePublicWitnessingReservations()
        {
            try
            {
                if (!congregationData.UserAccess.IsCongregationAdministrator && !AccessRules.CanEditDataType(congregationData, DataTypes.PublicWitnessingReservation))
                    throw new UnauthorizedAccessException(DataTypes.PublicWitnessingReservation.ToString());

                AppStatus = AppStatus.Connecting;
                var reservations = await db.Collection(FirestoreDatabaseVariables.CollectionRoot).Document(HelperMethods.FormatEncryptedCode(congregationData.Congregation.ID))
                    .Collection(FirestoreDatabaseVariables.Collection_PublicWitnessingReservations).GetSnapshotAsync();

                // Batches of 450 deletes, as RemoveTerritoryAppData writes them.
                for (int i = 0; i < reservations.Documents.Count; i += 450)
                {
                    WriteBatch batch = db.StartBatch();
                    foreach (var document in reservations.Documents.Skip(i).Take(450))
                        batch.Delete(document.Reference);
                    await batch.CommitAsync();
                }

                congregationData.ResetSendToAppFlags(DataTypes.PublicWitnessingReservation, false, true);
                AppStatus = AppStatus.Connected;
            }
            catch (Exception ex)
            {
                AppStatus = AppStatus.Error;
                AppStatusTextMain = AppStatusTextSecondary = string.Empty;
                ErrorMessage += congregationData.ProgramUI.ErrorMessageAppPublicWitnessingReservationUpdate + Environment.NewLine + ex;
            }
        }

        /// <summary>The territories are the numbered keys of the object AppObjectCreator.CreateTerritoriesObject built.</summary>
        public async Task UpdateTerritoriesObject(IDictionary<string, object> territoriesObject)
        {
            await SendTerritoryAppData(territoriesObject.Keys.Where(key => int.TryParse(key, out _)).Select(int.Parse).ToList());
        }

        /// <summary>SendTerritoryAppData writes each territory with its addresses and apartments.</summary>
        public async Task UpdateTerritoryAddressObjects(List<int> territoryIDs)
        {
            await SendTerritoryAppData(territoryIDs);
        }

        public async Task SendAppDataLogs(List<AppDataLog> appDataLogs, PublicSpeakerSharing.AppLogCategories appLogCategory)
        {
            await SendAppDataServerLogsAsync(appDataLogs.Select(log => new ServerLog
            {
                DateAndTime = log.Date,
                AppLogDataGroup = log.SentLogCategory switch
                {
                    AppDataSentLogCategories.InformationBoard => AppLogDataGroups.InformationBoard,
                    AppDataSentLogCategories.CongregationEvents => AppLogDataGroups.CongregationEvents,
                    AppDataSentLogCategories.MidweekMeeting => AppLogDataGroups.MidweekMeeting,
                    AppDataSentLogCategories.WeekendMeeting => AppLogDataGroups.WeekendMeeting,
                    AppDataSentLogCategories.FieldService => AppLogDataGroups.FieldService,
                    AppDataSentLogCategories.Duties => AppLogDataGroups.Duties,
                    AppDataSentLogCategories.PersonAuthentication or AppDataSentLogCategories.Persons => AppLogDataGroups.Persons,
                    AppDataSentLogCategories.Territories => AppLogDataGroups.Territories,
                    _ => AppLogDataGroups.CongregationSettings
                },
                LogText = log.AppLogText,
                PersonAndVersion = log.PersonAndVersion,
                Sent = appLogCategory == PublicSpeakerSharing.AppLogCategories.Synced,
                Imported = log.Imported || appLogCategory == PublicSpeakerSharing.AppLogCategories.Imported
            }).ToList());
        }

        /// <summary>Sends the send-summary rows that stand for these kinds (HelperMethods.GetAppDataToSendRowTypes).</summary>
        private Task<bool> SendAppDataToSendTypes(IEnumerable<AppDataToSendTypes> kinds)
        {
            return PublicSpeakerSharing.AppDataSendViewModel.SendRowTypes(congregationData, kinds.SelectMany(HelperMethods.GetAppDataToSendRowTypes).ToList());
        }
    }
}
