/*
 * Declares a territories-overdue printer that holds no state and does no work; its constructor
 * takes no arguments and has an empty body.
 */
using NWS_Desktop.Helpers;
using NWS_Desktop.Models;
using NWS_Desktop.UI_Objects;
using NWS_Desktop.UI_Objects.Enums;
using NWS_Desktop.Views.OtherViews;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using System.Windows;

namespace NWS_Desktop.ReportPrinters.TerritoryPrinters
{
    internal class TerritoriesOverduePrinter
    {
        public TerritoriesOverduePrinter()
        {
        }
    }
}
