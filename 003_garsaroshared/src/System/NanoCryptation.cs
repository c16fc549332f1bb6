/*
 * Password-based AES encryption in which each call derives a 32-byte key and then a 16-byte IV
 * from one Rfc2898DeriveBytes stream over the password and salt. Because of this, Decrypt
 * recreates the same pair only when it gets the same password and salt. A salt comes from the
 * caller, from a random generator of the requested length, or from TimeSalt, which gives one salt
 * per time window. The class also turns RSA public keys into the joined Base64 string that
 * AsymmetricCryptation exchanges, and back.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace garsaro.shared.System
{
    public static class NanoCryptation
    {
        public static readonly string KeyString = "KEY_PLACEHOLDER";
        public static readonly string AdminKeyString = "ADMIN_KEY_PLACEHOLDER";
        /// <summary>
        /// Builds a new array on each read, so a caller that changes it does not affect later
        /// reads.
        /// </summary>
        public static byte[] Salt => Encoding.UTF8.GetBytes("1001101000");
        public static byte[] Encrypt(byte[] data, String key, byte[] salt)
        {
            using (var crypter = Aes.Create())
            {

                var keygenerator = new Rfc2898DeriveBytes(key, salt);
                crypter.Key = keygenerator.GetBytes(32);
                // The IV is read after the key from the same derivation stream; reversing these
                // two calls here but not in Decrypt would break every round trip.
                crypter.IV = keygenerator.GetBytes(16);

                using (var msEncrypt = new MemoryStream())
                {
                    using (var csEncrypt = new CryptoStream(msEncrypt, crypter.CreateEncryptor(), CryptoStreamMode.Write))
                    {

                        csEncrypt.Write(data, 0, data.Length);
                        // Closing flushes the final padded block into the memory stream; reading
                        // the stream before this point would lose that block.
                        csEncrypt.Close();
                    }
                    return msEncrypt.ToArray();
                }
            }
        }

        public static byte[] Encrypt(byte[] data, String pwd, int saltLen, out byte[] salt)
        {
            using (var crypter = Aes.Create())
            {

                // Makes a random salt of saltLen bytes and returns it through salt, and the caller
                // must keep it with the ciphertext in order to decrypt.
                var keygenerator = new Rfc2898DeriveBytes(pwd, saltLen);
                crypter.Key = keygenerator.GetBytes(32);
                crypter.IV = keygenerator.GetBytes(16);
                salt = keygenerator.Salt;

                using (var msEncrypt = new MemoryStream())
                {
                    using (var csEncrypt = new CryptoStream(msEncrypt, crypter.CreateEncryptor(), CryptoStreamMode.Write))
                    {

                        csEncrypt.Write(data, 0, data.Length);
                        csEncrypt.Close();
                    }
                    return msEncrypt.ToArray();
                }
            }
        }

        public static string Base64Encrypt(byte[] data, string pwd, int saltLen, out byte[] salt)
        {
            return Convert.ToBase64String(Encrypt(data, pwd, saltLen, out salt));
        }

        public static string Base64Encrypt(byte[] data, string pwd, byte[] salt)
        {
            return Convert.ToBase64String(Encrypt(data, pwd, salt));
        }

        public static byte[] TimeSalt(DateTime time, int resolution = 15)
        {
            // Rounds the minutes since UnixTime.Epoc down to a multiple of resolution and returns
            // the 8 bytes of that long, so all times in one window give the same salt. For
            // example, 47 minutes with resolution 15 gives 47 / 15 = 3, and 3 times 15 = 45.
            return BitConverter.GetBytes(((long)(time - UnixTime.Epoc).TotalMinutes / resolution) * resolution);
        }
        public static byte[] Decrypt(byte[] data, String key, byte[] salt)
        {
            using (var crypter = Aes.Create())
            {

                var keygenerator = new Rfc2898DeriveBytes(key, salt);
                crypter.Key = keygenerator.GetBytes(32);
                crypter.IV = keygenerator.GetBytes(16);

                using (var msDecrypt = new MemoryStream())
                {
                    using (var csDecrypt = new CryptoStream(msDecrypt, crypter.CreateDecryptor(), CryptoStreamMode.Write))
                    {

                        csDecrypt.Write(data, 0, data.Length);
                        // Close flushes the data and strips the padding, so a wrong password or
                        // salt usually shows up here as a CryptographicException.
                        csDecrypt.Close();
                    }
                    return msDecrypt.ToArray();
                }
            }
        }

        public static byte[] Base64Decrypt(string data, string key, byte[] salt)
        {
            return Decrypt(Convert.FromBase64String(data), key, salt);
        }

        public static string RSAPublicKeyToString(this RSAParameters p)
        {
            // The exponent and modulus are encoded separately and joined with no separator between
            // them.
            return String.Join("", new[] { p.Exponent, p.Modulus }.Select(n => Convert.ToBase64String(n)));
        }

        public static RSAParameters ToRSAPublicKey(this String str)
        {
            return ToRSAPublicKey(Convert.FromBase64String(str));
        }

        public static RSAParameters ToRSAPublicKey(this byte[] key)
        {
            // Splits the bytes at offset 3 using Cut and Slice. This matches RSAPublicKeyToString
            // when the exponent is three bytes, because three bytes encode to four Base64
            // characters with no padding, so the joined string decodes as one buffer.
            return new RSAParameters()
            {
                Exponent = key.Cut(0, 3),
                Modulus = key.Slice(3)
            };
        }
    }
}
