using System.Windows;
using System.Windows.Controls;

namespace PublicSpeakerSharing
{
    public partial class MessageWindow : Window
    {
        /// <summary>
        /// The message is placed as the label content once and is not refreshed afterwards.
        /// </summary>
        public MessageWindow(string message)
        {
            InitializeComponent();
            MessageLabel.Content = message;

        }
    }
}
