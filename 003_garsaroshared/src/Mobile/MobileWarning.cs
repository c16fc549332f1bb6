/*
 * One warning for a mobile device; its status is written to JSON as the enum name, not a number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace garsaro.shared.Mobile
{
	public class MobileWarning
	{
		public int Id { get; set; }
		public string WarningId { get; set; }
		public bool UserCanDelete { get; set; }
		[JsonConverter(typeof(StringEnumConverter))]
		public WarningStatus WarningStatus { get; set; }
	}
}
