using System;

namespace Noise.DataAcquisition
{
  /// <summary>
  /// Distinguishes between ADC lines.
  /// </summary>
  [Flags]
  public enum Adc: byte
  {
    None = 0x0,
    Adc1 = 0x1,
    Adc2 = 0x2,
    /// <summary>
    /// NotDefined uses bit 0x8, outside Both (0x3), so Both never includes it.
    /// </summary>
    NotDefined = 0x8,
    Both = Adc1 | Adc2
  }
  /// <summary>
  /// Distinguishes between DAC lines.
  /// </summary>
  public enum Dac: byte
  {
    Dac1, Dac2
  }

}
