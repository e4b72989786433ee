using System.IO.Ports;

namespace Noise.DataAcquisition
{
  /// <summary>
  /// Provides members for accessing serial ports.
  /// </summary>
  public interface ISerialPort : IPort
  {
    /// <summary>
    /// Line settings use the System.IO.Ports types Handshake, Parity and StopBits.
    /// </summary>
    int BaudRate { get; set; }
    /// <summary>
    /// BytesToRead and BytesToWrite report bytes waiting in the input and output buffers, not
    /// totals transferred.
    /// </summary>
    int BytesToRead { get; }
    int BytesToWrite { get; }
    int DataBits { get; set; }
    Handshake Handshake { get; set; }
    Parity Parity { get; set; }
    int ReadTimeout { get; set; }
    StopBits StopBits { get; set; }
    int WriteTimeout { get; set; }

    /// <summary>
    /// Discards the input buffer of the port.
    /// </summary>
    void DiscardInBuffer();
    /// <summary>
    /// Discards the output buffer of the port.
    /// </summary>
    void DiscardOutBuffer();

    /// <summary>
    /// Reads the specified number of bytes from the serial port.
    /// </summary>
    /// <param name="count">The number of bytes to be read.</param>
    /// <returns>The read bytes.</returns>
    byte[] Read(int count);
    /// <summary>
    /// Reads data from the port.
    /// </summary>
    /// <returns>The read bytes.</returns>
    byte[] Read();
    /// <summary>
    /// Writes the specified data to the port.
    /// </summary>
    /// <param name="buffer">The bytes to be sent.</param>
    void Write(byte[] buffer);
  }
}
