using PublicSpeakerSharing;
using System.Threading.Tasks;
using System.Windows;

namespace NWS_Desktop.ViewModels
{
    /// <summary>
    /// The dialogs the import/export screen opens, shown through the program's own windows.
    /// </summary>
    public static class ProgramDialogs
    {
        public static Task<BackgroundWindow> ShowBackgroundDialog(string text)
        {
            return Task.FromResult(Application.Current.Dispatcher.Invoke(() =>
            {
                BackgroundWindow window = new BackgroundWindow(text);
                window.Show();
                return window;
            }));
        }

        public static Task ShowInformation(string message, object dataContext, ControlInfoData info)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // The log text, when given, follows the message.
                string detail = string.IsNullOrEmpty(info?.Text) ? message : message + System.Environment.NewLine + info.Text;
                new TwoLineMessageWindow(info?.Title ?? string.Empty, detail) { Owner = Application.Current.MainWindow, DataContext = dataContext, WindowStartupLocation = info?.StartupLocation ?? WindowStartupLocation.CenterOwner }.ShowDialog();
            });
            return Task.CompletedTask;
        }
    }
}
