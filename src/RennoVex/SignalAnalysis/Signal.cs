/*
 * Holds a sampled signal as an x-axis scale plus a list of y-values, and provides arithmetic,
 * averaging, normalisation and XML round-tripping over it. The operators, Reciprocal,
 * SubtractMean, Average and Normalise each return a new Signal with a cloned scale and a fresh
 * array, so their operands are left unchanged. Several operators are defined through others:
 * subtraction is addition of a negation, and dividing a number by a signal uses the reciprocal.
 * ToXml writes the form that FromXml reads back.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using RennoVex.Mathematics;

namespace RennoVex.SignalAnalysis
{
    [Obsolete("Use ScaledSignal instead.")]
    public class Signal : IXmlConvertible
    {
        protected IScale xScale;
        protected IList<double> yValues;

        /// <summary>
        /// Stores both references as given, so later changes the caller makes to the list show
        /// through this signal.
        /// </summary>
        public Signal(IScale xScale, IList<double> yValues)
        {
            this.xScale = xScale;
            this.yValues = yValues;
        }

        /// <summary>
        /// Leaves scale and values null; GetMean, Reciprocal and the operators need them set first,
        /// while ToXml then writes an empty element.
        /// </summary>
        public Signal() : this(null, null) { }

        public IScale XScale { get { return xScale; } set { xScale = value; } }
        public IList<double> YValues { get { return yValues; } set { yValues = value; } }

        public double this[int index] { get { return yValues[index]; } set { yValues[index] = value; } }

        public double GetMean()
        {
            if (yValues.Count == 0) return double.NaN;

            // Example: [1, 2, 6] sums to 9 and gives a mean of 3.
            double mean = 0.0;
            foreach (double y in yValues)
            {
                mean += y;
            };
            mean /= yValues.Count;
            return mean;
        }

        public Signal Reciprocal()
        {
            var reciprocal = new Signal();
            reciprocal.xScale = xScale.Clone();
            // A zero y-value becomes an infinity under IEEE division rather than throwing.
            reciprocal.yValues = new double[yValues.Count];
            for (int i = 0; i < yValues.Count; i++) reciprocal.yValues[i] = 1.0 / yValues[i];
            return reciprocal;
        }

        /// <summary>
        /// Example: [1, 2, 6] has mean 3 and becomes [-2, -1, 3].
        /// </summary>
        public Signal SubtractMean() { return this - GetMean(); }

        #region IXmlConvertible Members

        public void FromXml(XmlElement xmlElement)
        {
            // Only an element named exactly Signal is accepted; one without children leaves the
            // current scale and values untouched.
            if (xmlElement.Name != "Signal") throw new ArgumentException("Cannot load Signal data from a different xml element.");
            if (!xmlElement.HasChildNodes) return;
            
            foreach (XmlNode child in xmlElement.ChildNodes)
            {
                if (!(child is XmlElement)) continue;
                switch (((XmlElement)child).Name)
                {
                    case "Scale":
                        // Any type value other than ByBounds falls back to ScaleByIncrement, and
                        // the chosen scale then reads its own settings from the same element.
                        if (child.Attributes["type"].Value == "ByBounds")
                        {
                            xScale = new ScaleByBounds();
                        }
                        else
                        {
                            xScale = new ScaleByIncrement();
                        };
                        xScale.FromXml(child as XmlElement);
                        break;
                    case "Data":
                        // Decodes the Base64 text that ToXml wrote; the count attribute is not
                        // consulted here.
                        yValues = ConversionTools.GetDoubleList(Convert.FromBase64String(child.InnerXml));
                        break;
                };
            };
        }

        public XmlElement ToXml(XmlDocument context)
        {
            var xmlElement = context.CreateElement("Signal");
            // With either part missing an empty Signal element is written, which FromXml reads
            // back as no change.
            if (xScale == null || yValues == null) return xmlElement;

            var currentNode = xScale.ToXml(context);
            xmlElement.AppendChild(currentNode);

            currentNode = context.CreateElement("Data");
            currentNode.SetAttribute("count", yValues.Count.ToString());
            currentNode.SetAttribute("binaryEncoding", "Base64");
            // Values are stored as Base64 of their bytes, with the framework inserting a line
            // break every 76 characters.
            currentNode.InnerXml = Convert.ToBase64String(ConversionTools.GetBytes(yValues), Base64FormattingOptions.InsertLineBreaks);
            xmlElement.AppendChild(currentNode);

            return xmlElement;
        }

        #endregion "IXmlConvertible Members"

        #region Static Members

        public static Signal Average(IList<Signal> signals)
        {
            // A null list throws NullReferenceException and an empty list throws
            // InvalidOperationException.
            if (signals == null) throw new NullReferenceException();
            if (signals.Count < 1) throw new InvalidOperationException("The list of signals is empty.");

            // The result takes its scale and length from the first signal, and each signal adds
            // only up to the shorter length, but the sum is still divided by the full count;
            // example: [1,2,3] and [3,4] sum to [4,6,3] and give [2,3,1.5].
            var average = new Signal(signals[0].XScale.Clone(), new double[signals[0].YValues.Count]);
            for (int k = 0; k < signals.Count; k++) for (int i = 0; i < average.yValues.Count && i < signals[k].yValues.Count; i++) average[i] += signals[k][i];
            return average / signals.Count;
        }

        public static Signal Normalise(Signal signal)
        {
            // Starting at the opposite extremes lets the first sample replace both.
            double min = double.MaxValue;
            double max = double.MinValue;
            for (int i = 0; i < signal.YValues.Count; i++)
            {
                if (signal[i] < min) min = signal[i];
                if (signal[i] > max) max = signal[i];
            };

            double range = max - min;
            // Maps the samples linearly onto 0 to 1; example: [2,4,6] has min 2 and range 4 and
            // gives [0,0.5,1]. A constant signal has range 0, so the factor is 0 and every value
            // becomes 0.
            return (range > 0 ? 1.0 / range : 0) * (signal - min);
        }

        #region Unary Operations

        public static Signal operator -(Signal signal)
        {
            var result = new Signal();
            result.xScale = signal.xScale.Clone();
            result.yValues = new double[signal.yValues.Count];
            for (int i = 0; i < signal.yValues.Count; i++) result.yValues[i] = -signal.yValues[i];
            return result;
        }

        #endregion Unary Operations

        #region Binary Operations With Double as Right Hand Side Operand

        public static Signal operator +(Signal signal, double d)
        {
            var result = new Signal();
            result.xScale = signal.xScale.Clone();
            result.yValues = new double[signal.yValues.Count];
            for (int i = 0; i < signal.yValues.Count; i++) result.yValues[i] = signal[i] + d;
            return result;
        }

        public static Signal operator +(double d, Signal signal) { return signal + d; }
        public static Signal operator -(Signal signal, double d) { return signal + (-d); }
        /// <summary>
        /// Example: 5 - [1,2] is computed as 5 + [-1,-2] = [4,3].
        /// </summary>
        public static Signal operator -(double d, Signal signal) { return d + (-signal); }

        public static Signal operator *(double d, Signal signal)
        {
            var result = new Signal();
            result.xScale = signal.xScale.Clone();
            result.yValues = new double[signal.yValues.Count];
            for (int i = 0; i < signal.yValues.Count; i++) result.yValues[i] = signal[i] * d;
            return result;
        }

        public static Signal operator *(Signal signal, double d) { return d * signal; }

        public static Signal operator /(Signal signal, double d)
        {
            var result = new Signal();
            result.xScale = signal.xScale.Clone();
            result.yValues = new double[signal.yValues.Count];
            for (int i = 0; i < signal.yValues.Count; i++) result.yValues[i] = signal[i] / d;
            return result;
        }

        /// <summary>
        /// Example: 6 / [2,3] = 6 * [0.5, 0.333...] = [3,2].
        /// </summary>
        public static Signal operator /(double d, Signal signal) { return d * signal.Reciprocal(); }

        #endregion "Binary Operations With Double as Right Hand Side Operand"

        #endregion "Static Members"
    }
}
