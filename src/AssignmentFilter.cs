/*
 * Keeps the congregation data given at construction and passes public-talk history export to a
 * printer built from it. A language-match helper compares a language's code with the stored
 * group's code.
 */
using NWS_Desktop.Models;
using Spire.Doc;

internal sealed class AssignmentFilter
{
    private readonly CongregationDataViewModel congregationData;

    private OtherGroup otherGroup;

    private Document document;

    public AssignmentFilter(CongregationDataViewModel congregationData)
    {
        this.congregationData = congregationData;
    }

    /// <summary>
    /// Builds a new printer from the stored congregation data on each call and returns the success
    /// flag its save reports.
    /// </summary>
    public bool ExportPublicTalkHistory(OtherGroup selectedLanguageGroup, string templatePath, string outputPath, NWS_Desktop.UI_Objects.Enums.ExportFormat format)
    {
        return new NWS_Desktop.ReportPrinters.PublicTalks.PublicTalkHistoryPrinter(congregationData).SaveSchedule(selectedLanguageGroup, templatePath, outputPath, format);
    }

    private bool MatchesGroupLanguage(LanguageInfo language)
    {
        return language.Code == otherGroup.LanguageCode;
    }
}
