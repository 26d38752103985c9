/*
 * Context conditions for JSON arrays, objects, properties and values, numbered from 0.
 */
namespace LitJson
{
	internal enum Condition
	{
		InArray,
		InObject,
		NotAProperty,
		Property,
		Value
	}
}
