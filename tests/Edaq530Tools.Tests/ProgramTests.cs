/*
 * Drives the main window as a user would: it shows the window, connects to the unit, sets options
 * through named controls, samples, and checks what reached the unit, the channels and the plots.
 * Pump lets timers and repaints run between steps. Find, Type and Raise reach controls by name,
 * commit typed text and call protected event methods by reflection. Sample chains show, connect,
 * set up, sample and stop, and the caller disposes the window it returns. Some tests work below
 * the window, on the port, the level-crossing detector or the crossing cycles.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Noise.Controls;
using Noise.DataAcquisition;
using RennoVex.Controls;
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
            // Application.DoEvents handles the queued messages on this thread, such as timer ticks
            // and repaints, and the 5 ms sleep keeps the loop from spinning. Without this loop,
            // the window's timers and plot refreshes would not run while a test waits.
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
                // The window gets 200 ms of messages before its plots are measured.
                Pump(200);

                Assert.Equal(new[] { "plotterA", "plotterB", "plotterC" }, form.Plotters.Select(p => p.Name));
                // Each plot must be visible and more than 50 pixels high.
                Assert.All(form.Plotters, p => Assert.True(p.Visible && p.Height > 50));
            }
        }

        [Fact]
        public void ConnectingShowsTheUnitsInfoAndTypeC()
        {
            using (var form = new MainForm())
            {
                form.Show();
                // The window is shown before connecting, so the info label can be updated.
                form.Connect();

                Assert.Contains("EDAQ530C", form.Device.InfoString);
                Assert.Equal(2, form.Device.Type.Id);
                // The info label must name the unit and end with its type letter, C, which goes
                // with type id 2.
                Assert.Contains(form.Controls.Find("infoLabel", true), c => c.Text.Contains("EDAQ530C") && c.Text.EndsWith("(type C)"));
            }
        }

        /// <summary>
        /// The unit's port, where one read (FailingRead = 1: the next) takes its bytes and then fails, as on a glitch of the link.
        /// </summary>
        class GlitchingFtdi : Ftdi, ISerialPort
        {
            /// <summary>
            /// Each Read counts this down, and the read that reaches 0 throws after its bytes have
            /// been taken. Starting from 0, the count goes to -1 and lower, so no read fails.
            /// </summary>
            public int FailingRead;

            /// <summary>
            /// The new keyword hides Ftdi.Read; because the class names ISerialPort again, calls
            /// made through that interface reach this method.
            /// </summary>
            public new byte[] Read(int count)
            {
                var bytes = base.Read(count);
                if (--FailingRead == 0)
                    throw new IOException("Could not read the specified number of bytes.");
                return bytes;
            }
        }

        [Fact]
        public void AFailedReadLeavesTheUnitReadyForTheNextCommand()
        {
            var port = new GlitchingFtdi();
            port.Open();
            port.Initialise();
            try
            {
                var device = new Edaq530(port);

                // the echo of the last byte of @f, then the values of @M 1
                port.FailingRead = 5;
                // Both failing calls throw, and the Measure that follows must still read
                // correctly, so the unit takes the next command afresh.
                Assert.Throws<IOException>(() => device.SetSamplingFrequency(100, Averages.FromCode(0)));
                port.FailingRead = 4;
                Assert.Throws<IOException>(() => device.Measure(1));

                // channel C is a steady 1 V: conversion 1241 of 4096 over 3.3 V
                Assert.Equal(1241 * 3.3 / 4096, device.Measure(1)[2], 1e-9);
            }
            finally
            {
                // Closing in finally leaves the port closed even when an assertion fails.
                port.Close();
            }
        }

        [Fact]
        public void AMeasurementOfOneConversionIsNotDividedByTheSamplingAverages()
        {
            using (var form = new MainForm())
            {
                form.Connect();
                // sampling sums four conversions into each value, a measurement of one conversion one
                form.Device.SetSamplingFrequency(100, Averages.FromCode(2));

                // One conversion is 1241 * 3.3 / 4096 ≈ 0.9998 V; if it were divided by the four
                // averages it would read about 0.25 V.
                Assert.Equal(1241 * 3.3 / 4096, form.Device.Measure(1)[2], 1e-9);
            }
        }

        [Fact]
        public void SamplingFollowsTheInputAtTheSetRateUntilStopped()
        {
            using (var form = new MainForm())
            {
                form.Show();
                form.Connect();
                // At 100 Hz each value is 0.01 s after the one before.
                form.Measurement.SamplingFrequency = 100;

                var watch = Stopwatch.StartNew();
                form.StartSampling();
                Pump(1500);
                // The elapsed time is read before stopping and sets the bounds on how many values
                // can have arrived.
                double seconds = watch.Elapsed.TotalSeconds;
                form.StopSampling();

                var a = form.Channels[0];
                Assert.Equal(0.01, a.TimeIncrement, 1e-4);
                // The count must lie between 20 values below and 30 values above 100 per elapsed
                // second.
                Assert.InRange(a.Count, 100 * (seconds - 0.2), 100 * (seconds + 0.3));

                // channel A is a 1 Hz sine of 1.2 V around 1.65 V: it repeats after 100 values and spans 2.4 V
                var values = a.GetLastPoints(a.Count);
                // At 100 values per second a 1 Hz sine repeats every 100 values, so each value
                // must match the one 100 later to within 0.01 V.
                for (int i = 0; i + 100 < values.Length; i++)
                    Assert.Equal(values[i], values[i + 100], 0.01);
                // Peak to peak is 2 * 1.2 = 2.4 V, with a little room below because sampling may
                // miss the exact peaks.
                Assert.InRange(values.Max() - values.Min(), 2.3, 2.45);
                // The mean sits near 1.65 V, and the range allows for an unfinished cycle.
                Assert.InRange(values.Average(), 1.3, 2.0);

                int count = a.Count;
                Pump(300);
                // Once sampling has stopped, the count stays the same for another 300 ms.
                Assert.Equal(count, a.Count);
            }
        }

        [Fact]
        public void APlotCopiedWhileItIsUpdatedIsOneRunOfPoints()
        {
            using (var form = new MainForm())
            {
                form.Show();
                form.Connect();
                // The settings are 500 Hz, a plot refreshed every 10 ms, and a window 500 points
                // wide.
                Type(form, "samplingFrequencyControl", "500");
                Type(form, "refreshIntervalControl", "10");
                Type(form, "xScalePointsControl", "500");
                form.StartSampling();
                // The loop waits up to 100 * 50 ms = 5 s for channel A to hold 600 values, which
                // is more than one plot window.
                for (int wait = 0; wait < 100 && form.Channels[0].Count < 600; wait++)
                    Pump(50);

                // each copy: the times of one window of the plot, one sampling interval apart
                for (int n = 0; n < 20; n++)
                {
                    Pump(20);
                    form.Plotters[0].CopyToClipBoard();
                    // The first two lines of the copied text are skipped, and the first column,
                    // the time, is taken from each row.
                    var times = Clipboard.GetText().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)
                        .Skip(2).Select(row => double.Parse(row.Split('\t')[0])).ToArray();
                    // Each copy must be one full window of 500 rows.
                    Assert.Equal(500, times.Length);
                    for (int i = 1; i < times.Length; i++)
                        Assert.Equal(form.Channels[0].TimeIncrement, times[i] - times[i - 1], 1e-9);
                }
                form.StopSampling();
            }
        }

        [Fact]
        public void APlotWhoseWindowIsClosedWhilePlottingPlotsNoMore()
        {
            var channel = new Channel(new ChannelInfo("A"), 100, 0.01);
            channel.Add(1.0);
            var plotter = new DataPlotter { Channel = channel };
            var window = new Form();
            window.Controls.Add(plotter);
            window.Show();
            plotter.Start(10);
            Pump(100);

            window.Close();
            // The curve is emptied after its window is closed; a plotter that still refreshed
            // would refill the points during the 300 ms wait.
            plotter.Curves[0].Points.SetItems(null, 0, 0);
            Thread.Sleep(300);
            Assert.Equal(0, plotter.Curves[0].Points.Count);
        }

        /// <summary>
        /// The control of the given name in the window.
        /// </summary>
        internal static T Find<T>(Control parent, string name) where T : Control
        {
            // The search covers all descendants; Single throws unless exactly one control has the
            // name, and the cast throws if that control is not a T.
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Does what the user's action does: calls the control's protected On... method.
        /// </summary>
        internal static void Raise(object control, string method)
        {
            // GetMethod looks for a non-public instance method that takes one EventArgs, and
            // Invoke calls it with EventArgs.Empty. A missing name makes GetMethod return null, so
            // the Invoke call then throws.
            control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(EventArgs) }, null)
                .Invoke(control, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void CalibratingFromTwoLiveReadingsSetsTheChannelsSensor()
        {
            using (var form = new MainForm())
            {
                form.Show();
                form.Connect();
                // The starting sensor is in mm, with intercept 0 and slope 1.
                form.Measurement[0].Sensor = new LinearSensor("ruler", "x", "mm", 0, 1);
                var readings = new System.Collections.Generic.List<double>();
                // The timer is started before EditSensor because its ticks are what operate the
                // editor: each tick reads the live value, enters a known length and adds a point.
                var timer = new System.Windows.Forms.Timer { Interval = 450 };
                int ticks = 0, graphWidth = 0;
                timer.Tick += (s, e) =>
                {
                    // Exactly one editor must be open whenever the timer ticks.
                    var editor = Application.OpenForms.OfType<SensorEditor>().Single();
                    var grid = Find<DataGridView>(editor, "dataGridView1");
                    graphWidth = Find<NoiseGraph>(editor, "graph").Width;
                    // After four readings, or after 15 ticks (about 6.75 s) without them, the tick
                    // removes the first two rows. OK then keeps the calibration, while Cancel ends
                    // a run that gathered fewer readings.
                    if (readings.Count == 4 || ++ticks > 15)
                    {
                        // remove the first two points together
                        timer.Stop();
                        grid.ClearSelection();
                        grid.Rows[0].Cells[1].Selected = grid.Rows[1].Cells[1].Selected = true;
                        Find<Button>(editor, "removePointButton").PerformClick();
                        Find<Button>(editor, readings.Count == 4 ? "okButton" : "cancelButton").PerformClick();
                        return;
                    }
                    // The last row's first cell holds the live reading; while it is still null,
                    // the tick waits for the next one.
                    var reading = grid.Rows[grid.Rows.Count - 1].Cells[0].Value;
                    if (reading == null)
                        return;
                    readings.Add((double)reading);
                    // Readings 1 to 4 are paired with 10, 20, 30 and 40 mm.
                    grid.Rows[grid.Rows.Count - 1].Cells[1].Value = 10.0 * readings.Count;
                    // Adding the point appends a new row for the next reading.
                    Find<Button>(editor, "addPointButton").PerformClick();
                };
                timer.Start();
                form.EditSensor(0, SensorEditorMode.Calibrate);

                // The editor's graph, measured at each tick, must be laid out between 300 and 2000
                // pixels wide.
                Assert.InRange(graphWidth, 300, 2000);

                // the line through the points left, (v3, 30 mm) and (v4, 40 mm)
                var sensor = Assert.IsType<LinearSensor>(form.Measurement[0].Sensor);
                // The last two readings must differ, or the line's slope would be undefined.
                Assert.NotEqual(readings[2], readings[3], 3);
                // The slope times the step between readings, divided by the 10 mm step, must be 1.
                Assert.Equal(1, sensor.Slope * (readings[3] - readings[2]) / 10, 1e-6);
                Assert.Equal(30, sensor.Intercept + sensor.Slope * readings[2], 1e-6);

                form.StartSampling();
                Pump(500);
                form.StopSampling();
                // The plot's y title takes its quantity and unit from the sensor.
                Assert.Equal("x [mm]", form.Plotters[0].AxisY.Title.Text);
                // Inverting the sensor gives back each raw reading. Channel A's sine of 1.65 ± 1.2
                // V spans 0.45 to 2.85 V, which fits inside 0.4 to 2.9.
                Assert.All(form.Channels[0].GetLastPoints(40), x => Assert.InRange((x - sensor.Intercept) / sensor.Slope, 0.4, 2.9));
            }
        }
        /// <summary>
        /// Types a value into a numeric control and leaves it, as the user does.
        /// </summary>
        internal static void Type(Control parent, string name, string text)
        {
            var control = Find<NumericControl>(parent, name);
            control.TextBox.Text = text;
            // Calling the leave handler with the text box as sender commits the typed text in the
            // same way as moving out of the field.
            control.HandleLeaveEvents(control.TextBox, EventArgs.Empty);
        }

        /// <summary>
        /// A window connected to the unit that has sampled for a while with the settings made by setUp.
        /// </summary>
        internal static MainForm Sample(Action<MainForm> setUp, int milliseconds)
        {
            var form = new MainForm();
            form.Show();
            form.Connect();
            // setUp runs after Connect and before StartSampling, so its settings act on the
            // connected unit.
            setUp(form);
            form.StartSampling();
            Pump(milliseconds);
            form.StopSampling();
            // After stopping, the window gets another 700 ms for pending refreshes before the
            // caller checks the results.
            Pump(700);
            return form;
        }

        [Fact]
        public void AcquisitionSettingsReachTheUnitAndThePlotters()
        {
            using (var form = Sample(f =>
            {
                Type(f, "samplingFrequencyControl", "50");
                // Index 2 of the averages list is 4 averages, as the check on Averages.Number
                // shows.
                Find<ComboBox>(f, "averagesComboBox").SelectedIndex = 2;
                Type(f, "refreshIntervalControl", "200");
                Type(f, "xScalePointsControl", "300");
                // With a buffer of 20, the channel keeps only the last 20 values, however long it
                // sampled.
                Type(f, "dataBufferSizeControl", "20");
                var title = Find<LabelledTextBox>(f, "xTitleTextBox");
                title.TextBox.Text = "time [s]";
                title.HandleLeaveEvents(title.TextBox, EventArgs.Empty);
            }, 600))
            {
                Assert.Equal(4, form.Device.Averages.Number);
                // At 50 Hz each value is 0.02 s after the one before.
                Assert.Equal(0.02, form.Channels[0].TimeIncrement, 1e-4);
                Assert.Equal(20, form.Channels[0].Count);
                // Every plot must have 300 points of history, a 200 ms interval and the typed x
                // title.
                Assert.All(form.Plotters, p => Assert.Equal(new object[] { 300, 200, "time [s]" }, new object[] { p.HistoryLength, p.Interval, p.AxisX.Title.Text }));
            }
        }

        [Fact]
        public void TextThatIsNoNumberLeavesTheSettingAsItWas()
        {
            using (var form = new MainForm())
            {
                Type(form, "samplingFrequencyControl", "50");
                // Text that is not a number is rejected, and both the control and the measurement
                // keep 50.
                Type(form, "samplingFrequencyControl", "fifty");

                Assert.Equal(new[] { 50.0, 50.0 }, new[] { Find<NumericControl>(form, "samplingFrequencyControl").Value, form.Measurement.SamplingFrequency });
            }
        }

        [Fact]
        public void ChannelDisplaySettingsApplyToThePlots()
        {
            using (var form = Sample(f =>
            {
                // Turning channel B off leaves plot B with no points.
                Find<CheckBox>(f, "activeCheckBoxB").Checked = false;
                Find<CheckBox>(f, "autoscaleCheckBoxC").Checked = true;
                Type(f, "yMinControlA", "-1");
                Type(f, "yMaxControlA", "4");
                var picker = Find<ColourPickerControl>(f, "colourPickerA");
                picker.Colour = Color.Red;
                // Raise calls the protected OnColourChanged, as the user's pick of a colour does.
                Raise(picker, "OnColourChanged");
            }, 600))
            {
                Assert.NotEmpty(form.Plotters[0].Curves[0].Points);
                Assert.Empty(form.Plotters[1].Curves[0].Points);
                // Typing y limits on A turns off its autoscaling, while checking C's box turns it
                // on.
                Assert.Equal(new[] { -1.0, 4.0 }, new[] { form.Plotters[0].AxisY.Minimum, form.Plotters[0].AxisY.Maximum });
                Assert.False(form.Plotters[0].AxisY.Autoscaled);
                Assert.True(form.Plotters[2].AxisY.Autoscaled);
                Assert.Equal(Color.Red.ToArgb(), form.Plotters[0].Curves[0].Line.Color.ToArgb());
            }
        }

        [Fact]
        public void LevelCrossingsOfTheOneHertzInputShowOnThePlot()
        {
            using (var form = Sample(f =>
            {
                var control = Find<LevelCrossingControl>(f, "levelCrossingControlA");
                Type(control, "levelNumericControl", "1.65");
                Type(control, "hysteresisNumericControl", "0.1");
                // OnClick on the check box turns the detector on, as the check of IsActive below
                // shows.
                Raise(Find<CheckBox>(control, "activeCheckBox"), "OnClick");
                Type(f, "xScalePointsControl", "400");
            }, 3200))
            {
                var detector = form.Measurement[0].LevelCrossingDetector;
                Assert.Equal(new object[] { true, 1.65, 0.1 }, new object[] { detector.IsActive, detector.Level, detector.Hysteresis });
                // The measurement and the channel hold the same detector object.
                Assert.Same(detector, form.Channels[0].LevelCrossingDetector);

                // the sine crosses 1.65 V upwards once a second and downwards half a second later
                var up = form.Plotters[0].Curves[3].Points;
                var down = form.Plotters[0].Curves[4].Points;
                // A plot of 3.2 s of a 1 Hz sine shows between two and four rises.
                Assert.InRange(up.Count, 2, 4);
                Assert.All(up.Concat(down), p => Assert.Equal(1.65, p.Y, 1e-9));
                for (int i = 1; i < up.Count; i++)
                    Assert.Equal(1.0, up[i].X - up[i - 1].X, 0.02);
                for (int i = 0; i < down.Count; i++)
                    Assert.Equal(0.5, down[i].X - up[i].X, 0.02);
                Assert.True(form.Plotters[0].Curves[1].Visible && form.Plotters[0].Curves[2].Visible);
            }
        }

        [Fact]
        public void ValuesThatLandOnTheHysteresisBoundsStillCross()
        {
            // level 1 V, hysteresis 0.5 V: the rise passes 1.5 V and the fall 0.5 V at a sample
            var detector = new LevelCrossingDetector(1, 0.5);
            LevelCrossing crossing;
            var found = new[] { 0, 1.5, 2, 0.5, 0 }
                .Select((u, t) => detector.Test(t, u, out crossing) ? crossing.Direction : (LevelCrossingDirection?)null);

            // A value exactly on a bound reports nothing itself; the crossing comes with the next
            // sample beyond it, at t = 2 for the rise and t = 4 for the fall.
            Assert.Equal(new LevelCrossingDirection?[] { null, null, LevelCrossingDirection.Up, null, LevelCrossingDirection.Down }, found);
        }

        [Fact]
        public void ChoosingAThermistorPutsChannelCInDegrees()
        {
            Thermistor thermistor = null;
            using (var form = Sample(f =>
            {
                var control = Find<SensorControl>(f, "sensorControlC");
                var type = Find<ComboBox>(control, "typeComboBox");
                // Index 1 of the type list gives a thermistor.
                type.SelectedIndex = 1;
                // Setting SelectedIndex in code does not raise SelectionChangeCommitted, which
                // WinForms raises only for the user's choices, so the event is raised by hand.
                Raise(type, "OnSelectionChangeCommitted");
                var quantity = Find<TextBox>(control, "quantityTextBox");
                quantity.Text = "T";
                // The quantity is committed when the text box is left.
                Raise(quantity, "OnLeave");
                // The sensor is captured inside setUp so the checks can work out the expected
                // temperature.
                thermistor = Assert.IsType<Thermistor>(f.Measurement[2].Sensor);
            }, 400))
            {
                // channel C is a steady 1 V: conversion 1241 of 4096 over 3.3 V
                Assert.Equal(thermistor.GetLabel(), form.Plotters[2].AxisY.Title.Text);
                Assert.StartsWith("T [", form.Plotters[2].AxisY.Title.Text);
                // Every value must be the thermistor's temperature for the steady 0.9998 V on
                // channel C.
                Assert.All(form.Channels[2].GetLastPoints(20), t => Assert.Equal(thermistor.GetValue(1241 * 3.3 / 4096), t, 1e-9));
            }
        }

        [Fact]
        public void SensorInterfacingOfferedPerChannelIsSentToTheUnit()
        {
            using (var form = Sample(f =>
            {
                // Index 2 on A and B and index 1 on C pick from the lists checked below, giving
                // ids 2, 3 and 1.
                Find<ComboBox>(f, "interfacingComboBoxA").SelectedIndex = 2;
                Find<ComboBox>(f, "interfacingComboBoxB").SelectedIndex = 2;
                Find<ComboBox>(f, "interfacingComboBoxC").SelectedIndex = 1;
            }, 200))
            {
                // CheckIfEnabled: A has no differential modes, B no photosensor, C only voltage and resistance
                Func<string, int[]> ids = c => Find<ComboBox>(form, "interfacingComboBox" + c).Items.Cast<SensorInterfacing>().Select(i => i.Id).ToArray();
                Assert.Equal(new[] { 0, 1, 2 }, ids("A"));
                Assert.Equal(new[] { 0, 1, 3, 4 }, ids("B"));
                Assert.Equal(new[] { 0, 1 }, ids("C"));

                // photosensor on A, difference on B, resistance on C
                var unit = ((FTD2XX_NET.FTDI)form.Device.Port).Unit;
                Assert.Equal(new byte[] { 2, 1, 0 }, unit.Selectors);
                Assert.Equal(2, unit.LedMode);
                // The bits combine to 0x1 | 0x2 | 0x8 = 11.
                Assert.Equal(0x1 | 0x2 | 0x8, unit.PullUps);
            }
        }

        [Fact]
        public void SettingsSavedAndOpenedComeBackInEveryControl()
        {
            string path = Path.GetTempFileName();
            // The first window only saves its settings to a temporary file, which the second
            // window opens.
            using (var first = new MainForm())
            {
                var m = first.Measurement;
                m.SamplingFrequency = 25;
                // Code 3 means 8 averages, as read back from the combo box.
                m.Averages = Averages.FromCode(3);
                m.XScaleTitle = "time";
                m[0].Colour = Color.Navy;
                m[0].Sensor = new LinearSensor("gauge", "p", "kPa", 1.5, 20);
                m[0].LevelCrossingDetector = new LevelCrossingDetector(2.5, 0.25) { IsActive = true };
                m[0].ObjectLength = 0.5;
                // Wheatstone reads back as id 4 in B's list.
                m[1].SensorInterfacing = SensorInterfacing.Wheatstone;
                m[2].IsActive = false;
                first.SaveSettings(path);
            }
            using (var form = new MainForm())
            {
                form.OpenSettings(path);
                // The file is deleted once it has been opened, before the checks run.
                File.Delete(path);

                Assert.Equal(25, Find<NumericControl>(form, "samplingFrequencyControl").Value);
                Assert.Equal(8, ((Averages)Find<ComboBox>(form, "averagesComboBox").SelectedItem).Number);
                Assert.Equal("time", Find<LabelledTextBox>(form, "xTitleTextBox").TextBox.Text);
                Assert.Equal(Color.Navy.ToArgb(), Find<ColourPickerControl>(form, "colourPickerA").Colour.ToArgb());
                var sensor = Assert.IsType<LinearSensor>(Find<SensorControl>(form, "sensorControlA").Sensor);
                Assert.Equal(new object[] { "gauge", "p", "kPa", 1.5, 20.0 }, new object[] { sensor.Name, sensor.Quantity, sensor.Unit, sensor.Intercept, sensor.Slope });
                var level = Find<LevelCrossingControl>(form, "levelCrossingControlA");
                Assert.Equal(new object[] { true, 2.5, 0.25, 0.5 }, new object[] { level.IsActive, level.Level, level.Hysteresis, level.Length });
                Assert.Equal(4, ((SensorInterfacing)Find<ComboBox>(form, "interfacingComboBoxB").SelectedItem).Id);
                Assert.False(Find<CheckBox>(form, "activeCheckBoxC").Checked);
                // A stays active, because only C was turned off.
                Assert.True(Find<CheckBox>(form, "activeCheckBoxA").Checked);
            }
        }

        // Settings saved where the decimal separator is a comma open where it is a point; names and titles hold & and <.
        [Fact]
        public void SettingsSavedUnderOneCultureOpenUnderAnother()
        {
            string path = Path.GetTempFileName();
            // The thread's culture is saved so the finally block can restore it for the tests that
            // follow.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // Under de-DE, numbers formatted by culture use a comma, so 12.5 is written as
                // 12,5.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                var m = new Measurement { SamplingFrequency = 12.5, XScaleTitle = "t & <x>" };
                m[0].Name = "A & <B>";
                m[0].YMax = 2.5;
                m.Save(path);
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                // Opened under the invariant culture, the file must still give 12.5 and 2.5, and
                // the & and < in the names must come back unchanged.
                var copy = Measurement.Open(path);
                Assert.Equal(new object[] { 12.5, "t & <x>", "A & <B>", 2.5 }, new object[] { copy.SamplingFrequency, copy.XScaleTitle, copy[0].Name, copy[0].YMax });
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                File.Delete(path);
            }
        }

        [Fact]
        public void SavedDataIsATableOfTheSampledValuesAndAPlotCopiesToTheClipboard()
        {
            string path = Path.GetTempFileName();
            // With an empty setUp, the default settings are sampled for 500 ms.
            using (var form = Sample(f => { }, 500))
            {
                form.SaveData(path);
                var lines = File.ReadAllLines(path);
                File.Delete(path);

                var channels = form.Channels;
                // The second line is the header for channel A, giving its quantity and unit.
                Assert.Equal("// Channel A: U [V]", lines[1]);
                // Four header lines are followed by one row for each value of the shortest
                // channel.
                Assert.Equal(4 + channels.Min(c => c.Count), lines.Length);
                for (int i = 0; i < lines.Length - 4; i++)
                    Assert.Equal(string.Join("\t", new[] { i * channels[0].TimeIncrement }.Concat(channels.Select(c => c[i])).Select(v => v.ToString("f3"))), lines[i + 4]);

                form.Plotters[0].CopyToClipBoard();
                var copied = Clipboard.GetText().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
                Assert.Equal("Channel A", copied[0].Trim());
                // The third copied line's second column is the first point's y, in default
                // formatting.
                Assert.Equal(form.Plotters[0].Curves[0].Points[0].Y.ToString(), copied[2].Split('\t')[1]);
            }
        }
        [Fact]
        public void ACycleWhoseFallNeverCameHasNoDownCrossing()
        {
            // two rises in a row, as when the level is changed while sampling
            var cycles = new LevelCrossingCycleCollection();
            cycles.Append(new LevelCrossing(1, 1, LevelCrossingDirection.Up));
            cycles.Append(new LevelCrossing(2, 1.5, LevelCrossingDirection.Up));
            // The sequence is a rise at 1, another rise at 2, then a fall at 3.
            cycles.Append(new LevelCrossing(3, 1.5, LevelCrossingDirection.Down));

            double[] upX, upY, downX, downY;
            cycles.GetCrossings(0, out upX, out upY, out downX, out downY);
            Assert.Equal(new[] { 1.0, 2.0 }, upX);
            // Both rises count; the first cycle has no fall, so its down time is NaN, and the fall
            // at 3 belongs to the second cycle.
            Assert.Equal(new[] { double.NaN, 3.0 }, downX);
        }
    }
}


