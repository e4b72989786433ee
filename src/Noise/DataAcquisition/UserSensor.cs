using System.Collections.Generic;

namespace Noise.DataAcquisition
{
	/// <summary>
	/// Provides the ability to convert voltage to measured quantities through a given conversion formula.
	/// </summary>
	public class UserSensor:Sensor
	{
		/// <summary>
		/// The delegate used to convert voltage to the measured quantity.
		/// </summary>
		protected SensorConverter converter;
		/// <summary>
		/// Describes the parameters used for the conversion of voltage to the measured quantity.
		/// </summary>
		protected string parameterString;

		/// <summary>
		/// Initializes a new instance of the <see cref="UserSensor"/> class.
		/// </summary>
		/// <param name="name">The name of the sensor.</param>
		/// <param name="quantity">The quantity measured by the sensor.</param>
		/// <param name="unit">The unit of measured quantity.</param>
		/// <param name="converter">The delegate that converts voltage values to measued quantities.</param>
		public UserSensor(string name, string quantity, string unit, SensorConverter converter)
			:base(name, quantity, unit)
		{
			// A null converter is allowed; conversion then passes voltages through unchanged.
			this.converter = converter;
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="UserSensor"/> class.
		/// </summary>
		/// <param name="name">The name of the sensor.</param>
		/// <param name="quantity">The quantity measured by the sensor.</param>
		/// <param name="unit">The unit of measured quantity.</param>
		public UserSensor(string name, string quantity, string unit)
			:this(name, quantity, unit, null)
		{
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="UserSensor"/> class.
		/// </summary>
		public UserSensor()
			:this(string.Empty, string.Empty, string.Empty, null )
		{
		}
		/// <summary>
		/// Gets or sets the delegate that converts voltage values to measued quantities.
		/// </summary>
		public SensorConverter Converter
		{
			get { return this.converter; }
			set { this.converter = value; }
		}
		/// <summary>
		/// Calibration is not supported for sensors with a user-defined conversion.
		/// </summary>
		/// <param name="voltageValues">A set of voltage values.</param>
		/// <param name="quantityValues">A set of quantity values.</param>
		public override void Calibrate(IList<double> voltageValues, IList<double> quantityValues)
		{
			// Always throws, so callers must not calibrate a UserSensor through the base Sensor
			// type.
			throw new System.NotSupportedException();
		}
		/// <summary>
		/// Creates a deep copy of the instance of the <see cref="UserSensor"/> class.
		/// </summary>
		/// <returns>A deep copy of the <see cref="UserSensor"/> instance.</returns>
		public override Sensor Clone()
		{
			// The copy refers to the same converter delegate; only the reference is copied.
			return new UserSensor(this.name, this.quantity, this.unit, this.converter);
		}
		/// <summary>
		/// Gets the string describing the parameters used for the conversion of voltage to the measured quantity.
		/// </summary>
		/// <param name="format">Redundant.</param>
		/// <returns>The string describing the parameters used for the conversion of voltage to the measured quantity.</returns>
		public override string GetParameterString(params string[] format)
		{
			// The format arguments are ignored.
			return this.parameterString;
		}
		/// <summary>
		/// Returns the measured quantity that corresponds to the specified voltage.
		/// </summary>
		/// <param name="voltage">The voltage value to convert to the measured quantity.</param>
		/// <returns>The measured quantity that corresponds to the specified voltage.</returns>
		public override double GetValue(double voltage)
		{
			// Without a converter the voltage itself is the quantity, an identity conversion.
			if (this.converter == null) return voltage;
			return this.converter(voltage);
		}
		/// <summary>
		/// Returns the measured quantities that correspond to the list of specified voltages.
		/// </summary>
		/// <param name="voltages">The voltage value to convert to the measured quantity.</param>
		/// <returns>The measured quantities that correspond to the list of specified voltages.</returns>
		public override double[] GetValues(double[] voltages)
		{
			// Returns the input array itself, not a copy, so changes to the result also change the
			// caller's voltages.
			if (this.converter == null) return voltages;
			double[] result = new double[voltages.Length];
			// The converter runs once per element in index order; if it throws, the exception
			// propagates and no partial result is returned.
			for (int i = 0; i < result.Length; i++) result[i] = this.converter(voltages[i]);
			return result;
		}
	}
}
