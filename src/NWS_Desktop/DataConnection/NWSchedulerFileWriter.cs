using NWS_Desktop.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace NWS_Desktop.DataConnection
{
    /// <summary>
    /// Writes neighbour congregations and this congregation's away speakers into the public
    /// speaker file NW Scheduler reads, through the program's file writer.
    /// </summary>
    public class NWSchedulerFileWriter
    {
        private readonly CongregationDataViewModel dataObject;

        public NWSchedulerFileWriter(CongregationDataViewModel dataObject)
        {
            this.dataObject = dataObject;
        }

        /// <summary>
        /// Asks where to save; a cancelled dialog writes nothing. With a selected congregation only
        /// that one is written with the speakers, otherwise every congregation of the list.
        /// </summary>
        public Task ExportPublicSpeakers(List<PublicSpeakerCongregation> congregations, List<Person> speakers, PublicSpeakerCongregation selectedCongregation)
        {
            string fileName = dataObject.GetFilePathToExportTo(dataObject.Congregation.Name, "nws");
            if (fileName.Length > 0)
            {
                new FileWriter(dataObject).ExportPublicSpeakers(selectedCongregation == null ? congregations : congregations.Where(a => a.ID == selectedCongregation.ID).ToList(), speakers, fileName);
            }
            return Task.CompletedTask;
        }
    }
}
