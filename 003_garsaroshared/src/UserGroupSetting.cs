/*
 * Nodes of a settings template. Each node holds a value, an origin and input HTML, and
 * UserGroupSetting adds named child nodes, so a template forms a tree. Clone makes a deep copy
 * through the virtual CloneValues, which each level extends.
 */
using Newtonsoft.Json;
using garsaro.shared.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace garsaro.shared {
  public class UserGroupSettingBase {

    /// <summary>
    /// Value starts as a fresh object because CloneValues writes into the fields of obj.Value
    /// rather than replacing it.
    /// </summary>
    public UserGroupSettingBase() {
      ValueOrigin = ValueOrigin.Default;
      this.Value = new UserGroupSettingsValue();
    }

    public UserGroupSettingBase(UserGroupSettingBase setting, ValueOrigin origin, UserGroupSettingsValue value) {
      this.InputHtml = setting.InputHtml;
      this.ValueOrigin = origin;
      // The given value object is stored as is, not copied.
      this.Value = value;
    }

    /// <summary>
    /// Left out of JSON when it equals the enum's default value.
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
    public ValueOrigin ValueOrigin { get; set; }

    public UserGroupSettingsValue Value { get; set; }
    public object InputHtml { get; set; }

    public virtual object Clone() {
      var obj = new UserGroupSettingBase();
      CloneValues(obj);
      return obj;
    }

    protected virtual void CloneValues(UserGroupSettingBase obj) {
      obj.ValueOrigin = this.ValueOrigin;
      obj.Value.IsVisible = Value.IsVisible;
      obj.Value.SettingValue = Value.SettingValue;
      obj.InputHtml = InputHtml;
    }
  }

  public class UserGroupSetting : UserGroupSettingBase {
    [JsonIgnore]
    public Dictionary<string, UserGroupSetting> Children { get { return this.Extended.Values; } set { this.Extended.Values = value; } }
    [JsonExtensionData]
    public JsonDictionary<UserGroupSetting> Extended { get; set; }
    /// <summary>
    /// Null when there are no children; otherwise key/value pairs built anew on each read.
    /// </summary>
    public IEnumerable ChildList { get { return Children != null && Children.Count() > 0 ? Children.Select(n => new { Key = n.Key, Value = n.Value }) : null; } }
    public string SettingId { get; set; }

    public UserGroupSetting() {
      Extended = new JsonDictionary<UserGroupSetting>();

    }

    public override object Clone() {
      var obj = new UserGroupSetting();
      CloneValues(obj);
      return obj;
    }

    protected override void CloneValues(UserGroupSettingBase obj) {
      base.CloneValues(obj);
      // Each child is cloned recursively, so the copy shares no child nodes with the original.
      foreach (var child in Children) {
        ((UserGroupSetting)obj).Children.Add(child.Key, (UserGroupSetting)child.Value.Clone());
      }
    }
  }

  public class UserGroupSettingsValue : IReadOnlyUserGroupSettingsValue {
    public bool IsVisible { get; set; }

    public object SettingValue { get; set; }

    public UserGroupSettingsValue() {
      IsVisible = true;
      SettingValue = true;
    }


  }
}
