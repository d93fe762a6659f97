namespace NWS_Desktop.DataConnection
{
    #region Using Directives

    using System.Windows;
    using Flurl.Http;
    using Newtonsoft.Json;
    using NWS_Desktop.Models;
    using System.Net.Http;
    using Google.Cloud.Firestore;
    using Google.Cloud.Firestore.V1;
    using System.Net.NetworkInformation;
    using Ionic.Zip;
    using NWS_Desktop.UI_Objects;
    using System.Windows.Controls;
    using MicroMvvm;
    using System.ComponentModel.Design.Serialization;
    #endregion Using Directives
    public partial class SharingConnector : ObservableObject
    {
        #region Constructor

        #endregion Constructor
    }
}
