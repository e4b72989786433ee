using System.Xml.Serialization;

namespace Noise.DataAcquisition
{
    /// <summary>
    /// Represents information about a channel.
    /// </summary>
    public class ChannelInfo
    {
        /// <summary>
        /// Only this constructor takes a time offset; every public constructor passes 0.
        /// </summary>
        internal ChannelInfo(string name, double gain, double timeOffset, Sensor sensor)
        {
            this.name = name;
            this.gain = gain;
            this.timeOffset = timeOffset;
            this.sensor = sensor;
        }

        /// <summary>
        /// Initialises an instance by specifying channel name, gain and sensor.
        /// </summary>
        /// <param name="name">The name of the channel.</param>
        /// <param name="gain">The gain value of the channel.</param>
        /// <param name="sensor">The sensor which is connected to the channel.</param>
        public ChannelInfo(string name, double gain, Sensor sensor) : this(name, gain, 0, sensor) { }

        /// <summary>
        /// Creates an instance by specifying gain and name.
        /// </summary>
        /// <param name="name">The name of the channel.</param>
        /// <param name="gain">The gain of the channel.</param>
        public ChannelInfo(string name, double gain) : this(name, gain, 0, null) { }

        /// <summary>
        /// Creates an instance of the ChannelInfo class.
        /// </summary>
        /// <param name="name">The name of the channel.</param>
        public ChannelInfo(string name) : this(name, 1, 0, null) { }

        /// <summary>
        /// The name is stored as given, with no null or empty check.
        /// </summary>
        protected string name;
        /// <summary>
        /// Gets the name of the channel.
        /// </summary>
        public string Name { get { return this.name; } }

        /// <summary>
        /// Is 1 when only a name is given.
        /// </summary>
        protected double gain;
        /// <summary>
        /// Gets the gain value of the channel.
        /// </summary>
        public double Gain { get { return this.gain; } }

        /// <summary>
        /// Only this assembly can change the offset after construction.
        /// </summary>
        protected double timeOffset;
        /// <summary>
        /// Gets the time offset value of the channel.
        /// </summary>
        public double TimeOffset { get { return timeOffset; } internal set { timeOffset = value; } }

        /// <summary>
        /// Unlike name and gain, the sensor can be replaced after construction; null means no
        /// sensor is connected.
        /// </summary>
        protected Sensor sensor;
        /// <summary>
        /// Gets or sets the sensor connected to the channel.
        /// </summary>
        public Sensor Sensor { get { return this.sensor; } set { this.sensor = value; } }
    }
}
