/*
 * Holds one graph axis's range, title, and grid and autoscale flags; when Autoscaled is true the
 * graph overwrites Minimum and Maximum with the curves' bounds on each paint, otherwise it reads
 * them as a fixed range.
 */
namespace Noise.Controls
{
	public class Axis
	{
		protected double minimum;
		protected double maximum;
		protected AxisType type;
		protected AxisTitle title = new AxisTitle();
		protected bool gridVisible = true;
		protected bool autoscaled = true;

		public Axis(double minimum, double maximum, AxisType type)
		{
			this.minimum = minimum;
			this.maximum = maximum;
			this.type = type;
		}

		/// <summary>
		/// Starts with a zero range; the graph widens equal limits before it lays out ticks.
		/// </summary>
		public Axis(AxisType type) : this(0.0, 0.0, type)
		{}

		public bool Autoscaled
		{
			get { return autoscaled; }
			set { autoscaled = value; }
		}

		public bool GridVisible
		{
			get { return gridVisible; }
			set { gridVisible = value; }
		}

		public double Minimum
		{
			get { return minimum; }
			set { minimum = value; }
		}

		public double Maximum
		{
			get { return maximum; }
			set { maximum = value; }
		}

		public AxisTitle Title
		{
			get { return title; }
		}
	}
}
