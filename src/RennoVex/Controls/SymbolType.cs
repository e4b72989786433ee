namespace RennoVex.Controls {
    /// <summary>
    /// An enumeration of all the possible symbols for points in an
    /// WndIrregularPlot representation.
    /// </summary>
    public enum SymbolType {
        /// <summary>
        /// Being the zero value, None is what an unset SymbolType field holds.
        /// </summary>
        None,
        Circle,
        Cross,
        Diamond,
        DownTriangle,
        Square,
        UpTriangle
    }
}
