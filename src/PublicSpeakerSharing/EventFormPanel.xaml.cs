#pragma warning disable 1591

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Interaction logic for EventFormPanel.xaml
    /// </summary>
    public partial class EventFormPanel : UserControl
    {
        public EventFormPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Enter is marked handled and moves focus to the next element. Moving focus away from a
        /// text box is what makes its binding push the typed value.
        /// </summary>
        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            if (!(e.OriginalSource is UIElement el)) return;

            //When the ENTER key is pressed inside any text box then trigger binding and move focus to the next element.
            if (e.Key == Key.Enter)
            {
                e.Handled = true;
                el.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }
    }
}
#pragma warning restore 1591
