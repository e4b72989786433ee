namespace RennoVex.Core
{
    /// <summary>
    /// Specifies different representations of a <see cref="Complex"/> number.
    /// </summary>
    public enum ComplexRepresentation
    {
        /// <summary>
        /// Represents a Complex number in the form of <c>|a + j*b|</c>, where <c>a, b</c> are the real and imaginary part of
        /// the number, respectively. Increases the amount of information loss, but is usefull for analysis purposes.
        /// </summary>
        AbsoluteValue,
        /// <summary>
        /// Represents a <see cref="Complex"/> number in the form of <c>a + j*b</c>, where <c>a, b</c> are the real and imaginary part of
        /// the number, respectively.
        /// </summary>
        RealImaginary,
        /// <summary>
        /// Represents the imaginary part of the <see cref="Complex"/> number.
        /// </summary>
        Imaginary,
        /// <summary>
        /// Represents the real part of the <see cref="Complex"/> number.
        /// </summary>
        Real,
    }
}
