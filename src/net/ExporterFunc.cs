/// <summary>
/// Exporter delegates write an object to a JsonWriter; the generic form fixes the object's type.
/// </summary>
internal delegate void ExporterFunc(object obj, JsonWriter writer);

public delegate void ExporterFunc<T>(T obj, JsonWriter writer);
