/*
 * Queues detector readings as files in the cache folder and uploads them in compressed batches.
 * Each background call writes one reading to a new file and then lists all queued files, newest
 * first. It uploads them when on Wi-Fi or when the throttle count runs out. After a successful
 * upload, the files that were sent are deleted, and on failure they stay queued for a later
 * attempt.
 */
using Newtonsoft.Json;
using Garsaro.Attributes;
using Garsaro.Helpers;
using Garsaro.Interfaces;
using Garsaro.Model;
using garsaro.shared;
using Garsaro.MobileApp.Shared;
using Garsaro.Shared.Internal;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;

namespace Garsaro.MobileApp.Background
{
    [NanoPlatformImplementation(typeof(IScanDataUploader))]
    public class ScanDataQueue : ScanDataUploader
    {
        /// <summary>
        /// Read through GetSetting on every use, so a changed server value applies to the next
        /// throttle reset; the default is 6.
        /// </summary>
        int UploadThrottle { get { return ConfigKeys.GetSetting<int>(ConfigKeys.BackgroundUploadThrottle, 6); } }
        public async Task<ScanDataUploadResult> TransmitFiles(List<string> files)
        {

            var str = new MemoryStream();
            // Disposing the deflate stream completes the compressed data, so ToArray is read after
            // the using block; MemoryStream.ToArray still works on the closed stream.
            using (var defl = new DeflateStream(str, CompressionLevel.Fastest))
            {
                long transmittedLength = 0;
                PackageTransmission(defl,
                    () => ReadFiles(files, MaxPayload), out transmittedLength, true);
                defl.Flush();
            }
            str.Flush();
            return await Upload(str.ToArray());
        }

        public void AppendDetectorInfo(DetectorInfo info, Action<List<string>> listChanged)
        {
            // Picks a file name that is not in use, writes the serialized info to it, and then
            // reports the full queue, including the new file.
            var fname = CalculateFile();
            var dat = SerializeInfo(info);
            CrossFileSystem.WriteAll(fname, dat);
            listChanged?.Invoke(GetFileList());
        }

        public void CommitFiles(List<string> files)
        {
            foreach (var fn in files)
            {
                try
                {
                    // Delete failures are swallowed, so a file that cannot be removed stays queued
                    // and is sent again with a later batch.
                    CrossFileSystem.DeleteFile(fn);
                }
                catch
                {

                }
            }
        }

        public override void ClearTransmissionFiles()
        {
            foreach (var fn in GetFileList())
            {
                try
                {
                    CrossFileSystem.DeleteFile(fn);
                }
                catch (Exception)
                {
                }
            }
        }

        string CalculateFile()
        {
            string filePath = null;
            // Names start from the current UTC tick count and count upward until one is free, so
            // two writes in the same tick still get distinct files.
            var i = DateTime.UtcNow.Ticks;
            do
            {
                filePath = Path.Combine(CrossFileSystem.CacheFolder,
                            "detector" + i.ToString("D10") + ".json");
                i++;
            } while (CrossFileSystem.FileExists(filePath));
            return filePath;
        }

        List<string> GetFileList()
        {
            // Names embed the tick count, so a descending string sort lists the most recent
            // readings first.
            return CrossFileSystem.ListFiles(CrossFileSystem.CacheFolder)
                .Where(n => Path.GetFileName(n).StartsWith("detector"))
                .OrderByDescending(n => n)
                .Select(n => Path.Combine(CrossFileSystem.CacheFolder, n)).ToList();
        }

        IEnumerable<byte[]> ReadFiles(List<string> flist, long maxLength)
        {
            long currentLength = 0;
            int read = 0;
            foreach (var f in flist)
            {
                // The limit is checked before each file, so the last file can push the total past
                // maxLength: with a limit of 100 and files of 60 bytes each, two files are read,
                // 120 bytes in all.
                if (currentLength > maxLength) break;
                yield return CrossFileSystem.ReadAll(f);
                currentLength += CrossFileSystem.FileLength(f);
                read++;
            }
            // Only the files read are transmitted, and only those are committed
            flist.RemoveRange(read, flist.Count - read);
        }

        int skipCount;
        public override void BackgroundUpload(DetectorInfo info, Action<bool> done, Func<bool> connectedToWifi)
        {
            AppendDetectorInfo(info, async (d) =>
            {
                var cWifi = connectedToWifi?.Invoke() ?? ServiceHelper.Instance.ConnectedToWifi();
                skipCount--;
                // skipCount starts at zero, so the first call uploads. After that, it is reset to
                // UploadThrottle: with 6, the next five calls skip and the sixth uploads, unless
                // Wi-Fi is connected, which uploads every time.
                if (skipCount <= 0 || cWifi)
                {
                    skipCount = UploadThrottle;
                    var rt = await TransmitFiles(d);
                    if (rt.Error == null)
                    {
                        CommitFiles(d);
                        ServiceHelper.Instance.PostUploadResult(rt.Result);
                        done(true);
                    }
                    else
                    {
                        done(false);
                    }
                }
                else
                {
                    // A skipped upload still reports success, and its data stays queued in the
                    // cache folder.
                    done(true);
                }
            });
        }

        protected override DetectorInfo CreateDetectorInfo(LocationInfo location)
        {
            // A registered BLE scanner builds the info itself; otherwise the base implementation
            // does.
            if (ServiceHelper.Get<IBTLEScanner>() != null)
            {
                return ServiceHelper.Get<IBTLEScanner>().CreateInfo(location);
            }
            return base.CreateDetectorInfo(location);
        }
        public static void Init()
        {
        }
    }
}
