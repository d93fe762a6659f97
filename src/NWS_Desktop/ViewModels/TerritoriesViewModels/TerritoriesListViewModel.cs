/*
 * Gives the territories list screen a view model that keeps the data object passed to its
 * constructor and exposes no bindable properties or commands.
 */
using MicroMvvm;
using NWS_Desktop.DataConnection;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.ViewModels.CongregationViewModels;
using NWS_Desktop.Views.OtherViews;
using System.Windows.Forms;
using Microsoft.WindowsAPICodePack.Dialogs;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.Helpers;
using NWS_Desktop.Properties;
using Syncfusion.XlsIO;
using DocumentFormat.OpenXml.Drawing;
using Syncfusion.Windows.PdfConverter;
using Syncfusion.Pdf.Graphics;
using ThinkGeo.Core;

namespace NWS_Desktop.ViewModels.TerritoriesViewModels
{
    public class TerritoriesListViewModel : ObservableObject
    {
        /// <summary>
        /// Assigned once in the constructor and read-only after that.
        /// </summary>
        readonly NWSDataObject _nwsDataObject;

        public TerritoriesListViewModel(NWSDataObject nwsDataObject)
        {
            _nwsDataObject = nwsDataObject;
        }
    }
}
