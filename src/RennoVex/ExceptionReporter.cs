/*
 * Turns an exception into readable text and can show it in a message box. Report lists message,
 * source, throwing method, any Data entries and optionally the stack trace, with a "* * *" line
 * between sections; Show puts that text in a box titled with the exception's type name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace RennoVex
{
    public static class ExceptionReporter
    {
        public static string Report(Exception exception, bool showStackTrace)
        {
            string report = "Message: " + exception.Message + Environment.NewLine;

            report += "* * *" + Environment.NewLine;
            report += "Source: " + exception.Source + Environment.NewLine;

            report += "* * *" + Environment.NewLine;
            report += "Method: " + exception.TargetSite + Environment.NewLine;

            // The Data section appears only when entries exist, such as the expected and received
            // x values DataPoint attaches.
            if (exception.Data != null && exception.Data.Count > 0)
            {
                report += "* * *" + Environment.NewLine + "Data:" + Environment.NewLine;
                foreach (DictionaryEntry entry in exception.Data)
                {
                    report += entry.Key.ToString() + ": ";
                    // The value is joined by string concatenation, so a null value prints as empty
                    // text.
                    report += entry.Value + Environment.NewLine;
                }
            }

            // The stack trace is left out unless asked for, which is what the one-argument
            // overloads do.
            if (showStackTrace)
            {
                report += "* * *" + Environment.NewLine;
                report += "Stack trace: " + exception.StackTrace + Environment.NewLine;
            }

            return report;
        }

        public static string Report(Exception exception)
        {
            return Report(exception, false);
        }

        public static void Show(Exception exception, bool showStackTrace)
        {
            string title = exception.GetType().ToString();

            MessageBox.Show(Report(exception, showStackTrace), title,
                MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        public static void Show(Exception exception)
        {
            Show(exception, false);
        }
    }
}
