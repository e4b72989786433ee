using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using RennoVex.Controls;
using Xunit;

namespace Edaq530Tools.Tests
{
    public class GraphTests
    {
        /// <summary>A NoiseGraph that passes the user's mouse drag on, as the window would.</summary>
        internal class UserGraph : NoiseGraph
        {
            /// <summary>
            /// The mouse handlers are protected, so this subclass calls them. Down, move and up in
            /// that order make one drag with the left button held.
            /// </summary>
            public void Drag(Point from, Point to)
            {
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, from.X, from.Y, 0));
                OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, to.X, to.Y, 0));
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, to.X, to.Y, 0));
            }

            /// <summary>The screen point of a data point, from two readings of GetDataPoint (the mapping is linear).</summary>
            public Point ToScreen(double x, double y)
            {
                // Two readings give the offset and scale of each axis. For example, if a.X = -1
                // and b.X = 4, then x = 2 maps to 3 × 100 / 5 = 60.
                var a = GetDataPoint(new Point(0, 0));
                var b = GetDataPoint(new Point(100, 100));
                return new Point((int)System.Math.Round((x - a.X) * 100 / (b.X - a.X)), (int)System.Math.Round((y - a.Y) * 100 / (b.Y - a.Y)));
            }
        }

        /// <summary>A 400x300 graph with a red line through (0,0) ... (10,10), painted once.</summary>
        internal static UserGraph NewGraph()
        {
            var graph = new UserGraph { Size = new Size(400, 300) };
            var curve = new Curve { Label = "Data" };
            curve.Line.Color = Color.Red;
            for (int i = 0; i <= 10; i++)
                curve.Points.Add(i, i);
            graph.Curves.Add(curve);
            // The graph is painted once before any test maps points with ToScreen.
            // ZoomToRectangleAndReset also paints after its reset before it reads the bounds.
            Draw(graph).Dispose();
            return graph;
        }

        internal static Bitmap Draw(Control control)
        {
            var bitmap = new Bitmap(control.Width, control.Height);
            control.DrawToBitmap(bitmap, control.ClientRectangle);
            return bitmap;
        }

        /// <summary>
        /// Only an exact ARGB match counts, so pixels blended toward another colour are not taken
        /// as red.
        /// </summary>
        static bool HasRed(Bitmap bitmap, Rectangle area) =>
            Enumerable.Range(area.Left, area.Width).Any(x => Enumerable.Range(area.Top, area.Height).Any(y => bitmap.GetPixel(x, y).ToArgb() == Color.Red.ToArgb()));

        [Fact] // dragging from data (2,6) to (4,3) zooms to x 2..4, y 3..6 (within a pixel); "Reset zoom" autoscales to the data, 0..10
        public void ZoomToRectangleAndReset()
        {
            var graph = NewGraph();
            // Data units per screen pixel along x, used as the tolerance for the zoom bounds.
            double pixel = 10.0 / (graph.ToScreen(10, 0).X - graph.ToScreen(0, 0).X);
            graph.Drag(graph.ToScreen(2, 6), graph.ToScreen(4, 3));
            Assert.False(graph.AxisX.Autoscaled);
            Assert.Equal(new[] { 2.0, 4, 3, 6 }, new[] { graph.AxisX.Minimum, graph.AxisX.Maximum, graph.AxisY.Minimum, graph.AxisY.Maximum }, new Near(pixel));

            // Items[0] is the "Reset zoom" entry.
            graph.ContextMenuStrip.Items[0].PerformClick();
            Draw(graph).Dispose();
            Assert.True(graph.AxisX.Autoscaled && graph.AxisY.Autoscaled);
            Assert.Equal(new[] { 0.0, 10, 0, 10 }, new[] { graph.AxisX.Minimum, graph.AxisX.Maximum, graph.AxisY.Minimum, graph.AxisY.Maximum });
        }

        [Fact] // the bounds dialog (what a double click on an axis opens) gives back the bounds typed into it
        public void BoundsDialogGivesTypedBounds()
        {
            using (var editor = new AxisBoundsEditor(0, 10, true))
            {
                ((CheckBox)editor.Controls["checkBox"]).Checked = false;
                // ToString follows the current culture, as typed text would, so the test also
                // holds where the decimal separator is a comma.
                editor.Controls["textBox1"].Text = (2.5).ToString();
                editor.Controls["textBox2"].Text = "7";
                Assert.Equal(new[] { 2.5, 7 }, new[] { editor.Minimum, editor.Maximum });
                Assert.False(editor.Autoscaled);
            }
        }

        [Fact] // the saved PNG is the graph's picture: its size, and the red curve at data point (5,5)
        public void SaveImageWritesThePicture()
        {
            var graph = NewGraph();
            // GetTempFileName creates an empty file, which SaveImage then writes over.
            string path = Path.GetTempFileName();
            graph.SaveImage(path, ImageFormat.Png);
            // The Bitmap holds the file open until it is disposed, so the delete comes after the
            // using block.
            using (var image = new Bitmap(path))
            {
                Assert.Equal(graph.Size, image.Size);
                var p = graph.ToScreen(5, 5);
                // A 5 by 5 square around the point allows for rounding in ToScreen.
                Assert.True(HasRed(image, new Rectangle(p.X - 2, p.Y - 2, 5, 5)));
            }
            File.Delete(path);
        }

        [Fact] // one plot clause per drawn curve (the empty one left out), then each curve's data inline, ended by "end"
        public void GnuPlotScriptHasPlotClausesAndData()
        {
            var graph = new NoiseGraph();
            var line = new Curve { Label = "A" };
            line.Line.Color = Color.Red;
            line.Points.Add(0, 0);
            line.Points.Add(1, 2.5);
            var marks = new Curve { Label = "B", Symbol = Symbol.Circle };
            // A line width of 0 leaves only the symbols, which gives "with points" in the script.
            marks.Line.Width = 0;
            marks.Points.Add(0.5, -1);
            // The empty curve in the middle must give neither a plot clause nor a data block.
            graph.Curves.AddRange(new[] { line, new Curve(), marks });
            string path = Path.GetTempFileName();
            graph.SaveGnuPlotScript(path);
            var lines = File.ReadAllLines(path);
            File.Delete(path);

            // Lines before the plot command are not checked.
            int plot = System.Array.FindIndex(lines, l => l.StartsWith("plot "));
            Assert.Equal("plot '-' using 1:2 with lines title \"A\" linecolor rgb \"#FF0000\" linewidth 2"
                + ", '-' using 1:2 with points title \"B\" pointtype 7 pointsize 1.25 linecolor rgb \"#483D8B\"", lines[plot]);
            Assert.Equal(new[] { "0.0000E+000\t0.0000E+000", "1.0000E+000\t2.5000E+000", "end", "5.0000E-001\t-1.0000E+000", "end" },
                lines.Skip(plot + 1).Take(5));
        }

        [Fact] // the graph draws an axis' numbers with the axis' ScaleBrush (what the axis editor sets): red numbers left of the frame only
        public void AxisScaleBrushColoursItsNumbers()
        {
            var graph = NewGraph();
            graph.Curves[0].Line.Color = Color.Blue;
            graph.AxisY.ScaleBrush = new SolidBrush(Color.Red);
            using (var image = Draw(graph))
            {
                // The frame is taken to begin 5 pixels left of data x = 0.
                int frameLeft = graph.ToScreen(0, 0).X - 5;
                Assert.True(HasRed(image, new Rectangle(0, 0, frameLeft, image.Height)));
                Assert.False(HasRed(image, new Rectangle(frameLeft, 0, image.Width - frameLeft, image.Height)));
            }
        }

        [Theory] // points at x = 0..5: the range keeps one point on each side of it, the last one included, both when no point lies inside
        [InlineData(1.5, 3.5, new[] { 1.0, 2, 3, 4 })]
        [InlineData(1.5, 4.5, new[] { 1.0, 2, 3, 4, 5 })]
        [InlineData(1.2, 1.8, new[] { 1.0, 2 })]
        public void PointsInRangeKeepTheNeighbourOnEachSide(double minimum, double maximum, double[] expected)
        {
            var points = new SlimDataPointList(6);
            for (int i = 0; i <= 5; i++)
                points.Add(i, 10 * i);
            Assert.Equal(expected, points.GetPointsInRange(minimum, maximum).Select(p => p.X));
        }

        [Fact] // a point found and removed by value among points of the same x
        public void RemoveFindsPointAmongSameX()
        {
            var points = new SlimDataPointList(3);
            points.Add(1, 10);
            points.Add(1, 20);
            points.Add(2, 30);
            // Remove must match on both X and Y, since two points share X = 1.
            Assert.True(points.Remove(new RennoVex.Point<double>(1, 20)));
            Assert.Equal(new[] { 10.0, 30 }, points.Select(p => p.Y));
        }

        [Fact] // a graph whose first curve is empty still draws the others: the red curve at data point (5,5)
        public void GraphDrawsWhenFirstCurveIsEmpty()
        {
            var graph = NewGraph();
            graph.Curves.Insert(0, new Curve());
            using (var image = Draw(graph))
            {
                var p = graph.ToScreen(5, 5);
                Assert.True(HasRed(image, new Rectangle(p.X - 2, p.Y - 2, 5, 5)));
            }
        }

        [Fact] // an empty first curve and a curve left out of autoscaling give no bounds: those of the middle curve
        public void CurveBoundsSkipEmptyAndExcludedCurves()
        {
            var curves = new CurveList { new Curve(), new Curve(), new Curve { IncludeInAutoscaling = false } };
            curves[1].Points.Add(1, 2);
            curves[1].Points.Add(3, -1);
            curves[2].Points.Add(100, 100);
            // Returns true because at least one curve gives bounds.
            Assert.True(curves.UpdateBounds(out double xMin, out double xMax, out double yMin, out double yMax));
            Assert.Equal(new[] { 1.0, 3, -1, 2 }, new[] { xMin, xMax, yMin, yMax });
        }

        class Near : System.Collections.Generic.IEqualityComparer<double>
        {
            readonly double tolerance;
            public Near(double tolerance) { this.tolerance = tolerance; }
            public bool Equals(double a, double b) => System.Math.Abs(a - b) <= tolerance;
            /// <summary>
            /// A constant hash makes every comparison go through Equals, since values within the
            /// tolerance can have different hashes.
            /// </summary>
            public int GetHashCode(double value) => 0;
        }
    }
}
