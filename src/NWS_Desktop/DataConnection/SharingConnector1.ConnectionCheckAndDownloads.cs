/*
 * Wraps calls to the sharing server so each one updates the shared sync status, and also downloads
 * shared files to disk and builds the activity-history text. CheckConnection and
 * RemoveSharedPerson set SharingStatus to Syncing, send one request through SendRequestAsync, and
 * set Connected on success. On failure they pass the exception to HandleSyncException, and mark
 * the status as failed on the UI dispatcher only if that returns false and the status is still
 * Syncing. DownloadFile takes a lock per target path and writes through a temporary file.
 * GetHistoryList follows continuation tokens until none is left, then formats each log entry.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Flurl.Http;
using Google.Cloud.Firestore.V1;
using Grpc.Core;
using MicroMvvm;
using Microsoft.Identity.Client;
using MimeKit;
using Google.Apis.Gmail.v1;
using Google.Cloud.Firestore;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using DiagnosticHelper = NWS_Desktop.Helpers.DiagnosticLogHelper;

namespace NWS_Desktop.DataConnection;

public partial class SharingConnector1 : ObservableObject
{
    #region Public Methods

    /// <summary>
    /// Returns true only when the CheckConnection request completes without an exception; every
    /// failure path returns false instead of throwing.
    /// </summary>
    public async Task<bool> CheckConnection(string congregationId)
    {
        try
        {
            SharingStatus = SharingStatusTypes.Syncing;
            appContext.SharingSyncProgressTextMain = appContext.ProgramUI.Processing;

            // A bad congregation ID or a missing auth link never reaches the server; an
            // Unauthenticated RpcException is built locally and passed with the third argument set
            // to true.
            if (!HelperMethods.IsValidCongregationId(congregationId) || firebaseAuthLink is null)
            {
                HandleSyncException("GetDataFromSharingServerException",
                    new RpcException(new Status(StatusCode.Unauthenticated, "Trial period has ended.")),
                    true);
                return false;
            }

            await SendRequestAsync("CheckConnection", new { congregationID = HelperMethods.FormatEncryptedCode(congregationId) });

            SharingStatus = SharingStatusTypes.Connected;
            return true;
        }
        catch (RpcException ex)
        {
            // The status changes only if the handler returns false and nothing else has moved the
            // status away from Syncing, so a state the handler set is not overwritten. The write
            // goes through the dispatcher because SharingStatus is a property the UI observes.
            if (!HandleSyncException("GetDataFromSharingServerException", ex, false) &&
                SharingStatus is SharingStatusTypes.Syncing)
            {
                Application.Current?.Dispatcher.Invoke(() => SharingStatus = SharingStatusTypes.Failed);
            }

            return false;
        }
        catch (Exception ex)
        {
            if (!HandleSyncException("GetDataFromSharingServerException", ex, false) &&
                SharingStatus is SharingStatusTypes.Syncing)
            {
                Application.Current?.Dispatcher.Invoke<SharingStatusTypes>(ResetSharingStatus6);
            }

            return false;
        }
    }

    public async Task<bool> RemoveSharedPerson(SharedPerson person, bool includeAll)
    {
        try
        {
            appContext.SharingSyncProgressTextMain = appContext.ProgramUI.Syncing;
            SharingStatus = SharingStatusTypes.Syncing;

            // The congregation ID is encoded with FormatEncryptedCode, while the person ID is sent
            // as plain text; includeAll is passed through unchanged.
            await SendRequestAsync("DeleteSharedPerson",
                new { congregationID = HelperMethods.FormatEncryptedCode(appContext.Congregation.ID), personID = person.ID.ToString(), includeAll });

            SharingStatus = SharingStatusTypes.Connected;
            return true;
        }
        catch (RpcException ex)
        {
            if (!HandleSyncException("DeleteSharedPersonException", ex, false) &&
                SharingStatus is SharingStatusTypes.Syncing)
            {
                Application.Current?.Dispatcher.Invoke(() => SharingStatus = SharingStatusTypes.Failed);
            }

            return false;
        }
        catch (Exception ex)
        {
            if (!HandleSyncException("DeleteSharedPersonException", ex, false) &&
                SharingStatus is SharingStatusTypes.Syncing)
            {
                Application.Current?.Dispatcher.Invoke<SharingStatusTypes>(ResetSharingStatus4);
            }

            return false;
        }
    }

    /// <summary>
    /// Any non-blank message in the second tuple item is raised as an IOException, so callers get a
    /// list only on success; the status in the first item is ignored here.
    /// </summary>
    public async Task<List<ServerLog>> DownloadSharingLogs(DataTypes dataType)
    {
        (SharingStatusTypes, string, List<ServerLog>) result = await ServerLogSync.LoadSharedLogs(appContext, firestoreDb, dataType);

        if (!string.IsNullOrWhiteSpace(result.Item2))
        {
            throw new IOException(result.Item2);
        }

        return result.Item3;
    }

    /// <summary>
    /// Returns (true, empty string) on success. Otherwise it returns false with a message: a short
    /// text for rejected input, or the exception text.
    /// </summary>
    public async Task<(bool, string)> DownloadFile(DataTypes dataType, string url, string destinationFolder, string fileName)
    {
        string tempFilePath = null;
        SemaphoreSlim heldLock = null;

        try
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return (false, "The download address is empty.");
            }

            if (string.IsNullOrWhiteSpace(destinationFolder))
            {
                return (false, "The destination folder is empty.");
            }

            if (string.IsNullOrWhiteSpace(fileName))
            {
                return (false, "The file name is empty.");
            }

            // Only announcements, documents and territories can be downloaded; every other data
            // type is rejected before any disk or network work.
            if (dataType != DataTypes.CongregationAnnouncement && dataType != DataTypes.CongregationDocument && dataType != DataTypes.Territory)
            {
                return (false, "Unsupported data type: " + dataType.ToString());
            }

            if (!Directory.Exists(destinationFolder))
            {
                Directory.CreateDirectory(destinationFolder);
            }

            string baseFolder = Path.GetFullPath(destinationFolder);
            // A trailing separator keeps the prefix test exact. Without it, a base of C:\data
            // would also match a target such as C:\data2\x.
            if (!baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal) &&
                !baseFolder.EndsWith(Path.AltDirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                baseFolder += Path.DirectorySeparatorChar;
            }

            // Full-path normalisation resolves ".." segments. For example, folder C:\data with
            // name ..\other\a.pdf gives C:\other\a.pdf, which fails the prefix test and is
            // rejected. A rooted file name makes Path.Combine return that name, which is caught
            // the same way.
            string targetPath = Path.GetFullPath(Path.Combine(destinationFolder, fileName));
            if (!targetPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
            {
                return (false, "The file name is not valid: " + fileName);
            }

            // One semaphore per full target path serialises downloads to the same file, while
            // different files download in parallel. The dictionary keeps every semaphore it
            // creates.
            SemaphoreSlim pendingLock = semaphoresByKey.GetOrAdd(targetPath, _ => new SemaphoreSlim(1, 1));
            await pendingLock.WaitAsync();
            // heldLock is set only after the wait succeeds, so the finally block releases only a
            // lock this call actually holds.
            heldLock = pendingLock;

            // The download goes to a side file first, so a partial or failed transfer never
            // replaces an existing target file.
            tempFilePath = targetPath + ".download";
            if (File.Exists(tempFilePath))
            {
                File.Delete(tempFilePath);
            }

            using (WebClient webClient = new WebClient { Encoding = Encoding.UTF8 })
            {
                await webClient.DownloadFileTaskAsync(new Uri(url), tempFilePath);
            }

            FileInfo downloadedFile = new FileInfo(tempFilePath);
            // A zero-length result counts as a failure. The old target is left untouched, and the
            // temporary file is removed in finally.
            if (!downloadedFile.Exists || downloadedFile.Length <= 0L)
            {
                return (false, "The downloaded file is empty.");
            }

            if (File.Exists(targetPath))
            {
                File.Delete(targetPath);
            }

            // After the move the temporary path no longer exists, so the cleanup in finally skips
            // it.
            File.Move(tempFilePath, targetPath);
            return (true, string.Empty);
        }
        catch (RpcException ex)
        {
            // RPC errors are returned without a diagnostic log entry; all other exceptions are
            // logged first.
            return (false, ex.ToString());
        }
        catch (Exception ex)
        {
            DiagnosticHelper.Write(DiagnosticHelper.LogEventKind.Failed, "DownloadSharedFile",
                () => new FailureResult2<JObject>(DiagnosticHelper.CaptureFailure(ex)), true);
            return (false, ex.ToString());
        }
        finally
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(tempFilePath) && File.Exists(tempFilePath))
                {
                    File.Delete(tempFilePath);
                }
            }
            catch (Exception ex)
            {
                DiagnosticLogger.WriteErrorLog("Could not delete the temporary file " + tempFilePath + Environment.NewLine + ex?.ToString(),
                    ex, "DownloadSharedFile", false);
            }
            finally
            {
                // The release sits in an inner finally, so the path lock is freed even when
                // deleting the temporary file throws.
                heldLock?.Release();
            }
        }
    }

    #endregion
    
    #region History

    public async Task<List<string>> GetHistoryList()
    {
        List<JToken> logs = new List<JToken>();
        // An empty continuation token starts at the first page. The loop ends when the server
        // returns no token or an empty one; a missing "logs" array counts as an empty page.
        string continuation = string.Empty;

        do {
            JObject result = await SendRequestAsync("GetActivityLog",
                new { congregationID = HelperMethods.FormatEncryptedCode(appContext.Congregation.ID), continuationToken = continuation });
            logs.AddRange(result["logs"] as JArray ?? new JArray());
            continuation = (string?)result["continuationToken"] ?? string.Empty;
        } while (continuation != string.Empty);

        // First throws if no region matches the saved setting, so a stale region ID makes the
        // whole history call fail.
        string region = appContext.SharingRegions.First(a => a.ID == appContext.Settings.SharingServerRegion).DisplayName;

        // Entries are sorted newest first across all pages, so the server's page order does not
        // matter.
        return logs
            .OrderByDescending(a => a["timestamp"]!.ToObject<DateTime>())
            .Select(a => {
                SharedDataSet dataType = (SharedDataSet)(int)a["dataType"]!;
                // Image markers and line breaks become spaces, so each field stays on a single
                // line of the entry.
                string name = ((string?)a["name"] ?? string.Empty).Replace("[image]\n", " ").Replace('\n', ' ');
                string email = (string?)a["email"] ?? string.Empty;
                string client = a["client"] is null ? string.Empty : UiLabelResolver.GetProgramKindLabel(appContext.ProgramUI, (ProgramKind)(int)a["client"]!);
                string userAgent = ((string?)a["userAgent"] ?? string.Empty).Replace("[image]\n", " ").Replace('\n', ' ');
                string deviceid = ((string?)a["deviceid"] ?? string.Empty).Replace("[image]\n", " ").Replace('\n', ' ');
                string userInfo = ((string?)a["userInfo"] ?? string.Empty).Replace("[image]\n", " ").Replace('\n', ' ');
                string target = ((string?)a["target"] ?? string.Empty).Replace("[image]\n", " ").Replace('\n', ' ');
                string targetEmail = (string?)a["targetEmail"] ?? string.Empty;

                // Each entry is a time line, a congregation and region line, and then optional
                // lines. For example, a person with no email gives just the label and name, with
                // no angle brackets. The user agent appears only alongside a client, and the user
                // info only after a non-empty user agent. Attendance events use the
                // attempted-person label instead of the person label.
                return
                    ((DateTime)a["timestamp"]!).ToLocalTime().ToString("yy/MM/dd h:mm:ss tt", CultureInfo.CurrentCulture) +
                    ": " +
                    UiLabelResolver.GetSharingEventMessage(appContext.ProgramUI, dataType) +
                    "\n" +
                    $"{appContext.ProgramUI.CongregationID} {appContext.Congregation.ID} {appContext.ProgramUI.On} {region}" +
                    (name == string.Empty && email == string.Empty
                        ? string.Empty
                        : "\n" + $"{(dataType is SharedDataSet.Attendance ? appContext.ProgramUI.AttemptedPerson : appContext.ProgramUI.Person)}: {name}" + (email == string.Empty ? string.Empty : $" <{email}>")) +
                    (target == string.Empty && targetEmail == string.Empty
                        ? string.Empty
                        : "\n" + $"{appContext.ProgramUI.AffectedPerson}: {target}" + (targetEmail == string.Empty ? string.Empty : $" <{targetEmail}>")) +
                    (a["reason"] is null ? string.Empty : "\n" + $"{appContext.ProgramUI.Reason}: {UiLabelResolver.GetSecurityReasonMessage(appContext.ProgramUI, (SecurityReason)(int)a["reason"]!)}") +
                    (client == string.Empty ? string.Empty : "\n" + $"{appContext.ProgramUI.Client}: {client}" + (userAgent == string.Empty ? string.Empty : $" {userAgent}" + (userInfo == string.Empty ? string.Empty : $" - {userInfo}"))) +
                    (deviceid == string.Empty ? string.Empty : "\n" + $"{appContext.ProgramUI.Device}: {deviceid}");
            })
            .ToList();
    }
    #endregion 
}
