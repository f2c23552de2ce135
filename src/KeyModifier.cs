/*
 * Bit flags OR-ed together for modifier keys, so Ctrl | Shift gives 0x0006.
 */
using System;

namespace Lornetec.CompareTool
{
    [Flags]
    public enum KeyModifier
    {
        None = 0x0000,
        Alt = 0x0001,
        Ctrl = 0x0002,
        NoRepeat = 0x4000,
        Shift = 0x0004,
        Win = 0x0008,
    }
}
