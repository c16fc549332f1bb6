/*
 * Push-message vocabulary: payload kinds, delivery states from Init through Failed, and device
 * command codes. It also defines a read-only push message that adds display fields and an optional
 * badge to the base message view.
 */
using System.Collections.Concurrent;
using System.ComponentModel.DataAnnotations;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using garsaro.shared.Attributes;
using garsaro.shared.BaseClasses;
using garsaro.shared.System;
using garsaro.shared.Tools;
using Newtonsoft.Json.Linq;

namespace garsaro.shared.Transport
{
    public enum PayloadType
    {
        PushCommand,
        Settings,
        GroupUpdate,
        ResetDevice,
        Other,
        Defcon,
        NotifyUser
    }
    public enum MessageStatus
    {
        Init,
        Pending,
        Delivered,
        ViewedOnDevice,
        DeletedOnDevice,
        Failed
    }
    /// <summary>
    /// Command codes carry explicit values 0 to 5, so their numbers do not depend on member order.
    /// </summary>
    public enum CommandType
    {
        Ping=0,
        DroidDeviceIdle=1,
        clearAllNoticifations=2,
        GetLocation=3,
        CanStartScanner = 4,
        StartScanner = 5
    }

    public interface IPushMessageReadOnly : IMessageBaseReadOnly
    {
        string From { get; }
        string Title { get; }
        string Text { get; }
        string IconName { get; }
        string Link { get; }
        string LinkTitle { get; }
        /// <summary>
        /// Badge is nullable, so a missing badge is distinct from a badge of zero.
        /// </summary>
        int? Badge { get; }
    }
}
