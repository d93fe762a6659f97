/*
 * Runs the program's startup sequence and exposes a few pass-through properties. RunStartupChecks
 * loads configuration, settings, program language and colours in that order, and any failure among
 * these four ends startup with a message. It then runs four more checks whose failures are only
 * logged. It returns a success flag, a log with elapsed-time stamps from the caller's stopwatch,
 * and an error message.
 */
using MicroMvvm;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

public sealed partial class CongregationDataViewModel : ObservableObject
{
    /// <summary>
    /// One Random shared by every instance of the view model.
    /// </summary>
    public static readonly Random RandomSource = new Random();

    /// <summary>
    /// Reads and writes IsBusy directly and raises no change notification of its own.
    /// </summary>
    public bool HasSharedDataToSend { get => IsBusy; set => IsBusy = value; }
    public bool HasPublicSpeakerSharingDataToSend { get => IsLoaded; set => IsLoaded = value; }
    public bool HasPublicSpeakerSharingDataToSend1 { get => IsRefreshing; set => IsRefreshing = value; }
    /// <summary>
    /// Stores and returns the same delegate held in LoadTaskFactory.
    /// </summary>
    public Func<Task> SendPublicSpeakerSharingData1 { get => LoadTaskFactory; set => LoadTaskFactory = value; }
    [JsonIgnore]
    public Dictionary<DataTypes, HashSet<SharingDataChangeSource>> PendingSharingDataChangeSources => pendingSharingDataChangeSources;
    [JsonIgnore]
    public HashSet<DataTypes> AppDataTypesToRefreshWithNoItems => appDataTypesWithNoItems;
    [JsonIgnore]
    public HashSet<int> AuthoritativeTerritoryAppRefreshIDs => authoritativeTerritoryRefreshIds;
    /// <summary>
    /// Stored in SelectedTerritory; raises a change for ImportProgressText only when the new value
    /// differs from the stored one.
    /// </summary>
    public string ImportProgressText { get => SelectedTerritory; set { if (SelectedTerritory != value) { SelectedTerritory = value; RaisePropertyChanged(nameof(ImportProgressText)); } } }

    /// <summary>
    /// Reflects the bitness of the running process, not of the operating system.
    /// </summary>
    public string ArchitecturesInstalledText => Environment.Is64BitProcess ? "64-bit (x64)" : "32-bit (x86)";

    public (bool success, string log, string message) RunStartupChecks(Stopwatch stopwatch)
    {
        // Tracks the stage in progress so the outer catch can name where an exception occurred.
        string step = nameof(LoadConfig);
        string log = stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT) + " " + nameof(RunStartupChecks) + Environment.NewLine;

        try
        {
            var (configLoaded, configMessage) = LoadConfig();
            if (!configLoaded)
            {
                // A failed required step logs and returns at once, with the log gathered so far.
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, nameof(RunStartupChecks), DelegateCache.Instance.CreateLookupKey1, true);
                return (false, log, "Failed to read application data file:" + Environment.NewLine + configMessage);
            }
            log += $" {stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT)} {nameof(LoadConfig)}" + Environment.NewLine;

            step = nameof(LoadSettings);

            var (settingsLoaded, settingsMessage) = LoadSettings();
            if (!settingsLoaded)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, nameof(RunStartupChecks), DelegateCache.Instance.CreateLookupKey2, true);
                return (false, log, "Failed to reload application state:" + Environment.NewLine + settingsMessage);
            }
            // A non-empty settings message is added to the log even when loading succeeded.
            if (settingsMessage != string.Empty)
            {
                log += $" {stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT)} {nameof(LoadSettings)}: {settingsMessage}" + Environment.NewLine;
            }
            else
            {
                log += $" {stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT)} {nameof(LoadSettings)}" + Environment.NewLine;
            }

            step = nameof(LoadProgramLanguage);

            var (languageLoaded, languageMessage) = LoadProgramLanguage();
            if (!languageLoaded)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, nameof(RunStartupChecks), DelegateCache.Instance.CreateLookupKey3, true);
                return (false, log, $"Failed to {nameof(LoadProgramLanguage)}:" + Environment.NewLine + languageMessage);
            }
            log += $" {stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT)} {nameof(LoadProgramLanguage)}" + Environment.NewLine;

            step = nameof(LoadAppColors);

            var (colorsLoaded, colorsMessage) = LoadAppColors();
            if (!colorsLoaded)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, nameof(RunStartupChecks), DelegateCache.Instance.CreateLookupKey4, true);
                return (false, log, $"Failed to {nameof(LoadAppColors)}:" + Environment.NewLine + colorsMessage);
            }
            log += $" {stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT)} {nameof(LoadAppColors)}" + Environment.NewLine;

            // Each of the four checks runs even if an earlier one fails. The first item is the
            // label written to the log and the second is the method actually called.
            foreach ((string name, Func<(bool success, string message)> func) in new (string name, Func<(bool success, string message)> func)[]
            {
                ("ValidateCurrentLGU", LoadVersionInformation),
                ("ValidateCurrentPSGC", InitializeSharing),
                ("ValidateUsers", Initialize),
                ("ValidateGISTable", TryStartPublicSpeakerSharing)
            })
            {
                // A per-check catch keeps one throwing check from stopping the rest or failing
                // startup.
                try
                {
                    var (success, message) = func();
                    if (!success)
                    {
                        DiagnosticLogger.WriteErrorLog(name + ": " + message, null, nameof(RunStartupChecks), false);
                    }

                    log += $" {stopwatch.Elapsed.ToString(ProgramConstants.STARTUP_LOG_TIME_FORMAT)}: {name}{(success ? " OK" : " FAILED")}{Environment.NewLine}";
                }
                catch (Exception ex)
                {
                    DiagnosticLogger.WriteErrorLog(name + ": " + ex, ex, nameof(RunStartupChecks), false);
                    // The exception path writes no elapsed time, unlike the success and failure
                    // lines.
                    log += " " + name + " FAILED" + Environment.NewLine;
                }
            }

            // Reports success once the four required steps pass, whatever the later checks
            // returned.
            return (true, log, string.Empty);
        }
        catch (Exception ex)
        {
            // Catches exceptions from the required steps and puts the value of step in the
            // returned message.
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, nameof(RunStartupChecks), () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(ex)), true);
            return (false, log, "Startup failed in " + step + ": " + ex + Environment.NewLine);
        }
    }

    /// <summary>
    /// The program's colours are those of the theme Settings.SelectedTheme names in
    /// ProgramConstants.THEMES; a theme number the list does not hold falls back to the first.
    /// </summary>
    private (bool, string) LoadAppColors()
    {
        // With three themes, a SelectedTheme of 5 is at or past the count and is reset to 0.
        if (Settings.SelectedTheme >= ProgramConstants.THEMES.Count)
        {
            Settings.SelectedTheme = 0;
        }
        // Always reports success with an empty message.
        return (true, string.Empty);
    }

    public void RunInBackground()
    {
        // Starts VerifyStartup on the thread pool without awaiting it, so its result and any
        // exception are not observed here.
        Task.Run(VerifyStartup);
    }
}
