// Engine stand-in: UnityEngine.Texture, Texture2D (real pixels; PNG/JPG through System.Drawing) and RenderTexture (nothing is drawn, so it reads blank).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public class Texture : Object
	{
		protected int m_Width, m_Height;
		public int width { get { return m_Width; } }
		public int height { get { return m_Height; } }
	}

	public sealed class Texture2D : Texture
	{
		Color32[] m_Pixels; // row by row from the bottom, as Unity stores them

		public Texture2D(int width, int height) { Alloc(width, height); }

		void Alloc(int w, int h)
		{
			if (w < 0 || h < 0) throw new ArgumentException("Texture dimensions must be positive");
			m_Width = w; m_Height = h;
			m_Pixels = new Color32[w * h];
			for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = new Color32(205, 205, 205, 205); // Unity's fill for a new texture
		}

		public void Apply() { }

		// Reads RenderTexture.active (or the screen): nothing is ever drawn there, so the pixels read are transparent.
		public void ReadPixels(Rect source, int destX, int destY)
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

		public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; }
	}
}
