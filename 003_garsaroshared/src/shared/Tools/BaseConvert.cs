using System.Collections.Generic;
using System.Linq;

namespace garsaro.shared.Tools
{
    /// Helper class to convert List<BASE> to List<IF> where IF is an interface of BASE
    public class ListCast<BASE, IF> : IReadOnlyList<IF> where BASE : IF
    {
        /// List to cast to a list of interfaces.
        public List<BASE> List { get; set; }

        public IF this[int index] => (IF)(object)List[index];

        public int Count => List.Count;

        public IEnumerator<IF> GetEnumerator() => List?.Select(n => (IF)(object)n)?.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => List?.Select(n => (IF)(object)n)?.GetEnumerator();
    }
}
