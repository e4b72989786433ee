namespace Noise.DataAcquisition
{
  /// <summary>
  /// Selects the unit in which temperatures are expressed.
  /// </summary>
  public enum TemperatureScale
  {
    /// <summary>
    /// Degrees, °C.
    /// </summary>
    Celsius,
    /// <summary>
    /// Absolute temperature, K.
    /// </summary>
    Kelvin,
  }
}
