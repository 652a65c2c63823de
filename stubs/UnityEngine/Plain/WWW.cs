// Stand-in for UnityEngine.WWW, WWWForm and AssetBundle (Unity 3.5/4.x API).
// http(s):// is real HTTP (HttpClient, so the standard http_proxy setting applies); file:// and jar:file:// read files.
// The request runs on a background task; isDone reads its completion.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		readonly List<string> m_fields = new List<string>();

		public void AddField(string p_fieldName, string p_value)
		{
			m_fields.Add(WebUtility.UrlEncode(p_fieldName) + "=" + WebUtility.UrlEncode(p_value ?? string.Empty));
		}

		// application/x-www-form-urlencoded
		public byte[] data
		{
			get { return Encoding.UTF8.GetBytes(string.Join("&", m_fields)); }
		}
	}

	// a bundle found holds, as its main asset, the view its file holds (JSON, as Resources' prefabs), else nothing
	public sealed class AssetBundle : Object
	{
		internal Object m_mainAsset;

		public Object mainAsset { get { return m_mainAsset; } }

		/// <summary>
		/// Empty in this stub, since a bundle holds no loaded data to free; Unity unloads the
		/// bundle's data and, when the argument is true, the objects loaded from it.
		/// </summary>
		public void Unload(bool p_unloadAllLoadedObjects)
		{
		}
	}

	public sealed class WWW
	{
		static readonly HttpClient s_client = new HttpClient();

		readonly string m_url;
		readonly Task<byte[]> m_task;
		string m_error;
		AssetBundle m_assetBundle;

		public WWW(string p_url) : this(p_url, (byte[])null)
		{
		}

		public WWW(string p_url, WWWForm p_form) : this(p_url, p_form.data)
		{
		}

		WWW(string p_url, byte[] p_postData)
		{
			m_url = p_url;
			m_task = Task.Run(() => Fetch(p_postData));
		}

		/// <summary>
		/// The version is ignored and nothing is cached, so every call fetches again; Unity keeps
		/// bundles in a local cache keyed by URL and version.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string p_url, int p_version)
		{
			return new WWW(p_url);
		}

		async Task<byte[]> Fetch(byte[] p_postData)
		{
			try
			{
				if (m_url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || m_url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
				{
					HttpResponseMessage l_response;
					if (p_postData != null)
					{
						ByteArrayContent l_content = new ByteArrayContent(p_postData);
						l_content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
						l_response = await s_client.PostAsync(m_url, l_content);
					}
					else
					{
						l_response = await s_client.GetAsync(m_url);
					}
					byte[] l_body = await l_response.Content.ReadAsByteArrayAsync();
					if (!l_response.IsSuccessStatusCode)
					{
						m_error = (int)l_response.StatusCode + " " + l_response.ReasonPhrase;
					}
					return l_body;
				}
				if (m_url.StartsWith("jar:file://", StringComparison.Ordinal))
				{
					// jar:file://ARCHIVE!/ENTRY: the entry when the archive is a zip that holds it, else an existing archive file is enough
					string l_rest = m_url.Substring("jar:file://".Length);
					int l_bang = l_rest.IndexOf("!/", StringComparison.Ordinal);
					string l_archive = l_bang < 0 ? l_rest : l_rest.Substring(0, l_bang);
					if (!File.Exists(l_archive))
					{
						m_error = "Couldn't open file " + l_archive;
						return new byte[0];
					}
					try
					{
						using (ZipArchive l_zip = ZipFile.OpenRead(l_archive))
						{
							ZipArchiveEntry l_entry = l_bang < 0 ? null : l_zip.GetEntry(l_rest.Substring(l_bang + 2));
							if (l_entry != null)
							{
								using (Stream l_in = l_entry.Open())
								{
									MemoryStream l_out = new MemoryStream();
									l_in.CopyTo(l_out);
									return l_out.ToArray();
								}
							}
						}
					}
					catch (InvalidDataException)
					{
					}
					return new byte[0];
				}
				if (m_url.StartsWith("file://", StringComparison.Ordinal))
				{
					string l_path = m_url.Substring("file://".Length);
					if (!File.Exists(l_path))
					{
						m_error = "Couldn't open file " + l_path;
						return new byte[0];
					}
					return File.ReadAllBytes(l_path);
				}
				m_error = "Unsupported URL " + m_url;
			}
			catch (Exception l_e)
			{
				m_error = l_e.InnerException != null ? l_e.InnerException.Message : l_e.Message;
			}
			return new byte[0];
		}

		public bool isDone { get { return m_task.IsCompleted; } }
		/// <summary>
		/// Only 0 or 1 in this stub; Unity reports the fraction downloaded so far.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public string error { get { return isDone ? m_error : null; } }
		public byte[] bytes { get { return isDone ? m_task.Result : new byte[0]; } }
		public string text { get { return isDone ? Encoding.UTF8.GetString(m_task.Result) : string.Empty; } }

		public AssetBundle assetBundle
		{
			get
			{
				if (!isDone || m_error != null)
				{
					return null;
				}
				if (m_assetBundle == null)
				{
					m_assetBundle = new AssetBundle();
					m_assetBundle.name = Path.GetFileNameWithoutExtension(m_url);
					if (bytes.Length > 0 && bytes[0] == '{')
					{
						m_assetBundle.m_mainAsset = JsonView.Load(text, m_assetBundle.name);
					}
				}
				return m_assetBundle;
			}
		}

		public void LoadImageIntoTexture(Texture2D p_texture)
		{
			p_texture.LoadImage(bytes);
		}
	}
}
