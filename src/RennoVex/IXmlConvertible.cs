/*
 * Contract for loading an object from an XmlElement and writing it as an element created in a
 * given XmlDocument.
 */
using System.Xml;

namespace RennoVex
{
    public interface IXmlConvertible
    {
        void FromXml(XmlElement xmlElement);
        XmlElement ToXml(XmlDocument context);
    }
}
