namespace RennoVex.Controls
{
    /// <summary>
    /// Defines the types of axes.
    /// </summary>
    public enum AxisType { X, Y }
}
