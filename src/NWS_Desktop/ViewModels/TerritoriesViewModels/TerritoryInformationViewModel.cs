/*
 * Declares an internal class in this namespace that holds no members.
 */
namespace NWS_Desktop.ViewModels.TerritoriesViewModels
{
    class TerritoryInformationViewModel
    {
    }
}
