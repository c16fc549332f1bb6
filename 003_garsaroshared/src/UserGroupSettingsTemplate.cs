/*
 * Template of setting trees keyed by top-level id. GetChildren walks a dotted key down the tree,
 * Flatten lists every node with its key, and FillValues clones the template and overlays the
 * settings stored on a chain of groups.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using garsaro.shared.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace garsaro.shared {
  public class UserGroupSettingsTemplate : Dictionary<string, UserGroupSetting> {

    public IEnumerable<KeyValuePair<string, UserGroupSetting>> GetChildren(string rootKey) {
      IDictionary<string, UserGroupSetting> result = this;
      if (!string.IsNullOrEmpty(rootKey)) {
        var rootKeyArray = rootKey.Split(new char[] { '.' });
        for (var i = 0; i < rootKeyArray.Length && result != null; i++) {
          // Each dotted segment descends one level: for example, "a.b" ends at
          // this["a"].Children["b"].Children. A missing segment makes the result null.
          result = result.ContainsKey(rootKeyArray[i]) ? result[rootKeyArray[i]].Children : null;
        }
      }
      if (result != null) {
        return result.Select(n => n);
      }
      return null;
    }

    public IEnumerable ChildList { get { return this.Count() > 0 ? this.Select(n => new { Key = n.Key, Value = n.Value }) : null; } }

    public UserGroupSettingsTemplate FillValues(IEnumerable<UserGroup> groupPath, bool showSystem) {
      UserGroupSettingsTemplate result = new UserGroupSettingsTemplate();
      foreach (var item in this) {
        // Cloned so that filling in values never changes the template itself.
        result.Add(item.Key, (UserGroupSetting)item.Value.Clone());
      }
      // Collected once into a list so the tree is walked a single time rather than once per group.
      var allSettings = result.Flatten().ToList();

      var hideFirstGroup = !showSystem;
      // Groups apply in path order, so a later group's entry replaces an earlier one. A setting
      // that was set earlier but is absent from the current group becomes Inherited.
      foreach (var grp in groupPath) {
        foreach (var sContainer in allSettings) {
          var settingKey = sContainer.Key;
          if (sContainer.Value.SettingId == null) {
            sContainer.Value.SettingId = sContainer.Key;
          }
          if (grp.Settings != null && grp.Settings.ContainsKey(settingKey)) {
            sContainer.Value.Value = grp.Settings[settingKey];
            sContainer.Value.ValueOrigin = ValueOrigin.Set;
          } else {
            if (sContainer.Value.ValueOrigin != ValueOrigin.Default) {
              sContainer.Value.ValueOrigin = ValueOrigin.Inherited;
            }
          }
          // With showSystem false, the first group's values still apply but read as Default. For
          // example, if root sets x and child A does not, x shows root's value with origin
          // Default, because Default is never turned into Inherited.
          if (hideFirstGroup) {
            sContainer.Value.ValueOrigin = ValueOrigin.Default;
          }
        }
        hideFirstGroup = false;
      }
      return result;
    }

    public IEnumerable<KeyValuePair<string, UserGroupSetting>> Flatten(Func<string, bool> outerLevelFilter = null) {
      foreach (var setting in this) {
        if (outerLevelFilter == null || outerLevelFilter(setting.Key)) {
          foreach (var innerSetting in Utility.Flatten(setting.Value, a => a.Children, setting.Key)) {
            yield return innerSetting;
          }
        }
      }
    }
  }
}
