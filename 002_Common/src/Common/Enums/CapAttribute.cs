/*
 * Bit flags for a cap; values combine, so IsCork | IsLargerThanNormal is 5.
 */
using System;

namespace Common.Enums
{
    [Flags]
    public enum CapAttribute
    {
        None = 0,
        IsCork = 1,
        IsUnbottled = 2,
        IsLargerThanNormal = 4
    }
}
