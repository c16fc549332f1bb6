using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Garsaro.Attributes;
using Garsaro.Interfaces;

namespace Garsaro.Droid.CrossPlatform
{
    [NanoPlatformImplementation(typeof(ICrossFileSystem))]
    public class CrossFileSystem : ICrossFileSystem
    {
        public string CacheFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Caches");

        public bool FileExists(string path) => File.Exists(path);
        public bool DirectoryExists(string path) => Directory.Exists(path);
        public void CreateDir(string path) => Directory.CreateDirectory(path);
        public IEnumerable<string> ListDirectories(string filePath)  => Directory.EnumerateDirectories(filePath);
        public IEnumerable<string> ListFiles(string filePath) => Directory.EnumerateFiles(filePath);

        public Stream OpenRead(string path) => File.OpenRead(path);

        public Stream OpenWrite(string path, bool append = false)
        {
            if(append)
            {
                return File.Open(path, FileMode.Append);
            }
            else
            {
                return File.Open(path, FileMode.Create);
            }
        }

        public char PathDelimiter() => Path.DirectorySeparatorChar;

        public void DeleteFile(string path) => File.Delete(path);
    }
}
