/*
 * Declares data shapes that Newtonsoft.Json reads and writes: an empty sealed subtype of the
 * language model, and a flat configuration record derived from the connection Config type. Every
 * configuration property has a JsonProperty attribute, so its JSON key is a short letter code and
 * not the C# name. The classes hold no logic, so any loading, saving or checking of these values
 * happens in the code that uses them.
 */
using System;
using System.Collections.Generic;
using MicroMvvm;
using Newtonsoft.Json;
using NWS_Desktop.UI_Objects;

/// <summary>
/// Language record that is synchronised by timestamp and soft-deleted instead of removed. The
/// record with its JSON names stands in full in NWS_Desktop.Models.Language.
/// </summary>
public sealed class LanguageInfo : NWS_Desktop.Models.Language {
}

/// <summary>
/// Each property is a plain auto-property with no initialiser. After deserialisation, a key absent
/// from the JSON leaves strings and lists null and the int at 0. Members declared by the base
/// Config are serialised in the same JSON object alongside these keys.
/// </summary>
public class AppConfigurationData : NWS_Desktop.DataConnection.Config
{
    /// <summary>
    /// Stored or exchanged JSON depends on the key, not the property name. Renaming a property is
    /// harmless, but changing a key stops existing data from mapping to it. Each key is used once
    /// in this class. A new key must also differ from any key in the base Config, because
    /// Newtonsoft rejects two members with one JSON name in a type.
    /// </summary>
    [JsonProperty(PropertyName = "a")]
    public string Option01 { get; set; }

    [JsonProperty(PropertyName = "b")]
    public string Option02 { get; set; }

    [JsonProperty(PropertyName = "c")]
    public string Option03 { get; set; }

    [JsonProperty(PropertyName = "d")]
    public string Option04 { get; set; }

    [JsonProperty(PropertyName = "e")]
    public string Option05 { get; set; }

    [JsonProperty(PropertyName = "f")]
    public string Option06 { get; set; }

    [JsonProperty(PropertyName = "g")]
    public string Option07 { get; set; }

    /// <summary>
    /// Keys are not in alphabetical order: bl here, and bn, bm and bk further down, sit among the
    /// other runs, so scan the whole class before choosing a free key.
    /// </summary>
    [JsonProperty(PropertyName = "bl")]
    public string Option08 { get; set; }

    [JsonProperty(PropertyName = "h")]
    public string Option09 { get; set; }

    [JsonProperty(PropertyName = "i")]
    public string Option10 { get; set; }

    [JsonProperty(PropertyName = "j")]
    public string Option11 { get; set; }

    [JsonProperty(PropertyName = "k")]
    public string Option12 { get; set; }

    [JsonProperty(PropertyName = "bn")]
    public string Option13 { get; set; }

    [JsonProperty(PropertyName = "l")]
    public string Option14 { get; set; }

    [JsonProperty(PropertyName = "m")]
    public string Option15 { get; set; }

    [JsonProperty(PropertyName = "n")]
    public string Option16 { get; set; }

    [JsonProperty(PropertyName = "o")]
    public string Option17 { get; set; }

    [JsonProperty(PropertyName = "p")]
    public string Option18 { get; set; }

    [JsonProperty(PropertyName = "q")]
    public string Option19 { get; set; }

    [JsonProperty(PropertyName = "r")]
    public string Option20 { get; set; }

    [JsonProperty(PropertyName = "s")]
    public string Option21 { get; set; }

    [JsonProperty(PropertyName = "t")]
    public string Option22 { get; set; }

    [JsonProperty(PropertyName = "u")]
    public string Option23 { get; set; }

    [JsonProperty(PropertyName = "v")]
    public string Option24 { get; set; }

    [JsonProperty(PropertyName = "w")]
    public string Option25 { get; set; }

    /// <summary>
    /// This is the only non-string scalar. Newtonsoft converts a JSON number into it and leaves it
    /// at 0 when the key is missing.
    /// </summary>
    [JsonProperty(PropertyName = "x")]
    public int Option26 { get; set; }

    /// <summary>
    /// The key after x is z, and this class uses no y key.
    /// </summary>
    [JsonProperty(PropertyName = "z")]
    public string Option27 { get; set; }

    [JsonProperty(PropertyName = "aa")]
    public string Option28 { get; set; }

    /// <summary>
    /// ServerEndpoint lists are written as JSON arrays of nested objects. An absent key gives null
    /// rather than an empty list, so check for null before iterating.
    /// </summary>
    [JsonProperty(PropertyName = "ab")]
    public List<ServerEndpoint> Option29 { get; set; }

    [JsonProperty(PropertyName = "bm")]
    public List<ServerEndpoint> Option30 { get; set; }

    [JsonProperty(PropertyName = "ac")]
    public string Option31 { get; set; }

    [JsonProperty(PropertyName = "ad")]
    public string Option32 { get; set; }

    [JsonProperty(PropertyName = "ae")]
    public string Option33 { get; set; }

    [JsonProperty(PropertyName = "af")]
    public string Option34 { get; set; }

    [JsonProperty(PropertyName = "ag")]
    public string Option35 { get; set; }

    [JsonProperty(PropertyName = "ah")]
    public string Option36 { get; set; }

    [JsonProperty(PropertyName = "ai")]
    public string Option37 { get; set; }

    [JsonProperty(PropertyName = "aj")]
    public string Option38 { get; set; }

    [JsonProperty(PropertyName = "ak")]
    public string Option39 { get; set; }

    [JsonProperty(PropertyName = "al")]
    public string Option40 { get; set; }

    [JsonProperty(PropertyName = "am")]
    public string Option41 { get; set; }

    [JsonProperty(PropertyName = "an")]
    public string Option42 { get; set; }

    [JsonProperty(PropertyName = "ao")]
    public string Option43 { get; set; }

    [JsonProperty(PropertyName = "ap")]
    public string Option44 { get; set; }

    [JsonProperty(PropertyName = "aq")]
    public string Option45 { get; set; }

    [JsonProperty(PropertyName = "ar")]
    public string Option46 { get; set; }

    [JsonProperty(PropertyName = "as")]
    public string Option47 { get; set; }

    [JsonProperty(PropertyName = "at")]
    public string Option48 { get; set; }

    [JsonProperty(PropertyName = "au")]
    public string Option49 { get; set; }

    [JsonProperty(PropertyName = "av")]
    public string Option50 { get; set; }

    [JsonProperty(PropertyName = "aw")]
    public string Option51 { get; set; }

    [JsonProperty(PropertyName = "ax")]
    public string Option52 { get; set; }

    [JsonProperty(PropertyName = "ay")]
    public string Option53 { get; set; }

    [JsonProperty(PropertyName = "az")]
    public List<string> Option54 { get; set; }

    [JsonProperty(PropertyName = "ba")]
    public string Option55 { get; set; }

    [JsonProperty(PropertyName = "bb")]
    public string Option56 { get; set; }

    [JsonProperty(PropertyName = "bc")]
    public List<string> Option57 { get; set; }

    [JsonProperty(PropertyName = "bk")]
    public string Option58 { get; set; }

    [JsonProperty(PropertyName = "bd")]
    public List<ServerEnvironment> Option59 { get; set; }

    [JsonProperty(PropertyName = "be")]
    public string Option60 { get; set; }

    [JsonProperty(PropertyName = "bf")]
    public List<string> Option61 { get; set; }
}
