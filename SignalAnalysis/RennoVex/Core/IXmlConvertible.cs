using System;
using System.Xml;

namespace RennoVex.Core
{
    /// <summary>
    /// Provides methods for converting an instance to/from XML.
    /// </summary>
    public interface IXmlConvertible
    {
        /// <summary>
        /// Initialises values from an <see cref="XmlElement"/> instance.
        /// </summary>
        /// <param name="xmlElement">A <see cref= "XmlElement "/> instance containing the state of an object of type
        /// <see cref="IXmlConvertible"/>.</param>
        /// <exception cref="ArgumentException"><paramref name="xmlElement"/> element is invalid.</exception>
        void FromXml(XmlElement xmlElement);
        /// <summary>
        /// Gets a <see cref="XmlElement"/> instance representing the state of an object of type <see cref="IXmlConvertible"/>.
        /// </summary>
        /// <param name="context">A <see cref="XmlDocument"/> object representing the context in which the result will
        /// be added.</param>
        /// <returns>A <see cref="XmlElement"/> instance representing the state of an object of type <see cref="IXmlConvertible"/>.</returns>
        XmlElement ToXml(XmlDocument context);
    }
}
