/*
 * Reports when a signal, fed one sample at a time to Test, passes through a level with a dead band
 * of plus or minus hysteresis around it. Test compares each sample with the previous one, kept in
 * lastTime and lastValue. A jump straight across the band is a crossing at once. A sample that
 * lands inside the band arms upBegun or downBegun and stores itself as the anchor; a later sample
 * beyond the opposite edge confirms the crossing, and one back on the entry side cancels it.
 * GetCrossing interpolates linearly between the anchor and the current sample, and FromXml and
 * ToXml persist level, hysteresis and the active flag.
 */
using System;
using System.Xml;

namespace RennoVex.SignalAnalysis
{
	/// <summary>
	/// Detects levelcrossings at a given level with an optional hysteresis.
	/// </summary>
	public class LevelCrossingDetector : IXmlConvertible
	{
		//--------------------------------------------------------------------
        #region Fields

        /// <summary>
        /// Hysteresis value.
        /// </summary>
        protected double hysteresis;

        /// <summary>
        /// Crossing level value.
        /// </summary>
        protected double level;

        protected object syncRoot = new object();
		/// <summary>
		/// Anchor point for interpolation: either the sample before a direct jump across the band,
		/// or the in-band sample that armed a pending crossing.
		/// </summary>
		protected double oldValue = double.NaN;
		protected double oldTime;
		/// <summary>
		/// NaN until the first sample arrives, which Test only stores without reporting anything.
		/// </summary>
		protected double lastTime = double.NaN;
		protected double lastValue = double.NaN;
		/// <summary>
		/// At most one of these is set at a time, and both are cleared when a pending crossing is
		/// confirmed or cancelled.
		/// </summary>
		protected bool downBegun = false;
		protected bool upBegun = false;
		/// <summary>
		/// Volatile so that a change made on another thread is seen by the next Test call.
		/// </summary>
		protected volatile bool isActive = true;

		#endregion


		//--------------------------------------------------------------------
        #region Events

        public event EventHandler CyclesUpdated;

		#endregion


		//--------------------------------------------------------------------
        #region Construction

        /// <summary>
        /// Constructs a new instance with given level, and hysteresis.
        /// </summary>
        /// <param name="level">The level that signal crosses.</param>
        /// <param name="hysteresis">The value for hysteresis.</param>
        public LevelCrossingDetector(double level, double hysteresis)
		{
			this.level = level;
			this.hysteresis = hysteresis;
		}

		/// <summary>
		/// Constructs a new instance with given level. Hysteresis defaults to 0.
		/// </summary>
		/// <param name="level">The level that signal crosses.</param>
		public LevelCrossingDetector(double level) : this(level, 0.0) {}

		#endregion


		//--------------------------------------------------------------------
        #region Properties

        /// <summary>
        /// Gets or sets hysteresis value.
        /// </summary>
        public double Hysteresis
		{
			get { return hysteresis; }
			set { hysteresis = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this detector is working or not.
		/// </summary>
		public bool IsActive
		{
			get { return isActive; }
			set { isActive = value; }
		}

		/// <summary>
		/// Gets or sets crossing-level value.
		/// </summary>
		public double Level
		{
			get { return level; }
			set { level = value; }
		}

		#endregion


		//--------------------------------------------------------------------
        #region XML

        public void FromXml(XmlElement xmlElement)
		{
			// A wrong element name throws, with the expected and received names placed in the
			// exception's Data.
			if (xmlElement.Name != "LevelCrossingDetector")
			{
				ArgumentException e = new ArgumentException("Invalid element name.");
				e.Data.Add("Expected name", "LevelCrossingDetector");
				e.Data.Add("Received name", xmlElement.Name);
				throw e;
			}

			XmlNode node;
			double buffer;
			node = xmlElement.SelectSingleNode("child::Level");
			// Text that does not parse falls back to level 1.0, hysteresis 0.0 and active true.
			level = (RobustParser.TryParse(node.InnerXml, out buffer) ? buffer : 1.0);
			node = xmlElement.SelectSingleNode("child::Hysteresis");
			hysteresis = (RobustParser.TryParse(node.InnerXml, out buffer) ? buffer : 0.0);
			node = xmlElement.SelectSingleNode("child::IsActive");
			bool b;
			isActive = (bool.TryParse(node.InnerXml, out b) ? b : true);
		}

		public XmlElement ToXml(XmlDocument context)
		{
			XmlElement xle = context.CreateElement("LevelCrossingDetector");

			XmlElement xlLevel = context.CreateElement("Level");
			XmlElement xlHysteresis = context.CreateElement("Hysteresis");
			XmlElement xlIsActive = context.CreateElement("IsActive");
			xlLevel.InnerXml = level.ToString();
			xle.AppendChild(xlLevel);

			xlHysteresis.InnerXml = hysteresis.ToString();
			xle.AppendChild(xlHysteresis);

			xlIsActive.InnerXml = isActive.ToString();
			xle.AppendChild(xlIsActive);

			return xle;
		}

		#endregion
		//--------------------------------------------------------------------


		public bool Test(double time, double value, out LevelCrossing levelCrossing)
		{
			// While inactive the previous sample is not updated, so the first sample after
			// reactivation is compared with the one seen before deactivation.
			if (!isActive)
			{
				levelCrossing = null;
				return false;
			}

			if (double.IsNaN(lastTime) || double.IsNaN(lastValue))
			{
				lastTime = time;
				lastValue = value;
				levelCrossing = null;
				return false;
			}

			bool found = false;
			// With level 5 and hysteresis 1 the band is 4 to 6; with hysteresis 0 it shrinks to
			// the single value 5, which counts as inside.
			double lowerThreshold = level - hysteresis;
			double upperThreshold = level + hysteresis;
			levelCrossing = null;

			if (value > upperThreshold)
			{
				// Straight from below the band to above it, e.g. 3 then 7, so the previous sample
				// becomes the anchor.
				if (lastValue < lowerThreshold)
				{
					upBegun = false;
					downBegun = false;
					oldTime = lastTime;
					oldValue = lastValue;
					found = true;
					levelCrossing = GetCrossing(time, value, LevelCrossingDirection.Up);
				}
				else if (lastValue <= upperThreshold)
				{
					// The previous sample was in the band: confirm if the band was entered from
					// below, cancel if it was entered from above and left upward again, otherwise
					// do nothing.
					if (upBegun)
					{
						upBegun = false;
						downBegun = false;
						found = true;
						levelCrossing = GetCrossing(time, value, LevelCrossingDirection.Up);
					}
					else if (downBegun)
					{
						downBegun = false;
						found = false;
						levelCrossing = null;
					}
				}
			}
			else if (value <= upperThreshold && value >= lowerThreshold)
			{
				// Staying inside the band matches neither branch, so the armed flag and anchor
				// persist over any number of in-band samples.
				if (lastValue > upperThreshold)
				{
					upBegun = false;
					downBegun = true;
					oldTime = time;
					oldValue = value;
					found = false;
					levelCrossing = null;
				}
				else if (lastValue < lowerThreshold)
				{
					upBegun = true;
					downBegun = false;
					oldTime = time;
					oldValue = value;
					found = false;
					levelCrossing = null;
				}
			}
			else if (value < lowerThreshold)
			{
				// Mirror of the upward case, for downward crossings.
				if (lastValue > upperThreshold)
				{
					upBegun = false;
					downBegun = false;
					oldTime = lastTime;
					oldValue = lastValue;
					found = true;
					levelCrossing = GetCrossing(time, value, LevelCrossingDirection.Down);
				}
				else if (lastValue >= lowerThreshold)
				{
					if (downBegun)
					{
						upBegun = false;
						downBegun = false;
						found = true;
						levelCrossing = GetCrossing(time, value, LevelCrossingDirection.Down);
					}
					else if (upBegun)
					{
						upBegun = false;
						found = false;
						levelCrossing = null;
					}
				}
			}

			// Stored on every active call, whether or not a crossing was found.
			lastTime = time;
			lastValue = value;
			return found;
		}

		protected LevelCrossing GetCrossing(double time, double value, LevelCrossingDirection direction)
		{
			// Example: anchor (0, 4.5), current (1, 6.5), level 5 gives slope 2, crossing time
			// 0.25 and value 4.5 + 0.25 × 2 = 5. Equal times give a zero divisor and infinite or
			// NaN results.
			double slope = (value - oldValue) / (time - oldTime);
			double timeOfCrossing = oldTime + (level - oldValue) / slope;
			double valueOfCrossing = oldValue + (timeOfCrossing - oldTime) * slope;

			return new LevelCrossing(timeOfCrossing, valueOfCrossing, direction);
		}

		/// <summary>
		/// Raises CyclesUpdated with this detector as sender when a handler is attached.
		/// </summary>
		protected virtual void OnCyclesUpdated(EventArgs e)
		{
			if (CyclesUpdated != null)
				CyclesUpdated(this, e);
		}
	}
}
