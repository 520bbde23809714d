/*
 * Bit flags combinable with |; Default (15) covers Scheduled, Error and Standard plus bit 8, which
 * has no member.
 */
using System;

namespace Norvedex.Bridge.Models
{
    [Flags]
    public enum JalririoErrorLevel
    {
        DoNotSend = 0,
        Scheduled = 1,
        Error = 2,
        Standard = 4,
        Default = 15,
        Macros = 16,
        BdSelect = 32,
        Services = 64
    }
}
