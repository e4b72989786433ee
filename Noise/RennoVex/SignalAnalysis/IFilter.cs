namespace RennoVex.SignalAnalysis
{
  /// <summary>
  /// Provides a method for filtering of signals. 
  /// </summary>
  public interface IFilter
  {
    /// <summary>
    /// Performs filtration of the input signal.
    /// </summary>
    /// <param name="original">The input signal.</param>
    /// <returns>The filtered signal.</returns>
    Signal Filter(Signal original);
  }
}
