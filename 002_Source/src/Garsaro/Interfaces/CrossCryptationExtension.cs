/*
 * Wraps the byte-level ICrossCryptation calls for text: Encrypt turns UTF-8 text into Base64
 * ciphertext, and Decrypt reverses both steps, so ciphertext travels as printable strings.
 */
using System;
using System.Text;

namespace Garsaro.Interfaces
{
    public static class CrossCryptationExtension
    {
        public static string Encrypt(this ICrossCryptation c, string value, string key, byte[] salt)
        {
            var src = Encoding.UTF8.GetBytes(value);
            return Convert.ToBase64String(c.Encrypt(src, key, salt));
        }

        public static string Decrypt(this ICrossCryptation c, string value, string key, byte[] salt)
        {
            // Convert.FromBase64String throws FormatException when value is not valid Base64.
            var src = Convert.FromBase64String(value);
            var buffer = c.Decrypt(src, key, salt);
            return Encoding.UTF8.GetString(buffer, 0, buffer.Length);
        }
    }
}
