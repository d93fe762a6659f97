/*
 * One shared-data log entry holding the kind of data shared, a header, text, and a Date serialized
 * through DateOnlyJsonConverter.
 */
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.UI_Objects.Enums;
using System;

namespace NWS_Desktop.Models
{
    public class SharingLog
    {
        public SharedDataTypes SharedDataType { get; set; }
        public string SharingLogHeader { get; set; }
        public string SharingLogText { get; set; }

        [JsonConverter(typeof(DateOnlyJsonConverter))]
        public DateTime Date { get; set; }
    }
}
