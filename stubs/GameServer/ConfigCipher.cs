// Stand-in for the game's server: the transport encoding of a slot config (AES, Base64) that the client's
// StringUtils.DecryptString undoes, keyed by the client's StringUtils.CONFIG_KEY.
using System;
using System.Security.Cryptography;
using System.Text;

namespace GameServer
{
	public static class ConfigCipher
	{
		// The key is the SHA-256 of the shared key string, the IV its first 16 bytes.
		public static string Encrypt(string plain)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(StringUtils.CONFIG_KEY));
				return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(plain), aes.Key[..16]));
			}
		}
	}
}
