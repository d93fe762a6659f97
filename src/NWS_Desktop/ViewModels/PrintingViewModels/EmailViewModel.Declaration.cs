using MicroMvvm;

namespace NWS_Desktop.ViewModels.PrintingViewModels
{
    internal partial class EmailViewModel : ObservableObject
    {
    }
}
