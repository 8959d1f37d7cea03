/*
 * Provides a plug-in control that fills its client area with a colour taken from a hex string in
 * the app resources and draws a resource image centred on top. It reports no intelligent-probe
 * error text and does nothing when connected probes change. MenuPlugInDescriptor names the
 * plug-in, holds its startup parameters and creates instances.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using QuavoRix;
using MelnoZa.Common;
using Velbebex.Common;
using Velbebex.Common.Dal.DeviceProbes;
using Velbebex.Devices;

namespace MelnoZa;

public class MenuPlugIn : MelnoZa.Common.HellCatPlugIn
{
	/// <summary>
	/// Used to strip '#' from both ends of the colour text before hex parsing.
	/// </summary>
	private static readonly char[] colorPrefixChars = new char[1] { '#' };

	private IContainer components;

	internal MenuPlugIn(MenuPlugInDescriptor descriptor, Property<IConverter> virtualScopeProperty) : base(descriptor, virtualScopeProperty)
	{
        SetStyle(ControlStyles.SupportsTransparentBackColor, value: true);
		InitializeComponent();
		DoubleBuffered = true;
    }

	public override Control Control => this;

	/// <summary>
	/// Always returns an empty message, whatever statuses are passed.
	/// </summary>
	public override string GetIntelligentProbeErrorMessage(IDeviceProbeStatus[] channelProbeStatuses, string descriptorTitle, IConverter converter)
	{
		return string.Empty;
	}

	public override void StopCollectingAsConnectedProbesHaveChanged()
	{
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		Rectangle rect = default(Rectangle);
		Graphics graphics = e.Graphics;
		Image image = AppResources.GetImage(StringResources.GetString(37777));
		try
		{
			// For example, "#FF8000" trims to "FF8000", which parses to 0xFF8000 and gives R=255,
			// G=128, B=0. The three-argument FromArgb makes the colour fully opaque. Non-hex text
			// throws, and the outer finally still disposes the image.
			int rgb = int.Parse(AppResources.GetString(StringResources.GetString(37798), true, false).Trim(colorPrefixChars), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			Color color = Color.FromArgb((rgb & 0xFF0000) >> 16, (rgb & 0xFF00) >> 8, rgb & 0xFF);
			Brush brush = new SolidBrush(color);
			try
			{
				graphics.FillRectangle(brush, base.ClientRectangle);
			}
			finally
			{
				if (brush != null)
				{
					brush.Dispose();
				}
			}
			Size clientSize = base.ClientSize;
			// With a width of 800 and an image width of 200, left is 300; the vertical position
			// uses Bottom, which equals the height when Top is 0.
			int left = (int)Math.Round((double)(clientSize.Width - image.Width) / 2.0);
			Rectangle clientRectangle = base.ClientRectangle;
			rect = new Rectangle(left, (int)Math.Round((double)(clientRectangle.Bottom - image.Height) / 2.0), image.Width, image.Height);
			graphics.DrawImage(image, rect);
		}
		finally
		{
			// The image is loaded and disposed on every paint.
			if (image != null)
			{
				image.Dispose();
			}
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		base.SuspendLayout();
		this.BackgroundImageLayout = ImageLayout.Center;
		this.BackColor = Color.White;
		base.Name = StringResources.GetString(40062);
		base.ResumeLayout(performLayout: false);
		base.AutoScaleMode = AutoScaleMode.Font;
		base.Size = new Size(800, 600);
		base.AutoScaleDimensions = new SizeF(6f, 13f);
	}
}

public class MenuPlugInDescriptor : IHellCatPlugInDescriptor
{
	private CommandLineParser startupParameters;

	/// <summary>
	/// Name is the type name; FilenameFragment prefixes it with a resource string.
	/// </summary>
	public string Name => typeof(MenuPlugIn).Name;

	public string FilenameFragment => StringResources.GetString(39975) + Name;

	public virtual IEnumerable<string> CrashReportFiles => Array.Empty<string>();

	public CommandLineParser StartupParameters
	{
		get
		{
			return startupParameters;
		}
		set
		{
			startupParameters = value;
		}
	}

	public string Title => MelnoZa.Properties.Resources.LocalizedString104();

	public IHellCatPlugIn CreatePlugIn(Property<IConverter> virtualScopeProperty)
	{
		return new MenuPlugIn(this, virtualScopeProperty);
	}

	/// <summary>
	/// Returns the same instance, so a "copy" shares StartupParameters with the original.
	/// </summary>
	public IHellCatPlugInDescriptor Copy()
	{
		return this;
	}
}
