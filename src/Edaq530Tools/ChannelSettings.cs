/*
 * Holds one acquisition channel's display range, colour, sensor and level crossing settings, and
 * converts them to and from a ChannelSettings XML element. FromXml reads each child by name and
 * replaces text it cannot parse with a default. It rebuilds the nested sensor and detector through
 * their own FromXml. ToXml writes the same children back, with ObjectLength tied to the detector.
 */
using System;
using System.Drawing;
using System.Globalization;

using System.Xml;

using Noise.DataAcquisition;
using RennoVex;
using RennoVex.SignalAnalysis;

namespace Edaq530Tools
{
	/// <summary>
	/// Fields are protected so derived classes can reach them directly. SensorInterfacing is the
	/// only property here whose setter can refuse a value.
	/// </summary>
	public class ChannelSettings : IXmlConvertible
	{
		#region Constructors
		public ChannelSettings(string name, bool isActive, Sensor sensor)
		{
			this.name = name;
			this.isActive = isActive;
			this.sensor = sensor;
			// The field is assigned directly, so the setter's CheckIfEnabled test is not applied
			// to this starting value.
			this.sensorInterfacing = Noise.DataAcquisition.SensorInterfacing.VoltageOutput;
		}

		/// <summary>
		/// Gives an empty, inactive channel with no sensor, whose fields FromXml can then
		/// overwrite.
		/// </summary>
		public ChannelSettings()
			:this(string.Empty, false, null)
		{
		}
		#endregion

		#region Properties
		public Color Colour
		{
			get { return colour; }
			set { colour = value; }
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public bool IsActive
		{
			get { return isActive; }
			set { isActive = value; }
		}

		public bool IsAutoscaled
		{
			get { return isAutoscaled; }
			set { isAutoscaled = value; }
		}

		public LevelCrossingDetector LevelCrossingDetector
		{
			get { return levelCrossingDetector; }
			set { levelCrossingDetector = value; }
		}

		public Sensor Sensor
		{
			get { return sensor; }
			set { sensor = value; }
		}

		public SensorInterfacing SensorInterfacing
		{
			get { return sensorInterfacing; }
			set
			{
				// The check receives the current name, so setting Name before SensorInterfacing
				// can change the outcome. A rejected value is dropped without error and the
				// previous interfacing stays.
				if (value.CheckIfEnabled(name))
				{
					sensorInterfacing = value;
				}
			}
		}

		public double YMax
		{
			get { return yMax; }
			set { yMax = value; }
		}

		public double YMin
		{
			get { return yMin; }
			set { yMin = value; }
		}

		public double ObjectLength
		{
			get { return objectLength; }
			set { objectLength = value; }
		}
		#endregion

		#region IXmlConvertible Members

		/// <summary>
		/// The Data entries of the thrown ArgumentException carry both the expected and the
		/// received element names.
		/// </summary>
		public void FromXml(XmlElement xmlElement)
		{
			if (xmlElement.Name != "ChannelSettings")
			{
				ArgumentException argEx = new ArgumentException("Invalid element name.");
				argEx.Data.Add("Expected name", "ChannelSettings");
				argEx.Data.Add("Received name", xmlElement.Name);

				throw argEx;
			}

			XmlNode node = xmlElement.SelectSingleNode("child::Name");
			name = node.InnerText;

			node = xmlElement.SelectSingleNode("child::IsActive");
			bool boolValue;
			// A value that bool.TryParse rejects, such as "yes", gives true rather than an error.
			isActive = (bool.TryParse(node.InnerXml, out boolValue) ? boolValue : true);

			node = xmlElement.SelectSingleNode("child::IsAutoscaled");
			isAutoscaled = (bool.TryParse(node.InnerXml, out boolValue) ? boolValue : true);

			node = xmlElement.SelectSingleNode("child::YMin");
			double doubleValue;
			// A failed parse falls back to 0.0 here and to 0.5 for YMax below.
			yMin = (RobustParser.TryParse(node.InnerXml, out doubleValue) ? doubleValue : 0.0);

			node = xmlElement.SelectSingleNode("child::YMax");
			yMax = (RobustParser.TryParse(node.InnerXml, out doubleValue) ? doubleValue : 0.5);

			node = xmlElement.SelectSingleNode("child::Colour");
			int intValue;
			// Colour is stored as the integer from Color.ToArgb; for example -16777216 is opaque
			// black, 0xFF000000. Non-integer text gives DarkSeaGreen.
			if (int.TryParse(node.InnerXml, out intValue))
			{
				colour = Color.FromArgb(intValue);
			}
			else
			{
				colour = System.Drawing.Color.DarkSeaGreen;
			}

			// A missing or non-integer element gives VoltageOutput. The field is set directly,
			// bypassing the setter's enable check.
			node = xmlElement.SelectSingleNode("child::SensorInterfacing");
			if (node != null)
			{
				if (int.TryParse(node.InnerXml, out intValue))
				{
					sensorInterfacing = new SensorInterfacing(intValue);
				}
				else
				{
					sensorInterfacing = SensorInterfacing.VoltageOutput;
				}
			}
			else
			{
				sensorInterfacing = SensorInterfacing.VoltageOutput;
			}

			node = xmlElement.SelectSingleNode("child::Sensor");
			if (node != null)
			{
				// The type attribute selects the concrete sensor class. An unrecognised type
				// leaves the channel with no sensor and ignores the element's content.
				string sensorType = node.Attributes["type"].Value;
				switch (sensorType)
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
					sensor.FromXml((node as XmlElement));
				}
			}
			else
			{
				sensor = null;
			}

			node = xmlElement.SelectSingleNode("child::ObjectLength");
			if (node != null)
			{
				// A missing or unparsable value gives 0.1, the same as the field initialiser.
				objectLength = (RobustParser.TryParse(node.InnerXml, out doubleValue) ? doubleValue : 0.1);
			}
			else
			{
				objectLength = 0.1;
			}

			node = xmlElement.SelectSingleNode("child::LevelCrossingDetector");
			if (node != null)
			{
				// The detector is built with 0.0 and then filled in from its own element.
				levelCrossingDetector = new LevelCrossingDetector(0.0);
				levelCrossingDetector.FromXml(node as XmlElement);
			}
			else
			{
				levelCrossingDetector = null;
			}
		}

		/// <summary>
		/// Doubles are written with the invariant culture, so 0.5 becomes "0.5" whatever the
		/// locale, which keeps the text readable when it is parsed back.
		/// </summary>
		public XmlElement ToXml(XmlDocument context)
		{
			XmlElement xmlEle = context.CreateElement("ChannelSettings");
			XmlElement xmlNameEle = context.CreateElement("Name");
			XmlElement xmlIsActiveEle = context.CreateElement("IsActive");
			XmlElement xmlIsAutoscaledEle = context.CreateElement("IsAutoscaled");
			XmlElement xmlYMinEle = context.CreateElement("YMin");
			XmlElement xmlYMaxEle = context.CreateElement("YMax");
			XmlElement xmlObjLengthEle = context.CreateElement("ObjectLength");
			XmlElement xmlColourEle = context.CreateElement("Colour");

			xmlNameEle.InnerText = name;
			xmlEle.AppendChild(xmlNameEle);

			xmlIsActiveEle.InnerXml = isActive.ToString();
			xmlEle.AppendChild(xmlIsActiveEle);

			xmlIsAutoscaledEle.InnerXml = isAutoscaled.ToString();
			xmlEle.AppendChild(xmlIsAutoscaledEle);

			xmlYMinEle.InnerXml = yMin.ToString(CultureInfo.InvariantCulture);
			xmlEle.AppendChild(xmlYMinEle);

			xmlYMaxEle.InnerXml = yMax.ToString(CultureInfo.InvariantCulture);
			xmlEle.AppendChild(xmlYMaxEle);

			xmlColourEle.InnerXml = colour.ToArgb().ToString();
			// Color.ToString gives text such as "Color [DarkSeaGreen]", written as "Colour
			// [DarkSeaGreen]". FromXml reads only the integer, never this attribute.
			xmlColourEle.SetAttribute("description", colour.ToString().Replace("Color", "Colour"));
			xmlEle.AppendChild(xmlColourEle);

			if (sensorInterfacing != null)
			{
				xmlEle.AppendChild(sensorInterfacing.ToXml(context));
			}
			else
			{
				xmlEle.AppendChild(SensorInterfacing.VoltageOutput.ToXml(context));
			}

			if (sensor != null)
			{
				xmlEle.AppendChild(sensor.ToXml(context));
			}

			// ObjectLength is written only alongside a detector, so reloading a channel without
			// one resets objectLength to 0.1.
			if (levelCrossingDetector != null)
			{
				xmlObjLengthEle.InnerXml = objectLength.ToString(CultureInfo.InvariantCulture);
				xmlEle.AppendChild(xmlObjLengthEle);

				xmlEle.AppendChild(levelCrossingDetector.ToXml(context));
			}
			return xmlEle;
		}
		#endregion

		#region Fields
		protected string name;
		protected bool isActive;
		protected bool isAutoscaled;
		protected double yMax = 5.0;
		protected double yMin;
		protected Color colour = Color.DarkSeaGreen;
		protected LevelCrossingDetector levelCrossingDetector;
		protected Sensor sensor;
		protected SensorInterfacing sensorInterfacing;

		// The length of the object which is passing under the sensor(s)
		protected double objectLength = 0.1;
		#endregion
	}
}
