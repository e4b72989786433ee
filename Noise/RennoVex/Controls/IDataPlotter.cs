/*
 * Interface exposing a plotter's list of double-valued channel sockets and its history length,
 * interval and time-increment settings.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using Noise.DataAcquisition;

namespace RennoVex.Controls
{
  #region Interfaces

  public interface IDataPlotter
  {
    List<IChannelDataSocket<double>> Channels { get; }
    int HistoryLength { get; set; }
    int Interval { get; set; }
    double TimeIncrement { get; set; }
  }
  #endregion

}
