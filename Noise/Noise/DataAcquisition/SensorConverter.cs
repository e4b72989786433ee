/*
 * Declares a delegate that turns one voltage value into a double.
 */
namespace Noise.DataAcquisition
{
  public delegate double SensorConverter(double voltage);
}
