/*
 * Combines the bounds of the curves that take part in autoscaling. When the list is empty or no
 * curve contributes, all four outputs stay NaN and the result is false, which NoiseGraph reads as
 * an undefined range for autoscaled axes.
 */
using System;
using System.Collections.Generic;

namespace RennoVex.Controls
{
	public class CurveList : List<Curve>
	{
		public CurveList()
		{}

		public bool UpdateBounds(out double xMinimum, out double xMaximum, out double yMinimum, out double yMaximum)
		{
			if (this.Count < 1)
			{
				xMinimum = double.NaN;
				xMaximum = double.NaN;
				yMinimum = double.NaN;
				yMaximum = double.NaN;
				return false;
			}

			xMinimum = xMaximum = yMinimum = yMaximum = double.NaN;
			bool found = false;

			double tMin, tMax, tMinY, tMaxY;
			for (int curveNum = 0; curveNum < this.Count; curveNum++)
			{
				// curves left out of autoscaling and empty curves give no bounds
				if (this[curveNum].IncludeInAutoscaling && this[curveNum].Points.UpdateBounds(out tMin, out tMax, out tMinY, out tMaxY))
				{
					// Comparisons with NaN are false, so the !found test lets the first
					// contributing curve set all four values; later curves only widen them, so x
					// ranges 0 to 5 and 2 to 8 give 0 to 8.
					if (!found || tMin < xMinimum)
						xMinimum = tMin;
					if (!found || tMax > xMaximum)
						xMaximum = tMax;
					if (!found || tMinY < yMinimum)
						yMinimum = tMinY;
					if (!found || tMaxY > yMaximum)
						yMaximum = tMaxY;
					found = true;
				}
			}

			return found;
		}
	}
}
