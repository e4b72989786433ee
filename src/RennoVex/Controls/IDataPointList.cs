using System.Collections.Generic;

namespace RennoVex.Controls
{
    /// <summary>
    /// A list of double points with bulk setters, x-range queries and bounds, and SyncRoot for
    /// locking when the list is shared.
    /// </summary>
    public interface IDataPointList : IList<Point<double>>
    {
        void Add(double x, double y);
        /// <summary>
        /// Gets the points in the point collection that are inside the specified x-coordinate range, inclusively.
        /// </summary>
        /// <param name="xMinimum">Minimum x-value.</param>
        /// <param name="xMaximum">Maximum x-value.</param>
        /// <returns>The points inside the specified range.</returns>
        /// <remarks>The order by which the points were stored is maintained in the returned list.</remarks>
        List<Point<double>> GetPointsInRange(double xMinimum, double xMaximum);
        /// <summary>
        /// These overloads set all points at once, either from x and y arrays or from y values with
        /// a start and a step.
        /// </summary>
        void SetItems(double[] x, double[] y);
        void SetItems(double[] y, double x0, double dx);
        void SetItems(double[] y, double x0, double dx, int maxPoints);
        /// <summary>
        /// Updates the local values of minimum and maximum x and y coordinates among all the points in the collection.
        /// </summary>
        bool UpdateBounds(out double xMinimum, out double xMaximum, out double yMinimum, out double yMaximum);

        /// <summary>
        /// Gets a value indicating whether it is safe to perform quicker methods that behave properly only for monotonically increasing x-values.
        /// </summary>
        bool AssumeXMonotonicity { get; }
        int Capacity { get; set; }

        object SyncRoot { get; }
    }
}
