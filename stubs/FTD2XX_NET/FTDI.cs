// STAND-IN: not FTDI's D2XX wrapper. A small replacement for the members of
// FTD2XX_NET.FTDI that Noise.DataAcquisition.Ftdi calls, written from those calls.
// No USB device is opened: one simulated EDAQ530C unit (SimulatedEdaq530) sits
// behind it, so that the program's own driver code runs unchanged.
using System;
using System.Threading;

namespace FTD2XX_NET
{
  /// <summary>
  /// Stand-in for the FTDI device class, talking to a simulated EDAQ530C.
  /// </summary>
  public class FTDI
  {
    #region Nested types

    public enum FT_STATUS
    {
      FT_OK,
      FT_INVALID_HANDLE,
      FT_DEVICE_NOT_FOUND,
      FT_DEVICE_NOT_OPENED,
      FT_IO_ERROR,
      FT_INVALID_PARAMETER
    }

    public class FT_DATA_BITS
    {
      public const byte FT_BITS_7 = 7;
      public const byte FT_BITS_8 = 8;
    }

    public class FT_STOP_BITS
    {
      public const byte FT_STOP_BITS_1 = 0;
      public const byte FT_STOP_BITS_2 = 2;
    }

    public class FT_PARITY
    {
      public const byte FT_PARITY_NONE = 0;
      public const byte FT_PARITY_ODD = 1;
      public const byte FT_PARITY_EVEN = 2;
      public const byte FT_PARITY_MARK = 3;
      public const byte FT_PARITY_SPACE = 4;
    }

    public class FT_FLOW_CONTROL
    {
      public const ushort FT_FLOW_NONE = 0x0000;
      public const ushort FT_FLOW_RTS_CTS = 0x0100;
      public const ushort FT_FLOW_XON_XOFF = 0x0400;
    }

    public class FT_PURGE
    {
      public const byte FT_PURGE_RX = 1;
      public const byte FT_PURGE_TX = 2;
    }

    public class FT_DEVICE_INFO_NODE
    {
      public string SerialNumber;
      public string Description;
    }

    #endregion

    #region Fields

    /// <summary>
    /// The one unit this stand-in knows.
    /// </summary>
    public const string UnitSerialNumber = "EDQ530C1";
    public const string UnitDescription = "EDAQ530C";

    private SimulatedEdaq530 unit;
    private uint readTimeout = 300;

    #endregion

    #region Public members

    public bool IsOpen
    {
      get { return unit != null; }
    }

    /// <summary>
    /// Gets the simulated unit behind the open port (null when closed).
    /// </summary>
    public SimulatedEdaq530 Unit
    {
      get { return unit; }
    }

    public FT_STATUS GetNumberOfDevices(ref uint devcount)
    {
      devcount = 1;
      return FT_STATUS.FT_OK;
    }

    public FT_STATUS GetDeviceList(FT_DEVICE_INFO_NODE[] devicelist)
    {
      if (devicelist == null || devicelist.Length < 1) return FT_STATUS.FT_INVALID_PARAMETER;
      devicelist[0] = new FT_DEVICE_INFO_NODE { SerialNumber = UnitSerialNumber, Description = UnitDescription };
      return FT_STATUS.FT_OK;
    }

    public FT_STATUS OpenByIndex(uint index)
    {
      if (index != 0) return FT_STATUS.FT_DEVICE_NOT_FOUND;
      unit = new SimulatedEdaq530();
      return FT_STATUS.FT_OK;
    }

    public FT_STATUS OpenBySerialNumber(string serialnumber)
    {
      return serialnumber == UnitSerialNumber ? OpenByIndex(0) : FT_STATUS.FT_DEVICE_NOT_FOUND;
    }

    public FT_STATUS Close()
    {
      if (unit == null) return FT_STATUS.FT_DEVICE_NOT_OPENED;
      unit = null;
      return FT_STATUS.FT_OK;
    }

    public FT_STATUS SetBaudRate(uint BaudRate)
    {
      return Status();
    }

    public FT_STATUS SetDataCharacteristics(byte DataBits, byte StopBits, byte Parity)
    {
      return Status();
    }

    public FT_STATUS SetFlowControl(ushort FlowControl, byte Xon, byte Xoff)
    {
      return Status();
    }

    public FT_STATUS SetTimeouts(uint ReadTimeout, uint WriteTimeout)
    {
      readTimeout = ReadTimeout;
      return Status();
    }

    public FT_STATUS Purge(uint purgemask)
    {
      if (unit != null && (purgemask & FT_PURGE.FT_PURGE_RX) != 0) unit.Purge();
      return Status();
    }

    public FT_STATUS GetRxBytesAvailable(ref uint RxQueue)
    {
      if (unit != null) RxQueue = (uint)unit.Available;
      return Status();
    }

    public FT_STATUS GetTxBytesWaiting(ref uint TxQueue)
    {
      TxQueue = 0;   // the simulated unit takes every byte at once
      return Status();
    }

    public FT_STATUS GetDescription(ref string Description)
    {
      Description = UnitDescription;
      return Status();
    }

    public FT_STATUS GetSerialNumber(ref string SerialNumber)
    {
      SerialNumber = UnitSerialNumber;
      return Status();
    }

    public FT_STATUS GetDeviceID(ref uint DeviceID)
    {
      DeviceID = 0x04036001;   // vendor and product id of the chip
      return Status();
    }

    /// <summary>
    /// Reads up to numBytesToRead bytes, waiting up to the read timeout for them.
    /// </summary>
    public FT_STATUS Read(byte[] dataBuffer, uint numBytesToRead, ref uint numBytesRead)
    {
      if (unit == null) return FT_STATUS.FT_DEVICE_NOT_OPENED;
      var deadline = DateTime.UtcNow.AddMilliseconds(readTimeout);

      while (unit.Available < numBytesToRead && DateTime.UtcNow < deadline)
        Thread.Sleep(1);

      numBytesRead = (uint)unit.Take(dataBuffer, (int)numBytesToRead);
      return FT_STATUS.FT_OK;
    }

    public FT_STATUS Write(byte[] dataBuffer, int numBytesToWrite, ref uint numBytesWritten)
    {
      if (unit == null) return FT_STATUS.FT_DEVICE_NOT_OPENED;
      for (int i = 0; i < numBytesToWrite; i++) unit.Receive(dataBuffer[i]);
      numBytesWritten = (uint)numBytesToWrite;
      return FT_STATUS.FT_OK;
    }

    #endregion

    private FT_STATUS Status()
    {
      return unit == null ? FT_STATUS.FT_DEVICE_NOT_OPENED : FT_STATUS.FT_OK;
    }
  }
}
