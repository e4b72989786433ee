using System;
using System.IO.Ports;

namespace Noise.DataAcquisition
{
	/// <summary>
	/// The SerialPort class from .NET Framework wrapped in the ISerialPort interface.
	/// </summary>
	public class ClassicSerialPort : SerialPort, ISerialPort
    {
		#region constructors
		/// <summary>
		/// Constructor.
		/// </summary>
		public ClassicSerialPort()
			: base()
		{
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="portName">Name of the port.</param>
		public ClassicSerialPort(string portName)
			: base(portName)
		{
		}
		#endregion

		#region properties
		/// <summary>
		/// Gets the object that can be used for locking the port object.
		/// </summary>
		public object SyncRoot
		{
			get
			{
				return syncRoot;
			}
		}
		#endregion

		#region fields
		/// <summary>
		/// Object that can be used for locking the port object.
		/// </summary>
		protected object syncRoot = new object();
		#endregion

		#region ISerialPort Members
		/// <summary>
		/// Initialises the object based on the properties stored in ports.
		/// </summary>
		public void Initialise()
		{
			// SerialPort applies its settings through its own properties, so there is nothing left
			// to push to the port here.
			return;
		}

		/// <summary>
		/// Reads the specified number of bytes from the port.
		/// </summary>
		/// <param name="count">Number of bytes to read.</param>
		/// <returns>Bytes read.</returns>
		public byte[] Read(int count)
		{
			byte[] buffer = new byte[count];
			// SerialPort.Read may return fewer bytes than asked for, so the loop keeps reading
			// until count bytes have arrived. A stalled device ends it with the port's timeout
			// exception. A count of 0 returns an empty array.
			for (int read = 0; read < count; )
				read += base.Read(buffer, read, count - read);
			return buffer;
		}

		/// <summary>
		/// Reads from the port until the buffer is empty or an exception is thrown.
		/// </summary>
		/// <returns>Bytes read or null if buffer is empty.</returns>
		public byte[] Read()
		{
			if (this.BytesToRead > 0)
			{
				// BytesToRead is taken once to size the buffer; bytes that arrive later stay
				// queued for the next call.
				byte[] buffer = new byte[this.BytesToRead];
				for (int read = 0; read < buffer.Length; )
					read += base.Read(buffer, read, buffer.Length - read);
				return buffer;
			}
			// Null, not an empty array, signals that nothing was waiting.
			return null;
		}

		/// <summary>
		/// Writes the specified bytes to the port.
		/// </summary>
		/// <param name="buffer">Bytes to write.</param>
		public void Write(byte[] buffer)
		{
			base.Write(buffer, 0, buffer.Length);
		}

		/// <summary>
		/// The members below are explicit interface implementations that forward to the SerialPort
		/// members of the same name.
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
			get { return this.BytesToRead; }
		}

		int ISerialPort.BytesToWrite
		{
			get { return this.BytesToWrite; }
		}

		int ISerialPort.DataBits
		{
			get
			{
				return this.DataBits;
			}
			set
			{
				this.DataBits = value;
			}
		}

		Handshake ISerialPort.Handshake
		{
			get
			{
				return this.Handshake;
			}
			set
			{
				this.Handshake = value;
			}
		}

		Parity ISerialPort.Parity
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
			get
			{
				return this.ReadTimeout;
			}
			set
			{
				this.ReadTimeout = value;
			}
		}

		StopBits ISerialPort.StopBits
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
				this.WriteTimeout = value;
			}
		}

		void ISerialPort.DiscardInBuffer()
		{
			this.DiscardInBuffer();
		}

		void ISerialPort.DiscardOutBuffer()
		{
			this.DiscardOutBuffer();
		}
		#endregion

		#region IPort Members

		bool IPort.IsOpen
		{
			get { return this.IsOpen; }
		}

		void IPort.Close()
		{
			this.Close();
		}

		void IPort.Open()
		{
			this.Open();
		}
		#endregion
	}
}
