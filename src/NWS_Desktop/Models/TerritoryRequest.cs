/*
 * Carries one territory request, made up of a person ID, a date and free-text notes, serialized to
 * JSON under the short keys a, b and c, with AppImportID kept out of JSON. Unlike the other models
 * it has no change notification or deletion state, and its Notes and AppImportID start null rather
 * than empty.
 */
using System;

namespace NWS_Desktop.Models
{
    public class TerritoryRequest
    {
        private int personID = 0;
        private DateTime date = DateTime.MinValue;
        private string notes;
        string appImportId;

        public TerritoryRequest() { }

        [Newtonsoft.Json.JsonProperty(PropertyName = "a")]
        public int PersonID { get => personID; set => personID = value; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "b")]
        [Newtonsoft.Json.JsonConverter(typeof(DateOnlyJsonConverter2))]
        public DateTime Date { get => date; set => date = value; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "c")]
        public string Notes { get => notes; set => notes = value; }

        [Newtonsoft.Json.JsonIgnore]
        public string AppImportID { get => appImportId; set => appImportId = value; }
    }
}
