namespace RennoVex.Core
{
    /// <summary>Receives an exception and presents it in expendable detail.</summary>
    public static class ExceptionReporter
    {
        /// <summary>Gets a string containing an elaborate report of the exception object.</summary>
        /// <param name="exception">Exception to report about.</param>
        /// <param name="showStackTrace">Includes stack trace in report.</param>
        /// <returns>String report about the exception.</returns>
        public static string Report(System.Exception exception, bool showStackTrace)
        {
            // The report always starts with the message. Every later section is preceded by the
            // divider line, so sections stay visually separate even when a value spans several
            // lines.
            string report = Labels.Message + ": " + exception.Message + System.Environment.NewLine;
            string divider = "* * *" + System.Environment.NewLine;
            report += divider + Labels.Source + ": "
                + exception.Source + System.Environment.NewLine;
            report += divider + Labels.Method + ": "
                + exception.TargetSite + System.Environment.NewLine;
            // The data section is written only when the exception carries at least one entry. Each
            // entry becomes one "key: value" line, and a null value prints as empty text.
            if (exception.Data != null && exception.Data.Count > 0)
            {
                report += divider + Labels.Data + ":" + System.Environment.NewLine;
                foreach (System.Collections.DictionaryEntry entry in exception.Data)
                {
                    report += entry.Key.ToString() + ": ";
                    report += entry.Value + System.Environment.NewLine;
                }
            }
            // The stack trace goes last. The one-argument overloads leave it out.
            if (showStackTrace)
                report += divider + Labels.StackTrace + ": " 
                    + exception.StackTrace + System.Environment.NewLine;
            return report;
        }
        /// <summary>Gets a string containing an elaborate report of the exception object.</summary>
        /// <param name="exception">Exception to report about.</param>
        /// <returns>String report about the exception.</returns>
        public static string Report(System.Exception exception) { return ExceptionReporter.Report(exception, false); }

        /// <summary>Gets a dialog box with the exception and a default close button.</summary>
        /// <param name="exception">Exception to report about.</param>
        /// <param name="showStackTrace">Includes stack trace in report.</param>
        public static void Show(System.Exception exception, bool showStackTrace)
        {
            // The runtime type name becomes the caption, so the body does not need to repeat it.
            string caption = exception.GetType().ToString();
            System.Windows.Forms.MessageBox.Show(ExceptionReporter.Report(exception, showStackTrace),
                caption, System.Windows.Forms.MessageBoxButtons.OK);
        }
        /// <summary>Gets a dialog box with the exception and a default close button.</summary>
        /// <param name="exception">Exception to report about.</param>
        public static void Show(System.Exception exception) { ExceptionReporter.Show(exception, false); }
    }
}
