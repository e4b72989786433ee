namespace RennoVex.SignalAnalysis
{
    /// <summary>
    /// Contract for filters. MovingAverage returns a new Signal and leaves its input unchanged.
    /// </summary>
    public interface IFilter
    {
        /// <summary>
        /// Filters the <paramref name="original"/> with the desired filter.
        /// </summary>
        /// <param name="original">The signal to be filtered.</param>
        /// <returns>The filtered signal.</returns>
        Signal Filter(Signal original);
    }
}
