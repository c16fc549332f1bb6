/*
 * Fence kinds with explicit integer values 0 through 5.
 */
namespace garsaro.shared
{
    public enum FenceType
    {
        Fixed = 0,
        FixedBlueprint = 1,
        AdHoc = 2,
        AdHocBlueprint = 3,
        AntiFence = 4,
        Monitoring = 5
    }
}
