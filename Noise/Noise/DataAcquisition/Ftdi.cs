using System;
using System.IO;
using System.IO.Ports;
using FTD2XX_NET;

namespace Noise.DataAcquisition
{
  /// <summary>
  /// A managed wrapper for Ftdi communication, using the <c>FTD2XX_NET</c> driver library.
  /// </summary>
  public class Ftdi : FTDI, ISerialPort
  {
    protected string description;
    protected string serialNumber;
    /// <summary>
    /// Defaults, used only when Initialise pushes them to the device: 57600 baud, 1000 ms timeouts,
    /// 8 data bits and two stop bits. Handshake and parity start as their enum defaults, None.
    /// </summary>
    protected int baudRate = 57600;
    protected int readTimeout = 1000, writeTimeout = 1000;
    protected Handshake handshake;
    protected int dataBits = 8;
    protected Parity parity;
    protected StopBits stopBits = StopBits.Two;
    /// <summary>
    /// Holds the result of the last driver call. Every wrapper stores it here and then calls
    /// CheckStatus, so Status always reflects the most recent operation.
    /// </summary>
    protected FT_STATUS status;
    protected object syncRoot = new object();

    /// <summary>
    /// Constructor for an Ftdi device attached to an unspecified port.
    /// </summary>
    public Ftdi()
      : base()
    { }

    /// <summary>
    /// Constructor for an Ftdi device attached to a port specified by its serial number.
    /// </summary>
    /// <param name="serialNumber">The serial number of the device.</param>
    public Ftdi(string serialNumber)
      : base()
    { this.serialNumber = serialNumber; }

    /// <summary>
    /// Gets and sets the baud rate.
    /// </summary>
    public int BaudRate
    {
      get { return baudRate; }
      set
      {
        // The field is assigned before the driver call, so it keeps the new value even if the call
        // fails and throws.
        baudRate = value;
        status = this.SetBaudRate((uint)baudRate);
        CheckStatus(true);
      }
    }

    /// <summary>
    /// Gets the number of bytes in the received data buffer.
    /// </summary>
    public int BytesToRead
    {
      get
      {
        uint bytes = 0;
        status = GetRxBytesAvailable(ref bytes);
        CheckStatus(true);
        return (int)bytes;
      }
    }

    /// <summary>
    /// Gets the number of bytes in the transmit buffer.
    /// </summary>
    public int BytesToWrite
    {
      get
      {
        uint bytes = 0;
        status = GetTxBytesWaiting(ref bytes);
        CheckStatus(true);
        return (int)bytes;
      }
    }

    /// <summary>
    /// Gets and sets the number of data bits.
    /// </summary>
    public int DataBits
    {
      get { return dataBits; }
      // Any value other than 7 reaches the device as 8 bits, but this property still returns the
      // value that was assigned.
      set { dataBits = value; SetTransmission(); }
    }

    /// <summary>
    /// Gets the device description.
    /// </summary>
    public string Description
    {
      get
      {
        // When the port is closed, the cached description is cleared and null is returned.
        if (IsOpen)
        {
          status = GetDescription(ref description);
          CheckStatus(true);
        }
        else
          description = null;

        return description;
      }
    }

    /// <summary>
    /// Gets and sets the handshake protocol for this connection.
    /// </summary>
    public Handshake Handshake
    {
      get { return handshake; }
      set
      {
        handshake = value;
        ushort flowctrl;
        switch (handshake)
        {
        case Handshake.None: flowctrl = FT_FLOW_CONTROL.FT_FLOW_NONE; break;
        case Handshake.RequestToSend: flowctrl = FT_FLOW_CONTROL.FT_FLOW_RTS_CTS; break;
        case Handshake.RequestToSendXOnXOff:
          throw new InvalidOperationException("RequestToSendXOnXOff mode is not supported in this class.");
        case Handshake.XOnXOff: flowctrl = FT_FLOW_CONTROL.FT_FLOW_XON_XOFF; break;
        default: flowctrl = FT_FLOW_CONTROL.FT_FLOW_NONE; break;
        }
        // XON and XOFF are passed in every mode because the driver call takes them together with
        // the flow-control mode.
        status = SetFlowControl(flowctrl, 0x11, 0x13); // XON (DC1) and XOFF (DC3), used in XOnXOff mode only
        CheckStatus(true);
      }
    }

    /// <summary>
    /// Gets the Ftdi device identifier.
    /// </summary>
    /// <remarks>
    /// The identifier is in the form:
    /// <item>
    /// <term> 0x(8) Location ID </term>
    /// <term> 0x(4) Serial Number </term>
    /// <term> 0x(4) Device ID </term>
    /// </item>
    /// For an FT232H, an example ID is:
    /// <item>
    /// the Product ID is 0x6010,<br />
    /// the Vendor ID is 0x0403 (for FTDI),<br />
    /// the Serial Number is FTYE000Q,<br />
    /// the Description is EDAQ4,<br />
    /// the Location ID of the USB connector could be, for instance, 0x3006000
    /// (for port 'USB3' on the PC),<br />
    /// the returned Device ID is 0x4036010.
    /// </item>
    /// </remarks>
    public int ID
    {
      // The device ID packs the Vendor ID into the high word and the Product ID into the low word.
      // For example, 0x0403 << 16 | 0x6010 gives 0x04036010.
      get
      {
        if (IsOpen)
        {
          uint id = 0;
          status = GetDeviceID(ref id);
          CheckStatus(true);
          return (int)id;
        }
        else
          return -1;
      }
    }

    /// <summary>
    /// Gets and sets the type of parity checking protocol.
    /// </summary>
    public Parity Parity
    {
      get { return parity; }
      set { parity = value; SetTransmission(); }
    }

    /// <summary>
    /// Gets and sets the time-out for a read operation. The property is not functional
    /// if the port's internal <c>Read</c> method is used. Then the <c>readTimeout</c>
    /// argument of that method determines the timeout.
    /// </summary>
    public int ReadTimeout
    {
      get { return readTimeout; }
      set
      {
        readTimeout = value;
        // SetTimeouts takes both timeouts, so changing one also resends the current value of the
        // other. A negative value wraps when cast to uint; for example, -1 becomes 4294967295.
        status = SetTimeouts((uint)readTimeout, (uint)writeTimeout);
        CheckStatus(true);
      }
    }

    /// <summary>
    /// Gets and sets the serial number.
    /// </summary>
    public string SerialNumber
    {
      get
      {
        // While open, the device's serial number overwrites the stored one.
        if (IsOpen)
        {
          status = GetSerialNumber(ref serialNumber);
          CheckStatus(true);
        }
        else
          return null; // the serial number set for Open is kept

        return serialNumber;
      }
      set { serialNumber = value; }
    }

    /// <summary>
    /// Gets the base's property status.
    /// </summary>
    public new FT_STATUS Status
    {
      get { return status; }
    }

    /// <summary>
    /// Gets and sets the number of stop bits.
    /// </summary>
    public StopBits StopBits
    {
      get { return stopBits; }
      set { stopBits = value; SetTransmission(); }
    }

    /// <summary>
    /// Provided for callers to lock on. No member of this class takes the lock itself.
    /// </summary>
    public object SyncRoot
    {
      get { return syncRoot; }
    }

    /// <summary>
    /// Gets and sets the time-out for a write operation.
    /// </summary>
    public int WriteTimeout
    {
      get { return writeTimeout; }
      set
      {
        writeTimeout = value;
        status = SetTimeouts((uint)readTimeout, (uint)writeTimeout);
        CheckStatus(true);
      }
    }

    /// <summary>
    /// Checks the property status.
    /// </summary>
    /// <param name="throwException">if set to <c>true</c> throw an exception if the check fails.</param>
    /// <returns><c>true</c>, if the property status is OK, <c>false</c> otherwise.</returns>
    public bool CheckStatus(bool throwException)
    {
      bool ok = status == FT_STATUS.FT_OK;
      // Underscores are replaced with hyphens in the message, so FT_DEVICE_NOT_FOUND becomes
      // "FT-DEVICE-NOT-FOUND".
      string message = status.ToString().Replace('_', '-');
      if (!ok)
        if (throwException)
        {
          Exception e = new IOException("Ftdi error: " + message);
          throw e;
        }
      return ok;
    }

    /// <summary>
    /// Explicit implementation, so interface callers get a close whose status is checked. A direct
    /// call reaches the unchecked base method.
    /// </summary>
    void IPort.Close()
    {
      status = Close();
      CheckStatus(true);
    }

    /// <summary>
    /// Discards the information in the input buffer, and aborts any read operation in progress.
    /// </summary>
    public void DiscardInBuffer()
    {
      status = Purge(FT_PURGE.FT_PURGE_RX);
      CheckStatus(true);
    }

    /// <summary>
    /// Discards the information in the output buffer, and aborts any write operation in progress.
    /// </summary>
    public void DiscardOutBuffer()
    {
      status = Purge(FT_PURGE.FT_PURGE_TX);
      CheckStatus(true);
    }

    /// <summary>
    /// Gets the descriptions of the attached Ftdi devices.
    /// </summary>
    /// <returns>The array of the descriptions; if no devices are found, <c>null</c> is returned.</returns>
    public static string[] GetDescriptions()
    {
      uint numberDevices = 0;
      string[] descriptions = null;
      // Determine the number of FTDI-USB devices attached
      FTDI ftdiDeviceCount = new FTDI();
      // The status of this call is ignored. Zero devices yields null, not an empty array.
      ftdiDeviceCount.GetNumberOfDevices(ref numberDevices);
      // If any, store their descriptions in an array
      if (numberDevices > 0)
      {
        descriptions = new string[numberDevices];
        FT_DEVICE_INFO_NODE[] deviceInfos = new FT_DEVICE_INFO_NODE[numberDevices];
        // The array is sized from the count read just before, so it has one entry per device found
        // at that moment.
        ftdiDeviceCount.GetDeviceList(deviceInfos);
        for (int i = 0; i < numberDevices; i++)
        {
          descriptions[i] = deviceInfos[i].Description;
        }
      }
      return descriptions;
    }

    /// <summary>
    /// Gets the serial numbers of the attached Ftdi devices.
    /// </summary>
    /// <returns>The array of the serial numbers; if no devices are found, <c>null</c> is returned.</returns>
    public static string[] GetSerialNumbers()
    {
      uint numberDevices = 0;
      string[] serials = null;
      // Determine the number of FTDI-USB devices attached
      FTDI ftdiDeviceCount = new FTDI();
      ftdiDeviceCount.GetNumberOfDevices(ref numberDevices);
      // If any, store their serial numbers in an array
      if (numberDevices > 0)
      {
        serials = new string[numberDevices];
        FT_DEVICE_INFO_NODE[] deviceInfos = new FT_DEVICE_INFO_NODE[numberDevices];
        ftdiDeviceCount.GetDeviceList(deviceInfos);
        for (int i = 0; i < numberDevices; i++)
        {
          serials[i] = deviceInfos[i].SerialNumber;
        }
      }
      return serials;
    }

    /// <summary>
    /// Pushes every cached setting to the device by reassigning each property to its own value.
    /// Each setter calls the driver and throws on failure, so the port must already be open.
    /// </summary>
    public void Initialise()
    {
      this.BaudRate = baudRate;
      this.Handshake = handshake;
      this.ReadTimeout = readTimeout;
      this.WriteTimeout = writeTimeout;
      this.SetTransmission();
    }

    public void Open()
    {
      // With a null or empty serial number, the first enumerated device (index 0) is opened.
      if (!String.IsNullOrEmpty(this.serialNumber))
        status = this.OpenBySerialNumber(this.serialNumber); 
      else
        status = this.OpenByIndex(0);
      CheckStatus(true);
    }

    /// <summary>
    /// Reads the specified number of bytes from the device. To function properly
    /// the timeout setting <c>Timeouts.ReadTimeout</c> has to be adjusted.
    /// </summary>
    /// <param name="count">The number of bytes to read.</param>
    public byte[] Read(int count)
    {
      byte[] received = new byte[count];
      uint numberBytes = 0;
      status = Read(received, (uint)count, ref numberBytes);
      CheckStatus(true);
      // A short read, such as one cut off by the read timeout, is reported as an IOException
      // instead of returning a partly filled array.
      if (numberBytes < count)
        throw new IOException("Could not read the specified number of bytes.");

      return received;
    }

    /// <summary>
    /// Reads all available bytes from the device.
    /// </summary>
    /// <returns>The array of received bytes.</returns>
    public byte[] Read()
    {
      byte[] received;
      uint numberAvailable = 0, numberBytes = 0;
      status = GetRxBytesAvailable(ref numberAvailable);
      CheckStatus(true);
      if (numberAvailable > 0)
      {
        received = new byte[numberAvailable];
        status = Read(received, numberAvailable, ref numberBytes);
        CheckStatus(true);
        // The array is trimmed to the bytes actually read. Nothing pending yields null, not an
        // empty array.
        if (numberBytes < numberAvailable)
          Array.Resize(ref received, (int)numberBytes);
        return received;
      }
      return null;
    }

    /// <summary>
    /// Sets the transmission parameters of the device.
    /// </summary>
    /// <param name="dataBits">The number of data bits.</param>
    /// <param name="stopBits">The number of stop bits.</param>
    /// <param name="parity">The parity.</param>
    public void SetTransmission(int dataBits, StopBits stopBits, Parity parity)
    {
      // Only 7 is mapped explicitly; every other value, including 5 or 6, is sent as 8.
      byte data = (dataBits == 7 ? FT_DATA_BITS.FT_BITS_7 : FT_DATA_BITS.FT_BITS_8); // 8 is the default value for the interface
      // Only StopBits.One selects one stop bit; None and OnePointFive fall through to two.
      byte stop = (stopBits == StopBits.One ? FT_STOP_BITS.FT_STOP_BITS_1 : FT_STOP_BITS.FT_STOP_BITS_2); // 0 and 2, respectively
      byte pari;
      // The fields store the requested values even where the device receives a substituted
      // setting.
      this.dataBits = dataBits;
      this.stopBits = stopBits;
      this.parity = parity;
      switch (parity)
      {
      case Parity.Even: pari = FT_PARITY.FT_PARITY_EVEN; break;
      case Parity.Mark: pari = FT_PARITY.FT_PARITY_MARK; break;
      case Parity.None: pari = FT_PARITY.FT_PARITY_NONE; break;
      case Parity.Odd: pari = FT_PARITY.FT_PARITY_ODD; break;
      case Parity.Space: pari = FT_PARITY.FT_PARITY_SPACE; break;
      default: pari = FT_PARITY.FT_PARITY_NONE; break;
      }
      status = SetDataCharacteristics(data, stop, pari);
      CheckStatus(true);
    }

    /// <summary>
    /// Sets the transmission parameters of the device, using the properties values.
    /// </summary>
    public void SetTransmission()
    {
      SetTransmission(dataBits, stopBits, parity);
    }

    /// <summary>
    /// Writes a specified number of bytes to the device.
    /// </summary>
    /// <param name="buffer">An array of bytes containing the information to be sent.</param>
    public void Write(byte[] buffer)
    {
      uint numberBytes = 0;
      // The full buffer length is requested; a null buffer throws before the driver is called.
      status = Write(buffer, buffer.Length, ref numberBytes);
      CheckStatus(true);
    }

    /// <summary>
    /// Explicit implementation that forwards the base IsOpen to the interface.
    /// </summary>
    bool IPort.IsOpen { get { return IsOpen; } }
  }
}
