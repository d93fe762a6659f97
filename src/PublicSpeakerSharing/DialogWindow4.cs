namespace PublicSpeakerSharing {
    using System;
    
    
    public sealed partial class DialogWindow4 : System.Windows.Window {
        
        public DialogWindow4() {
            InitializeComponent();
        }
        
        /// <summary>
        /// The typed password is the one the settings store; OK is on only while it is not blank.
        /// </summary>
        private void PasswordInput_PasswordChanged(object sender, System.Windows.RoutedEventArgs e) {
            ((ProgramSettingsViewModel)DataContext).NewPassword = PasswordInput.Password;
            OkButton.GetBindingExpression(IsEnabledProperty)?.UpdateTarget();
        }
        
        private void OnButtonClick(object sender, System.Windows.RoutedEventArgs e) {
            // Every button wired to this handler closes the dialog with a true result.
            DialogResult = new System.Nullable<bool>(true);
        }
        
        /// <summary>
        /// Lets the user drag the window by any area that does not handle the mouse press itself.
        /// </summary>
        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e) {
            base.OnMouseLeftButtonDown(e);
            DragMove();
        }
    }
}
