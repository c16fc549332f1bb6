/*
 * Read-only view of a user group tree. Each node exposes its name, id, child groups and settings
 * values with a visibility flag, and can return the path to a group by id. The root view adds a
 * version and a settings lookup that takes a template and a show-system switch.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using garsaro.shared.Tools;

namespace garsaro.shared
{
    public interface IReadOnlyUserGroupSettingsValue
    {
        bool IsVisible { get;  }
        object SettingValue { get;  }
    }
    public interface IReadOnlyUserGroup
    {
        IReadOnlyDictionary<string, IReadOnlyUserGroupSettingsValue> Settings { get; }
        string Name { get; }
        IReadOnlyList<IReadOnlyUserGroup> UserGroups { get; }
        ObjectId Id { get;  }
        IEnumerable<IReadOnlyUserGroup> FindGroupPath(ObjectId id);
    }
    public interface IReadOnlyUserGroupRoot : IReadOnlyUserGroup
    {
        long Version { get; }
        UserGroupSettingsTemplate GetSettings(ObjectId groupId, UserGroupSettingsTemplate template, bool showSystem);
    }
}
