/*
 * A confirmation window: its button sets DialogResult to true, which closes the window and reports
 * true to a ShowDialog caller, and pressing the left mouse button on the window lets the user drag
 * it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Interaction logic for ConfirmDialog5.xaml
    /// </summary>
    public sealed partial class ConfirmDialog5 : Window
    {
        public ConfirmDialog5()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // DragMove moves the window with the mouse while the left button is held down.
            DragMove();
        }
    }
}
