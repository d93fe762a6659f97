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
    /// Needs otherGroup set first; while it is null this throws NullReferenceException.
    /// </summary>
    private bool MatchesGroupLanguage(LanguageInfo language)
    {
        return language.Code == otherGroup.LanguageCode;
    }
}
