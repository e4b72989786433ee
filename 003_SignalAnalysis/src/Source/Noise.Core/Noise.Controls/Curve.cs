using System.Drawing;

namespace Noise.Controls
{
	public class Curve
	{
		protected DataPointList points;
		protected string label;
		protected Pen line = new Pen(Color.DarkSeaGreen, 2.0f);
		protected Symbol symbol;
		protected bool visible = true;

		public Curve(int capacity)
		{
			points = new DataPointList(capacity);
		}

		public Curve() : this(DataPointList.DefaultCapacity)
		{}

		public bool HasLine
		{
			get { return (line != null) && (line.Width > 0.0f); }
		}

		public Pen Line
		{
			get { return line; }
		}

		public DataPointList Points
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
