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
        MongoDB.Bson.ObjectId Id { get; set; }
        bool AddGroup(UserGroup grp);
        bool RemoveGroup(MongoDB.Bson.ObjectId id);
        IEnumerable<UserGroup> FindGroupPath(MongoDB.Bson.ObjectId id);
    }
    public interface IUserGroupRoot : IUserGroup
    {
        long Version { get; set; }
        bool AddGroup(MongoDB.Bson.ObjectId parent, UserGroup grp);
        UserGroupSettingsValue ResetSetting(MongoDB.Bson.ObjectId groupId, string settingID);
        UserGroupSettingsValue UpdateSetting(MongoDB.Bson.ObjectId groupId, string settingID, UserGroupSettingsValue value);
    }
}
