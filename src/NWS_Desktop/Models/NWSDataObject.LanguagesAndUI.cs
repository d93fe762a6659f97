/*
 * Part of the congregation view model that loads language-dependent data and formats song labels.
 * LoadProgramUI fills the program's interface text, templates, date names, country and region
 * lists, outlines, literature items and tips from the program language code. LoadCongregationUI
 * does the same for the congregation's language, including the songs that GetSongAndTitle looks up
 * by default. Both loaders stop at the first failing step and return (false, message); anything
 * assigned before that step stays assigned. Exceptions are caught and turned into a message that
 * lists which fields were already set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;

    public sealed partial class CongregationDataViewModel : MicroMvvm.ObservableObject
    {
        /// <summary>
        /// Empties the device collection, then marks state, restarts the save timer and notifies
        /// bindings for both Devices and DevicesList.
        /// </summary>
        public void RemoveAllDevices()
        {
            // The collection is cleared through the application dispatcher, synchronously, so it
            // is changed on the UI thread even when this runs elsewhere.
            System.Windows.Application.Current.Dispatcher.Invoke(() => { Devices.Clear(); });
            this.FlagState46 = true;
            this.StartResetSaveTimer();

            this.RaisePropertyChanged("Devices");
            this.RaisePropertyChanged("DevicesList");
        }
        #region UI
        /// <summary>
        /// Builds a display label such as "5 - Title" for song 5, or just "5" when no song with
        /// that number is found, and "" when the number is null.
        /// </summary>
        public string GetSongAndTitle(int? songNumber, List<Song>? languageSongs = null)
        {
            if (songNumber != null)
            {
                // Without an explicit list, the congregation-language songs loaded by
                // LoadCongregationUI are searched.
                if (languageSongs == null)
                {
                    Song? currentSong = this.CongregationLanguageSongs.FirstOrDefault(x => x.Number == songNumber);
                    if (currentSong != null)
                    {
                        return songNumber.ToString() + " - " + currentSong.Title;
                    }
                }
                else
                {
                    Song? currentSong = languageSongs.FirstOrDefault(x => x.Number == songNumber);
                    if (currentSong != null)
                    {
                        return songNumber.ToString() + " - " + currentSong.Title;
                    }
                }

                return songNumber.ToString(); // fallback in place of missing song
            }
            else
            {
                return "";
            }
        }
        #endregion
        #region Password Properties
        #endregion

        #region Load Operations
        /// <summary>
        /// Must run before LoadProgramUI and LoadCongregationUI, because it sets Languages,
        /// ProgramLanguage and ProgramLanguageCultureInfo, which they read. It reports problems as
        /// (false, message) instead of throwing, and exceptions are folded into the message. The one
        /// copy of this loading stands in LoadProgramLanguage.
        /// </summary>
        public (bool success, string errorMessage) LoadLanguages() => LoadProgramLanguage();

        public (bool success, string errorMessage) LoadProgramUI()
        {
            try
            {
                if (this.Settings != null)
                {
                    string errorMessage = "";
                    // ProgramUI is assigned before success is checked, so after a failed load it
                    // holds whatever the reader returned.
                    var (success, error, pUI) = NWS_Desktop.DataConnection.FileReader.LoadProgramUI(this.Settings.ProgramLanguageCode);
                    errorMessage = error;
                    this.ProgramUI = pUI;
                    if (!success)
                    {
                        return (false, "LoadProgramUI Error (Settings.ProgramLanguageCode: " + this.Settings.ProgramLanguageCode + ") - " + errorMessage);
                    }
                    else
                    {
                        if (this.ProgramUI == null)
                        {
                            return (false, "LoadProgramUI Error (Settings.ProgramLanguageCode: " + this.Settings.ProgramLanguageCode + ") - ProgramUI is null.");
                        }
                    }

                    this.Templates = FileReader.LoadTemplates();
                    if (this.Templates == null)
                    {
                        return (false, $"LoadProgramUI Error - Templates is null.");
                    }

                    // For languages written without spaces, the space placeholder is cleared so
                    // text joined with it has no gaps; otherwise the loaded value is kept.
                    if (this.ProgramLanguage.UseSpaces == false)
                    {
                        this.ProgramUI.SPACECHAR = "";
                    }

                    if (this.ProgramLanguageCultureInfo != null)
                    {
                        // DayNames come from the culture's date format, in the order that
                        // culture's date format lists them.
                        this.UI.DayNames = this.ProgramLanguageCultureInfo.DateTimeFormat.DayNames;
                        // Month names are produced by formatting the first day of each month with
                        // "MMMM" in the program culture, giving keys 1 to 12; the year 2000 only
                        // serves to form a valid date.
                        this.UI.MonthNames = Enumerable.Range(1, 12).Select(i => new KeyValuePair<int, string>(i, new DateTime(2000, i, 1).ToString("MMMM", this.ProgramLanguageCultureInfo))).ToDictionary(x => x.Key, x => x.Value);
                    }
                    else
                    {
                        return (false, "LoadProgramUI Error - ProgramLanguageCultureInfo is null.");
                    }

                    (this.UI.Countries, this.UI.CountriesEnglish) = FileReader.LoadCountriesAll();
                    // Putting the comparisons in descending order sorts matching entries before
                    // the rest, so US, CA, GB, DE, IT and BR come first in that order, then all
                    // others by name. The sorted sequence is copied into a new dictionary in that
                    // order.
                    this.UI.Countries = this.UI.Countries
                            .OrderByDescending(x => x.Key == "US")
                            .ThenByDescending(x => x.Key == "CA")
                            .ThenByDescending(x => x.Key == "GB")
                            .ThenByDescending(x => x.Key == "DE")
                            .ThenByDescending(x => x.Key == "IT")
                            .ThenByDescending(x => x.Key == "BR")
                            .ThenBy(x => x.Value)
                            .ToDictionary(x => x.Key, x => x.Value);

                    (this.UI.CountriesPSS, var ctemp) = FileReader.LoadCountriesPSS();
                    // The same ordering as the full country list, with EU inserted between GB and
                    // DE.
                    this.UI.CountriesPSS = this.UI.CountriesPSS
                            .OrderByDescending(x => x.Key == "US") 
                            .ThenByDescending(x => x.Key == "CA") 
                            .ThenByDescending(x => x.Key == "GB") 
                            .ThenByDescending(x => x.Key == "EU") 
                            .ThenByDescending(x => x.Key == "DE") 
                            .ThenByDescending(x => x.Key == "IT")
                            .ThenByDescending(x => x.Key == "BR") 
                            .ThenBy(x => x.Value)
                            .ToDictionary(x => x.Key, x => x.Value);

                    // Regions are sorted alphabetically by name.
                    this.UI.Regions = FileReader.LoadRegions()
                            .OrderBy(x => x.Name)
                            .ToList();


                    // Outlines, literature items and tips are all loaded for the program language
                    // code, each followed by its own null check.
                    this.ProgramLanguageOutlines = NWS_Desktop.DataConnection.FileReader.LoadOutlines(this.Settings.ProgramLanguageCode);
                    if (this.ProgramLanguageOutlines == null)
                    {
                        return (false, "LoadProgramUI Error - ProgramLanguageOutlines is null. Settings.ProgramLanguageCode: " + this.Settings.ProgramLanguageCode);
                    }

                    this.LiteratureItems = FileReader.LoadInbuiltLiteratureItems(this.Settings.ProgramLanguageCode).ToObservableCollection();
                    if (this.LiteratureItems == null)
                    {
                        return (false, "LoadProgramUI Error - LiteratureItems is null. Settings.ProgramLanguageCode: " + this.Settings.ProgramLanguageCode);
                    }

                    this.Tips = FileReader.LoadTips(this.Settings.ProgramLanguageCode);
                    if (this.Tips == null)
                    {
                        return (false, "LoadProgramUI Error - Tips is null. Settings.ProgramLanguageCode: " + this.Settings.ProgramLanguageCode);
                    }

                    return (true, "");
                }
                else
                {
                    return (false, "LoadProgramUI Error - Settings is null.");
                }
            }
            catch (Exception e)
            {
                // Records which fields were already set when the exception occurred, to help find
                // the step that failed.
                string currentStatus = "";
                if (this.ProgramUI != null)
                {
                    currentStatus += "Languages is not null - ";
                }
                if (this.Templates != null)
                {
                    currentStatus += "Templates is not null - ";
                }
                if (this.Settings != null)
                {
                    currentStatus += "Settings is not null - ";
                }
                if (this.ProgramLanguage != null)
                {
                    currentStatus += "ProgramLanguage is not null: " + this.ProgramLanguage.Name + " - ";
                }
                if (this.ProgramLanguageCultureInfo != null)
                {
                    currentStatus += "ProgramLanguageCultureInfo is not null: " + this.ProgramLanguageCultureInfo.Name;
                }

                // The full exception text, including its stack trace, is appended after the
                // status.
                return (false, "LoadProgramUI Error - currentStatus: " + currentStatus + Environment.NewLine + e?.ToString());
            }
        }
        public (bool success, string errorMessage) LoadCongregationUI()
        {
            try
            {
                if (this.Congregation != null)
                {
                    // An empty congregation language code is treated as "E".
                    string congregationLanguageCode = (this.Congregation.LanguageCode != "" ? this.Congregation.LanguageCode : "E");
                    // If the code is not found in Languages, the language falls back to "E"; the
                    // error return happens only when that is also missing.
                    this.CongregationLanguage = this.Languages.FirstOrDefault(x => x.Code == congregationLanguageCode);
                    if (this.CongregationLanguage == null)
                    {
                        this.CongregationLanguage = this.Languages.FirstOrDefault(x => x.Code == "E");    // fallback to English
                    }
                    if (this.CongregationLanguage == null)
                    {
                        return (false, "LoadCongregationUI Error - CongregationLanguage is null. congregationLanguageCode: " + congregationLanguageCode);
                    }
                    // The culture comes from the language's CultureInfoCode; an unknown code makes
                    // the constructor throw, and the catch block below handles that.
                    this.CongregationLanguageCultureInfo = new System.Globalization.CultureInfo(this.CongregationLanguage.CultureInfoCode);
                    if (this.CongregationLanguageCultureInfo == null)
                    {
                        return (false, "LoadCongregationUI Error - CongregationLanguageCultureInfo is null. CongregationLanguage.CultureInfoCode: " + this.CongregationLanguage.CultureInfoCode);
                    }


                    string errorMessage = "";

                    // The congregation interface text is loaded with the same reader as the
                    // program UI, but with the congregation code.
                    var (cSuccess, cError, pUI) = NWS_Desktop.DataConnection.FileReader.LoadProgramUI(congregationLanguageCode);
                    errorMessage = cError;
                    this.CongregationLanguageUI = pUI;
                    // On failure, English is loaded into CongregationLanguage and
                    // CongregationLanguageUI so the fields hold usable data. The method still
                    // returns false and asks the user to restart.
                    if (!cSuccess || this.CongregationLanguageUI == null)
                    {
                        this.CongregationLanguage = this.Languages.FirstOrDefault(x => x.Code == "E");    // fallback to English (if data has been corrupted)
                        (cSuccess, cError, pUI) = NWS_Desktop.DataConnection.FileReader.LoadProgramUI("E");
                        errorMessage = cError;
                        this.CongregationLanguageUI = pUI;
                        return (false, "LoadCongregationUI Error (congregationLanguageCode: " + congregationLanguageCode + ") - " + errorMessage + Environment.NewLine + Environment.NewLine + "Setting CongregationLanguage to English. Please restart NWS Desktop.");
                    }
                    else
                    {
                        if (this.CongregationLanguageUI == null)
                        {
                            return (false, "LoadCongregationUI Error - CongregationLanguageUI is null. congregationLanguageCode: " + congregationLanguageCode);
                        }
                    }

                    // Unlike the program UI, the placeholder is only set to a space here when the
                    // language uses spaces; otherwise the loaded value is kept.
                    if (this.CongregationLanguage.UseSpaces == true)
                    {
                        this.CongregationLanguageUI.SPACECHAR = " ";
                    }

                    // Outlines and songs are loaded with congregationLanguageCode as computed
                    // above.
                    this.CongregationLanguageOutlines = NWS_Desktop.DataConnection.FileReader.LoadOutlines(congregationLanguageCode);
                    if (this.CongregationLanguageOutlines == null)
                    {
                        return (false, "LoadCongregationUI Error - CongregationLanguageOutlines is null. congregationLanguageCode: " + congregationLanguageCode);
                    }

                    // These songs are the default list searched by GetSongAndTitle.
                    this.CongregationLanguageSongs = NWS_Desktop.DataConnection.FileReader.LoadSongs(congregationLanguageCode);
                    if (this.CongregationLanguageSongs == null)
                    {
                        return (false, "LoadCongregationUI Error - CongregationLanguageSongs is null. congregationLanguageCode: " + congregationLanguageCode);
                    }

                    return (true, "");
                }
                else
                {
                    return (false, "LoadCongregationUI Error - Congregation is null.");
                }
            }
            catch (Exception e)
            {
                // Builds the same kind of status summary as LoadProgramUI, listing which
                // congregation-related fields were already set.
                string currentStatus = "";
                if (this.CongregationLanguageUI != null)
                {
                    currentStatus += "CongregationLanguageUI is not null - ";
                }
                if (this.Settings != null)
                {
                    currentStatus += "Settings is not null - ";
                }
                if (this.Congregation != null)
                {
                    currentStatus += "Congregation is not null - ";
                }
                if (this.CongregationLanguageUI != null)
                {
                    currentStatus += "CongregationLanguageUI is not null: " + this.Congregation.LanguageCode + " - ";
                }
                if (this.CongregationLanguageCultureInfo != null)
                {
                    currentStatus += "CongregationLanguageCultureInfo is not null: " + this.CongregationLanguageCultureInfo.Name;
                }

                // Returns the status followed by the full exception text.
                return (false, "LoadCongregationUI Error - currentStatus: " + currentStatus + Environment.NewLine + e?.ToString());
            }
        }
        #endregion
        #region Auto Update
        #endregion
    }
