/*
 * Two directions, Down and Up, in which a level can be crossed.
 */
namespace Noise.DataAcquisition
{
    public enum LevelCrossingDirection
    {
        Down,
        Up
    }
}
