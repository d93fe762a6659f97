using System.Windows.Controls;
using Syncfusion.Windows.Tools.Controls;

namespace PublicSpeakerSharing;
public partial class SaveAndPrintPanel : UserControl
{
    public SaveAndPrintPanel()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// Both handlers cast DataContext to MainViewModel, so this panel must only be hosted where its
    /// DataContext is a MainViewModel.
    /// </summary>
    private void CheckListBox_ItemChecked(object sender, ItemCheckedEventArgs e)
    {
        // Update view mode counters after checking/unchecking individual congregations
        ((MainViewModel)DataContext).SaveAndPrintViewModel.UpdatePersonViewModeCounters();
    }

    /// <summary>
    /// Only the operations counters are refreshed here; the person counters are left as they were.
    /// </summary>
    private void OperationsBasedCongregations_ItemChecked(object sender, ItemCheckedEventArgs e)
    {
        // Update view mode counters after checking/unchecking operations-based congregations
        ((MainViewModel)DataContext).SaveAndPrintViewModel.UpdateOperationsViewModeCounters();
    }
}
