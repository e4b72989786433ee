using System;

namespace RennoVex.SignalAnalysis
{
    /// <summary>
    /// Implements a umiform distributed noise generator.
    /// </summary>
    public class UniformNoiseGenerator : ISignalGenerator
    {
        /// <summary>
        /// Holds an <see cref="IScale"/> representing the time index of the generated <see cref="Signal"/>.
        /// </summary>
        protected IScale timeScale;

        /// <summary>
        /// Holds a <see cref="Random"/> instance.
        /// </summary>
        protected Random random;
        /// <summary>
        /// Holds the seed used in the <see cref="Random"/> instance.
        /// </summary>
        protected int? seed;

        /// <summary>
        /// Initiliases a new instance of the <see cref="UniformNoiseGenerator"/> class.
        /// </summary>
        /// <param name="timeScale">An <see cref="IScale"/> describing the time index of the generated <see cref="Signal"/>.</param>
        /// <param name="seed">The random seed used in the random number generator.</param>
        public UniformNoiseGenerator(IScale timeScale, int? seed)
        {
            this.timeScale = timeScale;
            this.seed = seed;
            // A fixed seed makes the sequence reproducible. A null seed leaves seeding to Random's
            // default.
            this.random = seed.HasValue ? new Random(seed.Value) : new Random();
        }

        /// <summary>
        /// Initiliases a new instance of the <see cref="UniformNoiseGenerator"/> class.
        /// </summary>
        /// <param name="timeScale">An <see cref="IScale"/> describing the time index of the generated <see cref="Signal"/>.</param>
        public UniformNoiseGenerator(IScale timeScale) : this(timeScale, null) { }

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
            // Needed because the constructors accept a null time scale without checking.
            if ( this.timeScale == null )
            {
                throw new InvalidOperationException("Cannot generate signal: time scale is null.");
            }

            // The time scale is passed as is, not cloned as in MovingAverage.Filter.
            Signal result = new Signal(this.timeScale, new Double[this.timeScale.Count]);

            for ( int i = 0; i < result.YValues.Count; i++ )
            {
                // NextDouble returns values in [0, 1), so the noise has a mean of about 0.5 rather
                // than zero. Repeated calls continue the same random stream.
                result[i] = this.random.NextDouble();
            }

            return result;
        }
    }
}
