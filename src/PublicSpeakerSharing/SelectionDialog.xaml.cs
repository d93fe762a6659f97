/*
 * A selection dialog with two data grids. Whenever either grid's selection changes, the selected
 * row is scrolled into view. The button closes the dialog with DialogResult set to true, and
 * pressing the left mouse button anywhere on the window drags it.
 */
using RandomNameGeneratorLibrary;
using System.Windows;
using System.Windows.Input;
using ThinkGeo.UI.Wpf;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Interaction logic for SelectionDialog.xaml
    /// </summary>
    public sealed partial class SelectionDialog : Window
    {
        public SelectionDialog()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void PrimaryGrid_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // SelectedItem is null after the selection is cleared, and there is nothing to scroll
            // to then.
            if (PrimaryGrid.SelectedItem != null)
            {
                // Scrolling here makes a row that was selected from code, or outside the visible
                // area, appear on screen.
                PrimaryGrid.ScrollIntoView(PrimaryGrid.SelectedItem);
            }
        }

        private void SecondaryGrid_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (SecondaryGrid.SelectedItem != null)
            {
                SecondaryGrid.ScrollIntoView(SecondaryGrid.SelectedItem);
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            DragMove();
        }
    }
}
