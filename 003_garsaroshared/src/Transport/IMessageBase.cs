/*
 * Read-only view of a queued message. It carries customer, user and id, timestamp, timeout and
 * status, and flags for the client acknowledgements and command result it requires. It also holds
 * callbacks for delivery success or failure, command result, and view or deletion on the device.
 */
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
        Action<JObject> CommandResult { get;  }
        ObjectId CustomerId { get; }
        Action<Exception> DeliveryFailed { get; }
        Action DeliverySuccess { get; }
        DateTime MessageCenterTimestamp { get; }
        bool RequireClientAknDelivered { get; }
        bool RequireClientAknView { get; }
        bool RequireClientCommandResult { get; }
        MessageStatus Status { get; }
        TimeSpan TimeOutSpan { get; }
        object TransportRef { get; }
        User User { get; }
        Action ViewedOnDevice { get; }
        Action DeletedOnDevice { get; }
        ObjectId Id { get; }
    }
}
