namespace NWS_Desktop.ViewModels
{
    /// <summary>
    /// The program's current state as the import/export screen reaches it: CurrentUser is the data
    /// object (CongregationDataViewModel) that the main view model creates.
    /// </summary>
    public sealed class CurrentAppViewModel
    {
        public static CurrentAppViewModel Instance { get; } = new CurrentAppViewModel();

        public CongregationDataViewModel CurrentUser { get; set; }
    }
}
