// Engine stand-in: UnityEngine.Texture, Texture2D (real pixels; PNG/JPG through System.Drawing) and RenderTexture (nothing is drawn, so it reads blank).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14 }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture : Object
	{
		protected int m_Width, m_Height;
		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
		public int anisoLevel = 1;
	}

	public sealed class Texture2D : Texture
	{
		Color32[] m_Pixels; // row by row from the bottom, as Unity stores them
		public TextureFormat format { get; private set; }
		public int mipmapCount { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			Alloc(width, height);
			this.format = format;
			mipmapCount = mipmap ? 1 + (int)Math.Floor(Math.Log(Math.Max(Math.Max(width, height), 1), 2)) : 1;
		}

		void Alloc(int w, int h)
		{
			if (w < 0 || h < 0) throw new ArgumentException("Texture dimensions must be positive");
			m_Width = w; m_Height = h;
			m_Pixels = new Color32[w * h];
			for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = new Color32(205, 205, 205, 205); // Unity's fill for a new texture
		}

		public override int width { get { return m_Width; } set { throw new NotSupportedException("Texture2D.width is read-only"); } }
		public override int height { get { return m_Height; } set { throw new NotSupportedException("Texture2D.height is read-only"); } }

		int Index(int x, int y)
		{
			if (m_Width == 0 || m_Height == 0) throw new InvalidOperationException("empty texture");
			if (wrapMode == TextureWrapMode.Clamp) { x = Mathf.Clamp(x, 0, m_Width - 1); y = Mathf.Clamp(y, 0, m_Height - 1); }
			else { x = ((x % m_Width) + m_Width) % m_Width; y = ((y % m_Height) + m_Height) % m_Height; }
			return y * m_Width + x;
		}

		public Color GetPixel(int x, int y) { return m_Pixels[Index(x, y)]; }
		public void SetPixel(int x, int y, Color color) { m_Pixels[Index(x, y)] = color; }
		public Color[] GetPixels() { return Array.ConvertAll(m_Pixels, c => (Color)c); }
		public void SetPixels(Color[] colors) { SetPixels32(Array.ConvertAll(colors, c => (Color32)c)); }
		public Color32[] GetPixels32() { return (Color32[])m_Pixels.Clone(); }
		public void SetPixels32(Color32[] colors)
		{
			if (colors == null || colors.Length != m_Pixels.Length) throw new ArgumentException("Array size must be at least width*height");
			m_Pixels = (Color32[])colors.Clone();
		}

		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		public bool Resize(int width, int height) { Alloc(width, height); return true; }
		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { this.format = format; return Resize(width, height); }

		// Reads RenderTexture.active (or the screen): nothing is ever drawn there, so the pixels read are transparent.
		public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			int srcW = RenderTexture.active != null ? RenderTexture.active.width : Screen.width;
			int srcH = RenderTexture.active != null ? RenderTexture.active.height : Screen.height;
			if (source.xMin < 0 || source.yMin < 0 || source.xMax > srcW || source.yMax > srcH)
				Debug.LogError("Trying to read pixels out of bounds");
			int w = (int)source.width, h = (int)source.height;
			for (int y = Math.Max(destY, 0); y < Math.Min(destY + h, m_Height); y++)
				for (int x = Math.Max(destX, 0); x < Math.Min(destX + w, m_Width); x++)
					m_Pixels[y * m_Width + x] = new Color32(0, 0, 0, 0);
		}

		// Decodes PNG or JPG; the texture takes the image's size.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0) return false;
			try
			{
				using (MemoryStream ms = new MemoryStream(data))
				using (Bitmap bmp = new Bitmap(ms))
				{
					byte[] raw = Lock(bmp, ImageLockMode.ReadOnly, null);
					Alloc(bmp.Width, bmp.Height);
					for (int y = 0; y < m_Height; y++)
						for (int x = 0; x < m_Width; x++)
						{
							int o = ((m_Height - 1 - y) * m_Width + x) * 4; // bitmap rows run from the top, as BGRA
							m_Pixels[y * m_Width + x] = new Color32(raw[o + 2], raw[o + 1], raw[o], raw[o + 3]);
						}
					format = bmp.RawFormat.Equals(ImageFormat.Jpeg) ? TextureFormat.RGB24 : TextureFormat.ARGB32;
				}
				return true;
			}
			catch (Exception) { return false; } // not an image System.Drawing can read
		}

		public byte[] EncodeToPNG() { return Encode(ImageFormat.Png, null); }
		public byte[] EncodeToJPG() { return EncodeToJPG(75); }
		public byte[] EncodeToJPG(int quality)
		{
			EncoderParameters ps = new EncoderParameters(1);
			ps.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)Mathf.Clamp(quality, 1, 100));
			return Encode(ImageFormat.Jpeg, ps);
		}

		byte[] Encode(ImageFormat fmt, EncoderParameters ps)
		{
			if (m_Width == 0 || m_Height == 0) return null;
			byte[] raw = new byte[m_Width * m_Height * 4];
			for (int y = 0; y < m_Height; y++)
				for (int x = 0; x < m_Width; x++)
				{
					Color32 c = m_Pixels[y * m_Width + x];
					int o = ((m_Height - 1 - y) * m_Width + x) * 4;
					raw[o] = c.b; raw[o + 1] = c.g; raw[o + 2] = c.r; raw[o + 3] = fmt.Equals(ImageFormat.Jpeg) ? (byte)255 : c.a;
				}
			using (Bitmap bmp = new Bitmap(m_Width, m_Height, PixelFormat.Format32bppArgb))
			using (MemoryStream ms = new MemoryStream())
			{
				Lock(bmp, ImageLockMode.WriteOnly, raw);
				if (ps == null) bmp.Save(ms, fmt);
				else bmp.Save(ms, Array.Find(ImageCodecInfo.GetImageEncoders(), e => e.FormatID == fmt.Guid), ps);
				return ms.ToArray();
			}
		}

		// Copies the bitmap's 32bpp rows out (raw == null) or in, with no row padding in raw.
		static byte[] Lock(Bitmap bmp, ImageLockMode mode, byte[] raw)
		{
			BitmapData d = bmp.LockBits(new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height), mode, PixelFormat.Format32bppArgb);
			try
			{
				int row = bmp.Width * 4;
				if (raw == null) raw = new byte[row * bmp.Height];
				for (int y = 0; y < bmp.Height; y++)
				{
					IntPtr p = new IntPtr(d.Scan0.ToInt64() + (long)y * d.Stride);
					if (mode == ImageLockMode.ReadOnly) Marshal.Copy(p, raw, y * row, row);
					else Marshal.Copy(raw, y * row, p, row);
				}
				return raw;
			}
			finally { bmp.UnlockBits(d); }
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }
		public int depth;
		bool m_Created;

		public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; this.depth = depth; }

		public bool Create() { m_Created = true; return true; }
		public void Release() { m_Created = false; }
		public bool IsCreated() { return m_Created; }
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0) { return new RenderTexture(width, height, depthBuffer); }
		public static void ReleaseTemporary(RenderTexture temp) { if (temp != null) temp.Release(); }
	}
}
