using System.Drawing;
using RennoVex.Drawing;

namespace RennoVex.Controls
{
	public class Curve
	{
		protected SlimDataPointList points;
		protected string label;
		/// <summary>
		/// A line defaults to width 2. Setting it to null or to a width of 0 or less turns HasLine
		/// off.
		/// </summary>
		protected Pen line = new Pen(Color.DarkSeaGreen, 2.0f);
		protected Symbol symbol;
		protected bool visible = true;
		protected bool includeInAutoscaling = true;
		protected ErrorBar errorBar;

		/// <summary>
		/// The capacity is handed to the SlimDataPointList.
		/// </summary>
		public Curve(int capacity)
		{
			points = new SlimDataPointList(capacity);
		}

		public Curve() : this(SlimDataPointList.DefaultCapacity)
		{}

		public bool HasLine
		{
			get { return (line != null) && (line.Width > 0.0f); }
		}

		public Pen Line
		{
			get { return line; }
			set { line = value; }
		}

		/// <summary>
		/// Gets or sets whether the curve's points count when the graph scales itself.
		/// </summary>
		public bool IncludeInAutoscaling
		{
			get { return includeInAutoscaling; }
			set { includeInAutoscaling = value; }
		}

		/// <summary>
		/// Gets or sets the error bar drawn at each point; null draws none.
		/// </summary>
		public ErrorBar ErrorBar
		{
			get { return errorBar; }
			set { errorBar = value; }
		}

		/// <summary>
		/// The list has no setter, so callers change the points in place.
		/// </summary>
		public SlimDataPointList Points
		{
			get { return points; }
		}

		public string Label
		{
			get { return label; }
			set { label = value; }
		}

		public bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}

		public Symbol Symbol
		{
			get { return symbol; }
			set { symbol = value; }
		}
	}
}
