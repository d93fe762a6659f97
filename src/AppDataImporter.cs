/*
 * Pulls data that app users wrote to Firestore under the congregation's document and merges it
 * into the desktop view model: public witnessing reservations, territory assignments, territory
 * address and apartment changes, completed maintenance tasks, and registered devices. Each import
 * method follows one pattern: open a diagnostic operation scope, read a snapshot, check each
 * document or field, apply accepted items through view-model methods, and build one text log of
 * what was added, changed, rejected or skipped. That log is uploaded through ServerLogSync when it
 * is not blank. Reservations and devices query only documents whose timestamp exceeds a stored
 * watermark, then advance it. Each import method catches its own exceptions and returns
 * (AppStatus.Error, message); success returns (AppStatus.Connected, empty string).
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Google.Cloud.Firestore;
using Grpc.Core;
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using HelperMethods = NWS_Desktop.Helpers.HelperMethods;

/// <summary>
/// Every member is static and holds no state, so each call gets the view model and database from
/// its caller.
/// </summary>
internal sealed class AppDataImporter
{
    /// <summary>
    /// Queries the reservations subcollection for documents stamped after the stored watermark.
    /// Each field other than the timestamp and one skipped key is a slot named date_shift_position
    /// whose value is a person ID. Valid, unexpired slots are collected first, then applied as
    /// inserts, person changes and removals against the local list, and only afterwards is the
    /// watermark moved.
    /// </summary>
    internal static async Task<(AppStatus status, string error)> ImportReservationsAsync(CongregationDataViewModel appVM, FirestoreDb db)
    {
        string operationName = StringResolver.GetString(-280906409);
        // The same key names the server-side field used in the query filter and is also skipped
        // when the document's fields are read as slots.
        string timestampKey = StringResolver.GetString(-280917699);

        // The using block disposes the operation scope after any return or catch in this method.
        using (DiagnosticLogHelper.BeginOperation(operationName, new Func<object>(() => new { Automatic = true }), null, false, false))
        {
            List<PublicWitnessingReservation> incomingReservations = new List<PublicWitnessingReservation>();
            // Holds the ID of every non-empty received document, even one whose fields all failed.
            // The removal step treats such a document as the complete list for its date.
            HashSet<string> receivedDocumentIds = new HashSet<string>();
            string serverLog = string.Empty;
            // Set only when a reservation is saved or deleted; the watermark is advanced only when
            // this is true.
            bool changed = false;
            // Assigned only in the general catch, where it becomes both the local error text and
            // the uploaded log.
            string failureLog;

            try
            {
                long previousTimestamp = appVM.DataTimestamps.PublicWitnessingReservationsTimestamp;
                // Every import in this class derives the congregation's document key from its ID
                // in the same way.
                string congregationId = HelperMethods.FormatEncryptedCode(appVM.Congregation.ID);
                CollectionReference reservationsCollection = db.Collection(StringResolver.GetString(-280918255)).Document(congregationId).Collection(StringResolver.GetString(-280916350));

                // WhereGreaterThan is strict. With a watermark of 1000, a document stamped 1000 is
                // not read again but one stamped 1001 is.
                QuerySnapshot snapshot = await reservationsCollection.WhereGreaterThan(timestampKey, previousTimestamp).GetSnapshotAsync();
                // Starts at the old watermark, so it can only stay the same or rise.
                long latestTimestamp = previousTimestamp;

                // An empty result still reaches the apply step below. Nothing is then inserted or
                // removed, because both the incoming list and the received IDs are empty.
                if (snapshot != null && snapshot.Documents != null && snapshot.Documents.Count > 0)
                {
                    foreach (DocumentSnapshot document in snapshot.Documents)
                    {
                        if (document == null || !document.Exists)
                            continue;

                        Dictionary<string, object> data = document.ToDictionary();
                        // The payload is recorded before the emptiness check, so empty documents
                        // still show up in the diagnostic record.
                        DiagnosticLogHelper.RecordAppPayload(DiagnosticLogHelper.LogEventKind.AppReceived, DataTypes.PublicWitnessingReservation, data, document.Id, false, null);

                        // An empty document is skipped before its ID is stored, so it never causes
                        // local reservations to be removed.
                        if (data == null || data.Count == 0)
                            continue;

                        receivedDocumentIds.Add(document.Id);

                        if (data.TryGetValue(timestampKey, out object timestampValue))
                        {
                            // Firestore returns integers as long; int and numeric strings are also
                            // accepted. A failed long.TryParse leaves timestamp at 0, which can
                            // never raise the watermark.
                            long timestamp = 0L;

                            if (timestampValue is long longValue)
                                timestamp = longValue;
                            else if (timestampValue is int intValue)
                                timestamp = intValue;
                            else if (!long.TryParse(timestampValue?.ToString(), out timestamp))
                                serverLog = serverLog + StringResolver.GetString(-280906611) + document.Id + StringResolver.GetString(-280906715) + (timestampValue?.GetType().FullName ?? StringResolver.GetString(-280906699)) + StringResolver.GetString(-280906690) + (timestampValue?.ToString() ?? StringResolver.GetString(-280906699)) + Environment.NewLine;

                            if (timestamp > latestTimestamp)
                                latestTimestamp = timestamp;
                        }
                        else
                        {
                            // A missing timestamp is logged, but the document's slot fields are
                            // still read and applied.
                            serverLog = serverLog + StringResolver.GetString(-280906738) + document.Id + StringResolver.GetString(-280893002) + Environment.NewLine;
                        }

                        foreach (KeyValuePair<string, object> entry in data)
                        {
                            // The second key skipped here is the same key that ParseDevice reads
                            // as a device's expiry timestamp.
                            if (entry.Key == timestampKey || entry.Key == StringResolver.GetString(-280918197))
                                continue;

                            // For a key with three parts such as dateText_3_2, the date comes from
                            // the first part, shift 3 from the second and position 2 from the
                            // third. A key with two or four parts is logged and skipped.
                            string[] keyParts = entry.Key.Split('_');

                            // The checks run in order and the first failing one writes the only
                            // log line for that field. Other fields in the same document are still
                            // processed.
                            if (keyParts.Length != 3)
                            {
                                serverLog = serverLog + StringResolver.GetString(-280905818) + entry.Key + StringResolver.GetString(-280905749) + document.Id + StringResolver.GetString(-280893002) + Environment.NewLine;
                            }
                            else if (!DateTime.TryParseExact(keyParts[0], StringResolver.GetString(-280912567), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
                            {
                                serverLog = serverLog + StringResolver.GetString(-280905734) + keyParts[0] + StringResolver.GetString(-280905970) + entry.Key + StringResolver.GetString(-280905959) + document.Id + StringResolver.GetString(-280893002) + Environment.NewLine;
                            }
                            else if (!int.TryParse(keyParts[1], out int shiftId) || shiftId <= 0)
                            {
                                serverLog = serverLog + StringResolver.GetString(-280905873) + keyParts[1] + StringResolver.GetString(-280905970) + entry.Key + StringResolver.GetString(-280905959) + document.Id + StringResolver.GetString(-280893002) + Environment.NewLine;
                            }
                            else if (!int.TryParse(keyParts[2], out int position) || position <= 0)
                            {
                                serverLog = serverLog + StringResolver.GetString(-280906052) + keyParts[2] + StringResolver.GetString(-280905970) + entry.Key + StringResolver.GetString(-280905959) + document.Id + StringResolver.GetString(-280893002) + Environment.NewLine;
                            }
                            else
                            {
                                // ToString lets a stored number or a numeric string both pass. A
                                // value of 12 gives person 12, while 0 or -4 is logged as invalid.
                                string personValue = entry.Value?.ToString();

                                if (string.IsNullOrWhiteSpace(personValue))
                                {
                                    serverLog = serverLog + StringResolver.GetString(-280906036) + entry.Key + StringResolver.GetString(-280905959) + document.Id + StringResolver.GetString(-280893002) + Environment.NewLine;
                                }
                                else if (!int.TryParse(personValue, out int personId) || personId <= 0)
                                {
                                    serverLog = serverLog + StringResolver.GetString(-280906143) + personValue + StringResolver.GetString(-280905970) + entry.Key + StringResolver.GetString(-280905959) + document.Id + StringResolver.GetString(-280893002) + Environment.NewLine;
                                }
                                else if (!AccessRules.IsValidPastDate(date.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_PUBLIC_WITNESSING_RESERVATION)))
                                {
                                    // This branch is reached only when AccessRules.IsValidPastDate
                                    // returns false for the slot date plus
                                    // DATA_EXPIRY_DAYS_PUBLIC_WITNESSING_RESERVATION. Otherwise
                                    // the slot is dropped with no log line and no reservation. A
                                    // fresh local ID is given here even when the slot later turns
                                    // out to match an existing reservation.
                                    PublicWitnessingReservation reservation = new PublicWitnessingReservation
                                    {
                                        ID = appVM.NextReservationId(),
                                        Date = date,
                                        ShiftID = shiftId,
                                        PersonID = personId,
                                        Position = position
                                    };

                                    // Runs on each reservation before it joins the list, so every
                                    // copy saved below has been through it.
                                    reservation.EnsureExpiryDate();
                                    incomingReservations.Add(reservation);
                                }
                            }
                        }
                    }
                }

                // Sorting by date, shift and position keeps saves and log lines in calendar order.
                // Slots are matched by IsSameReservation, so the person is not part of the key.
                foreach (PublicWitnessingReservation incoming in incomingReservations.OrderBy(x => x.Date).ThenBy(x => x.ShiftID).ThenBy(x => x.Position))
                {
                    // Finds the local reservation holding the same slot, if there is one.
                    PublicWitnessingReservation existing = appVM.PublicWitnessingReservationsList.FirstOrDefault(x => IsSameReservation(x, incoming));

                    // A slot with no local reservation is inserted under the ID assigned while
                    // parsing.
                    if (existing == null)
                    {
                        serverLog = serverLog + StringResolver.GetString(-280907343) + incoming.Date.ToString(appVM.Settings.ShortDateFormat) + StringResolver.GetString(-280907367) + incoming.ShiftID + StringResolver.GetString(-280907285) + incoming.Position + StringResolver.GetString(-280907324) + appVM.GetPersonLabel(incoming.PersonID, NameFormat.FullName, false) + Environment.NewLine;
                        appVM.SavePublicWitnessingReservation(incoming, false, true);
                        changed = true;
                    }
                    else if (existing.PersonID != incoming.PersonID)
                    {
                        // The slot exists locally but with another person, so it is logged as a
                        // change. A slot that already holds the same person produces no log line
                        // and no save.
                        serverLog = serverLog + StringResolver.GetString(-280907305) + incoming.Date.ToString(appVM.Settings.ShortDateFormat) + StringResolver.GetString(-280907367) + incoming.ShiftID + StringResolver.GetString(-280907285) + incoming.Position + StringResolver.GetString(-280907324) + appVM.GetPersonLabel(incoming.PersonID, NameFormat.FullName, false) + Environment.NewLine;
                        // Takes the existing record's ID, so the saved reservation carries the
                        // identity of the one it replaces.
                        incoming.ID = existing.ID;
                        appVM.SavePublicWitnessingReservation(incoming, false, true);
                        changed = true;
                    }
                }

                // A local reservation is removed when a document for its date key was received and
                // no incoming slot matches it. If that date's document now holds only shift 3
                // position 1, a local shift 3 position 2 is deleted. Dates with no received
                // document are left alone. Slots that were invalid or expired never entered the
                // incoming list, so they count as absent here.
                List<PublicWitnessingReservation> removedReservations = appVM.PublicWitnessingReservationsList
                    .Where(x => receivedDocumentIds.Contains(FormatDateKey(x.Date)) && !incomingReservations.Any(y => IsSameReservation(y, x)))
                    .ToList();

                foreach (PublicWitnessingReservation removed in removedReservations)
                {
                    serverLog = serverLog + StringResolver.GetString(-280907516) + removed.Date.ToString(appVM.Settings.ShortDateFormat) + StringResolver.GetString(-280907367) + removed.ShiftID + StringResolver.GetString(-280907285) + removed.Position + StringResolver.GetString(-280907324) + appVM.GetPersonLabel(removed.PersonID, NameFormat.FullName, false) + Environment.NewLine;
                    appVM.DeleteReservation(removed.ID, true);
                    changed = true;
                }

                // When nothing changed, the watermark stays put even if newer timestamps were
                // seen, so the same documents are queried again on the next run.
                if (changed && latestTimestamp > previousTimestamp)
                    appVM.DataTimestamps.PublicWitnessingReservationsTimestamp = latestTimestamp;

                if (!string.IsNullOrWhiteSpace(serverLog))
                {
                    // The whole batch's log goes up as a single ServerLog entry.
                    await ServerLogSync.SaveAppLogs(appVM, db, new List<ServerLog> { SharingLogBuilder.CreateAppLog(appVM, DataTypes.PublicWitnessingReservation, serverLog, false, true, null) });
                }

                return (AppStatus.Connected, string.Empty);
            }
            catch (RpcException ex)
            {
                // A gRPC failure is written only to the local error log and returned. It is not
                // uploaded, unlike the general case below.
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, operationName, new Func<object>(() => new { Exception = DiagnosticLogHelper.CaptureFailure(ex) }), true);
                string rationale = StringResolver.GetString(-280907414) + ex.GetType()?.ToString() + Environment.NewLine + ex?.ToString();

                DiagnosticLogger.WriteErrorLog(rationale, null, operationName, false);
                return (AppStatus.Error, rationale);
            }
            catch (Exception e)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, operationName, new Func<object>(() => new { Exception = DiagnosticLogHelper.CaptureFailure(e) }), true);
                // Combines the UI label for this import, the major and minor program version, the
                // local time in an invariant format, and the exception type and full text.
                failureLog =
                    $"{appVM.ProgramUI.AutomaticallyImportPublicWitnessingReservations}{StringResolver.GetString(-280916585)}{ProgramConstants.MAJOR_VERSION}{StringResolver.GetString(-280913476)}{ProgramConstants.MINOR_VERSION}{StringResolver.GetString(-280916578)}{DateTime.Now.ToString(StringResolver.GetString(-280912521), CultureInfo.InvariantCulture)}{Environment.NewLine}{StringResolver.GetString(-280907586)}{e.GetType()}{Environment.NewLine}{e}";

                DiagnosticLogger.WriteErrorLog(failureLog, null, operationName, false);
                // The failure text is also uploaded. This await sits inside the catch, so an
                // exception thrown here leaves the method instead of being returned.
                await ServerLogSync.SaveAppLogs(appVM, db, new List<ServerLog> { SharingLogBuilder.CreateAppLog(appVM, DataTypes.PublicWitnessingReservation, failureLog, false, true, null) });
                return (AppStatus.Error, failureLog);
            }
        }
    }

    /// <summary>
    /// Reads one document from the congregation's sharing subcollection, named by
    /// AccessRules.GetSharingConstant. Each top-level field holds one assignment as a map. There is
    /// no watermark; an assignment is applied only when its own Timestamp is newer than the local
    /// copy's. Completed assignments also update their territory's last completed date.
    /// </summary>
    internal static async Task<(AppStatus status, string error)> ImportTerritoryAssignmentsAsync(CongregationDataViewModel appVM, FirestoreDb db)
    {
        string operationName = StringResolver.GetString(-280903836);

        using (DiagnosticLogHelper.BeginOperation(operationName, new Func<object>(() => new { Automatic = true }), null, false, false))
        {
            string serverLog = string.Empty;

            try
            {
                string congregationId = HelperMethods.FormatEncryptedCode(appVM.Congregation.ID);
                string documentName = AccessRules.GetSharingConstant(DataTypes.TerritoryAssignment);

                DocumentSnapshot congregationData = await db.Collection(StringResolver.GetString(-280918255)).Document(congregationId).Collection(StringResolver.GetString(-280919750)).Document(documentName).GetSnapshotAsync();

                // A missing document is treated as having nothing to import and reports Connected
                // without a log.
                if (congregationData == null || !congregationData.Exists)
                    return (AppStatus.Connected, string.Empty);

                Dictionary<string, object> field = congregationData.ToDictionary();
                DiagnosticLogHelper.RecordAppPayload(DiagnosticLogHelper.LogEventKind.AppReceived, DataTypes.TerritoryAssignment, field, congregationData.Id, false, null);

                if (field == null || field.Count == 0)
                    return (AppStatus.Connected, string.Empty);

                foreach (KeyValuePair<string, object> item in field)
                {
                    // A field with a blank name or a value that is not a map is logged and
                    // skipped. The log line includes the value's type name, or a fallback text
                    // when the value is null.
                    if (string.IsNullOrWhiteSpace(item.Key) || item.Value is not Dictionary<string, object> payload)
                    {
                        string key = string.IsNullOrWhiteSpace(item.Key)
                            ? StringResolver.GetString(-280903966)
                            : string.Concat(StringResolver.GetString(-280903862), item.Key, StringResolver.GetString(-280906715), item.Value?.GetType().FullName ?? StringResolver.GetString(-280906699));

                        serverLog = $"{serverLog}{key}{Environment.NewLine}";

                        continue;
                    }

                    TerritoryAssignment incoming;
                    try
                    {
                        // Serializing to JSON and back maps the Firestore map onto
                        // TerritoryAssignment by property name. A failure only skips this field;
                        // the rest of the document is still processed.
                        string jsonString = JsonConvert.SerializeObject(payload);
                        incoming = JsonConvert.DeserializeObject<TerritoryAssignment>(jsonString);
                    }
                    catch (Exception ex)
                    {
                        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, operationName, new Func<object>(() => new { Exception = DiagnosticLogHelper.CaptureFailure(ex) }), true);

                        serverLog = string.Concat(serverLog, StringResolver.GetString(-280904190), item.Key, StringResolver.GetString(-280905306), ex.GetType()?.ToString(), StringResolver.GetString(-280916254), ex.Message, Environment.NewLine);
                        continue;
                    }

                    // A null result or an ID of zero or less is logged and not applied.
                    if (incoming is null || incoming.ID <= 0)
                    {
                        string rejection = incoming is null
                            ? StringResolver.GetString(-280905262) + item.Key + StringResolver.GetString(-280893002)
                            : StringResolver.GetString(-280905304) + incoming.ID.ToString() + StringResolver.GetString(-280905217) + item.Key + StringResolver.GetString(-280893002);

                        serverLog = string.Concat(serverLog, rejection, Environment.NewLine);
                        continue;
                    }

                    // The lookup runs through RunOnUIThread, as do the updates below, so the
                    // assignments list is read and changed on the UI thread.
                    TerritoryAssignment existing = HelperMethods.RunOnUIThread<TerritoryAssignment>(() => appVM.TerritoryAssignmentsList.FirstOrDefault(x => x.ID == incoming.ID));

                    // Only strictly newer data wins. With a local Timestamp of 500, an incoming
                    // 500 is skipped silently and 501 is applied. An ID with no local copy is
                    // always applied.
                    if (existing != null && incoming.Timestamp <= existing.Timestamp)
                        continue;

                    // The change is logged before it is applied, so the log shows every assignment
                    // that passed the timestamp check.
                    serverLog = string.Concat(serverLog, StringResolver.GetString(-280916328), SharingLogBuilder.DescribeLogObject(appVM, incoming), Environment.NewLine);

                    if (incoming.DateCompleted.HasValue)
                    {
                        // Called only for completed assignments, with the field's name and the
                        // territory ID. It is awaited before the local update below runs.
                        await appVM.AppConnector.RemoveReturnedTerritoryAssignmentAppData(item.Key, incoming.TerritoryID);
                    }

                    HelperMethods.RunOnUIThread(() =>
                    {
                        // Publisher notes are copied onto the territory's NotesFromPublisher and
                        // then cleared from the assignment, so the saved assignment does not keep
                        // them. They are cleared even when the territory is not found.
                        if (incoming.NotesForTerritoryServant != string.Empty)
                        {
                            Territory territoryDataObject = appVM.TerritoriesList.FirstOrDefault(x => x.ID == incoming.TerritoryID);
                            if (territoryDataObject != null)
                                territoryDataObject.NotesFromPublisher = incoming.NotesForTerritoryServant;

                            incoming.NotesForTerritoryServant = string.Empty;
                        }

                        if (incoming.DateCompleted.HasValue)
                        {
                            Territory territory = appVM.TerritoriesList.FirstOrDefault(x => x.ID == incoming.TerritoryID);

                            // HistoricalLastCompleted only moves forward. If it is the 10th of a
                            // month, an incoming completion on the 5th leaves it unchanged, while
                            // one on the 12th replaces it.
                            if (territory is not null && (!territory.HistoricalLastCompleted.HasValue || incoming.DateCompleted.Value > territory.HistoricalLastCompleted.Value))
                                territory.HistoricalLastCompleted = incoming.DateCompleted;
                        }

                        // The expiry is set on the incoming object before UpdateAssignment stores
                        // it.
                        incoming.SetExpiryDate();
                        appVM.UpdateAssignment(incoming, false, true);
                    });
                }

                if (!string.IsNullOrWhiteSpace(serverLog))
                {
                    await ServerLogSync.SaveAppLogs(appVM, db, new List<ServerLog> { SharingLogBuilder.CreateAppLog(appVM, DataTypes.TerritoryAssignment, serverLog, false, true, null) });
                }

                return (AppStatus.Connected, string.Empty);
            }
            catch (RpcException ex)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, operationName, new Func<object>(() => new { Exception = DiagnosticLogHelper.CaptureFailure(ex) }), true);
                string rationale = StringResolver.GetString(-280905406) + ex.GetType()?.ToString() + Environment.NewLine + ex?.ToString();

                DiagnosticLogger.WriteErrorLog(rationale, null, operationName, false);
                return (AppStatus.Error, rationale);
            }
            catch (Exception e)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, operationName, new Func<object>(() => new { Exception = DiagnosticLogHelper.CaptureFailure(e) }), true);
                // Unlike the reservations import, this general failure is written to the local
                // error log only and is not uploaded.
                string rationale =
                    $"{appVM.ProgramUI.AutomaticallyImportUpdatedTerritoryAssignments}{StringResolver.GetString(-280916585)}{ProgramConstants.MAJOR_VERSION}{StringResolver.GetString(-280913476)}{ProgramConstants.MINOR_VERSION}{StringResolver.GetString(-280916578)}{DateTime.Now.ToString(StringResolver.GetString(-280912521), CultureInfo.InvariantCulture)}{Environment.NewLine}{StringResolver.GetString(-280905586)}{e.GetType()}{Environment.NewLine}{e}";

                DiagnosticLogger.WriteErrorLog(rationale, null, operationName, false);
                return (AppStatus.Error, rationale);
            }
        }
    }

    /// <summary>
    /// Reads every document in the territories subcollection on each run; there is no watermark. A
    /// document's ID is a territory ID, and each field holds a change map for an address, or for an
    /// apartment when the key contains a pipe. A change is merged into the local record only when
    /// its timestamp is newer, and every problem is logged without stopping the loop.
    /// </summary>
    internal static async Task<(AppStatus status, string error)> ImportTerritoriesAsync(CongregationDataViewModel appVM, FirestoreDb db)
    {
        string operationName = StringResolver.GetString(-280907575);

        using (DiagnosticLogHelper.BeginOperation(operationName, new Func<object>(() => new { Automatic = true }), null, false, false))
        {
            string serverLog = string.Empty;

            try
            {
                string congregationId = HelperMethods.FormatEncryptedCode(appVM.Congregation.ID);

                // The whole subcollection is fetched, so the cost grows with the number of
                // territory documents.
                QuerySnapshot snapshot = await db.Collection(StringResolver.GetString(-280918255)).Document(congregationId).Collection(StringResolver.GetString(-280916643)).GetSnapshotAsync();

                if (snapshot == null || snapshot.Documents.Count == 0)
                    return (AppStatus.Connected, string.Empty);

                foreach (DocumentSnapshot document in snapshot.Documents)
                {
                    // Documents whose ID starts with this prefix are skipped; the maintenance
                    // import builds its field prefix from the same string.
                    if (document == null || !document.Exists || document.Id.StartsWith(StringResolver.GetString(-280919788)))
                        continue;

                    // A document ID that is not an integer cannot name a territory, so the whole
                    // document is logged and skipped.
                    if (!int.TryParse(document.Id, out int territoryId))
                    {
                        serverLog = serverLog + StringResolver.GetString(-280907749) + document.Id + StringResolver.GetString(-280893002) + Environment.NewLine;
                        continue;
                    }

                    Dictionary<string, object> data = document.ToDictionary();
                    DiagnosticLogHelper.RecordAppPayload(DiagnosticLogHelper.LogEventKind.AppReceived, DataTypes.Territory, data, document.Id, false, null);

                    if (data == null || data.Count == 0)
                        continue;

                    foreach (KeyValuePair<string, object> kvp in data)
                    {
                        // One key in each document is not a change map and is passed over without
                        // a log line.
                        if (kvp.Key == StringResolver.GetString(-280913162))
                            continue;

                        if (kvp.Value is not Dictionary<string, object> payload)
                        {
                            serverLog = string.Concat(serverLog, StringResolver.GetString(-280906828), kvp.Key, StringResolver.GetString(-280906753), kvp.Value?.GetType().FullName ?? StringResolver.GetString(-280906699), Environment.NewLine);
                            continue;
                        }

                        if (!payload.TryGetValue(StringResolver.GetString(-280920001), out object timestampObj))
                        {
                            serverLog = serverLog + StringResolver.GetString(-280906801) + kvp.Key + StringResolver.GetString(-280893002) + Environment.NewLine;
                            continue;
                        }

                        // Going through ToString accepts both a stored long and a numeric string.
                        if (!long.TryParse(timestampObj?.ToString(), out long timestamp))
                        {
                            serverLog = string.Concat(serverLog, StringResolver.GetString(-280906990), kvp.Key, StringResolver.GetString(-280907103), timestampObj?.ToString() ?? StringResolver.GetString(-280906699), Environment.NewLine);
                            continue;
                        }

                        // A key of 12 addresses address 12. A key of 12|40 addresses apartment 40,
                        // and its first part is not read. A key of 1|2|3 is logged as
                        // unrecognised.
                        string[] keyParts = kvp.Key.Split('|');

                        if (keyParts.Length == 1)
                        {
                            if (!int.TryParse(keyParts[0], out int addressId))
                            {
                                serverLog = serverLog + StringResolver.GetString(-280907088) + kvp.Key + StringResolver.GetString(-280893002) + Environment.NewLine;
                                continue;
                            }

                            TerritoryAddress address = appVM.TerritoryAddressesList.FirstOrDefault(a => a.ID == addressId);

                            // A local address filed under another territory is logged and left
                            // untouched.
                            if (address != null && address.TerritoryID != territoryId)
                            {
                                serverLog = string.Concat(serverLog, StringResolver.GetString(-280907013), territoryId.ToString(), StringResolver.GetString(-280907234), addressId.ToString(), StringResolver.GetString(-280907158), address.TerritoryID.ToString(), Environment.NewLine);
                            }
                            else if (address == null)
                            {
                                // An address with no local record is logged and not created.
                                serverLog = serverLog + StringResolver.GetString(-280907191) + addressId.ToString() + Environment.NewLine;
                            }
                            else if (timestamp > address.Timestamp)
                            {
                                try
                                {
                                    // A failed merge is logged for this address alone, and the
                                    // loop goes on to the next field.
                                    TerritoryAddress mergedAddress = MergeAddress(address, payload);
                                    serverLog = serverLog + StringResolver.GetString(-280916328) + SharingLogBuilder.DescribeLogObject(appVM, mergedAddress) + Environment.NewLine;
                                    appVM.UpdateAddress(mergedAddress, false, true);
                                }
                                catch (Exception e)
                                {
                                    DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, operationName, new Func<object>(() => new { Exception = DiagnosticLogHelper.CaptureFailure(e) }), true);
                                    serverLog = string.Concat(serverLog, StringResolver.GetString(-280904293), addressId.ToString(), StringResolver.GetString(-280916088), e.GetType()?.ToString(), StringResolver.GetString(-280916254), e.Message, Environment.NewLine);
                                }
                            }
                        }
                        else if (keyParts.Length == 2)
                        {
                            // Only the second part is parsed. An apartment is found by its own ID,
                            // whatever address part comes before the pipe.
                            if (!int.TryParse(keyParts[1], out int apartmentId))
                            {
                                serverLog = serverLog + StringResolver.GetString(-280904402) + kvp.Key + StringResolver.GetString(-280893002) + Environment.NewLine;
                                continue;
                            }

                            TerritoryAddressApartment apartment = appVM.TerritoryAddressApartmentsList.FirstOrDefault(a => a.ID == apartmentId);

                            // The same territory, missing-record and newer-timestamp rules as for
                            // addresses apply here.
                            if (apartment != null && apartment.TerritoryID != territoryId)
                            {
                                serverLog = string.Concat(serverLog, StringResolver.GetString(-280904333), territoryId.ToString(), StringResolver.GetString(-280904560), apartmentId.ToString(), StringResolver.GetString(-280907158), apartment.TerritoryID.ToString(), Environment.NewLine);
                            }
                            else if (apartment == null)
                            {
                                serverLog = serverLog + StringResolver.GetString(-280904466) + apartmentId.ToString() + Environment.NewLine;
                            }
                            else if (timestamp > apartment.Timestamp)
                            {
                                try
                                {
                                    TerritoryAddressApartment mergedApartment = MergeApartment(apartment, payload);
                                    serverLog = serverLog + StringResolver.GetString(-280916328) + SharingLogBuilder.DescribeLogObject(appVM, mergedApartment) + Environment.NewLine;
                                    appVM.UpdateApartment(mergedApartment, false, true);
                                }
                                catch (Exception e)
                                {
                                    DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, operationName, new Func<object>(() => new { Exception = DiagnosticLogHelper.CaptureFailure(e) }), true);
                                    serverLog = string.Concat(serverLog, StringResolver.GetString(-280904700), apartmentId.ToString(), StringResolver.GetString(-280916088), e.GetType()?.ToString(), StringResolver.GetString(-280916254), e.Message, Environment.NewLine);
                                }
                            }
                        }
                        else
                        {
                            serverLog = serverLog + StringResolver.GetString(-280904619) + kvp.Key + StringResolver.GetString(-280893002) + Environment.NewLine;
                        }
                    }
                }

                if (!string.IsNullOrWhiteSpace(serverLog))
                {
                    // Address and apartment lines go up together in one log filed under
                    // DataTypes.TerritoryAddress.
                    var serverLogs = new List<ServerLog>() { SharingLogBuilder.CreateAppLog(appVM, DataTypes.TerritoryAddress, serverLog, false, true, null) };
                    await ServerLogSync.SaveAppLogs(appVM, db, serverLogs);
                }

                return (AppStatus.Connected, string.Empty);
            }
            catch (RpcException ex)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, operationName, new Func<object>(() => new { Exception = DiagnosticLogHelper.CaptureFailure(ex) }), true);
                string rationale = StringResolver.GetString(-280903779) + ex.GetType()?.ToString() + Environment.NewLine + ex?.ToString();

                DiagnosticLogger.WriteErrorLog(rationale, null, operationName, false);
                return (AppStatus.Error, rationale);
            }
            catch (Exception e)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, operationName, new Func<object>(() => new { Exception = DiagnosticLogHelper.CaptureFailure(e) }), true);
                string rationale =
                    $"{appVM.ProgramUI.AutomaticallyImportUpdatedTerritoryAddresses}{StringResolver.GetString(-280916585)}{ProgramConstants.MAJOR_VERSION}{StringResolver.GetString(-280913476)}{ProgramConstants.MINOR_VERSION}{StringResolver.GetString(-280916578)}{DateTime.Now.ToString(StringResolver.GetString(-280912521), CultureInfo.InvariantCulture)}{Environment.NewLine}{StringResolver.GetString(-280903713)}{e.GetType()}{Environment.NewLine}{e}";

                DiagnosticLogger.WriteErrorLog(rationale, null, operationName, false);
                return (AppStatus.Error, rationale);
            }
        }
    }

    /// <summary>
    /// Reads one sharing document whose fields carry completed maintenance tasks. A field key is a
    /// fixed prefix followed by the task ID, and its value is the completion date. Every field
    /// handed to CompleteMaintenanceTask is deleted from the server document afterwards, whether or
    /// not it was accepted. Null or blank values are recorded and left on the server.
    /// </summary>
    public static async Task<(AppStatus status, string error)> ImportMaintenanceTasksAsync(CongregationDataViewModel appVM, FirestoreDb db)
    {
        string operationName = StringResolver.GetString(-280917436);

        using (DiagnosticLogHelper.BeginOperation(operationName, new Func<object>(() => new { Automatic = true }), null, false, false))
        {
            try
            {
                DocumentReference maintenanceTaskCompleted = db.Collection(StringResolver.GetString(-280918255)).Document(HelperMethods.FormatEncryptedCode(appVM.Congregation.ID)).Collection(StringResolver.GetString(-280919750)).Document(StringResolver.GetString(-280891624));

                DocumentSnapshot maintenanceTaskCompletedList = await maintenanceTaskCompleted.GetSnapshotAsync();

                // A missing document means no completions are waiting, so the method reports
                // Connected.
                if (!maintenanceTaskCompletedList.Exists)
                    return (AppStatus.Connected, string.Empty);

                // The prefix is the report label for a completed maintenance task followed by a
                // fixed string. A key made of that prefix plus 17 gives the ID text 17.
                string contents = DataExportHelper.GetReportLabel(DataChangeTypes.MaintenanceTaskCompleted, false) + StringResolver.GetString(-280919788);

                Dictionary<string, object> keyValuePairs = maintenanceTaskCompletedList.ToDictionary();

                Dictionary<string, object> deleteKeys = new Dictionary<string, object>();

                List<ServerLog> serverLogs = new List<ServerLog>();

                foreach (KeyValuePair<string, object> kvp in keyValuePairs)
                {
                    if (kvp.Key.StartsWith(contents, StringComparison.Ordinal))
                    {
                        // Only the text after the prefix is passed on; CompleteMaintenanceTask
                        // parses it as the ID.
                        string id = kvp.Key.Substring(contents.Length);
                        var firestoreValue = kvp.Value;
                        DiagnosticLogHelper.RecordAppPayload(DiagnosticLogHelper.LogEventKind.AppReceived, DataTypes.MaintenanceTask, firestoreValue, id, false, null);

                        // A null value is recorded with a reason and left on the server, because
                        // it never reaches the delete list.
                        if (firestoreValue == null)
                        {
                            DiagnosticLogHelper.RecordAppPayload(DiagnosticLogHelper.LogEventKind.AppImported, DataTypes.MaintenanceTask, new { Reason = StringResolver.GetString(-280906319) }, id, false, null);
                            continue;
                        }

                        // A string value is used as it is; any other value is turned into JSON
                        // text first. Such text must still match the exact date format in
                        // CompleteMaintenanceTask, or that method logs it as invalid.
                        string jsonText = firestoreValue as string ?? JsonConvert.SerializeObject(firestoreValue);

                        if (string.IsNullOrWhiteSpace(jsonText))
                        {
                            DiagnosticLogHelper.RecordAppPayload(DiagnosticLogHelper.LogEventKind.AppImported, DataTypes.MaintenanceTask, new { Reason = StringResolver.GetString(-280906350) }, id, false, null);
                            continue;
                        }

                        // maintenance task id --> date completed
                        string serverLog = CompleteMaintenanceTask(appVM, id, jsonText);
                        // Each completion gets its own ServerLog entry, unlike the single batched
                        // log of the other imports.
                        serverLogs.Add(SharingLogBuilder.CreateAppLog(appVM, DataTypes.MaintenanceTask, serverLog, false, true, null));
                        // FieldValue.Delete is Firestore's sentinel for removing a field; the
                        // sentinels are applied together in one update below.
                        deleteKeys[kvp.Key] = FieldValue.Delete;
                    }
                }

                if (deleteKeys.Count > 0)
                {
                    // The deletes run after the local dates were added. If this call throws, the
                    // fields stay on the server and the next run reads them again.
                    await maintenanceTaskCompleted.UpdateAsync(deleteKeys);
                }

                if (serverLogs.Count > 0)
                {
                    await ServerLogSync.SaveAppLogs(appVM, db, serverLogs);
                }

                return (AppStatus.Connected, string.Empty);
            }
            catch (RpcException ex)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, operationName, new Func<object>(() => new { Exception = DiagnosticLogHelper.CaptureFailure(ex) }), true);
                string rationale = StringResolver.GetString(-280906242) + ex.GetType()?.ToString() + Environment.NewLine + ex?.ToString();

                DiagnosticLogger.WriteErrorLog(rationale, null, operationName, false);
                return (AppStatus.Error, rationale);
            }
            catch (Exception e)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, operationName, new Func<object>(() => new { Exception = DiagnosticLogHelper.CaptureFailure(e) }), true);
                string rationale =
                    $"{appVM.ProgramUI.MaintenanceTasks}{StringResolver.GetString(-280916585)}{ProgramConstants.MAJOR_VERSION}{StringResolver.GetString(-280913476)}{ProgramConstants.MINOR_VERSION}{StringResolver.GetString(-280916578)}{DateTime.Now.ToString(StringResolver.GetString(-280912521), CultureInfo.InvariantCulture)}{Environment.NewLine}{StringResolver.GetString(-280906495)}{e.GetType()}{Environment.NewLine}{e}";

                DiagnosticLogger.WriteErrorLog(rationale, null, operationName, false);
                return (AppStatus.Error, rationale);
            }
        }
    }

    /// <summary>
    /// Applies one completion to a local task and always returns a log line: a rejection text, a
    /// not-found text, or the task's description. The ID and date parse independently, and either
    /// failure rejects the pair.
    /// </summary>
    public static string CompleteMaintenanceTask(CongregationDataViewModel appVM, string maintenanceTaskIdAsString, string dateCompletedForMaintenanceTaskUtc)
    {
        // A failed parse leaves result at 0. Only a value of exactly zero is rejected, so a
        // negative ID goes on to the lookup.
        int.TryParse(maintenanceTaskIdAsString, out int result);
        // Uses the same exact format as the date part of reservation slot keys, under the
        // invariant culture.
        bool success = DateTime.TryParseExact(dateCompletedForMaintenanceTaskUtc, StringResolver.GetString(-280912567), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime parsedDate);

        if (result == 0 || !success)
        {
            DiagnosticLogHelper.RecordAppPayload(DiagnosticLogHelper.LogEventKind.AppImported, DataTypes.MaintenanceTask, new { Reason = StringResolver.GetString(-280904839), DateCompleted = dateCompletedForMaintenanceTaskUtc }, maintenanceTaskIdAsString, false, null);
            return StringResolver.GetString(-280905035) + maintenanceTaskIdAsString + StringResolver.GetString(-280905069) + dateCompletedForMaintenanceTaskUtc;
        }

        // The first local task with this ID is used.
        MaintenanceTask maintenanceTask = appVM.MaintenanceTasksList.FirstOrDefault(x => x.ID == result);

        if (maintenanceTask is null)
        {
            DiagnosticLogHelper.RecordAppPayload(DiagnosticLogHelper.LogEventKind.AppImported, DataTypes.MaintenanceTask, new { Reason = StringResolver.GetString(-280904992), ParsedDate = parsedDate }, maintenanceTaskIdAsString, false, null);
            return StringResolver.GetString(-280905004) + maintenanceTaskIdAsString;
        }

        // The count before AddDate is compared afterwards, and the diagnostic payload records one
        // of two texts depending on whether the list grew.
        int count = maintenanceTask.DatesCompleted.Count;
        maintenanceTask.AddDate(parsedDate);

        DiagnosticLogHelper.RecordAppPayload(DiagnosticLogHelper.LogEventKind.AppImported, DataTypes.MaintenanceTask, new { maintenanceTaskIdAsString = result, TaskDisplayName = maintenanceTask.Name, ParsedDate = parsedDate, exprIsTrue = maintenanceTask.DatesCompleted.Count > count ? StringResolver.GetString(-280905101) : StringResolver.GetString(-280905215) }, maintenanceTaskIdAsString, false, null);

        return SharingLogBuilder.DescribeLogObject(appVM, maintenanceTask);
    }

    /// <summary>
    /// Serializes the local address to a dictionary, overwrites it key by key with the server's
    /// changes, and deserializes the result. With a local Status 0 and Notes "a", and changes
    /// holding only Status 1, the result has Status 1 and Notes "a". Keys are compared under the
    /// address's JSON property names. A null result throws, and ImportTerritoriesAsync catches that
    /// per address.
    /// </summary>
    private static TerritoryAddress MergeAddress(TerritoryAddress local, Dictionary<string, object> changes)
    {
        Dictionary<string, object> values = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(local)) ?? new Dictionary<string, object>();

        foreach (KeyValuePair<string, object> change in changes)
        {
            values[change.Key] = change.Value;
        }

        TerritoryAddress merged = JsonConvert.DeserializeObject<TerritoryAddress>(JsonConvert.SerializeObject(values));

        if (merged == null)
            throw new Exception(StringResolver.GetString(-280905130));

        // DateLastHome is set from Date1 only when the change map lacks one key, holds two others,
        // and the merged address has Status 1 with a Date1. It must also have just reached Status
        // 1 or have a new Date1. A Date1 of some day at 18:30 gives DateLastHome as that day at
        // midnight.
        if (!changes.ContainsKey(StringResolver.GetString(-280910440)) && changes.ContainsKey(StringResolver.GetString(-280918255)) && changes.ContainsKey(StringResolver.GetString(-280910368)) && merged.Status == 1 && merged.Date1.HasValue)
        {
            if (local.Status != 1 || merged.Date1 != local.Date1)
                merged.DateLastHome = merged.Date1.Value.Date;
        }

        return merged;
    }

    /// <summary>
    /// Works like MergeAddress for apartments: the local record goes to a dictionary, is overlaid
    /// with the server's changes, and is deserialized again.
    /// </summary>
    private static TerritoryAddressApartment MergeApartment(TerritoryAddressApartment local, Dictionary<string, object> changes)
    {
        Dictionary<string, object> values = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(local)) ?? new Dictionary<string, object>();

        foreach (KeyValuePair<string, object> change in changes)
        {
            values[change.Key] = change.Value;
        }

        TerritoryAddressApartment merged = JsonConvert.DeserializeObject<TerritoryAddressApartment>(JsonConvert.SerializeObject(values));

        if (merged == null)
            throw new Exception(StringResolver.GetString(-280910360));

        // Follows the same DateLastHome rule as MergeAddress, with this type's own key names in
        // the check.
        if (!changes.ContainsKey(StringResolver.GetString(-280910587)) && changes.ContainsKey(StringResolver.GetString(-280918255)) && changes.ContainsKey(StringResolver.GetString(-280915607)) && merged.Status == 1 && merged.Date1.HasValue)
        {
            if (local.Status != 1 || merged.Date1 != local.Date1)
                merged.DateLastHome = merged.Date1.Value.Date;
        }

        return merged;
    }

    /// <summary>
    /// When fullSync is true, every device document is read, the local device list is replaced, and
    /// each person's device count is recomputed. Otherwise only documents stamped after the
    /// watermark are read, and each accepted device goes to PrepareDevice. The finally block
    /// uploads the log in the background, so the method returns without waiting for that upload.
    /// </summary>
    public static async Task<(AppStatus status, string error)> ImportDevicesAsync(CongregationDataViewModel appVM, FirestoreDb db, bool fullSync)
    {
        using (DiagnosticLogHelper.BeginOperation(null, null, null, false, true))
        {
            string serverLog = string.Empty;

            try
            {
                try
                {
                    // A full sync starts from 0, so the watermark ends up at the highest timestamp
                    // among all device documents.
                    long previousTimestamp = fullSync ? 0L : appVM.DataTimestamps.DevicesTimestamp;
                    List<Device> devices = new List<Device>();
                    // Keyed by the person value parsed from each document; people are matched to
                    // these keys only in the UI update below.
                    Dictionary<int, int> deviceCounts = new Dictionary<int, int>();

                    // With no database the error is returned here. The finally block then skips
                    // the upload because it also checks db.
                    if (db == null)
                    {
                        string message = StringResolver.GetString(-280905519);
                        serverLog = message;
                        await Task.Run(() => DiagnosticLogger.WriteErrorLog(message, null, StringResolver.GetString(-280917476), true));
                        return (AppStatus.Error, message);
                    }

                    // An empty name results when no server matches the selected ID. ParseDevice
                    // then accepts only devices whose project ID is also empty.
                    ServerEnvironment server = appVM.AppServers.FirstOrDefault(x => x.ID == appVM.Settings.AppServerID);
                    string serverName = server?.ServerName ?? string.Empty;

                    CollectionReference devicesCollection = db.Collection(NWS_Desktop.FirestoreDatabaseVariables.CollectionRoot).Document(HelperMethods.FormatEncryptedCode(appVM.Congregation.ID)).Collection(NWS_Desktop.FirestoreDatabaseVariables.Collection_Devices);

                    QuerySnapshot snapshot;
                    if (fullSync)
                        snapshot = await devicesCollection.GetSnapshotAsync();
                    else
                        snapshot = await devicesCollection.WhereGreaterThan(StringResolver.GetString(-280905702), previousTimestamp).GetSnapshotAsync();

                    // As in the reservations import, the highest timestamp seen is tracked, and a
                    // value that fails to parse counts as 0.
                    long latestTimestamp = previousTimestamp;

                    if (snapshot != null && snapshot.Documents != null && snapshot.Documents.Count > 0)
                    {
                        foreach (DocumentSnapshot document in snapshot.Documents)
                        {
                            if (document == null || !document.Exists)
                                continue;

                            Dictionary<string, object> data = document.ToDictionary();

                            if (data == null || data.Count == 0)
                                continue;

                            if (data.TryGetValue(StringResolver.GetString(-280905702), out object timestampValue))
                            {
                                long timestamp = 0L;

                                if (timestampValue is long longValue)
                                    timestamp = longValue;
                                else if (timestampValue is int intValue)
                                    timestamp = intValue;
                                else if (!long.TryParse(timestampValue?.ToString(), out timestamp))
                                    serverLog = serverLog + StringResolver.GetString(-280905630) + document.Id + StringResolver.GetString(-280906715) + (timestampValue?.GetType().FullName ?? StringResolver.GetString(-280906699)) + StringResolver.GetString(-280906690) + (timestampValue?.ToString() ?? StringResolver.GetString(-280906699)) + Environment.NewLine;

                                if (timestamp > latestTimestamp)
                                    latestTimestamp = timestamp;
                            }
                            else
                            {
                                serverLog = serverLog + StringResolver.GetString(-280904780) + document.Id + StringResolver.GetString(-280893002) + Environment.NewLine;
                            }

                            (string deviceLog, Device device) = await Task.Run(() => ParseDevice(appVM, document.Id, data, serverName));

                            // ParseDevice returns neither a log nor a device for an expired
                            // device, so it is skipped and not counted.
                            if (device == null && string.IsNullOrWhiteSpace(deviceLog))
                                continue;

                            // Counting happens before the device is checked. A device rejected
                            // with a log line still adds to its person's count in a full sync.
                            if (fullSync && data.TryGetValue(StringResolver.GetString(-280917999), out object personValue))
                            {
                                if (int.TryParse(personValue?.ToString(), out int personId))
                                    deviceCounts[personId] = deviceCounts.TryGetValue(personId, out int count) ? count + 1 : 1;
                            }

                            // Only rejection text is kept. When a device is accepted, the text
                            // ParseDevice wrote for it is not appended.
                            if (device == null && !string.IsNullOrWhiteSpace(deviceLog))
                                serverLog = serverLog + deviceLog + Environment.NewLine;

                            if (device != null)
                            {
                                // A full sync gathers devices for one replacement; an incremental
                                // run hands each device over one at a time.
                                if (fullSync)
                                    devices.Add(device);
                                else
                                    appVM.PrepareDevice(device);
                            }
                        }
                    }

                    if (fullSync)
                    {
                        // The device list and the counts are changed through the dispatcher, on
                        // the UI thread. Distinct stops a person found in both lists from being
                        // set twice. A person with no matching keys gets 0, and one matching keys
                        // 5 and 12 gets the sum of both counts.
                        await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            appVM.ReplaceDevices(devices);

                            foreach (Person person in appVM.Persons.Concat(appVM.PersonsListAppWithCO).Distinct())
                            {
                                person.AppDeviceCount = deviceCounts.Where(x => person.MatchesPersonIDOrID(x.Key)).Sum(x => x.Value);
                            }
                        });
                    }

                    // A full sync always stores the result, even 0 when no document has a
                    // timestamp. An incremental run stores only a higher value.
                    if (fullSync || latestTimestamp > previousTimestamp)
                        appVM.DataTimestamps.DevicesTimestamp = latestTimestamp;

                    return (AppStatus.Connected, string.Empty);
                }
                catch (RpcException ex)
                {
                    string rationale = StringResolver.GetString(-280904706) + ex.GetType()?.ToString() + Environment.NewLine + ex?.ToString();
                    // Replacing serverLog means only the error text is uploaded, and any lines
                    // gathered before the failure are dropped.
                    serverLog = rationale;

                    await Task.Run(() => DiagnosticLogger.WriteErrorLog(rationale, null, StringResolver.GetString(-280917476), true));
                    return (AppStatus.Error, rationale);
                }
                catch (Exception e)
                {
                    string rationale =
                        $"{appVM.ProgramUI.ReceiveUpdatedDevices}{StringResolver.GetString(-280916585)}{ProgramConstants.MAJOR_VERSION}{StringResolver.GetString(-280913476)}{ProgramConstants.MINOR_VERSION}{StringResolver.GetString(-280916578)}{DateTime.Now.ToString(StringResolver.GetString(-280912521), CultureInfo.InvariantCulture)}{Environment.NewLine}{StringResolver.GetString(-280904900)}{e.GetType()}{Environment.NewLine}{e}";
                    serverLog = rationale;

                    await Task.Run(() => DiagnosticLogger.WriteErrorLog(rationale, null, StringResolver.GetString(-280917476), true));
                    return (AppStatus.Error, rationale);
                }
            }
            finally
            {
                // Runs after every return above, including the error paths.
                if (!string.IsNullOrWhiteSpace(serverLog) && db != null)
                {
                    // The text is copied before the closure captures it, so the background task
                    // reads a fixed value.
                    string text = serverLog;

                    // The task is discarded and not awaited. The import's result does not depend
                    // on the upload, and an upload failure is written only to the local error log.
                    _ = Task.Run(async () =>
                    {
                        try
                        {
                            using (DiagnosticLogHelper.BeginOperation(null, null, null, false, true))
                            {
                                // The device log is filed under DataTypes.Person in the Persons
                                // log group.
                                await ServerLogSync.SaveAppLogs(appVM, db, new List<ServerLog> { SharingLogBuilder.CreateAppLog(appVM, DataTypes.Person, text, false, false, AppLogDataGroups.Persons) });
                            }
                        }
                        catch (Exception ex)
                        {
                            DiagnosticLogger.WriteErrorLog(StringResolver.GetString(-280913312) + ex?.ToString(), null, StringResolver.GetString(-280917476), true);
                        }
                    });
                }
            }
        }
    }

    /// <summary>
    /// Turns one device document into a log line and, when every check passes, a Device. An expired
    /// device yields an empty log and no device, which the caller skips. The checks run in order:
    /// expiry, person value, presence of the encrypted field, decryption, known person, required
    /// fields, then project ID. The first failure returns its own log line.
    /// </summary>
    private static (string, Device) ParseDevice(CongregationDataViewModel appVM, string documentId, Dictionary<string, object> data, string serverName)
    {
        Device device = null;
        string log = string.Empty;

        try
        {
            int personId = 0;
            string name = string.Empty;
            string token = string.Empty;
            string uid = string.Empty;
            string version = string.Empty;
            string projectId = string.Empty;
            bool notificationsInformationBoard = false;
            bool notificationsAssignments = false;
            DateTime? expiryDate = null;

            // The expiry must be a Firestore Timestamp; any other type is logged. An expiry at or
            // before the current UTC time ends parsing with nothing to report.
            if (data.TryGetValue(StringResolver.GetString(-280918197), out object expiryValue) && expiryValue != null)
            {
                if (!(expiryValue is Timestamp expiryTimestamp))
                    return (StringResolver.GetString(-280910579) + documentId + StringResolver.GetString(-280910476) + expiryValue.GetType().FullName + StringResolver.GetString(-280910506), null);

                expiryDate = expiryTimestamp.ToDateTime();

                if (expiryDate.Value <= DateTime.UtcNow)
                    return (string.Empty, null);
            }

            // Integer, long and double values are cast, so 12.9 becomes 12; other values are
            // parsed as text. An unparseable value leaves 0, which the person check below rejects.
            if (data.ContainsKey(StringResolver.GetString(-280917999)))
            {
                object personValue = data[StringResolver.GetString(-280917999)];

                if (personValue is int intValue)
                    personId = intValue;
                else if (personValue is long longValue)
                    personId = (int)longValue;
                else if (personValue is double doubleValue)
                    personId = (int)doubleValue;
                else
                    int.TryParse(personValue?.ToString() ?? string.Empty, out personId);
            }

            // Without the encrypted field there are no details to read, so the document is logged
            // with its ID and person.
            if (!data.ContainsKey(StringResolver.GetString(-280910660)))
                return (string.Format(StringResolver.GetString(-280910774), documentId, personId), null);

            try
            {
                // The details are decrypted with the congregation's app data key. A failed result
                // is reported through IsSuccess and GetError rather than thrown.
                EncryptionHelper.CryptoResult decrypted = EncryptionHelper.DecryptArgon2idAES256_Auto((string)data[StringResolver.GetString(-280910660)], appVM.AppCongregationDataKey, StringResolver.GetString(-280910716));

                if (!decrypted.IsSuccess())
                {
                    log = log + string.Format(StringResolver.GetString(-280910697), documentId, personId) + appVM.ProgramUI.DataCouldNotBeDecrypted + StringResolver.GetString(-280916254) + decrypted.GetError();
                    return (log, device);
                }

                // The details are the device's record under the names the Device model gives its fields; a wrong type
                // throws, and the catch below turns that into a log line. A missing token, user ID or version is
                // logged below; a missing project ID becomes an empty string.
                Device details = JsonConvert.DeserializeObject<Device>(decrypted.Value);
                name = details.Name;
                token = details.Token;
                uid = details.Uid;
                version = details.Version;
                projectId = details.FirebaseProjectId ?? string.Empty;
                notificationsInformationBoard = details.NotificationsInformationBoardAndEvents;
                notificationsAssignments = details.NotificationsAssignmentsAndDuties;
            }
            catch (Exception ex)
            {
                // Any exception from decryption or deserialization is logged together with its
                // full text.
                log = log + string.Format(StringResolver.GetString(-280910835), documentId, personId) + Environment.NewLine + StringResolver.GetString(-280910784) + appVM.ProgramUI.Error + StringResolver.GetString(-280916254) + ex.ToString();
                return (log, device);
            }

            // Rejects person 0 and any ID that matches no known person. The circuit overseer
            // constant is the one ID accepted without a match.
            if (personId == 0 || (!appVM.Persons.Any(x => x.MatchesPersonIDOrID(personId)) && personId != ProgramConstants.PERSON_ID_CIRCUIT_OVERSEER))
            {
                log += string.Format(StringResolver.GetString(-280909835), documentId, personId);
            }
            else if (token == string.Empty || uid == string.Empty || version == string.Empty)
            {
                // Only the names of empty fields go into the list, and the nulls are filtered out
                // before joining.
                string[] missingFields =
                {
                    token == string.Empty ? StringResolver.GetString(-280905702) : null,
                    uid == string.Empty ? StringResolver.GetString(-280910628) : null,
                    version == string.Empty ? StringResolver.GetString(-280910810) : null
                };

                log = log + string.Format(StringResolver.GetString(-280910050), documentId, personId) + string.Join(StringResolver.GetString(-280914452), missingFields.Where(x => x != null));
            }
            else if (projectId != serverName)
            {
                // The device must belong to the same Firebase project as the selected server. With
                // no server found, the name is empty, so only devices with no project ID pass.
                log += string.Format(StringResolver.GetString(-280910155), documentId, personId, serverName, projectId);
            }
            else
            {
                log = log + StringResolver.GetString(-280910284) + appVM.GetPersonLabel(personId, NameFormat.FullName, false) + StringResolver.GetString(-280910331) + name + StringResolver.GetString(-280910316) + documentId;

                device = new Device
                {
                    PersonID = personId,
                    Name = !string.IsNullOrWhiteSpace(name) ? name : documentId,
                    Token = token,
                    Uid = uid,
                    Version = version,
                    ExpiryDate = expiryDate?.ToLocalTime(),
                    NotificationsInformationBoardAndEvents = notificationsInformationBoard,
                    NotificationsAssignmentsAndDuties = notificationsAssignments,
                    FirebaseProjectId = projectId
                };
            }

            return (log, device);
        }
        catch (Exception ex)
        {
            // Catches anything the earlier steps did not handle and logs it against the document
            // ID.
            log = log + StringResolver.GetString(-280910579) + documentId + StringResolver.GetString(-280892894) + Environment.NewLine + StringResolver.GetString(-280910784) + appVM.ProgramUI.Error + StringResolver.GetString(-280916254) + ex.ToString();
            return (log, device);
        }
    }

    /// <summary>
    /// Formats a date with the invariant culture into the key the reservations import compares
    /// against received document IDs.
    /// </summary>
    internal static string FormatDateKey(DateTime date)
    {
        return date.ToString(StringResolver.GetString(-280910309), CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Two reservations hold the same slot when their shift, calendar day and position match. The
    /// person, the ID and the time of day are ignored.
    /// </summary>
    internal static bool IsSameReservation(PublicWitnessingReservation first, PublicWitnessingReservation second)
    {
        return first.ShiftID == second.ShiftID && first.Date.Date == second.Date.Date && first.Position == second.Position;
    }
}
