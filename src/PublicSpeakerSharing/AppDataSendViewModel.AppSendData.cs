using NWS_Desktop.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI_Objects = NWS_Desktop.UI_Objects;

namespace PublicSpeakerSharing
{
    internal sealed partial class AppDataSendViewModel
    {
        /// <summary>
        /// Sends the rows of the send summary of these kinds through this screen's senders, in its
        /// order, stopping at the first failure. The uploads the other version's send screen calls
        /// (AppConnector.AppSendData.cs) hand on to it. A kind with no row left in the summary has
        /// nothing waiting and is not sent.
        /// </summary>
        internal static async Task<bool> SendRowTypes(CongregationDataViewModel congregationData, List<UI_Objects.Enums.DataTypes> rowTypes)
        {
            var rows = congregationData.AppDataToSendSummary
                .Where(a => rowTypes.Contains(a.Type))
                .Select(a => new AppDataToSend { Type = a.Type, Count = a.Count, IsSelected = true })
                .ToList();
            if (rows.Count == 0) return true;

            var sender = new AppDataSendViewModel(congregationData);
            return await sender.SendData(rows) && await sender.SendPersonData(rows) && await sender.SendTerritoryData(rows) && await sender.SendTerritoryAssignments(rows);
        }
    }
}
