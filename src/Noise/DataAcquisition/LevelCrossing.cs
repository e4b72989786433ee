/*
 * A time/value point where a signal crossed the detector level, tagged Up or Down, with X holding
 * the interpolated time and Y the value.
 */
using RennoVex.Mathematics;

namespace Noise.DataAcquisition
{
    public class LevelCrossing : Mapping<double, double>
    {
        #region Instance Fields
        protected LevelCrossingDirection direction;
        #endregion

        public LevelCrossing(double x, double y, LevelCrossingDirection direction) : base(x, y)
        {
            this.direction = direction;
        }

        #region Instance Properties

        public LevelCrossingDirection Direction { get { return direction; } }
        #endregion
    }
}
