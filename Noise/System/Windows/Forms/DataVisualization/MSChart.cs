/*
 * Provides a shared chart style and a live strip chart for one data-acquisition channel.
 * MSChartFormatter keeps a static number format, fonts and grid style and applies them to the
 * first chart area of a chart. MSDataPlotter drives a thread-pool timer. On each tick, Update
 * drains the channel's queue under its lock, time-stamps each sample, passes it to an optional
 * level-crossing detector, and appends data rows and crossing points to ring buffers. UpdatePlots
 * then switches to the UI thread and copies those buffers into five series. Callers set Channel
 * and call Initialise before Start. Stop halts the timer, Reset clears the history, and
 * CopyToClipBoard exports the plotted series as tab-separated text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Threading;

using RennoVex.Core;
using RennoVex.SignalAnalysis;
using Noise.DataAcquisition;

namespace System.Windows.Forms.DataVisualization
{
    /// <summary>
    /// Formats the appearance of charts.
    /// </summary>
    public static class MSChartFormatter
    {
        #region Private fields
        /// <summary>
        /// These values are shared by every chart passed to Format. The fonts stay null until the
        /// first Format call creates them.
        /// </summary>
        private static string     numberFormat  = "n2";
        private static Font       numberFont    = null;
        private static Font       titleFont     = null;
        private static ChartDashStyle gridDashStyle = ChartDashStyle.Dot;
        #endregion Private fields

        #region Properties
        public static string NumberFormat
        {
            get
            {
                return numberFormat;
            }
            set
            {
                numberFormat = value;
            }
        }

        public static Font NumberFont
        {
            get
            {
                return numberFont;
            }
            set
            {
                numberFont = value;
            }
        }

        public static Font TitleFont
        {
            get
            {
                return titleFont;
            }
            set
            {
                titleFont = value;
            }
        }

        public static ChartDashStyle GridDashStyle
        {
            get {
                return gridDashStyle;
            }
            set {
                gridDashStyle = value;
            }
        }
        #endregion Properties


        #region Public members

        /// <summary>
        /// Styles only ChartAreas[0], so the chart must already have at least one chart area.
        /// </summary>
        public static void Format(Chart chart)
        {
            // The fonts are created once, from the font family of the first chart formatted, and
            // are reused for all later charts: 10 point for labels and 12 point for titles.
            if (numberFont == null) numberFont = new Font(chart.Font.FontFamily, 10, FontStyle.Regular, GraphicsUnit.Point);
            if (titleFont == null) titleFont = new Font(chart.Font.FontFamily, 12, FontStyle.Regular, GraphicsUnit.Point);

            // Modify chart appearance
            chart.ChartAreas[0].AxisX.IntervalAutoMode = IntervalAutoMode.FixedCount;
            chart.ChartAreas[0].AxisX.LabelStyle.Format = numberFormat;
            chart.ChartAreas[0].AxisX.LabelStyle.Font = numberFont;
            chart.ChartAreas[0].AxisX.LabelAutoFitStyle = LabelAutoFitStyles.None;
            chart.ChartAreas[0].AxisX.TitleFont = titleFont;
            chart.ChartAreas[0].AxisX.MajorGrid.LineDashStyle = gridDashStyle;

            // The x axis keeps a fixed number of intervals, while the y axis may vary its interval
            // count as the data range changes.
            chart.ChartAreas[0].AxisY.IntervalAutoMode = IntervalAutoMode.VariableCount;
            chart.ChartAreas[0].AxisY.LabelStyle.Format = numberFormat;
            chart.ChartAreas[0].AxisY.LabelStyle.Font = numberFont;
            chart.ChartAreas[0].AxisY.LabelAutoFitStyle = LabelAutoFitStyles.None;
            chart.ChartAreas[0].AxisY.TitleFont = titleFont;
            chart.ChartAreas[0].AxisY.MajorGrid.LineDashStyle = gridDashStyle;
        }
        #endregion Public members
    }

    /// <summary>
    /// Chart that plots the data of a channel.
    /// </summary>
    public class MSDataPlotter : Chart
    {
        #region Protected members
        /// <summary>
        /// Time stamp for the next sample. Update advances it by timeIncrement per sample, and
        /// Reset sets it back to 0.
        /// </summary>
        protected double                   time;
        protected double                   timeIncrement;
        protected bool                     autoScale;
        protected bool                     channelsInitialised;
        protected bool                     levelsInitialised;
        /// <summary>
        /// Source of samples. It must be set before Start, because Update locks and drains it
        /// without a null check.
        /// </summary>
        protected IChannelDataSocket<double> channel;
        /// <summary>
        /// Thread-pool timer that calls Update. It is created stopped and is switched on and off
        /// through dueTime.
        /// </summary>
        protected System.Threading.Timer   timer;
        protected volatile Boolean         stopped;
        protected LevelCrossingDetector    levelCrossingDetector;
        protected Series                   data;
        protected Series                   level1;
        protected Series                   level2;
        protected Series                   upCrossings;
        protected Series                   downCrossings;
        /// <summary>
        /// Rolling history of {time, value, lower threshold, upper threshold} rows. Update writes
        /// it on the timer thread and UpdatePlots reads it on the UI thread, both under its
        /// SyncRoot.
        /// </summary>
        protected RingBuffer<double[]>     dataBuffer;
        /// <summary>
        /// Crossing points reported by the detector, one buffer per direction, each created with
        /// capacity 32.
        /// </summary>
        protected RingBuffer<Point<double>> upBuffer;
        protected RingBuffer<Point<double>> downBuffer;

        #region Simple properties
        protected volatile int             historyLength = 128;
        /// <summary>
        /// Timeout.Infinite while stopped and 0 after Start. Because Interval reuses this value,
        /// changing the period does not restart a stopped timer.
        /// </summary>
        protected int                      dueTime = Timeout.Infinite;
        protected int                      interval = 100;
        /// <summary>
        /// False while UpdatePlots is redrawing. An Update call that finds it false only buffers
        /// its samples and skips the redraw.
        /// </summary>
        protected volatile Boolean         isReady = true;
        protected Boolean                  isLevelVisible = true;
        #endregion Simple properties

        #region Default appearance 
        protected Color                    defaultLineColour = Color.Maroon;
        protected int                      defaultLineWidth = 2;
        #endregion Default appearance
        #endregion Protected members

        #region Constructors

        /// <summary>
        /// timeIncrement is the time between consecutive samples; the default constructor uses 0.02
        /// s, which is 50 samples per second. The series do not exist until Initialise is called.
        /// </summary>
        public MSDataPlotter(double timeIncrement) 
            : base()
        {
            this.timeIncrement = timeIncrement;
            timer = new System.Threading.Timer(new System.Threading.TimerCallback(Update), null, Timeout.Infinite, interval);
            dataBuffer = new RingBuffer<double[]>(historyLength);
            upBuffer = new RingBuffer<Point<double>>(32);
            downBuffer = new RingBuffer<Point<double>>(32);
        }

        public MSDataPlotter() 
            : this(0.02) 
        {
        }
        #endregion Constructors

        #region Properties

        #region Basic properties
        public IChannelDataSocket<double> Channel
        {
            get
            {
                return channel;
            }
            set
            {
                channel = value;
                // Setting a channel retitles the y axis from its sensor. Setting null leaves the
                // current title unchanged.
                if (channel != null) LabelYAxis(channel.ChannelInfo);
            }
        }

        public Color DefaultLineColour
        {
            get
            {
                return defaultLineColour;
            }
            set
            {
                defaultLineColour = value;
            }
        }

        public int DefaultLineWidth
        {
            get
            {
                return defaultLineWidth;
            }
            set
            {
                defaultLineWidth = value;
            }
        }

        public int HistoryLength
        {
            get
            {
                return historyLength;
            }
            set
            {
                // Shrinking the length trims both the ring buffer and the oldest points of each
                // series. For example, going from 128 to 100 removes the first 28 points of a full
                // series.
                historyLength = value;
                lock (dataBuffer.SyncRoot) {
                    dataBuffer.Capacity = historyLength;
                }
                ResizeSeries();
            }
        }

        public int Interval
        {
            get
            {
                return interval;
            }
            set
            {
                interval = value;
                // Passing the stored dueTime keeps a stopped plotter stopped while its period
                // changes.
                timer.Change(dueTime, interval);
            }
        }

        public LevelCrossingDetector LevelCrossingDetector
        {
            get
            {
                return levelCrossingDetector;
            }

            set 
            {
                levelCrossingDetector = value;
            }
        }

        public double TimeIncrement
        {
            get
            {
                return timeIncrement;
            }
            set
            {
                timeIncrement = value;
            }
        }
        #endregion Simple properties
        #endregion Public member

        #region Public members

        /// <summary>
        /// Builds tab-separated text with a channel line, a heading line when data exists, and then
        /// one row per data point: time, value, both levels, and the up and down crossing with the
        /// same index. Numbers are formatted in the current culture. It needs Initialise first and
        /// must run on a thread that can use the clipboard, such as the UI thread.
        /// </summary>
        public void CopyToClipBoard()
        {
            string xAxisLabel = "t [s]";
            string yAxisLabel;
            string unit;
            string channelLabel = "Channel ";
            string clipBoardText = string.Empty;

            if (channel != null && channel.ChannelInfo != null) {
                if (channel.ChannelInfo.Sensor != null)
                {
                    yAxisLabel = channel.ChannelInfo.Sensor.GetLabel();
                    // An empty sensor unit falls back to volts: unit "bar" gives " [bar]", and no
                    // unit gives " [V]".
                    unit = string.IsNullOrEmpty(channel.ChannelInfo.Sensor.Unit) ? " [V]" : string.Format(" [{0}]", channel.ChannelInfo.Sensor.Unit);
                }
                else {
                    yAxisLabel = "U [V]";
                    unit = " [V]";
                }
                channelLabel += channel.ChannelInfo.Name;
            }
            else {
                yAxisLabel = "U [V]";
                unit = " [V]";
                channelLabel += "unknown";
            }

            clipBoardText += channelLabel + "\t\t\t\t\t\t\t" + Environment.NewLine;

            if (data.Points.Count > 0) {
                clipBoardText += xAxisLabel + "\t" + yAxisLabel + "\t";
                if (level1.Points.Count > 0) clipBoardText += "Level 1" + unit + "\t";
                else clipBoardText += "\t";
                if (level2.Points.Count > 0) clipBoardText += "Level 2" + unit + "\t";
                else clipBoardText += "\t";
                if (upCrossings.Points.Count > 0) clipBoardText += "t up [s]" + "\t" + yAxisLabel + "\t";
                else clipBoardText += "\t\t";
                if (downCrossings.Points.Count > 0) clipBoardText += "t down [s]" + "\t" + yAxisLabel + "\t";
                else clipBoardText += "\t";
                // Trim strips tabs from both ends of all the text built so far, which in effect
                // drops the empty trailing cells of the line just added. A row with only time and
                // value therefore ends up as "0.02\t1.5".
                clipBoardText = clipBoardText.Trim("\t".ToCharArray());
                clipBoardText += Environment.NewLine;
            }
            // Crossings are paired with data rows by index only, so crossing row i has no time
            // relation to data row i.
            for (int i = 0; i < data.Points.Count; i++) {
                clipBoardText += data.Points[i].XValue.ToString() + "\t";
                clipBoardText += data.Points[i].YValues[0].ToString() + "\t";
                if (i < level1.Points.Count) clipBoardText += level1.Points[i].YValues[0].ToString() + "\t";
                else clipBoardText += "\t";
                if (i < level2.Points.Count) clipBoardText += level2.Points[i].YValues[0].ToString() + "\t";
                else clipBoardText += "\t";
                if (i < upCrossings.Points.Count) {
                    clipBoardText += upCrossings.Points[i].XValue.ToString() + "\t";
                    clipBoardText += upCrossings.Points[i].YValues[0].ToString() + "\t";
                }
                else clipBoardText += "\t\t";
                if (i < downCrossings.Points.Count) {
                    clipBoardText += downCrossings.Points[i].XValue.ToString() + "\t";
                    clipBoardText += downCrossings.Points[i].YValues[0].ToString() + "\t";
                }
                else clipBoardText += "\t\t";
                clipBoardText = clipBoardText.Trim("\t".ToCharArray());
                clipBoardText += Environment.NewLine;
            }
            Clipboard.SetDataObject(clipBoardText);
        }

        /// <summary>
        /// Removes any existing series and adds five in a fixed order. UpdatePlots addresses Data,
        /// Level 1 and Level 2 as Series[0], [1] and [2], and Level 1 receives the lower threshold.
        /// </summary>
        public void Initialise()
        {
            // initialise plot
            Series.Clear();
            data = new Series("Data");
            data.ChartType = SeriesChartType.FastLine;
            data.BorderWidth = defaultLineWidth;
            Series.Add(data);

            level1 = new Series("Level 1");
            level1.ChartType = SeriesChartType.FastLine;
            level1.BorderWidth = 2;
            level1.Color = Color.Orange;
            Series.Add(level1);

            level2 = new Series("Level 2");
            level2.ChartType = SeriesChartType.FastLine;
            level2.BorderWidth = 2;
            level2.Color = Color.Orange;
            Series.Add(level2);

            upCrossings = new Series("UpCrossings");
            upCrossings.ChartType = SeriesChartType.Point;
            upCrossings.BorderWidth = 2;
            upCrossings.MarkerSize = 15;
            upCrossings.MarkerStyle = MarkerStyle.Cross;
            upCrossings.Color = Color.Firebrick;
            Series.Add(upCrossings);

            downCrossings = new Series("DownCrossings");
            downCrossings.ChartType = SeriesChartType.Point;
            downCrossings.BorderWidth = 2;
            downCrossings.MarkerSize = 15;
            downCrossings.MarkerStyle = MarkerStyle.Cross;
            downCrossings.Color = Color.SteelBlue;
            Series.Add(downCrossings);
            
        }

        public void Reset() 
        { 
            // Clears the time origin, each buffer under its own lock, all plotted points and the
            // detector's recorded cycles. The timer keeps running if it was started, so plotting
            // continues from time 0.
            time = 0;
           
            lock (dataBuffer.SyncRoot) {
                dataBuffer.Clear();
            }
            lock (upBuffer.SyncRoot) {
                upBuffer.Clear();
            }
            lock (downBuffer.SyncRoot) {
                downBuffer.Clear();
            }

            foreach (Series s in Series) {
                s.Points.Clear();
            }

            if (levelCrossingDetector != null) {
                levelCrossingDetector.Cycles.Clear();
            }
        }
        
        public void Start()
        {
            // A due time of 0 fires Update at once and then every interval milliseconds.
            stopped = false;
            dueTime = 0;
            timer.Change(dueTime, interval);
        }

        public void Start(int interval)
        {
            // The period is stored first so that it takes effect in the same timer change as the
            // start.
            this.interval = interval;
            Start();
        }

        public void Stop()
        {
            // Only the timer is halted; buffers and plotted points remain, for example for
            // CopyToClipBoard.
            stopped = true;
            dueTime = Timeout.Infinite;
            timer.Change(dueTime, interval);
        }
        #endregion Public members

        #region Protected members

        /// <summary>
        /// Quantity "p" with unit "bar" gives "p [bar]", and a quantity alone gives "p". With no
        /// sensor or no quantity, the title is "U [V]".
        /// </summary>
        protected void LabelYAxis(ChannelInfo channelInfo) 
        {
            // adorn y axis
            if (channelInfo.Sensor != null && !string.IsNullOrEmpty(channelInfo.Sensor.Quantity)) {
                ChartAreas[0].AxisY.Title = channelInfo.Sensor.Quantity;
                if (!string.IsNullOrEmpty(channelInfo.Sensor.Unit)) { 
                    ChartAreas[0].AxisY.Title += string.Format(" [{0}]", channelInfo.Sensor.Unit);
                }
            }
            else {
                ChartAreas[0].AxisY.Title = "U [V]";
            }
        }

        /// <summary>
        /// Releases the update timer with the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing) timer.Dispose();
            base.Dispose(disposing);
        }

        [EditorBrowsable]
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            // Removes the default legends and applies the shared formatter once the control has
            // been created.
            Legends.Clear();
            MSChartFormatter.Format(this);
        }

        /// <summary>
        /// Resizes the data series.
        /// </summary>
        protected void ResizeSeries()
        {
            foreach (Series s in Series)
            {
                s.Points.SuspendUpdates();
                // Points are removed from the front, keeping the newest historyLength points.
                // Updates are suspended so the chart redraws only once.
                while (s.Points.Count > historyLength)
                {
                    s.Points.RemoveAt(0);
                }
                s.Points.ResumeUpdates();
            }
        }

        /// <summary>
        /// Requests data from the DAQ socket and updates values of the data series points. 
        /// </summary>
        /// <param name="state">State: not used.</param>
        protected void Update(object state) {
            int count;
            Double value, lowerThreshold, upperThreshold;
            // The thresholds are level minus and plus hysteresis, so level 2.0 with hysteresis 0.5
            // gives 1.5 and 2.5. They are read once per call, and NaN (when there is no detector)
            // marks rows that get no level points.
            lowerThreshold = levelCrossingDetector != null ? levelCrossingDetector.Level - levelCrossingDetector.Hysteresis : Double.NaN;
            upperThreshold = levelCrossingDetector != null ? levelCrossingDetector.Level + levelCrossingDetector.Hysteresis : Double.NaN;
            Point<double> upPoint = null;
            Point<double> downPoint = null;

            // It is important to lock to make collection of data atomic            
            lock(channel.SyncRoot) {
                // Only the samples already queued when the count is taken are drained. Each gets
                // the current time, which then grows by timeIncrement, so 5 samples at 0.02
                // advance time by 0.1.
                count = channel.Count;
                for (Int32 i = 0; i < count; i++) {
                    value = channel.Dequeue();
                    if (levelCrossingDetector != null) {
                        // The detector sees every sample in order. A crossing reported for this
                        // sample goes to the up or down buffer, separate from the data row.
                        levelCrossingDetector.Test(time, value);
                        upPoint = levelCrossingDetector.IsUpCrossing ? levelCrossingDetector.CrossingPoint : null;
                        downPoint = levelCrossingDetector.IsDownCrossing ? levelCrossingDetector.CrossingPoint : null;
                    }
                    else {
                        upPoint = null;
                        downPoint = null;
                    }

                    lock (dataBuffer.SyncRoot) {
                        dataBuffer.Add(new Double[] { time, value, lowerThreshold, upperThreshold });
                    }
                    if (upPoint != null) {
                        lock (upBuffer.SyncRoot) {
                            upBuffer.Add(upPoint);
                        }
                    }
                    if (downPoint != null) {
                        lock (downBuffer.SyncRoot) {
                            downBuffer.Add(downPoint);
                        }
                    }
                    time += timeIncrement;
                }
            }
            // Samples are buffered even while a redraw is still running. The next call that finds
            // isReady true draws them.
            if (!isReady) return;
            UpdatePlots();
        }

        protected void UpdatePlots()
        {
            // Invoke runs this method on the UI thread and blocks the timer thread until it
            // returns.
            if (this.InvokeRequired) {
                MethodInvoker del = new MethodInvoker(UpdatePlots);
                this.Invoke(del);
            }
            else {
                isReady = false;
                Boolean showLevel = levelCrossingDetector != null && levelCrossingDetector.IsActive && isLevelVisible;
                // With zero hysteresis both thresholds equal the level, so only Level 1 is shown.
                Boolean showBothLevels = showLevel && levelCrossingDetector.Hysteresis != 0;
                Series.SuspendUpdates();
                foreach (Series s in Series) {
                    s.Points.SuspendUpdates();
                }

                // update data series
                double x;
                double y;
                double lowerThreshold;
                double upperThreshold;
                Int32 i;
                lock (dataBuffer.SyncRoot) {
                    for (i = 0; i < dataBuffer.Count; i++) {
                        x = dataBuffer[i][0];
                        y = dataBuffer[i][1];
                        lowerThreshold = dataBuffer[i][2];
                        upperThreshold = dataBuffer[i][3];
                        DataPoint[] dataPoints = new DataPoint[] { 
                            new DataPoint(x, y),
                            Double.IsNaN(lowerThreshold) ? null : new DataPoint(x, lowerThreshold),
                            Double.IsNaN(upperThreshold) ? null : new DataPoint(x, upperThreshold),
                        };
                        for (Int32 j = 0; j < dataPoints.Length; j++) {
                            // While a series has fewer points than the buffer has rows, only the
                            // missing tail rows are appended; a buffer of 5 and a series of 3
                            // appends rows 3 and 4. Once the series is as long as the buffer,
                            // point i is overwritten with row i. Null threshold points are
                            // skipped, so level series stay empty without a detector.
                            if (Series[j].Points.Count < dataBuffer.Count) {
                                if (dataPoints[j] != null && i >= Series[j].Points.Count)
                                    Series[j].Points.Add(dataPoints[j]);
                            }
                            else {
                                if (dataPoints[j] != null)
                                    Series[j].Points[i] = dataPoints[j];
                            }
                        }
                    }
                }

                // update crossing series
                upCrossings.Points.Clear();
                downCrossings.Points.Clear();
                // t is the time of the oldest plotted data point. Only crossings after it are
                // drawn, so crossings older than the visible window disappear. Both crossing
                // series are rebuilt from the buffers on every pass.
                Double t = Series[0].Points.Count > 0 ? Series[0].Points[0].XValue : 0;

                if (showLevel) {
                    lock (upBuffer.SyncRoot) {
                        for (i = 0; i < upBuffer.Count; i++) {
                            if (upBuffer[i].X > t)
                                upCrossings.Points.AddXY(upBuffer[i].X, upBuffer[i].Y);
                        }
                    }
                    lock (downBuffer.SyncRoot) {
                        for (i = 0; i < downBuffer.Count; i++) {
                            if (downBuffer[i].X > t)
                                downCrossings.Points.AddXY(downBuffer[i].X, downBuffer[i].Y);
                        }
                    }
                }
                // Levels and crossings are drawn only when the detector exists, is active and
                // isLevelVisible is set. Disabled series keep their points but are not drawn.
                level1.Enabled = showLevel;
                level2.Enabled = showBothLevels;
                upCrossings.Enabled = showLevel;
                downCrossings.Enabled = showLevel;

                Series.ResumeUpdates();
                foreach (Series s in Series) {
                    s.Points.ResumeUpdates();
                }
                // The axes are rescaled to the new points before the synchronous Refresh, and
                // isReady is restored only after drawing completes.
                ChartAreas[0].RecalculateAxesScale();
                this.Refresh();
                isReady = true;
            }
        }
    #endregion Protected members
  }
}
