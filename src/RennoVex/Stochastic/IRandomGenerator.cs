namespace RennoVex.Stochastic {
    /// <summary>
    /// Defines functionality for a random number generator with exponential
    /// probability type.
    /// </summary>
    public interface IRandomGenerator {
        /// <summary>
        /// Gets the expected value of this random generator, provided that this
        /// distributions expected value property exists.
        /// </summary>
        double ExpectedValue { get; }
        
        /// <summary>
        /// Returns the next random number in this distribution.
        /// </summary>
        /// <returns>
        /// The next random number in an IID (independant, identical
        /// distribution).
        /// </returns>
        double Next();
        
        /// <summary>
        /// Generates a sequence of IID random numbers based on this random
        /// number generator.
        /// </summary>
        /// <param name="count">
        /// The number of IID random numbers to generate.
        /// </param>
        /// <returns>
        /// A sequence of IID random numbers according to the distribution of
        /// choice in count order.
        /// </returns>
        double[] GenerateSequence(int count);
        
        /// <summary>
        /// Returns the probability density of a given x value and this random
        /// generator's associated exponential distribution.
        /// </summary>
        /// <param name="x">
        /// The value to evaluate the probability density function at.
        /// </param>
        /// <returns>
        /// The probability density for the parameter x.
        /// </returns>
        double ProbabilityDensity(double x);
    }
}
