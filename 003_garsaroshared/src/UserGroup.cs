/*
 * A node of a user group tree stored through MongoObjectBase, holding a name, a settings
 * dictionary and a list of child groups. The mutable properties delegate to ListCast and
 * DictionaryCast wrappers, and the read-only interface views are those same wrappers over the same
 * data. AddGroup and RemoveGroup change direct children only, and FindGroupPath searches the
 * subtree via Utility.FindPath. PreSave gives every traversed node an id, and SetUserGroupLock
 * pushes one lock down the current tree, so groups added later lack it until it is called again.
 */
using MongoDB.Bson;
using Newtonsoft.Json;
using garsaro.shared.Tools;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace garsaro.shared {
  public class UserGroup : BaseClasses.MongoObjectBase, IUserGroup, IReadOnlyUserGroup {
    public Dictionary<string, UserGroupSettingsValue> Settings {
      get { return _readOnlySettings.Dictionary; }
      set { _readOnlySettings.Dictionary = value; }
    }
    public string Name { get; set; }
    public List<UserGroup> UserGroups {
      get { return _readOnlyGroups.List; }
      set { _readOnlyGroups.List = value; }
    }

    private ListCast<UserGroup, IReadOnlyUserGroup> _readOnlyGroups;
    private DictionaryCast<string, UserGroupSettingsValue, IReadOnlyUserGroupSettingsValue> _readOnlySettings;

    [JsonIgnore]
    public ReaderWriterLockSlim UserGroupLock { get; private set; }

    public UserGroup() {
      _readOnlyGroups = new ListCast<UserGroup, IReadOnlyUserGroup>();
      _readOnlySettings = new DictionaryCast<string, UserGroupSettingsValue, IReadOnlyUserGroupSettingsValue>();
    }

    /// <summary>
    /// Null when no child list is set; otherwise the cast wrapper, while the Settings view below is
    /// returned unconditionally.
    /// </summary>
    IReadOnlyList<IReadOnlyUserGroup> IReadOnlyUserGroup.UserGroups
      => UserGroups == null ? null : _readOnlyGroups;

    IReadOnlyDictionary<string, IReadOnlyUserGroupSettingsValue> IReadOnlyUserGroup.Settings
      => _readOnlySettings;

    public IEnumerable<UserGroup> FindGroupPath(ObjectId id) {
      return Utility.FindPath(this, m => m.Id == id, g => g.UserGroups);
    }

    public virtual bool AddGroup(UserGroup grp) {
      bool hit = false;
      if (UserGroups == null) UserGroups = new List<UserGroup>();
      // Names must be unique among direct children only: a group whose name already exists there
      // is not added and false is returned, and deeper levels are not checked.
      if (UserGroups.Where(n => n.Name == grp.Name).FirstOrDefault() == null) {
        // A caller-set id is kept; an empty id gets a freshly generated one.
        if (grp.Id == null || grp.Id == ObjectId.Empty) {
          grp.Id = ObjectId.GenerateNewId();
        }
        UserGroups.Add(grp);
        hit = true;
      }
      return hit;
    }

    public virtual bool RemoveGroup(ObjectId id) {
      bool hit = false;
      // Only direct children are searched; false means no child had that id.
      var remove = UserGroups != null ? UserGroups.Where(n => n.Id == id).FirstOrDefault() : null;
      if (remove != null) {
        UserGroups.Remove(remove);
        hit = true;
      }
      return hit;
    }


    public override bool PreSave() {
      // Traverse walks this group and its descendants through UserGroups, so every node it yields
      // with an empty id gets a new one; the result is always true.
      foreach (UserGroup grp in Utility.Traverse(this, a => a.UserGroups)) {
        if (grp.Id == ObjectId.Empty) {
          grp.Id = ObjectId.GenerateNewId();
        }
      }
      return true;
    }
    /// <summary>
    /// Stores the lock on this node, then recurses so every current descendant shares the same lock
    /// instance.
    /// </summary>
    public void SetUserGroupLock(ReaderWriterLockSlim lck) {
      this.UserGroupLock = lck;
      SetUserGroupLock();
    }

    /// <summary>
    /// Recurses through children only, reapplying this node's existing lock to the whole subtree
    /// below it.
    /// </summary>
    public void SetUserGroupLock() {
      if (UserGroups != null) {
        foreach (var ug in UserGroups) {
          ug.SetUserGroupLock(this.UserGroupLock);
        }
      }
    }

    /// <summary>
    /// Read-only counterpart of FindGroupPath, searching through the interface's UserGroups view.
    /// </summary>
    IEnumerable<IReadOnlyUserGroup> IReadOnlyUserGroup.FindGroupPath(ObjectId id) {
      return Utility.FindPath<IReadOnlyUserGroup>(this, m => m.Id == id, g => g.UserGroups);
    }


  }
}
