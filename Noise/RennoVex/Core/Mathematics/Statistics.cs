/*
 * Fits a least-squares line to paired x and y samples in two passes: first the means, then
 * centered sums that give the slope, the intercept and the squared correlation coefficient.
 */
namespace RennoVex.Core.Mathematics
{
    /// <summary>Provides statistical functions.</summary>
    public static class Statistics
    {
        /// <summary>Gets a linear fit for (x,y) pairs with the regression method.</summary>
        /// <param name="xValues">List of values at xx axis.</param>
        /// <param name="yValues">List of values at yy axis.</param>
        /// <returns>Linear Fit Results object.</returns>
        public static LinearFitResults GetLinearFit(System.Collections.Generic.IList<double> xValues, System.Collections.Generic.IList<double> yValues)
        {
            if (xValues == null || yValues == null)
                throw new System.NullReferenceException("The fit cannot be performed: at least one of the sequences is a null reference.");
            // The sequences are paired by index, so a length mismatch is rejected before any
            // summing.
            if (xValues.Count != yValues.Count)
                throw new System.InvalidOperationException("The fit cannot be performed: the numbers of points in the sequences differ.");
            double sumA = 0.0, sumB = 0.0;
            double covariance = 0.0, varianceX = 0.0, varianceY = 0.0;
            double meanX, meanY, x, y, rSquare;
            int count = xValues.Count;
            LinearFitResults linearFitResults = new LinearFitResults();
            for (int index = 0; index < count; ++index)
            {
                sumA += xValues[index];
                sumB += yValues[index];
            }
            // With zero points both means become 0/0, which is NaN, and every result is NaN.
            meanX = sumA / (double)count;
            meanY = sumB / (double)count;
            sumA = 0.0;
            sumB = 0.0;
            for (int index = 0; index < count; ++index)
            {
                x = xValues[index];
                y = yValues[index];
                // Summing xy minus meanX·meanY over n points gives Σ(x−meanX)(y−meanY), so the
                // slope is Sxy/Sxx; for x={0,1,2}, y={1,3,5}: sumA=4, sumB=2, slope 2, intercept
                // 1.
                sumA += x * y - meanX * meanY;
                sumB += x * x - meanX * meanX;
                covariance += (x - meanX) * (y - meanY);
                varianceX += (x - meanX) * (x - meanX);
                varianceY += (y - meanY) * (y - meanY);
            }
            // If all x values are equal, sumB is zero and the slope is infinite or NaN.
            linearFitResults.Slope = sumA / sumB;
            // If all y values are equal, varianceY is zero and r² becomes NaN.
            rSquare = covariance * covariance / (varianceX * varianceY);
            linearFitResults.RSquare = rSquare;
            linearFitResults.Intercept = meanY - linearFitResults.Slope * meanX;
            return linearFitResults;
        }
    }
}
