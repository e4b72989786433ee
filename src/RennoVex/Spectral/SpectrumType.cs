namespace RennoVex.Spectral {
    /// <summary>
    /// Determines whether the spectrum (or the parts of it) is one- or
    /// two-sided.
    /// </summary>
    /// <remarks>
    /// One-sided spectra have positive coordinates on both axes; two-sided
    /// spectra have also negative x-axis values.
    /// </remarks>
    public enum SpectrumType {
        /// <summary>
        /// OneSided is the zero value, so it is the default.
        /// </summary>
        OneSided,
        TwoSided
    }
}
