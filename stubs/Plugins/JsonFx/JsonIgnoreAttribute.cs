// Stand-in for JsonFx's JsonIgnore attribute: marks a field or property that serialization skips.
// The project's own Serialize honours it; the JSON work itself is done by a served serializer.
using System;

namespace JsonFx.Json
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
	public sealed class JsonIgnoreAttribute : Attribute
	{
	}
}
