/*
 * Bit flags choosing which service statuses propagate; Both is Stale | Live.
 */
using System;

using QuaneRia.Utils;

namespace QuaneRia.MD2
{
    [Flags]
    internal enum ServiceStatusPropagation
    {
        None = 0x0,
        Stale = 0x1,
        Live = 0x2,
        Both = 0x3
    }
}
