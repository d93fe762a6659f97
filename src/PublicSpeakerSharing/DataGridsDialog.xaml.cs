/*
 * Code-behind for a borderless dialog with four data grids. Each grid's selection handler scrolls
 * its newly selected row into view. The close button ends the dialog with a true result, and
 * pressing the left mouse button anywhere on the window drags it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Interaction logic for DataGridsDialog.xaml
    /// </summary>
    public sealed partial class DataGridsDialog : Window
    {
        public DataGridsDialog()
        {
            InitializeComponent();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and makes that call
            // return true; WPF throws if the window was shown with Show instead.
            DialogResult = true;
        }

        private void FirstGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null when the selection is cleared, and ScrollIntoView rejects a
            // null item, so the check guards each of the four handlers.
            if (FirstGrid.SelectedItem != null)
            {
                FirstGrid.ScrollIntoView(FirstGrid.SelectedItem);
            }
        }

        private void SecondGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SecondGrid.SelectedItem != null)
            {
                SecondGrid.ScrollIntoView(SecondGrid.SelectedItem);
            }
        }

        private void ThirdGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ThirdGrid.SelectedItem != null)
            {
                ThirdGrid.ScrollIntoView(ThirdGrid.SelectedItem);
            }
        }

        private void FourthGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (FourthGrid.SelectedItem != null)
            {
                FourthGrid.ScrollIntoView(FourthGrid.SelectedItem);
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // DragMove throws unless the left button is down, which holds here because it runs
            // inside the left-button-down handler; it returns once the button is released.
            DragMove();
        }
    }
}
