using System;
using System.Xml;
using RennoVex.Mathematics;

namespace RennoVex.SignalAnalysis
{
    /// <summary>
    /// A single sinusoid: amplitude times sin(2π·frequency·time + phase).
    /// </summary>
    public class Sine : IXmlConvertible
    {
        protected double frequency;
        protected double amplitude;
        protected double phase;

        //Constructors

        /// <summary>
        /// Constructs a new instance of a <see cref="Sine"/> signal using the specified frequency, amplitude and phase.
        /// </summary>
        /// <param name="frequency">The oscillation frequency, in cycles per second.</param>
        /// <param name="amplitude">The amplitude of the signal.</param>
        /// <param name="phase">The phase of the signal, in radians.</param>
        public Sine(double frequency, double amplitude, double phase)
        {
            this.frequency = frequency;
            this.amplitude = amplitude;
            this.phase = phase;
        }

        /// <summary>
        /// Constructs a new instance of a <see cref="Sine"/> signal using the values frequency 1 hertz, amplitude 1, and phase 0 radians as defaults.
        /// </summary>
        public Sine() : this(1.0, 1.0, 0.0) { }

        //Properties

        /// <summary>
        /// The oscillation frequency, in cycles per second.
        /// </summary>
        public double Frequency { get { return frequency; } set { frequency = value; } }

        /// <summary>
        /// The amplitude of this <see cref="Sine"/> instance.
        /// </summary>
        public double Amplitude { get { return amplitude; } set { amplitude = value; } }

        /// <summary>
        /// The phase of this <see cref="Sine"/> instance, in radians.
        /// </summary>
        public double Phase { get { return phase; } set { phase = value; } }

        //Reading and writing capabilities. IXmlConvertible implementation.

        /// <summary>
        /// Loads the <see cref="Sine"/> instance from the specified xml node.
        /// </summary>
        /// <exception cref="ArgumentException">Thrown when the name of the specified xml element is not <c>Sine</c>.</exception>
        /// <seealso cref="IXmlConvertible"/>
        public void FromXml(XmlElement xmlElement)
        {
            Exception ex;
            if (xmlElement.Name != "Sine")
            {
                ex = new ArgumentException("Invalid element name.");
                ex.Data.Add("Expected name", "Sine");
                ex.Data.Add("Received name", xmlElement.Name);
                // All three fields are set to NaN before throwing, so a rejected element leaves no
                // earlier values behind.
                amplitude = double.NaN; frequency = double.NaN; phase = double.NaN;
                throw ex;
            };

            double result;
            
            var current = xmlElement.SelectSingleNode("child::Amplitude");
            // A missing or unparsable child sets only that field to NaN, and the others are still
            // read. Only the first element of each name counts.
            amplitude = current != null && RobustParser.TryParse(current.InnerXml, out result) ? result : double.NaN;

            current = xmlElement.SelectSingleNode("child::Frequency");
            frequency = current != null && RobustParser.TryParse(current.InnerXml, out result) ? result : double.NaN;

            current = xmlElement.SelectSingleNode("child::Phase");
            phase = current != null && RobustParser.TryParse(current.InnerXml, out result) ? result : double.NaN;
        }

        //Value retrieval methods

        public double GetValue(double time) { return amplitude * Math.Sin(2.0 * Math.PI * frequency * time + phase); }
        public double[] GetValues(double[] timeInstances)
        {
            double[] values = new double[timeInstances.Length];
            for (int i = 0; i < values.Length; i++) values[i] = GetValue(timeInstances[i]);
            return values;
        }

        public double[] GetValues(double t0, double dt, int count)
        {
            // A negative count throws OverflowException here.
            double[] values = new double[count];
            double t = t0;
            for (int i = 0; i < values.Length; i++)
            {
                // Each time is computed from i rather than added to t, so rounding does not build
                // up: t0 0, dt 0.1, count 3 gives 0, 0.1, 0.2.
                t = t0 + i * dt;
                values[i] = GetValue(t);
            };
            return values;
        }

        //Auxiliary functions

        public override string ToString()
        {
            return string.Format("Amplitude: {0}. Frequency: {1}. Phase: {2}.", amplitude, frequency, phase);
        }

        public XmlElement ToXml(XmlDocument context)
        {
            var result = context.CreateElement("Sine");

            var current = context.CreateElement("Amplitude");
            // double.ToString uses the current culture, so the text follows the machine's number
            // format.
            current.InnerXml = amplitude.ToString();
            result.AppendChild(current);

            current = context.CreateElement("Frequency");
            current.SetAttribute("unit", "Hz");
            current.InnerXml = frequency.ToString();
            result.AppendChild(current);

            current = context.CreateElement("Phase");
            current.SetAttribute("unit", "rad");
            current.InnerXml = phase.ToString();
            result.AppendChild(current);

            return result;
        }

        /// <summary>
        /// The text is "amplitude;frequency" with an optional ";phase". Empty entries are dropped,
        /// so ";;" acts as one separator, and entries past the third are ignored.
        /// </summary>
        public static bool TryParse(string text, out Sine sine)
        {
            string[] elements = text.Split(new string[]{";"}, StringSplitOptions.RemoveEmptyEntries);
            if(elements.Length < 2)
            {
                sine = null;
                return false;
            }

            double amplitude, frequency;
            if (RobustParser.TryParse(elements[0].Trim(), out amplitude) && RobustParser.TryParse(elements[1].Trim(), out frequency))
            {
                double phase;
                // A missing or unparsable phase still succeeds, with phase 0.
                if(elements.Length > 2 && RobustParser.TryParse(elements[2].Trim(), out phase))
                {
                    // The constructor takes frequency first, the reverse of the text order.
                    sine = new Sine(frequency, amplitude, phase);
                    return true;
                };
                sine = new Sine(frequency, amplitude, 0.0);
                return true;
            };
            sine = null;
            return false;
        }
    }
}
