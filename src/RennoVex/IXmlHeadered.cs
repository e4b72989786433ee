using System.Diagnostics.CodeAnalysis;
using System.Xml;

namespace RennoVex
{
    /// <summary>
    /// An interface for objects that have an XML header preceding
    /// other XMl convertible data.
    /// </summary>
    /// <remarks>
    /// The XML header may be used to identify factory objects that may
    /// handle the extra data or to supply information in the case
    /// of that data itself containing the information. For example arrays
    /// have the length specified in the header.
    /// </remarks>
    public interface IXmlHeadered
    {
        /// <summary>
        /// Creates an object's XML header. 
        /// </summary>
        /// <returns>XML element having information in child nodes.</returns>
        XmlElement GetXmlHeader(XmlDocument context);

        /// <summary>
        /// Initialises an object's size,type etc from information in its XML header.
        /// </summary>

        void InitialiseFromXmlHeader(XmlElement xmlHeader);
    }
}
