/*
 * Builds and sends scan upload payloads. A package is a two-byte length, then the mobile bag bytes
 * read from configuration, then serialized items, optionally wrapped as a JSON array.
 * PackageDirect writes one such package for a set of asset records through a deflate stream.
 * ScanDataUploader posts the bytes with a timeout taken from settings, turns failures into a
 * result object instead of throwing, and records the measured transfer rate in LastRatio.
 * UploadDirect also forwards a successful server reply to the platform resolver.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using garsaro.shared;
using Newtonsoft.Json;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Garsaro.Model;

namespace Garsaro.Helpers
{
    public partial class ScanDataPackage
    {
        /// <summary>
        /// Serialized mobile bag written at the head of every package; it stays null when the
        /// configured bag deserializes to null.
        /// </summary>
        byte[] _bag;

        public ScanDataPackage()
        {
            var bag = JsonConvert.DeserializeObject<MobileBag>(ConfigKeys.MobileBag);
            if (bag != null)
                _bag = bag.GetBytes();
        }
        
        public void PackageTransmission(Stream output, Func<IEnumerable<byte[]>> getData, out long totalLength, bool asarray = true)
        {
            bool first = true;

            // Starts at the bag length plus four and grows by each item's length; for example, a
            // 10-byte bag with items of 100 and 50 bytes gives 164.
            totalLength = _bag.Length + 2 + 2;

            //Write out the mobile bag
            output.Write(BitConverter.GetBytes((ushort)_bag.Length), 0, 2);
            // The prefix just written is the bag length in machine byte order; the cast keeps only
            // the low 16 bits, so it matches the bag only when the bag is under 65536 bytes.
            output.Write(_bag, 0, _bag.Length);

            if (asarray)
                output.Write(Encoding.UTF8.GetBytes("["), 0, 1);

            // A null getData or a null sequence writes an empty body, which is "[]" when asarray
            // is set.
            var dat = getData?.Invoke();
            if (dat != null)
            {
                foreach (var x in dat)
                {
                    // A comma goes before every item except the first, which gives the array its
                    // separators.
                    if (!first)
                        output.Write(Encoding.UTF8.GetBytes(","), 0, 1);
                    else
                        first = false;

                    totalLength += x.Length;

                    output.Write(x, 0, x.Length);
                }
            }

            if (asarray)
                output.Write(Encoding.UTF8.GetBytes("]"), 0, 1);

            output.Flush();
        }

        /// <summary>
        /// NOTE: This uses compression!!
        /// </summary>
        /// <param name="info"></param>
        /// <param name="location"></param>
        /// <returns></returns>
        public byte[] PackageDirect(Model.AssetRecord[] info, LocationInfo location, bool asarray)
        {
            var ms = new MemoryStream();
            long totalLength = 0;
            // Disposing the deflate stream finishes the compressed data and closes ms; ToArray
            // still works on a closed MemoryStream.
            using (var ds = new DeflateStream(ms, CompressionLevel.Fastest))
            {
                var dinfo = CreateDetectorInfo(location);
                dinfo.GarsaRos = info;
                // PackageOne yields a single serialized DetectorInfo that holds all the records,
                // so the package has one item.
                PackageTransmission(ds, () => PackageOne(dinfo), out totalLength, asarray);
                ds.Flush();
            }
            ms.Flush();

            return ms.ToArray();
        }


        protected byte[] SerializeInfo(DetectorInfo info)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(info));
        }

        private IEnumerable<byte[]> PackageOne(DetectorInfo info)
        {
            yield return SerializeInfo(info);
        }
    }

    public class ScanDataUploadResult
    {
        public Exception Error { get; private set; }
        public double Ratio { get; private set; }

        /// <summary>
        /// Only set if upload result is downloaded and passed in. 
        /// </summary>
        public byte[] Result { get; private set; }

        public ScanDataUploadResult(Exception error, double ratio, byte[] result)
        {
            Error = error;
            Ratio = ratio;
            Result = result;
        }
    }

    public partial class ScanDataUploader : ScanDataPackage, IScanDataUploader
    {
        #region Interface

        string _url;
        int cycle;

        /// <summary>
        /// Reports no size limit to callers.
        /// </summary>
        public long MaxPayload => Int64.MaxValue;

        /// <summary>
        /// Bytes per second of the last upload; it is 20000 until an upload has been measured.
        /// </summary>
        public double LastRatio { get; set; } = 20000;

        public ScanDataUploader()
        {
            _url = IScanDataUploaderExtension.ScandataUploadUrl;
        }

        async Task<ScanDataUploadResult> UploadInternal(byte[] data, CancellationToken? cancel = null, string serverUrl = null)
        {
            Exception error = null;
            byte[] result = null;

            // When serverUrl is given it replaces the configured address; the parameters are
            // appended with "&".
            string uri = (serverUrl ?? _url) + "&v=" + ConfigKeys.Version.ToString();

            // The timeout, in seconds, comes from the BackgroundUploadTimeout setting.
            var timeout = ConfigKeys.GetSetting<int>(ConfigKeys.BackgroundUploadTimeout, 4, true);
            var hc = new Helpers.Webhelpers.CrossHttpClient(TimeSpan.FromSeconds(timeout));
            var d1 = DateTime.Now;
            try
            {
                // The local send time goes into the query in the round-trip "o" format,
                // URL-encoded.
                if (cancel != null)
                    result = await hc.PostAsync(uri + "&localtime=" + Helpers.Webhelpers.HttpUtillity.UrlEncode(d1.ToString("o")), data, cancel.Value, false);
                else
                    result = await hc.PostAsync(uri + "&localtime=" + Helpers.Webhelpers.HttpUtillity.UrlEncode(d1.ToString("o")), data, false);
            }
            catch (Exception exc)
            {
                // Errors are returned in the result rather than thrown, and the rate is still
                // recorded.
                error = exc;
            }
            var span = (DateTime.Now - d1).TotalMilliseconds;

            // Example: 40000 bytes in 2000 ms gives 20000 bytes/s; a zero-millisecond span gives
            // an infinite ratio.
            LastRatio = CalculateRatio((long)span, data.Length);

            return new ScanDataUploadResult(error, LastRatio, result);
        }

        public async Task<ScanDataUploadResult> Upload(byte[] data, string serverUrl = null)
        {
            return await UploadInternal(data, null, serverUrl);
        }

        public async Task<ScanDataUploadResult> UploadDirect(Model.AssetRecord[] result, LocationInfo location, CancellationToken cancel, string serverUrl = null)
        {
            // Array brackets are used only with the default URL; when serverUrl is set, the
            // package body is the bare item.
            var sres = await UploadInternal(PackageDirect(result, location, serverUrl == default), cancel, serverUrl);

            // Only a reply without an error is forwarded to resolver listeners.
            if (sres.Error == default)
            {
                //Post the response to anyone listening
                Garsaro.Shared.Internal.ServiceHelper.Instance.Resolver.OnUploadResult(sres.Result);
            }

            return sres;
        }

        private double CalculateRatio(long ms, long bytes)
        {
            double secs = ms / 1000d;

            return bytes / secs;
        }
        #endregion
    }
}
