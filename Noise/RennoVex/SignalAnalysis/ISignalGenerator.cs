namespace RennoVex.SignalAnalysis
{
  /// <summary>
  /// Represents a signal generator.
  /// </summary>
  public interface ISignalGenerator
  {
    /// <summary>
    /// Gets a time scale. Measured in seconds, s.
    /// </summary>
    IScale TimeScale { get;}
    /// <summary>
    /// Generates the signal.
    /// </summary>
    /// <returns>The generated signal.</returns>
    Signal Generate();
  }
}
