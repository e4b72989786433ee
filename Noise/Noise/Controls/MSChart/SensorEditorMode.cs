/*
 * Declares a two-value enum, Calibrate or Edit, for choosing an editor mode.
 */
using AlraVex.GUI;
using RennoVex.Serial;

using System.Windows.Forms;

using Noise.Controls.MSChart;
using BSE.Windows.Forms;


namespace Noise.Controls.MSChart
{
  public enum SensorEditorMode
  {
    Calibrate, Edit
  }
}
