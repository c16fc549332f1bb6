using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace garsaro.shared
{
    public static class StringExtensions
    {
        /// Splits "UpperCamelCase", "lowerCamelCase" or "snake_case" text into its words.
        public static IEnumerable<string> ToWords(this string text)
        {
            var word = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '_' || c == ' ' || c == '-')
                {
                    if (word.Length > 0) yield return word.ToString();
                    word.Clear();
                    continue;
                }
                bool boundary = word.Length > 0 && char.IsUpper(c) &&
                    (!char.IsUpper(text[i - 1]) || (i + 1 < text.Length && char.IsLower(text[i + 1])));
                if (boundary)
                {
                    yield return word.ToString();
                    word.Clear();
                }
                word.Append(c);
            }
            if (word.Length > 0) yield return word.ToString();
        }

        public static string ToUpperCamelCase(this string text)
        {
            return string.IsNullOrEmpty(text) ? text : char.ToUpperInvariant(text[0]) + text.Substring(1);
        }

        public static string ToLowerCamelCase(this string text)
        {
            return string.IsNullOrEmpty(text) ? text : char.ToLowerInvariant(text[0]) + text.Substring(1);
        }
    }

    public static class ByteArraySliceExtensions
    {
        /// The count bytes from start on.
        public static byte[] Cut(this byte[] data, int start, int count)
        {
            var outp = new byte[count];
            Buffer.BlockCopy(data, start, outp, 0, count);
            return outp;
        }

        /// The bytes from start to the end.
        public static byte[] Slice(this byte[] data, int start)
        {
            return Cut(data, start, data.Length - start);
        }
    }
}
