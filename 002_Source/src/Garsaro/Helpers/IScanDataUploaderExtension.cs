/*
 * Adds two upload helpers to IScanDataUploader. One sends a single asset with its location to the
 * manual-registration URL through UploadDirect and returns only the result's Error. The other
 * JSON-serializes a DetectorInfo, encodes it as UTF-8 and passes it to Upload.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Garsaro.Interfaces;
using System.Threading;
using Garsaro.Model;
using Newtonsoft.Json;

namespace Garsaro.Helpers
{
    public static class IScanDataUploaderExtension
    {
		/// <summary>
		/// Rebuilt from ConfigKeys.ServerAddress on every read, so a changed server address takes
		/// effect.
		/// </summary>
		public static string ScandataUploadUrl => ConfigKeys.ServerAddress + "/api/mobilebin?action=uploadscandata";
		public static string ManualRegistrationUrl => ConfigKeys.ServerAddress + "/mobileapi.ashx?action=manualregistration";

		public static async Task<Exception> UploadManualRegistration(this IScanDataUploader uploader, AssetRecord asset, LocationInfo location, CancellationToken token)
		{
			return (await uploader.UploadDirect (new AssetRecord[] { asset }, location, token, ManualRegistrationUrl)).Error;
		}

		public static async Task<ScanDataUploadResult> SendDirect(this IScanDataUploader upl, DetectorInfo info)
		{
			return await upl.Upload (Encoding.UTF8.GetBytes (JsonConvert.SerializeObject (info)), null);
		}
    }
}
