// Stand-in for the game's update server (GameServer/ip.php and GameServer/query.php), as
// BrainsssServerQuery talks to it. A small HTTP/1.1 server on 127.0.0.1 that also answers
// proxy-style requests (absolute URI), so the game reaches it through http_proxy unchanged.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

public class GameServer
{
	// Same shared key as BrainsssServerQuery.BuildKey(): its length, then the key.
	public const string c_sharedKey = "SERVER_SHARED_KEY_PLACEHOLDER";

	public string m_key = c_sharedKey.Length + c_sharedKey;
	private TcpListener m_listener;
	private string m_updatesFolder;

	public int Port { get { return ((IPEndPoint)m_listener.LocalEndpoint).Port; } }

	// Port 0 takes a free port; Port tells which.
	public int Start(int p_port, string p_updatesFolder)
	{
		m_updatesFolder = p_updatesFolder;
		m_listener = new TcpListener(IPAddress.Loopback, p_port);
		m_listener.Start();
		Task.Run(AcceptLoop);
		return Port;
	}

	public void Stop()
	{
		m_listener.Stop();
	}

	private async Task AcceptLoop()
	{
		while (true)
		{
			TcpClient l_client;
			try
			{
				l_client = await m_listener.AcceptTcpClientAsync();
			}
			catch (Exception)
			{
				return;
			}
			_ = Task.Run(() => Serve(l_client));
		}
	}

	private void Serve(TcpClient p_client)
	{
		using (p_client)
		{
			try
			{
				NetworkStream l_stream = p_client.GetStream();
				byte[] l_head = ReadHead(l_stream);
				if (l_head == null)
				{
					return;
				}
				string[] l_lines = Encoding.ASCII.GetString(l_head).Split("\r\n");
				string[] l_request = l_lines[0].Split(' ');
				if (l_request.Length < 3)
				{
					return;
				}
				int l_length = 0;
				foreach (string l_line in l_lines)
				{
					int l_colon = l_line.IndexOf(':');
					if (l_colon <= 0)
					{
						continue;
					}
					string l_name = l_line.Substring(0, l_colon).Trim().ToLowerInvariant();
					string l_value = l_line.Substring(l_colon + 1).Trim();
					if (l_name == "content-length")
					{
						int.TryParse(l_value, out l_length);
					}
					else if (l_name == "expect" && l_value.ToLowerInvariant() == "100-continue")
					{
						l_stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
					}
				}
				byte[] l_body = new byte[l_length];
				l_stream.ReadExactly(l_body, 0, l_length);

				string l_target = l_request[1];
				string l_path = l_target;
				string l_query = string.Empty;
				if (Uri.TryCreate(l_target, UriKind.Absolute, out Uri l_uri) && l_uri.Scheme.StartsWith("http"))
				{
					l_path = l_uri.AbsolutePath;
					l_query = l_uri.Query.TrimStart('?');
				}
				else if (l_target.Contains('?'))
				{
					l_path = l_target.Substring(0, l_target.IndexOf('?'));
					l_query = l_target.Substring(l_target.IndexOf('?') + 1);
				}

				Dictionary<string, string> l_form = ParseForm(l_query);
				foreach (KeyValuePair<string, string> l_field in ParseForm(Encoding.UTF8.GetString(l_body)))
				{
					l_form[l_field.Key] = l_field.Value;
				}

				string l_ip = ((IPEndPoint)p_client.Client.RemoteEndPoint).Address.ToString();
				string l_status = "200 OK";
				string l_answer;
				if (l_path.EndsWith("/ip.php"))
				{
					l_answer = l_ip;
				}
				else if (l_path.EndsWith("/query.php"))
				{
					l_answer = Answer(l_ip, Field(l_form, "id"), Field(l_form, "luid"));
				}
				else
				{
					l_status = "404 Not Found";
					l_answer = string.Empty;
				}
				Console.WriteLine("[GameServer] " + l_request[0] + " " + l_target + " -> " + l_status + ", " + l_answer.Length + " chars");

				byte[] l_bytes = Encoding.UTF8.GetBytes(l_answer);
				string l_reply = "HTTP/1.1 " + l_status + "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + l_bytes.Length + "\r\nConnection: close\r\n\r\n";
				l_stream.Write(Encoding.ASCII.GetBytes(l_reply));
				l_stream.Write(l_bytes);
			}
			catch (Exception e)
			{
				Console.WriteLine("[GameServer] " + e.Message);
			}
		}
	}

	// query.php: nothing when the caller's last update id is current, else the signed update.
	public string Answer(string p_ip, string p_id, string p_luid)
	{
		string l_data = UpdateData();
		if (l_data.Length == 0)
		{
			return string.Empty;
		}
		string l_sum = Md5Sum(p_ip + p_id + m_key + l_data);
		if (l_sum == p_luid)
		{
			return string.Empty;
		}
		return l_sum + "\n" + l_data;
	}

	// Each file of the updates folder as BrainsssServerQuery.ProcessData reads it:
	// "<size> <name>\n<data>\n", where size counts the space, the name and the data.
	public string UpdateData()
	{
		if (m_updatesFolder == null || !Directory.Exists(m_updatesFolder))
		{
			return string.Empty;
		}
		string[] l_files = Directory.GetFiles(m_updatesFolder);
		Array.Sort(l_files, StringComparer.Ordinal);
		StringBuilder l_data = new StringBuilder();
		foreach (string l_file in l_files)
		{
			string l_name = Path.GetFileName(l_file);
			string l_text = File.ReadAllText(l_file);
			l_data.Append(l_name.Length + 1 + l_text.Length).Append(' ').Append(l_name).Append('\n').Append(l_text).Append('\n');
		}
		return l_data.ToString();
	}

	public static string Md5Sum(string p_text)
	{
		return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(p_text)));
	}

	private static byte[] ReadHead(NetworkStream p_stream)
	{
		MemoryStream l_head = new MemoryStream();
		int l_byte;
		while ((l_byte = p_stream.ReadByte()) >= 0)
		{
			l_head.WriteByte((byte)l_byte);
			long l_n = l_head.Length;
			if (l_n >= 4 && l_head.GetBuffer()[l_n - 4] == '\r' && l_head.GetBuffer()[l_n - 3] == '\n' && l_head.GetBuffer()[l_n - 2] == '\r' && l_head.GetBuffer()[l_n - 1] == '\n')
			{
				return l_head.ToArray();
			}
		}
		return null;
	}

	private static Dictionary<string, string> ParseForm(string p_text)
	{
		Dictionary<string, string> l_form = new Dictionary<string, string>();
		foreach (string l_pair in p_text.Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			int l_eq = l_pair.IndexOf('=');
			string l_name = l_eq < 0 ? l_pair : l_pair.Substring(0, l_eq);
			string l_value = l_eq < 0 ? string.Empty : l_pair.Substring(l_eq + 1);
			l_form[Unescape(l_name)] = Unescape(l_value);
		}
		return l_form;
	}

	private static string Unescape(string p_text)
	{
		return Uri.UnescapeDataString(p_text.Replace('+', ' '));
	}

	private static string Field(Dictionary<string, string> p_form, string p_name)
	{
		string l_value;
		return p_form.TryGetValue(p_name, out l_value) ? l_value : string.Empty;
	}
}
