/*
 * Code-behind for a confirmation dialog: the confirm button closes it with a true result, and a
 * left-button press on the window drags it.
 */
#region Using Directives

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

#endregion

namespace PublicSpeakerSharing;

public sealed partial class ConfirmDialog10
{
    public ConfirmDialog10()
    {
        InitializeComponent();
    }

    private void ConfirmButton_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
    }

    #region Overrides of Window

    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        base.OnMouseLeftButtonDown(e);
        DragMove();
    }

    #endregion
}
