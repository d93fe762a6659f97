/*
 * Code-behind for a dialog window that adds no behaviour beyond letting the user drag it around.
 */
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
/// <summary>
    /// Interaction logic for InfoDialog2.xaml
    /// </summary>
    public sealed partial class InfoDialog2 : Window
    {
        public InfoDialog2()
        {
            InitializeComponent();
        }

        #region Overrides

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // Runs while the left button is held, so DragMove can move the window with the pointer
            // until release.
            DragMove();
        }

        #endregion Overrides
    }
}
