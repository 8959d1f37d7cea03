using System;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using ICSharpCode.SharpZipLib.GZip;
using BrivaVik.Ranges;
using BrivaVik.Units;

namespace BrivaVik.Signals
{
	/// <summary>
	/// SignalF is the single-precision twin of <see cref="SignalD"/>: it holds the real sample values
	/// as floats (half the memory of SignalD), as the spectra, filters and analysers use them.
	/// </summary>
	[Serializable]
	public class SignalF : Signal1, ISerializable
	{
		/// <summary>Signal samples.</summary>
		protected float[] data;
		/// <summary>Maximum sample value.</summary>
		protected double max;
		/// <summary>Minimum sample value.</summary>
		protected double min;

		#region Operators
		/// <summary>Inversion operator for SignalF.</summary>
		public static SignalF operator - ( SignalF s )
		{
			SignalF val = s.Clone();
			val.Invert();
			return val;
		}
		/// <summary>Inversion operator for SignalF.</summary>
		public static SignalF operator ~ ( SignalF s )
		{
			SignalF val = s.Clone();
			val.Invert();
			return val;
		}

		/// <summary>Addition operator for SignalF.</summary>
		public static SignalF operator + ( SignalF s0, SignalF s1 )
		{
			SignalF val = s0.Clone();
			val.Add( s1 );
			return val;
		}

		/// <summary>Subtraction operator for SignalF.</summary>
		public static SignalF operator - ( SignalF s0, SignalF s1 )
		{
			SignalF val = s0.Clone();
			val.Subtract( s1 );
			return val;
		}

		/// <summary>Non-destructive scale operator for SignalF.</summary>
		public static SignalF operator * ( SignalF s, double d )
		{
			SignalF val = s.Clone();
			val.Scale( d );
			return val;
		}

		/// <summary>Non-destructive scale operator for SignalF.</summary>
		public static SignalF operator / ( SignalF s, double d )
		{
			SignalF val = s.Clone();
			val.Scale( 1 / d );
			return val;
		}

		/// <summary>Quotient of two signals of the same sampling, sample by sample.</summary>
		public static SignalF operator / ( SignalF s0, SignalF s1 )
		{
			SignalF val = s0.Clone();
			for ( int i = 0; i < System.Math.Min( val.data.Length, s1.data.Length ); i++ )
				val.data[i] /= s1.data[i];
			val.Invalidate();
			return val;
		}

		/// <summary>A constant minus a signal, sample by sample.</summary>
		public static SignalF operator - ( double d, SignalF s )
		{
			SignalF val = s.Clone();
			for ( int i = 0; i < val.data.Length; i++ )
				val.data[i] = (float)( d - val.data[i] );
			val.Invalidate();
			return val;
		}

		/// <summary>Shift operator for SignalF. Alias for <see cref="BrivaVik.Signals.Signal1.Shift(double)"/></summary>
		public static SignalF operator >> ( SignalF s, int i )
		{
			SignalF val = s.Clone();
			val.Shift( i );
			return val;
		}

		/// <summary>Shift operator for SignalF. Alias for <see cref="BrivaVik.Signals.Signal1.Shift(double)"/></summary>
		public static SignalF operator << ( SignalF s, int i )
		{
			SignalF val = s.Clone();
			val.Shift( -i );
			return val;
		}

		/// <summary>Casting operator for SignalF.</summary>
		public static explicit operator SignalF ( SignalSB s )
		{
			return Convert( s );
		}

		/// <summary>Casting operator for SignalF.</summary>
		public static explicit operator SignalF ( SignalB s )
		{
			return Convert( s );
		}

		/// <summary>Casting operator for SignalF.</summary>
		public static explicit operator SignalF ( SignalS s )
		{
			return Convert( s );
		}

		/// <summary>Casting operator for SignalF.</summary>
		public static explicit operator SignalF ( SignalUS s )
		{
			return Convert( s );
		}

		/// <summary>Casting operator for SignalF.</summary>
		public static explicit operator SignalF ( SignalI s )
		{
			return Convert( s );
		}

		/// <summary>Casting operator for SignalF.</summary>
		public static explicit operator SignalF ( SignalD s )
		{
			return Convert( s );
		}
		#endregion

		/// <summary>
		/// Generate signal on given the type, amplitude, period and number of points
		/// </summary>
		/// <param name="type">Type of the signal to generate.</param>
		/// <param name="amplitude">Amplitude of signal.</param>
		/// <param name="frequency">Frequency in Hz.</param>
		/// <param name="numPoints">Number of points in the signal.</param>
		/// <returns>New SignalF instance.</returns>
		public static SignalF Generate ( StandardSignalTypes type, double amplitude, double frequency, int numPoints )
		{
			SignalF val = new SignalF( numPoints );
			val.UnitX = StaticUnits.Time;
			val.ScaleX = 1.0 / frequency / numPoints;
			if (type != StandardSignalTypes.Sine)
			{
				throw new ArgumentException( string.Format( Locale.GetText( "Signal type {0} is not supported" ), type ), "type" );
			}
			
			val.UnitY = StaticUnits.Voltage;
			for ( int i = 0; i < numPoints; i += 1 )
			{
				val.data[i] = (float)amplitude * (float)System.Math.Sin( i * 2 * System.Math.PI / numPoints );
			}
			return val;
		}

		#region Construction
		/// <summary>
		/// Convert any type of SignalXX value into a SignalF
		/// </summary>
		/// <param name="s">Any Signal object.</param>
		/// <returns>SignalF with data and range of the original signal object</returns>
		public static SignalF Convert ( Signal s )
		{
			if (s == null)
			{
				throw new ArgumentNullException( Locale.GetText( "Parameter s cannot be null" ) );
			}
			
			if (s is SignalSB)
			{
				return new SignalF( (SignalSB)s );
			}
			
			if (s is SignalB)
			{
				return new SignalF( (SignalB)s );
			}
			
			if (s is SignalS)
			{
				return new SignalF( (SignalS)s );
			}
			
			if (s is SignalUS)
			{
				return new SignalF( (SignalUS)s );
			}
			
			if (s is SignalI)
			{
				return new SignalF( (SignalI)s );
			}
			
			if (s is SignalD)
			{
				return new SignalF( (SignalD)s );
			}
			
			if (s is SignalF)
			{
				return (SignalF)s;
			}

			if (s is SignalRS)
			{
				return new SignalF( (SignalRS)s );
			}
			
			throw new Exception( Locale.GetText( "Unable to convert type" ) + s.GetType().Name + Locale.GetText( " to type" ) + typeof( SignalF ).Name );
		}
		#endregion

		#region Static utilities
		/// <returns>average of the signal</returns>
		public static double Average ( SignalF s )
		{
			return ArrayTools.Average( s.Data, 0, s.Data.Length - 1 );
		}

		/// <returns>average of the signal</returns>
		public static double Average ( SignalF s, RangeD range )
		{
			return ArrayTools.Average( s.Data, s.ConvertX( range.Low ), s.ConvertX( range.High ) );
		}

		/// <returns>average of the signal</returns>
		public static double Average ( SignalF s, double start, double end )
		{
			return ArrayTools.Average( s.Data, s.ConvertX( start ), s.ConvertX( end ) );
		}

		/// <returns>range of the signal</returns>
		public static RangeD Range ( SignalF s, RangeD rangeX )
		{
			return (RangeD)ArrayTools.Range( s.Data, s.ConvertX( rangeX.Low ), s.ConvertX( rangeX.High ) );
		}

		/// <returns>range of the signal</returns>
		public static RangeD Range ( SignalF s, double start, double end )
		{
			return (RangeD)ArrayTools.Range( s.Data, s.ConvertX( start ), s.ConvertX( end ) );
		}
		
		/// <summary>
		/// Concatenates two signals and returns resulting SignalF object.
		/// </summary>
		/// <param name="a">First signal</param>
		/// <param name="b">Second signal</param>
		/// <returns>New SignalF instance.</returns>
		/// <remarks>
		/// This function only concatenates data and requires both signals
		/// to have the same x scale. x range and remaining properties will
		/// remain unchanged and correspond to the first signal (a).
		/// If you need to combine signals with completely different
		/// parameters (e.g. different timings or scales); consider using
		/// <see cref="BrivaVik.Signals.Composer"/> instead.
		/// <para> Note: This method is not destructive to its arguments, and
		/// returns the result as new instance. </para>
		/// </remarks>
		public static SignalF Concatenate ( SignalF a, SignalF b )
		{
			return Concatenate( new SignalF[2] { a, b } );
		}

		/// <summary>
		/// Concatenates a list of signals and returns resulting SignalF object.
		/// </summary>
		/// <param name="l">List of signals to concatenate.</param>
		/// <returns>New SignalF instance.</returns>
		/// <remarks>
		/// This function only concatenates data and requires both signals
		/// to have the same x scale. x range and remaining properties will
		/// remain unchanged and correspond to the first signal (a).
		/// If you need to combine signals with completely different
		/// parameters (e.g. different timings or scales); consider using
		/// <see cref="BrivaVik.Signals.Composer"/> instead.
		/// <para> Note: This method is not destructive to its arguments, and
		/// returns the result as new instance. </para>
		/// </remarks>
		public static SignalF Concatenate ( SignalF[] l )
		{
			if (l == null)
			{
				throw new ArgumentNullException( "l" );
			}
			
			if (l.Length < 1)
			{
				throw new ArgumentException( "Array has to contain at least two elements", "l" );
			}
			
			if (l.Length == 1)
			{
				return l[0];
			}
			
			SignalF result = l[0].Clone();
			for ( int i = 1; i < l.Length; i += 1 )
			{
				result.Concatenate( l[i] );
			}
			return result;
		}
		#endregion

		#region Constructors
		/// <summary>Default constructor.</summary>
		public SignalF()
		{
		}

		/// <summary>Construct an instance from a given data.</summary>
		public SignalF ( float[] data )
			: this()
		{
			dataArray = ( this.data = data );
			updated = false;
		}

		/// <summary>Copy constructor.</summary>
		public SignalF ( SignalF s )
			: this( s, copyData: true )
		{
		}
		
		/// <summary>Copy constructor.</summary>
		protected SignalF ( SignalF s, bool copyData )
			: base( s )
		{
			if (copyData)
			{
				dataArray = ( data = (float[])s.data.Clone() );
				min = s.min;
				max = s.max;
				return;
			}
			
			updated = false;
		}
		
		/// <summary>Copy constructor.</summary>
		public SignalF ( SignalSB s )
			: base( s )
		{
			if (s.Data != null)
			{
				dataArray = ( data = new float[s.Data.Length] );
				double scaleY = s.ScaleY;
				double offsetY = s.OffsetY;
				for ( int i = 0; i < s.Data.Length; i += 1 )
				{
					data[i] = (float)(offsetY + s.Data[i] * scaleY);
				}

				min = s.RangeY.Low;
				max = s.RangeY.High;
				updated = true;
			}
		}

		/// <summary>Copy constructor.</summary>
		public SignalF ( SignalB s )
			: base( s )
		{
			if (s.Data != null)
			{
				dataArray = ( data = new float[s.Data.Length] );
				double scaleY = s.ScaleY;
				double offsetY = s.OffsetY;
				for ( int i = 0; i < s.Data.Length; i += 1 )
				{
					data[i] = (float)(offsetY + s.Data[i] * scaleY);
				}

				min = s.RangeY.Low;
				max = s.RangeY.High;
				updated = true;
			}
		}

		/// <summary>Copy constructor.</summary>
		public SignalF ( SignalS s )
			: base( s )
		{
			if (s.Data != null)
			{
				dataArray = ( data = new float[s.Data.Length] );
				double scaleY = s.ScaleY;
				double offsetY = s.OffsetY;
				for ( int i = 0; i < s.Data.Length; i += 1 )
				{
					data[i] = (float)(offsetY + s.Data[i] * scaleY);
				}

				min = s.RangeY.Low;
				max = s.RangeY.High;
				updated = true;
			}
		}

		/// <summary>Copy constructor: each sample is the middle of the range signal's sample.</summary>
		public SignalF ( SignalRS s )
			: base( s )
		{
			if (s.Data != null)
			{
				dataArray = ( data = new float[s.Data.Length] );
				for ( int i = 0; i < s.Data.Length; i += 1 )
				{
					data[i] = (float)s.GetValue( i );
				}

				updated = false;
			}
		}

		/// <summary>Copy constructor.</summary>
		public SignalF ( SignalUS s )
			: base( s )
		{
			if (s.Data == null)
			{
				return;
			}
			
			dataArray = ( data = new float[s.Data.Length] );
			double scaleY = s.ScaleY;
			double offsetY = s.OffsetY;
			if (s.Data.Length >> 1 > 65535)
			{
				float[] array = new float[65536];
				for ( int i = 0; i <= 65535; i += 1 )
				{
					array[i] = (float)(offsetY + i * scaleY);
				}

				for ( int j = 0; j < s.Data.Length; j += 1 )
				{
					data[j] = array[s.Data[j]];
				}
			}
			else
			{
				for ( int k = 0; k < s.Data.Length; k += 1 )
				{
					data[k] = (float)(offsetY + s.Data[k] * scaleY);
				}
			}

			min = s.RangeY.Low;
			max = s.RangeY.High;
			updated = true;
		}

		/// <summary>Copy constructor.</summary>
		public SignalF ( SignalI s )
			: base( s )
		{
			dataArray = ( data = new float[s.Data.Length] );
			double scaleY = s.ScaleY;
			double offsetY = s.OffsetY;
			for ( int i = 0; i < s.Data.Length; i += 1 )
			{
				data[i] = (float)(offsetY + s.Data[i] * scaleY);
			}

			RangeD rangeY = s.RangeY;
			min = rangeY.Low;
			max = rangeY.High;
			updated = true;
		}

		/// <summary>Copy constructor.</summary>
		public SignalF ( SignalD s )
			: base( s )
		{
			dataArray = ( data = new float[s.Data.Length] );
			for ( int i = 0; i < s.Data.Length; i += 1 )
			{
				data[i] = (float)s.Data[i];
			}

			RangeD rangeY = s.RangeY;
			max = rangeY.High;
			min = rangeY.Low;
			updated = true;
		}

		/// <summary>Construct signal with given number of samples.</summary>
		public SignalF ( int numPoints )
			: this()
		{
			if (numPoints < 0)
			{
				throw new ArgumentOutOfRangeException( Locale.GetText( "numPoints cannot be negative" ), "numPoints" );
			}
			
			dataArray = ( data = new float[numPoints] );
		}

		/// <summary>Construct signal with given number of samples and xScale.</summary>
		public SignalF ( int numPoints, double scaleX )
			: this( numPoints )
		{
			x.Scale = scaleX;
		}

		/// <summary>Construct signal with given number of samples and xRange.</summary>
		public SignalF ( int numPoints, RangeD RangeX )
			: this( numPoints )
		{
			x.Offset = RangeX.Low;
			x.Scale = RangeX.Length / (double)numPoints;
		}

		/// <summary>Construct signal with given number of samples, xScale and data</summary>
		public SignalF ( int numPoints, double scaleX, float[] data )
			: this( numPoints, scaleX )
		{
			min = (max = data[0]);
			for ( int i = 0; i < data.Length; i += 1 )
			{
				this.data[i] = data[i];
				max = System.Math.Max( max, data[i] );
				min = System.Math.Min( min, data[i] );
			}

			updated = true;
		}

		/// <summary>Restore signal from binary stream</summary>
		public SignalF ( BinaryReader br )
		{
			Load( br );
		}

		/// <summary>
		/// Extracts sub-signal of SignalF from within the range of given samples.
		/// </summary>
		/// <param name="start">Start sample.</param>
		/// <param name="end">End sample.</param>
		public SignalF ( SignalF s, int start, int end )
		{
			if (s == null)
			{
				throw new ArgumentNullException( Locale.GetText( "Cannot be null" ) );
			}
			
			if (start < 0)
			{
				throw new ArgumentOutOfRangeException( Locale.GetText( "Must be greater then or equal to zero" ), Locale.GetText( "start" ) );
			}
			
			if (end >= s.data.Length)
			{
				throw new ArgumentOutOfRangeException( Locale.GetText( "Must be less than the number of samples" ), Locale.GetText( "end" ) );
			}

			x.Offset = s.x.Offset;
			x.Scale = s.x.Scale;
			y.Offset = s.y.Offset;
			y.Scale = s.y.Scale;

			int length = end - start;
			dataArray = ( data = new float[length] );
			Array.Copy( s.data, start, data, 0, end - start );
		}

		/// <summary>
		/// Extracts sub-signal of SignalF from within the range of given positions.
		/// </summary>
		/// <param name="start">Start position, inclusive.</param>
		/// <param name="end">End position, exclusive.</param>
		public SignalF ( SignalF s, double start, double end )
		{
			if (s == null)
			{
				throw new ArgumentNullException( Locale.GetText( "Cannot be null" ) );
			}

			x.Offset = start;
			int startIndex = s.ConvertX( start );
			int endIndex = s.ConvertX( end ) + 1;
			if (startIndex < 0)
			{
				throw new ArgumentOutOfRangeException( Locale.GetText( "start" ) );
			}

			x.Scale = s.x.Scale;
			if (endIndex == s.data.Length)
			{
				endIndex -= 1;
			}

			if (endIndex >= s.data.Length)
			{
				throw new ArgumentOutOfRangeException( Locale.GetText( "end" ) );
			}

			data = new float[endIndex - startIndex];
			dataArray = data;
			int j = 0;
			min = (max = s.data[startIndex]);
			try
			{
				for ( int i = startIndex; i < endIndex; i += 1 )
				{
					data[j] = s.data[i];
					max = System.Math.Max( max, data[j] );
					min = System.Math.Min( min, data[j] );
					j += 1;
				}
			}
			catch (IndexOutOfRangeException)
			{
			}
		}
		
		/// <summary>Implements deserialization of the signal</summary>
		protected SignalF ( SerializationInfo info, StreamingContext context )
			: base( info, context )
		{
			dataArray = ( data = (float[])info.GetValue( "SignalF.data", typeof( float[] ) ) );
			max = info.GetDouble( "SignalF.max" );
			min = info.GetDouble( "SignalF.min" );
		}
		#endregion

		#region Properties
		/// <summary>Gets or sets Y axis offset so that real = Y.Offset + data * Y.Scale. Not aplicable to SignalF (read only)</summary>
		public override double OffsetY
		{
			get
			{
				return 0.0;
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>Gets or sets y axis scale so that real = Y.Offset + data * Y.Scale. (Read only)</summary>
		public override double ScaleY
		{
			get
			{
				return 1.0;
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>Gets signal Y range (pessimistic with low .. high)</summary>
		public override RangeD RangeY
		{
			get
			{
				if (!updated)
				{
					Update();
				}

				return new RangeD( min, max );
			}
		}

		/// <summary>Gets or sets data for this signal</summary>
		public float[] Data
		{
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				
				dataArray = ( data = value );
				updated = false;
			}
			get
			{
				return data;
			}
		}
		#endregion

		#region Methods
		/// <returns>copy of the signal</returns>
		public SignalF Clone()
		{
			return (SignalF)clone();
		}

		/// <returns>copy of the signal without any data</returns>
		public SignalF CloneEmpty()
		{
			return (SignalF)cloneEmpty();
		}

		/// <summary>Updates signal's properties such as Max, Min or RangeY</summary>
		public override void Update()
		{
			if (data != null && data.Length > 0)
			{
				max = (min = data[0]);
				for ( int i = 1; i < data.Length; i += 1 )
				{
					max = System.Math.Max( max, data[i] );
					min = System.Math.Min( min, data[i] );
				}
			}

			updated = true;
		}

		/// <summary>Resize the signal to newSize</summary>
		public override void Resize ( int newSize )
		{
			UnwrapC();
			Array.Resize( ref data, newSize );
			dataArray = data;
		}

		/// <returns>range of y values (pessimistic) between the range of x values</returns>
		public override RangeD GetRangeY ( RangeD rangeX )
		{
			return (RangeD)ArrayTools.Range( data, ConvertX( rangeX.Low ), ConvertX( rangeX.High ) );
		}

		/// <returns>range of y values (pessimistic) between the range of x values</returns>
		public override RangeD GetRangeY ( double start, double end )
		{
			return (RangeD)ArrayTools.Range( data, ConvertX( start ), ConvertX( end ) );
		}

		/// <returns>y value at the given position</returns>
		public override double GetValue ( int x )
		{
			return data[x];
		}

		/// <summary>Draws signal into a provided graphics object.</summary>
		/// <param name="g">Graphics object such as Graphics g = Graphics.FromImage(bitmap);</param>
		/// <param name="canvas">Rectangle to draw to</param>
		/// <param name="rangeX">X range to draw, limiting</param>
		/// <param name="rangeY">Y range to draw, scaling</param>
		/// <param name="clip">Clipping rectangle</param>
		/// <param name="pen">Pen to draw with</param>
		/// <param name="method">Method to use when drawing signal with many points per pixel</param>
		public override void Draw ( Graphics g, Rectangle canvas, RangeD rangeX, RangeD rangeY, Rectangle clip, Pen pen, DrawingMethods method )
		{
			if (data != null && data.Length != 0)
			{
				if (!updated)
				{
					Update();
				}
				if (rangeX.Intersects( RangeX ))
				{
					RangeD rangeX2 = rangeX.Intersection( RangeX );
					RangeI rangeI = new RangeI( ConvertX( rangeX2.Low ), ConvertX( rangeX2.High ) );
					RangeI rangeI2 = new RangeI( (int)System.Math.Round( canvas.Left + (rangeX2.Low - rangeX.Low) / rangeX.Length * (canvas.Right - canvas.Left) ), (int)System.Math.Round( canvas.Left + (rangeX2.High - rangeX.Low) / rangeX.Length * (canvas.Right - canvas.Left) ) );
					RangeI rangeI3 = new RangeI( clip.Left, clip.Right );
					if (!rangeI2.Intersects( rangeI3 ))
					{
						return;
					}
					
					rangeI3 = rangeI2.Intersection( rangeI3 );
					if (!rangeY.Intersects( RangeY ))
					{
						return;
					}

					rangeY.Intersection( RangeY );
					double scaleY = (double)(canvas.Top - canvas.Bottom) / rangeY.Length;
					double offsetY = (double)canvas.Bottom - rangeY.Low * scaleY;
					if (double.IsNaN( scaleY ) || double.IsInfinity( scaleY ))
					{
						throw new BrivaVikException( "Internal error: range_y.Length < 0" );
					}

					if (double.IsNaN( offsetY ) || double.IsInfinity( offsetY ))
					{
						throw new BrivaVikException( "Internal error: (double.IsNaN(offset) || double.IsInfinity(offset))" );
					}
					
					if (rangeI.Length > rangeI2.Length)
					{
						float samplesPerPixel = (float)rangeI.Length / (float)rangeI2.Length;
						if (method == DrawingMethods.MinMax)
						{
							int lastSample = (int)(rangeI.Low + (double)(rangeI3.Low - rangeI2.Low) / rangeI2.Length * rangeI.Length);
							for ( int i = rangeI3.Low; i <= rangeI3.High; i += 1 )
							{
								int firstSample = lastSample;
								lastSample = System.Math.Min( (int)(rangeI.Low + (double)(i + 1 - rangeI2.Low) / rangeI2.Length * rangeI.Length), data.Length - 1 );
								RangeD rangeD = offsetY + ArrayTools.Range( data, firstSample, lastSample ) * scaleY;
								int low = (int)rangeD.Low;
								int high = (int)rangeD.High;
								if (high - low >= 2 || high - low <= -1)
								{
									g.DrawLine( pen, canvas.Left + i, low, canvas.Left + i, high );
								}
								else
								{
									g.DrawLine( pen, canvas.Left + i, low, canvas.Left + i + 1, low );
								}
							}
							return;
						}
						if (method == DrawingMethods.Average)
						{
							int lastSample = (int)(samplesPerPixel / 2f);
							int previous = 0;
							int current = (int)(offsetY + ArrayTools.Average( data, 0, lastSample ) * scaleY);
							for ( int i = 1; i <= canvas.Width; i += 1 )
							{
								int firstSample = System.Math.Min( lastSample, data.Length - 1 );
								lastSample = System.Math.Min( (int)(((float)i + 0.5f) * samplesPerPixel), data.Length - 1 );
								previous = current;
								current = (int)(offsetY + ArrayTools.Average( data, firstSample, lastSample ) * scaleY);
								g.DrawLine( pen, canvas.Left + i - 1, previous, canvas.Left + i, current );
							}
							return;
						}
						throw new BrivaVikException( Locale.GetText( "DrawingMethods.Best is required but not yet implemented" ) );
					}
					
					double pixelsPerX = (double)canvas.Width / rangeX.Length;
					float pixelsPerSample = (float)(pixelsPerX * x.Scale);
					int left = canvas.Left + (int)System.Math.Round( (ConvertX( rangeI.Low ) - rangeX.Low) * pixelsPerX );
					if (left > canvas.Left && rangeI.Low > 0)
					{
						rangeI.Low -= 1;
						left = canvas.Left + (int)System.Math.Round( (ConvertX( rangeI.Low ) - rangeX.Low) * pixelsPerX );
					}

					rangeI.High = System.Math.Min( data.Length - 1, rangeI.High + 1 );
					int xPixel = left;
					int yPixel = (int)(offsetY + data[rangeI.Low] * scaleY);
					for ( int i = 1; i < (long)rangeI.Length + 1L; i += 1 )
					{
						int previousX = xPixel;
						xPixel = left + (int)((float)i * pixelsPerSample);
						int previousY = yPixel;
						yPixel = (int)(offsetY + data[rangeI.Low + i] * scaleY);
						g.DrawLine( pen, previousX, previousY, xPixel, yPixel );
					}
				}
			}
		}

		/// <summary>Inverts signal</summary>
		public override void Invert()
		{
			double num = max;
			max = 0.0 - min;
			min = 0.0 - num;
			ArrayTools.InvertI( data );
		}

		/// <summary>Concatenates two signals</summary>
		/// <remarks>
		/// This function only concatenates data and requires both signals
		/// to have the same x scale. x range and remaining properties will
		/// remain unchanged and correspond to the first signal (a).
		/// If you need to combine signals with completely different
		/// parameters (e.g. different timings or scales); consider using
		/// <see cref="BrivaVik.Signals.Composer"/> instead.
		/// </remarks>
		public void Concatenate ( SignalF s )
		{
			if (s.x.Scale != x.Scale)
			{
				throw new ArgumentException( Locale.GetText( "Cannot concatenate signals with different X scale." ), Locale.GetText( "SignalF" ) );
			}
			
			if (s.Data == null || s.Data.Length == 0)
			{
				return;
			}
			
			int num = s.data.Length;
			int num2 = data.Length;
			Array.Resize( ref data, data.Length + s.data.Length );
			dataArray = data;
			Array.Copy( s.data, 0, data, num2, num );
			updated = false;
		}

		/// <summary>Adds another signal to this instance.</summary>
		public void Add ( SignalF s )
		{
			for ( int i = 0; i < System.Math.Min( data.Length, s.data.Length ); i += 1 )
			{
				data[i] += s.data[i];
			}

			updated = false;
		}

		/// <summary>Subtracts another signal from this instance.</summary>
		public void Subtract ( SignalF s )
		{
			for ( int i = 0; i < System.Math.Min( data.Length, s.data.Length ); i += 1 )
			{
				data[i] -= s.data[i];
			}

			updated = false;
		}

		/// <summary>Scales signal by given value.</summary>
		/// <param name="scale">Value to scale by</param>
		public override void Scale ( double scale )
		{
			ArrayTools.MultiplyI( data, (float)scale );
			min *= scale;
			max *= scale;
			if (scale < 0)
			{
				double num = min;
				min = max;
				max = num;
			}
		}

		/// <summary>Destructive stretch (changes xScale as well)</summary>
		/// <param name="scale">Value to stretch by</param>
		/// <param name="center">Point on the x axis to center the stretch around specified in real x scale (not scale).</param>
		public override void Stretch ( double scale, double center )
		{
			throw new NotSupportedException();
		}

		/// <param name="numPoints">New number of points</param>
		/// <returns>Resampled signal</returns>
		public SignalF Resample ( int numPoints )
		{
			if (numPoints < 1)
			{
				throw new ArgumentOutOfRangeException();
			}

			SignalF signalD = new SignalF( numPoints );
			signalD.x.Scale = x.Scale * data.Length / numPoints;
			signalD.x.Offset = x.Offset;
			signalD.Data = new float[numPoints];
			if (numPoints == data.Length)
			{
				Array.Copy( data, signalD.data, numPoints );
				return signalD;
			}

			if (numPoints < data.Length)
			{
				double num = (double)data.Length / (double)numPoints;
				signalD.data[0] = ArrayTools.Average( data, 0, (int)(num / 2.0) );
				signalD.max = (signalD.min = signalD.data[0]);
				for ( int i = 1; i < numPoints; i += 1 )
				{
					signalD.data[i] = ArrayTools.Average( data, (int)(((double)i - 0.5) * num), (int)(((double)i + 0.5) * num) );
				}
			}
			else
			{
				double num2 = (double)numPoints / (double)(data.Length - 1);
				int num4 = 0;
				for ( int i = 0; i < data.Length - 1; i += 1 )
				{
					int num5 = num4;
					num4 = (int)(num2 * (double)(i + 1));
					for ( int num3 = num5; num3 <= num4 && num3 < numPoints; num3 += 1 )
					{
						signalD.data[num3] = (float)(data[i] + (data[i + 1] - data[i]) * (double)(num3 - num5) / num2);
					}
				}
			}

			return signalD;
		}

		/// <summary>Extends the left tail of the signal adding the specified number of value</summary>
		/// <param name="numSamples">Samples to add to the left tail</param>
		/// <param name="value">Value, 0 by default</param>
		public override void ExtendLeft ( int numSamples, double value )
		{
			if (data == null)
			{
				data = new float[numSamples];
				if (value != 0.0)
				{
					ArrayTools.SetValue( data, value );
				}
			}
			else
			{
				ArrayTools.ExtendLeft( ref data, numSamples, (float)value );
			}

			dataArray = data;
			x.Offset -= (double)numSamples * x.Scale;
			updated = false;
		}

		/// <summary>Extends the right tail of the signal adding the specified number of values</summary>
		/// <param name="numSamples">Samples to add to the right tail</param>
		/// <param name="value">Value, 0 by default</param>
		public override void ExtendRight ( int numSamples, double value )
		{
			if (data == null)
			{
				data = new float[numSamples];
				if (value != 0.0)
				{
					ArrayTools.SetValue( data, value );
				}
			}
			else
			{
				ArrayTools.ExtendRight( ref data, numSamples, (float)value );
			}

			dataArray = data;
			updated = false;
		}

		/// <summary>Cuts off samples on the left</summary>
		/// <param name="numSamples">Number of samples to remove from the left</param>
		public override void TruncateLeft ( int numSamples )
		{
			ArrayTools.TruncateLeft( ref data, numSamples );
			dataArray = data;
			x.Offset += (double)numSamples * x.Scale;
			updated = false;
		}

		/// <summary>Cuts off samples on the right</summary>
		/// <param name="numSamples">Number of samples to remove from the right</param>
		public override void TruncateRight ( int numSamples )
		{
			ArrayTools.TruncateRight( ref data, numSamples );
			dataArray = data;
			updated = false;
		}

		/// <summary>Downsamples the signal to the specified number of samples averaging values within each bin</summary>
		/// <param name="numPoints">New number of samples</param>
		/// <returns>Downsampled signal</returns>
		public SignalF downsampleSmart ( int numPoints )
		{
			if (numPoints > data.Length)
			{
				throw new ArgumentOutOfRangeException();
			}

			SignalF signalD = new SignalF( numPoints, x.Scale * data.Length / numPoints );
			signalD.Data = new float[numPoints];
			double num = (double)data.Length / (double)numPoints;
			int num2 = -1;
			int num3 = 0;
			double num4 = default(double);
			for ( num3 = 0; num3 < numPoints; num3 += 1 )
			{
				int right = num2 + 1;
				num2 = (int)(((double)num3 + 0.5) * num);
				num4 = ArrayTools.Average( data, right, num2 );
				signalD.data[num3] = (float)num4;
			}

			return signalD;
		}
		#endregion

		#region IO

		#region Clone
		/// <summary>ICloneable.Clone</summary>
		protected override Signal clone()
		{
			return new SignalF( this );
		}

		/// <summary>will preserve x axis but no data</summary>
		protected override Signal cloneEmpty()
		{
			return new SignalF( this, copyData: false );
		}

		/// <summary>will preserve x axis but no data</summary>
		protected override Signal cloneEmpty ( int capacity )
		{
			return new SignalF( this, copyData: false )
			{
				Data = new float[capacity]
			};
		}

		/// <returns>new signal resampled using an exisitng algorithm</returns>
		protected override Signal resample ( int numSamples )
		{
			return Resample( numSamples );
		}
		#endregion

		#region Save
		/// <summary>Saves object in its current version</summary>
		/// <param name="bw">Writer to serialize into</param>
		public override void Save ( BinaryWriter bw )
		{
			save_1_1( bw );
		}


		/// <summary>Saves object using format version 1.1</summary>
		/// <param name="bw">Writer to serialize into</param>
		protected void save_1_1 ( BinaryWriter bw )
		{
			bw.Write( GetType().Name );
			bw.Write( (byte)1 );
			bw.Write( (byte)1 );
			SaveData( bw );
			if (data == null)
			{
				bw.Write( -1 );
				return;
			}

			bw.Write( data.Length );
			if (data.Length == 0)
			{
				return;		// an empty signal (new SignalF(0)) is read back by its length alone
			}

			bool flag = true;
			bw.Write( flag );
			if (flag)
			{
				using (MemoryStream memoryStream = new MemoryStream())
				{
					using (GZipOutputStream gZipOutputStream = new GZipOutputStream( memoryStream ))
					{
						gZipOutputStream.IsStreamOwner = false;
						using (BinaryWriter binaryWriter = new BinaryWriter( gZipOutputStream ))
						{
							for ( int i = 0; i < data.Length; i += 1 )
							{
								binaryWriter.Write( data[i] );
							}
						}

						bw.Write( (int)memoryStream.Length );
						memoryStream.WriteTo( bw.BaseStream );
					}
				}
				return;
			}

			for ( int i = 0; i < data.Length; i += 1 )
			{
				bw.Write( data[i] );
			}
		}

		/// <summary>Loads object from a Signal element of the XML file</summary>
		/// <param name="signalNode">Signal element in the XML file</param>
		/// <param name="stream">Optional stream with HQ data</param>
		public void Load ( XmlElement signalNode, Stream stream )
		{
			if (signalNode.Name != "Signal")
			{
				throw new BrivaVikException( Locale.GetText( "Cannot load " ) + GetType().ToString() + Locale.GetText( "from non-signal orphan xml element." ) );
			}
			
			if (signalNode["Type"].GetAttribute( "Name2" ) != "SignalF")
			{
				throw new BrivaVikException( Locale.GetText( "Cannot load " ) + GetType().ToString() + Locale.GetText( "from a Signal element of different type." ) );
			}

			Version version = new Version( signalNode.GetAttribute( "Version" ) );
			if (version.Major != 1)
			{
				throw new BrivaVikFileVersionException( Locale.GetText( "Cannot load " ) + GetType().ToString() + Locale.GetText( " from version " ) + version );
			}

			LoadVersion1Xml( signalNode, stream );
		}

		/// <summary>Loads object that uses file format version 1.x</summary>
		/// <param name="signalNode">Signal element in the XML file to read signal's parameters</param>
		/// <param name="stream">Optional stream with HQ data</param>
		protected void LoadVersion1Xml ( XmlElement signalNode, Stream stream )
		{
			try
			{
				loadVer_1( signalNode, stream );
				int num = int.Parse( signalNode["Length"].InnerText );
				if (num > 0)
				{
					data = new float[num];
					dataArray = data;
					loadData_1( signalNode["Data"], stream );
				}
			}
			catch (Exception)
			{
				throw new BrivaVikException( Locale.GetText( "Failed to load " ) + GetType().ToString() + Locale.GetText( " from xml node." ) );
			}
		}
		#endregion

		#region Obsolete IO
		/// <summary>Loads disk data from a BinaryReader, saved with the correct format ver. </summary>
		public void Load ( BinaryReader br )
		{
			if (br.ReadString() != GetType().Name)
			{
				throw new Exception( Locale.GetText( "Cannot read disk data into " ) + GetType().ToString() + Locale.GetText( " It is saved incorrectly" ) );
			}

			byte b = br.ReadByte();
			byte b2 = br.ReadByte();
			if (b == 1)
			{
				LoadVersion1Binary( br, b2 );
				return;
			}

			throw new BrivaVikFileVersionException( Locale.GetText( "Cannot read data of version " ) + b + " " + b2.ToString() + Locale.GetText( " into " ) );
		}

		/// <summary>Loads disk data from a binary reader, major version 1 </summary>
		protected void LoadVersion1Binary ( BinaryReader br, byte minorVer )
		{
			try
			{
				LoadData( br );
				int num = br.ReadInt32();
				bool flag = false;
				if (num > 0)
				{
					if (minorVer > 0)
					{
						flag = br.ReadBoolean();
					}

					data = new float[num];
					dataArray = data;
					if (flag)
					{
						byte[] buffer = new byte[br.ReadInt32()];
						br.BaseStream.ReadExactly( buffer );
						using (BinaryReader binaryReader = new BinaryReader( new GZipInputStream( new MemoryStream( buffer ) ) ))
						{
							for ( int i = 0; i < num; i += 1 )
							{
								data[i] = binaryReader.ReadSingle();
							}
						}

						return;
					}

					for ( int i = 0; i < num; i += 1 )
					{
						data[i] = br.ReadSingle();
					}
				}
			}
			catch (Exception)
			{
				throw new BrivaVikFileVersionException( Locale.GetText( "Unknown disk version  1." ) + minorVer.ToString() + " " );
			}
		}
		
		/// <summary>Get Object Data for Seriailzation</summary>
		void ISerializable.GetObjectData ( SerializationInfo info, StreamingContext context )
		{
			GetObjectData( info, context );
			info.AddValue( "SignalF.data", data );
			info.AddValue( "SignalF.min", min );
			info.AddValue( "SignalF.max", max );
		}
		#endregion
		#endregion
	}
}
