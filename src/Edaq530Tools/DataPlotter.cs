using System;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;

using RennoVex.Controls;
using Noise.DataAcquisition;


namespace Edaq530Tools
{
    #region DataPlotter

    /// <summary>
    /// Live plot of one Channel. A timer thread copies the latest points into five curves (data,
    /// two level lines, up-crossings and down-crossings) and repaints.
    /// </summary>
    public class DataPlotter : NoiseGraph
    {
        
        #region declarations

        // flags that indicate if the channels/levels have been properly initialised
        //
        protected bool channelsInitialised;
        protected bool levelsInitialised;


        /// <summary>
        /// The data channel that we want to plot.
        /// </summary>
        protected Channel channel;

        /// <summary>
        /// Timer for triggering updates. Uses the System.Threading.Timer, as we 
        /// want consistent updates. System.Windows.Forms.Timer generated uneven
        /// background load in tests with different plotting intervals.
        /// </summary>
        protected System.Threading.Timer timer;

        /// <summary>
        /// Capacity of the level crossing curves.
        /// </summary>
        protected int crossingsCapacity = 32;

        /// <summary>
        /// Defines how many points are displayed.
        /// </summary>
        protected volatile int historyLength = 128;

        /// <summary>
        /// Defines how long to wait before starting (in ms). If negative, the timer 
        /// will never start. We don't want to start the timer automaticly anyway, so 
        /// defaults to -1 (never start).
        /// </summary>
        protected int dueTime = -1;

        /// <summary>
        /// Defines the update interval in ms.
        /// </summary>
        protected int interval = 100;

        /// <summary>
        /// True if the plotter is stopped.
        /// </summary>
        protected volatile bool stopped = true;

        /// <summary>
        /// Is set to false while the graph is being refreshed.
        /// </summary>
        protected volatile bool ready = true;

        /// <summary>
        /// True if level is in display
        /// </summary>
        protected bool isLevelVisible = true;


        /// <summary>
        /// The data curve.
        /// </summary>
        protected Curve data;

        /// <summary>
        /// The levels curve. This should not be legended.
        /// </summary>
        protected Curve level1;

        /// <summary>
        /// The levels curve. This should not be legended.
        /// </summary>
        protected Curve level2;

        /// <summary>
        /// The level detection up downcrossings curve. This should not be legended.
        /// </summary>
        protected Curve upCrossings;

        /// <summary>
        /// The level detection up downcrossings curve. This should not be legended.
        /// </summary>
        protected Curve downCrossings;

        /// <summary>
        /// Default line color.
        /// </summary>
        protected Color defaultLineColour = Color.Maroon;

        /// <summary>
        /// Line widths in display.
        /// </summary>
        protected int lineWidth = 1;

        #endregion


        #region construction, initialization

        public DataPlotter()
        {
            // Timeout.Infinite as the due time keeps the timer idle until Start. Update runs on a
            // thread-pool thread, not on the UI thread.
            timer = new System.Threading.Timer(Update, null, Timeout.Infinite, interval);

            Curves.Clear();

            // Disable tick bounds
            enforceTickBounds = false;

            // Init the data curve and add it
            data = new Curve(historyLength);
            data.Label = "Data";
            data.Line.Width = lineWidth;
            data.Line.Color = defaultLineColour;

            // Add it to the graph
            Curves.Add(data);


            // Init the level curves and add them
            level1 = new Curve(historyLength);
            level1.Label = "Level 1";
            level1.Line.Width = lineWidth;
            level1.Line.Color = Color.Orange;
            // This curve should not contribute to graph scaling
            level1.IncludeInAutoscaling = false;

            // Add it to the graph
            Curves.Add(level1);


            // Init the level curves and add them
            level2 = new Curve(historyLength);
            level2.Label = "Level 2";
            level2.Line.Width = lineWidth;
            level2.Line.Color = Color.Orange;
            // This curve should not contribute to graph scaling
            level2.IncludeInAutoscaling = false;

            // Add it to the graph
            Curves.Add(level2);


            // Init the level crossings curve and add it
            upCrossings = new Curve(crossingsCapacity);
            upCrossings.Label = "UpCrossings";
            upCrossings.Line.Width = 0;
            upCrossings.Symbol = Symbol.UpTriangle;
            upCrossings.Symbol.Size = 12;
            upCrossings.Symbol.Border.Width = 0;
            upCrossings.Symbol.Border.Color = Color.Firebrick;
            upCrossings.Symbol.Fill = new SolidBrush(Color.Firebrick);
            // This curve should not contribute to graph scaling
            upCrossings.IncludeInAutoscaling = false;

            // Add it to the graph
            Curves.Add(upCrossings);


            // Init the level crossings curve and add it
            downCrossings = new Curve(crossingsCapacity);
            downCrossings.Label = "DownCrossings";
            downCrossings.Line.Width = 0;
            downCrossings.Symbol = Symbol.DownTriangle;
            downCrossings.Symbol.Size = 12;
            downCrossings.Symbol.Border.Width = 0;
            downCrossings.Symbol.Border.Color = Color.SteelBlue;
            downCrossings.Symbol.Fill = new SolidBrush(Color.SteelBlue);
            // This curve should not contribute to graph scaling
            downCrossings.IncludeInAutoscaling = false;

            // Add it to the graph
            Curves.Add(downCrossings);


            // Mouse scrolling and zooming are off, and the check marks of context menu items 1 and
            // 2 are set to match.
            zoomingEnabled = false;
            scrollingEnabled = false;              // Disable scrolling/zooming with mouse

            (contextMenu.Items[1] as ToolStripMenuItem).Checked = this.scrollingEnabled;
            (contextMenu.Items[2] as ToolStripMenuItem).Checked = this.zoomingEnabled;

        }

        #endregion

        #region properties

        public Channel Channel
        {
            get
            {
                return channel;
            }
            set
            {
                this.channel = value;

                if (channel != null)
                {
                    // adopt label info from channel
                    LabelYAxis(channel.ChannelInfo);
                }
            }
        }

        public Color DefaultLineColour
        {
            get
            {
                return this.defaultLineColour;
            }
            set
            {
                this.defaultLineColour = value;
                data.Line.Color = value;
            }
        }

        public int LineWidth
        {
            get
            {
                return this.lineWidth;
            }
            set
            {
                this.lineWidth = value;
                data.Line.Width = value;
            }
        }

        /// <summary>
        /// The amount of points that should be recorded into the graph.
        /// </summary>
        public int HistoryLength
        {
            get
            {
                return historyLength;
            }
            set
            {
                // The timer is stopped while the capacities change, so Update does not write into
                // a curve being resized. It is restarted only if it was running before.
                bool wasStopped = stopped;

                if (!stopped)
                    Stop();

                historyLength = value;

                foreach (Curve curve in Curves)
                {
                    lock (curve.Points.SyncRoot)
                    {
                        // This applies to every curve, including the two crossings curves that
                        // were created with crossingsCapacity.
                        curve.Points.Capacity = historyLength;
                    }

                }

                if (!wasStopped)
                    Start();

            }
        }

        /// <summary>
        /// The interval at which the plot data is updated and refreshed, in
        /// milliseconds.
        /// </summary>
        public int Interval
        {
            get
            {
                return interval;
            }

            set
            {
                interval = value;
                // Passing the current dueTime keeps a stopped plotter stopped (-1) and makes a
                // running one fire at once (0).
                timer.Change(dueTime, interval);
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// Copies the curves as a tab-separated table with the columns t, value, level 1, level 2,
        /// up-crossing t and value, down-crossing t and value. Numbers use the current culture. Row
        /// i of the crossings columns holds the i-th crossing, not the crossing at that row's time.
        /// </summary>
        public void CopyToClipBoard()
        {
            string ctb = string.Empty;
            string t = "t [s]";
            string y;
            string u = string.Empty;
            string channelname = "Channel ";

            if (channel != null && channel.ChannelInfo != null)
            {

                if (channel.ChannelInfo.Sensor != null)
                {
                    y = channel.ChannelInfo.Sensor.GetLabel();
                    u = string.IsNullOrEmpty(channel.ChannelInfo.Sensor.Unit) ? string.Empty : String.Format(" [{0}]", channel.ChannelInfo.Sensor.Unit);
                }
                else
                {
                    y = "U [V]";
                    u = " [V]";
                }

                // output channel name
                channelname += channel.ChannelInfo.Name;
            }
            else
            {
                y = "U [V]";
                u = " [V]";

                // we have no channel
                channelname += "unknown";
            }

            // separate name with tabs as we want to skip the time and data (yes, lazy :) )
            ctb += channelname + "\t\t\t\t\t\t\t" + Environment.NewLine;

            #region header
            // output headers, encode unit where available
            if (data.Points.Count > 0)
            {
                // The header row is written only when there is data. A curve without points leaves
                // its heading empty.
                ctb += t + "\t" + y + "\t";

                if (level1.Points.Count > 0)
                {
                    ctb += "Level 1" + u + "\t";
                }
                else
                {
                    ctb += "\t";
                }

                if (level2.Points.Count > 0)
                {
                    ctb += "Level 2" + u + "\t";
                }
                else
                {
                    ctb += "\t";
                }

                if (upCrossings.Points.Count > 0)
                {
                    ctb += "t up [s]" + "\t" + y + "\t";
                }
                else
                {
                    ctb += "\t\t";
                }

                if (downCrossings.Points.Count > 0)
                {
                    ctb += "t down [s]" + "\t" + y + "\t";
                }
                else
                {
                    ctb += "\t";
                }

                // Trim removes the empty cells of trailing empty columns. The channel name line
                // above keeps its tabs.
                ctb = ctb.Trim("\t".ToCharArray());

                ctb += Environment.NewLine;
            }

            #endregion

            // output data points, while the timer thread cannot replace them
            lock (data.Points.SyncRoot) lock (level1.Points.SyncRoot) lock (level2.Points.SyncRoot)
            lock (upCrossings.Points.SyncRoot) lock (downCrossings.Points.SyncRoot)
            for (int i = 0; i < data.Points.Count; i++)
            {

                // All five point lists are locked above, so the counts checked in this row cannot
                // change while it is written.
                ctb += data.Points[i].X.ToString() + "\t";
                ctb += data.Points[i].Y.ToString() + "\t";

                if (i < level1.Points.Count)
                {
                    ctb += level1.Points[i].Y.ToString() + "\t";
                }
                else
                {
                    ctb += "\t";
                }

                if (i < level2.Points.Count)
                {
                    ctb += level2.Points[i].Y.ToString() + "\t";
                }
                else
                {
                    ctb += "\t";
                }

                if (i < upCrossings.Points.Count)
                {
                    ctb += upCrossings.Points[i].X.ToString() + "\t";
                    ctb += upCrossings.Points[i].Y.ToString() + "\t";
                }
                else
                {
                    ctb += "\t\t";
                }

                if (i < downCrossings.Points.Count)
                {
                    ctb += downCrossings.Points[i].X.ToString() + "\t";
                    ctb += downCrossings.Points[i].Y.ToString() + "\t";
                }
                else
                {
                    ctb += "\t\t";
                }
                ctb = ctb.Trim("\t".ToCharArray());

                ctb += Environment.NewLine;
            }

            Clipboard.SetDataObject(ctb);
        }


        public void Reset()
        {
            foreach (Curve curve in Curves)
            {
                // Call this while stopped or just before Start, as StartSampling does. A running
                // timer refills the curves on its next tick.
                curve.Points.Clear();               // atomic, no lock required
            }

            Refresh();
        }

        /// <summary>
        /// Starts the plotter - it will start keeping track of the data.
        /// Call this when the measurement starts.
        /// </summary>
        public void Start()
        {
            stopped = false;
            dueTime = 0;
            // A due time of 0 runs the first Update at once, then once every interval ms.
            timer.Change(dueTime, interval);
        }

        public void Start(int interval)
        {
            // The field is set directly, so the timer is changed only once, in Start.
            this.interval = interval;
            Start();
        }

        /// <summary>
        /// Stops the plotter from reading more data.
        /// </summary>
        public void Stop()
        {
            stopped = true;
            dueTime = -1;
            // Update checks stopped only on entry, so a callback already past that check still
            // finishes its refresh.
            timer.Change(dueTime, interval);
        }

        /// <summary>
        /// Update the label as well as the display settings on the axis according to Sensor settings
        /// </summary>
        /// <param name="channelInfo">the channel info to get the settings from</param>
        protected void LabelYAxis(ChannelInfo channelInfo)
        {
            // channelInfo must not be null. Without a sensor quantity the axis label falls back to
            // "U [V]".
            if (channelInfo.Sensor != null && !string.IsNullOrEmpty(channelInfo.Sensor.Quantity))
            {
                AxisY.Title.Text = channelInfo.Sensor.Quantity;

                if (!string.IsNullOrEmpty(channelInfo.Sensor.Unit))
                {
                    AxisY.Title.Text += string.Format(" [{0}]", channelInfo.Sensor.Unit);
                }
            }
            else
            {
                AxisY.Title.Text = "U [V]";
            }
        }

        /// <summary>
        /// Tells the data source to update.
        /// </summary>
        /// <param name="state"></param>
        protected void Update(object state)
        {
            // Channel must be set before Start, because it is dereferenced below without a null
            // check.
            if (stopped)
                return;

            int i;

            // see if we have to handle level detection and display
            bool isLevelVisible = 
                (channel.LevelCrossingDetector != null)
                && this.channel.LevelCrossingDetector.IsActive
                && this.isLevelVisible;

            // The local isLevelVisible shadows the field: it combines the user's switch with the
            // detector's state. With zero hysteresis only one level line is drawn.
            bool isHysteresisVisible =
                isLevelVisible &&
                (this.channel.LevelCrossingDetector.Hysteresis != 0);

            // freed from the lock as fast as possible to limit impact of D2XX interface to the datarates
            double[] lastPoints;
            double timeInterval;
            double lastTime;

            // retrieve new data and make shure that no one wants to read meanwhile
            lock (channel.SyncRoot)
            {
                // Get the data

                // Here we expect for thread safe operations. As we serve the timer via Timer class,
                // there is no Update method overlapping. If implementing this via Form timers, care
                // for that.
                lastPoints = channel.GetLastPoints(historyLength);

                timeInterval = channel.TimeIncrement;
                // lastTime is the time of the first returned point. With Time 10.0 s, 128 points
                // and an increment of 0.01 s, it is 8.72 s.
                lastTime = channel.Time - lastPoints.Length * timeInterval;
            }
            

            // Set the curves using the SetItems function. It is more performance friendly to
            // call this once instead of before it calls PointPairList.Add() maybe a thousand
            // times.
            //
            // Note: Points should kept locked as short as possible to prevent GUI slugish behaviour
            //
            lock (data.Points.SyncRoot)
            {
                // The channel lock is already released, and each curve is locked only for its own
                // SetItems call.
                data.Points.SetItems(lastPoints, lastTime, timeInterval);
            }

                if (isLevelVisible)
                {
                    double[] uLevel = new double[lastPoints.Length];
                    double[] uLevel2 = isHysteresisVisible ? new double[lastPoints.Length] : null;

                    // level1 is drawn at Level - Hysteresis and level2 at Level + Hysteresis:
                    // Level 2.0 and Hysteresis 0.1 give lines at 1.9 and 2.1. Without hysteresis,
                    // level1 lies on Level.
                    double minBound = channel.LevelCrossingDetector.Level - channel.LevelCrossingDetector.Hysteresis;
                    double maxBound = channel.LevelCrossingDetector.Level + channel.LevelCrossingDetector.Hysteresis;

                    for (i = 0; i < uLevel.Length; i++)
                    {
                        uLevel[i] = minBound;

                        if (isHysteresisVisible)
                        {
                            uLevel2[i] = maxBound;
                        }
                    }

                    lock (level1.Points.SyncRoot)
                    {
                        level1.Points.SetItems(uLevel, lastTime, timeInterval);
                    }

                    double[] tUpCrossings;
                    double[] uUpCrossings;
                    double[] tDownCrossings;
                    double[] uDownCrossings;

                    // Crossings are read under the crossings list's own lock, separate from the
                    // channel lock taken above.
                    lock (channel.LevelCrossings.SyncRoot)
                    {
                        channel.LevelCrossings.GetCrossings(lastTime, out tUpCrossings, out uUpCrossings, out tDownCrossings, out uDownCrossings);
                    }

                    lock (upCrossings.Points.SyncRoot)
                    {
                        upCrossings.Points.SetItems(tUpCrossings, uUpCrossings);
                    }

                    lock (downCrossings.Points.SyncRoot)
                    {
                        downCrossings.Points.SetItems(tDownCrossings, uDownCrossings);
                    }

                    if (isHysteresisVisible)
                    {
                        lock (level2.Points.SyncRoot)
                        {
                            level2.Points.SetItems(uLevel2, lastTime, timeInterval);
                        }
                    }

                }

                // Hidden level curves keep their last points and are just not drawn. These flags
                // are set from the timer thread.
                level1.Visible = isLevelVisible;

                level2.Visible = isHysteresisVisible;

                upCrossings.Visible = isLevelVisible;

                downCrossings.Visible = isLevelVisible;

            RefreshGraph();

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // stopped is set before the timer is disposed, so a callback still queued returns
                // without touching the graph.
                stopped = true;
                timer.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Refresh must run on the UI thread. A timer call is marshalled there with Invoke, which
        /// blocks the timer thread until painting is done.
        /// </summary>
        protected void RefreshGraph()
        {
            // Refresh screen, and make sure it is drawn on screen
            if (!ready)
                return;

            if (InvokeRequired)
            {
                // a window being closed has no handle left to draw on
                if (IsHandleCreated)
                    Invoke(new MethodInvoker(RefreshGraph));
                return;
            }

            // ready stays false during Refresh, so a call arriving meanwhile drops its refresh
            // instead of queuing another one.
            this.ready = false;
            Refresh();
            this.ready = true;
        }

        #endregion

    }

    #endregion
}
