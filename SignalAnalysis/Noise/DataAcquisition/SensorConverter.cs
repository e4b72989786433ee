namespace Noise.DataAcquisition
{
    /// <summary>
    /// Converts a voltage into its corresponding sensor-defined value.
    /// </summary>
    /// <param name="voltage">The voltage to convert.</param>
    /// <returns>The converted value.</returns>
    public delegate double SensorConverter(double voltage);
}
