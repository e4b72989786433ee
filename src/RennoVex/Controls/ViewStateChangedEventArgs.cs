/*
 * Immutable event data that carries an x-axis minimum, maximum and auto-scaled flag, fixed at
 * construction and exposed read-only.
 */
using System;

namespace RennoVex.Controls
{
	public class ViewStateChangedEventArgs: System.EventArgs
	{
		#region Fields
		
		protected double xMinimum;
		protected double xMaximum;
		protected bool xAxisAutoScaled;
		#endregion
		#region Constructors
		
		public ViewStateChangedEventArgs(double xMinimum, double xMaximum, bool xAxisAutoScaled)
		{
			this.xMinimum = xMinimum;
			this.xMaximum = xMaximum;
			this.xAxisAutoScaled = xAxisAutoScaled;
		}
		#endregion
		#region Properties
		
		public double XMinimum {
			get { return xMinimum; }
		}
		
		public double XMaximum {
			get { return xMaximum; }
		}
		
		public bool XAxisAutoScaled {
			get { return xAxisAutoScaled; }
		}
		#endregion
	}
}
