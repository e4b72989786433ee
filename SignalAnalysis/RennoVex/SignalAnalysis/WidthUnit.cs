/*
 * Selects whether a width is measured in absolute terms or by index.
 */
using System;

namespace RennoVex.SignalAnalysis
{
    public enum WidthUnit { Absolute, Index}
}
