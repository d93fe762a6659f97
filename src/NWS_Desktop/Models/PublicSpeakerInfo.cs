using System.Collections.Generic;

namespace NWS_Desktop.Models
{
    /// <summary>
    /// The neighbour congregations and the own speakers the public speakers exports write.
    /// </summary>
    public class PublicSpeakerInfo
    {
        public List<PublicSpeakerCongregation> OutspeakerCongregations { get; set; } = new();
        public List<Person> SpeakersInCongregation { get; set; } = new();
    }
}
