using System;
using System.Xml;
using RennoVex;

namespace Noise.DataAcquisition
{
  /// <summary>
  /// The number of conversions the EDAQ530 sums into each value it sends,
  /// as the two-bit code the unit takes and reports.
  /// The rule: code c (0 to 3) stands for 2^c conversions (1, 2, 4 or 8), so that
  /// a sum of twelve bit conversions always fits the sixteen bits the unit sends.
  /// </summary>
  public class Averages : IXmlConvertible
  {
    #region Fields

    protected byte code;
    protected int number;

    #endregion

    #region Constructors

    protected Averages(byte code, int number)
    {
      this.code = code;
      this.number = number;
    }

    #endregion

    #region Public members

    /// <summary>
    /// The code the unit takes for this number of averages.
    /// </summary>
    public byte Code
    {
      get { return code; }
    }

    /// <summary>
    /// The number of conversions summed into each value; 0 when undefined.
    /// </summary>
    public int Number
    {
      get { return number; }
    }

    /// <summary>
    /// Gets the averages the unit means by a code (its low two bits).
    /// </summary>
    public static Averages FromCode(byte code)
    {
      // Only the low two bits count, so any byte maps to a valid code: 5 gives code 1, that is 2
      // conversions.
      code = (byte)(code & 3);
      return new Averages(code, 1 << code);
    }

    /// <summary>
    /// Only 1, 2, 4 or 8 are taken. Any other text, including the 0 that Undefined writes, leaves
    /// code and number as they were.
    /// </summary>
    public void FromXml(XmlElement xmlElement)
    {
      if (xmlElement.Name != "Averages")
        throw new ArgumentException("Cannot load Averages from a different xml element.");

      int value;
      if (int.TryParse(xmlElement.InnerXml, out value))
        for (byte c = 0; c < 4; c++)
          if (value == 1 << c)
          {
            code = c;
            number = value;
          }
    }

    public XmlElement ToXml(XmlDocument context)
    {
      XmlElement element = context.CreateElement("Averages");
      element.InnerXml = number.ToString();
      return element;
    }

    public override string ToString()
    {
      return number.ToString();
    }

    #endregion

    #region Predefined values

    public static Averages One
    {
      get { return FromCode(0); }
    }

    /// <summary>
    /// A fresh instance each call, with Number 0 as the mark that the averages are not known.
    /// </summary>
    public static Averages Undefined
    {
      get { return new Averages(0, 0); }
    }

    #endregion
  }
}
