// Stand-in for JsonFx.Json 1.x (JsonFx JSON reader/writer): hands the work on to Newtonsoft.Json 13,
// keeping the JsonFx rules the game relies on (see the notes on each type).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace JsonFx.Json
{
    /// <summary>Marks a field or property to be (de)serialized (needed on members of a [JsonOptIn] class).</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class JsonMemberAttribute : Attribute
    {
    }

    /// <summary>The member is neither written nor read.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public class JsonIgnoreAttribute : Attribute
    {
    }

    /// <summary>Only the members marked [JsonMember] of this class are (de)serialized.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false)]
    public class JsonOptInAttribute : Attribute
    {
    }

    /// <summary>Gives the member (or enum value) another name in the JSON text.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Enum | AttributeTargets.Class, AllowMultiple = false)]
    public class JsonNameAttribute : Attribute
    {
        private string jsonName;

        public JsonNameAttribute() { }
        public JsonNameAttribute(string jsonName) { this.jsonName = jsonName; }

        public string Name
        {
            get { return jsonName; }
            set { jsonName = value; }
        }
    }

    /// <summary>Reads JSON text. Objects read into an `object` slot become Dictionary&lt;string, object&gt;,
    /// arrays become object[], numbers int / long / double, as JsonFx does. Members are matched by name
    /// without regard to case; JSON members with no counterpart are skipped; null or empty text gives default.</summary>
    public class JsonReader
    {
        public static T Deserialize<T>(string value)
        {
            object resultado = Deserialize(value, typeof(T));
            return resultado == null ? default(T) : (T)resultado;
        }

        public static object Deserialize(string value, Type type)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;
            if (type == null || type == typeof(object))
            {
                JToken token = Leer(value);
                return ConversorJsonFx.AValorPlano(token);
            }
            return JsonConvert.DeserializeObject(value, type, AjustesJsonFx.Lectura);
        }

        internal static JToken Leer(string value)
        {
            using (var lector = new JsonTextReader(new System.IO.StringReader(value)))
            {
                lector.DateParseHandling = DateParseHandling.None;
                lector.FloatParseHandling = FloatParseHandling.Double;
                return JToken.ReadFrom(lector);
            }
        }
    }

    /// <summary>Writes JSON text: public fields and public read/write properties, null members included,
    /// enums by name (JsonFx style), [JsonOptIn]/[JsonMember]/[JsonIgnore]/[JsonName] honoured.</summary>
    public class JsonWriter
    {
        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value, AjustesJsonFx.Escritura);
        }
    }

    internal static class AjustesJsonFx
    {
        internal static readonly JsonSerializerSettings Lectura = new JsonSerializerSettings
        {
            ContractResolver = new ResolutorJsonFx(),
            MissingMemberHandling = MissingMemberHandling.Ignore,
            NullValueHandling = NullValueHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            FloatParseHandling = FloatParseHandling.Double,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            Converters = new List<JsonConverter> { new ConversorJsonFx(), new TextoConversor(), new StringEnumConverter() },
        };

        internal static readonly JsonSerializerSettings Escritura = new JsonSerializerSettings
        {
            ContractResolver = new ResolutorJsonFx(),
            NullValueHandling = NullValueHandling.Include,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Formatting = Formatting.None,
            Converters = new List<JsonConverter> { new StringEnumConverter() },
        };
    }

    /// <summary>Which members JsonFx sees: public fields and public read/write properties;
    /// in a [JsonOptIn] type only [JsonMember] ones; never [JsonIgnore] ones; [JsonName] renames.</summary>
    internal class ResolutorJsonFx : DefaultContractResolver
    {
        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            IList<JsonProperty> propiedades = base.CreateProperties(type, memberSerialization);
            bool optIn = type.IsDefined(typeof(JsonOptInAttribute), true);
            foreach (JsonProperty propiedad in propiedades)
            {
                IAttributeProvider atributos = propiedad.AttributeProvider;
                JsonNameAttribute nombre = null;
                bool ignorar = false, miembro = false;
                if (atributos != null)
                {
                    foreach (Attribute a in atributos.GetAttributes(true))
                    {
                        if (a is JsonNameAttribute) nombre = (JsonNameAttribute)a;
                        else if (a is JsonIgnoreAttribute) ignorar = true;
                        else if (a is JsonMemberAttribute) miembro = true;
                    }
                }
                if (nombre != null && !string.IsNullOrEmpty(nombre.Name))
                    propiedad.PropertyName = nombre.Name;
                if (optIn && !miembro)
                    ignorar = true;
                // JsonFx only sees properties it can both read and write.
                if (!propiedad.Readable || !propiedad.Writable)
                    ignorar = true;
                if (ignorar)
                    propiedad.Ignored = true;
            }
            return propiedades;
        }
    }

    /// <summary>Fills every `object` slot (members, Dictionary&lt;string, object&gt; values, object[] items,
    /// Hashtable, ArrayList) the way JsonFx does.</summary>
    internal class ConversorJsonFx : JsonConverter
    {
        public override bool CanWrite { get { return false; } }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(object) || objectType == typeof(Hashtable) || objectType == typeof(ArrayList);
        }

        public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            object valor = AValorPlano(JToken.Load(reader));
            if (objectType == typeof(Hashtable))
            {
                var dic = valor as Dictionary<string, object>;
                if (dic == null) return null;
                var tabla = new Hashtable();
                foreach (var par in dic) tabla[par.Key] = par.Value;
                return tabla;
            }
            if (objectType == typeof(ArrayList))
            {
                var arr = valor as object[];
                return arr == null ? null : new ArrayList(arr);
            }
            return valor;
        }

        public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        /// <summary>The JSON value as plain objects; as MiniJSON (Prime31) gives them: Hashtable, ArrayList, numbers as double.</summary>
        internal static object AValorPlano(JToken token, bool comoMiniJson = false)
        {
            if (token == null)
                return null;
            switch (token.Type)
            {
                case JTokenType.Object:
                    IDictionary dic = comoMiniJson ? new Hashtable() : new Dictionary<string, object>();
                    foreach (JProperty p in ((JObject)token).Properties())
                        dic[p.Name] = AValorPlano(p.Value, comoMiniJson);
                    return dic;
                case JTokenType.Array:
                    var arr = (JArray)token;
                    var lista = new object[arr.Count];
                    for (int i = 0; i < arr.Count; i++)
                        lista[i] = AValorPlano(arr[i], comoMiniJson);
                    return comoMiniJson ? new ArrayList(lista) : lista;
                case JTokenType.Integer:
                    object v = ((JValue)token).Value;
                    if (v is System.Numerics.BigInteger)
                        return (double)(System.Numerics.BigInteger)v;
                    long l = Convert.ToInt64(v);
                    if (comoMiniJson)
                        return (double)l;
                    if (l >= int.MinValue && l <= int.MaxValue)
                        return (int)l;
                    return l;
                case JTokenType.Float:
                    return Convert.ToDouble(((JValue)token).Value);
                case JTokenType.Boolean:
                    return (bool)((JValue)token).Value;
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    object valor = ((JValue)token).Value;
                    return valor == null ? null : Convert.ToString(valor, System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }

    /// <summary>A string slot that receives a JSON object or array keeps that part's JSON text.</summary>
    internal class TextoConversor : JsonConverter
    {
        public override bool CanWrite { get { return false; } }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(string);
        }

        public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            switch (reader.TokenType)
            {
                case JsonToken.Null:
                case JsonToken.Undefined:
                    return null;
                case JsonToken.StartObject:
                case JsonToken.StartArray:
                    return JToken.Load(reader).ToString(Formatting.None);
                case JsonToken.Boolean:
                    return ((bool)reader.Value) ? "true" : "false";
                default:
                    return Convert.ToString(reader.Value, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
