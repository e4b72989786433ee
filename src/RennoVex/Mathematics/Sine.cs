/*
 * Models a single sinusoid A·sin(2π·f·t + φ), and a sum of such sinusoids that serves as a fit
 * function. A Sine can be evaluated at one time, at listed times or on an evenly stepped grid. It
 * can be written to and read from an XML element named Sine with Amplitude, Frequency and Phase
 * children, and parsed from text of the form amplitude;frequency;phase. SineFitFunction flattens a
 * list of Sine objects into one parameter array, three entries per sine, and evaluates their sum
 * or the residuals against measured data.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml;

namespace RennoVex.Mathematics
{
    public class Sine : RennoVex.IXmlConvertible
    {
        /// <summary>
        /// The argument order is frequency, amplitude, phase, which differs from the
        /// amplitude-first order used by the text and XML forms.
        /// </summary>
        public Sine(double frequency, double amplitude, double phase)
        {
            this.frequency = frequency;
            this.amplitude = amplitude;
            this.phase = phase;
        }

        /// <summary>
        /// The defaults give a unit sine of one cycle per time unit with zero phase, so
        /// GetValue(0.25) returns sin(π/2) = 1.
        /// </summary>
        public Sine()
            : this(1, 1, 0)
        { }

        public double Frequency
        {
            get
            {
                return this.frequency;
            }

            set
            {
                this.frequency = value;
            }
        }

        public double Amplitude
        {
            get
            {
                return this.amplitude;
            }

            set
            {
                this.amplitude = value;
            }
        }

        public double Phase
        {
            get
            {
                return this.phase;
            }

            set
            {
                this.phase = value;
            }
        }

        /// <summary>
        /// Initialises the object frow an XML element.
        /// </summary>
        public void FromXml(XmlElement xmlElement)
        {
            // On a wrong element name all three fields are set to NaN before the throw, so the
            // earlier values are lost rather than kept.
            if (xmlElement.Name != "Sine")
            {
                var exception = new ArgumentException("Invalid element name.");
                exception.Data.Add("Expected name", "Sine");
                exception.Data.Add("Received name", xmlElement.Name);

                this.amplitude = double.NaN;
                this.frequency = double.NaN;
                this.phase = double.NaN;

                throw exception;
            }

            double parsedAmplitude;
            var childNode = xmlElement.SelectSingleNode("child::Amplitude");
            // A missing child, or text that RobustParser cannot read, yields NaN for that field
            // instead of an exception, and the remaining fields are still read.
            this.amplitude = childNode != null && RobustParser.TryParse(childNode.InnerXml, out parsedAmplitude) ? parsedAmplitude : double.NaN;

            double parsedFrequency;
            childNode = xmlElement.SelectSingleNode("child::Frequency");
            this.frequency = childNode != null && RobustParser.TryParse(childNode.InnerXml, out parsedFrequency) ? parsedFrequency : double.NaN;

            double parsedPhase;
            childNode = xmlElement.SelectSingleNode("child::Phase");
            this.phase = childNode != null && RobustParser.TryParse(childNode.InnerXml, out parsedPhase) ? parsedPhase : double.NaN;
        }

        public double GetValue(double time)
        {
            // Phase is in radians and frequency in cycles per unit of time; for example A=2, f=50,
            // φ=0 at t=0.005 gives 2·sin(π/2) = 2.
            return this.amplitude * Math.Sin(2 * Math.PI * this.frequency * time + this.phase);
        }

        public double[] GetValues(double[] timeInstances)
        {
            var values = new double[timeInstances.Length];

            for (int i = 0; i < values.Length; i++)
            {
                values[i] = this.GetValue(timeInstances[i]);
            }

            return values;
        }

        public double[] GetValues(double t0, double dt, int count)
        {
            var values = new double[count];
            // Time advances by repeated addition, so rounding error can build up over long runs; a
            // negative count makes the array allocation throw.
            double t = t0;

            for (int i = 0; i < values.Length; i++)
            {
                values[i] = this.GetValue(t);
                t += dt;
            }

            return values;
        }

        public override string ToString()
        {
            return string.Format("Amplitude: {0}. Frequency: {1}. Phase: {2}.", this.amplitude, this.frequency, this.phase);
        }

        /// <summary>
        /// Creates an XML element that fully represents the object.
        /// </summary>
        public XmlElement ToXml(XmlDocument context)
        {
            var xmlElement = context.CreateElement("Sine");
            XmlElement childNode = null;

            childNode = context.CreateElement("Amplitude");
            // Values are written with the current culture's default number format, and FromXml
            // reads them back through RobustParser.
            childNode.InnerXml = amplitude.ToString();
            xmlElement.AppendChild(childNode);

            childNode = context.CreateElement("Frequency");
            // The unit attributes are informational only; FromXml reads just the inner text.
            childNode.SetAttribute("unit", "Hz");
            childNode.InnerXml = frequency.ToString();
            xmlElement.AppendChild(childNode);

            childNode = context.CreateElement("Phase");
            childNode.SetAttribute("unit", "rad");
            childNode.InnerXml = phase.ToString();
            xmlElement.AppendChild(childNode);

            return xmlElement;
        }

        /// <summary>
        /// Parses sine stated in the form A;f;p
        /// where A is the amplitude, f is the frequency and p is the phase.
        /// </summary>
        public static bool TryParse(string text, out Sine sine)
        {
            // Empty tokens are dropped, so "2;;50" still yields amplitude 2 and frequency 50; a
            // null text throws here.
            var tokens = text.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);

            if (tokens.Length < 2)
            {
                sine = null;
                return false;
            }

            double parsedAmplitude;
            double parsedFrequency;
            double parsedPhase;

            if (RobustParser.TryParse(tokens[0].Trim(), out parsedAmplitude) &&
                RobustParser.TryParse(tokens[1].Trim(), out parsedFrequency))
            {
                // A third token that fails to parse is ignored and the phase falls back to 0, so
                // "2;50;x" still succeeds; tokens after the third are never read.
                if (tokens.Length > 2 && RobustParser.TryParse(tokens[2].Trim(), out parsedPhase))
                {
                    sine = new Sine(parsedFrequency, parsedAmplitude, parsedPhase);
                    return true;
                }

                sine = new Sine(parsedFrequency, parsedAmplitude, 0);
                return true;
            }

            sine = null;
            return false;
        }
        protected double frequency;
        protected double amplitude;
        protected double phase;
    }

    public class SineFitFunction : IFitFunction
    {
        public SineFitFunction(System.Collections.Generic.IList<Sine> sines)
        {
            // Parameters are laid out as amplitude, frequency, phase for each sine, so two sines
            // give six entries with the second sine's amplitude at index 3.
            this.parameters = new double[sines.Count * 3];

            for (int i = 0; i < sines.Count; i++)
            {
                var index = i * 3;
                this.parameters[index] = sines[i].Amplitude;
                this.parameters[index + 1] = sines[i].Frequency;
                this.parameters[index + 2] = sines[i].Phase;
            }
        }

        /// <summary>
        /// The getter returns the array itself and the setter stores the given one, so changing its
        /// entries changes the model; entries past the last full triple are ignored.
        /// </summary>
        public double[] Parameters
        {
            get
            {
                return this.parameters;
            }

            set
            {
                this.parameters = value;
            }
        }

        /// <summary>
        /// Each residual is measured minus model, and y must be at least as long as x; with no
        /// parameters each residual equals y[i].
        /// </summary>
        public double[] GetResiduals(double[] x, double[] y)
        {
            var residuals = new double[x.Length];
            var values = this.GetValues(x);

            for (int i = 0; i < values.Length; i++)
            {
                residuals[i] = y[i] - values[i];
            }

            return residuals;
        }

        public double GetValue(double x)
        {
            double accumulator = 0;

            // Integer division drops any incomplete trailing triple, and with no sines the result
            // is 0.
            for (int numberOfSine = 0; numberOfSine < parameters.Length / 3; numberOfSine++)
            {
                var index = 3 * numberOfSine;
                var amplitude = this.parameters[index];
                var frequency = this.parameters[index + 1];
                var phase = this.parameters[index + 2];

                accumulator += amplitude * Math.Sin(2 * Math.PI * frequency * x + phase);
            }

            return accumulator;
        }

        public double[] GetValues(double[] x)
        {
            var values = new double[x.Length];

            // The loop runs sine by sine, adding each component into every point, so each triple
            // is read once and the sums match GetValue point by point.
            for (int numberOfSine = 0; numberOfSine < parameters.Length / 3; numberOfSine++)
            {
                var index = 3 * numberOfSine;
                var amplitude = this.parameters[index];
                var frequency = this.parameters[index + 1];
                var phase = this.parameters[index + 2];

                for (int i = 0; i < x.Length; i++)
                {
                    var argument = x[i];
                    values[i] += amplitude * Math.Sin(2 * Math.PI * frequency * argument + phase);
                }
            }

            return values;
        }

        protected double[] parameters;
    }
}
