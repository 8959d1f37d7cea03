/*
 * A horizontal line control built on SimpleControl. Style, colour and width live in fields and are
 * mirrored into one Pen. Each setter acts only when the value really changes, and its handler
 * updates the pen where needed and invalidates so OnPaint redraws. The preferred client size comes
 * from the style and the pen width. For the Single style, painting strokes across the vertical
 * middle of the client rectangle.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SimpleControls;

sealed class SimpleLine : SimpleControl {
	public enum LineStyle {
		Hidden = 0,
		Single = 1,
		Double = 2,
		Dashed = 3
	}

    protected LineStyle style = LineStyle.Single;
	protected Color color = Color.FromArgb(0, Color.White);
	/// <summary>
	/// Used both as the pen width and, in the preferred-size getters, as the line thickness; the
	/// default 9 gives a preferred extent of 10 before border and padding.
	/// </summary>
	protected float width = 9;
    protected Pen linePen;

    public LineStyle GetStyle() {
        return this.style;
    }
	public void SetStyle( LineStyle value ) {
		if ( this.style != value ) {
			this.style = value;
			OnStyleChanged( null );
		}
	}
	public Color GetColor() {
		return this.color;
	}
	public void SetColor( Color value ) {
		if ( this.color != value ) {
			this.color = value;
			OnColorChanged( null );
		}
	}
	public float GetWidth() {
		return this.width;
	}
	public void SetWidth( float value ) {
		if ( this.width != value ) {
			this.width = value;
			OnWidthChanged( null );
		}
	}
	protected override int PreferredClientWidth {
		get {
			int clientWidth = 0;
			
			switch ( this.style ) {
				case LineStyle.Hidden:
					// For Hidden the width is derived: with width 9 this is 10, then border and
					// padding are added.
					clientWidth = (int) this.width + 1;
					break;
				case LineStyle.Single:
					// These styles keep the control's current width instead of deriving one.
					return Size.Width;
				case LineStyle.Double:
					return Size.Width;
				case LineStyle.Dashed:
					return Size.Width;
			}
			
			return clientWidth + this.Border.Horizontal + this.Padding.Horizontal;
		} 
	}
	protected override int PreferredClientHeight {
		get {
			int clientHeight = 0;
			
			switch ( this.style ) {
				case LineStyle.Hidden:
					return Size.Height;
				case LineStyle.Single:
					// Single derives its height from the pen width, e.g. 9.7 truncates to 9 and
					// gives 10, plus border and padding.
					clientHeight = (int) this.width + 1;
					break;
				case LineStyle.Double:
					return Size.Height;
				case LineStyle.Dashed:
					return Size.Height;
			}
			
			return clientHeight + this.Border.Vertical + this.Padding.Vertical;
		} 
	}
	
	// ***** Konstruktoren *****
	protected SimpleLine() : base() {
		// The pen is created once here and later changed in place by the change handlers, not
		// rebuilt.
		this.linePen = new Pen( this.ForeColor );
		this.linePen.Width = this.width;
	}

	// ***** Event-Handling *****
	protected void OnStyleChanged( EventArgs args ) {
		this.Invalidate();
	}
	protected void OnColorChanged( EventArgs args ) {
		this.linePen.Color = this.color;
		this.Invalidate();
	}
	protected void OnWidthChanged( EventArgs args ) {
		this.linePen.Width = this.width;
		this.Invalidate();
	}
	protected override void OnPaint(PaintEventArgs args) {
		switch ( this.style ) {
			case LineStyle.Hidden:
				break;
			case LineStyle.Single:
				// The y coordinate uses integer division, so a client height of 11 at Y 0 draws at
				// y 5.
				args.Graphics.DrawLine( this.linePen, ClientRectangle.Left, ClientRectangle.Y + ClientRectangle.Height / 2, ClientRectangle.Right, ClientRectangle.Y + ClientRectangle.Height / 2 );
				break;
			case LineStyle.Double:
				break;
			case LineStyle.Dashed:
				break;
		}
	}
}
