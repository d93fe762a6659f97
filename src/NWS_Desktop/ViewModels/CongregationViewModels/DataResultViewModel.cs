namespace NWS_Desktop.ViewModels.CongregationViewModels
{
    /// <summary>
    /// The log of a finished import, for the window that shows it (it reads ImportLog).
    /// </summary>
    public class DataResultViewModel
    {
        public DataResultViewModel(string importLog)
        {
            ImportLog = importLog;
        }

        public string ImportLog { get; }
    }
}
