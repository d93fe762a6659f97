/*
 * Publishes app sign-in data for a congregation's persons to Firestore and removes the data of
 * persons whose access is being withdrawn, reporting progress through the AppStatus properties.
 * Under the congregation's document, the Persons collection holds one document per person plus a
 * shared "Person" document whose fields are keyed by person id, and the AppData collection holds
 * documents linked to a person by a PersonID field. The steps run in a fixed order: per-person
 * deletions and marker fields, hashed writes for changed persons, removal of server user accounts
 * through DeleteUsersAsync, removal of the marker fields, then AppData cleanup. Writes go through
 * batches committed every 400 operations, and only after all of this are logs saved, the
 * SendToAppAuthentication flags cleared and person data saved locally.
 */
using Google.Cloud.Firestore;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;

namespace NWS_Desktop.DataConnection
{
    public partial class AppConnector : MicroMvvm.ObservableObject
    {
        #region "Structures/Classes"



        #endregion

        /// <summary>
        /// Returns true only when every step completes; a missing db handle, a failed user deletion
        /// or any exception gives false. Ids in changedPersonIds get fresh credentials, ids are
        /// cleared out, verificationStates supplies extra document ids to delete, and appLogs is
        /// passed on to ServerLogSync.SaveAppLogs.
        /// </summary>
        public async Task<bool> UpdatePersonAuthentication(List<int> changedPersonIds, List<int> ids, List<ServerLog> appLogs = null, List<PersonVerificationState> verificationStates = null)
        {
            // The ids to clear are the given ids plus the LegacyPersonID of every local person
            // with no PIN and a blank first name. For example, ids [3,5] and such persons with
            // legacy ids 5 and 9 give [3,5,9].
            List<int> updatedPersonIds = ids
                .Concat(congregationData.Persons
                    .Where(a => a.AppPIN == 0
                        && string.IsNullOrWhiteSpace(a.FirstName))
                    .Select(a => a.LegacyPersonID))
                .Distinct()
                .ToList();

            try
            {
                // With no database handle nothing is written, and the method goes to the error
                // branch.
                if (this.db is not null)
                {
                    AppStatus = AppStatus.Connecting;
                    AppStatusTextMain = congregationData.ProgramUI.SendingAppData;
                    AppStatusTextSecondary = congregationData.ProgramUI.PersonAuthentication;

                    var AppData = this.db.StartBatch();
                    // The congregation's document id is the form returned by FormatEncryptedCode,
                    // so every path below is scoped to that congregation.
                    var strCong = HelperMethods.FormatEncryptedCode(congregationData.Congregation.ID);
                    CollectionReference refTerritoriesApp = this.db.Collection(FirestoreDatabaseVariables.CollectionRoot).Document(strCong).Collection("Persons");
                    DocumentReference refDoc = refTerritoriesApp.Document("Person");
                    DocumentSnapshot snapshot = await refDoc.GetSnapshotAsync();

                    int iCounter = 0;

                    // Firestore's Update fails on a document that does not exist, so the shared
                    // document is first created empty. This write counts toward the batch total.
                    if (!snapshot.Exists)
                    {
                        AppData.Set(refDoc, new Dictionary<string, object>());
                        iCounter++;
                    }

                    // Each cleared id yields three server user keys; congregation 12 and person 7
                    // give 12_7, 12_7_2 and 12_7_3. These keys are deleted only after the
                    // Firestore batches below are committed.
                    List<string> userKeys = updatedPersonIds
                        .SelectMany(personId => new[] { congregationData.Congregation.ID + "_" + personId, congregationData.Congregation.ID + "_" + personId + "_2", congregationData.Congregation.ID + "_" + personId + "_3" })
                        .Distinct()
                        .ToList();

                    if (verificationStates != null)
                    {
                        // Authentication documents listed by the verification states are deleted
                        // unless their id is one of the ids being cleared, since the next loop
                        // deletes those anyway.
                        var documentIdsToDelete = verificationStates
                            .SelectMany(a => a.AuthenticationDocumentIDs)
                            .Except(updatedPersonIds.Select(a => a.ToString()))
                            .Distinct();

                        foreach (string documentId in documentIdsToDelete)
                        {
                            AppData.Delete(refTerritoriesApp.Document(documentId));

                            // Batches are committed at 400 operations, which stays below
                            // Firestore's limit of 500 writes per batch. A new batch is then
                            // started for the rest.
                            if (++iCounter >= 400)
                            {
                                await AppData.CommitAsync();
                                AppData = this.db.StartBatch();
                                iCounter = 0;
                            }
                        }
                    }

                    // For each cleared id, the person document is deleted and a PersonID field is
                    // set on the shared document. That field is removed again only after
                    // DeleteUsersAsync succeeds.
                    foreach (var personId in updatedPersonIds)
                    {
                        DocumentReference refPatron = refTerritoriesApp.Document(personId.ToString());
                        AppData.Delete(refPatron);
                        AppData.Update(refDoc, new Dictionary<string, object>
                        {
                            { $"PersonID{personId}", personId }
                        });

                        // Each id adds two writes, so with the empty-document write counted, 1 +
                        // 2×200 = 401 triggers a commit after the 200th id.
                        iCounter += 2;

                        if (iCounter >= 400)
                        {
                            await AppData.CommitAsync();
                            AppData = this.db.StartBatch();
                            iCounter = 0;
                        }
                    }

                    // Update the Changed
                    foreach (var personId in changedPersonIds)
                    {
                        DocumentReference refPerson = refTerritoriesApp.Document(Convert.ToString(personId));

                        // The lookup matches either id form through MatchesPersonIDOrID, but the
                        // document and field names below use the id as it was passed in.
                        Person? person = congregationData.PersonsListApp
                            .FirstOrDefault(a => a.MatchesPersonIDOrID(personId));

                        // Persons without a positive PIN or a first name get no credentials
                        // written.
                        if (person is null || person.AppPIN <= 0 || string.IsNullOrWhiteSpace(person.FirstName))
                            continue;

                        dynamic personData = new ExpandoObject();
                        personData.PersonID = person.ID;
                        personData.ID = person.LegacyPersonID;
                        // Only SHA-256 hex digests of the PIN and of the normalized first name are
                        // stored, not the plain values.
                        personData.PIN = EncryptionHelper.Sha256Hex(person.AppPIN.ToString());
                        personData.FirstName = EncryptionHelper.NormalizedSha256Hex(person.FirstName);

                        AppData.Set(refPerson, personData);

                        // The same values are mirrored into the shared document under field names
                        // suffixed with the id. If the id is also being cleared, its PersonID
                        // field is deleted later, while ID, PIN and FirstName stay.
                        AppData.Update(refDoc, new Dictionary<string, object>
                        {
                            { Convert.ToString($"PersonID{personId}"), personData.PersonID },
                            { $"ID{personId}", personData.ID },
                            { $"PIN{personId}", personData.PIN },
                            { $"FirstName{personId}", personData.FirstName }
                        });

                        iCounter += 2;

                        if (iCounter >= 400)
                        {
                            await AppData.CommitAsync();
                            AppData = this.db.StartBatch();
                            iCounter = 0;
                        }
                    }

                    // Commits whatever is left below the threshold, and an empty batch is not
                    // committed.
                    if (iCounter > 0)
                        await AppData.CommitAsync();

                    // All Firestore writes above are already committed by now. If the server
                    // deletion fails, the method returns false without clearing the
                    // SendToAppAuthentication flags or saving.
                    if (userKeys.Count > 0)
                    {
                        var deleted = await this.DeleteUsersAsync(congregationData.Settings.AppServerID, userKeys);
                        if (!deleted)
                            return false;
                    }

                    AppStatus = AppStatus.Connecting;

                    // A separate batch removes the PersonID marker fields of the cleared ids. They
                    // stay on the shared document from the earlier commits until this one, which
                    // spans the DeleteUsersAsync call.
                    var AppDataDeleted = this.db.StartBatch();
                    int count = 0;
                    foreach (var personId in updatedPersonIds)
                    {
                        AppDataDeleted.Update(refDoc, new Dictionary<string, object>
                        {
                            { $"PersonID{personId}", FieldValue.Delete }
                        });

                        if (++count == 400)
                        {
                            await AppDataDeleted.CommitAsync();
                            AppDataDeleted = this.db.StartBatch();
                            count = 0;
                        }
                    }

                    if (count > 0)
                        await AppDataDeleted.CommitAsync();


                    // READ AND CLEANUP FIREBASE DATA
                    var allLocalPersonIds = congregationData.Persons
                        .Where(p => p.ID > 0 || p.LegacyPersonID > 0)
                        .ToList();

                    // AppData is searched for every cleared id and for the legacy id of every
                    // local person, not only the changed ones.
                    var allLegacyPersonIDsFromFirebase = updatedPersonIds
                        .Concat(allLocalPersonIds.Where(p => p.LegacyPersonID > 0).Select(a => a.LegacyPersonID))
                        .Distinct()
                        .ToList();

                    CollectionReference refAppData = db.Collection(FirestoreDatabaseVariables.CollectionRoot).Document(strCong).Collection("AppData");
                    WriteBatch appDataBatch = db.StartBatch();
                    int commitCounter = 0;
                    // processedDocs prevents a document from being queued for deletion twice when
                    // it is listed in a verification state and is also found by a query.
                    HashSet<string> processedDocs = new();

                    if (verificationStates != null)
                    {
                        // Cleanup
                        foreach (var documentId in verificationStates.SelectMany(a => a.DeviceDocumentIDs).Distinct())
                        {
                            appDataBatch.Delete(refAppData.Document(documentId));
                            processedDocs.Add(documentId);

                            if (++commitCounter == 400)
                            {
                                await appDataBatch.CommitAsync();
                                appDataBatch = this.db.StartBatch();
                                commitCounter = 0;
                            }
                        }
                    }

                    // Query the Cloud data results
                    foreach (var personId in allLegacyPersonIDsFromFirebase)
                    {
                        // One query runs per person id, each awaited in turn, so the time grows
                        // with the number of persons. Matches are deleted in the same
                        // 400-operation batches.
                        var personIDQuery = await refAppData.WhereEqualTo("PersonID", personId).GetSnapshotAsync();

                        foreach (var doc in personIDQuery.Documents)
                        {
                            if (!processedDocs.Add(doc.Id))
                                continue;

                            appDataBatch.Delete(doc.Reference);

                            if (++commitCounter == 400)
                            {
                                await appDataBatch.CommitAsync();
                                appDataBatch = this.db.StartBatch();
                                commitCounter = 0;
                            }
                        }
                    }

                    if (commitCounter > 0)
                        await appDataBatch.CommitAsync();

                    // Update the publisher list
                    System.Windows.Application.Current.Dispatcher.Invoke(() => congregationData.RaisePropertyChanged(nameof(CongregationDataViewModel.PersonsList)));


                    // Logs are saved only after all the server cleanup succeeded; appLogs may be
                    // null, as that is its default.
                    await ServerLogSync.SaveAppLogs(congregationData, db, appLogs);

                    // Flags are cleared for every person that has one set, not only for the
                    // persons in the id lists.
                    foreach (var p in congregationData.Persons.Where(a => a.SendToAppAuthentication == true))
                    {
                        p.SendToAppAuthentication = false;
                    }
                    // The summary of data to send is built again, so the persons whose flags were just cleared leave it.
                    congregationData.BuildDataToSend();

                    // Persists the cleared flags together with the local person data.
                    await congregationData.SaveAsync(DataTypes.Person, true);

                    AppStatus = AppStatus.Connected;
                    AppStatusTextSecondary = AppStatusTextMain = string.Empty;

                    return true;
                }
                else
                {
                    // Error text is appended to ErrorMessage rather than replacing it, so messages
                    // from earlier calls build up.
                    AppStatus = AppStatus.Error;
                    AppStatusTextSecondary = AppStatusTextMain = string.Empty;
                    ErrorMessage += "Server connection failed" + Environment.NewLine;
                }
            }
            catch (Exception ex)
            {
                // Any exception ends up here, including one from a commit partway through. Batches
                // committed before the exception stay applied on the server.
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "UpdatePersonAuthentication", () => new
                {
                    ex.Message,
                    ex.StackTrace
                }, checkpoint: true);

                AppStatus = AppStatus.Error;
                AppStatusTextSecondary = AppStatusTextMain = string.Empty;
                ErrorMessage += "The app encountered an error" + Environment.NewLine + ex.ToString();
            }

            // This point is reached from the missing-database branch and after an exception.
            return false;
        }
    }
}
