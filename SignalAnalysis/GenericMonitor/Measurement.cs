/*
 * Holds the settings of one acquisition run and moves them to and from XML: three channels,
 * sampling frequency, refresh interval, averaging, x scale and data buffer size. Open builds a
 * default instance and lets FromXml overwrite it from a file's root element. Save wraps the
 * element from ToXml in a document that has a declaration. FromXml finds elements by name, so the
 * order ToXml writes them in does not matter when reading back, but channels are matched by their
 * position in the list.
 */
using System.Collections.Generic;
using System.Xml;

using RennoVex.Core;

using Noise.DataAcquisition;
using Noise.Controls;

namespace GenericMonitor
{
	public class Measurement : IXmlConvertible
	{
		protected List<ChannelSettings> channels;
		protected string xScaleTitle = "t [s]";
		protected int xScalePoints = 100;
		protected double samplingFrequency = 100;
		protected Averages averages = Averages.One;
		protected int dataBufferSize = 100000;
		protected int refreshInterval = 100;

		public Measurement()
		{
			// Three default channels are created so that FromXml and the indexer can replace
			// entries by position; the list never grows here, so indexes 0 to 2 are the valid
			// ones.
			channels = new List<ChannelSettings>(3);
			channels.Add(new ChannelSettings("A", true, null));
			channels.Add(new ChannelSettings("B", true, null));
			channels.Add(new ChannelSettings("C", true, null));
		}

		public Averages Averages
		{
			get { return averages; }
			set { averages = value; }
		}

		public ChannelSettings this[int index]
		{
			get { return channels[index]; }
			set { channels[index] = value; }
		}

		public int DataBufferSize
		{
			get { return dataBufferSize; }
			set { dataBufferSize = value; }
		}

		public int RefreshInterval
		{
			get { return refreshInterval; }
			set { refreshInterval = value; }
		}

		public double SamplingFrequency
		{
			get { return samplingFrequency; }
			set { samplingFrequency = value; }
		}

		public string XScaleTitle
		{
			get { return xScaleTitle; }
			set { xScaleTitle = value; }
		}

		public int XScalePoints
		{
			get { return xScalePoints; }
			set { xScalePoints = value; }
		}

		#region IXmlConvertible Members
		/// <summary>
		/// Averages is the only element read here with a null check, so SamplingFrequency,
		/// RefreshInterval, XScale/Title, XScale/Points and DataBufferSize must be present; a value
		/// that is present but unparsable falls back to a default instead.
		/// </summary>
		public void FromXml(XmlElement xmlElement)
		{
			XmlNodeList chNodeList = xmlElement.SelectNodes("child::ChannelSettings");
			XmlNode node = xmlElement.SelectSingleNode("child::SamplingFrequency");
			double d;
			// Parsed with the invariant culture, as ToXml writes it, so "12.5" reads the same on
			// any locale; a failed parse gives 100.0.
			samplingFrequency = double.TryParse(node.InnerXml, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d) ? d : 100.0;

			node = xmlElement.SelectSingleNode("child::RefreshInterval");
			int ii;
			refreshInterval = int.TryParse(node.InnerXml, out ii) ? ii : 100;

			node = xmlElement.SelectSingleNode("child::Averages");
			// A missing Averages element keeps the current value, which is One on a fresh
			// instance.
			if (node != null)
			{
				averages = Averages.Undefined;
				averages.FromXml(node as XmlElement);
			}

			node = xmlElement.SelectSingleNode("child::XScale/Title");
			xScaleTitle = node.InnerText;

			node = xmlElement.SelectSingleNode("child::XScale/Points");
			xScalePoints = int.TryParse(node.InnerXml, out ii) ? ii : 100;

			node = xmlElement.SelectSingleNode("child::DataBufferSize");
			// The fallback here is RingBuffer<double>.DefaultCapacity, not the 100000 the field
			// starts with.
			dataBufferSize = int.TryParse(node.InnerXml, out ii) ? ii : RingBuffer<double>.DefaultCapacity;

			for (int ch = 0; ch < chNodeList.Count; ch++)
			{
				node = chNodeList[ch].SelectSingleNode("child::Name");
				string name = node.InnerXml;

				ChannelSettings settings = new ChannelSettings();
				settings.FromXml(chNodeList[ch] as XmlElement);
				// ChannelSettings element n replaces list entry n. A file with two channels leaves
				// the third default in place, and a fourth element would index past the end of the
				// three-entry list.
				this[ch] = settings;
			}
		}
		#endregion

		public int GetActiveChannelCount()
		{
			int count = 0;
			foreach (ChannelSettings info in channels)
			{
				if (info.IsActive)
				{
					count++;
				}
			}

			return count;
		}

		public static Measurement Open(string path)
		{
			// Fields start at their defaults, so anything FromXml does not overwrite, such as
			// channels missing from the file, keeps its default.
			Measurement parameters = new Measurement();
			XmlDocument document = new XmlDocument();
			document.Load(path);
			parameters.FromXml(document.DocumentElement);
			return parameters;
		}

		public void Save(string path)
		{
			XmlDocument document = new XmlDocument();
			document.AppendChild(document.CreateXmlDeclaration("1.0", "utf-8", "yes"));
			document.AppendChild(ToXml(document));
			document.Save(path);
		}

		#region IXmlConvertible Members

		public XmlElement ToXml(XmlDocument context)
		{
			XmlElement measurement = context.CreateElement("Measurement");

			// When averages is null no Averages element is written, and FromXml then keeps its
			// current value.
			XmlElement averages = this.averages != null ? this.averages.ToXml(context) : null;

			XmlElement samplingFrequency = context.CreateElement("SamplingFrequency");
			XmlElement refreshInterval = context.CreateElement("RefreshInterval");
			XmlElement xScale = context.CreateElement("XScale");
			XmlElement xScaleTitle = context.CreateElement("Title");
			XmlElement xScalePoints = context.CreateElement("Points");
			XmlElement dataBufferSize = context.CreateElement("DataBufferSize");

			samplingFrequency.SetAttribute("unit", "Hz");
			samplingFrequency.InnerXml = this.samplingFrequency.ToString(System.Globalization.CultureInfo.InvariantCulture);
			measurement.AppendChild(samplingFrequency);

			refreshInterval.SetAttribute("unit", "ms");
			refreshInterval.InnerXml = this.refreshInterval.ToString();
			measurement.AppendChild(refreshInterval);

			if (averages != null)
			{
				measurement.AppendChild(averages);
			}

			xScaleTitle.InnerText = this.xScaleTitle;
			xScale.AppendChild(xScaleTitle);

			xScalePoints.InnerXml = this.xScalePoints.ToString();
			xScale.AppendChild(xScalePoints);

			measurement.AppendChild(xScale);

			dataBufferSize.InnerXml = this.dataBufferSize.ToString();
			measurement.AppendChild(dataBufferSize);

			// Null channels are skipped, so after a round trip the later channels move up one
			// place: with B null, C's settings are written second and FromXml loads them into
			// index 1.
			foreach (ChannelSettings settings in channels)
			{
				if (settings != null)
				{
					measurement.AppendChild(settings.ToXml(context));
				}
			}
			return measurement;
		}
		#endregion
	}
}
