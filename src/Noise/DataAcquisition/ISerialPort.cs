/*
 * Extends IPort with the usual serial line settings (baud rate, data bits, parity, stop bits,
 * handshake and timeouts) from System.IO.Ports, buffer counts and discards, and byte-array reads
 * and writes.
 */
using System.IO.Ports;

namespace Noise.DataAcquisition
{
    public interface ISerialPort : IPort
    {
        int BaudRate { get; set; }
        int BytesToRead { get; }
        int BytesToWrite { get; }
        int DataBits { get; set; }
        Handshake Handshake { get; set; }
        Parity Parity { get; set; }
        int ReadTimeout { get; set; }
        StopBits StopBits { get; set; }
        int WriteTimeout { get; set; }

        void DiscardInBuffer();
        void DiscardOutBuffer();
        byte[] Read(int count);
        byte[] Read();
        void Write(byte[] buffer);
    }
}
