using System.Diagnostics;
using RennoVex.Mathematics.Arithmetics;

namespace RennoVex.Diagnostics
{
	/// <summary>
	/// One named step of a cycle. Duration and Share hold only the latest cycle, while the
	/// accumulators gather every observation. Durations are in Stopwatch ticks.
	/// </summary>
	public class ExecutionPhase
	{
		#region Fields
		
		protected string name;
		protected long? duration;
		protected double? share;
		protected Accumulator<double> durationStatistics;
		protected Accumulator<double> shareStatistics;
		#endregion
		#region Constructors
		
		public ExecutionPhase(string name) {
			this.name = name;
			duration = null;
			share = null;
			durationStatistics = new Accumulator<double>();
			shareStatistics = new Accumulator<double>();
		}
		#endregion
		#region Properties
		
		/// <summary>
		/// Gets the name of the execution phase.
		/// </summary>
		/// <value>The name.</value>
		public string Name {
			get {return name;}
		}
		
		/// <summary>
		/// Gets the duration of the execution phase recorded in the most recent cycle.
		/// </summary>
		/// <value>The duration.</value>
		public long? Duration {
			get {return duration;}
		}
		
		/// <summary>
		/// Gets the percent share of cycle time spent executing this phase in the most recent cycle.
		/// </summary>
		/// <value>The share.</value>
		public double? Share {
			get {return share;}
		}
		
		/// <summary>
		/// Gets the duration statistics of the execution phase.
		/// </summary>
		/// <value>The duration statistics.</value>
		public Accumulator<double> DurationStatistics {
			get {return durationStatistics;}
		}
		
		/// <summary>
		/// Gets the share statistics of the execution phase.
		/// </summary>
		/// <value>The share statistics.</value>
		public Accumulator<double> ShareStatistics {
			get {return shareStatistics;}
		}
		#endregion
		#region Methods
		/// <summary>
		/// Share is a percentage of the cycle: 250 ticks in a 1000-tick cycle give 25.0. The
		/// division is done in double, so a zero cycle duration gives infinity or NaN rather than
		/// an exception. A phase with no duration this cycle gets a null share and adds no sample.
		/// </summary>
		public double? RegisterShare(long cycleDuration) {
			if (duration != null) {				
				share = 100.0*duration.Value/cycleDuration;
				shareStatistics.Add(share.Value);
			}
			else {
				share = null;
			}
			
			return share;
		}
		
		/// <summary>
		/// Clears the duration and share recorded in the previous cycle.
		/// </summary>
		public void Clear() {
			duration = null;
			share = null;
		}
		
		/// <summary>
		/// Unlike Clear, this also discards the accumulated statistics.
		/// </summary>
		public void Reset() {
			Clear();
			durationStatistics.Reset();
			shareStatistics.Reset();
		}
		
		/// <summary>
		/// Resets the stopwatch and records the starting time of the execution phase.
		/// </summary>
		/// <param name="stopwatch">Stopwatch.</param>
		/// <returns>Duration of any preceeding execution phase in clock ticks.</returns>
		public long Start(Stopwatch stopwatch) {
			long prevDuration;
			
			// A running stopwatch still belongs to the previous phase. Its ticks are read before
			// the reset and handed back.
			if (stopwatch.IsRunning) {
				stopwatch.Stop();
				prevDuration = stopwatch.ElapsedTicks;
				stopwatch.Reset();
			}
			else {
				prevDuration = 0;	
			}
			
			duration = null;
			share = null;
			
			stopwatch.Start();
			return prevDuration;
		}
		
		/// <summary>
		/// Stops the stopwatch and records the duration of the execution phase in the cycle.
		/// </summary>
		/// <param name="stopwatch">Stopwatch.</param>
		/// <returns>Recorded duration of the execution phase in clock ticks.</returns>
		public long Stop(Stopwatch stopwatch) {
			// The stopwatch is stopped before its ticks are read and reset afterwards, so the next
			// phase starts from zero. Each call adds one sample, so a phase started twice in a
			// cycle contributes two observations.
			stopwatch.Stop();
			duration = stopwatch.ElapsedTicks;
			durationStatistics.Add(duration.Value);
			stopwatch.Reset();
			return duration.Value;
		}
		
		/// <summary>
		/// Returns a string representation of the ExecutionPhase for the statistics gathered so far.
		/// </summary>
		/// <param name="formatString">Number formatting string.</param>
		/// <param name="unit">Normalizing unit, e.g. μs</param>
		/// <returns>String representation of the ExecutionPhase.</returns>
		public string ToString(string formatString, string unit)
		{
			// Statistics are kept in ticks and scaled to the requested unit only when formatting.
			// The share is already a percentage and is not scaled.
			double scaleFactor = DurationConverter.GetScaleFactor(unit);
			double mean = durationStatistics.Mean.Value*scaleFactor;
			double error = durationStatistics.StandardError*scaleFactor;
			return string.Format("Phase <{0}> duration: {1}±{2} {3} [{4}±{5}%] on the basis of {6} observations.",
			                     name, mean.ToString(formatString), error.ToString(formatString),
			                     unit, shareStatistics.Mean.Value.ToString(formatString), shareStatistics.StandardError.ToString(formatString),
			                     durationStatistics.Count);
		}
		
		/// <summary>
		/// Returns a string representation of the ExecutionPhase for the statistics gathered so far.
		/// </summary>
		/// <returns>String representation of the ExecutionPhase.</returns>
		public override string ToString()
		{
			return this.ToString("f2", "μs");
		}
		#endregion
	}
}
