using System;

namespace RennoVex.GnuPlot
{
    /// <summary>
    /// Specifies the posible borders of a plot.
    /// </summary>
    [Flags]
    public enum Border
    {
        /// <summary>
        /// The flags combine into the integer that "set border" takes, e.g. Bottom | Left = 3.
        /// </summary>
        Bottom = 0x1,
        Left = 0x2,
        Top = 0x4,
        Right = 0x8,
        LeftVertical = 0x10,
        BackVertical = 0x20,
        RightVertical = 0x40,
        FrontVertical = 0x80,
        TopLeftBack = 0x100,
        TopRightBack = 0x200,
        TopLeftFront = 0x400,
        TopRightFront = 0x800,
    }
}
