/*
 * Mutable user group tree contract. Each node holds settings, name, id and child groups, can add
 * or remove direct children, and can find the path to a group by id. The root adds a version,
 * adding under a given parent, and resetting or updating one setting of a group.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace garsaro.shared
{
    public interface IUserGroup
    {
        Dictionary<string, UserGroupSettingsValue> Settings { get; set; }
        string Name { get; set; }
        List<UserGroup> UserGroups { get; set; }
        ObjectId Id { get; set; }
        bool AddGroup(UserGroup grp);
        bool RemoveGroup(ObjectId id);
        IEnumerable<UserGroup> FindGroupPath(ObjectId id);
    }
    public interface IUserGroupRoot : IUserGroup
    {
        long Version { get; set; }
        bool AddGroup(ObjectId parent, UserGroup grp);
        UserGroupSettingsValue ResetSetting(ObjectId groupId, string settingID);
        UserGroupSettingsValue UpdateSetting(ObjectId groupId, string settingID, UserGroupSettingsValue value);
    }
}
