/*
 * Holds one chart axis's bounds, grid and autoscale flags, scale number style and title, and lets
 * the owning chart pan and zoom it. Minimum and Maximum are plain fields that the setters, Scroll
 * and Zoom rewrite in place, and the setters accept any pair, including a minimum above the
 * maximum. Clone copies every setting except the type, which is fixed at construction. Font and
 * brush objects end up shared by reference between an axis and its copies, while each axis keeps
 * its own Title object.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace RennoVex.Controls
{
    public class Axis : Component
    {
        protected double minimum;

        protected double maximum;

        protected AxisType type;

        /// <summary>
        /// Each axis owns its Title; Clone copies text, font and brush into it rather than
        /// replacing the object.
        /// </summary>
        protected Title title = new Title();

        protected bool gridVisible = true;

        protected bool autoscaled = true;

        protected Font scaleFont = new Font("Trebuchet MS", 12);

        protected Brush scaleBrush = new SolidBrush(Color.Black);

        protected string numberFormat = "g";

        public Axis(double minimum, double maximum, AxisType type)
        {
            this.minimum = minimum;
            this.maximum = maximum;
            this.type = type;
        }

        /// <summary>
        /// Starts with both bounds at zero, so the range is empty until bounds are set.
        /// </summary>
        public Axis(AxisType type) : this(0, 0, type)
        {
        }

        public bool Autoscaled
        {
            get
            {
                return autoscaled;
            }

            set
            {
                autoscaled = value;
            }
        }

        public bool GridVisible
        {
            get
            {
                return gridVisible;
            }

            set
            {
                gridVisible = value;
            }
        }

        public double Minimum
        {
            get
            {
                return minimum;
            }

            set
            {
                minimum = value;
            }
        }

        public double Maximum
        {
            get
            {
                return maximum;
            }

            set
            {
                maximum = value;
            }
        }

        /// <summary>
        /// Read-only, so Clone(Axis) cannot carry it over; Clone() passes it to the constructor
        /// instead.
        /// </summary>
        public AxisType Type
        {
            get
            {
                return type;
            }
        }

        /// <summary>
        /// The font of the scale's numbers.
        /// </summary>
        public Font ScaleFont
        {
            get
            {
                return scaleFont;
            }

            set
            {
                scaleFont = value;
            }
        }

        /// <summary>
        /// The brush the scale's numbers are drawn with.
        /// </summary>
        public Brush ScaleBrush
        {
            get
            {
                return scaleBrush;
            }

            set
            {
                scaleBrush = value;
            }
        }

        /// <summary>
        /// The .NET numeric format string of the scale's numbers, e.g. "g" or "F2".
        /// </summary>
        public string NumberFormat
        {
            get
            {
                return numberFormat;
            }

            set
            {
                numberFormat = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Title Title
        {
            get
            {
                return title;
            }
        }

        /// <summary>
        /// Returns a copy of the axis, its title included.
        /// </summary>
        public object Clone()
        {
            // Builds a fresh axis of the same type and fills it through Clone(Axis).
            Axis copy = new Axis(type);
            copy.Clone(this);
            return copy;
        }

        /// <summary>
        /// Copies the settings of another axis of the same type into this one.
        /// </summary>
        public void Clone(Axis axis)
        {
            minimum = axis.minimum;
            maximum = axis.maximum;
            gridVisible = axis.gridVisible;
            autoscaled = axis.autoscaled;
            // Font and brush are copied as references, so both axes then share the same objects.
            scaleFont = axis.scaleFont;
            scaleBrush = axis.scaleBrush;
            numberFormat = axis.numberFormat;
            // Copies into this axis's existing Title rather than taking the other one, so the two
            // titles stay separate objects.
            title.Text = axis.title.Text;
            title.Font = axis.title.Font;
            title.Brush = axis.title.Brush;
        }

        /// <summary>
        /// Moves both bounds by whole grid steps, one step being the span divided by gridCount;
        /// positive steps move the range down. E.g. [0, 10] with gridCount 5 and steps 1 gives
        /// shift -2 and [-2, 8].
        /// </summary>
        internal void Scroll(int steps, int gridCount)
        {
            double shift = -steps * (maximum - minimum) / gridCount;
            maximum += shift;
            minimum += shift;
        }

        /// <summary>
        /// Scales the span by 2^steps about its midpoint, which stays fixed: [0, 10] with steps 1
        /// gives center 5 and [-5, 15], with steps -1 it gives [2.5, 7.5].
        /// </summary>
        internal void Zoom(int steps)
        {
            double factor = Math.Pow(2, steps);
            double center = (maximum + minimum) / 2;
            maximum = (maximum - center) * factor + center;
            minimum = (minimum - center) * factor + center;
        }
    }
}
