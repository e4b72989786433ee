using System;
using System.Xml;
using RennoVex;

namespace Noise.DataAcquisition
{
    /// <summary>
    /// A <c>LevelCrossingDetector</c> is an object which processes a stream
    /// of captured data based on time and another variable. Based purely
    /// on the captured data (and not another variable,) it will 
    /// return either <c>Down</c> or <c>Up</c> <c>LevelCrossing</c>s once
    /// transitioned from undetermined state. The functionality of the 
    /// level crossings can be augmented through the use of level, hysteresis, and active
    /// values.
    /// </summary>
    public class LevelCrossingDetector : IXmlConvertible
    {
        #region Protected Instance Fields
        /// <summary>
        /// The band is level ± hysteresis. For example, a level of 1.0 with hysteresis 0.1 gives a
        /// band from 0.9 to 1.1.
        /// </summary>
        protected double hysteresis;
        protected double level;
        /// <summary>
        /// Used to store the time value of the first point to provoke
        /// abandonment of the previous test.
        /// </summary>
        protected double oldTime;
        /// <summary>
        /// This stays NaN until a crossing first begins. Test only checks lastTime and lastValue.
        /// </summary>
        protected double oldValue = double.NaN;
        protected double lastTime = double.NaN;
        protected double lastValue = double.NaN;
        protected object syncRoot = new object();
        protected bool downBegun;
        protected bool upBegun;
        #endregion
        
        #region Constructors
        public LevelCrossingDetector(double level, double hysteresis)
        {
            this.level = level;
            this.hysteresis = hysteresis;
        }
        public LevelCrossingDetector(double level)
            : this(level, 0.0d) { }
        #endregion
        #region Definitions
        #region Protected Instance Fields
        /// <summary>
        /// When false, Test returns without recording the point, so after reactivation the first
        /// comparison is made against the last point seen while active.
        /// </summary>
        protected volatile bool isActive = true;
        #endregion
        #region Events
        /// <summary>
        /// The class never raises this event itself; it is raised only through OnCyclesUpdated.
        /// </summary>
        public event EventHandler CyclesUpdated;
	    #endregion
        #region Properties
        public double Hysteresis
        {
            get
            {
                return hysteresis;
            }
            set
            {
                this.hysteresis = value;
            }
        }
        public bool IsActive
        {
            get
            {
                return isActive;
            }
            set
            {
                isActive = value;
            }
        }
        public double Level
        {
            get
            {
                return level;
            }
            set
            {
                level = value;
            }
        }
        #endregion
        #endregion
        #region Methods

        public void FromXml(XmlElement xmlElement)
        {            
            if(xmlElement.Name != "LevelCrossingDetector")
            {
                ArgumentException argumentException =
                    new ArgumentException("Invalid element name.");
                argumentException.Data.Add("Expected name", "LevelCrossingDetector");
                argumentException.Data.Add("Received name", xmlElement.Name);
                throw argumentException;
            }
            // A missing child element makes the node null and throws on InnerXml. Unparsable text
            // falls back to level 1.0, hysteresis 0.0 and active true.
            XmlNode node = xmlElement.SelectSingleNode("child::Level");
            double number;
            this.level = RobustParser.TryParse(node.InnerXml, out number) ? number : 1.0d;
            node = xmlElement.SelectSingleNode("child::Hysteresis");
            this.hysteresis = RobustParser.TryParse(node.InnerXml, out number) ? number : 0.0d;
            node = xmlElement.SelectSingleNode("child::IsActive");
            Boolean active;
            this.isActive = Boolean.TryParse(node.InnerXml, out active) ? active : true;
        }
        public XmlElement ToXml(XmlDocument context)
        {
            XmlElement xmlElement = context.CreateElement("LevelCrossingDetector");
            XmlElement nestedElement;
            nestedElement = context.CreateElement("Level");
            // Numbers are written with ToString's current-culture formatting.
            nestedElement.InnerXml = level.ToString();
            xmlElement.AppendChild(nestedElement);
            nestedElement = context.CreateElement("Hysteresis");
            nestedElement.InnerXml = hysteresis.ToString();
            xmlElement.AppendChild(nestedElement);
            nestedElement = context.CreateElement("IsActive");
            nestedElement.InnerXml = isActive.ToString();
            xmlElement.AppendChild(nestedElement);
            return xmlElement;
        }

        /// <summary>
        /// Perform a level crossing test on new data.
        /// </summary>
        /// <param name="time">time of the new data point</param>
        /// <param name="value">value of the new data point</param>
        /// <param name="levelCrossing">an output <c>LevelCrossing</c>, in the event that
        /// a crossing was detected at this point.</param>
        /// <returns><c>bool</c> value confirming whether or not a 
        /// level crossing was detected at this point.</returns>
        public bool Test(double time, double value, out LevelCrossing levelCrossing)
        {
            if (!this.isActive)
            {
                levelCrossing = null;
                return false;
            }
            // The first point only primes the previous sample; a crossing needs two points.
            if (double.IsNaN(lastTime) || double.IsNaN(lastValue))
            {
                lastTime = time;
                lastValue = value;
                levelCrossing = null;
                return false;
            }
            bool isCrossing = false;
            double down = level - hysteresis;
            double up = level + hysteresis;
            levelCrossing = null;
            if (value > up)  // over level+h
            {
                // The signal jumped across the whole band in one step, so the crossing is
                // interpolated between the previous and current points.
                if (lastValue < down) // previous was < level-h
                {
                    upBegun = downBegun = false;
                    oldTime = lastTime;
                    oldValue = lastValue;
                    isCrossing = true;
                    levelCrossing = GetCrossing(time, value, LevelCrossingDirection.Up);
                }
                else if (lastValue <= up) // previous was < level+h
                {
                    if (upBegun) // it was a pre-undershoot crossing
                    {
                        upBegun = downBegun = false;
                        isCrossing = true;
                        levelCrossing = GetCrossing(time, value, LevelCrossingDirection.Up);
                    }
                    else if (downBegun) // we dropped below level+h, then rose above it again
                    {
                        downBegun = false;
                        isCrossing = false;
                        levelCrossing = null;
                    }
                }
            }
            else if (value <= up && value >= down) // from level-h to level+h
            {
                // Only the first in-band point after leaving the band is stored, so oldTime and
                // oldValue keep the band entry point while the signal stays inside.
                if (lastValue > up) // overshoot
                {
                    upBegun = false;
                    downBegun = true;
                    oldTime = time;
                    oldValue = value;
                    isCrossing = false;
                    levelCrossing = null;
                }
                else if (lastValue < down) // undershoot
                {
                    upBegun = true;
                    downBegun = false;
                    oldTime = time;
                    oldValue = value;
                    isCrossing = false;
                    levelCrossing = null;
                }
            }
            else if (value < down) // under level-h
            {
                // The signal dropped across the whole band in one step; interpolate from the
                // previous point.
                if (lastValue > up)
                {
                    upBegun = downBegun = false;
                    oldTime = lastTime;
                    oldValue = lastValue;
                    isCrossing = true;
                    levelCrossing = GetCrossing(time, value, LevelCrossingDirection.Down);
                }
                else if (lastValue >= down) // previous was > level-h
                {
                    // The band was entered from above, so leaving it below completes a down
                    // crossing measured from the entry point.
                    if (downBegun) // a down crossing had begun
                    {
                        upBegun = downBegun = false;
                        isCrossing = true;
                        levelCrossing = GetCrossing(time, value, LevelCrossingDirection.Down);
                    }
                    else if (upBegun) // an up crossing had begun but fell back
                    {
                        upBegun = false;
                        isCrossing = false;
                        levelCrossing = null;
                    }
                }
            }
            // When active, the previous sample is always advanced, including when no crossing is
            // reported.
            lastTime = time;
            lastValue = value;
            return isCrossing;
        }
        #endregion
        #region Methods
        /// <summary>
        /// Based on the current point under consideration, the direction of the 
        /// level crossing, and the stored earlier point, calculate the precise point at which the level
        /// crossing occurred.
        /// </summary>
        /// <param name="time">Time of the current point being analysed.</param>
        /// <param name="value">Value of the current point being analysed.</param>
        /// <param name="direction">The <c>Up</c> or <c>Down</c> direction of the crossing.</param>
        /// <returns><c>LevelCrossing</c> containing x- and y-values of
        /// the level crossing's precise location.</returns>
        protected LevelCrossing GetCrossing(double time, double value, LevelCrossingDirection direction)
        {
            // For example, old (0, 0.5) and new (1, 1.5) with level 1.0 give a slope of 1.0,
            // timeIntercept 0.5 and valueIntercept 1.0. If time equals oldTime, the slope is
            // infinite and the result is not a finite point.
            double lineSlope = (value - oldValue) / (time - oldTime);
            double timeIntercept = oldTime + (level - oldValue) / lineSlope;
            // This equals the level up to rounding, recomputed from the fitted line.
            double valueIntercept = oldValue + (timeIntercept - oldTime) * lineSlope;
            return new LevelCrossing(timeIntercept, valueIntercept, direction);
        }
        protected virtual void OnCyclesUpdated(EventArgs e)
        {
            if (CyclesUpdated != null)
            {
                CyclesUpdated(this, e);
            }
        }
        #endregion
    }
}
