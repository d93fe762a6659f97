/*
 * Picks the circuit overseer visit to show as next, allowing one that started up to seven days
 * ago.
 */
using System;
using System.Linq;
using MicroMvvm;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;

namespace NWS_Desktop.ViewModels.PrintingViewModels;

internal partial class SaveAndPrintViewModel : ObservableObject
{
    private void SetNextCOVisit()
    {
        // Takes the first match in list order, not the earliest date; undated events are skipped,
        // and the result is null if none match.
        NextCOVisit = _nwsDataObject.CongregationEventsList
            .FirstOrDefault(x => x.StartDate.HasValue && x.StartDate.Value.Date >= DateTime.Now.AddDays(-7).Date && x.Type == EventTypes.CircuitOverseer);
    }
}
