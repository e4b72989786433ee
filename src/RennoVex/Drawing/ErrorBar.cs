using System.Drawing;

namespace RennoVex.Drawing
{
    /// <summary>
    /// Draws a vertical error bar around a point of a curve.
    /// </summary>
    public class ErrorBar
    {
        #region Protected Fields

        protected Pen pen = new Pen(Color.Black);
        protected float capWidth = 6;

        #endregion

        #region Public Methods

        /// <summary>
        /// Draws the bar from centre - height to centre + height, with a cap at each end.
        /// </summary>
        /// <param name="graphics">The surface to draw on.</param>
        /// <param name="centre">The point in screen coordinates.</param>
        /// <param name="height">Half the length of the bar in pixels (the error).</param>
        public void Draw(Graphics graphics, Point centre, float height)
        {
            // A NaN or infinite error gives no usable end points, so the point is left without a
            // bar.
            if (float.IsNaN(height) || float.IsInfinity(height))
                return;

            float top = centre.Y - height;
            float bottom = centre.Y + height;
            // The cap spans capWidth centred on the bar. For centre (10, 20) and height 4 the bar
            // runs from y 16 to 24, with caps from x 7 to 13.
            float half = this.capWidth / 2;

            graphics.DrawLine(this.pen, centre.X, top, centre.X, bottom);
            graphics.DrawLine(this.pen, centre.X - half, top, centre.X + half, top);
            graphics.DrawLine(this.pen, centre.X - half, bottom, centre.X + half, bottom);
        }

        #endregion
    }
}
