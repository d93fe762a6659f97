using System.Runtime.CompilerServices;
using System.Windows;

namespace PublicSpeakerSharing
{
    public sealed partial class MessageDialog3 : Window
    {
        /// <summary>
        /// Shows up to six lines of text. Only item1 is always shown; each later item stays
        /// collapsed as the XAML declares unless it has non-whitespace text, so blank or
        /// whitespace-only arguments add no empty rows. With showNote the user can also type a
        /// note, read back through Note.
        /// </summary>
        public MessageDialog3(string item1, string item2 = "", string item3 = "", string item4 = "", string item5 = "", string item6 = "", bool showNote = false)
        {
            InitializeComponent();
            this.TextBlockItem1.Text = item1;
            if (!string.IsNullOrWhiteSpace(item2)) { this.TextBlockItem2.Text = item2; this.TextBlockItem2.Visibility = Visibility.Visible; }
            if (!string.IsNullOrWhiteSpace(item3)) { this.TextBlockItem3.Text = item3; this.TextBlockItem3.Visibility = Visibility.Visible; }
            if (!string.IsNullOrWhiteSpace(item4)) { this.TextBlockItem4.Text = item4; this.TextBlockItem4.Visibility = Visibility.Visible; }
            if (!string.IsNullOrWhiteSpace(item5)) { this.TextBlockItem5.Text = item5; this.TextBlockItem5.Visibility = Visibility.Visible; }
            if (!string.IsNullOrWhiteSpace(item6)) { this.TextBlockItem6.Text = item6; this.TextBlockItem6.Visibility = Visibility.Visible; }
            if (showNote) { this.NoteTextBox.Visibility = Visibility.Visible; }
        }

        /// <summary>
        /// Empty until the dialog is confirmed, then "True".
        /// </summary>
        public string Action { get; private set; } = string.Empty;

        public string Note => this.NoteTextBox.Text;
        /// <summary>
        /// Lets the borderless dialog be dragged by pressing anywhere on it that does not handle
        /// the click itself.
        /// </summary>
        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            this.DragMove();
        }
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal window and makes ShowDialog return true.
            this.Action = bool.TrueString;
            this.DialogResult = true;
        }
    }
}
