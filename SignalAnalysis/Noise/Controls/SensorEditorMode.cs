/*
 * Lists the two modes a sensor editor can take: Calibrate or Edit.
 */
namespace Noise.Controls
{
    public enum SensorEditorMode
    {
        Calibrate,
        Edit,
    }
}
