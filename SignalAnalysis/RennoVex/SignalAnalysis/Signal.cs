using System;
using System.Collections.Generic;
using RennoVex.Core;

namespace RennoVex.SignalAnalysis
{
    /// <summary>
    /// Implements a signal.
    /// </summary>
    public class Signal : IXmlConvertible
    {
        /// <summary>
        /// Both fields may be null, which is how the default constructor leaves them. Most members
        /// then throw on access, except ToXml, which writes an empty element. The y-values list is
        /// held by reference, so changes through the caller's list show here and the indexer setter
        /// writes into that list.
        /// </summary>
        protected IScale xScale;
        protected IList<double> yValues;

        /// <summary>
        /// Initialises a new instance of the <see cref="Signal"/> class.
        /// </summary>
        /// <param name="xScale">The name of the scale.</param>
        /// <param name="yValues">The values of the </param>
        public Signal(IScale xScale, IList<double> yValues)
        {
            this.xScale = xScale;
            this.yValues = yValues;
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="Signal"/> class.
        /// </summary>
        public Signal() : this(null, null) { }

        /// <summary>
        /// Gets or sets an instance of the <see cref="IScale"/> interface indicating the scale of x-coordinates.
        /// </summary>
        public IScale XScale
        {
            get
            {
                return this.xScale;
            }
            set
            {
                this.xScale = value;
            }
        }

        /// <summary>
        /// Gets or sets an instance of <see cref="IList{T}"/> (T = <see cref="System.Double"/>)
        /// containing the values of the y-coordinates.
        /// </summary>
        public IList<double> YValues
        {
            get
            {
                return this.yValues;
            }
            set
            {
                this.yValues = value;
            }
        }

        /// <summary>
        /// Gets or sets the y-coordinate value of the signal at the specified index.
        /// </summary>
        /// <param name="index">The index of the signal to get or set.</param>
        /// <returns>The value of the y-coordinate.</returns>
        public double this[int index]
        {
            get
            {
                // The index is bounded by the list alone, not by the scale's count.
                return this.yValues[index];
            }
            set
            {
                this.yValues[index] = value;
            }
        }

        /// <summary>
        /// Gets the mean of the <see cref="Signal"/> values.
        /// </summary>
        /// <returns>The mean of the <see cref="Signal"/> values.</returns>
        public double GetMean()
        {
            // An empty signal returns NaN before any division by the zero count.
            if ( this.yValues.Count == 0 )
            {
                return Double.NaN;
            }

            double sum = 0;
            foreach ( double d in this.yValues )
            {
                sum += d;
            }
            return sum / this.yValues.Count;
        }

        /// <summary>
        /// Obtains the <see cref="Signal"/> reciprocal.
        /// </summary>
        /// <returns>The <see cref="Signal"/> reciprocal.</returns>
        public Signal Reciprocal()
        {
            // The result gets its own scale clone and a new array, so it shares nothing with this
            // signal. A zero value yields infinity under IEEE division.
            Signal result = new Signal();
            result.xScale = this.xScale.Clone();
            result.yValues = new double[this.yValues.Count];
            for ( int i = 0; i < this.yValues.Count; i++ )
            {
                result.yValues[i] = 1.0 / this.yValues[i];
            }
            return result;
        }

        /// <summary>
        /// Subtracts the <see cref="Signal"/> mean off all points.
        /// </summary>
        /// <returns>A mean-subtracted <see cref="Signal"/>.</returns>
        public Signal SubtractMean()
        {
            // An empty signal gives a NaN mean and an empty result.
            return this - this.GetMean();
        }

        /// <summary>
        /// Initialises values from an <see cref="System.Xml.XmlElement"/> instance.
        /// </summary>
        /// <param name="xmlElement">A <see cref= "System.Xml.XmlElement "/> instance containing the state of an object of type
        /// <see cref="IXmlConvertible"/>.</param>
        /// <exception cref="System.ArgumentException"><paramref name="xmlElement"/> element is invalid.</exception>
        public void FromXml(System.Xml.XmlElement xmlElement)
        {
            if ( xmlElement.Name != "Signal" )
            {
                throw new ArgumentException("Cannot load Signal data from a different xml element.");
            }
            else
            {
                // With no child nodes the current scale and values stay unchanged. Repeated Scale
                // or Data children overwrite earlier ones in document order.
                if ( xmlElement.HasChildNodes )
                {
                    foreach ( System.Xml.XmlNode node in xmlElement.ChildNodes )
                    {
                        if ( node is System.Xml.XmlElement )
                        {
                            switch ( node.Name )
                            {
                                case "Scale":
                                    // Any type value other than ByBounds is read as
                                    // ScaleByIncrement. A Scale child without a type attribute
                                    // throws because the attribute lookup returns null.
                                    if ( node.Attributes["type"].Value == "ByBounds" )
                                    {
                                        this.xScale = new ScaleByBounds();
                                    }
                                    else
                                    {
                                        this.xScale = new ScaleByIncrement();
                                    }
                                    // The scale parses itself and rejects an element not named
                                    // Scale.
                                    this.xScale.FromXml(node as System.Xml.XmlElement);
                                    break;
                                case "Data":
                                    // The count attribute is not read; the decoded data alone sets
                                    // the length. Base64 decoding ignores the line breaks that
                                    // ToXml inserts.
                                    this.yValues = ConversionTools.GetDoubleList(Convert.FromBase64String(node.InnerXml));
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets a <see cref="XmlElement"/> instance representing the state of an object of type <see cref="IXmlConvertible"/>.
        /// </summary>
        /// <param name="context">A <see cref="XmlDocument"/> object representing the context in which the result will
        /// be added.</param>
        /// <returns>A <see cref="XmlElement"/> instance representing the state of an object of type <see cref="IXmlConvertible"/>.</returns>
        public System.Xml.XmlElement ToXml(System.Xml.XmlDocument context)
        {
            System.Xml.XmlElement xmlElement = context.CreateElement("Signal");
            // A signal missing either its scale or its values is written as an empty Signal
            // element, which FromXml later loads as no change.
            if ( this.xScale == null )
            {
                return xmlElement;
            }
            if ( this.yValues == null )
            {
                return xmlElement;
            }

            System.Xml.XmlElement secondaryNode = this.xScale.ToXml(context);
            xmlElement.AppendChild(secondaryNode);

            secondaryNode = context.CreateElement("Data");
            secondaryNode.SetAttribute("count", this.yValues.Count.ToString());
            secondaryNode.SetAttribute("binaryEncoding", "Base64");
            // The line breaks split long data across lines of the XML. Readers take the length
            // from the decoded data, not from the count attribute.
            secondaryNode.InnerXml = Convert.ToBase64String(ConversionTools.GetBytes(this.yValues), Base64FormattingOptions.InsertLineBreaks);
            xmlElement.AppendChild(secondaryNode);

            return xmlElement;
        }

        /// <summary>
        /// Returns the average <see cref="Signal"/> of an <see cref="IList{T}"/> (T = <see cref="Signal"/>).
        /// </summary>
        /// <param name="signals">An <see cref="IList{T}"/> (T = <see cref="Signal"/>) collection describing the
        /// list of <see cref="Signal"/> added.</param>
        /// <returns>A <see cref="Signal"/> describing the average <see cref="Signal"/> of the collection.</returns>
        public static Signal Average(IList<Signal> signals)
        {
            // A null list throws NullReferenceException explicitly. An empty list throws
            // InvalidOperationException because there is no first signal to take the scale from.
            if ( signals == null )
            {
                throw new NullReferenceException();
            }
            if ( signals.Count < 1 )
            {
                throw new InvalidOperationException("The list of signals is empty.");
            }

            // The first signal fixes the scale and length of the result. Extra values in longer
            // signals are ignored, and shorter signals add only up to their own length. Every
            // position is still divided by the total number of signals. Example: two signals of
            // all ones with lengths 3 and 2 give 1, 1, 0.5.
            Signal result = new Signal(signals[0].XScale.Clone(), new double[signals[0].YValues.Count]);
            for ( int i = 0; i < signals.Count; i++ )
            {
                for ( int j = 0; j < result.yValues.Count && j < signals[i].yValues.Count; j++ )
                {
                    result[j] += signals[i][j];
                }
            }

            return result / signals.Count;
        }

        /// <summary>
        /// Normalises a <see cref="Signal"/> values.
        /// </summary>
        /// <param name="signal">A <see cref="Signal"/> object to normalise.</param>
        /// <returns>An normalised <see cref="Signal"/>.</returns>
        public static Signal Normalise(Signal signal)
        {
            // The minimum starts at double.MaxValue and the maximum at double.MinValue, the most
            // negative finite double, so the first value replaces both. NaN values fail both
            // comparisons and are skipped. Example: 2, 4, 6 give minimum 2, distance 4 and result
            // 0, 0.5, 1. For an empty signal the distance is not positive, the factor is 1 and the
            // result is empty.
            double minValue = double.MaxValue;
            double maxValue = double.MinValue;
            double valueDistance;
            // Finds the minimum and maximum values.
            for ( int i = 0; i < signal.YValues.Count; i++ )
            {
                if ( signal[i] < minValue )
                {
                    minValue = signal[i];
                }
                if ( signal[i] > maxValue )
                {
                    maxValue = signal[i];
                }
            }
            valueDistance = maxValue - minValue;
            // Shift all values by the minumum value; a flat signal becomes all zeros.
            return (valueDistance > 0 ? 1.0 / valueDistance : 1.0) * (signal - minValue);
        }

        /// <summary>
        /// Reverses the sign of a <see cref="Signal"/>.
        /// </summary>
        /// <param name="signal">The <see cref="Signal"/> to reverse the sign.</param>
        /// <returns>The <see cref="Signal"/> with a reversed sign.</returns>
        public static Signal operator -(Signal signal)
        {
            Signal result = new Signal();
            // Like every operator here, the result gets a cloned scale and a new array, so the
            // operand is never modified. A null scale or null values throw.
            result.xScale = signal.xScale.Clone();
            result.yValues = new double[signal.yValues.Count];
            for ( int i = 0; i < signal.yValues.Count; i++ )
            {
                result.yValues[i] = -signal.yValues[i];
            }

            return result;
        }

        /// <summary>
        /// Sums a <see cref="Signal"/> to a <see cref="System.Double"/>.
        /// </summary>
        /// <param name="signal">The <see cref="Signal"/> to sum.</param>
        /// <param name="d">The <see cref="System.Double"/> to sum.</param>
        /// <returns>A <see cref="Signal"/> containing the sum of both objects.</returns>
        public static Signal operator +(Signal signal, double d)
        {
            Signal result = new Signal();
            result.xScale = signal.xScale.Clone();
            result.yValues = new double[signal.yValues.Count];
            for ( int i = 0; i < signal.yValues.Count; i++ )
            {
                result.yValues[i] = signal[i] + d;
            }

            return result;
        }

        /// <summary>
        /// Sums a <see cref="System.Double"/> to a <see cref="Signal"/>.
        /// </summary>
        /// <param name="d">The <see cref="System.Double"/> to sum.</param>
        /// <param name="signal">The <see cref="Signal"/> to sum.</param>
        /// <returns>A <see cref="Signal"/> containing the sum of both objects.</returns>
        public static Signal operator +(double d, Signal signal)
        {
            // Addition is implemented in one order only, so both orders share one loop.
            return signal + d;
        }

        /// <summary>
        /// Subtracts a <see cref="System.Double"/> from a <see cref="Signal"/>.
        /// </summary>
        /// <param name="signal">The <see cref="Signal"/> to subtract.</param>
        /// <param name="d">The <see cref="System.Double"/> to subtract.</param>
        /// <returns>A <see cref="Signal"/> containing the difference of both objects.</returns>
        public static Signal operator -(Signal signal, double d)
        {
            // Subtraction reuses addition with the negated scalar.
            return signal + (-d);
        }

        /// <summary>
        /// Subtracts a <see cref="Signal"/> from a <see cref="System.Double"/>.
        /// </summary>
        /// <param name="d">The <see cref="System.Double"/> to subtract.</param>
        /// <param name="signal">The <see cref="Signal"/> to subtract.</param>
        /// <returns>A <see cref="Signal"/> containing the difference of both objects.</returns>
        public static Signal operator -(double d, Signal signal)
        {
            // This builds an intermediate negated signal before adding. Example: 10 - [1, 3] gives
            // [9, 7].
            return d + (-signal);
        }

        /// <summary>
        /// Multiplies a <see cref="System.Double"/> by a <see cref="Signal"/> object.
        /// </summary>
        /// <param name="d">The <see cref="System.Double"/> to multiply.</param>
        /// <param name="signal">The <see cref="Signal"/> to multiply.</param>
        /// <returns>A <see cref="Signal"/> containing the product of both objects.</returns>
        public static Signal operator *(double d, Signal signal)
        {
            Signal result = new Signal();
            result.xScale = signal.xScale.Clone();
            result.yValues = new double[signal.yValues.Count];
            for ( int i = 0; i < signal.yValues.Count; i++ )
            {
                result.yValues[i] = signal[i] * d;
            }

            return result;
        }

        /// <summary>
        /// Multiplies a <see cref="Signal"/> by a <see cref="System.Double"/> object.
        /// </summary>
        /// <param name="signal">The <see cref="Signal"/> to multiply.</param>
        /// <param name="d">The <see cref="System.Double"/> to multiply.</param>
        /// <returns>A <see cref="Signal"/> containing the product of both objects.</returns>
        public static Signal operator *(Signal signal, double d)
        {
            // Both orders of multiplication share the one loop above.
            return d * signal;
        }

        /// <summary>
        /// Divides a <see cref="Signal"/> by a <see cref="System.Double"/> object.
        /// </summary>
        /// <param name="signal">The <see cref="Signal"/> dividend.</param>
        /// <param name="d">The <see cref="System.Double"/> divisor.</param>
        /// <returns>A <see cref="Signal"/> containing the quotient of both objects.</returns>
        public static Signal operator /(Signal signal, double d)
        {
            Signal result = new Signal();
            result.xScale = signal.xScale.Clone();
            result.yValues = new double[signal.yValues.Count];
            for ( int i = 0; i < signal.yValues.Count; i++ )
            {
                // Division by zero follows IEEE rules: nonzero values become infinite and zero
                // values become NaN.
                result.yValues[i] = signal[i] / d;
            }

            return result;
        }

        /// <summary>
        /// Divides a <see cref="Signal"/> by a <see cref="System.Double"/> object.
        /// </summary>
        /// <param name="dividend">The <see cref="System.Double"/> dividend.</param>
        /// <param name="signal">The <see cref="Signal"/> divisor.</param>
        /// <returns>A <see cref="Signal"/> containing the quotient of both objects.</returns>
        public static Signal operator /(double dividend, Signal signal)
        {
            // Multiplying by the reciprocal rounds twice, so results can differ in the last digit
            // from dividing directly. Zero entries give infinity times the dividend, which is NaN
            // when the dividend is zero.
            return dividend * signal.Reciprocal();
        }
    }
}
