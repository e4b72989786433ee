using System.ComponentModel;
using System.Threading;
using Noise.BioNet;

namespace Noise.DataAcquisition {
  /// <summary>
  /// An interface for serial data collectors.
  /// </summary>
  public interface ISerialDataCollector {
    /// <summary>
    /// Occurs when the data acquisition has stopped.
    /// </summary>
    event AsyncCompletedEventHandler Stopped;

    /// <summary>
    /// Gets the currently active analog-to-digital converter.
    /// </summary>
    Adc ActiveAdc { get; }

    /// <summary>
    /// Gets the states of the analog-to-digital converters in the collector.
    /// Each ADC holds two channels with variable gain.
    /// </summary>
    AdcInfo[] AdcStates { get; }

    /// <summary>
    /// Gets the states of the digital-to-analog converters in the collector.
    /// Each DAC holds AD8842 octal 8-bit digital potentiometer, with one DAC7302 dual 8-bit buffered DAC in each of the ICs. 
    /// </summary>
    double?[] DacStates { get; }

    /// <summary>
    /// Gets the collector name.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Gets and sets the data socket for this collector.
    /// </summary>
    IChannelDataSocket<double[]> DataSocket { get; set; }

    /// <summary>
    /// Gets the port associated with this collector.
    /// </summary>
    ISerialPort Port { get; }

    /// <summary>
    /// Gets the resistance switching for onboard resistors (if available).
    /// </summary>
    ResistanceSwitching ResistanceSwitching { get; }

    /// <summary>
    /// Gets the sampling frequency.
    /// </summary>
    double? SamplingFrequency { get; }

    /// <summary>
    /// Gets the <c>EventWaitHandle</c> used to signal that sampling has started.
    /// </summary>
    EventWaitHandle SamplingStarted { get; }

    /// <summary>
    /// Gets the <c>EventWaitHandle</c> used to signal that sampling has stopped.
    /// </summary>
    EventWaitHandle SamplingStopped { get; }

    /// <summary>
    /// Flag for atomic access to the inversion setting for the external trigger input.
    /// </summary>
    bool? TriggerInverted { get; }

    /// <summary>
    /// Stops stream sampling or escapes device communication.
    /// </summary>
    void Escape();

    /// <summary>
    /// Gets the information about the device.
    /// </summary>
    /// <returns>The device information.</returns>
    string GetDeviceInfo();

    /// <summary>
    /// Measures the voltage at <c>activeAdc</c>(s) at channel A and channel B,
    /// using internal gain setting of the ADC.
    /// </summary>
    /// <param name="averages">Number of conversions to be averaged for each sample.</param>
    /// <returns>An array of measured voltages in volts. Depending on the <c>activeAdc</c>,
    /// 4 samples are stored in one <c>ushort</c>, or 2-2 samples in two <c>ushort</c>s.</returns>
    double[] Measure(byte averages);

    /// <summary>
    /// Resets the device to its initial state.
    /// </summary>
    void Reset();

    /// <summary>
    /// Sends the specified <c>command</c> to the device.
    /// </summary>
    /// <param name="command">Command to be sent to the device.</param>
    /// <param name="parameters">Parameters to be sent to the device.</param>
    void Send(string command, byte[] parameters);

    /// <summary>
    /// Sets the internal analog-to-digital converter (<c>adc</c>), its gain (<c>gain</c>) and channel (<c>channel</c>).
    /// </summary>
    /// <param name="adc">Internal analog-to-digital converter, <c>Adc.Adc1</c> or <c>Adc.Adc2</c>.</param>
    /// <param name="channel">Channel, <c>"A"</c> or <c>"B"</c> for <c>Adc.Adc1</c>, and <c>"C"</c> or <c>"D"</c> for <c>Adc.Adc2</c>.</param>
    /// <param name="gain">Gain, <c>1.0</c>, <c>2.0</c>, <c>4.0</c>,…, <c>32768</c>.</param>
    void SetAdc(Adc adc, string channel, double gain);

    /// <summary>
    /// Sets the active analog-to-digital converter (<c>adc</c>).
    /// </summary>
    /// <param name="adc">Analog-to-digital converter, <c>Adc.Adc1</c>, <c>Adc.Adc2</c> or <c>Adc.Both</c>.</param>
    /// <remarks>When <c>adc</c> is <c>Adc.Adc1</c> or <c>Adc.Adc2</c> sampling only occures for the chosen analog-to-digital converter.</remarks>
    void SetActiveAdc(Adc adc);

    /// <summary>
    /// Sets the output voltage of the specified digital-to-analog converter (<c>dacNumber</c>)
    /// to the specified voltage (<c>voltage</c>) in volts.
    /// </summary>
    /// <param name="dac">Digital-to-analog converter.</param>
    /// <param name="voltage">Output voltage in volts.</param>
    /// <remarks>The output voltage <c>voltage</c> is converted to a binary number
    /// to be written to the digital potentiometer. When <c>voltage</c> equals
    /// <list type="bullet">
    /// <item> <c>5.0V</c>, number 65535 (1111 1111 1111 1111) is written; or
    /// <item> <c>0.0V</c>, number 32768 (1000 0000 0000 0000) is written; or
    /// <item> <c>-5.0V</c>, number 0 (0000 0000 0000 0000) is written.
    /// </list></remarks>
    void SetDac(Dac dac, double voltage);

    /// <summary>
    /// Sets the resistance switching (<c>switching</c>) of onboard resistors.
    /// </summary>
    /// <param name="switching">Resistance switching type.</param>
    void SetResistanceSwitching(ResistanceSwitching switching);

    /// <summary>
    /// Sets the sampling frequency.
    /// </summary>
    /// <param name="samplingFrequency">The sampling frequency in Hz (cycles per second).</param>
    void SetSamplingFrequency(double samplingFrequency);

    /// <summary>
    /// Sets the inversion setting for the external trigger input.
    /// </summary>
    /// <param name="invert">Signaling the need to invert the input.</param>
    /// <remarks>When inverted, the sampling starts on the falling edge of the trigger signal.
    /// Otherwise, the sampling starts on the rising edge.</remarks>
    void SetTriggerInversion(bool invert);

    /// <summary>
    /// Measures analog-to-digital conversions series: first, the device stores the specified number of
    /// conversions (<c>samples</c>); then, it transfers the sampled data to the PC via USB.
    /// The maximum memory available for a series is about 7KB.
    /// </summary>
    /// <param name="samples">Number of samples in a series; the actual number of samples is twice the number
    /// of samples specified, since each sample consists of two bytes.</param>
    /// <param name="frequency">Sampling frequency.</param>
    /// <returns>An array of voltages in volts of size <c>samples</c>.</returns>
    double[] MeasureSeries(int samples, double frequency);

    /// <summary>
    /// Starts continuous sampling (but does not update the <c>EventWaitHandle</c> used
    /// to signal that the sampling has started).
    /// </summary>
    /// <param name="samplingFrequency">The sampling frequency in Hz (cycles per second).</param>
    void StartSampling(double samplingFrequency);

    /// <summary>
    /// Starts continuous sampling (but does not update the <c>EventWaitHandle</c> used
    /// to signal that the sampling has started).
    /// </summary>
    void StartSampling();

    /// <summary>
    /// Stops continuous sampling.
    /// </summary>
    void StopSampling();
  }
}
