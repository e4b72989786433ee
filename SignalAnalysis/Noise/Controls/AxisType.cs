/*
 * Names the two axes, X and Y, that these controls refer to.
 */
namespace Noise.Controls
{
    public enum AxisType
    {
        X,
        Y,
    }
}
