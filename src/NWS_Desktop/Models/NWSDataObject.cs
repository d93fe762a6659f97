using System;
using System.ComponentModel;
using System.Windows.Threading;
using System.Collections.Generic;
using MicroMvvm;
using NWS_Desktop.DataConnection;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Models;

public sealed partial class CongregationDataViewModel : ObservableObject

{
    public readonly FileReader FileReader;

    public bool IsLoadingCLMSchedules { get; set; }

    private bool _savingMapsToDelete;

    /// <summary>
    /// Two sharing connector types are held side by side; each keeps its own connection state, and
    /// InitialSharingConnectCompleted tracks only the first connect.
    /// </summary>
    private SharingConnector _sharingConnector;
    private SharingConnector1 _sharingConnector1;

    private AppDataToReceiveTypes _selectedAppDataToReceiveType;

    /// <summary>
    /// Plain auto-properties with no change notification; UI bound to these will not refresh when
    /// they are set in code.
    /// </summary>
    public bool PublishersSendToApp { get; set; }

    public bool PublicWitnessingScheduleSendToApp { get; set; }
}
