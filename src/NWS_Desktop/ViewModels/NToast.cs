using System.Windows;

namespace NToast
{
    /// <summary>
    /// Short notices of the import/export screen, shown as the program's message box.
    /// </summary>
    public static class NToast
    {
        public static ToastMessage Warning(string title, string text) => new ToastMessage(title, text, MessageBoxImage.Warning);
    }

    public sealed class ToastMessage
    {
        private readonly string title;
        private readonly string text;
        private readonly MessageBoxImage image;

        public ToastMessage(string title, string text, MessageBoxImage image)
        {
            this.title = title;
            this.text = text;
            this.image = image;
        }

        /// <summary>Shows the notice; the number is the seconds a toast would stay, which a message box does not need.</summary>
        public void Show(int seconds)
        {
            Application.Current.Dispatcher.Invoke(() => MessageBox.Show(text, title, MessageBoxButton.OK, image));
        }
    }
}
