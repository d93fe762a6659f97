/*
 * Hides the listed properties from Json.NET output: the default resolver builds each property
 * contract, then matching ones get a predicate that skips them when writing.
 */
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

// Contract resolver that never serializes the properties named in the given list.
public sealed class IgnoredPropertyResolver : DefaultContractResolver
{
    private readonly HashSet<string> ignoredProperties;

    public IgnoredPropertyResolver(IEnumerable<string> propertyNames)
    {
        ignoredProperties = new HashSet<string>(propertyNames);
    }

    protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
    {
        JsonProperty property = base.CreateProperty(member, memberSerialization);

        // The match uses the resolved JSON name and is case-sensitive, so a member renamed to "id"
        // must be listed as "id", not by its member name.
        if (ignoredProperties.Contains(property.PropertyName))
        {
            property.ShouldSerialize = _ => false;
        }

        return property;
    }
}
