/*
 * Converts a voltage measured on a two-resistor divider into the resistance of the other resistor,
 * given the reference resistance and the reference voltage, using one of two formulas chosen by
 * referenceAtGround. One static default instance is shared by callers that don't supply their own
 * divider, and setting DefaultReferenceResistance updates that shared instance in place. ToXml and
 * FromXml save and restore the reference resistance and the orientation flag.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using RennoVex;

namespace Noise.DataAcquisition
{
    /// <summary>
    /// Represents a voltage divider with a reference resistor.
    /// </summary>
    public class VoltageDivider : IXmlConvertible
    {
        protected static double defaultReferenceResistance = 10000.0;
        /// <summary>
        /// Static initializers run in textual order, so this must stay below
        /// defaultReferenceResistance; moved above it, the default divider would be built with 0.
        /// </summary>
        protected static VoltageDivider defaultVoltageDivider = new VoltageDivider(defaultReferenceResistance, false);

        protected static System.Type type = typeof(VoltageDivider);

        protected double referenceResistance;
        protected bool referenceAtGround;
        
        public VoltageDivider(double referenceResistance, bool referenceAtGround)
        {
            this.referenceResistance = referenceResistance;
            this.referenceAtGround = referenceAtGround;
        }
        public VoltageDivider(double referenceResistance) :
            this(referenceResistance, false)
        {
        }
        public VoltageDivider() :
            this(defaultReferenceResistance, false)
        {
        }

        public static double DefaultReferenceResistance
        {
            get { return defaultReferenceResistance; }
            // Writes both the static value and the shared instance, so every object holding
            // Default sees the new resistance at once. Dividers already built by the parameterless
            // constructor keep their old value.
            set { defaultVoltageDivider.referenceResistance = defaultReferenceResistance = value; }
        }
        public static VoltageDivider Default
        {
            get { return defaultVoltageDivider; }
        }

        public double ReferenceResistance
        {
            get { return referenceResistance; }
        }

        public VoltageDivider Clone()
        {
            return new VoltageDivider(referenceResistance, referenceAtGround);
        }
        public void FromXml(XmlElement xmlElement)
        {
            XmlNode xmlNode;
            double value;
            
            // Only an element named VoltageDivider is accepted; the expected and received names go
            // into the exception's Data.
            if (xmlElement.Name != type.Name)
            {
                System.Exception e = new System.ArgumentException("Invalid element name.");
                e.Data.Add("Expected name", type.Name);
                e.Data.Add("Received name", xmlElement.Name);
                throw e;
            }

            // A missing or unparsable child takes the current static default resistance, not the
            // value this instance had.
            xmlNode = xmlElement.SelectSingleNode("child::ReferenceResistance");
            if (xmlNode != null && RobustParser.TryParse(xmlNode.InnerXml, out value))
                referenceResistance = value;
            else
                referenceResistance = defaultReferenceResistance;

            xmlNode = xmlElement.SelectSingleNode("child::ReferenceAtGround");
            if (xmlNode != null && bool.TryParse(xmlNode.InnerXml, out bool boolValue))
                referenceAtGround = boolValue;
            else
                referenceAtGround = false;
        }
        /// <summary>
        /// Example with 10000 Ω and 3.3 V at 1.1 V: not at ground gives 10000·1.1/2.2 = 5000, and
        /// at ground gives 10000·2.2/1.1 = 20000. A voltage equal to the reference (or 0 at ground)
        /// divides by zero and yields an infinity or NaN.
        /// </summary>
        public double GetResistance(double voltage, double referenceVoltage)
        {
            if (!referenceAtGround)
                return referenceResistance * voltage / (referenceVoltage - voltage);
            else
                return referenceResistance * (referenceVoltage - voltage) / voltage;
        }
        public double[] GetResistances(IList<double> voltages, double referenceVoltage)
        {
            double[] resistances;

            // A null list yields null instead of an empty array.
            if (voltages == null)
                return null;

            resistances = new double[voltages.Count];

            // Same formulas as GetResistance, with the orientation test taken once outside the
            // loop.
            if (referenceAtGround)
            {
                for (int index = 0; index < resistances.Length; ++index)
                    resistances[index] = referenceResistance * (referenceVoltage - voltages[index]) / voltages[index];
            }
            else
            {
                for (int index = 0; index < resistances.Length; ++index)
                    resistances[index] = referenceResistance * voltages[index] / (referenceVoltage - voltages[index]);
            }

            return resistances;
        }
        public XmlElement ToXml(XmlDocument context)
        {
            XmlElement xmlElement;
            XmlElement xmlSubelement;

            xmlElement = context.CreateElement(type.Name);

            xmlSubelement = context.CreateElement("ReferenceResistance");
            // The type attribute goes on the outer element, and the unit attribute goes on the
            // resistance child.
            xmlElement.SetAttribute("typeName", type.FullName);
            xmlSubelement.SetAttribute("unit", "Ω");
            xmlSubelement.InnerXml = referenceResistance.ToString(CultureInfo.InvariantCulture);
            xmlElement.AppendChild(xmlSubelement);

            xmlSubelement = context.CreateElement("ReferenceAtGround");
            xmlSubelement.InnerXml = referenceAtGround.ToString();
            xmlElement.AppendChild(xmlSubelement);

            return xmlElement;
        }
    }
}
