/*
 * Extends a list of double-to-double mappings with capacity, point spacing, a sync object and
 * lookup by x. It also loads in bulk from paired arrays or from y values with a start x and step,
 * and reports bounds.
 */
using System.Diagnostics.CodeAnalysis;
using RennoVex.Mathematics;

namespace RennoVex.Controls
{
    public interface IMappingList : System.Collections.Generic.IList<Mapping<double, double>>
    {
        int Capacity { set; get; }

        PointSpacing PointSpacing { set; get; }

        object SyncRoot { get; }

        void Add(double x, double y);

        int IndexOf(double x);

        void SetItems(double[] x, double[] y);

        void SetItems(double[] y, double x0, double dx);

        bool UpdateBounds(out double xMinimum, out double xMaximum, out double yMinimum, out double yMaximum);
    }
}
