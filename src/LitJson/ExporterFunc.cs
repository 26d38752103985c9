/*
 * Delegates for custom JSON conversion: exporters write a value to a JsonWriter, while importers
 * turn an input into another value. The generic forms are public and the object forms internal.
 */
namespace LitJson
{
	// Exporter delegate
	internal delegate void ExporterFunc       (object obj, JsonWriter writer);
	public  delegate void ExporterFunc<T>     (T obj,      JsonWriter writer);

	// Importer delegate
	internal delegate object ImporterFunc       (object input);
	public  delegate TValue  ImporterFunc<TJson, TValue> (TJson input);
}
