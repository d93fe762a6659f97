using LanbeRex.DataConnection;
using LanbeRex.UI_Objects;
using LanbeRex.Views.OtherViews;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace LanbeRex.Models
{
    #region PublicSpeakerSharing
    public partial class BRILEVIODataObject
    {
        public PublicSpeakerSharingConnector PublicSpeakerSharingConnector
        {
            get
            {
                return _publicSpeakerSharingConnector;
            }
            set
            {
                if (_publicSpeakerSharingConnector != value)
                {
                    _publicSpeakerSharingConnector = value;
                    RaisePropertyChanged(nameof(PublicSpeakerSharingConnector));
                }
            }
        }

        /// <summary>
        /// The combined warning shows only to users with Edit access to public talk scheduling,
        /// even when one of the separate flags is set.
        /// </summary>
        public bool ShowAnyPublicSpeakerSharingWarning
        {
            get
            {
                return UserAccess.SchedulePublicTalksAccess == UI_Objects.Enums.ViewAccessTypes.Edit && 
                    (
                    ShowPublicSpeakerSharingRequestsWarning || 
                    ShowPublicSpeakerSharingCongregationsWarning
                    );
            }
        }

        public bool ShowPublicSpeakerSharingRequestsWarning
        {
            get
            {
                return _showPublicSpeakerSharingRequestsWarning;
            }
            set
            {
                if (_showPublicSpeakerSharingRequestsWarning != value)
                {
                    _showPublicSpeakerSharingRequestsWarning = value;
                    RaisePropertyChanged(nameof(ShowPublicSpeakerSharingRequestsWarning));
                    // The combined warning is derived from this flag, so it is raised along with
                    // it.
                    RaisePropertyChanged(nameof(ShowAnyPublicSpeakerSharingWarning));
                }
            }
        }

        public bool ShowPublicSpeakerSharingCongregationsWarning
        {
            get
            {
                return _showPublicSpeakerSharingCongregationsWarning;
            }
            set
            {
                if (_showPublicSpeakerSharingCongregationsWarning != value)
                {
                    _showPublicSpeakerSharingCongregationsWarning = value;
                    RaisePropertyChanged(nameof(ShowPublicSpeakerSharingCongregationsWarning));
                    RaisePropertyChanged(nameof(ShowAnyPublicSpeakerSharingWarning));
                }
            }
        }

        /// <summary>
        /// Sets only the requests warning. The congregations warning is set elsewhere.
        /// </summary>
        public void SetShowPublicSpeakerSharingWarnings()
        {
            ShowPublicSpeakerSharingRequestsWarning = PublicSpeakerRequestsList.Any(x => x.ActionRequired);
        }

        public (bool success, string message) LoadPublicSpeakerSharingConnection()
        {
            try
            {
                PublicSpeakerSharingConnector = new PublicSpeakerSharingConnector(this);

                return (true, "");
            }
            catch (Exception ex)
            {
                return (false, "LoadPublicSpeakerSharingConnection Error: " + ex.ToString());
            }
        }


        /// <summary>
        /// Runs on every timer tick and counts ticks until
        /// ProgramConstants.SEND_SHARING_DATA_DELAY_SECONDS is reached. The name suggests one tick
        /// per second, but the shown code does not set the interval. The timer then stops, and one
        /// send is made if data is still pending.
        /// </summary>
        private async void SendPublicSpeakerSharingDataTimerTick(object sender, EventArgs e)
        {
            _sendPublicSpeakerSharingDataSeconds++;
            if (_sendPublicSpeakerSharingDataSeconds >= ProgramConstants.SEND_SHARING_DATA_DELAY_SECONDS)
            {
                _sendPublicSpeakerSharingDataSeconds = 0;
                _sendPublicSpeakerSharingDataTimer.Stop();

                if (HasPublicSpeakerSharingDataToSend)
                {
                    // The flag is cleared before the send starts. If a change restarts the timer
                    // during the send, it sets the flag again and gets its own later send.
                    HasPublicSpeakerSharingDataToSend = false;
                    await Task.Run(() =>
                    {
                        return PublicSpeakerSharingConnector.SendPublicSpeakerSharingDataToSelectedCircuit(null, false);
                    });
                }
            }
        }

        /// <summary>
        /// Debounces sends. Each change marks data as pending and resets the countdown, so a burst
        /// of changes leads to one send after the delay measured from the last change.
        /// </summary>
        private void StartSendPublicSpeakerSharingDataTimer()
        {
            HasPublicSpeakerSharingDataToSend = true;

            if (_sendPublicSpeakerSharingDataTimer.IsEnabled)
            {
                _sendPublicSpeakerSharingDataSeconds = 0;
            }
            else
            {
                _sendPublicSpeakerSharingDataTimer.Start();
            }
        }

        /// <summary>
        /// Stopping does not clear HasPublicSpeakerSharingDataToSend or the tick counter, so
        /// pending data stays flagged.
        /// </summary>
        public void StopSendPublicSpeakerSharingDataTimer()
        {
            _sendPublicSpeakerSharingDataTimer.Stop();
        }





        public List<AutomaticBackup> AutomaticBackups
        {
            get
            {
                return _automaticBackups;
            }
            set
            {
                if (_automaticBackups != value)
                {
                    _automaticBackups = value;
                    RaisePropertyChanged(nameof(AutomaticBackups));
                }
            }
        }

        /// <summary>
        /// If loading fails, an error dialog is shown on the UI thread and the current
        /// AutomaticBackups value is left unchanged.
        /// </summary>
        public void LoadAutomaticBackups()
        {
            try
            {
                AutomaticBackups = FileReader.LoadAutomaticBackups();
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    new CustomErrorCrashView("LoadAutomaticBackups() - " + ex.ToString())
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    }.ShowDialog();
                });
            }
        }
    }
    #endregion PublicSpeakerSharing




    #region Diagnostics
    public partial class BRILEVIODataObject
    {
        public DiagnosticsReport DiagnosticsReport
        {
            get
            {
                return _diagnosticsReport;
            }
            set
            {
                if (_diagnosticsReport != value)
                {
                    _diagnosticsReport = value;
                    RaisePropertyChanged(nameof(DiagnosticsReport));
                }
            }
        }

        public DiagnosticsConnector DiagnosticsSender
        {
            get
            {
                return _diagnosticsReportSender;
            }
            set
            {
                if (_diagnosticsReportSender != value)
                {
                    _diagnosticsReportSender = value;
                    RaisePropertyChanged(nameof(DiagnosticsSender));
                }
            }
        }


        /// <summary>
        /// CreateDiagnosticsConnectionAsync is not awaited. Errors it raises after its first await
        /// are not caught here, and success is returned before the connection is made.
        /// </summary>
        private (bool success, string message) LoadDiagnosticsConnection()
        {
            try
            {
                DiagnosticsSender = new DataConnection.DiagnosticsConnector(this);
                DiagnosticsSender.CreateDiagnosticsConnectionAsync();

                return (true, "");
            }
            catch (Exception ex)
            {
                return (false, "LoadDiagnosticsConnection Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// With no sender loaded this does nothing, and it still returns true.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> SendDiagnostics()
        {
            if (DiagnosticsSender != null)
            {
                await DiagnosticsSender.SendDiagnostics();
            }

            return true;
        }
    }
    #endregion Diagnostics



    #region Feedback
    public partial class BRILEVIODataObject
    {
        public string FeedbackSelectedCountryCode
        {
            get
            {
                return _feedbackSelectedCountryCode;
            }
            set
            {
                if (_feedbackSelectedCountryCode != value)
                {
                    _feedbackSelectedCountryCode = value;
                    RaisePropertyChanged(nameof(FeedbackSelectedCountryCode));
                }
            }
        }

        public string FeedbackPositiveText
        {
            get
            {
                return _feedbackPositiveText;
            }
            set
            {
                if (_feedbackPositiveText != value)
                {
                    _feedbackPositiveText = value;
                    RaisePropertyChanged(nameof(FeedbackPositiveText));
                    // CanSendFeedback depends on this value, so it is raised too.
                    RaisePropertyChanged(nameof(CanSendFeedback));
                }
            }
        }

        public bool FeedbackAgreeWebsite
        {
            get
            {
                return _feedbackAgreeWebsite;
            }
            set
            {
                if (_feedbackAgreeWebsite != value)
                {
                    _feedbackAgreeWebsite = value;
                    RaisePropertyChanged(nameof(FeedbackAgreeWebsite));
                    // CanSendFeedback depends on this value, so it is raised too.
                    RaisePropertyChanged(nameof(CanSendFeedback));
                }
            }
        }
    }
    #endregion Feedback
}
