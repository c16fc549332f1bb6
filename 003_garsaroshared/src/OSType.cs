/*
 * Client operating system kinds, implicitly numbered from 0, with Unknown last.
 */
using garsaro.shared.Transport;

namespace garsaro.shared
{
    public enum OSType
    {
        Android,
        IOS,
        UWA,
        Unknown
    }
}
