/*
 * Turns the collections held by a CongregationDataViewModel into JSON-shaped values, and holds the
 * field-name sets, labels and group tables used with them. GetDataTypesByGroup maps a numeric
 * group to DataTypes values, and GetDataByType returns the collection for one value.
 * SerializeNonNullItems and SerializeObjectOrEmpty feed items into SerializeToJObject. That method
 * either keeps only whitelisted properties or drops the ID fields and null values, and
 * SerializeToDictionary then unwraps the result into plain dictionaries, lists and raw values.
 * ApplyTerritoryVisibility edits a territory assignment's visibility lists in place, and
 * CreateLocalTalkAssignments builds new public talk assignments from confirmed speaker requests
 * without storing them. Every member is static, and the only shared state is the name sets and
 * type list built when the class loads.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NWS_Desktop.Helpers;
using NWS_Desktop.UI_Objects.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Models = NWS_Desktop.Models;
using UI_Objects = NWS_Desktop.UI_Objects;

/// <summary>
/// Stateless static helper; nothing needs to be created or initialised before calling its methods.
/// </summary>
internal sealed class DataExportHelper
{
    /// <summary>
    /// Property names resolved once through StringResolver when the class loads. Like every set
    /// below, it can be passed as the whitelist to SerializeToJObject, where each entry must match
    /// a public property name exactly, with the same case.
    /// </summary>
    public static readonly HashSet<string> PersonFieldNames = new HashSet<string>
    {
        StringResolver.GetString(-280931618),
        StringResolver.GetString(-280931805),
        StringResolver.GetString(-280931780),
        StringResolver.GetString(-280931817),
        StringResolver.GetString(-280931729),
        StringResolver.GetString(-280931761),
        StringResolver.GetString(-280928857),
        StringResolver.GetString(-280928889),
        StringResolver.GetString(-280928866),
        StringResolver.GetString(-280928775),
        StringResolver.GetString(-280928816),
        StringResolver.GetString(-280928973),
        StringResolver.GetString(-280929002),
        StringResolver.GetString(-280928916),
        StringResolver.GetString(-280928960),
        StringResolver.GetString(-280928931),
        StringResolver.GetString(-280929099),
        StringResolver.GetString(-280929129),
        StringResolver.GetString(-280929039),
        StringResolver.GetString(-280929069),
        StringResolver.GetString(-280929242),
    };

    /// <summary>
    /// Whitelist for assignment objects, resolved at class load in the same way as
    /// PersonFieldNames.
    /// </summary>
    public static readonly HashSet<string> AssignmentFieldNames = new HashSet<string>
    {
        StringResolver.GetString(-280929276),
        StringResolver.GetString(-280929255),
        StringResolver.GetString(-280929215),
        StringResolver.GetString(-280928339),
        StringResolver.GetString(-280928373),
        StringResolver.GetString(-280928320),
        StringResolver.GetString(-280928470),
        StringResolver.GetString(-280928485),
        StringResolver.GetString(-280928390),
        StringResolver.GetString(-280928603),
        StringResolver.GetString(-280928633),
        StringResolver.GetString(-280928524),
        StringResolver.GetString(-280928554),
        StringResolver.GetString(-280928716),
        StringResolver.GetString(-280928759),
        StringResolver.GetString(-280928672),
        StringResolver.GetString(-280928702),
        StringResolver.GetString(-280929916),
        StringResolver.GetString(-280929807),
        StringResolver.GetString(-280929995),
        StringResolver.GetString(-280929930),
        StringResolver.GetString(-280930131),
        StringResolver.GetString(-280930146),
        StringResolver.GetString(-280930265),
        StringResolver.GetString(-280930201),
        StringResolver.GetString(-280929362),
        StringResolver.GetString(-280929282),
        StringResolver.GetString(-280929480),
        StringResolver.GetString(-280929416),
        StringResolver.GetString(-280929627),
        StringResolver.GetString(-280929657),
        StringResolver.GetString(-280929562),
        StringResolver.GetString(-280929544),
        StringResolver.GetString(-280929747),
        StringResolver.GetString(-280929691),
        StringResolver.GetString(-280929724),
        StringResolver.GetString(-280934998),
    };

    /// <summary>
    /// Whitelist for congregation objects. As a HashSet it keeps one copy of each resolved name, so
    /// repeated strings collapse into one entry.
    /// </summary>
    public static readonly HashSet<string> CongregationFieldNames = new HashSet<string>
    {
        StringResolver.GetString(-280935012),
        StringResolver.GetString(-280934925),
        StringResolver.GetString(-280934960),
        StringResolver.GetString(-280935119),
        StringResolver.GetString(-280935148),
        StringResolver.GetString(-280935063),
        StringResolver.GetString(-280935092),
        StringResolver.GetString(-280935251),
        StringResolver.GetString(-280935235),
        StringResolver.GetString(-280935283),
        StringResolver.GetString(-280935267),
        StringResolver.GetString(-280935187),
        StringResolver.GetString(-280935171),
        StringResolver.GetString(-280935219),
        StringResolver.GetString(-280935203),
        StringResolver.GetString(-280935379),
        StringResolver.GetString(-280935363),
        StringResolver.GetString(-280935415),
        StringResolver.GetString(-280935323),
        StringResolver.GetString(-280935311),
        StringResolver.GetString(-280935347),
        StringResolver.GetString(-280934494),
        StringResolver.GetString(-280934525),
        StringResolver.GetString(-280934432),
        StringResolver.GetString(-280934463),
        StringResolver.GetString(-280934433),
    };

    /// <summary>
    /// Shares its first resolved key with EmergencyContactFieldNames, BasicInformationFieldNames,
    /// ContactInformationFieldNames and HospitalityFieldNames, and its second with the first entry
    /// of PersonFieldNames.
    /// </summary>
    public static readonly HashSet<string> AwayPeriodFieldNames = new HashSet<string>
    {
        StringResolver.GetString(-280908659),
        StringResolver.GetString(-280931618),
        StringResolver.GetString(-280934603),
        StringResolver.GetString(-280934598),
    };

    /// <summary>
    /// Starts with the same two keys as AwayPeriodFieldNames, followed by five entries of its own.
    /// </summary>
    public static readonly HashSet<string> EmergencyContactFieldNames = new HashSet<string>
    {
        StringResolver.GetString(-280908659),
        StringResolver.GetString(-280931618),
        StringResolver.GetString(-280934627),
        StringResolver.GetString(-280934548),
        StringResolver.GetString(-280934532),
        StringResolver.GetString(-280934592),
        StringResolver.GetString(-280934572),
    };

    /// <summary>
    /// The largest whitelist, with 69 entries. Its order in the source has no effect on output
    /// order, because SerializeToJObject enumerates the HashSet.
    /// </summary>
    public static readonly HashSet<string> TerritoryFieldNames = new HashSet<string>
    {
        StringResolver.GetString(-280934747),
        StringResolver.GetString(-280934779),
        StringResolver.GetString(-280934684),
        StringResolver.GetString(-280934715),
        StringResolver.GetString(-280934878),
        StringResolver.GetString(-280934850),
        StringResolver.GetString(-280934882),
        StringResolver.GetString(-280934800),
        StringResolver.GetString(-280934831),
        StringResolver.GetString(-280936010),
        StringResolver.GetString(-280936041),
        StringResolver.GetString(-280935961),
        StringResolver.GetString(-280935990),
        StringResolver.GetString(-280936132),
        StringResolver.GetString(-280936082),
        StringResolver.GetString(-280936099),
        StringResolver.GetString(-280936317),
        StringResolver.GetString(-280936204),
        StringResolver.GetString(-280936415),
        StringResolver.GetString(-280936425),
        StringResolver.GetString(-280936380),
        StringResolver.GetString(-280935512),
        StringResolver.GetString(-280935452),
        StringResolver.GetString(-280935467),
        StringResolver.GetString(-280935676),
        StringResolver.GetString(-280935574),
        StringResolver.GetString(-280935776),
        StringResolver.GetString(-280935789),
        StringResolver.GetString(-280935744),
        StringResolver.GetString(-280935884),
        StringResolver.GetString(-280935840),
        StringResolver.GetString(-280935855),
        StringResolver.GetString(-280932986),
        StringResolver.GetString(-280932886),
        StringResolver.GetString(-280933082),
        StringResolver.GetString(-280933097),
        StringResolver.GetString(-280933052),
        StringResolver.GetString(-280933208),
        StringResolver.GetString(-280933148),
        StringResolver.GetString(-280933163),
        StringResolver.GetString(-280933326),
        StringResolver.GetString(-280933280),
        StringResolver.GetString(-280933303),
        StringResolver.GetString(-280932417),
        StringResolver.GetString(-280932380),
        StringResolver.GetString(-280932406),
        StringResolver.GetString(-280932546),
        StringResolver.GetString(-280932511),
        StringResolver.GetString(-280932528),
        StringResolver.GetString(-280932732),
        StringResolver.GetString(-280932620),
        StringResolver.GetString(-280932645),
        StringResolver.GetString(-280932842),
        StringResolver.GetString(-280932794),
        StringResolver.GetString(-280933972),
        StringResolver.GetString(-280933999),
        StringResolver.GetString(-280933902),
        StringResolver.GetString(-280933928),
        StringResolver.GetString(-280934083),
        StringResolver.GetString(-280934128),
        StringResolver.GetString(-280934037),
        StringResolver.GetString(-280934060),
        StringResolver.GetString(-280934223),
        StringResolver.GetString(-280934254),
        StringResolver.GetString(-280934154),
        StringResolver.GetString(-280934198),
        StringResolver.GetString(-280934355),
        StringResolver.GetString(-280934396),
        StringResolver.GetString(-280934301),
    };

    /// <summary>
    /// Short whitelist of seven keys. Two of them also appear in the person-information sets:
    /// -280933401 is in BasicInformationFieldNames, and -280933504 and -280933488 are in
    /// ContactInformationFieldNames.
    /// </summary>
    public static readonly HashSet<string> ReportFieldNames = new HashSet<string>
    {
        StringResolver.GetString(-280934316),
        StringResolver.GetString(-280933458),
        StringResolver.GetString(-280933454),
        StringResolver.GetString(-280933504),
        StringResolver.GetString(-280933488),
        StringResolver.GetString(-280933401),
        StringResolver.GetString(-280933385),
    };

    /// <summary>
    /// Returned by GetFieldNames for PersonInfoCategory.BasicInformation.
    /// </summary>
    public static readonly HashSet<string> BasicInformationFieldNames = new HashSet<string>
    {
        StringResolver.GetString(-280908659),
        StringResolver.GetString(-280933434),
        StringResolver.GetString(-280933411),
        StringResolver.GetString(-280933585),
        StringResolver.GetString(-280933570),
        StringResolver.GetString(-280933616),
        StringResolver.GetString(-280933401),
        StringResolver.GetString(-280933529),
        StringResolver.GetString(-280933517),
        StringResolver.GetString(-280933568),
        StringResolver.GetString(-280933551),
        StringResolver.GetString(-280933722),
        StringResolver.GetString(-280933704),
        StringResolver.GetString(-280933744),
        StringResolver.GetString(-280933641),
        StringResolver.GetString(-280933667),
        StringResolver.GetString(-280933835),
        StringResolver.GetString(-280933881),
        StringResolver.GetString(-280933871),
        StringResolver.GetString(-280933789),
        StringResolver.GetString(-280933763),
        StringResolver.GetString(-280933809),
        StringResolver.GetString(-280933799),
        StringResolver.GetString(-280922709),
        StringResolver.GetString(-280922747),
    };

    /// <summary>
    /// Returned by GetFieldNames for PersonInfoCategory.ContactInformation. It shares its first two
    /// keys with BasicInformationFieldNames.
    /// </summary>
    public static readonly HashSet<string> ContactInformationFieldNames = new HashSet<string>
    {
        StringResolver.GetString(-280908659),
        StringResolver.GetString(-280933434),
        StringResolver.GetString(-280933504),
        StringResolver.GetString(-280922729),
        StringResolver.GetString(-280922652),
        StringResolver.GetString(-280922633),
        StringResolver.GetString(-280914849),
        StringResolver.GetString(-280922630),
        StringResolver.GetString(-280922678),
        StringResolver.GetString(-280922844),
        StringResolver.GetString(-280922828),
        StringResolver.GetString(-280922866),
        StringResolver.GetString(-280922862),
        StringResolver.GetString(-280922780),
        StringResolver.GetString(-280922768),
        StringResolver.GetString(-280922813),
        StringResolver.GetString(-280933488),
        StringResolver.GetString(-280922968),
    };

    /// <summary>
    /// Its second key resolves from the same ID that GetSectionTitle appends as a suffix.
    /// </summary>
    public static readonly HashSet<string> HospitalityFieldNames = new HashSet<string>
    {
        StringResolver.GetString(-280908659),
        StringResolver.GetString(-280920001),
        StringResolver.GetString(-280923001),
        StringResolver.GetString(-280922991),
        StringResolver.GetString(-280922901),
        StringResolver.GetString(-280922923),
        StringResolver.GetString(-280923092),
        StringResolver.GetString(-280923121),
        StringResolver.GetString(-280923112),
        StringResolver.GetString(-280923020),
        StringResolver.GetString(-280923071),
        StringResolver.GetString(-280923056),
    };

    /// <summary>
    /// All 37 DataTypes values handled here. The union of GetDataTypesByGroup groups 0 to 9 is
    /// exactly this set, and GetDataByType has a case for each of them.
    /// </summary>
    public static readonly List<UI_Objects.Enums.DataTypes> AllDataTypes = new List<UI_Objects.Enums.DataTypes>
    {
        UI_Objects.Enums.DataTypes.Congregation,
        UI_Objects.Enums.DataTypes.CongregationApp,
        UI_Objects.Enums.DataTypes.CongregationSchedule,
        UI_Objects.Enums.DataTypes.CongregationTerritory,
        UI_Objects.Enums.DataTypes.CongregationAnnouncement,
        UI_Objects.Enums.DataTypes.CongregationDocument,
        UI_Objects.Enums.DataTypes.CongregationEvent,
        UI_Objects.Enums.DataTypes.COVisitActivity,
        UI_Objects.Enums.DataTypes.FieldServiceGroup,
        UI_Objects.Enums.DataTypes.OtherGroup,
        UI_Objects.Enums.DataTypes.Family,
        UI_Objects.Enums.DataTypes.Person,
        UI_Objects.Enums.DataTypes.AwayPeriod,
        UI_Objects.Enums.DataTypes.EmergencyContact,
        UI_Objects.Enums.DataTypes.PublisherReport,
        UI_Objects.Enums.DataTypes.CLMAssignment,
        UI_Objects.Enums.DataTypes.CLMSchedule,
        UI_Objects.Enums.DataTypes.LocalNeed,
        UI_Objects.Enums.DataTypes.PublicSpeakerCongregation,
        UI_Objects.Enums.DataTypes.PublicSpeaker,
        UI_Objects.Enums.DataTypes.WeekendMeetingSchedule,
        UI_Objects.Enums.DataTypes.AssignmentWeekend,
        UI_Objects.Enums.DataTypes.AssignmentFieldService,
        UI_Objects.Enums.DataTypes.FieldServiceMeeting,
        UI_Objects.Enums.DataTypes.FieldServiceLocation,
        UI_Objects.Enums.DataTypes.PublicWitnessingLocation,
        UI_Objects.Enums.DataTypes.PublicWitnessingReservation,
        UI_Objects.Enums.DataTypes.Schedule,
        UI_Objects.Enums.DataTypes.Role,
        UI_Objects.Enums.DataTypes.Duty,
        UI_Objects.Enums.DataTypes.MaintenanceTask,
        UI_Objects.Enums.DataTypes.Territory,
        UI_Objects.Enums.DataTypes.TerritoryAssignment,
        UI_Objects.Enums.DataTypes.TerritoryCategory,
        UI_Objects.Enums.DataTypes.TerritoryArea,
        UI_Objects.Enums.DataTypes.TerritoryLabel,
        UI_Objects.Enums.DataTypes.TerritoryCampaign,
    };

    #region Prepare Object

    /// <summary>
    /// Turns each non-null item into a Dictionary&lt;string, object&gt; built from
    /// SerializeToJObject's filtered output. Unlike SerializeToDictionary, it does not run
    /// ConvertToken over nested values.
    /// </summary>
    public static List<object> SerializeNonNullItems<T>(IEnumerable<T> sources, JsonSerializerSettings jsonSettings, HashSet<string> whitelist)
    {
        // A null source collection gives an empty list instead of throwing, so callers can pass a
        // missing collection directly.
        if (sources == null)
        {
            return new List<object>();
        }

        // Null elements are skipped, so a one-element array holding a null single object from
        // GetDataByType produces an empty list. The ?? fallback makes sure no entry in the result
        // is null.
        return sources
            .Where(x => x != null)
            .Select(x => (object)(SerializeToJObject(x, jsonSettings, whitelist).ToObject<Dictionary<string, object>>() ?? new Dictionary<string, object>()))
            .ToList();
    }

    /// <summary>
    /// Single-object counterpart of SerializeNonNullItems: callers receive a JObject both for a
    /// null source and for a real one.
    /// </summary>
    public static object SerializeObjectOrEmpty(object source, JsonSerializerSettings jsonSettings, HashSet<string> whitelist)
    {
        // Returning an empty JObject here keeps SerializeToJObject from being called with null,
        // which JObject.FromObject would reject.
        if (source == null)
        {
            return new JObject();
        }

        return SerializeToJObject(source, jsonSettings, whitelist);
    }

    /// <summary>
    /// Serializes with the caller's settings, then builds a new JObject in one of two modes. With
    /// no whitelist, it copies every non-null property except the three ID keys. With a whitelist,
    /// it copies only the listed properties that serialized to a non-null value.
    /// </summary>
    public static JObject SerializeToJObject(object source, JsonSerializerSettings jsonSettings, HashSet<string> whitelist)
    {
        // A serializer is created on each call so that the caller's settings (converters,
        // resolvers, formats) apply to this source.
        JsonSerializer serializer = JsonSerializer.Create(jsonSettings);
        JObject jObject = JObject.FromObject(source, serializer);

        // A null whitelist and an empty one are treated the same: both select the "export
        // everything except IDs" mode.
        if (whitelist == null || whitelist.Count == 0)
        {
            // nameof yields the literal names ID, PersonID and LegacyPersonID. They are removed
            // whatever the source type is, and removing a key that does not exist has no effect.
            // In the whitelist mode below these keys survive if they are listed.
            jObject.Remove(nameof(Models.Person.ID));
            jObject.Remove(nameof(Models.Person.PersonID));
            jObject.Remove(nameof(Models.Person.LegacyPersonID));

            // Copying into a fresh object, instead of removing from jObject while enumerating it,
            // drops null-valued properties without changing the collection being iterated.
            JObject jOutput = new JObject();
            foreach (JProperty prop in jObject.Properties())
            {
                // Only JSON null is dropped. Empty strings, zeros and empty arrays are kept, so
                // {"A":null,"B":0,"C":""} becomes {"B":0,"C":""}.
                if (prop.Value != null && prop.Value.Type != JTokenType.Null)
                {
                    jOutput[prop.Name] = prop.Value;
                }
            }

            return jOutput;
        }

        // The whitelist path builds its output from scratch, so anything not listed, including
        // IDs, is left out.
        JObject jFiltered = new JObject();
        Type sourceType = source.GetType();

        // Output property order follows HashSet enumeration, not the order in which the set was
        // written.
        foreach (string whitelistKey in whitelist)
        {
            // Type.GetProperty(string) looks up public instance or static properties with exact
            // case. A key that no property matches is skipped silently.
            PropertyInfo sourceProperty = sourceType.GetProperty(whitelistKey);
            // Write-only properties are skipped because the serializer could not have produced a
            // value for them.
            if (sourceProperty == null || !sourceProperty.CanRead)
            {
                continue;
            }

            // The JSON key can differ from the CLR property name. With
            // [JsonProperty("first_name")] on FirstName, the lookup below uses "first_name".
            string outputPropertyName = GetJsonPropertyName(sourceProperty);
            // GetJsonPropertyName returns null for [JsonIgnore] properties, so the lookup falls
            // back to the whitelist key itself. Such a property is only kept if the serialized
            // JSON still holds that key.
            if (string.IsNullOrWhiteSpace(outputPropertyName))
            {
                outputPropertyName = whitelistKey;
            }

            // Properties that are missing or serialized as JSON null are left out, which matches
            // how the non-whitelist branch drops nulls.
            if (!jObject.TryGetValue(outputPropertyName, out JToken token) || token == null || token.Type == JTokenType.Null)
            {
                continue;
            }

            // The key keeps the serialized JSON name, not the whitelist key. With the
            // [JsonProperty("first_name")] example, the output key is first_name even though the
            // whitelist lists FirstName.
            jFiltered[outputPropertyName] = token;
        }

        return jFiltered;
    }

    /// <summary>
    /// Returns the JSON key Json.NET would use by default for a property: null for a null argument
    /// or a [JsonIgnore] property, an explicit non-blank [JsonProperty] name, and otherwise the CLR
    /// name.
    /// </summary>
    public static string GetJsonPropertyName(PropertyInfo property)
    {
        if (property == null)
        {
            return null;
        }

        // Checked before JsonProperty so that an ignored property never yields a name, even if it
        // also carries [JsonProperty].
        JsonIgnoreAttribute ignoreAttribute = property.GetCustomAttribute<JsonIgnoreAttribute>();
        if (ignoreAttribute != null)
        {
            return null;
        }

        // A [JsonProperty] with no name, or with a blank one, falls through to the CLR name
        // instead of giving an empty key.
        JsonPropertyAttribute jsonPropertyAttribute = property.GetCustomAttribute<JsonPropertyAttribute>();
        if (jsonPropertyAttribute != null && !string.IsNullOrWhiteSpace(jsonPropertyAttribute.PropertyName))
        {
            return jsonPropertyAttribute.PropertyName;
        }

        // Serializer settings such as naming strategies are not consulted here. Only the
        // attributes decide the name.
        return property.Name;
    }

    /// <summary>
    /// Same filtering as SerializeToJObject, but every nested token is unwrapped by ConvertToken.
    /// The result therefore holds only raw values, List&lt;object&gt; and Dictionary&lt;string,
    /// object&gt;.
    /// </summary>
    public static Dictionary<string, object> SerializeToDictionary(object source, JsonSerializerSettings jsonSettings, HashSet<string> whitelist)
    {
        JObject jObject = SerializeToJObject(source, jsonSettings, whitelist);
        // JObject property names are unique, so ToDictionary cannot meet a duplicate key here.
        return jObject.Properties().ToDictionary(prop => prop.Name, prop => ConvertToken(prop.Value));
    }

    /// <summary>
    /// Unwraps a token recursively. For example, {"A":1,"B":[true,null],"C":{"D":"x"}} becomes a
    /// dictionary in which A holds the raw number 1, B is a list containing true and null, and C is
    /// a dictionary mapping D to "x".
    /// </summary>
    private static object ConvertToken(JToken token)
    {
        // JSON null, whether at the top or inside arrays and objects, becomes a C# null instead of
        // a JValue wrapper.
        if (token == null || token.Type == JTokenType.Null)
        {
            return null;
        }

        // Leaf values (strings, numbers, booleans, dates) return the underlying CLR value held by
        // the JValue.
        if (token is JValue valueToken)
        {
            return valueToken.Value;
        }

        // Array elements are converted one by one and in order, so nested arrays become nested
        // lists.
        if (token is JArray arrayToken)
        {
            return arrayToken.Select(ConvertToken).ToList();
        }

        // Nested objects recurse in the same way as the top-level object in SerializeToDictionary.
        if (token is JObject objectToken)
        {
            return objectToken.Properties().ToDictionary(prop => prop.Name, prop => ConvertToken(prop.Value));
        }

        return ((JValue)token).Value;
    }

    /// <summary>
    /// Picks the whitelist for a person-information category. Only BasicInformation and
    /// ContactInformation are mapped, and any other value throws ArgumentOutOfRangeException.
    /// </summary>
    public static HashSet<string> GetFieldNames(UI_Objects.Enums.PersonInfoCategory logContactType)
    {
        return logContactType switch
        {
            UI_Objects.Enums.PersonInfoCategory.BasicInformation => BasicInformationFieldNames,
            UI_Objects.Enums.PersonInfoCategory.ContactInformation => ContactInformationFieldNames,
            _ => throw new ArgumentOutOfRangeException(nameof(logContactType), logContactType, "Invalid ActionLogContactTypes provided.")
        };
    }

    /// <summary>
    /// Builds a section title from the category. The enum is interpolated by member name (or by its
    /// number if the value is not a defined member), followed by a resolved suffix.
    /// </summary>
    public static string GetSectionTitle(UI_Objects.Enums.PersonInfoCategory category)
    {
        // The suffix resolves from the same ID as the second entry of HospitalityFieldNames.
        return $"ActionLogBackup_{category}{StringResolver.GetString(-280920001)}";
    }

    /// <summary>
    /// Maps a change type to a fixed display label. alternateLabel only affects RequestHospitality,
    /// where it chooses between two resolved strings; every other type ignores it.
    /// </summary>
    public static string GetReportLabel(UI_Objects.Enums.DataChangeTypes actionLogType, bool alternateLabel)
    {
        // Change types with no case here throw NotImplementedException, so adding a
        // DataChangeTypes value requires a label here first.
        string criteria = actionLogType switch
        {
            UI_Objects.Enums.DataChangeTypes.PublisherReport => "Service report submission",
            UI_Objects.Enums.DataChangeTypes.PersonInformation => "Birthday | Baptism | Start Attendance",
            UI_Objects.Enums.DataChangeTypes.EmergencyContact => "Emergency contact information",
            UI_Objects.Enums.DataChangeTypes.AwayPeriod => "Away from congregation | Vacation",
            UI_Objects.Enums.DataChangeTypes.RequestTerritory => "Request new field serving flyer",
            UI_Objects.Enums.DataChangeTypes.RequestLiterature => "Request literature",
            UI_Objects.Enums.DataChangeTypes.RequestHospitality => alternateLabel
                ? StringResolver.GetString(-280922282)
                : StringResolver.GetString(-280922289),
            UI_Objects.Enums.DataChangeTypes.MidweekMeetingAttendance => "Attendance midweek meeting",
            UI_Objects.Enums.DataChangeTypes.WeekendMeetingAttendance => "Attendance weekend meeting",
            UI_Objects.Enums.DataChangeTypes.PublicWitnessingReservation => "Reserve time public witnessing",
            UI_Objects.Enums.DataChangeTypes.TerritoryAssignment => "Assign field service territory",
            UI_Objects.Enums.DataChangeTypes.TerritoryWorkingNotes => "Working notes label",
            UI_Objects.Enums.DataChangeTypes.TerritoryNewAddress => "New address submitted",
            UI_Objects.Enums.DataChangeTypes.TerritoryAddressStatus => "Address visited status",
            UI_Objects.Enums.DataChangeTypes.MaintenanceTaskCompleted => "Mark completed maintenance task",
            UI_Objects.Enums.DataChangeTypes.RequestAuxiliaryPioneer => "Request auxiliary pioneer",
            _ => throw new NotImplementedException($"ActionLogTypes entry name has not been defined for {actionLogType}.")
        };

        return criteria;
    }

    /// <summary>
    /// Adds the assigned publisher and field service group IDs to the assignment's visibility lists
    /// in place. For example, with ShowTo set to FieldServiceGroup, publisher 12 in group 3,
    /// AssignedFieldServiceGroupID 5 and empty lists, the result is ShowToPublisherIDs [12] and
    /// ShowToFieldServiceGroupIDs [3, 5].
    /// </summary>
    public static void ApplyTerritoryVisibility(CongregationDataViewModel app, Models.TerritoryAssignment territoryAssignment)
    {
        // A null view model or assignment leaves everything unchanged. The two ShowTo lists on the
        // assignment are expected to exist, because they are read without a null check.
        if (territoryAssignment == null || app == null)
        {
            return;
        }

        // Only the Publisher and FieldServiceGroup visibility modes are adjusted. Other modes
        // return with the lists as they are.
        if (!(
            territoryAssignment.NWPAppShowTo == UI_Objects.Enums.TerritoryNWPAppShowToOptions.Publisher
            || territoryAssignment.NWPAppShowTo == UI_Objects.Enums.TerritoryNWPAppShowToOptions.FieldServiceGroup
        ))
        {
            return;
        }

        // An ID of 0 counts as "no publisher assigned" and is never added to the list.
        if (territoryAssignment.AssignedPublisherID != 0)
        {
            // The Contains checks make the method idempotent, so a second call adds no duplicate
            // IDs.
            if (!territoryAssignment.ShowToPublisherIDs.Contains(territoryAssignment.AssignedPublisherID))
            {
                territoryAssignment.ShowToPublisherIDs.Add(territoryAssignment.AssignedPublisherID);
            }

            // In FieldServiceGroup mode the publisher's own group is also added, looked up through
            // app.PersonsList. A null list, an unknown person or a group ID of 0 adds nothing.
            if (territoryAssignment.NWPAppShowTo == UI_Objects.Enums.TerritoryNWPAppShowToOptions.FieldServiceGroup)
            {
                // Also add the field service group
                Models.Person person = app.PersonsList?.FirstOrDefault(x => x.MatchesPersonIDOrID(territoryAssignment.AssignedPublisherID));

                // The person's group can differ from AssignedFieldServiceGroupID, in which case
                // both groups end up in the list.
                if (person != null && person.FieldServiceGroupID != 0 && !territoryAssignment.ShowToFieldServiceGroupIDs.Contains(person.FieldServiceGroupID))
                {
                    territoryAssignment.ShowToFieldServiceGroupIDs.Add(person.FieldServiceGroupID);
                }
            }
        }

        // Runs in both accepted modes, even when no publisher is assigned, so an assignment with
        // only a group still exposes that group.
        if (territoryAssignment.AssignedFieldServiceGroupID != 0 && !territoryAssignment.ShowToFieldServiceGroupIDs.Contains(territoryAssignment.AssignedFieldServiceGroupID))
        {
            territoryAssignment.ShowToFieldServiceGroupIDs.Add(territoryAssignment.AssignedFieldServiceGroupID);
        }
    }

    /// <summary>
    /// Maps a numeric group from 0 to 9 to its DataTypes values. CongregationSchedule appears in
    /// groups 0 and 8, and CongregationEvent in groups 2 and 6. Any other number throws
    /// ArgumentOutOfRangeException, and each call builds a new list.
    /// </summary>
    public static List<UI_Objects.Enums.DataTypes> GetDataTypesByGroup(int actionLogBackupType) => actionLogBackupType switch
    {
        0 => new List<UI_Objects.Enums.DataTypes>
        {
            UI_Objects.Enums.DataTypes.Congregation,
            UI_Objects.Enums.DataTypes.CongregationApp,
            UI_Objects.Enums.DataTypes.CongregationSchedule,
            UI_Objects.Enums.DataTypes.CongregationTerritory,
        },
        1 => new List<UI_Objects.Enums.DataTypes>
        {
            UI_Objects.Enums.DataTypes.CongregationAnnouncement,
            UI_Objects.Enums.DataTypes.CongregationDocument,
        },
        2 => new List<UI_Objects.Enums.DataTypes>
        {
            UI_Objects.Enums.DataTypes.CongregationEvent,
            UI_Objects.Enums.DataTypes.COVisitActivity,
        },
        3 => new List<UI_Objects.Enums.DataTypes>
        {
            UI_Objects.Enums.DataTypes.FieldServiceGroup,
            UI_Objects.Enums.DataTypes.OtherGroup,
        },
        4 => new List<UI_Objects.Enums.DataTypes>
        {
            UI_Objects.Enums.DataTypes.Family,
            UI_Objects.Enums.DataTypes.Person,
            UI_Objects.Enums.DataTypes.AwayPeriod,
            UI_Objects.Enums.DataTypes.EmergencyContact,
            UI_Objects.Enums.DataTypes.PublisherReport,
        },
        5 => new List<UI_Objects.Enums.DataTypes>
        {
            UI_Objects.Enums.DataTypes.CLMAssignment,
            UI_Objects.Enums.DataTypes.CLMSchedule,
            UI_Objects.Enums.DataTypes.LocalNeed,
        },
        6 => new List<UI_Objects.Enums.DataTypes>
        {
            UI_Objects.Enums.DataTypes.PublicSpeakerCongregation,
            UI_Objects.Enums.DataTypes.PublicSpeaker,
            UI_Objects.Enums.DataTypes.WeekendMeetingSchedule,
            UI_Objects.Enums.DataTypes.AssignmentWeekend,
            UI_Objects.Enums.DataTypes.CongregationEvent,
        },
        7 => new List<UI_Objects.Enums.DataTypes>
        {
            UI_Objects.Enums.DataTypes.AssignmentFieldService,
            UI_Objects.Enums.DataTypes.FieldServiceMeeting,
            UI_Objects.Enums.DataTypes.FieldServiceLocation,
            UI_Objects.Enums.DataTypes.PublicWitnessingLocation,
            UI_Objects.Enums.DataTypes.PublicWitnessingReservation,
        },
        8 => new List<UI_Objects.Enums.DataTypes>
        {
            UI_Objects.Enums.DataTypes.CongregationSchedule,
            UI_Objects.Enums.DataTypes.Schedule,
            UI_Objects.Enums.DataTypes.Role,
            UI_Objects.Enums.DataTypes.Duty,
            UI_Objects.Enums.DataTypes.MaintenanceTask,
        },
        9 => new List<UI_Objects.Enums.DataTypes>
        {
            UI_Objects.Enums.DataTypes.Territory,
            UI_Objects.Enums.DataTypes.TerritoryAssignment,
            UI_Objects.Enums.DataTypes.TerritoryCategory,
            UI_Objects.Enums.DataTypes.TerritoryArea,
            UI_Objects.Enums.DataTypes.TerritoryLabel,
            UI_Objects.Enums.DataTypes.TerritoryCampaign,
        },
        _ => throw new ArgumentOutOfRangeException(nameof(actionLogBackupType), actionLogBackupType, "Invalid actionLogBackupType provided.")
    };

    /// <summary>
    /// Returns the data for one type as an object that callers must cast or enumerate. Single
    /// objects are wrapped in one-element arrays so that every case gives a collection. The two
    /// assignment types return new filtered lists, while the other list cases return the view
    /// model's own collections.
    /// </summary>
    public static object GetDataByType(CongregationDataViewModel app, UI_Objects.Enums.DataTypes dataType) => dataType switch
    {
        UI_Objects.Enums.DataTypes.Congregation => new Models.Congregation[] { app.Congregation },
        UI_Objects.Enums.DataTypes.CongregationApp => new Models.CongregationApp[] { app.CongregationApp },
        UI_Objects.Enums.DataTypes.CongregationSchedule => new Models.CongregationSchedule[] { app.CongregationSchedule },
        UI_Objects.Enums.DataTypes.CongregationTerritory => new Models.CongregationTerritory[] { app.CongregationTerritory },
        UI_Objects.Enums.DataTypes.CongregationAnnouncement => app.CongregationAnnouncementsList,
        UI_Objects.Enums.DataTypes.CongregationDocument => app.CongregationDocumentsList,
        UI_Objects.Enums.DataTypes.CongregationEvent => app.CongregationEventsList,
        UI_Objects.Enums.DataTypes.PublicSpeakerCongregation => app.PublicSpeakerCongregationsList,
        UI_Objects.Enums.DataTypes.PublicSpeaker => app.PublicSpeakersList,
        UI_Objects.Enums.DataTypes.FieldServiceGroup => app.FieldServiceGroupsList,
        UI_Objects.Enums.DataTypes.OtherGroup => app.OtherGroupsList,
        UI_Objects.Enums.DataTypes.Family => app.FamiliesList,
        UI_Objects.Enums.DataTypes.Person => app.PersonsListHere,
        UI_Objects.Enums.DataTypes.AwayPeriod => app.AwayPeriodsList,
        UI_Objects.Enums.DataTypes.EmergencyContact => app.EmergencyContactsList,
        UI_Objects.Enums.DataTypes.PublisherReport => app.PublisherReportsList,
        UI_Objects.Enums.DataTypes.CLMAssignment => app.CLMAssignmentsList,
        UI_Objects.Enums.DataTypes.CLMSchedule => app.CLMSchedulesList,
        UI_Objects.Enums.DataTypes.LocalNeed => app.LocalNeedsList,
        UI_Objects.Enums.DataTypes.WeekendMeetingSchedule => app.WeekendMeetingSchedules,
        UI_Objects.Enums.DataTypes.AssignmentWeekend => app.AssignmentsList.Where(x => HelperMethods.IsPublicOrWeekendAssignment(x.Type)).ToList(),
        UI_Objects.Enums.DataTypes.AssignmentFieldService => app.AssignmentsList.Where(x => HelperMethods.IsFieldServiceAssignment(x.Type)).ToList(),
        UI_Objects.Enums.DataTypes.FieldServiceMeeting => app.FieldServiceMeetingsList,
        UI_Objects.Enums.DataTypes.FieldServiceLocation => app.FieldServiceLocationsList,
        UI_Objects.Enums.DataTypes.PublicWitnessingLocation => app.PublicWitnessingLocationsList,
        UI_Objects.Enums.DataTypes.PublicWitnessingReservation => app.PublicWitnessingReservationsList,
        UI_Objects.Enums.DataTypes.Schedule => app.SchedulesList,
        UI_Objects.Enums.DataTypes.Role => app.RolesList,
        UI_Objects.Enums.DataTypes.Duty => app.DutiesList,
        UI_Objects.Enums.DataTypes.MaintenanceTask => app.MaintenanceTasksList,
        UI_Objects.Enums.DataTypes.COVisitActivity => app.COVisitActivitiesList,
        UI_Objects.Enums.DataTypes.Territory => app.TerritoriesList,
        UI_Objects.Enums.DataTypes.TerritoryAssignment => app.TerritoryAssignmentsList,
        UI_Objects.Enums.DataTypes.TerritoryCategory => app.TerritoryCategoriesList,
        UI_Objects.Enums.DataTypes.TerritoryArea => app.TerritoryAreasList,
        UI_Objects.Enums.DataTypes.TerritoryLabel => app.TerritoryLabelsList,
        UI_Objects.Enums.DataTypes.TerritoryCampaign => app.TerritoryCampaignsList,
        _ => throw new NotImplementedException($"Backup method has not been defined for DataTypes {dataType}.")
    };

    /// <summary>
    /// Builds, but does not store, LocalPublicTalk assignments for confirmed dates of requests made
    /// by this congregation. The returned list holds only the new assignments, and
    /// app.AssignmentsList is left unchanged.
    /// </summary>
    public static List<Models.Assignment> CreateLocalTalkAssignments(CongregationDataViewModel app)
    {
        // A snapshot of the existing assignments, used only to find dates that already have a
        // matching local public talk.
        List<Models.Assignment> assignmentsToEnter = app.AssignmentsList.ToList();

        // First, check for public speaker assignments requested from this congregation
        List<Models.Assignment> requestedPublicTalksAssignments = new List<Models.Assignment>();

        // Only this congregation's own requests that are Confirmed or ConfirmedUpdated are used.
        // Requests in any other status contribute nothing.
        foreach (Models.PublicSpeakerRequest outgoingRequest in app.PublicSpeakerRequestsList.Where(x =>
            x.RequesterCongregationID == app.Congregation.ID &&
            (x.RequestStatus == UI_Objects.Enums.PublicSpeakerRequestStatuses.Confirmed ||
            x.RequestStatus == UI_Objects.Enums.PublicSpeakerRequestStatuses.ConfirmedUpdated)
        ))
        {
            // Get all dates that the approver confirmed
            IEnumerable<Models.PublicSpeakerRequestApproval> assignedDates = outgoingRequest.PublicSpeakerRequestApprovals
                .Where(x => x.Status == UI_Objects.Enums.PublicSpeakerRequestApprovalStatuses.Confirmed && x.Date.Date >= DateTime.Now.AddDays(-6).Date);

            // Enter all assigned dates as public talk assignments
            foreach (Models.PublicSpeakerRequestApproval requestApproval in assignedDates)
            {
                // If there is no local public talk assignment for this date, then add a new one
                if (!assignmentsToEnter.Any(x =>
                    x.Date.Date == requestApproval.Date.Date &&
                    x.Type == UI_Objects.Enums.AssignmentTypes.LocalPublicTalk &&
                    x.LanguageGroupID == -2
                ))
                {
                    // Takes the speaker, outline and requested congregation from the approval and
                    // its request. LanguageGroupID -2 matches the value checked above, so once
                    // these assignments are stored in app.AssignmentsList, a later call skips
                    // their dates. The approval filter above keeps dates from six days ago onward,
                    // so on the 10th an approval dated the 4th is kept and one dated the 3rd is
                    // not.
                    requestedPublicTalksAssignments.Add(new Models.Assignment()
                    {
                        ID = app.GenerateUniqueAssignmentId(),
                        Date = requestApproval.Date.Date,
                        Type = UI_Objects.Enums.AssignmentTypes.LocalPublicTalk,
                        UserID = requestApproval.SpeakerID,
                        PublicSpeakerCongregationID = outgoingRequest.RequestedCongregationID,
                        OutlineNumber = requestApproval.Outline,
                        LanguageGroupID = -2,
                    });
                }
            }
        }

        // An empty list means there was no confirmed future or recent date that lacks an
        // assignment; it does not mean the request list was empty.
        return requestedPublicTalksAssignments;
    }

    #endregion
}
