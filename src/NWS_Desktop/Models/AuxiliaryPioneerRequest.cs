/*
 * Holds one auxiliary pioneer request in a plain JSON-mapped form, with single-letter keys and no
 * change notifications. The request date and each requested month go through
 * DateOnlyJsonConverter2. MonthsRequested starts as an empty list, so callers can add to it
 * without a null check.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace NWS_Desktop.Models
{
    public class AuxiliaryPioneerRequest
    {
        private DateTime date;
        private int personID;
        private List<DateTime> monthsRequested = new List<DateTime>();
        private bool continuous;
        private string signature = string.Empty;
        private string appImportID;

        public AuxiliaryPioneerRequest() { }

        [JsonProperty(PropertyName = "a"), JsonConverter(typeof(DateOnlyJsonConverter2))]
        public DateTime Date { get => date; set => date = value; }
        [JsonProperty(PropertyName = "b")]
        public int PersonID { get => personID; set => personID = value; }
        /// <summary>
        /// ItemConverterType applies DateOnlyJsonConverter2 to each DateTime in the list, not to
        /// the list as a whole.
        /// </summary>
        [JsonProperty(PropertyName = "c", ItemConverterType = typeof(DateOnlyJsonConverter2))]
        public List<DateTime> MonthsRequested { get => monthsRequested; set => monthsRequested = value; }
        [JsonProperty(PropertyName = "d")]
        public bool Continuous { get => continuous; set => continuous = value; }
        [JsonProperty(PropertyName = "e")]
        public string Signature { get => signature; set => signature = value; }
        /// <summary>
        /// Not serialized; the id travels with the object only while the program is running.
        /// </summary>
        [JsonIgnore]
        public string AppImportID { get => appImportID; set => appImportID = value; }
    }
}
