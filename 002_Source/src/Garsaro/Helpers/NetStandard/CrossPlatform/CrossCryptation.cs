/*
 * Encrypts and decrypts byte arrays with AES, taking key and IV from a password string and salt
 * through Rfc2898DeriveBytes. The first 32 derived bytes become the key and the next 16 the IV.
 * Decrypt draws them in the same order, so only the same key and salt reproduce the pair.
 */
using Garsaro.Interfaces;
using Garsaro.Attributes;
using System.Security.Cryptography;
using System.IO;

namespace Garsaro.Helpers.NetStandard.CrossPlatform
{
    [NanoPlatformImplementation(typeof(ICrossCryptation))]
    public class CrossCryptation : ICrossCryptation
    {
        public byte[] Encrypt(byte[] data, string key, byte[] salt)
        {
			using (Aes aes = Aes.Create()) {
				var pass = new Rfc2898DeriveBytes(key, salt);
				aes.Key = pass.GetBytes(32);
				aes.IV = pass.GetBytes(16);

				using (MemoryStream ms = new MemoryStream()) {
					using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write)) {
						cs.Write(data, 0, data.Length);
						// Closing the CryptoStream writes the final padded block before ToArray
						// reads the buffer.
						cs.Close();
					}

					return ms.ToArray();
				}
			}
        }

        public byte[] Decrypt(byte[] data, string key, byte[] salt)
        {
			using (Aes aes = Aes.Create()) {
				var pass = new Rfc2898DeriveBytes(key, salt);
				aes.Key = pass.GetBytes(32);
				aes.IV = pass.GetBytes(16);

				using (MemoryStream ms = new MemoryStream()) {
					using (CryptoStream cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write)) {
						cs.Write(data, 0, data.Length);
						cs.Close();
					}

					return ms.ToArray();
				}
			}
        }
    }
}
