using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace PublicSpeakerSharing
{
    /// <summary>
    /// Shown when a territory or maintenance import has finished: the import log of the view model
    /// it is given as DataContext, read-only.
    /// </summary>
    public class file_import_popup_window : Window
    {
        public file_import_popup_window()
        {
            Width = 600;
            Height = 400;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var log = new TextBox { IsReadOnly = true, TextWrapping = TextWrapping.Wrap, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            log.SetBinding(TextBox.TextProperty, new Binding("ImportLog") { Mode = BindingMode.OneWay });
            Content = log;
        }
    }
}
