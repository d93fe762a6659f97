/*
 * Declares an empty alerts view model class with no members or behavior.
 */
namespace NWS_Desktop.ViewModels.MeViewModels
{
    public class MeViewAlertsViewModel
    {
    }

}
