namespace Noise.DataAcquisition
{
  /// <summary>
  /// Represents a log file type.
  /// </summary>
  public enum LogType
  {
    /// <summary>
    /// Chooses whether a log is written as binary data or text.
    /// </summary>
    Binary,
    Text,
  }
}
