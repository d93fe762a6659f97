using System.Collections.Generic;

/// <summary>
/// This holds the view model and an ID list, and neither is read in this file.
/// </summary>
internal sealed class GardenDutyReports
{
    private readonly CongregationDataViewModel viewModel;
    private List<int> ids;
    public GardenDutyReports(CongregationDataViewModel dataViewModel) { viewModel = dataViewModel; }
}
