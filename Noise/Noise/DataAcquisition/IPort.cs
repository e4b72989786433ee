namespace Noise.DataAcquisition
{
  /// <summary>
  /// Provides members for opening and closing a generic port.
  /// </summary>
  public interface IPort
  {
    bool IsOpen { get; }
    /// <summary>
    /// Object callers can lock to coordinate access to the port.
    /// </summary>
    object SyncRoot { get; }

    void Close();
    void Initialise();
    void Open();
  }
}
