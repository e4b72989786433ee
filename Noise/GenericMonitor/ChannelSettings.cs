using System;
using System.Globalization;
using System.Drawing;
using System.Xml;
using RennoVex.Core;
using RennoVex.SignalAnalysis;
using Noise.DataAcquisition;

namespace GenericMonitor
{
    /// <summary>
    /// Settings for a channel within the <see cref="ChannelViewer"/> form.
    /// </summary>
    public class ChannelSettings : IXmlConvertible
    {
        // -----constructor------------------------------------------------------------------

        #region constructor
        public ChannelSettings(string name, bool isActive, Sensor sensor)
        {
            // Sensor may be null; ToXml then leaves out the Sensor element. The level crossing
            // detector starts out null, which also keeps ObjectLength out of the saved file.
            this.name = name;
            this.isActive = isActive;
            this.sensor = sensor;
        }

        /// <summary>Default constructor.</summary>
        public ChannelSettings() : this(string.Empty, false, null) { }
        #endregion

        // -----fields-----------------------------------------------------------------------

        #region fields
        /// <summary>Name of the channel.</summary>
        protected string name;

        /// <summary>Indicates whether or not the channel is active.</summary>
        protected bool isActive;

        /// <summary>Indicates whether or not the channel is autoscaled.</summary>
        protected bool isAutoscaled;

        /// <summary>Monitors the readings for level crossings.</summary>
        protected LevelCrossingDetector levelCrossingDetector;

        /// <summary>
        /// Calculates the value of the measured quantity from the raw value.
        /// </summary>
        protected Sensor sensor;

        /// <summary>Minimum value used in display, in raw units.</summary>
        protected double yMin;

        /// <summary>Maximum value used in display, in raw units.</summary>
        protected double yMax = 5.0;

        /// <summary>
        /// Length of the object passing between detector elements, through which the current is running.
        /// </summary>
        protected double objectLength = 0.1;

        /// <summary>Default colour to use for plotting.</summary>
        protected Color colour = Color.DarkSeaGreen;
        #endregion

        // -----properties-------------------------------------------------------------------

        #region properties
        /// <summary>
        /// Colour used when plotting.
        /// </summary>
        public Color Colour
        {
            get { return colour; }
            set { colour = value; }
        }

        /// <summary>
        /// Name of the channel.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Indicates whether or not the channel is active.
        /// </summary>
        public bool IsActive
        {
            get { return isActive; }
            set { isActive = value; }
        }

        /// <summary>
        /// Indicates whether or not the channel is autoscaled;
        /// if it is not, the legal ranges are determined by <see cref="YMin"/>
        /// and <see cref="YMax"/>.
        /// </summary>
        public bool IsAutoscaled
        {
            get { return isAutoscaled; }
            set { isAutoscaled = value; }
        }

        /// <summary>
        /// Monitors the readings for level crossings.
        /// </summary>
        public LevelCrossingDetector LevelCrossingDetector
        {
            get { return levelCrossingDetector; }
            set { levelCrossingDetector = value; }
        }

        /// <summary>
        /// Calculates the value of the measured quantity from the raw value.
        /// </summary>
        public Sensor Sensor
        {
            get { return sensor; }
            set { sensor = value; }
        }
        
        /// <summary>
        /// Maximum value displayed when autoscaling is off. In raw (unconverted) units.
        /// </summary>
        public double YMax
        {
            get { return yMax; }
            set { yMax = value; }
        }

        /// <summary>
        /// Minimum value displayed when autoscaling is off. In raw (unconverted) units.
        /// </summary>
        public double YMin
        {
            get { return yMin; }
            set { yMin = value; }
        }

        /// <summary>
        /// Length of the current-carrying object. The voltage across 
        /// this length is given by the first-order term in the fit formula.
        /// </summary>
        public double ObjectLength
        {
            get { return objectLength; }
            set { objectLength = value; }
        }
        #endregion

        // -----methods----------------------------------------------------------------------

        #region methods
        #region IXmlConvertible Members
        /// <summary>
        /// Populates properties of this object with data from a given element.
        /// </summary>
        public void FromXml(XmlElement xmlElement)
        {
            // Only the element's own name is checked. The children Name, IsActive, IsAutoscaled,
            // YMin, YMax and Colour must exist, because SelectSingleNode returns null for a
            // missing child and the following line dereferences it.
            if (xmlElement.Name != "ChannelSettings")
            {
                ArgumentException e = new ArgumentException("Invalid element name.");
                e.Data.Add("Expected name", "ChannelSettings");
                e.Data.Add("Received name", xmlElement.Name);
                throw e;
            }

            // Name
            XmlNode selected = xmlElement.SelectSingleNode("child::Name");
            name = selected.InnerText;

            // IsActive
            selected = xmlElement.SelectSingleNode("child::IsActive");
            bool test;
            // bool.TryParse ignores case, so the "True" or "False" written by ToXml reads back.
            // Unparseable text gives true, not the field default of false.
            isActive = bool.TryParse(selected.InnerXml, out test) ? test : true;

            // IsAutoscaled
            selected = xmlElement.SelectSingleNode("child::IsAutoscaled");
            isAutoscaled = bool.TryParse(selected.InnerXml, out test) ? test : true;

            // YMin
            selected = xmlElement.SelectSingleNode("child::YMin");
            double testDouble;
            // The invariant culture matches ToXml, so "0.5" reads the same under any regional
            // setting.
            yMin = double.TryParse(selected.InnerXml, NumberStyles.Float, CultureInfo.InvariantCulture, out testDouble) ? testDouble : 0.0;

            // YMax
            selected = xmlElement.SelectSingleNode("child::YMax");
            // Unparseable text falls back to 0.5, while a new instance starts with 5.0.
            yMax = double.TryParse(selected.InnerXml, NumberStyles.Float, CultureInfo.InvariantCulture, out testDouble) ? testDouble : 0.5;

            // Colour
            selected = xmlElement.SelectSingleNode("child::Colour");
            int colourARGB;
            // Parsed with the current culture, matching the plain ToString in ToXml. Opaque
            // colours have the top bit set and so are stored as negative numbers: alpha 255 with
            // black gives -16777216.
            if (int.TryParse(selected.InnerXml, out colourARGB))
            {
                colour = Color.FromArgb(colourARGB);
            }
            else
            {
                colour = Color.DarkSeaGreen;
            }

            // Sensor
            selected = xmlElement.SelectSingleNode("child::Sensor");            
            if(selected != null)
            {
                // A Sensor element without a type attribute throws here. An unknown type leaves
                // sensor null, so that element is not written back on the next save.
                string type = selected.Attributes["type"].Value;
                switch (type)
                {
                    case "Linear":
                        sensor = new LinearSensor();
                        break;
                    case "Thermistor":
                        sensor = new Thermistor();
                        break;
                    default:
                        sensor = null;
                        break;
                }

                if (sensor != null)
                {
                    sensor.FromXml(selected as XmlElement);
                }
            }
            else
            {
                sensor = null;
            }

            // Object length
            selected = xmlElement.SelectSingleNode("child::ObjectLength");
            // ToXml writes ObjectLength only when a detector exists. A file saved without a
            // detector reloads with 0.1, whatever length was set before.
            if (selected != null)
            {
                objectLength = double.TryParse(selected.InnerXml, NumberStyles.Float, CultureInfo.InvariantCulture, out testDouble) ? testDouble : 0.1;
            }
            else
            {
                objectLength = 0.1;
            }

            // Level crossing detector
            selected = xmlElement.SelectSingleNode("child::LevelCrossingDetector");
            if (selected != null)
            {
                // An instance must exist before its own FromXml can be called on the element.
                levelCrossingDetector = new LevelCrossingDetector(0.0);
                levelCrossingDetector.FromXml(selected as XmlElement);
            }
            else
            {
                levelCrossingDetector = null;
            }
        }

        /// <summary>
        /// Creates a new element for this object and populates it with this object's properties.
        /// </summary>
        public XmlElement ToXml(XmlDocument context)
        {
            XmlElement element = context.CreateElement("ChannelSettings");

            XmlElement nameElement = context.CreateElement("Name");
            XmlElement isActiveElement = context.CreateElement("IsActive");
            XmlElement isAutoscaledElement = context.CreateElement("IsAutoscaled");
            XmlElement yMinElement = context.CreateElement("YMin");
            XmlElement yMaxElement = context.CreateElement("YMax");
            XmlElement objectLengthElement = context.CreateElement("ObjectLength");
            XmlElement colourElement = context.CreateElement("Colour");

            nameElement.InnerText = name;
            element.AppendChild(nameElement);
            isActiveElement.InnerXml = isActive.ToString();
            element.AppendChild(isActiveElement);
            isAutoscaledElement.InnerXml = isAutoscaled.ToString();
            element.AppendChild(isAutoscaledElement);
            yMinElement.InnerXml = yMin.ToString(CultureInfo.InvariantCulture);
            element.AppendChild(yMinElement);
            yMaxElement.InnerXml = yMax.ToString(CultureInfo.InvariantCulture);
            element.AppendChild(yMaxElement);            
            colourElement.InnerXml = colour.ToArgb().ToString();
            // The description attribute is only for people reading the file. FromXml reads just
            // the number.
            colourElement.SetAttribute("description", colour.ToString().Replace("Color", "Colour"));
            element.AppendChild(colourElement);

            // Add the sensor and level crossing detector elements only if they exist.
            if (sensor != null)
            {
                element.AppendChild(sensor.ToXml(context));                
            }

            if (levelCrossingDetector != null)
            {
                // The length is saved only together with the detector. Without a detector it is
                // not saved.
                objectLengthElement.InnerXml = objectLength.ToString(CultureInfo.InvariantCulture);
                element.AppendChild(objectLengthElement);
                element.AppendChild(levelCrossingDetector.ToXml(context));
            }

            return element;
        }
        #endregion
        #endregion
    }
}
