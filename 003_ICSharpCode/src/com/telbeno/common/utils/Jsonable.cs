/*
 * Base class whose subclasses serialize themselves with System.Text.Json, public fields included,
 * through one shared options object.
 */
using System.Net.Http;
using System.Text.Json;
using com.telbeno.common.log;

namespace com.telbeno.common.utils
{
	public abstract class Jsonable
	{
		protected static JsonSerializerOptions serializerOptions = new JsonSerializerOptions()
		{
			IncludeFields = true
		};

		/// <summary>
		/// Serializes by the static type T, so fields known only to a derived runtime type are left
		/// out, unlike toJson.
		/// </summary>
		public static string asJson<T>(T obj)
		{
			string result = JsonSerializer.Serialize(obj, serializerOptions);
			return result;
		}

		/// <summary>
		/// This object as its runtime type, public fields included.
		/// </summary>
		public string toJson()
		{
			return JsonSerializer.Serialize(this, GetType(), serializerOptions);
		}

		public string AsJson()
		{
			return toJson();
		}

	}
}
