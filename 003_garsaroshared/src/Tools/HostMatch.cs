using System;
using System.Collections.Generic;
using System.Linq;

namespace garsaro.shared.Tools
{
    /// Helper to determine if a host matches a comma separated wildcard pattern-list.
    /// Authorization of connecting hosts and Providers
    public class HostMatch
    {
        List<WildcardMatch> _matches = null;

        // comma separated host:port[/path]
        public HostMatch(string hostMatches) => _matches = hostMatches.Split(',')
            .Select(n => new WildcardMatch(n.Trim()))
            .ToList();

        /// <summary>
        /// True if any comma-separated entry matches. Entries are trimmed, so spaces after commas
        /// are allowed.
        /// </summary>
        public bool IsValidHost(string host) => _matches.Where(n => n.IsMatch(host)).FirstOrDefault() != null;
    }
}
