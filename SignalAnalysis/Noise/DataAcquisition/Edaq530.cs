using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.IO;
using System.Text;
using System.Threading;
using System.ComponentModel;

namespace Noise.DataAcquisition
{
	/// <summary>
	/// Class for communicating with EDAQ530 device.
	/// </summary>
	public class Edaq530 : ISerialDataCollector
	{
		#region constructors
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="port">Port connected to the device to accommodate communication with.</param>
		public Edaq530(ISerialPort port)
			: base()
		{
			this.port = port;

			// 2^12 = 4096 levels, so quantum = 5 V / 4096, about 1.22 mV per count.
			resolution = Math.Pow(2, AdcBits);
			quantum = MaxVoltage / resolution;
			// The device is only queried when the port is already open. Otherwise
			// samplingFrequency stays null, and StartSampling refuses to run until a query or
			// SetSamplingFrequency succeeds.
			if ((port != null) && (port.IsOpen))
			{
				GetSamplingParameters();
			}
		}
		#endregion

		#region events
		/// <summary>
		/// Event raised when the data collection is stopped because of problem with communication.
		/// </summary>
		public event AsyncCompletedEventHandler StoppedOnError;
		#endregion

		#region properties

		/// <summary>
		/// Gets the channel names available for this device.
		/// </summary>
		public static List<string> ChannelNames
		{
			get
			{
				return channelNames;
			}
		}

		/// <summary>
		/// Gets the averages.
		/// </summary>
		public Averages Averages
		{
			get
			{
				// Pattern used by every command: refuse while sampling, wait up to 1 s for ready,
				// then reset ready to hold the device until it is set again. Here a failed query
				// yields null instead of an exception.
				CheckContinuousMode();
				CheckIfReady();
				this.ready.Reset();
				try
				{
					GetSamplingParameters();
				}
				catch
				{
					averages = null;
				}
				this.ready.Set();
				return averages;
			}
		}

		/// <summary>
		/// Gets or sets the data acquisition channel(s).
		/// </summary>
		public ChannelList Channels
		{
			get { return channels; }
			set { channels = value; }
		}

		/// <summary>
		/// Gets the name of this data collector.
		/// </summary>
		public string Name
		{
			get { return "Edaq530"; }
		}

		/// <summary>
		/// Gets the port
		/// </summary>
		public ISerialPort Port
		{
			get { return port; }
		}

		/// <summary>
		/// Gets the sampling frequency [Hz].
		/// </summary>
		public double? SamplingFrequency
		{
			get
			{
				CheckContinuousMode();
				CheckIfReady();
				this.ready.Reset();
				try
				{
					GetSamplingParameters();
				}
				catch
				{
					samplingFrequency = null;
				}
				this.ready.Set();
				// The result is the rate of values actually stored, which is the device rate
				// divided by decimation. It stays null if the query failed.
				return samplingFrequency / decimation;
			}
		}

		/// <summary>
		/// Gets an object for communication on whether sampling started.
		/// </summary>
		public EventWaitHandle SamplingStarted
		{
			get
			{
				return samplingStarted;
			}
		}

		/// <summary>
		/// Gets an object for communication on whether sampling stopped.
		/// </summary>
		public EventWaitHandle SamplingStopped
		{
			get
			{
				return samplingStopped;
			}
		}
		#endregion

		#region public methods
		/// <summary>
		/// Stops the continuous transfer and returns the device into idle state.
		/// </summary>
		public void Escape()
		{
			// Byte 27 (ESC) ends continuous transfer. The 600 ms pause gives the device time to
			// stop before anything else is sent.
			Port.Write(new byte[] { 27 });
			Thread.Sleep(600);
		}

		/// <summary>
		/// Gets the device identification string.
		/// </summary>
		/// <returns>String with selected device information.</returns>
		public string GetDeviceInfo()
		{
			CheckContinuousMode();
			CheckIfReady();
			this.ready.Reset();

			string info = string.Empty;
			// Instruct the device to send ID string:
			byte[] bytes = ConvertToBytes(DeviceInfoCommand, null);
			Encoding encoding = Encoding.ASCII;
			bool busy = true;
			// Encoding.ASCII turns '§' into '?', so that single byte is the terminator written and
			// compared.
			string eot = '§' + string.Empty;
			byte[] endOfTransmission = ConvertToBytes(eot, null);
			try
			{
				Send(bytes);
				while (busy)
				{
					// Each pass writes the terminator and reads one byte. The loop ends when the
					// device returns the terminator, and every other byte is part of the ID. Each
					// read blocks until the port timeout.
					Port.Write(endOfTransmission);
					// Read a byte from the port:
					byte[] one = Port.Read(1);
					busy = one[0] != endOfTransmission[0];
					if (busy) info += encoding.GetString(one);
				}
			}
			finally
			{
				this.ready.Set();
			}
			return info;
		}

		/// <summary>
		/// Triggers measurement session.
		/// </summary>
		/// <param name="averages">Number of averaged readings.</param>
		public double[] Measure(byte averages)
		{
			CheckContinuousMode();
			CheckIfReady();
			this.ready.Reset();
			// An averages value of 0 is sent and divided by as 1, so the divisor is never zero.
			byte[] command = ConvertToBytes(MeasureCommand, new byte[] { averages > 0 ? averages : (byte)1 });
			try
			{
				Send(command);
				// One reading per channel, three channels of two bytes each.
				byte[] bytes = Port.Read(3 * 2);
				// The unit sums as many readings as asked for here:
				return ConvertToVoltages(bytes, averages > 0 ? averages : 1);
			}
			finally
			{
				this.ready.Set();
			}
		}

		/// <summary>
		/// Resets the object into idle state.
		/// </summary>
		public void Reset()
		{
			// Without an open port, ready is left reset, so later commands fail in CheckIfReady.
			if ((Port != null) && (Port.IsOpen))
			{
				this.ready.Reset();
				Escape();
				Port.DiscardOutBuffer();
				Port.DiscardInBuffer();
				this.ready.Set();
			}
			else
			{
				this.ready.Reset();
			}
		}

		/// <summary>
		/// Serialises the message and sends it.
		/// </summary>
		/// <param name="command">Command to send.</param>
		/// <param name="parameters">The command parameters.</param>
		public void Send(string command, byte[] parameters)
		{
			CheckContinuousMode();
			CheckIfReady();
			this.ready.Reset();
			try
			{
				Send(ConvertToBytes(command, parameters));
			}
			finally
			{
				this.ready.Set();
			}
		}

		/// <summary>
		/// Serialises the message and sends it.
		/// </summary>
		/// <param name="command">Command to send.</param>
		public void Send(string command)
		{
			CheckContinuousMode();
			CheckIfReady();
			this.ready.Reset();
			try
			{
				Send(ConvertToBytes(command, null));
			}
			finally
			{
				this.ready.Set();
			}
		}

		/// <summary>
		/// Sets the sampling parameters.
		/// </summary>
		/// <param name="samplingFrequency">Frequency of measurement [Hz].</param>
		/// <param name="averages">Number of averages per measurement.</param>
		public void SetSamplingFrequency(double samplingFrequency, Averages averages)
		{
			CheckContinuousMode();
			CheckIfReady();
			this.ready.Reset();
			if (samplingFrequency < MinSamplingFrequency)
			{
				// Enforce decimation, because sampling frequency is too low:
				decimation = (int)Math.Ceiling(MinSamplingFrequency / samplingFrequency);
				if (decimation < 1) decimation = 1;
			}
			else
			{
				decimation = 1;
			}
			// The factor 3 matches the division by 3 in GetSamplingParameters. Example: 1000 Hz
			// gives rate 3000, sent high byte first as 11 and 184 (11 * 256 + 184). Rates above
			// 65535 wrap in the cast.
			ushort rate = (ushort)(3 * samplingFrequency * decimation);
			byte[] parameters = new byte[3];
			parameters[0] = averages.Code;
			int rest;
			parameters[1] = (byte)Math.DivRem(rate, byte.MaxValue + 1, out rest);
			parameters[2] = (byte)rest;
			byte[] command = ConvertToBytes(SamplingFrequencyCommand, parameters);
			try
			{
				Send(command);
				// The device settings are read back, so samplingFrequency reflects what the device
				// reports rather than the requested value.
				GetSamplingParameters();
			}
			catch (Exception ex)
			{
				// Clearing the frequency makes StartSampling refuse to run after a failed setup.
				this.samplingFrequency = null;
				throw ex;
			}
			finally
			{
				this.ready.Set();
			}
		}

		/// <summary>
		/// Set the sampling parameters and starts continuous sampling in free running mode.
		/// Collected data is stored in the data channel(s).
		/// </summary>
		/// <param name="samplingFrequency">Frequency of measurement [Hz].</param>
		/// <param name="averages">New number of averages.</param>
		public void StartSampling(double samplingFrequency, Averages averages)
		{
			SetSamplingFrequency(samplingFrequency, averages);
			StartSampling();
		}

		/// <summary>
		/// Starts continuous sampling in free running mode.
		/// Collected data is stored in the data channel(s).
		/// </summary>
		public void StartSampling()
		{
			if (this.samplingFrequency == null)
			{
				Exception ex = new InvalidOperationException("Sampling frequency is not set.");
				throw ex;
			}
			if (this.channels == null)
			{
				Exception ex = new InvalidOperationException("No data socket defined.");
				throw ex;
			}
			CheckContinuousMode();
			CheckIfReady();
			this.ready.Reset();
			byte[] command = ConvertToBytes(StartSamplingCommand, null);
			try
			{
				Send(command);
			}
			catch
			{
				// Sampling did not start, so nothing will set the object ready again:
				this.ready.Set();
				throw;
			}
			// The worker starts only after the device has echoed the start command. Ready stays
			// reset for the whole run. It is set again when HandleRunWorkerCompletedEvents calls
			// Reset.
			worker = new BackgroundWorker();
			worker.WorkerSupportsCancellation = true;
			worker.DoWork += new DoWorkEventHandler(Sample);
			worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(HandleRunWorkerCompletedEvents);
			worker.RunWorkerAsync();
			// While samplingStarted is set, CheckContinuousMode rejects all other commands.
			this.samplingStarted.Set();
			this.samplingStopped.Reset();
			this.counter = 0;
		}

		/// <summary>
		/// Stops continuous sampling.
		/// </summary>
		public void StopSampling()
		{
			if ((this.worker != null) && (this.worker.IsBusy))
			{
				this.worker.CancelAsync();
			}
		}
		#endregion

		#region protected methods
		/// <summary>
		/// Checks if the device is in continuous mode.
		/// Throws exception if it is.
		/// </summary>
		protected void CheckContinuousMode()
		{
			// A zero timeout polls the flag without blocking.
			if (this.samplingStarted.WaitOne(0))
			{
				Exception ex = new InvalidOperationException("Operation cannot be executed whilst the device is in continuous mode.");
				throw ex;
			}
		}

		/// <summary>
		/// Checks if critical object member are free and can be used.
		/// Waits for an interval for the object to become ready.
		/// Throws exception if not ready.
		/// </summary>
		protected void CheckIfReady()
		{
			if (this.ready.WaitOne(1000) == false)
			{
				Exception ex = new InvalidOperationException("Timeout in waiting for the device to be ready.");
				throw ex;
			}
		}

		/// <summary>
		/// Prepares the command with its parameters in a format that can be sent to the device.
		/// </summary>
		/// <param name="command">Command to send.</param>
		/// <param name="parameters">The command parameters.</param>
		/// <returns>Command converted to array of bytes.</returns>
		protected byte[] ConvertToBytes(string command, byte[] parameters)
		{
			// Convert the command string into byte array:
			byte[] bytes = Encoding.ASCII.GetBytes(command);
			// Instantiate array of bytes that will be sent to the device:
			byte[] message = parameters != null ? new byte[bytes.Length + parameters.Length] : new byte[bytes.Length];
			// Add the command to the array:
			Array.Copy(bytes, message, bytes.Length);
			// Add the command parameters to the buffer:
			if (parameters != null)
			{
				Array.Copy(parameters, 0, message, bytes.Length, parameters.Length);
			}
			return message;
		}

		/// <summary>
		/// Converts the bytes into voltage values.
		/// </summary>
		/// <param name="bytes">Raw readings, two bytes per value.</param>
		/// <param name="number">Number of readings summed in each value.</param>
		/// <returns>Voltage values.</returns>
		protected double[] ConvertToVoltages(byte[] bytes, int number)
		{
			double[] voltages = new double[bytes.Length / 2];
			int rawValue;
			for (int i = 0; i < voltages.Length; i++)
			{
				// Each value is 16 bits, high byte first. Example: 0x08, 0x00 gives 2048, and with
				// number 1 that is 2048 * 5 / 4096 = 2.5 V. The device sums readings, so the
				// division by number averages them.
				rawValue = (int)(bytes[2 * i]) << 8;
				rawValue += (int)(bytes[2 * i + 1]);
				voltages[i] = MinVoltage + this.quantum * rawValue / number;
			}
			return voltages;
		}

		/// <summary>
		/// Writes the read (and processed) data into the appropriate channel(s).
		/// </summary>
		/// <param name="readBlocks">Blocks read from the port.</param>
		protected void EnqueueReadBlocks(byte[] readBlocks)
		{
			if (this.channels == null) return;
			if (this.channels.Count < 1) return;

			const int length = 2 * 3;
			// A trailing partial block of fewer than 6 bytes is ignored.
			for (int i = 0; i <= readBlocks.Length - length; i += length)
			{
				this.counter++;
				// The counter persists across calls, so with decimation 3 the 3rd, 6th, 9th block
				// is kept regardless of how reads split the stream.
				if (this.counter >= this.decimation)
				{
					this.counter = 0;
					byte[] bytes = new byte[length];
					for (int j = 0; j < bytes.Length; j++)
					{
						bytes[j] = readBlocks[i + j];
					}
					// The divisor is the averages last read from the device.
					double[] voltages = ConvertToVoltages(bytes, this.averages.Number);
					// Values beyond the number of channels are dropped.
					int n = Math.Min(voltages.Length, this.channels.Count);

					// Store the data to the channels:
					for (int j = 0; j < n; j++)
					{
						// Lock the data so it cannot be accessed at the same time by different threads:
						lock (this.channels[j].SyncRoot)
						{
							this.channels[j].Add(voltages[j]);
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets the sampling parameters from the device.
		/// </summary>
		protected void GetSamplingParameters()
		{
			byte[] parameters = new byte[3];
			Send(ConvertToBytes(Edaq530.QueryTimingCommand, null));
			parameters = Port.Read(3);
			// Only the two low bits of the third byte carry the averages code.
			averages = Averages.FromCode((byte)(parameters[2] & 0x03));
			// Example: bytes 0xFF, 0x00 give 65536 - 65280 = 256, so 2041666.67 / 256 / 3 is about
			// 2658.4 Hz when Averages.Number is 1. The subtraction is at least 1, so it never
			// divides by zero.
			samplingFrequency = (24500000.0 / 12) / (65536 - (parameters[0] * 256 + parameters[1])) / averages.Number / 3;
		}

		/// <summary>
		/// Handles event when background process (worker) is finished.
		/// </summary>
		/// <param name="sender">Object that has sent the event.</param>
		/// <param name="e">Event arguments.</param>
		protected void HandleRunWorkerCompletedEvents(object sender, RunWorkerCompletedEventArgs e)
		{
			// Reset puts the device back to idle and sets ready, which releases the object after
			// sampling.
			this.Reset();
			AsyncCompletedEventArgs args = new AsyncCompletedEventArgs(e.Error, true, null);
			if (e.Error != null)
			{
				this.OnStoppedOnError(args);
				// Report the exception
				RennoVex.Core.ExceptionReporter.Show(e.Error, true);
			}
		}

		/// <summary>
		/// Raises the StoppedOnError event.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnStoppedOnError(AsyncCompletedEventArgs e)
		{
			if (this.StoppedOnError != null)
			{
				this.StoppedOnError(this, e);
			}
		}

		/// <summary>
		/// Acquires data in a background thread.
		/// </summary>
		/// <param name="sender">Background thread.</param>
		/// <param name="e">Event arguments.</param>
		protected void Sample(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker worker = sender as BackgroundWorker;

			byte[] bytes;
			// Length (in number of bytes) of a read block of measurement data:
			const int length = 2 * 3;
			// Number of read blocks:
			int blocks = 1;
			try
			{
				// One 6-byte block is read per pass. The port lock keeps other users from
				// splitting a block.
				while ((!worker.CancellationPending))
				{
					lock (this.port.SyncRoot)
					{
						bytes = this.port.Read(blocks * length);
					}
					EnqueueReadBlocks(bytes);
				}
				// After cancellation the device is stopped first, then whatever it had already
				// sent is drained. Only whole blocks are stored.
				Escape();
				lock (this.port.SyncRoot)
				{
					bytes = this.port.Read();
				}
				// Returning here still runs the finally block, so SignalStop is not skipped.
				if (bytes == null) return;
				if (bytes.Length >= length)
				{
					EnqueueReadBlocks(bytes);
				}

			}
			catch (Exception ex)
			{
				// The device is stopped before the exception leaves the worker, and the pending
				// byte count goes into its Data for the error report.
				this.Escape();
				// Add more data for logging:
				ex.Data.Add("Bytes at port", this.port.BytesToRead);
				throw ex;
			}
			finally
			{
				SignalStop();
			}
		}

		/// <summary>
		/// Send the message bytes and compares what is sent with what is received.
		/// </summary>
		/// <param name="bytes"></param>
		protected void Send(byte[] bytes)
		{
			// Send the individual bytes:
			byte[] ret;
			// The device echoes every byte. Writing one byte and reading its echo before the next
			// keeps the input aligned, and a mismatch throws with both bytes in Data. An empty
			// array sends nothing.
			foreach (byte b in bytes)
			{
				Port.Write(new byte[] { b });
				// Read a byte from the port:
				ret = Port.Read(1);
				if (ret[0] != b)
				{
					Exception ex = new IOException("Sent and received bytes do not match.");
					ex.Data.Add("Sent byte", b);
					ex.Data.Add("Received byte", ret[0]);
					throw ex;
				}
			}
		}

		/// <summary>
		/// Signals that sampling is complete.
		/// </summary>
		protected void SignalStop()
		{
			// Reset the flag indicating that it continuously reads:
			this.samplingStarted.Reset();
			// Set the flag indicating that continuous read is stopped:
			this.samplingStopped.Set();
		}
		#endregion

		#region fields
		/// <summary>
		/// Command token.
		/// </summary>
		public const string CommandToken = "@";
		/// <summary>
		/// Device information command.
		/// </summary>
		public const string DeviceInfoCommand = CommandToken + "I";
		/// <summary>
		/// Measure.
		/// </summary>
		public const string MeasureCommand = CommandToken + "M";
		/// <summary>
		/// Measurement.
		/// </summary>
		public const string MeasureSeriesCommand = CommandToken + "s";
		/// <summary>
		/// Sampling frequency.
		/// </summary>
		public const string SamplingFrequencyCommand = CommandToken + "f";
		/// <summary>
		/// Start sampling.
		/// </summary>
		public const string StartSamplingCommand = CommandToken + "S";
		/// <summary>
		/// Query timing.
		/// </summary>
		public const string QueryTimingCommand = CommandToken + "Q";
		/// <summary>
		/// Minimum sampling frequency [Hz].
		/// </summary>
		public const double MinSamplingFrequency = 11;
		/// <summary>
		/// Minimum operating voltage [V].
		/// </summary>
		public const double MinVoltage = 0;
		/// <summary>
		/// Maximum operating voltage [V].
		/// </summary>
		public const double MaxVoltage = 5;
		/// <summary>
		/// The communication baud rate.
		/// </summary>
		public const int BaudRate = 230400;
		/// <summary>
		/// Number of A/D converter bits.
		/// </summary>
		public const int AdcBits = 12;
		/// <summary>
		/// Handshake protocol to use.
		/// </summary>
		public const Handshake Handshake = System.IO.Ports.Handshake.None;
		/// <summary>
		/// Counter of raw readings.
		/// </summary>
		protected int counter;
		/// <summary>
		/// Decimation factor (sub-sampling rate).
		/// </summary>
		protected int decimation = 1;
		/// <summary>
		/// Resolution (number of quantisation levels).
		/// </summary>
		protected double resolution;
		/// <summary>
		/// Smallest voltage difference that can be measured.
		/// </summary>
		protected double quantum;
		/// <summary>
		/// Number of averages per measurement.
		/// </summary>
		protected Averages averages;
		/// <summary>
		/// Sampling frequency.
		/// </summary>
		protected double? samplingFrequency = null;
		/// <summary>
		/// Channels with data.
		/// </summary>
		protected ChannelList channels;
		/// <summary>
		/// True if object is ready to process commands.
		/// </summary>
		protected EventWaitHandle ready = new ManualResetEvent(true);
		/// <summary>
		/// Condition indicating whether sampling has started.
		/// </summary>
		protected EventWaitHandle samplingStarted = new ManualResetEvent(false);
		/// <summary>
		/// Condition indicating whether sampling has stopped.
		/// </summary>
		protected EventWaitHandle samplingStopped = new ManualResetEvent(true);
		/// <summary>
		/// Serial port to be used for communication with the device.
		/// </summary>
		protected ISerialPort port;
		/// <summary>
		/// Object for asynchronuous data collection.
		/// </summary>
		protected BackgroundWorker worker;
		/// <summary>
		/// Names of the channels supplied by this device..
		/// </summary>
		protected static List<string> channelNames = new List<string>(new string[] { "A", "B", "C" });
		#endregion
	}
}
