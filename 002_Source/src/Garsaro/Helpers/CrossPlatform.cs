/*
 * Provides platform-neutral helpers: JSON-backed object settings, a static file system facade,
 * stream read and write extensions, and a hand-built JSON writer for exceptions. CrossFileSystem
 * resolves ICrossFileSystem from ServiceHelperBase on first use and forwards to it, adding a read
 * retry loop, whole-file read and write helpers, and async variants that run the synchronous calls
 * on the thread pool. The whole-file helpers open a stream, hand it to a StreamExtension method
 * and dispose it afterwards. ExceptionSerializer walks an exception and its inner exceptions,
 * escaping each string so it can be embedded in JSON text.
 */
using Newtonsoft.Json;
using Garsaro.Helpers;
using Garsaro.Model;
using Xamarin.Forms;
using Garsaro.MobileApp.Shared;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq.Expressions;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Numerics;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using System.Linq;
using garsaro.shared;
using Garsaro.Attributes;
using Garsaro.Interfaces;
using Garsaro.Shared.Internal;

namespace Garsaro.Helpers
{
    /// <summary>
    /// Keeps one object in ConfigKeys.Current as a JSON string under a fixed key.
    /// </summary>
    public class ObjectSettting<T>
    {
        T _obj = default(T);
        bool isInitialized = false;
        string _key;
        public ObjectSettting(string key)
        {
            _key = key;
        }

        public T Value
        {
            get
            {
                if (!isInitialized)
                {
                    // A missing key gives null, and _obj is then returned unchanged.
                    var str = ConfigKeys.Current.GetValueOrDefault<string>(_key);
                    if (str != null)
                    {
                        _obj = JsonConvert.DeserializeObject<T>(str);
                    }
                }
                return _obj;
            }
            set
            {
                _obj = value;
                // Assigning null stores a null string, which a later read treats as no value.
                var str = value != null ? JsonConvert.SerializeObject(value) : null;
                ConfigKeys.Current.AddOrUpdateValue(_key, str);
            }
        }
    }

    /// <summary>
    /// General file system helpers
    /// </summary>
    public static class CrossFileSystem
    {
        private static ICrossFileSystem _fileSystem = null;
        /// <summary>
        /// Resolved from ServiceHelperBase on first access, so an ICrossFileSystem implementation
        /// must be registered before any helper here is called.
        /// </summary>
        public static ICrossFileSystem FileSystem { get { if (_fileSystem == null) { _fileSystem = ServiceHelperBase.Get<ICrossFileSystem>(); } return _fileSystem; } }

        /// <summary>
        /// Local storage for temporary files
        /// </summary>
        public static string CacheFolder
        {
            get
            {
                // The folder is created on demand on every access, so callers can write into it
                // without checking first.
                if (!DirectoryExists(FileSystem.CacheFolder))
                {
                    CreateDir(FileSystem.CacheFolder);
                }
                return FileSystem.CacheFolder;
            }
        }

        /// <summary>
        /// Create directory
        /// </summary>
        public static void CreateDir(string path)
        {
            FileSystem.CreateDir(path);
        }

        /// <summary>
        /// Checks if file exist in the shared storage
        /// </summary>
        /// <param name="path">Shared storage file path</param>
        public static bool FileExists(string path)
        {
            return FileSystem.FileExists(path);
        }

        public static bool DirectoryExists(string path)
        {
            return FileSystem.DirectoryExists(path);
        }

        /// <summary>
        /// List sub directories
        /// </summary>
        public static IEnumerable<string> ListDirectories(string filePath)
        {
            return FileSystem.ListDirectories(filePath);
        }

        /// <summary>
        /// List files
        /// </summary>
        public static IEnumerable<string> ListFiles(string filePath)
        {
            return FileSystem.ListFiles(filePath);
        }

        /// <summary>
        /// Open file for read
        /// </summary>
        /// <param name="path">Shared storage file path</param>
        public static async Task<Stream> OpenReadAsync(string path, int retryCount = 0, int retryDelay = 500)
        {
            // Runs the blocking OpenRead, including any retry waits, on a thread-pool thread.
            return await Async<Stream>(() => OpenRead(path, retryCount, retryDelay));
        }

        /// <summary>
        /// Open file for read
        /// </summary>
        /// <param name="path">Shared storage file path</param>
        public static Stream OpenRead(string path, int retryCount = 0, int retryDelay = 500)
        {
            Stream str = null;
            // A zero count or a zero delay means a single attempt, and any failure propagates.
            if (retryCount == 0 || retryDelay == 0)
            {
                str = FileSystem.OpenRead(path);
            }
            else
            {
                // Retries until an open succeeds or the count runs out. With retryCount 3 and
                // retryDelay 500, three failures make two 500 ms waits, and the third failure is
                // rethrown. A negative count skips the loop, so null is returned.
                while (retryCount > 0)
                {
                    try
                    {
                        str = FileSystem.OpenRead(path);
                        retryCount = 0;
                    }
                    catch
                    {
                        if (--retryCount == 0) throw;
                        // Blocks the calling thread for the delay.
                        Task.Delay(retryDelay).Wait();
                    }
                }
            }
            return str;
        }

        public static async Task<Stream> OpenWriteAsync(string path, bool append = false)
        {
            return await Async<Stream>(() => OpenWrite(path, append));
        }
        /// <summary>
        /// Open file for write
        /// </summary>
        /// <param name="path">Shared storage file path</param>
        public static Stream OpenWrite(string path, bool append=false)
        {
            return FileSystem.OpenWrite(path, append);
        }

        /// <summary>
        /// Get path delimiter
        /// </summary>
        public static char PathDelimiter()
        {
            return FileSystem.PathDelimiter();
        }

        /// <summary>
        /// Read file as text
        /// </summary>
        public static string ReadAllString(string path)
        {
            // A single attempt with no retry; the stream is disposed after the text is read.
            using (var str = OpenRead(path))
            {
                return str.ReadToEnd();
            }
        }

        public static async Task<string> ReadAllStringAsync(string path)
        {
            // The file is opened synchronously, and only the reading is awaited; the using block
            // keeps the stream open until that read completes.
            using (var str = OpenRead(path))
            {
                return await str.ReadToEndAsync();
            }
        }


        /// <summary>
        /// Read file as binary
        /// </summary>
        public static byte[] ReadAll(string path)
        {
            using (var str = OpenRead(path))
            {
                return str.ReadAll();
            }
        }

        /// <summary>
        /// Write text to file
        /// </summary>
        public static async Task WriteAllStringAsync(string path, string data)
        {
            // Opens without append, so the text goes through FileSystem.OpenWrite with append set
            // to false, and the stream is disposed after the awaited write and flush.
            using (var str = OpenWrite(path))
            {
                await str.WriteStringAsync(data);
            }
        }

        /// <summary>
        /// Write binary to file
        /// </summary>
        public static void WriteAll(string path, byte[] data)
        {
            using (var str = OpenWrite(path))
            {
                str.WriteAll(data);
            }
        }

        /// <summary>
        /// Delete file
        /// </summary>
        public static async Task DeleteFileAsync(string path)
        {
            await Async(() => { DeleteFile(path); });
        }

        public static void DeleteFile(string path)
        {
             FileSystem.DeleteFile(path);
        }

        /// <summary>
        /// Gets length property from stream
        /// </summary>
        public static long FileLength(string path)
        {
            // Opens with three attempts 500 ms apart, so a busy file can block the caller for
            // about a second before the error surfaces.
            using (var str = OpenRead(path, 3, 500))
            {
                return str.Length;
            }
        }

        /// <summary>
        /// Wraps a synchronous call with Task.Run so the async helpers can be awaited from UI code.
        /// </summary>
        public static async Task Async(Action ac)
        {
            await Task.Run(ac);
        }
        public static async Task<T> Async<T>(Func<T> func)
        {
            return await Task.Run(func);
        }


    }

    public static class StreamExtension
    {
        public static string ReadToEnd(this Stream str)
        {
            // The reader is not disposed, so closing the stream is left to the caller.
            return new StreamReader(str).ReadToEnd();
        }
        public static async Task<string> ReadToEndAsync(this Stream str)
        {
            return await new StreamReader(str).ReadToEndAsync();
        }

        public static byte[] ReadAll(this Stream str)
        {
            // Reads Length bytes from the current position, so the stream must support Length, and
            // the length is cast to int.
            return new BinaryReader(str).ReadBytes((int)str.Length);
        }

        public static async Task WriteStringAsync(this Stream str, string data)
        {
            // The writer uses StreamWriter's default encoding and is flushed but not disposed, so
            // the stream stays open for the caller's using block.
            var wr = new StreamWriter(str);
            await wr.WriteAsync(data);
            await wr.FlushAsync();
        }

        public static void WriteAll(this Stream str, byte[] data)
        {
            str.Write(data, 0, data.Length);
        }
    }

    // Class to serialize exceptions
    public static class ExceptionSerializer
    {
        /// <summary>
        /// Decides whether the character at i must be escaped: control characters, quotes,
        /// backslashes, the two Unicode line and paragraph separators, and a slash right after
        /// '&lt;'. A surrogate is escaped only when it is unpaired, meaning a high surrogate not
        /// followed by a low one, or a low surrogate not preceded by a high one.
        /// </summary>
        private static bool NeedEscape(string src, int i)
        {
            char val = src[i];
            return
                val < 32 ||    /* Control chars */
                val == '"' ||
                val == '\\' ||
                (val >= '\ud800' && val <= '\udbff' && (i == src.Length - 1 || src[i + 1] < '\udc00' || src[i + 1] > '\udfff')) ||
                (val >= '\udc00' && val <= '\udfff' && (i == 0 || src[i - 1] < '\ud800' || src[i - 1] > '\udbff')) ||
                val == '\u2028' || /* Line separator */
                val == '\u2029' || /* Paragraph separator */
                (val == '/' && i > 0 && src[i - 1] == '<') /* Avoid closing XML tags if used as a template literal */;
        }

        private static string EscapeString(string src)
        {
            StringBuilder sb = new StringBuilder();
            int start = 0;
            for (int i = 0; i < src.Length; i++)
            {
                if (NeedEscape(src, i))
                {
                    sb.Append(src, start, i - start);
                    switch (src[i])
                    {
                        case '\b': sb.Append("\\b"); break;
                        case '\f': sb.Append("\\f"); break;
                        case '\n': sb.Append("\\n"); break;
                        case '\r': sb.Append("\\r"); break;
                        case '\t': sb.Append("\\t"); break;
                        case '\"': sb.Append("\\\""); break;
                        case '\\': sb.Append("\\\\"); break;
                        case '/': sb.Append("\\/"); break;
                        default:
                            sb.Append("\\u");
                            sb.Append(((int)src[i]).ToString("x04")); break;
                    }

                    start = i + 1;
                }
            }
            // Appends the run after the last escaped character; with no escapes at all, this
            // copies the whole string.
            sb.Append(src, start, src.Length - start);
            return sb.ToString();
        }

        public static string SerializeException(Exception value)
        {
            StringBuilder sb = new StringBuilder();
            WriteExceptionToJsonForLogging(value, sb);
            return sb.ToString();
        }

        /// <summary>
        /// Writes Message, StackTrace and Source as string members when they are not null, then
        /// nests any InnerException as a JSON object by recursion, so the depth matches the
        /// exception chain.
        /// </summary>
        private static void WriteExceptionToJsonForLogging(Exception value, StringBuilder sb)
        {
            sb.Append("{");
            if (value.Message != null)
            {
                sb.Append("\"Message\":\"");
                sb.Append(EscapeString(value.Message));
                sb.Append("\"");
            }

            if (value.StackTrace != null)
            {
                sb.Append(",\"StackTrace\":\"");
                sb.Append(EscapeString(value.StackTrace));
                sb.Append("\"");
            }

            if (value.Source != null)
            {
                sb.Append(",\"Source\":\"");
                sb.Append(EscapeString(value.Source));
                sb.Append("\"");
            }

            if (value.InnerException != null)
            {
                sb.Append(",\"InnerException\":");
                WriteExceptionToJsonForLogging(value.InnerException, sb);
            }

            sb.Append("}");
        }
    }
    /// <summary>
    /// Plain data carrier; ConfigKeys.UserAppLanguage stores it as JSON.
    /// </summary>
    public class LanguageItem
    {
        public string LanguageCode { get; set; }
        public String[] Bcp47list { get; set; }
        public string LanguageFriendlyNameLocal { get; set; }
        public string LanguageFriendlyNameInEnglish { get; set; }
    }
}
