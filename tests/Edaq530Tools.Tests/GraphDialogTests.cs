using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using RennoVex.Controls;
using Xunit;

namespace Edaq530Tools.Tests
{
    public class GraphDialogTests
    {
        /// <summary>
        /// PNG bytes let Assert.Equal compare two renderings byte for byte.
        /// </summary>
        static byte[] Picture(Control graph)
        {
            using (var bitmap = GraphTests.Draw(graph))
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        [Fact] // number format "F3" typed into the axis editor changes the graph's y scale (0 -> 0.000); "Discard changes" brings "g" and the picture back
        public void AxisEditorEditShowsOnGraphAndDiscardRestores()
        {
            var graph = GraphTests.NewGraph();
            var before = Picture(graph);
            using (var form = new AxisEditorForm { ParentGraph = graph, Axis = graph.AxisY })
            {
                form.Show();
                ProgramTests.Find<TextBox>(form, "numberFormatTextBox").Text = "F3";
                // The format is asserted only after validation runs, as when the box loses focus.
                form.ValidateChildren();
                Assert.Equal("F3", graph.AxisY.NumberFormat);
                Assert.NotEqual(before, Picture(graph));

                ProgramTests.Find<Button>(form, "discardChangesButton").PerformClick();
                Assert.Equal("g", graph.AxisY.NumberFormat);
                Assert.Equal(before, Picture(graph));
            }
        }

        [Fact] // a minimum typed into the axis editor reaches the axis when Enter is pressed, before the box loses focus
        public void AxisEditorEnterWritesTypedMinimum()
        {
            var graph = GraphTests.NewGraph();
            using (var form = new AxisEditorForm { ParentGraph = graph, Axis = graph.AxisY })
            {
                form.Show();
                ProgramTests.Find<CheckBox>(form, "autoscaleCheckBox").Checked = false;
                var minimum = ProgramTests.Find<TextBox>(form, "minimumTextBox");
                minimum.Text = "2";
                // OnKeyPress is protected, so reflection sends Enter without moving focus away
                // from the box.
                typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(minimum, new object[] { new KeyPressEventArgs('\r') });
                Assert.Equal(2, graph.AxisY.Minimum);
            }
        }

        [Fact] // picking a curve without a symbol after one with a symbol, or no curve, leaves the earlier curves as they were;
               // ReadValueChanges shows a width set on the curve from outside
        public void CurveEditorLeavesCurvesItNoLongerEdits()
        {
            var graph = GraphTests.NewGraph();
            var marks = new Curve { Label = "Marks", Symbol = Symbol.Circle };
            marks.Symbol.Border.Color = Color.Red;
            marks.Points.Add(5, 5);
            graph.Curves.Add(marks);
            using (var form = new CurveEditorForm { ParentGraph = graph, CurveList = graph.Curves })
            {
                form.Show();
                var selector = ProgramTests.Find<ComboBox>(form, "curveSelectorComboBox");
                // Index 1 is "Marks", which has a symbol. Moving back to "Data", which has none,
                // must not carry its symbol settings over.
                selector.SelectedIndex = 1;
                selector.SelectedIndex = 0;
                form.ValidateChildren();
                Assert.Equal(Color.Red, marks.Symbol.Border.Color);

                var editor = ProgramTests.Find<CurveEditorControl>(form, "curveControl");
                // With no curve being edited, the width of 6 must reach no curve, so "Data" keeps
                // its width of 2.
                editor.Curve = null;
                ProgramTests.Find<NumericUpDown>(form, "lineWidthNumericUpDown").Value = 6;
                form.ValidateChildren();
                Assert.Equal(2, graph.Curves[0].Line.Width);

                editor.Curve = marks;
                // This change is made outside the editor, so the editor shows it only after
                // ReadValueChanges.
                marks.Line.Width = 5;
                editor.ReadValueChanges();
                Assert.Equal(5, ProgramTests.Find<NumericUpDown>(form, "lineWidthNumericUpDown").Value);
            }
        }

        [Fact] // line width 6 set in the curve editor thickens the graph's curve; "Discard changes" brings width 2 and the picture back;
               // an edit to the second curve picked, "Line", leaves the first curve as it was
        public void CurveEditorEditShowsOnGraphAndDiscardRestores()
        {
            var graph = GraphTests.NewGraph();
            var line = new Curve { Label = "Line" };
            line.Points.Add(0, 10);
            line.Points.Add(10, 0);
            graph.Curves.Add(line);
            var before = Picture(graph);
            using (var form = new CurveEditorForm { ParentGraph = graph, CurveList = graph.Curves })
            {
                form.Show();
                // The width reaches the curve at once, with no validation step.
                ProgramTests.Find<NumericUpDown>(form, "lineWidthNumericUpDown").Value = 6;
                Assert.Equal(6, graph.Curves[0].Line.Width);
                Assert.NotEqual(before, Picture(graph));

                ProgramTests.Find<Button>(form, "discardChangesButton").PerformClick();
                Assert.Equal(2, graph.Curves[0].Line.Width);
                Assert.Equal(before, Picture(graph));

                ProgramTests.Find<ComboBox>(form, "curveSelectorComboBox").SelectedIndex = 1;
                var label = ProgramTests.Find<TextBox>(form, "labelTextBox");
                label.Focus();
                label.Text = "Ramp";
                ProgramTests.Find<NumericUpDown>(form, "lineWidthNumericUpDown").Value = 6;
                ProgramTests.Find<CheckBox>(form, "visibleCheckBox").Checked = false;
                form.ValidateChildren();
                // After index 1 is picked, all three edits land on "Line" only.
                Assert.Equal("Ramp 6 False", line.Label + " " + line.Line.Width + " " + line.Visible);
                Assert.Equal("Data 2 True", graph.Curves[0].Label + " " + graph.Curves[0].Line.Width + " " + graph.Curves[0].Visible);

                ProgramTests.Find<Button>(form, "discardChangesButton").PerformClick();
                Assert.Equal(before, Picture(graph));
            }
        }
    }
}
