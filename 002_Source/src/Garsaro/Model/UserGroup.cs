/*
 * Forms a recursive group tree in which each group holds an id, a name, a settings map and child
 * groups. The root type adds a Version.
 */
using System;
using System.Collections.Generic;

namespace Garsaro.Model
{
    public class UserGroupRoot : UserGroup
    {
        public long Version { get; set; }
    }

    public class UserGroup
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public Dictionary<string, object> Settings;
        public List<UserGroup> UserGroups { get; set; }
    }
}
