/*
 * Runs a compression test analysis on a BackgroundWorker thread. The constructor hooks OnDoWork to
 * DoWork, which builds a result from the passed arguments and lets the analyser fill or replace
 * it. Any exception is kept in Errors instead of failing the run.
 */
namespace CylinderCompression.Analyser
{
	public class CompressionAnalysisBackgroundWorker : System.ComponentModel.BackgroundWorker
	{
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA1516:Reviewieren Sie, ob es sich bei Typen in der Designschnittstellen-API um Ersetzungstypen handelt", Justification = "<Ausstehend>")]
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public System.Collections.Generic.List<System.Exception> Errors
		{
			get
			{
				return this.errors;
			}
			private set
			{
				this.errors = value;
			}
		}

		public CompressionTestResult Result
		{
			get
			{
				return this.result;
			}
		}

		public CompressionAnalysisBackgroundWorker()
		{
			base.DoWork += this.OnDoWork;
			this.Errors = new System.Collections.Generic.List<System.Exception>();
		}

		private void OnDoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			// Hands the worker itself to the completion handler, which can then read Result and
			// Errors.
			e.Result = this;
			CompressionTestArguments compressionTestArguments = e.Argument as CompressionTestArguments;
			this.result = new CompressionTestResult(compressionTestArguments);
			try
			{
				// Passed by ref, so the analyser may swap in another result object.
				CompressionTestAnalyser.Analyze(compressionTestArguments, ref this.result);
			}
			catch (System.Exception ex)
			{
				// Because the exception is caught here, the completed event's Error stays empty.
				this.Errors.Add(ex);
			}
		}

		private System.Collections.Generic.List<System.Exception> errors;

		private CompressionTestResult result;
	}
}
