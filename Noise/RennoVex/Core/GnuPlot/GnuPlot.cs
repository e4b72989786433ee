using System;
using RennoVex.Core;


namespace RennoVex.Core.GnuPlot
{
  /// <summary>
  /// Represents the type of axis.
  /// </summary>
  public enum AxisType
  {
    /// <summary>
    /// x-axis.
    /// </summary>
    X,
    /// <summary>
    /// y-axis.
    /// </summary>
    Y,
    /// <summary>
    /// z-axis.
    /// </summary>
    Z
  }
  /// <summary>
  /// Represents part of drawing border.
  /// </summary>
  [Flags]
  public enum Border
  {
    /// <summary>
    /// Each part is one bit, so parts combine with |, e.g. Bottom | Left | Top | Right = 15.
    /// </summary>
    Bottom = 1 << 0,
    Left = 1 << 1,
    Top = 1 << 2,
    Right = 1 << 3,
    /// <summary>
    /// From LeftVertical on, the parts are edges of a three-dimensional box.
    /// </summary>
    LeftVertical = 1 << 4,
    BackVertical = 1 << 5,
    RightVertical = 1 << 6,
    FrontVertical = 1 << 7,
    TopLeftBack = 1 << 8,
    TopRightBack = 1 << 9,
    TopLeftFront = 1 << 10,
    TopRightFront = 1 << 11,
  }
  /// <summary>
  /// Represents drawing terminal type.
  /// </summary>
  public enum Terminal
  {
    /// <summary>
    /// Monochrome eps file.
    /// </summary>
    EpsMonochrome,
    /// <summary>
    /// Colour eps file.
    /// </summary>
    EpsColour,
  }
}
