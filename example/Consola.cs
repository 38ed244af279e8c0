// The typed commands of the example (Unity's part: showing the screen, touching buttons, typing, time passing).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Start of the game as Unity's player does it: settings (master URL), scene table, first scene, frames.
    /// </summary>
    public static class Arranque
    {
        /// <summary>
        /// Points the game's settings at the master server, registers the scene table, loads "Preloader" and runs
        /// frames until the first screen (a state other than the Login router, or FatalError) shows.
        /// Returns false if it didn't within maxSegundos of game time.
        /// </summary>
        public static bool Iniciar(string masterUrl, float maxSegundos = 120f)
        {
            return Iniciar(masterUrl, "Preloader", maxSegundos);
        }

        /// <summary>
        /// Same, starting from another scene (the dev starts "EnvSelector" / "DeveloperPanel", which load "Preloader"
        /// themselves): then only a few frames run.
        /// </summary>
        public static bool Iniciar(string masterUrl, string primeraEscena, float maxSegundos = 120f)
        {
            BALF_Settings.Instance.MasterURL = masterUrl;
            Escenas.Registrar();
            EngineHost.LoadScene(primeraEscena);
            if (primeraEscena != "Preloader")
            {
                EngineHost.Run(0.2f);
                return true;
            }
            if (!EngineHost.RunUntil(PrimeraPantalla, maxSegundos))
            {
                return false;
            }
            // A second more, so that the requests the first screen starts (resources...) are answered
            EngineHost.Run(1f);
            return true;
        }

        /// <summary>True when a screen is up: a state of a scene (not the Login router) or the FatalError scene.</summary>
        public static bool PrimeraPantalla()
        {
            string escena = Application.loadedLevelName;
            if (escena == "FatalError")
            {
                return true;
            }
            if (escena == "Preloader" || escena == "LoadScene" || StateManager.Instance == null)
            {
                return false;
            }
            string estado = StateManager.Instance.currentState;
            return !string.IsNullOrEmpty(estado) && estado != "GUILogin";
        }
    }

    /// <summary>
    /// Typed commands, one per line:
    ///   ver                          the scene, the current state and every active object as a tree
    ///   pulsar Mensaje [objeto]      send the message (e.g. OnCerrar) to the current state's object or to the named object
    ///   escribir objeto texto        type the text into the UIInput on that object (and submit it)
    ///   esperar segundos             let that much game time pass (frames)
    ///   salir                        quit
    /// </summary>
    public class Consola
    {
        /// <summary>True after "salir".</summary>
        public bool Terminado { get; private set; }

        /// <summary>Runs one command line and returns what it prints.</summary>
        public string Ejecutar(string linea)
        {
            linea = (linea ?? string.Empty).Trim();
            if (linea.Length == 0)
            {
                return string.Empty;
            }
            string[] partes = linea.Split(new[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
            string orden = partes[0].ToLowerInvariant();
            try
            {
                switch (orden)
                {
                    case "ver":
                        return Ver();
                    case "pulsar":
                        if (partes.Length < 2) return "uso: pulsar <Mensaje> [objeto]";
                        return Pulsar(partes[1], partes.Length > 2 ? partes[2] : null);
                    case "escribir":
                        if (partes.Length < 2) return "uso: escribir <objeto> <texto>";
                        return Escribir(partes[1], partes.Length > 2 ? partes[2] : string.Empty);
                    case "esperar":
                        float s;
                        if (partes.Length < 2 || !float.TryParse(partes[1], NumberStyles.Float, CultureInfo.InvariantCulture, out s))
                            return "uso: esperar <segundos>";
                        EngineHost.Run(s);
                        return "ok";
                    case "salir":
                        Terminado = true;
                        return "adiós";
                    default:
                        return "orden desconocida: " + orden + " (ver, pulsar, escribir, esperar, salir)";
                }
            }
            catch (Exception ex)
            {
                return "error: " + ex.Message;
            }
        }

        /// <summary>The screen: scene, state, and the active objects as a tree with what their widgets show.</summary>
        public string Ver()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("escena: ").Append(Application.loadedLevelName);
            if (StateManager.Instance != null)
            {
                sb.Append("  estado: ").Append(StateManager.Instance.currentState ?? "-");
            }
            sb.AppendLine();
            foreach (Transform raiz in Raices())
            {
                Arbol(raiz, 0, sb);
            }
            return sb.ToString().TrimEnd();
        }

        static IEnumerable<Transform> Raices()
        {
            return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null && t.gameObject.activeSelf);
        }

        static void Arbol(Transform t, int nivel, StringBuilder sb)
        {
            if (!t.gameObject.activeSelf)
            {
                return;
            }
            sb.Append(new string(' ', nivel * 2)).Append(t.name);
            string contenido = Contenido(t.gameObject);
            if (contenido.Length > 0)
            {
                sb.Append("  ").Append(contenido);
            }
            sb.AppendLine();
            foreach (Transform hijo in t)
            {
                Arbol(hijo, nivel + 1, sb);
            }
        }

        /// <summary>What the widgets of an object show: label text, sprite name, texture name, checkbox, input.</summary>
        static string Contenido(GameObject go)
        {
            // GetComponents, not GetComponent<T>: asking a placeholder for a component it lacks would add it
            List<string> partes = new List<string>();
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c is UIInput input)
                {
                    partes.Add("[input \"" + input.text + "\"]");
                }
                else if (c is UILabel label && !string.IsNullOrEmpty(label.text))
                {
                    partes.Add("\"" + label.text.Replace("\n", "\\n") + "\"");
                }
                else if (c is UISprite sprite && !string.IsNullOrEmpty(sprite.spriteName))
                {
                    partes.Add("[sprite " + sprite.spriteName + "]");
                }
                else if (c is UITexture textura && textura.mainTexture != null)
                {
                    partes.Add("[textura " + textura.mainTexture.name + "]");
                }
                else if (c is UICheckbox check)
                {
                    partes.Add(check.isChecked ? "[x]" : "[ ]");
                }
            }
            return string.Join(" ", partes);
        }

        /// <summary>Sends the message to the named object, or to the current state's object, as UIButtonMessage does.</summary>
        public string Pulsar(string mensaje, string objeto)
        {
            GameObject destino;
            if (string.IsNullOrEmpty(objeto))
            {
                if (StateManager.Instance == null || string.IsNullOrEmpty(StateManager.Instance.currentState))
                {
                    return "no hay estado actual: di a qué objeto (pulsar <Mensaje> <objeto>)";
                }
                destino = StateManager.Instance.GetStateObject(StateManager.Instance.currentState);
            }
            else
            {
                destino = Buscar(objeto);
            }
            if (destino == null)
            {
                return "no hay ningún objeto activo llamado " + objeto;
            }
            destino.SendMessage(mensaje, SendMessageOptions.RequireReceiver);
            return "ok";
        }

        /// <summary>Types the text into the UIInput on that object and submits it (Enter).</summary>
        public string Escribir(string objeto, string texto)
        {
            GameObject go = Buscar(objeto);
            if (go == null)
            {
                return "no hay ningún objeto activo llamado " + objeto;
            }
            UIInput input = go.GetComponents<Component>().OfType<UIInput>().FirstOrDefault()
                            ?? go.GetComponentsInChildren<UIInput>().FirstOrDefault();
            if (input == null)
            {
                return objeto + " no tiene un UIInput";
            }
            input.text = texto;
            input.Submit();
            return "ok";
        }

        /// <summary>Active object by name or path (a/b/c).</summary>
        public static GameObject Buscar(string nombre)
        {
            GameObject go = GameObject.Find(nombre);
            if (go != null)
            {
                return go;
            }
            foreach (Transform raiz in Raices())
            {
                Transform t = BuscarEn(raiz, nombre);
                if (t != null)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        static Transform BuscarEn(Transform t, string nombre)
        {
            if (!t.gameObject.activeSelf)
            {
                return null;
            }
            if (t.name == nombre)
            {
                return t;
            }
            foreach (Transform hijo in t)
            {
                Transform r = BuscarEn(hijo, nombre);
                if (r != null)
                {
                    return r;
                }
            }
            return null;
        }
    }
}
