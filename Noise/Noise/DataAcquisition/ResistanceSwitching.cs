/*
 * Combinable flags with one bit per channel, plus separate supply-voltage and not-defined bits.
 */
using System;

namespace Noise.DataAcquisition
{
    /// <summary>
    /// Distinguishes between switching resistors in parallel.
    /// </summary>
    [Flags]
    public enum ResistanceSwitching : byte
    {
        None = 0x0,
        Channel1 = 0x1,
        Channel2 = 0x2,
        Channel3 = 0x4,
        Channel4 = 0x8,
        SupplyVoltage = 0x10,
        NotDefined = 0x20,
        /// <summary>
        /// All is 0x0F, so it covers only the four channels.
        /// </summary>
        All = Channel1 | Channel2 | Channel3 | Channel4,
    }
}
