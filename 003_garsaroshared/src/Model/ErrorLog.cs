/*
 * Stores an exception's message and stack trace in the "ErrorLogs" collection, optionally tied to
 * a detector by a nullable id.
 */
using garsaro.shared.BaseClasses;
using garsaro.shared.Transport;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using garsaro.shared.Attributes;

namespace garsaro.shared.Model
{
	[MongoCollectionName("ErrorLogs")]
	public class ErrorLog: MongoObjectBase
	{
		public ObjectId? DetectorId { get; set; }

		public string ExceptionMessage
		{
			set; get;
		}

		public string ExceptionStackTrace
		{
			set; get;
		}
	}
}
