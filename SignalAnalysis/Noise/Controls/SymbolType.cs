/*
 * Lists symbol shapes; None, listed first, is the enum's default value.
 */
namespace Noise.Controls
{
    public enum SymbolType
    {
        None,
        Circle,
        Cross,
        Diamond,
        DownTriangle,
        Square,
        UpTriangle,
    }
}
