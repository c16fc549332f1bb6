/*
 * Two interval modes for service plans, strict or loose.
 */
using garsaro.shared.GateModel;

namespace garsaro.shared
{
    public enum ServicePlanIntervalType
    {
        Strict,
        Loose
    }
}
