/*
 * Logs the desktop program into a regional Firestore database and pushes shared-person records to
 * it. LoginToFirestore gets a token from the server's GetRegionApi call, sets up the Firestore
 * client and stores it in firestoreDb, which ProcessSendSharedPersons needs before it can build
 * any document reference. ProcessSendSharedPersons splits multi-person lists into one call per
 * person. Each person becomes a dynamic document with a hashed email, encrypted shared data and
 * desktop fields. The document is either written through a batch or sent to a server method, and
 * failures go through HandleSyncException and may set the status to Failed.
 */
#nullable disable
using Firebase.Auth;
using Google.Cloud.Firestore;
using Grpc.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using MicroMvvm;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Dynamic;
using System.Threading.Tasks;
using System.Windows;

namespace NWS_Desktop.DataConnection
{
    /// <summary>
    /// Contains all methods and classes that handle communication to
    /// and from our servers for most database processing and transfer operations
    /// </summary>
    public partial class SharingConnector1 : ObservableObject
    {
        private async Task<bool> LoginToFirestore(ServerEndpoint region)
        {
            // Restored in the catch, so an exception leaves firebaseAuthLink as it was before this
            // attempt.
            FirebaseAuthLink savedAuthLink = firebaseAuthLink;

            try
            {
                JObject o = await SendRequestAsync("GetRegionApi", new
                {
                    cID = HelperMethods.FormatEncryptedCode(appContext.Congregation.ID),
                    rid = region.ID
                });

                // The region is saved before Firestore setup, so it stays recorded even when
                // initialization then fails.
                appContext.Settings.SharingServerRegion = region.ID;

                (string randomSeed, FirestoreDb regionDB) firestore = await InitializeFirestoreAsync(
                    (string)o["reT"], region.API, region.ServerName);

                // A null database means setup failed; the first tuple item then carries the
                // message used for the exception.
                if (firestore.regionDB == null)
                {
                    HandleSyncException("LoginToFirestore_Authentication", new InvalidOperationException(firestore.randomSeed), true);
                    return false;
                }

                // ProcessSendSharedPersons builds all its collection and document references from
                // this field.
                firestoreDb = firestore.regionDB;

                SharingStatus = SharingStatusTypes.Connected;

                return true;
            }
            catch (Exception ex)
            {
                firebaseAuthLink = savedAuthLink;
                HandleSyncException("LoginToFirestore_Authentication", ex, false);
                return false;
            }
        }


        /// <summary>
        /// With Kind null, the status is also set through the UI dispatcher and persons are written
        /// by batch; with a value, each person goes to a server method instead.
        /// </summary>
        public async Task<bool> ProcessSendSharedPersons(List<SharedPerson> sendSharedPersons, SharedDataSet? Kind = null)
        {
            const string analyticEvent = "SendChangesToCloud_ProcessSendSharedPersons";

            if (!Kind.HasValue)
                Application.Current?.Dispatcher.Invoke(() => SharingStatus = SharingStatusTypes.Syncing);

            // Two or more persons are sent by recursive single-person calls, each with its own
            // batch and commit. The result is true only if every attempted call returned true. For
            // example, with three persons where the second fails and sets an error message, the
            // loop stops before the third and returns false.
            if (sendSharedPersons.Count > 1)
            {
                bool anyChanged = true;

                foreach (SharedPerson p in sendSharedPersons)
                {
                    if (!await ProcessSendSharedPersons(new List<SharedPerson>() { p }, Kind).ConfigureAwait(false))
                        anyChanged = false;

                    if (HasErrorMessage)
                        break;
                }

                return anyChanged;
            }

            try
            {
                string congregationId = HelperMethods.FormatEncryptedCode(appContext.Congregation.ID);
                // The shared collection sits under CollectionRoot, then the formatted congregation
                // ID document.
                congregationQuery = firestoreDb.Collection(FirestoreDatabaseVariables.CollectionRoot).Document(congregationId).Collection(NWS_Desktop.UI_Objects.ProgramConstants.FIREBASE_SHARED_COLLECTION);

                SharingStatus = SharingStatusTypes.Syncing;
                appContext.SharingSyncProgressTextMain = appContext.ProgramUI.Syncing;

                WriteBatch writeBatch = firestoreDb.StartBatch();

                foreach (SharedPerson p in sendSharedPersons)
                {
                    DocumentReference dr = congregationQuery.Document(p.ID.ToString());

                    dynamic person = new ExpandoObject();
                    // Lowercasing before SHA-256 gives the same hash for addresses that differ
                    // only in letter case.
                    person.Email = EncryptionHelper.Sha256Hex(p.Email.ToLower());

                    Person personToEdit = appContext.PersonsList.FirstOrDefault(a => a.ID == p.ID);

                    // An ID missing from PersonsList is an error unless the person is only being
                    // marked deleted.
                    if (personToEdit == null && !p.RemotelyDeleteData)
                        throw new JsonSerializationException("SyncProcess Failed. Firebase Desktop ID doesn't exist in program database: " + p.ID);

                    // A deletion writes only the hashed email and the Deleted flag, using Set
                    // without merge, so any other fields on that document are replaced.
                    if (p.RemotelyDeleteData)
                    {
                        person.Deleted = true;

                        writeBatch.Set(dr, person);
                        continue;
                    }

                    if (personToEdit == null)
                        continue;


                    // The whole SharedPerson is serialized with jsonSettings, then compressed and
                    // encrypted for pendingCongregationId.
                    EncryptionHelper.CryptoResult encryptedData =
                        EncryptionHelper.CompressEncryptSharedData(appContext, pendingCongregationId, JsonConvert.SerializeObject(p, jsonSettings));

                    // Returning here skips the commit, so nothing queued in this batch is written.
                    if (!encryptedData.IsSuccess())
                    {
                        DiagnosticLogger.WriteErrorLog("SndPersErr" + encryptedData.GetError(), null, analyticEvent, false);
                        Application.Current?.Dispatcher.Invoke(() => SharingStatus = SharingStatusTypes.Failed);
                        return false;
                    }

                    person.SharedData = encryptedData.Value;
                    // The email and first name are encrypted with the desktop sync key, each with
                    // its own third argument.
                    person.EmailDesktop = EncryptionHelper.EncryptV2Argon2idGcm(p.Email, appContext.Config.cloudDesktopSyncKey, "EmailDesktop");
                    person.FullnameDesktop = EncryptionHelper.EncryptV2Argon2idGcm(personToEdit.FirstName, appContext.Config.cloudDesktopSyncKey, "A7bxNNTqGD38YsSy");
                    person.AdministratorDesktop = p.UserAccess.IsCongregationAdministrator;
                    person.UserAccessDesktop = AccessRules.DescribeUserAccess(p.UserAccess);

                    if (p.FirstConnect)
                        person.FirstConnect = true;


                    if (Kind.HasValue)
                    {
                        // AddPerson calls SC_CreatePerson; any other Kind calls SC_SavePerson.
                        string method = Kind == SharedDataSet.AddPerson ? "SC_CreatePerson" : "SC_SavePerson";
                        await SendRequestAsync(method, new
                        {
                            CloudID = congregationId,
                            PersonID = p.ID.ToString(),
                            Person = person
                        });
                    }
                    else
                    {
                        // MergeAll keeps fields already on the document that this object does not
                        // set.
                        writeBatch.Set(dr, person, SetOptions.MergeAll);
                    }
                }

                // Firestore applies the batched writes together or not at all.
                await writeBatch.CommitAsync().ConfigureAwait(false);

                if (!Kind.HasValue)
                    Application.Current?.Dispatcher.Invoke(() => SharingStatus = SharingStatusTypes.Connected);

                SharingStatus = SharingStatusTypes.Connected;

                return true;
            }
            catch (RpcException fb)
            {
                // The status becomes Failed only when HandleSyncException returns false while a
                // sync was still showing as in progress.
                if (!HandleSyncException(analyticEvent, fb, false) && SharingStatus == SharingStatusTypes.Syncing)
                    Application.Current?.Dispatcher.Invoke(() => SharingStatus = SharingStatusTypes.Failed);

                return false;
            }
            catch (Exception ex)
            {
                if (!HandleSyncException(analyticEvent, ex, false) && SharingStatus == SharingStatusTypes.Syncing)
                    Application.Current?.Dispatcher.Invoke(() => SharingStatus = SharingStatusTypes.Failed);

                return false;
            }
        }
    }
}
