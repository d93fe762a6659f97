using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Asks whether the export goes on; OKPressed tells the caller the answer.
    /// </summary>
    public partial class AdditionalInfo : Window
    {
        /// <summary>
        /// True once the user has confirmed with OK.
        /// </summary>
        public bool OKPressed { get; private set; }

        public AdditionalInfo()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            OKPressed = true;
            DialogResult = true;
        }
    }
}
