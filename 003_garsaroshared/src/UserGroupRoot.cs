/*
 * Root of a user-group tree, stored in the UserGroups Mongo collection with a version number; each
 * group keeps its own Settings dictionary. Every lookup goes through the inherited FindGroupPath,
 * whose result ends with the requested group and, as RemoveGroup relies on, has that group's
 * parent just before it. GetSettings and GetCopy take the read lock themselves. The editing
 * methods take no lock; LockForWrite returns a UserGroupLockedWrite that holds the write lock
 * while forwarding calls to them.
 */
using MongoDB.Bson;
using Newtonsoft.Json;
using garsaro.shared.Attributes;
using garsaro.shared.BaseClasses;
using garsaro.shared.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace garsaro.shared {
  [MongoCollectionName("UserGroups")]
  public class UserGroupRoot : UserGroup, IUserGroupRoot, IMongoObjectVersionized, IReadOnlyUserGroupRoot, ISafeUserGroups {
    public long Version { get; set; }

    /// <summary>
    /// Fills a copy of the template from the path's settings while the read lock is held; the
    /// null-conditional calls let a root without a lock still be read.
    /// </summary>
    public UserGroupSettingsTemplate GetSettings(ObjectId groupId, UserGroupSettingsTemplate template, bool showSystem) {
      UserGroupLock?.EnterReadLock();
      try {
        return template.FillValues(FindGroupPath(groupId), showSystem);
      } finally {
        UserGroupLock?.ExitReadLock();
      }
    }

    /// <summary>
    /// Returns the replaced value, or null when the setting was newly added or the group was not
    /// found; the Settings dictionary is created on the first write.
    /// </summary>
    public UserGroupSettingsValue UpdateSetting(ObjectId groupId, string settingID, UserGroupSettingsValue value) {
      UserGroupSettingsValue res = null;
      var updateGroup = FindGroupPath(groupId).LastOrDefault();
      if (updateGroup != null) {
        if (updateGroup.Settings == null) updateGroup.Settings = new Dictionary<string, UserGroupSettingsValue>();
        if (updateGroup.Settings.ContainsKey(settingID)) {
          res = updateGroup.Settings[settingID];
          updateGroup.Settings[settingID] = value;
        } else {
          updateGroup.Settings.Add(settingID, value);
        }
      }
      return res;
    }

    public UserGroupSettingsValue SetIsVisible(ObjectId groupId, string settingID, bool isVisible) {
      UserGroupSettingsValue res = null;
      var updateGroup = FindGroupPath(groupId).LastOrDefault();
      if (updateGroup != null) {
        if (updateGroup.Settings == null) updateGroup.Settings = new Dictionary<string, UserGroupSettingsValue>();
        if (updateGroup.Settings.ContainsKey(settingID)) {
          res = updateGroup.Settings[settingID];
          // A new value object replaces the old one, so the returned previous value keeps its old
          // IsVisible.
          updateGroup.Settings[settingID] = new UserGroupSettingsValue { IsVisible = isVisible, SettingValue = res.SettingValue };
        } else {
          // A new entry gets SettingValue true from the UserGroupSettingsValue constructor.
          updateGroup.Settings.Add(settingID, new UserGroupSettingsValue { IsVisible = isVisible });
        }
      }
      return res;
    }

    public UserGroupSettingsValue ResetSetting(ObjectId groupId, string settingID) {
      UserGroupSettingsValue res = null;
      var updateGroup = FindGroupPath(groupId).LastOrDefault();
      if (updateGroup != null) {
        if (updateGroup.Settings == null) return null;

        if (updateGroup.Settings.ContainsKey(settingID)) {
          res = updateGroup.Settings[settingID];
          updateGroup.Settings.Remove(settingID);
        }
        // An emptied dictionary is set back to null, matching a group that never had any settings.
        if (updateGroup.Settings.Count() == 0) updateGroup.Settings = null;
      }
      return res;
    }

    public bool AddGroup(ObjectId parent, UserGroup grp) {
      // ObjectId.Empty as the parent means the root itself; an unknown parent yields false.
      var tgt = FindGroupPath(parent != ObjectId.Empty ? parent : Id).LastOrDefault();
      bool hit = false;
      if (tgt != null) {
        hit = tgt.AddGroup(grp);
      }
      return hit;
    }

    public override bool RemoveGroup(ObjectId id) {
      var path = FindGroupPath(id);
      bool hit = false;
      var pathList = path.ToList();
      // A path of one entry is the root itself, which is never removed. A group is removed only
      // when it has no child groups: for example, the path [root, A, B] with B childless removes B
      // from A.UserGroups.
      if (pathList.Count > 1) {
        var remove = pathList[pathList.Count - 1];
        var owner = pathList[pathList.Count - 2];
        if (remove.UserGroups == null || remove.UserGroups.Count == 0) {
          owner.UserGroups.Remove(remove);
          hit = true;
        }
      }
      return hit;
    }

    /// <summary>
    /// Checks each direct child group in order and stops at the first one whose PreSave fails.
    /// </summary>
    public override bool PreSave() {
      if (UserGroups != null) {
        foreach (var ug in UserGroups) {
          if (!ug.PreSave()) {
            return false;
          }
        }
      }
      return true;
    }

    protected override object InternalSave(CustomerContextBase ctx) {
      return ctx.SaveObject<UserGroupRoot>(this);
    }

    public UserGroupLockedWrite LockForWrite() {
      return new UserGroupLockedWrite(this);
    }
    public UserGroupLockedRead LockForRead() {
      return new UserGroupLockedRead(this, false);
    }

    public UserGroupLockedRead LockForReadUpgradeable() {
      return new UserGroupLockedRead(this, true);
    }

    public UserGroupRoot GetCopy() {
      UserGroupLock.EnterReadLock();
      try {
        // Makes a deep copy by a JSON round trip, so only the members that Json.NET serializes are
        // carried over.
        return JsonConvert.DeserializeObject<UserGroupRoot>(JsonConvert.SerializeObject(this));
      } finally {
        UserGroupLock.ExitReadLock();
      }
    }
  }
}
