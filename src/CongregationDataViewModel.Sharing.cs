using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using PublicSpeakerSharing;
using System;
using System.Linq;
using System.Windows;

public sealed partial class CongregationDataViewModel : ObservableObject
{
    #region Public Speaker Sharing

    /// <summary>
    /// Replaces the public speaker congregation that has the same ID, or adds it. With reset set it comes from
    /// shared data, so its timestamp is kept and no sync is started (as in SaveCongregation).
    /// </summary>
    public void AddOrUpdatePublicSpeakerCongregation(PublicSpeakerCongregation congregation, bool reset)
    {
        PublicSpeakerCongregations.Remove(PublicSpeakerCongregations.FirstOrDefault(c => c.ID == congregation.ID));
        SaveCongregation(congregation, reset);
    }

    /// <summary>
    /// Replaces the public speaker that has the same ID, or adds it; reset as in SavePublicSpeaker.
    /// </summary>
    public void AddOrUpdatePublicSpeaker(Person speaker, bool reset)
    {
        PublicSpeakers.Remove(PublicSpeakers.FirstOrDefault(p => p.ID == speaker.ID));
        SavePublicSpeaker(speaker, reset);
    }

    /// <summary>
    /// Replaces the shared speaker request that has the same document, or adds it, on the UI thread (a snapshot
    /// listener and a send may save the same document at once), and marks the requests for saving.
    /// </summary>
    public void UpsertPublicSpeakerRequest(PublicSpeakerRequestItem request)
    {
        Application.Current.Dispatcher.Invoke(new Action(new DataContextHolder { Owner = this, DataContext = request }.UpsertSpeakerRequest));
        MarkRequestsChanged();
    }

    /// <summary>
    /// Keeps a circuit chosen in public speaker sharing among the circuits. Joined as primary, it becomes the
    /// congregation's circuit, as long as the congregation is still in the circuit it was in before.
    /// </summary>
    public void ApplySelectedCircuit(Circuit circuit, string originalCircuitID, CircuitSharedTypes type)
    {
        if (!Circuits.Any(c => c.ID == circuit.ID))
        {
            SaveCircuit(circuit, false);
        }

        if (type == CircuitSharedTypes.Primary && CongregationSchedule.CircuitID == originalCircuitID)
        {
            CongregationSchedule.CircuitID = circuit.ID;
        }
    }

    #endregion
}
