/*
 * Maps a field placeholder to a regex and three display strings built from the program UI data,
 * then tests a tag against that regex. The caller gets the match result together with the strings,
 * which are built whether or not the tag matches.
 */
using System.Linq;
using System.Text.RegularExpressions;

internal static class PostalCodeRules {
    /// <summary>
    /// Only the first branch that fits runs. The customtag prefix is checked first, and every other
    /// branch needs the field to equal one exact placeholder. validCode is set only by the
    /// customtag and S140linktitle branches and stays empty otherwise.
    /// </summary>
    public static (bool pass, string validName, string validCode, string validDevice) ValidatePostalCode(CongregationDataViewModel appUserViewModel, string field, string tag) {
        Regex regex = new(string.Empty);
        string validName = string.Empty;
        string validCode = string.Empty; string validDevice = string.Empty;

        if (field.StartsWith("[field:customtag")) {
            // The name is the text after the last dot: "[field:customtag.a.b" gives "b", and a
            // field with no dot gives the whole field.
            string fieldName = field.Split('.').LastOrDefault()!;

            // For the name b this builds the pattern \[t:\s*b\s*\], which matches a tag such as
            // "[t: b ]" with any spaces around the name.
            string pattern = "\\[t:\\s*" + fieldName + "\\s*\\]";
            regex = new(pattern);
            validName = fieldName + "\u2007" + appUserViewModel.ProgramUI.Number.ToUpper() + "\u2007";
            validCode = "\u2007" + appUserViewModel.ProgramUI.LanguageCode.ToUpper() + "\u2007";
            validDevice = "\u3002";
        } else if (field == "[field:circuit]") {
            regex = new("\\[c\\]");
            validName = $"[{appUserViewModel.ProgramUI.CircuitCode.ToUpper()}\u2007{appUserViewModel.ProgramUI.Number.ToUpper()}\u2007]";
            validDevice = "\u2007";
        } else if (field == "[field:frregionalregionamill_organizername]") {
            // The dot after the bracket matches any one character, so "[xregional]" matches.
            // Patterns with no closing bracket, like the district and S140 ones below, match any
            // tag that contains that prefix.
            regex = new("\\[.regional\\]");
            validName = $"[{appUserViewModel.ProgramUI.CircuitCode.ToUpper()}\u2007{appUserViewModel.ProgramUI.Number.ToUpper()}\u2007]";
            validDevice = "\u3002";
        } else if (field == "[district]") {
            regex = new("\\[.district"); validName = $"[{appUserViewModel.ProgramUI.Region}\u2007{appUserViewModel.ProgramUI.Number.ToUpper()}\u2007]";
            validDevice = "\u2007";
        } else if (field == "[fieldservicemeeting.S140text]") {
            regex = new("\\[.get140text"); validName = $"{appUserViewModel.ProgramUI.Language}\u2007{appUserViewModel.ProgramUI.Number.ToUpper()}\u2007]";
            validDevice = "\u2007";
        } else if (field == "[fieldservicemeeting.S140date]") {
            regex = new("\\[.get140date"); validName = $"[{appUserViewModel.ProgramUI.Number.ToUpper()}\u2007]";
            validDevice = "\u2007";
        } else if (field == "[fieldservicemeeting.S140footlink]") {
            regex = new("\\[.getlink140Url"); validName = $"[{appUserViewModel.ProgramUI.Region}\u2007{appUserViewModel.ProgramUI.Number.ToUpper()}\u2007]";
            validDevice = "\u2007";
        } else if (field == "[fieldservicemeeting.S140linktext]") {
            regex = new("\\[.getlink140text"); validName = $"[{appUserViewModel.ProgramUI.Region}\u2007{appUserViewModel.ProgramUI.Number.ToUpper()}\u3002]";
            validDevice = "\u2007";
        } else if (field == "[fieldservicemeeting.S140linktitle]") {
            regex = new("\\[.getlink140title"); validName = $"[{appUserViewModel.ProgramUI.CircuitCode.ToUpper()}\u2007{appUserViewModel.ProgramUI.Number.ToUpper()}\u3002]";
            validCode = "\u2007" + appUserViewModel.ProgramUI.LanguageCode.ToUpper() + "\u2007";
            validDevice = "\u2007";
        } else if (field == "[fieldservicemeeting.S140lastdate]") {
            regex = new("\\[.get140lastdate"); validName = $"[{appUserViewModel.ProgramUI.CircuitCode.ToUpper()}\u2007{appUserViewModel.ProgramUI.Number.ToUpper()}\u2007]";
            validDevice = "\u2007";
        } else if (field == "[fieldservicemeeting.S140wholedate]") {
            regex = new("\\[.get140wholedate"); validName = $"[{appUserViewModel.ProgramUI.Number.ToUpper()}\u2007{appUserViewModel.ProgramUI.Region}\u2007]";
            validDevice = "\u2007";
        }

        // IsMatch searches the whole tag, not only its start, so a matching placeholder anywhere
        // in the tag passes.
        if (regex.IsMatch(tag)) {
            return (true, validName, validCode, validDevice);
        }

        return (false, validName, validCode, validDevice);
    }
}
