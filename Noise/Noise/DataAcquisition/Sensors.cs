/*
 * Converts raw voltage readings into physical quantities for three kinds of Sensor: a
 * straight-line mapping, a thermistor read through a voltage divider, and a caller-supplied
 * delegate. Each class overrides GetValue to do the conversion, and also Calibrate, Clone and
 * GetParameterString. LinearSensor and Thermistor additionally save their parameters as child
 * elements under the element built by the base ToXml, and read them back in FromXml. Both write a
 * 'type' attribute, and FromXml throws an ArgumentException when that attribute names another
 * class. Thermistor caches rInfinity, which depends on the coefficient, reference resistance and
 * reference temperature, so every path that changes those values recomputes it.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Globalization;
using RennoVex.Core.Mathematics;
using System.Xml;

#endregion

namespace Noise.DataAcquisition
{
	#region LinearSensor class

	/// <summary>
	/// Maps a voltage to a quantity as intercept + slope × voltage; the default constructor gives
	/// intercept 0 and slope 1, so the output equals the input voltage.
	/// </summary>
	public class LinearSensor : Sensor
	{
		#region Protected fields

		/// <summary>
		/// Expressed in the sensor's unit, so that GetParameterString and ToXml label it with that
		/// unit.
		/// </summary>
		protected double intercept;
		/// <summary>
		/// Expressed in unit per volt, as the labels in GetParameterString and ToXml show.
		/// </summary>
		protected double slope;

		#endregion

		#region Constructors

		public LinearSensor ( string name, string quantity, string unit, double intercept, double slope ) : base ( name, quantity, unit )
		{
			this.intercept = intercept;
			this.slope = slope;
		}

		public LinearSensor ( double intercept, double slope ) : this ( string.Empty, string.Empty, string.Empty, intercept, slope )
		{
		}

		public LinearSensor ( ) : this ( 0, 1 )
		{
		}

		#endregion

		#region Public properties

		public double Intercept
		{
			get { return intercept; }
			set { intercept = value; }
		}

		public double Slope
		{
			get { return slope; }
			set { slope = value; }
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Replaces both parameters with a least-squares line of quantity against voltage. The two
		/// lists are paired by index, with voltage as the x values.
		/// </summary>
		public override void Calibrate ( IList<double> voltageValues, IList<double> quantityValues )
		{

			LinearFitResults linearFitResults = Statistics.GetLinearFit ( voltageValues, quantityValues );

			intercept = linearFitResults.Intercept;
			slope = linearFitResults.Slope;

		}

		public override Sensor Clone ( )
		{
			return new LinearSensor ( name, quantity, unit, intercept, slope );
		}

		public override void FromXml ( XmlElement xmlElement )
		{

			// The base class reads the shared attributes first, so the unit used by later steps
			// comes from the XML.
			base.FromXml ( xmlElement );

			if ( xmlElement.Attributes [ "type" ].Value != "Linear" )
			{
				ArgumentException ex = new ArgumentException ( "Invalid sensor type." );
				ex.Data.Add ( "Expected type", "Linear" );
				ex.Data.Add ( "Received type", xmlElement.Attributes [ "type" ].Value );
				throw ex;
			}

			// An element with no children keeps the current intercept and slope. Text that will
			// not parse becomes NaN, which then propagates through GetValue.
			if ( xmlElement.HasChildNodes )
			{
				XmlNode xmlNode = xmlElement.SelectSingleNode ( "child::Intercept" );
				double d;
				// Parsed with the invariant culture to match how ToXml writes the numbers.
				intercept = double.TryParse ( xmlNode.InnerXml, NumberStyles.Float, CultureInfo.InvariantCulture, out d ) ? d : double.NaN;

				xmlNode = xmlElement.SelectSingleNode ( "child::Slope" );
				slope = double.TryParse ( xmlNode.InnerXml, NumberStyles.Float, CultureInfo.InvariantCulture, out d ) ? d : double.NaN;
			}

		}

		/// <summary>
		/// The optional format strings apply in order to the intercept and then the slope, each
		/// defaulting to "g3". For example, with intercept 0.5, slope 2 and unit "Pa", the result
		/// is "Intercept: 0.5 Pa" followed by a new line and "Slope: 2 (Pa)/V".
		/// </summary>
		public override string GetParameterString ( params string [ ] format )
		{

			string interceptFormat = ( format != null && format.Length > 0 ) ? format [ 0 ] : "g3";
			string slopeFormat = ( format != null && format.Length > 1 ) ? format [ 1 ] : "g3";

			string str = string.Format ( "Intercept: {0}", intercept.ToString ( interceptFormat ) );

			if ( !string.IsNullOrEmpty ( unit ) )
				str += string.Format ( " {0}", unit );

			str += Environment.NewLine + string.Format ( "Slope: {0}", slope.ToString ( slopeFormat ) );
			str += ( !string.IsNullOrEmpty ( unit ) ) ? string.Format ( " ({0})/V", unit ) : " 1/V";

			return str;

		}

		/// <summary>
		/// Example: intercept 1 and slope 2 map 3 V to 1 + 2 × 3 = 7.
		/// </summary>
		public override double GetValue ( double voltage )
		{
			return intercept + slope * voltage;
		}

		public override XmlElement ToXml ( XmlDocument context )
		{

			XmlElement xmlElement = base.ToXml ( context );
			XmlElement interceptElement = context.CreateElement ( "Intercept" );
			XmlElement slopeElement = context.CreateElement ( "Slope" );

			// Written after the base call, so this value replaces any 'type' attribute the base
			// class set.
			xmlElement.SetAttribute ( "type", "Linear" );

			interceptElement.SetAttribute ( "unit", unit );
			interceptElement.InnerXml = intercept.ToString ( CultureInfo.InvariantCulture );
			xmlElement.AppendChild ( interceptElement );

			// An empty unit gives the slope the unit "1/V".
			slopeElement.SetAttribute ( "unit", !string.IsNullOrEmpty ( unit ) ? string.Format ( "({0})/V", unit ) : "1/V" );
			slopeElement.InnerXml = slope.ToString ( CultureInfo.InvariantCulture );
			xmlElement.AppendChild ( slopeElement );

			return xmlElement;

		}

		#endregion

	}

	#endregion

	#region Thermistor class

	/// <summary>
	/// Implementation of Sensor for thermistors.
	/// </summary>
	public class Thermistor : Sensor
	{
		#region Public fields

		/// <summary>
		/// ZeroCelsius
		/// </summary>
		public static double ZeroCelsius = 273.15;

		/// <summary>
		/// DefaultCoefficient
		/// </summary>
		public static double DefaultCoefficient = 3977;

		/// <summary>
		/// DefaultReferenceResistance
		/// </summary>
		public static double DefaultReferenceResistance = 10000;

		/// <summary>
		/// DefaultProbeResistance
		/// </summary>
		public static double DefaultProbeResistance = 10000;

		#endregion

		#region Protected fields

		/// <summary>
		/// The supply voltage of the internal reference network.
		/// </summary>
		protected double maxVoltage = 5;

		/// <summary>
		/// The reference resistance:  the resistance at a temperature equal to referenceTemperature.
		/// </summary>
		protected double referenceResistance;

		/// <summary>
		/// The reference temperature is TC(Rref).
		/// </summary>
		protected double referenceTemperature = ToKelvins ( 25 );

		/// <summary>
		/// The probe resistance:  the resistance of the thermistor probe which forms the voltage divider with the internal
		/// reference resistance.
		/// </summary>
		protected double probeResistance;

		/// <summary>
		/// The coefficient in the Steinhart and Hart equation defining the thermistor's resistance-temperature characteristics.
		/// </summary>
		protected double coefficient;

		/// <summary>
		/// The resistance at infinite temperature.
		/// </summary>
		protected double rInfinity;

		/// <summary>
		/// Scale in which to return temperature.
		/// </summary>
		protected TemperatureScale temperatureScale = TemperatureScale.Celsius;

		#endregion

		#region Constructor(s)

		/// <summary>
		/// Assigning through the Unit property rather than the field also sets temperatureScale.
		/// Any unit other than "K" (ignoring case and surrounding spaces) becomes "°C".
		/// </summary>
		public Thermistor ( string name, string quantity, string unit, double coefficient, double referenceResistance, double probeResistance ) : base ( name, quantity, unit )
		{

			this.coefficient = coefficient;
			this.referenceResistance = referenceResistance;
			this.probeResistance = probeResistance;

			Unit = unit;

			// Field initializers have already set referenceTemperature to 298.15 K, so rInfinity
			// is derived at 25 °C. With the defaults B = 3977 and Rref = 10000 Ω, rInfinity =
			// 10000 × e^(−3977/298.15), which is about 0.0161 Ω.
			CalculateRInfinity ( );

		}

		/// <summary>
		/// Constructor with quantity and units omitted.
		/// </summary>
		public Thermistor ( string name, double coefficient, double referenceResistance, double probeResistance ) : this ( name, "T", "°C", coefficient, referenceResistance, probeResistance )
		{
		}

		public Thermistor ( string name, double coefficient, double referenceResistance ) : this ( name, coefficient, referenceResistance, DefaultProbeResistance )
		{
		}

		public Thermistor ( string name ) : this ( name, DefaultCoefficient, DefaultReferenceResistance, DefaultProbeResistance )
		{
		}

		public Thermistor ( ) : this ( string.Empty )
		{
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Read-only here; it is the supply voltage of the divider used by GetResistance.
		/// </summary>
		public double MaxVoltage
		{
			get { return maxVoltage; }
		}

		public double Coefficient
		{
			get { return coefficient; }
			set
			{
				coefficient = value;
				// The cached rInfinity depends on the coefficient, so it is refreshed on each
				// assignment.
				CalculateRInfinity ( );
			}
		}

		public double ReferenceResistance
		{
			get { return referenceResistance; }
			set
			{
				referenceResistance = value;
				CalculateRInfinity ( );
			}
		}

		public double ReferenceTemperature
		{
			get { return referenceTemperature; }
		}

		public double ProbeResistance
		{
			get { return probeResistance; }
			// No recomputation is needed here, because probeResistance only enters GetResistance
			// and not rInfinity.
			set
			{
				probeResistance = value;
			}
		}

		public TemperatureScale TemperatureScale
		{
			get { return temperatureScale; }
			set
			{
				temperatureScale = value;
				// Keeps the unit text in step with the scale. Any scale other than Celsius is
				// written as "K".
				unit = ( temperatureScale == TemperatureScale.Celsius ) ? "°C" : "K";
			}
		}

		public override string Unit
		{
			get { return unit; }
			set
			{

				if ( value.ToUpper ( ).Trim ( ) == "K" )
					TemperatureScale = TemperatureScale.Kelvin;
				else
					TemperatureScale = TemperatureScale.Celsius;

			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// The model is ln R = ln rInfinity + B/T. Fitting ln R against 1/T in kelvins therefore
		/// gives B as the slope and ln rInfinity as the intercept.
		/// </summary>
		public override void Calibrate ( IList<double> voltageValues, IList<double> quantityValues )
		{

			//  Calculate the resistances from the given voltage values.
			double [ ] resistanceValues = new double [ voltageValues.Count ];
			double [ ] inverseTemperatureValues = new double [ quantityValues.Count ];

			// Each voltage is turned into a divider resistance and then into its natural
			// logarithm, which becomes the y value of the fit.
			for ( int i = 0; i < resistanceValues.Length; i++ )
				resistanceValues [ i ] = Math.Log ( GetResistance ( voltageValues [ i ] ) );

			// Celsius readings are shifted to kelvins before inversion. For example, 25 °C becomes
			// 1/298.15, about 0.003354.
			for ( int i = 0; i < inverseTemperatureValues.Length; i++ )
				inverseTemperatureValues [ i ] = 1 / ( ( temperatureScale == TemperatureScale.Celsius ) ? ToKelvins ( quantityValues [ i ] ) : quantityValues [ i ] );

			LinearFitResults linearFitResults = Statistics.GetLinearFit ( inverseTemperatureValues, resistanceValues );

			coefficient = linearFitResults.Slope;
			referenceTemperature = ToKelvins ( 25 );
			// Adding B/Tref to ln rInfinity gives ln Rref. The stored reference resistance is
			// therefore the fitted resistance at 25 °C, and CalculateRInfinity reproduces the
			// fitted rInfinity from it.
			double intercept = linearFitResults.Intercept + coefficient / referenceTemperature;
			referenceResistance = Math.Exp ( intercept );
			CalculateRInfinity ( );

		}

		/// <summary>
		/// Implements Sensor.Clone.
		/// </summary>
		/// <returns>A deep copy of this Thermistor object.</returns>
		public override Sensor Clone ( )
		{

			// The constructor recomputes rInfinity and derives the scale from the unit.
			// referenceTemperature comes from its field initializer, 298.15 K.
			Thermistor thermistor = new Thermistor ( name, quantity, unit, coefficient, referenceResistance, probeResistance );
			thermistor.maxVoltage = maxVoltage;

			return thermistor;

		}

		public override void FromXml ( XmlElement xmlElement )
		{

			base.FromXml ( xmlElement );

			if ( xmlElement.Attributes [ "type" ].Value != "Thermistor" )
			{
				ArgumentException ex = new ArgumentException ( "Invalid sensor type." );
				ex.Data.Add ( "Expected type", "Thermistor" );
				ex.Data.Add ( "Received type", xmlElement.Attributes [ "type" ].Value );
				throw ex;
			}

			// The scale is derived from the unit the base class just read. Any unit other than "K"
			// or "°C" is reset to "°C".
			switch ( unit )
			{

				case "K":
					temperatureScale = TemperatureScale.Kelvin;
					break;

				case "°C":
					temperatureScale = TemperatureScale.Celsius;
					break;

				default:
					unit = "°C";
					temperatureScale = TemperatureScale.Celsius;
					break;

			}

			// Values that fail to parse fall back to the static defaults. Only
			// Reference/Resistance is read from the Reference element, so referenceTemperature
			// keeps its current value.
			if ( xmlElement.HasChildNodes )
			{

				XmlNode xmlNode = xmlElement.SelectSingleNode ( "child::Coefficient" );
				double d;
				coefficient = double.TryParse ( xmlNode.InnerXml, NumberStyles.Float, CultureInfo.InvariantCulture, out d ) ? d : DefaultCoefficient;

				xmlNode = xmlElement.SelectSingleNode ( "child::Reference/Resistance" );
				referenceResistance = double.TryParse ( xmlNode.InnerXml, NumberStyles.Float, CultureInfo.InvariantCulture, out d ) ? d : DefaultReferenceResistance;

				xmlNode = xmlElement.SelectSingleNode ( "child::ProbeResistance" );
				probeResistance = double.TryParse ( xmlNode.InnerXml, NumberStyles.Float, CultureInfo.InvariantCulture, out d ) ? d : DefaultProbeResistance;

				// Needed because coefficient and referenceResistance were assigned directly to the
				// fields, which skips the property setters that would refresh rInfinity.
				CalculateRInfinity ( );

			}

		}

		/// <summary>
		/// The optional formats apply, in order, to the reference resistance, reference
		/// temperature, coefficient and probe resistance.
		/// </summary>
		public override string GetParameterString ( params string [ ] format )
		{

			string referenceResistanceFormat = ( format != null && format.Length > 0 ) ? format [ 0 ] : "f0";
			string referenceTemperatureFormat = ( format != null && format.Length > 1 ) ? format [ 1 ] : "f2";
			string coefficientFormat = ( format != null && format.Length > 2 ) ? format [ 2 ] : "f0";
			string probeResistanceFormat = ( format != null && format.Length > 3 ) ? format [ 3 ] : "f0";

			string str = string.Format ( "Reference: {0} Ω at {1} K", referenceResistance.ToString ( referenceResistanceFormat ), referenceTemperature.ToString ( referenceTemperatureFormat ) );
			str += Environment.NewLine + string.Format ( "Coefficient: {0} K", coefficient.ToString ( coefficientFormat ) );
			str += Environment.NewLine + string.Format ( "Probe resistance: {0} Ω", probeResistance.ToString ( probeResistanceFormat ) );

			return str;

		}

		public override double GetValue ( double voltage )
		{

			double resistance = GetResistance ( voltage );

			// Inverts R = rInfinity × e^(B/T) to get T = B / ln(R/rInfinity). With the defaults,
			// 2.5 V on a 5 V divider gives R = 10000 Ω, so T = 3977 / 13.339 ≈ 298.15 K, which is
			// returned as 25 °C.
			double temperature = coefficient / Math.Log ( resistance / rInfinity );

			if ( temperatureScale == TemperatureScale.Kelvin )
				return temperature;

			return ToCelsius ( temperature );

		}

		/// <summary>
		/// Converts the given temperature from Kelvins to centigrade.
		/// </summary>
		/// <param name="kelvin">The temperature in Kelvins.</param>
		/// <returns>The temperature in centigrade.</returns>
		public static double ToCelsius ( double kelvin )
		{
			return kelvin - ZeroCelsius;
		}

		/// <summary>
		/// Converts the given temperature from centigrade to Kelvins.
		/// </summary>
		/// <param name="centigrade">The temperature in centigrade.</param>
		/// <returns>The temperature in Kelvins.</returns>
		public static double ToKelvins ( double centigrade )
		{
			return centigrade + ZeroCelsius;
		}

		public override XmlElement ToXml ( XmlDocument context )
		{

			XmlElement xmlElement = base.ToXml ( context );

			XmlElement coefficientElement = context.CreateElement ( "Coefficient" );
			XmlElement referenceElement = context.CreateElement ( "Reference" );
			XmlElement referenceTemperatureElement = context.CreateElement ( "Temperature" );
			XmlElement referenceResistanceElement = context.CreateElement ( "Resistance" );
			XmlElement probeResistanceElement = context.CreateElement ( "ProbeResistance" );

			xmlElement.SetAttribute ( "type", "Thermistor" );

			coefficientElement.SetAttribute ( "unit", "K" );
			coefficientElement.InnerXml = coefficient.ToString ( CultureInfo.InvariantCulture );
			xmlElement.AppendChild ( coefficientElement );

			// The reference temperature and resistance are nested under a single Reference
			// element. FromXml reads the resistance back by the path Reference/Resistance.
			referenceTemperatureElement.SetAttribute ( "unit", "K" );
			referenceTemperatureElement.InnerXml = referenceTemperature.ToString ( CultureInfo.InvariantCulture );
			referenceElement.AppendChild ( referenceTemperatureElement );

			referenceResistanceElement.SetAttribute ( "unit", "Ω" );
			referenceResistanceElement.InnerXml = referenceResistance.ToString ( CultureInfo.InvariantCulture );
			referenceElement.AppendChild ( referenceResistanceElement );

			xmlElement.AppendChild ( referenceElement );

			probeResistanceElement.SetAttribute ( "unit", "Ω" );
			probeResistanceElement.InnerXml = probeResistance.ToString ( CultureInfo.InvariantCulture );
			xmlElement.AppendChild ( probeResistanceElement );

			return xmlElement;

		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Returns the coefficient calculated from two resistance-temperature pairs.
		/// </summary>
		protected double GetCoefficient ( double resistance1, double temperature1, double resistance2, double temperature2 )
		{
			// Solves the two-point form of B: (ln R1 − ln R2) × T1·T2 / (T2 − T1), with both
			// temperatures in kelvins.
			return ( Math.Log ( resistance1 ) - Math.Log ( resistance2 ) ) * ( temperature1 * temperature2 / ( temperature2 - temperature1 ) );
		}

		/// <summary>
		/// Calculates the resistance at infinite temperature.
		/// </summary>
		protected void CalculateRInfinity ( )
		{
			// rInfinity = Rref × e^(−B/Tref), the resistance the model approaches as the
			// temperature rises without limit.
			rInfinity = referenceResistance * Math.Exp ( -coefficient / referenceTemperature );
		}

		/// <summary>
		/// Returns the resistance of the thermistor as measured by the probe of the
		/// resistance network.
		/// </summary>
		/// <param name="voltage">The corresponding sensor voltage.</param>
		/// <returns>The resistance in ohms.</returns>
		protected double GetResistance ( double voltage )
		{
			// Solves the divider for the thermistor resistance: R = Rprobe × V / (Vmax − V). With
			// Rprobe = 10000 Ω, 1 V on a 5 V supply gives 2500 Ω. At V equal to Vmax the
			// denominator is zero.
			return probeResistance * voltage / ( maxVoltage - voltage );
		}

		#endregion
	}

	#endregion

	#region UserSensor class

	/// <summary>
	/// Converts voltages with a caller-supplied SensorConverter delegate. When no converter is set,
	/// it passes voltages through unchanged.
	/// </summary>
	public class UserSensor : Sensor
	{
		#region Protected fields

		/// <summary>
		/// Delegate the defines how voltage data are converted to physical quantity data.
		/// </summary>
		protected SensorConverter converter;

		protected string parameterString;

		#endregion

		#region Constructors

		public UserSensor ( string name, string quantity, string unit, SensorConverter converter ) : base ( name, quantity, unit )
		{
			this.converter = converter;
		}

		public UserSensor ( string name, string quantity, string unit ) : this ( name, quantity, unit, null )
		{
		}

		public UserSensor ( ) : this ( string.Empty, string.Empty, string.Empty, null )
		{

		}

		#endregion

		#region Public properties

		public SensorConverter Converter
		{
			get { return converter; }
			set { converter = value; }
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Calibration is not supported.
		/// </summary>
		public override void Calibrate ( IList<double> voltageValues, IList<double> quantityValues )
		{
			throw new NotSupportedException ( );
		}

		public override Sensor Clone ( )
		{
			// The clone refers to the same converter delegate as the original.
			return new UserSensor ( name, quantity, unit, converter );
		}

		/// <summary>
		/// The format arguments are ignored; the stored parameterString is returned as it is.
		/// </summary>
		public override string GetParameterString ( params string [ ] format )
		{
			return parameterString;
		}

		public override double GetValue ( double voltage )
		{
			if ( converter == null )
				return voltage;
			else
				return converter.Invoke ( voltage );
		}

		public override double [ ] GetValues ( double [ ] voltages )
		{

			// With no converter, the input array itself is returned rather than a new array.
			if ( converter == null )
				return voltages;

			double [ ] values = new double [ voltages.Length ];

			for ( int i = 0; i < values.Length; i++ )
				values [ i ] = converter.Invoke ( voltages [ i ] );

			return values;

		}

		#endregion
	}

	#endregion
}
