/*
 * Describes an axis of count points running from startValue to endValue. The points are spaced by
 * a fixed difference or, when logarithmic, by a fixed ratio, and increment holds that difference
 * or ratio. Every setter that changes count, bounds or mode recomputes increment from the bounds
 * and drops the cached values array, which Values rebuilds lazily through the indexer. Because the
 * bounds stay fixed, a change of Count, such as ScaledSignal makes when samples are added or
 * removed, respaces all points rather than extending the axis.
 */
using System;
using System.Xml;

namespace RennoVex.SignalAnalysis
{
	public class ScaleByBounds : IScale, IXmlConvertible
	{
		protected int count;
		protected double startValue;
		protected double endValue;
		protected double increment;
		protected bool isLogarithmic;
		protected double[] values;
		protected string name = string.Empty;
		protected string unit = string.Empty;


		/// <summary>
		/// Constructs a new ScaleByBounds.
		/// </summary>
		/// <param name="count">Number of samples.</param>
		/// <param name="startValue">First sample's value.</param>
		/// <param name="endValue">Last sample's value.</param>
		public ScaleByBounds(int count, double startValue, double endValue, bool isLogarithmic)
		{
			this.count = count;
			this.startValue = startValue;
			this.endValue = endValue;
			this.isLogarithmic = isLogarithmic;
			// Example: 5 linear points from 0 to 1 give 0.25; 3 logarithmic points from 1 to 100
			// give a ratio of 10. A count of 1 divides by zero.
			this.increment = isLogarithmic ? Math.Pow(endValue / startValue, 1.0 / (count - 1)) : (endValue - startValue) / (count - 1);
			this.values = null;
		}

		/// <summary>
		/// Constrcts a linear scale.
		/// </summary>
		public ScaleByBounds(int count, double startValue, double endValue) : this(count, startValue, endValue, false) { }

		/// <summary>Constructs a linear ScaleByBounds with 128 samples from 0 to 1.</summary>
		public ScaleByBounds() : this(128, 0, 1, false) { }


		// PROPERTIES

		#region Properties

		public int Count
		{
			get { return count; }
			set
			{
				// The cache is cleared and increment recomputed with the new count while start and
				// end stay put.
				values = null;
				this.count = value;
				this.increment = isLogarithmic ? Math.Pow(endValue / startValue, 1.0 / (count - 1)) : (endValue - startValue) / (count - 1);
			}
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public double StartValue
		{
			get { return startValue; }
			set
			{
				startValue = value;
				values = null;
				increment = isLogarithmic ? Math.Pow(endValue / startValue, 1.0 / (count - 1)) : (endValue - startValue) / (count - 1);
			}
		}

		public double EndValue
		{
			get { return endValue; }
			set
			{
				endValue = value;
				values = null;
				increment = isLogarithmic ? Math.Pow(endValue / startValue, 1.0 / (count - 1)) : (endValue - startValue) / (count - 1);
			}
		}

		public string Unit
		{
			get { return unit; }
			set { unit = value; }
		}

		#endregion


		// IScale

		#region IScale Members

		public double this[int index]
		{
			get
			{
				// Computed on every call and not range-checked, so an index past the end
				// extrapolates beyond endValue.
				return isLogarithmic ? startValue * Math.Pow(increment, index) : startValue + index * increment;
			}
		}

		public System.Collections.Generic.IList<double> Values
		{
			get
			{
				// Filled on first read after any change to the scale.
				if (values == null)
					CalculateValues();
				return values;
			}
		}

		public double Increment
		{
			get { return increment; }
		}

		public bool IsLogarithmic
		{
			get { return isLogarithmic; }
			set
			{
				isLogarithmic = value;
				values = null;
				increment = isLogarithmic ? Math.Pow(endValue / startValue, 1.0 / (count - 1)) : (endValue - startValue) / (count - 1);
			}
		}

		public IScale Clone()
		{
			// The copy builds its own cache rather than sharing the values array.
			return new ScaleByBounds(count, startValue, endValue, isLogarithmic) { Name = name, Unit = unit };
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

		public void FromXml(XmlElement xmlElement)
		{
			if (xmlElement.Name != "Scale")
				throw new ArgumentException("Cannot load Scale data from a different xml element.");

			// An element with no children leaves the scale as it was.
			if (xmlElement.HasChildNodes)
			{
				values = null;
				int tempCount = -1;
				double tempStartValue = double.NaN;
				double tempEndValue = double.NaN;
				bool tempIsLogarithmic = false;
				bool success = true;
				string tempName = xmlElement.GetAttribute("name");
				string tempUnit = xmlElement.GetAttribute("unit");

				// Unknown children are skipped, including the Increment that ToXml writes, because
				// increment is recomputed from the bounds.
				foreach (XmlNode node in xmlElement.ChildNodes)
				{
					if (node is XmlElement)
					{
						switch (node.Name)
						{
							case "Count":
								// A missing child keeps its default (-1, NaN or false) without
								// clearing success.
								success &= Int32.TryParse(node.InnerXml, out tempCount);
								break;
							case "StartValue":
								success &= RobustParser.TryParse(node.InnerXml, out tempStartValue);
								break;
							case "EndValue":
								success &= RobustParser.TryParse(node.InnerXml, out tempEndValue);
								break;
							case "IsLogarithmic":
								success &= bool.TryParse(node.InnerXml, out tempIsLogarithmic);
								break;
						}
					}
				}

				// Fields are committed only together, so one bad value cannot leave a mix of old
				// and new settings.
				if (success)
				{
					count = tempCount;
					startValue = tempStartValue;
					endValue = tempEndValue;
					isLogarithmic = tempIsLogarithmic;
					increment = isLogarithmic ?
						Math.Pow(endValue / startValue, 1.0 / (count - 1))
						:
						(endValue - startValue) / (count - 1);
					name = tempName;
					unit = tempUnit;
				}
				else
				{
					// Any parse failure resets to an empty scale with NaN bounds.
					count = 0;
					startValue = double.NaN;
					endValue = double.NaN;
					isLogarithmic = false;
                    increment = double.NaN;
                    name = String.Empty;
                    unit = String.Empty;
                }
            }
		}

		public XmlElement ToXml(XmlDocument context)
		{
			XmlElement xle = context.CreateElement("Scale");
			// ScaledSignal.FromXml reads this type attribute to choose which scale class to build.
			xle.SetAttribute("type", "ByBounds");
			if (!string.IsNullOrEmpty(name))
				xle.SetAttribute("name", name);
			if (!string.IsNullOrEmpty(unit))
				xle.SetAttribute("unit", unit);
			XmlElement b;

			b = context.CreateElement("StartValue");
			b.InnerXml = startValue.ToString();
			xle.AppendChild(b);

			b = context.CreateElement("EndValue");
			b.InnerXml = endValue.ToString();
			xle.AppendChild(b);

			b = context.CreateElement("Count");
			b.InnerXml = count.ToString();
			xle.AppendChild(b);

			b = context.CreateElement("IsLogarithmic");
			b.InnerXml = isLogarithmic.ToString();
			xle.AppendChild(b);

			b = context.CreateElement("Increment");
			b.InnerXml = increment.ToString();
			xle.AppendChild(b);

			return xle;
		}

		#endregion
	}
}
