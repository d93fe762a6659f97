/*
 * Moves congregation files between this desktop program and Firebase Storage, and registers a
 * shared congregation in Firestore. The three upload methods each pick the storage bucket from the
 * sharing region whose ID matches the configured region, append a folder constant, and store the
 * file under "c", then the hashed congregation ID, then a file name. Each upload writes the
 * returned download URL back onto the object passed in. DownloadMap later fetches a map by that
 * URL. The upload and download methods return a success flag and message, while DeleteMaps and
 * SendCongregation report only through SharingStatus and by appending to ErrorMessage, so callers
 * must read those after awaiting.
 */
using Firebase.Auth;
using Firebase.Storage;
using Google.Cloud.Firestore;
using Grpc.Core;
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace NWS_Desktop.DataConnection
{
    public partial class SharingConnector : ObservableObject
    {
        /// <summary>
        /// Uploads the announcement's local attachment and stores the resulting download URL on the
        /// announcement, returning (true, "") on success. Every failure comes back as (false, text)
        /// rather than as an exception: a missing file gives a localized explanation, and any
        /// thrown error gives its full ToString output. ServerFileName must already be set because
        /// it becomes the stored object's name.
        /// </summary>
        public async Task<(bool Success, string Message)> UploadAnnouncementAttachment(CongregationAnnouncement congregationAnnouncement)
        {
            try
            {
                if (File.Exists(congregationAnnouncement.AttachmentLocalPath))
                {
                    // If no region matches, the ?. operator yields null, and null concatenates as
                    // an empty string, so the bucket becomes the folder constant alone.
                    var currentSharingRegion = _nwsDataObject.SharingRegions.FirstOrDefault(x => x.ID == _nwsDataObject.Settings.SharingServerRegion);
                    var serverBucket = currentSharingRegion?.ServerName + ProgramConstants.ONLINE_ANNOUNCEMENTS_FOLDER_OLD;
                    // File.Open with only a mode asks for read/write access and no sharing, so a
                    // file held open elsewhere or a read-only file throws here; the general catch
                    // below recognises both cases by their message text.
                    using (var stream = File.Open(congregationAnnouncement.AttachmentLocalPath, FileMode.Open))
                    {
                        // The token factory reads firebaseAuth.FirebaseToken when the request
                        // runs, so a token refreshed before this call is the one sent.
                        var task = new FirebaseStorage(serverBucket, new FirebaseStorageOptions { AuthTokenAsyncFactory = () => Task.FromResult(firebaseAuth.FirebaseToken) })
                            .Child("c")
                            .Child(HelperMethods.GetCongregationIDHash(_nwsDataObject.Congregation.ID))
                            .Child(congregationAnnouncement.ServerFileName)
                            .PutAsync(stream);
                        // The upload is awaited inside the using block so the stream stays open
                        // until all bytes are sent; the download URL is assigned only after the
                        // upload completes.
                        congregationAnnouncement.AttachmentDownloadURL = await task;
                    }
                    return (true, "");
                }
                else
                {
                    // Builds a multi-line localized message naming the announcement title and the
                    // missing path, followed by the options text lines.
                    var fileNotFoundError = _nwsDataObject.ProgramUI.CongregationAnnouncement + " " + _nwsDataObject.ProgramUI.Error + ": " + congregationAnnouncement.Title + Environment.NewLine + Environment.NewLine + _nwsDataObject.ProgramUI.CongregationAnnouncementAttachmentNotExistMessage1 + Environment.NewLine + "(" + congregationAnnouncement.AttachmentLocalPath + ")" + Environment.NewLine + _nwsDataObject.ProgramUI.YouHaveTheFollowingOptions + Environment.NewLine + _nwsDataObject.ProgramUI.CongregationAnnouncementAttachmentNotExistMessage3 + Environment.NewLine + _nwsDataObject.ProgramUI.CongregationAnnouncementAttachmentNotExistMessage4;
                    return (false, fileNotFoundError);
                }
            }
            catch (RpcException ex)
            {
                // Caught before the general Exception handler, because a catch for the base type
                // listed first would take these too.
                return (false, "UploadAnnouncementAttachment Rpc Error: " + ex.ToString());
            }
            catch (Exception ex)
            {
                // Both text matches add the same advice with the local path; any other error is
                // returned with only the prefix and its raw text.
                var ex2 = ex.ToString();
                if (ex2.Contains("process cannot access the file"))
                {
                    ex2 = ex2 + Environment.NewLine + Environment.NewLine + _nwsDataObject.ProgramUI.LocalAttachmentNotOpenMessage1 + Environment.NewLine + Environment.NewLine + congregationAnnouncement.AttachmentLocalPath + Environment.NewLine + Environment.NewLine + _nwsDataObject.ProgramUI.LocalAttachmentNotOpenMessage2;
                }
                else if (ex2.Contains("is denied"))
                {
                    ex2 = ex2 + Environment.NewLine + Environment.NewLine + _nwsDataObject.ProgramUI.LocalAttachmentNotOpenMessage1 + Environment.NewLine + Environment.NewLine + congregationAnnouncement.AttachmentLocalPath + Environment.NewLine + Environment.NewLine + _nwsDataObject.ProgramUI.LocalAttachmentNotOpenMessage2;
                }
                return (false, "UploadAnnouncementAttachment General Error: " + ex2);
            }
        }

        /// <summary>
        /// Works the same way as the announcement upload, but uses the documents folder constant
        /// and document-specific message strings, and sets the document's download URL.
        /// </summary>
        public async Task<(bool Success, string Message)> UploadDocumentAttachment(CongregationDocument congregationDocument)
        {
            try
            {
                if (File.Exists(congregationDocument.AttachmentLocalPath))
                {
                    var currentSharingRegion = _nwsDataObject.SharingRegions.FirstOrDefault(x => x.ID == _nwsDataObject.Settings.SharingServerRegion);
                    // An unmatched region leaves just the documents folder constant as the bucket,
                    // as in the announcement upload.
                    var serverBucket = currentSharingRegion?.ServerName + ProgramConstants.ONLINE_DOCUMENTS_FOLDER_OLD;
                    using (var stream = File.Open(congregationDocument.AttachmentLocalPath, FileMode.Open))
                    {
                        var task = new FirebaseStorage(serverBucket, new FirebaseStorageOptions { AuthTokenAsyncFactory = () => Task.FromResult(firebaseAuth.FirebaseToken) })
                            .Child("c")
                            .Child(HelperMethods.GetCongregationIDHash(_nwsDataObject.Congregation.ID))
                            .Child(congregationDocument.ServerFileName)
                            .PutAsync(stream);
                        congregationDocument.AttachmentDownloadURL = await task;
                    }
                    return (true, "");
                }
                else
                {
                    var fileNotFoundError = _nwsDataObject.ProgramUI.CongregationDocument + " " + _nwsDataObject.ProgramUI.Error + ": " + congregationDocument.Title + Environment.NewLine + Environment.NewLine + _nwsDataObject.ProgramUI.CongregationDocumentAttachmentNotExistMessage1 + Environment.NewLine + "(" + congregationDocument.AttachmentLocalPath + ")" + Environment.NewLine + _nwsDataObject.ProgramUI.YouHaveTheFollowingOptions + Environment.NewLine + _nwsDataObject.ProgramUI.CongregationDocumentAttachmentNotExistMessage3 + Environment.NewLine + _nwsDataObject.ProgramUI.CongregationDocumentAttachmentNotExistMessage4;
                    return (false, fileNotFoundError);
                }
            }
            catch (RpcException ex)
            {
                return (false, "UploadDocumentAttachment Rpc Error: " + ex.ToString());
            }
            catch (Exception ex)
            {
                var ex2 = ex.ToString();
                // Which advice is added depends on the exception's message text, so a message
                // worded differently falls through to the plain error.
                if (ex2.Contains("process cannot access the file"))
                {
                    ex2 = ex2 + Environment.NewLine + Environment.NewLine + _nwsDataObject.ProgramUI.LocalAttachmentNotOpenMessage1 + Environment.NewLine + Environment.NewLine + congregationDocument.AttachmentLocalPath + Environment.NewLine + Environment.NewLine + _nwsDataObject.ProgramUI.LocalAttachmentNotOpenMessage2;
                }
                else if (ex2.Contains("is denied"))
                {
                    ex2 = ex2 + Environment.NewLine + Environment.NewLine + _nwsDataObject.ProgramUI.LocalAttachmentNotOpenMessage1 + Environment.NewLine + Environment.NewLine + congregationDocument.AttachmentLocalPath + Environment.NewLine + Environment.NewLine + _nwsDataObject.ProgramUI.LocalAttachmentNotOpenMessage2;
                }
                return (false, "UploadDocumentAttachment General Error: " + ex2);
            }
        }

        /// <summary>
        /// Uploads the territory's map image and saves its download URL on the territory. Unlike
        /// the attachment uploads, both the local file and the stored object use MapFileName
        /// itself, and the error messages are neither localized nor prefixed.
        /// </summary>
        public async Task<(bool Success, string Message)> UploadMap(Territory territory)
        {
            try
            {
                // The path is plain string concatenation, so MAPS_FOLDER must end with a path
                // separator for the file to sit inside that folder.
                if (File.Exists(ProgramConstants.MAPS_FOLDER + territory.MapFileName))
                {
                    var currentSharingRegion = _nwsDataObject.SharingRegions.FirstOrDefault(x => x.ID == _nwsDataObject.Settings.SharingServerRegion);
                    var serverBucket = currentSharingRegion?.ServerName + ProgramConstants.ONLINE_MAPS_FOLDER_OLD;
                    using (var stream = File.Open(ProgramConstants.MAPS_FOLDER + territory.MapFileName, FileMode.Open))
                    {
                        var task = new FirebaseStorage(serverBucket, new FirebaseStorageOptions { AuthTokenAsyncFactory = () => Task.FromResult(firebaseAuth.FirebaseToken) })
                            .Child("c")
                            .Child(HelperMethods.GetCongregationIDHash(_nwsDataObject.Congregation.ID))
                            .Child(territory.MapFileName)
                            .PutAsync(stream);
                        territory.MapDownloadURL = await task;
                    }
                    return (true, "");
                }
                else
                {
                    return (false, "Local file not found.");
                }
            }
            catch (RpcException ex)
            {
                return (false, ex.ToString());
            }
            catch (Exception ex)
            {
                return (false, ex.ToString());
            }
        }

        /// <summary>
        /// Downloads the territory's map from MapDownloadURL into the local maps folder under
        /// MapFileName, replacing any file already there. A null or malformed URL makes the Uri
        /// constructor throw, and the general catch returns that as (false, text).
        /// </summary>
        public async Task<(bool Success, string Message)> DownloadMap(Territory territory)
        {
            try
            {
                // The download writes into this folder, so it is created first on a machine that
                // has never stored a map.
                if (!Directory.Exists(ProgramConstants.MAPS_FOLDER))
                {
                    Directory.CreateDirectory(ProgramConstants.MAPS_FOLDER);
                }

                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    await client.DownloadFileTaskAsync(new Uri(territory.MapDownloadURL), ProgramConstants.MAPS_FOLDER + territory.MapFileName);
                    return (true, "");
                }
            }
            catch (RpcException ex)
            {
                return (false, ex.ToString());
            }
            catch (Exception ex)
            {
                return (false, ex.ToString());
            }
        }

        /// <summary>
        /// Deletes from storage every map name queued in MapsToDelete, one at a time, continuing
        /// past failures. For example, with three queued names where the second fails with a
        /// network error, SharingStatus becomes InternetError, ErrorMessage gains that error, and
        /// the third name is still processed.
        /// </summary>
        public async Task DeleteMaps()
        {
            SharingStatus = SharingStatusTypes.Syncing;

            // The loop runs over a copy because RemoveMapsToDelete changes the underlying
            // collection during iteration.
            foreach (var fileName in _nwsDataObject.MapsToDelete.ToList())
            {
                try
                {
                    // The region and bucket are looked up again for every file.
                    var currentSharingRegion = _nwsDataObject.SharingRegions.FirstOrDefault(x => x.ID == _nwsDataObject.Settings.SharingServerRegion);
                    var serverBucket = currentSharingRegion?.ServerName + ProgramConstants.ONLINE_MAPS_FOLDER_OLD;
                    var task = new FirebaseStorage(serverBucket, new FirebaseStorageOptions { AuthTokenAsyncFactory = () => Task.FromResult(firebaseAuth.FirebaseToken) })
                        .Child("c")
                        .Child(HelperMethods.GetCongregationIDHash(_nwsDataObject.Congregation.ID))
                        .Child(fileName)
                        .DeleteAsync();
                    // The name leaves the pending list once the delete request has started, before
                    // its outcome is awaited, and a later exception does not add it back.
                    _nwsDataObject.RemoveMapsToDelete(fileName);
                    await task;
                }
                catch (RpcException ex)
                {
                    // The exception text is classified as either an internet problem or a server
                    // connection problem.
                    if (CongregationSharingHelpers.IsInternetError(ex.ToString()))
                    {
                        SharingStatus = SharingStatusTypes.InternetError;
                    }
                    else
                    {
                        SharingStatus = SharingStatusTypes.ConnectionError;
                    }
                    // Messages accumulate across files with no separator, and ErrorMessage is
                    // never cleared here.
                    ErrorMessage = ErrorMessage + "DeleteMaps Rpc Error: " + ex.ToString();
                }
                catch (Firebase.Storage.FirebaseStorageException ex)
                {
                    // A "Not Found" response means the object is already gone, so the name is
                    // dropped and the status is treated as connected.
                    if (ex.ToString().Contains("Not Found"))
                    {
                        _nwsDataObject.RemoveMapsToDelete(fileName);
                        SharingStatus = SharingStatusTypes.Connected;
                    }
                    else
                    {
                        if (CongregationSharingHelpers.IsInternetError(ex.ToString()))
                        {
                            SharingStatus = SharingStatusTypes.InternetError;
                        }
                        else
                        {
                            SharingStatus = SharingStatusTypes.ConnectionError;
                        }
                        ErrorMessage = ErrorMessage + "DeleteMaps General Error: " + ex.ToString();
                    }
                }
                catch (Exception ex)
                {
                    // Here a "Not Found" text only resets the status; unlike the storage exception
                    // branch, it does not call RemoveMapsToDelete.
                    if (ex.ToString().Contains("Not Found"))
                    {
                        SharingStatus = SharingStatusTypes.Connected;
                    }
                    else
                    {
                        if (CongregationSharingHelpers.IsInternetError(ex.ToString()))
                        {
                            SharingStatus = SharingStatusTypes.InternetError;
                        }
                        else
                        {
                            SharingStatus = SharingStatusTypes.ConnectionError;
                        }
                        ErrorMessage = ErrorMessage + "DeleteMaps General Error: " + ex.ToString();
                    }
                }
            }

            // This runs regardless of errors, so any error status set inside the loop lasts only
            // until this point; the appended ErrorMessage text remains.
            SharingStatus = SharingStatusTypes.Connected;
        }

        /// <summary>
        /// Writes the sharing key and sharing metadata into the congregation's Firestore document
        /// in collection "c1", keyed by the hashed congregation ID. The outcome is reported only
        /// through SharingStatus and ErrorMessage.
        /// </summary>
        public async Task SendCongregation(string sharingKey)
        {
            try
            {
                SharingStatus = SharingStatusTypes.Syncing;
                _nwsDataObject.SharingSyncProgressTextMain = _nwsDataObject.ProgramUI.Syncing;

                // db being null is reported as a connection error with instructions, instead of as
                // a thrown exception.
                if (db != null)
                {
                    var congregationDocumentReference = db.Collection("c1").Document(HelperMethods.GetCongregationIDHash(_nwsDataObject.Congregation.ID));

                    // Both dates are converted to UTC because Firestore's .NET serializer accepts
                    // only UTC DateTime values. expiryDate is the current time plus the configured
                    // number of days, and deleted is reset to false on every send.
                    Dictionary<string, object> mapUpdateObject = new Dictionary<string, object>
                    {
                        { "code", sharingKey},
                        { "version", ProgramConstants.MAJOR_VERSION },
                        { "consentDate", DateTime.Now.ToUniversalTime() },
                        { "expiryDate", DateTime.Now.AddDays(ProgramConstants.DATA_EXPIRY_DAYS_SHARED_CONGREGATION).ToUniversalTime() },
                        { "deleted", false }
                    };

                    // MergeAll creates the document if it is absent and otherwise overwrites only
                    // these five fields, keeping any other fields already stored.
                    await congregationDocumentReference.SetAsync(mapUpdateObject, SetOptions.MergeAll);

                    // Connected is set only after the write has been awaited, so a failed write
                    // leaves the status set by a catch block.
                    SharingStatus = SharingStatusTypes.Connected;
                }
                else
                {
                    SharingStatus = SharingStatusTypes.ConnectionError;
                    ErrorMessage = ErrorMessage + "SendCongregation Connection Error. DB is null. Please close and re-open NWS Desktop and try again.";
                }
            }
            catch (RpcException ex)
            {
                // Both catch blocks classify the error the same way; only the prefix in the
                // appended message differs.
                if (CongregationSharingHelpers.IsInternetError(ex.ToString()))
                {
                    SharingStatus = SharingStatusTypes.InternetError;
                }
                else
                {
                    SharingStatus = SharingStatusTypes.ConnectionError;
                }
                ErrorMessage = ErrorMessage + "SendCongregation Rpc Error: " + ex.ToString();
            }
            catch (Exception ex)
            {
                if (CongregationSharingHelpers.IsInternetError(ex.ToString()))
                {
                    SharingStatus = SharingStatusTypes.InternetError;
                }
                else
                {
                    SharingStatus = SharingStatusTypes.ConnectionError;
                }
                ErrorMessage = ErrorMessage + "SendCongregation General Error: " + ex.ToString();
            }
        }
    }
}
