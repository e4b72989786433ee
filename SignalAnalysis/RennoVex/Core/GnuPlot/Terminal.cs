namespace RennoVex.Core.GnuPlot
{
    /// <summary>
    /// Specifies an output format.
    /// </summary>
    public enum Terminal
    {
        /// <summary>
        /// Both terminals write Encapsulated PostScript and differ only in colour.
        /// </summary>
        EpsMonochrome,
        EpsColour,
    }
}
