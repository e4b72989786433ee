/*
 * A numeric range with open or closed ends, an optional name and unit, and a running sum for use
 * as a bin. Test checks an x value against the range through Includes and adds the paired y to Sum
 * when it falls inside. ToString renders the range from a three-character format code, and ToXml
 * and FromXml write and read bounds, inclusion flags, name and unit, but not the sum.
 */
using System;
using System.Xml;

namespace RennoVex
{
    public class Interval : IEquatable<Interval>, IXmlConvertible
    {
        public static string XmlName = "Interval";

        protected string name = string.Empty;

        protected string unit = string.Empty;

        protected double minimum;

        protected double maximum;

        /// <summary>
        /// Collects y values passed to Test; starts at zero and is neither compared nor saved to
        /// XML.
        /// </summary>
        protected double sum;

        protected bool includeMinimum;

        protected bool includeMaximum;

        public Interval(double minimum, double maximum, bool includeMinimum, bool includeMaximum)
        {
            this.minimum = minimum;
            this.maximum = maximum;
            this.includeMinimum = includeMinimum;
            this.includeMaximum = includeMaximum;
            this.sum = 0;
        }

        public Interval(double minimum, double maximum) : this(minimum, maximum, true, true)
        {
        }

        /// <summary>
        /// NaN bounds make every comparison in Includes false, so an interval built this way
        /// contains nothing.
        /// </summary>
        public Interval() : this(double.NaN, double.NaN, false, false)
        {
        }

        public bool IncludeMinimum
        {
            get
            {
                return includeMinimum;
            }
        }

        public bool IncludeMaximum
        {
            get
            {
                return includeMaximum;
            }
        }

        public double Minimum
        {
            get
            {
                return minimum;
            }
        }

        public double Maximum
        {
            get
            {
                return maximum;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        public double Sum
        {
            get
            {
                return sum;
            }
        }

        public string Unit
        {
            get
            {
                return unit;
            }

            set
            {
                unit = value;
            }
        }

        public double Width
        {
            get
            {
                // NaN when either bound is NaN, as in the default interval.
                return maximum - minimum;
            }
        }

        public bool Includes(double value)
        {
            // Each end uses >= or <= when included and a strict comparison otherwise; e.g. [0, 5)
            // includes 0 but not 5.
            bool result = includeMinimum ? (value >= minimum) : (value > minimum);
            result &= includeMaximum ? (value <= maximum) : (value < maximum);
            return result;
        }

        public bool Test(double x, double y)
        {
            // Only an included x adds its y, so values on an open end are not summed.
            bool included = Includes(x);
            if (included)
            {
                sum += y;
            }
            return included;
        }

        public string ToString(string format)
        {
            // Target format: [min unit,max unit)
            // Exact separator depends on format token
            // Unit only sufix is optional (depends on format)

            string bracketLeft, bracketRight, delimiter, unitMinimum, unitMaximum;
            // Character 0 picks the brackets: '(' gives [ or ( on the left and ] or ) on the
            // right, '[' gives the style where an open end's bracket faces outward, anything else
            // gives none. The format needs at least three characters.
            switch (format[0])
            {
                case '(':
                    bracketLeft = includeMinimum ? "[" : "(";
                    bracketRight = includeMaximum ? "]" : ")";
                    break;
                case '[':
                    bracketLeft = includeMinimum ? "[" : "]";
                    bracketRight = includeMaximum ? "]" : "[";
                    break;
                default:
                    bracketLeft = bracketRight = string.Empty;
                    break;
            }

            // Character 1 is the separator; a comma or semicolon gets a space after it.
            delimiter = format[1].ToString();
            if (delimiter == "," || delimiter == ";")
            {
                delimiter += " ";
            }

            // Character 2 places the unit: '1' after the minimum, '2' after the maximum, '3' after
            // both, anything else nowhere; an empty unit is never added.
            switch (format[2])
            {
                case '1':
                    unitMinimum = string.IsNullOrEmpty(unit) ? string.Empty : " " + unit;
                    unitMaximum = string.Empty;
                    break;
                case '2':
                    unitMinimum = string.Empty;
                    unitMaximum = string.IsNullOrEmpty(unit) ? string.Empty : " " + unit;
                    break;
                case '3':
                    unitMinimum = string.IsNullOrEmpty(unit) ? string.Empty : " " + unit;
                    unitMaximum = string.IsNullOrEmpty(unit) ? string.Empty : " " + unit;
                    break;
                default:
                    unitMinimum = string.Empty;
                    unitMaximum = string.Empty;
                    break;
            }

            // Bounds use the current culture. E.g. [0, 5) with unit "m" and format "(,2" gives
            // "[0, 5 m)".
            return bracketLeft + minimum.ToString() + unitMinimum + delimiter +
                maximum.ToString() + unitMaximum + bracketRight;
        }

        public override string ToString()
        {
            // No brackets, a "—" separator and the unit after the maximum: [0, 5] with unit "m"
            // prints "0—5 m".
            return ToString("N—2");
        }

        public bool Equals(Interval other)
        {
            // Sum is ignored; bounds compare with ==, so intervals with NaN bounds never count as
            // equal, not even to themselves.
            bool result = true;
            result &= name == other.name;
            result &= unit == other.unit;
            result &= minimum == other.minimum;
            result &= maximum == other.maximum;
            result &= includeMinimum == other.includeMinimum;
            result &= includeMaximum == other.includeMaximum;
            return result;
        }

        public void FromXml(XmlElement xmlElement)
        {
            // Rejects elements of any other name, compared with the current XmlName.
            if (xmlElement.Name != XmlName)
            {
                throw new ArgumentException("Cannot load Interval data from a different xml element.");
            }

            // An element with no children leaves this interval unchanged.
            if (xmlElement.HasChildNodes)
            {
                double minimum = double.NaN, maximum = double.NaN;
                bool includeMinimum = false, includeMaximum = false;
                bool success = true;

                // GetAttribute gives an empty string for a missing attribute, which matches ToXml
                // leaving out an empty name or unit.
                string name = xmlElement.GetAttribute("name");
                string unit = xmlElement.GetAttribute("unit");

                // Unknown children are skipped; a missing Minimum or Maximum leaves that bound NaN
                // and excluded without counting as a failure.
                foreach (XmlNode node in xmlElement.ChildNodes)
                {
                    if (node is XmlElement)
                    {
                        switch (node.Name)
                        {
                            case "Minimum":
                                // RobustParser accepts either decimal convention, so bounds
                                // written by ToXml under either culture read back; bool.TryParse
                                // reads "True" or "False" regardless of case.
                                success &= RobustParser.TryParse(node.InnerXml, out minimum);
                                success &= bool.TryParse(node.Attributes["included"].Value, out includeMinimum);
                                break;
                            case "Maximum":
                                success &= RobustParser.TryParse(node.InnerXml, out maximum);
                                success &= bool.TryParse(node.Attributes["included"].Value, out includeMaximum);
                                break;
                        }
                    }
                }

                // All fields change together: one failed parse resets the whole interval to the
                // default state rather than keeping a partly read one.
                if (success)
                {
                    this.minimum = minimum;
                    this.includeMinimum = includeMinimum;

                    this.maximum = maximum;
                    this.includeMaximum = includeMaximum;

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

        public XmlElement ToXml(XmlDocument context)
        {
            XmlElement intervalElement = context.CreateElement("Interval");

            if (!string.IsNullOrEmpty(name))
            {
                intervalElement.SetAttribute("name", name);
            }

            if (!string.IsNullOrEmpty(unit))
            {
                intervalElement.SetAttribute("unit", unit);
            }

            XmlElement minimumElement = context.CreateElement("Minimum");
            minimumElement.SetAttribute("included", includeMinimum.ToString());
            // Written with the current culture's number format.
            minimumElement.InnerXml = minimum.ToString();

            intervalElement.AppendChild(minimumElement);

            XmlElement maximumElement = context.CreateElement("Maximum");
            maximumElement.SetAttribute("included", includeMaximum.ToString());
            maximumElement.InnerXml = maximum.ToString();

            intervalElement.AppendChild(maximumElement);

            return intervalElement;
        }
    }
}
