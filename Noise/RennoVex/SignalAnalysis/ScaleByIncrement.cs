/*
 * Describes a linear scale given by point count, step and start value, where each point is the
 * start plus the index times the step. Only these three fields are stored, so EndValue is derived
 * on every read and no setter needs to recompute anything; IsLogarithmic is always false. XML
 * round-trips through a Scale element tagged type ByIncrement.
 */
using System;
using System.Globalization;
using System.Xml;

namespace RennoVex.SignalAnalysis
{
  public class ScaleByIncrement : IScale
  {
    #region Constructors

    public ScaleByIncrement(int count, double increment, double startValue)
    {
      this.count = count;
      this.increment = increment;
      this.startValue = startValue;
    }
    public ScaleByIncrement(int count, double increment):
      this(count, increment, 0.0)
    {}
    /// <summary>
    /// Defaults to 128 points starting at 0 with a step of 1, so EndValue is 127.
    /// </summary>
    public ScaleByIncrement():
      this(128, 1.0, 0)
    { }

    #endregion

    #region Declarations
    protected int count;
    protected double increment;
    protected double startValue;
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

    public double StartValue
    {
      get
      {
        return startValue;
      }
      set
      {
        startValue = value;
      }
    }

    public double EndValue
    {
      get 
      {
        // Example: count 5, step 0.5 and start 1 give 1 + 4 * 0.5 = 3. With count 0, the result is
        // the start minus one step.
        return StartValue + (count - 1) * increment; 
      }
    }

    public double Increment
    {
      get
      {
        return increment;
      }
      set
      {
        increment = value;
      }
    }

    public bool IsLogarithmic
    {
      get 
      {
        return false;
      }
    }
    #endregion

    #region Methods
    public double this[int index]
    {
      get 
      {
        // Indices are not range-checked, so values outside 0 to count - 1 extrapolate linearly.
        return startValue + index * increment;
      }
    }

    public IScale Clone()
    {
      // Name and unit are copied after construction through the object initializer.
      return new ScaleByIncrement(this.count, this.increment, this.startValue) { Name = this.name, Unit = this.unit };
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
      double incrementResult = double.NaN;
      double startResult = double.NaN;
      // Each TryParse result is folded into success with &=. A child that is absent keeps its
      // default of -1 or NaN without clearing success.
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
            // Only Count, StartValue and Increment are read; the EndValue and IsLogarithmic
            // children written by ToXml are ignored, since both are derived.
            case "Increment":
              success &= double.TryParse(node.InnerXml, NumberStyles.Float, CultureInfo.InvariantCulture, out incrementResult);
              break;
          }

      if (success)
      {
        count = countResult;
        increment = incrementResult;
        startValue = startResult;
        name = nameResult;
        unit = unitResult;
      }
      else
      {
        // Any failed parse resets every field to an empty state.
        count = 0;
        increment = double.NaN;
        startValue = double.NaN;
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

      // Signal.FromXml builds a ScaleByIncrement for any type other than ByBounds.
      result.SetAttribute("type", "ByIncrement");

      if (!String.IsNullOrEmpty(name)) result.SetAttribute("name", name);

      if (!String.IsNullOrEmpty(unit)) result.SetAttribute("unit", unit);


      XmlElement node = context.CreateElement("StartValue");
      node.InnerXml = startValue.ToString("R", CultureInfo.InvariantCulture);
      result.AppendChild(node);

      node = context.CreateElement("EndValue");
      // EndValue is written for readers of the XML only; FromXml re-derives it from count and
      // step.
      node.InnerXml = EndValue.ToString("R", CultureInfo.InvariantCulture);
      result.AppendChild(node);

      node = context.CreateElement("Count");
      node.InnerXml = count.ToString();
      result.AppendChild(node);

      node = context.CreateElement("IsLogarithmic");
      // Always writes False, matching the fixed IsLogarithmic property.
      node.InnerXml = IsLogarithmic.ToString();
      result.AppendChild(node);

      node = context.CreateElement("Increment");
      node.InnerXml = increment.ToString("R", CultureInfo.InvariantCulture);
      result.AppendChild(node);

      return result;
    }
    #endregion
  }
}
