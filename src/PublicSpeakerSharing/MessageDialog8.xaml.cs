/*
 * A dialog window that closes with a true result when its button is clicked and that can be
 * dragged by pressing the left mouse button on it.
 */
using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Interaction logic for MessageDialog8.xaml
    /// </summary>
    public sealed partial class MessageDialog8 : Window
    {
        public MessageDialog8()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e     );
            DragMove();
        }
    }
}
