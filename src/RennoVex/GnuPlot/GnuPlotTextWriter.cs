/*
 * Builds gnuplot script text. Expression and Keyword hold fragments of script text that the +
 * operator joins with a space, and FontInfo carries a font's name, style and size and converts to
 * and from System.Drawing.Font. GnuPlotTextWriter is a StreamWriter that writes script commands
 * and inline data: the terminal line, the output path, axis settings, then a plot command followed
 * by its data blocks. Numbers are written with commas replaced by points so the script reads the
 * same under cultures that use a decimal comma. The writer enforces no order; the caller decides
 * which commands to write and when.
 */
using System;
using System.Drawing;

namespace RennoVex.GnuPlot
{
    public class Expression
    {
        protected Expression(string text)
        {
            this.text = text;
        }

        protected string text;

        public virtual string Text
        {
            get { return this.text; }
        }

        #region Public Methods

        public override string ToString()
        {
            return this.Text;
        }

        #endregion

        #region Operators

        /// <summary>
        /// The result is a plain Expression holding the joined text, so a subclass that overrides
        /// Text keeps its text in the result but not its type.
        /// </summary>
        public static Expression operator +(Expression left, Expression right)
        {
            return new Expression(string.Format("{0} {1}", left.Text, right.Text));
        }

        #endregion
    }

    public class FontInfo
    {
        public FontInfo(string name, FontStyle style, float size)
        {
            this.name = name;
            this.style = style;
            this.size = size;
        }

        public FontInfo(string name, float size)
            : this(name, FontStyle.Regular, size)
        {
        }

        public FontInfo(string name)
            : this(name, FontStyle.Regular, 12)
        {
        }

        protected string name;
        protected FontStyle style;
        protected float size;

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public FontStyle Style
        {
            get { return this.style; }
            set { this.style = value; }
        }

        public float Size
        {
            get { return this.size; }
            set { this.size = value; }
        }

        #region Casts

        public static explicit operator FontInfo(Font font)
        {
            return new FontInfo(font.FontFamily.Name, font.Style, font.Size);
        }

        /// <summary>
        /// Builds a new Font on each conversion, which the caller then owns and disposes.
        /// </summary>
        public static explicit operator Font(FontInfo fontInfo)
        {
            return new Font(fontInfo.Name, fontInfo.Size, fontInfo.Style);
        }

        #endregion
    }

    public class GnuPlotTextWriter : System.IO.StreamWriter
    {
        #region Constructors

        public GnuPlotTextWriter(System.IO.Stream stream, Terminal terminal)
            : base(stream)
        {
            this.terminal = terminal;
        }

        public GnuPlotTextWriter(string path, Terminal terminal)
            : base(path)
        {
            this.terminal = terminal;
        }

        public GnuPlotTextWriter(string path)
            : this(path, Terminal.EpsMonochrome)
        {
        }

        #endregion

        /// <summary>
        /// Selects the set terminal line; any value other than EpsColour writes monochrome EPS.
        /// </summary>
        protected Terminal terminal;

        protected Axis axisX = new Axis("x");
        protected Axis axisY = new Axis("y");
        protected Axis axisZ = new Axis("z");
        protected FontInfo baseFont = new FontInfo("Helvetica", 12);
        /// <summary>
        /// Default target written by WriteOutput when includePath is true.
        /// </summary>
        protected string outputPath = "Plot.eps";

        #region Public Properties

        public Axis AxisX
        {
            get { return this.axisX; }
            set { this.axisX = value; }
        }

        public Axis AxisY
        {
            get { return this.axisY; }
            set { this.axisY = value; }
        }

        public Axis AxisZ
        {
            get { return this.axisZ; }
            set { this.axisZ = value; }
        }

        public FontInfo BaseFont
        {
            get { return this.baseFont; }
            set { this.baseFont = value; }
        }

        public string OutputPath
        {
            get { return this.outputPath; }
            set { this.outputPath = value; }
        }

        public Terminal Terminal
        {
            get { return this.terminal; }
            set { this.terminal = value; }
        }

        #endregion

        #region Static Public Methods

        /// <summary>
        /// Wraps text in double quotes for use as a gnuplot string; null or empty text is returned
        /// unchanged, so the result may be null.
        /// </summary>
        public static string Quote(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                return "\"" + text + "\"";
            }
            else
                return text;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Axis text is written with Write, so any line break must come from the axis string
        /// itself.
        /// </summary>
        public void WriteAxisX()
        {
            if (this.axisX != null)
                this.Write(this.axisX.ToGnuPlotString(AxisType.X));
        }

        public void WriteAxisY()
        {
            if (this.axisY != null)
                this.Write(this.axisY.ToGnuPlotString(AxisType.Y));
        }

        public void WriteAxisZ()
        {
            if (this.axisZ != null)
                this.Write(this.axisZ.ToGnuPlotString(AxisType.Z));
        }

        public void WriteBorder(Border border)
        {
            this.WriteLine("set border " + ((int)border).ToString());
        }

        public void WriteComment(string comment)
        {
            this.WriteLine("# " + comment);
        }

        /// <summary>
        /// Writes one plot command naming every visible curve that has points, then one data block
        /// per curve in the same order, each ending with "end". Both loops use the same filter,
        /// which keeps the blocks matched to the plot entries, so a change to one test has to be
        /// made to both.
        /// </summary>
        public void WriteCurveList(RennoVex.Controls.CurveList curveList)
        {
            if (curveList == null)
                return;

            bool first = true;
            for (int i = 0; i < curveList.Count; i++)
                if (curveList[i] != null && curveList[i].Visible && curveList[i].Points != null && curveList[i].Points.Count >= 1)
                {
                    WritePlot(curveList[i], first);
                    first = false;
                }
            this.WriteLine();

            bool isPoint;
            DataPoint point;

            for (int i = 0; i < curveList.Count; i++)
                if (curveList[i] != null && curveList[i].Visible && curveList[i].Points != null && curveList[i].Points.Count >= 1)
                {
                    // Curves with an error bar get a third column, holding the point's Error when
                    // it is a DataPoint and 0.0 otherwise.
                    isPoint = curveList[i].ErrorBar != null;

                    for (int j = 0; j < curveList[i].Points.Count; j++)
                    {
                        if (isPoint)
                        {
                            point = curveList[i].Points[j] as DataPoint;
                            // E4 gives scientific form with four decimals, e.g. 1234.5 becomes
                            // 1.2345E+003, and the comma replacement undoes cultures that use a
                            // decimal comma.
                            this.WriteLine("{0}\t{1}\t{2}", curveList[i].Points[j].X.ToString("E4").Replace(',', '.'), curveList[i].Points[j].Y.ToString("E4").Replace(',', '.'), point != null ? point.Error.ToString("E4").Replace(',', '.') : "0.0");
                        }
                        else
                            this.WriteLine("{0}\t{1}", curveList[i].Points[j].X.ToString("E4").Replace(',', '.'), curveList[i].Points[j].Y.ToString("E4").Replace(',', '.'));
                    }
                    this.WriteLine("end");
                }
        }

        /// <summary>
        /// Writes each non-empty row on one line with its values joined by separator; null or empty
        /// rows are skipped without a blank line, and a blank line followed by "e" ends the block.
        /// </summary>
        public void WriteInlineData(double[][] data, string format, string separator)
        {
            if (data == null) return;

            for (int i = 0; i < data.Length; i++)
                if (data[i] != null && data[i].Length > 0)
                {
                    string s = data[i][0].ToString(format).Replace(',', '.');
                    for (int j = 1; j < data[i].Length; j++)
                        s += separator + data[i][j].ToString(format).Replace(',', '.');
                    this.WriteLine(s);
                }

            this.WriteLine();
            this.WriteLine("e");
        }

        public void WriteInlineData(double[][] data)
        {
            this.WriteInlineData(data, "f3", "\t");
        }

        public void WriteInlineData(RennoVex.Mathematics.Complex[][] data, string format, string separator)
        {
            if (data == null) return;

            // Complex values are reduced to their magnitudes and written through the double
            // overload, so phase is not written.
            double[][] magnitudes = new double[data.Length][];

            for (int i = 0; i < magnitudes.Length; i++)
            {
                magnitudes[i] = new double[data[i].Length];

                for (int j = 0; j < data[i].Length; j++)
                    magnitudes[i][j] = data[i][j].Magnitude;
            }

            this.WriteInlineData(magnitudes, format, separator);
        }

        public void WriteInlineData(RennoVex.Mathematics.Complex[][] data)
        {
            this.WriteInlineData(data, "f3", "\t");
        }

        /// <summary>
        /// Row i holds x[i] followed by y[0][i], y[1][i] and so on, so each y array needs at least
        /// x.Length values; the block ends with "e" and no blank line.
        /// </summary>
        public void WriteXYData(double[] x, double[][] y, string format, string separator)
        {
            if (x == null) return;
            if (y == null) return;

            for (int i = 0; i < x.Length; i++)
            {
                string s = x[i].ToString(format).Replace(',', '.');
                for (int j = 0; j < y.Length; j++)
                    s += separator + y[j][i].ToString(format).Replace(',', '.');
                this.WriteLine(s);
            }

            this.WriteLine("e");
        }

        public void WriteXYData(double[] x, double[][] y)
        {
            this.WriteXYData(x, y, "f3", "\t");
        }

        public void WriteOutput(bool includePath)
        {
            this.Write("set output");
            // With includePath false or an empty path, a bare "set output" is written.
            if (includePath && !string.IsNullOrEmpty(this.outputPath))
                this.WriteLine(" " + Quote(this.outputPath));
            else
                this.WriteLine();
        }

        /// <summary>
        /// Writes no line break: the first call starts with "plot", later ones append ", " entries
        /// on the same line, and the caller ends the line.
        /// </summary>
        public void WritePlot(PlotInfo plot, bool first)
        {
            if (first)
                this.Write(string.Format("plot {0}", plot));
            else
                this.Write(string.Format(", {0}", plot));
        }

        public void WritePlot(RennoVex.Controls.Curve curve, bool first)
        {
            this.WritePlot(new PlotInfo(curve), first);
        }

        /// <summary>
        /// Builds a comment line of length '#' characters; zero gives an empty line.
        /// </summary>
        public void WriteSeparatorLine(int length)
        {
            string s = string.Empty;
            for (int i = 0; i < length; i++)
                s += "#";
            this.WriteLine(s);
        }

        public void WriteTerminal()
        {
            string s = "set terminal";

            switch (this.terminal)
            {
                case Terminal.EpsColour:
                    s += " postscript eps enhanced colour";
                    break;
                case Terminal.EpsMonochrome:
                default:
                    s += " postscript eps enhanced monochrome";
                    break;
            }

            // The base font is appended as a quoted name and a size, e.g. "Helvetica" 12 for the
            // default.
            s += string.Format(" {0} {1}", Quote(this.baseFont.Name), this.baseFont.Size);

            this.WriteLine(s);
        }

        public void WriteVariable(string name, string value)
        {
            // A null or empty name writes nothing.
            if (string.IsNullOrEmpty(name))
                return;

            this.WriteLine(string.Format("{0} = {1}", name, value));
        }

        public void WriteVariable(string name, double value)
        {
            this.WriteVariable(name, value.ToString().Replace(',', '.'));
        }

        #endregion

        #region Static Public Methods

        /// <summary>
        /// Formats the red, green and blue channels as two hex digits each, e.g. Color.Red gives
        /// #FF0000; alpha is dropped.
        /// </summary>
        public static string GetColourString(Color colour)
        {
            string result = "#";
            result += colour.R.ToString("X2");
            result += colour.G.ToString("X2");
            result += colour.B.ToString("X2");
            return result;
        }

        #endregion


    }

    /// <summary>
    /// A GNU plot keyword or reserved work.
    /// </summary>
    public class Keyword : Expression
    {
        /// <summary>
        /// Protected like Expression's constructor, so instances are made only within this type or
        /// types derived from it.
        /// </summary>
        protected Keyword(string text)
            : base(text)
        {
        }
    }
}
