using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Crypt and Decrypt write no cipher: tables and saves stay plain text. Md5Sum is a real MD5.
/// </summary>
public static class CryptoHelper
{
	public static string Crypt(string p_text)
	{
		return p_text;
	}

	public static string Decrypt(string p_text)
	{
		return p_text;
	}

	/// <summary>
	/// MD5 of the UTF-8 bytes, as 32 lower-case hex digits.
	/// </summary>
	public static string Md5Sum(string p_text)
	{
		byte[] l_hash = MD5.HashData(Encoding.UTF8.GetBytes(p_text));
		StringBuilder l_hex = new StringBuilder(32);
		foreach (byte l_byte in l_hash)
		{
			l_hex.Append(l_byte.ToString("x2"));
		}
		return l_hex.ToString();
	}
}
