// Stand-in for UnityEngine (Unity engine): plain, enough for the game's code to run. Textures keep their size and
// pixels (blank until set); nothing is drawn. An image loaded from bytes keeps its size (read from the PNG/JPEG header).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Texture : Object
    {
        protected int ancho;
        protected int alto;

        public virtual int width { get { return ancho; } set { ancho = value; } }
        public virtual int height { get { return alto; } set { alto = value; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        public int anisoLevel { get; set; } = 1;
        public float mipMapBias { get; set; }
        public Vector2 texelSize { get { return new Vector2(ancho > 0 ? 1f / ancho : 0f, alto > 0 ? 1f / alto : 0f); } }
        /// <summary>
        /// Always returns IntPtr.Zero in this stub, unlike Unity, which returns the native graphics
        /// handle of the texture.
        /// </summary>
        public virtual IntPtr GetNativeTexturePtr() { return IntPtr.Zero; }
    }

    // Pixel store shared by Texture2D and RenderTexture: allocated on first use.
    internal static class Pixeles
    {
        public static Color[] Nuevos(int w, int h) { return new Color[Math.Max(0, w) * Math.Max(0, h)]; }
    }

    public sealed class Texture2D : Texture
    {
        Color[] pixeles;
        byte[] imagenCargada;   // bytes given to LoadImage, kept while the pixels are not changed

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
        {
            ancho = width;
            alto = height;
            this.format = format;
            mipmapCount = mipmap ? 1 + (int)Math.Floor(Math.Log(Math.Max(1, Math.Max(width, height)), 2)) : 1;
            name = "";
        }

        public TextureFormat format { get; private set; }
        public int mipmapCount { get; private set; }

        public static Texture2D whiteTexture
        {
            get
            {
                Texture2D t = new Texture2D(4, 4);
                Color[] p = t.Datos();
                for (int i = 0; i < p.Length; i++) p[i] = Color.white;
                return t;
            }
        }
        public static Texture2D blackTexture
        {
            get
            {
                Texture2D t = new Texture2D(4, 4);
                Color[] p = t.Datos();
                for (int i = 0; i < p.Length; i++) p[i] = Color.black;
                return t;
            }
        }

        Color[] Datos()
        {
            if (pixeles == null || pixeles.Length != ancho * alto) pixeles = Pixeles.Nuevos(ancho, alto);
            return pixeles;
        }

        void Cambiado() { imagenCargada = null; }

        public Color GetPixel(int x, int y)
        {
            if (ancho <= 0 || alto <= 0) return Color.clear;
            x = wrapMode == TextureWrapMode.Clamp ? Mathf.Clamp(x, 0, ancho - 1) : ((x % ancho) + ancho) % ancho;
            y = wrapMode == TextureWrapMode.Clamp ? Mathf.Clamp(y, 0, alto - 1) : ((y % alto) + alto) % alto;
            return Datos()[y * ancho + x];
        }

        public Color GetPixelBilinear(float u, float v)
        {
            // This stub returns the single nearest pixel with no blending, unlike Unity, which
            // interpolates between the four surrounding pixels.
            return GetPixel((int)Math.Floor(u * ancho), (int)Math.Floor(v * alto));
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= ancho || y >= alto) return;
            Datos()[y * ancho + x] = color;
            Cambiado();
        }

        public Color[] GetPixels() { return GetPixels(0); }
        public Color[] GetPixels(int miplevel)
        {
            int w = Math.Max(1, ancho >> miplevel), h = Math.Max(1, alto >> miplevel);
            if (miplevel == 0) return (Color[])Datos().Clone();
            // Smaller mip level: nearest samples of the full image.
            Color[] r = new Color[w * h];
            Color[] d = Datos();
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    r[y * w + x] = d.Length == 0 ? Color.clear : d[Math.Min(alto - 1, y << miplevel) * ancho + Math.Min(ancho - 1, x << miplevel)];
            return r;
        }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    r[j * blockWidth + i] = GetPixel(x + i, y + j);
            return r;
        }

        public void SetPixels(Color[] colors) { SetPixels(colors, 0); }
        public void SetPixels(Color[] colors, int miplevel)
        {
            // A non-zero mip level is silently ignored in this stub, unlike Unity, which writes
            // the colours into that mip level.
            if (miplevel != 0) return;
            if (colors == null || colors.Length != ancho * alto) throw new ArgumentException("Array size must be at least width*height");
            pixeles = (Color[])colors.Clone();
            Cambiado();
        }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null || colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }

        public Color32[] GetPixels32()
        {
            Color[] d = Datos();
            Color32[] r = new Color32[d.Length];
            for (int i = 0; i < d.Length; i++) r[i] = d[i];
            return r;
        }
        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length != ancho * alto) throw new ArgumentException("Array size must be at least width*height");
            Color[] d = Datos();
            for (int i = 0; i < d.Length; i++) d[i] = colors[i];
            Cambiado();
        }

        /// <summary>
        /// Apply does nothing in this stub, unlike Unity, which uploads the changed pixels to the
        /// GPU.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which converts the texture to a compressed
        /// format.
        /// </summary>
        public void Compress(bool highQuality) { }

        public bool Resize(int width, int height)
        {
            ancho = width;
            alto = height;
            pixeles = null;
            Cambiado();
            return true;
        }
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            this.format = format;
            return Resize(width, height);
        }

        // Copies a block of the active RenderTexture (what its camera last rendered) into this texture.
        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
        /// <summary>
        /// With no active RenderTexture this stub copies black, unlike Unity, which reads from the
        /// screen. recalculateMipMaps is ignored.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            RenderTexture rt = RenderTexture.active;
            int sx = (int)source.x, sy = (int)source.y, w = (int)source.width, h = (int)source.height;
            for (int j = 0; j < h; j++)
                for (int i = 0; i < w; i++)
                {
                    Color c = rt != null ? rt.LeerPixel(sx + i, sy + j) : Color.black;
                    SetPixel(destX + i, destY + j, c);
                }
        }

        // Reads the size from the PNG or JPEG header; the pixels are not decoded (they stay blank).
        public bool LoadImage(byte[] data) { return LoadImage(data, false); }
        /// <summary>
        /// This stub returns true and sets an 8x8 size even for data it cannot read, unlike Unity,
        /// which returns false when the data cannot be loaded. markNonReadable is ignored.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length == 0) return false;
            int w, h;
            if (LeerTamano(data, out w, out h))
            {
                ancho = w;
                alto = h;
                format = TextureFormat.ARGB32;
            }
            else
            {
                // Unknown image: Unity shows its 8x8 "?" texture.
                ancho = 8;
                alto = 8;
            }
            pixeles = null;
            imagenCargada = (byte[])data.Clone();
            return true;
        }

        public byte[] EncodeToPNG()
        {
            // A loaded PNG whose pixels are unchanged is returned byte for byte, unlike Unity,
            // which always re-encodes the current pixels.
            if (imagenCargada != null && imagenCargada.Length > 8 && imagenCargada[0] == 0x89 && imagenCargada[1] == (byte)'P')
                return (byte[])imagenCargada.Clone();
            return Png.Codificar(ancho, alto, GetPixels32());
        }

        static bool LeerTamano(byte[] d, out int w, out int h)
        {
            w = h = 0;
            // PNG: signature, then the IHDR chunk with width and height (big endian)
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 0x50 && d[2] == 0x4E && d[3] == 0x47)
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return w > 0 && h > 0;
            }
            // JPEG: walk the markers up to a start-of-frame
            if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF) { i++; continue; }
                    byte m = d[i + 1];
                    if (m == 0xFF) { i++; continue; }
                    if (m == 0xD8 || m == 0x01 || (m >= 0xD0 && m <= 0xD7)) { i += 2; continue; }
                    int len = (d[i + 2] << 8) | d[i + 3];
                    if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                    {
                        h = (d[i + 5] << 8) | d[i + 6];
                        w = (d[i + 7] << 8) | d[i + 8];
                        return w > 0 && h > 0;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }
    }

    // Minimal PNG writer (8-bit RGBA, no filtering), rows written top to bottom as Unity does.
    internal static class Png
    {
        static uint[] tabla;

        public static byte[] Codificar(int w, int h, Color32[] p)
        {
            w = Math.Max(1, w);
            h = Math.Max(1, h);
            MemoryStream salida = new MemoryStream();
            salida.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            byte[] ihdr = new byte[13];
            EscribirBE(ihdr, 0, (uint)w);
            EscribirBE(ihdr, 4, (uint)h);
            ihdr[8] = 8;   // bit depth
            ihdr[9] = 6;   // RGBA
            Trozo(salida, "IHDR", ihdr);
            MemoryStream crudo = new MemoryStream();
            for (int y = h - 1; y >= 0; y--)
            {
                crudo.WriteByte(0);
                for (int x = 0; x < w; x++)
                {
                    int i = y * w + x;
                    Color32 c = p != null && i < p.Length ? p[i] : new Color32(0, 0, 0, 0);
                    crudo.WriteByte(c.r); crudo.WriteByte(c.g); crudo.WriteByte(c.b); crudo.WriteByte(c.a);
                }
            }
            MemoryStream comprimido = new MemoryStream();
            using (ZLibStream z = new ZLibStream(comprimido, CompressionLevel.Optimal, true))
            {
                crudo.Position = 0;
                crudo.CopyTo(z);
            }
            Trozo(salida, "IDAT", comprimido.ToArray());
            Trozo(salida, "IEND", new byte[0]);
            return salida.ToArray();
        }

        static void Trozo(Stream s, string tipo, byte[] datos)
        {
            byte[] len = new byte[4];
            EscribirBE(len, 0, (uint)datos.Length);
            s.Write(len, 0, 4);
            byte[] cuerpo = new byte[4 + datos.Length];
            for (int i = 0; i < 4; i++) cuerpo[i] = (byte)tipo[i];
            Buffer.BlockCopy(datos, 0, cuerpo, 4, datos.Length);
            s.Write(cuerpo, 0, cuerpo.Length);
            byte[] crc = new byte[4];
            EscribirBE(crc, 0, Crc(cuerpo));
            s.Write(crc, 0, 4);
        }

        static void EscribirBE(byte[] b, int o, uint v)
        {
            b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v;
        }

        static uint Crc(byte[] datos)
        {
            if (tabla == null)
            {
                uint[] t = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    t[n] = c;
                }
                tabla = t;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in datos) crc = tabla[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFFu;
        }
    }

    public class RenderTexture : Texture
    {
        static RenderTexture activa;
        Color[] pixeles;
        bool creada;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            ancho = width;
            alto = height;
            this.depth = depth;
            this.format = format;
            name = "";
        }

        public override int width { get { return ancho; } set { ancho = value; pixeles = null; } }
        public override int height { get { return alto; } set { alto = value; pixeles = null; } }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public bool isPowerOfTwo { get; set; }
        public bool useMipMap { get; set; }
        public int antiAliasing { get; set; } = 1;

        public static RenderTexture active { get { return activa; } set { activa = value; } }

        /// <summary>
        /// Only sets a flag in this stub, unlike Unity, which allocates the texture on the GPU.
        /// </summary>
        public bool Create() { creada = true; return true; }
        public void Release() { creada = false; pixeles = null; }
        public bool IsCreated() { return creada; }
        public void DiscardContents() { }

        /// <summary>
        /// This stub creates a new texture on every call, unlike Unity, which reuses textures from
        /// a pool.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height, 0); }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return new RenderTexture(width, height, depthBuffer); }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) { return new RenderTexture(width, height, depthBuffer, format); }
        /// <summary>
        /// Only releases the texture, unlike Unity, which returns it to the temporary pool for
        /// reuse.
        /// </summary>
        public static void ReleaseTemporary(RenderTexture temp) { if (temp != null) temp.Release(); }

        // What a camera "renders" into it: the camera clears it to its background colour.
        internal void Limpiar(Color c)
        {
            creada = true;
            if (pixeles == null || pixeles.Length != ancho * alto) pixeles = Pixeles.Nuevos(ancho, alto);
            for (int i = 0; i < pixeles.Length; i++) pixeles[i] = c;
        }

        internal Color LeerPixel(int x, int y)
        {
            if (pixeles == null || x < 0 || y < 0 || x >= ancho || y >= alto) return Color.clear;
            return pixeles[y * ancho + x];
        }
    }
}
