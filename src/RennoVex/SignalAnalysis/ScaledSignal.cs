/*
 * Holds the Y values as the list itself, paired with an IScale that supplies the X values. The
 * mutating List members are hidden with versions that shift xScale.Count by the same amount,
 * keeping the axis length in step with the data. The indexer setter appends when the index is at
 * or past the end. This lets the operators and Reciprocal fill an empty result, built on a cloned
 * scale, by plain index writes. ToXml and FromXml store the scale alongside the data, encoded as
 * Base64.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using RennoVex.Mathematics;

namespace RennoVex.SignalAnalysis
{
	/// <summary>
	/// Represents a signal whose X-values belong to a scale but the Y values are not always associated with a scale.
	/// </summary>
	public class ScaledSignal : List<double>, IXmlConvertible, ISignal
	{
		/// <summary>
		/// The hiding mutators change this scale's Count, which is why every result built in this
		/// class gets a Clone instead of the same instance.
		/// </summary>
		protected IScale xScale;

		/// <summary>
		/// Gets the x-coordinate values of the signal.
		/// </summary>
		public System.Collections.Generic.IList<double> X
		{
			// Its length follows the scale's Count, which matches the list only while the two are
			// kept in step.
			get { return xScale.Values; }
		}

		/// <summary>
		/// Gets the y-coordinate values of the signal.
		/// </summary>
		public System.Collections.Generic.IList<double> Y
		{
			// Returns the list itself, so writes through it reach the base members and leave the
			// scale untouched.
			get { return this; }
		}

		/// <summary>
		/// Gets the mean value of the signal calculated from y-coordinates.
		/// </summary>
		public double Mean
		{
			get { return this.GetMean(); }
		}

		public bool IsReadOnly
		{
			// Read through the non-generic IList interface, for which a List reports false.
			get { return ((System.Collections.IList) this).IsReadOnly; }
		}

		/// <summary>
		/// The constructor requires a scale for the X axis and a list of double values for the Y-coordinates.
		/// </summary>
		public ScaledSignal(IScale xScale, IList<double> values) : base(values)
		{
			// base(values) copies the items into the list; the scale's Count is not adjusted to
			// match.
			this.xScale = xScale;
		}

		/// <summary>
		/// The constructor requires a scale for the X axis. The values are initially nonexistent.
		/// </summary>
		public ScaledSignal(IScale xScale) : base(xScale == null ? 0 : xScale.Count)
		{
			// The int passed to the base is only a capacity, so the list starts empty while the
			// scale already has its full Count.
			this.xScale = xScale;
		}

		public ScaledSignal() : this(new ScaleByIncrement(0, 1.0)) { }

		#region List<double> overrides

		public new double this[int index]
		{
			get
			{
				return base[index];
			}
			set
			{
				// Any index at or past the end appends, e.g. with 3 items, setting index 10 adds a
				// fourth; base.Add leaves the scale count alone, matching a scale that was sized
				// up front.
				if (index >= this.Count)
					base.Add(value);
				else
					base[index] = value;
			}
		}
		
		public IScale XScale
		{
			get { return xScale; }
			set { this.xScale = value; }
		}

		#endregion


		#region ISignal

		public ISignal Reciprocal()
		{
			// A zero value gives an infinite reciprocal.
			ScaledSignal reciprocal = new ScaledSignal(xScale.Clone());
			for (int i = 0; i < this.Count; i++)
			{
				reciprocal[i] = 1.0 / this[i];
			}
			return reciprocal;
		}

		public ISignal SubtractMean()
		{
			return this - (this.GetMean());
		}

		#endregion


		#region List<double> Overrides

		/// <summary>
		/// These members hide rather than override, so calls through a List&lt;double&gt; or
		/// IList&lt;double&gt; reference reach the base methods and leave xScale.Count unchanged.
		/// </summary>
		public new void Add(double item)
		{
			xScale.Count++;
			base.Add(item);
		}

		public new void AddRange(IEnumerable<double> collection)
		{
			// The scale grows by the number of items actually added.
			int oldCount = this.Count;
			base.AddRange(collection);
			xScale.Count += this.Count - oldCount;
		}

		public new void Clear()
		{
			xScale.Count = 0;
			base.Clear();
		}

		public new void Insert(int index, double item)
		{
			xScale.Count++;
			base.Insert(index, item);
		}

		public new void InsertRange(int index, IEnumerable<double> collection)
		{
			int oldCount = this.Count;
			base.InsertRange(index, collection);
			xScale.Count += this.Count - oldCount;
		}

		public new bool Remove(double item)
		{
			// The scale shrinks only when an item was found and removed.
			if (base.Remove(item))
			{
				xScale.Count--;
				return true;
			}
			return false;
		}

		public new int RemoveAll(Predicate<double> match)
		{
			int removeCount = base.RemoveAll(match);
			xScale.Count -= removeCount;
			return removeCount;
		}

		public new void RemoveAt(int index)
		{
			// The base call comes first, so a bad index throws before the scale is changed.
			base.RemoveAt(index);
			xScale.Count--;
		}

		public new void RemoveRange(int index, int count)
		{
			base.RemoveRange(index, count);
			xScale.Count -= count;
		}

		#endregion


		#region XML Serialization

		public void FromXml(XmlElement xmlElement)
		{
			if (xmlElement.Name != "ScaledSignal")
				throw new ArgumentException("Cannot load ScaledSignal data from a different xml element.");

			if (xmlElement.HasChildNodes)
			{
				foreach (XmlNode node in xmlElement.ChildNodes)
				{
					if (node is XmlElement)
					{
						switch (node.Name)
						{
							// A type of ByBounds selects ScaleByBounds; any other value gives
							// ScaleByIncrement.
							case "Scale":
								if (node.Attributes["type"].Value == "ByBounds")
									xScale = new ScaleByBounds();
								else
									xScale = new ScaleByIncrement();
								xScale.FromXml(node as XmlElement);
								break;
							case "Data":
								// Base methods are used, so the Count loaded with the scale is
								// kept rather than raised again.
								base.Clear();
								base.AddRange(ConversionTools.GetDoubleList(Convert.FromBase64String(node.InnerXml)));
								break;
						}
					}
				}
			}
		}

		public XmlElement ToXml(XmlDocument context)
		{
			XmlElement xle = context.CreateElement("ScaledSignal");
			// With no scale, only the empty element is written.
			if (xScale == null)
				return xle;

			XmlElement xleTmp;
			xleTmp = xScale.ToXml(context);
			xle.AppendChild(xleTmp);

			xleTmp = context.CreateElement("Data");
			// The count attribute is informative only; FromXml does not read it.
			xleTmp.SetAttribute("count", this.Count.ToString());
			xleTmp.SetAttribute("binaryEncoding", "Base64");
			xleTmp.InnerXml = Convert.ToBase64String(ConversionTools.GetBytes(this), Base64FormattingOptions.InsertLineBreaks);
			xle.AppendChild(xleTmp);

			return xle;
		}

		#endregion
		//--------------------------------------------------------------------


		/// <summary>
		/// Calculates the average of a list of signals having the same xScale.
		/// </summary>
		public static ScaledSignal Average(IList<ScaledSignal> scaledSignals)
		{
			if (scaledSignals == null)
				throw new NullReferenceException();
			if (scaledSignals.Count < 1)
				throw new InvalidOperationException("The list of signals is empty.");
			
			// The length comes from the first signal. A shorter signal adds only to its first
			// entries but still counts in the divisor, e.g. [2, 4] and [6] give [8, 4] / 2 = [4,
			// 2].
			ScaledSignal average = new ScaledSignal(scaledSignals[0].XScale.Clone(), new double[scaledSignals[0].Count]);
            
			for (int i = 0; i < scaledSignals.Count; i++)
			{
				for (int k = 0; k < average.Count && k < scaledSignals[i].Count; k++)
				{
					average[k] += scaledSignals[i][k];
				}
			}
            return average / scaledSignals.Count;
        }
        
		public static ScaledSignal Normalise(ScaledSignal scaledSignal)
		{
			double min = double.MaxValue;
			double max = double.MinValue;

			for (int i = 0; i < scaledSignal.Count; i++)
			{
				if (scaledSignal[i] < min) min = scaledSignal[i];
				if (scaledSignal[i] > max) max = scaledSignal[i];
			}

			double diff = max - min;

			// Maps values onto 0 to 1, e.g. [2, 4, 6] gives min 2, range 4 and result [0, 0.5, 1];
			// a constant signal gives all zeros.
			return (diff > 0 ? 1 / diff : 1) * (scaledSignal - min);
		}

		#region Overloaded Operators

		public static ScaledSignal operator -(ScaledSignal scaledSignal)
		{
			ScaledSignal negation = new ScaledSignal(scaledSignal.xScale.Clone());
			for (int i = 0; i < scaledSignal.Count; i++)
			{
				negation[i] = -scaledSignal[i];
			}
			return negation;
		}

		#region Additions & Substractions

		public static ScaledSignal operator +(ScaledSignal scaledSignal, double d)
		{
			// The cloned scale keeps the result independent of the operand's scale.
			ScaledSignal sum = new ScaledSignal(scaledSignal.xScale.Clone());

			for (int i = 0; i < scaledSignal.Count; i++)
			{
				sum[i] = scaledSignal[i] + d;
			}
			return sum;
		}

		public static ScaledSignal operator +(double d, ScaledSignal scaledSignal)
		{
			return scaledSignal + d;
		}

		public static ScaledSignal operator -(ScaledSignal scaledSignal, double d)
		{
			return scaledSignal + (-d);
		}

		public static ScaledSignal operator -(double d, ScaledSignal scaledSignal)
		{
			// d - s is computed as d + (-s).
			return d + (-scaledSignal);
		}
		#endregion


		#region Multiplications & Divisions

		public static ScaledSignal operator *(double d, ScaledSignal scaledSignal)
		{
			ScaledSignal product = new ScaledSignal(scaledSignal.xScale.Clone());
			for (int i = 0; i < scaledSignal.Count; i++)
			{
				product[i] = scaledSignal[i] * d;
			}
			return product;
		}

		public static ScaledSignal operator *(ScaledSignal scaledSignal, double d)
		{
			return d * scaledSignal;
		}

		public static ScaledSignal operator /(ScaledSignal scaledSignal, double d)
		{
			ScaledSignal quotient = new ScaledSignal(scaledSignal.xScale.Clone());
			for (int i = 0; i < scaledSignal.Count; i++)
			{
				quotient[i] = scaledSignal[i] / d;
			}
			return quotient;
		}

		public static ScaledSignal operator /(double d, ScaledSignal scaledSignal)
		{
			// d / s is d times the reciprocal, so zero entries give infinities.
			return d * (scaledSignal.Reciprocal() as ScaledSignal);
		}
		#endregion
		#endregion
	}
}
