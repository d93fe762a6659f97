/*
 * Gives the territories list-and-map screen a view model that holds the shared data object and has
 * no properties or commands of its own.
 */
using MicroMvvm;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.Properties;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.OtherViews;

namespace NWS_Desktop.ViewModels.TerritoriesViewModels
{
    public class TerritoriesListAndMapViewModel : ObservableObject
    {
        readonly NWSDataObject _nwsDataObject;

        public TerritoriesListAndMapViewModel(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }
    }
}
