namespace RennoVex.Core.GnuPlot
{
    /// <summary>
    /// Specifies three-dimensional axes.
    /// </summary>
    public enum AxisType
    {
        /// <summary>
        /// A x-axis; normal plane is y.
        /// </summary>
        X,
        /// <summary>
        /// A y-axis; normal plane is x.
        /// </summary>
        Y,
        /// <summary>
        /// A z-axis; normal plane is xy.
        /// </summary>
        Z,
    }
}
