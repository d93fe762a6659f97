/*
 * Holds one record for Json.NET, mapping short JSON keys such as "n" and "aF" to readable property
 * names.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;

public sealed class SyncRecord2
{
    [JsonProperty(PropertyName = "ID")]
    public int ID { get; set; }

    [JsonProperty(PropertyName = "n")]
    public string Name { get; set; }

    /// <summary>
    /// The empty-string default matters only when the serializer's DefaultValueHandling option uses
    /// it, for example to leave empty values out when writing.
    /// </summary>
    [DefaultValue("")]
    [JsonProperty(PropertyName = "a")]
    public string Address { get; set; }

    [DefaultValue("")]
    [JsonProperty(PropertyName = "l")]
    public string Location { get; set; }

    [JsonProperty(PropertyName = "aF")]
    public string Summary { get; set; }

    [JsonProperty(PropertyName = "aT")]
    public string Description { get; set; }

    [DefaultValue("")]
    [JsonProperty(PropertyName = "no")]
    public string Notes { get; set; }

    /// <summary>
    /// Has no initializer, so it stays null unless the JSON has a "d" key.
    /// </summary>
    [JsonProperty(PropertyName = "d")]
    public List<string> Items { get; set; }
}
