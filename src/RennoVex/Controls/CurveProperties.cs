/*
 * Holds a detached copy of a curve's label, line pen, symbol and visibility so it can be edited
 * and later written back. Pen and symbol are cloned in both directions, so the copy never shares
 * them with any curve.
 */
using System.Drawing;

namespace RennoVex.Controls
{
	public class CurveProperties
	{
		#region Fields
		
		protected Pen line;
		protected Symbol symbol;
		protected string label;
		protected bool visible;
		#endregion
		#region Constructors
		
		public CurveProperties(Curve curve)
		{
			ReadProperties(curve);
		}
		#endregion
		#region Methods
		
		public void ReadProperties(Curve curve)
		{
			// A null curve is ignored, so constructing from null leaves every field at its
			// default.
			if (curve == null) {
				return;
			}
			
			label = curve.Label;
			line = curve.Line.Clone() as Pen;
			symbol = (curve.Symbol != null) ? curve.Symbol.Clone() : null;
			visible = curve.Visible;
		}
		
		public void WriteProperties(Curve curve)
		{
			if (curve == null) {
				return;
			}
			
			curve.Label = label;
			curve.Line = line.Clone() as Pen;
			curve.Symbol = (symbol != null) ? symbol.Clone() : null;
			curve.Visible = visible;
		}
		#endregion
	}
}
