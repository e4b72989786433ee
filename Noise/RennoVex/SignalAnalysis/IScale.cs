using RennoVex.Core;

namespace RennoVex.SignalAnalysis
{
  /// <summary>
  /// Provides members that allow indexing of the scale of custom signals.
  /// </summary>
  public interface IScale : IXmlConvertible
  {
    /// <summary>
    /// Gets or sets the number of data points into which the scale of the signal is divided.
    /// </summary>
    int Count { get; set; }
    /// <summary>
    /// Gets or sets the name of the scale.
    /// </summary>
    string Name { get; set; }
    /// <summary>
    /// Gets or sets the unit name of the scale.
    /// </summary>
    string Unit { get; set; }
    /// <summary>
    /// Gets or sets the starting value of the scale.
    /// </summary>
    double StartValue { get; set; }
    /// <summary>
    /// Gets the ending value of the scale.
    /// </summary>
    double EndValue { get; }
    /// <summary>
    /// Gets the increment of the instance.
    /// </summary>
    double Increment { get; }

    /// <summary>
    /// Gets the x-value for the specific index.
    /// </summary>
    /// <param name="index">The index value.</param>
    /// <returns>The x-value for the specific index.</returns>
    double this[int index] { get; }
    /// <summary>
    /// Gets a value indicating whether this scale is logarithmic.
    /// </summary>
    bool IsLogarithmic { get; }
    /// <summary>
    /// Creates a new IScale instance that is a copy of the instance.
    /// </summary>
    /// <returns>The new IScale instance that is a copy of the instance.</returns>
    IScale Clone();
    /// <summary>
    /// Returns an array of doubles with values calculated for each index.
    /// </summary>
    /// <returns>The array of calculated values.</returns>
    double[] GetValues();

  }
}
