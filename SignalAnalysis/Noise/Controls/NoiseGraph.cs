/*
 * Plots a list of curves inside a framed pair of axes with ticks and labels. Each paint runs in
 * order: UpdateAxisBounds chooses the data range, taken from the curves or from fixed axis
 * settings, and OnPaint takes the client area minus Padding as the drawing area. DrawFrame then
 * widens the range to whole ticks, lays out the frame and labels, and sets the mapping fields x0,
 * y0, dx and dy. Only after that are curve points mapped with those fields and drawn, clipped to
 * the frame; painting stops early when no usable range exists.
 */
using System;

using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Threading;

using System.Drawing.Drawing2D;


namespace Noise.Controls
{
	public class NoiseGraph : Control
	{
		protected Rectangle drawRectangle;
		protected Rectangle axisFrameRectangle;
		protected Rectangle curveRectangle;
		protected Font scaleFont = new Font("Trebuchet MS", 12);
		protected Pen axisPen = new Pen(Color.Black, 1.0f);
		protected Pen tickPen = new Pen(Color.Black, 1.0f);
		protected Pen gridPen = new Pen(Color.Gray, 1.0f);
		protected Pen debugPen = new Pen(Color.Red, 2.0f);
		protected Brush scaleBrush = new SolidBrush(Color.Black);

		protected Axis axisX = new Axis(AxisType.X);
		protected Axis axisY = new Axis(AxisType.Y);

		/// <summary>
		/// xMin to yMax hold the range being drawn, which DrawFrame may widen to tick marks; x0 and
		/// y0 are the pixel position of (xMin, yMin), and dx and dy are pixels per data unit.
		/// </summary>
		protected double xMax, xMin, yMin, yMax, x0, y0, dx, dy;
		protected int scalePadding = 5, numberOfPoints;
		/// <summary>
		/// With enforceTickBounds true the range grows out to the outer ticks; with false the outer
		/// ticks are pulled in by one step instead.
		/// </summary>
		protected bool enforceTickBounds = true, boundsUndefined = true;
		protected CurveList curves = new CurveList();

		protected SmoothingMode lineSmoothingMode, symbolSmoothingMode;
		protected System.Drawing.Text.TextRenderingHint textRenderingHint;
		protected GraphicsState state;

		public NoiseGraph()
		{
			this.Padding = new Padding(20);
			this.DoubleBuffered = true;
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);

			axisX.Title.Text = "X axis";
			axisY.Title.Text = "Y axis";

			gridPen.DashStyle = DashStyle.Dot;
			gridPen.DashCap = DashCap.Round;
		}

		public Axis AxisX
		{
			get { return axisX; }
		}

		public Axis AxisY
		{
			get { return axisY; }
		}

		public CurveList Curves
		{
			get { return this.curves; }
		}

		public Font ScaleFont
		{
			get { return scaleFont; }
			set { scaleFont = value; }
		}

		public Pen AxisPen
		{
			get { return axisPen; }
			set { axisPen = value; }
		}

		public Pen TickPen
		{
			get { return tickPen; }
			set { tickPen = value; }
		}

		public Pen GridPen
		{
			get { return gridPen; }
			set { gridPen = value; }
		}

		public Brush ScaleBrush
		{
			get { return scaleBrush; }
			set { scaleBrush = value; }
		}

		public SmoothingMode LineSmoothingMode
		{
			get { return lineSmoothingMode; }
			set { lineSmoothingMode = value; }
		}

		public SmoothingMode SymbolSmoothingMode
		{
			get { return symbolSmoothingMode; }
			set { symbolSmoothingMode = value; }
		}

		public System.Drawing.Text.TextRenderingHint TextRenderingHint
		{
			get { return textRenderingHint; }
			set { textRenderingHint = value; }
		}


		public void SaveImage(string path, ImageFormat format)
		{
			Bitmap bitmap = new Bitmap(ClientRectangle.Width, ClientRectangle.Height, PixelFormat.Format32bppArgb);
			this.DrawToBitmap(bitmap, this.ClientRectangle);
			bitmap.Save(path, format);
		}

		protected void UpdateAxisBounds()
		{
			if (curves.Count < 1)
			{
				boundsUndefined = true;
				return;
			}

			if (curves.TrueForAll(curve => curve.Points.Count < 1))
			{
				boundsUndefined = true;
				return;
			}

			boundsUndefined = false;

			// Bounds of all the curves that take part in autoscaling (NaN when none does):
			double curveMinX, curveMaxX, curveMinY, curveMaxY;
			curves.UpdateBounds(out curveMinX, out curveMaxX, out curveMinY, out curveMaxY);

			// An autoscaled axis gets the bounds copied back into it, so reading its Minimum and
			// Maximum gives the last range taken from the data.
			if (axisX.Autoscaled)
			{
				xMin = curveMinX;
				xMax = curveMaxX;
				axisX.Minimum = xMin;
				axisX.Maximum = xMax;
			}
			else
			{
				xMin = axisX.Minimum;
				xMax = axisX.Maximum;
			}

			if (axisY.Autoscaled)
			{
				yMin = curveMinY;
				yMax = curveMaxY;
				axisY.Minimum = yMin;
				axisY.Maximum = yMax;
			}
			else
			{
				yMin = axisY.Minimum;
				yMax = axisY.Maximum;
			}

			// NaN from CurveList, which comes back when no curve takes part in autoscaling, or NaN
			// fixed limits leave the bounds undefined, and OnPaint then draws nothing.
			boundsUndefined = double.IsNaN(xMin) || double.IsNaN(xMax) || double.IsNaN(yMin) || double.IsNaN(yMax);
		}

		protected int TickLabelSize(Graphics graphics, AxisType axis, int desiredNumberOfTicks, ref double minimum, ref double maximum, out double tickMinimum, out double tickMaximum, out double tickStep)
		{

			double bounds = maximum - minimum;
			// Picks a step of 1, 2 or 5 times a power of ten. Example with minimum 0.3, maximum 7
			// and 3 ticks: bounds is 6.7, 6.7 / 3 gives a base step of 1, and 6.7 steps exceed 2 x
			// 3, so the step becomes 2.
			tickStep = Math.Pow(10.0, Math.Floor(Math.Log10(bounds / desiredNumberOfTicks)));
			if (bounds / tickStep > 5 * desiredNumberOfTicks)
			{
				tickStep = tickStep * 5.0;
			}
			else if (bounds / tickStep > 2 * desiredNumberOfTicks)
			{
				tickStep = tickStep * 2.0;
			}

			// Starts about two steps above the minimum and walks down until it is within a little
			// over half a step of it; in the example this goes 4, 2, 0, and the walk up from 0
			// stops at 6 because 7 - 6 is under 2 / 1.9.
			tickMinimum = tickStep * Math.Floor(2.0 + minimum / tickStep);

			while (Math.Abs(minimum - tickMinimum) > (tickStep / 1.9))
			{
				tickMinimum -= tickStep;
			}

			tickMaximum = tickMinimum;

			while (Math.Abs(maximum - tickMaximum) > (tickStep / 1.9))
			{
				tickMaximum += tickStep;
			}

			// Both limits are passed by ref, so the caller's range changes: in the example
			// tickMinimum 0 is below 0.3, so minimum becomes 0 and the axis runs from 0 to 7 with
			// ticks 0, 2, 4 and 6.
			if (enforceTickBounds)
			{
				if (tickMinimum < minimum)
					minimum = tickMinimum;

				if (tickMaximum > maximum)
					maximum = tickMaximum;
			}
			else
			{
				if (tickMinimum < minimum)
					tickMinimum += tickStep;
				if (tickMaximum > maximum)
					tickMaximum -= tickStep;
			}

			int labelLength = 0;

			// Running to half a step past tickMaximum keeps the last tick in spite of rounding
			// that builds up in value.
			for (double value = tickMinimum; value < (tickMaximum + (tickStep / 2.0)); value += tickStep)
			{
				// Values within a quarter step of zero print as 0, so rounding residue such as
				// 1E-17 does not show up as a label.
				string axisLabel = string.Format("{0:g}", Math.Abs(value) < tickStep / 4.0 ? 0 : value);
				SizeF size = graphics.MeasureString(axisLabel, this.scaleFont);
				labelLength = Math.Max(labelLength, (int)(axis == AxisType.Y ? size.Width : size.Height));
			}

			// The Y axis needs its widest label and the X axis its tallest, since that is the
			// space each takes from the frame; 4 pixels are added as a gap.
			return 4 + labelLength;
		}

		protected void DrawFrame(Graphics graphics)
		{
			// Check we aren't getting stupid.
			if (xMin == xMax)
			{
				// Equal limits would give zero bounds and a zero tick step, so they are spread by
				// 10% of the value: 5 becomes 4.5 to 5.5, -5 becomes -5.5 to -4.5, and a value
				// near zero becomes -1 to 1.
				double v = this.xMax, sf = 0.1;
				if (v > 1e-100)
				{
					this.xMax = (1 + sf) * v;
					this.xMin = (1 - sf) * v;
				}
				else if (v < -1e-100)
				{
					this.xMax = (1 - sf) * v;
					this.xMin = (1 + sf) * v;
				}
				else
				{
					this.xMax = 1.0;
					this.xMin = -1.0;
				}
			}

			if (yMin == yMax)
			{
				double v = this.yMax, sf = 0.1;
				if (v > 1e-100)
				{
					this.yMax = (1 + sf) * v;
					this.yMin = (1 - sf) * v;
				}
				else if (v < -1e-100)
				{
					this.yMax = (1 - sf) * v;
					this.yMin = (1 + sf) * v;
				}
				else
				{
					this.yMax = 1.0;
					this.yMin = -1.0;
				}
			}

			double yTickMinimum, yTickMaximum, yTickStep;
			// Both calls may widen the range through ref, so they must run before dx and dy are
			// computed below.
			int yTickLength = TickLabelSize(graphics, AxisType.Y, 3, ref yMin, ref yMax, out yTickMinimum, out yTickMaximum, out yTickStep);
			double xTickMinimum, xTickMaximum, xTickStep;
			int xTickLength = TickLabelSize(graphics, AxisType.X, 3, ref xMin, ref xMax, out xTickMinimum, out xTickMaximum, out xTickStep) + 6;

			SizeF titleSize = graphics.MeasureString("ABC", this.scaleFont);

			int bottomPad = axisX.Title.IsEmpty ? 0 : (int)(axisX.Title.Measure(graphics).Height * 1.2);
			// The Y title is drawn rotated, so the height of its text is the width it needs on the
			// left.
			int leftPad = axisY.Title.IsEmpty ? 0 : (int)(axisY.Title.Measure(graphics).Height * 1.2);

			Rectangle shiftedDrawRect = new Rectangle(this.drawRectangle.Left + leftPad, this.drawRectangle.Top,
				this.drawRectangle.Width - leftPad, this.drawRectangle.Height - bottomPad);
			axisFrameRectangle = new Rectangle(shiftedDrawRect.Left + yTickLength, shiftedDrawRect.Top + 1,
				shiftedDrawRect.Width - yTickLength, shiftedDrawRect.Height - 1 - xTickLength);
			// The curve area is inset from the frame by 1/40 of the drawing area on each side, so
			// points at the ends of the range do not lie on the frame; a 400 pixel wide area gives
			// a 10 pixel inset.
			curveRectangle = new Rectangle(
				axisFrameRectangle.Left + drawRectangle.Width / 40, axisFrameRectangle.Top + drawRectangle.Height / 40,
				axisFrameRectangle.Width - drawRectangle.Width / 20, axisFrameRectangle.Height - drawRectangle.Height / 20);

			string s = string.Format("{0:g}", xTickMaximum);
			titleSize = graphics.MeasureString(s, this.scaleFont);
			// Estimates where the last X tick falls and how far half its label reaches past the
			// right edge of the drawing area; a negative overflow narrows the curve area by that
			// many pixels.
			int overflow = this.drawRectangle.Right - (int)Math.Floor(0.5 + (this.curveRectangle.Right - this.curveRectangle.Left) / (this.xMax - this.xMin) * (xTickMaximum - this.xMin))
				- this.curveRectangle.Left - (int)titleSize.Width / 2 - 1;
			if (overflow < 0)
				this.curveRectangle.Width += overflow;

			// Returns before the mapping fields are set, so they keep the values they had before.
			if (this.curveRectangle.Width < 10 || this.curveRectangle.Height < 10)
				return;

			// Example: a 300 pixel wide curve area over 0 to 6 gives dx 50, so x = 2 lands 100
			// pixels right of x0. y0 is the bottom edge because screen y grows downwards, which is
			// why y is mapped by subtraction.
			this.dx = this.curveRectangle.Width / (this.xMax - this.xMin);
			this.dy = this.curveRectangle.Height / (this.yMax - this.yMin);
			this.x0 = this.curveRectangle.Left;
			this.y0 = this.curveRectangle.Bottom;


			// Draw the bounding box
			graphics.DrawLine(this.axisPen, this.axisFrameRectangle.Left, this.axisFrameRectangle.Top, this.axisFrameRectangle.Left, this.axisFrameRectangle.Bottom);
			graphics.DrawLine(this.axisPen, this.axisFrameRectangle.Left, this.axisFrameRectangle.Bottom, this.axisFrameRectangle.Right, this.axisFrameRectangle.Bottom);
			graphics.DrawLine(this.axisPen, this.axisFrameRectangle.Right, this.axisFrameRectangle.Bottom, this.axisFrameRectangle.Right, this.axisFrameRectangle.Top);
			graphics.DrawLine(this.axisPen, this.axisFrameRectangle.Right, this.axisFrameRectangle.Top, this.axisFrameRectangle.Left, this.axisFrameRectangle.Top);

			int tickHeight = Math.Max((this.drawRectangle.Right - this.drawRectangle.Left) / 100, 3);

			titleSize = graphics.MeasureString("8", this.scaleFont);
			double xValue = xTickMinimum;
			do
			{
				int x = (int)Math.Floor(0.5 + this.x0 + this.dx * (xValue - this.xMin));

				if (axisX.GridVisible)
				{
					graphics.DrawLine(this.gridPen, x, this.axisFrameRectangle.Bottom, x, this.axisFrameRectangle.Top);
				}

				graphics.DrawLine(this.tickPen, x, this.axisFrameRectangle.Top, x, this.axisFrameRectangle.Top + tickHeight);
				graphics.DrawLine(this.tickPen, x, this.axisFrameRectangle.Bottom - 1, x, this.axisFrameRectangle.Bottom - 1 - tickHeight);

				string axisLabel = string.Format("{0:g}", Math.Abs(xValue) < xTickStep / 4.0 ? 0 : xValue);
				titleSize = graphics.MeasureString(axisLabel, this.scaleFont);
				RectangleF rect = new RectangleF(x - titleSize.Width / 2f, this.axisFrameRectangle.Bottom + this.scalePadding, titleSize.Width, titleSize.Height);

				graphics.DrawString(axisLabel, this.scaleFont, this.scaleBrush, rect);
				xValue += xTickStep;
			}
			while (xValue < (xTickMaximum + xTickStep / 3.0));

			double yValue = yTickMinimum;
			do
			{
				int y = (int)Math.Floor(0.5 + this.y0 - this.dy * (yValue - this.yMin));

				if (axisY.GridVisible)
				{
					graphics.DrawLine(this.gridPen, axisFrameRectangle.Left, y, axisFrameRectangle.Right, y);
				}

				graphics.DrawLine(this.tickPen, axisFrameRectangle.Left, y, axisFrameRectangle.Left + tickHeight, y);
				graphics.DrawLine(this.tickPen, axisFrameRectangle.Right - 1, y, axisFrameRectangle.Right - 1 - tickHeight, y);

				string axisLabel = string.Format("{0:g}", Math.Abs(yValue) < yTickStep / 4.0 ? 0 : yValue);
				titleSize = graphics.MeasureString(axisLabel, this.scaleFont);
				RectangleF rect = new RectangleF(this.axisFrameRectangle.Left - this.scalePadding - titleSize.Width, y - titleSize.Height / 2f, titleSize.Width, titleSize.Height);
				graphics.DrawString(axisLabel, this.scaleFont, this.scaleBrush, rect);
				yValue += yTickStep;
			}
			while (yValue < (yTickMaximum + yTickStep / 3.0));

			if (!axisX.Title.IsEmpty)
			{
				Rectangle rect = new Rectangle(axisFrameRectangle.Left, shiftedDrawRect.Bottom, drawRectangle.Right - axisFrameRectangle.Left, drawRectangle.Bottom - shiftedDrawRect.Bottom);
				axisX.Title.Draw(graphics, rect);
			}

			if (!axisY.Title.IsEmpty)
			{
				titleSize = axisY.Title.Measure(graphics);
				// Moving the origin to the left edge at half the height and rotating by -90
				// degrees makes the title read upwards. With the centred format, drawing at (0,
				// h/2) centres the text on that line. Restoring the saved state leaves later
				// drawing unrotated.
				state = graphics.Save();
				graphics.TranslateTransform(drawRectangle.Left, drawRectangle.Height / 2);
				graphics.RotateTransform(-90);
				axisY.Title.Draw(graphics, 0, titleSize.Height / 2f);
				graphics.Restore(state);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// Smoothing and the text hint are set before anything is drawn; symbol drawing
			// switches the smoothing for a while further down.
			e.Graphics.SmoothingMode = this.lineSmoothingMode;
			e.Graphics.TextRenderingHint = this.textRenderingHint;
			base.OnPaint(e);

			// Bounds are recomputed on every paint, so autoscaled axes follow any data added since
			// the last paint.
			this.UpdateAxisBounds();

			if (this.boundsUndefined)
				return;

			this.drawRectangle = new Rectangle(this.ClientRectangle.Left + this.Padding.Left, this.ClientRectangle.Top + this.Padding.Top,
				this.ClientRectangle.Width - this.Padding.Left - this.Padding.Right, this.ClientRectangle.Height - this.Padding.Top - this.Padding.Bottom);

			this.DrawFrame(e.Graphics);
			// Clipping to the frame hides points that fall outside a fixed axis range.
			e.Graphics.IntersectClip(this.axisFrameRectangle);

			foreach (Curve curve in this.curves)
			{
				if (!curve.Visible)
					continue;

				DataPointList points = curve.Points;

				Point[] locations;

				// Lock just to calculate the positions
				lock (points.SyncRoot)
				{
					locations = new Point[points.Count];
					for (int i = 0; i < locations.Length; i++)
					{
						locations[i].X = (int)(x0 + dx * (points[i].X - xMin));
						locations[i].Y = (int)(y0 - dy * (points[i].Y - yMin));
					}

					// continue leaves the lock and skips an empty curve.
					if (points.Count < 1)
							continue;
				}

				if (curve.HasLine && (locations.Length > 1))
				{
					e.Graphics.DrawLines(curve.Line, locations);
				}

				if (curve.Symbol != null)
				{
					e.Graphics.SmoothingMode = this.symbolSmoothingMode;
					foreach (Point location in locations)
					{
						curve.Symbol.Draw(e.Graphics, location);
					}
					// Restored so that the next curve's line is drawn with the line smoothing
					// mode.
					e.Graphics.SmoothingMode = this.lineSmoothingMode;
				}
			}

			e.Graphics.ResetClip();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			Refresh();
		}

		/// <summary>
		///  Initialises the graph's background colour to be the same as the parent's (should be!).
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected override void OnCreateControl()
		{
			base.OnCreateControl();

			// Copies the parent's colour once, at creation; later changes to the parent's colour
			// are not followed.
			if (this.Parent != null)
				this.BackColor = this.Parent.BackColor;
		}
	}
}
