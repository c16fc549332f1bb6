/*
 * Holds three integer license status codes reported inside a mobile detector snapshot.
 */
namespace garsaro.shared
{
    public class KnoxLicenseInfo
    {
        public int LicenseError { get; set; }

        public int LicenseResult { get; set; }

        public int LicenseAttestationStatus { get; set; }

        public KnoxLicenseInfo()
        {
        }
    }
}
