/*
 * Builds a window whose controls each write one setting into the shared measurement object, and
 * drives an EDAQ530 unit over an FTDI port from that object. The usual order is Connect, which
 * opens the port and creates the device, then StartSampling, which sends interfacing and sampling
 * frequency, builds one Channel per plotter and hands the list to the device, then StopSampling.
 * ShowSettings copies the measurement into the controls after construction or after opening an XML
 * file, and ApplySettings pushes the display settings to the three plotters. UpdateButtons
 * recomputes button state after each step from whether a device exists and whether its
 * SamplingStarted handle is set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Noise.Controls;
using Noise.DataAcquisition;
using RennoVex.Controls;

namespace Edaq530Tools
{
    #region MainForm

    /// <summary>
    /// The main window: connects to the EDAQ530, samples its channels A, B, C
    /// and plots them live in sensor units. Each control edits one setting of
    /// the <see cref="Measurement"/>, which is what is sent to the unit and the
    /// plotters on Start, and what is saved and opened as XML.
    /// </summary>
    public class MainForm : Form
    {
        #region declarations

        /// <summary>
        /// The settings of the measurement and of its channels A, B, C.
        /// </summary>
        protected Measurement measurement = new Measurement();

        /// <summary>
        /// One plotter per channel.
        /// </summary>
        protected DataPlotter[] plotters = new DataPlotter[3];

        /// <summary>
        /// The port of the unit, and the unit.
        /// </summary>
        protected Ftdi port;
        /// <summary>
        /// Null until Connect creates it; IsSampling, UpdateButtons and StopSampling treat null as
        /// not connected.
        /// </summary>
        protected Edaq530 device;

        /// <summary>
        /// The channels being sampled, in the order A, B, C.
        /// </summary>
        protected ChannelList channels;

        protected Button connectButton = new Button();
        protected Button startButton = new Button();
        protected Button stopButton = new Button();
        protected Button openButton = new Button();
        protected Button saveButton = new Button();
        protected Button saveDataButton = new Button();
        protected Label infoLabel = new Label { Name = "infoLabel" };

        // acquisition settings
        protected NumericControl samplingFrequencyControl = new NumericControl { Name = "samplingFrequencyControl", MinValue = 0.1 };
        /// <summary>
        /// In milliseconds; it is passed to each active plotter's Start, and the minimum of 1 keeps
        /// it positive.
        /// </summary>
        protected NumericControl refreshIntervalControl = new NumericControl { Name = "refreshIntervalControl", MinValue = 1 };
        protected NumericControl xScalePointsControl = new NumericControl { Name = "xScalePointsControl", MinValue = 1 };
        /// <summary>
        /// Used as the capacity of each Channel created in StartSampling, so a change takes effect
        /// only at the next Start.
        /// </summary>
        protected NumericControl dataBufferSizeControl = new NumericControl { Name = "dataBufferSizeControl", MinValue = 1 };
        /// <summary>
        /// DropDownList limits the choice to the Averages items added in the constructor, so the
        /// selected item can be cast to Averages.
        /// </summary>
        protected ComboBox averagesComboBox = new ComboBox { Name = "averagesComboBox", DropDownStyle = ComboBoxStyle.DropDownList };
        protected LabelledTextBox xTitleTextBox = new LabelledTextBox { Name = "xTitleTextBox" };

        // per channel display, sensor and level-crossing controls
        protected CheckBox[] activeCheckBoxes = new CheckBox[3];
        protected CheckBox[] autoscaleCheckBoxes = new CheckBox[3];
        protected NumericControl[] yMinControls = new NumericControl[3];
        protected NumericControl[] yMaxControls = new NumericControl[3];
        protected ColourPickerControl[] colourPickers = new ColourPickerControl[3];
        protected ComboBox[] interfacingComboBoxes = new ComboBox[3];
        protected SensorControl[] sensorControls = new SensorControl[3];
        protected LevelCrossingControl[] levelCrossingControls = new LevelCrossingControl[3];

        #endregion

        #region construction, initialization

        /// <summary>
        /// Lays out a five-row table: the button bar, the settings bar, then one row per channel
        /// with its tabs in a 240-pixel column beside its plotter. ShowSettings runs last, once
        /// every control exists, because it writes to all of them and then calls ApplySettings on
        /// the plotters.
        /// </summary>
        public MainForm()
        {
            Text = "Edaq530Tools";
            ClientSize = new Size(1200, 860);

            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, RowCount = 5 };
            var bar = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoSize = true };
            var settingsBar = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoSize = true };

            AddButton(bar, connectButton, "Connect");
            AddButton(bar, startButton, "Start");
            AddButton(bar, stopButton, "Stop");
            AddButton(bar, openButton, "Open settings...");
            AddButton(bar, saveButton, "Save settings...");
            AddButton(bar, saveDataButton, "Save data...");
            infoLabel.AutoSize = true;
            infoLabel.Padding = new Padding(0, 6, 0, 0);
            infoLabel.Text = "Not connected.";
            bar.Controls.Add(infoLabel);

            // Only the measurement is updated here; the unit gets the frequency at the next
            // StartSampling.
            AddNumericControl(settingsBar, samplingFrequencyControl, "Sampling frequency [Hz]", "g",
                () => measurement.SamplingFrequency = samplingFrequencyControl.Value);
            var averagesLabel = new Label { Text = "Averages", Dock = DockStyle.Top, Height = 20, TextAlign = ContentAlignment.MiddleLeft };
            var averagesPanel = new Panel { Size = new Size(80, 40) };
            averagesComboBox.Dock = DockStyle.Fill;
            // Codes 0 to 3 give 1, 2, 4 and 8 averages in that order, so an item's index equals
            // its Code, which ShowSettings relies on when it sets SelectedIndex.
            for (byte code = 0; code < 4; code++)
                averagesComboBox.Items.Add(Averages.FromCode(code));
            averagesComboBox.SelectedIndexChanged += (s, e) => measurement.Averages = (Averages)averagesComboBox.SelectedItem;
            averagesPanel.Controls.AddRange(new Control[] { averagesComboBox, averagesLabel });
            settingsBar.Controls.Add(averagesPanel);
            AddNumericControl(settingsBar, refreshIntervalControl, "Refresh interval [ms]", "F0",
                () => measurement.RefreshInterval = (int)refreshIntervalControl.Value);
            // Points shown and the X title change what the plotters draw, so these handlers also
            // call ApplySettings; the other settings-bar values only wait for the next Start.
            AddNumericControl(settingsBar, xScalePointsControl, "Points shown", "F0",
                () => { measurement.XScalePoints = (int)xScalePointsControl.Value; ApplySettings(); });
            AddNumericControl(settingsBar, dataBufferSizeControl, "Data buffer size", "F0",
                () => measurement.DataBufferSize = (int)dataBufferSizeControl.Value);
            xTitleTextBox.Label.Text = "X title";
            xTitleTextBox.ValueChanged += (s, e) => { measurement.XScaleTitle = xTitleTextBox.TextBox.Text; ApplySettings(); };
            settingsBar.Controls.Add(xTitleTextBox);

            table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            table.Controls.Add(bar, 0, 0);
            table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            table.Controls.Add(settingsBar, 0, 1);

            // The channel rows go into table rows 2, 3 and 4 and share the remaining height
            // equally, 100 / 3 percent each.
            for (int i = 0; i < plotters.Length; i++)
            {
                plotters[i] = new DataPlotter { Dock = DockStyle.Fill, Name = "plotter" + Edaq530.ChannelNames[i] };
                var row = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Margin = Padding.Empty };
                row.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 240));
                row.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
                row.Controls.Add(CreateChannelTabs(i), 0, 0);
                row.Controls.Add(plotters[i], 1, 0);
                table.RowStyles.Add(new RowStyle(SizeType.Percent, 100f / plotters.Length));
                table.Controls.Add(row, 0, i + 2);
            }

            Controls.Add(table);
            ShowSettings();
            UpdateButtons();
        }

        /// <summary>
        /// All buttons share HandleButtonClickEvents, which tells them apart by sender.
        /// </summary>
        protected void AddButton(Control parent, Button button, string text)
        {
            button.Text = text;
            button.AutoSize = true;
            button.Click += HandleButtonClickEvents;
            parent.Controls.Add(button);
        }

        /// <summary>
        /// Each change of the control runs the given setter, so the measurement always holds the
        /// last value shown; the format only sets how the value is displayed.
        /// </summary>
        protected void AddNumericControl(Control parent, NumericControl control, string label, string format, Action valueChanged)
        {
            control.Label.Text = label;
            control.Format = format;
            control.ValueChanged += (s, e) => valueChanged();
            parent.Controls.Add(control);
        }

        /// <summary>
        /// The controls of channel i: its display, its sensor and its level-crossing detector.
        /// </summary>
        protected TabControl CreateChannelTabs(int i)
        {
            // The handlers below capture the parameter i, a separate variable for each call, so
            // each channel's handlers keep their own index.
            string name = Edaq530.ChannelNames[i];
            var tabs = new TabControl { Dock = DockStyle.Fill };
            var display = new FlowLayoutPanel { Dock = DockStyle.Fill };
            var sensor = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true };
            var level = new Panel { Dock = DockStyle.Fill, AutoScroll = true };

            activeCheckBoxes[i] = new CheckBox { Name = "activeCheckBox" + name, Text = "Active", Width = 100 };
            // IsActive is read only in StartSampling, where it decides whether this channel's
            // plotter is started.
            activeCheckBoxes[i].CheckedChanged += (s, e) => measurement[i].IsActive = activeCheckBoxes[i].Checked;
            autoscaleCheckBoxes[i] = new CheckBox { Name = "autoscaleCheckBox" + name, Text = "Autoscale", Width = 100 };
            autoscaleCheckBoxes[i].CheckedChanged += (s, e) => { measurement[i].IsAutoscaled = autoscaleCheckBoxes[i].Checked; ApplySettings(); };
            display.Controls.AddRange(new Control[] { activeCheckBoxes[i], autoscaleCheckBoxes[i] });
            yMinControls[i] = new NumericControl { Name = "yMinControl" + name, Width = 100 };
            AddNumericControl(display, yMinControls[i], "Y min", "g", () => { measurement[i].YMin = yMinControls[i].Value; ApplySettings(); });
            yMaxControls[i] = new NumericControl { Name = "yMaxControl" + name, Width = 100 };
            AddNumericControl(display, yMaxControls[i], "Y max", "g", () => { measurement[i].YMax = yMaxControls[i].Value; ApplySettings(); });
            colourPickers[i] = new ColourPickerControl { Name = "colourPicker" + name };
            colourPickers[i].ColourChanged += (s, e) => { measurement[i].Colour = colourPickers[i].Colour; ApplySettings(); };
            interfacingComboBoxes[i] = new ComboBox { Name = "interfacingComboBox" + name, DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
            // Only ids 0 to 4 that CheckIfEnabled accepts for this channel name are listed, so a
            // list can skip ids and an item's index need not equal its id; ShowSettings therefore
            // matches items by Id.
            for (int id = 0; id < 5; id++)
                if (new SensorInterfacing(id).CheckIfEnabled(name))
                    interfacingComboBoxes[i].Items.Add(new SensorInterfacing(id));
            interfacingComboBoxes[i].SelectedIndexChanged += (s, e) => measurement[i].SensorInterfacing = (SensorInterfacing)interfacingComboBoxes[i].SelectedItem;
            var copyButton = new Button { Text = "Copy data", AutoSize = true };
            copyButton.Click += (s, e) => plotters[i].CopyToClipBoard();
            display.Controls.AddRange(new Control[] { colourPickers[i], copyButton, interfacingComboBoxes[i] });

            sensorControls[i] = new SensorControl { Name = "sensorControl" + name };
            // Whether the control recreates or updates its sensor, the channel settings take the
            // control's current Sensor object.
            sensorControls[i].SensorRecreated += (s, e) => measurement[i].Sensor = sensorControls[i].Sensor;
            sensorControls[i].SensorUpdated += (s, e) => measurement[i].Sensor = sensorControls[i].Sensor;
            var editButton = new Button { Text = "Edit...", AutoSize = true };
            // Both buttons go through EditSensor, which stops sampling before the dialog opens.
            editButton.Click += (s, e) => EditSensor(i, SensorEditorMode.Edit);
            var calibrateButton = new Button { Text = "Calibrate...", AutoSize = true };
            calibrateButton.Click += (s, e) => EditSensor(i, SensorEditorMode.Calibrate);
            sensor.Controls.AddRange(new Control[] { editButton, calibrateButton, sensorControls[i] });

            levelCrossingControls[i] = new LevelCrossingControl { Name = "levelCrossingControl" + name };
            // Every change in the level-crossing control is pushed into the settings and, while
            // channels exist, into the running channel.
            levelCrossingControls[i].Updated += (s, e) => SetLevelCrossingDetector(i);
            level.Controls.Add(levelCrossingControls[i]);

            // Pages are added and then filled by index 0, 1, 2, so their order here must match the
            // Controls.Add calls below.
            tabs.TabPages.Add("Channel " + name);
            tabs.TabPages.Add("Sensor");
            tabs.TabPages.Add("Level crossing");
            tabs.TabPages[0].Controls.Add(display);
            tabs.TabPages[1].Controls.Add(sensor);
            tabs.TabPages[2].Controls.Add(level);
            return tabs;
        }

        #endregion

        #region properties

        public Measurement Measurement
        {
            get { return measurement; }
        }

        public DataPlotter[] Plotters
        {
            get { return plotters; }
        }

        public Edaq530 Device
        {
            get { return device; }
        }

        public ChannelList Channels
        {
            get { return channels; }
        }

        #endregion

        #region methods

        /// <summary>
        /// Opens the first FTDI unit and asks it what it is.
        /// </summary>
        public void Connect()
        {
            // A port left open by an earlier Connect is closed before a new one is opened.
            if (port != null && port.IsOpen)
                port.Close();

            port = new Ftdi();
            port.Open();
            // The port takes the unit's baud rate and handshake before Initialise and before the
            // device is built on it.
            port.BaudRate = Edaq530.BaudRate;
            port.Handshake = Edaq530.Handshake;
            port.Initialise();

            device = new Edaq530(port);
            device.StoppedOnError += HandleStoppedOnErrorEvents;

            // The type id is shown as a letter: 0 gives 'A', 1 gives 'B', and so on.
            infoLabel.Text = string.Format("{0} (type {1})", device.InfoString.Trim(), (char)('A' + device.Type.Id));
            // With the device now set, Connect is disabled and Start enabled.
            UpdateButtons();
        }

        /// <summary>
        /// Sends the settings to the unit and starts sampling channels A, B, C and plotting the active ones.
        /// </summary>
        public void StartSampling()
        {
            // Requires a connected device; the Start button is only enabled once Connect has set
            // it.
            var interfacing = new SensorInterfacing[plotters.Length];
            for (int i = 0; i < interfacing.Length; i++)
                interfacing[i] = measurement[i].SensorInterfacing;

            device.SetSensorInterfacing(interfacing);
            device.SetSamplingFrequency(measurement.SamplingFrequency, measurement.Averages);
            // Read back from the device rather than the measurement, so channel times follow the
            // frequency the device holds; at 100 Hz each value advances Time by 0.01 s.
            double timeIncrement = 1.0 / device.SamplingFrequency.Value;

            // Display settings reach the plotters before they are given their new channels and
            // reset.
            ApplySettings();
            // Replaces the previous list, so SaveData afterwards writes only the values of this
            // run.
            channels = new ChannelList();
            for (int i = 0; i < plotters.Length; i++)
            {
                var settings = measurement[i];
                // Each channel keeps DataBufferSize converted values and uses the sensor held by
                // the settings at this moment.
                var channel = new Channel(new ChannelInfo(settings.Name, 1, settings.Sensor), measurement.DataBufferSize, timeIncrement);
                // The settings and the channel share this detector reference, which
                // SetLevelCrossingDetector relies on.
                channel.LevelCrossingDetector = settings.LevelCrossingDetector;
                channels.Add(channel);

                // Every plotter gets its channel and is reset, but only active channels are
                // plotted live.
                plotters[i].Channel = channel;
                plotters[i].Reset();
                if (settings.IsActive)
                    plotters[i].Start(measurement.RefreshInterval);
            }

            // The device needs its channel list before StartSampling, since the values it reads
            // are added to these channels.
            device.Channels = channels;
            // If the unit fails to start, the plotters already started are stopped and the
            // exception is rethrown to HandleButtonClickEvents, which reports it and updates the
            // buttons.
            try { device.StartSampling(); }
            catch { foreach (var plotter in plotters) plotter.Stop(); throw; }
            UpdateButtons();
        }

        /// <summary>
        /// Stops sampling, waits for the unit to stop and stops the plotters.
        /// </summary>
        public void StopSampling()
        {
            // Null-safe because OnFormClosing calls this even when Connect never succeeded.
            if (device != null)
            {
                device.StopSampling();
                // Waits at most 5000 ms for the stop signal; after a timeout the plotters are
                // stopped anyway.
                device.SamplingStopped.WaitOne(5000);
            }

            foreach (var plotter in plotters)
                plotter.Stop();

            UpdateButtons();
        }

        /// <summary>
        /// Opens measurement settings saved as XML and shows them.
        /// </summary>
        public void OpenSettings(string path)
        {
            // The control handlers read the measurement field when they run, so after this
            // replacement they write into the opened object.
            measurement = Measurement.Open(path);
            ShowSettings();
        }

        public void SaveSettings(string path)
        {
            measurement.Save(path);
        }

        /// <summary>
        /// Saves the sampled values of channels A, B, C as a text table.
        /// </summary>
        public void SaveData(string path)
        {
            // Does nothing until a Start has created channels; the Save data button is disabled in
            // that state too.
            if (channels != null)
                channels.Save(path, null, null);
        }

        /// <summary>
        /// Opens the sensor dialog on a copy of the sensor of channel i; OK sets the channel's sensor.
        /// The unit cannot measure while it streams, so sampling stops first.
        /// </summary>
        public void EditSensor(int i, SensorEditorMode mode)
        {
            if (IsSampling)
                StopSampling();

            // The dialog works on a clone, so Cancel leaves the channel's sensor untouched; a null
            // sensor is passed on as null.
            var sensor = measurement[i].Sensor == null ? null : measurement[i].Sensor.Clone();
            using (var editor = new SensorEditor(mode, sensor, device, i))
            {
                if (editor.ShowDialog(this) == DialogResult.OK)
                {
                    // Both the settings and the sensor control take the new sensor; running
                    // channels do not, because sampling was stopped and the next Start builds new
                    // ones.
                    measurement[i].Sensor = editor.Sensor;
                    sensorControls[i].Sensor = editor.Sensor;
                }
            }
        }

        /// <summary>
        /// Takes the level-crossing settings of channel i into its settings and its running channel.
        /// </summary>
        protected void SetLevelCrossingDetector(int i)
        {
            // The first call lets the control create a detector that the settings keep; later
            // calls pass the existing object to the control instead of replacing it, so settings
            // and any running channel keep sharing one reference.
            var settings = measurement[i];
            if (settings.LevelCrossingDetector == null)
                settings.LevelCrossingDetector = levelCrossingControls[i].CreateLevelCrossingDetector();
            else
                levelCrossingControls[i].SetLevelCrossingDetector(settings.LevelCrossingDetector);

            settings.ObjectLength = levelCrossingControls[i].Length;

            // Null before the first Start, so until then only the settings change.
            if (channels != null)
                channels[i].LevelCrossingDetector = settings.LevelCrossingDetector;
        }

        /// <summary>
        /// Shows the settings of the measurement in the controls.
        /// </summary>
        protected void ShowSettings()
        {
            samplingFrequencyControl.SetValue(measurement.SamplingFrequency);
            // Works because averagesComboBox items were added in code order 0 to 3.
            averagesComboBox.SelectedIndex = measurement.Averages.Code;
            refreshIntervalControl.SetValue(measurement.RefreshInterval);
            xScalePointsControl.SetValue(measurement.XScalePoints);
            dataBufferSizeControl.SetValue(measurement.DataBufferSize);
            xTitleTextBox.TextBox.Text = measurement.XScaleTitle;

            for (int i = 0; i < plotters.Length; i++)
            {
                var settings = measurement[i];
                activeCheckBoxes[i].Checked = settings.IsActive;
                autoscaleCheckBoxes[i].Checked = settings.IsAutoscaled;
                yMinControls[i].SetValue(settings.YMin);
                yMaxControls[i].SetValue(settings.YMax);
                colourPickers[i].Colour = settings.Colour;
                // Items are matched by Id because lists can skip ids; if none matches, the
                // selection is left as it was.
                foreach (SensorInterfacing interfacing in interfacingComboBoxes[i].Items)
                    if (interfacing.Id == settings.SensorInterfacing.Id)
                        interfacingComboBoxes[i].SelectedItem = interfacing;
                sensorControls[i].Sensor = settings.Sensor;
                // Without a detector the control gets the fixed values given in the call and the
                // saved object length.
                if (settings.LevelCrossingDetector != null)
                    levelCrossingControls[i].Set(settings.LevelCrossingDetector, settings.ObjectLength);
                else
                    levelCrossingControls[i].Set(false, 1.0, 0.0, settings.ObjectLength);
            }

            ApplySettings();
        }

        /// <summary>
        /// Applies the display settings to the plotters.
        /// </summary>
        protected void ApplySettings()
        {
            // Y limits are written only when autoscale is off, so YMin and YMax are kept in the
            // settings but unused while the axis scales itself.
            for (int i = 0; i < plotters.Length; i++)
            {
                var settings = measurement[i];
                plotters[i].HistoryLength = measurement.XScalePoints;
                plotters[i].AxisX.Title.Text = measurement.XScaleTitle;
                plotters[i].DefaultLineColour = settings.Colour;
                plotters[i].AxisY.Autoscaled = settings.IsAutoscaled;
                if (!settings.IsAutoscaled)
                {
                    plotters[i].AxisY.Minimum = settings.YMin;
                    plotters[i].AxisY.Maximum = settings.YMax;
                }
                plotters[i].Refresh();
            }
        }

        protected bool IsSampling
        {
            // WaitOne(0) tests the handle without blocking.
            get { return device != null && device.SamplingStarted.WaitOne(0); }
        }

        protected void UpdateButtons()
        {
            // Connect is enabled only while no device exists.
            connectButton.Enabled = device == null;
            startButton.Enabled = device != null && !IsSampling;
            stopButton.Enabled = IsSampling;
            // Data can be saved only after a Start and while no sampling runs.
            saveDataButton.Enabled = channels != null && !IsSampling;
            // Sensors cannot be changed from their controls while the unit samples.
            foreach (var sensorControl in sensorControls)
                sensorControl.ReadOnly = IsSampling;
        }

        protected void HandleButtonClickEvents(object sender, EventArgs e)
        {
            try
            {
                // Every button's action runs inside this try, so any exception is shown by the
                // reporter and the buttons are updated to the state left behind.
                if (sender == connectButton)
                    Connect();
                else if (sender == startButton)
                    StartSampling();
                else if (sender == stopButton)
                    StopSampling();
                else if (sender == openButton)
                    using (var dialog = new OpenFileDialog { Filter = "Measurement settings (*.xml)|*.xml" })
                    {
                        if (dialog.ShowDialog(this) == DialogResult.OK)
                            OpenSettings(dialog.FileName);
                    }
                else if (sender == saveButton)
                    using (var dialog = new SaveFileDialog { Filter = "Measurement settings (*.xml)|*.xml" })
                    {
                        if (dialog.ShowDialog(this) == DialogResult.OK)
                            SaveSettings(dialog.FileName);
                    }
                else if (sender == saveDataButton)
                    using (var dialog = new SaveFileDialog { Filter = "Text tables (*.txt)|*.txt" })
                    {
                        if (dialog.ShowDialog(this) == DialogResult.OK)
                            SaveData(dialog.FileName);
                    }
            }
            catch (Exception ex)
            {
                RennoVex.ExceptionReporter.Show(ex, true);
                UpdateButtons();
            }
        }

        /// <summary>
        /// Stops every plotter and shows the message of the error carried by the event.
        /// </summary>
        protected void HandleStoppedOnErrorEvents(object sender, AsyncCompletedEventArgs e)
        {
            foreach (var plotter in plotters)
                plotter.Stop();

            infoLabel.Text = "Sampling stopped on an error: " + e.Error.Message;
            UpdateButtons();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Sampling is stopped before the port is closed, and both before the base class
            // handles closing.
            StopSampling();

            if (port != null && port.IsOpen)
                port.Close();

            base.OnFormClosing(e);
        }

        #endregion
    }

    #endregion
}
