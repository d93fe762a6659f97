/*
 * Loads the application's stored data from disk into model objects: the registration key,
 * settings, data timestamps, speaker-sharing and e-mail logs, per-language program data,
 * country-name tables and the four congregation data files. User data passes through
 * EncryptionHelper.UnprotectForCurrentUser with the entropy from appContext.Config. Where a method
 * tries it, the text is then gzip-decompressed, falling back to the text as it is, and
 * Newtonsoft.Json turns it into objects. The loaders catch exceptions from reading and parsing and
 * return a default value (an empty string, a new object, an empty list or a failure tuple), so
 * callers get a result rather than an exception. Several failure paths log through
 * DiagnosticLogHelper or DiagnosticLogger, and some delete the file that failed with a background
 * Task.Run that the method does not wait for.
 */
using Newtonsoft.Json;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

public sealed partial class DataFileLoader
{
    /// <summary>
    /// Shared view model. Its Config supplies LOCAL_DATA_ENTROPY for every EncryptionHelper call in
    /// this class, and the reported year and month that prefix the webhook error reports.
    /// </summary>
    private readonly CongregationDataViewModel appContext;
    private readonly NWS_Desktop.DataConnection.FileWriter fileWriter;

    public DataFileLoader(CongregationDataViewModel congregations)
    {
        appContext = congregations;
        fileWriter = new NWS_Desktop.DataConnection.FileWriter(appContext);
    }

    /// <summary>
    /// Builds a fresh FileReader over the shared view model on each call and passes its LoadConfig
    /// tuple straight through. There is no error handling here, so anything LoadConfig throws
    /// reaches the caller.
    /// </summary>
    public (string, AppConfigurationData) Dispatch() => new NWS_Desktop.DataConnection.FileReader(appContext).LoadConfig();

    /// <summary>
    /// Returns the decrypted registration key, or an empty string when the file is missing, cannot
    /// be read or decrypted, or decrypts to ProgramConstants.GUID_EMPTY. In every case except a
    /// missing file, the key file is also deleted in the background.
    /// </summary>
    public string ReadRegistrationKey()
    {
        if (File.Exists(ProgramConstants.NW_SCHEDULER_FOLDER + ProgramConstants.REGISTRATION_KEY_FILENAME))
        {
            try
            {
                string registrationKeyFile = File.ReadAllText(ProgramConstants.NW_SCHEDULER_FOLDER + ProgramConstants.REGISTRATION_KEY_FILENAME);
                string registrationKey = EncryptionHelper.UnprotectForCurrentUser(registrationKeyFile, appContext.Config.LOCAL_DATA_ENTROPY);

                // Any result other than GUID_EMPTY is accepted and returned as the key, with no
                // further format check.
                if (registrationKey != ProgramConstants.GUID_EMPTY)
                {
                    return registrationKey;
                }

                //# Decryption failed: the encrypted registration key file is deleted
                Task.Run(() => File.Delete(ProgramConstants.NW_SCHEDULER_FOLDER + ProgramConstants.REGISTRATION_KEY_FILENAME));

                // The delete runs on a thread-pool task that is not awaited, so the empty string
                // can reach the caller before the file is gone.
                return string.Empty;
            }
            catch (Exception)
            {
                // Any exception from reading or decrypting lands here. The file is deleted the
                // same way, so a later call finds no file and takes the plain missing-file return
                // below.
                Task.Run(() => File.Delete(ProgramConstants.NW_SCHEDULER_FOLDER + ProgramConstants.REGISTRATION_KEY_FILENAME));

                return string.Empty;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Returns the settings together with a result string that stays empty only on success. On each
    /// failure a default new Settings is returned with a message built from StringResolver text, so
    /// an empty result is the only sign that the settings came from the file.
    /// </summary>
    public (NWS_Desktop.Models.Settings settings, string result) LoadSettings()
    {
        string result = string.Empty;
        NWS_Desktop.Models.Settings settings = new NWS_Desktop.Models.Settings();

        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadStarted, "", () => (
            ProgramConstants.NW_SCHEDULER_FOLDER + ProgramConstants.SETTINGS_NEW_FILENAME
        ));

        // The ReadStarted event above is written whether or not the file exists.
        if (File.Exists(ProgramConstants.NW_SCHEDULER_FOLDER + ProgramConstants.SETTINGS_NEW_FILENAME))
        {
            try
            {
                string settingsFile = File.ReadAllText(ProgramConstants.NW_SCHEDULER_FOLDER + ProgramConstants.SETTINGS_NEW_FILENAME);
                // Decryption uses the shared entropy. A result equal to GUID_EMPTY is handled
                // below as a corrupted file rather than parsed as settings.
                string settingsFileDecrypted = NWS_Desktop.Helpers.EncryptionHelper.UnprotectForCurrentUser(settingsFile, appContext.Config.LOCAL_DATA_ENTROPY);

                if (settingsFileDecrypted != ProgramConstants.GUID_EMPTY)
                {
                    string jsonContent;
                    // Settings may be stored gzip-compressed or as plain JSON. If Decompress
                    // throws, the decrypted text itself is handed to the JSON parser.
                    try { jsonContent = GzipStringCodec.Decompress(settingsFileDecrypted); }
                    catch { jsonContent = settingsFileDecrypted; }
                    settings = JsonConvert.DeserializeObject<NWS_Desktop.Models.Settings>(jsonContent);
                    // The snapshot is recorded under the bare settings file name, not the full
                    // path, together with the JSON text and the resulting object.
                    DiagnosticLogHelper.RecordLoadedSnapshot(
                        ProgramConstants.SETTINGS_NEW_FILENAME,
                        jsonContent,
                        settings
                    );
                    return (settings, result);
                }

                // Reached only when decryption returned GUID_EMPTY. The message joins two resolved
                // strings with ": ", and the failure is logged before the background delete.
                result = $"{StringResolver.GetString(9157)}: {StringResolver.GetString(9279)}";
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "", () => (
                    ProgramConstants.NW_SCHEDULER_FOLDER + ProgramConstants.SETTINGS_NEW_FILENAME
                ));

                //#  Information File Corrupted
                Task.Run(() => File.Delete(ProgramConstants.NW_SCHEDULER_FOLDER + ProgramConstants.REGISTRATION_KEY_FILENAME));

                return (settings, result);
            }
            catch (Exception exc)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "", () => (
                    ProgramConstants.NW_SCHEDULER_FOLDER + ProgramConstants.SETTINGS_NEW_FILENAME
                ), true);
                // Exceptions from reading, decrypting or deserializing end here. The full
                // exception text is appended to the message and the settings file is deleted in
                // the background, so the next call finds no file and takes the else branch.
                result = $"{StringResolver.GetString(9157)}: {StringResolver.GetString(9299)}" + exc.ToString();
                Task.Run(() => File.Delete(ProgramConstants.NW_SCHEDULER_FOLDER + ProgramConstants.SETTINGS_NEW_FILENAME));

                return (settings, result);
            }
        }

        else
        {
            // No settings file exists. The default Settings is returned with a third message, and
            // the background delete targets the registration key file.
            result = $"{StringResolver.GetString(9157)}: {StringResolver.GetString(9390)}";
            Task.Run(() => File.Delete(ProgramConstants.NW_SCHEDULER_FOLDER + ProgramConstants.REGISTRATION_KEY_FILENAME));

            return (settings, result);
        }
    }

    /// <summary>
    /// Reads the timestamps file without decryption, accepting either gzip-compressed or plain
    /// JSON. Returns a new DataTimestamps when the file is missing or any step throws.
    /// </summary>
    public NWS_Desktop.Models.DataTimestamps LoadDataTimestamps()
    {
        if (File.Exists(ProgramConstants.NW_SCHEDULER_FOLDER + ProgramConstants.DATA_TIMESTAMPS_FILENAME))
        {
            try
            {
                string dataFile = File.ReadAllText(ProgramConstants.NW_SCHEDULER_FOLDER + ProgramConstants.DATA_TIMESTAMPS_FILENAME);
                string dataFileJson;
                try { dataFileJson = GzipStringCodec.Decompress(dataFile); }
                catch { dataFileJson = dataFile; }
                return Newtonsoft.Json.JsonConvert.DeserializeObject<NWS_Desktop.Models.DataTimestamps>(dataFileJson);
            }
            catch (Exception exc)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "", () => (
                    ProgramConstants.NW_SCHEDULER_FOLDER + ProgramConstants.DATA_TIMESTAMPS_FILENAME
                ), true);
                // The failure is sent in the background to WebHelper.SendDataToWebhook as
                // "year:month|" followed by the exception text, using the reported year and month
                // from Config. Unlike the settings loader, the file is not deleted here.
                Task.Run(() => WebHelper.SendDataToWebhook($"{appContext.Config.YearReportedForMinistry}:{appContext.Config.MonthReportedForMinistry}|" + exc.ToString()));
                return new NWS_Desktop.Models.DataTimestamps();
            }
        }

        return new NWS_Desktop.Models.DataTimestamps();
    }

    // ── Public-speaker sharing log services ──
    public List<LogEntry2> LoadSpeakerSharingCongregationLogs()
    {
        // The path is the logs folder plus a backslash plus the file name. Content is decrypted
        // with the shared entropy and parsed directly as a JSON list, with no gzip step and no
        // GUID_EMPTY check. Any exception is logged and gives an empty list, and the file is left
        // in place.
        string filePath = ProgramConstants.PUBLIC_SPEAKER_SHARING_LOGS_FOLDER + "\\" + ProgramConstants.PUBLIC_SPEAKER_SHARING_CONGREGATIONS_AND_SPEAKERS_LOGS_FILENAME;

        if (File.Exists(filePath))
        {
            try
            {
                string registrationKeyFile = File.ReadAllText(filePath);
                string registrationKey = EncryptionHelper.UnprotectForCurrentUser(registrationKeyFile, appContext.Config.LOCAL_DATA_ENTROPY);
                return JsonConvert.DeserializeObject<List<LogEntry2>>(registrationKey);
            }
            catch (Exception exc)
            {
                DiagnosticLogger.WriteErrorLog(exc.ToString(), exc, "Exception on ReadSpeakerPublicSharingLogs():", false);
                return new List<LogEntry2>();
            }
        }

        return new List<LogEntry2>();
    }

    /// <summary>
    /// Same steps as the congregation log loader above, applied to the requests log file.
    /// </summary>
    public List<LogEntry2> LoadSpeakerSharingRequestLogs()
    {
        string filePath = ProgramConstants.PUBLIC_SPEAKER_SHARING_LOGS_FOLDER + "\\" + ProgramConstants.PUBLIC_SPEAKER_SHARING_REQUESTS_LOGS_FILENAME;

        if (File.Exists(filePath))
        {
            try
            {
                string registrationKeyFile = File.ReadAllText(filePath);
                string registrationKey = EncryptionHelper.UnprotectForCurrentUser(registrationKeyFile, appContext.Config.LOCAL_DATA_ENTROPY);
                return JsonConvert.DeserializeObject<List<LogEntry2>>(registrationKey);
            }
            catch (Exception exc)
            {
                DiagnosticLogger.WriteErrorLog(exc.ToString(), exc, "Exception on ReadSpeakerPublicSharingRequestLogs():", false);
                return new List<LogEntry2>();
            }
        }

        return new List<LogEntry2>();
    }

    /// <summary>
    /// Lists the .txt files in the e-mail logs folder, newest first by creation time, and returns
    /// their names without extension, the form ReadEmailLog expects back. For example, a.txt
    /// created after b.txt gives ["a", "b"]. A missing folder or an I/O error gives an empty list.
    /// </summary>
    public List<string> ListEmailLogNames()
    {
        string filePath = ProgramConstants.EMAIL_LOGS_FOLDER;

        if (Directory.Exists(filePath))
        {
            try
            {
                return Directory.GetFiles(filePath, "*.txt")
                    .OrderByDescending(f => File.GetCreationTime(f))
                    .Select(f => Path.GetFileNameWithoutExtension(f))
                    .ToList();
            }
            catch (Exception exc)
            {
                DiagnosticLogger.WriteErrorLog(exc.ToString(), exc, "Exception on ReadEmailLogFilename():", false);
                return new List<string>();
            }
        }

        return new List<string>();
    }

    public string ReadEmailLog(string filename)
    {
        // The name is appended directly to the folder constant with ".txt" added and no separator.
        // It must therefore be a bare name as returned by ListEmailLogNames, not a path or a name
        // that already has its extension.
        string filePath = ProgramConstants.EMAIL_LOGS_FOLDER + filename + ".txt";

        if (File.Exists(filePath))
        {
            try
            {
                return File.ReadAllText(filePath);
            }
            catch (Exception exc)
            {
                DiagnosticLogger.WriteErrorLog(exc.ToString(), exc, "Exception on ReadSelectedEmailLog():", false);
                return string.Empty;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Reads the language list as plain JSON from the program data folder. Whenever success is
    /// false, the languages are null and the message names one of three causes: the missing path,
    /// JSON that parses to null, or the full exception text.
    /// </summary>
    public (bool success, string errorMessage, List<LanguageInfo> languages) LoadLanguages()
    {
        string filePath = ProgramConstants.PROGRAM_DATA_FOLDER + ProgramConstants.LANGUAGES_FILENAME;
        if (!File.Exists(filePath))
        {
            return (false, $"The file could not be found: {filePath}", null);
        }

        try
        {
            string json = File.ReadAllText(filePath);
            List<LanguageInfo> data = Newtonsoft.Json.JsonConvert.DeserializeObject<List<LanguageInfo>>(json);
            if (data == null)
            {
                return (false, "The file could not be deserialized.", null);
            }

            return (true, string.Empty, data);
        }
        catch (Exception exc)
        {
            DiagnosticLogger.WriteErrorLog(exc.ToString(), exc, "Exception on ReadProgramLanguages():", false);
            return (false, exc.ToString(), null);
        }
    }

    /// <summary>
    /// Static because it uses no shared context. Blank languageDigits, a missing language
    /// subfolder, no .json file, JSON that parses to null or any exception all give an empty list.
    /// </summary>
    public static List<NWS_Desktop.Models.MidweekMeetingData> LoadMidweekMeetingData(string languageDigits)
    {
        try
        {
            if (string.IsNullOrWhiteSpace(languageDigits))
            {
                return new List<NWS_Desktop.Models.MidweekMeetingData>();
            }

            string languageFolderPath = Path.Combine(NWS_Desktop.UI_Objects.ProgramConstants.MEETING_DATA_FOLDER, languageDigits);
            if (!Directory.Exists(languageFolderPath))
            {
                return new List<NWS_Desktop.Models.MidweekMeetingData>();
            }

            // Only one file is read: the first *.json that Directory.EnumerateFiles yields. That
            // method promises no order, so with several files in the folder, which one is read
            // depends on the file system.
            string filePath = Directory.EnumerateFiles(languageFolderPath, "*.json").FirstOrDefault();
            if (filePath == null)
            {
                return new List<NWS_Desktop.Models.MidweekMeetingData>();
            }

            string json = File.ReadAllText(filePath);
            return Newtonsoft.Json.JsonConvert.DeserializeObject<List<NWS_Desktop.Models.MidweekMeetingData>>(json) ?? new List<NWS_Desktop.Models.MidweekMeetingData>();
        }
        catch (Exception exc)
        {
            DiagnosticLogger.WriteErrorLog(exc.ToString(), exc, "Exception on ReadMidweekMeetingData():", false);
            return new List<NWS_Desktop.Models.MidweekMeetingData>();
        }
    }

    /// <summary>
    /// The path is PROGRAM_DATA_FOLDER / languageDigits / PROGRAM_UI_FILENAME joined with
    /// Path.Combine, so with languageDigits "01" the file sits in a subfolder named 01. The failure
    /// tuples mirror LoadLanguages, with the path in every message and the exception text appended
    /// after a CRLF.
    /// </summary>
    public static (bool success, string errorMessage, NWS_Desktop.UI_Objects.ProgramUI programUI) LoadProgramUI(string languageDigits)
    {
        string filePath = Path.Combine(NWS_Desktop.UI_Objects.ProgramConstants.PROGRAM_DATA_FOLDER, languageDigits, NWS_Desktop.UI_Objects.ProgramConstants.PROGRAM_UI_FILENAME);
        if (!File.Exists(filePath))
        {
            return (false, $"The file could not be found: {filePath}", null);
        }

        try
        {
            string json = File.ReadAllText(filePath);
            NWS_Desktop.UI_Objects.ProgramUI programUI = Newtonsoft.Json.JsonConvert.DeserializeObject<NWS_Desktop.UI_Objects.ProgramUI>(json);
            if (programUI == null)
            {
                return (false, $"Program UI file could not be deserialized: {filePath}", null);
            }

            return (true, string.Empty, programUI);
        }
        catch (Exception exc)
        {
            DiagnosticLogger.WriteErrorLog(exc.ToString(), exc, "Exception on ReadProgramUI():", false);
            return (false, $"Program UI file could not be deserialized: {filePath}" + "\r\n" + exc.ToString(), null);
        }
    }

    /// <summary>
    /// Outlines, songs and tips share one pattern. Path.Combine joins the language subfolder with a
    /// fixed file name, and an empty list is returned when the file is missing, the JSON parses to
    /// null or anything throws. Only the exception case is logged.
    /// </summary>
    public static List<NWS_Desktop.Models.Outline> LoadOutlines(string languageDigits)
    {
        string filePath = Path.Combine(NWS_Desktop.UI_Objects.ProgramConstants.PROGRAM_DATA_FOLDER, languageDigits, NWS_Desktop.UI_Objects.ProgramConstants.OUTLINES_FILENAME);
        if (!File.Exists(filePath)) { return new List<NWS_Desktop.Models.Outline>(); }
        try
        {
            string json = File.ReadAllText(filePath);
            return Newtonsoft.Json.JsonConvert.DeserializeObject<List<NWS_Desktop.Models.Outline>>(json) ?? new List<NWS_Desktop.Models.Outline>();
        }
        catch (Exception exc)
        {
            DiagnosticLogger.WriteErrorLog(exc.ToString(), exc, "Exception on ReadOutlines():", false);
            return new List<NWS_Desktop.Models.Outline>();
        }
    }

    /// <summary>
    /// Same pattern as LoadOutlines, applied to the songs file.
    /// </summary>
    public static List<NWS_Desktop.Models.Song> LoadSongs(string languageDigits)
    {
        string filePath = Path.Combine(NWS_Desktop.UI_Objects.ProgramConstants.PROGRAM_DATA_FOLDER, languageDigits, NWS_Desktop.UI_Objects.ProgramConstants.SONGS_FILENAME);
        if (!File.Exists(filePath)) { return new List<NWS_Desktop.Models.Song>(); }
        try
        {
            string json = File.ReadAllText(filePath);
            return Newtonsoft.Json.JsonConvert.DeserializeObject<List<NWS_Desktop.Models.Song>>(json) ?? new List<NWS_Desktop.Models.Song>();
        }
        catch (Exception exc)
        {
            DiagnosticLogger.WriteErrorLog(exc.ToString(), exc, "Exception on ReadSongs():", false);
            return new List<NWS_Desktop.Models.Song>();
        }
    }

    /// <summary>
    /// Items from this preloaded file are flagged Inbuilt, and each gets one UpdateCategory call
    /// after deserialization. An exception during that loop drops the whole list and returns an
    /// empty one.
    /// </summary>
    public List<NWS_Desktop.Models.LiteratureItem> LoadLiteratureItems(string languageDigits)
    {
        string filePath = Path.Combine(NWS_Desktop.UI_Objects.ProgramConstants.PROGRAM_DATA_FOLDER, languageDigits, NWS_Desktop.UI_Objects.ProgramConstants.LITERATURE_ITEMS_PRELOADED_FILENAME);
        if (!File.Exists(filePath)) { return new List<NWS_Desktop.Models.LiteratureItem>(); }
        try
        {
            string json = File.ReadAllText(filePath);
            var items = Newtonsoft.Json.JsonConvert.DeserializeObject<List<NWS_Desktop.Models.LiteratureItem>>(json) ?? new List<NWS_Desktop.Models.LiteratureItem>();
            foreach (var item in items)
            {
                item.Inbuilt = true;
                item.UpdateCategory();
            }
            return items;
        }
        catch (Exception exc)
        {
            DiagnosticLogger.WriteErrorLog(exc.ToString(), exc, "Exception on ReadLiteratureItems():", false);
            return new List<NWS_Desktop.Models.LiteratureItem>();
        }
    }

    /// <summary>
    /// Same pattern as LoadOutlines, applied to the tips file.
    /// </summary>
    public List<Tip> LoadTips(string languageDigits)
    {
        string filePath = Path.Combine(NWS_Desktop.UI_Objects.ProgramConstants.PROGRAM_DATA_FOLDER, languageDigits, NWS_Desktop.UI_Objects.ProgramConstants.TIPS_FILENAME);
        if (!File.Exists(filePath)) { return new List<Tip>(); }
        try
        {
            string json = File.ReadAllText(filePath);
            return Newtonsoft.Json.JsonConvert.DeserializeObject<List<Tip>>(json) ?? new List<Tip>();
        }
        catch (Exception exc)
        {
            DiagnosticLogger.WriteErrorLog(exc.ToString(), exc, "Exception on ReadTips():", false);
            return new List<Tip>();
        }
    }

    /// <summary>
    /// Each line of the countries file is a region code that becomes an entry in two maps keyed by
    /// that code. One map holds RegionInfo.DisplayName, the localized name, and the other holds
    /// EnglishName. Both have all parentheses removed, so a name of the form "A (B)" is stored as
    /// "A B".
    /// </summary>
    public (Dictionary<string, string> countries, Dictionary<string, string> countriesInEnglish) LoadCountryNamesAll()
    {
        Dictionary<string, string> countriesAllLanguages = new Dictionary<string, string>();
        Dictionary<string, string> countriesAllLanguagesInEnglish = new Dictionary<string, string>();

        if (File.Exists(ProgramConstants.PROGRAM_DATA_FOLDER + ProgramConstants.COUNTRIES_ALL_FILENAME))
        {
            try
            {
                // File.ReadLines reads lazily, so an I/O error in the middle of the loop reaches
                // the outer catch, and the entries added up to that point are still returned.
                IEnumerable<string> countryTwoLetterISOAbbreviations = File.ReadLines(ProgramConstants.PROGRAM_DATA_FOLDER + ProgramConstants.COUNTRIES_ALL_FILENAME);
                foreach (string countryTwoLetterISOAbbreviation in countryTwoLetterISOAbbreviations)
                {
                    // The per-line try skips any line that RegionInfo rejects (for example a blank
                    // line or an unknown code) or that repeats an earlier code, because
                    // Dictionary.Add throws on a duplicate key. One bad line costs only that entry
                    // and a log record.
                    try
                    {
                        System.Globalization.RegionInfo region = new System.Globalization.RegionInfo(countryTwoLetterISOAbbreviation);
                        string displayName = region.DisplayName.Replace("(", string.Empty).Replace(")", string.Empty);
                        string englishName = region.EnglishName.Replace("(", string.Empty).Replace(")", string.Empty);
                        countriesAllLanguages.Add(countryTwoLetterISOAbbreviation, displayName);
                        countriesAllLanguagesInEnglish.Add(countryTwoLetterISOAbbreviation, englishName);
                    }
                    catch (Exception exc)
                    {
                        DiagnosticLogger.WriteErrorLog(exc.ToString(), exc, "Exception on ReadCountries():", false);
                    }
                }
            }
            catch (Exception exc)
            {
                DiagnosticLogger.WriteErrorLog(exc.ToString(), exc, "Exception on ReadCountries():", false);
            }
        }

        return (countriesAllLanguages, countriesAllLanguagesInEnglish);
    }

    /// <summary>
    /// Same two-map build as LoadCountryNamesAll, with two differences: the code "IC" is not passed
    /// to RegionInfo and gets a fixed label in both maps, and region names keep their parentheses.
    /// </summary>
    public (Dictionary<string, string> pssAbbreviations, Dictionary<string, string> pssAbbreviationsInEnglish) LoadCountryNamesPss()
    {
        Dictionary<string, string> pssAbbreviationsAllLanguages = new Dictionary<string, string>();
        Dictionary<string, string> pssAbbreviationsAllLanguagesInEnglish = new Dictionary<string, string>();

        if (File.Exists(ProgramConstants.PROGRAM_DATA_FOLDER + ProgramConstants.COUNTRIES_PSS_FILENAME))
        {
            try
            {
                IEnumerable<string> pssTwoLetterISOAbbreviations = File.ReadLines(ProgramConstants.PROGRAM_DATA_FOLDER + ProgramConstants.COUNTRIES_PSS_FILENAME);
                foreach (string pssTwoLetterISOAbbreviation in pssTwoLetterISOAbbreviations)
                {
                    try
                    {
                        if (pssTwoLetterISOAbbreviation == "IC")
                        {
                            pssAbbreviationsAllLanguages.Add(pssTwoLetterISOAbbreviation, "IC (International Chairman)");
                            pssAbbreviationsAllLanguagesInEnglish.Add(pssTwoLetterISOAbbreviation, "IC (International Chairman)");
                        }
                        else
                        {
                            System.Globalization.RegionInfo region = new System.Globalization.RegionInfo(pssTwoLetterISOAbbreviation);
                            pssAbbreviationsAllLanguages.Add(pssTwoLetterISOAbbreviation, region.DisplayName);
                            pssAbbreviationsAllLanguagesInEnglish.Add(pssTwoLetterISOAbbreviation, region.EnglishName); ;
                        }
                    }
                    catch (Exception exc)
                    {
                        DiagnosticLogger.WriteErrorLog(exc.ToString(), exc, "Exception on ReadPssCountries():", false);
                    }
                }
            }
            catch (Exception exc)
            {
                DiagnosticLogger.WriteErrorLog(exc.ToString(), exc, "Exception on ReadPssCountries():", false);
            }
        }

        return (pssAbbreviationsAllLanguages, pssAbbreviationsAllLanguagesInEnglish);
    }

    // Internal helper to read and decrypt data
    private string ReadDecryptedFile(string filePath)
    {
        // Returns the decrypted text of filePath, decompressed where possible, or an empty string
        // on failure. The congregation loaders below treat an empty result as a signal to keep
        // their default object.
        try
        {
            string rawFile = File.ReadAllText(filePath);
            string encryptionPassword = appContext.Config.LOCAL_DATA_ENTROPY;
            string jsonFile = EncryptionHelper.UnprotectForCurrentUser(rawFile, encryptionPassword);

            // A GUID_EMPTY result is handled as a failed decryption. It is logged and the file is
            // deleted in the background, so the next load finds no file and returns the default
            // object.
            if (jsonFile == ProgramConstants.GUID_EMPTY)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "", () => (
                    filePath
                ), true);
                Task.Run(() => File.Delete(filePath));
                return string.Empty;
            }
            else
            {
                try
                {
                    // Data files may be gzip-compressed or plain JSON. The ReadCompleted log entry
                    // receives whichever text is returned, decompressed here or the decrypted text
                    // in the catch below.
                    string jsonContent = GzipStringCodec.Decompress(jsonFile);
                    DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadCompleted, "", () => (
                        filePath,
                        jsonContent
                    ), false);

                    return jsonContent;
                }
                catch (Exception)
                {
                    DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadCompleted, "", () => (
                        filePath,
                        jsonFile
                    ), false);
                    return jsonFile;
                }
            }
        }
        catch (Exception)
        {
            // Reaching here means the file could not be read or decrypted. It is logged with false
            // as the last argument, unlike the GUID_EMPTY branch, and is deleted in the background
            // as well.
            DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "", () => (
                filePath
            ), false);
            Task.Run(() => File.Delete(filePath));
            return string.Empty;
        }
    }

    /// <summary>
    /// The file path is built by plain concatenation: folder + CONGREGATION_FILENAME +
    /// MY_DATA_VERSION_SEPARATOR + MY_DATA_VERSION_75 + MY_DATA_FILE_EXTENSION.
    /// environmentDataFilesPath must therefore already end with a separator. A missing, empty or
    /// failing file returns the new Congregation created at the start.
    /// </summary>
    public Congregation LoadCongregation(string environmentDataFilesPath, bool isPublicServer)
    {
        bool isPublicServerDatabase = isPublicServer;
        Congregation congregation = new Congregation();
        string congregationFilepath = environmentDataFilesPath + ProgramConstants.CONGREGATION_FILENAME + ProgramConstants.MY_DATA_VERSION_SEPARATOR + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadStarted, "", () => (
            congregationFilepath
        ));

        if (File.Exists(congregationFilepath))
        {
            try
            {
                // isPublicServer selects DecryptFileContent for the public-server database.
                // Otherwise ReadDecryptedFile is used, which returns empty text and deletes the
                // file when decryption fails.
                string congregationFileContent = isPublicServerDatabase
                    ? DecryptFileContent(congregationFilepath)
                    : ReadDecryptedFile(congregationFilepath);
                if (!string.IsNullOrWhiteSpace(congregationFileContent))
                {
                    congregation = JsonConvert.DeserializeObject<Congregation>(congregationFileContent);
                    DiagnosticLogHelper.RecordLoadedSnapshot(
                        congregationFilepath,
                        congregationFileContent,
                        congregation
                    );
                }
            }
            catch (Exception exc)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "", () => (
                    congregationFilepath
                ), true);
                // Exceptions reaching here come from DecryptFileContent, deserialization or the
                // snapshot record, since ReadDecryptedFile catches its own. They are logged and
                // reported to the webhook in the background, the file is kept, and the default
                // object is returned.
                Task.Run(() => WebHelper.SendDataToWebhook($"{appContext.Config.YearReportedForMinistry}:{appContext.Config.MonthReportedForMinistry}|" + exc.ToString()));
            }
        }

        return congregation;
    }

    /// <summary>
    /// Same steps as LoadCongregation, applied to the CONGREGATION_APP_FILENAME file. Returns a new
    /// CongregationApp when the file is missing, its content is blank or a step throws.
    /// </summary>
    public CongregationApp LoadCongregationApp(string environmentDataFilesPath, bool isPublicServer)
    {
        bool isPublicServerDatabase = isPublicServer;
        CongregationApp congregationApp = new CongregationApp();
        string congregationAppFilepath = environmentDataFilesPath + ProgramConstants.CONGREGATION_APP_FILENAME + ProgramConstants.MY_DATA_VERSION_SEPARATOR + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadStarted, "", () => (
            congregationAppFilepath
        ));

        if (File.Exists(congregationAppFilepath))
        {
            try
            {
                string congregationFileContent = isPublicServerDatabase
                    ? DecryptFileContent(congregationAppFilepath)
                    : ReadDecryptedFile(congregationAppFilepath);
                if (!string.IsNullOrWhiteSpace(congregationFileContent))
                {
                    congregationApp = JsonConvert.DeserializeObject<CongregationApp>(congregationFileContent);
                    DiagnosticLogHelper.RecordLoadedSnapshot(
                        congregationAppFilepath,
                        congregationFileContent,
                        congregationApp
                    );
                }
            }
            catch (Exception exc)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "", () => (
                    congregationAppFilepath
                ), true);
                Task.Run(() => WebHelper.SendDataToWebhook($"{appContext.Config.YearReportedForMinistry}:{appContext.Config.MonthReportedForMinistry}|" + exc.ToString()));
            }
        }

        return congregationApp;
    }

    /// <summary>
    /// Same steps as LoadCongregation, applied to the CONGREGATION_SCHEDULE_FILENAME file. Returns
    /// a new CongregationSchedule when the file is missing, its content is blank or a step throws.
    /// </summary>
    public CongregationSchedule LoadCongregationSchedule(string environmentDataFilesPath, bool isPublicServer)
    {
        bool isPublicServerDatabase = isPublicServer;
        CongregationSchedule congregationSchedule = new CongregationSchedule();
        string congregationScheduleFilepath = environmentDataFilesPath + ProgramConstants.CONGREGATION_SCHEDULE_FILENAME + ProgramConstants.MY_DATA_VERSION_SEPARATOR + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadStarted, "", () => (
            congregationScheduleFilepath
        ));

        if (File.Exists(congregationScheduleFilepath))
        {
            try
            {
                string congregationFileContent = isPublicServerDatabase
                    ? DecryptFileContent(congregationScheduleFilepath)
                    : ReadDecryptedFile(congregationScheduleFilepath);
                if (!string.IsNullOrWhiteSpace(congregationFileContent))
                {
                    congregationSchedule = JsonConvert.DeserializeObject<CongregationSchedule>(congregationFileContent);
                    DiagnosticLogHelper.RecordLoadedSnapshot(
                        congregationScheduleFilepath,
                        congregationFileContent,
                        congregationSchedule
                    );
                }
            }
            catch (Exception exc)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "", () => (
                    congregationScheduleFilepath
                ), true);
                Task.Run(() => WebHelper.SendDataToWebhook($"{appContext.Config.YearReportedForMinistry}:{appContext.Config.MonthReportedForMinistry}|" + exc.ToString()));
            }
        }

        return congregationSchedule;
    }

    /// <summary>
    /// Same steps as LoadCongregation, applied to the CONGREGATION_TERRITORY_FILENAME file. Returns
    /// a new CongregationTerritory when the file is missing, its content is blank or a step throws.
    /// </summary>
    public CongregationTerritory LoadCongregationTerritory(string environmentDataFilesPath, bool isPublicServer)
    {
        bool isPublicServerDatabase = isPublicServer;
        CongregationTerritory congregationTerritory = new CongregationTerritory();
        string congregationTerritoryFilepath = environmentDataFilesPath + ProgramConstants.CONGREGATION_TERRITORY_FILENAME + ProgramConstants.MY_DATA_VERSION_SEPARATOR + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
        DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.ReadStarted, "", () => (
            congregationTerritoryFilepath
        ));

        if (File.Exists(congregationTerritoryFilepath))
        {
            try
            {
                string congregationFileContent = isPublicServerDatabase
                    ? DecryptFileContent(congregationTerritoryFilepath)
                    : ReadDecryptedFile(congregationTerritoryFilepath);
                if (!string.IsNullOrWhiteSpace(congregationFileContent))
                {
                    congregationTerritory = JsonConvert.DeserializeObject<CongregationTerritory>(congregationFileContent);
                    DiagnosticLogHelper.RecordLoadedSnapshot(
                        congregationTerritoryFilepath,
                        congregationFileContent,
                        congregationTerritory
                    );
                }
            }
            catch (Exception exc)
            {
                DiagnosticLogHelper.Write(DiagnosticLogHelper.LogEventKind.Failed, "", () => (
                    congregationTerritoryFilepath
                ), true);
                Task.Run(() => WebHelper.SendDataToWebhook($"{appContext.Config.YearReportedForMinistry}:{appContext.Config.MonthReportedForMinistry}|" + exc.ToString()));
            }
        }

        return congregationTerritory;
    }
}
