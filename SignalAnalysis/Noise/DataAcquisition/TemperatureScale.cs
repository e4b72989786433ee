namespace Noise.DataAcquisition
{
    /// <summary>
    /// Specifies the temperature scale.
    /// </summary>
    public enum TemperatureScale
    {
        /// <summary>
        /// Celsius and Kelvin differ only by an offset of 273.15 degrees.
        /// </summary>
        Celsius,
        Kelvin,
    }
}
