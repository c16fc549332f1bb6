using System;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using garsaro.shared.Attributes;
using System.Collections.Concurrent;
using garsaro.shared.BaseClasses;
using System.ComponentModel.DataAnnotations;
using garsaro.shared.System;
using garsaro.shared.Tools;
using Newtonsoft.Json.Linq;

namespace garsaro.shared.Transport
{
    public interface IMessageBaseReadOnly
    {
        global::System.Action<Newtonsoft.Json.Linq.JObject> CommandResult { get;  }
        MongoDB.Bson.ObjectId CustomerId { get; }
        global::System.Action<global::System.Exception> DeliveryFailed { get; }
        global::System.Action DeliverySuccess { get; }
        global::System.DateTime MessageCenterTimestamp { get; }
        bool RequireClientAknDelivered { get; }
        bool RequireClientAknView { get; }
        bool RequireClientCommandResult { get; }
        MessageStatus Status { get; }
        global::System.TimeSpan TimeOutSpan { get; }
        object TransportRef { get; }
        garsaro.shared.User User { get; }
        global::System.Action ViewedOnDevice { get; }
        global::System.Action DeletedOnDevice { get; }
        MongoDB.Bson.ObjectId Id { get; }
    }
}
