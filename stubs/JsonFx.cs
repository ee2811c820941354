// Stand-in for JsonFx: the attribute that names a member in JSON (Canis.json reads it).
using System;

namespace JsonFx.Json
{
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public class JsonNameAttribute : Attribute
	{
		public JsonNameAttribute(string name) { Name = name; }
		public string Name { get; }
	}
}
