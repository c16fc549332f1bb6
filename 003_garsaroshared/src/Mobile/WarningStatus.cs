/*
 * Mobile warning states with explicit values 0 to 2, pending through resolved.
 */
using MongoDB.Bson.Serialization.Attributes;
using garsaro.shared.Tools;
using MongoDB.Bson;
using garsaro.shared.BaseClasses;
using garsaro.shared.Attributes;
using Newtonsoft.Json.Linq;

namespace garsaro.shared.Mobile
{
    public enum WarningStatus
    {
        MobileWarningPending=0,
        MobileWarningRead=1,
        MobileWarningResolved=2
    }
}
