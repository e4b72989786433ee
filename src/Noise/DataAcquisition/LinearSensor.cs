/*
 * Turns a voltage into a quantity with a straight line, value = intercept + slope × voltage, and
 * saves those two numbers as child elements of the base Sensor XML. The "type" attribute written
 * by ToXml is the one Sensor.Open uses to choose this class, and FromXml checks it again before
 * reading the numbers back.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Globalization;
using RennoVex.Mathematics;

namespace Noise.DataAcquisition
{
  public class LinearSensor : Sensor
  {
    #region Fields

    protected double intercept, slope;

    #endregion

    #region Constructors

    public LinearSensor(string name, string quantity, string unit, double intercept, double slope)
      : base(name, quantity, unit)
    {
      this.intercept = intercept;
      this.slope = slope;
    }

    /// <summary>
    /// Empty name and quantity with unit "V", so a sensor built this way labels its output as a
    /// voltage.
    /// </summary>
    public LinearSensor(double intercept, double slope)
      : this(string.Empty, string.Empty, "V", intercept, slope) 
    { }

    /// <summary>
    /// Intercept 0 and slope 1 make GetValue return the voltage unchanged until FromXml or
    /// Calibrate replaces them.
    /// </summary>
    public LinearSensor()
      : this(0, 1) 
    { }

    #endregion

    #region Public members

    /// <summary>
    /// V0
    /// </summary>
    public double Intercept { get { return intercept; } set { intercept = value; } }
    /// <summary>
    /// Quantity/Volt
    /// </summary>
    public double Slope { get { return slope; } set { slope = value; } }

    public override void Calibrate(IList<double> voltageValues, IList<double> quantityValues)
    {
      // Voltages are passed as the x values and quantities as the y values, so the fitted slope is
      // quantity per volt.
      var fit = Statistics.GetLinearFit(voltageValues, quantityValues);
      intercept = fit.Intercept;
      slope     = fit.Slope;
    }

    public override Sensor Clone()
    {
      return new LinearSensor(name, quantity, unit, intercept, slope);
    }

    public override void FromXml(XmlElement xmlElement)
    {
      base.FromXml(xmlElement);

      // The base call has already checked that the element is named "Sensor"; this check rejects
      // sensor XML of any other subclass.
      if (xmlElement.Attributes["type"].Value != "Linear")
      {
        Exception ex = new ArgumentException("Invalid sensor type.");
        ex.Data.Add("Expected type", "Linear");
        ex.Data.Add("Received type", xmlElement.Attributes["type"].Value);
        throw ex;
      }

      // With no child elements, intercept and slope keep their current values; a value that fails
      // to parse becomes NaN instead.
      if (xmlElement.HasChildNodes)
      {
        XmlNode node = xmlElement.SelectSingleNode("child::Intercept");
        double d;
        intercept = RennoVex.RobustParser.TryParse(node.InnerXml, out d) ? d : double.NaN;

        node = xmlElement.SelectSingleNode("child::Slope");
        slope = RennoVex.RobustParser.TryParse(node.InnerXml, out d) ? d : double.NaN;
      }
    }

    public override string GetParameterString(params string[] format)
    {
      string fIntcpt = format != null && format.Length > 0 ? format[0] : "g3";
      string fSlope = format != null && format.Length > 1 ? format[1] : "g3";
      // For example, intercept 0.5, slope 2 and unit "K" give "Intercept: 0.5 K" and then "Slope:
      // 2 (K)/V" on the next line.
      string str = string.Format("Intercept: {0}", intercept.ToString(fIntcpt));
      if (!string.IsNullOrEmpty(unit)) str += string.Format(" {0}", unit);
      str += Environment.NewLine;
      str += string.Format("Slope: {0}", slope.ToString(fSlope));
      str += !string.IsNullOrEmpty(unit) ? string.Format(" ({0})/V", unit) : " 1/V";

      return str;
    }

    public override double GetValue(double voltage)
    {
      return intercept + slope * voltage;
    }

    public override XmlElement ToXml(XmlDocument context)
    {
      XmlElement rootNode = base.ToXml(context);
      XmlElement intcptNode = context.CreateElement("Intercept");
      XmlElement slopeNode = context.CreateElement("Slope");

      rootNode.SetAttribute("type", "Linear");

      intcptNode.SetAttribute("unit", unit);
      // The invariant culture keeps the decimal separator fixed, so a file saved under one locale
      // parses under another.
      intcptNode.InnerXml = intercept.ToString(CultureInfo.InvariantCulture);
      rootNode.AppendChild(intcptNode);

      slopeNode.SetAttribute("unit", string.IsNullOrEmpty(unit) ? "1/V" : string.Format("({0})/V", unit));
      slopeNode.InnerXml = slope.ToString(CultureInfo.InvariantCulture);
      rootNode.AppendChild(slopeNode);

      return rootNode;
    }
    
    #endregion
  }
}
