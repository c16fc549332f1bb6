/*
 * Holds the version strings of the Android app, its add-on and the iPhone app.
 */
namespace garsaro.shared.Mobile
{
	public class AppVersions
	{
		public string AndroidAppVersion { get; set; }

		public string AndroidAddOnVersion { get; set; }
		public string IphoneAppVersion { get; set; }
	}
}
