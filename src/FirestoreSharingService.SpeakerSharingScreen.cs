using Google.Cloud.Firestore;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

/// <summary>
/// The circuit and request calls of the screen NWS_Desktop.ViewModels.PublicSpeakerSharingViewModels.PublicSpeakerSharingViewModel
/// (another version's sharing screen, built but reached by nothing), written on this connector's store and keys.
/// </summary>
public sealed partial class FirestoreSharingService
{
    /// <summary>
    /// Writes the request into the other congregation's requests, encrypted with that congregation's ID, where its
    /// LoadSpeakerRequestsAsync reads it.
    /// </summary>
    public async Task<(SharingRequestStates status, string error)> SendPublicSpeakerRequest(PublicSpeakerRequest publicSpeakerRequest)
    {
        try
        {
            if (firestoreDB == null)
            {
                throw new InvalidOperationException(StringResolver.GetString(-281015733));
            }

            string otherCongregationID = publicSpeakerRequest.RequesterCongregationID == _app.Congregation.ID ? publicSpeakerRequest.RequestedCongregationID : publicSpeakerRequest.RequesterCongregationID;

            var document = new Dictionary<string, object>
            {
                { StringResolver.GetString(-281005859), EncryptPlainField(JsonConvert.SerializeObject(publicSpeakerRequest), otherCongregationID) },
                { StringResolver.GetString(-280917699), publicSpeakerRequest.Timestamp }
            };

            await AwaitWithTimeoutAsync(firestoreDB
                .Collection(StringResolver.GetString(-280908467))
                .Document(otherCongregationID)
                .Collection(StringResolver.GetString(-280891624))
                .Document(publicSpeakerRequest.ID.ToString())
                .SetAsync(document), nameof(SendPublicSpeakerRequest));

            return (SharingRequestStates.Connected, string.Empty);
        }
        catch (Exception ex)
        {
            return ReportFailure(nameof(SendPublicSpeakerRequest), ex);
        }
    }

    /// <summary>
    /// Removes the circuit's document with every congregation's document under it, and forgets its key.
    /// </summary>
    public async Task<(SharingRequestStates status, string error)> DeleteCircuit(Circuit circuit)
    {
        try
        {
            if (firestoreDB == null)
            {
                throw new InvalidOperationException(StringResolver.GetString(-281015733));
            }

            DocumentReference circuitDocument = firestoreDB.Collection("circuits").Document(circuit.ID);
            QuerySnapshot congregations = await AwaitWithTimeoutAsync(circuitDocument.Collection("congregations").GetSnapshotAsync(), nameof(DeleteCircuit));

            foreach (DocumentSnapshot document in congregations.Documents)
            {
                await AwaitWithTimeoutAsync(document.Reference.DeleteAsync(), nameof(DeleteCircuit));
            }

            await AwaitWithTimeoutAsync(circuitDocument.DeleteAsync(), nameof(DeleteCircuit));
            _payloadEncryptionPasswords.Remove(circuit.ID);

            return (SharingRequestStates.Connected, string.Empty);
        }
        catch (Exception ex)
        {
            return ReportFailure(nameof(DeleteCircuit), ex);
        }
    }

    /// <summary>
    /// Writes the circuit's new name into its document.
    /// </summary>
    public async Task<(SharingRequestStates status, string error)> RenameCircuit(Circuit circuit)
    {
        try
        {
            if (firestoreDB == null)
            {
                throw new InvalidOperationException(StringResolver.GetString(-281015733));
            }

            await AwaitWithTimeoutAsync(firestoreDB.Collection("circuits").Document(circuit.ID)
                .SetAsync(new Dictionary<string, object> { { "name", circuit.Name } }, SetOptions.MergeAll), nameof(RenameCircuit));

            return (SharingRequestStates.Connected, string.Empty);
        }
        catch (Exception ex)
        {
            return ReportFailure(nameof(RenameCircuit), ex);
        }
    }

    /// <summary>
    /// Leaves the circuit: the congregation's document there is deleted when deleteData is set, else marked neither
    /// requested nor approved; the circuit's key is forgotten.
    /// </summary>
    public async Task<(SharingRequestStates status, string error)> LeaveCircuit(Circuit circuit, string congregationID, bool deleteData)
    {
        try
        {
            if (firestoreDB == null)
            {
                throw new InvalidOperationException(StringResolver.GetString(-281015733));
            }

            if (deleteData)
            {
                await AwaitWithTimeoutAsync(firestoreDB.Collection("circuits").Document(circuit.ID).Collection("congregations").Document(congregationID).DeleteAsync(), nameof(LeaveCircuit));
            }
            else
            {
                var result = await SetCircuitSharedAsync(circuit.ID, false, false, false);
                if (result.status == SharingRequestStates.Error)
                {
                    return result;
                }
            }

            _payloadEncryptionPasswords.Remove(circuit.ID);

            return (SharingRequestStates.Connected, string.Empty);
        }
        catch (Exception ex)
        {
            return ReportFailure(nameof(LeaveCircuit), ex);
        }
    }

    /// <summary>
    /// Asks to join the circuit: fetches the circuit's sharing status and key, then writes this congregation's header
    /// there as requested.
    /// </summary>
    public async Task<(SharingRequestStates status, string error)> SyncMyCongregationPublic(string circuitID)
    {
        var result = await ApplyCircuitSharingStatusAsync(circuitID);
        if (result.status == SharingRequestStates.Error)
        {
            return result;
        }

        return await SetCircuitSharedAsync(circuitID, true, false, false);
    }

    private (SharingRequestStates status, string error) ReportFailure(string name, Exception ex)
    {
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, name, () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(ex)), true);

        return (SharingRequestStates.Error, _app.ProgramUI.PleaseTryAgain + Environment.NewLine + ex.ToString());
    }
}
