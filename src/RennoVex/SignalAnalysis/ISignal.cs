using System.Collections;
using System.Collections.Generic;

namespace RennoVex.SignalAnalysis {
    /// <summary>
    /// Defines an interface for discretely sampled signals with an optional
    /// independent variable, usually defined as an extra list of coordinates.
    /// </summary>
    public interface ISignal : IList<double> {
        /// <summary>
        /// Specifies the independent variable (x-axis coordinates).
        /// </summary>
        /// <remarks>
        /// This is a non-modifyable list; to detect the sample index from the
        /// independent variable value, either use code as in FindIndex(x,
        /// closest) or combine BinarySearch() and FindAll() and mind the
        /// possible existence of more than a single sample at this point.
        /// </remarks>
        IList<double> X { get; }

        /// <summary>
        /// Y holds the dependent values, matched to X by sample index. X may contain the same
        /// coordinate more than once, so looking up Y by an X value can return several samples
        /// rather than one.
        /// </summary>
        IList<double> Y { get; }
        
        /// <summary>
        /// Provides the arithmetic mean or average value of this signal.
        /// </summary>
        double Mean { get; }
        
        /// <summary>
        /// Calculates the reciprocal signal of this signal.
        /// </summary>
        /// <returns>
        /// A signal with X coordinates of the reciprocal values of this X
        /// coordinates while the values are the same.
        /// </returns>
        /// <remarks>
        /// ATTENTION: To preserve meaning, the independent variable (X-axis)
        /// samples must both be expressable in different units which are
        /// multiplycative inverses of one another. Examples for that are the
        /// units of time versus frequency, length versus 1/length or cardiac
        /// interval time vs. heart beats per minute.
        /// Please note that calculating the reciprocal of zero values may cause
        /// Infinity or NaN values in the result signal.
        /// </remarks>
        ISignal Reciprocal();
        
        /// <summary>
        /// Subtracts the arithmetic mean of this signal from all its samples.
        /// </summary>
        /// <returns>
        /// A zero-mean version of this signal.
        /// </returns>
        ISignal SubtractMean();
    }
}
