/*
 * Holds a UserGroupRoot's write lock for its whole lifetime and forwards the group-tree members to
 * that root, so edits made through it run under the lock. The lock is taken in the constructor and
 * released in Dispose, so the object belongs in a using block. After Dispose, Instance is null and
 * any further forwarded call throws NullReferenceException.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson;

namespace garsaro.shared {
  public class UserGroupLockedWrite : IUserGroupRoot, IDisposable {
    public UserGroupRoot Instance { get; private set; }

    public UserGroupLockedWrite(UserGroupRoot instance) {
      // The lock is taken before Instance is set, so a wrapper never exposes the root without
      // holding it; the constructor waits if the lock is busy.
      instance.UserGroupLock.EnterWriteLock();
      Instance = instance;
    }

    public ObjectId Id { get => Instance.Id; set => Instance.Id = value; }
    public string Name { get => Instance.Name; set => Instance.Name = value; }
    public Dictionary<string, UserGroupSettingsValue> Settings { get => Instance.Settings; set => Instance.Settings = value; }
    public List<UserGroup> UserGroups { get => Instance.UserGroups; set => Instance.UserGroups = value; }
    public long Version { get => Instance.Version; set => Instance.Version = value; }
    

    public bool AddGroup(UserGroup grp) {
      return Instance.AddGroup(grp);
    }
    
    public bool AddGroup(ObjectId parent, UserGroup grp) {
      return Instance.AddGroup(parent, grp);
    }

    public void Dispose() {
      if (Instance != null) {
        // SetUserGroupLock runs while the write lock is still held, before ExitWriteLock releases
        // it. Clearing Instance afterwards makes a second Dispose a no-op.
        Instance.SetUserGroupLock();
        Instance.UserGroupLock.ExitWriteLock();
        Instance = null;
      }
    }

    public IEnumerable<UserGroup> FindGroupPath(ObjectId id) {
      return Instance.FindGroupPath(id);
    }


    public bool RemoveGroup(ObjectId id) {
      return Instance.RemoveGroup(id);
    }

    public UserGroupSettingsValue ResetSetting(ObjectId groupId, string settingID) {
      return Instance.ResetSetting(groupId, settingID);
    }

    public UserGroupSettingsValue UpdateSetting(ObjectId groupId, string settingID, UserGroupSettingsValue value) {
      return Instance.UpdateSetting(groupId, settingID, value);
    }

    public UserGroupSettingsValue SetIsVisible(ObjectId groupId, string settingID, bool isVisible) {
      return Instance.SetIsVisible(groupId, settingID, isVisible);
    }

  }
}
