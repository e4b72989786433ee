namespace RennoVex.Spectral.Fftw {
    /// <summary>
    /// FFTW's transform directions are opposite to the conventional signs used
    /// in longer usage.
    /// </summary>
    internal enum FftwDirection {
        /// <summary>
        /// These numbers are the exponent signs FFTW expects; do not renumber them.
        /// </summary>
        Forwards = -1,
        Backwards = 1
    }
}
