namespace RennoVex.SignalAnalysis {
    /// <summary>
    /// Denotes whether the width parameter of a Gaussian window is actual or an
    /// index number.
    /// </summary>
    public enum WidthUnit {
        /// <summary>
        /// The unit is the actual width of the window. How this comes to be is
        /// unimportant, i.e. it may be expressed as as a number of samples or a
        /// real number in seconds.
        /// </summary>
        Absolute,
        
        /// <summary>
        /// <para>The width will be calculated by multiplying the underlying
        /// window sequence length by the width.</para>
        /// </summary>
        Index
    }
}
