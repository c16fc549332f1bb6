/*
 * Class-level marker attribute with no properties; its presence is its only information.
 */
using System;
using garsaro.shared.GateModel;

namespace garsaro.shared.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ServicePlanAttribute : Attribute
    {
        public ServicePlanAttribute ()
        {
        }
    }
}
