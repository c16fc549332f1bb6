using System;

namespace garsaro.shared.GateModel
{
    [Flags()]
    public enum NetworkSupport
    {
        Wired = 0x1,
        Wifi = 0x2,
        GSM = 0x4
    }
}
