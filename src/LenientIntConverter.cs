/*
 * Lets an int property accept JSON numbers or numeric strings, mapping anything unreadable to -2
 * instead of failing.
 */
using System;
using Newtonsoft.Json;

#pragma warning disable ECS1, CA1416

public sealed class LenientIntConverter : JsonConverter<int>
{
    /// <summary>
    /// Reads an integer from a number or a numeric string; anything else yields -2.
    /// </summary>
    public override int ReadJson(JsonReader reader, Type objectType, int existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Integer)
        {
            // A JSON integer outside the int range makes Convert.ToInt32 throw.
            return Convert.ToInt32(reader.Value);
        }
        if (reader.TokenType == JsonToken.String)
        {
            // int.TryParse rejects "12.5", "abc" and a null string, which all return -2.
            if (!int.TryParse((string?)reader.Value, out int parsed))
            {
                return -2;
            }
            return parsed;
        }
        return -2;
    }

    public override void WriteJson(JsonWriter writer, int value, JsonSerializer serializer)
    {
        writer.WriteValue(value);
    }
}
