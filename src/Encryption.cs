using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// セーブデータの暗号化（AES-256-CBC、毎回ランダムなIVを先頭に付けてbase64）
/// </summary>
public static class Encryption
{
	// 鍵はこのクラスだけが持つ合言葉のSHA-256
	static readonly byte[] key = SHA256.HashData(Encoding.UTF8.GetBytes("save-file key 7f3a9c41"));

	public static string EncryptString(string plain)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = key;
			byte[] body = aes.EncryptCbc(Encoding.UTF8.GetBytes(plain), aes.IV);
			return Convert.ToBase64String([.. aes.IV, .. body]);
		}
	}

	public static string DecryptString(string encrypted)
	{
		byte[] all = Convert.FromBase64String(encrypted);
		using (Aes aes = Aes.Create())
		{
			aes.Key = key;
			return Encoding.UTF8.GetString(aes.DecryptCbc(all.AsSpan(16), all.AsSpan(0, 16)));
		}
	}
}
