// The typed commands of the example (Unity's part: showing the screen, touching buttons, typing, time passing).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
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
            if (escena == "Preloader")
            {
                // The Preloader stops on its own notice (a new version to download) instead of a progress text
                Preloader preloader = UnityEngine.Object.FindObjectOfType<Preloader>();
                return preloader != null && preloader.lbEstado.text.Length > 0 && !preloader.lbEstado.text.Contains("...");
            }
            if (escena == "LoadScene" || StateManager.Instance == null)
            {
                return false;
            }
            string estado = StateManager.Instance.currentState;
            return !string.IsNullOrEmpty(estado) && estado != "GUILogin";
        }
    }

    /// <summary>
    /// Typed commands, one per line:
    ///   ver                          the scene, the current state and every active object as a tree (and the OnGUI controls)
    ///   pulsar Mensaje [objeto [arg]] send the message (e.g. OnCerrar, OnPress true, OnDrag -300,0) to the current state's
    ///                                object or to the named object; or click the OnGUI button with that text
    ///   escribir objeto texto        type the text into the UIInput on that object (and submit it), or into OnGUI field n
    ///   tocar x,y[,dx,dy]... [s]     fingers on the screen at those points (moving dx,dy each frame) for s seconds, then lifted
    ///   deslizar objeto valor        move the UISlider on that object to the value (0 to 1)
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
                    case "tocar":
                        if (partes.Length < 2 || !partes[1].Contains(',')) return "uso: tocar x,y[,dx,dy] [x,y[,dx,dy]...] [segundos]";
                        return Tocar(linea.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).Skip(1).ToArray());
                    case "deslizar":
                        if (partes.Length < 3) return "uso: deslizar <objeto> <valor de 0 a 1>";
                        return Deslizar(partes[1], Numeros(partes[2])[0]);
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
                        return "orden desconocida: " + orden + " (ver, pulsar, escribir, tocar, deslizar, esperar, salir)";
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
            string[] gui = EngineHost.ControlesGUI();
            if (gui.Length > 0)
            {
                sb.AppendLine("OnGUI:").AppendLine("  " + string.Join("\n  ", gui));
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

        /// <summary>Sends the message (with the last word as its argument when the rest names no object) to the named object,
        /// or to the current state's object, as UIButtonMessage / UICamera do; or clicks the OnGUI button with that text.</summary>
        public string Pulsar(string mensaje, string objeto)
        {
            string boton = (mensaje + " " + objeto).Trim();
            if (EngineHost.ControlesGUI().Contains("[botón " + boton + "]"))
            {
                EngineHost.PulsarGUI(boton);
                EngineHost.Step();
                return "ok";
            }
            string argumento = null;
            if (objeto != null && objeto.Contains(' ') && Buscar(objeto) == null)
            {
                argumento = objeto.Substring(objeto.LastIndexOf(' ') + 1);
                objeto = objeto.Substring(0, objeto.LastIndexOf(' '));
            }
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
            if (argumento == null)
            {
                destino.SendMessage(mensaje, SendMessageOptions.RequireReceiver);
            }
            else
            {
                destino.SendMessage(mensaje, Argumento(destino, mensaje, argumento), SendMessageOptions.RequireReceiver);
            }
            return "ok";
        }

        /// <summary>The typed argument as the receiver's parameter takes it: a vector (x,y[,z]), a bool, a number or text.</summary>
        static object Argumento(GameObject destino, string mensaje, string texto)
        {
            Type tipo = destino.GetComponents<MonoBehaviour>()
                .SelectMany(c => c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(m => m.Name == mensaje && m.GetParameters().Length == 1)
                .Select(m => m.GetParameters()[0].ParameterType).FirstOrDefault() ?? typeof(string);
            if (tipo == typeof(Vector2) || tipo == typeof(Vector3))
            {
                float[] v = Numeros(texto + ",0");
                Vector3 vector = new Vector3(v[0], v[1], v[2]);
                return tipo == typeof(Vector2) ? (object)(Vector2)vector : vector;
            }
            return Convert.ChangeType(texto, tipo, CultureInfo.InvariantCulture);
        }

        static float[] Numeros(string texto)
        {
            return texto.Split(',').Select(n => float.Parse(n, NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray();
        }

        /// <summary>Fingers on the screen at x,y (x,y,dx,dy: moving dx,dy each frame) for the seconds given last (one frame
        /// if none): down the first frame, held or moving the next ones, lifted the last; Input reads them as a phone's.</summary>
        public string Tocar(string[] args)
        {
            List<float[]> dedos = args.Where(a => a.Contains(',')).Select(a => Numeros(a + ",0,0")).ToList();
            int frames = Math.Max(1, (int)Math.Round((args.Length > dedos.Count ? Numeros(args.Last())[0] : 0f) * 30f));
            for (int i = 0; i <= frames; i++)
            {
                EngineHost.SetTouches(dedos.Select((d, dedo) => new Touch
                {
                    fingerId = dedo,
                    position = new Vector2(d[0] + d[2] * i, d[1] + d[3] * i),
                    deltaPosition = new Vector2(d[2], d[3]),
                    deltaTime = 1f / 30f,
                    tapCount = 1,
                    phase = i == 0 ? TouchPhase.Began : i == frames ? TouchPhase.Ended : d[2] != 0f || d[3] != 0f ? TouchPhase.Moved : TouchPhase.Stationary
                }).ToArray());
                EngineHost.Step();
            }
            EngineHost.SetTouches();
            return "ok";
        }

        /// <summary>Moves the UISlider on that object (or under it) to the value; the slider tells its receiver.</summary>
        public string Deslizar(string objeto, float valor)
        {
            UISlider slider = Componente<UISlider>(objeto);
            if (slider == null)
            {
                return "no hay ningún deslizador activo llamado " + objeto;
            }
            slider.sliderValue = valor;
            return "ok";
        }

        /// <summary>Types the text into the UIInput on that object and submits it (Enter), or into the OnGUI field of that number.</summary>
        public string Escribir(string objeto, string texto)
        {
            if (EngineHost.ControlesGUI().Any(c => c.StartsWith("[campo " + objeto + " ")))
            {
                EngineHost.EscribirGUI(int.Parse(objeto), texto);
                EngineHost.Step();
                return "ok";
            }
            UIInput input = Componente<UIInput>(objeto);
            if (input == null)
            {
                return "no hay ninguna entrada de texto activa llamada " + objeto;
            }
            input.text = texto;
            input.Submit();
            return "ok";
        }

        /// <summary>The T on the active object of that name or path, or else under it (null if none).</summary>
        static T Componente<T>(string objeto) where T : Component
        {
            GameObject go = Buscar(objeto);
            return go == null ? null : go.GetComponents<Component>().OfType<T>().FirstOrDefault() ?? go.GetComponentsInChildren<T>().FirstOrDefault();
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
