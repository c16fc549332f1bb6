/*
 * Where a setting value came from: none, default, inherited or explicitly set.
 */
namespace garsaro.shared
{
    public enum ValueOrigin
    {
        NoValue,
        Default,
        Inherited,
        Set
    }
}
