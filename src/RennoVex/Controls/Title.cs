/*
 * Holds a text label with its font and brush and draws it centred on both axes, either about a
 * point or inside a layout rectangle, while Measure reports its size for layout. Null or empty
 * text draws nothing, and IsEmpty lets callers skip reserving space for it.
 */
using System.Drawing;
using System.ComponentModel;

namespace RennoVex.Controls
{
    public class Title : Component
    {
        #region Constructors

        public Title(string text)
        {
            this.text = text;
            // Centring on both axes means that in the point overload of Draw the given point
            // becomes the middle of the text.
            this.format = new StringFormat();
            this.format.Alignment = StringAlignment.Center;
            this.format.LineAlignment = StringAlignment.Center;
        }

        public Title()
            : this(null)
        {
        }

        #endregion

        #region Protected Fields

        protected string text;
        protected Font font = new Font("Trebuchet MS", 14);
        protected Brush brush = new SolidBrush(Color.Black);

        protected StringFormat format;

        #endregion

        #region Public Properties

        public string Text
        {
            get { return this.text; }
            set { this.text = value; }
        }

        public Font Font
        {
            get { return this.font; }
            set { this.font = value; }
        }

        public Brush Brush
        {
            get { return this.brush; }
            set { this.brush = value; }
        }

        public bool IsEmpty
        {
            get {return string.IsNullOrEmpty(this.text); }
        }

        #endregion

        #region Public Methods

        internal void Draw(Graphics graphics, float x, float y)
        {
            if (string.IsNullOrEmpty(this.text))
                return;
            graphics.DrawString(this.text, this.font, this.brush, x, y, this.format);
        }

        internal void Draw(Graphics graphics, RectangleF layoutRectangle)
        {
            if (string.IsNullOrEmpty(this.text))
                return;
            graphics.DrawString(this.text, this.font, this.brush, layoutRectangle, this.format);
        }

        /// <summary>
        /// Measures with the font only, not the centred format, so the size is what the text needs
        /// regardless of alignment.
        /// </summary>
        internal SizeF Measure(Graphics graphics)
        {
            return graphics.MeasureString(this.text, this.font);
        }

        #endregion
    }
}
