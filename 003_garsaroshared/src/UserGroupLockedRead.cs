/*
 * Wraps a UserGroupRoot in a read-only view that holds its UserGroupLock for the view's whole
 * lifetime. The constructor enters a read or upgradeable read lock, and Dispose leaves the same
 * kind, so instances belong in a using block. Members forward to the root through its read-only
 * interfaces.
 */
using Microsoft.CSharp.RuntimeBinder;
using garsaro.shared.Tools;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Driver;
using garsaro.shared.Attributes;

namespace garsaro.shared
{
    public class UserGroupLockedRead : IReadOnlyUserGroupRoot, IReadOnlyUserGroup, IDisposable
    {
        private UserGroupRoot _instance;
        private bool _upgradeable;

        public ObjectId Id
        {
            get
            {
                // Id takes a further read lock around its own read, nested inside the one held
                // since construction; the other members rely on that outer lock alone.
                _instance.UserGroupLock?.EnterReadLock();
                try
                {
                    return ((IReadOnlyUserGroup)_instance).Id;
                }
                finally
                {
                    _instance.UserGroupLock?.ExitReadLock();
                }
            } }
        public string Name => ((IReadOnlyUserGroup)_instance).Name;
        public IReadOnlyDictionary<string, IReadOnlyUserGroupSettingsValue> Settings => ((IReadOnlyUserGroup)_instance).Settings;
        public IReadOnlyList<IReadOnlyUserGroup> UserGroups => ((IReadOnlyUserGroup)_instance).UserGroups;
        public long Version => ((IReadOnlyUserGroupRoot)_instance).Version;

        /// <summary>
        /// upgradeable picks which lock mode is entered here, and Dispose uses the same flag to
        /// exit the matching mode.
        /// </summary>
        public UserGroupLockedRead(UserGroupRoot instance, bool upgradeable = false)
        {
            _instance = instance;
            _upgradeable = upgradeable;
            if (upgradeable)
                _instance.UserGroupLock.EnterUpgradeableReadLock();
            else
                _instance.UserGroupLock.EnterReadLock();
        }

        public IEnumerable<IReadOnlyUserGroup> FindGroupPath(ObjectId id)
        {
            return ((IReadOnlyUserGroup)_instance).FindGroupPath(id);
        }

        public UserGroupSettingsTemplate GetSettings(ObjectId groupId, UserGroupSettingsTemplate template, bool showSystem)
        {
            return ((IReadOnlyUserGroupRoot)_instance).GetSettings(groupId, template, showSystem);
        }

        /// <summary>
        /// Clearing _instance makes a second Dispose do nothing, while any member used after
        /// Dispose throws NullReferenceException.
        /// </summary>
        public void Dispose()
        {
            if (_instance != null)
            {
                if (_upgradeable)
                    _instance.UserGroupLock.ExitUpgradeableReadLock();
                else
                    _instance.UserGroupLock.ExitReadLock();
                _instance = null;
            }
        }
    }
}
