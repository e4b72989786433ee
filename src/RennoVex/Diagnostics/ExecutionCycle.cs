using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using RennoVex.Mathematics.Arithmetics;

namespace RennoVex.Diagnostics
{
	/// <summary>
	/// A dictionary containing collection (keys) of ExecutionPhase objects (values) describing
	/// program execution phases for profiling the performance of loops.
	/// </summary>
	public class ExecutionCycle: Dictionary<string, ExecutionPhase>
	{
		#region Fields
		
		public static int DefaultCapacity = 8;
		
		/// <summary>
		/// The cycle duration is the sum of its phase durations in Stopwatch ticks. It stays null
		/// until Start is called, and while it is null Stop records nothing.
		/// </summary>
		protected long? duration;
		protected Accumulator<double> durationStatistics;
		/// <summary>
		/// All phases share one stopwatch, so at most one phase is timed at a time.
		/// </summary>
		protected Stopwatch stopwatch;
		protected ExecutionPhase phaseInProgress;
		#endregion
		#region Constructors
		
		public ExecutionCycle(int capacity): base(capacity)
		{
			duration = null;
			durationStatistics = new Accumulator<double>();
			stopwatch = new Stopwatch();
		}
		
		public ExecutionCycle(): this(DefaultCapacity)
		{
		}
		#endregion
		#region Methods
		
		/// <summary>
		/// Records the timing for the start of the cycle.
		/// </summary>
		/// <param name="startingPhaseName">Name of the phase with which to start,
		/// or null if no phased are profiled.</param>
		public void Start(string startingPhaseName)
		{
			// Zero rather than null marks a cycle as begun, and that is what lets Stop record it.
			duration = 0;
			
			// Terminate and reset the stop watch...
			stopwatch.Stop();
			stopwatch.Reset();
			
			phaseInProgress = null;
			
			// Forget the phases' durations of the previous cycle...
			foreach (var pair in this) {
				// Only the values of the last cycle are cleared. Accumulated statistics are kept
				// across cycles.
				pair.Value.Clear();
			}
			
			if (!string.IsNullOrEmpty(startingPhaseName)) {
				StartPhase(startingPhaseName);
			}
		}
		
		/// <summary>
		/// Records the timing for the start of the cycle.
		/// </summary>
		public void Start()
		{
			Start(null);
		}
		
		// Begin the timing for a specific phase of the current cycle identified by name.
		public void StartPhase(string name)
		{
			// Finish timing the previous phase, if any...		
			if (phaseInProgress != null) {
				// Starting a phase closes the one in progress, so phases never overlap. Time
				// between StopPhase and the next StartPhase is not counted. If Start was never
				// called, the lifted addition leaves duration null.
				duration += phaseInProgress.Stop(stopwatch);
			}
			
			// Ensure that the current phase exists...
			if (!ContainsKey(name)) {
				Add(name, new ExecutionPhase(name));
			}
			
			phaseInProgress = this[name];
			
			// The stopwatch is always stopped at this point. The elapsed ticks that Start returns
			// are therefore zero and can be ignored.
			phaseInProgress.Start(stopwatch);
		}
		
		/// <summary>
		/// Records the timing for the end of the cycle.
		/// </summary>
		public void Stop()
		{
			StopPhase();
		
			if (duration != null) {		
				durationStatistics.Add(duration.Value);
				
				// Catch-up on calculating phase shares...
				foreach (var pair in this) {
					// Shares need the finished total, so they are computed only at the end. Phases
					// that did not run in this cycle get a null share.
					pair.Value.RegisterShare(duration.Value);
				}			
			}
		}
		
		// Terminate timing any previous phase...
		public void StopPhase()
		{
			if (phaseInProgress != null) {
				duration += phaseInProgress.Stop(stopwatch);
			}
			
			phaseInProgress = null;
		}
		
		/// <summary>
		/// Writes the current state of the ExecutionCycle to a log file.
		/// </summary>
		/// <param name="path">Path.</param>
		/// <param name="comment">Comment.</param>
		/// <param name="append">If set to <c>true</c> append.</param>
		public void ToLogFile(string path, string comment, bool append) {
			using (var writer = new StreamWriter(path, append)) {
				writer.WriteLine(comment);
				writer.WriteLine(this.ToString());
			}
		}
		
		/// <summary>
		/// Returns a string representation of the ExecutionCycle.
		/// </summary>
		/// <param name="formatString">Number formatting string.</param>
		/// <param name="unit">Normalizing unit, e.g. μs</param>
		/// <returns>String representation of the ExecutionCycle.</returns>
		public string ToString(string formatString, string unit)
		{
			var sb = new System.Text.StringBuilder();
			foreach (var pair in this) {
				sb.AppendLine(pair.Value.ToString(formatString, unit));
			}
			sb.AppendFormat("Total cycle duration: {0}±{1} {2} on the basis of {3} observations.",
			                DurationConverter.ConvertDuration(durationStatistics.Mean.Value, unit).ToString(formatString),
			                DurationConverter.ConvertDuration(durationStatistics.StandardError, unit).ToString(formatString),
			                unit, durationStatistics.Count);
			return sb.ToString();
		}
		
		/// <summary>
		/// Returns a string representation of the ExecutionCycle.
		/// </summary>
		/// <returns>String representation of the ExecutionCycle.</returns>
		public override string ToString()
		{
			// Cycle totals are reported in milliseconds by default, while phases default to
			// microseconds.
			return this.ToString("f2", "ms");
		}
		#endregion
	}
}
