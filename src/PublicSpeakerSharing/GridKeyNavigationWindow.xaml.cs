/*
 * Code-behind for a draggable window in which pressing Return moves keyboard focus to the next
 * control instead of acting on the focused one.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    public sealed partial class GridKeyNavigationWindow
    {
        public GridKeyNavigationWindow()
        {
            InitializeComponent();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (true)
            {
                // DragMove requires the left button to be down, which this override guarantees.
                DragMove();
            }
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (e.OriginalSource is UIElement element)
                {
                    // Marking the key as handled stops the Return press from reaching later
                    // handlers in the route. Focus then moves to the next element in tab order,
                    // starting from the element that received the key.
                    e.Handled = true;
                    element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
            }
        }
    }
}
