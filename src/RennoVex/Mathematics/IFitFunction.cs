namespace RennoVex.Mathematics {
    /// <summary>
    /// The IFitFunction interface is a generic abstraction of a mathematical
    /// function that can be used in a fit. The fit operation can change its
    /// parameters using the values returned by calling this instance.
    /// </summary>
    public interface IFitFunction {
        /// <summary>
        /// The vector of parameter, i.e. the numeric values used as the shape
        /// and location directives of the function.
        /// </summary>
        double[] Parameters { get; set; }
        
        /// <summary>
        /// Returns the matrix of derivatives of expected y with respect to the
        /// parameters. This matrix is called jacobian or, in numerical
        /// mathematics, synonymously sensitivity.
        /// </summary>
        /// <param name="x">
        /// The vector of independant coordinates relative to a dependant
        /// discrete function defined over these independant coordinates.
        /// </param>
        /// <param name="y">
        /// The vector of dependant values as the range of the discrete
        /// function. The values of this vector must be interpolated using
        /// this instance.
        /// </param>
        /// <returns>
        /// The jacobian matrix 
        /// </returns>
        double[][] GetJacobian(double[] x, double[] y);
        
        /// <summary>
        /// Returns a vector of residuals, defined as
        /// 
        /// y - f( p<sub>1</sub>, p<sub>2</sub>, ..., p<sub>i</sub>; x )
        /// 
        /// where y and x are the function arguments, f is this function and
        /// (p<sub>1</sub>, p<sub>2</sub>, ..., p<sub>i</sub>) is the parameter
        /// vector of this function.
        /// </summary>
        /// <param name="x">
        /// The vector of x coordinates of the data points to fit.
        /// </param>
        /// <param name="y">
        /// The vector of y coordinates of the data points to fit.
        /// </param>
        /// <returns>
        /// A vector of the same length as the parameters of this function or
        /// simply of the same length as the x or y vectors.
        /// </returns>
        double[] GetResiduals(double[] x, double[] y);

        /// <summary>
        /// Returns the value of this function for a given x value.
        /// </summary>
        /// <param name="x">
        /// The argument of this function.
        /// </param>
        /// <returns>
        /// The value of this function for a given arguemnt x.
        /// </returns>
        double GetValue(double x);
        
        /// <summary>
        /// Returns a vector of values for an argument vector.
        /// </summary>
        /// <param name="x">
        /// A vector of doubles for the arguments of this function.
        /// </param>
        /// <returns>
        /// A vector of doubles expected to be of the same length as x.
        /// </returns>
        double[] GetValues(double[] x);
    }
}
