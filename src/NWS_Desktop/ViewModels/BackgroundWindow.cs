using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace NWS_Desktop.ViewModels
{
    /// <summary>
    /// Small window without buttons that stays open over the main window while work runs.
    /// </summary>
    public sealed class BackgroundWindow : Window
    {
        public BackgroundWindow(string text)
        {
            Content = new TextBlock { Text = text, Margin = new Thickness(20) };
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            Owner = Application.Current.MainWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        public Task CloseAsync()
        {
            Dispatcher.Invoke(Close);
            return Task.CompletedTask;
        }
    }
}

namespace NWS_Desktop.ViewModels.CongregationViewModels
{
    public partial class ImportExportViewModel
    {
        /// <summary>The busy window that ProgramDialogs.ShowBackgroundDialog opened, closed when the work ends.</summary>
        private BackgroundWindow BackgroundWindow;
    }
}
