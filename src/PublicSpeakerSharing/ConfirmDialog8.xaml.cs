using System.Windows;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Interaction logic for ConfirmDialog8.xaml - Any of its buttons confirms the dialog
    /// </summary>
    public sealed partial class ConfirmDialog8 : Window
    {
        public ConfirmDialog8()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every button shares this handler, so any of them closes the dialog as confirmed.
        /// </summary>
        void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e); // Allow base behavior like button clicks

            // Enable window dragging
            DragMove();
            //Use "DragMove" since this is a window
        }
    }
}
