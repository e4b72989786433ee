using System;
using System.Windows.Forms;

namespace RennoVex.Controls
{
    public static class ControlExtensions
    {
        /// <summary>
        /// Invoke is synchronous, so a worker thread waits until the refresh is done. The nested
        /// call runs on the UI thread, where InvokeRequired is false, so it ends in Refresh.
        /// </summary>
        public static void ThreadSafeRefresh(this Control control)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(new MethodInvoker(() => { control.ThreadSafeRefresh(); }));
            }
            else
            {
                control.Refresh();
            }
        }

        /// <summary>
        /// Binds a property of the control to a member of a data source, replacing the control's bindings.
        /// </summary>
        public static void SetDataBinding(this Control control, string propertyName, object dataSource, string dataMember)
        {
            control.SetDataBinding(propertyName, dataSource, dataMember, string.Empty);
        }

        /// <summary>
        /// Binds a property of the control to a member of a data source, shown with a format string.
        /// </summary>
        public static void SetDataBinding(this Control control, string propertyName, object dataSource, string dataMember, string formatString)
        {
            // Releasing first leaves this as the control's only binding, which the editor code
            // relies on when it reads DataBindings[0].
            control.ReleaseDataBindings();
            // Formatting is enabled and the source is written on validation, so a handler that
            // needs the value sooner must call WriteValue.
            control.DataBindings.Add(propertyName, dataSource, dataMember, true, DataSourceUpdateMode.OnValidation, null, formatString);
        }

        /// <summary>
        /// Clears the control's bindings.
        /// </summary>
        public static void ReleaseDataBindings(this Control control)
        {
            // Mono leaves a cleared binding hooked to the control's validation: let it write nothing more.
            foreach (Binding binding in control.DataBindings)
            {
                binding.DataSourceUpdateMode = DataSourceUpdateMode.Never;
            }
            control.DataBindings.Clear();
        }

        /// <summary>
        /// Writes the values of the control's bound properties to their data sources.
        /// </summary>
        public static void WriteBindings(this Control control)
        {
            foreach (Binding binding in control.DataBindings)
            {
                binding.WriteValue();
            }
        }

        /// <summary>
        /// Shortens a text with an ellipsis "..." so that it fits the width of the control in its font.
        /// </summary>
        public static string GetCompactString(this Control control, string text, EllipsisFormat format)
        {
            // A null or empty text, or the None format, comes back unchanged.
            if (string.IsNullOrEmpty(text) || format == EllipsisFormat.None)
            {
                return text;
            }

            const string ellipsis = "...";
            Func<string, bool> fits = s => TextRenderer.MeasureText(s, control.Font).Width <= control.Width;
            if (fits(text))
            {
                return text;
            }

            // End keeps the start of the text, Start keeps its end, both (Middle) keep each end.
            bool start = (format & EllipsisFormat.Start) != 0;
            bool end = (format & EllipsisFormat.End) != 0;
            // Example: "abcdefgh" with Middle splits at 4 into "abcd" and "efgh". End puts
            // everything on the left and Start everything on the right.
            int split = start ? (end ? text.Length / 2 : 0) : text.Length;
            string left = text.Substring(0, split), right = text.Substring(split);
            // Each pass drops one character from the longer side, the left one on a tie. If both
            // sides run out, only "..." is returned, even if that is still too wide.
            while (left.Length + right.Length > 0 && !fits(left + ellipsis + right))
            {
                if (left.Length >= right.Length)
                {
                    left = left.Substring(0, left.Length - 1);
                }
                else
                {
                    right = right.Substring(1);
                }
            }

            // Word only cuts the left part back to its last space, and not when the space is at
            // index 0. The result can only get shorter.
            if ((format & EllipsisFormat.Word) != 0 && left.LastIndexOf(' ') > 0)
            {
                left = left.Substring(0, left.LastIndexOf(' '));
            }

            return left + ellipsis + right;
        }

        /// <summary>
        /// Tells whether a string is a numeric format string that .NET accepts.
        /// </summary>
        public static bool IsValidNumericFormatString(this string format)
        {
            try
            {
                // The format is checked by formatting a double in the current culture. It counts
                // as valid exactly when no FormatException is thrown.
                1.5.ToString(format);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
