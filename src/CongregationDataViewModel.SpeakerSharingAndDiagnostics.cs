/*
 * Creates the public speaker sharing and diagnostics connectors, each returning a success flag and
 * message instead of throwing. It also drives the shared StatusTimer and sets
 * HasPublicSpeakerSharingDataToSend when speaker sharing data is waiting to be sent.
 */
using NWS_Desktop.DataConnection;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.Views.OtherViews;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using NWS_Desktop.Models;
using DataConnection = NWS_Desktop.DataConnection;

    #region PublicSpeakerSharing
    public sealed partial class CongregationDataViewModel
    {

        public void SetShowPublicSpeakerSharingWarnings()
        {
            // True when any request has ActionRequired set; an empty list gives false.
            ShowPublicSpeakerSharingRequestsWarning = PublicSpeakerRequestsList.Any(x => x.ActionRequired);
        }

        public (bool success, string message) LoadPublicSpeakerSharingConnection()
        {
            try
            {
                PublicSpeakerSharingConnector = new FirestoreSharingService(this);

                return (true, "");
            }
            catch (Exception ex)
            {
                return (false, "LoadPublicSpeakerSharingConnection Error: " + ex.ToString());
            }
        }


        private void StartSendPublicSpeakerSharingDataTimer()
        {
            HasPublicSpeakerSharingDataToSend = true;

            // A running timer is not restarted; PageIndex goes back to 0 instead.
            if (StatusTimer.IsEnabled)
            {
                PageIndex = 0;
            }
            else
            {
                StatusTimer.Start();
            }
        }

        public void StopSendPublicSpeakerSharingDataTimer()
        {
            StatusTimer.Stop();
        }
    }
    #endregion PublicSpeakerSharing




    #region Diagnostics
    public sealed partial class CongregationDataViewModel
    {


        private (bool success, string message) LoadDiagnosticsConnection()
        {
            try
            {
                DiagnosticsSender = new DataConnection.DiagnosticsConnector(this);
                // Called without await, so a true result means only that setup was started, not
                // that the connection is ready.
                DiagnosticsSender.CreateDiagnosticsConnectionAsync();

                return (true, "");
            }
            catch (Exception ex)
            {
                return (false, "LoadDiagnosticsConnection Error: " + ex.ToString());
            }
        }

        public async System.Threading.Tasks.Task<bool> SendDiagnostics()
        {
            // With no sender nothing is sent and true is still returned; an exception from the
            // send reaches the caller.
            if (DiagnosticsSender != null)
            {
                await DiagnosticsSender.SendDiagnostics();
            }

            return true;
        }
    }
    #endregion Diagnostics



    #region Feedback
    public sealed partial class CongregationDataViewModel
    {
    }
    #endregion Feedback
