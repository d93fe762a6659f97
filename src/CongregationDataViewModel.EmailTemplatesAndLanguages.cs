/*
 * Loads, adds, edits, soft-deletes and re-stamps email templates and devices held in bound
 * observable collections. It also loads the program and congregation languages with their culture,
 * UI text, outlines and songs, and holds version overview and release-note text. Loaded items
 * whose expiry date is a valid past date are logged and skipped instead of added, and collection
 * additions go through the WPF dispatcher so bound lists change on the UI thread. Template changes
 * share EmailTemplatesTimestamp, and custom templates changed while congregation sharing is on
 * also call ScheduleSync; each template change sets FlagState47, and each device load or change
 * sets FlagState46, then calls ScheduleLogWrite. LoadCongregationLanguage reads ProgramLanguage
 * and Languages without null checks, so LoadProgramLanguage must succeed first. The loaders report
 * failure as a (Success, Error) tuple instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.Helpers;
using System.Text.Json;
using System.Text.Json.Serialization;
using static NWS_Desktop.Helpers.HelperMethods;
using MicroMvvm;
using System.Globalization;

public sealed partial class CongregationDataViewModel : ObservableObject
{
    /// <summary>
    /// Returns true if no issues were found.
    /// If returns false, writes a failure entry to the diagnostic log and returns the error.
    /// </summary>
    public (bool Success, string Error) LoadEmailTemplates(bool IsAutomaticSyncEnabled)
    {
        // Both loads run inside one try, so an exception from either logs a failure checkpoint and
        // returns (false, message) with whatever templates were already added still in
        // EmailTemplates.
        try
        {
            // These templates come from the local data folder, with the sync flag passed through
            // unchanged to the data service.
            List<EmailTemplate> emailTemplates = DataService.LoadEmailTemplates(ProgramConstants.MY_DATA_FOLDER, IsAutomaticSyncEnabled);
            foreach (EmailTemplate emailTemplate in emailTemplates)
            {
                // An expired template is recorded and never added or subscribed; FlagState47 and a
                // scheduled log write follow, the same as for any other template change.
                if (AccessRules.IsValidPastDate(emailTemplate.ExpiryDate))
                {
                    DiagnosticLogger.RecordExpiredObject(this, emailTemplate);
                    FlagState47 = true;
                    ScheduleLogWrite();
                }
                else
                {
                    // Kept templates are remembered and subscribed before being added, so edits
                    // made after loading reach PropertyChangeHandler48.
                    DiagnosticLogHelper.RememberRecord(emailTemplate);
                    emailTemplate.PropertyChanged += PropertyChangeHandler48;
                    // Dispatcher.Invoke is synchronous, so each template is in the collection on
                    // the UI thread before the loop moves to the next one.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        EmailTemplates.Add(emailTemplate);
                    });
                }
            }

            // Templates for the congregation's language code are added with no expiry check, no
            // RememberRecord and no PropertyChanged subscription, so edits to them are not stamped
            // by the handler.
            foreach (EmailTemplate emailTemplate in DataService.LoadEmailTemplates(Congregation.LanguageCode))
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    EmailTemplates.Add(emailTemplate);
                });
            }

            // EmailTemplatesList, CustomEmailTemplates and SelectedTemplate derive from
            // EmailTemplates, so each is re-notified after the bulk add.
            RaisePropertyChanged(nameof(EmailTemplates));
            RaisePropertyChanged(nameof(EmailTemplatesList));
            RaisePropertyChanged(nameof(CustomEmailTemplates));
            RaisePropertyChanged("SelectedTemplate");

            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            // The failure is written as a checkpoint entry with only the exception message
            // captured.
            DiagnosticLogHelper.Write(
                DiagnosticLogHelper.LogEventKind.Failed,
                nameof(LoadEmailTemplates),
                () => new
                {
                    ex.Message
                },
                checkpoint: true);
            // Interpolating ex uses its ToString, so the returned error carries the exception
            // type, message and stack trace after the resolved prefix.
            return (false, $"{StringResolver.GetString(-280849157)}{ex}");
        }
    }

    /// <summary>
    /// Adds the entry and marks the email templates for saving.
    /// Updates the timestamps unless the change came from a property edit.
    /// Assumes entry is not null.
    /// </summary>
    public void SaveEmailTemplate(EmailTemplate emailTemplate, bool PropertyChanged)
    {
        // The operation scope lives until the method returns, and the lambda captures ID, Name,
        // Custom, Deleted and the PropertyChanged flag for the log.
        using var diagnosticOperation = DiagnosticLogHelper.BeginOperation(
            nameof(SaveEmailTemplate),
            () => new
            {
                emailTemplate.ID,
                emailTemplate.Name,
                emailTemplate.Custom,
                emailTemplate.Deleted,
                PropertyChanged
            });
        // No check for an existing entry with the same ID is made before the add;
        // GenerateUniqueTemplateId is the shown way to pick an unused ID.
        DiagnosticLogHelper.RememberRecord(emailTemplate);
        emailTemplate.PropertyChanged += PropertyChangeHandler48;
        Application.Current.Dispatcher.Invoke(() =>
        {
            EmailTemplates.Add(emailTemplate);
        });

        // When the call comes from a property edit, the timestamps are left as they are and no
        // sync is scheduled here.
        if (!PropertyChanged)
        {
            // The collection stamp is read once and copied to the template, so both hold the
            // identical value.
            DataTimestamps.EmailTemplatesTimestamp = GetTimestampUtcNow;
            emailTemplate.Timestamp = DataTimestamps.EmailTemplatesTimestamp;
            // Only custom templates trigger a sync, and only while congregation sharing is
            // enabled; saving a built-in template never does.
            if (Congregation.CongregationSharingEnabled && emailTemplate.Custom)
            {
                ScheduleSync();
            }
        }

        // The change flag and log write are set whether or not the timestamps were updated.
        FlagState47 = true;
        ScheduleLogWrite();
        // The recorded change carries the template's Deleted state and whether it came from a
        // property edit.
        DiagnosticLogger.RecordObjectChange(this, emailTemplate, emailTemplate.Deleted, PropertyChanged);
        RaisePropertyChanged(nameof(EmailTemplates));
        RaisePropertyChanged(nameof(EmailTemplatesList));
        RaisePropertyChanged(nameof(CustomEmailTemplates));
        RaisePropertyChanged("SelectedTemplate");
    }

    /// <summary>
    /// Any property change stamps the collection and the edited template with one shared timestamp
    /// and re-flags the data; unlike SaveEmailTemplate, no collection notifications are raised. The
    /// sender must be an EmailTemplate, or the cast throws InvalidCastException.
    /// </summary>
    private void OnEmailTemplatePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // The field change is recorded before the cast, so it is logged even when the cast then
        // throws.
        DiagnosticLogHelper.RecordFieldChange(sender, e.PropertyName);
        EmailTemplate edited = (EmailTemplate)sender;
        DataTimestamps.EmailTemplatesTimestamp = GetTimestampUtcNow;
        edited.Timestamp = DataTimestamps.EmailTemplatesTimestamp;

        if (Congregation.CongregationSharingEnabled && edited.Custom)
        {
            ScheduleSync();
        }

        FlagState47 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Deletion is soft: the template stays in EmailTemplates and Delete is called on it. An
    /// unknown ID changes nothing, not even the flag or timestamp.
    /// </summary>
    public void DeleteEmailTemplate(int ID)
    {
        using var diagnosticOperation = DiagnosticLogHelper.BeginOperation(nameof(DeleteEmailTemplate));
        // Only the first template with the ID is affected if several share it.
        EmailTemplate existing = EmailTemplates.FirstOrDefault(am => am.ID == ID);

        if (existing is not null)
        {
            // The time is read once so the collection stamp and the value passed to Delete are the
            // same.
            long utcNow = GetTimestampUtcNow;
            DataTimestamps.EmailTemplatesTimestamp = utcNow;
            if (Congregation.CongregationSharingEnabled && existing.Custom)
            {
                ScheduleSync();
            }
            // The change is recorded as a deletion before Delete runs on the object.
            DiagnosticLogger.RecordObjectChange(this, existing, true);
            existing.Delete(utcNow);
            DiagnosticLogHelper.RecordFieldChange(existing, nameof(EmailTemplate.Deleted));
            FlagState47 = true;
            ScheduleLogWrite();
            RaisePropertyChanged(nameof(EmailTemplates));
            RaisePropertyChanged(nameof(EmailTemplatesList));
            RaisePropertyChanged(nameof(CustomEmailTemplates));
            RaisePropertyChanged("SelectedTemplate");
        }
    }

    /// <summary>
    /// Gives every custom template the same fresh timestamp as the collection; ToList takes a
    /// snapshot so the loop walks a fixed list. No flag, log write or sync is triggered here.
    /// </summary>
    public void UpdateCustomTemplateTimestamps()
    {
        DataTimestamps.EmailTemplatesTimestamp = GetTimestampUtcNow;
        foreach (EmailTemplate template in CustomEmailTemplates.ToList())
        {
            template.Timestamp = DataTimestamps.EmailTemplatesTimestamp;
        }
    }

    /// <summary>
    /// Clears all entries or resets database on file
    /// </summary>
    public void ResetEmailTemplates(bool ResetDatabase)
    {
        // The clear happens on the calling thread, not through the dispatcher used by the add
        // paths.
        using var diagnosticOperation = DiagnosticLogHelper.BeginOperation(nameof(ResetEmailTemplates));
        EmailTemplates.Clear();

        // A database reset leaves the stamp at -1 and a plain clear leaves it at 0, so the two
        // outcomes stay distinguishable.
        if (ResetDatabase)
        {
            DataTimestamps.EmailTemplatesTimestamp = -1;
        }
        else
        {
            DataTimestamps.EmailTemplatesTimestamp = 0;
        }

        FlagState47 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Returns a random 9-digit ID not used by any template in EmailTemplates, including
    /// soft-deleted ones, which stay in the collection. Up to 10,000 draws are tried; each check
    /// scans the whole collection.
    /// </summary>
    public int GenerateUniqueTemplateId()
    {
        // 9-digit.
        for (int i = 0; i < 10000; i++)
        {
            // The upper bound is exclusive, so values run from 100000000 to 999999999, always nine
            // digits; for example 482913007.
            int newID = RandomSource.Next(100000000, 1000000000);

            if (!EmailTemplates.Any(am => am.ID == newID))
            {
                return newID;
            }
        }

        // 10,000 tries were made and a unique email template ID could not be found.
        throw new InvalidOperationException("Failed to create unique email template entry ID");
    }

    /// <summary>
    /// The lookup compares each ID's string form with the argument and searches EmailTemplatesList,
    /// not EmailTemplates. For example, "123456789" matches ID 123456789, but "0123456789" matches
    /// nothing and yields the fallback text.
    /// </summary>
    public string GetEmailTemplateName(string ID)
    {
        EmailTemplate emailTemplate = EmailTemplatesList.FirstOrDefault(i => i.ID.ToString() == ID);
        if (emailTemplate is not null)
        {
            return emailTemplate.Name;
        }

        return "ID Not Found";
    }

    /// <summary>
    /// The setter compares references, so assigning a new collection always notifies, even one with
    /// the same contents.
    /// </summary>
    public ObservableCollection<Device> Devices
    {
        get => devices;
        set
        {
            if (devices != value)
            {
                devices = value;
                RaisePropertyChanged(StringResolver.GetString(-280849290));
                RaisePropertyChanged(StringResolver.GetString(-280849340));
            }
        }
    }

    /// <summary>
    /// The list is rebuilt and re-sorted on every read, ordered by the reversed full name looked up
    /// from each device's PersonID.
    /// </summary>
    public List<Device> DevicesList { get => Devices.OrderBy(a => GetFullNameReverseById(a.PersonID)).ToList(); }

    /// <summary>
    /// Null entries from the loader are skipped; expired devices are recorded and not added, and
    /// set FlagState46 with a scheduled log write.
    /// </summary>
    public (bool Success, string Error) LoadDevices(bool IsAutomaticSyncEnabled)
    {
        try
        {
            List<Device> loadedDevices = DataService.LoadDevices(ProgramConstants.MY_DATA_FOLDER, IsAutomaticSyncEnabled);
            foreach (Device device in loadedDevices.Where(d => d is not null))
            {
                if (AccessRules.IsValidPastDate(device.ExpiryDate))
                {
                    DiagnosticLogger.RecordExpiredObject(this, device);
                    FlagState46 = true;
                    ScheduleLogWrite();
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Devices.Add(device);
                    });
                }
            }

            // Both names are raised once after the whole batch instead of per device.
            RaisePropertyChanged(StringResolver.GetString(-280849290));
            RaisePropertyChanged(StringResolver.GetString(-280849340));

            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(
                DiagnosticLogHelper.LogEventKind.Failed,
                StringResolver.GetString(-280993355),
                () => new
                {
                    ex.Message
                },
                checkpoint: true);
            return (false, $"{StringResolver.GetString(-280849322)}{ex}");
        }
    }

    /// <summary>
    /// A null or whitespace-only Version becomes an empty string before the add; there is no
    /// duplicate check against existing devices.
    /// </summary>
    public void PrepareDevice(Device device)
    {
        if (string.IsNullOrWhiteSpace(device.Version))
        {
            device.Version = string.Empty;
        }

        Application.Current.Dispatcher.Invoke(() =>
        {
            Devices.Add(device);
        });

        FlagState46 = true;
        ScheduleLogWrite();
        RaisePropertyChanged(StringResolver.GetString(-280849290));
        RaisePropertyChanged(StringResolver.GetString(-280849340));
    }

    /// <summary>
    /// Removes the first device whose ID and PersonID both equal the arguments; if none matches,
    /// nothing is flagged or notified.
    /// </summary>
    public void UpdateDeviceById(string ID, int? personID)
    {
        Device existing = Devices.FirstOrDefault(d => d.ID == ID && d.PersonID == personID);

        if (existing is not null)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                Devices.Remove(existing);
            });

            FlagState46 = true;
            ScheduleLogWrite();
            RaisePropertyChanged(StringResolver.GetString(-280849290));
            RaisePropertyChanged(StringResolver.GetString(-280849340));
        }
    }

    /// <summary>
    /// A null argument gives an empty collection. Grouping by ID keeps the last device for each ID,
    /// in order of each ID's first appearance: [A(1), B(2), C(1)] becomes [C, B].
    /// </summary>
    public void ReplaceDevices(IEnumerable<Device> newDevices)
    {
        ObservableCollection<Device> uniqueDevices = new ObservableCollection<Device>(
            (newDevices ?? Enumerable.Empty<Device>())
                .GroupBy(d => d.ID)
                .Select(g => g.Last()));

        // Assigning through the Devices setter on the UI thread raises its notifications there, so
        // no separate notifications are raised here.
        Application.Current.Dispatcher.Invoke(() =>
        {
            Devices = uniqueDevices;
        });

        FlagState46 = true;
        ScheduleLogWrite();
    }

    /// <summary>
    /// Searches Devices by exact string ID and returns the fallback text when nothing matches.
    /// </summary>
    public string GetDeviceName(string ID)
    {
        Device device = Devices.FirstOrDefault(d => d.ID == ID);
        if (device is not null)
        {
            return device.Name;
        }

        return "ID Not Found";
    }

    /// <summary>
    /// The properties from here store the new value only when it differs and then raise a
    /// notification under a resolved name.
    /// </summary>
    public LookupViewModel UI
    {
        get => progressTracker;
        set
        {
            if (progressTracker != value)
            {
                progressTracker = value;
                RaisePropertyChanged(StringResolver.GetString(-280848472));
            }
        }
    }

    public List<LanguageInfo> Languages
    {
        get => changeTrackers;
        set
        {
            if (changeTrackers != value)
            {
                changeTrackers = value;
                RaisePropertyChanged(StringResolver.GetString(-280936041));
            }
        }
    }

    public List<TemplateFile> Templates
    {
        get => requestItems;
        set
        {
            if (requestItems != value)
            {
                requestItems = value;
                RaisePropertyChanged(StringResolver.GetString(-280848461));
            }
        }
    }

    public ProgramUI ProgramUI
    {
        get => primaryUi;
        set
        {
            if (primaryUi != value)
            {
                primaryUi = value;
                RaisePropertyChanged(StringResolver.GetString(-280848509));
            }
        }
    }

    public ProgramUI CongregationLanguageUI
    {
        get => congregationLanguageUi;
        set
        {
            if (congregationLanguageUi != value)
            {
                congregationLanguageUi = value;
                RaisePropertyChanged(StringResolver.GetString(-280848493));
            }
        }
    }

    /// <summary>
    /// ReferenceEquals is used, so an equal but distinct LanguageInfo instance still replaces the
    /// stored one and notifies.
    /// </summary>
    public LanguageInfo ProgramLanguage
    {
        get => primaryChangeTracker;
        set
        {
            if (!ReferenceEquals(primaryChangeTracker, value))
            {
                primaryChangeTracker = value;
                RaisePropertyChanged(StringResolver.GetString(-280848394));
            }
        }
    }

    public CultureInfo ProgramLanguageCultureInfo
    {
        get => primaryCulture;
        set
        {
            if (!ReferenceEquals(primaryCulture, value))
            {
                primaryCulture = value;
                RaisePropertyChanged(StringResolver.GetString(-280848436));
            }
        }
    }

    public LanguageInfo CongregationLanguage
    {
        get => congregationLanguage;
        set
        {
            if (!ReferenceEquals(congregationLanguage, value))
            {
                congregationLanguage = value;
                RaisePropertyChanged(StringResolver.GetString(-280848593));
            }
        }
    }

    public CultureInfo CongregationLanguageCultureInfo
    {
        get => congregationLanguageCultureInfo;
        set
        {
            if (!ReferenceEquals(congregationLanguageCultureInfo, value))
            {
                congregationLanguageCultureInfo = value;
                RaisePropertyChanged(StringResolver.GetString(-280848640));
            }
        }
    }

    /// <summary>
    /// Setting the outlines raises a second name as well, so views derived from them refresh.
    /// </summary>
    public List<Outline> ProgramLanguageOutlines
    {
        get => outlines;
        set
        {
            if (outlines != value)
            {
                outlines = value;
                RaisePropertyChanged(StringResolver.GetString(-280848530));
                RaisePropertyChanged(StringResolver.GetString(-280848564));
            }
        }
    }

    /// <summary>
    /// Rebuilt on every read; ProgramLanguageOutlines must be set, or Select throws
    /// ArgumentNullException.
    /// </summary>
    public List<int> OutlineNumbers { get => ProgramLanguageOutlines.Select(o => o.Number).ToList(); }

    public List<Outline> CongregationLanguageOutlines
    {
        get => alternateOutlines;
        set
        {
            if (alternateOutlines != value)
            {
                alternateOutlines = value;
                RaisePropertyChanged(StringResolver.GetString(-280848549));
            }
        }
    }

    public List<Song> CongregationLanguageSongs
    {
        get => congregationLanguageSongs;
        set
        {
            if (congregationLanguageSongs != value)
            {
                congregationLanguageSongs = value;
                RaisePropertyChanged(StringResolver.GetString(-280848764));
            }
        }
    }

    /// <summary>
    /// A null number gives an empty string. A null list means CongregationLanguageSongs is
    /// searched; a found song gives the number, a resolved separator and the title, and no match
    /// gives the bare number, so 5 with no song 5 returns "5".
    /// </summary>
    public string FormatSongLabel(int? number, List<Song> songs)
    {
        if (number.HasValue)
        {
            if (songs is null)
            {
                Song song = CongregationLanguageSongs.FirstOrDefault(s => s.Number == number);
                if (song is not null)
                {
                    return number.Value.ToString() + StringResolver.GetString(-280916328) + song.Title;
                }
            }
            else
            {
                Song song = songs.FirstOrDefault(s => s.Number == number);
                if (song is not null)
                {
                    return number.Value.ToString() + StringResolver.GetString(-280916328) + song.Title;
                }
            }

            return number.Value.ToString();
        }

        return string.Empty;
    }

    /// <summary>
    /// Unlike the other properties here, this setter raises no change notification.
    /// </summary>
    public List<Tip> Tips
    {
        get => songItems;
        set => songItems = value;
    }

    public Tip SelectedTip
    {
        get => ReportState;
        set
        {
            if (!ReferenceEquals(ReportState, value))
            {
                ReportState = value;
                RaisePropertyChanged(StringResolver.GetString(-280848668));
            }
        }
    }

    public bool PasswordValid
    {
        get => IsOnline;
        set
        {
            if (IsOnline != value)
            {
                IsOnline = value;
                RaisePropertyChanged(StringResolver.GetString(-280848650));
            }
        }
    }

    public bool PasswordWaiting
    {
        get => IsAuthenticated;
        set
        {
            if (IsAuthenticated != value)
            {
                IsAuthenticated = value;
                RaisePropertyChanged(StringResolver.GetString(-280848702));
            }
        }
    }

    public bool PasswordIncorrect
    {
        get => ShowDetails;
        set
        {
            if (ShowDetails != value)
            {
                ShowDetails = value;
                RaisePropertyChanged(StringResolver.GetString(-280848680));
            }
        }
    }

    /// <summary>
    /// Languages is assigned before success is checked, so it may already be replaced when a
    /// failure is returned.
    /// </summary>
    public (bool Success, string Error) LoadProgramLanguage()
    {
        try
        {
            var (success, error, languages) = DataService.LoadLanguages();
            Languages = languages;

            if (!success)
            {
                return (false, StringResolver.GetString(-280848848) + error);
            }

            if (Languages is null)
            {
                return (false, StringResolver.GetString(-280848873));
            }

            // Settings supplies the wanted language code, so it is required before any match is
            // attempted.
            if (Settings is null)
            {
                return (false, StringResolver.GetString(-280850142));
            }

            // The configured code is tried first, then a fixed fallback code; failing both, the
            // configured code is reported.
            ProgramLanguage = Languages.FirstOrDefault(a => a.Code == Settings.ProgramLanguageCode);
            if (ProgramLanguage is null)
            {
                ProgramLanguage = Languages.FirstOrDefault(a => a.Code == StringResolver.GetString(-280940379));
            }

            if (ProgramLanguage is null)
            {
                return (false, StringResolver.GetString(-280848827) + Settings.ProgramLanguageCode);
            }

            // An unknown culture code makes the constructor throw CultureNotFoundException, which
            // the catch below turns into an error result.
            ProgramLanguageCultureInfo = new CultureInfo(ProgramLanguage.CultureInfoCode);
            if (ProgramLanguageCultureInfo is null)
            {
                return (false, StringResolver.GetString(-280850048) + ProgramLanguage.CultureInfoCode);
            }

            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            // The details show how far loading got before the exception, from which of Languages,
            // Settings, ProgramLanguage and the culture are set.
            string details = string.Empty;
            if (Languages is not null)
            {
                details += StringResolver.GetString(-280850159);
            }
            if (Settings is not null)
            {
                details += StringResolver.GetString(-280850058);
            }
            if (ProgramLanguage is not null)
            {
                details = details + StringResolver.GetString(-280850092) + ProgramLanguage.Name + StringResolver.GetString(-280916328);
            }
            if (ProgramLanguageCultureInfo is not null)
            {
                details = details + StringResolver.GetString(-280850256) + ProgramLanguageCultureInfo.Name;
            }

            return (false, StringResolver.GetString(-280850207) + details + Environment.NewLine + ex);
        }
    }

    /// <summary>
    /// Resolves the congregation's language, culture, UI text, outlines and songs, falling back to
    /// the program language when the congregation's language or its UI file is unavailable. The
    /// languageCode at the end is whichever language succeeded, and outlines and songs are loaded
    /// for it.
    /// </summary>
    public (bool Success, string Error) LoadCongregationLanguage()
    {
        try
        {
            if (Congregation is null)
            {
                return (false, StringResolver.GetString(-280847270));
            }

            // A congregation without a code (a new one has none) falls back to the program
            // language already loaded, as does every fallback below.
            string languageCode = !string.IsNullOrEmpty(Congregation.LanguageCode) ? Congregation.LanguageCode : ProgramLanguage.Code;
            CongregationLanguage = Languages.FirstOrDefault(a => a.Code == languageCode);
            if (CongregationLanguage is null)
            {
                // A missing congregation language is logged and the program language is used
                // instead, without returning an error.
                DiagnosticLogger.WriteErrorLog(StringResolver.GetString(-280849907) + languageCode, null, StringResolver.GetString(-280846937), false);
                CongregationLanguage = Languages.FirstOrDefault(a => a.Code == ProgramLanguage.Code);
                languageCode = ProgramLanguage.Code;
            }

            if (CongregationLanguage is null)
            {
                return (false, StringResolver.GetString(-280849907) + languageCode);
            }

            CongregationLanguageCultureInfo = new CultureInfo(CongregationLanguage.CultureInfoCode);
            if (CongregationLanguageCultureInfo is null)
            {
                return (false, StringResolver.GetString(-280846914) + CongregationLanguage.CultureInfoCode);
            }

            // If the UI file for the chosen code fails to load or is null, the program language is
            // tried once more; a second failure returns an error.
            var (success, error, loadedUi) = DataFileLoader.LoadProgramUI(languageCode);
            CongregationLanguageUI = loadedUi;
            if (!success || CongregationLanguageUI is null)
            {
                DiagnosticLogger.WriteErrorLog(StringResolver.GetString(-280847063) + languageCode + StringResolver.GetString(-280916254) + error, null, StringResolver.GetString(-280846937), false);
                languageCode = ProgramLanguage.Code;
                CongregationLanguage = Languages.FirstOrDefault(a => a.Code == ProgramLanguage.Code);
                if (CongregationLanguage is null)
                {
                    return (false, StringResolver.GetString(-280849907) + languageCode);
                }

                (success, error, loadedUi) = DataFileLoader.LoadProgramUI(languageCode);
                CongregationLanguageUI = loadedUi;
                if (!success || CongregationLanguageUI is null)
                {
                    return (false, StringResolver.GetString(-280847102) + languageCode + StringResolver.GetString(-280998339) + error);
                }

                // The culture is rebuilt after the fallback so language, culture and UI text all
                // belong to the program language.
                CongregationLanguageCultureInfo = new CultureInfo(CongregationLanguage.CultureInfoCode);
            }

            // Only languages that use spaces get SPACECHAR replaced; otherwise the value from the
            // loaded UI is kept.
            if (CongregationLanguage.UseSpaces)
            {
                CongregationLanguageUI.SPACECHAR = StringResolver.GetString(-280913476);
            }

            // A null outline or song list is a failure, but the language, culture and UI set so
            // far stay assigned.
            CongregationLanguageOutlines = DataFileLoader.LoadOutlines(languageCode);
            if (CongregationLanguageOutlines is null)
            {
                return (false, StringResolver.GetString(-280847205) + languageCode);
            }

            CongregationLanguageSongs = DataFileLoader.LoadSongs(languageCode);
            if (CongregationLanguageSongs is null)
            {
                return (false, StringResolver.GetString(-280847355) + languageCode);
            }

            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            DiagnosticLogHelper.Write(
                DiagnosticLogHelper.LogEventKind.Failed,
                StringResolver.GetString(-280846937),
                () => new
                {
                    ex.Message
                },
                checkpoint: true);

            // The details reflect which parts were already set when the exception was thrown.
            string details = string.Empty;
            if (CongregationLanguageUI is not null)
            {
                details += StringResolver.GetString(-280846445);
            }
            if (Settings is not null)
            {
                details += StringResolver.GetString(-280850058);
            }
            if (Congregation is not null)
            {
                details += StringResolver.GetString(-280846393);
            }
            if (CongregationLanguageUI is not null)
            {
                details = details + StringResolver.GetString(-280846559) + Congregation.LanguageCode + StringResolver.GetString(-280916328);
            }
            if (CongregationLanguageCultureInfo is not null)
            {
                details = details + StringResolver.GetString(-280846582) + CongregationLanguageCultureInfo.Name;
            }

            return (false, StringResolver.GetString(-280846522) + details + Environment.NewLine + ex);
        }
    }

    /// <summary>
    /// Flipping the selector raises three names, including the ones the overview and release-note
    /// setters share, so both derived texts refresh.
    /// </summary>
    public bool VersionInformationEnglishSelected
    {
        get => ShowWarnings;
        set
        {
            if (ShowWarnings != value)
            {
                ShowWarnings = value;
                RaisePropertyChanged(StringResolver.GetString(-280846671));
                RaisePropertyChanged(StringResolver.GetString(-280846695));
                RaisePropertyChanged(StringResolver.GetString(-280846601));
            }
        }
    }

    /// <summary>
    /// Each overview setter raises its own name plus one name shared with the other overview
    /// setters and the selector.
    /// </summary>
    public string ExistingVersionOverviewEnglish
    {
        get => existingVersionOverviewEnglish;
        set
        {
            if (existingVersionOverviewEnglish != value)
            {
                existingVersionOverviewEnglish = value;
                RaisePropertyChanged(StringResolver.GetString(-280846647));
                RaisePropertyChanged(StringResolver.GetString(-280846695));
            }
        }
    }

    public string OnlineNewVersionOverviewEnglish
    {
        get => onlineNewVersionOverviewEnglish;
        set
        {
            if (onlineNewVersionOverviewEnglish != value)
            {
                onlineNewVersionOverviewEnglish = value;
                RaisePropertyChanged(StringResolver.GetString(-280846796));
                RaisePropertyChanged(StringResolver.GetString(-280846695));
            }
        }
    }

    public string ExistingVersionOverviewLanguage
    {
        get => existingVersionOverviewLanguage;
        set
        {
            if (existingVersionOverviewLanguage != value)
            {
                existingVersionOverviewLanguage = value;
                RaisePropertyChanged(StringResolver.GetString(-280846830));
                RaisePropertyChanged(StringResolver.GetString(-280846695));
            }
        }
    }

    public string OnlineNewVersionOverviewLanguage
    {
        get => onlineNewVersionOverviewLanguage;
        set
        {
            if (onlineNewVersionOverviewLanguage != value)
            {
                onlineNewVersionOverviewLanguage = value;
                RaisePropertyChanged(StringResolver.GetString(-280846728));
                RaisePropertyChanged(StringResolver.GetString(-280846695));
            }
        }
    }

    /// <summary>
    /// English selected: online English text unless blank, else existing English. Otherwise the
    /// order is online language, online English, existing language, existing English. For example,
    /// with English not selected, blank online language text and online English "X", the result is
    /// "X". Existing English is returned even when blank.
    /// </summary>
    public string VersionOverview
    {
        get
        {
            if (VersionInformationEnglishSelected)
            {
                if (string.IsNullOrWhiteSpace(OnlineNewVersionOverviewEnglish))
                {
                    return ExistingVersionOverviewEnglish;
                }

                return OnlineNewVersionOverviewEnglish;
            }

            if (!string.IsNullOrWhiteSpace(OnlineNewVersionOverviewLanguage))
            {
                return OnlineNewVersionOverviewLanguage;
            }

            if (!string.IsNullOrWhiteSpace(OnlineNewVersionOverviewEnglish))
            {
                return OnlineNewVersionOverviewEnglish;
            }

            if (!string.IsNullOrWhiteSpace(ExistingVersionOverviewLanguage))
            {
                return ExistingVersionOverviewLanguage;
            }

            return ExistingVersionOverviewEnglish;
        }
    }

    /// <summary>
    /// Each release-notes setter raises its own name plus the one name also raised by the other
    /// release-notes setters and the selector.
    /// </summary>
    public string ExistingVersionReleaseNotesEnglish
    {
        get => existingVersionReleaseNotesEnglish;
        set
        {
            if (existingVersionReleaseNotesEnglish != value)
            {
                existingVersionReleaseNotesEnglish = value;
                RaisePropertyChanged(StringResolver.GetString(-280847967));
                RaisePropertyChanged(StringResolver.GetString(-280846601));
            }
        }
    }

    public string OnlineNewVersionReleaseNotesEnglish
    {
        get => onlineNewVersionReleaseNotesEnglish;
        set
        {
            if (onlineNewVersionReleaseNotesEnglish != value)
            {
                onlineNewVersionReleaseNotesEnglish = value;
                RaisePropertyChanged(StringResolver.GetString(-280847992));
                RaisePropertyChanged(StringResolver.GetString(-280846601));
            }
        }
    }

    public string ExistingVersionReleaseNotesLanguage
    {
        get => existingVersionReleaseNotesLanguage;
        set
        {
            if (existingVersionReleaseNotesLanguage != value)
            {
                existingVersionReleaseNotesLanguage = value;
                RaisePropertyChanged(StringResolver.GetString(-280847886));
                RaisePropertyChanged(StringResolver.GetString(-280846601));
            }
        }
    }

    public string OnlineNewVersionReleaseNotesLanguage
    {
        get => onlineNewVersionReleaseNotesLanguage;
        set
        {
            if (onlineNewVersionReleaseNotesLanguage != value)
            {
                onlineNewVersionReleaseNotesLanguage = value;
                RaisePropertyChanged(StringResolver.GetString(-280848092));
                RaisePropertyChanged(StringResolver.GetString(-280846601));
            }
        }
    }
}
