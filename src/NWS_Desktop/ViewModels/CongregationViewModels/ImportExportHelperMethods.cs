using NWS_Desktop.DataConnection;
using NWS_Desktop.UI_Objects.Enums;

namespace NWS_Desktop.ViewModels.CongregationViewModels
{
    /// <summary>
    /// Imports of the import/export screen that work on the program's current data object.
    /// </summary>
    internal static class ImportExportHelperMethods
    {
        /// <summary>
        /// Imports persons and the meeting schedule from the CLM Explorer export in the folder into
        /// the current congregation, whose ID (congregationID) the caller has already set. Returns the
        /// import log.
        /// </summary>
        internal static string ImportCongregation(string folder, string congregationID)
        {
            CongregationDataViewModel currentUser = CurrentAppViewModel.Instance.CurrentUser;
            return DataImporterCLMExplorer.ImportFromCLMExplorer(currentUser, folder, DataImportMode.All, currentUser.Settings.ShortDateFormat);
        }
    }
}
