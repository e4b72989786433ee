/*
 * Generates a signal of uniformly distributed values in [0, 1) on a cloned copy of a given time
 * scale, one value per scale point. The random source lives as long as the generator, so
 * successive Generate calls continue one sequence, and a seed makes that sequence repeatable.
 */
using System;
using RennoVex.Mathematics;

namespace RennoVex.SignalAnalysis
{
    public class UniformNoiseGenerator : ISignalGenerator
    {
        protected IScale timeScale;
        protected Random random;
        protected int? seed;

        public UniformNoiseGenerator(IScale timeScale, int? seed)
        {
            this.timeScale = timeScale;
            this.seed = seed;
            random = seed.HasValue ? new Random(seed.Value) : new Random();
        }

        public UniformNoiseGenerator(IScale timeScale) : this(timeScale, null) { }

        public IScale TimeScale { get { return timeScale; } }

        #region ISignalGenerator Members

        public ISignal Generate()
        {
            if (timeScale == null) throw new InvalidOperationException("Cannot generate signal: time scale is null.");

            var signal = new ScaledSignal(timeScale.Clone());
            for (int i = 0; i < timeScale.Count; i++)
            {
                signal[i] = random.NextDouble();
            };
            return signal;
        }

        #endregion
    }
}
