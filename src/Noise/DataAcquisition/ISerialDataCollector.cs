/*
 * A named device that takes measurements over a serial port and returns them as doubles.
 */
namespace Noise.DataAcquisition
{
    public interface ISerialDataCollector
    {
        string Name { get; }
        ISerialPort Port { get; }

        double[] Measure(byte averages);
    }
}
