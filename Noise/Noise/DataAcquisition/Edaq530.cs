/*
 * Drives a serial A/D converter whose protocol echoes every byte sent, and spreads its readings
 * over per-channel data sockets. Commands are ASCII strings followed by optional parameter bytes.
 * Send writes each byte on its own and demands that the device echo it back. The `ready` event
 * serialises one-shot commands: each waits up to a second for it, clears it while talking to the
 * port, and sets it again afterwards. These commands also throw while `samplingStarted` is set.
 * StartSampling runs Sample on a BackgroundWorker, which reads six-byte blocks, keeps every
 * decimation-th one, converts it to voltages and enqueues one value per socket; on completion the
 * device is reset and Stopped is raised.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;

namespace Noise.DataAcquisition
{
    /// <summary>
    /// Represents Edaq530 A/D converter.
    /// </summary>
    public class Edaq530 : ISerialDataCollector
    {
        /// <summary>
        /// Counts blocks seen since the last one kept. EnqueueReadBlocks keeps a block only when
        /// this reaches decimation. The count carries over between read chunks, and StartSampling
        /// zeroes it for each run.
        /// </summary>
        protected int counter = 0;

        protected double resolution;
        protected double quantum;

        /// <summary>
        /// Last averages setting read back by GetSamplingParameters. Its Number is the divisor for
        /// every sampled code, so it must be non-null before sampling.
        /// </summary>
        protected Averages averages;

        /// <summary>
        /// Socket j receives the j-th voltage of each kept block.
        /// </summary>
        protected List<IChannelDataSocket<double>> channels;
        protected ISerialPort port;
        protected BackgroundWorker worker;

        /// <summary>
        /// Raised from the worker's completion handler. Error carries whatever Sample threw, and
        /// Cancelled is passed as true in every case.
        /// </summary>
        public event AsyncCompletedEventHandler Stopped;

        public const string CommandToken = "@";
        public const string DeviceInfoCommand = CommandToken + "I";
        public const string MeasureCommand = CommandToken + "M";
        public const string MeasureSeriesCommand = CommandToken + "s";
        public const string SamplingFrequencyCommand = CommandToken + "f";
        public const string StartSamplingCommand = CommandToken + "S";
        public const string QueryTimingCommand = CommandToken + "Q";

        /// <summary>
        /// Three names, matching the three two-byte values in each six-byte block.
        /// </summary>
        protected static List<string> channelNames = new List<string> { "A", "B", "C" };
        public static List<string> ChannelNames { get { return channelNames; } }

        /// <summary>
        /// Requests below this rate are met by running the device faster and discarding blocks (see
        /// SetSamplingFrequency).
        /// </summary>
        public const double MinSamplingFrequency = 11;
        public const double MinVoltage = 0;
        public const double MaxVoltage = 5;
        public const int BaudRate = 230400;
        public const int AdcBits = 12;
        public const Handshake Handshake = Handshake.None;

        /// <summary>
        /// Initialises an instance with serial port.
        /// </summary>
        /// <param name="port">The serial port to use.</param>
        public Edaq530(ISerialPort port)
        {
            this.port = port;

            // With 12 bits the resolution is 4096 codes, so one code step is 5 / 4096 ≈ 0.00122 V.
            resolution = Math.Pow(2, AdcBits);
            quantum = MaxVoltage / resolution;

            channels = new List<IChannelDataSocket<double>>();
            // The device is queried only if the port is already open. Otherwise samplingFrequency
            // stays null and StartSampling refuses until SetSamplingFrequency succeeds.
            if (port != null && port.IsOpen)
            {
                GetSamplingParameters();
            }
        }

        /// <summary>
        /// Gets the current averages or null if no data is available.
        /// </summary>
        public Averages Averages
        {
            get
            {
                // The device is queried on every read. During sampling this throws rather than
                // returning null.
                CheckContinuousMode();
                CheckIfReady();

                ready.Reset();

                try
                {
                    GetSamplingParameters();
                }
                catch
                {
                    // A failed query yields null instead of a stale value.
                    this.averages = null;
                }

                ready.Set();

                return averages;
            }
        }

        /// <summary>
        /// Gets or sets the channels of this ADC.
        /// </summary>
        public List<IChannelDataSocket<double>> Channels
        {
            get
            {
                List<IChannelDataSocket<double>> channels;
                lock ((this.channels as System.Collections.ICollection).SyncRoot)
                {
                    channels = this.channels;
                }

                return channels;
            }

            // Replaces the whole socket list under the lock of the list being replaced.
            // EnqueueReadBlocks reads the field again for each kept block, so the new list applies
            // from the next block.
            internal set
            {
                lock ((this.channels as System.Collections.ICollection).SyncRoot)
                {
                    this.channels = value;
                }
            }
        }

        /// <summary>
        /// Gets name of this converter.
        /// </summary>
        public string Name
        {
            get { return "Edaq530"; }
        }

        /// <summary>
        /// Gets the serial port of this ADC.
        /// </summary>
        public ISerialPort Port
        {
            get
            {
                ISerialPort port;
                lock (this.port.SyncRoot)
                {
                    port = this.port;
                }

                return port;
            }
        }

        /// <summary>
        /// Gets current sampling frequency or null if no data is available.
        /// </summary>
        public double? SamplingFrequency
        {
            get
            {
                CheckContinuousMode();
                CheckIfReady();

                ready.Reset();

                try
                {
                    GetSamplingParameters();
                }
                catch
                {
                    this.samplingFrequency = null;
                }

                ready.Set();

                // Reports the rate after decimation. For example, a 5 Hz request sets decimation
                // 3, so the device runs at 15 Hz and this returns 15 / 3 = 5. A null frequency
                // gives null through lifted division.
                return this.samplingFrequency / this.decimation;
            }
        }

        protected int decimation = 1;
        protected double? samplingFrequency = null;

        /// <summary>
        /// Initial states: idle (ready set), not sampling (started clear, stopped set).
        /// StartSampling swaps the last two, and SignalStop swaps them back.
        /// </summary>
        protected EventWaitHandle ready = new ManualResetEvent(true);
        protected EventWaitHandle samplingStarted = new ManualResetEvent(false);
        protected EventWaitHandle samplingStopped = new ManualResetEvent(true);

        /// <summary>
        /// Gets the event handle for signalling the start of sampling.
        /// </summary>
        public EventWaitHandle SamplingStarted
        {
            get
            {
                return this.samplingStarted;
            }
        }

        /// <summary>
        /// Gets the event handle for signalling the end of sampling.
        /// </summary>
        public EventWaitHandle SamplingStopped
        {
            get
            {
                return this.samplingStopped;
            }
        }

        /// <summary>
        /// Sends an escape character to stop continous sampling.
        /// </summary>
        public void Escape()
        {
            Port.Write(new byte[] { 0x1b });
            // Waits 600 ms after the escape byte before callers go on to discard or drain the
            // port.
            Thread.Sleep(600);
        }

        /// <summary>
        /// Reads the A/D converter info from the device.
        /// </summary>
        public string GetDeviceInfo()
        {
            CheckContinuousMode();
            CheckIfReady();

            ready.Reset();

            string textInfo = string.Empty;
            byte[] writeBuffer = this.ConvertToBytes(DeviceInfoCommand, null);
            Encoding encoding = Encoding.ASCII;
            bool collecting = true;
            string terminator = "§";
            byte[] sentinelBuffer = ConvertToBytes(terminator, null);
            byte[] readBuffer;

            byte chr;
            try
            {
                // The info command is echoed byte by byte first. After that, each terminator byte
                // written prompts one reply byte. Collection ends when a reply equals the
                // terminator's first byte.
                Send(writeBuffer);
                do
                {
                    Port.Write(sentinelBuffer);
                    readBuffer = Port.Read(1);
                    chr = readBuffer[0];
                    collecting = chr != sentinelBuffer[0];
                    if (collecting)
                    {
                        textInfo += encoding.GetString(readBuffer);
                    }
                } while (collecting);
            }
            finally
            {
                ready.Set();
            }

            return textInfo;
        }

        /// <summary>
        /// Measures all channels for once.
        /// </summary>
        /// <param name="averages">The sampling averages.</param>
        /// <returns>The voltages of the channels.</returns>
        public double[] Measure(byte averages)
        {
            CheckContinuousMode();
            CheckIfReady();

            ready.Reset();

            // An averages value of 0 is sent as 1. The last byte of the buffer is this value, and
            // ConvertToVoltages uses it as the divisor.
            byte[] writeBuffer = this.ConvertToBytes(MeasureCommand, new byte[] { averages > 0 ? averages : (byte)1 });
            byte[] readBuffer;
            double[] voltages;
            // Three channels of two bytes each.
            int readCount = 6;

            try
            {
                Send(writeBuffer);
                readBuffer = Port.Read(readCount);
                voltages = ConvertToVoltages(readBuffer, writeBuffer[writeBuffer.Length - 1]);
            }
            finally
            {
                ready.Set();
            }

            return voltages;
        }

        /// <summary>
        /// Resets the converter to a state where it can be controlled correctly.
        /// </summary>
        public void Reset()
        {
            // Skips CheckIfReady and CheckContinuousMode, so it can run from the completion
            // handler, where ready is still clear from StartSampling.
            if (Port != null && Port.IsOpen)
            {
                ready.Reset();

                Escape();
                Port.DiscardOutBuffer();
                Port.DiscardInBuffer();

                ready.Set();
            }
            else
            {
                // With no open port, ready stays clear. Later commands then fail CheckIfReady
                // after one second until Reset runs with an open port.
                ready.Reset();
            }
        }

        /// <summary>
        /// Sends specified command to the ADC.
        /// </summary>
        /// <param name="command">The command which will be send.</param>
        /// <param name="parameters">The optional output data.</param>
        public void Send(string command, byte[] parameters)
        {
            // This public overload adds the mode and ready checks. The protected Send(byte[]) has
            // neither and is used inside methods that already hold ready.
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

        /// <summary>
        /// Sends specified command without parameters to the ADC.
        /// </summary>
        /// <param name="command">The command which will be send.</param>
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

        /// <summary>
        /// Sets the sampling frequency.
        /// </summary>
        /// <param name="samplingFrequency">The sampling frequency.</param>
        /// <param name="averages">The sampling averages.</param>
        public void SetSamplingFrequency(double samplingFrequency, Averages averages)
        {
            CheckContinuousMode();
            CheckIfReady();

            ready.Reset();

            ushort times;
            byte[] parameters = new byte[3];

            // Example: 5 Hz gives decimation = ceil(11 / 5) = 3. At 11 Hz or above, no blocks are
            // skipped.
            if (samplingFrequency < MinSamplingFrequency)
            {
                decimation = (int)Math.Ceiling(MinSamplingFrequency / samplingFrequency);
                if (decimation < 1)
                {
                    decimation = 1;
                }
            }
            else
            {
                decimation = 1;
            }

            // Continuing the example, times = 3 × 5 × 3 = 45, sent as high byte 0 and low byte 45.
            // For 100 Hz, times = 300, sent as bytes 1 and 44. The cast drops any fraction.
            times = (ushort)(3 * samplingFrequency * decimation);
            parameters[0] = averages.Code;
            int remainder;
            parameters[1] = (byte)Math.DivRem(times, 256, out remainder);
            parameters[2] = (byte)remainder;

            byte[] buffer = ConvertToBytes(SamplingFrequencyCommand, parameters);
            try
            {
                Send(buffer);
                // Reads back the device's actual timing, so samplingFrequency holds what the
                // device reports rather than the request. On failure it is nulled, which blocks
                // StartSampling.
                GetSamplingParameters();
            }
            catch (Exception ex)
            {
                this.samplingFrequency = null;
                throw ex;
            }
            finally
            {
                ready.Set();
            }
        }

        /// <summary>
        /// Starts continuous data sampling.
        /// </summary>
        /// <param name="samplingFrequency">The sampling frequency.</param>
        /// <param name="averages">The sampling averages.</param>
        public void StartSampling(double samplingFrequency, Averages averages)
        {
            SetSamplingFrequency(samplingFrequency, averages);
            StartSampling();
        }

        /// <summary>
        /// Starts continuous data sampling.
        /// </summary>
        public void StartSampling()
        {
            // These state checks run before the ready wait, so they fail immediately.
            if (!this.samplingFrequency.HasValue)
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

            // ready is not set again when this method returns. It stays clear for the whole run
            // until Reset in the completion handler sets it.
            ready.Reset();

            byte[] writeBuffer = ConvertToBytes(StartSamplingCommand, null);
            try
            {
                Send(writeBuffer);
            }
            catch
            {
                ready.Set(); // no worker is started to set it again
                throw;
            }

            worker = new BackgroundWorker();
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += new DoWorkEventHandler(Sample);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(HandleRunWorkerCompletedEvents);
            worker.RunWorkerAsync();

            // Once set, every one-shot command throws in CheckContinuousMode until SignalStop
            // clears it.
            this.samplingStarted.Set();
            this.samplingStopped.Reset();
            this.counter = 0;
        }

        /// <summary>
        /// Stops data collection.
        /// </summary>
        public void StopSampling()
        {
            if (worker != null && worker.IsBusy)
            {
                // Only requests the stop. Sample checks the flag between reads, and the stop
                // handles and Stopped follow once the worker finishes.
                worker.CancelAsync();
            }
        }

        /// <summary>
        /// Checks if the device is in continuous sampling mode.
        /// </summary>
        protected void CheckContinuousMode()
        {
            // A zero timeout polls the state without blocking.
            if (samplingStarted.WaitOne(0))
            {
                Exception ex = new InvalidOperationException("Operation cannot be executed whilst the device is in continuous mode.");
                throw ex;
            }
        }

        /// <summary>
        /// Checks if the ADC device is ready for new commands.
        /// </summary>
        protected void CheckIfReady()
        {
            if (!ready.WaitOne(1000))
            {
                Exception ex = new InvalidOperationException("Timeout in waiting for the device to be ready.");
                throw ex;
            }
        }

        /// <summary>
        /// Gets bytes of the command.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="parameters">The optional output data.</param>
        /// <returns>The bytes to send.</returns>
        protected byte[] ConvertToBytes(string command, byte[] parameters)
        {
            byte[] commandBytes = Encoding.ASCII.GetBytes(command);
            // The layout is the command's ASCII bytes followed by the parameters. For example,
            // "@f" with three parameters gives five bytes.
            byte[] allBytes = parameters != null ? new byte[commandBytes.Length + parameters.Length] : new byte[commandBytes.Length];
            Array.Copy(commandBytes, allBytes, commandBytes.Length);
            if (parameters != null)
            {
                Array.Copy(parameters, 0, allBytes, commandBytes.Length, parameters.Length);
            }

            return allBytes;
        }

        /// <summary>
        /// Computes the voltage values from bytes.
        /// </summary>
        /// <param name="bytes">The read bytes.</param>
        /// <param name="number">The number of conversions the unit summed into each value.</param>
        /// <returns>The voltages computed from read bytes.</returns>
        protected double[] ConvertToVoltages(byte[] bytes, int number)
        {
            double[] voltages = new double[bytes.Length / 2];
            int code;
            for (int i = 0; i < voltages.Length; i++)
            {
                // Each value is two bytes, high byte first. Example: 0x08, 0x00 gives code 2048;
                // with number 1 this is 5 / 4096 × 2048 = 2.5 V, and with number 2 it is 1.25 V.
                code = bytes[2 * i] << 8;
                code += bytes[2 * i + 1];

                voltages[i] = MinVoltage + quantum * code / number;
            }

            return voltages;
        }

        protected void EnqueueReadBlocks(byte[] readBlocks)
        {
            if (channels == null)
            {
                return;
            }

            if (channels.Count < 1)
            {
                return;
            }

            int blockLength = 6;

            byte[] cell;
            double[] voltages;
            int minLen;

            // Only whole six-byte blocks are processed, and any trailing partial block is ignored.
            for (int i = 0; i <= readBlocks.Length - blockLength; i += blockLength)
            {
                counter++;
                // With decimation 3, blocks 3, 6, 9 and so on are kept. With decimation 1, every
                // block is kept.
                if (counter >= this.decimation)
                {
                    this.counter = 0;

                    cell = new byte[blockLength];
                    for (int j = 0; j < cell.Length; j++)
                    {
                        cell[j] = readBlocks[i + j];
                    }

                    voltages = this.ConvertToVoltages(cell, this.averages.Number);

                    lock ((this.channels as System.Collections.ICollection).SyncRoot)
                    {
                        // Surplus voltages or surplus sockets are skipped. With two sockets, only
                        // the A and B values are enqueued.
                        minLen = Math.Min(voltages.Length, channels.Count);
                        for (int j = 0; j < minLen; j++)
                        {
                            lock (channels[j].SyncRoot)
                            {
                                channels[j].Enqueue(voltages[j]);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Has no ready or mode checks of its own; callers manage ready. The constructor calls it
        /// directly.
        /// </summary>
        protected void GetSamplingParameters()
        {
            byte[] readBuffer = new byte[3];

            byte[] writeBuffer = this.ConvertToBytes(QueryTimingCommand, null);
            Send(writeBuffer);

            readBuffer = Port.Read(3);
            // The low two bits of the third reply byte select the averages code.
            this.averages = Averages.FromCode((byte)(readBuffer[2] & 0x03));
            // The first two reply bytes, read high byte first, enter this formula. The result is
            // then divided by the averages Number and by 3 to give the device rate before
            // decimation.
            this.samplingFrequency = 2041666.6666666667 / (65536 - (readBuffer[0] * 256 + readBuffer[1])) / this.averages.Number / 3;
        }

        protected void HandleRunWorkerCompletedEvents(object sender, RunWorkerCompletedEventArgs e)
        {
            // Sends escape again, discards both port buffers and sets ready, so one-shot commands
            // work after the run.
            Reset();

            AsyncCompletedEventArgs args = new AsyncCompletedEventArgs(e.Error, true, null);
            OnStopped(args);
        }

        protected virtual void OnStopped(AsyncCompletedEventArgs e)
        {
            if (Stopped != null)
            {
                Stopped(this, e);
            }
        }

        protected void Sample(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            int blockLen = 6;
            // Each iteration requests 18 bytes, three whole blocks. With ClassicSerialPort, the
            // read loops until all of them arrive, so cancellation is noticed only between reads.
            int numberOfBlocks = 3;
            byte[] readBlocks;

            try
            {
                while (!worker.CancellationPending)
                {
                    lock (port.SyncRoot)
                    {
                        readBlocks = port.Read(numberOfBlocks * blockLen);
                    }

                    EnqueueReadBlocks(readBlocks);
                }

                // After cancellation the device is told to stop, and whatever bytes remain at the
                // port are processed as a final chunk.
                Escape();

                lock (port.SyncRoot)
                {
                    readBlocks = port.Read();
                }

                EnqueueReadBlocks(readBlocks);
            }
            catch (Exception ex)
            {
                Escape();
                // The exception reaches the completion handler as e.Error and is passed on through
                // Stopped.
                ex.Data.Add("Bytes at port", port.BytesToRead);
                throw ex;
            }
            finally
            {
                // Runs on both normal and failed exits, so waiters on SamplingStopped are always
                // released.
                SignalStop();
            }
        }

        protected void Send(byte[] bytes)
        {
            byte[] receivedData;
            Exception ex;

            // Every byte must be echoed unchanged before the next is written. A mismatch throws an
            // IOException carrying both bytes in its Data.
            foreach (byte sentData in bytes)
            {
                Port.Write(new byte[] { sentData });
                receivedData = Port.Read(1);
                if (receivedData[0] != sentData)
                {
                    ex = new System.IO.IOException("Sent and received bytes do not match.");
                    ex.Data.Add("Sent byte", sentData);
                    ex.Data.Add("Received byte", receivedData[0]);
                    throw ex;
                }
            }
        }

        protected void SignalStop()
        {
            // samplingStarted is cleared before samplingStopped is set. Threads woken by
            // samplingStopped therefore already pass CheckContinuousMode.
            this.samplingStarted.Reset();

            this.samplingStopped.Set();
        }
    }
}
