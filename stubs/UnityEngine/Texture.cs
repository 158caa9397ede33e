// Stands in for the Unity engine (UnityEngine): textures. Texture2D holds real pixels (row 0 at
// the bottom, as in the engine) and writes real PNG files; RenderTexture only has a size, as
// nothing is rendered here.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine {

  public enum FilterMode { Point, Bilinear, Trilinear }

  public enum TextureWrapMode { Repeat, Clamp }

  public enum RenderTextureFormat { ARGB32 }

  public class Texture : Object {
    protected int texWidth;
    protected int texHeight;

    public virtual int width {
      get { return texWidth; }
    }

    public virtual int height {
      get { return texHeight; }
    }

    public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

    public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
  }

  public class Texture2D : Texture {
    private Color[] store;
    /// <summary>The PNG file a loaded texture came from, decoded when its pixels are first asked for.</summary>
    private byte[] png;

    public Texture2D(int width, int height) {
      if (width <= 0 || height <= 0) {
        throw new ArgumentException("Texture2D: width and height must be positive");
      }
      texWidth = width;
      texHeight = height;
      store = new Color[width * height];
    }

    private Texture2D(int width, int height, byte[] png) {
      texWidth = width;
      texHeight = height;
      this.png = png;
    }

    private Color[] pixels {
      get {
        if (store == null) {
          try {
            store = Png.decode(png, texWidth, texHeight);
          } catch (Exception) {
            // A file the decoder does not follow keeps its size and clear pixels.
          }
          store = store ?? new Color[texWidth * texHeight];
          png = null;
        }
        return store;
      }
    }

    public Color GetPixel(int x, int y) {
      return pixels[wrap(y, texHeight) * texWidth + wrap(x, texWidth)];
    }

    private int wrap(int v, int size) {
      if (wrapMode == TextureWrapMode.Clamp) {
        return v < 0 ? 0 : (v >= size ? size - 1 : v);
      }
      v %= size;
      return v < 0 ? v + size : v;
    }

    /// <summary>Row by row from the bottom row up.</summary>
    public Color[] GetPixels() {
      return (Color[]) pixels.Clone();
    }

    /// <summary>Pixels outside the texture are ignored.</summary>
    public void SetPixel(int x, int y, Color color) {
      if (x >= 0 && y >= 0 && x < texWidth && y < texHeight) {
        pixels[y * texWidth + x] = color;
      }
    }

    public void SetPixels(Color[] colors) {
      if (colors == null || colors.Length != texWidth * texHeight) {
        throw new ArgumentException("Texture2D.SetPixels: array size must be width * height");
      }
      Array.Copy(colors, pixels, colors.Length);
    }

    /// <summary>Uploads to the graphics card in the engine; nothing to do here.</summary>
    public void Apply() {
    }

    /// <summary>An RGBA PNG with 8 bits a channel, the top row first.</summary>
    public byte[] EncodeToPNG() {
      byte[] raw = new byte[texHeight * (texWidth * 4 + 1)];
      int o = 0;
      Color[] pixels = this.pixels;
      for (int y = texHeight - 1; y >= 0; y--) {
        raw[o++] = 0;
        for (int x = 0; x < texWidth; x++) {
          Color c = pixels[y * texWidth + x];
          raw[o++] = Color.toByte(c.r);
          raw[o++] = Color.toByte(c.g);
          raw[o++] = Color.toByte(c.b);
          raw[o++] = Color.toByte(c.a);
        }
      }
      MemoryStream png = new MemoryStream();
      png.Write(Png.SIGNATURE, 0, Png.SIGNATURE.Length);
      byte[] header = new byte[13];
      Png.putInt(header, 0, texWidth);
      Png.putInt(header, 4, texHeight);
      header[8] = 8;
      header[9] = 6;
      Png.writeChunk(png, "IHDR", header);
      MemoryStream data = new MemoryStream();
      using (ZLibStream z = new ZLibStream(data, CompressionLevel.Optimal, true)) {
        z.Write(raw, 0, raw.Length);
      }
      Png.writeChunk(png, "IDAT", data.ToArray());
      Png.writeChunk(png, "IEND", new byte[0]);
      return png.ToArray();
    }

    /// <summary>Reads a PNG file: its size at once, its pixels when first asked for, where the
    /// format is plain (not interlaced, 1 to 16 bits); otherwise the pixels stay clear.</summary>
    internal static Texture2D fromPng(byte[] file) {
      if (file.Length < 24 || !Png.hasSignature(file)) {
        return null;
      }
      int width = Png.getInt(file, 16), height = Png.getInt(file, 20);
      if (width <= 0 || height <= 0) {
        return null;
      }
      return new Texture2D(width, height, file);
    }
  }

  public class RenderTexture : Texture {
    /// <summary>
    /// The depth argument is ignored in this stub, unlike Unity, where it sets the texture's depth
    /// buffer bits.
    /// </summary>
    public RenderTexture(int width, int height, int depth) {
      texWidth = width;
      texHeight = height;
    }

    /// <summary>
    /// The format argument is ignored here, unlike Unity, where it becomes the texture's format.
    /// </summary>
    public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) {
    }

    /// <summary>
    /// In this stub the active texture is only stored; in Unity, setting it changes the render
    /// target.
    /// </summary>
    public static RenderTexture active { get; set; }

    public int antiAliasing { get; set; } = 1;

    /// <summary>
    /// Always true here because nothing is allocated; Unity creates the texture on the graphics
    /// card and can report failure.
    /// </summary>
    public bool Create() {
      return true;
    }

    /// <summary>
    /// Empty here; Unity frees the texture's hardware resources.
    /// </summary>
    public void Release() {
    }

    /// <summary>
    /// Makes a new texture on every call, unlike Unity, which can hand back a pooled one.
    /// </summary>
    public static RenderTexture GetTemporary(int width, int height) {
      return new RenderTexture(width, height, 0);
    }

    /// <summary>
    /// Empty here; Unity returns the texture to its pool for reuse.
    /// </summary>
    public static void ReleaseTemporary(RenderTexture temp) {
    }
  }

  /// <summary>The PNG file format: chunks, CRC, and the decoder for Resources.Load.</summary>
  internal static class Png {
    internal static readonly byte[] SIGNATURE = { 137, 80, 78, 71, 13, 10, 26, 10 };
    private static readonly uint[] crcTable = makeCrcTable();

    private static uint[] makeCrcTable() {
      uint[] table = new uint[256];
      for (uint n = 0; n < 256; n++) {
        uint c = n;
        for (int k = 0; k < 8; k++) {
          c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
        }
        table[n] = c;
      }
      return table;
    }

    internal static bool hasSignature(byte[] file) {
      for (int i = 0; i < SIGNATURE.Length; i++) {
        if (file[i] != SIGNATURE[i]) {
          return false;
        }
      }
      return true;
    }

    internal static void putInt(byte[] b, int o, int v) {
      b[o] = (byte) (v >> 24);
      b[o + 1] = (byte) (v >> 16);
      b[o + 2] = (byte) (v >> 8);
      b[o + 3] = (byte) v;
    }

    internal static int getInt(byte[] b, int o) {
      return (b[o] << 24) | (b[o + 1] << 16) | (b[o + 2] << 8) | b[o + 3];
    }

    internal static void writeChunk(Stream s, string type, byte[] data) {
      byte[] head = new byte[8];
      putInt(head, 0, data.Length);
      for (int i = 0; i < 4; i++) {
        head[4 + i] = (byte) type[i];
      }
      uint crc = 0xFFFFFFFFu;
      for (int i = 4; i < 8; i++) {
        crc = crcTable[(crc ^ head[i]) & 0xFF] ^ (crc >> 8);
      }
      foreach (byte b in data) {
        crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
      }
      byte[] tail = new byte[4];
      putInt(tail, 0, (int) (crc ^ 0xFFFFFFFFu));
      s.Write(head, 0, 8);
      s.Write(data, 0, data.Length);
      s.Write(tail, 0, 4);
    }

    /// <summary>Pixels bottom row first, or null for interlaced files.</summary>
    internal static Color[] decode(byte[] file, int width, int height) {
      int depth = file[24], colorType = file[25], interlace = file[28];
      if (interlace != 0) {
        return null;
      }
      byte[] palette = null, alpha = null;
      MemoryStream idat = new MemoryStream();
      for (int o = 8; o + 8 <= file.Length;) {
        int length = getInt(file, o);
        string type = System.Text.Encoding.ASCII.GetString(file, o + 4, 4);
        if (type == "PLTE") {
          palette = new byte[length];
          Array.Copy(file, o + 8, palette, 0, length);
        } else if (type == "tRNS") {
          alpha = new byte[length];
          Array.Copy(file, o + 8, alpha, 0, length);
        } else if (type == "IDAT") {
          idat.Write(file, o + 8, length);
        } else if (type == "IEND") {
          break;
        }
        o += 12 + length;
      }
      int channels = colorType == 2 ? 3 : colorType == 4 ? 2 : colorType == 6 ? 4 : 1;
      int bitsPerPixel = channels * depth;
      int stride = (width * bitsPerPixel + 7) / 8;
      int bpp = Math.Max(1, bitsPerPixel / 8);
      byte[] raw = new byte[height * (stride + 1)];
      idat.Position = 0;
      using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress)) {
        int read = 0, n;
        while (read < raw.Length && (n = z.Read(raw, read, raw.Length - read)) > 0) {
          read += n;
        }
      }
      byte[] prior = new byte[stride];
      byte[] line = new byte[stride];
      Color[] pixels = new Color[width * height];
      float max = (1 << Math.Min(depth, 8)) - 1;
      for (int y = 0; y < height; y++) {
        int filter = raw[y * (stride + 1)];
        Array.Copy(raw, y * (stride + 1) + 1, line, 0, stride);
        for (int i = 0; i < stride; i++) {
          int a = i >= bpp ? line[i - bpp] : 0, b = prior[i], c = i >= bpp ? prior[i - bpp] : 0;
          int add = filter == 1 ? a : filter == 2 ? b : filter == 3 ? (a + b) / 2 : filter == 4 ? paeth(a, b, c) : 0;
          line[i] = (byte) (line[i] + add);
        }
        int row = (height - 1 - y) * width;
        int[] s = new int[channels];
        for (int x = 0; x < width; x++) {
          for (int ch = 0; ch < channels; ch++) {
            s[ch] = sample(line, (x * channels + ch), depth);
          }
          Color col;
          if (colorType == 3) {
            int idx = s[0];
            col = new Color(palette[idx * 3] / 255f, palette[idx * 3 + 1] / 255f, palette[idx * 3 + 2] / 255f,
              alpha != null && idx < alpha.Length ? alpha[idx] / 255f : 1f);
          } else if (colorType == 0) {
            col = new Color(s[0] / max, s[0] / max, s[0] / max, 1f);
          } else if (colorType == 4) {
            col = new Color(s[0] / max, s[0] / max, s[0] / max, s[1] / max);
          } else if (colorType == 2) {
            col = new Color(s[0] / max, s[1] / max, s[2] / max, 1f);
          } else {
            col = new Color(s[0] / max, s[1] / max, s[2] / max, s[3] / max);
          }
          pixels[row + x] = col;
        }
        byte[] swap = prior;
        prior = line;
        line = swap;
      }
      return pixels;
    }

    /// <summary>The n-th sample of a line; 16-bit samples keep their high byte.</summary>
    private static int sample(byte[] line, int n, int depth) {
      if (depth == 8) {
        return line[n];
      }
      if (depth == 16) {
        return line[n * 2];
      }
      int bit = n * depth;
      return (line[bit / 8] >> (8 - depth - bit % 8)) & ((1 << depth) - 1);
    }

    private static int paeth(int a, int b, int c) {
      int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
      return pa <= pb && pa <= pc ? a : (pb <= pc ? b : c);
    }
  }
}
