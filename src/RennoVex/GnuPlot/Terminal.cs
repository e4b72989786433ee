namespace RennoVex.GnuPlot {
    /// <summary>
    /// The terminal is the final output type of a GnuPlot plot. This
    /// enumeration names the most common targets.
    /// </summary>
    public enum Terminal {
        /// <summary>
        /// EpsMonochrome is the zero value and thus the default terminal.
        /// </summary>
        EpsMonochrome,
        EpsColour,
        Svg
    }
}
