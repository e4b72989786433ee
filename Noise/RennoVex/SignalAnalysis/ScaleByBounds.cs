/*
 * Describes an evenly spaced scale fixed by point count and first and last values, either linear
 * or geometric. A stored increment is the step for linear scales or the ratio for logarithmic
 * ones. Every setter that changes count, bounds or mode recomputes it, and the indexer derives
 * each value from start and increment. FromXml and ToXml round-trip the bounds through a Scale
 * element tagged type ByBounds, which Signal.FromXml uses to pick this class.
 */
using System;
using System.Globalization;
using System.Xml;

namespace RennoVex.SignalAnalysis
{
  public class ScaleByBounds : IScale
  {
    #region Constructors

    public ScaleByBounds(int count, double startValue, double endValue, bool isLogarithmic)
    {
      this.count = count;
      this.startValue = startValue;
      this.endValue = endValue;
      this.isLogarithmic = isLogarithmic;

      // Linear example: count 5 from 0 to 1 gives a step of 0.25. Logarithmic example: count 3
      // from 1 to 100 gives a ratio of 10. A count of 1 makes the divisor zero, so the increment
      // becomes infinite or NaN.
      increment = isLogarithmic ? System.Math.Pow(endValue / startValue, 1.0 / (count - 1)) : (endValue - startValue) / (count - 1);
    }
    public ScaleByBounds(int count, double startValue, double endValue):
      this(count, startValue, endValue, false)
    { }
    /// <summary>
    /// Defaults to 128 linear points from 0 to 1, a step of 1/127.
    /// </summary>
    public ScaleByBounds():
      this(128, 0, 1, false)
    { }

    #endregion
    #region Declarations
    protected int count;
    protected double startValue;
    protected double endValue;
    protected double increment;
    protected bool isLogarithmic;
    protected string name = string.Empty;
    protected string unit = string.Empty;
    #endregion

    #region Properties
    public int Count
    {
      get
      {
        return count;
      }
      set
      {
        count = value;
        // Changing the count keeps the bounds fixed and re-derives the step, so the spacing of the
        // points changes.
        increment = isLogarithmic ? System.Math.Pow(endValue / startValue, 1.0 / (count - 1)) : (endValue - startValue) / (count - 1);
      }
    }

    public string Name
    {
      get
      {
        return name;
      }
      set
      {
        name = value;
      }
    }

    public double StartValue
    {
      get
      {
        return startValue;
      }
      set
      {
        startValue = value;
        increment = isLogarithmic ? System.Math.Pow(endValue / startValue, 1.0 / (count - 1)) : (endValue - startValue) / (count - 1);

      }
    }

    public double EndValue
    {
      get
      {
        return endValue;
      }
      set
      {
        endValue = value;
        increment = isLogarithmic ? System.Math.Pow(endValue / startValue, 1.0 / (count - 1)) : (endValue - startValue) / (count - 1);
      }
    }

    public string Unit
    {
      get
      {
        return unit;
      }
      set
      {
        unit = value;
      }
    }

    public double Increment
    {
      get 
      {
        return increment;
      }
    }

    public bool IsLogarithmic
    {
      get 
      { 
        return isLogarithmic; 
      }
      set
      {
        isLogarithmic = value;
        // Switching mode reinterprets the same bounds, turning the increment from a difference
        // into a ratio.
        increment = isLogarithmic ? System.Math.Pow(endValue / startValue, 1.0 / (count - 1)) : (endValue - startValue) / (count - 1);
      }
    }

    #endregion

    #region Methods
    public double this[int index]
    {
      get
      {
        // Indices are not range-checked, so values outside 0 to count - 1 extrapolate past the
        // bounds. In the logarithmic example, index 2 gives 1 * 10^2 = 100.
        return isLogarithmic ? startValue * System.Math.Pow(increment, index) : startValue + index * increment; 
      }
    }

    public IScale Clone()
    {
      // The constructor recomputes the increment from the copied fields; name and unit are copied
      // after construction.
      return new ScaleByBounds(this.count, this.startValue, this.endValue, this.IsLogarithmic) { Name = this.name, Unit = this.unit };
    }

    public double[] GetValues()
    {
      double[] result = new double[count];

      for (int i = 0; i < count; i++)
        result[i] = this[i];

      return result;
    }



    public void FromXml(XmlElement xmlElement)
    {
      if (xmlElement.Name != "Scale") throw new ArgumentException("Cannot load Scale data from a different xml element.");
      // An element without children leaves the instance unchanged.
      if (!xmlElement.HasChildNodes) return;

      int countResult = -1;
      double startResult = double.NaN;
      double endResult = double.NaN;
      bool logarithmicResult = false;
      // Any failed parse clears success through &=, and values are applied only if all parses
      // succeed. An absent child is simply not parsed, so its default of -1, NaN or false is
      // stored.
      bool success = true;

      string nameResult = xmlElement.GetAttribute("name");
      string unitResult = xmlElement.GetAttribute("unit");


      // Get the properties stored in child nodes
      foreach (XmlNode node in xmlElement.ChildNodes)
        if (node is XmlElement)
          switch (node.Name)
          {
            case "Count":
              success &= int.TryParse(node.InnerXml, out countResult);
              break;
            case "StartValue":
              success &= double.TryParse(node.InnerXml, NumberStyles.Float, CultureInfo.InvariantCulture, out startResult);
              break;
            case "EndValue":
              success &= double.TryParse(node.InnerXml, NumberStyles.Float, CultureInfo.InvariantCulture, out endResult);
              break;
            case "IsLogarithmic":
              success &= bool.TryParse(node.InnerXml, out logarithmicResult);
              break;
          }

      if (success)
      {
        count = countResult;
        startValue = startResult;
        endValue = endResult;
        isLogarithmic = logarithmicResult;
        // The Increment child written by ToXml is not read; the increment is always re-derived
        // here.
        increment = isLogarithmic ? System.Math.Pow(endValue / startValue, 1.0 / (count - 1)) : (endValue - startValue) / (count - 1);
        name = nameResult;
        unit = unitResult;
      }
      else
      {
        // On a parse failure, every field is reset to an empty state rather than kept.
        count = 0;
        startValue = double.NaN;
        endValue = double.NaN;
        isLogarithmic = false;
        increment = double.NaN;
        name = string.Empty;
        unit = string.Empty;
      }

    }

    /// <summary>
    /// Returns an System.Xml.XmlElement instance representing this object.
    /// </summary>
    /// <param name="context">The XmlDocument instance used to build the Xml element.</param>
    /// <returns>The element representing this object.</returns>
    public XmlElement ToXml(XmlDocument context)
    {
      XmlElement result = context.CreateElement("Scale");

      result.SetAttribute("type", "ByBounds");

      if (!String.IsNullOrEmpty(name)) result.SetAttribute("name", name);

      if (!String.IsNullOrEmpty(unit)) result.SetAttribute("unit", unit);


      XmlElement node = context.CreateElement("StartValue");
      // The round-trip R format with the invariant culture lets the doubles parse back to the same
      // values.
      node.InnerXml = startValue.ToString("R", CultureInfo.InvariantCulture);
      result.AppendChild(node);

      node = context.CreateElement("EndValue");
      node.InnerXml = endValue.ToString("R", CultureInfo.InvariantCulture);
      result.AppendChild(node);

      node = context.CreateElement("Count");
      node.InnerXml = count.ToString();
      result.AppendChild(node);

      node = context.CreateElement("IsLogarithmic");
      node.InnerXml = isLogarithmic.ToString();
      result.AppendChild(node);

      node = context.CreateElement("Increment");
      node.InnerXml = increment.ToString("R", CultureInfo.InvariantCulture);
      result.AppendChild(node);


      return result;
    }


    #endregion
  }
}
