// Stand-in for Prime31's MiniJSON: decodes JSON text into Hashtable (objects), ArrayList (arrays),
// double (numbers), string, bool or null; answers null when the text is not JSON.
using Newtonsoft.Json;

public class MiniJSON
{
    public static object jsonDecode(string json)
    {
        if (string.IsNullOrEmpty(json))
            return null;
        try
        {
            return JsonFx.Json.ConversorJsonFx.AValorPlano(JsonFx.Json.JsonReader.Leer(json), true);
        }
        catch (JsonException)
        {
            return null;
        }
    }
}
