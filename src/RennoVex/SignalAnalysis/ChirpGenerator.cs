using System;
using System.Linq;

namespace RennoVex.SignalAnalysis
{
    /// <summary>
    /// Generator of signals featuring a <see cref="LinearScale"/> in the frequency domain.
    /// The initial phase is preserved while changing the frequency throughout the scale
    /// to provide continuous wave form.
    /// </summary>
    public class ChirpGenerator : ISignalGenerator
    {
        #region Fields

        protected IScale timeScale;
        protected IScale frequencyScale;
        protected double initialPhase;
        protected double amplitude = 1.0;

        #endregion

        #region Class construction

        /// <summary>
        /// Initializes a new instance of the <see cref="ChirpGenerator"/> class.
        /// </summary>
        /// <param name="timeScale">The time scale.</param>
        /// <param name="frequencyScale">The frequency scale.</param>
        public ChirpGenerator(IScale timeScale, IScale frequencyScale,
            double amplitude, double initialPhase)
        {
            this.timeScale = timeScale;
            this.frequencyScale = frequencyScale;
            this.amplitude = amplitude;
            this.initialPhase = initialPhase;
        }

        public ChirpGenerator(IScale timeScale, IScale frequencyScale) :
            this(timeScale, frequencyScale, 1, 0)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the time scale (read only).
        /// </summary>
        public IScale TimeScale
        {
            get { return this.timeScale; }
        }

        /// <summary>
        /// Gets the frequency scale (read only).
        /// </summary>
        public IScale FrequencyScale
        {
            get { return this.frequencyScale; }
        }

        /// <summary>
        /// Gets or sets the amplitude.
        /// </summary>
        public double Amplitude
        {
            get { return amplitude; }
            set { amplitude = value; }
        }

        /// <summary>
        /// Gets or sets the initial phase [rad].
        /// </summary>
        public double InitialPhase
        {
            get { return initialPhase; }
            set { initialPhase = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Generates a signal.
        /// </summary>
        /// <returns>Signal object of arbitrary length.</returns>
        public ISignal Generate()
        {
            // The output length follows the frequency scale. The time scale supplies only its
            // increment and start value.
            double[] signal = new double[frequencyScale.Count];
            double phase = initialPhase;
            ScaleByIncrement scale = new ScaleByIncrement(frequencyScale.Count, timeScale.Increment, timeScale.StartValue);

            for (int index = 0; index < signal.Length; index++)
            {
                // The sample is taken before the phase advances, so the first sample is
                // amplitude·sin(initialPhase) and the last frequency value never affects the
                // output.
                signal[index] = amplitude * Math.Sin(phase);
                // The phase is accumulated rather than computed as 2πft, which keeps the waveform
                // continuous when the frequency changes. Example: increment 0.001 and frequency
                // 250 advance the phase by π/2 per sample.
                phase += 2 * Math.PI * frequencyScale[index] * timeScale.Increment;
            }

            return new ScaledSignal(scale, signal);
        }

        #endregion
    }
}
