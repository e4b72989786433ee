using System.Globalization;

namespace RennoVex.GnuPlot {
    public enum AxisType {
        X,
        Y,
        Z
    }

    /// <summary>
    /// The settings of one GnuPlot axis: its number format, range and label.
    /// </summary>
    public class Axis {
        protected string name;
        protected string format;
        protected Interval range;
        protected string label;

        public Axis(string name) {
            this.name = name;
        }

        /// <summary>
        /// The GnuPlot tic format, e.g. "%g"; null leaves GnuPlot's default.
        /// </summary>
        public string Format {
            get { return format; }
            set { format = value; }
        }

        /// <summary>
        /// The range; an infinite or NaN bound is left to GnuPlot's autoscaling ("*").
        /// </summary>
        public Interval Range {
            get { return range; }
            set { range = value; }
        }

        public string Label {
            get { return label; }
            set { label = value; }
        }

        /// <summary>
        /// Converts a .NET numeric format string ("g", "F3", "E4"...) to a GnuPlot one ("%g", "%.3f", "%.4e"...).
        /// </summary>
        public static string ToGnuPlotFormat(string format) {
            // A null or empty .NET format falls back to GnuPlot's general "%g".
            if (string.IsNullOrEmpty(format))
                return "%g";
            // Everything after the first letter is taken as the precision. "F3" gives "%.3f", a
            // lone "E" gives "%e", and any other letter maps to %g, e.g. "G5" gives "%.5g".
            string precision = format.Length > 1 ? "." + format.Substring(1) : string.Empty;
            switch (char.ToLowerInvariant(format[0])) {
                case 'f':
                case 'n':
                    return "%" + precision + "f";
                case 'e':
                    return "%" + precision + "e";
                default:
                    return "%" + precision + "g";
            }
        }

        /// <summary>
        /// The GnuPlot commands that set this axis up as the axis of the given type.
        /// </summary>
        public string ToGnuPlotString(AxisType type) {
            // The lower-cased type name is the command prefix, so AxisType.X gives "set xlabel",
            // "set format x" and "set xrange".
            string axis = type.ToString().ToLowerInvariant();
            string result = string.Empty;
            if (label != null)
                result += string.Format("set {0}label \"{1}\"\n", axis, label.Replace("\"", "\\\""));
            if (format != null)
                result += string.Format("set format {0} \"{1}\"\n", axis, format);
            if (range != null)
                result += string.Format("set {0}range [{1}:{2}]\n", axis, ToGnuPlotBound(range.Minimum), ToGnuPlotBound(range.Maximum));
            return result;
        }

        protected static string ToGnuPlotBound(double bound) {
            // "R" with the invariant culture writes a round-trippable value with a '.' decimal
            // point in any culture. A NaN or infinite end becomes "*" so GnuPlot autoscales that
            // end.
            return double.IsNaN(bound) || double.IsInfinity(bound) ? "*" : bound.ToString("R", CultureInfo.InvariantCulture);
        }
    }
}
