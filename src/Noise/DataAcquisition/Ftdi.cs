using System;
using System.IO;
using System.IO.Ports;
using System.Runtime.InteropServices;
using FTD2XX_NET;

namespace Noise.DataAcquisition
{
  /// <summary>
  /// Serial port class for FTDI chips.
  /// </summary>
  // ReSharper disable once InconsistentNaming
  public class Ftdi : FTDI, ISerialPort, IPort
  { 
    #region Fields

    /// <summary>
    /// These defaults only live in the fields until Initialise pushes them to an opened device. The
    /// handshake and parity fields start at their enum zero values.
    /// </summary>
    protected int baudRate = 57600;
    protected int dataBits = 8;
    protected int readTimeout = 1000;
    protected int writeTimeout = 1000;

    protected string description;
    protected string serialNumber;
    protected Handshake handshake;
    protected Parity parity;
    protected FT_STATUS status;
    protected StopBits stopBits = StopBits.Two;

    /// <summary>
    /// This class never locks this object itself; callers must lock it around sequences of calls
    /// that need to be atomic.
    /// </summary>
    protected object syncRoot = new object();

    #endregion

    #region Constructors
    
    public Ftdi()
    {
    }

    public Ftdi(string serialNumber)
    {
      this.serialNumber = serialNumber;
    }

    #endregion
    
    #region Public members

    /// <summary>
    /// Gets or sets baud rate else CheckStatus throws exception.
    /// </summary>
    public int BaudRate
    {
      get
      {
        return baudRate;
      }
      set
      {
        // The field is updated before the device call, so it holds the new rate even when
        // CheckStatus throws.
        baudRate = value;
        status = SetBaudRate((uint)baudRate);
        CheckStatus(true);
      }
    }

    /// <summary>
    /// Gets number of bytes in input buffer.
    /// </summary>
    public int BytesToRead
    {
      get
      {
        uint bytes = 0;
        // The driver count is a uint and is cast to int for the interface.
        status = GetRxBytesAvailable(ref bytes);
        CheckStatus(true);
        return (int)bytes;
      }
    }

    /// <summary>
    /// Gets number of bytes in output buffer.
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
    /// Gets or sets data bits else CheckStatus throws exception.
    /// </summary>
    public int DataBits
    {
      get { return dataBits; }
      set
      {
        dataBits = value;
        SetTransmission();
      }
    }

    /// <summary>
    /// Gets description string else NULL if port is not open.
    /// </summary>
    public string Description
    {
      get
      {
        if (IsOpen)
        {
          // The description is read into the field by ref, so the field caches the last value
          // read. It is reset to null whenever the port is closed.
          status = GetDescription(ref description);
          CheckStatus(true);
        }
        else description = null;
        return description;
      }
    }

    /// <summary>
    /// Gets or sets handshake else CheckStatus throws exception.
    /// </summary>
    public Handshake Handshake
    {
      get
      {
        return handshake;
      }
      set
      {
        // The field takes the new value before the conversion, so it keeps even an unsupported
        // mode when the throw below fires.
        handshake = value;

        // Convert the handshake to FT flow control constants
        ushort mode;
        switch (handshake)
        {
          case Handshake.None:
            mode = FT_FLOW_CONTROL.FT_FLOW_NONE;
            break;
          case Handshake.RequestToSend:
            mode = FT_FLOW_CONTROL.FT_FLOW_RTS_CTS;
            break;
          case Handshake.RequestToSendXOnXOff:
            throw new InvalidOperationException(
              "RequestToSendXOnXOff mode is not supported in this class.");
          case Handshake.XOnXOff:
            mode = FT_FLOW_CONTROL.FT_FLOW_XON_XOFF;
            break;
          // Any undefined Handshake value falls back to no flow control.
          default:
            mode = FT_FLOW_CONTROL.FT_FLOW_NONE;
            break;
        }

        status = SetFlowControl(mode, 0x11, 0x13);   // XON (DC1), XOFF (DC3)
        CheckStatus(true);
      }
    }

    /// <summary>
    /// Gets device ID else -1 if port is not open.
    /// </summary>
    public int ID
    {
      get
      {
        if (IsOpen)
        {
          uint id = 0;
          status = GetDeviceID(ref id);
          CheckStatus(true);
          return (int)id;
        }
        else return -1;
      }
    }

    /// <summary>
    /// Gets or sets parity bits else CheckStatus throws exception.
    /// </summary>
    public Parity Parity
    {
      get { return parity; }
      set
      {
        parity = value;
        SetTransmission();
      }
    }

    /// <summary>
    /// Gets or sets port read timeout else CheckStatus throws exception.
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
        // Both timeouts are always sent together, so changing one re-sends the stored value of the
        // other.
        status = SetTimeouts((uint)readTimeout, (uint)writeTimeout);
        CheckStatus(true);
      }
    }

    /// <summary>
    /// Gets or sets device serial number else NULL if port is not open, just 
    /// stores number if not.
    /// </summary>
    public string SerialNumber
    {
      get
      {
        // When the port is open, the device's serial number overwrites the stored one. When it is
        // closed, null is returned even though Open still uses the stored number.
        if (IsOpen)
        {
          status = GetSerialNumber(ref serialNumber);
          CheckStatus(true);
        }
        else return null;
        return serialNumber;
      }
      set { serialNumber = value; }
    }

    /// <summary>
    /// Gets recent FT_STATUS returned as enum.
    /// </summary>
    public FT_STATUS Status
    {
      get { return status; }
    }

    /// <summary>
    /// Gets or sets stop bits else CheckStatus throws exception.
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
    /// Gets an object to be used as syncRoot.
    /// </summary>
    public object SyncRoot
    {
      get { return syncRoot; }
    }

    /// <summary>
    /// Gets or sets port write timeout else CheckStatus throws exception.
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
        status = SetTimeouts((uint)readTimeout, (uint)writeTimeout);
        CheckStatus(true);
      }
    }

    /// <summary>
    /// Checks FTDI device status and throws IOException with text description 
    /// if error occurred.
    /// </summary>
    /// <param name="throwException">True to throw exception, false 
    /// just return.</param>
    /// <returns>True if status equal to OK, false any other status.</returns>
    public bool CheckStatus(bool throwException)
    {
      // This checks whatever status the most recent driver call left in the field, not a fresh
      // query.
      bool ok = status == FT_STATUS.FT_OK;
      // For example, FT_IO_ERROR becomes "FT-IO-ERROR" in the exception text.
      string message = status.ToString().Replace('_', '-'); // underscores to dashes
 
      if (!ok)
        if (throwException)
        {
          throw new IOException("Ftdi error: " + message);
        }
 
      return ok;
    }

    /// <summary>
    /// Closes port.
    /// </summary>
    void IPort.Close()
    {
      // This is explicit so callers see the base Close; the interface version turns a failing
      // status into an exception.
      status = Close();
      CheckStatus(true);
    }

    /// <summary>
    /// Discard all bytes in the input buffer.
    /// </summary>
    public void DiscardInBuffer()
    {
      status = Purge(FT_PURGE.FT_PURGE_RX);
      CheckStatus(true);
    }

    /// <summary>
    /// Discards all bytes in the output buffer.
    /// </summary>
    public void DiscardOutBuffer()
    {
      status = Purge(FT_PURGE.FT_PURGE_TX);
      CheckStatus(true);
    }

    #region Static members

    /// <summary>
    /// Gets descriptions of all devices, null if none available.
    /// </summary>
    /// <returns>Array of strings (devices).</returns>
    public static string[] GetDescriptions()
    {
      uint devices = 0;
      string[] desc = null;

      FT_DEVICE_INFO_NODE[] devList;
      // This instance is used only to enumerate devices and is never opened. The status of the
      // enumeration calls is not checked.
      FTDI tempDev = new FTDI();

      tempDev.GetNumberOfDevices(ref devices);
      // No devices yields null rather than an empty array.
      if (devices > 0)
      {
        desc = new string[devices];
        devList = new FT_DEVICE_INFO_NODE[devices];
        tempDev.GetDeviceList(devList);

        for (int i = 0; i < devices; i++)
          desc[i] = devList[i].Description;
      }

      return desc;
    }

    /// <summary>
    /// Gets serial numbers of all devices, null if none available.
    /// </summary>
    /// <returns>Array of strings (serials).</returns>
    public static string[] GetSerialNumbers()
    {
      uint devices = 0;
      string[] serns = null;

      FT_DEVICE_INFO_NODE[] devList;
      FTDI tempDev = new FTDI();

      tempDev.GetNumberOfDevices(ref devices);
      if (devices > 0)
      {
        serns = new string[devices];
        devList = new FT_DEVICE_INFO_NODE[devices];
        tempDev.GetDeviceList(devList);

        for (int i = 0; i < devices; i++)
          serns[i] = devList[i].SerialNumber;
      }

      return serns;
    }
    #endregion

    /// <summary>
    /// Initialises serial port.
    /// </summary>
    public void Initialise()
    {
      // Each stored value is assigned back to its own property so that the setter sends it to the
      // device. The port must already be open. Data characteristics are sent last.
      BaudRate = baudRate;
      Handshake = handshake;
      ReadTimeout = readTimeout;
      WriteTimeout = writeTimeout;
      SetTransmission();
    }

    /// <summary>
    /// Opens port or throws exception on error.
    /// </summary>
    public void Open()
    {
      // First access device by serial number
      if (!string.IsNullOrEmpty(serialNumber))
        status = OpenBySerialNumber(serialNumber);
      else
        status = OpenByIndex(0); // Or default open first device
      
      CheckStatus(true);
    }

    /// <summary>
    /// Reads specified number of bytes.
    /// </summary>
    /// <param name="count">Number of bytes to read.</param>
    /// <returns>Array of bytes, rises exception on timeout not enough bytes.
    /// </returns>
    public byte[] Read(int count)
    {
      byte[] bytes = new byte[count];
      uint bytesRead = 0;

      // This calls the base driver overload, not this method. A timeout can return fewer bytes
      // with an OK status, so the count is checked separately below.
      status = Read(bytes, (uint)count, ref bytesRead);
      CheckStatus(true);

      if (bytesRead < count)
        throw new IOException("Could not read the specified number of bytes.");

      return bytes;
    }

    /// <summary>
    /// Reads the bytes in the IN buffer.
    /// </summary>
    /// <returns>The bytes read, null if the buffer is empty.</returns>
    public byte[] Read()
    {
      byte[] bytes;
      uint bytesAvailable = 0;
      uint bytesReturned = 0;

      status = GetRxBytesAvailable(ref bytesAvailable);
      CheckStatus(true);

      if (bytesAvailable > 0)
      {
        // The buffer is sized from the count at query time and trimmed if the driver returns fewer
        // bytes. An empty input buffer gives null, not an empty array.
        bytes = new byte[bytesAvailable];
        status = Read(bytes, bytesAvailable, ref bytesReturned);
        CheckStatus(true);

        if (bytesReturned < bytesAvailable)
          Array.Resize(ref bytes, (int)bytesReturned);
        return bytes;
      }
      else return null;
    }

    /// <summary>
    /// Set communication transmission parameters.
    /// </summary>
    /// <param name="dataBits">Data bits, FTDI supports 7 or 8.</param>
    /// <param name="stopBits">Stop bits, standard.</param>
    /// <param name="parity">Parity, standard.</param>
    public void SetTransmission(int dataBits, StopBits stopBits, Parity parity)
    {
      byte data;
      byte stop;
      byte par;

      // Any value other than 7 (for example 5 or 9) is sent as 8 data bits. Any StopBits other
      // than One is sent as two stop bits.
      data = dataBits == 7 ? FTDI.FT_DATA_BITS.FT_BITS_7 : FTDI.FT_DATA_BITS.FT_BITS_8;
      stop = stopBits == StopBits.One ? FTDI.FT_STOP_BITS.FT_STOP_BITS_1 : FTDI.FT_STOP_BITS.FT_STOP_BITS_2;

      // Store internally
      this.dataBits = dataBits;
      this.stopBits = stopBits;
      this.parity = parity;

      // Convert parity to FT constants
      switch (parity)
      {
        case Parity.Even:
          par = FTDI.FT_PARITY.FT_PARITY_EVEN;
          break;
        case Parity.Mark:
          par = FTDI.FT_PARITY.FT_PARITY_MARK;
          break;
        case Parity.None:
          par = FTDI.FT_PARITY.FT_PARITY_NONE;
          break;
        case Parity.Odd:
          par = FTDI.FT_PARITY.FT_PARITY_ODD;
          break;
        case Parity.Space:
          par = FTDI.FT_PARITY.FT_PARITY_SPACE;
          break;
        default:
          par = FTDI.FT_PARITY.FT_PARITY_NONE;
          break;
      }
      // setup communication
      status = SetDataCharacteristics(data, stop, par);
      CheckStatus(true);
    }

    /// <summary>
    /// Set transmission data with current values.
    /// </summary>
    public void SetTransmission()
    {
      SetTransmission(dataBits, stopBits, parity);
    }

    /// <summary>
    /// Writes specified array of bytes to the port.
    /// </summary>
    /// <param name="buffer">Bytes to be send.</param>
    public void Write(Byte[] buffer)
    {
      uint bytesWritten = 0;

      // The length is taken from buffer, so a null buffer throws here before any driver call.
      status = Write(buffer, buffer.Length, ref bytesWritten);
      CheckStatus(true);
    }
    #endregion

    #region IPort Members

    /// <summary>
    /// This exposes the base FTDI open state through the interface.
    /// </summary>
    bool IPort.IsOpen
    {
      get { return IsOpen; }
    }

    #endregion
  }
}
