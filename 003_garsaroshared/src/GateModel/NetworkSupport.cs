/*
 * Combinable network kind bits, one per kind, with None as zero.
 */
using System;

namespace garsaro.shared.GateModel
{
    [Flags()]
    public enum NetworkSupport
    {
        None = 0x0,
        Wired = 0x1,
        Wifi = 0x2,
        GSM = 0x4,
        LTE = 0x8
    }
}
