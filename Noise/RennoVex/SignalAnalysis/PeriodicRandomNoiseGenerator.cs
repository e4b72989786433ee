/*
 * Generates a periodic noise signal as a sum of unit-amplitude sine waves, one per frequency-scale
 * point, each with a random phase. Each Generate call draws new phases from the stored Random and
 * then sums the waves at every time-scale point, so values stay within plus or minus the frequency
 * count. A seed makes the sequence of generated signals repeatable.
 */
using System;

namespace RennoVex.SignalAnalysis
{
  public class PeriodicRandomNoiseGenerator : ISignalGenerator
  {
    #region Constructors

    public PeriodicRandomNoiseGenerator(IScale timeScale, IScale frequencyScale, int? seed)
    {
      this.timeScale = timeScale;
      this.frequencyScale = frequencyScale;
      this.seed = seed;
      
      // A null seed uses the parameterless Random constructor, so separate runs get different
      // phases.
      random = seed.HasValue ? new Random(seed.Value) : new Random();
    }
    public PeriodicRandomNoiseGenerator(IScale timeScale, IScale frequencyScale):
      this(timeScale, frequencyScale, null)
    {}

    #endregion

    #region Properties
    /// <summary>
    /// Gets a frequency scale in Herz, Hz.
    /// </summary>
    public IScale FrequencyScale
    {
      get
      {
        return frequencyScale;
      }
    }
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
      if (frequencyScale == null  )
        throw new InvalidOperationException("Cannot generate signal: frequency scale is null.");
      
      const double twoPi = (2 * System.Math.PI);
      double value;
      // The result holds the generator's own time scale instance rather than a clone.
      Signal result = new Signal(timeScale, new double[timeScale.Count]);
      double[] phases = new double[frequencyScale.Count];

      for (int j = 0; j < frequencyScale.Count; j++)
        phases[j] = twoPi * random.NextDouble();
      
      for (int i = 0; i < timeScale.Count; i++)
	    {
        value = 0.0;
		    // Example: frequencies 1 and 2 Hz with zero phases at t = 0.25 s give sin(π/2) +
		    // sin(π) = 1 + 0 = 1.
		    for (int j = 0; j < frequencyScale.Count; j++)
  		    value +=  System.Math.Sin(twoPi*frequencyScale[j]*timeScale[i] + phases[j]);
        
        result[i] = value;
	    }

      return result;
    }
    #endregion

    #region Declarations
    protected IScale timeScale;
    protected IScale frequencyScale;
    protected int? seed;
    protected Random random;
    #endregion


  }
}
