using BrivaVik.Ranges;

using NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls.FFTLineGraph;

internal partial class FftGraphPanel
{
	System.ComponentModel.IContainer components;
	private FftLineGraph fftLineGraph;

	protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		components = new System.ComponentModel.Container();
		fftLineGraph = new FftLineGraph(true);
		SuspendLayout();
		// 
		// fftLineGraph
		// 
		fftLineGraph.ActivateBoundBoxes = false;
		fftLineGraph.AllowVirtualChannels = true;
		fftLineGraph.AllowZooming = true;
		fftLineGraph.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		fftLineGraph.CurrentAccelDisplayRange = new RangeD(1D, 27D);
		fftLineGraph.Dock = System.Windows.Forms.DockStyle.Fill;
		fftLineGraph.DrawLine = true;
		fftLineGraph.HarmonicTrailActive = true;
		fftLineGraph.Location = new System.Drawing.Point(6, 6);
		fftLineGraph.Name = "fftLineGraph";
		fftLineGraph.RangeX = new RangeD(1D, 80D);
		fftLineGraph.Size = new System.Drawing.Size(499, 514);
		fftLineGraph.TabIndex = 0;
		fftLineGraph.Text = "fftLineGraph";
		fftLineGraph.Title = string.Empty;
		fftLineGraph.UpdateAllowed = true;
		fftLineGraph.XAxisTitle = string.Empty;
		fftLineGraph.YAxisTitle = string.Empty;
		// 
		// FftGraphPanel
		// 
		AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		Controls.Add(fftLineGraph);
		ResumeLayout();
	}
}
