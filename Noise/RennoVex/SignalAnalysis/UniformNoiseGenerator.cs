/*
 * Generates noise by filling one value per time-scale point with an independent Random.NextDouble
 * draw, from 0 inclusive to 1 exclusive. Only the scale's count is used, not its x values.
 */
using System;

namespace RennoVex.SignalAnalysis
{
  public class UniformNoiseGenerator : ISignalGenerator
  {
    #region Constructors

    public UniformNoiseGenerator(IScale timeScale, int? seed)
    {
      this.timeScale = timeScale;
      this.seed = seed;

      // A seed makes successive Generate calls reproducible from run to run; without one, the
      // default Random is used.
      random = seed.HasValue ? new Random(seed.Value) : new Random();
    }
    public UniformNoiseGenerator(IScale timeScale):
      this(timeScale, null)
    {}

    #endregion

    #region Declarations
    protected IScale timeScale;
    protected Random random;
    protected int? seed;
    #endregion

    #region Properties
    /// <summary>
    /// Gets a time scale. Measured in seconds, s.
    /// </summary>
    public IScale TimeScale
    {
      get 
      {
        return timeScale;
      }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Generates the signal.
    /// </summary>
    /// <returns>The generated signal.</returns>
    public Signal Generate()
    {
      if (timeScale == null)
        throw new InvalidOperationException("Cannot generate signal: time scale is null.");

      // The signal keeps the generator's own time scale instance.
      Signal result = new Signal(timeScale, new double[timeScale.Count]);

      for (int i = 0; i < result.YValues.Count; i++)
        result[i] = random.NextDouble();

      return result;
    }
    #endregion
  }
}
