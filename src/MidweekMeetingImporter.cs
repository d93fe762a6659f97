/*
 * Builds midweek meetings for another language by extracting a workbook archive and pairing its
 * outline XLIFF files with English meetings already saved. ImportMeetings reads the publication
 * month from the archive name, refills the updates folder with an external extractor and then
 * calls ReadNewLanguageXliffs. That method takes the English weeks in a two-month window, gets
 * outline paths from FindWorkbookOutlineXliffPaths and pairs both lists by position, so they must
 * match in order and length. ParseWorkbookOutlineXliff finds each field by an escaped WorkbookTpl
 * marker plus a line number from the English week. A text report is returned with the meetings.
 */
using NWS_Desktop.DataConnection;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;

/// <summary>
/// Imports the midweek meetings of a new language from a workbook package, using the English meetings as the layout source.
/// </summary>
internal static class MidweekMeetingImporter
{
    /// <summary>
    /// Extracts the workbook package, converts its outlines into meetings for the selected language and saves them.
    /// </summary>
    public static (string resultsText, List<MidweekMeetingData> newMeetings) ImportMeetings(CongregationDataViewModel viewModel, string jwmlai_SelectedLanguage, string wbzPath)
    {
        // The report starts with a timestamp and the program version, and each later step appends
        // its own lines ending in Environment.NewLine.
        string resultsText = DateTime.Now.ToString("dddd, MMMM dd, yyyy  h:mm:ss tt") + " | " + ProgramConstants.MAJOR_VERSION + " V " + ProgramConstants.MINOR_VERSION + Environment.NewLine;
        resultsText += "Create a New Language from the English workbooks" + Environment.NewLine;

        // English meetings are loaded first because they supply the line numbers, part types,
        // lengths and fallback songs for every converted week.
        var englishMeetings = DataFileLoader.LoadMidweekMeetingData("E");
        resultsText += "Existing English meetings: " + englishMeetings.Count + Environment.NewLine + Environment.NewLine;

        Process jwpubProcess;
        List<MidweekMeetingData> newMeetings;

        // The archive name must have at least three underscore-separated parts, and the third is
        // read as the publication month in yyyyMM form. With fewer parts the import stops and
        // returns an empty list.
        var fileNameParts = Path.GetFileNameWithoutExtension(wbzPath).Split('_');
        if (fileNameParts.Length < 3)
        {
            resultsText += "The .wbz file name does not contain a publication month!" + Environment.NewLine;
            return (resultsText, new List<MidweekMeetingData>());
        }
        var publicationMonthText = fileNameParts[2];
        // The parse result is not checked. If parsing fails, publicationMonth keeps
        // default(DateTime), so the two-month window in ReadNewLanguageXliffs starts at
        // DateTime.MinValue.
        DateTime.TryParseExact(publicationMonthText, "yyyyMM", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime publicationMonth);

        FileWriter newFileWriter = new FileWriter(null);
        // The folder is emptied before extraction because FindWorkbookOutlineXliffPaths takes the
        // first .xlf anywhere under it, so files left from an earlier archive could be read
        // instead.
        newFileWriter.ClearUpdatesFolder(true);

        // Passes x to keep folder paths, -o joined directly to the output folder and -y to answer
        // yes to prompts. Both paths are quoted so spaces in them survive.
        jwpubProcess = Process.Start(ProgramConstants.SEVEN_ZIP, "x \"" + wbzPath + "\" -o\"" + ProgramConstants.UPDATES_FOLDER + "\" -y");
        using (jwpubProcess)
        {
            // Process.Start can return null when no new process is started, and a using block
            // accepts a null resource, so this check sits inside it.
            if (jwpubProcess == null)
            {
                resultsText += "Failed to extract the .wbz!" + Environment.NewLine;
                return (resultsText, new List<MidweekMeetingData>());
            }

            // Blocks until extraction ends. Any non-zero exit code stops the import before any
            // file is read.
            jwpubProcess.WaitForExit();
            if (jwpubProcess.ExitCode != 0)
            {
                resultsText += "Failed to extract the .wbz! ExitCode: " + jwpubProcess.ExitCode + Environment.NewLine;
                return (resultsText, new List<MidweekMeetingData>());
            }
        }

        //get meetings
        (string resultsText, List<MidweekMeetingData>) results = ReadNewLanguageXliffs(viewModel, englishMeetings, jwmlai_SelectedLanguage, publicationMonth);
        string readResults = results.resultsText;
        newMeetings = results.Item2;
        resultsText += readResults + Environment.NewLine;
        // An empty list covers both a count mismatch and every week failing to convert, so nothing
        // is written in either case.
        if (newMeetings.Count > 0)
        {
            resultsText += "Midweek Meetings: " + newMeetings.Count + Environment.NewLine;

            var existingMeetings = DataFileLoader.LoadMidweekMeetingData(jwmlai_SelectedLanguage);
            // The new meetings come first, followed by the meetings already stored for this
            // language, and the combined list is written under that language code.
            List<MidweekMeetingData> meetingsToWrite = new List<MidweekMeetingData>(newMeetings);
            meetingsToWrite.AddRange(existingMeetings);

            FileWriter.WriteMeetings(meetingsToWrite, jwmlai_SelectedLanguage);
        }
        else
        {
            resultsText += "Midweek Meetings: FAILED TO CONVERT" + Environment.NewLine;
        }

        //Delete the unzipped updates folder
        Task.Run(() => { newFileWriter.ClearUpdatesFolder(true); });

        return (resultsText, newMeetings);
    }

    /// <summary>
    /// Converts the extracted XLIFF files into midweek meeting objects for the new language.
    /// </summary>
    private static (string resultsText, List<MidweekMeetingData>) ReadNewLanguageXliffs(CongregationDataViewModel viewModel, List<MidweekMeetingData> englishMeetings, string selectedLanguage, DateTime publicationDate)
    {
        string resultsText;

        List<MidweekMeetingData> newMeetings = new List<MidweekMeetingData>() { };
        resultsText = string.Empty;

        // Keeps English meetings dated from the publication date up to, but not including, two
        // months later, and only those whose four line markers are all set, because the parser
        // needs them. Example: a publication date on the first of a month covers that month and
        // the next. Sorting by date gives the order used for pairing.
        var monthMeetings = englishMeetings
            .Where(m => m.Date.Date >= publicationDate.Date &&
                        m.Date.Date < publicationDate.AddMonths(2).Date &&
                        m.BibleReadingLine > 0 &&
                        m.ApplyLine > 0 &&
                        m.LivingAsChristiansLine > 0 &&
                        m.CBSLine > 0)
            .OrderBy(m => m.Date)
            .ToList();

        var xliffPaths = FindWorkbookOutlineXliffPaths();
        resultsText += "English meetings in this workbook: " + monthMeetings.Count + Environment.NewLine;
        resultsText += "Workbook outlines found: " + xliffPaths.Count + Environment.NewLine + Environment.NewLine;

        // Outlines and weeks are paired only by index, so any difference in count aborts the whole
        // conversion with an empty list.
        if (xliffPaths.Count != monthMeetings.Count)
        {
            resultsText += "The workbook outlines do not match the English meetings." + Environment.NewLine;
            return (resultsText, newMeetings);
        }

        for (int i = 0; i < monthMeetings.Count; i++)
        {
            var englishMeeting = monthMeetings[i];
            resultsText += "Week of " + englishMeeting.Date.ToString(viewModel.Settings.DateFormat);

            // The i-th outline path, in manifest order, is taken as the outline for the i-th
            // English week.
            string xliffPath = xliffPaths[i];
            // A missing file is reported and skipped, so the returned list can be shorter than the
            // number of weeks.
            if (File.Exists(xliffPath))
            {
                resultsText += ": outline found" + Environment.NewLine;
                var lines = File.ReadAllLines(xliffPath);
                MidweekMeetingData newMeeting = ParseWorkbookOutlineXliff(englishMeeting, selectedLanguage, lines);
                // A null result means no line carried the WorkbookTpl marker, so the week is
                // reported as failed and left out.
                if ((newMeeting != null))
                {
                    resultsText += "  Converted" + Environment.NewLine;
                    newMeetings.Add(newMeeting);
                }
                else
                {
                    resultsText += "  FAILED TO CONVERT" + Environment.NewLine;
                }
            }
            else
            {
                resultsText += ": outline file missing" + Environment.NewLine;
            }
        }
        return (resultsText, newMeetings);
    }

    /// <summary>
    /// Locates the extracted workbook outline XLIFF files that contain the meetings.
    /// </summary>
    private static List<string> FindWorkbookOutlineXliffPaths()
    {
        var outlinePaths = new List<string>();
        try
        {
            // The first .xlf returned from the whole updates tree is read as the manifest that
            // lists the other XLIFF files, and the enumeration order is not sorted. If there is no
            // .xlf, the result is an empty list.
            var xliffPath = Directory.EnumerateFiles(ProgramConstants.UPDATES_FOLDER, "*.xlf", SearchOption.AllDirectories)
                .FirstOrDefault();
            if (string.IsNullOrWhiteSpace(xliffPath))
                return outlinePaths;

            var xdoc = XDocument.Load(xliffPath);
            // Element names are qualified with the root's default namespace, because otherwise
            // Descendants would match nothing in a namespaced document.
            var ns = xdoc.Root.GetDefaultNamespace();
            // Maps each trans-unit resname to its id. A repeated resname makes ToDictionary throw,
            // and the catch then returns the still empty list.
            var idByResname = xdoc.Descendants(ns + "trans-unit")
                .Where(f => f.Attribute("resname") != null && f.Attribute("id") != null)
                .ToDictionary(f => f.Attribute("resname").Value, f => f.Attribute("id").Value);

            var basePath = Path.GetDirectoryName(xliffPath);

            // Units are visited in document order, and that order becomes the pairing order with
            // the English weeks.
            foreach (var unit in xdoc.Descendants(ns + "unit"))
            {
                if (string.Equals(unit.Attribute("type")?.Value, "dummy", StringComparison.OrdinalIgnoreCase))
                    continue;

                var resname = unit.Attribute("resname")?.Value;
                if (string.IsNullOrWhiteSpace(resname))
                    continue;

                // Only units whose resname maps to an id ending in .xlf name an outline file, and
                // all other units are skipped.
                if (!idByResname.TryGetValue(resname, out var idValue) ||
                    !idValue.EndsWith(".xlf", StringComparison.OrdinalIgnoreCase))
                    continue;

                // The id is a forward-slash relative path resolved against the manifest's folder.
                var candidate = Path.Combine(basePath, idValue.Replace('/', Path.DirectorySeparatorChar));
                if (!File.Exists(candidate))
                    continue;

                var xliffText = File.ReadAllText(candidate);
                // Without RegexOptions.Singleline the lazy .*? cannot cross a line break, so only
                // a paragraph opened and closed on one line matches.
                var workbookText = Regex.Match(
                    xliffText,
                    "<p[^>]*class=\\s*['\"]WorkbookTpl['\"][^>]*>.*?</p>",
                    RegexOptions.IgnoreCase).Value;
                var attachmentTypeText = Regex.Match(
                    xliffText,
                    "<p[^>]*class=\\s*['\"]FieldsMinBorder['\"][^>]*>.*?</p>",
                    RegexOptions.IgnoreCase).Value;

                // A file counts as a possible outline when either paragraph class was found.
                var isWorkbookOutline = workbookText.IndexOf("WorkbookTpl", StringComparison.OrdinalIgnoreCase) >= 0 ||
                                        Regex.IsMatch(attachmentTypeText, @"<p[^>]*class=\s*['""]FieldsMinBorder['""]", RegexOptions.IgnoreCase);
                // Match.Value keeps the whole resname="..." text rather than just the captured
                // name, so the checks below search the full attribute text.
                var resNames = Regex.Matches(xliffText, @"resname=\s*['""]([^'""]+)['""]", RegexOptions.IgnoreCase)
                    .Cast<Match>()
                    .Select(match => match.Value)
                    .ToList();

                bool hasWorkbookOutline;
                // A file is kept only if it passes all four checks and also has some resname
                // containing pp=0001. Failing any check excludes it without a report.
                if (isWorkbookOutline &&
                    xliffText.IndexOf("&lt;p class=\"WorkbookTpl\"&gt;&lt;span class=\"Strong\"&gt;&lt;span  &gt;", StringComparison.OrdinalIgnoreCase) >= 0 &&
                    resNames.Any(r => r.IndexOf("String_outlineComplex", StringComparison.OrdinalIgnoreCase) >= 0 && r.IndexOf("pp=0002", StringComparison.OrdinalIgnoreCase) >= 0) &&
                    resNames.Any(r => r.IndexOf("String_outlineMW_ch", StringComparison.OrdinalIgnoreCase) >= 0))
                {
                    hasWorkbookOutline = resNames.Any(r => r.IndexOf("pp=0001", StringComparison.OrdinalIgnoreCase) >= 0);
                }
                else
                {
                    hasWorkbookOutline = false;
                }

                if (hasWorkbookOutline)
                    outlinePaths.Add(candidate);
            }
        }
        catch (Exception)
        {
        }

        // Any exception, such as malformed XML or a missing folder, ends the search and returns
        // whatever paths were collected up to that point.
        return outlinePaths;
    }

    /// <summary>
    /// Builds a language-specific meeting record from a workbook outline XLIFF file.
    /// </summary>
    private static MidweekMeetingData ParseWorkbookOutlineXliff(MidweekMeetingData englishMeeting, string languageCode, string[] lines)
    {
        // The date comes from the paired English week, and the outline file is never read for a
        // date.
        var meeting = new MidweekMeetingData { Date = englishMeeting.Date, LanguageCode = languageCode };
        string targetString;
        // Ensures that only the first line carrying the WorkbookTpl marker sets
        // TreasuresTalkTheme.
        bool foundTreasuresTalk = false;

        // Every line is tested against every marker, so one line can set several fields, and a
        // later match overwrites an earlier one for the same field.
        foreach (var line in lines)
        {
            // The escaped apostrophe entity is removed outright, not turned into an apostrophe,
            // before any matching.
            targetString = line.Replace("&apos;", string.Empty);

            // Every numbered marker below starts with this same prefix, so this field ends up
            // holding the last marker line in the file. The null check at the end relies on it.
            if (targetString.Contains("&lt;p class=\"WorkbookTpl\"&gt;&lt;span class=\"Strong\"&gt;&lt;span  &gt;"))
            {
                meeting.SpiritualGemsDescription = RemoveJWMLTags(targetString).Trim();
            }
            if (targetString.Contains("&lt;p class=\"WorkbookTpl\"&gt;&lt;span class=\"Strong\"&gt;&lt;span  &gt;&lt;span class=\"strongBegin\"&gt;&lt;/span&gt;"))
            {
                // Song1 is the digits between the first "Song " and the last " —" on the line.
                // Example: "Song 12 — x" gives start 5 and end 7, so the text is 12.
                meeting.Song1 = ExtractIntFromString(GetBetweenStrings(targetString, "Song ", " —"));
            }
            if (targetString.Contains("&lt;p class=\"WorkbookTpl\"&gt;&lt;span class=\"Strong\"&gt;&lt;span  &gt;") && !foundTreasuresTalk)
            {
                meeting.TreasuresTalkTheme = RemoveJWMLTags(targetString).Trim();
                foundTreasuresTalk = true;
            }
            if (targetString.Contains("&lt;p class=\"WorkbookTpl\"&gt;&lt;span class=\"Strong\"&gt;&lt;span  &gt;" + englishMeeting.BibleReadingLine + "&lt;/span&gt;&lt;/span&gt;"))
            {
                meeting.BibleReadingDescription = RemoveJWMLTags(targetString).Trim();
            }
            if (targetString.Contains("&lt;p class=\"WorkbookTpl\"&gt;&lt;span class=\"Strong\"&gt;&lt;span  &gt;" + (englishMeeting.ApplyLine + 1) + "&lt;/span&gt;&lt;/span&gt;"))
            {
                meeting.Apply1Title = RemoveJWMLTags(targetString).Trim();
            }
            if (targetString.Contains("&lt;p class=\"WorkbookTpl\"&gt;&lt;span class=\"Strong\"&gt;&lt;span  &gt;" + (englishMeeting.ApplyLine + 2) + "&lt;/span&gt;&lt;/span&gt;"))
            {
                meeting.Apply1Description = RemoveJWMLTags(targetString).Trim();
                // Type and length are not read from the outline. They are copied from the English
                // part at the same position.
                meeting.Apply1Type = englishMeeting.Apply1Type;
                meeting.Apply1Length = englishMeeting.Apply1Length;
            }
            if (targetString.Contains("&lt;p class=\"WorkbookTpl\"&gt;&lt;span class=\"Strong\"&gt;&lt;span  &gt;" + (englishMeeting.ApplyLine + 3) + "&lt;/span&gt;&lt;/span&gt;"))
            {
                meeting.Apply2Title = RemoveJWMLTags(targetString).Trim();
            }
            if (targetString.Contains("&lt;p class=\"WorkbookTpl\"&gt;&lt;span class=\"Strong\"&gt;&lt;span  &gt;" + (englishMeeting.ApplyLine + 4) + "&lt;/span&gt;&lt;/span&gt;"))
            {
                meeting.Apply2Description = RemoveJWMLTags(targetString).Trim();
                meeting.Apply2Type = englishMeeting.Apply2Type;
                meeting.Apply2Length = englishMeeting.Apply2Length;
            }
            // The third and fourth parts are looked for only when the English week has them, so
            // matching lines in the outline are otherwise ignored.
            if (englishMeeting.Apply3Type != Enums.ApplyPartTypes.None)
            {
                if (targetString.Contains("&lt;p class=\"WorkbookTpl\"&gt;&lt;span class=\"Strong\"&gt;&lt;span  &gt;" + (englishMeeting.ApplyLine + 5) + "&lt;/span&gt;&lt;/span&gt;"))
                {
                    meeting.Apply3Title = RemoveJWMLTags(targetString).Trim();
                }
                if (targetString.Contains("&lt;p class=\"WorkbookTpl\"&gt;&lt;span class=\"Strong\"&gt;&lt;span  &gt;" + (englishMeeting.ApplyLine + 6) + "&lt;/span&gt;&lt;/span&gt;"))
                {
                    meeting.Apply3Description = RemoveJWMLTags(targetString).Trim();
                    meeting.Apply3Type = englishMeeting.Apply3Type;
                    meeting.Apply3Length = englishMeeting.Apply3Length;
                }
            }
            if (englishMeeting.Apply4Type != Enums.ApplyPartTypes.None)
            {
                if (targetString.Contains("&lt;p class=\"WorkbookTpl\"&gt;&lt;span class=\"Strong\"&gt;&lt;span  &gt;" + (englishMeeting.ApplyLine + 7) + "&lt;/span&gt;&lt;/span&gt;"))
                {
                    meeting.Apply4Title = RemoveJWMLTags(targetString).Trim();
                }
                if (targetString.Contains("&lt;p class=\"WorkbookTpl\"&gt;&lt;span class=\"Strong\"&gt;&lt;span  &gt;" + (englishMeeting.ApplyLine + 8) + "&lt;/span&gt;&lt;/span&gt;"))
                {
                    meeting.Apply4Description = RemoveJWMLTags(targetString).Trim();
                    meeting.Apply4Type = englishMeeting.Apply4Type;
                    meeting.Apply4Length = englishMeeting.Apply4Length;
                }
            }
            if (targetString.Contains("&lt;p class=\"WorkbookTpl\"&gt;&lt;span class=\"Strong\"&gt;&lt;span  &gt;" + (englishMeeting.LivingAsChristiansLine + 1) + "&lt;/span&gt;&lt;/span&gt;"))
            {
                // Song2 joins every digit run left on the line after the brace tags are removed.
                meeting.Song2 = ExtractIntFromString(RemoveJWMLTags(targetString));
            }
            if (targetString.Contains("&lt;p class=\"WorkbookTpl\"&gt;&lt;span class=\"Strong\"&gt;&lt;span  &gt;" + (englishMeeting.LivingAsChristiansLine + 2) + "&lt;/span&gt;&lt;/span&gt;"))
            {
                meeting.Living1Theme = RemoveJWMLTags(targetString).Trim();
                meeting.Living1Length = englishMeeting.Living1Length;
                meeting.Living1LocalNeeds = englishMeeting.Living1LocalNeeds;
            }
            if (targetString.Contains("&lt;p class=\"WorkbookTpl\"&gt;&lt;span class=\"Strong\"&gt;&lt;span  &gt;" + (englishMeeting.LivingAsChristiansLine + 3) + "&lt;/span&gt;&lt;/span&gt;"))
            {
                meeting.Living1Description = RemoveJWMLTags(targetString).Trim();
            }
            // The theme is matched at Living2Line itself and the description at Living2Line + 1,
            // unlike the offset pattern of the sections above, and only when that line is set.
            if (englishMeeting.Living2Line > 0)
            {
                if (targetString.Contains("&lt;p class=\"WorkbookTpl\"&gt;&lt;span class=\"Strong\"&gt;&lt;span  &gt;" + englishMeeting.Living2Line + "&lt;/span&gt;&lt;/span&gt;"))
                {
                    meeting.Living2Theme = RemoveJWMLTags(targetString).Trim();
                    meeting.Living2Length = englishMeeting.Living2Length;
                    meeting.Living2LocalNeeds = englishMeeting.Living2LocalNeeds;
                }
            }
            if (englishMeeting.Living2Line > 0)
            {
                if (targetString.Contains("&lt;p class=\"WorkbookTpl\"&gt;&lt;span class=\"Strong\"&gt;&lt;span  &gt;" + (englishMeeting.Living2Line + 1) + "&lt;/span&gt;&lt;/span&gt;"))
                {
                    meeting.Living2Description = RemoveJWMLTags(targetString).Trim();
                }
            }
            if (targetString.Contains("&lt;p class=\"WorkbookTpl\"&gt;&lt;span class=\"Strong\"&gt;&lt;span  &gt;" + (englishMeeting.CBSLine + 1) + "&lt;/span&gt;&lt;/span&gt;"))
            {
                meeting.CBSDescription = RemoveJWMLTags(targetString).Trim();
                meeting.CBSPartNumber = englishMeeting.CBSPartNumber;
            }
            if (targetString.Contains("&lt;p class=\"WorkbookTpl\"&gt;&lt;span class=\"Strong\"&gt;&lt;span  &gt;" + (englishMeeting.CBSLine + 2) + "&lt;/span&gt;&lt;/span&gt;"))
            {
                // Song3 takes the digits of the last '|'-separated piece, so numbers earlier on
                // the line are ignored.
                meeting.Song3 = ExtractIntFromString(RemoveJWMLTags(targetString).Split('|').LastOrDefault());
            }
        }
        // A song number of 0, meaning it was not found or not parsed, falls back to the English
        // week's song.
        if (meeting.Song1 == 0)
        {
            meeting.Song1 = englishMeeting.Song1;
        }
        if (meeting.Song2 == 0)
        {
            meeting.Song2 = englishMeeting.Song2;
        }
        if (meeting.Song3 == 0)
        {
            meeting.Song3 = englishMeeting.Song3;
        }

        // Without this description the week is treated as not converted.
        if (string.IsNullOrWhiteSpace(meeting.SpiritualGemsDescription))
        {
            return null;
        }

        return meeting;
    }

    /// <summary>
    /// Extracts text between the supplied start and end markers.
    /// </summary>
    private static string GetBetweenStrings(string s, string starts, string ends)
    {
        // Any missing marker gives an empty string instead of an exception.
        if (s == string.Empty) { return string.Empty; }
        if (s.IndexOf(starts) == -1) { return string.Empty; }
        if (s.LastIndexOf(ends) == -1) { return string.Empty; }

        // The start uses the first occurrence of starts and the end uses the last occurrence of
        // ends, so the result spans as wide as possible.
        var start = s.IndexOf(starts) + starts.Length;
        var end = s.LastIndexOf(ends);

        try
        {
            // If the end marker sits before the start, the negative length throws
            // ArgumentOutOfRangeException, and the catch returns an empty string.
            return s.Substring(start, end - start);
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Removes JWML markup tags from a string.
    /// </summary>
    private static string RemoveJWMLTags(string s)
    {
        // Removes each shortest {...} span. A brace without a partner stays, and a span cannot
        // cross a line break.
        return Regex.Replace(s, @"\{.*?\}", string.Empty);
    }

    /// <summary>
    /// Joins all digits found in a string into one integer value.
    /// </summary>
    private static int ExtractIntFromString(string s)
    {
        var intString = string.Empty;
        // All digit runs are joined in order. Example: "Song 1 and 23" gives 123.
        var match = Regex.Matches(s, @"\d+");
        foreach (Match item in match)
        {
            intString += item.ToString();
        }

        try
        {
            // TryParse fails and 0 is returned when there are no digits or when the joined number
            // exceeds int.MaxValue.
            if (int.TryParse(intString, out int number))
                return number;
            else
                return 0;
        }
        catch (Exception)
        {
            return 0;
        }
    }
}
