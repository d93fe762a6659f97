using NWS_Desktop.Models;

namespace NWS_Desktop.ViewModels.PrintingViewModels;

// The members SaveAndPrintViewModel.cs reads: the data object its creator hands in and the
// circuit overseer visit SetNextCOVisit finds.
internal partial class SaveAndPrintViewModel
{
    private readonly NWSDataObject _nwsDataObject;

    public SaveAndPrintViewModel(NWSDataObject nwsDataObject)
    {
        _nwsDataObject = nwsDataObject;
    }

    public CongregationEvent NextCOVisit { get; private set; }
}
