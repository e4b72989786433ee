using System.Timers;

namespace Noise.DataAcquisition
{
  /// <summary>
  /// Provides members for collecting serial data
  /// </summary>
  public interface ISerialDataCollector
  {
    string Name { get; }
    /// <summary>
    /// Port through which this collector's serial data is obtained.
    /// </summary>
    ISerialPort Port { get; }
  }
}
