using System;
using Garsaro.Model;

namespace Garsaro.Helpers
{
    public partial class ScanDataPackage
    {
        /// This phone's report at that place: created now, with the mobile bag and version from ConfigKeys.
        protected virtual DetectorInfo CreateDetectorInfo(LocationInfo location)
        {
            return new DetectorInfo()
            {
                Location = location,
                CreatedDate = DateTime.UtcNow,
                MobileBag = ConfigKeys.MobileBag,
                VersionName = ConfigKeys.VersionName,
                VersionCode = ConfigKeys.VersionCode,
            };
        }
    }

    public abstract partial class ScanDataUploader
    {
        /// Keeps the report and sends what is kept; done tells whether that went well.
        public abstract void BackgroundUpload(DetectorInfo info, Action<bool> done, Func<bool> connectedToWifi);

        public abstract void ClearTransmissionFiles();
    }
}
