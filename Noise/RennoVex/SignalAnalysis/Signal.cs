using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using RennoVex.Core;

namespace RennoVex.SignalAnalysis
{
  /// <summary>
  /// Represents a signal in the format of y = f(x).
  /// </summary>
  public class Signal:IXmlConvertible
  {
    #region Constructors

    /// <summary>
    /// Both references are stored as given. Callers' later changes to the list show in the signal.
    /// </summary>
    public Signal(IScale xScale, IList<double> yValues)
    {
      this.xScale = xScale;
      this.yValues = yValues;
    }
    /// <summary>
    /// Leaves scale and values null. GetMean, Reciprocal and the operators need both set before
    /// use.
    /// </summary>
    public Signal():
      this(null, null)
    { }

    #endregion
    #region Declarations
    protected IScale xScale;
    protected IList<double> yValues;
    #endregion

    #region Properties
    /// <summary>
    /// Gets or sets a scale for the x values.
    /// </summary>
    public IScale XScale
    {
      get
      {
        return xScale;
      }
      set
      {
        xScale = value;
      }
    }
    /// <summary>
    /// Gets or sets the y values of the signal
    /// </summary>
    public IList<double> YValues
    {
      get
      {
        return yValues;
      }
      set
      {
        yValues = value;
      }
    }
    /// <summary>
    /// Gets or sets a specific y-value of the signal (same as myFunction[index]).
    /// </summary>
    /// <param name="index">The index value.</param>
    /// <returns>The y-value for the specific index.</returns>
    public double this[int index]
    {
      get
      {
        return yValues[index];
      }
      set
      {
        yValues[index] = value;
      }
    }
    #endregion

    #region Instance methods
    /// <summary>
    /// Gets the mean y-value of the signal.
    /// </summary>
    public double GetMean()
    {
      // An empty signal has mean NaN rather than a division by zero.
      if (yValues.Count == 0) return double.NaN;

      double result = 0;

      foreach (double val in yValues)
        result += val;

      result /= yValues.Count;

      return result;
    }
    /// <summary>
    /// Returns a Signal with the y-values equal to reciprocals to those for this instance.
    /// </summary>
    /// <returns>The Signal with the y-values equal to reciprocals to those for this instance.</returns>
    public Signal Reciprocal()
    {
      Signal result = new Signal();

      result.xScale = this.xScale.Clone();
      // The result holds a fixed-size array. Indexed writes work, but adding or removing elements
      // does not.
      result.yValues = new double[this.yValues.Count];

      for (int i = 0; i < this.yValues.Count; i++)
        result.yValues[i] = 1.0/this.yValues[i];

      return result;
    }
    /// <summary>
    /// Returns a Signal with its mean substracted from each point.
    /// </summary>
    /// <returns>The Signal with its mean substracted.</returns>
    public Signal SubtractMean()
    {
      return this - GetMean();
    }


    public void FromXml(XmlElement xmlElement)
    {
      if (xmlElement.Name != "Signal") throw new ArgumentException("Cannot load Signal data from a different xml element.");
      // An element with no children keeps the current scale and values.
      if (!xmlElement.HasChildNodes) return;


      foreach (XmlNode node in xmlElement.ChildNodes)
        if (node is XmlElement)
          switch (node.Name)
          {
            case "Scale":
              // "ByBounds" selects ScaleByBounds. Any other type value falls back to
              // ScaleByIncrement.
              switch (node.Attributes["type"].Value)
              {
                case "ByBounds":
                  xScale = new ScaleByBounds();
                  break;
                default:
                  xScale = new ScaleByIncrement();
                  break;
              }
              
              // A fresh scale is built before loading, so nothing carries over from the previous
              // scale.
              xScale.FromXml(node as XmlElement);
              break;


            case "Data":
              yValues = ConversionTools.GetDoubleList(Convert.FromBase64String(node.InnerXml));
              break;
          }
    }
    /// <summary>
    /// Returns an System.Xml.XmlElement instance representing this object.
    /// </summary>
    /// <param name="context">The XmlDocument instance used to build the Xml element.</param>
    /// <returns>The element representing this object.</returns>
    public XmlElement ToXml(XmlDocument context)
    {
      XmlElement result = context.CreateElement("Signal");



      // If either part is unset, a bare Signal element is written. Reading it back with FromXml
      // changes nothing.
      if (xScale == null) return result;
      if (yValues == null) return result;

      XmlElement node = xScale.ToXml(context);
      result.AppendChild(node);

      node = context.CreateElement("Data");
      node.SetAttribute("count", yValues.Count.ToString());
      node.SetAttribute("binaryEncoding", "Base64");
      // Line breaks every 76 characters keep long data readable. Convert.FromBase64String skips
      // the whitespace on reading.
      node.InnerXml = Convert.ToBase64String(ConversionTools.GetBytes(yValues), Base64FormattingOptions.InsertLineBreaks);

      result.AppendChild(node);

      return result;
    }
    #endregion
    #region Static methods
    /// <summary>
    /// Averages the signals in the provided list to calculate a compound Signal.
    /// </summary>
    /// <param name="signals">The signal list.</param>
    /// <returns>The averaged signal.</returns>
    public static Signal Average(IList<Signal> signals)
    {
      if (signals == null) throw new NullReferenceException();
      if (signals.Count < 1) throw new InvalidOperationException("The list of signals is empty.");
      
      // Scale and length come from the first signal. Longer signals are cut to that length. A
      // shorter signal adds nothing to the tail, but every point is still divided by the full
      // count. For lengths 3 and 2, the last point becomes a/2.
      Signal result = new Signal(signals[0].XScale.Clone(), new double[signals[0].YValues.Count]);

      for (int i = 0; i < signals.Count; i++)
        for (int j = 0; j < result.yValues.Count && j < signals[i].yValues.Count; j++ )
        result[j] += signals[i][j];

      return result/signals.Count;
    }
    /// <summary>
    /// Returns a Signal with y-values mapped to the 0.0 to 1.0 interval.
    /// </summary>
    /// <param name="signal">The signal to be normalised.</param>
    /// <returns>The normalised signal.</returns>
    public static Signal Normalise(Signal signal)
    {
      // The extremes start at opposite ends, so the first sample sets both.
      double min = double.MaxValue;
      double max = double.MinValue;
      double span;

      for (int i = 0; i < signal.YValues.Count; i++)
      {
        if (signal[i] < min) min = signal[i];
        if (signal[i] > max) max = signal[i];
      }
      span = max-min;
      // Values 2..6 give span 4, so (v - 2) / 4 maps them to 0..1. A constant signal has span 0
      // and becomes all zeros.
      return (span > 0 ? 1/span : 1) * (signal - min);
    }
    #endregion
    #region Operator overloading
    public static Signal operator -(Signal signal)
    {
      Signal result = new Signal();

      result.xScale = signal.xScale.Clone();
      result.yValues = new double[signal.yValues.Count];

      for (int i = 0; i < signal.yValues.Count; i++)
        result.yValues[i] = -signal.yValues[i];

      return result;
    }

    public static Signal operator +(Signal signal, double d)
    {
      Signal result = new Signal();

      result.xScale = signal.xScale.Clone();
      result.yValues = new double[signal.yValues.Count];

      for (int i = 0; i < signal.yValues.Count; i++)
        result.yValues[i] = signal[i] + d;

      return result;
    }
    public static Signal operator +(double d, Signal signal)
    {
      return signal + d;
    }

    public static Signal operator -(Signal signal, double d)
    {
      return signal + -d;
    }
    public static Signal operator -(double d, Signal signal)
    {
      // d - signal is computed as d + (-signal). This allocates two intermediate signals.
      return d + -signal;
    }

    public static Signal operator *(double d, Signal signal)
    {
      Signal result = new Signal();

      result.xScale = signal.xScale.Clone();
      result.yValues = new double[signal.yValues.Count];

      for (int i = 0; i < signal.yValues.Count; i++)
        result.yValues[i] = signal[i] * d;

      return result;
    }
    public static Signal operator *(Signal signal, double d)
    {
      return d * signal;
    }

    public static Signal operator /(Signal signal, double d)
    {
      Signal result = new Signal();

      result.xScale = signal.xScale.Clone();
      result.yValues = new double[signal.yValues.Count];

      for (int i = 0; i < signal.yValues.Count; i++)
        result.yValues[i] = signal[i] / d;

      return result;
    }
    public static Signal operator /(double d, Signal signal)
    {
      // d / signal is computed as d * (1 / y) point by point. A zero y gives an infinite result
      // there.
      return d * signal.Reciprocal();
    }
    #endregion

  }
}
