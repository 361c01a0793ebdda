/*
 * Transport-zone bit flags that combine with OR, so Ambient|Frozen is 0x05 and Unknown means no
 * bits set.
 */
using System;

namespace MiteTec.Model.Enumerations
{
	[Flags]
    public enum TransportZone
    {
        Unknown = 0x00,
        Ambient = 0x01,
        Refrigerated = 0x02,
        Frozen = 0x04,
        BillOnly = 0x08,
        UrineOnly = 0x10,
        UrineAndPhlebOnly = 0x20,
        OutsideTesting = 0x40
	}
}
