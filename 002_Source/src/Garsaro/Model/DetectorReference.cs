/*
 * Holds a reference id and a group id together with a numeric version.
 */
using System;

namespace Garsaro.Model
{
    public class DetectorReference
    {
        public string ReferenceId { get; set; }
        public string GroupId { get; set; }
        public long Version { get; set; }
    }
}
