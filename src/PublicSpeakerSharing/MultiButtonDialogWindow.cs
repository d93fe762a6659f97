/*
 * A dialog window that can be dragged by pressing the left mouse button anywhere on it. A button
 * click sets DialogResult to true, which closes the window when it was opened with ShowDialog.
 */
namespace PublicSpeakerSharing {
    using System;
    
    
    public sealed partial class MultiButtonDialogWindow : System.Windows.Window {
        
        public MultiButtonDialogWindow() {
            InitializeComponent();
        }
        
        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e) {
            base.OnMouseLeftButtonDown(e);
            DragMove();
        }
        
        private void OnButtonClick(object sender, System.Windows.RoutedEventArgs e) {
            DialogResult = new System.Nullable<bool>(true);
        }
    }
}
