/*
 * Enum with two values, Calibrate and Edit, selecting a sensor editor mode.
 */
namespace Edaq530Tools
{
    public enum SensorEditorMode { Calibrate, Edit }
}
