/*
 * Builds log records and readable log texts for data-sharing and app-data-exchange events, plus
 * short identifying texts for logged model objects. CreateSharingLog and CreateAppDataLog stamp
 * the current UTC time and the string from GetPersonAndVersion. CreateTextFromSharingLog and
 * CreateTextFromAppDataLog turn such records back into one localized line: they convert the time
 * to local and look up labels in ProgramUI lists by enum value. CreateDataLogText sends any
 * object, by its runtime type, to a per-type formatter. Most formatters return DeleteLog for
 * deleted objects and otherwise a name, date or composite description.
 */
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Linq;
using System.Globalization;

namespace NWS_Desktop.DataConnection
{
    #region DataLogCreator Class

    /// <summary>
    /// Stateless helper. Every call reads the current settings, culture and ProgramUI texts at that
    /// moment, so the same record can produce different text after a language or culture change.
    /// </summary>
    public static class DataLogCreator
    {
        #region Methods

        /// <summary>
        /// Stores Date in UTC. CreateTextFromSharingLog converts it to local time only for display.
        /// Leaving serverDataNotExist at false selects the "changed by" wording when the record is
        /// shown later.
        /// </summary>
        public static SharingLog1 CreateSharingLog(NWSDataObject _nwsDataObject, SharedDataTypes sharedDataType, string sharingLogText, bool serverDataNotExist = false)
        {
            return new SharingLog1()
            {
                Date = DateTime.UtcNow,
                SharedDataType = sharedDataType,
                SharingLogText = sharingLogText,
                PersonAndVersion = GetPersonAndVersion(_nwsDataObject),
                ServerDataNotExist = serverDataNotExist
            };
        }

        /// <summary>
        /// Both categories are optional. CreateTextFromAppDataLog checks ReceivedLogCategory first,
        /// so if both are set the sent category is ignored. If neither is set, the header part of
        /// the text is empty. A null logText is stored as "" so later reads need no null check.
        /// </summary>
        public static AppDataLog CreateAppDataLog(NWSDataObject _nwsDataObject, string logText, AppDataSentLogCategories? sentLogCategory = null, AppDataReceivedLogCategories? receivedLogCategory = null, bool imported = false)
        {
            return new AppDataLog()
            {
                Date = DateTime.UtcNow,
                SentLogCategory = sentLogCategory,
                ReceivedLogCategory = receivedLogCategory,
                Imported = imported,
                AppLogText = logText == null ? "" : logText,
                PersonAndVersion = GetPersonAndVersion(_nwsDataObject)
            };
        }

        /// <summary>
        /// Produces "&lt;local short date/time&gt;: &lt;data type label&gt; &lt;ChangedBy or
        /// SharedDataNotFoundSyncBy&gt; &lt;person and version&gt;", with SharingLogText appended
        /// on a new line when it has visible content.
        /// </summary>
        public static string CreateTextFromSharingLog(NWSDataObject _nwsDataObject, SharingLog1 sharingLog)
        {
            // ToLocalTime treats a DateTime of Unspecified kind as UTC and leaves a Local one
            // unchanged. This matches records created by CreateSharingLog, which use
            // DateTime.UtcNow.
            var sharedLocalTime = sharingLog.Date.ToLocalTime();
            // The "g" pattern is the culture's short date followed by its short time, with no
            // seconds.
            string sharedLocalTimeStr = sharedLocalTime.ToString("g", CultureInfo.CurrentCulture);
            // The label is found by the enum's numeric value, so the order of ProgramUI.DataTypes
            // must match SharedDataTypes. An index past the end, or a negative one, makes
            // ElementAtOrDefault return null, and that becomes "" instead of an exception.
            string sharedDataTypeStr = _nwsDataObject.ProgramUI.DataTypes.ElementAtOrDefault((int)sharingLog.SharedDataType) ?? "";

            string result;
            // ServerDataNotExist only changes the verb phrase. The timestamp, label and person
            // part stay the same in both branches.
            if (sharingLog.ServerDataNotExist)
                result = sharedLocalTimeStr + ": " + sharedDataTypeStr + " " + _nwsDataObject.ProgramUI.SharedDataNotFoundSyncBy + " " + sharingLog.PersonAndVersion;
            else
                result = sharedLocalTimeStr + ": " + sharedDataTypeStr + " " + _nwsDataObject.ProgramUI.ChangedBy + " " + sharingLog.PersonAndVersion;

            // Text that is null, empty or whitespace only is dropped entirely, so no trailing
            // blank line is added.
            if (!String.IsNullOrWhiteSpace(sharingLog.SharingLogText))
                return result + Environment.NewLine + sharingLog.SharingLogText;

            return result;
        }

        /// <summary>
        /// Same layout as CreateTextFromSharingLog, but the label and verb come from the received
        /// or sent category. A received log reads "imported by" or "received by"; a sent log reads
        /// "sent by".
        /// </summary>
        public static string CreateTextFromAppDataLog(NWSDataObject _nwsDataObject, AppDataLog appDataLog)
        {
            var sharedLocalTime = appDataLog.Date.ToLocalTime();
            string sharedLocalTimeStr = sharedLocalTime.ToString("g", CultureInfo.CurrentCulture);

            // Stays "" when neither category has a value. In that case a non-blank AppLogText is
            // returned with a leading newline.
            string result = "";

            if (appDataLog.ReceivedLogCategory.HasValue)
            {
                // Labels are looked up by the enum's numeric value, so the order of
                // ProgramUI.NWPAppInterchangeDataTypes must match the enum order. A missing
                // entry gives "" instead of throwing.
                string logCategory = _nwsDataObject.ProgramUI.NWPAppInterchangeDataTypes.ElementAtOrDefault((int)appDataLog.ReceivedLogCategory.Value) ?? "";
                // Imported is only consulted for received logs. On a sent-only log it has no
                // effect on the text.
                if (appDataLog.Imported)
                    result = sharedLocalTimeStr + ": " + logCategory + " " + _nwsDataObject.ProgramUI.ImportedBy + " " + appDataLog.PersonAndVersion;
                else
                    result = sharedLocalTimeStr + ": " + logCategory + " " + _nwsDataObject.ProgramUI.ReceivedBy + " " + appDataLog.PersonAndVersion;
            }
            else if (appDataLog.SentLogCategory.HasValue)
            {
                // Sent labels come from a separate ProgramUI list indexed by
                // AppDataSentLogCategories. The same rules apply: list order must follow the enum,
                // and a missing entry gives "".
                string logCategory = _nwsDataObject.ProgramUI.AppDataSentLogCategories.ElementAtOrDefault((int)appDataLog.SentLogCategory.Value) ?? "";
                // Same timestamp and person part as the received branch; only the label and SentBy
                // differ.
                result = sharedLocalTimeStr + ": " + logCategory + " " + _nwsDataObject.ProgramUI.SentBy + " " + appDataLog.PersonAndVersion;
            }

            // As in the sharing text, blank log text adds nothing.
            if (!String.IsNullOrWhiteSpace(appDataLog.AppLogText))
                return result + Environment.NewLine + appDataLog.AppLogText;

            return result;
        }

        /// <summary>
        /// Example: for person 42 with display name "Ann", the result is "Ann
        /// (&lt;MAJOR_VERSION&gt; #&lt;MINOR_VERSION&gt; NWS Desktop)". Both log factories embed
        /// this string in each new record at creation time, so a later name change does not alter
        /// old records.
        /// </summary>
        public static string GetPersonAndVersion(NWSDataObject _nwsDataObject)
        {
            return GetPersonDisplayNameOrId(_nwsDataObject, _nwsDataObject.Settings.SharedPersonID) + " (" + ProgramConstants.MAJOR_VERSION + " #" + ProgramConstants.MINOR_VERSION.ToString() + " NWS Desktop)";
        }

        /// <summary>
        /// Falls back to the numeric ID whenever no usable display name is returned, so the person
        /// part is never blank.
        /// </summary>
        private static string GetPersonDisplayNameOrId(NWSDataObject data, int personId)
        {
            var name = data.GetPersonName(personId, NameFormats.DisplayName);
            // A name of only whitespace counts as missing, as do null and empty.
            if (!string.IsNullOrWhiteSpace(name))
                return name;
            // Invariant culture keeps the digits of the ID the same whatever the user's regional
            // settings are.
            return "pID: " + personId.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Type-switch dispatcher. Null input and any unlisted type both return an empty string.
        /// The checks run top to bottom and the first match wins, so if a listed type derives from
        /// another listed type, the more specific check must come earlier. Only the person-,
        /// territory- and assignment-related formatters receive _nwsDataObject, because they
        /// resolve names or territory codes through it.
        /// </summary>
        public static string CreateDataLogText(NWSDataObject _nwsDataObject, object dataToLog)
        {
            if (dataToLog == null)
                return string.Empty;

            if (dataToLog is Congregation congregation)
                return CreateDataLogCongregation(congregation);
            if (dataToLog is CongregationApp congregationApp)
                return CreateDataLogCongregationApp(congregationApp);
            if (dataToLog is CongregationSchedule congregationSchedule)
                return CreateDataLogCongregationSchedule(congregationSchedule);
            if (dataToLog is CongregationTerritory congregationTerritory)
                return CreateDataLogCongregationTerritory(congregationTerritory);
            if (dataToLog is CongregationEvent congregationEvent)
                return CreateDataLogCongregationEvent(congregationEvent);
            if (dataToLog is CongregationFieldServiceReport congregationFieldServiceReport)
                return CreateDataLogCongregationFieldServiceReport(congregationFieldServiceReport);
            if (dataToLog is FieldServiceGroup fieldServiceGroup)
                return CreateDataLogFieldServiceGroup(fieldServiceGroup);
            if (dataToLog is OtherGroup otherGroup)
                return CreateDataLogOtherGroup(otherGroup);
            if (dataToLog is Family family)
                return CreateDataLogFamily(family);
            if (dataToLog is Circuit circuit)
                return CreateDataLogCircuit(circuit);
            if (dataToLog is PublicSpeakerCongregation publicSpeakerCongregation)
                return CreateDataLogPublicSpeakerCongregation(publicSpeakerCongregation);
            if (dataToLog is PublicSpeakerRequest publicSpeakerRequest)
                return CreateDataLogPublicSpeakerRequest(publicSpeakerRequest);
            if (dataToLog is Person person)
                return CreateDataLogPerson(person);
            if (dataToLog is AwayPeriod awayPeriod)
                return CreateDataLogAwayPeriod(awayPeriod);
            if (dataToLog is EmergencyContact emergencyContact)
                return CreateDataLogEmergencyContact(_nwsDataObject, emergencyContact);
            if (dataToLog is PublisherReport publisherReport)
                return CreateDataLogPublisherReport(_nwsDataObject, publisherReport);
            if (dataToLog is CLMSchedule clmSchedule)
                return CreateDataLogCLMSchedule(clmSchedule);
            if (dataToLog is CLMAssignment clmAssignment)
                return CreateDataLogCLMAssignment(_nwsDataObject, clmAssignment);
            if (dataToLog is LocalNeed localNeed)
                return CreateDataLogLocalNeed(localNeed);
            if (dataToLog is WeekendMeetingSchedule weekendMeetingSchedule)
                return CreateDataLogWeekendMeetingSchedule(weekendMeetingSchedule);
            if (dataToLog is Assignment assignment)
                return CreateDataLogAssignment(_nwsDataObject, assignment);
            if (dataToLog is Duty duty)
                return CreateDataLogDuty(duty);
            if (dataToLog is FieldServiceLocation fieldServiceLocation)
                return CreateDataLogFieldServiceLocation(fieldServiceLocation);
            if (dataToLog is FieldServiceMeeting fieldServiceMeeting)
                return CreateDataLogFieldServiceMeeting(fieldServiceMeeting);
            if (dataToLog is MaintenanceTaskCategory maintenanceTaskCategory)
                return CreateDataLogMaintenanceTaskCategory(maintenanceTaskCategory);
            if (dataToLog is MaintenanceTask maintenanceTask)
                return CreateDataLogMaintenanceTask(maintenanceTask);
            if (dataToLog is COVisitActivity coVisitActivity)
                return CreateDataLogCOVisitActivity(coVisitActivity);
            if (dataToLog is Territory territory)
                return CreateDataLogTerritory(_nwsDataObject, territory);
            if (dataToLog is TerritoryAssignment territoryAssignment)
                return CreateDataLogTerritoryAssignment(_nwsDataObject, territoryAssignment);
            if (dataToLog is TerritoryAddress territoryAddress)
                return CreateDataLogTerritoryAddress(_nwsDataObject, territoryAddress);
            if (dataToLog is TerritoryAddressApartment territoryAddressApartment)
                return CreateDataLogTerritoryAddressApartment(_nwsDataObject, territoryAddressApartment);
            if (dataToLog is TerritoryCategory territoryCategory)
                return CreateDataLogTerritoryCategory(territoryCategory);
            if (dataToLog is TerritoryCampaign territoryCampaign)
                return CreateDataLogTerritoryCampaign(territoryCampaign);
            if (dataToLog is TerritoryLabel territoryLabel)
                return CreateDataLogTerritoryLabel(territoryLabel);
            if (dataToLog is TerritoryArea territoryArea)
                return CreateDataLogTerritoryArea(territoryArea);
            if (dataToLog is UserTask userTask)
                return CreateDataLogUserTask(userTask);

            return string.Empty;
        }

        /// <summary>
        /// The congregation-level formatters (Congregation, CongregationApp, CongregationSchedule,
        /// CongregationTerritory) return only "ID: &lt;ID&gt;" and never look at a deleted state.
        /// </summary>
        private static string CreateDataLogCongregation(Congregation congregation)
        {
            return "ID: " + congregation.ID;
        }

        private static string CreateDataLogCongregationApp(CongregationApp congregationApp)
        {
            return "ID: " + congregationApp.ID;
        }

        private static string CreateDataLogCongregationSchedule(CongregationSchedule congregationSchedule)
        {
            return "ID: " + congregationSchedule.ID;
        }

        private static string CreateDataLogCongregationTerritory(CongregationTerritory congregationTerritory)
        {
            return "ID: " + congregationTerritory.ID;
        }

        private static string CreateDataLogCongregationEvent(CongregationEvent congregationEvent)
        {
            // For deleted objects the stored DeleteLog replaces the name. Most formatters below
            // repeat this check before building their normal text.
            if (congregationEvent.Deleted)
                return congregationEvent.DeleteLog;
            return congregationEvent.Name;
        }

        private static string CreateDataLogCongregationFieldServiceReport(CongregationFieldServiceReport congregationFieldServiceReport)
        {
            // Unlike the congregation formatters above, this returns the bare ID with no "ID: "
            // prefix.
            return congregationFieldServiceReport.ID.ToString();
        }

        private static string CreateDataLogCircuit(Circuit circuit)
        {
            if (circuit.Deleted)
                return circuit.DeleteLog;
            return circuit.Name;
        }

        private static string CreateDataLogPublicSpeakerCongregation(PublicSpeakerCongregation publicSpeakerCongregation)
        {
            if (publicSpeakerCongregation.Deleted)
                return publicSpeakerCongregation.DeleteLog;
            return publicSpeakerCongregation.Name;
        }

        private static string CreateDataLogFieldServiceGroup(FieldServiceGroup fieldServiceGroup)
        {
            if (fieldServiceGroup.Deleted)
                return fieldServiceGroup.DeleteLog;
            return fieldServiceGroup.Name;
        }

        private static string CreateDataLogOtherGroup(OtherGroup otherGroup)
        {
            if (otherGroup.Deleted)
                return otherGroup.DeleteLog;
            return otherGroup.Name;
        }

        private static string CreateDataLogFamily(Family family)
        {
            if (family.Deleted)
                return family.DeleteLog;
            return family.Name;
        }

        private static string CreateDataLogPerson(Person person)
        {
            if (person.Deleted)
                return person.DeleteLog;
            // DisplayName is read from the Person object itself, not resolved through
            // GetPersonName.
            return person.DisplayName;
        }

        /// <summary>
        /// Logs the raw PersonID rather than a resolved name.
        /// </summary>
        private static string CreateDataLogAwayPeriod(AwayPeriod awayPeriod)
        {
            if (awayPeriod.Deleted)
                return awayPeriod.DeleteLog;

            var culture = CultureInfo.CurrentCulture;
            // "MMM yyyy" gives the culture's abbreviated month name and a four-digit year. Days
            // are dropped, so two periods within the same months produce identical text.
            string fromDate = awayPeriod.FromDate.ToString("MMM yyyy", culture);
            string toDate = awayPeriod.ToDate.ToString("MMM yyyy", culture);

            // Result shape: PersonID, a space, the from month and year, a hyphen, then the to
            // month and year.
            return awayPeriod.PersonID + " " + fromDate + "-" + toDate;
        }

        private static string CreateDataLogEmergencyContact(NWSDataObject nwsDataObject, EmergencyContact emergencyContact)
        {
            if (emergencyContact.Deleted)
                return emergencyContact.DeleteLog;
            // The person's display name and the contact's name are joined by one space. An empty
            // resolved name leaves a leading space.
            return nwsDataObject.GetPersonName(emergencyContact.PersonID, NameFormats.DisplayName) + " " + emergencyContact.Name;
        }

        private static string CreateDataLogPublisherReport(NWSDataObject nwsDataObject, PublisherReport publisherReport)
        {
            if (publisherReport.Deleted)
                return publisherReport.DeleteLog;

            var culture = CultureInfo.CurrentCulture;
            // The name is resolved from PersonID through the data object, so the text reflects the
            // name at logging time.
            var personName = nwsDataObject.GetPersonName(publisherReport.PersonID, NameFormats.DisplayName);
            var date = publisherReport.Date.ToString("MMM yyyy", culture);

            return personName + " - " + date;
        }

        private static string CreateDataLogCLMSchedule(CLMSchedule clmSchedule)
        {
            if (clmSchedule.Deleted)
                return clmSchedule.DeleteLog;

            var culture = CultureInfo.CurrentCulture;
            var date = clmSchedule.Date.ToString("d", culture);

            // The language group ID is appended for any value other than -2. For -2 the text is
            // the short date alone.
            if (clmSchedule.LanguageGroupID != -2)
                date += string.Format(" Language Group ID: {0}", clmSchedule.LanguageGroupID);

            return date;
        }

        private static string CreateDataLogCLMAssignment(NWSDataObject nwsDataObject, CLMAssignment clmAssignment)
        {
            if (clmAssignment.Deleted)
                return clmAssignment.DeleteLog;

            var culture = CultureInfo.CurrentCulture;
            var date = clmAssignment.Date.ToString("d", culture);
            var personName = nwsDataObject.GetPersonName(clmAssignment.PersonID, NameFormats.DisplayName);

            // Example shape: "<short date> - <PartType> - <person name>", optionally followed by
            // the language group suffix below.
            string result = string.Format("{0} - {1} - {2}", date, clmAssignment.PartType, personName);
            // Same -2 rule as in CreateDataLogCLMSchedule.
            if (clmAssignment.LanguageGroupID != -2)
                result += string.Format(" Language Group ID: {0}", clmAssignment.LanguageGroupID);

            return result;
        }

        private static string CreateDataLogLocalNeed(LocalNeed localNeed)
        {
            if (localNeed.Deleted)
                return localNeed.DeleteLog;
            return localNeed.Title;
        }

        /// <summary>
        /// Returns the short date only and has no deleted check, so deleted and live schedules log
        /// the same way.
        /// </summary>
        private static string CreateDataLogWeekendMeetingSchedule(WeekendMeetingSchedule weekendMeetingSchedule)
        {
            var culture = CultureInfo.CurrentCulture;
            return weekendMeetingSchedule.Date.ToString("d", culture);
        }

        private static string CreateDataLogAssignment(NWSDataObject nwsDataObject, Assignment assignment)
        {
            if (assignment.Deleted)
                return assignment.DeleteLog;

            var culture = CultureInfo.CurrentCulture;
            var date = assignment.Date.ToString("d", culture);
            // The person is looked up by UserID here, where the other assignment kinds use
            // PersonID.
            var personName = nwsDataObject.GetPersonName(assignment.UserID, NameFormats.DisplayName);

            return string.Format("{0} - {1} - {2}", date, assignment.Type, personName);
        }

        private static string CreateDataLogPublicSpeakerRequest(PublicSpeakerRequest publicSpeakerRequest)
        {
            if (publicSpeakerRequest.Deleted)
                return publicSpeakerRequest.DeleteLog;

            // A null RequestLog becomes "". Longer logs are cut to their first 25 characters; for
            // example, a 40-character log yields its first 25 characters, and a 10-character log
            // is returned unchanged.
            string requestStartOfLog = publicSpeakerRequest.RequestLog ?? string.Empty;
            if (requestStartOfLog.Length > 25)
                requestStartOfLog = requestStartOfLog.Substring(0, 25);

            return requestStartOfLog;
        }

        private static string CreateDataLogFieldServiceLocation(FieldServiceLocation fieldServiceLocation)
        {
            if (fieldServiceLocation.Deleted)
                return fieldServiceLocation.DeleteLog;
            return fieldServiceLocation.Name;
        }

        private static string CreateDataLogFieldServiceMeeting(FieldServiceMeeting fieldServiceMeeting)
        {
            if (fieldServiceMeeting.Deleted)
                return fieldServiceMeeting.DeleteLog;
            var culture = CultureInfo.CurrentCulture;
            // Only the date part of DateAndTime is logged; the time is dropped by the "d" pattern.
            return fieldServiceMeeting.DateAndTime.ToString("d", culture);
        }

        private static string CreateDataLogDuty(Duty duty)
        {
            if (duty.Deleted)
                return duty.DeleteLog;

            // string.Format without a culture formats Date and Type with the current culture's
            // default ToString, so the date here may include a time component.
            return string.Format("{0} - {1}", duty.Date, duty.Type);
        }

        private static string CreateDataLogMaintenanceTaskCategory(MaintenanceTaskCategory maintenanceTaskCategory)
        {
            if (maintenanceTaskCategory.Deleted)
                return maintenanceTaskCategory.DeleteLog;
            return maintenanceTaskCategory.Name;
        }

        private static string CreateDataLogMaintenanceTask(MaintenanceTask maintenanceTask)
        {
            if (maintenanceTask.Deleted)
                return maintenanceTask.DeleteLog;
            return maintenanceTask.Name;
        }

        private static string CreateDataLogCOVisitActivity(COVisitActivity coVisitActivity)
        {
            if (coVisitActivity.Deleted)
                return coVisitActivity.DeleteLog;
            var culture = CultureInfo.CurrentCulture;
            // Example shape: "<short date> - <Type>", with the time of DateAndTime dropped.
            return string.Format("{0} - {1}", coVisitActivity.DateAndTime.ToString("d", culture), coVisitActivity.Type);
        }

        private static string CreateDataLogTerritory(NWSDataObject nwsDataObject, Territory territory)
        {
            if (territory.Deleted)
                return territory.DeleteLog;
            // Passes the Territory object itself, with 0 as the first argument. The assignment,
            // address and apartment formatters pass only a TerritoryID.
            return nwsDataObject.GetTerritoryCodeAndName(0, territory);
        }

        private static string CreateDataLogTerritoryAssignment(NWSDataObject nwsDataObject, TerritoryAssignment territoryAssignment)
        {
            if (territoryAssignment.Deleted)
                return territoryAssignment.DeleteLog;
            // A missing date adds nothing between the separators. With DateAssigned set and
            // DateCompleted null, the result is "<code and name> - <short date> - ", and with both
            // null it is "<code and name> -  - ".
            return nwsDataObject.GetTerritoryCodeAndName(territoryAssignment.TerritoryID) + " - " + (territoryAssignment.DateAssigned.HasValue ? ((DateTime)territoryAssignment.DateAssigned).ToString("d", CultureInfo.CurrentCulture) : null) + " - " + (territoryAssignment.DateCompleted.HasValue ? ((DateTime)territoryAssignment.DateCompleted).ToString("d", CultureInfo.CurrentCulture) : null);
        }

        private static string CreateDataLogTerritoryAddress(NWSDataObject nwsDataObject, TerritoryAddress territoryAddress)
        {
            if (territoryAddress.Deleted)
                return territoryAddress.DeleteLog;
            // The territory code and name come from the address's TerritoryID, followed by the
            // address's own LogAddress text.
            return nwsDataObject.GetTerritoryCodeAndName(territoryAddress.TerritoryID) + " - " + territoryAddress.LogAddress;
        }

        private static string CreateDataLogTerritoryAddressApartment(NWSDataObject nwsDataObject, TerritoryAddressApartment territoryAddressApartment)
        {
            if (territoryAddressApartment.Deleted)
                return territoryAddressApartment.DeleteLog;
            // Builds three parts: territory code and name, the parent address's log text looked up
            // by TerritoryAddressID, then the apartment Number.
            return nwsDataObject.GetTerritoryCodeAndName(territoryAddressApartment.TerritoryID) + " - " + nwsDataObject.GetAddressLogAddress(territoryAddressApartment.TerritoryAddressID) + " - " + territoryAddressApartment.Number;
        }

        private static string CreateDataLogTerritoryCategory(TerritoryCategory territoryCategory)
        {
            if (territoryCategory.Deleted)
                return territoryCategory.DeleteLog;
            return territoryCategory.Name;
        }

        private static string CreateDataLogTerritoryCampaign(TerritoryCampaign territoryCampaign)
        {
            if (territoryCampaign.Deleted)
                return territoryCampaign.DeleteLog;
            return territoryCampaign.Name;
        }

        private static string CreateDataLogTerritoryLabel(TerritoryLabel territoryLabel)
        {
            if (territoryLabel.Deleted)
                return territoryLabel.DeleteLog;
            // Labels log their Text, since they are identified by text rather than a Name.
            return territoryLabel.Text;
        }

        private static string CreateDataLogTerritoryArea(TerritoryArea territoryArea)
        {
            if (territoryArea.Deleted)
                return territoryArea.DeleteLog;
            return territoryArea.Name;
        }

        /// <summary>
        /// Same pattern as the other named objects: DeleteLog when deleted, otherwise Name.
        /// </summary>
        private static string CreateDataLogUserTask(UserTask userTask)
        {
            if (userTask.Deleted)
                return userTask.DeleteLog;
            return userTask.Name;
        }
        #endregion
    }

    #endregion
}
