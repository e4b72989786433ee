using System;
using System.Globalization;
using RennoVex.Core;

namespace RennoVex.SignalAnalysis
{
    /// <summary>
    /// Implements an incremented <see cref="IScale"/>.
    /// </summary>
    public class ScaleByIncrement : IScale, IXmlConvertible
    {
        /// <summary>
        /// Only the count, the start and the step are stored, and EndValue is derived from them.
        /// Unlike ScaleByBounds, no setter has anything to recompute. The scale is always linear.
        /// </summary>
        protected int count;
        protected double increment;
        protected double startValue;
        protected string name = String.Empty;
        protected string unit = String.Empty;

        /// <summary>
        /// Initialises a new instance of the <see cref="ScaleByIncrement"/> class.
        /// </summary>
        /// <param name="count">The number of indices in the scale.</param>
        /// <param name="increment">The increment in the scale.</param>
        /// <param name="startValue">The firt value in the scale.</param>
        public ScaleByIncrement(int count, double increment, double startValue)
        {
            this.count = count;
            this.increment = increment;
            this.startValue = startValue;
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="ScaleByIncrement"/> class.
        /// </summary>
        /// <param name="count">The number of indices in the scale.</param>
        /// <param name="increment">The increment in the scale.</param>
        public ScaleByIncrement(int count, double increment) : this(count, increment, 0) { }

        /// <summary>
        /// Initialises a new instance of the <see cref="ScaleByIncrement"/> class.
        /// </summary>
        public ScaleByIncrement() : this(128, 1, 0) { }

        /// <summary>
        /// Gets the number of indices.
        /// </summary>
        public int Count
        {
            get
            {
                return this.count;
            }
            set
            {
                // Changing the count moves EndValue but leaves the value at every existing index
                // unchanged.
                this.count = value;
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
            }
        }

        /// <summary>
        /// Gets the last value in the scale.
        /// </summary>
        public double EndValue
        {
            get
            {
                // Example: count 128, increment 1 and start 0 give 127. A count of 0 gives the
                // start minus one increment, and a negative increment puts the end below the
                // start.
                return this.startValue + ( this.count - 1 ) * this.increment;
            }
        }

        /// <summary>
        /// Gets the increment in the scale.
        /// </summary>
        public double Increment
        {
            get
            {
                return this.increment;
            }
            set
            {
                this.increment = value;
            }
        }

        /// <summary>
        /// Gets a <see cref="System.Boolean"/> value indicating whether the scale is logarithmic.
        /// </summary>
        public bool IsLogarithmic
        {
            get
            {
                // This is always false, so ToXml writes False and the element carries the same
                // children as a ScaleByBounds element.
                return false;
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
                // There is no bounds check, so indices outside 0 to count - 1 are extrapolated
                // linearly.
                return this.startValue + index * this.increment;
            }
        }

        /// <summary>
        /// Creates a clone of the <see cref="ScaleByIncrement"/> object.
        /// </summary>
        /// <returns>A clone of the object.</returns>
        public IScale Clone()
        {
            // Name and unit go through the property setters after construction because no
            // constructor takes them.
            return new ScaleByIncrement(this.count, this.increment, this.startValue) { Name = this.name, Unit = this.unit };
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
            if ( xmlElement.Name != "Scale" )
            {
                throw new ArgumentException("Cannot load Scale data from a different xml element.");
            }
            else
            {
                if ( xmlElement.HasChildNodes )
                {
                    // Absent children keep these defaults without clearing success; only a present
                    // child that fails to parse clears it. The EndValue and IsLogarithmic children
                    // are ignored because both are derived in this class.
                    int parsedCount = -1;
                    double parsedStartValue = double.NaN;
                    double parsedIncrement = double.NaN;
                    bool success = true;

                    // A missing attribute reads as an empty string, matching ToXml, which omits
                    // empty values.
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
                                    // Invariant culture reads the R-formatted text from ToXml
                                    // whatever the current culture is.
                                    success &= Double.TryParse(node.InnerXml, NumberStyles.Float, CultureInfo.InvariantCulture, out parsedStartValue);
                                    break;
                                case "Increment":
                                    success &= Double.TryParse(node.InnerXml, NumberStyles.Float, CultureInfo.InvariantCulture, out parsedIncrement);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }

                    if ( success )
                    {
                        // Fields are assigned together only after every present child has parsed,
                        // so a load never mixes old and new values.
                        this.count = parsedCount;
                        this.increment = parsedIncrement;
                        this.startValue = parsedStartValue;
                        this.name = name;
                        this.unit = unit;
                    }
                    else
                    {
                        // On failure the scale is reset to empty with NaN values instead of
                        // keeping its previous state.
                        this.count = 0;
                        this.increment = double.NaN;
                        this.startValue = double.NaN;
                        this.name = string.Empty;
                        this.unit = string.Empty;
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
            System.Xml.XmlElement xmlElement = context.CreateElement("Scale");
            // Signal.FromXml treats every type value other than ByBounds as this class.
            xmlElement.SetAttribute("type", "ByIncrement");
            if ( !String.IsNullOrEmpty(this.name) )
            {
                xmlElement.SetAttribute("name", this.name);
            }
            if ( !String.IsNullOrEmpty(this.unit) )
            {
                xmlElement.SetAttribute("unit", this.unit);
            }
            System.Xml.XmlElement subElement = context.CreateElement("StartValue");
            subElement.InnerXml = this.startValue.ToString("R", CultureInfo.InvariantCulture);
            xmlElement.AppendChild(subElement);

            subElement = context.CreateElement("EndValue");
            // The derived end value is written so the element mirrors ScaleByBounds output;
            // FromXml in this class does not read it back.
            subElement.InnerXml = this.EndValue.ToString("R", CultureInfo.InvariantCulture);
            xmlElement.AppendChild(subElement);

            subElement = context.CreateElement("Count");
            subElement.InnerXml = this.count.ToString();
            xmlElement.AppendChild(subElement);

            subElement = context.CreateElement("IsLogarithmic");
            subElement.InnerXml = this.IsLogarithmic.ToString();
            xmlElement.AppendChild(subElement);

            subElement = context.CreateElement("Increment");
            subElement.InnerXml = this.increment.ToString("R", CultureInfo.InvariantCulture);
            xmlElement.AppendChild(subElement);

            return xmlElement;
        }
    }
}
