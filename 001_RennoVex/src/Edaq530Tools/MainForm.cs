using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Noise.DataAcquisition;

namespace Edaq530Tools
{
    #region MainForm

    /// <summary>
    /// The main window: connects to the EDAQ530, samples its channels A, B, C
    /// and plots them live in sensor units.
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
        protected Edaq530 device;

        /// <summary>
        /// The channels being sampled, in the order A, B, C.
        /// </summary>
        protected ChannelList channels;

        protected Button connectButton = new Button();
        protected Button startButton = new Button();
        protected Button stopButton = new Button();
        protected Label infoLabel = new Label { Name = "infoLabel" };

        #endregion

        #region construction, initialization

        public MainForm()
        {
            Text = "Edaq530Tools";
            ClientSize = new Size(1000, 720);

            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, RowCount = 4 };
            var bar = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoSize = true };

            connectButton.Text = "Connect";
            startButton.Text = "Start";
            stopButton.Text = "Stop";
            connectButton.Click += HandleButtonClickEvents;
            startButton.Click += HandleButtonClickEvents;
            stopButton.Click += HandleButtonClickEvents;
            infoLabel.AutoSize = true;
            infoLabel.Padding = new Padding(0, 6, 0, 0);
            infoLabel.Text = "Not connected.";
            bar.Controls.AddRange(new Control[] { connectButton, startButton, stopButton, infoLabel });

            table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            table.Controls.Add(bar, 0, 0);

            for (int i = 0; i < plotters.Length; i++)
            {
                plotters[i] = new DataPlotter { Dock = DockStyle.Fill, Name = "plotter" + Edaq530.ChannelNames[i] };
                plotters[i].AxisX.Title.Text = measurement.XScaleTitle;
                table.RowStyles.Add(new RowStyle(SizeType.Percent, 100f / plotters.Length));
                table.Controls.Add(plotters[i], 0, i + 1);
            }

            Controls.Add(table);
            UpdateButtons();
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
            port = new Ftdi();
            port.Open();
            port.BaudRate = Edaq530.BaudRate;
            port.Handshake = Edaq530.Handshake;
            port.Initialise();

            device = new Edaq530(port);
            device.StoppedOnError += HandleStoppedOnErrorEvents;

            infoLabel.Text = string.Format("{0} (type {1})", device.InfoString.Trim(), (char)('A' + device.Type.Id));
            UpdateButtons();
        }

        /// <summary>
        /// Sends the settings to the unit and starts sampling and plotting channels A, B, C.
        /// </summary>
        public void StartSampling()
        {
            var interfacing = new SensorInterfacing[plotters.Length];
            for (int i = 0; i < interfacing.Length; i++)
                interfacing[i] = measurement[i].SensorInterfacing;

            device.SetSensorInterfacing(interfacing);
            device.SetSamplingFrequency(measurement.SamplingFrequency, measurement.Averages);
            double timeIncrement = 1.0 / device.SamplingFrequency.Value;

            channels = new ChannelList();
            for (int i = 0; i < plotters.Length; i++)
            {
                var settings = measurement[i];
                var channel = new Channel(new ChannelInfo(settings.Name, 1, settings.Sensor), measurement.DataBufferSize, timeIncrement);
                channel.LevelCrossingDetector = settings.LevelCrossingDetector;
                channels.Add(channel);

                plotters[i].Channel = channel;
                plotters[i].Reset();
                plotters[i].Start(measurement.RefreshInterval);
            }

            device.Channels = channels;
            device.StartSampling();
            UpdateButtons();
        }

        /// <summary>
        /// Stops sampling, waits for the unit to stop and stops the plotters.
        /// </summary>
        public void StopSampling()
        {
            if (device != null)
            {
                device.StopSampling();
                device.SamplingStopped.WaitOne(5000);
            }

            foreach (var plotter in plotters)
                plotter.Stop();

            UpdateButtons();
        }

        protected bool IsSampling
        {
            get { return device != null && device.SamplingStarted.WaitOne(0); }
        }

        protected void UpdateButtons()
        {
            connectButton.Enabled = device == null;
            startButton.Enabled = device != null && !IsSampling;
            stopButton.Enabled = IsSampling;
        }

        protected void HandleButtonClickEvents(object sender, EventArgs e)
        {
            try
            {
                if (sender == connectButton)
                    Connect();
                else if (sender == startButton)
                    StartSampling();
                else if (sender == stopButton)
                    StopSampling();
            }
            catch (Exception ex)
            {
                RennoVex.ExceptionReporter.Show(ex, true);
                UpdateButtons();
            }
        }

        protected void HandleStoppedOnErrorEvents(object sender, AsyncCompletedEventArgs e)
        {
            foreach (var plotter in plotters)
                plotter.Stop();

            infoLabel.Text = "Sampling stopped on an error: " + e.Error.Message;
            UpdateButtons();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            StopSampling();

            if (port != null && port.IsOpen)
                port.Close();

            base.OnFormClosing(e);
        }

        #endregion
    }

    #endregion
}
