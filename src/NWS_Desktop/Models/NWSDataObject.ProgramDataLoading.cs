/*
 * Holds this part of the congregation view model: lists that start empty and are filled or read
 * elsewhere, plus the startup loading sequence. LoadProgramData runs eight loaders in a fixed
 * order and stops at the first one that reports failure or throws. Alongside the result it returns
 * a timestamped progress log, built from the caller's stopwatch, and an error message.
 * LoadConnections starts the diagnostics connection load on a thread-pool thread and returns
 * without waiting for it.
 */
using GongSolutions.Wpf.DragDrop.Utilities;
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.DataConnection;
using NWS_Desktop.UI_Objects;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows.Threading;
using NWS_Desktop.Models;

    public sealed partial class CongregationDataViewModel : ObservableObject
    {

        #region NWS Data
        /// <summary>
        /// Each entry pairs a date with an integer; every list starts empty rather than null, so
        /// callers can add to it without a null check.
        /// </summary>
        public List<(DateTime, int)> MidweekMeetingScheduleAssignmentsSendToAppDates { get; set; } = new();
        public List<(DateTime, int)> MidweekMeetingScheduleDutiesSendToAppDates { get; set; } = new();
        public List<(DateTime, int)> WeekendMeetingScheduleAssignmentsSendToAppDates { get; set; } = new();
        public List<(DateTime, int)> WeekendMeetingScheduleDutiesSendToAppDates { get; set; } = new();
        public List<int> PersonAuthenticationUpdatePersonIDs { get; set; } = new();
        public List<int> PersonAuthenticationDeletePersonIDs { get; set; } = new();
        #endregion
        #region Config
        #endregion

        private List<FieldServiceSchedule> _fieldServiceSchedules = new();

        private List<Territory> _mapsToUpload = new();
        private List<string> _mapsToDelete = new();

        /// <summary>
        /// This is a public field, not a property, so assigning a new list to it runs no setter
        /// code.
        /// </summary>
        public List<string> PersonsWithPart = new();
        /// <summary>
        /// Unlike the plain lists around it, this collection raises change notifications when items
        /// are added or removed.
        /// </summary>
        private ObservableCollection<AppDataToReceive> _appDataToReceiveList = new();
        private List<Territory> _receivedTerritories = new();
        private List<TerritoryAddressApartment> _receivedNewApartments = new();
        private List<TerritoryAddress> _receivedTerritoryAddressNotes = new();
        private List<TerritoryAddressApartment> _receivedTerritoryAddressApartmentNotes = new();
        #region Feedback
        #endregion
        #region LoadData
        /// <summary>
        /// Returns (success, progress log, error message). It only reads the stopwatch's Elapsed
        /// value and never starts or stops it, so all times are measured from whenever the caller
        /// started it.
        /// </summary>
        public (bool, string, string) LoadProgramData(System.Diagnostics.Stopwatch stopwatch)
        {
            // Header line of the log; each completed step appends a line indented by two spaces
            // below it.
            string setupProgress = stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": " + "LoadProgramData()" + Environment.NewLine;
            bool ok;
            string message;

            // Exceptions from any loader end up in the catch below, so the caller always gets a
            // tuple back instead of an exception.
            try
            {
                // Load Config
                (ok, message) = LoadConfig();
                // On failure the method returns at once and the later loaders never run. For
                // example, if LoadLanguages fails, the log holds only the header, config and
                // settings lines, and the third element is "Load Languages ERROR!", a newline,
                // then the loader's message.
                if (!ok)
                {
                    return (ok, setupProgress, "Load Config ERROR!" + Environment.NewLine + message);
                }
                // A step's OK line is added only after its check passes, so the last OK line in
                // the log names the last step that succeeded.
                setupProgress += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": " + "Load Config OK!" + Environment.NewLine;

                // Load Settings
                (ok, message) = LoadSettings();
                if (!ok)
                {
                    return (ok, setupProgress, "Load Settings ERROR!" + Environment.NewLine + message);
                }
                setupProgress += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": " + "Load Settings OK!" + Environment.NewLine;

                // Load Languages
                (ok, message) = LoadLanguages();
                if (!ok)
                {
                    return (ok, setupProgress, "Load Languages ERROR!" + Environment.NewLine + message);
                }
                setupProgress += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": " + "Load Languages OK!" + Environment.NewLine;

                // Load Program UI
                (ok, message) = LoadProgramUI();
                if (!ok)
                {
                    return (ok, setupProgress, "Load Program UI ERROR!" + Environment.NewLine + message);
                }
                setupProgress += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": " + "Load Program UI OK!" + Environment.NewLine;

                // Load version information
                (ok, message) = LoadVersionInformation();
                if (!ok)
                {
                    return (ok, setupProgress, "Load Version Information ERROR!" + Environment.NewLine + message);
                }
                setupProgress += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": " + "Load Version Information OK!" + Environment.NewLine;

                // Load Congregation Sharing Connection
                (ok, message) = LoadCongregationSharingConnection();
                if (!ok)
                {
                    return (ok, setupProgress, "Load Congregation Sharing Connection ERROR!" + Environment.NewLine + message);
                }
                setupProgress += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": " + "Load Congregation Sharing Connection OK!" + Environment.NewLine;

                // Load NW Publisher app Connection
                (ok, message) = LoadNWPublisherAppConnection();
                if (!ok)
                {
                    return (ok, setupProgress, "Load NW Publisher app Connection ERROR!" + Environment.NewLine + message);
                }
                setupProgress += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": " + "Load NW Publisher app Connection OK!" + Environment.NewLine;

                // Load Public Speaker Sharing Connection
                (ok, message) = LoadPublicSpeakerSharingConnection();
                if (!ok)
                {
                    return (ok, setupProgress, "Load Public Speaker Sharing Connection ERROR!" + Environment.NewLine + message);
                }
                setupProgress += "  " + stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + ": " + "Load Public Speaker Sharing Connection OK!" + Environment.NewLine;
                // An empty third element marks success.
                return (true, setupProgress, "");
            }
            catch (Exception ex)
            {
                // ex.ToString() includes the exception type and stack trace, and the log still
                // holds every step that finished before the throw.
                return (false, setupProgress, "LoadProgramData() ERROR: " + ex.ToString() + Environment.NewLine);
            }
        }
        /// <summary>
        /// Task.Run puts the work on the thread pool. The returned task is neither stored nor
        /// awaited, so this method returns immediately and the loader's result, and any exception
        /// it throws, stay inside that discarded task.
        /// </summary>
        public void LoadConnections()
        {
            Task.Run(() =>
            {
                // Load Diagnostics Connection
                return LoadDiagnosticsConnection();
            });
        }
        #endregion
    }
