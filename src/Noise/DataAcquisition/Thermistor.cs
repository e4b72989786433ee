using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using RennoVex.Mathematics;

namespace Noise.DataAcquisition
{
	/// <summary>
	/// Represents a thermistor, which is a resistive temperature sensor.
	/// </summary>
	public class Thermistor : Sensor
	{
		/// <summary>
		/// Stores the absolute temperature at the Celcius scale's zero.
		/// </summary>
		public static double ZeroCelsius = 273.15;

		/// <summary>
		/// The default coefficient of thermistor, D10K.
		/// </summary>
		public static double DefaultCoefficient = 3977f;
		/// <summary>
		/// The default resistance at the reference temperature, 10k Ohms.
		/// </summary>
		public static double DefaultReferenceResistance = 10e3f;
		/// <summary>
		/// The default resistance parallel to the probe, 10k Ohms.
		/// </summary>
		public static double DefaultProbeResistance = 10e3f;

		/// <summary>
		/// The coefficient of the thermistor.
		/// </summary>
		protected double coefficient;
		/// <summary>
		/// The maximum voltage.
		/// </summary>
		protected double maxVoltage = 3.3;
		/// <summary>
		/// The resistance at the reference temperature.
		/// </summary>
		protected double referenceResistance;
		/// <summary>
		/// The reference temperature.
		/// </summary>
		protected double referenceTemperature = ToKelvins(25);
		/// <summary>
		/// The resistance of the parallel resistor.
		/// </summary>
		protected double probeResistance;
		/// <summary>
		/// The resistance at infinite temperature.
		/// </summary>
		protected double rInfinity;
		/// <summary>
		/// The temperature scale of the thermistor.
		/// </summary>
		protected TemperatureScale temperatureScale;

		/// <summary>
		/// Initializes a new instance of the <see cref="Thermistor"/> class.
		/// </summary>
		/// <param name="name">The name of the sensor.</param>
		/// <param name="quantity">The quantity measured by the sensor.</param>
		/// <param name="unit">The unit of the measured quantity.</param>
		/// <param name="coefficient">The coefficient of the thermistor.</param>
		/// <param name="referenceResistance">The resistance at the reference temperature.</param>
		/// <param name="probeResistance">The resistance of the parallel resistor.</param>
		public Thermistor(string name, string quantity, string unit, double coefficient, double referenceResistance, double probeResistance)
			: base(name, quantity, unit)
		{
			this.coefficient = coefficient;
			this.referenceResistance = referenceResistance;
			this.probeResistance = probeResistance;
			// This goes through the Unit override, which sets temperatureScale and stores "K" or
			// "°C"; anything other than K becomes Celsius. The unit must not be null, because the
			// setter calls ToUpper on it.
			this.Unit = unit;
			// This runs after the coefficient and reference resistance are set, because it reads
			// them. The reference temperature is already 298.15 K from its field initializer.
			this.CalculateRInfinity();
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="Thermistor"/> class.
		/// </summary>
		/// <param name="name">The name of the sensor.</param>
		/// <param name="coefficient">The coefficient of the thermistor.</param>
		/// <param name="referenceResistance">The resistance at the reference temperature.</param>
		/// <param name="probeResistance">The resistance of the parallel resistor.</param>
		public Thermistor(string name, double coefficient, double referenceResistance, double probeResistance)
			: this(name, "T", "°C", coefficient, referenceResistance, probeResistance)
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="Thermistor"/> class.
		/// </summary>
		/// <param name="name">The name of the sensor.</param>
		/// <param name="coefficient">The coefficient of the thermistor.</param>
		/// <param name="referenceResistance">The resistance at the reference temperature.</param>
		public Thermistor(string name, double coefficient, double referenceResistance)
			: this(name, coefficient, referenceResistance, Thermistor.DefaultProbeResistance)
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="Thermistor"/> class.
		/// </summary>
		/// <param name="name">The name of the sensor.</param>
		public Thermistor(string name)
			: this(name, Thermistor.DefaultCoefficient, Thermistor.DefaultReferenceResistance, Thermistor.DefaultProbeResistance)
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="Thermistor"/> class.
		/// </summary>
		public Thermistor()
			: this(String.Empty)
		{
		}
		/// <summary>
		/// Gets or sets the maximum voltage.
		/// </summary>
		public double MaxVoltage
		{
			get { return this.maxVoltage; }
			set { this.maxVoltage = value; }
		}
		/// <summary>
		/// Gets or sets the coefficient of the thermistor.
		/// </summary>
		public double Coefficient
		{
			get { return this.coefficient; }
			set
			{
				this.coefficient = value;
				// rInfinity caches R0 * exp(-B / T0), so every change to the coefficient or the
				// reference resistance must recompute it.
				this.CalculateRInfinity();
			}
		}
		/// <summary>
		/// Gets or sets the resistance at the reference temperature.
		/// </summary>
		public double ReferenceResistance
		{
			get { return this.referenceResistance; }
			set
			{
				this.referenceResistance = value;
				this.CalculateRInfinity();
			}
		}
		/// <summary>
		/// Gets the reference temperature.
		/// </summary>
		public double ReferenceTemperature
		{
			get { return this.referenceTemperature; }
		}
		/// <summary>
		/// Gets or sets the resistance of the parallel resistor.
		/// </summary>
		public double ProbeResistance
		{
			get { return this.probeResistance; }
			// No recompute is needed here or for MaxVoltage, because GetResistance reads both on
			// every call.
			set { this.probeResistance = value; }
		}
		/// <summary>
		/// Gets or sets the temperature scale of the thermistor.
		/// </summary>
		public TemperatureScale TemperatureScale
		{
			get { return this.temperatureScale; }
			set
			{
				this.temperatureScale = value;
				// The unit follows the scale, so setting the scale overwrites any unit text.
				this.unit = this.temperatureScale == TemperatureScale.Celsius ? "°C" : "K";
			}
		}
		/// <summary>
		/// Gets or sets the unit of the sensor.
		/// </summary>
		public override string Unit
		{
			get { return this.unit; }
			set
			{
				if (value.ToUpper().Trim() == "K") this.TemperatureScale = TemperatureScale.Kelvin;
				else this.TemperatureScale = TemperatureScale.Celsius;
				
			}
		}
		/// <summary>
		/// Calibrates the sensor.
		/// </summary>
		/// <param name="voltageValues">A set of voltage values.</param>
		/// <param name="quantityValues">A set of quantity values.</param>
		public override void Calibrate(IList<double> voltageValues, IList<double> quantityValues)
		{
			// Fits ln(R) = ln(rInfinity) + B * (1/T), so the slope is B and the intercept is
			// ln(rInfinity). Temperatures must be in Kelvin for this, hence the conversion below.
			double[] logResistances = new double[voltageValues.Count];
			double[] x = new double[quantityValues.Count];
			double reference;
			LinearFitResults results;

			// Resistances use the current probeResistance and maxVoltage, so set those before
			// calibrating.
			for (int i = 0; i < logResistances.Length; i++)
				logResistances[i] = Math.Log(this.GetResistance(voltageValues[i]));
			for (int i = 0; i < x.Length; i++) x[i] = 1.0 / (this.temperatureScale == TemperatureScale.Celsius ? ToKelvins(quantityValues[i]) : quantityValues[i]);

			results = Statistics.GetLinearFit(x, logResistances);
			this.coefficient = results.Slope;
			this.referenceTemperature = ToKelvins(25);
			// ln(R0) = ln(rInfinity) + B / T0, which reads the resistance at 25 °C off the fitted
			// line.
			reference = results.Intercept + this.coefficient / this.referenceTemperature;
			this.referenceResistance = Math.Exp(reference);

			this.CalculateRInfinity();
		}
		/// <summary>
		/// Creates a deep copy of the instance of the <see cref="Thermistor"/> class.
		/// </summary>
		/// <returns>A deep copy of the <see cref="Thermistor"/> instance.</returns>
		public override Sensor Clone()
		{
			Thermistor result = new Thermistor(this.name, this.quantity, this.unit, this.coefficient, this.referenceResistance, this.probeResistance);
			// maxVoltage is not a constructor parameter, so it is copied by hand.
			result.maxVoltage = this.maxVoltage;
			return result;
		}
		/// <summary>
		/// Initializes the instance of the <see cref="Thermistor"/> class with an XML element.
		/// </summary>
		/// <param name="xmlElement">The XML element.</param>
		public override void FromXml(XmlElement xmlElement)
		{
			double result;
			XmlNode node;

			base.FromXml(xmlElement);
			if (xmlElement.Attributes["type"].Value != "Thermistor")
			{
				ArgumentException ex = new ArgumentException("Invalid sensor type.");
				ex.Data.Add("Expected type", "Thermistor");
				ex.Data.Add("Received type", xmlElement.Attributes["type"].Value);
				throw ex;
			}
			// Only an exact "K" or "°C" is accepted here; any other unit is replaced by "°C". The
			// scale is set directly, bypassing the Unit setter.
			switch(unit)
			{
				case "K":
					this.temperatureScale = DataAcquisition.TemperatureScale.Kelvin;
					break;
				case "°C":
					this.temperatureScale = DataAcquisition.TemperatureScale.Celsius;
					break;
				default:
					this.unit = "°C";
					this.temperatureScale = TemperatureScale.Celsius;
					break;
			}
			if (xmlElement.HasChildNodes)
			{
				node = xmlElement.SelectSingleNode("child::Coefficient");
				this.coefficient = RennoVex.RobustParser.TryParse(node.InnerXml, out result) ? result : Thermistor.DefaultCoefficient;

				// This path matches ToXml, which nests Resistance inside Reference.
				node = xmlElement.SelectSingleNode("child::Reference/Resistance");
				this.referenceResistance = RennoVex.RobustParser.TryParse(node.InnerXml, out result) ? result : Thermistor.DefaultReferenceResistance;

				node = xmlElement.SelectSingleNode("child::ProbeResistance");
				this.probeResistance = RennoVex.RobustParser.TryParse(node.InnerXml, out result) ? result : Thermistor.DefaultProbeResistance;

				// Recomputed only after all three values are loaded.
				this.CalculateRInfinity();
			}
		}
		/// <summary>
		/// Gets the calibration parameters of the thermistor sensor as a string.
		/// </summary>
		/// <param name="format">0: Reference resistance format; 1: Reference temperature format; 2: Coefficient format; 3: Probe resistance format.</param>
		/// <returns>The calibration parameters of the thermistor as a string.</returns>
		public override string GetParameterString(params string[] format)
		{
			string resOut = format == null || format.Length < 1 ? "f0" : format[0];
			string tOut = format == null || format.Length < 2 ? "f2" : format[1];
			string cOut = format == null || format.Length < 3 ? "f0" : format[2];
			string prOut = format == null || format.Length < 4 ? "f0" : format[3];

			string result = String.Format("Reference: {0} Ω at {1} K", this.referenceResistance.ToString(resOut), this.referenceTemperature.ToString(tOut));
			result += Environment.NewLine;
			result += String.Format("Coefficient: {0} K", this.coefficient.ToString(cOut));
			result += Environment.NewLine;
			result += String.Format("Probe resistance: {0} Ω", this.probeResistance.ToString(prOut));
			return result;
		}
		/// <summary>
		/// Returns the measured quantity that corresponds to the specified voltage.
		/// </summary>
		/// <param name="voltage">The voltage value to convert to the measured quantity.</param>
		/// <returns>The measured quantity that corresponds to the specified voltage.</returns>
		public override double GetValue(double voltage)
		{
			// Example with the defaults: 1.65 V out of 3.3 V gives R = 10 kΩ. That equals R0, so
			// the reading is 298.15 K, or 25 °C.
			double r = this.GetResistance(voltage);
			// Inverts R = rInfinity * exp(B / T), giving T = B / ln(R / rInfinity) in Kelvin.
			double result = this.coefficient / Math.Log(r / this.rInfinity);
			return this.temperatureScale == TemperatureScale.Kelvin ? result : ToCelsius(result);
		}
		/// <summary>
		/// Converts the specified temperature in Kelvins to an equivalent temperature in Celsius.
		/// </summary>
		/// <param name="kelvin">The temperature in Kelvins to convert to Celsius.</param>
		public static double ToCelsius(double kelvin)
		{
			// Example: 300 K gives 26.85 °C.
			return kelvin - Thermistor.ZeroCelsius;
		}
		/// <summary>
		/// Converts the specified temperature in Celsius to an equivalent temperature in Kelvins.
		/// </summary>
		/// <param name="centigrade">The temperature in Celsius to convert to Kelvins.</param>
		public static double ToKelvins(double centigrade)
		{
			return centigrade + Thermistor.ZeroCelsius;
		}
		/// <summary>
		/// Produces an XML element out of the instance of <see cref="Thermistor"/>.
		/// </summary>
		/// <param name="context">The document context of the element.</param>
		/// <returns>The XML element produced.</returns>
		public override XmlElement ToXml(XmlDocument context)
		{
			XmlElement result = base.ToXml(context);
			XmlElement coefElement = context.CreateElement("Coefficient");
			// FromXml reads Resistance through this nesting, as Reference/Resistance.
			XmlElement refElement = context.CreateElement("Reference");
			XmlElement refTemp = context.CreateElement("Temperature");
			XmlElement refRes = context.CreateElement("Resistance");
			XmlElement probeRes = context.CreateElement("ProbeResistance");

			result.SetAttribute("type", "Thermistor");
			coefElement.SetAttribute("unit", "K");
			coefElement.InnerXml = this.coefficient.ToString(CultureInfo.InvariantCulture);
			result.AppendChild(coefElement);

			refTemp.SetAttribute("unit", "K");
			refTemp.InnerXml = this.referenceTemperature.ToString(CultureInfo.InvariantCulture);
			refElement.AppendChild(refTemp);
			refRes.SetAttribute("unit", "Ω");
			refRes.InnerXml = this.referenceResistance.ToString(CultureInfo.InvariantCulture);
			refElement.AppendChild(refRes);
			result.AppendChild(refElement);

			probeRes.SetAttribute("unit", "Ω");
			probeRes.InnerXml = this.probeResistance.ToString(CultureInfo.InvariantCulture);
			result.AppendChild(probeRes);
			return result;
		}
		/// <summary>
		/// Gets the coefficient of the thermistor.
		/// </summary>
		/// <param name="resistance1">The resistance at the temperature (temperature1).</param>
		/// <param name="temperature1">A temperature.</param>
		/// <param name="resistance2">The resistance at the temperature (temperature2).</param>
		/// <param name="temperature2">Another temperature.</param>
		/// <returns>The coefficient of the thermistor.</returns>
		protected double GetCoefficient(double resistance1, double temperature1, double resistance2, double temperature2)
		{
			// Beta from two points: B = ln(R1/R2) * T1*T2 / (T2 - T1). The temperatures must be in
			// Kelvin and must differ; equal temperatures divide by zero.
			return (Math.Log(resistance1) - Math.Log(resistance2)) * (temperature1 * temperature2 / (temperature2 - temperature1));
		}
		/// <summary>
		/// Calculates the resistance at an infinite temperature.
		/// </summary>
		protected void CalculateRInfinity()
		{
			this.rInfinity = this.referenceResistance * Math.Exp(-this.coefficient / this.referenceTemperature);
		}
		/// <summary>
		/// Gets the resistance that corresponds to the specified voltage.
		/// </summary>
		/// <param name="voltage">The voltage in volts.</param>
		/// <returns>The resistance that corresponds to the specified voltage.</returns>
		protected double GetResistance(double voltage)
		{
			// The probe resistor and the thermistor form a divider driven by maxVoltage. A voltage
			// equal to maxVoltage makes the division yield infinity.
			return this.probeResistance * voltage / (maxVoltage - voltage);
		}
	}
}
