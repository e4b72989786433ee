namespace RennoVex.Spectral.Fftw {
    /// <summary>
    /// FFTW's planner flags, as fftw3.h defines them.
    /// </summary>
    [System.Flags]
    internal enum FftwFlags : uint {
        /// <summary>
        /// Picks a plan by a heuristic instead of by measuring.
        /// </summary>
        Estimate = 1U << 6
    }
}
