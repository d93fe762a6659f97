/*
 * Modal window whose button click sets DialogResult to true, which closes it and makes ShowDialog
 * return true; pressing the left mouse button on it drags it.
 */
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    public sealed partial class AcceptDialog : Window
    {
        public AcceptDialog()
        {
            InitializeComponent();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
        base.OnMouseLeftButtonDown(e);
        DragMove();
    }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
