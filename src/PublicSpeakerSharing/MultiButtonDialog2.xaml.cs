/*
 * Code-behind for a dialog whose close button ends it with DialogResult true, and which the user
 * can drag by pressing the left mouse button anywhere on the window.
 */
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Interaction logic for MultiButtonDialog2.xaml
    /// </summary>
    public sealed partial class MultiButtonDialog2 : Window
    {
        public MultiButtonDialog2()
        {
            InitializeComponent();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            DragMove();
        }
    }
}
