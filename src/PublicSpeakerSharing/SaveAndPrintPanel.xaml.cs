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
        // Announce the person selection after checking/unchecking an item
        ((MainViewModel)DataContext).SaveAndPrintViewModel.NotifyPersonObjectsChanged();
    }

    /// <summary>
    /// Only the territory selection is announced here; the person selection is left as it was.
    /// </summary>
    private void OperationsBasedCongregations_ItemChecked(object sender, ItemCheckedEventArgs e)
    {
        // Announce the territory selection after checking/unchecking an item
        ((MainViewModel)DataContext).SaveAndPrintViewModel.NotifyTerritoryObjectsChanged();
    }
}
