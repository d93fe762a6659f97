using MicroMvvm;
using Newtonsoft.Json.Linq;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using static NWS_Desktop.Helpers.DiagnosticLogHelper;

/// <summary>  
/// Providing property change notifications by inheriting from the ObservableObject class from the MicroMvvm namespace.  
/// </summary>
public sealed partial class CongregationDataViewModel : ObservableObject
{
    /// <summary>  
    /// Configures the app connector and the list of app servers.  
    /// </summary>  
    /// <returns>A tuple: if the method was successful and an exception error message if not</returns>  
    public (bool Success, string ErrorMessage) Initialize()
    {
        // Any exception during setup, including a missing server ID below, is caught here and
        // reported as (false, message) rather than thrown to the caller.
        try
        {
            AppConnector = new AppConnector(this);

            AppServers = Config.Option59.ToList();
            // Centralized assignment of non-database values to the Server-Selection list  
            AppServers.Where(a => a.ID == 1).FirstOrDefault().DisplayName = ProgramUI.NorthAmerica;
            // FirstOrDefault returns null when an ID is absent, so each of IDs 1 to 5 must exist
            // in Config.Option59 or this throws and Initialize fails.
            AppServers.Where(a => a.ID == 2).FirstOrDefault().DisplayName = ProgramUI.SouthAmerica;
            AppServers.Where(a => a.ID == 3).FirstOrDefault().DisplayName = ProgramUI.Europe;
            AppServers.Where(a => a.ID == 4).FirstOrDefault().DisplayName = ProgramUI.AsiaPacific;
            AppServers.Where(a => a.ID == 5).FirstOrDefault().DisplayName = ProgramUI.Africa;

            // Raised after all display names are set so bound views read the completed list once.
            RaisePropertyChanged(nameof(AppServers));

            return (true, string.Empty);
        }
        catch (Exception ex)
        {
            Write(LogEventKind.Failed, $"'{nameof(CongregationDataViewModel)}' | {nameof(CongregationDataViewModel.Initialize)}", () => { return new FailureResult2<JObject>(CaptureFailure(ex)); }, true);
            return (false, "The application could not be initialized or was not initialized in its entirety." + ex?.ToString());
        }
    }

    /// <summary>
    /// Each part is hashed before concatenation and the whole is hashed again; changing the ID or
    /// the PIN changes the key.
    /// </summary>
    public string AppCongregationDataKey { get { return EncryptionHelper.Sha256Hex(EncryptionHelper.Sha256Hex(Congregation.ID) + EncryptionHelper.Sha256Hex(Settings.CongregationPIN)); } }
    /// <summary>
    /// Extends the congregation key input with the hashed branch name, so each branch gets its own
    /// key.
    /// </summary>
    public string BuildDataKey(string dataBranch) { return EncryptionHelper.Sha256Hex(EncryptionHelper.Sha256Hex(Congregation.ID) + EncryptionHelper.Sha256Hex(Settings.CongregationPIN) + EncryptionHelper.Sha256Hex(dataBranch)); }
}
