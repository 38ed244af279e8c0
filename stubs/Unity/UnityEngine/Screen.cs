// Stand-in for UnityEngine (Unity engine): plain, enough for the game's code to run. The screen (a 1280x720 landscape
// phone-like window) and the machine the game runs on.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public sealed class Screen
    {
        static int ancho = 1280;
        static int alto = 720;
        static bool completa = true;

        public static int width { get { return ancho; } }
        public static int height { get { return alto; } }
        /// <summary>
        /// Unity reports the device's own dpi (0 when unknown); here it is always 160.
        /// </summary>
        public static float dpi { get { return 160f; } }
        public static bool fullScreen { get { return completa; } set { completa = value; } }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static bool showCursor { get; set; } = true;
        public static Resolution currentResolution { get { Resolution r = new Resolution(); r.width = ancho; r.height = alto; r.refreshRate = 60; return r; } }
        /// <summary>
        /// Unity lists every full-screen mode the display supports. Here the list holds only the
        /// current size, at a fixed 60 Hz.
        /// </summary>
        public static Resolution[] resolutions { get { return new Resolution[] { currentResolution }; } }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            ancho = width;
            alto = height;
            completa = fullscreen;
        }
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) { SetResolution(width, height, fullscreen); }
    }

    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

    public sealed class SystemInfo
    {
        static string idUnico;

        // A stable id for this machine: SHA1 of its name, as hex (Unity gives a hex hash too).
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (idUnico == null)
                {
                    using (SHA1 sha = SHA1.Create())
                    {
                        byte[] h = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName ?? ""));
                        StringBuilder sb = new StringBuilder();
                        foreach (byte b in h) sb.Append(b.ToString("x2"));
                        idUnico = sb.ToString();
                    }
                }
                return idUnico;
            }
        }

        public static string deviceName { get { return Environment.MachineName; } }

        public static string deviceModel
        {
            get
            {
                string modelo = Leer("/sys/devices/virtual/dmi/id/product_name");
                string fabricante = Leer("/sys/devices/virtual/dmi/id/sys_vendor");
                if (!string.IsNullOrEmpty(modelo))
                    return string.IsNullOrEmpty(fabricante) ? modelo : modelo + " (" + fabricante + ")";
                return RuntimeInformation.OSArchitecture + " " + Environment.MachineName;
            }
        }

        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static string processorType { get { return RuntimeInformation.ProcessArchitecture.ToString(); } }
        /// <summary>
        /// Unity reports the machine's physical memory in MB. Here it is the memory the .NET
        /// garbage collector counts as available, which can be lower, for example under a container
        /// limit.
        /// </summary>
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        public static int graphicsMemorySize { get { return 0; } }
        public static string graphicsDeviceName { get { return "Null Device"; } }
        public static bool supportsGyroscope { get { return false; } }
        public static bool supportsAccelerometer { get { return false; } }
        public static bool supportsVibration { get { return false; } }

        static string Leer(string ruta)
        {
            try { return File.Exists(ruta) ? File.ReadAllText(ruta).Trim() : null; }
            catch (Exception) { return null; }
        }
    }
}
