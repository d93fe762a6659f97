namespace LanbeRex.ViewModels.MeViewModels
{
    public class MeViewAlertsViewModel
    {
    }

}
