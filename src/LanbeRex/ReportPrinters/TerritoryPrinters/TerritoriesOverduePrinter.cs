using LanbeRex.Helpers;
using LanbeRex.Models;
using LanbeRex.UI_Objects;
using LanbeRex.UI_Objects.Enums;
using LanbeRex.Views.OtherViews;
using Spire.Doc;
using Spire.Doc.Documents;
using Spire.Doc.Fields;
using System.Windows;

namespace LanbeRex.ReportPrinters.TerritoryPrinters
{
    /// <summary>
    /// No members yet; constructing it has no effect.
    /// </summary>
    internal class TerritoriesOverduePrinter
    {
        public TerritoriesOverduePrinter()
        {
        }
    }
}
