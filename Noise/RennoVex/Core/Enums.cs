namespace RennoVex.Core
{
  /// <summary>
  /// Represents the way complex values are presented.
  /// </summary>
  public enum ComplexRepresentation
  {
    AbsoluteValue,
    RealImaginary,
    /// <summary>
    /// Imaginary and Real show one component; RealImaginary shows both.
    /// </summary>
    Imaginary,
    Real,
  }
}
