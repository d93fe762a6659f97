/*
 * Builds the readable text that records data sharing between this desktop program and the sharing
 * server. That text covers ServerLog entries for shared, sent, imported or received data, one-line
 * administration entries, and multi-line change previews. BuildChangeLog is the main path: it
 * parses the server's JSON records, pairs each with the local token of the same ID and compares
 * them property by property. GetChangeGroupKey, DescribeLogObject and FormatFieldValue then turn
 * the differing records into display text. The methods keep no state of their own and read labels,
 * formats and lookups from the passed view model, so output follows its current language and
 * settings.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

/// <summary>
/// Static helper with no fields; each result depends only on the arguments, the view model and the
/// clock.
/// </summary>
public static class SharingLogBuilder
{
    /// <summary>
    /// Stamps the log with the current UTC time; FormatServerLog converts it back to local time for
    /// display. An empty or null sources sequence is stored as null, so FormatSharingSources prints
    /// no source line for it.
    /// </summary>
    public static ServerLog CreateSharingLog(CongregationDataViewModel viewModel, DataTypes dataType, string logText, bool serverDataNotExist, IEnumerable<SharingDataChangeSource> sources)
    {
        // Materialised once so the sequence is not enumerated twice, once for the count check and
        // once for the stored value.
        List<SharingDataChangeSource> l_Sources = sources != null ? sources.ToList() : null;

        return new ServerLog()
        {
            DateAndTime = DateTime.UtcNow,
            DataType = dataType,
            LogText = logText,
            PersonAndVersion = GetPersonAndVersion(viewModel),
            SharedPersonID = viewModel.Settings.SharedPersonID,
            ServerDataNotExist = serverDataNotExist,
            SharingDataChangeSources = (l_Sources != null && l_Sources.Count > 0) ? l_Sources : null
        };
    }

    /// <summary>
    /// Builds an application-side log for data that was sent, imported or received. A passed data
    /// group overrides the mapping from the data type, so a caller can file a record under a
    /// different group than GetAppLogDataGroup would choose.
    /// </summary>
    public static ServerLog CreateAppLog(CongregationDataViewModel viewModel, DataTypes dataType, string logText, bool sent, bool imported, AppLogDataGroups? dataGroup)
    {
        return new ServerLog()
        {
            DateAndTime = DateTime.UtcNow,
            DataType = dataType,
            AppLogDataGroup = dataGroup ?? GetAppLogDataGroup(dataType),
            LogText = logText,
            Sent = sent,
            Imported = imported,
            PersonAndVersion = GetPersonAndVersion(viewModel)
        };
    }

    /// <summary>
    /// Maps each data type to the group it is listed under; all numbered territory, address and
    /// apartment variants share the territory group. Types without a case fall to the default and
    /// land in the congregation settings group, the same group the first four cases return.
    /// </summary>
    public static AppLogDataGroups GetAppLogDataGroup(DataTypes dataType)
    {
        switch (dataType)
        {
            case DataTypes.Congregation:
            case DataTypes.CongregationApp:
            case DataTypes.CongregationSchedule:
            case DataTypes.CongregationTerritory:
                return AppLogDataGroups.CongregationSettings;
            case DataTypes.CongregationAnnouncement:
            case DataTypes.CongregationDocument:
                return AppLogDataGroups.InformationBoard;
            case DataTypes.CongregationEvent:
            case DataTypes.COVisitActivity:
                return AppLogDataGroups.CongregationEvents;
            case DataTypes.FieldServiceGroup:
            case DataTypes.OtherGroup:
            case DataTypes.Family:
                return AppLogDataGroups.Groups;
            case DataTypes.LiteratureRequest:
            case DataTypes.LiteratureItem:
            case DataTypes.Person:
            case DataTypes.AwayPeriod:
            case DataTypes.EmergencyContact:
                return AppLogDataGroups.Persons;
            case DataTypes.CongregationFieldServiceReport:
            case DataTypes.PublisherReport:
                return AppLogDataGroups.PublisherReports;
            case DataTypes.MeetingAttendanceRecord:
                return AppLogDataGroups.MeetingAttendanceRecord;
            case DataTypes.CLMSchedule:
            case DataTypes.CLMAssignment:
            case DataTypes.LocalNeed:
                return AppLogDataGroups.MidweekMeeting;
            case DataTypes.Circuit:
            case DataTypes.PublicSpeakerCongregation:
            case DataTypes.PublicSpeaker:
            case DataTypes.PublicSpeakerRequest:
            case DataTypes.WeekendMeetingSchedule:
            case DataTypes.AssignmentPublicTalk:
            case DataTypes.AssignmentWeekend:
                return AppLogDataGroups.WeekendMeeting;
            case DataTypes.AssignmentFieldService:
            case DataTypes.FieldServiceLocation:
            case DataTypes.FieldServiceMeeting:
            case DataTypes.FieldServiceTemplate:
            case DataTypes.PublicWitnessingLocation:
            case DataTypes.PublicWitnessingReservation:
            case DataTypes.PublicWitnessingTemplate:
                return AppLogDataGroups.FieldService;
            case DataTypes.Duty:
            case DataTypes.MaintenanceTaskCategory:
            case DataTypes.MaintenanceTask:
            case DataTypes.Schedule:
            case DataTypes.Role:
            case DataTypes.UserTask:
            case DataTypes.EmailTemplate:
                return AppLogDataGroups.Duties;
            case DataTypes.Territory:
            case DataTypes.TerritoryAddress:
            case DataTypes.TerritoryAddressApartment:
            case DataTypes.Territory1:
            case DataTypes.Territory2:
            case DataTypes.Territory3:
            case DataTypes.TerritoryAddress1:
            case DataTypes.TerritoryAddress2:
            case DataTypes.TerritoryAddress3:
            case DataTypes.TerritoryAddressApartment1:
            case DataTypes.TerritoryAddressApartment2:
            case DataTypes.TerritoryAddressApartment3:
            case DataTypes.TerritoryAssignment:
            case DataTypes.TerritoryCampaign:
            case DataTypes.TerritoryCategory:
            case DataTypes.TerritoryArea:
            case DataTypes.TerritoryLabel:
                return AppLogDataGroups.Territories;
            default:
                return AppLogDataGroups.CongregationSettings;
        }
    }

    /// <summary>
    /// The three person-specific entries differ only in their fixed English sentence. The person is
    /// named through the shared person's ID, or as "No Record" plus the number when the lookup is
    /// blank, and CreateAdminLogLine then adds the time stamp and this device's congregation,
    /// region and person.
    /// </summary>
    public static string CreatePersonAdminEntry(CongregationDataViewModel viewModel, SharedPerson sharedPerson)
    {
        return CreateAdminLogLine(viewModel, GetPersonNameOrId(viewModel, sharedPerson.ID) + " sent to the server a request to change their data.");
    }

    public static string CreatePersonAdminRecord(CongregationDataViewModel viewModel, SharedPerson sharedPerson)
    {
        return CreateAdminLogLine(viewModel, GetPersonNameOrId(viewModel, sharedPerson.ID) + " sent to the server a request to delete their data.");
    }

    public static string CreatePersonAdminNotice(CongregationDataViewModel viewModel, SharedPerson sharedPerson)
    {
        return CreateAdminLogLine(viewModel, GetPersonNameOrId(viewModel, sharedPerson.ID) + " sent a request to the server to export congregation data to be imported here by another authority.");
    }

    /// <summary>
    /// These parameterless variants each pass one fixed English sentence to CreateAdminLogLine and
    /// differ in nothing else.
    /// </summary>
    public static string CreateAdminEntry(CongregationDataViewModel viewModel)
    {
        return CreateAdminLogLine(viewModel, "Data was shared here.");
    }

    public static string CreateAdminRecord(CongregationDataViewModel viewModel)
    {
        return CreateAdminLogLine(viewModel, "Data was imported here by an outside authority.");
    }

    public static string CreateAdminNotice(CongregationDataViewModel viewModel)
    {
        return CreateAdminLogLine(viewModel, "Data was imported here. Source: Text.");
    }

    public static string CreateAdminWarning(CongregationDataViewModel viewModel)
    {
        return CreateAdminLogLine(viewModel, "This device sent data to the server and invited the request.");
    }

    public static string CreateAdminSummary(CongregationDataViewModel viewModel)
    {
        return CreateAdminLogLine(viewModel, "This device sent data to the server. Source: Text.");
    }

    /// <summary>
    /// The app-name variants put the given name in double quotes inside the sentence, exactly as
    /// passed.
    /// </summary>
    public static string CreateAdminEntryFor(CongregationDataViewModel viewModel, string appName)
    {
        return CreateAdminLogLine(viewModel, "Data sent from app \"" + appName + "\".");
    }

    public static string CreateAdminRecordFor(CongregationDataViewModel viewModel, string appName)
    {
        return CreateAdminLogLine(viewModel, "Data sent by app \"" + appName + "\".");
    }

    // General used method for logging.
    public static string CreateAdminLogLine(CongregationDataViewModel viewModel, string logText)
    {
        // Local time is used here, unlike ServerLog entries, which are stamped in UTC; the zzz
        // specifier appends the UTC offset, such as +02:00, so the moment stays unambiguous across
        // zones.
        string l_DT = System.DateTime.Now.ToString("yyyy'-'MM'-'dd HH':'mm':'ss'.'fff zzz", System.Globalization.CultureInfo.CurrentCulture);

        // An unknown or unset region ID finds no endpoint and leaves the region part empty instead
        // of failing.
        ServerEndpoint regionHere = viewModel.SharingRegions.FirstOrDefault(x => x.ID == viewModel.Settings.SharingServerRegion);
        string l_RegionText = regionHere?.DisplayName ?? string.Empty;

        // The shared person ID may match either identifier that MatchesPersonIDOrID checks. When
        // no entry matches or its name is blank, the name comes from the general person lookup,
        // and a blank email falls back to the email in settings.
        var personHere = viewModel.PersonsListHere.FirstOrDefault(x => x.MatchesPersonIDOrID(viewModel.Settings.SharedPersonID));
        string personOrCongregationTextHere = (personHere != null && !string.IsNullOrWhiteSpace(personHere.DisplayName))
            ? personHere.DisplayName
            : GetPersonNameOrId(viewModel, viewModel.Settings.SharedPersonID);
        string emailHere = (personHere != null && !string.IsNullOrWhiteSpace(personHere.Email))
            ? personHere.Email
            : viewModel.Settings.Email;

        return l_DT + ": " + logText + ProgramConstants.CONGREGATION_ADMINISTRATION_LOG_DELIMITER + "CongID: " + viewModel.Congregation.ID + ", Region: " + l_RegionText + ProgramConstants.CONGREGATION_ADMINISTRATION_LOG_DELIMITER + "Person: " + personOrCongregationTextHere + ", Email: " + emailHere + ", Ver: " + ProgramConstants.MAJOR_VERSION + "." + ProgramConstants.MINOR_VERSION + ".";
    }

    /// <summary>
    /// Produces up to three lines: a summary with local time, data-type label and who changed it,
    /// an optional source line, and the log text when it is not blank.
    /// </summary>
    public static string FormatServerLog(CongregationDataViewModel viewModel, ServerLog serverLog)
    {
        string l_DTDisplay, l_DataType, l_RestSummary, l_Result;

        DateTime l_DT = serverLog.DateAndTime.ToLocalTime();
        l_DTDisplay = l_DT.ToString("yyyy'-'MM'-'dd HH':'mm':'ss'.'fff zzz", System.Globalization.CultureInfo.CurrentCulture);

        // The enum value is used as an index into the localised data-type labels, so that list
        // must follow the enum order; a value past the end gives an empty label instead of an
        // exception.
        l_DataType = viewModel.ProgramUI.DataTypes.ElementAtOrDefault((int)serverLog.DataType) ?? string.Empty;

        // ServerDataNotExist selects the wording for a sync where the server held no copy of the
        // data; otherwise the plain "changed by" wording is used.
        l_RestSummary = serverLog.ServerDataNotExist
            ? l_DTDisplay + ": " + l_DataType + " " + viewModel.ProgramUI.SharedDataNotFoundSyncBy + " " + serverLog.PersonAndVersion
            : l_DTDisplay + ": " + l_DataType + " " + viewModel.ProgramUI.ChangedBy + " " + serverLog.PersonAndVersion;

        // An empty result here means no sources, and the summary then goes straight to the log
        // text.
        string l_SourcesLine = FormatSharingSources(viewModel, serverLog);
        string l_PrefixWithSources = string.IsNullOrWhiteSpace(l_SourcesLine)
            ? l_RestSummary
            : l_RestSummary + Environment.NewLine + l_SourcesLine;

        l_Result = !string.IsNullOrWhiteSpace(serverLog.LogText)
            ? l_PrefixWithSources + Environment.NewLine + serverLog.LogText
            : l_PrefixWithSources;

        return l_Result;
    }

    /// <summary>
    /// Joins the localised label of each change source with commas after the Source label, e.g.
    /// "Source: A, B". Returns empty when there are none, so the caller leaves the line out.
    /// </summary>
    private static string FormatSharingSources(CongregationDataViewModel viewModel, ServerLog serverLog)
    {
        if (serverLog.SharingDataChangeSources == null || serverLog.SharingDataChangeSources.Count == 0)
        {
            return string.Empty;
        }
        string l_names = string.Join(", ", serverLog.SharingDataChangeSources.Select(s => UiLabelResolver.GetSharingDataChangeLabel(viewModel.ProgramUI, s)));
        return viewModel.ProgramUI.Source + ": " + l_names;
    }

    /// <summary>
    /// Same layout as FormatServerLog without a source line. Sent wins over Imported when both are
    /// set, and a log with neither flag is shown as received.
    /// </summary>
    public static string FormatReceivedLog(CongregationDataViewModel viewModel, ServerLog serverLog)
    {
        string l_RestSummary, l_Result;

        DateTime l_DT = serverLog.DateAndTime.ToLocalTime();
        string l_DTDisplay = l_DT.ToString("yyyy'-'MM'-'dd HH':'mm':'ss'.'fff zzz", System.Globalization.CultureInfo.CurrentCulture);
        string l_DataType = viewModel.ProgramUI.DataTypes.ElementAtOrDefault((int)serverLog.DataType) ?? string.Empty;

        string l_SentOrReceived = string.Empty;
        if (serverLog.Sent)
        {
            l_SentOrReceived = l_DTDisplay + ": " + l_DataType + " " + viewModel.ProgramUI.SentBy + " " + serverLog.PersonAndVersion;
        }
        else if (serverLog.Imported)
        {
            l_SentOrReceived = l_DTDisplay + ": " + l_DataType + " " + viewModel.ProgramUI.ImportedBy + " " + serverLog.PersonAndVersion;
        }
        else
        {
            l_SentOrReceived = l_DTDisplay + ": " + l_DataType + " " + viewModel.ProgramUI.ReceivedBy + " " + serverLog.PersonAndVersion;
        }
        l_RestSummary = l_SentOrReceived;

        l_Result = !string.IsNullOrWhiteSpace(serverLog.LogText)
            ? l_RestSummary + Environment.NewLine + serverLog.LogText
            : l_RestSummary;

        return l_Result;
    }

    /// <summary>
    /// Names this device's user and the program version as "&lt;name&gt;, Ver:
    /// &lt;major&gt;.&lt;minor&gt;.". The log creators store this string in each entry when it is
    /// made, so later display does not look the person up again.
    /// </summary>
    public static string GetPersonAndVersion(CongregationDataViewModel viewModel)
    {
        return GetPersonNameOrId(viewModel, viewModel.Settings.SharedPersonID) + ", Ver: " + ProgramConstants.MAJOR_VERSION + "." + ProgramConstants.MINOR_VERSION + ".";
    }

    /// <summary>
    /// A blank label from GetPersonLabel, e.g. for an unknown ID 57, gives "No Record 57". The
    /// number uses invariant digits whatever the current culture.
    /// </summary>
    private static string GetPersonNameOrId(CongregationDataViewModel viewModel, int personId)
    {
        string l_Text = viewModel.GetPersonLabel(personId, NameFormat.Person, false);

        return string.IsNullOrWhiteSpace(l_Text) ? "No Record " + personId.ToString(System.Globalization.CultureInfo.InvariantCulture) : l_Text;
    }

    /// <summary>
    /// Dispatches on the runtime type to a short describing text. The checks run in order and the
    /// first match wins, so a type deriving from one tested earlier would never reach its own
    /// branch. Null and unlisted types give an empty string, which GetChangeGroupKey treats as no
    /// heading.
    /// </summary>
    public static string DescribeLogObject(CongregationDataViewModel viewModel, object record)
    {
        if (record == null)
        {
            return string.Empty;
        }

        // Congregation
        if (record is Congregation)
        {
            return DescribeCongregation((Congregation)record);
        }

        // CongregationApp
        else if (record is CongregationApp)
        {
            return DescribeCongregationApp((CongregationApp)record);
        }

        // CongregationSchedule
        else if (record is CongregationSchedule)
        {
            return DescribeCongregationSchedule((CongregationSchedule)record);
        }

        // CongregationTerritory
        else if (record is CongregationTerritory)
        {
            return DescribeCongregationTerritory((CongregationTerritory)record);
        }

        // CongregationEvent
        else if (record is CongregationEvent)
        {
            return DescribeCongregationEvent((CongregationEvent)record);
        }

        // CongregationFieldServiceReport
        else if (record is CongregationFieldServiceReport)
        {
            return DescribeCongregationFieldServiceReport((CongregationFieldServiceReport)record);
        }

        // FieldServiceGroup
        else if (record is FieldServiceGroup)
        {
            return DescribeFieldServiceGroup((FieldServiceGroup)record);
        }

        // OtherGroup
        else if (record is OtherGroup)
        {
            return DescribeOtherGroup((OtherGroup)record);
        }

        // Family
        else if (record is Family)
        {
            return DescribeFamily((Family)record);
        }

        // Circuit
        else if (record is Circuit)
        {
            return DescribeCircuit((Circuit)record);
        }

        // PublicSpeakerCongregation
        else if (record is PublicSpeakerCongregation)
        {
            return DescribePublicSpeakerCongregation((PublicSpeakerCongregation)record);
        }

        // PublicSpeakerRequest
        else if (record is PublicSpeakerRequest)
        {
            return DescribePublicSpeakerRequest((PublicSpeakerRequest)record);
        }

        // MeetingAttendanceRecord
        else if (record is MeetingAttendanceRecord)
        {
            return DescribeMeetingAttendanceRecord((MeetingAttendanceRecord)record);
        }

        // LiteratureRequest
        else if (record is LiteratureRequest)
        {
            return DescribeLiteratureRequest(viewModel, (LiteratureRequest)record);
        }

        // AuxiliaryPioneerRequest
        else if (record is AuxiliaryPioneerRequest)
        {
            // withTitle true puts the application title in front of the listed fields.
            return DescribeAuxiliaryPioneerRequest(viewModel, (AuxiliaryPioneerRequest)record, true);
        }

        // Person
        else if (record is Person)
        {
            return DescribePerson(viewModel, (Person)record);
        }

        // AwayPeriod
        else if (record is AwayPeriod)
        {
            return DescribeAwayPeriod(viewModel, (AwayPeriod)record);
        }

        // EmergencyContact
        else if (record is EmergencyContact)
        {
            return DescribeEmergencyContact(viewModel, (EmergencyContact)record);
        }

        // PublisherReport
        else if (record is PublisherReport)
        {
            return DescribePublisherReport(viewModel, (PublisherReport)record);
        }

        // CLMSchedule
        else if (record is CLMSchedule)
        {
            return DescribeClmSchedule((CLMSchedule)record);
        }

        // CLMAssignment
        else if (record is CLMAssignment)
        {
            return DescribeClmAssignment(viewModel, (CLMAssignment)record);
        }

        // LocalNeed
        else if (record is LocalNeed)
        {
            return DescribeLocalNeed((LocalNeed)record);
        }

        // WeekendMeetingSchedule
        else if (record is WeekendMeetingSchedule)
        {
            return DescribeWeekendMeetingSchedule((WeekendMeetingSchedule)record);
        }

        // HospitalityRequest
        else if (record is HospitalityRequest)
        {
            return DescribeHospitalityRequest(viewModel, (HospitalityRequest)record);
        }

        // Assignment
        else if (record is Assignment)
        {
            return DescribeAssignment(viewModel, (Assignment)record);
        }

        // Duty
        else if (record is Duty)
        {
            return DescribeDuty((Duty)record);
        }

        // FieldServiceLocation
        else if (record is FieldServiceLocation)
        {
            return DescribeFieldServiceLocation((FieldServiceLocation)record);
        }

        // FieldServiceMeeting
        else if (record is FieldServiceMeeting)
        {
            return DescribeFieldServiceMeeting((FieldServiceMeeting)record);
        }

        // PublicWitnessingReservation
        else if (record is PublicWitnessingReservation)
        {
            return DescribePublicWitnessingReservation(viewModel, (PublicWitnessingReservation)record);
        }

        // MaintenanceTaskCategory
        else if (record is MaintenanceTaskCategory)
        {
            return DescribeMaintenanceTaskCategory((MaintenanceTaskCategory)record);
        }

        // MaintenanceTask
        else if (record is MaintenanceTask)
        {
            return DescribeMaintenanceTask((MaintenanceTask)record);
        }

        // COVisitActivity
        else if (record is COVisitActivity)
        {
            return DescribeCOVisitActivity((COVisitActivity)record);
        }

        // Role
        else if (record is Role)
        {
            return DescribeRole((Role)record);
        }

        // Territory
        else if (record is Territory)
        {
            return DescribeTerritory(viewModel, (Territory)record);
        }

        // TerritoryAssignment
        else if (record is TerritoryAssignment)
        {
            return DescribeTerritoryAssignment(viewModel, (TerritoryAssignment)record);
        }

        // TerritoryAddress
        else if (record is TerritoryAddress)
        {
            return DescribeTerritoryAddress(viewModel, (TerritoryAddress)record);
        }

        // TerritoryAddressApartment
        else if (record is TerritoryAddressApartment)
        {
            return DescribeTerritoryAddressApartment(viewModel, (TerritoryAddressApartment)record);
        }

        // TerritoryCategory
        else if (record is TerritoryCategory)
        {
            return DescribeTerritoryCategory((TerritoryCategory)record);
        }

        // TerritoryCampaign
        else if (record is TerritoryCampaign)
        {
            return DescribeTerritoryCampaign((TerritoryCampaign)record);
        }

        // TerritoryLabel
        else if (record is TerritoryLabel)
        {
            return DescribeTerritoryLabel((TerritoryLabel)record);
        }

        // TerritoryArea
        else if (record is TerritoryArea)
        {
            return DescribeTerritoryArea((TerritoryArea)record);
        }

        // TerritoryRequest
        else if (record is TerritoryRequest)
        {
            return DescribeTerritoryRequest(viewModel, (TerritoryRequest)record);
        }

        // UserTask
        else if (record is UserTask)
        {
            return DescribeUserTask((UserTask)record);
        }

        // Not found!
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Compares server records with local copies and returns a preview of what applying them would
    /// change, or "" when nothing differs. serverJson is a JSON array of records. Records with no
    /// ID, or whose ID has no entry in recordTypes, are skipped. A missing localTokens entry marks
    /// a record that is new to this device. versions and fingerprints are optional outputs, filled
    /// only for records that end up in the change list. The preview starts with a total and is
    /// capped at 60,000 characters.
    /// </summary>
    internal static string BuildChangeLog(CongregationDataViewModel viewModel, Dictionary<string, Newtonsoft.Json.Linq.JToken> localTokens, string serverJson, Dictionary<string, Type> recordTypes, Dictionary<string, long> versions, Dictionary<string, string> fingerprints)
    {
        // Each change keeps the ID, the server object, and the object to describe (the local one
        // for fresh deletions). It also keeps the display label with its changed fields and a
        // compact diff string, which is compared when merging publisher report months.
        var changes = new List<(string ID, object ServerData, object RecordForPreview, string Label, string Log)>();
        // One default serializer both deserializes the records and re-serializes property values,
        // so both sides go through the same converters and compare on equal terms.
        var serializer = Newtonsoft.Json.JsonSerializer.CreateDefault();

        foreach (var item in Newtonsoft.Json.Linq.JArray.Parse(serverJson))
        {
            string l_ID = item["ID"]?.ToString();
            // IDs are read as text, so a numeric ID in the JSON is matched against recordTypes by
            // its string form.
            if (l_ID == null || !recordTypes.TryGetValue(l_ID, out var type)) continue;

            var serverData = item.ToObject(type, serializer);
            localTokens.TryGetValue(l_ID, out Newtonsoft.Json.Linq.JToken localToken);
            // localData stays null when this device holds no token for the ID; that null drives
            // the new-record handling below.
            var localData = localToken?.ToObject(type, serializer);

            // The cast assumes every record type resolves to an object contract; its property list
            // supplies both the names and the value getters used for the comparison.
            var contract = (Newtonsoft.Json.Serialization.JsonObjectContract)serializer.ContractResolver.ResolveContract(type);
            // A type without a Deleted property is never treated as deleted or as a tombstone;
            // when the property exists, the casts need it to hold a bool.
            var deletePropertyServer = contract.Properties.FirstOrDefault(p => p.UnderlyingName == "Deleted");
            bool serverDeleted = deletePropertyServer != null && (bool)deletePropertyServer.ValueProvider.GetValue(serverData);
            bool localAlreadyTombstone = localData != null && deletePropertyServer != null && (bool)deletePropertyServer.ValueProvider.GetValue(localData);

            // Label priority: a server deletion comes first, then a record missing locally is
            // Shared, then a local tombstone arriving undeleted is Restore, else Changed. Example:
            // a server record with Deleted true and no local copy still gets the Deleted label.
            var labelHere = serverDeleted ? viewModel.ProgramUI.Deleted :
                            localData == null ? viewModel.ProgramUI.Shared :
                            localAlreadyTombstone ? viewModel.ProgramUI.Restore :
                            viewModel.ProgramUI.Changed;

            var changedFieldNames = new List<string>();
            // The diff starts with the label, so two records with equal diffs also share a label;
            // the month merging for publisher reports relies on this equality.
            StringBuilder logDetails = new StringBuilder(labelHere);

            foreach (var prop in contract.Properties.Where(p => p.Readable && !p.Ignored))
            {
                var propertyName = prop.UnderlyingName;
                // Identity, version, nested collections and the deletion flag are never listed as
                // field changes. Changed is also skipped when both sides are already deleted, so a
                // differing Changed value between two tombstones alone produces no entry.
                if (propertyName == "Records" || prop.PropertyName == "ID" || propertyName == "Version" ||
                    (propertyName == "Changed" && serverDeleted && localAlreadyTombstone) ||
                    propertyName == "PublisherFieldServiceReports" || propertyName == "Deleted") continue;

                var valServerObj = prop.ValueProvider.GetValue(serverData);
                var valLocalObj = localData == null ? null : prop.ValueProvider.GetValue(localData);

                // Both values become JSON tokens through the shared serializer, so DeepEquals
                // compares content and structure rather than object references. Null becomes an
                // explicit JSON null, so null against null counts as equal.
                var jVal = valServerObj == null ? Newtonsoft.Json.Linq.JValue.CreateNull() : Newtonsoft.Json.Linq.JToken.FromObject(valServerObj, serializer);
                var jLocalVal = valLocalObj == null ? Newtonsoft.Json.Linq.JValue.CreateNull() : Newtonsoft.Json.Linq.JToken.FromObject(valLocalObj, serializer);

                // Unchanged properties of an existing local record stop here; a new record has
                // nothing to compare with and goes on.
                if (localData != null && Newtonsoft.Json.Linq.JToken.DeepEquals(jLocalVal, jVal))
                {
                    continue;
                }

                // For a record new to this device, default values are not listed: null, empty
                // strings, false, and tokens of integer type holding 0. An integer field holding 0
                // is dropped, while a fractional 0.5 is kept.
                if (localData == null)
                {
                    if (valServerObj == null) continue;
                    if (valServerObj is string str && str.Length == 0) continue;
                    if (valServerObj is bool boolVal && boolVal == false) continue;
                    if (jVal.Type == Newtonsoft.Json.Linq.JTokenType.Integer && jVal.Value<long>() == 0) continue;
                }

                // For a server deletion, fields are listed only for publisher reports whose local
                // copy is not yet deleted. The old local values are shown because the server side
                // is the tombstone. Date and PersonID are left out, null values are skipped, and
                // the diff records only the old value.
                if (serverDeleted)
                {
                    if (!localAlreadyTombstone && localData is PublisherReport && propertyName != "Date" && propertyName != "PersonID" && valLocalObj != null)
                    {
                        var fieldName = UiLabelResolver.GetFieldLabel(viewModel.ProgramUI, propertyName);
                        changedFieldNames.Add(fieldName + ": " + FormatFieldValue(viewModel, localData, propertyName, valLocalObj));
                        logDetails.Append('|').Append(propertyName).Append(':').Append(jLocalVal.ToString(Newtonsoft.Json.Formatting.None, Array.Empty<Newtonsoft.Json.JsonConverter>()));
                    }
                }
                else
                {
                    var fieldName = UiLabelResolver.GetFieldLabel(viewModel.ProgramUI, propertyName);
                    // Properties whose names contain ID in any letter case or Publisher, contain
                    // Count with that exact case, or end in On are reported only as "<label>:
                    // Changed". Their diff part is the name plus "-Count" with no values, so
                    // records that differ only in such fields produce equal diffs.
                    if (propertyName.IndexOf("ID", StringComparison.OrdinalIgnoreCase) >= 0 ||
                        propertyName.IndexOf("ItemID", StringComparison.OrdinalIgnoreCase) >= 0 ||
                        propertyName.IndexOf("Publisher", StringComparison.OrdinalIgnoreCase) >= 0 ||
                        propertyName.IndexOf("Count", StringComparison.Ordinal) >= 0 ||
                        propertyName.EndsWith("On", StringComparison.Ordinal))
                    {
                        changedFieldNames.Add(fieldName + ": " + viewModel.ProgramUI.Changed);
                        logDetails.Append('|').Append(propertyName).Append("-Count");
                    }
                    else
                    {
                        // Publisher report dates are printed by the month grouping further down,
                        // so the Date field is not listed again.
                        if (serverData is PublisherReport && (propertyName == "Date" || propertyName == "PersonID"))
                        {
                            continue;
                        }
                        else if (localData == null || serverDeleted != localAlreadyTombstone)
                        {
                            var sHere = FormatFieldValue(viewModel, serverData, propertyName, valServerObj);
                            changedFieldNames.Add(fieldName + ": " + sHere);
                            // Diff part format: "|Name:<local json>><server json>", e.g.
                            // "|Hours:5>7". For a new record the local side is null, as in
                            // "|Notes:null>\"x\"".
                            logDetails.Append('|').Append(propertyName).Append(':').Append(jLocalVal.ToString(Newtonsoft.Json.Formatting.None, Array.Empty<Newtonsoft.Json.JsonConverter>())).Append('>').Append(jVal.ToString(Newtonsoft.Json.Formatting.None, Array.Empty<Newtonsoft.Json.JsonConverter>()));
                        }
                        else
                        {
                            var sHere = FormatFieldValue(viewModel, serverData, propertyName, valServerObj);
                            changedFieldNames.Add(fieldName + ": " + FormatFieldValue(viewModel, localData, propertyName, valLocalObj) + " -> " + sHere);
                            logDetails.Append('|').Append(propertyName).Append(':').Append(jLocalVal.ToString(Newtonsoft.Json.Formatting.None, Array.Empty<Newtonsoft.Json.JsonConverter>())).Append('>').Append(jVal.ToString(Newtonsoft.Json.Formatting.None, Array.Empty<Newtonsoft.Json.JsonConverter>()));
                        }
                    }
                }
            }

            // An existing record is dropped when its deletion state matches and no field was
            // listed. A fresh deletion or a restore is kept even with no field entries, and a new
            // record is always kept.
            if (localData != null && serverDeleted == localAlreadyTombstone && changedFieldNames.Count == 0) continue;

            {
                // A fresh deletion is described from the local copy, because the server copy
                // carries only the tombstone; every other case is described from the server copy.
                object recordForPreview = (localData != null && serverDeleted && !localAlreadyTombstone) ? localData : serverData;
                // Label shape: "<label>" alone, or "<label>: <field>: <value>, <field>: <old> ->
                // <new>" with fields in contract order.
                changes.Add((l_ID, serverData, recordForPreview, labelHere + (changedFieldNames.Count == 0 ? string.Empty : ": " + string.Join(", ", changedFieldNames)), logDetails.ToString()));

                if (versions != null)
                {
                    // A record without a Version in the server JSON is recorded with version 0.
                    versions[l_ID] = item["Version"] == null ? 0 : item["Version"].Value<long>();
                }
                if (fingerprints != null)
                {
                    // The fingerprint is taken from the server object, the state that would be
                    // stored after applying it.
                    fingerprints[l_ID] = NWS_Desktop.Helpers.DiagnosticLogHelper.SharedRecordFingerprint(serverData);
                }
            }
        }

        var sb = new StringBuilder();
        // When nothing changed the result is empty, rather than a header with a zero total.
        if (changes.Count == 0) return string.Empty;

        sb.Append(viewModel.ProgramUI.TotalRecords).Append(": ").Append(changes.Count).AppendLine();

        // The preview style follows the first change only. The publisher report branch casts every
        // entry to PublisherReport, so a batch must hold a single record type.
        if (changes[0].ServerData is PublisherReport)
        {
            // People are ordered by PersonID. Only the first
            // MAX_DETAILED_SHARING_LOG_PUBLISHER_REPORT_PEOPLE get detailed lines, and the rest
            // are counted afterwards.
            var grouped = changes.GroupBy(c => ((PublisherReport)c.ServerData).PersonID).OrderBy(g => g.Key).ToList();
            foreach (var group in grouped.Take(ProgramConstants.MAX_DETAILED_SHARING_LOG_PUBLISHER_REPORT_PEOPLE))
            {
                sb.Append(GetPersonNameOrId(viewModel, group.Key)).Append(": ").Append(group.Key).AppendLine(":");

                var sortedGroupForPreview = group.OrderBy(c => ((PublisherReport)c.ServerData).Date).ToList();
                // Walks one person's reports by date and merges runs of consecutive months with
                // identical diff strings into one line. Example: months M, M+1 and M+2 with the
                // same diff and IDs 4, 9, 12 give "- M - M+2: <label>, ID 4, 9, 12;". A gap month
                // or a different diff starts a new line.
                for (int i = 0; i < sortedGroupForPreview.Count; i++)
                {
                    var item = sortedGroupForPreview[i];
                    int rangeStart = i;

                    // The run grows while the next report's date equals the run end plus one
                    // calendar month and its Log matches. Whole DateTime values are compared, so
                    // day and time must line up as well as the month.
                    while (rangeStart + 1 < sortedGroupForPreview.Count &&
                           sortedGroupForPreview[rangeStart + 1].Log == item.Log &&
                           ((PublisherReport)sortedGroupForPreview[rangeStart + 1].ServerData).Date == ((PublisherReport)sortedGroupForPreview[rangeStart].ServerData).Date.AddMonths(1))
                    {
                        rangeStart++;
                    }

                    sb.Append("- ")
                      .Append(((PublisherReport)item.ServerData).Date.ToString("yyyy-MM", CultureInfo.CurrentCulture));

                    if (rangeStart != i)
                    {
                        sb.Append(" - ").Append(((PublisherReport)sortedGroupForPreview[rangeStart].ServerData).Date.ToString("yyyy-MM", CultureInfo.CurrentCulture));
                    }

                    sb.Append(": ")
                      .Append(item.Label)
                      .Append(", ")
                      .Append(viewModel.ProgramUI.ID)
                      .Append(" ")
                      .Append(string.Join(", ", sortedGroupForPreview.Skip(i).Take(rangeStart - i + 1).Select(c => c.ID)))
                      .AppendLine(";");

                    // Setting i to the run end lets the loop's increment resume after the merged
                    // reports, so none is printed twice.
                    i = rangeStart;
                }
            }

            if (grouped.Count > ProgramConstants.MAX_DETAILED_SHARING_LOG_PUBLISHER_REPORT_PEOPLE)
            {
                // The localised text is a format string with {0} for the remaining people and {1}
                // for their total report count.
                sb.AppendFormat(viewModel.ProgramUI.AdditionalPeopleAndReports, grouped.Count - ProgramConstants.MAX_DETAILED_SHARING_LOG_PUBLISHER_REPORT_PEOPLE, grouped.Skip(ProgramConstants.MAX_DETAILED_SHARING_LOG_PUBLISHER_REPORT_PEOPLE).Sum(g => g.Count())).AppendLine();
            }
        }
        else
        {
            // Groups with optional label row, ID rows with property changes
            var topChanges = changes.Take(ProgramConstants.MAX_DETAILED_SHARING_LOG_ITEMS);
            // GroupBy keeps groups in the order their first member appears, so headings follow the
            // server order rather than being sorted.
            var grouped = topChanges.GroupBy(c => GetChangeGroupKey(viewModel, c.RecordForPreview));

            foreach (var group in grouped)
            {
                // A blank key, for example from a type DescribeLogObject does not handle, prints
                // no heading, and its rows follow the previous group's rows directly.
                if (!string.IsNullOrWhiteSpace(group.Key))
                {
                    sb.AppendLine(group.Key);
                }
                foreach (var c in group)
                {
                    sb.Append("- ").Append(viewModel.ProgramUI.ID).Append(": ").Append(c.ID).Append(", ");
                    // Live midweek assignments add part and person, and live duties add type,
                    // assignee kind and assignee, before the label. Deleted ones show only the
                    // label because their heading already carries the delete log.
                    if (c.RecordForPreview is CLMAssignment sdHere1 && !sdHere1.Deleted)
                    {
                        sb.Append(UiLabelResolver.GetPartLabel(viewModel.ProgramUI, sdHere1.PartType)).Append(", ").Append(FormatFieldValue(viewModel, sdHere1, "PersonID", sdHere1.PersonID)).Append(", ");
                    }
                    else if (c.RecordForPreview is Duty sdHere2 && !sdHere2.Deleted)
                    {
                        sb.Append(FormatFieldValue(viewModel, sdHere2, "Type", sdHere2.Type)).Append(", ").Append(UiLabelResolver.GetPartLabel(viewModel.ProgramUI, sdHere2.AssignTo)).Append(": ").Append(FormatFieldValue(viewModel, sdHere2, "UserID", sdHere2.UserID)).Append(", ");
                    }
                    sb.AppendLine(c.Label);
                }
            }
            if (changes.Count > ProgramConstants.MAX_DETAILED_SHARING_LOG_ITEMS)
            {
                sb.Append(viewModel.ProgramUI.Additional).Append(": ").Append(changes.Count - ProgramConstants.MAX_DETAILED_SHARING_LOG_ITEMS).AppendLine();
            }
        }

        // Caps the preview at 60,000 characters by cutting back to the last full line and adding
        // an "Additional ..." line. If the first 60,000 characters hold no line break, they are
        // kept whole.
        if (sb.Length > 60000)
        {
            string sHereX = sb.ToString(0, 60000);
            int iLastLine = sHereX.LastIndexOf(Environment.NewLine, StringComparison.Ordinal);
            var sbHere = (iLastLine > 0 ? sHereX.Substring(0, iLastLine) : sHereX) + Environment.NewLine + viewModel.ProgramUI.Additional + " ...";
            return sbHere + Environment.NewLine;
        }
        else
        {
            return sb.ToString();
        }
    }

    /// <summary>
    /// Turns one property value into display text. The checks run in order, so key-specific rules
    /// for PersonID, duty fields and LanguageGroupID win over the generic type rules; a duty key
    /// without its own rule falls through to those.
    /// </summary>
    private static string FormatFieldValue(CongregationDataViewModel viewModel, object record, string key, object value)
    {
        // Null and empty strings both show as the localised None; a whitespace-only string is not
        // caught here and goes through the string rule below.
        if (value == null || (value is string && string.IsNullOrEmpty((string)value)))
        {
            return viewModel.ProgramUI.None;
        }

        if (key == "PersonID" && value is int personIdInt)
        {
            // Shows "<name>: <id>" followed by a resolved suffix string; an unknown ID shows "No
            // Record <id>: <id>".
            return GetPersonNameOrId(viewModel, personIdInt) + ": " + personIdInt.ToString() + StringResolver.GetString(-280914433);
        }

        if (record is Duty dutyHere)
        {
            if (key == "UserID")
            {
                // Family-assigned duties resolve UserID as a family; every other assignee kind
                // goes through GetAssigneeName.
                var nameHere = dutyHere.AssignTo == AssignToTypes.Family ? viewModel.GetFamilyName(dutyHere.UserID) : viewModel.GetAssigneeName(dutyHere, NameFormat.Person);
                return (nameHere) + ": " + dutyHere.UserID.ToString() + StringResolver.GetString(-280914433);
            }
            else if (key == "Type")
            {
                string l_Value = viewModel.GetDutyDisplayName(dutyHere);
                return (string.IsNullOrWhiteSpace(l_Value) ? viewModel.ProgramUI.Unknown : l_Value) + ": " + ((int)dutyHere.Type).ToString() + StringResolver.GetString(-280914433);
            }
            else if (key == "NeighborCongregationID")
            {
                return viewModel.GetCongregationNameForAssignment(dutyHere.NeighborCongregationID, null) + ": " + dutyHere.NeighborCongregationID + StringResolver.GetString(-280914433);
            }
            else if (key == "MaintenanceTaskID")
            {
                return (viewModel.GetTaskName(dutyHere.MaintenanceTaskID)) + ": " + dutyHere.MaintenanceTaskID + StringResolver.GetString(-280914433);
            }
            else if (key == "CustomScheduleRoleID")
            {
                return (viewModel.GetRoleName(dutyHere.CustomScheduleRoleID)) + ": " + dutyHere.CustomScheduleRoleID + StringResolver.GetString(-280914433);
            }
        }

        if (key == "LanguageGroupID" && value is int languageGroupIdHere)
        {
            // The value -2 is shown as the congregation label without a lookup; any other value is
            // looked up as an other-group name and shown with its number.
            if (languageGroupIdHere != -2)
            {
                return viewModel.GetOtherGroupName(languageGroupIdHere) + ": " + languageGroupIdHere.ToString() + StringResolver.GetString(-280914433);
            }
            else
            {
                return viewModel.ProgramUI.Congregation;
            }
        }

        if (value is bool boolHere)
        {
            return boolHere ? viewModel.ProgramUI.Yes : viewModel.ProgramUI.No;
        }

        if (value is DateTime dtHere)
        {
            // DateTime.MinValue counts as no date. A value at exactly midnight uses the short date
            // format and any other time the log date format, so a time of day appears only when
            // one is set.
            return dtHere == DateTime.MinValue ? viewModel.ProgramUI.None : dtHere.ToString(dtHere.TimeOfDay == TimeSpan.Zero ? viewModel.Settings.ShortDateFormat : viewModel.Settings.LogDateFormat, CultureInfo.CurrentCulture);
        }

        if (value is Enum enumHere)
        {
            // Every enum type goes through the part-label resolver, not only part types.
            return UiLabelResolver.GetPartLabel(viewModel.ProgramUI, enumHere);
        }

        var sHere2 = value as string;
        if (sHere2 != null)
        {
            // Line breaks become spaces so a value stays on its change-log line; strings longer
            // than 512 characters keep the first 512 plus " ...".
            sHere2 = sHere2.Replace('\r', ' ').Replace('\n', ' ');
            return sHere2.Length > 512 ? sHere2.Substring(0, 512) + " ..." : sHere2;
        }

        // Strings were handled above, so only collections arrive here; they print as compact JSON,
        // e.g. [1,2,3].
        if (value is IEnumerable)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(value, Newtonsoft.Json.Formatting.None);
        }

        // Numbers and any remaining types use the current culture, so 2.5 may print as 2,5.
        return Convert.ToString(value, CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Picks the heading for a group of change rows. Midweek assignments group by date, school and
    /// language group, duties by date, and midweek schedules by date and language group. Deleted
    /// records use their delete log as the key, so they group only with identical log text. Other
    /// types use DescribeLogObject, giving one heading per distinct description.
    /// </summary>
    private static string GetChangeGroupKey(CongregationDataViewModel viewModel, object record)
    {
        if (record is CLMAssignment ccHere)
        {
            return ccHere.Deleted ? ccHere.DeleteLog : ccHere.Date.ToString(viewModel.Settings.ShortDateFormat) + ", " + viewModel.ProgramUI.School + ": " + ccHere.School.ToString() + ", " + viewModel.ProgramUI.LanguageGroup + ": " + FormatFieldValue(viewModel, record, "LanguageGroupID", ccHere.LanguageGroupID);
        }
        else if (record is Duty dHere1z)
        {
            return dHere1z.Deleted ? dHere1z.DeleteLog : dHere1z.Date.ToString(viewModel.Settings.ShortDateFormat);
        }
        else if (record is CLMSchedule csHere)
        {
            return csHere.Deleted ? csHere.DeleteLog : csHere.Date.ToString(viewModel.Settings.ShortDateFormat) + ", " + viewModel.ProgramUI.LanguageGroup + ": " + FormatFieldValue(viewModel, record, "LanguageGroupID", csHere.LanguageGroupID);
        }
        else
        {
            return DescribeLogObject(viewModel, record);
        }
    }

    /// <summary>
    /// Lists reports per person, one line each, for at most maxPeople people, in the order each
    /// person first appears in the input. Remaining people and their report counts go into one
    /// trailer line, and a maxPeople of 0 puts everyone there.
    /// </summary>
    public static string BuildPublisherReportSummary(CongregationDataViewModel viewModel, IEnumerable<PublisherReport> reports, int maxPeople)
    {
        if (reports == null) return string.Empty;
        var list = reports.ToList();
        if (list.Count == 0) return string.Empty;

        CultureInfo l_CultureInfo = CultureInfo.CurrentCulture;

        // Each person's reports are sorted by date, so one line reads in month order whatever the
        // input order.
        var grouped = list.GroupBy(r => r.PersonID).Select(g => new
        {
            PersonID = g.Key,
            Reports = g.OrderBy(r => r.Date).ToList()
        }).ToList();

        var sb = new StringBuilder();
        foreach (var g in grouped.Take(maxPeople))
        {
            var personName = GetReportPersonName(viewModel, g.PersonID);
            var reportsStr = string.Join(", ", g.Reports.Select(r => FormatPublisherReport(viewModel, r, true)));
            sb.Append("- ").Append(personName).Append(": ").Append(g.PersonID).Append("; ").AppendLine(reportsStr);
        }

        if (grouped.Count > maxPeople)
        {
            var remainingPeople = grouped.Count - maxPeople;
            var remainingReports = grouped.Skip(maxPeople).Sum(g => g.Reports.Count);
            // A blank localised text falls back to an English format with the same {0} people and
            // {1} reports placeholders.
            string stringResource = string.IsNullOrWhiteSpace(viewModel.ProgramUI.AdditionalPeopleAndReports) ? " ... {0} people receive {1} reports." : viewModel.ProgramUI.AdditionalPeopleAndReports;
            sb.Append("- ").AppendFormat(l_CultureInfo, stringResource, remainingPeople, remainingReports).AppendLine();
        }

        return sb.ToString();
    }

    /// <summary>
    /// Writes a header and per-category counts for duties about to be sent. The header counts every
    /// duty passed in, including deleted and past ones, while the category lines count only the
    /// filtered list. duties must not be null.
    /// </summary>
    public static string BuildDutySummary(CongregationDataViewModel viewModel, List<Duty> duties, DateTime fromDate)
    {
        // Kept duties are not deleted, have a set date on or after fromDate by calendar day, and
        // have an assignee. That means a positive UserID for person and group kinds, non-blank
        // text for free text, and nothing further for MyCongregation. Example: a person duty with
        // UserID 0 is left out.
        var durationHere = duties.Where(a => !a.Deleted && a.Date != default(DateTime) && a.Date.Date >= fromDate.Date &&
            ((a.AssignTo == AssignToTypes.Person && a.UserID > 0) ||
             (a.AssignTo == AssignToTypes.FieldServiceGroup && a.UserID > 0) ||
             (a.AssignTo == AssignToTypes.OtherGroup && a.UserID > 0) ||
             a.AssignTo == AssignToTypes.MyCongregation ||
             (a.AssignTo == AssignToTypes.FreeText && !string.IsNullOrWhiteSpace(a.UserName)))).ToList();

        // The builder starts with a resolved string, and the same string opens the second line as
        // well.
        var sbHere = new StringBuilder(StringResolver.GetString(-280916328));

        // The data-type label comes from a fixed position in the label list, so that entry must
        // stay at that index.
        sbHere.Append(viewModel.ProgramUI.Sending).Append(' ').Append(viewModel.ProgramUI.DataTypes.ElementAtOrDefault(29)).Append(": ").Append(duties.Count).AppendLine();

        sbHere.Append(StringResolver.GetString(-280916328)).Append(viewModel.ProgramUI.AllFuture).Append(": ").Append(fromDate.ToString(viewModel.Settings.ShortDateFormat)).AppendLine(" ...");

        // Each category uses its own predicate on the duty type, so the five lines are separate
        // counts and need not add up to the filtered total.
        sbHere.Append("- ").Append(viewModel.ProgramUI.Duties).Append(": ").Append(durationHere.Count(a => HelperMethods.IsPlatformDuty(a.Type))).AppendLine();
        sbHere.Append("- ").Append(viewModel.ProgramUI.Cleaning).Append(": ").Append(durationHere.Count(a => HelperMethods.IsCleaningDuty(a.Type))).AppendLine();
        sbHere.Append("- ").Append(viewModel.ProgramUI.GardenCare).Append(": ").Append(durationHere.Count(a => HelperMethods.IsGardenCareDuty(a.Type))).AppendLine();
        sbHere.Append("- ").Append(viewModel.ProgramUI.Maintenance).Append(": ").Append(durationHere.Count(a => HelperMethods.IsMaintenanceDuty(a.Type))).AppendLine();
        sbHere.Append("- ").Append(viewModel.ProgramUI.CustomSchedules).Append(": ").Append(durationHere.Count(a => a.Type == DutyTypes.CustomSchedule)).AppendLine();

        return sbHere.ToString();
    }

    /// <summary>
    /// Same per-person grouping as BuildPublisherReportSummary but without a people limit. Deleted
    /// reports show as an abbreviated token inside the list rather than a trailing marker.
    /// </summary>
    public static string BuildPublisherReportDetails(CongregationDataViewModel viewModel, IEnumerable<PublisherReport> reports)
    {
        if (reports == null) return string.Empty;
        var list = reports.ToList();
        if (list.Count == 0) return string.Empty;

        var grouped = list.GroupBy(r => r.PersonID).Select(g => new
        {
            PersonID = g.Key,
            Reports = g.OrderBy(r => r.Date).ToList()
        }).ToList();

        var sb = new StringBuilder();
        foreach (var g in grouped)
        {
            var personName = GetReportPersonName(viewModel, g.PersonID);
            var reportsStr = string.Join(", ", g.Reports.Select(r => FormatPublisherReport(viewModel, r, false)));
            sb.Append("- ").Append(personName).Append(": ").Append(g.PersonID).Append("; ").AppendLine(reportsStr);
        }

        return sb.ToString();
    }

    /// <summary>
    /// Builds "&lt;Mon yyyy&gt;: &lt;tokens&gt;;" for one report, or only the month when no token
    /// applies. Example with labels "Hours" and "Bible Studies": Hours 12.5 and BibleStudies 2 give
    /// "&lt;month&gt;: H: 12.5, BS: 2;". Zero or null hours, studies and credit are left out, and
    /// flags print as "&lt;abbr&gt; 1".
    /// </summary>
    private static string FormatPublisherReport(CongregationDataViewModel viewModel, PublisherReport r, bool pastCompact)
    {
        var culture = CultureInfo.CurrentCulture;
        List<string> tokens = new List<string>();
        if (r.SharedInMinistry && !string.IsNullOrWhiteSpace(viewModel.ProgramUI.SharedInMinistryShort))
            tokens.Add(viewModel.ProgramUI.SharedInMinistryShort);

        if (r.Hours.HasValue)
        {
            // Hours print with up to two decimals, e.g. 1.333 as 1.33 and 3.0 as 3.
            if (r.Hours.Value > 0f)
            {
                tokens.Add(GetAbbreviation(viewModel.ProgramUI.Hours) + ": " + r.Hours.Value.ToString("0.##", culture));
            }
        }

        if (r.AP)
        {
            tokens.Add(GetAbbreviation(viewModel.ProgramUI.AuxiliaryPioneer) + " 1");
        }
        if (r.BibleStudies.HasValue && r.BibleStudies.Value > 0)
        {
            tokens.Add(GetAbbreviation(viewModel.ProgramUI.BibleStudies) + ": " + r.BibleStudies.Value.ToString(culture));
        }
        if (r.Credit.HasValue && r.Credit.Value > 0)
        {
            tokens.Add(GetAbbreviation(viewModel.ProgramUI.Credit) + ": " + r.Credit.Value.ToString(culture));
        }
        if (r.Late)
        {
            tokens.Add(GetAbbreviation(viewModel.ProgramUI.Late) + " 1");
        }
        if (!string.IsNullOrWhiteSpace(r.Remarks))
        {
            tokens.Add(GetAbbreviation(viewModel.ProgramUI.Remarks) + ": " + r.Remarks);
        }
        // pastCompact decides where a deletion shows. False adds an abbreviated token inside the
        // list; true appends ": <Deleted>;" after the whole text, e.g. "<month>: <tokens>;:
        // Deleted;", or "<month>: Deleted;" when there are no tokens.
        if (r.Deleted && !pastCompact)
        {
            tokens.Add(GetAbbreviation(viewModel.ProgramUI.Deleted) + " 1");
        }

        // The month uses the current culture's abbreviated name, so the same report reads
        // differently under another culture.
        string dateStr = r.Date.ToString("MMM yyyy", culture);

        string result = tokens.Count == 0
            ? dateStr
            : dateStr + ": "
                        + string.Join(", ", tokens)
                        + ";";

        if (r.Deleted && pastCompact)
        {
            result = result + ": " + viewModel.ProgramUI.Deleted + ";";
        }

        return result;
    }

    /// <summary>
    /// Builds initials for a label: it splits on spaces and common punctuation, then takes the
    /// first letter or digit of each part, upper-cased with the current culture. "Auxiliary
    /// Pioneer" gives "AP" and "Bible-Studies" gives "BS". A blank label gives "", so its token
    /// starts with ": ".
    /// </summary>
    private static string GetAbbreviation(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return string.Empty;
        }

        var sb = new StringBuilder();

        var words = text.Split(new[]{ ' ', '-', '_', '/', '\\', '(', ')', '[', ']', '{', '}', '.', ',', ':' }, StringSplitOptions.RemoveEmptyEntries);

        foreach (var word in words)
        {
            // FirstOrDefault yields '\0' for a part with no letter or digit, such as "&", and that
            // part adds nothing.
            char firstChar = word.FirstOrDefault(char.IsLetterOrDigit);
            if (firstChar != default(char))
            {
                sb.Append(char.ToUpper(firstChar, CultureInfo.CurrentCulture));
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// Same fallback as GetPersonNameOrId: a blank label becomes "No Record &lt;id&gt;" with
    /// invariant digits.
    /// </summary>
    private static string GetReportPersonName(CongregationDataViewModel viewModel, int personId)
    {
        string resHere = viewModel.GetPersonLabel(personId, NameFormat.Person, false);
        return string.IsNullOrWhiteSpace(resHere) ? "No Record " + personId.ToString(CultureInfo.InvariantCulture) : resHere;
    }

    /// <summary>
    /// The four congregation-level types are described by ID only and have no deleted case.
    /// </summary>
    private static string DescribeCongregation(Congregation congregation)
    {
        return "Congregation ID: " + congregation.ID;
    }

    private static string DescribeCongregationApp(CongregationApp app)
    {
        return "App ID: " + app.ID;
    }

    private static string DescribeCongregationSchedule(CongregationSchedule schedule)
    {
        return "Schedule ID: " + schedule.ID;
    }

    private static string DescribeCongregationTerritory(CongregationTerritory territory)
    {
        return "Congregation Territory ID: " + territory.ID;
    }

    /// <summary>
    /// Deleted records are described by their stored delete log and live ones by name; most
    /// Describe methods below follow this pattern.
    /// </summary>
    private static string DescribeCongregationEvent(CongregationEvent congregationEvent)
    {
        return congregationEvent.Deleted ? congregationEvent.DeleteLog : congregationEvent.Name;
    }

    private static string DescribeCongregationFieldServiceReport(CongregationFieldServiceReport report)
    {
        return report.ID.ToString();
    }

    private static string DescribeCircuit(Circuit circuit)
    {
        return circuit.Deleted ? circuit.DeleteLog : circuit.Name;
    }

    private static string DescribePublicSpeakerCongregation(PublicSpeakerCongregation speakerCongregation)
    {
        return speakerCongregation.Deleted ? speakerCongregation.DeleteLog : speakerCongregation.Name;
    }

    private static string DescribeFieldServiceGroup(FieldServiceGroup group)
    {
        return group.Deleted ? group.DeleteLog : group.Name;
    }

    private static string DescribeOtherGroup(OtherGroup group)
    {
        return group.Deleted ? group.DeleteLog : group.Name;
    }

    private static string DescribeFamily(Family family)
    {
        return family.Deleted ? family.DeleteLog : family.Name;
    }

    private static string DescribePerson(CongregationDataViewModel viewModel, Person person)
    {
        return person.Deleted ? person.DeleteLog : viewModel.GetPersonLabel(person.ID, NameFormat.Person, false);
    }

    /// <summary>
    /// The delete log is used only when it is not blank; a deleted period without one is still
    /// described, with a "(Deleted)" suffix in place of the family marker. Otherwise the text shows
    /// the person, the range in short date format, and "(Family)" when the period applies to all
    /// family members.
    /// </summary>
    private static string DescribeAwayPeriod(CongregationDataViewModel viewModel, AwayPeriod awayPeriod)
    {
        if (awayPeriod.Deleted && !string.IsNullOrWhiteSpace(awayPeriod.DeleteLog))
        {
            return awayPeriod.DeleteLog;
        }
        string f = awayPeriod.FromDate.ToString(viewModel.Settings.ShortDateFormat);
        string t = awayPeriod.ToDate.ToString(viewModel.Settings.ShortDateFormat);
        string familySuffix = awayPeriod.Deleted
            ? " (" + viewModel.ProgramUI.Deleted + ")"
            : (awayPeriod.ApplyToAllFamilyMembers ? " (" + viewModel.ProgramUI.Family + ")" : string.Empty);
        return viewModel.GetPersonLabel(awayPeriod.PersonID, NameFormat.Person, false) + ": " + f + " - " + t + ", " + familySuffix;
    }

    private static string DescribeEmergencyContact(CongregationDataViewModel viewModel, EmergencyContact contact)
    {
        if (contact.Deleted)
        {
            return contact.DeleteLog;
        }
        // Shows the person the contact belongs to, then the contact's own name.
        var l_Info = viewModel.GetPersonLabel(contact.PersonID, NameFormat.Person, false);
        return l_Info + ": " + contact.Name;
    }

    private static string DescribePublisherReport(CongregationDataViewModel viewModel, PublisherReport report)
    {
        if (report.Deleted)
        {
            return report.DeleteLog;
        }
        System.Globalization.CultureInfo l_CultureInfo = System.Globalization.CultureInfo.CurrentCulture;
        var l_Info = viewModel.GetPersonLabel(report.PersonID, NameFormat.Person, false);
        // The date pattern is a resolved string, applied with the current culture.
        string l_DateInfo = report.Date.ToString(StringResolver.GetString(-280999511), l_CultureInfo);
        return l_Info + ", " + l_DateInfo;
    }

    private static string DescribeClmSchedule(CLMSchedule schedule)
    {
        if (schedule.Deleted)
        {
            return schedule.DeleteLog;
        }
        System.Globalization.CultureInfo l_CultureInfo = System.Globalization.CultureInfo.CurrentCulture;
        var l_Info = schedule.Date.ToString("MMMM dd, yyyy", l_CultureInfo);
        // When LanguageGroupID is not -2, its raw number is appended in parentheses, not a group
        // name.
        if (schedule.LanguageGroupID != -2)
        {
            l_Info += string.Format(" ({0})", schedule.LanguageGroupID);
        }
        return l_Info;
    }

    private static string DescribeClmAssignment(CongregationDataViewModel viewModel, CLMAssignment assignment)
    {
        if (assignment.Deleted)
        {
            return assignment.DeleteLog;
        }
        System.Globalization.CultureInfo l_CultureInfo = System.Globalization.CultureInfo.CurrentCulture;
        var l_DateInfo = assignment.Date.ToString("MMMM dd, yyyy", l_CultureInfo);
        var l_Info = viewModel.GetPersonLabel(assignment.PersonID, NameFormat.Person, false);
        // PartType is printed by its enum name, not the localised part label that FormatFieldValue
        // uses.
        string l_Result = string.Format("{0}, {1}, {2}", l_DateInfo, assignment.PartType, l_Info);
        if (assignment.LanguageGroupID != -2)
        {
            l_Result += string.Format(" ({0})", assignment.LanguageGroupID);
        }
        return l_Result;
    }

    private static string DescribeLocalNeed(LocalNeed localNeed)
    {
        if (localNeed.Deleted)
        {
            return localNeed.DeleteLog;
        }
        return localNeed.Title;
    }

    /// <summary>
    /// Weekend schedules and hospitality requests have no deleted case and are always described by
    /// date.
    /// </summary>
    private static string DescribeWeekendMeetingSchedule(WeekendMeetingSchedule schedule)
    {
        System.Globalization.CultureInfo l_CultureInfo = System.Globalization.CultureInfo.CurrentCulture;
        return schedule.Date.ToString("MMMM dd, yyyy", l_CultureInfo);
    }

    private static string DescribeHospitalityRequest(CongregationDataViewModel viewModel, HospitalityRequest request)
    {
        System.Globalization.CultureInfo l_CultureInfo = System.Globalization.CultureInfo.CurrentCulture;
        var l_Info = viewModel.GetPersonLabel(request.PersonID, NameFormat.Person, false);
        return l_Info + ", " + request.DateReqested.ToString("MMM dd, yyyy", l_CultureInfo);
    }

    private static string DescribeAssignment(CongregationDataViewModel viewModel, Assignment assignment)
    {
        if (assignment.Deleted)
        {
            return assignment.DeleteLog;
        }
        System.Globalization.CultureInfo l_CultureInfo = System.Globalization.CultureInfo.CurrentCulture;
        var l_DateInfo = assignment.Date.ToString("MMMM dd, yyyy", l_CultureInfo);
        var l_Info = viewModel.GetPersonLabel(assignment.UserID, NameFormat.Person, false);
        return string.Format("{0}, {1}, {2}", l_DateInfo, assignment.Type, l_Info);
    }

    private static string DescribePublicSpeakerRequest(PublicSpeakerRequest request)
    {
        if (request.Deleted)
        {
            return request.DeleteLog;
        }
        // The request text is cut to its first 25 characters; null gives "".
        var logTextHere = request.RequestLog ?? string.Empty;
        if (logTextHere.Length > 25) { logTextHere = logTextHere.Substring(0, 25); }
        return logTextHere;
    }

    private static string DescribeMeetingAttendanceRecord(MeetingAttendanceRecord record)
    {
        return record.LogText;
    }

    private static string DescribeTerritoryRequest(CongregationDataViewModel viewModel, TerritoryRequest request)
    {
        // Date in short date format, the requesting person, then the notes as stored.
        return request.Date.ToString(viewModel.Settings.ShortDateFormat) + ", " + viewModel.GetPersonLabel(request.PersonID, NameFormat.Person, false) + ": " + request.Notes;
    }

    private static string DescribeLiteratureRequest(CongregationDataViewModel viewModel, LiteratureRequest request)
    {
        return request.Date.ToString(viewModel.Settings.ShortDateFormat) + ", " + viewModel.GetPersonLabel(request.PersonID, NameFormat.Person, false);
    }

    /// <summary>
    /// withTitle prefixes the application title. Requested months print as yyyy-MM using the
    /// program language culture, while the request date uses the short date format from settings.
    /// </summary>
    internal static string DescribeAuxiliaryPioneerRequest(CongregationDataViewModel viewModel, AuxiliaryPioneerRequest request, bool withTitle)
    {
        var l_Result = string.Empty;

        string l_MonthsRequested = string.Join(", ", request.MonthsRequested.Select(m => m.ToString("yyyy-MM", viewModel.ProgramLanguageCultureInfo)));
        var docSuffix = (withTitle ? viewModel.ProgramUI.AuxiliaryPioneerApplication + ": " : string.Empty);
        l_Result = docSuffix + viewModel.ProgramUI.Name + ": " + viewModel.GetPersonLabel(request.PersonID, NameFormat.Person, false) + ", " + viewModel.ProgramUI.Date + ": " + request.Date.ToString(viewModel.Settings.ShortDateFormat) + ", " + viewModel.ProgramUI.Months + ": " + l_MonthsRequested + ", " + viewModel.ProgramUI.Continuous + ": " + (request.Continuous ? viewModel.ProgramUI.Yes : viewModel.ProgramUI.No) + ", " + viewModel.ProgramUI.Signature + ": " + request.Signature;
        return l_Result;
    }

    private static string DescribeFieldServiceLocation(FieldServiceLocation location)
    {
        return location.Deleted ? location.DeleteLog : location.Name;
    }

    private static string DescribeFieldServiceMeeting(FieldServiceMeeting meeting)
    {
        // Shows date and 24-hour time without seconds, in a fixed pattern.
        return meeting.Deleted ? meeting.DeleteLog : meeting.DateAndTime.ToString("yyyy'-'MM'-'dd' 'HH':'mm", System.Globalization.CultureInfo.CurrentCulture);
    }

    private static string DescribePublicWitnessingReservation(CongregationDataViewModel viewModel, PublicWitnessingReservation reservation)
    {
        if (reservation.Deleted)
        {
            return reservation.DeleteLog;
        }
        // The reservation stores only a shift ID, so the location is found by searching every
        // location's shifts for it. When none matches, location, cart number and time are all left
        // out.
        var l_Location = viewModel.PublicWitnessingLocationsList.FirstOrDefault(x => x.PublicWitnessingShifts.Any(y => y.ID == reservation.ShiftID));
        var l_Shift = l_Location?.PublicWitnessingShifts.FirstOrDefault(y => y.ID == reservation.ShiftID);

        var l_Result = viewModel.GetPersonLabel(reservation.PersonID, NameFormat.Person, false) + ", " + reservation.Date.ToString(viewModel.Settings.ShortDateFormat);
        if (l_Location != null)
        {
            l_Result += ", " + viewModel.GetLocationDisplayText(l_Location.LocationID, false);
            if (!string.IsNullOrWhiteSpace(l_Location.CartNumber))
            {
                l_Result += " (" + l_Location.CartNumber + ")";
            }
        }
        if (l_Shift != null)
        {
            // A time range is printed only when both the start and end times are set.
            if (l_Shift.StartTime.HasValue)
            {
                if (l_Shift.EndTime.HasValue)
                {
                    l_Result += ", " + l_Shift.StartTime.Value.ToString(viewModel.Settings.TimeFormat) + " - " + l_Shift.EndTime.Value.ToString(viewModel.Settings.TimeFormat);
                }
            }
        }
        // The position number is always appended, even when no location was found.
        l_Result += ", " + viewModel.ProgramUI.Positions + ": " + reservation.Position.ToString();
        return l_Result;
    }

    private static string DescribeDuty(Duty duty)
    {
        if (duty.Deleted)
        {
            return duty.DeleteLog;
        }
        // Uses the default formatting for the date and the enum name for the type.
        return string.Format("{0}, {1}", duty.Date, duty.Type);
    }

    private static string DescribeMaintenanceTaskCategory(MaintenanceTaskCategory category)
    {
        if (category.Deleted)
        {
            return category.DeleteLog;
        }
        return category.Name;
    }

    private static string DescribeMaintenanceTask(MaintenanceTask task)
    {
        if (task.Deleted)
        {
            return task.DeleteLog;
        }
        return task.Name;
    }

    private static string DescribeCOVisitActivity(COVisitActivity activity)
    {
        if (activity.Deleted)
        {
            return activity.DeleteLog;
        }
        // Fixed date and time pattern plus the activity type's enum name.
        return string.Format("{0}, {1}", activity.DateAndTime.ToString("yyyy'-'MM'-'dd' 'HH':'mm", System.Globalization.CultureInfo.CurrentCulture), activity.Type);
    }

    private static string DescribeRole(Role role)
    {
        if (role.Deleted)
        {
            return role.DeleteLog;
        }
        // A null role name gives an empty string rather than null.
        return role.Name ?? string.Empty;
    }

    private static string DescribeTerritory(CongregationDataViewModel viewModel, Territory territory)
    {
        if (territory.Deleted)
        {
            return territory.DeleteLog;
        }
        return viewModel.GetDbTerritoryDisplayNumberById(0, territory);
    }

    /// <summary>
    /// Starts with "&lt;territory&gt;: " and adds the assigned and completed dates, the self-assign
    /// flag, the assignee and app visibility. The separator choices check whether anything has
    /// followed that prefix yet: ", " for the first item and "; " after it.
    /// </summary>
    private static string DescribeTerritoryAssignment(CongregationDataViewModel viewModel, TerritoryAssignment assignment)
    {
        if (assignment.Deleted)
        {
            return assignment.DeleteLog;
        }
        string l_Info = viewModel.GetDbTerritoryDisplayNumberById(assignment.TerritoryID, null) + ": ";
        if (assignment.DateAssigned != null)
        {
            l_Info += ", " + viewModel.ProgramUI.DateAssigned + ": " + assignment.DateAssigned.Value.ToString("yyyy'-'MM'-'dd' 'HH':'mm", System.Globalization.CultureInfo.CurrentCulture);
        }
        if (assignment.DateCompleted != null)
        {
            l_Info += (assignment.DateAssigned == null ? ", " : "; ") + viewModel.ProgramUI.DateCompleted + ": " + assignment.DateCompleted.Value.ToString("yyyy'-'MM'-'dd' 'HH':'mm", System.Globalization.CultureInfo.CurrentCulture);
        }
        if (assignment.AllowSelfAssign)
        {
            l_Info += (assignment.DateAssigned == null && assignment.DateCompleted == null ? ", " : "; ") + viewModel.ProgramUI.AllowSelfAssign;
        }
        // The assignee is looked up only when a publisher or field service group ID is positive,
        // and added only when the name is not blank.
        if (assignment.AssignedPublisherID > 0 || assignment.AssignedFieldServiceGroupID > 0)
        {
            string l_Assigned = viewModel.GetAssigneeName(assignment);
            if (!string.IsNullOrWhiteSpace(l_Assigned))
            {
                l_Info += (l_Info.EndsWith(": ") ? ", " : "; ") + viewModel.ProgramUI.AssignedTo + ": " + l_Assigned;
            }
        }

        // The enum value indexes the localised display options; a value outside the list adds
        // nothing.
        int l_NWPVis = (int)assignment.NWPAppShowTo;
        if (l_NWPVis >= 0 && l_NWPVis < viewModel.ProgramUI.TerritoryNWPAppShowToOptions.Count)
        {
            string l_NwpDisplay = viewModel.ProgramUI.TerritoryNWPAppShowToOptions[l_NWPVis];
            if (!string.IsNullOrWhiteSpace(l_NwpDisplay))
            {
                l_Info += (l_Info.EndsWith(": ") ? ", " : "; ") + viewModel.ProgramUI.NWPublisherAppDisplay + ": " + l_NwpDisplay;
            }
        }

        return l_Info;
    }

    private static string DescribeTerritoryAddress(CongregationDataViewModel viewModel, TerritoryAddress address)
    {
        if (address.Deleted)
        {
            return address.DeleteLog;
        }
        string l_Status = string.Empty;
        // Status is shown only when it is a valid index into the status list. Status 2 also shows
        // the NotHomeAttempt count, e.g. "<status>: 3;".
        if (address.Status >= 0 && address.Status < viewModel.TerritoryAddressStatusTypes.Count)
        {
            l_Status = address.Status == 2 ? viewModel.TerritoryAddressStatusTypes[address.Status] + ": " + address.NotHomeAttempt.ToString() + ";" : viewModel.TerritoryAddressStatusTypes[address.Status];
        }

        // Status 0 together with an AppImportID appends the DidNotVisit label after the status
        // text.
        if (address.Status == 0 && !string.IsNullOrWhiteSpace(address.AppImportID))
        {
            l_Status = l_Status + ": " + viewModel.ProgramUI.DidNotVisit + ";";
        }

        return viewModel.GetDbTerritoryDisplayNumberById(address.TerritoryID, null) + ", " + address.LogAddress + (l_Status != string.Empty ? ", " + l_Status : string.Empty);
    }

    private static string DescribeTerritoryAddressApartment(CongregationDataViewModel viewModel, TerritoryAddressApartment apartment)
    {
        if (apartment.Deleted)
        {
            return apartment.DeleteLog;
        }
        string l_Status = string.Empty;
        // Same status rule as for addresses, without the DidNotVisit addition.
        if (apartment.Status >= 0 && apartment.Status < viewModel.TerritoryAddressStatusTypes.Count)
        {
            l_Status = apartment.Status == 2 ? viewModel.TerritoryAddressStatusTypes[apartment.Status] + ": " + apartment.NotHomeAttempt.ToString() + ";" : viewModel.TerritoryAddressStatusTypes[apartment.Status];
        }

        // The apartment text adds the parent address, looked up by TerritoryAddressID, and the
        // apartment number.
        return viewModel.GetDbTerritoryDisplayNumberById(apartment.TerritoryID, null) + ", " + viewModel.GetAddressLogAddress(apartment.TerritoryAddressID) + ", " + apartment.Number + (l_Status != string.Empty ? ", " + l_Status : string.Empty);
    }

    private static string DescribeTerritoryCategory(TerritoryCategory category)
    {
        if (category.Deleted)
        {
            return category.DeleteLog;
        }
        return category.Name;
    }

    private static string DescribeTerritoryCampaign(TerritoryCampaign campaign)
    {
        if (campaign.Deleted)
        {
            return campaign.DeleteLog;
        }
        return campaign.Name;
    }

    private static string DescribeTerritoryLabel(TerritoryLabel label)
    {
        if (label.Deleted)
        {
            return label.DeleteLog;
        }
        // Labels are described by their Text property, not a name.
        return label.Text;
    }

    private static string DescribeTerritoryArea(TerritoryArea area)
    {
        if (area.Deleted)
        {
            return area.DeleteLog;
        }
        return area.Name;
    }

    private static string DescribeUserTask(UserTask task)
    {
        if (task.Deleted)
        {
            return task.DeleteLog;
        }
        return task.Name;
    }
}
