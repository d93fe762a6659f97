/*
 * Holds one assignment as a JSON record, mapping each property to a short key through Newtonsoft
 * attributes. ModifiedDate is never serialized, and Date starts at DateTime.MinValue until it is
 * set.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;

public sealed class AssignmentRecord
{
    [JsonProperty(PropertyName = "d")]
    public DateTime Date { get; set; } = DateTime.MinValue;

    /// <summary>
    /// Kept only in memory: JsonIgnore means it is neither written nor read, so after
    /// deserialization it stays at MinValue.
    /// </summary>
    [JsonIgnore]
    public DateTime ModifiedDate { get; set; } = DateTime.MinValue;

    /// <summary>
    /// DefaultValue("") assigns nothing, so these strings start null. The attribute only affects
    /// Newtonsoft when the serializer's DefaultValueHandling setting uses it.
    /// </summary>
    [DefaultValue("")]
    [JsonProperty(PropertyName = "fsg")]
    public string FieldServiceGroups { get; set; }

    [DefaultValue("")]
    [JsonProperty(PropertyName = "l")]
    public string Language { get; set; }

    [DefaultValue("")]
    [JsonProperty(PropertyName = "lL")]
    public string LanguageCode { get; set; }

    [DefaultValue("")]
    [JsonProperty(PropertyName = "cN")]
    public string ConductorName { get; set; }

    [DefaultValue("")]
    [JsonProperty(PropertyName = "cID")]
    public string ConductorPersonID { get; set; }

    [DefaultValue("")]
    [JsonProperty(PropertyName = "t1ID")]
    public string Territory1ID { get; set; }

    [DefaultValue("")]
    [JsonProperty(PropertyName = "t2ID")]
    public string Territory2ID { get; set; }

    [DefaultValue("")]
    [JsonProperty(PropertyName = "t3ID")]
    public string Territory3ID { get; set; }

    [DefaultValue("")]
    [JsonProperty(PropertyName = "cAN")]
    public string CustomAssignmentName { get; set; }

    [DefaultValue("")]
    [JsonProperty(PropertyName = "cAID")]
    public string CustomAssignmentPersonID { get; set; }

    [DefaultValue("")]
    [JsonProperty(PropertyName = "o")]
    public string Notes { get; set; }

    [DefaultValue("")]
    [JsonProperty(PropertyName = "li")]
    public string LinkId { get; set; }
}
