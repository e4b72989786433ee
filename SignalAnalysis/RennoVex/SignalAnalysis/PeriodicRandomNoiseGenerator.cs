using System;

namespace RennoVex.SignalAnalysis
{
    /// <summary>
    /// Implements a periodic random noise generator.
    /// </summary>
    /// <remarks>The implementation of this class is based on the I.S.E.T. report, chapter 3.3.1.2.</remarks>
    public class PeriodicRandomNoiseGenerator : ISignalGenerator
    {
        protected IScale timeScale;
        protected IScale frequencyScale;
        protected int? seed;

        protected Random random;

        /// <summary>
        /// Initialises a new instance of the <see cref="PeriodicRandomNoiseGenerator"/> class
        /// </summary>
        /// <param name="timeScale">An <see cref="IScale"/> describing the time index of the generated <see cref="Signal"/>.</param>
        /// <param name="frequencyScale">An <see cref="IScale"/> describing the frequency of the generated <see cref="Signal"/>.</param>
        /// <param name="seed">The random seed used in the random number generator.</param>
        public PeriodicRandomNoiseGenerator(IScale timeScale, IScale frequencyScale, int? seed)
        {
            this.timeScale = timeScale;
            this.frequencyScale = frequencyScale;
            this.seed = seed;
            // One Random lives for the whole instance. Repeated Generate calls draw fresh phases,
            // while instances with the same seed produce the same sequence of signals.
            this.random = seed.HasValue ? new Random(seed.Value) : new Random();
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="PeriodicRandomNoiseGenerator"/> class
        /// </summary>
        /// <param name="timeScale">An <see cref="IScale"/> describing the time index of the generated <see cref="Signal"/>.</param>
        /// <param name="frequencyScale">An <see cref="IScale"/> describing the frequency of the generated <see cref="Signal"/>.</param>
        public PeriodicRandomNoiseGenerator(IScale timeScale, IScale frequencyScale) : this(timeScale, frequencyScale, null) { }

        public IScale FrequencyScale
        {
            get
            {
                return this.frequencyScale;
            }
        }

        /// <summary>
        /// Gets the time index of the signal that will be generated.
        /// </summary>
        public IScale TimeScale
        {
            get
            {
                return this.timeScale;
            }
        }

        /// <summary>
        /// Generates a new <see cref="Signal"/> based upon the current timescale.
        /// </summary>
        /// <returns>The generated <see cref="Signal"/>.</returns>
        public Signal Generate()
        {
            // Both scales are checked before any array is sized from them.
            if ( this.timeScale == null )
            {
                throw new InvalidOperationException("Cannot generate signal: time scale is null.");
            }
            if ( this.frequencyScale == null )
            {
                throw new InvalidOperationException("Cannot generate signal: frequency scale is null.");
            }

            double sum;
            // 2π is used both as the phase range and to turn frequency times time, counted in
            // cycles, into radians. The two scales must therefore use matching units.
            double period = 2 * Math.PI;

            Signal result = new Signal(this.timeScale, new double[this.timeScale.Count]);
            double[] phases = new double[this.frequencyScale.Count];

            // Each frequency gets one phase in [0, 2π), drawn before the time loop so it stays
            // fixed across all samples.
            for ( int f = 0; f < this.frequencyScale.Count; f++ )
                phases[f] = period * this.random.NextDouble();

            for ( int t = 0; t < this.timeScale.Count; t++ )
            {
                sum = 0;
                for ( int f = 0; f < this.frequencyScale.Count; f++ )
                {
                    // Every component has amplitude 1, so a sample lies within
                    // ±frequencyScale.Count; three frequencies stay within -3 to 3. An empty
                    // frequency scale gives all zeros.
                    sum += Math.Sin(period * this.frequencyScale[f] * this.timeScale[t] + phases[f]);
                }
                result[t] = sum;
            }

            return result;
        }
    }
}
