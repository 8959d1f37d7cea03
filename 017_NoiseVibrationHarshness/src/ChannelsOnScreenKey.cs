/*
 * Draws a key of coloured dots and channel names for the channels in the settings of the nearest
 * enclosing VibrationAnalyser. On every Application.Idle tick the control walks its parent chain
 * to find those settings. When the settings change, it moves its configuration and display-mode
 * listeners to the new object and rebuilds the list. The list is also rebuilt when a listener
 * fires, or when RequestUpdate has been called since this instance last checked. A repaint is
 * requested only when the rebuilt list differs from the one last drawn.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Velbebex.Collections.Generic;
using Velbebex.Collections.Generic.SparseArrayTools;

using MelnoZa.Common;
using MelnoZa.Common.Controls;

using Velbebex.Numerics;

using QuavoRix;
using NoiseVibrationHarshness.Settings;

namespace NoiseVibrationHarshness.Gui;

public class ChannelsOnScreenKey : Control
{
	/// <summary>
	/// Shared by all instances: RequestUpdate bumps it, and each control compares it with its own
	/// handledRequestCount on idle, so one request refreshes every key once.
	/// </summary>
	private static int updateRequestCount;
	private int handledRequestCount;


	private DisplayMode? displayMode             = null;
	private VibrationSettings? prevConfiguration = null;

	/// <summary>
	/// Colour and name pairs drawn by OnPaint, in row order; UpdateList replaces it only when the
	/// contents change.
	/// </summary>
	private List<System.ValueTuple<System.Drawing.Color, string>> lastReqCols = [];


	public ChannelsOnScreenKey()
	{

		// Application.Idle is a static event, so it keeps a reference to this control until
		// Dispose removes the handler.
		Application.Idle += ApplicationOnIdle;

	}




	private VibrationSettings? GetLastConf()
	{

		return prevConfiguration;

	}

	/// <summary>
	/// The field is set before UpdateLists runs so that the rebuild reads the new settings, while
	/// the old object is still passed along to have its listeners removed.
	/// </summary>
	private void SetLastConf(VibrationSettings? newConfiguration)
	{

		
		if(prevConfiguration != newConfiguration)
		{
			var nlc = prevConfiguration;
			prevConfiguration = newConfiguration;

			UpdateLists(nlc,newConfiguration);
		}


	}

	public static void RequestUpdate()
	{
		++updateRequestCount;
	}




	protected override void OnHandleCreated ( System.EventArgs e )
	{
		base.OnHandleCreated(e);

		Font = new System.Drawing.Font(Font,System.Drawing.FontStyle.Bold);	

		Padding = new System.Windows.Forms.Padding(5,5,5,5);
		DoubleBuffered = true;
		
	}

	protected override void Dispose(bool disposing)
	{
		if(disposing) {
			
			// Without this, the static Idle event would keep the disposed control alive and still
			// running.
			Application.Idle -= ApplicationOnIdle;

			if(GetLastConf() is not null) {
				GetLastConf()!.RemoveConfigurationListener(OnDisplayConfigChanged);
				GetLastConf()!.RemoveDisplayModeListener(OnDisplayModeChanged);
			}

		}
		
		base.Dispose(disposing);
	}




	protected override void OnPaint ( PaintEventArgs e )
	{
		
		base.OnPaint(e);
		
		// Row height comes from one fixed sample string rather than from each channel name, so all
		// rows share the same height.
		var            theSize   = TextRenderer.MeasureText(e.Graphics, "07 - Acceleration Y     ", Font);
		int            h         = theSize.Height;
		System.Drawing.Rectangle rect          = new System.Drawing.Rectangle(0, 0, 0, 0);
		var            g         = e.Graphics;
		var            SM        = g.SmoothingMode;
		g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
		// Example: h = 16 gives rowHeight 20, dot size ts 14 and td2 7. Row 1 then draws its text
		// at y = 25 and centres its dot on y = 33, with the text starting at x = Padding.Left +
		// 28.
		int            rowHeight = (h * 1.25).CeilingAsInt32();
		int            ts        = (h * (7.0 / 8.0)).RoundAsInt32();
		int            td2       = ts / 2;
		var            cnt       = lastReqCols.Count;
		for (int i = 0; i < cnt; i++)
		{
			var        dat     = lastReqCols[i];
			var        yVal = ((i * rowHeight) + Padding.Top);
			var        iconTop = (yVal + (h / 2));
			using var brush   = new System.Drawing.SolidBrush(dat.Item1);
			g.FillEllipse(brush,new System.Drawing.Rectangle(Padding.Left, (iconTop - td2), ts, ts));
			var textSize  = TextRenderer.MeasureText(e.Graphics, dat.Item2, Font);
			int  xVal      = Padding.Left + (2 * ts);
			TextRenderer.DrawText(e.Graphics, dat.Item2, Font, new System.Drawing.Point(xVal , yVal), ForeColor);
			// rect starts at the origin, so its Width and Height end up as the farthest right and
			// bottom text edges.
			rect = System.Drawing.Rectangle.Union(rect, new System.Drawing.Rectangle(xVal, yVal, textSize.Width, textSize.Height));
		}
		
		g.SmoothingMode = SM;		
		
		// The control only grows to fit the text and never shrinks below its current size.
		var newWidth  = System.Math.Max(rect.Width + Padding.Right, Width);
		var newHeight = System.Math.Max(rect.Height + Padding.Bottom, Height);
		Size = new System.Drawing.Size(newWidth, newHeight);
		
	}

	private void UpdateDisplayMode()
	{
		
		var par = Parent;
		// The first VibrationAnalyser ancestor wins. With no such ancestor the settings are
		// cleared, which also unsubscribes from the old ones.
		for(; (par is not null); par = par.Parent) {
		
			if(par is VibrationAnalyser va) {
				SetLastConf(va.GetVibrationSettings());
				break;
			}
		
		
		}
		
		
		if(par is null)
			SetLastConf(null);
		
		
	}




	private void ApplicationOnIdle ( object? sender, System.EventArgs e )
	{

		UpdateDisplayMode();

		if(handledRequestCount != updateRequestCount)
		{
			handledRequestCount = updateRequestCount;
			UpdateList();
		}
	}


	
	private void UpdateLists ( VibrationSettings? oldVs, VibrationSettings? newVs )
	{
		if(oldVs is not null)
		{
			oldVs.RemoveConfigurationListener(OnDisplayConfigChanged);
			oldVs.RemoveDisplayModeListener(OnDisplayModeChanged);
		}
		

		if(newVs is not null) {
			
			newVs.AddConfigurationListener( OnDisplayConfigChanged);
			newVs.AddDisplayModeListener( OnDisplayModeChanged);
			// Seeds displayMode from the new settings; later changes arrive through
			// OnDisplayModeChanged.
			displayMode = newVs.CurrentDisplayMode;
		}


		UpdateList();
	}

	private void OnDisplayModeChanged(DisplayMode mod) {
		
		displayMode = mod;
		UpdateList();
	}
	private void OnDisplayConfigChanged() {
		UpdateList();
	}

	private List<(System.Drawing.Color,string)> CreateColLstNow() { 
		List<(System.Drawing.Color, string)> tl = new List<(System.Drawing.Color, string)>();

		// Returns an empty list when there are no settings or no composite configuration, so the
		// key draws no rows.
		if(GetLastConf() is null)
			return tl;
		
		
		var s = GetLastConf()!.ChannelsConfiguration.ConfigurationBehaviour.GetCompositeChannelsConfiguration();
		if(s is null)
			return tl;

		var cnf = new List<ArrayIndexAndValue<ChannelTag>>();
		foreach(var v in s.SparseValues) {
			cnf.Add(v);
		}
				

		HandleSortOrder(cnf);
		foreach(var v in cnf) {

			var cta = v.Value;
			// Entries flagged IsAvailable or IsStrobe get no row.
			if(cta.IsAvailable)
				continue;
			
			if(cta.IsStrobe)
				continue;
			

			var chIndex = (ScopeChannelIndex)v.Index;
			var colStyle = MelnoZa.Common.Controls.ColoredGraphLineStyles.GetColor(chIndex);
			var chName = ChannelIndexesNamesAndNumbers.GetChannelName(chIndex);
			tl.Add( (colStyle, chName));
		}
		
		return tl;
	}

	/// <summary>
	/// Despite its name, this filters rather than sorts. In IntakeOrder mode it removes the
	/// physical channels behind each virtual channel present; in any other mode it removes the
	/// virtual channels themselves. With no mode or no virtual channels, the list is left
	/// unchanged.
	/// </summary>
	private void HandleSortOrder(List<ArrayIndexAndValue<ChannelTag>> argA) { 

		if(displayMode == null)
			return;

		// A lazy query over argA; it is fully enumerated into index before the removal loop
		// changes argA.
		var usingVirtuals = argA.Where(a => ChannelIndexesNamesAndNumbers.IsVirtualChannel((ScopeChannelIndex)a.Index));
		if(usingVirtuals.Any()) {

			var index = new List<ScopeChannelIndex>(usingVirtuals.Count());
			if(displayMode == DisplayMode.IntakeOrder) {
				
				foreach(var v in usingVirtuals)
					index.Add(ChannelIndexesNamesAndNumbers.GetAssociatedPhysicalChannelIndexForVirtualChannel((ScopeChannelIndex)v.Index));
				
			}
			else{
				
				foreach(var v in usingVirtuals)
					index.Add((ScopeChannelIndex)v.Index);
			}

			// Walks backwards so RemoveAt does not shift items that have not been visited yet.
			for(int i = argA.Count-1; i >=0; --i) {
				var j = argA[i];
				if(((ScopeChannelIndex)j.Index).In(index)) {						
					argA.RemoveAt(i);					
				}

			}
			
		}
	}


	private	void UpdateList() {

		var qq =  CreateColLstNow();
		// Compares colour and name element by element; an unchanged list skips the repaint.
		if(qq.SequenceEqual(lastReqCols))
			return;

		lastReqCols = qq;

		Invalidate();
		
	}



}
