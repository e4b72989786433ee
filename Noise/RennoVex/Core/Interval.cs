namespace RennoVex.Core
{
    /// <summary>Describes the possibly open-ended interval between two points on the number line
    /// with unit and used for accumulation of y values.</summary>
    public class Interval : System.IEquatable<Interval>, IXmlConvertible
    {
        /// <summary>
        /// The parameterless constructor leaves both bounds NaN. Every comparison with NaN is
        /// false, so such an interval includes no value and is not equal even to itself.
        /// </summary>
        protected double minimum;
        protected double maximum;
        /// <summary>
        /// Only Test changes the sum. ToXml does not write it and FromXml does not touch it, so a
        /// reload into an existing instance keeps the old total.
        /// </summary>
        protected double sum;
        protected bool includeMinimum;
        protected bool includeMaximum;
        protected string name = string.Empty;
        protected string unit = string.Empty;

        /// <summary>Initializes a new instance of Interval structure with given bounds.</summary>
        /// <param name="minimum">Open-ended interval lower bound.</param>
        /// <param name="maximum">Open-ended interval upper bound.</param>
        /// <param name="includeMinimum">Whether lower bound is part of the interval.</param>
        /// <param name="includeMaximum">Whether upper bound is part of the interval.</param>
        public Interval(double minimum, double maximum, bool includeMinimum, bool includeMaximum)
        {
            this.minimum = minimum;
            this.maximum = maximum;
            this.includeMinimum = includeMinimum;
            this.includeMaximum = includeMaximum;
            this.sum = 0.0;
        }
        /// <summary>Initializes a new instance of Interval structure with given bounds,
        /// with inclusive bounds.</summary>
        /// <param name="minimum">Interval lower bound.</param>
        /// <param name="maximum">Interval upper bound.</param>
        public Interval(double minimum, double maximum) : this(minimum, maximum, true, true) { }
        /// <summary>Initializes a new instance of Interval structure with empty values
        /// for bounds and sum.</summary>
        public Interval() : this(double.NaN, double.NaN, false, false) { }
        /// <summary>Gets a value determining if the minimum value of the interval
        /// must be accounted to test x values.</summary>
        public bool IncludeMinimum { get { return this.includeMinimum; } }
        /// <summary>Gets a value determining if the maximum value of the interval
        /// must be accounted to test x values.</summary>
        public bool IncludeMaximum { get { return this.includeMaximum; } }
        /// <summary>Gets the minimum value of the interval.</summary>
        public double Minimum { get { return this.minimum; } }
        /// <summary>Gets the maximum value of the interval.</summary>
        public double Maximum { get { return this.maximum; } }
        /// <summary>Gets or sets the interval name.</summary>
        public string Name { get { return this.name; } set { this.name = value; } }
        /// <summary>Gets the sum of y values belonging to the given interval boundaries.</summary>
        public double Sum { get { return this.sum; } }
        /// <summary>Gets or sets the interval unit.</summary>
        public string Unit { get { return this.unit; } set { this.unit = value; } }
        /// <summary>Gets the distance between the minimum and the maximum values of the interval.</summary>
        public double Width { get { return maximum - minimum; } }
        /// <summary>Tests if given x value belongs to the interval.</summary>
        /// <param name="value">Value to be tested.</param>
        /// <returns>true if given value is within valid interval, false otherwise.</returns>
        public bool Includes(double value)
        {
            // Each bound is checked on its own. For example, with bounds 1 and 2, minimum included
            // and maximum excluded, 1 is inside and 2 is outside. A minimum above the maximum
            // includes nothing.
            bool valid = this.includeMinimum ? value >= this.minimum : value > this.minimum;
            valid &= this.includeMaximum ? value <= this.maximum : value < this.maximum;
            return valid;
        }
        /// <summary>Tests if given x value belongs to the interval and accounts for given y,
        /// in case it is valid.</summary>
        /// <param name="x">x value to be tested.</param>
        /// <param name="y">y value to be accounted.</param>
        /// <returns>true if given x value is valid within the interval, false otherwise.</returns>
        public bool Test(double x, double y)
        {
            // A y value is added only when its x falls inside. Samples outside the interval are
            // dropped without notice.
            bool acceptable = this.Includes(x);
            if (acceptable)
                this.sum += y;
            return acceptable;
        }
        /// <summary>Returns a string representing the Interval structure
        /// by parts and with a given mask string.</summary>
        /// <param name="format">Formatting string determining if minimum and maximum
        /// must be enclosed in round or square brackets, representing their inclusion
        /// or exclusion to the interval, what should be the divider between them and
        /// whether the unit is shown at none, both, left or right sides of the interval.</param>
        /// <returns>String representing the Interval structure
        /// by parts and with a given mask.</returns>
        public string ToString(string format)
        {
            string parenthesis1, parenthesis2, divider, unit1, unit2;
            // The format needs at least three characters, or indexing throws. A first character of
            // '[' marks an excluded bound with a reversed bracket. '(' marks it with a
            // parenthesis, and any other character drops the brackets.
            switch (format[0])
            {
                case '[':
                    parenthesis1 = this.includeMinimum ? "[" : "]";
                    parenthesis2 = this.includeMaximum ? "]" : "[";
                    break;
                case '(':
                    parenthesis1 = this.includeMinimum ? "[" : "(";
                    parenthesis2 = this.includeMaximum ? "]" : ")";
                    break;
                default:
                    parenthesis1 = parenthesis2 = string.Empty;
                    break;
            }
            // The second character is used as the divider exactly as given. A comma or semicolon
            // gets a trailing space.
            divider = format[1].ToString();
            if (divider == "," || divider == ";")
                divider += " ";
            // The third character places the unit: '1' after the minimum, '2' after the maximum,
            // '3' after both, anything else nowhere.
            switch (format[2])
            {
                case '1':
                    unit1 = string.IsNullOrEmpty(this.unit) ? string.Empty : " " + this.unit;
                    unit2 = string.Empty;
                    break;
                case '2':
                    unit1 = string.Empty;
                    unit2 = string.IsNullOrEmpty(this.unit) ? string.Empty : " " + this.unit;
                    break;
                case '3':
                    unit1 = string.IsNullOrEmpty(this.unit) ? string.Empty : " " + this.unit;
                    unit2 = string.IsNullOrEmpty(this.unit) ? string.Empty : " " + this.unit;
                    break;
                default:
                    unit1 = string.Empty;
                    unit2 = string.Empty;
                    break;
            }
            // For example, "[;2" on bounds 1 and 2, minimum included, maximum excluded, unit "Hz"
            // gives "[1; 2 Hz[". Numbers use the current culture here, unlike ToXml.
            return parenthesis1 + this.minimum.ToString() + unit1
                + divider + this.maximum.ToString() + unit2 + parenthesis2;
        }
        /// <summary>Returns a string representing the Interval structure by parts and with a given mask.
        /// The format is 'min—max unit' without brackets.</summary>
        /// <returns>String representing the Interval structure by parts and with a given mask.</returns>
        public override string ToString() { return this.ToString("N—2"); }

        /// <summary>Indicates whether the current object is equal to another object of the same type.</summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>true if the current object is equal to the other parameter; otherwise, false.</returns>
        public bool Equals(Interval other)
        {
            // The sum is not compared, so intervals with different totals can be equal. The other
            // interval must not be null.
            bool identical = true;
            identical &= this.name == other.name;
            identical &= this.unit == other.unit;
            identical &= this.minimum == other.minimum;
            identical &= this.maximum == other.maximum;
            identical &= this.includeMinimum == other.includeMinimum;
            identical &= this.includeMaximum == other.includeMaximum;
            return identical;
        }

        /// <summary>Loads the interval data from a given xml element.</summary>
        /// <param name="xmlElement">Xml element to load values from.</param>
        public void FromXml(System.Xml.XmlElement xmlElement)
        {
            // The element name must be exactly "Interval".
            if (xmlElement.Name != "Interval")
                throw new System.ArgumentException("Cannot load Interval data from a different xml element.");
            // An element without children leaves every field unchanged, including name and unit.
            if (xmlElement.HasChildNodes)
            {
                // A missing Minimum or Maximum child leaves that bound NaN and its flag false
                // without marking the load invalid.
                double min = double.NaN, max = double.NaN;
                bool incMin = false, incMax = false, valid = true;
                // GetAttribute gives an empty string for an absent attribute. This matches ToXml,
                // which omits an empty name or unit.
                string name = xmlElement.GetAttribute("name");
                string unit = xmlElement.GetAttribute("unit");
                foreach (System.Xml.XmlNode node in xmlElement.ChildNodes)
                {
                    if (node is System.Xml.XmlElement)
                    {
                        switch (node.Name)
                        {
                            case "Minimum":
                                valid &= double.TryParse(node.InnerXml, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out min);
                                // The included attribute is read without a presence check, so a
                                // bound element without it throws instead of marking the load
                                // invalid.
                                valid &= bool.TryParse(node.Attributes["included"].Value, out incMin);
                                break;
                            case "Maximum":
                                valid &= double.TryParse(node.InnerXml, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out max);
                                valid &= bool.TryParse(node.Attributes["included"].Value, out incMax);
                                break;
                        }
                    }
                }
                // Loading is all or nothing. Any failed parse resets the interval to NaN bounds,
                // excluded flags and empty name and unit.
                if (valid)
                {
                    this.minimum = min;
                    this.includeMinimum = incMin;
                    this.maximum = max;
                    this.includeMaximum = incMax;
                    this.name = name;
                    this.unit = unit;
                }
                else
                {
                    this.minimum = double.NaN;
                    this.includeMinimum = false;
                    this.maximum = double.NaN;
                    this.includeMaximum = false;
                    this.name = string.Empty;
                    this.unit = string.Empty;
                }
            }
        }
        /// <summary>Saves the interval data to a xml element and returns it.</summary>
        /// <param name="context">Document to create the xml element in.</param>
        /// <returns>The interval representation as a new xml element.</returns>
        public System.Xml.XmlElement ToXml(System.Xml.XmlDocument context)
        {
            System.Xml.XmlElement intervalNode = context.CreateElement("Interval");
            if (!string.IsNullOrEmpty(this.name))
                intervalNode.SetAttribute("name", this.name);
            if (!string.IsNullOrEmpty(this.unit))
                intervalNode.SetAttribute("unit", this.unit);
            System.Xml.XmlElement boundNode = context.CreateElement("Minimum");
            boundNode.SetAttribute("included", this.includeMinimum.ToString());
            // The invariant culture lets FromXml parse the bound back on any locale. The flag is
            // written as "True" or "False", which bool.TryParse accepts.
            boundNode.InnerXml = this.minimum.ToString(System.Globalization.CultureInfo.InvariantCulture);
            intervalNode.AppendChild(boundNode);
            boundNode = context.CreateElement("Maximum");
            boundNode.SetAttribute("included", this.includeMaximum.ToString());
            boundNode.InnerXml = this.maximum.ToString(System.Globalization.CultureInfo.InvariantCulture);
            intervalNode.AppendChild(boundNode);
            return intervalNode;
        }
    }
}
