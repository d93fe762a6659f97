using System.Linq;
using MicroMvvm;
using NWS_Desktop.Models;

public sealed partial class CongregationDataViewModel : ObservableObject
{
    /// <summary>
    /// Stamps the territory as changed and saves it, as AddTerritoryFromList does for an edit. The
    /// territory passed in wins; territoryId is looked up only when it is null. Returns false when
    /// no live territory is found.
    /// </summary>
    public bool UpdateTerritoryVersion(Territory territory, int territoryId)
    {
        territory ??= TerritoriesList.FirstOrDefault(t => t.ID == territoryId);
        if (territory is null)
        {
            return false;
        }

        AddTerritoryFromList(territory, false);
        return true;
    }
}
