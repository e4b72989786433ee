namespace RennoVex.SignalAnalysis
{
  /// <summary>
  /// Represents a function of time that calculates single time-dependent double value.
  /// </summary>
  /// <param name="time">The time at which the value is to be calculated.</param>
  /// <returns>The function value at the specified time.</returns>
  public delegate double TimeDependentFunction(double time);
}
