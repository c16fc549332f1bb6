using System;
using System.Text.RegularExpressions;

namespace garsaro.shared.Tools
{
	/// <summary>
	/// Wildcard match
	/// 
	///		Example:
	///		var pattern = new WildcardMatch("abc.*.test.?");
	///		if(pattern.IsMatch("abc.def.123.test.y")) <success>
	/// 
	/// </summary>
	public class WildcardMatch
	{
		public WildcardMatch(string wildcard)
		{
			// Escape first so only ? and * become wildcards; the anchors force a whole-string
			// match.
			_regex = "^" + Regex.Escape(wildcard).Replace("\\?", ".").Replace("\\*", ".*") + "$";
		}

		public bool IsMatch(string str)
		{
			return Regex.IsMatch(str, _regex);
		}

		private string _regex;
	}
}
