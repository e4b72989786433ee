using System;
using System.Collections.Generic;

namespace Noise.Controls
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

			this[0].Points.UpdateBounds(out xMinimum, out xMaximum, out yMinimum, out yMaximum);

			double tMin, tMax, tMinY, tMaxY;
			for (int curveNum = 1; curveNum < this.Count; curveNum++)
			{
				if (this[curveNum].Points.UpdateBounds(out tMin, out tMax, out tMinY, out tMaxY))
				{
					if (tMin < xMinimum)
						xMinimum = tMin;
					if (tMax > xMaximum)
						xMaximum = tMax;
					if (tMinY < yMinimum)
						yMinimum = tMinY;
					if (tMaxY > yMaximum)
						yMaximum = tMaxY;
				}
			}

			return true;
		}
	}
}
