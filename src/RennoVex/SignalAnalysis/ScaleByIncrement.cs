/*
 * Describes a linear axis of count points starting at startValue and stepping by increment, with
 * the end value derived rather than stored. Setters clear the cached values array, which Values
 * rebuilds through the indexer on the next read. Raising Count, as ScaledSignal does when samples
 * are added, extends the axis at the same spacing and leaves existing points where they were.
 */
using System;
using System.Xml;

namespace RennoVex.SignalAnalysis
{
	public class ScaleByIncrement : IScale, IXmlConvertible
	{
		protected int count;
		protected double increment;
		protected double startValue;
		protected double[] values;
		protected string name = string.Empty;
		protected string unit = string.Empty;

		public ScaleByIncrement(int count, double increment, double startValue)
		{
			this.count = count;
			this.increment = increment;
			this.startValue = startValue;
		}

		public ScaleByIncrement(int count, double increment) : this(count, increment, 0.0) { }

		/// <summary>
		/// 128 points from 0 to 127.
		/// </summary>
		public ScaleByIncrement() : this(128, 1.0, 0.0) { }


		// PROPERTIES

		#region Properties

		public int Count
		{
			get { return count; }
			set
			{
				this.count = value;
				values = null;
			}
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public string Unit
		{
			get { return unit; }
			set { unit = value; }
		}

		public double StartValue
		{
			get { return startValue; }
			set
			{
				startValue = value;
				values = null;
			}
		}

		public double EndValue
		{
			// Example: 5 points from 1 by 0.5 end at 3; with 0 points this yields startValue minus
			// increment.
			get { return startValue + (count - 1) * increment; }
		}

		#endregion


		// IScale

		#region IScale Members

		public double Increment
		{
			get { return increment; }
			set
			{
				this.increment = value;
				values = null;
			}
		}

		public bool IsLogarithmic
		{
			// Always false; ToXml still writes it.
			get { return false; }
		}

		public double this[int index]
		{
			get
			{
				// Not range-checked, so any index gives a point on the same line.
				return startValue + index * increment;
			}
		}

		public System.Collections.Generic.IList<double> Values
		{
			get
			{
				if (values == null)
					CalculateValues();
				return values;
			}
		}

		public IScale Clone()
		{
			return new ScaleByIncrement(count, increment, startValue) { Name = name, Unit = unit };
		}

		#endregion


		// PRIVATE METHODS

		#region Private Methods

		protected void CalculateValues()
		{
			values = new double[count];
			for (int i = 0; i < count; i++)
			{
				values[i] = this[i];
			}
		}

		#endregion


		#region IXmlConvertible

		/// <summary>
		/// Only Count, StartValue and Increment are read; the EndValue and IsLogarithmic that ToXml
		/// writes are ignored, since both follow from the rest.
		/// </summary>
		public void FromXml(XmlElement xmlElement)
		{
			if (xmlElement.Name != "Scale")
				throw new ArgumentException("Cannot load Scale data from a different xml element.");

			if (xmlElement.HasChildNodes)
			{
				values = null;
				int tempCount = -1;
				double tempStartValue = double.NaN;
				double tempIncrement = double.NaN;
				bool success = true;
				string tempName = xmlElement.GetAttribute("name");
				string tempUnit = xmlElement.GetAttribute("unit");

				foreach (XmlNode node in xmlElement.ChildNodes)
				{
					if (node is XmlElement)
					{
						switch (node.Name)
						{
							case "Count":
								// A missing child keeps its default (-1 or NaN) without clearing
								// success.
								success &= Int32.TryParse(node.InnerXml, out tempCount);
								break;
							case "StartValue":
								success &= RobustParser.TryParse(node.InnerXml, out tempStartValue);
								break;
							case "Increment":
								success &= RobustParser.TryParse(node.InnerXml, out tempIncrement);
								break;
						}
					}
				}

				// All-or-nothing commit: on any parse failure the scale is reset to empty instead.
				if (success)
				{
					count = tempCount;
					increment = tempIncrement;
					startValue = tempStartValue;
					name = tempName;
					unit = tempUnit;
				}
				else
				{
					count = 0;
					increment = double.NaN;
					startValue = double.NaN;
					name = String.Empty;
					unit = String.Empty;
				}
			}
		}

		public XmlElement ToXml(XmlDocument context)
		{
			XmlElement xle = context.CreateElement("Scale");
			// The type attribute tells ScaledSignal.FromXml which scale class to build.
			xle.SetAttribute("type", "ByIncrement");
			if (!string.IsNullOrEmpty(name))
				xle.SetAttribute("name", name);
			if (!string.IsNullOrEmpty(unit))
				xle.SetAttribute("unit", unit);
			XmlElement b;

			b = context.CreateElement("StartValue");
			b.InnerXml = startValue.ToString();
			xle.AppendChild(b);

			b = context.CreateElement("EndValue");
			b.InnerXml = EndValue.ToString();
			xle.AppendChild(b);

			b = context.CreateElement("Count");
			b.InnerXml = count.ToString();
			xle.AppendChild(b);

			b = context.CreateElement("IsLogarithmic");
			b.InnerXml = IsLogarithmic.ToString();
			xle.AppendChild(b);

			b = context.CreateElement("Increment");
			b.InnerXml = increment.ToString();
			xle.AppendChild(b);

			return xle;
		}

		#endregion
	}
}
