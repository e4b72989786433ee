using System;
using RennoVex;

namespace Noise.DataAcquisition
{
  /// <summary>
  /// The values of one channel in sensor units, with the time of the
  /// next value and the level crossings found in them.
  /// </summary>
  public class Channel : RingBuffer<double>
  {
    #region Fields

    protected ChannelInfo channelInfo;
    protected double timeIncrement;
    protected double time;
    protected LevelCrossingDetector levelCrossingDetector;
    protected LevelCrossingCycleCollection levelCrossings = new LevelCrossingCycleCollection();

    #endregion

    #region Constructors

    public Channel(ChannelInfo channelInfo, int capacity, double timeIncrement)
      : base(capacity)
    {
      this.channelInfo = channelInfo;
      this.timeIncrement = timeIncrement;
    }

    #endregion

    #region Public members

    public ChannelInfo ChannelInfo
    {
      get { return channelInfo; }
    }

    /// <summary>
    /// Gets the time between two values in seconds.
    /// </summary>
    public double TimeIncrement
    {
      get { return timeIncrement; }
    }

    /// <summary>
    /// Gets the time of the next value in seconds: the number of values added times the increment.
    /// </summary>
    public double Time
    {
      get { return time; }
    }

    /// <summary>
    /// Gets or sets the detector the values are tested with; null tests none.
    /// </summary>
    public LevelCrossingDetector LevelCrossingDetector
    {
      get { return levelCrossingDetector; }
      set { levelCrossingDetector = value; }
    }

    /// <summary>
    /// Gets the level crossings found, as cycles.
    /// </summary>
    public LevelCrossingCycleCollection LevelCrossings
    {
      get { return levelCrossings; }
    }

    /// <summary>
    /// Converts a voltage through the channel's sensor, stores the value,
    /// tests it for a level crossing and advances the time.
    /// </summary>
    public override void Add(double voltage)
    {
      // Without a sensor the voltage is stored as it is.
      double value = channelInfo.Sensor == null ? voltage : channelInfo.Sensor.GetValue(voltage);
      LevelCrossing crossing;

      // Stored before the test, and tested at the time before it advances, so a crossing carries
      // the time of this very value. The first value is at time 0.
      base.Add(value);

      if (levelCrossingDetector != null && levelCrossingDetector.Test(time, value, out crossing))
        lock (levelCrossings.SyncRoot)
          levelCrossings.Append(crossing);

      time += timeIncrement;
    }

    /// <summary>
    /// Clears the values and the crossings and sets the time back to zero.
    /// </summary>
    public override void Clear()
    {
      base.Clear();
      lock (levelCrossings.SyncRoot)
        levelCrossings.Clear();
      // Time restarts with the values, so it keeps counting the values in this buffer.
      time = 0;
    }

    #endregion
  }
}
