using Noise.DataAcquisition;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using RennoVex;
namespace Edaq530Tools {
    /// <summary>
    /// Class handling measurement settings for Edaq530, exposes xml save/restore methods.
    /// </summary>
    public class Measurement : RennoVex.IXmlConvertible {
        protected List<ChannelSettings> channels;
        protected string xScaleTitle = "t [s]";
        protected int xScalePoints = 100;
        protected double samplingFrequency = 100.0f;
        protected Averages averages = Averages.One;
        protected int dataBufferSize = 100000;
        /// <summary>
        /// Stores the refresh interval in miliseconds
        /// </summary>
        protected int refreshInterval = 100;

        /// <summary>
        /// Initializes a new instance of the <see cref="Measurement" /> class.
        /// </summary>
        public Measurement() {
            // Starts with three channels, which FromXml then overwrites index by index. Capacity
            // and count both match the three defaults.
            channels = new List<ChannelSettings>(3);
            //Add default channels
            channels.Add(new ChannelSettings("A", true, null));
            channels.Add(new ChannelSettings("B", true, null));
            channels.Add(new ChannelSettings("C", true, null));
        }
        /// <summary>
        /// Gets or sets the value used for measurment averaging.
        /// </summary>
        /// <value>
        /// The averages value.
        /// </value>
        public Averages Averages {
            get { return averages; }
            set { averages = value; }
        }

        #region  Indexer
        /// <summary>
        /// Gets or sets the <see cref="ChannelSettings"/> at the specified index.
        /// </summary>
        public ChannelSettings this[int index] {
            get { return channels[index]; }
            set { channels[index] = value; }
        }
        #endregion // Indexer.

        /// <summary>
        /// Gets the capacity of the ring buffer.
        /// </summary>
        /// <value>The buffer capacity.</value>
        public int DataBufferSize {
            get { return dataBufferSize; }
            set { dataBufferSize = value; }
        }
        /// <summary>
        /// Gets the refresh interval in miliseconds.
        /// </summary>
        /// <value>The refresh interval in miliseconds.</value>
        public int RefreshInterval {
            get { return refreshInterval; }
            set {
            refreshInterval = value;
            }
        }
        /// <summary>
        /// Gets the sampling frequency in Hz.
        /// </summary>
        /// <value>The sampling frequency.</value>
        public double SamplingFrequency {
            get { return samplingFrequency; }
            set { samplingFrequency = value; }
        }
        /// <summary>
        /// Gets the title of X scale.
        /// </summary>
        /// <value>The title.</value>
        public string XScaleTitle {
            get { return xScaleTitle; }
            set { xScaleTitle = value; }
        }
        /// <summary>
        /// Gets or sets the number of points on the X scale
        /// </summary>
        /// <value>The number of points.</value>
        public int XScalePoints {
            get { return xScalePoints; }
            set { xScalePoints = value; }
        }

        #region Methods
        /// <summary>
        /// Loads the measurement settings from specified xml element.
        /// </summary>
        /// <param name="xmlElement">The XML element.</param>
        public void FromXml(XmlElement xmlElement) {
            XmlNode meas;

            // SamplingFrequency, RefreshInterval, XScale/Title, XScale/Points and DataBufferSize
            // must be present, because their nodes are dereferenced directly. Only Averages may be
            // absent, and then the current averages value stays.
            XmlNodeList channelSettings = xmlElement.SelectNodes("child::ChannelSettings");

            meas = xmlElement.SelectSingleNode("child::SamplingFrequency");
            // Text that does not parse gives 100 Hz, the same value as the field default.
            samplingFrequency = RobustParser.TryParse(meas.InnerXml, out double frequency) ? frequency : 100.0f;

            meas = xmlElement.SelectSingleNode("child::RefreshInterval");
            refreshInterval = int.TryParse(meas.InnerXml, out int interval) ? interval : 100;

            meas = xmlElement.SelectSingleNode("child::Averages");
            if (meas != null) {
                // The element exists here, so averages is reset before being filled from it.
                averages = Averages.Undefined;
                averages.FromXml(meas as XmlElement);
            }

            meas = xmlElement.SelectSingleNode("child::XScale/Title");
            xScaleTitle = meas.InnerText;
            meas = xmlElement.SelectSingleNode("child::XScale/Points");

            xScalePoints = int.TryParse(meas.InnerXml, out int count) ? count : 100;

            meas = xmlElement.SelectSingleNode("child::DataBufferSize");
            // Unparsable text falls back to the ring buffer default capacity, not to the 100000
            // field initializer.
            dataBufferSize = int.TryParse(meas.InnerXml, out count) ? count : RingBuffer<double>.DefaultCapacity;

            // Channels are replaced by position, never appended. The list holds three entries
            // after construction, so a fourth ChannelSettings element makes the indexer throw
            // ArgumentOutOfRangeException. With fewer elements, the remaining positions keep their
            // earlier settings.
            for (int i = 0; i < channelSettings.Count; i++) {
                meas = channelSettings[i].SelectSingleNode("child::Name");
                string name = meas.InnerXml;
                ChannelSettings channelSetting = new ChannelSettings();
                channelSetting.FromXml(channelSettings[i] as XmlElement);
                this[i] = channelSetting;
            }
        }
        /// <summary>
        /// Gets the active channel count.
        /// </summary>
        /// <returns>Number of active channels</returns>
        public int GetActiveChannelCount() {
            // Counts only entries whose IsActive is set, out of all list positions.
            int count = 0;
            foreach (ChannelSettings channel in channels) {
                if (channel.IsActive)
                    count++;
            }
            return count;
        }
        /// <summary>
        /// Opens the measurement settings xml config file.
        /// </summary>
        /// <param name="path">The full path.</param>
        /// <returns>Measurement object</returns>
        public static Measurement Open(string path) {
            // Starts from a default instance, so anything FromXml leaves untouched (Averages,
            // unlisted channels) keeps its constructor value.
            Measurement measurement = new Measurement();
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(path);
            measurement.FromXml(xmlDocument.DocumentElement);
            return measurement;
        }
        /// <summary>
        /// Saves measurement settings in specified xml file.
        /// </summary>
        /// <param name="path">The full path.</param>
        public void Save(string path) {
            XmlDocument xmlDocument = new XmlDocument();
            // The declaration must be the first child, so it is appended before the root element.
            xmlDocument.AppendChild(xmlDocument.CreateXmlDeclaration("1.0", "utf-8", "yes"));
            xmlDocument.AppendChild(ToXml(xmlDocument));
            xmlDocument.Save(path);
        }
        /// <summary>
        /// Converts the measurement settings to xml element.
        /// </summary>
        /// <param name="context">Owner document</param>
        /// <returns>Xml element representing object</returns>
        public XmlElement ToXml(XmlDocument context) {
            XmlElement settings = context.CreateElement("Measurement");
            // A null averages value writes no Averages element. FromXml then leaves averages
            // unchanged on reload.
            XmlElement averages = this.averages == null ? null : this.averages.ToXml(context);
            XmlElement frequency = context.CreateElement("SamplingFrequency");
            XmlElement refresh = context.CreateElement("RefreshInterval");

            XmlElement xScale = context.CreateElement("XScale");
            XmlElement title = context.CreateElement("Title");
            XmlElement points = context.CreateElement("Points");
            XmlElement bufferSize = context.CreateElement("DataBufferSize");

            frequency.SetAttribute("unit", "Hz");
            // Invariant culture keeps the decimal point stable. RobustParser reads it back in
            // FromXml.
            frequency.InnerXml = this.samplingFrequency.ToString(CultureInfo.InvariantCulture);
            settings.AppendChild(frequency);
            refresh.SetAttribute("unit", "ms");
            refresh.InnerXml = this.refreshInterval.ToString();
            settings.AppendChild(refresh);

            if (averages != null)
                settings.AppendChild(averages);

            title.InnerText = xScaleTitle;
            xScale.AppendChild(title);
            points.InnerXml = xScalePoints.ToString();
            xScale.AppendChild(points);
            settings.AppendChild(xScale);

            bufferSize.InnerXml = this.dataBufferSize.ToString();
            settings.AppendChild(bufferSize);

            // Null channels are skipped, so on reload later channels shift down to lower indices.
            foreach (ChannelSettings cs in this.channels) {
                if (cs != null)
                    settings.AppendChild(cs.ToXml(context));
            }
            return settings;
        }
        #endregion
    }
}
