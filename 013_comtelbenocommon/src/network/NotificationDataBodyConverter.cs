/*
 * Reads a JSON value of any common token kind into a string, for string properties that may
 * receive non-string JSON.
 */
using System;
using com.telbeno.common.log;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace com.telbeno.common.network
{
    public class NotificationDataBodyConverter : JsonConverter<String>
    {
        /// <summary>
        /// Strings come back as they are and numbers through ToString. Booleans are lowercased,
        /// giving "true" rather than "True". Objects and arrays are read whole and written as
        /// compact JSON, so {"a": 1} becomes {"a":1}. A JSON null gives null, and any other token
        /// throws JsonSerializationException.
        /// </summary>
        public override string ReadJson(JsonReader reader, Type objectType, string existingValue, bool hasExistingValue,
            JsonSerializer serializer)
        {
            switch (reader.TokenType)
            {
                case JsonToken.String:
                    return (String) reader.Value;
                case JsonToken.Integer:
                case JsonToken.Float:
                    return reader.Value.ToString();
                case JsonToken.Boolean:
                    return reader.Value.ToString().ToLower();
                case JsonToken.StartArray:
                case JsonToken.StartObject:
                    return JToken.ReadFrom(reader).ToString(Formatting.None);
                case JsonToken.Null:
                    return null;
                default:
                    throw new JsonSerializationException($"Unexpected token {reader.TokenType}");
            }
        }

        public override void WriteJson(JsonWriter writer, string value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }
    }
}
