namespace RennoVex.SignalAnalysis {
    /// <summary>
    /// Classes implementing this interface provide a Transform method mapping
    /// arbitrary signals into a different domain.
    /// </summary>
    public interface ISignalTransformation {
        /// <summary>
        /// Transforms a signal into a different domain.
        /// </summary>
        /// <param name="original">
        /// The original (input) signal. This may not be modified. 
        /// </param>
        /// <returns>
        /// The transformed signal in a different domain. This new signal will
        /// normally have a different unit scale and different units on its
        /// X and Y axes.
        /// </returns>
        ISignal Transform(ISignal original);
    }
}
