using System;

namespace RennoVex.SignalAnalysis
{
  /// <summary>
  /// Represents specific mode of width specification.
  /// </summary>
  public enum WidthUnit
  {
    /// <summary>
    /// Width is specified as a numeric value in x-axis value increments.
    /// </summary>
    Absolute,
    /// <summary>
    /// Width is specified as a number of data points in the signal.
    /// </summary>
    Index,
  }
}
