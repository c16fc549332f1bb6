/*
 * Exposes IconsText's two icon font names and their key-to-glyph dictionaries through IIconBase.
 */
using System.Collections.Generic;
using Garsaro.Interfaces;

namespace Garsaro.Helpers.Icons
{
    public class IconBase : IIconBase
    {
		public string MDFont => IconsText.MDFont;
		public string NLFont => IconsText.NLFont;
		public Dictionary<string, char> MDKeys => IconsText.MD;
		public Dictionary<string, char> NLKeys => IconsText.NL;
    }
}
