/*
 * Two temperature scales, Celsius and Kelvin, for code to choose between.
 */
namespace Noise.DataAcquisition
{
    public enum TemperatureScale { Celsius, Kelvin }
}
