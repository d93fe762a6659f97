/*
 * A compact JSON form of a public witnessing location that uses short keys.
 * PublicWitnessingSchedule fills it, writing availability and disabled days as yyyy-MM-dd strings.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;

namespace NWS_Desktop.Models
{
    public class PublicWitnessingLocationApp
    {
        [JsonProperty(PropertyName = "ID")]
        public int ID { get; set; }

        [JsonProperty(PropertyName = "n")]
        public string Name { get; set; }

        /// <summary>
        /// DefaultValue("") tells Newtonsoft that an empty string is the default. That matters only
        /// when the serializer's default-value handling is set to ignore or populate.
        /// </summary>
        [DefaultValue("")]
        [JsonProperty(PropertyName = "a")]
        public string Location { get; set; }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "l")]
        public string LocationLink { get; set; }

        [JsonProperty(PropertyName = "aF")]
        public string AvailableFrom { get; set; }

        [JsonProperty(PropertyName = "aT")]
        public string AvailableTo { get; set; }

        [DefaultValue("")]
        [JsonProperty(PropertyName = "no")]
        public string Notes { get; set; }

        [JsonProperty(PropertyName = "d")]
        public List<string> DisabledDates { get; set; }
    }
}
