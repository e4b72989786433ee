using System;

namespace RennoVex.SignalAnalysis
{
    /// <summary>
    /// Represents a generator for the signal defined by a function.
    /// </summary>
    public class FunctionGenerator : ISignalGenerator
    {
        protected TimeDependentFunction function;
        /// <summary>
        /// This is set only by the constructor and is read unchecked in Generate, so it must be
        /// non-null by then.
        /// </summary>
        protected IScale timeScale;

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionGenerator"/> class.
        /// </summary>
        /// <param name="function">Valid function.</param>
        public FunctionGenerator(TimeDependentFunction function, IScale timeScale)
        {
            this.function = function;
            this.timeScale = timeScale;
        }

        #region Properties

        /// <summary>
        /// Gets or sets the function.
        /// </summary>
        public TimeDependentFunction Function
        {
            get { return this.function; }
            set { this.function = value; }
        }

        /// <summary>
        /// Gets the time scale (read only).
        /// </summary>
        public IScale TimeScale
        {
            get { return this.timeScale; }
        }

        #endregion

        #region ISignalGenerator Methods

        /// <summary>
        /// Performs generation of signal based on the specified function.
        /// </summary>
        /// <returns>Signal object of arbitrary length.</returns>
        public ISignal Generate()
        {
            // The function setter accepts null, so the function can only be checked here, at
            // generation time.
            if (function == null) throw new NullReferenceException("Function is a null reference.");

            // One sample per point of the time scale, each taken at that point's value.
            double[] signal = new double[timeScale.Count];
            for (int index = 0; index < signal.Length; index++)
            {
                signal[index] = function.Invoke(timeScale[index]);
            }
            // The signal receives the scale's Clone() rather than the generator's own instance.
            return new ScaledSignal(timeScale.Clone(), signal);
        }

        #endregion
    }
}
