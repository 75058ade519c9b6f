// The JSON writer that IJsonWrapper.ToJson and the exporters write to; nothing in the game writes JSON through it.
public class JsonWriter
{
}
