// Stand-in for Prime31.Utils (Prime31 plugins): logObject prints an object (dictionaries and lists
// expanded) to the log.
using System.Collections;
using System.Text;
using UnityEngine;

namespace Prime31
{
    public static class Utils
    {
        public static void logObject(object obj)
        {
            var sb = new StringBuilder();
            Escribir(sb, obj, 0);
            Debug.Log(sb.ToString());
        }

        private static void Escribir(StringBuilder sb, object obj, int nivel)
        {
            string sangria = new string(' ', nivel * 2);
            var dic = obj as IDictionary;
            var lista = obj as IList;
            if (dic != null)
            {
                sb.Append("{\n");
                foreach (DictionaryEntry e in dic)
                {
                    sb.Append(sangria).Append("  ").Append(e.Key).Append(": ");
                    Escribir(sb, e.Value, nivel + 1);
                    sb.Append('\n');
                }
                sb.Append(sangria).Append('}');
            }
            else if (lista != null && !(obj is string))
            {
                sb.Append("[\n");
                foreach (object o in lista)
                {
                    sb.Append(sangria).Append("  ");
                    Escribir(sb, o, nivel + 1);
                    sb.Append('\n');
                }
                sb.Append(sangria).Append(']');
            }
            else
            {
                sb.Append(obj == null ? "null" : obj.ToString());
            }
        }
    }
}
