using System.ComponentModel;

namespace RennoVex.Mathematics
{
	/// <summary>
	/// A class that implements the Gauss-Newton fitting method.
	/// </summary>
	public class GaussNewtonFitter
	{
		// MEMBERS //////////////////////////////////////////////////////////////

		/// <summary>
		/// The fitting function represented by this object.
		/// </summary>
		protected IFitFunction function;

		/// <summary>
		/// Gets or sets the value representing the completed number of fit iterations.
		/// </summary>
		protected int iterations;

		/// <summary>
		/// The error in the completed iterations.
		/// </summary>
		protected double error = double.NaN;

		/// <summary>
		/// The error below which this fitter no longer iterates the parameters.
		/// </summary>
		protected double errorLimit = 0.02;

		/// <summary>
		/// The maximum number of iterations.
		/// </summary>
		protected int maxIterations = 10000000;

		/// <summary>
		/// The matrix holding the parameter corrections obtained in the last iteration.
		/// </summary>
		protected Matrix delta;

		/// <summary>
		/// The array of x-values to fit to.
		/// </summary>
		protected double[] x;

		/// <summary>
		/// The array of y-values to fit to.
		/// </summary>
		protected double[] y;

		/// <summary>
		/// The array of residual values, calculated upon each fit iteration.
		/// </summary>
		protected double[] residuals;

		/// <summary>
		/// Gets the backgroung worker that performs parameters iteration.
		/// </summary>
		protected BackgroundWorker worker;

		// METHODS //////////////////////////////////////////////////////////////

		/// <summary>
		/// Constructs an instance of the <see cref="GaussNewtonFitter"/> class.
		/// </summary>
		/// <param name="function">The fitting function.</param>
		/// <param name="x">The x-values to fit to.</param>
		/// <param name="y">The y-values to fit to.</param>
		public GaussNewtonFitter(IFitFunction function, double[] x, double[] y)
		{
			this.function = function;
			this.x = x;
			this.y = y;
			worker = new BackgroundWorker();
			worker.DoWork += new DoWorkEventHandler(HandleDoWorkEvents);
			worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(HandleRunWorkerCompletedEvents);
			worker.WorkerSupportsCancellation = true;
		}

		/// <summary>
		/// Gets the square sum of the residuals obtained in the fit.
		/// </summary>
		protected double GetSquareSum()
		{
			double result = 0;

			for (int ii = 0; ii < residuals.Length; ii++)
				result += residuals[ii] * residuals[ii];

			return result;
		}

		/// <summary>
		/// Handles the actual iteration (worker) events.
		/// </summary>
		protected void HandleDoWorkEvents(object sender, DoWorkEventArgs e)
		{
			// CancellationPending is checked before each step, so a cancel takes effect between
			// iterations, never within one.
			while (!worker.CancellationPending && Iterate())
				;
			// Marking the run cancelled makes the completed handler return early without looking
			// at Error.
			e.Cancel = worker.CancellationPending;
		}

		/// <summary>
		/// Handles any exceptions caught while iterating the parameters.
		/// </summary>
		protected void HandleRunWorkerCompletedEvents(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Cancelled)
				return;

			if (e.Error != null)
			{
				// The fit state is attached to the exception before it is thrown again on the
				// thread that raises RunWorkerCompleted. Data.Add throws if a key is already
				// present.
				e.Error.Data.Add("Completed iterations", iterations);
				e.Error.Data.Add("Fit function parameters", function.Parameters);
				e.Error.Data.Add("Current fit error", error);
				throw e.Error;
			}
		}

		/// <summary>
		/// Performs an iteration of the fit function parameters.
		/// </summary>
		/// <returns>True if iteration is to continue, false otherwise.</returns>
		protected bool Iterate()
		{
			residuals = function.GetResiduals(x, y);
			Matrix jacobian = (Matrix)function.GetJacobian(x, y);

			Matrix jacobianTransposed = jacobian.Transpose;
			Matrix jtj = jacobianTransposed * jacobian;
			Matrix jtDelta = jacobianTransposed * Matrix.CreateColumnVector(residuals);
			// This solves the normal equations (JᵀJ)·delta = Jᵀ·r. Delta is added as it is, so the
			// sign conventions of the residuals and the Jacobian set the step direction.
			delta = Matrix.Solve(jtj, jtDelta);

			// Delta has one row per parameter, and row ii corrects Parameters[ii].
			for (int ii = 0; ii < delta.RowCount; ii++)
				function.Parameters[ii] += delta[ii][0];

			iterations++;
			// The residuals were computed before this update, so error describes the parameters as
			// they were at the start of this iteration.
			error = GetSquareSum();

			// Iteration stops once the residual square sum falls to errorLimit or below, or once
			// maxIterations is reached.
			return error > errorLimit && iterations < maxIterations;
		}

		/// <summary>
		/// Starts the fitting procedure.
		/// </summary>
		public void StartIteration()
		{
			if (worker == null)
				return;

			if (!worker.IsBusy)
			{
				// The state is reset only when the worker is idle. A call made while it is busy is
				// ignored.
				iterations = 0;
				error = double.NaN;
				worker.RunWorkerAsync();
			}
		}

		/// <summary>
		/// Cancels the fitting procedure.
		/// </summary>
		public void StopIteration()
		{
			if (worker == null)
				return;

			// This only requests a cancel. The current Iterate call runs to its end.
			worker.CancelAsync();
		}
	}
}
