/*
 * Code-behind for a dialog whose single OK button closes it with DialogResult true; pressing the
 * left mouse button anywhere on the window drags it.
 */
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Interaction logic for SimpleDialog.xaml
    /// </summary>
    public sealed partial class SimpleDialog : Window
    {
        public SimpleDialog()
        {
            InitializeComponent();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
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
