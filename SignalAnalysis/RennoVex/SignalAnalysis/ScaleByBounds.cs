using System;
using System.Globalization;
using RennoVex.Core;

namespace RennoVex.SignalAnalysis
{
    /// <summary>
    /// Implements a bounded <see cref="IScale"/>.
    /// </summary>
    public class ScaleByBounds : IScale, IXmlConvertible
    {
        /// <summary>
        /// The bounds and the count are the stored inputs. The increment is derived from them and
        /// every setter that changes an input recomputes it. In linear mode the increment is the
        /// step added per index. In logarithmic mode it is the ratio multiplied per index.
        /// </summary>
        protected int count;
        protected double startValue;
        protected double endValue;
        protected double increment;
        protected bool isLogarithmic;
        protected string name = String.Empty;
        protected string unit = String.Empty;

        /// <summary>
        /// Initialises a new instance of the <see cref="ScaleByBounds"/> class.
        /// </summary>
        /// <param name="count">The expected number of indices in the scale.</param>
        /// <param name="startValue">The first value in this scale.</param>
        /// <param name="endValue">The last value in this scale.</param>
        /// <param name="isLogarithmic">A <see cref="System.Boolean"/> indicating whether values are logarithmic.</param>
        public ScaleByBounds(int count, double startValue, double endValue, bool isLogarithmic)
        {
            // The fields are assigned before the increment is computed because the formula reads
            // them. Example: count 5 from 0 to 1 gives a linear step of 0.25 (0, 0.25, 0.5, 0.75,
            // 1). Count 5 from 1 to 16 in logarithmic mode gives a ratio of 16^(1/4) = 2 (1, 2, 4,
            // 8, 16).
            this.count = count;
            this.startValue = startValue;
            this.endValue = endValue;
            // A count of 1 makes the divisor zero, so the increment becomes infinite or NaN. In
            // logarithmic mode a zero start, or bounds of opposite sign, also give a non-finite
            // increment.
            this.isLogarithmic = isLogarithmic;

            // Pow was used due to overloading ambiguity.
            this.increment = isLogarithmic ? Math.Pow(endValue / startValue, 1.0 / ( count - 1 )) : ( endValue - startValue ) / ( count - 1 );
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="ScaleByBounds"/> class.
        /// </summary>
        /// <param name="count">The expected number of indices in the scale.</param>
        /// <param name="startValue">The first value in this scale.</param>
        /// <param name="endValue">The last value in this scale.</param>
        public ScaleByBounds(int count, double startValue, double endValue) : this(count, startValue, endValue, false) { }

        /// <summary>
        /// Initialises a new instance of the <see cref="ScaleByBounds"/> class.
        /// </summary>
        public ScaleByBounds() : this(128, 0, 1, false) { }

        /// <summary>
        /// Gets or sets the number of indices.
        /// </summary>
        public int Count
        {
            get
            {
                return this.count;
            }
            set
            {
                this.count = value;
                // Each setter assigns its field first and then recomputes the increment from the
                // current fields, so the increment always matches the latest inputs.
                this.increment = isLogarithmic ? Math.Pow(endValue / startValue, 1.0 / ( count - 1 )) : ( endValue - startValue ) / ( count - 1 );
            }
        }

        /// <summary>
        /// Gets or sets the name of the scale.
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        /// <summary>
        /// Gets or sets the first value in the scale.
        /// </summary>
        public double StartValue
        {
            get
            {
                return this.startValue;
            }
            set
            {
                this.startValue = value;
                this.increment = isLogarithmic ? Math.Pow(endValue / startValue, 1.0 / ( count - 1 )) : ( endValue - startValue ) / ( count - 1 );
            }
        }

        /// <summary>
        /// Gets or sets the last value in the scale.
        /// </summary>
        public double EndValue
        {
            get
            {
                return this.endValue;
            }
            set
            {
                this.endValue = value;
                this.increment = isLogarithmic ? Math.Pow(endValue / startValue, 1.0 / ( count - 1 )) : ( endValue - startValue ) / ( count - 1 );
            }
        }

        /// <summary>
        /// Gets or sets the unit of the metric in the scale.
        /// </summary>
        public string Unit
        {
            get
            {
                return this.unit;
            }
            set
            {
                this.unit = value;
            }
        }

        /// <summary>
        /// Gets the value of the metric increment.
        /// </summary>
        public double Increment
        {
            get
            {
                return this.increment;
            }
        }

        /// <summary>
        /// Gets or sets a <see cref="System.Boolean"/> value indicating whether the scale is logarithmic.
        /// </summary>
        public bool IsLogarithmic
        {
            get
            {
                return this.isLogarithmic;
            }
            set
            {
                this.isLogarithmic = value;
                // Switching the mode reinterprets the same bounds, turning the increment from a
                // step into a ratio or back.
                this.increment = isLogarithmic ? Math.Pow(endValue / startValue, 1.0 / ( count - 1 )) : ( endValue - startValue ) / ( count - 1 );
            }
        }

        /// <summary>
        /// Gets the value in the scale at the specified index.
        /// </summary>
        /// <param name="index">The index to retrieve data from.</param>
        /// <returns>The value in the scale at the specified index.</returns>
        public double this[int index]
        {
            get 
            {
                // There is no bounds check, so indices below 0 or past count - 1 are extrapolated
                // along the scale. Each value is computed from the start rather than from the
                // previous value, so rounding does not accumulate across indices. The value at
                // count - 1 equals endValue only up to rounding.
                return this.isLogarithmic ? this.startValue * Math.Pow(this.increment, index) : this.startValue + index * this.increment;
            }
        }

        /// <summary>
        /// Creates a clone of the <see cref="ScaleByBounds"/> object.
        /// </summary>
        /// <returns>A clone of the object.</returns>
        public IScale Clone()
        {
            // The constructor recomputes the increment from the same inputs, so the clone's
            // increment matches without being copied. Name and unit are set afterwards because no
            // constructor takes them.
            return new ScaleByBounds(this.count, this.startValue, this.endValue, this.isLogarithmic) { Name = this.name, Unit = this.unit };
        }

        /// <summary>
        /// Gets the values in the <see cref="IScale"/> as an <see cref="System.Double"/> array.
        /// </summary>
        /// <returns>An array containing the values in the <see cref="IScale"/>.</returns>
        public double[] GetValues()
        {
            // A count of 0 gives an empty array, and a negative count makes the allocation throw.
            double[] result = new double[this.count];
            for ( int i = 0; i < this.count; i++ )
            {
                result[i] = this[i];
            }
            return result;
        }

        /// <summary>
        /// Initialises values from an <see cref="XmlElement"/> instance.
        /// </summary>
        /// <param name="xmlElement">A <see cref= "XmlElement "/> instance containing the state of an object of type
        /// <see cref="IXmlConvertible"/>.</param>
        /// <exception cref="System.ArgumentException"><paramref name="xmlElement"/> element is invalid.</exception>
        public void FromXml(System.Xml.XmlElement xmlElement)
        {
            // Only an element named Scale is accepted. The type attribute is not checked here;
            // Signal.FromXml uses it to pick the class.
            if ( xmlElement.Name != "Scale" )
            {
                throw new ArgumentException("Cannot load Scale data from a different xml element.");
            }
            else
            {
                // An element with no child nodes leaves the current state unchanged.
                if ( xmlElement.HasChildNodes )
                {
                    // Any absent child keeps its default here. Success only turns false when a
                    // child is present and fails to parse. Unknown children are ignored, including
                    // the Increment that ToXml writes, because the increment is derived.
                    int parsedCount = -1;
                    double parsedStartValue = double.NaN;
                    double parsedEndValue = double.NaN;
                    bool parsedIsLogarithmic = false;
                    bool success = true;

                    // GetAttribute returns an empty string when the attribute is absent. This
                    // matches ToXml, which omits an empty name or unit.
                    string name = xmlElement.GetAttribute("name");
                    string unit = xmlElement.GetAttribute("unit");

                    foreach ( System.Xml.XmlNode node in xmlElement.ChildNodes )
                    {
                        if ( node is System.Xml.XmlElement )
                        {
                            switch ( node.Name )
                            {
                                case "Count":
                                    success &= Int32.TryParse(node.InnerXml, out parsedCount);
                                    break;
                                case "StartValue":
                                    // Invariant culture with the float style reads the round-trip
                                    // text written by ToXml whatever the current culture is.
                                    success &= Double.TryParse(node.InnerXml, NumberStyles.Float, CultureInfo.InvariantCulture, out parsedStartValue);
                                    break;
                                case "EndValue":
                                    success &= Double.TryParse(node.InnerXml, NumberStyles.Float, CultureInfo.InvariantCulture, out parsedEndValue);
                                    break;
                                case "IsLogarithmic":
                                    // Boolean.TryParse accepts the True or False text that
                                    // bool.ToString writes, ignoring case.
                                    success &= Boolean.TryParse(node.InnerXml, out parsedIsLogarithmic);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }

                    if ( success )
                    {
                        // All fields are assigned together only after every present child has
                        // parsed, so a load never leaves a mix of old and new values.
                        this.count = parsedCount;
                        this.startValue = parsedStartValue;
                        this.endValue = parsedEndValue;
                        this.isLogarithmic = parsedIsLogarithmic;
                        this.increment = isLogarithmic ?   Math.Pow(endValue / startValue, 1.0 / ( count - 1 )) : ( endValue - startValue ) / ( count - 1 );
                        this.name = name;
                        this.unit = unit;
                    }
                    else
                    {
                        // On failure the object is reset to an empty scale with NaN values and
                        // empty strings rather than keeping its previous state.
                        this.count = 0;
                        this.startValue = double.NaN;
                        this.endValue = double.NaN;
                        this.isLogarithmic = false;
                        this.increment = double.NaN;
                        this.name = String.Empty;
                        this.unit = String.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Gets a <see cref="XmlElement"/> instance representing the state of an object of type <see cref="IXmlConvertible"/>.
        /// </summary>
        /// <param name="context">A <see cref="XmlDocument"/> object representing the context in which the result will
        /// be added.</param>
        /// <returns>A <see cref="XmlElement"/> instance representing the state of an object of type <see cref="IXmlConvertible"/>.</returns>
        public System.Xml.XmlElement ToXml(System.Xml.XmlDocument context)
        {
            // The type attribute lets Signal.FromXml choose between ScaleByBounds and
            // ScaleByIncrement when reading the element back.
            System.Xml.XmlElement xmlElement = context.CreateElement("Scale");
            xmlElement.SetAttribute("type", "ByBounds");
            if ( !String.IsNullOrEmpty(this.name) )
            {
                xmlElement.SetAttribute("name", this.name);
            }
            if ( !String.IsNullOrEmpty(this.unit) )
            {
                xmlElement.SetAttribute("unit", this.unit);
            }
            System.Xml.XmlElement subElement = context.CreateElement("StartValue");
            // R formatting keeps enough digits for the double to parse back to the same value.
            subElement.InnerXml = this.startValue.ToString("R", CultureInfo.InvariantCulture);
            xmlElement.AppendChild(subElement);

            subElement = context.CreateElement("EndValue");
            subElement.InnerXml = this.endValue.ToString("R", CultureInfo.InvariantCulture);
            xmlElement.AppendChild(subElement);

            subElement = context.CreateElement("Count");
            subElement.InnerXml = this.count.ToString();
            xmlElement.AppendChild(subElement);

            subElement = context.CreateElement("IsLogarithmic");
            subElement.InnerXml = this.isLogarithmic.ToString();
            xmlElement.AppendChild(subElement);

            subElement = context.CreateElement("Increment");
            // The increment is written for readers of the XML; FromXml in this class recomputes it
            // from the bounds instead.
            subElement.InnerXml = this.increment.ToString("R", CultureInfo.InvariantCulture);
            xmlElement.AppendChild(subElement);

            return xmlElement;
        }
    }
}
