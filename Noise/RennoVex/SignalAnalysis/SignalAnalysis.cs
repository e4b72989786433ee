using System;
using System.Globalization;
using System.Collections.Generic;
using System.Xml;
using RennoVex.Core;


namespace RennoVex.SignalAnalysis
{
  /// <summary>
  /// Detects level crossings of a signal.
  /// </summary>
  public class LevelCrossingDetector:IXmlConvertible
  {
    #region Declarations
    // Fields.
    protected double hysteresis;
    protected double level;
    protected double oldTime;

    /// <summary>
    /// These are written on the Test caller's thread and read through properties without a lock, so
    /// they are volatile.
    /// </summary>
    protected volatile bool isUpCrossing;
    protected volatile bool isDownCrossing;
    protected bool downBegun;
    protected bool upBegun;

    private Point<double> crossingPoint;

    protected object syncRoot = new object();
    /// <summary>
    /// NaN marks "no previous sample". The first call to Test only stores it.
    /// </summary>
    protected double oldValue = double.NaN;
    protected double lastTime = double.NaN;
    protected double lastValue = double.NaN;
    protected volatile bool isActive = true;

    protected LevelCrossingCycleCollection cycles = new LevelCrossingCycleCollection();


    #endregion

    #region Constructors

    public LevelCrossingDetector(double level, double hysteresis)
    {
      this.level = level;
      this.hysteresis = hysteresis;
    }

    public LevelCrossingDetector(double level):
      this(level, 0.0) { }


    #endregion

    #region Properties
    /// <summary>
    /// Gets the position of the crossing.
    /// </summary>
    public Point<double> CrossingPoint
    {
      get
      {
        return crossingPoint;
      }
    }
    /// <summary>
    /// Gets the collection of level crossing cycles.
    /// </summary>
    public LevelCrossingCycleCollection Cycles
    {
      get
      {
        LevelCrossingCycleCollection result;

        // The lock covers only the read of the reference. Callers get the live collection, not a
        // copy.
        lock (cycles.SyncRoot) result = cycles;

        return result;
      }
    }
    /// <summary>
    /// Gets or sets a value hysteresis used for level crossing detection.
    /// </summary>
    public double Hysteresis
    {
      get
      {
        double result;

        lock (syncRoot) result = hysteresis;

        return result;
      }
      set
      {
        lock (syncRoot) hysteresis = value;
      }
    }
    /// <summary>
    /// Gets or sets a value indicating whether the detector should test for level crossings.
    /// </summary>
    public bool IsActive
    {
      get
      {
        return isActive;
      }
      set
      {
        isActive = value;
      }
    }
    /// <summary>
    /// Gets a value indicating whether current state is up crossing.
    /// </summary>
    public bool IsUpCrossing
    {
      get
      {
        return isUpCrossing;
      }
    }
    /// <summary>
    /// Gets a value indicating whether current state is down crossing.
    /// </summary>
    public bool IsDownCrossing
    {
      get
      {
        return isDownCrossing;
      }
    }
    /// <summary>
    /// Gets or sets the level whose crossings are detected.
    /// </summary>
    public double Level
    {
      get
      {
        double result;

        lock (syncRoot) result = level;

        return result;
      }
      set
      {
        lock (syncRoot) level = value;

      }
    }
    #endregion

    #region Methods

    public void FromXml(XmlElement xmlElement)
    {
      if (xmlElement.Name != "LevelCrossingDetector")
      {
        Exception exception = new ArgumentException("Invalid element name.");

        exception.Data.Add("Expected name", "LevelCrossingDetector");
        exception.Data.Add("Received name", xmlElement.Name);

        throw exception;
      }

      XmlNode node = xmlElement.SelectSingleNode("child::Level");
      double result;


      // Unparsable text falls back to level 1, hysteresis 0 and active true.
      level = double.TryParse(node.InnerXml, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 1;

      node = xmlElement.SelectSingleNode("child::Hysteresis");
      hysteresis = double.TryParse(node.InnerXml, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0;

      node = xmlElement.SelectSingleNode("child::IsActive");
      isActive = bool.TryParse(node.InnerXml, out bool boolResult) ? boolResult : true;
    }

    public XmlElement ToXml(XmlDocument context)
    {
      XmlElement result = context.CreateElement("LevelCrossingDetector");
      XmlElement node = context.CreateElement("Level");
      XmlElement hysNode = context.CreateElement("Hysteresis");
      XmlElement isActiveNode = context.CreateElement("IsActive");


      node.InnerXml = level.ToString(CultureInfo.InvariantCulture);
      result.AppendChild(node);
      hysNode.InnerXml = hysteresis.ToString(CultureInfo.InvariantCulture);
      result.AppendChild(hysNode);
      isActiveNode.InnerXml = isActive.ToString();
      result.AppendChild(isActiveNode);

      return result;
    }

    public void Test(double time, double value)
    {
      // While inactive, samples are not stored. After reactivation the first comparison uses the
      // last sample seen before.
      if (!isActive) return;

      if (double.IsNaN(lastTime) || double.IsNaN(lastValue))
      {
        lastTime = time;
        lastValue = value;

        return;
      }

      // The flags are cleared on every sample, so they mark only the sample that completed a
      // crossing.
      isUpCrossing = false;
      isDownCrossing = false;

      double lowLevel;
      double highLevel;

      lock (syncRoot)
      {
        // Level 1 with hysteresis 0.2 gives the band 0.8..1.2.
        lowLevel = level-hysteresis;
        highLevel = level+hysteresis;
      }

      if (value > highLevel)
      {
        // Value is above high level.
        if (lastValue < lowLevel)
        {
          // Last value was below low level, and last value detected as up crossing.
          upBegun = false;
          downBegun = false;

          // Jump across the whole band in one step: interpolate between the previous sample and
          // this one.
          oldTime = lastTime;
          oldValue = lastValue;

          AddNewCycle(GetCrossing(time, value));
        }
        else if (lastValue <= highLevel)
        {
          // Last value was between low and high levels.

          if (upBegun)
          {
            // Last value detected as up crossing.
            upBegun = false;
            downBegun = false;
            // The anchor is the first in-band sample stored when the up crossing began.
            AddNewCycle(GetCrossing(time, value));
          }
          else if (downBegun)
          {
            // Last value detected as down crossing.
            downBegun = false;
          }
        }
      }
      else if (value <= highLevel && value >= lowLevel)
      {
        // Value is between low and high levels.

        if (lastValue > highLevel)
        {
          // Last value was above high level - down crossing initiated.
          upBegun = false;
          downBegun = true;

          // The first sample inside the band becomes the interpolation anchor for the crossing.
          oldTime = time;
          oldValue = value;


        }
        else if (lastValue < lowLevel)
        {
          // Last value was below low level - up crossing initiated.
          upBegun = true;
          downBegun = false;

          oldTime = time;
          oldValue = value;
        }
      }

      else if (value < lowLevel)
      {
        // Value is below low level.

        if (lastValue > highLevel)
        {
          // Last value was above high level, last value detected as down crossing.
          upBegun = false;
          downBegun = false;

          // Single-step drop across the band: interpolate between the previous sample and this
          // one.
          oldTime = lastTime;
          oldValue = lastValue;

          CompleteCycle(GetCrossing(time, value));
        }
        else if (lastValue >= lowLevel)
        {
          // Last value was between low and high levels.
          if (downBegun)
          {
            // Last value detected as down crossing.
            upBegun = false;
            downBegun = false;
            CompleteCycle(GetCrossing(time, value));
          }
          else if (upBegun)
          {
            // Last value detected as up crossing.
            upBegun = false;
          }
        }
      }

      // Stored only after classification, because every branch above compares against the previous
      // sample.
      lastTime = time;
      lastValue = value;

    }



    /// <summary>
    /// Handles necessary actions after up crossing detection.
    /// </summary>
    /// <param name="upCrossingTime">The time of the up crossing.</param>
    protected void AddNewCycle(double upCrossingTime)
    {
      isUpCrossing = true;
      isDownCrossing = false;

      // Every up crossing opens a new cycle. Its down crossing is filled in later by
      // CompleteCycle.
      Cycles.Add(new LevelCrossingCycle(upCrossingTime));
      OnCyclesUpdated(new EventArgs());
    }
    /// <summary>
    /// Handles necessary actions after down crossing detection.
    /// </summary>
    /// <param name="downCrossingTime">The time of the down crossing.</param>
    protected void CompleteCycle(double downCrossingTime)
    {
      isDownCrossing = true;
      isUpCrossing = false;

      int count;
      lock (cycles.SyncRoot)
      {
        count = cycles.Count;
        // A down crossing before any up crossing has no cycle to close. Only the event is raised.
        if (count>0)
          cycles[count-1].DownCrossing = downCrossingTime;
      }

      OnCyclesUpdated(new EventArgs());

    }
    /// <summary>
    /// Performs level crossing detection.
    /// </summary>
    /// <param name="time">The time of the current point.</param>
    /// <param name="value">The value of the current point.</param>
    /// <returns>The interpolated time of the crossing.</returns>
    protected double GetCrossing(double time, double value)
    {
      // Linear interpolation toward the level. Old point (0, 0.5), new (0.02, 1.5) and level 1
      // give slope 50 and crossing time 0.01.
      double slope = (value - oldValue)/(time - oldTime);
      double crossingTime = oldTime+(level-oldValue)/slope;
      double crossingValue = oldValue+(crossingTime-oldTime)*slope;

      crossingPoint = new Point<double>(crossingTime, crossingValue);

      return crossingTime;
    }


    #endregion

    #region Events
    /// <summary>
    /// Occurs when the collection of cycles is updated.
    /// </summary>
    public event EventHandler CyclesUpdated;
    #endregion

    #region Event handling
    protected virtual void OnCyclesUpdated(EventArgs e)
    {
      // Handlers run on the thread that called Test.
      if (CyclesUpdated != null) CyclesUpdated(this, e);
    }

    #endregion 
  }

}





namespace RennoVex.SignalAnalysis
{
  /// <summary>
  /// Represents a moving average low-pass filter.
  /// </summary>
  public class MovingAverage:IFilter
  {
    #region Declarations
    /// <summary>
    /// Half-width of the window. The average spans index ± this many points.
    /// </summary>
    protected double width;
    protected WidthUnit widthUnit;
    #endregion

    #region Constructors

    public MovingAverage(double width, WidthUnit widthUnit)
    {
      this.width = width;
      this.widthUnit = widthUnit;
    }
    public MovingAverage(double width):
      this(width, WidthUnit.Absolute)
    { }
    public MovingAverage():
      this(1.0, WidthUnit.Absolute)
    { }

    #endregion

    #region Properties
    /// <summary>
    /// Gets or sets the width for averaging.
    /// </summary>
    public double Width
    {
      get
      {
        return width;
      }
      set
      {
        width = value;
      }
    }
    /// <summary>
    /// Gets or sets a value indicating whether width value is specified in x-axis units or in number of data points.
    /// </summary>
    public WidthUnit WidthUnit
    {
      get
      {
        return widthUnit;
      }
      set
      {
        widthUnit = value;
      }
    }

    #endregion

    #region Methods
    /// <summary>
    /// Performs filtration of the input signal.
    /// </summary>
    /// <param name="original">The input signal.</param>
    /// <returns>The filtered signal.</returns>
    public Signal Filter(Signal original)
    {
      Signal filtered = new Signal(original.XScale.Clone(), new double[original.YValues.Count]);
      // In absolute units the width is divided by the sample spacing. Width 0.1 with increment
      // 0.02 gives 5, so each average covers 11 points.
      int pointsCount = (widthUnit == WidthUnit.Absolute) 
        ? (int)System.Math.Round(width/original.XScale.Increment, MidpointRounding.AwayFromZero)
        : (int)width;

      for (int i = 0; i < filtered.YValues.Count; i++ )
        filtered[i] = GetLocalAverage(original.YValues, i, pointsCount);

      return filtered;
    }
    /// <summary>
    /// Calculates the average value in the local neighbourhood of the specified point.
    /// </summary>
    /// <param name="list">The list of values, over which the average is calculated.</param>
    /// <param name="index">The index of the point in the list for which the average is calculated.</param>
    /// <param name="widthInIndices">Width over which, measured in number of points, over which the average is calculated.</param>
    /// <returns>The local average.</returns>
    protected double GetLocalAverage(IList<double> list, int index, int widthInIndices)
    {
      int start = index - widthInIndices;
      int end = index + widthInIndices;
      int count = 0;
      double sum = 0;


      // The window is clipped at the ends. With half-width 5, index 0 averages only 6 points.
      if (start < 0) start = 0;
      if (end >= list.Count) end = list.Count-1;

      for (int i = start; i <= end; i++)
      {
        sum += list[i];
        count++;
      }

      // A negative width leaves the window empty, so count is 0 and the result is NaN.
      return sum / count;
    }
    #endregion
  }
}
