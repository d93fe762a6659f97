/*
 * Declares a view model class whose only member is an empty parameterless constructor.
 */
namespace NWS_Desktop.ViewModels.CongregationViewModels
{
    internal class LiteratureRequestsViewModel
    {
        public LiteratureRequestsViewModel()
        {
        }
    }
}
