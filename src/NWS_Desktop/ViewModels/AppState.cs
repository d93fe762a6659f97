using System.Windows;

namespace NWS_Desktop.ViewModels
{
    /// <summary>
    /// Busy state of the import/export screen, joined onto the data object's own progress display
    /// (LogoProgressShown, WaitingProgressPercent, ImportProgressText).
    /// </summary>
    public static class AppState
    {
        private static CongregationDataViewModel Data => CurrentAppViewModel.Instance.CurrentUser;

        public static bool IsBusy
        {
            get => Data?.LogoProgressShown == true;
            set { if (Data != null) { Data.LogoProgressShown = value; if (!value) Data.WaitingProgressPercent = 0d; } }
        }

        public static string IsBusyTextContent
        {
            get => Data?.ImportProgressText;
            set { if (Data != null) Data.ImportProgressText = value; }
        }

        public static double IsBusyProgress
        {
            get => Data?.WaitingProgressPercent ?? 0d;
            set { if (Data != null) Data.WaitingProgressPercent = value; }
        }

        public static Visibility IsBusyTakingTooLong { get; set; } = Visibility.Hidden;

        public static bool ShowBusyTooLong { get; set; }
    }
}
