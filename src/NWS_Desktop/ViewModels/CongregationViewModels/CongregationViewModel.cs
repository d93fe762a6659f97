/*
 * Keeps the shared NWSDataObject passed in at construction as an observable view model and exposes
 * nothing else yet.
 */
using MicroMvvm;
using NWS_Desktop.Models;

namespace NWS_Desktop.ViewModels.CongregationViewModels
{
    internal class CongregationViewModel : ObservableObject
    {
        private readonly NWSDataObject _nwsDataObject;
        public CongregationViewModel(NWSDataObject nwsDataObject)
        {
            this._nwsDataObject = nwsDataObject;
        }
    }
}
