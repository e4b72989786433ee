/*
 * Converts raw ADC channel voltages into physical quantities and keeps the sensor's name, quantity
 * and unit. Subclasses supply the conversion, the calibration, cloning and a parameter summary,
 * and add their own XML children to the element that ToXml builds here. Open loads a file, checks
 * that the root is "Sensor", picks LinearSensor or Thermistor from the root's "type" attribute and
 * lets that object read the element through FromXml. Save writes ToXml's output under an XML
 * declaration, so a file it writes carries whatever the subclass adds.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using RennoVex;

namespace Noise.DataAcquisition
{
  /// <summary>
  /// Describes sensors used to convert voltage data recorded from
  /// the ADC channels to real world quantities.
  /// </summary>
  public abstract class Sensor : IXmlConvertible
  {
    #region Fields

    protected string name, quantity, unit;

    #endregion

    #region Constructors

    protected Sensor(string name, string quantity, string unit)
    {
      this.name = name;
      this.quantity = quantity;
      this.unit = unit;
    }

    /// <summary>
    /// Defaults to an unnamed sensor whose unit is "V".
    /// </summary>
    protected Sensor()
      : this(string.Empty, string.Empty, "V")
    { }

    #endregion

    #region Public members

    public string Name { get { return name; } set { name = value; } }
    public string Quantity { get { return quantity; } set { quantity = value; } }
    public virtual string Unit { get { return unit; } set { unit = value; } }
    public virtual string ParameterString { get { return GetParameterString(null); } }

    public virtual void FromXml(XmlElement xmlElement)
    {
      if (xmlElement.Name != "Sensor")
        throw new ArgumentException("Cannot load Sensor data from a different xml element.");

      // Only the children that are present overwrite fields. A missing Name, Quantity or Unit
      // keeps its current value.
      if (xmlElement.HasChildNodes)
      {
        XmlNode node = xmlElement.SelectSingleNode("child::Name");
        if (node != null) name = node.InnerText;

        node = xmlElement.SelectSingleNode("child::Quantity");
        if (node != null) quantity = node.InnerText;

        node = xmlElement.SelectSingleNode("child::Unit");
        if (node != null) unit = node.InnerText;
      }
    }

    public abstract void Calibrate(IList<double> voltageValues, IList<double> quantityValues);

    public abstract Sensor Clone();

    public abstract string GetParameterString(params string[] format);

    /// <summary>
    /// Returns an axis label with quantity and unit included.
    /// </summary>
    public string GetLabel()
    {
      // An empty quantity gives the voltage label whatever the unit is. Quantity "Temperature"
      // with unit "K" gives "Temperature [K]".
      if (string.IsNullOrEmpty(quantity)) return "U [V]";
      return quantity + (string.IsNullOrEmpty(unit) ? string.Empty : string.Format(" [{0}]", unit));
    }

    public abstract double GetValue(double voltage);

    /// <summary>
    /// Converts element by element through GetValue. The result has the same length as the input.
    /// </summary>
    public virtual double[] GetValues(double[] voltages)
    {
      double[] values = new double[voltages.Length];

      for (int i = 0; i < values.Length; i++)
        values[i] = GetValue(voltages[i]);

      return values;
    }

    /// <summary>
    /// Returns a string with quantity, unit and value formatted.
    /// </summary>
    public string GetValueString(double value, string format, bool includeQuantity)
    {
      string str = string.Empty;
      if (includeQuantity)
        str = string.Format("{0} = ", string.IsNullOrEmpty(quantity) ? "U" : quantity);
      // For example, value 1.5, format "f2", includeQuantity true, with empty quantity and unit,
      // gives "U = 1.50 V".
      str += string.Format("{0} {1}", value.ToString(format), string.IsNullOrEmpty(unit) ? "V" : unit);

      return str;
    }

    public static Sensor Open(string path)
    {
      XmlDocument xmlDocument = new XmlDocument();
      // A null resolver stops the document from loading external resources it refers to while it
      // is parsed.
      xmlDocument.XmlResolver = null;
      xmlDocument.Load(path);

      if (xmlDocument.DocumentElement.Name != "Sensor")
      {
        Exception ex = new Exception("Invalid xml element name.");
        ex.Data.Add("Expected name", "Sensor");
        ex.Data.Add("Received name", xmlDocument.DocumentElement.Name);
        throw ex;
      }

      string sensorType = xmlDocument.DocumentElement.Attributes["type"].Value;

      // Any other type value falls through, and the method returns null instead of throwing.
      switch (sensorType)
      {
        case "Linear"      :  { var sensor = new LinearSensor();       sensor.FromXml(xmlDocument.DocumentElement); return sensor; }
        case "Thermistor"  :  { var sensor = new Thermistor();         sensor.FromXml(xmlDocument.DocumentElement); return sensor; }
      }

      return null;
    }

    public virtual void Save(string path)
    {
      XmlDocument xmlDocument = new XmlDocument();
      xmlDocument.AppendChild(xmlDocument.CreateXmlDeclaration("1.0", "utf-8", "yes"));
      // ToXml is virtual, so a subclass's parameter elements and type attribute are written too.
      xmlDocument.AppendChild(this.ToXml(xmlDocument));
      xmlDocument.Save(path);
    }
    
    public virtual XmlElement ToXml(XmlDocument context)
    {
      XmlElement rootNode = context.CreateElement("Sensor");
      XmlElement nameNode = context.CreateElement("Name");
      XmlElement quantityNode = context.CreateElement("Quantity");
      XmlElement unitNode = context.CreateElement("Unit");

      nameNode.InnerText = name;
      rootNode.AppendChild(nameNode);

      quantityNode.InnerText = quantity;
      rootNode.AppendChild(quantityNode);

      unitNode.InnerText = unit;
      rootNode.AppendChild(unitNode);

      return rootNode;
    }

    #endregion
  }
}
