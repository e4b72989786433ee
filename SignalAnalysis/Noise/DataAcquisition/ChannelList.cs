using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace Noise.DataAcquisition
{
	/// <summary>
	/// Structure for maintianing the signal from EDAQ530.
	/// </summary>
	public class ChannelList : List<Channel>
	{
		#region constructors
		/// <summary>
		/// Constructor.
		/// </summary>
		public ChannelList()
		{
			// Set the sync root:
			this.syncRoot = ((System.Collections.ICollection)this).SyncRoot;
		}
		#endregion

		#region properties
		/// <summary>
		/// Gets the object that can be used for locking the data.
		/// </summary>
		public object SyncRoot
		{
			get
			{
				return syncRoot;
			}
		}
		#endregion

		public void Save(string path, string format, string separator)
		{
			// An empty list returns before any file is created.
			if (this.Count < 1) return;
			if (string.IsNullOrEmpty(format)) format = "f3";
			if (string.IsNullOrEmpty(separator)) separator = "\t";

			// Get the maximum length:
			int length = this[0].Count;
			// Get the time increment:
			double timeIncrement = (double)(this[0].TimeIncrement);
			string line, header;
			header = string.Format("// Time increment: {0} s", timeIncrement);
			for (int i = 0; i < this.Count; i++)
			{
				// Add extra information about the channel:
				header += System.Environment.NewLine + string.Format("// Channel {0}: {1}", this[i].ChannelInfo.Name, this[i].ChannelInfo.Sensor == null ? "U [V]" : this[i].ChannelInfo.Sensor.GetLabel());
			}
			// The row count is the shortest channel's length, so indexing this[J][I] never runs
			// past any channel's end.
			for (int i = 1; i < this.Count; i++)
			{
				if (this[i].Count < length)
				{
					length = this[i].Count;
				}
			}
			// If any channel is empty, nothing is written and no existing file is touched.
			if (length < 1) return;

			// Write to a StreamWriter encoded text file:
			StreamWriter strmWriter = new StreamWriter(path, false, System.Text.Encoding.UTF8);
			// The writer is disposed even when a write throws.
			try
			{
				if (!string.IsNullOrEmpty(header))
				{
					strmWriter.WriteLine(header);
				}
				for (int I = 0; I < length; I++)
				{
					// Time is taken from the first channel's increment for every column, e.g. row
					// 3 at 0.001 s gives 0.003.
					double t = I * timeIncrement;
					line = t.ToString(format) + separator;
					for (int J = 0; J < this.Count; J++)
					{
						line += this[J][I].ToString(format);

						// Add separator before another value:
						if (J < this.Count - 1)
						{
							line += separator;
						}
					}
					strmWriter.WriteLine(line);
				}
			}
			finally
			{
				// Close file stream:
				if (strmWriter != null)
				{
					strmWriter.Dispose();
				}
			}
		}

		#region fields
		/// <summary>
		/// Object that can be used for locking the data.
		/// </summary>
		protected object syncRoot;
		#endregion
	}
}
