/*
 * Saves each pushed data type and records the push IDs whose saves succeeded, then does a final
 * save and restores the earlier IDs if that save fails. A timer handler counts ticks up to a
 * delay, then stops the timer and sends pending public speaker sharing data, marking it pending
 * again if the send fails.
 */
using Newtonsoft.Json.Linq;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.Helpers;
using System.Windows.Controls;
using Microsoft.VisualBasic;

public sealed partial class CongregationDataViewModel : MicroMvvm.ObservableObject
{
    internal async Task ApplyPushTimestampsAsync(Dictionary<DataTypes, string> pushTimestamps)
    {
        // An empty dictionary skips every save and leaves the applied IDs unchanged.
        if (pushTimestamps.Count > 0)
        {
            // Copy, so types whose save fails can be dropped while the loop walks the original
            // keys.
            var existing = new Dictionary<DataTypes, string>(pushTimestamps);

            foreach (var dataType in pushTimestamps.Keys.ToList())
            {
                var success = await SaveAsync(dataType, true);

                if (!success)
                    existing.Remove(dataType);

                // A connector error aborts the loop, so the remaining types are not saved and no
                // IDs are recorded.
                if (SharingConnector1.HasErrorMessage)
                    throw new IOException(StringResolver.GetString(-280833681));
            }

            // Snapshot of the current IDs, used to roll back if the final save fails.
            var storedIDs = new Dictionary<DataTypes, string>(DataTimestamps.AppliedPushIDs);

            foreach(var item in existing)
                DataTimestamps.AppliedPushIDs[item.Key] = item.Value;

            FlagState50 = true;

            var finalSuccess = await SaveAsync(null, true);

            if (!finalSuccess)
            {
                DataTimestamps.AppliedPushIDs = storedIDs;
                FlagState50 = true;
                throw new IOException(StringResolver.GetString(-280833885));
            }
        }
    }

    private async void OnSharingTimerTick(object? _)
    {
        // Counts ticks; when it reaches the delay constant it is reset and the timer stops.
        PageIndex++;

        if (PageIndex >= ProgramConstants.SEND_SHARING_DATA_DELAY_SECONDS)
        {
            PageIndex = 0;
            StatusTimer.Stop();

            if (HasPublicSpeakerSharingDataToSend && PublicSpeakerSharingConnector != null)
            {
                var connectorToSend = PublicSpeakerSharingConnector;
                // The sending reference is read before the send, so any error report is tied to
                // this send.
                var sentSendingRef = Volatile.Read(ref connectorToSend.SendingReference);

                // Cleared before sending and set back to true on an error result or an exception,
                // so the data stays pending.
                HasPublicSpeakerSharingDataToSend = false;

                try
                {
                    var (result, message) = await Task.Run(connectorToSend.SendPublicSpeakerSharingDataAsync); // Need to keep the result on this context

                    if (result == SharingRequestStates.Error)
                    {
                        HasPublicSpeakerSharingDataToSend = true;

                        connectorToSend.HasErrorMessageToDisplay(message, null, sentSendingRef);
                    }
                }
                catch (Exception ex)
                {
                    HasPublicSpeakerSharingDataToSend = true;

                    connectorToSend.HasErrorMessageToDisplay(ex.ToString(), null, sentSendingRef);
                }
            }
        }
    }
}
