/*
 * Loads its XAML layout and lets the user drag the window from anywhere on its surface.
 */
namespace PublicSpeakerSharing {
    using System.Windows;
    using System.Windows.Input;

    public partial class InfoWindow : Window {
        public InfoWindow() {
            InitializeComponent();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
            base.OnMouseLeftButtonDown(e);
            DragMove();
        }
    }
}
