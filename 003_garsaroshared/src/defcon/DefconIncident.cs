/*
 * Maps a mobile device's status flags to incident types, and defines the stored incident record.
 * IncidentTypes lists the incidents whose condition holds, and IncidentTypesDone lists the rest.
 * Together they name each of these thirteen types exactly once for any status. iOS flags count
 * only without DeviceDroid, while Android flags are checked for every device. DefconIncident saves
 * through the customer context and can carry an in-memory callback that Resolve runs.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;
using System.Collections.Generic;
using garsaro.shared.BaseClasses;
using garsaro.shared.Attributes;
using garsaro.shared.Tools;
using garsaro.shared.Transport;

namespace garsaro.shared.defcon
{
	public static class MobileStatusExtended
	{
		/// <summary>
		/// Example: DeviceDroid | iOS_Gps_Off | Droid_Gps_Off yields only Droid_Gps_Off, because
		/// DeviceDroid hides the iOS flag.
		/// </summary>
		public static IEnumerable<IncidentType> IncidentTypes(this MobileStatus status)
		{
			if (!status.HasFlag(MobileStatus.DeviceDroid) && status.HasFlag(MobileStatus.iOS_Bt_Off))
				yield return IncidentType.iOS_Bt_Off;

			if (!status.HasFlag(MobileStatus.DeviceDroid) && status.HasFlag(MobileStatus.iOS_Gps_Off))
				yield return IncidentType.iOS_Gps_Off;

			if (!status.HasFlag(MobileStatus.DeviceDroid) && status.HasFlag(MobileStatus.iOS_Old_App))
				yield return IncidentType.iOS_Old_App;

			if (status.HasFlag(MobileStatus.Droid_Bt_Failure))
				yield return IncidentType.Droid_Bt_Failure;

			if (status.HasFlag(MobileStatus.Droid_Gps_Off))
				yield return IncidentType.Droid_Gps_Off;

			if (status.HasFlag(MobileStatus.Droid_Old_App))
				yield return IncidentType.Droid_Old_App;

			if (status.HasFlag(MobileStatus.Droid_Is_PowerSaving))
				yield return IncidentType.Droid_Is_PowerSaving;

			if (status.HasFlag(MobileStatus.Droid_Is_BatteryOptimizing))
				yield return IncidentType.Droid_Is_BatteryOptimizing;

			if (status.HasFlag(MobileStatus.Droid_Is_IdleMode))
				yield return IncidentType.Droid_Is_IdleMode;

			if (status.HasFlag(MobileStatus.Droid_Device_Admin_Missing))
				yield return IncidentType.Droid_Device_Admin_Missing;

			if (status.HasFlag(MobileStatus.Droid_Samsung_Knox_Missing))
				yield return IncidentType.Droid_Samsung_Knox_Missing;

			if (status.HasFlag(MobileStatus.Droid_Addon_Missing))
				yield return IncidentType.Droid_Addon_Missing;

			if (status.HasFlag(MobileStatus.Droid_Addon_Permissions))
				yield return IncidentType.Droid_Addon_Permissions;
		}

		/// <summary>
		/// Each test is the exact negation of the one in IncidentTypes. For the same example
		/// status, this yields every type except Droid_Gps_Off, including iOS_Gps_Off.
		/// </summary>
		public static IEnumerable<IncidentType> IncidentTypesDone(this MobileStatus status)
		{
			if (status.HasFlag(MobileStatus.DeviceDroid) || status.HasFlag(MobileStatus.iOS_Bt_Off) == false)
				yield return IncidentType.iOS_Bt_Off;

			if (status.HasFlag(MobileStatus.DeviceDroid) || status.HasFlag(MobileStatus.iOS_Gps_Off) == false)
				yield return IncidentType.iOS_Gps_Off;

			if (status.HasFlag(MobileStatus.DeviceDroid) || status.HasFlag(MobileStatus.iOS_Old_App) == false)
				yield return IncidentType.iOS_Old_App;

			if (status.HasFlag(MobileStatus.Droid_Bt_Failure) == false)
				yield return IncidentType.Droid_Bt_Failure;

			if (status.HasFlag(MobileStatus.Droid_Gps_Off) == false)
				yield return IncidentType.Droid_Gps_Off;

			if (status.HasFlag(MobileStatus.Droid_Old_App) == false)
				yield return IncidentType.Droid_Old_App;

			if (status.HasFlag(MobileStatus.Droid_Is_PowerSaving) == false)
				yield return IncidentType.Droid_Is_PowerSaving;

			if (status.HasFlag(MobileStatus.Droid_Is_BatteryOptimizing) == false)
				yield return IncidentType.Droid_Is_BatteryOptimizing;

			if (status.HasFlag(MobileStatus.Droid_Is_IdleMode) == false)
				yield return IncidentType.Droid_Is_IdleMode;

			if (status.HasFlag(MobileStatus.Droid_Device_Admin_Missing) == false)
				yield return IncidentType.Droid_Device_Admin_Missing;

			if (status.HasFlag(MobileStatus.Droid_Samsung_Knox_Missing) == false)
				yield return IncidentType.Droid_Samsung_Knox_Missing;

			if (status.HasFlag(MobileStatus.Droid_Addon_Missing) == false)
				yield return IncidentType.Droid_Addon_Missing;

			if (status.HasFlag(MobileStatus.Droid_Addon_Permissions) == false)
				yield return IncidentType.Droid_Addon_Permissions;
		}


	}

	/// <summary>
	/// DefconIncident
	/// </summary>
	[MongoCollectionName("Defcons")]
	[MongoStrongTyped]
	public class DefconIncident : MongoObjectBase
	{
		/// <summary>
		/// The setter is private, so the id is not assigned from outside this class; JSON writes it
		/// through ObjectIdConverter.
		/// </summary>
		[JsonConverter(typeof(ObjectIdConverter))]
		[PushIgnore]
		public ObjectId DefconId { get; private set; }

		/// <summary>
		/// Kept out of both BSON and JSON, so it lives only in memory and is lost on reload.
		/// </summary>
		[BsonIgnore]
		[JsonIgnore]
		[PushIgnore]
		public ObjectId CustomerId
		{
			get; set;
		}

		/// <summary>
		/// Type and Status are written to JSON as enum names.
		/// </summary>
		[JsonConverter(typeof(StringEnumConverter))]
		public IncidentType Type { get; set; }
		[JsonConverter(typeof(StringEnumConverter))]
		public DefconStatus Status { get; set; }

		public DateTime TimeStamp { get; set; }
		
		public int Entry { get; set; }

		[PushIgnore]
		public string Comment { get; set; }

		/// <summary>
		/// The backing field starts as "", so reads give an empty string until the property is set.
		/// </summary>
		[PushIgnore]
		public string CommentLangKey
		{
			get
			{
				return _commentLangKey;
			}
			set
			{
				_commentLangKey = value;
			}
		}

		#region transient
		/// <summary>
		/// Exists only on an instance built with it; an incident created without a resolver, or
		/// read back from storage, has none.
		/// </summary>
		Action DefconResolver;


		private string _commentLangKey = "";
		#endregion

		public DefconIncident(Action resolver = null)
		{
			this.DefconResolver = resolver;
		}

		/// <summary>
		/// save
		/// </summary>
		/// <param name="ctx"></param>
		/// <returns></returns>
		protected override object InternalSave(CustomerContextBase ctx)
		{
			// Saves through the context as a DefconIncident and passes its return value back.
			return ctx.SaveObject<DefconIncident>(this);
		}

		/// <summary>
		/// Does nothing when no resolver was given.
		/// </summary>
		public void Resolve()
		{
			DefconResolver?.Invoke();
		}
	}
}
