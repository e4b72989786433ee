/*
 * Holds the settings of a measurement (sampling frequency, refresh interval, averaging, x-scale
 * title and point count, data buffer size and a list of channel settings) and converts them to and
 * from an XML element. Open builds a default instance and then overwrites it from a file's root
 * element through FromXml. Save wraps the ToXml tree in a document with an XML declaration and
 * writes it out. ToXml and FromXml use the same element names, so a saved file can be opened
 * again. Values that fail to parse fall back to the field defaults.
 */
using System.Xml;
using System.Collections.Generic;
using RennoVex.Core;
using Noise.DataAcquisition;

namespace GenericMonitor
{
    /// <summary>
    /// Settings of a measurement.
    /// </summary>
    public class Measurement : IXmlConvertible
    {
        /// <summary>
        /// The measurement channels.
        /// </summary>
        protected List<ChannelSettings> channels;

        #region Measurement settings
        /// <summary>
        /// These defaults apply until FromXml or a setter replaces them. FromXml falls back to 100
        /// for the sampling frequency, refresh interval and x points, and to
        /// DataBuffer.DefaultCapacity for the buffer size, when a value does not parse.
        /// </summary>
        protected string xScaleTitle = "t [s]";
        protected int xScalePoints = 100;
        protected double samplingFrequency = 100;
        protected Averages averages = Averages.One;
        protected int dataBufferSize = DataBuffer.DefaultCapacity;
        protected int refreshInterval = 100;
        #endregion

        #region Constructors
        /// <summary>
        /// Starts with three active channels named A, B and C, each with a null third argument.
        /// FromXml overwrites them by position, so a file with fewer channel elements keeps the
        /// remaining defaults.
        /// </summary>
        public Measurement()
        {
            // create and initialise the channel list
            channels = new List<ChannelSettings>(3);
            channels.Add(new ChannelSettings("A", true,  null));
            channels.Add(new ChannelSettings("B", true,  null));
            channels.Add(new ChannelSettings("C", true,  null));
        }
        #endregion

        #region Properties

        public Averages Averages {
            set
            {
                averages = value;
            }
            get
            {
                return averages;
            }
        }

        /// <summary>
        /// The list is never grown here, so the index must be below its current count (three after
        /// construction); otherwise List throws ArgumentOutOfRangeException.
        /// </summary>
        public ChannelSettings this[int index] {
            set
            {
                channels[index] = value;
            }
            get
            {
                return channels[index];
            }
        }

        public int DataBufferSize {
            get {
                return dataBufferSize;
            }
            set {
                dataBufferSize = value;
            }
        }

        public int RefreshInterval {
            get { return refreshInterval; }
            set { refreshInterval = value; }
        }

        public double SamplingFrequency {
            get { return samplingFrequency; }
            set { samplingFrequency = value; }
        }

        public string XScaleTitle {
            get {
                return xScaleTitle;
            }
            set {
                xScaleTitle = value;
            }
        }

        public int XScalePoints {
            get {
                return xScalePoints;
            }
            set {
                xScalePoints = value;
            }
        }
        #endregion

        #region IXmlConvertible Members
        
        /// <summary>
        /// Finds each setting by element name among the children, so the order of elements in the
        /// file does not matter. SamplingFrequency, RefreshInterval, XScale/Title, XScale/Points
        /// and DataBufferSize must be present because their nodes are used without a null check.
        /// Averages is optional and keeps its current value when absent.
        /// </summary>
        public void FromXml(XmlElement xmlElement)
        {
            XmlNodeList channelElements = xmlElement.SelectNodes("child::ChannelSettings");

            // fetch SamplingFrequency element
            XmlNode samplingFrequencyElement = xmlElement.SelectSingleNode("child::SamplingFrequency");
            double x;
            // The invariant culture matches what ToXml writes, so "50.5" reads as 50.5 in any
            // locale. Text such as "fast" gives the fallback 100.
            samplingFrequency = double.TryParse(samplingFrequencyElement.InnerXml, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out x) ? x : 100;
           
            // fetch RefreshInterval element
            XmlNode refreshIntervalElement = xmlElement.SelectSingleNode("child::RefreshInterval");
            int i;
            refreshInterval = int.TryParse(refreshIntervalElement.InnerXml, out i) ? i : 100;

            // fetch Averages element
            XmlNode averagingTypeElement = xmlElement.SelectSingleNode("child::Averages");
            if (averagingTypeElement != null) {
                averages = Averages.Undefined;
                averages.FromXml(averagingTypeElement as XmlElement);
            }

            // fetch XScale/Title element
            XmlNode xScaleTitleElement = xmlElement.SelectSingleNode("child::XScale/Title");
            xScaleTitle = xScaleTitleElement.InnerText;

            // fetch XScale/Points element
            XmlNode xScalePointsElement = xmlElement.SelectSingleNode("child::XScale/Points");
            xScalePoints = int.TryParse(xScalePointsElement.InnerXml, out i) ? i : 100;

            // fetch DataBufferSize element
            XmlNode dataBufferSizeElement = xmlElement.SelectSingleNode("child::DataBufferSize");
            dataBufferSize = int.TryParse(dataBufferSizeElement.InnerXml, out i) ? i : DataBuffer.DefaultCapacity;

            // gather the ChannelSettings elements
            for (int k = 0; k < channelElements.Count; k++) {
                XmlNode name = channelElements[k].SelectSingleNode("child::Name");
                string nameString = name.InnerXml;
                ChannelSettings channelSettings = new ChannelSettings();
                channelSettings.FromXml(channelElements[k] as XmlElement);
                // The k-th ChannelSettings element replaces list entry k. With the three
                // constructor entries, no more than three elements can be applied.
                this[k] = channelSettings;
            }
        }

        /// <summary>
        /// Counts the channels whose IsActive is set; returns zero when all are inactive.
        /// </summary>
        public int GetActiveChannelCount() 
        {
            int count = 0;
            foreach (ChannelSettings channel in channels)
            {
                if (channel.IsActive) count++;
            }
            return count;
        }

        /// <summary>
        /// Starts from the constructor defaults and then overwrites them from the file's root
        /// element, which must be laid out as ToXml writes it.
        /// </summary>
        public static Measurement Open(string path) 
        {
            Measurement measurement = new Measurement();
            XmlDocument document = new XmlDocument();
            document.Load(path);
            measurement.FromXml(document.DocumentElement);
            return measurement;
        }

        /// <summary>
        /// Writes a utf-8 standalone declaration followed by the ToXml tree to the given path.
        /// </summary>
        public void Save(string path)
        {

            XmlDocument document = new XmlDocument();
            document.AppendChild(document.CreateXmlDeclaration("1.0", "utf-8", "yes"));
            document.AppendChild(ToXml(document));
            document.Save(path);
        }

        /// <summary>
        /// Emits elements in this order: SamplingFrequency (unit Hz), RefreshInterval (unit ms),
        /// the optional Averages, XScale with Title and Points, DataBufferSize, then one element
        /// per non-null channel. FromXml ignores the unit attributes.
        /// </summary>
        public XmlElement ToXml(XmlDocument context)
        {
            XmlElement measurementElement = context.CreateElement("Measurement");

            XmlElement averagesElement                   = averages != null              ? averages.ToXml(context) : null;
            XmlElement samplingFrequencyElement = context.CreateElement("SamplingFrequency");
            XmlElement refreshIntervalElement   = context.CreateElement("RefreshInterval");
            XmlElement xScaleElement            = context.CreateElement("XScale");
            XmlElement xScaleTitleElement       = context.CreateElement("Title");
            XmlElement xScalePointsElement      = context.CreateElement("Points");
            XmlElement dataBufferSizeElement    = context.CreateElement("DataBufferSize");

            samplingFrequencyElement.SetAttribute("unit", "Hz");
            // The invariant culture keeps the decimal separator a ".", which is what FromXml
            // parses.
            samplingFrequencyElement.InnerXml = samplingFrequency.ToString(System.Globalization.CultureInfo.InvariantCulture);
            measurementElement.AppendChild(samplingFrequencyElement);

            refreshIntervalElement.SetAttribute("unit", "ms");
            refreshIntervalElement.InnerXml = refreshInterval.ToString();
            measurementElement.AppendChild(refreshIntervalElement);

            if (averagesElement != null) measurementElement.AppendChild(averagesElement);

            // InnerText escapes characters such as "<" in the title, and FromXml reads the title
            // back with InnerText.
            xScaleTitleElement.InnerText = xScaleTitle;
            xScaleElement.AppendChild(xScaleTitleElement);
            xScalePointsElement.InnerXml = xScalePoints.ToString();
            xScaleElement.AppendChild(xScalePointsElement);
            measurementElement.AppendChild(xScaleElement);

            dataBufferSizeElement.InnerXml = dataBufferSize.ToString();
            measurementElement.AppendChild(dataBufferSizeElement);

            foreach (ChannelSettings channel in channels)
            {
                if (channel != null) measurementElement.AppendChild(channel.ToXml(context));
            }

            return measurementElement;
        }
        #endregion
    }
}
