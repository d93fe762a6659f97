using System.Windows;
using PublicSpeakerSharing;

namespace NWS_Desktop.Helpers
{
    /// <summary>
    /// Shows the error of a failed step with the program status and the step's name as its title.
    /// </summary>
    internal static class Skeleton
    {
        public static void ShowError(UI_Objects.Enums.ProgramStatusTypes status, string step, string error)
        {
            new TwoLineMessageWindow(status + ": " + step, error) { Owner = Application.Current.MainWindow }.ShowDialog();
        }
    }
}
