/*
 * Holds an axis title's text, font, brush and a format centred both ways. Both Draw overloads do
 * nothing when the text is null or empty, and the graph calls Measure to reserve room for the
 * title.
 */
using System.Drawing;

namespace Noise.Controls
{
	public class AxisTitle
	{
		protected string text;
		protected Font font = new Font("Trebuchet MS", 14);
		protected Brush brush = new SolidBrush(Color.Black);
		protected StringFormat format;

		public AxisTitle(string text)
		{
			this.text = text;
			this.format = new StringFormat();
			this.format.Alignment = StringAlignment.Center;
			this.format.LineAlignment = StringAlignment.Center;
		}

		public AxisTitle() : this(null)
		{}

		public string Text
		{
			get { return text; }
			set { text = value; }
		}

		public Font Font
		{
			get { return font; }
			set { font = value; }
		}

		public Brush Brush
		{
			get { return brush; }
			set { brush = value; }
		}

		public bool IsEmpty
		{
			get { return string.IsNullOrEmpty(text); }
		}

		/// <summary>
		/// With the centred format the text is centred on the point (x, y) rather than starting at
		/// it, which the graph relies on when it draws the rotated Y title.
		/// </summary>
		internal void Draw(Graphics graphics, float x, float y)
		{
			if (string.IsNullOrEmpty(text))
				return;
			
			graphics.DrawString(text, font, brush, x, y, format);
		}

		internal void Draw(Graphics graphics, RectangleF layoutRectangle)
		{
			if (string.IsNullOrEmpty(text))
				return;
			
			graphics.DrawString(text, font, brush, layoutRectangle, format);
		}

		internal SizeF Measure(Graphics graphics)
		{
			return graphics.MeasureString(text, font);
		}
	}
}
