/*
 * Guarded access to a user group tree through read, upgradeable-read or write lock objects, plus
 * id, version, settings lookup and a root copy.
 */
using System;
using MongoDB.Bson;
using garsaro.shared.Tools;

namespace garsaro.shared
{
    public interface ISafeUserGroups
    {
        UserGroupLockedRead LockForRead();
        UserGroupLockedRead LockForReadUpgradeable();
        UserGroupLockedWrite LockForWrite();
        UserGroupSettingsTemplate GetSettings(ObjectId groupId, UserGroupSettingsTemplate template, bool showSystem);
        ObjectId Id { get; }
        long Version { get; }
        UserGroupRoot GetCopy();
    }
}
