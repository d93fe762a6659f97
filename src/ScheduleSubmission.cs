/*
 * Holds one week's schedule as a flat Json.NET data object: each C# property is bound to a short
 * JSON key through JsonProperty, so the wire format uses the short keys and code uses the long
 * names. The people slots for the nine duties, the eight cleaning group slots and the four garden
 * care unit slots each appear twice, once as a display name and once as an ID, and the two sets
 * line up member for member. Every string starts as an empty string, so missing JSON keys leave ""
 * rather than null.
 */
using Newtonsoft.Json;
using System.ComponentModel;

internal sealed class ScheduleSubmission
{
    /// <summary>
    /// Week and Term carry no DefaultValue attribute, so their default is null rather than "".
    /// Under a serializer set to DefaultValueHandling.Ignore an empty Week or Term is therefore
    /// still written out.
    /// </summary>
    [JsonProperty(PropertyName = "wd")] public string Week { get; set; } = string.Empty;
    [JsonProperty(PropertyName = "t")] public string Term { get; set; } = string.Empty;

    /// <summary>
    /// DefaultValue("") only has an effect when the serializer's DefaultValueHandling is changed
    /// from the Json.NET default of Include. With Ignore, any property still equal to "" is left
    /// out of the output. With Populate, a missing key is filled with "" on reading.
    /// </summary>
    [DefaultValue("")]
    [JsonProperty(PropertyName = "lGID")]
    public string LocalGroupKey { get; set; } = string.Empty;

    /// <summary>
    /// Each duty slot's name has a matching ID property further down with the same key plus "ID" in
    /// place of "N" (d1P1N pairs with d1P2ID's sibling d1P1ID). Code that fills one should fill the
    /// other.
    /// </summary>
    [DefaultValue("")]
    [JsonProperty(PropertyName = "d1P1N")]
    public string Duty1P1Name { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "d1P2N")]
    public string Duty1P2Name { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "d2P1N")]
    public string Duty2P1Name { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "d2P2N")]
    public string Duty2P2Name { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "d3P1N")]
    public string Duty3P1Name { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "d3P2N")]
    public string Duty3P2Name { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "d4P1N")]
    public string Duty4P1Name { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "d4P2N")]
    public string Duty4P2Name { get; set; } = string.Empty;

    /// <summary>
    /// Duty 4 is the only duty with four people slots (P1 to P4). Every other duty from 1 to 9 has
    /// exactly two, giving twenty person slots in total.
    /// </summary>
    [DefaultValue("")]
    [JsonProperty(PropertyName = "d4P3N")]
    public string Duty4P3Name { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "d4P4N")]
    public string Duty4P4Name { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "d5P1N")]
    public string Duty5P1Name { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "d5P2N")]
    public string Duty5P2Name { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "d6P1N")]
    public string Duty6P1Name { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "d6P2N")]
    public string Duty6P2Name { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "d7P1N")]
    public string Duty7P1Name { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "d7P2N")]
    public string Duty7P2Name { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "d8P1N")]
    public string Duty8P1Name { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "d8P2N")]
    public string Duty8P2Name { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "d9P1N")]
    public string Duty9P1Name { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "d9P2N")]
    public string Duty9P2Name { get; set; } = string.Empty;

    /// <summary>
    /// Cleaning slots cover types 1 to 4 with two groups each. Garden care slots that follow cover
    /// types 1 and 2 with two units each. Their IDs are ints further down, not strings.
    /// </summary>
    [DefaultValue("")]
    [JsonProperty(PropertyName = "cT1G1N")]
    public string CleaningType1Group1Name { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "cT1G2N")]
    public string CleaningType1Group2Name { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "cT2G1N")]
    public string CleaningType2Group1Name { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "cT2G2N")]
    public string CleaningType2Group2Name { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "cT3G1N")]
    public string CleaningType3Group1Name { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "cT3G2N")]
    public string CleaningType3Group2Name { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "cT4G1N")]
    public string CleaningType4Group1Name { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "cT4G2N")]
    public string CleaningType4Group2Name { get; set; } = string.Empty;

    /// <summary>
    /// These four garden care names pair with the gCT…ID int properties at the end of the class, in
    /// the same type and unit order.
    /// </summary>
    [DefaultValue("")]
    [JsonProperty(PropertyName = "gCT1U1N")]
    public string GardenCareType1Unit1Name { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "gCT1U2N")]
    public string GardenCareType1Unit2Name { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "gCT2U1N")]
    public string GardenCareType2Unit1Name { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "gCT2U2N")]
    public string GardenCareType2Unit2Name { get; set; } = string.Empty;

    /// <summary>
    /// Duty IDs are strings, unlike the int IDs for cleaning and garden care, so any text value is
    /// accepted here. An unfilled slot reads back as "" when its key is absent. An explicit JSON
    /// null still overwrites the initializer with null unless the serializer ignores null values.
    /// </summary>
    [DefaultValue("")]
    [JsonProperty(PropertyName = "d1P1ID")]
    public string Duty1P1Id { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "d1P2ID")]
    public string Duty1P2Id { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "d2P1ID")]
    public string Duty2P1Id { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "d2P2ID")]
    public string Duty2P2Id { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "d3P1ID")]
    public string Duty3P1Id { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "d3P2ID")]
    public string Duty3P2Id { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "d4P1ID")]
    public string Duty4P1Id { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "d4P2ID")]
    public string Duty4P2Id { get; set; } = string.Empty;

    /// <summary>
    /// Duty 4's extra slots P3 and P4 have IDs here as well, keeping the four-slot shape matched
    /// between names and IDs.
    /// </summary>
    [DefaultValue("")]
    [JsonProperty(PropertyName = "d4P3ID")]
    public string Duty4P3Id { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "d4P4ID")]
    public string Duty4P4Id { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "d5P1ID")]
    public string Duty5P1Id { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "d5P2ID")]
    public string Duty5P2Id { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "d6P1ID")]
    public string Duty6P1Id { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "d6P2ID")]
    public string Duty6P2Id { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "d7P1ID")]
    public string Duty7P1Id { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "d7P2ID")]
    public string Duty7P2Id { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "d8P1ID")]
    public string Duty8P1Id { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "d8P2ID")]
    public string Duty8P2Id { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "d9P1ID")]
    public string Duty9P1Id { get; set; } = string.Empty;

    [DefaultValue("")]
    [JsonProperty(PropertyName = "d9P2ID")]
    public string Duty9P2Id { get; set; } = string.Empty;

    /// <summary>
    /// The cleaning and garden care IDs are plain ints with no attribute, so an absent key leaves
    /// 0. Under DefaultValueHandling.Ignore a value of 0 is omitted on writing, because 0 is the
    /// type's default. A JSON null for any of these cannot be stored in an int and makes Json.NET
    /// throw while reading.
    /// </summary>
    [JsonProperty(PropertyName = "cT1G1ID")]
    public int CleaningType1Group1Id { get; set; }

    [JsonProperty(PropertyName = "cT1G2ID")]
    public int CleaningType1Group2Id { get; set; }

    [JsonProperty(PropertyName = "cT2G1ID")]
    public int CleaningType2Group1Id { get; set; }

    [JsonProperty(PropertyName = "cT2G2ID")]
    public int CleaningType2Group2Id { get; set; }

    [JsonProperty(PropertyName = "cT3G1ID")]
    public int CleaningType3Group1Id { get; set; }

    [JsonProperty(PropertyName = "cT3G2ID")]
    public int CleaningType3Group2Id { get; set; }

    [JsonProperty(PropertyName = "cT4G1ID")]
    public int CleaningType4Group1Id { get; set; }

    [JsonProperty(PropertyName = "cT4G2ID")]
    public int CleaningType4Group2Id { get; set; }

    /// <summary>
    /// Garden care IDs follow the same type-then-unit order as the names: type 1 unit 1, type 1
    /// unit 2, type 2 unit 1, type 2 unit 2.
    /// </summary>
    [JsonProperty(PropertyName = "gCT1U1ID")]
    public int GardenCareType1Unit1Id { get; set; }

    [JsonProperty(PropertyName = "gCT1U2ID")]
    public int GardenCareType1Unit2Id { get; set; }

    [JsonProperty(PropertyName = "gCT2U1ID")]
    public int GardenCareType2Unit1Id { get; set; }

    [JsonProperty(PropertyName = "gCT2U2ID")]
    public int GardenCareType2Unit2Id { get; set; }
}
