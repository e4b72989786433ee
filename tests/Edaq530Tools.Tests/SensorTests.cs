using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using Noise.DataAcquisition;
using Xunit;

namespace Edaq530Tools.Tests
{
    public class SensorTests
    {
        // D10K (B 3977 K, 10 kΩ at 25 °C) under a 10 kΩ probe resistor: R = Rp·U/(Umax − U).
        // U = Umax/2 gives R = 10 kΩ, i.e. 25 °C; at 0 °C R = 1e4·exp(3977·(1/273.15 − 1/298.15)) = 33900.42 Ω,
        // U = 3.3·R/(R + 1e4) = 2.5482988 V.
        [Theory]
        [InlineData("°C", 3.3, 1.65, 25.0)]
        [InlineData("K", 5.0, 2.5, 298.15)]
        [InlineData("°C", 3.3, 2.5482988, 0.0)]
        public void ThermistorGivesTheTemperatureAtAKnownVoltage(string unit, double maxVoltage, double volts, double expected)
        {
            // MaxVoltage is set after construction; in the K case 5 V puts Umax/2 at 2.5 V, so R =
            // 10 kΩ and T = 298.15 K.
            var thermistor = new Thermistor("T1", "T", unit, 3977, 10e3, 10e3) { MaxVoltage = maxVoltage };
            // Four decimal places, since the 0 °C voltage is itself rounded to eight digits.
            Assert.Equal(expected, thermistor.GetValue(volts), 4);
        }

        // Readings made by independent maths from a sensor other than the default; after calibration
        // the sensor must give back each reading's value (three points fix a two-parameter curve).
        [Theory]
        [InlineData("Linear")]      // 10 + 20·U
        [InlineData("Thermistor")]  // B 3435 K, 10 kΩ at 25 °C, 10 kΩ probe, 3.3 V
        [InlineData("Photoresistor")] // I = 10 lux·(R/50 kΩ)^−0.7, 10 kΩ divider to 3.3 V
        public void CalibrationFromReadingsRecoversTheSensor(string kind)
        {
            // Voltage of resistance r under the 10 kΩ probe at 3.3 V; r = 10 kΩ gives 1.65 V.
            Func<double, double> divider = r => 3.3 * r / (r + 1e4);
            double[] values, volts;
            Sensor sensor;
            switch (kind)
            {
                case "Linear":
                    sensor = new LinearSensor(); values = new[] { 10.0, 30.0, 50.0 }; volts = new[] { 0.0, 1.0, 2.0 }; break;
                case "Thermistor":
                    sensor = new Thermistor(); values = new[] { 0.0, 25.0, 50.0 };
                    // t + 273.15 is kelvin; at 25 °C the exponent is 0, so R = 10 kΩ and U = 1.65
                    // V.
                    volts = values.Select(t => divider(1e4 * Math.Exp(3435 * (1 / (t + 273.15) - 1 / 298.15)))).ToArray(); break;
                default:
                    sensor = new Photoresistor(); values = new[] { 1.0, 10.0, 100.0 };
                    // R = 50 kΩ·(I/10)^(−1/0.7) inverts the curve; 10 lux gives 50 kΩ, so U =
                    // 3.3·5e4/6e4 = 2.75 V.
                    volts = values.Select(i => divider(5e4 * Math.Pow(i / 10, 1 / -0.7))).ToArray(); break;
            }

            sensor.Calibrate(volts, values);

            for (int i = 0; i < volts.Length; i++)
                Assert.Equal(values[i], sensor.GetValue(volts[i]), 6);
        }

        // Linear and Thermistor go through Sensor.Save/Sensor.Open; the others through their own ToXml/FromXml.
        // The photoresistor carries its own 4.7 kΩ divider with the reference at ground.
        // Saved where the decimal separator is a comma, opened where it is a point; names hold & and <.
        [Theory]
        [InlineData("Linear")]
        [InlineData("Thermistor")]
        [InlineData("Photoresistor")]
        [InlineData("UserSensor")]
        public void SensorReadsBackTheXmlItWrote(string kind)
        {
            Sensor sensor, copy;
            switch (kind)
            {
                case "Linear": sensor = new LinearSensor("Force", "F", "N", -2.5, 12.25); break;
                case "Thermistor": sensor = new Thermistor("Water", "T", "K", 3435.5, 4700, 22e3); break;
                case "Photoresistor":
                    sensor = new Photoresistor("LDR", "E", "lux", -0.7, 20, 33e3, 3.3, true, new VoltageDivider(4700, true)); break;
                default: sensor = new UserSensor("Gauge", "ε", "µm/m"); break;
            }
            // The & and < must be escaped in the XML and unescaped again on reading.
            sensor.Name += " & <1>";

            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // Written under a culture with a decimal comma and read under the invariant one,
                // so numbers such as 12.25 or 3435.5 only come back if the format does not follow
                // the culture.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                if (sensor is LinearSensor || sensor is Thermistor)
                {
                    string path = Path.GetTempFileName();
                    sensor.Save(path);
                    Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                    copy = Sensor.Open(path);
                    File.Delete(path);
                }
                else
                {
                    XmlElement xml = sensor.ToXml(new XmlDocument());
                    Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                    // Activator needs a public parameterless constructor on each sensor type.
                    copy = (Sensor)Activator.CreateInstance(sensor.GetType());
                    copy.FromXml(xml);
                }
            }
            finally
            {
                // Restores the thread's culture even when a step throws, so later tests run under
                // it.
                Thread.CurrentThread.CurrentCulture = culture;
            }

            Assert.Equal(sensor.Name + sensor.GetLabel(), copy.Name + copy.GetLabel());
            Assert.Equal(sensor.GetValue(1.2), copy.GetValue(1.2), 9);
        }

        // The unit sets a thermistor's maximum voltage; the sensor dialog works on a clone.
        [Fact]
        public void ThermistorCloneConvertsLikeTheOriginal()
        {
            // The clone must carry the 5 V maximum, or 2.0 V would convert against another one.
            var thermistor = new Thermistor("T1") { MaxVoltage = 5.0 };
            Assert.Equal(thermistor.GetValue(2.0), thermistor.Clone().GetValue(2.0), 9);
        }

        /// <summary>
        /// Each FromXml checks the element it is given and throws ArgumentException for another
        /// sensor's XML.
        /// </summary>
        [Fact]
        public void FromXmlRefusesAnotherSensorType()
        {
            XmlElement linear = new LinearSensor().ToXml(new XmlDocument());
            Assert.Throws<ArgumentException>(() => new Thermistor().FromXml(linear));
            Assert.Throws<ArgumentException>(() => new Photoresistor().FromXml(linear));
            Assert.Throws<ArgumentException>(() => new VoltageDivider().FromXml(linear));
            Assert.Throws<ArgumentException>(() => new LinearSensor().FromXml(new Thermistor().ToXml(new XmlDocument())));
        }

        [Fact]
        public void UserSensorConvertsThroughItsConverterAndHasNoCalibration()
        {
            // With 400u − 100, 0 V gives −100 and 0.5 V gives 100.
            var sensor = new UserSensor("Gauge", "ε", "µm/m", u => 400 * u - 100);
            Assert.Equal(new[] { -100.0, 100.0 }, sensor.GetValues(new[] { 0.0, 0.5 }));
            Assert.Throws<NotSupportedException>(() => sensor.Calibrate(new[] { 0.0, 1.0 }, new[] { 0.0, 1.0 }));
        }
    }
}
