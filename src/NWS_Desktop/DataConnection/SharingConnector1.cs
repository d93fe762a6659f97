/*
 * Reconciles one data type's shared JSON payload with the locally held items, keyed by ID, and
 * decides which side wins for each item. ParseAndMerge can first validate every token against its
 * concrete model when overwrite is set. It then builds an ID-keyed dictionary of incoming tokens;
 * publisher reports are relinked to roster persons and their duplicates resolved along the way.
 * Each incoming token is then compared with its local counterpart by Timestamp. Winning incoming
 * tokens go to the export token list, while winning or local-only items go to the save list.
 * Problems are collected in a returned text log rather than thrown to the caller.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using Google.Cloud.Firestore.V1;
using Grpc.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Mail;
using System.Net.Security;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace NWS_Desktop.DataConnection
{
    public partial class SharingConnector1 : ObservableObject
    {
        /// <summary>
        /// Returns, in order: the accumulated error text, incoming tokens chosen over local data,
        /// local items chosen over incoming data (including local-only ones), and deserialized
        /// report models keyed by ID. incomingItems receives the incoming tokens keyed by ID text,
        /// so existingItems must use the same key format, e.g. "42", for matches to be found.
        /// Failures inside the method are caught and end up in the returned text instead of
        /// reaching the caller.
        /// </summary>
        private (string, List<JToken>, List<IExpiringItem>, Dictionary<string, IExpiringItem>) ParseAndMerge(DataTypes dataTypes, JArray sharedToken, Dictionary<string, IExpiringItem> existingItems, out Dictionary<string, JToken> incomingItems, bool overwrite)
        {
            // Collects exception text for the caller; per-token failures append here so one bad
            // token does not stop the rest.
            var sb = new System.Text.StringBuilder();
            var forExportJsonTokenList = new List<JToken>();
            var forSaveDataList = new List<IExpiringItem>();
            var incomingModelsById = new Dictionary<string, IExpiringItem>();

            // Assigned before the try so the out parameter is set on every return path, including
            // the outer catch.
            incomingItems = new Dictionary<string, JToken>();

            // Counts incoming items whose Timestamp equals the local one; it only feeds the
            // closing summary log.
            var processedCount = 0;
            // Tokens rejected by overwrite validation. The normalization loop skips them, so their
            // IDs never reach incomingItems, and any local item with the same key is later sent as
            // local-only.
            var invalidTokens = new HashSet<JToken>();

            try
            {
                // With no payload there is nothing to compare, so every local item is queued in
                // the save list and the export list stays empty.
                if (sharedToken == null)
                {
                    DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Comparison, nameof(ParseAndMerge),
                        () => $"CSYNC: [{dataTypes}] Example: PushAsync: dataJson is null. Sent all existing data", false);

                    if (existingItems.Count > 0)
                    {
                        forSaveDataList.AddRange(existingItems.Values);
                    }

                    return (sb.ToString(), forExportJsonTokenList, forSaveDataList, incomingModelsById);
                }
                // Overwrite mode validates each token against its concrete model before anything
                // is merged; without overwrite no token is rejected at this stage.
                if (overwrite)
                {
                    Type overwriteModelType;
                    // Several data types share one model: the numbered Territory, TerritoryAddress
                    // and TerritoryAddressApartment variants map to the same class, PublicSpeaker
                    // maps to Person, and three Assignment data types map to Assignment. An
                    // unlisted type throws, which the outer catch turns into an empty result with
                    // the error logged.
                    switch (dataTypes)
                    {
                        case DataTypes.Territory3: overwriteModelType = typeof(Territory); break;
                        case DataTypes.TerritoryAddress3: overwriteModelType = typeof(TerritoryAddress); break;
                        case DataTypes.TerritoryAddressApartment3: overwriteModelType = typeof(TerritoryAddressApartment); break;
                        case DataTypes.Congregation: overwriteModelType = typeof(Congregation); break;
                        case DataTypes.CongregationApp: overwriteModelType = typeof(CongregationApp); break;
                        case DataTypes.CongregationSchedule: overwriteModelType = typeof(CongregationSchedule); break;
                        case DataTypes.CongregationTerritory: overwriteModelType = typeof(CongregationTerritory); break;
                        case DataTypes.CongregationAnnouncement: overwriteModelType = typeof(CongregationAnnouncement); break;
                        case DataTypes.CongregationDocument: overwriteModelType = typeof(CongregationDocument); break;
                        case DataTypes.CongregationEvent: overwriteModelType = typeof(CongregationEvent); break;
                        case DataTypes.CongregationFieldServiceReport: overwriteModelType = typeof(CongregationFieldServiceReport); break;
                        case DataTypes.FieldServiceGroup: overwriteModelType = typeof(FieldServiceGroup); break;
                        case DataTypes.OtherGroup: overwriteModelType = typeof(OtherGroup); break;
                        case DataTypes.Family: overwriteModelType = typeof(Family); break;
                        case DataTypes.Circuit: overwriteModelType = typeof(Circuit); break;
                        case DataTypes.PublicSpeakerCongregation: overwriteModelType = typeof(PublicSpeakerCongregation); break;
                        case DataTypes.PublicSpeaker: overwriteModelType = typeof(Person); break;
                        case DataTypes.PublicSpeakerRequest: overwriteModelType = typeof(PublicSpeakerRequest); break;
                        case DataTypes.MeetingAttendanceRecord: overwriteModelType = typeof(MeetingAttendanceRecord); break;
                        case DataTypes.LiteratureRequest: overwriteModelType = typeof(LiteratureRequest); break;
                        case DataTypes.LiteratureItem: overwriteModelType = typeof(LiteratureItem); break;
                        case DataTypes.Person: overwriteModelType = typeof(Person); break;
                        case DataTypes.AwayPeriod: overwriteModelType = typeof(AwayPeriod); break;
                        case DataTypes.EmergencyContact: overwriteModelType = typeof(EmergencyContact); break;
                        case DataTypes.PublisherReport: overwriteModelType = typeof(PublisherReport); break;
                        case DataTypes.CLMSchedule: overwriteModelType = typeof(CLMSchedule); break;
                        case DataTypes.CLMAssignment: overwriteModelType = typeof(CLMAssignment); break;
                        case DataTypes.LocalNeed: overwriteModelType = typeof(LocalNeed); break;
                        case DataTypes.WeekendMeetingSchedule: overwriteModelType = typeof(WeekendMeetingSchedule); break;
                        case DataTypes.AssignmentFieldService: overwriteModelType = typeof(Assignment); break;
                        case DataTypes.Duty: overwriteModelType = typeof(Duty); break;
                        case DataTypes.FieldServiceLocation: overwriteModelType = typeof(FieldServiceLocation); break;
                        case DataTypes.FieldServiceMeeting: overwriteModelType = typeof(FieldServiceMeeting); break;
                        case DataTypes.FieldServiceTemplate: overwriteModelType = typeof(FieldServiceTemplate); break;
                        case DataTypes.PublicWitnessingLocation: overwriteModelType = typeof(PublicWitnessingLocation); break;
                        case DataTypes.PublicWitnessingReservation: overwriteModelType = typeof(PublicWitnessingReservation); break;
                        case DataTypes.PublicWitnessingTemplate: overwriteModelType = typeof(PublicWitnessingTemplate); break;
                        case DataTypes.MaintenanceTaskCategory: overwriteModelType = typeof(MaintenanceTaskCategory); break;
                        case DataTypes.MaintenanceTask: overwriteModelType = typeof(MaintenanceTask); break;
                        case DataTypes.COVisitActivity: overwriteModelType = typeof(COVisitActivity); break;
                        case DataTypes.Schedule: overwriteModelType = typeof(Schedule); break;
                        case DataTypes.Role: overwriteModelType = typeof(Role); break;
                        case DataTypes.TerritoryAssignment: overwriteModelType = typeof(TerritoryAssignment); break;
                        case DataTypes.TerritoryCampaign: overwriteModelType = typeof(TerritoryCampaign); break;
                        case DataTypes.TerritoryCategory: overwriteModelType = typeof(TerritoryCategory); break;
                        case DataTypes.TerritoryArea: overwriteModelType = typeof(TerritoryArea); break;
                        case DataTypes.TerritoryLabel: overwriteModelType = typeof(TerritoryLabel); break;
                        case DataTypes.UserTask: overwriteModelType = typeof(UserTask); break;
                        case DataTypes.EmailTemplate: overwriteModelType = typeof(EmailTemplate); break;
                        case DataTypes.Territory1: overwriteModelType = typeof(Territory); break;
                        case DataTypes.Territory2: overwriteModelType = typeof(Territory); break;
                        case DataTypes.TerritoryAddress1: overwriteModelType = typeof(TerritoryAddress); break;
                        case DataTypes.TerritoryAddress2: overwriteModelType = typeof(TerritoryAddress); break;
                        case DataTypes.TerritoryAddressApartment1: overwriteModelType = typeof(TerritoryAddressApartment); break;
                        case DataTypes.TerritoryAddressApartment2: overwriteModelType = typeof(TerritoryAddressApartment); break;
                        case DataTypes.AssignmentPublicTalk: overwriteModelType = typeof(Assignment); break;
                        case DataTypes.AssignmentWeekend: overwriteModelType = typeof(Assignment); break;
                        case DataTypes.Territory: overwriteModelType = typeof(Territory); break;
                        case DataTypes.TerritoryAddress: overwriteModelType = typeof(TerritoryAddress); break;
                        case DataTypes.TerritoryAddressApartment: overwriteModelType = typeof(TerritoryAddressApartment); break;

                        default: throw new InvalidOperationException($"Unsupported sharing overwrite model type: {dataTypes}");
                    }

                    foreach (var tk in sharedToken)
                    {
                        try
                        {
                            // Arrays or scalar values cannot be deserialized into a model, so they
                            // are rejected here.
                            if (tk is not JObject)
                            {
                                throw new JsonSerializationException($"Invalid sharing payload for {dataTypes}");
                            }

                            var typedItem = tk.ToObject(overwriteModelType);

                            // Congregation-level records pass only when their ID is a valid
                            // congregation ID and equals the pendingCongregationId field, so a
                            // payload for another congregation is rejected.
                            var ipd = typedItem is Congregation ipdc && HelperMethods.IsValidCongregationId(ipdc.ID) && ipdc.ID == pendingCongregationId;
                            var cap = typedItem is CongregationApp appc && HelperMethods.IsValidCongregationId(appc.ID) && appc.ID == pendingCongregationId;
                            var cs = typedItem is CongregationSchedule csc && HelperMethods.IsValidCongregationId(csc.ID) && csc.ID == pendingCongregationId;
                            var ct = typedItem is CongregationTerritory ctc && HelperMethods.IsValidCongregationId(ctc.ID) && ctc.ID == pendingCongregationId;
                            // Circuit and speaker-congregation records use string IDs that must be
                            // non-blank.
                            var cir = typedItem is Circuit circ && !string.IsNullOrWhiteSpace(circ.ID);
                            var psc = typedItem is PublicSpeakerCongregation pscc && !string.IsNullOrWhiteSpace(pscc.ID);
                            // Numeric IDs must be positive; e.g. a report with ID 0 fails this
                            // check.
                            var pr = typedItem is PublisherReport prc && prc.ID > 0;
                            // For these string-keyed schedules and attendance records, the
                            // deserialized ID must equal the token's raw ID text. An attendance
                            // record also needs a Date other than DateTime.MinValue.
                            var clmSch = typedItem is CLMSchedule clmScc && clmScc.ID == tk["ID"]?.ToString();
                            var wmSch = typedItem is WeekendMeetingSchedule wmSchc && wmSchc.ID == tk["ID"]?.ToString();
                            var marr = typedItem is MeetingAttendanceRecord marrc && marrc.Date != DateTime.MinValue && marrc.ID == tk["ID"]?.ToString();
                            var territoryDynInc = typedItem is Territory terrInc && terrInc.ID > 0;
                            var territoryAddressDynInc = typedItem is TerritoryAddress terrAddrInc && terrAddrInc.ID > 0;
                            var territoryAddressAptDynInc = typedItem is TerritoryAddressApartment terrAptInc && terrAptInc.ID > 0;
                            var congregationAnnouncementDynInc = typedItem is CongregationAnnouncement congAnnInc && congAnnInc.ID > 0;
                            var congregationDocumentDynInc = typedItem is CongregationDocument congDocInc && congDocInc.ID > 0;
                            var congregationEventDynInc = typedItem is CongregationEvent congEventInc && congEventInc.ID > 0;
                            var congregationFieldServiceReportDynInc = typedItem is CongregationFieldServiceReport congFsrInc && congFsrInc.ID > 0;
                            var fieldServiceGroupDynInc = typedItem is FieldServiceGroup fsgInc && fsgInc.ID > 0;
                            var otherGroupDynInc = typedItem is OtherGroup ogInc && ogInc.ID > 0;
                            var familyDynInc = typedItem is Family famInc && famInc.ID > 0;
                            var personDynInc = typedItem is Person pInc && pInc.ID > 0;
                            var publicSpeakerRequestDynInc = typedItem is PublicSpeakerRequest psrInc && psrInc.ID > 0;
                            var literatureRequestDynInc = typedItem is LiteratureRequest litRqInc && litRqInc.ID > 0;
                            var literatureItemDynInc = typedItem is LiteratureItem litItemInc && litItemInc.ID > 0;
                            var awayPeriodDynInc = typedItem is AwayPeriod apInc && apInc.ID > 0;
                            var emergencyContactDynInc = typedItem is EmergencyContact ecInc && ecInc.ID > 0;
                            var clmAssignmentDynInc = typedItem is CLMAssignment clmAssgInc && clmAssgInc.ID > 0;
                            var localNeedDynInc = typedItem is LocalNeed lnInc && lnInc.ID > 0;
                            var assignmentDynInc = typedItem is Assignment assgInc && assgInc.ID > 0;
                            var dutyDynInc = typedItem is Duty dutyInc && dutyInc.ID > 0;
                            var fieldServiceLocationDynInc = typedItem is FieldServiceLocation fslInc && fslInc.ID > 0;
                            var fieldServiceMeetingDynInc = typedItem is FieldServiceMeeting fsmInc && fsmInc.ID > 0;
                            var fieldServiceTemplateDynInc = typedItem is FieldServiceTemplate fstInc && fstInc.ID > 0;
                            var pwlInc = typedItem is PublicWitnessingLocation pwlTypedInc && pwlTypedInc.ID > 0;
                            var pwrInc = typedItem is PublicWitnessingReservation pwrTypedInc && pwrTypedInc.ID > 0;
                            var pwtInc = typedItem is PublicWitnessingTemplate pwtTypedInc && pwtTypedInc.ID > 0;
                            var mtcInc = typedItem is MaintenanceTaskCategory mtcTypedInc && mtcTypedInc.ID > 0;
                            var mtInc = typedItem is MaintenanceTask mtTypedInc && mtTypedInc.ID > 0;
                            var covaInc = typedItem is COVisitActivity covaTypedInc && covaTypedInc.ID > 0;
                            var schedInc = typedItem is Schedule schedTypedInc && schedTypedInc.ID > 0;
                            var roleInc = typedItem is Role roleTypedInc && roleTypedInc.ID > 0;
                            var taInc = typedItem is TerritoryAssignment taTypedInc && taTypedInc.ID > 0;
                            var tcampInc = typedItem is TerritoryCampaign tcampTypedInc && tcampTypedInc.ID > 0;
                            var tcatInc = typedItem is TerritoryCategory tcatTypedInc && tcatTypedInc.ID > 0;
                            var tareaInc = typedItem is TerritoryArea tareaTypedInc && tareaTypedInc.ID > 0;
                            var tlabelInc = typedItem is TerritoryLabel tlabelTypedInc && tlabelTypedInc.ID > 0;
                            var utaskInc = typedItem is UserTask utaskTypedInc && utaskTypedInc.ID > 0;
                            var emailTemplateInc = typedItem is EmailTemplate emTypedInc && emTypedInc.ID > 0;
                            // The item is valid when any one type-specific ID check holds; an item
                            // whose ID fails the check for its type is rejected.
                            var overwriteIdIsValid = ipd || cap || cs || ct || cir || psc || pr || clmSch || wmSch || marr || territoryDynInc || territoryAddressDynInc
                                || territoryAddressAptDynInc || congregationAnnouncementDynInc || congregationDocumentDynInc || congregationEventDynInc
                                || congregationFieldServiceReportDynInc || fieldServiceGroupDynInc || otherGroupDynInc || familyDynInc
                                || personDynInc || publicSpeakerRequestDynInc || literatureRequestDynInc || literatureItemDynInc
                                || awayPeriodDynInc || emergencyContactDynInc || clmAssignmentDynInc || localNeedDynInc || assignmentDynInc
                                || dutyDynInc || fieldServiceLocationDynInc
                                || fieldServiceMeetingDynInc || fieldServiceTemplateDynInc || pwlInc || pwrInc || pwtInc || mtcInc
                                || mtInc || covaInc || schedInc || roleInc || taInc || tcampInc || tcatInc || tareaInc || tlabelInc
                                || utaskInc || emailTemplateInc;

                            if (!overwriteIdIsValid)
                            {
                                throw new JsonSerializationException($"Invalid sharing payload, missing primary ID: {dataTypes}");
                            }

                            // Assignment backs three data types, so its Type must belong to the
                            // category of the data type being shared; e.g. a field-service
                            // assignment arriving as AssignmentPublicTalk is rejected.
                            if (typedItem is Assignment assignment && ((dataTypes == DataTypes.AssignmentPublicTalk && !HelperMethods.IsPublicTalkAssignment(assignment.Type))
                                || (dataTypes == DataTypes.AssignmentWeekend && !HelperMethods.IsWeekendAssignment(assignment.Type))
                                || (dataTypes == DataTypes.AssignmentFieldService && !HelperMethods.IsFieldServiceAssignment(assignment.Type))))
                            {
                                throw new JsonSerializationException("Invalid sharing payload: assignment type mismatch.");
                            }

                            // CLM schedules must pass ExpiryRecordUpdater.IsMondayMidnight for
                            // their Date.
                            if (typedItem is CLMSchedule clmSchedule && !ExpiryRecordUpdater.IsMondayMidnight(clmSchedule.Date))
                            {
                                throw new JsonSerializationException("Invalid sharing payload: CLM schedule date must be Monday.");
                            }

                            // Weekend meeting schedules must pass
                            // ExpiryRecordUpdater.IsSaturdayMidnight for their Date.
                            if (typedItem is WeekendMeetingSchedule wSchedule && !ExpiryRecordUpdater.IsSaturdayMidnight(wSchedule.Date))
                            {
                                throw new JsonSerializationException("Invalid sharing payload: weekend schedule date must be Sunday.");
                            }
                        }
                        catch (Exception ex)
                        {
                            // The token is only marked, not removed, so the array passed in is
                            // left untouched.
                            invalidTokens.Add(tk);
                            sb.Append($"{Environment.NewLine}CSYNC: [{dataTypes}] {ex}{Environment.NewLine}");
                        }
                    }
                }

                // Report lookup table, built only for PublisherReport. The GroupBy keeps the first
                // person per ID, so duplicate IDs in appContext.Persons do not make ToDictionary
                // throw.
                Dictionary<int, Person> personsById = null;
                // Keys of reports whose PersonID was changed during relinking; these go through
                // the duplicate rules in the merge loop instead of the plain timestamp comparison.
                var seenKeys = new HashSet<string>();
                if (dataTypes == DataTypes.PublisherReport)
                {
                    // Dispatcher.Invoke runs the lambda on the UI thread and waits for it, so
                    // personsById is filled before the loop below reads it.
                    Application.Current.Dispatcher.Invoke(new Action(() => personsById = appContext.Persons.GroupBy(p => p.ID).ToDictionary(g => g.Key, g => g.First())));
                }

                foreach (var payload in sharedToken)
                {
                    // Overwrite-rejected tokens are already logged; skipping them here keeps them
                    // out of every result list.
                    if (invalidTokens.Contains(payload))
                    {
                        continue;
                    }
                    try
                    {
                        // First of all, get the right data from the data type
                        var tokenKey = string.Empty;
                        // Reports are keyed by their numeric ID and resolved to a roster person
                        // before keying; all other types take the raw ID further down.
                        if (dataTypes == DataTypes.PublisherReport)
                        {
                            var incomingRawReport = payload.ToObject<PublisherReport>();
                            // A JSON null entry deserializes to null and is dropped without a log
                            // entry.
                            if (incomingRawReport is null)
                            {
                                continue;
                            }

                            // TryGetValue leaves resolvedPerson null when the report's PersonID is
                            // not on the roster.
                            personsById.TryGetValue(incomingRawReport.PersonID, out var resolvedPerson);
                            JToken storedToken;
                            // Without a roster person the raw token is kept unchanged, provided
                            // the report has a positive ID.
                            if (resolvedPerson is null)
                            {
                                if (incomingRawReport.ID <= 0)
                                {
                                    continue;
                                }

                                tokenKey = incomingRawReport.ID.ToString(CultureInfo.InvariantCulture);
                                storedToken = payload;
                            }
                            else
                            {
                                // When the report's PersonID differs from the resolved person's
                                // ID, the report is rewritten to point at the roster person and
                                // its key is remembered in seenKeys.
                                var wasRelinkedToRoster = incomingRawReport.PersonID != resolvedPerson.ID;
                                incomingRawReport.PersonID = resolvedPerson.ID;

                                if (incomingRawReport.ID <= 0)
                                {
                                    continue;
                                }

                                tokenKey = incomingRawReport.ID.ToString(CultureInfo.InvariantCulture);
                                // Re-serializes the report so the stored token carries the
                                // resolved PersonID rather than the raw payload value.
                                storedToken = JToken.FromObject(incomingRawReport);

                                if (wasRelinkedToRoster)
                                {
                                    seenKeys.Add(tokenKey);
                                }
                            }

                            // Diagnostic only: a missing PersonID, or one that differs from the
                            // final value, is logged, and the report is still accepted.
                            var roundTrip = payload["PersonID"]?.Value<int>();
                            if (roundTrip != incomingRawReport.PersonID)
                            {
                                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Comparison, nameof(ParseAndMerge),
                                    () => $"CSYNC: [{dataTypes}] Report token round-trip mismatch (ID={tokenKey}, PersonID={roundTrip} vs {incomingRawReport.PersonID})", false);
                            }

                            // Two reports with the same ID keep the earlier stored token unless
                            // PublisherReport.ShouldReplaceDuplicate prefers the new one. E.g.
                            // tokens for ID 17 at positions 3 and 8 keep position 3 unless the
                            // rule picks position 8.
                            if (incomingItems.TryGetValue(tokenKey, out var existingToken))
                            {
                                var report = existingToken.ToObject<PublisherReport>();
                                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.DuplicateFiltered, nameof(ParseAndMerge),
                                    () => $"CSYNC: duplicate filtered (existing stored importable token for ID={tokenKey})", false);
                                if (!PublisherReport.ShouldReplaceDuplicate(report, incomingRawReport, null, null))
                                {
                                    continue;
                                }
                            }

                            // The indexer overwrites, so a replacing duplicate takes the earlier
                            // token's place under the same key.
                            incomingItems[tokenKey] = storedToken;
                            continue;
                        }

                        // Non-report types key on the token's ID as text. A missing or blank ID
                        // throws into the catch below, so the token is logged and skipped.
                        tokenKey = payload["ID"]?.ToString();
                        if (string.IsNullOrWhiteSpace(tokenKey))
                        {
                            throw new JsonSerializationException("CSYNC_PAYLOAD: Sharing payload is missing primary ID.");
                        }
                        // The first token for an ID wins; later duplicates are dropped without a
                        // log entry.
                        if (!string.IsNullOrWhiteSpace(tokenKey) && !incomingItems.ContainsKey(tokenKey))
                            incomingItems.Add(tokenKey, payload);
                    }
                    catch (Exception ex)
                    {
                        // Both the diagnostic log and the returned text record the skip, and
                        // processing continues with the next token.
                        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Skipped, nameof(ParseAndMerge),
                            () => $"CSYNC: [{dataTypes}] Skipped token during normalization. Ex: {ex}", false);
                        sb.Append($"{Environment.NewLine}CSYNC: [{dataTypes}] {ex}{Environment.NewLine}");
                    }
                }

                // Only reports get typed models in the fourth result; for every other type that
                // dictionary is returned empty.
                if (dataTypes == DataTypes.PublisherReport)
                {
                    foreach (var kv in incomingItems)
                    {
                        var asReport = kv.Value.ToObject<PublisherReport>();
                        if (asReport is not null)
                        {
                            // The cast requires PublisherReport to implement IExpiringItem. Since
                            // incomingItems already holds one token per key, each key yields one
                            // model.
                            incomingModelsById[kv.Key] = (IExpiringItem)asReport;
                        }
                    }
                }

                foreach (var pair in incomingItems)
                {
                    try
                    {
                        // Now that we have checked the incoming item mash it against existing data
                        var jsonData = pair.Value;
                        // Matches on the exact key string; a missing key leaves item null and the
                        // token is treated as new.
                        existingItems.TryGetValue(pair.Key, out IExpiringItem item);

                        // Outside overwrite mode, a person with an unknown ID may still match a
                        // local person by other fields. A match means the incoming person is
                        // neither exported nor saved. The matched local person is then sent by the
                        // local-only pass if its own key is absent from the payload.
                        if (item is null && dataTypes == DataTypes.Person && !overwrite)
                        {
                            item = CongregationDataViewModel.FindMatchingPerson(existingItems.Values.OfType<Person>(), jsonData.ToObject<Person>(), out bool matched);
                            if (matched)
                            {
                                sb.Append($"{Environment.NewLine}CSYNC: Found matching person via fuzzy match on ID: {pair.Key}, skipping{Environment.NewLine}");
                                continue;
                            }
                        }

                        // A missing Timestamp counts as 0, so any local item with a positive
                        // Timestamp wins against such a token. The Created value, null when
                        // absent, is what AccessRules.IsValidPastDate tests before a token is
                        // exported.
                        var timestamp = jsonData["Timestamp"]?.Value<long>() ?? 0L;
                        var expiryDate = jsonData["Created"]?.Value<DateTime?>();

                        // Equal timestamps count as unchanged, except for relinked reports, which
                        // are always logged as changed.
                        if (item is not null && item.Timestamp == timestamp && (dataTypes != DataTypes.PublisherReport || !seenKeys.Contains(pair.Key)))
                            processedCount++;
                        else
                            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Comparison, nameof(ParseAndMerge),
                                () => $"CSYNC: [{dataTypes}] Changed item id = {pair.Key}", false);

                        if (item is not null)
                        {
                            // Relinked reports are decided by ShouldReplaceDuplicate in both
                            // directions rather than by Timestamp. If incoming beats existing, the
                            // token is exported; otherwise, if existing beats incoming, the local
                            // report is saved. Nothing is queued when the winner's date passes
                            // IsValidPastDate, and nothing at all when neither direction wins.
                            if (dataTypes == DataTypes.PublisherReport && item is PublisherReport existingReport && seenKeys.Contains(pair.Key))
                            {
                                var importableToken = jsonData.ToObject<PublisherReport>();
                                // Collects the decision trail for one diagnostic entry, written
                                // after both branches.
                                var importSb = new System.Text.StringBuilder("CSYNC: Report timestamp tie (same person+date), Expiry handling" + Environment.NewLine);
                                if (PublisherReport.ShouldReplaceDuplicate(existingReport, importableToken, importSb, null))
                                {
                                    importSb.AppendLine("Report timestamp tie: incoming token superseded existing (expired=" + AccessRules.IsValidPastDate(expiryDate).ToString() + ")");
                                    if (!AccessRules.IsValidPastDate(expiryDate))
                                    {
                                        forExportJsonTokenList.Add(jsonData);
                                    }
                                }
                                else
                                {
                                    importSb.AppendLine("Report timestamp tie: existing token superseded incoming");
                                    if (PublisherReport.ShouldReplaceDuplicate(importableToken, existingReport, importSb, null))
                                    {
                                        importSb.AppendLine("Report timestamp tie: existing token kept (expired=" + AccessRules.IsValidPastDate(existingReport.ExpiryDate).ToString() + ")");
                                        if (!AccessRules.IsValidPastDate(existingReport.ExpiryDate))
                                        {
                                            forSaveDataList.Add((IExpiringItem)existingReport);
                                        }
                                    }
                                }
                                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Comparison, nameof(ParseAndMerge),
                                    () => importSb.ToString(), false);
                                // Skips the Timestamp comparison below, which would otherwise
                                // queue the same item a second time.
                                continue;
                            }

                            // The newer side wins. E.g. local 200 vs incoming 150 queues the local
                            // item, while local 150 vs incoming 200 exports the token unless its
                            // Created value passes IsValidPastDate. Equal timestamps queue
                            // nothing.
                            if (item.Timestamp > timestamp)
                            {
                                forSaveDataList.Add(item);
                            }
                            else if (item.Timestamp < timestamp && !AccessRules.IsValidPastDate(expiryDate))
                            {
                                forExportJsonTokenList.Add(jsonData);
                            }
                        }
                        else if (!AccessRules.IsValidPastDate(expiryDate))
                        {
                            // A token with no local counterpart is exported under the same Created
                            // check as a newer one.
                            forExportJsonTokenList.Add(jsonData);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failing item is logged and left out of both lists. Because its key is
                        // in incomingItems, the local-only pass does not pick it up either.
                        sb.Append($"{Environment.NewLine}CSYNC: [{dataTypes}] {ex}{Environment.NewLine}");
                    }
                }

                // Local items whose key never appeared among the incoming tokens are queued in the
                // save list. This includes keys whose tokens were rejected or skipped above.
                foreach (var localEntry in existingItems)
                {
                    if (incomingItems.ContainsKey(localEntry.Key))
                        continue;
                    DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Comparison, nameof(ParseAndMerge),
                        () => $"CSYNC: [{dataTypes}] Sent local-only ID={localEntry.Key} (not present in sharing token; distinct from stale-vs-incoming)", false);
                    forSaveDataList.Add(localEntry.Value);
                }
                // Unchanged items are reported as one count instead of one log line each.
                if (processedCount > 0)
                {
                    DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Comparison, nameof(ParseAndMerge),
                        () => $"CSYNC: [{dataTypes}] Unchanged item summary count={processedCount}", false);
                }

                return (sb.ToString(), forExportJsonTokenList, forSaveDataList, incomingModelsById);
            }
            catch (Exception ex)
            {
                // Any failure outside the per-token catches, such as an unsupported data type in
                // overwrite mode, ends the merge early. The lists are returned with whatever they
                // held at that point.
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, nameof(ParseAndMerge),
                    () => $"CSYNC: [{dataTypes}] Parse and merge failed. Ex: {ex}", false);
                sb.Append($"{Environment.NewLine}CSYNC: [{dataTypes}] {ex}{Environment.NewLine}");
                return (sb.ToString(), forExportJsonTokenList, forSaveDataList, incomingModelsById);
            }
        }
    }
}
