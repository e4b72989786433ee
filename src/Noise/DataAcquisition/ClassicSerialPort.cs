/*
 * Adapts the framework SerialPort to the ISerialPort and IPort interfaces, so code written against
 * those interfaces can drive a real serial port. Most interface members are explicit
 * implementations that forward straight to the inherited SerialPort member of the same name, and
 * Initialise does nothing. The two Read overloads differ in blocking: one loops until an exact
 * byte count has arrived, while the other returns only what is already buffered. SyncRoot hands
 * out a dedicated lock object and leaves the locking to callers.
 */
using System.IO.Ports;

namespace Noise.DataAcquisition
{
    public class ClassicSerialPort : SerialPort, ISerialPort, IPort
    {
        /// <summary>
        /// Created once per instance and never replaced, so every caller that locks on SyncRoot
        /// shares the same monitor.
        /// </summary>
        protected object syncRoot=new object();

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public ClassicSerialPort() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="portName">Name of the port.</param>
        public ClassicSerialPort(string portName):base(portName)
        {
        }

        #region ISerialPort Members

        /// <summary>
        /// Gets an object that can be used to synchronize access to the object.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                return this.syncRoot;
            }
        }

        #endregion

        #region ISerialPort Members

        public void Initialise()
        {
        }

        #endregion

        #region IPort Members

        public byte[] Read(int count)
        {
            byte[] data=new byte[count];
            // SerialPort.Read may return fewer bytes than asked for, so the loop advances the
            // offset by each partial result. For example, a count of 8 with reads of 5 and then 3
            // ends after two passes. Each pass waits subject to ReadTimeout, and a count of 0
            // returns an empty array without reading.
            for(int read=0;read<count;)
              read+=Read(data,read,count-read);
            return data;
        }

        #endregion
        #region IPort Members
        /// <summary>
        /// Read all bytes from port input buffer. Method returns null if there is no data in the input buffer.
        /// </summary>
        public byte[] Read()
        {
          if (this.BytesToRead<1)
            return null;
          // BytesToRead is read again here and may have grown since the check above, so the array
          // is sized by this second value.
          byte[] data=new byte[this.BytesToRead];
          int read=Read(data,0,data.Length);
          // Trims the array when the port delivered fewer bytes than were counted. For example, 10
          // allocated and 7 read leaves a 7-byte array.
          if(read<data.Length)
            System.Array.Resize(ref data,read);
          return data;
        }
        #endregion

        #region IPort Members

        public void Write(byte[] buffer)
        {
          Write(buffer,0,buffer.Length);
        }

        #endregion
        #region ISerialPort Members

        /// <summary>
        /// The explicit members below route interface calls to the inherited SerialPort members of
        /// the same name, so users of ISerialPort and of SerialPort see the same port settings.
        /// </summary>
        int ISerialPort.BaudRate
        {
          get
          {
              return this.BaudRate;
          }
          set
          {
              this.BaudRate = value;
          }
        }

        int ISerialPort.BytesToRead
        {
          get {
              return this.BytesToRead;
          }
        }

        int ISerialPort.BytesToWrite
        {
          get {
              return this.BytesToWrite;
          }
        }

        int ISerialPort.DataBits
        {
          get {
              return this.DataBits;
          }
          set {
              this.DataBits=value;
          }
        }

        System.IO.Ports.Handshake ISerialPort.Handshake
        {
          get {
              return this.Handshake;
          }
          set {
              this.Handshake=value;
          }
        }

        System.IO.Ports.Parity ISerialPort.Parity
        {
          get
          {
              return this.Parity;
          }
          set
          {
              this.Parity = value;
          }
        }

        int ISerialPort.ReadTimeout
        {
          get {
              return this.ReadTimeout;
          }
          set {
             this.ReadTimeout=value;
          }
        }

        System.IO.Ports.StopBits ISerialPort.StopBits
        {
          get
          {
              return this.StopBits;
          }
          set
          {
              this.StopBits = value;
          }
        }

        int ISerialPort.WriteTimeout
        {
          get
          {
              return this.WriteTimeout;
          }
          set
          {
              this.WriteTimeout=value;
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

        #region IPort Members
        bool IPort.IsOpen
        {
            get
            {
                return IsOpen;
            }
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
