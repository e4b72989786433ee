using System;
using System.Collections.Generic;
using System.Xml;
using RennoVex.Core;

namespace Noise.DataAcquisition
{
  /// <summary>
  /// Base for sensors that convert a measured voltage into a quantity. A sensor is stored as a
  /// Sensor element with Name, Quantity and Unit children.
  /// </summary>
  public abstract class Sensor : IXmlConvertible
  {
    protected string name, quantity, unit;

    protected Sensor(string name, string quantity, string unit)
    {
      this.name = name;
      this.quantity = quantity;
      this.unit = unit;
    }

    /// <summary>
    /// Empty strings make GetLabel and GetValueString fall back to "U" and "V".
    /// </summary>
    protected Sensor() : this(String.Empty, String.Empty, String.Empty) { }

    #region Properties ====================================================================

    /// <summary>
    /// Name of the sensor.
    /// </summary>
    public string Name
    {
      get { return name; }
      set { name = value; }
    }

    /// <summary>
    /// Quantity that is measured.
    /// </summary>
    public string Quantity
    {
      get { return quantity; }
      set { quantity = value; }
    }

    /// <summary>
    /// Measurement unit.
    /// </summary>
    public virtual string Unit
    {
      get { return unit; }
      set { unit = value; }
    }

    public virtual string ParameterString
    {
      // Passes a null format array to the derived implementation.
      get { return GetParameterString(null); }
    }

    #endregion ============================================================================

    /// <summary>
    /// Calibrate the sensor
    /// </summary>
    /// <param name="voltageValues">Measured voltages.</param>
    /// <param name="quantityValues">Corresponding measured quantity.</param>
    public abstract void Calibrate(IList<double> voltageValues, IList<double> quantityValues);

    /// <summary>
    /// Recreate a sensor from XML.
    /// </summary>
    /// <param name="xmlElement">XML element to read the sensor from.</param>
    public virtual void FromXml(XmlElement xmlElement)
    {
      // Check if element is a sensor.
      if (xmlElement.Name != "Sensor")
        throw new ArgumentException("Cannot load Sensor data from a different xml element.");

      // Only direct children are read, and a missing child leaves the current value unchanged.
      if (xmlElement.HasChildNodes)
      {
        XmlNode childNode;

        childNode = xmlElement.SelectSingleNode("child::Name");
        if (childNode != null)
          name = childNode.InnerText;

        childNode = xmlElement.SelectSingleNode("child::Quantity");
        if (childNode != null)
          quantity = childNode.InnerText;

        childNode = xmlElement.SelectSingleNode("child::Unit");
        if (childNode != null)
          unit = childNode.InnerText;
      }
    }

    /// <summary>
    /// Returns the default label i.e. {Quantity[Unit]}.
    /// </summary>
    /// <returns>{Quantity[Unit]}.</returns>
    public string GetLabel()
    {
      // Without a quantity the unit is ignored; otherwise a quantity "T" with unit "K" gives "T
      // [K]", and an empty unit gives just "T".
      if (String.IsNullOrEmpty(quantity))
        return "U [V]";

      return quantity + (String.IsNullOrEmpty(unit) ? String.Empty : String.Format(" [{0}]", unit));
    }

    /// <summary>
    /// Returns the quantity that is measured.
    /// </summary>
    /// <param name="voltage">Voltage over the sensor.</param>
    /// <returns></returns>
    public abstract double GetValue(double voltage);

    /// <summary>
    /// Returns an array of quantities that are measured.
    /// </summary>
    /// <param name="voltages">Array of voltages.</param>
    /// <returns></returns>
    public virtual double[] GetValues(double[] voltages)
    {
      // The result has one value per input voltage; a null array throws.
      double[] returnValue = new double[voltages.Length];
      for (int i = 0; i < returnValue.Length; i++)
        returnValue[i] = GetValue(voltages[i]);
      return returnValue;
    }

    public abstract string GetParameterString(params string[] format);

    /// <summary>
    /// Returns a string where the value and the unit are included.
    /// </summary>
    /// <param name="value">Value to be shown.</param>
    /// <param name="format">String format.</param>
    /// <param name="includeQuantity">Whether to include the quantity in the string.</param>
    /// <returns></returns>
    public string GetValueString(double value, string format, bool includeQuantity)
    {
      string returnValue = String.Empty;

      if (includeQuantity)
        returnValue = String.Format("{0} = ", String.IsNullOrEmpty(quantity) ? "U" : quantity);

      // The number is formatted with the current culture. For example, 1.5, "F2", quantity "T",
      // unit "K" and includeQuantity give "T = 1.50 K".
      returnValue += String.Format("{0} {1}", value.ToString(format), String.IsNullOrEmpty(unit) ? "V" : unit);

      return returnValue;
    }

    public abstract Sensor Clone();

    public static Sensor Open(string path)
    {
      XmlDocument document = new XmlDocument();
      // With no resolver, external resources referenced by the file are not fetched while loading.
      document.XmlResolver = null;
      document.Load(path);

      if (document.DocumentElement.Name != "Sensor")
        throw new Exception("Invalid xml element name.") { Data = { { "Expected name", "Sensor" }, { "Received name", document.DocumentElement.Name } } };

      // A missing type attribute makes the indexer return null, so this line throws.
      string type = document.DocumentElement.Attributes["type"].Value;

      Sensor returnValue;

      switch (type)
      {
        case "Linear":
          returnValue = new LinearSensor();
          break;
        case "Thermistor":
          returnValue = new Thermistor();
          break;
        default:
          // An unknown type yields null instead of an exception.
          return null;
      }

      returnValue.FromXml(document.DocumentElement);

      return returnValue;
    }

    public virtual void Save(string path)
    {
      XmlDocument document = new XmlDocument();
      // The declaration must be appended before the root element so it comes first; the file at
      // path is overwritten.
      document.AppendChild(document.CreateXmlDeclaration("1.0", "utf-8", "yes"));
      document.AppendChild(ToXml(document));
      document.Save(path);
    }

    /// <summary>
    /// Serializes the object.
    /// </summary>
    /// <param name="context">XmlDocument to contain serialized object.</param>
    /// <returns>XmlElement with serialized object.</returns>
    public virtual XmlElement ToXml(XmlDocument context)
    {
      // This base element carries no type attribute, which Open requires to load the file back.
      XmlElement returnValue = context.CreateElement("Sensor");

      XmlElement nameEle = context.CreateElement("Name");
      XmlElement quantityEle = context.CreateElement("Quantity");
      XmlElement unitEle = context.CreateElement("Unit");

      nameEle.InnerText = name;
      returnValue.AppendChild(nameEle);

      quantityEle.InnerText = quantity;
      returnValue.AppendChild(quantityEle);

      unitEle.InnerText = unit;
      returnValue.AppendChild(unitEle);

      return returnValue;
    }
  }
}
