/*
 * A text label control built on SimpleControl that caches the measured size of its text. Changing
 * the text, font or parent remeasures through calcTextSize and invalidates. The preferred size is
 * taken from that cached measurement, or from a fresh measurement bounded by the current size when
 * word wrap is on. Painting fills the clip area with a background brush and draws the text inside
 * the padded client area, aligned as TextAlign says. SimpleLabelConfig forwards a few properties
 * to a wrapped label, and its converter shows it in a property grid as expandable, with the
 * label's text as its summary.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace SimpleControls {
	public class SimpleLabel : SimpleControl {
		protected Font font;
		protected string text;
		protected ContentAlignment textAlign;
		protected bool wordWrap;

		protected Brush backBrush;
		protected Brush foreBrush;
		
		protected Point textLocation;
		/// <summary>
		/// Last measured text size; it stays empty until calcTextSize succeeds, and
		/// PreferredClientHeight falls back to the font height while its height is 0.
		/// </summary>
		protected SizeF textSize;
		protected int rows;
		
		public string Text {
			get {
				return text;
			} set {
				if ( text != value ) {
					text = value;
					OnTextChanged( null );
				}
			}
		}
		public Font Font {
			get {
				return font;
			} set {
				if ( font != value ) {
					font = value;
					OnFontChanged( null );
				}
			}
		}
		public bool WordWrap {
			get {
				return wordWrap;
			} set {
				// Unlike the other setters this neither remeasures nor repaints; the flag only
				// matters the next time PreferredClientHeight is read.
				wordWrap = value;
			}
		}
		protected override int PreferredClientWidth {
			get {
				// Rounds the cached width and adds one pixel, e.g. 42.6 becomes 44 before border
				// and padding.
				return (int) Math.Round( this.textSize.Width ) + 1 + Border.Horizontal + Padding.Horizontal;
			}
		}
		protected override int PreferredClientHeight {
			get {
				float textHeight = font.Height;
				
				// got to draw the text twice, first calculate the needed space for a given width, than draw actual text
				if ( wordWrap ) {
					// This measurement overwrites the cached textSize, so PreferredClientWidth
					// afterwards reports the wrapped width rather than the single-line width.
					Graphics graphics = this.CreateGraphics();
					if ( graphics != null ) {
						this.textSize = graphics.MeasureString( text, font, new SizeF( this.Size.Width, this.Size.Height ) );
						textHeight = textSize.Height;
					}
				} else {
					textHeight = textSize.Height;
					// A height of 0 means no measurement has succeeded yet, such as when the text
					// was null.
					if ( textHeight == 0 ) {
						if ( font != null ) {
							textHeight = font.Height;
						}
					}
				}
				

				// The cast truncates, so 13.8 becomes 13, and one pixel is added to give 14.
				int clientRectangleHeight = (int) textHeight + 1;
				
				return clientRectangleHeight + this.Border.Vertical + this.Padding.Vertical;
			}
		}
		public ContentAlignment TextAlign {
			get {
				return textAlign;
			} set {
				if ( textAlign != value ) {
					textAlign = value;
					OnTextAlignChanged( null );
				}
			}
		}

		// ***** Konstruktoren *****
		// Konstruktoren
		protected SimpleLabel() : base() {
			// Creating both brushes here makes sure they exist before the first paint, because the
			// colour handlers are otherwise only run on colour changes.
			font = new Font(FontFamily.GenericSansSerif, 8);
			textAlign = ContentAlignment.TopLeft;
			rows = 1;
			
			OnBackColorChanged( null );
			OnForeColorChanged( null );
			AutoSize = true;
		}
		public SimpleLabel( ISimpleContainer parent ) : base( parent ) {
			font = new Font(FontFamily.GenericSansSerif, 8);
			textAlign = ContentAlignment.TopLeft;
			rows = 1;
			
			OnBackColorChanged( null );
			OnForeColorChanged( null );
			AutoSize = true;
		}
		// the container adds the label to its controls itself
		public SimpleLabel( ISimpleContainer parent, Color foreColor ) : this() {
			this.Parent = parent;
			this.ForeColor = foreColor;
		}
		public SimpleLabel( ISimpleContainer parent, string text ) : this( parent ) {
			this.Text = text;
		}
		public SimpleLabel( string text ) : this() {
			this.Text = text;
		}
		public SimpleLabel( ISimpleContainer parent, string text, Font font ) : this( parent ) {
			// Font is set before Text, so the measurement run by the Text setter already uses the
			// given font.
			this.Font = font;
			this.Text = text;
		}
		public SimpleLabel( string text, Font font ) : this() {
			this.Font = font;
			this.Text = text;
		}
		public SimpleLabel( ISimpleContainer parent, string text, Rectangle rectangle ) : base( parent, rectangle ) {
			font = new Font(FontFamily.GenericSansSerif, 8);
			textAlign = ContentAlignment.TopLeft;
			rows = 1;
			
			OnBackColorChanged( null );
			OnForeColorChanged( null );
			
			this.Text = text;
			AutoSize = true;
		}
		public SimpleLabel( ISimpleContainer parent, string text, Font font, Rectangle rectangle ) : base( parent, rectangle ) {
			this.font = new Font(FontFamily.GenericSansSerif, 8);
			textAlign = ContentAlignment.TopLeft;
			rows = 1;
			
			OnBackColorChanged( null );
			OnForeColorChanged( null );
			
			this.Font = font;
			this.Text = text;
			AutoSize = true;
		}
		
		// ***** Attribute Access *****
		public override string ToString() {
			return GetType().Name + ": \"" + this.text + "\"";
		}
		
		// ***** Event Handling *****
		protected override void OnParentChanged( EventArgs args ) {
			// Remeasured here because calcTextSize draws on the control's own Graphics.
			calcTextSize();
			Invalidate();
		}
		protected virtual void OnTextChanged( EventArgs args ) {
			calcTextSize();			
			Invalidate();
		}
		protected virtual void OnFontChanged( EventArgs args ) {
			calcTextSize();
			Invalidate();
		}
		protected virtual void OnTextAlignChanged( EventArgs args ) {
			Invalidate();
		}
		protected override void OnResize( EventArgs args ) {
			// Only repaints; the cached text size is not recomputed on resize.
			Invalidate();
		}
		protected override void OnBackColorChanged( EventArgs args ) {
			// Each colour change builds a new brush, so painting always uses the current colours.
			backBrush = new SolidBrush( BackColor );
		}
		protected override void OnForeColorChanged( EventArgs args ) {
			foreBrush = new SolidBrush( ForeColor );
		}
		
		
		protected void calcTextSize() {
			// With null text or font nothing is measured and the previous textSize stays.
			if ( this.text != null && font != null ) {
				Graphics graphics = this.CreateGraphics();
				if ( graphics != null ) {
					// Measured without a width limit, so the text counts as one line unless it
					// contains line breaks.
					textSize = graphics.MeasureString( this.text, this.font );
				}
			}
		}
		
		protected override void OnPaintBackground(PaintEventArgs args) {
			args.Graphics.FillRectangle( backBrush, args.ClipRectangle );
		}
		protected override void OnPaint(PaintEventArgs args) {
			if ( this.text != null && font != null ) {
				StringFormat format = new StringFormat();
				
				// The horizontal part of TextAlign picks Alignment and the vertical part picks
				// LineAlignment; e.g. MiddleRight gives Far and Center.
				if ( TextAlign == ContentAlignment.TopLeft || TextAlign == ContentAlignment.MiddleLeft || TextAlign == ContentAlignment.BottomLeft ) {
					format.Alignment = StringAlignment.Near;
				} else if ( TextAlign == ContentAlignment.TopCenter || TextAlign == ContentAlignment.MiddleCenter || TextAlign == ContentAlignment.BottomCenter ) {
					format.Alignment = StringAlignment.Center;
				}  else  if ( TextAlign == ContentAlignment.TopRight || TextAlign == ContentAlignment.MiddleRight || TextAlign == ContentAlignment.BottomRight ) {
					format.Alignment = StringAlignment.Far;
				}
				
				if ( TextAlign == ContentAlignment.TopLeft || TextAlign == ContentAlignment.TopCenter || TextAlign == ContentAlignment.TopRight ) {
					format.LineAlignment = StringAlignment.Near;
				} else if ( TextAlign == ContentAlignment.MiddleLeft || TextAlign == ContentAlignment.MiddleCenter || TextAlign == ContentAlignment.MiddleRight ) {
					format.LineAlignment = StringAlignment.Center;
				}  else  if ( TextAlign == ContentAlignment.BottomLeft || TextAlign == ContentAlignment.BottomCenter || TextAlign == ContentAlignment.BottomRight ) {
					format.LineAlignment = StringAlignment.Far;
				}
																										
			
				// The layout rectangle is the client rectangle shrunk by the padding on every
				// side.
				args.Graphics.DrawString( this.text, this.font, foreBrush, new Rectangle( ClientRectangle.Left + Padding.Left, ClientRectangle.Top + Padding.Top, ClientRectangle.Width - Padding.Horizontal, ClientRectangle.Height - Padding.Vertical ) , format );
			}
		}
	}
	
	
	[TypeConverter(typeof(SimpleLabelConfigConverter))]
	public class SimpleLabelConfig {
		/// <summary>
		/// Every property dereferences this label directly, so the constructor must receive a
		/// non-null label.
		/// </summary>
		private SimpleLabel label;
		
		public bool Visible {
			get {
				return label.Visible;
			} set {
				label.Visible = value;
			}
		}
		public string Text {
			get {
				return label.Text;
			} set {
				label.Text = value;
			}
		}
		public Font Font {
			get {
				return label.Font;
			} set {
				label.Font = value;
			}
		}
		public ContentAlignment TextAlign {
			get {
				return label.TextAlign;
			} set {
				label.TextAlign = value;
			}
		}
		
		public SimpleLabelConfig( SimpleLabel l ) {
			label = l;
		}
	}
}

/// <summary>
/// Lets a property grid show a SimpleLabelConfig as its label's text and expand it into the
/// forwarded properties.
/// </summary>
sealed class SimpleLabelConfigConverter : ExpandableObjectConverter {
	public override bool CanConvertTo( ITypeDescriptorContext context, Type destinationType ) {
		if ( destinationType == typeof( string ) ) {
			return true;
		} else {
			return base.CanConvertTo( context, destinationType );
		}
	}
	public override object ConvertTo( ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType ) {
		if ( destinationType == typeof(string) ) {
			if ( value is SimpleControls.SimpleLabelConfig ) {
	            return ((SimpleControls.SimpleLabelConfig) value).Text;
			}
		}
		// Destination types other than string, and values that are not a SimpleLabelConfig, are
		// handled by the base converter.
		return base.ConvertTo( context, culture, value, destinationType );
	}
}
