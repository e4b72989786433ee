/*
 * Draws one or more point curves inside a ticked, gridded axis frame and lets the user change the
 * shown range with the mouse, the keyboard and a context menu. OnPaint first calls
 * UpdateAxisBounds to take the range from the curves or from the axes. It then calls DrawFrame,
 * which lays out the frame, picks ticks through TickLabelSize and stores the data-to-pixel
 * transform in x0, y0, dx and dy. The curves are drawn with that same transform. Mouse drags build
 * a zoom rectangle that Zoom turns back into axis bounds through GetDataPoint, so zooming, the
 * cursor label and wheel scrolling depend on a paint having run first.
 */
namespace RennoVex.Controls {
  #region Using

  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Drawing;
  using System.Drawing.Drawing2D;
  using System.Drawing.Imaging;
  using System.Drawing.Text;
  using System.IO;
  using System.Threading;
  using System.Windows.Forms;
  using GnuPlot;
  using Drawing;

  #endregion


  /// <summary>
  /// Custom control for graphing signals. It manages the axes and the frame.
  /// Multiple curves can inserted in the GraphControl. Each curve displays a point collection.
  /// 
  /// Keyboard shortcuts:
  /// ==> hitting the mouse wheel over X scale allows scrolling along the x axis
  /// ==> hitting the mouse wheel over X scale while hitting CTRL allows zooming into the plot.
  /// ==> hitting the mouse wheel over Y scale allows scrolling along the y axis
  /// ==> hitting the mouse wheel over Y scale while hitting CTRL allows zooming into the plot.
  /// ==> hitting ESCAPE restores the initial displaying mode
  /// ==> hitting 'K' refreshes the displayed cursor position
  /// ==> hitting 'S' toggles showing the cursor position in the current coordinate system
  /// 
  /// Mouse shortcuts:
  /// ==> dragging the mouse left button allows zooming in the graph area
  /// </summary>
  public class NoiseGraph : Control {
    #region Fields

    /// <summary>
    /// Outline and translucent fill for the rectangle drawn while dragging to zoom; the constructor
    /// sets all three.
    /// </summary>
    protected Pen zoomPen;
    protected Brush zoomBrush;
    protected Color zoomColour;
    protected Pen axisPen = new Pen(Color.Black, 1);
    protected Pen tickPen = new Pen(Color.Black, 1);
    protected Pen gridPen = new Pen(Color.Gray, 1);

    /// <summary>
    /// drawRectangle is the client area minus Padding, rebuilt on every paint; the other rectangles
    /// are derived from it in DrawFrame.
    /// </summary>
    protected Rectangle drawRectangle;
    protected Rectangle axisFrameRectangle;
    protected Rectangle curveRectangle;
    /// <summary>
    /// scaledAxisFrameRectangle is drawRectangle minus the title bands, axisFrameRectangle further
    /// removes the tick label bands, and curveRectangle is inset inside the frame so extreme points
    /// do not sit on the border.
    /// </summary>
    protected Rectangle scaledAxisFrameRectangle;
    /// <summary>
    /// Hit areas for the wheel and double-click handlers, covering the label bands below and left
    /// of the frame.
    /// </summary>
    protected Rectangle xAxisRectangle;
    protected Rectangle yAxisRectangle;
    protected Rectangle titleRectangle;
    /// <summary>
    /// Scratch rectangle reused for every tick label and for the cursor label.
    /// </summary>
    protected RectangleF labelRectangle;

    #region Bounding box
    // used for X scaling
    protected double xMax;
    protected double xMin;
    // used for Y scaling
    protected double yMin;
    protected double yMax;

    /// <summary>
    /// x0 and y0 are the pixel origin (curveRectangle left and bottom) and dx and dy are pixels per
    /// data unit; only DrawFrame sets them, and GetDataPoint, Zoom and the curve drawing all read
    /// them.
    /// </summary>
    protected double x0;
    protected double y0;
    protected double dx;
    protected double dy;

    protected int numberOfPoints;
    /// <summary>
    /// Pixel gap between the frame edge and the tick labels.
    /// </summary>
    protected int scalePadding = 5;
    /// <summary>
    /// Ticks drawn on the last frame; they stay -1 until a frame has been drawn, and wheel
    /// scrolling is ignored until they are positive.
    /// </summary>
    protected int xGridCount = -1;
    protected int yGridCount = -1;

    protected Axis axisX = new Axis(AxisType.X);
    protected Axis axisY = new Axis(AxisType.Y);

    /// <summary>
    /// When true, the axis range is widened to the outermost ticks; when false, ticks outside the
    /// range are pulled one step inward instead.
    /// </summary>
    protected bool enforceTickBounds = true;
    /// <summary>
    /// Starts true and stays true until UpdateAxisBounds finds finite bounds; painting and Zoom do
    /// nothing while it is set.
    /// </summary>
    protected bool boundsUndefined = true;
    #endregion


    #region External brushes adjustments

    /// <summary>
    /// Set from KeyDown and cleared on every KeyUp; it decides whether the wheel zooms or scrolls.
    /// </summary>
    protected bool controlPressed;
    protected bool scrollingEnabled = true;
    protected bool zoomingEnabled = true;
    protected bool showCursorPosition;

    /// <summary>
    /// When true, only points whose X lies in the shown range are converted to pixels, through
    /// GetPointsInRange.
    /// </summary>
    protected bool checkRangeOnPainting = true;
    /// <summary>
    /// Line mode is applied for the whole paint; symbol mode is swapped in only while symbols are
    /// drawn.
    /// </summary>
    protected SmoothingMode lineSmoothingMode;
    protected SmoothingMode symbolSmoothingMode;
    protected TextRenderingHint textRenderingHint;
    #endregion

    #region Mouse click

    protected CurveList curves = new CurveList();
    /// <summary>
    /// Data-space position of the pointer, updated each time the cursor label is drawn.
    /// </summary>
    protected Point<double> cursorCoordinates;
    /// <summary>
    /// mouseDownPoint is kept only when the press lands inside axisFrameRectangle; mouseUpPoint
    /// follows the pointer while the left button is dragged.
    /// </summary>
    protected Point? mouseDownPoint = null;
    protected Point? mouseUpPoint = null;

    /// <summary>
    /// The previous rectangle is kept so that the repaint region covers both the old and the new
    /// outline.
    /// </summary>
    protected Rectangle? zoomRectangle = null;
    protected Rectangle? previousZoomRectangle = null;
    protected Rectangle? zoomInvalidateRectangle = null;
    /// <summary>
    /// Holds the graphics state while the Y title is drawn rotated.
    /// </summary>
    protected GraphicsState state;
    #endregion

    #region Context menu
    protected ContextMenuStrip contextMenu;
    /// <summary>
    /// The order matters: the click handler matches item text against these indices, and the
    /// constructor sets check marks on items 1 and 2.
    /// </summary>
    protected string[] contextMenuLabels = new string[] {
      "Reset zoom",
      "Enable scrolling",
      "Enable zooming",
      "Save as GnuPlot script...",
      "Save as image..."
    };
    #endregion
    #endregion

    #region Constructors

    /// <summary>
    /// Sets a 20 pixel padding, double buffering and a dotted grid, and builds a context menu whose
    /// items all share one click handler.
    /// </summary>
    public NoiseGraph() {
      Padding = new Padding(20);
      DoubleBuffered = true;
      SetStyle(ControlStyles.SupportsTransparentBackColor, true);
      axisX.Title.Text = "X axis";
      axisY.Title.Text = "Y axis";
      gridPen.DashStyle = DashStyle.Dot;
      gridPen.DashCap = DashCap.Round;
      zoomPen = new Pen(Color.CornflowerBlue, 1.0f);
      // Alpha 100 of 255 makes the zoom fill translucent, so curves under the drag stay visible.
      zoomColour = Color.FromArgb(100, zoomPen.Color.R, zoomPen.Color.G, zoomPen.Color.B);
      zoomBrush = new SolidBrush(zoomColour);
      contextMenu = new ContextMenuStrip();
      foreach (var label in contextMenuLabels) {
        contextMenu.Items.Add(new ToolStripMenuItem(label, null, HandleContextMenuItemClickEvents));
      }
      (contextMenu.Items[1] as ToolStripMenuItem).Checked = scrollingEnabled;
      (contextMenu.Items[2] as ToolStripMenuItem).Checked = zoomingEnabled;
      ContextMenuStrip = contextMenu;
    }
    #endregion

    #region Properties

    #region External brushes

    /// <summary>
    /// Content serialization makes the designer save the properties of the existing axis object;
    /// there is no setter to replace it.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public Axis AxisX {
      get {
        return axisX;
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public Axis AxisY {
      get {
        return axisY;
      }
    }

    public bool CheckRangeOnPainting {
      get {
        return checkRangeOnPainting;
      }
      set {
        checkRangeOnPainting = value;
      }
    }

    public CurveList Curves {
      get {
        return curves;
      }
    }

    public bool EnforceTickBounds {
      get {
        return enforceTickBounds;
      }
      set {
        enforceTickBounds = value;
      }
    }

    /// <summary>
    /// The getter reads the X axis only, while the setter writes both axes so they share one font.
    /// </summary>
    public Font ScaleFont {
      get {
        return axisX.ScaleFont;
      }
      set {
        axisX.ScaleFont = axisY.ScaleFont = value;
      }
    }

    public Pen AxisPen {
      get {
        return axisPen;
      }
      set {
        axisPen = value;
      }
    }

    public Pen TickPen {
      get {
        return tickPen;
      }
      set {
        tickPen = value;
      }
    }

    public Pen GridPen {
      get {
        return gridPen;
      }
      set {
        gridPen = value;
      }
    }

    /// <summary>
    /// As with ScaleFont, the brush is read from X and written to both axes.
    /// </summary>
    public Brush ScaleBrush {
      get {
        return axisX.ScaleBrush;
      }
      set {
        axisX.ScaleBrush = axisY.ScaleBrush = value;
      }
    }


    public bool ScrollingEnabled {
      get {
        return scrollingEnabled;
      }
      set {
        scrollingEnabled = value;
      }
    }

    public SmoothingMode LineSmoothingMode {
      get {
        return lineSmoothingMode;
      }
      set {
        lineSmoothingMode = value;
      }
    }

    public SmoothingMode SymbolSmoothingMode {
      get {
        return symbolSmoothingMode;
      }
      set {
        symbolSmoothingMode = value;
      }
    }

    public TextRenderingHint TextRenderingHint {
      get {
        return textRenderingHint;
      }
      set {
        textRenderingHint = value;
      }
    }

    public bool ZoomingEnabled {
      get {
        return zoomingEnabled;
      }
      set {
        zoomingEnabled = value;
      }
    }
    #endregion
    #endregion

    #region Methods

    /// <summary>
    /// Based on the screen coordinates of a point, returns
    /// it's corresponding coordinates on the graph's frame.
    /// </summary>
    public Point<double> GetDataPoint(Point screenPoint) {
      // This inverts the paint transform: x = xMin + (px - x0) / dx, and Y is subtracted from y0
      // because screen Y grows downward. With xMin 0, x0 100 and dx 2, pixel 150 maps to 25. The
      // result uses the values from the last DrawFrame.
      var x = xMin + (screenPoint.X - x0) / dx;
      var y = yMin + (y0 - screenPoint.Y) / dy; {
        return new Point<double>(x, y);
      }
    }

    /// <summary>
    /// The rectangle grows by the pen width rounded away from zero (1.5 becomes 2), so the right
    /// and bottom outline pixels drawn by the pen are repainted too.
    /// </summary>
    protected Rectangle GetInvalidateRectangle(Rectangle contentRectangle, float lineWidth) {
      int invalidateSize = (int)Math.Round(lineWidth, MidpointRounding.AwayFromZero);
      return new Rectangle(contentRectangle.X, contentRectangle.Y, contentRectangle.Width + invalidateSize, contentRectangle.Height + invalidateSize);
    }

    /// <summary>
    /// Normalizes the drag into a rectangle whatever its direction and sets zoomInvalidateRectangle
    /// to the area to repaint. It returns true when the rectangle disappears, when nothing was
    /// shown, or when any edge of the new rectangle lies at a smaller coordinate than the same edge
    /// of the old one.
    /// </summary>
    protected bool GetZoomRectangles() {
      previousZoomRectangle = zoomRectangle;

      if (mouseDownPoint.HasValue && mouseUpPoint.HasValue) {
        // Down at (50,80) and up at (20,30) give the rectangle (20,30) with width 30 and height
        // 50.
        int left = Math.Min(mouseDownPoint.Value.X, mouseUpPoint.Value.X);
        int top = Math.Min(mouseDownPoint.Value.Y, mouseUpPoint.Value.Y);
        int right = Math.Max(mouseDownPoint.Value.X, mouseUpPoint.Value.X);
        int bottom = Math.Max(mouseDownPoint.Value.Y, mouseUpPoint.Value.Y);
        int width = right - left;
        int height = bottom - top;
        zoomRectangle = new Rectangle(left, top, width, height);
      } else {
        zoomRectangle = null;
      }

      if (previousZoomRectangle.HasValue && zoomRectangle.HasValue) {
        int left = Math.Min(previousZoomRectangle.Value.X, zoomRectangle.Value.X);
        int top = Math.Min(previousZoomRectangle.Value.Y, zoomRectangle.Value.Y);
        int right = Math.Max(previousZoomRectangle.Value.Right, zoomRectangle.Value.Right);
        int bottom = Math.Max(previousZoomRectangle.Value.Bottom, zoomRectangle.Value.Bottom);
        // The +1 keeps the last right and bottom pixel column inside the repaint area.
        int width = right - left + 1;
        int height = bottom - top + 1;
        zoomInvalidateRectangle = new Rectangle(left, top, width, height);
        return (((zoomRectangle.Value.Left < previousZoomRectangle.Value.Left) || (zoomRectangle.Value.Right < previousZoomRectangle.Value.Right)) || (zoomRectangle.Value.Bottom < previousZoomRectangle.Value.Bottom)) || (zoomRectangle.Value.Top < previousZoomRectangle.Value.Top);
      }
      // Only an old rectangle means the drag was cleared, so its area is repainted to erase it.
      if (previousZoomRectangle.HasValue) {
        zoomInvalidateRectangle = previousZoomRectangle;
        return true;
      }
      // A newly appearing rectangle needs only its own area repainted.
      if (zoomRectangle.HasValue) {
        zoomInvalidateRectangle = zoomRectangle;
        return false;
      } else {
        zoomInvalidateRectangle = null;
        return true;
      }
    }

    /// <summary>
    /// Writes the settings in order: reset, encoding, terminal and output on, then border and grid,
    /// each axis, the curves, and finally output off. The decimal sign follows the current UI
    /// culture, and autoscaled axes pass infinite bounds instead of their current Minimum and
    /// Maximum.
    /// </summary>
    public void SaveGnuPlotScript(string path) {
      using (GnuPlotTextWriter writer = new GnuPlotTextWriter(path, Terminal.EpsColour)) {
        int separatorLength = 15;
        // GetFileNameWithoutExtension drops the directory, so the EPS name is only the script's
        // base name with ".eps".
        writer.OutputPath = Path.GetFileNameWithoutExtension(path) + ".eps";
        writer.WriteLine("reset");
        writer.WriteLine("set encoding iso_8859_2");
        writer.WriteTerminal();
        writer.WriteOutput(true);
        writer.WriteSeparatorLine(separatorLength);

        writer.WriteLine("set decimalsign \"{0}\"", Thread.CurrentThread.CurrentUICulture.NumberFormat.NumberDecimalSeparator);
        writer.WriteLine("set border 15");
        writer.WriteLine("set grid xtics linetype 0 linewidth 1");
        writer.WriteLine("set grid ytics linetype 0 linewidth 1");
        writer.WriteSeparatorLine(separatorLength);

        writer.AxisX.Format = GnuPlot.Axis.ToGnuPlotFormat(axisX.NumberFormat);
        writer.AxisX.Range = new Interval(axisX.Autoscaled ? Double.NegativeInfinity : axisX.Minimum, axisX.Autoscaled ? Double.PositiveInfinity : axisX.Maximum);
        writer.AxisX.Label = axisX.Title.Text;
        writer.WriteAxisX();
        writer.WriteSeparatorLine(separatorLength);

        writer.AxisY.Format = GnuPlot.Axis.ToGnuPlotFormat(axisY.NumberFormat);
        writer.AxisY.Range = new Interval(axisY.Autoscaled ? Double.NegativeInfinity : axisY.Minimum, axisY.Autoscaled ? Double.PositiveInfinity : axisY.Maximum);
        writer.AxisY.Label = axisY.Title.Text;
        writer.WriteAxisY();
        writer.WriteSeparatorLine(separatorLength);

        writer.WriteCurveList(curves);
        writer.WriteSeparatorLine(separatorLength);

        writer.WriteOutput(false);
      }
    }

    /// <summary>
    /// DrawToBitmap paints the whole client area into a 32-bit ARGB bitmap of the same size, which
    /// is then saved in the requested format.
    /// </summary>
    public void SaveImage(string path, ImageFormat format) {
      Bitmap bitmap;
      bitmap = new Bitmap(ClientRectangle.Width, ClientRectangle.Height, PixelFormat.Format32bppArgb);
      DrawToBitmap(bitmap, ClientRectangle);
      bitmap.Save(path, format);
    }

    /// <summary>
    /// Unlike Rectangle.Contains, every edge is inclusive, so a point on the right or bottom border
    /// counts as inside.
    /// </summary>
    protected bool Contains(Rectangle rectangle, Point point) {
      bool result = point.X >= rectangle.Left;
      result &= point.X <= rectangle.Right;
      result &= point.Y >= rectangle.Top;
      result &= point.Y <= rectangle.Bottom;
      return result;
    }

    /// <summary>
    /// Reads the live cursor position rather than an event location, so the label shows where the
    /// pointer is at paint time; the K key repaints to update it. The point is converted with the
    /// transform from this paint's DrawFrame and its label is drawn just above and right of the
    /// pointer with two decimals.
    /// </summary>
    protected void DrawCursorPosition(Graphics graphics) {
      SizeF labelSize;
      Point clientPoint = PointToClient(Cursor.Position);
      if (Contains(ClientRectangle, clientPoint)) {
        cursorCoordinates = GetDataPoint(clientPoint);
        string label = String.Format("({0:F2}; {1:F2})", cursorCoordinates.X, cursorCoordinates.Y);
        labelSize = graphics.MeasureString(label, axisX.ScaleFont);
        labelRectangle = new RectangleF(clientPoint.X, clientPoint.Y - labelSize.Height, labelSize.Width, labelSize.Height);
        graphics.DrawEllipse(axisPen, clientPoint.X, clientPoint.Y, 3, 3);
        graphics.DrawString(label, axisX.ScaleFont, axisX.ScaleBrush, labelRectangle);
      }
    }

    /// <summary>
    /// Widens degenerate ranges, sizes the label bands, lays out the rectangles and sets the
    /// transform, then draws the frame, ticks, grid and titles. If the curve area is under 10
    /// pixels it returns before the transform is updated, so dx, dy, x0 and y0 keep the values of
    /// the last successful layout.
    /// </summary>
    protected void DrawFrame(Graphics graphics) {
      int xSubGridLinePixel, ySubGridLinePixel, xScaleHeight, yScaleWidth, rightSpace, titleSize, yTitleWidth, tickLength;
      double tick, yTickMinimum, yTickMaximum, yTickStep, xTickMinimum, xTickMaximum, xTickStep;
      string label;
      SizeF size;
      double value, ySpread, xSpread;

      // A zero-width X range is opened by 10% around its value: 5 becomes 4.5 to 5.5, and -5
      // becomes -5.5 to -4.5, with the factors swapped so that min stays below max. Values near
      // zero get -1 to 1.
      if (xMin == xMax) {
        value = xMax;
        xSpread = 0.1;
        if (value > 1E-100) {
          xMax = (1 + xSpread) * value;
          xMin = (1 - xSpread) * value;
        } else {
          if (value < -1E-100) {
            xMax = (1 - xSpread) * value;
            xMin = (1 + xSpread) * value;
          } else {
            xMax = 1.0;
            xMin = -1.0;
          }
        }
      }

      // The same widening as for X, applied to a flat Y range.
      if (yMin == yMax) {
        value = yMax;
        ySpread = 0.1;
        if (value > 1E-100) {
          yMax = (ySpread + 1) * value;
          yMin = (1 - ySpread) * value;
        } else {
          if (value < -1E-100) {
            yMax = (1 - ySpread) * value;
            yMin = (ySpread + 1) * value;
          } else {
            yMax = 1.0;
            yMin = -1.0;
          }
        }
      }

      // Both calls may widen the ranges through ref when enforceTickBounds is set. The Y call
      // returns the widest label width, and the X call returns the tallest label height, to which
      // 6 pixels are added.
      yScaleWidth = TickLabelSize(graphics, AxisType.Y, 3, ref yMin, ref yMax, out yTickMinimum, out yTickMaximum, out yTickStep);
      xScaleHeight = TickLabelSize(graphics, AxisType.X, 3, ref xMin, ref xMax, out xTickMinimum, out xTickMaximum, out xTickStep) + 6;
      size = graphics.MeasureString("ABC", axisX.ScaleFont);

      // Each title band is 1.2 times the measured title height, or zero when the title is empty.
      titleSize = axisX.Title.IsEmpty ? 0 : (int)(axisX.Title.Measure(graphics).Height * 1.2);
      yTitleWidth = axisY.Title.IsEmpty ? 0 : (int)(axisY.Title.Measure(graphics).Height * 1.2);
      scaledAxisFrameRectangle = new Rectangle(
        drawRectangle.Left + yTitleWidth,
        drawRectangle.Top,
        drawRectangle.Width - yTitleWidth,
        drawRectangle.Height - titleSize);
      axisFrameRectangle = new Rectangle(
        scaledAxisFrameRectangle.Left + yScaleWidth,
        scaledAxisFrameRectangle.Top + 1,
        scaledAxisFrameRectangle.Width - yScaleWidth,
        scaledAxisFrameRectangle.Height - 1 - xScaleHeight);
      // The curves are inset by 1/40 of the drawing size on each side; a 400 pixel wide drawing
      // gives 10 pixels each side and a width 20 smaller.
      curveRectangle = new Rectangle(
        axisFrameRectangle.Left + (drawRectangle.Width / 40),
        axisFrameRectangle.Top + (drawRectangle.Height / 40),
        axisFrameRectangle.Width - (drawRectangle.Width / 20),
        axisFrameRectangle.Height - (drawRectangle.Height / 20));

      label = xTickMaximum.ToString(axisX.NumberFormat);
      size = graphics.MeasureString(label, axisX.ScaleFont);
      // The last X tick's pixel plus half its label width is the label's right edge; rightSpace is
      // what is left before the drawing's right edge. A negative value means the label would spill
      // over, so the curve area shrinks by that amount.
      rightSpace = drawRectangle.Right -
                   (int)Math.Floor(0.5 +
                                   ((curveRectangle.Right - curveRectangle.Left) / (xMax - xMin)) * (xTickMaximum - xMin)) -
                   curveRectangle.Left - (int)size.Width / 2 - 1;
      if (rightSpace < 0) {
        curveRectangle.Width += rightSpace;
      }
      // Below 10 pixels there is no usable plot area.
      if ((curveRectangle.Width < 10) || (curveRectangle.Height < 10)) {
        return;
      }

      // A 300 pixel wide curve area over 0 to 60 gives dx = 5, so x = 12 lands at x0 + 60.
      dx = curveRectangle.Width / (xMax - xMin);
      dy = curveRectangle.Height / (yMax - yMin);
      x0 = curveRectangle.Left;
      y0 = curveRectangle.Bottom;

      #region Drawing frame and axes

      // The four lines outline axisFrameRectangle; the curve area lies inside it.
      graphics.DrawLine(
        axisPen,
        axisFrameRectangle.Left,
        axisFrameRectangle.Top,
        axisFrameRectangle.Left,
        axisFrameRectangle.Bottom);
      graphics.DrawLine(
        axisPen,
        axisFrameRectangle.Left,
        axisFrameRectangle.Bottom,
        axisFrameRectangle.Right,
        axisFrameRectangle.Bottom);
      graphics.DrawLine(
        axisPen,
        axisFrameRectangle.Right,
        axisFrameRectangle.Bottom,
        axisFrameRectangle.Right,
        axisFrameRectangle.Top);
      graphics.DrawLine(
        axisPen,
        axisFrameRectangle.Right,
        axisFrameRectangle.Top,
        axisFrameRectangle.Left,
        axisFrameRectangle.Top);

      // The X band runs from the frame's left edge under the frame to the drawing's right and
      // bottom; the Y band covers everything left of the frame down to its bottom.
      xAxisRectangle = new Rectangle(
        axisFrameRectangle.Left,
        axisFrameRectangle.Bottom,
        drawRectangle.Right - axisFrameRectangle.Left,
        drawRectangle.Bottom - axisFrameRectangle.Bottom);
      yAxisRectangle = new Rectangle(
        drawRectangle.Left,
        drawRectangle.Top,
        axisFrameRectangle.Left - drawRectangle.Left,
        axisFrameRectangle.Bottom - drawRectangle.Top);

      // Ticks are 1% of the drawing width, at least 3 pixels: a 250 pixel width gives 2, so 3 is
      // used.
      tickLength = Math.Max((drawRectangle.Right - drawRectangle.Left) / 100, 3);
      size = graphics.MeasureString("8", axisX.ScaleFont);
      #endregion

      #region Drawing X Axis
      // The do-while draws at least one tick. The step/3 allowance absorbs accumulated floating
      // error so the last tick is not dropped. The count feeds wheel scrolling.
      tick = xTickMinimum;
      xGridCount = 0;
      do {
        xGridCount++;
        // Floor(0.5 + v) rounds to the nearest pixel, so ticks line up with the frame.
        xSubGridLinePixel = (int)Math.Floor(0.5 + x0 + dx * (tick - xMin));
        if (axisX.GridVisible) {
          graphics.DrawLine(
            gridPen,
            xSubGridLinePixel,
            axisFrameRectangle.Bottom,
            xSubGridLinePixel,
            axisFrameRectangle.Top);
        }
        // Tick marks point inward from both the top and the bottom edge of the frame.
        graphics.DrawLine(
          tickPen,
          xSubGridLinePixel,
          axisFrameRectangle.Top,
          xSubGridLinePixel,
          axisFrameRectangle.Top + tickLength);
        graphics.DrawLine(
          tickPen,
          xSubGridLinePixel,
          axisFrameRectangle.Bottom - 1,
          xSubGridLinePixel,
          axisFrameRectangle.Bottom - 1 - tickLength);

        // Values within a quarter step of zero print as 0, so a residue such as 1E-17 from
        // repeated additions does not show.
        label = (Math.Abs(tick) < xTickStep / 4 ? 0 : tick).ToString(axisX.NumberFormat);
        size = graphics.MeasureString(label, axisX.ScaleFont);
        // The label is centred under its tick, scalePadding below the frame.
        labelRectangle = new RectangleF(
          xSubGridLinePixel - (size.Width / 2.0F),
          axisFrameRectangle.Bottom + scalePadding,
          size.Width,
          size.Height);
        graphics.DrawString(label, axisX.ScaleFont, axisX.ScaleBrush, labelRectangle);
      } while ((tick += xTickStep) < (xTickMaximum + (xTickStep / 3.0)));
      #endregion

      #region Drawing Y Axis
      tick = yTickMinimum;
      yGridCount = 0;
      do {
        yGridCount++;
        // Subtracting from y0 puts larger values higher on screen.
        ySubGridLinePixel = (int)Math.Floor(0.5 + y0
        - dy * (tick - yMin));
        if (axisY.GridVisible) {
          graphics.DrawLine(
            gridPen,
            axisFrameRectangle.Left,
            ySubGridLinePixel,
            axisFrameRectangle.Right,
            ySubGridLinePixel);
        }
        graphics.DrawLine(
          tickPen,
          axisFrameRectangle.Left,
          ySubGridLinePixel,
          axisFrameRectangle.Left + tickLength,
          ySubGridLinePixel);
        graphics.DrawLine(
          tickPen,
          axisFrameRectangle.Right - 1,
          ySubGridLinePixel,
          axisFrameRectangle.Right - 1 - tickLength,
          ySubGridLinePixel);

        label = (Math.Abs(tick) < yTickStep / 4 ? 0 : tick).ToString(axisY.NumberFormat);
        size = graphics.MeasureString(label, axisY.ScaleFont);
        // Y labels are right-aligned against the frame's left edge and centred on the tick line.
        labelRectangle = new RectangleF(
          axisFrameRectangle.Left - scalePadding - size.Width,
          ySubGridLinePixel - (size.Height / 2.0F),
          size.Width,
          size.Height);
        graphics.DrawString(label, axisY.ScaleFont, axisY.ScaleBrush, labelRectangle);
      } while ((tick += yTickStep) < (yTickMaximum + (yTickStep / 3.0)));
      #endregion

      #region Drawing titles
      // The X title fills the band below the scale labels, from the frame's left edge to the
      // drawing's right edge.
      if (!axisX.Title.IsEmpty) {        
        titleRectangle = new Rectangle(
          axisFrameRectangle.Left, 
          scaledAxisFrameRectangle.Bottom, 
          drawRectangle.Right - axisFrameRectangle.Left, 
          drawRectangle.Bottom - scaledAxisFrameRectangle.Bottom);
        axisX.Title.Draw(graphics, titleRectangle);
      }
      // The transform is saved and then translated and rotated by -90 degrees so the title reads
      // bottom to top. Restoring it keeps the later curve drawing unrotated.
      if (!axisY.Title.IsEmpty) {
        size = axisY.Title.Measure(graphics);
        state = graphics.Save();
        graphics.TranslateTransform(drawRectangle.Left, drawRectangle.Height / 2);
        graphics.RotateTransform(-90.0F);
        axisY.Title.Draw(graphics, 0, size.Height / 2);
        graphics.Restore(state);
      }
      #endregion
    }

    /// <summary>
    /// Draws the fill first and then the outline over it; nothing is drawn when no drag is in
    /// progress.
    /// </summary>
    protected void DrawZoomRectangle(Graphics graphics) {
      if (!zoomRectangle.HasValue) {
        return;
      }

      graphics.FillRectangle(zoomBrush, zoomRectangle.Value);
      graphics.DrawRectangle(zoomPen, zoomRectangle.Value);
    }

    /// <summary>
    /// Dispatches by comparing the item text with contextMenuLabels, so the two must stay
    /// identical. Reset turns autoscaling back on, the two toggles flip their check marks and
    /// flags, and both save items return silently when there are no curves.
    /// </summary>
    protected void HandleContextMenuItemClickEvents(Object sender, EventArgs e) {
      ToolStripMenuItem senderItem = sender as ToolStripMenuItem;
      if (senderItem == null) {
        return;
      }
      if (senderItem.Text == contextMenuLabels[0]) {
        axisX.Autoscaled = true;
        axisY.Autoscaled = true;
        Refresh();
        return;
      } else
        if (senderItem.Text == contextMenuLabels[1]) {
          senderItem.Checked = !senderItem.Checked;
          scrollingEnabled = senderItem.Checked;
          return;
        } else
          if (senderItem.Text == contextMenuLabels[2]) {
            senderItem.Checked = !senderItem.Checked;
            zoomingEnabled = senderItem.Checked;
            return;
          } else
            if (senderItem.Text == contextMenuLabels[3]) {
              if (curves == null) {
                return;
              }
              if (curves.Count < 1) {
                return;
              }
              using (SaveFileDialog dialog = new SaveFileDialog()) {
                dialog.Filter = "GnuPlot scripts | *.plt";
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                  SaveGnuPlotScript(dialog.FileName);
                }
              }
            } else
              if (senderItem.Text == contextMenuLabels[4]) {
                if (curves == null) {
                  return;
                }
                if (curves.Count < 1) {
                  return;
                }
                using (SaveFileDialog dialog = new SaveFileDialog()) {
                  dialog.Filter = "JPG | *.jpg | PNG | *.png | BMP | *.bmp";
                  if (dialog.ShowDialog() == DialogResult.OK) {
                    ImageFormat format;
                    // FilterIndex is 1-based over the three filter pairs, so 2 selects PNG, 3
                    // selects BMP and anything else JPEG.
                    switch (dialog.FilterIndex) {
                      case 2: {
                          format = ImageFormat.Png;
                          break;
                        }
                      case 3: {
                          format = ImageFormat.Bmp;
                          break;
                        }
                      default: {
                          format = ImageFormat.Jpeg;
                          break;
                        }
                    }
                    SaveImage(dialog.FileName, format);
                  }
                }
              }
    }

    /// <summary>
    /// Taking focus on click lets the key handlers (Escape, K, S, Ctrl) receive input.
    /// </summary>
    protected override void OnClick(EventArgs e) {
      base.OnClick(e);
      this.Focus();
    }

    /// <summary>
    /// A double-click over an axis band opens AxisBoundsEditor with that axis's current bounds and
    /// autoscale flag; on OK the edited values are written back and the control repaints.
    /// </summary>
    protected override void OnDoubleClick(EventArgs e) {
      base.OnDoubleClick(e);

      Point clientPoint = PointToClient(Cursor.Position);
      Axis axis = null;
      if (Contains(xAxisRectangle, clientPoint)) {
        axis = axisX;
      } else if (Contains(yAxisRectangle, clientPoint)) {
        axis = axisY;
      } else {
        return;
      }
      using (AxisBoundsEditor editor = new AxisBoundsEditor(axis.Minimum, axis.Maximum, axis.Autoscaled)) {
        if (editor.ShowDialog() == DialogResult.OK) {
          axis.Maximum = editor.Maximum;
          axis.Minimum = editor.Minimum;
          axis.Autoscaled = editor.Autoscaled;
          Refresh();
        }
      }
    }

    /// <summary>
    /// Remembers whether Ctrl is held for the next wheel event.
    /// </summary>
    protected override void OnKeyDown(KeyEventArgs e) {
      base.OnKeyDown(e);
      controlPressed = e.Control;
    }

    /// <summary>
    /// Escape resets both axes to autoscale only while focused, K repaints only when the cursor
    /// label is shown, and S toggles the label. Any key release clears the Ctrl flag.
    /// </summary>
    protected override void OnKeyUp(KeyEventArgs e) {
      base.OnKeyUp(e);
      if (e.KeyData == Keys.Escape) {
        if (!Focused) {
          return;
        }
        axisX.Autoscaled = true;
        axisY.Autoscaled = true;
        Refresh();
      } else if (e.KeyData == Keys.K) {
        if (showCursorPosition) {
          Refresh();
        }
      } else if (e.KeyData == Keys.S) {
        showCursorPosition = !showCursorPosition;
        Refresh();
      }
      controlPressed = false;
    }

    /// <summary>
    /// A press outside the frame leaves mouseDownPoint null, so a following drag produces no
    /// rectangle and Zoom does nothing.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e) {
      base.OnMouseDown(e);
      if (Contains(axisFrameRectangle, e.Location)) {
        mouseDownPoint = e.Location;
      } else {
        mouseDownPoint = null;
      }
    }

    /// <summary>
    /// Only left-button drags update the rectangle, and only the union of the old and new areas is
    /// invalidated, not the whole control.
    /// </summary>
    protected override void OnMouseMove(MouseEventArgs e) {
      base.OnMouseMove(e);
      if (zoomingEnabled) {
        if (e.Button != MouseButtons.Left) {
          return;
        }
        mouseUpPoint = e.Location;
        GetZoomRectangles();
        if (zoomInvalidateRectangle.HasValue) {
          Invalidate(GetInvalidateRectangle(zoomInvalidateRectangle.Value, zoomPen.Width));
        }
      }
    }

    /// <summary>
    /// Zoom uses the rectangle from the last MouseMove, so a click without movement zooms nothing.
    /// All drag state is cleared whatever button was released, so the next drag starts fresh.
    /// </summary>
    protected override void OnMouseUp(MouseEventArgs e) {
      base.OnMouseUp(e);
      if (zoomingEnabled && e.Button == MouseButtons.Left) {
        Zoom();
        zoomRectangle = null;
        Refresh();
      }
      zoomRectangle = null;
      mouseDownPoint = null;
      mouseUpPoint = null;
      previousZoomRectangle = null;
    }

    /// <summary>
    /// Delta/120 is integer division giving whole notches, so a delta of 60 yields 0. Both paths
    /// turn autoscaling off so the new Minimum and Maximum survive UpdateAxisBounds. Scrolling also
    /// needs a frame to have been drawn, since it passes the current tick count.
    /// </summary>
    protected override void OnMouseWheel(MouseEventArgs e) {
      base.OnMouseWheel(e);

      if (Contains(xAxisRectangle, e.Location)) {
        if (controlPressed) {
          if (zoomingEnabled==false) {
            return;
          }
          axisX.Autoscaled = false;
          axisX.Zoom(e.Delta/120);
          Refresh();
        } else {
          if (xGridCount > 0) {
            if (scrollingEnabled == false) {
              return;
            }
            axisX.Autoscaled = false;
            axisX.Scroll(e.Delta/120, xGridCount);
            Refresh();
          }
        }
      } else if (Contains(yAxisRectangle, e.Location)) {
        if (controlPressed) {
          if (zoomingEnabled == false) {
            return;
          }
          axisY.Autoscaled = false;
          axisY.Zoom(e.Delta/120);
          Refresh();
        } else {
          if (yGridCount > 0) {
            if (scrollingEnabled == false) {
              return;
            }
            axisY.Autoscaled = false;
            axisY.Scroll(e.Delta/120, yGridCount);
            Refresh();
          }
        }
      }
    }

    #region Drawing

    protected override void OnPaint(PaintEventArgs e) {
      e.Graphics.SmoothingMode = lineSmoothingMode;
      e.Graphics.TextRenderingHint = textRenderingHint;

      base.OnPaint(e);
      // With no curves, no points or non-finite bounds, nothing beyond the base paint is drawn.
      UpdateAxisBounds();
      if (boundsUndefined) {
        return;
      }

      // Padding is removed from all four sides to get the area shared by the frame, labels and
      // titles.
      drawRectangle = new Rectangle(
        ClientRectangle.Left + Padding.Left,
        ClientRectangle.Top + Padding.Top,
        ClientRectangle.Width - Padding.Left - Padding.Right,
        ClientRectangle.Height - Padding.Top - Padding.Bottom);

      DrawFrame(e.Graphics);
      // Curves, the cursor label and the zoom rectangle are clipped to the frame; the clip is
      // reset at the end of the paint.
      e.Graphics.IntersectClip(axisFrameRectangle);

      Point[] screenPointCollection;
      IList<Point<double>> dataPointCollection;
      int index;
      foreach (var curve in curves) {
        if (curve.Visible) {
          if (checkRangeOnPainting) {
            // The lock is held while the in-range points are fetched from the curve.
            lock (curve.Points.SyncRoot) {
              dataPointCollection = curve.Points.GetPointsInRange(xMin, xMax);
            }
            screenPointCollection = new Point[dataPointCollection.Count];
            for (index = 0; index < screenPointCollection.Length; index++) {
              // The cast truncates toward zero, whereas tick positions are rounded.
              screenPointCollection[index].X = (int)(x0 + (dx * (dataPointCollection[index].X - xMin)));
              screenPointCollection[index].Y = (int)(y0 - (dy * (dataPointCollection[index].Y - yMin)));
              // Very negative coordinates are clamped to fixed floors; only the lower side is
              // limited.
              if (screenPointCollection[index].X < -1073741376) {
                screenPointCollection[index].X = -1073741376;
              }
              if (screenPointCollection[index].Y < -1073740288) {
                screenPointCollection[index].Y = -1073740288;
              }
            }
          } else {
            // Without range filtering, every point is converted while the lock is held.
            lock (curve.Points.SyncRoot) {
              dataPointCollection = curve.Points;
              screenPointCollection = new Point[dataPointCollection.Count];
              for (index = 0; index < screenPointCollection.Length; index++) {
                screenPointCollection[index].X = (int)(x0 + (dx * (dataPointCollection[index].X - xMin)));
                screenPointCollection[index].Y = (int)(y0 - (dy * (dataPointCollection[index].Y - yMin)));
                if (screenPointCollection[index].X < -1073741376) {
                  screenPointCollection[index].X = -1073741376;
                }
                if (screenPointCollection[index].Y < -1073740288) {
                  screenPointCollection[index].Y = -1073740288;
                }
              }
            }
          }

          // Error bars are drawn first, then the line and then the symbols, so the symbols sit on
          // top.
          if (dataPointCollection.Count >= 1) {
            if (curve.ErrorBar != null) {
              for (index = 0; index < screenPointCollection.Length; index++) {
                var dataPoint = dataPointCollection[index] as DataPoint;
                if (dataPoint != null) {
                  // The bar height in pixels is the point's error times dy; points that are not
                  // DataPoint get no bar.
                  var height = (float)(dy * dataPoint.Error);
                  curve.ErrorBar.Draw(e.Graphics, screenPointCollection[index], height);
                }
              }
            }
            if (curve.HasLine) {
              // DrawLines needs at least two points, so a single point gets only its symbol.
              if (screenPointCollection.Length > 1) {
                e.Graphics.DrawLines(curve.Line, screenPointCollection);
              }
            }
            if (curve.Symbol != null) {
              // Symbol smoothing is set for the symbols and then the line mode is restored for the
              // next curve.
              e.Graphics.SmoothingMode = symbolSmoothingMode;
              foreach (Point screenPoint in screenPointCollection) {
                curve.Symbol.Draw(e.Graphics, screenPoint);
              }
              e.Graphics.SmoothingMode = lineSmoothingMode;
            }
          }
        }
      }

      // The overlays are drawn last, above the curves but still inside the frame clip.
      if (showCursorPosition) {
        DrawCursorPosition(e.Graphics);
      }
      if (zoomingEnabled) {
        DrawZoomRectangle(e.Graphics);
      }
      e.Graphics.ResetClip();
    }

    /// <summary>
    /// Refresh repaints at once, so the layout is recomputed for the new size.
    /// </summary>
    protected override void OnResize(EventArgs e) {
      base.OnResize(e);
      Refresh();
    }
    #endregion

    /// <summary>
    /// The parent's background colour is copied once, when the control is created.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Always)]
    protected override void OnCreateControl() {
      base.OnCreateControl();
      if(Parent != null) {
        BackColor = Parent.BackColor;
      }
    }

    /// <summary>
    /// Picks a step of 1, 2 or 5 times a power of ten for about the desired tick count, aligns the
    /// outer ticks to the range and returns 4 plus the largest label extent (width for Y, height
    /// for X). For 0 to 7 with 3 ticks: 7/3 gives the power 1, 7/1 exceeds 6 so the step is 2, and
    /// the ticks are 0, 2, 4 and 6.
    /// </summary>
    protected int TickLabelSize(Graphics graphics, AxisType axis, int desiredNumberOfTicks, ref double minimum, ref double maximum, out double tickMinimum, out double tickMaximum, out double tickStep) {
      string label;
      int size;

      double length = maximum - minimum, tick;
      tickStep = Math.Pow(10.0, Math.Floor(Math.Log10(length / desiredNumberOfTicks)));
      if (length / tickStep > 5 * desiredNumberOfTicks) {
        tickStep = tickStep * 5;
      } else if (length / tickStep > 2 * desiredNumberOfTicks) {
        tickStep = tickStep * 2;
      }
      // The start is placed two steps above the minimum's multiple and walked down until it is
      // within about half a step (step/1.9) of the minimum; for minimum 0 and step 2 it goes 4, 2,
      // 0.
      tickMinimum = tickStep * Math.Floor(2 + minimum / tickStep);
      while (Math.Abs(minimum - tickMinimum) > tickStep / 1.9) {
        tickMinimum -= tickStep;
      }
      tickMaximum = tickMinimum;
      // The maximum tick is walked up from the minimum tick; for maximum 7.5 and step 2 it goes 0,
      // 2, 4, 6, 8 and stops because 8 is within 1.05 of 7.5.
      while (Math.Abs(maximum - tickMaximum) > tickStep / 1.9) {
        tickMaximum += tickStep;
      }

      // Continuing that example, enforcement raises the maximum itself to 8; without it the top
      // tick drops back to 6 so that every tick lies inside the range.
      if (enforceTickBounds) {
        if (tickMinimum < minimum) {
          minimum = tickMinimum;
        }
        if (tickMaximum > maximum) {
          maximum = tickMaximum;
        }
      } else {
        if (tickMinimum < minimum) {
          tickMinimum = tickMinimum + tickStep;
        }
        if (tickMaximum > maximum) {
          tickMaximum = tickMaximum - tickStep;
        }
      }

      size = 0;
      Axis scale = axis == AxisType.Y ? axisY : axisX;
      for (tick = tickMinimum; tick < (tickMaximum + (tickStep / 2)); tick += tickStep) {
        label = (Math.Abs(tick) < tickStep / 4 ? 0 : tick).ToString(scale.NumberFormat);
        SizeF measure = graphics.MeasureString(label, scale.ScaleFont);
        size = Math.Max(size, (int)(axis == AxisType.Y ? measure.Width : measure.Height));
      }
      return 4 + size;
    }

    /// <summary>
    /// Marks the bounds undefined and returns when there are no curves or every curve is empty.
    /// Otherwise it takes the extents from the curves for autoscaled axes and from the axis
    /// settings for the others.
    /// </summary>
    protected void UpdateAxisBounds() {
      if (curves.Count < 1) {
        boundsUndefined = true;
        return;
      }
      if (curves.TrueForAll(curve => curve.Points.Count < 1)) {
        boundsUndefined = true;
        return;
      }
      boundsUndefined = false;
      double minimumX, maximumX, minimumY, maximumY;
      curves.UpdateBounds(out minimumX, out maximumX, out minimumY, out maximumY);
      // The data extents are copied into the axis so that it holds the range being shown.
      if (axisX.Autoscaled) {
        xMin = minimumX;
        xMax = maximumX;
        axisX.Minimum = xMin;
        axisX.Maximum = xMax;
      } else {
        xMin = axisX.Minimum;
        xMax = axisX.Maximum;
      }

      if (axisY.Autoscaled) {
        yMin = minimumY;
        yMax = maximumY;
        axisY.Minimum = yMin;
        axisY.Maximum = yMax;
      } else {
        yMin = axisY.Minimum;
        yMax = axisY.Maximum;
      }

      // Any NaN or infinite bound, from the data or from the axis settings, stops painting and
      // zooming.
      boundsUndefined = double.IsNaN(xMin) || double.IsNaN(xMax) || double.IsNaN(yMin) || double.IsNaN(yMax) || double.IsInfinity(xMin) || double.IsInfinity(xMax) || double.IsInfinity(yMin) || double.IsInfinity(yMax);
    }

    /// <summary>
    /// Converts the drag rectangle's corners to data coordinates and fixes both axes to them. The
    /// top-left corner gives X minimum and Y maximum because screen Y is inverted. A drag of zero
    /// width gives equal bounds, which DrawFrame then opens by 10%.
    /// </summary>
    protected void Zoom() {
      if (!zoomingEnabled) {
        return;
      }
      if (!zoomRectangle.HasValue) {
        return;
      }
      if (boundsUndefined) {
        return;
      }
      Point upper = new Point(zoomRectangle.Value.X, zoomRectangle.Value.Y);
      Point lower = new Point(zoomRectangle.Value.Right, zoomRectangle.Value.Bottom);
      Point<double> upperDataPoint = GetDataPoint(upper);
      Point<double> lowerDataPoint = GetDataPoint(lower);
      axisX.Autoscaled = false;
      axisX.Minimum = upperDataPoint.X;
      axisX.Maximum = lowerDataPoint.X;
      axisY.Autoscaled = false;
      axisY.Minimum = lowerDataPoint.Y;
      axisY.Maximum = upperDataPoint.Y;
    }
    #endregion
  }
}
