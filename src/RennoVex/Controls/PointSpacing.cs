/*
 * Two choices, Even or Uneven, for how points are spaced.
 */
using System.Diagnostics.CodeAnalysis;
using RennoVex.Mathematics;

namespace RennoVex.Controls
{
    public enum PointSpacing
    {
        Even,
        Uneven,
    }
}
