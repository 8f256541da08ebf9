/*
 * Thin wrappers over System.Text.Json, plus one Newtonsoft.Json serializer, for turning objects
 * into JSON text and back and for JSON files. They differ mainly in their options:
 * COMMON_SERIALIZER_OPTIONS include public fields, allow trailing commas and cap nesting at 20,
 * while several methods build their own options.
 */
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace com.telbeno.common.utils
{
	public class JsonUtils
	{
		public static JsonSerializerOptions COMMON_SERIALIZER_OPTIONS = new JsonSerializerOptions()
		{
			IncludeFields = true,
			AllowTrailingCommas = true,
			MaxDepth = 20,
		};


		public static T loadJson<T>(string path)
		{
			string jsonString = File.ReadAllText(path);
			// Same field, depth and comma settings as the shared options, built anew on each call.
			return JsonSerializer.Deserialize<T>(jsonString, new JsonSerializerOptions()
			{
				IncludeFields = true, MaxDepth = 20, AllowTrailingCommas = true, ReferenceHandler = ReferenceHandler.IgnoreCycles
			});
		}

		public static void saveJson(string path, object value)
		{
			// Default options, so only public properties are written and public fields are left
			// out.
			string jsonString = JsonSerializer.Serialize(value);
			File.WriteAllText(path, jsonString);
		}

		public static string toJson(object data)
		{
			// IgnoreCycles writes a repeated reference as null instead of failing; fields are not
			// included.
			return JsonSerializer.Serialize(data, new JsonSerializerOptions()
			{
				ReferenceHandler = ReferenceHandler.IgnoreCycles
			});
		}

		public static string toJsonNewton(object data)
		{
			return Newtonsoft.Json.JsonConvert.SerializeObject(data, new Newtonsoft.Json.JsonSerializerSettings()
			{
				ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore
			});
		}

		/// <summary>
		/// C# picks this generic overload unless the argument's static type is object, and the
		/// output then follows T rather than the runtime type.
		/// </summary>
		public static string toJson<T>(T obj)
		{
			string result = JsonSerializer.Serialize(obj, COMMON_SERIALIZER_OPTIONS);
			return result;
		}

		public static string toJson2(object obj)
		{
			string result = JsonSerializer.Serialize(obj, COMMON_SERIALIZER_OPTIONS);
			return result;
		}


		public static T fromJson2<T>(string data)
		{
			return (T) JsonSerializer.Deserialize(data, typeof(T), COMMON_SERIALIZER_OPTIONS);
		}

		public static T fromJson<T>(string data)
		{
			return JsonSerializer.Deserialize<T>(data, COMMON_SERIALIZER_OPTIONS);
		}

		public static object fromJson(System.Type type, string data)
		{

			// Unlike fromJson<T>, these options do not allow trailing commas.
			return JsonSerializer.Deserialize(data, type, new JsonSerializerOptions()
			{
				IncludeFields = true,
				MaxDepth = 20
			});
		}
	}
}
