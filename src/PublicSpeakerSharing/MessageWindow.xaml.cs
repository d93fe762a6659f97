using System.Linq;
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

        /// <summary>
        /// The message with up to two further lines below it; empty lines are left out.
        /// </summary>
        public MessageWindow(string message, string detail, string note)
            : this(string.Join(System.Environment.NewLine, new[] { message, detail, note }.Where(a => !string.IsNullOrEmpty(a))))
        {
        }
    }
}
