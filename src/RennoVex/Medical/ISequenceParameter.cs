namespace RennoVex.Medical {
    /// <summary>
    /// Defines the behaviour of objects which calculate a parameter from a
    /// sequence of intervals. The interval-sequence itself is separated from
    /// the SequenceParameter to allow various parameters be evaluated on the
    /// same interval list.
    /// </summary>
    public interface ISequenceParameter {
        /// <summary>
        /// Name has only a getter, so callers cannot rename a parameter through this interface.
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Unit is settable while Name is not; this interface does not say whether changing it
        /// alters what Evaluate returns.
        /// </summary>
        string Unit { get; set; }
    
        /// <summary>
        /// Evaluate a value for this object using a sequence of intervals.
        /// </summary>
        /// <param name="intervalSequence">
        /// The sequence of intervals that will be used to calculate the
        /// sequence parameter value.
        /// </param>
        /// <returns>
        /// The value of a parameter calculated from a sequence of cardiac
        /// intervals.
        /// </returns>
        double Evaluate(System.Collections.Generic.IList<double> intervalSequence);
    }

    /// <summary>
    /// Determines if the interval is mapped to the previous (from-index) or
    /// the next beat.
    /// </summary>
    public enum IntervalMapping {
        /// <summary>
        /// The interval is mapped to the previous beat.
        /// </summary>
        FromPrevious,
        
        /// <summary>
        /// The interval is mapped to the next beat.
        /// </summary>
        ToNext
    }
}
