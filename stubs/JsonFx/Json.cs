// Stand-in for the JsonFx library: hands on to System.Text.Json, over public fields.
using System.Text.Json;

namespace JsonFx.Json
{
	public static class JsonWriter
	{
		internal static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

		public static string Serialize(object value) { return JsonSerializer.Serialize(value, options); }
	}

	public static class JsonReader
	{
		public static T Deserialize<T>(string value) { return JsonSerializer.Deserialize<T>(value, JsonWriter.options); }
	}
}
