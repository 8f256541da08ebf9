/*
 * Reads a pay-bet reply with an error code, a ticket id and a balance that may arrive as a JSON
 * number or as a numeric string.
 */
using System.Text.Json.Serialization;
using com.telbeno.common.utils;

namespace com.telbeno.cabinet.network {
    public class PixPayBetAnswer : Jsonable {
	    public int error { get; set; }
        public string ticketid { get; set; }
        [JsonConverter(typeof(PixPayBetAnswerConverter))]
        public int balance { get; set; }
    }

    public class PixPayBetAnswerConverter : JsonConverter<int>
    {
	    /// <summary>
	    /// A String token is parsed with int.Parse, so "150" and 150 both give 150; non-numeric
	    /// text throws FormatException. A Number token is read as Int32. Any other token, such as
	    /// null, throws JsonException.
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
	    /// Always writes a number, so a balance read from "150" is written back as 150.
	    /// </summary>
	    public override void Write(System.Text.Json.Utf8JsonWriter writer, int value, System.Text.Json.JsonSerializerOptions options)
	    {
		    writer.WriteNumberValue(value);
	    }
    }
}
