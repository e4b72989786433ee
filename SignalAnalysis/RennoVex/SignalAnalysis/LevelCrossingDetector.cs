using System;
using System.Globalization;
using System.Xml;
using RennoVex.Core;

/// <summary>
/// Describes the <see cref="RennoVex.SignalAnalysis.LevelCrossing"/> direction.
/// </summary>
public enum LevelCrossingDirection
{
    /// <summary>
    /// A level crossing in the 'down' direction.
    /// </summary>
    Down,
    /// <summary>
    /// A level crossing in the 'up' direction.
    /// </summary>
    Up,
}

namespace RennoVex.SignalAnalysis
{
    /// <summary>
    /// Implements a <see cref="LevelCrossing"/> detector.
    /// </summary>
    public class LevelCrossingDetector : IXmlConvertible
    {
        /// <summary>
        /// Provides a reference for thread safe programming.
        /// </summary>
        protected object syncRoot = new object();

        /// <summary>
        /// A <see cref="System.Double"/> describing the hysteresis of the <see cref="LevelCrossingDetector"/>.
        /// </summary>
        protected double hysteresis;
        /// <summary>
        /// A <see cref="System.Double"/> describing the level of the <see cref="LevelCrossingDetector"/>.
        /// </summary>
        protected double level;

        /// <summary>
        /// A <see cref="System.Boolean"/> indicating whether the <see cref="LevelCrossingDetector"/> is active.
        /// </summary>
        protected volatile bool isActive = true;

        /// <summary>
        /// A <see cref="System.Double"/> describing the older value tested.
        /// </summary>
        protected double oldValue = Double.NaN;

        /// <summary>
        /// A <see cref="System.Double"/> describing the older time tested.
        /// </summary>
        protected double oldTime;

        /// <summary>
        /// A <see cref="System.Double"/> describing the last value tested.
        /// </summary>
        protected double lastValue = Double.NaN;

        /// <summary>
        /// A <see cref="System.Double"/> describing the last time tested.
        /// </summary>
        protected double lastTime = Double.NaN;

        /// <summary>
        /// A <see cref="System.Boolean"/> indicating whether the <see cref="LevelCrossingDetector"/> is currently
        /// following a down cycle.
        /// </summary>
        protected bool downBegun;

        /// <summary>
        /// A <see cref="System.Boolean"/> indicating whether the <see cref="LevelCrossingDetector"/> is currently
        /// following a up cycle.
        /// </summary>
        protected bool upBegun;

        /// <summary>
        /// The event is raised when the internal <see cref="LevelCrossingCycleCollection"/> is changed.
        /// </summary>
        public event EventHandler CyclesUpdated;

        /// <summary>
        /// Initialises a new instance of the <see cref="LevelCrossingDetector"/> class.
        /// </summary>
        /// <param name="level">The level of the detector.</param>
        /// <param name="hysteresis">The hysteresis of the detector.</param>
        public LevelCrossingDetector(double level, double hysteresis)
        {
            // Crossings are judged against the band from level - hysteresis to level + hysteresis.
            this.level = level;
            this.hysteresis = hysteresis;
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="LevelCrossingDetector"/> class.
        /// </summary>
        /// <param name="level">The level of the detector.</param>
        public LevelCrossingDetector(double level) : this(level, 0) { }

        /// <summary>
        /// Gets or sets a <see cref="System.Double"/> value specifying the hysteresis of the <see cref="LevelCrossingDetector"/>.
        /// </summary>
        public double Hysteresis
        {
            get
            {
                return this.hysteresis;
            }
            set
            {
                this.hysteresis = value;
            }
        }

        /// <summary>
        /// Gets or sets a <see cref="System.Boolean"/> value indicating whether the <see cref="LevelCrossingDetector"/>
        /// is active, and therefore collecting data.
        /// </summary>
        /// 
        public bool IsActive
        {
            get
            {
                return this.isActive;
            }
            set
            {
                this.isActive = value;
            }
        }

        /// <summary>
        /// Gets or sets a <see cref="System.Double"/> value specifying the level of the <see cref="LevelCrossingDetector"/>.
        /// </summary>
        /// 
        public double Level
        {
            get
            {
                return this.level;
            }
            set
            {
                this.level = value;
            }
        }

        /// <summary>
        /// Initialises values from an <see cref="XmlElement"/> instance.
        /// </summary>
        /// <param name="xmlElement">A <see cref= "XmlElement "/> instance containing the state of an object of type
        /// <see cref="IXmlConvertible"/>.</param>
        /// <exception cref="System.ArgumentException"><paramref name="xmlElement"/> element is invalid.</exception>
        public void FromXml(XmlElement xmlElement)
        {
            // Only an element named exactly LevelCrossingDetector is accepted.
            if ( xmlElement.Name != "LevelCrossingDetector" )
            {
                ArgumentException ex = new ArgumentException("Invalid element name.");
                ex.Data.Add("Expected name", "LevelCrossingDetector");
                ex.Data.Add("Received name", xmlElement.Name);
                throw ex;
            }

            // The Level, Hysteresis and IsActive children must all exist; SelectSingleNode returns
            // null for a missing one and reading InnerXml then throws.
            XmlNode node = xmlElement.SelectSingleNode("child::Level");
            double doubleParseResult;
            // Invariant culture matches ToXml. Unparsable text falls back to 1.0 rather than
            // failing.
            this.level = Double.TryParse(node.InnerXml, NumberStyles.Float, CultureInfo.InvariantCulture, out doubleParseResult) ? doubleParseResult : 1.0;

            node = xmlElement.SelectSingleNode("child::Hysteresis");
            this.hysteresis = Double.TryParse(node.InnerXml, NumberStyles.Float, CultureInfo.InvariantCulture, out doubleParseResult) ? doubleParseResult : 0.0;

            node = xmlElement.SelectSingleNode("child::IsActive");
            bool boolParseResult;
            // Boolean.TryParse accepts "True"/"False" in any case, matching bool.ToString in
            // ToXml; anything else means active.
            this.isActive = Boolean.TryParse(node.InnerXml, out boolParseResult) ? boolParseResult : true;
        }

        /// <summary>
        /// Gets a <see cref="XmlElement"/> instance representing the state of an object of type <see cref="IXmlConvertible"/>.
        /// </summary>
        /// <param name="context">A <see cref="XmlDocument"/> object representing the context in which the result will
        /// be added.</param>
        /// <returns>A <see cref="XmlElement"/> instance representing the state of an object of type <see cref="IXmlConvertible"/>.</returns>
        public XmlElement ToXml(XmlDocument context)
        {
            XmlElement element = context.CreateElement("LevelCrossingDetector");
            XmlElement level = context.CreateElement("Level");
            XmlElement hysteresis = context.CreateElement("Hysteresis");
            XmlElement isActive = context.CreateElement("IsActive");

            // "R" round-trips the double exactly, and invariant culture fixes '.' as the separator
            // so FromXml reads it back in any locale.
            level.InnerXml = this.level.ToString("R", CultureInfo.InvariantCulture);
            element.AppendChild(level);
            hysteresis.InnerXml = this.hysteresis.ToString("R", CultureInfo.InvariantCulture);
            element.AppendChild(hysteresis);
            isActive.InnerXml = this.isActive.ToString();
            element.AppendChild(isActive);

            return element;
        }

        /// <summary>
        /// Tests whether the <see cref="LevelCrossingDetector"/> registers a <see cref="LevelCrossingDirection"/>.
        /// </summary>
        /// <param name="time">A <see cref="System.Double"/> describing the time index in which the <see cref="LevelCrossingDetector"/>
        /// is tested.</param>
        /// <param name="value">A <see cref="System.Double"/> describing the value in which the <see cref="LevelCrossingDetector"/> is tested.</param>
        /// <param name="levelCrossing">An instance of the <see cref="LevelCrossing"/> class describing the
        /// <see cref="LevelCrossingDirection"/> if it occurs.</param>
        /// <returns>A <see cref="System.Boolean"/> indicating whether the <see cref="LevelCrossingDetector"/>
        /// registered a <see cref="LevelCrossingDirection"/>.</returns>
        /// <remarks>When an UNINITIALISED <see cref="LevelCrossingDetector"/> is called the first time, it will
        /// be initialised and no action will be made, returning false always.</remarks>
        public bool Test(double time, double value, out LevelCrossing levelCrossing)
        {
            // While inactive, samples do not touch lastValue. After reactivation the next sample
            // is compared with the last one seen before deactivation.
            if ( !this.isActive )
            {
                levelCrossing = null;
                return false;
            }

            // The first sample, or the first after NaN state, only primes lastTime and lastValue
            // and can never report a crossing.
            if ( Double.IsNaN(this.lastTime) || Double.IsNaN(this.lastValue) )
            {
                this.lastTime = time;
                this.lastValue = value;
                levelCrossing = null;
                return false;
            }

            bool result = false;
            // Example: level 1.0 and hysteresis 0.2 give a band of 0.8 to 1.2. With zero
            // hysteresis the band shrinks to the level itself.
            double lowerThreshold = this.level - this.hysteresis;
            double upperThreshold = this.level + this.hysteresis;
            levelCrossing = null;

            if ( value > upperThreshold )
            {
                // The band was jumped in one step, so the previous sample is the interpolation
                // anchor.
                if ( this.lastValue < lowerThreshold ) // Below Downlimit
                {
                    this.upBegun = false;
                    this.downBegun = false;
                    this.oldTime = this.lastTime;
                    this.oldValue = this.lastValue;
                    result = true;
                    levelCrossing = this.GetCrossing(time, value, LevelCrossingDirection.Up);
                }
                else if ( this.lastValue <= upperThreshold ) // Between Downlimit and Uplimit
                {
                    // upBegun means the band was entered from below. The anchor is the first
                    // in-band sample, kept by the branch that set the flag.
                    if ( this.upBegun )
                    {
                        this.upBegun = false;
                        this.downBegun = false;

                        result = true;
                        levelCrossing = this.GetCrossing(time, value, LevelCrossingDirection.Up);
                    }
                    else if ( this.downBegun )
                    {
                        this.downBegun = false;
                        result = false;
                        levelCrossing = null;
                    }
                }
            }
            else if ( value <= upperThreshold && value >= lowerThreshold ) // Between Downlimit and Uplimit
            {
                // Only entering the band sets a flag and anchor; samples that stay inside it leave
                // both unchanged.
                if ( this.lastValue > upperThreshold ) // Above Uplimit
                {
                    this.upBegun = false;
                    this.downBegun = true;
                    this.oldValue = value;
                    this.oldTime = time;
                    result = false;
                    levelCrossing = null;
                }
                else if ( this.lastValue < lowerThreshold ) // Below Downlimit
                {
                    this.upBegun = true;
                    this.downBegun = false;
                    this.oldValue = value;
                    this.oldTime = time;
                    result = false;
                    levelCrossing = null;
                }
            }
            else if ( value < lowerThreshold ) // Below Downlimit
            {
                // This mirrors the up case: a direct jump anchors on the previous sample, and an
                // exit after a band entry anchors on the first in-band sample.
                if ( this.lastValue > upperThreshold ) // Above Uplimit
                {
                    this.upBegun = false;
                    this.downBegun = false;
                    this.oldTime = this.lastTime;
                    this.oldValue = this.lastValue;
                    result = true;
                    levelCrossing = this.GetCrossing(time, value, LevelCrossingDirection.Down);
                }
                else if ( this.lastValue >= lowerThreshold ) // Between Downlimit and Uplimit
                {
                    if ( this.downBegun )
                    {
                        this.upBegun = false;
                        this.downBegun = false;

                        result = true;
                        levelCrossing = this.GetCrossing(time, value, LevelCrossingDirection.Down);
                    }
                    else if ( this.upBegun )
                    {
                        this.upBegun = false;
                        result = false;
                        levelCrossing = null;
                    }
                }
            }

            // Every sample that reaches the band logic becomes the reference for the next call,
            // whether or not a crossing was reported.
            this.lastTime = time;
            this.lastValue = value;
            return result;
        }

        /// <summary>
        /// Gets the <see cref="LevelCrossing"/> instance.
        /// </summary>
        /// <param name="time">The x-coordinate of the <see cref="LevelCrossing"/> point.</param>
        /// <param name="value">The y-coordinate of the <see cref="LevelCrossing"/> point.</param>
        /// <param name="direction">A <see cref="LevelCrossingDirection"/> indicating the direction of the
        /// <see cref="LevelCrossing"/>.</param>
        /// <returns>A <see cref="LevelCrossing"/> instance.</returns>
        protected LevelCrossing GetCrossing(double time, double value, LevelCrossingDirection direction)
        {
            // The crossing is taken on the straight line from the anchor (oldTime, oldValue) to
            // the current sample.
            double slope = ( value - this.oldValue ) / ( time - this.oldTime );
            // Example: anchor (0, 0.5), sample (2, 1.5), level 1.0 gives slope 0.5 and a crossing
            // time of 0 + 0.5 / 0.5 = 1.
            double timeOfCrossing = this.oldTime + ( this.level - this.oldValue ) / slope;
            // This reproduces the level up to rounding; in the example, 0.5 + 1 * 0.5 = 1.0.
            double valueOfCrossing = this.oldValue + ( timeOfCrossing - this.oldTime ) * slope;

            return new LevelCrossing(timeOfCrossing, valueOfCrossing, direction);
        }
        /// <summary>
        /// Method invoked when the <see cref="LevelCrossingDetector.CyclesUpdated"/> event is raised.
        /// </summary>
        /// <param name="e">An <see cref="System.EventArgs"/> object containing event data.</param>
        protected virtual void OnCyclesUpdated(EventArgs e)
        {
            if ( this.CyclesUpdated != null )
            {
                this.CyclesUpdated(this, e);
            }
        }
    }
}
