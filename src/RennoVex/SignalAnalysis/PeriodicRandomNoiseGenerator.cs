/*
 * Builds a noise signal by summing one unit-amplitude sine per frequency in frequencyScale, each
 * with a random phase, sampled at every point of timeScale. The Random is created once in the
 * constructor. A seed therefore makes the series of Generate results repeatable, while successive
 * calls on one instance draw fresh phases.
 */
using System;

namespace RennoVex.SignalAnalysis
{
	public class PeriodicRandomNoiseGenerator : ISignalGenerator
	{
		protected IScale timeScale;
		protected IScale frequencyScale;
		protected int? seed;

		protected Random random;

		public PeriodicRandomNoiseGenerator(IScale timeScale, IScale frequencyScale, int? seed)
		{
			this.timeScale = timeScale;
			this.frequencyScale = frequencyScale;
			this.seed = seed;
			this.random = (seed == null) ? new Random() : new Random(seed.Value);
		}

		public PeriodicRandomNoiseGenerator(IScale timeScale, IScale frequencyScale) : this(timeScale, frequencyScale, null) {}

		#region Properties

		public IScale FrequencyScale
		{
			get { return frequencyScale; }
		}

		public IScale TimeScale
		{
			get { return timeScale; }
		}

		#endregion


		#region ISignalGenerator Members

		public ISignal Generate()
		{
			if (timeScale == null)
				throw new InvalidOperationException("Cannot generate signal: time scale is null.");
			if (frequencyScale == null)
				throw new InvalidOperationException("Cannot generate signal: frequency scale is null.");

			double sum;
			double pi2 = 2.0 * Math.PI;
			ScaledSignal signal = new ScaledSignal(timeScale);
			// Phases are drawn once per call and shared by all time points, which keeps each
			// component a continuous sine.
			double[] phases = new double[frequencyScale.Count];

			for (int f = 0; f < frequencyScale.Count; f++)
				phases[f] = pi2 * random.NextDouble();

			for (int t = 0; t < timeScale.Count; t++)
			{
				sum = 0;
				for (int f = 0; f < frequencyScale.Count; f++)
				{
					// With N frequencies each sample lies between -N and N.
					sum += Math.Sin(pi2 * frequencyScale[f] * timeScale[t] + phases[f]);
				}
				// The new signal starts empty, so each write appends in time order.
				signal[t] = sum;
			}
			return signal;
		}

		#endregion
	}
}
