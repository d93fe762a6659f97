using System.Windows;

namespace NWS_Desktop.ViewModels
{
    /// <summary>
    /// The title, log text, place and size of an information dialog.
    /// </summary>
    public class ControlInfoData
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public WindowStartupLocation StartupLocation { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }
}
