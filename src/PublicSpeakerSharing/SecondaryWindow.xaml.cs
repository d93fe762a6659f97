using System.Windows;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Shows progress while the program closes.
    /// </summary>
    public partial class SecondaryWindow : Window
    {
        public SecondaryWindow()
        {
            InitializeComponent();
        }
    }
}
