// Stand-in for UnityEngine.Texture, Texture2D and RenderTexture (Unity 3.5/4.x API).
// Texture2D keeps real pixels (bottom row first, as Unity); EncodeToPNG writes and LoadImage reads 8-bit PNG. Nothing draws.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture : Object
	{
		internal int m_width;
		internal int m_height;

		public int width { get { return m_width; } }
		public int height { get { return m_height; } }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public float mipMapBias { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	public sealed class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }

		/// <summary>
		/// The depth argument is ignored in this stub; Unity uses it as the bit count of the
		/// texture's depth buffer.
		/// </summary>
		public RenderTexture(int p_width, int p_height, int p_depth)
		{
			m_width = p_width;
			m_height = p_height;
		}

		/// <summary>
		/// Always a new texture here, with no pooling, so ReleaseTemporary has nothing to do; Unity
		/// hands out and takes back temporary textures from a shared pool.
		/// </summary>
		public static RenderTexture GetTemporary(int p_width, int p_height)
		{
			return new RenderTexture(p_width, p_height, 0);
		}

		public static void ReleaseTemporary(RenderTexture p_temp)
		{
		}
	}

	public sealed class Texture2D : Texture
	{
		Color[] m_pixels;
		bool m_mipmap;

		public TextureFormat format { get; private set; }

		public int mipmapCount
		{
			get
			{
				if (!m_mipmap)
				{
					return 1;
				}
				int l_count = 1;
				for (int l_size = Math.Max(m_width, m_height); l_size > 1; l_size >>= 1)
				{
					l_count++;
				}
				return l_count;
			}
		}

		public Texture2D(int p_width, int p_height) : this(p_width, p_height, TextureFormat.ARGB32, true)
		{
		}

		public Texture2D(int p_width, int p_height, TextureFormat p_format, bool p_mipmap)
		{
			m_width = Math.Max(1, p_width);
			m_height = Math.Max(1, p_height);
			m_pixels = new Color[m_width * m_height];
			format = p_format;
			m_mipmap = p_mipmap;
		}

		Color Store(Color p_c)
		{
			// RGB24 keeps no alpha
			if (format == TextureFormat.RGB24)
			{
				p_c.a = 1f;
			}
			return p_c;
		}

		#region Pixels

		public Color[] GetPixels()
		{
			return GetPixels(0);
		}

		// a mip level above 0 is a box-filtered copy of the stored level 0
		public Color[] GetPixels(int p_miplevel)
		{
			if (p_miplevel <= 0)
			{
				return (Color[])m_pixels.Clone();
			}
			int l_step = 1 << p_miplevel;
			int l_w = Math.Max(1, m_width >> p_miplevel), l_h = Math.Max(1, m_height >> p_miplevel);
			Color[] l_result = new Color[l_w * l_h];
			for (int y = 0; y < l_h; y++)
			{
				for (int x = 0; x < l_w; x++)
				{
					float r = 0f, g = 0f, b = 0f, a = 0f;
					int l_n = 0;
					for (int sy = y * l_step; sy < Math.Min(m_height, (y + 1) * l_step); sy++)
					{
						for (int sx = x * l_step; sx < Math.Min(m_width, (x + 1) * l_step); sx++)
						{
							Color l_c = m_pixels[sy * m_width + sx];
							r += l_c.r; g += l_c.g; b += l_c.b; a += l_c.a;
							l_n++;
						}
					}
					l_result[y * l_w + x] = l_n == 0 ? new Color(0f, 0f, 0f, 0f) : new Color(r / l_n, g / l_n, b / l_n, a / l_n);
				}
			}
			return l_result;
		}

		public Color[] GetPixels(int p_x, int p_y, int p_blockWidth, int p_blockHeight)
		{
			Color[] l_result = new Color[p_blockWidth * p_blockHeight];
			for (int y = 0; y < p_blockHeight; y++)
			{
				Array.Copy(m_pixels, (p_y + y) * m_width + p_x, l_result, y * p_blockWidth, p_blockWidth);
			}
			return l_result;
		}

		public void SetPixels(Color[] p_colors)
		{
			SetPixels(p_colors, 0);
		}

		// only level 0 is stored: a higher level is derived from it when read
		public void SetPixels(Color[] p_colors, int p_miplevel)
		{
			if (p_miplevel == 0)
			{
				SetPixels(0, 0, m_width, m_height, p_colors);
			}
		}

		public void SetPixels(int p_x, int p_y, int p_blockWidth, int p_blockHeight, Color[] p_colors)
		{
			if (p_colors == null || p_colors.Length < p_blockWidth * p_blockHeight)
			{
				throw new ArgumentException("Texture2D.SetPixels: array is too small");
			}
			for (int y = 0; y < p_blockHeight; y++)
			{
				for (int x = 0; x < p_blockWidth; x++)
				{
					m_pixels[(p_y + y) * m_width + p_x + x] = Store(p_colors[y * p_blockWidth + x]);
				}
			}
		}

		Color Texel(int p_x, int p_y)
		{
			if (wrapMode == TextureWrapMode.Clamp)
			{
				p_x = Math.Clamp(p_x, 0, m_width - 1);
				p_y = Math.Clamp(p_y, 0, m_height - 1);
			}
			else
			{
				p_x = ((p_x % m_width) + m_width) % m_width;
				p_y = ((p_y % m_height) + m_height) % m_height;
			}
			return m_pixels[p_y * m_width + p_x];
		}

		public Color GetPixelBilinear(float p_u, float p_v)
		{
			float l_x = p_u * m_width - 0.5f, l_y = p_v * m_height - 0.5f;
			int l_x0 = (int)Math.Floor(l_x), l_y0 = (int)Math.Floor(l_y);
			float l_fx = l_x - l_x0, l_fy = l_y - l_y0;
			Color l_bottom = Color.Lerp(Texel(l_x0, l_y0), Texel(l_x0 + 1, l_y0), l_fx);
			Color l_top = Color.Lerp(Texel(l_x0, l_y0 + 1), Texel(l_x0 + 1, l_y0 + 1), l_fx);
			return Color.Lerp(l_bottom, l_top, l_fy);
		}

		// nothing is rendered here, so there is nothing to read: the current pixels stay
		public void ReadPixels(Rect p_source, int p_destX, int p_destY)
		{
		}

		public void ReadPixels(Rect p_source, int p_destX, int p_destY, bool p_recalculateMipMaps)
		{
		}

		/// <summary>
		/// Does nothing in this stub because SetPixels already writes the stored pixels that every
		/// read uses; Unity needs Apply to upload changed pixels to the GPU.
		/// </summary>
		public void Apply()
		{
		}

		/// <summary>
		/// Mip levels are never stored here (GetPixels derives them when read), so the flag is
		/// ignored; in Unity it decides whether Apply rebuilds the mip levels.
		/// </summary>
		public void Apply(bool p_updateMipmaps)
		{
		}

		#endregion

		#region PNG

		static uint[] s_crcTable;

		static uint Crc(byte[] p_data, int p_start, int p_count)
		{
			if (s_crcTable == null)
			{
				uint[] l_table = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++)
					{
						c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					}
					l_table[n] = c;
				}
				s_crcTable = l_table;
			}
			uint l_crc = 0xFFFFFFFFu;
			for (int i = p_start; i < p_start + p_count; i++)
			{
				l_crc = s_crcTable[(l_crc ^ p_data[i]) & 0xFF] ^ (l_crc >> 8);
			}
			return l_crc ^ 0xFFFFFFFFu;
		}

		static void WriteChunk(Stream p_out, string p_type, byte[] p_data)
		{
			byte[] l_chunk = new byte[p_data.Length + 4];
			for (int i = 0; i < 4; i++)
			{
				l_chunk[i] = (byte)p_type[i];
			}
			Array.Copy(p_data, 0, l_chunk, 4, p_data.Length);
			WriteInt(p_out, p_data.Length);
			p_out.Write(l_chunk, 0, l_chunk.Length);
			WriteInt(p_out, (int)Crc(l_chunk, 0, l_chunk.Length));
		}

		static void WriteInt(Stream p_out, int p_value)
		{
			p_out.WriteByte((byte)(p_value >> 24));
			p_out.WriteByte((byte)(p_value >> 16));
			p_out.WriteByte((byte)(p_value >> 8));
			p_out.WriteByte((byte)p_value);
		}

		static int ReadInt(byte[] p_data, int p_at)
		{
			return (p_data[p_at] << 24) | (p_data[p_at + 1] << 16) | (p_data[p_at + 2] << 8) | p_data[p_at + 3];
		}

		static byte ToByte(float p_v)
		{
			return (byte)Math.Round(Math.Clamp(p_v, 0f, 1f) * 255f);
		}

		// 8-bit RGBA, no filter
		public byte[] EncodeToPNG()
		{
			MemoryStream l_raw = new MemoryStream();
			using (ZLibStream l_z = new ZLibStream(l_raw, CompressionLevel.Optimal, true))
			{
				byte[] l_row = new byte[1 + m_width * 4];
				for (int y = m_height - 1; y >= 0; y--)
				{
					for (int x = 0; x < m_width; x++)
					{
						Color l_c = m_pixels[y * m_width + x];
						l_row[1 + x * 4] = ToByte(l_c.r);
						l_row[2 + x * 4] = ToByte(l_c.g);
						l_row[3 + x * 4] = ToByte(l_c.b);
						l_row[4 + x * 4] = ToByte(l_c.a);
					}
					l_z.Write(l_row, 0, l_row.Length);
				}
			}
			MemoryStream l_out = new MemoryStream();
			l_out.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			MemoryStream l_header = new MemoryStream();
			WriteInt(l_header, m_width);
			WriteInt(l_header, m_height);
			l_header.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
			WriteChunk(l_out, "IHDR", l_header.ToArray());
			WriteChunk(l_out, "IDAT", l_raw.ToArray());
			WriteChunk(l_out, "IEND", new byte[0]);
			return l_out.ToArray();
		}

		// Reads a non-interlaced 8-bit PNG (grey, RGB, palette, grey+alpha, RGBA); anything else leaves the texture as it was.
		public bool LoadImage(byte[] p_data)
		{
			try
			{
				// Only PNG data gets past this check, so JPEG data returns false; Unity's
				// LoadImage loads both PNG and JPEG.
				if (p_data == null || p_data.Length < 8 || p_data[0] != 137 || p_data[1] != 80 || p_data[2] != 78 || p_data[3] != 71)
				{
					return false;
				}
				int l_w = 0, l_h = 0, l_type = 0;
				byte[] l_palette = null, l_alpha = null;
				MemoryStream l_idat = new MemoryStream();
				for (int l_at = 8; l_at + 8 <= p_data.Length; )
				{
					int l_len = ReadInt(p_data, l_at);
					string l_chunk = System.Text.Encoding.ASCII.GetString(p_data, l_at + 4, 4);
					int l_body = l_at + 8;
					if (l_chunk == "IHDR")
					{
						l_w = ReadInt(p_data, l_body);
						l_h = ReadInt(p_data, l_body + 4);
						l_type = p_data[l_body + 9];
						if (p_data[l_body + 8] != 8 || p_data[l_body + 12] != 0)
						{
							return false;
						}
					}
					else if (l_chunk == "PLTE")
					{
						l_palette = new byte[l_len];
						Array.Copy(p_data, l_body, l_palette, 0, l_len);
					}
					else if (l_chunk == "tRNS")
					{
						l_alpha = new byte[l_len];
						Array.Copy(p_data, l_body, l_alpha, 0, l_len);
					}
					else if (l_chunk == "IDAT")
					{
						l_idat.Write(p_data, l_body, l_len);
					}
					else if (l_chunk == "IEND")
					{
						break;
					}
					l_at = l_body + l_len + 4;
				}
				int l_bpp = l_type == 0 || l_type == 3 ? 1 : l_type == 2 ? 3 : l_type == 4 ? 2 : l_type == 6 ? 4 : 0;
				if (l_w <= 0 || l_h <= 0 || l_bpp == 0 || (l_type == 3 && l_palette == null))
				{
					return false;
				}
				int l_stride = l_w * l_bpp;
				byte[] l_raw = new byte[(l_stride + 1) * l_h];
				l_idat.Position = 0;
				using (ZLibStream l_z = new ZLibStream(l_idat, CompressionMode.Decompress))
				{
					l_z.ReadExactly(l_raw, 0, l_raw.Length);
				}
				Color[] l_pixels = new Color[l_w * l_h];
				byte[] l_prev = new byte[l_stride], l_cur = new byte[l_stride];
				for (int y = 0; y < l_h; y++)
				{
					int l_filter = l_raw[y * (l_stride + 1)];
					Array.Copy(l_raw, y * (l_stride + 1) + 1, l_cur, 0, l_stride);
					for (int i = 0; i < l_stride; i++)
					{
						int a = i >= l_bpp ? l_cur[i - l_bpp] : 0, b = l_prev[i], c = i >= l_bpp ? l_prev[i - l_bpp] : 0;
						int l_pred = l_filter == 1 ? a : l_filter == 2 ? b : l_filter == 3 ? (a + b) / 2 : l_filter == 4 ? Paeth(a, b, c) : 0;
						l_cur[i] = (byte)(l_cur[i] + l_pred);
					}
					for (int x = 0; x < l_w; x++)
					{
						int p = x * l_bpp;
						Color l_c;
						if (l_type == 3)
						{
							int l_i = l_cur[p];
							l_c = new Color(l_palette[l_i * 3] / 255f, l_palette[l_i * 3 + 1] / 255f, l_palette[l_i * 3 + 2] / 255f,
								l_alpha != null && l_i < l_alpha.Length ? l_alpha[l_i] / 255f : 1f);
						}
						else if (l_bpp <= 2)
						{
							l_c = new Color(l_cur[p] / 255f, l_cur[p] / 255f, l_cur[p] / 255f, l_bpp == 2 ? l_cur[p + 1] / 255f : 1f);
						}
						else
						{
							l_c = new Color(l_cur[p] / 255f, l_cur[p + 1] / 255f, l_cur[p + 2] / 255f, l_bpp == 4 ? l_cur[p + 3] / 255f : 1f);
						}
						l_pixels[(l_h - 1 - y) * l_w + x] = l_c;
					}
					byte[] l_swap = l_prev;
					l_prev = l_cur;
					l_cur = l_swap;
				}
				m_width = l_w;
				m_height = l_h;
				m_pixels = l_pixels;
				// The result is always ARGB32 here, whatever the PNG's colour type; the RGB24 rule
				// in Store therefore no longer applies after a load.
				format = TextureFormat.ARGB32;
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		static int Paeth(int p_a, int p_b, int p_c)
		{
			int p = p_a + p_b - p_c, pa = Math.Abs(p - p_a), pb = Math.Abs(p - p_b), pc = Math.Abs(p - p_c);
			return pa <= pb && pa <= pc ? p_a : pb <= pc ? p_b : p_c;
		}

		#endregion
	}
}
