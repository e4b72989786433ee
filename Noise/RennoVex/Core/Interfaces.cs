using System.Xml;

namespace RennoVex.Core
{
  /// <summary>
  /// Defines methods to support the binding of classes to XML elements.
  /// </summary>
  public interface IXmlConvertible
  {
    /// <summary>
    /// Populates this instance with the data contained in the System.Xml.XmlElement instance.
    /// </summary>
    /// <param name="xmlElement">The source element from which the object is deserialized.</param>
    void FromXml(XmlElement xmlElement);
    /// <summary>
    /// Returns an System.Xml.XmlElement instance representing this object.
    /// </summary>
    /// <param name="context">The XmlDocument instance used to build the Xml element.</param>
    /// <returns>An System.Xml.XmlElement instance representing this object.</returns>
    XmlElement ToXml(XmlDocument context);
  }
}
