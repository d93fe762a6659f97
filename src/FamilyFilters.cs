/// <summary>
/// Exports contact information for the given persons by passing every option unchanged to
/// PersonContactInformationPrinter.SaveSchedule, with the name format cast to that printer's
/// NameFormats enum. It returns what ReportPersonKeys.ToPersonIDs makes of that result, as a flag
/// and a list of IDs.
/// </summary>
internal sealed class FamilyFilters
{
    private readonly CongregationDataViewModel _server;

    public FamilyFilters(CongregationDataViewModel server)
    {
        _server = server;
    }

    public (bool, System.Collections.Generic.List<int>) ExportContactInformation(System.Collections.Generic.List<NWS_Desktop.Models.Person> persons, string filterText, bool separateByGroup, bool groupByFamily, bool sendIndividually, NWS_Desktop.UI_Objects.Enums.NameFormat nameFormat, string templatePath, string outputPath, NWS_Desktop.UI_Objects.Enums.ExportFormat format)
    {
        return ReportPersonKeys.ToPersonIDs(new NWS_Desktop.ReportPrinters.Persons.PersonContactInformationPrinter(_server).SaveSchedule(persons, filterText, separateByGroup, groupByFamily, sendIndividually, (NWS_Desktop.UI_Objects.Enums.NameFormats)nameFormat, templatePath, outputPath, format));
    }
}
