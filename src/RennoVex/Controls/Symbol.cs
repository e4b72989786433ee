/*
 * Describes a marker drawn at a data point: a shape, a size, a border pen and an optional fill
 * brush. Instances come only from the static shape properties, each of which returns a new object
 * so that changing one marker's pen or size leaves the others alone, and from Clone. Draw, used
 * from within the assembly, picks the geometry from the type and paints the fill before the border
 * so the outline stays on top.
 */
using System;
using System.Drawing;

namespace RennoVex.Controls
{
    public class Symbol
    {
        #region Constructors

        /// <summary>
        /// Private, so the only ways to obtain a Symbol are the shape properties and Clone.
        /// </summary>
        private Symbol(SymbolType type)
        {
            this.type = type;
        }

        #endregion

        #region Protected Fields

        protected SymbolType type;
        protected Pen border = new Pen(Color.Black);
        protected Brush fill = new SolidBrush(Color.DarkSlateBlue);
        protected float size = 10;

        #endregion

        #region Public Properties

        public float Size
        {
            get { return this.size; }
            set { this.size = value; }
        }

        public Pen Border
        {
            get { return this.border; }
            set { this.border = value; }
        }

        public Brush Fill
        {
            get { return this.fill; }
            set { this.fill = value; }
        }

        public SymbolType Type
        {
            get { return this.type; }
        }

        #endregion

        #region Symbols

        public static Symbol Circle
        {
            get { return new Symbol(SymbolType.Circle); }
        }

        public static Symbol DownTriangle
        {
            get { return new Symbol(SymbolType.DownTriangle); }
        }

        public static Symbol Square
        {
            get { return new Symbol(SymbolType.Square); }
        }

        public static Symbol UpTriangle
        {
            get { return new Symbol(SymbolType.UpTriangle); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns a copy of the symbol with its own border pen and fill brush.
        /// </summary>
        public Symbol Clone()
        {
            Symbol copy = new Symbol(this.type);
            copy.size = this.size;
            copy.border = this.border.Clone() as Pen;
            // A null fill stays null in the copy, while the border pen is cloned unconditionally.
            copy.fill = this.fill == null ? null : this.fill.Clone() as Brush;
            return copy;
        }

        internal void Draw(Graphics graphics, PointF centre)
        {
            // None draws nothing, and so does any type not matched by the branches below.
            if (this.type == SymbolType.None)
                return;

            if (this.type == SymbolType.Circle)
            {
                // The circle is inscribed in a size-by-size square centred on centre, using float
                // coordinates.
                RectangleF rectangle = new RectangleF(centre.X - this.size / 2, centre.Y - this.size / 2, this.size, this.size);
                if (this.fill != null)
                    graphics.FillEllipse(this.fill, rectangle);
                // A border of width zero or less is skipped, which gives a fill-only symbol.
                if (this.border.Width > 0)
                    graphics.DrawEllipse(this.border, rectangle);
            }
            else if (this.type == SymbolType.Square)
            {
                // The square is truncated to whole pixels: with size 5 at centre (10.4, 10.4),
                // 10.4 - 2.5 = 7.9 becomes a corner at 7 and the side stays 5.
                Rectangle rectangle = new Rectangle((int)(centre.X - this.size / 2), (int)(centre.Y - this.size / 2), (int)this.size, (int)this.size);
                if (this.fill != null)
                    graphics.FillRectangle(this.fill, rectangle);
                if (this.border.Width > 0)
                    graphics.DrawRectangle(this.border, rectangle);
            }
            else if (this.type == SymbolType.UpTriangle)
            {
                PointF[] points = new PointF[3];

                // The three vertices lie on a circle of radius size/2: base corners 30 degrees
                // below horizontal and the apex straight up, since screen y grows downward. With
                // size 10 the base corners sit 4.33 either side of centre and 2.5 below it, and
                // the apex is 5 above.
                float radius = this.size / 2;
                double angle = Math.PI / 6;
                points[0].X = (float)(centre.X - radius * Math.Cos(angle));
                points[0].Y = (float)(centre.Y + radius * Math.Sin(angle));
                points[1].X = (float)(centre.X + radius * Math.Cos(angle));
                points[1].Y = points[0].Y;
                points[2].X = centre.X;
                points[2].Y = centre.Y - this.size / 2;

                if (this.fill != null)
                    graphics.FillPolygon(this.fill, points);
                if (this.border.Width > 0)
                    graphics.DrawPolygon(this.border, points);
            }
            else if (this.type == SymbolType.DownTriangle)
            {
                // Mirror image of the up triangle: base corners above centre and the apex below
                // it.
                PointF[] points = new PointF[3];

                float radius = this.size / 2;
                double angle = Math.PI / 6;
                points[0].X = (float)(centre.X - radius * Math.Cos(angle));
                points[0].Y = (float)(centre.Y - radius * Math.Sin(angle));
                points[1].X = (float)(centre.X + radius * Math.Cos(angle));
                points[1].Y = points[0].Y;
                points[2].X = centre.X;
                points[2].Y = centre.Y + this.size / 2;

                if (this.fill != null)
                    graphics.FillPolygon(this.fill, points);
                if (this.border.Width > 0)
                    graphics.DrawPolygon(this.border, points);
            }
        }

        #endregion
    }
}
