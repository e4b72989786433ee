using System;
using System.IO;
using System.Linq;
using FTD2XX_NET;
using System.IO.Ports;

namespace Noise.DataAcquisition
{
	/// <summary>
	/// The FTDI2XX_NET Ftdi wrapped in the ISerialPort interface.
	/// </summary>
	public class Ftdi : FTD2XX_NET.FTDI, ISerialPort
	{
		#region constructors
		/// <summary>
		/// Constructor.
		/// </summary>
		public Ftdi()
			: base()
		{
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="serialNumber">Serial number of the USB cable.</param>
		public Ftdi(string serialNumber)
			: base()
		{
			// The serial number is only stored here; Open uses it to select the device.
			this.serialNumber = serialNumber;
		}
		#endregion

		#region properties
		/// <summary>
		/// Gets or sets the communication speed.
		/// </summary>
		public int BaudRate
		{
			get
			{
				return baudRate;
			}
			set
			{
				baudRate = value;
				// Each setter stores the value first and then pushes it to the driver. CheckStatus
				// throws IOException on any non-OK status, so the port must be open.
				status = this.SetBaudRate((uint)baudRate);
				CheckStatus(true);
			}
		}

		/// <summary>
		/// Gets the number of bytes in the receiving buffer.
		/// </summary>
		public int BytesToRead
		{
			get
			{
				uint count = 0;
				status = this.GetRxBytesAvailable(ref count);
				CheckStatus(true);
				// The driver counts as uint; the count is cast to int for the interface.
				return (int)count;
			}
		}

		/// <summary>
		/// Gets the number of bytes in the transmitting buffer.
		/// </summary>
		public int BytesToWrite
		{
			get
			{
				uint count = 0;
				status = this.GetTxBytesWaiting(ref count);
				CheckStatus(true);
				return (int)count;
			}
		}

		/// <summary>
		/// Gets or sets the data bits per frame.
		/// </summary>
		public int DataBits
		{
			get
			{
				return dataBits;
			}
			set
			{
				dataBits = value;
				SetTransmission();
			}
		}

		/// <summary>
		/// Gets the description of the USB controller.
		/// </summary>
		public string Description
		{
			get
			{
				if (this.IsOpen)
				{
					// The description is queried from the device only while open; when closed it
					// is null.
					status = this.GetDescription(ref description);
					CheckStatus(true);
				}
				else
				{
					description = null;
				}
				return description;
			}
		}

		/// <summary>
		/// Gets or sets the handshake protocol.<br/>
		/// Note that RequestToSendXOnXOff is not supported in this implementation.
		/// </summary>
		public Handshake Handshake
		{
			get
			{
				return handshake;
			}
			set
			{
				handshake = value;
				ushort settings;
				switch (handshake)
				{
					case System.IO.Ports.Handshake.None:
						settings = FTDI.FT_FLOW_CONTROL.FT_FLOW_NONE;
						break;
					case System.IO.Ports.Handshake.RequestToSend:
						settings = FTDI.FT_FLOW_CONTROL.FT_FLOW_RTS_CTS;
						break;
					case System.IO.Ports.Handshake.RequestToSendXOnXOff:
						throw new InvalidOperationException("RequestToSendXOnXOff mode is not supported in this class.");
					case System.IO.Ports.Handshake.XOnXOff:
						settings = FTDI.FT_FLOW_CONTROL.FT_FLOW_XON_XOFF;
						break;
					default:
						settings = FTDI.FT_FLOW_CONTROL.FT_FLOW_NONE;
						break;
				}
				status = SetFlowControl(settings, 0x11, 0x13); // XON and XOFF characters
				CheckStatus(true);
			}
		}

		/// <summary>
		/// Gets the device ID.
		/// </summary>
		public int ID
		{
			get
			{
				if (IsOpen)
				{
					uint id = 0;
					status = this.GetDeviceID(ref id);
					CheckStatus(true);
					return (int)id;
				}
				else
				{
					// -1 means the device is not open.
					return -1;
				}
			}
		}

		/// <summary>
		/// Gets or sets the parity for the next frame.
		/// </summary>
		public Parity Parity
		{
			get
			{
				return parity;
			}
			set
			{
				parity = value;
				SetTransmission();
			}
		}

		/// <summary>
		/// Gets or sets the read timeout for the next read operation.
		/// </summary>
		public int ReadTimeout
		{
			get
			{
				return readTimeout;
			}
			set
			{
				readTimeout = value;
				// SetTimeouts always sets both values, so each timeout setter passes the other
				// stored value along.
				status = this.SetTimeouts((uint)readTimeout, (uint)writeTimeout);
				CheckStatus(true);
			}
		}

		/// <summary>
		/// Gets the serial number of the USB cable.
		/// </summary>
		public string SerialNumber
		{
			get
			{
				if (this.IsOpen)
				{
					// While open, the driver's serial number replaces the stored one. When closed,
					// the stored value is returned.
					status = this.GetSerialNumber(ref serialNumber);
					CheckStatus(true);
				}
				return serialNumber;
			}
			set
			{
				serialNumber = value;
			}
		}

		/// <summary>
		/// Gets the status of the object communication.
		/// </summary>
		public FT_STATUS Status
		{
			get
			{
				return status;
			}
		}

		/// <summary>
		/// Gets or sets the stop bits per frame.
		/// </summary>
		public StopBits StopBits
		{
			get
			{
				return stopBits;
			}
			set
			{
				stopBits = value;
				SetTransmission();
			}
		}
		/// <summary>
		/// Gets the object that can be used for locking port transactions.
		/// </summary>
		public object SyncRoot
		{
			get
			{
				return syncRoot;
			}
		}
		/// <summary>
		/// Gets or sets the write timeout for the next write transaction.
		/// </summary>
		public int WriteTimeout
		{
			get
			{
				return writeTimeout;
			}
			set
			{
				writeTimeout = value;
				status = this.SetTimeouts((uint)readTimeout, (uint)writeTimeout);
				CheckStatus(true);
			}
		}
		#endregion

		#region internals
		/// <summary>
		/// Status of the object communication.
		/// </summary>
		protected FT_STATUS status;
		/// <summary>
		/// Serial number of the device.
		/// </summary>
		protected string serialNumber;
		/// <summary>
		/// Description of the device.
		/// </summary>
		protected string description;
		/// <summary>
		/// Communication speed.
		/// </summary>
		protected int baudRate = 57600;
		/// <summary>
		/// Number of data bits in a frame.
		/// </summary>
		protected int dataBits = 8;
		/// <summary>
		/// Stop bits per frame.
		/// </summary>
		protected StopBits stopBits = StopBits.Two;
		/// <summary>
		/// Parity of data bits.
		/// </summary>
		protected Parity parity;
		/// <summary>
		/// Read timeout.
		/// </summary>
		protected int readTimeout = 1000;
		/// <summary>
		/// Write timeout.
		/// </summary>
		protected int writeTimeout = 1000;
		/// <summary>
		/// Handshake protocol to use.
		/// </summary>
		protected Handshake handshake;
		/// <summary>
		/// Object that can be used for locking port transactions.
		/// </summary>
		protected object syncRoot = new object();
		#endregion

		#region public methods
		/// <summary>
		/// Checks the object communication status and throws an exception of the status is compromised.
		/// </summary>
		/// <param name="throwException">Whether to throw an exception.</param>
		/// <returns>True when no communication errors.</returns>
		public bool CheckStatus(bool throwException)
		{
			bool ok = (status == FT_STATUS.FT_OK);
			// Example: FT_DEVICE_NOT_FOUND becomes "FT-DEVICE-NOT-FOUND" in the message.
			string message = status.ToString().Replace('_', '-');
			if (!ok)
			{
				if (throwException)
				{
					Exception ex = new IOException("Ftdi error: " + message);
					throw ex;
				}
			}
			return ok;
		}

		void IPort.Close()
		{
			// This calls FTDI.Close, which returns the driver status for checking.
			status = this.Close();
			CheckStatus(true);
		}

		/// <summary>
		/// Discards data from the input (receiving) buffer.
		/// </summary>
		public void DiscardInBuffer()
		{
			status = this.Purge(FTDI.FT_PURGE.FT_PURGE_RX);
			CheckStatus(true);
		}

		/// <summary>
		/// Discards data from the output (transmitting) buffer.
		/// </summary>
		public void DiscardOutBuffer()
		{
			status = this.Purge(FTDI.FT_PURGE.FT_PURGE_TX);
			CheckStatus(true);
		}

		/// <summary>
		/// Gets descriptions of the USB controllers connected to the system.
		/// </summary>
		/// <returns>Array with descriptions of the USB controllers.</returns>
		public static string[] GetDescriptions()
		{
			uint count = 0;
			string[] descriptions = null;

			// Null, not an empty array, is returned when no device is connected. The status of the
			// count query is not checked.
			FTDI myFtdiDevice = new FTDI();
			myFtdiDevice.GetNumberOfDevices(ref count);

			if (count > 0)
			{
				descriptions = new string[count];
				FTDI.FT_DEVICE_INFO_NODE[] nodes = new FT_DEVICE_INFO_NODE[count];
				myFtdiDevice.GetDeviceList(nodes);
				for (int i = 0; i < count; i++)
				{
					descriptions[i] = nodes[i].Description;
				}
			}
			return descriptions;
		}

		/// <summary>
		/// Gets serial numbers of the USB controllers connected to the system.
		/// </summary>
		/// <returns>Array of serial numbers.</returns>
		public static string[] GetSerialNumbers()
		{
			uint count = 0;
			string[] serialNumbers = null;

			FTDI myFtdiDevice = new FTDI();
			myFtdiDevice.GetNumberOfDevices(ref count);

			if (count > 0)
			{
				serialNumbers = new string[count];
				FTDI.FT_DEVICE_INFO_NODE[] nodes = new FT_DEVICE_INFO_NODE[count];
				myFtdiDevice.GetDeviceList(nodes);
				for (int i = 0; i < count; i++)
				{
					serialNumbers[i] = nodes[i].SerialNumber;
				}
			}
			return serialNumbers;
		}

		/// <summary>
		/// Initialises the object based on the properties stored in ports.
		/// </summary>
		public void Initialise()
		{
			// This reapplies the stored settings through the setters so the driver receives them.
			// It must run after Open because every setter talks to the driver. Defaults are 57600
			// baud, 8 data bits, two stop bits, no parity, no handshake and 1000 ms timeouts.
			BaudRate = this.baudRate;
			Handshake = this.handshake;
			ReadTimeout = this.readTimeout;
			WriteTimeout = this.writeTimeout;
			SetTransmission();
		}

		/// <summary>
		/// Opens the device by its serial number, or the first device if none is set.
		/// </summary>
		public void Open()
		{
			if (!string.IsNullOrEmpty(serialNumber))
			{
				status = OpenBySerialNumber(serialNumber);
			}
			else
			{
				// Without a serial number, the first device the driver lists is opened.
				status = OpenByIndex(0); // index is available for the first port
			}
			CheckStatus(true);
		}

		/// <summary>
		/// Reads the specified number of bytes from the port.
		/// </summary>
		/// <param name="count">Number of bytes to read.</param>
		/// <returns>Bytes read.</returns>
		public byte[] Read(int count)
		{
			byte[] buffer = new byte[count];
			uint n = 0;
			status = this.Read(buffer, (uint)count, ref n);
			CheckStatus(true);
			// A short read, for example after the read timeout, throws instead of returning a
			// partly filled buffer.
			if (n < count)
			{
				throw new IOException("Could not read the specified number of bytes.");
			}
			return buffer;
		}

		/// <summary>
		/// Reads from the port until the buffer is empty or an exception is thrown.
		/// </summary>
		/// <returns>Bytes read or null if buffer is empty.</returns>
		public byte[] Read()
		{
			uint n = 0;
			uint bytesRead = 0;
			status = this.GetRxBytesAvailable(ref n);
			CheckStatus(true);
			if (n > 0)
			{
				byte[] bytes = new byte[n];
				status = this.Read(bytes, n, ref bytesRead);
				CheckStatus(true);
				// The buffer is trimmed to the bytes actually read.
				if (bytesRead < n)
					System.Array.Resize(ref bytes, (int)bytesRead);
				return bytes;
			}
			return null;
		}

		/// <summary>
		/// Sets the data bits, stop bits, and parity properties.
		/// </summary>
		/// <param name="dataBits">The data bits to use.</param>
		/// <param name="stopBits">The stop bits to use.</param>
		/// <param name="parity">The parity to use.</param>
		public void SetTransmission(int dataBits, StopBits stopBits, Parity parity)
		{
			// Any value other than 7 maps to 8 data bits. Any stop bits other than One, including
			// OnePointFive, map to two.
			byte dataBitsCode = dataBits == 7 ? FTDI.FT_DATA_BITS.FT_BITS_7 : FTDI.FT_DATA_BITS.FT_BITS_8;
			byte stopBitsCode = stopBits == System.IO.Ports.StopBits.One ? FTDI.FT_STOP_BITS.FT_STOP_BITS_1 : FTDI.FT_STOP_BITS.FT_STOP_BITS_2;

			// The fields are updated before the driver call, so they hold the new values even if
			// it fails.
			this.dataBits = dataBits;
			this.stopBits = stopBits;
			this.parity = parity;
			byte parityCode;
			switch (parity)
			{
				case System.IO.Ports.Parity.Even:
					parityCode = FTDI.FT_PARITY.FT_PARITY_EVEN;
					break;
				case System.IO.Ports.Parity.Mark:
					parityCode = FTDI.FT_PARITY.FT_PARITY_MARK;
					break;
				case System.IO.Ports.Parity.None:
					parityCode = FTDI.FT_PARITY.FT_PARITY_NONE;
					break;
				case System.IO.Ports.Parity.Odd:
					parityCode = FTDI.FT_PARITY.FT_PARITY_ODD;
					break;
				case System.IO.Ports.Parity.Space:
					parityCode = FTDI.FT_PARITY.FT_PARITY_SPACE;
					break;
				default:
					parityCode = FTDI.FT_PARITY.FT_PARITY_NONE;
					break;
			}
			status = SetDataCharacteristics(dataBitsCode, stopBitsCode, parityCode);
			CheckStatus(true);
		}

		/// <summary>
		/// Sets the data bits, stop bits, and parity properties.
		/// </summary>
		public void SetTransmission()
		{
			SetTransmission(dataBits, stopBits, parity);
		}

		/// <summary>
		/// Writes the specified bytes to the port.
		/// </summary>
		/// <param name="buffer">Bytes to write.</param>
		public void Write(byte[] buffer)
		{
			uint n = 0;
			status = this.Write(buffer, buffer.Length, ref n);
			CheckStatus(true);
		}
		#endregion
		#region IPort Members

		bool IPort.IsOpen
		{
			// Forwards to the open state kept by the FTDI base class.
			get { return IsOpen; }
		}
		#endregion
	}
}
