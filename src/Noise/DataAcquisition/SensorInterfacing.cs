using System;
using System.Xml;

namespace Noise.DataAcquisition
{
	/// <summary>
	/// Represents ways of interfacing a sensor with the <see cref="IDataAcquisitionModule"/>.
	/// </summary>
	public class SensorInterfacing : RennoVex.IXmlConvertible
	{
		/// <summary>
		/// String representations of the supported sensor interfaces.
		/// </summary>
		protected static readonly string[] labels
			= new string[] {"Voltage output", "Resistance output", "Internal photosensor", "Voltage difference (B-C)", "Wheatstone bridge (B-C)"};

		/// <summary>
		/// The id of the interface.
		/// </summary>
		protected int id;
		/// <summary>
		/// The string label of the sensor interface.
		/// </summary>
		protected string label;

		/// <summary>
		/// Initializes a new instance of the <see cref="SensorInterfacing"/> class.
		/// </summary>
		/// <param name="id">Defines the interface as a supported one.</param>
		public SensorInterfacing(int id)
		{
			this.id = id;
			// Ids outside 0 to 4 fall back to 0, voltage output, so the labels lookup below never
			// goes out of range.
			if (this.id < 0) this.id = 0;
			if (this.id > 4) this.id = 0;
			// The id indexes labels, so ids 0 to 4 must stay in the order of that array and of the
			// static properties below.
			this.label = SensorInterfacing.labels[this.id];
		}
		/// <summary>
		/// Gets the id of the interface.
		/// </summary>
		public int Id
		{
			get { return this.id; }
		}
		/// <summary>
		/// Gets the string label of the sensor interface.
		/// </summary>
		public string Label
		{
			get { return this.label; }
		}
		/// <summary>
		/// Gets an object representing a voltage output sensor.
		/// </summary>
		public static SensorInterfacing VoltageOutput
		{
			get { return new SensorInterfacing(0); }
		}
		/// <summary>
		/// Gets an object representing a sensor which changes its resistance as output.
		/// </summary>
		public static SensorInterfacing ResistanceOutput
		{
			get { return new SensorInterfacing(1); }
		}
		/// <summary>
		/// Gets an object representing the internal photo sensor.
		/// </summary>
		public static SensorInterfacing InternalPhotosensor
		{
			get { return new SensorInterfacing(2); }
		}
		/// <summary>
		/// Gets an object representing a differential sensor which inputs between the B and C channel.
		/// </summary>
		public static SensorInterfacing Differential
		{
			get { return new SensorInterfacing(3); }
		}
		/// <summary>
		/// Gets an object representing a sensor measuring the difference between two resistance values as a Wheatstone bridge.
		/// </summary>
		public static SensorInterfacing Wheatstone
		{
			get { return new SensorInterfacing(4); }
		}
		/// <summary>
		/// Checks if the channel name is supported by the instance of the <see cref="SensorInterfacing"/> class.
		/// </summary>
		/// <param name="channelName">The name of the channel (A, B or C).</param>
		/// <returns><c>True</c> if supported, else <c>false</c>.</returns>
		public bool CheckIfEnabled(string channelName)
		{
			if (this.id < 0) return false;
			if (this.id > 4) return false;
			// Channel names match case-insensitively; a null name throws here.
			switch(channelName.ToUpper())
			{
				case "A":
					// Channel A serves ids 0 to 2; ids 3 and 4 break out and reach the final
					// false.
					if (this.id < 3) return true;
					break;
				case "B":
					// Channel B serves every interface except the internal photosensor.
					if (this.id == 2) return false;
					return true;
				case "C":
					if (this.id >= 2) return false;
					return true;
				default:
					return false;
			}
			return false;
		}
		/// <summary>
		/// Initializes the instance of the <see cref="SensorInterfacing"/> class with an XML element.
		/// </summary>
		/// <param name="xmlElement">The XML element.</param>
		public void FromXml(XmlElement xmlElement)
		{
			if (xmlElement.Name != "SensorInterfacing")
			{
				ArgumentException ex = new ArgumentException("Invalid element name.");
				ex.Data.Add("Expected name", "SensorInterfacing");
				ex.Data.Add("Received name", xmlElement.Name);
				throw ex;
			}
			int id;
			// Non-numeric content leaves id and label unchanged without an error.
			if (int.TryParse(xmlElement.InnerXml, out id))
			{
				if (id < 0) id = 0;
				// Values are clamped to the nearest bound: 7 becomes 4, -1 becomes 0.
				if (id > 4) id = 4;
				this.id = id;
				this.label = SensorInterfacing.labels[id];
			}
		}
		/// <summary>
		/// Returns the string label for the sensor interface.
		/// </summary>
		/// <returns>The label of the sensor interface.</returns>
		public override string ToString()
		{
			return this.label;
		}
		/// <summary>
		/// Produces an XML element out of the instance of <see cref="SensorInterfacing"/>.
		/// </summary>
		/// <param name="context">The document context of the element.</param>
		/// <returns>The XML element produced.</returns>
		public XmlElement ToXml(XmlDocument context)
		{
			XmlElement result = context.CreateElement("SensorInterfacing");
			// The label attribute is informational; FromXml reads only the inner id and rebuilds
			// the label from it.
			result.SetAttribute("label", this.label);
			result.InnerXml = this.id.ToString();
			return result;
		}
	}
}
