// Stand-in for the maker's Canis framework and its Utils: versioned views, ids, localization and JSON (over Newtonsoft.Json).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Canis.json;
using JsonFx.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using solnerex.core.data.providers;
using UnityEngine;

namespace Canis
{
	public static class EnumerableExtensions
	{
		public static string JoinString<T>(this IEnumerable<T> items, string separator = ", ") => items == null ? "" : string.Join(separator, items);
	}

	// calls dirtyUpdate on the first frame its model is seen and on each frame after the model's version changed
	public abstract class VersionedView<T> : MonoBehaviour where T : DataProvider
	{
		protected T model;
		private int seenVersion = -1;

		public T Model
		{
			get { return model; }
			set { model = value; seenVersion = -1; }
		}

		protected virtual void Start() {}

		protected abstract void dirtyUpdate();

		private void Update()
		{
			if (model && model.Version != seenVersion)
			{
				seenVersion = model.Version;
				dirtyUpdate();
			}
		}
	}
}

namespace Canis.utils.ids
{
	[JsonConverter(typeof(Converter))]
	public class ArchetypeID : IEquatable<ArchetypeID>
	{
		private readonly string id;

		public ArchetypeID(string id) { this.id = id; }

		public bool Equals(ArchetypeID other) => other is not null && id == other.id;
		public override bool Equals(object other) => Equals(other as ArchetypeID);
		public override int GetHashCode() => id?.GetHashCode() ?? 0;
		public override string ToString() => id;
		public static bool operator ==(ArchetypeID a, ArchetypeID b) => a is null ? b is null : a.Equals(b);
		public static bool operator !=(ArchetypeID a, ArchetypeID b) => !(a == b);

		private class Converter : JsonConverter<ArchetypeID>
		{
			public override void WriteJson(JsonWriter writer, ArchetypeID value, JsonSerializer serializer) => writer.WriteValue(value.id);
			public override ArchetypeID ReadJson(JsonReader reader, Type type, ArchetypeID existing, bool hasExisting, JsonSerializer serializer) =>
				reader.Value is string id ? new ArchetypeID(id) : null;
		}
	}
}

namespace Canis.utils.localization
{
	// the strings table shipped as Resources/strings.json
	public static class L
	{
		private static Dictionary<string, string> strings;
		private static Dictionary<string, string> table =>
			strings ??= Resources.Load<TextAsset>("strings")?.text.Deserialize<Dictionary<string, string>>() ?? new Dictionary<string, string>();

		public static string LT(string key) => LocalizeIfNeeded(key);

		public static string LocalizeIfNeeded(string text) => text != null && table.TryGetValue(text, out var localized) ? localized : text;
	}

	public class LocalizableText
	{
		[JsonName("key")]
		public string Key;

		public override string ToString() => L.LT(Key);
	}
}

namespace Canis.json
{
	[AttributeUsage(AttributeTargets.Class)]
	public class SolnerexJsonMessageAttribute : Attribute
	{
		public SolnerexJsonMessageAttribute(bool outgoing) {}
	}

	public static class JSON
	{
		private static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new JsonNameResolver() };

		public static string ToJSON(object value) => JsonConvert.SerializeObject(value, settings);

		public static T Deserialize<T>(this string json) => JsonConvert.DeserializeObject<T>(json, settings);

		// names from [JsonName]; a get-only property is read back through its field (ProductID through productID)
		private class JsonNameResolver : DefaultContractResolver
		{
			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization serialization)
			{
				var property = base.CreateProperty(member, serialization);
				var name = member.GetCustomAttribute<JsonNameAttribute>();
				if (name != null) property.PropertyName = name.Name;
				var field = member.DeclaringType.GetField(char.ToLower(member.Name[0]) + member.Name.Substring(1), BindingFlags.Instance | BindingFlags.NonPublic);
				if (!property.Writable && member is PropertyInfo && field != null)
				{
					property.ValueProvider = new ReflectionValueProvider(field);
					property.Writable = true;
				}
				return property;
			}
		}
	}
}

namespace Canis.json.events
{
	public class NetworkMessageEvent {}
}

namespace Utils
{
	public static class StringUtil
	{
		public static bool IsEmpty(string text) => string.IsNullOrEmpty(text);

		public static string JoinString(IEnumerable items, string separator) => items == null ? "" : string.Join(separator, items.Cast<object>());
	}
}
