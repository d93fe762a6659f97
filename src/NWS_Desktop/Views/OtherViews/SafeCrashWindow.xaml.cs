using System.Windows;

namespace NWS_Desktop.Views.OtherViews
{
    /// <summary>
    /// Interaction logic for SafeCrashWindow.xaml
    /// </summary>
    public partial class SafeCrashWindow : Window
    {
        /// <summary>
        /// Initializes a new instance of the SafeCrashWindow class.
        /// </summary>
        /// <param name="message">The message to be displayed in the SafeCrashWindow.</param>
        public SafeCrashWindow(string message)
        {
            // A null message becomes empty text, so no null reaches the TextBox; it is read-only
            // but still lets the error be selected and copied.
            InitializeComponent();

            // Set text content
            MessageTextBox.Text = message ?? string.Empty;
        }

    }
}
