/*
 * Converts Stopwatch tick counts to time units by multiplying by a per-unit factor derived from
 * Stopwatch.Frequency, the number of ticks per second.
 */
using System.Diagnostics;

namespace RennoVex.Diagnostics
{
	public static class DurationConverter
	{
		#region Methods
		public static double ConvertDuration(double durationInTicks, string unit) {
			return durationInTicks*GetScaleFactor(unit);
		}
		
		public static double GetScaleFactor(string unit) {
			switch(unit) {
				case "μs":
				case "micros":
					return 1e6/Stopwatch.Frequency;
				
				case "ns":
					return 1e9/Stopwatch.Frequency;
				
				// With a frequency of 10,000,000 this factor is 1e-4, so 5000 ticks become 0.5 ms.
				case "ms":
					return 1e3/Stopwatch.Frequency;
				
				case "s":
					return 1.0/Stopwatch.Frequency;
				
				// Any other unit string, null included, is treated as microseconds.
				default:
					return 1e6/Stopwatch.Frequency;
			}
		}
		#endregion
	}
}
