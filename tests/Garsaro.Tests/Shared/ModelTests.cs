using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using garsaro.shared;
using garsaro.shared.Tools;
using MongoDB.Bson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using Model = Garsaro.Model;

namespace Garsaro.Tests.Shared
{
    public class S15_Tokens
    {
        [Fact]
        public void S15_TokenValueAndItsParts()
        {
            var customer = ObjectId.GenerateNewId().ToString();
            var inner = new TempToken { Token = customer + "ref1".PadRight(24, '_') + "AB" + "md5sum" };
            var t = new TempToken(inner, null);
            Assert.Equal(inner.Token, t.ToString());
            Assert.Equal(customer, ITokenExtensions.Token_customer(t.Token));
            Assert.Equal("ref1", ITokenExtensions.Token_reference(t.Token));
            Assert.Equal("AB", ITokenExtensions.Token_type(t.Token));
            Assert.Equal("md5sum", ITokenExtensions.Token_md5(t.Token));
            Assert.Equal(customer, t.customer);
            Assert.Equal("ref1", t.reference);
            Assert.Equal("AB", t.type);
            Assert.Equal("md5sum", t.md5);
            Assert.NotEqual(ObjectId.Empty, t.Id);
            var id = ObjectId.GenerateNewId();
            Assert.Equal(id, new TempToken(inner, id).Id);
            Assert.Null(new TempToken().customer);
        }
    }

    public class S16_MobileReportParsing
    {
        static Model.DetectorInfo Report()
        {
            var info = new Model.DetectorInfo
            {
                OS = OSType.Android,
                AddOnState = Garsaro.Helpers.AddOnState.Active,
                BluetoothEnabled = true,
                GpsEnabled = false,
                CreatedDate = new DateTime(2026, 12, 10, 12, 0, 0, DateTimeKind.Utc),
                Location = new Model.LocationInfo(new DateTime(2026, 12, 10, 11, 59, 0, DateTimeKind.Utc), 12.5, 55.7, 8f, 1.5f, 90f, 20f),
                MobileBag = JsonConvert.SerializeObject(new MobileBag { C = ObjectId.GenerateNewId().ToString(), P = ObjectId.GenerateNewId().ToString() }),
                PhoneModel = "Pixel",
                VersionCode = 73,
            };
            info.AddOrUpdateAsset(new Model.AssetRecord(DateTime.UtcNow, "8C:02:00:00:00:01", -60));
            info.AddOrUpdateAsset(new Model.AssetRecord(DateTime.UtcNow, "8C:02:00:00:00:02", -70));
            return info;
        }

        [Fact]
        public void S16_ParsesWhatTheAppSerialises()
        {
            var info = Report();
            var errors = new List<Exception>();
            var parsed = JObject.Parse(JsonConvert.SerializeObject(info)).ParseDetectorInfoMobile(60, errors.Add);
            Assert.Empty(errors);
            Assert.Equal(OSType.Android, parsed.OS);
            Assert.Equal(AddOnState.Installed, parsed.AddOnState);
            Assert.Equal(-60, parsed.TimeOffset);
            Assert.Equal(info.CreatedDate.AddSeconds(60), parsed.CreatedDate.ToUniversalTime());
            Assert.Equal(info.Location.Date.AddSeconds(60), parsed.Location.Date.ToUniversalTime());
            Assert.Equal(55.7, parsed.Location.Latitude);
            Assert.Equal(90f, parsed.Location.Bearing);
            Assert.Equal(2, parsed.GarsaRosFound);
            Assert.Equal(ObjectId.Parse(JsonConvert.DeserializeObject<MobileBag>(info.MobileBag).P), parsed.DetectorId);
            Assert.True(parsed.BluetoothEnabled);
            Assert.Equal("Pixel", parsed.PhoneModel);
            Assert.Equal(73, parsed.VersionCode);
            Assert.NotNull(parsed.LocalDeviceTime);

            var record = JObject.FromObject(info.GarsaRos[0]).ParseAssetRecord();
            Assert.Equal("8C:02:00:00:00:01", record.M);
            Assert.Equal(-60, record.R);
        }

        [Fact]
        public void S16_BadValuesAreReportedAndTheRestParsed()
        {
            var j = JObject.Parse(JsonConvert.SerializeObject(Report()));
            j["OS"] = "phone";
            j["GpsEnabled"] = "maybe";
            j["LocalDeviceTime"] = "no-separator";
            var errors = new List<Exception>();
            var parsed = j.ParseDetectorInfoMobile(0, errors.Add);
            Assert.Equal(3, errors.Count);
            Assert.Null(parsed.OS);
            Assert.True(parsed.BluetoothEnabled);
            Assert.Equal(2, parsed.GarsaRosFound);

            j.Remove("Location");
            errors.Clear();
            parsed = j.ParseDetectorInfoMobile(0, errors.Add);
            Assert.Equal(3, errors.Count);
            Assert.Null(parsed.Location);
            Assert.Equal(2, parsed.GarsaRosFound);
            Assert.Equal("Pixel", parsed.PhoneModel);
        }
    }

    public class S17_UserGroups
    {
        static UserGroupRoot Root(out UserGroup site, out UserGroup hall)
        {
            var root = new UserGroupRoot { Id = ObjectId.GenerateNewId(), Name = "root" };
            root.SetUserGroupLock(new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion));
            site = new UserGroup { Name = "site" };
            hall = new UserGroup { Name = "hall" };
            Assert.True(root.AddGroup(ObjectId.Empty, site));
            Assert.True(root.AddGroup(site.Id, hall));
            return root;
        }

        [Fact]
        public void S17_GroupsUnderParentsFindRemove()
        {
            var root = Root(out var site, out var hall);
            Assert.NotEqual(ObjectId.Empty, hall.Id);
            Assert.False(root.AddGroup(ObjectId.Empty, new UserGroup { Name = "site" }));
            Assert.False(root.AddGroup(ObjectId.GenerateNewId(), new UserGroup { Name = "x" }));
            Assert.Equal(new[] { "root", "site", "hall" }, root.FindGroupPath(hall.Id).Select(g => g.Name));

            Assert.False(root.RemoveGroup(site.Id));
            Assert.False(root.RemoveGroup(ObjectId.GenerateNewId()));
            Assert.False(root.RemoveGroup(root.Id));
            Assert.True(root.RemoveGroup(hall.Id));
            Assert.Empty(site.UserGroups);
        }

        [Fact]
        public void S17_SettingsUpdateResetVisibility()
        {
            var root = Root(out var site, out var hall);
            Assert.Null(root.UpdateSetting(hall.Id, "app.debug", new UserGroupSettingsValue { SettingValue = 1 }));
            Assert.Equal(1, root.UpdateSetting(hall.Id, "app.debug", new UserGroupSettingsValue { SettingValue = 2 }).SettingValue);
            Assert.Equal(2, root.SetIsVisible(hall.Id, "app.debug", false).SettingValue);
            Assert.False(hall.Settings["app.debug"].IsVisible);
            Assert.Equal(2, hall.Settings["app.debug"].SettingValue);
            Assert.Null(root.SetIsVisible(site.Id, "app.users.enable", false));
            Assert.Equal(2, root.ResetSetting(hall.Id, "app.debug").SettingValue);
            Assert.Null(hall.Settings);
            Assert.Null(root.ResetSetting(hall.Id, "app.debug"));
        }

        [Fact]
        public void S17_PreSaveCopyAndLocks()
        {
            var root = Root(out var site, out var hall);
            var bare = new UserGroup { Name = "bare" };
            site.UserGroups.Add(bare);
            Assert.True(root.PreSave());
            Assert.NotEqual(ObjectId.Empty, bare.Id);

            var copy = root.GetCopy();
            Assert.NotSame(site, copy.UserGroups[0]);
            Assert.Equal(new[] { "hall", "bare" }, copy.UserGroups[0].UserGroups.Select(g => g.Name));

            using (var read = root.LockForRead())
            {
                Assert.Equal("site", read.UserGroups[0].Name);
                Assert.Equal(root.Id, read.Id);
                Assert.Equal(new[] { "root", "site" }, read.FindGroupPath(site.Id).Select(g => g.Name));
                Assert.True(root.UserGroupLock.IsReadLockHeld);
                Assert.False(OnOtherThread(() => root.UserGroupLock.TryEnterWriteLock(0)));
            }
            using (var up = root.LockForReadUpgradeable())
                Assert.True(root.UserGroupLock.IsUpgradeableReadLockHeld);
            using (var write = root.LockForWrite())
            {
                Assert.True(write.AddGroup(site.Id, new UserGroup { Name = "new" }));
                Assert.False(OnOtherThread(() => root.UserGroupLock.TryEnterReadLock(0)));
            }
            Assert.Same(root.UserGroupLock, site.UserGroups[2].UserGroupLock);
            Assert.False(root.UserGroupLock.IsWriteLockHeld);
        }

        static bool OnOtherThread(Func<bool> f)
        {
            bool r = false;
            var t = new Thread(() => r = f());
            t.Start();
            t.Join();
            return r;
        }

        [Fact]
        public void S17_ReadOnlyViews()
        {
            var root = Root(out var site, out var hall);
            root.UpdateSetting(site.Id, "k", new UserGroupSettingsValue { SettingValue = "v" });
            IReadOnlyUserGroup ro = root;
            var roSite = ro.UserGroups.Single();
            Assert.Equal("v", roSite.Settings["k"].SettingValue);
            Assert.True(roSite.Settings.ContainsKey("k"));
            Assert.Equal(new[] { "k" }, roSite.Settings.Keys);
            Assert.Equal(new[] { "root", "site", "hall" }, ro.FindGroupPath(hall.Id).Select(g => g.Name));
            Assert.Null(((IReadOnlyUserGroup)hall).UserGroups);
        }
    }

    public class S18_SettingsTemplates
    {
        static UserGroupSettingsTemplate Template()
        {
            var app = new UserGroupSetting();
            app.Children.Add("debug", new UserGroupSetting { Value = new UserGroupSettingsValue { SettingValue = false } });
            app.Children.Add("users", new UserGroupSetting());
            return new UserGroupSettingsTemplate { { "app", app } };
        }

        [Fact]
        public void S18_FillValuesMarksSetInheritedAndDefault()
        {
            var root = new UserGroupRoot { Id = ObjectId.GenerateNewId(), Name = "root" };
            var site = new UserGroup { Name = "site" };
            root.AddGroup(ObjectId.Empty, site);
            root.UpdateSetting(root.Id, "app.debug", new UserGroupSettingsValue { SettingValue = true });

            var filled = Template().FillValues(root.FindGroupPath(site.Id), true);
            var flat = filled.Flatten().ToDictionary(kv => kv.Key, kv => kv.Value);
            Assert.Equal(new[] { "app", "app.debug", "app.users" }, flat.Keys);
            Assert.Equal(ValueOrigin.Inherited, flat["app.debug"].ValueOrigin);
            Assert.Equal(true, flat["app.debug"].Value.SettingValue);
            Assert.Equal("app.debug", flat["app.debug"].SettingId);

            var inRoot = Template().FillValues(root.FindGroupPath(root.Id), true).Flatten().ToDictionary(kv => kv.Key, kv => kv.Value);
            Assert.Equal(ValueOrigin.Set, inRoot["app.debug"].ValueOrigin);
            var hidden = Template().FillValues(root.FindGroupPath(root.Id), false).Flatten().ToDictionary(kv => kv.Key, kv => kv.Value);
            Assert.Equal(ValueOrigin.Default, hidden["app.debug"].ValueOrigin);
            Assert.Equal(ValueOrigin.Default, Template().FillValues(new UserGroup[0], true).Flatten().Last().Value.ValueOrigin);
        }

        [Fact]
        public void S18_ChildrenCloneAndJsonExtensionData()
        {
            var t = Template();
            Assert.Equal(new[] { "debug", "users" }, t.GetChildren("app").Select(kv => kv.Key));
            Assert.Null(t.GetChildren("app.none.deeper"));
            Assert.Equal(new[] { "app" }, t.GetChildren(null).Select(kv => kv.Key));
            Assert.Equal(new[] { "app" }, t.Flatten(k => k == "app").Take(1).Select(kv => kv.Key));
            Assert.Empty(t.Flatten(k => false));

            var clone = (UserGroupSetting)t["app"].Clone();
            Assert.NotSame(t["app"].Children["debug"], clone.Children["debug"]);
            Assert.Equal(false, clone.Children["debug"].Value.SettingValue);

            var json = JsonConvert.SerializeObject(t["app"]);
            Assert.Contains("\"debug\":{", json);
            var back = JsonConvert.DeserializeObject<UserGroupSetting>("{'Value':{'SettingValue':true},'debug':{'Value':{'SettingValue':false}},'users':{}}");
            Assert.Equal(new[] { "debug", "users" }, back.Children.Keys);
            Assert.Equal(false, back.Children["debug"].Value.SettingValue);

            var dict = new JsonDictionary<int>();
            dict.Add("a", new JValue(3));
            Assert.Equal(3, (int)dict["a"]);
            Assert.True(dict.TryGetValue("a", out var tok));
            Assert.False(dict.TryGetValue("b", out tok));
            Assert.Null(tok);
            Assert.True(dict.Remove("a"));
        }
    }
}
