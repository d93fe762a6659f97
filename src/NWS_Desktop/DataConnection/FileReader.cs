/*
 * Reads the program's files from disk into model objects: encrypted user data, settings and keys,
 * plain JSON language data, line lists of country and region codes, template and log folders, and
 * zip archives for backups and imports. Local encrypted files go through ReadUnprotect with the
 * config's entropy. Files from a backup go through ReadDecryptBackupData, which decrypts with the
 * data key and then gzip-decompresses, and the restoreBackupData flag picks between them per call.
 * Most loaders catch, log and return an empty or default value instead of throwing. Archives are
 * unpacked into the temp or updates folder, which is emptied first through the FileWriter.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.Views.OtherViews;
using Ionic.Zip;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace NWS_Desktop.DataConnection
{
    /// <summary>
    /// Keeps no cache. Each Load call reads its file again and builds a fresh object, so two calls
    /// give separate instances that don't share changes.
    /// </summary>
    public class FileReader
    {
        /// <summary>
        /// The FileWriter built here shares the same data object. In this class it is used only to
        /// empty the temp and updates folders around archive extraction.
        /// </summary>
        public FileReader(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
            FileWriter = new FileWriter(_nwsDataObject);
        }
        /// <summary>
        /// Supplies Config (entropy, data, zip and transfer keys) and ProgramUI (localized error
        /// text returned by the import methods). Both are read through this reference at each call,
        /// so a Config assigned to the object later is picked up by the next load.
        /// </summary>
        readonly NWSDataObject _nwsDataObject;
        readonly JsonSerializerSettings _jsonSettings = new() { DateParseHandling = DateParseHandling.DateTime, DateTimeZoneHandling = DateTimeZoneHandling.Unspecified };
        readonly FileWriter FileWriter;
        /// <summary>
        /// Returns the decrypted key text. It returns an empty string when the file is missing,
        /// when decryption gives its failure sentinel, or when anything throws, so callers can't
        /// tell these cases apart from the result alone.
        /// </summary>
        public string LoadRegistrationKey()
        {
            if (File.Exists(ProgramConstants.NW_SCHEDULER_FOLDER + ProgramConstants.REGISTRATION_KEY_FILENAME))
            {
                try
                {
                    // Reading needs the same LOCAL_DATA_ENTROPY the file was written with. The
                    // path is plain concatenation, so NW_SCHEDULER_FOLDER has to end with a
                    // separator.
                    string key = EncryptionHelper.Unprotect(File.ReadAllText(ProgramConstants.NW_SCHEDULER_FOLDER + ProgramConstants.REGISTRATION_KEY_FILENAME), _nwsDataObject.Config.LOCAL_DATA_ENTROPY);
                    // Unprotect can hand back this sentinel string in place of the text, so the
                    // value must be compared before it is used as a key.
                    if (key != "UNABLE_TO_DECRYPT")
                    {
                        return key;
                    }
                    else
                    {
                        // The log write is queued on the thread pool, so the method returns
                        // without waiting for it. The same pattern recurs through the
                        // registration, settings and user-data loaders.
                        Task.Run(() => LogWriter.WriteErrorLog("LoadRegistrationKey() Error: UNABLE_TO_DECRYPT"));
                        return "";
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("LoadRegistrationKey() Error: " + ex.ToString()));
                    return "";
                }
            }
            return "";
        }

        /// <summary>
        /// Starts from a default Settings and replaces it only when the encrypted file decrypts and
        /// deserializes. A missing file, a sentinel result and an exception all yield that default.
        /// </summary>
        public Settings LoadSettings()
        {
            Settings settingsNEW = new();
            if (File.Exists(ProgramConstants.NW_SCHEDULER_FOLDER + ProgramConstants.SETTINGS_NEW_FILENAME))
            {
                try
                {
                    var data = EncryptionHelper.Unprotect(File.ReadAllText(ProgramConstants.NW_SCHEDULER_FOLDER + ProgramConstants.SETTINGS_NEW_FILENAME), _nwsDataObject.Config.LOCAL_DATA_ENTROPY);
                    if (data != "UNABLE_TO_DECRYPT")
                    {
                        // JsonConvert returns null for a document that is the JSON literal null,
                        // and the null-forgiving operator doesn't change that.
                        settingsNEW = JsonConvert.DeserializeObject<Settings>(data)!;
                        return settingsNEW;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("LoadSettings() error: " + ex.ToString()));
                    return settingsNEW;
                }
            }
            return settingsNEW;
        }

        /// <summary>
        /// Read as plain JSON, unlike the settings and key files, so it needs neither entropy nor
        /// config. A missing or unparsable file gives a fresh DataTimestamps.
        /// </summary>
        public DataTimestamps LoadDataTimestamps()
        {
            if (File.Exists(ProgramConstants.NW_SCHEDULER_FOLDER + ProgramConstants.DATA_TIMESTAMPS_FILENAME))
            {
                try
                {
                    return JsonConvert.DeserializeObject<DataTimestamps>(File.ReadAllText(ProgramConstants.NW_SCHEDULER_FOLDER + ProgramConstants.DATA_TIMESTAMPS_FILENAME))!;
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog(ex.ToString()));
                    return new DataTimestamps();
                }
            }
            return new DataTimestamps();
        }

        /// <summary>
        /// Decrypts and deserializes the sharing log for congregations and speakers. A missing file
        /// or any failure gives an empty list, never null from the catch path.
        /// </summary>
        public List<LogEntry2> LoadPublicSpeakerSharingCongregationAndSpeakersLogs()
        {
            // This folder is joined with an explicit backslash. Most other paths in this class
            // instead rely on the folder constant already ending in one.
            string filename = ProgramConstants.PUBLIC_SPEAKER_SHARING_LOGS_FOLDER
                + "\\" + ProgramConstants.PUBLIC_SPEAKER_SHARING_CONGREGATIONS_AND_SPEAKERS_LOGS_FILENAME;

            if (File.Exists(filename))
            {
                try
                {
                    // There is no sentinel check here. If Unprotect returns its failure string,
                    // that text is not JSON, so deserialization throws and the catch turns it into
                    // an empty list.
                    return JsonConvert.DeserializeObject<List<LogEntry2>>(EncryptionHelper.Unprotect(File.ReadAllText(filename), _nwsDataObject.Config.LOCAL_DATA_ENTROPY))!;
                }
                catch (Exception ex)
                {
                    // Logged synchronously, unlike the Task.Run logging used by the key, settings
                    // and user-data loaders, so the caller waits for the write.
                    LogWriter.WriteErrorLog(ex.ToString());
                    return new List<LogEntry2>();
                }
            }
            return new List<LogEntry2>();
        }

        /// <summary>
        /// Follows the same read path as the congregations-and-speakers log, but for the requests
        /// log file. It fails the same way: an empty list on any error.
        /// </summary>
        public List<LogEntry2> LoadPublicSpeakerSharingRequestsLogs()
        {
            string filename = ProgramConstants.PUBLIC_SPEAKER_SHARING_LOGS_FOLDER
                + "\\" + ProgramConstants.PUBLIC_SPEAKER_SHARING_REQUESTS_LOGS_FILENAME;

            if (File.Exists(filename))
            {
                try
                {
                    return JsonConvert.DeserializeObject<List<LogEntry2>>(EncryptionHelper.Unprotect(File.ReadAllText(filename), _nwsDataObject.Config.LOCAL_DATA_ENTROPY))!;
                }
                catch (Exception ex)
                {
                    LogWriter.WriteErrorLog(ex.ToString());
                    return new List<LogEntry2>();
                }
            }
            return new List<LogEntry2>();
        }

        /// <summary>
        /// Returns the base names of the .txt logs, newest creation time first. LoadEmailLogs takes
        /// one of these names back and rebuilds the full path from it.
        /// </summary>
        public List<string> LoadEmailLogFilenames()
        {
            string folder = ProgramConstants.EMAIL_LOGS_FOLDER;
            if (Directory.Exists(folder))
            {
                try
                {
                    // Only the top folder is searched. For example, a.txt created earlier and
                    // b.txt created later give ["b", "a"], with extensions removed.
                    return Directory.GetFiles(folder, "*.txt").OrderByDescending(o => new FileInfo(o).CreationTime).Select(Path.GetFileNameWithoutExtension).ToList();
                }
                catch (Exception ex)
                {
                    LogWriter.WriteErrorLog(ex.ToString());
                    return new List<string>();
                }
            }
            return new List<string>();
        }

        /// <summary>
        /// dataID is one of the names from LoadEmailLogFilenames. The path is folder + dataID +
        /// ".txt" by plain concatenation, so EMAIL_LOGS_FOLDER must end with a separator for the
        /// file to be found.
        /// </summary>
        public string LoadEmailLogs(string dataID)
        {
            string filename = ProgramConstants.EMAIL_LOGS_FOLDER + dataID + ".txt";

            if (File.Exists(filename))
            {
                try
                {
                    return File.ReadAllText(filename); 
                }
                catch (Exception ex)
                {
                    LogWriter.WriteErrorLog(ex.ToString());
                    return "";
                }
            }
            return "";
        }

        /// <summary>
        /// Reports through the tuple instead of a default list: (true, "", list) on success,
        /// otherwise false with a message and null. Callers must check the flag before touching the
        /// list.
        /// </summary>
        public (bool, string, List<Language>?) LoadLanguages()
        {
            string filename = ProgramConstants.PROGRAM_DATA_FOLDER + ProgramConstants.LANGUAGES_FILENAME;
            if (!File.Exists(filename))
            {
                return (false, "File does not exist: " + filename, null);
            }

            try
            {
                // A file whose JSON is null deserializes to null. That case is reported as a
                // failure rather than returned as an empty list.
                List<Language>? languages = JsonConvert.DeserializeObject<List<Language>>(File.ReadAllText(filename));
                if (languages == null)
                {
                    return (false, "Failed to deserialize Languages file.", null);
                }
                return (true, "", languages);
            }
            catch (Exception ex)
            {
                LogWriter.WriteErrorLog(ex.ToString());
                // The message returned is the full exception text, the same text that was just
                // logged.
                return (false, ex.ToString(), null);
            }
        }

        /// <summary>
        /// Walks two fixed trees, built-in templates then user templates, each laid out as
        /// root/group/type/files. The type is the name of the second-level folder, and files lying
        /// directly in the first two levels are ignored.
        /// </summary>
        public List<TemplateFile> LoadTemplates()
        {
            List<TemplateFile> templateList = new();
            // One try covers both trees, so an error part way stops the walk and returns whatever
            // was collected up to then.
            try
            {
                if (Directory.Exists(ProgramConstants.TEMPLATES_FOLDER))
                {
                    foreach (string folder in Directory.GetDirectories(ProgramConstants.TEMPLATES_FOLDER))
                    {
                        foreach (string dir in Directory.GetDirectories(folder))
                        {
                            DirectoryInfo dirInfo = new(dir);
                            string type = dirInfo.Name;
                            foreach (string file in Directory.GetFiles(dir))
                            {
                                // Files whose name, with extension, begins with a tilde are left
                                // out of the list.
                                if (!Path.GetFileName(file).StartsWith("~"))
                                {
                                    // The name is the part before the first underscore. For
                                    // example, Weekly_3.docx and Weekly.docx both give Name
                                    // "Weekly".
                                    TemplateFile newTemplate = new() { Type = type, Name = Path.GetFileNameWithoutExtension(file).Split('_').FirstOrDefault(), FilePath = file };
                                    // Multiple is set only when the name contains an underscore,
                                    // and it is taken from the last segment. Weekly_3 gives 3, and
                                    // Weekly_A_2 gives Name "Weekly" with Multiple 2.
                                    if (Path.GetFileNameWithoutExtension(file).Split('_').Count() > 1)
                                    {
                                        int multiple = 1;
                                        // TryParse writes 0 to its out variable when parsing
                                        // fails, so the starting 1 is overwritten whatever
                                        // happens: Weekly_x gives Multiple 0.
                                        int.TryParse(Path.GetFileNameWithoutExtension(file).Split('_').LastOrDefault(), out multiple);
                                        newTemplate.Multiple = multiple;
                                    }
                                    templateList.Add(newTemplate);
                                }
                            }
                        }
                    }
                }

                // User templates go through the same walk after the built-in ones, so they come
                // after them in the returned list.
                if (Directory.Exists(ProgramConstants.MY_TEMPLATES_FOLDER))
                {
                    foreach (string folder in Directory.GetDirectories(ProgramConstants.MY_TEMPLATES_FOLDER))
                    {
                        foreach (string dir in Directory.GetDirectories(folder))
                        {
                            DirectoryInfo dirInfo = new(dir);
                            string type = dirInfo.Name;
                            foreach (string file in Directory.GetFiles(dir))
                            {
                                if (!Path.GetFileName(file).StartsWith("~"))
                                {
                                    // User templates are flagged Custom, and their display name
                                    // gets the prefix "* ". For example, Weekly_2.docx becomes "*
                                    // Weekly" with Multiple 2.
                                    TemplateFile newTemplate = new() { Type = type, Name = "* " + Path.GetFileNameWithoutExtension(file).Split('_').FirstOrDefault(), FilePath = file, Custom = true };
                                    if (Path.GetFileNameWithoutExtension(file).Split('_').Count() > 1)
                                    {
                                        int multiple = 1;
                                        int.TryParse(Path.GetFileNameWithoutExtension(file).Split('_').LastOrDefault(), out multiple);
                                        newTemplate.Multiple = multiple;
                                    }
                                    templateList.Add(newTemplate);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteErrorLog(ex.ToString());
            }
            return templateList;
        }

        /// <summary>
        /// Static, and needs no config. The data sits in a subfolder named by the language code. A
        /// blank code, a missing folder or a folder with no JSON file each give an empty list.
        /// </summary>
        public static List<MidweekMeetingData> LoadMidweekMeetingData(string languageCode)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(languageCode))
                {
                    return new List<MidweekMeetingData>();
                }

                string meetingDataFolder = Path.Combine(ProgramConstants.MEETING_DATA_FOLDER, languageCode);
                if (!Directory.Exists(meetingDataFolder))
                {
                    return new List<MidweekMeetingData>();
                }

                // Only the first .json file the enumeration yields is read, and any others are
                // ignored. The file system decides which file comes first.
                string? filePath = Directory.EnumerateFiles(meetingDataFolder, "*.json").FirstOrDefault();
                if (filePath == null)
                {
                    return new List<MidweekMeetingData>();
                }

                string json = File.ReadAllText(filePath);
                // A JSON null document becomes an empty list here, so this method never returns
                // null.
                return JsonConvert.DeserializeObject<List<MidweekMeetingData>>(json) ?? new List<MidweekMeetingData>();
            }
            catch (Exception ex)
            {
                LogWriter.WriteErrorLog(ex.ToString());
                return new List<MidweekMeetingData>();
            }
        }

        /// <summary>
        /// Static, so it needs no FileReader or config. Returns (true, "", ui) or (false, message,
        /// null), where the message names the path that was tried.
        /// </summary>
        public static (bool, string, ProgramUI?) LoadProgramUI(string languageCode)
        {
            // Path.Combine adds the separators, so PROGRAM_DATA_FOLDER works here with or without
            // a trailing one, unlike the concatenated paths elsewhere in this class.
            string filePath = Path.Combine(ProgramConstants.PROGRAM_DATA_FOLDER, languageCode, ProgramConstants.PROGRAM_UI_FILENAME);
            if (!File.Exists(filePath))
            {
                return (false, "File does not exist: " + filePath, null);
            }

            try
            {
                ProgramUI? programUI = JsonConvert.DeserializeObject<ProgramUI>(File.ReadAllText(filePath));
                if (programUI == null)
                {
                    return (false, "Failed to deserialize ProgramUI file: " + filePath, null);
                }
                return (true, "", programUI);
            }
            catch (Exception ex)
            {
                LogWriter.WriteErrorLog(ex.ToString());
                // The failure message carries both the path and the full exception text, so a
                // caller can show it without reading the log.
                return (false, "Trying to open: " + filePath + " Error Message: " + ex.ToString(), null);
            }
        }

        /// <summary>
        /// Uses the same language-folder layout as LoadProgramUI, but every failure collapses to an
        /// empty list instead of a message. A missing file is not logged.
        /// </summary>
        public static List<Outline> LoadOutlines(string languageCode)
        {
            string filePath = Path.Combine(ProgramConstants.PROGRAM_DATA_FOLDER, languageCode, ProgramConstants.OUTLINES_FILENAME);
            if (!File.Exists(filePath))
            {
                return new List<Outline>();
            }

            try
            {
                // A JSON null document is replaced by an empty list, so callers never receive
                // null.
                return JsonConvert.DeserializeObject<List<Outline>>(File.ReadAllText(filePath)) ?? new List<Outline>();
            }
            catch (Exception ex)
            {
                LogWriter.WriteErrorLog(ex.ToString());
                return new List<Outline>();
            }
        }

        /// <summary>
        /// Loads the song list with the same pattern. A missing file returns quietly, and only read
        /// or parse errors are logged.
        /// </summary>
        public static List<Song> LoadSongs(string languageCode)
        {
            string filePath = Path.Combine(ProgramConstants.PROGRAM_DATA_FOLDER, languageCode, ProgramConstants.SONGS_FILENAME);
            if (!File.Exists(filePath))
            {
                return new List<Song>();
            }

            try
            {
                return JsonConvert.DeserializeObject<List<Song>>(File.ReadAllText(filePath)) ?? new List<Song>();
            }
            catch (Exception ex)
            {
                LogWriter.WriteErrorLog(ex.ToString());
                return new List<Song>();
            }
        }

        /// <summary>
        /// Built-in literature comes from the language data folder. LoadLiteratureItems drops
        /// Inbuilt items from the user file, so built-in items reach the program only through this
        /// method.
        /// </summary>
        public List<LiteratureItem> LoadInbuiltLiteratureItems(string languageCode)
        {
            string filePath = Path.Combine(ProgramConstants.PROGRAM_DATA_FOLDER, languageCode, ProgramConstants.LITERATURE_ITEMS_PRELOADED_FILENAME);
            if (!File.Exists(filePath))
            {
                return new List<LiteratureItem>();
            }

            try
            {
                var result = JsonConvert.DeserializeObject<List<LiteratureItem>>(File.ReadAllText(filePath)) ?? new List<LiteratureItem>();
                foreach (var item in result)
                {
                    // Inbuilt is forced to true whatever the JSON says. UpdateCategory runs on
                    // each item after that flag is set.
                    item.Inbuilt = true;
                    item.UpdateCategory();
                }
                return result;
            }
            catch (Exception ex)
            {
                LogWriter.WriteErrorLog(ex.ToString());
                return new List<LiteratureItem>();
            }
        }

        /// <summary>
        /// Follows the same pattern for tips: a missing file or any error gives an empty list.
        /// </summary>
        public List<Tip> LoadTips(string languageCode)
        {
            string filePath = Path.Combine(ProgramConstants.PROGRAM_DATA_FOLDER, languageCode, ProgramConstants.TIPS_FILENAME);

            if (!File.Exists(filePath))
            {
                return new List<Tip>();
            }

            try
            {
                return JsonConvert.DeserializeObject<List<Tip>>(File.ReadAllText(filePath)) ?? new List<Tip>();
            }
            catch (Exception ex)
            {
                LogWriter.WriteErrorLog(ex.ToString());
                return new List<Tip>();
            }
        }

        /// <summary>
        /// Returns two dictionaries keyed by the code on each line: one of localized display names
        /// and one of English names. Each line is added to both dictionaries or to neither, so
        /// their keys always match.
        /// </summary>
        public (Dictionary<string, string>, Dictionary<string, string>) LoadCountriesAll()
        {
            Dictionary<string, string> countriesAllDisplayName = new();
            Dictionary<string, string> countriesAllEnglishName = new();
            if (File.Exists(ProgramConstants.PROGRAM_DATA_FOLDER + ProgramConstants.COUNTRIES_ALL_FILENAME))
            {
                try
                {
                    // File.ReadLines streams the file. An I/O error part way lands in the outer
                    // catch and keeps the entries read so far.
                    foreach (string line in File.ReadLines(ProgramConstants.PROGRAM_DATA_FOLDER + ProgramConstants.COUNTRIES_ALL_FILENAME))
                    {
                        try
                        {
                            // Each line must be a code that RegionInfo accepts. An unknown code
                            // throws, is logged, and only that line is skipped. A repeated code
                            // throws on the first Add, so it too is skipped without touching the
                            // second dictionary.
                            RegionInfo region = new(line);
                            // Parentheses are removed but their contents kept, so a name like
                            // "Name (Area)" becomes "Name Area".
                            string displayName = region.DisplayName.Replace("(", "").Replace(")", "");
                            string englishName = region.EnglishName.Replace("(", "").Replace(")", "");
                            countriesAllDisplayName.Add(line, displayName);
                            countriesAllEnglishName.Add(line, englishName);
                        }
                        catch (Exception ex)
                        {
                            LogWriter.WriteErrorLog(ex.ToString());
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogWriter.WriteErrorLog(ex.ToString());
                }
            }
            return (countriesAllDisplayName, countriesAllEnglishName);
        }

        /// <summary>
        /// Uses the same two-dictionary layout as LoadCountriesAll, but here the names keep their
        /// parentheses.
        /// </summary>
        public (Dictionary<string, string>, Dictionary<string, string>) LoadCountriesPSS()
        {
            Dictionary<string, string> countriesPSSDisplayName = new();
            Dictionary<string, string> countriesPSSEnglishName = new();
            if (File.Exists(ProgramConstants.PROGRAM_DATA_FOLDER + ProgramConstants.COUNTRIES_PSS_FILENAME))
            {
                try
                {
                    foreach (string line in File.ReadLines(ProgramConstants.PROGRAM_DATA_FOLDER + ProgramConstants.COUNTRIES_PSS_FILENAME))

                    {
                        try
                        {
                            // EU gets fixed English text in both dictionaries instead of a
                            // RegionInfo lookup, so the display-name map shows it untranslated.
                            if (line == "EU")
                            {
                                countriesPSSDisplayName.Add(line, "European Union");
                                countriesPSSEnglishName.Add(line, "European Union");
                            }
                            else
                            {
                                // Any other code goes through RegionInfo. A bad or repeated code
                                // is logged and skipped, as in LoadCountriesAll.
                                RegionInfo region = new(line);
                                countriesPSSDisplayName.Add(line, region.DisplayName);
                                countriesPSSEnglishName.Add(line, region.EnglishName);
                            }
                        }
                        catch (Exception ex)
                        {
                            LogWriter.WriteErrorLog(ex.ToString());
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogWriter.WriteErrorLog(ex.ToString());
                }
            }
            return (countriesPSSDisplayName, countriesPSSEnglishName);
        }

        /// <summary>
        /// Reads lines of the form code,name. For example, "US.CA,California" gives RegionCode
        /// "US.CA" and Name "California", and SetAltName receives "US".
        /// </summary>
        public List<RegionInfo2> LoadRegions()
        {
            List<RegionInfo2> regions = new();
            if (File.Exists(ProgramConstants.PROGRAM_DATA_FOLDER + ProgramConstants.REGIONS_FILENAME))
            {
                // There is no per-line catch here, unlike the country loaders. A failure in
                // SetAltName or in reading ends the loop and keeps the regions added so far.
                try
                {
                    foreach (string line in File.ReadLines(ProgramConstants.PROGRAM_DATA_FOLDER + ProgramConstants.REGIONS_FILENAME))
                    {
                        string[] temp = line.Split(',');
                        // Lines without a comma are skipped. With more than one comma, only the
                        // second field becomes the name.
                        if (temp.Length > 1)
                        {
                            string regionCode = temp[0];
                            // The country code is the part before the first dot. A code with no
                            // dot is passed whole.
                            string countryCode = temp[0].Split('.').FirstOrDefault();
                            string name = temp[1];
                            RegionInfo2 region = new RegionInfo2() { RegionCode = regionCode, Name = name };
                            region.SetAltName(countryCode);
                            regions.Add(region);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogWriter.WriteErrorLog(ex.ToString());
                }
            }
            return regions;
        }

        /// <summary>
        /// Shared reader for local user-data files. It returns the plain text, or "" after logging
        /// with the file name when it gets the sentinel or any exception. The per-entity loaders
        /// treat "" as keep-the-default.
        /// </summary>
        private string ReadUnprotect(string fileName)
        {
            try
            {
                string data = EncryptionHelper.Unprotect(File.ReadAllText(fileName), _nwsDataObject.Config.LOCAL_DATA_ENTROPY);
                if (data != "UNABLE_TO_DECRYPT")
                {
                    return data;
                }

                Task.Run(() => LogWriter.WriteErrorLog("FileReader ReadUnprotect() UNABLE_TO_DECRYPT Error. Filename: " + fileName));
                return "";
            }
            catch (Exception ex)
            {
                Task.Run(() => LogWriter.WriteErrorLog("FileReader ReadUnprotect() Error. Filename: " + fileName + Environment.NewLine + ex.ToString()));
                return "";
            }
        }

        /// <summary>
        /// Every user-data loader below follows this shape. It builds the path as folder + name +
        /// "_" + MY_DATA_VERSION_75 + extension, reads it through ReadDecryptBackupData when
        /// restoring or ReadUnprotect otherwise, and deserializes only non-blank text. Any other
        /// outcome returns the fresh default created first.
        /// </summary>
        public Models.Congregation LoadCongregation(string folder, bool restoreBackupData)
        {
            Models.Congregation congregationNEW = new();

            // folder is concatenated directly, so it must end with a separator. Example: folder
            // C:\Data\ with name N, version V and extension X gives C:\Data\N_VX.
            string filename = folder + ProgramConstants.CONGREGATION_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    // restoreBackupData picks the key and format. Backup files use the config's
                    // DATA_KEY and are gzip-compressed; local files use Unprotect with
                    // LOCAL_DATA_ENTROPY.
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);

                    // Both readers return "" on failure, so this check is what keeps failed reads
                    // from reaching the deserializer.
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        congregationNEW = JsonConvert.DeserializeObject<Models.Congregation>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    // Both readers catch their own errors, so exceptions here come from
                    // deserialization. The method then returns the new default Congregation.
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadCongregation() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return congregationNEW;
        }

        /// <summary>
        /// Reads the app-level congregation object through the shared path. A missing or unreadable
        /// file gives a new CongregationApp.
        /// </summary>
        public CongregationApp LoadCongregationApp(string folder, bool restoreBackupData)
        {
            CongregationApp congregationAppNEW = new();

            string filename = folder + ProgramConstants.CONGREGATION_APP_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        congregationAppNEW = JsonConvert.DeserializeObject<CongregationApp>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadCongregationApp() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return congregationAppNEW;
        }
        /// <summary>
        /// Reads the congregation schedule object through the shared path. Failure leaves the new
        /// CongregationSchedule created at the start.
        /// </summary>
        public CongregationSchedule LoadCongregationSchedule(string folder, bool restoreBackupData)
        {
            CongregationSchedule congregationScheduleNEW = new();

            string filename = folder + ProgramConstants.CONGREGATION_SCHEDULE_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);

                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        congregationScheduleNEW = JsonConvert.DeserializeObject<CongregationSchedule>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadCongregationSchedule() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return congregationScheduleNEW;
        }

        /// <summary>
        /// Reads the congregation territory object through the shared path, and falls back to a new
        /// instance the same way.
        /// </summary>
        public CongregationTerritory LoadCongregationTerritory(string folder, bool restoreBackupData)
        {
            CongregationTerritory congregationTerritoryNEW = new();

            string filename = folder + ProgramConstants.CONGREGATION_TERRITORY_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        congregationTerritoryNEW = JsonConvert.DeserializeObject<CongregationTerritory>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadCongregationTerritory() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return congregationTerritoryNEW;
        }

        /// <summary>
        /// List loaders use the same path and return an empty list on any failure, so an empty
        /// result can't distinguish no file from an unreadable file.
        /// </summary>
        public List<CongregationAnnouncement> LoadCongregationAnnouncements(string folder, bool restoreBackupData)
        {
            List<CongregationAnnouncement> congregationAnnouncementsNEW = new();

            string filename = folder + ProgramConstants.CONGREGATION_ANNOUNCEMENTS_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        congregationAnnouncementsNEW = JsonConvert.DeserializeObject<List<CongregationAnnouncement>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadCongregationAnnouncement() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return congregationAnnouncementsNEW;
        }

        /// <summary>
        /// Reads the congregation document list through the shared path. The list is empty when the
        /// file is missing, blank or fails to decrypt or parse.
        /// </summary>
        public List<CongregationDocument> LoadCongregationDocuments(string folder, bool restoreBackupData)
        {
            List<CongregationDocument> congregationDocumentsNEW = new();

            string filename = folder + ProgramConstants.CONGREGATION_DOCUMENTS_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        congregationDocumentsNEW = JsonConvert.DeserializeObject<List<CongregationDocument>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadCongregationDocument() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return congregationDocumentsNEW;
        }

        /// <summary>
        /// Reads the congregation event list. The same fallback applies: an empty list on any
        /// failure.
        /// </summary>
        public List<CongregationEvent> LoadCongregationEvents(string folder, bool restoreBackupData)
        {
            List<CongregationEvent> congregationEventsNEW = new();

            string filename = folder + ProgramConstants.CONGREGATION_EVENTS_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        congregationEventsNEW = JsonConvert.DeserializeObject<List<CongregationEvent>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadCongregationEvent() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return congregationEventsNEW;
        }

        /// <summary>
        /// Reads the congregation-level field service reports. Per-publisher reports are read
        /// separately by LoadPublisherReports.
        /// </summary>
        public List<CongregationFieldServiceReport> LoadCongregationFieldServiceReports(string folder, bool restoreBackupData)
        {
            List<CongregationFieldServiceReport> congregationFieldServiceReportsNEW = new();

            string filename = folder + ProgramConstants.CONGREGATION_FIELD_SERVICE_REPORTS_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        congregationFieldServiceReportsNEW = JsonConvert.DeserializeObject<List<CongregationFieldServiceReport>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadCongregationFieldServiceReport() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return congregationFieldServiceReportsNEW;
        }

        /// <summary>
        /// Reads the field service groups through the shared path, with an empty list on failure.
        /// </summary>
        public List<FieldServiceGroup> LoadFieldServiceGroups(string folder, bool restoreBackupData)
        {
            List<FieldServiceGroup> fieldServiceGroupsNEW = new();

            string filename = folder + ProgramConstants.FIELD_SERVICE_GROUPS_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        fieldServiceGroupsNEW = JsonConvert.DeserializeObject<List<FieldServiceGroup>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadFieldServiceGroup() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return fieldServiceGroupsNEW;
        }

        /// <summary>
        /// Reads the OTHER_GROUPS file into OtherGroup objects through the shared path, with an
        /// empty list on failure.
        /// </summary>
        public List<OtherGroup> LoadOtherGroups(string folder, bool restoreBackupData)
        {
            List<OtherGroup> fieldServiceGroupsNEW = new();

            string filename = folder + ProgramConstants.OTHER_GROUPS_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        fieldServiceGroupsNEW = JsonConvert.DeserializeObject<List<OtherGroup>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadOtherGroup() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return fieldServiceGroupsNEW;
        }

        /// <summary>
        /// Reads the family list through the shared path, with an empty list on failure.
        /// </summary>
        public List<Family> LoadFamilies(string folder, bool restoreBackupData)
        {
            List<Family> familiesNEW = new();

            string filename = folder + ProgramConstants.FAMILIES_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        familiesNEW = JsonConvert.DeserializeObject<List<Family>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadFamily() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return familiesNEW;
        }

        /// <summary>
        /// Reads the circuit list through the shared path, with an empty list on failure.
        /// </summary>
        public List<Circuit> LoadCircuits(string folder, bool restoreBackupData)
        {
            List<Circuit> circuitsNEW = new();

            string filename = folder + ProgramConstants.CIRCUITS_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        circuitsNEW = JsonConvert.DeserializeObject<List<Circuit>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadCircuit() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return circuitsNEW;
        }

        /// <summary>
        /// Reads the public speaker congregations kept in the user data. This is separate from the
        /// lists brought in by ImportNeighborCongregationsAndPublicSpeakers.
        /// </summary>
        public List<PublicSpeakerCongregation> LoadPublicSpeakerCongregations(string folder, bool restoreBackupData)
        {
            List<PublicSpeakerCongregation> publicSpeakerCongregationsNEW = new();

            string filename = folder + ProgramConstants.PUBLIC_SPEAKER_CONGREGATIONS_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        publicSpeakerCongregationsNEW = JsonConvert.DeserializeObject<List<PublicSpeakerCongregation>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadPublicSpeakerCongregation() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return publicSpeakerCongregationsNEW;
        }

        /// <summary>
        /// Unlike most list loaders, this one ignores JSON nulls. A null property in the file
        /// leaves the Person's own default instead of being written over with null.
        /// </summary>
        public List<Person> LoadPublicSpeakers(string folder, bool restoreBackupData)
        {
            List<Person> publicSpeakersNEW = new();

            string filename = folder + ProgramConstants.PUBLIC_SPEAKERS_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        publicSpeakersNEW = JsonConvert.DeserializeObject<List<Person>>(decryptData, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore })!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadPublicSpeaker() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return publicSpeakersNEW;
        }

        /// <summary>
        /// Reads the public speaker requests through the shared path, with an empty list on
        /// failure.
        /// </summary>
        public List<PublicSpeakerRequest> LoadPublicSpeakerRequests(string folder, bool restoreBackupData)
        {
            List<PublicSpeakerRequest> publicSpeakerRequestsNEW = new();

            string filename = folder + ProgramConstants.PUBLIC_SPEAKER_REQUESTS_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        publicSpeakerRequestsNEW = JsonConvert.DeserializeObject<List<PublicSpeakerRequest>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadPublicSpeakerRequest() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return publicSpeakerRequestsNEW;
        }

        /// <summary>
        /// Reads the meeting attendance records through the shared path, with an empty list on
        /// failure.
        /// </summary>
        public List<MeetingAttendanceRecord> LoadMeetingAttendanceRecords(string folder, bool restoreBackupData)
        {
            List<MeetingAttendanceRecord> meetingAttendanceRecordsNEW = new();

            string filename = folder + ProgramConstants.MEETING_ATTENDANCE_RECORDS_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        meetingAttendanceRecordsNEW = JsonConvert.DeserializeObject<List<MeetingAttendanceRecord>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadMeetingAttendanceRecord() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return meetingAttendanceRecordsNEW;
        }

        /// <summary>
        /// Reads the user literature file but returns only the items whose Inbuilt is false.
        /// Built-in items come from LoadInbuiltLiteratureItems instead.
        /// </summary>
        public List<LiteratureItem> LoadLiteratureItems(string folder, bool restoreBackupData)
        {
            List<LiteratureItem> literatureItemsNEW = new();

            string filename = folder + ProgramConstants.LITERATURE_ITEMS_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        literatureItemsNEW = JsonConvert.DeserializeObject<List<LiteratureItem>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadLiteratureItem() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            // The filter also runs on the empty default, so every path returns a newly built list.
            return literatureItemsNEW.Where(x => !x.Inbuilt).ToList();
        }

        /// <summary>
        /// Reads the literature requests through the shared path, with an empty list on failure.
        /// </summary>
        public List<LiteratureRequest> LoadLiteratureRequests(string folder, bool restoreBackupData)
        {
            List<LiteratureRequest> literatureRequestsNEW = new();

            string filename = folder + ProgramConstants.LITERATURE_REQUESTS_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        literatureRequestsNEW = JsonConvert.DeserializeObject<List<LiteratureRequest>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadLiteratureRequest() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return literatureRequestsNEW;
        }

        /// <summary>
        /// Reads persons with nulls ignored, as LoadPublicSpeakers does. Properties that are null
        /// in the file keep the defaults set by Person itself.
        /// </summary>
        public List<Person> LoadPersons(string folder, bool restoreBackupData)
        {
            List<Person> personsNEW = new();

            string filename = folder + ProgramConstants.PERSONS_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        personsNEW = JsonConvert.DeserializeObject<List<Person>>(decryptData, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore })!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadPerson() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return personsNEW;
        }

        /// <summary>
        /// Reads the UNAVAILABLE_PERIODS file into AwayPeriod objects through the shared path.
        /// </summary>
        public List<AwayPeriod> LoadAwayPeriods(string folder, bool restoreBackupData)
        {
            List<AwayPeriod> awayPeriodsNEW = new();

            string filename = folder + ProgramConstants.UNAVAILABLE_PERIODS_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        awayPeriodsNEW = JsonConvert.DeserializeObject<List<AwayPeriod>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadAwayPeriod() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return awayPeriodsNEW;
        }

        /// <summary>
        /// Reads the emergency contacts through the shared path, with an empty list on failure.
        /// </summary>
        public List<EmergencyContact> LoadEmergencyContacts(string folder, bool restoreBackupData)
        {
            List<EmergencyContact> emergencyContactsNEW = new();

            string filename = folder + ProgramConstants.EMERGENCY_CONTACTS_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        emergencyContactsNEW = JsonConvert.DeserializeObject<List<EmergencyContact>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadEmergencyContact() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return emergencyContactsNEW;
        }

        /// <summary>
        /// Reads publisher reports with nulls ignored, so null fields in the file leave each
        /// PublisherReport's own defaults.
        /// </summary>
        public List<PublisherReport> LoadPublisherReports(string folder, bool restoreBackupData)
        {
            List<PublisherReport> publisherReportsNEW = new();

            string filename = folder + ProgramConstants.PUBLISHER_REPORTS_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        publisherReportsNEW = JsonConvert.DeserializeObject<List<PublisherReport>>(decryptData, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore })!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadPublisherReport() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return publisherReportsNEW;
        }

        /// <summary>
        /// Reads the CLMSchedule list through the shared path, with an empty list on failure.
        /// </summary>
        public List<CLMSchedule> LoadCLMSchedules(string folder, bool restoreBackupData)
        {
            List<CLMSchedule> clmSchedulesNEW = new();

            string filename = folder + ProgramConstants.CLM_SCHEDULES_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        clmSchedulesNEW = JsonConvert.DeserializeObject<List<CLMSchedule>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadCLMSchedule() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return clmSchedulesNEW;
        }

        /// <summary>
        /// Reads the CLMAssignment list through the shared path, with an empty list on failure.
        /// </summary>
        public List<CLMAssignment> LoadCLMAssignments(string folder, bool restoreBackupData)
        {
            List<CLMAssignment> clmAssignmentsNEW = new();

            string filename = folder + ProgramConstants.CLM_ASSIGNMENTS_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        clmAssignmentsNEW = JsonConvert.DeserializeObject<List<CLMAssignment>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadCLMAssignment() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return clmAssignmentsNEW;
        }

        /// <summary>
        /// Reads the local needs list through the shared path, with an empty list on failure.
        /// </summary>
        public List<LocalNeed> LoadLocalNeeds(string folder, bool restoreBackupData)
        {
            List<LocalNeed> localNeedsNEW = new();

            string filename = folder + ProgramConstants.LOCAL_NEEDS_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        localNeedsNEW = JsonConvert.DeserializeObject<List<LocalNeed>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadLocalNeed() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return localNeedsNEW;
        }

        /// <summary>
        /// Reads the weekend meeting schedules through the shared path, with an empty list on
        /// failure.
        /// </summary>
        public List<WeekendMeetingSchedule> LoadWeekendMeetingSchedules(string folder, bool restoreBackupData)
        {
            List<WeekendMeetingSchedule> weekendMeetingSchedulesNEW = new();

            string filename = folder + ProgramConstants.WEEKEND_MEETING_SCHEDULES_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        weekendMeetingSchedulesNEW = JsonConvert.DeserializeObject<List<WeekendMeetingSchedule>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadWeekendMeetingSchedule() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return weekendMeetingSchedulesNEW;
        }

        /// <summary>
        /// Reads the assignment list through the shared path, with an empty list on failure.
        /// </summary>
        public List<Assignment> LoadAssignments(string folder, bool restoreBackupData)
        {
            List<Assignment> assignmentsNEW = new();

            string filename = folder + ProgramConstants.ASSIGNMENTS_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        assignmentsNEW = JsonConvert.DeserializeObject<List<Assignment>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadAssignment() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return assignmentsNEW;
        }

        /// <summary>
        /// Reads the duty list through the shared path, with an empty list on failure.
        /// </summary>
        public List<Duty> LoadDuties(string folder, bool restoreBackupData)
        {
            List<Duty> dutiesNEW = new();

            string filename = folder + ProgramConstants.DUTIES_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        dutiesNEW = JsonConvert.DeserializeObject<List<Duty>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadDuty() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return dutiesNEW;
        }

        /// <summary>
        /// Reads the field service locations through the shared path, with an empty list on
        /// failure.
        /// </summary>
        public List<FieldServiceLocation> LoadFieldServiceLocations(string folder, bool restoreBackupData)
        {
            List<FieldServiceLocation> fieldServiceLocationsNEW = new();

            string filename = folder + ProgramConstants.FIELD_SERVICE_LOCATIONS_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        fieldServiceLocationsNEW = JsonConvert.DeserializeObject<List<FieldServiceLocation>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadFieldServiceLocation() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return fieldServiceLocationsNEW;
        }

        /// <summary>
        /// Reads the field service meetings through the shared path, with an empty list on failure.
        /// </summary>
        public List<FieldServiceMeeting> LoadFieldServiceMeetings(string folder, bool restoreBackupData)
        {
            List<FieldServiceMeeting> fieldServiceMeetingsNEW = new();

            string filename = folder + ProgramConstants.FIELD_SERVICE_MEETINGS_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        fieldServiceMeetingsNEW = JsonConvert.DeserializeObject<List<FieldServiceMeeting>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadFieldServiceMeeting() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return fieldServiceMeetingsNEW;
        }

        /// <summary>
        /// Reads the field service templates stored in the user data, which are separate from the
        /// document templates found by LoadTemplates.
        /// </summary>
        public List<FieldServiceTemplate> LoadFieldServiceTemplates(string folder, bool restoreBackupData)
        {
            List<FieldServiceTemplate> fieldServiceTemplatesNEW = new();

            string filename = folder + ProgramConstants.FIELD_SERVICE_TEMPLATES_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        fieldServiceTemplatesNEW = JsonConvert.DeserializeObject<List<FieldServiceTemplate>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadFieldServiceTemplate() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return fieldServiceTemplatesNEW;
        }

        /// <summary>
        /// Reads the public witnessing locations through the shared path, with an empty list on
        /// failure.
        /// </summary>
        public List<PublicWitnessingLocation> LoadPublicWitnessingLocations(string folder, bool restoreBackupData)
        {
            List<PublicWitnessingLocation> publicWitnessingLocationsNEW = new();

            string filename = folder + ProgramConstants.PUBLIC_WITNESSING_LOCATIONS_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        publicWitnessingLocationsNEW = JsonConvert.DeserializeObject<List<PublicWitnessingLocation>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadPublicWitnessingLocation() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return publicWitnessingLocationsNEW;
        }

        /// <summary>
        /// Reads the public witnessing reservations through the shared path, with an empty list on
        /// failure.
        /// </summary>
        public List<PublicWitnessingReservation> LoadPublicWitnessingReservations(string folder, bool restoreBackupData)
        {
            List<PublicWitnessingReservation> publicWitnessingReservationsNEW = new();

            string filename = folder + ProgramConstants.PUBLIC_WITNESSING_RESERVATIONS_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        publicWitnessingReservationsNEW = JsonConvert.DeserializeObject<List<PublicWitnessingReservation>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadPublicWitnessingReservation() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return publicWitnessingReservationsNEW;
        }

        /// <summary>
        /// Reads the public witnessing templates through the shared path, with an empty list on
        /// failure.
        /// </summary>
        public List<PublicWitnessingTemplate> LoadPublicWitnessingTemplates(string folder, bool restoreBackupData)
        {
            List<PublicWitnessingTemplate> publicWitnessingTemplatesNEW = new();

            string filename = folder + ProgramConstants.PUBLIC_WITNESSING_TEMPLATES_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        publicWitnessingTemplatesNEW = JsonConvert.DeserializeObject<List<PublicWitnessingTemplate>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadPublicWitnessingTemplate() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return publicWitnessingTemplatesNEW;
        }

        /// <summary>
        /// Reads the maintenance tasks through the shared path. Archived task exports are handled
        /// by ExtractMaintenanceCategoriesAndTasks instead.
        /// </summary>
        public List<MaintenanceTask> LoadMaintenanceTasks(string folder, bool restoreBackupData)
        {
            List<MaintenanceTask> maintenanceTasksNEW = new();

            string filename = folder + ProgramConstants.MAINTENANCE_TASKS_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        maintenanceTasksNEW = JsonConvert.DeserializeObject<List<MaintenanceTask>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadMaintenanceTask() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return maintenanceTasksNEW;
        }

        /// <summary>
        /// Reads the maintenance task categories through the shared path, with an empty list on
        /// failure.
        /// </summary>
        public List<MaintenanceTaskCategory> LoadMaintenanceTaskCategories(string folder, bool restoreBackupData)
        {
            List<MaintenanceTaskCategory> maintenanceTaskCategoriesNEW = new();

            string filename = folder + ProgramConstants.MAINTENANCE_TASK_CATEGORIES_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        maintenanceTaskCategoriesNEW = JsonConvert.DeserializeObject<List<MaintenanceTaskCategory>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadMaintenanceTaskCategory() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return maintenanceTaskCategoriesNEW;
        }

        /// <summary>
        /// Reads the COVisitActivity list through the shared path, with an empty list on failure.
        /// </summary>
        public List<Models.COVisitActivity> LoadCOVisitActivities(string folder, bool restoreBackupData)
        {
            List<Models.COVisitActivity> coVisitActivitiesNEW = new();

            string filename = folder + ProgramConstants.CO_VISIT_ACTIVITIES_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        coVisitActivitiesNEW = JsonConvert.DeserializeObject<List<Models.COVisitActivity>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadCOVisitActivity() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return coVisitActivitiesNEW;
        }

        /// <summary>
        /// Reads the CUSTOM_SCHEDULES file into Schedule objects through the shared path.
        /// </summary>
        public List<Schedule> LoadSchedules(string folder, bool restoreBackupData)
        {
            List<Schedule> schedulesNEW = new();

            string filename = folder + ProgramConstants.CUSTOM_SCHEDULES_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        schedulesNEW = JsonConvert.DeserializeObject<List<Schedule>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadSchedule() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return schedulesNEW;
        }

        /// <summary>
        /// Reads the role list through the shared path, with an empty list on failure.
        /// </summary>
        public List<Role> LoadRoles(string folder, bool restoreBackupData)
        {
            List<Role> rolesNEW = new();

            string filename = folder + ProgramConstants.ROLES_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        rolesNEW = JsonConvert.DeserializeObject<List<Role>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadRole() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return rolesNEW;
        }

        /// <summary>
        /// Reads the territory list through the shared path, with an empty list on failure.
        /// </summary>
        public List<Territory> LoadTerritories(string folder, bool restoreBackupData)
        {
            List<Territory> territoriesNEW = new();

            string filename = folder + ProgramConstants.TERRITORIES_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        territoriesNEW = JsonConvert.DeserializeObject<List<Territory>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadTerritory() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return territoriesNEW;
        }

        /// <summary>
        /// Reads the territory addresses through the shared path, with an empty list on failure.
        /// </summary>
        public List<TerritoryAddress> LoadTerritoryAddresses(string folder, bool restoreBackupData)
        {
            List<TerritoryAddress> territoryAddressesNEW = new();

            string filename = folder + ProgramConstants.TERRITORY_ADDRESSES_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        territoryAddressesNEW = JsonConvert.DeserializeObject<List<TerritoryAddress>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadTerritoryAddress() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return territoryAddressesNEW;
        }

        /// <summary>
        /// Reads the apartment entries under territory addresses through the shared path.
        /// </summary>
        public List<TerritoryAddressApartment> LoadTerritoryAddressApartments(string folder, bool restoreBackupData)
        {
            List<TerritoryAddressApartment> territoryAddressApartmentsNEW = new();

            string filename = folder + ProgramConstants.TERRITORY_ADDRESS_APARTMENTS_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        territoryAddressApartmentsNEW = JsonConvert.DeserializeObject<List<TerritoryAddressApartment>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadTerritoryAddressApartment() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return territoryAddressApartmentsNEW;
        }

        /// <summary>
        /// Reads the territory assignments through the shared path, with an empty list on failure.
        /// </summary>
        public List<TerritoryAssignment> LoadTerritoryAssignments(string folder, bool restoreBackupData)
        {
            List<TerritoryAssignment> territoryAssignmentsNEW = new();

            string filename = folder + ProgramConstants.TERRITORY_ASSIGNMENTS_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        territoryAssignmentsNEW = JsonConvert.DeserializeObject<List<TerritoryAssignment>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadTerritoryAssignment() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return territoryAssignmentsNEW;
        }

        /// <summary>
        /// Reads the territory campaigns through the shared path, with an empty list on failure.
        /// </summary>
        public List<TerritoryCampaign> LoadTerritoryCampaigns(string folder, bool restoreBackupData)
        {
            List<TerritoryCampaign> territoryCampaignsNEW = new();

            string filename = folder + ProgramConstants.TERRITORY_CAMPAIGNS_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        territoryCampaignsNEW = JsonConvert.DeserializeObject<List<TerritoryCampaign>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadTerritoryCampaign() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return territoryCampaignsNEW;
        }

        /// <summary>
        /// Reads the territory categories through the shared path, with an empty list on failure.
        /// </summary>
        public List<TerritoryCategory> LoadTerritoryCategories(string folder, bool restoreBackupData)
        {
            List<TerritoryCategory> territoryCategoriesNEW = new();

            string filename = folder + ProgramConstants.TERRITORY_CATEGORIES_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        territoryCategoriesNEW = JsonConvert.DeserializeObject<List<TerritoryCategory>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadTerritoryCategory() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return territoryCategoriesNEW;
        }

        /// <summary>
        /// Reads the territory areas through the shared path, with an empty list on failure.
        /// </summary>
        public List<TerritoryArea> LoadTerritoryAreas(string folder, bool restoreBackupData)
        {
            List<TerritoryArea> territoryAreasNEW = new();

            string filename = folder + ProgramConstants.TERRITORY_AREAS_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        territoryAreasNEW = JsonConvert.DeserializeObject<List<TerritoryArea>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadTerritoryArea() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return territoryAreasNEW;
        }

        /// <summary>
        /// Reads the territory labels through the shared path, with an empty list on failure.
        /// </summary>
        public List<TerritoryLabel> LoadTerritoryLabels(string folder, bool restoreBackupData)
        {
            List<TerritoryLabel> territoryLabelsNEW = new();

            string filename = folder + ProgramConstants.TERRITORY_LABELS_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        territoryLabelsNEW = JsonConvert.DeserializeObject<List<TerritoryLabel>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadTerritoryLabel() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return territoryLabelsNEW;
        }

        /// <summary>
        /// Reads the Models.Device list through the shared path, with an empty list on failure.
        /// </summary>
        public List<Models.Device> LoadDevices(string folder, bool restoreBackupData)
        {
            List<Models.Device> devicesNEW = new();

            string filename = folder + ProgramConstants.DEVICES_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        devicesNEW = JsonConvert.DeserializeObject<List<Models.Device>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadDevice() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return devicesNEW;
        }

        /// <summary>
        /// Reads the user's stored email templates. The templates shipped with the program are
        /// built from text files by LoadDefaultEmailTemplates.
        /// </summary>
        public List<EmailTemplate> LoadCustomEmailTemplates(string folder, bool restoreBackupData)
        {
            List<EmailTemplate> emailTemplatesNEW = new();

            string filename = folder + ProgramConstants.EMAIL_TEMPLATES_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        emailTemplatesNEW = JsonConvert.DeserializeObject<List<EmailTemplate>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadEmailTemplate() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return emailTemplatesNEW;
        }

        /// <summary>
        /// Reads the UserTask list through the shared path, with an empty list on failure.
        /// </summary>
        public List<UserTask> LoadTasksUser(string folder, bool restoreBackupData)
        {
            List<UserTask> tasksUserNEW = new();

            string filename = folder + ProgramConstants.TASKS_USER_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        tasksUserNEW = JsonConvert.DeserializeObject<List<UserTask>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadUserTask() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return tasksUserNEW;
        }

        /// <summary>
        /// Reads the TaskAutomatic list through the shared path, with an empty list on failure.
        /// </summary>
        public List<TaskAutomatic> LoadTasksAutomatic(string folder, bool restoreBackupData)
        {
            List<TaskAutomatic> tasksAutomaticNEW = new();

            string filename = folder + ProgramConstants.TASKS_AUTOMATIC_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        tasksAutomaticNEW = JsonConvert.DeserializeObject<List<TaskAutomatic>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadTaskAutomatic() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return tasksAutomaticNEW;
        }

        /// <summary>
        /// Starts from an object with UnlockAll applied. The caller gets that object whenever the
        /// file is missing or can't be read or parsed.
        /// </summary>
        public UserAccess LoadUserAccess(string folder, bool restoreBackupData)
        {
            UserAccess userAccessNEW = new();
            userAccessNEW.UnlockAll();

            string filename = folder + ProgramConstants.USER_ACCESS_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    // The sentinel is tested again here, so even a raw failure string arriving at
                    // this point is not parsed.
                    if (!string.IsNullOrWhiteSpace(decryptData) && decryptData != "UNABLE_TO_DECRYPT")
                    {
                        userAccessNEW = JsonConvert.DeserializeObject<UserAccess>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadUserAccess() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return userAccessNEW;
        }

        /// <summary>
        /// Reads a list of Territory objects from the maps-to-upload file, with an empty list on
        /// failure.
        /// </summary>
        public List<Territory> LoadMapsToUpload(string folder, bool restoreBackupData)
        {
            List<Territory> mapsToUploadNEW = new();

            string filename = folder + ProgramConstants.MAPS_TO_UPLOAD_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {

                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        mapsToUploadNEW = JsonConvert.DeserializeObject<List<Territory>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadTerritory() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return mapsToUploadNEW;
        }

        /// <summary>
        /// Reads a plain list of strings from the maps-to-delete file, with an empty list on
        /// failure.
        /// </summary>
        public List<string> LoadMapsToDelete(string folder, bool restoreBackupData)
        {
            List<string> mapsToDeleteNEW = new();

            string filename = folder + ProgramConstants.MAPS_TO_DELETE_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION;
            if (File.Exists(filename))
            {
                try
                {
                    var decryptData = restoreBackupData ? ReadDecryptBackupData(filename) : ReadUnprotect(filename);
                    if (!string.IsNullOrWhiteSpace(decryptData))
                    {
                        mapsToDeleteNEW = JsonConvert.DeserializeObject<List<string>>(decryptData)!;
                    }
                }
                catch (Exception ex)
                {
                    Task.Run(() => LogWriter.WriteErrorLog("FileReader LoadTerritory() Error." + Environment.NewLine + ex.ToString()));
                }
            }
            return mapsToDeleteNEW;
        }

        /// <summary>
        /// The key is CONFIG plus the machine-level "NWScheduler" environment variable. If that
        /// variable is unset, the key is CONFIG alone. A file that can't be decrypted is read as plain
        /// JSON, as the config ships; callers test the Config for null, not the message.
        /// </summary>
        public (string, AppConfigurationData?) LoadConfig()
        {
            // Returns ("", config) on success. Otherwise the error text is built, logged and
            // returned with a null config. This method uses nothing from _nwsDataObject, unlike
            // the encrypted reads that dereference _nwsDataObject.Config, so a config has to be in
            // place before those run.
            string error = "";
            if (File.Exists(ProgramConstants.CONFIG_FILE))
            {
                try
                {
                    string rawData = File.ReadAllText(ProgramConstants.CONFIG_FILE);
                    // A blank file is reported as an error rather than parsed.
                    if (!string.IsNullOrWhiteSpace(rawData))
                    {
                        var decryptResult = EncryptionHelper.DecryptArgon2idAES256_Auto(rawData,
                            ProgramConstants.AppSettings.GetDataKeyPart() + Environment.GetEnvironmentVariable(StringResolver.GetString(-280992882), EnvironmentVariableTarget.Machine),
                         StringResolver.GetString(-280992872));

                        if (decryptResult.Ok)
                        {
                            // Decrypted config text is gzip-compressed JSON, so it is decompressed
                            // before being deserialized. A decompression or parse error goes to
                            // the catch.
                            string data = GzipStringCodec.Decompress(decryptResult.Value!);
                            var config = JsonConvert.DeserializeObject<AppConfigurationData>(data)!;
                            return ("", config);
                        }

                        // The config shipped with the program is plain JSON: where it can't be decrypted, it is read as it stands.
                        return ("", JsonConvert.DeserializeObject<AppConfigurationData>(rawData));
                    }
                    else
                    {
                        error = "FileReader - LoadConfig() - rawData is empty";
                        Task.Run(() => LogWriter.WriteErrorLog(error));
                    }
                }
                catch (Exception ex)
                {
                    // Also reached when the plain-JSON fallback can't parse the text, so a file
                    // that neither decrypts nor parses ends here with a null config.
                    error = "FileReader - LoadConfig() Exception" + Environment.NewLine + ex.ToString();
                    Task.Run(() => LogWriter.WriteErrorLog(error));
                }
            }
            else
            {
                error = "FileReader - LoadConfig() - Config file not found: " + ProgramConstants.CONFIG_FILE;
                Task.Run(() => LogWriter.WriteErrorLog(error));
            }
            return (error, null);
        }


        /// <summary>
        /// Category IDs are each folder's position in this list: Schedules 0, AssignmentsAndDuties
        /// 1, LifeAndMinistryMeeting 2, PublicTalks 3, FieldServiceReports 4, Territory 5, Persons
        /// 6, Other 7. Reordering the list renumbers the categories.
        /// </summary>
        public List<EmailTemplate> LoadDefaultEmailTemplates(string languageCode)
        {
            try
            {
                List<EmailTemplate> result = new();
                List<string> folders = new() { "Schedules", "AssignmentsAndDuties", "LifeAndMinistryMeeting", "PublicTalks", "FieldServiceReports", "Territory", "Persons", "Other" };
                foreach (string folder in folders)
                {
                    // The fallback to the E folder is chosen per category. A language with only
                    // its Schedules folder gets those in its own language and every other category
                    // from E. A category present in neither is left out.
                    if (Directory.Exists(ProgramConstants.PROGRAM_DATA_FOLDER + languageCode + "\\DefaultEmailTemplates\\" + folder))
                    {
                        result.AddRange(AddDefaultEmailTemplates(
                            folders.IndexOf(folder),
                            Directory.EnumerateFiles(ProgramConstants.PROGRAM_DATA_FOLDER + languageCode + "\\DefaultEmailTemplates\\" + folder, "*.txt")));
                    }
                    else if (Directory.Exists(ProgramConstants.PROGRAM_DATA_FOLDER + "E\\DefaultEmailTemplates\\" + folder))
                    {
                        result.AddRange(AddDefaultEmailTemplates(
                            folders.IndexOf(folder),
                            Directory.EnumerateFiles(ProgramConstants.PROGRAM_DATA_FOLDER + "E\\DefaultEmailTemplates\\" + folder, "*.txt")));
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                // Any error, including a file name whose first part isn't a number, discards
                // everything collected so far and returns an empty list.
                LogWriter.WriteErrorLog(ex.ToString());
            }
            return new List<EmailTemplate>();
        }

        /// <summary>
        /// File names take the form id_name.txt. For example, 12_Reminder.txt gives ID 12, Name and
        /// Subject "Reminder", and the file's UTF-8 text as Message.
        /// </summary>
        private List<EmailTemplate> AddDefaultEmailTemplates(int categoryID, IEnumerable<string> files)
        {
            List<EmailTemplate> result = new();
            foreach (var file in files)
            {
                string[] split = Path.GetFileNameWithoutExtension(file).Split('_');
                // Names without an underscore are skipped. With more than one, only the second
                // part is used, so 12_Weekly_Reminder gives Name "Weekly".
                if (split.Length > 1)
                {
                    // int.Parse throws on a non-numeric id, which ends the whole load in the
                    // caller's catch.
                    int id = int.Parse(split[0]);
                    string name = split[1];
                    string message = File.ReadAllText(file, Encoding.UTF8);
                    result.Add(new EmailTemplate { ID = id, CategoryID = categoryID, Name = name, Subject = name, Message = message });
                }
            }
            return result;
        }

        /// <summary>
        /// Reader for files restored from a backup: it decrypts with the config's DATA_KEY, then
        /// gzip-decompresses. Returns "" for a blank file without logging, and also for a failed
        /// decryption or any exception, both of which are logged.
        /// </summary>
        private string ReadDecryptBackupData(string filename)
        {
            try
            {
                string rawData = File.ReadAllText(filename);
                if (!string.IsNullOrWhiteSpace(rawData))
                {
                    var decryptResult = EncryptionHelper.DecryptArgon2idAES256_Auto(rawData,
                        _nwsDataObject.Config.DATA_KEY,
                        StringResolver.GetString(-280992872));

                    if (decryptResult.Ok)
                    {
                        return GzipStringCodec.Decompress(decryptResult.Value!);
                    }

                    Task.Run(() => LogWriter.WriteErrorLog("FileReader - ReadDecryptData() " + filename + " UNABLE_TO_DECRYPT"));
                    return "";
                }
            }
            catch (Exception ex)
            {
                Task.Run(() => LogWriter.WriteErrorLog("FileReader - ReadDecryptData() " + filename + Environment.NewLine + ex.ToString()));
            }
            return "";
        }

        /// <summary>
        /// Has no try block, so a missing file or bad JSON throws to the caller. Decrypts with
        /// DATA_KEY and deserializes the result directly, with no decompression step. A failed
        /// decryption gives an empty list.
        /// </summary>
        public List<SharedPerson> LoadSharedPersons(string fileName)
        {
            List<SharedPerson> sharedPersons = new();

            var decryptResult = EncryptionHelper.DecryptArgon2idAES256_Auto(File.ReadAllText(fileName),
                _nwsDataObject.Config.DATA_KEY,
                "localData");

            if (decryptResult.Ok)
            {
                string data = decryptResult.Value!;
                sharedPersons = JsonConvert.DeserializeObject<List<SharedPerson>>(data)!;
            }

            return sharedPersons;
        }

        /// <summary>
        /// Unpacks a backup archive into TEMP_FOLDER. With onlySharedPersons set, only the
        /// shared-persons entry is extracted.
        /// </summary>
        public void ExtractBackupFile(string backupFilePath, bool onlySharedPersons = false)
        {
            try
            {
                // The temp folder is emptied first, so no file from an earlier extraction sits
                // next to the new ones.
                FileWriter.ClearTempFolder(true);

                using (ZipFile zippedFile = ZipFile.Read(backupFilePath))
                {
                    // The archive password is the SHA-256 hash string of the config's ZIP_KEY. The
                    // import archives below use the same scheme, apart from the KHS one.
                    zippedFile.Password = EncryptionHelper.GetStringSha256Hash(_nwsDataObject.Config.ZIP_KEY);
                    if (onlySharedPersons)
                    {
                        // Extracts only the entry matching the shared-persons file name,
                        // overwriting any copy already in the temp folder.
                        zippedFile.ExtractSelectedEntries(ProgramConstants.SHARED_PERSONS_FILENAME + "_" + ProgramConstants.MY_DATA_VERSION_75 + ProgramConstants.MY_DATA_FILE_EXTENSION, null!, ProgramConstants.TEMP_FOLDER, ExtractExistingFileAction.OverwriteSilently);
                    }
                    else
                    {
                        // A full restore goes through ExtractAllWithinFolder, which checks each
                        // entry's destination before writing it.
                        ExtractAllWithinFolder(zippedFile, ProgramConstants.TEMP_FOLDER);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are shown on the UI thread. Dispatcher.Invoke blocks until both dialogs
                // close: first the short invalid-file message, then the crash view with the
                // exception text. The method still returns normally, so the caller learns of the
                // failure only through these dialogs.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    CustomErrorSmallView view = new(_nwsDataObject.ProgramUI.FileNotValidCongregation, "")
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this,
                    };
                    view.ShowDialog();
                    new CustomErrorCrashView("Error ProcessRestoreData() - " + ex.ToString())
                    {
                        Owner = Application.Current.MainWindow,
                        DataContext = this
                    }.ShowDialog();
                });
            }
        }

        /// <summary>
        /// Returns ("", congregations, speakers) on success, or (message, null, null) on failure.
        /// The message is localized text, the exception text, or a fixed English string for a
        /// missing file.
        /// </summary>
        public (string, List<PublicSpeakerCongregation>?, List<Person>?) ImportNeighborCongregationsAndPublicSpeakers(string filename, NWSDataObject nwsDataObject)
        {
            if (File.Exists(filename))
            {
                try
                {
                    using (ZipFile zippedFile = ZipFile.Read(filename))
                    {
                        // Entry names are checked before the password is set. An archive without
                        // the congregations entry is rejected before anything is cleared or
                        // extracted.
                        if (zippedFile.Any(x => x.FileName.Contains(ProgramConstants.EXPORT_PUBLIC_SPEAKER_CONGREGATIONS_FILENAME)))
                        {
                            FileWriter.ClearUpdatesFolder(true);
                            zippedFile.Password = EncryptionHelper.GetStringSha256Hash(_nwsDataObject.Config.ZIP_KEY);
                            ExtractAllWithinFolder(zippedFile, ProgramConstants.UPDATES_FOLDER);
                            List<PublicSpeakerCongregation> publicSpeakerCongregations = new();
                            List<Person> publicSpeakers = new();

                            // Both exported files are decrypted with PUBLIC_SPEAKERS_TRANSFER_KEY.
                            // A failed decryption leaves that list empty while the call still
                            // returns an empty message.
                            var decryptResult = EncryptionHelper.DecryptArgon2idAES256_Auto(File.ReadAllText(ProgramConstants.UPDATES_FOLDER + ProgramConstants.EXPORT_PUBLIC_SPEAKER_CONGREGATIONS_FILENAME),
                                _nwsDataObject.Config.PUBLIC_SPEAKERS_TRANSFER_KEY,
                                "localData");

                            if (decryptResult.Ok)
                            {
                                string data = decryptResult.Value!;
                                publicSpeakerCongregations = JsonConvert.DeserializeObject<List<PublicSpeakerCongregation>>(data)!;
                            }

                            // The speakers file is read without an existence check, so an archive
                            // lacking it throws into the catch and returns the exception text.
                            decryptResult = EncryptionHelper.DecryptArgon2idAES256_Auto(File.ReadAllText(ProgramConstants.UPDATES_FOLDER + ProgramConstants.EXPORT_PUBLIC_SPEAKERS_FILENAME),
                                _nwsDataObject.Config.PUBLIC_SPEAKERS_TRANSFER_KEY,
                                "localData");
                            if (decryptResult.Ok)
                            {
                                string data = decryptResult.Value!;
                                publicSpeakers = JsonConvert.DeserializeObject<List<Person>>(data, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore })!;
                            }

                            // The updates folder is cleared again once both files are read into
                            // memory.
                            FileWriter.ClearUpdatesFolder(true);

                            return ("", publicSpeakerCongregations, publicSpeakers);
                        }
                        else
                        {
                            return (nwsDataObject.ProgramUI.FileInvalidOrCorrupted, null, null);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogWriter.WriteErrorLog(ex.ToString());
                    return (ex.ToString(), null, null);
                }
            }
            else
            {
                return ("File does not exist.", null, null);
            }
        }

        /// <summary>
        /// Same shape as the speaker import, but it uses the temp folder and PERSONS_TRANSFER_KEY.
        /// Only the persons entry name is required to accept the archive.
        /// </summary>
        public (string, List<Person>?, List<PublisherReport>?, List<EmergencyContact>?) ImportNWSchedulerPerson(string filename, NWSDataObject nwsDataObject)
        {
            if (File.Exists(filename))
            {
                try
                {
                    using (ZipFile zippedFile = ZipFile.Read(filename))
                    {
                        if (zippedFile.Any(x => x.FileName.Contains(ProgramConstants.TRANSFER_PERSON_FILENAME)))
                        {
                            FileWriter.ClearTempFolder(true);
                            zippedFile.Password = EncryptionHelper.GetStringSha256Hash(_nwsDataObject.Config.ZIP_KEY);
                            ExtractAllWithinFolder(zippedFile, ProgramConstants.TEMP_FOLDER);
                            List<Person> persons = new();
                            List<PublisherReport> publisherReports = new();
                            List<EmergencyContact> emergencyContacts = new();

                            // Each of the three files is read only if it was extracted. A missing
                            // file leaves its list empty rather than failing the import.
                            if (File.Exists(ProgramConstants.TEMP_FOLDER + ProgramConstants.TRANSFER_PERSON_FILENAME))
                            {
                                var decryptResult = EncryptionHelper.DecryptArgon2idAES256_Auto(File.ReadAllText(ProgramConstants.TEMP_FOLDER + ProgramConstants.TRANSFER_PERSON_FILENAME),
                                    _nwsDataObject.Config.PERSONS_TRANSFER_KEY,
                                    "localData");
                                if (decryptResult.Ok)
                                {
                                    string data = decryptResult.Value!;
                                    persons = JsonConvert.DeserializeObject<List<Person>>(data, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore })!;
                                }
                            }

                            if (File.Exists(ProgramConstants.TEMP_FOLDER + ProgramConstants.TRANSFER_PUBLISHER_REPORTS_FILENAME))
                            {
                                var decryptResult = EncryptionHelper.DecryptArgon2idAES256_Auto(File.ReadAllText(ProgramConstants.TEMP_FOLDER + ProgramConstants.TRANSFER_PUBLISHER_REPORTS_FILENAME),
                                    _nwsDataObject.Config.PERSONS_TRANSFER_KEY,
                                    "localData");
                                if (decryptResult.Ok)
                                {
                                    string data = decryptResult.Value!;
                                    publisherReports = JsonConvert.DeserializeObject<List<PublisherReport>>(data, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore })!;
                                }
                            }

                            if (File.Exists(ProgramConstants.TEMP_FOLDER + ProgramConstants.TRANSFER_EMERGENCY_CONTACTS_FILENAME))
                            {
                                var decryptResult = EncryptionHelper.DecryptArgon2idAES256_Auto(File.ReadAllText(ProgramConstants.TEMP_FOLDER + ProgramConstants.TRANSFER_EMERGENCY_CONTACTS_FILENAME),
                                    _nwsDataObject.Config.PERSONS_TRANSFER_KEY,
                                    "localData");
                                if (decryptResult.Ok)
                                {
                                    string data = decryptResult.Value!;
                                    emergencyContacts = JsonConvert.DeserializeObject<List<EmergencyContact>>(data)!;
                                }
                            }
                            // The temp cleanup runs on the thread pool and isn't awaited. The
                            // three lists are already in memory, so the returned data doesn't
                            // depend on it.
                            Task.Run(() => FileWriter.ClearTempFolder(true));
                            return ("", persons, publisherReports, emergencyContacts);
                        }
                        else
                        {
                            return (nwsDataObject.ProgramUI.FileInvalidOrCorrupted, null, null, null);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogWriter.WriteErrorLog(ex.ToString());
                    return (ex.ToString(), null, null, null);
                }
            }
            else
            {
                return ("File does not exist.", null, null, null);
            }
        }

        /// <summary>
        /// Checks that an exported maintenance archive holds both the categories and tasks files,
        /// and leaves them extracted in the updates folder. Returns "" when both are present,
        /// otherwise a message. Nothing is deserialized here.
        /// </summary>
        public string ExtractMaintenanceCategoriesAndTasks(string filename, NWSDataObject nwsDataObject)
        {
            if (File.Exists(filename))
            {
                try
                {
                    using (ZipFile zippedFile = ZipFile.Read(filename))
                    {
                        // The categories entry name is tested before extraction, and both files
                        // are checked again on disk after it.
                        if (zippedFile.Any(x => x.FileName.Contains(ProgramConstants.EXPORT_MAINTENANCE_CATEGORIES_FILENAME)))
                        {
                            FileWriter.ClearUpdatesFolder(true);
                            zippedFile.Password = EncryptionHelper.GetStringSha256Hash(_nwsDataObject.Config.ZIP_KEY);
                            ExtractAllWithinFolder(zippedFile, ProgramConstants.UPDATES_FOLDER);
                            if (File.Exists(ProgramConstants.UPDATES_FOLDER + ProgramConstants.EXPORT_MAINTENANCE_CATEGORIES_FILENAME)
                                && File.Exists(ProgramConstants.UPDATES_FOLDER + ProgramConstants.EXPORT_MAINTENANCE_TASKS_FILENAME))
                            {
                                return "";
                            }
                            else
                            {
                                return nwsDataObject.ProgramUI.FileInvalidOrCorrupted;
                            }
                        }
                        else
                        {
                            return nwsDataObject.ProgramUI.FileInvalidOrCorrupted;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogWriter.WriteErrorLog(ex.ToString());
                    return ex.ToString();
                }
            }
            else
            {
                return "File does not exist.";
            }
        }

        /// <summary>
        /// Makes the same check for a task-assignments export, returning "" when that file has been
        /// extracted into the updates folder.
        /// </summary>
        public string ExtractMaintenanceAssignments(string filename, NWSDataObject nwsDataObject)
        {
            if (File.Exists(filename))
            {
                try
                {
                    using (ZipFile zippedFile = ZipFile.Read(filename))
                    {
                        if (zippedFile.Any(x => x.FileName.Contains(ProgramConstants.EXPORT_MAINTENANCE_TASK_ASSIGNMENTS_FILENAME)))
                        {
                            FileWriter.ClearUpdatesFolder(true);
                            zippedFile.Password = EncryptionHelper.GetStringSha256Hash(_nwsDataObject.Config.ZIP_KEY);
                            ExtractAllWithinFolder(zippedFile, ProgramConstants.UPDATES_FOLDER);
                            if (File.Exists(ProgramConstants.UPDATES_FOLDER + ProgramConstants.EXPORT_MAINTENANCE_TASK_ASSIGNMENTS_FILENAME))
                            {
                                return "";
                            }
                        }
                        else
                        {
                            return nwsDataObject.ProgramUI.FileInvalidOrCorrupted;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogWriter.WriteErrorLog(ex.ToString());
                    return ex.ToString();
                }
            }
            return "File does not exist.";
        }
        
        /// <summary>
        /// Returns (true, path of the extracted JSON) or (false, message). No entry name is checked
        /// first, so the updates folder is cleared for any archive that opens.
        /// </summary>
        public (bool, string) ExtractCongregationFromKHS(string filename)
        {
            if (File.Exists(filename))
            {
                try
                {
                    using (ZipFile zippedFile = ZipFile.Read(filename))
                    {
                        FileWriter.ClearUpdatesFolder(true);
                        // This archive's password is IMPORT_FROM_KHS_KEY as given, not its SHA-256
                        // hash as used for the program's own archives.
                        zippedFile.Password = _nwsDataObject.Config.IMPORT_FROM_KHS_KEY; 
                        ExtractAllWithinFolder(zippedFile, ProgramConstants.UPDATES_FOLDER);

                        // Subfolders are searched too, and only the first match is returned. Any
                        // further JSON files in the archive are ignored.
                        string[] jsonFiles = Directory.GetFiles(ProgramConstants.UPDATES_FOLDER, "*.json", SearchOption.AllDirectories);
                        if (jsonFiles.Length > 0)
                        {
                            return (true, jsonFiles.First());
                        }
                        else
                        {
                            return (false, ".json file not found");
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogWriter.WriteErrorLog(ex.ToString());
                    return (false, "Extract Congregation from KHS Error: " + ex.ToString());
                }
            }
            else
            {
                return (false, "Zip file not found");
            }
        }

        /// <summary>
        /// Extracts every entry, but first works out where it would land and throws IOException if
        /// that is outside targetFolder. Entries already written stay on disk when a later one is
        /// refused.
        /// </summary>
        private static void ExtractAllWithinFolder(ZipFile zippedFile, string targetFolder)
        {
            // An empty target means the current directory. The trailing separator makes the prefix
            // test exact: with base C:\Temp\, an entry resolving to C:\Temp2\a.txt fails the test,
            // where a bare C:\Temp prefix would match.
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(targetFolder) ? "." : targetFolder);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            foreach (ZipEntry entry in zippedFile)
            {
                // GetFullPath collapses .. segments, so an entry named ..\x.txt under base
                // C:\Temp\ resolves to C:\x.txt and is refused.
                string destination = Path.GetFullPath(Path.Combine(basePath, entry.FileName));
                // The comparison ignores case, as Windows paths do.
                if (!destination.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                {
                    throw new IOException("Invalid zip entry path: " + entry.FileName);
                }
                // Extraction uses targetFolder as given and silently overwrites existing files.
                entry.Extract(targetFolder, ExtractExistingFileAction.OverwriteSilently);
            }
        }

        /// <summary>
        /// Returns the plain text for the language, or "" when the file is missing or unreadable.
        /// The path is concatenated, so PROGRAM_DATA_FOLDER must end with a separator.
        /// </summary>
        public string LoadVersionOverview(string languageCode)
        {
            string filename = ProgramConstants.PROGRAM_DATA_FOLDER + languageCode + "\\" + ProgramConstants.VERSION_OVERVIEW_FILENAME;
            if (File.Exists(filename))
            {
                try
                {
                    return File.ReadAllText(filename);
                }
                catch (Exception ex)
                {
                    LogWriter.WriteErrorLog(ex.ToString());
                }
            }
            return "";
        }

        /// <summary>
        /// Reads the release notes for the language the same way, returning "" when the file is
        /// missing or unreadable.
        /// </summary>
        public string LoadVersionReleaseNotes(string languageCode)
        {
            string filename = ProgramConstants.PROGRAM_DATA_FOLDER + languageCode + "\\" + ProgramConstants.VERSION_RELEASE_NOTES_FILENAME;
            if (File.Exists(filename))
            {
                try
                {
                    return File.ReadAllText(filename);
                }
                catch (Exception ex)
                {
                    LogWriter.WriteErrorLog(ex.ToString());
                }
            }
            return "";
        }

        /// <summary>
        /// Lists every file in the automatic backup folder, whatever its extension, with its name
        /// shown without the extension.
        /// </summary>
        public List<ReportFile> LoadAutomaticBackups()
        {
            List<ReportFile> result = new();
            try
            {
                if (Directory.Exists(ProgramConstants.AUTOMATIC_BACKUP_FOLDER))
                {
                    DirectoryInfo directoryInfo = new(ProgramConstants.AUTOMATIC_BACKUP_FOLDER);
                    foreach (var file in directoryInfo.GetFiles())
                    {
                        result.Add(new ReportFile
                        {
                            FilePath = file.FullName,
                            FileName = Path.GetFileNameWithoutExtension(file.Name),
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteErrorLog(ex.ToString());
            }
            // No sort is applied, so the result is the GetFiles order reversed. The list is
            // reversed even when an error cut the listing short.
            result.Reverse();
            return result;
        }
    }
}
