namespace RennoVex.Core
{
    /// <summary>Writes complex data using user-defined complex representation.</summary>
    public class ComplexTextWriter : DataTextWriter
    {
        /// <summary>
        /// The path-only constructor sets this to AbsoluteValue. It can be changed between
        /// WriteData calls, and each call uses the value current at the time.
        /// </summary>
        protected ComplexRepresentation representation;

        /// <summary>Initializes a new instance of ComplexTextWriter tied to stream.</summary>
        /// <param name="stream">Writable stream to write to.</param>
        /// <param name="representation">Complex numbers representation.</param>
        public ComplexTextWriter(System.IO.Stream stream, ComplexRepresentation representation) 
            : base(stream)
        {
            this.representation = representation;
        }
        /// <summary>Initializes a new instance of ComplexTextWriter for the file encoded in UTF-8 with given path.</summary>
        /// <param name="path">File to create or append to.</param>
        /// <param name="append">Concatenation flag.</param>
        /// <param name="representation">Complex numbers representation.</param>
        public ComplexTextWriter(string path, bool append, ComplexRepresentation representation)
            : base(path, append)
        {
            this.representation = representation;
        }
        /// <summary>Initializes a new instance of ComplexTextWriter for the file encoded in UTF-8 with given path.</summary>
        /// <param name="path">File to create or append to.</param>
        /// <param name="representation">Complex numbers representation.</param>
        public ComplexTextWriter(string path, ComplexRepresentation representation) : this(path, false, representation) { }
        /// <summary>Initializes a new instance of ComplexTextWriter for the file encoded in UTF-8 with given path.</summary>
        /// <param name="path">File to create.</param>
        public ComplexTextWriter(string path) : this(path, false, ComplexRepresentation.AbsoluteValue) { }
        /// <summary>Gets or sets the complex numbers representation.</summary>
        public ComplexRepresentation Representation
        {
            get { return this.representation; }
            set { this.representation = value; }
        }

        /// <summary>Writes complex data and headers.
        /// Headers start with '#' character and give the general
        /// names for data matrix columns in order to be characterized.</summary>
        /// <param name="header">Instrument parameters header.</param>
        /// <param name="data">Data array of columns.</param>
        public void WriteAll(System.Collections.Generic.List<string> header, Mathematics.Complex[][] data)
        {
            // The header goes out first, so its '#' lines come before any data rows in the output.
            this.WriteHeader(header);
            this.WriteData(data);
        }
        /// <summary>Writes complex data at user-defined representation.</summary>
        /// <param name="data">Matrix of complex data.</param>
        public void WriteData(Mathematics.Complex[][] data)
        {
            // Null, empty, or a first row with no elements writes nothing. Every row must hold at
            // least one element, because element 0 of each row is read before the separator loop.
            if (data != null && data.Length > 0 && data[0].Length > 0)
            {
                string line = string.Empty;
                // Each row of data becomes one text line with its values joined by the separator
                // and no trailing separator. A representation other than the four handled here
                // writes nothing.
                switch (this.representation)
                {
                    case ComplexRepresentation.AbsoluteValue:
                        for (int i = 0; i < data.Length; i++)
                        {
                            // Only the magnitude is written, so 3+4i appears as 5 and the phase is
                            // lost.
                            line = data[i][0].Abs().ToString(this.formatString);
                            for (int j = 1; j < data[i].Length; j++)
                                line += this.separator + data[i][j].Abs().ToString(this.formatString);
                            this.WriteLine(line);
                        }
                        break;
                    case ComplexRepresentation.Imaginary:
                        for (int i = 0; i < data.Length; i++)
                        {
                            // Only the imaginary part is written, so 3+4i appears as 4.
                            line = (data[i][0].Im).ToString(this.formatString);
                            for (int j = 1; j < data[i].Length; j++)
                                line += this.separator + data[i][j].Im.ToString(this.formatString);
                            this.WriteLine(line);
                        }
                        break;
                    case ComplexRepresentation.Real:
                        for (int i = 0; i < data.Length; i++)
                        {
                            // Only the real part is written, so 3+4i appears as 3.
                            line = (data[i][0].Re).ToString(this.formatString);
                            for (int j = 1; j < data[i].Length; j++)
                                line += this.separator + data[i][j].Re.ToString(this.formatString);
                            this.WriteLine(line);
                        }
                        break;
                    case ComplexRepresentation.RealImaginary:
                        for (int i = 0; i < data.Length; i++)
                        {
                            // Both parts are written through the Complex formatting with the same
                            // format string, so the text for one cell depends on that overload.
                            line = data[i][0].ToString(this.formatString);
                            for (int j = 1; j < data[i].Length; j++)
                                line += this.separator + data[i][j].ToString(this.formatString);
                            this.WriteLine(line);
                        }
                        break;
                }
            }
        }
    }
}
