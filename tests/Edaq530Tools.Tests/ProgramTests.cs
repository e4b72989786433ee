using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// Windows Forms under Mono: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Edaq530Tools.Tests
{
    /// <summary>
    /// The program as its user runs it: the main window, connecting to the unit, sampling.
    /// </summary>
    public class ProgramTests
    {
        /// <summary>
        /// Lets the window handle its messages for a while.
        /// </summary>
        internal static void Pump(int milliseconds)
        {
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        [Fact]
        public void MainWindowOpensWithThreePlots()
        {
            using (var form = new MainForm())
            {
                form.Show();
                Pump(200);

                Assert.Equal(new[] { "plotterA", "plotterB", "plotterC" }, form.Plotters.Select(p => p.Name));
                Assert.All(form.Plotters, p => Assert.True(p.Visible && p.Height > 50));
            }
        }

        [Fact]
        public void ConnectingShowsTheUnitsInfoAndTypeC()
        {
            using (var form = new MainForm())
            {
                form.Show();
                form.Connect();

                Assert.Contains("EDAQ530C", form.Device.InfoString);
                Assert.Equal(2, form.Device.Type.Id);
                Assert.Contains(form.Controls.Find("infoLabel", true), c => c.Text.Contains("EDAQ530C") && c.Text.EndsWith("(type C)"));
            }
        }

        [Fact]
        public void SamplingFollowsTheInputAtTheSetRateUntilStopped()
        {
            using (var form = new MainForm())
            {
                form.Show();
                form.Connect();
                form.Measurement.SamplingFrequency = 100;

                var watch = Stopwatch.StartNew();
                form.StartSampling();
                Pump(1500);
                double seconds = watch.Elapsed.TotalSeconds;
                form.StopSampling();

                var a = form.Channels[0];
                Assert.Equal(0.01, a.TimeIncrement, 4);
                Assert.InRange(a.Count, 100 * (seconds - 0.2), 100 * (seconds + 0.3));

                // channel A is a 1 Hz sine of 1.2 V around 1.65 V: it repeats after 100 values and spans 2.4 V
                var values = a.GetLastPoints(a.Count);
                for (int i = 0; i + 100 < values.Length; i++)
                    Assert.Equal(values[i], values[i + 100], 1);
                Assert.InRange(values.Max() - values.Min(), 2.3, 2.45);
                Assert.InRange(values.Average(), 1.3, 2.0);

                int count = a.Count;
                Pump(300);
                Assert.Equal(count, a.Count);
            }
        }
    }
}
