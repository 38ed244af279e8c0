// Stand-in for the game's server (BALF master server and game server): plain, answers the client's
// form posts (seccion/task) in the envelope ComunRed reads, from one player's state kept in memory.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servidor
{
    /// <summary>Error de juego: se contesta en el sobre con status 0 y error.codigo distinto de 0.</summary>
    public class ErrorJuego : Exception
    {
        public int Codigo;
        public string Titulo;
        /// <summary>ErrorRedBase.tipoespecial (EErroresEspeciales: 1 energía, 3 tickets): el cliente abre la recarga en vez del mensaje.</summary>
        public int? TipoEspecial;

        public ErrorJuego(int codigo, string mensaje, string titulo = null) : base(mensaje)
        {
            Codigo = codigo;
            Titulo = titulo;
        }
    }

    /// <summary>Una petición del cliente: campos del formulario, estado del jugador y hora.</summary>
    public class Peticion
    {
        public ServidorJuego Servidor;
        public JObject Estado;
        public Dictionary<string, string> Campos = new Dictionary<string, string>();
        public Dictionary<string, byte[]> Ficheros = new Dictionary<string, byte[]>();
        public string Seccion;
        public string Tarea;
        public long Ahora;
        /// <summary>True si la petición viene de la cuenta conocida (dispositivo registrado, ticket válido o cuentaParaTodos).</summary>
        public bool DeLaCuenta;
        /// <summary>Aviso que acompaña a una respuesta correcta (error.codigo 0 con título/mensaje).</summary>
        public string AvisoTitulo;
        public string AvisoMensaje;

        public string Texto(string campo, string defecto = null)
        {
            string v;
            return Campos.TryGetValue(campo, out v) ? v : defecto;
        }

        public int Entero(string campo, int defecto = 0)
        {
            int v;
            string t = Texto(campo);
            return t != null && int.TryParse(t.Trim(), out v) ? v : defecto;
        }

        public string DeviceUid { get { return Texto("deviceuid", string.Empty); } }

        public void Aviso(string clave)
        {
            JObject m = Reglas.Mensaje(Estado, clave);
            AvisoTitulo = (string)m["titulo"];
            AvisoMensaje = (string)m["mensaje"];
        }
    }

    /// <summary>Un manejador de "seccion/task": lee la petición y el estado, aplica los cambios y devuelve la respuesta.</summary>
    public delegate JToken Manejador(Peticion p);

    public class ServidorJuego
    {
        readonly object cerrojo = new object();
        readonly Dictionary<string, Manejador> manejadores = new Dictionary<string, Manejador>();
        readonly HashSet<string> sinCuenta = new HashSet<string>();
        HttpListener escucha;
        Thread hilo;
        int puerto;

        /// <summary>Estado del jugador (y de la cuenta, la configuración y el catálogo). Bloquear con <see cref="Cerrojo"/> si se toca con el servidor en marcha.</summary>
        public JObject Estado { get; private set; }
        public object Cerrojo { get { return cerrojo; } }
        /// <summary>ServerStatusCode a contestar en todos los sobres (0 normalmente): "status" de los datos.</summary>
        public int StatusForzado { get { return (int?)Estado["status"] ?? 0; } set { Estado["status"] = value; } }
        /// <summary>1 normalmente; 0 = servidor cerrado por mantenimiento: "open" de los datos.</summary>
        public int OpenForzado { get { return (int?)Estado["open"] ?? 1; } set { Estado["open"] = value; } }
        public int Puerto { get { return puerto; } }
        public string UrlBase { get { return "http://127.0.0.1:" + puerto + "/"; } }
        /// <summary>URL del master server (el cliente le añade "/index.php").</summary>
        public string UrlMaster { get { return UrlBase + "master"; } }
        /// <summary>URL del servidor de juego (ComunRed.BaseURL, se usa tal cual para el POST).</summary>
        public string UrlJuego { get { return UrlBase + Franquicia + "/index.php"; } }
        string Franquicia { get { return (string)Estado["franquicia"] ?? "balf"; } }

        public ServidorJuego(string rutaDatos = null)
        {
            Estado = JObject.Parse(LeerDatos(rutaDatos));
            AreaConfig.Registrar(this);
            AreaRegistro.Registrar(this);
            AreaJugador.Registrar(this);
            AreaEquipacion.Registrar(this);
            AreaMensajes.Registrar(this);
            AreaMisiones.Registrar(this);
            AreaTienda.Registrar(this);
            AreaVarios.Registrar(this);
            AreaRetos.Registrar(this);
            AreaTorneos.Registrar(this);
            AreaLigas.Registrar(this);
            AreaCarrera.Registrar(this);
            AreaCrafting.Registrar(this);
            AreaMundial.Registrar(this);
            AreaVisitas.Registrar(this);
            AreaSobres.Registrar(this);
        }

        static string LeerDatos(string ruta)
        {
            if (!string.IsNullOrEmpty(ruta))
                return File.ReadAllText(ruta);

            string junto = Path.Combine(AppContext.BaseDirectory, "datos.json");
            if (File.Exists(junto))
                return File.ReadAllText(junto);

            using (Stream s = typeof(ServidorJuego).Assembly.GetManifestResourceStream("Servidor.datos.json"))
            using (StreamReader r = new StreamReader(s, Encoding.UTF8))
                return r.ReadToEnd();
        }

        /// <summary>Añade el manejador de "seccion/task". requiereCuenta=false para las llamadas de antes de tener cuenta.</summary>
        public void Registrar(string seccionTarea, Manejador m, bool requiereCuenta = true)
        {
            manejadores[seccionTarea] = m;
            if (!requiereCuenta)
                sinCuenta.Add(seccionTarea);
        }

        public IEnumerable<string> Tareas { get { return manejadores.Keys; } }

        /// <summary>Arranca en 127.0.0.1 en el puerto dado (0 = uno libre) y devuelve el puerto.</summary>
        public int Iniciar(int puerto = 0)
        {
            for (int intento = 0; ; intento++)
            {
                int p = puerto != 0 ? puerto : PuertoLibre();
                HttpListener h = new HttpListener();
                h.Prefixes.Add("http://127.0.0.1:" + p + "/");
                try
                {
                    h.Start();
                }
                catch (HttpListenerException)
                {
                    h.Close();
                    if (puerto != 0 || intento > 5)
                        throw;
                    continue;
                }
                escucha = h;
                this.puerto = p;
                break;
            }

            hilo = new Thread(Bucle) { IsBackground = true, Name = "Servidor" };
            hilo.Start();
            return this.puerto;
        }

        static int PuertoLibre()
        {
            TcpListener t = new TcpListener(IPAddress.Loopback, 0);
            t.Start();
            int p = ((IPEndPoint)t.LocalEndpoint).Port;
            t.Stop();
            return p;
        }

        public void Detener()
        {
            HttpListener h = escucha;
            escucha = null;
            if (h != null)
            {
                h.Close();
            }
            if (hilo != null && hilo != Thread.CurrentThread)
                hilo.Join(2000);
            hilo = null;
        }

        void Bucle()
        {
            while (true)
            {
                HttpListener h = escucha;
                if (h == null)
                    return;
                HttpListenerContext ctx;
                try
                {
                    ctx = h.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Atender(ctx));
            }
        }

        void Atender(HttpListenerContext ctx)
        {
            try
            {
                string ruta = ctx.Request.Url.AbsolutePath.TrimEnd('/');
                if (ruta.StartsWith("/cdn/", StringComparison.Ordinal))
                {
                    // CDN de imágenes: el arte no está, cada imagen es un PNG en blanco
                    byte[] png = Cdn(Uri.UnescapeDataString(ruta.Substring(5)).TrimStart('/'));
                    ctx.Response.StatusCode = 200;
                    ctx.Response.ContentType = "image/png";
                    ctx.Response.ContentLength64 = png.Length;
                    ctx.Response.OutputStream.Write(png, 0, png.Length);
                    ctx.Response.OutputStream.Close();
                    return;
                }
                Dictionary<string, string> campos;
                Dictionary<string, byte[]> ficheros;
                Formulario.Leer(ctx.Request, out campos, out ficheros);

                string texto;
                int codigo = 200;
                if (ruta == "/master" || ruta.StartsWith("/master/", StringComparison.Ordinal))
                    texto = Master(campos);
                else if (ruta == AreaSoporte.Ruta)
                    texto = AreaSoporte.Crear(this, campos);
                else if (ruta.EndsWith("index.php", StringComparison.Ordinal) || ctx.Request.HttpMethod == "POST")
                    texto = Procesar(campos, ficheros);
                else
                {
                    codigo = 404;
                    texto = "not found";
                }

                byte[] bytes = Encoding.UTF8.GetBytes(texto);
                ctx.Response.StatusCode = codigo;
                ctx.Response.ContentType = codigo == 200 ? "application/json; charset=utf-8" : "text/plain";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.OutputStream.Close();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Servidor: error atendiendo " + ctx.Request.Url + ": " + ex);
                try { ctx.Response.StatusCode = 500; ctx.Response.Close(); } catch (Exception) { }
            }
        }

        /// <summary>Master server: versión obsoleta y la URL raíz del servidor de juego.</summary>
        public string Master(Dictionary<string, string> campos)
        {
            lock (cerrojo)
            {
                // El último formulario recibido (entorno y conector van cifrados por el cliente)
                Estado["peticion_master"] = JObject.FromObject(campos);
                string version;
                campos.TryGetValue("version", out version);
                JObject master = (JObject)Estado["master"] ?? new JObject();
                bool obsoleta = Reglas.VersionMenor(version, (string)master["versionminima"]);
                JObject loc = (JObject)Estado["localizacion"];
                JObject r = new JObject
                {
                    ["version_obsoleta"] = obsoleta,
                    ["URL_RAIZ"] = UrlJuego,
                    ["URL_DOWNLOAD"] = (string)master["URL_DOWNLOAD"] ?? string.Empty,
                    ["localizacion"] = new JObject { ["diccionario"] = loc != null ? loc["diccionario"] : new JObject() }
                };
                return r.ToString(Formatting.None);
            }
        }

        /// <summary>GET /cdn/&lt;ruta&gt;: cuenta la petición en Estado["cdn"][ruta] y devuelve la imagen en blanco.</summary>
        public byte[] Cdn(string rutaImagen)
        {
            lock (cerrojo)
            {
                JObject cdn = Estado["cdn"] as JObject;
                if (cdn == null)
                    Estado["cdn"] = cdn = new JObject();
                cdn[rutaImagen] = (int)(cdn[rutaImagen] ?? 0) + 1;
            }
            return PngEnBlanco;
        }

        /// <summary>PNG RGBA de 16x16 en blanco opaco (más de 8x8: el cliente toma las de 8x8 o menos por el icono por defecto).</summary>
        static readonly byte[] PngEnBlanco = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAFklEQVR42mP4TyFgGDVg1IBRA4aLAQBdePwurSGpXgAAAABJRU5ErkJggg==");

        /// <summary>Servidor de juego: ejecuta el manejador de seccion/task y envuelve la respuesta en el sobre (RespuestaBase).</summary>
        public string Procesar(Dictionary<string, string> campos, Dictionary<string, byte[]> ficheros = null)
        {
            Stopwatch reloj = Stopwatch.StartNew();
            lock (cerrojo)
            {
                Peticion p = new Peticion
                {
                    Servidor = this,
                    Estado = Estado,
                    Campos = campos,
                    Ficheros = ficheros ?? new Dictionary<string, byte[]>(),
                    Seccion = campos.ContainsKey("seccion") ? campos["seccion"] : string.Empty,
                    Tarea = campos.ContainsKey("task") ? campos["task"] : string.Empty,
                    Ahora = DateTimeOffset.UtcNow.ToUnixTimeSeconds()
                };
                p.DeLaCuenta = Reglas.EsDeLaCuenta(Estado, p.DeviceUid, p.Texto("ticket"));
                string clave = p.Seccion + "/" + p.Tarea;

                int status = StatusForzado;
                int open = OpenForzado;
                if (status == 0 && open == 0)
                    status = -1; // CLOSED_GAME: cerrado por mantenimiento, no se ejecuta nada

                JToken respuesta = null;
                JObject error = new JObject { ["codigo"] = 0 };
                Manejador m;

                if (status != 0)
                {
                    error["codigo"] = status;
                }
                else if (!manejadores.TryGetValue(clave, out m))
                {
                    Console.WriteLine("Servidor: seccion/task desconocida: " + clave);
                    error["codigo"] = -7;
                    error["titulo"] = "ERROR";
                    error["mensaje"] = "Sección desconocida: " + clave;
                }
                else if (!p.DeLaCuenta && !sinCuenta.Contains(clave))
                {
                    status = -2; // USER_NOT_EXISTS: dispositivo sin cuenta
                    error["codigo"] = -2;
                }
                else
                {
                    try
                    {
                        respuesta = m(p);
                        if (p.AvisoTitulo != null || p.AvisoMensaje != null)
                        {
                            error["titulo"] = p.AvisoTitulo;
                            error["mensaje"] = p.AvisoMensaje;
                        }
                    }
                    catch (ErrorJuego e)
                    {
                        error["codigo"] = e.Codigo;
                        error["mensaje"] = e.Message;
                        error["titulo"] = e.Titulo ?? "ERROR";
                        if (e.TipoEspecial.HasValue)
                            error["tipoespecial"] = e.TipoEspecial.Value;
                        respuesta = null;
                    }
                }

                bool conCuenta = status == 0 && Reglas.EsDeLaCuenta(Estado, p.DeviceUid, p.Texto("ticket"));
                JObject sobre = new JObject
                {
                    ["status"] = status,
                    ["open"] = open,
                    ["error"] = error,
                    ["respuesta"] = respuesta == null ? "null" : respuesta.ToString(Formatting.None),
                    ["user"] = conCuenta ? (int?)Reglas.IdUsuario(Estado) : 0,
                    ["cambiomision"] = conCuenta && Reglas.HayMisionesAcabadas(Estado),
                    ["fixligas"] = 0,
                    ["recursos"] = conCuenta ? Reglas.Recursos(Estado, p.Ahora) : null,
                    ["banners"] = conCuenta ? Estado["banners"] : null,
                    ["sinpublicidad"] = conCuenta && (bool?)Estado["sinpublicidad"] == true,
                    ["requesttime"] = (float)reloj.Elapsed.TotalSeconds,
                    ["requesttask"] = p.Tarea,
                    ["requestsection"] = p.Seccion
                };
                if (conCuenta)
                    Reglas.LimpiarSubidaNivel(Estado);
                return sobre.ToString(Formatting.None);
            }
        }
    }

    /// <summary>Lectura de los campos de un POST (urlencoded o multipart, como los manda WWWForm) y de la query.</summary>
    static class Formulario
    {
        public static void Leer(HttpListenerRequest req, out Dictionary<string, string> campos, out Dictionary<string, byte[]> ficheros)
        {
            campos = new Dictionary<string, string>();
            ficheros = new Dictionary<string, byte[]>();
            if (!string.IsNullOrEmpty(req.Url.Query))
                LeerUrlEncoded(req.Url.Query.TrimStart('?'), campos);
            if (!req.HasEntityBody)
                return;

            byte[] cuerpo;
            using (MemoryStream ms = new MemoryStream())
            {
                req.InputStream.CopyTo(ms);
                cuerpo = ms.ToArray();
            }

            string tipo = req.ContentType ?? string.Empty;
            int b = tipo.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (tipo.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase) && b >= 0)
                LeerMultipart(cuerpo, tipo.Substring(b + 9).Trim('"'), campos, ficheros);
            else
                LeerUrlEncoded(Encoding.UTF8.GetString(cuerpo), campos);
        }

        public static void LeerUrlEncoded(string texto, Dictionary<string, string> campos)
        {
            foreach (string par in texto.Split('&'))
            {
                if (par.Length == 0)
                    continue;
                int i = par.IndexOf('=');
                string k = i < 0 ? par : par.Substring(0, i);
                string v = i < 0 ? string.Empty : par.Substring(i + 1);
                campos[Decodificar(k)] = Decodificar(v);
            }
        }

        static string Decodificar(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }

        static void LeerMultipart(byte[] cuerpo, string limite, Dictionary<string, string> campos, Dictionary<string, byte[]> ficheros)
        {
            // Latin1 conserva los bytes uno a uno, para poder sacar los binarios tal cual.
            Encoding latin = Encoding.Latin1;
            string todo = latin.GetString(cuerpo);
            string sep = "--" + limite;
            foreach (string parte in todo.Split(new[] { sep }, StringSplitOptions.None))
            {
                int fin = parte.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (fin < 0)
                    continue;
                string cabecera = parte.Substring(0, fin);
                string valor = parte.Substring(fin + 4);
                if (valor.EndsWith("\r\n", StringComparison.Ordinal))
                    valor = valor.Substring(0, valor.Length - 2);
                string nombre = Atributo(cabecera, "name");
                if (nombre == null)
                    continue;
                if (Atributo(cabecera, "filename") != null)
                    ficheros[nombre] = latin.GetBytes(valor);
                else
                    campos[nombre] = Encoding.UTF8.GetString(latin.GetBytes(valor));
            }
        }

        static string Atributo(string cabecera, string nombre)
        {
            string buscar = " " + nombre + "=\"";
            int i = cabecera.IndexOf(buscar, StringComparison.OrdinalIgnoreCase);
            if (i < 0)
            {
                buscar = ";" + nombre + "=\"";
                i = cabecera.IndexOf(buscar, StringComparison.OrdinalIgnoreCase);
            }
            if (i < 0)
                return null;
            int ini = i + buscar.Length;
            int f = cabecera.IndexOf('"', ini);
            return f < 0 ? null : cabecera.Substring(ini, f - ini);
        }
    }
}
