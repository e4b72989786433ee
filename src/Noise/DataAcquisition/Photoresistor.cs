/*
 * Converts a voltage read through a voltage divider into luminous intensity with the power law I =
 * Ic·(R/Rc)^exponent, where R is the resistance the divider recovers from the voltage and the
 * reference voltage. Calibrate fits the exponent and Rc to paired voltage and intensity samples in
 * log-log space. ToXml and FromXml round-trip the three model parameters and the
 * reference-resistor flag. The sensor's own divider is stored only when that flag is set;
 * otherwise the shared VoltageDivider.Default is used. Clone copies the parameters and either
 * shares or copies the divider, depending on CloneVoltageDivider.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

using RennoVex;
using RennoVex.Mathematics;

namespace Noise.DataAcquisition
{
    /// <summary>
    /// Derives from Sensor.
    /// </summary>
    public class Photoresistor : Sensor, IResistanceOutput
    {
        protected double exponent;
        protected double characteristicIntensity;
        protected double characteristicResistance;
        protected double referenceVoltage;
        /// <summary>
        /// When false, loading from XML gives the sensor the shared default divider, and ToXml
        /// writes an empty placeholder element instead of the divider.
        /// </summary>
        protected bool hasReferenceResistor;
        /// <summary>
        /// May be the shared VoltageDivider.Default instance, whose reference resistance changes
        /// for every holder when VoltageDivider.DefaultReferenceResistance is set.
        /// </summary>
        protected VoltageDivider voltageDivider;

        private static System.Type type = typeof(Photoresistor);
        /// <summary>
        /// Default exponent.
        /// </summary>
        public static double DefaultExponent = -0.8;
        /// <summary>
        /// Default characteristic intensity.
        /// </summary>
        public static double DefaultCharacteristicIntensity = 10.0;
        /// <summary>
        /// Default characteristic resistance.
        /// </summary>
        public static double DefaultCharacteristicResistance = 24 * 1000.0;
        /// <summary>
        /// Default reference voltage.
        /// </summary>
        public static double DefaultReferenceVoltage = 3.3;

        public static string DefaultName = "Photoresistor";
        public static string DefaultQuantity = "Luminous intensity";
        public static string DefaultUnit = "lux";

        /// <summary>
        /// Hides the inherited member of the same name. While false, a clone holds a reference to
        /// the same divider object, not a copy.
        /// </summary>
        public new static bool CloneVoltageDivider = false;

        /************************************************************************************/

        /// <summary>
        ///     The constructor takes an exponent, a characteristic intensity,
        ///     a characteristic resistance, a reference voltage and the voltage divider
        ///     the sensor is read through.</summary>
        /// <remarks>
        ///     <para>
        ///         The characteristic intensity is the intensity
        ///         that produces the characteristic resistance.</para>
        /// </remarks>
        public Photoresistor(string name, string quantity, string unit, double exponent, double characteristicIntensity, double characteristicResistance, double referenceVoltage, bool hasReferenceResistor, VoltageDivider voltageDivider) :
            base(name, quantity, unit)
        {
            this.exponent = exponent;
            this.characteristicIntensity = characteristicIntensity;
            this.characteristicResistance = characteristicResistance;
            this.referenceVoltage = referenceVoltage;
            this.hasReferenceResistor = hasReferenceResistor;
            this.voltageDivider = voltageDivider;
        }
        public Photoresistor(double exponent, double characteristicIntensity, double characteristicResistance, double referenceVoltage, bool hasReferenceResistor, VoltageDivider voltageDivider) :
            this(DefaultName, DefaultQuantity, DefaultUnit, exponent, characteristicIntensity, characteristicResistance, referenceVoltage, hasReferenceResistor, voltageDivider)
        {
        }
        public Photoresistor() :
            this(DefaultName, DefaultQuantity, DefaultUnit, DefaultExponent, DefaultCharacteristicIntensity, DefaultCharacteristicResistance, DefaultReferenceVoltage, false, VoltageDivider.Default)
        {
        }

        public double Exponent
        {
            get { return exponent; }
            set { exponent = value; }
        }
        public double CharacteristicIntensity
        {
            get { return characteristicIntensity; }
            set { characteristicIntensity = value; }
        }
        public double CharacteristicResistance
        {
            get { return characteristicResistance; }
            set { characteristicResistance = value; }
        }
        public bool HasReferenceResistor
        {
            get { return hasReferenceResistor; }
            set { hasReferenceResistor = value; }
        }
        public double ReferenceVoltage
        {
            get { return referenceVoltage; }
            set { referenceVoltage = value; }
        }
        public VoltageDivider VoltageDivider
        {
            get { return voltageDivider; }
            set { voltageDivider = value; }
        }

        /// <summary>
        /// Fits the model in log form, ln I = ln Ic + exponent·(ln R − ln Rc): the slope becomes
        /// the exponent, and Rc is solved from the intercept. Pairs beyond the shorter list are
        /// ignored. Zero intensities or resistances give negative infinity from Math.Log, and
        /// negative ones give NaN, which then flow into the fit.
        /// </summary>
        public override void Calibrate(IList<double> voltageValues, IList<double> quantityValues)
        {
            double[] logResistances;
            double[] logIntensities;
            double logCharacteristicIntensity;
            int count;
            LinearFitResults fit;

            logCharacteristicIntensity = Math.Log(Photoresistor.DefaultCharacteristicIntensity);
            count = Math.Min(voltageValues.Count, quantityValues.Count);

            logResistances = new double[count];
            logIntensities = new double[count];

            // Ic is pinned to the default instead of fitted, because one intercept cannot fix both
            // Ic and Rc. Only the exponent and Rc are free.
            characteristicIntensity = Photoresistor.DefaultCharacteristicIntensity;

            for (int index = 0; index < count; ++index)
            {
                logIntensities[index] = Math.Log(quantityValues[index]);
                logResistances[index] = Math.Log(voltageDivider.GetResistance(voltageValues[index], referenceVoltage));
            }

            fit = Statistics.GetLinearFit(logResistances, logIntensities);

            exponent = fit.Slope;
            // The intercept equals ln Ic − exponent·ln Rc. Example with Ic 10, exponent −0.8, Rc
            // 24000: the intercept is 2.3026 + 0.8·10.0858 = 10.371, and (2.3026 − 10.371)/(−0.8)
            // = 10.0858, whose exponential gives back 24000.
            characteristicResistance = Math.Exp((logCharacteristicIntensity - fit.Intercept) / exponent);
        }
        public override Sensor Clone()
        {
            return new Photoresistor(name, quantity, unit, exponent, characteristicIntensity, characteristicResistance, referenceVoltage, hasReferenceResistor, CloneVoltageDivider && voltageDivider != null ? voltageDivider.Clone() : voltageDivider);
        }

        public override void FromXml(XmlElement xmlElement)
        {
            XmlNode xmlNode;
            double value;

            base.FromXml(xmlElement);

            // Rejects XML written for another sensor type, carrying the expected and received
            // names in the exception's Data.
            if (xmlElement.Attributes["type"].Value != type.Name)
            {
                System.Exception e = new System.ArgumentException("Invalid sensor type.");
                e.Data.Add("Expected type", type.Name);
                e.Data.Add("Received type", xmlElement.Attributes["type"].Value);
                throw e;
            }

            // With no child elements, every field keeps its current value. Otherwise each missing
            // or unparsable child resets its field to the static default.
            if (xmlElement.HasChildNodes)
            {
                //exponent
                xmlNode = xmlElement.SelectSingleNode("child::Exponent");
                if (xmlNode != null && RobustParser.TryParse(xmlNode.InnerXml, out value))
                    exponent = value;
                else
                    exponent = DefaultExponent;

                //characteristic intensity
                xmlNode = xmlElement.SelectSingleNode("child::CharacteristicIntensity");
                if (xmlNode != null && RobustParser.TryParse(xmlNode.InnerXml, out value))
                    characteristicIntensity = value;
                else
                    characteristicIntensity = DefaultCharacteristicIntensity;

                //characteristic resistance
                xmlNode = xmlElement.SelectSingleNode("child::CharacteristicResistance");
                if (xmlNode != null && RobustParser.TryParse(xmlNode.InnerXml, out value))
                    characteristicResistance = value;
                else
                    characteristicResistance = DefaultCharacteristicResistance;

                //reference resistor
                xmlNode = xmlElement.SelectSingleNode("child::HasReferenceResistor");
                if (xmlNode != null && bool.TryParse(xmlNode.InnerXml, out bool boolValue))
                    hasReferenceResistor = boolValue;
                else
                    hasReferenceResistor = false;

                //voltage divider
                xmlNode = xmlElement.SelectSingleNode("child::VoltageDivider");
                // The divider is read only when the flag is set and the element has content.
                // Otherwise the shared default is taken, which matches the empty placeholder ToXml
                // writes for a sensor without its own resistor.
                if (hasReferenceResistor && xmlNode != null && !string.IsNullOrEmpty(xmlNode.InnerXml))
                {
                    voltageDivider = new VoltageDivider();
                    voltageDivider.FromXml(xmlNode as XmlElement);
                }
                else
                    voltageDivider = VoltageDivider.Default;
            }
        }
        /// <summary>
        /// Up to three formats: the exponent, the characteristic intensity, and the characteristic
        /// resistance (also used for the reference resistance). Absent entries fall back to f2, f2
        /// and f0.
        /// </summary>
        public override string GetParameterString(params string[] format)
        {
            string sFormat0 = format != null && format.Length > 0 ? format[0] : "f2";
            string sFormat1 = format != null && format.Length > 1 ? format[1] : "f2";
            string sFormat2 = format != null && format.Length > 2 ? format[2] : "f0";

            string result;

            result = string.Format("Exponent: {0}", exponent.ToString(sFormat0));
            result += Environment.NewLine;

            result += string.Format("Characteristic intensity: {0} {1}", characteristicIntensity.ToString(sFormat1), unit);
            result += Environment.NewLine;

            result += string.Format("Characteristic resistance: {0} Ω", characteristicResistance.ToString(sFormat2));

            if (hasReferenceResistor)
            {
                result += Environment.NewLine;
                result += string.Format("Reference resistance: {0} Ω", voltageDivider.ReferenceResistance.ToString(sFormat2));
            }

            return result;
        }
        /// <summary>
        /// Example with the defaults and a 10000 Ω divider not at ground: 1.65 V of 3.3 V gives R =
        /// 10000; (10000/24000)^−0.8 ≈ 2.01, so about 20.1 lux. Lower resistance gives higher
        /// intensity because the exponent is negative.
        /// </summary>
        public override double GetValue(double voltage)
        {
            return characteristicIntensity * Math.Pow(voltageDivider.GetResistance(voltage, referenceVoltage) / characteristicResistance, exponent);
        }
        /// <summary>
        /// Numbers are written in the invariant culture so RobustParser reads them back on any
        /// locale. The reference voltage is neither written here nor read in FromXml, so it keeps
        /// the instance's current value.
        /// </summary>
        public override XmlElement ToXml(XmlDocument context)
        {
            XmlElement xmlElement;
            XmlElement xmlSubelement;

            xmlElement = base.ToXml(context);

            xmlSubelement = context.CreateElement("Exponent");
            xmlElement.SetAttribute("type", type.Name);
            xmlSubelement.InnerXml = exponent.ToString(CultureInfo.InvariantCulture);
            xmlElement.AppendChild(xmlSubelement);

            xmlSubelement = context.CreateElement("CharacteristicIntensity");
            xmlSubelement.InnerXml = characteristicIntensity.ToString(CultureInfo.InvariantCulture);
            xmlElement.AppendChild(xmlSubelement);

            xmlSubelement = context.CreateElement("CharacteristicResistance");
            xmlSubelement.InnerXml = characteristicResistance.ToString(CultureInfo.InvariantCulture);
            xmlElement.AppendChild(xmlSubelement);

            xmlSubelement = context.CreateElement("HasReferenceResistor");
            // bool.ToString gives True or False, which bool.TryParse in FromXml accepts.
            xmlSubelement.InnerXml = hasReferenceResistor.ToString();
            xmlElement.AppendChild(xmlSubelement);

            if (hasReferenceResistor)
            {
                // The divider writes an element named VoltageDivider, the name FromXml looks up.
                // The source attribute is "sensor" here and "device" on the empty placeholder.
                xmlSubelement = voltageDivider.ToXml(context);
                xmlSubelement.SetAttribute("source", "sensor");
            }
            else
            {
                xmlSubelement = context.CreateElement("VoltageDivider");
                xmlSubelement.SetAttribute("source", "device");
            }
            xmlElement.AppendChild(xmlSubelement);

            return xmlElement;
        }
    }
}
