/*
 * Drives a serial data-acquisition device by sending short ASCII commands that start with "@" and
 * carry binary parameters. Every command byte is echoed by the device and checked before the next
 * byte goes out. A ManualResetEvent named ready gives one operation at a time; each public call
 * waits up to a second for it, resets it, and sets it again in a finally block. StartSampling
 * hands the port to a BackgroundWorker that streams 16-bit big-endian samples into the data socket
 * until StopSampling cancels it. The completion handler then calls Reset and raises Stopped.
 * One-off commands are refused while samplingStarted is set.
 */
using System;
using System.Threading;
using System.ComponentModel;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.IO.Ports;
using System.IO;
using System.Windows.Forms;
using FTD2XX_NET;
using BSE.Windows.Forms;
using Noise.BioNet;
using Noise.Infrastructure;
using Noise.Infrastructure.Configuration;
using Noise.Infrastructure.Interfaces;
using RennoVex.Core;

namespace Noise.DataAcquisition
{
  public class EduDaq : ISerialDataCollector
  {
    /// <summary>
    /// Nullable state fields stay null until a matching Set call succeeds, and go back to null or
    /// NotDefined when the send throws, so null means the device setting is unknown.
    /// </summary>
    protected bool? triggerInverted;
    protected double? samplingFrequency;
    /// <summary>
    /// ready starts signalled so the first command can run, samplingStarted starts clear so
    /// CheckContinuousMode lets commands through, and samplingStopped starts signalled because
    /// nothing is streaming.
    /// </summary>
    protected EventWaitHandle ready = new ManualResetEvent(true), samplingStarted = new ManualResetEvent(false), samplingStopped = new ManualResetEvent(true);
    protected Adc activeAdc = Adc.Both;
    protected IChannelDataSocket<double[]> dataSocket;
    protected ISerialPort port;
    protected ResistanceSwitching resistanceSwitching = ResistanceSwitching.NotDefined;
    /// <summary>
    /// Index 0 is written by SetAdc for Adc1 and index 1 for Adc2; a slot becomes null if that send
    /// fails.
    /// </summary>
    protected AdcInfo[] adcStates = new AdcInfo[2];
    protected double?[] dacStates = new double?[] { null, null };
    protected BackgroundWorker worker;

    public const string AdcChoiceCommand = "@A";
    public const string CommandToken = "@";
    public const string DeviceInfoCommand = "@I";
    public const string MeasureCommand = "@M";
    public const string MeasureSeriesCommand = "@s";
    public const string ResistanceSwitchingCommand = "@x";
    public const string SamplingFrequencyCommand = "@f";
    public const string SetAdc1Command = "@1";
    public const string SetAdc2Command = "@2";
    public const string SetDac1Command = "@d";
    public const string SetDac2Command = "@D";
    public const string StartSamplingCommand = "@S";
    public const string TriggerInvertCommand = "@t";

    /// <summary>
    /// Each sample word is two bytes, so with Adc.Both one sample frame is four bytes and otherwise
    /// two.
    /// </summary>
    public const int BlockLength = 2; // In bytes
    public const int WordLength = 2; // In bytes

    public static readonly string[] ChannelNames = new string[] { "A", "B", "C", "D" };

    #region Constructor ===================================================================

    public EduDaq(ISerialPort port)
    {
      this.port = port;
    }
    #endregion ============================================================================

    #region Properties ====================================================================
    public Adc ActiveAdc
    {
      get { return activeAdc; }
    }

    /// <summary>
    /// The AdcState structures containing the information about device ADC gains
    /// and working ADC channels.
    /// States[0] is the state on Adc.Adc1, and States[1] on Adc.Adc2.
    /// </summary>
    public AdcInfo[] AdcStates
    {
      get { return adcStates; }
    }

    /// <summary>
    /// The status flags for DAC outputs.
    /// States[0] is the state on Dac.Dac1, and States[1] on Dac.Dac2.
    /// </summary>
    public double?[] DacStates
    {
      get { return dacStates; }
    }

    public string Name
    {
      get { return "EDaq"; }
    }

    public IChannelDataSocket<double[]> DataSocket
    {
      get { return dataSocket; }
      set { dataSocket = value; }
    }

    /// <summary>
    /// The serial port accessor
    /// </summary>
    public ISerialPort Port
    {
      // The lock only guards fetching the reference; the calls made on the returned port are not
      // inside it.
      get { lock (port.SyncRoot) { return port; } }
    }

    public ResistanceSwitching ResistanceSwitching
    {
      get { return resistanceSwitching; }
    }

    public double? SamplingFrequency
    {
      get { return samplingFrequency; }
    }

    public EventWaitHandle SamplingStarted
    {
      get { return samplingStarted; }
    }

    public EventWaitHandle SamplingStopped
    {
      get { return samplingStopped; }
    }

    public bool? TriggerInverted
    {
      get { return triggerInverted; }
    }

    #endregion ============================================================================

    #region Methods =======================================================================
    public void Escape()
    {
      // Sends the single byte 27 (ESC) and then pauses 600 ms so the device can leave its current
      // mode before anything else is written.
      Port.Write(new byte[] {27});
      System.Threading.Thread.Sleep(600);
    }

    public string GetDeviceInfo()
    {
      CheckContinuousMode();
      CheckIfReady();

      ready.Reset();

      string returnValue = String.Empty;
      
      byte[] sentBytes = ConvertToBytes(DeviceInfoCommand, null);
      Encoding encoding = Encoding.ASCII;
      
      bool receiving = true;

      // The terminator byte is written once per loop turn and the device answers with one byte
      // each time; the loop ends when the answer equals that byte, which is not appended.
      string terminator = "§";
      byte[] terminatorBytes = ConvertToBytes(terminator, null);

      try
      {
        Send(sentBytes);

        while (receiving)
        {
          // This write is raw, without the echo check that Send performs.
          Port.Write(terminatorBytes);
          byte[] receivedByte = Port.Read(1);
          
          receiving = receivedByte[0] != terminatorBytes[0];
          
          if (receiving)
            returnValue += encoding.GetString(receivedByte);
        }
      }
      finally
      {
        ready.Set();
      }

      return returnValue;
    }

    public double[] Measure(byte averages)
    {
      CheckContinuousMode();
      CheckIfReady();

      ready.Reset();

      // A zero averages count is replaced by 1 before sending.
      byte[] bytes = ConvertToBytes(MeasureCommand, new byte[] { averages > 0 ? averages : (byte)1 });
      double[] converted;

      try
      {
        Send(bytes);

        // Four bytes are two big-endian words, so the result always holds two voltages.
        int readCount = 4;
        byte[] received = Port.Read(readCount);

        converted = ConvertToVoltages(received);
      }
      finally
      {
        ready.Set();
      }

      return converted;
    }

    public double[] MeasureSeries(int samples, double frequency)
    {
      CheckContinuousMode();
      CheckIfReady();

      ready.Reset();

      // The parameter block is five bytes: the low three bytes of the integer frequency, most
      // significant first, then the 16-bit sample count, high byte first. Example: 1000 Hz and 500
      // samples give 0x00 0x03 0xE8 0x01 0xF4.
      byte[] sampleBytes = BitConverter.GetBytes(((ushort)samples));
      byte[] parameters = new byte[5];
      byte[] frequencyBytes = BitConverter.GetBytes((int)frequency);

      parameters[0] = (BitConverter.IsLittleEndian ? frequencyBytes[2] : frequencyBytes[1]);
      parameters[1] = (BitConverter.IsLittleEndian ? frequencyBytes[1] : frequencyBytes[2]);
      parameters[2] = (BitConverter.IsLittleEndian ? frequencyBytes[0] : frequencyBytes[3]);
      parameters[3] = (BitConverter.IsLittleEndian ? sampleBytes[1] : sampleBytes[0]);
      parameters[4] = (BitConverter.IsLittleEndian ? sampleBytes[0] : sampleBytes[1]);

      byte[] bytes = ConvertToBytes(MeasureSeriesCommand, parameters);
      
      double[] returnValue;

      // Expected bytes per sample: 4 when both ADCs are active, else 2. The result therefore has
      // samples or 2 × samples voltages.
      int toBeRead = activeAdc == Adc.Both ? 2 * WordLength : WordLength;

      try
      {
        Send(bytes);
        byte[] received = port.Read(toBeRead * samples);
        returnValue = ConvertToVoltages(received);
      }
      catch (Exception e)
      {
        returnValue = null;
        throw e;
      }
      finally
      {
        ready.Set();
      }

      return returnValue;
    }

    /// <summary>
    /// Escape this device's communication, purge the output and input buffers,
    /// and set the ready event to true.
    /// </summary>
    public void Reset()
    {
      // When the port is closed or missing, ready is left reset, so later guarded calls fail in
      // CheckIfReady after a one-second wait until Reset runs again with an open port.
      if (Port != null && Port.IsOpen)
      {
        ready.Reset();
        this.Escape();
        Port.DiscardOutBuffer();
        Port.DiscardInBuffer();
        ready.Set();
      }
      else
        ready.Reset();
    }
    
    public void Send(string command, byte[] parameters)
    {
      CheckContinuousMode();
      CheckIfReady();
      
      ready.Reset();
      
      try
      {
        Send(ConvertToBytes(command, parameters));
      }
      finally
      {
        ready.Set();
      }
    }

    public void Send(string command)
    {
      CheckContinuousMode();
      CheckIfReady();
      
      ready.Reset();
      
      try
      {
        Send(ConvertToBytes(command, null));
      }
      finally
      {
        ready.Set();
      }
    }

    public void SetAdc(Adc adc, string channel, double gain)
    {
      CheckContinuousMode();
      CheckIfReady();
      
      ready.Reset();
      
      int adcNumber;
      // The gain is rounded to the nearest power of two and capped at 2^15. Example: a gain of 3
      // gives log2 ≈ 1.58, so code is 2 and the stored gain is 4.
      int code = (int)Math.Round(Math.Log(gain) / Math.Log(2.0), MidpointRounding.AwayFromZero);
      
      if (code > 15) code = 15;

      double convertedGain = Math.Pow(2.0D, (double)code);
      string command;
      byte paramChannel;
      byte paramCode = (byte)code;
      string channelValue;
      
      AdcInfo adcInfo = null;
      
      // The gain code goes in the high nibble and the channel bit (0 or 1) in the low nibble.
      // Example: Adc1, channel "B", gain 8 gives code 3 and parameter 0x31.
      paramCode <<= 4;
      
      switch (adc)
      {
      case Adc.Adc2:
        adcNumber = 1;

        // Any channel other than "D" (case-insensitive) is treated as "C"; for Adc1 anything other
        // than "B" becomes "A".
        if (channel.ToUpper() == "D")
        {
          paramChannel = 1;
          channelValue = "D";
        }
        else // We think it is "C" as there are no other possibilities
        {
          paramChannel = 0;
          channelValue = "C";
        }

        command = SetAdc2Command;
        break;
      case Adc.Adc1:
      default:
        adcNumber = 0;

        if (channel.ToUpper() == "B")
        {
          paramChannel = 1;
          channelValue = "B";
        }
        else // We think it is "A" as there are no other possibilities
        {
          paramChannel = 0;
          channelValue = "A";
        }

        command = SetAdc1Command;
        break;
      }

      paramChannel |= paramCode;
      
      try
      {
        byte[] bytes = ConvertToBytes(command, new byte[] { paramChannel });
        Send(bytes);
        adcInfo = new AdcInfo(channelValue, convertedGain);
      }
      catch (Exception e)
      {
        adcInfo = null;
        throw e;
      }
      finally
      {
        // Runs in finally so the state slot always reflects the outcome: a new AdcInfo on success,
        // null after a failed send.
        adcStates[adcNumber] = adcInfo;
        ready.Set();
      }
    }

    public void SetActiveAdc(Adc adc)
    {
      CheckContinuousMode();
      CheckIfReady();
      
      ready.Reset();
      
      // The enum's numeric value is sent as the single parameter byte.
      byte[] activeADCBytes = ConvertToBytes(AdcChoiceCommand, new byte[] { (byte)adc });
      
      try
      {
        Send(activeADCBytes);
        activeAdc = adc;
      }
      catch (Exception e)
      {
        activeAdc = Adc.NotDefined;
        throw e;
      }
      finally
      {
        ready.Set();
      }
    }

    public void SetDac(Dac dac, double voltage)
    {
      CheckContinuousMode();
      CheckIfReady();
      
      ready.Reset();
      
      int dacNumber;
      // Maps −5 V to 0, 0 V to 32768 and +5 V toward 65535, clamping outside that range. Example:
      // 2.5 V gives 49152, sent high byte first as 0xC0 0x00.
      ushort number = (ushort)Math.Min(65535d, Math.Max(0d, 32768d * (1D + (voltage / 5D))));
      // Recomputes the voltage the code actually represents, so DacStates records the quantised
      // value. A 5 V request clamps to 65535 and stores about 4.99985 V.
      double convertedVoltage = 5d * (((double)number / 32768D) - 1.0);
      
      byte[] numberBytes = BitConverter.GetBytes(number);
      byte[] parameters = new byte[2];
      parameters[0] = (BitConverter.IsLittleEndian ? numberBytes[1] : numberBytes[0]);
      parameters[1] = (BitConverter.IsLittleEndian ? numberBytes[0] : numberBytes[1]);
      byte[] bytes;
      
      switch (dac)
      {
      case Dac.Dac2:
        bytes = ConvertToBytes(SetDac2Command, parameters);
        dacNumber = 1;
        break;
      case Dac.Dac1:
      default:
        bytes = ConvertToBytes(SetDac1Command, parameters);
        dacNumber = 0;
        break;
      }

      try
      {
        Send(bytes);
        dacStates[dacNumber] = convertedVoltage;
      }
      catch (Exception e)
      {
        dacStates[dacNumber] = null;
        throw e;
      }
      finally
      {
        ready.Set();
      }
    }

    public void SetResistanceSwitching(ResistanceSwitching switching)
    {
      CheckContinuousMode();
      CheckIfReady();
      
      ready.Reset();
      
      byte[] ResSwitchingBytes = ConvertToBytes(ResistanceSwitchingCommand, new byte[] { (byte)switching });
      
      try
      {
        Send(ResSwitchingBytes);
        resistanceSwitching = switching;
      }
      catch (Exception e)
      {
        resistanceSwitching = ResistanceSwitching.NotDefined;
        throw e;
      }
      finally
      {
        ready.Set();
      }
    }

    public void SetSamplingFrequency(double samplingFrequency)
    {
      CheckContinuousMode();
      CheckIfReady();

      ready.Reset();

      // The frequency is truncated to a 16-bit integer and sent high byte first. Example: 1000 Hz
      // becomes 0x03 0xE8.
      ushort number = (ushort)samplingFrequency;
      byte[] numberBytes = new byte[2];

      int remainder = 0;

      numberBytes[0] = (byte)Math.DivRem((int)number, 0x100, out remainder);
      numberBytes[1] = (byte)remainder;

      byte[] bytes = ConvertToBytes(SamplingFrequencyCommand, numberBytes);

      try
      {
        Send(bytes);
        // The full double is stored, not the truncated value that was sent.
        this.samplingFrequency = samplingFrequency;
      }
      catch (Exception e)
      {
        this.samplingFrequency = null;
        throw e;
      }
      finally
      {
        ready.Set();
      }
    }

    public void SetTriggerInversion(bool invert)
    {
      // Unlike the other setters, this one neither checks the guards nor touches ready.
      byte[] bytes = ConvertToBytes(TriggerInvertCommand, new byte[] { (invert ? (byte)0x1 : (byte)0x0) });
      try
      {
        Send(bytes);
        triggerInverted = invert;
      }
      catch (Exception e)
      {
        triggerInverted = null;
        throw e;
      }
    }

    public void StartSampling(double samplingFrequency)
    {
      SetSamplingFrequency(samplingFrequency);
      StartSampling();
    }

    public void StartSampling()
    {
      // StartSampling needs a prior successful SetSamplingFrequency and an assigned DataSocket;
      // otherwise it throws before anything is sent.
      if (!this.samplingFrequency.HasValue)
      {
        Exception exc = new InvalidOperationException("Sampling frequency is not set.");
        throw exc;
      }
      if (dataSocket == null)
      {
        Exception exc = new InvalidOperationException("No data socket defined.");
        throw exc;
      }

      CheckContinuousMode();
      CheckIfReady();

      // On success, ready stays reset for the whole stream. It is set again only through Reset in
      // the worker's completion handler, which keeps ordinary commands out while the worker owns
      // the port.
      ready.Reset();

      byte[] bytes = ConvertToBytes(StartSamplingCommand, null);

      try
      {
        Send(bytes);
      }
      catch
      {
        ready.Set(); // no worker is started to set it again
        throw;
      }

      // A fresh worker is created for each run so StopSampling always targets the current stream.
      worker = new BackgroundWorker();
      worker.WorkerSupportsCancellation = true;
      worker.DoWork += new DoWorkEventHandler(SampleInChunks);
      worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(HandleRunWorkerCompletedEvents);
      worker.RunWorkerAsync();

      // These events are flipped only after the worker is launched. SignalStop reverses them when
      // the worker ends.
      samplingStarted.Set();
      samplingStopped.Reset();
    }

    public void StopSampling()
    {
      if (worker != null && worker.IsBusy)
        worker.CancelAsync();
    }
    #endregion ============================================================================

    #region Protected methods =============================================================

    #region Guard methods =================================================================
    protected void CheckContinuousMode()
    {
      // A zero timeout turns WaitOne into a non-blocking test of whether continuous sampling is
      // active.
      if (samplingStarted.WaitOne(0))
      {
        Exception exc = new InvalidOperationException("Operation cannot be executed whilst the device is in continuous mode.");
        throw exc;
      }
    }
    
    
    protected void CheckIfReady()
    {
      // Waits up to 1000 ms for the previous operation to finish before giving up.
      if (!ready.WaitOne(1000))
      {
        Exception exc = new InvalidOperationException("Timeout in waiting for the device to be ready.");
        throw exc;
      }
    }
    #endregion ============================================================================

    protected byte[] ConvertToBytes(string command, byte[] parameters)
    {
      byte[] returnValue;
      byte[] com;
      byte[] par;

      // The command text is ASCII-encoded and the parameter bytes are appended unchanged. Example:
      // "@d" with {0xC0, 0x00} gives the four bytes 0x40 0x64 0xC0 0x00.
      com = Encoding.ASCII.GetBytes(command);

      if (parameters != null)
      {
        returnValue = new byte[com.Length + parameters.Length];
        Array.Copy(com, returnValue, com.Length);
        par = parameters;
        Array.Copy(par, 0, returnValue, com.Length, par.Length);
      }
      else
      {
        returnValue = new byte[com.Length];
        Array.Copy(com, returnValue, com.Length);
      }

      return returnValue;
    }

    protected double[] ConvertToVoltages(byte[] bytes)
    {
      // Each pair of bytes is read as a big-endian unsigned word. A trailing odd byte is ignored.
      double[] returnValue = new double[bytes.Length/2];

      for (int i = 0; i < returnValue.Length; i++)
      {
        int integer = bytes[2 * i] << 8;
        integer += bytes[2 * i + 1];

        // Linear mapping: 0 → −5 V, 32768 → 0 V, 65535 → about +4.99985 V.
        returnValue[i] = 5d * (((double)integer / 32768D) - 1.0);
      }

      return returnValue;
    }

    protected void HandleRunWorkerCompletedEvents(object sender, RunWorkerCompletedEventArgs e)
    {
      // Reset sends ESC, purges both buffers and sets ready, so guarded commands work again after
      // a stream.
      Reset();
      // The cancelled flag is always true here. Any exception thrown by the worker reaches
      // subscribers through Error.
      AsyncCompletedEventArgs completedArgs = new AsyncCompletedEventArgs(e.Error, true, null);
      OnStopped(completedArgs);
    }

    protected virtual void OnStopped(AsyncCompletedEventArgs e)
    {
      if (Stopped != null)
        Stopped(this, e);
    }

    /// <summary>
    /// Reads one sample frame per poll. After ESC it drains until 2000 consecutive empty polls of
    /// about 2 ms each.
    /// </summary>
    protected void Sample(object sender, DoWorkEventArgs e)
    {
      BackgroundWorker worker = sender as BackgroundWorker;

      byte[] received = null;
      double[] voltages;
      int toBeRead = activeAdc == Adc.Both ? 2 * WordLength : WordLength;
      bool hasBytesAvailable = false;
      
      bool receiving = true;
      int delay = 2;
      int inactive = 0;
      int max = 2000;

      try
      {
        // Regularly poll USB buffer for available data while not asked to cancel
        while (!worker.CancellationPending)
        {
          // Read bytes from port and check if the read action succeeded
          lock (port.SyncRoot)
          {
            // Reads only when a whole frame is buffered, so a blocking read never waits on a
            // partial sample.
            if (port.BytesToRead >= toBeRead)
            {
              received = port.Read(toBeRead);
              hasBytesAvailable = true;
            }
            else
              hasBytesAvailable = false;
          }

          if (hasBytesAvailable)
          {
            voltages = ConvertToVoltages(received);

            // Put incoming sample into data socket buffer
            lock ((dataSocket as ICollection).SyncRoot)
              dataSocket.Enqueue(voltages);

          }
          else
            Thread.Sleep(delay);
        }

        // Worker signals that stream sampling should stop
        // so escape communication with device...
        Escape();

        // ... and read the remaining values
        while (receiving && inactive < max)
        {
          lock (port.SyncRoot)
          {
            if (port.BytesToRead >= toBeRead)
            {
              received = port.Read(toBeRead);
              hasBytesAvailable = true;
            }
            else
              hasBytesAvailable = false;
          }

          if (hasBytesAvailable)
          {
            // Reset inactivity counter
            inactive = 0;

            voltages = ConvertToVoltages(received);
            lock ((dataSocket as ICollection).SyncRoot)
              dataSocket.Enqueue(voltages);
          }
          else
          {
            inactive++;
            Thread.Sleep(delay);
            receiving = inactive < max; // Keep reading until there are no more values or time-out occurs
          }
        }
      }
      catch (Exception exc)
      {
        Escape();
        // Records how many bytes were still buffered at the moment of failure before rethrowing.
        // The worker then reports the exception through RunWorkerCompleted.
        exc.Data.Add("Bytes at port", port.BytesToRead);
        throw exc;
      }
      finally
      {
        SignalStop();
      }
    }

    /// <summary>
    /// Used by StartSampling. Each poll reads every complete frame available, splits them into
    /// per-frame arrays and enqueues each one separately.
    /// </summary>
    protected void SampleInChunks(object sender, DoWorkEventArgs e)
    {
      BackgroundWorker worker = sender as BackgroundWorker;

      byte[] received = null;
      byte[] piece;
      double[] voltages;
      int toBeRead = activeAdc == Adc.Both ? 2 * WordLength : WordLength;
      int bytes = 0;
      int chunks = 0;
      
      bool receiving = true;
      int sleepSliceMs = 2;
      int inactive = 0;
      int max = 200;

      try
      {
        // Regularly poll USB buffer for available data while not asked to cancel
        while (!worker.CancellationPending)
        {
          // Read bytes from port and check if the read action succeeded
          lock (port.SyncRoot)
          {
            bytes= port.BytesToRead;

            if (bytes >= toBeRead)
            {
              // Integer division drops an incomplete trailing frame, which stays in the port
              // buffer for the next poll. Example: 10 bytes with 4-byte frames reads 8.
              chunks = bytes / toBeRead;
              received = port.Read(chunks * toBeRead);
            }
            else
              received = null;
          }

          if (received != null)
          {
            // Each piece is converted on its own, so every queued array holds one frame's
            // voltages: 2 values with Adc.Both, else 1.
            for (int i = 0; i <= received.Length - toBeRead; i += toBeRead)
            {
              piece = new byte[toBeRead];
              for (int j = 0; j < piece.Length; j++)
                  piece[j] = received[i + j];
              
              voltages = ConvertToVoltages(piece);

              // Put incoming sample into data socket buffer
              lock (dataSocket.SyncRoot)
              {
                dataSocket.Enqueue(voltages);
              }
            }
          }
          else
            Thread.Sleep(sleepSliceMs);
        }

        // Worker signals that stream sampling should stop
        // so escape communication with device...
        Escape();

        // ... and read the remaining values
        while (receiving)
        {
          lock (port.SyncRoot)
          {
            bytes = port.BytesToRead;
            
            if (bytes >= toBeRead)
            {
              chunks = bytes / toBeRead;
              received = port.Read(chunks * toBeRead);
            }
            else
              received = null;
          }

          if (received != null)
          {
            // Reset inactivity counter
            inactive = 0;

            for (int i = 0; i <= received.Length - toBeRead; i += toBeRead)
            {
              piece = new byte[toBeRead];
              for (int j = 0; j < piece.Length; j++)
                piece[j] = received[i + j];

              voltages = ConvertToVoltages(piece);

              // Put incoming sample into data socket buffer
              lock (dataSocket.SyncRoot)
              {
                dataSocket.Enqueue(voltages);
              }
            }
          }
          else
          {
            inactive++;
            Thread.Sleep(sleepSliceMs);
            // The drain ends after 200 consecutive empty polls, which is at least about 400 ms of
            // silence. Any data resets the count.
            receiving = inactive < max; // Keep reading until there are no more values or time-out occurs
          }
        }
      }
      catch (Exception exc)
      {
        Escape();
        exc.Data.Add("Bytes at port", port.BytesToRead);
        throw exc;
      }
      finally
      {
        // Clears samplingStarted and sets samplingStopped even when the worker fails.
        SignalStop();
      }
    }

    protected void Send(byte[] bytes)
    {
      foreach (byte byt in bytes)
      {
        // Bytes go out one at a time, each followed by a blocking one-byte read of its echo. A
        // mismatch aborts with an IOException that records both bytes, and the remaining bytes are
        // not sent.
        Port.Write(new byte[] { byt });
        byte[] received = Port.Read(1);

        if (received[0] != byt)
        {
          Exception exc = new IOException("Sent and received bytes do not match.");
          exc.Data.Add("Sent byte", byt);
          exc.Data.Add("Received byte", received[0]);
          throw exc;
        }
      }
    }

    protected void SignalStop()
    {
      // Clearing samplingStarted first re-enables one-off commands, which CheckContinuousMode
      // tests through this event.
      samplingStarted.Reset();
      samplingStopped.Set();
    }
    #endregion ============================================================================

    public event AsyncCompletedEventHandler Stopped;
  }
}
