using System.IO.Ports;

namespace Noise.DataAcquisition
{
    /// <summary>
    /// Mirrors the settings of System.IO.Ports.SerialPort and reuses its Handshake, Parity and
    /// StopBits enums, so an implementation can forward each member straight to a SerialPort. Open,
    /// Close, Initialise, IsOpen and SyncRoot come from IPort.
    /// </summary>
    public interface ISerialPort : IPort
    {
        /// <summary>
        /// Gets or sets the serial baud rate.
        /// </summary>
        int BaudRate
        {
            get;
            set;
        }
        /// <summary>
        /// Gets the number of bytes in the receive buffer.
        /// </summary>
        int BytesToRead
        {
            // Both buffer counts are snapshots that can change as soon as they are read while the
            // port is open. The parameterless Read takes the input buffer's contents, while
            // Read(count) asks for a fixed number of bytes.
            get;
        }
        /// <summary>
        /// Gets the number of bytes in the transmit buffer.
        /// </summary>
        int BytesToWrite
        {
            get;
        }
        /// <summary>
        /// Gets or sets the standard length of data bits per byte.
        /// </summary>
        int DataBits
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the handshaking protocol for serial port transmission of data.
        /// </summary>
        Handshake Handshake
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the parity-checking protocol.
        /// </summary>
        Parity Parity
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the value (in milliseconds) that the communications object will wait for data from a read operation.
        /// </summary>
        int ReadTimeout
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the standard number of stopbits per byte.
        /// </summary>
        StopBits StopBits
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the value (in milliseconds) that the communications object will wait for a send operation to finish.
        /// </summary>
        int WriteTimeout
        {
            get;
            set;
        }

        /// <summary>
        /// Discards the data from the receive buffer.
        /// </summary>
        void DiscardInBuffer();
        /// <summary>
        /// Discards the data from the transmit buffer.
        /// </summary>
        void DiscardOutBuffer();
        /// <summary>
        /// When overridden in a derived class, reads a number of bytes from the input buffer.
        /// </summary>
        /// <param name="count">A <see cref="int"/> indicating the number of bytes to read.</param>
        /// <returns>A <see cref="byte"/> array containing the data recovered from the input buffer.</returns>
        byte[] Read(int count);
        /// <summary>
        /// When overridden in a derived class, reads the input buffer.
        /// </summary>
        /// <returns>A <see cref="byte"/> array containing the data recovered from the input buffer.</returns>
        byte[] Read();
        /// <summary>
        /// When overriden in a derived class, writes a <see cref="byte"/> array into the output buffer.
        /// </summary>
        /// <param name="buffer">A <see cref="byte"/> array to write into the output buffer.</param>
        void Write(byte[] buffer);
    }
}
