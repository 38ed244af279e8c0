// Stand-in for Prime31's MiniJSON: decodes JSON text into Hashtable (objects), ArrayList (arrays),
// double (numbers), string, bool or null; answers null when the text is not JSON.
using System;
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class MiniJSON
{
    public static object jsonDecode(string json)
    {
        if (string.IsNullOrEmpty(json))
            return null;
        try
        {
            using (var lector = new JsonTextReader(new System.IO.StringReader(json)))
            {
                lector.DateParseHandling = DateParseHandling.None;
                lector.FloatParseHandling = FloatParseHandling.Double;
                return Convertir(JToken.ReadFrom(lector));
            }
        }
        catch (JsonException)
        {
            return null;
        }
    }

    private static object Convertir(JToken token)
    {
        switch (token.Type)
        {
            case JTokenType.Object:
                var tabla = new Hashtable();
                foreach (JProperty p in ((JObject)token).Properties())
                    tabla[p.Name] = Convertir(p.Value);
                return tabla;
            case JTokenType.Array:
                var lista = new ArrayList();
                foreach (JToken t in (JArray)token)
                    lista.Add(Convertir(t));
                return lista;
            case JTokenType.Integer:
            case JTokenType.Float:
                return Convert.ToDouble(((JValue)token).Value, System.Globalization.CultureInfo.InvariantCulture);
            case JTokenType.Boolean:
                return (bool)((JValue)token).Value;
            case JTokenType.Null:
            case JTokenType.Undefined:
                return null;
            default:
                return Convert.ToString(((JValue)token).Value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
