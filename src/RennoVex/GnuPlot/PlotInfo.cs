/*
 * Builds the text of one GnuPlot plot clause for a curve whose points follow inline. It picks the
 * plot style from whether the curve has error bars, a line or a symbol, then adds the title, the
 * line colour and width, and the point type and size.
 */
using System.Globalization;
using RennoVex.Controls;

namespace RennoVex.GnuPlot {
    /// <summary>
    /// One clause of a GnuPlot plot command, drawing a curve from inline data ('-').
    /// </summary>
    public class PlotInfo {
        protected Curve curve;

        public PlotInfo(Curve curve) {
            this.curve = curve;
        }

        /// <summary>
        /// The clause, e.g. '-' using 1:2 title "Data" with lines linecolor rgb "#800000" linewidth 1.
        /// </summary>
        public override string ToString() {
            // Error bars win over line and symbol: a curve with an error bar uses three columns
            // and yerrorbars whatever else it has.
            string style;
            if (curve.ErrorBar != null)
                style = "using 1:2:3 with yerrorbars";
            else if (curve.HasLine && curve.Symbol != null)
                style = "using 1:2 with linespoints";
            else if (curve.Symbol != null)
                style = "using 1:2 with points";
            else
                style = "using 1:2 with lines";

            // An empty or null label gives notitle; otherwise the label is quoted by
            // GnuPlotTextWriter.
            string clause = string.Format("'-' {0} {1}", style,
                string.IsNullOrEmpty(curve.Label) ? "notitle" : "title " + GnuPlotTextWriter.Quote(curve.Label));

            if (curve.HasLine) {
                clause += string.Format(CultureInfo.InvariantCulture, " linecolor rgb \"{0}\" linewidth {1}",
                    GnuPlotTextWriter.GetColourString(curve.Line.Color), curve.Line.Width);
            }
            if (curve.Symbol != null) {
                // Symbol size is divided by 8, so size 12 gives pointsize 1.5.
                clause += string.Format(CultureInfo.InvariantCulture, " pointtype {0} pointsize {1:0.##}",
                    GetPointType(curve.Symbol.Type), curve.Symbol.Size / 8);
                // A symbol-only curve takes its colour from the symbol's solid fill, since no line
                // colour was written.
                if (!curve.HasLine && curve.Symbol.Fill is System.Drawing.SolidBrush)
                    clause += string.Format(" linecolor rgb \"{0}\"", GnuPlotTextWriter.GetColourString((curve.Symbol.Fill as System.Drawing.SolidBrush).Color));
            }
            return clause;
        }

        /// <summary>
        /// GnuPlot's filled point type for a symbol.
        /// </summary>
        protected static int GetPointType(SymbolType type) {
            // Symbol types not listed give point type 0.
            switch (type) {
                case SymbolType.Circle:
                    return 7;
                case SymbolType.Square:
                    return 5;
                case SymbolType.UpTriangle:
                    return 9;
                case SymbolType.DownTriangle:
                    return 11;
                default:
                    return 0;
            }
        }
    }
}
