/*
 * Reads a pay-win reply holding an error code, a ticket id and a balance whose converter accepts
 * either a numeric string or a number.
 */
using System.Text.Json.Serialization;
using com.telbeno.common.utils;

namespace com.telbeno.cabinet.network {
    public class PixPayWinAnswer : Jsonable {
        public int error { get; set; }
        public string ticketid { get; set; }
        [JsonConverter(typeof(PixPayWinAnswerConverter))]
        public int balance { get; set; }
    }
    
    public class PixPayWinAnswerConverter : JsonConverter<int>
    {
        /// <summary>
        /// A String token goes through int.Parse with the current culture, so "2500" yields 2500
        /// and "abc" throws FormatException. A Number token must fit in Int32. Every other token
        /// type throws JsonException.
        /// </summary>
        public override int Read(ref System.Text.Json.Utf8JsonReader reader, System.Type typeToConvert, System.Text.Json.JsonSerializerOptions options)
        {
            switch (reader.TokenType)
            {
                case System.Text.Json.JsonTokenType.String:
                    return int.Parse(reader.GetString());
                case System.Text.Json.JsonTokenType.Number:
                    return reader.GetInt32();
            }

            throw new System.Text.Json.JsonException();
        }

        /// <summary>
        /// Writes the balance back as a bare JSON number, whichever token form it was read from.
        /// </summary>
        public override void Write(System.Text.Json.Utf8JsonWriter writer, int value, System.Text.Json.JsonSerializerOptions options)
        {
            writer.WriteNumberValue(value);
        }
    }
}
