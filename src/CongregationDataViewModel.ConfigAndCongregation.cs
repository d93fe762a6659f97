/*
 * Loads the app configuration, user settings and the congregation's records (congregation, app,
 * schedule, territory, announcements), keeps them as bindable properties, and reacts to their
 * edits. Most records follow one cycle: Load reads from DataService and returns a (success,
 * message) pair instead of throwing, Set swaps in a record from elsewhere, Create starts an empty
 * one, and each attaches a change handler. The handlers write a fresh UTC timestamp into both
 * DataTimestamps and the record, schedule a sync, set export flags and schedule a log write.
 * Congregation.CongregationSharingEnabled decides whether any record schedules a sync, so
 * Congregation must be loaded before the other setters or handlers run. Several handlers also read
 * CongregationApp.AppEnabled, so CongregationApp must be loaded before edits arrive.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using MicroMvvm;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using SharingStatusTypes = NWS_Desktop.UI_Objects.Enums.SharingStatusTypes;
using ViewAccessTypes = NWS_Desktop.UI_Objects.Enums.ViewAccessTypes;

public sealed partial class CongregationDataViewModel : ObservableObject
{
    /// <summary>
    /// Raises its two notifications only when a different reference is assigned. The second name is
    /// the same one the Congregation setter and OnCongregationChanged raise, so bindings on it
    /// refresh for either change.
    /// </summary>
    public Person MyPerson
    {
        get { return currentPerson; }
        set
        {
            if (currentPerson != value)
            {
                currentPerson = value;
                RaisePropertyChanged(StringResolver.GetString(-280837347));
                RaisePropertyChanged(StringResolver.GetString(-280837278));
            }
        }
    }

    /// <summary>
    /// Takes the first person whose ID matches Settings.SharedPersonID and leaves MyPerson null
    /// when none does. Settings must already be loaded.
    /// </summary>
    private void FindSharedPerson()
    {
        MyPerson = PersonsList.FirstOrDefault(person => person.MatchesPersonIDOrID(Settings.SharedPersonID));
    }

    /// <summary>
    /// Stored in the Progress field. Assigning the current value again raises no notifications.
    /// </summary>
    public double WaitingProgressPercent
    {
        get { return Progress; }
        set
        {
            if (Progress != value)
            {
                Progress = value;
                RaisePropertyChanged(StringResolver.GetString(-280837290));
                RaisePropertyChanged(StringResolver.GetString(-280837451));
            }
        }
    }

    /// <summary>
    /// True only for a strictly positive progress, so 0 or any negative value hides the percentage.
    /// </summary>
    public bool ShowWaitingProgressPercent
    {
        get { return WaitingProgressPercent > 0d; }
    }

    /// <summary>
    /// Stored in the CurrentTerritoryName field, so anything else that writes that field changes
    /// what this property reads.
    /// </summary>
    public string SharingSyncProgressTextMain
    {
        get { return CurrentTerritoryName; }
        set
        {
            if (CurrentTerritoryName != value)
            {
                CurrentTerritoryName = value;
                RaisePropertyChanged(StringResolver.GetString(-280837484));
            }
        }
    }

    /// <summary>
    /// Stored in the CurrentCongregationName field and notifies only on an actual change.
    /// </summary>
    public string SharingSyncProgressTextSecondary
    {
        get { return CurrentCongregationName; }
        set
        {
            if (CurrentCongregationName != value)
            {
                CurrentCongregationName = value;
                RaisePropertyChanged(StringResolver.GetString(-280837386));
            }
        }
    }

    public AppConfigurationData Config
    {
        get { return config; }
        set
        {
            if (config != value)
            {
                config = value;
                RaisePropertyChanged(StringResolver.GetString(-280837409));
            }
        }
    }

    /// <summary>
    /// DataService.Dispatch returns the message first and the configuration second. Success depends
    /// only on whether a configuration came back: a null one returns the service's message with
    /// false, and a non-null one returns true with an empty message, dropping any message the
    /// service gave.
    /// </summary>
    public (bool, string) LoadConfig()
    {
        string message = string.Empty;
        (string, AppConfigurationData) result = DataService.Dispatch();
        message = result.Item1;
        Config = result.Item2;
        if (Config == null)
        {
            return (false, message);
        }
        return (true, string.Empty);
    }

    public Settings Settings
    {
        get { return settings; }
        set
        {
            if (settings != value)
            {
                settings = value;
                RaisePropertyChanged(StringResolver.GetString(-280762805));
            }
        }
    }

    /// <summary>
    /// Loads settings inside a diagnostic operation, then normalizes a few values before returning.
    /// A null result sets PasswordValid so no password prompt blocks the program, and it returns a
    /// fixed failure text instead of the service message.
    /// </summary>
    public (bool, string) LoadSettings()
    {
        string message = string.Empty;
        using (DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280992499), null, null, true, false))
        {
            (Settings, string) result = DataService.LoadSettings();
            Settings = result.Item1;
            message = result.Item2;
        }
        if (Settings is null)
        {
            PasswordValid = true;
            return (false, StringResolver.GetString(-280837598));
        }
        // The record is remembered for diagnostics and its handler is attached before the
        // normalizing assignments below.
        DiagnosticLogHelper.RememberRecord(Settings);
        Settings.PropertyChanged += PropertyChangeHandler52;
        using (DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280992499), null, null, false, false))
        {
            // A window last closed while minimized would otherwise reopen minimized, so it is
            // reset to Normal.
            if (Settings.LastWindowState == WindowState.Minimized)
            {
                Settings.LastWindowState = WindowState.Normal;
            }
        }
        // Without password protection there is nothing to check, so the password counts as already
        // valid. With protection on, PasswordValid is left as it was.
        if (!Settings.PasswordProtectProgram)
        {
            PasswordValid = true;
        }
        // An empty or whitespace GUID gets a new one, so every settings record has an identifier
        // from its first load.
        if (string.IsNullOrWhiteSpace(Settings.GUID))
        {
            Settings.GUID = Guid.NewGuid().ToString();
        }
        // An unset reminder date (DateTime.MinValue) starts the backup reminder count at the
        // current UTC time instead of at year one.
        if (Settings.LastBackupReminder == default(DateTime))
        {
            Settings.LastBackupReminder = DateTime.UtcNow;
        }
        // A format shorter than ten characters is replaced by the default. For example, "d/M/yy"
        // (6 characters) is replaced, while a ten-character pattern is kept.
        if (Settings.ShortDateFormat.Length < 10)
        {
            Settings.ShortDateFormat = StringResolver.GetString(-280813905);
        }
        return (true, message);
    }

    /// <summary>
    /// Records which setting changed, enables saving and schedules a log write.
    /// </summary>
    private void OnSettingsChanged(object sender, PropertyChangedEventArgs e)
    {
        DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);
        IsSaveEnabled = true;
        ScheduleLogWrite();
    }

    public Congregation Congregation
    {
        get { return congregation; }
        set
        {
            if (congregation != value)
            {
                congregation = value;
                RaisePropertyChanged(StringResolver.GetString(-280763014));
                RaisePropertyChanged(StringResolver.GetString(-280837278));
            }
        }
    }

    /// <summary>
    /// Loads the congregation and attaches its handler, then loads user access and the congregation
    /// language, in that order. The first failing step returns its own heading, a newline and that
    /// step's message, so a user-access failure skips the language load. Any exception is written
    /// to the diagnostic log and returned as a failure with the exception text appended.
    /// Congregation stays assigned even when a later step fails.
    /// </summary>
    public (bool, string) LoadCongregation(bool reload)
    {
        try
        {
            Congregation = DataService.LoadCongregation(ProgramConstants.MY_DATA_FOLDER, reload);
            DiagnosticLogHelper.RememberRecord(Congregation);
            Congregation.PropertyChanged += PropertyChangeHandler01;
            bool success = false;
            string message = string.Empty;
            (success, message) = LoadUserAccess(reload);
            if (!success)
            {
                return (success, StringResolver.GetString(-280837625) + Environment.NewLine + message);
            }
            (success, message) = LoadCongregationLanguage();
            if (!success)
            {
                return (success, StringResolver.GetString(-280837531) + Environment.NewLine + message);
            }
            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, StringResolver.GetString(-280989683), () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(ex)), true);
            return (false, StringResolver.GetString(-280837561) + ex);
        }
    }

    /// <summary>
    /// A null argument does nothing. With fromSync true the incoming record keeps its own timestamp
    /// and no new sync is scheduled. Otherwise it is stamped now and, when sharing is on, a sync is
    /// queued.
    /// </summary>
    public void SetCongregation(Congregation newCongregation, bool fromSync)
    {
        if (newCongregation != null)
        {
            Congregation = newCongregation;
            if (!fromSync)
            {
                DataTimestamps.CongregationTimestamp = HelperMethods.GetTimestampUtcNow;
                Congregation.Timestamp = DataTimestamps.CongregationTimestamp;
                if (Congregation.CongregationSharingEnabled)
                {
                    ScheduleSync();
                }
            }
            DiagnosticLogHelper.RememberRecord(Congregation);
            Congregation.PropertyChanged += PropertyChangeHandler01;
            IsExportEnabled = true;
            ScheduleLogWrite();
            DiagnosticLogger.RecordObjectChange(this, newCongregation, false, fromSync, false);
            // Raised even when the setter above raised nothing because the same reference was
            // passed in.
            RaisePropertyChanged(StringResolver.GetString(-280763014));
        }
    }

    /// <summary>
    /// Reacts to every edit of the congregation record. It raises the shared notification for three
    /// properties, and one property returns early, skipping timestamps, sync and export flags.
    /// Otherwise it restamps the record, may queue a sync, copies this year's meeting day or time
    /// into next year's, and marks person fields for the app. When public speaker sharing is on and
    /// the user can edit public talks, it also queues a speaker sync.
    /// </summary>
    private void OnCongregationChanged(object sender, PropertyChangedEventArgs e)
    {
        DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);
        Congregation changed = (Congregation)sender;
        if (e.PropertyName == StringResolver.GetString(-280937035) || e.PropertyName == StringResolver.GetString(-280937082) || e.PropertyName == StringResolver.GetString(-280929242))
        {
            RaisePropertyChanged(StringResolver.GetString(-280837278));
        }
        if (e.PropertyName == StringResolver.GetString(-280761556))
        {
            return;
        }
        // This property affects four other displayed values, so each gets its own notification.
        if (e.PropertyName == StringResolver.GetString(-280761904))
        {
            RaisePropertyChanged(StringResolver.GetString(-280834652));
            RaisePropertyChanged(StringResolver.GetString(-280834629));
            RaisePropertyChanged(StringResolver.GetString(-280834585));
            RaisePropertyChanged(StringResolver.GetString(-280834566));
        }
        else if (e.PropertyName == StringResolver.GetString(-280931805))
        {
            // A language change reloads the language texts and then relabels every custom caption
            // in the territory, congregation and schedule records from them.
            LoadCongregationLanguage();
            if (changed != null && changed.LanguageCode != StringResolver.GetString(-280940379))
            {
                // Dispatcher.Invoke runs the reminder on the UI thread and waits for it. It is
                // skipped when the new code equals one fixed language code.
                Application.Current.Dispatcher.Invoke(new Action(ShowTranslationReminder));
            }
            CongregationTerritory.CustomTerritoryNotes1 = CongregationLanguageUI.Notes;
            CongregationTerritory.CustomTerritoryNotes2 = CongregationLanguageUI.Custom;
            Congregation.CustomPersonInformation1 = CongregationLanguageUI.CustomInformation;
            // The seven spiritual captions share one translated base text and differ only by the
            // resolved suffix appended to each.
            Congregation.CustomPersonSpiritual1 = CongregationLanguageUI.CustomSpiritual + StringResolver.GetString(-280821061);
            Congregation.CustomPersonSpiritual2 = CongregationLanguageUI.CustomSpiritual + StringResolver.GetString(-280821118);
            Congregation.CustomPersonSpiritual3 = CongregationLanguageUI.CustomSpiritual + StringResolver.GetString(-280821099);
            Congregation.CustomPersonSpiritual4 = CongregationLanguageUI.CustomSpiritual + StringResolver.GetString(-280821092);
            Congregation.CustomPersonSpiritual5 = CongregationLanguageUI.CustomSpiritual + StringResolver.GetString(-280834604);
            Congregation.CustomPersonSpiritual6 = CongregationLanguageUI.CustomSpiritual + StringResolver.GetString(-280834593);
            Congregation.CustomPersonSpiritual7 = CongregationLanguageUI.CustomSpiritual + StringResolver.GetString(-280834778);
            CongregationSchedule.CustomFSAssignmentName = CongregationLanguageUI.Custom;
            CongregationSchedule.Duty1Name = CongregationLanguageUI.Attendants;
            CongregationSchedule.Duty2Name = CongregationLanguageUI.Security;
            // Unlike the other duties, this name is a fixed resolved string rather than a text
            // from CongregationLanguageUI.
            CongregationSchedule.Duty3Name = StringResolver.GetString(-280818121);
            CongregationSchedule.Duty4Name = CongregationLanguageUI.Microphones;
            CongregationSchedule.Duty5Name = CongregationLanguageUI.AudioVideo;
            CongregationSchedule.Duty6Name = CongregationLanguageUI.Platform;
            CongregationSchedule.Duty7Name = CongregationLanguageUI.Custom + StringResolver.GetString(-280821061);
            CongregationSchedule.Duty8Name = CongregationLanguageUI.Custom + StringResolver.GetString(-280821118);
            CongregationSchedule.Duty9Name = CongregationLanguageUI.Custom + StringResolver.GetString(-280821099);
            CongregationSchedule.CustomWatchtowerReader = CongregationLanguageUI.WatchtowerReader;
            CongregationSchedule.CustomWeekendAssignment1 = CongregationLanguageUI.ClosingPrayer;
            CongregationSchedule.CleaningType1 = CongregationLanguageUI.CleaningLightCleaning;
            CongregationSchedule.CleaningType2 = CongregationLanguageUI.CleaningThoroughCleaning;
            CongregationSchedule.CleaningType3 = CongregationLanguageUI.CleaningMonthlyCleaning;
            CongregationSchedule.CleaningType4 = CongregationLanguageUI.CleaningMajorCleaning;
            CongregationSchedule.GardenCareType1 = CongregationLanguageUI.GardenCare;
            CongregationSchedule.GardenCareType2 = CongregationLanguageUI.Lawn;
            // Email templates for the new language are loaded and each is saved through
            // SaveEmailTemplate with false as its second argument.
            List<EmailTemplate> templates = DataService.LoadEmailTemplates(Congregation.LanguageCode);
            foreach (EmailTemplate template in templates)
            {
                SaveEmailTemplate(template, false);
            }
        }
        // Every change except the early-return property reaches this point, including a language
        // change, so it is stamped and may trigger a sync.
        DataTimestamps.CongregationTimestamp = HelperMethods.GetTimestampUtcNow;
        Congregation.Timestamp = DataTimestamps.CongregationTimestamp;
        if (Congregation.CongregationSharingEnabled)
        {
            ScheduleSync();
        }
        // Editing this year's meeting day or time overwrites the matching next-year value. Editing
        // a next-year value directly leaves this year's value alone.
        if (e.PropertyName == StringResolver.GetString(-280931817))
        {
            Congregation.MidweekMeetingDayNextYear = Congregation.MidweekMeetingDay;
        }
        else if (e.PropertyName == StringResolver.GetString(-280928889))
        {
            Congregation.MidweekMeetingTimeNextYear = Congregation.MidweekMeetingTime;
        }
        else if (e.PropertyName == StringResolver.GetString(-280931761))
        {
            Congregation.WeekendMeetingDayNextYear = Congregation.WeekendMeetingDay;
        }
        else if (e.PropertyName == StringResolver.GetString(-280928775))
        {
            Congregation.WeekendMeetingTimeNextYear = Congregation.WeekendMeetingTime;
        }
        // Only fields listed in DataExportHelper.PersonFieldNames flag the record for the app, and
        // only while the app is enabled.
        if (CongregationApp.AppEnabled && DataExportHelper.PersonFieldNames.Contains(e.PropertyName))
        {
            Congregation.SendToApp = true;
        }
        if (CongregationSchedule.PublicSpeakerSharingEnabled && UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit)
        {
            QueuePublicSpeakerSharingSync();
        }
        IsExportEnabled = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Creates an empty congregation inside a diagnostic operation and logs it as a new object.
    /// Unlike SetCongregation, it neither stamps the record nor schedules a sync.
    /// </summary>
    public void CreateCongregation()
    {
        using (DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280834775), null, null, false, false))
        {
            Congregation = new Congregation();
            DiagnosticLogHelper.RememberRecord(Congregation);
            Congregation.PropertyChanged += PropertyChangeHandler01;
            DiagnosticLogger.RecordObjectChange(this, Congregation, true, false, false);
            IsExportEnabled = true;
            ScheduleLogWrite();
        }
    }

    /// <summary>
    /// Writes one UTC timestamp to both DataTimestamps and the record, so the two always hold the
    /// same value after the call.
    /// </summary>
    public void TouchCongregationTimestamp()
    {
        DataTimestamps.CongregationTimestamp = HelperMethods.GetTimestampUtcNow;
        Congregation.Timestamp = DataTimestamps.CongregationTimestamp;
    }

    public string GetCongregationCountry
    {
        // Looks up the country with the IsCurrentCountryEntry predicate and falls back to a fixed
        // resolved string when the lookup yields no name.
        get { return UI.Countries.FirstOrDefault(IsCurrentCountryEntry).Value ?? StringResolver.GetString(-280834816); }
    }

    public string GetCongregationCountryEnglish
    {
        // Matches the congregation's CountryCode exactly and returns an empty string when no
        // English name is found.
        get { return UI.CountriesEnglish.FirstOrDefault(country => country.Key == Congregation.CountryCode).Value ?? string.Empty; }
    }

    public string GetCongregationCountryDetectedEnglish
    {
        // Uses the IsCurrentCountryKey predicate instead of the congregation's code, with an empty
        // string as the fallback.
        get { return UI.CountriesEnglish.FirstOrDefault(IsCurrentCountryKey).Value ?? string.Empty; }
    }

    public bool HasCongregationCountry
    {
        // True when any localized country entry has the congregation's code as its key.
        get { return UI.Countries.Any(country => country.Key == Congregation.CountryCode); }
    }

    public bool ShowRegions
    {
        // Regions apply to one country code only, and every other code hides them.
        get { return Congregation.CountryCode == StringResolver.GetString(-281008441); }
    }

    /// <summary>
    /// All four conditions must hold. Because of ?., a null SharingConnector1 makes the status
    /// check false, so removal is not offered without a connector.
    /// </summary>
    public bool CanRemoveCongregationFromSharing
    {
        get
        {
            return Congregation.CongregationSharingEnabled && UserAccess.CongregationAdministration == ViewAccessTypes.Edit && !Congregation.ExportedForCO && SharingConnector1?.SharingStatus == SharingStatusTypes.Connected;
        }
    }

    /// <summary>
    /// Applies only to congregation administrators with sharing on, and everyone else gets false. A
    /// missing change date, or one whose allowed period has ended, returns true. If the password
    /// changed 6 months ago and the period is 1 year, the limit falls 6 months in the future, so
    /// the result depends only on whether Settings.TransferKey is blank.
    /// </summary>
    public bool ShouldChangeCongregationSharingPassword
    {
        get
        {
            if (Congregation.CongregationSharingEnabled && UserAccess.CongregationAdministration == ViewAccessTypes.Edit)
            {
                if (Congregation.SharingPasswordLastChangedDate.HasValue && Congregation.SharingPasswordLastChangedDate.Value.AddYears(ProgramConstants.CONGREGATION_SHARING_PASSWORD_CHANGE_YEARS) >= DateTime.Now)
                {
                    return string.IsNullOrWhiteSpace(Settings.TransferKey);
                }
                return true;
            }
            return false;
        }
    }

    public CongregationApp CongregationApp
    {
        get { return congregationApp; }
        set
        {
            if (congregationApp != value)
            {
                congregationApp = value;
                RaisePropertyChanged(StringResolver.GetString(-280763212));
            }
        }
    }

    /// <summary>
    /// Loads the app record and attaches PropertyChangeHandler02. Any exception is logged and
    /// returned as a failure with the exception text appended after a fixed heading.
    /// </summary>
    public (bool, string) LoadCongregationApp(bool reload)
    {
        try
        {
            CongregationApp = DataService.LoadCongregationApp(ProgramConstants.MY_DATA_FOLDER, reload);
            DiagnosticLogHelper.RememberRecord(CongregationApp);
            CongregationApp.PropertyChanged += PropertyChangeHandler02;
            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, StringResolver.GetString(-280989624), () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(ex)), true);
            return (false, StringResolver.GetString(-280834693) + ex);
        }
    }

    /// <summary>
    /// Same pattern as SetCongregation: null is ignored, and fromSync skips stamping and sync
    /// scheduling. Congregation must already be loaded because its sharing flag is read. Afterwards
    /// it sets IsSearchVisible and raises the notification unconditionally.
    /// </summary>
    public void SetCongregationApp(CongregationApp newCongregationApp, bool fromSync)
    {
        if (newCongregationApp != null)
        {
            CongregationApp = newCongregationApp;
            if (!fromSync)
            {
                DataTimestamps.CongregationAppTimestamp = HelperMethods.GetTimestampUtcNow;
                CongregationApp.Timestamp = DataTimestamps.CongregationAppTimestamp;
                if (Congregation.CongregationSharingEnabled)
                {
                    ScheduleSync();
                }
            }
            DiagnosticLogHelper.RememberRecord(CongregationApp);
            CongregationApp.PropertyChanged += PropertyChangeHandler02;
            IsSearchVisible = true;
            ScheduleLogWrite();
            DiagnosticLogger.RecordObjectChange(this, newCongregationApp, false, fromSync, false);
            RaisePropertyChanged(StringResolver.GetString(-280763212));
        }
    }

    /// <summary>
    /// Starts an empty app record, attaches its handler and logs it as new without stamping it or
    /// scheduling a sync.
    /// </summary>
    public void CreateCongregationApp()
    {
        using (DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280834897), null, null, false, false))
        {
            CongregationApp = new CongregationApp();
            DiagnosticLogHelper.RememberRecord(CongregationApp);
            CongregationApp.PropertyChanged += PropertyChangeHandler02;
            DiagnosticLogger.RecordObjectChange(this, CongregationApp, true, false, false);
            IsSearchVisible = true;
            ScheduleLogWrite();
        }
    }

    /// <summary>
    /// Keeps DataTimestamps.CongregationAppTimestamp and the record's own Timestamp equal.
    /// </summary>
    public void TouchCongregationAppTimestamp()
    {
        DataTimestamps.CongregationAppTimestamp = HelperMethods.GetTimestampUtcNow;
        CongregationApp.Timestamp = DataTimestamps.CongregationAppTimestamp;
    }

    /// <summary>
    /// Requires the app enabled, administrator edit access and a congregation not exported for CO.
    /// With sharing off the connection state is ignored, and with sharing on the connector must be
    /// non-null and Connected.
    /// </summary>
    public bool CanDisableApp
    {
        get
        {
            return CongregationApp.AppEnabled && UserAccess.CongregationAdministration == ViewAccessTypes.Edit && !Congregation.ExportedForCO && (!Congregation.CongregationSharingEnabled || SharingConnector1?.SharingStatus == SharingStatusTypes.Connected);
        }
    }

    public CongregationSchedule CongregationSchedule
    {
        get { return congregationSchedule; }
        set
        {
            if (congregationSchedule != value)
            {
                congregationSchedule = value;
                RaisePropertyChanged(StringResolver.GetString(-280763174));
            }
        }
    }

    /// <summary>
    /// Loads the schedule and attaches PropertyChangeHandler03. Failures are logged and returned
    /// with the exception text instead of being thrown.
    /// </summary>
    public (bool, string) LoadCongregationSchedule(bool reload)
    {
        try
        {
            CongregationSchedule = DataService.LoadCongregationSchedule(ProgramConstants.MY_DATA_FOLDER, reload);
            DiagnosticLogHelper.RememberRecord(CongregationSchedule);
            CongregationSchedule.PropertyChanged += PropertyChangeHandler03;
            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, StringResolver.GetString(-280988769), () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(ex)), true);
            return (false, StringResolver.GetString(-280834941) + ex);
        }
    }

    /// <summary>
    /// Null is ignored, and fromSync skips stamping and sync scheduling. FlagState01 is set for
    /// both synced and local replacements.
    /// </summary>
    public void SetCongregationSchedule(CongregationSchedule newCongregationSchedule, bool fromSync)
    {
        if (newCongregationSchedule != null)
        {
            CongregationSchedule = newCongregationSchedule;
            if (!fromSync)
            {
                DataTimestamps.CongregationScheduleTimestamp = HelperMethods.GetTimestampUtcNow;
                CongregationSchedule.Timestamp = DataTimestamps.CongregationScheduleTimestamp;
                if (Congregation.CongregationSharingEnabled)
                {
                    ScheduleSync();
                }
            }
            DiagnosticLogHelper.RememberRecord(CongregationSchedule);
            CongregationSchedule.PropertyChanged += PropertyChangeHandler03;
            FlagState01 = true;
            ScheduleLogWrite();
            DiagnosticLogger.RecordObjectChange(this, newCongregationSchedule, false, fromSync, false);
            RaisePropertyChanged(StringResolver.GetString(-280763174));
        }
    }

    /// <summary>
    /// Every schedule edit restamps the record first. The property name goes into DeleteLog unless
    /// it is one of two excluded names. Sync, app export (only for names in CongregationFieldNames)
    /// and public speaker sharing are then queued under the same conditions as for the
    /// congregation.
    /// </summary>
    private void OnCongregationScheduleChanged(object sender, PropertyChangedEventArgs e)
    {
        DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);
        DataTimestamps.CongregationScheduleTimestamp = HelperMethods.GetTimestampUtcNow;
        CongregationSchedule.Timestamp = DataTimestamps.CongregationScheduleTimestamp;
        if (e.PropertyName != StringResolver.GetString(-280920001) && e.PropertyName != StringResolver.GetString(-280834907))
        {
            CongregationSchedule.DeleteLog = e.PropertyName;
        }
        if (Congregation.CongregationSharingEnabled)
        {
            ScheduleSync();
        }
        if (CongregationApp.AppEnabled && DataExportHelper.CongregationFieldNames.Contains(e.PropertyName))
        {
            CongregationSchedule.SendToApp = true;
        }
        if (CongregationSchedule.PublicSpeakerSharingEnabled && UserAccess.SchedulePublicTalksAccess == ViewAccessTypes.Edit)
        {
            QueuePublicSpeakerSharingSync();
        }
        FlagState01 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Creates an empty schedule, logs it as new and sets FlagState01, without a timestamp or sync.
    /// </summary>
    public void CreateCongregationSchedule()
    {
        using (DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280834840), null, null, false, false))
        {
            CongregationSchedule = new CongregationSchedule();
            DiagnosticLogHelper.RememberRecord(CongregationSchedule);
            CongregationSchedule.PropertyChanged += PropertyChangeHandler03;
            DiagnosticLogger.RecordObjectChange(this, CongregationSchedule, true, false, false);
            FlagState01 = true;
            ScheduleLogWrite();
        }
    }

    /// <summary>
    /// Keeps DataTimestamps.CongregationScheduleTimestamp and the schedule's Timestamp equal.
    /// </summary>
    public void TouchCongregationScheduleTimestamp()
    {
        DataTimestamps.CongregationScheduleTimestamp = HelperMethods.GetTimestampUtcNow;
        CongregationSchedule.Timestamp = DataTimestamps.CongregationScheduleTimestamp;
    }

    public CongregationTerritory CongregationTerritory
    {
        get { return congregationTerritory; }
        set
        {
            if (congregationTerritory != value)
            {
                congregationTerritory = value;
                RaisePropertyChanged(StringResolver.GetString(-280763329));
            }
        }
    }

    /// <summary>
    /// Loads the territory record and attaches PropertyChangeHandler04, turning any exception into
    /// a logged failure result.
    /// </summary>
    public (bool, string) LoadCongregationTerritory(bool reload)
    {
        try
        {
            CongregationTerritory = DataService.LoadCongregationTerritory(ProgramConstants.MY_DATA_FOLDER, reload);
            DiagnosticLogHelper.RememberRecord(CongregationTerritory);
            CongregationTerritory.PropertyChanged += PropertyChangeHandler04;
            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, StringResolver.GetString(-280988888), () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(ex)), true);
            return (false, StringResolver.GetString(-280834869) + ex);
        }
    }

    /// <summary>
    /// Null is ignored, and fromSync skips stamping and sync scheduling. FlagState02 is set
    /// whichever way the record arrived.
    /// </summary>
    public void SetCongregationTerritory(CongregationTerritory newCongregationTerritory, bool fromSync)
    {
        if (newCongregationTerritory != null)
        {
            CongregationTerritory = newCongregationTerritory;
            if (!fromSync)
            {
                DataTimestamps.CongregationTerritoryTimestamp = HelperMethods.GetTimestampUtcNow;
                CongregationTerritory.Timestamp = DataTimestamps.CongregationTerritoryTimestamp;
                if (Congregation.CongregationSharingEnabled)
                {
                    ScheduleSync();
                }
            }
            DiagnosticLogHelper.RememberRecord(CongregationTerritory);
            CongregationTerritory.PropertyChanged += PropertyChangeHandler04;
            FlagState02 = true;
            ScheduleLogWrite();
            DiagnosticLogger.RecordObjectChange(this, newCongregationTerritory, false, fromSync, false);
            RaisePropertyChanged(StringResolver.GetString(-280763329));
        }
    }

    /// <summary>
    /// Follows the schedule handler's steps but sets FlagState02 and never queues public speaker
    /// sharing.
    /// </summary>
    private void OnCongregationTerritoryChanged(object sender, PropertyChangedEventArgs e)
    {
        DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);
        DataTimestamps.CongregationTerritoryTimestamp = HelperMethods.GetTimestampUtcNow;
        CongregationTerritory.Timestamp = DataTimestamps.CongregationTerritoryTimestamp;
        if (e.PropertyName != StringResolver.GetString(-280920001) && e.PropertyName != StringResolver.GetString(-280834907))
        {
            CongregationTerritory.DeleteLog = e.PropertyName;
        }
        if (Congregation.CongregationSharingEnabled)
        {
            ScheduleSync();
        }
        // Territory fields reach the app only when the app is enabled and also set to show
        // territories.
        if (CongregationApp.AppEnabled && CongregationApp.AppShowTerritories && DataExportHelper.TerritoryFieldNames.Contains(e.PropertyName))
        {
            CongregationTerritory.SendToApp = true;
        }
        FlagState02 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Creates an empty territory, logs it as new and sets FlagState02, without a timestamp or
    /// sync.
    /// </summary>
    public void CreateCongregationTerritory()
    {
        using (DiagnosticLogHelper.BeginOperation(StringResolver.GetString(-280835021), null, null, false, false))
        {
            CongregationTerritory = new CongregationTerritory();
            DiagnosticLogHelper.RememberRecord(CongregationTerritory);
            CongregationTerritory.PropertyChanged += PropertyChangeHandler04;
            DiagnosticLogger.RecordObjectChange(this, CongregationTerritory, true, false, false);
            FlagState02 = true;
            ScheduleLogWrite();
        }
    }

    /// <summary>
    /// Keeps DataTimestamps.CongregationTerritoryTimestamp and the territory's Timestamp equal.
    /// </summary>
    public void TouchCongregationTerritoryTimestamp()
    {
        DataTimestamps.CongregationTerritoryTimestamp = HelperMethods.GetTimestampUtcNow;
        CongregationTerritory.Timestamp = DataTimestamps.CongregationTerritoryTimestamp;
    }

    /// <summary>
    /// Returns the name of the first language with that ID, or an empty string when none matches.
    /// </summary>
    public string GetAddressLanguageName(int id)
    {
        Language language = TerritoryAddressLanguages.FirstOrDefault(item => item.ID == id);
        if (language != null)
        {
            return language.Name;
        }
        return string.Empty;
    }

    /// <summary>
    /// Replacing the collection raises two notifications. Adding items to the existing collection
    /// does not go through this setter.
    /// </summary>
    public ObservableCollection<CongregationAnnouncement> CongregationAnnouncements
    {
        get { return announcements; }
        set
        {
            if (announcements != value)
            {
                announcements = value;
                RaisePropertyChanged(StringResolver.GetString(-280835043));
                RaisePropertyChanged(StringResolver.GetString(-280834947));
            }
        }
    }

    /// <summary>
    /// Builds a new list on every read, holding only announcements that DelegateCache accepts as
    /// active, ordered by Order. OrderBy is a stable sort, so announcements with equal Order keep
    /// their collection order.
    /// </summary>
    public List<CongregationAnnouncement> CongregationAnnouncementsList
    {
        get { return CongregationAnnouncements.Where(DelegateCache.Instance.IsAnnouncementActive).OrderBy(announcement => announcement.Order).ToList(); }
    }

    /// <summary>
    /// Each loaded announcement is either expired or added to the bound collection. An expired one
    /// is logged, sets FlagState04 and schedules a log write for each such item, and is never
    /// added. Notifications are raised once after the loop. An exception part-way leaves the
    /// announcements added so far in the collection.
    /// </summary>
    public (bool, string) LoadCongregationAnnouncements(bool reload)
    {
        try
        {
            List<CongregationAnnouncement> loaded = DataService.LoadAnnouncements(ProgramConstants.MY_DATA_FOLDER, reload);
            foreach (CongregationAnnouncement announcement in loaded)
            {
                if (AccessRules.IsValidPastDate(announcement.ExpiryDate))
                {
                    DiagnosticLogger.RecordExpiredObject(this, announcement);
                    FlagState04 = true;
                    ScheduleLogWrite();
                }
                else
                {
                    DiagnosticLogHelper.RememberRecord(announcement);
                    announcement.PropertyChanged += announcementChangedHandler;
                    // The collection is bound to the UI, so the add is marshalled to the UI thread
                    // and waits until it completes.
                    Application.Current.Dispatcher.Invoke(() => CongregationAnnouncements.Add(announcement));
                }
            }
            RaisePropertyChanged(StringResolver.GetString(-280835043));
            RaisePropertyChanged(StringResolver.GetString(-280834947));
            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, StringResolver.GetString(-280988863), () => new FailureResult2<JObject>(DiagnosticLogHelper.CaptureFailure(ex)), true);
            return (false, StringResolver.GetString(-280834983) + ex);
        }
    }
}
