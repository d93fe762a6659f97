/*
 * Hands the garden care schedule export to GardenCareSchedulePrinter, built on the shared view
 * model, and turns what the printer returns into a success flag with a list of person IDs.
 */
using System.Collections.Generic;

internal sealed class GardenDutyReports
{
    private readonly CongregationDataViewModel viewModel;
    private List<int> ids;
    public GardenDutyReports(CongregationDataViewModel dataViewModel) { viewModel = dataViewModel; }

    public (bool, List<int>) ExportGardenCareSchedule(NWS_Desktop.Models.Month startMonth, NWS_Desktop.Models.Month endMonth, NWS_Desktop.UI_Objects.Enums.NameFormat nameFormat, string templatePath, string outputPath, NWS_Desktop.UI_Objects.Enums.ExportFormat format)
    {
        // The NameFormat value is cast to the printer's NameFormats enum, so the two enums must
        // keep matching underlying values.
        return ReportPersonKeys.ToPersonIDs(new NWS_Desktop.ReportPrinters.Duties.GardenCareSchedulePrinter(viewModel).SaveSchedule(startMonth, endMonth, (NWS_Desktop.UI_Objects.Enums.NameFormats)nameFormat, templatePath, outputPath, format));
    }
}
