using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

using NoiseVibrationHarshness;
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls;
using static NoiseVibrationHarshness.VibrationAnalyser;

using Velbebex.Numerics;
using Velbebex.Windows.Forms;

/// <summary>
/// base class for controls 
/// </summary>
[TypeDescriptionProvider(typeof(AbstractControlDescriptionProvider<
	ResultsControlBase, UserControl>))]
internal abstract class ResultsControlBase : PrintableAnalysisControl
{
	#region Fields

	private Request? _currentRequest;

	private VibrationAnalyserAllChannelResults? _analysisResults;

	private IContainer? components;

	/// <summary>
	/// Serialises ApplyResults. A call marshalled to the UI thread returns right after BeginInvoke,
	/// so the lock is never held while waiting on the UI thread.
	/// </summary>
	private readonly Lock _requestLock = new();

	#endregion

	#region Constructors

	protected ResultsControlBase()
	{
		InitializeComponent();
		// Results stored before the handle existed are shown once it is created.
		HandleCreated += OnHandleCreated;
	}

	#endregion

	#region Methods

	// as .NET answers it, also where Mono answers false: without a handle, and while the handle is being made (in
	// OnHandleCreated); the analysis thread then filled the view's bars while the UI thread filled and painted them
	private new bool InvokeRequired => base.InvokeRequired || TopLevelControl is { InvokeRequired: true };

	protected VibrationAnalyserAllChannelResults? GetCurrentResults()
	{
		return _analysisResults;
	}

	protected void SetCurrentResults(VibrationAnalyserAllChannelResults? results)
	{
		_analysisResults = results;
	}

	public override void Reset2()
	{
		SetCurrentResults(null);
	}

	public override bool TryApplyRequest(NumericRange<double> analysisTimeRange, float length,
		bool isStreaming, DataRequest cb)
	{
		// A streaming request never interrupts a pending one; it returns false and the callback is
		// not called. A non-streaming request cancels the pending one and replaces it.
		if (_currentRequest is not null)
		{
			if (isStreaming)
				return false;

			_currentRequest.Cancel();
		}
		if (isStreaming)
		{
			// Takes the last length seconds up to End. With length 5 and End 12 the window is
			// 7..12; with End 3 it shrinks to 0..3.
			var buffer    = Math.Min(length, analysisTimeRange.End);
			var timeRange = analysisTimeRange.End - buffer;

			_currentRequest = new Request(
				new NumericRange<double>(timeRange, timeRange + buffer));
		}
		else
		{
			_currentRequest = new Request(analysisTimeRange);

			// A non-streaming request closes the busy form as soon as it is issued.
			CloseBusyFormOnUiThread();
		}
		cb(_currentRequest, ApplyResults);
		return true;
	}

	public override void ApplyResults(VibrationAnalyserAllChannelResults data, Request request)
	{
		lock (_requestLock)
		{
			// Without a handle BeginInvoke cannot be used. The data is then only stored below and
			// shown by OnHandleCreated.
			if (IsHandleCreated && InvokeRequired)
			{
				// called from another thread, continue on the UI thread
				BeginInvoke(new MethodInvoker(() => ApplyResults(data, request)));
				return;
			}

			try
			{
				SetCurrentResults(data);

				if (InvokeRequired)
					return;

				// Results of a cancelled request are still kept as the current results but not
				// drawn.
				if (request is null || request.Cancelled)
					return;

				DisplayResults(data);
				// Ranges are adopted only once after Refresh2, and only when they have positive
				// length.
				if (IsBusy())
				{
					if (TryGetDisplayRange(out var xRange) && xRange.Length > 0)
						XAxisRange = xRange;
					if (TryGetScaledRange(out var yRange) && yRange.Length > 0)
						YAxisRange = yRange;
					SetBusy(false);
				}
				Refresh();
			}
			finally
			{
				// A newer request may already have replaced this one; only the request that
				// finished is cleared.
				if (ReferenceEquals(_currentRequest, request))
					_currentRequest = null;
				CloseBusyFormOnUiThread();
			}
		}
	}

	/// <summary>
	/// called when new data is ready
	/// </summary>
	/// <param name="data"> the transferred data </param>
	protected abstract void DisplayResults(VibrationAnalyserAllChannelResults data);

	protected override void OnVisibleChanged(EventArgs e)
	{
		base.OnVisibleChanged(e);
		// Hiding the view cancels the pending request, so it stops blocking CanRefresh once its
		// results arrive.
		if (Visible is false)
			_currentRequest?.Cancel();
	}

	protected override bool CanRefresh()
		=> _currentRequest is null;

	private void OnHandleCreated(object? sender, EventArgs e)
	{
		// handle for control is created
		if (GetCurrentResults() is not null)
		{
			// we have analysis results to show
			DisplayResults(GetCurrentResults()!);
		}
	}

	private void CloseBusyFormOnUiThread()
	{
		if (IsHandleCreated && InvokeRequired)
		{
			// called from another thread, continue on the UI thread
			BeginInvoke(new MethodInvoker(CloseBusyForm));
			return;
		}

		// Off the UI thread with no handle yet, nothing is closed.
		if (!InvokeRequired)
			CloseBusyForm();
	}

	#endregion

	#region Disposing
	/// <summary> 
	/// Clean up any resources being used.
	/// </summary>
	/// <param name="disposing"> true if managed resources should be disposed; otherwise, false.
	///  </param>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			components?.Dispose();
		}
		base.Dispose(disposing);
	}

	#region Component Designer generated code

	/// <summary> 
	/// Required method for Designer support - do not modify 
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		this.SuspendLayout();
		// 
		// AnalysisBaseControl
		// 
		this.DoubleBuffered = true;
		this.Name = "AnalysisBaseControl";
		this.Size = new System.Drawing.Size(661, 389);
		this.ResumeLayout(false);

	}

	#endregion
	#endregion

}
