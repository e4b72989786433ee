using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Threading;
using FTD2XX_NET;

namespace Noise.DataAcquisition
{
  /// <summary>
  /// Base driver for the EDAQ530 DAQ system.
  /// </summary>
  public class Edaq530 : ISerialDataCollector
  {
    #region Constants

    public const string CommandToken = "@";
    public const string DeviceInfoCommand = CommandToken + "I";
    public const string MeasureCommand = CommandToken + "M";
    public const string MeasureSeriesCommand = CommandToken + "s";
    public const string SamplingFrequencyCommand = CommandToken + "f";
    public const string StartSamplingCommand = CommandToken + "S";
    public const string QueryTimingCommand = CommandToken + "Q";
    public const double MinSamplingFrequency = 11;
    public const int BaudRate = 230400;
    public const int AdcBits = 12;
    public const Handshake Handshake = System.IO.Ports.Handshake.None;

    #endregion

    #region Fields

    protected int counter;
    protected int decimation = 1;
    protected double resolution;
    protected double quantum;
    protected Averages averages;
    protected ChannelList channels;
    protected Double? samplingFrequency = null;
    /// <summary>
    /// Manual-reset gate: each exchange with the unit waits for it, resets it and sets it again
    /// when done, so one exchange runs at a time. While sampling it stays reset until the worker
    /// completes.
    /// </summary>
    protected EventWaitHandle ready = new ManualResetEvent(true);
    protected EventWaitHandle samplingStarted = new ManualResetEvent(false);
    protected EventWaitHandle samplingStopped = new ManualResetEvent(true);
    protected Edaq530Type type = Edaq530Type.A;
    protected ISerialPort port;
    protected BackgroundWorker worker;
    protected string infoString;

    #endregion

    #region Contructors

    public Edaq530(ISerialPort port)
    {
      this.port = port;

      // A closed or null port is kept without querying it; type then stays A and quantum stays 0
      // until GetDeviceInfo runs.
      if (port != null && port.IsOpen)
      {
        GetDeviceInfo();
        GetSamplingParameters();
      }
    }

    #endregion

    #region Private class members

    static protected List<string> channelNames = new List<string>(new string[] { "A", "B", "C" });

    #endregion

    #region Public members

    /// <summary>
    /// Channels defined for the device.
    /// </summary>
    public static List<string> ChannelNames
    {
      get { return channelNames; }
    }

    /// <summary>
    /// Gets the number of sample averages taken before each calculation.
    /// </summary>
    public Averages Averages
    {
      get
      {
        CheckContinuousMode();
        CheckIfReady();
        ready.Reset();

        // A failed query yields null instead of an exception.
        try { GetSamplingParameters(); }
        catch { averages = null; }

        ready.Set();
        return averages;
      }
    }

    /// <summary>
    /// Gets or sets the data collection channels.
    /// </summary>
    public ChannelList Channels
    {
      get { return channels; }
      set { channels = value; }
    }

    /// <summary>
    /// Gets the information string about the unit.
    /// </summary>
    public string InfoString
    {
      get { return infoString; }
    }

    /// <summary>
    /// Gets the name of the unit.
    /// </summary>
    public string Name
    {
      get { return "Edaq530"; }
    }
    
    /// <summary>
    /// Gets the serial port connected with the unit.
    /// </summary>
    public ISerialPort Port
    {
      get { return port; }
    }

    /// <summary>
    /// Gets the sampling frequency in Hz.
    /// </summary>
    public Double? SamplingFrequency
    {
      get
      {
        CheckContinuousMode();
        CheckIfReady();
        ready.Reset();

        try { GetSamplingParameters(); }
        catch { samplingFrequency = null; }

        ready.Set();
        // Divided by decimation, so below 11 Hz this is the rate the readings are kept at, not the
        // unit's rate. Null stays null.
        return samplingFrequency / decimation;
      }
    }

    /// <summary>
    /// Gives access to the EventWaitHandle used to signal start of sampling.
    /// </summary>
    public EventWaitHandle SamplingStarted
    {
      get { return samplingStarted; }
    }

    /// <summary>
    /// Gives access to the EventWaitHandle used to signal stopping of sampling.
    /// </summary>
    public EventWaitHandle SamplingStopped
    {
      get { return samplingStopped; }
    }

    /// <summary>
    /// Defines the type of the Edaq530 instance.
    /// </summary>
    public Edaq530Type Type
    {
      get { return type; }
    }
    
    /// <summary>
    /// Stops the unit from sampling.
    /// </summary>
    public void Escape()
    {
      Port.Write(new byte[] { 0x1B });
      // The wait gives the unit time to stop after the ESC byte before anything else is sent or
      // discarded.
      Thread.Sleep(600);
    }

    /// <summary>
    /// Measures a number of (averaged) samples from each of the three channels.
    /// </summary>
    /// <param name="averages">Number of samples to be averaged for each channel.</param>
    /// <returns>One value for each channel.</returns>
    public double[] Measure(byte averages)
    {
      CheckContinuousMode();
      CheckIfReady();
      ready.Reset();

      // An averages value of 0 is sent as 1. The byte sent is also the divisor in the conversion.
      var meCmd = ConvertToBytes(MeasureCommand, new byte[] { averages > 0 ? averages : (byte)1 });
      double[] voltages;

      try
      {
        Send(meCmd);

        // One reading is six bytes: two for each of the three channels.
        var rdBytes = Port.Read(6);
        voltages = ConvertToVoltages(rdBytes, meCmd[meCmd.Length - 1]);
      }
      finally
      {
        ready.Set();
      }

      return voltages;
    }

    /// <summary>
    /// Easy way to get the unit back in read mode.
    /// Sends a ESC character to the unit, purges both 
    /// output and input buffers and sets the ready 
    /// event.
    /// </summary>
    public void Reset()
    {
      if (Port != null && Port.IsOpen)
      {
        ready.Reset();

        Escape();
        Port.DiscardOutBuffer();
        Port.DiscardInBuffer();

        ready.Set();
      }
      else ready.Reset();
    }

    /// <summary>
    /// Send a command and parameters to the unit via the serial port.
    /// </summary>
    /// <param name="command">The command to be executed.</param>
    /// <param name="parameters">The command parameters.</param>
    public void Send(string command, byte[] parameters)
    {
      CheckContinuousMode();
      CheckIfReady();
      ready.Reset();

      var cmdBytes = ConvertToBytes(command, parameters);

      try { Send(cmdBytes); }
      finally { ready.Set(); }
    }

    /// <summary>
    /// Send a command to the unit via the serial port.
    /// </summary>
    /// <param name="command">The command to be executed.</param>
    public void Send(string command)
    {
      CheckContinuousMode();
      CheckIfReady();
      ready.Reset();

      var cmdBytes = ConvertToBytes(command, null);

      try { Send(cmdBytes); }
      finally { ready.Set(); }
    }
    
    /// <summary>
    /// Sets the required sampling frequency and the number of scans to average.
    /// As a side effect that SamplingFrequency property is set accordingly.
    /// Minimum settable frequency is 11Hz, any frequency below that will cause 
    /// a decimation factor to be calculated.
    /// </summary>
    public void SetSamplingFrequency(double samplingFrequency, Averages averages)
    {
      CheckContinuousMode();
      CheckIfReady();
      ready.Reset();

      UInt16 rate;
      byte[] parms = new byte[3];

      if (samplingFrequency < MinSamplingFrequency)
      {
        // Below 11 Hz the unit runs at a multiple of the wanted rate and readings are thinned. For
        // 5 Hz: decimation = ceil(11 / 5) = 3, the unit runs at 15 Hz and rate = 3 * 15 = 45.
        decimation = (int)Math.Ceiling(MinSamplingFrequency / samplingFrequency);

        if (decimation < 1) decimation = 1;
      }
      else decimation = 1;

      rate = (UInt16)(3 * samplingFrequency * decimation);

      parms[0] = averages.Code;

      int mod;
      // Rate goes out high byte first, then low byte.
      parms[1] = (byte)Math.DivRem(rate, 256, out mod);
      parms[2] = (byte)mod;

      var rqCmd = ConvertToBytes(SamplingFrequencyCommand, parms);

      try
      {
        Send(rqCmd);
        // The unit is queried back, so samplingFrequency and averages hold what it reports, not
        // what was asked.
        GetSamplingParameters();
      }
      catch (Exception ex)
      {
        // Null on failure makes StartSampling refuse until a setting succeeds.
        this.samplingFrequency = null;
        throw ex;
      }
      finally
      {
        ready.Set();
      }
    }
    
    /// <summary>
    /// Configures the sensor interfacing of the ports.
    /// If the unit is not of type C nothing will happen.
    /// </summary>
    public void SetSensorInterfacing(SensorInterfacing[] interfacing)
    {
      // Only the type with Id 2 is configured; any other returns at once. interfacing needs at
      // least three entries.
      if (type.Id != 2) return;
      else CheckContinuousMode();

      CheckIfReady();
      ready.Reset();

      try
      {
        // we will set the selector and pod modeparameters at once
        var selectors = new byte[3];

        // set selector mode on port 0
        selectors[0] = interfacing[0].Id == 2 ? (byte)2 : (byte)0;
        // set pod mode on port 1
        selectors[1] = interfacing[1].Id > 1 ? (byte)1 : (byte)0;
        // port 2 cannot be configured
        selectors[2] = 0;

        // send it the sensor data to the unit
        var scmCmd = ConvertToBytes("@C", selectors);
        Send(scmCmd);

        // set the measurement mode
        scmCmd = ConvertToBytes("@E", 
          new byte[] { interfacing[0].Id == 2 ? (byte)2 : (byte)0 });
        Send(scmCmd);

        // calculate the pull up configuration
        int pullup = 
          // set pullup for port A
          (interfacing[0].Id == 1 ? 0x0 : 0x1) +
          // set pullup for port B
          (interfacing[1].Id == 1 ? 0x0 : 0x2) +
          // set pullup for port C
          (interfacing[2].Id == 1 ? 0x0 : 0x4);

        // Bit 0 is set unless A has Id 1, bit 1 unless B has Id 1, bit 2 unless C has Id 1. For
        // Ids 1, 3, 2: 0 + 2 + 4 = 6, then (6 & 0xfb) | 8 = 10.
        if (interfacing[1].Id == 3)
        {
          pullup = (pullup & 0xfb) | 8; // clear bit 2 and set bit 3
        }

        // write pull up configuration to unit
        scmCmd = ConvertToBytes("@P", new byte[] { (byte)pullup });
        Send(scmCmd);
      }
      finally
      {
        ready.Set();
      }
    }
    
    /// <summary>
    /// As SetSamplingFrequency() but also calls StartSampling().
    /// </summary>
    public void StartSampling(double samplingFrequency, Averages averages)
    {
      SetSamplingFrequency(samplingFrequency, averages);
      StartSampling();
    }

    /// <summary>
    /// Starts continuous reading from the unit at the sampling frequency
    /// and number of averages set. A BackgroundWorker is used to run the loop.
    /// </summary>
    public void StartSampling()
    {
      if (samplingFrequency == null) throw new InvalidOperationException("Sampling frequency is not set.");
      if (channels == null) throw new InvalidOperationException("No data socket defined.");

      // need to apply V-max to thermistor for the calculation in read bits
      foreach (Channel channel in channels)
      {
        var sensor = channel.ChannelInfo.Sensor;

        // Thermistor values depend on the unit's top voltage, so it must be set before the first
        // value arrives.
        if (sensor != null && sensor is Thermistor)
        {
          (sensor as Thermistor).MaxVoltage = type.MaxVoltage;
        }
      }

      CheckContinuousMode();
      CheckIfReady();
      ready.Reset();
      var stCmd = ConvertToBytes(StartSamplingCommand, null);

      try { Send(stCmd); }
      catch { ready.Set(); throw; }

      worker = new BackgroundWorker();
      worker.WorkerSupportsCancellation = true;
      worker.DoWork += Sample;
      worker.RunWorkerCompleted += HandleRunWorkerCompletedEvents;
      worker.RunWorkerAsync();
      // From here CheckContinuousMode rejects every other exchange until SignalStop.
      samplingStarted.Set();
      samplingStopped.Reset();
      counter = 0;
    }

    /// <summary>
    /// Stops a loop for reading continuous data from the unit.
    /// </summary>
    public void StopSampling()
    {
      // This only asks the worker to stop. The unit is stopped and SamplingStopped set when the
      // loop sees the request.
      if (worker != null && worker.IsBusy)
        worker.CancelAsync();
    }
        
    #endregion

    #region Non-public members

    /// <summary>
    /// Checks that the device is not in continuous data collection mode.
    /// </summary>
    protected void CheckContinuousMode()
    {
      if (samplingStarted.WaitOne(0))
      {
        throw new InvalidOperationException("Operation cannot be executed whilst the device is in continuous mode.");
      }
    }

    /// <summary>
    /// Checks if the ready event is set within 1 second. 
    /// Throws an InvalidOperationException 
    /// if this is not the case.
    /// </summary>
    protected void CheckIfReady()
    {
      if (!ready.WaitOne(1000))
      {
        throw new InvalidOperationException("Timeout in waiting for the device to be ready.");
      }
    }

    /// <summary>
    /// Converts a command string and a parameter byte array to an array of bytes
    /// ready to send.
    /// </summary>
    /// <param name="command">The command the bytes describe.</param>
    /// <param name="parameters">Parameters needed for executing the command.</param>
    /// <returns>An array of bytes.</returns>
    protected byte[] ConvertToBytes(string command, byte[] parameters)
    {
      var commandBytes = Encoding.ASCII.GetBytes(command);
      var allBytes = (parameters != null) ?
        new byte[commandBytes.Length + parameters.Length] :
        new byte[commandBytes.Length];

      Array.Copy(commandBytes, allBytes, commandBytes.Length);

      if (parameters != null)
        Array.Copy(parameters, 0, allBytes, commandBytes.Length, parameters.Length);

      return allBytes;
    }

    /// <summary>
    /// Maps twelve bit binary numbers to voltages.
    /// </summary>
    /// <param name="bytes">
    /// Consecutive bytes of high, low, high, low...
    /// One sample from 3 channels is represented by six bytes.
    /// </param>
    /// <param name="number">The number of conversions the unit summed into each value.</param>
    /// <returns>Array of numbers half the size of bytes</returns>
    protected double[] ConvertToVoltages(byte[] bytes, int number)
    {
      // Two bytes per value; an odd last byte is ignored.
      double[] voltages = new double[bytes.Length / 2];

      for (int i = 0; i < voltages.Length; i++)
      {
        int value = bytes[2 * i] << 8;
        value += bytes[2 * i + 1];

        // High byte first. Bytes 0x10, 0x00 give 4096; with 2 conversions summed that is 2048
        // steps, the middle of the range when quantum is the range over 4096.
        voltages[i] = type.MinVoltage + quantum * value / number;
      }

      return voltages;
    }

    /// <summary>
    /// Processes the bytes read from the unit to voltage values
    /// and adds them to the sample lists.
    /// </summary>
    /// <param name="readBlocks">Bytes returned to port.</param>
    protected void EnqueueReadBlocks(byte[] readBlocks)
    {
      if (channels == null)
        return;

      if (channels.Count < 1)
        return;

      // one reading of the three channels takes six bytes
      int chunkSize = 6;

      // A trailing part shorter than six bytes is dropped.
      for (int i = 0; i <= readBlocks.Length - chunkSize; i += chunkSize)
      {
        counter++;

        // respect the decimation
        if (counter >= decimation)
        {
          counter = 0;
          var blocks = new Byte[chunkSize];

          for (int j = 0; j < blocks.Length; j++)
            blocks[j] = readBlocks[i + j];

          // Divides by the averages from the last query of the unit.
          var values = ConvertToVoltages(blocks, averages.Number);

          // Values beyond the channel list, or channels beyond the three values, are skipped.
          int channelCount = Math.Min(values.Length, channels.Count);

          for (int j = 0; j < channelCount; j++)
          {
            lock (channels[j].SyncRoot)
              channels[j].Add(values[j]);
          }
        }
      }
    }

    /// <summary>
    /// Gets the device info from the unit and parses it into... device info.
    /// </summary>
    protected void GetDeviceInfo()
    {
      CheckContinuousMode();
      CheckIfReady();
      ready.Reset();

      string devInfo = string.Empty;
      var diCmd = ConvertToBytes(DeviceInfoCommand, null);
      var encoding = Encoding.ASCII;
      bool reading = true;
      string endString = "§";
      var endBytes = ConvertToBytes(endString, null);

      Send(diCmd);

      while (reading)
      {
        // Each marker byte written brings one byte back. Reading stops at the first byte equal to
        // the marker's ASCII byte, which is not kept.
        Port.Write(endBytes);
        var bytes = Port.Read(1);

        reading = bytes[0] != endBytes[0];

        if (reading)
          devInfo += encoding.GetString(bytes);
      }

      ready.Set();

      // C is tested before B, so a string holding both names gives C.
      if (devInfo.Contains("EDAQ530C"))
        type = Edaq530Type.C;
      else if (devInfo.Contains("EDAQ530B"))
        type = Edaq530Type.B;
      else type = Edaq530Type.A;

      resolution = Math.Pow(2, Edaq530.AdcBits);
      // With 12 bits the range is split into 4096 steps.
      quantum = (type.MaxVoltage - type.MinVoltage) / resolution;
      infoString = devInfo;
    }

    /// <summary>
    /// Gets the number of averages and the sample frequency from the unit.
    /// </summary>
    protected void GetSamplingParameters()
    {
      byte[] parms = new byte[3];
      var aveCmd = ConvertToBytes(QueryTimingCommand, null);

      // This takes no gate; callers hold it.
      Send(aveCmd);
      parms = Port.Read(3);

      // The low two bits of the third byte are the averages code. The first two bytes form a
      // count, high byte first.
      averages = Averages.FromCode((byte)(parms[2] & 3));

      samplingFrequency = 2041666.666666666 / (65536 - (parms[0] * 256 + parms[1])) / averages.Number / 3;
    }

    /// <summary>
    /// Handles cleanup after sampling is cancelled.
    /// </summary>
    protected void HandleRunWorkerCompletedEvents(object sender, RunWorkerCompletedEventArgs e)
    {
      // Reset stops the unit, empties both buffers and gives back the gate held since sampling
      // started.
      Reset();
      AsyncCompletedEventArgs args = new AsyncCompletedEventArgs(e.Error, true, null);

      if (e.Error != null)
      {
        OnStoppedOnError(args);
        RennoVex.ExceptionReporter.Show(e.Error, true);
      }
    }

    /// <summary>
    /// Reads the unit in a loop on the background worker until cancelled.
    /// </summary>
    /// <param name="sender">Used to cancel reading.</param>
    /// <param name="e">Not used.</param>
    protected void Sample(object sender, DoWorkEventArgs e)
    {
      var worker = sender as BackgroundWorker;

      try
      {
        byte[] bytes;
        int chunk = 6;
        int numberToRead = 1;

        while (!worker.CancellationPending)
        {
          // Blocks until six bytes arrive or the read times out; a timeout ends sampling through
          // the catch.
          lock (port.SyncRoot) bytes = port.Read(numberToRead * chunk);
          EnqueueReadBlocks(bytes);
        }

        // stop sampling
        Escape();

        // take the last bytes off the port
        lock (port.SyncRoot) bytes = port.Read();

        if (bytes == null)
          return;

        if (bytes.Length >= chunk)
          EnqueueReadBlocks(bytes);
      }
      catch (Exception ex)
      {
        Escape();               // stop sampling
        ex.Data.Add("Bytes at port", port.BytesToRead);
        throw ex;
      }
      finally
      {
        // Runs on error too, so continuous mode always ends with the loop.
        SignalStop();
      }
    }

    /// <summary>
    /// Sends a byte array byte by byte and checks that each
    /// byte is echoed back by the unit.
    /// </summary>
    protected void Send(byte[] bytes)
    {
      foreach (var byt in bytes)
      {
        // Each byte is written alone and its echo read before the next. The first mismatch throws
        // and the remaining bytes are not sent.
        Port.Write(new byte[] { byt });
        byte[] rdByte = Port.Read(1);
        if (rdByte[0] != byt)
        {
          var ex = new IOException("Sent and received bytes do not match.");
          ex.Data.Add("Sent byte", byt);
          ex.Data.Add("Received byte", rdByte[0]);
          throw ex;
        }
      }
    }

    /// <summary>
    /// Sets the appropriate state and signaling objects depending on whether the unit
    /// is sampling or not. Used by sampling thread to stop.
    /// </summary>
    protected void SignalStop()
    {
      // Started is cleared before Stopped is set, so a thread woken by Stopped finds continuous
      // mode already off.
      samplingStarted.Reset();
      samplingStopped.Set();
    }

    #endregion

    #region Events

    public event AsyncCompletedEventHandler StoppedOnError;

    #endregion

    #region Protected event firing methods

    protected virtual void OnStoppedOnError(AsyncCompletedEventArgs e)
    {
      if (StoppedOnError != null) StoppedOnError(this, e);
    }

    #endregion
  }
}
