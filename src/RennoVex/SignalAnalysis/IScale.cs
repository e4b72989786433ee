using System;
using System.Collections.Generic;

namespace RennoVex.SignalAnalysis {
    /// <summary>
    /// Defines a scale as a linear sequence of numeric values which may be the
    /// time scale of a numerical signal or similar.
    /// </summary>
    public interface IScale : IXmlConvertible {
        /// <summary>
        /// Specifies the number n of values in this scale. A linear scale will
        /// then have the value StartValue+Increment*n as its nth value.
        /// </summary>
        int Count { get; set; }
        
        /// <summary>
        /// The name of this scale.
        /// </summary>
        string Name { get; set; }
        
        /// <summary>
        /// The unit of this scale. Empty unit means dimensionless.
        /// </summary>
        string Unit { get; set; }
        
        /// <summary>
        /// The value of the first scale value.
        /// </summary>
        double StartValue { get; set; }
        
        /// <summary>
        /// The end value of this scale.
        /// </summary>
        double EndValue { get; }
        
        /// <summary>
        /// The numeric increment of this interval.
        /// </summary>
        double Increment { get; }
        
        /// <summary>
        /// This is a convenience property somewhat replicating IList&lt;double&gt;
        /// behaviour for non-modifiable lists.
        /// </summary>
        /// <param name="index">
        /// The index of the actual value to retrieve. This may not exceed the
        /// value of Count or Values.Count or throw an IndexOutOfRangeException.
        /// </param>
        /// <value>
        /// The scale value at the specified index or its calculated value.
        /// </value>
        double this[int index] { get; }

        /// <summary>
        /// Specifies the entire range of values as a IList&lt;double&gt;. This
        /// list shall be an evenly spaced sequence of numbers in its ordering.
        /// </summary>
        IList<double> Values { get; }

        /// <summary>
        /// Only a getter is exposed, so each implementation fixes whether its scale is logarithmic.
        /// The Count remark gives StartValue+Increment*n for the nth value of a linear scale, e.g.
        /// 0+0.5*4 = 2 for n = 4. When this flag is set, read values through the indexer or Values
        /// instead of recomputing them with that formula.
        /// </summary>
        bool IsLogarithmic { get; }
    
        /// <summary>
        /// Creates a copy of this scale.
        /// </summary>
        /// <returns>
        /// Returns an exact copy of this scale with all values, units, etc.
        /// </returns>
        IScale Clone();
    }
}
