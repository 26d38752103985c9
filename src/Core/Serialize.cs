using System;
using System.Collections.Generic;
using System.Reflection;
using LitJson;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Core
{
	/// <summary>
	/// JSON for the schema and balance classes: their public fields and properties, except those
	/// marked with JsonFx's JsonIgnore. Lists and maps that a class creates itself (readonly
	/// fields) are filled in place. The JSON work is Newtonsoft.Json's.
	/// </summary>
	public static class Serialize
	{
		private class JsonFxContractResolver : DefaultContractResolver
		{
			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				if (member.IsDefined(typeof(JsonFx.Json.JsonIgnoreAttribute), true)) {
					property.Ignored = true;
				}
				return property;
			}
		}

		private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings {
			ContractResolver = new JsonFxContractResolver(),
			ObjectCreationHandling = ObjectCreationHandling.Auto,
			MissingMemberHandling = MissingMemberHandling.Ignore
		};

		public static string serializeToJson(object obj)
		{
			return JsonConvert.SerializeObject(obj, _settings);
		}

		public static T deserializeFromJson<T>(string json)
		{
			return JsonConvert.DeserializeObject<T>(json, _settings);
		}

		public static T deserializeFromJson<T>(JsonData json)
		{
			return deserializeFromJson<T>(json.ToJson());
		}

		public static List<T> deserializeListFromJson<T>(string json)
		{
			return deserializeFromJson<List<T>>(json);
		}

		public static List<T> deserializeListFromJson<T>(JsonData json)
		{
			return deserializeListFromJson<T>(json.ToJson());
		}

		/// <summary>
		/// The key under which a number is stored in the balance tables' maps: its decimal form.
		/// </summary>
		public static string toSerializeKey(this int value)
		{
			return value.ToString();
		}

		/// <summary>
		/// An enum value's key is that of its number, so it finds the same entry as the int.
		/// </summary>
		public static string toSerializeKey(Enum value)
		{
			return toSerializeKey(Convert.ToInt32(value));
		}

		/// <summary>
		/// A pair's key: "x_y".
		/// </summary>
		public static string toSerializeKey(this Tuple2 value)
		{
			return value.x + "_" + value.y;
		}
	}
}
