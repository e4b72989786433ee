using System.IO.Ports;
using System.Linq;

namespace Noise.DataAcquisition
{
    /// <summary>
    /// Represents a .NET-based serial port.
    /// </summary>
    public class ClassicSerialPort : SerialPort, ISerialPort
    {
        /// <summary>
        /// Exposed as SyncRoot so that callers sharing the port can lock on one object. This class
        /// never locks on it itself.
        /// </summary>
        protected object syncRoot = new object();
        /// <summary>
        /// Provides the serial port with a synchronisation object.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                return this.syncRoot;
            }
        }

        /// <summary>
        /// Initialises an instance.
        /// </summary>
        public ClassicSerialPort() : base() { }

        /// <summary>
        /// Initialises an instance using the name of the port.
        /// </summary>
        /// <param name="portName">The name of the port to use.</param>
        public ClassicSerialPort(string portName) : base(portName) { }

        /// <summary>
        /// No meaning for .NET serial ports.
        /// </summary>
        public void Initialise() { }

        /// <summary>
        /// Reads the specified number of bytes from the serial port.
        /// </summary>
        /// <param name="count">The number of bytes to read.</param>
        /// <returns>The bytes read.</returns>
        public byte[] Read(int count)
        {
            // Loops because SerialPort.Read may return fewer bytes than requested. It blocks until
            // count bytes arrive; if ReadTimeout elapses first, SerialPort throws
            // TimeoutException. A count of 0 returns an empty array.
            byte[] buffer = new byte[count];
            for (int read = 0; read < count;)
                read += Read(buffer, read, count - read);
            return buffer;
        }

        /// <summary>
        /// Reads all bytes at the port.
        /// </summary>
        /// <returns>The bytes read.</returns>
        public byte[] Read()
        {
            if (BytesToRead > 0)
            {
                // BytesToRead is read again here, so the array size is the count at this moment,
                // which may differ from the value tested above.
                byte[] buffer = new byte[BytesToRead];
                for (int read = 0; read < buffer.Length;)
                    read += Read(buffer, read, buffer.Length - read);
                return buffer;
            }
            // Returns null, not an empty array, when nothing is waiting.
            return null;
        }

        /// <summary>
        /// Writes the specified bytes to the serial port.
        /// </summary>
        /// <param name="buffer">The bytes to write.</param>
        public void Write(byte[] buffer)
        {
            Write(buffer, 0, buffer.Length);
        }

        #region ISerialPort implementations
        /// <summary>
        /// These explicit interface members forward to the inherited SerialPort members of the same
        /// name.
        /// </summary>
        int ISerialPort.BaudRate
        {
            get
            {
                return BaudRate;
            }
            set
            {
                BaudRate = value;
            }
        }

        int ISerialPort.BytesToRead
        {
            get { return BytesToRead; }
        }

        int ISerialPort.BytesToWrite
        {
            get { return BytesToWrite; }
        }

        int ISerialPort.DataBits
        {
            get
            {
                return DataBits;
            }
            set
            {
                DataBits = value;
            }
        }

        Handshake ISerialPort.Handshake
        {
            get
            {
                return Handshake;
            }
            set
            {
                Handshake = value;
            }
        }

        Parity ISerialPort.Parity
        {
            get
            {
                return Parity;
            }
            set
            {
                Parity = value;
            }
        }

        int ISerialPort.ReadTimeout
        {
            get
            {
                return ReadTimeout;
            }
            set
            {
                ReadTimeout = value;
            }
        }

        StopBits ISerialPort.StopBits
        {
            get
            {
                return StopBits;
            }
            set
            {
                StopBits = value;
            }
        }

        int ISerialPort.WriteTimeout
        {
            get
            {
                return WriteTimeout;
            }
            set
            {
                WriteTimeout = value;
            }
        }

        void ISerialPort.DiscardInBuffer()
        {
            DiscardInBuffer();
        }

        void ISerialPort.DiscardOutBuffer()
        {
            DiscardOutBuffer();
        }
        #endregion

        #region IPort implementations
        bool IPort.IsOpen
        {
            get { return IsOpen; }
        }

        void IPort.Close()
        {
            Close();
        }

        void IPort.Open()
        {
            Open();
        }
        #endregion
    }
}
